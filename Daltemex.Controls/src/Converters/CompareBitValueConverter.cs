using System;
using System.Globalization;
using System.Windows.Data;

namespace Daltemex.Controls.Converters
{
    /// <summary>
    /// True when every bit of the flag given as the parameter is set in the value (an enum or a number), e.g. a SyncState
    /// of 3 with the parameter AsParent (2); false for a missing value or parameter.
    /// </summary>
    public class CompareBitValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || parameter == null)
            {
                return false;
            }
            try
            {
                var bits = System.Convert.ToInt64(value, CultureInfo.InvariantCulture);
                var flag = System.Convert.ToInt64(parameter, CultureInfo.InvariantCulture);
                return (bits & flag) == flag;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (InvalidCastException)
            {
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
