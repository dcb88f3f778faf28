namespace Daltemex.Presentation.Controls.ChartControls
{
    using Daltemex.Presentation.ChartElements;
    using Daltemex.Presentation.Controls.Dialogs.Charting;
    using System;
    using System.Windows.Data;
    using Infralution.Localization.Wpf;

    /// <summary>
    /// Converter to help display UI for chart types by converting ChartGroupType or
    /// ChartType into string from resources
    /// </summary>
    public class LocalizedChartNamesConverter : IValueConverter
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
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Group values map to keys of the form "ChartGroupType_<Member>".
            if (value is ChartGroupType)
            {
                ChartGroupType cct = (ChartGroupType)value;
                // CultureManager.UICulture is used instead of the binding's culture parameter, so
                // the text follows the application's UI language.
                return ChartControlsResources.ResourceManager.GetString(
                    string.Format("ChartGroupType_{0}", cct.ToString()), CultureManager.UICulture);
            }

            if (value is ChartType)
            {
                ChartType ct = (ChartType)value;
                // Any non-null parameter selects the description key "ChartTypeDescr_<Member>"
                // instead of the display name key.
                if (parameter != null)
                    return ChartControlsResources.ResourceManager.GetString(
                        string.Format("ChartTypeDescr_{0}", ct.ToString()), CultureManager.UICulture);
                else
                    return ChartControlsResources.ResourceManager.GetString(
                        string.Format("ChartType_{0}", ct.ToString()), CultureManager.UICulture);
            }

            // Values of other types are passed through unchanged.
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
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
