/*
 * Returns true only when every value is an enum whose bits all lie inside the previous value's
 * bits; a null or non-enum value, or one with extra bits, gives false, and an empty array gives
 * true.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Daltemex.Controls.Converters
{
    /// <summary>
    /// Converts values of enums based on the value of a other bit field.
    /// </summary>
    public class CompareMultiBitValueConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            int result = int.MaxValue;

            foreach (object node in value)
            {
                if (node != null && node.GetType().IsEnum)
                {
                    var intNode = (int)node;

                    if (result == 0 && intNode != 0)
                    {
                        return false;
                    }

                    // A non-negative first value passes because int.MaxValue keeps all its bits; 7
                    // then 5 passes as 7 & 5 is 5, while 5 then 2 fails as 5 & 2 is 0.
                    result = result & intNode;

                    // If they don't match, we fail
                    if (result != intNode)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
