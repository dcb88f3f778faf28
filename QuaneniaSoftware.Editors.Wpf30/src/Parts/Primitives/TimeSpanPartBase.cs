using System;
using System.Windows;
using System.ComponentModel;
using QuaneniaSoftware.Windows;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;


namespace QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives {
	/// <summary>
	/// A primitive that provides automatic range bounds checking for expanded <see cref="TimeSpan" /> date and time segments.
	/// </summary>
	[DesignTimeVisible(false)]
	public abstract class TimeSpanPartBase : RangeTypeSpecificPartBase<TimeSpan?> {
		
		/// <summary>
		/// Returns the value after being restricted by range bounds.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>The value after being restricted by range bounds.</returns>
		protected TimeSpan Range(TimeSpan value) {
			// Restrict to the minimum
			TimeSpan? minimum = this.Minimum;
			if ((minimum.HasValue) && (value < minimum.Value))
				return minimum.Value;

			// Restrict to the maximum
			TimeSpan? maximum = this.Maximum;
			if ((maximum.HasValue) && (value > maximum.Value))
				return maximum.Value;

			return value;
		}

	}
}
