/*
 * Edits one scheduler appointment in a dialog: either a single occurrence (or a plain appointment)
 * or a whole series with its recurrence pattern and range. The constructor picks the appointment,
 * wraps it in a CustomAppointmentFormController, reads the screen DPI, prepares the shared
 * RecurrenceInfo when a series is edited, and calls UpdateForm to fill the editors. While the
 * dialog is open, the editors' change handlers copy dates and times into the controller;
 * suspendUpdateCount stops them from reacting to values the code sets itself. On OK,
 * ProcessScheduleChanges validates the input, rebuilds start, end and recurrence, checks for
 * conflicts and calls ApplyChanges. FormClosing restores a created occurrence when the dialog ends
 * without OK. An end of 23:59:59 stands for the end of a day, and a time of 00:00 in the end
 * editor is turned back into that value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraScheduler;
using Daltemex.Data;
using DevExpress.XtraScheduler.UI;
using Daltemex.Schedule.Properties;
using System.Runtime.InteropServices;
using System.Windows.Input;
using DevExpress.XtraScheduler.Native;
using Daltemex.Controls;
using Daltemex.Controls.Dialogs;

namespace Daltemex.Schedule
{
    public partial class frmSchedItem : XtraForm
    {
        /// <summary>
        /// Win32 GDI call used by the constructor to read the horizontal DPI of the desktop device
        /// context, through DeviceCap.Logpixelsx.
        /// </summary>
        [DllImport("gdi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int GetDeviceCaps(IntPtr hDC, int nIndex);

        /// <summary>
        /// Screen DPI divided by 96. It stays 1 at 96 DPI, and 120 DPI gives 1.25.
        /// FormAddAppointment_Load uses it to choose the size of the smaller single-occurrence
        /// dialog.
        /// </summary>
        private double _dpiFactor = 1;
        /// <summary>
        /// Nesting counter for SuspendUpdate and ResumeUpdate. While it is above zero, the date and
        /// time handlers and UpdateIntervalControls return at once, so values the code writes into
        /// editors are not fed back into the controller. Every SuspendUpdate needs a matching
        /// ResumeUpdate.
        /// </summary>
        private int suspendUpdateCount;
        /// <summary>
        /// Time of day 23:59:59, used as the end-of-day marker for all-day and untimed ends
        /// throughout the form.
        /// </summary>
        private readonly TimeSpan midNight = DateTime.Parse("23:59:59").TimeOfDay;
        /// <summary>
        /// Set in the constructor when the start is 00:00:00 and the end is 23:59:59, and
        /// afterwards from the all-day checkbox. It disables the time editors and selects the
        /// end-of-day rules.
        /// </summary>
        private bool _allDay;
        /// <summary>
        /// The appointment being edited: the caller's appointment, or a new ChangedOccurrence
        /// exception created from its pattern.
        /// </summary>
        private Appointment _appointment;
        /// <summary>
        /// Working copy returned by PrepareToRecurrenceEdit. It is set only when a series is
        /// edited, and on OK it receives the final start and end and is passed to ApplyRecurrence.
        /// </summary>
        private Appointment _appointmentRecurrenceCopy;
        /// <summary>
        /// Holds the edited copy of the appointment. All start, end, label and status edits go
        /// through it, and nothing reaches the storage until ApplyChanges.
        /// </summary>
        private CustomAppointmentFormController _aptController;
        /// <summary>
        /// True when the caller passes isRecurrence false, which covers single occurrences and
        /// plain appointments. In that case the recurrence UI is hidden, _reccurenceInfo stays null
        /// and the occurrence-specific branches of ProcessScheduleChanges run.
        /// </summary>
        private bool _changedOccurrence;
        /// <summary>
        /// Records whether the appointment was already an exception before editing began.
        /// FormClosing does not restore such an occurrence.
        /// </summary>
        private bool _changedOccurrenceFromStartOfEdit;
        private string _currentPath;
        /// <summary>
        /// The one recurrence control currently shown, chosen by SetType. ProcessScheduleChanges
        /// validates through it.
        /// </summary>
        private RecurrenceControlBase _currentRecurrenceControl;
        private FirstDayOfWeek _firstDayOfWeek;
        /// <summary>
        /// Data-server access. When it is null, ProcessFileSelection only shows a message and
        /// SetupProperType does nothing.
        /// </summary>
        private LocalBackboneServer _localServer;
        private MainForm _moduleMainForm;
        /// <summary>
        /// One RecurrenceInfo object shared by all four recurrence controls and the range editors,
        /// and edited in place by them and by this form.
        /// </summary>
        private RecurrenceInfo _reccurenceInfo;
        private SchedulerControl _schedulerControl;

        /// <summary>
        /// Order matters here: the controller must exist before InitializeComponent because
        /// designer-wired handlers use it. Suspension must also be active during
        /// InitializeComponent, so that values set from resources do not reach the controller.
        /// </summary>
        public frmSchedItem(LocalBackboneServer localServer, MainForm mainForm, string startupPath,
            SchedulerControl scheduleControl, Appointment appointment, bool isRecurrence,
            ModuleCommon.ScheduledType addItemType)
        {
            this.Load += FormAddAppointment_Load;
            _moduleMainForm = mainForm;
            _localServer = localServer;
            _currentPath = startupPath;
            System.Windows.Controls.Image v = new System.Windows.Controls.Image();

            // Saved before anything changes the appointment, for use by FormClosing.
            _changedOccurrenceFromStartOfEdit = appointment.IsException;
            _changedOccurrence = !isRecurrence;
            // An all-day appointment becomes a timed one ending at 23:59:59 on its start date. For
            // example, one that starts on day D at 00:00 ends at D 23:59:59 afterwards.
            if (appointment.AllDay)
            {
                appointment.AllDay = false;
                appointment.End = appointment.Start.Date + midNight;
            }
            // Editing one occurrence of a series that is not yet an exception creates a
            // ChangedOccurrence exception at that RecurrenceIndex, and that exception is edited
            // instead of the occurrence.
            if (_changedOccurrence && !appointment.IsException && appointment.RecurrencePattern != null)
                _appointment = appointment.RecurrencePattern.CreateException(AppointmentType.ChangedOccurrence,
                    appointment.RecurrenceIndex);
            else
                _appointment = appointment;

            // A new GUID string is stored when the AppointmentGuid field is null or empty; an
            // existing value is kept.
            if (string.IsNullOrEmpty((string) _appointment.CustomFields["AppointmentGuid"]))
                _appointment.CustomFields["AppointmentGuid"] = Guid.NewGuid().ToString();

            _aptController = new CustomAppointmentFormController(scheduleControl, _appointment);

            // A non-empty description means an item was already chosen, so its ItemGuid and
            // ItemType custom fields are carried into the controller's copy.
            if (!string.IsNullOrEmpty(_appointment.Description))
            {
                _aptController.EditedCopyItemGuid = (string) _appointment.CustomFields["ItemGuid"];
                _aptController.EditedCopyItemType = (int) _appointment.CustomFields["ItemType"];
            }

            _schedulerControl = scheduleControl;
            // Stays suspended until after InitializeComponent, so handlers fired by the designer's
            // assignments return early.
            SuspendUpdate();
            InitializeComponent();

            // Reads LOGPIXELSX from the desktop device context. At 144 DPI the factor becomes 144
            // / 96 = 1.5.
            Graphics g = Graphics.FromHwnd(IntPtr.Zero);
            IntPtr desktop = g.GetHdc();
            int xDpi = GetDeviceCaps(desktop, (int) DeviceCap.Logpixelsx);
            if (xDpi != 96)
            {
                _dpiFactor = xDpi / 96.0d;
            }
            // Brings the counter back to zero, so later changes made by the user update the
            // controller.
            ResumeUpdate(); 
            // Compares exact times of day: 00:00:00 to 23:59:59 counts as all-day, while 00:00:00
            // to 23:59:58 does not.
            _allDay = _aptController.Start.TimeOfDay.CompareTo(new TimeSpan(0, 0, 0)) == 0 &&
                      _aptController.End.TimeOfDay.CompareTo(midNight) == 0;
            // Recurrence setup runs only for series edits, which are the only case where
            // _reccurenceInfo is assigned.
            if (!_changedOccurrence)
            {
                _appointmentRecurrenceCopy = _aptController.PrepareToRecurrenceEdit();
                // when we work with recurring appointment, we should change start|end interval
                // only with respect to Recurrence pattern
                if (appointment.RecurrencePattern != null)
                {
                    _aptController.Start = appointment.RecurrencePattern.Start;
                    _aptController.End = appointment.RecurrencePattern.End;
                }
                _reccurenceInfo = _appointmentRecurrenceCopy.RecurrenceInfo;
                _firstDayOfWeek = scheduleControl.OptionsView.FirstDayOfWeek;
                // A new appointment gets a weekly pattern on the weekday of its start. A start on
                // a Wednesday gives WeekDays Wednesday.
                if (_schedulerControl.Storage.Appointments.IsNewAppointment(appointment))
                {
                    _reccurenceInfo.Type = RecurrenceType.Weekly;
                    _reccurenceInfo.WeekDays = DateTimeHelper.ToWeekDays(_reccurenceInfo.Start.DayOfWeek);
                }
                else
                {
                    // In this branch isRecurrence is true, so the box is checked;
                    // cbRecurring_CheckedChanged then enables the recurrence and range groups.
                    cbRecurring.Checked = isRecurrence;
                }
                // Loads the recurrence controls and radio groups from _reccurenceInfo before the
                // range handlers below are attached.
                InitializeRecurrence(_firstDayOfWeek);
            }
            // When the index changes, the designer-wired EditValueChanged handler runs and sets
            // the controller's item type and label.
            edItemType.SelectedIndex = (int)addItemType;
            _appointment.CustomFields["ItemType"] = (int)addItemType;
            // Attached only after the initial values are loaded, so loading the range editors does
            // not run their validation or show its warning.
            edRangeEndByDate.EditValueChanged += edRangeEndByDate_EditValueChanged;
            edRangeStartDate.EditValueChanged += edRangeStartDate_EditValueChanged;
            // The same handler is attached to SelectedIndexChanged as well as to the
            // EditValueChanged hook from the designer.
            edItemType.SelectedIndexChanged += edItemType_EditValueChanged;
            // Fills the editors from the controller while updates are suspended.
            UpdateForm();
        }

        /// <summary>
        /// Starts as the startup path passed in, and is replaced by the folder of the item picked
        /// in ProcessFileSelection.
        /// </summary>
        public string CurrentPath
        {
            get { return _currentPath; }
        }

        /// <summary>
        /// The combo's selected index cast directly to ScheduledType.
        /// </summary>
        public ModuleCommon.ScheduledType SelectedItemType
        {
            get { return (ModuleCommon.ScheduledType)edItemType.SelectedIndex; }
        }

        /// <summary>
        /// Text of the item editor. ProcessScheduleChanges uses it as the description, and for a
        /// single occurrence also as the subject.
        /// </summary>
        public string Selection
        {
            get { return edItemValue.Text; }
            set { edItemValue.Text = value; }
        }


        protected AppointmentStorage Appointments
        {
            get { return _schedulerControl.Storage.Appointments; }
        }

        /// <summary>
        /// True while at least one SuspendUpdate has no matching ResumeUpdate yet.
        /// </summary>
        protected bool IsUpdateSuspended
        {
            get { return suspendUpdateCount > 0; }
        }

        /// <summary>
        /// Returns true only when conflicts were found and
        /// ConflictManager.InformUserOfPossibleConflicts returned true; ProcessScheduleChanges then
        /// keeps the dialog open. A series is checked over 1000 days from its start, and any other
        /// appointment only over its own start-to-end interval.
        /// </summary>
        public bool ConflictsExist(Appointment apt)
        {
            AppointmentConflictsCalculator calculator =
                new AppointmentConflictsCalculator(_schedulerControl.Storage.Appointments.Items);
            AppointmentBaseCollection conflicts;
            if (!_changedOccurrence && cbRecurring.Checked)
            {
                // A series without an end is given a temporary end date 728 days past its End, so
                // the calculator can expand its occurrences. Afterwards only Range is set back to
                // NoEndDate, while End keeps the added days.
                bool isSet = apt.RecurrenceInfo.Range == RecurrenceRange.NoEndDate;
                if (isSet)
                {
                    apt.RecurrenceInfo.Range = RecurrenceRange.EndByDate;
                    apt.RecurrenceInfo.End = apt.RecurrenceInfo.End + new TimeSpan(728, 0, 0, 0);
                }
                 
                conflicts = calculator.CalculateConflicts(apt, new TimeInterval(apt.Start, new TimeSpan(1000, 0, 0, 0)));
                
                if (isSet)
                {
                    apt.RecurrenceInfo.Range = RecurrenceRange.NoEndDate;
                }
            }
            else
            {
                conflicts = calculator.CalculateConflicts(apt, new TimeInterval(apt.Start, apt.End));
            }

            if (conflicts.Count > 0)
            {
                    if (ConflictManager.InformUserOfPossibleConflicts(conflicts, apt))
                        return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a subject such as "[2:05 - 11:59:59] clip.mp4". The text after the last '|' in
        /// the description is used; with no '|', LastIndexOf returns -1, so the whole description
        /// is used. Seconds are shown only when they are non-zero, and "h" gives a 12-hour hour
        /// with no AM/PM, so 14:05:00 becomes "2:05" and 23:59:59 becomes "11:59:59".
        /// </summary>
        public static void SetupAppointmentSubject(Appointment apt)
        {
            string typeString = (string.IsNullOrEmpty(apt.Description))
                                    ? string.Empty
                                    : apt.Description.Substring(apt.Description.LastIndexOf("|") + 1);

            string start = (apt.Start.TimeOfDay.Seconds != 0) ? apt.Start.ToString("h:mm:ss") : apt.Start.ToString("h:mm");
            string end = (apt.End.TimeOfDay.Seconds != 0) ? apt.End.ToString("h:mm:ss") : apt.End.ToString("h:mm");

            apt.Subject = $"[{start} - {end}] {typeString}";
        }

        protected virtual void ChangeCurrentRecurrenceControl()
        {
            SetType(GetRecurrenceType());
        }

        /// <summary>
        /// Hides all four controls, detaches the info from the previous control, then shows the
        /// control for the type and attaches the shared info. The info is reset first when its type
        /// differs. Types other than the four cases throw, but GetRecurrenceType never returns
        /// them.
        /// </summary>
        private void SetType(RecurrenceType type)
        {
            recDaily.Visible = false;
            recWeekly.Visible = false;
            recMonthly.Visible = false;
            recYearly.Visible = false;
            if (_currentRecurrenceControl != null)
                _currentRecurrenceControl.RecurrenceInfo = null;
            switch (type)
            {
                case RecurrenceType.Daily:
                    _currentRecurrenceControl = recDaily;
                    break;
                case RecurrenceType.Monthly:
                    _currentRecurrenceControl = recMonthly;
                    break;
                case RecurrenceType.Weekly:
                    _currentRecurrenceControl = recWeekly;
                    break;
                case RecurrenceType.Yearly:
                    _currentRecurrenceControl = recYearly;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("type");
            }
            _currentRecurrenceControl.Visible = true;
            if (_reccurenceInfo != null)
                if (type != _reccurenceInfo.Type)
                    _reccurenceInfo.Reset(type);

            if (_reccurenceInfo != null) _currentRecurrenceControl.RecurrenceInfo = _reccurenceInfo;
        }

        /// <summary>
        /// Maps the radio index to a type in the order Daily, Weekly, Monthly, Yearly. Any other
        /// index, including -1 for no selection, gives Daily.
        /// </summary>
        protected virtual RecurrenceType GetRecurrenceType()
        {
            switch (edRecTypeGroup.SelectedIndex)
            {
                case 0:
                    return RecurrenceType.Daily;
                case 1:
                    return RecurrenceType.Weekly;
                case 2:
                    return RecurrenceType.Monthly;
                case 3:
                    return RecurrenceType.Yearly;
                default:
                    return RecurrenceType.Daily;
            }
        }

        /// <summary>
        /// All four controls are bound to the same RecurrenceInfo. Setting edRangeOccurrences here
        /// fires its designer-wired handler, which writes the same count back.
        /// </summary>
        protected virtual void InitRecurrenceControls(FirstDayOfWeek firstDayOfWeek)
        {
            recWeekly.FirstDayOfWeek = firstDayOfWeek;
            recDaily.RecurrenceInfo = _reccurenceInfo;
            recWeekly.RecurrenceInfo = _reccurenceInfo;
            recMonthly.RecurrenceInfo = _reccurenceInfo;
            recYearly.RecurrenceInfo = _reccurenceInfo;
            edRangeOccurrences.Value = _reccurenceInfo.OccurrenceCount;
            edRangeEndByDate.DateTime = _reccurenceInfo.End;
            edRangeStartDate.DateTime = _reccurenceInfo.Start;
        }

        /// <summary>
        /// When the user changes the type (not suspended), the pattern is reset to that type's
        /// defaults. During InitializeRecurrence the counter is above zero, so the loaded pattern
        /// is kept and only the visible control changes.
        /// </summary>
        protected virtual void OnRecurrenceTypeEditValueChanged()
        {
            if (!IsUpdateSuspended)
                ResetRecurrenceInfo();
            ChangeCurrentRecurrenceControl();
            if (_currentRecurrenceControl != null)
                _currentRecurrenceControl.UpdateControls();
        }

        protected virtual void ResetRecurrenceInfo()
        {
            RecurrenceType newRecurrenceType = GetRecurrenceType();
            Reset(newRecurrenceType);
        }

        /// <summary>
        /// Never lets the counter go below zero, so an unmatched ResumeUpdate has no effect.
        /// </summary>
        protected void ResumeUpdate()
        {
            if (suspendUpdateCount > 0)
                suspendUpdateCount--;
        }

        /// <summary>
        /// Setting SelectedIndex fires rgRange_EditValueChanged, which writes the same range back
        /// and enables the matching editors. Unknown ranges select "no end date".
        /// </summary>
        protected virtual void SetRangeType(RecurrenceRange type)
        {
            switch (type)
            {
                case RecurrenceRange.NoEndDate:
                default:
                    edRangeTypeGroup.SelectedIndex = 0;
                    break;
                case RecurrenceRange.OccurrenceCount:
                    edRangeTypeGroup.SelectedIndex = 1;
                    break;
                case RecurrenceRange.EndByDate:
                    edRangeTypeGroup.SelectedIndex = 2;
                    break;
            }
        }

        /// <summary>
        /// Setting SelectedIndex fires edRecType_EditValueChanged; callers suspend updates first so
        /// that the pattern is not reset.
        /// </summary>
        protected virtual void SetRecurrenceType(RecurrenceType type)
        {
            switch (type)
            {
                case RecurrenceType.Daily:
                default:
                    edRecTypeGroup.SelectedIndex = 0;
                    break;
                case RecurrenceType.Weekly:
                    edRecTypeGroup.SelectedIndex = 1;
                    break;
                case RecurrenceType.Monthly:
                    edRecTypeGroup.SelectedIndex = 2;
                    break;
                case RecurrenceType.Yearly:
                    edRecTypeGroup.SelectedIndex = 3;
                    break;
            }
        }

        protected void SuspendUpdate()
        {
            ++suspendUpdateCount;
        }

        /// <summary>
        /// Writes the controller's interval back into the editors under its own suspension, so the
        /// date and time handlers do not echo it back. It does nothing when called while updates
        /// are already suspended. The time editors are disabled while _allDay is set.
        /// </summary>
        protected virtual void UpdateIntervalControls()
        {
            if (IsUpdateSuspended) return;
            SuspendUpdate();
            try
            {
                dtStart.EditValue = _aptController.Start.Date;
                dtEnd.EditValue = _aptController.End.Date;
                timeStart.EditValue = _aptController.Start.TimeOfDay.ToString();

                // A same-day end of 23:59:59 is shown as 23:59:59. Any other end is shown through
                // the controller's EndTime.
                if (_aptController.End.TimeOfDay.Equals(midNight) &&
                    _aptController.StartDate == _aptController.EndDate)
                {
                    timeEnd.Time = DateTime.MinValue.AddTicks(midNight.Ticks);
                }
                else
                    timeEnd.Time = DateTime.MinValue.AddTicks(_aptController.EndTime.Ticks);

                timeStart.Enabled = !_allDay;
                timeEnd.Enabled = !_allDay;
            }
            finally
            {
                ResumeUpdate();
            }
        }

        private void AddCustomFieldsMapping()
        {

        }

        /// <summary>
        /// btnOK has DialogResult OK, which WinForms assigns to the form before Click handlers run,
        /// so the dialog closes unless ProcessScheduleChanges sets DialogResult to None.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            ProcessScheduleChanges();
        }

        /// <summary>
        /// Unchecking disables both groups and removes the recurrence from the controller's copy.
        /// The null check covers calls made before a controller exists.
        /// </summary>
        private void cbRecurring_CheckedChanged(object sender, EventArgs e)
        {
            if ((sender as CheckEdit).Checked)
            {
                gbRecurrence.Enabled = true;
                gbRange.Enabled = true;
            }
            else
            {
                gbRecurrence.Enabled = false;
                gbRange.Enabled = false;
                if (_aptController != null)
                    _aptController.RemoveRecurrence();
            }
        }

        /// <summary>
        /// When checked, the start becomes 00:00 on the start date and the end becomes 23:59:59 on
        /// the later of the two dates. For example, a start on the 3rd with an end on the 1st ends
        /// on the 3rd at 23:59:59. Unchecking keeps the current times and only re-enables the time
        /// editors.
        /// </summary>
        private void checkAllDay_CheckedChanged(object sender, EventArgs e)
        {
            _allDay = checkAllDay.Checked;
            if (_allDay)
            {
                _aptController.Start = dtStart.DateTime.Date + new TimeSpan(0, 0, 0);
                if (dtStart.DateTime.Date <= dtEnd.DateTime.Date)
                    _aptController.End = dtEnd.DateTime.Date + new TimeSpan(23, 59, 59);
                else
                    _aptController.End = dtStart.DateTime.Date + new TimeSpan(23, 59, 59);
                      
            }
            // The status is refreshed only for changes made by the user, not when UpdateForm sets
            // the box.
            if (!IsUpdateSuspended)
                UpdateAppointmentStatus();
            UpdateIntervalControls();
        }

        /// <summary>
        /// Takes an extension without its dot and selects the matching item type: "layout" gives
        /// index 1, "play" index 0, and a media extension index 2; the comparison ignores case. The
        /// media check needs the dotted extension to be found after position 0 of the
        /// AllMediaExtensions string. Changing SelectedIndex also fires the item-type handler.
        /// </summary>
        private bool CheckExtension(string extension)
        {
            if (String.Compare(extension, "layout", true) == 0)
            {
                edItemType.SelectedIndex = 1;
                return true;
            }
            if (String.Compare(extension, "play", true) == 0)
            {
                edItemType.SelectedIndex = 0;
                return true;
            }

            string withDot = $".{extension}";
            if (FileOpenSaveDialog.AllMediaExtensions().IndexOf(withDot, StringComparison.OrdinalIgnoreCase) > 0)
            {
                edItemType.SelectedIndex = 2;
                return true;
            }
            return false;
        }

        /// <summary>
        /// For File items, the text from the last dot onward is looked up in the media extension
        /// list. If there is no dot, or the dot is the first character, the button keeps its
        /// current state. Unknown items always disable OK, and any other type needs non-empty text.
        /// </summary>
        private void CheckOKButtonStatus()
        {
            switch ((ModuleCommon.ScheduledType) edItemType.SelectedIndex)
            {
                case ModuleCommon.ScheduledType.File:
                    int ind = edItemValue.Text.LastIndexOf(".");
                    if (ind > 0)
                    {
                        string s = edItemValue.Text.Substring(ind);
                        btnOK.Enabled = FileOpenSaveDialog.AllMediaExtensions()
                                                          .IndexOf(s, StringComparison.OrdinalIgnoreCase) > 0;
                    }
                    break;
                case ModuleCommon.ScheduledType.Unknown:
                    btnOK.Enabled = false;
                    break;
                default:
                    btnOK.Enabled = !string.IsNullOrEmpty(edItemValue.Text);
                    break;
            }
        }

        /// <summary>
        /// Sets the controller's end from dtEnd's date. All-day ends at 23:59:59. An end time of
        /// 00:00 on the same editor date as the start time also means the end of that day, so dtEnd
        /// on the 5th with 00:00 gives the 5th at 23:59:59. Otherwise the typed end time is used.
        /// </summary>
        private void DoAllDayCheck(bool allDay, ref CustomAppointmentFormController aptController)
        {
            if (allDay)
                aptController.End = dtEnd.DateTime.Date + midNight;
            else if (timeEnd.Time.TimeOfDay == new TimeSpan(0, 0, 0) &&
                     timeStart.Time.Date == timeEnd.Time.Date)
            {
                aptController.End = dtEnd.DateTime.Date + midNight;
            }
            else
            {

                aptController.End = dtEnd.DateTime.Date + timeEnd.Time.TimeOfDay;
            }
        }

        /// <summary>
        /// An end before the start is not passed on; the controller keeps its previous end until
        /// OK, where the full check shows the error.
        /// </summary>
        private void dtEnd_EditValueChanged(object sender, EventArgs e)
        {
            if (IsUpdateSuspended)
                return;

            if (IsIntervalValid())
                _aptController.End = dtEnd.DateTime.Date + timeEnd.Time.TimeOfDay;
        }

        /// <summary>
        /// Keeps the range start from falling before the appointment date while the recurrence
        /// checkbox is visible. When recurrence is checked, a later range start is also pulled
        /// back, so the two dates end up the same. Each assignment fires
        /// edRangeStartDate_EditValueChanged and its range check.
        /// </summary>
        private void dtStart_EditValueChanged(object sender, EventArgs e)
        {
            if (IsUpdateSuspended)
                return;
            if (IsIntervalValid())
                _aptController.Start = dtStart.DateTime.Date + timeStart.Time.TimeOfDay;
            if (cbRecurring.Visible)
            {
                if (edRangeStartDate.DateTime.Date < dtStart.DateTime.Date)
                    edRangeStartDate.DateTime = dtStart.DateTime;
            }
            if (cbRecurring.Visible && cbRecurring.Checked)
            {
                if (edRangeStartDate.DateTime.Date > dtStart.DateTime.Date)
                    edRangeStartDate.DateTime = dtStart.DateTime;
            }
        }

        /// <summary>
        /// The type index is also used as an index into the storage's Labels collection, so that
        /// collection needs at least as many labels as there are item types.
        /// </summary>
        private void edItemType_EditValueChanged(object sender, EventArgs e)
        {
            ImageComboBoxEdit comboBox = sender as ImageComboBoxEdit;
            int type = comboBox.SelectedIndex;
            _aptController.EditedCopyItemType = type;
            _aptController.SetLabel(Appointments.Labels[type]);
            _appointment.CustomFields["ItemType"] = type;
        }

        /// <summary>
        /// The Unknown type opens a folder browser; every other type opens the file dialog. The OK
        /// button state is then checked again against the new text.
        /// </summary>
        private void edItemValue_ButtonPressed(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            switch ((ModuleCommon.ScheduledType) edItemType.SelectedIndex)
            {
                case ModuleCommon.ScheduledType.Layout:
                    ProcessFileSelection();
                    break;
                case ModuleCommon.ScheduledType.Playlist:
                    ProcessFileSelection();
                    break;
                case ModuleCommon.ScheduledType.File:
                    ProcessFileSelection();
                    break;
                case ModuleCommon.ScheduledType.Unknown:
                    ProcessFolderSelection();
                    break;
                default:
                    ProcessFileSelection();
                    break;
            }
            CheckOKButtonStatus();
        }


        /// <summary>
        /// Accepts the new end-by date only if it is not before the range start. Otherwise the
        /// warning is shown and the editor is set back to the stored end, which fires this handler
        /// again with that value.
        /// </summary>
        private void edRangeEndByDate_EditValueChanged(object sender, EventArgs e)
        {
            if (IsRecurrenceRangeIntervalValid())
                _reccurenceInfo.End = edRangeEndByDate.DateTime;
            else
                edRangeEndByDate.DateTime = _reccurenceInfo.End;
        }

        /// <summary>
        /// The spin editor only allows whole values from 1 to 99999, so the cast keeps the number
        /// unchanged.
        /// </summary>
        private void edRangeOccurrences_EditValueChanged(object sender, EventArgs e)
        {
            _reccurenceInfo.OccurrenceCount = (int)edRangeOccurrences.Value;
        }

        /// <summary>
        /// Same rule as the end-by handler, checked from the start side; the check only applies
        /// while the range is EndByDate.
        /// </summary>
        private void edRangeStartDate_EditValueChanged(object sender, EventArgs e)
        {
            if (IsRecurrenceRangeIntervalValid())
                _reccurenceInfo.Start = edRangeStartDate.DateTime;
            else
                edRangeStartDate.DateTime = _reccurenceInfo.Start;
        }

        private void edRecType_EditValueChanged(object sender, EventArgs e)
        {
            OnRecurrenceTypeEditValueChanged();
        }

        private void edSubject_EditValueChanged(object sender, EventArgs e)
        {
            CheckOKButtonStatus();
        }

        /// <summary>
        /// Cancel, the close box, or an error that kept DialogResult from being OK undo an
        /// occurrence created by this edit. Any exception from the restore is swallowed so that the
        /// form can still close.
        /// </summary>
        private void FormAddAppointment_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_appointment.IsRecurring && DialogResult != DialogResult.OK && !_changedOccurrenceFromStartOfEdit)
            {
                try
                {
                    _appointment.RestoreOccurrence();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// KeyPreview is set in the designer, so F1 reaches the form from any editor and runs the
        /// WPF Help command with the main form as target.
        /// </summary>
        private void FormAddAppointment_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyValue == (int) Keys.F1)
                ApplicationCommands.Help.Execute(null, _moduleMainForm);
        }

        /// <summary>
        /// Sets localized captions for the three item types. For single-occurrence edits it hides
        /// all recurrence UI and shrinks the dialog by DPI band: a factor of 1.25 gives 785 by 300,
        /// and anything above 1.75 gives 1255 by 500.
        /// </summary>
        private void FormAddAppointment_Load(object sender, EventArgs e)
        {
            edItemType.Properties.Items[0].Description = Localized.GetCommonString(Localized.MoxieCommon.KeywordDisplayDM);
            edItemType.Properties.Items[1].Description = Localized.GetCommonString(Localized.MoxieCommon.KeywordDisplayLayout);
            edItemType.Properties.Items[2].Description = Localized.GetCommonString(Localized.MoxieCommon.KeywordDisplayMedia);

            if (_changedOccurrence)
            {
                cbRecurring.Visible = false;
                gbRecurrence.Visible = false;
                gbRange.Visible = false;
                if (_dpiFactor <= 1)
                {
                    Width = 603;
                    Height = 243;
                }
                else if (_dpiFactor <= 1.25)
                {
                    Width = 785;
                    Height = 300;
                }
                else if (_dpiFactor <= 1.5)
                {
                    Width = 940;
                    Height = 360;
                }
                else if (_dpiFactor <= 1.75)
                {
                    Width = 1110;
                    Height = 430;
                }
                else
                { 
                    Width = 1255;
                    Height = 500;
                }
            }
        }

        private static int GetFileExtensionType(string fileName)
        {
            string ext = System.IO.Path.GetExtension(fileName.ToUpper());

            if (ext.Equals("PLAY"))
            {
                return 1;
            }
            if (ext.Equals("LAYOUT"))
            {
                return 0;
            }
            return 3;
        }

        /// <summary>
        /// Compares description, duration, label, location, status, subject, start and end. The
        /// recurrence info is compared only for series edits. ProcessScheduleChanges calls it
        /// before it overwrites the copy's subject, description and times.
        /// </summary>
        private bool HasChanges(Appointment orginal, Appointment edited)
        {
            if(!orginal.Description.Equals(edited.Description))
                return true;

            if (orginal.Duration != edited.Duration)
                return true;

            if (orginal.LabelId != edited.LabelId)
                return true;

            if (!orginal.Location.Equals(edited.Location))
                return true;

            if (orginal.StatusId != edited.StatusId)
                return true;

            if (!orginal.Subject.Equals(edited.Subject))
                return true;

            if (orginal.Start != edited.Start)
                return true;

            if (orginal.End != edited.End)
                return true;

            if (!_changedOccurrence && !orginal.RecurrenceInfo.Equals(edited.RecurrenceInfo))
                return true;
            return false;
        }

        /// <summary>
        /// The radio groups are set under suspension, so OnRecurrenceTypeEditValueChanged changes
        /// the visible control without resetting the pattern loaded just before.
        /// </summary>
        private void InitializeRecurrence(FirstDayOfWeek firstDayOfWeek)
        {
            InitRecurrenceControls(firstDayOfWeek);
            SuspendUpdate();
            SetRecurrenceType(_reccurenceInfo.Type);
            SetRangeType(_reccurenceInfo.Range);
            ResumeUpdate();
        }

        /// <summary>
        /// The first check on OK. It shows its own error, and false makes ProcessScheduleChanges
        /// keep the dialog open.
        /// </summary>
        private bool IsAppointmentIntervalValid()
        {
            var startFull = dtStart.DateTime + timeStart.Time.TimeOfDay;
            var endFull = dtEnd.DateTime + timeEnd.Time.TimeOfDay;
            // The all-day case, an end after the start and an end of 00:00 on the start's date
            // (the end of that day, see DoAllDayCheck) are accepted here. Any other interval is
            // rejected, with the error shown.
            if (startFull < endFull || _allDay || (startFull != endFull && timeEnd.Time.TimeOfDay == TimeSpan.Zero && dtEnd.DateTime.Date == dtStart.DateTime.Date))
                return true;
            ShowDateTimeError();
            return false;
        }

        /// <summary>
        /// True when the duration is a whole number of days, ignoring milliseconds. A duration of
        /// 1.00:00:00 gives true, while 23:59:59 gives false.
        /// </summary>
        private bool IsFullDay(TimeSpan duration)
        {
            return (duration.Hours + duration.Minutes + duration.Seconds) == 0;
        }

        /// <summary>
        /// Silent check used by the field handlers. An end equal to the start is accepted here,
        /// although the check on OK rejects it.
        /// </summary>
        private bool IsIntervalValid()
        {
            var startFull = dtStart.DateTime + timeStart.Time.TimeOfDay;
            var endFull = dtEnd.DateTime + timeEnd.Time.TimeOfDay;
            if (endFull >= startFull)
                return true;
            return false;
        }

        /// <summary>
        /// Checks only when the range is EndByDate, and shows a warning when the end is before the
        /// start. Other range types always pass.
        /// </summary>
        private bool IsRecurrenceRangeIntervalValid()
        {
            if (_reccurenceInfo.Range == RecurrenceRange.EndByDate)
            {
                DateTime start = edRangeStartDate.DateTime;
                DateTime end = edRangeEndByDate.DateTime;
                if (end < start)
                    MessageBox.Show(this, Resources.EndDateMustBeGreaterThanStartDate, Resources.InvalidDate,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return end >= start;
            }
            return true;
        }

        private bool IsValidMoxieExtension(string path, string extensions)
        {
            string upperExtensions = extensions.ToUpper();
            return !(upperExtensions.IndexOf(path.ToUpper()) == -1);
        }

        private void openFileDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var dialog = sender as OpenFileDialog;
            if (dialog != null && !string.IsNullOrEmpty(dialog.FileName))
            {
                string ext = System.IO.Path.GetExtension(dialog.FileName);
                if (System.IO.Path.HasExtension(dialog.FileName) && !IsValidMoxieExtension(ext, dialog.Filter))
                {
                    MessageBox.Show(
                        string.Format(Resources.TheFileIsNotAnValidItem, System.IO.Path.GetFileName(dialog.FileName)),
                        Resources.InvalidFile, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    e.Cancel = true;
                }
            }
            else { e.Cancel = true; }
        }

        private void ProcessCommandSelection()
        {
            ProcessFileSelection();
        }

        /// <summary>
        /// Needs a data server. The dialog's registry key is LayoutPath for index 1 and
        /// PlaylistPath otherwise. The filters list the chosen type's own extension first, followed
        /// by an all-files filter. An existing item opens the dialog at its folder with that item
        /// selected.
        /// </summary>
        private void ProcessFileSelection()
        {
            if (_localServer != null)
            {
                string regKeyWord = (edItemType.SelectedIndex == 1) ? "LayoutPath" : "PlaylistPath";

                FileOpenSaveDialog dlg = new FileOpenSaveDialog(regKeyWord, Resources.ScheduleItem, 
                    Localized.GetCommonString(Localized.MoxieCommon.SearchButtonToolTip), false, true, 
                    _localServer, FileOpenSaveDialog.FileViews.Simple);
                switch ((ModuleCommon.ScheduledType) edItemType.SelectedIndex)
                {
                    case ModuleCommon.ScheduledType.Layout:
                        dlg.AddFileFilter(Localized.GetCommonString(Localized.MoxieCommon.KeywordDisplayLayout) + " |*.layout");
                        dlg.AddFileFilter(Localized.GetCommonString(Localized.MoxieCommon.KeywordDisplayDM) + " |*.play");
                        dlg.AddMediaFilters();
                        dlg.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Layouts);
                        break;
                    case ModuleCommon.ScheduledType.Playlist:
                        dlg.AddFileFilter(Localized.GetCommonString(Localized.MoxieCommon.KeywordDisplayDM) + " |*.play");
                        dlg.AddFileFilter(Localized.GetCommonString(Localized.MoxieCommon.KeywordDisplayLayout) + " |*.layout");
                        dlg.AddMediaFilters();
                        dlg.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Playlists);
                        break;
                    case ModuleCommon.ScheduledType.File:
                        dlg.AddMediaFilters();
                        dlg.AddFileFilter(Localized.GetCommonString(Localized.MoxieCommon.KeywordDisplayDM) + " |*.play");
                        dlg.AddFileFilter(Localized.GetCommonString(Localized.MoxieCommon.KeywordDisplayLayout) + " |*.layout");
                        dlg.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Media);
                        break;
                }
                dlg.AddFileFilter(Localized.GetCommonString(Localized.MoxieCommon.KeywordDisplayAll) + " (*.*)|*.*");
                dlg.ModuleReference = _moduleMainForm.ModuleRef;

                if (!string.IsNullOrEmpty(_appointment.Subject))
                {
                    dlg.InitialDirectory = DataPathUtils.GetDirectoryPathFromLocator(_appointment.Description);
                    dlg.InitialDirectorySelectedItemName = DataPathUtils.GetFileNameFromLocator(_appointment.Description);
                }

                var result = dlg.ShowDialog();
                // Because && binds tighter than ||, either UserFoundItem alone or a true result
                // with a non-empty name is enough to accept the choice.
                if (dlg.UserFoundItem || (result.HasValue) && result.Value && !string.IsNullOrEmpty(dlg.SelectedItemName))
                {
                    _currentPath  = dlg.SelectedItemFolder;
                    // Only items from the backbone update the selection. For other items only
                    // _currentPath changes.
                    if (dlg.SelectedIsFromBackbone)
                    {
                        bool extFound = false;
                        var connection = dlg.SelectedBackboneConnection;

                        // The item's "Extension" system metadata decides the item type through
                        // CheckExtension. On a match, the description, subject, GUID and type of
                        // the controller's copy are all updated.
                        BackboneDataPointer pointer = connection.ResolvePointer(dlg.SelectedItemFullName);
                        if (pointer != null && pointer.IsValid)
                        {
                            var bdi = connection[pointer] as BackboneDataItem;
                            if (bdi != null)
                            {
                                MetaDataField ext;
                                if (bdi.SystemMetadata.TryGetValue("Extension", out ext))
                                {
                                    object o = ext.Value;
                                    if (o != null && CheckExtension(o.ToString()))
                                    {
                                        Selection = dlg.SelectedItemFullName;
                                        _aptController.EditedAppointmentCopy.Description = Selection;
                                        SetupAppointmentSubject(_aptController.EditedAppointmentCopy);
                                        _aptController.EditedCopyItemGuid = pointer.Guid.ToString();
                                        _aptController.EditedCopyItemType = edItemType.SelectedIndex;
                                        extFound = true;
                                    }
                                }
                            }
                        }
                        // A backbone item without a usable extension is rejected with a warning,
                        // and the selection stays as it was.
                        if (!extFound)
                        {

                            MessageBox.Show(string.Format(Resources.TheFileIsNotAValidFile, dlg.SelectedItemName),
                                Resources.InvalidFileFormat, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                    }
                }
            }
            else
            {
                MessageBox.Show(Resources.NoDataServerHasBeenSelected + Environment.NewLine +
                                               Resources.PleaseConnectToAValidDataServer,
                                 Resources.DataServerConnectionRequired, MessageBoxButtons.OK,
                                 MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// The chosen folder path goes into the item editor and straight into
        /// _appointment.Description, not into the controller's copy.
        /// </summary>
        private void ProcessFolderSelection()
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            folderBrowserDialog.ShowNewFolderButton = false;
            folderBrowserDialog.Description = Resources.SelectAGalleryFolder;
            DialogResult result = folderBrowserDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                edItemValue.Text = folderBrowserDialog.SelectedPath;
                _appointment.Description = folderBrowserDialog.SelectedPath;
            }
        }

        /// <summary>
        /// Runs on OK. It validates the interval, fixes the item type, sets start and end, then
        /// either rebuilds the recurrence (series) or updates the occurrence copy. It checks
        /// conflicts and finally applies the changes. Every early return sets DialogResult to None
        /// so that the dialog stays open.
        /// </summary>
        private void ProcessScheduleChanges()
        {
            if (!IsAppointmentIntervalValid())
            {
                DialogResult = DialogResult.None;
                return;
            }

            TimeSpan duration;
            bool exceptionConfirm = false;
            // Sets the item type from the selected path's metadata before any times are applied.
            SetupProperType(Selection);
            // Any exception while assigning the combined times is reported as a date and time
            // error.
            try
            {
                _aptController.Start = dtStart.DateTime + timeStart.Time.TimeOfDay;
                _aptController.End = dtEnd.DateTime + timeEnd.Time.TimeOfDay;
            }
            catch (Exception)
            {
                ShowDateTimeError();
                DialogResult = DialogResult.None;
                return;
            }

            bool changes = true;
            // Measured before the end-of-day rules below are applied. For example, 09:00 to 10:30
            // gives 1:30, and 00:00 to 00:00 on the next day gives 1.00:00:00, which counts as a
            // full day.
            duration = _aptController.End.Subtract(_aptController.Start);

            _allDay = checkAllDay.Checked;
            // Start and end are set again from date-only values, this time through the all-day and
            // 00:00 end rules.
            _aptController.Start = dtStart.DateTime.Date + timeStart.Time.TimeOfDay;
            DoAllDayCheck(_allDay, ref _aptController);
            if (cbRecurring.Checked && !_changedOccurrence)
            {
                try
                {
                    // The pattern keeps its own start date but takes the new start time. Its end
                    // is start plus duration; a whole-day duration also gets 23:59:59. A start at
                    // 08:00 with a 1-day duration ends one day later at 23:59:59 on top of 08:00.
                    _reccurenceInfo.Start = _reccurenceInfo.Start.Date + timeStart.Time.TimeOfDay;
                    if (!IsFullDay(duration))
                        _reccurenceInfo.End = _reccurenceInfo.Start.Add(duration);
                    else
                        _reccurenceInfo.End = _reccurenceInfo.Start.Add(duration) + midNight;
                }
                catch (Exception)
                {
                    MessageBox.Show(this, Resources.EndTimeEarlierThanStartTime, Resources.TimeError, MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                    DialogResult = DialogResult.None;
                    return;
                }
                try
                {
                    // The end-by editor is enabled only when "end by date" is selected in
                    // rgRange_EditValueChanged. An untimed 00:00 end then gives the end-by date at
                    // 23:59:59. Otherwise it gives the end-by date plus the duration, so an end-by
                    // date of the 10th with 1:30 gives the 10th at 01:30.
                    if (edRangeEndByDate.Enabled)
                    {
                        if (!checkAllDay.Checked && timeEnd.Time.TimeOfDay == new TimeSpan(0, 0, 0))
                            _reccurenceInfo.End = edRangeEndByDate.DateTime.Date + new TimeSpan(23, 59, 59);
                        else
                        {
                            if (!IsFullDay(duration))
                                _reccurenceInfo.End = edRangeEndByDate.DateTime.Date.Add(duration);
                            else
                                _reccurenceInfo.End = edRangeEndByDate.DateTime.Date.Add(duration) + midNight;
                        }
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show(this, Resources.EndTimeEarlierThanStartTime, Resources.TimeError, MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                    DialogResult = DialogResult.None;
                    return;
                }
                // Errors from the visible recurrence control stop the save. Warnings only ask for
                // confirmation with OK or Cancel.
                var ea = new ValidationArgs();
                _currentRecurrenceControl.ValidateValues(ea);
                if (ea.Valid)
                {
                    ea = new ValidationArgs();
                    _currentRecurrenceControl.CheckForWarnings(ea);
                    if (!ea.Valid)
                    {
                        var result = MessageBox.Show(this, ea.ErrorMessage, Resources.RecurrenceInformationWarning,
                            MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                        if (result != DialogResult.OK)
                        {
                            DialogResult = DialogResult.None;
                            if (ea.Control != null)
                                Focus();
                            return;
                        }
                    }

                    // Changing a series that has exceptions requires confirmation. The exceptions
                    // are deleted only after the conflict check passes.
                    if (_appointment.RecurrencePattern != null
                        && _appointment.RecurrencePattern.HasExceptions)
                    {
                        var result = MessageBox.Show(this, Resources.ExceptionsWithRecurringItemWillBeLost + Environment.NewLine + Resources.IsThisOK,
                            Resources.RecurrenceWarning,
                            MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                        if (result != DialogResult.OK)
                        {
                            DialogResult = DialogResult.None;
                            return;
                        }
                        exceptionConfirm = true;
                    }
                    // Moves the appointment start to the pattern start, then derives the end:
                    // start plus 23:59:59 for all-day, start plus duration plus 23:59:59 for
                    // whole-day durations, and start plus duration otherwise.
                    if (_reccurenceInfo.Start != _aptController.Start)
                    {
                        _aptController.Start = _reccurenceInfo.Start;

                        if (_allDay)
                        {
                            _aptController.End = _aptController.Start + midNight;
                        }
                        else if (IsFullDay(duration))
                        {
                            _aptController.End = _aptController.Start.Add(duration) + midNight;
                        }
                        else
                        {
                            _aptController.End = _aptController.Start.Add(duration);
                        }
                    }
                    // The recurrence copy gets the same start and the duration-based end before
                    // ApplyRecurrence writes it into the controller.
                    _appointmentRecurrenceCopy.Start = _aptController.Start;
                    if (!IsFullDay(duration))
                        _appointmentRecurrenceCopy.End = _aptController.Start.Add(duration);
                    else
                        _appointmentRecurrenceCopy.End = _aptController.Start.Add(duration) + midNight;
                    _aptController.ApplyRecurrence(_appointmentRecurrenceCopy);
                }
                else
                {
                    MessageBox.Show(this, ea.ErrorMessage, Resources.RecurrenceInformationError,
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    DialogResult = DialogResult.None;
                    if (ea.Control != null)
                        Focus();
                    return;
                }
            }
            // Series and new appointments get the selection as description, a blue Busy status and
            // the label matching the item type.
            if (!_changedOccurrence)
            {
                _aptController.Description = Selection;
                _aptController.SetStatus(new AppointmentStatus(AppointmentStatusType.Busy, System.Drawing.Color.Blue, "Busy"));
                _aptController.SetLabel(Appointments.Labels[edItemType.SelectedIndex]);
            }
            else
            {
                // Must run before the copy's fields are overwritten below, because it compares the
                // copy as the editors left it.
                changes = HasChanges(_appointment, _aptController.EditedAppointmentCopy);

                _aptController.EditedAppointmentCopy.Subject = Selection;
                _aptController.EditedAppointmentCopy.Description = Selection;
                // The occurrence copy's status id is set to -1; UpdateForm skips loading a status
                // when the id is negative.
                _aptController.EditedAppointmentCopy.StatusId = -1;
                _aptController.SetLabel(Appointments.Labels[edItemType.SelectedIndex]);
                _aptController.EditedAppointmentCopy.AllDay = false;
                _aptController.EditedAppointmentCopy.Start = dtStart.DateTime.Date + timeStart.Time.TimeOfDay;
                if (_allDay)
                {
                    _aptController.EditedAppointmentCopy.End = dtEnd.DateTime.Date + midNight;
                }
                else
                {
                    // Same 00:00 rule as DoAllDayCheck, except that this branch adds 23:59:59 to
                    // dtEnd.DateTime without taking .Date.
                    if (timeEnd.Time.TimeOfDay == new TimeSpan(0, 0, 0) && timeStart.Time.Date == timeEnd.Time.Date)
                        _aptController.EditedAppointmentCopy.End = dtEnd.DateTime + new TimeSpan(23, 59, 59);
                    else
                        _aptController.EditedAppointmentCopy.End = dtEnd.DateTime.Date + timeEnd.Time.TimeOfDay;
                }
            }

            // Stops on conflicts only when InformUserOfPossibleConflicts returned true.
            if (ConflictsExist(_aptController.EditedAppointmentCopy))
            {
                DialogResult = DialogResult.None;
                return;
            }

            // An occurrence with no changes whose start and end times of day match the pattern's
            // is turned back into a normal occurrence, and ApplyChanges is skipped. DialogResult
            // is still OK, so the dialog closes.
            if (_changedOccurrence)
            {
                if (!changes && _appointment.RecurrencePattern != null)
                {
                    if (_appointment.RecurrencePattern.End.TimeOfDay == _appointment.End.TimeOfDay &&
                         _appointment.RecurrencePattern.Start.TimeOfDay == _appointment.Start.TimeOfDay)
                    {
                        _appointment.RestoreOccurrence();
                        return;
                    }
                }
            }

            if (exceptionConfirm && _appointment.RecurrencePattern != null)
                _appointment.RecurrencePattern.DeleteExceptions();

            // The subject is rebuilt from the final times and description just before the
            // controller writes everything back.
            SetupAppointmentSubject(_aptController.EditedAppointmentCopy);
            _aptController.ApplyChanges();
        }

        /// <summary>
        /// Defaults for each type, taken from the pattern start. A start on 15 March gives Monthly
        /// DayNumber 15, and Yearly DayNumber 15 with Month 3. Periodicity is set back to 1 for
        /// every type.
        /// </summary>
        private void Reset(RecurrenceType type)
        {
            switch (type)
            {
                case RecurrenceType.Daily:
                    _reccurenceInfo.Type = RecurrenceType.Daily;
                    _reccurenceInfo.WeekDays = WeekDays.EveryDay;
                    break;
                case RecurrenceType.Weekly:
                    _reccurenceInfo.Type = RecurrenceType.Weekly;
                    _reccurenceInfo.WeekDays = DateTimeHelper.ToWeekDays(_reccurenceInfo.Start.DayOfWeek);
                    break;
                case RecurrenceType.Monthly:
                    _reccurenceInfo.Type = RecurrenceType.Monthly;
                    _reccurenceInfo.WeekOfMonth = WeekOfMonth.None;
                    _reccurenceInfo.DayNumber = _reccurenceInfo.Start.Day;
                    break;
                case RecurrenceType.Yearly:
                    _reccurenceInfo.Type = RecurrenceType.Yearly;
                    _reccurenceInfo.WeekOfMonth = WeekOfMonth.None;
                    _reccurenceInfo.DayNumber = _reccurenceInfo.Start.Day;
                    _reccurenceInfo.Month = _reccurenceInfo.Start.Month;
                    _reccurenceInfo.WeekDays = DateTimeHelper.ToWeekDays(_reccurenceInfo.Start.DayOfWeek);
                    break;
            }
            _reccurenceInfo.Periodicity = 1;
        }

        /// <summary>
        /// Disables the count and end-by editors, then enables the ones for the chosen range.
        /// Switching to "end by date" when the stored end is before the start moves the end to the
        /// start.
        /// </summary>
        private void rgRange_EditValueChanged(object sender, EventArgs e)
        {
            endAfterLbl.Enabled = false;
            edRangeOccurrences.Enabled = false;
            edRangeEndByDate.Enabled = false;
            switch ((sender as RadioGroup).SelectedIndex)
            {
                case 0:
                    _reccurenceInfo.Range = RecurrenceRange.NoEndDate;
                    break;
                case 1:
                    endAfterLbl.Enabled = true;
                    edRangeOccurrences.Enabled = true;
                    _reccurenceInfo.Range = RecurrenceRange.OccurrenceCount;
                    break;
                case 2:
                    edRangeEndByDate.Enabled = true;
                    _reccurenceInfo.Range = RecurrenceRange.EndByDate;
                    if (!IsRecurrenceRangeIntervalValid())
                    {
                        _reccurenceInfo.End = _reccurenceInfo.Start;
                        edRangeEndByDate.DateTime = _reccurenceInfo.Start;
                    }
                    break;
            }
        }

        /// <summary>
        /// Uses the first data server in the list to resolve the path. If its Extension metadata
        /// matches, the combo, the controller's label and the ItemType field are updated. An empty
        /// path, no server, or an unresolved pointer leaves everything unchanged.
        /// </summary>
        private void SetupProperType(string path)
        {
            if (string.IsNullOrEmpty(path)) return;
            const int iDataServer = 0;
            if (_localServer != null && _localServer.DataServers.Count >= 1) // we're using the first available DS
            {
                var connection = _localServer.Connect(_localServer.DataServers[iDataServer]);
                BackboneDataPointer pointer = connection.ResolvePointer(path);
                if (pointer != null && pointer.IsValid)
                {
                    var bdi = connection[pointer] as BackboneDataItem;
                    if (bdi != null)
                    {
                        MetaDataField ext;
                        if (bdi.SystemMetadata.TryGetValue("Extension", out ext))
                        {
                            object o = ext.Value;
                            if (o != null && CheckExtension(o.ToString()))
                            {
                                var typeNum = edItemType.SelectedIndex;
                                _aptController.SetLabel(Appointments.Labels[typeNum]);
                                _appointment.CustomFields["ItemType"] = typeNum;
                            }
                        }
                    }
                }
            }
        }

        private void ShowDateTimeError()
        {
            MessageBox.Show(this, Resources.StartTimeThatIsGreaterThanTheEndTime, Resources.TimeError, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// The designer attaches this to Leave, so it runs when focus leaves the end time editor,
        /// not on each keystroke. A range start later than the end date is moved back to the start
        /// date.
        /// </summary>
        private void timeEnd_EditValueChanged(object sender, EventArgs e)
        {
            if (IsUpdateSuspended)
                return;

            if (IsIntervalValid())
                _aptController.End = dtEnd.DateTime.Date + timeEnd.Time.TimeOfDay;
            if (edRangeStartDate.DateTime.Date > dtEnd.DateTime.Date)
                edRangeStartDate.DateTime = dtStart.DateTime;
        }

        /// <summary>
        /// Also attached to Leave; it passes the start time on only when the interval is still
        /// valid.
        /// </summary>
        private void timeStart_EditValueChanged(object sender, EventArgs e)
        {
            if (IsUpdateSuspended)
                return;
            if (IsIntervalValid())
                _aptController.Start = dtStart.DateTime.Date + timeStart.Time.TimeOfDay;
        }

        /// <summary>
        /// The controller computes the status; the editor is assigned only when the result differs,
        /// to avoid an extra change event.
        /// </summary>
        private void UpdateAppointmentStatus()
        {
            AppointmentStatus oldStatus = edStatus.Status;
            AppointmentStatus newStatus = _aptController.UpdateAppointmentStatus(oldStatus);
            if (newStatus != oldStatus)
                edStatus.Status = newStatus;
        }

        /// <summary>
        /// Loads the editors under suspension so that their handlers do not write partial values
        /// back. A 23:59:59 end is first loaded as 00:00, and a negative status id leaves the
        /// status editor unchanged. After resuming, UpdateIntervalControls runs and rewrites the
        /// date and time editors from the controller.
        /// </summary>
        private void UpdateForm()
        {
            SuspendUpdate();
            try
            {
                Selection = _aptController.Description;
                if (_aptController.StatusId >= 0)
                    edStatus.Status = Appointments.Statuses[_aptController.StatusId];
                dtStart.DateTime = _aptController.Start;
                dtEnd.DateTime = _aptController.End;
                checkAllDay.Checked = _allDay;
                timeStart.Time = DateTime.MinValue.AddTicks(_aptController.StartTime.Ticks);

                if (_aptController.End.TimeOfDay.Equals(midNight))
                {
                    timeEnd.Time = DateTime.MinValue.AddTicks(new TimeSpan(0, 0, 0).Ticks);
                }
                else
                    timeEnd.Time = DateTime.MinValue.AddTicks(_aptController.EndTime.Ticks);

                edStatus.Storage = _schedulerControl.Storage;
                edItemType.SelectedIndex = _aptController.EditedCopyItemType;
            }
            finally
            {
                ResumeUpdate();
            }
            UpdateIntervalControls();
        }


        /// <summary>
        /// GetDeviceCaps index values for logical pixels per inch; only the horizontal one is used.
        /// </summary>
        public enum DeviceCap
        {
            Logpixelsx = 88,
            Logpixelsy = 90
        }
    }

}
