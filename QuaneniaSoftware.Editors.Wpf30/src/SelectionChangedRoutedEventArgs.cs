using System;
using System.Windows;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar;

namespace QuaneniaSoftware.Windows.Controls.Editors
{
	/// <summary>
	/// Represents the arguments associated with a <see cref="DateTimeCalendar.SelectionChanged"/> event.
	/// </summary>
	public class SelectionChangedRoutedEventArgs : RoutedEventArgs {

		private CalendarSelectionAction action;
		private IDateRangeCollection oldItems;
		private IDateRangeCollection newItems;

		/// <summary>
		/// Gets the action that triggered this event.
		/// </summary>
		/// <value>A <see cref="CalendarSelectionAction"/> value indicating the action that triggered this event.</value>
		public CalendarSelectionAction Action {
			get { return action; }
			private set { action = value; }
		}

		/// <summary>
		/// Gets the old items that were involved in this event.
		/// </summary>
		/// <value>A <see cref="IDateRangeCollection"/> indicating the old items that were involved in this event.</value>
		public IDateRangeCollection OldItems {
			get { return oldItems; }
			private set { oldItems = value; }
		}

		/// <summary>
		/// Gets the selected items that were involved in this event.
		/// </summary>
		/// <value>A <see cref="IDateRangeCollection"/> indicating the selected item that were involved in this event.</value>
		public IDateRangeCollection NewItems {
			get { return newItems; }
			private set { newItems = value; }
		}

		/// <overloads>
		/// Initializes a new instance of the <see cref="SelectionChangedRoutedEventArgs"/> class.
		/// </overloads>
		/// <summary>
		/// Initializes a new instance of the <see cref="SelectionChangedRoutedEventArgs"/> class.
		/// </summary>
		/// <param name="oldItems">The old items involved in the event.</param>
		/// <param name="newItems">The new items involved in the event.</param>
		/// <param name="action">The <see cref="CalendarSelectionAction"/> that triggered this event.</param>
		public SelectionChangedRoutedEventArgs(IDateRangeCollection oldItems, IDateRangeCollection newItems, CalendarSelectionAction action) : this(null, oldItems, newItems, action) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="SelectionChangedRoutedEventArgs"/> class.
		/// </summary>
		/// <param name="routedEvent">The <see cref="RoutedEvent"/> associated with this event argument instance.</param>
		/// <param name="oldItems">The old items involved in the event.</param>
		/// <param name="newItems">The new items involved in the event.</param>
		/// <param name="action">The <see cref="CalendarSelectionAction"/> that triggered this event.</param>
		public SelectionChangedRoutedEventArgs(RoutedEvent routedEvent, IDateRangeCollection oldItems, IDateRangeCollection newItems, CalendarSelectionAction action) : base(routedEvent) {
			if (oldItems != null) {
				if (!oldItems.IsReadOnly)
					oldItems = new ReadOnlyDateRangeCollection(oldItems);
			}
			if (newItems != null) {
				if (!newItems.IsReadOnly)
					newItems = new ReadOnlyDateRangeCollection(newItems);
			}
			this.Action = action;
			this.OldItems = oldItems;
			this.NewItems = newItems;
		}
	}
}
