/*
 * Plugs a calendar-scheduling module into a host application. Init registers icons, names and
 * event handlers on the host's Properties, and Activate lazily builds the ribbon and the main form
 * and hands their content back to the host. Once a dock window is active, InitializeCommands binds
 * routed commands on the main form, so ribbon buttons reach the OnCanExecute and OnExecute
 * handlers. Those handlers mostly delegate to MainForm and to its ActiveSchedule's
 * SchedulerControl. The ribbon layout sits in a static field shared by all instances, while the
 * main form and options form belong to each instance; unloading asks MainForm to shut down before
 * both references are dropped.
 */
using DevExpress.XtraScheduler;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using DevComponents.WpfRibbon;
using static Daltemex.Schedule.ModuleCommon;
using Daltemex.Controls.Dialogs;
using Daltemex.Module;
using Daltemex.Moxie.ImageResources;
using Daltemex.Presentation;
using Infralution.Localization.Wpf;
using Daltemex.Schedule.Properties;

namespace Daltemex.Schedule
{
    /// <summary>
    /// Handlers are subscribed only in Init, so none of the module event handlers below runs before
    /// Init has completed with a non-null Properties.
    /// </summary>
    public class ScheduleModule : AddInBase
    {
        /// <summary>
        /// Fixed identifier passed as a string to the MainForm constructor, together with the
        /// application name and major version below.
        /// </summary>
        public static Guid ApplicationGuid = new Guid("61E8E260-63E4-42ef-84B7-EAA46F9CE710");

        /// <summary>
        /// Held as text because MainForm receives it as a string; it is static but not readonly, so
        /// it can be reassigned at runtime.
        /// </summary>
        public static string ApplicationMajorVersion = "6";
        public static readonly string ApplicationName = "Schedule Builder";

        /// <summary>
        /// Static, so one ribbon layout is shared by every ScheduleModule instance; StudioUnloaded
        /// sets it to null and InitializeRibbon recreates it on the next use.
        /// </summary>
        private static ModuleRibbonLayout _ribbonLayout;
        /// <summary>
        /// Both images are loaded on the first read of LargeIcon or SmallIcon and cached here for
        /// later reads.
        /// </summary>
        private BitmapImage _appImage;
        private BitmapImage _appSmallImage;
        /// <summary>
        /// Created by InitializeMainForm and cleared by StudioUnloaded; most command handlers
        /// dereference it directly, so they depend on Initialize having created it first.
        /// </summary>
        private MainForm _moduleMainForm;

        /// <summary>
        /// Created on the first read of OptionsContent; ApplyOptions and CancelOptions do nothing
        /// while it is still null.
        /// </summary>
        private OptionsForm _optionForm;

        public string Description
        {
            get { return ApplicationName; }
        }

        public string Group
        {
            get { return null; }
        }

        public BitmapImage LargeIcon
        {
            get
            {
                // Loaded once and cached; later reads return the same BitmapImage.
                if (_appImage == null)
                {
                    _appImage = ImageDpiHelper.GetImageResourse("Common/ModuleImages/ScheduleBuilder_Large");
                }
                return _appImage;
            }
        }

        /// <summary>
        /// Reading this property creates the main form on first access, so the getter has a side
        /// effect that OptionsContent depends on.
        /// </summary>
        public FrameworkElement MainContent
        {
            get
            {
                InitializeMainForm();
                return _moduleMainForm;
            }
        }

        public MainForm ModuleMainForm
        {
            get { return _moduleMainForm; }
            set { _moduleMainForm = value; }
        }

        /// <summary>
        /// The options form is built around whatever _moduleMainForm holds at first access, so it
        /// must be read after MainContent, as Activate does, or it receives null.
        /// </summary>
        public FrameworkElement OptionsContent
        {
            get
            {
                if (_optionForm == null)
                {
                    _optionForm = new OptionsForm(_moduleMainForm);
                }
                return _optionForm;
            }
        }

        /// <summary>
        /// Ensures the static ribbon layout exists before returning its ribbon element, so every
        /// instance gets the same element.
        /// </summary>
        public FrameworkElement RibbonContent
        {
            get
            {
                InitializeRibbon();
                return _ribbonLayout._Ribbon;
            }
        }

        public BitmapImage SmallIcon
        {
            get
            {
                if (_appSmallImage == null)
                {
                    _appSmallImage = ImageDpiHelper.GetImageResourse("Common/ModuleImages/ScheduleBuilder_Small");
                }
                return _appSmallImage;
            }
        }

        public FrameworkElement StatusBar
        {
            get { return null; }
        }

        public FrameworkElement StatusBarContent
        {
            get { return null; }
        }

