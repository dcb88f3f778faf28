/*
 * Shows an enum-like value as a localised string from a resource manager. The key is built from
 * the value's type name, its text and an optional tag passed as the converter parameter. When no
 * entry is found, the value itself is returned.
 */
namespace Daltemex.Presentation.Controls
{
    using System;
    using System.Resources;
    using System.Windows.Data;
    using System.Text;
    using System.Globalization;

    public class EnumValueToStringConverter : ResourceConverter, IValueConverter
    {
        // Methods...
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var tag = parameter as string;
            if (value != null)
            {
                string result;
                // A value whose text is MPV is looked up under 8K instead of its own text. If that
                // entry is missing, the value is returned and is not retried under MPV.
                if (value.ToString() == "MPV")
                {
                    if (TryGetResource(value.GetType().Name, "8K", tag, culture, out result))
                        return result;
                }
                else if (TryGetResource(value.GetType().Name, value.ToString(), tag, culture, out result))
                    return result;
            }

            return value;
        }

        private bool TryGetResource(string name, string value, string tag, System.Globalization.CultureInfo culture, out string result)
        {
            if (ResourceManagerInstance != null)
            {
                // Key parts are joined with underscores and empty parts are skipped. Type Quality,
                // value High and tag Short give Quality_High_Short; with no tag the key is
                // Quality_High.
                var resKey = new StringBuilder(name);
                if (!string.IsNullOrEmpty(value))
                {
                    resKey.Append("_");
                    resKey.Append(value);
                }
                if (!string.IsNullOrEmpty(tag))
                {
                    resKey.Append("_");
                    resKey.Append(tag);
                }
                result = ResourceManagerInstance.GetString(resKey.ToString(), culture);
                return result != null;
            }

            result = null;
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
