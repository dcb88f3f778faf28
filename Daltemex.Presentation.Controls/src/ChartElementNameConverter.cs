namespace Daltemex.Presentation.Controls
{
    using Daltemex.Presentation.ChartElements;
    using System;
    using System.Windows.Data;

    /// <summary>
    /// Convert the provided object to an Chart Element Name.
    /// </summary>
    public class ChartElementNameConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not a ChartElement, including null, takes the pass-through path at
            // the end of the method.
            ChartElement element = value as ChartElement;
            if (element != null)
            {
                // Axes are checked first because an axis element is also a ChartElement, and its
                // ElementType alone would not name which axis it is.
                ChartAxisElement axis = element as ChartAxisElement;

                // The axis text uses the current culture, not the culture parameter. If AxisType
                // is an enum member named X, the result is "X Axis".
                return axis != null ? string.Format("{0} Axis", axis.AxisType) : element.ElementType;
            }

            // The value is returned unchanged, so the binding shows its default string form.
            return value;
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param><param name="targetType">The type to convert to.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
