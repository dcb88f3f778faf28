/*
 * Gives enum types localized display text drawn from this assembly's resources. It also adds
 * generic helpers that turn an enum value into text, and text back into a value, through the type
 * converter registered for the enum. Each helper falls back to a supplied default when conversion
 * fails or yields nothing.
 */
using System;
using System.ComponentModel;
using Infralution.Localization.Wpf;
using Daltemex.Common.Common;
using Daltemex.Moxie.ContentLogging.Configuration.Properties;

namespace Daltemex.Moxie.ContentLogging.Configuration.Repository
{
    public class LocalizedConverter : ResourceEnumConverter
    {
        #region Constructors

        public LocalizedConverter(Type type)
            : base(type, Daltemex.Moxie.ContentLogging.Configuration.Properties.Resources.ResourceManager)
        {
            // The base constructor has already run with this argument by the time this check is
            // reached.
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
        }
        #endregion

        #region Static Public Methods
        public static string GetStringFromEnum<T>(T value) where T : struct
        {
            // Uses the enum member's plain ToString name as the fallback text.
            return GetStringFromEnum<T>(value, value.ToString());
        }

        public static string GetStringFromEnum<T>(T value, string defaultValue) where T : struct
        {
            // The text comes from resources only if T is attributed with a resource-based
            // converter; otherwise the default enum converter supplies the member name.
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
            try
            {
                string result = converter.ConvertToString(value);
                if (!String.IsNullOrEmpty(result))
                {
                    return result;
                }
            }
            catch (Exception ex)
            {
                // Every other failure is swallowed and the default is returned; only out-of-memory
                // is rethrown.
                if (ex is OutOfMemoryException)
                    throw;
            }

            return defaultValue;
        }

        public static T GetEnumFromString<T>(string value, T defaultValue) where T : struct
        {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));

            // Null or empty text returns the default without calling the converter.
            if (String.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
            try
            {
                object result = converter.ConvertFromString(value);

                // A converter result that is not a T makes this cast throw, and the catch turns
                // that into the default.
                return (T)result;
            }
            catch (Exception ex)
            {
                if (ex is OutOfMemoryException)
                    throw;
            }
            return defaultValue;
        }
        #endregion
    }
}
