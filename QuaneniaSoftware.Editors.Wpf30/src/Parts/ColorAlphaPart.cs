/*
 * Edits only the alpha byte of a Color. ColorComponentPartBase uses these overrides to display,
 * parse and spin the value while the other channels stay as they are.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
namespace QuaneniaSoftware.Windows.Controls.Editors.Parts
{
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
    [DesignTimeVisible(false)]
    public class ColorAlphaPart : ColorComponentPartBase
    {
        static ColorAlphaPart() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorAlphaPart), new FrameworkPropertyMetadata(typeof(ColorAlphaPart)));
        /// <summary>
        /// The upper bound comes from Maximum's own alpha, so Maximum #80FF0000 bounds spinning at
        /// 0x80 (128). When Maximum is unset, the bound is 255.
        /// </summary>
        protected override byte EffectivePartMaximum => Maximum.HasValue ? Maximum.Value.A : (byte)255;
        protected override byte EffectivePartMinimum => Minimum.HasValue ? Minimum.Value.A : (byte)0;
        protected override byte GetPartValue(Color color) => color.A;
        /// <summary>
        /// Rebuilds the color with the new alpha and keeps R, G and B.
        /// </summary>
        protected override Color SetPartValue(Color color, byte value) => Color.FromArgb(value, color.R, color.G, color.B);
    }
}
