namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// Kind of media folder: the library, and the folder content is synchronized from. The wizard pages
    /// name them Media and Sync, its database manager Library and ContentSync.
    /// </summary>
    public enum FolderType
    {
        Library = 1,
        ContentSync = 2,
        Media = Library,
        Sync = ContentSync
    }
}
