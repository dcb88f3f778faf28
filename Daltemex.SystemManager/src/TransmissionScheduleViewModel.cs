using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Daltemex.Configuration;

namespace Daltemex.SystemManager
{
    /// <summary>One hour of one weekday of a transmission schedule: whether transmission is allowed then.</summary>
    public class ScheduleHour : INotifyPropertyChanged
    {
        private bool _IsEnabled;

        public ScheduleHour(DayOfWeek day, int hour, bool isEnabled)
        {
            Day = day;
            Hour = hour;
            _IsEnabled = isEnabled;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DayOfWeek Day { get; private set; }

        /// <summary>The hour of the day, 0 to 23.</summary>
        public int Hour { get; private set; }

        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set
            {
                if (_IsEnabled != value)
                {
                    _IsEnabled = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsEnabled"));
                }
            }
        }
    }

    /// <summary>
    /// The hours grid of the schedule editor: 168 hours, the weekdays from Monday on, 24 hours each (day d, counted from 1,
    /// holds the entries (d - 1) * 24 to d * 24 - 1), and the commands the module wires to its buttons.
    /// </summary>
    public class HourlyScheduleViewModel : INotifyPropertyChanged
    {
        private IList<ScheduleHour> _DataSourceItems;
        private ICommand _SelectAFullDayCommand;
        private ICommand _SelectOneHourForAllWeekDaysCommand;
        private ICommand _EnableCommand;
        private ICommand _DisableCommand;

        public HourlyScheduleViewModel(IList<ScheduleHour> hours)
        {
            _DataSourceItems = hours;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IList<ScheduleHour> DataSourceItems
        {
            get { return _DataSourceItems; }
            set { Set(ref _DataSourceItems, value, "DataSourceItems"); }
        }

        /// <summary>Selects a weekday's hours (the parameter: the day, 1 to 7, or 100 for the whole week).</summary>
        public ICommand SelectAFullDayCommand
        {
            get { return _SelectAFullDayCommand; }
            set { Set(ref _SelectAFullDayCommand, value, "SelectAFullDayCommand"); }
        }

        /// <summary>Selects an hour (the parameter, 0 to 23) of every weekday.</summary>
        public ICommand SelectOneHourForAllWeekDaysCommand
        {
            get { return _SelectOneHourForAllWeekDaysCommand; }
            set { Set(ref _SelectOneHourForAllWeekDaysCommand, value, "SelectOneHourForAllWeekDaysCommand"); }
        }

        /// <summary>Allows transmission in the selected hours.</summary>
        public ICommand EnableCommand
        {
            get { return _EnableCommand; }
            set { Set(ref _EnableCommand, value, "EnableCommand"); }
        }

        /// <summary>Stops transmission in the selected hours.</summary>
        public ICommand DisableCommand
        {
            get { return _DisableCommand; }
            set { Set(ref _DisableCommand, value, "DisableCommand"); }
        }

        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (!Equals(field, value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// The transmission schedule editor's model: the hours being edited (SubModel), where the schedule is kept
    /// (StoragePath: a data item's locator or a file; none for a new schedule) and the save commands the module wires.
    /// </summary>
    public class TransmissionScheduleViewModel : INotifyPropertyChanged
    {
        private string _StoragePath;
        private ICommand _SaveCommand;
        private ICommand _SaveAsCommand;
        private ICommand _CancelCommand;

        public TransmissionScheduleViewModel(HourlyScheduleViewModel subModel, bool isEditable)
        {
            SubModel = subModel;
            IsEditable = isEditable;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public HourlyScheduleViewModel SubModel { get; private set; }

        /// <summary>Whether the hours may be changed.</summary>
        public bool IsEditable { get; private set; }

        public string StoragePath
        {
            get { return _StoragePath; }
            set { Set(ref _StoragePath, value, "StoragePath"); }
        }

        public ICommand SaveCommand
        {
            get { return _SaveCommand; }
            set { Set(ref _SaveCommand, value, "SaveCommand"); }
        }

        public ICommand SaveAsCommand
        {
            get { return _SaveAsCommand; }
            set { Set(ref _SaveAsCommand, value, "SaveAsCommand"); }
        }

        public ICommand CancelCommand
        {
            get { return _CancelCommand; }
            set { Set(ref _CancelCommand, value, "CancelCommand"); }
        }

        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (!Equals(field, value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>Makes the editor's model of a transmission schedule and writes the edited hours back into the schedule.</summary>
    public static class TransmissionScheduleViewModelFactory
    {
        private const int HoursInDay = 24;

        /// <summary>The editor's model of the schedule's hours, the weekdays from Monday on.</summary>
        public static TransmissionScheduleViewModel Create(TransmissionSchedule schedule, bool isEditable)
        {
            if (schedule == null)
            {
                throw new ArgumentNullException("schedule");
            }
            var hours = new List<ScheduleHour>(7 * HoursInDay);
            foreach (var day in TransmissionScheduleFactory.SortedDaysOfTheWeek)
            {
                var states = schedule.GetWeekdayIntervals(day).GetHourStateVector();
                for (int hour = 0; hour < HoursInDay; hour++)
                {
                    hours.Add(new ScheduleHour(day, hour, states[hour]));
                }
            }
            return new TransmissionScheduleViewModel(new HourlyScheduleViewModel(hours), isEditable);
        }

        /// <summary>Sets each hour of the schedule as the model's hours have it.</summary>
        public static void UpdateModelFromViewModel(TransmissionScheduleViewModel viewModel, TransmissionSchedule schedule)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel");
            }
            if (schedule == null)
            {
                throw new ArgumentNullException("schedule");
            }
            var days = new List<WeekdayHourlyEnabledIntervals>();
            foreach (var group in viewModel.SubModel.DataSourceItems.GroupBy(h => h.Day))
            {
                var day = new WeekdayHourlyEnabledIntervals(group.Key);
                foreach (var hour in group)
                {
                    day.UpdateTimeInterval((byte)hour.Hour, 1, hour.IsEnabled);
                }
                days.Add(day);
            }
            schedule.Update(days.ToArray());
        }
    }
}
