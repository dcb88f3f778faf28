using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;

namespace QuaneniaSoftware.Windows.Controls.Editors.Parts {

	/// <summary>
	/// Represents a part used to edit the width of a rectangle.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	[DesignTimeVisible(false)]
	public class RectWidthPart : RectPartBase {

		/// <summary>
		/// Initializes the <see cref="RectWidthPart"/> class.
		/// </summary>
		static RectWidthPart() {
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RectWidthPart), new FrameworkPropertyMetadata(typeof(RectWidthPart)));
		}

		/// <summary>
		/// Gets the double value of a rect.
		/// </summary>
		/// <param name="rect">The rect to get the value from.</param>
		/// <returns>The value that was retrieved.</returns>
		protected override double GetPartValue(Rect rect) {
			return rect.Width;
		}

		/// <summary>
		/// Gets the effective maximum value of the double value.
		/// </summary>
		/// <returns>The effective maximum value of the double value.</returns>
		protected override double EffectivePartMaximum {
			get { return this.Maximum != null ? this.Maximum.Value.Width : double.MaxValue; }
		}

		/// <summary>
		/// Gets the effective minimum value of the double value.
		/// </summary>
		/// <returns>The effective minimum value of the double value.</returns>
		protected override double EffectivePartMinimum {
			get { return this.Minimum != null ? this.Minimum.Value.Width : 0d; }
		}

		/// <summary>
		/// Gets a value that indicates whether this part allows negative values.
		/// </summary>
		/// <returns>Always <see langword="false"/>.</returns>
		protected override bool AllowNegativeValues {
			get { return false; }
		}

		/// <summary>
		/// Sets the double value in a rect.
		/// </summary>
		/// <param name="rect">The rect that will be copied and receive the value.</param>
		/// <param name="value">The value to apply.</param>
		/// <returns>The new rect that was created with the double value set.</returns>
		protected override Rect SetPartValue(Rect rect, double value) {
			return new Rect(rect.X, rect.Y, value, rect.Height);
		}

	}
}
