using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;

namespace QuaneniaSoftware.Windows.Controls.Editors {
	/// <summary>A control that allows editing a <see cref="Brush" />, limited to a specific set of known values if desired.</summary>
	[StyleTypedProperty(Property = "BrushEditorStyle", StyleTargetType = typeof(BrushEditor))]
	public class BrushEditBox : TypeSpecificEditBoxBase<Brush> {
		/// <summary>Identifies the <see cref="IsAlphaComponentEditable" /> dependency property.</summary>
		public static readonly DependencyProperty IsAlphaComponentEditableProperty;
		/// <summary>Identifies the <see cref="IsAlphaComponentVisible" /> dependency property.</summary>
		public static readonly DependencyProperty IsAlphaComponentVisibleProperty;
		/// <summary>Identifies the <see cref="BrushEditorStyle" /> dependency property.</summary>
		public static readonly DependencyProperty BrushEditorStyleProperty;
		/// <summary>Identifies the <see cref="BrushPreviewInactiveVisibility" /> dependency property.</summary>
		public static readonly DependencyProperty BrushPreviewInactiveVisibilityProperty;
		/// <summary>Identifies the <see cref="BrushPreviewMargin" /> dependency property.</summary>
		public static readonly DependencyProperty BrushPreviewMarginProperty;
		/// <summary>Identifies the <see cref="BrushPreviewPlacementOrder" /> dependency property.</summary>
		public static readonly DependencyProperty BrushPreviewPlacementOrderProperty;
		/// <summary>Identifies the <see cref="BrushPreviewPlacementSlot" /> dependency property.</summary>
		public static readonly DependencyProperty BrushPreviewPlacementSlotProperty;
		/// <summary>Identifies the <see cref="BrushPreviewTemplate" /> dependency property.</summary>
		public static readonly DependencyProperty BrushPreviewTemplateProperty;
		/// <summary>Identifies the <see cref="BrushPreviewVisibility" /> dependency property.</summary>
		public static readonly DependencyProperty BrushPreviewVisibilityProperty;

		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static BrushEditBox() {
			BrushEditorStyleProperty = DependencyProperty.Register("BrushEditorStyle", typeof(Style), typeof(BrushEditBox), new FrameworkPropertyMetadata(null));
			BrushPreviewInactiveVisibilityProperty = DependencyProperty.Register("BrushPreviewInactiveVisibility", typeof(Visibility), typeof(BrushEditBox), new FrameworkPropertyMetadata(Visibility.Visible, new PropertyChangedCallback(OnPropertyChangedRefreshDefaultItemsVisibility)));
			BrushPreviewMarginProperty = DependencyProperty.Register("BrushPreviewMargin", typeof(Thickness), typeof(BrushEditBox), new FrameworkPropertyMetadata(new Thickness(2, 0, 0, 0)));
			BrushPreviewPlacementOrderProperty = DependencyProperty.Register("BrushPreviewPlacementOrder", typeof(int), typeof(BrushEditBox), new FrameworkPropertyMetadata(1));
			BrushPreviewPlacementSlotProperty = DependencyProperty.Register("BrushPreviewPlacementSlot", typeof(ItemPlacementSlot), typeof(BrushEditBox), new FrameworkPropertyMetadata(ItemPlacementSlot.Left));
			BrushPreviewTemplateProperty = DependencyProperty.Register("BrushPreviewTemplate", typeof(DataTemplate), typeof(BrushEditBox), new FrameworkPropertyMetadata(null));
			BrushPreviewVisibilityProperty = DependencyProperty.Register("BrushPreviewVisibility", typeof(Visibility), typeof(BrushEditBox), new FrameworkPropertyMetadata(Visibility.Visible, null, new CoerceValueCallback(CoerceBrushPreviewVisibility)));
			IsAlphaComponentEditableProperty = Parts.BrushPartGroup.IsAlphaComponentEditableProperty.AddOwner(typeof(BrushEditBox));
			IsAlphaComponentVisibleProperty = Parts.BrushPartGroup.IsAlphaComponentVisibleProperty.AddOwner(typeof(BrushEditBox));
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(BrushEditBox), new FrameworkPropertyMetadata(typeof(BrushEditBox)));
			PartEditBox.DropDownButtonVisibilityProperty.OverrideMetadata(typeof(BrushEditBox), new FrameworkPropertyMetadata(Visibility.Visible, PartEditBox.DropDownButtonVisibilityProperty.DefaultMetadata.PropertyChangedCallback, PartEditBox.DropDownButtonVisibilityProperty.DefaultMetadata.CoerceValueCallback));
		}

