namespace QuaneniaSoftware.Windows.Controls.Editors.Parts
{
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;

	/// <summary>
	/// Represents a <see cref="VectorPartBase"/> object within a text part editing control.
	/// </summary>
	/// <threadsafety static="true" instance="false"/>
	[DesignTimeVisible(false)]
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public class VectorXPart : VectorPartBase
	{

		/// <summary>
		/// Initializes the <see cref="VectorXPart"/> class. 
		/// </summary>
		/// <remarks>
		/// Any derived class that performs work in its static constructor must make sure such
		/// work executes before the constructor shown here.
		/// </remarks>
		static VectorXPart()
		{
			// Ensure specific control styling
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(VectorXPart), new FrameworkPropertyMetadata(typeof(VectorXPart)));
		}


		/// <summary>
		/// Gets the effective maximum part value as a double precision float point number.
		/// </summary>
		/// <value>The effective maximum part value as a double precision float point number.</value>
		protected override double EffectivePartMaximum
		{
			get
			{
				// Return max double if unset
				if (!this.Maximum.HasValue)
					return double.MaxValue;
				else
					return this.Maximum.GetValueOrDefault().X;
			}
		}


		/// <summary>
		/// Gets the effective minimum part value as a double precision float point number.
		/// </summary>
		/// <value>The effective minimum part value as a double precision float point number.</value>
		protected override double EffectivePartMinimum
		{
			get
			{
				// Return min double if unset
				if (!this.Minimum.HasValue)
					return double.MinValue;
				else
					return this.Minimum.GetValueOrDefault().X;
			}
		}


		/// <summary>
		/// Extracts the part-specific value from the Vector.
		/// </summary>
		/// <param name="vector">A <see cref="Vector"/> that contains all values.</param>
		/// <returns>The part-specific value.</returns>
		protected override double GetPartValue(Vector vector)
		{
			return vector.X;
		}


		/// <summary>
		/// Sets the part-specific value within the existing <see cref="Vector"/>.
		/// </summary>
		/// <param name="vector">An existing <see cref="Vector"/>.</param>
		/// <param name="value">The new part-specific value.</param>
		/// <returns>A new <see cref="Vector"/> with the appropriate part updated.</returns>
		protected override Vector SetPartValue(Vector vector, double value)
		{
			return new Vector(value, vector.Y);
		}
	}
}
