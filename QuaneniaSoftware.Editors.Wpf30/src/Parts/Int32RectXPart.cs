namespace QuaneniaSoftware.Windows.Controls.Editors.Parts
{
	using System.ComponentModel;
	using System.Windows;
	using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;

	/// <summary>
	/// Represents the X part of a <see cref="Int32RectPartGroup"/>.
	/// </summary>
	[DesignTimeVisible(false)]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public class Int32RectXPart : Int32RectPartBase
	{

		/// <summary>
		/// Initializes the <see cref="Int32RectXPart"/> class.
		/// </summary>
		static Int32RectXPart() {
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Int32RectXPart), new FrameworkPropertyMetadata(typeof(Int32RectXPart)));
		}


		/// <summary>
		/// Gets the effective maximum value for the part.
		/// </summary>
		/// <value>A <see cref="int"/> value.</value>
		protected override int EffectivePartMaximum {
			get { return this.Maximum.HasValue ? this.Maximum.Value.X : int.MaxValue; }
		}

		/// <summary>
		/// Gets the effective minimum value for the part.
		/// </summary>
		/// <value>A <see cref="int"/> value.</value>
		protected override int EffectivePartMinimum {
			get { return this.Minimum.HasValue ? this.Minimum.Value.X : int.MinValue; }
		}

		/// <summary>
		/// Gets the part value from the specified rectangle.
		/// </summary>
		/// <param name="rect">A <see cref="Int32Rect"/> value.</param>
		/// <returns>The part <see cref="int"/> value.</returns>
		protected override int GetPartValue(Int32Rect rect) {
			return rect.X;
		}

		/// <summary>
		/// Sets the part value in the specified rectangle.
		/// </summary>
		/// <param name="rect">A <see cref="Int32Rect"/> value.</param>
		/// <param name="value">The part <see cref="int"/> value.</param>
		/// <returns>The updated <see cref="Int32Rect"/> value.</returns>
		protected override Int32Rect SetPartValue(Int32Rect rect, int value) {
			return new Int32Rect(value, rect.Y, rect.Width, rect.Height);
		}

	}
}
