/*
 * Keeps an observable list of decorators, at most one per BackboneDataItem, matched by reference
 * identity. Items enter through Add, either one at a time or for a whole folder. They also enter
 * through LinkToFolder, which fills the list from a folder and then follows that folder's Items
 * collection changes through AddItems and RemoveItems. Derived classes supply GetNewItem to build
 * each decorator. Every change to the list, from any path, goes through the constructor's
 * CollectionChanged handler, which raises a Count property change and CountChanged.
 */
using Daltemex.Data;
using Daltemex.Script.RunRequests;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Daltemex.Script.Decorators
{
    /// <summary>
    /// A base class for collections of BackboneDataItemDecorators that provides the ability to specify a BackboneDataFolder
    /// for the collection to be linked to.  The collection will build itself with decorators for all of the BackboneDataItems
    /// that are contained within the linked BackboneDataFolder.
    /// </summary>
    public abstract class BackboneDataItemDecoratorCollectionBase<TDecorator, TItem> : ObservableCollection<TDecorator>
        where TDecorator : BackboneDataItemDecoratorBase<TItem>
        where TItem : class
    {

        #region Events

        /// <summary>
        /// Backing delegate for CountChanged; the accessors combine and remove handlers by hand
        /// instead of using a field-like event.
        /// </summary>
        private EventHandler _CountChanged;
        public event EventHandler CountChanged
        {
            add
            {
                _CountChanged = (EventHandler)Delegate.Combine(_CountChanged, value);
            }
            remove
            {
                _CountChanged = (EventHandler)Delegate.Remove(_CountChanged, value);
            }
        }
        private void OnCountChanged()
        {
            if (_CountChanged != null)
            {
                _CountChanged(this, EventArgs.Empty);
            }
        }

        #endregion

        #region LinkedFolder

        /// <summary>
        /// Folder whose Items collection the list currently mirrors, or null when unlinked;
        /// LinkToFolder is the only place that sets it.
        /// </summary>
        private BackboneDataFolder _LinkedFolder;

        #endregion

        #region BackboneDataItems

        /// <summary>
        /// Builds a new array on each read, in list order, so callers get a snapshot that later
        /// changes to the list do not alter. Add and AddItems use it for their reference-identity
        /// duplicate checks.
        /// </summary>
        public BackboneDataItem[] BackboneDataItems
        {
            get
            {
                var items = from decorator in this select decorator.BackboneDataItem;
                return items.ToArray();
            }
        }

        #endregion

        #region Indexers

        /// <summary>
        /// Gets the decorator for the specified BackboneDataItem.
        /// </summary>
        public TDecorator this[BackboneDataItem dataItem]
        {
            get
            {
                if (!this.Contains(dataItem))
                {
                    throw new ArgumentOutOfRangeException("The collection does not contain a decorator for the backbone data item " + dataItem.Pointer.FullPath);
                }
                return (from decorator in this where object.ReferenceEquals(decorator.BackboneDataItem, dataItem) select decorator).FirstOrDefault();
            }
        }

        /// <summary>
        /// Gets the decorator for the specified item.
        /// </summary>
        public TDecorator this[TItem item]
        {
            get
            {
                // Looks up by the decorator's Item reference; since a decorator's Item is assigned
                // once in its constructor, a lookup with the same instance keeps matching after
                // its value is refreshed.
                if (!this.Contains(item))
                {
                    throw new ArgumentOutOfRangeException("The collection does not contain a decorator for the specified item.");
                }
                return (from decorator in this where object.ReferenceEquals(decorator.Item, item) select decorator).FirstOrDefault();
            }
        }

        #endregion Indexers

        #region Constructors

        public BackboneDataItemDecoratorCollectionBase()
        {
            // Subscribing here means every Add, Remove, Clear or replace, including those driven
            // by a linked folder, ends in the Count notification and CountChanged.
            CollectionChanged += BackboneDataItemDecoratorCollectionBase_CollectionChanged;
        }

        #endregion

        #region Add/Remove

        public TDecorator Add(BackboneDataItem backboneDataItem)
        {
            // Rejects a second decorator for the same BackboneDataItem instance with
            // ArgumentException, leaving the list unchanged.
            if ((from bdi in this.BackboneDataItems where object.ReferenceEquals(bdi, backboneDataItem) select bdi).FirstOrDefault() != null)
            {
                throw new ArgumentException("The collection already contains a decorator for the backbone data item " + backboneDataItem.Pointer.FullPath);
            }
            TDecorator decorator = GetNewItem(backboneDataItem);
            base.Add(decorator);
            return decorator;
        }

        public void Add(BackboneDataFolder backboneDataFolder)
        {
            // Adds in folder order and stops at the first item that already has a decorator; items
            // added before that point stay in the list.
            foreach (BackboneDataItem dataItem in backboneDataFolder.Items)
            {
                this.Add(dataItem);
            }
        }

        public bool Contains(BackboneDataItem backboneDataItem)
        {
            return (from decorator in this where object.ReferenceEquals(decorator.BackboneDataItem, backboneDataItem) select decorator).FirstOrDefault() != null;
        }

        public bool Contains(TItem item)
        {
            return (from decorator in this where object.ReferenceEquals(decorator.Item, item) select decorator).FirstOrDefault() != null;
        }

        public void Remove(BackboneDataItem backboneDataItem)
        {
            // Raises ArgumentException when no decorator wraps this exact instance; otherwise
            // removes the first match, which the duplicate check in Add makes the only one.
            var decorator = (from dec in this where object.ReferenceEquals(dec.BackboneDataItem, backboneDataItem) select dec).FirstOrDefault();
            if (decorator == null)
            {
                throw new ArgumentException("The collection does not contain a decorator for the backbone data item " + backboneDataItem.Pointer.FullPath);
            }
            base.Remove(decorator);
        }

        #endregion

        #region LinkFolder Methods

        /// <summary>
        /// Links the collection to the specified folder by adding decorators for all BackboneDataItems in the folder
        /// and all new BackboneDataItems added to the linked BackboneDataFolder.  If for some reason the folder that is linked
        /// to the collection is changed, all of the decorators will be replaced by ones for the BackboneDataItems within 
        /// the new BackboneDataFolder and the collection will then be linked to the new BackboneDataFolder.
        /// </summary>
        public void LinkToFolder(BackboneDataFolder folder)
        {
            // Re-linking to the folder already linked does nothing, so the list is not rebuilt;
            // passing null unlinks and empties the list.
            if (!object.ReferenceEquals(folder, _LinkedFolder))
            {
                if (_LinkedFolder != null)
                {
                    // Handlers are detached from the old folder before the list is cleared, so
                    // later changes in that folder no longer reach this list.
                    _LinkedFolder.ItemsChanged -= _LinkedFolder_ItemsChanged;
                    ((INotifyCollectionChanged)_LinkedFolder.Items).CollectionChanged -= _LinkedFolderItems_CollectionChanged;
                    this.Clear();
                }
                _LinkedFolder = folder;
                if (_LinkedFolder != null)
                {
                    // Fills the list from the folder's current items, then subscribes so later
                    // additions, removals and resets in the folder are mirrored here.
                    AddItems(_LinkedFolder.Items);
                    _LinkedFolder.ItemsChanged += _LinkedFolder_ItemsChanged;
                    ((INotifyCollectionChanged)_LinkedFolder.Items).CollectionChanged += _LinkedFolderItems_CollectionChanged;
                }
            }
        }

        #endregion

        #region Item Methods

        private void AddItems(System.Collections.IList items)
        {
            // Copies the changed items into an array, then drops any already wrapped, so a
            // duplicate never reaches Add and its ArgumentException. Example: new items A, B, C
            // with B present leaves A, C.
            BackboneDataItem[] linkedItems = new BackboneDataItem[items.Count];
            items.CopyTo(linkedItems, 0);
            linkedItems = (from item in linkedItems where (from bdi in BackboneDataItems where object.ReferenceEquals(bdi, item) select bdi).FirstOrDefault() == null select item).ToArray();
            // Walks backwards, so decorators are appended in reverse of the given order; with A, C
            // left, C is added before A.
            for (int index = linkedItems.Length - 1; index >= 0; index--)
            {
                BackboneDataItem item = linkedItems[index];
                this.Add(item);
            }
        }

        private void RemoveItems(System.Collections.IList items)
        {
            BackboneDataItem[] linkedItems = new BackboneDataItem[items.Count];
            items.CopyTo(linkedItems, 0);
            // Keeps only items that currently have a decorator, so Remove never throws for an item
            // this list never held.
            linkedItems = (from item in linkedItems where (from bdi in BackboneDataItems where object.ReferenceEquals(bdi, item) select bdi).FirstOrDefault() != null select item).ToArray();
            foreach (BackboneDataItem item in linkedItems)
            {
                this.Remove(item);
            }
        }

        #endregion

        #region Linked Folder Methods

        private void _LinkedFolder_ItemsChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Add and Remove mirror just the changed items; Reset discards every decorator and
        /// rebuilds from the folder's full Items list.
        /// </summary>
        private void _LinkedFolderItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddItems(e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveItems(e.OldItems);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    this.Clear();
                    AddItems(_LinkedFolder.Items);
                    break;
            }
        }

        #endregion

        #region Abstract Methods

        /// <summary>
        /// Called by Add for each BackboneDataItem that gets a decorator; Contains and the indexers
        /// compare the returned decorator's BackboneDataItem by reference.
        /// </summary>
        protected abstract TDecorator GetNewItem(BackboneDataItem backboneDataItem);

        #endregion

        #region BackboneDataItemDecoratorCollectionBase

        private void BackboneDataItemDecoratorCollectionBase_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnCountChanged();
        }

        #endregion
    }
}