		/// <summary>Coerces the value of the property.</summary>
		private static object CoerceBrushPreviewVisibility(DependencyObject d, object value) {
			BrushEditBox brushEditBox = d as BrushEditBox;
			if (brushEditBox != null) {
				Visibility visibility = (Visibility)value;
				if ((visibility == Visibility.Visible) && (!(brushEditBox.IsMouseOver || brushEditBox.IsKeyboardFocusWithin)))
					visibility = brushEditBox.BrushPreviewInactiveVisibility;

				return visibility;
			}
			return value;
		}

		/// <summary>Called when a dependency property changed that triggers an update to the <see cref="DefaultItems" />.</summary>
		private static void OnPropertyChangedRefreshDefaultItemsVisibility(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			BrushEditBox brushEditBox = d as BrushEditBox;
			if (brushEditBox != null) brushEditBox.UpdateDefaultItemsVisibility();
		}

		/// <summary>Gets or sets the <see cref="Style" /> used by the <see cref="BrushEditor" />.</summary>
		/// <value>The <see cref="Style" /> used by the <see cref="BrushEditor" />.</value>
		public Style BrushEditorStyle {
			get { return (Style)this.GetValue(BrushEditorStyleProperty); }
			set { this.SetValue(BrushEditorStyleProperty, value); }
		}

		/// <summary>Gets or sets the <see cref="Visibility" /> level of the <see cref="BrushPreview" /> when the <see cref="BrushEditBox" /> is not active (has mouse or keyboard focus).</summary>
		/// <value>The <see cref="Visibility" /> level of the <see cref="BrushPreview" />.  The default value is <see cref="Visibility.Visible" />.</value>
		/// <remarks>This property allows further customization beyond what is provided through the <see cref="BrushPreviewVisibility" /> property.  Typically, this would be set to <see cref="Visibility.Collapsed" /> in order to collapse out the inactive visual state of the <see cref="BrushPreview" /> so that it uses additional space only when the control is active.</remarks>
		public Visibility BrushPreviewInactiveVisibility {
			get { return (Visibility)this.GetValue(BrushPreviewInactiveVisibilityProperty); }
			set { this.SetValue(BrushPreviewInactiveVisibilityProperty, value); }
		}

		/// <summary>Gets or sets the margin of the <see cref="BrushPreview" />.</summary>
		/// <value>The <see cref="Thickness" /> of the <see cref="BrushPreview" />.  The default value is a <see cref="Thickness" /> with a left value of 2 and all other values set to 0.</value>
		public Thickness BrushPreviewMargin {
			get { return (Thickness)this.GetValue(BrushPreviewMarginProperty); }
			set { this.SetValue(BrushPreviewMarginProperty, value); }
		}

		/// <summary>Gets or sets the value indicating the order in which the <see cref="BrushPreview" /> should be placed.</summary>
		/// <value>A value indicating the order in which the <see cref="BrushPreview" /> should be placed.  The default value is 1.</value>
		public int BrushPreviewPlacementOrder {
			get { return (int)this.GetValue(BrushPreviewPlacementOrderProperty); }
			set { this.SetValue(BrushPreviewPlacementOrderProperty, value); }
		}

		/// <summary>Gets or sets the <see cref="ItemPlacementSlot" /> in which the <see cref="BrushPreview" /> should be placed.</summary>
		/// <value>An <see cref="ItemPlacementSlot" /> indicating in which slot the <see cref="BrushPreview" /> should be placed.  The default value is <see cref="ItemPlacementSlot.Left" />.</value>
		public ItemPlacementSlot BrushPreviewPlacementSlot {
			get { return (ItemPlacementSlot)this.GetValue(BrushPreviewPlacementSlotProperty); }
			set { this.SetValue(BrushPreviewPlacementSlotProperty, value); }
		}

		/// <summary>Gets or sets the data template used for the <see cref="BrushPreview" />.</summary>
		/// <value>A <see cref="DataTemplate" /> for the <see cref="BrushPreview" />.</value>
		public DataTemplate BrushPreviewTemplate {
			get { return (DataTemplate)this.GetValue(BrushPreviewTemplateProperty); }
			set { this.SetValue(BrushPreviewTemplateProperty, value); }
		}

		/// <summary>Gets or sets the <see cref="Visibility" /> level of the <see cref="BrushPreview" />.</summary>
		/// <value>A <see cref="Visibility" /> value indicating the visibility of the <see cref="BrushPreview" />.  The default value is <see cref="Visibility.Visible" />.</value>
		public Visibility BrushPreviewVisibility {
			get { return (Visibility)this.GetValue(BrushPreviewVisibilityProperty); }
			set { this.SetValue(BrushPreviewVisibilityProperty, value); }
		}

