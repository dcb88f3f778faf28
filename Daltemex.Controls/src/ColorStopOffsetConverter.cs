/*
 * Scales a double by 100 in Convert and divides by 100 in ConvertBack, so an offset of 0.25 shows
 * as 25 and 25 returns as 0.25; any non-double value passes through unchanged in both directions.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Daltemex.Controls
{
    public class ColorStopOffsetConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double)
            {
                double val = (double)value;

                return val * 100;
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            if (value is double)
            {
                double val = (double)value;

                return val / 100;
            }
            
            return value;
        }
    }
}
