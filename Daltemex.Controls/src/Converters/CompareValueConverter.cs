using System;
using System.Globalization;
using System.Windows.Data;

namespace Daltemex.Controls.Converters
{
    /// <summary>
    /// Compares a value with the converter parameter, or a list of bound values with each other.
    /// </summary>
    public class CompareValueConverter : IValueConverter, IMultiValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return CompareValues(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Maps a true back to the parameter, so a radio-style binding stores the parameter
            // when checked; false or non-bool leaves the source as it is.
            if (value is bool && ((bool) value))
                return parameter;
            return Binding.DoNothing;
        }

        /// <summary>
        /// Compare a range of values, returns true if all the same else false.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Empty or single-item arrays skip the loop and count as all the same.
            for (int i = 1; i < values.Length; i++)
            {
                if (!CompareValues(values[i - 1], values[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// This method is not implemented.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Compare two objects, returns true if the same else false
        /// </summary>
        private static bool CompareValues(object a, object b)
        {
            // Values of different runtime types never compare equal here, so a boxed int 1 and a
            // string "1" give false.
            if (a != null && b != null && a.GetType() == b.GetType())
            {
                var comparable = a as IComparable;
                if (comparable != null)
                    return comparable.CompareTo(b) == 0;
                return a.Equals(b);
            }
            
            // Reference comparison; true only when both are null or the same instance.
            return a == b;
        }        
    }
}
