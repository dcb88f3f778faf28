namespace Daltemex.Presentation.Controls.ChartControls
{
    using Daltemex.Presentation.ChartElements;
    using Daltemex.Presentation.Controls.Dialogs.Charting;
    using System;
    using System.Windows.Data;

    /// <summary>
    /// Converter to help display UI for chart enums by converting enum and group-type into
    /// string from resources
    /// </summary>
    public class LocalizedChartEnumsConverter : IValueConverter
    {
        /// <summary>
        /// Converts the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Delegates to one method so that every supported enum shares the same key-building
            // rule.
            return ConvertInternal(value, targetType, parameter, culture);
        }

        /// <summary>
        /// Converts the back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        /// <exception cref="System.NotImplementedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Converts the internal.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        private object ConvertInternal(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Resource keys take the form "<EnumTypeName>_<MemberName>". For example,
            // BarRenderStyle.Stacked looks up "BarRenderStyle_Stacked".
            string groupType = null;
            string enumValue = null;

            if (value is AreaRenderStyle)
            {
                groupType = "AreaRenderStyle";
                AreaRenderStyle enumConv = (AreaRenderStyle)value;
                enumValue = enumConv.ToString();
            }
            else if (value is BarRenderStyle)
            {
                groupType = "BarRenderStyle";
                BarRenderStyle enumConv = (BarRenderStyle)value;
                enumValue = enumConv.ToString();
            }
            else if (value is FunnelRenderStyle)
            {
                groupType = "FunnelRenderStyle";
                FunnelRenderStyle enumConv = (FunnelRenderStyle)value;
                enumValue = enumConv.ToString();
            }
            else if (value is LineRenderStyle)
            {
                groupType = "LineRenderStyle";
                LineRenderStyle enumConv = (LineRenderStyle)value;
                enumValue = enumConv.ToString();
            }
            else if (value is PointMarkerRenderStyle)
            {
                groupType = "PointMarkerRenderStyle";
                PointMarkerRenderStyle enumConv = (PointMarkerRenderStyle)value;
                enumValue = enumConv.ToString();
            }

            // For types not listed above, the value is returned unchanged. A known type whose key
            // is missing gets whatever ResourceManager returns for an absent name, which is null.
            if (!String.IsNullOrEmpty(groupType) && !String.IsNullOrEmpty(enumValue))
            {
                // Unlike the other converters, this one uses the binding culture rather than
                // CultureManager.UICulture.
                return ChartControlsResources.ResourceManager.GetString(
                    String.Format("{0}_{1}", groupType, enumValue), culture);
            }
            return value;
        }
    }
}
