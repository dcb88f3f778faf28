/*
 * Supplies the pen-style preview image for a bound DashStyle by building a relative URI to an
 * assembly image and wrapping it in a BitmapImage. One image is cached per style object, so
 * repeated bindings reuse it.
 */
namespace Daltemex.Presentation.Design
{
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;


    internal class LineStyleToImageSourceConverter : IValueConverter
    {

        private const String ImagePath = "/Daltemex.Layout.Designer.Module;Component/Images/Table Zone/Pen Style/{0}.png";

        /// <summary>
        /// A null style is never stored, because dictionary keys cannot be null, so the None image
        /// is rebuilt on each null lookup.
        /// </summary>
        private Dictionary<DashStyle, ImageSource> _ImageCache = new Dictionary<DashStyle, ImageSource>();

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not a DashStyle becomes null here and therefore maps to the None
            // image.
            var lineThickness = value as DashStyle;

            return GetImageSource(lineThickness);
        }

        private ImageSource GetImageSource(DashStyle style)
        {
            if (style != null && _ImageCache.ContainsKey(style))
            {
                return _ImageCache[style];
            }

            String fileName;

            if (style == null)
            {
                fileName = "None";
            }
            else if (style.Dashes.Count == 0)
            {
                fileName = "Solid";
            }
            else if (style == DashStyles.Dot)
            {
                fileName = "Spaced Dots";
            }
            else if (style == DashStyles.Dash)
            {
                fileName = "Lg Dashes";
            }
            else if (style == DashStyles.DashDot)
            {
                fileName = "Lg Dash Dot";
            }
            else if (style == DashStyles.DashDotDot)
            {
                fileName = "Sm Dash Dot Dot";
            }
            else
            {
                // default to NONE here
                fileName = "None";
            }

            // For example, DashStyles.Dash gives ".../Pen Style/Lg Dashes.png".
            var uri = new Uri(String.Format(ImagePath, fileName), UriKind.Relative);
            var imageSource = new BitmapImage(uri);

            if (style != null)
            {
                _ImageCache.Add(style, imageSource);
            }

            return imageSource;

        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
