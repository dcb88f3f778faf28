/*
 * Scales a base icon size in pixels to the width used at the current DPI bucket. Convert refreshes
 * the shared static _currentDpi from ImageDpiHelper, reads the base size from the converter
 * parameter and passes it to GetDpiWidth. GetDpiWidth maps the sizes 16, 32 and 64 and returns any
 * other size unchanged.
 */
namespace Daltemex.Moxie.ImageResources
{
    using System;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;

    [ValueConversion(typeof(BitmapImage), typeof(string), ParameterType = typeof(string))]
    public class ImageDpiWidthConverter : IValueConverter
    {
        /// <summary>
        /// Shared by all instances and by the static GetDpiWidth; it stays 0 until some Convert
        /// call runs, and until then GetDpiWidth returns every size unchanged.
        /// </summary>
        private static int _currentDpi;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            _currentDpi = ImageDpiHelper.DetermineDpiFactor();
                var parameterString = parameter as string;
                if (!string.IsNullOrEmpty(parameterString))
                {
                int originalSize = 16;
                    // On a parse failure TryParse sets originalSize to 0, so a parameter such as
                    // "abc" yields width 0.
                    int.TryParse(parameterString, out originalSize);
                return GetDpiWidth(originalSize);
                }
                // No parameter, or one that is not a string, is treated as a 16-pixel icon.
                return GetDpiWidth(16);
            }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Returns the constant 86 for any input.
            return 86;
        }

        public static int GetDpiWidth(int originalSize)
        {
            // Comparing the number's text to "16" is the same as testing originalSize == 16.
            // Example: at bucket 144 a 16 becomes 24, a 32 becomes 48, a 64 becomes 80, and a 24
            // stays 24.
            if (String.Compare(originalSize.ToString(), "16", StringComparison.OrdinalIgnoreCase) == 0)
            {
                switch (_currentDpi)
                {
                    case 120:
                        return 20;
                    case 144:
                        return 24;
                    case 192:
                        return 32;

                    default:
                        return 16;
                }
            }

            if (String.Compare(originalSize.ToString(), "32", StringComparison.OrdinalIgnoreCase) == 0)
            {
                switch (_currentDpi)
                {
                    case 120:
                        return 40;
                    case 144:
                        return 48;
                    case 192:
                        return 64;

                    default:
                        return 32;
                }

            }

            if (String.Compare(originalSize.ToString(), "64", StringComparison.OrdinalIgnoreCase) == 0)
            {
                switch (_currentDpi)
                {
                    case 120:
                        return 72;
                    case 144:
                        return 80;
                    case 192:
                        return 88;
                    default:
                        return 64;
                }

            }
            return originalSize;
        }
    }
}
