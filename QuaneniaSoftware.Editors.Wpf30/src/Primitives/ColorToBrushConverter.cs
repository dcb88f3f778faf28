using System;
using System.Windows.Data;
using System.Windows.Media;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {
    
    /// <summary>
    /// Represents a converter that converts a <see cref="Color"/> to a <see cref="Brush"/>.
    /// </summary>
    [ValueConversion(typeof(Color), typeof(Brush))]
    public class ColorToBrushConverter : IValueConverter {

        #region IValueConverter implementation

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (!(value is Color))
                return null;

            return BrushHelper.ConvertToUIBrush((Color)value);
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter, as a <see cref="System.Globalization.CultureInfo"/>.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            Brush brush = value as Brush;
            if (brush == null)
                return Colors.Transparent;
            
            if (BrushHelper.TryGetColor(brush, out Color color))
                return color;

            return Colors.Transparent;
        }
        
        #endregion
    }
}
