using System;
using System.Globalization;
using System.Windows.Data;

using Daltemex.Data;

namespace Daltemex.Controls.Dialogs
{
    public sealed class GetDataContentConverter : IValueConverter 
    {
        #region IValueConverter Members

        /// <summary>
        /// Folders become a data list so their columns can be shown, a single data item is shown as
        /// its value, and any other value passes through unchanged.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            //folders need to be converted to list inn order to display the "columns" of data
            var folder = value as BackboneDataFolder;
            if (folder != null)
            {
                return DataList.GetDataList(folder);
            }

            //convert a piece data to it's value in a hopefully unnessary last-resort measure
            var data = value as BackboneData;
            if (data != null)
            {
                return data.Value;
            }
            return value;
        }

        /// <summary>
        /// This method does not support the Convert back functionality.
        /// </summary>
        /// <exception cref="NotSupportedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter is one-way only, so binding it two-way throws.
            throw new NotSupportedException();
        }

        #endregion
    }
}
