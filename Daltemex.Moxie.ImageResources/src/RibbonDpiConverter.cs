/*
 * Gives a ribbon height in pixels for binding and ignores the bound value. The parameter "bar", in
 * any casing, selects the RibbonBar height, and every other parameter, null included, selects the
 * Ribbon height, both taken from ImageDpiHelper.RibbonBarHeight.
 */
namespace Daltemex.Moxie.ImageResources
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    [ValueConversion(typeof(int), typeof(double), ParameterType = typeof(string))]
    public class RibbonDpiConverter : IValueConverter
    {
        /// <summary>
        /// Holds the bucket from the most recent Convert call, shared by all instances.
        /// </summary>
        private static double _currentDpi;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            _currentDpi = ImageDpiHelper.DetermineDpiFactor();
            var height = parameter as string;
            if (String.Compare(height, "bar", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ImageDpiHelper.RibbonBarHeight(ImageDpiHelper.RibbonSection.RibbonBar);
            }
            return ImageDpiHelper.RibbonBarHeight(ImageDpiHelper.RibbonSection.Ribbon);
        }


        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {

            // Returns the constant 86 for any input.
            return 86;
        }
    }
}
