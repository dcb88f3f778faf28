// Stand-in for the DevExpress scheduler's views and options (DevExpress.XtraScheduler) as part 058 sets
// them: day, work-week, week, month, timeline and Gantt views with their time scales, time slots, work
// time and display options, the hit information of a point, and the control's option groups, colour
// schemas and look. Written from that caller.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using DevExpress.Utils;

namespace DevExpress.XtraScheduler
{
    /// <summary>
    /// Holds the settings of the scheduler's views, options, colour schemas and look as plain
    /// stored properties. The repository builds one view per type, each tied to the control, and
    /// the views read the first visible day from that control and write the start day and selection
    /// back to it, invalidating it to redraw. WorkWeekView switches between five and seven days and
    /// tells the control only while it is the active view; hit testing is handed straight to the
    /// control.
    /// </summary>
    public enum SchedulerViewType
    {
        Day,
        Week,
        Month,
        WorkWeek,
        Timeline,
        Gantt
    }

    public enum FirstDayOfWeek
    {
        Sunday,
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday,
        System
    }

    /// <summary>
    /// DevExpress also defines Always here; this stub has only Auto and Never.
    /// </summary>
    public enum AppointmentTimeVisibility
    {
        Auto,
        Never
    }

    /// <summary>
    /// DevExpress also has a Text member, which this stub leaves out.
    /// </summary>
    public enum AppointmentTimeDisplayType
    {
        Auto,
        Clock
    }

    /// <summary>
    /// DevExpress also offers Time and Bounds; this stub has only Never, so no other status display
    /// can be set.
    /// </summary>
    public enum AppointmentStatusDisplayType
    {
        Never
    }

    public enum AppointmentSnapToCellsMode
    {
        Auto,
        Never
    }

    /// <summary>
    /// DevExpress also has Always, which this stub lacks.
    /// </summary>
    public enum NavigationButtonVisibility
    {
        Auto,
        Never
    }

    public enum ToolTipVisibility
    {
        Standard,
        Never
    }

    public enum ResourceNavigatorVisibility
    {
        Auto,
        Always
    }

    /// <summary>
    /// DevExpress also has a Recurring member between NonRecurring and All, so the numeric values
    /// of All and Custom here differ from the library's.
    /// </summary>
    public enum UsedAppointmentType
    {
        None,
        NonRecurring,
        All,
        Custom
    }

    public enum AppointmentConflictsMode
    {
        Allowed,
        Forbidden,
        Custom
    }

    /// <summary>
    /// DevExpress defines many more hit-test kinds; this stub reports only these four.
    /// </summary>
    public enum SchedulerHitTest
    {
        None,
        Cell,
        AppointmentContent,
        Ruler
    }

    public class TimeOfDayInterval
    {
        public static readonly TimeOfDayInterval Empty = new TimeOfDayInterval(TimeSpan.Zero, TimeSpan.Zero);

        public TimeOfDayInterval(TimeSpan start, TimeSpan end)
        {
            Start = start;
            End = end;
        }

        public TimeSpan Start { get; private set; }

        public TimeSpan End { get; private set; }
    }

    public class TimeSlot
    {
        public TimeSlot(TimeSpan value, string displayName, string menuCaption)
        {
            Value = value;
            DisplayName = displayName;
            MenuCaption = menuCaption;
        }

        public TimeSpan Value { get; private set; }

        public string DisplayName { get; private set; }

        public string MenuCaption { get; private set; }
    }

    public class TimeSlotCollection : Collection<TimeSlot>
    {
    }

    /// <summary>The column of times beside a day view.</summary>
    public class TimeRuler
    {
    }

    public class TimeRulerCollection : Collection<TimeRuler>
    {
    }

    public class AppointmentDisplayOptions
    {
        public AppointmentTimeDisplayType TimeDisplayType { get; set; }

        public AppointmentStatusDisplayType StatusDisplayType { get; set; }

        public AppointmentTimeVisibility StartTimeVisibility { get; set; }

        public AppointmentTimeVisibility EndTimeVisibility { get; set; }

        public AppointmentSnapToCellsMode SnapToCellsMode { get; set; }

        public bool ShowReminder { get; set; }
    }

