namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// A library or synchronization folder.
    /// </summary>
    public class MediaFolder
    {
        public long Id { get; set; }

        public string FolderLocation { get; set; }

        public FolderType FolderType { get; set; }
    }
}
