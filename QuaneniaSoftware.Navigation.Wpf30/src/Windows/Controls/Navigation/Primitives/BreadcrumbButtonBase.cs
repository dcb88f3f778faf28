using QuaneniaSoftware.ComponentModel;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using QuaneniaSoftware.Windows.Input;
using QuaneniaSoftware.Windows.Media;

namespace QuaneniaSoftware.Windows.Controls.Navigation.Primitives {
	/// <summary>
	/// Represents the base of a control that can open a context menu of breadcrumb items.
	/// </summary>
	[DesignTimeVisible(false)]
	public abstract class BreadcrumbButtonBase : PopupButton {
	
		// Member variables
		private Breadcrumb breadcrumb;
		private Path defaultIndicator;

		/// <summary>
		/// Performs static initialization for the <see cref="BreadcrumbButtonBase"/> type.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static BreadcrumbButtonBase() {

			// Override necessary metadata for the Name property 
			AutomationProperties.NameProperty.OverrideMetadata(typeof(BreadcrumbButtonBase), new FrameworkPropertyMetadata(ResourceManager.Instance.GetString("Button_Breadcrumb")));

			// Override necessary metadata for the IsPopupOpen dependency property
			IsPopupOpenProperty.OverrideMetadata(typeof(BreadcrumbButtonBase), new FrameworkPropertyMetadata(false, OnIsPopupOpenPropertyChanged));

			// Override necessary metadata for the PopupIndicator dependency property
			PopupIndicatorProperty.OverrideMetadata(typeof(BreadcrumbButtonBase), new FrameworkPropertyMetadata(null, CoercePopupIndicatorProperty));

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BreadcrumbButtonBase"/> class.
		/// </summary>
		protected BreadcrumbButtonBase() : base() {
			// Define the default indicator
			defaultIndicator = new Path {
				Data = Geometry.Parse("M 0,0 L 5,4.5 L 0,9 Z"),
				MinWidth=11,
				RenderTransform = new RotateTransform(0, 5.5, 4.5)
			};
			Binding binding = new Binding("Foreground") { Source = this };
			defaultIndicator.SetBinding(Path.FillProperty, binding);

			CoerceValue(PopupIndicatorProperty);
		}

		/// <summary>
		/// Creates and initializes the popup menu.
		/// </summary>
		private void CreatePopupMenu() {

			// Release any previous popup menu
			if (base.PopupMenu != null)
				ReleaseCurrentPopupMenu(base.PopupMenu);

			breadcrumb = VisualTreeHelperExtended.GetAncestor(this, typeof(Breadcrumb)) as Breadcrumb;

			ContextMenu popupMenu = GenerateContextMenu();

			// If there is no content, stop here
			if ((popupMenu == null) || (popupMenu.Items.Count == 0)) {
				base.PopupMenu = null;
				return;
			}

			base.PopupMenu = popupMenu;
			base.PopupMenu.LostMouseCapture += new MouseEventHandler(OnContextMenuLostMouseCapture);
			base.PopupMenu.MouseMove += new MouseEventHandler(OnContextMenuMouseMove);
			base.PopupMenu.Closed += new RoutedEventHandler(OnContextMenuClosed);
			base.PopupMenu.Opened += new RoutedEventHandler(OnContextMenuOpened);

			// Ignore tab navigation
			KeyboardNavigation.SetTabNavigation(PopupMenu, KeyboardNavigationMode.Once);
			KeyboardNavigation.SetControlTabNavigation(PopupMenu, KeyboardNavigationMode.Once);

		}

		/// <summary>
		/// Factory method that generates a new instance of the <see cref="ContextMenu"/> class.
		/// </summary>
		/// <returns>A new instance of the <see cref="ContextMenu"/> class.</returns>
		protected abstract ContextMenu GenerateContextMenu();

		/// <summary>
		/// Called when the <see cref="PopupButton.IsPopupOpenProperty"/> property value has changed.
		/// </summary>
		/// <param name="d">The <see cref="DependencyObject"/> on which the property has changed value.</param>
		/// <param name="e">Event data that is issued by any event that tracks changes to the effective value of this property.</param>
		private static void OnIsPopupOpenPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {

			BreadcrumbButtonBase control = (BreadcrumbButtonBase)d;
			RotateTransform transform = null;
			if ((control.defaultIndicator != null) && (control.PopupIndicator == control.defaultIndicator))
				transform = control.defaultIndicator.RenderTransform as RotateTransform;
			if (transform != null) {
				if (control.IsPopupOpen) {
					DoubleAnimation animation = new DoubleAnimation(90, new Duration(TimeSpan.FromMilliseconds(150)));
					transform.BeginAnimation(RotateTransform.AngleProperty, animation, HandoffBehavior.SnapshotAndReplace);
				} else {
					DoubleAnimation animation = new DoubleAnimation(0, new Duration(TimeSpan.FromMilliseconds(150)));
					transform.BeginAnimation(RotateTransform.AngleProperty, animation, HandoffBehavior.SnapshotAndReplace);
				}
			}
		}

		/// <summary>
		/// Called when the popup is opening.
		/// </summary>
		/// <param name="e">A <see cref="CancelRoutedEventArgs"/> that contains the event data.</param>
		protected override void OnPopupOpening(CancelRoutedEventArgs e) {
			CreatePopupMenu();
			base.OnPopupOpening(e);
		}

