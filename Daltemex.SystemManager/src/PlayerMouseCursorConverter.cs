/*
 * Converts a player mouse cursor setting code into localized text. A code of 1 means always on, 2
 * means always off, and any other number or unparsable text means hide when idle.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using Daltemex.SystemManager.Properties;

namespace Daltemex.SystemManager
{
    public sealed class PlayerMouseCursorConverter : IValueConverter
    {
        /// <summary>
        /// Empty text goes straight to the hide-when-idle text. Other values go through their
        /// string form, so a boxed int 2 and the string "2" give the same result.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(value.ToString()))
            {
                return Resources.PlayerMouseCursor_HideWhenIdle;
            }
            return ToString(value.ToString());
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        public static string ToString(string windowLock)
        {
            int state = 0;
            // A failed parse leaves state at 0, so "abc" falls to the default case just as "0"
            // does.
            int.TryParse(windowLock, out state);
            switch (state)
            {
                case 1:
                    return Resources.PlayerMouseCursor_AlwaysOn;
                case 2:
                    return Resources.PlayerMouseCursor_AlwaysOff;
                default:
                    {
                        return Resources.PlayerMouseCursor_HideWhenIdle;
                    }
            }
        }

        /// <summary>
        /// Same mapping as ToString, for callers that already hold an int.
        /// </summary>
        public static string FromInt(int mouseState)
        {
            switch (mouseState)
            {
                case 1:
                    return Resources.PlayerMouseCursor_AlwaysOn;
                case 2:
                    return Resources.PlayerMouseCursor_AlwaysOff;
                default:
                    {
                        return Resources.PlayerMouseCursor_HideWhenIdle;
                    }
            }
        }

    }
}
