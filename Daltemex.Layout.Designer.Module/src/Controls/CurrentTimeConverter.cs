using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using BitmapEffect = System.Windows.Media.Effects.Effect;

namespace Daltemex.Presentation.Design.Controls
{
    /// <summary>
    /// Turns a current time into a left margin measured from a start time. values[0] is the start,
    /// values[1] is the current time and values[2] is the resolution.
    /// </summary>
    internal class CurrentTimeConverter : IMultiValueConverter
    {
        private double _Resolution;

        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(Thickness))
            {
                throw new ArgumentException("Target Type should be of type double.");
            }

            if (values[2] == null || values[2] == DependencyProperty.UnsetValue)
            {
                // A missing or unset resolution falls back to 1 so the margin stays finite.
                // ConvertBack reuses the last stored value.
                _Resolution = 1;
            }
            else
            {
                _Resolution = (Double)values[2];
            }

            TimeSpan startTime = TimeSpan.Zero;
            if (values[0] is TimeSpan)
            {
                startTime = (TimeSpan)values[0];
            }

            TimeSpan currentTime = TimeSpan.Zero;
            if (values[1] is TimeSpan)
            {
                currentTime = (TimeSpan)values[1];
            }

            // 10 here is a scaling factor, the time driven strictly by ticks is a nano seconds hence when
            // set straight to margin there is not much change in UI
            //
            // Hence 10 is used as a scaling factor just to make "play" button and (timeline + slide start bar) look in sync
            double leftMargin = (currentTime.TotalSeconds - startTime.TotalSeconds) * 10 * _Resolution;
            // Example: start 2 s, current 5 s, resolution 1.5 gives (5 - 2) * 10 * 1.5 = 45 units
            // of left margin.
            Thickness position = new Thickness(leftMargin, 0, 0, 0);
            return position;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            double left;

            var position = (Thickness)value;
            left = position.Left;

            // Divides by the resolution saved in the last Convert call, so it undoes that call.
            // The time it returns is offset from zero and the start time is not added back.
            return new object[] { TimeSpan.FromSeconds((left) / (_Resolution * 10)), _Resolution };
        }

        #endregion
    }
}
