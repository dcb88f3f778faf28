/*
 * Parses four numbers separated by commas and/or spaces into a Rect. It returns false instead of
 * throwing when the count is wrong, a number does not parse, or the width or height is negative.
 * For example, "10, 20 30,40" gives x=10, y=20, width=30, height=40.
 */
using System;
using System.Windows;

namespace Daltemex.Controls
{
    public static class RectParser
    {
        public static bool TryParse(string value, out Rect rect)
        {
            // RemoveEmptyEntries keeps a comma followed by a space from producing an extra empty
            // token.
            string[] values = value.Split(new[] { ",", " " }, StringSplitOptions.RemoveEmptyEntries);
            double x;
            double y;
            double width;
            double height;
            if (values.Length == 4 &&
                double.TryParse(values[0], out x) &&
                double.TryParse(values[1], out y) &&
                double.TryParse(values[2], out width) &&
                double.TryParse(values[3], out height) &&
                width >= 0 &&
                height >= 0)
            {
                rect = new Rect(x, y, width, height);
                return true;
            }

            rect = default(Rect);
            return false;

        }
    }
}
