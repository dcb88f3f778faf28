/*
 * A WPF editor control for nullable DateTime values, built on a range-typed edit box base. The
 * static constructor registers or adopts its style, format and drop-down properties and changes
 * inherited defaults so the drop-down button is visible and spinning wraps. Changes to Format,
 * DropDownContent or DropDownContentTemplateSelector each re-coerce the read-only
 * DefaultDropDownContentType, which is derived from Format only while no custom drop-down content
 * or selector is set. Text goes through an optional StringValueConverter first and otherwise
 * through DateTimeHelper using ExportFormat, or Format when ExportFormat is empty.
 * GenerateDefaultItems adds a DateTimePartGroup bound to the control's InitialValue and Value.
 */
namespace QuaneniaSoftware.Windows.Controls.Editors
{

	[System.Windows.StyleTypedProperty(Property = "MonthCalendarStyle", StyleTargetType = typeof(MonthCalendar))]
	[System.Windows.StyleTypedProperty(Property = "AnalogClockStyle", StyleTargetType = typeof(AnalogClock))]
	public class DateTimeEditBox : QuaneniaSoftware.Windows.Controls.Editors.Primitives.RangeTypeSpecificEditBoxBase<System.Nullable<System.DateTime>>
	{
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static DateTimeEditBox()
		{
			 // The coerce callback returns the incoming value unchanged when d is not a
			 // DateTimeEditBox, or when a template selector or explicit drop-down content is set,
			 // since the caller then supplies the drop-down. Otherwise it ignores the incoming
			 // value and asks DateTimeHelper for the type that matches the current Format.
			 DefaultDropDownContentTypePropertyKey = System.Windows.DependencyProperty.RegisterReadOnly("DefaultDropDownContentType", typeof(DateTimeEditBoxDefaultDropDownContentType), typeof(DateTimeEditBox), new System.Windows.FrameworkPropertyMetadata(DateTimeEditBoxDefaultDropDownContentType.DateTimeEditor, null, delegate (System.Windows.DependencyObject d, object o) { DateTimeEditBox editBox = d as DateTimeEditBox; if (editBox != null) { if (editBox.DropDownContentTemplateSelector != null) return o; if (editBox.DropDownContent != null) return o; return QuaneniaSoftware.Windows.Controls.Editors.Primitives.DateTimeHelper.GetDefaultDropDownContentType(editBox.Format); } return o; })); 
			AnalogClockStyleProperty = System.Windows.DependencyProperty.Register("AnalogClockStyle", typeof(System.Windows.Style), typeof(DateTimeEditBox), new System.Windows.FrameworkPropertyMetadata(null));
			// This must run after the key is registered, because the public read-only handle is
			// taken from that key.
			DefaultDropDownContentTypeProperty = DefaultDropDownContentTypePropertyKey.DependencyProperty;
			// AddOwner shares the same property identity with DateTimePartGroup, so the
			// editable-parts setting means the same thing on both the control and its part group.
			EditablePartsProperty = QuaneniaSoftware.Windows.Controls.Editors.Parts.DateTimePartGroup.EditablePartsProperty.AddOwner(typeof(DateTimeEditBox));
			// When ExportFormat changes, the automation peer is invalidated so automation clients
			// re-read the control. There is nothing to refresh if no peer exists yet.
			ExportFormatProperty = QuaneniaSoftware.Windows.Controls.Editors.Parts.DateTimePartGroup.ExportFormatProperty.AddOwner(typeof(DateTimeEditBox), new System.Windows.FrameworkPropertyMetadata(null, new System.Windows.PropertyChangedCallback(
				delegate(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
				{ DateTimeEditBox obj = d as DateTimeEditBox; if (obj != null) { System.Windows.Automation.Peers.AutomationPeer peer = System.Windows.Automation.Peers.UIElementAutomationPeer.FromElement(obj); if (peer != null) peer.InvalidatePeer(); } }
			)));
			// Format defaults to the general date/time pattern "G". Each change re-coerces
			// DefaultDropDownContentType, because the default drop-down is chosen from Format.
			FormatProperty = QuaneniaSoftware.Windows.Controls.Editors.Parts.DateTimePartGroup.FormatProperty.AddOwner(typeof(DateTimeEditBox), new System.Windows.FrameworkPropertyMetadata("G", new System.Windows.PropertyChangedCallback(
				delegate(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
				{ DateTimeEditBox obj = d as DateTimeEditBox; if (obj != null) obj.CoerceValue(DefaultDropDownContentTypeProperty); }
			)));
			MonthCalendarStyleProperty = System.Windows.DependencyProperty.Register("MonthCalendarStyle", typeof(System.Windows.Style), typeof(DateTimeEditBox), new System.Windows.FrameworkPropertyMetadata(null));
			System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DateTimeEditBox), new System.Windows.FrameworkPropertyMetadata(typeof(DateTimeEditBox)));
			// Passing the base property's own changed and coerce callbacks keeps the base
			// behaviour and changes only the default to Visible.
			PartEditBox.DropDownButtonVisibilityProperty.OverrideMetadata(typeof(DateTimeEditBox), new System.Windows.FrameworkPropertyMetadata(System.Windows.Visibility.Visible, PartEditBox.DropDownButtonVisibilityProperty.DefaultMetadata.PropertyChangedCallback, PartEditBox.DropDownButtonVisibilityProperty.DefaultMetadata.CoerceValueCallback));
			// Setting or clearing drop-down content switches the default drop-down on or off, and
			// it also changes whether any drop-down content exists, so both properties are
			// re-coerced.
			PartEditBox.DropDownContentProperty.OverrideMetadata(typeof(DateTimeEditBox), new System.Windows.FrameworkPropertyMetadata(null, new System.Windows.PropertyChangedCallback(
				delegate(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
				{ DateTimeEditBox obj = d as DateTimeEditBox; if (obj != null) { obj.CoerceValue(DefaultDropDownContentTypeProperty); obj.CoerceValue(PartEditBox.HasDropDownContentProperty); } }
			)));
			PartEditBox.DropDownContentTemplateSelectorProperty.OverrideMetadata(typeof(DateTimeEditBox), new System.Windows.FrameworkPropertyMetadata(null, new System.Windows.PropertyChangedCallback(
				delegate(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
				{ DateTimeEditBox obj = d as DateTimeEditBox; if (obj != null) { obj.CoerceValue(DefaultDropDownContentTypeProperty); obj.CoerceValue(PartEditBox.HasDropDownContentProperty); } }
			)));
			// Spinning defaults to Wrap for this control, and the base callbacks are kept as they
			// are.
			PartEditBox.SpinBehaviorProperty.OverrideMetadata(typeof(DateTimeEditBox), new System.Windows.FrameworkPropertyMetadata(QuaneniaSoftware.Windows.Controls.Editors.SpinBehavior.Wrap, PartEditBox.SpinBehaviorProperty.DefaultMetadata.PropertyChangedCallback, PartEditBox.SpinBehaviorProperty.DefaultMetadata.CoerceValueCallback));
		}

		public DateTimeEditBox() 
		{ 
			// The metadata default is DateTimeEditor, so coercing once here makes a new instance
			// report the type for the default "G" format before any property change has happened.
			CoerceValue(DefaultDropDownContentTypeProperty); 
		}

		public System.Windows.Style AnalogClockStyle
		{
			get { return (System.Windows.Style)GetValue(AnalogClockStyleProperty); }
			set { SetValue(AnalogClockStyleProperty, value); }
		}

		/// <summary>
		/// A converter is used only when it accepts the text. Otherwise the text is parsed with the
		/// resolved format, and UpdateDateTime combines the parsed result with the current
		/// EffectiveValue according to EditableParts. Any non-critical exception, whether from the
		/// converter or from parsing, is swallowed.
		/// </summary>
		protected internal override System.Nullable<System.DateTime> ConvertFromString(string text)
		{
			try
			{
				var converter = StringValueConverter;
				if ((converter != null) && (converter.CanConvertFromString(text)))
					return converter.ConvertFromString(text);
				System.Nullable<System.DateTime> result = QuaneniaSoftware.Windows.Controls.Editors.Primitives.DateTimeHelper.Parse(text, ExportFormatResolved);
				return QuaneniaSoftware.Windows.Controls.Editors.Primitives.DateTimeHelper.UpdateDateTime(EditableParts, this.EffectiveValue, result);
			}
			catch (System.Exception exception)
			{
				if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.ExceptionHelper.IsCriticalException(exception))
					throw;
			}
			// This is reached only after a swallowed exception, so unparsable text gives an empty
			// value rather than an error.
			return new System.Nullable<System.DateTime>();
		}


		/// <summary>
		/// Conversion mirrors ConvertFromString. The converter is used when it accepts the value,
		/// and otherwise DateTimeHelper formats the value with the resolved format.
		/// </summary>
		protected internal override string ConvertToString(System.Nullable<System.DateTime> value)
		{
			try
			{
				var converter = StringValueConverter;
				if ((converter != null) && (converter.CanConvertToString(value)))
					return converter.ConvertToString(value);
				return QuaneniaSoftware.Windows.Controls.Editors.Primitives.DateTimeHelper.FormatValue(value, ExportFormatResolved);
			}
			catch (System.Exception exception)
			{
				if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.ExceptionHelper.IsCriticalException(exception))
					throw;
			}
			// A null string signals a failed, non-critical conversion.
			return null;
		}


