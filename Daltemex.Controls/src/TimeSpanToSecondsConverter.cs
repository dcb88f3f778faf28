/*
 * Converts between a TimeSpan and its total seconds for WPF bindings, mapping null or any other
 * type to 0 or TimeSpan.Zero.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Daltemex.Controls
{
    public sealed class TimeSpanToSecondsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                // This may be a bogus value, but with this setting, the controls actually have values.
                return 0;
            }

            // For example, a TimeSpan of one and a half minutes gives 90.0.
            if (value is TimeSpan)
                return ((TimeSpan)value).TotalSeconds;

            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return TimeSpan.Zero;
            }

            // Only a boxed double is accepted; any other type yields TimeSpan.Zero.
            if (value is Double)
                return TimeSpan.FromSeconds((double)value);

            return TimeSpan.Zero;
        }
    }
}
