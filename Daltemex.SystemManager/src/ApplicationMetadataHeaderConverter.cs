using System;
using System.Globalization;
using System.Windows.Data;
using Daltemex.Controls;
using Daltemex.SystemManager.Properties;

namespace Daltemex.SystemManager
{
    /// <summary>The header of an application metadata column: "Application:" and the field, e.g. "Application:Region".</summary>
    public sealed class ApplicationMetadataHeaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var item = value as LocalizedItem;
            // Anything but a LocalizedItem gives an empty header. The field part is the item's
            // string form.
            return item == null ? string.Empty : Resources.Application + ":" + item;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Headers are one-way and are never converted back.
            throw new NotSupportedException();
        }
    }
}
