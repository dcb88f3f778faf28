/*
 * Turns a data item's server value status into a flag image: red for Differs, green for Normal and
 * yellow for Null. The multi-value form reads the status from the BackboneDataItem in values[0],
 * and the single-value form takes a ValueSet directly. Both return the shared images from
 * DataManagerImages, and converting back is unsupported.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;

using Daltemex.Data;

namespace Daltemex.DataManager.ImgHelpers
{
    public class ServerValueEqualityStatusToImage : IMultiValueConverter, IValueConverter
    {
        #region IMultiValueConverterConvert

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only values[0] is read; if it is not a BackboneDataItem, the result is null.
            BackboneDataItem item = values[0] as BackboneDataItem;

            if (item == null)
                return null;

            // Yellow is the default, so a ValueSet member not listed below still shows the yellow
            // flag here, unlike in the single-value form.
            BitmapImage serverValueSetStatePic = DataManagerImages.FlagYellow;

            switch (item.IsServerValueSet)
            {
                case ValueSet.Differs:
                    serverValueSetStatePic = DataManagerImages.FlagRed;
                    break;
                case ValueSet.Normal:                    
                    serverValueSetStatePic = DataManagerImages.FlagGreen;
                    break;
                case ValueSet.Null:
                    serverValueSetStatePic = DataManagerImages.FlagYellow;
                    break;
            }

            return serverValueSetStatePic;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IValueConverterConvert

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is ValueSet)
            {
                ValueSet serverValueStatus = (ValueSet)value;

                // Because this starts as null, any ValueSet member not listed returns null, and so
                // does a value that is not a ValueSet.
                BitmapImage serverValueSetStatePic = null;

                switch (serverValueStatus)
                {
                    case ValueSet.Differs:
                        serverValueSetStatePic = DataManagerImages.FlagRed;
                        break;
                    case ValueSet.Normal:
                        serverValueSetStatePic = DataManagerImages.FlagGreen;
                        break;
                    case ValueSet.Null:
                        serverValueSetStatePic = DataManagerImages.FlagYellow;
                        break;
                }

                return serverValueSetStatePic;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
