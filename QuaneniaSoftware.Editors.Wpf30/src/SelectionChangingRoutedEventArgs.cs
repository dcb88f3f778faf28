using System;
using System.Windows;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar;

namespace QuaneniaSoftware.Windows.Controls.Editors
{
	/// <summary>
	/// Represents the arguments associated with a <see cref="DateTimeCalendar.SelectionChanging"/> routed event.
	/// </summary>
	public class SelectionChangingRoutedEventArgs : RoutedEventArgs {

		private CalendarSelectionAction action;
		private bool cancel;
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
		/// Gets the items that were involved in this event.
		/// </summary>
		/// <value>A <see cref="IDateRangeCollection"/> indicating the old items that were involved in this event.</value>
		public IDateRangeCollection OldItems {
			get { return oldItems; }
			private set { oldItems = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this event should be cancelled.
		/// </summary>
		/// <value><c>true</c> if the event should be cancelled; otherwise <c>false</c>.</value>
		public bool Cancel {
			get { return cancel; }
			set { cancel = value; }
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
		/// Initializes a new instance of the <see cref="SelectionChangingRoutedEventArgs"/> class.
		/// </overloads>
		/// <summary>
		/// Initializes a new instance of the <see cref="SelectionChangingRoutedEventArgs"/> class.
		/// </summary>
		/// <param name="oldItems">The old items involved in the event.</param>
		/// <param name="newItems">The new items involved in the event.</param>
		/// <param name="action">The <see cref="CalendarSelectionAction"/> that triggered this event.</param>
		public SelectionChangingRoutedEventArgs(IDateRangeCollection oldItems, IDateRangeCollection newItems, CalendarSelectionAction action) : this(null, oldItems, newItems, action) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="SelectionChangingRoutedEventArgs"/> class.
		/// </summary>
		/// <param name="routedEvent">The <see cref="RoutedEvent"/> associated with this event argument instance.</param>
		/// <param name="oldItems">The old items involved in the event.</param>
		/// <param name="newItems">The new items involved in the event.</param>
		/// <param name="action">The <see cref="CalendarSelectionAction"/> that triggered this event.</param>
		public SelectionChangingRoutedEventArgs(RoutedEvent routedEvent, IDateRangeCollection oldItems, IDateRangeCollection newItems, CalendarSelectionAction action) : base(routedEvent) {
			if (oldItems != null) {
				if (!oldItems.IsReadOnly)
					oldItems = new ReadOnlyDateRangeCollection(oldItems);
			}
			this.Action = action;
			this.OldItems = oldItems;
			this.NewItems = newItems;
		}
	}
}
