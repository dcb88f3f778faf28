using System.ComponentModel;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar {
	/// <summary>
	/// Contains cancelable event arguments for when the value of the IDateRangeCollection associated with a MonthCalendar is about to change.
	/// </summary>
	internal class DateRangeCollectionChangingEventArgs : CancelEventArgs {
		
		// Private fields
		private IDateRangeCollection oldItems;
		private IDateRangeCollection newItems;
		
		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public DateRangeCollectionChangingEventArgs(IDateRangeCollection oldItems, IDateRangeCollection newItems) {
			if (oldItems != null) {
				if (oldItems.IsReadOnly == false)
					oldItems = new ReadOnlyDateRangeCollection(oldItems);
			}
			this.OldItems = oldItems;
			this.NewItems = newItems;
		}
		
		/// <summary>
		/// Returns the proposed or current collection of IDateRange items that will be replaced or removed.
		/// </summary>
		public IDateRangeCollection OldItems {
			get { return this.oldItems; }
			private set { this.oldItems = value; }
		}

		/// <summary>
		/// Returns the proposed replacement collection of IDateRange items.
		/// </summary>
		public IDateRangeCollection NewItems {
			get { return this.newItems; }
			private set { this.newItems = value; }
		}
	}
}
