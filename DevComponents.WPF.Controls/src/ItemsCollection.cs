/*
 * Presents a CollectionView whose work is passed to an inner ICollectionView built over a source
 * collection. That source is set explicitly, fetched lazily from an IEnumerableProvider, or
 * created on demand as an internal ObservableCollection<object>. Many members first call
 * EnsureCollection, which connects a source through ConnectCollection. ConnectCollection picks the
 * inner view, carries over the remembered filter, the effective sort and group descriptions and
 * the placeholder position, raises a Reset, and subscribes through weak event managers;
 * ReceiveWeakEvent then forwards the view's change and currency events. Adding new items goes
 * through the view's editable interfaces and raises routed events on a weakly held host element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;

namespace DevComponents.WPF.Controls
{
   /// <summary>
   /// This collection uses CV pretty extensively so that it can provide some extra fuctionality: 
   /// Grouping, Filter, Sorting extension points, AddNewItemEvents, and INotifyPropertyChanged
   /// event consolidation.
   /// 
   /// CompositeCollection:
   /// 1) it's a pure wrapper that doesn't provide much extra
   /// functionality and requires that consumers know about it.
   /// 2) CV also has you use it if you want MVVM-like 
   /// functionality, so you're likely to have some consumer wanting to 
   /// pass in another CV instead.  It shouldn't then be too hard to support it
   /// as well (in this collection specifically, within EnsureCollection()).
   /// 
   /// ObservableCollection<object> collection
   /// 
   /// It may not work great off a thread.
   /// It doesn't provide all the extra functionality we need.
   /// </summary>
   public class ItemsCollection : CollectionView, IList, IEditableCollectionViewAddNewItem, IEditableCollectionView, IWeakEventListener
   {
      /// <summary>
      /// Raised on the host after CreateNewItemWithoutAdding constructs an item and before it is
      /// added; a handler that sets Handled cancels the add.
      /// </summary>
      public static readonly RoutedEvent InitializingNewItemEvent = EventManager.RegisterRoutedEvent("InitializingNewItem", RoutingStrategy.Bubble, typeof(InitializingNewItemEventHandler), typeof(ItemsCollection));
      /// <summary>
      /// Raised on the host after AddNewItem(object) or AddNew returns a non-null item from the
      /// inner view.
      /// </summary>
      public static readonly RoutedEvent NewItemAddedEvent = EventManager.RegisterRoutedEvent("NewItemAdded", RoutingStrategy.Bubble, typeof(NewItemAddedEventHandler), typeof(ItemsCollection));

      #region GroupingMethod enum

      /// <summary>
      /// None disables grouping: CanGroup is false and Groups and GroupDescriptions return null.
      /// Default groups through whatever view ConnectCollection picks. ViaGroupingCollection makes
      /// ApplyEffectiveGroupDescriptions reconnect the source through a GroupingCollectionView.
      /// </summary>
      private enum GroupingMethod
      {
         None,
         Default,
         ViaGroupingCollection
      } ;

      #endregion GroupingMethod enum

      /// <summary>
      /// Fixed for the lifetime of the instance by the host type passed to the constructor.
      /// </summary>
      private readonly GroupingMethod _GroupingMethod = GroupingMethod.Default;
      /// <summary>
      /// Weak so this collection does not keep its host alive; every routed event raise checks
      /// IsAlive first, and no events are raised when no host was given.
      /// </summary>
      private readonly WeakReference _HostReference = null;
      /// <summary>
      /// Holds the filter while no inner view can take it. ConnectCollection applies it to the next
      /// view, and disconnecting copies the view's filter back here so it survives.
      /// </summary>
      private Predicate<object> _Filter;
      /// <summary>
      /// Set only inside Move, so the Remove and Insert notifications forwarded from the inner view
      /// are dropped and a single Move notification replaces them.
      /// </summary>
      private bool _SuspendCollectionChanged;
      /// <summary>
      /// The inner view that does the real filtering, sorting, grouping, currency and editing; it
      /// stays null while no source is connected.
      /// </summary>
      private ICollectionView _CollectionView;
      /// <summary>
      /// Stays null until a source is set explicitly, obtained from the provider, or created
      /// internally by EnsureCollection(true).
      /// </summary>
      private IEnumerable _Collection;
      private IEnumerableProvider _EnumerableProvider;
      /// <summary>
      /// The effective descriptions are the master copies: they stay usable before any view exists,
      /// and ConnectCollection and the change handlers copy them into the inner view.
      /// </summary>
      private SortDescriptionCollection _EffectiveSortDescriptions;
      private ObservableCollection<GroupDescription> _EffectiveGroupDescriptions;
      /// <summary>
      /// Prevents double subscription; RemoveCollectionViewEventHandlers resets it on every
      /// reconnect.
      /// </summary>
      private bool _CollectionEventHandlersAdded = false;

      /// <summary>
      /// The base view is built over an empty sequence; items are read from the inner view through
      /// the overrides below.
      /// </summary>
      public ItemsCollection()
         : base(Enumerable.Empty<object>())
      {
      }

      /// <summary>
      /// For example, an AdvTree host selects ViaGroupingCollection, an AdvTreeNode host selects
      /// None, and any other host, or null, keeps Default.
      /// </summary>
      public ItemsCollection(FrameworkElement host)
         : this()
      {
         if (host is AdvTree) _GroupingMethod = GroupingMethod.ViaGroupingCollection;
         else if (host is AdvTreeNode) _GroupingMethod = GroupingMethod.None;

         if (host != null) _HostReference = new WeakReference(host);
      }

      /// <summary>
      /// Used to explicitly set the source collection, re-trying the EnumerationProvider.
      /// </summary>
      public void SetSourceCollection(IEnumerable newCollection)
      {
         // Cleared before the identity check, so even re-setting the current source marks it as
         // external and lets NewItemPlaceholderPosition be pushed to the view.
         UsingInternalCollection = false;
         if (newCollection == _Collection)
            return;

         // Passing null disconnects the view; if a provider exists, the next EnsureCollection asks
         // it for a new source.
         ConnectCollection(newCollection);
      }

      /// <summary>
      /// Clears the collection being enumerated, the EnumerationProvider still exists and is intact.
      /// </summary>
      public void ClearSourceCollection()
      {
         // The provider is unsubscribed before being dropped, so its later property changes no
         // longer raise Reset here.
         var inpc = _EnumerableProvider as INotifyPropertyChanged;
         if (inpc != null)
            inpc.PropertyChanged -= _EnumerableProvider_PropertyChanged;
         _EnumerableProvider = null;
         UsingInternalCollection = false;

         // Disconnecting keeps the current filter in _Filter and raises a Reset.
         ConnectCollection(null);
      }

      /// <summary>
      /// Builds an instance of the source's member type and adds it through AddNewItem(object). If
      /// a handler cancels, it returns null without adding. Falls back to AddNew when nothing was
      /// built, for example when the member type has no public parameterless constructor or
      /// CanAddNewItem is false; AddNew throws if the view cannot add either.
      /// </summary>
      public object AddNewItem()
      {
         bool canceled = false;
         object newItem = null;
         if (CanAddNewItem)
         {
            newItem = CreateNewItemWithoutAdding(out canceled);
            if (!canceled && newItem != null)
            {
               newItem = AddNewItem(newItem);
            }
         }

         if (newItem == null && !canceled)
         {
            newItem = AddNew();
         }
         return newItem;
      }

      /// <summary>
      /// Asks the source when one is connected and otherwise the provider, without forcing a
      /// connection, so IsEmpty never creates a source.
      /// </summary>
      public bool HasItems
      {
         get
         {
            if (_Collection != null)
               return _Collection.HasItems();

            return _EnumerableProvider != null && _EnumerableProvider.HasItems;
         }
      }

      /// <summary>
      /// Moves by remove and reinsert while forwarding is suspended, then reports one Move.
      /// Example: an item at 2 moved to 5 is removed at 2, inserted at 5 in the source list, and
      /// reported as old index 2, new index 5. Insert needs the source to be an IList.
      /// </summary>
      public void Move(object item, int newIndex)
      {
         int oldIndex = IndexOf(item);

         if (oldIndex < 0)
            throw new InvalidOperationException("Cannot move item, item is not a member of the collection");

         if (oldIndex == newIndex)
            return;

         _SuspendCollectionChanged = true;
         Remove(item);
         Insert(newIndex, item);
         _SuspendCollectionChanged = false;

         // The item, new index and old index are combined into one notification in place of the
         // suppressed Remove and Insert.
         var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, item, newIndex, oldIndex);
         OnCollectionChanged(args);
      }

      /// <summary>
      /// True only when the inner view exposes at least one group; false when grouping is disabled
      /// or no view is connected.
      /// </summary>
      public bool IsGrouping
      {
         get
         {
            var g = Groups;
            return g != null && g.Count > 0;
         }
      }

      /// <summary>
      /// Raised just before changed effective group descriptions are reapplied to a connected view,
      /// while the old groups are still in place.
      /// </summary>
      internal event EventHandler GroupsChanging;

      /// <summary>
      /// True only while the source is the ObservableCollection that EnsureCollection created
      /// itself; NewItemPlaceholderPosition is not pushed to the view in that case.
      /// </summary>
      internal bool UsingInternalCollection { get; private set; }

      /// <summary>
      /// Uses the source's MemberType extension and falls back to object when no source is
      /// connected.
      /// </summary>
      internal Type ItemType
      {
         get
         {
            if (_Collection == null)
               return typeof(object);
            return _Collection.MemberType();
         }
      }

      /// <summary>
      /// Disconnects the current source and the old provider, then subscribes to the new one. The
      /// source is not fetched here; the next EnsureCollection calls GetEnumerable, and the Reset
      /// tells listeners to re-read.
      /// </summary>
      internal void SetEnumerationProvider(IEnumerableProvider provider)
      {
         if (provider == _EnumerableProvider)
            return;

         ClearSourceCollection();

         _EnumerableProvider = provider;

         var inpc = _EnumerableProvider as INotifyPropertyChanged;
         if (inpc != null)
            inpc.PropertyChanged += _EnumerableProvider_PropertyChanged;

         OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
      }

      /// <summary>
      /// Any property change on the provider raises Reset, whatever the property name; the
      /// connected source is not replaced.
      /// </summary>
      void _EnumerableProvider_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
      }

      /// <summary>
      /// Makes sort a master collection mirrored into the view. With no view, the collection is
      /// only stored and watched, and ConnectCollection copies it later. With a view, it is copied
      /// at once.
      /// </summary>
      internal void SetEffectiveSortDescriptions(SortDescriptionCollection sort)
      {
         if (_EffectiveSortDescriptions == sort)
            return;
         if (_EffectiveSortDescriptions != null)
         {
            ((INotifyCollectionChanged)_EffectiveSortDescriptions).CollectionChanged -= HandleEffectiveSortDescriptionsChanged;
         }

         // A view that cannot sort keeps its current descriptions, and the passed collection is
         // not stored.
         if (_CollectionView != null && !_CollectionView.CanSort)
            return;

         _EffectiveSortDescriptions = sort;
         if (_EffectiveSortDescriptions == null)
            return;
         ((INotifyCollectionChanged)_EffectiveSortDescriptions).CollectionChanged += HandleEffectiveSortDescriptionsChanged;

         if (_CollectionView == null)
            return;
         // DeferRefresh batches the copy so the inner view refreshes once when the block ends,
         // instead of after each description.
         using (DeferRefresh())
         {
            CloneList(_EffectiveSortDescriptions, _CollectionView.SortDescriptions);
         }
      }

      /// <summary>
      /// Clears only when the caller passes the collection that is currently effective, so one
      /// owner cannot remove descriptions set by another.
      /// </summary>
      internal void ClearEffectiveSortDescriptions(SortDescriptionCollection sort)
      {
         if (_EffectiveSortDescriptions == sort)
         {
            SetEffectiveSortDescriptions(null);
         }
      }

      /// <summary>
      /// Swaps the watched master group collection and applies it when it has entries or when it
      /// replaces an older one, so stale grouping is removed. Example: null to an empty collection
      /// is only stored; a two-entry collection to null is applied.
      /// </summary>
      internal void SetEffectiveGroupDescriptions(ObservableCollection<GroupDescription> groups)
      {
         if (_EffectiveGroupDescriptions == groups)
            return;
         var old = _EffectiveGroupDescriptions;
         if (old != null)
         {
            old.CollectionChanged -= HandleEffectiveGroupDescriptionsChanged;
         }
         _EffectiveGroupDescriptions = groups;
         if (_EffectiveGroupDescriptions != null)
         {
            _EffectiveGroupDescriptions.CollectionChanged += HandleEffectiveGroupDescriptionsChanged;
            // An empty first collection is not applied, since there is nothing to group and no old
            // grouping to undo.
            if (_EffectiveGroupDescriptions.Count > 0 || old != null)
            {
               ApplyEffectiveGroupDescriptions();
            }
         }
         else
         {
            if (old != null)
            {
               ApplyEffectiveGroupDescriptions();
            }
         }
      }

      internal void ClearEffectiveGroupDescriptions(ObservableCollection<GroupDescription> groups)
      {
         if (_EffectiveGroupDescriptions == groups)
         {
            SetEffectiveGroupDescriptions(null);
         }
      }

      /// <summary>
      /// Checks the source directly without connecting one; false when there is no source or it is
      /// not an IList.
      /// </summary>
      internal bool UnderlyingCollectionContains(object item)
      {
         var list = _Collection as IList;
         return list != null && list.Contains(item);
      }

      /// <summary>
      /// Returns null with canceled true when there is no source. The type comes from MemberType
      /// and needs a public parameterless constructor. If there is none, it returns null with
      /// canceled false, which lets AddNewItem() fall back to AddNew.
      /// </summary>
      internal object CreateNewItemWithoutAdding(out bool canceled)
      {
         canceled = false;
         if (_Collection == null)
         {
            canceled = true;
            return null;
         }

         object newItem = null;
         //use same type for a new item
         var type = _Collection.MemberType();
         if (type != null)
         {
            ConstructorInfo ci = type.GetConstructor(Type.EmptyTypes);
            if (ci != null)
            {
               newItem = ci.Invoke(null);
            }
         }

         if (newItem != null && _HostReference != null && _HostReference.IsAlive)
         {
            InitializingNewItemEventArgs args = new InitializingNewItemEventArgs(ItemsCollection.InitializingNewItemEvent, newItem, this);
            ((UIElement)_HostReference.Target).RaiseEvent(args);
            // A handler that marks the InitializingNewItem event as handled cancels creation, and
            // the item is discarded.
            canceled = args.Handled;
         }

         return canceled ? null : newItem;
      }

      /// <summary>
      /// May connect a source from the provider but never creates the internal collection just to
      /// answer.
      /// </summary>
      public override bool CanGroup
      {
         get
         {
            if (_GroupingMethod == GroupingMethod.None)
               return false;

            EnsureCollection(false);
            return _CollectionView != null && _CollectionView.CanGroup;
         }
      }

      public override ReadOnlyObservableCollection<object> Groups
      {
         get
         {
            if (_GroupingMethod == GroupingMethod.None)
               return null;

            EnsureCollection(false);
            return _CollectionView != null ? _CollectionView.Groups : null;
         }
      }


      /// <summary>
      /// CV.GroupDescriptions prior to refresh are not usable, so even through refresh is defferable pending group items that
      /// are added via the CollectionChanged event for grouping could use the effective values which are always available.
      /// </summary>
      public override ObservableCollection<GroupDescription> GroupDescriptions
      {
         // Effective descriptions win. Otherwise the connected view's own collection is returned,
         // and edits to it are not mirrored into any effective copy.
         get
         {
            if (_GroupingMethod == GroupingMethod.None)
               return null;

            if (_EffectiveGroupDescriptions != null)
               return _EffectiveGroupDescriptions;

            EnsureCollection(false);
            if (_CollectionView != null)
            {
               return _CollectionView.GroupDescriptions;
            }

            // With neither a view nor effective descriptions, an empty master collection is
            // created so callers can add descriptions before a source exists; ConnectCollection
            // copies them in later.
            SetEffectiveGroupDescriptions(new ObservableCollection<GroupDescription>());
            return _EffectiveGroupDescriptions;
         }
      }

      /// <summary>
      /// The getter reads the view's filter when a view exists. The setter stores the filter in the
      /// view only if it can filter; otherwise it keeps it in _Filter for the next connection.
      /// </summary>
      public override Predicate<object> Filter
      {
         get
         {
            EnsureCollection(false);
            return _CollectionView != null ? _CollectionView.Filter : _Filter;
         }
         set
         {
            EnsureCollection(false);
            if (_CollectionView != null && _CollectionView.CanFilter)
            {
               _CollectionView.Filter = value;
            }
            else
               _Filter = value;
         }
      }

      public override bool CanFilter
      {
         get
         {
            EnsureCollection(false);
            // With no source and no provider, _CollectionView stays null here and this getter
            // returns false; CanSort below behaves the same way.
            return _CollectionView != null && _CollectionView.CanFilter;
         }
      }

      public override bool CanSort
      {
         get
         {
            EnsureCollection(false);
            return _CollectionView != null && _CollectionView.CanSort;
         }
      }

      /// <summary>
      /// CV.SortDescriptions prior to refresh are not usable, so pending sort items that
      /// are added via the CollectionChanged event for sorting could use the effective 
      /// values which are always available.
      /// </summary>
      public override SortDescriptionCollection SortDescriptions
      {
         // Returns the effective collection when set and otherwise the view's own. With neither,
         // an empty master is created and watched, so descriptions added before a source exists
         // are applied on connection.
         get
         {
            EnsureCollection(false);
            if (_EffectiveSortDescriptions != null)
               return _EffectiveSortDescriptions;
            else if (_CollectionView != null)
            {
               return _CollectionView.SortDescriptions;
            }

            SetEffectiveSortDescriptions(new SortDescriptionCollection());
            return _EffectiveSortDescriptions;
         }
      }

      /// <summary>
      /// Refresh is only forwarded; with no view connected there is nothing to refresh.
      /// </summary>
      protected override void RefreshOverride()
      {
         if (_CollectionView != null)
            _CollectionView.Refresh();
      }

      /// <summary>
      /// Only CollectionView and GroupingCollectionView can answer; any other inner view, or none,
      /// yields -1.
      /// </summary>
      public override int IndexOf(object item)
      {
         EnsureCollection(false);
         CollectionView cv = _CollectionView as CollectionView;
         if (cv != null)
            return cv.IndexOf(item);
         var gcv = _CollectionView as GroupingCollectionView;
         if (gcv != null)
            return gcv.IndexOf(item);
         return -1;
      }

      /// <summary>
      /// Like IndexOf, the count comes only from a CollectionView or GroupingCollectionView and is
      /// 0 otherwise.
      /// </summary>
      public override int Count
      {
         get
         {
            EnsureCollection(false);
            CollectionView cv = _CollectionView as CollectionView;
            if (cv != null)
               return cv.Count;
            var gcv = _CollectionView as GroupingCollectionView;
            if (gcv != null)
               return gcv.Count;
            return 0;
         }
      }

      public override object CurrentItem
      {
         get
         {
            EnsureCollection(false);
            return _CollectionView != null ? _CollectionView.CurrentItem : null;
         }
      }

      public override int CurrentPosition
      {
         get
         {
            EnsureCollection(false);
            return _CollectionView != null ? _CollectionView.CurrentPosition : -1;
         }
      }

      /// <summary>
      /// The setter stores the culture on the base too, so the getter still returns it after the
      /// view is dropped.
      /// </summary>
      public override System.Globalization.CultureInfo Culture
      {
         get
         {
            EnsureCollection(false);
            return _CollectionView != null ? _CollectionView.Culture : base.Culture;
         }
         set
         {
            EnsureCollection(false);
            if (_CollectionView != null)
            {
               _CollectionView.Culture = value;
            }
            base.Culture = value;
         }
      }

      /// <summary>
      /// With no source, enumeration yields nothing rather than creating the internal collection.
      /// </summary>
      protected override IEnumerator GetEnumerator()
      {
         EnsureCollection(false);
         if (_CollectionView != null)
         {
            return _CollectionView.GetEnumerator();
         }
         return Enumerable.Empty<object>().GetEnumerator();
      }

      /// <summary>
      /// Does not connect a source; with no suitable view, every index throws
      /// IndexOutOfRangeException. The index is a view position, after filtering and sorting.
      /// </summary>
      public override object GetItemAt(int index)
      {
         var cv = _CollectionView as CollectionView;
         if (cv != null)
            return cv.GetItemAt(index);
         var gcv = _CollectionView as GroupingCollectionView;
         if (gcv != null)
            return gcv[index];

         throw new IndexOutOfRangeException();
      }

      public override bool IsCurrentAfterLast
      {
         get
         {
            return _CollectionView != null ? _CollectionView.IsCurrentAfterLast : false;
         }
      }

      public override bool IsCurrentBeforeFirst
      {
         get
         {
            return _CollectionView != null ? _CollectionView.IsCurrentBeforeFirst : false;
         }
      }

      /// <summary>
      /// Based on HasItems, so checking emptiness never connects or creates a source.
      /// </summary>
      public override bool IsEmpty
      {
         get
         {
            return !HasItems;
         }
      }

      public override bool MoveCurrentTo(object item)
      {
         if (_CollectionView != null && item != null)
            _CollectionView.MoveCurrentTo(item);
         return false;
      }

      public override bool MoveCurrentToFirst()
      {
         return _CollectionView != null ? _CollectionView.MoveCurrentToFirst() : false;
      }

      public override bool MoveCurrentToLast()
      {
         return _CollectionView != null ? _CollectionView.MoveCurrentToLast() : false;
      }

      public override bool MoveCurrentToNext()
      {
         return _CollectionView != null ? _CollectionView.MoveCurrentToNext() : false;
      }

      public override bool MoveCurrentToPosition(int position)
      {
         return _CollectionView != null ? _CollectionView.MoveCurrentToPosition(position) : false; ;
      }

      public override bool MoveCurrentToPrevious()
      {
         return _CollectionView != null ? _CollectionView.MoveCurrentToPrevious() : false;
      }

      /// <summary>
      /// Only a CollectionView reports this; any other inner view, or none, reads as false.
      /// </summary>
      public override bool NeedsRefresh
      {
         get
         {
            CollectionView cv = _CollectionView as CollectionView;
            return cv != null ? cv.NeedsRefresh : false;
         }
      }

      /// <summary>
      /// With no filter every item passes, including when no source is connected.
      /// </summary>
      public override bool PassesFilter(object item)
      {
         var f = Filter;
         return (f == null) || Filter(item);
      }

      /// <summary>
      /// Falls back to the base's deferral when no view is connected, so callers can always use a
      /// using block.
      /// </summary>
      public override IDisposable DeferRefresh()
      {
         return _CollectionView != null ? _CollectionView.DeferRefresh() : base.DeferRefresh();
      }

      public override System.Collections.IComparer Comparer
      {
         get
         {
            var cv = _CollectionView as CollectionView;
            return cv != null ? cv.Comparer : base.Comparer;
         }
      }

      /// <summary>
      /// Reading this forces a source and creates the internal ObservableCollection when no
      /// provider exists, so it is not a side-effect-free getter.
      /// </summary>
      public override System.Collections.IEnumerable SourceCollection
      {
         get
         {
            return EnsureCollection(true);
         }
      }

      #region IList Members

      /// <summary>
      /// Creates the internal collection if needed and returns the index the source list reports.
      /// Throws when the source is a non-list enumerable, for example one from a provider.
      /// </summary>
      public int Add(object value)
      {
         var list = EnsureCollection(true) as IList;
         if (list == null)
            throw new InvalidOperationException("Collection is not an IList.");
         return list.Add(value);
      }

      /// <summary>
      /// Does nothing when no source is connected or the source is not an IList; it never creates
      /// one.
      /// </summary>
      public void Clear()
      {
         var list = _Collection as IList;
         if (list != null)
            list.Clear();
      }

      /// <summary>
      /// Inserts at a source-list index, which can differ from the view position when the view
      /// sorts or filters.
      /// </summary>
      public void Insert(int index, object value)
      {
         EnsureCollection(true);
         var list = _Collection as IList;
         if (list == null)
            throw new InvalidOperationException("Collection is not an IList.");
         list.Insert(index, value);
      }

      /// <summary>
      /// Reports true when the source is not an IList; reading it creates the internal collection
      /// if needed.
      /// </summary>
      public bool IsFixedSize
      {
         get
         {
            var list = EnsureCollection(true) as IList;
            return list == null || list.IsFixedSize;
         }
      }

      public bool IsReadOnly
      {
         get
         {
            var list = EnsureCollection(true) as IList;
            return list == null || list.IsReadOnly;
         }
      }

      /// <summary>
      /// Prefers the editable view's Remove and uses the source list only when the view cannot
      /// remove. Does nothing when there is no source, and throws when the source is not an IList.
      /// </summary>
      public void Remove(object value)
      {
         var cv = _CollectionView as IEditableCollectionView;
         if (cv != null && cv.CanRemove)
         {
            cv.Remove(value);
         }
         else if (_Collection != null)
         {
            var list = _Collection as IList;
            if (list == null)
               throw new InvalidOperationException("Collection does not support removing item.");

            list.Remove(value);
         }
      }

      /// <summary>
      /// The view path takes a view index, while the list fallback takes a source index; these
      /// differ under sorting or filtering. A non-list source is ignored silently.
      /// </summary>
      public void RemoveAt(int index)
      {
         var cv = _CollectionView as IEditableCollectionView;
         if (cv != null && cv.CanRemove)
         {
            cv.RemoveAt(index);
         }
         else if (_Collection != null)
         {
            var list = _Collection as IList;
            if (list != null)
               list.RemoveAt(index);
         }
      }

      /// <summary>
      /// The getter reads by view position, while the setter writes the source list at the same
      /// number, which is a source position.
      /// </summary>
      public object this[int index]
      {
         get
         {
            return GetItemAt(index);
         }
         set
         {
            var list = EnsureCollection(true) as IList;
            if (list == null)
               throw new InvalidOperationException("Collection is not an IList.");
            list[index] = value;
         }
      }

      #endregion

      #region ICollection Members

      /// <summary>
      /// Copies the source list in source order, unfiltered and unsorted; nothing is copied when no
      /// source is connected.
      /// </summary>
      public void CopyTo(Array array, int index)
      {
         if (_Collection != null)
         {
            var list = _Collection as IList;
            if (list == null)
               throw new InvalidOperationException("Collection is not an IList.");

            list.CopyTo(array, index);
         }
      }

      /// <summary>
      /// Unlike SyncRoot, this never creates the internal collection; without a list source it
      /// reports false.
      /// </summary>
      public bool IsSynchronized
      {
         get
         {
            var list = EnsureCollection(false) as IList;
            return list != null && list.IsSynchronized;
         }
      }

      /// <summary>
      /// Creates the internal collection if needed, so a lock target is always available unless the
      /// source is a non-list enumerable.
      /// </summary>
      public object SyncRoot
      {
         get
         {
            var list = EnsureCollection(true) as IList;
            if (list == null)
               throw new InvalidOperationException("Collection is not an IList.");

            return list.SyncRoot;
         }
      }

      #endregion

      #region IEditableCollectionView

      /// <summary>
      /// A null item returns null without touching the view. Adding requires the view to support
      /// IEditableCollectionViewAddNewItem and report CanAddNewItem; otherwise it throws.
      /// NewItemAdded is raised on the host only after the view accepts the item.
      /// </summary>
      public object AddNewItem(object newItem)
      {
         if (newItem == null)
            return null;

         var editableCollectionViewItemSource = _CollectionView as IEditableCollectionViewAddNewItem;
         if (editableCollectionViewItemSource != null && editableCollectionViewItemSource.CanAddNewItem)
            newItem = editableCollectionViewItemSource.AddNewItem(newItem);
         else
            throw new InvalidOperationException("Cannot add new item.");

         if (newItem != null && _HostReference != null && _HostReference.IsAlive)
         {
            ((UIElement)_HostReference.Target).RaiseEvent(new NewItemAddedEventArgs(ItemsCollection.NewItemAddedEvent, newItem, this));
         }
         return newItem;
      }

      public bool CanAddNewItem
      {
         get
         {
            var editableCollectionViewItemSource = _CollectionView as IEditableCollectionViewAddNewItem;
            return editableCollectionViewItemSource != null && editableCollectionViewItemSource.CanAddNewItem;
         }
      }

      /// <summary>
      /// Lets the inner view construct and add the item, then raises NewItemAdded on a live host;
      /// throws when the view cannot AddNew.
      /// </summary>
      public object AddNew()
      {
         var editableCollectionView = _CollectionView as IEditableCollectionView;
         if (editableCollectionView != null && editableCollectionView.CanAddNew)
         {
            var newItem = editableCollectionView.AddNew();
            if (newItem != null && _HostReference != null && _HostReference.IsAlive)
            {
               ((UIElement)_HostReference.Target).RaiseEvent(new NewItemAddedEventArgs(ItemsCollection.NewItemAddedEvent, newItem, this));
            }
            return newItem;
         }
         throw new InvalidOperationException("Cannot AddNew");
      }

      public bool CanAddNew
      {
         get
         {
            var editableCollectionView = _CollectionView as IEditableCollectionView;
            return editableCollectionView != null && editableCollectionView.CanAddNew;
         }
      }

      public bool CanCancelEdit
      {
         get
         {
            var editableCollectionView = _CollectionView as IEditableCollectionView;
            return editableCollectionView != null && editableCollectionView.CanCancelEdit;
         }
      }

      public bool CanRemove
      {
         get
         {
            var editableCollectionView = _CollectionView as IEditableCollectionView;
            return editableCollectionView != null && editableCollectionView.CanRemove;
         }
      }

      /// <summary>
      /// An InvalidOperationException from the view is swallowed, so a refused cancel does nothing
      /// and other exceptions still propagate. With no editable view, it throws.
      /// </summary>
      public void CancelEdit()
      {
         var editableCollectionView = _CollectionView as IEditableCollectionView;
         if (editableCollectionView != null)
         {
            try
            {
               editableCollectionView.CancelEdit();
            }
            catch (System.InvalidOperationException) { /* eat */}
         }
         else
            throw new InvalidOperationException("Cannot CancelEdit");
      }

      /// <summary>
      /// These pass-throughs throw their own InvalidOperationException when the inner view is not
      /// editable, including when no source is connected.
      /// </summary>
      public void CancelNew()
      {
         var editableCollectionView = _CollectionView as IEditableCollectionView;
         if (editableCollectionView == null)
         {
            throw new InvalidOperationException("Cannot CancelNew");
         }

         editableCollectionView.CancelNew();
      }

      public void CommitEdit()
      {
         var editableCollectionView = _CollectionView as IEditableCollectionView;
         if (editableCollectionView == null)
         {
            throw new InvalidOperationException("Cannot CommitEdit");
         }

         editableCollectionView.CommitEdit();
      }

      public void CommitNew()
      {
         var editableCollectionView = _CollectionView as IEditableCollectionView;
         if (editableCollectionView == null)
         {
            throw new InvalidOperationException("Cannot CommitNew");
         }

         editableCollectionView.CommitNew();
      }

      public object CurrentAddItem
      {
         get
         {
            var editableCollectionView = _CollectionView as IEditableCollectionView;
            return editableCollectionView != null ? editableCollectionView.CurrentAddItem : null;
         }
      }

      public object CurrentEditItem
      {
         get
         {
            var editableCollectionView = _CollectionView as IEditableCollectionView;
            return editableCollectionView != null ? editableCollectionView.CurrentEditItem : null;
         }
      }

      /// <summary>
      /// Unlike the commit and cancel methods, this does nothing at all without an editable view.
      /// </summary>
      public void EditItem(object item)
      {
         var editableCollectionView = _CollectionView as IEditableCollectionView;
         if (editableCollectionView != null)
         {
            editableCollectionView.EditItem(item);
         }
      }

      public bool IsAddingNew
      {
         get
         {
            var editableCollectionView = _CollectionView as IEditableCollectionView;
            return editableCollectionView != null && editableCollectionView.IsAddingNew;
         }
      }

      public bool IsEditingItem
      {
         get
         {
            var editableCollectionView = _CollectionView as IEditableCollectionView;
            return editableCollectionView != null && editableCollectionView.IsEditingItem;
         }
      }

      /// <summary>
      /// Kept locally so the value survives until a view exists; ConnectCollection applies it to
      /// each new editable view.
      /// </summary>
      private NewItemPlaceholderPosition _NewItemPlaceholderPosition;
      public NewItemPlaceholderPosition NewItemPlaceholderPosition
      {
         get
         {
            return _NewItemPlaceholderPosition;
         }
         set
         {
            _NewItemPlaceholderPosition = value;
            EnsureCollection(false);
            var editableCollectionView = _CollectionView as IEditableCollectionView;
            // The internal collection's view never receives the placeholder position.
            if (editableCollectionView != null && !UsingInternalCollection)
               editableCollectionView.NewItemPlaceholderPosition = value;
         }
      }

      #endregion

      /// <summary>
      /// Resolves the source in order: existing source, then the provider, then, only when asked, a
      /// new internal collection; returns null otherwise. If the provider returns null, nothing is
      /// connected and the next call asks again.
      /// </summary>
      private IEnumerable EnsureCollection(bool useInternalIfNecessary)
      {
         if (_Collection != null)
            return _Collection;

         if (_EnumerableProvider != null)
            ConnectCollection(_EnumerableProvider.GetEnumerable());
         else if (useInternalIfNecessary)
         {
            UsingInternalCollection = true;
            ConnectCollection(new ObservableCollection<object>());
         }
         return _Collection;
      }

      /// <summary>
      /// Rebuilds the inner view for a new source. Handlers are removed first because removal
      /// targets whatever view or source the fields still hold; after reassignment the old view
      /// would stay subscribed.
      /// </summary>
      private void ConnectCollection(IEnumerable collection, bool useGroupingCollectionView = false)
      {
         RemoveCollectionViewEventHandlers();

         _Collection = collection;

         // A null source keeps the old view's filter in _Filter before dropping the view, so a
         // later connection reapplies it.
         if (_Collection == null)
         {
            if (_CollectionView != null && _CollectionView.CanFilter)
               _Filter = _CollectionView.Filter;
            _CollectionView = null;
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            return;
         }

         // The filter is captured before the view is replaced so it carries over to the new view.
         var oldFilter = _CollectionView != null ? _CollectionView.Filter : _Filter;

         // A source that is already a view is used as it is. Otherwise the default view from
         // CollectionViewSource is shared with other consumers of the same source, so filter and
         // sort set here apply there too.
         _CollectionView = _Collection as ICollectionView;

         if (_CollectionView == null)
         {
            if (useGroupingCollectionView && _Collection is IList)
            {
               _CollectionView = new GroupingCollectionView((IList)_Collection);
            }
            else
            {
               _CollectionView = CollectionViewSource.GetDefaultView(_Collection);
            }
         }

         if (_CollectionView.CanFilter && oldFilter != null)
            _CollectionView.Filter = oldFilter;

         // Sort and group descriptions are copied from the effective masters, so settings made
         // before a source existed take effect now.
         if (_CollectionView.CanSort && _EffectiveSortDescriptions != null)
            CloneList(_EffectiveSortDescriptions, _CollectionView.SortDescriptions);

         if (_GroupingMethod != GroupingMethod.None && _EffectiveGroupDescriptions != null && _CollectionView.CanGroup)
            CloneList(_EffectiveGroupDescriptions, _CollectionView.GroupDescriptions);

         // The placeholder position is applied only to views that can add new items and only for
         // external sources.
         var collectionView = _CollectionView as IEditableCollectionView;
         if (collectionView != null && collectionView.CanAddNew && !UsingInternalCollection)
            collectionView.NewItemPlaceholderPosition = _NewItemPlaceholderPosition;


         // Listeners get one Reset for the whole swap, raised before forwarding resumes from the
         // new view.
         OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

         EnsureCollectionViewEventHandlers();
      }

      /// <summary>
      /// Any change to the effective sort collection recopies it wholesale into the view inside one
      /// deferred refresh.
      /// </summary>
      private void HandleEffectiveSortDescriptionsChanged(object sender, NotifyCollectionChangedEventArgs e)
      {
         if (_CollectionView == null)
            return;
         using (DeferRefresh())
         {
            CloneList(_EffectiveSortDescriptions, _CollectionView.SortDescriptions);
         }
      }

      /// <summary>
      /// GroupsChanging is raised before reapplying, so listeners see the change while the old
      /// groups still exist; with no view connected the change waits for ConnectCollection.
      /// </summary>
      private void HandleEffectiveGroupDescriptionsChanged(object sender, NotifyCollectionChangedEventArgs e)
      {
         if (_CollectionView == null)
            return;
         var handler = GroupsChanging;
         if (handler != null)
            handler(this, EventArgs.Empty);

         ApplyEffectiveGroupDescriptions();
      }

      /// <summary>
      /// In ViaGroupingCollection mode, the first application reconnects the same source through a
      /// GroupingCollectionView, and ConnectCollection copies the descriptions there. Otherwise
      /// they are copied into the current view inside one deferred refresh.
      /// </summary>
      private void ApplyEffectiveGroupDescriptions()
      {
         if (_GroupingMethod == GroupingMethod.ViaGroupingCollection
            && !(_CollectionView is GroupingCollectionView))
         {
            // Only an IList source becomes a GroupingCollectionView; any other source gets the
            // default view again, so this branch repeats on each later application.
            ConnectCollection(_Collection, true);
         }
         else
         {
            // _CollectionView may be null here; callers reach here from
            // SetEffectiveGroupDescriptions, which may run before any source is connected.
            if (_CollectionView != null && _CollectionView.CanGroup)
            {
               using (DeferRefresh())
               {
                  CloneList(_EffectiveGroupDescriptions, _CollectionView.GroupDescriptions);
               }
            }
         }
      }

      /// <summary>
      /// Subscribes through weak event managers so the inner view does not keep this collection
      /// alive. A view gets change and currency listeners; a bare INotifyCollectionChanged source
      /// gets only the change listener.
      /// </summary>
      private void EnsureCollectionViewEventHandlers()
      {
         if (_CollectionEventHandlersAdded)
            return;
         if (_CollectionView != null)
         {
            CollectionChangedEventManager.AddListener(_CollectionView, this);
            CurrentChangingEventManager.AddListener(_CollectionView, this);
            CurrentChangedEventManager.AddListener(_CollectionView, this);

            _CollectionEventHandlersAdded = true;
         }
         else if (_Collection is INotifyCollectionChanged)
         {
            CollectionChangedEventManager.AddListener((INotifyCollectionChanged)_Collection, this);

            _CollectionEventHandlersAdded = true;
         }
      }

      /// <summary>
      /// The flag is cleared unconditionally so the next EnsureCollectionViewEventHandlers
      /// subscribes to whatever is then connected.
      /// </summary>
      private void RemoveCollectionViewEventHandlers()
      {
         if (_CollectionView != null)
         {
            CollectionChangedEventManager.RemoveListener(_CollectionView, this);
            CurrentChangingEventManager.RemoveListener(_CollectionView, this);
            CurrentChangedEventManager.RemoveListener(_CollectionView, this);
         }
         else if (_Collection is INotifyCollectionChanged)
         {
            CollectionChangedEventManager.RemoveListener((INotifyCollectionChanged)_Collection, this);
         }
         _CollectionEventHandlersAdded = false;
      }


      #region IWeakEventListener Members

      /// <summary>
      /// Forwards the inner view's events as this view's own. Collection changes are dropped while
      /// Move suspends them, and unrecognized managers return false to report the event as
      /// unhandled.
      /// </summary>
      public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
      {
         if (managerType == typeof(CollectionChangedEventManager))
         {
            if (!_SuspendCollectionChanged)
               OnCollectionChanged((NotifyCollectionChangedEventArgs)e);
         }
         else if (managerType == typeof(CurrentChangingEventManager))
         {
            OnCurrentChanging((CurrentChangingEventArgs)e);
         }
         else if (managerType == typeof(CurrentChangedEventManager))
         {
            OnCurrentChanged();
         }
         else
         {
            return false;
         }
         return true;
      }

      #endregion IWeakEventListener Members

      /// <summary>
      /// Every copy from an effective master into the view goes through here; SynchronizeWith makes
      /// the clone match the master.
      /// </summary>
      private void CloneList(IList master, IList clone)
      {
         clone.SynchronizeWith(master);
      }

   }
}
