// Stand-in for the DevExpress scheduler's recurrence rules (DevExpress.XtraScheduler.RecurrenceInfo and
// its enums, DevExpress.XtraScheduler.Native.DateTimeHelper) as part 058 uses them: a series repeats
// daily, weekly, monthly or yearly every so many periods, with no end, for a count of occurrences or up
// to a date; the rule lists the start of each occurrence. Written from that caller.
using System;
using System.Collections.Generic;

namespace DevExpress.XtraScheduler
{
    public enum RecurrenceType
    {
        Daily,
        Weekly,
        Monthly,
        Yearly
    }

    public enum RecurrenceRange
    {
        NoEndDate,
        OccurrenceCount,
        EndByDate
    }

    [Flags]
    public enum WeekDays
    {
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64,
        WeekendDays = Sunday | Saturday,
        WorkDays = Monday | Tuesday | Wednesday | Thursday | Friday,
        EveryDay = WeekendDays | WorkDays
    }

    /// <summary>Which week of the month a monthly or yearly series falls in; None: by its day number.</summary>
    public enum WeekOfMonth
    {
        None
    }

    public class RecurrenceInfo
    {
        public RecurrenceInfo()
        {
            Reset(RecurrenceType.Daily);
        }

        public RecurrenceType Type { get; set; }

        public DateTime Start { get; set; }

        /// <summary>The last day of the series when its range ends by a date.</summary>
        public DateTime End { get; set; }

        public RecurrenceRange Range { get; set; }

        public int OccurrenceCount { get; set; }

        /// <summary>Every how many days, weeks, months or years the series repeats.</summary>
        public int Periodicity { get; set; }

        public WeekDays WeekDays { get; set; }

        /// <summary>The day of the month of a monthly or yearly series (when no week of the month is set).</summary>
        public int DayNumber { get; set; }

        public int Month { get; set; }

        public WeekOfMonth WeekOfMonth { get; set; }

        /// <summary>Sets the rule back to a plain one of <paramref name="type"/> from its start.</summary>
        public void Reset(RecurrenceType type)
        {
            Type = type;
            Range = RecurrenceRange.NoEndDate;
            OccurrenceCount = 10;
            Periodicity = 1;
            WeekDays = type == RecurrenceType.Weekly ? Native.DateTimeHelper.ToWeekDays(Start.DayOfWeek) : WeekDays.EveryDay;
            DayNumber = Start.Day;
            Month = Start.Month;
            WeekOfMonth = WeekOfMonth.None;
            if (End < Start)
                End = Start;
        }

        internal RecurrenceInfo Clone()
        {
            return (RecurrenceInfo)MemberwiseClone();
        }

        /// <summary>The starts of the occurrences, in order, as long as the range allows.</summary>
        internal IEnumerable<DateTime> OccurrenceStarts()
        {
            int count = 0;
            foreach (DateTime day in Days())
            {
                DateTime start = day.Date + Start.TimeOfDay;
                if (start < Start)
                    continue;
                if (Range == RecurrenceRange.OccurrenceCount && count >= OccurrenceCount)
                    yield break;
                if (Range == RecurrenceRange.EndByDate && start.Date > End.Date)
                    yield break;
                count++;
                yield return start;
            }
        }

        private IEnumerable<DateTime> Days()
        {
            int every = Math.Max(1, Periodicity);
            DateTime first = Start.Date;
            switch (Type)
            {
                case RecurrenceType.Daily:
                    for (DateTime day = first; day < DateTime.MaxValue.Date; day = day.AddDays(WeekDays == WeekDays.EveryDay ? every : 1))
                        if (WeekDays == WeekDays.EveryDay || Includes(day))
                            yield return day;
                    break;
                case RecurrenceType.Weekly:
                    for (DateTime week = first.AddDays(-(int)first.DayOfWeek); week < DateTime.MaxValue.Date.AddDays(-7); week = week.AddDays(7 * every))
                        for (int i = 0; i < 7; i++)
                            if (Includes(week.AddDays(i)))
                                yield return week.AddDays(i);
                    break;
                case RecurrenceType.Monthly:
                    for (DateTime month = new DateTime(first.Year, first.Month, 1); month.Year < 9999; month = month.AddMonths(every))
                        yield return DayInMonth(month);
                    break;
                case RecurrenceType.Yearly:
                    for (DateTime year = new DateTime(first.Year, Math.Max(1, Math.Min(12, Month)), 1); year.Year < 9999; year = year.AddYears(every))
                        yield return DayInMonth(year);
                    break;
            }
        }

        private bool Includes(DateTime day)
        {
            return (WeekDays & Native.DateTimeHelper.ToWeekDays(day.DayOfWeek)) != 0;
        }

        /// <summary>The day of <paramref name="month"/> with the rule's day number (the last day when the month is shorter).</summary>
        private DateTime DayInMonth(DateTime month)
        {
            return month.AddDays(Math.Max(1, Math.Min(DayNumber, DateTime.DaysInMonth(month.Year, month.Month))) - 1);
        }
    }
}

namespace DevExpress.XtraScheduler.Native
{
    public static class DateTimeHelper
    {
        public static WeekDays ToWeekDays(DayOfWeek day)
        {
            return (WeekDays)(1 << (int)day);
        }
    }
}
