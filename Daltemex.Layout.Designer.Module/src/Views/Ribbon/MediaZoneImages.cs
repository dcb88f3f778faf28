/*
 * Holds the ribbon icons for the media players as static fields. All of them are loaded once by
 * the static constructor through ImageDpiHelper. Each Native field is loaded from the same
 * resource path as its non-native partner, so the two members of a pair show the same picture.
 */
using Daltemex.Moxie.ImageResources;
using System.Windows.Media.Imaging;

namespace Daltemex.Presentation.Design.Views.Ribbon
{
    public static class MediaZoneImages
    {
        public static BitmapImage WMPlayerImage;
        public static BitmapImage WMNativePlayerImage;

        public static BitmapImage VLCPlayerImage;
        public static BitmapImage VLCNativePlayerImage;

        public static BitmapImage StreamPlayerImage;
        public static BitmapImage StreamNativePlayerImage;

        public static BitmapImage MpvPlayerImage;
        public static BitmapImage MpvNativePlayerImage;
        /// <summary>
        /// The static constructor runs before the class is first used, so every field is assigned
        /// before any reader sees it. The fields are public and writable, so other code can replace
        /// them afterwards.
        /// </summary>
        static MediaZoneImages()
        {
            WMPlayerImage = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Media/Wm_Medium");
            WMNativePlayerImage = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Media/Wm_Medium");
            VLCPlayerImage = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Media/Vlc_Medium");
            VLCNativePlayerImage = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Media/Vlc_Medium");
            StreamPlayerImage = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Media/Stream_Medium");
            StreamNativePlayerImage = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Media/Stream_Medium");
            MpvPlayerImage = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Media/Mpv_Medium");
            MpvNativePlayerImage = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Media/Mpv_Medium");
        }
    }
}
