/*
 * An angle and radius offset that is turned into screen coordinates. Angle is in radians, as
 * Math.Cos and Math.Sin expect, and Y is negated because screen Y grows downward. For example,
 * angle π/2 with radius 10 added to (0, 0) gives (0, -10), directly above.
 */
using System;
using System.Windows;

namespace Daltemex.Controls
{
    public struct PolarCoordinate
    {
        private double _Angle;
        private double _Radius;

        public static explicit operator Point(PolarCoordinate polarCoord)
        {
            return new Point(polarCoord.Radius * Math.Cos(polarCoord.Angle), -polarCoord.Radius * Math.Sin(polarCoord.Angle));
        }

        public static Point operator +(Point point, PolarCoordinate polarCoord)
        {
            return new Point(point.X + polarCoord.Radius * Math.Cos(polarCoord.Angle), point.Y - polarCoord.Radius * Math.Sin(polarCoord.Angle));
        }

        public double Angle
        {
            get { return this._Angle; }
            set { this._Angle = value; }
        }

        public double Radius
        {
            get { return this._Radius; }
            set { this._Radius = value; }
        }

        public PolarCoordinate(double angle, double radius)
        {
            this._Angle = angle;
            this._Radius = radius;
        }
    }
}
