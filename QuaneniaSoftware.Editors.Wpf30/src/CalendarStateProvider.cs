using System;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar;

namespace QuaneniaSoftware.Windows.Controls.Editors {

	// The 'CalendarStateProvider' class provides a default read-only state provider for a 'DateTimeCalendar'.
	internal class CalendarStateProvider : ICalendarStateProvider {

		private DateTime                currentDateTime;
		private DateRange               dateRange;
		private DateRangeCollection     disabledDates;
		private DaysOfWeek              disabledDaysOfWeek;
		private DateRangeCollection		selectedDateRanges;

		/// <remarks>
		/// In general, you should not use this method directly inside your code.  It is provided so that a 
		/// ICalendarStateProvider implementation can determine whether a view item is "active."  You should access
		/// the IsActive property to obtain an active state.
		/// </remarks>
		/// <summary>
		/// Gets a value indicating whether the specified view item is "active."
		/// </summary>
		/// <param name="item">The view item to check.</param>
		/// <returns>
		/// <c>true</c> if the item is active; otherwise <c>false</c>.
		/// </returns>
		public bool GetIsActive(ViewItemBase item) {
			// See if it is a day item
			DayItem dayItem = item as DayItem;
			bool result;
			if (GetIsActive(dayItem, out result))
				return result;

			// See if it is a decade item
			DecadeItem decadeItem = item as DecadeItem;
			if (GetIsActive(decadeItem, out result))
				return result;

			// See if it is a month item
			MonthItem monthItem = item as MonthItem;
			if (GetIsActive(monthItem, out result))
				return result;

			// See if it is a year item
			YearItem yearItem = item as YearItem;
			if (GetIsActive(yearItem, out result))
				return result;

			return false;
		}

		/// <remarks>
		/// In general, you should not use this method directly inside your code.  It is provided so that a 
		/// ICalendarStateProvider implementation can determine whether a view item is "enabled."  You should access
		/// the IsEnabled property to obtain an enabled state.
		/// </remarks>
		/// <summary>
		/// Gets a value indicating whether the specified view item is "enabled."
		/// </summary>
		/// <param name="item">The view item to check.</param>
		/// <returns>
		/// <c>true</c> if the item is enabled; otherwise <c>false</c>.
		/// </returns>
		public bool GetIsEnabled(ViewItemBase item) {
			// See if it is a day item
			DayItem dayItem = item as DayItem;
			bool result;
			if (GetIsEnabled(dayItem, out result))
				return result;

			// See if it is a day of week item
			DayOfWeekItem dayOfWeekItem = item as DayOfWeekItem;
			if (GetIsEnabled(dayOfWeekItem, out result))
				return result;

			// See if it is a decade item
			DecadeItem decadeItem = item as DecadeItem;
			if (GetIsEnabled(decadeItem, out result))
				return result;

			// See if it is a month item
			MonthItem monthItem = item as MonthItem;
			if (GetIsEnabled(monthItem, out result))
				return result;

			// See if it is a week number item
			WeekNumberItem weekNumberItem = item as WeekNumberItem;
			if (GetIsEnabled(weekNumberItem, out result))
				return result;

			// See if it is a year item
			YearItem yearItem = item as YearItem;
			if (GetIsEnabled(yearItem, out result))
				return result;

			return false;
		}

		/// <summary>
		/// Gets a value indicating whether the specified view item is "selected."
		/// </summary>
		/// <param name="item">The view item to check.</param>
		/// <returns>
		/// <c>true</c> if the item is selected; otherwise <c>false</c>.
		/// </returns>
		public bool GetIsSelected(ViewItemBase item) {
			// See if it is a day item
			DayItem dayItem = item as DayItem;
			bool result;
			if (GetIsSelected(dayItem, out result))
				return result;

			// See if it is a decade item
			DecadeItem decadeItem = item as DecadeItem;
			if (GetIsSelected(decadeItem, out result))
				return result;

			// See if it is a month item
			MonthItem monthItem = item as MonthItem;
			if (GetIsSelected(monthItem, out result))
				return result;

			// See if it is a year item
			YearItem yearItem = item as YearItem;
			if (GetIsSelected(yearItem, out result))
				return result;

			return false;
		}

