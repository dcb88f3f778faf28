namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// The site's image libraries: zone images (Content/LibraryZone) and layout images (Content/LibraryLayout).
    /// </summary>
    public enum LibraryType
    {
        Library = 0,
        LibraryLayout = 1
    }
}
