/*
 * Chooses the image shown for a map area. An absolute Uri is returned unchanged, while null,
 * non-Uri or relative values fall back to the default small new-area image resource from
 * ImageDpiHelper. Conversion is one-way.
 */
using Daltemex.Moxie.ImageResources;
using System;
using System.Windows.Data;

namespace Daltemex.MapBuilder
{
    public class MapAreaImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Uri imageSource = value as Uri;
            if (imageSource != null && imageSource.IsAbsoluteUri == true)
            {
                return imageSource;
            }
            else
            {
                var DefaultImageResourcePath = "Modules/MapBuilder/Insert/NewArea_Small";
                return ImageDpiHelper.GetImageResourse(DefaultImageResourcePath);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
