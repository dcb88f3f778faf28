/*
 * Shows an element only when the bound message type equals the type named by the converter
 * parameter; a value of any other type, or parameter text that does not parse, gives Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Daltemex.Script.Editor.Module
{
    using Execution.Validation;

    public class ValidationMessageTypeToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is ValidationMessageType)) return Visibility.Collapsed;

            var messageType = (ValidationMessageType) value;

            // The parameter must be set; its text is parsed case-sensitively as a
            // ValidationMessageType name or number.
            if (!Enum.TryParse(parameter.ToString(), out ValidationMessageType colMessageType)) return Visibility.Collapsed;

            if (messageType == colMessageType) return Visibility.Visible;

            return Visibility.Collapsed;
        }

        /// <summary>
        /// Conversion works in one direction only, so bindings must not write back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
