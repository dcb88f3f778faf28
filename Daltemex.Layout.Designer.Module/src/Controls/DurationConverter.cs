using System;
using System.Globalization;
using System.Windows.Data;

namespace Daltemex.Presentation.Design.Controls
{
    // Note that one element of converter for the width is the start time of the slide
    // this is crucial since when multiple converters are called with left margin and 
    // width respectively
    //
    // CurrentTimeConv for left margin will have the slide start time and 
    // DurationConv will have the duration
    //
    // end time (Left Margin + width) for the element should be calculated by feed forward order 
    public class DurationConverter : IMultiValueConverter
    {
        /// <summary>
        /// Kept from the last Convert call so ConvertBack can undo the same scale.
        /// </summary>
        private double _Resolution;
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(double))
            {
                throw new ArgumentException("Target Type should be of type double.");
            }

            // A resolution that is not a double, including an unset value, is treated as 1.
            if (values[1] is double)
            {
                _Resolution = (double)values[1];
            }
            else
            {
                _Resolution = 1;
            }

            TimeSpan duration;
            if (values[0] is TimeSpan)
            {
                duration = (TimeSpan)values[0];
            }
            else
            {
                // A missing or non-TimeSpan duration gives zero width rather than failing.
                duration = TimeSpan.Zero;
            }

            //10, see comment above
            double width = (duration.TotalSeconds) * 10 * _Resolution;

            // Example: a duration of 4 s at resolution 2 gives 4 * 10 * 2 = 80. A bar starting at
            // a 45 margin then ends at 125.
            return width;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            //10, see comment above
            double width = (double)value;
            // Example: width 80 at resolution 2 gives 80 / 20 = 4 s.
            return new object[] { TimeSpan.FromSeconds(width / (_Resolution * 10)), _Resolution };
        }

        #endregion
    }
}
