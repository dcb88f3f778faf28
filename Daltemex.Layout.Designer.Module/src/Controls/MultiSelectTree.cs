/*
 * An items control with MultiSelectTreeItem containers that supports multiple selection, with Ctrl
 * toggling and Shift selecting a range across nested levels, and that keeps its items source
 * sorted by a replaceable comparer. ChangeSelection decides which containers become selected.
 * UpdateSelection records the change for one data item and raises SelectionChanged. The final list
 * of headers is then written through the SelectedItems dependency property, whose change handler
 * reselects containers by header. Sorting sets the default view's CustomSort, passes the comparer
 * to realized child containers, and runs again when the comparer or its direction changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Linq;
using System.Windows.Input;

namespace Daltemex.Presentation.Design.Controls
{
    public class MultiSelectTree : ItemsControl
    {
        /// <summary>
        /// Holds the IListSorter used for sorting. Its change handler moves the
        /// SortDirectionChanged subscription to the new value and then re-sorts.
        /// </summary>
        public static readonly DependencyProperty SortComparerProperty;
        /// <summary>
        /// Its value only acts as a trigger. The SelectedItems getter returns _SelectedItems, and
        /// each new value makes SelectedItemsPropertyChanged rebuild the selection from it.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty;
        /// <summary>
        /// Bubbling event raised by OnSelectedItemsChanged, carrying the removed and added data
        /// items.
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent;

        /// <summary>
        /// Data items (headers) that are currently selected. This is the list the SelectedItems
        /// getter returns, and UpdateSelection adds or removes one entry at a time.
        /// </summary>
        private IList _SelectedItems = new List<object>(); // its a list of the items
        /// <summary>
        /// Containers in selection order. Index 0 is the anchor that a Shift click extends from.
        /// </summary>
        private List<MultiSelectTreeItem> _SelectedTreeItems = new List<MultiSelectTreeItem>(); // its a list of the tree items
        /// <summary>
        /// True while ChangeSelection runs, so nested calls made while it sets IsSelected or
        /// SelectedItems are ignored.
        /// </summary>
        private bool _IsSelectionChangeActive;

        public bool IsSelectionChangeActive
        {
            get
            {
                return _IsSelectionChangeActive;
            }
        }

        public event SelectionChangedEventHandler SelectionChanged
        {
            add
            {
                AddHandler(SelectionChangedEvent, value);
            }
            remove
            {
                RemoveHandler(SelectionChangedEvent, value);
            }
        }

        /// <summary>
        /// Reads and writes differ. The getter returns the live _SelectedItems list, while the
        /// setter stores the value in the dependency property, which clears the selection and
        /// reselects containers for the given items. Assign a new list to reselect; assigning the
        /// object that is already the property value raises no change.
        /// </summary>
        public IList SelectedItems
        {
            get
            {
                return _SelectedItems;
            }
            set
            {
                SetValue(SelectedItemsProperty, value);
            }
        }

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

        /// <summary>
        /// Only generated containers are returned. ContainerFromIndex gives null for items without
        /// one, so those items are skipped and the list can be shorter than Items.Count. Sort and
        /// FindTreeItem therefore see only realized items.
        /// </summary>
        internal IEnumerable<MultiSelectTreeItem> Children
        {
            get
            {
                var children = new List<MultiSelectTreeItem>(Items.Count);

                for (int i = 0; i < Items.Count; i++)
                {
                    MultiSelectTreeItem child = ItemContainerGenerator.ContainerFromIndex(i) as MultiSelectTreeItem;
                    if (child != null)
                    {
                        children.Add(child); ;
                    }
                }

                children.TrimExcess();

                return children;
            }
        }

        static MultiSelectTree()
        {
            SortComparerProperty = DependencyProperty.Register("SortComparer", typeof(IListSorter), typeof(MultiSelectTree), new PropertyMetadata(null, SortComparerPropertyChanged));
            SelectedItemsProperty = DependencyProperty.Register("SelectedItems", typeof(IList), typeof(MultiSelectTree), new PropertyMetadata(null, SelectedItemsPropertyChanged));
            SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(MultiSelectTree));
        }

        public MultiSelectTree()
        {
            // Gives the dependency property a non-null starting value. Its change handler runs
            // ClearSelection on an empty selection.
            this.SelectedItems = new List<object>();
        }

        #region Properties

        /// <summary>
        /// Moves the SortDirectionChanged subscription from the old comparer to the new one, so
        /// direction changes on the old comparer no longer re-sort this tree. It then sorts with
        /// the new comparer; a null value sets CustomSort to null.
        /// </summary>
        private static void SortComparerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tree = d as MultiSelectTree;
            if (e.OldValue != null)
            {
                (e.OldValue as IListSorter).SortDirectionChanged -= tree.comparer_SortDirectionChanged;
            }

            var newComparer = e.NewValue as IListSorter;
            if (newComparer != null)
            {
                newComparer.SortDirectionChanged += tree.comparer_SortDirectionChanged;
            }

            tree.Sort();
        }

        private void Sort()
        {
            // Sorting is skipped if the default view is not a ListCollectionView, which WPF
            // creates only for IList sources.
            var view = System.Windows.Data.CollectionViewSource.GetDefaultView(ItemsSource) as System.Windows.Data.ListCollectionView;
            if (view != null)
            {
                // The cast requires the comparer to implement IComparer as well as IListSorter,
                // and AlphabeticalComparer implements both.
                view.CustomSort = (IComparer)SortComparer;

                // Each realized child container gets the same comparer.
                foreach (MultiSelectTreeItem child in Children)
                {
                    child.SortComparer = SortComparer;
                }
            }
        }

        /// <summary>
        /// Fired by the current comparer when its direction changes. Sort then hands the comparer
        /// to the view and the child containers again.
        /// </summary>
        private void comparer_SortDirectionChanged(object sender, EventArgs e)
        {
            Sort();
        }

        /// <summary>
        /// Deselects every container in _SelectedTreeItems, then selects the container whose Header
        /// is the same object as each new item. Items with no realized container are skipped, and a
        /// null value leaves nothing selected.
        /// </summary>
        private static void SelectedItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tree = (MultiSelectTree)d;
            IEnumerable newList = e.NewValue as IEnumerable;
            tree.ClearSelection();
            if (newList != null)
            {
                foreach (object item in newList)
                {
                    MultiSelectTreeItem treeItem = tree.FindTreeItem(item);
                    if (treeItem != null)
                    {
                        treeItem.IsSelected = true;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// SelectedItems.Clear empties _SelectedItems directly, so no SelectionChanged is raised
        /// for the removed items.
        /// </summary>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            SelectedItems.Clear();
            base.OnItemsSourceChanged(oldValue, newValue);

            if (newValue != null)
            {
                var view = System.Windows.Data.CollectionViewSource.GetDefaultView(ItemsSource) as System.Windows.Data.ListCollectionView;
                // The new source's view gets the current comparer. A null comparer leaves it
                // unsorted, and a source whose view is not a ListCollectionView is not sorted.
                if (view != null)
                    view.CustomSort = (IComparer)SortComparer;
            }
        }

        /// <summary>
        /// The element is always a MultiSelectTreeItem here. An item is its own container only when
        /// it is one; otherwise GetContainerForItemOverride creates one.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var treeItem = element as MultiSelectTreeItem;
            treeItem.SortComparer = SortComparer;
            var timelineItem = item as TimelineAdapter;

            if (timelineItem != null)
            {
                // Two-way bindings keep the container's expansion and selection in step with the
                // adapter, so setting either side updates the other.
                var binding = new Binding();
                binding.Source = timelineItem;
                binding.Path = new PropertyPath(TimelineAdapter.IsExpandedProperty);
                binding.Mode = BindingMode.TwoWay;
                BindingOperations.SetBinding(treeItem, MultiSelectTreeItem.IsExpandedProperty, binding);

                binding = new Binding();
                binding.Source = timelineItem;
                binding.Path = new PropertyPath(TimelineAdapter.IsSelectedProperty);
                binding.Mode = BindingMode.TwoWay;
                BindingOperations.SetBinding(treeItem, MultiSelectTreeItem.IsSelectedProperty, binding);
            }
        }

        /// <summary>
        /// Clearing the comparer and all bindings detaches the container from its old item. After
        /// that it no longer writes IsExpanded or IsSelected back to that adapter, whether it is
        /// reused or discarded.
        /// </summary>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            MultiSelectTreeItem treeItem = element as MultiSelectTreeItem;
            if (treeItem != null)
            {
                treeItem.SortComparer = null;
            }
            BindingOperations.ClearAllBindings(element);
            base.ClearContainerForItemOverride(element, item);
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is MultiSelectTreeItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MultiSelectTreeItem();
        }

        

        #region Private Methods

        // deselect all selected items
        private bool ClearSelection()
        {
            // Loops over a copy so that changes to _SelectedTreeItems made while items are
            // deselected do not disturb the loop; the list is then emptied in any case. Returns
            // true only when something was selected before: two selected containers give true,
            // none gives false.
            MultiSelectTreeItem[] prevSelItems = _SelectedTreeItems.ToArray();
            bool didChange = prevSelItems.Length > 0;
            foreach (MultiSelectTreeItem item in prevSelItems)
            {
                item.IsSelected = false;
            }
            _SelectedTreeItems.Clear();
            return didChange;
        }

        /// <summary>
        /// Depth-first search from each realized root container. Returns the first container whose
        /// Header is the same reference as data, or null when none matches.
        /// </summary>
        internal MultiSelectTreeItem FindTreeItem(object data)
        {
            foreach (MultiSelectTreeItem child in Children)
            {
                MultiSelectTreeItem item = FindTreeItem(data, child);
                if (item != null)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Checks the starting container first, then recurses into its Children in order.
        /// </summary>
        private MultiSelectTreeItem FindTreeItem(object data, MultiSelectTreeItem startingPoint)
        {
            if (startingPoint.Header == data)
            {
                return startingPoint;
            }

            foreach (MultiSelectTreeItem child in startingPoint.Children)
            {
                MultiSelectTreeItem item = FindTreeItem(data, child);
                if (item != null)
                {
                    return item;
                }
            }

            return null;
        }

        private MultiSelectTreeItem FindTreeItem(MultiSelectTreeItem startingPoint, Point location)
        {
            if (startingPoint != null)
            {
                startingPoint.PointFromScreen(location);
            }
            foreach (object child in startingPoint.Items)
            {
                MultiSelectTreeItem treeItem = child as MultiSelectTreeItem;
                MultiSelectTreeItem item = FindTreeItem(treeItem, location);
                if (item != null)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the containers from firstItem to lastItem in tree order, both included. It finds
        /// the lowest common ancestor and then walks that ancestor's children. The first branch met
        /// adds everything from its endpoint to the branch end (GetChildrenUp), siblings in between
        /// add themselves and all descendants, and the other branch adds its top item and
        /// everything down to its endpoint (GetChildrenDown). Example: roots A(A1,A2) and B(B1,B2),
        /// from A2 to B1, give A2, B, B1.
        /// </summary>
        private IEnumerable<MultiSelectTreeItem> GetShiftSelectionList(MultiSelectTreeItem firstItem, MultiSelectTreeItem lastItem)
        {
            if (firstItem == lastItem)
            {
                return new MultiSelectTreeItem[] { firstItem };
            }

            // Build the lists of parents
            List<MultiSelectTreeItem> firstParents = new List<MultiSelectTreeItem>();
            // firstParents holds firstItem followed by each of its ancestors up to its root item.
            for (MultiSelectTreeItem parent = firstItem; parent != null; parent = parent.ParentTreeItem)
            {
                firstParents.Add(parent);
            }
            List<MultiSelectTreeItem> secondParents = new List<MultiSelectTreeItem>();
            MultiSelectTreeItem lastCommonParent = null;
            IEnumerable commonChildren = null;
            // Walking up from lastItem, the first ancestor also found in firstParents is the
            // lowest common ancestor. firstParents is cut right after it, so both lists end with
            // that ancestor and Count - 1 is each endpoint's depth below it. Example: A1 and A2
            // under A give [A2, A] and [A1, A].
            for (MultiSelectTreeItem parent = lastItem; parent != null; parent = parent.ParentTreeItem)
            {
                secondParents.Add(parent);

                int parentIndex = firstParents.IndexOf(parent);
                if (parentIndex >= 0)
                {
                    parentIndex++;
                    int rangeCount = firstParents.Count - parentIndex;
                    if (rangeCount > 0)
                    {
                        firstParents.RemoveRange(parentIndex, rangeCount);
                    }

                    lastCommonParent = parent;
                    commonChildren = parent.Children;
                    break;
                }
            }

            // Root items have no ancestor container. When both chains end at roots of this tree,
            // null is appended to both lists in place of a parent, so the depth arithmetic below
            // works as it does for a real common parent.
            if (lastCommonParent == null && Children.Contains(firstParents[firstParents.Count - 1]) && Children.Contains(secondParents[secondParents.Count - 1]))
            {
                // Root items share the tree itself as their common parent.
                firstParents.Add(null);
                secondParents.Add(null);
                commonChildren = Children;
            }

            // There must be a common parent, the root tree
            if (commonChildren != null)
            {
                List<MultiSelectTreeItem> retval = new List<MultiSelectTreeItem>();

                bool found = false;

                // If either item is a direct descendent of the other, 
                // we need to start in on a different condition
                if (firstParents.Count == 1)
                {
                    // A count of 1 means this endpoint is the common ancestor itself. It leads the
                    // result, and the scan below only has to reach the other endpoint.
                    retval.Add(firstParents[0]);
                    found = true;
                }
                else if (secondParents.Count == 1)
                {
                    retval.Add(secondParents[0]);
                    found = true;
                }

                bool allItems;

                // Children of the common ancestor are scanned in display order. Whichever
                // endpoint's branch comes first opens the range and the other closes it, so the
                // result runs top to bottom whatever order the endpoints were passed in.
                foreach (MultiSelectTreeItem item in commonChildren)
                {
                    if (firstParents.Contains(item))
                    {
                        if (!found)
                        {
                            // Count - 2 is the number of levels between this branch child and the
                            // endpoint. A value of 0 means the child is the endpoint and is added
                            // alone; 1 means the endpoint is one of its children.
                            int desiredDepth = firstParents.Count - 2;
                            if (desiredDepth == 0)
                            {
                                retval.Add(item);
                                found = true;
                            }
                            else
                            {
                                retval.AddRange(GetChildrenUp(item, firstParents[0], desiredDepth, out found));
                            }
                            continue;
                        }
                        else
                        {
                            int desiredDepth = firstParents.Count - 2;
                            // The closing branch adds its top item, then its content down to the
                            // endpoint. The scan stops here because later siblings lie past the
                            // range.
                            retval.Add(item);

                            if (desiredDepth == 0)
                            {
                                allItems = true;
                                break;
                            }
                            else
                            {
                                retval.AddRange(GetChildrenDown(item, firstParents[0], desiredDepth, out allItems));
                                break;
                            }
                        }
                    }
                    else if (secondParents.Contains(item))
                    {
                        if (!found)
                        {
                            int desiredDepth = secondParents.Count - 2;
                            if (desiredDepth == 0)
                            {
                                retval.Add(item);
                                found = true;
                            }
                            else
                            {
                                retval.AddRange(GetChildrenUp(item, secondParents[0], desiredDepth, out found));
                            }
                            continue;
                        }
                        else
                        {
                            int desiredDepth = secondParents.Count - 2;
                            retval.Add(item);

                            if (desiredDepth == 0)
                            {
                                allItems = true;
                                break;
                            }
                            else
                            {
                                retval.AddRange(GetChildrenDown(item, secondParents[0], desiredDepth, out allItems));
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Siblings strictly between the two branches are added with every
                        // descendant. Siblings before the range opens are skipped.
                        if (found)
                        {
                            retval.Add(item);
                            retval.AddRange(GetAllChildren(item));
                        }
                    }
                }

                return retval;
            }

            // Reached when the endpoints share no ancestor and are not both under root items of
            // this tree.
            throw new ArgumentException("Tree items are not present in the same tree.");
        }

        /// <summary>
        /// Collects, in order, findItem with all its descendants and everything after it within
        /// startItem's subtree. depthHint counts the levels left to descend. While it is above
        /// zero, each child is recursed into until one reports found; at zero, children are
        /// compared with findItem. Once found, each later sibling is added with all its
        /// descendants.
        /// </summary>
        private IEnumerable<MultiSelectTreeItem> GetChildrenUp(MultiSelectTreeItem startItem, MultiSelectTreeItem findItem, int depthHint, out bool found)
        {
            depthHint--;
            List<MultiSelectTreeItem> retval = new List<MultiSelectTreeItem>();
            found = false;

            IEnumerable<MultiSelectTreeItem> items;
            foreach (MultiSelectTreeItem item in startItem.Children)
            {
                if (found)
                {
                    retval.Add(item);
                    retval.AddRange(GetAllChildren(item));
                }
                else if (depthHint > 0)
                {
                    items = GetChildrenUp(item, findItem, depthHint, out found);
                    if (found)
                    {
                        retval.AddRange(items);
                    }
                }
                else if (item == findItem)
                {
                    retval.Add(item);
                    retval.AddRange(GetAllChildren(item));
                    found = true;
                }
            }

            return retval;
        }

        /// <summary>
        /// Collects, in order, everything in startItem's subtree up to and including findItem. At
        /// each level, children before the path are added with all descendants, and the child on
        /// the path is added and recursed into. The walk stops at findItem, whose own descendants
        /// are left out.
        /// </summary>
        private IEnumerable<MultiSelectTreeItem> GetChildrenDown(MultiSelectTreeItem startItem, MultiSelectTreeItem findItem, int depthHint, out bool found)
        {
            depthHint--;
            List<MultiSelectTreeItem> retval = new List<MultiSelectTreeItem>();
            found = false;

            IEnumerable<MultiSelectTreeItem> items;
            foreach (MultiSelectTreeItem item in startItem.Children)
            {
                if (depthHint > 0)
                {
                    items = GetChildrenDown(item, findItem, depthHint, out found);
                    retval.Add(item);
                    retval.AddRange(items);
                    if (found)
                    {
                        break;
                    }
                }
                else
                {
                    if (item == findItem)
                    {
                        retval.Add(item);
                        found = true;
                        break;
                    }
                    else if (!found)
                    {
                        retval.Add(item);
                        retval.AddRange(GetAllChildren(item));
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Pre-order list of every descendant, not including item itself.
        /// </summary>
        private IEnumerable<MultiSelectTreeItem> GetAllChildren(MultiSelectTreeItem item)
        {
            List<MultiSelectTreeItem> retval = new List<MultiSelectTreeItem>();

            foreach (MultiSelectTreeItem child in item.Children)
            {
                retval.Add(child);
                retval.AddRange(GetAllChildren(child));
            }

            return retval;
        }

        #endregion

        /// <summary>
        /// Records a selection change for one data item. The container list and the data list are
        /// updated separately, and the event depends only on the data list. Selecting data not yet
        /// in _SelectedItems raises SelectionChanged with it as added, and deselecting data that is
        /// present raises it with it as removed. Repeats raise nothing.
        /// </summary>
        internal void UpdateSelection(object data, MultiSelectTreeItem container, bool selected)
        {
            bool raiseEvent = false;
            if (selected)
            {
                if (!_SelectedTreeItems.Contains(container))
                {
                    _SelectedTreeItems.Add(container);
                }
                if (raiseEvent = !_SelectedItems.Contains(data))
                {
                    _SelectedItems.Add(data);
                }
            }
            else
            {
                if (_SelectedTreeItems.Contains(container))
                {
                    _SelectedTreeItems.Remove(container);
                }
                if (raiseEvent = _SelectedItems.Contains(data))
                {
                    _SelectedItems.Remove(data);
                }
            }
            if (raiseEvent)
            {
                OnSelectedItemsChanged(new SelectionChangedEventArgs(SelectionChangedEvent, selected ? new object[0] : new object[] { data }, selected ? new object[] { data } : new object[0]));
            }
        }

        /// <summary>
        /// Applies a user selection to one container. Keyboard.Modifiers is compared for equality,
        /// so only Shift alone selects a range and only Control alone toggles. Any other
        /// combination, such as Shift+Control, takes the plain click path. Null data clears the
        /// whole selection.
        /// </summary>
        internal void ChangeSelection(object data, MultiSelectTreeItem container, bool selected)
        {
            if (!_IsSelectionChangeActive)
            {
                bool raiseEvent = false;
                _IsSelectionChangeActive = true;
                try
                {
                    if (data != null)
                    {
                        if (Keyboard.Modifiers == ModifierKeys.Shift)
                        {          // Range select
                            if (_SelectedTreeItems.Count > 0)
                            {
                                MultiSelectTreeItem prevSelection = _SelectedTreeItems[0]; // get the first most clicked item from the "selection"

                                ClearSelection();

                                // When the anchor's ParentTree is set, the whole range is
                                // selected; otherwise only the clicked container is.
                                if (prevSelection.ParentTree != null)
                                {  // if its a child
                                    IEnumerable<MultiSelectTreeItem> shiftSelectionItems = GetShiftSelectionList(prevSelection, container);
                                    foreach (MultiSelectTreeItem item in shiftSelectionItems)
                                    {
                                        item.IsSelected = true;
                                    }
                                    // Whatever order the range left in _SelectedTreeItems, the
                                    // anchor is moved back to index 0 so the next Shift click
                                    // extends from it again.
                                    _SelectedTreeItems.Remove(prevSelection);
                                    _SelectedTreeItems.Insert(0, prevSelection);
                                    raiseEvent = true;
                                }
                                else
                                {
                                    container.IsSelected = true;
                                    raiseEvent = true;
                                }
                            }
                            else
                            {
                                // With nothing selected, a Shift click acts as a plain select of
                                // the clicked container.
                                raiseEvent = !container.IsSelected;
                                container.IsSelected = true;
                            }
                        }
                        else if (Keyboard.Modifiers == ModifierKeys.Control)
                        { // multi select
                            raiseEvent = !(container.IsSelected == selected);
                            container.IsSelected = selected;
                        }
                        else if (_SelectedTreeItems.Count != 1 || _SelectedTreeItems[0] != container)
                        { // No key modifiers pressed
                            // Clicking the only selected container again changes nothing.
                            // Otherwise the old selection is dropped and the container is set to
                            // the requested state, raising when either step changed something.
                            raiseEvent = ClearSelection();
                            raiseEvent |= !(container.IsSelected == selected);
                            container.IsSelected = selected;
                        }
                    }
                    else
                    {
                        raiseEvent = ClearSelection();
                    }

                    if (raiseEvent)
                    {
                        // The published list is a new object built from container headers in
                        // _SelectedTreeItems order, so the dependency property always changes.
                        // SelectedItemsPropertyChanged then reselects from it while the guard
                        // blocks re-entry.
                        SelectedItems = _SelectedTreeItems.Select(m => m.Header).ToList();
                    }
                }
                finally
                {
                    // Reset in finally so an exception cannot leave later selection changes
                    // blocked.
                    _IsSelectionChangeActive = false;
                }
            }
        }

        /// <summary>
        /// Raises SelectionChanged as a bubbling routed event; subclasses can override this to act
        /// before raising it or in place of raising it.
        /// </summary>
        protected virtual void OnSelectedItemsChanged(RoutedEventArgs e)
        {
            RaiseEvent(e);
        }
    }
}
