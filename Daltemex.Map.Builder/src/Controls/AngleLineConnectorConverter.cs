/*
 * Computes one end point of an arrowhead barb for a multi-binding. It takes the unit vector from
 * the second point back toward the first, scales it to a fixed barb length, rotates it, and adds
 * it to the second point, so the barb leans back along the line from its tip. The "up" parameter
 * rotates by half the arrow angle and any other parameter rotates the other way. Example: p1 (0,0)
 * and p2 (10,0) give about (0.76,-3.83) for "up" and (0.76,3.83) otherwise.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Windows.Media;

namespace Daltemex.MapBuilder.Controls
{
    public class AngleLineConnectorConverter : IMultiValueConverter
    {
        /// <summary>
        /// Length of each barb, applied after the direction vector is normalized.
        /// </summary>
        double _ArrowLineLength = 10;
        /// <summary>
        /// Full opening angle in degrees between the two barbs; each barb is turned by half of it.
        /// </summary>
        double _ArrowAngle = 45;

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Both values must be Points, since the casts below throw for anything else.
            if (values == null || values.Length < 2)
            {
                return null;
            }

            Point point;
            point = new Point();
            if (parameter as string == "up")
            {
                Point p1 = (Point)values[0];
                Point p2 = (Point)values[1];

                var Direction = p1 - p2;
                Direction.Normalize();
                Direction = Direction * _ArrowLineLength;
                var rotation = new Matrix();
                rotation.Rotate(_ArrowAngle / 2.0);
                Point upperPoint = p2 + Direction * rotation;
                point = upperPoint;
            }
            else
            {
                Point p1 = (Point)values[0];
                Point p2 = (Point)values[1];

                var Direction = p1 - p2;
                Direction.Normalize();
                Direction = Direction * _ArrowLineLength;
                // Rotate to left
                var leftRotation = new Matrix();
                leftRotation.Rotate(_ArrowAngle / 2.0);
                // Rotate to right, left rotation must be applied too.
                leftRotation.Rotate(-_ArrowAngle);
                Point lowerPoint = p2 + Direction * leftRotation;
                point = lowerPoint;
            }

            return point;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
