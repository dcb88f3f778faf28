using System;
using System.Windows.Data;
using Infralution.Localization.Wpf;
using Daltemex.Presentation.Controls.Dialogs.Charting;

namespace Daltemex.Presentation.Controls.ChartControls
{
    /// <summary>
    /// Converter to help localize the GaugeTickPlacement enum
    /// </summary>
    public class LocalizedGaugeScaleConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // The key is "GaugeTickPlacement_" followed by the value's ToString. A missing
            // resource gives the ResourceManager result for an absent name instead of the raw
            // value.
            if (value != null && !String.IsNullOrEmpty(value.ToString()))
                return GaugeControlResources.ResourceManager.GetString(
                    string.Format("GaugeTickPlacement_{0}", value), CultureManager.UICulture);

            // Null values, or values whose text is empty, pass through unchanged.
            return value;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
