using System;
using System.Globalization;
using System.Windows.Data;

namespace Daltemex.PlayerView.Common
{
    /// <summary>
    /// Shows a player's spot content interrupt mode (SpotInterruptMode as a number or its text): 1 finishes the current
    /// content first, anything else interrupts it immediately.
    /// </summary>
    public sealed class SpotContentInterruptConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ToString(value == null ? string.Empty : value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public static string ToString(string mode)
        {
            int value;
            int.TryParse(mode, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
            return value == (int)SpotInterruptMode.Finish ? PlayerViewResources.SpotInterruptMode_Finish : PlayerViewResources.SpotInterruptMode_Immediate;
        }
    }
}
