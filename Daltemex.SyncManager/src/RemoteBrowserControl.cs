using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using Daltemex.Sync.Manager.Shared;

namespace Daltemex.SyncManager
{
    /// <summary>
    /// The tree of the drives and folders of the Sync Service's machine: a place is listed by the service when it is
    /// expanded (through the model); SelectedItem is the place selected.
    /// </summary>
    public class RemoteBrowserControl : UserControl
    {
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(RemoteResource), typeof(RemoteBrowserControl));

        private readonly TreeView _Tree = new TreeView();
        private RemoteBrowserClientModel _Model;

        public RemoteBrowserControl()
        {
            Content = _Tree;
            _Tree.SelectedItemChanged += (s, e) =>
            {
                var item = e.NewValue as TreeViewItem;
                SelectedItem = item == null ? null : item.Tag as RemoteResource;
            };
        }

        public RemoteResource SelectedItem
        {
            get { return (RemoteResource)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public RemoteBrowserClientModel Model
        {
            get { return _Model; }
            set
            {
                _Model = value;
                _Tree.Items.Clear();
                if (_Model != null)
                {
                    _Tree.Items.Add(NodeOf(_Model.Root));
                    // The root is listed at once, so the tree opens with the drives shown.
                    _Model.Browse(_Model.Root);
                }
            }
        }

        private TreeViewItem NodeOf(RemoteResource resource)
        {
            var node = new TreeViewItem { Header = resource.Name, Tag = resource };
            node.Expanded += (s, e) =>
            {
                // Expanded bubbles up from child items, so only this node's own expansion lists
                // it. Otherwise, expanding a child would also list every ancestor again.
                if (e.OriginalSource == node)
                {
                    _Model.Browse(resource);
                }
            };
            resource.Children.CollectionChanged += (s, e) =>
            {
                // Each change of the listing rebuilds all child nodes, so the expanded state of
                // grandchildren is lost.
                node.Items.Clear();
                foreach (var child in resource.Children)
                {
                    node.Items.Add(NodeOf(child));
                }
                // The node is opened so that the listing just received is shown.
                node.IsExpanded = true;
            };
            return node;
        }
    }
}
