/*
 * Keeps a fixed table of 48 System.Drawing colors, laid out in eight groups of six, and tells
 * whether a given color is one of them by a linear search. The table is the only data, and the
 * lookup reads it at call time.
 */
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Drawing;
using System.Windows;

namespace Daltemex.Script.Editor.Module
{
    /// <summary>
    /// Represents a helper class used to determine if custom colors are standard.
    /// </summary>
    internal static class ColorDialogHelper
    {
        /// <summary>
        /// Every entry uses the three-argument FromArgb, so its alpha is 255 and a color with any
        /// other alpha never matches. The array is a static non-readonly field, so the lookup sees
        /// any change made to its contents.
        /// </summary>
        internal static Color[] DialogColors = new Color[] 
        {
            Color.FromArgb(255, 128, 128), 
            Color.FromArgb(255, 0, 0), 
            Color.FromArgb(128, 64, 64), 
            Color.FromArgb(128, 0, 0), 
            Color.FromArgb(64, 0, 0), 
            Color.FromArgb(0, 0, 0), 

            Color.FromArgb(255, 255, 128), 
            Color.FromArgb(255, 255, 0), 
            Color.FromArgb(255, 128, 64), 
            Color.FromArgb(255, 128, 0), 
            Color.FromArgb(128, 64, 0), 
            Color.FromArgb(128, 128, 0), 

            Color.FromArgb(128, 255, 128), 
            Color.FromArgb(128, 255, 0), 
            Color.FromArgb(0, 255, 0), 
            Color.FromArgb(0, 128, 0), 
            Color.FromArgb(0, 64, 0), 
            Color.FromArgb(128, 128, 64), 

            Color.FromArgb(0, 255, 128), 
            Color.FromArgb(0, 255, 64), 
            Color.FromArgb(0, 128, 128), 
            Color.FromArgb(0, 64, 64), 
            Color.FromArgb(0, 128, 64), 
            Color.FromArgb(128, 128, 128), 

            Color.FromArgb(128, 255, 255), 
            Color.FromArgb(0, 255, 255), 
            Color.FromArgb(0, 64, 128), 
            Color.FromArgb(0, 0, 255), 
            Color.FromArgb(0, 0, 128), 
            Color.FromArgb(64, 128, 128), 

            Color.FromArgb(0, 128, 255), 
            Color.FromArgb(0, 128, 192), 
            Color.FromArgb(128, 128, 255), 
            Color.FromArgb(0, 0, 160), 
            Color.FromArgb(0, 0, 64), 
            Color.FromArgb(192, 192, 192), 

            Color.FromArgb(255, 128, 192), 
            Color.FromArgb(128, 128, 192), 
            Color.FromArgb(128, 0, 64), 
            Color.FromArgb(128, 0, 128), 
            Color.FromArgb(64, 0, 64), 
            Color.FromArgb(64, 0, 64), 

            Color.FromArgb(255, 128, 255), 
            Color.FromArgb(255, 0, 255), 
            Color.FromArgb(255, 0, 128), 
            Color.FromArgb(128, 0, 255), 
            Color.FromArgb(64, 0, 128), 
            Color.FromArgb(255, 255, 255)
        };

        /// <summary>
        /// Returns whether the specified color is a standard dialog color.
        /// </summary>
        /// <param name="color">The color to test for standardness.</param>
        /// <returns>True if the color is a standard color; otherwise, false.</returns>
        public static bool IsStandardColorDialog(Color color)
        {
            // Returns on the first match, so an entry listed twice changes nothing; with no match
            // after all 48 entries, the result is false.
            foreach (var dialogColor in DialogColors)
            {
                // Color equality compares the known-color and name state as well as ARGB, so
                // Color.Red does not equal the FromArgb(255, 0, 0) entry even though both are 255,
                // 0, 0.
                if (dialogColor == color)
                    return true;
            }

            return false;
        }

    }
}