		/// <summary>
		/// Gets a value indicating whether the specified view item is "today."
		/// </summary>
		/// <param name="item">The view item to check.</param>
		/// <returns>
		/// <c>true</c> if the item is today; otherwise <c>false</c>.
		/// </returns>
		public bool GetContainsToday(ViewItemBase item) {
			// See if it is a day item
			DayItem dayItem = item as DayItem;
			bool result;
			if (GetContainsToday(dayItem, out result))
				return result;

			// See if it is a decade item
			DecadeItem decadeItem = item as DecadeItem;
			if (GetContainsToday(decadeItem, out result))
				return result;
			
			// See if it is a month item
			MonthItem monthItem = item as MonthItem;
			if (GetContainsToday(monthItem, out result))
				return result;

			// See if it is a year item
			YearItem yearItem = item as YearItem;
			if (GetContainsToday(yearItem, out result))
				return result;

			return false;
		}

		// Helper method to evaluate the "today" state of a day item
		private static bool GetContainsToday(DayItem item, out bool result) {
			if (item != null) {
				result = (item.Date.Date == DateTime.Today);
				return true;
			}
			else {
				result = false;
				return false;
			}
		}

		// Helper method to evaluate the "today" state of a decade item
		private static bool GetContainsToday(DecadeItem item, out bool result) {
			if (item != null) {
				result = DateRange.FromDecade(item.Date).Contains(DateTime.Today);
				return true;
			}
			else {
				result = false;
				return false;
			}
		}

		// Helper method to evaluate the "today" state of a month item
		private static bool GetContainsToday(MonthItem item, out bool result) {
			if (item != null) {
				result = DateRange.FromMonth(item.Date).Contains(DateTime.Today);
				return true;
			}
			else {
				result = false;
				return false;
			}
		}
		
		// Helper method to evaluate the "today" state of a year item
		private static bool GetContainsToday(YearItem item, out bool result) {
			if (item != null) {
				result = DateRange.FromYear(item.Date).Contains(DateTime.Today);
				return true;
			}
			else {
				result = false;
				return false;
			}
		}

		// Helper method to evaluate the "active" state of a day item
		private bool GetIsActive(DayItem item, out bool result) {
			if (item != null) {
				result = (item.Date == currentDateTime);
				return true;
			}
			else {
				result = false;
				return false;
			}
		}

		// Helper method to evaluate the "active" state of a decade item
		private bool GetIsActive(DecadeItem item, out bool result) {
			if (item != null) {
				result = DateRange.FromDecade(item.Date).Contains(currentDateTime);
				return true;
			}
			else {
				result = false;
				return false;
			}
		}

		// Helper method to evaluate the "active" state of a month item
		private bool GetIsActive(MonthItem item, out bool result) {
			if (item != null) {
				result = DateRange.FromMonth(item.Date).Contains(currentDateTime);
				return true;
			}
			else {
				result = false;
				return false;
			}
		}

		// Helper method to evaluate the "active" state of a year item
		private bool GetIsActive(YearItem item, out bool result) {
			if (item != null) {
				result = DateRange.FromYear(item.Date).Contains(currentDateTime);
				return true;
			}
			else {
				result = false;
				return false;
			}
		}

		// Helper method to evaluate the "enabled" state of a day item
		private bool GetIsEnabled(DayItem item, out bool result) {
			if (item != null) {
				result = dateRange.Contains(item.Date) && 
					!DateTimeHelper.Contains(disabledDaysOfWeek, item.Date.DayOfWeek) && 
					!disabledDates.Contains(item.Date);
				return true;
			}
			else {
				result = false;
				return false;
			}
		}

		// Helper method to evaluate the "enabled" state of a day-of-week item
		private bool GetIsEnabled(DayOfWeekItem item, out bool result) {
			if (item != null) {
				result = (item.IsDayOfWeekSelectionEnabled && !DateTimeHelper.Contains(disabledDaysOfWeek, item.DayOfWeek));
				return true;
			}
			else {
				result = false;
				return false;
			}
		}

		// Helper method to evaluate the "enabled" state of a decade item
		private bool GetIsEnabled(DecadeItem item, out bool result) {
			if (item != null) {
				DateRange decadeDateRange = DateRange.FromDecade(item.Date);
				result = decadeDateRange.Contains(currentDateTime) ||
						(dateRange.IntersectsWith(decadeDateRange) && (disabledDaysOfWeek != DaysOfWeek.All) && !disabledDates.Contains(decadeDateRange));
				return true;
			}
			else {
				result = false;
				return false;
			}
		}

