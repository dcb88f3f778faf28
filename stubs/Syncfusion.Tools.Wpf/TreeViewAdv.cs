// Stand-in for the Syncfusion multi-column tree view (Syncfusion.Windows.Tools.Controls.TreeViewAdv,
// TreeViewItemAdv, TreeViewColumn, TreeViewColumnCollection, DragTreeViewItemAdvEventArgs) as parts 033
// and 065 use it, over the WPF TreeView: several items can be selected (with Ctrl), items are found by
// their container at any depth, a drag of the selected items is announced before it starts, and the
// columns are kept for the caller (the items show as a plain tree). Written from those callers.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Syncfusion.Windows.Tools.Controls
{
    public partial class TreeViewAdv : TreeView
    {
        private Point? _dragOrigin;

        public TreeViewAdv()
        {
            SelectedItems = new ObservableCollection<object>();
            PathSeparator = "\\";
        }

        public event RoutedPropertyChangedEventHandler<object> PreviewSelectedItemChanged;

        /// <summary>Raised when a container has been made for an item.</summary>
        public event RoutedEventHandler ItemGenerated;

        /// <summary>Raised before the selected items are dragged; a handler may refuse the drag.</summary>
        public event EventHandler<DragTreeViewItemAdvEventArgs> DragStart;

        public ObservableCollection<object> SelectedItems { get; private set; }

        public bool AllowMultiSelect { get; set; }

        public bool AllowDragDrop { get; set; }

        public bool MultiColumnEnable { get; set; }

        public TreeViewColumnCollection Columns { get; set; }

        public string PathSeparator { get; set; }

        /// <summary>
        /// Sorting and EnabledRecursiveSorting are only stored here, so the items keep the order
        /// they are given in. The Syncfusion tree sorts its nodes by these settings.
        /// </summary>
        public SortDirection Sorting { get; set; }

        public bool EnabledRecursiveSorting { get; set; }

        /// <summary>
        /// VisualStyle, AnimationType, DragIndicatorStyle and the selection and mouse-over brushes
        /// below are only stored, and nothing in this stub draws with them. The Syncfusion control
        /// applies them to how its nodes look and expand.
        /// </summary>
        public TreeViewAdvVisualStyle VisualStyle { get; set; }

        public AnimationType AnimationType { get; set; }

        public Style DragIndicatorStyle { get; set; }

        public Brush SelectedBackground { get; set; }

        public Brush SelectedBorderBrush { get; set; }

        public Brush MouseOverBackground { get; set; }

        public Brush MouseOverBorderBrush { get; set; }

        public Brush SelectionUnfocussedBackcolor { get; set; }

        /// <summary>The container of <paramref name="item"/> at any depth of the tree, or null while it has none.</summary>
        public TreeViewItemAdv GetContainerFromItem(object item)
        {
            return FindContainer(this, item);
        }

        private static TreeViewItemAdv FindContainer(ItemsControl parent, object item)
        {
            TreeViewItemAdv container = parent.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItemAdv;
            if (container != null)
                return container;
            foreach (object child in parent.Items)
            {
                ItemsControl childContainer = parent.ItemContainerGenerator.ContainerFromItem(child) as ItemsControl;
                if (childContainer != null && (container = FindContainer(childContainer, item)) != null)
                    return container;
            }
            return null;
        }

        public void ClearSelection()
        {
            foreach (object item in SelectedItems)
            {
                TreeViewItemAdv container = GetContainerFromItem(item);
                if (container != null)
                    container.IsSelected = false;
            }
            SelectedItems.Clear();
        }

        public void AddNodeToSelectedItems(TreeViewItemAdv node)
        {
            if (node == null)
                return;
            object item = ItemContainerGenerator.ItemFromContainer(node);
            if (item == DependencyProperty.UnsetValue)
                item = node.DataContext ?? node;
            if (!SelectedItems.Contains(item))
                SelectedItems.Add(item);
            node.IsSelected = true;
        }

        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            if (PreviewSelectedItemChanged != null)
                PreviewSelectedItemChanged(this, e);
            bool adding = AllowMultiSelect && (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            if (!adding)
                SelectedItems.Clear();
            if (e.NewValue != null && !SelectedItems.Contains(e.NewValue))
                SelectedItems.Add(e.NewValue);
            base.OnSelectedItemChanged(e);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeViewItemAdv();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeViewItemAdv;
        }

        internal void OnItemGenerated(TreeViewItemAdv container)
        {
            if (ItemGenerated != null)
                ItemGenerated(container, new RoutedEventArgs());
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            OnItemGenerated((TreeViewItemAdv)element);
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            _dragOrigin = e.GetPosition(this);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (!AllowDragDrop || _dragOrigin == null || e.LeftButton != MouseButtonState.Pressed || SelectedItems.Count == 0)
                return;
            Vector moved = e.GetPosition(this) - _dragOrigin.Value;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;
            _dragOrigin = null;
            DragTreeViewItemAdvEventArgs args = new DragTreeViewItemAdvEventArgs();
            if (DragStart != null)
                DragStart(this, args);
            if (args.AllowDragDrop)
                DragDrop.DoDragDrop(this, new DataObject(typeof(object[]), new ArrayList(SelectedItems).ToArray()), DragDropEffects.Move | DragDropEffects.Copy);
        }
    }

    public class TreeViewItemAdv : TreeViewItem
    {
        public static readonly DependencyProperty IsDragOverProperty =
            DependencyProperty.Register("IsDragOver", typeof(bool), typeof(TreeViewItemAdv), new PropertyMetadata(false));

        /// <summary>Whether something is being dragged over the item.</summary>
        public bool IsDragOver
        {
            get { return (bool)GetValue(IsDragOverProperty); }
            set { SetValue(IsDragOverProperty, value); }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeViewItemAdv();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeViewItemAdv;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            for (ItemsControl parent = ItemsControl.ItemsControlFromItemContainer(this); parent != null; parent = ItemsControl.ItemsControlFromItemContainer(parent))
            {
                TreeViewAdv tree = parent as TreeViewAdv;
                if (tree != null)
                {
                    tree.OnItemGenerated((TreeViewItemAdv)element);
                    break;
                }
            }
        }
    }

    /// <summary>A column of the tree's multi-column view; tells of changes to its properties (such as its width).</summary>
    public class TreeViewColumn : GridViewColumn
    {
        public new event PropertyChangedEventHandler PropertyChanged;

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }
    }

    public class TreeViewColumnCollection : ObservableCollection<TreeViewColumn>
    {
    }

    public class DragTreeViewItemAdvEventArgs : EventArgs
    {
        public DragTreeViewItemAdvEventArgs()
        {
            AllowDragDrop = true;
        }

        /// <summary>Whether the drag may go on; a handler sets it false to refuse it.</summary>
        public bool AllowDragDrop { get; set; }

        public bool Handled { get; set; }
    }
}
