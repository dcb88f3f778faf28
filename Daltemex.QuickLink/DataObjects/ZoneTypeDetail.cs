namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// What a zone shows: for a content zone its destination (synchronization) and library folders and
    /// metadata, for a text zone its data-pipe sheet and cell range.
    /// </summary>
    public class ZoneTypeDetail
    {
        public long Id { get; set; }

        public string DestinationFolder { get; set; }

        public string LibraryFolder { get; set; }

        public string Metadata { get; set; }

        public string Sheet { get; set; }

        public int StartingColumn { get; set; }

        public int StartingRow { get; set; }

        public int EndingColumn { get; set; }

        public int EndingRow { get; set; }
    }
}
