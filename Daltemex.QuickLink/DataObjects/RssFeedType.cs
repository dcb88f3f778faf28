namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// The feeds of the home page: the news feed of the settings, and the reference material of each level.
    /// </summary>
    public enum RssFeedType
    {
        News = 0,
        Admin = 1,
        Editor = 2,
        Contributor = 3
    }
}
