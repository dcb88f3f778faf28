using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;

namespace QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives {

	/// <summary>
	/// A base numeric part for parts used to edit a <see cref="Point"/>.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public abstract class PointPartBase : DoublePartBase<Point?>, ISpinnable {

		/// <summary>
		/// Gets a value indicating whether the spinner can be decremented.
		/// </summary>
		public bool CanDecrement {
			get {
				var displayValue = this.DisplayValue;
				if ((displayValue != null) && (this.SpinBehavior == SpinBehavior.Stop))
					return (this.EffectivePartMinimum != this.GetPartValue(displayValue.Value));
				return true;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the spinner can be incremented.
		/// </summary>
		public bool CanIncrement {
			get {
				var displayValue = this.DisplayValue;
				if ((displayValue != null) && (this.SpinBehavior == SpinBehavior.Stop))
					return (this.EffectivePartMaximum != this.GetPartValue(displayValue.Value));
				return true;
			}
		}

		/// <summary>
		/// Decrements the value.
		/// </summary>
		public void Decrement() {
			var displayValue = this.DisplayValue;
			if (displayValue != null) {
				var oldValue = displayValue.Value;
				var newValue = DoubleHelper.Decrement(this.GetPartValue(oldValue), this.EffectivePartMinimum, this.EffectivePartMaximum, this.StepValue, this.SpinBehavior);
				this.DisplayValue = this.SetPartValue(oldValue, newValue);
			} else
				this.DisplayValue = this.EffectiveValue;
			this.CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
		}

		/// <summary>
		/// Increments the value.
		/// </summary>
		public void Increment() {
			var displayValue = this.DisplayValue;
			if (displayValue != null) {
				var oldValue = displayValue.Value;
				var newValue = DoubleHelper.Increment(this.GetPartValue(oldValue), this.EffectivePartMinimum, this.EffectivePartMaximum, this.StepValue, this.SpinBehavior);
				this.DisplayValue = this.SetPartValue(oldValue, newValue);
			} else
				this.DisplayValue = this.EffectiveValue;
			this.CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
		}

		/// <summary>
		/// Gets a value that indicates whether this part allows negative values.
		/// </summary>
		/// <returns><see langword="true"/> if the value of the <see cref="Minimum"/> property is less than zero and the <see cref="Part.AllowNegativeValues"/> property value is <see langword="true"/>; otherwise, <see langword="false"/>.</returns>
		protected override bool AllowNegativeValues {
			get {
				if (base.AllowNegativeValues)
					return (this.EffectivePartMinimum < 0d);
				return false;
			}
		}

		/// <summary>
		/// Gets the effective value of a string for the value.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <returns>A string representation of the specified value.</returns>
		protected override string GetString(Point? value) {
			if (value == null)
				return null;
			return this.ConvertToString(this.GetPartValue(value.Value));
		}
		/// <summary>
		/// Gets a value indicating whether the text value can be converted to the underlying value using the current rules.
		/// </summary>
		/// <param name="stringValue">The value to check.</param>
		/// <param name="value">When this method returns <see langword="true"/>, is set to the converted <see cref="TValue"/> value; otherwise  the default value is returned.</param>
		/// <returns><see langword="true"/> if the text value can be converted to the underlying value using the current rules; otherwise <see langword="false"/>.</returns>
		protected override bool TryGetEffectiveValue(string stringValue, out Point? value) {
			value = default(Point?);
			if (!String.IsNullOrEmpty(stringValue)) {
				double effectiveStringValue;
				if (this.TryParse(stringValue, out effectiveStringValue)) {
					var effectiveValue = this.EffectiveValue;
					if (effectiveValue != null) {
						value = this.SetPartValue(effectiveValue.Value, effectiveStringValue);
						return true;
					}
				}
				return false;
			}
			return this.IsNullAllowed;
		}

		/// <summary>
		/// Gets the value of a double value for the <see cref="Point"/> value.
		/// </summary>
		/// <param name="point">The <see cref="Point"/> value to extract the value from.</param>
		/// <returns>The double value that was retrieved.</returns>
		protected abstract double GetPartValue(Point point);

		/// <summary>
		/// Sets the value of a double value for the <see cref="Point"/> value.
		/// </summary>
		/// <param name="point">A copy of the specified <see cref="Point"/> value for further modification.</param>
		/// <param name="value">The value to use.</param>
		/// <returns>A copy of the <see cref="Point"/> instance with the value applied.</returns>
		protected abstract Point SetPartValue(Point point, double value);

	}

}
