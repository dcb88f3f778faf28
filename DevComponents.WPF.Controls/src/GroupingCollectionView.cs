using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Updated version of ListCollectionView that supports any type of IList, supports sorting
    /// and supports grouping with any GroupDescription.
    /// </summary>
    internal class GroupingCollectionView : ICollectionView, INotifyCollectionChanged, IList, ICollection, IEnumerable, IEditableCollectionView, IWeakEventListener
    {
        #region Private variables
        private ObservableCollection<object> _Groups;
        private ObservableCollection<GroupDescription> _GroupDescriptions;
        private SortDescriptionCollection _SortDescriptions;
        private CultureInfo _Culture;

        private DeferRefreshWorker _DeferRefreshWorker;

        private readonly IList _SourceCollection;
        private int _CurrentIndex = -1;

        private IEnumerable<object> _FilteredAndSortedItems;
        
        private Predicate<object> _Filter;

        private bool _IsGrouping;
        private bool _IsFiltered;
        private bool _IsSorted;

        private object _EditItem;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupingCollectionView"/> class.
        /// </summary>
        /// <param name="sourceCollection">The source collection.</param>
        public GroupingCollectionView(IList sourceCollection)
        {
            if (sourceCollection == null)
            {
                throw new ArgumentNullException("sourceCollection");
            }

            _SourceCollection = sourceCollection;
            var notify = SourceCollection as INotifyCollectionChanged;
            if (notify != null)
            {
                // The weak event manager subscribes without the source keeping a strong reference
                // to this view.
                CollectionChangedEventManager.AddListener(notify, this);
            }

            foreach (INotifyPropertyChanged item in _SourceCollection.OfType<INotifyPropertyChanged>())
            {
                // An empty property name subscribes to changes of every property on the item.
                PropertyChangedEventManager.AddListener(item, this, "");
            }

            _Groups = new ObservableCollection<object>();
        }

        #endregion

        #region ICollectionView

        /// <summary>
        /// Occurs when the underlying collection changes.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Gets a value indicating whether this view supports sorting.
        /// </summary>
        public bool CanSort { get { return true; } }

        /// <summary>
        /// Gets a value indicating whether this view supports grouping.
        /// </summary>
        public bool CanGroup { get { return true; } }

        /// <summary>
        /// Gets a value indicating whether this view supports filtering.
        /// </summary>
        public bool CanFilter { get { return false; } }

        /// <summary>
        /// Gets the underlying collection.
        /// </summary>
        public IEnumerable SourceCollection { get { return _SourceCollection; } }

        /// <summary>
        /// Gets or sets a callback used to determine if an item is suitable for inclusion in the view.
        /// </summary>
        public Predicate<object> Filter
        {
            get
            {
                return _Filter;
            }
            set
            {
                if (_Filter == value)
                {
                    return;
                }
                _Filter = value;
                ApplyFilter();
            }
        }

        /// <summary>
        /// Gets or sets the culture context for this view.
        /// </summary>
        public CultureInfo Culture
        {
            get
            {
                // The culture is read lazily from CurrentUICulture on first use and then kept.
                // Group names are computed with this culture.
                return _Culture ?? (_Culture = CultureInfo.CurrentUICulture);
            }
            set
            {
                _Culture = value;
            }
        }

        /// <summary>
        /// Gets the collection of GroupDescription objects that describe how the items in the collection are grouped in the view.
        /// </summary>
        public ObservableCollection<GroupDescription> GroupDescriptions
        {
            get
            {
                if (_GroupDescriptions != null)
                {
                    return _GroupDescriptions;
                }
                _GroupDescriptions = new ObservableCollection<GroupDescription>();
                // Any change to the group descriptions rebuilds all groups from scratch.
                _GroupDescriptions.CollectionChanged += (a, b) => ApplyGroupDescriptions();
                return _GroupDescriptions;
            }
        }

        /// <summary>
        /// Gets a collection of System.ComponentModel.SortDescription objects that describe how the items in the collection are sorted in the view.
        /// </summary>
        public SortDescriptionCollection SortDescriptions
        {
            get
            {
                if (_SortDescriptions != null)
                {
                    return _SortDescriptions;
                }
                _SortDescriptions = new SortDescriptionCollection();
                ((INotifyCollectionChanged)_SortDescriptions).CollectionChanged += (s, e) => ApplySortDescriptions(e);
                return _SortDescriptions;
            }
        }

        /// <summary>
        /// Requests a defer refresh on this collection.
        /// </summary>
        /// <returns>An IDisposable object that can be used to dispose of the call.</returns>
        public IDisposable DeferRefresh()
        {
            return new DeferRefreshWorker(this);
        }

        /// <summary>
        /// Re-creates the view.
        /// </summary>
        public void Refresh()
        {
            // Refresh takes the widest path that covers the current state. The sort path also
            // reapplies the filter and regrouping, and the filter path also regroups.
            if (_IsSorted)
            {
                ApplySortDescriptions(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
            else if (_IsFiltered)
            {
                ApplyFilter();
            }
            else
            {
                ApplyGroupDescriptions();
            }
        }
        
        /// <summary>
        /// A new read-only wrapper is returned on each read, all over the same _Groups collection.
        /// </summary>
        ReadOnlyObservableCollection<object> ICollectionView.Groups { get { return new ReadOnlyObservableCollection<object>(_Groups); } }
        bool ICollectionView.IsEmpty { get { return Count == 0; } }
        bool ICollectionView.MoveCurrentToPosition(int position)
        {
            CurrentIndex = position;
            return IsCurrentInView();
        }
        bool ICollectionView.MoveCurrentToFirst()
        {
            CurrentIndex = 0;
            return true;
        }
        bool ICollectionView.MoveCurrentToLast()
        {
            CurrentIndex = Count - 1;
            return true;
        }
        bool ICollectionView.MoveCurrentToNext()
        {
            // The position may advance to Count, which is the after-last position. In that case
            // the method returns false.
            if (CurrentIndex >= Count)
            {
                return false;
            }
            CurrentIndex += 1;
            return IsCurrentInView();
        }
        bool ICollectionView.MoveCurrentToPrevious()
        {
            // The position may step back to -1, which is the before-first position. In that case
            // the method returns false.
            if (CurrentIndex < 0)
            {
                return false;
            }
            CurrentIndex -= 1;
            return IsCurrentInView();
        }
        bool ICollectionView.MoveCurrentTo(object item)
        {
            CurrentIndex = IndexOf(item);
            return IsCurrentInView();
        }
        object ICollectionView.CurrentItem { get { return IsCurrentInView() ? this[CurrentIndex] : null; } }
        int ICollectionView.CurrentPosition { get { return CurrentIndex; } }
        bool ICollectionView.IsCurrentAfterLast { get { return CurrentIndex >= Count; } }
        bool ICollectionView.IsCurrentBeforeFirst { get { return CurrentIndex < 0; } }
        /// <summary>
        /// Occurs before the current item changes.
        /// </summary>
        public event CurrentChangingEventHandler CurrentChanging;
        /// <summary>
        /// Occurs after the current item has changed.
        /// </summary>
        public event EventHandler CurrentChanged;

        private bool IsCurrentInView()
        {
            return CurrentIndex >= 0 && CurrentIndex < Count;
        }

        private int CurrentIndex
        {
            get
            {
                return _CurrentIndex;
            }
            set
            {
                // Setting the same index raises neither CurrentChanging nor CurrentChanged.
                if (value == _CurrentIndex)
                {
                    return;
                }
                OnCurrentChanging();
                _CurrentIndex = value;
                OnCurrentChanged();
            }
        }
        #endregion

        #region Implementation of IEnumerable

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator GetEnumerator()
        {
            if (_IsGrouping)
            {
                return _Groups.GetEnumerator();
            }
            else if (_IsFiltered || _IsSorted)
            {
                return _FilteredAndSortedItems.GetEnumerator();
            }
            else
            {
                return _SourceCollection.GetEnumerator();
            }
        }

        #endregion

        #region Implementation of ICollection

        /// <summary>
        /// Copying is not supported by this view.
        /// </summary>
        /// <param name="array">The destination array.</param>
        /// <param name="index">The zero-based index in <paramref name="array"/> at which copying begins.</param>
        /// <exception cref="T:System.NotSupportedException">Always thrown.</exception>
        public void CopyTo(Array array, int index)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets the number of elements contained in the <see cref="T:System.Collections.ICollection"/>.
        /// </summary>
        /// <returns>The number of elements contained in the <see cref="T:System.Collections.ICollection"/>.</returns>
        public int Count
        {
            get
            {
                if (_IsGrouping)
                {
                    return _Groups.Count;
                }
                else if (_IsFiltered)
                {
                    return _FilteredAndSortedItems.Count();
                }
                else
                {
                    return _SourceCollection.Count;
                }
            }
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the <see cref="T:System.Collections.ICollection"/>.
        /// </summary>
        /// <returns>An object that can be used to synchronize access to the <see cref="T:System.Collections.ICollection"/>.</returns>
        public object SyncRoot { get { return new object(); } }

        /// <summary>
        /// Gets a value indicating whether access to the <see cref="T:System.Collections.ICollection"/> is synchronized (thread safe).
        /// </summary>
        /// <returns>true if access to the <see cref="T:System.Collections.ICollection"/> is synchronized (thread safe); otherwise, false.</returns>
        public bool IsSynchronized { get { return false; } }

        #endregion

        #region Implementation of IList

        /// <summary>
        /// Adds an item to the <see cref="T:System.Collections.IList"/>.
        /// </summary>
        /// <param name="value">The object to add to the <see cref="T:System.Collections.IList"/>.</param>
        /// <returns>
        /// The position into which the new element was inserted.
        /// </returns>
        /// <exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.IList"/> is read-only.-or- The <see cref="T:System.Collections.IList"/> has a fixed size. </exception>
        public int Add(object value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Determines whether the <see cref="T:System.Collections.IList"/> contains a specific value.
        /// </summary>
        /// <param name="value">The object to locate in the <see cref="T:System.Collections.IList"/>.</param>
        /// <returns>
        /// true if the <see cref="T:System.Object"/> is found in the <see cref="T:System.Collections.IList"/>; otherwise, false.
        /// </returns>
        public bool Contains(object value)
        {
            if (_IsGrouping)
            {
                return _Groups.Contains(value);
            }
            else if (_IsFiltered)
            {
                return _FilteredAndSortedItems.Contains(value);
            }
            else
            {
                return _SourceCollection.Contains(value);
            }
        }

        /// <summary>
        /// Removes all items from the <see cref="T:System.Collections.IList"/>.
        /// </summary>
        /// <exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.IList"/> is read-only. </exception>
        public void Clear()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Determines the index of a specific item in the <see cref="T:System.Collections.IList"/>.
        /// </summary>
        /// <param name="value">The object to locate in the <see cref="T:System.Collections.IList"/>.</param>
        /// <returns>
        /// The index of <paramref name="value"/> if found in the list; otherwise, -1.
        /// </returns>
        public int IndexOf(object value)
        {
            if (_IsGrouping)
            {
                return _Groups.IndexOf(value);
            }
            else if (_IsSorted || _IsFiltered)
            {
                return _FilteredAndSortedItems.IndexOf(value);
            }
            else
            {
                return _SourceCollection.IndexOf(value);
            }
        }

        /// <summary>
        /// Inserts an item to the <see cref="T:System.Collections.IList"/> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which <paramref name="value"/> should be inserted.</param>
        /// <param name="value">The object to insert into the <see cref="T:System.Collections.IList"/>.</param>
        /// <exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.IList"/> is read-only.-or- The <see cref="T:System.Collections.IList"/> has a fixed size. </exception>
        public void Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the <see cref="T:System.Collections.IList"/>.
        /// </summary>
        /// <param name="value">The object to remove from the <see cref="T:System.Collections.IList"/>.</param>
        /// <exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.IList"/> is read-only.-or- The <see cref="T:System.Collections.IList"/> has a fixed size. </exception>
        public void Remove(object value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Removes the <see cref="T:System.Collections.IList"/> item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        /// <exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.IList"/> is read-only.-or- The <see cref="T:System.Collections.IList"/> has a fixed size. </exception>
        public void RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        public object this[int index]
        {
            get
            {
                if (_IsGrouping)
                {
                    return _Groups[index];
                }
                else if (_IsSorted || _IsFiltered)
                {
                    return _FilteredAndSortedItems.GetItemAt(index);
                }
                else
                {
                    return _SourceCollection[index];
                }
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="T:System.Collections.IList"/> is read-only.
        /// </summary>
        /// <returns>true if the <see cref="T:System.Collections.IList"/> is read-only; otherwise, false.</returns>
        public bool IsReadOnly { get { return true; } }

        /// <summary>
        /// Gets a value indicating whether the <see cref="T:System.Collections.IList"/> has a fixed size.
        /// </summary>
        /// <returns>true if the <see cref="T:System.Collections.IList"/> has a fixed size; otherwise, false.</returns>
        public bool IsFixedSize { get { return false; } }

        #endregion

        #region Implementation of IEditableCollectionView

        /// <summary>
        /// Adding new items is not supported by this view.
        /// </summary>
        /// <exception cref="T:System.NotSupportedException">Always thrown.</exception>
        public object AddNew()
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Gets a value indicating whether a new item can be added to the collection.
        /// </summary>
        /// <returns>true if a new item can be added to the collection; otherwise, false.</returns>
        public bool CanAddNew { get { return false; } }
        /// <summary>
        /// Gets a value indicating whether an edit can be canceled.
        /// </summary>
        /// <returns>true if the edit can be canceled; otherwise, false.</returns>
        public bool CanCancelEdit { get { return false; } }
        /// <summary>
        /// Gets a value indicating whether an item can be removed from the collection.
        /// </summary>
        /// <returns>true if an item can be removed from the collection; otherwise, false.</returns>
        public bool CanRemove { get { return false; } }
        /// <summary>
        /// Canceling an edit is not supported by this view.
        /// </summary>
        /// <exception cref="T:System.NotSupportedException">Always thrown.</exception>
        public void CancelEdit()
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Ends the add transaction and discards the pending new item.
        /// </summary>
        public void CancelNew() { }
        /// <summary>
        /// Ends the current edit and refreshes the view.
        /// </summary>
        public void CommitEdit()
        {
            // Ending an edit refreshes everything, since the edited values may change sort, filter
            // or group placement.
            _EditItem = null;
            Refresh();
        }
        /// <summary>
        /// Ends the add transaction and saves the pending new item.
        /// </summary>
        public void CommitNew() { }
        /// <summary>
        /// Gets the item that is being added during the current add transaction.
        /// </summary>
        /// <returns>Always null, since adding new items is not supported.</returns>
        public object CurrentAddItem { get { return null; } }
        /// <summary>
        /// Gets the item in the collection being edited.
        /// </summary>
        /// <returns>The item in the collection being edited.</returns>
        public object CurrentEditItem { get { return _EditItem; } }
        /// <summary>
        /// Begins an edit transaction of the specified item.
        /// </summary>
        /// <param name="item">The item to edit.</param>
        public void EditItem(object item)
        {
            _EditItem = item;
        }
        /// <summary>
        /// Gets a value indicating whether a new item is being added to the collection.
        /// </summary>
        /// <returns>true if the collection view is currently adding an item; otherwise, false.</returns>
        public bool IsAddingNew { get { return false; } }
        /// <summary>
        /// Gets a value indicating whether an item in the collection is currently being edited.
        /// </summary>
        /// <returns>true if an item in the collection is currently being edited; otherwise, false.</returns>
        public bool IsEditingItem { get { return _EditItem != null; } }

        /// <summary>
        /// Gets or sets a value that specifies where to place a new item in the view.
        /// </summary>
        /// <returns>A value that specifies where to place a new item in the view.</returns>
        /// <exception cref="T:System.NotSupportedException">The view does not support new items. </exception>
        public NewItemPlaceholderPosition NewItemPlaceholderPosition
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }
        #endregion

        #region Model Handling
        /// <summary>
        /// Raises the <see cref="E:CurrentChanging" /> event.
        /// </summary>
        protected virtual void OnCurrentChanging()
        {
            var h = CurrentChanging;
            if (h != null)
            {
                h(this, new CurrentChangingEventArgs(false));
            }
        }

        /// <summary>
        /// Raises the <see cref="E:CurrentChanged" /> event.
        /// </summary>
        protected virtual void OnCurrentChanged()
        {
            var h = CurrentChanged;
            if (h != null)
            {
                h(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:CollectionChanged" /> event.
        /// </summary>
        /// <param name="args">The <see cref="NotifyCollectionChangedEventArgs" /> instance containing the event data.</param>
        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            var h = CollectionChanged;
            if (h != null)
            {
                h(this, args);
            }
        }

        /// <summary>
        /// Rebuilds the sorted sequence after SortDescriptions changes, then regroups or raises a
        /// single Reset. Three cases are handled: the list became empty, a new first description
        /// was added on its own, or any other change that needs a full re-sort.
        /// </summary>
        private void ApplySortDescriptions(NotifyCollectionChangedEventArgs collectionChangedArgs)
        {
            if (SortDescriptions.Count == 0)
            {
                // With no sort descriptions left, the cached sequence is kept only while a filter
                // applies, rebuilt as the filtered source in source order. Otherwise it is dropped
                // so reads fall through to the source collection.
                _FilteredAndSortedItems = _IsFiltered ? _SourceCollection.Cast<object>().Where(i => Filter(i)).ToArray() : null;
                _IsSorted = false;
            }
            else if (collectionChangedArgs.Action != NotifyCollectionChangedAction.Add || collectionChangedArgs.NewStartingIndex > 0)
            {
                // Complete reset required
                _FilteredAndSortedItems = ApplySortDescriptions(_FilteredAndSortedItems, SortDescriptions);
                if (_IsFiltered)
                {
                    _FilteredAndSortedItems = _FilteredAndSortedItems.Where(i => Filter(i));
                }
                // The sequence is materialized so that Count, IndexOf and the indexer work on a
                // fixed array. Without this they would re-run the lazy sort and filter on every
                // call.
                _FilteredAndSortedItems = _FilteredAndSortedItems.ToArray();
                _IsSorted = true;
            }
            else
            {
                // A description added at index 0 becomes the primary key. OrderBy is stable, so
                // sorting the current order by the new key alone keeps the previous order as the
                // tie-breaker. For example, with rows already in Age order, adding Name first
                // gives Name order, with equal names still in Age order. When nothing was sorted
                // or filtered yet, the cache is null, so the source is used instead.
                _FilteredAndSortedItems =
                    _IsSorted || _IsFiltered
                        ? ApplySortDescriptions(_FilteredAndSortedItems, collectionChangedArgs.NewItems.Cast<SortDescription>().ToList())
                        : ApplySortDescriptions(_SourceCollection.Cast<object>(), collectionChangedArgs.NewItems.Cast<SortDescription>().ToList());
                _FilteredAndSortedItems = _FilteredAndSortedItems.ToArray();
                _IsSorted = true;
            }

            // While grouping, the groups are rebuilt from the new order and raise their own Reset,
            // so a second notification is not needed here.
            if (_IsGrouping)
            {
                ApplyGroupDescriptions();
            }
            else
            {
                FireCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>
        /// Applies the sort descriptions to the specified items.
        /// </summary>
        /// <param name="itemsToSort">The items to sort.</param>
        /// <param name="sortDescriptions">The sort descriptions to be applied.</param>
        private static IEnumerable<object> ApplySortDescriptions(IEnumerable<object> itemsToSort, IList<SortDescription> sortDescriptions)
        {
            IEnumerable<object> sorted = itemsToSort;
            // Keys are applied from last to first. Each stable OrderBy keeps the order left by the
            // keys after it. For [Name, Age], rows are ordered by Age first, then by Name, so the
            // result is Name order with ties broken by Age.
            for (int i = sortDescriptions.Count - 1; i >= 0; i--)
            {
                SortDescription description = sortDescriptions[i];
                sorted = description.Direction == ListSortDirection.Descending ?
                    sorted.OrderByDescending(f => f.GetPropertyValue(description.PropertyName)) :
                    sorted.OrderBy(f => f.GetPropertyValue(description.PropertyName));
            }
            return sorted;
        }

        private void ApplyFilter()
        {
            IEnumerable<object> filtered;
            if (Filter != null)
            {
                // An existing filter result has already dropped items that the new predicate might
                // accept. The filter therefore starts again from the full source and then
                // re-sorts, because filtering the source loses the sort order.
                if (_IsFiltered)
                {
                    filtered = _SourceCollection.Cast<object>().Where(i => Filter(i));
                    if (_IsSorted)
                    {
                        filtered = ApplySortDescriptions(filtered, _SortDescriptions);
                    }
                }
                else if (_IsSorted)
                {
                    // Sorted but not yet filtered: the cached array holds every item in sorted
                    // order. Filtering it keeps that order without sorting again.
                    filtered = _FilteredAndSortedItems.Where(i => Filter(i));
                }
                else
                {
                    filtered = _SourceCollection.Cast<object>().Where(i => Filter(i));
                }
                _IsFiltered = true;
            }
            else if (_IsFiltered)
            {
                // Removing the filter restores every source item. When sorted, the whole source is
                // re-sorted. Otherwise the cache becomes null and reads go straight to the source.
                filtered = _IsSorted ? ApplySortDescriptions(_SourceCollection.Cast<object>(), _SortDescriptions) : null;
                _IsFiltered = false;
            }
            else
            {
                // No filter before or after, so nothing changes and no notification is sent.
                return;
            }

            _FilteredAndSortedItems = filtered != null ? filtered.ToArray() : null;

            if (_IsGrouping)
            {
                ApplyGroupDescriptions();
            }
            else
            {
                FireCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        private void ApplyGroupDescriptions()
        {
            // Grouping is active only while at least one group description exists. Enumeration,
            // Count, IndexOf and the indexer all switch to the top-level groups based on this
            // flag.
            _IsGrouping = _GroupDescriptions != null && _GroupDescriptions.Count > 0;

            if (_IsGrouping)
            {
                // Groups are built from the sorted and filtered sequence when one exists, so group
                // and item order follow the sort.
                IEnumerable<object> items = _IsSorted || _IsFiltered ? _FilteredAndSortedItems : _SourceCollection.Cast<object>();

                if (_Groups == null)
                {
                    _Groups = new ObservableCollection<object>();
                }
                ApplyGroupDescriptions(1, _Groups, items);
                FireCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
            else if (_Groups.Count > 0)
            {
                _Groups.Clear();
                FireCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>
        /// Recursive function thats is used to build nested groups.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <param name="groups">The groups.</param>
        /// <param name="items">The items.</param>
        private void ApplyGroupDescriptions(int level, IList<object> groups, IEnumerable<object> items)
        {
            // level is 1-based. Level 1 uses GroupDescriptions[0], and recursion continues until
            // level equals GroupDescriptions.Count.
            GroupDescription groupDescription = GroupDescriptions[level - 1];
            var pgd = groupDescription as PropertyGroupDescription;
            var groupingPropertyName = pgd != null ? pgd.PropertyName : null;
            // Existing group objects are collected so they can be reused for matching names.
            // Existing groups then keep their identity and update in place instead of being
            // replaced.
            GroupingCollectionGroup[] reusableGroups = groups.OfType<GroupingCollectionGroup>().ToArray();

            // GroupBy keeps groups in the order their first item appears. Sorted input therefore
            // gives groups in sort order, and items inside each group keep the input order.
            var itemGroups = items.GroupBy(i => groupDescription.GroupNameFromItem(i, level, Culture));
            int groupIndex = 0;
            foreach (IGrouping<object, object> grouping in itemGroups)
            {
                // A group is reused only when the description says the names match and the group
                // was built for the same property name. Otherwise a new group is created.
                GroupingCollectionGroup grp = reusableGroups.FirstOrDefault(g => groupDescription.NamesMatch(grouping.Key, g.Name));
                if (grp == null || grp.GroupingPropertyName != groupingPropertyName)
                {
                    grp = new GroupingCollectionGroup(groupingPropertyName, grouping.Key, level);
                    // Math.Min keeps the insert position within range when fewer groups exist than
                    // groupIndex.
                    groups.Insert(Math.Min(groupIndex, groups.Count), grp);
                }
                else if (groups.IndexOf(grp) != groupIndex)
                {
                    groups.Move(grp, groupIndex);
                }

                if (level < GroupDescriptions.Count)
                {
                    // Current sub-groups are copied into a list that the recursive call edits. The
                    // result is then pushed back into the group in one step.
                    var subGroups = grp.Items.ToList();
                    ApplyGroupDescriptions(level + 1, subGroups, grouping);
                    // New groups created are placed in a collection and added/removed to better support update notifications in the view while
                    // existing groups are updated as items are added/removed and don't produce additional notifications.
                    if (grp.HasSubGroups)
                    {
                        grp.UpdateItems(subGroups);
                    }
                    else
                    {
                        grp.ReplaceItems(subGroups);
                    }
                    // The flag records that this group now holds sub-groups, so the next rebuild
                    // picks UpdateItems or ReplaceItems correctly.
                    grp.HasSubGroups = true;
                }
                else
                {
                    // A group that held sub-groups now holds plain items, so its contents are
                    // replaced outright. A group that already held items is updated in place.
                    if (grp.HasSubGroups)
                    {
                        grp.ReplaceItems(grouping);
                    }
                    else
                    {
                        grp.UpdateItems(grouping.ToArray());
                    }
                    grp.HasSubGroups = false;
                }
                groupIndex ++;
            }

            // Groups past groupIndex have no items in the new grouping. They are removed from the
            // end so the remaining indices do not shift.
            for (int i = groups.Count - 1; i >= groupIndex; i--)
            {
                groups.RemoveAt(i);
            }
        }

        /// <summary>
        /// While a DeferRefresh is open, notifications are handed to the worker instead of being
        /// raised. This lets a batch of changes reach listeners as one event.
        /// </summary>
        private void FireCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            if (_DeferRefreshWorker == null)
            {
                OnCollectionChanged(args);
            }
            else
            {
                _DeferRefreshWorker.OnCollectionChanged(args);
            }
        }

        #endregion

        #region DeferRefreshWorker

        /// <summary>
        /// Buffers collection notifications between DeferRefresh and Dispose. Only one worker is
        /// active at a time because the view keeps just one reference.
        /// </summary>
        private class DeferRefreshWorker : IDisposable
        {
            #region Private variables

            private readonly GroupingCollectionView _CollectionView;

            private NotifyCollectionChangedEventArgs _CollectionChangedArgs;

            #endregion

            public DeferRefreshWorker(GroupingCollectionView collectionView)
            {
                _CollectionView = collectionView;
                // Registering here makes FireCollectionChanged buffer from this point on.
                _CollectionView._DeferRefreshWorker = this;
            }

            public void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
            {
                // The first notification is kept as it is, so a batch with one change is passed on
                // unchanged.
                if (_CollectionChangedArgs == null)
                {
                    _CollectionChangedArgs = args;
                    return;
                }

                // A second notification of any kind collapses the batch into one Reset. For
                // example, Add then Remove becomes one Reset, because separate indices could no
                // longer be trusted together.
                if (_CollectionChangedArgs.Action != NotifyCollectionChangedAction.Reset)
                {
                    _CollectionChangedArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
                }
            }

            public void Dispose()
            {
                // The reference is cleared before raising, so notifications caused by the handlers
                // are raised directly instead of being buffered into a worker that is already
                // done.
                _CollectionView._DeferRefreshWorker = null;
                // When nothing changed during the deferral, no event is raised at all.
                if (_CollectionChangedArgs != null)
                {
                    _CollectionView.OnCollectionChanged(_CollectionChangedArgs);
                }
            }
        }

        #endregion

        #region EventManager Handling

        /// <summary>
        /// Keeps the item property listeners in step with the source collection, then updates the
        /// view.
        /// </summary>
        private void HandleSourceCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (INotifyPropertyChanged item in e.NewItems.OfType<INotifyPropertyChanged>())
                {
                    PropertyChangedEventManager.AddListener(item, this, "");
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (INotifyPropertyChanged item in e.OldItems.OfType<INotifyPropertyChanged>())
                {
                    PropertyChangedEventManager.RemoveListener(item, this, "");
                }
            }
            else if (e.NewItems != null)
            {
                foreach (INotifyPropertyChanged item in e.NewItems.OfType<INotifyPropertyChanged>())
                {
                    PropertyChangedEventManager.RemoveListener(item, this, "");
                    PropertyChangedEventManager.AddListener(item, this, "");
                }
            }

            if (_IsSorted || _IsFiltered)
            {
                IEnumerable<object> items = _SourceCollection.Cast<object>();
                if (_IsFiltered)
                {
                    items = items.Where(i => Filter(i));
                }
                if (_IsSorted)
                {
                    items = ApplySortDescriptions(items, _SortDescriptions);
                }
                _FilteredAndSortedItems = items.ToArray();
            }

            // While grouping, a raw source event does not describe the group list, so the groups
            // are rebuilt instead of forwarding it.
            if (_IsGrouping)
            {
                ApplyGroupDescriptions();
            }
            else if (_IsSorted || _IsFiltered)
            {
                FireCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
            else
            {
                FireCollectionChanged(e);
            }
        }

        /// <summary>
        /// Any property change on any item refreshes the whole view, because the changed value
        /// might affect sorting, filtering or grouping.
        /// </summary>
        private void HandleItemPropertyChanged(PropertyChangedEventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Receives events from the centralized event manager.
        /// </summary>
        /// <param name="managerType">The type of the <see cref="T:System.Windows.WeakEventManager"/> calling this method.</param>
        /// <param name="sender">Object that originated the event.</param>
        /// <param name="e">Event data.</param>
        /// <returns>
        /// true if the listener handled the event. It is considered an error by the <see cref="T:System.Windows.WeakEventManager"/> handling in WPF to register a listener for an event that the listener does not handle. Regardless, the method should return false if it receives an event that it does not recognize or handle.
        /// </returns>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(PropertyChangedEventManager))
            {
                HandleItemPropertyChanged((PropertyChangedEventArgs)e);
                return true;
            }
            if (managerType == typeof(CollectionChangedEventManager))
            {
                HandleSourceCollectionChanged((NotifyCollectionChangedEventArgs)e);
                return true;
            }
            

            return false;
        }

        #endregion
    }
}
