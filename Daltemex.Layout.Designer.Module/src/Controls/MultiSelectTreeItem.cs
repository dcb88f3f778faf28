/*
 * Serves as the item container for a MultiSelectTree and routes selection, expansion and sorting
 * between each item and that tree. A click calls Select, which asks the tree to change selection
 * for the item's data object unless the tree says a change is already active. Any change to
 * IsSelected, whether from the tree or from a binding, first reports to the tree through
 * UpdateSelection and then raises a bubbling IsSelectedChanged event. A sorter set on an item
 * becomes the CustomSort of its ItemsSource's default view and is passed down to its child
 * containers. Items that are TimelineAdapter objects get two-way bindings for expansion and
 * selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Daltemex.Presentation.Design.Controls
{
	/// <summary>
	/// A tree item that takes part in the multiple selection of a <see cref="MultiSelectTree"/>.
	/// </summary>
	public class MultiSelectTreeItem : HeaderedItemsControl
	{
		/// <summary>
		/// Template part that HeaderElement looks up; HeaderElement is null if the template has no
		/// such part.
		/// </summary>
		private const string HeaderPartName = "PART_Header";

		public static readonly DependencyProperty IsExpandedProperty;
		public static readonly DependencyProperty IsSelectedProperty;
		public static readonly DependencyProperty SortComparerProperty;
		public static readonly RoutedEvent SelectedEvent;
		public static readonly RoutedEvent ExpandedEvent;

		static MultiSelectTreeItem()
		{
			IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(MultiSelectTreeItem),
				new FrameworkPropertyMetadata(false, new PropertyChangedCallback(IsExpandedPropertyChanged)));
			// Selection binds two-way by default, so a binding on IsSelected writes clicks back to
			// its source without setting a mode.
			IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(MultiSelectTreeItem),
				new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(IsSelectedPropertyChanged)));
			SortComparerProperty = DependencyProperty.Register("SortComparer", typeof(IListSorter), typeof(MultiSelectTreeItem),
				new PropertyMetadata(null, new PropertyChangedCallback(SortComparerPropertyChanged)));
			// These are registered under the names IsSelectedChanged and IsExpandedChanged, and
			// both bubble so a tree ancestor can handle them.
			SelectedEvent = EventManager.RegisterRoutedEvent("IsSelectedChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MultiSelectTreeItem));
			ExpandedEvent = EventManager.RegisterRoutedEvent("IsExpandedChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MultiSelectTreeItem));

			DefaultStyleKeyProperty.OverrideMetadata(typeof(MultiSelectTreeItem), new FrameworkPropertyMetadata(typeof(MultiSelectTreeItem)));
			// Continue lets arrow keys move on past an item's own children, while the Tab settings
			// keep individual items out of the tab order.
			KeyboardNavigation.DirectionalNavigationProperty.OverrideMetadata(typeof(MultiSelectTreeItem), new FrameworkPropertyMetadata(KeyboardNavigationMode.Continue));
			KeyboardNavigation.TabNavigationProperty.OverrideMetadata(typeof(MultiSelectTreeItem), new FrameworkPropertyMetadata(KeyboardNavigationMode.None));
			IsTabStopProperty.OverrideMetadata(typeof(MultiSelectTreeItem), new FrameworkPropertyMetadata(false));
		}

		public MultiSelectTreeItem()
		{
		}

		private bool CanExpand
		{
			get
			{
				return HasItems;
			}
		}

		private FrameworkElement HeaderElement
		{
			get
			{
				return GetTemplateChild(HeaderPartName) as FrameworkElement;
			}
		}

		/// <summary>
		/// Gets or sets whether the item is selected.
		/// </summary>
		public bool IsSelected
		{
			get
			{
				return (bool)GetValue(IsSelectedProperty);
			}
			set
			{
				SetValue(IsSelectedProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets whether the item is expanded.
		/// </summary>
		public bool IsExpanded
		{
			get
			{
				return (bool)GetValue(IsExpandedProperty);
			}
			set
			{
				SetValue(IsExpandedProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the sorter used for the child items.
		/// </summary>
		public IListSorter SortComparer
		{
			get
			{
				return (IListSorter)GetValue(SortComparerProperty);
			}
			set
			{
				SetValue(SortComparerProperty, value);
			}
		}

		internal ItemsControl ParentItemsControl
		{
			get
			{
				return ItemsControl.ItemsControlFromItemContainer(this);
			}
		}

		internal MultiSelectTree ParentTree
		{
			get
			{
				// Walks up one container level at a time and returns the first MultiSelectTree it
				// meets, or null if the item is not yet inside one.
				for (ItemsControl parent = ParentItemsControl; parent != null; parent = ItemsControl.ItemsControlFromItemContainer(parent))
				{
					MultiSelectTree tree = parent as MultiSelectTree;
					if (tree != null)
					{
						return tree;
					}
				}
				return null;
			}
		}

		internal MultiSelectTreeItem ParentTreeItem
		{
			get
			{
				// Null for top-level items, whose ItemsControl is the tree rather than another
				// item.
				return ParentItemsControl as MultiSelectTreeItem;
			}
		}

		internal IEnumerable<MultiSelectTreeItem> Children
		{
			get
			{
				// Only generated containers are returned, so an index with no container yet is
				// skipped and the result can be shorter than Items.Count.
				List<MultiSelectTreeItem> children = new List<MultiSelectTreeItem>(Items.Count);
				for (int i = 0; i < Items.Count; i++)
				{
					MultiSelectTreeItem child = ItemContainerGenerator.ContainerFromIndex(i) as MultiSelectTreeItem;
					if (child != null)
					{
						children.Add(child);
					}
				}
				children.TrimExcess();
				return children;
			}
		}

		public event RoutedEventHandler IsExpandedChanged
		{
			add
			{
				AddHandler(ExpandedEvent, value);
			}
			remove
			{
				RemoveHandler(ExpandedEvent, value);
			}
		}

		public event RoutedEventHandler IsSelectedChanged
		{
			add
			{
				AddHandler(SelectedEvent, value);
			}
			remove
			{
				RemoveHandler(SelectedEvent, value);
			}
		}

		private static void IsExpandedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			MultiSelectTreeItem item = (MultiSelectTreeItem)d;
			// Raised for both expanding and collapsing; handlers read IsExpanded to tell which.
			item.OnExpandedChanged(new RoutedEventArgs(ExpandedEvent, item));
		}

		private static void IsSelectedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			MultiSelectTreeItem item = (MultiSelectTreeItem)d;
			// The tree is told first, so IsSelectedChanged handlers see the tree's selection
			// already updated.
			item.UpdateSelection((bool)e.NewValue);
			item.OnSelectedChaged(new RoutedEventArgs(SelectedEvent, item));
		}

		private static void SortComparerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			MultiSelectTreeItem item = (MultiSelectTreeItem)d;
			// Unhooks the old sorter so that its later direction changes no longer re-sort this
			// item.
			if (e.OldValue != null)
			{
				(e.OldValue as IListSorter).SortDirectionChanged -= item.comparer_SortDirectionChanged;
			}
			IListSorter sorter = e.NewValue as IListSorter;
			if (sorter != null)
			{
				sorter.SortDirectionChanged += item.comparer_SortDirectionChanged;
			}
			// Also runs when the comparer is set to null, which clears the view's CustomSort.
			item.Sort();
		}

		private void Sort()
		{
			// Sorting is skipped if the default view of ItemsSource is not a ListCollectionView.
			ListCollectionView view = CollectionViewSource.GetDefaultView(ItemsSource) as ListCollectionView;
			if (view != null)
			{
				// The sorter is cast to IComparer, so it must implement that interface as well as
				// IListSorter.
				view.CustomSort = (IComparer)SortComparer;
				foreach (MultiSelectTreeItem child in Children)
				{
					// Setting a child's comparer fires that child's own callback, so sorting
					// spreads down the realized tree, but only to children whose value actually
					// changes.
					child.SortComparer = SortComparer;
				}
			}
		}

		private void comparer_SortDirectionChanged(object sender, EventArgs e)
		{
			Sort();
		}

		internal void Select(bool selected)
		{
			MultiSelectTree tree = ParentTree;
			ItemsControl parent = ParentItemsControl;
			// Clicks are ignored while the tree reports a selection change in progress; the tree
			// receives the data item and its container.
			if (parent != null && tree != null && !tree.IsSelectionChangeActive)
			{
				tree.ChangeSelection(parent.ItemContainerGenerator.ItemFromContainer(this), this, selected);
			}
		}

		private void UpdateSelection(bool selected)
		{
			MultiSelectTree tree = ParentTree;
			ItemsControl parent = ParentItemsControl;
			// Unlike Select, this has no guard for an active change, so the tree hears about every
			// IsSelected change on an attached item.
			if (parent != null && tree != null)
			{
				tree.UpdateSelection(parent.ItemContainerGenerator.ItemFromContainer(this), this, selected);
			}
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			return new MultiSelectTreeItem();
		}

		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			return item is MultiSelectTreeItem;
		}

		protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
		{
			base.PrepareContainerForItemOverride(element, item);
			MultiSelectTreeItem container = element as MultiSelectTreeItem;
			// A new container takes this item's comparer, which sorts its own children through its
			// changed callback.
			container.SortComparer = SortComparer;
			// For a TimelineAdapter, the two-way bindings keep the container's expansion and
			// selection in step with the adapter in both directions.
			TimelineAdapter adapter = item as TimelineAdapter;
			if (adapter != null)
			{
				Binding expandedBinding = new Binding();
				expandedBinding.Source = adapter;
				expandedBinding.Path = new PropertyPath(TimelineAdapter.IsExpandedProperty);
				expandedBinding.Mode = BindingMode.TwoWay;
				BindingOperations.SetBinding(container, IsExpandedProperty, expandedBinding);

				Binding selectedBinding = new Binding();
				selectedBinding.Source = adapter;
				selectedBinding.Path = new PropertyPath(TimelineAdapter.IsSelectedProperty);
				selectedBinding.Mode = BindingMode.TwoWay;
				BindingOperations.SetBinding(container, IsSelectedProperty, selectedBinding);
			}
		}

		protected override void ClearContainerForItemOverride(DependencyObject element, object item)
		{
			MultiSelectTreeItem container = element as MultiSelectTreeItem;
			if (container != null)
			{
				// Clearing the comparer before the bindings unhooks the container from the
				// sorter's SortDirectionChanged event.
				container.SortComparer = null;
			}
			BindingOperations.ClearAllBindings(element);
			base.ClearContainerForItemOverride(element, item);
		}

		protected override void OnVisualParentChanged(DependencyObject oldParent)
		{
			// When reparented, the item copies the tree's sort descriptions and re-reports a
			// selection it already holds. Sort descriptions are copied only when a tree is found.
			if (Parent != null)
			{
				// The descriptions are replaced rather than merged, and they are cleared even when
				// no tree is found.
				Items.SortDescriptions.Clear();
				MultiSelectTree tree = ParentTree;
				if (tree != null)
				foreach (SortDescription description in tree.Items.SortDescriptions)
				{
					Items.SortDescriptions.Add(description);
				}
				// A selection set while the item had no parent tree made UpdateSelection do
				// nothing, so it is reported again here.
				if (IsSelected)
				{
					UpdateSelection(true);
				}
			}
			base.OnVisualParentChanged(oldParent);
		}

		protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
		{
			// A right click selects in the same way as a left click.
			OnMouseLeftButtonDown(e);
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			if (!e.Handled && IsEnabled)
			{
				// Only Control on its own toggles selection; any other modifier state, Shift
				// included, selects the item.
				if (Keyboard.Modifiers == ModifierKeys.Control)
				{
					Select(!IsSelected);
				}
				else
				{
					Select(true);
				}
				// An even click count toggles expansion, so double and quadruple clicks toggle it
				// and a triple click does not.
				if (e.ClickCount % 2 == 0)
				{
					IsExpanded = !IsExpanded;
				}
				// Marking the event handled stops ancestor items, which see the same bubbling
				// event, from selecting themselves as well.
				e.Handled = true;
			}
			base.OnMouseLeftButtonDown(e);
		}

		protected override void OnGotFocus(RoutedEventArgs e)
		{
			base.OnGotFocus(e);
		}

		protected virtual void OnExpandedChanged(RoutedEventArgs routedEventArgs)
		{
			// Virtual, so a subclass can act before the routed event is raised or suppress it.
			RaiseEvent(routedEventArgs);
		}

		protected virtual void OnSelectedChaged(RoutedEventArgs routedEventArgs)
		{
			RaiseEvent(routedEventArgs);
		}
	}
}
