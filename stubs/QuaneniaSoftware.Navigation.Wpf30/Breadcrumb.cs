// Stand-in for the vendor's breadcrumb control (QuaneniaSoftware.Windows.Controls.Navigation.Breadcrumb), which 002's
// breadcrumb items, buttons and automation peer, and the product's parts (077, 059, 045) use, and which 002 does not
// hold. Written from those callers: it keeps the selected item and the selected path in step through the ConvertItem
// event (a handler turns an item into its path, or a path into the trail of items from the root), and lays the trail
// out as a chain of 002's BreadcrumbItem containers. Its theme XAML is missing, as that of 002's own dictionaries is.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QuaneniaSoftware.Windows.Controls.Navigation.Primitives;

namespace QuaneniaSoftware.Windows.Controls.Navigation {

	/// <summary>A bar that shows the path from a root item to the selected item.</summary>
	public class Breadcrumb : Control, IBreadcrumbCommon {

		public static readonly RoutedCommand SelectItem = new RoutedCommand("SelectItem", typeof(Breadcrumb));

		public static readonly RoutedEvent ConvertItemEvent = EventManager.RegisterRoutedEvent("ConvertItem", RoutingStrategy.Bubble, typeof(EventHandler<BreadcrumbConvertItemEventArgs>), typeof(Breadcrumb));
		public static readonly RoutedEvent OverflowButtonClickEvent = EventManager.RegisterRoutedEvent("OverflowButtonClick", RoutingStrategy.Bubble, typeof(EventHandler<ContextMenuItemRoutedEventArgs>), typeof(Breadcrumb));
		public static readonly RoutedEvent SelectedItemChangedEvent = EventManager.RegisterRoutedEvent("SelectedItemChanged", RoutingStrategy.Bubble, typeof(EventHandler<ObjectPropertyChangedRoutedEventArgs>), typeof(Breadcrumb));
		public static readonly RoutedEvent SelectedPathChangedEvent = EventManager.RegisterRoutedEvent("SelectedPathChanged", RoutingStrategy.Bubble, typeof(EventHandler<StringPropertyChangedRoutedEventArgs>), typeof(Breadcrumb));