		/// <summary>
		/// Closes any menu.
		/// </summary>
		public void Close() {
			if (!IsPopupOpen)
				return;

			// Get current popup menu
			ContextMenu currentPopupMenu = PopupMenu;
			if (currentPopupMenu == null)
				return;

			ReleaseCurrentPopupMenu(currentPopupMenu);
			currentPopupMenu.IsOpen = false;
			IsPopupOpen = false;
			PopupMenu = null;
		}

		/// <summary>
		/// Creates a new menu item.
		/// </summary>
		/// <param name="data">The data for the new menu item.</param>
		/// <param name="breadcrumbCommon">The <see cref="IBreadcrumbCommon"/> from which common values will be retrieved while creating the new menu item.</param>
		/// <param name="isExpanded">Whether the menu item is being expanded.</param>
		/// <param name="commandTarget">The target element to which the command is applied.</param>
		/// <param name="commandParameter">The command parameter.</param>
		/// <returns>A new <see cref="MenuItem"/>.</returns>
		protected static MenuItem CreateMenuItem(object data, IBreadcrumbCommon breadcrumbCommon, bool isExpanded, IInputElement commandTarget, object commandParameter) {

			// Create the underlying menu item
			MenuItem menuItem = new MenuItem();
			menuItem.DataContext = data;

			// Properties:
			if (!(data is BreadcrumbItem))
				menuItem.Header = data;

			// Default the command
			menuItem.Command = Breadcrumb.SelectItem;
			menuItem.CommandTarget = commandTarget;
			menuItem.CommandParameter = commandParameter;

			if (breadcrumbCommon == null)
				return menuItem;

			// Default the style
			Style style = null;
			if (isExpanded) {
				style = breadcrumbCommon.MenuItemContainerExpandedStyle;
				if ((style == null) && (breadcrumbCommon.MenuItemContainerExpandedStyleSelector != null))
					style = breadcrumbCommon.MenuItemContainerExpandedStyleSelector.SelectStyle(data, menuItem);
			}
			if (style == null) {
				style = breadcrumbCommon.MenuItemContainerStyle;
				if ((style == null) && (breadcrumbCommon.MenuItemContainerStyleSelector != null))
					style = breadcrumbCommon.MenuItemContainerStyleSelector.SelectStyle(data, menuItem);
			}
			if (style != null)
				menuItem.Style = style;

			// Item template:
			//    * Default if ItemTemplate and ItemTemplateSelector are null
			DataTemplate itemTemplate = null;
			DataTemplateSelector itemTemplateSelector = null;
			if (isExpanded) {
				itemTemplate = breadcrumbCommon.MenuItemExpandedTemplate;
				itemTemplateSelector = breadcrumbCommon.MenuItemExpandedTemplateSelector;
			}
			if ((itemTemplate == null) && (itemTemplateSelector == null)) {
				itemTemplate = breadcrumbCommon.MenuItemTemplate;
				itemTemplateSelector = breadcrumbCommon.MenuItemTemplateSelector;
			}
			menuItem.HeaderTemplate = itemTemplate;
			menuItem.HeaderTemplateSelector = itemTemplateSelector;

			return menuItem;
		}

		/// <summary>
		/// Called when the context menu gets closed.
		/// </summary>
		/// <param name="sender">The <see cref="ContextMenu"/> that initiated the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void OnContextMenuClosed(object sender, RoutedEventArgs e) {
			ReleaseCurrentPopupMenu((ContextMenu)sender);
		}

		/// <summary>
		/// Called when the context menu is no longer the mouse capture element.
		/// </summary>
		/// <param name="sender">The <see cref="ContextMenu"/> that initiated the event.</param>
		/// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
		private void OnContextMenuLostMouseCapture(object sender, MouseEventArgs e) {
			// Only stop automatically opening popups when a mouse button is still pressed
			if ((e.LeftButton != MouseButtonState.Pressed) && (e.RightButton != MouseButtonState.Pressed))
				return;

			if (breadcrumb != null)
				breadcrumb.AutoOpenPopups = false;
		}

		/// <summary>
		/// Called when the mouse moves over the context menu.
		/// </summary>
		/// <param name="sender">The <see cref="ContextMenu"/> that initiated the event.</param>
		/// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
		private void OnContextMenuMouseMove(object sender, MouseEventArgs e) {
			if (breadcrumb != null) breadcrumb.HandleMouseMove(this, e);
		}

		/// <summary>
		/// Called when the context menu gets opened.
		/// </summary>
		/// <param name="sender">The <see cref="ContextMenu"/> that initiated the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void OnContextMenuOpened(object sender, RoutedEventArgs e) {
			if (breadcrumb != null)
				breadcrumb.AutoOpenPopups = true;
		}

		/// <summary>
		/// Releases the current popup menu.
		/// </summary>
		/// <param name="popupMenu">The popup menu to release.</param>
		private void ReleaseCurrentPopupMenu(ContextMenu popupMenu) {
			if (popupMenu != null) {
				popupMenu.LostMouseCapture -= new MouseEventHandler(OnContextMenuLostMouseCapture);
				popupMenu.MouseMove -= new MouseEventHandler(OnContextMenuMouseMove);
				popupMenu.Opened -= new RoutedEventHandler(OnContextMenuOpened);
				popupMenu.Closed -= new RoutedEventHandler(OnContextMenuClosed);
				if (object.ReferenceEquals(popupMenu, base.PopupMenu)) {
					if (breadcrumb != null)
						breadcrumb.AutoOpenPopups = false;
					base.PopupMenu = null;
					breadcrumb = null;
				}
			}
		}

		private static object CoercePopupIndicatorProperty(DependencyObject d, object value) {
			return (value ?? ((BreadcrumbButtonBase)d).defaultIndicator);
		}
	}
}
