namespace QuaneniaSoftware.Windows.Controls.Editors.Parts {
	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;
	using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
	using QuaneniaSoftware.Windows.Data;
	using QuaneniaSoftware.Properties;

	/// <summary>
	/// Represents the minutes (0 to 59) portion of a <see cref="System.TimeSpan"/>.
	/// </summary>
	[DesignTimeVisible(false)]
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public class TimeSpanMinutesPart : TimeSpanPartBase, ISpinnable {
		
		private string minutesDisplayFormatString;
        /// <summary>Identifies the MinDigits dependency property.</summary>
        public static readonly DependencyProperty MinDigitsProperty;

		/// <summary>
		/// Initializes the <see cref="TimeSpanMinutesPart"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static TimeSpanMinutesPart() {
            MinDigitsProperty = TimeSpanSecondsPart.MinDigitsProperty.AddOwner(typeof(TimeSpanMinutesPart), new FrameworkPropertyMetadata(1, new PropertyChangedCallback(OnMinDigitsPropertyChanged)));
			DefaultStyleKeyProperty.OverrideMetadata(typeof(TimeSpanMinutesPart), new FrameworkPropertyMetadata(typeof(TimeSpanMinutesPart)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TimeSpanMinutesPart"/> class.
		/// </summary>
		public TimeSpanMinutesPart() : base() {
			this.Mask = LanguageSupport.Instance.GetMessage("TimeSpanMinutesPartMask");
			this.OnMinDigitsChanged();
		}

		/// <summary>
		/// Gets a value indicating whether the value of this implementation can currently be decremented.
		/// </summary>
		/// <value>
		/// <c>true</c> if the value of this implementation can currently be decremented; otherwise, <c>false</c>.
		/// </value>
		public bool CanDecrement {
			get {
				if (this.DisplayValue == null)
					return true;
				TimeSpan? newValue = this.GetDecrementValue();
				return ((newValue == null) || (newValue.Value != this.DisplayValue.Value));
			}
		}

		/// <summary>
		/// Gets a value indicating whether the value of this implementation can currently be incremented.
		/// </summary>
		/// <value>
		/// <c>true</c> if the value of this implementation can currently be incremented; otherwise, <c>false</c>.
		/// </value>
		public bool CanIncrement {
			get {
				if (this.DisplayValue == null)
					return true;
				TimeSpan? newValue = this.GetIncrementValue();
				return ((newValue == null) || (newValue.Value != this.DisplayValue.Value));
			}
		}

		/// <summary>
		/// Decrements the value.
		/// </summary>
		public void Decrement() {
			this.DisplayValue = this.GetDecrementValue();
			this.CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
		}

		/// <summary>
		/// Increments the value.
		/// </summary>
		public void Increment() {
			this.DisplayValue = this.GetIncrementValue();
			this.CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
		}

		private TimeSpan? GetDecrementValue() {
			if (this.DisplayValue == null)
				return this.EffectiveValue;

			if (this.SpinBehavior == SpinBehavior.Wrap)
				return new TimeSpan?(Range(QuaneniaSoftware.Windows.Controls.Editors.Primitives.TimeSpanHelper.AddMinutes(this.DisplayValue.Value, -1)));

			TimeSpan displayValue = this.DisplayValue.Value;
			if (displayValue.Minutes == 0) {
				if ((this.SpinBehavior == SpinBehavior.Never))
					return this.DisplayValue;
				return new TimeSpan?(this.SetMinutes(59));
			}

			TimeSpan newEffectiveValue = this.SetMinutes(displayValue.Minutes - 1);
			if (newEffectiveValue != this.DisplayValue)
				return new TimeSpan?(newEffectiveValue);
			if ((this.SpinBehavior != SpinBehavior.Never) && (newEffectiveValue == this.Minimum))
				return new TimeSpan?(this.SetMinutes(59));
			return this.DisplayValue;
		}
		
		private TimeSpan SetMinutes(int minutes) {
			TimeSpan zv = this.EffectiveValue.Value;
            return Range(QuaneniaSoftware.Windows.Controls.Editors.Primitives.TimeSpanHelper.AddMinutes(zv, MathHelper.Range(minutes, 0, 59) - zv.Minutes));
		}

		private TimeSpan? GetIncrementValue() {
			if (this.DisplayValue == null)
				return this.EffectiveValue;

			if (this.SpinBehavior == SpinBehavior.Wrap)
				return new TimeSpan?(Range(QuaneniaSoftware.Windows.Controls.Editors.Primitives.TimeSpanHelper.AddMinutes(this.DisplayValue.Value, 1)));

			TimeSpan displayValue = this.DisplayValue.Value;
			if (displayValue.Minutes == 59) {
				if ((this.SpinBehavior == SpinBehavior.Never))
					return this.DisplayValue;
				return new TimeSpan?(this.SetMinutes(0));
			}

			TimeSpan newEffectiveValue = this.SetMinutes(displayValue.Minutes + 1);
			if (newEffectiveValue != this.DisplayValue)
				return new TimeSpan?(newEffectiveValue);
			if ((this.SpinBehavior != SpinBehavior.Never) && (newEffectiveValue == this.Maximum))
				return new TimeSpan?(this.SetMinutes(0));
			return this.DisplayValue;
		}

        private static void OnMinDigitsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is TimeSpanMinutesPart)
                ((TimeSpanMinutesPart)d).OnMinDigitsChanged();
        }

        private static bool ParseMinutesString(string text, out int value) {
            if (!int.TryParse(text, out value))
                return false;
            if (value < 0)
                return false;
            return value <= 59;
        }
        
        /// <summary>
        /// Gets or sets the minimum number of decimal digits that should be displayed for the minutes.
        /// </summary>
        /// <value>The minimum number of decimal digits that should be displayed for the minutes. The default is 1.</value>
        public int MinDigits {
            get {
                return (int)this.GetValue(TimeSpanMinutesPart.MinDigitsProperty);
            }
            set {
                this.SetValue(TimeSpanMinutesPart.MinDigitsProperty, value);
            }
        }

        /// <summary>
        /// Gets a string value that corresponds to the current value.
        /// </summary>
        /// <param name="value">The current value.</param>
        /// <returns>A string value that corresponds to the current value.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.Int32.ToString(System.String)")]
        protected sealed override string GetString(TimeSpan? value) {
            if (value == null)
                return null;
            return Math.Abs(value.Value.Minutes).ToString(this.minutesDisplayFormatString, System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Gets a value indicating whether the specified text is valid.
        /// </summary>
        /// <param name="text">The text value.</param>
        /// <returns>
        /// <c>true</c> if the text value is valid; otherwise, <c>false</c>.
        /// </returns>
        protected override bool IsValidText(string text) {
            if (string.IsNullOrEmpty(text))
                return true;
            
			int value;
            return ParseMinutesString(text, out value);
        }

        /// <summary>
        /// Updates the display format and the string value right after the minimum number of digits has changed.
        /// </summary>
        private void OnMinDigitsChanged() {
            this.minutesDisplayFormatString = string.Format(System.Globalization.CultureInfo.InvariantCulture, LanguageSupport.Instance.GetMessage("FormatNumberDecimal"), Math.Min(this.MinDigits, 2));
            this.BeginStringValueUpdate();
            try {
                this.StringValue = this.GetString(this.DisplayValue);
            } finally {
                this.EndStringValueUpdate();
            }
        }

		/// <summary>
		/// Attempts to return a value associated with the specified string value.
		/// </summary>
		/// <param name="stringValue">The string value from which the associated value should be returned.</param>
		/// <param name="value">When the method returns, contains the value associated with the string value.</param>
		/// <returns>
		/// <c>true</c> if the string value can be parsed as a valid value; otherwise, <c>false</c>.
		/// </returns>
		protected override bool TryGetEffectiveValue(string stringValue, out TimeSpan? value) {
			if (!string.IsNullOrEmpty(stringValue)) {
				int minutes;
				if (ParseMinutesString(stringValue, out minutes)) {
					value = this.SetMinutes(minutes);
					return true;
				}
				else {
					value = null;
					return false;
				}
			}
			else {
				value = null;
				return this.IsNullAllowed;
			}
		}
	}
}
