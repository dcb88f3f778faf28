namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// What the id of a thumbnail names: a zone (the file is in one of its folders) or a content item.
    /// </summary>
    public enum ThumbnailFileSource
    {
        Zone = 0,
        ContentItem = 1
    }
}
