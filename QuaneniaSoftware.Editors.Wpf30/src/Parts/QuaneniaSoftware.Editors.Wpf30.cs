#define CODE_ANALYSIS
#pragma warning disable 1591

using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Automation.Peers;
using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using QuaneniaSoftware.Windows.Data;

namespace QuaneniaSoftware.Windows.Controls.Editors.Parts
{
	#region TimeSpanPartGroup

	/// <summary>
	/// Represents a group of parts for displaying <see cref="TimeSpan"/> values that are exportable as strings.
	/// </summary>
    [DesignTimeVisible(false)]
	public class TimeSpanPartGroup : RangeTypeSpecificPartGroupBase<TimeSpan?>
	{
		/// <summary>Identifies the EditableParts dependency property.</summary>
		public static readonly DependencyProperty EditablePartsProperty = DependencyProperty.Register(
				"EditableParts",
				typeof(TimeSpanEditableParts),
				typeof(TimeSpanPartGroup),
				new FrameworkPropertyMetadata(TimeSpanEditableParts.All));

		/// <summary>Identifies the ExportFormat dependency property.</summary>
		public static readonly DependencyProperty ExportFormatProperty = DependencyProperty.Register(
				"ExportFormat",
				typeof(string),
				typeof(TimeSpanPartGroup),
				new FrameworkPropertyMetadata(
				(string)null,
				new PropertyChangedCallback(OnExportFormatChanged)
				));

		/// <summary>Identifies the Format dependency property.</summary>
		public static readonly DependencyProperty FormatProperty = DependencyProperty.Register(
				"Format",
				typeof(string),
				typeof(TimeSpanPartGroup),
				new FrameworkPropertyMetadata(
				DateInputMask.Default,
				new PropertyChangedCallback(OnFormatChanged)
				));

		/// <summary>Static constructor for the <see cref="TimeSpanPartGroup"/> class.</summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static TimeSpanPartGroup()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(TimeSpanPartGroup), new FrameworkPropertyMetadata(typeof(TimeSpanPartGroup)));
		}
		
		#region Internal Members
		
		/// <summary>
		/// Gets the export format that is in effect, defaulting to the display format if necessary.
		/// </summary>
		private string ExportFormatResolved
		{
			get
			{
				string result = this.ExportFormat;
				return (!string.IsNullOrEmpty(result) ? result : this.Format);
			}
		}

