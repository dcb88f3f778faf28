using System;
using System.Windows.Data;
using System.Windows.Media;

namespace Daltemex.Presentation.Controls.ChartControls
{
    /// <summary>
    /// IValueConverter to convert a Media.Color object to a Media.SolidColorBrush
    /// </summary>
    public class ColorToBrush : IValueConverter
    {
        /// <summary>
        /// IValueConverter interface implementation
        /// </summary>
        /// <param name="value">The value to convert</param>
        /// <param name="targetType">The target type</param>
        /// <param name="parameter">This parameter is not used</param>
        /// <param name="culture">The CultureInfo for the conversion</param>
        /// <returns>A Media.SolidColorBrush, or null if the value is not a color</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a Color value yields a brush; anything else, including null, gives null.
            if (value is Color)
            {
                // A new brush is made on every call, so one brush is never shared between
                // bindings.
                return new SolidColorBrush((Color)value);
            }

            return null;
        }

        /// <summary>
        /// IValueConverter interface implementation
        /// </summary>
        /// <param name="value">The value to convert</param>
        /// <param name="targetType">The target type</param>
        /// <param name="parameter">This parameter is not used</param>
        /// <param name="culture">The CultureInfo for the conversion</param>
        /// <returns>The color of the passed in brush, or null if it is not a solid color brush</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only solid brushes can be turned back; gradient or other brushes give null.
            var solidColorBrush = value as SolidColorBrush;
            if (solidColorBrush != null)
            {
                return solidColorBrush.Color;
            }

            return null;
        }
    }
}
