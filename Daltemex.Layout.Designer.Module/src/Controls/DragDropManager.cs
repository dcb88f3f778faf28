/*
 * An attached property puts a manager on an items control, and its change handler moves the mouse
 * and drop subscriptions from the old manager to the new one. A press records where it happened
 * and which item was under the mouse. A move that reaches the system drag distance on either axis
 * starts a drag carrying that item as data keyed by T. The drop works out the item's old and new
 * index, then either raises ProcessDrop or moves the item in the list itself. _Dragging is true
 * only while DoDragDrop runs, so CanInitiateDrag refuses a second drag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Daltemex.Presentation.Design.Controls
{
    /// <summary>
    /// Lets the user drag the items of an items control to a new place: a press on an item and a move past the system's
    /// drag distance starts the drag (when CanInitiateDrag allows it); the drop at another item's place raises
    /// ProcessDrop, or, with no handler, moves the item in the items source.
    /// </summary>
    public class DragDropManager<T> where T : class
    {
        /// <summary>
        /// The owner type is the closed generic, so each T gets its own attached property.
        /// </summary>
        public static readonly DependencyProperty DragDropManagerProperty = DependencyProperty.RegisterAttached("DragDropManager",
            typeof(DragDropManager<T>), typeof(DragDropManager<T>), new PropertyMetadata(null, OnDragDropManagerChanged));

        /// <summary>
        /// Press position in the items control's coordinates; OnMouseMove measures the drag
        /// distance from it.
        /// </summary>
        Point _MouseDown;
        /// <summary>
        /// -1 means no pending press; OnMouseMove resets it to -1 on its first move past the
        /// threshold, so one press starts at most one drag.
        /// </summary>
        int _DownIndex = -1;
        bool _Dragging;

        public event EventHandler<ProcessDropEventArgs<T>> ProcessDrop;

        /// <summary>The items control whose items are dragged.</summary>
        protected ItemsControl ItemsControl { get; private set; }

        public static DragDropManager<T> GetDragDropManager(DependencyObject element)
        {
            return element == null ? null : (DragDropManager<T>)element.GetValue(DragDropManagerProperty);
        }

        public static void SetDragDropManager(DependencyObject element, DragDropManager<T> manager)
        {
            element.SetValue(DragDropManagerProperty, manager);
        }

        static void OnDragDropManagerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var itemsControl = d as ItemsControl;
            // The old manager is detached before the new one attaches; a new manager set on an
            // element that is not an ItemsControl is never attached.
            var oldManager = e.OldValue as DragDropManager<T>;
            var newManager = e.NewValue as DragDropManager<T>;
            if (oldManager != null)
                oldManager.Detach();
            if (newManager != null && itemsControl != null)
                newManager.Attach(itemsControl);
        }

        void Attach(ItemsControl itemsControl)
        {
            ItemsControl = itemsControl;
            itemsControl.AllowDrop = true;
            itemsControl.PreviewMouseLeftButtonDown += OnMouseDown;
            itemsControl.PreviewMouseMove += OnMouseMove;
            itemsControl.Drop += OnDrop;
        }

        void Detach()
        {
            if (ItemsControl == null)
                return;
            ItemsControl.PreviewMouseLeftButtonDown -= OnMouseDown;
            ItemsControl.PreviewMouseMove -= OnMouseMove;
            ItemsControl.Drop -= OnDrop;
            ItemsControl = null;
        }

        /// <summary>True when the item at the index may be dragged: there is one, and no drag is running.</summary>
        protected virtual bool CanInitiateDrag(int index)
        {
            // The bounds check also covers items removed between the press and the move.
            return !_Dragging && index >= 0 && index < ItemsControl.Items.Count;
        }

        /// <summary>The container the items control shows the item in (null when it shows none yet).</summary>
        protected static UIElement GetListViewItem(ItemsControl itemsControl, object item)
        {
            if (itemsControl == null || item == null)
                return null;
            // Returns null for items without a realized container, and IsMouseOver treats null as
            // not over.
            return itemsControl.ItemContainerGenerator.ContainerFromItem(item) as UIElement;
        }

        /// <summary>True when the mouse is over the element's bounds.</summary>
        protected static bool IsMouseOver(UIElement target)
        {
            if (target == null || !target.IsVisible)
                return false;
            var position = Mouse.GetPosition(target);
            // RenderSize gives a rectangle at the element's own origin; for a 100x20 item, a mouse
            // at (50, 25) is outside.
            return new Rect(target.RenderSize).Contains(position);
        }

        int IndexUnderMouse()
        {
            // The first item whose container contains the mouse wins; -1 when the mouse is over no
            // container.
            for (int i = 0; i < ItemsControl.Items.Count; i++)
            {
                if (IsMouseOver(GetListViewItem(ItemsControl, ItemsControl.Items[i])))
                    return i;
            }
            return -1;
        }

        void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            _MouseDown = e.GetPosition(ItemsControl);
            _DownIndex = IndexUnderMouse();
        }

        void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed || _DownIndex < 0)
                return;
            var delta = e.GetPosition(ItemsControl) - _MouseDown;
            // With both minimums at 4, a delta of (3, 3) returns here, while (5, 0) starts the
            // drag.
            if (Math.Abs(delta.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(delta.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;
            int index = _DownIndex;
            // Cleared before the check, so a refused press does not retry on later moves.
            _DownIndex = -1;
            if (!CanInitiateDrag(index))
                return;
            var item = ItemsControl.Items[index] as T;
            if (item == null)
                return;
            _Dragging = true;
            try
            {
                // DoDragDrop blocks until the drop or cancel, so the finally block ends the drag
                // state.
                DragDrop.DoDragDrop(ItemsControl, new DataObject(typeof(T), item), DragDropEffects.Move);
            }
            finally
            {
                _Dragging = false;
            }
        }

        void OnDrop(object sender, DragEventArgs e)
        {
            var item = e.Data.GetData(typeof(T)) as T;
            if (item == null)
                return;
            var items = ItemsControl.ItemsSource as IList ?? ItemsControl.Items;
            int oldIndex = items.IndexOf(item);
            // Items that are not in this list, such as ones dragged from another control, are
            // ignored and the event stays unhandled.
            if (oldIndex < 0)
                return;
            int newIndex = IndexUnderMouse();
            // A drop below every container goes to the end: with 5 items the new index is 4.
            if (newIndex < 0)
                newIndex = items.Count - 1;
            e.Handled = true;
            var args = new ProcessDropEventArgs<T>(items.Cast<object>().OfType<T>().ToList(), item, oldIndex, newIndex, e.AllowedEffects);
            var handler = ProcessDrop;
            if (handler != null)
            {
                handler(this, args);
                // The handler's Effects, None unless it sets them, is what the drag source sees.
                e.Effects = args.Effects;
            }
            else if (oldIndex != newIndex && !items.IsReadOnly && !items.IsFixedSize)
            {
                // Moving index 1 to 3 in [A, B, C, D] removes B to give [A, C, D], then inserts it
                // at 3 to give [A, C, D, B].
                items.RemoveAt(oldIndex);
                items.Insert(newIndex, item);
                e.Effects = DragDropEffects.Move;
            }
        }
    }

    /// <summary>A drop of a dragged item: the items, the item, its old and new place, and the effect the handler reports.</summary>
    public class ProcessDropEventArgs<T> : EventArgs where T : class
    {
        public ProcessDropEventArgs(IList<T> itemsSource, T dataItem, int oldIndex, int newIndex, DragDropEffects allowedEffects)
        {
            ItemsSource = itemsSource;
            DataItem = dataItem;
            OldIndex = oldIndex;
            NewIndex = newIndex;
            AllowedEffects = allowedEffects;
            // Starts at None, so a handler that sets nothing reports no effect.
            Effects = DragDropEffects.None;
        }

        public IList<T> ItemsSource { get; private set; }

        public T DataItem { get; private set; }

        public int OldIndex { get; private set; }

        public int NewIndex { get; private set; }

        public DragDropEffects AllowedEffects { get; private set; }

        public DragDropEffects Effects { get; set; }
    }
}