        /// <summary>
        /// Builds a relative pack URI into this assembly's resources. An assembly FullName has the
        /// form "Name, Version=..., Culture=..., PublicKeyToken=...", so splitting on commas and
        /// taking the first part gives "Name", and "Images/a.png" becomes
        /// "/Name;Component/Images/a.png".
        /// </summary>
        public static BitmapImage GetImageFromLocalResource(string ImgFileName)
        {
            // A module has a unique name
            string[] ModuleName = Assembly.GetExecutingAssembly().FullName.Split(',');

            if (ModuleName.Length != 0)
            {
                return new BitmapImage(new Uri(string.Format("/{0};Component/{1}", ModuleName[0], ImgFileName), UriKind.Relative));
            }

            return null;
        }

        /// <summary>
        /// Uses the same comma split as GetImageFromLocalResource and returns only the simple
        /// assembly name.
        /// </summary>
        public static string GetModuleName()
        {
            string[] ModuleName = Assembly.GetExecutingAssembly().FullName.Split(',');
            return ModuleName[0];
        }

        /// <summary>
        /// Initialize must run first because it creates the ribbon before the main form, and the
        /// MainForm constructor takes the ribbon layout.
        /// </summary>
        public void Activate(object sender, ModuleEventArgs e)
        {
            Initialize();

            // MainContent is assigned before OptionsContent so that the options form is
            // constructed with the main form that already exists.
            e.Properties.MainContent = MainContent;
            e.Properties.OptionsContent = OptionsContent;
            e.Properties.RibbonContent = RibbonContent;
            e.Properties.StatusBarContent = StatusBarContent;
        }

        /// <summary>
        /// Maps the first-day combo index to a FirstDayOfWeek: 0 is Sunday through 6 Saturday, and
        /// any other index, including -1 when nothing is selected, falls back to
        /// FirstDayOfWeek.System. The work-hours check box is a nullable bool, so a null state
        /// counts as false. Example: index 1 with the box checked calls
        /// SetCalendarViewSettings(Monday, true).
        /// </summary>
        public void ApplyOptions(object sender, ModuleEventArgs e)
        {
            if (_optionForm != null)
            {
                switch (_optionForm._FirstDay.SelectedIndex)
                {
                    case 0:

                        _moduleMainForm.SetCalendarViewSettings(FirstDayOfWeek.Sunday,
                            _optionForm._ShowWorkHours.IsChecked != null && _optionForm._ShowWorkHours.IsChecked.Value);

                        break;

                    case 1:

                        _moduleMainForm.SetCalendarViewSettings(FirstDayOfWeek.Monday,
                            _optionForm._ShowWorkHours.IsChecked != null && _optionForm._ShowWorkHours.IsChecked.Value);

                        break;

                    case 2:

                        _moduleMainForm.SetCalendarViewSettings(FirstDayOfWeek.Tuesday,
                            _optionForm._ShowWorkHours.IsChecked != null && _optionForm._ShowWorkHours.IsChecked.Value);

                        break;

                    case 3:

                        _moduleMainForm.SetCalendarViewSettings(FirstDayOfWeek.Wednesday,
                            _optionForm._ShowWorkHours.IsChecked != null && _optionForm._ShowWorkHours.IsChecked.Value);

                        break;

                    case 4:

                        _moduleMainForm.SetCalendarViewSettings(FirstDayOfWeek.Thursday,
                            _optionForm._ShowWorkHours.IsChecked != null && _optionForm._ShowWorkHours.IsChecked.Value);

                        break;

                    case 5:

                        _moduleMainForm.SetCalendarViewSettings(FirstDayOfWeek.Friday,
                            _optionForm._ShowWorkHours.IsChecked != null && _optionForm._ShowWorkHours.IsChecked.Value);

                        break;

                    case 6:

                        _moduleMainForm.SetCalendarViewSettings(FirstDayOfWeek.Saturday,
                            _optionForm._ShowWorkHours.IsChecked != null && _optionForm._ShowWorkHours.IsChecked.Value);

                        break;

                    default:

                        _moduleMainForm.SetCalendarViewSettings(FirstDayOfWeek.System,
                            _optionForm._ShowWorkHours.IsChecked != null && _optionForm._ShowWorkHours.IsChecked.Value);

                        break;
                }
            }
        }

        /// <summary>
        /// Calls InitializeOptionsFormValues on the options form; when the options page was never
        /// opened, there is nothing to reset.
        /// </summary>
        public void CancelOptions(object sender, ModuleEventArgs e)
        {
            if (_optionForm != null)
            {
                _optionForm.InitializeOptionsFormValues();
            }
        }

        public void Deactivate(object sender, ModuleEventArgs e)
        {
        }

