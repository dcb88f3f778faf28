using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Globalization;
using QuaneniaSoftware.Windows;
using QuaneniaSoftware.Windows.Controls;
using QuaneniaSoftware.Windows.Controls.Editors;
using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using QuaneniaSoftware.Windows.Controls.Primitives;
using QuaneniaSoftware.Windows.Data;


namespace QuaneniaSoftware.Windows.Controls.Editors.Parts {
	/// <summary>
	/// Represents the hours portion of a <see cref="TimeSpan" /> value within a <see cref="TimeSpanPicker" />.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	[DesignTimeVisible(false)]
	public class TimeSpanHoursPart : TimeSpanPartBase, ISpinnable {
		
		// Internal member variables
		string hoursFormat;


		// Dependency properties

		/// <summary>
		/// Identifies the <see cref="MinDigits" /> dependency property.
		/// </summary>
		public static readonly DependencyProperty MinDigitsProperty;


		// Initialize the class
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static TimeSpanHoursPart() {
			// Register the dependency properties
			MinDigitsProperty = TimeSpanSecondsPart.MinDigitsProperty.AddOwner(typeof(TimeSpanHoursPart), new FrameworkPropertyMetadata(1, MinDigitsPropertyValueChanged));

			// Set the default style
			DefaultStyleKeyProperty.OverrideMetadata(typeof(TimeSpanHoursPart), new FrameworkPropertyMetadata(typeof(TimeSpanHoursPart)));
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="TimeSpanHoursPart" /> class.
		/// </summary>
		public TimeSpanHoursPart() {
			// Setup the mask
			int maskLength = 5;
			this.Mask = "0".PadLeft(maskLength, UnicodeCharacters.NumberSign);

			// Update format
			UpdateFormat();
		}


		#region CanDecrement

		/// <summary>
		/// Gets whether the <see cref="ISpinnable.Decrement" /> method can currently be called.
		/// </summary>
		/// <value>
		/// <c>true</c> if the <see cref="ISpinnable.Decrement" /> method can currently be called; otherwise, <c>false</c>.
		/// </value>
		public bool CanDecrement {
			get {
				if (!this.DisplayValue.HasValue)
					return true;

				TimeSpan? decrementValue = this.GetDecrementValue();
				if (!decrementValue.HasValue)
					return true;

				return (decrementValue.Value != this.DisplayValue.Value);
			}
		}

		#endregion

		#region CanIncrement

		/// <summary>
		/// Gets whether the <see cref="ISpinnable.Increment" /> method can currently be called.
		/// </summary>
		/// <value>
		/// <c>true</c> if the <see cref="ISpinnable.Increment" /> method can currently be called; otherwise, <c>false</c>.
		/// </value>
		public bool CanIncrement {
			get {
				if (!this.DisplayValue.HasValue)
					return true;

				TimeSpan? incrementValue = this.GetIncrementValue();
				if (!incrementValue.HasValue)
					return true;

				return (incrementValue.Value != this.DisplayValue.Value);
			}
		}

		#endregion


		#region Decrement

		/// <summary>
		/// Decreases the value by one step interval.
		/// </summary>
		public void Decrement() {
			// Update the display value
			this.DisplayValue = this.GetDecrementValue();

			// Commit changes to the value
			this.CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
		}

		#endregion

		#region Increment

		/// <summary>
		/// Increases the value by one step interval.
		/// </summary>
		public void Increment() {
			// Update the display value
			this.DisplayValue = this.GetIncrementValue();

			// Commit changes to the value
			this.CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
		}

		#endregion


		#region GetDecrementValue

		/// <summary>
		/// Returns the <see cref="TimeSpan" /> value that is the decrement of the current value.
		/// </summary>
		/// <returns>
		/// The <see cref="TimeSpan" /> value that is the decrement of the current value, or <c>null</c>.
		/// </returns>
		private TimeSpan? GetDecrementValue() {
			if (!this.DisplayValue.HasValue)
				return this.EffectiveValue;

			// Wrap the whole value
			if (this.SpinBehavior == SpinBehavior.Wrap)
				return new TimeSpan?(this.Range(TimeSpanHelper.AddHours(this.DisplayValue.Value, -1d)));

			if (this.DisplayValue.Value.Hours != 0) {
				TimeSpan value = this.CreateValue(this.DisplayValue.Value.Hours - 1);
				TimeSpan? displayValue = this.DisplayValue;
				if ((!displayValue.HasValue) || (value != displayValue.Value))
					return new TimeSpan?(value);

				if (this.SpinBehavior == SpinBehavior.None)
					return this.DisplayValue;

				// Wrap around only when the minimum has been reached
				TimeSpan? minimum = this.Minimum;
				if ((!minimum.HasValue) || (value != minimum.Value))
					return this.DisplayValue;
			}
			else if (this.SpinBehavior == SpinBehavior.None)
				return this.DisplayValue;

			return new TimeSpan?(this.CreateValue(23));
		}

		#endregion

		#region CreateValue

		/// <summary>
		/// Returns the current <see cref="TimeSpan" /> with its hours set to the specified value.
		/// </summary>
		/// <param name="hours">The hours value.</param>
		/// <returns>
		/// The current <see cref="TimeSpan" /> with its hours set to the specified value, restricted by range bounds.
		/// </returns>
		private TimeSpan CreateValue(int hours) {
			// Calculate the new value
			TimeSpan time1 = this.EffectiveValue.Value;
			return this.Range(TimeSpanHelper.AddHours(time1, MathHelper.Range(hours, 0, 0x17) - time1.Hours));
		}

		#endregion

		#region GetIncrementValue

		/// <summary>
		/// Returns the <see cref="TimeSpan" /> value that is the increment of the current value.
		/// </summary>
		/// <returns>
		/// The <see cref="TimeSpan" /> value that is the increment of the current value, or <c>null</c>.
		/// </returns>
		private TimeSpan? GetIncrementValue() {
			if (!this.DisplayValue.HasValue)
				return this.EffectiveValue;

			// Wrap the whole value
			if (this.SpinBehavior == SpinBehavior.Wrap)
				return new TimeSpan?(this.Range(TimeSpanHelper.AddHours(this.DisplayValue.Value, 1d)));

			if (this.DisplayValue.Value.Hours != 23) {
				TimeSpan value = this.CreateValue(this.DisplayValue.Value.Hours + 1);
				TimeSpan? displayValue = this.DisplayValue;
				if ((!displayValue.HasValue) || (value != displayValue.Value))
					return new TimeSpan?(value);

				if (this.SpinBehavior == SpinBehavior.None)
					return this.DisplayValue;

				// Wrap around only when the maximum has been reached
				TimeSpan? maximum = this.Maximum;
				if ((!maximum.HasValue) || (value != maximum.Value))
					return this.DisplayValue;
			}
			else if (this.SpinBehavior == SpinBehavior.None)
				return this.DisplayValue;

			return new TimeSpan?(this.CreateValue(0));
		}

		#endregion


		#region MinDigitsPropertyValueChanged

		/// <summary>
		/// Called when the value of the <strong>MinDigits</strong> dependency property has changed.
		/// </summary>
		/// <param name="d">The dependency object whose property value has changed.</param>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
		private static void MinDigitsPropertyValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			// Update properties
			if ((d as TimeSpanHoursPart) != null) ((TimeSpanHoursPart)d).UpdateFormat();
		}

