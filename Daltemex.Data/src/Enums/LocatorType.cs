namespace Daltemex.Data.Enums
{
    /// <summary>
    /// The kinds of items a locator reference names, as the reference lists show them: each value is the id of
    /// the BackboneDataType of such items (Gallery and GalleryItem, LookupRange have no data type of their own).
    /// </summary>
    public enum LocatorType
    {
        Sheet = 7,
        Media = 8,
        Cell = 12,
        Layout = 21,
        Playlist = 22,
        Schedule = 23,
        TransmissionSchedule = 24,
        Script = 27,
        Task = 28,
        DatapipeConverter = 29,
        View = 30,
        Map = 32,
        TemplateView = 33,
        LookupRange = 35,
        Gallery = 37,
        GalleryItem = 38
    }
}
