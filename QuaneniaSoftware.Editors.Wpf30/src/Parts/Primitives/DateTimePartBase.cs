using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;

namespace QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives{
	/// <summary>
	/// Represents a masked editor part that stores its value in a specific data type.
	/// </summary>
	[DesignTimeVisible(false)]
	public abstract partial class DateTimePartBase : RangeTypeSpecificPartBase<DateTime?> {

		// Fields
		/// <summary>
		/// Identifies the <see cref="Format"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty FormatProperty = DependencyProperty.Register(
			"Format",
			typeof(string),
			typeof(DateTimePartBase),
			new FrameworkPropertyMetadata(
				null,
				new PropertyChangedCallback(DateTimePartBase.OnFormatPropertyChanged),
				new CoerceValueCallback(DateTimePartBase.OnCoerceFormatPropertyChanged)
			)
		);

		/// <summary>
		/// Called when the <see cref="FormatProperty"/> value is being coerced.
		/// </summary>
		/// <param name="d">The object being coerced.</param>
		/// <param name="value">The value being coerced.</param>
		/// <returns>The coerced value.</returns>
		private static object OnCoerceFormatPropertyChanged(DependencyObject d, object value) {
			DateTimePartBase part = d as DateTimePartBase;
			if (part != null)
				return part.CoerceFormat(value as string);
			return value;
		}

		/// <summary>
		/// Called when the <see cref="FormatProperty"/> value has changed.
		/// </summary>
		/// <param name="d">The object whose <see cref="FormatProperty"/> value changed.</param>
		/// <param name="e">The event arguments.</param>
		private static void OnFormatPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			DateTimePartBase part = d as DateTimePartBase;
			if (part != null)
				part.OnFormatChanged((string)e.OldValue, (string)e.NewValue);
		}

		/// <summary>
		/// Returns a coerced format string.
		/// </summary>
		/// <param name="value">The string value.</param>
		/// <returns>The coerced value.</returns>
		protected virtual string CoerceFormat(string value) {
			return value;
		}

		/// <summary>
		/// Gets or sets the format to display the value and edit the string.
		/// </summary>
		/// <value>The format to display the value and edit the string..</value>
		public string Format {
			get { return (string)this.GetValue(DateTimePartBase.FormatProperty); }
			set { this.SetValue(DateTimePartBase.FormatProperty, value); }
		}
		
		/// <summary>
		/// Gets the string that is to be assigned to the <see cref="MaskedEditorPartBase.StringValue"/> property.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>The string.</returns>
		protected override string GetString(DateTime? value) {
			if (value == null) return null;
			return value.Value.ToString(this.Format, CultureInfo.CurrentCulture);
		}
		
		/// <summary>
		/// Called when the <see cref="Format"/> property value has changed.
		/// </summary>
		/// <param name="oldValue">The old value of the <see cref="Format"/> property.</param>
		/// <param name="newValue">The new value of the <see cref="Format"/> property.</param>
		/// <remarks>This method is invoked after the <see cref="Format"/> property has already changed.</remarks>
		protected virtual void OnFormatChanged(string oldValue, string newValue) { }

		/// <summary>
		/// Returns a ranged value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>The ranged value.</returns>
		protected DateTime Range(DateTime value) {
			if ((this.Minimum != null) && (value < this.Minimum.Value)) return this.Minimum.Value;
			if ((this.Maximum != null) && (value > this.Maximum.Value)) return this.Maximum.Value;
			return value;
		}
		
	}
}
