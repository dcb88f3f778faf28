namespace QuaneniaSoftware.Windows.Controls.Editors.Parts
{
	using System.ComponentModel;
	using System.Windows;
	using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;

	/// <summary>
	/// Represents the X part of a <see cref="PointPartGroup"/>.
	/// </summary>
	[DesignTimeVisible(false)]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public class PointXPart : PointPartBase
	{

		/// <summary>
		/// Initializes the <see cref="PointXPart"/> class.
		/// </summary>
		static PointXPart() {
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PointXPart), new FrameworkPropertyMetadata(typeof(PointXPart)));
		}


		/// <summary>
		/// Gets the effective maximum value for the part.
		/// </summary>
		/// <value>A <see cref="double"/> value.</value>
		protected override double EffectivePartMaximum {
			get { return this.Maximum.HasValue ? this.Maximum.Value.X : double.MaxValue; }
		}

		/// <summary>
		/// Gets the effective minimum value for the part.
		/// </summary>
		/// <value>A <see cref="double"/> value.</value>
		protected override double EffectivePartMinimum {
			get { return this.Minimum.HasValue ? this.Minimum.Value.X : double.MinValue; }
		}

		/// <summary>
		/// Gets the part value from the specified point.
		/// </summary>
		/// <param name="point">A <see cref="Point"/> value.</param>
		/// <returns>The part <see cref="double"/> value.</returns>
		protected override double GetPartValue(Point point) {
			return point.X;
		}

		/// <summary>
		/// Sets the part value in the specified point.
		/// </summary>
		/// <param name="point">A <see cref="Point"/> value.</param>
		/// <param name="value">The part <see cref="double"/> value.</param>
		/// <returns>The updated <see cref="Point"/> value.</returns>
		protected override Point SetPartValue(Point point, double value) {
			return new Point(value, point.Y);
		}

	}
}
