/*
 * Reads the screen's horizontal logical DPI through the GDI GetDeviceCaps call, caches the raw
 * value, and reduces it to one of three buckets (96, 144 or 192) that the converters use to pick
 * image variants and widths. RibbonBarHeight reads the raw value rather than the bucket to choose
 * a ribbon height per section. GetImageResourse here only forwards to ImageDpiConverter's shared
 * cache.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;

// ReSharper disable CheckNamespace
namespace Daltemex.Moxie.ImageResources
// ReSharper restore CheckNamespace
{
    public static class ImageDpiHelper
    {
       

        #region Private variable

        /// <summary>
        /// Raw LOGPIXELSX value of the screen; zero until DetermineDpiFactor first queries GDI.
        /// </summary>
        private static double xDpiFactor;
        #endregion

        /// <summary>
        /// Index values passed to GetDeviceCaps for horizontal and vertical logical pixels per
        /// inch.
        /// </summary>
        public enum DeviceCap
        {
            
            Logpixelsx = 88,
            Logpixelsy = 90
        }
        /// <summary>
        /// RibbonTab has no case of its own in RibbonBarHeight, so it gets the 86 fallback at every
        /// DPI.
        /// </summary>
        public enum RibbonSection
        {
            RibbonBar,
            RibbonTab,
            Ribbon,
            // Names the callers use for the same sections (each sizes its first tab's bar panel).
            Small = RibbonBar,
            Standard = RibbonBar,
            Main = RibbonBar,
            PageCommandBar = RibbonBar,
            None = RibbonBar,
            Large = Ribbon
        }

        [DllImport("gdi32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
        public static extern int GetDeviceCaps(
            IntPtr hDc, int nIndex);
        public static int DetermineDpiFactor()
        {
            // After the first call the raw GDI value is cached, and later calls map that cached
            // value to the same bucket.
            if (!(xDpiFactor == 0))
                return xDpiFactor <= 100 ? 96 : xDpiFactor <= 150 ? 144 : 192;

            // Gets a device context for the whole screen, which GetDeviceCaps needs.
            var g = System.Drawing.Graphics.FromHwnd(System.IntPtr.Zero);
            var desktop = g.GetHdc();

            xDpiFactor = Convert.ToDouble(GetDeviceCaps(desktop, (int)DeviceCap.Logpixelsx));
            // Example: a raw value of 120 (125% scaling) is at or below 125 and returns 144, while
            // 168 returns 192.
            if (xDpiFactor <= 100)
            {
                return 96;
            }
            if (xDpiFactor <= 125)
            {
                return 144;
            }
            if (xDpiFactor <= 150)
            {
                return 144;
            }
            return 192;
        }

        /// <summary>
        /// Heights are chosen by the exact raw values 96, 120 and 144 or by any value of 192 and
        /// up; for example raw 144 with Ribbon gives 124, while a raw 168 or a RibbonTab request
        /// falls through to 86.
        /// </summary>
        public static double RibbonBarHeight(RibbonSection section = RibbonSection.RibbonBar)
        {
            // Called only so that xDpiFactor is loaded; the returned bucket is not used here.
            DetermineDpiFactor();
            if (xDpiFactor == 96)
            {
                switch (section)
                {
                    case RibbonSection.RibbonBar:
                        return 80 + 6; // 6 is (Margin * 2)
                    case RibbonSection.Ribbon:
                        return 100 + 6;
                }
            }

            if (xDpiFactor == 120)
            {
                switch (section)
                {
                    case RibbonSection.RibbonBar:
                        return 90 + 6;
                    case RibbonSection.Ribbon:
                        return 110 + 6;
                }
            }

            if (xDpiFactor == 144)
            {
                switch (section)
                {
                    case RibbonSection.RibbonBar:
                        return 104 + 6;
                    case RibbonSection.Ribbon:
                        return 118 + 6;
                }
            }

            if (xDpiFactor >= 192)
            {
                switch (section)
                {
                    case RibbonSection.RibbonBar:
                        return 116 + 6;
                    case RibbonSection.Ribbon:
                        return 126 + 6;
                }
            }
            return 80+6;
        }

        public static BitmapImage GetImageResourse(string resourceName)
        {
            return ImageDpiConverter.GetImageResourse(resourceName);
        }
    }
}
