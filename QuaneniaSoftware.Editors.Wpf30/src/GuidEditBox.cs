using QuaneniaSoftware.Windows.Controls.Editors.Parts;
using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using QuaneniaSoftware.Windows.Media;
using QuaneniaSoftware.Products.Editors;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace QuaneniaSoftware.Windows.Controls.Editors
{
	/// <summary>
	/// Represents a UI component for editing a <see cref="Nullable&lt;Guid&gt;"/> value.
	/// </summary>
	public class GuidEditBox : TypeSpecificEditBoxBase<Nullable<Guid>>
	{

		#region Class Variables

		private static RoutedUICommand setValueToNewGuidCommand;

		#endregion

		#region Dependency Properties

		/// <summary>
		/// Identifies the <see cref="Format"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty FormatProperty = GuidPart.FormatProperty.AddOwner(typeof(GuidEditBox));
		
		/// <summary>
		/// Identifies the <see cref="NewGuidButtonInactiveVisibility"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty NewGuidButtonInactiveVisibilityProperty = DependencyProperty.Register("NewGuidButtonInactiveVisibility", typeof(Visibility), typeof(GuidEditBox), new FrameworkPropertyMetadata(Visibility.Visible, new PropertyChangedCallback(GuidEditBox.OnNewGuidButtonInactiveVisibilityPropertyChanged)));
		
		/// <summary>
		/// Identifies the <see cref="NewGuidButtonMargin"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty NewGuidButtonMarginProperty = DependencyProperty.Register("NewGuidButtonMargin", typeof(Thickness), typeof(GuidEditBox), new FrameworkPropertyMetadata(new Thickness(0, -1, -1, -1)));
		
		/// <summary>
		/// Identifies the <see cref="NewGuidButtonPlacementOrder"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty NewGuidButtonPlacementOrderProperty = DependencyProperty.Register("NewGuidButtonPlacementOrder", typeof(int), typeof(GuidEditBox), new FrameworkPropertyMetadata(0));
		
		/// <summary>
		/// Identifies the <see cref="NewGuidButtonPlacementSlot"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty NewGuidButtonPlacementSlotProperty = DependencyProperty.Register("NewGuidButtonPlacementSlot", typeof(ItemPlacementSlot), typeof(GuidEditBox), new FrameworkPropertyMetadata(ItemPlacementSlot.Right));
		
		/// <summary>
		/// Identifies the <see cref="NewGuidButtonTemplate"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty NewGuidButtonTemplateProperty = DependencyProperty.Register("NewGuidButtonTemplate", typeof(DataTemplate), typeof(GuidEditBox), new FrameworkPropertyMetadata(null));
		
		/// <summary>
		/// Identifies the <see cref="NewGuidButtonVisibility"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty NewGuidButtonVisibilityProperty = DependencyProperty.Register("NewGuidButtonVisibility", typeof(Visibility), typeof(GuidEditBox), new FrameworkPropertyMetadata(Visibility.Collapsed, null, new CoerceValueCallback(GuidEditBox.CoerceNewGuidButtonVisibility)));
		
		#endregion

		#region Constructors

		/// <summary>
		/// Static initializer for the <c>GuidEditBox</c> class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static GuidEditBox() {
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GuidEditBox), new FrameworkPropertyMetadata(typeof(GuidEditBox)));

			// Initialize commands
			GuidEditBox.SetValueToNewGuid = new RoutedUICommand(SR.GetString(SRName.UICommandSetValueToNewGuid), "SetValueToNewGuid", typeof(GuidEditBox));
			CommandManager.RegisterClassCommandBinding(typeof(GuidEditBox), new CommandBinding(GuidEditBox.SetValueToNewGuid, new ExecutedRoutedEventHandler(GuidEditBox.OnExecutedSetValueToNewGuidCommand)));
		}

		#endregion
		
		#region Public Properties

		#region Format

		/// <summary>
		/// Gets or sets the format used to display the value.
		/// </summary>
		public string Format {
			get { return (string)GetValue(FormatProperty); }
			set { SetValue(FormatProperty, value); }
		}

		#endregion

		#region NewGuidButtonInactiveVisibility

		/// <summary>
		/// Gets or sets the visibility of the new guid button while the control is inactive.
		/// </summary>
		public Visibility NewGuidButtonInactiveVisibility {
			get { return (Visibility)GetValue(NewGuidButtonInactiveVisibilityProperty); }
			set { SetValue(NewGuidButtonInactiveVisibilityProperty, value); }
		}
		#endregion
		
		#region NewGuidButtonMargin

		/// <summary>
		/// Gets or sets the margin of the new guid button.
		/// </summary>
		public Thickness NewGuidButtonMargin {
			get { return (Thickness)GetValue(NewGuidButtonMarginProperty); }
			set { SetValue(NewGuidButtonMarginProperty, value); }
		}

		#endregion

		#region NewGuidButtonPlacementOrder

		/// <summary>
		/// Gets or sets the placement order of the new guid button.
		/// </summary>
		public int NewGuidButtonPlacementOrder {
			get { return (int)GetValue(NewGuidButtonPlacementOrderProperty); }
			set { SetValue(NewGuidButtonPlacementOrderProperty, value); }
		}

		#endregion

		#region NewGuidButtonPlacementSlot

		/// <summary>
		/// Gets or sets the placement slot of the new guid button.
		/// </summary>
		public ItemPlacementSlot NewGuidButtonPlacementSlot {
			get { return (ItemPlacementSlot)GetValue(NewGuidButtonPlacementSlotProperty); }
			set { SetValue(NewGuidButtonPlacementSlotProperty, value); }
		}

		#endregion

		#region NewGuidButtonTemplate

		/// <summary>
		/// Gets or sets the template of the new guid button.
		/// </summary>
		public DataTemplate NewGuidButtonTemplate {
			get { return (DataTemplate)GetValue(NewGuidButtonTemplateProperty); }
			set { SetValue(NewGuidButtonTemplateProperty, value); }
		}

		#endregion

		#region NewGuidButtonVisibility

		/// <summary>
		/// Gets or sets the visibility of the new guid button.
		/// </summary>
		public Visibility NewGuidButtonVisibility {
			get { return (Visibility)GetValue(NewGuidButtonVisibilityProperty); }
			set { SetValue(NewGuidButtonVisibilityProperty, value); }
		}

		#endregion

		#endregion

		#region Public Static Properties

		/// <summary>
		/// Gets the <see cref="RoutedUICommand"/> that sets the value to a new guid.
		/// </summary>
		/// <value>A <see cref="RoutedUICommand"/>.</value>
		public static RoutedUICommand SetValueToNewGuid {
			get { return setValueToNewGuidCommand; }
			private set { setValueToNewGuidCommand = value; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Converts the given string value to an instance of a <see cref="Nullable&lt;Guid&gt;"/>.
		/// </summary>
		/// <param name="text">A <see cref="String"/> containing the text value to convert.</param>
		/// <returns>An instance of a <see cref="Nullable&lt;Guid&gt;"/> that was derived from the given text value.</returns>
		protected internal override Nullable<Guid> ConvertFromString(string text) {
			try {
				if (this.StringValueConverter != null) {
					if (this.StringValueConverter.CanConvertFromString(text)) return this.StringValueConverter.ConvertFromString(text);
				}
				return GuidHelper.ConvertFromString(text);
			}
			catch (Exception ex) {
				if (Primitives.ExceptionHelper.ShouldCatch(ex)) { throw; }
			}

			return null;
		}

		/// <summary>
		/// Converts the given value to a <see cref="String"/> containing the text representation of that value.
		/// </summary>
		/// <param name="value">An instance of a <see cref="Nullable&lt;Guid&gt;"/> to convert.</param>
		/// <returns>A <see cref="String"/> containing the text representation of the given value.</returns>
		protected internal override string ConvertToString(Nullable<Guid> value) {
			try {
				if (this.StringValueConverter != null) {
					if (this.StringValueConverter.CanConvertToString((Nullable<Guid>)value)) return this.StringValueConverter.ConvertToString((Nullable<Guid>)value);
				}
				return GuidHelper.ConvertToString(value, this.Format);
			}
			catch (Exception ex) {
				if (Primitives.ExceptionHelper.ShouldCatch(ex)) { throw; }
			}
		
			return null;
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Called to generate a collection of default items.
		/// </summary>
		/// <param name="defaultItems">The default <see cref="SlottedItemCollection"/>.</param>
		protected override void GenerateDefaultItems(SlottedItemCollection defaultItems) {
			base.GenerateDefaultItems(defaultItems);

			// Add text box
			GuidPartGroup part = new GuidPartGroup();
			part.SetBinding(GuidPartGroup.FormatProperty, new Binding("Format") { Source = this });
			
			// Add binding
			SyncBinding.CreateBinding(this, GuidEditBox.InitialValueProperty, part, GuidPartGroup.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
			SyncBinding.CreateBinding(this, GuidEditBox.ValueProperty, part, GuidPartGroup.ValueProperty, UpdateSourceTrigger.PropertyChanged);
			
			defaultItems.Add(part);

			// Add new guid button
			ContentPresenter button = new ContentPresenter();
			button.SetBinding(ContentPresenter.ContentTemplateProperty, new Binding("NewGuidButtonTemplate") { Source = this });
			button.SetBinding(MarginProperty, new Binding("NewGuidButtonMargin") { Source = this });
			button.SetBinding(VisibilityProperty, new Binding("NewGuidButtonVisibility") { Source = this });
			button.SetBinding(SlottedItemsControl.ItemPlacementSlotProperty, new Binding("NewGuidButtonPlacementSlot") { Source = this });
			button.SetBinding(SlottedItemsControl.ItemPlacementOrderProperty, new Binding("NewGuidButtonPlacementOrder") { Source = this });
			defaultItems.Add(button);
		}

		private static object CoerceNewGuidButtonVisibility(DependencyObject d, object baseValue) {
			GuidEditBox editBox = d as GuidEditBox;
			if (editBox != null) {
				Visibility newGuidButtonVisibility = (Visibility)baseValue;
				if (newGuidButtonVisibility == Visibility.Visible) {
					if ((!editBox.IsKeyboardFocusWithin) && (!editBox.IsMouseOver))
						return editBox.NewGuidButtonInactiveVisibility;
				}

				return newGuidButtonVisibility;
			}

			return baseValue;
		}

		/// <summary>
		/// Called when the <see cref="SetValueToNewGuid"/> command is executed by the user.
		/// </summary>
		/// <param name="e">An <see cref="ExecutedRoutedEventArgs"/> that contains event data.</param>
		protected virtual void OnExecutedSetValueToNewGuid(ExecutedRoutedEventArgs e) {
			this.Value = Guid.NewGuid();
		}

		private static void OnExecutedSetValueToNewGuidCommand(object sender, ExecutedRoutedEventArgs e) {
			GuidEditBox editBox = sender as GuidEditBox;
			if (editBox != null) editBox.OnExecutedSetValueToNewGuid(e);
		}
		
		private static void OnNewGuidButtonInactiveVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			GuidEditBox editBox = d as GuidEditBox;
			if (editBox != null)
				editBox.UpdateDefaultItemsVisibility();
		}

		/// <summary>
		/// Updates the visibility of the default items.
		/// </summary>
		protected override void UpdateDefaultItemsVisibility() {
			base.UpdateDefaultItemsVisibility();
			
			// Coerce the new guid button visibility
			this.CoerceValue(NewGuidButtonVisibilityProperty);
		}

		#endregion

	}
}
