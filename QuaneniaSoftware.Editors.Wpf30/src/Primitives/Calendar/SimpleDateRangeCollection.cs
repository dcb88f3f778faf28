/*
 * Keeps a list of date ranges that Add merges and Remove splits, and reports each change through
 * CollectionChanged and PropertyChanged. Add folds any range that overlaps or adjoins the new one
 * into a single union, and Remove cuts the removed span out of every range it touches. The
 * DateTime overloads work on one-day ranges, and the bulk methods call the single-item methods
 * once per element. Change notifications all pass through OnCollectionChanged. Between
 * SuspendPropertyChanged and ResumePropertyChanged, notifications are held back and merged, then
 * raised once when the last resume call brings the counter back to zero.
 */
namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar {
    using QuaneniaSoftware.Windows;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Windows;
    
    
    /// <summary>
    ///     A simple implementation of a <see cref="DateRange"/> collection.
    /// </summary>
    class SimpleDateRangeCollection : IDateRangeCollection, INotifyCollectionChanged, INotifyPropertyChanged {
        
        /// <summary>
        /// Holds the first change args raised while notifications are suspended, or a Reset once a
        /// second non-Reset change arrives; ResumePropertyChanged replays it.
        /// </summary>
        private NotifyCollectionChangedEventArgs cachedCollectionResetEventArgs;
        /// <summary>
        /// The stored ranges; Add inserts by scanning backward for a range that ends before the new
        /// one starts, and Remove stops early by the same ordering.
        /// </summary>
        private List<DateRange> items;
        /// <summary>
        /// Nesting count of SuspendPropertyChanged calls; notifications are held back while it is
        /// above zero.
        /// </summary>
        private int suspendSuspendPropertyChanged;
        
        /// <summary>
        ///     The collection changed event.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        
        /// <summary>
        ///     The property changed event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Set when a notification is held back during suspension, so ResumePropertyChanged knows
        /// whether anything needs to be raised.
        /// </summary>
        private bool isDirty;
        
        /// <summary>
        ///     Initializes a new instance of the <see cref="SimpleDateRangeCollection"/> class.
        /// </summary>
        public SimpleDateRangeCollection () {
            this.items = new List<DateRange>();
        }
        
        /// <summary>
        ///     Initializes a new instance of the <see cref="SimpleDateRangeCollection"/> class.
        /// </summary>
        /// <param name="collection">The collection whose elements are copied to the new instance.</param>
        public SimpleDateRangeCollection (IEnumerable<DateRange> collection) {
            // Copies the given ranges in their enumeration order without normalizing or merging
            // them.
            this.items = new List<DateRange>(collection);
        }
        
        /// <inheritdoc/>
        public void Add(DateRange item) {
            DateRange compareItem = new DateRange();;
            int removedCount = 0;
            int index = 0;
            DateRange oldItem = DateRange.Empty;
            
            // Normalizing first gives the overlap tests and the union below a range in its
            // normalized form.
            item = item.Normalize();
            
            // Scans from the end so the scan can stop at the first range that ends before the new
            // range starts; that range and those before it are left alone.
            for (int compareIndex = this.items.Count - 1; compareIndex >= 0; compareIndex--) {
                compareItem = this.items[compareIndex];
                
                // A range already covered by a stored range changes nothing, so the method returns
                // without raising any event.
                if (compareItem.Contains(item))
                    return;
                
                // Each touching range is removed and absorbed, so the inserted range grows with
                // every match. For example, with Jan 1–5 and Jan 10–12 stored, adding Jan 4–11
                // absorbs Jan 10–12 (giving Jan 4–12), then Jan 1–5 (giving Jan 1–12), and inserts
                // the result at index 0.
                if (item.AdjoinsContainsOrIntersectsWith(compareItem)) {
                    this.items.RemoveAt(compareIndex);
                    removedCount++;
                    
                    // Only the first absorbed range is kept for the Replace notification; with two
                    // or more, a Reset is raised instead.
                    if (removedCount == 1)
                        oldItem = compareItem;
                    
                    item = item.GetUnion(compareItem);
                }
                
                // After a merge, compareItem lies inside the union, so this test can only hold for
                // a range that was not absorbed. The new range then goes right after it; if no
                // such range is found, index stays 0 and the range goes first.
                if (compareItem.EndDate < item.StartDate) {
                    index = compareIndex + 1;
                    break;
                }
            }
            
            this.items.Insert(index, item);
            
            // Merging two or more ranges cannot be described as a single Replace, so listeners
            // receive a Reset.
            if (removedCount > 1)
                this.OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
            else if (removedCount == 1)
                this.OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Replace, item, oldItem, index));
            else
                this.OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Add, item, index));
        }
        
        /// <inheritdoc/>
        public void Clear() {
            // Clearing an already empty collection raises no event.
            if (this.items.Count == 0)
                return;
            
            this.items.Clear();
            this.OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
        }
        
        /// <inheritdoc/>
        public void CopyTo(DateRange[] array, int arrayIndex) {
            this.items.CopyTo(array, arrayIndex);
        }
        
        /// <inheritdoc/>
        public bool Contains(DateRange item) {
            // True only if a single stored range fully contains the item; a range that spans two
            // stored ranges is not reported as contained.
            return (-1 != this.IndexOf(item));
        }
        
        /// <inheritdoc/>
        public int Count {
            get {
                return this.items.Count;
            }
        }
        
        /// <inheritdoc/>
        public bool IsReadOnly {
            get {
                // The collection is always writable.
                return false;
            }
        }
        
        /// <inheritdoc/>
        public bool Remove(DateRange item) {
            int index = 0;
            DateRange compareItem = new DateRange();;
            bool removed = false;
            
            // Scans backward and stops at the first range that ends before the removed span
            // begins.
            for (index = this.items.Count - 1; index >= 0; index--) {
                compareItem = this.items[index];
                
                if (compareItem.LastDate < item.FirstDate)
                    break;
                
                // An exact match is removed with a Remove notification, and the method returns at
                // once without looking at other ranges.
                if (compareItem.Equals(item)) {
                    this.items.RemoveAt(index);
                    this.OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Remove, compareItem, index));
                    return true;
                }
                
                // A partly overlapping range is cut. The right remainder is inserted first and the
                // left remainder at the same index, so they end up in date order. For example,
                // removing Jan 4–6 from Jan 1–10 leaves Jan 1–3 followed by Jan 7–10.
                if (compareItem.IntersectsWith(item)) {
                    this.items.RemoveAt(index);
                    
                    if (compareItem.LastDate > item.LastDate)
                        this.items.Insert(index, DateRange.FromRange(item.LastDate.AddDays(1), compareItem.LastDate));
                    
                    if (compareItem.FirstDate < item.FirstDate)
                        this.items.Insert(index, DateRange.FromRange(compareItem.FirstDate, item.FirstDate.AddDays(-1)));
                    
                    // Cuts change how many ranges there are in ways a single Remove args cannot
                    // describe, so one Reset is raised after the loop ends.
                    removed = true;
                }
            }
            
            if (removed) {
                this.OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
                return true;
            }
            
            // A span that overlaps no stored range returns false and raises nothing.
            return false;
        }
        
        /// <inheritdoc/>
        public void Add(System.DateTime item) {
            // A single day is treated as a range that starts and ends on that day, so it merges
            // with ranges it touches.
            this.Add(DateRange.FromRange(item, item));
        }
        
        /// <inheritdoc/>
        public void AddRange(IEnumerable<System.DateTime> items) {
            
            // Each day goes through Add on its own, so each day raises its own notification unless
            // notifications are suspended.
            foreach (System.DateTime item in items)
                this.Add(item);
        }
        
        /// <inheritdoc/>
        public void AddRange(IEnumerable<DateRange> items) {
            
            foreach (DateRange item in items)
                this.Add(item);
        }
        
        /// <inheritdoc/>
        public bool Contains(System.DateTime item) {
            return (-1 != this.IndexOf(item));
        }
        
        /// <inheritdoc/>
        public IEnumerable<System.DateTime> Days {
            get {
                // Wraps the live list, not a copy, so the days reflect the ranges at the moment
                // enumeration runs.
                return new SimpleDateRangeCollection.DayEnumerable(this.items);
            }
        }
        
        /// <inheritdoc/>
        public int IndexOf(System.DateTime item) {
            DateRange compareItem = new DateRange();;
            int index = 0;
            
            // Linear scan that returns the first range containing the day, or -1.
            for (index = 0; index < this.items.Count; index++) {
                compareItem = this.items[index];
                
                if (compareItem.Contains(item))
                    return index;
            }
            
            return -1;
        }
        
        /// <inheritdoc/>
        public int IndexOf(DateRange item) {
            DateRange compareItem = new DateRange();;
            int index = 0;
            
            // Matches a range only if one stored range fully contains it, not by equality.
            for (index = 0; index < this.items.Count; index++) {
                compareItem = this.items[index];
                
                if (compareItem.Contains(item))
                    return index;
            }
            
            return -1;
        }
        
        /// <inheritdoc/>
        public bool Remove(System.DateTime item) {
            // Removes a single day and splits any range that contains it.
            return this.Remove(DateRange.FromRange(item, item));
        }
        
        /// <inheritdoc/>
        public void RemoveAt(int index) {
            // The range is read before removal so the Remove notification can carry it; an
            // out-of-range index throws from the list.
            DateRange item = this.items[index];
            this.items.RemoveAt(index);
            this.OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Remove, item, index));
        }
        
        /// <inheritdoc/>
        public bool RemoveRange(IEnumerable<System.DateTime> items) {
            bool retVal = false;
            
            // The |= operator does not short-circuit, so every day is removed even after one has
            // already succeeded.
            foreach (System.DateTime item in items)
                retVal |= this.Remove(item);
            
            return retVal;
        }
        
        /// <inheritdoc/>
        public bool RemoveRange(IEnumerable<DateRange> items) {
            bool retVal = false;
            
            // Every range is processed; the result is true if any single removal changed the
            // collection.
            foreach (DateRange item in items)
                retVal |= this.Remove(item);
            
            return retVal;
        }
        
        /// <inheritdoc/>
        public DateRange this[int index] {
            get {
                return this.items[index];
            }
        }
        
        /// <inheritdoc/>
        public IEnumerator<DateRange> GetEnumerator() {
            // Boxes the list's struct enumerator as the generic interface.
            return ((IEnumerator<DateRange>)(this.items.GetEnumerator()));
        }
        
        /// <summary>
        ///     Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>An <see cref="IEnumerator"/> object that can be used to iterate through the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator() {
            return this.GetEnumerator();
        }
        
        /// <summary>
        ///     Raises the PropertyChanged event for the specified property.
        /// </summary>
        /// <param name="propertyName">The name of the property that changed.</param>
        private void OnPropertyChanged(string propertyName) {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
        
        /// <summary>
        ///     Increments the suspend property changed value by 1.
        /// </summary>
        public void SuspendPropertyChanged() {
            // Capping the count keeps the increment from overflowing at int.MaxValue.
            this.suspendSuspendPropertyChanged = Math.Min(int.MaxValue - 1, this.suspendSuspendPropertyChanged + 1);
        }
        
        /// <summary>
        ///     Decrements the suspend property changed.
        /// </summary>
        public void ResumePropertyChanged() {
            // Extra resume calls with no matching suspend are ignored.
            if (this.suspendSuspendPropertyChanged <= 0)
                return;
            
            this.suspendSuspendPropertyChanged = Math.Max(0, this.suspendSuspendPropertyChanged - 1);
            
            // Only the outermost resume raises anything, and only if a notification was held back.
            if (this.suspendSuspendPropertyChanged == 0) {
                if (this.IsDirty == false)
                    return;

                this.IsDirty = false;
                
                // Replays the held-back change, or a Reset if none was cached. Because the counter
                // is now zero, OnCollectionChanged also raises the two property notifications.
                NotifyCollectionChangedEventArgs args = this.cachedCollectionResetEventArgs;
                
                if (args == null)
                    args = new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset);
                
                this.OnCollectionChanged(args);
            }
        }
        
        /// <inheritdoc/>
        public bool IsDirty {
            get {
                return this.isDirty;
            }
            private set {
                this.isDirty = value;
            }
        }
        
        /// <summary>
        ///     Gets a value indicating whether changes to the collection are suspended.
        /// </summary>
        public bool IsPropertyChangeSuspended {
            get {
                // Suspension covers both CollectionChanged and PropertyChanged.
                return (this.suspendSuspendPropertyChanged > 0);
            }
        }
        
        /// <summary>
        ///     <para>The central point for making changes to the collection.  Raises the CollectionChanged event</para>
        /// <para>using the NotifyCollectionChangedEventArgs that are passed in.</para>
        /// </summary>
        /// <param name="args">NotifyCollectionChangedEventArgs are used in the CollectionChanged event</param>
        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs args) {
            // While suspended, changes are merged instead of raised. One change is kept as it is,
            // and any further change turns the cached args into a Reset. For example, two Adds
            // during suspension come out as a single Reset on resume.
            if (this.IsPropertyChangeSuspended) {
                this.IsDirty = true;
                
                if (this.cachedCollectionResetEventArgs == null)
                    this.cachedCollectionResetEventArgs = args;
                else if (this.cachedCollectionResetEventArgs.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
                    this.cachedCollectionResetEventArgs = new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset);
                
                return;
            }
            
            // Two property notifications are raised before each collection change.
            this.OnPropertyChanged("PropertyName1");
            this.OnPropertyChanged("PropertyName2");
            
            if (this.CollectionChanged != null)
                this.CollectionChanged(this, args);
        }
        
        /// <summary>
        ///     Raises the PropertyChanged event.
        /// </summary>
        /// <param name="args">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args) {
            // Property notifications held back here are not cached; the ones raised by the replay
            // in ResumePropertyChanged take their place.
            if (this.IsPropertyChangeSuspended) {
                this.IsDirty = true;
                return;
            }
            
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, args);
        }
        
        /// <inheritdoc/>
        public override string ToString() {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            
            foreach (DateRange item in this.items) {
                // The separator goes only between items, so an empty collection appends nothing.
                if (builder.Length != 0)
                    builder.Append("Separator");
                
                builder.Append(item.ToString());
            }
            
            return builder.ToString();
        }
        
        /// <summary>
        ///     Enumerates through a specified range of date.
        /// </summary>
        private class DayEnumerable : IEnumerable<System.DateTime> {
            
            private IEnumerable<DateRange> source;
            
            /// <summary>
            ///     Initializes a new instance of the <see cref="DayEnumerable"/> class.
            /// </summary>
            /// <param name="source">The <see cref="DateRange"/> instance from which to enumerate the days.</param>
            public DayEnumerable(IEnumerable<DateRange> source) {
                // Rejects a null source at construction rather than on first enumeration.
                if (source == null)
                    throw new ArgumentNullException("source");
                
                this.source = source;
            }
            
            /// <inheritdoc/>
            public IEnumerator<System.DateTime> GetEnumerator() {
                // Yields the days of each range in turn, in the order the source lists the ranges;
                // since the source is the live list, changing the collection mid-enumeration makes
                // the list enumerator throw.
                foreach (DateRange dateRange in this.source) {
                    foreach (System.DateTime day in dateRange)
                        yield return day;
                }
            }
            
            IEnumerator IEnumerable.GetEnumerator() {
                // Forwards to the generic iterator.
                return this.GetEnumerator();
            }
        }
    }
}
