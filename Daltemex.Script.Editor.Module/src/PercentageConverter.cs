/*
 * One-way binding converter that multiplies the bound value by the numeric converter parameter and
 * returns a double. It returns 0 when either one fails to parse; converting back always throws
 * NotImplementedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Daltemex.Script.Editor.Module
{
    public class PercentageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                              CultureInfo culture)
        {
            decimal theValue;

            // A null value, or a null parameter below, throws NullReferenceException at ToString.
            var valueString = value.ToString();

            // The value parses with the current culture and the parameter with the invariant
            // culture. For example, value 200 with parameter "0.5" gives 100.0.
            bool valueIsDecimal = decimal.TryParse(valueString, out theValue);

            if (!valueIsDecimal)
                return 0;

            decimal theParameter;

            var parameterString = parameter.ToString();

            bool parameterisDecimal = decimal.TryParse(parameterString, NumberStyles.Number,
                                                       CultureInfo.InvariantCulture, out theParameter);

            if (!parameterisDecimal)
                return 0;

            return System.Convert.ToDouble(theValue * theParameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                  CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
