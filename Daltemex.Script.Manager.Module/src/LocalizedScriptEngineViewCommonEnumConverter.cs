using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Data;
using Infralution.Localization.Wpf;
using Daltemex.Script.Manager.Module.Properties;

namespace Daltemex.Script.Manager.Module
{
    /// <summary>
    /// An Engine View Enum value, that has been translated
    /// using a <see cref="ResourceManager"/>.
    /// </summary>
    public class LocalizedScriptEngineViewCommonEnumConverter : ResourceEnumConverter, System.Windows.Data.IValueConverter
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalizedScriptEngineViewCommonEnumConverter"/> class.
        /// </summary>
        /// <param name="type">The enumeration type.</param>
        public LocalizedScriptEngineViewCommonEnumConverter(Type type)
            : base(type, Daltemex.Script.Manager.Module.Properties.Resources.ResourceManager)
        {
        }

        #endregion

        #region IValueConverter Members

        /// <summary>
        /// Converts an enumeration value to a localized string.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The type of target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The enumeration value localized.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The binding culture is passed through, so the resource lookup follows the culture
            // the binding supplies rather than the thread's; no type descriptor context is needed.
            return ConvertTo(null, culture, value, targetType);
        }

        /// <summary>
        /// Converts back.
        /// </summary>
        /// <param name="value">The value to convert back.</param>
        /// <param name="targetType">The original type before conversion.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>Value converted back from binding.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Turns the translated text back into the enum value, so a two-way binding such as a
            // combo box selection round-trips.
            return ConvertFrom(null, culture, value);
        }

        /// <summary>
        /// Converts a <typeparamref name="T"/> value to a string using the TypeConverter for the given type.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="value">The value to convert.</param>
        /// <returns>The value as a string.</returns>
        public static string ToString<T>(T value)
        {
            // Looks up the converter registered for T, not for the runtime type of value, so a
            // value typed as object gets the general object converter instead of this localized
            // one.
            var converter = TypeDescriptor.GetConverter(typeof(T));
            return converter.ConvertToString(value);
        }

        #endregion
    }
}
