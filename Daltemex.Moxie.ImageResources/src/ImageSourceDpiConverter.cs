/*
 * Returns a pack URI string, rather than a loaded image, for a DPI-specific file in the Images
 * folder of the Daltemex.Moxie.ImageResources assembly. The file name follows the same suffix rule
 * as ImageDpiConverter and reads its CurrentDpi, so the suffix reflects whatever bucket that class
 * has already stored.
 */
namespace Daltemex.Moxie.ImageResources
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;

    [ValueConversion(typeof(BitmapImage), typeof(string), ParameterType = typeof(string))]
    public class ImageSourceDpiConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var name = parameter as string;
            if (!string.IsNullOrEmpty(name))
            {
                // Example: "Save" with CurrentDpi 192 gives ".../Component/Images/Save_192.png".
                return string.Format(
                    "pack://application:,,,/Daltemex.Moxie.ImageResources;Component/Images/{0}", 
                    GetImageResourceFullName(name));
            }

            // Used for a missing, empty or non-string parameter.
            return "pack://application:,,,/Daltemex.Moxie.ImageResources;Component/Images/Colors/EmptyImage.png";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        private static string GetImageResourceFullName(string resourcename)
        {
            if (resourcename.ToLower().EndsWith(".png"))
            {
                return resourcename;
            }

            return string.Format("{0}_{1}.png", resourcename, ImageDpiConverter.CurrentDpi);
        }
    }
}
