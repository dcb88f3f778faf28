namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// What a zone shows: files (content) or data-pipe cells (text).
    /// </summary>
    public enum ZoneType
    {
        Content = 1,
        Text = 2
    }
}
