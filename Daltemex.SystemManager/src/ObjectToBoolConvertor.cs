/*
 * Binding converter that turns any bound value into a bool by parsing its text, and turns it back
 * into text.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

using Daltemex.Data;

namespace Daltemex.SystemManager
{
    public class ObjectToBoolConvertor : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture){
            if (value == null) return false;
            
            bool retVal = false;
            // A value gives true only if its text parses, so the int 1 gives "1" and fails to
            // false.
            if (Boolean.TryParse(value.ToString(), out retVal)){
                return retVal;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture){
            // Gives back the text form, so true becomes "True".
            return value.ToString();
        }

        #endregion
    }
}
