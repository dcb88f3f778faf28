namespace Daltemex.Presentation.Design
{
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;


    /// <summary>
    /// Supplies the pen-weight preview image for a bound double thickness. It builds a relative URI
    /// from the number and caches one BitmapImage per distinct value.
    /// </summary>
    internal class LineThicknessToImageSourceConverter : IValueConverter
    {

        private const String ImagePath = "/Daltemex.Layout.Designer.Module;Component/Images/Table Zone/Pen Weight/{0} pt.png";

        /// <summary>
        /// Keys are exact doubles, so 1 and 1.0000001 get separate entries and separate images.
        /// </summary>
        private Dictionary<double, ImageSource> _ImageCache = new Dictionary<double, ImageSource>();

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // Values that are not doubles, including boxed integers, get no image at all rather
            // than a fallback.
            if (value == null || !(value is double))
            {
                return null;
            }

            return GetImageSource((double)value);
        }

        private ImageSource GetImageSource(double value)
        {
            // The lookup comes before the URI is built, so each thickness creates its BitmapImage
            // only once per converter instance.
            if (_ImageCache.ContainsKey(value))
            {
                return _ImageCache[value];
            }

            // The value is formatted with the invariant culture, e.g. 1.5 gives "1.5 pt.png";
            // thicknesses without a matching image file still produce a BitmapImage for that path.
            var uri = new Uri(String.Format(CultureInfo.InvariantCulture, ImagePath, value), UriKind.Relative);
            var imageSource = new BitmapImage(uri);

            _ImageCache.Add(value, imageSource);

            return imageSource;

        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
