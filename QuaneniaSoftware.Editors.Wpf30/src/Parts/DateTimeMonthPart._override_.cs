using QuaneniaSoftware.Windows.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;

namespace QuaneniaSoftware.Windows.Controls.Editors.Parts
{
	/// <summary>
	/// Represents the 'month' part of a <see cref="DateTimeEditor" />.
	/// </summary>
	#pragma warning disable 1591
	[DesignTimeVisible(false)]
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public class DateTimeMonthPart : Primitives.DateTimePartBase, Editors.Primitives.ISpinnable
	{
		#pragma warning restore 1591

		// Fields

		private static readonly string[] abbreviatedMonthNames;
		private static readonly string[] monthNames;

		// Static Constructors

		//
		// We must override the default style key so that we get the default style from the generic.xaml
		//	file on the Part
		//
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static DateTimeMonthPart()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(DateTimeMonthPart), new FrameworkPropertyMetadata(typeof(DateTimeMonthPart)));

			// Initialize the month names
			List<string> monthValues;
			int i;

			// Get the abbreviated month names
			monthValues = new List<string>();
			monthValues.AddRange(CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedMonthNames);
			for (i = monthValues.Count - 1; i >= 0; i--)
				if (String.IsNullOrEmpty(monthValues[i])) monthValues.RemoveAt(i);
			abbreviatedMonthNames = monthValues.ToArray();

			// Get the full month names
			monthValues.Clear();
			monthValues.AddRange(CultureInfo.CurrentCulture.DateTimeFormat.MonthNames);
			for (i = monthValues.Count - 1; i >= 0; i--)
				if (String.IsNullOrEmpty(monthValues[i])) monthValues.RemoveAt(i);
			monthNames = monthValues.ToArray();
		}

		// Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DateTimeMonthPart"/> class.
		/// </summary>
		public DateTimeMonthPart()
		{
			Mask = "MM";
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

        /// <summary>
        /// Gets the decremented date/time value.
        /// </summary>
        private DateTime? GetDecrementedValue()
        {
            // If there is no value, use the effective value
            if (DisplayValue == null)
                return EffectiveValue;

            // The value cannot go below the smallest date/time
            if (DisplayValue.Value == DateTime.MinValue)
                return DateTime.MinValue;

            // If wrapping is enabled, subtract a month, rounded to the limits
            if (SpinBehavior == SpinBehavior.Wrap)
                return Range(DisplayValue.Value.AddMonths(-1));

            // If we're already at the first month...
            if (DisplayValue.Value.Month == 1)
            {
                if (SpinBehavior == SpinBehavior.Limit)
                    return DisplayValue;

                // Return the last month
                return GetDateWithOtherMonthValue(GetMaxMonths());
            }

            // Decrement the month, rounded to the limits
            DateTime decrementedValue = GetDateWithOtherMonthValue(DisplayValue.Value.Month - 1);
            if (decrementedValue != DisplayValue.Value)
                return decrementedValue;

            // If the value is held at the minimum, continue from the last month
            if ((SpinBehavior != SpinBehavior.Limit) && (Minimum != null) && (decrementedValue == Minimum.Value))
                return GetDateWithOtherMonthValue(GetMaxMonths());

            return DisplayValue;
        }

		/// <summary>
		/// Gets the incremented value.
		/// </summary>
		private DateTime? GetIncrementedValue()
		{
			// If there is no value, use the effective value
			if (DisplayValue == null)
				return EffectiveValue;

			// The value cannot go above the largest date/time
			if (DisplayValue.Value == DateTime.MaxValue)
				return DateTime.MaxValue;

			// If wrapping is enabled, add a month, rounded to the limits
			if (SpinBehavior == SpinBehavior.Wrap)
				return Range(DisplayValue.Value.AddMonths(1));

			// Get the value's max months
			int maxMonths = GetMaxMonths(DisplayValue.Value);

			// If we're already at the last month...
			if (DisplayValue.Value.Month == maxMonths)
			{
				if (SpinBehavior == SpinBehavior.Limit)
					return DisplayValue;

				// Return the first month
				return GetDateWithOtherMonthValue(1);
			}

			// Increment the month, rounded to the limits
			DateTime incrementedValue = GetDateWithOtherMonthValue(DisplayValue.Value.Month + 1);
			if (incrementedValue != DisplayValue.Value)
				return incrementedValue;

			// If the value is held at the maximum, continue from the first month
			if ((SpinBehavior != SpinBehavior.Limit) && (Maximum != null) && (incrementedValue == Maximum.Value))
				return GetDateWithOtherMonthValue(1);

			return DisplayValue;
		}

		/// <summary>
		/// Gets the maximum valid months for the effective value.
		/// </summary>
		private int GetMaxMonths()
		{
			if (DisplayValue.HasValue)
				return GetMaxMonths(DisplayValue.Value);
			else
				return GetMaxMonths(EffectiveValue.Value);
		}

		/// <summary>
		/// Gets a date/time value with the specified other month's value.
		/// </summary>
		private DateTime GetDateWithOtherMonthValue(int value)
		{
			DateTime date = EffectiveValue.Value;
			value = MathHelper.Range(value, 1, GetMaxMonths(date));

			return Range(date.AddMonths(value - date.Month));
		}

		/// <summary>
		/// Gets the maximum valid months for the specified date/time value.
		/// </summary>
		private static int GetMaxMonths(DateTime value) =>
			CultureInfo.CurrentCulture.DateTimeFormat.Calendar.GetMonthsInYear(value.Year);

		//
		// TryParse methods
		//

		//
		// Parses the formatted value.
		//
		private bool Parse(string stringValue, out Int32 monthValue)
		{
			DateTime parsedDateTimeValue;
			if (!Int32.TryParse(stringValue, out monthValue))
			{
				// Attempt to parse using a known format
				if (DateTime.TryParseExact(stringValue, new string[] { "M", "MM", "MMM", "MMMM" }, CultureInfo.CurrentCulture.DateTimeFormat, DateTimeStyles.AllowWhiteSpaces, out parsedDateTimeValue))
				{
					monthValue = parsedDateTimeValue.Month;
					return true;
				}
				else
					return false;
			}
			else
				return ((monthValue >= 1) && (monthValue <= GetMaxMonths()));
		}

		//
		// Primitives.DateTimePartBase implementation
		//

		/// <summary>
		/// Gets the ordered collection of abbreviated month names.
		/// </summary>
		public static IEnumerable<string> AbbreviatedMonthNames => abbreviatedMonthNames;

		/// <summary>
		/// Coerces the value provided for the <c>Format</c> property.
		/// </summary>
		/// <param name="value">The value to coerce.</param>
		/// <returns>
		/// The value, if it is one of the supported formats; otherwise, the default format.
		/// </returns>
		protected override string CoerceFormat(string value)
		{
			const string defaultValue = "MM";

			if (value == null)
				return defaultValue;

			switch (value)
			{
				case "M":
				case "MMM":
				case "MMMM":
					return value;
			}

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

			if (text == "M")
				return true;
			if (text == "MM")
				return true;

			int monthValue;
			return Parse(text, out monthValue);
		}

		/// <summary>
		/// Gets the ordered collection of full month names.
		/// </summary>
		public static IEnumerable<string> MonthNames => monthNames;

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
			int monthValue;
			if (!Parse(stringValue, out monthValue))
			{
				return false;
			}

			// The value has been successfully parsed
			value = GetDateWithOtherMonthValue(monthValue);
			return true;
		}
	}
}
