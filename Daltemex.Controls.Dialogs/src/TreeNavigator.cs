using System;
using System.Collections;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Daltemex.BackboneShared;

namespace Daltemex.Controls.Dialogs
{
    /// <summary>
    /// Helper for expanding treeview components
    /// </summary>
    ///
    public sealed class TreeNavigator
    {
        public TreeView TreeView
        {
            get
            { return _TreeView; }
            private set
            { _TreeView = value; }
        }

        // holds the last treeview item in the process of expanding
        public TreeViewItem LastItem { get; private set; }

        private IEnumerator _CurrentEnumerator = null;
        private ItemsControl _CurrentItem = null;
        private TreeView _TreeView = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="TreeNavigator"/> class.
        /// </summary>
        /// <param name="treeView">The tree view.</param>
        public TreeNavigator(TreeView treeView)
        {
            _TreeView = treeView;
        }

        // event expose when treeview has been completely expanded
        public event EventHandler ExpandTreeCompleted;

        public event EventHandler TreeNavigationComplete;

        /// <summary>
        /// Expands the tree.
        /// </summary>
        /// <param name="items">The items.</param>
        public void ExpandTree(IEnumerable items)
        {
            LastItem = null;
            // The enumerator is kept between calls so that the walk can resume from StatusChanged
            // callbacks after containers are generated.
            _CurrentEnumerator = items.GetEnumerator();
            // The walk starts at the tree itself, so the first path item must be a root item.
            _CurrentItem = _TreeView;
            // An empty path raises no events and selects nothing.
            if (_CurrentEnumerator.MoveNext())
            {
                ExpandCurrentNode();
            }
        }

        /// <summary>
        /// Cleans up.
        /// </summary>
        public void Close()
        {
            LastItem = null;
            _CurrentEnumerator = null;
            _CurrentItem = null;
            _TreeView = null;
        }

        /// <summary>
        /// Expands the current node.
        /// </summary>
        private bool ExpandCurrentNode()
        {
            object item;

            // get next item, return false if problem
            try
            {
                // Close or a finished navigation sets the enumerator to null, which stops any
                // callback that arrives later.
                if (_CurrentEnumerator == null)
                    return false;

                item = _CurrentEnumerator.Current;
            }
            catch (System.InvalidOperationException)
            {
                return false;
            }

            // Returns null when the item is not a child of the current node or its container has
            // not been generated yet.
            TreeViewItem treeViewItem = _CurrentItem.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;

            if (treeViewItem != null)
            {
                // The handler sets the visibility filter on this node's children the first time it
                // expands.
                treeViewItem.Expanded += treeViewItem_Expanded;
                LastItem = treeViewItem;
                _CurrentItem = treeViewItem;
                if (_CurrentEnumerator.MoveNext())
                {
                    // Containers for children only exist after expansion, so the walk resumes in
                    // TreeViewItemStatusChanged once they are generated.
                    if (treeViewItem.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                    {
                        treeViewItem.ItemContainerGenerator.StatusChanged += TreeViewItemStatusChanged;
                    }
                    else
                    {
                        ExpandCurrentNode();
                    }
                    // Expanding the node is what triggers container generation for the pending
                    // StatusChanged handler.
                    treeViewItem.IsExpanded = true;
                }
                else
                {
                    // The final path item is selected and shown, and both completion events are
                    // raised.
                    treeViewItem.IsSelected = true;
                    ScrollToVisual(treeViewItem);
                    OnTreeExpanded();
                    OnTreeNavigationComplete();
                    return true;
                }
            }
            else
            {
                // last item in the sequence was a TreeViewItem, expand it
                TreeViewItem lastTreeViewItem = _CurrentItem as TreeViewItem;
                if (lastTreeViewItem != null)
                {
                    lastTreeViewItem.IsExpanded = true;
                    ScrollToVisual(lastTreeViewItem);
                    OnTreeNavigationComplete();
                }

                // LastItem is set to null when even the first path item had no container, and then
                // no event is raised.
                LastItem = lastTreeViewItem;
                if (lastTreeViewItem != null)
                    OnTreeExpanded();
                // don't continue to recurse.  Have reached the end of tree
                return true;
            }
            return false;
        }

        /// <summary>
        /// Handles the Expanded event of the treeViewItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void treeViewItem_Expanded(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = sender as TreeViewItem;

            if (item != null)
            {
                item.Expanded -= this.treeViewItem_Expanded;
            }

            // The filter is only applied before the child containers exist, so already generated
            // children are left as they are.
            if (item != null && (item.ItemsSource != null) && (item.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated))
            {
                // This cast throws when the default view of ItemsSource is not a
                // ListCollectionView.
                ListCollectionView itemCollection = (ListCollectionView)CollectionViewSource.GetDefaultView(item.ItemsSource);

                if (itemCollection != null)
                {
                    itemCollection.Filter = BackboneDataPermissions.IsItemVisible;
                }
            }
        }

        /// <summary>
        /// Scrolls to visual.
        /// </summary>
        /// <param name="item">The item.</param>
        private void ScrollToVisual(TreeViewItem item)
        {
            if(item != null)
            {
                item.BringIntoView();
            }
        }

        // helper to find the ScrollViewer.  PreviewMouseWheel event on ScrollViewer
        // doesn't always work with two or more parents
        private static ScrollViewer GetParentScrollPanel(DependencyObject child)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(child);

            if (parent == null)
                return null;

            ScrollViewer parentViewer = parent as ScrollViewer;

            if (parentViewer != null)
                return parentViewer;

            return GetParentScrollPanel(parent);
        }

        private void OnTreeExpanded()
        {
            if(ExpandTreeCompleted != null)
            {
                ExpandTreeCompleted(this, EventArgs.Empty);
            }
        }

        private void OnTreeNavigationComplete()
        {
            // Set _CurrentEnumerator to null because tree navigation is complete
            _CurrentEnumerator = null;

            if (TreeNavigationComplete != null)
            {
                TreeNavigationComplete(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when a treeviewitem status changed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void TreeViewItemStatusChanged(object sender, EventArgs e)
        {
            
            var itemContainerGenerator = sender as ItemContainerGenerator;

            // StatusChanged also fires for intermediate states, so only ContainersGenerated
            // continues the walk.
            if (itemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                // Unsubscribing first means each generator resumes the walk only once.
                itemContainerGenerator.StatusChanged -= this.TreeViewItemStatusChanged;
                // Assure that CurrentEnumerator is not null beacuse ScrollToVisual might have closed treeview controls by then
                if (_CurrentEnumerator != null)
                {
                    ExpandCurrentNode();
                }
            }
        }
    }
}
