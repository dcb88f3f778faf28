/*
 * Reports one shared value across several bindings: the first value if every other value equals
 * it, and null otherwise. An edited value is pushed back to all sources alike.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;

namespace Daltemex.Presentation.Controls
{
    public class IntersectMultiValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if ( values.Length == 0 )
                return null;

            var value = values[0];
            if ( value != null )
                if ( values.Skip(1).Any(v => !AreEqual(value, v)) )
                    return null;

            return value;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            var result = new object[targetTypes.Length];
            for ( int i = 0; i < result.Length; i++ )
                result[i] = value;

            return result;
        }

        /// <summary>
        /// Two SolidColorBrush objects count as equal when their colours match, so separate brush
        /// instances of the same colour agree. Anything else uses Equals on the first object.
        /// </summary>
        private static bool AreEqual(object firstObject, object secondObject)
        {
            var firstBrush = firstObject as SolidColorBrush;
            if ( firstBrush != null )
            {
                var secondBrush = secondObject as SolidColorBrush;
                if ( secondBrush != null )
                    return firstBrush.Color == secondBrush.Color;
            }

            return firstObject.Equals(secondObject);
        }
    }
}
