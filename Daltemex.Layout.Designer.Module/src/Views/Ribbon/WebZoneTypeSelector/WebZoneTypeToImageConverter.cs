using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Daltemex.Presentation.Design.Views.Ribbon.WebZoneTypeSelector
{
    /// <summary>
    /// Controller to associate to the image for a given selection
    /// </summary>
    public class WebZoneTypeToImageConverter : IValueConverter
    {
        /// <summary>
        /// Convert the image.
        /// </summary>
        /// <param name="value">Data value produced by the binding source</param>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            BitmapImage image = null;

            if (value is WebZoneTypeWrapper)
            {
                var wmpsel = value as WebZoneTypeWrapper;
                // Only the WpfDaltemexSnapshotMethod and NativeWinFormHosted categories have images.
                // Any other category, or any other browser, leaves the image null.
                if (wmpsel.Browser == WebBrowserType.IE)
                {
                    if (wmpsel.FeatureCategory == WebZoneFeaturesAndRenderingCategory.WpfDaltemexSnapshotMethod)
                    {
                        image = WebZoneImages.IEWpfDaltemexSnapshotMethod;
                    }
                    else if (wmpsel.FeatureCategory == WebZoneFeaturesAndRenderingCategory.NativeWinFormHosted)
                    {
                        image = WebZoneImages.IEWpfWinFormHosted;
                    }
                }
                else if (wmpsel.Browser == WebBrowserType.Gecko)
                {
                    if (wmpsel.FeatureCategory == WebZoneFeaturesAndRenderingCategory.WpfDaltemexSnapshotMethod)
                    {
                        image = WebZoneImages.GeckoWpfDaltemexSnapshotMethod;
                    }
                    else if (wmpsel.FeatureCategory == WebZoneFeaturesAndRenderingCategory.NativeWinFormHosted)
                    {
                        image = WebZoneImages.GeckoWpfWinFormHosted;
                    }
                }
                else if (wmpsel.Browser == WebBrowserType.Chromium)
                {
                    if (wmpsel.FeatureCategory == WebZoneFeaturesAndRenderingCategory.WpfDaltemexSnapshotMethod)
                    {
                        image = WebZoneImages.ChromiumWpfDaltemexSnapshotMethod;
                    }
                    else if (wmpsel.FeatureCategory == WebZoneFeaturesAndRenderingCategory.NativeWinFormHosted)
                    {
                        image = WebZoneImages.ChromiumWpfWinFormHosted;
                    }
                }
            }

            return image;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value"> Data value that is produced by the binding target.</param>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns the value unchanged, so binding back does not turn an image into a wrapper.
            return value;
        }        
    }
}
