using Daltemex.Moxie.ImageResources;
using System.Windows.Media.Imaging;

namespace Daltemex.Presentation.Design.Views.Ribbon.WebZoneTypeSelector
{
    /// <summary>
    /// A static container for the bitmap images used to show the Web Zone types.
    /// Since its such a simple class its being kept public just for convenience.
    /// </summary>
    public static class WebZoneImages
    {
        /// <summary>
        /// Native WPF Browser - Daltemex Snapshot Method web zone: IE
        /// </summary>
        public static BitmapImage IEWpfDaltemexSnapshotMethod;
        /// <summary>
        /// Native WPF Browser - WinForm Hosted web zone: IE
        /// </summary>
        public static BitmapImage IEWpfWinFormHosted;
        /// <summary>
        /// Native WPF Browser - Daltemex Snapshot Method web zone: FireFox/Gecko
        /// </summary>
        public static BitmapImage GeckoWpfDaltemexSnapshotMethod;
        /// <summary>
        /// Native WPF Browser - WinForm Hosted web zone: FireFox/Gecko
        /// </summary>
        public static BitmapImage GeckoWpfWinFormHosted;
        /// <summary>
        /// Native WPF Browser - Daltemex Snapshot Method web zone: Chromium
        /// </summary>
        public static BitmapImage ChromiumWpfDaltemexSnapshotMethod;
        /// <summary>
        /// Native WPF Browser - WinForm Hosted web zone: Chromium
        /// </summary>
        public static BitmapImage ChromiumWpfWinFormHosted;

        /// <summary>
        /// Loads the image files.
        /// </summary>
        static WebZoneImages()
        {
            // The images are loaded once, on first access to any member. The snapshot and hosted
            // variants of each browser share the same image path.
            IEWpfDaltemexSnapshotMethod = Moxie.ImageResources.ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Web/IE_Medium");
            IEWpfWinFormHosted = Moxie.ImageResources.ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Web/IE_Medium");
            GeckoWpfDaltemexSnapshotMethod = Moxie.ImageResources.ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Web/Firefox_Medium");
            GeckoWpfWinFormHosted = Moxie.ImageResources.ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Web/Firefox_Medium");
            ChromiumWpfDaltemexSnapshotMethod = Moxie.ImageResources.ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Web/Chromium_Medium");
            ChromiumWpfWinFormHosted = Moxie.ImageResources.ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Web/Chromium_Medium");
        }
    }
}
