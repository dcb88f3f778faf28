namespace QuaneniaSoftware.Windows.Controls.Editors {
	using QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar;
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Globalization;
	using System.Runtime.CompilerServices;

	/// <summary>
	/// Represents a collection of <see cref="System.DateTime"/>s and <see cref="DateRange"/>s.
	/// </summary>
	public class DateRangeCollection : IDateRangeCollection, INotifyCollectionChanged, INotifyPropertyChanged {

		private SimpleDateRangeCollection innerCollection;
		private SimpleDateRangeCollection innerOriginalCollection;
		private int suspendPropertyChangedCount;

		/// <summary>
		/// Occurs after the <see cref="DateRangeCollection"/> has updated.
		/// </summary>
		internal event EventHandler<DateRangeCollectionChangedEventArgs> InternalCollectionChanged;

		/// <summary>
		/// Occurs before the <see cref="DateRangeCollection"/> has updated.
		/// </summary>
		internal event EventHandler<DateRangeCollectionChangingEventArgs> InternalCollectionChanging;

		/// <summary>
		/// Initializes a new instance of the <see cref="DateRangeCollection"/> class.
		/// </summary>
		public DateRangeCollection() {
			this.innerCollection = new SimpleDateRangeCollection();
			this.innerCollection.CollectionChanged += this.OnInnerItemsCollectionChanged;
			this.innerCollection.PropertyChanged += this.OnInnerCollectionPropertyChanged;
		}

		/// <summary>
		/// Adds a day to the collection.
		/// </summary>
		/// <param name="item">The item to add.</param>
		public void Add(DateRange item) {
			this.Add(item, -1);
		}

		/// <summary>
		/// Removes all items from the collection.
		/// </summary>
		public void Clear() {
			this.BeginUpdate();
			try {
				this.innerCollection.Clear();
			}
			finally {
				this.EndUpdate();
			}
		}

		/// <summary>
		/// Copies the items of the collection to an <see cref="System.Array"/>, starting at a particular <see cref="System.Array"/> index.
		/// </summary>
		/// <param name="array">The one-dimensional <see cref="System.Array"/> that is the destination of the items copied from the collection.</param>
		/// <param name="arrayIndex">The zero-based index in <paramref name="array"/> at which copying begins.</param>
		public void CopyTo(DateRange[] array, int arrayIndex) => this.innerCollection.CopyTo(array, arrayIndex);

		/// <summary>
		/// Determines whether an item is in the collection.
		/// </summary>
		/// <param name="item">The item to locate in the collection.</param>
		/// <returns>
		/// <c>true</c> if a item date is found in the collection; otherwise, <c>false</c>.
		/// </returns>
		public bool Contains(DateRange item) => this.innerCollection.Contains(item);

		/// <summary>
		/// Gets the number of items in the collection.
		/// </summary>
		/// <value>The number of items in the collection.</value>
		public int Count => this.innerCollection.Count;

		/// <summary>
		/// Gets a value indicating whether the collection is read-only.
		/// </summary>
		/// <value>
		/// <c>true</c> if the collection is read-only; otherwise, <c>false</c>.
		/// </value>
		public bool IsReadOnly => false;

		/// <summary>
		/// Removes the first occurrence of an item from the collection.
		/// </summary>
		/// <param name="item">The item to remove.</param>
		/// <returns><c>true</c> if the item was successfully removed; otherwise, <c>false</c>.</returns>
		public bool Remove(DateRange item) {
			bool result = false;

			this.BeginUpdate();
			try {
				result = this.innerCollection.Remove(item);
			}
			finally {
				// The result is true only if the item was removed and the batch was committed.
				result &= this.EndUpdate();
			}

			return result;
		}

		/// <summary>
		/// Adds a day to the collection.
		/// </summary>
		/// <param name="item">The item date to add.</param>
		public void Add(DateTime item) => this.Add(DateRange.FromRange(item, item));

		/// <summary>
		/// Adds items to the collection.
		/// </summary>
		/// <param name="items">The items to add.</param>
		public void AddRange(IEnumerable<DateTime> items) {
			// The dates go into a temporary collection so they can be passed to the DateRange
			// overload, which applies the filter and the add limit.
			SimpleDateRangeCollection newItems = new SimpleDateRangeCollection();
			newItems.AddRange(items);
			this.AddRange((IEnumerable<DateRange>)newItems);
		}

		/// <summary>
		/// Adds items to the collection.
		/// </summary>
		/// <param name="items">The items to add.</param>
		public void AddRange(IEnumerable<DateRange> items) => this.AddRange(items, -1);

		/// <summary>
		/// Determines whether the collection contains a specific day.
		/// </summary>
		/// <param name="item">The item date to locate in the collection.</param>
		/// <returns><c>true</c> if <paramref name="item"/> is found in the collection; otherwise, <c>false</c>.</returns>
		public bool Contains(DateTime item) => this.innerCollection.Contains(item);

		/// <summary>
		/// Gets a enumerator over each unique date in the collection.
		/// </summary>
		/// <value>The days in the collection.</value>
		public IEnumerable<DateTime> Days => this.innerCollection.Days;

		/// <summary>
		/// Determines the index of a specific day in the collection.
		/// </summary>
		/// <param name="item">The item date to locate in the collection.</param>
		/// <returns>The index of <paramref name="item"/> if found in the list; otherwise, -1.</returns>
		/// <remarks>
		/// The first item in the collection is at index 0 and not 1.
		/// </remarks>
		public int IndexOf(DateTime item) => this.innerCollection.IndexOf(item);

		/// <summary>
		/// Determines the index of a specific date range in the collection.
		/// </summary>
		/// <param name="item">The item to locate in the collection.</param>
		/// <returns>
		/// The index of <paramref name="item"/> if found in the list; otherwise, -1.
		/// </returns>
		/// <remarks>
		/// The first item in the collection is at index 0 and not 1.
		/// </remarks>
		public int IndexOf(DateRange item) => this.innerCollection.IndexOf(item);

		/// <summary>
		/// Removes a day from the collection.
		/// </summary>
		/// <param name="item">The item date to remove.</param>
		/// <returns><c>true</c> if the date item was successfully removed; otherwise, <c>false</c>. This method also  returns false if <paramref name="item"/> is not found in the original collection.</returns>
		public bool Remove(DateTime item) {
			bool result = false;

			this.BeginUpdate();
			try {
				result = this.innerCollection.Remove(item);
			}
			finally {
				result &= this.EndUpdate();
			}

			return result;
		}

		/// <summary>
		/// Removes the item at the specified index.
		/// </summary>
		/// <param name="index">The index of the element to remove.</param>
		public void RemoveAt(int index) {
			this.BeginUpdate();
			try {
				this.innerCollection.RemoveAt(index);
			}
			finally {
				this.EndUpdate();
			}
		}

		/// <summary>
		/// Removes the first occurrence of the specified item from the collection.
		/// </summary>
		/// <param name="items">The items to remove.</param>
		/// <returns><c>true</c> if all items were successfully removed; otherwise, <c>false</c>.</returns>
		public bool RemoveRange(IEnumerable<DateTime> items) {
			bool result = false;

			this.BeginUpdate();
			try {
				result = this.innerCollection.RemoveRange(items);
			}
			finally {
				result &= this.EndUpdate();
			}

			return result;
		}

		/// <summary>
		/// Removes the first occurrence of the specified item from the collection.
		/// </summary>
		/// <param name="items">The items to remove.</param>
		/// <returns><c>true</c> if all items were successfully removed; otherwise, <c>false</c>.</returns>
		public bool RemoveRange(IEnumerable<DateRange> items) {
			bool result = false;

			this.BeginUpdate();
			try {
				result = this.innerCollection.RemoveRange(items);
			}
			finally {
				result &= this.EndUpdate();
			}

			return result;
		}

		/// <summary>
		/// Gets the <see cref="DateRange"/> at the specified index.
		/// </summary>
		/// <value>The <see cref="DateRange"/>.</value>
		public DateRange this[int index] => this.innerCollection[index];

		/// <summary>
		/// Returns an enumerator over each <see cref="DateRange"/> in the collection.
		/// </summary>
		/// <returns><see cref="System.Collections.Generic.IEnumerator{T}"/></returns>
		public IEnumerator<DateRange> GetEnumerator() => this.innerCollection.GetEnumerator();

		/// <summary>
		/// Returns a enumerator that iterates through a collection.
		/// </summary>
		/// <returns><see cref="System.Collections.IEnumerator"/></returns>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => this.GetEnumerator();

		/// <summary>
		/// Occurs when one ore more items are changed in the collection.
		/// </summary>
		public event NotifyCollectionChangedEventHandler CollectionChanged;

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// This applies the filter to the current contents inside a batch, so anything it removes
		/// is committed and reported as one change. It returns early when there is no filter or
		/// nothing to filter.
		/// </summary>
		internal void AddHandler() {
			if (this.FilterDateRangesCallback == null) {
				return;
			}

			if (this.innerCollection == null) {
				return;
			}

			if (this.innerCollection.Count == 0) {
				return;
			}

			this.BeginUpdate();
			try {
				this.FilterDateRangesCallback(this.innerCollection);
			}
			finally {
				this.EndUpdate();
			}
		}

		internal FilterDateRangesDelegate FilterDateRangesCallback { get; set; }

		/// <summary>
		/// A negative maxCount means no limit, and zero adds nothing. When a limit is set, days are
		/// added one at a time and a day already present does not count toward it. For example,
		/// adding 1–10 with maxCount 3 to a set that already holds day 2 adds days 1, 3 and 4.
		/// </summary>
		private void AddRange(IEnumerable<DateRange> items, int maxCount, bool addFirstItems) {
			if (maxCount == 0) {
				return;
			}

			this.BeginUpdate();
			try {
				SimpleDateRangeCollection filteredItems = null;

				// addFirstItems skips the filter at this point because FilterDateRanges has
				// already run it on these items. The filter still runs once more on the whole
				// collection at commit.
				if ((this.FilterDateRangesCallback != null) && (!addFirstItems)) {
					filteredItems = new SimpleDateRangeCollection();
					filteredItems.AddRange(items);
					this.FilterDateRangesCallback(filteredItems);
				}

				if (maxCount < 0) {
					this.innerCollection.AddRange(filteredItems ?? items);
					// The early return still passes through the finally block, so EndUpdate always
					// balances BeginUpdate.
					return;
				}

				foreach (DateRange item in items) {
					foreach (DateTime day in item) {
						// Days the filter removed are skipped by checking them against the
						// filtered copy, while the loop still walks the unfiltered items so the
						// order of the caller's ranges is kept.
						if ((!this.innerCollection.Contains(day)) && ((filteredItems == null) || (filteredItems.Contains(day)))) {
							this.innerCollection.Add(day);

							if (--maxCount == 0) {
								return;
							}
						}
					}
				}
			}
			finally {
				this.EndUpdate();
			}
		}

		/// <summary>
		/// This is a toggle: every filtered day already present is removed. If any day was missing,
		/// all of the items are then added, up to maxCount. So toggling a range that is partly
		/// selected removes the selected days and adds the unselected ones in the same batch.
		/// </summary>
		internal void FilterDateRanges(IEnumerable<DateRange> items, int maxCount) {
			if (items == null) {
				return;
			}

			// The items are copied so the filter callback can change the set without touching the
			// caller's collection.
			SimpleDateRangeCollection itemsCopy = new SimpleDateRangeCollection(items);

			if (this.FilterDateRangesCallback != null) {
				this.FilterDateRangesCallback(itemsCopy);
			}

			// If the filter leaves nothing, the method returns without opening a batch, so no
			// events are raised.
			if (itemsCopy.Count == 0) {
				return;
			}

			this.BeginUpdate();
			try {
				bool hasNewDays = false;

				foreach (DateTime day in itemsCopy.Days) {
					if (!this.innerCollection.Remove(day)) {
						hasNewDays = true;
					}
				}

				if (hasNewDays) {
					this.AddRange(itemsCopy, maxCount, true);
				}
			}
			finally {
				this.EndUpdate();
			}
		}

		/// <summary>
		/// The internal changing and changed events are suppressed while a batch is open, so a
		/// nested EndUpdate never raises them.
		/// </summary>
		private void OnInnerCollectionChanged(DateRangeCollectionChangedEventArgs e) {
			if (this.IsPropertyChangeSuspended) {
				return;
			}

			this.InternalCollectionChanged?.Invoke(this, e);
		}

		private void OnInnerCollectionChanging(DateRangeCollectionChangingEventArgs e) {
			if (this.IsPropertyChangeSuspended) {
				return;
			}

			this.InternalCollectionChanging?.Invoke(this, e);
		}

		private void OnInnerItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => this.OnCollectionChanged(e);

		private void OnInnerCollectionPropertyChanged(object sender, PropertyChangedEventArgs e) => this.OnPropertyChanged(e);

		/// <summary>
		/// Adds a day to the collection.
		/// </summary>
		/// <param name="item">The day to add.</param>
		/// <param name="maxCount">The maximum number of items to add.</param>
		public void Add(DateRange item, int maxCount) {
			this.AddRange(new[] { item }, maxCount);
		}

		/// <summary>
		/// Adds a day or range of days to the collection.
		/// </summary>
		/// <param name="startDate">The starting date.</param>
		/// <param name="endDate">The ending date.</param>
		/// <param name="maxCount">The maximum number of items to add.</param>
		public void Add(DateTime startDate, DateTime endDate, int maxCount) => this.Add(DateRange.FromRange(startDate, endDate), maxCount);

		/// <summary>
		/// Adds items to the collection.
		/// </summary>
		/// <param name="items">The items to add.</param>
		/// <param name="maxCount">The maximum number of items to add.</param>
		public void AddRange(IEnumerable<DateRange> items, int maxCount) => this.AddRange(items, maxCount, false);

		/// <summary>
		/// Temporarily suspends <see cref="DateRangeCollection"/> change notifications, such as <see cref="INotifyCollectionChanged.CollectionChanged"/> and <see cref="INotifyPropertyChanged.PropertyChanged"/>.
		/// </summary>
		/// <remarks>
		/// Use <see cref="BeginUpdate"/> to suspended notifications before calls that involve moving or adding many items to the collection, then use <see cref="EndUpdate()"/> when you want to raise those events again and report the change with one event.
		/// </remarks>
		public void BeginUpdate() {
			// Nested updates share one snapshot; only the outermost call (count reaching 1) swaps
			// in a working copy, so inner Begin/End pairs just adjust the counter. The cap keeps
			// the counter from overflowing when BeginUpdate is called far more often than
			// EndUpdate.
			this.suspendPropertyChangedCount = Math.Min(int.MaxValue - 1, this.suspendPropertyChangedCount + 1);

			if (this.suspendPropertyChangedCount == 1) {
				// The live collection becomes the rollback point and the edits go to a copy, so
				// EndUpdate(false) or a cancelled changing event can restore the old state by
				// swapping the reference back. The copy gets no CollectionChanged or
				// PropertyChanged handlers until a commit attaches them.
				this.innerOriginalCollection = this.innerCollection;
				this.innerCollection = new SimpleDateRangeCollection(this.innerOriginalCollection);
				this.innerCollection.SuspendPropertyChanged();
			}
		}

		/// <summary>
		/// Gets the sum of the <see cref="DateRange.Count"/> for each <see cref="DateRange"/> in the collection.
		/// </summary>
		/// <value>The day count.</value>
		public int DayCount {
			get {
				var result = 0;

				foreach (DateRange range in this.innerCollection) {
					result += range.Count;
				}

				return result;
			}
		}

		/// <summary>
		/// Resumes change notifications, such as <see cref="INotifyCollectionChanged.CollectionChanged"/> and <see cref="INotifyPropertyChanged.PropertyChanged"/>.
		/// </summary>
		/// <returns><c>true</c> if the changes were committed; otherwise, <c>false</c>.</returns>
		/// <remarks>
		/// Calling this method is the same as calling <see cref="EndUpdate(bool)"/> with <c>true</c>.
		/// </remarks>
		public bool EndUpdate() => this.EndUpdate(true);

		/// <summary>
		/// Resumes change notifications, such as <see cref="INotifyCollectionChanged.CollectionChanged"/> and <see cref="INotifyPropertyChanged.PropertyChanged"/>.
		/// </summary>
		/// <param name="commitChanges">Whether the collection's changes should be committed.</param>
		/// <returns><c>true</c> if the changes were committed; otherwise, <c>false</c>.</returns>
		public bool EndUpdate(bool commitChanges) {
			// An EndUpdate without a matching BeginUpdate does nothing and reports success.
			if (this.suspendPropertyChangedCount <= 0) {
				return true;
			}

			this.suspendPropertyChangedCount = Math.Max(0, this.suspendPropertyChangedCount - 1);

			if (this.suspendPropertyChangedCount != 0) {
				return true;
			}

			// A batch that changed nothing is handled like a cancel: the copy is discarded, no
			// events fire, and the method returns false. Remove and RemoveRange AND their result
			// with this value, so they return false when the removal made no net change.
			commitChanges &= this.innerCollection.IsDirty;

			if (commitChanges) {
				DateRangeCollectionChangingEventArgs changingArgs = new DateRangeCollectionChangingEventArgs(this.innerOriginalCollection, this.innerCollection);
				// The changing event carries the original and proposed collections, and a handler
				// can veto the commit through Cancel.
				this.OnInnerCollectionChanging(changingArgs);

				commitChanges = !changingArgs.Cancel;
			}

			if (!commitChanges) {
				// On rollback the working copy is dropped, and the original keeps the handlers it
				// has had since the constructor or the last commit.
				this.innerCollection = this.innerOriginalCollection;
				this.innerOriginalCollection = null;
				return false;
			}

			SimpleDateRangeCollection innerOriginalItems = this.innerOriginalCollection;

			// Detaching from the old collection ensures a caller holding a reference to the
			// discarded snapshot cannot raise events through this wrapper.
			if (this.innerOriginalCollection != null) {
				this.innerOriginalCollection.CollectionChanged -= this.OnInnerItemsCollectionChanged;
				this.innerOriginalCollection.PropertyChanged -= this.OnInnerCollectionPropertyChanged;
				this.innerOriginalCollection = null;
			}

			// The filter runs one more time on the committed set, before handlers are attached and
			// the inner EndUpdate is called, so whatever it removes is part of the single change
			// that gets reported.
			if (this.FilterDateRangesCallback != null) {
				this.FilterDateRangesCallback(this.innerCollection);
			}

			// Handlers are attached before the inner EndUpdate so its batched notification reaches
			// this wrapper. The suspend count is already zero here, so OnCollectionChanged and
			// OnPropertyChanged pass that notification on.
			this.innerCollection.CollectionChanged += this.OnInnerItemsCollectionChanged;
			this.innerCollection.PropertyChanged += this.OnInnerCollectionPropertyChanged;
			this.innerCollection.ResumePropertyChanged();

			// The changed event is built from the pre-batch snapshot saved above, because the
			// field has already been cleared.
			DateRangeCollectionChangedEventArgs changedArgs = new DateRangeCollectionChangedEventArgs(innerOriginalItems, this.innerCollection);
			this.OnInnerCollectionChanged(changedArgs);

			return true;
		}

		/// <summary>
		/// Creates a new date range collection for the given date's month and day of week (i.e. all Mondays for a given month).
		/// </summary>
		/// <param name="date">The date.</param>
		/// <param name="dayOfWeek">The day of week.</param>
		/// <returns>The date collection.</returns>
		public static IDateRangeCollection FromMonthAndDayOfWeek(DateTime date, DayOfWeek dayOfWeek) {
			SimpleDateRangeCollection result = new SimpleDateRangeCollection();
			// The number of days comes from the Gregorian calendar, matching new
			// DateTime(year, month, day), which interprets its arguments in the Gregorian calendar. The
			// weekday test uses the current culture's calendar.
			int daysInMonth = DateTime.DaysInMonth(date.Year, date.Month);

			for (int day = 1; day <= daysInMonth; day++) {
				DateTime currentDate = new DateTime(date.Year, date.Month, day);

				if (CultureInfo.CurrentCulture.Calendar.GetDayOfWeek(currentDate) != dayOfWeek) {
					continue;
				}

				result.Add(currentDate);
			}

			return result;
		}

		/// <summary>
		/// Creates a new date range collection for the given date's month and week (i.e. first Monday for a given month).
		/// </summary>
		/// <param name="date">The date.</param>
		/// <param name="week">The week number.</param>
		/// <param name="calendarWeekRule">The calendar week rule.</param>
		/// <param name="firstDayOfWeek">The first day of week.</param>
		/// <returns>The date collection.</returns>
		public static IDateRangeCollection FromMonthAndWeek(DateTime date, int week, CalendarWeekRule calendarWeekRule, DayOfWeek firstDayOfWeek) {
			SimpleDateRangeCollection result = new SimpleDateRangeCollection();
			int daysInMonth = DateTime.DaysInMonth(date.Year, date.Month);

			for (int day = 1; day <= daysInMonth; day++) {
				DateTime currentDate = new DateTime(date.Year, date.Month, day);

				// The week number is the week of the year under the given rule and first day of
				// week, not the week within the month. A week that does not fall in this month
				// gives an empty collection.
				if (CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(currentDate, calendarWeekRule, firstDayOfWeek) != week) {
					continue;
				}

				result.Add(currentDate);
			}

			return result;
		}

		/// <summary>
		/// Gets a value indicating whether the collection contains unsaved changes.
		/// </summary>
		/// <value><c>true</c> if the collection is dirty; otherwise, <c>false</c>.</value>
		public bool IsDirty => this.innerCollection.IsDirty;

		/// <summary>
		/// Gets a value indicating whether the collection is currently suspending change notifications.
		/// </summary>
		/// <value>
		/// <c>true</c> if the collection is suspending change notifications; otherwise, <c>false</c>.
		/// </value>
		public bool IsPropertyChangeSuspended => this.suspendPropertyChangedCount > 0;

		/// <summary>
		/// Raises the <see cref="CollectionChanged"/> event.
		/// </summary>
		/// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
		protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e) {
			if (this.IsPropertyChangeSuspended) {
				return;
			}

			this.CollectionChanged?.Invoke(this, e);
		}

		/// <summary>
		/// Raises the <see cref="PropertyChanged"/> event.
		/// </summary>
		/// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e) {
			if (this.IsPropertyChangeSuspended) {
				return;
			}

			this.PropertyChanged?.Invoke(this, e);
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>A <see cref="System.String"/> object that describes the current object.</returns>
		public override string ToString() => this.innerCollection.ToString();

		internal delegate void FilterDateRangesDelegate(SimpleDateRangeCollection addItems);
	}
}
