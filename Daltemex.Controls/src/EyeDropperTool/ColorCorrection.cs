/*
 * Recovers a pixel's color from beneath a translucent overlay of known color, channel by channel,
 * and returns it fully opaque.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Daltemex.Controls.EyeDropperTool
{
    /// <summary>
    ///     Recovers the original color of a screenshot pixel covered by a translucent overlay
    /// </summary>
    internal static class ColorCorrection
    {
        #region Properties

        /// <summary>
        /// Inverts the blend shown = alpha*overlay + (1-alpha)*original, so alpha must stay below
        /// 1. With alpha 2/255, shown 100 and overlay 1: (100 - 0.0078) / 0.9922 ≈ 100.78, rounded
        /// to 101.
        /// </summary>
        public static Func<byte, byte, double, byte> ChannelCorrection = (alteredChannelValue, overlayChannelValue, alpha) =>
        {
            double original_channel = (alteredChannelValue - alpha * overlayChannelValue) / (1.0 - alpha);
            return (byte)Math.Round(original_channel);
        };

        public static Color GetColorCorrection(Color colorInScreeshot, Color overlayColor)
        {
            // Scales the overlay's 0-255 alpha to the 0-1 range the formula expects.
            double alpha = overlayColor.A / 255.0;

            var r = ChannelCorrection(colorInScreeshot.R, overlayColor.R, alpha);
            var g = ChannelCorrection(colorInScreeshot.G, overlayColor.G, alpha);
            var b = ChannelCorrection(colorInScreeshot.B, overlayColor.B, alpha);

            var color = Color.FromArgb(255, r, g, b);

            return color;
        }
        #endregion
    }
}
