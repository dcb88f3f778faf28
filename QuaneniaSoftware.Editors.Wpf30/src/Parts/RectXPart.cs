namespace QuaneniaSoftware.Windows.Controls.Editors.Parts
{
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;

	/// <summary>
	/// Represents an editable X component <see cref="Part">Part</see> of a <see cref="Rect">Rect</see>
	/// for use in a single-line or multiline <see cref="PartEditor">PartEditor</see>.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	[DesignTimeVisible(false)]
	public class RectXPart : Primitives.RectPartBase
	{
		/// <summary>
		/// Initializes type-specific static resources.
		/// </summary>
		static RectXPart()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RectXPart), new FrameworkPropertyMetadata(typeof(RectXPart)));
		}

		/// <summary>
		/// Gets the effective value of the <see cref="PartBase{T}.Maximum">Maximum</see> property.
		/// </summary>
		/// <value>The effective value of the <see cref="PartBase{T}.Maximum">Maximum</see> property.</value>
		protected override double EffectivePartMaximum
		{
			get { return this.Maximum.HasValue ? this.Maximum.Value.X : double.MaxValue; }
		}

		/// <summary>
		/// Gets the effective value of the <see cref="PartBase{T}.Minimum">Minimum</see> property.
		/// </summary>
		/// <value>The effective value of the <see cref="PartBase{T}.Minimum">Minimum</see> property.</value>
		protected override double EffectivePartMinimum
		{
			get { return this.Minimum.HasValue ? this.Minimum.Value.X : double.MinValue; }
		}

		/// <summary>
		/// When implemented in a derived class, extracts the value to edit from a <see cref="Rect">Rect</see>.
		/// </summary>
		/// <param name="rect">The <see cref="Rect">Rect</see> to extract the value from.</param>
		/// <returns>The extracted value.</returns>
		protected override double GetPartValue(Rect rect)
		{
			return rect.X;
		}

		/// <summary>
		/// When implemented in a derived class, sets the value to edit in a <see cref="Rect">Rect</see>.
		/// </summary>
		/// <param name="rect">The <see cref="Rect">Rect</see> to set the value in.</param>
		/// <param name="value">The value to set.</param>
		/// <returns>A new <see cref="Rect">Rect</see> instance.</returns>
		protected override Rect SetPartValue(Rect rect, double value)
		{
			return new Rect(value, rect.Y, rect.Width, rect.Height);
		}
	}
}