		/// <summary>
		/// Called when the value of the <see cref="ExportFormatProperty"/> dependency property has changed.
		/// </summary>
		/// <param name="dependencyObject">The object.</param>
		/// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"/> representing event arguments.</param>
		private static void OnExportFormatChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			var instance = dependencyObject as TimeSpanPartGroup;
			if (instance != null)
			{
				var peer = UIElementAutomationPeer.FromElement(instance);
				if (peer != null)
					peer.InvalidatePeer();
			}
		}

		/// <summary>
		/// Called when the value of the <see cref="FormatProperty"/> dependency property has changed.
		/// </summary>
		/// <param name="dependencyObject">The object.</param>
		/// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"/> representing event arguments.</param>
		private static void OnFormatChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			var instance = dependencyObject as TimeSpanPartGroup;
			if (instance != null)
				instance.UpdateDefaultItems();
		}
		
		#endregion

		#region Protected Members

		/// <summary>
		/// Converts the specified string to its associated value.
		/// </summary>
		/// <param name="text">The string to convert back to a value.</param>
		/// <returns>
		/// The value associated with the specified string.
		/// </returns>
		protected internal override TimeSpan? ConvertFromString(string text)
		{
			try
			{
				var stringValueConverter = this.StringValueConverter;
				if ((stringValueConverter != null) && stringValueConverter.CanConvertFromString(text))
					return stringValueConverter.ConvertFromString(text);
				else
				{
					var value = TimeSpanHelper.ParseExact(text, new string[] { this.ExportFormatResolved, QuaneniaSoftware.Windows.Cultures.VisualCulture.TimeSpanFormatLongTimeOfDayHourMinuteSecond, QuaneniaSoftware.Windows.Cultures.VisualCulture.TimeSpanFormatLongTimeOfDayHourMinute, QuaneniaSoftware.Windows.Cultures.VisualCulture.TimeSpanFormatShortTimeOfDayMinuteSecond, QuaneniaSoftware.Windows.Cultures.VisualCulture.TimeSpanFormatShortTimeOfDayHourMinute });
					return TimeSpanHelper.ContainsAllSegments(this.EditableParts, this.EffectiveValue, value);
				}
			}
			catch(Exception ex)
			{
				if (ExceptionHelper.Prevent(ex)) throw;
			}

			return null;
		}

		/// <summary>
		/// Converts the specified value to its associated string.
		/// </summary>
		/// <param name="value">The value to convert to a string.</param>
		/// <returns>
		/// The string associated with the specified value.
		/// </returns>
		protected internal override string ConvertToString(TimeSpan? value)
		{
			try
			{
				var stringValueConverter = this.StringValueConverter;
				if ((stringValueConverter != null) && stringValueConverter.CanConvertToString(value))
					return stringValueConverter.ConvertToString(value);
				else
					return TimeSpanHelper.ToString(value, this.ExportFormatResolved);
			}
			catch (Exception ex)
			{
				if (ExceptionHelper.Prevent(ex)) throw;
			}

			return null;
		}
		
		#endregion

		/// <summary>
		/// Gets or sets the segments of the editor that are editable.
		/// </summary>
		/// <value>One of the <see cref="TimeSpanEditableParts"/> values that specifies the segments of the editor that are editable.  The default is <b>All</b>.</value>
		public TimeSpanEditableParts EditableParts
		{
			get { return (TimeSpanEditableParts)this.GetValue(EditablePartsProperty); }
			set { this.SetValue(EditablePartsProperty, value); }
		}

		/// <summary>
		/// Gets or sets a custom format string to use for exporting values.
		/// </summary>
		/// <value>A custom format string to use for exporting values, or <b>null</b> to use the <see cref="Format"/> property value.</value>
		/// <remarks>
		/// If omitted, this property defaults to the value of the Format property.  Use this property to specify a different export format.
		/// </remarks>
		public string ExportFormat
		{
			get { return (string)this.GetValue(ExportFormatProperty); }
			set { this.SetValue(ExportFormatProperty, value); }
		}

		/// <summary>
		/// Gets or sets the TimeSpan format string to display.
		/// </summary>
		/// <value>The TimeSpan format string to display.  The default is <see cref="DateInputMask.Default"/>.</value>
		public string Format
		{
			get { return (string)this.GetValue(FormatProperty); }
			set { this.SetValue(FormatProperty, value); }
		}
		
		#region Protected Overrides

		/// <summary>
		/// Generates the set of default items for the group.
		/// </summary>
		/// <param name="defaultItems">The <see cref="SlottedItemCollection"/> to add items to.</param>
		protected override void GenerateDefaultItems(SlottedItemCollection defaultItems)
		{
			base.GenerateDefaultItems(defaultItems);

            defaultItems.AddItemRange(TimeSpanHelper.ParseSequence(this, this.Format));
		}

		#endregion
	}

	#endregion

}

namespace QuaneniaSoftware.Windows.Controls.Editors.Parts
{
	#region TimeSpanSecondsPart

	/// <summary>
	/// Represents a <see cref="TimeSpanPartBase"/> that edits the seconds part of a <see cref="TimeSpan"/> value.
	/// </summary>
    [DesignTimeVisible(false)]
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
    public class TimeSpanSecondsPart : TimeSpanPartBase, ISpinnable
	{
        private string format;

		/// <summary>Identifies the MinDigits dependency property.</summary>
		public static readonly DependencyProperty MinDigitsProperty = DependencyProperty.Register(
				"MinDigits",
				typeof(int),
				typeof(TimeSpanSecondsPart),
				new FrameworkPropertyMetadata(
				1,
				new PropertyChangedCallback(OnMinDigitsChanged)
				),
                new ValidateValueCallback(ValidateMinDigits)
				);
		
