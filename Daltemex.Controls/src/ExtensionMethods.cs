/*
 * Clamps a double into the range min to max; when min exceeds max, min wins.
 */
using System;
using System.Linq;
using System.Windows;

namespace Daltemex.Controls
{
    public static class ExtensionMethods
    {
        public static double Coerce(this double value, double min, double max)
        {
            return Math.Max(Math.Min(value, max), min);
        }
    }
}
