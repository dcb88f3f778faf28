namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// A value submitted for a text zone's cell that waits for approval.
    /// </summary>
    public class ContentDataPipe
    {
        public long Id { get; set; }

        public long ZoneId { get; set; }

        public long ZoneDataPipeMappingId { get; set; }

        public string PendingValue { get; set; }

        public PendingApproval PendingApproval { get; set; }
    }
}
