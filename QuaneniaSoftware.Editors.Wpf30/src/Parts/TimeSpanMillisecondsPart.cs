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
	/// Represents the milliseconds (0 to 999) portion of a <see cref="System.TimeSpan"/>.
	/// </summary>
	[DesignTimeVisible(false)]
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public class TimeSpanMillisecondsPart : TimeSpanPartBase, ISpinnable {
		
		private string millisecondsDisplayFormatString;
        /// <summary>Identifies the MinDigits dependency property.</summary>
        public static readonly DependencyProperty MinDigitsProperty;

		/// <summary>
		/// Initializes the <see cref="TimeSpanMillisecondsPart"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static TimeSpanMillisecondsPart() {
			MinDigitsProperty = DependencyProperty.Register("MinDigits", typeof(int), typeof(TimeSpanMillisecondsPart), new FrameworkPropertyMetadata(1, new PropertyChangedCallback(OnMinDigitsPropertyChanged)), new ValidateValueCallback(ValidateMinDigitsProperty));
			DefaultStyleKeyProperty.OverrideMetadata(typeof(TimeSpanMillisecondsPart), new FrameworkPropertyMetadata(typeof(TimeSpanMillisecondsPart)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TimeSpanMillisecondsPart"/> class.
		/// </summary>
		public TimeSpanMillisecondsPart() : base() {
			this.Mask = LanguageSupport.Instance.GetMessage("TimeSpanMillisecondsPartMask");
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
				return new TimeSpan?(Range(QuaneniaSoftware.Windows.Controls.Editors.Primitives.TimeSpanHelper.AddMilliseconds(this.DisplayValue.Value, -1)));

			TimeSpan displayValue = this.DisplayValue.Value;
			if (displayValue.Milliseconds == 0) {
				if ((this.SpinBehavior == SpinBehavior.Never))
					return this.DisplayValue;
				return new TimeSpan?(this.SetMilliseconds(999));
			}

			TimeSpan newEffectiveValue = this.SetMilliseconds(displayValue.Milliseconds - 1);
			if (newEffectiveValue != this.DisplayValue)
				return new TimeSpan?(newEffectiveValue);
			if ((this.SpinBehavior != SpinBehavior.Never) && (newEffectiveValue == this.Minimum))
				return new TimeSpan?(this.SetMilliseconds(999));
			return this.DisplayValue;
		}
		
		private TimeSpan SetMilliseconds(int milliseconds) {
			TimeSpan zv = this.EffectiveValue.Value;
            return Range(QuaneniaSoftware.Windows.Controls.Editors.Primitives.TimeSpanHelper.AddMilliseconds(zv, MathHelper.Range(milliseconds, 0, 999) - zv.Milliseconds));
		}

		private TimeSpan? GetIncrementValue() {
			if (this.DisplayValue == null)
				return this.EffectiveValue;

			if (this.SpinBehavior == SpinBehavior.Wrap)
				return new TimeSpan?(Range(QuaneniaSoftware.Windows.Controls.Editors.Primitives.TimeSpanHelper.AddMilliseconds(this.DisplayValue.Value, 1)));

			TimeSpan displayValue = this.DisplayValue.Value;
			if (displayValue.Milliseconds == 999) {
				if ((this.SpinBehavior == SpinBehavior.Never))
					return this.DisplayValue;
				return new TimeSpan?(this.SetMilliseconds(0));
			}

			TimeSpan newEffectiveValue = this.SetMilliseconds(displayValue.Milliseconds + 1);
			if (newEffectiveValue != this.DisplayValue)
				return new TimeSpan?(newEffectiveValue);
			if ((this.SpinBehavior != SpinBehavior.Never) && (newEffectiveValue == this.Maximum))
				return new TimeSpan?(this.SetMilliseconds(0));
			return this.DisplayValue;
		}

        private static void OnMinDigitsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is TimeSpanMillisecondsPart)
                ((TimeSpanMillisecondsPart)d).OnMinDigitsChanged();
        }

        private static bool ValidateMinDigitsProperty(object value) {
            return ValidationHelper.ValidateInt32IsBetweenInclusive(value, 1, 10);
        }

        private static bool ParseMillisecondsString(string text, out int value) {
            if (!int.TryParse(text, out value))
                return false;
            if (value < 0)
                return false;
            return value <= 999;
        }
        
        /// <summary>
        /// Gets or sets the minimum number of decimal digits that should be displayed for the milliseconds.
        /// </summary>
        /// <value>The minimum number of decimal digits that should be displayed for the milliseconds. The default is 1.</value>
        public int MinDigits {
            get {
                return (int)this.GetValue(TimeSpanMillisecondsPart.MinDigitsProperty);
            }
            set {
                this.SetValue(TimeSpanMillisecondsPart.MinDigitsProperty, value);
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
            return Math.Abs(value.Value.Milliseconds).ToString(this.millisecondsDisplayFormatString, System.Globalization.CultureInfo.CurrentCulture);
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
            return ParseMillisecondsString(text, out value);
        }

        /// <summary>
        /// Updates the display format and the string value right after the minimum number of digits has changed.
        /// </summary>
        private void OnMinDigitsChanged() {
            this.millisecondsDisplayFormatString = string.Format(System.Globalization.CultureInfo.InvariantCulture, LanguageSupport.Instance.GetMessage("FormatNumberDecimal"), Math.Min(this.MinDigits, 3));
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
				int milliseconds;
				if (ParseMillisecondsString(stringValue, out milliseconds)) {
					value = this.SetMilliseconds(milliseconds);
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
