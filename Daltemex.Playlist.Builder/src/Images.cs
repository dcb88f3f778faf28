/*
 * Holds the playlist builder's small icons as shared static bitmaps. Each one is loaded once
 * through the DPI helper from a resource path when the class is first used, so callers read ready
 * images instead of loading their own.
 */
using System.Windows.Media.Imaging;
using Daltemex.Moxie.ImageResources;

namespace Daltemex.Playlists.Builder
{
    public static class Images
    {
        public static BitmapImage DataDrivenPlaylist;
        public static BitmapImage DeadAirPlaylist;
        public static BitmapImage Filtered;
        public static BitmapImage GalleryPlaylist;
        public static BitmapImage ImageFile;
        public static BitmapImage Layout;
        public static BitmapImage LinkedPlaylist;
        public static BitmapImage MediaFile;
        public static BitmapImage Missing;
        public static BitmapImage OutOfRangePlaylist;
        public static BitmapImage ParentFilter;
        public static BitmapImage Playlist;
        public static BitmapImage TimeBasedPlaylist;

        /// <summary>
        /// The static constructor runs before the first access to any field, so all thirteen fields
        /// are set before anyone reads them. A failure in a resource load here would surface as a
        /// TypeInitializationException on that first access.
        /// </summary>
        static Images()
        {
            Playlist = ImageDpiHelper.GetImageResourse("Common/ModuleImages/PlaylistBuilder_Small");
            DataDrivenPlaylist = ImageDpiHelper.GetImageResourse("Modules/PlaylistBuilder/Insert/DataDriven_Small");
            GalleryPlaylist = ImageDpiHelper.GetImageResourse("Modules/PlaylistBuilder/Insert/Gallery_Small");
            Layout = ImageDpiHelper.GetImageResourse("Common/Zones/LayoutZone_Small");
            MediaFile = ImageDpiHelper.GetImageResourse("Common/Zones/MediaZone_Small");
            ImageFile = ImageDpiHelper.GetImageResourse("Common/Zones/ImageZone_Small");
            ParentFilter = ImageDpiHelper.GetImageResourse("Modules/PlaylistBuilder/Filters/ItemRule_Small");
            // Filtered is loaded from the same resource path as ParentFilter, so both show the
            // same icon.
            Filtered = ImageDpiHelper.GetImageResourse("Modules/PlaylistBuilder/Filters/ItemRule_Small");
            TimeBasedPlaylist = ImageDpiHelper.GetImageResourse("Modules/PlaylistBuilder/Insert/TimeDriven_Small");
            LinkedPlaylist = ImageDpiHelper.GetImageResourse("Modules/PlaylistBuilder/Misc/LinkPlaylist_Small");
            Missing = ImageDpiHelper.GetImageResourse("Common/Warnings/Missing_Small");
            OutOfRangePlaylist = ImageDpiHelper.GetImageResourse("Modules/PlaylistBuilder/Insert/OutOfRange_Small");
            // DeadAirPlaylist is loaded from the same warning path as Missing.
            DeadAirPlaylist = ImageDpiHelper.GetImageResourse("Common/Warnings/Missing_Small");
        }
    }
}
