/*
 * Looks up display text for a bound value in the resource manager supplied by ResourceConverter.
 * The converter parameter, when given, acts as a format string for building the key. A value with
 * no matching resource is returned unchanged.
 */
using System;
using System.Text;
using System.Windows.Data;
using System.Globalization;

namespace Daltemex.SystemManager
{
    public class ResourceLookupConverter : ResourceConverter, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return string.Empty;

            string strValue = value.ToString();
            if (string.IsNullOrEmpty(strValue) == true)
                return string.Empty;

            string resource;
            // With the parameter "State_{0}" and the value "Ready", the key becomes "State_Ready".
            // With a blank parameter, the value itself is the key.
            if (TryGetResource(strValue, parameter as string, culture, out resource))
                return resource;

            // The original object is returned, not its text, when no resource exists.
            return value;
        }

        /// <summary>
        /// Uses CultureInfo.CurrentCulture rather than a passed culture. A missing key comes back
        /// prefixed with '#', for example "#Title".
        /// </summary>
        public string GetResourceString(string resource)
        {
            string resourceValue = ResourceManagerInstance.GetString(resource, CultureInfo.CurrentCulture);
            if (resourceValue != null)
                return resourceValue;

            return string.Format("#{0}", resource); // Unable to find resource
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        bool TryGetResource(string strValue, string format, CultureInfo culture, out string result)
        {
            if (ResourceManagerInstance != null)
            {
                string key;
                if (string.IsNullOrWhiteSpace(format) == true)
                {
                    key = strValue;
                }
                else
                {
                    key = string.Format(format, strValue);
                }
                result = ResourceManagerInstance.GetString(key, culture);

                // ResourceManager.GetString returns null for an unknown key, which turns into a
                // false result here.
                return result != null;
            }

            result = null;
            return false;
        }
    }
}
