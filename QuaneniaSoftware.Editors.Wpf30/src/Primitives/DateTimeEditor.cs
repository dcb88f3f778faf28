namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {
	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Markup;

	/// <summary>Represents a control that allows both date and time values to be interactively edited.</summary>
	[DesignTimeVisible(false)]
	public partial class DateTimeEditor : UserControl {

		private bool isCoercingValue;
		private static readonly DependencyPropertyKey isSecondHandVisiblePropertyKey = DependencyProperty.RegisterReadOnly("IsSecondHandVisible", typeof(bool), typeof(DateTimeEditor), new FrameworkPropertyMetadata(false));

		/// <summary>Identifies the <see cref="AnalogClockStyle"/> property.</summary>
		public static readonly DependencyProperty AnalogClockStyleProperty = DateTimeEditBox.AnalogClockStyleProperty.AddOwner(typeof(DateTimeEditor));
		/// <summary>Identifies the <see cref="DateValue"/> property.</summary>
		public static readonly DependencyProperty DateValueProperty =
			DependencyProperty.Register("DateValue", typeof(DateTime?), typeof(DateTimeEditor), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(DateValuePropertyChangedCallback)));
		/// <summary>Identifies the <see cref="EditableParts"/> property.</summary>
		public static readonly DependencyProperty EditablePartsProperty = DateTimeEditBox.EditablePartsProperty.AddOwner(typeof(DateTimeEditor));
		/// <summary>Identifies the <see cref="IsCloseButtonVisible"/> property.</summary>
		public static readonly DependencyProperty IsCloseButtonVisibleProperty = DependencyProperty.Register("IsCloseButtonVisible", typeof(bool), typeof(DateTimeEditor), new FrameworkPropertyMetadata(false));
		/// <summary>Identifies the <see cref="IsSecondHandVisible"/> property.</summary>
		[SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "SecondHand")]
		public static readonly DependencyProperty IsSecondHandVisibleProperty = isSecondHandVisiblePropertyKey.DependencyProperty;
		/// <summary>Identifies the <see cref="Maximum"/> property.</summary>
		public static readonly DependencyProperty MaximumProperty = RangeTypeSpecificEditBoxBase<DateTime?>.MaximumProperty.AddOwner(typeof(DateTimeEditor));
		/// <summary>Identifies the <see cref="Minimum"/> property.</summary>
		public static readonly DependencyProperty MinimumProperty = RangeTypeSpecificEditBoxBase<DateTime?>.MinimumProperty.AddOwner(typeof(DateTimeEditor));
		/// <summary>Identifies the <see cref="MonthCalendarStyle"/> property.</summary>
		public static readonly DependencyProperty MonthCalendarStyleProperty = DateTimeEditBox.MonthCalendarStyleProperty.AddOwner(typeof(DateTimeEditor));
		/// <summary>Identifies the <see cref="TimeFormat"/> property.</summary>
		public static readonly DependencyProperty TimeFormatProperty =
			DependencyProperty.Register("TimeFormat", typeof(string), typeof(DateTimeEditor), new FrameworkPropertyMetadata("h:mm tt", new PropertyChangedCallback(TimeFormatPropertyChangedCallback), new CoerceValueCallback(TimeFormatCoerceValueCallback)));
		/// <summary>Identifies the <see cref="Value"/> property.</summary>
		public static readonly DependencyProperty ValueProperty =
			TypeSpecificEditBoxBase<DateTime?>.ValueProperty.AddOwner(typeof(DateTimeEditor), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ValuePropertyChangedCallback));

		/// <summary>
		/// Initializes a new instance of the <see cref="DateTimeEditor"/> class.
		/// </summary>
		public DateTimeEditor() {
			// Initialize
			this.InitializeComponent();
			this.CoerceValue(TimeFormatProperty);
		}

		/// <summary>
		/// Coerces the <see cref="TimeFormat"/> value.
		/// </summary>
		/// <param name="d">The <see cref="DependencyObject"/> the property exists on.</param>
		/// <param name="value">The value to coerce.</param>
		/// <returns>The coerced value.</returns>
		private static object TimeFormatCoerceValueCallback(DependencyObject d, object value) {
			DateTimeEditor editor = d as DateTimeEditor;
			if (editor != null) return DateTimeHelper.CoerceTimeFormat(value as string);
			return value;
		}

		/// <summary>
		/// Called when the value of the <see cref="DateValueProperty"/> changes.
		/// </summary>
		/// <param name="d">The <see cref="DependencyObject"/> the property exists on.</param>
		/// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"/> that contains the event data.</param>
		private static void DateValuePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			DateTimeEditor editor = d as DateTimeEditor;
			if (editor == null) return;
			
			if (editor.isCoercingValue) return;
			editor.isCoercingValue = true;
			try {
				if (editor.DateValue == null) editor.Value = null;
				else if (editor.Value != null) {
					DateTime time = editor.Value.Value;
					DateTime value = editor.DateValue.Value;
					editor.Value = new DateTime(value.Year, value.Month, value.Day, time.Hour, time.Minute, time.Second, time.Kind);
				}
				else {
					DateTime value = editor.DateValue.Value;
					editor.Value = new DateTime(value.Year, value.Month, value.Day, 0, 0, 0, value.Kind);
				}
			}
			finally {
				editor.isCoercingValue = false;
			}
		}

		/// <summary>
		/// Called when the value of the <see cref="TimeFormatProperty"/> changes.
		/// </summary>
		/// <param name="d">The <see cref="DependencyObject"/> the property exists on.</param>
		/// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"/> that contains the event data.</param>
		private static void TimeFormatPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			DateTimeEditor editor = d as DateTimeEditor;
			if (editor == null) return;
			
			string value = editor.TimeFormat;
			editor.IsSecondHandVisible = ((value != null) && (value.IndexOf("s", StringComparison.OrdinalIgnoreCase) != -1));
		}

		/// <summary>
		/// Called when the value of the <see cref="ValueProperty"/> changes.
		/// </summary>
		/// <param name="d">The <see cref="DependencyObject"/> the property exists on.</param>
		/// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"/> that contains the event data.</param>
		private static void ValuePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			DateTimeEditor editor = d as DateTimeEditor;
			if (editor == null) return;
			
			if (editor.isCoercingValue) return;
			editor.isCoercingValue = true;
			try {
				editor.DateValue = editor.Value;
			}
			finally {
				editor.isCoercingValue = false;
			}
		}
		
		/// <summary>
		/// Gets or sets the style of the analog clock.
		/// </summary>
		/// <value>The <see cref="Style"/> that is applied to the analog clock. The default is a <see langword="null"/> reference (<b>Nothing</b> in Visual Basic).</value>
		/// <remarks>It must be based on <see cref="QuaneniaSoftware.Windows.Controls.DateSelectors.AnalogClock"/>.</remarks>
		public Style AnalogClockStyle {
			get { return (Style)this.GetValue(AnalogClockStyleProperty); }
			set { this.SetValue(AnalogClockStyleProperty, value); }
		}
		
		/// <summary>
		/// Gets or sets the date portion of the editor.
		/// </summary>
		/// <value>The date portion of the editor. The default is <see langword="null"/>.</value>
		/// <remarks>Setting the date portion of the editor does not impact the time portion.</remarks>
		public DateTime? DateValue {
			get { return (DateTime?)this.GetValue(DateValueProperty); }
			set { this.SetValue(DateValueProperty, value); }
		}
		
		/// <summary>
		/// Gets or sets the editable parts of a <see cref="DateTimeEditBox"/>.
		/// </summary>
		/// <value>A bitwise combination of the <see cref="DateTimeEditableParts"/> enumeration values that specifies which parts of a <see cref="DateTimeEditBox"/> are editable.</value>
		public DateTimeEditableParts EditableParts {
			get { return (DateTimeEditableParts)this.GetValue(EditablePartsProperty); }
			set { this.SetValue(EditablePartsProperty, value); }
		}

		/// <summary>
		/// Gets or sets whether the calendar control displays a &quot;Close&quot; button.
		/// </summary>
		/// <value><see langword="true"/> if the control displays a &quot;Close&quot; button; otherwise <see langword="false"/>.</value>
		public bool IsCloseButtonVisible {
			get { return (bool)this.GetValue(IsCloseButtonVisibleProperty); }
			set { this.SetValue(IsCloseButtonVisibleProperty, value); }
		}

		/// <summary>
		/// Gets whether the editing surface of the editor displays a second hand.
		/// </summary>
		/// <value><see langword="true"/> if the editing surface displays a second hand; otherwise <see langword="false"/>.</value>
		[SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "SecondHand")]
		public bool IsSecondHandVisible {
			get { return (bool)this.GetValue(IsSecondHandVisibleProperty); }
			private set { this.SetValue(isSecondHandVisiblePropertyKey, value); }
		}
		
		/// <summary>
		/// Gets or sets the maximum value that the editor can accept.
		/// </summary>
		/// <value>The value indicating the maximum value allowed by the editor. The default is <see langword="null"/>, which indicates no maximum range restriction.</value>
		/// <remarks>
		/// Set this property for inline validation so the value of the editor will be reset to this value when it tries to go out of range.
		/// </remarks>
		public DateTime? Maximum {
			get { return (DateTime?)this.GetValue(MaximumProperty); }
			set { this.SetValue(MaximumProperty, value); }
		}

		/// <summary>
		/// Gets or sets the minimum value that the editor can accept.
		/// </summary>
		/// <value>The value indicating the minimum value allowed by the editor. The default is <see langword="null"/>, which indicates no minimum range restriction.</value>
		/// <remarks>
		/// Set this property for inline validation so the value of the editor will be reset to this value when it tries to go out of range.
		/// </remarks>
		public DateTime? Minimum {
			get { return (DateTime?)this.GetValue(MinimumProperty); }
			set { this.SetValue(MinimumProperty, value); }
		}
		
		/// <summary>
		/// Gets or sets the style of the month calendar.
		/// </summary>
		/// <value>The <see cref="Style"/> that is applied to the month calendar. The default is a <see langword="null"/> reference (<b>Nothing</b> in Visual Basic).</value>
		/// <remarks>It must be based on <see cref="QuaneniaSoftware.Windows.Controls.DateSelectors.MonthCalendar"/>.</remarks>
		public Style MonthCalendarStyle {
			get { return (Style)this.GetValue(MonthCalendarStyleProperty); }
			set { this.SetValue(MonthCalendarStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the time format string.
		/// </summary>
		/// <value>The time format string that specifies the format. The default value is &quot;h:mm tt&quot;.</value>
		public string TimeFormat {
			get { return (string)this.GetValue(TimeFormatProperty); }
			set { this.SetValue(TimeFormatProperty, value); }
		}

		/// <summary>
		/// Gets or sets the date and/or time value.
		/// </summary>
		/// <value>The <see cref="DateTime"/> that represents the date and/or time value. The default is <see langword="null"/>.</value>
		[SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods")]
		public DateTime? Value {
			get { return (DateTime?)this.GetValue(ValueProperty); }
			set { this.SetValue(ValueProperty, value); }
		}
	}
}
