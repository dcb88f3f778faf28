namespace QuaneniaSoftware.Windows.Controls.Editors.Parts {
	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;
	using QuaneniaSoftware.Windows.Controls.Editors.Primitives;

	/// <summary>Represents a part with specific behavior for integer values.</summary>
	[DesignTimeVisible(false)]
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public class Int32Part : Int32PartBase<int?>, ISpinnable {

		/// <summary>Initializes static members of the <see cref="Int32Part"/> class.</summary>
		static Int32Part() {
			DefaultStyleKeyProperty.OverrideMetadata(typeof(Int32Part), new FrameworkPropertyMetadata(typeof(Int32Part)));
		}

		/// <summary>Gets a value indicating whether the value of the part can be decremented.</summary>
		public bool CanDecrement {
			get {
				// Process the spin behavior
				if (this.SpinBehavior == SpinBehavior.Freeze) {
					if ((DisplayValue != null) && (this.EffectivePartMinimum == DisplayValue.Value))
						return false;
				}

				return true;
			}
		}

		/// <summary>Gets a value indicating whether the value of the part can be incremented.</summary>
		public bool CanIncrement {
			get {
				// Process the spin behavior
				if (this.SpinBehavior == SpinBehavior.Freeze) {
					if ((DisplayValue != null) && (this.EffectivePartMaximum == DisplayValue.Value))
						return false;
				}

				return true;
			}
		}

		/// <summary>Decrements the value of the <see cref="Int32Part"/>.</summary>
		public void Decrement() {
			// If the current value can't be determined, use the effective value
			if (DisplayValue == null)
				DisplayValue = EffectiveValue;
			else
				// Otherwise, subtract the step value from the current value and then use the spin behavior to resolve any changes
				DisplayValue = Int32Helper.Subtract(DisplayValue.Value, this.EffectivePartMinimum, this.EffectivePartMaximum, this.StepValue, this.SpinBehavior);

			CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
		}

		/// <summary>Increments the value of the <see cref="Int32Part"/>.</summary>
		public void Increment() {
			// If the current value can't be determined, use the effective value
			if (DisplayValue == null)
				DisplayValue = EffectiveValue;
			else
				// Otherwise, add the step value to the current value and then use the spin behavior to resolve any changes
				DisplayValue = Int32Helper.Add(DisplayValue.Value, this.EffectivePartMinimum, this.EffectivePartMaximum, this.StepValue, this.SpinBehavior);

			CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
		}

		/// <summary>Gets a value indicating whether <see cref="Int32Part.Minimum"/> will allow negative integers.</summary>
		protected override bool AllowNegativeValues {
			get { return base.AllowNegativeValues && this.EffectivePartMinimum < 0; }
		}

		/// <summary>Gets the maximum integer value that is permitted in the part (either <see cref="Int32.MaxValue"/> or the <see cref="Int32Part.Maximum"/> value if specified).</summary>
		protected override int EffectivePartMaximum {
			get {
				if (this.Maximum == null)
					return Int32.MaxValue;

				return this.Maximum.Value;
			}
		}

		/// <summary>Gets the minimum integer value that is permitted in the part (either <see cref="Int32.MinValue"/> or the <see cref="Int32Part.Minimum"/> value if specified).</summary>
		protected override int EffectivePartMinimum {
			get {
				if (this.Minimum == null)
					return Int32.MinValue;

				return this.Minimum.Value;
			}
		}

		/// <summary>Returns a string representation of the specified value.</summary>
		/// <param name="value">A value.</param>
		/// <returns>A string representation of the value.</returns>
		protected override string GetString(int? value) {
			if (value == null)
				return null;

			return this.ConvertToString(value.Value);
		}

		/// <summary>Gets the effective value represented by the specified string value.</summary>
		/// <param name="stringValue">The string value to convert.</param>
		/// <param name="value">The effective value represented by <paramref name="stringValue"/>.</param>
		/// <returns>
		///   <see langword="true"/> if the <paramref name="stringValue"/> could be converted to an effective value; otherwise, <see langword="false"/>.
		/// </returns>
		protected override bool TryGetEffectiveValue(string stringValue, out int? value) {
			value = null;

			if (string.IsNullOrEmpty(stringValue))
				return IsNullAllowed;

			if (TryParse(stringValue, out int tempValue))
				value = tempValue;
			else
				return false;

			return true;
		}
	}
}
