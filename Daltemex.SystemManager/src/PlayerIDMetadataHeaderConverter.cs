/*
 * Builds a column header by joining the localized PlayerID label and a LocalizedItem's text with a
 * colon. Values that aren't a LocalizedItem give an empty header.
 */
using System;
using System.Windows.Data;
using Daltemex.Controls;
using Daltemex.SystemManager.Properties;

using System.Globalization;

namespace Daltemex.SystemManager
{
    public sealed class PlayerIDMetadataHeaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            LocalizedItem item = value as LocalizedItem;
            if(item != null)
            {
                return ToString(item);
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public static string ToString(LocalizedItem item)
        {
            // For an item whose text is X, the result is the PlayerID resource string followed by
            // ":X".
            return Resources.PlayerID + ":" + item.ToString();
        }
    }
}