		public DateTimeEditBoxDefaultDropDownContentType DefaultDropDownContentType
		{
			get { return (DateTimeEditBoxDefaultDropDownContentType)GetValue(DefaultDropDownContentTypeProperty); }
			private set { SetValue(DefaultDropDownContentTypePropertyKey, value); }
		}

		public QuaneniaSoftware.Windows.Controls.Editors.DateTimeEditableParts EditableParts
		{
			get { return (QuaneniaSoftware.Windows.Controls.Editors.DateTimeEditableParts)GetValue(EditablePartsProperty); }
			set { SetValue(EditablePartsProperty, value); }
		}

		public string ExportFormat
		{
			get { return (string)GetValue(ExportFormatProperty); }
			set { SetValue(ExportFormatProperty, value); }
		}

		/// <summary>
		/// For example, an ExportFormat of null or "" falls back to Format, which is "G" by
		/// default, while an ExportFormat of "yyyy-MM-dd" is used as it is.
		/// </summary>
		private string ExportFormatResolved
		{
			get
			{
				string text = this.ExportFormat;
				return string.IsNullOrEmpty(text) ? this.Format : text;
			}
		}

		public string Format
		{
			get { return (string)GetValue(FormatProperty); }
			set { SetValue(FormatProperty, value); }
		}

