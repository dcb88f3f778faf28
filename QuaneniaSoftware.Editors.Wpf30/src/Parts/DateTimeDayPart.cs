#define CODE_ANALYSIS

using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;

using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;

using QuaneniaSoftware.Windows;
using QuaneniaSoftware.Windows.Controls.Editors;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using QuaneniaSoftware.Windows.Data;

namespace QuaneniaSoftware.Windows.Controls.Editors.Parts
{
	/// <summary>
	/// Represents a part that edits the day component of a <see cref="DateTime"/>.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	[DesignTimeVisible(false)]
	public class DateTimeDayPart : DateTimePartBase, ISpinnable
	{
		/// <summary>
		/// Initializes static members of the <see cref="DateTimeDayPart"/> class.
		/// </summary>
		static DateTimeDayPart()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DateTimeDayPart), new FrameworkPropertyMetadata(typeof(DateTimeDayPart)));
		}

		/// <summary>
		/// Initializes a new instance of the DateTimeDayPart class.
		/// </summary>
		public DateTimeDayPart()
		{
			this.OnInitialized();
		}

		/// <summary>
		/// Gets a value indicating whether the component can be decremented.
		/// </summary>
		/// <value>
		/// <c>true</c> if the component can be decremented; otherwise, <c>false</c>.
		/// </value>
		public bool CanDecrement
		{
			get
			{
				// When there is no current value, spinning is always possible
				if (!this.DisplayValue.HasValue)
					return true;

				DateTime? decrementedValue = this.GetDecrementedValue();
				if (!decrementedValue.HasValue)
					return true;

				// Spinning is possible when it changes the value
				return decrementedValue.Value != this.DisplayValue.Value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the component can be incremented.
		/// </summary>
		/// <value>
		/// <c>true</c> if the component can be incremented; otherwise, <c>false</c>.
		/// </value>
		public bool CanIncrement
		{
			get
			{
				// When there is no current value, spinning is always possible
				if (!this.DisplayValue.HasValue)
					return true;

				DateTime? incrementedValue = this.GetIncrementedValue();
				if (!incrementedValue.HasValue)
					return true;

				// Spinning is possible when it changes the value
				return incrementedValue.Value != this.DisplayValue.Value;
			}
		}

		/// <summary>
		/// Decrements the value.
		/// </summary>
		public void Decrement()
		{
			this.DisplayValue = this.GetDecrementedValue();
			this.CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
		}

		/// <summary>
		/// Increments the value.
		/// </summary>
		public void Increment()
		{
			this.DisplayValue = this.GetIncrementedValue();
			this.CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
		}

		/// <summary>
		/// Gets the number of days in the month based on the current value or the effective value.
		/// </summary>
		/// <returns>The number of days in the month.</returns>
		private int GetCurrentOrEffectiveDaysInMonth()
		{
			if (this.DisplayValue.HasValue)
				return GetDaysInMonth(this.DisplayValue.Value);
			return GetDaysInMonth(this.EffectiveValue.Value);
		}

		/// <summary>
		/// Gets the decremented value.
		/// </summary>
		/// <returns>The decremented value.</returns>
		private DateTime? GetDecrementedValue()
		{
			DateTime? desiredValue;

			// When no current value is provided, propose the effective value
			if (this.DisplayValue == null)
				return this.EffectiveValue;

			// When the lowest possible value is reached, keep it
			if (this.DisplayValue.Value == DateTime.MinValue)
				return DateTime.MinValue;

			// When wrapping, move to the previous day of the whole value
			if (this.SpinBehavior == SpinBehavior.Wrap)
				return Range(this.DisplayValue.Value.AddDays(-1));

			// When we're not at the beginning of the month...
			if (this.DisplayValue.Value.Day != 1)
			{
				// Propose the previous day
				desiredValue = this.GetValue(this.DisplayValue.Value.Day - 1);
				if (desiredValue != this.DisplayValue)
					return desiredValue;

				if (this.SpinBehavior == SpinBehavior.Contained)
					return this.DisplayValue;

				// When the minimum stops the change, continue at the end of the month
				if (desiredValue == this.Minimum)
					return this.GetValue(this.GetCurrentOrEffectiveDaysInMonth());

				return this.DisplayValue;
			}

			// When contained, the value cannot change
			if (this.SpinBehavior == SpinBehavior.Contained)
				return this.DisplayValue;

			// Continue at the end of the month
			return this.GetValue(this.GetCurrentOrEffectiveDaysInMonth());
		}

		/// <summary>
		/// Gets an integer representing the maximum possible day of the specified
		/// DateTime based on the Gregorian calendar, which its Year, Month and Day use.
		/// </summary>
		/// <param name="dt"> DateTime to find the maximum date part of. </param>
		/// <returns> The maximum possible day part value. </returns>
		private static int GetDaysInMonth(DateTime dt)
		{
			return DateTime.DaysInMonth(dt.Year, dt.Month);
		}

		/// <summary>
		/// Gets the incremented value.
		/// </summary>
		/// <returns>The incremented value.</returns>
		private DateTime? GetIncrementedValue()
		{
			DateTime? desiredValue;

			// When no current value is provided, propose the effective value
			if (this.DisplayValue == null)
				return this.EffectiveValue;

			// When the highest possible value is reached, keep it
			if (this.DisplayValue.Value == DateTime.MaxValue)
				return DateTime.MaxValue;

			// When wrapping, move to the next day of the whole value
			if (this.SpinBehavior == SpinBehavior.Wrap)
				return Range(this.DisplayValue.Value.AddDays(1));

			// When we're not at the end of the month...
			if (this.DisplayValue.Value.Day != GetCurrentOrEffectiveDaysInMonth())
			{
				// Propose the next day
				desiredValue = this.GetValue(this.DisplayValue.Value.Day + 1);
				if (desiredValue != this.DisplayValue)
					return desiredValue;

				if (this.SpinBehavior == SpinBehavior.Contained)
					return this.DisplayValue;

				// When the maximum stops the change, continue at the beginning of the month
				if (desiredValue == this.Maximum)
					return this.GetValue(1);

				return this.DisplayValue;
			}

			// When contained, the value cannot change
			if (this.SpinBehavior == SpinBehavior.Contained)
				return this.DisplayValue;

			// Continue at the beginning of the month
			return this.GetValue(1);
		}

		/// <summary>
		/// Gets a DateTime for the desired day, coercing the day
		/// into the days of the month of the effective value.
		/// </summary>
		/// <param name="day"> The day of the month to return. </param>
		/// <returns>
		/// The effective value with the specified day.
		/// </returns>
		private DateTime GetValue(int day)
		{
			var effectiveValue = this.EffectiveValue.Value;
			var daysInMonth = GetDaysInMonth(effectiveValue);

			// Coerce the day part into the range...
			day = MathHelper.Range(day, 1, daysInMonth);

			// Return the value with the correct day
			return Range(effectiveValue.AddDays(day - effectiveValue.Day));
		}

		/// <summary>
		/// Tries to get the day of the month from the specified text.
		/// </summary>
		/// <param name="stringValue">String value to attempt to parse and validate.</param>
		/// <returns>
		/// The value with the parsed day, <c>null</c> if the text is empty, or the effective value
		/// if the specified text is not a valid day.
		/// </returns>
		private DateTime? TryGetDayFromString(string stringValue)
		{
			int parsedValue;

			if (string.IsNullOrEmpty(stringValue))
				return null;
			if (this.TryGetNumberFromString(stringValue, out parsedValue))
				return this.GetValue(parsedValue);
			return this.EffectiveValue;
		}

		/// <summary>
		/// Tries to get a valid day number from the specified string value.
		/// </summary>
		/// <param name="stringValue">The string value to parse.</param>
		/// <param name="parsedValue">The parsed value.</param>
		/// <returns>
		/// <c>True</c> if valid; otherwise, <c>false</c>.
		/// </returns>
		private bool TryGetNumberFromString(string stringValue, out int parsedValue)
		{
			if ((int.TryParse(stringValue, out parsedValue)) && (parsedValue >= 1))
				return parsedValue <= this.GetCurrentOrEffectiveDaysInMonth();
			return false;
		}

		/// <summary>
		/// Called when the part is initialized.
		/// </summary>
		private void OnInitialized()
		{
			this.Mask = DefaultNumericStringValue;
			this.BeginStringValueUpdate();
			try
			{
				this.StringValue = this.GetString(this.DisplayValue);
			}
			finally
			{
				this.EndStringValueUpdate();
			}
		}

		/// <summary>
		/// Coerces the format value.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <returns>A coerced value.</returns>
		protected override string CoerceFormat(string value)
		{
			if ((value == null) || (Module.a("", 12) != value))
				return Module.a("", 12);
			return Module.a("", 12);
		}

		/// <summary>
		/// Gets a formatted string representation of the specified value.
		/// </summary>
		/// <param name="value">The value to format.</param>
		/// <returns>The formatted string.</returns>
		protected sealed override string GetString(DateTime? value)
		{
			return base.GetString(value);
		}

		/// <summary>
		/// Returns a value indicating whether the specified text is valid for the part.
		/// </summary>
		/// <param name="text">The text to check.</param>
		/// <returns>
		/// <see langword="true"/> if the specified text is valid for the part; otherwise, <see langword="false"/>.
		/// </returns>
		protected override bool IsValidText(string text)
		{
			int temp;

			if (string.IsNullOrEmpty(text) || (Module.a("", 10) == text))
				return true;
			if (Module.a("", 10) == text)
				return false;
			return this.TryGetNumberFromString(text, out temp);
		}

		/// <summary>
		/// Tries to parse the value from the specified string.
		/// </summary>
		/// <param name="stringValue">The string.</param>
		/// <param name="value">The value.</param>
		/// <returns><see langword="true"/> if the parse is successful; otherwise, <see langword="false"/>.</returns>
		protected override bool TryGetEffectiveValue(string stringValue, out DateTime? value)
		{
			value = null;
			if (!string.IsNullOrEmpty(stringValue))
			{
				int parsedValue;
				if (this.TryGetNumberFromString(stringValue, out parsedValue))
				{
					value = this.GetValue(parsedValue);
					return true;
				}
				return false;
			}

			return IsNullAllowed;
		}
	}
}
