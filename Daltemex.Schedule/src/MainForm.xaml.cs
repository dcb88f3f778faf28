/*
 * Hosts a set of calendar editors in tabs, where each tab is a WPF dock window wrapping a WinForms
 * scheduler. Schedules move between those tabs and two stores: local .sched files and a backbone
 * data server. Construction builds one unnamed tab and starts a LocalBackboneServer; its
 * Initialized event connects to the first known data server, reads stored view settings and, once
 * the remote connection is ready, opens StartupItemPath. Server items load in two steps: a pointer
 * is resolved, possibly later through PointerResolved, then an IsLatest query completes and the
 * item's XML becomes a new tab. Saving wraps the appointment XML in a MoxieSchedule element with a
 * Properties block, while ActiveSchedule, _ActiveDockWindow, Startup and ShutDownRequest are
 * shared state that steer saving, activation and closing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DevComponents.WpfDock;
using DevComponents.WpfRibbon;
using System.Windows.Forms.Integration;
using DevExpress.Utils;
using DevExpress.Utils.Controls;
using DevExpress.XtraScheduler;
using DevExpress.XtraScheduler.Commands;
using DevExpress.XtraScheduler.Native;
using Linq = System.Xml.Linq;
using Daltemex.Controls;
using Daltemex.Controls.Dialogs;
using Daltemex.Data;
using Daltemex.Schedule.Properties;
using Daltemex.Common;
using Infralution.Localization.Wpf;
using System.Text;
using System.ComponentModel;
using Daltemex.Module;

namespace Daltemex.Schedule
{
    /// <summary>
    /// Interaction logic for MainForm.xaml
    /// </summary>
    public partial class MainForm : UserControl
    {
        /// <summary>
        /// Extension without a dot. It is stamped into the "Extension" metadata of server items on
        /// save and compared case-insensitively when one is opened; the file dialogs and the
        /// local-file check use the literal "*.sched" and ".sched" instead.
        /// </summary>
        private const string _ScheduleExtension = "sched";
        /// <summary>
        /// Tab that SetupActiveWindow or SetupNewCalendarDockWindow last made current. Saving, the
        /// "*" header mark and NewAppointment all act on it. It can differ from the
        /// ActiveDockWindow property, which reads the tab control's selection each time it is
        /// asked.
        /// </summary>
        private DockWindow _ActiveDockWindow;
        private string _ApplicationGuid;
        private string _ApplicationName;
        private string _ApplicationVersion;
        /// <summary>
        /// Copies made by the last copy or cut. Paste builds its appointments from this collection,
        /// so what is pasted is whatever this instance last copied.
        /// </summary>
        private AppointmentBaseCollection _ClipboardAppointments;
        /// <summary>
        /// Module object used for the shared tab list, the recent-items list and the host's Select
        /// calls.
        /// </summary>
        private ScheduleModule _ModuleRef;
        private ModuleRibbonLayout _ModuleRibbon;
        private MoxieTabControl _MoxieTabControl;
        /// <summary>
        /// Number used in the titles of new unnamed tabs. It grows by one per new tab and is reset
        /// to 0 when the startup tab closes or the last tab closes, so the next new tab is numbered
        /// 1 again.
        /// </summary>
        private int _NewTabCount;
        /// <summary>
        /// Item type last chosen through SetSelectedItemType and pushed to the AddItemType of every
        /// open schedule.
        /// </summary>
        private ModuleCommon.ScheduledType _SelectedItemType;
        /// <summary>
        /// Keys of settings items in LocalServer.Private. SetupParam and SetupBooleanParam create
        /// an item with a default when it is missing, while UpdateBackboneValue only overwrites an
        /// item that already exists.
        /// </summary>
        private string _FirstDayOfWeekId = "FirstDayOfWeek";
        private string _RemoteServerAliasId = "RemoteServerAlias";
        /// <summary>
        /// Custom data format name under which copied appointments are placed on the clipboard and
        /// looked for before pasting.
        /// </summary>
        private string _SelectedClipboardStr = "MoxieAppointment";
        private bool _ShowWorkHours = true;
        private string _ShowWorkHoursId = "ShowWorkHours";
        /// <summary>
        /// Docking layout captured by SaveDockLayout; it lives only in this field and so lasts only
        /// as long as this control.
        /// </summary>
        private string m_Layout = "";

        private delegate BackboneConnection ConnectDelegate(int delay, string machineName, string queueName);

        public DockWindow ActiveDockWindow
        {
            // Reads the selection straight from the tab control; the setter only changes that
            // selection and does not touch _ActiveDockWindow or ActiveSchedule itself.
            get { return _MoxieTabControl.SelectedDockWindow; }
            set { _MoxieTabControl.TabWindowGroup.SelectedItem = value; }
        }

        /// <summary>
        /// FrmSchedule of the current tab. CreateNewCalendar and SetActiveScheduleView set it; the
        /// clipboard, save, conflict and modified-mark methods all read it.
        /// </summary>
        public FrmSchedule ActiveSchedule { get; set; }

        public ImageCollection CalendarImages { get; private set; }

        public FirstDayOfWeek FirstDayOfWeek { get; set; }

        public LocalBackboneServer LocalServer { get; set; }

        public AddInBase ModuleRef
        {
            get { return _ModuleRef; }
        }

        /// <summary>
        /// Remote data server connection made by ConnectToDataServer; null until a data server is
        /// known, and every server-side load and save goes through it.
        /// </summary>
        public BackboneConnection Connection { get; private set; }

        public string RemoteServerAlias { get; set; }

        /// <summary>
        /// True while RequestShutDown closes tabs. DockWindowClosing clears it when a close is
        /// cancelled, and RequestShutDown reads it after each close to learn whether to continue.
        /// </summary>
        public bool ShutDownRequest { get; set; }

        /// <summary>
        /// True from construction until DataServerIsNowConnected has tried to open the startup
        /// item. While it is true, closing the last tab does not create a replacement unnamed tab.
        /// </summary>
        public bool Startup { get; private set; }

        /// <summary>
        /// Path or locator opened once the data server connection is ready. For a server item it is
        /// cleared after the item loads, and the tab at index 0 is then closed.
        /// </summary>
        public string StartupItemPath { get; set; }

        public bool ShowWorkHours
        {
            get { return _ShowWorkHours; }
        }

        public MainForm(ModuleRibbonLayout ribbonLayout, string applicationGuid, string applicationName, string applicationVersion, ScheduleModule scheduleModule)
        {
            // Startup is raised before the first tab exists, so tab closes that happen before the
            // connection completes never add a replacement tab.
            Startup = true;
            _ApplicationGuid = applicationGuid;
            _ApplicationName = applicationName;
            _ApplicationVersion = applicationVersion;

            DevExpress.UserSkins.OfficeSkins.Register();
            // Icons are cut from one strip resource into 16×16 images; every FrmSchedule created
            // later receives this same collection.
            CalendarImages = ImageHelper.CreateImageCollectionFromResources("Daltemex.Schedule.images.ScheduleIcons.png", Assembly.GetExecutingAssembly(), new System.Drawing.Size(16, 16));

            _ModuleRibbon = ribbonLayout;

            // InitializeComponent must run before _MainDock and dockCalendar, which come from the
            // XAML, are used below.
            InitializeComponent();

            _ModuleRef = scheduleModule;
            _MoxieTabControl = new MoxieTabControl(_MainDock, this);
            _MoxieTabControl.MoxieTabActivatedEvent += DockWindowActivated;
            // The module's tab list is pointed at the same tab control, so both work on one set of
            // tabs.
            _ModuleRef.TabItems.SetTabControl(_MoxieTabControl);

            // This first tab is built before LocalServer is assigned, so its FrmSchedule receives
            // a null server; LocalServer_Initialized later hands the server to every tab's
            // schedule, this one included.
            AddNewUnnamedCalendar();

            // NaN width and height leave the size to WPF layout instead of fixing it.
            Width = double.NaN;
            Height = double.NaN;

            // Assigned after the first tab was built, so that tab read the property's earlier
            // value; LocalServer_Initialized reapplies the stored first day to all tabs.
            FirstDayOfWeek = FirstDayOfWeek.System;
            dockCalendar.Header = Daltemex.Schedule.Properties.Resources.Calendar;

            _ClipboardAppointments = new AppointmentBaseCollection();
            ShutDownRequest = false;

            // The server starts with this application's GUID, name and assembly version. Its
            // Initialized event, handled by LocalServer_Initialized, drives the connection and the
            // loading of stored settings.
            LocalServer = new LocalBackboneServer();
            LocalServer.Initialized += LocalServer_Initialized;
            LocalServer.StartServer(new Guid(_ApplicationGuid), Assembly.GetExecutingAssembly(), _ApplicationName, Assembly.GetExecutingAssembly().GetName().Version);
        }

        /// <summary>
        /// Gets an image from the resources of this assembly.
        /// </summary>
        /// <param name="imgFileName">Name of the image file.</param>
        /// <returns></returns>
        public static BitmapImage GetImageFromLocalResource(string imgFileName)
        {
            string[] assemblyNameParts = Assembly.GetExecutingAssembly().FullName.Split(',');

            if (assemblyNameParts.Length != 0)
            {
                return new BitmapImage(new Uri(string.Format("/{0};Component/{1}", assemblyNameParts[0], imgFileName), UriKind.Relative));
            }

            return null;
        }

        /// <summary>
        /// Reads the whole stream as a string.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <returns></returns>
        public static string GetStringFromStream(Stream stream)
        {
            // Disposing the reader also closes the stream passed in, so a caller cannot use that
            // stream afterwards.
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Gets the XML data from a file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        public static string GetXmlDataFromFile(string fileName)
        {
            // A missing file yields an empty string rather than an exception; LoadSchedule then
            // opens an empty tab for such a name.
            if (File.Exists(fileName))
            {
                var xmlDocument = new System.Xml.XmlDocument();
                // With no resolver, external entities and DTDs referenced by the file are not
                // fetched while it loads.
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(fileName);
                // InnerXml is the loaded document written out again, not the file's original text.
                return xmlDocument.InnerXml;
            }

            return string.Empty;
        }

        public static void LogAction(string text)
        {
        }

        #region _CalendarMethods

        /// <summary>
        /// Adds the new unnamed calendar.
        /// </summary>
        /// <returns></returns>
        public DockWindow AddNewUnnamedCalendar()
        {
            // The tab is built and made active first; the counter only advances when a tab was
            // created, so titles run "<default name> 1", "<default name> 2" and so on.
            DockWindow unNamedSchedule = SetupNewCalendarDockWindow();

            if (unNamedSchedule != null)
            {
                _NewTabCount += 1;

                string title = string.Format("{0} {1}",Localized.GetCommonString(Localized.MoxieCommon.NewItemDefaultName), _NewTabCount.ToString());

                // An empty description marks the tab as never saved, which sends
                // SaveSelectedCalendar to the Save As dialog for it.
                _MoxieTabControl.AddMoxieTab(unNamedSchedule, title, string.Empty);
            }

            return unNamedSchedule;
        }

        /// <summary>
        /// Clipboards the cut selected appointments.
        /// </summary>
        public void ClipboardCutSelectedAppointments()
        {
            if (ActiveSchedule != null)
            {
                // Modified is raised before anything is removed, even when nothing is selected and
                // the copy below returns at once.
                ActiveSchedule.Modified = true;

                //Copy Technique.........
                ClipboardCopySelectedAppointments();
                object storeTag = ActiveSchedule.SchedulerControl.Tag;
                // The scheduler's Tag holds "Cut" only while the deletions below run; the earlier
                // Tag value is put back once they are done.
                ActiveSchedule.SchedulerControl.Tag = "Cut";
                // One selected appointment goes through the control's DeleteAppointment; several
                // are removed one at a time through Appointment.Delete.
                if (ActiveSchedule.SchedulerControl.SelectedAppointments.Count == 1)
                {
                    ActiveSchedule.SchedulerControl.DeleteAppointment(ActiveSchedule.SchedulerControl.SelectedAppointments[0]);
                }
                else
                {
                    // Always takes index 0 and relies on each Delete dropping that appointment
                    // from SelectedAppointments; three selected appointments take three passes.
                    while (ActiveSchedule.SchedulerControl.SelectedAppointments.Count > 0)
                    {
                        ActiveSchedule.SchedulerControl.SelectedAppointments[0].Delete();
                    }
                }
                ActiveSchedule.SchedulerControl.Tag = storeTag;

            }
        }

        /// <summary>
        /// Deletes the selected appointments.
        /// </summary>
        public void DeleteSelectedAppointments()
        {
            if (ActiveSchedule != null)
            {
                ActiveSchedule.Modified = true;
                // Same split as in ClipboardCutSelectedAppointments: a single selection uses the
                // control's DeleteAppointment, several are deleted one by one from index 0 until
                // the selection is empty.
                if (ActiveSchedule.SchedulerControl.SelectedAppointments.Count == 1)
                {
                    ActiveSchedule.SchedulerControl.DeleteAppointment(ActiveSchedule.SchedulerControl.SelectedAppointments[0]);
                }
                else
                {
                    while (ActiveSchedule.SchedulerControl.SelectedAppointments.Count > 0)
                    {
                        ActiveSchedule.SchedulerControl.SelectedAppointments[0].Delete();
                    }
                }

            }
        }

        /// <summary>
        /// Clipboards the copy selected appointments.
        /// </summary>
        public void ClipboardCopySelectedAppointments()
        {
            // With no active schedule or no selection nothing happens, and the previous copy stays
            // available for pasting.
            if ((ActiveSchedule == null) || (ActiveSchedule.SchedulerControl.SelectedAppointments.Count <= 0))
            {
                return;
            }

            // Earlier copies are discarded, so the collection only ever holds the result of the
            // last copy or cut.
            _ClipboardAppointments.Clear();
            foreach (Appointment apt in ActiveSchedule.SchedulerControl.SelectedAppointments)
            {
                // Each copy is a new Normal appointment, so only the fields set below carry over;
                // recurrence and any other property of the source are left behind.
                var aptCopy = ActiveSchedule.SchedulerControl.Storage.CreateAppointment(AppointmentType.Normal);

                aptCopy.Subject = apt.Subject;
                aptCopy.Location = apt.Location;
                aptCopy.Start = apt.Start;
                aptCopy.End = apt.End;
                aptCopy.Description = apt.Description;
                aptCopy.StatusId = apt.StatusId;
                aptCopy.LabelId = apt.LabelId;
                // Every copy gets a fresh AppointmentGuid, so it never shares that identity with
                // its source.
                aptCopy.CustomFields["AppointmentGuid"] = Guid.NewGuid().ToString();

                if (apt.CustomFields != null)
                {
                    // ItemType and ItemGuid tie the appointment to its scheduled item and travel
                    // with the copy whenever the source has custom fields.
                    aptCopy.CustomFields["ItemType"] = apt.CustomFields["ItemType"];
                    aptCopy.CustomFields["ItemGuid"] = apt.CustomFields["ItemGuid"];
                }
                _ClipboardAppointments.Add(aptCopy);
            }

            // The collection is placed on the clipboard under the custom format. SetDataObject can
            // throw when another process holds the clipboard; that is reported as a warning rather
            // than passed on.
            var clipData = new DataObject(_SelectedClipboardStr, _ClipboardAppointments);
            Clipboard.Clear();
            try
            {
                Clipboard.SetDataObject(clipData);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(Daltemex.Schedule.Properties.Resources.FailedToCopyToClipBoard, ex.Message, MessageBoxButton.OK, MessageBoxImage.Warning);                
            }
        }

        /// <summary>
        /// Clipboards has moxie appointments.
        /// </summary>
        /// <returns></returns>
        public bool ClipboardHasMoxieAppointments()
        {
            try
            {
                var hasClipData = false;
                IDataObject dataSet = Clipboard.GetDataObject();

                if (dataSet != null)
                {
                    // True only when the custom format is on the clipboard and nothing is selected
                    // in the active schedule; any exception, such as from a null ActiveSchedule,
                    // gives false.
                    hasClipData = dataSet.GetDataPresent(_SelectedClipboardStr) && ActiveSchedule.SchedulerControl.SelectedAppointments.Count == 0;
                }
                return hasClipData;
            }
            catch (Exception)
            {

            }
            return false;
        }

        /// <summary>
        /// Clipboards the paste selected appointments.
        /// </summary>
        public void ClipboardPasteSelectedAppointments()
        {
            var clipData = Clipboard.GetDataObject();

            // Without the custom format on the clipboard nothing is pasted and Modified is not
            // touched.
            if (clipData == null || !clipData.GetDataPresent(_SelectedClipboardStr))
            {
                return;
            }
            // lastApt holds the previous source appointment and startDateTime the previous pasted
            // start; together they keep the original spacing between pasted appointments.
            Appointment lastApt = null;
            var startDateTime = new DateTime();

            foreach (Appointment apt in _ClipboardAppointments)
            {
                var aptCopy = ActiveSchedule.SchedulerControl.Storage.CreateAppointment(AppointmentType.Normal);
                aptCopy.Subject = apt.Subject;
                aptCopy.Location = apt.Location;

                // Outside month view the first copy starts at the selected interval's start and
                // each later one keeps its offset from the previous source; sources at 09:00 and
                // 11:30 pasted at 14:00 start at 14:00 and 16:30.
                if (ActiveSchedule.SchedulerControl.ActiveView.Type != SchedulerViewType.Month)
                {
                    if (lastApt == null)
                    {
                        aptCopy.Start = ActiveSchedule.SchedulerControl.SelectedInterval.Start;
                    }
                    else
                    {
                        aptCopy.Start = GetStartDateAndTime(apt, lastApt, startDateTime);
                    }
                }
                else
                {
                    // In month view only the date comes from the selection and each copy keeps its
                    // own time of day; a 09:00 source dropped on the 5th starts at 09:00 on the
                    // 5th, and a next source one day later lands on the 6th.
                    if (lastApt == null)
                    {
                        aptCopy.Start = ActiveSchedule.SchedulerControl.SelectedInterval.Start.Date +
                                        apt.Start.TimeOfDay;
                    }
                    else
                    {
                        aptCopy.Start = GetStartDateAndTime(apt, lastApt, startDateTime).Date + apt.Start.TimeOfDay;
                    }
                }
                // The source duration is kept, so a 90-minute appointment stays 90 minutes
                // wherever it lands.
                aptCopy.End = aptCopy.Start + apt.Duration;

                // The computed start, not the source start, is the base for the next copy's
                // offset.
                startDateTime = aptCopy.Start;

                aptCopy.Description = apt.Description;
                aptCopy.StatusId = apt.StatusId;
                aptCopy.LabelId = apt.LabelId;
                aptCopy.CustomFields["AppointmentGuid"] = Guid.NewGuid().ToString();
                if (apt.CustomFields != null)
                {
                    aptCopy.CustomFields["ItemType"] = apt.CustomFields["ItemType"];
                    aptCopy.CustomFields["ItemGuid"] = apt.CustomFields["ItemGuid"];
                }

                frmSchedItem.SetupAppointmentSubject(aptCopy);

                // A copy for which ConflictsExist returns true is not added, yet lastApt and
                // startDateTime still advance, so the copies after it keep their spacing.
                if (!ConflictsExist(aptCopy))
                {
                    ActiveSchedule.SchedulerControl.Storage.Appointments.Items.Add(aptCopy);
                }

                lastApt = apt;
            }
            // Modified is raised even when every copy was skipped.
            ActiveSchedule.Modified = true;
        }

        private DateTime GetStartDateAndTime(Appointment apt, Appointment lastApt, DateTime startDateTime)
        {
            // With no previous appointment the copy starts at the selection. Otherwise the gap
            // between this source and the previous source is added to the previous pasted start;
            // sources at 09:00 and 10:15 after a paste at 13:00 give 14:15.
            if (lastApt == null)
            {
                return ActiveSchedule.SchedulerControl.SelectedInterval.Start;
            }

            var aptStart = apt.Start;
            var lastAptStart = lastApt.Start;
            var aptInterval = aptStart - lastAptStart;

            return startDateTime.Add(aptInterval);
        }
        /// <summary>
        /// Conflictses the exist.
        /// </summary>
        /// <param name="apt">The apt.</param>
        /// <returns></returns>
        public bool ConflictsExist(Appointment apt)
        {
            // No active schedule means nothing to compare against, so no conflict is reported.
            if (ActiveSchedule == null)
            {
                return false;
            }

            // Conflicts are looked for among every appointment in the active schedule's storage.
            var calculator =
                new AppointmentConflictsCalculator(ActiveSchedule.SchedulerControl.Storage.Appointments.Items);
            AppointmentBaseCollection conflicts;
            var origAptEndTime = new DateTime();

            // A recurring series, other than a changed occurrence, is checked over a 1000-day
            // window from its start instead of its own start and end.
            if (apt.IsRecurring && apt.Type != AppointmentType.ChangedOccurrence)
            {
                var oldRecurranceInfo = apt.RecurrenceInfo.Range == RecurrenceRange.NoEndDate;
                // A series with no end date is given an end 728 days after its recurrence start so
                // the calculator has a finite range; the original range and end are put back right
                // after the calculation.
                if (oldRecurranceInfo)
                {
                    apt.RecurrenceInfo.Range = RecurrenceRange.EndByDate;
                    origAptEndTime = apt.RecurrenceInfo.End;
                    apt.RecurrenceInfo.End = apt.RecurrenceInfo.Start + new TimeSpan(728, 0, 0, 0, 0);
                    // for source appointment two years is enough!
                }

                conflicts = calculator.CalculateConflicts(apt, new TimeInterval(apt.Start, new TimeSpan(1000, 0, 0, 0, 0)));

                if (oldRecurranceInfo)
                {
                    apt.RecurrenceInfo.Range = RecurrenceRange.NoEndDate;
                    apt.RecurrenceInfo.End = origAptEndTime;
                }
            }
            else
            {
                conflicts = calculator.CalculateConflicts(apt, new TimeInterval(apt.Start, apt.End));
            }

            // True only when conflicts were found and
            // ConflictManager.InformUserOfPossibleConflicts returns true for them; otherwise the
            // appointment is treated as free to add.
            if (conflicts.Count > 0)
            {
                if (ConflictManager.InformUserOfPossibleConflicts(conflicts, apt))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Connects to the data server.
        /// </summary>
        /// <param name="serverAlias">The server alias.</param>
        public void ConnectToDataServer(BackboneServerIdentifier serverAlias)
        {
            // A null or empty server identifier is ignored and any current connection is kept.
            if (serverAlias == null || serverAlias.IsEmpty)
            {
                return;
            }

            // A new connection is made only when none exists or the identifier differs from
            // RemoteServerAlias; the alias is stored and the settings saved before connecting.
            if (Connection == null || !serverAlias.Equals(RemoteServerAlias))
            {
                RemoteServerAlias = serverAlias.ToString();
                // SaveScheduleSettings only overwrites an existing settings item, so if no alias
                // item was stored earlier nothing is persisted here.
                SaveScheduleSettings();

                if (!serverAlias.IsEmpty)
                {
                    Connection = LocalServer.Connect(serverAlias);

                    // A connection still initializing is finished later by
                    // _RemoteDataServer_Initialized, which also creates the default folders; a
                    // connection that is already ready goes straight on to
                    // DataServerIsNowConnected.
                    if (!Connection.IsInitialized)
                    {
                        Connection.Initialized += _RemoteDataServer_Initialized;
                        return;
                    }

                    _DataServer_Initialized();
                }
            }
        }

        /// <summary>
        /// Identifies the name of the dock window.
        /// </summary>
        /// <param name="dockWindow">The dock window.</param>
        /// <param name="title">The title.</param>
        /// <param name="description">The description.</param>
        public void IdentifyDockWindow(DockWindow dockWindow, string title, string description)
        {
            // A null window is ignored; otherwise the tab gets its header and description, and the
            // description is what later save and lookup code treats as the file name.
            if (dockWindow != null)
            {
                _MoxieTabControl.SetMoxieTabName(dockWindow, title, description);
                ActiveDockWindow = dockWindow;
            }
        }

        /// <summary>
        /// Loads a dialog to locate a schedule when its not selected to load.
        /// </summary>
        public void LoadAScheduleDialog()
        {
            // Several items may be chosen at once; server items and local files take separate
            // routes below.
            var dlg = new FileOpenSaveDialog("SchedulePath", Daltemex.Schedule.Properties.Resources.OpenASchedule, Daltemex.Schedule.Properties.Resources.Open, true, true, LocalServer, FileOpenSaveDialog.FileViews.Details)
            {
                DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.SchedulePath)
            };
           
            dlg.AddFileFilter(Localized.GetCommonString(Localized.MoxieCommon.SchedulesFilter) + "|*.sched");
            dlg.AddFileFilter(Localized.GetCommonString(Localized.MoxieCommon.AllFilesFilter) + " (*.*)|*.*");
            dlg.AllowMultiSelect = true;
            dlg.ModuleReference = _ModuleRef;

            var result = dlg.ShowDialog();

            // Proceeds when the dialog reports a found item, or when the user confirmed with a
            // non-empty name.
            if (dlg.UserFoundItem || ((result == true) && (!string.IsNullOrEmpty(dlg.SelectedItemName))))
            {
                if (dlg.SelectedIsFromBackbone)
                {
                    // Each server item is resolved to a pointer; a valid one opens at once through
                    // OpenScheduleItem, one not yet valid opens later through
                    // Schedule_PointerResolved.
                    if (dlg.SelectedItems.Count() == 1)
                    {
                        BackboneDataPointer pointer = Connection.ResolvePointer(dlg.SelectedItemFullName, false, true);
                       
                        if ((pointer != null) && pointer.IsValid)
                        {
                            OpenScheduleItem(Connection[pointer] as BackboneDataItem, dlg.SelectedBackboneConnection);
                        }
                        else if (pointer != null)
                        {
                            pointer.PointerResolved += Schedule_PointerResolved;
                        }
                    }
                    else
                    {
                        
                        foreach (string selectedItem in dlg.SelectedItems)
                        {
                            BackboneDataPointer pointer = Connection.ResolvePointer(selectedItem, false, true);

                            if ((pointer != null)&&pointer.IsValid)
                            {
                                OpenScheduleItem(Connection[pointer] as BackboneDataItem, dlg.SelectedBackboneConnection);
                            }
                            else if (pointer != null)
                            {
                                pointer.PointerResolved += Schedule_PointerResolved;
                            }
                        }
                    }
                }
                else
                {
                    // Local selections load only when the main selected name ends in ".sched",
                    // compared case-sensitively; with several selections every selected name is
                    // then loaded.
                    if (dlg.SelectedItemFullName.EndsWith(".sched"))
                    {
                        if (dlg.SelectedItems.Count() == 1)
                        {
                            LoadAScheduleFromCode(dlg.SelectedItemFullName, GetXmlDataFromFile(dlg.SelectedItemFullName));
                        }
                        else
                        {
                            
                            foreach (string selectedItem in dlg.SelectedItems)
                            {
                                LoadAScheduleFromCode(selectedItem, GetXmlDataFromFile(selectedItem));
                            }
                        }
                    }
                }
            }
        }

        private void Schedule_PointerResolved(object sender, PointerResolvedEventArgs e)
        {
            var pointer = sender as BackboneDataPointer;

            if (pointer != null)
            {
                // Unsubscribes first so the same pointer is handled once, then asks for the latest
                // version; the item reaches ProcessLatestSchedule through
                // RemoteDataServer_IsLatestQueryCompleted.
                pointer.PointerResolved -= Schedule_PointerResolved;
                var item = Connection[pointer] as BackboneDataItem;

                if (item != null)
                {
                    Connection.IsLatest(item, item);
                }
            }
        }

        /// <summary>
        /// Loads a schedule from its contents and place it into its tab window.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="xmldata">The xmldata.</param>
        public void LoadAScheduleFromCode(string fileName, string xmldata)
        {
            // A schedule already open, matched by tab description or header, is only selected
            // rather than loaded a second time.
            if (!SelectSchedule(fileName))
            {
                LoadSchedule(fileName, xmldata);
            }
        }

        /// <summary>
        /// Loads the selected schedule for its future placement in a tab window.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="selectedIsFromBackbone"> </param>
        public void LoadSelectedSchedule(string fileName, bool selectedIsFromBackbone)
        {
            var itemName = string.Empty;

            // Local files must exist, otherwise the user is told; server locators need a
            // connection, and without one nothing happens and no message appears.
            if (!selectedIsFromBackbone)
            {
                if (File.Exists(fileName))
                {
                    LoadAScheduleFromCode(fileName, GetXmlDataFromFile(fileName));
                    itemName = Path.GetFileNameWithoutExtension(fileName);
                    // The recent-items entry takes the file name without extension as title and
                    // the full path as target.
                    _ModuleRef.RecentItems.Add(itemName, fileName);
                }
                else
                {
                    CouldNotLocate(fileName);
                }
            }
            else
            {
                if (Connection != null)
                {
                    BackboneDataPointer pointer = Connection.ResolvePointer(fileName,false,true);
                    // A valid pointer loads at once; an unresolved pointer loads when
                    // PointerResolved fires; a null pointer is reported as not found.
                    if ((pointer != null) && pointer.IsValid)
                    {
                        ProcessDataServerSchedule(pointer);
                    }
                    else 
                    {
                        if (pointer != null)
                            pointer.PointerResolved += selectedValue_PointerResolved;
                        else
                            CouldNotLocate(fileName);
                    }
                }
            }
        }

        /// <summary>
        /// Adds an appointment to the schedule from query.
        /// </summary>
        public void NewAppointment(ModuleCommon.ScheduledType selectedItemType)
        {
            var itemPath = string.Empty;

            var itemBrowseOk = false;

            // The browse dialog depends on the item type; any other value leaves itemBrowseOk
            // false and nothing is added.
            switch (selectedItemType)
            {
                case ModuleCommon.ScheduledType.Playlist:
                {
                    itemBrowseOk = SelectPlaylist(out itemPath);
                    break;
                }
                case ModuleCommon.ScheduledType.Layout:
                {
                    itemBrowseOk = SelectLayout(out itemPath);
                    break;
                }
                case ModuleCommon.ScheduledType.File:
                {
                    itemBrowseOk = SelectMediaFiles(out itemPath);
                    break;
                }
            }

            if (itemBrowseOk)
            {
                // The appointment goes to the schedule of _ActiveDockWindow, with AddItemType set
                // before AddNewAppointment receives the chosen path.
                FrmSchedule activeScheduler = GetDockWindowWinFormSchedule(_ActiveDockWindow);

                if (activeScheduler != null)
                {
                    activeScheduler.AddItemType = selectedItemType;
                    activeScheduler.AddNewAppointment(activeScheduler.SchedulerControl, itemPath);
                }
            }
        }

        /// <summary>
        /// Selects the name of the file using open dialog.
        /// </summary>
        /// <param name="layoutPath"> </param>
        /// <returns></returns>
        public bool SelectLayout(out string layoutPath)
        {
            var dlg = new FileOpenSaveDialog(string.Empty, Daltemex.Schedule.Properties.Resources.SeletLayout, Daltemex.Schedule.Properties.Resources.OK, false, true, LocalServer, FileOpenSaveDialog.FileViews.Details)
            {
                DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.LayoutPath)
            };
            dlg.AddFileFilter(Daltemex.Schedule.Properties.Resources.Layouts + "| *.layout");
            dlg.AddAllFilesFilter();
            dlg.ModuleReference = _ModuleRef;

            var result = dlg.ShowDialog();

            // Accepts when the dialog found an item or was confirmed; the out value is then the
            // selected full name, and null when cancelled.
            if (dlg.UserFoundItem || result == true)
            {
                layoutPath = dlg.SelectedItemFullName;

                return true;
            }

            layoutPath = null;

            return false;
        }

        /// <summary>
        /// Selects the name of the file using open dialog.
        /// </summary>
        /// <param name="playlistPath"> </param>
        /// <returns></returns>
        public bool SelectPlaylist(out string playlistPath)
        {
            var dlg = new FileOpenSaveDialog(string.Empty, Daltemex.Schedule.Properties.Resources.SelectPlaylist, Daltemex.Schedule.Properties.Resources.OK, false, true, LocalServer, FileOpenSaveDialog.FileViews.Details)
            {
                DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.PlaylistPath)
            };
            dlg.AddFileFilter(Daltemex.Schedule.Properties.Resources.Playlists + "| *.play");
            dlg.AddAllFilesFilter();
            dlg.ModuleReference = _ModuleRef;

            var result = dlg.ShowDialog();

            // Same rule as SelectLayout: a found or confirmed selection returns true with the full
            // name, a cancel returns false with null.
            if (dlg.UserFoundItem || result == true)
            {
                playlistPath = dlg.SelectedItemFullName;

                return true;
            }

            playlistPath = null;

            return false;
        }

        /// <summary>
        /// Selects the name of the file using open dialog.
        /// </summary>
        /// <param name="mediaFilesPath" >Full path name of selected file</param>
        /// <returns></returns>
        public bool SelectMediaFiles(out string mediaFilesPath)
        {
            var dlg = new FileOpenSaveDialog(string.Empty, Daltemex.Schedule.Properties.Resources.SelectMedia, Daltemex.Schedule.Properties.Resources.OK, false, true, LocalServer, FileOpenSaveDialog.FileViews.Details)
            {
                DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.MediaPath)
            };
            
            dlg.AddMediaFilters();
            dlg.AddAllFilesFilter();
            dlg.ModuleReference = _ModuleRef;
            
            var result = dlg.ShowDialog();

            // A found or confirmed choice returns its full name; only one item can be picked
            // because the dialog is opened without multi-select.
            if (dlg.UserFoundItem || result == true)
            {
                mediaFilesPath = dlg.SelectedItemFullName;

                return true;
            }

            mediaFilesPath = null;

            return false;
        }

        /// <summary>
        /// Requests the shut down of this load library.
        /// </summary>
        /// <returns></returns>
        public bool RequestShutDown()
        {
            ShutDownRequest = true;
            try
            {
                if (_MoxieTabControl.TabWindowGroup != null)
                {
                    if (_MoxieTabControl.TabWindowGroup.Items != null)
                    {
                        // Tabs are closed from the last one down; each Close can bring up the save
                        // prompt, and a Cancel there clears ShutDownRequest.
                        int count = _MoxieTabControl.TabWindowGroup.Items.Count;

                        // The number of closes is fixed at the start, so a tab added while the
                        // loop runs is not closed by it.
                        while ((count > 0) && (_MoxieTabControl.TabWindowGroup.Items.Count > 0))
                        {
                            var dw = _MoxieTabControl.TabWindowGroup.Items[count - 1] as DockWindow;

                            if (dw != null)
                            {
                                dw.Close();

                                // ShutDownRequest still set means the tab really closed, so its
                                // content is dropped and the next lower tab is taken; cleared
                                // means the user cancelled, and false is returned with the rest
                                // left open.
                                if (ShutDownRequest)
                                {
                                    dw.Content = null;
                                    dw = null;

                                    count--;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }

                return true;
            }
            finally
            {
                // The flag is cleared on every exit, so later ordinary closes are not treated as
                // part of a shutdown.
                ShutDownRequest = false;
            }
        }

        /// <summary>
        /// Saves as persistent Calendar.
        /// </summary>
        /// <returns></returns>
        public bool SaveAsCalendar()
        {
            
                // Saving to the server needs both the data server and its SQL side; without them
                // the user is told and the dialog is created with no server.
                var isDataServerSQLConnected = LocalServer.IsDataServerConnected && LocalServer.IsDataServerSqlConnected == true;
                if (!isDataServerSQLConnected)
                {
                    FileOpenSaveDialog.CanNotSaveToDataServer(LocalServer.IsDataServerSqlConnected == true);
                }

                // The suggested name is the active tab's header with every "*" removed, so the
                // modified mark never ends up in a saved name.
                var dlg = new FileOpenSaveDialog("SchedulePath", Daltemex.Schedule.Properties.Resources.SaveSchedule, Daltemex.Schedule.Properties.Resources.Save, true, false, isDataServerSQLConnected ? LocalServer : null, FileOpenSaveDialog.FileViews.Details)
                {
                    DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.SchedulePath),
                    InitialDirectorySelectedItemName = _ActiveDockWindow.Header.ToString().Replace("*", ""),
                    DefaultExtension = _ScheduleExtension
                };

                dlg.AddFileFilter(Localized.GetCommonString(Localized.MoxieCommon.ScheduleFilter) + "|*.sched");
                dlg.AddFileFilter(Localized.GetCommonString(Localized.MoxieCommon.AllFilesFilter) + " (*.*)|*.*");

                var result = dlg.ShowDialog();

                if ((result == true) && (!string.IsNullOrEmpty(dlg.SelectedItemName)))
                {
                    if (string.IsNullOrEmpty(dlg.SelectedItemFullName))
                    {
                        return false;
                    }
                    var saveTitle = dlg.SelectedItemName;
                    // A server save needs both a connection and a chosen folder; either missing
                    // ends the save with false and no message.
                    if (dlg.SelectedIsFromBackbone)
                    {
                        var backboneConnection = dlg.SelectedBackboneConnection;
                        var selectedBackboneDataFolder = dlg.SelectedBackboneDataFolder;
                        if (backboneConnection == null || selectedBackboneDataFolder == null)
                        {
                            return false;
                        }

                        // The target is addressed as the folder's string form followed by "|" and
                        // the chosen name.
                        string pointer = selectedBackboneDataFolder + "|";
                        string message;

                        var xmlData = GetScheduleCollectionAsString(ActiveSchedule.SchedulerControl.Storage.Appointments.Items, ActiveSchedule.Tag);
                        var itemPointer = backboneConnection.ResolvePointer(pointer + saveTitle);

                        // The root folder, and any folder failing CheckFolderAccess, is refused
                        // with an access-denied message.
                        if (selectedBackboneDataFolder == backboneConnection.Root ||
                            !CheckFolderAccess(backboneConnection, selectedBackboneDataFolder))
                        {
                            ShowAccessDeniedMessage(Daltemex.Schedule.Properties.Resources.UnableToSaveFileToCurrentSelectedFolder);

                            return false;
                        }

                        // A name not found yet becomes a new item with the schedule extension
                        // stamped on it, appended to the folder, which is then published.
                        if (itemPointer == null || !itemPointer.IsValid)
                        {
                            var newItem = new BackboneDataItem(saveTitle, xmlData, BackboneDataType.ScheduleDataType);
                            newItem.SystemMetadata.Add("Extension", new MetaDataField("Extension", _ScheduleExtension));

                            backboneConnection.AppendPublishItem(selectedBackboneDataFolder, newItem);
                            backboneConnection.PublishFolder(selectedBackboneDataFolder);
                        }
                        else
                        {
                            // An existing item is overwritten in place, with its data type and
                            // extension forced to schedule. When the pointer names something that
                            // is not an item and GetFolder finds a folder for it, the name is
                            // refused as invalid.
                            var scheduleItem = backboneConnection[itemPointer] as BackboneDataItem;
                            if (scheduleItem != null)
                            {
                                scheduleItem.DataType = BackboneDataType.ScheduleDataType;
                                if (scheduleItem.SystemMetadata.ContainsKey("Extension"))
                                {
                                    scheduleItem.SystemMetadata["Extension"].Value = _ScheduleExtension;
                                }
                                else
                                {
                                    scheduleItem.SystemMetadata.Add("Extension",
                                        new MetaDataField("Extension", _ScheduleExtension));
                                }

                                backboneConnection[itemPointer].Value = xmlData;
                            }
                            else
                            {
                                var parentItem = backboneConnection.GetFolder(itemPointer);
                                if (parentItem != null)
                                {
                                    message = string.Format(
                                        Daltemex.Schedule.Properties.Resources.InvalidScheduleNameInfo,
                                        itemPointer.Name);
                                    System.Windows.Forms.MessageBox.Show(message,
                                        Daltemex.Schedule.Properties.Resources.InvalidScheduleName,
                                        System.Windows.Forms.MessageBoxButtons.OK,
                                        System.Windows.Forms.MessageBoxIcon.Error);

                                    return false;
                                }
                            }
                        }
                        // After a server save the tab shows the plain name and keeps the full
                        // locator as description, which later lets SaveSelectedCalendar save in
                        // place.
                        SetScheduleModified(false);
                        IdentifyDockWindow(_ActiveDockWindow, saveTitle, dlg.SelectedItemFullName);

                        saveTitle = dlg.SelectedItemFullName;
                    }
                    else
                    {
                        // A local save writes the file through SaveCalendar, and the tab shows the
                        // file name without extension.
                        saveTitle = dlg.SelectedItemFullName;
                        SaveCalendar(saveTitle);
                        IdentifyDockWindow(_ActiveDockWindow, Path.GetFileNameWithoutExtension(dlg.SelectedItemFullName),
                            saveTitle);
                        
                    }
                    // Both routes add a recent item whose title is the chosen name without
                    // extension and whose target is the full path or locator.
                    _ModuleRef.RecentItems.Add(Path.GetFileNameWithoutExtension(dlg.SelectedItemName), saveTitle);
                    return true;
                }
            return false;
        }

        /// <summary>
        /// Saves the schedule settings.
        /// </summary>
        public void SaveScheduleSettings()
        {
            // Persists only the remote server alias, and only when its settings item already
            // exists.
            UpdateBackboneValue(_RemoteServerAliasId, RemoteServerAlias);
        }

        /// <summary>
        /// Saves the selected calendar.
        /// </summary>
        /// <returns></returns>
        public bool SaveSelectedCalendar()
        {
            // Saves in place only when a data server is connected and the tab's description is a
            // non-empty name not starting with "*"; anything else, a local file with no server
            // included, goes to Save As.
            bool isDataServerConnected = LocalServer.IsDataServerConnected;

            if (ActiveSchedule != null)
            {

                string dw = GetDockWindowFileName(_ActiveDockWindow);
                if (isDataServerConnected && ! string.IsNullOrEmpty(dw) && ! dw.StartsWith("*"))
                {

                    SaveCalendar(GetDockWindowFileName(_ActiveDockWindow));
                    return true;
                }

                else
                {
                    return SaveAsCalendar();
                }
            }
            return false;
        }

        /// <summary>
        /// Selects the schedule.
        /// </summary>
        /// <param name="scheduleName">Name of the schedule.</param>
        /// <returns></returns>
        public bool SelectSchedule(string scheduleName)
        {
            // The first tab whose description or header equals the name exactly is selected; a
            // header carrying the "*" mark will not match the plain name.
            foreach (DockWindow dw in _MoxieTabControl.TabWindowGroup.Items)
            {
                if (dw.Description.Equals(scheduleName) || dw.Header.ToString().Equals(scheduleName))
                {
                    SetSelectedDocumentWindow(dw);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sets the calendar view settings.
        /// </summary>
        /// <param name="firstDayOfWeek">The first day of week.</param>
        /// <param name="showWorkHours">If set to <c>true</c> [show work hours].</param>
        public void SetCalendarViewSettings(FirstDayOfWeek firstDayOfWeek, bool showWorkHours)
        {
            // The settings are stored before being applied: the day as its integer value and work
            // hours as "1" or "0"; both writes only change items that already exist.
            FirstDayOfWeek = firstDayOfWeek;
            _ShowWorkHours = showWorkHours;

            UpdateBackboneValue(_FirstDayOfWeekId, ((int)FirstDayOfWeek).ToString());

            if (showWorkHours)
            {
                UpdateBackboneValue(_ShowWorkHoursId, "1");
            }
            else
            {
                UpdateBackboneValue(_ShowWorkHoursId, "0");
            }

            if (_MoxieTabControl.TabWindowGroup != null)
            {
                // Every open calendar tab takes the new first day and the new work-hour display.
                foreach (DockWindow dw in _MoxieTabControl.TabWindowGroup.Items)
                {
                    FrmSchedule fs = GetDockWindowWinFormSchedule(dw);
                    if (fs != null)
                    {
                        fs.SchedulerControl.OptionsView.FirstDayOfWeek = firstDayOfWeek;
                        fs.ShowWorkTime = showWorkHours;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the selected data server.
        /// </summary>
        /// <param name="dataServer">The data server.</param>
        public void SetSelectedDataServer(BackboneConnection dataServer)
        {
            if (_MoxieTabControl.TabWindowGroup != null)
            {
                // Each calendar tab's schedule is handed LocalServer.
                foreach (DockWindow dw in _MoxieTabControl.TabWindowGroup.Items)
                {
                    FrmSchedule fs = GetDockWindowWinFormSchedule(dw);
                    if (fs != null)
                    {
                        fs.LocalServer = LocalServer;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the selected document window.
        /// </summary>
        /// <param name="dw">The dw.</param>
        public void SetSelectedDocumentWindow(DockWindow dw)
        {
            // Selects the tab, points the ribbon commands at it and puts keyboard focus into its
            // scheduler; a null window is ignored.
            if (dw != null)
            {
                _MoxieTabControl.TabWindowGroup.SelectedItem = dw;

                SetupModuleBindings(dw);

                FrmSchedule activeSchedule = GetDockWindowWinFormSchedule(dw);

                if (activeSchedule != null)
                {
                    activeSchedule.SchedulerControl.Focus();
                }
            }
        }

        /// <summary>
        /// Sets the selected type of the item.
        /// </summary>
        /// <param name="selectedItemType">Type of the selected item.</param>
        public void SetSelectedItemType(ModuleCommon.ScheduledType selectedItemType)
        {
            // The type is kept for later and pushed into the AddItemType of every open schedule.
            _SelectedItemType = selectedItemType;

            if (_MoxieTabControl.TabWindowGroup != null)
            {
                foreach (DockWindow dw in _MoxieTabControl.TabWindowGroup.Items)
                {
                    FrmSchedule fs = GetDockWindowWinFormSchedule(dw);
                    if (fs != null)
                    {
                        fs.AddItemType = _SelectedItemType;
                    }
                }
            }
        }

        public void ShutDownServer()
        {
            // Does nothing when no LocalServer was ever set.
            if (LocalServer != null)
            {
                LocalServer.ShutdownServer();
            }
        }

        /// <summary>
        /// Tabs the count.
        /// </summary>
        /// <returns></returns>
        public int TabCount()
        {
            // Counts every item in the tab group, and 0 when there is no group.
            if (_MoxieTabControl.TabWindowGroup != null)
            {
                return _MoxieTabControl.TabWindowGroup.Items.Count;
            }

            return 0;
        }

        #endregion _CalendarMethods

        #region _StaticMethods

        /// <summary>
        /// Creates the calendar navigation panel.
        /// </summary>
        /// <param name="scheduleControl">The schedule control.</param>
        /// <param name="mainForm">The main form.</param>
        /// <returns></returns>
        private static WindowsFormsHost CreateCalendarNavigationPanel(FrmSchedule scheduleControl, MainForm mainForm)
        {
            // The navigator's date selector is bound to this tab's scheduler, so each tab carries
            // its own navigation panel; it is kept in the dock window's Tag and shown in
            // dockCalendar when the tab becomes active.
            var wh = new WindowsFormsHost {Background = Brushes.White};

            var fCal = new FrmCalendar(mainForm);
            fCal.DateSelectorControl.SchedulerControl = scheduleControl.SchedulerControl;

            wh.Child = fCal;
            return wh;
        }

        /// <summary>
        /// Gets the day.
        /// </summary>
        /// <param name="day">int - First day of week</param>
        /// <returns></returns>
        private static FirstDayOfWeek GetDay(int day)
        {
            // A plain cast with no range check, so a stored integer outside the enum still comes
            // back as an enum value.
            return (FirstDayOfWeek)day;
        }

        /// <summary>
        /// Gets the name of the dock window's file.
        /// </summary>
        /// <param name="dw">The dw.</param>
        /// <returns></returns>
        private static string GetDockWindowFileName(DockWindow dw)
        {
            if (dw != null)
            {
                // The description holds the full path or locator of a saved tab and is empty for a
                // new one; a null window gives null.
                return dw.Description;
            }
            return null;
        }

        /// <summary>
        /// Gets the dock window's scheduler control.
        /// </summary>
        /// <param name="dw">The dw.</param>
        /// <returns></returns>
        private static SchedulerControl GetDockWindowScheduleControl(DockWindow dw)
        {
            // Walks the structure built by CreateNewCalendar: Tag must be a WindowsFormsHost and
            // Content a DockPanel whose host child holds a FrmSchedule; any other window yields
            // null.
            if (dw != null)
            {
                if (dw.Tag is WindowsFormsHost)
                {
                    if (dw.Content is DockPanel)
                    {
                        foreach (UIElement ui in (dw.Content as DockPanel).Children)
                        {
                            if (ui is WindowsFormsHost)
                            {
                                var wh = ui as WindowsFormsHost;
                                if (wh.Child is FrmSchedule)
                                {
                                    return (wh.Child as FrmSchedule).SchedulerControl;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the dock window WinForm schedule control.
        /// </summary>
        /// <param name="dw">The dw.</param>
        /// <returns></returns>
        private static FrmSchedule GetDockWindowWinFormSchedule(DockWindow dw)
        {
            // Same walk as GetDockWindowScheduleControl, but returns the FrmSchedule itself
            // instead of its scheduler.
            if (dw != null)
            {
                if (dw.Tag is WindowsFormsHost)
                {
                    if (dw.Content is DockPanel)
                    {
                        foreach (var ui in (dw.Content as DockPanel).Children)
                        {
                            if ((ui is WindowsFormsHost) && ((ui as WindowsFormsHost).Child is FrmSchedule))
                            {
                                return ((ui as WindowsFormsHost).Child as FrmSchedule);
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the name of the file from path.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        private static string GetFileNameFromPath(string fileName)
        {
            // For a locator everything after the last "|" is kept, so "Root|Schedules|Week" gives
            // "Week"; any other name loses its folder and extension, so "Week.sched" in any folder
            // gives "Week".
            if (LocatorTokenizer.IsLocator(fileName))
            {
                string newFileName = fileName;

                while (newFileName.Contains("|"))
                {
                    newFileName = newFileName.Substring(newFileName.IndexOf("|") + 1);
                }

                return newFileName;
            }
            else
            {
                return Path.GetFileNameWithoutExtension(fileName);
            }
        }

        public Linq.XElement PropertiesToXmlElement(object created)
        {
            string pathVal;

            pathVal = DateTime.Now.ToString();
            // CreationDate takes the given value unless it is null or its text contains "Header",
            // in which case the current time is used; LastModifiedDate is always the current time,
            // formatted with the current culture.
            if (created != null && !created.ToString().Contains("Header"))
                pathVal = created as string;


            Linq.XElement xel1 = new Linq.XElement("Properties", new object[] 
                   {   
                       new Linq.XElement("CreationDate", pathVal), 
                       new Linq.XElement("LastModifiedDate", DateTime.Now.ToString()),
                       new Linq.XElement("ModifiedBy", LocalServer.UserName)

                   }
                           );

            return xel1; 

        }

        /// <summary>
        /// Gets the schedule collection as string.
        /// </summary>
        /// <param name="col">The col.</param>
        /// <param name="createdDate">The created date.</param>
        /// <returns></returns>
        private string GetScheduleCollectionAsString(AppointmentCollection col,object createdDate)
        {

            // The root carries the assembly version and a Properties element; the appointments are
            // added after them, and LoadSchedule finds both parts again by element name.
            Linq.XElement xmlData = new Linq.XElement("MoxieSchedule",
                     new Linq.XAttribute("Version", Assembly.GetExecutingAssembly().GetName().Version.ToString()),
                    new Linq.XElement(PropertiesToXmlElement(createdDate))
               );

            string data = string.Empty;

            // Appointments are serialized through a fixed file under the local application data
            // folder and then read back as text; the folder is created on first use.
            string exePath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) +
                             "\\Daltemex\\Schedule Module";

            if (!Directory.Exists(exePath))
                Directory.CreateDirectory(exePath);

            exePath += "\\scheduleData.xml";

            // An empty collection adds no appointment element, and the file from an earlier save
            // is left as it was.
            if (col != null && col.Count > 0)
            {
                col.WriteXml(exePath);

                // The FileStream is closed when the StreamReader wrapping it is disposed.
                var fs = new FileStream(exePath, FileMode.Open, FileAccess.Read);

                using (var sw = new StreamReader(fs))
                {
                    data = sw.ReadToEnd();
                }
            }

            if (!string.IsNullOrEmpty(data))
            {
                // Parsing the text nests the appointment XML as an element instead of adding it as
                // escaped text.
                Linq.XElement items = Linq.XElement.Parse(data);
                xmlData.Add(items);
            }
            return xmlData.ToString();
        }

        /// <summary>
        /// Loads the schedule collection.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="col">The col.</param>
        private static void LoadScheduleCollection(string fileName, AppointmentCollection col)
        {
            // Reads only when both a collection and a file name are given; otherwise nothing
            // happens.
            if (col != null && !(string.IsNullOrEmpty(fileName)))
            {
                col.ReadXml(fileName);
            }
        }

        /// <summary>
        /// Saves the schedule collection.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="col">The col.</param>
        private void SaveScheduleCollection(string fileName, AppointmentCollection col)
        {
            if (col != null && !string.IsNullOrEmpty(fileName))
            {
                // The creation date comes from ActiveSchedule.Tag, which LoadSchedule filled from
                // the opened file. FileMode.Create replaces any existing file, and an error shows
                // a message naming the file.
                string data = GetScheduleCollectionAsString(col,ActiveSchedule.Tag);
                try
                {
                    var fs = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite);

                    using (var sw = new StreamWriter(fs))
                    {
                        sw.Write(data);
                    }
                }
                catch (Exception)
                {
                    System.Windows.Forms.MessageBox.Show(
                        string.Format("{0} [{1}]", Daltemex.Schedule.Properties.Resources.CouldNotSaveTheFile, fileName),
                        Daltemex.Schedule.Properties.Resources.ErrorSaving, System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Strings to UTF8 byte array.
        /// </summary>
        /// <param name="pXmlString">The p XML string.</param>
        /// <returns></returns>
        private static byte[] StringToUTF8ByteArray(String pXmlString)
        {
            // GetBytes returns the characters only, with no byte-order mark, which is what
            // LoadSchedule feeds to ReadXml.
            var encoding = new UTF8Encoding();
            return encoding.GetBytes(pXmlString);
        }

        #endregion _StaticMethods

        #region _Privates

        /// <summary>
        /// Checks whether the user should have write access within the specified folder.
        /// </summary>
        /// <param name="backboneConnection"></param>
        /// <param name="selectedFolder"> </param>
        /// <returns></returns>
        private bool CheckFolderAccess(BackboneConnection backboneConnection, BackboneDataFolder selectedFolder)
        {
            // Three gates: the folder permits new items, the connection may append-publish to it,
            // and the folder's access attributes contain every bit of NonInheritedWriteAccess.
            // Missing or wrongly typed AccessAttributes metadata counts as AllAccess.
            if (BackboneDataPermissions.IsNewItemPermitted(selectedFolder) &&
                backboneConnection.CanAppendPublish(selectedFolder))
            {
                AccessAttributes accessAttributes;
                MetaDataField accessAttributesField;

                if ((selectedFolder.SystemMetadata.TryGetValue(
                    "AccessAttributes", out accessAttributesField))
                    && (accessAttributesField.DataType == BackboneDataType.AccessAttributesDataType))
                {
                    accessAttributes = (AccessAttributes)accessAttributesField.Value;
                }
                else
                {
                    accessAttributes = AccessAttributes.AllAccess;
                }
                return ((int)accessAttributes & (int)AccessAttributes.NonInheritedWriteAccess) ==
                       (int)AccessAttributes.NonInheritedWriteAccess;
            }
            return false;
        }

        /// <summary>
        /// Closes the startup tab window.
        /// </summary>
        private void CloseStartupTabWindow()
        {
            // Closes the tab at index 0 when any tab is visible, and restarts the numbering of new
            // unnamed tabs.
            if (_MoxieTabControl.VisibleTabs > 0)
            {
                _NewTabCount = 0;
                var dwRemove = _MoxieTabControl.TabWindowGroup.Items[0] as DockWindow;

                if (dwRemove != null)
                {
                    dwRemove.Close();
                }
            }
        }

        /// <summary>
        /// Couldnots the locate.
        /// </summary>
        /// <param name="path">The path.</param>
        private void CouldNotLocate(string path)
        {
            // Shows only the short name from GetFileNameFromPath, not the full path or locator.
            System.Windows.Forms.MessageBox.Show(
                string.Format(Daltemex.Schedule.Properties.Resources.CouldNotLocateTheScheduleFile0,
                              GetFileNameFromPath(path)), Daltemex.Schedule.Properties.Resources.FileLocationError,
                System.Windows.Forms.MessageBoxButtons.OK,
                System.Windows.Forms.MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Creates the new calendar.
        /// </summary>
        /// <returns></returns>
        private DockWindow CreateNewCalendar()
        {
            DockWindow newCalendar = _MoxieTabControl.NewMoxieDockWindow();

            // The FrmSchedule gets the shared icons and the current LocalServer, which is null
            // until the server is assigned, and the current first-day and work-hour values.
            var fs = new FrmSchedule(CalendarImages, LocalServer, this)
            {
                Dock = System.Windows.Forms.DockStyle.Fill,
                
            };

            fs.SchedulerControl.OptionsView.FirstDayOfWeek = FirstDayOfWeek;
            fs.ShowWorkTime = _ShowWorkHours;

            // Modified notifications go to ScheduleWasModified, which updates the "*" header mark.
            fs.ScheduleModified += ScheduleWasModified;
            // The new schedule becomes ActiveSchedule immediately, before its tab has been added.
            ActiveSchedule = fs;
            var wh = new WindowsFormsHost{Background = Brushes.White};

            wh.Child = fs;

            // LastChildFill makes the WindowsFormsHost, added last, fill the panel, while a 1×1
            // button is docked ahead of it; the lookup helpers search these children for the host.
            var dp = new DockPanel { LastChildFill = true };
            var btn = new System.Windows.Controls.Button { Height = 1, Width = 1 };

            dp.Children.Add(btn);
            dp.Children.Add(wh);
            newCalendar.Content = dp;
            // The Tag carries the navigation panel; activation and the lookup helpers treat a
            // WindowsFormsHost Tag as the mark of a calendar tab.
            newCalendar.Tag = CreateCalendarNavigationPanel(fs, this);

            // New calendars open in work-week view.
            fs.SchedulerControl.ActiveViewType = SchedulerViewType.WorkWeek;

            return newCalendar;
        }

        /// <summary>
        /// Datas the server is now connected.
        /// </summary>
        private void DataServerIsNowConnected()
        {
            // From here IsLatest completions reach RemoteDataServer_IsLatestQueryCompleted, which
            // is what turns a server item into a tab.
            Connection.IsLatestQueryCompleted += RemoteDataServer_IsLatestQueryCompleted;
            SetSelectedDataServer(Connection);
            // Asks WPF to re-evaluate the CanExecute state of commands, so commands depending on
            // the connection refresh.
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
            
            try
            {
                // See if we have a specified startup item.
                if (!string.IsNullOrEmpty(StartupItemPath))
                {
                    // A locator opens as a server item, anything else as a local file.
                    LoadSelectedSchedule(StartupItemPath, LocatorTokenizer.IsLocator(StartupItemPath));
                }
            }
            finally
            {
                // Startup ends even if loading throws, so closing the last tab adds a replacement
                // tab again.
                Startup = false;
            }
        }

        /// <summary>
        /// Handles the Activated event of the dockWindow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void DockWindowActivated(object sender, RoutedEventArgs e)
        {
            LogAction(GetDockWindowFileName(sender as DockWindow) + " Activated");

            // Only calendar tabs, recognised by their WindowsFormsHost Tag, become active; other
            // windows are ignored.
            if ((sender as DockWindow).Tag is WindowsFormsHost)
            {
                SetupActiveWindow(sender as DockWindow);
            }
        }

        /// <summary>
        /// Handles the Closed event of the DockWindow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void DockWindowClosed(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Handles the Closing event of the DockWindow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DevComponents.WpfDock.CancelSourceRoutedEventArgs"/> instance containing the event data.</param>
        private void DockWindowClosing(object sender, CancelSourceRoutedEventArgs e)
        {
            var dw = (e.OriginalSource as DockWindow);

            var fs = GetDockWindowWinFormSchedule(dw);

            if (fs != null)
            {
                // An unsaved tab is selected and the user asked: Cancel keeps it open, Yes saves
                // and keeps it open if the save fails, No closes it without saving.
                if (fs.Modified)
                {
                    _ModuleRef.HostExtras.Select(ScheduleModule.ApplicationName, string.Empty);
                    SetSelectedDocumentWindow(dw);

                    System.Windows.Forms.DialogResult result = MoxieTabControl.SaveTabPrompt(dw.Header.ToString());

                    if (result == System.Windows.Forms.DialogResult.Cancel)
                    {
                        e.Cancel = true;
                    }
                    else if (result == System.Windows.Forms.DialogResult.Yes)
                    {
                        if (SaveSelectedCalendar())
                            e.Cancel = false;
                        else e.Cancel = true;
                    }
                }
            }

            // Closing the only tab outside startup creates a fresh unnamed tab numbered 1, so one
            // calendar stays open.
            if ((_MoxieTabControl.TabWindowGroup.Items.Count == 1) && !Startup && !e.Cancel)
            {
                _NewTabCount = 0;
                AddNewUnnamedCalendar();
            }

            // A cancelled close during shutdown clears ShutDownRequest, which makes
            // RequestShutDown stop and return false.
            if (ShutDownRequest && e.Cancel)
            {
                ShutDownRequest = false;
            }

            if (!e.Cancel)
            {
                LogAction(GetDockWindowFileName(dw) + " Closing");
            }
        }

        /// <summary>
        /// Handles the Deactivated event of the dockWindow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void DockWindowDeactivated(object sender, RoutedEventArgs e)
        {
            var dw = (e.OriginalSource as DockWindow);
            // Focus is put back on the window that was just deactivated.
            dw.Focus();

            LogAction(GetDockWindowFileName(dw) + " was Deactivated");
        }

        /// <summary>
        /// Ensures the paths are setup.
        /// </summary>
        /// <param name="connection"> </param>
        private void EnsurePathsAreSetup(BackboneConnection connection)
        {
            // Makes sure the default schedule, media, layout and playlist folders exist on the
            // connection; the open and save dialogs use these as their default directories.
            connection.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.SchedulePath));
            connection.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.MediaPath));
            connection.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.LayoutPath));
            connection.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.PlaylistPath));
        }

        /// <summary>
        /// Determines whether [is local file] [the specified file name].
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>
        ///   <c>true</c> if [is local file] [the specified file name]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsLocalFile(string fileName)
        {
            // Empty names are not local; any name IsLocator rejects is treated as a local path.
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }

            if (!LocatorTokenizer.IsLocator(fileName))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Loads the dock layout.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void LoadDockLayout(object sender, RoutedEventArgs e)
        {
            // Restores the layout kept by SaveDockLayout; before any save, instructions are shown
            // instead.
            if (m_Layout.Length > 0)
            {
                _MainDock.Layout = m_Layout;
            }
            else
            {
                System.Windows.MessageBox.Show("Click Save to save docking layout, then rearrange the windows and load it by clicking Load.");
            }
        }

        /// <summary>
        /// Loads the schedule.
        /// </summary>
        /// <param name="fullFileName">Name of the file.</param>
        /// <param name="xmlData">The XML data.</param>
        private void LoadSchedule(string fullFileName, string xmlData)
        {
            // An empty name opens the open dialog instead of a tab.
            if (!string.IsNullOrEmpty(fullFileName))
            {
                DockWindow newCalendar = SetupNewCalendarDockWindow();

                if (newCalendar != null)
                {
                    // The tab is named, added to recent items and selected before the data is
                    // read; if reading fails the tab is removed, while the recent item stays.
                    IdentifyDockWindow(newCalendar,GetFileNameFromPath(fullFileName), fullFileName);

                    _ModuleRef.RecentItems.Add(GetFileNameFromPath(fullFileName), fullFileName);
                    _MoxieTabControl.AddMoxieTab(newCalendar, true, false);
                    SetSelectedDocumentWindow(newCalendar);

                    try
                    {
                        SchedulerControl schedulerControl = GetDockWindowScheduleControl(newCalendar);

                        if (schedulerControl != null)
                        {
                            if (!string.IsNullOrEmpty(xmlData))
                            {
                                // Data in the MoxieSchedule wrapper is unwrapped: the Items child
                                // becomes the XML read below, and Properties/CreationDate goes
                                // into FrmSchedule.Tag so a later save keeps that date. XML
                                // without the wrapper is read as it is.
                                if (xmlData.Contains("MoxieSchedule"))
                                {
                                    Linq.XElement xDoc = Linq.XElement.Parse(xmlData);
                                    foreach (var type in xDoc.Elements())
                                    {
                                        if (type.Name.ToString().Equals("Items"))
                                        {
                                            xmlData = type.ToString();
                                        }
                                        else
                                        {
                                            if (type.Name.ToString().Equals("Properties"))
                                            {
                                                foreach (var childType in type.Elements())
                                                {
                                                    if (childType.Name.ToString().Equals("CreationDate"))
                                                    {
                                                        var fs = GetDockWindowWinFormSchedule(newCalendar);
                                                        if (fs != null)
                                                        {
                                                            fs.Tag = childType.Value;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // The appointment XML is read from its UTF-8 bytes into the tab's
                                // storage; any exception while parsing or reading removes the tab
                                // again.
                                AppointmentCollection col = schedulerControl.Storage.Appointments.Items;
                                Stream stream = new MemoryStream(StringToUTF8ByteArray(xmlData), false);
                                col.ReadXml(stream);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        _MoxieTabControl.TabWindowGroup.Items.Remove(newCalendar);
                    }
                }
            }
            else
            {
                LoadAScheduleDialog();
            }
        }

        /// <summary>
        /// Handles the Initialized event of the LocalServer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void LocalServer_Initialized(object sender, EventArgs e)
        {
            // The first known data server, when there is one, replaces RemoteServerAlias and is
            // connected if its alias resolves.
            if (LocalServer.DataServers.Count > 0)
            {
                RemoteServerAlias = LocalServer.DataServers[0].ToString();
            }

            if (!string.IsNullOrEmpty(RemoteServerAlias))
            {
                BackboneServerIdentifier info = LocalServer.ResolveAlias(RemoteServerAlias);
                if (info != null)
                {
                    ConnectToDataServer(info);
                }
            }

            // Every existing tab's schedule gets the now running LocalServer, including the tab
            // built before it existed.
            if (_MoxieTabControl.TabWindowGroup != null)
            {
                foreach (DockWindow dw in _MoxieTabControl.TabWindowGroup.Items)
                {
                    FrmSchedule fs = GetDockWindowWinFormSchedule(dw);
                    if (fs != null)
                    {
                        fs.LocalServer = LocalServer;
                    }
                }
            }

            // Stored settings are read, or created from the current values: work hours from the
            // current flag and the first day from 0. A stored day that does not parse also gives
            // 0, since TryParse sets 0 on failure.
            _ShowWorkHours = SetupBooleanParam(_ShowWorkHoursId, _ShowWorkHours);

            int day = 0;
            Int32.TryParse(SetupParam(_FirstDayOfWeekId, day.ToString()), out day);

            // Applying the settings also writes them back and pushes them to every tab.
            SetCalendarViewSettings(GetDay(day), _ShowWorkHours);
        }

        /// <summary>
        /// Opens the schedule item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="server"> </param>
        private void OpenScheduleItem(BackboneDataItem item,BackboneConnection server)
        {
            // Only items with an "Extension" metadata field are looked at, and items without it
            // are ignored with no message; "sched" in any letter case loads the item by its
            // locator, any other extension gets an invalid-schedule warning.
            if (item != null && item.SystemMetadata.ContainsKey("Extension"))
            {
                var metaData = new MetaDataField("Extension");

                if (item.SystemMetadata.TryGetValue("Extension", out metaData) && metaData.Value.ToString().ToUpper().Equals(_ScheduleExtension.ToUpper()))
                {
                    LoadSelectedSchedule(item.ToString(),true);
                }
                else
                {
                    var message = string.Format("{0} [{1}] {2}", Daltemex.Schedule.Properties.Resources.YourSelection, item.ToString(), Daltemex.Schedule.Properties.Resources.IsNotAValidScheduleFile);
                    var caption = Daltemex.Schedule.Properties.Resources.InvalidSchedule;

                    System.Windows.Forms.MessageBox.Show(message, caption, System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Processes the data server schedule.
        /// </summary>
        /// <param name="itemPointer">The item pointer.</param>
        private void ProcessDataServerSchedule(BackboneDataPointer itemPointer)
        {
            // A valid pointer starts an IsLatest query, and the item becomes a tab when that query
            // completes; an invalid pointer is reported using its text.
            if (itemPointer.IsValid)
            {
                var item = (Connection[itemPointer] as BackboneDataItem);

                if (item != null)
                {
                    Connection.IsLatest(item, item);
                }
            }
            else
            {
                CouldNotLocate(itemPointer + "");
            }
        }

        /// <summary>
        /// Processes the latest schedule.
        /// </summary>
        /// <param name="item">The item.</param>
        private void ProcessLatestSchedule(BackboneDataItem item)
        {
            // The item's value is the schedule XML, and its string form is the name used for the
            // tab and for spotting an already open schedule.
            string value = item.Value.ToString();
            LoadAScheduleFromCode(item + "", value);
            _ModuleRef.RecentItems.Add(item.Name, item.Pointer + "");

            // A pending startup item is now done: the path is cleared and the tab at index 0
            // closed.
            if (!string.IsNullOrEmpty(StartupItemPath))
            {
                StartupItemPath = string.Empty;
                // close the window being shown on load.
                CloseStartupTabWindow();
            }
        }

        /// <summary>
        /// Saves the persistent calendar.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        private bool SaveCalendar(string fileName)
        {
            bool saved = false;

            // Three routes: a local path writes the file, a locator with a connected server
            // overwrites the existing item, and no server means Save As. A locator whose pointer
            // is not valid returns false without a message.
            if (IsLocalFile(fileName))
            {
                SaveScheduleCollection(fileName, ActiveSchedule.SchedulerControl.Storage.Appointments.Items);
                SetScheduleModified(false);
                saved = true;
            }
            else if ((Connection != null) && (LocalServer.IsDataServerConnected))
            {
                string xmlData = GetScheduleCollectionAsString(ActiveSchedule.SchedulerControl.Storage.Appointments.Items,ActiveSchedule.Tag);

                BackboneDataPointer itemPointer = Connection.ResolvePointer(fileName);

                if (itemPointer != null && itemPointer.IsValid)
                {
                    var item = Connection[itemPointer] as BackboneDataItem;

                    // The item must exist and, when it has a parent folder, that folder must pass
                    // CheckFolderAccess; otherwise nothing is written and an access-denied message
                    // appears.
                    if (item == null || (item.Parent != null && !CheckFolderAccess(Connection, item.Parent)))
                    {
                        ShowAccessDeniedMessage(Daltemex.Schedule.Properties.Resources.UnableToSaveFileChanges);
                    }
                    else
                    {
                        item.DataType = BackboneDataType.ScheduleDataType;
                        item.Value = xmlData;
                        SetScheduleModified(false);
                        saved = true;
                    }
                }
            }
            else
            {
                saved = SaveAsCalendar();
            }

            return saved;
        }

        /// <summary>
        /// Saves the dock layout.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void SaveDockLayout(object sender, RoutedEventArgs e)
        {
            // Captures the current docking layout into m_Layout for LoadDockLayout to restore.
            m_Layout = _MainDock.Layout;
        }

        /// <summary>
        /// Handles the Modified event of the fs control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void ScheduleWasModified(object sender, EventArgs e)
        {
            // Mirrors the Modified flag of ActiveSchedule, not of the sender, into the header
            // mark.
            if (ActiveSchedule != null)
            {
                SetScheduleModified(ActiveSchedule.Modified);
            }
        }

        /// <summary>
        /// Sets the active schedule view.
        /// </summary>
        /// <param name="dw">The dw.</param>
        private void SetActiveScheduleView(DockWindow dw)
        {
            // Makes the window's schedule the ActiveSchedule and selects the window in the tab
            // group.
            ActiveSchedule = GetDockWindowWinFormSchedule(dw);
            _MoxieTabControl.TabWindowGroup.SelectedItem = dw;
        }

        /// <summary>
        /// Sets the schedule modified.
        /// </summary>
        /// <param name="modified">if set to <c>true</c> modified.</param>
        private void SetScheduleModified(bool modified)
        {
            // When modified, one "*" is added to the active header, so "Week" becomes "Week*";
            // when clean, every "*" in it is removed. The schedule's own flag is written only when
            // it differs.
            if (ActiveSchedule != null)
            {
                if (modified)
                {
                    if (!_ActiveDockWindow.Header.ToString().Contains("*"))
                        _ActiveDockWindow.Header = string.Format("{0}*", _ActiveDockWindow.Header);
                }
                else
                {
                    _ActiveDockWindow.Header = _ActiveDockWindow.Header.ToString().Replace("*", "");
                }

                if (ActiveSchedule.Modified != modified)
                {
                    ActiveSchedule.Modified = modified;
                }
            }
        }
        /// <summary>
        /// Setups the active calendar dock window.
        /// </summary>
        /// <param name="dw">The dw.</param>
        private void SetupActiveWindow(DockWindow dw)
        {
            // _ActiveDockWindow is set even for a null or non-calendar window; only calendar tabs
            // swap the navigation panel, become ActiveSchedule, take the ribbon bindings and get
            // focus.
            _ActiveDockWindow = dw;

            if (dw != null && dw.Tag is WindowsFormsHost)
            {
                LogAction(GetDockWindowFileName(dw) + " now Active Window");
                dockCalendar.Content = dw.Tag as WindowsFormsHost;

                if (dw.Content is DockPanel)
                {
                    SetActiveScheduleView(dw);
                    SetupModuleBindings(dw);
                    dw.Focus();
                }
            }
        }

        /// <summary>
        /// Setups the boolean param.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="value">if set to <c>true</c> [value].</param>
        /// <returns></returns>
        private bool SetupBooleanParam(string id, bool value)
        {
            // Reads a flag kept as "1" or "0" in LocalServer.Private. A missing item is created
            // from value; an existing one wins, and any text other than "1" reads as false. With
            // no LocalServer, value comes back unchanged.
            if (LocalServer == null)
            {
                return value;
            }
            string newValue = "0";

            if (value)
            {
                newValue = "1";
            }

            var paramItem = LocalServer.Private.FindItem(id);

            if (paramItem == null)
            {
                LocalServer.AddItem(LocalServer.Private, new BackboneDataItem(id, newValue, BackboneDataType.StringDataType));
            }
            else
            {
                newValue = (string)paramItem.Value;
            }

            return newValue.Equals("1");
        }

        /// <summary>
        /// Setups the module bindings.
        /// </summary>
        /// <param name="dw">The dw.</param>
        private void SetupModuleBindings(DockWindow dw)
        {
            // Points all twelve ribbon commands at this dock window, so their routed commands act
            // on this tab.
            _ModuleRibbon._ViewDay.CommandTarget = dw;
            _ModuleRibbon._ViewWeek.CommandTarget = dw;
            _ModuleRibbon._ViewWorkWeek.CommandTarget = dw;
            _ModuleRibbon._ViewMonth.CommandTarget = dw;
            _ModuleRibbon._SelectLayout.CommandTarget = dw;
            _ModuleRibbon._SelectMedia.CommandTarget = dw;
            _ModuleRibbon._SelectPlayList.CommandTarget = dw;
            _ModuleRibbon._Cut.CommandTarget = dw;
            _ModuleRibbon._Copy.CommandTarget = dw;
            _ModuleRibbon._Delete.CommandTarget = dw;
            _ModuleRibbon._Paste.CommandTarget = dw;
            _ModuleRibbon._Properties.CommandTarget = dw;
        }

        /// <summary>
        /// Setups the new calendar dock window.
        /// </summary>
        private DockWindow SetupNewCalendarDockWindow()
        {
            // Makes a new calendar active at once: it becomes ActiveSchedule, its navigation panel
            // is shown and it becomes _ActiveDockWindow, before the caller adds it as a tab.
            DockWindow newCalendar = CreateNewCalendar();

            if (newCalendar != null)
            {
                SetActiveScheduleView(newCalendar);
                dockCalendar.Content = newCalendar.Tag as WindowsFormsHost;
                _ActiveDockWindow = newCalendar;
            }

            return newCalendar;
        }

        private string SetupParam(string id, string value)
        {
            // String version of SetupBooleanParam: returns the stored text when the item exists,
            // otherwise stores value and returns it; with no LocalServer, value is returned
            // unchanged.
            if (LocalServer == null)
            {
                return value;
            }

            string newValue = value;
            var paramItem = LocalServer.Private.FindItem(id);

            if (paramItem == null)
            {
                LocalServer.AddItem(LocalServer.Private, new BackboneDataItem(id, value, BackboneDataType.StringDataType));
            }
            else
            {
                newValue = (string)paramItem.Value;
            }

            return newValue;
        }

        /// <summary>
        /// Shows the access denied message.
        /// </summary>
        /// <param name="text">The text.</param>
        private void ShowAccessDeniedMessage(string text)
        {
            // Uses the WPF message box, unlike the WinForms boxes used for the other errors here.
            System.Windows.MessageBox.Show(text, Daltemex.Schedule.Properties.Resources.AccessDenied, MessageBoxButton.OK,
                MessageBoxImage.Error);
        }

        /// <summary>
        /// Updates the backbone value.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="newValue">The new value.</param>
        private void UpdateBackboneValue(string id, string newValue)
        {
            // Writes only into an item that already exists; with no LocalServer or no such item,
            // nothing is stored.
            if (LocalServer == null)
            {
                return;
            }

            var paramItem = LocalServer.Private.FindItem(id);
            if (paramItem != null)
            {
                paramItem.Value = newValue;
            }
        }

        /// <summary>
        /// Handles the VisibleChanged event of the Window control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void WindowVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Handles the Initialized event of the _DataServer control.
        /// </summary>
        private void _DataServer_Initialized()
        {
               DataServerIsNowConnected();
        }

        /// <summary>
        /// Handles the IsLatestQueryCompleted event of the RemoteDataServer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Daltemex.Data.OperationResultEventArgs&lt;System.Boolean&gt;"/> instance containing the event data.</param>
        private void RemoteDataServer_IsLatestQueryCompleted(object sender, OperationResultEventArgs<bool> e)
        {
            // Any completion that carries a schedule item in UserState is loaded, whatever
            // e.Result reports; the item is fetched again from the connection by its pointer
            // first.
            BackboneDataItem osItem = e.UserState as BackboneDataItem;


            if (osItem != null)
            {
                if ((osItem.DataType == BackboneDataType.ScheduleDataType))
                {
                    BackboneDataItem item = Connection[osItem.Pointer] as BackboneDataItem;
                    ProcessLatestSchedule(item);
                }
            }
        }

        /// <summary>
        /// Handles the Initialized event of the _RemoteDataServer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void _RemoteDataServer_Initialized(object sender, EventArgs e)
        {
            // Unsubscribes first so a later initialization does not repeat this setup, then
            // creates the default folders and continues as for a ready connection.
            Connection.Initialized -= _RemoteDataServer_Initialized;
            EnsurePathsAreSetup(sender as BackboneConnection);
            _DataServer_Initialized();
        }

        /// <summary>
        /// Handles the PointerResolved event of the selectedValue control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Daltemex.Data.PointerResolvedEventArgs"/> instance containing the event data.</param>
        private void selectedValue_PointerResolved(object sender, PointerResolvedEventArgs e)
        {
         // Resolved pointers go through ProcessDataServerSchedule, which reports them when they
         // are still not valid.
         var pointer =  (sender as BackboneDataPointer);
            if (pointer != null)
            {
                ProcessDataServerSchedule(pointer);
            }
        }
        #endregion _Privates

        private void OpenModuleItem(string path, bool isLayout)
        {
            // Hands the path to the host, naming either the layout designer module or the playlist
            // builder module to open it in.
            if (isLayout)
            {
                _ModuleRef.HostExtras.Select("Layout Designer", path);
            }
            else
            {
                _ModuleRef.HostExtras.Select("Playlist Builder", path);
            }
                
        }

        /// <summary>
        /// Opens the selected Moxie items.
        /// </summary>
        public void OpenSelectedMoxieItems()
        {
            // Each selected appointment's Description is taken as the item path; LabelId 1 opens
            // it as a layout, any other label as a playlist. The schedule is marked modified
            // first.
            if (ActiveSchedule != null)
            {
                ActiveSchedule.Modified = true;

                if (ActiveSchedule.SchedulerControl.SelectedAppointments.Count == 1)
                {
                    var apt = ActiveSchedule.SchedulerControl.SelectedAppointments[0];
                    OpenModuleItem(apt.Description, apt.LabelId == 1);
                }
                else
                {
                    foreach (Appointment apt in ActiveSchedule.SchedulerControl.SelectedAppointments)
                    {
                       OpenModuleItem(apt.Description, apt.LabelId == 1);
                    }
                }
            }
        }
    }
}
