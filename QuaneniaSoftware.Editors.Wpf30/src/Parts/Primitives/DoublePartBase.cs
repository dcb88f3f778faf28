namespace QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives {
	using QuaneniaSoftware.Windows.Controls.Editors.Primitives;

	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.Windows;
	using QuaneniaSoftware.Windows.Data;

	/// <summary>
	/// Represents a double-precision part base.
	/// </summary>
	public abstract class DoublePartBase<T> : RangeTypeSpecificPartBase<T> {

		[SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
		public static readonly DependencyProperty AllowInfinityProperty = DependencyProperty.Register("AllowInfinity", typeof(bool), typeof(DoublePartBase<T>), new FrameworkPropertyMetadata(false, AllowInfinityPropertyChanged));

		[SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
		public static readonly DependencyProperty AllowNaNProperty = DependencyProperty.Register("AllowNaN", typeof(bool), typeof(DoublePartBase<T>), new FrameworkPropertyMetadata(false, AllowNaNPropertyChanged));

		[SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
		public static readonly DependencyProperty FormatProperty = DependencyProperty.Register("Format", typeof(string), typeof(DoublePartBase<T>), new FrameworkPropertyMetadata(DoubleHelper.DefaultFormatString, FormatPropertyChanged), value => QuaneniaSoftware.Windows.Controls.Editors.Primitives.DoubleHelper.IsValidFormat(value as string));

		[SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
		public static readonly DependencyProperty StepValueProperty = DependencyProperty.Register("StepValue", typeof(double), typeof(DoublePartBase<T>), new FrameworkPropertyMetadata(Double.NaN), ValidationHelper.ValidateDoubleIsPositiveOrNaN);

		private QuaneniaSoftware.Windows.Controls.Editors.Primitives.DoubleProcessMode processMode;

		/// <summary>
		/// Initializes a new instance of the DoublePartBase class.
		/// </summary>
		protected DoublePartBase() {
			UpdateMaskAndText();
		}

		private static void AllowInfinityPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
			DoublePartBase<T> part = sender as DoublePartBase<T>;
			if (part != null)
				part.UpdateMaskAndText();
		}

		private static void AllowNaNPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
			DoublePartBase<T> part = sender as DoublePartBase<T>;
			if (part != null)
				part.UpdateMaskAndText();
		}

		/// <summary>
		/// Gets or sets a value indicating whether the part allows "Positive Infinity" and "Negative Infinity".
		/// </summary>
		public bool AllowInfinity {
			get { return (bool)GetValue(AllowInfinityProperty); }
			set { SetValue(AllowInfinityProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the part allows "Not a Number" (NaN).
		/// </summary>
		public bool AllowNaN {
			get { return (bool)GetValue(AllowNaNProperty); }
			set { SetValue(AllowNaNProperty, value); }
		}

		/// <summary>
		/// Returns a value indicating whether negative values are allowed.
		/// </summary>
		protected virtual bool AllowNegativeValues {
			get { return true; }
		}

		/// <summary>
		/// Returns a string that can be used to represent the specified number.
		/// </summary>
		/// <param name="value">The number from which to generate the string.</param>
		/// <returns>The string representation of the number.</returns>
		protected string ConvertToString(double value) {
			return value.ToString(Format, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Gets the effective part maximum.
		/// </summary>
		protected abstract double EffectivePartMaximum { get; }

		/// <summary>
		/// Gets the effective part minimum.
		/// </summary>
		protected abstract double EffectivePartMinimum { get; }

		private static void FormatPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
			DoublePartBase<T> part = sender as DoublePartBase<T>;
			if (part != null)
				part.UpdateMaskAndText();
		}

		///<summary>
		/// Gets or sets the format used to display the value.
		///</summary>
		public string Format {
			get { return (string)GetValue(FormatProperty); }
			set { SetValue(FormatProperty, value); }
		}
		
		/// <summary>
		/// Returns a value indicating whether the specified text represents a valid number.
		/// </summary>
		/// <param name="text">The text to evaluate.</param>
		/// <returns>
		/// Returns true if the specified text represents a valid number; otherwise, returns false.
		/// </returns>
		protected override bool IsValidText(string text) {
			double value;
			if (string.IsNullOrEmpty(text))
				return true;

			if (TryParse(text, out value))
				return true;

			if (double.IsInfinity(value))
				return AllowInfinity;

			if (double.IsNaN(value))
				return AllowNaN;

			return (value <= this.EffectivePartMaximum);
		}
		
		/// <summary>
		/// Called when the maximum changes.
		/// </summary>
		/// <param name="oldValue">The old value.</param>
		/// <param name="newValue">The new value.</param>
		protected override void OnMaximumChanged(T oldValue, T newValue) {
			base.OnMaximumChanged(oldValue, newValue);
			this.UpdateMaskAndText();
		}

		/// <summary>
		/// Called when the minimum changes.
		/// </summary>
		/// <param name="oldValue">The old value.</param>
		/// <param name="newValue">The new value.</param>
		protected override void OnMinimumChanged(T oldValue, T newValue) {
			base.OnMinimumChanged(oldValue, newValue);
			this.UpdateMaskAndText();
		}

		/// <summary>
		/// Gets or sets the amount to increment or decrement the part's value when spinning.
		/// </summary>
		public double StepValue {
			get { return (double)GetValue(StepValueProperty); }
			set { SetValue(StepValueProperty, value); }
		}

		/// <summary>
		/// Returns a value indicating whether the specified text represents a valid number.
		/// If true, <paramref name="value"/> contains the converted value.
		/// </summary>
		/// <param name="stringValue">The text to evaluate.</param>
		/// <param name="value">The value used by the part.</param>
		/// <returns>
		/// Returns true if the specified text represents a valid number; otherwise, returns false.
		/// </returns>
		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "string")]
		protected bool TryParse(string stringValue, out double value) {
			bool returnValue = false;

			switch (processMode) {
				case QuaneniaSoftware.Windows.Controls.Editors.Primitives.DoubleProcessMode.Number:
				default:
					returnValue = double.TryParse(stringValue, NumberStyles.Any, CultureInfo.CurrentCulture, out value);
					break;

				case QuaneniaSoftware.Windows.Controls.Editors.Primitives.DoubleProcessMode.Percent:
					stringValue = stringValue.Replace(CultureInfo.CurrentCulture.NumberFormat.PercentSymbol, "");
					if (double.TryParse(stringValue, NumberStyles.Any, CultureInfo.CurrentCulture, out value)) {
						value = value / 100d;
						returnValue = true;
					}
					break;
			}

			if (returnValue) {
				if (double.IsNaN(value))
					return AllowNaN;
				if (double.IsInfinity(value))
					return AllowInfinity;
				return (value <= this.EffectivePartMaximum);
			}
			
			return returnValue;
		}

		/// <summary>
		/// Updates the mask and text for the current culture.
		/// </summary>
		private void UpdateMaskAndText() {
			string mask;

			QuaneniaSoftware.Windows.Controls.Editors.Primitives.DoubleHelper.GetMaskAndProcessMode(Format, AllowNegativeValues, AllowNaN, AllowInfinity, out mask, out processMode);
			this.Mask = mask;
			BeginStringValueUpdate();
			try {
				StringValue = GetString(this.DisplayValue);
			}
			finally {
				EndStringValueUpdate();
			}
		}
	}
}
