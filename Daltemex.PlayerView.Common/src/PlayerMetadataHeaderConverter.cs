using System;
using System.Globalization;
using System.Windows.Data;
using Daltemex.Controls;

namespace Daltemex.PlayerView.Common
{
    /// <summary>The header of a player metadata column: "Player:" and the field, e.g. "Player:Region".</summary>
    public sealed class PlayerMetadataHeaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything but a LocalizedItem gives an empty header, never an exception.
            var item = value as LocalizedItem;
            return item == null ? string.Empty : ToString(item);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public static string ToString(LocalizedItem item)
        {
            // The field part is the item's own text, so a Region item gives "Player:Region".
            return PlayerViewResources.Player + ":" + item;
        }
    }
}
