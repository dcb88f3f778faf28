using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using QuaneniaSoftware.Windows.Data;
using System;
using System.Windows;
using System.Diagnostics.CodeAnalysis;

namespace QuaneniaSoftware.Windows.Controls.Editors.Parts {
	
	/// <summary>
	/// Represents a composite part to edit the second unit of a <see cref="DateTime"/> value.
	/// </summary>
	[System.ComponentModel.DesignTimeVisible(false)]
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public class DateTimeSecondPart : DateTimePartBase, ISpinnable {

		static DateTimeSecondPart() {
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DateTimeSecondPart), new FrameworkPropertyMetadata(typeof(DateTimeSecondPart)));
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="DateTimeSecondPart"/> class.
		/// </summary>
		public DateTimeSecondPart() : base() {
			base.Mask = "ss";
		}

		/// <summary>
		/// Gets whether the <see cref="Decrement"/> method can be called.
		/// </summary>
		/// <value>
		/// <c>true</c> if the <see cref="Decrement"/> method can be called; otherwise, <c>false</c>.
		/// </value>
		public bool CanDecrement {
			get {
				if (!this.DisplayValue.HasValue) return true;
				DateTime? previousValue = this.GetPreviousValue();
				if (!previousValue.HasValue) return true;
				return previousValue.Value != this.DisplayValue.Value;
			}
		}
		
		/// <summary>
		/// Gets whether the <see cref="Increment"/> method can be called.
		/// </summary>
		/// <value>
		/// <c>true</c> if the <see cref="Increment"/> method can be called; otherwise, <c>false</c>.
		/// </value>
		public bool CanIncrement {
			get {
				if (!this.DisplayValue.HasValue) return true;
				DateTime? nextValue = this.GetNextValue();
				if (!nextValue.HasValue) return true;
				return nextValue.Value != this.DisplayValue.Value;
			}
		}

		/// <summary>
		/// Decrements the value.
		/// </summary>
		public void Decrement() {
			this.DisplayValue = this.GetPreviousValue();
			this.CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
		}
		
		/// <summary>
		/// Increments the value.
		/// </summary>
		public void Increment() {
			this.DisplayValue = this.GetNextValue();
			this.CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
		}

		/// <summary>
		/// Gets the previous value based on the current display value.
		/// </summary>
		private DateTime? GetPreviousValue() {
			DateTime? displayValue = this.DisplayValue;
			if (!displayValue.HasValue) return this.EffectiveValue;
			
			if (DateTime.MinValue == displayValue.Value) return DateTime.MinValue;

			if (this.SpinBehavior == SpinBehavior.Wrap) return this.Range(displayValue.Value.AddSeconds(-1));

			if (displayValue.Value.Second != 0) {
				DateTime previousValue = this.SetSecond(displayValue.Value.Second - 1);
				if (previousValue != this.DisplayValue) return previousValue;

				if (this.SpinBehavior != SpinBehavior.None && previousValue == this.Minimum) return this.SetSecond(59);
				return this.DisplayValue;
			}
			
			if (this.SpinBehavior != SpinBehavior.None) return this.SetSecond(59);
		
			return this.DisplayValue;
		}
		
		/// <summary>
		/// Sets the second value to the specified value, which is kept between 0 and 59, and keeps the result within the range.
		/// </summary>
		/// <param name="value">The second value to set.</param>
		/// <returns>A new <see cref="DateTime"/> value after the updated value.</returns>
		private DateTime SetSecond(int value) {
			DateTime effectiveValue = this.EffectiveValue.Value;
			return this.Range(effectiveValue.AddSeconds(MathHelper.Range(value, 0, 59) - effectiveValue.Second));
		}
		
		/// <summary>
		/// Gets the next value based on the current display value.
		/// </summary>
		private DateTime? GetNextValue() {
			const int maximum = 59;

			DateTime? displayValue = this.DisplayValue;
			if (!displayValue.HasValue) return this.EffectiveValue;
			
			if (DateTime.MaxValue == displayValue.Value) return DateTime.MaxValue;

			if (this.SpinBehavior == SpinBehavior.Wrap) return this.Range(displayValue.Value.AddSeconds(1));

			if (displayValue.Value.Second != maximum) {
				DateTime nextValue = this.SetSecond(displayValue.Value.Second + 1);
				if (nextValue != this.DisplayValue) return nextValue;

				if (this.SpinBehavior != SpinBehavior.None && nextValue == this.Maximum) return this.SetSecond(0);
				return this.DisplayValue;
			}
			
			if (this.SpinBehavior != SpinBehavior.None) return this.SetSecond(0);
		
			return this.DisplayValue;
		}
		
		/// <summary>
		/// Returns whether the specified value is valid.
		/// </summary>
		/// <param name="text">The text value to test.</param>
		/// <param name="value">When the method returns, contains the actual value of the text.</param>
		/// <returns><c>true</c> if the value is the second value; otherwise, <c>false</c>.</returns>
		private static bool IsValidSecondValue(string text, out int value) {
			if (!Int32.TryParse(text, out value)) return false;
			if (value < 0) return false;
			return value <= 59;
		}

		/// <summary>
		/// Ensures that the specified format is suitable for the part type.
		/// </summary>
		/// <param name="value">The format value.</param>
		/// <returns>The coerced value.</returns>
		protected override string CoerceFormat(string value) {
			const string defaultValue = "ss";
			
			if (value != null) {
				if (value.StartsWith("ss", StringComparison.Ordinal)) return "ss";
			}

			return defaultValue;
		}

		/// <summary>
		/// Returns whether the specified text is valid for the part.
		/// </summary>
		/// <param name="text">The text value to test. Can be <c>null</c> or empty.</param>
		/// <returns><c>true</c> if the value is valid; otherwise, <c>false</c>.</returns>
		protected override bool IsValidText(string text) {
			if (String.IsNullOrEmpty(text)) return true;
			int value;
			return IsValidSecondValue(text, out value);
		}

		/// <summary>
		/// Gets the effective value that the specified string value represents.
		/// Returns whether the method succeeded.
		/// </summary>
		/// <param name="stringValue">The string value that represents the effective value.</param>
		/// <param name="value">When the method returns, contains a string that represents the effective value.</param>
		/// <returns>
		/// <c>true</c> if the method succeeded; otherwise, <c>false</c>.
		/// </returns>
		/// <remarks>
		/// This method can be overridden to implement custom behavior.
		/// </remarks>
		protected override bool TryGetEffectiveValue(string stringValue, out DateTime? value) {
			int secondValue;
			value = null;
			
			if (String.IsNullOrEmpty(stringValue)) return this.IsNullAllowed;
			if (!IsValidSecondValue(stringValue, out secondValue)) return false;

			value = this.SetSecond(secondValue);
			return true;
		}

	}
}
