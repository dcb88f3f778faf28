/*
 * Root nodes are built from Items by Refresh, which runs each time the Items property is given a
 * new value. Child nodes are made lazily: a node whose item has children first gets a null
 * placeholder, and Node_Expanded swaps it for real nodes on first expand. Setting SelectedItem
 * climbs GetParentItem to the root, then descends matching nodes by GetItemKey. Expanding each
 * ancestor on the way is what creates the next level's nodes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Controls.MoxieTreeControl
{
    /// <summary>
    /// A tree of items of one type that the derived class describes: each item's key, children and parent. The
    /// tree shows Items as its roots, fills a node's children when it is expanded, and raises SelectedItemChanged
    /// with the new and the old item; setting SelectedItem expands the path down to the item and selects it.
    /// </summary>
    public abstract class TreeViewBase<T> : TreeView where T : class
    {
        /// <summary>
        /// Hides TreeView's own event so handlers receive data items rather than TreeViewItem
        /// nodes; each closed TreeViewBase&lt;T&gt; registers its own event because the owner type
        /// differs.
        /// </summary>
        public static readonly new RoutedEvent SelectedItemChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedItemChanged", RoutingStrategy.Bubble, typeof(RoutedTreeItemEventHandler<T>), typeof(TreeViewBase<T>));

        /// <summary>
        /// The callback fires only when Items gets a new value, so adding to or removing from the
        /// same collection does not rebuild the nodes.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register(
            "Items", typeof(IEnumerable<T>), typeof(TreeViewBase<T>), new PropertyMetadata(null, (d, e) => ((TreeViewBase<T>)d).Refresh()));

        public new event RoutedTreeItemEventHandler<T> SelectedItemChanged
        {
            add { AddHandler(SelectedItemChangedEvent, value); }
            remove { RemoveHandler(SelectedItemChangedEvent, value); }
        }

        /// <summary>The root items.</summary>
        public new IEnumerable<T> Items
        {
            get { return (IEnumerable<T>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        public new T SelectedItem
        {
            get
            {
                // Nodes are added to the tree directly, so the base selection is a TreeViewItem
                // and the data item sits in its DataContext.
                var node = base.SelectedItem as TreeViewItem;
                return node == null ? null : node.DataContext as T;
            }
            set
            {
                // Null only deselects the current node; it does not collapse anything.
                if (value == null)
                {
                    var node = base.SelectedItem as TreeViewItem;
                    if (node != null)
                    {
                        node.IsSelected = false;
                    }
                    return;
                }
                var path = new List<T>();
                // Inserting at the front makes the path run root first, e.g. C with parent B,
                // whose parent A has none, gives [A, B, C].
                for (var item = value; item != null; item = GetParentItem(item))
                {
                    path.Insert(0, item);
                }
                ItemsControl parent = this;
                TreeViewItem found = null;
                foreach (var item in path)
                {
                    // If any level has no node with a matching key, selection is left as it was.
                    found = FindNode(parent, item);
                    if (found == null)
                    {
                        return;
                    }
                    // This compares references: ancestors are expanded, the target itself is not.
                    if (item != value)
                    {
                        found.IsExpanded = true;
                    }
                    parent = found;
                }
                found.IsSelected = true;
            }
        }

        /// <summary>The key that tells items apart (kept across refreshes).</summary>
        public abstract string GetItemKey(T item);

        /// <summary>
        /// CreateNode treats a null or empty result as a leaf with no expander.
        /// </summary>
        public abstract ICollection<T> GetChildItems(T parent);

        /// <summary>
        /// Returns null for a root item, which ends the path walk in SelectedItem.
        /// </summary>
        public abstract T GetParentItem(T item);

        /// <summary>Builds the root nodes again from Items.</summary>
        public void Refresh()
        {
            // Clearing discards every node, so expansion state built up by the user is lost.
            base.Items.Clear();
            if (Items != null)
            {
                foreach (var item in Items)
                {
                    base.Items.Add(CreateNode(item));
                }
            }
        }

        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            base.OnSelectedItemChanged(e);
            var newNode = e.NewValue as TreeViewItem;
            var oldNode = e.OldValue as TreeViewItem;
            // A side with no node is reported as null, as when the first node gets selected.
            RaiseEvent(new RoutedTreeItemEventArgs<T>(newNode == null ? null : newNode.DataContext as T,
                                                      oldNode == null ? null : oldNode.DataContext as T));
        }

        private TreeViewItem CreateNode(T item)
        {
            var node = new TreeViewItem { Header = item, DataContext = item };
            var children = GetChildItems(item);
            if (children != null && children.Count > 0)
            {
                // A placeholder shows the expander until the node is expanded and its children are made.
                node.Items.Add(null);
                node.Expanded += Node_Expanded;
            }
            return node;
        }

        private void Node_Expanded(object sender, RoutedEventArgs e)
        {
            var node = (TreeViewItem)sender;
            // The check means children are built only once; later expands reuse the existing
            // nodes.
            if (node.Items.Count == 1 && node.Items[0] == null)
            {
                node.Items.Clear();
                foreach (var child in GetChildItems((T)node.DataContext))
                {
                    node.Items.Add(CreateNode(child));
                }
            }
        }

        private TreeViewItem FindNode(ItemsControl parent, T item)
        {
            var node = parent as TreeViewItem;
            // Expanding the parent first runs Node_Expanded, which fills a still-lazy level before
            // it is searched.
            if (node != null && !node.IsExpanded)
            {
                node.IsExpanded = true;
            }
            var key = GetItemKey(item);
            // Keys are compared as strings and the first match wins, so items with duplicate keys
            // resolve to the earlier node.
            return parent.Items.OfType<TreeViewItem>().FirstOrDefault(n => GetItemKey((T)n.DataContext) == key);
        }
    }
}
