/*
 * Binding converter that turns any value into whether its text is non-empty; it works in one
 * direction only.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Daltemex.Script.Editor.Module
{
    public class StringLengthToBooleanConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null gives false. Otherwise ToString decides, so "" gives false, while the number 0,
            // as "0", gives true.
            if (value == null) return false;

            return value.ToString().Length > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
