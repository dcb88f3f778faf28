using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using QuaneniaSoftware.Windows.Data;


namespace QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives {
	/// <summary>
	/// Serves as a base class for 32-bit integer-based parts with a range.
	/// </summary>
    public abstract class Int32PartBase<T> : RangeTypeSpecificPartBase<T> {

        [SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
        public static readonly DependencyProperty FormatProperty = DependencyProperty.Register("Format", typeof(string), typeof(Int32PartBase<T>), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(Int32PartBase<T>.OnFormatChanged)), new ValidateValueCallback(Int32PartBase<T>.ValidateFormat));
        [SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
        public static readonly DependencyProperty StepValueProperty =
            DependencyProperty.Register("StepValue", typeof(int), typeof(Int32PartBase<T>), new FrameworkPropertyMetadata(1), ValidationHelper.ValidateInt32IsPositive);
        private Int32ProcessMode processMode; 

		/// <summary>
		/// Initializes a new instance of the Int32PartBase class.
		/// </summary>
		protected Int32PartBase() {
            this.ResolveFormat();
		}

        private static void OnFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            Int32PartBase<T> part = d as Int32PartBase<T>;
            if (part != null)
                part.ResolveFormat();
        }

        private static bool ValidateFormat(object value) {
            return Int32Helper.IsValidFormat(value as string);
        }

        private void ResolveFormat() {
            string mask;
            Int32Helper.ResolveFormat(this.Format, this.AllowNegativeValues, out mask, out this.processMode);
            this.Mask = mask;

            this.BeginStringValueUpdate();
            try {
                this.StringValue = this.GetString(this.DisplayValue);
            } finally {
                this.EndStringValueUpdate();
            }
        }

        /// <summary>
        /// Gets whether negative values are allowed.
        /// </summary>
        /// <remarks>Override this method and return false to disallow negative values.</remarks>
        protected virtual bool AllowNegativeValues {
            get { return true; }
        }

        /// <summary>
        /// Converts the given 32-bit integer value to its string representation.
        /// </summary>
        /// <param name="value">The 32-bit integer value to convert.</param>
        /// <returns>A corresponding string.</returns>
        protected string ConvertToString(int value) {
            switch (this.processMode) {
                case Int32ProcessMode.NormalPercent:
                    double doubbleValue = value / 100.0;
                    return doubbleValue.ToString(this.Format, CultureInfo.CurrentCulture);

                case Int32ProcessMode.HexidecimalSigned:
                case Int32ProcessMode.HexidecimalUnsigned:
                    return value.ToString(this.Format, CultureInfo.CurrentCulture);

                default:
                    return value.ToString(this.Format, CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Gets the effective maximum value for this part.
        /// </summary>
        protected abstract int EffectivePartMaximum { get; }

        /// <summary>
        /// Gets the effective minimum value for this part.
        /// </summary>
        protected abstract int EffectivePartMinimum { get; }

        /// <summary>
        /// Gets or sets the value format.
        /// </summary>
        /// <remarks>The value will be formatted according to the <see cref="Int32Part.Format"/> format string and format string rules.</remarks>
        public string Format {
            get { return (string)GetValue(Int32PartBase<T>.FormatProperty); }
            set { SetValue(Int32PartBase<T>.FormatProperty, value); }
        }

		/// <summary>
		/// Returns whether the specified text is valid for this part.
		/// </summary>
		/// <param name="text">The text to check.</param>
		/// <returns>
		/// <see langword="true"/> if the text is valid; otherwise, <see langword="false"/>.
		/// </returns>
		protected override bool IsValidText(string text) {
			int value;

			// Empty text is valid
			if (string.IsNullOrEmpty(text))
				return (true);

			// Parsable text is valid
			if (TryParse(text, out value))
				return (true);

			// Ensure within range
			return (value <= this.EffectivePartMaximum);
		}

		/// <summary>
		/// Raises the <see cref="TypeSpecificPartBase&lt;T&gt;.MaximumChanged"/> event.
		/// </summary>
		/// <param name="oldValue">The old value.</param>
		/// <param name="newValue">The new value.</param>
        protected override void OnMaximumChanged(T oldValue, T newValue) {
            base.OnMaximumChanged(oldValue, newValue);
            this.ResolveFormat();
        }

        /// <summary>
        /// Raises the <see cref="TypeSpecificPartBase&lt;T&gt;.MinimumChanged"/> event.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        protected override void OnMinimumChanged(T oldValue, T newValue) {
            base.OnMinimumChanged(oldValue, newValue);
            this.ResolveFormat();
        }

		/// <summary>
		/// Gets or sets how much a defaulted click on a decrement or increment button in a spinner changes the value.
		/// </summary>
		public int StepValue {
			get { return (int)GetValue(Int32PartBase<T>.StepValueProperty); }
			set { SetValue(Int32PartBase<T>.StepValueProperty, value); }
		}

		/// <summary>
		/// Parses the stringified value.
		/// </summary>
		/// <param name="stringValue">The stringified value.</param>
		/// <param name="value">The output value.</param>
		/// <returns>
		/// <see langword="true"/> if the value was parsed successfully; otherwise, <see langword="false"/>.
		/// </returns>
		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "string")]
		protected bool TryParse(string stringValue, out int value) {

            switch (this.processMode) {
                case Int32ProcessMode.HexidecimalSigned:
                case Int32ProcessMode.HexidecimalUnsigned:
                    if (!int.TryParse(stringValue, NumberStyles.HexNumber, CultureInfo.CurrentCulture, out value))
                        return false;
                    break;

                default:
                    if (this.processMode == Int32ProcessMode.NormalPercent)
                        stringValue = stringValue.Replace(CultureInfo.CurrentCulture.NumberFormat.PercentSymbol, "");
					double doubleValue;
                    if (!double.TryParse(stringValue, NumberStyles.Any, CultureInfo.CurrentCulture, out doubleValue)) {
                        value = 0;
                        return false;
                    }
					value = (int)MathHelper.Range(Math.Floor(doubleValue), int.MinValue, int.MaxValue);
                    break;
            }

			return (value <= this.EffectivePartMaximum);
		}
	}
}
