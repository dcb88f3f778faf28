using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using System.Text;
using QuaneniaSoftware.Products.SyntaxEditor;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using QuaneniaSoftware.Windows.Media;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives {

	/// <summary>Represents the control that display the completion items.</summary>
	[DesignTimeVisible(false)]
	[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Intelli")]
	[TemplatePart(Name = ItemListBoxPartName, Type = typeof(ListBox))]
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public class IntelliPromptCompletionList : Control {

		private const string ItemListBoxPartName = "PART_ItemListBox";

		private TypedTextCompletionFilter					_typedTextFilter;
		private bool										_isTemplateApplied = false;
		private ListBox										_itemListBox;
		private CollectionViewSource						_itemsViewSource;

		private static readonly DependencyPropertyKey		IsPartialSelectionPropertyKey						= DependencyProperty.RegisterAttachedReadOnly("IsPartialSelection", typeof(bool), typeof(IntelliPromptCompletionList), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits));
		private static readonly DependencyPropertyKey		ItemListItemWidthPropertyKey						= DependencyProperty.RegisterAttachedReadOnly("ItemListItemWidth", typeof(double), typeof(IntelliPromptCompletionList), new FrameworkPropertyMetadata((double)0.0, FrameworkPropertyMetadataOptions.Inherits));
		private static readonly DependencyPropertyKey		SessionPropertyKey									= DependencyProperty.RegisterAttachedReadOnly("Session", typeof(ICompletionSession), typeof(IntelliPromptCompletionList), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
		internal static readonly DependencyPropertyKey		typedTextKey										= DependencyProperty.RegisterAttachedReadOnly("TypedText", typeof(string), typeof(IntelliPromptCompletionList), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.Inherits));

		/// <summary>Identifies the <see cref="IntelliPromptCompletionList.FilterElement"/> dependency property.</summary>
		public static readonly DependencyProperty			FilterElementProperty								= DependencyProperty.Register("FilterElement", typeof(UIElement), typeof(IntelliPromptCompletionList), new FrameworkPropertyMetadata(null as PropertyChangedCallback));

		/// <summary>Identifies the <see cref="IntelliPromptCompletionList.FilterSeparatorStyle"/> dependency property.</summary>
		public static readonly DependencyProperty			FilterSeparatorStyleProperty						= DependencyProperty.Register("FilterSeparatorStyle", typeof(Style), typeof(IntelliPromptCompletionList), new FrameworkPropertyMetadata(null as PropertyChangedCallback));

		/// <summary>Identifies the <see cref="IntelliPromptCompletionList.FilterTabPanelStyle"/> dependency property.</summary>
		public static readonly DependencyProperty			FilterTabPanelStyleProperty							= DependencyProperty.Register("FilterTabPanelStyle", typeof(Style), typeof(IntelliPromptCompletionList), new FrameworkPropertyMetadata(null as PropertyChangedCallback));

		/// <summary>Identifies the <see cref="IntelliPromptCompletionList.FilterToggleButtonStyle"/> dependency property.</summary>
		public static readonly DependencyProperty			FilterToggleButtonStyleProperty						= DependencyProperty.Register("FilterToggleButtonStyle", typeof(Style), typeof(IntelliPromptCompletionList), new FrameworkPropertyMetadata(null as PropertyChangedCallback));

		/// <summary>Identifies the <see cref="IntelliPromptCompletionList.HorizontalOffset"/> dependency property.</summary>
		public static readonly DependencyProperty			HorizontalOffsetProperty							= DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(IntelliPromptCompletionList), new FrameworkPropertyMetadata((double)-22.0));

		/// <summary>Identifies the <see cref="IntelliPromptCompletionList.IsPartialSelection"/> dependency property.</summary>
		public static readonly DependencyProperty			IsPartialSelectionProperty							= IsPartialSelectionPropertyKey.DependencyProperty;

		/// <summary>Identifies the <see cref="IntelliPromptCompletionList.ItemListItemContainerStyle"/> dependency property.</summary>
		public static readonly DependencyProperty			ItemListItemContainerStyleProperty					= DependencyProperty.Register("ItemListItemContainerStyle", typeof(Style), typeof(IntelliPromptCompletionList), new FrameworkPropertyMetadata(null as PropertyChangedCallback));

		/// <summary>Identifies the <see cref="IntelliPromptCompletionList.ItemListItemContainerStyleSelector"/> dependency property.</summary>
		public static readonly DependencyProperty			ItemListItemContainerStyleSelectorProperty			= DependencyProperty.Register("ItemListItemContainerStyleSelector", typeof(StyleSelector), typeof(IntelliPromptCompletionList), new FrameworkPropertyMetadata(null as PropertyChangedCallback));

		/// <summary>Identifies the <see cref="IntelliPromptCompletionList.ItemListItemTemplate"/> dependency property.</summary>
		public static readonly DependencyProperty			ItemListItemTemplateProperty						= DependencyProperty.Register("ItemListItemTemplate", typeof(DataTemplate), typeof(IntelliPromptCompletionList), new FrameworkPropertyMetadata(null as PropertyChangedCallback));

		/// <summary>Identifies the <see cref="IntelliPromptCompletionList.ItemListItemTemplateSelector"/> dependency property.</summary>
		public static readonly DependencyProperty			ItemListItemTemplateSelectorProperty				= DependencyProperty.Register("ItemListItemTemplateSelector", typeof(DataTemplateSelector), typeof(IntelliPromptCompletionList), new FrameworkPropertyMetadata(null as PropertyChangedCallback));

		/// <summary>Identifies the <see cref="IntelliPromptCompletionList.ItemListItemWidth"/> dependency property.</summary>
		public static readonly DependencyProperty			ItemListItemWidthProperty							= ItemListItemWidthPropertyKey.DependencyProperty;

		/// <summary>Identifies the <see cref="IntelliPromptCompletionList.NoItemsTemplate"/> dependency property.</summary>
		public static readonly DependencyProperty			NoItemsTemplateProperty								= DependencyProperty.Register("NoItemsTemplate", typeof(DataTemplate), typeof(IntelliPromptCompletionList), new FrameworkPropertyMetadata(null as PropertyChangedCallback));

		/// <summary>Identifies the <see cref="IntelliPromptCompletionList.Session"/> dependency property.</summary>
		public static readonly DependencyProperty			SessionProperty										= SessionPropertyKey.DependencyProperty;

		/// <summary>Identifies the <see cref="IntelliPromptCompletionList.TypedText"/> dependency property.</summary>
		public static readonly DependencyProperty			TypedTextProperty									= typedTextKey.DependencyProperty;

		/// <summary>Occurs after the SelectedItem has change.</summary>
		[Description("Occurs after the SelectedItem has change.")]
		internal event EventHandler							SelectedItemChanged;
		
		private Dictionary<ICompletionItem, double>			_itemWidthCache		 = new Dictionary<ICompletionItem, double>();

		/// <summary>
		/// Initializes static members of the <see cref="IntelliPromptCompletionList"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static IntelliPromptCompletionList() {
			// Override default IsTabStop
			Control.IsTabStopProperty.OverrideMetadata(typeof(IntelliPromptCompletionList), new FrameworkPropertyMetadata(false));

			// Specifies that the completion list element is enclosed inside of a focus scope
			FocusManager.IsFocusScopeProperty.OverrideMetadata(typeof(IntelliPromptCompletionList), new FrameworkPropertyMetadata(true));

			// Override default style key
			DefaultStyleKeyProperty.OverrideMetadata(typeof(IntelliPromptCompletionList), new FrameworkPropertyMetadata(typeof(IntelliPromptCompletionList)));

			// Focus should never occur on the outer IntelliPromptCompletionList control
			FocusableProperty.OverrideMetadata(typeof(IntelliPromptCompletionList), new FrameworkPropertyMetadata(false));

			// Register class handler for SelectionChanged event
			EventManager.RegisterClassHandler(typeof(IntelliPromptCompletionList), Selector.SelectionChangedEvent, new SelectionChangedEventHandler(OnSelectorSelectionChangedEvent));

			// Register command bindings
			CommandManager.RegisterClassCommandBinding(typeof(IntelliPromptCompletionList), new CommandBinding(IntelliPromptCommands.DeactivateFilters, OnDeactivateFiltersCommandExecuted));
			CommandManager.RegisterClassCommandBinding(typeof(IntelliPromptCompletionList), new CommandBinding(IntelliPromptCommands.ToggleFilters, OnToggleFiltersCommandExecuted));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="IntelliPromptCompletionList"/> class.
		/// </summary>
		/// <param name="session">An <see cref="ICompletionSession"/> representing a completion session.</param>
		/// <exception cref="ArgumentNullException"><i>session</i> is <see langword="null"/>.</exception>
		public IntelliPromptCompletionList(ICompletionSession session) {
			if (session == null) throw new ArgumentNullException("session");

			// Store the session
			this.Session = session;

			// Set up the items view source and enable filtering
			_itemsViewSource = new CollectionViewSource();
			_itemsViewSource.Source = session.Items;
			_itemsViewSource.View.Filter = new Predicate<object>(ItemsView_Filter);

			// Create the filter element
			this.FilterElement = this.CreateFilterElement();
		}

		/// <summary>
		/// Calculate the width of the item list
		/// </summary>
		private void CalculateItemsControlWidth() {
			if ((_itemListBox == null) || (_itemListBox.Items.Count == 0)) return;
			if ((_itemsViewSource == null) || (_itemsViewSource.View == null)) return;

			// Only needed when the item list is virtualizing
			if (!VirtualizingStackPanel.GetIsVirtualizing(_itemListBox)) return;

			double maximumItemWidth = 0;

			// Iterate through items to get max width
			foreach (ICompletionItem item in _itemsViewSource.View) {
				maximumItemWidth = Math.Max(maximumItemWidth, this.CalculateItemWidth(item));
			}

			// Set window actual width to maximum item width
			IntelliPromptCompletionList.SetItemListItemWidth(this, Math.Ceiling(maximumItemWidth));
		}
		
		/// <summary>
		/// Refreshes the filtered items and updates the layout of the item list box.
		/// </summary>
		internal void RefreshFilteredItems() {
			// Refresh the collection in case the filter uses item state
			_itemsViewSource.View.Refresh();

			// Measure the item list box so the SelectedItem can be updated
			if (_itemListBox != null) {
				_itemListBox.Measure(new Size(20000, 20000));
			}

			// Calculate the width of the items control, in case there are un-rendered items
			this.CalculateItemsControlWidth();
		}
		
		/// <summary>
		/// Creates the filter element.
		/// </summary>
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		private UIElement CreateFilterElement() {
			CompletionFilter allTabFilter = null;
			UIElement element = null;
			UIElement tabElement = null;

			List<CompletionFilter> toggleFilters = new List<CompletionFilter>();
			List<CompletionFilter> tabFilters = new List<CompletionFilter>();

			foreach (ICompletionFilter filter in this.Session.Filters) {
				CompletionFilter completionFilter = filter as CompletionFilter;
				if (completionFilter == null) continue;

				switch (completionFilter.DisplayMode) {
					case CompletionFilterDisplayMode.ToggleButton:
						toggleFilters.Add(completionFilter);
						break;
					case CompletionFilterDisplayMode.Tab:
						tabFilters.Add(completionFilter);
						break;
					case CompletionFilterDisplayMode.AllTab:
						if (allTabFilter == null) {
							// First one should be kept as the all filter
							allTabFilter = completionFilter;
							tabFilters.Add(completionFilter);
						} else {
							throw new ArgumentException(SR.GetString(SRName.ExOneAllTabFilter));
						}
						break;
				}
			}

			// Create toggle buttons and add them to the stack panel
			if (toggleFilters.Count > 0) {
				StackPanel togglePanel = new StackPanel { Orientation = Orientation.Horizontal };
				string lastGroupName = null;

				for (int i = 0; i < toggleFilters.Count; i++) {
					CompletionFilter filter = toggleFilters[i];

					// Separate groups of toggle buttons
					if ((togglePanel.Children.Count > 0) && (filter.GroupName != lastGroupName)) {
						Separator separator = new Separator();
						separator.SetBinding(StyleProperty, new Binding { Source = this, Path = new PropertyPath(FilterSeparatorStyleProperty) });
						togglePanel.Children.Add(separator);
					}

					lastGroupName = filter.GroupName;
					ToggleButton toggleButton = new ToggleButton {
						Command = IntelliPromptCommands.ToggleFilters,
						CommandParameter = filter.Key,
						CommandTarget = this,
						Content = filter.Content,
						Focusable = false,
						IsChecked = !filter.IsActive,
						IsTabStop = false,
						Margin = new Thickness(1, 1, 0, 1),
						ToolTip = filter.ToolTip
					};
					toggleButton.SetBinding(StyleProperty, new Binding { Source = this, Path = new PropertyPath(FilterToggleButtonStyleProperty) });
					togglePanel.Children.Add(toggleButton);

					// The last button gets an even margin
					if (i == toggleFilters.Count - 1)
						toggleButton.Margin = new Thickness(1);
				}

				Border scopeMemberBorder = new Border { BorderThickness = new Thickness(0, 1, 0, 0) };
				scopeMemberBorder.Child = togglePanel;
				scopeMemberBorder.Padding = new Thickness(1);
				scopeMemberBorder.SetBinding(Control.BorderBrushProperty, new Binding { Source = this, Path = new PropertyPath(Control.BorderBrushProperty) });
				element = scopeMemberBorder;
			}
			
			// Create tabs
			if (tabFilters.Count > 0) {
				if (allTabFilter == null)
					throw new ArgumentException(SR.GetString(SRName.ExNoAllTabFilter));

				ListBox tabPanel = new TabPanelListBox { Focusable = false, IsTabStop = false };
				tabPanel.SetBinding(StyleProperty, new Binding { Source = this, Path = new PropertyPath(FilterTabPanelStyleProperty) });
				tabPanel.Loaded += OnTabPanelLoaded;

				foreach (CompletionFilter filter in tabFilters) {
					ListBoxItem tabPanelItem = new ListBoxItem {
						Content = filter.Content,
						Tag = filter,
						ToolTip = filter.ToolTip
					};
					tabPanel.Items.Add(tabPanelItem);
				}
				
				// Add TabPanel to panel
				Border memberBorder = new Border { BorderThickness = new Thickness(0, 1, 0, 0) };
				memberBorder.Child = tabPanel;
				memberBorder.SetBinding(Control.BorderBrushProperty, new Binding {Source = this, Path = new PropertyPath(Control.BorderBrushProperty)});
				tabElement = memberBorder;
			}

			if (element == null) return tabElement;
			if (tabElement == null) return element;

			StackPanel outerPanel = new StackPanel();
			outerPanel.Children.Add(element);
			outerPanel.Children.Add(tabElement);
			return outerPanel;
		}

		private void DeactivateFilters() {
			// Deactivate filters
			foreach (ICompletionFilter filter in this.Session.Filters)
				filter.IsActive = false;

			// Force the list to refresh
			this.RefreshFilteredItems();
		}
		
		/// <summary>
		/// Returns the first item container in the list box that matches a completion item.
		/// </summary>
		/// <param name="item">The item that defines the list box item.</param>
		/// <returns>One of <see cref="ListBoxItem"/> or <see langword="null"/>.</returns>
		internal ListBoxItem GetItemContainer(ICompletionItem item) {
			if (_itemListBox != null)
				return _itemListBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
			return null;
		}
		
		/// <summary>
		/// Returns a value indicating the width of a completion item in the list box.
		/// </summary>
		/// <param name="item">A <see cref="ICompletionItem"/> object.</param>
		/// <returns>A <see cref="double"/> value.</returns>
		/// <exception cref="ArgumentNullException"><i>item</i> is <see langword="null"/>.</exception>
		private double CalculateItemWidth(ICompletionItem item) {
			if (item == null) throw new ArgumentNullException("item");
			
			// Check if the item was previously cached and return it if so
			double result;
			if (_itemWidthCache.TryGetValue(item, out result)) return result;

			// Use the template of the item list box to calculate the actual width
			ListBoxItem listBoxItem = new ListBoxItem {
				Style = this.ItemListItemContainerStyle,
				ContentTemplate = this.ItemListItemTemplate,
				ContentTemplateSelector = this.ItemListItemTemplateSelector,
				Content = item
			};
			listBoxItem.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
			result = listBoxItem.DesiredSize.Width;
			listBoxItem.Content = null;  // release the measured item
			
			_itemWidthCache[item] = result;
			return result;
		}
		
		private static void OnDeactivateFiltersCommandExecuted(object sender, ExecutedRoutedEventArgs e) {
			IntelliPromptCompletionList list = (IntelliPromptCompletionList)sender;
			list.DeactivateFilters();
		}

		/// <summary>
		/// Determines whether an item should be shown in the filtered item list.
		/// </summary>
		/// <param name="obj">The item to examine.</param>
		/// <returns>
		/// <see langword="true"/> if the item should be shown; otherwise, <see langword="false"/>.
		/// </returns>
		private bool ItemsView_Filter(object obj) {
			// Verify that the item is a ICompletionItem
			ICompletionItem item = obj as ICompletionItem;
			if (item == null) return false;
			
			// Hide items that don't match the typed text, when unmatched items may be filtered
			if (this.Session.CanFilterUnmatchedItems) {
				if (_typedTextFilter == null)
					_typedTextFilter = new TypedTextCompletionFilter();
				if (_typedTextFilter.Filter(this.Session, item))
					return false;
			}
			
			if (this.Session.Filters == null)
				return false;

			// Step through filters for this item
			foreach (ICompletionFilter filter  in  this.Session.Filters) {
				if (filter.IsActive &&
					filter.Filter(this.Session, item))
					return false;
			}
			
			// Show the item
			return true;
		}
		
		private void OnItemListBoxMouseDoubleClick(object sender, MouseButtonEventArgs e) {
			if (this.SelectedItem != null)
				this.Session.Commit();
		}

		private void OnItemListBoxPreviewMouseDown(object sender, MouseButtonEventArgs e) {
			// Get the item that was clicked
			Visual visual = e.OriginalSource as Visual;
			if (visual == null) return;

			// Close tip when the scrollbar is clicked
			if (VisualTreeHelperExtended.GetCurrentOrAncestor(visual, typeof(ScrollBar)) != null) {
				this.Session.CloseDescriptionTip();
				return;
			}

			ListBoxItem listBoxItem = VisualTreeHelperExtended.GetCurrentOrAncestor(visual, typeof(ListBoxItem)) as ListBoxItem;
			if (listBoxItem == null) return;
			
			// Set partial state
			if (listBoxItem.IsSelected) {
				if (GetIsPartialSelection(listBoxItem)) {
					this.Session.Selection = new CompletionSelection(this.SelectedItem, CompletionSelectionState.Full);
				}
			}
		}

		private void OnItemListBoxPreviewMouseUp(object sender, MouseButtonEventArgs e) {
			// Get the element that was clicked
			Visual visual = e.OriginalSource as Visual;
			if (visual == null) return;
			if (VisualTreeHelperExtended.GetCurrentOrAncestor(visual, typeof(ScrollBar)) != null) {
				this.Session.RestartDescriptionTipTimer();
			}
		}

		private void OnItemListBoxPreviewMouseWheel(object sender, MouseWheelEventArgs e) {
			this.Session.RestartDescriptionTipTimer();
		}

		/// <summary>
		/// Handles the SelectionChanged event for the item list.
		/// </summary>
		private void OnItemListBoxSelectionChanged(object sender, SelectionChangedEventArgs e) {
			// If there is a keyboard event to blame, it's keeping focus on the view so
			// people can type away and the list will update passively
			if (this.IsKeyboardFocusWithin) {
				if (null != this.Session.View) {
					this.Session.View.Focus();
				}
			}
			
			// Trigger SelectedItemChanged event, unless it is suspended while the template is applied
			if (!_isTemplateApplied)
				if (null != this.SelectedItemChanged) {
					this.SelectedItemChanged(this, e);
				}
		}

		private static void OnSelectorSelectionChangedEvent(object sender, SelectionChangedEventArgs e) {
			IntelliPromptCompletionList list = sender as IntelliPromptCompletionList;
			TabPanelListBox tabPanel = e.OriginalSource as TabPanelListBox;
			if ((null == list) || (null == tabPanel)) return;
			
			// Toggle tabs
			if (tabPanel.SelectedItem != null) {
				// Build up filter keys to select
				CompletionFilter filter = ((ListBoxItem)tabPanel.SelectedItem).Tag as CompletionFilter;
				if (filter == null) return;

				StringBuilder filterKeysBuilder = new StringBuilder();
				
				// Cycle tagged tabs
				foreach (ListBoxItem tabPanelItem in tabPanel.Items) {
					CompletionFilter tabFilter = tabPanelItem.Tag as CompletionFilter;
					if ((tabFilter == null) || (tabFilter.DisplayMode != CompletionFilterDisplayMode.Tab)) continue;

					if (filterKeysBuilder.Length > 0) {
						filterKeysBuilder.Append(",");
					}
					filterKeysBuilder.Append((tabFilter == filter ? "+" : "-") + tabFilter.Key);
				}
						
				// Raise the command
				IntelliPromptCommands.ToggleFilters.Execute(filterKeysBuilder.ToString(), list);
			}
		}
		
		private static void OnToggleFiltersCommandExecuted(object sender, ExecutedRoutedEventArgs e) {
			IntelliPromptCompletionList list = (IntelliPromptCompletionList)sender;
			string parameters = (e.Parameter != null ? e.Parameter.ToString() : string.Empty);

			// Perform filtering
			list.ToggleFilters(parameters.Split(','));
		}
		
		/// <summary>
		/// Raises a key event on the item list box.
		/// </summary>
		/// <param name="e">A <see cref="KeyEventArgs"/> that contains the event data.</param>
		internal void RaiseKeyEventToItemListBox(KeyEventArgs e) {
			if (_itemListBox != null)
				_itemListBox.RaiseEvent(e);
		}
		
		/// <summary>
		/// Scrolls the specified completion item into view using the scrollbars, if necessary.
		/// </summary>
		/// <param name="item">A <see cref="ICompletionItem"/> object.</param>
		private void ScrollItemIntoView(ICompletionItem item) {
			if ((_itemListBox == null) || (item == null)) return;

			// Delay the scrolling until the list box has been laid out
			_itemListBox.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new DispatcherOperationCallback(delegate {
				if (_itemListBox.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated) {
					// Receive the position of the item and the visible range
					int itemPosition = _itemListBox.Items.IndexOf(item);
					ScrollViewer scrollViewer = VisualTreeHelperExtended.GetDescendant(_itemListBox, typeof(ScrollViewer), 0) as ScrollViewer;
					if (scrollViewer != null) {
						int minVisibleIndex = (int)scrollViewer.VerticalOffset;
						if ((minVisibleIndex >= 0) && (minVisibleIndex < _itemListBox.Items.Count)) {
							if (itemPosition < minVisibleIndex) {
								// Scroll up
								scrollViewer.ScrollToVerticalOffset(itemPosition);
								return null;
							}

							// Determine what index is currently visible at the bottom
							int numberOfVisibleRows = (int)scrollViewer.ViewportHeight;
							if (itemPosition >= minVisibleIndex + numberOfVisibleRows) {
								// Scroll down
								scrollViewer.ScrollToVerticalOffset(Math.Max(0, itemPosition - Math.Max(0, numberOfVisibleRows - 1)));
								return null;
							}
						}
					}
				}

				_itemListBox.ScrollIntoView(item);
				return null;
			}), null);
		}
		
		#region FilteredItems Property

		/// <summary>
		/// Gets the filtered items collection view.
		/// </summary>
		/// <value>An <see cref="ICollectionView"/> object.</value>
		public ICollectionView FilteredItems {
			get { return _itemsViewSource.View; }
		}
		
		#endregion
		
		#region FilterElement Property

		/// <summary>
		/// Gets or sets the element that represents the filters.
		/// </summary>
		/// <value>An <see cref="UIElement"/> object.</value>
		public UIElement FilterElement {
			get { return (UIElement)this.GetValue(IntelliPromptCompletionList.FilterElementProperty); }
			set { this.SetValue(IntelliPromptCompletionList.FilterElementProperty, value); }
		}

		#endregion

		#region FilterSeparatorStyle Property

		/// <summary>
		/// Gets or sets the style used to draw a separator in the filter pane.
		/// </summary>
		/// <value>A <see cref="Style"/> object.</value>
		public Style FilterSeparatorStyle {
			get { return (Style)this.GetValue(FilterSeparatorStyleProperty); }
			set { this.SetValue(FilterSeparatorStyleProperty, value); }
		}

		#endregion

		#region FilterTabPanelStyle Property

		/// <summary>
		/// Gets or sets the style used to draw tabs for the filter panel.
		/// </summary>
		/// <value>A <see cref="Style"/> object.</value>
		public Style FilterTabPanelStyle {
			get { return (Style)this.GetValue(FilterTabPanelStyleProperty); }
			set { this.SetValue(FilterTabPanelStyleProperty, value); }
		}

		#endregion

		#region FilterToggleButtonStyle Property

		/// <summary>
		/// Gets or sets the style used to draw buttons for the filter panel.
		/// </summary>
		/// <value>A <see cref="Style"/> object.</value>
		public Style FilterToggleButtonStyle {
			get { return (Style)this.GetValue(FilterToggleButtonStyleProperty); }
			set { this.SetValue(FilterToggleButtonStyleProperty, value); }
		}

		#endregion

		#region HorizontalOffset Property

		/// <summary>
		/// Gets or sets the horizontal offset by which the list box should be shifted.
		/// </summary>
		/// <value>A <see cref="double"/> value.</value>
		public double HorizontalOffset {
			get { return (double)this.GetValue(HorizontalOffsetProperty); }
			set { this.SetValue(HorizontalOffsetProperty, value); }
		}
		
		#endregion
		
		#region IsPartialSelection Attached Property

		/// <summary>
		/// Returns the value of the IsPartialSelection attached property for a specified <see cref="System.Windows.Controls.ListBox"/>.
		/// </summary>
		/// <param name="obj">The <see cref="System.Windows.Controls.ListBox"/> from which the property value is read.</param>
		/// <returns><see langword="true"/> if the value is in a partial selection state; otherwise, <see langword="false"/>.</returns>
		/// <exception cref="ArgumentNullException"><i>obj</i> is <see langword="null"/>.</exception>
		[AttachedPropertyBrowsableForType(typeof(ListBox))]
		public static bool GetIsPartialSelection(DependencyObject obj) {
			if (obj == null) throw new ArgumentNullException("obj");
			return (bool)obj.GetValue(IsPartialSelectionProperty);
		}

		/// <summary>
		/// Sets the value of the IsPartialSelection attached property for a specified <see cref="System.Windows.Controls.ListBox"/>.
		/// </summary>
		/// <param name="obj">The <see cref="System.Windows.Controls.ListBox"/> to which the attached property is written.</param>
		/// <param name="value"><see langword="true"/> if the value is in a partial selection state; otherwise, <see langword="false"/>.</param>
		/// <exception cref="ArgumentNullException"><i>obj</i> is <see langword="null"/>.</exception>
		private static void SetIsPartialSelection(DependencyObject obj, bool value) {
			if (obj == null) throw new ArgumentNullException("obj");
			obj.SetValue(IsPartialSelectionPropertyKey, value);
		}

		#endregion

		#region ItemListItemContainerStyle Property

		/// <summary>
		/// Gets or sets the style used to draw an item container in the item list.
		/// </summary>
		/// <value>A <see cref="Style"/> object.</value>
		public Style ItemListItemContainerStyle {
			get { return (Style)this.GetValue(IntelliPromptCompletionList.ItemListItemContainerStyleProperty); }
			set { this.SetValue(IntelliPromptCompletionList.ItemListItemContainerStyleProperty, value); }
		}

		#endregion

		#region ItemListItemContainerStyleSelector Property

		/// <summary>
		/// Gets or sets a custom style chooser that provides style logic for the generated container of each item.
		/// </summary>
		/// <value>A <see cref="StyleSelector"/> object.</value>
		public StyleSelector ItemListItemContainerStyleSelector {
			get { return (StyleSelector)this.GetValue(IntelliPromptCompletionList.ItemListItemContainerStyleSelectorProperty); }
			set { this.SetValue(IntelliPromptCompletionList.ItemListItemContainerStyleSelectorProperty, value); }
		}

		#endregion

		#region ItemListItemTemplate Property

		/// <summary>
		/// Gets or sets the data template used to display each completion item in the item list.
		/// </summary>
		/// <value>An <see cref="DataTemplate"/> object.</value>
		public DataTemplate ItemListItemTemplate {
			get { return (DataTemplate)this.GetValue(IntelliPromptCompletionList.ItemListItemTemplateProperty); }
			set { this.SetValue(IntelliPromptCompletionList.ItemListItemTemplateProperty, value); }
		}

		#endregion

		#region ItemListItemTemplateSelector Property

		/// <summary>
		/// Gets or sets a templateselector that provides custom logic for choosing the DataTemplate to use for the content of each completion item.
		/// </summary>
		/// <value>A <see cref="System.Windows.Controls.DataTemplateSelector"/> object.</value>
		public DataTemplateSelector ItemListItemTemplateSelector {
			get { return (DataTemplateSelector)this.GetValue(IntelliPromptCompletionList.ItemListItemTemplateSelectorProperty); }
			set { this.SetValue(IntelliPromptCompletionList.ItemListItemTemplateSelectorProperty, value); }
		}

		#endregion

		#region ItemListItemWidth Attached Property
		
		/// <summary>
		/// Returns the value of the ItemListItemWidth attached property for a specified <see cref="DependencyObject"/>.
		/// </summary>
		/// <param name="obj">The <see cref="DependencyObject"/> from which the property value is read.</param>
		/// <returns>A <see cref="double"/> value.</returns>
		/// <exception cref="ArgumentNullException"><i>obj</i> is <see langword="null"/>.</exception>
		public static double GetItemListItemWidth(DependencyObject obj) {
			if (obj == null) throw new ArgumentNullException("obj");
			return (double)obj.GetValue(ItemListItemWidthProperty);
		}
		
		/// <summary>
		/// Sets the value of the ItemListItemWidth attached property for a specified <see cref="DependencyObject"/>.
		/// </summary>
		/// <param name="obj">The <see cref="DependencyObject"/> to which the attached property is written.</param>
		/// <param name="value">A <see cref="double"/> value.</param>
		/// <exception cref="ArgumentNullException"><i>obj</i> is <see langword="null"/>.</exception>
		private static void SetItemListItemWidth(DependencyObject obj, double value) {
			if (obj == null) throw new ArgumentNullException("obj");
			obj.SetValue(ItemListItemWidthPropertyKey, value);
		}
		
		#endregion

		#region NoItemsTemplate Property

		/// <summary>
		/// Gets or sets the data template used to display the no items content in the item list.
		/// </summary>
		/// <value>A <see cref="DataTemplate"/> object.</value>
		public DataTemplate NoItemsTemplate {
			get { return (DataTemplate)this.GetValue(IntelliPromptCompletionList.NoItemsTemplateProperty); }
			set { this.SetValue(IntelliPromptCompletionList.NoItemsTemplateProperty, value); }
		}

		#endregion

		#region OnApplyTemplate Method

		/// <summary>
		/// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();

			// Unhook old events
			if (_itemListBox != null) {
				_itemListBox.MouseDoubleClick -= this.OnItemListBoxMouseDoubleClick;
				_itemListBox.PreviewMouseDown  -= this.OnItemListBoxPreviewMouseDown;
				_itemListBox.PreviewMouseUp -= this.OnItemListBoxPreviewMouseUp;
				_itemListBox.PreviewMouseWheel -= this.OnItemListBoxPreviewMouseWheel;
				_itemListBox.SelectionChanged -= this.OnItemListBoxSelectionChanged;
			}

			// Get the template member
			_itemListBox = this.GetTemplateChild(ItemListBoxPartName) as ListBox;
			if (_itemListBox == null) return;
			
			// Hook events
			_itemListBox.MouseDoubleClick += this.OnItemListBoxMouseDoubleClick;
			_itemListBox.PreviewMouseDown  += this.OnItemListBoxPreviewMouseDown;
			_itemListBox.PreviewMouseUp += this.OnItemListBoxPreviewMouseUp;
			_itemListBox.PreviewMouseWheel += this.OnItemListBoxPreviewMouseWheel;
			_itemListBox.SelectionChanged += this.OnItemListBoxSelectionChanged;

			_isTemplateApplied = true;
			try {
				if (this.Session.Selection != null) {
					// Restore the session's selection
					this.ApplySelection(this.Session.Selection);
				} else {
					// Use the list box selection as a partial selection
					ICompletionItem matchItemSelection = _itemListBox.SelectedItem as ICompletionItem;
					if (matchItemSelection != null)
						this.Session.Selection = new CompletionSelection(matchItemSelection, CompletionSelectionState.Partial);
				}
			} finally {
				_isTemplateApplied = false;
			}

			// Clear template store item
			_itemWidthCache.Clear();

			// Recalculate total list width
			this.CalculateItemsControlWidth();
		}

		#endregion

		#region OnPreviewMouseUp Method

		/// <summary>
		/// Override of the <see cref="UIElement.OnPreviewMouseUp"/> method.
		/// </summary>
		/// <param name="e">A <see cref="MouseButtonEventArgs"/> object that contains the event data.</param>
		protected override void OnPreviewMouseUp(MouseButtonEventArgs e) {
			// Let base do it's thing
			base.OnPreviewMouseUp(e);

			// Return the focus to the view to continue key input
			if (this.IsKeyboardFocusWithin) {
				if (null != this.Session.View) {
					this.Session.View.Focus();
				}
			}
		}
		
		#endregion
		
		#region Session Property

		/// <summary>
		/// Gets an associated session.
		/// </summary>
		/// <value>An <see cref="ICompletionSession"/> object.</value>
		public ICompletionSession Session {
			get { return (ICompletionSession)this.GetValue(IntelliPromptCompletionList.SessionProperty); }
			private set { this.SetValue(IntelliPromptCompletionList.SessionPropertyKey, value); }
		}

		/// <summary>
		/// Returns the value of the Session attached property for a specified <see cref="DependencyObject"/>.
		/// </summary>
		/// <param name="obj">The <see cref="DependencyObject"/> from which the property value is read.</param>
		/// <returns>An <see cref="ICompletionSession"/> object.</returns>
		/// <exception cref="ArgumentNullException"><i>obj</i> is <see langword="null"/>.</exception>
		public static ICompletionSession GetSession(DependencyObject obj) {
			if (obj == null) throw new ArgumentNullException("obj");
			return (ICompletionSession)obj.GetValue(IntelliPromptCompletionList.SessionProperty);
		}

		/// <summary>
		/// Sets the value of the Session attached property for a specified <see cref="DependencyObject"/>.
		/// </summary>
		/// <param name="obj">The <see cref="DependencyObject"/> to which the attached property is written.</param>
		/// <param name="value">An <see cref="ICompletionSession"/> object.</param>
		/// <exception cref="ArgumentNullException"><i>obj</i> is <see langword="null"/>.</exception>
		private static void SetSession(DependencyObject obj, ICompletionSession value) {
			if (obj == null) throw new ArgumentNullException("obj");
			obj.SetValue(IntelliPromptCompletionList.SessionPropertyKey, value);
		}
		
		#endregion

		#region TypedText Attached Property

		/// <summary>
		/// Returns the value of the TypedText attached property for a specified <see cref="DependencyObject"/>.
		/// </summary>
		/// <param name="obj">The <see cref="DependencyObject"/> from which the property value is read.</param>
		/// <returns>A <see cref="string"/> value.</returns>
		/// <exception cref="ArgumentNullException"><i>obj</i> is <see langword="null"/>.</exception>
		public static string GetTypedText(DependencyObject obj) {
			if (obj == null) throw new ArgumentNullException("obj");
			return (string)obj.GetValue(IntelliPromptCompletionList.TypedTextProperty);
		}

		/// <summary>
		/// Sets the value of the TypedText attached property for a specified <see cref="DependencyObject"/>.
		/// </summary>
		/// <param name="obj">The <see cref="DependencyObject"/> to which the attached property is written.</param>
		/// <param name="value">A <see cref="string"/> value.</param>
		/// <exception cref="ArgumentNullException"><i>obj</i> is <see langword="null"/>.</exception>
		internal static void SetTypedText(DependencyObject obj, string value) {
			if (obj == null) throw new ArgumentNullException("obj");
			obj.SetValue(IntelliPromptCompletionList.typedTextKey, value);
		}
		
		#endregion
		
		#region SelectedItem Property
		
		/// <summary>
		/// Gets the currently selected item in the list.
		/// </summary>
		internal ICompletionItem SelectedItem {
			get {
				if (_itemListBox != null) {
					return _itemListBox.SelectedItem as ICompletionItem;
				}
				return null;
			}
		}

		/// <summary>
		/// Sets the current selection.
		/// </summary>
		/// <param name="selection">A <see cref="CompletionSelection"/> object or <see langword="null"/>.</param>
		internal void ApplySelection(CompletionSelection selection) {
			if ((_itemListBox == null) ||
			    (selection == null)) return;
			SetIsPartialSelection(_itemListBox, selection.State == CompletionSelectionState.Partial);
			_itemListBox.SelectedItem = selection.Item;
			this.ScrollItemIntoView(selection.Item);
		}

		#endregion

		#region SelectNextItem Method

		/// <summary>
		/// Moves the selection down one row.
		/// </summary>
		internal void SelectNextItem() {
			if (_itemListBox == null) return;
			if (_itemListBox.SelectedIndex >= _itemListBox.Items.Count - 1) return;
			_itemListBox.SelectedIndex += 1;
		}

		#endregion

		#region SelectPreviousItem Method

		/// <summary>
		/// Moves the selection up one row.
		/// </summary>
		internal void SelectPreviousItem() {
			if (_itemListBox == null) return;
			if (_itemListBox.SelectedIndex <= 0) return;
			_itemListBox.SelectedIndex -= 1;
		}

		#endregion

		#region ToggleFilters Method

		/// <summary>
		/// Toggles filters for the list.
		/// </summary>
		/// <param name="filterKeys">An array of filter keys.</param>
		private void ToggleFilters(string[] filterKeys) {
			Dictionary<string, char> dictionary = new Dictionary<string, char>();
			string filterKey;
			char modifierChar;
			
			// Create a dictionary of filter keys
			if (filterKeys != null) {
				foreach (string rawKey in filterKeys) {
					if (rawKey == null) continue;

					filterKey = rawKey.Trim();
					modifierChar = '\0';
					
					if (filterKey.StartsWith("+", StringComparison.Ordinal)) {
						modifierChar = '+';
						filterKey = filterKey.Substring(1);
					}
					if (filterKey.StartsWith("-", StringComparison.Ordinal)) {
						modifierChar = '-';
						filterKey = filterKey.Substring(1);
					}
					
					if (filterKey.Length > 0)
						dictionary[filterKey] = modifierChar;
				}
			}
	
			// Cycle filters
			foreach (ICompletionFilter filter in this.Session.Filters) {
				char matchedModifierChar;
				if (dictionary.TryGetValue(filter.Key, out matchedModifierChar)) {
					switch (matchedModifierChar) {
						case '+':
							filter.IsActive = true;
							break;
						case '-':
							filter.IsActive = false;
							break;
						default:
							filter.IsActive = !filter.IsActive;
							break;
					}
				}
			}

			// Force the list to refresh
			this.RefreshFilteredItems();
		}
		
		#endregion

		#region TabPanelLoaded Event

		private static void OnTabPanelLoaded(object sender, RoutedEventArgs e) {
			ListBox tabPanel = sender as ListBox;
			tabPanel.Dispatcher.BeginInvoke(DispatcherPriority.Send, new DispatcherOperationCallback(delegate {
				if (tabPanel.SelectedIndex == -1) {
					tabPanel.SelectedIndex = 0;
				}
				return null;
			}), null);
		}
		
		#endregion

		/// <summary>
		/// Represents a <see cref="ListBox"/> that is geared toward showing tabs.
		/// </summary>
		private class TabPanelListBox : ListBox {
			/// <summary>
			/// Initializes a new instance of the <see cref="TabPanelListBox"/> class.
			/// </summary>
			public TabPanelListBox() {
			}
		}
	}
}
