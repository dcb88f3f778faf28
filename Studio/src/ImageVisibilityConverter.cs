/*
 * Turns a bool into a WPF Visibility for one-way bindings: true gives Visible, while null or false
 * gives Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Daltemex.Studio
{
    public class ImageVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-null value that is not a bool makes this cast throw.
            if (value != null && (bool)value)
                return Visibility.Visible;

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
