namespace Daltemex.Presentation.Controls.ChartControls
{
    using Daltemex.Presentation.ChartElements;
    using Daltemex.Presentation.Controls.Dialogs.Charting;
    using Daltemex.Presentation.Zones;
    using System;
    using System.Windows.Data;
    using Infralution.Localization.Wpf;

    /// <summary>
    /// Converter to help display UI for gauge types by converting GaugeGroupType or
    /// GaugeType into string from resources
    /// </summary>
    public class LocalizedGaugeNamesConverter : IValueConverter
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
            // Group header names reach this converter as boxed enum values, so they are checked by
            // type before the string fallback below.
            if (value is GaugeGroupType)
            {
                GaugeGroupType cct = (GaugeGroupType)value;
                return GaugeControlResources.ResourceManager.GetString(
                    string.Format("GaugeGroupType_{0}", cct.ToString()), CultureManager.UICulture);
            }

            if (value is GaugeType)
            {
                GaugeType ct = (GaugeType)value;
                // Any non-null parameter, such as "Descr" in the tooltip binding, selects the
                // description key.
                if (parameter != null)
                    return GaugeControlResources.ResourceManager.GetString(
                        string.Format("GaugeTypeDescr_{0}", ct.ToString()), CultureManager.UICulture);
                else
                    return GaugeControlResources.ResourceManager.GetString(
                        string.Format("GaugeType_{0}", ct.ToString()), CultureManager.UICulture);
            }

            // Any other non-empty value, such as a GaugeCategory from the category list, is looked
            // up as "GaugeGroupType_<value>". A category name therefore needs a resource under the
            // GaugeGroupType_ prefix.
            if (value != null && !String.IsNullOrEmpty(value.ToString()))
                return GaugeControlResources.ResourceManager.GetString(
                    string.Format("GaugeGroupType_{0}", value), CultureManager.UICulture);

            // Null values, or values whose text is empty, are returned unchanged.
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
