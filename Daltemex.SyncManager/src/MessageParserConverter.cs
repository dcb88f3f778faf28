using System;
using System.Globalization;
using System.Windows.Data;

namespace Daltemex.SyncManager
{
    /// <summary>
    /// Splits a message into a value pair
    /// </summary>
    /// <remarks>
    /// This is a adhoc component to splits a message containing a TAB into a value pair.
    /// Example:  "1000000\t1000000"  
    /// </remarks>
    public class MessageParserConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }


            string stringValue = value as string;

            if (stringValue != null)
            {
                string[] values = null;
                try
                {
                    values = stringValue.Split('\t');

                    // Parameter "1" returns the text before the first tab, any other parameter the
                    // text after it, e.g. "1000000\t2000" gives "2000"; with no tab the index
                    // throws and the whole string is returned.
                    if (parameter as string == "1")
                    {
                        return values[0];
                    }
                    else
                    {
                        return values[1];
                    }
                }
                catch (Exception)
                {
                }

            }
            // Non-string values are returned as their ToString text.
            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
