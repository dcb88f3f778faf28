// Stand-in for the DevExpress scheduler's appointment form pieces (DevExpress.XtraScheduler.UI) as part
// 058's own appointment form uses them: the controller that edits a copy of an appointment and applies
// it (times, label, status, recurrence, custom fields), the status editor, the daily, weekly, monthly and
// yearly recurrence editors with their checks, and their validation arguments. Written from that caller.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace DevExpress.XtraScheduler.UI
{
    /// <summary>
    /// Copies an appointment when constructed and sends every edit of times, description, label,
    /// status and recurrence to that copy, so the source stays unchanged until ApplyChanges writes
    /// the copy back and adds the source to storage when it is new and the control allows its
    /// conflicts. The recurrence editors read and write the RecurrenceInfo they are given, straight
    /// from their own control events. ValidateValues reports a failure through a shared
    /// ValidationArgs, the subclasses add their check only while it is still valid, and
    /// CheckForWarnings reuses the same Fail call.
    /// </summary>
    public class AppointmentFormController
    {
        private readonly SchedulerControl _control;

        public AppointmentFormController(SchedulerControl control, Appointment apt)
        {
            _control = control;
            SourceAppointment = apt;
            EditedAppointmentCopy = Copy(apt, apt.Type);
        }

        protected internal Appointment SourceAppointment { get; private set; }

        public Appointment EditedAppointmentCopy { get; private set; }

        public DateTime Start
        {
            get { return EditedAppointmentCopy.Start; }
            set { EditedAppointmentCopy.Start = value; }
        }

        public DateTime End
        {
            get { return EditedAppointmentCopy.End; }
            set { EditedAppointmentCopy.End = value; }
        }

        public DateTime StartDate
        {
            get { return Start.Date; }
        }

        public DateTime EndDate
        {
            get { return End.Date; }
        }

        public TimeSpan StartTime
        {
            get { return Start.TimeOfDay; }
        }

        public TimeSpan EndTime
        {
            get { return End.TimeOfDay; }
        }

        public string Description
        {
            get { return EditedAppointmentCopy.Description; }
            set { EditedAppointmentCopy.Description = value; }
        }

        public int StatusId
        {
            get { return EditedAppointmentCopy.StatusId; }
        }

        private AppointmentStorage Appointments
        {
            get { return _control.Storage.Appointments; }
        }

        public void SetLabel(AppointmentLabel label)
        {
            int index = Appointments.Labels.IndexOf(label);
            if (index >= 0)
                EditedAppointmentCopy.LabelId = index;
        }

        public void SetStatus(AppointmentStatus status)
        {
            int index = Appointments.Statuses.IndexOf(status);
            if (index < 0)
            {
                index = Appointments.Statuses.Count;
                Appointments.Statuses.Add(status);
            }
            EditedAppointmentCopy.StatusId = index;
        }

        /// <summary>The status of the edited copy, or <paramref name="current"/> when it names none.</summary>
        public AppointmentStatus UpdateAppointmentStatus(AppointmentStatus current)
        {
            int id = EditedAppointmentCopy.StatusId;
            return id >= 0 && id < Appointments.Statuses.Count ? Appointments.Statuses[id] : current;
        }

        public virtual bool IsAppointmentChanged()
        {
            Appointment a = SourceAppointment, b = EditedAppointmentCopy;
            return a.Type != b.Type || a.Start != b.Start || a.End != b.End || a.AllDay != b.AllDay || a.Subject != b.Subject
                || a.Location != b.Location || a.Description != b.Description || a.LabelId != b.LabelId || a.StatusId != b.StatusId;
        }

        /// <summary>A pattern to edit the recurrence on: the edited copy's own when it has one, otherwise a new
        /// weekly-from-its-start one.</summary>
        public Appointment PrepareToRecurrenceEdit()
        {
            Appointment pattern = Copy(EditedAppointmentCopy, AppointmentType.Pattern);
            if (EditedAppointmentCopy.Type != AppointmentType.Pattern)
            {
                pattern.RecurrenceInfo.Start = EditedAppointmentCopy.Start;
                pattern.RecurrenceInfo.Reset(RecurrenceType.Weekly);
            }
            return pattern;
        }

        /// <summary>Makes the edited copy a series with the times and rule of <paramref name="pattern"/>.</summary>
        public void ApplyRecurrence(Appointment pattern)
        {
            EditedAppointmentCopy.Type = AppointmentType.Pattern;
            EditedAppointmentCopy.RecurrencePattern = null;
            EditedAppointmentCopy.RecurrenceInfo = pattern.RecurrenceInfo.Clone();
            EditedAppointmentCopy.RecurrenceInfo.Start = pattern.Start;
            EditedAppointmentCopy.Start = pattern.Start;
            EditedAppointmentCopy.End = pattern.End;
        }

        public void RemoveRecurrence()
        {
            EditedAppointmentCopy.Type = AppointmentType.Normal;
            EditedAppointmentCopy.RecurrenceInfo = null;
        }

        /// <summary>Writes the edited copy back to the appointment and stores a new one.</summary>
        public void ApplyChanges()
        {
            Appointment source = SourceAppointment;
            bool isNew = Appointments.IsNewAppointment(source);
            if (source.Type != EditedAppointmentCopy.Type && (source.Type == AppointmentType.Normal || source.Type == AppointmentType.Pattern))
            {
                source.Type = EditedAppointmentCopy.Type;
                source.RecurrenceInfo = EditedAppointmentCopy.RecurrenceInfo;
            }
            else if (source.Type == AppointmentType.Pattern && EditedAppointmentCopy.RecurrenceInfo != null)
                source.RecurrenceInfo = EditedAppointmentCopy.RecurrenceInfo.Clone();
            source.Start = EditedAppointmentCopy.Start;
            source.End = EditedAppointmentCopy.End;
            source.AllDay = EditedAppointmentCopy.AllDay;
            source.Subject = EditedAppointmentCopy.Subject;
            source.Location = EditedAppointmentCopy.Location;
            source.Description = EditedAppointmentCopy.Description;
            source.LabelId = EditedAppointmentCopy.LabelId;
            source.StatusId = EditedAppointmentCopy.StatusId;
            ApplyCustomFieldsValues();
            if (isNew && _control.AllowsConflictsOf(source))
                Appointments.Items.Add(source);
        }

        /// <summary>Copies the custom fields of the edited copy to the appointment.</summary>
        protected virtual void ApplyCustomFieldsValues()
        {
            SourceAppointment.CustomFields.CopyFrom(EditedAppointmentCopy.CustomFields);
            SourceAppointment.NotifyChanged();
        }

        private static Appointment Copy(Appointment source, AppointmentType type)
        {
            Appointment copy = new Appointment(type) { CopySource = source.CopySource ?? source };
            copy.CopyFieldsFrom(source);
            if (source.RecurrenceInfo != null)
                copy.RecurrenceInfo = source.RecurrenceInfo.Clone();
            return copy;
        }
    }

    /// <summary>Chooses one of the storage's statuses.</summary>
    public class AppointmentStatusEdit : ImageComboBoxEdit
    {
        private SchedulerStorage _storage;

        public SchedulerStorage Storage
        {
            get { return _storage; }
            set
            {
                _storage = value;
                Items.Clear();
                if (_storage != null)
                    foreach (AppointmentStatus status in _storage.Appointments.Statuses)
                        Items.Add(status.DisplayName);
            }
        }

        public AppointmentStatus Status
        {
            get { return _storage != null && SelectedIndex >= 0 && SelectedIndex < _storage.Appointments.Statuses.Count ? _storage.Appointments.Statuses[SelectedIndex] : null; }
            set { SelectedIndex = _storage != null && value != null ? _storage.Appointments.Statuses.IndexOf(value) : -1; }
        }
    }

    /// <summary>Whether the values of a recurrence editor are valid, and what is wrong with which control.</summary>
    public class ValidationArgs
    {
        public ValidationArgs()
        {
            Valid = true;
        }

        public bool Valid { get; set; }

        public string ErrorMessage { get; set; }

        public Control Control { get; set; }

        internal void Fail(string message, Control control)
        {
            Valid = false;
            ErrorMessage = message;
            Control = control;
        }
    }

    /// <summary>Edits the rule of a recurrence: every how many periods it repeats, and what the kind adds.</summary>
    public class RecurrenceControlBase : UserControl
    {
        private RecurrenceInfo _recurrenceInfo;
        protected readonly NumericUpDown Periodicity = new NumericUpDown { Minimum = 1, Maximum = 999, Width = 50 };

        public RecurrenceControlBase()
        {
            Appearance = new AppearanceObject();
            LookAndFeel = new UserLookAndFeel();
            Periodicity.ValueChanged += (s, e) => { if (_recurrenceInfo != null) _recurrenceInfo.Periodicity = (int)Periodicity.Value; };
            Controls.Add(Periodicity);
        }

        public AppearanceObject Appearance { get; private set; }

        public UserLookAndFeel LookAndFeel { get; private set; }

        public RecurrenceInfo RecurrenceInfo
        {
            get { return _recurrenceInfo; }
            set
            {
                _recurrenceInfo = value;
                UpdateControls();
            }
        }

        /// <summary>Shows the rule's values.</summary>
        public virtual void UpdateControls()
        {
            Enabled = _recurrenceInfo != null;
            if (_recurrenceInfo != null)
                Periodicity.Value = Math.Max(1, Math.Min(999, _recurrenceInfo.Periodicity));
        }

        public virtual void ValidateValues(ValidationArgs args)
        {
            if (_recurrenceInfo != null && _recurrenceInfo.Periodicity < 1)
                args.Fail("The period must be at least 1.", Periodicity);
        }

        /// <summary>Values that are valid but may not give what is meant.</summary>
        public virtual void CheckForWarnings(ValidationArgs args)
        {
        }
    }

    public class DailyRecurrenceControl : RecurrenceControlBase
    {
    }

    public class WeeklyRecurrenceControl : RecurrenceControlBase
    {
        private readonly List<CheckBox> _days = new List<CheckBox>();
        private FirstDayOfWeek _firstDayOfWeek = FirstDayOfWeek.System;

        public WeeklyRecurrenceControl()
        {
            for (int i = 0; i < 7; i++)
            {
                CheckBox day = new CheckBox { Left = 60 + i * 45, Width = 45, AutoSize = false };
                day.CheckedChanged += (s, e) => StoreDays();
                _days.Add(day);
                Controls.Add(day);
            }
            LabelDays();
        }

        /// <summary>The day the row of week days starts with.</summary>
        public FirstDayOfWeek FirstDayOfWeek
        {
            get { return _firstDayOfWeek; }
            set
            {
                _firstDayOfWeek = value;
                LabelDays();
                UpdateControls();
            }
        }

        private DayOfWeek DayAt(int i)
        {
            int first = _firstDayOfWeek == FirstDayOfWeek.System ? (int)System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek : (int)_firstDayOfWeek;
            return (DayOfWeek)((first + i) % 7);
        }

        private void LabelDays()
        {
            for (int i = 0; i < 7; i++)
                _days[i].Text = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedDayNames[(int)DayAt(i)];
        }

        public override void UpdateControls()
        {
            base.UpdateControls();
            if (RecurrenceInfo != null)
                for (int i = 0; i < 7; i++)
                    _days[i].Checked = (RecurrenceInfo.WeekDays & Native.DateTimeHelper.ToWeekDays(DayAt(i))) != 0;
        }

        private void StoreDays()
        {
            if (RecurrenceInfo == null)
                return;
            WeekDays days = 0;
            for (int i = 0; i < 7; i++)
                if (_days[i].Checked)
                    days |= Native.DateTimeHelper.ToWeekDays(DayAt(i));
            RecurrenceInfo.WeekDays = days;
        }

        public override void ValidateValues(ValidationArgs args)
        {
            base.ValidateValues(args);
            if (args.Valid && RecurrenceInfo != null && RecurrenceInfo.WeekDays == 0)
                args.Fail("Choose at least one day of the week.", _days[0]);
        }
    }

    /// <summary>Edits a day of the month: monthly every so many months, yearly in a month.</summary>
    public class MonthlyRecurrenceControl : RecurrenceControlBase
    {
        protected readonly NumericUpDown Day = new NumericUpDown { Minimum = 1, Maximum = 31, Left = 60, Width = 50 };

        public MonthlyRecurrenceControl()
        {
            Day.ValueChanged += (s, e) => { if (RecurrenceInfo != null) RecurrenceInfo.DayNumber = (int)Day.Value; };
            Controls.Add(Day);
        }

        public override void UpdateControls()
        {
            base.UpdateControls();
            if (RecurrenceInfo != null)
                Day.Value = Math.Max(1, Math.Min(31, RecurrenceInfo.DayNumber));
        }

        public override void ValidateValues(ValidationArgs args)
        {
            base.ValidateValues(args);
            if (args.Valid && RecurrenceInfo != null && (RecurrenceInfo.DayNumber < 1 || RecurrenceInfo.DayNumber > 31))
                args.Fail("The day must be from 1 to 31.", Day);
        }

        /// <summary>A day past the 28th is not in every month; those months use their last day.</summary>
        public override void CheckForWarnings(ValidationArgs args)
        {
            if (RecurrenceInfo != null && RecurrenceInfo.DayNumber > 28)
                args.Fail("Some months have fewer than " + RecurrenceInfo.DayNumber + " days; for these months the occurrence falls on the last day of the month.", Day);
        }
    }

    public class YearlyRecurrenceControl : MonthlyRecurrenceControl
    {
        private readonly ComboBox _month = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Left = 115, Width = 100 };

        public YearlyRecurrenceControl()
        {
            _month.Items.AddRange(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.MonthNames);
            _month.SelectedIndexChanged += (s, e) => { if (RecurrenceInfo != null && _month.SelectedIndex >= 0) RecurrenceInfo.Month = _month.SelectedIndex + 1; };
            Controls.Add(_month);
        }

        public override void UpdateControls()
        {
            base.UpdateControls();
            if (RecurrenceInfo != null)
                _month.SelectedIndex = Math.Max(1, Math.Min(12, RecurrenceInfo.Month)) - 1;
        }

        public override void CheckForWarnings(ValidationArgs args)
        {
            if (RecurrenceInfo != null && RecurrenceInfo.DayNumber > DateTime.DaysInMonth(2000, Math.Max(1, Math.Min(12, RecurrenceInfo.Month))) - (RecurrenceInfo.Month == 2 ? 1 : 0))
                base.CheckForWarnings(args);
        }
    }
}
