namespace QuaneniaSoftware.Windows.Controls.Editors.Parts {
	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.Windows;
	using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
	using QuaneniaSoftware.Windows.Data;
	using Primitives;

	/// <summary>
	/// Represents a year part for a date/time editor.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	[DesignTimeVisible(false)]
	public class DateTimeYearPart : DateTimePartBase, ISpinnable {

		/// <summary>
		/// Initializes static members of the <see cref="DateTimeYearPart"/> class.
		/// </summary>
		static DateTimeYearPart() {
			DefaultStyleKeyProperty.OverrideMetadata(typeof(DateTimeYearPart), new FrameworkPropertyMetadata(typeof(DateTimeYearPart)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DateTimeYearPart"/> class.
		/// </summary>
		public DateTimeYearPart()
			: base() {
			this.UpdateMaskAndText();
		}

		/// <summary>
		/// Gets a value indicating whether the value can be decremented.
		/// </summary>
		public bool CanDecrement {
			get {
				if (DisplayValue == null)
					return true;

				// Check that decrementing changes the year
				DateTime? decrementedValue = this.DecrementValue();
				if (decrementedValue == null)
					return true;

				return (decrementedValue.Value.Year != DisplayValue.Value.Year);
			}
		}

		/// <summary>
		/// Gets a value indicating whether the value can be incremented.
		/// </summary>
		public bool CanIncrement {
			get {
				if (DisplayValue == null)
					return true;

				// Check that incrementing changes the year
				DateTime? incrementedValue = this.IncrementValue();
				if (incrementedValue == null)
					return true;

				return (incrementedValue.Value.Year != DisplayValue.Value.Year);
			}
		}

		/// <summary>
		/// Decrements the value.
		/// </summary>
		public void Decrement() {
			DisplayValue = this.DecrementValue();
			CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
		}

		/// <summary>
		/// Gets the decremented value.
		/// </summary>
		private DateTime? DecrementValue() {
			if (DisplayValue == null)
				return EffectiveValue;

			// Decrement the year if the minimum year has not been reached
			DateTime minimum = (Minimum == null ? DateTime.MinValue : Minimum.Value);
			if (minimum.Year != DisplayValue.Value.Year)
				return this.GetValueForYear(DisplayValue.Value.Year - 1);

			// Stay at the minimum when saturating
			if (SpinBehavior == SpinBehaviors.Saturate)
				return DisplayValue;

			// Wrap around from the minimum to the maximum year
			DateTime maximum = (Maximum == null ? DateTime.MaxValue : Maximum.Value);
			return this.GetValueForYear(maximum.Year);
		}

		/// <summary>
		/// Returns the effective value moved to the specified year and kept within range.
		/// </summary>
		/// <param name="year">The year to use.</param>
		/// <returns>The resulting value.</returns>
		private DateTime GetValueForYear(int year) {
			DateTime effectiveValue = EffectiveValue.Value;
			int rangedYear = MathHelper.Range(year, DateTime.MinValue.Year, DateTime.MaxValue.Year);
			return Range(effectiveValue.AddYears(rangedYear - effectiveValue.Year));
		}

		/// <summary>
		/// Increments the value.
		/// </summary>
		public void Increment() {
			DisplayValue = this.IncrementValue();
			CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
		}

		/// <summary>
		/// Gets the incremented value.
		/// </summary>
		private DateTime? IncrementValue() {
			if (DisplayValue == null)
				return EffectiveValue;

			// Increment the year if the maximum year has not been reached
			DateTime maximum = (Maximum == null ? DateTime.MaxValue : Maximum.Value);
			if (maximum.Year != DisplayValue.Value.Year)
				return this.GetValueForYear(DisplayValue.Value.Year + 1);

			// Stay at the maximum when saturating
			if (SpinBehavior == SpinBehaviors.Saturate)
				return DisplayValue;

			// Wrap around from the maximum to the minimum year
			DateTime minimum = (Minimum == null ? DateTime.MinValue : Minimum.Value);
			return this.GetValueForYear(minimum.Year);
		}

		/// <summary>
		/// Returns a value indicating whether the specified text represents a valid year.
		/// If true, <paramref name="value"/> contains the converted value.
		/// </summary>
		/// <param name="text">The text to evaluate.</param>
		/// <param name="value">The value used by the part.</param>
		/// <returns>
		/// Returns true if the year is in the appropriate range.
		/// </returns>
		private static bool TryParseYear(string text, out int value) {
			value = 0;
			if (text == null)
				return false;

			if (int.TryParse(text, out value)) {
				if (text.Length <= 2)
					value = CultureInfo.CurrentCulture.DateTimeFormat.Calendar.ToFourDigitYear(value);

				if (value < DateTime.MinValue.Year)
					return false;

				return (value <= DateTime.MaxValue.Year);
			}

			value = 0;
			return false;
		}

		///<summary>
		/// Updates the mask and editing value of this part using the current culture.
		///</summary>
		private void UpdateMaskAndText() {
			int testIndex = 0;

			switch (Format) {
				case null:
					break;
				case "yy":
				case "y":
					testIndex = 2;
					break;
				case "yyyy":
				case "yyy":
					testIndex = 4;
					break;
				default:
					testIndex = 5;
					break;
			}

			Mask = string.Format(CultureInfo.InvariantCulture, Properties.Strings.MaskFormatYear, testIndex);
			BeginStringValueUpdate();
			try {
				StringValue = GetString(DisplayValue);
			}
			finally {
				EndStringValueUpdate();
			}
		}

		#region Part Overrides/Events

		/// <summary>
		/// Returns a coerced value, making adjustments as appropriate to produce an acceptable value.
		/// </summary>
		/// <param name="value">The value to coerce.</param>
		/// <returns>The coerced value.</returns>
		protected override string CoerceFormat(string value) {
			if (value == Properties.Strings.FormatShortYear)
				return Properties.Strings.FormatShortYear;
			else if (value == Properties.Strings.FormatMediumYear)
				return Properties.Strings.FormatMediumYear;
			else if (value == Properties.Strings.FormatLongYear)
				return Properties.Strings.FormatLongYear;

			if (value == null)
				return Properties.Strings.FormatMediumYear;

			if (value.StartsWith(Properties.Strings.FormatMediumYear, StringComparison.Ordinal))
				return Properties.Strings.FormatMediumYear;

			return Properties.Strings.FormatShortYear;
		}

		/// <summary>
		/// Returns a string that can be used to represent the specified nullable value.
		/// </summary>
		/// <param name="value">The nullable value from which to generate the string.</param>
		/// <returns>The string representation of the nullable value.</returns>
		protected sealed override string GetString(DateTime? value) {
			return base.GetString(value);
		}

		/// <summary>
		/// Returns a value indicating whether the specified text represents a valid number.
		/// </summary>
		/// <param name="text">The text to evaluate.</param>
		/// <returns>
		/// Returns true if the specified text represents a valid number; otherwise, returns false.
		/// </returns>
		protected override bool IsValidText(string text) {
			if (string.IsNullOrEmpty(text))
				return true;

			return TryParseYear(text, out int _);
		}

		/// <summary>
		/// Called when the format has changed.
		/// </summary>
		/// <param name="oldValue">The old format value.</param>
		/// <param name="newValue">The new format value.</param>
		protected override void OnFormatChanged(string oldValue, string newValue) {
			base.OnFormatChanged(oldValue, newValue);
			this.UpdateMaskAndText();
		}

		/// <summary>
		/// Attempts to get the effective value from the specified string value.
		/// </summary>
		/// <param name="stringValue">The string to evaluate.</param>
		/// <param name="value">The effective value.</param>
		/// <returns>
		/// Returns true if the string was able to convert into an effective value; otherwise, returns false.
		/// </returns>
		protected override bool TryGetEffectiveValue(string stringValue, out DateTime? value) {
			if (string.IsNullOrEmpty(stringValue)) {
				value = null;
				return IsNullAllowed;
			}

			if (TryParseYear(stringValue, out int year)) {
				value = this.GetValueForYear(year);
				return true;
			}

			value = null;
			return false;
		}
		#endregion
	}
}
