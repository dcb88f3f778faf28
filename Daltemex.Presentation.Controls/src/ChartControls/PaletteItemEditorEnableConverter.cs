using System;
using System.Windows.Data;

namespace Daltemex.Presentation.Controls.ChartControls
{
    using Daltemex.Presentation.ChartElements;

    /// <summary>
    /// Converter to derermin whether a property editor should be enabled for a given PaletteItem
    /// </summary>
    public class PaletteItemEditorEnableConverter : IValueConverter
    {
        /// <summary>
        /// Converts a PaletteItem to a Boolean as to whether it is a custom palette item
        /// </summary>
        /// <param name="value">Should be a PaletteItem, anything else will be treated as not custom
        /// and therefore be disabled</param>
        /// <param name="targetType">The target type</param>
        /// <param name="parameter">This parameter is not used</param>
        /// <param name="culture">The CultureInfo for the conversion</param>
        /// <returns>A Boolean as to whether we should display the editor</returns>
        public object Convert(object value, Type targetType, object parameter, 
            System.Globalization.CultureInfo culture)
        {
            // Defaults to disabled so nulls and non-palette values never enable the editor.
            bool enabled = false;

            PaletteItem paletteItem = value as PaletteItem;
            if (paletteItem != null)
            {
                // Only custom palette items get an editable property editor; built-in ones stay
                // read-only.
                enabled = paletteItem.IsCustom;
            }

            return enabled;
        }

        /// <summary>
        /// We are not interested in converting back.
        /// </summary>
        /// <param name="value">The value to conver</param>
        /// <param name="targetType">The target type</param>
        /// <param name="parameter">Optional converion paramter</param>
        /// <param name="culture">The Culture to use to convert</param>
        /// <returns>An object</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The binding is one-way; any two-way use throws here.
            throw new NotSupportedException();
        }
    }
}
