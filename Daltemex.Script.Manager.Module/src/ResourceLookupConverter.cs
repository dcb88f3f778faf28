/*
 * Turns a bound value into localized text by using its string form, optionally formatted through
 * the binding parameter, as a key into the inherited resource manager. Null or empty input gives
 * an empty string, a missing key returns the value unchanged, and converting back is not
 * supported.
 */
namespace Daltemex.Script.Manager.Module
{
    using System;
    using System.Globalization;
    using System.Reflection;
    using System.Windows.Data;

    public class ResourceLookupConverter : ResourceConverter, IValueConverter
    {
        #region Implemented Interfaces

        #region IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }

            var strValue = value.ToString();

            if (string.IsNullOrEmpty(strValue))
            {
                return string.Empty;
            }

            string result;

            // With parameter "Status_{0}" and value Running, the key is "Status_Running"; a
            // parameter that is not a string counts as no format.
            return TryGetResource(strValue, parameter as string, culture, out result)
                       ? result
                       : value;
        }

        /// <exception cref="NotSupportedException"></exception>
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion

        #endregion

        #region Public Methods and Operators
        public string GetResourceString(string resource)
        {
            var manager = ResourceManagerInstance;
            var result = manager != null ? manager.GetString(resource, CultureInfo.CurrentCulture) : null;

            // A missing manager or key gives "#" plus the key, such as "#Title", so the gap shows
            // in the UI.
            return result ?? "#" + resource;
        }

        #endregion

        #region Methods

        private bool TryGetResource(string strValue, string format, CultureInfo culture, out string result)
        {
            // The instance stays null until a loaded assembly matches ResourceAssembly, so lookups
            // then fail quietly instead of throwing.
            if (ResourceManagerInstance != null)
            {
                string key;
                if (string.IsNullOrWhiteSpace(format))
                {
                    key = strValue;
                }
                else
                {
                    key = string.Format(format, strValue);
                }
                result = ResourceManagerInstance.GetString(key, culture);
                return result != null;
            }
            result = null;
            return false;
        }

        #endregion
    }
}
