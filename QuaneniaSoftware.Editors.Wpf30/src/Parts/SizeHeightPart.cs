namespace QuaneniaSoftware.Windows.Controls.Editors.Parts
{
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;

	/// <summary>
	/// Represents an editable value <see cref="Part">Part</see> of a <see cref="Size">Size</see>
	/// for use in a single-line or multiline <see cref="PartEditor">PartEditor</see>.
	/// </summary>
	[DesignTimeVisible(false)]
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public class SizeHeightPart : Primitives.SizePartBase
	{
		/// <summary>
		/// Initializes type-specific static resources.
		/// </summary>
		static SizeHeightPart()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SizeHeightPart), new FrameworkPropertyMetadata(typeof(SizeHeightPart)));
		}

		/// <summary>
		/// Gets the effective value of the <see cref="Primitives.PartBase{T}.Maximum">Maximum</see> property.
		/// </summary>
		/// <value>The effective value of the <see cref="Primitives.PartBase{T}.Maximum">Maximum</see> property.</value>
		protected override double EffectivePartMaximum
		{
			get { return this.Maximum.HasValue ? this.Maximum.Value.Height : double.MaxValue; }
		}

		/// <summary>
		/// Gets the effective value of the <see cref="Primitives.PartBase{T}.Minimum">Minimum</see> property.
		/// </summary>
		/// <value>The effective value of the <see cref="Primitives.PartBase{T}.Minimum">Minimum</see> property.</value>
		protected override double EffectivePartMinimum
		{
			get { return this.Minimum.HasValue ? this.Minimum.Value.Height : (double)0; }
		}

		/// <summary>
		/// When implemented in a derived class, extracts the value to edit from a <see cref="Size">Size</see>.
		/// </summary>
		/// <param name="size">The <see cref="Size">Size</see> to extract the value from.</param>
		/// <returns>The extracted value.</returns>
		protected override double GetPartValue(Size size)
		{
			return size.Height;
		}

		/// <summary>
		/// When implemented in a derived class, sets the value to edit in a <see cref="Size">Size</see>.
		/// </summary>
		/// <param name="size">The <see cref="Size">Size</see> to set the value in.</param>
		/// <param name="value">The value to set.</param>
		/// <returns>A new <see cref="Size">Size</see> instance.</returns>
		protected override Size SetPartValue(Size size, double value)
		{
			return new Size(size.Width, value);
		}
	}
}
