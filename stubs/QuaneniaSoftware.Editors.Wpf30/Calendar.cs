// Stand-in for the calendar types of the vendor's Editors assembly that 001 uses and does not hold: the date range
// value, the date range collection contract, and the contracts of the calendar's state provider and refreshable views.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar;

namespace QuaneniaSoftware.Windows.Controls.Editors {

	/// <summary>A range of whole days, from <see cref="StartDate"/> to <see cref="EndDate"/> (in either order).</summary>
	public struct DateRange : IEquatable<DateRange>, IEnumerable<DateTime> {

		private readonly DateTime startDate;
		private readonly DateTime endDate;

		/// <summary>The range of no days.</summary>
		public static readonly DateRange Empty = new DateRange();

		public DateRange(DateTime startDate, DateTime endDate) {
			this.startDate = startDate.Date;
			this.endDate = endDate.Date;
		}

		public DateTime StartDate {
			get { return startDate; }
		}

		public DateTime EndDate {
			get { return endDate; }
		}

		/// <summary>Gets the earlier end of the range.</summary>
		public DateTime FirstDate {
			get { return startDate <= endDate ? startDate : endDate; }
		}

		/// <summary>Gets the later end of the range.</summary>
		public DateTime LastDate {
			get { return startDate <= endDate ? endDate : startDate; }
		}

		/// <summary>Gets the number of days in the range.</summary>
		public int Count {
			get { return (int)(LastDate - FirstDate).TotalDays + 1; }
		}

		public static DateRange FromRange(DateTime startDate, DateTime endDate) {
			return new DateRange(startDate, endDate);
		}

		/// <summary>Returns the month of <paramref name="date"/>.</summary>
		public static DateRange FromMonth(DateTime date) {
			DateTime first = new DateTime(date.Year, date.Month, 1);
			return new DateRange(first, first.AddDays(DateTime.DaysInMonth(date.Year, date.Month) - 1));
		}

		/// <summary>Returns the year of <paramref name="date"/>.</summary>
		public static DateRange FromYear(DateTime date) {
			return new DateRange(new DateTime(date.Year, 1, 1), new DateTime(date.Year, 12, 31));
		}

		/// <summary>Returns the decade of <paramref name="date"/> (the years ending in 0 to 9).</summary>
		public static DateRange FromDecade(DateTime date) {
			int firstYear = Math.Max(1, date.Year - date.Year % 10);
			int lastYear = Math.Min(9999, date.Year - date.Year % 10 + 9);
			return new DateRange(new DateTime(firstYear, 1, 1), new DateTime(lastYear, 12, 31));
		}

		/// <summary>Returns the range with <see cref="StartDate"/> not after <see cref="EndDate"/>.</summary>
		public DateRange Normalize() {
			return new DateRange(FirstDate, LastDate);
		}

		public bool Contains(DateTime date) {
			date = date.Date;
			return date >= FirstDate && date <= LastDate;
		}

		public bool Contains(DateRange range) {
			return range.FirstDate >= FirstDate && range.LastDate <= LastDate;
		}

		/// <summary>Returns whether the ranges have a day in common.</summary>
		public bool IntersectsWith(DateRange range) {
			return range.FirstDate <= LastDate && FirstDate <= range.LastDate;
		}

		/// <summary>Returns whether the ranges have a day in common or follow each other without a gap.</summary>
		public bool AdjoinsContainsOrIntersectsWith(DateRange range) {
			if (IntersectsWith(range))
				return true;
			return (LastDate < DateTime.MaxValue.Date && LastDate.AddDays(1) == range.FirstDate)
				|| (range.LastDate < DateTime.MaxValue.Date && range.LastDate.AddDays(1) == FirstDate);
		}

		/// <summary>Returns the range from the first to the last day of both ranges.</summary>
		public DateRange GetUnion(DateRange range) {
			return new DateRange(FirstDate < range.FirstDate ? FirstDate : range.FirstDate, LastDate > range.LastDate ? LastDate : range.LastDate);
		}

		public IEnumerator<DateTime> GetEnumerator() {
			for (DateTime day = FirstDate; ; day = day.AddDays(1)) {
				yield return day;
				if (day >= LastDate)
					yield break;
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		public bool Equals(DateRange other) {
			return FirstDate == other.FirstDate && LastDate == other.LastDate;
		}

		public override bool Equals(object obj) {
			return obj is DateRange && Equals((DateRange)obj);
		}

		public override int GetHashCode() {
			return FirstDate.GetHashCode() ^ (LastDate.GetHashCode() * 31);
		}

		public static bool operator ==(DateRange left, DateRange right) {
			return left.Equals(right);
		}

		public static bool operator !=(DateRange left, DateRange right) {
			return !left.Equals(right);
		}

		public override string ToString() {
			if (FirstDate == LastDate)
				return FirstDate.ToString("d", CultureInfo.CurrentCulture);
			return FirstDate.ToString("d", CultureInfo.CurrentCulture) + " - " + LastDate.ToString("d", CultureInfo.CurrentCulture);
		}
	}

	/// <summary>A sorted collection of date ranges that merges the ranges it holds.</summary>
	public interface IDateRangeCollection : ICollection<DateRange> {
		DateRange this[int index] { get; }
		IEnumerable<DateTime> Days { get; }
		void Add(DateTime dateTime);
		void AddRange(IEnumerable<DateTime> items);
		void AddRange(IEnumerable<DateRange> items);
		bool Contains(DateTime dateTime);
		int IndexOf(DateRange item);
		int IndexOf(DateTime item);
		bool Remove(DateTime dateTime);
		void RemoveAt(int index);
		bool RemoveRange(IEnumerable<DateTime> items);
		bool RemoveRange(IEnumerable<DateRange> items);
	}
}

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar {

	/// <summary>Tells the items of a calendar view their state.</summary>
	public interface ICalendarStateProvider {
		bool GetContainsToday(ViewItemBase item);
		bool GetIsActive(ViewItemBase item);
		bool GetIsEnabled(ViewItemBase item);
		bool GetIsSelected(ViewItemBase item);
	}

	/// <summary>An element of a calendar that can redraw itself.</summary>
	public interface ICalendarRefreshable {
		void Refresh();
	}
}
