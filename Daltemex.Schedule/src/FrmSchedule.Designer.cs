namespace Daltemex.Schedule
{
    using System;
    using System.ComponentModel;
    using DevExpress.Utils;

    using DevExpress.Utils.Menu;
    using DevExpress.XtraScheduler;
    using DevExpress.XtraScheduler.Drawing;
    using DevExpress.XtraScheduler.UI;
    using Daltemex.Controls;
    using Daltemex.Data;
    using Daltemex.Schedule.Properties;
    using Daltemex.Common;
    using System.Windows.Forms;
    using System.Windows.Input;
    using SchedulerCommands = Daltemex.Schedule.ScheduleCommands;
    using Color= System.Drawing.Color;
    using TimeSpan= System.TimeSpan;
    using System.Diagnostics.Contracts;
    using Resources = Schedule.Properties.Resources;
    using MessageBox = System.Windows.Forms.MessageBox;
    using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
    using MessageBoxDefaultButton = System.Windows.Forms.MessageBoxDefaultButton;
    using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
    using MessageBoxOptions = System.Windows.Forms.MessageBoxOptions;
    using DialogResult = System.Windows.Forms.DialogResult;
    using KeyEventArgs = System.Windows.Forms.KeyEventArgs;
    using MouseEventArgs = System.Windows.Forms.MouseEventArgs;

    public class FrmSchedule : UserControl
    {
        #region Properties

        public event EventHandler ScheduleModified;

        private System.ComponentModel.IContainer components;

        private SchedulerStorage _schedulerStorage;

        private ModuleCommon.ScheduledType _addItemType;

        public ModuleCommon.ScheduledType AddItemType
        {
            set { _addItemType = value; }
        }

        public LocalBackboneServer LocalServer { get; set; }

        private DevExpress.Utils.ImageCollection _calendarImages;

        private bool _modified;

        private MainForm _moduleMainForm;

        private bool _mouseSelection;

        private SchedulerControl _schedulerControl;

        public bool Modified
        {
            get { return _modified; }
            set
            {
                _modified = value;
                ScheduleWasModified();
            }
        }

        public SchedulerControl SchedulerControl
        {
            get { return _schedulerControl; }
        }

        private bool _showWorkTime;

        public bool ShowWorkTime
        {
            get { return _showWorkTime; }
            set
            {
                _showWorkTime = value;
                UpdateWorkTimes();
            }
        }
        private const int CustomImagesCommandIndex = 6;
        private const int CustomImagesExceptionIndex = 1;
        private const int CustomImagesFileIndex = 4;
        private const int CustomImagesGalleryIndex = 5;
        private const int CustomImagesLayoutIndex = 3;
        private const int CustomImagesOccurenceIndex = 0;
        private const int CustomImagesPlayListIndex = 2;

        #endregion Properties

        public FrmSchedule(ImageCollection aptImages, LocalBackboneServer localServer, MainForm mainForm)
        {
            Visible = false;
            _moduleMainForm = mainForm;
            _addItemType=ModuleCommon.ScheduledType.Layout;
            try
            {
                InitializeComponent();
            }
            catch (Exception exception)
            {
            }

            LocalServer = localServer;
            _showWorkTime = true;
            _schedulerStorage.AppointmentsChanged += schedulerStorage_AppointmentsChanged;
            _schedulerStorage.AppointmentsDeleted += schedulerStorage_AppointmentsChanged;
            _schedulerStorage.AppointmentsInserted += schedulerStorage_AppointmentsChanged;
            _calendarImages = aptImages;

            _schedulerControl.GoToToday();
            _schedulerControl.Tag = SchedulerViewType.Day;

            _schedulerControl.ActiveViewChanging += _SchedulerControl_ActiveViewChanging;

            CreateItemLabelCollection();

            UpdateWorkTimes();
        }

        public void AddNewAppointment(SchedulerControl scheduleControl, string selectedItem)
        {
            Appointment appointment = _schedulerStorage.CreateAppointment(AppointmentType.Normal);
            appointment.Start = scheduleControl.SelectedInterval.Start;
            appointment.End = scheduleControl.SelectedInterval.End;
            var form = new frmSchedItem(LocalServer, _moduleMainForm, ModuleCommon.GetDefaultPath(_addItemType), scheduleControl, appointment, true, _addItemType);
            form.LookAndFeel.ParentLookAndFeel = _schedulerControl.LookAndFeel;
            form.ShowInTaskbar = false;
            form.Selection = selectedItem;
            form.ShowDialog();
            // We can safely remove deserialized appointment from
            // the SelectedAppointments collection at this point.
            if (appointment.Type == AppointmentType.Pattern)
            {
                if (scheduleControl.SelectedAppointments.Contains(appointment))
                {
                    scheduleControl.SelectedAppointments.Remove(appointment);
                }
            }
            scheduleControl.Refresh();
        }

        public void EditAppointment(SchedulerControl schedule, Appointment appointment)
        {
            bool alreadyModified = Modified;

            if (LocalServer == null)
            {
                MessageBox.Show(Schedule.Properties.Resources.DataServerHasNotBeenConnected + "\r\n" + 
                    Schedule.Properties.Resources.PleaseWaitForAValidDataServerConnection, 
                    Schedule.Properties.Resources.DataServerConnectionRequired, MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk);
                return;
            }

            bool editSeries = appointment.IsRecurring || _schedulerStorage.Appointments.IsNewAppointment(appointment);
            Appointment originalAppointment = appointment;
            if (_schedulerControl.SelectedAppointments != null && _schedulerControl.SelectedAppointments.Count > 0)
            {
                originalAppointment = _schedulerControl.SelectedAppointments[0];
            }

            if (editSeries)
            {
                if (appointment.IsRecurring)
                {
                    var frmAppt = new FrmOpenApt();
                    frmAppt.ShowInTaskbar = false;

                    DialogResult result = frmAppt.ShowDialog();
                    if (result == DialogResult.Cancel)
                    {
                        return;
                    }

                    editSeries = frmAppt.EditSeries;
                    if (!editSeries)
                    {
                        originalAppointment = _schedulerControl.SelectedAppointments[0];
                    }
                }
                else if (appointment.IsException)
                {
                    editSeries = false;
                }
            }

            if (originalAppointment.Start.TimeOfDay == TimeSpan.Zero && originalAppointment.End.TimeOfDay == TimeSpan.Zero)
                originalAppointment.AllDay = true;

            if (originalAppointment.CustomFields["ItemType"] != null)
            {
                _addItemType = (ModuleCommon.ScheduledType)(int)originalAppointment.CustomFields["ItemType"];
            }

            DialogResult appointmentResult = DialogResult.OK;
            var form = new frmSchedItem(LocalServer, _moduleMainForm, ModuleCommon.GetDefaultPath(_addItemType), schedule, originalAppointment,
                editSeries, _addItemType);
            form.LookAndFeel.ParentLookAndFeel = _schedulerControl.LookAndFeel;
            form.ShowInTaskbar = false;
            appointmentResult = form.ShowDialog();
            // We can safely remove deserialized appointment from
            // the SelectedAppointments collection at this point.
            if (originalAppointment.Type == AppointmentType.Pattern)
            {
                if (_schedulerControl.SelectedAppointments.Contains(originalAppointment))
                {
                    _schedulerControl.SelectedAppointments.Remove(originalAppointment);
                }
            }
            _schedulerControl.Refresh();
            if (appointmentResult == DialogResult.Cancel && !alreadyModified)
            {
                Modified = false;
            }
        }

        public void HandleWorkWeek(SchedulerViewType viewType, SchedulerViewBase view)
        {
            if (viewType == SchedulerViewType.WorkWeek)
            {
                ((WorkWeekView)view).ShowFullWeek = false;
                _schedulerControl.Tag = SchedulerViewType.WorkWeek;

                CommandManager.InvalidateRequerySuggested();
            }
            else if (viewType == SchedulerViewType.Week)
            {
                _schedulerControl.ActiveViewChanging -= _SchedulerControl_ActiveViewChanging;
                _schedulerControl.Tag = SchedulerViewType.Week;
                _schedulerControl.ActiveViewType = SchedulerViewType.WorkWeek;
                ((WorkWeekView)_schedulerControl.ActiveView).ShowFullWeek = true;
                _schedulerControl.ActiveViewChanging += _SchedulerControl_ActiveViewChanging;

                CommandManager.InvalidateRequerySuggested();
            }
        }

        private static void AddImageByIndex(AppointmentImageInfoCollection c, int index)
        {
            var info = new AppointmentImageInfo();
            info.ImageIndex = index;
            c.Add(info);
        }

        private void CopyItem(object sender, EventArgs e)
        {
            ApplicationCommands.Copy.Execute(null, _moduleMainForm);
        }

        private void CreateItemLabelCollection()
        {
            _schedulerStorage.Appointments.Labels.Clear();
            _schedulerStorage.Appointments.Labels.Add(new AppointmentLabel(Color.FromArgb(255, 119, 186, 148),
                Localized.GetCommonString(Localized.MoxieCommon.None), "6"));
            _schedulerStorage.Appointments.Labels.Add(new AppointmentLabel(Color.FromArgb(255, 193, 211, 229),
                Localized.GetCommonString(Localized.MoxieCommon.Important), "7"));
            _schedulerStorage.Appointments.Labels.Add(new AppointmentLabel(Color.FromArgb(255, 234, 194, 130),
                Localized.GetCommonString(Localized.MoxieCommon.Media), "5"));
        }

        private void CreateMenuRightClickViews(SchedulerPopupMenu menu)
        {
            if (menu.Id == SchedulerMenuItemId.RulerMenu)
            {
                menu.CloseUp += RulerView_CloseUp;
            }

            var viewsMenu = menu.GetPopupMenuById(SchedulerMenuItemId.SwitchViewMenu) as SchedulerPopupMenu;

            if (viewsMenu != null)
            {
                viewsMenu.Caption = Resources.ChangeCalendarViewTo;
                viewsMenu.RemoveMenuItem(SchedulerMenuItemId.SwitchToDayView);
                viewsMenu.RemoveMenuItem(SchedulerMenuItemId.SwitchToWeekView);
                viewsMenu.RemoveMenuItem(SchedulerMenuItemId.SwitchToWorkWeekView);
                viewsMenu.RemoveMenuItem(SchedulerMenuItemId.SwitchToMonthView);
                viewsMenu.RemoveMenuItem(SchedulerMenuItemId.SwitchToTimelineView);
            }

            var dayViewMenu = new SchedulerMenuItem(Resources.Day, MenuViewChange);
            dayViewMenu.Tag = SchedulerViewType.Day;
            viewsMenu.Items.Add(dayViewMenu);
            var workweekViewMenu = new SchedulerMenuItem(Resources.WorkWeek, MenuViewChange);
            workweekViewMenu.Tag = SchedulerViewType.WorkWeek;
            viewsMenu.Items.Add(workweekViewMenu);
            var weekViewMenu = new SchedulerMenuItem(Resources.Week, MenuViewChange);
            weekViewMenu.Tag = SchedulerViewType.Week;
            viewsMenu.Items.Add(weekViewMenu);
            var monthViewMenu = new SchedulerMenuItem(Resources.Month, MenuViewChange);
            monthViewMenu.Tag = SchedulerViewType.Month;
            viewsMenu.Items.Add(monthViewMenu);
        }

        private void RulerView_CloseUp(object sender, EventArgs e)
        {
            var menu = sender as SchedulerPopupMenu;

            if (menu != null)
            {
                menu.CloseUp -= RulerView_CloseUp;
            }

            var viewType = (SchedulerViewType)_schedulerControl.Tag;

            switch (viewType)
            {
                case SchedulerViewType.Day:
                    SetViewsTimeScale(_schedulerControl.DayView.TimeScale);
                    break;
                case SchedulerViewType.WorkWeek:
                case SchedulerViewType.Week:
                    SetViewsTimeScale(_schedulerControl.WorkWeekView.TimeScale);
                    break;
                default:
                    break;
            }
        }

        private void SetViewsTimeScale(TimeSpan timeScale)
        {
            _schedulerControl.DayView.TimeScale = timeScale;
            _schedulerControl.WorkWeekView.TimeScale = timeScale;
        }

        private void CutItem(object sender, EventArgs e)
        {
            ApplicationCommands.Cut.Execute(null, _moduleMainForm);
        }

        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(FrmSchedule));
            SchedulerColorSchema schedulerColorSchema1 = new SchedulerColorSchema();
            TimeRuler timeRuler1 = new TimeRuler();
            _schedulerControl = new SchedulerControl();
            _schedulerStorage = new SchedulerStorage(components);
            imageList1 = new System.Windows.Forms.ImageList(components);
            ((System.ComponentModel.ISupportInitialize)(_schedulerControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(_schedulerStorage)).BeginInit();
            SuspendLayout();
            // 
            // _schedulerControl
            // 
            _schedulerControl.Appearance.Selection.BackColor = ((System.Drawing.Color)(resources.GetObject("_schedulerControl.Appearance.Selection.BackColor")));
            _schedulerControl.Appearance.Selection.Options.UseBackColor = true;
            resources.ApplyResources(_schedulerControl, "_schedulerControl");
            _schedulerControl.LookAndFeel.SkinName = "Office 2013";
            _schedulerControl.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.UltraFlat;
            _schedulerControl.LookAndFeel.UseDefaultLookAndFeel = false;
            _schedulerControl.Name = "_schedulerControl";
            _schedulerControl.OptionsBehavior.ShowRemindersForm = false;
            _schedulerControl.OptionsCustomization.AllowAppointmentConflicts = AppointmentConflictsMode.Forbidden;
            _schedulerControl.OptionsCustomization.AllowAppointmentCopy = UsedAppointmentType.NonRecurring;
            _schedulerControl.OptionsCustomization.AllowAppointmentDragBetweenResources = UsedAppointmentType.None;
            _schedulerControl.OptionsCustomization.AllowInplaceEditor = UsedAppointmentType.None;
            _schedulerControl.OptionsView.ToolTipVisibility = ToolTipVisibility.Never;
            schedulerColorSchema1.Cell = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            schedulerColorSchema1.CellBorder = System.Drawing.Color.Silver;
            schedulerColorSchema1.CellBorderDark = System.Drawing.Color.Silver;
            schedulerColorSchema1.CellLight = System.Drawing.Color.White;
            schedulerColorSchema1.CellLightBorder = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            schedulerColorSchema1.CellLightBorderDark = System.Drawing.Color.Silver;
            _schedulerControl.ResourceColorSchemas.Add(schedulerColorSchema1);
            _schedulerControl.ResourceNavigator.Visibility = ResourceNavigatorVisibility.Always;
            _schedulerControl.Start = new System.DateTime(2007, 10, 22, 0, 0, 0, 0);
            _schedulerControl.Storage = _schedulerStorage;
            _schedulerControl.Views.DayView.AppointmentDisplayOptions.EndTimeVisibility = AppointmentTimeVisibility.Never;
            _schedulerControl.Views.DayView.AppointmentDisplayOptions.StartTimeVisibility = AppointmentTimeVisibility.Never;
            _schedulerControl.Views.DayView.AppointmentDisplayOptions.StatusDisplayType = AppointmentStatusDisplayType.Never;
            _schedulerControl.Views.DayView.AppointmentDisplayOptions.TimeDisplayType = AppointmentTimeDisplayType.Clock;
            _schedulerControl.Views.DayView.NavigationButtonVisibility = NavigationButtonVisibility.Never;
            _schedulerControl.Views.DayView.ShowAllDayArea = false;
            _schedulerControl.Views.DayView.TimeRulers.Add(timeRuler1);
            _schedulerControl.Views.DayView.TimeSlots.Add(new TimeSlot(TimeSpan.Parse("01:00:00"), "60 Minutes",
                    "6&0 Minutes"));
            _schedulerControl.Views.DayView.TimeSlots.Add(new TimeSlot(TimeSpan.Parse("00:30:00"), "30 Minutes",
                    "&30 Minutes"));
            _schedulerControl.Views.DayView.TimeSlots.Add(new TimeSlot(TimeSpan.Parse("00:15:00"), "15 Minutes",
                    "&15 Minutes"));
            _schedulerControl.Views.DayView.TimeSlots.Add(new TimeSlot(TimeSpan.Parse("00:10:00"), "10 Minutes",
                    "10 &Minutes"));
            _schedulerControl.Views.DayView.TimeSlots.Add(new TimeSlot(TimeSpan.Parse("00:05:00"), "5 Minutes",
                    "&5 Minutes"));
            _schedulerControl.Views.DayView.TimeSlots.Add(new TimeSlot(TimeSpan.Parse("00:01:00"), "1 Minute",
                    "&1 Minute"));
            _schedulerControl.Views.GanttView.Enabled = false;
            _schedulerControl.Views.MonthView.AppointmentDisplayOptions.EndTimeVisibility = AppointmentTimeVisibility.Never;
            _schedulerControl.Views.MonthView.AppointmentDisplayOptions.StartTimeVisibility = AppointmentTimeVisibility.Never;
            _schedulerControl.Views.MonthView.AppointmentDisplayOptions.TimeDisplayType = AppointmentTimeDisplayType.Clock;
            _schedulerControl.Views.MonthView.NavigationButtonVisibility = NavigationButtonVisibility.Never;
            _schedulerControl.Views.WorkWeekView.AppointmentDisplayOptions.EndTimeVisibility = AppointmentTimeVisibility.Never;
            _schedulerControl.Views.WorkWeekView.AppointmentDisplayOptions.ShowReminder = false;
            _schedulerControl.Views.WorkWeekView.AppointmentDisplayOptions.SnapToCellsMode = AppointmentSnapToCellsMode.Never;
            _schedulerControl.Views.WorkWeekView.AppointmentDisplayOptions.StartTimeVisibility = AppointmentTimeVisibility.Never;
            _schedulerControl.Views.WorkWeekView.AppointmentDisplayOptions.StatusDisplayType = AppointmentStatusDisplayType.Never;
            _schedulerControl.Views.WorkWeekView.AppointmentDisplayOptions.TimeDisplayType = AppointmentTimeDisplayType.Clock;
            _schedulerControl.Views.WorkWeekView.NavigationButtonVisibility = NavigationButtonVisibility.Never;
            _schedulerControl.Views.WorkWeekView.TimeRulers.Add(timeRuler1);
            _schedulerControl.Views.WorkWeekView.TimeSlots.Add(new TimeSlot(TimeSpan.Parse("01:00:00"),
                    Resources.Minutes60, Resources.Minutes60Menu));
            _schedulerControl.Views.WorkWeekView.TimeSlots.Add(new TimeSlot(TimeSpan.Parse("00:30:00"),
                    Resources.Minutes30, Resources.Minutes30Menu));
            _schedulerControl.Views.WorkWeekView.TimeSlots.Add(new TimeSlot(TimeSpan.Parse("00:15:00"),
                    Resources.Minutes15, Resources.Minutes15Menu));
            _schedulerControl.Views.WorkWeekView.TimeSlots.Add(new TimeSlot(TimeSpan.Parse("00:10:00"),
                    Resources.Minutes10, Resources.Minutes10Menu));
            _schedulerControl.Views.WorkWeekView.TimeSlots.Add(new TimeSlot(TimeSpan.Parse("00:05:00"),
                    Resources.Minutes5, Resources.Minutes5Menu));
            _schedulerControl.Views.WorkWeekView.TimeSlots.Add(new TimeSlot(TimeSpan.Parse("00:01:00"),
                    Resources.Minutes1, Resources.Minutes1Menu));
            _schedulerControl.VisibleIntervalChanged += _SchedulerControl_VisibleIntervalChanged;
            _schedulerControl.ActiveViewChanged += _SchedulerControl_ActiveViewChanged;
            _schedulerControl.InitAppointmentImages += _SchedulerControl_InitAppointmentImages;
            _schedulerControl.AllowAppointmentConflicts += _SchedulerControl_AllowAppointmentConflicts;
            _schedulerControl.PreparePopupMenu += _SchedulerControl_PreparePopupMenu;
            _schedulerControl.GotoDateFormShowing += _SchedulerControl_GotoDateFormShowing;
            _schedulerControl.EditAppointmentFormShowing += _SchedulerControl_EditAppointmentFormShowing;
            _schedulerControl.DeleteRecurrentAppointmentFormShowing += _SchedulerControl_DeleteRecurrentAppointmentFormShowing;
            _schedulerControl.CustomDrawAppointment += _SchedulerControl_CustomDrawAppointment;
            _schedulerControl.KeyDown += _SchedulerControl_KeyDown;
            _schedulerControl.KeyPress += _SchedulerControl_KeyPress;
            _schedulerControl.MouseDown += _SchedulerControl_MouseDown;
            _schedulerControl.MouseEnter += _SchedulerControl_MouseEnter;
            _schedulerControl.MouseUp += _SchedulerControl_MouseUp;
            // 
            // _schedulerStorage
            // 
            _schedulerStorage.Appointments.CustomFieldMappings.Add(new AppointmentCustomFieldMapping("AppointmentGuid", "AppointmentGuid", FieldValueType.String));
            _schedulerStorage.Appointments.CustomFieldMappings.Add(new AppointmentCustomFieldMapping("ItemGuid", "ItemGuid", FieldValueType.String));
            _schedulerStorage.Appointments.CustomFieldMappings.Add(new AppointmentCustomFieldMapping("ItemType", "ItemType", FieldValueType.Integer));
            _schedulerStorage.Appointments.Labels.Add(new AppointmentLabel(Color.FromArgb(193, 211, 229), "Layout", "&None"));
            _schedulerStorage.Appointments.Labels.Add(new AppointmentLabel(Color.FromArgb(255, 194, 190), "Important", "&Important"));
            _schedulerStorage.Appointments.Labels.Add(new AppointmentLabel(Color.FromArgb(168, 213, 255), "Business", "&Business"));
            _schedulerStorage.Appointments.Labels.Add(new AppointmentLabel(Color.FromArgb(193, 244, 156), "Playlist", "&Personal"));
            _schedulerStorage.Appointments.Labels.Add(new AppointmentLabel(Color.FromArgb(243, 228, 199), "Vacation", "&Vacation"));
            _schedulerStorage.Appointments.Labels.Add(new AppointmentLabel(Color.FromArgb(244, 206, 147), "Must Attend", "Must &Attend"));
            _schedulerStorage.Appointments.Labels.Add(new AppointmentLabel(Color.FromArgb(199, 244, 255), "Travel Required", "&Travel Required"));
            _schedulerStorage.Appointments.Labels.Add(new AppointmentLabel(Color.FromArgb(234, 194, 130), "Media", "&Needs Preparation"));
            _schedulerStorage.Appointments.Labels.Add(new AppointmentLabel(Color.FromArgb(224, 207, 233), "Birthday", "&Birthday"));
            _schedulerStorage.Appointments.Labels.Add(new AppointmentLabel(Color.FromArgb(141, 233, 223), "Anniversary", "&Anniversary"));
            _schedulerStorage.Appointments.Labels.Add(new AppointmentLabel(Color.FromArgb(255, 247, 165), "Phone Call", "Phone &Call"));
            // 
            // imageList1
            // 
            imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            imageList1.TransparentColor = System.Drawing.Color.Transparent;
            imageList1.Images.SetKeyName(0, "Copy_Small_96.png");
            imageList1.Images.SetKeyName(1, "Cut_Small_96.png");
            imageList1.Images.SetKeyName(2, "Paste_Small_96.png");
            imageList1.Images.SetKeyName(3, "Properties_Small_96.png");
            imageList1.Images.SetKeyName(4, "Delete_Small_96.png");
            imageList1.Images.SetKeyName(5, "FolderOpen_Small_96.png");
            // 
            // FrmSchedule
            // 
            BorderStyle = BorderStyle.FixedSingle;
            Controls.Add(_schedulerControl);
            DoubleBuffered = true;
            Name = "FrmSchedule";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(_schedulerControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(_schedulerStorage)).EndInit();
            ResumeLayout(false);

        }

        private void MenuViewChange(object sender, EventArgs e)
        {
            if (sender is SchedulerMenuItem)
            {
                var item = (SchedulerMenuItem)sender;
                var tag = item.Tag as SchedulerViewType?;

                if (tag == null)
                {
                    return;
                }

                var viewType = (SchedulerViewType)item.Tag;

                switch (viewType)
                {
                    case SchedulerViewType.Day:
                        _schedulerControl.ActiveViewType = SchedulerViewType.Day;
                        break;
                    case SchedulerViewType.Month:
                        _schedulerControl.ActiveViewType = SchedulerViewType.Month;
                        break;
                    case SchedulerViewType.Week:
                        _schedulerControl.ActiveViewType = SchedulerViewType.Week;

                        _schedulerControl.Tag = SchedulerViewType.Week;
                        break;
                    
                    default:
                        _schedulerControl.ActiveViewType = SchedulerViewType.WorkWeek;
                        _schedulerControl.Tag = SchedulerViewType.WorkWeek;
                        ((WorkWeekView)_schedulerControl.ActiveView).ShowFullWeek = false;
                        break;
                }

                CommandManager.InvalidateRequerySuggested();
            }
        }

        private void OpenItem(object sender, EventArgs e)
        {
            SchedulerCommands.OpenMoxieItem.Execute(null, _moduleMainForm);
        }

        private void PasteItem(object sender, EventArgs e)
        {
            ApplicationCommands.Paste.Execute(null, _moduleMainForm);
        }

        private void PropertiesItem(object sender, EventArgs e)
        {
            ApplicationCommands.Properties.Execute(null, _moduleMainForm);
        }

        private bool locked = false;
        private DXMenuCheckItem _menuTimeSpan60;
        private DXMenuCheckItem _menuTimeSpan30;
        private DXMenuCheckItem _menuTimeSpan15;
        private DXMenuCheckItem _menuTimeSpan10;
        private DXMenuCheckItem _menuTimeSpan5;
        private DXMenuCheckItem _menuTimeSpan1;
        private bool deleteCancel;
        private ImageList imageList1;

        private void RulerTimeSpanChanged(object sender, EventArgs e)
        {
            if (locked)
            {
                return;
            }

            locked = true;

            try
            {
                var item = (DevExpress.Utils.Menu.DXMenuCheckItem)sender;

                if (item == null || !(item.Tag is TimeSpan))
                {
                    return;
                }

                var viewType = (SchedulerViewType)_schedulerControl.Tag;

                if (viewType == SchedulerViewType.Month || viewType == SchedulerViewType.Timeline)
                {
                    return;
                }
                _menuTimeSpan60.Checked = false;
                _menuTimeSpan30.Checked = false;
                _menuTimeSpan15.Checked = false;
                _menuTimeSpan10.Checked = false;
                _menuTimeSpan5.Checked = false;
                _menuTimeSpan1.Checked = false;
                item.Checked = true;
                SetViewsTimeScale((TimeSpan)item.Tag);

            }
            finally
            {
                UpdateBindings();
                locked = false;
            }
        }

        private void schedulerStorage_AppointmentsChanged(object sender, PersistentObjectsEventArgs e)
        {
            Modified = true;
            foreach (object obj1 in e.Objects)
            {
                var appointment = obj1 as Appointment;
                if (appointment != null)
                    frmSchedItem.SetupAppointmentSubject(appointment);
            }

            UpdateBindings();
        }

        private void ScheduleWasModified()
        {
            if (ScheduleModified != null)
            {
                ScheduleModified(this, new EventArgs());
            }
        }

        private void SetNotRecurrentAppointmentImages(AppointmentImageInfoCollection c, Appointment apt)
        {
            if (apt.LabelId + CustomImagesPlayListIndex <= CustomImagesCommandIndex)
            {
                AddImageByIndex(c, apt.LabelId + CustomImagesPlayListIndex);
            }
        }

        private void SetRecurrentAppointmentImages(AppointmentImageInfoCollection c, bool isException)
        {
            if (isException)
            {
                AddImageByIndex(c, CustomImagesExceptionIndex);
            }
            else
            {
                AddImageByIndex(c, CustomImagesOccurenceIndex);
            }
        }

        private void UpdateBindings()
        {
            // Update the state of commands in an immediate manner
            CommandManager.InvalidateRequerySuggested();
        }

        private void UpdateWorkTimes()
        {
            if (_schedulerControl != null)
            {
                if (_showWorkTime)
                {
                    _schedulerControl.Views.DayView.WorkTime = new TimeOfDayInterval(TimeSpan.FromHours(9), TimeSpan.FromHours(17));
                    _schedulerControl.Views.WorkWeekView.WorkTime = new TimeOfDayInterval(TimeSpan.FromHours(9), TimeSpan.FromHours(17));
                }
                else
                {
                    _schedulerControl.Views.DayView.WorkTime = TimeOfDayInterval.Empty;
                    _schedulerControl.Views.WorkWeekView.WorkTime = TimeOfDayInterval.Empty;
                }
                _schedulerControl.ActiveView.LayoutChanged();
            }
        }

        private void _SchedulerControl_ActiveViewChanged(object sender, EventArgs e)
        {
            if (_schedulerControl.ActiveView.Type == SchedulerViewType.Month)
            {
                _schedulerControl.OptionsCustomization.AllowAppointmentDrag = UsedAppointmentType.None;
            }
            else
            {
                _schedulerControl.OptionsCustomization.AllowAppointmentDrag = UsedAppointmentType.Custom;
            }
        }

        private void _SchedulerControl_ActiveViewChanging(object sender, ActiveViewChangingEventArgs e)
        {
            if (e.NewView.Type == SchedulerViewType.Week)
            {
                e.Cancel = true;
            }

            _schedulerControl.Tag = e.NewView.Type;
            HandleWorkWeek(e.NewView.Type, e.NewView);
            UpdateBindings();
        }

        private void _SchedulerControl_AllowAppointmentConflicts(object sender, AppointmentConflictEventArgs e)
        {
            if (e.Conflicts.Count > 0)
            {
                for (int i = 0; i < e.Conflicts.Count; i++)
                {
                }
            }
        }



        private void _SchedulerControl_CustomDrawAppointment(object sender, CustomDrawObjectEventArgs e)
        {
            var vi = e.ObjectInfo as DevExpress.XtraScheduler.Drawing.AppointmentViewInfo;
            if (vi == null)
                return;

            if (!vi.Appointment.AllDay)
                return;

            System.Drawing.Rectangle stringBounds = System.Drawing.Rectangle.Inflate(e.Bounds, -2, -2);
            vi.Appearance.DrawString(e.Cache, vi.DisplayText, stringBounds,
                vi.Appearance.TextOptions.GetStringFormat(TextOptions.DefaultOptionsCenteredWithEllipsis));
            e.Handled = true;
        }

        private void _SchedulerControl_DeleteRecurrentAppointmentFormShowing(object sender, DeleteRecurrentAppointmentFormEventArgs e)
        {
            var form = new FrmDeleteSeries(e.Appointment.Subject, (_schedulerControl.Tag == "Cut") ? false : true);
            e.DialogResult = form.ShowDialog();
            deleteCancel = false;
            if (e.DialogResult == DialogResult.OK)
            {
                if (form.DeleteSeries)
                {
                    e.QueryResult = RecurrentAppointmentAction.Series;
                }
                else
                {
                    e.QueryResult = RecurrentAppointmentAction.Occurrence;
                }
            }
            else
            {
                e.QueryResult = RecurrentAppointmentAction.Cancel;
                deleteCancel = true;
            }
            e.Handled = true;
        }

        private void _SchedulerControl_EditAppointmentFormShowing(object sender, AppointmentFormEventArgs e)
        {
            e.Handled = true;
            EditAppointment((SchedulerControl)(sender), e.Appointment);
        }

        private void _SchedulerControl_GotoDateFormShowing(object sender, GotoDateFormEventArgs e)
        {
            int viewIndex = 0;
            switch (_schedulerControl.ActiveViewType)
            {
                case SchedulerViewType.Day:
                    viewIndex = 0;
                    break;
                case SchedulerViewType.Gantt:
                    break;
                case SchedulerViewType.Month:
                    viewIndex = 3;
                    break;
                case SchedulerViewType.WorkWeek:
                    if (((WorkWeekView)_schedulerControl.ActiveView).ShowFullWeek)
                    {
                        viewIndex = 2;
                    }
                    else
                    {
                        viewIndex = 1;
                    }
                    break;
                default:
                    viewIndex = 0;
                    break;
            }
            var form = new FrmGoToDate(e.Date, viewIndex);
            e.DialogResult = form.ShowDialog();
            if (e.DialogResult == DialogResult.OK)
            {
                e.Date = form.Date;
                viewIndex = form.ViewIndex;
                if (viewIndex == 0)
                {
                    e.SchedulerViewType = SchedulerViewType.Day;
                }
                else if (viewIndex == 1)
                {
                    e.SchedulerViewType = SchedulerViewType.WorkWeek;
                    _schedulerControl.Tag = SchedulerViewType.WorkWeek;
                    ((WorkWeekView)_schedulerControl.ActiveView).ShowFullWeek = false;
                }
                else if (viewIndex == 2)
                {
                    e.SchedulerViewType = SchedulerViewType.Week;
                    _schedulerControl.Tag = SchedulerViewType.Week;
                }
                else
                {
                    e.SchedulerViewType = SchedulerViewType.Month;
                }

                CommandManager.InvalidateRequerySuggested();
            }
            e.DialogResult = DialogResult.OK;
            e.Handled = true;
        }

        private void _SchedulerControl_InitAppointmentImages(object sender, AppointmentImagesEventArgs e)
        {
            AppointmentImageInfoCollection c = e.ImageInfoList;
            // Clear the previous content of the collection
            c.Clear();
            c.Images = _calendarImages;
            // Set custom images depending on recurrence and label
            if (e.Appointment.IsRecurring)
            {
                SetRecurrentAppointmentImages(c, e.Appointment.IsException);
            }
            SetNotRecurrentAppointmentImages(c, e.Appointment);

        }

        private void _SchedulerControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control)
            {
                if (e.KeyValue == 67)
                {
                    // Ctrl + c
                    ApplicationCommands.Copy.Execute(null, _moduleMainForm);
                }
                if (e.KeyValue == 86)
                {
                    // Ctrl + v
                    ApplicationCommands.Paste.Execute(null, _moduleMainForm);
                }
                if (e.KeyValue == 88)
                {
                    // Ctrl + x
                    ApplicationCommands.Cut.Execute(null, _moduleMainForm);
                }
                if (e.KeyValue == 83)
                {
                    // Ctrl + s or Ctrl + shft + s
                    if (e.Shift)
                    {
                        ApplicationCommands.SaveAs.Execute(null, _moduleMainForm);
                    }
                    else
                    {
                        ApplicationCommands.Save.Execute(null, _moduleMainForm);
                    }
                }
                if (e.KeyValue == 79)
                {
                    // Ctrl + o
                    ApplicationCommands.Open.Execute(null, _moduleMainForm);
                }
                if (e.KeyValue == 78)
                {
                    // Ctrl + n
                    ApplicationCommands.New.Execute(null, _moduleMainForm);
                }
            }
            else
            {
                if (e.KeyValue == 112)
                {
                    // F1
                    ApplicationCommands.Help.Execute(null, _moduleMainForm);
                }
                if (e.KeyCode == Keys.Delete)
                {
                    if (!deleteCancel)
                        ApplicationCommands.Delete.Execute(null, _moduleMainForm);
                    deleteCancel = false;
                }
                if (e.Alt && e.KeyCode == Keys.Return)
                {
                    // Alt + Enter
                    ApplicationCommands.Properties.Execute(null, _moduleMainForm);
                }

            }
        }

        private void _SchedulerControl_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == 13)
            {
                var control = sender as SchedulerControl;
                if (control.SelectedInterval != null && control.SelectedAppointments.Count == 0
                    && control.SelectedInterval.Start != control.SelectedInterval.End)
                {
                    AddNewAppointment(control, string.Empty);
                }
            }
        }

        private void _SchedulerControl_MouseDown(object sender, MouseEventArgs e)
        {
            _mouseSelection = false;
            UpdateBindings();
            if (e.Button == MouseButtons.Right)
            {
                var c = sender as SchedulerControl;
                var mousePt = e.Location;
                SchedulerHitInfo hi = _schedulerControl.ActiveView.ViewInfo.CalcHitInfo(mousePt, true);

                if (hi.HitTest.ToString().Equals("Ruler"))
                {
                    return;
                }
                // Do not clear selection for Appointments
                AppointmentBaseCollection selectedAppts = c.SelectedAppointments.GetAppointments(hi.ViewInfo.Interval);
                if (selectedAppts.Count == 0)
                {
                    _schedulerControl.ActiveView.SetSelection(hi.ViewInfo.Interval, hi.ViewInfo.Resource);
                }
            }
        }

        private void _SchedulerControl_MouseEnter(object sender, EventArgs e)
        {
            Cursor = System.Windows.Forms.Cursors.Arrow;
        }

        private void _SchedulerControl_MouseUp(object sender, MouseEventArgs e)
        {
            if (_mouseSelection)
            {
                _mouseSelection = false;
                var control = sender as SchedulerControl;
                if (control.SelectedInterval != null && control.SelectedAppointments.Count == 0 && control.SelectedInterval.Start != control.SelectedInterval.End)
                {
                    AddNewAppointment(control, string.Empty);
                }
            }
        }

        private void _SchedulerControl_PreparePopupMenu(object sender, PreparePopupMenuEventArgs e)
        {
            SchedulerMenuItem recurreneApptItem = e.Menu.GetMenuItemById(SchedulerMenuItemId.RestoreOccurrence);
            if (recurreneApptItem != null)
            {
                recurreneApptItem.Caption = Resources.RestoreToSeries;
            }

            SchedulerMenuItem item = e.Menu.GetMenuItemById(SchedulerMenuItemId.EditSeries);
            if (item != null)
            {
                item.Caption = Resources.OpenItem;
            }

            SchedulerMenuItem deleteItem = e.Menu.GetMenuItemById(SchedulerMenuItemId.DeleteAppointment);
            if (deleteItem != null)
            {
                deleteItem.Image = imageList1.Images[4];
            }

            SchedulerMenuItem newItem = e.Menu.GetMenuItemById(SchedulerMenuItemId.OpenAppointment);
            if (newItem != null)
            {
                newItem.Caption = Resources.OpenItem;
            }

            if (e.Menu.Id == SchedulerMenuItemId.RulerMenu)
            {
                e.Menu.CloseUp += Menu_CloseUp;
            }

            if (e.Menu.Id == SchedulerMenuItemId.DefaultMenu || e.Menu.Id == SchedulerMenuItemId.RulerMenu)
            {
                DXMenuItem addItem = e.Menu.GetMenuItemById( SchedulerMenuItemId.NewAppointment);
                
                if (addItem != null)
                {
                    addItem.Caption = Resources.NewItem;
                }

                DXMenuItem gotoTodayItem = e.Menu.GetMenuItemById(SchedulerMenuItemId.GotoToday);
                
                if (gotoTodayItem != null)
                {
                    gotoTodayItem.Caption = Resources.GoToToday;
                }

                DXMenuItem gotoDateItem = e.Menu.GetMenuItemById(SchedulerMenuItemId.GotoDate);

                if (gotoDateItem != null)
                {
                    gotoDateItem.Caption = Resources.GoToDate;
                }
                e.Menu.RemoveMenuItem(SchedulerMenuItemId.NewRecurringAppointment);
                e.Menu.RemoveMenuItem(SchedulerMenuItemId.NewRecurringEvent);
                e.Menu.RemoveMenuItem(SchedulerMenuItemId.NewAllDayEvent);

                var pasteItem = new DXMenuItem(Resources.CommandPaste, PasteItem,
                    imageList1.Images[2]);
                ((DXSubMenuItem)e.Menu).Items.Insert(1, pasteItem);
                CreateMenuRightClickViews(e.Menu);

                if (e.Menu.Id == SchedulerMenuItemId.RulerMenu)
                {
                    DXMenuItem ruler = e.Menu.GetMenuItemById(SchedulerMenuItemId.CustomizeTimeRuler);

                    if (ruler != null)
                    {
                        ruler.Caption = Resources.CustomizeTimeRuler;
                    }
                }
                else
                {
                    if (_menuTimeSpan60 == null)
                    {
                        _menuTimeSpan60 = new DXMenuCheckItem(Resources.Minutes60Menu, false, null,
                            RulerTimeSpanChanged);
                        _menuTimeSpan60.Tag = new TimeSpan(1, 0, 0);
                    }
                    _menuTimeSpan60.BeginGroup = true;
                    ((DXSubMenuItem)e.Menu).Items.Add(_menuTimeSpan60);

                    if (_menuTimeSpan30 == null)
                    {
                        _menuTimeSpan30 = new DXMenuCheckItem(Resources.Minutes30Menu, false, null,
                            RulerTimeSpanChanged);
                        _menuTimeSpan30.Tag = new TimeSpan(0, 30, 0);
                    }
                    ((DXSubMenuItem)e.Menu).Items.Add(_menuTimeSpan30);

                    if (_menuTimeSpan15 == null)
                    {
                        _menuTimeSpan15 = new DXMenuCheckItem(Resources.Minutes15Menu, false, null,
                            RulerTimeSpanChanged);
                        _menuTimeSpan15.Tag = new TimeSpan(0, 15, 0);
                    }
                    ((DXSubMenuItem)e.Menu).Items.Add(_menuTimeSpan15);

                    if (_menuTimeSpan10 == null)
                    {
                        _menuTimeSpan10 = new DXMenuCheckItem(Resources.Minutes10Menu, false, null,
                            RulerTimeSpanChanged);
                        _menuTimeSpan10.Tag = new TimeSpan(0, 10, 0);
                    }
                    ((DXSubMenuItem)e.Menu).Items.Add(_menuTimeSpan10);

                    if (_menuTimeSpan5 == null)
                    {
                        _menuTimeSpan5 = new DXMenuCheckItem(Resources.Minutes5Menu, false, null,
                            RulerTimeSpanChanged);
                        _menuTimeSpan5.Tag = new TimeSpan(0, 5, 0);
                    }
                    ((DXSubMenuItem)e.Menu).Items.Add(_menuTimeSpan5);

                    if (_menuTimeSpan1 == null)
                    {
                        _menuTimeSpan1 = new DXMenuCheckItem(Resources.Minutes1Menu, false, null,
                            RulerTimeSpanChanged);
                        _menuTimeSpan1.Tag = new TimeSpan(0, 1, 0);
                    }
                    ((DXSubMenuItem)e.Menu).Items.Add(_menuTimeSpan1);

                    SetCurrentViewsRulerTimeSpanCheckedSetting();
                }
            }
            else if (e.Menu.Id == SchedulerMenuItemId.AppointmentMenu)
            {
                e.Menu.RemoveMenuItem(SchedulerMenuItemId.OpenAppointment);
                e.Menu.RemoveMenuItem(SchedulerMenuItemId.EditSeries);

                var cutItem = new DXMenuItem(Resources.CommandCut, CutItem, imageList1.Images[1]);
                ((DXSubMenuItem)e.Menu).Items.Insert(0, cutItem);

                var copyItem = new DXMenuItem(Resources.CommandCopy, CopyItem, imageList1.Images[0]);
                ((DXSubMenuItem)e.Menu).Items.Insert(1, copyItem);

                if (_schedulerControl.SelectedAppointments.Count == 1)
                {
                    // Add Open in Module and Properties
                    DXMenuItem openItem = new DXMenuItem(Resources.OpenInModule, OpenItem,
                        imageList1.Images[5]);
                    ((DXSubMenuItem)e.Menu).Items.Insert(2, openItem);
                    Appointment a = _schedulerControl.SelectedAppointments[0];
                    if (a != null && a.CustomFields["ItemType"] != null)
                    {
                        int itemType = (int)a.CustomFields["ItemType"];
                        openItem.Enabled = !(itemType == (int)ModuleCommon.ScheduledType.Playlist);
                    }
                    var propertiesItem = new DXMenuItem(Resources.CommandProperties, PropertiesItem,
                        imageList1.Images[3]);
                    ((DXSubMenuItem)e.Menu).Items.Insert(2, propertiesItem);
                }
                DXMenuItem deleteApptItem = e.Menu.GetMenuItemById(SchedulerMenuItemId.DeleteAppointment);
                
                if (deleteApptItem != null)
                {
                    deleteApptItem.Caption = Localized.GetCommonString(Localized.MoxieCommon.Delete);
                }

                e.Menu.RemoveMenuItem(SchedulerMenuItemId.LabelSubMenu);
                e.Menu.RemoveMenuItem(SchedulerMenuItemId.StatusSubMenu);
            }
        }

        private void Menu_CloseUp(object sender, EventArgs e)
        {
            UpdateBindings();
        }

        private void SetCurrentViewsRulerTimeSpanCheckedSetting()
        {
            if (locked)
            {
                return;
            }

            try
            {
                locked = true;

                var viewType = (SchedulerViewType)_schedulerControl.Tag;

                if (viewType == SchedulerViewType.Month || viewType == SchedulerViewType.Timeline)
                {
                    _menuTimeSpan60.Checked = false;
                    _menuTimeSpan30.Checked = false;
                    _menuTimeSpan15.Checked = false;
                    _menuTimeSpan10.Checked = false;
                    _menuTimeSpan5.Checked = false;
                    _menuTimeSpan1.Checked = false;
                    _menuTimeSpan60.Enabled = false;
                    _menuTimeSpan30.Enabled = false;
                    _menuTimeSpan15.Enabled = false;
                    _menuTimeSpan10.Enabled = false;
                    _menuTimeSpan5.Enabled = false;
                    _menuTimeSpan1.Enabled = false;
                    return;
                }
                

                _menuTimeSpan60.Enabled = true;
                _menuTimeSpan30.Enabled = true;
                _menuTimeSpan15.Enabled = true;
                _menuTimeSpan10.Enabled = true;
                _menuTimeSpan5.Enabled = true;
                _menuTimeSpan1.Enabled = true;

                _menuTimeSpan60.Checked = _schedulerControl.DayView.TimeScale.TotalMinutes == 60;
                _menuTimeSpan30.Checked = _schedulerControl.DayView.TimeScale.Minutes == 30;
                _menuTimeSpan15.Checked = _schedulerControl.DayView.TimeScale.Minutes == 15;
                _menuTimeSpan10.Checked = _schedulerControl.DayView.TimeScale.Minutes == 10;
                _menuTimeSpan5.Checked = _schedulerControl.DayView.TimeScale.Minutes == 5;
                _menuTimeSpan1.Checked = _schedulerControl.DayView.TimeScale.Minutes == 1;
            }
            finally
            {
                locked = false;
            }
        }

        private void _SchedulerControl_VisibleIntervalChanged(object sender, EventArgs e)
        {
            if (locked)
            {
                return;
            }

            locked = true;
            var start = DateTime.Today;
            TimeIntervalCollection intervals = null;

            if (_schedulerControl.Start.Year == 1753)
            {
                locked = false;
                return;
            }

            start = _schedulerControl.Start;

            intervals = _schedulerControl.ActiveView.GetVisibleIntervals();

            try
            {
                if (intervals.Duration.Days == 1)
                {
                    _schedulerControl.Tag = SchedulerViewType.Day;
                }

                else if (intervals.Duration.Days == 5)
                {
                    _schedulerControl.Tag = SchedulerViewType.WorkWeek;
                }

                else if (intervals.Duration.Days == 7)
                {
                    _schedulerControl.Tag = SchedulerViewType.Week;
                }

                if (intervals.Duration.Days > 7 && intervals.Duration.Days != 35)
                {
                    intervals.SetContent(new TimeInterval(start, start.AddDays(31)));
                    _schedulerControl.ActiveView.SetVisibleIntervals(intervals);
                }
            }
            finally
            {
                locked = false;
                UpdateBindings();
            }

        }
    }
}
