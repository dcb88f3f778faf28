using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using System.Windows;

using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;
using Media = System.Windows.Media;

namespace QuaneniaSoftware.Windows.Controls.Editors.Parts {

	/// <summary>
	/// Represents a part of a color for just the red.
	/// </summary>
	[DesignTimeVisible(false)]
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public class ColorRedPart : ColorComponentPartBase {

		/// <summary>
		/// Initializes the <see cref="ColorRedPart"/> class.
		/// </summary>
		static ColorRedPart() {
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorRedPart), new FrameworkPropertyMetadata(typeof(ColorRedPart)));
		}

		/// <summary>
		/// Gets the effective maximum value of the part.
		/// </summary>
		/// <value></value>
		/// <returns>The effective maximum value of the part.</returns>
		protected override byte EffectivePartMaximum {
			get { return (!this.Maximum.HasValue ? (byte)255 : this.Maximum.Value.R); }
		}

		/// <summary>
		/// Gets the effective minimum value of the part.
		/// </summary>
		/// <value></value>
		/// <returns>The effective minimum value of the part.</returns>
		protected override byte EffectivePartMinimum {
			get { return (!this.Minimum.HasValue ? (byte)0 : this.Minimum.Value.R); }
		}

		/// <summary>
		/// Gets the part value from the color.
		/// </summary>
		/// <param name="color">The color.</param>
		/// <returns>The part value from the color.</returns>
		protected override byte GetPartValue(Media::Color color) {
			return color.R;
		}

		/// <summary>
		/// Returns the color after setting the part value to it.
		/// </summary>
		/// <param name="color">The color.</param>
		/// <param name="value">The part value.</param>
		/// <returns>The color after setting the part value to it.</returns>
		protected override Media::Color SetPartValue(Media::Color color, byte value) {
			return Media::Color.FromArgb(color.A, value, color.G, color.B);
		}

	}
}
