namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// The MediaModelSource values as the content forms post them.
    /// </summary>
    public static class ContentSource
    {
        public const int Upload = (int)MediaModelSource.Upload;

        public const int Library = (int)MediaModelSource.MediaLibrary;
    }
}
