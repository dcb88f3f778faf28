/*
 * Presents a folder's direct subfolders followed by its items as one read-only flat list that
 * raises collection-change notifications. GetDataList hands out one shared instance per folder and
 * holds it through a weak reference, so an unused list can be collected and later rebuilt. Each
 * instance listens weakly to the folder's Children and Items collections. ReceiveWeakEvent routes
 * each change to the handler for its source, which re-raises it with indexes converted to
 * flat-list positions. Indexing, IndexOf and Count use the same numbering: subfolders take
 * positions 0 to Children.Count-1 and items follow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Daltemex.Data;
using Daltemex.Common;
using System.Windows;

namespace Daltemex.Controls.Dialogs
{
    public sealed class DataList : IList, INotifyCollectionChanged, IWeakEventListener
    {
        /// <summary>
        /// Maps each folder to its list through weak references, so this cache alone does not keep
        /// a list alive.
        /// </summary>
        static Dictionary<BackboneDataFolder, WeakReference> _DataLists;
        BackboneDataFolder _Folder;

        /// <summary>
        /// Private so that lists are obtained only through GetDataList.
        /// CollectionChangedEventManager holds this listener weakly, so the folder's collections do
        /// not keep the list alive, and it delivers their events to ReceiveWeakEvent.
        /// </summary>
        DataList(BackboneDataFolder folder)
        {
            _Folder = folder;
            CollectionChangedEventManager.AddListener(_Folder.Children, this);
            CollectionChangedEventManager.AddListener(_Folder.Items, this);
        }

        /// <summary>
        /// Returns the cached list if its weak target is still alive; otherwise it builds a new
        /// list and stores it under the folder, replacing a dead entry. Target is read into result
        /// before IsAlive is checked, so when the check passes, result already holds a strong
        /// reference that cannot be collected in between. On the first call the dictionary is
        /// created and the lookup is skipped.
        /// </summary>
        public static DataList GetDataList(BackboneDataFolder folder)
        {
            if (_DataLists == null)
                _DataLists = new Dictionary<BackboneDataFolder, WeakReference>();
            else if (_DataLists.ContainsKey(folder))
            {
                WeakReference wr = _DataLists[folder];
                DataList result = wr.Target as DataList;
                if (wr.IsAlive)
                    return result;
            }

            DataList data = new DataList(folder);
            _DataLists[folder] = new WeakReference(data);
            return data;
        }

        /// <summary>
        /// Subfolders come first in the flat list, so their indexes pass through unchanged. Replace
        /// is raised as Reset rather than forwarded, and actions outside the five listed raise
        /// nothing.
        /// </summary>
        private void subFolders_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedEventArgs args;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, e.NewItems, e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Move:
                    args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, e.NewItems, e.NewStartingIndex, e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, e.OldItems, e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
                    break;
                default:
                    return;
            }
            OnCollectionChanged(args);
        }

        /// <summary>
        /// Items sit after all subfolders, so each index is shifted by the current subfolder count.
        /// For example, with 3 subfolders, an item added at items index 2 is reported at flat index
        /// 5. Replace and Reset are both raised as Reset.
        /// </summary>
        private void subItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedEventArgs args;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, e.NewItems, e.NewStartingIndex + _Folder.Children.Count);
                    break;
                case NotifyCollectionChangedAction.Move:
                    args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, e.NewItems, 
                        e.NewStartingIndex + _Folder.Children.Count, e.OldStartingIndex + _Folder.Children.Count);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, e.OldItems, e.OldStartingIndex + _Folder.Children.Count);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
                    break;
                default:
                    return;
            }
            OnCollectionChanged(args);
        }

        /// <summary>
        /// Backing field for the public CollectionChanged event; only OnCollectionChanged raises
        /// it.
        /// </summary>
        event NotifyCollectionChangedEventHandler _CollectionChanged;
        void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Copied to a local so the null check and the invocation see the same delegate, even
            // if a handler is removed in between.
            NotifyCollectionChangedEventHandler h = _CollectionChanged;
            if (h != null)
                h(this, e);
        }

        #region System.Collections.Specialized.INotifyCollectionChanged Members

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add { _CollectionChanged += value; }
            remove { _CollectionChanged -= value; }
        }

        #endregion

        #region IEnumerable Members
        /// <summary>
        /// Iterates through the direct subfolders and then the items of a folder, yielding them as one flat sequence.
        /// </summary>
        /// <param name="parentFolder"></param>
        /// <returns>Subfolders followed by items in a flat collection</returns>
        public static IEnumerable GetData(BackboneDataFolder parentFolder)
        {

            foreach (BackboneDataFolder folder in parentFolder.Children)
            {
                yield return folder;
            }

            // Items always follow every subfolder, which is the order the indexer and IndexOf
            // assume.
            foreach (BackboneDataItem item in parentFolder.Items)
            {
                yield return item;
            }
        }

        /// <summary>
        /// Each call starts a fresh pass over the folder's current contents.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return GetData(_Folder).GetEnumerator();
        }
        #endregion

        #region IList Members

        /// <summary>
        /// Add, Clear, Insert, Remove, RemoveAt and the indexer setter all throw
        /// NotSupportedException, so the list changes only when the folder's own collections
        /// change.
        /// </summary>
        int IList.Add(object value)
        {
            throw new NotSupportedException();
        }

        void IList.Clear()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Membership is decided by runtime type: folders are looked up in Children and items in
        /// Items. Anything else, including null, gives false.
        /// </summary>
        public bool Contains(object value)
        {
            BackboneDataFolder folder = value as BackboneDataFolder;
            if (folder != null)
                return _Folder.Children.Contains(folder);

            BackboneDataItem item = value as BackboneDataItem;
            if (item != null)
                return _Folder.Items.Contains(item);

            return false;
        }

        /// <summary>
        /// Returns the flat position. A folder's index in Children is returned as is. An item's
        /// index in Items is offset by the subfolder count; for example, item 0 with 4 subfolders
        /// gives 4. An item that is not found, or a value of any other type, gives -1.
        /// </summary>
        public int IndexOf(object value)
        {
            BackboneDataFolder folder = value as BackboneDataFolder;
            if (folder != null)
                return _Folder.Children.IndexOf(folder);

            BackboneDataItem item = value as BackboneDataItem;
            if (item != null)
            {
                int idx = _Folder.Items.IndexOf(item);
                if (idx != -1)
                    return idx + _Folder.Children.Count;
            }

            return -1;
        }

        void IList.Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        bool IList.IsReadOnly
        {
            get { return true; }
        }

        void IList.Remove(object value)
        {
            throw new NotSupportedException();
        }

        void IList.RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Negative indexes and indexes at or past Count throw IndexOutOfRangeException. Indexes
        /// below the subfolder count select a subfolder; the rest are reduced by that count and
        /// read from Items. For example, with 2 subfolders and 3 items, index 3 returns Items[1]
        /// and index 5 throws.
        /// </summary>
        public object this[int index]
        {
            get
            {
                if (index < 0)
                    throw new IndexOutOfRangeException();

                if (index < _Folder.Children.Count)
                    return _Folder.Children[index];

                index -= _Folder.Children.Count;

                if (index < _Folder.Items.Count)
                    return _Folder.Items[index];

                throw new IndexOutOfRangeException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }
        #endregion

        #region ICollection Members

        /// <summary>
        /// Writes the elements in enumeration order starting at index. Bounds are left to
        /// Array.SetValue, which throws if the array runs out.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            foreach (object item in this)
            {
                array.SetValue(item, index);
                ++index;
            }
        }

        /// <summary>
        /// Sum of both collections, matching the range the indexer accepts.
        /// </summary>
        public int Count
        {
            get { return _Folder.Children.Count + _Folder.Items.Count; }
        }

        bool ICollection.IsSynchronized
        {
            get { return true; }
        }

        object ICollection.SyncRoot
        {
            get { return new object(); }
        }
        #endregion

        #region IWeakEventListener Members

        /// <summary>
        /// Returns true only for CollectionChangedEventManager events whose sender is this folder's
        /// Children or Items collection, so the event counts as handled. Other senders return
        /// false. The sender is compared by reference to tell the two collections apart.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(CollectionChangedEventManager))
            {
                if (sender == _Folder.Children)
                    subFolders_CollectionChanged(sender, e as NotifyCollectionChangedEventArgs);
                else if (sender == _Folder.Items)
                    subItems_CollectionChanged(sender, e as NotifyCollectionChangedEventArgs);
                else return false;

                return true;
            }
            return false;
        }
        #endregion
    }
}
