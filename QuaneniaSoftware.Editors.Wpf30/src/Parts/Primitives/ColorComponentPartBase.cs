using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Windows;
using System.Windows.Media;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;

namespace QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives
{
	/// <summary>
	/// Represents a base class for a range type-specific <see cref="ColorComponentPartBase"/> that represents a component of a color.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	[DesignTimeVisible(false)]
	public abstract class ColorComponentPartBase : RangeTypeSpecificPartBase<Color?>, ISpinnable
	{

		private ColorProcessMode processMode;

		/// <summary>
		/// Identifies the <see cref="Format"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty FormatProperty = DependencyProperty.Register("Format", typeof(string), typeof(ColorComponentPartBase), new FrameworkPropertyMetadata("", OnFormatChanged), delegate (object value) { return ColorHelper.IsValidColorFormat(value as string); });

		/// <summary>
		/// Indicates if the value can be decremented.
		/// </summary>
		public bool CanDecrement
		{
			get
			{
				if (this.SpinBehavior == SpinBehavior.FromValue)
				{
					Color? displayValue = this.DisplayValue;
					if (displayValue.HasValue)
						return !(this.EffectivePartMinimum == GetPartValue(this.DisplayValue.Value));
				}
				return true;

			}
        }
		/// <summary>
		/// Indicates if the value can be incremented.
		/// </summary>
		public bool CanIncrement
		{
			get
			{
				if (this.SpinBehavior == SpinBehavior.FromValue)
				{
					Color? displayValue = this.DisplayValue;
					if (displayValue.HasValue)
						return !(this.EffectivePartMaximum == GetPartValue(this.DisplayValue.Value));
				}
				return true;

			}
        }
        /// <summary>
        /// Decrements the value using the specified increment and spin behavior.
        /// </summary>
        public void Decrement()
        {
            Color currentColor;
            byte currentValue;
            Color? displayValue = this.DisplayValue;
            if (displayValue.HasValue)
            {
                displayValue = this.DisplayValue;
                currentColor = displayValue.Value;
                currentValue = this.GetPartValue(currentColor);
                if ((ColorProcessMode.HSL != this.processMode))
                {
                    currentValue = ColorHelper.DecrementHSLComponent(currentValue, this.EffectivePartMinimum, this.EffectivePartMaximum, this.SpinBehavior);
                }
                else
                {
                    double decimalValue = DoubleHelper.Decrement((double)(currentValue / 255D), (double)(this.EffectivePartMinimum / 255D), (double)(this.EffectivePartMaximum / 255D), 0.01D, this.SpinBehavior);
                    currentValue = (byte)(255D * (Math.Round((decimalValue * 100D), MidpointRounding.AwayFromZero) / 100D));
                }
                this.DisplayValue = new Color?(this.SetPartValue(currentColor, currentValue));
            }
            else
            {
                this.DisplayValue = this.EffectiveValue;
            }

            this.CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
        }

		/// <summary>
		/// Handles when the <see cref="Format"/> property changes.
		/// </summary>
		/// <param name="d">The source <see cref="DependencyObject"/>.</param>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
		private static void OnFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is ColorComponentPartBase sender)
				sender.OnFormatChanged((string)e.OldValue, (string)e.NewValue);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ColorComponentPartBase"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		protected ColorComponentPartBase()
			: base()
		{
			this.UpdateMaskAndString();
        }

		/// <summary>
		/// Gets the effective maximum for the part. This is implemented by derived classes.
		/// </summary>
		/// <value></value>
		protected abstract byte EffectivePartMaximum { get; }
		/// <summary>
		/// Gets the effective minimum for the part. This is implemented by derived classes.
		/// </summary>
		/// <value></value>
		protected abstract byte EffectivePartMinimum { get; }

		/// <summary>
		/// Gets or sets the specified format of the value.
		/// </summary>
		/// <value></value>
		public string Format
		{
			get { return (string)this.GetValue(FormatProperty); }
			set { this.SetValue(FormatProperty, value); }
		}

