// au contraire de l'UI arbre normal, on essaye ici de fondre les dossiers et fichiers dans une même liste


using System;
using System.Windows;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Daltemex.Data;

namespace Daltemex.Controls
{
    /// <summary>
    /// Presents a folder's subfolders followed by its items as one read-only list. Combined indices
    /// are mapped onto the two underlying collections, and their change notifications are re-raised
    /// with matching indices so a bound view stays in sync.
    /// </summary>
    public sealed class DataList : IList, INotifyCollectionChanged, IWeakEventListener
    {
        /// <summary>
        /// A shared cache keyed by folder. Its values are weak references, so a cached DataList can
        /// be collected once nothing else holds it, and it is rebuilt on the next request.
        /// </summary>
        static Dictionary<BackboneDataFolder, WeakReference> _DataLists;
        private BackboneDataFolder _Folder;

        /// <summary>
        /// Subscribing through CollectionChangedEventManager uses weak events, so the source
        /// collections do not keep this list alive; their notifications arrive in ReceiveWeakEvent.
        /// </summary>
        private DataList(BackboneDataFolder folder)
        {
            _Folder = folder;
            var r = _Folder.Children as INotifyCollectionChanged;
            CollectionChangedEventManager.AddListener(r, this);
            var p = _Folder.Items as INotifyCollectionChanged;
            CollectionChangedEventManager.AddListener(p, this);
        }


        /// <summary>
        /// Returns one shared instance per folder while that instance is alive. On the first call
        /// the dictionary is created and a new list is made, and a dead entry is overwritten with a
        /// fresh list.
        /// </summary>
        public static DataList GetDataList(BackboneDataFolder folder)
        {
            DataList dataList;
            if (_DataLists == null)
                _DataLists = new Dictionary<BackboneDataFolder, WeakReference>();
            else if (_DataLists.ContainsKey(folder))
            {
                var weakRef = _DataLists[folder];
                dataList = weakRef.Target as DataList;

                // Target is read before IsAlive is tested, so when the reference is alive the
                // local variable already holds the instance and it cannot be collected in between.
                if (weakRef.IsAlive) return dataList;
            }
            dataList = new DataList(folder);
            _DataLists[folder] = new WeakReference(dataList);
            return dataList;
        }

        /// <summary>
        /// Folders come first in the combined list, so their indices pass through unchanged.
        /// </summary>
        private void subFolders_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedEventArgs args;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, e.NewItems,
                                                                e.NewStartingIndex);
                    break;
                // A move keeps its items and both indices as they are, for the same reason.
                case NotifyCollectionChangedAction.Move:
                    args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, e.NewItems,
                                                                e.NewStartingIndex,
                                                                e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, e.OldItems,
                                                                e.OldStartingIndex);
                    break;
                // A replacement is reported as a Reset, so listeners rebuild the whole view
                // instead of patching individual entries.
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

        private void subItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedEventArgs args;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, e.NewItems,
                                                                e.NewStartingIndex + _Folder.Children.Count);
                    break;
                case NotifyCollectionChangedAction.Move:
                    args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, e.NewItems,
                                                                e.NewStartingIndex + _Folder.Children.Count,
                                                                e.OldStartingIndex + _Folder.Children.Count);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, e.OldItems,
                                                                e.OldStartingIndex + _Folder.Children.Count);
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

        private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // The handler is copied to a local first, so an unsubscribe after the null check
            // cannot leave a null delegate to invoke.
            NotifyCollectionChangedEventHandler eh = _CollectionChanged;
            if (eh != null)
            {
                eh(this, e);
            }
        }

        /// <summary>
        /// This is the private backing event: the public CollectionChanged forwards add and remove
        /// to it, and OnCollectionChanged raises it.
        /// </summary>
        private event NotifyCollectionChangedEventHandler _CollectionChanged;
        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add { _CollectionChanged += value; }
            remove { _CollectionChanged -= value; }
        }

        /// <summary>
        /// Lazily yields every subfolder and then every item; the list's enumerator uses it, so
        /// iteration order matches the indexer.
        /// </summary>
        public static IEnumerable GetData(BackboneDataFolder parentFolder)
        {
            foreach (BackboneDataFolder folder in parentFolder.Children)
                yield return folder;
            foreach (BackboneDataItem item in parentFolder.Items)
                yield return item;
        }

        public IEnumerator GetEnumerator()
        {
            return GetData(_Folder).GetEnumerator();
        }

        /// <summary>
        /// All mutating members throw NotSupportedException; the list changes only when the
        /// folder's own collections change.
        /// </summary>
        int IList.Add(object value)
        {
            throw new NotSupportedException();
        }

        void IList.Clear()
        {
            throw new NotSupportedException();
        }

        public bool Contains(object value)
        {
            var fold = value as BackboneDataFolder;
            var item = value as BackboneDataItem;
            if (fold != null)
                return _Folder.Children.Contains(fold);
            // A value that is neither a folder nor an item, including null, is reported as absent.
            return item != null && _Folder.Items.Contains(item);
        }

        public int IndexOf(object value)
        {
            var fold = value as BackboneDataFolder;
            var item = value as BackboneDataItem;
            if (fold != null)
                return _Folder.Children.IndexOf(fold);
            if (item != null)
            {
                int index = _Folder.Items.IndexOf(item);
                // Item positions are offset by the folder count: with 2 folders, Items index 0 is
                // combined index 2.
                if (index != -1)
                    return index + _Folder.Children.Count;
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

        public object this[int index]
        {
            get
            {
                if (index < 0)
                    throw new IndexOutOfRangeException();
                // With 2 folders and 3 items, index 1 returns the second folder, index 3 returns
                // Items[1], and index 5 throws.
                if (index < _Folder.Children.Count)
                    return _Folder.Children[index];
                index -= _Folder.Children.Count;
                if (index < _Folder.Items.Count)
                    return _Folder.Items[index];
                throw new IndexOutOfRangeException();
            }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Copies in enumeration order starting at the given index. If the destination is too
        /// short, Array.SetValue throws partway through, after the earlier elements have been
        /// written.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            foreach (object item in this)
            {
                array.SetValue(item, index);
                index++;
            }
        }

        public int Count
        {
            // Count is always the sum of the two collections' counts, which matches the highest
            // valid index plus one.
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

        #region IWeakEventListener Members

        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(CollectionChangedEventManager))
            {
                // Routing compares the sender by reference with the folder's current Children and
                // Items collections; any other sender returns false as not handled.
                if (sender == _Folder.Children)
                    subFolders_CollectionChanged(sender, e as NotifyCollectionChangedEventArgs);
                else if (sender == _Folder.Items)
                    subItems_CollectionChanged(sender, e as NotifyCollectionChangedEventArgs);
                else
                    return false;
                return true;
            }
            return false;
        }

        #endregion
    }
}
