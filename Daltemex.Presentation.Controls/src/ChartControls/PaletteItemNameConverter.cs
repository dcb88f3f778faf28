namespace Daltemex.Presentation.Controls.ChartControls
{
    using System;
    using System.Linq;
    using System.Windows.Data;

    using Daltemex.Presentation.ChartElements;
    using Daltemex.Presentation.Controls.Dialogs.Charting;

    /// <summary>
    /// Converter for determining what PaletteItem name to display (and edit) based on
    /// whether it is a built in value or custom
    /// </summary>
    public class PaletteItemNameConverter : IValueConverter
    {
        /// <summary>
        /// Converts a PaletteItem to a string for name display
        /// </summary>
        /// <param name="value">Should be a PaletteItem, anything else will be converted as a string</param>
        /// <param name="targetType">The target type</param>
        /// <param name="parameter">This parameter is not used</param>
        /// <param name="culture">The CultureInfo for the conversion</param>
        /// <returns>A string describing the palette item's name</returns>
        public object Convert(object value, Type targetType, object parameter, 
            System.Globalization.CultureInfo culture)
        {
            // Get the list of known names
            string[] colorNames = PaletteItem.ComponentArtPaletteNameList;

            // if the value is a PaletteItem, then check if it's name is on the list
            var paletteItem = value as PaletteItem;
            // A string value is checked by the same name list as a palette item's name.
            string paletteName = null;
            if (paletteItem != null)
            {
                // Case is ignored in the lookup below, so the name is returned with the casing it
                // already has.
                paletteName = paletteItem.Name;
            }
            else
            {
                // just treat everything else as an string 
                paletteName = value as string;
            }

            // if the name is not on the list, then we're going to return the custom name instead
            if (colorNames != null && colorNames.Contains(paletteName, StringComparer.OrdinalIgnoreCase))                
            {
                // A known built-in name is shown as is.
                return paletteName;
            }

            // Unknown names, nulls, values of other types, or a missing name list all show the
            // shared custom name.
            return ChartControlsResources.ChartPaletteCustomName;
        }

        /// <summary>
        /// We are not interested in converting back.
        /// </summary>
        /// <param name="value">The value to conver</param>
        /// <param name="targetType">The target type</param>
        /// <param name="parameter">Optional converion paramter</param>
        /// <param name="culture">The Culture to use to convert</param>
        /// <returns>An object</returns>
        public object ConvertBack(
            object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; an attempt to convert back throws.
            throw new NotSupportedException();
        }
    }
}
