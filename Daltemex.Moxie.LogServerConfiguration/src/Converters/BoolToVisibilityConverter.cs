/*
 * Maps a bool binding to element visibility and back. True shows the element; false collapses it,
 * so it also gives up its layout space.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Daltemex.Moxie.ContentLogging.Configuration.Converters
{
    public class BoolToVisibilityConverter : IValueConverter
    {
        #region Public Methods

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
            {
                bool boolValue = (bool)value;
                return boolValue ? Visibility.Visible : Visibility.Collapsed;
            }
            // woun't go to here because we can only source from a bool property
            return Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Visibility)
            {
                Visibility visibilityValue = (Visibility)value;
                // Only Visible reads back as true. Hidden and Collapsed both give false, as does
                // any non-Visibility input.
                return visibilityValue == Visibility.Visible;
            }
            return false;
        }

        #endregion
    }
}
