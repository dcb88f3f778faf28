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
	/// Represents a double-precision part used to edit an item in a text editor.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	[DesignTimeVisible(false)]
	public class DoublePart : DoublePartBase<double?>, ISpinnable {

		/// <summary>
		/// Initializes static members of the <see cref="DoublePart"/> class.
		/// </summary>
		static DoublePart() {
			DefaultStyleKeyProperty.OverrideMetadata(typeof(DoublePart), new FrameworkPropertyMetadata(typeof(DoublePart)));
		}

		///<summary>
		/// Initializes a new instance of the DoublePart class.
		///</summary>
		public DoublePart()
			: base() {
		}

		/// <summary>
		/// Gets a value indicating whether the value can be decremented.
		/// </summary>
		public bool CanDecrement {
			get {
				if ((SpinBehavior != SpinBehaviors.Saturate) || (DisplayValue == null))
					return true;

				return (EffectivePartMinimum != DisplayValue.Value);
			}
		}

		/// <summary>
		/// Gets a value indicating whether the value can be incremented.
		/// </summary>
		public bool CanIncrement {
			get {
				if ((SpinBehavior != SpinBehaviors.Saturate) || (DisplayValue == null))
					return true;

				return (EffectivePartMaximum != DisplayValue.Value);
			}
		}

		/// <summary>
		/// Decrements the value.
		/// </summary>
		public void Decrement() {
			DisplayValue = (DisplayValue == null ? EffectiveValue : DoubleHelper.GetDecrementedValue(DisplayValue.Value, EffectivePartMinimum, EffectivePartMaximum, StepValue, SpinBehavior));
			CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
		}

		/// <summary>
		/// Returns a value indicating whether negative values are allowed.
		/// </summary>
		protected override bool AllowNegativeValues {
			get { return (base.AllowNegativeValues && (EffectivePartMinimum < 0)); }
		}

		/// <summary>
		/// Gets the effective part maximum.
		/// </summary>
		protected override double EffectivePartMaximum {
			get {
				if (Maximum == null)
					return Double.MaxValue;
				else
					return Maximum.Value;
			}
		}

		/// <summary>
		/// Gets the effective part minimum.
		/// </summary>
		protected override double EffectivePartMinimum {
			get {
				if (Minimum == null)
					return Double.MinValue;
				else

					return Minimum.Value;
			}
		}

		/// <summary>
		/// Returns a string that can be used to represent the specified nullable value.
		/// </summary>
		/// <param name="value">The nullable value from which to generate the string.</param>
		/// <returns>The string representation of the nullable value.</returns>
		protected override string GetString(double? value) {
			if (value == null)
				return null;

			return value.Value.ToString(Format, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Increments the value.
		/// </summary>
		public void Increment() {
			DisplayValue = (DisplayValue == null ? EffectiveValue : DoubleHelper.GetIncrementedValue(DisplayValue.Value, EffectivePartMinimum, EffectivePartMaximum, StepValue, SpinBehavior));
			CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
		}

		#region TryGetEffectiveValue
		/// <summary>
		/// Attempts to get the effective value from the specified string value.
		/// </summary>
		/// <param name="stringValue">The string to evaluate.</param>
		/// <param name="value">The effective value.</param>
		/// <returns>
		/// Returns true if the string was able to convert into an effective value; otherwise, returns false.
		/// </returns>
		protected override bool TryGetEffectiveValue(string stringValue, out double? value) {
			if (string.IsNullOrEmpty(stringValue)) {
				value = null;
				return IsNullAllowed;
			}

			if (TryParse(stringValue, out double foundValue)) {
				value = foundValue;
				return true;
			}

			value = null;
			return false;
		}
		#endregion
	}
}