    public class Resource
    {
        public static readonly Resource Empty = new Resource();
    }

    /// <summary>A span of time in a view, such as a cell.</summary>
    public class SelectableIntervalViewInfo
    {
        internal SelectableIntervalViewInfo(TimeInterval interval)
        {
            Interval = interval;
            Resource = Resource.Empty;
        }

        public TimeInterval Interval { get; private set; }

        public Resource Resource { get; private set; }
    }

    public class SchedulerHitInfo
    {
        internal SchedulerHitInfo(SchedulerHitTest hitTest, TimeInterval interval, Appointment appointment)
        {
            HitTest = hitTest;
            ViewInfo = new SelectableIntervalViewInfo(interval);
            Appointment = appointment;
        }

        public SchedulerHitTest HitTest { get; private set; }

        public SelectableIntervalViewInfo ViewInfo { get; private set; }

        /// <summary>The appointment under the point, or null.</summary>
        internal Appointment Appointment { get; private set; }
    }

    /// <summary>The layout of a view on its control.</summary>
    public class SchedulerViewInfo
    {
        private readonly SchedulerViewBase _view;

        internal SchedulerViewInfo(SchedulerViewBase view)
        {
            _view = view;
        }

        public SchedulerHitInfo CalcHitInfo(Point point, bool layoutOnly)
        {
            return _view.Control.HitTest(point);
        }
    }

    public class SchedulerViewBase
    {
        internal SchedulerViewBase(SchedulerControl control, SchedulerViewType type, int days)
        {
            Control = control;
            Type = type;
            Days = days;
            Enabled = true;
            AppointmentDisplayOptions = new AppointmentDisplayOptions();
            ViewInfo = new SchedulerViewInfo(this);
        }

        internal readonly SchedulerControl Control;

        internal int Days;

        public SchedulerViewType Type { get; private set; }

        public bool Enabled { get; set; }

        public NavigationButtonVisibility NavigationButtonVisibility { get; set; }

        public AppointmentDisplayOptions AppointmentDisplayOptions { get; private set; }

        public SchedulerViewInfo ViewInfo { get; private set; }

        /// <summary>The days shown (as one interval).</summary>
        public TimeIntervalCollection GetVisibleIntervals()
        {
            TimeIntervalCollection intervals = new TimeIntervalCollection();
            DateTime start = Control.VisibleStart;
            intervals.Add(new TimeInterval(start, start.AddDays(VisibleDays)));
            return intervals;
        }

        /// <summary>Shows the days of the intervals.</summary>
        public void SetVisibleIntervals(TimeIntervalCollection intervals)
        {
            if (intervals.Count > 0)
                Control.Start = intervals.Start.Date;
        }

        public void SetSelection(TimeInterval interval, Resource resource)
        {
            Control.SelectedAppointments.Clear();
            Control.SelectedInterval = interval;
            Control.Invalidate();
        }

        /// <summary>Lays the view out again after its settings changed.</summary>
        public void LayoutChanged()
        {
            Control.Invalidate();
        }

        internal virtual int VisibleDays
        {
            get { return Days; }
        }

        /// <summary>The length of a row of the view.</summary>
        internal virtual TimeSpan RowSpan
        {
            get { return TimeSpan.FromDays(1); }
        }
    }

    public class DayView : SchedulerViewBase
    {
        internal DayView(SchedulerControl control, SchedulerViewType type, int days)
            : base(control, type, days)
        {
            TimeScale = TimeSpan.FromMinutes(30);
            // The time slots start empty here, while a DevExpress day view comes with a set of
            // default slots to choose a time scale from.
            TimeSlots = new TimeSlotCollection();
            // Time rulers start empty here, unlike a DevExpress day view, which shows one default
            // ruler; TimeRuler in this stub also carries no settings.
            TimeRulers = new TimeRulerCollection();
            WorkTime = new TimeOfDayInterval(TimeSpan.FromHours(8), TimeSpan.FromHours(17));
            ShowAllDayArea = true;
        }

        /// <summary>The time each row of the day stands for.</summary>
        public TimeSpan TimeScale { get; set; }

        public TimeSlotCollection TimeSlots { get; private set; }

        public TimeRulerCollection TimeRulers { get; private set; }

