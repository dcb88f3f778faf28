/*
 * Decides whether a watermark shows, from two bound bool values. It returns Collapsed when the
 * first is false or the second is true, and Visible otherwise. ConvertBack throws, so the binding
 * only works one way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Daltemex.QuickLink.Configuration.Converters
{
    public class WatermarkVisibilityConverter : IMultiValueConverter
    {
        #region Public Methods
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Fewer than two values, or a value that isn't a bool, falls through to Visible. For
            // example, {true, false} gives Visible and {false, false} gives Collapsed.
            if (values != null && values.Length >= 2 && values[0] is bool && values[1] is bool)
            {
                bool hasText = !(bool)values[0];
                bool hasFocus = (bool)values[1];

                if (hasFocus || hasText)
                    return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
