/*
 * Converts enum values to text for WPF bindings, using the dialog assembly's resources through
 * ResourceEnumConverter. Three values bypass the resource lookup and get fixed text.
 */
using System;
using System.ComponentModel;
using System.Windows.Data;

using Infralution.Localization.Wpf;

namespace Daltemex.Controls.Dialogs
{
    public class LocalizedEnumConverter : ResourceEnumConverter, IValueConverter
    {
        public LocalizedEnumConverter(Type type) : base(type, Properties.Resources.ResourceManager)
        {}

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // "Cell" and "Details" are returned unchanged and "FullText" becomes "Full text";
            // every other value goes through the resource-based ConvertTo. The value must be
            // non-null.
            if (value.ToString().Equals("Cell") || value.ToString().Equals("Details") || value.ToString().Equals("FullText"))
            {
                if (value.ToString().Equals("FullText"))
                {
                    return "Full text";
                }

                return value.ToString();
            }

            return ConvertTo(null, culture, value, targetType);
        }

        /// <summary>
        /// Turns displayed text back into an enum value through the resource-based ConvertFrom.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ConvertFrom(null, culture, value);   
        }

        public static string ToString<T>(T value)
        {
            // Uses whichever TypeConverter is registered for T, which is not necessarily this
            // class.
            var converter = TypeDescriptor.GetConverter(typeof(T));

            return converter.ConvertToString(value);
        }
    }
}
