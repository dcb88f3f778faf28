namespace QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives
{
	using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using System.Windows.Automation.Peers;
	using System.Windows.Controls;

	/// <summary>
	/// Acts as the base class for a <see cref="VectorXPart"/> or <see cref="VectorYPart"/> object.
	/// </summary>
	/// <threadsafety static="true" instance="false"/>
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public abstract class VectorPartBase : DoublePartBase<Vector?>, ISpinnable
	{

		/// <summary>
		/// Returns whether the part can decrement. 
		/// </summary>
		public bool CanDecrement
		{
			get
			{
				// If infinite spinning is disabled
				if (this.SpinBehavior == SpinBehavior.NoWrap)
				{
					// Get the displayed value
					var displayValue = this.DisplayValue;

					// If a value is set
					if (displayValue.HasValue)
						// Get whether the part value is greater than the minimum
						return this.EffectivePartMinimum != this.GetPartValue(displayValue.GetValueOrDefault());
					else
						return true;
				}

				return true;
			}
		}


		/// <summary>
		/// Returns whether the part can increment. 
		/// </summary>
		public bool CanIncrement
		{
			get
			{
				// If infinite spinning is disabled
				if (this.SpinBehavior == SpinBehavior.NoWrap)
				{
					// Get the displayed value
					var displayValue = this.DisplayValue;

					// If a value is set
					if (displayValue.HasValue)
						// Get whether the part value is less than the maximum
						return this.EffectivePartMaximum != this.GetPartValue(displayValue.GetValueOrDefault());
					else
						return true;
				}

				return true;
			}
		}


		/// <summary>
		/// Decrements the value to the next step.
		/// </summary>
		public void Decrement()
		{
			// Get the displayed value
			var displayValue = this.DisplayValue;

			// If non-null
			if (displayValue.HasValue)
			{
				// Get the current value
				var currentValue = displayValue.GetValueOrDefault();

				// Get the current value
				var value = DoubleHelper.SubtractValue(this.GetPartValue(currentValue), this.EffectivePartMinimum, this.EffectivePartMaximum, this.StepValue, this.SpinBehavior);

				// Update the displayed value
				this.DisplayValue = this.SetPartValue(currentValue, value);
			}
			else
				// Update the displayed value
				this.DisplayValue = this.EffectiveValue;

			// Send a commit
			this.CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
		}


		/// <summary>
		/// Increments the value to the next step.
		/// </summary>
		public void Increment()
		{
			// Get the displayed value
			var displayValue = this.DisplayValue;

			// If non-null
			if (displayValue.HasValue)
			{
				// Get the current value
				var currentValue = displayValue.GetValueOrDefault();

				// Get the current value
				var value = DoubleHelper.AddValue(this.GetPartValue(currentValue), this.EffectivePartMinimum, this.EffectivePartMaximum, this.StepValue, this.SpinBehavior);

				// Update the displayed value
				this.DisplayValue = this.SetPartValue(currentValue, value);
			}
			else
				// Update the displayed value
				this.DisplayValue = this.EffectiveValue;

			// Send a commit
			this.CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
		}


		/// <summary>
		/// Extracts the part-specific value from the <see cref="Vector"/>. 
		/// </summary>
		/// <param name="vector">A <see cref="Vector"/> that contains all values.</param>
		/// <returns>The part-specific value.</returns>
		protected abstract double GetPartValue(Vector vector);


		/// <summary>
		/// Gets whether negative values are allowed.
		/// </summary>
		/// <value><b>true</b> if negative values are allowed and the effective minimum is negative; otherwise, <b>false</b>.</value>
		protected override bool AllowNegativeValues
		{
			get
			{
				if (base.AllowNegativeValues)
					return this.EffectivePartMinimum < 0;
				else
					return false;
			}
		}


		/// <summary>
		/// Gets the value converted to a string.
		/// </summary>
		/// <param name="value">The param to convert.</param>
		/// <returns>A string representing the value.</returns>
		protected override string GetString(Vector? value)
		{
			if (value == null)
				return null;
			else
				return this.ConvertToString(this.GetPartValue(value.GetValueOrDefault()));
		}


		/// <summary>
		/// Sets the part-specific value within the existing <see cref="Vector"/>.
		/// </summary>
		/// <param name="vector">An existing <see cref="Vector"/>.</param>
		/// <param name="value">The new part-specific value.</param>
		/// <returns>A new  <see cref="Vector"/> with the appropriate part updated.</returns>
		protected abstract Vector SetPartValue(Vector vector, double value);


		/// <summary>
		/// Attempts to retrieve an effective value from the specified string value.
		/// </summary>
		/// <param name="stringValue">The string representation of the value to retrieve.</param>
		/// <param name="value">A reference that will receive the deserialized value.</param>
		/// <returns>
		/// <b>true</b> if the value was retrieved successfully; otherwise, <b>false</b>.
		/// </returns>
		protected override bool TryGetEffectiveValue(string stringValue, out Vector? value)
		{
			if (string.IsNullOrEmpty(stringValue))
			{
				value = null;

				return this.IsNullAllowed;
			}

			double doubleValue;
			if (this.TryParse(stringValue, out doubleValue) == false)
			{
				value = null;

				return false;
			}

			var currentValue = this.EffectiveValue;
			if (currentValue == null)
			{
				value = null;

				return false;
			}

			// Set the value and return it
			value = this.SetPartValue(currentValue.GetValueOrDefault(), doubleValue);

			return true;
		}
	}
}
