/*
 * Turns a player window's state name into display text for a binding: Convert passes the value's
 * text, or empty text for null, to the static ToString, and converting back is refused.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Daltemex.PlayerView.Common
{
    /// <summary>Shows a player window's state (a WindowState name): maximized, minimized, else normal.</summary>
    public sealed class WindowStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ToString(value == null ? string.Empty : value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public static string ToString(string state)
        {
            // Only the names Maximized and Minimized are matched, ignoring case; numeric text,
            // empty text or any other name shows as Normal.
            if (string.Equals(state, WindowStateEnum.Maximized.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                return PlayerViewResources.WindowStateEnum_Maximized;
            }
            if (string.Equals(state, WindowStateEnum.Minimized.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                return PlayerViewResources.WindowStateEnum_Minimized;
            }
            return PlayerViewResources.WindowStateEnum_Normal;
        }
    }
}
