/*
 * Turns a window state name into localized text. FromInt turns a numeric state code into that
 * name, so the two can be chained.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace Daltemex.SystemManager
{
    public sealed class WindowStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Any exception, such as one from a null value, ends at the untranslated literal
                // "Normal" below instead of the localized text.
                return ToString(value.ToString());
            }
            catch (Exception)
            {
            }

            return "Normal";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public static string ToString(string state)
        {
            // Matching is exact and case-sensitive. Only "Maximized" and "Minimized" are
            // recognized, so "maximized" or "Hidden" show as Normal.
            if (state.Equals("Maximized"))
            {
                return Properties.Resources.Maximized;
            }
            else if (state.Equals("Minimized"))
            {
                return Properties.Resources.Minimized;
            }
            else
            {
                return Properties.Resources.Normal;
            }
        }

        public static string FromInt(int state)
        {
            // Codes 1 and 2 map to the WindowState names Minimized and Maximized. Any other value
            // gives Normal.
            switch (state)
            {
                case 1:
                    return System.Windows.WindowState.Minimized.ToString();
                case 2:
                    return System.Windows.WindowState.Maximized.ToString();
                default:
                    return System.Windows.WindowState.Normal.ToString();
            }
        }
    }
}
