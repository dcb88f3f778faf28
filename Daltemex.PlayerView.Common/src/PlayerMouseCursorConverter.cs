using System;
using System.Globalization;
using System.Windows.Data;

namespace Daltemex.PlayerView.Common
{
    /// <summary>Shows a player's mouse cursor setting (PlayerMouseCursor as a number): 1 always on, 2 always off, else hidden when idle.</summary>
    public sealed class PlayerMouseCursorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ToString(value == null ? string.Empty : value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public static string ToString(string mouseCursor)
        {
            int value;
            // Only the numeric form is read. Text that is not an integer, including the enum's
            // name, leaves value at 0.
            int.TryParse(mouseCursor, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
            // Any number other than the two named ones shows hide-when-idle, including 0 from
            // unparsed text.
            switch ((PlayerMouseCursor)value)
            {
                case PlayerMouseCursor.AlwaysOn:
                    return PlayerViewResources.PlayerMouseCursor_AlwaysOn;
                case PlayerMouseCursor.AlwaysOff:
                    return PlayerViewResources.PlayerMouseCursor_AlwaysOff;
                default:
                    return PlayerViewResources.PlayerMouseCursor_HideWhenIdle;
            }
        }
    }
}