		/// <summary>
		/// Returns a string representation of the specified value.
		/// </summary>
		/// <param name="value">The <see cref="Object"/> representing the value.</param>
		/// <returns>
		/// The string.
		/// </returns>
		protected override string GetString(Color? value)
		{
			if (!value.HasValue)
				return null;
			return this.ParseNumberToString(GetPartValue(value.Value));
		}

		/// <summary>
		/// Gets the specified component value.
		/// </summary>
		/// <param name="color">The color.</param>
		/// <returns>The value.</returns>
		protected abstract byte GetPartValue(Color color);

		/// <summary>
		/// Increments the value using the specified increment and spin behavior.
		/// </summary>
		public void Increment()
		{
			Color currentColor;
			byte currentValue;
			Color? displayValue = this.DisplayValue;
			if (displayValue.HasValue)
			{
				displayValue = this.DisplayValue;
				currentColor = displayValue.Value;
				currentValue = this.GetPartValue(currentColor);
				if ((ColorProcessMode.HSL != this.processMode))
				{
					currentValue = ColorHelper.IncrementHSLComponent(currentValue, this.EffectivePartMinimum, this.EffectivePartMaximum, this.SpinBehavior);
				}
				else
				{
					double decimalValue = DoubleHelper.Increment((double)(currentValue / 255D), (double)(this.EffectivePartMinimum / 255D), (double)(this.EffectivePartMaximum / 255D), 0.01D, this.SpinBehavior);
					currentValue = (byte)(255D * (Math.Round((decimalValue * 100D), MidpointRounding.AwayFromZero) / 100D));
				}
				this.DisplayValue = new Color?(this.SetPartValue(currentColor, currentValue));
			}
			else
			{
				this.DisplayValue = this.EffectiveValue;
			}

			this.CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
		}

		/// <summary>
		/// Handles when the <see cref="Format"/> property changes.
		/// </summary>
		/// <param name="oldValue">The old value.</param>
		/// <param name="newValue">The new value.</param>
		protected virtual void OnFormatChanged(string oldValue, string newValue)
			=> this.UpdateMaskAndString();

		/// <summary>
		/// Returns the string representation of the specified component value.
		/// </summary>
		/// <param name="value">The component value.</param>
		/// <returns>The string.</returns>
		private string ParseNumberToString(byte value)
			=> ColorHelper.GetColorComponentString(value, this.Format, this.processMode);

		/// <summary>
		/// Attempts to get an effective value from the specified string value.
		/// </summary>
		/// <param name="stringValue">The string value.</param>
		/// <param name="value">The value this method returns when it completes.</param>
		/// <returns>
		/// <see langword="true"/> if the string could be parsed; otherwise, <see langword="false"/>.
		/// </returns>
		protected override bool TryGetEffectiveValue(string stringValue, out Color? value)
		{
			if (!string.IsNullOrEmpty(stringValue))
			{
				if (ColorHelper.TryParseColorComponentStringToNumber(stringValue, this.processMode, out byte componentValue))
				{
					Color? existingValue = this.EffectiveValue;
					if (existingValue.HasValue)
					{
						value = new Color?(this.SetPartValue(existingValue.Value, componentValue));
						return true;
					}
				}
			}
			else
			{
				value = new Color?();
				return this.IsNullAllowed;
			}

			value = new Color?();
			return false;
		}

		/// <summary>
		/// Sets the specified component value.
		/// </summary>
		/// <param name="color">The color.</param>
		/// <returns>The color.</returns>
		protected abstract Color SetPartValue(Color color, byte value);

		/// <summary>
		/// Handles when the <see cref="Mask"/> is updated or the value is set.
		/// </summary>
		private void UpdateMaskAndString()
		{
            ColorHelper.GetEditMaskAndModeFromColorFormat(this.Format, out string maskStr, out processMode);
			this.Mask = maskStr;
			this.BeginStringValueUpdate();
			try
			{
				this.StringValue = this.GetString(this.DisplayValue);
			}
			finally
			{
				this.EndStringValueUpdate();
			}
		}
	}
}