		/// <summary>Converts a specified <see cref="String" /> to its <see cref="Brush" /> equivalent.</summary>
		protected internal override Brush ConvertFromString(string text) {
			try {
				// Try to convert using any converter
				if ((StringValueConverter != null) && (StringValueConverter.CanConvertFromString(text)))
					return StringValueConverter.ConvertFromString(text);

				// Get the current color components
				Color brushColor;
				BrushHelper.GetColorRgbHsvComponents(EffectiveValue, out brushColor);

				Color? color = ColorHelper.CreateColorWithMergedComponentsFrom(!IsAlphaComponentEditable ? ColorEditableParts.RGBHSV : ColorEditableParts.ALL, brushColor, ColorHelper.CreateColorFromString(text));
				if (color.HasValue)
					return BrushHelper.CreateSolidColorBrush(color.Value);
			} catch (Exception ex) {
				if (ex.IsCritical()) throw;
			}
			return null;
		}

		/// <summary>Converts the specified <see cref="Brush" /> to a <see cref="String" /> equivalent.</summary>
		protected internal override string ConvertToString(Brush value) {
			try {
				if (StringValueConverter != null) {
					// Try to convert using any converter
					if (StringValueConverter.CanConvertToString(value))
						return StringValueConverter.ConvertToString(value);
				} 

				// Fallback to using the default logic
				return BrushHelper.ConvertToString(value, IsAlphaComponentVisible);
			} catch (Exception ex) {
				if (ex.IsCritical()) throw;
			}
			return null;
		}

		/// <summary>Allows derived classes to generate the default content to be stored within the <see cref="EditBoxBase{T}.DefaultItems" />.</summary>
		/// <param name="defaultItems">A <see cref="SlottedItemCollection" /> to be filled with the default content.</param>
		protected override void GenerateDefaultItems(SlottedItemCollection defaultItems) {
			base.GenerateDefaultItems(defaultItems);

			// Create the preview
			ContentPresenter preview = new ContentPresenter();
			preview.SetBinding(ContentPresenter.ContentTemplateProperty, new Binding("BrushPreviewTemplate") { Source = this });
			preview.SetBinding(FrameworkElement.MarginProperty, new Binding("BrushPreviewMargin") { Source = this });
			preview.SetBinding(FrameworkElement.VisibilityProperty, new Binding("BrushPreviewVisibility") { Source = this });
			preview.SetBinding(SlottedItemsControl.ItemPlacementSlotProperty, new Binding("BrushPreviewPlacementSlot") { Source = this });
			preview.SetBinding(SlottedItemsControl.ItemPlacementOrderProperty, new Binding("BrushPreviewPlacementOrder") { Source = this });
			defaultItems.Add(preview);

			// Create the brush part group
			Parts.BrushPartGroup panel = new Parts.BrushPartGroup();
			SyncBinding.CreateBinding(this, InitialValueProperty, panel, Parts.Primitives.TypeSpecificPartGroupBase<Brush>.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
			SyncBinding.CreateBinding(this, ValueProperty, panel, Parts.Primitives.TypeSpecificPartGroupBase<Brush>.ValueProperty, UpdateSourceTrigger.PropertyChanged);
			defaultItems.Add(panel);
		}

		/// <summary>Gets or sets whether the color alpha component can be edited in the control.</summary>
		/// <value><c>true</c> if the color alpha component can be edited in the control; otherwise, <c>false</c>.</value>
		public bool IsAlphaComponentEditable {
			get { return (bool)this.GetValue(IsAlphaComponentEditableProperty); }
			set { this.SetValue(IsAlphaComponentEditableProperty, value); }
		}

		/// <summary>Gets or sets whether the color alpha component is visible in the control.</summary>
		/// <value><c>true</c> if the color alpha component is visible in the control; otherwise, <c>false</c>.</value>
		public bool IsAlphaComponentVisible {
			get { return (bool)this.GetValue(IsAlphaComponentVisibleProperty); }
			set { this.SetValue(IsAlphaComponentVisibleProperty, value); }
		}

		/// <summary>Updates the <see cref="EditBoxBase{T}.DefaultItems" /> <see cref="UIElement.Visibility" />.</summary>
		protected override void UpdateDefaultItemsVisibility() {
			base.UpdateDefaultItemsVisibility();
			this.CoerceValue(BrushPreviewVisibilityProperty);
		}
	}
}
