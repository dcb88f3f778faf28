using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {
	
	/// <summary>
	/// Represents a grid that is able to present all the items of a <see cref="SlottedItemsControl"/> in left, center, and right slots.
	/// </summary>
	/// <remarks>This class supports the internal WPF framework infrastructure and is not intended to be used directly from your code.</remarks>
	[System.ComponentModel.DesignTimeVisible(false)]
	public class SlottedItemsPresenter : Grid {

		// Fields
		private SlottedItemsControl owner = null;
		private Panel leftPanel = null;
		private Panel centerPanel = null;
		private Panel rightPanel = null;
		private ScrollViewer scrollViewer = null;

		// Bindings
		private static Binding bindingMarginLeft = null;
		private static Binding bindingMargin = null;
		private static Binding bindingHorizontalAlignment = null;
		private static Binding bindingMarginRight = null;
		
		// Static Constructor
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static SlottedItemsPresenter() {

			// Setup bindings
			RelativeSource templatedParent = new RelativeSource();
			templatedParent.AncestorType = typeof(SlottedItemsControl);

			Binding bindingMarginLeft = new Binding("LeftSlotMargin");
			bindingMarginLeft.RelativeSource = templatedParent;
			SlottedItemsPresenter.bindingMarginLeft = bindingMarginLeft;

			Binding bindingMargin = new Binding("CenterSlotMargin");
			bindingMargin.RelativeSource = templatedParent;
			SlottedItemsPresenter.bindingMargin = bindingMargin;

			Binding bindingMarginRight = new Binding("CenterSlotHorizontalAlignment");
			bindingMarginRight.RelativeSource = templatedParent;
			SlottedItemsPresenter.bindingHorizontalAlignment = bindingMarginRight;

			Binding bindingMarginContent = new Binding("RightSlotMargin");
			bindingMarginContent.RelativeSource = templatedParent;
			SlottedItemsPresenter.bindingMarginRight = bindingMarginContent;

		}
		
		/// <summary>
		/// Initializes a new instance of the SlottedItemsPresenter class.
		/// </summary>
		public SlottedItemsPresenter() {
			// Setup children
			
			// Left/Center/Right
			this.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
			this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
			this.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
		}

		/// <summary>
		/// Creates the left panel, if needed.
		/// </summary>
		private void EnsureLeftPanel() {
			if (this.leftPanel != null) return;

			this.leftPanel = new CustomStackPanel();
			((StackPanel)this.leftPanel).Orientation = Orientation.Horizontal;
			this.leftPanel.SetBinding(Panel.MarginProperty, bindingMarginLeft);
			Grid.SetColumn(this.leftPanel, 0);
			this.Children.Insert(0, this.leftPanel);
		}

		/// <summary>
		/// Creates the center panel, if needed, wrapping it in a scroll viewer when the owner is scrollable.
		/// </summary>
		private void EnsureCenterPanel() {
			if (this.centerPanel != null) return;

			this.centerPanel = new CustomStackPanel();
			((StackPanel)this.centerPanel).Orientation = Orientation.Horizontal;
			FrameworkElement item = this.centerPanel;

			if (this.owner.IsScrollable) {
				ScrollViewer viewer = new SimpleScrollViewer();
				viewer.Focusable = false;
				viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
				viewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
				viewer.Content = new ScrollSnapper(viewer) { Child = this.centerPanel };
				this.ScrollViewer = viewer;
				item = viewer;
			}

			item.SetBinding(FrameworkElement.HorizontalAlignmentProperty, bindingHorizontalAlignment);
			item.SetBinding(FrameworkElement.MarginProperty, bindingMargin);
			Grid.SetColumn(item, 1);

			if (this.Children.Count == 2)
				this.Children.Insert(1, item);
			else if ((this.Children.Count == 1) && (this.rightPanel != null))
				this.Children.Insert(0, item);
			else
				this.Children.Add(item);
		}
		
		/// <summary>
		/// Creates the right panel, if needed.
		/// </summary>
		private void EnsureRightPanel() {
			if (this.rightPanel != null) return;
			this.rightPanel = new CustomStackPanel();
			((StackPanel)this.rightPanel).Orientation = Orientation.Horizontal;
			this.rightPanel.SetBinding(Panel.MarginProperty, bindingMarginRight);
			Grid.SetColumn(this.rightPanel, 2);
			this.Children.Add(this.rightPanel);
		}

		/// <summary>
		/// Called when the owner has been set.
		/// </summary>
		/// <remarks>This member supports the internal infrastructure and is not intended to be called directly from your code.</remarks>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", MessageId = "owner")]
		internal void OnOwnerChanged(SlottedItemsControl owner) {
			if (this.owner != null) this.UnregisterEventListeners();
			this.owner = owner;
			if (this.owner == null) return;

			INotifyCollectionChanged items = this.owner.ConsolidatedItems;
			if (items != null)
				items.CollectionChanged += new NotifyCollectionChangedEventHandler(OnOwnerItemsCollectionChanged);
			this.UpdateChildren();
		}
		
		/// <summary>
		/// Called when the ConsolidatedItems collection for the Owner has changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The event arguments (System.Collections.Specialized.NotifyCollectionChangedEventArgs).</param>
		/// <remarks>This member supports the internal infrastructure and is not intended to be called directly from your code.</remarks>
		private void OnOwnerItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			switch (e.Action) {
				case NotifyCollectionChangedAction.Add:
				case NotifyCollectionChangedAction.Remove:
				case NotifyCollectionChangedAction.Replace:
				case NotifyCollectionChangedAction.Move:
				case NotifyCollectionChangedAction.Reset:
					this.UpdateChildren();
					break;
			}
		}

		/// <summary>
		/// Updates all the children.
		/// </summary>
		private void UpdateChildren() {
			// Clear panels
			if (this.leftPanel != null) this.leftPanel.Children.Clear();
			if (this.centerPanel != null) this.centerPanel.Children.Clear();
			if (this.rightPanel != null) this.rightPanel.Children.Clear();

			// Exit if no owner specified
			if (this.owner == null) return;

			// Iterate through ConsolidatedItems and recreate our children
			foreach (object item in this.owner.ConsolidatedItems) {
				UIElement itemUIElement = item as UIElement;
				
				// Put a normal child in a content presenter
				if (itemUIElement == null)
					itemUIElement = new ContentPresenter() { Content = item };
				
				// LEFT/CENTER/RIGHT: Get placement
				ItemPlacementSlot itemPlacement = SlottedItemsControl.GetItemPlacementSlot(itemUIElement);
				
				switch (itemPlacement) {
					case ItemPlacementSlot.Left:
						this.EnsureLeftPanel();
						this.leftPanel.Children.Add(itemUIElement);
						break;
					case ItemPlacementSlot.Center:
						this.EnsureCenterPanel();
						this.centerPanel.Children.Add(itemUIElement);
						break;
					case ItemPlacementSlot.Right:
						this.EnsureRightPanel();
						this.rightPanel.Children.Add(itemUIElement);
						break;
				}

			}
		}
		
		/// <summary>
		/// Detaches from the owner's items and clears the children.
		/// </summary>
		/// <remarks>This member supports the internal infrastructure and is not intended to be called directly from your code.</remarks>
		internal void UnregisterEventListeners() {
			if (this.owner != null) {
				INotifyCollectionChanged items = this.owner.ConsolidatedItems;
				if (items != null)
					items.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnOwnerItemsCollectionChanged);
				this.owner = null;
				this.UpdateChildren();
			}
		}

		internal ScrollViewer ScrollViewer
		{
			get
			{
				return this.scrollViewer;
			}
			private set
			{
				this.scrollViewer = value;
			}
		}

		/// <summary>
		/// Returns an automation peer for use by the WPF automation infrastructure.
		/// </summary>
		/// <returns>A new SlottedItemsPresenterAutomationPeer object.</returns>
		protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer() {
			return new QuaneniaSoftware.Windows.Controls.Editors.Automation.Peers.SlottedItemsPresenterAutomationPeer(this);
		}

		// Allows a null logical parent
		private class CustomStackPanel : StackPanel 	{

			protected override UIElementCollection CreateUIElementCollection(FrameworkElement logicalParent) {
				return base.CreateUIElementCollection(null);
			}

			protected override IEnumerator LogicalChildren {
				get { return null; }
			}

		}

		// Snaps the ScrollViewer
		private class ScrollSnapper : Decorator
		{
			private ScrollViewer host;

			static ScrollSnapper()
			{
				EventManager.RegisterClassHandler(typeof(ScrollSnapper), FrameworkElement.RequestBringIntoViewEvent, new RequestBringIntoViewEventHandler(OnRequestBringIntoView));
			}
			public ScrollSnapper(ScrollViewer host)
			{
				if (host == null)
					throw new ArgumentNullException("host");
				this.host = host;
				this.SnapScrollOffset();
			}
			protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
			{
				if (!(bool)e.NewValue)
					this.SnapScrollOffset();
				base.OnIsKeyboardFocusWithinChanged(e);
			}
			private static void OnRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
			{
				ScrollSnapper snapper = sender as ScrollSnapper;
				if (snapper != null)
					snapper.SnapScrollOffset();
			}
			private void SnapScrollOffset()
			{
				if (HorizontalAlignment.Right == this.host.HorizontalAlignment) 
					this.host.ScrollToRightEnd();
				else
					this.host.ScrollToLeftEnd();
			}
		}
	}
}
