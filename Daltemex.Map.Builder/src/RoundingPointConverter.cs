/*
 * Shows a Point with whole-number coordinates and parses edited text back into a Point, returning
 * null for negative coordinates.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.ComponentModel;
using System.Globalization;

namespace Daltemex.MapBuilder {
    public class RoundingPointConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if(value is Point) {
                Point point = (Point)value;
                // Math.Round with zero digits rounds midpoints to even, so (2.5, 3.5) displays as
                // (2, 4).
                int round1 = (int)Math.Round(point.X, 0);
                int round2 = (int)Math.Round(point.Y, 0);
                return new Point(round1, round2);
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            TypeConverter pointConverter = TypeDescriptor.GetConverter(typeof(Point));
            string origValue = value as string;
            if(!string.IsNullOrEmpty(origValue)) {
                // Text such as "10,20" parses to (10, 20). Text such as "-1,5" yields null below,
                // as does empty or non-string input.
                Point valPoint = (Point)pointConverter.ConvertFromString(origValue);
                if(valPoint.X < 0 || valPoint.Y < 0) {
                    return null;
                }
                return valPoint;
            }
            return null;
        }
    }
}
