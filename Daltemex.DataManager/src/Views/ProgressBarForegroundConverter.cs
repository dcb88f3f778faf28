/*
 * Picks a progress-bar brush from an error flag. True gives red; false gives a fixed opaque green
 * in the single-value form, or the bound second brush in the multi-value form.
 */
namespace Daltemex.DataManager.Views
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;

    public class ProgressBarForegroundConverter : IValueConverter, IMultiValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Boolean)
            {
                bool isError = (bool)value;
                if (isError == true)
                {
                    return Brushes.Red;
                }
                else
                {
                    var c = Color.FromArgb(255, 6, 176, 37);
                    return new SolidColorBrush(c);
                }
            }
            // Input that is not a bool, including null, passes through unchanged instead of
            // becoming a brush.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }


        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Needs exactly two values with a bool first. Anything else returns UnsetValue, so WPF
            // falls back to the target's fallback or default value. If the second value is not a
            // SolidColorBrush, the result is null.
            if (values != null && values.Length == 2 && values[0] is bool)
            {
                bool isError = (bool)values[0];
                if (isError == true)
                {
                    return Brushes.Red;
                }
                else
                {
                    return values[1] as SolidColorBrush;
                }
            }

            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
