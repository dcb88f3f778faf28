/*
 * Edits only the green byte of a Color through the hooks ColorComponentPartBase uses to display,
 * parse and spin it.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;

namespace QuaneniaSoftware.Windows.Controls.Editors.Parts
{
	[DesignTimeVisible(false)]
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public class ColorGreenPart : ColorComponentPartBase
	{
		/// <summary>
		/// Registers this type as its own default style key, so WPF looks up a theme style for it
		/// rather than the base type's.
		/// </summary>
		static ColorGreenPart() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorGreenPart), new FrameworkPropertyMetadata(typeof(ColorGreenPart)));
		protected override byte EffectivePartMaximum => Maximum.HasValue ? Maximum.Value.G : (byte)255;
		protected override byte EffectivePartMinimum => Minimum.HasValue ? Minimum.Value.G : (byte)0;
		protected override byte GetPartValue(Color color) => color.G;
		/// <summary>
		/// Replaces only G; A, R and B come from the input color.
		/// </summary>
		protected override Color SetPartValue(Color color, byte value) => Color.FromArgb(color.A, color.R, value, color.B);
	}
}
