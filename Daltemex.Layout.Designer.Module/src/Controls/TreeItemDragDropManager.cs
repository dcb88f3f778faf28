/*
 * Decides whether a drag may start on an item in a tree of timeline adapters. Dragging is refused
 * while the item or any ancestor is locked, or while any adapter in the same tree is in edit mode.
 * It is also refused when the list is not sorted by z-order, when more than one item is selected,
 * or when the pointer is over an item of a nested list that has its own drag-drop manager.
 */
using System.Linq;
using System.Windows.Controls;
using Daltemex.Presentation.Zones;

namespace Daltemex.Presentation.Design.Controls
{
    public sealed class TreeItemDragDropManager : DragDropManager<TimelineAdapter>
    {
        /// <summary>
        /// All conditions must hold; the last one defers to a nested list when one of its items is
        /// under the mouse, so only the innermost manager starts the drag.
        /// </summary>
        protected override bool CanInitiateDrag(int index)
        {
            TimelineAdapter timelineAdapter = ItemsControl.DataContext as TimelineAdapter;
            // Note if itemsControl is expanded !IsMouseOverChild(itemsControl) will always return true for the itemsControl's children because the parent (which is the only thing that the itemsControl manager see is always mouse overed)
            if (base.CanInitiateDrag(index)
                && !IsLocked(timelineAdapter)
                && !IsEditInProgess(timelineAdapter) && SortedByZOrder(ItemsControl) && !AreMultipleSelected(ItemsControl) &&
                 !ItemsControl.Items.OfType<TimelineAdapter>()  
                                    .Select(i => GetListViewItem(ItemsControl, i) as ItemsControl) 
                                    .Any(i => GetDragDropManager(i) != null && i.Items.OfType<TimelineAdapter>()
                                                                                      .Select(v => GetListViewItem(i, v))
                                                                                      .Any(v => IsMouseOver(v)))) return true;
            return false;
        }

        /// <summary>
        /// Climbs to the root adapter and then searches the whole tree, so an item in edit mode
        /// anywhere in the same tree blocks the drag, not only one in this branch. A null adapter
        /// means no edit.
        /// </summary>
        private bool IsEditInProgess(TimelineAdapter timelineAdapter)
        {
            if (timelineAdapter == null) return false;
            TimelineAdapter root = timelineAdapter;
            while (root.Parent != null)
            {
                root = root.Parent;
            }
            return IsEditInProgressDown(root);
        }

        /// <summary>
        /// Depth-first search that returns as soon as one adapter in edit mode is found.
        /// </summary>
        private bool IsEditInProgressDown(TimelineAdapter root)
        {
            if (root.InEditMode) return true;
            foreach (TimelineAdapter child in root.Children)
            {
                if(IsEditInProgressDown(child)) return true;
            }
            return false;
        }

        /// <summary>
        /// Take(2) stops the enumeration at the second selected item, so large lists are not fully
        /// counted.
        /// </summary>
        private bool AreMultipleSelected(ItemsControl itemsControl)
        {
            return itemsControl.Items.OfType<TimelineAdapter>().Where(t => t.IsSelected).Take(2).Count() > 1;
        }

        /// <summary>
        /// An items control that is not a MultiSelectTreeItem counts as sorted. Otherwise dragging
        /// is allowed only while its comparer is a ZOrderComparer.
        /// </summary>
        private bool SortedByZOrder(ItemsControl itemsControl)
        {
            var timelineControl = itemsControl as MultiSelectTreeItem;
            if (timelineControl == null) return true;
            return timelineControl.SortComparer is ZOrderComparer;
        }

        /// <summary>
        /// Walks up through Parent, so a lock on the item or on any ancestor blocks dragging; the
        /// recursion ends with false at null.
        /// </summary>
        private static bool IsLocked(TimelineAdapter timelineAdapter)
        {
            if (timelineAdapter == null)
                return false;

            return timelineAdapter.IsLocked || IsLocked(timelineAdapter.Parent);
        }
    }
}
