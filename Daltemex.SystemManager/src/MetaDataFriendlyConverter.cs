/*
 * Turns serialized metadata text into a readable string by parsing it with MetaDataDictionary and
 * asking for its friendly form.
 */
using System;
using System.Windows.Data;
using Daltemex.Data;
using System.Globalization;

namespace Daltemex.SystemManager
{
    /// <summary>
    /// Converter used in the UI to convert serialized metadata to a readable string
    /// </summary>
    public sealed class MetaDataFriendlyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ToString(value, parameter as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public static string ToString(object value, string column)
        {
            if(value != null)
            {
                try
                {
                    // A value that is not a string fails the cast. That, and any parse error, is
                    // swallowed, so the cell shows empty text.
                    MetaDataDictionary dict = MetaDataDictionary.FromString((string)value);
                    return dict.ToFriendlyString();
                }
                catch(Exception)
                {
                }
            }

            // Also returned for null values.
            return string.Empty;
        }
    }
}
