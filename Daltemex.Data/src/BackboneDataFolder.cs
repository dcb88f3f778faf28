/*
 * Holds a folder's sub-folders and items in two observable lists exposed read-only, and keeps each
 * name unique across both lists without regard to case. AddChild and AddItem link the new entry to
 * this folder and its store before adding it. Remove raises the list event and then tells the
 * removed subtree it was deleted. Find walks a path of names down through FindChild and FindItem.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Daltemex.Data
{
    /// <summary>
    /// A folder of the data server: its sub-folders (Children) and items (Items), each kept in
    /// the order they were added, with change events for both.
    /// </summary>
    public partial class BackboneDataFolder : BackboneData
    {
        private readonly ObservableCollection<BackboneDataFolder> _Children = new ObservableCollection<BackboneDataFolder>();
        private readonly ObservableCollection<BackboneDataItem> _Items = new ObservableCollection<BackboneDataItem>();

        /// <summary>
        /// These wrap the private lists, so callers see every change but can add or remove entries
        /// only through AddChild, AddItem and Remove.
        /// </summary>
        private readonly ReadOnlyObservableCollection<BackboneDataFolder> _ReadOnlyChildren;
        private readonly ReadOnlyObservableCollection<BackboneDataItem> _ReadOnlyItems;

        public BackboneDataFolder(string name)
            : base(name)
        {
            _ReadOnlyChildren = new ReadOnlyObservableCollection<BackboneDataFolder>(_Children);
            _ReadOnlyItems = new ReadOnlyObservableCollection<BackboneDataItem>(_Items);
        }

        public event EventHandler ChildrenChanged;

        public event EventHandler ItemsChanged;

        /// <summary>The sub-folders.</summary>
        public ReadOnlyObservableCollection<BackboneDataFolder> Children
        {
            get { return _ReadOnlyChildren; }
        }

        public ReadOnlyObservableCollection<BackboneDataItem> Items
        {
            get { return _ReadOnlyItems; }
        }

        /// <summary>A folder has no value of its own.</summary>
        public override object Value
        {
            get { return null; }
            set { throw new NotSupportedException("A folder holds no value."); }
        }

        public bool IsRoot
        {
            get { return Parent == null; }
        }

        internal override PointerType PointerType
        {
            get { return PointerType.Folder; }
        }

        /// <summary>The sub-folder of that name (case ignored), or null.</summary>
        public BackboneDataFolder FindChild(string name)
        {
            lock (_Children)
            {
                return _Children.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>The item of that name (case ignored), or null.</summary>
        public BackboneDataItem FindItem(string name)
        {
            lock (_Items)
            {
                return _Items.FirstOrDefault(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase));
            }
        }

        internal void AddChild(BackboneDataFolder folder)
        {
            // A name can be used only once in a folder, counting folders and items together:
            // adding item "data" beside folder "Data" throws, since both lookups ignore case.
            if (FindChild(folder.Name) != null || FindItem(folder.Name) != null)
            {
                throw new InvalidOperationException("'" + FullPath + "' already holds '" + folder.Name + "'.");
            }
            folder.Parent = this;
            // SetStore carries this folder's store down through the added folder's whole subtree,
            // so everything built beneath it before adding joins the same store.
            folder.SetStore(Store);
            lock (_Children)
            {
                _Children.Add(folder);
            }
            ChildrenChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void AddItem(BackboneDataItem item)
        {
            if (FindChild(item.Name) != null || FindItem(item.Name) != null)
            {
                throw new InvalidOperationException("'" + FullPath + "' already holds '" + item.Name + "'.");
            }
            item.Parent = this;
            // An item has no children, so setting its own Store is enough.
            item.Store = Store;
            lock (_Items)
            {
                _Items.Add(item);
            }
            ItemsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns true only when the entry was a direct sub-folder or item of this folder; any
        /// other object, such as a cell, gives false. After a removal the list event is raised
        /// first, then OnDeleted notifies the entry and everything below it.
        /// </summary>
        internal bool Remove(BackboneData data)
        {
            var folder = data as BackboneDataFolder;
            if (folder != null)
            {
                bool removed;
                lock (_Children)
                {
                    removed = _Children.Remove(folder);
                }
                if (removed)
                {
                    ChildrenChanged?.Invoke(this, EventArgs.Empty);
                    folder.OnDeleted();
                }
                return removed;
            }
            var item = data as BackboneDataItem;
            if (item != null)
            {
                bool removed;
                lock (_Items)
                {
                    removed = _Items.Remove(item);
                }
                if (removed)
                {
                    ItemsChanged?.Invoke(this, EventArgs.Empty);
                    item.OnDeleted();
                }
                return removed;
            }
            return false;
        }

        /// <summary>
        /// Recurses into every sub-folder and sets each item's store, so a whole subtree moves to
        /// the new store at once.
        /// </summary>
        internal void SetStore(IDataStore store)
        {
            Store = store;
            foreach (var child in _Children)
            {
                child.SetStore(store);
            }
            foreach (var item in _Items)
            {
                item.Store = store;
            }
        }

        /// <summary>The folder or item at the given names below this folder, or null.</summary>
        internal BackboneData Find(string[] names)
        {
            // Starts at this folder, so an empty array returns the folder itself. For ["A","B"] it
            // finds A here, then B inside A, and returns null when A is an item.
            BackboneData current = this;
            foreach (var name in names)
            {
                var folder = current as BackboneDataFolder;
                if (folder == null)
                {
                    return null;
                }
                // A sub-folder wins over an item of the same name, though AddChild and AddItem
                // keep such pairs out.
                current = (BackboneData)folder.FindChild(name) ?? folder.FindItem(name);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }
    }
}