		/// <summary>Static constructor for the <see cref="TimeSpanSecondsPart"/> class.</summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static TimeSpanSecondsPart()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(TimeSpanSecondsPart), new FrameworkPropertyMetadata(typeof(TimeSpanSecondsPart)));
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="TimeSpanSecondsPart"/> class.
		/// </summary>
		public TimeSpanSecondsPart() : base()
		{
			this.Mask = ("ss");

			this.EnsureFormat();
		}

		#region ISpinnable Members
		
		/// <summary>
		/// Gets a value indicating whether the value can be decremented.
		/// </summary>
		public bool CanDecrement
		{
			get
			{
				if (!this.DisplayValue.HasValue)
					return true;

				var decrementedValue = this.GetDecrementedValue();
				return ((!decrementedValue.HasValue) || (decrementedValue.Value != this.DisplayValue.Value));
			}
		}

		/// <summary>
		/// Gets a value indicating whether the value can be incremented.
		/// </summary>
		public bool CanIncrement
		{
			get
			{
				if (!this.DisplayValue.HasValue)
					return true;

				var incrementedValue = this.GetIncrementedValue();
				return ((!incrementedValue.HasValue) || (incrementedValue.Value != this.DisplayValue.Value));
			}
		}

		/// <summary>
		/// Decrements the value.
		/// </summary>
		public void Decrement()
		{
			this.DisplayValue = this.GetDecrementedValue();
			this.CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
		}

		/// <summary>
		/// Increments the value.
		/// </summary>
		public void Increment()
		{
			this.DisplayValue = this.GetIncrementedValue();
			this.CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
		}

		#endregion

		#region Internal Members

		/// <summary>
		/// Gets the decremented value.
		/// </summary>
		/// <returns>The decremented value.</returns>
		private TimeSpan? GetDecrementedValue()
		{
			if (this.DisplayValue.HasValue)
			{
				if (this.SpinBehavior == SpinBehavior.Wrap)
					return this.Range(TimeSpanHelper.Concat(this.DisplayValue.Value, -1));
				else
				{
					var value = this.DisplayValue.Value;
					if (value.Seconds == 0)
					{
						if (this.SpinBehavior == SpinBehavior.NoWrap)
							return this.DisplayValue;
						else
							return this.GetValue(59);
					}
					else
					{
						var result = this.GetValue(value.Seconds - 1);
						if (result != this.DisplayValue)
							return result;
						if ((this.SpinBehavior != SpinBehavior.NoWrap) && (this.Minimum.HasValue) && (result == this.Minimum.Value))
							return this.GetValue(59);
						else
							return this.DisplayValue;
					}
				}
			}
			else
				return this.EffectiveValue;
		}

		/// <summary>
		/// Gets the incremented value.
		/// </summary>
		/// <returns>The incremented value.</returns>
		private TimeSpan? GetIncrementedValue()
		{
			if (this.DisplayValue.HasValue)
			{
				if (this.SpinBehavior == SpinBehavior.Wrap)
					return this.Range(TimeSpanHelper.Concat(this.DisplayValue.Value, 1));
				else
				{
					if (this.DisplayValue.Value.Seconds == 59)
					{
						if (this.SpinBehavior == SpinBehavior.NoWrap)
							return this.DisplayValue;
						else
							return this.GetValue(0);
					}
					else
					{
						var value = this.GetValue(this.DisplayValue.Value.Seconds + 1);
						if (value != this.DisplayValue)
							return value;
						if ((this.SpinBehavior != SpinBehavior.NoWrap) && (this.Maximum.HasValue) && (value == this.Maximum.Value))
							return this.GetValue(0);
						else
						{
							return this.DisplayValue;
						}
					}
				}
			}
			else
				return this.EffectiveValue;
		}