        /// <summary>
        /// Focuses the main form only if it exists, but registers this module with
        /// PreviewDialogManager in every case, even before the form is created.
        /// </summary>
        public void GotFocus(object sender, ModuleEventArgs e)
        {
            if (_moduleMainForm != null)
            {
                _moduleMainForm.Focus();
            }

            PreviewDialogManager.SetModule(this);
        }

        /// <summary>
        /// base.Init runs before Properties is read. When Properties is null, no icon, name, event
        /// handler or culture listener is set up, so the module never receives host events.
        /// </summary>
        public override void Init()
        {
            base.Init();

            if (Properties != null)
            {
                Properties.SmallIcon = SmallIcon;
                Properties.LargeIcon = LargeIcon;
                Properties.Name = ApplicationName;

                Properties.Activated += Activate;
                Properties.Deactivated += Deactivate;
                Properties.ApplyOptions += ApplyOptions;
                Properties.CancelOptions += CancelOptions;
                Properties.Unloading += StudioUnloading;
                Properties.Unloaded += StudioUnloaded;
                Properties.GotFocus += GotFocus;
                Properties.ApplicationMenuRequest += PropertiesOnApplicationMenuRequest;

                // Subscribing keeps the localized names current on later culture changes, and the
                // direct DoLocalization call applies them once now.
                CultureManager.UICultureChanged += CultureManager_UICultureChanged;
                DoLocalization();
            }
        }

        /// <summary>
        /// Cancel set to true makes the main form visible and false hides it, so the form is hidden
        /// while the host's application menu request is active.
        /// </summary>
        private void PropertiesOnApplicationMenuRequest(object sender, ModuleEventArgs moduleEventArgs)
        {
            if (_moduleMainForm != null)
            {
                _moduleMainForm.Visibility = moduleEventArgs.Cancel ? Visibility.Visible : Visibility.Hidden;
            }
        }
        
        private void CultureManager_UICultureChanged(object sender, EventArgs e)
        {
            DoLocalization();
        }

        /// <summary>
        /// Runs from Init and on every UI culture change. It sets the localized name and
        /// description, reports the language change to the host under this module's name, and
        /// rebuilds the options form's first-day list if that form exists.
        /// </summary>
        private void DoLocalization()
        {
            if (Properties != null)
            {
                Properties.ModuleNameLocalized = Resources.ScheduleBuilder;
                Properties.Description = Resources.ScheduleDescription;
                HostExtras.LanguageChanged(Properties.Name);
            }

            if (_optionForm != null)
            {
                _optionForm.SetupFirstDayOfWeek();
            }
        }

