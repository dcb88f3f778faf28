/*
 * Converts between int or double positions in the view model and nullable double values used by
 * the bound editor. Values in other shapes pass through unchanged.
 */
using System;
using System.Windows.Data;

namespace Daltemex.Presentation.Design.Views.Ribbon.WebViews
{
    public class BrowserPositionValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // An int is returned as is, whatever the target type.
            if (value is int)
            {
                int intValue = (int)value;
                return intValue;
            }
            if (targetType == typeof(double?))
            {
                // A boxed double? that has a value is a boxed double, so this check also matches
                // such values going to a double? target.
                if (value is double )
                {
                    double doubleValue = (double)value;
                    double? nullableValue = doubleValue;
                    return nullableValue;
                }
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (value == null) return null;

            // Math.Round uses banker's rounding by default, so 2.5 becomes 2 and 3.5 becomes 4,
            // while 2.6 becomes 3. Values that are not doubles are returned unchanged.
            if (value is double?)
            {
                double? nullableValue = (double?)value;
                int val = (int)Math.Round(nullableValue.Value);
                return val;
            }

            return value;
        }
    }
}
