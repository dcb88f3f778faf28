/*
 * Expands a WPF TreeView along a path of data items, one level at a time. ExpandTree stores an
 * enumerator over the path and starts at the tree itself. ExpandCurrentNode finds the container
 * for the current item inside the current ItemsControl and expands it. When the child containers
 * are not generated yet, it waits for the generator's StatusChanged event before going one level
 * deeper. At the end of the path it selects and scrolls to the last container and raises
 * ExpandTreeCompleted. The enumerator and current control are shared between calls, so only one
 * navigation runs at a time.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Daltemex.Controls;

namespace Daltemex.Permission.Manager
{
    using ItemsControl = System.Windows.Controls.ItemsControl;

    public sealed class TreeNavigator
    {
        /// <summary>
        /// The path enumerator and the control whose containers are searched next; a new ExpandTree
        /// call during a pending wait replaces both.
        /// </summary>
        private IEnumerator _CurrentEnumerator;
        private ItemsControl _CurrentItem;
        private EventHandler _ExpandTreeCompleted;
        private EventHandler _TreeNavigationComplete;

        public TreeView TreeView { get; private set; }

        /// <summary>
        /// Records the deepest container reached; it stays null when the first path item is not
        /// found at the root.
        /// </summary>
        public TreeViewItem LastItem { get; private set; }

        public TreeNavigator(TreeView treeView)
        {
            this.TreeView = treeView;
        }

        public event EventHandler ExpandTreeCompleted
        {
            add
            {
                _ExpandTreeCompleted += value;
            }
            remove
            {
                _ExpandTreeCompleted -= value;
            }
        }

        public event EventHandler TreeNavigationComplete
        {
            add
            {
                _TreeNavigationComplete += value;
            }
            remove
            {
                _TreeNavigationComplete -= value;
            }
        }

        public void ExpandTree(IEnumerable items)
        {
            this.LastItem = null;
            this._CurrentEnumerator = items.GetEnumerator();
            this._CurrentItem = this.TreeView;
            // An empty path does nothing and raises no event.
            if (this._CurrentEnumerator.MoveNext())
            {
                this.ExpandCurrentNode();
            }
        }

        private bool ExpandCurrentNode()
        {
            object token;
            try
            {
                // Current throws when the enumerator is not positioned on an item or its
                // collection changed; that case stops navigation and returns false.
                token = this._CurrentEnumerator.Current;
            }
            catch
            {
                return false;
            }

            // ContainerFromItem gives null when the item is not a child here or its container has
            // not been generated.
            var tvItem = this._CurrentItem.ItemContainerGenerator.ContainerFromItem(token) as TreeViewItem;

            if (tvItem != null)
            {
                this._CurrentItem = tvItem;
                this.LastItem = tvItem;
                (tvItem as TreeViewItem).IsExpanded = true;
                if (this._CurrentEnumerator.MoveNext())
                {
                    // The nested ExpandCurrentNode call runs from TreeViewItemStatusChanged once
                    // the containers exist.
                    if (tvItem.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
                    {
                        tvItem.ItemContainerGenerator.StatusChanged += this.TreeViewItemStatusChanged;
                    }
                    else
                    {
                        // If the current TreeViewItem is already expanded, another event for the status change has already occured and we 
                        // can simply expand the next level
                        this.ExpandCurrentNode();
                    }

                    tvItem.IsExpanded = true;
                }
                else
                {
                    // we are done navigating, expand the entire tree to the item and select it
                    tvItem.IsSelected = true;
                    this.ScrollToVisual(tvItem);
                    this.OnTreeExpanded();
                    return true;
                }
            }
            else
            {
                // When the item is not found, navigation stops at the deepest container reached,
                // expands it, and raises ExpandTreeCompleted only if at least one level matched.
                var currentTreeViewItem = this._CurrentItem as TreeViewItem;
                if (currentTreeViewItem != null)
                {
                    currentTreeViewItem.IsExpanded = true;
                }

                this.LastItem = currentTreeViewItem;
                if (currentTreeViewItem != null)
                {
                    this.OnTreeExpanded();
                }

                return true;
            }

            // Reached after handing off to the wait or the nested call, so false here does not
            // mean the path failed.
            return false;
        }

        public void ScrollToVisual(TreeViewItem item)
        {
            var TreeView = GetParentScrollPanel(item);
            if (TreeView != null)
            {
                // The transform offset is the item's position inside the scroll viewer; a negative
                // OffsetY means the item sits above the visible area.
                var transform = item.TransformToAncestor(TreeView) as Transform;
                var itemRect = VisualTreeHelper.GetDescendantBounds(item);

                // if it's above the visible part...
                if (transform.Value.OffsetY < 0)
                {
                    TreeView.ScrollToVerticalOffset(TreeView.VerticalOffset + transform.Value.OffsetY);
                }

                // if it's too far to the left...
                if (transform.Value.OffsetX < 0)
                {
                    TreeView.ScrollToHorizontalOffset(TreeView.HorizontalOffset + transform.Value.OffsetX);
                }

                if (item.IsExpanded)
                {
                    // Estimates 21 pixels per row for the item and its children and uses the
                    // larger of that and the rendered height. With 4 children the estimate is 105;
                    // at OffsetY 300 in a 350-pixel viewport, 405 > 350, so the view scrolls by
                    // 300 and puts the item at the top.
                    var minHeight = 21*(item.Items.Count + 1);
                    var maxHeight = item.RenderSize.Height;
                    maxHeight = Math.Max(minHeight, maxHeight);
                    if (maxHeight + transform.Value.OffsetY > TreeView.ViewportHeight)
                    {
                        TreeView.ScrollToVerticalOffset(TreeView.VerticalOffset + transform.Value.OffsetY);
                    }
                }
            }
        }

        private ScrollViewer GetParentScrollPanel(DependencyObject child)
        {
            // Walks up the visual parents recursively and returns the first ScrollViewer, or null
            // when the root is reached first.
            var parent = VisualTreeHelper.GetParent(child);
            if (parent == null)
            {
                return null;
            }

            var parentTyped = parent as ScrollViewer;
            if (parentTyped != null)
            {
                return parentTyped;
            }
            else
            {
                return GetParentScrollPanel(parent);
            }
        }

        private void OnTreeExpanded()
        {
            EventHandler handler = _ExpandTreeCompleted;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void TreeViewItemStatusChanged(object sender, EventArgs e)
        {
            var item = sender as ItemContainerGenerator;
            if (item.Status == GeneratorStatus.ContainersGenerated)
            {
                // Unsubscribes before resuming, so each generator resumes navigation only once.
                item.StatusChanged -= this.TreeViewItemStatusChanged;

                this.ExpandCurrentNode();
            }
        }
    }
}
