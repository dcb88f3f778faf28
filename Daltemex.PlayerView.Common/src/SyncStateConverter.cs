/*
 * Turns a player's sync state, given as a SyncState name or number, into display text for a
 * binding through the static ToString, which Convert feeds with the value's text; converting back
 * is refused.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Daltemex.PlayerView.Common
{
    /// <summary>Shows a player's sync state (SyncState as a number or its text): as child, as parent, as both, or off.</summary>
    public sealed class SyncStateConverter : IValueConverter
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
            SyncState value;
            // Case is ignored and numeric text parses too; null, empty or unreadable text becomes
            // None, and None, like any number with no case below, shows as Off.
            if (!Enum.TryParse(state, true, out value))
            {
                value = SyncState.None;
            }
            switch (value)
            {
                case SyncState.AsChild:
                    return PlayerViewResources.AsChild;
                case SyncState.AsParent:
                    return PlayerViewResources.AsParent;
                case SyncState.AsBoth:
                    return PlayerViewResources.AsBoth;
                default:
                    return PlayerViewResources.Off;
            }
        }
    }
}
