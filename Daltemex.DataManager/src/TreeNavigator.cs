namespace Daltemex.DataManager
{
    using System;
    using System.Collections;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;

    /// <summary>
    /// Walks a path of data items from the TreeView root downward, expanding each level's container
    /// and waiting for container generation before moving on to the next item.
    /// </summary>
    public sealed class TreeNavigator
    {

        #region Properties

        /// <summary>
        /// Gets the object we last tunneled down to
        /// </summary>
        public TreeViewItem LastItem { get; private set; }

        /// <summary>
        /// Gets the TreeView that owns this navigator
        /// </summary>
        public TreeView TreeView { get; private set; }
        #endregion 

        #region Private Fields

        /// <summary>
        /// Position in the path being walked; it persists across StatusChanged callbacks, so only
        /// one ExpandTree walk can be in flight at a time.
        /// </summary>
        private IEnumerator _CurrentEnumerator;

        /// <summary>
        /// The ItemsControl whose generator resolves the current path item; it starts as the
        /// TreeView and moves down one container per step.
        /// </summary>
        private ItemsControl _CurrentItem;

        #endregion

        #region Public Events

        /// <summary>
        /// Occurs when we've completed a tree tunnel request
        /// </summary>
        private event EventHandler _ExpandTreeCompleted;

        /// <summary>
        /// Occurs when we've completed a tree tunnel request
        /// </summary>
        public event EventHandler ExpandTreeCompleted
        {
            add { this._ExpandTreeCompleted += value; }
            remove { this._ExpandTreeCompleted -= value; }
        }

        /// <summary>
        /// Occurs when we've completed a single node tunnel request
        /// </summary>
        private event EventHandler _TreeNavigationComplete;

        /// <summary>
        /// Occurs when we've completed a single node tunnel request
        /// </summary>
        public event EventHandler TreeNavigationComplete
        {
            add { this._TreeNavigationComplete += value; }
            remove { this._TreeNavigationComplete -= value; }
        }

        #endregion Public Events

        #region CTOR

        /// <summary>
        /// Initializes a new instance of the <see cref="TreeNavigator"/> class.
        /// </summary>
        /// <param name="treeView">The tree view.</param>
        public TreeNavigator(TreeView treeView)
        {
            // Save our details
            this.TreeView = treeView;
        }

        #endregion 

        #region Public Methods

        /// <summary>
        /// Expands the tree.
        /// </summary>
        /// <param name="items">A collection of items to tunnel down into and expand</param>
        public void ExpandTree(IEnumerable items)
        {
            // Cleared so LastItem reports only containers reached by this walk.
            this.LastItem = null;

            // Create the iterator
            this._CurrentEnumerator = items.GetEnumerator();
            // The first path item is looked up among the TreeView's own containers, so it must be
            // a root item.
            this._CurrentItem = this.TreeView;

            // Start processing our first item
            if (this._CurrentEnumerator.MoveNext())
            {
                // An empty sequence does nothing: no selection and no ExpandTreeCompleted.
                this.ExpandCurrentNode();
            }

        }

        #endregion 

        #region Private Methods

        /// <summary>
        /// Expands the current active node.
        /// </summary>
        private bool ExpandCurrentNode()
        {
            // Get the current item
            object target;
            // Current throws if the enumerator is past its end or the collection was modified, and
            // that ends the walk quietly.
            try
            {
                target = this._CurrentEnumerator.Current;
            }
            catch
            {
                return false;
            }

            // Get the container the currentItem is in
            TreeViewItem originContainer = this._CurrentItem.ItemContainerGenerator.ContainerFromItem(target) as TreeViewItem;

            // A null container means either the item is not generated yet (virtualized) or it is
            // not a child of the current level.
            if (originContainer != null)
            {
                this._CurrentItem = originContainer;
                this.LastItem = originContainer;

                // Expand this item
                originContainer.IsExpanded = true;

                // Does our enumerator contain any additional items?
                if (this._CurrentEnumerator.MoveNext())
                {
                    // Check the containers generator status
                    if (originContainer.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
                        originContainer.ItemContainerGenerator.StatusChanged += this.TreeViewItemStatusChanged;
                    else
                        this.ExpandCurrentNode();

                    // Expansion is set again after the listener is attached or the recursion
                    // returns.
                    originContainer.IsExpanded = true;
                }
                else
                {
                    // Set this node as our selected item
                    originContainer.IsSelected = true;

                    // Scroll our view into this item
                    this.ScrollToVisual(originContainer);

                    // Inform our host container that we have completed our tunnel down
                    this.OnTreeExpanded();
                    return true;
                }

            }
            // We have some items that are no longer containers that need to be tunnelled into
            else
            {
                // Falls back to scrolling the parent panel to the item's index so a virtualized
                // container gets created, then selects it and continues the walk if it appeared.
                TreeViewItem itemContainer = this._CurrentItem as TreeViewItem;
                if (itemContainer != null)
                {
                    // IndexOf returns -1 when the item is not in this level.
                    int index = itemContainer.Items.IndexOf(target);


                    TreeNavigator.BringIntoView(itemContainer, index);

                    // Looked up again because BringIntoView may have just generated the container.
                    TreeViewItem item = this._CurrentItem.ItemContainerGenerator.ContainerFromItem(target) as TreeViewItem;

                    if (item != null)
                    {
                        item.Focus();

                        item.IsSelected = true;

                        return this.ExpandCurrentNode();
                    }

                }

                // Returns true even if the item was never found, and ExpandTreeCompleted is still
                // raised so waiting callers are notified.
                this.OnTreeExpanded();
                return true;
            }

            // Reached when more items remain; the rest of the walk continues either in the
            // recursive call or in TreeViewItemStatusChanged.
            return false;
        }

        /// <summary>
        /// Generic helper method to find a child visual from a parent visual
        /// </summary>
        /// <typeparam name="T">The type of child to find</typeparam>
        /// <param name="visual">The visual to parse within</param>
        private static T FindVisualChild<T>(Visual visual) where T : Visual
        {
            // Enumerate each child
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++)
            {
                // Get the child visual
                Visual childVisual = VisualTreeHelper.GetChild(visual, i) as Visual;

                // Depth-first search that returns the first match in child order, so an outer
                // match hides any nested one.
                if (childVisual != null)
                {
                    // Convert to our base type if a match
                    T match = childVisual as T;

                    if (match != null) return match;

                    // Search further down the tree
                    T deepMatch = TreeNavigator.FindVisualChild<T>(childVisual);

                    if (deepMatch != null)
                        return deepMatch;
                }
            }

            return null;
        }

        /// <summary>
        /// Scrolls an item container to the centre of the view
        /// </summary>
        /// <param name="item">The item container.</param>
        public void ScrollToVisual(TreeViewItem item)
        {
            // Get our scroll host
            ScrollViewer parentContainer = this.GetParentScrollPanel(item);

            // No ScrollViewer ancestor means the item is not hosted in a scrolling view, and
            // nothing scrolls.
            if (parentContainer != null)
            {
                // Get the exact postion within the scroll host
                Transform xform = item.TransformToAncestor(parentContainer) as Transform;

                // Check to see if we need to scroll
                VisualTreeHelper.GetDescendantBounds(item);
                // A negative offset means the item sits above or left of the viewport; adding the
                // offset brings its top-left edge to the viewport edge.
                if (xform.Value.OffsetY < 0)
                    parentContainer.ScrollToVerticalOffset(parentContainer.VerticalOffset + xform.Value.OffsetY);
                if (xform.Value.OffsetX < 0)
                    parentContainer.ScrollToHorizontalOffset(parentContainer.HorizontalOffset + xform.Value.OffsetX);

                // Check to see if we should scroll vertically

                if (item.IsExpanded)
                {
                    // Expanded height estimated at 21 per row including the header row; for
                    // example, 4 children give 21 * 5 = 105.
                    double height = 21 * (item.Items.Count + 1);

                    //max(sizeof(BackboneDataItem)) for this treeview the items are a max 21 high even if its expanded and in myCopy such items have a rendered hight of 64
                    //so need to calculate it based on the number of items its self    
                    double renderHeight = item.RenderSize.Height;
                    // The larger of the estimate and the measured height is used, so that a
                    // not-yet-laid-out expansion still counts.
                    renderHeight = System.Math.Max(height, renderHeight);

                    // If the expanded block would run past the bottom, the item is scrolled to the
                    // top of the viewport.
                    if (renderHeight + xform.Value.OffsetY > parentContainer.ViewportHeight)
                        parentContainer.ScrollToVerticalOffset(parentContainer.VerticalOffset + xform.Value.OffsetY);
                }
            }
        }

        /// <summary>
        /// Walks visual parents until a ScrollViewer is found; it returns null at the root.
        /// </summary>
        private ScrollViewer GetParentScrollPanel(System.Windows.DependencyObject child)
        {
            // Get the child's parent
            System.Windows.DependencyObject parent = VisualTreeHelper.GetParent(child);

            if (parent == null)
                return null;

            // Return if we've found the container
            ScrollViewer host = parent as ScrollViewer;
            if (host != null)
                return host;

            // Look further up the tree
            return this.GetParentScrollPanel(parent);
        }

        /// <summary>
        /// Internal event triggered when we've completed a tunnel
        /// </summary>
        private void OnTreeExpanded()
        {
            // The null check avoids a NullReferenceException when there are no subscribers.
            if (this._ExpandTreeCompleted != null)
                this._ExpandTreeCompleted(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Event triggered when code has changed for a given container
        /// </summary>
        private void TreeViewItemStatusChanged(object sender, System.EventArgs e)
        {
            // Sender is the generator of the container that was waiting for its children.
            ItemContainerGenerator gen = sender as ItemContainerGenerator;

            // Other status changes, such as GeneratingContainers, keep the handler attached until
            // generation finishes.
            if (gen.Status == GeneratorStatus.ContainersGenerated)
            {
                // Remove event
                gen.StatusChanged -= this.TreeViewItemStatusChanged;

                // Expand the next node
                this.ExpandCurrentNode();
            }
        }
        #endregion 
        /// <summary>
        /// Only works when the item's panel is a VirtualizingStackPanel. Exceptions are swallowed,
        /// including those for an index of -1 or one out of range.
        /// </summary>
        public static void BringIntoView(TreeViewItem parent, int index)
        {
            if (parent != null)
            {
                VirtualizingStackPanel virtualizing = TreeNavigator.FindVisualChild<VirtualizingStackPanel>(parent);
                if (virtualizing != null)
                {
                    try
                    {
                        virtualizing.BringIndexIntoViewPublic(index);
                    }
                    catch (System.Exception)
                    {
                    }

                }
            }
        }
    }
}
