namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// What a zone shows: files (content; its standard kind) or data-pipe cells (text). The zone forms post
    /// 0 for content and 1 for text. Check-in/check-out zones are shown but their messages are not edited here.
    /// </summary>
    public enum ZoneType
    {
        Content = 0,
        Text = 1,
        CheckInCheckOutZone = 2,
        Standard = Content
    }
}
