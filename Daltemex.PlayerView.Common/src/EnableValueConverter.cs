using System;
using System.Globalization;
using System.Windows.Data;

namespace Daltemex.PlayerView.Common
{
    /// <summary>
    /// Shows the second bound value only while the first is true (e.g. a player's sync port only while it syncs as a
    /// parent); otherwise an empty text.
    /// </summary>
    public class EnableValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length < 2 || !(values[0] is bool) || !(bool)values[0])
            {
                return string.Empty;
            }
            return values[1] ?? string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