        /// <summary>
        /// Shows the WinForms wait cursor while building, and the finally block restores the
        /// default cursor even if construction throws. The ribbon is created before the main form
        /// because InitializeMainForm passes _ribbonLayout into MainForm. Commands are bound only
        /// when the main form already has an active dock window; otherwise this call adds no
        /// bindings.
        /// </summary>
        public void Initialize()
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            try
            {
                InitializeRibbon();
                InitializeMainForm();

                if (_moduleMainForm != null)
                {
                    _moduleMainForm.VerticalAlignment = VerticalAlignment.Stretch;
                    _moduleMainForm.HorizontalAlignment = HorizontalAlignment.Stretch;

                    if (_moduleMainForm != null)
                    {
                        if (_moduleMainForm.ActiveDockWindow != null)
                        {
                            // Makes the active dock window the selected document before the
                            // command bindings are attached to the form.
                            _moduleMainForm.SetSelectedDocumentWindow(_moduleMainForm.ActiveDockWindow);

                            InitializeCommands(_moduleMainForm);
                        }
                    }
                }
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        public void Load(object sender, ModuleEventArgs e)
        {
        }

        public void LostFocus(object sender, ModuleEventArgs e)
        {
        }

        public void Unload(object sender, ModuleEventArgs e)
        {
        }

        /// <summary>
        /// Creates the form only once, so later calls do nothing. The ribbon receives a back
        /// reference to the form only when the ribbon already exists, so calling this before
        /// InitializeRibbon leaves the ribbon without that link.
        /// </summary>
        private void InitializeMainForm()
        {
            if (_moduleMainForm == null)
            {
                _moduleMainForm = new MainForm(_ribbonLayout, ApplicationGuid.ToString(), ApplicationName, ApplicationMajorVersion, this);
                if (_ribbonLayout != null)
                {
                    _ribbonLayout.ModuleMainForm = _moduleMainForm;
                }

                // Needed so that the Focus call in GotFocus can give the form keyboard focus.
                _moduleMainForm.Focusable = true;
            }
        }

        private void InitializeRibbon()
        {
            if (_ribbonLayout == null)
            {
                _ribbonLayout = new ModuleRibbonLayout();
            }
        }

        /// <summary>
        /// Final teardown that stops the form's server, then drops both references so the next
        /// activation builds a fresh ribbon and form. Because the ribbon field is static, this also
        /// clears the ribbon for any other instance.
        /// </summary>
        private void StudioUnloaded(object sender, ModuleEventArgs e)
        {
            if (_moduleMainForm != null)
            {
                _moduleMainForm.ShutDownServer();
            }
            _moduleMainForm = null;
            _ribbonLayout = null;
        }

        /// <summary>
        /// Raised before unloading. ShutDownRequest is set first, which also disables the Close
        /// command in OnCanExecuteCalendarClose. If the form refuses shutdown, setting Cancel stops
        /// the unload, while the flag stays true.
        /// </summary>
        private void StudioUnloading(object sender, ModuleEventArgs e)
        {
            if (_moduleMainForm != null)
            {
                _moduleMainForm.ShutDownRequest = true;

                if (!(_moduleMainForm.RequestShutDown()))
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Adds each binding to the element's own CommandBindings and returns that same collection
        /// rather than a copy.
        /// </summary>
        public CommandBindingCollection InitializeCommands(UIElement element)
        {
            CommandBindingCollection commandBindings = element.CommandBindings;

            commandBindings.Add(new CommandBinding(ApplicationCommands.New, OnExecuteCalendarNew, OnCanExecuteCalendarSave));
            commandBindings.Add(new CommandBinding(ApplicationCommands.Copy, OnExecuteItemCopy, OnCanExecuteItemCopy));
            commandBindings.Add(new CommandBinding(ApplicationCommands.Cut, OnExecuteItemCut, OnCanExecuteItemCut));
            commandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnExecuteItemPaste, OnCanExecuteItemPaste));
            commandBindings.Add(new CommandBinding(ApplicationCommands.Delete, OnExecuteItemDelete, OnCanExecuteItemCut));
            commandBindings.Add(new CommandBinding(ApplicationCommands.Properties, OnExecuteItemProperties, OnCanExecuteItemProperties));

            // All five item-selection commands are always enabled; each Execute handler starts a
            // new appointment of a particular ScheduledType.
            commandBindings.Add(new CommandBinding(ScheduleCommands.SelectPlaylist, OnExecuteSelectPlaylist, OnCanExecuteScheduleItemSelect));
            commandBindings.Add(new CommandBinding(ScheduleCommands.SelectLayout, OnExecuteSelectLayout, OnCanExecuteScheduleItemSelect));
            commandBindings.Add(new CommandBinding(ScheduleCommands.SelectGallery, OnExecuteSelectGallery, OnCanExecuteScheduleItemSelect));
            commandBindings.Add(new CommandBinding(ScheduleCommands.SelectMedia, OnExecuteSelectPicture, OnCanExecuteScheduleItemSelect));
            commandBindings.Add(new CommandBinding(ScheduleCommands.SelectCommand, OnExecuteSelectCommand, OnCanExecuteScheduleItemSelect));

            commandBindings.Add(new CommandBinding(ScheduleCommands.ViewDay, OnExecuteViewDay, OnCanExecuteView));
            commandBindings.Add(new CommandBinding(ScheduleCommands.ViewWorkWeek, OnExecuteViewWorkWeek, OnCanExecuteView));
            commandBindings.Add(new CommandBinding(ScheduleCommands.ViewWeek, OnExecuteViewWeek, OnCanExecuteView));
            commandBindings.Add(new CommandBinding(ScheduleCommands.ViewMonth, OnExecuteViewMonth, OnCanExecuteView));

            commandBindings.Add(new CommandBinding(ScheduleCommands.OpenMoxieItem, OnExecuteOpenMoxieItem));

            commandBindings.Add(new CommandBinding(ApplicationCommands.New, OnExecuteCalendarNew));
            commandBindings.Add(new CommandBinding(ApplicationCommands.Save, OnExecuteCalendarSave, OnCanExecuteCalendarSave));
            commandBindings.Add(new CommandBinding(ApplicationCommands.SaveAs, OnExecuteCalendarSaveAs, OnCanExecuteCalendarSave));

            commandBindings.Add(new CommandBinding(ApplicationCommands.Open, OnExecuteCalendarOpen, OnCanExecuteCalendarOpen));
            commandBindings.Add(new CommandBinding(ApplicationCommands.Close, OnExecuteCalendarClose, OnCanExecuteCalendarClose));

            // Slot sizes of 60, 30, 15, 10, 5 and 1 minutes; OnCanExecuteTimerRuler decides both
            // enablement and the checked state of these buttons.
            commandBindings.Add(new CommandBinding(ScheduleCommands.TimeSlot60, OnExecuteTimeRuler60, OnCanExecuteTimerRuler));
            commandBindings.Add(new CommandBinding(ScheduleCommands.TimeSlot30, OnExecuteTimeRuler30, OnCanExecuteTimerRuler));
            commandBindings.Add(new CommandBinding(ScheduleCommands.TimeSlot15, OnExecuteTimeRuler15, OnCanExecuteTimerRuler));
            commandBindings.Add(new CommandBinding(ScheduleCommands.TimeSlot10, OnExecuteTimeRuler10, OnCanExecuteTimerRuler));
            commandBindings.Add(new CommandBinding(ScheduleCommands.TimeSlot5, OnExecuteTimeRuler5, OnCanExecuteTimerRuler));
            commandBindings.Add(new CommandBinding(ScheduleCommands.TimeSlot1, OnExecuteTimeRuler1, OnCanExecuteTimerRuler));

            return commandBindings;
        }

        /// <summary>
        /// Always enables the view buttons. When the parameter is a ribbon button, it checks the
        /// button whose view matches the SchedulerViewType stored in the scheduler's Tag. Example:
        /// a Tag of Week checks ViewWeek and unchecks Day, WorkWeek and Month as each is queried.
        /// Any exception, for example from a null ActiveSchedule, is caught and ignored, leaving
        /// the button unchanged and the command enabled.
        /// </summary>
        public void OnCanExecuteView(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;

            if (e.Parameter is IButtonCommandParameter)
            {
                var button = (IButtonCommandParameter)e.Parameter;

                try
                {
                    if (_moduleMainForm.ActiveSchedule.SchedulerControl.Tag is SchedulerViewType)
                    {
                        var chanedView = (SchedulerViewType)_moduleMainForm.ActiveSchedule.SchedulerControl.Tag;
                        // Commands are compared by reference against the static ScheduleCommands
                        // instances.
                        if (e.Command == ScheduleCommands.ViewDay)
                        {
                            button.IsChecked = (chanedView == SchedulerViewType.Day ? true : false);
                            button.ValueChanged = true;
                        }
                        else if (e.Command == ScheduleCommands.ViewWeek)
                        {
                            button.IsChecked = (chanedView == SchedulerViewType.Week ? true : false);
                            button.ValueChanged = true;
                        }
                        else if (e.Command == ScheduleCommands.ViewWorkWeek)
                        {
                            button.IsChecked = (chanedView == SchedulerViewType.WorkWeek ? true : false);
                            button.ValueChanged = true;
                        }
                        else if (e.Command == ScheduleCommands.ViewMonth)
                        {
                            button.IsChecked = (chanedView == SchedulerViewType.Month ? true : false);
                            button.ValueChanged = true;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Does nothing when no schedule is active; otherwise it switches the scheduler to the Day
        /// view.
        /// </summary>
        public void OnExecuteViewDay(object sender, ExecutedRoutedEventArgs e)
        {
            if (_moduleMainForm.ActiveSchedule != null)
            {
                _moduleMainForm.ActiveSchedule.SchedulerControl.ActiveViewType = SchedulerViewType.Day;
            }
        }

        /// <summary>
        /// Closing is allowed only while no shutdown is pending and more than one tab is open, so
        /// this command can never close the last tab.
        /// </summary>
        private void OnCanExecuteCalendarClose(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !_moduleMainForm.ShutDownRequest && _moduleMainForm.TabCount() > 1;
        }

        /// <summary>
        /// Opening needs at least one open tab and a connected data server.
        /// </summary>
        private void OnCanExecuteCalendarOpen(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _moduleMainForm.TabCount() > 0 && _moduleMainForm.LocalServer.IsDataServerConnected;
        }

        /// <summary>
        /// Also gates New, Save and SaveAs, which all require an active schedule and at least one
        /// tab.
        /// </summary>
        private void OnCanExecuteCalendarSave(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _moduleMainForm.ActiveSchedule != null && _moduleMainForm.TabCount() > 0;
        }

        /// <summary>
        /// Copy, and through OnCanExecuteItemCut also Cut and Delete, need at least one selected
        /// appointment and are disabled without an active schedule.
        /// </summary>
        private void OnCanExecuteItemCopy(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_moduleMainForm != null && _moduleMainForm.ActiveSchedule != null)
            {
                e.CanExecute = _moduleMainForm.ActiveSchedule.SchedulerControl.SelectedAppointments.Count > 0;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void OnCanExecuteItemCut(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_moduleMainForm != null && _moduleMainForm.ActiveSchedule != null)
            {
                e.CanExecute = _moduleMainForm.ActiveSchedule.SchedulerControl.SelectedAppointments.Count > 0;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Paste needs Moxie appointments on the clipboard and an empty selection, so it is
        /// disabled while any appointment is selected.
        /// </summary>
        private void OnCanExecuteItemPaste(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_moduleMainForm != null && _moduleMainForm.ActiveSchedule != null)
            {
                e.CanExecute = _moduleMainForm.ClipboardHasMoxieAppointments() &&
                               _moduleMainForm.ActiveSchedule.SchedulerControl.SelectedAppointments.Count == 0;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Exactly one appointment must be selected; OnExecuteItemProperties relies on this when it
        /// reads index 0.
        /// </summary>
        private void OnCanExecuteItemProperties(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_moduleMainForm != null && _moduleMainForm.ActiveSchedule != null)
            {
                e.CanExecute = _moduleMainForm.ActiveSchedule.SchedulerControl.SelectedAppointments.Count == 1;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Enabled only with an active schedule, both data server connection flags true and exactly
        /// one selected appointment.
        /// </summary>
        private void OnCanExecuteOpenMoxieItem(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_moduleMainForm != null && _moduleMainForm.ActiveSchedule != null && _moduleMainForm.LocalServer.IsDataServerConnected && _moduleMainForm.LocalServer.IsDataServerSqlConnected == true)
            {
                e.CanExecute = _moduleMainForm.ActiveSchedule.SchedulerControl.SelectedAppointments.Count == 1;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void OnCanExecuteScheduleItemSelect(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Time-slot buttons apply only to the Day, Week and WorkWeek views. Any other view in Tag,
        /// such as Month, disables them and returns before the button is touched. The checked state
        /// compares the Day view's scale with the command's minutes, so a 15-minute scale checks
        /// only TimeSlot15. Exceptions are ignored as in OnCanExecuteView.
        /// </summary>
        private void OnCanExecuteTimerRuler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;

            if (e.Parameter is IButtonCommandParameter)
            {
                var button = (IButtonCommandParameter)e.Parameter;

                try
                {
                    if (_moduleMainForm.ActiveSchedule.SchedulerControl.Tag is SchedulerViewType)
                    {
                        SchedulerControl scheduler = _moduleMainForm.ActiveSchedule.SchedulerControl;
                        var chanedView = (SchedulerViewType)scheduler.Tag;
                        switch (chanedView)
                        {
                            case SchedulerViewType.Day:
                                break;
                            case SchedulerViewType.Week:
                                break;
                            case SchedulerViewType.WorkWeek:
                                break;
                            default:
                                e.CanExecute = false;
                                return;
                        }

                        if (e.Command == ScheduleCommands.TimeSlot60)
                        {
                            button.IsChecked = scheduler.DayView.TimeScale.TotalMinutes == 60;
                            button.ValueChanged = true;
                        }
                        else if (e.Command == ScheduleCommands.TimeSlot30)
                        {
                            button.IsChecked = scheduler.DayView.TimeScale.TotalMinutes == 30;
                            button.ValueChanged = true;
                        }
                        else if (e.Command == ScheduleCommands.TimeSlot15)
                        {
                            button.IsChecked = scheduler.DayView.TimeScale.TotalMinutes == 15;
                            button.ValueChanged = true;
                        }
                        else if (e.Command == ScheduleCommands.TimeSlot10)
                        {
                            button.IsChecked = scheduler.DayView.TimeScale.TotalMinutes == 10;
                            button.ValueChanged = true;
                        }
                        else if (e.Command == ScheduleCommands.TimeSlot5)
                        {
                            button.IsChecked = scheduler.DayView.TimeScale.TotalMinutes == 5;
                            button.ValueChanged = true;
                        }
                        else if (e.Command == ScheduleCommands.TimeSlot1)
                        {
                            button.IsChecked = scheduler.DayView.TimeScale.TotalMinutes == 1;
                            button.ValueChanged = true;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Closes the active dock window; OnCanExecuteCalendarClose ensures that more than one tab
        /// is open when this runs through the command.
        /// </summary>
        private void OnExecuteCalendarClose(object sender, ExecutedRoutedEventArgs e)
        {
            _moduleMainForm.ActiveDockWindow.Close();
        }

        private void OnExecuteCalendarNew(object sender, ExecutedRoutedEventArgs e)
        {
            if (_moduleMainForm != null)
            {
                _moduleMainForm.AddNewUnnamedCalendar();
            }
        }

        /// <summary>
        /// A string parameter selects one of three routes, and any other parameter, including null,
        /// opens the load dialog. A leading "*" is stripped and the rest is loaded from code with
        /// an empty second argument, so "*abc" loads "abc". Otherwise, outside startup, the whole
        /// string is loaded, with a flag telling LoadSelectedSchedule whether it starts with "||".
        /// During startup the string is only stored in StartupItemPath.
        /// </summary>
        private void OnExecuteCalendarOpen(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter != null && e.Parameter.GetType() == typeof(string))
            {
                if (e.Parameter.ToString().StartsWith("*"))
                {
                    // Hack schedule createplaylist or createlayout
                    _moduleMainForm.LoadAScheduleFromCode(e.Parameter.ToString().Substring(1), string.Empty);
                }
                else if (e.Parameter.GetType() == typeof(string))
                {
                    if (_moduleMainForm.Startup == false)
                    {
                        _moduleMainForm.LoadSelectedSchedule(e.Parameter.ToString(),
                                                                       e.Parameter.ToString().StartsWith("||"));
                    }
                    else
                    {
                        _moduleMainForm.StartupItemPath = e.Parameter.ToString();
                    }
                }
                // Returning here keeps a string parameter from falling through to the load dialog.
                return;
            }

            _moduleMainForm.LoadAScheduleDialog();
        }

        private void OnExecuteCalendarSave(object sender, ExecutedRoutedEventArgs e)
        {
            if (_moduleMainForm.ActiveSchedule != null)
            {
                _moduleMainForm.SaveSelectedCalendar();
            }
        }

        private void OnExecuteCalendarSaveAs(object sender, ExecutedRoutedEventArgs e)
        {
            if (_moduleMainForm.ActiveSchedule != null)
            {
                _moduleMainForm.SaveAsCalendar();
            }
        }

        private void OnExecuteItemCopy(object sender, ExecutedRoutedEventArgs e)
        {
            if (_moduleMainForm != null)
            {
                _moduleMainForm.ClipboardCopySelectedAppointments();
            }
        }

        private void OnExecuteItemCut(object sender, ExecutedRoutedEventArgs e)
        {
            if (_moduleMainForm != null)
            {
                _moduleMainForm.ClipboardCutSelectedAppointments();
            }
        }

        private void OnExecuteItemDelete(object sender, ExecutedRoutedEventArgs e)
        {
            if (_moduleMainForm != null)
            {
                _moduleMainForm.DeleteSelectedAppointments();
            }
        }

        private void OnExecuteItemPaste(object sender, ExecutedRoutedEventArgs e)
        {
            if (_moduleMainForm != null)
            {
                _moduleMainForm.ClipboardPasteSelectedAppointments();
            }
        }

        /// <summary>
        /// Edits the first selected appointment in the active scheduler; the Properties CanExecute
        /// rule ensures exactly one is selected when this is invoked through the command.
        /// </summary>
        private void OnExecuteItemProperties(object sender, ExecutedRoutedEventArgs e)
        {
            if (_moduleMainForm != null)
            {
                Appointment app = _moduleMainForm.ActiveSchedule.SchedulerControl.SelectedAppointments[0];
                if (app != null)
                {
                    _moduleMainForm.ActiveSchedule.EditAppointment(_moduleMainForm.ActiveSchedule.SchedulerControl,
                                                                   app);
                }
            }
        }

        /// <summary>
        /// When either connection flag is false, shows the limited-functionality notice and passes
        /// it whether the SQL connection is up.
        /// </summary>
        private void OnExecuteOpenMoxieItem(object sender, ExecutedRoutedEventArgs e)
        {
            if (_moduleMainForm != null && _moduleMainForm.LocalServer.IsDataServerConnected && _moduleMainForm.LocalServer.IsDataServerSqlConnected == true)
            {
                _moduleMainForm.OpenSelectedMoxieItems();
            }
            else
            {
                FileOpenSaveDialog.DataServerFuctionalityLimited(_moduleMainForm.LocalServer.IsDataServerSqlConnected == true);
            }
        }

        /// <summary>
        /// The command and gallery selections both create an appointment of ScheduledType.Unknown,
        /// while layout, media and playlist map to their own types.
        /// </summary>
        private void OnExecuteSelectCommand(object sender, ExecutedRoutedEventArgs e)
        {
            _moduleMainForm.NewAppointment(ScheduledType.Unknown);
        }

        private void OnExecuteSelectGallery(object sender, ExecutedRoutedEventArgs e)
        {
            _moduleMainForm.NewAppointment(ScheduledType.Unknown);
        }

        private void OnExecuteSelectLayout(object sender, ExecutedRoutedEventArgs e)
        {
            _moduleMainForm.NewAppointment(ScheduledType.Layout);
        }

        private void OnExecuteSelectPicture(object sender, ExecutedRoutedEventArgs e)
        {
            _moduleMainForm.NewAppointment(ScheduledType.File);
        }

        private void OnExecuteSelectPlaylist(object sender, ExecutedRoutedEventArgs e)
        {
            _moduleMainForm.NewAppointment(ScheduledType.Playlist);
        }

        private void OnExecuteTimeRuler(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Each TimeRuler handler builds its slot length and passes it to UpdateViewsTimeSlotRuler;
        /// TimeSpan(0, 1, 0) is one minute.
        /// </summary>
        private void OnExecuteTimeRuler1(object sender, ExecutedRoutedEventArgs e)
        {
            var timeSlot = new TimeSpan(0, 1, 0);
            UpdateViewsTimeSlotRuler(timeSlot);
        }

        private void OnExecuteTimeRuler10(object sender, ExecutedRoutedEventArgs e)
        {
            var timeSlot = new TimeSpan(0, 10, 0);
            UpdateViewsTimeSlotRuler(timeSlot);
        }

        private void OnExecuteTimeRuler15(object sender, ExecutedRoutedEventArgs e)
        {
            var timeSlot = new TimeSpan(0, 15, 0);
            UpdateViewsTimeSlotRuler(timeSlot);
        }

        private void OnExecuteTimeRuler30(object sender, ExecutedRoutedEventArgs e)
        {
            var timeSlot = new TimeSpan(0, 30, 0);
            UpdateViewsTimeSlotRuler(timeSlot);
        }

        private void OnExecuteTimeRuler5(object sender, ExecutedRoutedEventArgs e)
        {
            var timeSlot = new TimeSpan(0, 5, 0);
            UpdateViewsTimeSlotRuler(timeSlot);
        }

        /// <summary>
        /// TimeSpan(1, 0, 0) is one hour, which OnCanExecuteTimerRuler matches with TotalMinutes ==
        /// 60.
        /// </summary>
        private void OnExecuteTimeRuler60(object sender, ExecutedRoutedEventArgs e)
        {
            var timeSlot = new TimeSpan(1, 0, 0);
            UpdateViewsTimeSlotRuler(timeSlot);
        }

        private void OnExecuteViewMonth(object sender, ExecutedRoutedEventArgs e)
        {
            if (_moduleMainForm.ActiveSchedule != null)
            {
                _moduleMainForm.ActiveSchedule.SchedulerControl.ActiveViewType = SchedulerViewType.Month;
            }
        }

        private void OnExecuteViewWeek(object sender, ExecutedRoutedEventArgs e)
        {
            if (_moduleMainForm.ActiveSchedule != null)
            {
                _moduleMainForm.ActiveSchedule.SchedulerControl.ActiveViewType = SchedulerViewType.Week;
            }
        }

        /// <summary>
        /// Selecting WorkWeek while it is already active calls HandleWorkWeek with the current view
        /// instead of assigning the same view type again.
        /// </summary>
        private void OnExecuteViewWorkWeek(object sender, ExecutedRoutedEventArgs e)
        {
            if (_moduleMainForm.ActiveSchedule != null)
            {
                // This will cause the scheduler to toggle hours back to the default setup in options
                if (_moduleMainForm.ActiveSchedule.SchedulerControl.ActiveViewType == SchedulerViewType.WorkWeek)
                {
                    _moduleMainForm.ActiveSchedule.HandleWorkWeek(SchedulerViewType.WorkWeek, _moduleMainForm.ActiveSchedule.SchedulerControl.ActiveView);
                }
                else
                {
                    _moduleMainForm.ActiveSchedule.SchedulerControl.ActiveViewType = SchedulerViewType.WorkWeek;
                }
            }
        }

        /// <summary>
        /// Does nothing unless the scheduler's Tag holds a view type. It sets the WorkWeek view's
        /// scale first and copies it to the Day view, so both show the same slot, and
        /// OnCanExecuteTimerRuler then reads the Day view's scale to check the matching button.
        /// Example: a 30-minute slot sets both scales to 00:30:00.
        /// </summary>
        private void UpdateViewsTimeSlotRuler(TimeSpan timeSlot)
        {
            if (!(_moduleMainForm.ActiveSchedule.SchedulerControl.Tag is SchedulerViewType))
            {
                return;
            }

            SchedulerControl scheduler = _moduleMainForm.ActiveSchedule.SchedulerControl;
            if (scheduler != null)
            {
                scheduler.WorkWeekView.TimeScale = timeSlot;
                scheduler.DayView.TimeScale = scheduler.WorkWeekView.TimeScale;
            }
        }
    }
}
