/*
 * Keeps a weekly on/off plan at whole-hour granularity and converts it to and from XML.
 * WeekdayHourlyEnabledIntervals stores 24 hour flags for one day and lazily turns runs of set
 * flags into IntervalOfTime ranges. TransmissionSchedule holds one such object per DayOfWeek.
 * TransmissionScheduleFactory parses a Schedule element into per-day objects, writes each interval
 * back as startTime/endTime attributes in the invariant "c" TimeSpan format, and clones schedules
 * day by day. Reading turns each interval back into hour flags, so times inside an hour are
 * rounded to whole hours on the way in.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Daltemex.Configuration
{
    /// <summary>
    /// A time range within one day; the intervals built here start on a full hour and end on the
    /// last minute of their last enabled hour, for example 01:00 to 03:59 for hours 1 to 3.
    /// </summary>
    public struct IntervalOfTime
    {
        public TimeSpan StartTime { get; set; }

        /// <summary>
        /// end time is inclusive
        /// </summary>
        public TimeSpan EndTime { get; set; }
    }

    /// <summary>
    /// Hour-by-hour enabled state of one day; _hours is the single source of truth, and the
    /// interval list is a cache derived from it that is rebuilt only when read after a change.
    /// </summary>
    public sealed class WeekdayHourlyEnabledIntervals
    {
        public WeekdayHourlyEnabledIntervals(DayOfWeek day)
        {
            this.Day = day;
            _enabledIntervals = new List<IntervalOfTime>(12);
            // The read-only wrapper is a view over _enabledIntervals, so a caller holding
            // EnabledIntervals sees later rebuilds without getting a new object.
            _wrappedEnabledIntervals = new System.Collections.ObjectModel.ReadOnlyCollection<IntervalOfTime>(_enabledIntervals);
        }

        public DayOfWeek Day { get; private set; }

        public IReadOnlyCollection<IntervalOfTime> EnabledIntervals
        {
            get
            {
                // A new instance has all hours off and an empty list, which already agree, so the
                // flag starts false; each UpdateTimeInterval call sets it and the next read
                // rebuilds the list.
                if (_needsIntervalCalculation)
                {
                    UpdateInternalIntervals();
                }
                return _wrappedEnabledIntervals;
            }
        }

        private byte NumberHoursInDay = 24;
        /// <summary>
        /// Index 0 is 00:00-00:59 and index 23 is 23:00-23:59; true means the hour is enabled.
        /// </summary>
        private readonly bool[] _hours = new bool[24];

        /// <summary>
        /// Sets hours startHour through startHour + duration - 1 to the given state. The range must
        /// fit in one day: startHour 22 with duration 3 throws because 25 &gt; 24. It only marks
        /// the cache dirty and does not rebuild the intervals.
        /// </summary>
        public void UpdateTimeInterval(byte startHour, byte duration, bool enable)
        {
            if (startHour < 0 || startHour > 23)
            {
                throw new ArgumentOutOfRangeException("startHour");
            }
            if (duration < 1 || duration > NumberHoursInDay)
            {
                throw new ArgumentOutOfRangeException("duration");
            }
            if (startHour + duration > NumberHoursInDay)
            {
                throw new ArgumentOutOfRangeException("duration");
            }

            int endHourIndex = startHour + duration;
            for (byte i = startHour; i < endHourIndex; i++)
            {
                _hours[i] = enable;
            }

            _needsIntervalCalculation = true;
        }

        /// <summary>
        /// Maps a time range onto whole hours: the start is cut down to its hour, and the length
        /// from there to endTime is rounded to the nearest hour. Example: 01:00:00 to 03:59:00
        /// gives a length of 2:59, and 179 / 60 ≈ 2.98 rounds to 3, so hours 1, 2 and 3 are set.
        /// Both bounds may range from zero up to one full day.
        /// </summary>
        public void UpdateTimeInterval(TimeSpan startTime, TimeSpan endTime, bool enable)
        {
            if (startTime < TimeSpan.Zero || startTime > TimeSpanDay)
            {
                throw new ArgumentOutOfRangeException("startTime");
            }

            if (endTime < TimeSpan.Zero || endTime > TimeSpanDay)
            {
                throw new ArgumentOutOfRangeException("endTime");
            }

            TimeSpan totalDays = new TimeSpan(startTime.Hours, 0, 0);

            TimeSpan duration = endTime.Subtract(totalDays);

            // An endTime before the start hour gives a negative length and throws here.
            if (duration < TimeSpan.Zero || duration > TimeSpanDay)
            {
                throw new ArgumentOutOfRangeException("endTime");
            }

            byte hours = (byte)totalDays.Hours;
            // A range shorter than half an hour rounds to 0 and makes the byte overload throw for
            // duration, as with 05:00 to 05:20. Math.Round rounds a midpoint to even, so a length
            // of exactly 2:30 sets two hours.
            byte numberHours = (byte)(Math.Round(duration.TotalMinutes / 60, 0));

            UpdateTimeInterval(hours, numberHours, enable);
        }

        public void Disable()
        {
            UpdateTimeInterval(0, NumberHoursInDay, false);
        }

        public void Enable()
        {
            UpdateTimeInterval(0, NumberHoursInDay, true);
        }

        /// <summary>
        /// Returns a copy, so changing the array neither touches this day's flags nor leaves the
        /// interval cache stale.
        /// </summary>
        public bool[] GetHourStateVector()
        {
            return _hours.Clone() as bool[];
        }

        /// <summary>
        /// Copies the flags deeply and rebuilds the interval list right away, so the copy is
        /// consistent without waiting for a read.
        /// </summary>
        public WeekdayHourlyEnabledIntervals Clone()
        {
            WeekdayHourlyEnabledIntervals copy = new WeekdayHourlyEnabledIntervals(this.Day);
            bool[] hours = GetHourStateVector();
            for (int i = 0; i < NumberHoursInDay; i++)
            {
                copy._hours[i] = hours[i];
            }

            copy.UpdateInternalIntervals();
            return copy;
        }

        /// <summary>
        /// Scans the 24 flags once and emits one interval per run of consecutive enabled hours.
        /// intervalStartHour is -1 outside a run, and duration counts the hours in the current run.
        /// Example: flags set at 8, 9, 10 and 20 give 08:00-10:59 and 20:00-20:59.
        /// </summary>
        private void UpdateInternalIntervals()
        {
            _enabledIntervals.Clear();

            short intervalStartHour = -1;
            short duration = 0;
            for (byte i = 0; i < NumberHoursInDay; i++)
            {
                var state = _hours[i];
                if (state || intervalStartHour != -1)
                {
                    // the _hours state is different from activing a interval or we are currently building a new interval
                    if (state && intervalStartHour == -1)
                    {
                        // we did not have a interval and the new state enables
                        intervalStartHour = i;
                    }

                    if (state)
                    {
                        duration++;
                    }
                    else
                    {
                        // The first disabled hour after a run closes that run.
                        AddEnabledInterval(intervalStartHour, duration);

                        intervalStartHour = -1;
                        duration = 0;
                    }
                }
            }

            
            // if the current interval has not been disabled
            // the the code writer did not write a schedule that disables all hours
            // is the intervalStartHour is not -1
            if (intervalStartHour != -1)
            {
                // A run that reaches hour 23 has no disabled hour after it, so it is closed here;
                // a fully enabled day yields the single interval 00:00 to 23:59.
                AddEnabledInterval(intervalStartHour, duration);
            }

            _needsIntervalCalculation = false;
        }

        private void AddEnabledInterval(short startHour, short duration)
        {
            // The end is one minute before the next hour: start 8 with duration 3 gives 11 * 60 -
            // 1 = 659 minutes, which is 10:59. Reading that end back through UpdateTimeInterval
            // rounds 2:59 up to 3 hours, so the hour flags survive an XML round trip.
            IntervalOfTime interval = new IntervalOfTime()
            {
                StartTime = TimeSpan.FromHours(startHour),
                EndTime = TimeSpan.FromMinutes((startHour + duration) * 60 - 1) // end of interval
            };

            _enabledIntervals.Add(interval);
        }

        private readonly List<IntervalOfTime> _enabledIntervals;
        private readonly System.Collections.ObjectModel.ReadOnlyCollection<IntervalOfTime> _wrappedEnabledIntervals;


        private static readonly TimeSpan TimeSpanDay = TimeSpan.FromDays(1);
        private bool _needsIntervalCalculation;
    }

    /// <summary>
    /// Holds one WeekdayHourlyEnabledIntervals per DayOfWeek; the constructor fills all seven with
    /// every hour disabled, so a lookup for any valid day finds an entry.
    /// </summary>
    public sealed class TransmissionSchedule
    {
        public TransmissionSchedule()
        {
            this._allowedSchedule = new Dictionary<DayOfWeek, WeekdayHourlyEnabledIntervals>();
            Init();
        }

        /// <summary>
        /// Stores each given day object itself, not a copy, so later changes to it show in this
        /// schedule. Null entries are skipped and leave that day as it was, and days absent from
        /// the array are also unchanged.
        /// </summary>
        public void Update(WeekdayHourlyEnabledIntervals[] enabledIntervals)
        {
            if (enabledIntervals == null)
            {
                throw new ArgumentNullException("enabledIntervals");
            }
            foreach (WeekdayHourlyEnabledIntervals intervalsPerDay in enabledIntervals)
            {
                if (intervalsPerDay != null)
                {
                    _allowedSchedule[intervalsPerDay.Day] = intervalsPerDay;
                }
            }
        }

        /// <summary>
        /// Returns the stored object itself, so changes made through it apply to this schedule; the
        /// result is null only for a value outside the seven DayOfWeek members.
        /// </summary>
        public WeekdayHourlyEnabledIntervals GetWeekdayIntervals(DayOfWeek day)
        {
            WeekdayHourlyEnabledIntervals result = null;
            _allowedSchedule.TryGetValue(day, out result);

            return result;
        }

        /// <summary>
        /// The array is new, but its elements are the stored objects, which lets
        /// CreateDefaultTransmissionSchedule enable the schedule through it. The code sets no
        /// order, so use SortedDaysOfTheWeek where order matters.
        /// </summary>
        public WeekdayHourlyEnabledIntervals[] GetAllIntervals()
        {
            return _allowedSchedule.Values.ToArray();
        }

        private void Init()
        {
            Array values = Enum.GetValues(typeof(DayOfWeek));
            foreach (var item in values)
            {
                var day = (DayOfWeek)item;
                this._allowedSchedule.Add(day, new WeekdayHourlyEnabledIntervals(day));
            }

        }

        private readonly Dictionary<DayOfWeek, WeekdayHourlyEnabledIntervals> _allowedSchedule;
    }

    /// <summary>
    /// Static class to parse a schedule from a string/XML.
    /// 
    /// <Schedule>
    ///   <Monday>
    ///     <i startTime="00:00:00.000" endTime="00:59:59.999" />
    ///     <i startTime="01:00:00.000" endTime="23:59:59.999" />
    ///   </Monday>
    ///   <Tuesday>
    ///     <i startTime="00:00:00.000" endTime="23:59:59.999" />
    ///   </Tuesday>
    /// </Schedule>
    /// 
    /// </summary>
    public static class TransmissionScheduleFactory
    {
        private const string TransmissionScheduleElementName = "Schedule";
        private const string ScheduleIntervalElementName = "i";
        private const string ScheduleStartTimeAttributeName = "startTime";
        private const string ScheduleEndTimeAttributeName = "endTime";

        /// <summary>
        /// Monday-first order used when writing and cloning; its positions match GetDayIndex.
        /// </summary>
        public static DayOfWeek[] SortedDaysOfTheWeek = new DayOfWeek[]
        {
            DayOfWeek.Monday,
            DayOfWeek.Tuesday,
            DayOfWeek.Wednesday,
            DayOfWeek.Thursday,
            DayOfWeek.Friday,
            DayOfWeek.Saturday,
            DayOfWeek.Sunday
        };

        /// <summary>
        /// The invariant "c" format gives hh:mm:ss, adds a fraction only when it is nonzero (as in
        /// 03:59:00), and prefixes a day count for a full day (1.00:00:00); TryGetTimeSpan parses
        /// the same format.
        /// </summary>
        private static Func<TimeSpan, string> _timeSpanFormatter = (ts) => ts.ToString("c", CultureInfo.InvariantCulture);
        private static Func<bool, string> _boolFormatter = (b) => b.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// Enables every hour of every day, so each day yields the interval 00:00 to 23:59.
        /// </summary>
        public static TransmissionSchedule CreateDefaultTransmissionSchedule()
        {
            TransmissionSchedule schedule = new TransmissionSchedule();
            foreach (var item in schedule.GetAllIntervals())
            {
                item.Enable();
            }
            return schedule;
        }

        /// <summary>
        /// Any parse or build failure, including range errors from UpdateTimeInterval and a null
        /// string, is traced and turned into null; only OutOfMemoryException is rethrown.
        /// </summary>
        public static TransmissionSchedule Create(string xmlString)
        {
            try
            {
                var element = XElement.Parse(xmlString);
                return TransmissionScheduleFactory.Create(element);
            }
            catch (Exception e)
            {
                if (e is OutOfMemoryException)
                {
                    throw;
                }
                Trace.TraceError("Exception {0}", e);
            }
            return null;
        }

        /// <summary>
        /// The root element name must equal Schedule exactly, with no namespace; any other root
        /// gives null rather than an exception. Days missing from the XML stay fully disabled
        /// because Update skips their null entries.
        /// </summary>
        public static TransmissionSchedule Create(XElement xmlElement)
        {
            if (xmlElement == null)
            {
                throw new ArgumentNullException("xmlElement");
            }
            if (xmlElement.Name == TransmissionScheduleElementName)
            {
                WeekdayHourlyEnabledIntervals[] weekDays = ExtractWeekDays(xmlElement);
                TransmissionSchedule schedule = new TransmissionSchedule();
                schedule.Update(weekDays);
                return schedule;
            }
            return null;
        }

        /// <summary>
        /// Writes all seven days Monday first, one child element per day named by
        /// DayOfWeek.ToString(), with one i element per enabled interval; a fully disabled day
        /// becomes an empty element. Reading EnabledIntervals here also rebuilds any stale interval
        /// cache.
        /// </summary>
        public static XElement GetXElement(TransmissionSchedule instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            XElement scheduleDocument = new XElement(TransmissionScheduleElementName);

            for (int i = 0; i < SortedDaysOfTheWeek.Length; i++)
            {
                var day = SortedDaysOfTheWeek[i];
                var intervals = instance.GetWeekdayIntervals(day);

                XElement dayElement = new XElement(day.ToString());
                scheduleDocument.Add(dayElement);

                foreach (var interval in intervals.EnabledIntervals)
                {
                    XElement intervalElement = new XElement(ScheduleIntervalElementName);
                    dayElement.Add(intervalElement);

                    intervalElement.SetAttributeValue(ScheduleStartTimeAttributeName, _timeSpanFormatter(interval.StartTime));
                    intervalElement.SetAttributeValue(ScheduleEndTimeAttributeName, _timeSpanFormatter(interval.EndTime));
                }
            }

            return scheduleDocument;
        }

        /// <summary>
        /// Text form of GetXElement, which the Create(string) overload can read back.
        /// </summary>
        public static string GetString(TransmissionSchedule instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            XElement element = GetXElement(instance);
            return element.ToString();
        }

        /// <summary>
        /// Returns a schedule whose seven days are independent copies, so changing the clone leaves
        /// the original untouched; a null input gives null.
        /// </summary>
        public static TransmissionSchedule Clone(TransmissionSchedule original)
        {
            if (original == null)
            {
                return null;
            }
            TransmissionSchedule scheduleCopy = new TransmissionSchedule();
            WeekdayHourlyEnabledIntervals[] copies = new WeekdayHourlyEnabledIntervals[7];

            for (int i = 0; i < SortedDaysOfTheWeek.Length; i++)
            {
                var day = SortedDaysOfTheWeek[i];
                copies[i] = original.GetWeekdayIntervals(day).Clone();
            }

            scheduleCopy.Update(copies);
            return scheduleCopy;
        }

        /// <summary>
        /// Builds an array indexed Monday = 0 through Sunday = 6 that holds entries only for the
        /// day elements found; other slots stay null. Child elements whose names are not DayOfWeek
        /// names are ignored, and a repeated day replaces the earlier one.
        /// </summary>
        private static WeekdayHourlyEnabledIntervals[] ExtractWeekDays(XElement xmlElement)
        {
            WeekdayHourlyEnabledIntervals[] result = new WeekdayHourlyEnabledIntervals[7];
            foreach (var element in xmlElement.Elements())
            {
                XElement dayElement = element as XElement;
                DayOfWeek weekDay;
                // This Enum.TryParse overload is case-sensitive, so only exact names such as
                // Monday match.
                if (Enum.TryParse(dayElement.Name.ToString(), out weekDay))
                {
                    WeekdayHourlyEnabledIntervals day = new WeekdayHourlyEnabledIntervals(weekDay);
                    // Each listed day starts fully off and is switched on only by its intervals,
                    // so an empty day element means no enabled hour.
                    day.Disable();
                    result[GetDayIndex(weekDay)] = day;
                    foreach (XElement intervalElement in dayElement.Elements(ScheduleIntervalElementName))
                    {
                        TimeSpan startTime;
                        TimeSpan endTime;
                        if (TryGetTimeSpan(intervalElement.Attribute(ScheduleStartTimeAttributeName), out startTime)
                          && TryGetTimeSpan(intervalElement.Attribute(ScheduleEndTimeAttributeName), out endTime))
                        {
                            // An interval missing an attribute or not in "c" format is skipped;
                            // overlapping intervals just set the same hours again.
                            day.UpdateTimeInterval(startTime, endTime, true);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Maps to the Monday-first position used by SortedDaysOfTheWeek: Monday (1) gives 0,
        /// Saturday (6) gives 5 and Sunday (0) gives 6.
        /// </summary>
        private static int GetDayIndex(DayOfWeek day)
        {
            // dotnet enum for weekdays both Monday is the second day.
            // Use a index independent of the weekday representation.
            // Other presentations might not use index 0 for Sunday,
            // so explicitly map this.
            if (day == DayOfWeek.Sunday)
            {
                return 6; // XSD TransmissionScheduleType specifies 7 entries starting with Monday
            }
            return ((int)day) - 1; // (int)DayOfWeek.Monday is 1 but first in XSD
        }

        /// <summary>
        /// Returns false when the attribute is missing or its text is not in "c" format, and value
        /// is not used in that case.
        /// </summary>
        private static bool TryGetTimeSpan(XAttribute attribute, out TimeSpan value)
        {
            value = TimeSpan.Zero;
            if (attribute == null)
            {
                return false;
            }
            const string timeSpanFormat = "c";
            return TimeSpan.TryParseExact(attribute.Value, timeSpanFormat, CultureInfo.InvariantCulture, out value);
        }
    }
}
