/*
 * Edits only the blue byte of a Color. ColorComponentPartBase drives display, parsing and spinning
 * through these overrides.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;

namespace QuaneniaSoftware.Windows.Controls.Editors.Parts
{
	[DesignTimeVisible(false)]
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public class ColorBluePart : ColorComponentPartBase
	{
		static ColorBluePart() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorBluePart), new FrameworkPropertyMetadata(typeof(ColorBluePart)));
		/// <summary>
		/// Bounds come from the B byte of Maximum and Minimum, or 255 and 0 when unset, so Minimum
		/// #00000010 keeps blue at or above 16.
		/// </summary>
		protected override byte EffectivePartMaximum => Maximum.HasValue ? Maximum.Value.B : (byte)255;
		protected override byte EffectivePartMinimum => Minimum.HasValue ? Minimum.Value.B : (byte)0;
		protected override byte GetPartValue(Color color) => color.B;
		/// <summary>
		/// The other channels, alpha included, carry over unchanged.
		/// </summary>
		protected override Color SetPartValue(Color color, byte value) => Color.FromArgb(color.A, color.R, color.G, value);
	}
}