		#endregion

		#region TryParse

		/// <summary>
		/// Tries to convert the specified string value into a number of hours and returns a value indicating whether
		/// the conversion is valid.
		/// </summary>
		/// <param name="value">The string value to parse.</param>
		/// <param name="hours">When this method returns, contains the number of hours in the string that was
		/// parsed.</param>
		/// <returns>
		/// <c>true</c> if <paramref name="value" /> is successfully converted; otherwise, <c>false</c>.
		/// </returns>
		private static bool TryParse(string value, out int hours) {
			// Parse and ensure it is valid
			if (Int32.TryParse(value, out hours)) {
				if (hours < 0)
					return false;
				return (hours <= 0x17);
			}

			// Invalid
			return false;
		}

		#endregion

		#region UpdateFormat

		/// <summary>
		/// Updates the format.
		/// </summary>
		private void UpdateFormat() {
			// Update the format based on the minimum digits
			this.hoursFormat = string.Format(CultureInfo.InvariantCulture, "D{0}", Math.Min(this.MinDigits, 2));

			// Update the string value
			this.BeginStringValueUpdate();
			try { this.StringValue = this.GetString(this.DisplayValue); }
			finally {
				this.EndStringValueUpdate();
			}
		}

		#endregion


		#region GetString

		/// <summary>
		/// Returns the string value for this instance.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>The string value for this instance.</returns>
		protected sealed override string GetString(System.Nullable<System.TimeSpan> value) {
			if (!value.HasValue) return null;

			return Math.Abs(value.Value.Hours).ToString(this.hoursFormat, CultureInfo.CurrentCulture);
		}

		#endregion

		#region IsValidText

		/// <summary>
		/// Determines whether the specified date and time segment part text is valid.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <returns>
		/// <c>true</c> if the specified date and time segment part text is valid; otherwise, <c>false</c>.
		/// </returns>
		protected override bool IsValidText(string text) {
			// Empty is valid
			if (string.IsNullOrEmpty(text)) return true;

			int temp = default(int);

			// Determine whether the value is valid
			return TryParse(text, out temp);
		}

		#endregion

		#region TryGetEffectiveValue

		/// <summary>
		/// Tries to get the effective <see cref="TimeSpan" /> from the specified string.
		/// </summary>
		/// <param name="stringValue">The string date value.</param>
		/// <param name="value">The value.</param>
		/// <returns>
		/// <c>true</c> if the specified <see cref="TimeSpan" /> was successfully obtained; otherwise, <c>false</c>.
		/// </returns>
		protected override bool TryGetEffectiveValue(string stringValue, out TimeSpan? value) {
			value = null;

			// Empty is only valid if null is allowed
			if (string.IsNullOrEmpty(stringValue))
				return this.IsNullAllowed;

			int hours;
			if (TimeSpanHoursPart.TryParse(stringValue, out hours)) {
				value = new TimeSpan?(this.CreateValue(hours));
				return true;
			}

			return false;
		}

		#endregion



		
		#region MinDigits

		/// <summary>
		/// Gets or sets the minimum digits in the <strong>TimeSpan</strong> hour value.
		/// </summary>
		/// <value>The minimum digits.</value>
		/// <remarks>
		/// The default value is 1.
		/// </remarks>
		public int MinDigits {
			get { return (int)this.GetValue(TimeSpanHoursPart.MinDigitsProperty); }
			set { this.SetValue(TimeSpanHoursPart.MinDigitsProperty, value); }
		}

		#endregion
	}
}
