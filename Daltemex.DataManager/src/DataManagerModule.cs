/*
 * Plugs the data manager into a host as an add-in. Init subscribes to the host's Properties
 * events, and Activated hands the host lazily built main, options, ribbon and status-bar content.
 * Deactivated drops the main and options forms so the next activation rebuilds them.
 * InitializeCommands binds routed commands on the main form: each CanExecute handler gates on the
 * current server explorer's connection, selection and permissions, and most Execute handlers pass
 * straight to that explorer. Views are saved and opened either as disk files or as server items
 * addressed by locators, chosen per path with LocatorTokenizer.IsLocator. At startup, default
 * views queue in shared lists, resolve in one batch and load as their pointers report, and
 * ViewsLoadedEvent fires once every pointer has reported.
 */
using DevComponents.WpfDock;
using DevComponents.WpfRibbon;
using Daltemex.Common;
using Daltemex.Controls;
using Daltemex.Controls.Dialogs;
using Daltemex.Data;
using Daltemex.Module;
using Daltemex.Moxie.ImageResources;
using Daltemex.Presentation;
using Syncfusion.Windows.Controls.Grid;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace Daltemex.DataManager
{
    /// <summary>
    /// Add-in entry point for the host. Every routed-command handler below reaches its data through
    /// _mainFormDm, so most of them assume the module is active and its main form exists.
    /// </summary>
    public class DataManagerModule : AddInBase
    {
        public const string ApplicationMajorVersion = "6";
        public const string ApplicationName = "Data Manager Module";
        public const string DataManager = "Data Manager";
        public const string LayoutDesigner = "Layout Designer";
        public const string LogViewer = "Log Viewer";
        public const string MapBuilder = "Map Builder";
        public const string PlayerManager = "Player Manager";
        public const string SystemManager = "System Manager";

        public static readonly Guid DataManagerModuleApplicationGuid = new Guid("F54C4DA7-818B-45d1-A8A9-565DC13F3CB2");
        public static readonly int DefaultDataServerIndex = 0;
        public const string PDFExtension = ".pdf";
        public const string PlaylistBuilder = "Playlist Builder";
        public const string ScheduleBuilder = "Schedule Builder";
        public const string ScriptBuilder = "Script Editor";
        /// <summary>
        /// Server locator used as the save dialog's starting folder when no server view folder has
        /// been remembered yet. Locators in this class end in a "|"-separated item name, which the
        /// Substring(LastIndexOf("|") + 1) calls rely on.
        /// </summary>
        private const string _ServerViewPath = "||Data|Applications|Data Manager|Views";

        #region Open Save Dialog support

        /// <summary>
        /// Written without the leading dot. It is compared with the server item's "Extension"
        /// metadata, with Path.GetExtension after the dot is trimmed, and it is used as the
        /// dialogs' DefaultExtension.
        /// </summary>
        public const string DataManagerViewExtension = "datamanagerview";
        /// <summary>
        /// Passed as the first argument to every FileOpenSaveDialog this class creates, so the
        /// open, save and default-view dialogs all share it.
        /// </summary>
        private static string _OpenSaveDataManagerId = "datamanageropensave";

        /// <summary>
        /// Raised through OnViewsLoadedEvent in one of two ways: at once when
        /// SetupDefaultViewsToBeLoaded finds nothing to load, or from DefaultView_PointerResolved
        /// once the count of reported pointers reaches the size of the batch.
        /// </summary>
        public event EventHandler ViewsLoadedEvent;

        protected void OnViewsLoadedEvent()
        {
            ViewsLoadedEvent?.Invoke(this, EventArgs.Empty);
        }

        #endregion Open Save Dialog support

        #region Fields

        /// <summary>
        /// Backing value for AllowRenames. OnCanExecuteRename reads it directly, and
        /// LoadOptionValues/SavePrivateValue keep it as a boolean item in the local server's
        /// private store.
        /// </summary>
        private bool _allowRenames;

        /// <summary>
        /// Set by MainContent or LoadOptionValues and nulled by Deactivated. Handlers dereference
        /// it without checks, so they must only run while the module is active.
        /// </summary>
        private MainForm _mainFormDm;

        private FrameworkElement _OptionsContent;

        /// <summary>
        /// Read by ApplyOptions and CancelOptions without a null check. They rely on OptionsContent
        /// having built it, which Activated does through its property read.
        /// </summary>
        private OptionsFormModule _optionsFormDm;

        /// <summary>
        /// Null until SetupDefaultViewsDataContext runs. Several methods test for null first, while
        /// OnCanMakeCurrentViewDefault uses it directly.
        /// </summary>
        private ModuleDefaultViewsModel _modelDefaultViews;

        //Ribbon
        private FrameworkElement _RibbonContent;

        private StatusBarDM _StatusBar;
        /// <summary>
        /// Owner chain for modal dialogs. Its top is always the window that owns the next dialog,
        /// and Init puts the host's main form at the bottom.
        /// </summary>
        private Stack<Window> _WindowStack;
        /// <summary>
        /// Counts default-view pointers that have reported resolution. DefaultView_PointerResolved
        /// compares it with pointers.Count to decide when to raise ViewsLoadedEvent.
        /// </summary>
        private int loadedViews;

        #endregion Fields

        #region Public Properties

        /// <summary>
        /// Only changes the in-memory value. Persisting it is left to SaveOptionValues, and
        /// ApplyOptions copies the options form's checkbox into it.
        /// </summary>
        public bool AllowRenames
        {
            get => _allowRenames;
            set
            {
                if (_allowRenames != value)
                {
                    _allowRenames = value;
                }
            }
        }

        /// <summary>
        /// The main form must be stored first, because LoadPrivateValue reads
        /// _mainFormDm.LocalServer. Without a local server the field keeps its current value. If
        /// the store has no entry, the current value is written there as the default.
        /// </summary>
        public void LoadOptionValues(MainForm mainForm)
        {
            _mainFormDm = mainForm;

            LoadPrivateValue(nameof(AllowRenames), ref _allowRenames);
        }

        public void SaveOptionValues()
        {
            SavePrivateValue(nameof(AllowRenames), _allowRenames);
        }

        /// <summary>
        /// Builds the main form on first read and binds all routed commands to it once per form
        /// instance. After Deactivated clears the field, the next read creates a fresh form and
        /// binds its commands again.
        /// </summary>
        public FrameworkElement MainContent
        {
            get
            {
                if (_mainFormDm == null)
                {
                    _mainFormDm = new MainForm(this);
                    InitializeCommands(_mainFormDm);
                }
                return _mainFormDm;
            }
        }

        /// <summary>
        /// Builds the options form on first read and seeds its AllowRenames from the module.
        /// _optionsFormDm and _OptionsContent refer to the same instance, and Deactivated clears
        /// both.
        /// </summary>
        public FrameworkElement OptionsContent
        {
            get
            {
                if (_OptionsContent == null)
                {
                    _optionsFormDm = new OptionsFormModule(this);
                    _OptionsContent = _optionsFormDm;

                    _optionsFormDm.AllowRenames = AllowRenames;
                }
                return _OptionsContent;
            }
        }

        /// <summary>
        /// Built once and kept for the life of the module; Deactivated does not reset it.
        /// </summary>
        public FrameworkElement RibbonContent
        {
            get
            {
                if (_RibbonContent == null)
                {
                    _RibbonContent = Helper.GetUserControlContent(new RibbonUserControl());
                }
                return _RibbonContent;
            }
        }

        /// <summary>
        /// Created on first read and kept, like the ribbon content.
        /// </summary>
        public StatusBarDM StatusBarContent
        {
            get
            {
                if (_StatusBar == null)
                {
                    _StatusBar = new StatusBarDM();
                }
                return _StatusBar;
            }
        }

        #endregion Public Properties

        #region Open Save Dialog properties

        internal static string OpenSaveDataManagerId => _OpenSaveDataManagerId;
        /// <summary>
        /// True only while Init is running. LoadViewFromItem and LoadViewFromFileSystem treat a
        /// view loaded while it is set as a startup load.
        /// </summary>
        public bool Startup { get; private set; }
        /// <summary>
        /// Path to open at startup. OnExecuteOpenView stores it while the server is not yet
        /// connected. The load methods clear it once that path has loaded, and UpdateResolvedList
        /// may swap it for another default view when this one fails to resolve.
        /// </summary>
        public string StartupItemPath { get; set; }

        #endregion Open Save Dialog properties

        #region Public Events

        /// <summary>
        /// Gives the host the four content pieces. Reading MainContent and OptionsContent here
        /// creates the forms when needed.
        /// </summary>
        public void Activated(object sender, ModuleEventArgs e)
        {
            ViewsLoadedEvent += DataManagerModule_ViewsLoadedEvent;
            e.Properties.MainContent = MainContent;
            e.Properties.OptionsContent = OptionsContent;

            e.Properties.RibbonContent = RibbonContent;
            e.Properties.StatusBarContent = StatusBarContent;

            // The browse command is bound on the options content rather than the main form, so it
            // is handled when the options form raises it.
            OptionsContent.CommandBindings.Add(new CommandBinding(DataManagerCommands.BrowseToSelectDefaultViews, OnExecuteBrowseToSelectDefaultViews));
        }

        /// <summary>
        /// Commits the options form: the rename flag is copied back to the module, and the
        /// default-views model runs its SaveCommand.
        /// </summary>
        public void ApplyOptions(object sender, ModuleEventArgs e)
        {
            AllowRenames = _optionsFormDm.AllowRenames;
            SaveDefaultViewsChanges();
        }

        /// <summary>
        /// Reverses the options form: the form is reset from the module's rename flag, and the
        /// default-views model runs its CancelCommand.
        /// </summary>
        public void CancelOptions(object sender, ModuleEventArgs e)
        {
            _optionsFormDm.AllowRenames = AllowRenames;
            RefreshDefaultViewsModel();
        }

        /// <summary>
        /// ShutDown runs before the reference is dropped. The options form is also discarded so the
        /// next Activated builds one bound to fresh state. Ribbon and status bar content survive.
        /// </summary>
        public void Deactivated(object sender, ModuleEventArgs e)
        {
            _mainFormDm.ShutDown();
            _mainFormDm = null;

            _optionsFormDm = null;
            _OptionsContent = null;
        }

        public void GotFocus(object sender, ModuleEventArgs e)
        {
            PreviewDialogManager.SetModule(this);
        }

        /// <summary>
        /// base.Init runs first so Properties and Host are available. Without Properties the method
        /// stops before any handler is attached, before localization, and before the window stack
        /// exists.
        /// </summary>
        public override void Init()
        {
            base.Init();
            Startup = true;

            if (Properties == null)
            {
                return;
            }

            Properties.SmallIcon = ImageDpiHelper.GetImageResourse("Common/ModuleImages/DataManager_Small");
            Properties.LargeIcon = ImageDpiHelper.GetImageResourse("Common/ModuleImages/DataManager_Large");

            Properties.Name = DataManager;

            Properties.Activated += Activated;
            Properties.Deactivated += Deactivated;
            Properties.GotFocus += Properties_GotFocus;
            Properties.ApplyOptions += ApplyOptions;
            Properties.CancelOptions += CancelOptions;
            Properties.Loaded += Loaded;
            Properties.Unloaded += Unloaded;
            Properties.Unloading += Unloading;
            Properties.GotFocus += GotFocus;
            Properties.LostFocus += LostFocus;

            // DoLocalization writes to Properties, so it has to follow the null check. The
            // culture-change subscription re-runs it whenever the UI culture changes.
            DoLocalization();
            Infralution.Localization.Wpf.CultureManager.UICultureChanged += CultureManager_UICultureChanged;
            _allowRenames = AllowRenames;
            // Initial capacity of four; the stack grows if dialogs nest deeper. The host main form
            // is pushed so that the first dialog shown through WindowShowDialog is owned by it.
            _WindowStack = new Stack<Window>(4);
            _WindowStack.Push(Host.ApplicationMainForm);
            Startup = false;
        }

        private void Properties_GotFocus(object sender, ModuleEventArgs e)
        {
            PreviewDialogManager.SetModule(this);
        }

        public void Loaded(object sender, ModuleEventArgs e)
        {
        }

        public void LostFocus(object sender, ModuleEventArgs e)
        {
        }

        /// <summary>
        /// Routes a path by its form. A locator goes to the data server through
        /// LoadViewFromBackbone. Any other string is treated as a disk path and handled by
        /// LoadViewFromFileSystem. The return value is true only when a view was shown
        /// synchronously.
        /// </summary>
        public bool LoadViewFromUnknownPath(string path)
        {
            if (LocatorTokenizer.IsLocator(path))
            {
                return LoadViewFromBackbone(path);
            }
            else
            {
                return LoadViewFromFileSystem(path);
            }
        }

        /// <summary>
        /// Saves straight to the tab's Description when that is a real name. An empty Description,
        /// one starting with "*" (an unsaved tab), or a failed save falls through to Save As. For
        /// example, "||Data|Views|Sales" is saved in place, while "*New View" opens the dialog.
        /// </summary>
        public bool DoSaveView(DockWindow view)
        {
            string viewName = view.Description;
            System.Windows.Controls.DockPanel viewContent = view.Content as System.Windows.Controls.DockPanel;
            // The panel is located by a fixed layout: DockPanel content, first child a Grid,
            // second child of that grid the DataPanelDM. A different layout yields null from the
            // casts, and the next dereference throws.
            System.Windows.Controls.Grid staticListPanel = viewContent.Children[0] as System.Windows.Controls.Grid;
            DataPanelDM dmPanel = staticListPanel.Children[1] as DataPanelDM;

            if (!string.IsNullOrEmpty(viewName) && !viewName.StartsWith("*")
               && SaveDataManagerView(viewName, dmPanel.ViewToXmlString(), DataManagerViewExtension))
            {
                dmPanel.Modified = false;
                dmPanel.DataServerItem = viewName;
                return true;
            }
            else
            {
                return DoSaveAsView(view);
            }
        }

        public bool DoSaveAsView(DockWindow view)
        {
            // Every "*" is stripped so the dialog proposes the plain name.
            string viewName = view.Description.Replace("*", "");
            System.Windows.Controls.DockPanel viewContent = view.Content as System.Windows.Controls.DockPanel;
            System.Windows.Controls.Grid staticListPanel = viewContent.Children[0] as System.Windows.Controls.Grid;
            DataPanelDM dmPanel = staticListPanel.Children[1] as DataPanelDM;

            // The dialog has to succeed before anything is written, and its out path becomes the
            // save target.
            if (SaveViewDialog(view, viewName, out string path) && SaveDataManagerView(path, dmPanel.ViewToXmlString(), DataManagerViewExtension))
            {
                dmPanel.Modified = false;
                dmPanel.DataServerItem = path;
                // The tab label is the text after the last "|". For "||Data|Views|Sales" that is
                // "Sales". For a disk path with no "|", LastIndexOf returns -1, so the whole path
                // becomes the label.
                _mainFormDm.IdentifyDockWindow(_mainFormDm.ActiveDockWindow, path.Substring(path.LastIndexOf("|") + 1), path);
                RecentItems.Add(path.Substring(path.LastIndexOf("|") + 1), path);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Decides whether the dialog may offer the server, then presets the starting folder,
        /// selected name and filters. After an accepted choice it remembers which side and folder
        /// were used, so the next save starts there.
        /// </summary>
        public bool SaveViewDialog(DockWindow view, string name, out string saveLocation)
        {
            // The dialog is local-only unless the server is connected and its nullable SQL flag is
            // exactly true. A null SQL state therefore counts as unavailable, and no server is
            // handed to the dialog.
            bool isLocalView = _mainFormDm.LocalServer.IsDataServerConnected && _mainFormDm.LocalServer.IsDataServerSqlConnected == true ? false : true;
            if (isLocalView)
                FileOpenSaveDialog.CanNotSaveToDataServer(_mainFormDm.LocalServer.IsDataServerSqlConnected ?? false);

            FileOpenSaveDialog fdlg = new FileOpenSaveDialog(OpenSaveDataManagerId, Daltemex.DataManager.Properties.Resources.SaveDataManagerView, Daltemex.DataManager.Properties.Resources.Save, true, false, isLocalView ? null : _mainFormDm.LocalServer);
            // A full locator is cut down to its last segment so that only the item name is
            // preselected. For example "||Data|Views|Sales" becomes "Sales".
            if (name.Contains("||"))
            {
                name = name.Substring(name.LastIndexOf("|") + 1);
            }

            // _DefaultDatManagerTab records which side the last save used: "0" for the server and
            // "1" for a local folder, as set further down.
            if (_DefaultDatManagerTab == "0")
            {
                fdlg.InitialDirectory = _DefaultLocalDataManagerViewPath;
                fdlg.InitialDirectory = string.IsNullOrEmpty(_DefaultDataManagerViewPath) ? _ServerViewPath : _DefaultDataManagerViewPath;
            }
            else
            {
                fdlg.InitialDirectory = string.IsNullOrEmpty(_DefaultDataManagerViewPath) ? _ServerViewPath : _DefaultDataManagerViewPath;
                fdlg.InitialDirectory = _DefaultLocalDataManagerViewPath;
            }
            fdlg.InitialDirectorySelectedItemName = name;
            fdlg.DefaultExtension = DataManagerViewExtension;
            fdlg.AddFileFilter(Daltemex.DataManager.Properties.Resources.MoxieDataManagerView + "|*.datamanagerview");
            fdlg.AddFileFilter(Daltemex.DataManager.Properties.Resources.AllFiles + " (*.*)|*.*");

            // Comparing the nullable result with true treats both a null and a false result as a
            // cancel. An empty selected name also counts as a cancel.
            if (WindowShowDialog(fdlg) == true &&
                !string.IsNullOrEmpty(fdlg.SelectedItemFullName))
            {
                saveLocation = fdlg.SelectedItemFullName;

                // Folder and side are stored locally and also written back through
                // UpdateBackboneValue under the "ViewPath"/"ViewLocalPath" and "ViewTab" keys.
                if (fdlg.SelectedIsFromBackbone)
                {
                    _DefaultDataManagerViewPath = fdlg.SelectedItemFolder;
                    _mainFormDm.CurrentServerExplorer.UpdateBackboneValue(_DefaultDataManagerViewPathId, _DefaultDataManagerViewPath);

                    _DefaultDatManagerTab = "0";
                    _mainFormDm.CurrentServerExplorer.UpdateBackboneValue(_DefaultDatManagerTabId, _DefaultDatManagerTab);
                }
                else
                {
                    _DefaultLocalDataManagerViewPath = fdlg.SelectedItemFolder;
                    _mainFormDm.CurrentServerExplorer.UpdateBackboneValue(_DefaultLocalDataManagerViewPathId, _DefaultLocalDataManagerViewPath);

                    _DefaultDatManagerTab = "1";
                    _mainFormDm.CurrentServerExplorer.UpdateBackboneValue(_DefaultDatManagerTabId, _DefaultDatManagerTab);
                }

                return true;
            }
            // Out parameter cleared on every path that does not save.
            saveLocation = null;
            return false;
        }

        public void ShowOptions(object sender, ModuleEventArgs e)
        {
            if (_mainFormDm == null || _mainFormDm.CurrentServerExplorer == null)
                return;

            var server = _mainFormDm.CurrentServerExplorer.Connection;
        }

        /// <summary>
        /// Builds the default-views model from settings keyed by ApplicationName on the local
        /// server and hands it to the options form. Reading OptionsContent in the guard creates the
        /// options form if needed, so _optionsFormDm is set before SetModelForDefaultViews is
        /// called.
        /// </summary>
        public void SetupDefaultViewsDataContext()
        {
            if (_mainFormDm.LocalServer != null && OptionsContent != null)
            {
                const string moduleName = ApplicationName;
                ModuleDefaultViewsSettingsData data = new ModuleDefaultViewsSettingsData(_mainFormDm.LocalServer, moduleName);
                _modelDefaultViews = new ModuleDefaultViewsModel(data);
                _modelDefaultViews.BrowseToSelectDefaultViewsCommand = DataManagerCommands.BrowseToSelectDefaultViews;
                _modelDefaultViews.AddNewViewsCommand = DataManagerCommands.AddCurrentViewToDefaults;
                _optionsFormDm.SetModelForDefaultViews(_modelDefaultViews);
            }
        }

        /// <summary>
        /// Fills the wait list, then starts a batch resolve or reports completion at once.
        /// Insert(0) reverses the model's order: items A, B, C become C, B, A. A disk startup path
        /// is loaded immediately. A locator startup path is moved to the end and chosen for
        /// selection, so [A, B] with "||X" gives [B, A, ||X] with ||X selected.
        /// </summary>
        public void SetupDefaultViewsToBeLoaded()
        {
            if (_modelDefaultViews != null && _modelDefaultViews.ItemList != null)
            {
                foreach (var item in _modelDefaultViews.ItemList)
                {
                    if (item != null && !string.IsNullOrEmpty(item.ViewFullPath))
                    {
                        _defaultViewsWaitList.Insert(0, item.ViewFullPath);
                    }
                }
            }
            if (!string.IsNullOrEmpty(StartupItemPath) && !LocatorTokenizer.IsLocator(StartupItemPath))
            {
                LoadViewFromUnknownPath(StartupItemPath);
            }
            else if (!string.IsNullOrEmpty(StartupItemPath))
            {
                _defaultViewsWaitList.Remove(StartupItemPath);
                _defaultViewsWaitList.Add(StartupItemPath);
                _defaultViewToBeSelected = StartupItemPath;
            }
            // Every queued path starts out unresolved. UpdateResolvedList removes each path as it
            // loads and reports true once this list is empty.
            _viewsNotResolvedList.AddRange(_defaultViewsWaitList);
            if (_defaultViewsWaitList.Count > 0)
            {
                // With no startup locator, the first queued entry is the view brought to the
                // front.
                if (string.IsNullOrEmpty(_defaultViewToBeSelected))
                {
                    _defaultViewToBeSelected = _defaultViewsWaitList[0];
                }
                DefaultViewsBatchResolve();
            }
            else
            {
                OnViewsLoadedEvent();
            }
        }

        public void Unloaded(object sender, ModuleEventArgs e)
        {
        }

        /// <summary>
        /// Walks the tabs from last to first, so a cancel leaves the earlier tabs untouched. Any
        /// tab whose save prompt is cancelled, or whose save fails, cancels the unload. When the
        /// first tab has passed, a new tab is created.
        /// </summary>
        public void Unloading(object sender, ModuleEventArgs e)
        {
            if (_mainFormDm == null)
            {
                return;
            }

            try
            {
                for (int tabIndex = _mainFormDm.ViewTabs.Items.Count - 1; tabIndex >= 0; tabIndex--)
                {
                    DockWindow dw = _mainFormDm.ViewTabs.Items[tabIndex] as DockWindow;

                    if (!CanCloseTab(dw))
                    {
                        e.Cancel = true;
                        return;
                    }

                    if (tabIndex == 0)
                    {
                        _mainFormDm.CreateNewMoxieTab();
                    }
                }
            }
            catch (Exception)
            {
                //Might have closed the window already
            }
        }

        #endregion Public Events

        #region Event Handlers

        /// <summary>
        /// "0" means the last save used the server and "1" a local folder. The Id fields below are
        /// the keys under which these values are written back to the server.
        /// </summary>
        private string _DefaultDatManagerTab = "0";
        private string _DefaultDatManagerTabId = "ViewTab";
        private string _DefaultLocalDataManagerViewPath = string.Empty;
        private string _DefaultLocalDataManagerViewPathId = "ViewLocalPath";
        private string _DefaultDataManagerViewPath = string.Empty;
        private string _DefaultDataManagerViewPathId = "ViewPath";
        /// <summary>
        /// Locator of the view brought to the front during default-view loading. UpdateResolvedList
        /// moves it on to another queued view when this one fails.
        /// </summary>
        private string _defaultViewToBeSelected;
        private List<string> _defaultViewsStartOrderList = new List<string>();
        /// <summary>
        /// Default-view locators still to be loaded. Entries are removed only when their pointer
        /// proves invalid.
        /// </summary>
        private List<string> _defaultViewsWaitList = new List<string>();
        /// <summary>
        /// Locators whose loading has not yet been confirmed. Its becoming empty ends the startup
        /// phase in LoadViewFromItem.
        /// </summary>
        private List<string> _viewsNotResolvedList = new List<string>();

        /// <summary>
        /// Lets the user pick several views and adds each one to the default-views model. The
        /// server is handed to the dialog only while it is connected. Items are added when the
        /// dialog reports UserFoundItem, or when it returns true with a server selection. The
        /// dialog is shown directly rather than through WindowShowDialog, so no owner is assigned
        /// here.
        /// </summary>
        private void AddNewDefaultViews()
        {
            if (_mainFormDm.LocalServer == null)
            {
                return;
            }

            FileOpenSaveDialog fod = new FileOpenSaveDialog(OpenSaveDataManagerId, Daltemex.DataManager.Properties.Resources.SelectDefaultViewsDialogTitle, Daltemex.DataManager.Properties.Resources.SelectDefaultViewsDialogButtonLabel, false, true, _mainFormDm.LocalServer.IsDataServerConnected ? _mainFormDm.LocalServer : null);
            fod.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.DataManager);
            fod.AllowMultiSelect = true;
            fod.ModuleReference = this;
            fod.AddFileFilter(Daltemex.DataManager.Properties.Resources.MoxieDataManagerView + "|*.datamanagerview");
            fod.AddFileFilter(Daltemex.DataManager.Properties.Resources.AllFiles + " (*.*)|*.*");
            fod.InitialDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.DataManager);

            bool? proceed = fod.ShowDialog();

            if ((fod.UserFoundItem) || (proceed.HasValue && proceed.Value && fod.SelectedIsFromBackbone))
            {
                if (fod.SelectedItems.Count > 0)
                {
                    foreach (string item in fod.SelectedItems)
                    {
                        _modelDefaultViews.AddNewItem(item);
                    }
                }
            }
        }

        /// <summary>
        /// Makes the Copy binding's preview pass run the same checks as its CanExecute handler.
        /// </summary>
        private void cb_PreviewCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            OnCanExecuteCopy(sender, e);
        }

        private void CultureManager_UICultureChanged(object sender, EventArgs e)
        {
            DoLocalization();
        }

        /// <summary>
        /// Makes the Delete binding's preview pass run the same checks as OnCanExecuteDelete.
        /// </summary>
        private void dcDelete_PreviewCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            OnCanExecuteDelete(sender, e);
        }

        private void DataManagerModule_ViewsLoadedEvent(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Throws away unsaved edits in the default-views model by running its CancelCommand; it
        /// does nothing before the model exists.
        /// </summary>
        private void RefreshDefaultViewsModel()
        {
            if (_modelDefaultViews != null)
            {
                _modelDefaultViews.CancelCommand.Execute(null);
            }
        }

        /// <summary>
        /// Refreshes the localized name and description, then tells the host the language changed
        /// for this module's name.
        /// </summary>
        private void DoLocalization()
        {
            Properties.ModuleNameLocalized = Daltemex.DataManager.Properties.Resources.ModuleName;
            Properties.Description = Daltemex.DataManager.Properties.Resources.ModuleDescription;
            HostExtras.LanguageChanged(Properties.Name);
        }

        /// <summary>
        /// Binds every routed command on the given element and adds keyboard gestures. The gestures
        /// are added to static command objects, so they apply wherever those commands are used, not
        /// just on this element.
        /// </summary>
        private void InitializeCommands(UIElement element)
        {
            CommandBindingCollection newBindings = element.CommandBindings;
            newBindings.Add(new CommandBinding(ApplicationCommands.New, OnExecuteNewTab));
            KeyGesture newGesture = new KeyGesture(Key.T, ModifierKeys.Control);
            // ApplicationCommands.New is a shared WPF command. Clearing its gestures removes the
            // default Ctrl+N everywhere in the process and leaves Ctrl+T as its only gesture.
            ApplicationCommands.New.InputGestures.Clear();
            ApplicationCommands.New.InputGestures.Add(newGesture);

            newBindings.Add(new CommandBinding(ApplicationCommands.Close, OnExecuteClose, OnCanExecuteClose));
            newBindings.Add(new CommandBinding(ApplicationCommands.Save, OnExecuteSave, OnCanExecuteSave));
            newBindings.Add(new CommandBinding(ApplicationCommands.SaveAs, OnExecuteSaveAs, OnCanExecuteSave));

            newBindings.Add(new CommandBinding(ApplicationCommands.Open, OnExecuteOpenView, OnCanExecuteOpenView));
            newBindings.Add(new CommandBinding(DataManagerCommands.Properties, OnExecuteProprieties, OnCanExecuteProprieties));

            // Alt+Enter opens the properties dialog.
            KeyGesture fullPropDlgGesture = new KeyGesture(Key.Return, ModifierKeys.Alt);
            DataManagerCommands.Properties.InputGestures.Add(fullPropDlgGesture);

            newBindings.Add(new CommandBinding(DataManagerCommands.SelectAll, OnExecuteSelectAll, OnCanExecuteAlways));
            newBindings.Add(new CommandBinding(DataManagerCommands.ExpandTree, OnExecuteExpandTree, OnCanExecuteAlways));
            newBindings.Add(new CommandBinding(DataManagerCommands.CollapseTree, OnExecuteCollapseTree, OnCanExecuteAlways));
            newBindings.Add(new CommandBinding(DataManagerCommands.NewFolder, OnExecuteNewFolder, OnCanExecuteNewFolder));
            KeyGesture newFolderGesture = new KeyGesture(Key.N, ModifierKeys.Alt);
            DataManagerCommands.NewFolder.InputGestures.Add(newFolderGesture);
            newBindings.Add(new CommandBinding(DataManagerCommands.NewMetadata, OnExecuteNewMetadata, OnCanExecuteAlways));
            newBindings.Add(new CommandBinding(DataManagerCommands.NewWorkspace, OnExecuteNewWorkspace, OnCanExecuteNewWorkspace));
            KeyGesture newWorkspaceGesture = new KeyGesture(Key.W, ModifierKeys.Alt);
            DataManagerCommands.NewWorkspace.InputGestures.Add(newWorkspaceGesture);
            newBindings.Add(new CommandBinding(DataManagerCommands.NewDataItemFile, OnExecuteNewDataItemFile, OnCanExecuteNewDataItemFile));
            newBindings.Add(new CommandBinding(DataManagerCommands.Rename, OnExecuteRename, OnCanExecuteRename));
            KeyGesture renameGesture = new KeyGesture(Key.F2);
            DataManagerCommands.Rename.InputGestures.Add(renameGesture);

            newBindings.Add(new CommandBinding(DataManagerCommands.Open, OnExecuteOpen, OnCanExecuteOpen));

            newBindings.Add(new CommandBinding(DataManagerCommands.Preview, OnExecutePreview, OnCanExecutePreview));
            // Preview gets two gestures, F5 and Ctrl+F5, and both run the same handler.
            KeyGesture previewGesture1 = new KeyGesture(Key.F5); //F5
            DataManagerCommands.Preview.InputGestures.Add(previewGesture1);
            KeyGesture previewGesture = new KeyGesture(Key.F5, ModifierKeys.Control); //Ctrl+F5
            DataManagerCommands.Preview.InputGestures.Add(previewGesture);

            newBindings.Add(new CommandBinding(DataManagerCommands.NewDataLink, OnExecuteNewDataLink, OnCanExecuteAlways));

            newBindings.Add(new CommandBinding(NavigationCommands.Zoom, OnExecuteZoom, OnCanExecuteZoom));

            // The preview pass is wired to the same check as the main CanExecute, so the command's
            // state is decided before the event tunnels further.
            CommandBinding deleteBinding = new CommandBinding(ApplicationCommands.Delete, OnExecuteDelete, OnCanExecuteDelete);
            deleteBinding.PreviewCanExecute += new CanExecuteRoutedEventHandler(dcDelete_PreviewCanExecute);
            newBindings.Add(deleteBinding);

            // Cut forwards both its preview CanExecute and its preview Executed to the same
            // methods as the main handlers.
            CommandBinding cutBinding = new CommandBinding(ApplicationCommands.Cut, OnExecuteCut, OnCanExecuteCut);
            newBindings.Add(cutBinding);
            cutBinding.PreviewCanExecute += new CanExecuteRoutedEventHandler(OnPreviewCanExecuteCut);
            cutBinding.PreviewExecuted += new ExecutedRoutedEventHandler(OnPreviewExecutedCut);

            CommandBinding copyBinding = new CommandBinding(ApplicationCommands.Copy, OnExecuteCopy, OnCanExecuteCopy);
            copyBinding.PreviewCanExecute += new CanExecuteRoutedEventHandler(cb_PreviewCanExecute);
            newBindings.Add(copyBinding);

            newBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnExecutePaste, OnCanExecutePaste));
            newBindings.Add(new CommandBinding(DataManagerCommands.Promote, OnExecutePromote, OnCanExecutePromote));
            newBindings.Add(new CommandBinding(DataManagerCommands.PromoteTo, OnExecutePromoteTo, OnCanExecutePromoteTo));
            newBindings.Add(new CommandBinding(DataManagerCommands.ImportItems, OnExecuteImportItems, OnCanExecuteImportItems));
            newBindings.Add(new CommandBinding(DataManagerCommands.ImportWorkspace, OnExecuteImportWorkspace, OnCanExecuteImportWorkspace));

            newBindings.Add(new CommandBinding(DataManagerCommands.ImportScripts, OnExecuteImportScripts, OnCanExecuteImportScripts));
            newBindings.Add(new CommandBinding(DataManagerCommands.ExportWorkspace, OnExecuteExportWorkspace, OnCanExportWorkspace));
            KeyGesture exportWorkspaceGesture = new KeyGesture(Key.O, ModifierKeys.Alt);
            DataManagerCommands.ExportWorkspace.InputGestures.Add(exportWorkspaceGesture);

            newBindings.Add(new CommandBinding(DataManagerCommands.ExportScripts, OnExecuteExportScripts, OnCanExecuteExportScripts));
            newBindings.Add(new CommandBinding(DataManagerCommands.SelectColumns, OnExecuteSelectColumns, OnCanExecuteSelectColumns));
            KeyGesture selectColumnsGesture = new KeyGesture(Key.V, ModifierKeys.Alt);
            DataManagerCommands.SelectColumns.InputGestures.Add(selectColumnsGesture);
            newBindings.Add(new CommandBinding(DataManagerCommands.ViewMetadata, OnExecuteViewMetadata, OnCanExecuteViewMetadata));

            KeyGesture viewMetadataGesture = new KeyGesture(Key.M, ModifierKeys.Alt);
            DataManagerCommands.ViewMetadata.InputGestures.Add(viewMetadataGesture);

            newBindings.Add(new CommandBinding(DataManagerCommands.ViewContents, OnExecuteViewContent, OnCanExecuteViewContent));

            KeyGesture viewContentsGesture = new KeyGesture(Key.I, ModifierKeys.Alt);
            DataManagerCommands.ViewContents.InputGestures.Add(viewContentsGesture);

            newBindings.Add(new CommandBinding(DataManagerCommands.ViewXMLContent, OnExecuteViewXMLContent, OnCanExecuteViewXMLContent));
            newBindings.Add(new CommandBinding(DataManagerCommands.ShowCellSelectionMenu, OnExecuteShowCellSelectionMenu, OnCanExecuteShowCellSelectionMenu));
            newBindings.Add(new CommandBinding(DataManagerCommands.ColumnMenu, OnExecuteCellMenu, OnCanCellMenu));
            newBindings.Add(new CommandBinding(DataManagerCommands.RowMenu, OnExecuteCellMenu, OnCanCellMenu));
            newBindings.Add(new CommandBinding(DataManagerCommands.BothMenu, OnExecuteCellMenu, OnCanCellMenu));
            // This command works as a toggle. OnCanMakeCurrentViewDefault reports its checked
            // state, and OnExecuteMakeCurrentViewDefault adds or removes the active view.
            newBindings.Add(new CommandBinding(DataManagerCommands.AddCurrentViewToDefaults, OnExecuteMakeCurrentViewDefault, OnCanMakeCurrentViewDefault));
            newBindings.Add(new CommandBinding(DataManagerCommands.ClearCompletedFileTransferItems, OnExecuteClearCompleteFileTransferItems, OnCanExecuteAlways));
            newBindings.Add(new CommandBinding(DataManagerCommands.ShowRelationships, OnExecuteShowRelationships, OnCanExecuteRelationships));
            newBindings.Add(new CommandBinding(DataManagerCommands.ShowCellRelationships, OnExecuteShowCellRelationships, OnCanExecuteCellRelationships));
            KeyGesture cellRelationshipsGesture = new KeyGesture(Key.L, ModifierKeys.Alt);
            DataManagerCommands.ShowCellRelationships.InputGestures.Add(cellRelationshipsGesture);

            newBindings.Add(new CommandBinding(DataManagerCommands.FileCleanup, OnExecuteFileCleanup, OnCanExecuteFileCleanup));

            // A second gesture for ViewMetadata. Both Alt+M and Alt+Q trigger it.
            KeyGesture showMetadataGesture = new KeyGesture(Key.Q, ModifierKeys.Alt);
            DataManagerCommands.ViewMetadata.InputGestures.Add(showMetadataGesture);

            KeyGesture showRelationshipsGesture = new KeyGesture(Key.R, ModifierKeys.Control);
            DataManagerCommands.ShowRelationships.InputGestures.Add(showRelationshipsGesture);

            newBindings.Add(new CommandBinding(DataManagerCommands.FindItem, OnExecuteFindItem, OnCanExecuteFind));

            KeyGesture findGesture = new KeyGesture(Key.F, ModifierKeys.Control);
            DataManagerCommands.FindItem.InputGestures.Add(findGesture);

            newBindings.Add(new CommandBinding(DataManagerCommands.GenerateThumbnail, OnExecuteGenerateThumbnail, OnCanExecuteGenerateThumbnail));
        }

        /// <summary>
        /// Base gate for most commands. All of the following must hold: a main form, a server
        /// explorer, a connection, the data server, file cache and SQL flags not false, and a tree
        /// selection. Because the test is "== false", a null SQL state passes.
        /// </summary>
        private bool IsCurrentServerExplorerValid()
        {
            if (_mainFormDm == null ||
                _mainFormDm.CurrentServerExplorer == null ||
                _mainFormDm.CurrentServerExplorer.Connection == null ||
                _mainFormDm.CurrentServerExplorer.Connection.LocalServer.IsDataServerConnected == false ||
               _mainFormDm.CurrentServerExplorer.Connection.LocalServer.IsDataServerFileCacheConnected == false ||
               _mainFormDm.CurrentServerExplorer.Connection.LocalServer.IsDataServerSqlConnected == false ||
               _mainFormDm.CurrentServerExplorer.TreeSelectedItem == null)
                return false;

            return true;
        }

        /// <summary>
        /// A looser gate used by import, find and thumbnail generation. It drops the tree-selection
        /// requirement and does not test _mainFormDm for null.
        /// </summary>
        private bool IsCurrentServerExplorerValidForDnD()
        {
            if (_mainFormDm.CurrentServerExplorer != null && _mainFormDm.CurrentServerExplorer.Connection != null &&
                _mainFormDm.CurrentServerExplorer.Connection.LocalServer.IsDataServerConnected &&
                _mainFormDm.CurrentServerExplorer.Connection.LocalServer.IsDataServerFileCacheConnected != false &&
                _mainFormDm.CurrentServerExplorer.Connection.LocalServer.IsDataServerSqlConnected != false)
                return true;

            return false;
        }

        /// <summary>
        /// Reads a boolean from the local server's private store into the ref argument. A missing
        /// entry is created from the current value, so the first run writes the default. The stored
        /// value is cast to bool, which throws for any other type.
        /// </summary>
        private void LoadPrivateValue(string name, ref bool value)
        {
            if (_mainFormDm != null && _mainFormDm.LocalServer != null)
            {
                var data = _mainFormDm.LocalServer.Private.FindItem(name);
                if (data != null)
                {
                    value = (bool)data.Value;
                }
                else
                {
                    SavePrivateValue(name, value);
                }
            }
        }

        private void OnCanCellMenu(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void OnCanExecuteAlways(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void OnCanExecuteClose(object sender, CanExecuteRoutedEventArgs e)
        {
            // Close needs an active dock window that allows closing.
            e.CanExecute = _mainFormDm.ActiveDockWindow != null && _mainFormDm.ActiveDockWindow.CanClose;
        }

        /// <summary>
        /// Copy needs a non-empty selection that passes the bulk copy permission. Each folder must
        /// then be readable and be neither a deployment folder nor a folder-sheet folder. Each data
        /// item must be readable and not a data sheet. Other selected types are not checked, and
        /// the first failure ends the check.
        /// </summary>
        private void OnCanExecuteCopy(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsCurrentServerExplorerValid() == false)
            {
                e.CanExecute = false;
                return;
            }

            if (_mainFormDm.CurrentServerExplorer.SelectedItems.Count == 0 || BackboneDataPermissions.IsCopyPermitted(_mainFormDm.CurrentServerExplorer.SelectedItems) == false)
            {
                e.CanExecute = false;
                return;
            }

            foreach (var item in _mainFormDm.CurrentServerExplorer.SelectedItems)
            {
                if (item is BackboneDataFolder)
                {
                    if (!_mainFormDm.CurrentServerExplorer.Connection.HasAccess((item as BackboneDataFolder).Pointer, AccessAttributes.Read)
                        || _mainFormDm.CurrentServerExplorer.IsDeploymentFolder(item as BackboneDataFolder)
                        || _mainFormDm.CurrentServerExplorer.IsFolderSheetFolderEx(item as BackboneDataFolder))
                    {
                        e.CanExecute = false;
                        return;
                    }
                    continue;
                }

                if (item is BackboneDataItem)
                {
                    BackboneDataItem bbd = item as BackboneDataItem;
                    if (!_mainFormDm.CurrentServerExplorer.Connection.HasAccess(bbd.Pointer, AccessAttributes.Read) || bbd.DataType == BackboneDataType.DataSheetDataType)
                    {
                        e.CanExecute = false;
                        return;
                    }
                }
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// Cut needs the bulk cut permission, delete rights on every folder and data item, and no
        /// deployment folders. Unlike Copy it does not test for folder-sheet folders.
        /// </summary>
        private void OnCanExecuteCut(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsCurrentServerExplorerValid() == false)
            {
                e.CanExecute = false;
                return;
            }

            if (_mainFormDm.CurrentServerExplorer.SelectedItems.Count == 0 || BackboneDataPermissions.IsCutPermitted(_mainFormDm.CurrentServerExplorer.SelectedItems) == false)
            {
                e.CanExecute = false;
                return;
            }

            foreach (var item in _mainFormDm.CurrentServerExplorer.SelectedItems)
            {
                if (item is BackboneDataFolder)
                {
                    if (_mainFormDm.CurrentServerExplorer.Connection.CanDelete((item as BackboneDataFolder).Pointer) &&
                        !_mainFormDm.CurrentServerExplorer.IsDeploymentFolder(item as BackboneDataFolder))
                    {
                        continue;
                    }
                    e.CanExecute = false;
                    return;
                }

                if (item is BackboneDataItem)
                {
                    if (!_mainFormDm.CurrentServerExplorer.Connection.CanDelete((item as BackboneDataItem).Pointer))
                    {
                        e.CanExecute = false;
                        return;
                    }
                }
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// Uses the same per-item rules as Cut, but with the bulk delete permission.
        /// </summary>
        private void OnCanExecuteDelete(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsCurrentServerExplorerValid() == false)
            {
                e.CanExecute = false;
                return;
            }

            if (_mainFormDm.CurrentServerExplorer.SelectedItems.Count == 0 || BackboneDataPermissions.IsDeletePermitted(_mainFormDm.CurrentServerExplorer.SelectedItems) == false)
            {
                e.CanExecute = false;
                return;
            }

            foreach (var item in _mainFormDm.CurrentServerExplorer.SelectedItems)
            {
                if (item is BackboneDataFolder)
                {
                    if (_mainFormDm.CurrentServerExplorer.Connection.CanDelete((item as BackboneDataFolder).Pointer) && !_mainFormDm.CurrentServerExplorer.IsDeploymentFolder(item as BackboneDataFolder))
                    {
                        continue;
                    }
                    e.CanExecute = false;
                    return;
                }

                if (item is BackboneDataItem)
                {
                    if (!_mainFormDm.CurrentServerExplorer.Connection.CanDelete((item as BackboneDataItem).Pointer))
                    {
                        e.CanExecute = false;
                        return;
                    }
                }
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// Only the first selected item is tested for being a scripts folder.
        /// </summary>
        private void OnCanExecuteExportScripts(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsCurrentServerExplorerValid() == false)
            {
                e.CanExecute = false;
                return;
            }

            if (_mainFormDm.CurrentServerExplorer.SelectedItems.Count > 0)
            {
                e.CanExecute = DataUtil.IsScriptsFolder(_mainFormDm.CurrentServerExplorer.SelectedItems[0]);
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// The target folder is the one carried by a FileImportEventArgs parameter when one is
        /// given, and the tree folder otherwise. Anything under "||Network" is refused. For
        /// example, a target "||Network|Share" fails even with full permissions.
        /// </summary>
        private void OnCanExecuteImportItems(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsCurrentServerExplorerValidForDnD() == false)
            {
                e.CanExecute = false;
                return;
            }

            var targetFolder = _mainFormDm.CurrentServerExplorer.TreeSelectedFolder;
            var importInfo = e.Parameter as FileImportEventArgs;
            if (importInfo != null)
            {
                targetFolder = importInfo.TargetFolder;
            }

            if (targetFolder == null)
            {
                e.CanExecute = false;
                return;
            }

            // The StartsWith test here uses the default culture-sensitive, case-sensitive
            // comparison.
            e.CanExecute = !targetFolder.Pointer.FullPath.StartsWith("||Network") &&
                            BackboneDataPermissions.IsNewItemPermitted(targetFolder) &&
                           _mainFormDm.CurrentServerExplorer.Connection.CanAppendPublish(targetFolder);
        }

        /// <summary>
        /// Enabled when the tree folder lies under "||Data", ignoring case, so "||data|Media"
        /// passes. When no folder is selected, a selected data item under "||Data" also enables it.
        /// </summary>
        private void OnCanExecuteFind(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsCurrentServerExplorerValidForDnD() == false)
            {
                e.CanExecute = false;
                return;
            }

            var sourceFolder = _mainFormDm.CurrentServerExplorer.TreeSelectedFolder;
            e.CanExecute = sourceFolder != null && sourceFolder.Pointer.FullPath.StartsWith("||Data", StringComparison.OrdinalIgnoreCase);

            if (sourceFolder == null && _mainFormDm.CurrentServerExplorer.TreeSelectedItem != null)
            {
                BackboneDataItem item = _mainFormDm.CurrentServerExplorer.TreeSelectedItem as BackboneDataItem;
                if (item != null && item.Pointer.FullPath.StartsWith("||Data", StringComparison.OrdinalIgnoreCase))
                {
                    e.CanExecute = true;
                }
            }
        }

        /// <summary>
        /// Works on one of two sources. A single tree data item must lie under "||Data|Workspaces",
        /// have a "|Draft|" or "|Release|" segment in its path, be an unknown-file type and not end
        /// in ".pdf". A tree folder under "||Data|Workspaces" enables it when at least one selected
        /// item is a non-PDF unknown file; for the folder, Draft/Release is not required.
        /// </summary>
        private void OnCanExecuteGenerateThumbnail(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsCurrentServerExplorerValidForDnD() == false)
            {
                e.CanExecute = false;
                return;
            }

            bool canExecute = false;
            var targetFolder = _mainFormDm.CurrentServerExplorer.TreeSelectedFolder;

            BackboneDataItem targetItem = _mainFormDm.CurrentServerExplorer.TreeSelectedDataItem;
            int selectedCount = _mainFormDm.CurrentServerExplorer.SelectedItems.Count;

            string fullPath = null;
            bool isWorkspaceFolder;
            if (targetItem != null)
            {
                fullPath = targetItem.Pointer.FullPath;
                // IndexOf must be greater than zero, so the segment has to follow the prefix. For
                // example, "||Data|Workspaces|W1|Draft|clip.mov" matches.
                isWorkspaceFolder = fullPath != null && fullPath.StartsWith("||Data|Workspaces", StringComparison.OrdinalIgnoreCase) &&
                   (fullPath.IndexOf("|Draft|", StringComparison.OrdinalIgnoreCase) > 0 || fullPath.IndexOf("|Release|", StringComparison.OrdinalIgnoreCase) > 0);

                canExecute = isWorkspaceFolder
                    && targetItem.DataType == BackboneDataType.UnknownFileDataType
                    && !targetItem.Name.EndsWith(PDFExtension, StringComparison.OrdinalIgnoreCase);
                e.CanExecute = canExecute;
                return;
            }
            else if (targetFolder != null)
            {
                fullPath = targetFolder.Pointer.FullPath;

                // With nothing selected, isWorkspaceFolder is false and the command stays disabled
                // even inside a workspace.
                isWorkspaceFolder = fullPath != null && fullPath.StartsWith("||Data|Workspaces", StringComparison.OrdinalIgnoreCase) && selectedCount > 0;

                if (isWorkspaceFolder)
                {
                    foreach (ISupportsMetadata item in _mainFormDm.CurrentServerExplorer.SelectedItems)
                    {
                        BackboneDataItem data = item as BackboneDataItem;
                        if (data != null &&
                            data.DataType == BackboneDataType.UnknownFileDataType &&
                            !data.Name.EndsWith(PDFExtension, StringComparison.OrdinalIgnoreCase))
                        {
                            canExecute = true;
                            break;
                        }
                    }
                }
            }

            e.CanExecute = canExecute;
        }

        /// <summary>
        /// Needs the full gate, a scripts folder selected in the tree, and append-publish rights on
        /// it.
        /// </summary>
        private void OnCanExecuteImportScripts(object sender, CanExecuteRoutedEventArgs e)
        {
            bool valid = IsCurrentServerExplorerValid();

            if (valid)
            {
                e.CanExecute = DataUtil.IsScriptsFolder(_mainFormDm.CurrentServerExplorer.TreeSelectedFolder)
                   && _mainFormDm.CurrentServerExplorer.Connection.CanAppendPublish(_mainFormDm.CurrentServerExplorer.TreeSelectedFolder);
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Only enabled on the workspaces folder itself, and only with append-publish rights there.
        /// </summary>
        private void OnCanExecuteImportWorkspace(object sender, CanExecuteRoutedEventArgs e)
        {
            bool valid = IsCurrentServerExplorerValid();

            if (valid)
            {
                e.CanExecute = DataUtil.IsWorkspacesSelected(_mainFormDm.CurrentServerExplorer.TreeSelectedFolder)
                    && _mainFormDm.CurrentServerExplorer.Connection.CanAppendPublish(_mainFormDm.CurrentServerExplorer.TreeSelectedFolder);
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// A new file item needs a selected tree folder with new-item permission and append-publish
        /// rights.
        /// </summary>
        private void OnCanExecuteNewDataItemFile(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsCurrentServerExplorerValid() == false)
            {
                e.CanExecute = false;
                return;
            }

            BackboneDataFolder selectFolder = _mainFormDm.CurrentServerExplorer.TreeSelectedFolder;
            if (selectFolder == null)
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = BackboneDataPermissions.IsNewItemPermitted(selectFolder) &&
               _mainFormDm.CurrentServerExplorer.Connection.CanAppendPublish(selectFolder);
        }

        /// <summary>
        /// Refuses folder-sheet folders, anything under "||Network", and the workspaces folder,
        /// which NewWorkspace handles instead. Only then does it check new-item permission and
        /// append-publish rights.
        /// </summary>
        private void OnCanExecuteNewFolder(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsCurrentServerExplorerValid() == false)
            {
                e.CanExecute = false;
                return;
            }

            var selectFolder = _mainFormDm.CurrentServerExplorer.TreeSelectedFolder;
            if (selectFolder == null)
            {
                e.CanExecute = false;
                return;
            }

            if (_mainFormDm.CurrentServerExplorer.IsFolderSheetFolder(selectFolder))
            {
                e.CanExecute = false;
                return;
            }

            if (selectFolder.Pointer.FullPath.StartsWith("||Network"))
            {
                e.CanExecute = false;
                return;
            }

            if (DataUtil.IsWorkspacesSelected(selectFolder))
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = BackboneDataPermissions.IsNewItemPermitted(selectFolder) &&
               _mainFormDm.CurrentServerExplorer.Connection.CanAppendPublish(selectFolder);
        }

        /// <summary>
        /// The counterpart of NewFolder: only available when the workspaces folder is the tree
        /// selection.
        /// </summary>
        private void OnCanExecuteNewWorkspace(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsCurrentServerExplorerValid() == false)
            {
                e.CanExecute = false;
                return;
            }

            var selectFolder = _mainFormDm.CurrentServerExplorer.TreeSelectedFolder;
            if (selectFolder == null ||
                !DataUtil.IsWorkspacesSelected(selectFolder))
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = BackboneDataPermissions.IsNewItemPermitted(selectFolder) &&
               _mainFormDm.CurrentServerExplorer.Connection.CanAppendPublish(selectFolder);
        }

        /// <summary>
        /// Opening needs exactly one selected item, and it must be a data item that
        /// SelectedItemCanBeOpened accepts.
        /// </summary>
        private void OnCanExecuteOpen(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            if (IsCurrentServerExplorerValid() == false)
                return;

            if (_mainFormDm.CurrentServerExplorer.SelectedItems.Count == 1)
            {
                BackboneDataItem dataItem = _mainFormDm.CurrentServerExplorer.SelectedItems[0] as BackboneDataItem;
                e.CanExecute = SelectedItemCanBeOpened(dataItem);
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Data sheets are refused first. Recognised view types open by data type. Any other item
        /// falls back to its file extension, compared case-insensitively against a fixed list. For
        /// example, an unknown-type item with extension "SCHED" or "PlayerView" returns true, while
        /// "txt" or a missing extension returns false.
        /// </summary>
        private bool SelectedItemCanBeOpened(BackboneDataItem item)
        {
            if (item == null)
            {
                return false;
            }

            if (item.DataType == BackboneDataType.DataSheetDataType)
            {
                return false;
            }
            if (item.DataType == BackboneDataType.LayoutDataType || item.DataType == BackboneDataType.LogViewDataType ||
               item.DataType == BackboneDataType.PlaylistDataType || item.DataType == BackboneDataType.ScheduleDataType ||
               item.DataType == BackboneDataType.ScriptDataType || item.DataType == BackboneDataType.MapDataType ||
               item.DataType == BackboneDataType.DataSheetDataType || item.DataType == BackboneDataType.DataManagerViewDataType)
            {
                return true;
            }

            string extension = DataUtil.GetFileExtension(item);
            if (!string.IsNullOrEmpty(extension))
            {
                if (string.Compare(extension, "play", StringComparison.InvariantCultureIgnoreCase) == 0 ||
                   string.Compare(extension, "layout", StringComparison.InvariantCultureIgnoreCase) == 0 ||
                   string.Compare(extension, "sched", StringComparison.InvariantCultureIgnoreCase) == 0 ||
                   string.Compare(extension, "script", StringComparison.InvariantCultureIgnoreCase) == 0 ||
                   string.Compare(extension, "Playerview", StringComparison.InvariantCultureIgnoreCase) == 0 ||
                   string.Compare(extension, "mmap", StringComparison.InvariantCultureIgnoreCase) == 0 ||
                   string.Compare(extension, "systemview", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Enabled whenever the local server reports a connection. A selection is not needed,
        /// because without a path the command shows the open dialog.
        /// </summary>
        private void OnCanExecuteOpenView(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _mainFormDm.LocalServer.IsDataServerConnected;
        }

        /// <summary>
        /// A string parameter is one view path. While connected it loads at once, with any leading
        /// "*" trimmed so "*||Data|Views|A" becomes "||Data|Views|A". Otherwise it is kept
        /// untrimmed as StartupItemPath for a later load. No parameter opens the dialog.
        /// </summary>
        private void OnExecuteOpenView(object sender, ExecutedRoutedEventArgs e)
        {
            string viewFullPath = e.Parameter as string;
            if (!string.IsNullOrEmpty(viewFullPath))
            {
                if (_mainFormDm != null && _mainFormDm.DataServerConnected == true) // check backbone availability here
                {
                    LoadViewFromUnknownPath(viewFullPath.TrimStart(new char[] { '*' }));
                }
                else
                {
                    StartupItemPath = viewFullPath;
                }
            }
            else
            {
                LoadViews();
            }
        }

        /// <summary>
        /// Loads each path picked in the open dialog in turn. A path that fails only shows its own
        /// message and does not stop the rest.
        /// </summary>
        private void LoadViews()
        {
            if (OpenViews(_mainFormDm.ActiveDockWindow, out string[] result))
            {
                foreach (string path in result)
                {
                    LoadViewFromUnknownPath(path);
                }
            }
        }

        /// <summary>
        /// Shows a multi-select open dialog owned through WindowShowDialog. The returned paths come
        /// from SelectedItems. Cancel gives false and a null array.
        /// </summary>
        private bool OpenViews(DockWindow view, out string[] newPaths)
        {
            FileOpenSaveDialog openView;

            openView = new FileOpenSaveDialog(OpenSaveDataManagerId, Daltemex.DataManager.Properties.Resources.OpenAView, Daltemex.DataManager.Properties.Resources.Open, true, true, _mainFormDm.LocalServer);

            openView.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.DataManager);
            openView.DefaultExtension = DataManagerViewExtension;
            openView.AllowMultiSelect = true;
            openView.ModuleReference = this;
            openView.AddFileFilter(Daltemex.DataManager.Properties.Resources.MoxieDataManagerView + "|*.datamanagerview");
            openView.AddFileFilter(Daltemex.DataManager.Properties.Resources.AllFiles + " (*.*)|*.*");


            bool? result = WindowShowDialog(openView);

            // UserFoundItem counts as success even when the dialog result is not true.
            if ((openView.UserFoundItem) || (result == true && (!string.IsNullOrEmpty(openView.SelectedItemFullName) || openView.SelectedItems.Count > 0)))
            {
                newPaths = openView.SelectedItems.ToArray();
                return true;
            }
            newPaths = null;
            return false;
        }

        /// <summary>
        /// Resolves the locator on the main form's connection and loads from the pointer it
        /// returns. Without a connection nothing is attempted and the result is false.
        /// </summary>
        private bool LoadViewFromBackbone(string path)
        {
            if (_mainFormDm.Connection != null)
            {
                var pointer = _mainFormDm.Connection.ResolvePointer(path);
                return LoadViewFromPointer(pointer);
            }
            return false;
        }

        /// <summary>
        /// A valid pointer to a data item loads it with the latest-value check. A valid pointer to
        /// anything else shows a location error. An invalid pointer shows the same error and waits
        /// for a later resolution through View_PointerResolved. The result is true only for a
        /// synchronous load.
        /// </summary>
        private bool LoadViewFromPointer(BackboneDataPointer pointer)
        {
            if (pointer != null)
            {
                if (pointer.IsValid)
                {
                    var item = _mainFormDm.Connection[pointer] as BackboneDataItem;
                    if (item != null)
                    {
                        return LoadViewFromItem(item, true);
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(string.Format(Daltemex.DataManager.Properties.Resources.CouldNotLocateTheDataManagerViewFile0, pointer.Name),
                                        Daltemex.DataManager.Properties.Resources.FileLocationError,
                                        System.Windows.Forms.MessageBoxButtons.OK,
                                        System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(string.Format(Daltemex.DataManager.Properties.Resources.CouldNotLocateTheDataManagerViewFile0, pointer.Name),
                                    Daltemex.DataManager.Properties.Resources.FileLocationError,
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Hand);
                    pointer.PointerResolved += View_PointerResolved;
                }
            }
            return false;
        }

        /// <summary>
        /// Unsubscribes before retrying so that one resolution leads to at most one retry. If the
        /// pointer is still not valid then, LoadViewFromPointer shows the message and subscribes
        /// again.
        /// </summary>
        private void View_PointerResolved(object sender, PointerResolvedEventArgs e)
        {
            BackboneDataPointer pointer = sender as BackboneDataPointer;
            pointer.PointerResolved -= View_PointerResolved;
            if (e.Successful)
            {
                LoadViewFromPointer(pointer);
            }
        }

        /// <summary>
        /// Accepts only items whose "Extension" metadata equals the view extension. With
        /// checkForLatest set and a stale value, it subscribes to file updates and returns false,
        /// and openDataItem_IsValueLatestChanged repeats the call with checkForLatest false.
        /// Otherwise it selects or opens the tab, updates the startup lists and records the item in
        /// recent items.
        /// </summary>
        private bool LoadViewFromItem(BackboneDataItem item, bool checkForLatest)
        {
            if (item != null)
            {
                // A missing Extension field leaves extension null, and such an item is reported
                // as not containing valid view information.
                item.SystemMetadata.TryGetValue("Extension", out MetaDataField extension);
                if ((extension?.Value as string) == DataManagerViewExtension) // check if item is a backbone view item. Stored in extension field.
                {
                    if (checkForLatest && !item.IsValueLatest)
                    {
                        item.IsValueLatestChanged += openDataItem_IsValueLatestChanged;
                        item.SubscribeToFile();
                        return false;
                    }
                    else
                    {
                        // Selecting first means an already open view only gets focus. LoadAView
                        // runs only when no tab for this path exists, so no duplicate tab is
                        // created.
                        if (_mainFormDm.SelectTabView(item.Pointer.FullPath) ||
                            _mainFormDm.LoadAView(item.Name, item.Pointer.FullPath, item.Value as string))
                        {
                            // Startup handling applies during Init, during a default-view batch
                            // (DefaultViewStartup), or when this item is the startup path.
                            // string.Compare with true ignores case.
                            if (Startup || _mainFormDm.DefaultViewStartup ||
                                (!string.IsNullOrEmpty(StartupItemPath) && string.Compare(item.Pointer.FullPath, StartupItemPath, true) == 0))
                            {
                                // Startup state is cleared only once no queued view remains
                                // unresolved. The chosen default view is reselected after each
                                // load so it stays in front.
                                if (UpdateResolvedList(item.Pointer.FullPath, item.Pointer.IsValid))
                                {
                                    StartupItemPath = string.Empty;
                                    _mainFormDm.DefaultViewStartup = false;
                                }
                                _mainFormDm.SelectTabView(_defaultViewToBeSelected);
                            }

                            RecentItems.Add(item.Name, item.Pointer.FullPath);

                            return true;
                        }
                    }
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(string.Format("{0} [{1}] {2}", Daltemex.DataManager.Properties.Resources.YourSelection, item.ToString(), Daltemex.DataManager.Properties.Resources.DoesNotContainValidDataManagerViewInformation),
                                    Daltemex.DataManager.Properties.Resources.InvalidDataManagerView,
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Hand);
                }
            }

            return false;
        }

        /// <summary>
        /// Records that a path has finished, matching case-insensitively. The path always leaves
        /// the unresolved list, but leaves the wait list only when invalid. If the failed path was
        /// the one to select, the new first queued view takes its place. The result is true when
        /// nothing is left unresolved.
        /// </summary>
        private bool UpdateResolvedList(string path, bool isValid)
        {
            if (_viewsNotResolvedList != null)
            {
                string viewToBeRemoved = _viewsNotResolvedList.Find((s) => { return string.Compare(s, path, StringComparison.OrdinalIgnoreCase) == 0; });
                if (viewToBeRemoved != null)
                    _viewsNotResolvedList.Remove(viewToBeRemoved);
            }
            if (_defaultViewsWaitList != null)
            {
                string viewToBeRemoved = _defaultViewsWaitList.Find((s) => { return string.Compare(s, path, StringComparison.OrdinalIgnoreCase) == 0; });
                if (viewToBeRemoved != null && !(isValid))
                {
                    _defaultViewsWaitList.Remove(viewToBeRemoved);
                    // Example: wait list [B, A, X] with X selected and X invalid gives [B, A]. B
                    // becomes the view to select, and StartupItemPath changes from X to B.
                    if (string.Compare(_defaultViewToBeSelected, path, StringComparison.OrdinalIgnoreCase) == 0 && _defaultViewsWaitList.Count > 0)
                    {
                        _defaultViewToBeSelected = _defaultViewsWaitList[0];
                        if (string.IsNullOrEmpty(StartupItemPath) || string.Compare(StartupItemPath, path, StringComparison.OrdinalIgnoreCase) == 0)
                            StartupItemPath = _defaultViewToBeSelected;
                    }
                }
            }
            if (_viewsNotResolvedList != null)
                return (_viewsNotResolvedList.Count == 0);

            return false;
        }

        /// <summary>
        /// The event can fire while the value is still stale, so it acts only once IsValueLatest is
        /// true. The handler is removed before the reload, and the file subscription is dropped
        /// after it.
        /// </summary>
        private void openDataItem_IsValueLatestChanged(object sender, EventArgs e)
        {
            var item = sender as BackboneDataItem;
            if (item.IsValueLatest)
            {
                item.IsValueLatestChanged -= openDataItem_IsValueLatestChanged;
                LoadViewFromItem(item, false);
                item.UnsubscribeToFile();
            }
        }

        /// <summary>
        /// Replaced by each batch resolve. Its Count is the number of reports
        /// DefaultView_PointerResolved waits for.
        /// </summary>
        private List<BackboneDataPointer> pointers = new List<BackboneDataPointer>();

        /// <summary>
        /// Submits the whole wait list to one batch resolve and subscribes to each non-null pointer
        /// returned. The loads then happen in DefaultView_PointerResolved.
        /// </summary>
        private void DefaultViewsBatchResolve()
        {
            if (_mainFormDm.Connection != null)
            {
                pointers = _mainFormDm.Connection.ResolvePointersViaBatch(_defaultViewsWaitList, true);
                if (pointers != null)
                {
                    foreach (var pointer in pointers)
                    {
                        if (pointer != null)
                        {
                            pointer.PointerResolved += DefaultView_PointerResolved;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs once per batch pointer. It marks the load as a default-view startup, loads the item
        /// (a null item just returns false), keeps the chosen view in front and updates the lists.
        /// For an invalid pointer it offers to drop the path from the defaults. Reports are counted
        /// so that the last one raises ViewsLoadedEvent.
        /// </summary>
        private void DefaultView_PointerResolved(object sender, PointerResolvedEventArgs e)
        {
            BackboneDataPointer pointer = sender as BackboneDataPointer;
            if (pointer != null)
            {
                pointer.PointerResolved -= DefaultView_PointerResolved;
                var item = _mainFormDm.Connection[pointer] as BackboneDataItem;
                _mainFormDm.DefaultViewStartup = true;
                LoadViewFromItem(item, true);
                SwitchViewIfNeeded(pointer.FullPath, pointer.IsValid);
                UpdateResolvedList(pointer.FullPath, pointer.IsValid);
            }
            if (pointer != null && !pointer.IsValid)
            {
                EnsurePathIsRemovedFromDefaultViews(pointer.FullPath);
            }
            // The counter is incremented even when sender is not a pointer, so every report moves
            // the batch toward completion.
            loadedViews++;
            if (loadedViews == pointers.Count)
            {
                OnViewsLoadedEvent();
            }
        }

        /// <summary>
        /// Closes the placeholder startup tab, then brings the chosen default view back to front
        /// whenever the view that just loaded is a different one, comparing without case.
        /// </summary>
        private void SwitchViewIfNeeded(string lastViewThatHasFocus, bool isValid)
        {
            _mainFormDm.CloseStartupTabWindowBasedDescription();
            if (string.Compare(lastViewThatHasFocus, _defaultViewToBeSelected, StringComparison.OrdinalIgnoreCase) != 0)
            {
                _mainFormDm.SelectTabView(_defaultViewToBeSelected);
            }
        }

        /// <summary>
        /// Asks before removing an unresolvable path from the saved defaults; a Yes removes it and
        /// saves the model at once. It then calls SwitchViewIfNeeded with an empty path, which
        /// differs from any non-empty selection, so the chosen default view is reselected.
        /// </summary>
        private void EnsurePathIsRemovedFromDefaultViews(string path)
        {
            if (_modelDefaultViews != null && _modelDefaultViews.IsADefaultPath(path))
            {
                ModuleDefaultViewItem currentItem = null;

                foreach (var item in _modelDefaultViews.ItemList)
                {
                    if (string.Compare(item.ViewFullPath, path, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        currentItem = item;
                        break;
                    }
                }
                if (currentItem != null)
                {
                    string resultMessage = string.Format(Daltemex.DataManager.Properties.Resources.RemovePathFromDefaultListConfirmation, currentItem.ViewName, currentItem.ViewPath, Environment.NewLine);
                    MessageBoxResult result = MessageBox.Show(Application.Current.MainWindow, resultMessage, Daltemex.DataManager.Properties.Resources.RemovePathFromDefaultListConfirmationTitle, MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        _modelDefaultViews.RemoveItem(path);
                        _modelDefaultViews.Save();
                    }
                }
            }
            SwitchViewIfNeeded(string.Empty, false);
        }

        /// <summary>
        /// Requires an existing file whose extension equals the view extension with an exact,
        /// case-sensitive match. For example, "a.DataManagerView" trims to "DataManagerView" and is
        /// rejected. Read failures of type IOException show a message and return false. A startup
        /// load clears StartupItemPath and closes the placeholder tab.
        /// </summary>
        private bool LoadViewFromFileSystem(string path)
        {
            if (File.Exists(path))
            {
                if (Path.GetExtension(path).TrimStart(new char[] { '.' }) == DataManagerViewExtension)
                {
                    string name = Path.GetFileNameWithoutExtension(path);
                    string contents = string.Empty;
                    try
                    {
                        contents = File.ReadAllText(path);
                    }
                    catch (IOException)
                    {
                        System.Windows.Forms.MessageBox.Show(string.Format(Daltemex.DataManager.Properties.Resources.CouldNotOpenTheDataManagerViewFile0, path),
                                        Daltemex.DataManager.Properties.Resources.FileLoadError,
                                        System.Windows.Forms.MessageBoxButtons.OK,
                                        System.Windows.Forms.MessageBoxIcon.Hand);
                        return false;
                    }

                    // As in LoadViewFromItem, an already open tab is only selected, and a new one
                    // is created only when none matches the path.
                    if (_mainFormDm.SelectTabView(path) ||
                        _mainFormDm.LoadAView(name, path, contents))
                    {
                        if (Startup ||
                           (!string.IsNullOrEmpty(StartupItemPath) && string.Compare(path, StartupItemPath, true) == 0))
                        {
                            this.StartupItemPath = string.Empty;
                            _mainFormDm.CloseStartupTabWindow(path.Contains(DataManagerViewExtension));
                        }

                        RecentItems.Add(name, path);

                        return true;
                    }
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(string.Format("{0} [{1}] {2}", Daltemex.DataManager.Properties.Resources.YourSelection, path, Daltemex.DataManager.Properties.Resources.DoesNotContainValidDataManagerViewInformation),
                                    Daltemex.DataManager.Properties.Resources.InvalidDataManagerView,
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Hand);
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(string.Format(Daltemex.DataManager.Properties.Resources.CouldNotLocateTheDataManagerViewFile0, path),
                                Daltemex.DataManager.Properties.Resources.FileLocationError,
                                System.Windows.Forms.MessageBoxButtons.OK,
                                System.Windows.Forms.MessageBoxIcon.Hand);
            }
            return false;
        }

        /// <summary>
        /// Resolves the draft locator of the first selected data item. It is enabled only when that
        /// pointer is valid and the draft item would pass SelectedItemCanBeOpened.
        /// </summary>
        private void OnCanExecuteOpenDraft(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            if (IsCurrentServerExplorerValid() == false)
            {
                return;
            }

            if (_mainFormDm.CurrentServerExplorer.SelectedItems.Count > 0)
            {
                BackboneDataItem item = _mainFormDm.CurrentServerExplorer.SelectedItems[0] as BackboneDataItem;
                if (item != null)
                {
                    string draftLocator = _mainFormDm.Connection.GetDraftLocator(item.Pointer.FullPath);
                    BackboneDataPointer pointer = _mainFormDm.Connection.ResolvePointer(draftLocator);

                    if (pointer.IsValid)
                    {
                        item = _mainFormDm.Connection[pointer] as BackboneDataItem;
                        e.CanExecute = SelectedItemCanBeOpened(item);
                    }
                }
            }
        }

        /// <summary>
        /// Always enabled, since DoSaveView falls back to the Save As dialog whenever the view has
        /// no usable name.
        /// </summary>
        private void OnCanExecuteSave(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Same as the draft check, but for the release locator of the first selected item.
        /// </summary>
        private void OnCanExecuteOpenRelease(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            if (IsCurrentServerExplorerValid() == false)
            {
                return;
            }

            if (_mainFormDm.CurrentServerExplorer.SelectedItems.Count > 0)
            {
                BackboneDataItem item = _mainFormDm.CurrentServerExplorer.SelectedItems[0] as BackboneDataItem;
                if (item != null)
                {
                    string releaseLocator = _mainFormDm.Connection.GetReleaseLocator(item.Pointer.FullPath);
                    BackboneDataPointer pointer = _mainFormDm.Connection.ResolvePointer(releaseLocator);

                    if (pointer.IsValid)
                    {
                        item = _mainFormDm.Connection[pointer] as BackboneDataItem;
                        e.CanExecute = SelectedItemCanBeOpened(item);
                    }
                }
            }
        }

        /// <summary>
        /// Preview needs exactly one selected data item that either has media metadata (a
        /// "BitDepth", "VideoLength" or "FrameRate" key) or is a layout or playlist.
        /// </summary>
        private void OnCanExecutePreview(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsCurrentServerExplorerValid() == false)
            {
                e.CanExecute = false;
                return;
            }

            if (_mainFormDm.CurrentServerExplorer.SelectedItems.Count == 1 &&
               _mainFormDm.CurrentServerExplorer.SelectedItems[0] is BackboneDataItem)
            {
                BackboneDataItem bbd = _mainFormDm.CurrentServerExplorer.SelectedItems[0] as BackboneDataItem;
                if (bbd.SystemMetadata.ContainsKey("BitDepth") ||
                    bbd.SystemMetadata.ContainsKey("VideoLength") ||
                    bbd.SystemMetadata.ContainsKey("FrameRate"))
                {
                    e.CanExecute = true;
                    return;
                }
                else if (bbd.DataType == BackboneDataType.LayoutDataType ||
                        bbd.DataType == BackboneDataType.PlaylistDataType)
                {
                    e.CanExecute = true;
                    return;
                }
            }
            e.CanExecute = false;
        }

        /// <summary>
        /// The clipboard is read before any other check, and it must hold the data-item clipboard
        /// format. The target folder is a folder passed as the parameter, or the tree folder
        /// otherwise. The workspaces folder is refused. If the outer catch fires, CanExecute keeps
        /// its default of false.
        /// </summary>
        private void OnCanExecutePaste(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                IDataObject clipData = null;
                BackboneDataClipboardFormat format = null;

                try
                {
                    clipData = Clipboard.GetDataObject();
                    format = (BackboneDataClipboardFormat)clipData.GetData(typeof(BackboneDataClipboardFormat));
                }
                catch (Exception) // Trapping COM generated errors (RPC Not available)
                {
                    e.CanExecute = false;
                    return;
                }

                if (format == null)
                {
                    e.CanExecute = false;
                    return;
                }

                if (IsCurrentServerExplorerValid() == false)
                {
                    e.CanExecute = false;
                    return;
                }

                var targetFolder = _mainFormDm.CurrentServerExplorer.TreeSelectedFolder;
                if (e.Parameter is BackboneDataFolder)
                {
                    targetFolder = e.Parameter as BackboneDataFolder;
                }

                if (DataUtil.IsWorkspacesSelected(targetFolder))
                {
                    e.CanExecute = false;
                    return;
                }

                e.CanExecute = BackboneDataPermissions.IsNewItemPermitted(targetFolder) && _mainFormDm.CurrentServerExplorer.Connection.CanAppendPublish(targetFolder);

            }
            catch (Exception)
            {
                //It can happen with performance large amounts of clipboard an not enough memory to operate.
            }
        }

        /// <summary>
        /// The server explorer decides whether the current selection can be promoted.
        /// </summary>
        private void OnCanExecutePromote(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsCurrentServerExplorerValid())
            {
                e.CanExecute = _mainFormDm.CurrentServerExplorer.IsCurentSelectionValidForPromotion();
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// PromoteTo is always disabled, and its Execute handler is empty.
        /// </summary>
        private void OnCanExecutePromoteTo(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
        }

        /// <summary>
        /// Needs a non-empty selection in the data manager panel and metadata-change permission. A
        /// single selection under "||Network" is refused, but selections of several items skip that
        /// path test.
        /// </summary>
        private void OnCanExecuteProprieties(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsCurrentServerExplorerValid() == false)
            {
                e.CanExecute = false;
                return;
            }

            if (_mainFormDm.CurrentServerExplorer.DataManagerPanel.CurentSelectionList.Count == 0)
            {
                e.CanExecute = false;
                return;
            }

            if (BackboneDataPermissions.IsChangeMetadataPermitted(_mainFormDm.CurrentServerExplorer.SelectedItems) == false)
            {
                e.CanExecute = false;
                return;
            }

            bool canExecute = true;

            if (_mainFormDm.CurrentServerExplorer.SelectedItems.Count == 1)
            {
                ISupportsMetadata item = _mainFormDm.CurrentServerExplorer.SelectedItems[0];
                if (item is BackboneDataItem)
                {
                    canExecute = !((item as BackboneDataItem).Pointer.FullPath.StartsWith("||Network"));
                }

                if (item is BackboneDataFolder)
                {
                    canExecute = !(item as BackboneDataFolder).Pointer.FullPath.StartsWith("||Network");
                }
            }

            e.CanExecute = canExecute;
        }

        /// <summary>
        /// Checks each selected item in order. A folder needs delete rights on itself and its
        /// direct children. A non-deletable item, a data sheet or a schedule-named item refuses the
        /// command. An unknown file with a usable extension, or a playlist, bitmap, converter,
        /// layout or map, returns true at once and decides for the whole selection, so later items
        /// are not examined.
        /// </summary>
        private void OnCanExecuteFileCleanup(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsCurrentServerExplorerValid() == false)
            {
                e.CanExecute = false;
                return;
            }

            foreach (var item in _mainFormDm.CurrentServerExplorer.SelectedItems)
            {
                if (item is BackboneDataFolder)
                {
                    var folder = item as BackboneDataFolder;
                    if (!BackboneDataPermissions.IsDeletePermitted(folder))
                    {
                        e.CanExecute = false;
                        return;
                    }

                    foreach (var child in folder.Items)
                    {
                        if (!BackboneDataPermissions.IsDeletePermitted(child))
                        {
                            e.CanExecute = false;
                            return;
                        }
                    }

                    continue;
                }
                else if (item is BackboneDataItem && _mainFormDm.CurrentServerExplorer.Connection.CanDelete((item as BackboneDataItem).Pointer) == false)
                {
                    e.CanExecute = false;
                    return;
                }
                else if (item is BackboneDataSheet)
                {
                    e.CanExecute = false; //We need to fix this when we switch over to SQL
                    return;
                }
                else if (item is BackboneDataItem)
                {
                    var infrastructureItem = item as BackboneDataItem;

                    // A single item name is singled out here and excluded from cleanup.
                    if (infrastructureItem.Name.Equals("daltemex.png"))
                    {
                        e.CanExecute = false;
                        return;
                    }
                    else if (infrastructureItem.DataType == BackboneDataType.UnknownFileDataType)
                    {
                        if (infrastructureItem.SystemMetadata.ContainsKey(Daltemex.DataManager.Properties.Resources.Extension) &&
                           infrastructureItem.SystemMetadata.TryGetValue(Daltemex.DataManager.Properties.Resources.Extension, out MetaDataField exMetaData))
                        {
                            var extention = exMetaData.Value as string;
                            // An unknown file is refused when its extension is missing, an
                            // installer or archive type, or the image format named here paired
                            // with the base name tested.
                            if (string.IsNullOrEmpty(extention) ||
                               string.Compare(extention, Daltemex.DataManager.Properties.Resources.MSI, StringComparison.OrdinalIgnoreCase) == 0 ||
                               string.Compare(extention, Daltemex.DataManager.Properties.Resources.ZIP, StringComparison.OrdinalIgnoreCase) == 0 ||
                               (string.Compare(extention, "PNG", StringComparison.OrdinalIgnoreCase) == 0 && infrastructureItem.Name.Equals("daltemex")))
                            {
                                e.CanExecute = false;
                                return;
                            }
                        }
                        e.CanExecute = true;
                        return;
                    }
                    else if (infrastructureItem.DataType == BackboneDataType.DataSheetDataType) //We need to fix this when we switch over to SQL
                    {
                        e.CanExecute = false;
                        return;
                    }
                    else if (infrastructureItem.DataType == BackboneDataType.PlaylistDataType ||
                              infrastructureItem.DataType == BackboneDataType.BitmapImageDataType ||
                              infrastructureItem.DataType == BackboneDataType.DataConverterDataType ||
                              infrastructureItem.DataType == BackboneDataType.LayoutDataType ||
                              infrastructureItem.DataType == BackboneDataType.MapDataType)
                    {
                        e.CanExecute = true;
                        return;
                    }
                    else if (infrastructureItem.Name.StartsWith(Daltemex.DataManager.Properties.Resources.Schedule))
                    {
                        e.CanExecute = false;
                        return;
                    }
                }

                if (!BackboneDataPermissions.IsDeletePermitted(item))
                {
                    e.CanExecute = false;
                    return;
                }
            }

            // Reached only when no item ended the check early. The selection must be non-empty and
            // pass the bulk delete permission.
            if (_mainFormDm.CurrentServerExplorer.SelectedItems.Count == 0 || BackboneDataPermissions.IsDeletePermitted(_mainFormDm.CurrentServerExplorer.SelectedItems) == false)
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// Needs exactly one selected data item. It must be an unknown file with an extension other
        /// than "msi" or "zip", a playlist whose text starts with the root element tested here, or
        /// one of the listed data types. Folders never qualify.
        /// </summary>
        private void OnCanExecuteRelationships(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            if (IsCurrentServerExplorerValid() == false)
            {
                return;
            }

            if (_mainFormDm.CurrentServerExplorer.SelectedItems.Count == 1)
            {
                ISupportsMetadata item = _mainFormDm.CurrentServerExplorer.SelectedItems[0];
                if (item is BackboneDataFolder)
                {
                    return;
                }
                if (item is BackboneDataItem)
                {
                    BackboneDataItem dataItem = item as BackboneDataItem;
                    if (dataItem.DataType == BackboneDataType.UnknownFileDataType)
                    {
                        if (dataItem.SystemMetadata.ContainsKey("Extension") && dataItem.SystemMetadata.TryGetValue("Extension", out MetaDataField exMetaData))
                        {
                            var extention = exMetaData.Value as string;
                            if (!string.IsNullOrEmpty(extention) && string.Compare(extention, "msi", StringComparison.OrdinalIgnoreCase) != 0 && string.Compare(extention, "zip", StringComparison.OrdinalIgnoreCase) != 0)
                            {
                                e.CanExecute = true;
                                return;
                            }
                        }
                    }
                    else if (dataItem.DataType == BackboneDataType.PlaylistDataType)
                    {
                        var extention = dataItem.Value as string;
                        if (!string.IsNullOrEmpty(extention) && extention.StartsWith("<MoxiePlaylist"))
                        {
                            e.CanExecute = true;
                            return;
                        }
                    }
                    else if (dataItem.DataType == BackboneDataType.BitmapImageDataType || dataItem.DataType == BackboneDataType.DataConverterDataType
                     || dataItem.DataType == BackboneDataType.DataSheetDataType || dataItem.DataType == BackboneDataType.LayoutDataType
                     || dataItem.DataType == BackboneDataType.MapDataType || dataItem.DataType == BackboneDataType.ScheduleDataType
                     || dataItem.DataType == BackboneDataType.ScriptTaskDataType || dataItem.DataType == BackboneDataType.ScriptDataType)
                    {
                        e.CanExecute = true;
                        return;
                    }
                }
            }
            e.CanExecute = false;
        }

        /// <summary>
        /// Needs exactly one selected data sheet, and its grid must have at least one selected
        /// range or a non-blank selection string. Any other single item type falls through to
        /// disabled.
        /// </summary>
        private void OnCanExecuteCellRelationships(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            if (IsCurrentServerExplorerValid() == false)
            {
                return;
            }

            if (_mainFormDm.CurrentServerExplorer.SelectedItems.Count == 1)
            {
                ISupportsMetadata item = _mainFormDm.CurrentServerExplorer.SelectedItems[0];
                if (item is BackboneDataFolder)
                {
                    return;
                }
                if (item is BackboneDataItem)
                {
                    BackboneDataItem dataItem = item as BackboneDataItem;
                    if (dataItem.DataType == BackboneDataType.DataSheetDataType)
                    {
                        if (_mainFormDm.CurrentServerExplorer.DataManagerPanel.DataSheetGrid != null)
                        {
                            if (_mainFormDm.CurrentServerExplorer.DataManagerPanel.DataSheetGrid.Model.Selections.Ranges.Count > 0 ||
                               !string.IsNullOrWhiteSpace(_mainFormDm.CurrentServerExplorer.DataManagerPanel.DataSheetGrid.CurrentSelectionString))
                            {
                                e.CanExecute = true;
                            }
                        }
                        return;
                    }
                }
            }
            e.CanExecute = false;
        }

        /// <summary>
        /// Only server views, whose Description starts with "||", can become defaults, so disk
        /// views leave the command disabled. When a button parameter is passed, its IsChecked shows
        /// whether the active view is already a default, and ValueChanged tells it to refresh. For
        /// example, an active "||Data|Views|Sales" already in the list shows as checked.
        /// </summary>
        private void OnCanMakeCurrentViewDefault(object sender, CanExecuteRoutedEventArgs e)
        {
            IButtonCommandParameter bcp = e.Parameter as IButtonCommandParameter;
            DockWindow currentView = _mainFormDm.ActiveDockWindow;
            if (currentView != null && currentView.Description != null) // can current view be make default
            {
                string viewName = currentView.Description;
                if (string.IsNullOrEmpty(viewName))
                {
                    e.CanExecute = false;
                    return;
                }
                if (!viewName.StartsWith("||"))
                {
                    e.CanExecute = false;
                    return;
                }
                if (_modelDefaultViews.IsADefaultPath(viewName))
                {
                    if (bcp != null)
                    {
                        bcp.IsChecked = true;
                    }
                }
                else if (bcp != null)
                {
                    bcp.IsChecked = false;
                }
            }
            else
            {
                if (bcp != null)
                {
                    bcp.ValueChanged = true;
                }
                e.CanExecute = false;
                return;
            }
            if (bcp != null)
            {
                bcp.ValueChanged = true;
            }
            e.CanExecute = true;
        }

        /// <summary>
        /// Renaming must be allowed in options as well as passing the full gate. Folders need
        /// rename permission and read-write access and must not be deployment folders. Data items
        /// must not be data sheets or data-pipe sheets. Any other tree selection is refused.
        /// </summary>
        private void OnCanExecuteRename(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsCurrentServerExplorerValid() == false || !_allowRenames)
            {
                e.CanExecute = false;
                return;
            }

            if (_mainFormDm.CurrentServerExplorer.TreeSelectedItem is BackboneDataFolder)
            {
                var folder = _mainFormDm.CurrentServerExplorer.TreeSelectedFolder;
                e.CanExecute = BackboneDataPermissions.IsRenamePermitted(folder) &&
                               _mainFormDm.CurrentServerExplorer.Connection.HasAccess(folder.Pointer, AccessAttributes.Read | AccessAttributes.Write) &&
                               !_mainFormDm.CurrentServerExplorer.IsDeploymentFolder(_mainFormDm.CurrentServerExplorer.TreeSelectedItem as BackboneDataFolder);
            }
            else if (_mainFormDm.CurrentServerExplorer.TreeSelectedItem is BackboneDataItem)
            {
                var item = _mainFormDm.CurrentServerExplorer.TreeSelectedDataItem;
                var isSheet = DataUtil.IsGlobalOrLocalDataPipeSheet(item.Pointer);
                if (isSheet || item.DataType == BackboneDataType.DataSheetDataType)
                {
                    e.CanExecute = false;
                    return;
                }

                e.CanExecute = BackboneDataPermissions.IsRenamePermitted(item) &&
                               _mainFormDm.CurrentServerExplorer.Connection.HasAccess(item.Pointer, AccessAttributes.Read | AccessAttributes.Write);
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Column selection applies only while the standard contents grid is the current detail
        /// view.
        /// </summary>
        private void OnCanExecuteSelectColumns(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsCurrentServerExplorerValid() == false)
            {
                e.CanExecute = false;
                return;
            }

            if (_mainFormDm.CurrentServerExplorer.IsViewCurrent(DetailPanelView.ContentsViewStandardGrid))
            {
                e.CanExecute = true;
                return;
            }
            e.CanExecute = false;
        }

        private void OnCanExecuteShowCellSelectionMenu(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// When the caller passes a button parameter, it is checked whenever the metadata view is
        /// not current. That makes this button the opposite of the ViewMetadata button.
        /// </summary>
        private void OnCanExecuteViewContent(object sender, CanExecuteRoutedEventArgs e)
        {
            var requestor = e.Parameter as IButtonCommandParameter;
            bool valid = IsCurrentServerExplorerValid();

            if (requestor != null)
            {
                if (valid)
                {
                    requestor.IsChecked = !_mainFormDm.CurrentServerExplorer.IsViewCurrent(DetailPanelView.MetadataView);
                    requestor.ValueChanged = true;
                }
            }

            if (valid)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Mirrors OnCanExecuteViewContent: the button is checked exactly when the metadata view is
        /// current.
        /// </summary>
        private void OnCanExecuteViewMetadata(object sender, CanExecuteRoutedEventArgs e)
        {
            var requestor = e.Parameter as IButtonCommandParameter;
            bool valid = IsCurrentServerExplorerValid();

            if (requestor != null)
            {
                if (valid)
                {
                    requestor.IsChecked = _mainFormDm.CurrentServerExplorer.IsViewCurrent(DetailPanelView.MetadataView);
                    requestor.ValueChanged = true;
                }
            }

            if (valid)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// The explorer decides whether the current item can be shown in the XML viewer.
        /// </summary>
        private void OnCanExecuteViewXMLContent(object sender, CanExecuteRoutedEventArgs e)
        {
            var requestor = e.Parameter as IButtonCommandParameter;
            bool valid = IsCurrentServerExplorerValid();

            if (valid == false)
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = _mainFormDm.CurrentServerExplorer.IsCurentItemXMLViewable();
        }

        private void OnCanExecuteZoom(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
        }

        /// <summary>
        /// Needs import rights on the connection, and the first selected item must be a workspace
        /// folder under the user's folder. A non-folder first item reaches DataUtil.IsWorkspace as
        /// null.
        /// </summary>
        private void OnCanExportWorkspace(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsCurrentServerExplorerValid() == false)
            {
                e.CanExecute = false;
                return;
            }

            if (_mainFormDm.CurrentServerExplorer.SelectedItems.Count > 0)
            {
                e.CanExecute = _mainFormDm.CurrentServerExplorer.Connection.CanImport()
                    && DataUtil.IsWorkspace(_mainFormDm.CurrentServerExplorer.SelectedItems[0] as BackboneDataFolder, _mainFormDm.CurrentServerExplorer.Connection.UserFolder);
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void OnExecuteBrowseToSelectDefaultViews(object sender, ExecutedRoutedEventArgs e)
        {
            AddNewDefaultViews();
        }

        private void OnExecuteCellMenu(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void OnExecuteClearCompleteFileTransferItems(object sender, ExecutedRoutedEventArgs e)
        {
            _mainFormDm.CurrentServerExplorer.DoClearCompletedItems();
        }

        private void OnExecuteClose(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// A "*" in the tab header marks unsaved changes. The module is given focus before the
        /// prompt so the user sees which tab is meant. Cancel blocks closing, Yes closes only if
        /// the save succeeds, and No closes without saving.
        /// </summary>
        private bool CanCloseTab(DockWindow dw)
        {
            string checkSaveTitle = dw.Header.ToString();
            // If this is a new view and altered
            if (checkSaveTitle.Contains("*"))
            {
                HostExtras.Select(DataManager, string.Empty); // Restore the focus on this module

                // Alert the user that it is unsaved
                var result = MoxieTabControl.SaveTabPrompt(checkSaveTitle);
                if (result == System.Windows.Forms.DialogResult.Cancel)
                {
                    return false;
                }
                if (result == System.Windows.Forms.DialogResult.Yes)
                {
                    return DoSaveView(dw);
                }
            }
            else
            {
                return true;
            }
            return true;
        }

        private void OnExecuteCollapseTree(object sender, ExecutedRoutedEventArgs e)
        {
            _mainFormDm.CurrentServerExplorer.DoCollapseFolder();
        }

        /// <summary>
        /// Puts the selection on the clipboard in Copy mode. Passing false to SetDataObject means
        /// the data is not kept on the clipboard after the process exits. Clipboard errors are
        /// reported, and any other failure is dropped silently.
        /// </summary>
        private void OnExecuteCopy(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var format = new BackboneDataClipboardFormat(_mainFormDm.CurrentServerExplorer.SelectedItems);
                format.Mode = BackboneDataClipboardFormat.SelectionMode.Copy;

                DataObject clipData = new DataObject();
                clipData.SetData(format);

                try
                {
                    Clipboard.Clear();
                    Clipboard.SetDataObject(clipData, false);
                }
                catch (Exception ex) // Trapping COM generated errors (RPC Not available)
                {
                    MessageBox.Show(Daltemex.DataManager.Properties.Resources.AnErrorWasEncounteredWhileAccessingTheClipboardTheErrorWas + "\n" + ex.Message,
                        Daltemex.DataManager.Properties.Resources.ModuleName,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);

                    return;
                }
            }
            catch (Exception) // It can happen with performance large amounts of clipboard an not enough memory to operate.
            {
            }
        }

        /// <summary>
        /// Same as Copy, but the format carries Cut mode so DoPaste can tell the two apart.
        /// </summary>
        private void OnExecuteCut(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var format = new BackboneDataClipboardFormat(_mainFormDm.CurrentServerExplorer.SelectedItems);
                format.Mode = BackboneDataClipboardFormat.SelectionMode.Cut;

                DataObject clipData = new DataObject();
                clipData.SetData(format);

                try
                {
                    Clipboard.Clear();
                    Clipboard.SetDataObject(clipData, false);
                }
                catch (Exception ex) // Trapping COM generated errors (RPC Not available)
                {
                    MessageBox.Show(Daltemex.DataManager.Properties.Resources.AnErrorWasEncounteredWhileAccessingTheClipboardTheErrorWas + "\n" + ex.Message,
                    Daltemex.DataManager.Properties.Resources.ModuleName,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);

                    return;
                }
            }
            catch (Exception) // It can happen with performance large amounts of clipboard an not enough memory to operate.
            {
            }
        }

        private void OnExecuteDelete(object sender, ExecutedRoutedEventArgs e)
        {
            _mainFormDm.CurrentServerExplorer.DoDelete();
        }

        private void OnExecuteExpandTree(object sender, ExecutedRoutedEventArgs e)
        {
            _mainFormDm.CurrentServerExplorer.DoExpandFolder();
        }

        private void OnExecuteExportScripts(object sender, ExecutedRoutedEventArgs e)
        {
            _mainFormDm.CurrentServerExplorer.DoExportScripts();
        }

        /// <summary>
        /// Skipped while another import or export is running. Only the first selected item is
        /// exported.
        /// </summary>
        private void OnExecuteExportWorkspace(object sender, ExecutedRoutedEventArgs e)
        {
            if (_mainFormDm.CurrentServerExplorer.IsImportExportOperationInProgress(true) == false)
            {
                _mainFormDm.CurrentServerExplorer.DoExportWorkspace(_mainFormDm.CurrentServerExplorer.SelectedItems[0] as BackboneDataFolder);
            }
        }

        private void OnExecuteImportItems(object sender, ExecutedRoutedEventArgs e)
        {
            _mainFormDm.CurrentServerExplorer.DoImportItems(sender, e);
        }

        private void OnExecuteImportScripts(object sender, ExecutedRoutedEventArgs e)
        {
            _mainFormDm.CurrentServerExplorer.DoImportScripts();
        }

        /// <summary>
        /// Refused while an import or export operation is already in progress, as checked by the
        /// explorer.
        /// </summary>
        private void OnExecuteImportWorkspace(object sender, ExecutedRoutedEventArgs e)
        {
            if (_mainFormDm.CurrentServerExplorer.IsImportExportOperationInProgress(true) == false)
            {
                _mainFormDm.CurrentServerExplorer.DoImportWorkspace();
            }
        }

        private void OnExecuteLocate(object sender, ExecutedRoutedEventArgs e)
        {
            _mainFormDm.CurrentServerExplorer.DoLocate(e.Parameter as string);
        }

        /// <summary>
        /// Toggles the active server view in the default list: added if missing, removed if
        /// present. The model is saved right away, so the change does not wait for the options
        /// dialog's Apply.
        /// </summary>
        private void OnExecuteMakeCurrentViewDefault(object sender, ExecutedRoutedEventArgs e)
        {
            DockWindow currentView = _mainFormDm.ActiveDockWindow;
            if (currentView != null && currentView.Description != null)
            {
                string viewName = currentView.Description;
                if (string.IsNullOrEmpty(viewName))
                {
                    return;
                }

                if (!viewName.StartsWith("||"))
                {
                    return;
                }

                if (_modelDefaultViews != null)
                {
                    if (!_modelDefaultViews.IsADefaultPath(viewName))
                    {
                        _modelDefaultViews.AddNewItem(viewName);
                    }
                    else
                    {
                        _modelDefaultViews.RemoveItem(viewName);
                    }
                    _modelDefaultViews.Save();
                }
            }
        }

        private void OnExecuteNewDataItemFile(object sender, ExecutedRoutedEventArgs e)
        {
            _mainFormDm.CurrentServerExplorer.DoNewItem(this, e.Parameter as string);
        }

        private void OnExecuteNewDataLink(object sender, ExecutedRoutedEventArgs e)
        {
            _mainFormDm.CurrentServerExplorer.DoNewDataLink();
        }

        private void OnExecuteNewFolder(object sender, ExecutedRoutedEventArgs e)
        {
            _mainFormDm.CurrentServerExplorer.DoNewFolder();
        }

        private void OnExecuteNewMetadata(object sender, ExecutedRoutedEventArgs e)
        {
            _mainFormDm.CurrentServerExplorer.DoNewMetadata();
        }

        private void OnExecuteNewTab(object sender, ExecutedRoutedEventArgs e)
        {
            _mainFormDm.CreateNewMoxieTab();
        }

        private void OnExecuteNewWorkspace(object sender, ExecutedRoutedEventArgs e)
        {
            _mainFormDm.CurrentServerExplorer.DoNewWorkspace();
        }

        private void OnExecuteOpen(object sender, ExecutedRoutedEventArgs e)
        {
            _mainFormDm.CurrentServerExplorer.DoOpen(this);
        }

        private void OnExecuteOpenDraft(object sender, ExecutedRoutedEventArgs e)
        {
            _mainFormDm.CurrentServerExplorer.DoOpen(this, false);
        }

        private void OnExecuteOpenRelease(object sender, ExecutedRoutedEventArgs e)
        {
            _mainFormDm.CurrentServerExplorer.DoOpen(this, true);
        }

        private void OnExecutePreview(object sender, ExecutedRoutedEventArgs e)
        {
            _mainFormDm.CurrentServerExplorer.DoPreview(this);
        }

        /// <summary>
        /// Reads the clipboard format and then clears the clipboard, so each copy or cut can be
        /// pasted once. A non-folder parameter reaches DoPaste as null. If reading fails, nothing
        /// is pasted.
        /// </summary>
        private void OnExecutePaste(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                IDataObject clipData = null;
                BackboneDataClipboardFormat format = null;

                try
                {
                    clipData = Clipboard.GetDataObject();
                    format = (BackboneDataClipboardFormat)clipData.GetData(typeof(BackboneDataClipboardFormat));
                    Clipboard.Clear();
                }
                catch (Exception)// Trapping COM generated errors (RPC Not available)
                {
                    return;
                }

                if (format != null)
                {
                    _mainFormDm.CurrentServerExplorer.DoPaste(format, e.Parameter as BackboneDataFolder);
                }
            }
            catch (Exception)
            {
                //It can happen with performance large amounts of clipboard an not enough memory to operate.
            }
        }

        private void OnExecutePromote(object sender, ExecutedRoutedEventArgs e)
        {
            _mainFormDm.CurrentServerExplorer.DoPromote(this);
        }

        private void OnExecutePromoteTo(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Checks the panel selection again at run time, because the command can be invoked without
        /// a fresh CanExecute pass.
        /// </summary>
        private void OnExecuteProprieties(object sender, ExecutedRoutedEventArgs e)
        {
            if (_mainFormDm.CurrentServerExplorer.DataManagerPanel.CurentSelectionList.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show(Daltemex.DataManager.Properties.Resources.PleaseMakeASelection);
                return;
            }

            _mainFormDm.CurrentServerExplorer.DoPropertieShow();
        }

        private void OnExecuteRename(object sender, ExecutedRoutedEventArgs e)
        {
            _mainFormDm.CurrentServerExplorer.DoRename();
        }

        /// <summary>
        /// Saves the active tab through DoSaveView, which may still open the Save As dialog.
        /// </summary>
        private void OnExecuteSave(object sender, ExecutedRoutedEventArgs e)
        {
            DockWindow currentView = _mainFormDm.ActiveDockWindow;
            if (currentView != null)
            {
                DoSaveView(currentView);
            }
        }

        private void OnExecuteSaveAs(object sender, ExecutedRoutedEventArgs e)
        {
            DockWindow currentView = _mainFormDm.ActiveDockWindow;
            if (currentView != null)
            {
                DoSaveAsView(currentView);
            }
        }

        /// <summary>
        /// The new dialog is owned by the current top window and stays on the stack while it is
        /// open, so a dialog opened from inside it is owned by it in turn. The finally block pops
        /// it even when ShowDialog throws.
        /// </summary>
        private bool? WindowShowDialog(Window window)
        {
            window.Owner = _WindowStack.Peek();
            _WindowStack.Push(window);
            try
            {
                return window.ShowDialog();
            }
            finally
            {
                _WindowStack.Pop();
            }
        }

        /// <summary>
        /// A locator needs a connected server. An existing item is updated in place: its Extension
        /// metadata is set or added, and its type and value are replaced. For a new item, the token
        /// collection is resolved at its last index to a target folder, and the item, named by the
        /// last token, is appended and the folder published. Disk paths are written as text.
        /// Refusals and caught errors show a message and return false.
        /// </summary>
        private bool SaveDataManagerView(string filename, string data, string extension)
        {
            if (LocatorTokenizer.IsLocator(filename))
            {
                if (_mainFormDm.Connection != null && _mainFormDm.LocalServer.IsDataServerConnected)
                {
                    BackboneDataPointer pointer = _mainFormDm.Connection.ResolvePointer(filename);
                    if (pointer != null && pointer.IsValid)
                    {
                        BackboneDataItem item = _mainFormDm.Connection[pointer] as BackboneDataItem;
                        // Saving is refused for items without a parent, for items directly under
                        // the root, and for items whose folder fails CheckFolderAccess.
                        if (item == null || item.Parent == null || item.Parent == _mainFormDm.Connection.Root || !CheckFolderAccess(_mainFormDm.Connection, item.Parent))
                        {
                            ShowAccessDeniedMessage(Daltemex.DataManager.Properties.Resources.UnableToSaveFileChanges);
                        }
                        else
                        {
                            if (item.SystemMetadata.TryGetValue("Extension", out MetaDataField md))
                            {
                                md.Value = extension;
                            }
                            else
                            {
                                item.SystemMetadata.Add("Extension", new MetaDataField("Extension", extension));
                            }

                            item.DataType = BackboneDataType.DataManagerViewDataType;
                            item.Value = data;
                            return true;
                        }
                    }
                    else
                    {
                        LocatorTokenCollection tokens = LocatorTokenizer.Parse(filename);
                        int tokenIndex = tokens.Count - 1;
                        pointer = _mainFormDm.Connection.ResolveTokens(tokens, tokenIndex);
                        if (pointer != null && pointer.IsValid)
                        {
                            BackboneDataFolder targetFolder = _mainFormDm.Connection.GetFolder(pointer);
                            if (targetFolder == null || targetFolder == _mainFormDm.Connection.Root || !CheckFolderAccess(_mainFormDm.Connection, targetFolder))
                            {
                                ShowAccessDeniedMessage(Daltemex.DataManager.Properties.Resources.UnableToSaveFileChanges);
                            }
                            else
                            {
                                BackboneDataItem item = new BackboneDataItem(tokens[tokenIndex].Name, data, BackboneDataType.DataManagerViewDataType);
                                item.SystemMetadata.Add("Extension", new MetaDataField("Extension", extension));

                                _mainFormDm.Connection.AppendPublishItem(targetFolder, item);
                                _mainFormDm.Connection.PublishFolder(targetFolder);
                                return true;
                            }
                        }
                    }
                }
            }
            else
            {
                // Only access-denied and IO errors are caught here, and both show the same
                // message.
                try
                {
                    File.WriteAllText(filename, data);
                    return true;
                }
                catch (UnauthorizedAccessException)
                {
                    ShowAccessDeniedMessage(Daltemex.DataManager.Properties.Resources.UnableToSaveFileChanges);
                }
                catch (IOException)
                {
                    ShowAccessDeniedMessage(Daltemex.DataManager.Properties.Resources.UnableToSaveFileChanges);
                }
            }

            return false;
        }

        /// <summary>
        /// The folder must allow new items and append-publish. Its attribute bits come from typed
        /// "AccessAttributes" metadata. A folder without that metadata is treated as having
        /// AllPermissions and passes.
        /// </summary>
        private bool CheckFolderAccess(BackboneConnection backboneConnection, BackboneDataFolder selectedFolder)
        {
            if (BackboneDataPermissions.IsNewItemPermitted(selectedFolder) && backboneConnection.CanAppendPublish(selectedFolder))
            {
                AccessAttributes atrs;
                if (selectedFolder.SystemMetadata.TryGetValue("AccessAttributes", out MetaDataField md) && md.DataType == BackboneDataType.AccessAttributesDataType)
                {
                    atrs = (AccessAttributes)md.Value;
                }
                else
                {
                    atrs = AccessAttributes.AllPermissions;
                }
                // Every bit of WriteData (0x05) must be set in the folder's attributes. A folder
                // that has only some of those bits set is refused.
                return ((atrs & AccessAttributes.WriteData) == AccessAttributes.WriteData);
            }
            return false;
        }

        private void ShowAccessDeniedMessage(string text)
        {
            System.Windows.Forms.MessageBox.Show(text, Daltemex.DataManager.Properties.Resources.AccessDenied, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
        }

        private void OnExecuteSelectAll(object sender, ExecutedRoutedEventArgs e)
        {
            _mainFormDm.CurrentServerExplorer.DoSelectAll();
        }

        private void OnExecuteSelectColumns(object sender, ExecutedRoutedEventArgs e)
        {
            _mainFormDm.CurrentServerExplorer.DoSelectColumns();
        }

        private void OnExecuteShowCellSelectionMenu(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void OnExecuteFindItem(object sender, ExecutedRoutedEventArgs e)
        {
            _mainFormDm.CurrentServerExplorer.FindItem(this);
        }

        private void OnExecuteGenerateThumbnail(object sender, ExecutedRoutedEventArgs e)
        {
            _mainFormDm.CurrentServerExplorer.GenerateThumbnails(e.Parameter as string);
        }

        private void OnExecuteShowRelationships(object sender, ExecutedRoutedEventArgs e)
        {
            _mainFormDm.CurrentServerExplorer.DoShowRelationships(this);
        }

        private void OnExecuteShowCellRelationships(object sender, ExecutedRoutedEventArgs e)
        {
            _mainFormDm.CurrentServerExplorer.DoShowCellRelationships(this);
        }

        private void OnExecuteFileCleanup(object sender, ExecutedRoutedEventArgs e)
        {
            _mainFormDm.CurrentServerExplorer.DoFileCleanup(this);
        }

        private void OnExecuteViewContent(object sender, ExecutedRoutedEventArgs e)
        {
            _mainFormDm.CurrentServerExplorer.DoViewContent();
        }

        private void OnExecuteViewMetadata(object sender, ExecutedRoutedEventArgs e)
        {
            _mainFormDm.CurrentServerExplorer.DoViewMetadata();
        }

        private void OnExecuteViewXMLContent(object sender, ExecutedRoutedEventArgs e)
        {
            _mainFormDm.CurrentServerExplorer.DoShowXMLViewer();
        }

        /// <summary>
        /// The parameter is unboxed to double and scaled by 100 for the viewer, so 1.5 becomes 150.
        /// Any other parameter type throws at the cast.
        /// </summary>
        private void OnExecuteZoom(object sender, ExecutedRoutedEventArgs e)
        {
            if (_mainFormDm.CurrentServerExplorer == null)
            {
                return;
            }

            double zoomValue = (double)e.Parameter;
            _mainFormDm.CurrentServerExplorer.ZoomXMLViewer(zoomValue * 100.0);
        }

        private void OnPreviewCanExecuteCut(object sender, CanExecuteRoutedEventArgs e)
        {
            OnCanExecuteCut(sender, e);
        }

        private void OnPreviewExecutedCut(object sender, ExecutedRoutedEventArgs e)
        {
            OnExecuteCut(sender, e);
        }

        /// <summary>
        /// Commits the default-views model through its SaveCommand; it does nothing before the
        /// model exists.
        /// </summary>
        private void SaveDefaultViewsChanges()
        {
            if (_modelDefaultViews != null)
            {
                _modelDefaultViews.SaveCommand.Execute(null);
            }
        }

        /// <summary>
        /// Writes a boolean under the given name in the local server's private store. If the entry
        /// is missing, a new BooleanDataType item is added. Otherwise the existing item's type and
        /// value are overwritten. Without a main form or local server nothing is saved.
        /// </summary>
        private void SavePrivateValue(string name, bool value)
        {
            if (_mainFormDm != null && _mainFormDm.LocalServer != null)
            {
                var data = _mainFormDm.LocalServer.Private.FindItem(name);
                if (data == null)
                {
                    data = new BackboneDataItem(name, value, BackboneDataType.BooleanDataType);
                    _mainFormDm.LocalServer.AddItem(_mainFormDm.LocalServer.Private, data);
                }
                else
                {
                    data.DataType = BackboneDataType.BooleanDataType;
                    data.Value = value;
                }
            }
        }

        #endregion Event Handlers
    }

}
