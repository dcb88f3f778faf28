/*
 * Moves an object by offsets or to a point, or adjusts its position; each call takes a scale.
 */
using System;
using System.Windows;

namespace Daltemex.MapBuilder.Controls
{
    internal interface IObjectPosition
    {
        void Move (Double x, Double y, Double scale);
        void MoveTo (Point p, Double scale);
        void AdjustPosition (Double x, Double y, Double scale);
    }
}