		/// <summary>
		/// The base items are generated first and the part group is appended after them. Its
		/// bindings use PropertyChanged triggers, so values move between the control and the parts
		/// on every change, not only when focus is lost.
		/// </summary>
		protected override void GenerateDefaultItems(QuaneniaSoftware.Windows.Controls.Editors.Primitives.SlottedItemCollection defaultItems)
		{
			base.GenerateDefaultItems(defaultItems);

			// Part group
			var partGroup = new QuaneniaSoftware.Windows.Controls.Editors.Parts.DateTimePartGroup();
			QuaneniaSoftware.Windows.Controls.Editors.Primitives.SyncBinding.CreateBinding(
				this,
				InitialValueProperty,
				partGroup,
				QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives.TypeSpecificPartGroupBase<System.Nullable<System.DateTime>>.InitialValueProperty,
				System.Windows.Data.UpdateSourceTrigger.PropertyChanged
			);
			QuaneniaSoftware.Windows.Controls.Editors.Primitives.SyncBinding.CreateBinding(
				this,
				ValueProperty,
				partGroup,
				QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives.TypeSpecificPartGroupBase<System.Nullable<System.DateTime>>.ValueProperty,
				System.Windows.Data.UpdateSourceTrigger.PropertyChanged
			);
			defaultItems.Add(partGroup);

		}


		public System.Windows.Style MonthCalendarStyle
		{
			get { return (System.Windows.Style)GetValue(MonthCalendarStyleProperty); }
			set { SetValue(MonthCalendarStyleProperty, value); }
		}

		public static readonly System.Windows.DependencyProperty AnalogClockStyleProperty;
		public static readonly System.Windows.DependencyProperty DefaultDropDownContentTypeProperty;
		public static readonly System.Windows.DependencyProperty EditablePartsProperty;
		public static readonly System.Windows.DependencyProperty ExportFormatProperty;
		public static readonly System.Windows.DependencyProperty FormatProperty;
		public static readonly System.Windows.DependencyProperty MonthCalendarStyleProperty;
  		/// <summary>
  		/// Only this class holds the key, so DefaultDropDownContentType can change only through the
  		/// private setter or through coercion.
  		/// </summary>
  		private static readonly System.Windows.DependencyPropertyKey DefaultDropDownContentTypePropertyKey;
	}

}
