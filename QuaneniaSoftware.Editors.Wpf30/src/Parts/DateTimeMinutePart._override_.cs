using QuaneniaSoftware.Windows.Data;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace QuaneniaSoftware.Windows.Controls.Editors.Parts
{
	/// <summary>
	/// Represents the 'minute' part of a <see cref="DateTimeEditor" />.
	/// </summary>
	#pragma warning disable 1591
	[DesignTimeVisible(false)]
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public class DateTimeMinutePart : Primitives.DateTimePartBase, Editors.Primitives.ISpinnable
	{
		#pragma warning restore 1591

		// Static Constructors

		//
		// We must override the default style key so that we get the default style from the generic.xaml
		//	file on the Part
		//
		static DateTimeMinutePart() => DefaultStyleKeyProperty.OverrideMetadata(typeof(DateTimeMinutePart), new FrameworkPropertyMetadata(typeof(DateTimeMinutePart)));

		// Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DateTimeMinutePart"/> class.
		/// </summary>
		public DateTimeMinutePart()
		{
			Mask = "mm";
		}

		// Properties

		/// <summary>
		/// Gets whether the effective value of the spinner can be decremented.
		/// </summary>
		/// <value>Returns <c>true</c> if the value can be decremented; otherwise, <c>false</c>.</value>
		public bool CanDecrement
		{
			get
			{
				if (!DisplayValue.HasValue)
					return true;

				DateTime? decrementedValue = GetDecrementedValue();
				return ((!decrementedValue.HasValue) || (decrementedValue != DisplayValue.Value));
			}
		}

		/// <summary>
		/// Gets whether the effective value of the spinner can be incremented.
		/// </summary>
		/// <value>Returns <c>true</c> if the value can be incremented; otherwise, <c>false</c>.</value>
		public bool CanIncrement
		{
			get
			{
				if (!DisplayValue.HasValue)
					return true;

				DateTime? incrementedValue = GetIncrementedValue();
				return ((!incrementedValue.HasValue) || (incrementedValue != DisplayValue.Value));
			}
		}

		// Methods

		/// <summary>
		/// Decrements the effective value of the spinner.
		/// </summary>
		public void Decrement()
		{
			// Update display value
			DisplayValue = GetDecrementedValue();

			// Commit value
			CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
		}

		/// <summary>
		/// Increments the effective value of the spinner.
		/// </summary>
		public void Increment()
		{
			// Update display value
			DisplayValue = GetIncrementedValue();

			// Commit value
			CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
		}

		//
		// Gets the value that would be displayed if this value were decremented.
		//
		private DateTime? GetDecrementedValue()
		{
			// If there is no value, use the effective value
			if (DisplayValue == null)
				return EffectiveValue;

			// The value cannot go below the smallest date/time
			if (DisplayValue.Value == DateTime.MinValue)
				return DateTime.MinValue;

			// If wrapping is enabled, subtract a minute, rounded to the limits
			if (SpinBehavior == SpinBehavior.Wrap)
				return Range(DisplayValue.Value.AddMinutes(-1));

			// If we're already at the first minute...
			if (DisplayValue.Value.Minute == 00)
			{
				if (SpinBehavior == SpinBehavior.Limit)
					return DisplayValue;

				// Return the last minute
				return GetDateWithOtherMinuteValue(59);
			}

			// Decrement the minute, rounded to the limits
			DateTime decrementedValue = GetDateWithOtherMinuteValue(DisplayValue.Value.Minute - 1);
			if (decrementedValue != DisplayValue.Value)
				return decrementedValue;

			// If the value is held at the minimum, continue from the last minute
			if ((SpinBehavior != SpinBehavior.Limit) && (Minimum != null) && (decrementedValue == Minimum.Value))
				return GetDateWithOtherMinuteValue(59);

			return DisplayValue;
		}

		//
		// Gets the value that would be displayed if this value were incremented.
		//
		private DateTime? GetIncrementedValue()
		{
			// If there is no value, use the effective value
			if (DisplayValue == null)
				return EffectiveValue;

			// The value cannot go above the largest date/time
			if (DisplayValue.Value == DateTime.MaxValue)
				return DateTime.MaxValue;

			// If wrapping is enabled, add a minute, rounded to the limits
			if (SpinBehavior == SpinBehavior.Wrap)
				return Range(DisplayValue.Value.AddMinutes(1));

			// If we're already at the last minute...
			if (DisplayValue.Value.Minute == 59)
			{
				if (SpinBehavior == SpinBehavior.Limit)
					return DisplayValue;

				// Return the first minute
				return GetDateWithOtherMinuteValue(00);
			}

			// Increment the minute, rounded to the limits
			DateTime incrementedValue = GetDateWithOtherMinuteValue(DisplayValue.Value.Minute + 1);
			if (incrementedValue != DisplayValue.Value)
				return incrementedValue;

			// If the value is held at the maximum, continue from the first minute
			if ((SpinBehavior != SpinBehavior.Limit) && (Maximum != null) && (incrementedValue == Maximum.Value))
				return GetDateWithOtherMinuteValue(00);

			return DisplayValue;
		}

		//
		// Gets a date/time value with the specified other minute's value.
		//
		private DateTime GetDateWithOtherMinuteValue(int value)
		{
			value = MathHelper.Range(value, 0, 59);

			DateTime date = EffectiveValue.Value;
			return Range(date.AddMinutes(value - date.Minute));
		}

		//
		// TryParse methods
		//

		//
		// Parses the formatted value.
		//
		private static bool Parse(string stringValue, out Int32 minuteValue)
		{
			return Int32.TryParse(stringValue, out minuteValue) && (minuteValue >= 0) && (minuteValue <= 59);
		}

		//
		// Primitives.DateTimePartBase implementation
		//

		/// <summary>
		/// Coerces the value provided for the <c>Format</c> property.
		/// </summary>
		/// <param name="value">The value to coerce.</param>
		/// <returns>
		/// The coerced format.
		/// </returns>
		protected override string CoerceFormat(string value)
		{
			const string defaultValue = "mm";
			if ((value == null) || (!value.StartsWith(defaultValue, StringComparison.Ordinal)))
				return defaultValue;

			return defaultValue;
		}

		/// <summary>
		/// Returns a value indicating whether the text is a valid text representation for the type of part.
		/// </summary>
		/// <param name="text">The text to evaluate.</param>
		/// <returns>
		/// <c>true</c> if the text is a valid text representation; otherwise, <c>false</c>.
		/// </returns>
		protected override bool IsValidText(string text)
		{
			if (String.IsNullOrEmpty(text))
				return true;

			int minuteValue;
			return Parse(text, out minuteValue);
		}

		/// <summary>
		/// Attempts to get the effective value from the specified string value.
		/// </summary>
		/// <param name="stringValue">The string form of the value to parse.</param>
		/// <param name="value">The <see cref="DateTime" /> value that was parsed.</param>
		/// <returns>
		/// <c>true</c> if the conversion could be completed successfully; otherwise, <c>false</c>.
		/// </returns>
		protected override bool TryGetEffectiveValue(string stringValue, out DateTime? value)
		{
			value = null;

			// If the format does not match, then treat as null
			if (string.IsNullOrEmpty(stringValue))
				return IsNullAllowed;

			// If the format matches, but the value cannot be parsed, then it must be invalid
			int minuteValue;
			if (!Parse(stringValue, out minuteValue))
			{
				return false;
			}

			// The value has been successfully parsed
			value = GetDateWithOtherMinuteValue(minuteValue);
			return true;
		}
	}
}
