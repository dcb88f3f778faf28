using System;

namespace QuaneniaSoftware.Windows.Controls.Editors.Parts {

	// Class
	/// <summary>
	/// Represents a part of an <see cref="Editor"/> that is capable of showing and editing a partial second portion of a
	/// <see cref="TimeSpan"/> value.
	/// </summary>
	[System.ComponentModel.DesignTimeVisible(false)]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public class TimeSpanTicksPart : QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives.TimeSpanPartBase, QuaneniaSoftware.Windows.Controls.Editors.Primitives.ISpinnable {

		// Fields
		/// <summary>
		/// Identifies the <see cref="AreTrailingZerosRemoved"/> dependency property.
		/// </summary>
		public static readonly System.Windows.DependencyProperty AreTrailingZerosRemovedProperty;

		/// <summary>
		/// Identifies the <see cref="MaxDigits"/> dependency property.
		/// </summary>
		public static readonly System.Windows.DependencyProperty MaxDigitsProperty;

		// Static
		private static System.Windows.ValidateValueCallback maxDigitsPropertyValidateValueCallback;

		// Static constructor
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static TimeSpanTicksPart() {
			AreTrailingZerosRemovedProperty = System.Windows.DependencyProperty.Register("AreTrailingZerosRemoved", typeof(bool), typeof(TimeSpanTicksPart), new System.Windows.FrameworkPropertyMetadata(false, OnConfigurationPropertyChanged));
			MaxDigitsProperty = System.Windows.DependencyProperty.Register("MaxDigits", typeof(int), typeof(TimeSpanTicksPart), new System.Windows.FrameworkPropertyMetadata(1, OnMaxDigitsPropertyChanged), maxDigitsPropertyValidateValueCallback ?? (maxDigitsPropertyValidateValueCallback = new System.Windows.ValidateValueCallback(ValidateIsBetween1and7)));
			System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TimeSpanTicksPart), new System.Windows.FrameworkPropertyMetadata(typeof(TimeSpanTicksPart)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TimeSpanTicksPart"/> class.
		/// </summary>
		public TimeSpanTicksPart() {
			this.UpdateMask();
		}

		// Properties

		/// <summary>
		/// Gets a value indicating whether the value can be decremented.
		/// </summary>
		/// <value>
		/// <c>true</c> if the value can be decremented; otherwise, <c>false</c>.
		/// </value>
		/// <remarks>
		/// This property is independent of the <see cref="SpinBehavior"/>.  It simply returns a value indicating whether
		/// the value can be modified at any given time.
		/// </remarks>
		public bool CanDecrement {
			get {
				if (!this.DisplayValue.HasValue)
					return true;
				TimeSpan? newValue = this.GetDecrementedValue();
				if (!newValue.HasValue)
					return true;
				return (newValue.Value != this.DisplayValue.Value);
			}
		}

		/// <summary>
		/// Gets a value indicating whether the value can be incremented.
		/// </summary>
		/// <value>
		/// <c>true</c> if the value can be incremented; otherwise, <c>false</c>.
		/// </value>
		/// <remarks>
		/// This property is independent of the <see cref="SpinBehavior"/>.  It simply returns a value indicating whether
		/// the value can be modified at any given time.
		/// </remarks>
		public bool CanIncrement {
			get {
				if (!this.DisplayValue.HasValue)
					return true;
				TimeSpan? newValue = this.GetIncrementedValue();
				if (!newValue.HasValue)
					return true;
				return (newValue.Value != this.DisplayValue.Value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether trailing zeros should be removed from milliseconds/ticks.
		/// </summary>
		/// <value>
		/// <c>true</c> if trailing zeros should be removed from milliseconds/ticks; otherwise, <c>false</c>.
		/// </value>
		/// <remarks>
		/// This is commonly applied when the <see cref="MaxDigits"/> property is a nonzero value and if trailing zeros as part of the value
		/// are not important, such as showing a time of <b><c>12:01:58.5600000</c></b> as <b><c>12:01:58.56</c></b>.
		/// </remarks>
		public bool AreTrailingZerosRemoved {
			get { return (bool)this.GetValue(TimeSpanTicksPart.AreTrailingZerosRemovedProperty); }
			set { this.SetValue(TimeSpanTicksPart.AreTrailingZerosRemovedProperty, value); }
		}

		/// <summary>
		/// Gets or sets the maximum number fractional digits to show.
		/// </summary>
		/// <value>
		/// The maximum number fractional digits to show.
		/// </value>
		public int MaxDigits {
			get { return (int)this.GetValue(TimeSpanTicksPart.MaxDigitsProperty); }
			set { this.SetValue(TimeSpanTicksPart.MaxDigitsProperty, value); }
		}

		// Methods

		/// <summary>
		/// Decrements the value.
		/// </summary>
		public void Decrement() {
			this.DisplayValue = this.GetDecrementedValue();
			this.CommitChangesToValue(QuaneniaSoftware.Windows.Controls.Editors.PartValueCommitTriggers.SpinnerChange);
		}

		/// <summary>
		/// Gets a value for the current ticks segment of the value that is decremented.
		/// </summary>
		/// <returns>A decremented value.</returns>
		private TimeSpan? GetDecrementedValue() {
			if (!this.DisplayValue.HasValue)
				return this.EffectiveValue;

			TimeSpan minimum = (this.Minimum.HasValue ? this.Minimum.Value : TimeSpan.MinValue);
			int precisionFactor = this.GetPrecisionFactor();

			if (this.SpinBehavior == QuaneniaSoftware.Windows.Controls.Editors.SpinBehavior.Wrap)
				return Range(QuaneniaSoftware.Windows.Controls.Editors.Primitives.TimeSpanHelper.SetTotalTicks(this.DisplayValue.Value, -precisionFactor));

			int maxTicks = (int)(10000000L - precisionFactor);
			int ticks = (int)(this.DisplayValue.Value.Ticks % 10000000L);
			if (ticks != 0) {
				TimeSpan newValue = this.GetTickValue(ticks - precisionFactor);
				if (newValue != this.DisplayValue)
					return newValue;
				if (this.SpinBehavior == QuaneniaSoftware.Windows.Controls.Editors.SpinBehavior.Stop)
					return this.DisplayValue;
				if (newValue == minimum)
					return this.GetTickValue(maxTicks);
				return this.DisplayValue;
			}

			if (this.SpinBehavior == QuaneniaSoftware.Windows.Controls.Editors.SpinBehavior.Stop)
				return this.DisplayValue;
			return this.GetTickValue(maxTicks);
		}
	
		/// <summary>
		/// Gets a value for the current ticks segment of the value.
		/// </summary>
		/// <param name="ticks">The ticks for the preserved segment.</param>
		/// <returns>A value.</returns>
		private TimeSpan GetTickValue(int ticks) {
			var timeSpan = this.EffectiveValue.Value;
			return Range(QuaneniaSoftware.Windows.Controls.Editors.Primitives.TimeSpanHelper.SetTotalTicks(timeSpan, ticks - (int)(timeSpan.Ticks % 10000000L)));
		}
	
		/// <summary>
		/// Gets a value for the current ticks segment of the value that is incremented.
		/// </summary>
		/// <returns>An incremented value.</returns>
		private TimeSpan? GetIncrementedValue() {
			if (!this.DisplayValue.HasValue)
				return this.EffectiveValue;

			TimeSpan maximum = (this.Maximum.HasValue ? this.Maximum.Value : TimeSpan.MaxValue);
			int precisionFactor = this.GetPrecisionFactor();

			if (this.SpinBehavior == QuaneniaSoftware.Windows.Controls.Editors.SpinBehavior.Wrap)
				return Range(QuaneniaSoftware.Windows.Controls.Editors.Primitives.TimeSpanHelper.SetTotalTicks(this.DisplayValue.Value, precisionFactor));

			int maxTicks = (int)(10000000L - precisionFactor);
			int ticks = (int)(this.DisplayValue.Value.Ticks % 10000000L);
			if (maxTicks != ticks) {
				TimeSpan newValue = this.GetTickValue(ticks + precisionFactor);
				if (newValue != this.DisplayValue)
					return newValue;
				if (this.SpinBehavior == QuaneniaSoftware.Windows.Controls.Editors.SpinBehavior.Stop)
					return this.DisplayValue;
				if (newValue == maximum)
					return this.GetTickValue(0);
				return this.DisplayValue;
			}

			if (this.SpinBehavior == QuaneniaSoftware.Windows.Controls.Editors.SpinBehavior.Stop)
				return this.DisplayValue;
			return this.GetTickValue(0);
		}

		/// <summary>
		/// Gets the number of ticks represented by the smallest shown fractional digit.
		/// </summary>
		/// <returns>The number of ticks represented by the smallest shown fractional digit.</returns>
		private int GetPrecisionFactor() {
			return (int)(10000000L / (long)Math.Pow(10, this.MaxDigits));
		}
	
		/// <summary>
		/// Increments the value.
		/// </summary>
		public void Increment() {
			this.DisplayValue = this.GetIncrementedValue();
			this.CommitChangesToValue(QuaneniaSoftware.Windows.Controls.Editors.PartValueCommitTriggers.SpinnerChange);
		}
		
		/// <summary>
		/// Called when a relevant property change.
		/// </summary>
		/// <param name="source">The <see cref="System.Windows.DependencyObject"/> on which the property changed.</param>
		/// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
		private static void OnConfigurationPropertyChanged(System.Windows.DependencyObject source, System.Windows.DependencyPropertyChangedEventArgs e) {
			var obj = source as TimeSpanTicksPart;
			if (obj != null)
				obj.UpdateMask();
		}
	
		/// <summary>
		/// Called when part MaxDigits property changed.
		/// </summary>
		private static void OnMaxDigitsPropertyChanged(System.Windows.DependencyObject source, System.Windows.DependencyPropertyChangedEventArgs e) {
			TimeSpanTicksPart obj = source as TimeSpanTicksPart;
			if (obj != null)
				obj.UpdateMask();
		}

		/// <summary>
		/// Tries to parse the specified text into the ticks of a partial second.
		/// </summary>
		/// <param name="text">The text to parse.</param>
		/// <param name="number">The parsed number.</param>
		/// <returns>
		/// <c>true</c> if the operation was successful; otherwise, <c>false</c>.
		/// </returns>
		private static bool TryParseNumber(string text, out int number) {
			if (!int.TryParse(text, out number))
				return false;

			int places = 7 - text.Length;
			while (places-- > 0)
				number *= 10;

			number = (int)(number % 10000000L);

			if (number < 0)
				return false;

			return (number <= 9999999);
		}
	
		/// <summary>
		/// Updates the part mask.
		/// </summary>
		private void UpdateMask() {
			// Set the new mask
			int maxDigits = this.MaxDigits;
			this.Mask = string.Format(System.Globalization.CultureInfo.InvariantCulture, "", maxDigits);
		
			this.BeginStringValueUpdate();
			try {
				this.StringValue = this.GetString(this.DisplayValue);
			}
			finally {
				this.EndStringValueUpdate();
			}
		}
		
		/// <summary>
		/// Returns the <see cref="String"/> value of the specified value using the specified format provider.
		/// </summary>
		/// <param name="value">The value to convert to a <see cref="String"/>.</param>
		/// <returns>
		/// A <see cref="String"/> value of the specified value using the specified format provider.
		/// </returns>
		protected sealed override string GetString(TimeSpan? value) {
			if (value == null)
				return null;

			return QuaneniaSoftware.Windows.Controls.Editors.Primitives.TimeSpanHelper.ToStringForMaxDigits(value.Value.Ticks, this.MaxDigits, this.AreTrailingZerosRemoved);
		}

		/// <summary>
		/// Returns a value indicating if a string is a valid text representation of the part.
		/// </summary>
		/// <param name="text">The text to validate.</param>
		/// <returns>
		/// <c>true</c> if the text is valid; otherwise, <c>false</c>.
		/// </returns>
		protected override bool IsValidText(string text) {
			if (string.IsNullOrEmpty(text))
				return true;

			int number;
			return TryParseNumber(text, out number);
		}
		
		/// <summary>
		/// Returns a value indicating whether a string can be successfully parsed to return the underlying value.
		/// </summary>
		/// <param name="stringValue">The string value to parse.</param>
		/// <param name="value">The parsed value.</param>
		/// <returns>
		/// <c>true</c> if the string could be parsed; otherwise, <c>false</c>.
		/// </returns>
		protected override bool TryGetEffectiveValue(string stringValue, out TimeSpan? value) {
			if (string.IsNullOrEmpty(stringValue)) {
				value = null;
				return this.IsNullAllowed;
			}

			int number;
			if (!TryParseNumber(stringValue, out number)) {
				value = null;
				return false;
			}
			value = this.GetTickValue(number);
			return true;
		}
		
		// Static methods
		/// <summary>
		/// Validates that the value of a property is between 1 and 7.
		/// </summary>
		/// <param name="value">The value of the property being validated.</param>
		/// <returns>
		/// <b>true</b> if the value of the property is between 1 and 7; otherwise, <b>false</b>.
		/// </returns>
		private static bool ValidateIsBetween1and7(object value) {
			// Validates that a property's value is between 1 and 7 inclusive
			return QuaneniaSoftware.Windows.Data.ValidationHelper.ValidateInt32IsBetweenInclusive(value, 1, 7);
		}
	}
}
