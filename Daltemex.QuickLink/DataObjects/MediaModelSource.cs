namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// Where the file of a new content item comes from.
    /// </summary>
    public enum MediaModelSource
    {
        Upload = 0,
        MediaLibrary = 1
    }
}