		public static readonly DependencyProperty ComboBoxItemsSourceProperty = DependencyProperty.Register("ComboBoxItemsSource", typeof(IEnumerable), typeof(Breadcrumb), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty IsEditingProperty = DependencyProperty.Register("IsEditing", typeof(bool), typeof(Breadcrumb), new FrameworkPropertyMetadata(false));
		public static readonly DependencyProperty RootItemProperty = DependencyProperty.Register("RootItem", typeof(object), typeof(Breadcrumb), new FrameworkPropertyMetadata(null, OnRootItemChanged));
		public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(Breadcrumb), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));
		public static readonly DependencyProperty SelectedPathProperty = DependencyProperty.Register("SelectedPath", typeof(string), typeof(Breadcrumb), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedPathChanged));

		public static readonly DependencyProperty ItemContainerStyleProperty = DependencyProperty.Register("ItemContainerStyle", typeof(Style), typeof(Breadcrumb), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty ItemContainerStyleSelectorProperty = DependencyProperty.Register("ItemContainerStyleSelector", typeof(StyleSelector), typeof(Breadcrumb), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty ItemMinimizedTemplateProperty = DependencyProperty.Register("ItemMinimizedTemplate", typeof(DataTemplate), typeof(Breadcrumb), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty ItemMinimizedTemplateSelectorProperty = DependencyProperty.Register("ItemMinimizedTemplateSelector", typeof(DataTemplateSelector), typeof(Breadcrumb), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(Breadcrumb), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty ItemTemplateSelectorProperty = DependencyProperty.Register("ItemTemplateSelector", typeof(DataTemplateSelector), typeof(Breadcrumb), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty MenuHorizontalOffsetProperty = DependencyProperty.Register("MenuHorizontalOffset", typeof(double), typeof(Breadcrumb), new FrameworkPropertyMetadata(0.0));
		public static readonly DependencyProperty MenuItemContainerExpandedStyleProperty = DependencyProperty.Register("MenuItemContainerExpandedStyle", typeof(Style), typeof(Breadcrumb), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty MenuItemContainerExpandedStyleSelectorProperty = DependencyProperty.Register("MenuItemContainerExpandedStyleSelector", typeof(StyleSelector), typeof(Breadcrumb), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty MenuItemContainerStyleProperty = DependencyProperty.Register("MenuItemContainerStyle", typeof(Style), typeof(Breadcrumb), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty MenuItemContainerStyleSelectorProperty = DependencyProperty.Register("MenuItemContainerStyleSelector", typeof(StyleSelector), typeof(Breadcrumb), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty MenuItemExpandedTemplateProperty = DependencyProperty.Register("MenuItemExpandedTemplate", typeof(DataTemplate), typeof(Breadcrumb), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty MenuItemExpandedTemplateSelectorProperty = DependencyProperty.Register("MenuItemExpandedTemplateSelector", typeof(DataTemplateSelector), typeof(Breadcrumb), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty MenuItemTemplateProperty = DependencyProperty.Register("MenuItemTemplate", typeof(DataTemplate), typeof(Breadcrumb), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty MenuItemTemplateSelectorProperty = DependencyProperty.Register("MenuItemTemplateSelector", typeof(DataTemplateSelector), typeof(Breadcrumb), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty MenuVerticalOffsetProperty = DependencyProperty.Register("MenuVerticalOffset", typeof(double), typeof(Breadcrumb), new FrameworkPropertyMetadata(0.0));

		private IList trail;

		static Breadcrumb() {
			DefaultStyleKeyProperty.OverrideMetadata(typeof(Breadcrumb), new FrameworkPropertyMetadata(typeof(Breadcrumb)));
			CommandManager.RegisterClassCommandBinding(typeof(Breadcrumb), new CommandBinding(SelectItem, OnSelectItemExecuted));
		}

		public event EventHandler<BreadcrumbConvertItemEventArgs> ConvertItem {
			add { AddHandler(ConvertItemEvent, value); }
			remove { RemoveHandler(ConvertItemEvent, value); }
		}

		public event EventHandler<ContextMenuItemRoutedEventArgs> OverflowButtonClick {
			add { AddHandler(OverflowButtonClickEvent, value); }
			remove { RemoveHandler(OverflowButtonClickEvent, value); }
		}

		public event EventHandler<ObjectPropertyChangedRoutedEventArgs> SelectedItemChanged {
			add { AddHandler(SelectedItemChangedEvent, value); }
			remove { RemoveHandler(SelectedItemChangedEvent, value); }
		}

		public event EventHandler<StringPropertyChangedRoutedEventArgs> SelectedPathChanged {
			add { AddHandler(SelectedPathChangedEvent, value); }
			remove { RemoveHandler(SelectedPathChangedEvent, value); }
		}

		/// <summary>Gets or sets the items of the drop-down of the path box.</summary>
		public IEnumerable ComboBoxItemsSource {
			get { return (IEnumerable)GetValue(ComboBoxItemsSourceProperty); }
			set { SetValue(ComboBoxItemsSourceProperty, value); }
		}

		/// <summary>Gets or sets whether the user is typing a path.</summary>
		public bool IsEditing {
			get { return (bool)GetValue(IsEditingProperty); }
			set { SetValue(IsEditingProperty, value); }
		}

		/// <summary>Gets or sets the item the trail starts at.</summary>
		public object RootItem {
			get { return GetValue(RootItemProperty); }
			set { SetValue(RootItemProperty, value); }
		}

		public object SelectedItem {
			get { return GetValue(SelectedItemProperty); }
			set { SetValue(SelectedItemProperty, value); }
		}

		public string SelectedPath {
			get { return (string)GetValue(SelectedPathProperty); }
			set { SetValue(SelectedPathProperty, value); }
		}

		/// <summary>Gets the items from the root to the selected item.</summary>
		public IList Trail {
			get { return trail; }
		}

		/// <summary>Gets the container of the root item, the first link of the chain of containers of the trail.</summary>
		internal BreadcrumbItem RootContainer { get; private set; }

		/// <summary>Gets or sets whether moving over another button opens its popup while one is open.</summary>
		internal bool AutoOpenPopups { get; set; }

		/// <summary>Gets whether the control is itself changing the selection.</summary>
		internal bool UpdatingSelection { get; private set; }

		public Style ItemContainerStyle { get { return (Style)GetValue(ItemContainerStyleProperty); } set { SetValue(ItemContainerStyleProperty, value); } }
		public StyleSelector ItemContainerStyleSelector { get { return (StyleSelector)GetValue(ItemContainerStyleSelectorProperty); } set { SetValue(ItemContainerStyleSelectorProperty, value); } }
		public DataTemplate ItemMinimizedTemplate { get { return (DataTemplate)GetValue(ItemMinimizedTemplateProperty); } set { SetValue(ItemMinimizedTemplateProperty, value); } }
		public DataTemplateSelector ItemMinimizedTemplateSelector { get { return (DataTemplateSelector)GetValue(ItemMinimizedTemplateSelectorProperty); } set { SetValue(ItemMinimizedTemplateSelectorProperty, value); } }
		public DataTemplate ItemTemplate { get { return (DataTemplate)GetValue(ItemTemplateProperty); } set { SetValue(ItemTemplateProperty, value); } }
		public DataTemplateSelector ItemTemplateSelector { get { return (DataTemplateSelector)GetValue(ItemTemplateSelectorProperty); } set { SetValue(ItemTemplateSelectorProperty, value); } }
		public double MenuHorizontalOffset { get { return (double)GetValue(MenuHorizontalOffsetProperty); } set { SetValue(MenuHorizontalOffsetProperty, value); } }
		public Style MenuItemContainerExpandedStyle { get { return (Style)GetValue(MenuItemContainerExpandedStyleProperty); } set { SetValue(MenuItemContainerExpandedStyleProperty, value); } }
		public StyleSelector MenuItemContainerExpandedStyleSelector { get { return (StyleSelector)GetValue(MenuItemContainerExpandedStyleSelectorProperty); } set { SetValue(MenuItemContainerExpandedStyleSelectorProperty, value); } }
		public Style MenuItemContainerStyle { get { return (Style)GetValue(MenuItemContainerStyleProperty); } set { SetValue(MenuItemContainerStyleProperty, value); } }
		public StyleSelector MenuItemContainerStyleSelector { get { return (StyleSelector)GetValue(MenuItemContainerStyleSelectorProperty); } set { SetValue(MenuItemContainerStyleSelectorProperty, value); } }
		public DataTemplate MenuItemExpandedTemplate { get { return (DataTemplate)GetValue(MenuItemExpandedTemplateProperty); } set { SetValue(MenuItemExpandedTemplateProperty, value); } }
		public DataTemplateSelector MenuItemExpandedTemplateSelector { get { return (DataTemplateSelector)GetValue(MenuItemExpandedTemplateSelectorProperty); } set { SetValue(MenuItemExpandedTemplateSelectorProperty, value); } }
		public DataTemplate MenuItemTemplate { get { return (DataTemplate)GetValue(MenuItemTemplateProperty); } set { SetValue(MenuItemTemplateProperty, value); } }
		public DataTemplateSelector MenuItemTemplateSelector { get { return (DataTemplateSelector)GetValue(MenuItemTemplateSelectorProperty); } set { SetValue(MenuItemTemplateSelectorProperty, value); } }
		public double MenuVerticalOffset { get { return (double)GetValue(MenuVerticalOffsetProperty); } set { SetValue(MenuVerticalOffsetProperty, value); } }

		/// <summary>A container of the trail was selected or unselected: a selected one selects its item.</summary>
		internal void ItemSelected(BreadcrumbItem item, bool value) {
			if (value && item != null)
				SelectedItem = item.Data;
		}

		/// <summary>The mouse moved over a menu of <paramref name="source"/>: with popups opening on their own, the button under the mouse takes over.</summary>
		internal void HandleMouseMove(BreadcrumbButtonBase source, MouseEventArgs e) {
			if (!AutoOpenPopups || source == null || e == null)
				return;
			DependencyObject hit = InputHitTest(e.GetPosition(this)) as DependencyObject;
			BreadcrumbButtonBase target = hit as BreadcrumbButtonBase ?? QuaneniaSoftware.Windows.Media.VisualTreeHelperExtended.GetAncestor(hit, typeof(BreadcrumbButtonBase)) as BreadcrumbButtonBase;
			if (target == null || ReferenceEquals(target, source))
				return;
			source.Close();
			target.IsPopupOpen = true;
		}

		/// <summary>Raises <see cref="OverflowButtonClick"/>, through which handlers may change the overflow menu.</summary>
		internal void OnOverflowButtonClick(ContextMenuItemRoutedEventArgs e) {
			RaiseEvent(e);
		}

		private static void OnSelectItemExecuted(object sender, ExecutedRoutedEventArgs e) {
			Breadcrumb breadcrumb = (Breadcrumb)sender;
			object item = e.Parameter;
			BreadcrumbItem container = item as BreadcrumbItem;
			breadcrumb.SelectedItem = container != null ? container.Data : item;
			e.Handled = true;
		}

		private static void OnRootItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			Breadcrumb breadcrumb = (Breadcrumb)d;
			if (breadcrumb.SelectedPath != null)
				breadcrumb.ResolvePath(breadcrumb.SelectedPath);
			else
				breadcrumb.SetTrail(e.NewValue != null ? new ArrayList { e.NewValue } : null);
		}

		private static void OnSelectedPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			Breadcrumb breadcrumb = (Breadcrumb)d;
			if (!breadcrumb.UpdatingSelection)
				breadcrumb.ResolvePath((string)e.NewValue);
			breadcrumb.RaiseEvent(new StringPropertyChangedRoutedEventArgs(SelectedPathChangedEvent, (string)e.OldValue, (string)e.NewValue) { Source = breadcrumb });
		}

		private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			Breadcrumb breadcrumb = (Breadcrumb)d;
			if (!breadcrumb.UpdatingSelection)
				breadcrumb.ResolveItem(e.NewValue);
			breadcrumb.RaiseEvent(new ObjectPropertyChangedRoutedEventArgs(SelectedItemChangedEvent, e.OldValue, e.NewValue) { Source = breadcrumb });
		}

		/// <summary>Asks the handlers for the trail of <paramref name="path"/>; its last item becomes the selected item.</summary>
		private void ResolvePath(string path) {
			BreadcrumbConvertItemEventArgs args = new BreadcrumbConvertItemEventArgs(BreadcrumbConvertItemTargetType.Trail, RootItem, ConvertItemEvent, this);
			args.Path = path;
			RaiseEvent(args);
			IList newTrail = args.Trail;
			if (newTrail == null || newTrail.Count == 0)
				return;
			UpdateSelection(newTrail[newTrail.Count - 1], args.Path ?? path, newTrail);
		}

		/// <summary>Asks the handlers for the path and the trail of <paramref name="item"/>; the path becomes the selected path.</summary>
		private void ResolveItem(object item) {
			BreadcrumbConvertItemEventArgs args = new BreadcrumbConvertItemEventArgs(BreadcrumbConvertItemTargetType.Trail, RootItem, ConvertItemEvent, this);
			args.Item = item;
			RaiseEvent(args);
			IList newTrail = args.Trail;
			string path = args.Path;
			if (path == null) {
				BreadcrumbConvertItemEventArgs pathArgs = new BreadcrumbConvertItemEventArgs(BreadcrumbConvertItemTargetType.Path, RootItem, ConvertItemEvent, this);
				pathArgs.Item = item;
				pathArgs.Trail = newTrail;
				RaiseEvent(pathArgs);
				path = pathArgs.Path;
			}
			UpdateSelection(item, path, newTrail);
		}

		private void UpdateSelection(object item, string path, IList newTrail) {
			UpdatingSelection = true;
			try {
				SelectedItem = item;
				if (path != null)
					SelectedPath = path;
				SetTrail(newTrail);
			}
			finally {
				UpdatingSelection = false;
			}
		}

		/// <summary>Lays <paramref name="newTrail"/> out as the chain of containers from the root container.</summary>
		private void SetTrail(IList newTrail) {
			trail = newTrail;
			if (RootContainer != null)
				RemoveLogicalChild(RootContainer);
			RootContainer = newTrail != null && newTrail.Count > 0 ? BreadcrumbItem.PrepareItemContainer(this, newTrail[0]) : null;
			if (RootContainer == null)
				return;
			if (RootContainer.Parent == null)
				AddLogicalChild(RootContainer);
			BreadcrumbItem container = RootContainer;
			for (int index = 1; index < newTrail.Count && container != null; index++) {
				container.ExpandedItem = newTrail[index];
				container = container.ExpandedContainer;
			}
			if (container != null)
				container.ExpandedItem = null;
		}
	}
}
