/*
 * Turns StatusState values into display text from the project's resources. The TypeConverter
 * attribute ties the enum to LocalizedConverter, and GetStatusStateString fetches that converter
 * through TypeDescriptor.
 */
using System;
using System.ComponentModel;
using Infralution.Localization.Wpf;

namespace Daltemex.Common
{
    public static class MoxieCommonLocalized
    {
        [TypeConverter(typeof(LocalizedConverter))]
        public enum StatusState
        {
            ServiceStarted,
            ServiceStopped,
            UserLoggedOn,
            UnserLoggedOff,
            Unknown,
            // The script engine's states (064).
            Ready,
            NotReady
        }

        /// <summary>
        /// If the converter throws, or returns a null or empty string, the result is
        /// StatusState.Unknown.ToString(), the plain name "Unknown", not localized text.
        /// </summary>
        public static string GetStatusStateString(StatusState value)
        {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(StatusState));

            try
            {
                string strValue = converter.ConvertToString(value);
                if (!string.IsNullOrEmpty(strValue))
                {
                    return strValue;
                }
            }
            catch (Exception ex)
            {
            }

            return StatusState.Unknown.ToString();
        }

        /// <summary>
        /// Passes the enum type and the Common resource manager to ResourceEnumConverter, which
        /// supplies each value's text.
        /// </summary>
        public class LocalizedConverter : ResourceEnumConverter
        {
            public LocalizedConverter(Type type): base(type, Daltemex.Common.Properties.Resources.ResourceManager)  {}
        }
    }
}
