/*
 * Compares doubles with a tolerance that scales with their size, so layout sizes differing only by
 * rounding count as equal; GreaterThan uses AreClose to exclude such near-ties.
 */
using System;

namespace Daltemex.Controls
{
    /// <summary>Compares layout sizes, treating values within rounding error of each other as equal.</summary>
    internal static class DoubleUtil
    {
        private const double Epsilon = 2.2204460492503131E-16;

        public static bool AreClose(double value1, double value2)
        {
            // Exact equality goes first; two equal infinities would otherwise give a NaN delta and
            // compare as not close.
            if (value1 == value2)
            {
                return true;
            }
            // The +10 keeps the tolerance above zero near zero; comparing 1 with 1.000000000000001
            // gives eps of about 2.7e-15, so they count as close.
            double eps = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * Epsilon;
            double delta = value1 - value2;
            return -eps < delta && eps > delta;
        }

        public static bool GreaterThan(double value1, double value2)
        {
            return value1 > value2 && !AreClose(value1, value2);
        }
    }
}
