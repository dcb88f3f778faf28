using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;

namespace QuaneniaSoftware.Windows.Controls.Editors.Parts {

	/// <summary>
	/// Represents a part used to edit the y-coordinate of a Point.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	[DesignTimeVisible(false)]
	public class PointYPart : PointPartBase {

		/// <summary>
		/// Initializes the <see cref="PointYPart"/> class.
		/// </summary>
		static PointYPart() {
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PointYPart), new FrameworkPropertyMetadata(typeof(PointYPart)));
		}

		/// <summary>
		/// Gets the double value of a point.
		/// </summary>
		/// <param name="point">The point to get the value from.</param>
		/// <returns>The value that was retrieved.</returns>
		protected override double GetPartValue(Point point) {
			return point.Y;
		}

		/// <summary>
		/// Gets the effective maximum value of the double value.
		/// </summary>
		/// <returns>The effective maximum value of the double value.</returns>
		protected override double EffectivePartMaximum {
			get { return this.Maximum != null ? this.Maximum.Value.Y : double.MaxValue; }
		}

		/// <summary>
		/// Gets the effective minimum value of the double value.
		/// </summary>
		/// <returns>The effective minimum value of the double value.</returns>
		protected override double EffectivePartMinimum {
			get { return this.Minimum != null ? this.Minimum.Value.Y : double.MinValue; }
		}

		/// <summary>
		/// Sets the double value in a point.
		/// </summary>
		/// <param name="point">The point that will be copied and receive the value.</param>
		/// <param name="value">The value to apply.</param>
		/// <returns>The new point that was created with the double value set.</returns>
		protected override Point SetPartValue(Point point, double value) {
			return new Point(point.X, value);
		}

	}
}
