namespace QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives
{
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using QuaneniaSoftware.Windows.Controls.Editors.Primitives;

	/// <summary>
	/// Represents a base class for type-specific <see cref="Size">Size</see> <see cref="Part">parts</see> in an editor.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public abstract class SizePartBase : DoublePartBase<Size?>, ISpinnable
	{
		/// <summary>
		/// When implemented in a derived class, extracts the value to edit from a <see cref="Size">Size</see>.
		/// </summary>
		/// <param name="size">The <see cref="Size">Size</see> to extract the value from.</param>
		/// <returns>The extracted value.</returns>
		protected abstract double GetPartValue(Size size);

		/// <summary>
		/// When implemented in a derived class, sets the value to edit in a <see cref="Size">Size</see>.
		/// </summary>
		/// <param name="size">The <see cref="Size">Size</see> to set the value in.</param>
		/// <param name="value">The value to set.</param>
		/// <returns>A new <see cref="Size">Size</see> instance.</returns>
		protected abstract Size SetPartValue(Size size, double value);

		/// <summary>
		/// Gets a value indicating whether the part can be decremented.
		/// </summary>
		/// <value>
		/// <c>true</c> if the part can be decremented; otherwise, <c>false</c>.
		/// </value>
		public bool CanDecrement
		{
			get
			{
				if (this.DisplayValue is Size size)
				{
					if (this.SpinBehavior == DoubleSpinBehavior.Wrap)
						return true;

					var partValue = this.GetPartValue(size);
					return (this.EffectivePartMinimum != partValue);
				}
				return true;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the part can be incremented.
		/// </summary>
		/// <value>
		/// <c>true</c> if the part can be incremented; otherwise, <c>false</c>.
		/// </value>
		public bool CanIncrement
		{
			get
			{
				if (this.DisplayValue is Size size)
				{
					if (this.SpinBehavior == DoubleSpinBehavior.Wrap)
						return true;

					var partValue = this.GetPartValue(size);
					return (this.EffectivePartMaximum != partValue);
				}
				return true;
			}
		}

		/// <summary>
		/// Decrements the value.
		/// </summary>
		public void Decrement()
		{
			if (this.DisplayValue is Size size)
			{
				// Calculate the stepped value
				double partValue = this.GetPartValue((Size)size);
				double steppedValue = DoubleHelper.Decrement(partValue, this.EffectivePartMinimum, this.EffectivePartMaximum, this.StepValue, this.SpinBehavior);

				// Set the new value
				this.DisplayValue = this.SetPartValue((Size)size, steppedValue);
			}
			else
			{
				// If the value isn't set, just set it to the effective value
				this.DisplayValue = this.EffectiveValue;
			}

			this.CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
		}

		/// <summary>
		/// Increments the value.
		/// </summary>
		public void Increment()
		{
			if (this.DisplayValue is Size size)
			{
				// Calculate the stepped value
				double partValue = this.GetPartValue((Size)size);
				double steppedValue = DoubleHelper.Increment(partValue, this.EffectivePartMinimum, this.EffectivePartMaximum, this.StepValue, this.SpinBehavior);

				// Set the new value
				this.DisplayValue = this.SetPartValue((Size)size, steppedValue);
			}
			else
			{
				// If the value isn't set, just set it to the effective value
				this.DisplayValue = this.EffectiveValue;
			}

			this.CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
		}

		/// <summary>
		/// Gets a value indicating whether negative values are allowed.
		/// </summary>
		/// <value>
		/// If <c>true</c>, negative values are allowed; otherwise, <c>false</c>.
		/// </value>
		protected override bool AllowNegativeValues
		{
			get { return false; }
		}

		/// <summary>
		/// Gets the display value from the value.
		/// </summary>
		/// <param name="value">The value to get the display value from.</param>
		/// <returns>The display value.</returns>
		protected override string GetString(Size? value)
		{
			return (value is Size size ? this.ConvertToString(this.GetPartValue(size)) : null);
		}

		/// <summary>
		/// Attempts to extract the <see cref="Size">Size</see> value from the string value.
		/// </summary>
		/// <param name="stringValue">The string value to use as the basis of the new value.</param>
		/// <param name="value">When this method returns, contains the display value that was extracted.</param>
		/// <returns>
		/// <c>true</c> if the display value was successfully extracted; otherwise, <c>false</c>.
		/// </returns>
		protected override bool TryGetEffectiveValue(string stringValue, out Size? value)
		{
			value = null;

			if (string.IsNullOrEmpty(stringValue))
				return this.IsNullAllowed;

			if (this.TryParse(stringValue, out var parsedValue))
			{
				var size = EffectiveValue;
				if (!size.HasValue)
					return false;

				value = this.SetPartValue(size.Value, parsedValue);
				return true;
			}

			return false;
		}
	}
}
