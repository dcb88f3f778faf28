namespace Daltemex.Controls
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Data;

    /// <summary>
    /// Converts MinColor and MaxColor, default value is 10.
    /// </summary>
    public class MinMaxColorStopConverter : IValueConverter, IMultiValueConverter
    {
        /// <summary>
        /// Single-value form shifts a stop value by a fixed 10 units, up for the "min" tag and down
        /// for "max"; e.g. 30 becomes 40 for "min" and 20 for "max".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string tag = parameter as string;
            double resultant = 0;
            double modelValue = 0;
            // With no tag, or a non-double value, the input passes through unchanged.
            if (string.IsNullOrEmpty(tag))
            {
                return value;
            }

            if (value is double)
            {
                modelValue = (double)value;
            }
            else
            {
                return value;
            }

            if (string.Compare(tag, "min", StringComparison.OrdinalIgnoreCase) == 0)
            {
                resultant = modelValue + 10;
            }
            if (string.Compare(tag, "max", StringComparison.OrdinalIgnoreCase) == 0)
            {
                resultant = modelValue - 10;
            }

            // A tag other than "min" or "max" yields 0, not the input.
            return resultant;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Expects exactly two values: the model value (a double) and the track width. A tag other
        /// than "min" or "max" yields 0.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string tag = parameter as string;
            double resultant = 0;
            double modelValue = 0;

            if (string.IsNullOrEmpty(tag) || values == null || values.Count() != 2)
            {
                return null;
            }

            if (values[0] is double && values[1] is double)
            {
                modelValue = (double)values[0];
            }
            else
            {
                return null;
            }

            if (string.Compare(tag, "min", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The item width is fixed at 12, and values[1] is the track width, checked above to
                // be a double.
                resultant = GetMin(modelValue, 12, (double)values[1]);
            }

            if (string.Compare(tag, "max", StringComparison.OrdinalIgnoreCase) == 0)
            {
                resultant = GetMax(modelValue, 12, (double)values[1]);
            }

            return resultant;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Возвращает минимальное значение P, на котором буде установлен ColorStopItem при перемещении мышкой.
        /// </summary>
        /// <param name="modelMin">ModelMinItem value в процентах</param>
        /// <param name="selectedItemW">ActualWtdth выбранного item</param>
        /// <param name="trackW">ActualWidth родителя трека</param>
        private double GetMin(double modelMin, double selectedItemW, double trackW)
        {
            double resultant = 0;

            // The item width as a fraction of the track; e.g. a 12 wide item on a 240 wide track
            // gives 0.05, so a min of 0.2 becomes 0.25. A zero track width divides to infinity.
            double pct = selectedItemW / trackW;
            resultant = Math.Round((modelMin + pct), 4);
            return resultant;
        }

        /// <summary>
        /// Возвращает максимальное значение P, на котором буде установлен ColorStopItem при перемещении мышкой.
        /// </summary>
        /// <param name="modelMax">MAxModelItem value в процентах</param>
        /// <param name="selectedItemW">Actual Width выбранного item</param>
        /// <param name="trackW">Actual вудтх родителя трека</param>
        private double GetMax(double modelMax, double selectedItemW, double trackW)
        {
            double resultant = 0;

            // Same fraction as in GetMin, subtracted instead; e.g. a max of 0.8 with 12 on 240
            // becomes 0.75, rounded to 4 places.
            double pct = selectedItemW / trackW;
            resultant = Math.Round((modelMax - pct), 4);
            return resultant;
        }
    }
}
