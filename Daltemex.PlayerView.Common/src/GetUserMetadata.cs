using System;
using System.Globalization;
using System.Windows.Data;
using Daltemex.Data;

namespace Daltemex.PlayerView.Common
{
    /// <summary>The text of one user metadata field (the parameter names it) of the bound metadata.</summary>
    public class GetUserMetadata : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return PlayerCommon.GetMetadataValue(value as MetaDataDictionary, parameter as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