		// Helper method to evaluate the "enabled" state of a month item
		private bool GetIsEnabled(MonthItem item, out bool result) {
			if (item != null) {
				DateRange monthDateRange = DateRange.FromMonth(item.Date);
				result = monthDateRange.Contains(currentDateTime) ||
						(dateRange.IntersectsWith(monthDateRange) && (disabledDaysOfWeek != DaysOfWeek.All) && !disabledDates.Contains(monthDateRange));
				return true;
			}
			else {
				result = false;
				return false;
			}
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
		private bool GetIsEnabled(WeekNumberItem item, out bool result) {
			if (item != null) {
				result = item.IsWeekNumberSelectionEnabled;
				return true;
			}
			else {
				result = false;
				return false;
			}
		}

		// Helper method to evaluate the "enabled" state of a year item
		private bool GetIsEnabled(YearItem item, out bool result) {
			if (item != null) {
				DateRange yearDateRange = DateRange.FromYear(item.Date);
				result = yearDateRange.Contains(currentDateTime) ||
						(dateRange.IntersectsWith(yearDateRange) && (disabledDaysOfWeek != DaysOfWeek.All) && !disabledDates.Contains(yearDateRange));
				return true;
			}
			else {
				result = false;
				return false;
			}
		}

		// Helper method to evaluate the "selected" state of a day item
		private bool GetIsSelected(DayItem item, out bool result) {
			if (item != null) {
				result = selectedDateRanges.Contains(item.Date);
				return true;
			}
			else {
				result = false;
				return false;
			}
		}

		// Helper method to evaluate the "selected" state of a decade item
		private bool GetIsSelected(DecadeItem item, out bool result) {
			if (item != null) {
				result = selectedDateRanges.Contains(DateRange.FromDecade(item.Date));
				return true;
			}
			else {
				result = false;
				return false;
			}
		}

		// Helper method to evaluate the "selected" state of a month item
		private bool GetIsSelected(MonthItem item, out bool result) {
			if (item != null) {
				result = selectedDateRanges.Contains(DateRange.FromMonth(item.Date));
				return true;
			}
			else {
				result = false;
				return false;
			}
		}

		// Helper method to evaluate the "selected" state of a year item
		private bool GetIsSelected(YearItem item, out bool result) {
			if (item != null) {
				result = selectedDateRanges.Contains(DateRange.FromYear(item.Date));
				return true;
			}
			else {
				result = false;
				return false;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CalendarStateProvider"/> class.
		/// </summary>
		/// <param name="currentDateTime">The value of <see cref="IDateTimeCalendar.DateTime"/> from the DateTimeCalendar.</param>
		/// <param name="selectedDateRanges">The selected date ranges from the DateTimeCalendar.</param>
		/// <param name="disabledDates">The value of <see cref="IDateTimeCalendar.DisabledDates"/> from the DateTimeCalendar.</param>
		/// <param name="disabledDaysOfWeek">The value of <see cref="IDateTimeCalendar.DisabledDaysOfWeek"/> from the DateTimeCalendar.</param>
		/// <param name="minDateTime">The value of <see cref="IDateTimeCalendar.MinDateTime"/> from the DateTimeCalendar.</param>
		/// <param name="maxDateTime">The value of <see cref="IDateTimeCalendar.MaxDateTime"/> from the DateTimeCalendar.</param>
		public CalendarStateProvider(DateTime currentDateTime, DateRangeCollection selectedDateRanges, DateRangeCollection disabledDates, DaysOfWeek disabledDaysOfWeek, DateTime minDateTime, DateTime maxDateTime) {
			if (selectedDateRanges == null)
				throw new ArgumentNullException("selectedDateRanges");
			if (disabledDates == null)
				throw new ArgumentNullException("disabledDates");

			this.currentDateTime = currentDateTime;
			this.selectedDateRanges = selectedDateRanges;
			this.disabledDates = disabledDates;
			this.disabledDaysOfWeek = disabledDaysOfWeek;
			this.dateRange = DateRange.FromRange(minDateTime, maxDateTime).Normalize();
		}
	}
}