        public TimeOfDayInterval WorkTime { get; set; }

        public bool ShowAllDayArea { get; set; }

        internal override TimeSpan RowSpan
        {
            get { return TimeScale > TimeSpan.Zero ? TimeScale : TimeSpan.FromMinutes(30); }
        }
    }

    public class WorkWeekView : DayView
    {
        internal WorkWeekView(SchedulerControl control)
            : base(control, SchedulerViewType.WorkWeek, 5)
        {
        }

        private bool _showFullWeek;

        /// <summary>Shows all seven days instead of the five work days; the change of the days shown is reported.</summary>
        public bool ShowFullWeek
        {
            get { return _showFullWeek; }
            set
            {
                if (_showFullWeek == value)
                    return;
                _showFullWeek = value;
                if (Control.ActiveView == this)
                    Control.OnVisibleIntervalChanged();
            }
        }

        internal override int VisibleDays
        {
            get { return ShowFullWeek ? 7 : 5; }
        }
    }

    public class SchedulerViewRepository
    {
        internal SchedulerViewRepository(SchedulerControl control)
        {
            DayView = new DayView(control, SchedulerViewType.Day, 1);
            WorkWeekView = new WorkWeekView(control);
            WeekView = new SchedulerViewBase(control, SchedulerViewType.Week, 7);
            MonthView = new SchedulerViewBase(control, SchedulerViewType.Month, 35);
            TimelineView = new SchedulerViewBase(control, SchedulerViewType.Timeline, 7);
            GanttView = new SchedulerViewBase(control, SchedulerViewType.Gantt, 7);
        }

        public DayView DayView { get; private set; }

        public WorkWeekView WorkWeekView { get; private set; }

        public SchedulerViewBase WeekView { get; private set; }

        public SchedulerViewBase MonthView { get; private set; }

        public SchedulerViewBase TimelineView { get; private set; }

        public SchedulerViewBase GanttView { get; private set; }

        internal SchedulerViewBase this[SchedulerViewType type]
        {
            get
            {
                switch (type)
                {
                    case SchedulerViewType.Day: return DayView;
                    case SchedulerViewType.WorkWeek: return WorkWeekView;
                    case SchedulerViewType.Week: return WeekView;
                    case SchedulerViewType.Month: return MonthView;
                    case SchedulerViewType.Timeline: return TimelineView;
                    default: return GanttView;
                }
            }
        }
    }

    public class SchedulerOptionsView
    {
        public FirstDayOfWeek FirstDayOfWeek { get; set; }

        public ToolTipVisibility ToolTipVisibility { get; set; }
    }

    public class SchedulerOptionsBehavior
    {
        public bool ShowRemindersForm { get; set; }
    }

    public class SchedulerOptionsCustomization
    {
        public SchedulerOptionsCustomization()
        {
            AllowAppointmentDrag = UsedAppointmentType.All;
            AllowAppointmentCopy = UsedAppointmentType.All;
            AllowInplaceEditor = UsedAppointmentType.All;
            AllowAppointmentDragBetweenResources = UsedAppointmentType.All;
        }

        public UsedAppointmentType AllowAppointmentDrag { get; set; }

        public UsedAppointmentType AllowAppointmentDragBetweenResources { get; set; }

        public UsedAppointmentType AllowAppointmentCopy { get; set; }

        public UsedAppointmentType AllowInplaceEditor { get; set; }

        public AppointmentConflictsMode AllowAppointmentConflicts { get; set; }
    }

    public class SchedulerAppearance
    {
        public SchedulerAppearance()
        {
            Selection = new AppearanceObject { BackColor = SystemColors.Highlight };
        }

        public AppearanceObject Selection { get; private set; }
    }

    public class SchedulerColorSchema
    {
        public Color Cell { get; set; }

        public Color CellBorder { get; set; }

        public Color CellBorderDark { get; set; }

        public Color CellLight { get; set; }

        public Color CellLightBorder { get; set; }

        public Color CellLightBorderDark { get; set; }
    }

    public class SchedulerColorSchemaCollection : Collection<SchedulerColorSchema>
    {
    }

    public class ResourceNavigator
    {
        public ResourceNavigatorVisibility Visibility { get; set; }
    }
}
