using System;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar {
	/// <summary>
	/// Contains event arguments for when the value of the IDateRangeCollection associated with a MonthCalendar changes.
	/// </summary>
	internal class DateRangeCollectionChangedEventArgs : EventArgs {
		
		// Private fields
		private IDateRangeCollection oldItems;
		private IDateRangeCollection newItems;
		
		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public DateRangeCollectionChangedEventArgs(IDateRangeCollection oldItems, IDateRangeCollection newItems) {
			if ((oldItems != null) && (oldItems.IsReadOnly == false))
				oldItems = new ReadOnlyDateRangeCollection(oldItems);
			if ((newItems != null) && (newItems.IsReadOnly == false))
				newItems = new ReadOnlyDateRangeCollection(newItems);
			this.OldItems = oldItems;
			this.NewItems = newItems;
		}
		
		/// <summary>
		/// Gets the collection of date ranges that were replaced.
		/// </summary>
		public IDateRangeCollection OldItems {
			get { return this.oldItems; }
			private set { this.oldItems = value; }
		}

		/// <summary>
		/// Gets the collection of date ranges that were added.
		/// </summary>
		public IDateRangeCollection NewItems {
			get { return this.newItems; }
			private set { this.newItems = value; }
		}

	}
}
