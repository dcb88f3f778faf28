/*
 * Binding converter that reads one value from a MetaDataDictionary, using the converter parameter
 * as the key; it only works one way.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using Daltemex.Data;
using Daltemex.Common;

namespace Daltemex.SystemManager
{
    class GetUserMetadata : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The as casts pass null instead of throwing when the value or parameter has another
            // type.
            return SystemManagerCommon.GetMetadataValue(value as MetaDataDictionary, parameter as string);
        }

        
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture){
            throw new NotSupportedException();
        }

        #endregion
    }
}
