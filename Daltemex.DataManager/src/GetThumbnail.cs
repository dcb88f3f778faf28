using System;
using System.Globalization;
using System.Windows.Data;
using Daltemex.Data;

namespace Daltemex.DataManager
{
    /// <summary>The thumbnail of a data item (values: the item and its connection), from the thumbnails kept for the items.</summary>
    public class GetThumbnail : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var item = values != null && values.Length > 1 ? values[0] as BackboneDataItem : null;
            var connection = item == null ? null : values[1] as BackboneConnection;
            return connection == null ? null : ThumbnailList.GetThumbnail(item, connection);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