		/// <summary>
		/// Gets the <see cref="TimeSpan"/> based on the specified value.
		/// </summary>
		/// <param name="value">The value to get a <see cref="TimeSpan"/> for.</param>
		/// <returns>A <see cref="TimeSpan"/>.</returns>
		private TimeSpan GetValue(int value)
		{
			return this.Range(TimeSpanHelper.Concat(EffectiveValue.Value, (MathHelper.Range(value, 0, 59) - EffectiveValue.Value.Seconds)));
		}
        
        /// <summary>
        /// Called when the value of the <see cref="MinDigitsProperty"/> dependency property has changed.
        /// </summary>
        /// <param name="dependencyObject">The object.</param>
        /// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"/> representing event arguments.</param>
        private static void OnMinDigitsChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var instance = dependencyObject as TimeSpanSecondsPart;
            if (instance != null)
                instance.EnsureFormat();
        }
		
		/// <summary>
		/// Returns a flag that indicates if the text is valid.
		/// </summary>
		/// <param name="text">The text to test.</param>
		/// <param name="validValue">The valid value.</param>
		/// <returns>
		/// A flag that indicates if the text is valid.
		/// </returns>
		private static bool IsValidText(string text, out int validValue) => (int.TryParse(text, out validValue) && (validValue >= 0) && (validValue <= 59));

		/// <summary>
		/// Ensures the format has been updated for the current settings.
		/// </summary>
		private void EnsureFormat()
		{
			this.format = string.Format(CultureInfo.InvariantCulture, "D{0}", Math.Min(this.MinDigits, 2));

			this.BeginStringValueUpdate();
			try
			{
				this.StringValue = GetString(this.DisplayValue);
			}
			finally
			{
				this.EndStringValueUpdate();
			}
		}
		
		/// <summary>
		/// Called when the string value is requested.
		/// </summary>
		/// <param name="value">The value to get the string for.</param>
		/// <returns>The generated string value.</returns>
		protected sealed override string GetString(TimeSpan? value)
		{
            if (!value.HasValue)
                return null;

			return Math.Abs(value.Value.Seconds).ToString(this.format, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Returns a flag indicating if the specified text is valid.
		/// </summary>
		/// <param name="text">The text to test.</param>
		/// <returns>
		/// <b>true</b> if the text is valid; otherwise, <b>false</b>.
		/// </returns>
		protected override bool IsValidText(string text)
		{
			if (string.IsNullOrEmpty(text))
				return true;

			return IsValidText(text, out var validValue);
		}
        
        /// <summary>
        /// Gets or sets the minimum number of digits used to display the value.
        /// </summary>
        /// <value>The minimum number of digits (between 1 and 10) used to display the value.  The default is 1.</value>
        public int MinDigits
        {
            get { return (int)this.GetValue(MinDigitsProperty); }
            set { this.SetValue(MinDigitsProperty, value); }
        }

		/// <summary>
		/// Gets a value based on the specified text, if possible.
		/// </summary>
		/// <param name="stringValue">The text to parse.</param>
		/// <param name="value">The parsed value if the method returned <b>true</b>; otherwise, undefined.</param>
		/// <returns><b>true</b> if the text could be successfully converted; otherwise, <b>false</b>.</returns>
		protected override bool TryGetEffectiveValue(string stringValue, out TimeSpan? value)
		{
			value = default(TimeSpan?);
            
			if (string.IsNullOrEmpty(stringValue))
				return this.IsNullAllowed;

			if (IsValidText(stringValue, out var validValue))
			{
				value = this.GetValue(validValue);
				return true;
			}

			return false;
		}

        /// <summary>
        /// Validates that MinDigits is between 1 and 10.
        /// </summary>
        /// <param name="value">The value to test.</param>
        /// <returns>
        /// <b>true</b> if the value is valid; otherwise, <b>false</b>.
        /// </returns>
        private static bool ValidateMinDigits(object value) => ValidationHelper.ValidateInt32IsBetweenInclusive(value, 1, 10);

		#endregion
	}

	#endregion
}
