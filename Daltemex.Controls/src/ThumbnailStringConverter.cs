using System;
using System.Globalization;
using System.Windows.Data;
using Daltemex.Data;

namespace Daltemex.Controls
{
    /// <summary>
    /// Gives the locator of an item's thumbnail (its "Thumbnail" system metadata) as the data server the list
    /// shows (Connection) names it; null for anything without one.
    /// </summary>
    public class ThumbnailStringConverter : IValueConverter
    {
        public BackboneConnection Connection { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var data = value as BackboneData;
            MetaDataField field;
            if (data == null || !data.SystemMetadata.TryGetValue("Thumbnail", out field) || field.Value == null)
            {
                return null;
            }
            var locator = field.Value.ToString();
            if (Connection != null)
            {
                var pointer = Connection.ResolvePointer(locator, false, false);
                return pointer.IsValid ? pointer.FullPath : null;
            }
            return locator;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
