using System;
using System.Globalization;
using System.Windows.Data;

namespace Daltemex.PlayerView.Common
{
    /// <summary>Shows a player's window lock (PlayerWindowLock as a number): 1 locks the window state, anything else none.</summary>
    public sealed class PlayerWindowLockConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ToString(value == null ? string.Empty : value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public static string ToString(string windowLock)
        {
            int value;
            // Text that is not an integer, including the enum's name, leaves value at 0 and shows
            // none.
            int.TryParse(windowLock, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
            return FromInt(value);
        }

        public static string FromInt(int windowLock)
        {
            // Only the exact LockWindowState value shows locked; every other number shows none.
            return windowLock == (int)PlayerWindowLock.LockWindowState ? PlayerViewResources.PlayerWindowLock_LockWindowState : PlayerViewResources.PlayerWindowLock_None;
        }
    }
}
