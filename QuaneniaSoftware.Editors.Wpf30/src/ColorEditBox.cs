using QuaneniaSoftware.Windows.Controls.Editors.Parts;
using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Windows.Media;

namespace QuaneniaSoftware.Windows.Controls.Editors {
	/// <summary>
	/// Represents a color text editor.
	/// </summary>
	[StyleTypedProperty(Property = "ColorEditorStyle", StyleTargetType = typeof(ColorEditor))]
	public class ColorEditBox : RangeTypeSpecificEditBoxBase<Nullable<Color>> {

		/// <summary>
		/// Identifies the <see cref="ColorEditorStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ColorEditorStyleProperty;

		/// <summary>
		/// Identifies the <see cref="ColorPreviewInactiveVisibility"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ColorPreviewInactiveVisibilityProperty;

		/// <summary>
		/// Identifies the <see cref="ColorPreviewMargin"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ColorPreviewMarginProperty;

		/// <summary>
		/// Identifies the <see cref="ColorPreviewPlacementOrder"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ColorPreviewPlacementOrderProperty;

		/// <summary>
		/// Identifies the <see cref="ColorPreviewPlacementSlot"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ColorPreviewPlacementSlotProperty;

		/// <summary>
		/// Identifies the <see cref="ColorPreviewTemplate"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ColorPreviewTemplateProperty;

		/// <summary>
		/// Identifies the <see cref="ColorPreviewVisibility"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ColorPreviewVisibilityProperty;

		/// <summary>
		/// Identifies the <see cref="EditableParts"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty EditablePartsProperty;

		/// <summary>
		/// Identifies the <see cref="ExportFormat"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ExportFormatProperty;

		/// <summary>
		/// Identifies the <see cref="Format"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty FormatProperty;

		/// <summary>
		/// Identifies the <see cref="IsAlphaComponentVisible"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsAlphaComponentVisibleProperty;

		/// <summary>
		/// Initializes the <see cref="ColorEditBox"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static ColorEditBox() {
			#region Register dependency properties

			ColorEditorStyleProperty = DependencyProperty.Register("ColorEditorStyle",
				typeof(Style), typeof(ColorEditBox),
				new FrameworkPropertyMetadata(null));
			ColorPreviewInactiveVisibilityProperty = DependencyProperty.Register("ColorPreviewInactiveVisibility",
				typeof(Visibility), typeof(ColorEditBox),
				new FrameworkPropertyMetadata(Visibility.Visible, OnColorPreviewInactiveVisibilityPropertyChanged));
			ColorPreviewMarginProperty = DependencyProperty.Register("ColorPreviewMargin",
				typeof(Thickness), typeof(ColorEditBox),
				new FrameworkPropertyMetadata(new Thickness(2, 0, 0, 0)));
			ColorPreviewPlacementOrderProperty = DependencyProperty.Register("ColorPreviewPlacementOrder",
				typeof(int), typeof(ColorEditBox),
				new FrameworkPropertyMetadata(1));
			ColorPreviewPlacementSlotProperty = DependencyProperty.Register("ColorPreviewPlacementSlot",
				typeof(ItemPlacementSlot), typeof(ColorEditBox),
				new FrameworkPropertyMetadata(ItemPlacementSlot.Left));
			ColorPreviewTemplateProperty = DependencyProperty.Register("ColorPreviewTemplate",
				typeof(DataTemplate), typeof(ColorEditBox),
				new FrameworkPropertyMetadata(null));
			ColorPreviewVisibilityProperty = DependencyProperty.Register("ColorPreviewVisibility",
				typeof(Visibility), typeof(ColorEditBox),
				new FrameworkPropertyMetadata(Visibility.Visible, null, OnColorPreviewVisibilityPropertyValidated));
			EditablePartsProperty = ColorPartGroup.EditablePartsProperty.AddOwner(typeof(ColorEditBox));
			ExportFormatProperty = ColorPartGroup.ExportFormatProperty.AddOwner(typeof(ColorEditBox),
				new FrameworkPropertyMetadata(null, OnFormattingPropertyChanged));
			FormatProperty = ColorPartGroup.FormatProperty.AddOwner(typeof(ColorEditBox));
			IsAlphaComponentVisibleProperty = ColorPartGroup.IsAlphaComponentVisibleProperty.AddOwner(typeof(ColorEditBox));

			#endregion

			#region Override property metadata

			DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorEditBox),
				new FrameworkPropertyMetadata(typeof(ColorEditBox))
			);
			PartEditBox.DropDownButtonVisibilityProperty.OverrideMetadata(typeof(ColorEditBox),
				new FrameworkPropertyMetadata(Visibility.Visible, PartEditBox.DropDownButtonVisibilityProperty.DefaultMetadata.PropertyChangedCallback, PartEditBox.DropDownButtonVisibilityProperty.DefaultMetadata.CoerceValueCallback)
			);

			#endregion
		}

		/// <summary>
		/// Coerces the value of the <see cref="ColorPreviewVisibility"/> property.
		/// </summary>
		/// <param name="d">The object on which to coerce the value.</param>
		/// <param name="value">The value to coerce.</param>
		/// <returns>The coerced value.</returns>
		private static object OnColorPreviewVisibilityPropertyValidated(DependencyObject d, object value) {
			ColorEditBox colorEditBox = d as ColorEditBox;
			if (colorEditBox != null) {
				Visibility visibility = (Visibility)value;
				if (visibility == Visibility.Visible && !colorEditBox.IsKeyboardFocusWithin && !colorEditBox.IsMouseOver) {
					visibility = colorEditBox.ColorPreviewInactiveVisibility;
				}
				return visibility;
			}
			return value;
		}

		private string ExportFormatResolved {
			get {
				string format = this.ExportFormat;
				if (String.IsNullOrEmpty(format)) {
					return this.Format;
				}
				return format;
			}
		}

		/// <summary>
		/// Called when the <see cref="ColorPreviewInactiveVisibility"/> property has changed.
		/// </summary>
		/// <param name="d">The object that received the change.</param>
		/// <param name="e">The event arguments.</param>
		private static void OnColorPreviewInactiveVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			ColorEditBox colorEditBox = d as ColorEditBox;
			if (colorEditBox != null)
				colorEditBox.UpdateDefaultItemsVisibility();
		}

		/// <summary>
		/// Called when the <see cref="ExportFormat"/> property value changes.
		/// </summary>
		/// <param name="d">The object that received the change.</param>
		/// <param name="e">The event arguments.</param>
		private static void OnFormattingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			ColorEditBox colorEditBox = d as ColorEditBox;
			if (colorEditBox != null) {
				System.Windows.Automation.Peers.AutomationPeer peer = System.Windows.Automation.Peers.UIElementAutomationPeer.FromElement(colorEditBox);
				if (peer != null)
					peer.InvalidatePeer();
			}
		}

		#region Properties

		/// <summary>
		/// Gets or sets the style to apply to the editor portion of the control.  This is a dependency property.
		/// </summary>
		public Style ColorEditorStyle {
			get { return (Style)this.GetValue(ColorEditorStyleProperty); }
			set { this.SetValue(ColorEditorStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the visibility of the color preview portion of the control when the control is not focused or under the mouse.  This is a dependency property.
		/// </summary>
		public Visibility ColorPreviewInactiveVisibility {
			get { return (Visibility)this.GetValue(ColorPreviewInactiveVisibilityProperty); }
			set { this.SetValue(ColorPreviewInactiveVisibilityProperty, value); }
		}

		/// <summary>
		/// Gets or sets the margin to apply to the preview element.  This is a dependency property.
		/// </summary>
		public Thickness ColorPreviewMargin {
			get { return (Thickness)this.GetValue(ColorPreviewMarginProperty); }
			set { this.SetValue(ColorPreviewMarginProperty, value); }
		}

		/// <summary>
		/// Gets or sets the order in which the color preview element will be placed, relative to other items that have the same overall placement slot.  This is a dependency property.
		/// </summary>
		public int ColorPreviewPlacementOrder {
			get { return (int)this.GetValue(ColorPreviewPlacementOrderProperty); }
			set { this.SetValue(ColorPreviewPlacementOrderProperty, value); }
		}

		/// <summary>
		/// Gets or sets the placement slot in which the color preview element will be placed.  This is a dependency property.
		/// </summary>
		public ItemPlacementSlot ColorPreviewPlacementSlot {
			get { return (ItemPlacementSlot)this.GetValue(ColorPreviewPlacementSlotProperty); }
			set { this.SetValue(ColorPreviewPlacementSlotProperty, value); }
		}

		/// <summary>
		/// Gets or sets the template used to display the color preview.  This is a dependency property.
		/// </summary>
		public DataTemplate ColorPreviewTemplate {
			get { return (DataTemplate)this.GetValue(ColorPreviewTemplateProperty); }
			set { this.SetValue(ColorPreviewTemplateProperty, value); }
		}

		/// <summary>
		/// Gets or sets the visibility of the color preview portion of the control.  This is a dependency property.
		/// </summary>
		public Visibility ColorPreviewVisibility {
			get { return (Visibility)this.GetValue(ColorPreviewVisibilityProperty); }
			set { this.SetValue(ColorPreviewVisibilityProperty, value); }
		}

		/// <summary>
		/// Gets or sets the component parts that are editable.  This is a dependency property.
		/// </summary>
		public ColorEditableParts EditableParts {
			get { return (ColorEditableParts)this.GetValue(EditablePartsProperty); }
			set { this.SetValue(EditablePartsProperty, value); }
		}

		/// <summary>
		/// Gets or sets the export format used to convert to or from a string.  This is a dependency property.
		/// </summary>
		public string ExportFormat {
			get { return (string)this.GetValue(ExportFormatProperty); }
			set { this.SetValue(ExportFormatProperty, value); }
		}

		/// <summary>
		/// Gets or sets the display format.  This is a dependency property.
		/// </summary>
		public string Format {
			get { return (string)this.GetValue(FormatProperty); }
			set { this.SetValue(FormatProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the alpha component is visible.  This is a dependency property.
		/// </summary>
		public bool IsAlphaComponentVisible {
			get { return (bool)this.GetValue(IsAlphaComponentVisibleProperty); }
			set { this.SetValue(IsAlphaComponentVisibleProperty, value); }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Converts text to a strongly typed value.
		/// </summary>
		/// <param name="text">The text to convert back.</param>
		/// <returns>
		/// The typed value represented by text; <see langword="null" /> if an unrecoverable error occurred.
		/// </returns>
		protected internal override Nullable<Color> ConvertFromString(string text) {
			try {
				IStringValueConverter<Nullable<Color>> converter = this.StringValueConverter;
				if ((converter != null) && converter.CanConvertFromString(text)) {
					return converter.ConvertFromString(text);
				}
				else {
					// First try the export type
					Nullable<Color> color = ColorHelper.ConvertFromStringGlobal(text, this.ExportFormatResolved, "HexRGBA", "HexRGB", "KnownColorName");
					return ColorHelper.ConvertToValueWithRestrictedParts(this.EditableParts, this.EffectiveValue, color);
				}
			}
			catch (Exception ex) { if (Primitives.ExceptionHelper.IsCriticalException(ex)) throw; }
			return null;
		}

		/// <summary>
		/// Converts a strongly typed value to a string representation.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <returns>
		/// The string representing the value.
		/// </returns>
		protected internal override string ConvertToString(Nullable<Color> value) {
			try {
				IStringValueConverter<Nullable<Color>> converter = this.StringValueConverter;
				if ((converter != null) && converter.CanConvertToString(value)) {
					return converter.ConvertToString(value);
				}
				else {
					return ColorHelper.ConvertToStringGlobal(value, this.ExportFormatResolved, this.IsAlphaComponentVisible);
				}
			}
			catch (Exception ex) { if (Primitives.ExceptionHelper.IsCriticalException(ex)) throw; }
			return null;
		}

		/// <summary>
		/// Generates the default items to automatically place into the <see cref="P:SlottedItemsControl.Items"/> collection during initialization.
		/// </summary>
		/// <param name="defaultItems">The collection to which default items may be added.</param>
		protected override void GenerateDefaultItems(SlottedItemCollection defaultItems) {
			base.GenerateDefaultItems(defaultItems);

			ContentPresenter valueRuleControl = new ContentPresenter();
			valueRuleControl.SetBinding(ContentPresenter.ContentTemplateProperty, new System.Windows.Data.Binding("ColorPreviewTemplate") { Source = this });
			valueRuleControl.SetBinding(FrameworkElement.MarginProperty, new System.Windows.Data.Binding("ColorPreviewMargin") { Source = this });
			valueRuleControl.SetBinding(UIElement.VisibilityProperty, new System.Windows.Data.Binding("ColorPreviewVisibility") { Source = this });
			valueRuleControl.SetBinding(SlottedItemsControl.ItemPlacementSlotProperty, new System.Windows.Data.Binding("ColorPreviewPlacementSlot") { Source = this });
			valueRuleControl.SetBinding(SlottedItemsControl.ItemPlacementOrderProperty, new System.Windows.Data.Binding("ColorPreviewPlacementOrder") { Source = this });
			defaultItems.Add(valueRuleControl);

			ColorPartGroup partGroup = new ColorPartGroup();
			SyncBinding.CreateBinding(this, TypeSpecificEditBoxBase<Nullable<Color>>.InitialValueProperty, partGroup, TypeSpecificPartGroupBase<Nullable<Color>>.InitialValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);
			SyncBinding.CreateBinding(this, TypeSpecificEditBoxBase<Nullable<Color>>.ValueProperty, partGroup, TypeSpecificPartGroupBase<Nullable<Color>>.ValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);
			defaultItems.Add(partGroup);
		}

		/// <summary>
		/// Updates the visibility of default items based on other properties.
		/// </summary>
		protected override void UpdateDefaultItemsVisibility() {
			base.UpdateDefaultItemsVisibility();

			this.CoerceValue(ColorPreviewVisibilityProperty);
		}

		#endregion

	}
}
