namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// A member of a directory group that was added to QuickLink as one account (UserId), as last read
    /// from the directory.
    /// </summary>
    public class GroupUsersCache
    {
        public long Id { get; set; }

        public long UserId { get; set; }

        public string Name { get; set; }

        public string EmailAddress { get; set; }

        public string UniqueIdentifier { get; set; }
    }
}
