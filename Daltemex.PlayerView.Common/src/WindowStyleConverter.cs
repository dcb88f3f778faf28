using System;
using System.Globalization;
using System.Windows.Data;

namespace Daltemex.PlayerView.Common
{
    /// <summary>Shows a player window's style (a WindowStyle name): None is borderless, any other style has a border.</summary>
    public sealed class WindowStyleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ToString(value == null ? string.Empty : value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public static string ToString(string style)
        {
            return string.Equals(style, "None", StringComparison.OrdinalIgnoreCase)
                ? PlayerViewResources.PlayerWindowStyleEnum_None
                : PlayerViewResources.PlayerWindowStyleEnum_Border;
        }

        /// <summary>The text of a window style kept as its number (a WindowStyle value: 0 is None).</summary>
        public static string FromInt(int style)
        {
            return ToString(style == 0 ? "None" : string.Empty);
        }
    }
}
