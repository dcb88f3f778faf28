using System;
using System.ComponentModel;
using System.Security.Permissions;
using Daltemex.Common;

namespace Daltemex.Script.RunRequests
{
    /// <summary>
    /// Class for timed script run request settings.
    /// </summary>
    public class ScriptTimedSettings : INotifyPropertyChanged, IEditableObject
    {
        /// <summary>
        /// Milliseconds; 60000 is one minute, which IntervalSeconds reports as 60.
        /// </summary>
        private int _Interval = 60000;
        private bool _AllDay = true;
        /// <summary>
        /// AllDay starts true, so these window defaults (00:00:00 to 23:59:59) are not consulted
        /// until AllDay is cleared.
        /// </summary>
        private TimeSpan _StartTime = new TimeSpan(0, 0, 0);
        private TimeSpan _EndTime = new TimeSpan(23, 59, 59);

        /// <summary>
        /// Readonly so the handler attached in the constructor stays on the one instance exposed by
        /// DaysOfWeek; replacing the instance would drop the forwarding.
        /// </summary>
        private readonly DaysOfWeek _DaysOfWeek = new DaysOfWeek();

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptTimedSettings"/> class.
        /// </summary>
        public ScriptTimedSettings()
        {
            DaysOfWeek.PropertyChanged += DaysOfWeek_PropertyChanged;
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        private void OnPropertyChanged(string propertyName)
        {
            // The event starts with an empty handler, so it is never null here and needs no check
            // before the call.
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        
        /// <summary>
        /// Occurs when the interval value has changed.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler IntervalChanged = delegate { };

        /// <summary>
        /// Raises the <see cref="E:IntervalChanged" /> event.
        /// </summary>
        protected void OnIntervalChanged()
        {
            IntervalChanged(this, new EventArgs());
        }

        /// <summary>
        /// Occurs when the interval seconds value has changed.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler IntervalSecondsChanged = delegate { };

        /// <summary>
        /// Raises the <see cref="E:IntervalSecondsChanged" /> event.
        /// </summary>
        protected void OnIntervalSecondsChanged()
        {
            IntervalSecondsChanged(this, new EventArgs());
        }
        
        /// <summary>
        /// Occurs when the allday value has changed.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler AllDayChanged = delegate { };

        /// <summary>
        /// Raises the <see cref="E:AllDayChanged" /> event.
        /// </summary>
        protected void OnAllDayChanged()
        {
            AllDayChanged(this, new EventArgs());
        }

        /// <summary>
        /// Occurs when the startup value has changed.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler StartupChanged = delegate { };

        /// <summary>
        /// Raises the <see cref="E:StartupChanged" /> event.
        /// </summary>
        protected void OnStartupChanged()
        {
            StartupChanged(this, new EventArgs());
        }
        
        /// <summary>
        /// Occurs when the starttime value has changed.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler StartTimeChanged = delegate { };

        /// <summary>
        /// Raises the <see cref="E:StartTimeChanged" /> event.
        /// </summary>
        protected void OnStartTimeChanged()
        {
            StartTimeChanged(this, new EventArgs());
        }

        /// <summary>
        /// Occurs when the endtime value has changed.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler EndTimeChanged = delegate { };

        /// <summary>
        /// Raises the <see cref="E:EndTimeChanged" /> event.
        /// </summary>
        protected void OnEndTimeChanged()
        {
            EndTimeChanged(this, new EventArgs());
        }
        
        /// <summary>
        /// Occurs when the daysofweek value has changed.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler DaysOfWeekChanged = delegate { };

        /// <summary>
        /// Raises the <see cref="E:DaysOfWeekChanged" /> event.
        /// </summary>
        protected void OnDaysOfWeekChanged()
        {
            DaysOfWeekChanged(this, new EventArgs());
        }

        /// <summary>
        /// Gets or sets the interval, in milliseconds.
        /// </summary>
        /// <value>The interval.</value>
        /// <remarks>Script will return true for <see cref="IsReadyForRun()"/> after the amount of milliseconds indicated in Interval has passed since the last run.</remarks>
        [EditableProperty]
        public int Interval
        {
            get { return _Interval; }
            set
            {
                // There is no equality check, so every assignment raises all four notifications,
                // even when the value is unchanged.
                _Interval = value;
                // IntervalSeconds is derived from Interval, so both names are raised here and the
                // IntervalSeconds setter needs no notification of its own.
                OnPropertyChanged("Interval");
                OnPropertyChanged("IntervalSeconds");
                OnIntervalChanged();
                OnIntervalSecondsChanged();
            }
        }
        /// <summary>
        /// Gets or sets the interval, in seconds.
        /// </summary>
        /// <value>The interval.</value>
        /// <remarks>Script will return true for <see cref="IsReadyForRun()"/> after the amount of seconds indicated in Interval has passed since the last run.</remarks>
        public double IntervalSeconds
        {
            // Divides as double, so 1500 gives 1.5 rather than 1.
            get { return Convert.ToDouble(Interval) / 1000; }
            // Convert.ToInt32 rounds to the nearest millisecond (1.2344 gives 1234), with
            // midpoints going to the even value; values beyond about 2147483.647 seconds throw
            // OverflowException.
            set { Interval = Convert.ToInt32(value * 1000); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [all day].
        /// </summary>
        /// <value><c>true</c> if [all day]; otherwise, <c>false</c>.</value>
        [EditableProperty]
        public bool AllDay
        {
            get { return _AllDay; }
            set
            {
                _AllDay = value;
                OnPropertyChanged("AllDay");
                OnAllDayChanged();
            }
        }
        /// <summary>
        /// Gets or sets the start time of day that is valid for running the script.
        /// </summary>
        /// <value>The start time.</value>
        /// <remarks>Intial value: 12:00 AM.</remarks>
        [EditableProperty]
        public TimeSpan StartTime
        {
            get { return _StartTime; }
            set
            {
                _StartTime = value;
                OnPropertyChanged("StartTime");
                OnStartTimeChanged();
            }
        }

        /// <summary>
        /// Gets or sets the end time of day that is valid for running the script.
        /// </summary>
        /// <value>The end time.</value>
        /// <remarks>Intial value: 11:59:59 PM.</remarks>
        [EditableProperty]
        public TimeSpan EndTime
        {
            get { return _EndTime; }
            set
            {
                _EndTime = value;
                OnPropertyChanged("EndTime");
                OnEndTimeChanged();
            }
        }

        /// <summary>
        /// Gets the day(s) of the week this script can be run.
        /// </summary>
        /// <value>The days of week.</value>
        [EditableProperty]
        public DaysOfWeek DaysOfWeek
        {
            get { return _DaysOfWeek; }
        }
        
        #region IEditableObject Members

        /// <summary>
        /// Starts an edit session for an object.
        /// </summary>
        /// <remarks>Indicates that an object should store the current state of its properties in case an edit needs to be canceled. Typically, this occurs when a user is editing the properties of an object through a grid control and presses F2 or double clicks an object to see it in a text box.</remarks>
        public void BeginEdit()
        {
            System.ComponentModel.EditableObjectManager.BeginEdit(this);
        }

        /// <summary>
        /// Cancels an edit session for an object.
        /// </summary>
        /// <remarks>Indicates that an edit has been canceled and the original state of the object should be restored. Typically, this occurs when a user is editing through a grid and presses the ESC key.</remarks>
        public void CancelEdit()
        {
            System.ComponentModel.EditableObjectManager.CancelEdit(this);
        }

        /// <summary>
        /// Ends an edit session for an object.
        /// </summary>
        /// <remarks>Indicates that the changes made during the edit session should be kept. Typically this occurs when a user is editing an object in a data-bound grid and presses an arrow key instead of pressing ESC.</remarks>
        public void EndEdit()
        {
            System.ComponentModel.EditableObjectManager.EndEdit(this);
        }

        #endregion

        private void DaysOfWeek_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The "DaysOfWeek." prefix lets listeners tell a single day flag change apart from a
            // change to this object's own properties.
            OnPropertyChanged("DaysOfWeek." + e.PropertyName);
        }

        /// <summary>
        /// Determines whether the script is acceptable for running on the specified day.
        /// </summary>
        /// <param name="dayOfWeek">The day of week.</param>
        /// <returns><c>true</c> if script is acceptable for running on the specified day; otherwise, <c>false</c>.</returns>
        public bool IsRunnableOnDayOfWeek(DayOfWeek dayOfWeek)
        {
            switch (dayOfWeek)
            {
                case DayOfWeek.Sunday:
                    return DaysOfWeek.Sunday;
                case DayOfWeek.Monday:
                    return DaysOfWeek.Monday;
                case DayOfWeek.Tuesday:
                    return DaysOfWeek.Tuesday;
                case DayOfWeek.Wednesday:
                    return DaysOfWeek.Wednesday;
                case DayOfWeek.Thursday:
                    return DaysOfWeek.Thursday;
                case DayOfWeek.Friday:
                    return DaysOfWeek.Friday;
                case DayOfWeek.Saturday:
                    return DaysOfWeek.Saturday;
            }

            // Reached only for values outside the seven named DayOfWeek members.
            return false;
        }

        /// <summary>
        /// Determines whether the script is acceptable for running on any day.
        /// </summary>
        /// <returns><c>true</c> if the script is acceptable for running on any day; otherwise, <c>false</c>.</returns>
        public bool IsRunnableAnyDayOfWeek()
        {
            // False when no day is ticked; IsReadyForRun then never returns true and
            // GetNextRunTime returns null.
            return (DaysOfWeek.Sunday || DaysOfWeek.Monday || DaysOfWeek.Tuesday || DaysOfWeek.Wednesday || DaysOfWeek.Thursday || DaysOfWeek.Friday || DaysOfWeek.Saturday);
        }
        
        /// <summary>
        /// Determines whether the specified date and time falls within the allowable start and end times.
        /// </summary>
        /// <param name="dateTime">The date time.</param>
        /// <returns><c>true</c> if date and time falls within the allowable start and end times; otherwise, <c>false</c>.</returns>
        public bool IsRunnableAtTime(DateTime dateTime)
        {
            // With AllDay set, StartTime and EndTime are never range-checked, so out-of-range
            // values cannot throw on this path.
            if (AllDay)
            {
                return true;
            }

            // The window is compared with the local time of day. ToLocalTime treats a Utc or
            // Unspecified value as UTC and leaves a Local value as is. A StartTime or EndTime
            // below 00:00 or above 24:00 makes this throw ArgumentOutOfRangeException.
            return TimeRangeHelper.FallsBetween(StartTime, EndTime, dateTime.ToLocalTime().TimeOfDay);
        }

        /// <summary>
        /// Determines whether this script is ready for run.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if ready for run; otherwise, <c>false</c>.
        /// </returns>
        public bool IsReadyForRun()
        {
            return IsReadyForRun(null);
        }

        /// <summary>
        /// Determines whether this script is ready for run.
        /// </summary>
        /// <param name="lastRunDateTime">The last run date time.</param>
        /// <returns><c>true</c> if ready for run; otherwise, <c>false</c>.</returns>
        public bool IsReadyForRun(DateTime? lastRunDateTime)
        {
            var nowUtc = DateTime.UtcNow;

            // The weekday is taken from the local date, as IsRunnableAtTime checks the window
            // against the local time of day.
            if (!IsRunnableOnDayOfWeek(nowUtc.ToLocalTime().DayOfWeek))
            {
                return false;
            }

            if (!AllDay)
            {
                if (!IsRunnableAtTime(nowUtc))
                {
                    return false;
                }
            }

            // With no last run, only the day and the window decide, so the first run is due at
            // once.
            if (lastRunDateTime.HasValue)
            {
                // The last run is converted to UTC first, so a Local or Unspecified value is read
                // as local time. Example: with Interval 60000 and a last run 30 s ago, diff is
                // 30000 ms and the script is not ready. A last run in the future gives a negative
                // diff, which is never ready while Interval is zero or more.
                var diff = nowUtc - lastRunDateTime.Value.ToUniversalTime();
                if (diff.TotalMilliseconds < Interval)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets the next date and time this script is due to run.
        /// </summary>
        /// <returns><c>null</c> if next run time cannot be found within next 7 days, otherwise the next runtime.</returns>
        public DateTime? GetNextRunTime()
        {
            return GetNextRunTime(null);
        }

        /// <summary>
        /// Gets the next date and time this script is due to run.
        /// </summary>
        /// <param name="lastRunDateTime">The last run date time.</param>
        /// <returns><c>null</c> if next run time cannot be found within next 7 days, otherwise the next runtime.</returns>
        public DateTime? GetNextRunTime(DateTime? lastRunDateTime)
        {
            DateTime? nextContender = null;
            
            if (!lastRunDateTime.HasValue)
            {
                // With no last run, the search starts from the current local time.
                nextContender = DateTime.Now;
            }
            else
            {
                // Interval is read as milliseconds, so a last run at 10:00:00 with Interval 90000
                // gives 10:01:30. Here lastRunDateTime keeps its own Kind, whereas IsReadyForRun
                // converts it to UTC.
                var interval = new TimeSpan(0, 0, 0, 0, Interval);
                nextContender = lastRunDateTime.Value + interval;
            }

            if (AllDay)
            {
                // The helper supplies a whole-day window of 00:00 to 23:59:59.999.
                return TimeRangeHelper.GetNextAvailableDateTimeNext7Days(nextContender.Value, DaysOfWeek.Sunday, DaysOfWeek.Monday, DaysOfWeek.Tuesday, DaysOfWeek.Wednesday, DaysOfWeek.Thursday, DaysOfWeek.Friday, DaysOfWeek.Saturday);
            }

            // StartTime and EndTime are compared with the candidate's own time of day, without the
            // local conversion that IsRunnableAtTime makes. The result is null when no run fits
            // within the week.
            return TimeRangeHelper.GetNextAvailableDateTimeNext7Days(nextContender.Value, StartTime, EndTime, DaysOfWeek.Sunday, DaysOfWeek.Monday, DaysOfWeek.Tuesday, DaysOfWeek.Wednesday, DaysOfWeek.Thursday, DaysOfWeek.Friday, DaysOfWeek.Saturday);
        }
    }
}
