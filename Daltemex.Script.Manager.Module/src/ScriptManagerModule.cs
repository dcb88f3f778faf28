/*
 * Runs a script-management add-in. It starts a local backbone server, connects to the first data
 * server that server lists, and keeps a PlayerFolder or MoxieFolderItem wrapper for each player
 * and script-engine folder in the application dynamic list. Init hooks the host's lifecycle
 * events, and Activate builds the main form, ribbon, status bar and routed-command bindings. The
 * CanExecute handlers gate each action on connectivity, the active view kind and the current
 * selection. Once the connection reports Initialized, the saved default player views are
 * batch-resolved and loaded, and a startup item can take over the selection. Player views are
 * loaded from and saved to disk files or data-server locators, while task assignment, removal,
 * deletion, runs, restarts and log purges go to players and engines through their configs or
 * direct calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DevComponents.WpfDock;
using DevComponents.WpfRibbon;
using Daltemex;
using Daltemex.Common;
using Daltemex.Configuration;
using Daltemex.Controls;
using Daltemex.Controls.Dialogs;
using Daltemex.Data;
using Daltemex.IdType.IdTypeConstants;
using Daltemex.Moxie.ImageResources;
using Daltemex.Module;
using Daltemex.PlayerView.Common;
using Daltemex.Presentation;
using Daltemex.Script;
using Daltemex.Script.Decorators;
using Daltemex.Script.Dialogs;
using Daltemex.Script.RunRequests;
using Daltemex.Tasks.Common;
using Infralution.Localization.Wpf;
using Daltemex.Script.Manager.Module.Properties;

namespace Daltemex.Script.Manager.Module
{
    /// <summary>
    /// The host drives this add-in through the Properties events hooked in Init. Activate builds
    /// the UI and starts the backbone, the focus events switch scripting-status requests, the
    /// options events save or revert the default-views model, and Unloading and Unloaded handle
    /// teardown. The routed-command handlers below read ModuleMainForm and the active view on every
    /// call instead of caching the selection. Their answers therefore follow the current view kind
    /// (players, script engines or tasks) and whatever is selected at that moment.
    /// </summary>
    public sealed class ScriptManagerModule : global::Daltemex.Module.AddInBase
    {
        /// <summary>
        /// Number of players handled per batch when restarting or purging many players. The first
        /// batch runs right away and each later batch runs on a 10 second timer tick. For example,
        /// 200 selected players are handled as indexes 0–74 at once, 75–149 after 10 s, and 150–199
        /// after 20 s.
        /// </summary>
        const int MultiplePlayerTaskItemCount = 75;

        /// <summary>
        /// Mode that MultiplePlayersTaskTimer_Tick reads to pick the batch routine for each tick.
        /// The tick handler has branches for Restart and Purge only. RestartSelectedPlayers sets
        /// Restart before it starts a job, and the mode stays as it is until another job sets it.
        /// </summary>
        private enum MultiplePlayerTask
        {
            Restart,
            Purge,
            RunTasks,
            PurgeScriptLogs
        }

        #region Data Members

        /// <summary>
        /// Name the host shows for this module. SetupDefaultViewsDataContext also uses it as the
        /// key for the default-view settings store, so changing it changes where those settings are
        /// read and written.
        /// </summary>
        public static readonly string           ApplicationName = "Script Manager";
        /// <summary>
        /// Application identity passed to LocalServer.StartServer together with ApplicationName and
        /// the version of the executing assembly.
        /// </summary>
        public static readonly Guid             ScriptModuleApplicationGuid = new Guid("{9DB097C3-61EA-4AB3-98AF-F1B0FC208AF3}");

        private BitmapImage                     _appImage;
        private BitmapImage                     _appSmallImage;
        /// <summary>
        /// Locators of the default views, plus a locator startup item, that are waiting for batch
        /// resolution. SetupDefaultViewsToBeLoaded fills it in reverse model order.
        /// UpdateResolvedList removes entries that fail to resolve and takes the replacement view
        /// to select from its front entry.
        /// </summary>
        private readonly List<string>           _defaultViewsWaitList = new List<string>();
        /// <summary>
        /// Default-view paths that no resolve callback has reported yet. UpdateResolvedList removes
        /// a path the first time it is reported, whether it resolved or not. A startup item is
        /// never added here.
        /// </summary>
        private readonly List<string>           _viewsNotResolvedList = new List<string>(); 
        /// <summary>
        /// Path that SwitchViewIfNeeded selects each time a default view resolves. It is the
        /// startup item when one is given, and otherwise the first default view in the model. It
        /// moves forward when that path fails to resolve.
        /// </summary>
        private string                          _defaultViewToBeSelected;
        /// <summary>
        /// Reentry guard shared by ExecuteEditTask and ExecuteProperties. While it is set, a second
        /// edit or properties request returns without opening another modal task window.
        /// </summary>
        private bool                            _dialogIsActive;
        /// <summary>
        /// Created in Activate with the host's main form. InitializeBackbone then gives it the
        /// local server and LocalServer_Initialized gives it the connection, so its dialogs see
        /// both only after those steps.
        /// </summary>
        private DialogManager                   _dialogs;
        /// <summary>
        /// Dynamic list of application folders taken from the data server in
        /// DataServer_Initialized. Its DataFolders collection drives the creation and removal of
        /// the player and engine wrappers.
        /// </summary>
        private BackboneDynamicList             _allApplications;
        /// <summary>
        /// Model behind the default-views list on the options page. It is null until
        /// SetupDefaultViewsDataContext runs after the local server initializes. Apply and cancel
        /// go through its save and cancel commands, while the ribbon toggle saves it directly.
        /// </summary>
        private ModuleDefaultViewsModel         _modelDefaultViews;
        private OptionsForm                     _moduleOptions;
        private ObservableCollection<PlayerFolder> _players;
        /// <summary>
        /// Snapshot of the players for a batched restart job, null between jobs.
        /// _multiplePlayersIndex is the next index to process, and _multiplePlayersTaskTimer exists
        /// only while batches are still pending.
        /// </summary>
        private List<PlayerFolder>              _multiplePlayers;
        private int                             _multiplePlayersIndex;
        private DispatcherTimer                 _multiplePlayersTaskTimer;
        private MultiplePlayerTask              _multiplePlayerTaskMode;
        /// <summary>
        /// Connection to the first data server, set in LocalServer_Initialized and exposed as
        /// DataServer. It stays null when the local server lists no data servers, and so do the
        /// status requests, resolves and saves that go through it.
        /// </summary>
        private BackboneConnection              _remoteConnection;
        private ObservableCollection<MoxieFolderItem> _scriptEngines;
        private PlayerStatusBarCtrl             _statusBarOut;

        #endregion

        #region Constructor, Init and Activate

        public static string Description
        {
            get {return Resources.ModuleDescription;}
        }

        public bool IsSqlConnected
        {
            // A null SQL state, such as before the first report, counts as not connected.
            get { return LocalServer.IsDataServerSqlConnected.HasValue && LocalServer.IsDataServerSqlConnected.Value; }
        }

        /// <summary>
        /// Loaded on first read and cached in _appImage. Init reads this property to fill the host
        /// properties, so the image is normally created there. SmallIcon follows the same pattern
        /// with its own field.
        /// </summary>
        public BitmapImage LargeIcon
        {
		    get 
            {
                if ( _appImage == null )
			        _appImage = ImageDpiHelper.GetImageResourse(@"Common/ModuleImages/ScriptManager_Large");

		        return _appImage;
            }
        }
        public MainForm ModuleMainForm { get; private set; }

        public static string Name
        {
            get { return Resources.ModuleName; }
        }
        /// <summary>
        /// Created on first read and reused afterwards. It captures whatever ModuleMainForm and
        /// LocalServer hold at that moment, and the options form keeps those values. Activate and
        /// SetupDefaultViewsDataContext both read this property, and whichever runs first creates
        /// the form.
        /// </summary>
        public FrameworkElement OptionsContent
        {
            get 
            {
                if ( _moduleOptions == null )
                {
                    _moduleOptions = new OptionsForm( ModuleMainForm, LocalServer );
                }
                return _moduleOptions;
            }
        }

        /// <summary>
        /// This and the two setters below are write-only pass-throughs to the three status texts of
        /// the single status-bar control. Each one creates the control first if it does not exist
        /// yet.
        /// </summary>
        public string PlayersStatus1
        {
            set {GetStatusControl().Status1Text = value;}
        }

        public string PlayersStatus2
        {
            set {GetStatusControl().Status2Text = value;}
        }

        public string PlayersStatus3
        {
            set {GetStatusControl().Status3Text = value;}
        }

        public ModuleRibbonLayout RibbonLayout { get; private set; }

        public BitmapImage SmallIcon
        {
		    get 
            {
                if ( _appSmallImage == null )
			        _appSmallImage = ImageDpiHelper.GetImageResourse(@"Common/ModuleImages/ScriptManager_Small");

		        return _appSmallImage;
            }
        }

        /// <summary>
        /// True from the start of Activate until a pool thread clears it about one second later.
        /// While it is set, any successful player-view load clears StartupItemPath, whichever view
        /// it was.
        /// </summary>
        public bool Startup { get; private set; }

        /// <summary>
        /// Path of an item to open at startup, set from outside. A locator joins the default-view
        /// batch resolve and a disk path is loaded at once. It is cleared when the matching view
        /// loads, and UpdateResolvedList may replace it when the view fails to resolve.
        /// </summary>
        public string StartupItemPath { get; set; }

        /// <summary>
        /// The getter always returns the lazily built status control. The setter does not store the
        /// value; it forwards it to the host properties, which is how Activate places the control
        /// in the host's status bar.
        /// </summary>
        public FrameworkElement StatusBarContent
        {
            get
            {
                return GetStatusControl();
            }
            set
            {
                Properties.StatusBarContent = value;           
            }
        }

        /// <summary>
        /// The order here matters. The dialog manager must exist before InitializeBackbone gives it
        /// the local server. The main form must exist before the command bindings are added to it
        /// and before OptionsContent first builds the options form from it.
        /// </summary>
        public void Activate(object sender, ModuleEventArgs e)
        {
            Startup = true;
            // setup dialog manager using the outer Modle object
            _dialogs = new DialogManager(Host.ApplicationMainForm, this);


            InitializeBackbone(); // connect to the backbone, set up servers

            RibbonLayout = new ModuleRibbonLayout();
            ModuleMainForm = new MainForm( this);
            ModuleMainForm.VerticalAlignment = VerticalAlignment.Stretch;
            ModuleMainForm.HorizontalAlignment = HorizontalAlignment.Stretch;
            ModuleMainForm.Focusable = true;

            e.Properties.MainContent = ModuleMainForm; // load the whole MainForm into the Layout Tab
            e.Properties.RibbonContent = RibbonLayout._Ribbon; // load the ribbon App2010Rib+ RibbonLayout's internal variable
            StatusBarContent = GetStatusControl();
            InitializeCommands(ModuleMainForm);
            // The shortcuts are attached to the shared command objects, so they apply wherever
            // those commands are bound: F4 for Properties, F5 for player preview, Escape for Stop
            // and Ctrl+C for Copy. Alt+Enter for Properties is added inside InitializeCommands.
            PlayerCommands.Properties.InputGestures.Add(new KeyGesture(Key.F4));
            PlayerCommands.PlayerPreview.InputGestures.Add(new KeyGesture(Key.F5));
            PlayerCommands.Stop.InputGestures.Add(new KeyGesture(Key.Escape));
            PlayerCommands.Copy.InputGestures.Add(new KeyGesture(Key.C, ModifierKeys.Control));
            e.Properties.OptionsContent = OptionsContent;
            // The browse command is bound on the options content instead of the main form, so only
            // elements inside the options page can invoke it. It runs AddNewDefaultViews, which
            // adds the chosen views to the model.
            OptionsContent.CommandBindings.Add(new CommandBinding(PlayerCommands.BrowseToSelectDefaultViews, OnExecuteBrowseToSelectDefaultViews));

            // Selects the form's active dock window as the selected document window, so a document
            // is current right after activation.
            if (ModuleMainForm != null && ModuleMainForm.ActiveDockWindow != null)
                ModuleMainForm.SetSelectedDocumentWindow(ModuleMainForm.ActiveDockWindow);

            // Hack to getbypast dockingwindow initialization issues.
            Task.Factory.StartNew(() =>
                                      {
                                          // For about one second after activation, Startup stays
                                          // true. Any view load in that window clears
                                          // StartupItemPath as though it were the startup item.
                                          // The delay runs on a pool thread and only writes the
                                          // flag.
                                          Thread.Sleep(1000);
                                          Startup = false;
                                      });
        }

        #endregion

        #region Methods

        /// <summary>
        /// Cancelling the options reverts unsaved edits to the default-views list by running the
        /// model's cancel command. ApplyOptions runs its save command instead.
        /// </summary>
        public void CancelOptions(object sender, ModuleEventArgs e)
        {
            RefreshDefaultViewsModel();
        }

        /// <summary>
        /// Unloading is never vetoed here. The only veto comes from Unloading, which asks the main
        /// form whether it can shut down.
        /// </summary>
        public bool CanUnload(bool forced)
        {
            return true;
        }

        /// <summary>
        /// The connection-change handler is removed before the local server shuts down, so players
        /// and engines are not notified about changes raised by the shutdown itself. Nothing
        /// happens when no local server was created.
        /// </summary>
        public void Deactivate(object sender, ModuleEventArgs e)
        {
            if ( LocalServer != null )
            {
                LocalServer.IsDataServerConnectedChanged -= _LocalServer_IsDataServerConnectedChanged;
                LocalServer.ShutdownServer();
            }
        }

        /// <summary>
        /// Example: for an assembly whose simple name is Foo and the file name "img.png", the
        /// relative URI is "/Foo;Component/img.png".
        /// </summary>
        public static BitmapImage GetImageFromLocalResource( string imageFileName)
        {
            // The first comma-separated field of the assembly's full name is its simple name,
            // which forms the pack-style resource path.
            string[] arrAssemblyInfo = Assembly.GetExecutingAssembly().FullName.Split(',');
            if ( arrAssemblyInfo.Length > 0 )
                return new BitmapImage(new Uri(String.Format("/{0};Component/{1}", arrAssemblyInfo[0], imageFileName), UriKind.Relative));
            return null;
        }

        /// <summary>
        /// Returns the assembly's simple name, which is the text before the first comma of its full
        /// name, by the same split as GetImageFromLocalResource.
        /// </summary>
        public static string GetModuleName()
        {
            string[] arrAssemblyInfo = Assembly.GetExecutingAssembly().FullName.Split(',');            
            return  arrAssemblyInfo[0];
        }

        /// <summary>
        /// When the module gains focus, every script engine re-announces its connection state and
        /// the connection's scripting-status requests are switched on through
        /// EnableScriptingStatusRequests(false). LostFocus calls the matching Disable method.
        /// Presentation previews are pointed at this module even when there is no connection yet.
        /// </summary>
        public void GotFocus(object sender, ModuleEventArgs e)
        {
            if ( _remoteConnection != null )
            {
                ResetAllPlayerConnectionStates();

                _remoteConnection.EnableScriptingStatusRequests( false);
            }

            // notify presentation of the module in use
            PreviewDialogManager.SetModule(this);
        }

        /// <summary>
        /// Returns early, without any subscription, when the base leaves Properties null. Otherwise
        /// it sets the identity the host shows, hooks every lifecycle event, the host sync timer
        /// and UI-culture changes, and applies the localized texts once.
        /// </summary>
        public override void Init()
        {
            base.Init();

            if ( Properties == null )
                return;

            Properties.SmallIcon = SmallIcon;
            Properties.LargeIcon = LargeIcon;
            Properties.Name = ApplicationName;

            Properties.Activated += Activate;
            Properties.Deactivated += Deactivate;
            Properties.GotFocus += GotFocus;
            Properties.LostFocus += LostFocus;
            Properties.ApplyOptions += ApplyOptions;
            Properties.CancelOptions += CancelOptions;
            Properties.Unloading += Unloading;
            Properties.Unloaded += Unloaded;
            // The host timer feeds SyncTimerEvent, which uses Properties.SyncCount to throttle
            // scripting-status refreshes. Unloaded removes this subscription again.
            Properties.Timer += SyncTimerEvent;
            // Subscribe to UI language changes
            CultureManager.UICultureChanged += CultureManager_UICultureChanged;
            DoLocalization();
        }

        /// <summary>
        /// Binds each routed command on the given element (the main form) to its Execute and
        /// CanExecute pair. Several commands share one handler, which then checks e.Command: Filter
        /// and EditFilter, ActivateTask and DeactivateTask, Enable and Disable. Commands not bound
        /// here stay disabled inside this element.
        /// </summary>
        public void InitializeCommands( UIElement element )
        {
            CommandBindingCollection cc = element.CommandBindings;

            cc.Add(new CommandBinding(PlayerCommands.AddRemoveColumns, ExecuteCommand, OnCanExecuteColumns));
            cc.Add(new CommandBinding(PlayerCommands.Filter, ExecutePlayerFilter, OnCanExecutePlayerFilter));
            cc.Add(new CommandBinding(PlayerCommands.EditFilter, ExecutePlayerFilter, OnCanExecutePlayerFilter));
            cc.Add(new CommandBinding(PlayerCommands.DeleteFilter, ExecuteDeletePlayerFilter , OnCanExecuteDeletePlayerFilter) );
            cc.Add(new CommandBinding(PlayerCommands.AddCurrentViewToDefaults, OnExecuteMakeCurrentViewDefault, OnCanMakeCurrentViewDefault));
            cc.Add(new CommandBinding(PlayerCommands.OpenInModule, ExecuteOpenInModule, OnCanExecuteOpenInModule));
            cc.Add(new CommandBinding(PlayerCommands.Properties, ExecuteProperties, OnCanExecuteProperties));
 
            // Alt+Enter becomes a second shortcut for Properties, next to the F4 that Activate
            // adds after this method returns.
            var gesture = new KeyGesture(Key.Return, ModifierKeys.Alt);
            PlayerCommands.Properties.InputGestures.Add(gesture);
            cc.Add(new CommandBinding(PlayerCommands.EditTask, ExecuteEditTask, OnCanExecuteEditTask));
            cc.Add(new CommandBinding(PlayerCommands.Copy, ExecuteCopy, OnCanExecuteCopy));
            cc.Add(new CommandBinding(PlayerCommands.CopyTasks, ExecuteTaskCopy, OnCanExecuteCopyTask));
            cc.Add(new CommandBinding(PlayerCommands.CopyPath, ExecuteCopyPath, OnCanExecuteCopyPath));
            // Find and Relationships reuse OnCanExecuteCopyPath as their gate. Both are enabled
            // exactly when copying a path would be, which in the engine and player views means Log
            // state with a log path selected.
            cc.Add(new CommandBinding(PlayerCommands.Find, ExecuteFind, OnCanExecuteCopyPath));
            cc.Add(new CommandBinding(PlayerCommands.Relationships, ExecuteRelationships, OnCanExecuteCopyPath));

            // RIBBON Commands
            // Document commands
            cc.Add( new CommandBinding( ApplicationCommands.New, OnExecuteNew, OnCanDoCommand));
            cc.Add( new CommandBinding( ApplicationCommands.Save, ExecuteSave, OnCanDoCommand));
            cc.Add( new CommandBinding( ApplicationCommands.SaveAs, ExecuteSaveAs, OnCanDoCommand));
            cc.Add( new CommandBinding( ApplicationCommands.Open, OnExecuteOpen, OnCanDoOpenCommand));

            // Application Commands
            cc.Add(new CommandBinding(PlayerCommands.ViewPlayerAssignedTasks, OnExecuteViewAssignedTasks, OnCanExecuteViewAssignedTasks));
            cc.Add(new CommandBinding(PlayerCommands.ViewScript, OnExecuteViewScript, OnCanExecuteViewScript));
            cc.Add(new CommandBinding(PlayerCommands.RunTaskOnce, OnExecuteRunScript, OnCanExecuteRunScript));
            cc.Add(new CommandBinding(PlayerCommands.AssignTasks, OnExecuteAssignTasks, OnCanExecutePlayerButton));
            cc.Add(new CommandBinding(PlayerCommands.ActivateTask, OnExecuteActivateDeactivateTask, OnCanExecuteOnActivateTasks));
            cc.Add(new CommandBinding(PlayerCommands.DeactivateTask, OnExecuteActivateDeactivateTask, OnCanExecuteOnDeactivateTasks));
            cc.Add(new CommandBinding(PlayerCommands.RemoveTask, OnExecuteRemoveTask, OnCanExecuteOnPlayerTasks));
            cc.Add(new CommandBinding(PlayerCommands.DeleteTask, OnExecuteDeleteTask, OnCanExecuteDeleteTasks));
            cc.Add(new CommandBinding(PlayerCommands.NewTask, OnExecuteNewTask, OnCanExecuteNewTask));
            cc.Add(new CommandBinding(PlayerCommands.OpenInModule, ExecuteOpenInModule, OnCanExecuteOpenInModule));

            // Script engine commands
            cc.Add(new CommandBinding(PlayerCommands.PurgeScriptLogs, ExecutePurgeScriptLogs, OnCanExecutePurge));
            cc.Add(new CommandBinding(PlayerCommands.DisplayScriptLog, OnExecuteDisplayScriptLog, OnCanExecuteDisplayScriptLog));
            // Enable and Disable share OnExecuteScriptEngineEnableDisable, which sets execution on
            // or off according to which command arrived. Each has its own CanExecute handler,
            // which also updates the toggle state of its button.
            cc.Add(new CommandBinding(PlayerCommands.Enable, OnExecuteScriptEngineEnableDisable, OnCanExecuteScriptEngineEnable));
            cc.Add(new CommandBinding(PlayerCommands.Disable, OnExecuteScriptEngineEnableDisable, OnCanExecuteScriptEngineDisable));
            cc.Add(new CommandBinding(PlayerCommands.Restart, OnExecuteRestartScriptEngine, OnCanExecuteRestartScriptEngine));
        }

        public void LostFocus(object sender, ModuleEventArgs e)
        {
            _remoteConnection?.DisableScriptingStatusRequests(false);
        }

        /// <summary>
        /// Asks for confirmation first. With one selected player the prompt names it, otherwise the
        /// wording is generic. The default button is Cancel, and any result other than Cancel goes
        /// ahead. The selection is then restarted in batches of MultiplePlayerTaskItemCount.
        /// </summary>
        public void RestartSelectedPlayers()
        {
            string caption;
            string prompt;
            if ( ModuleMainForm.SelectedPlayers.Count == 1 )
            {
                prompt = $"{PlayerViewResources.Warning}  {PlayerViewResources.RestartPlayer} [{ModuleMainForm.SelectedPlayers[0].Name}]?";
                caption = PlayerViewResources.RestartPlayerTitle;
            }
            else
            {
                caption = PlayerViewResources.RestartPlayers;
                prompt = $"{PlayerViewResources.Warning}  {PlayerViewResources.RestartTheSelectedPlayers}?";
            }

            var result = System.Windows.Forms.MessageBox.Show( prompt, caption,
                               System.Windows.Forms.MessageBoxButtons.OKCancel,
                               System.Windows.Forms.MessageBoxIcon.Exclamation,
                               System.Windows.Forms.MessageBoxDefaultButton.Button2);
            if ( result != System.Windows.Forms.DialogResult.Cancel)
            {
                // Reset before DoPlayerRestart reads it as the start of the first batch, so a new
                // job always begins at index 0.
                _multiplePlayersIndex = 0;
                // Takes a snapshot of the selection so that changing the selection while later
                // batches are pending does not change which players get restarted.
                _multiplePlayers = ModuleMainForm.SelectedPlayers.ToList();
                _multiplePlayerTaskMode = MultiplePlayerTask.Restart;
                // The first batch runs synchronously, before any timer exists. If the whole
                // selection fits in one batch (75 or fewer players), the job finishes here and no
                // timer is ever created.
                _multiplePlayersIndex = DoPlayerRestart();

                if ( _multiplePlayersIndex >= _multiplePlayers.Count)
                    MultiplePlayersTaskIsComplete();
                else
                    MultiplePlayersTaskSetupTimer();
            }
        }

        /// <summary>
        /// Final teardown after a successful unload. It stops the host sync-timer callbacks and
        /// releases the main form and the ribbon layout.
        /// </summary>
        public void Unloaded(object sender, ModuleEventArgs e)
        {
            Properties.Timer -= SyncTimerEvent;
            ModuleMainForm = null;
            RibbonLayout = null;
        }

        public void Unloading(object sender, ModuleEventArgs e)
        {
            if ( ModuleMainForm != null)
            {
                ModuleMainForm.ShutDownRequest = true;
                // A refusal from the main form cancels unloading. ShutDownRequest stays set, which
                // disables most commands.
                if (ModuleMainForm.RequestShutDown() == false)
			        e.Cancel = true;
            }
        }

        /// <summary>
        /// Opens the shared open/save dialog in tree-only, multi-select mode, starting in the data
        /// server's player-views folder and filtering on the player-view extension. It does nothing
        /// while there is no local server. The chosen paths are added to the model and saved only
        /// when the options are applied.
        /// </summary>
        void AddNewDefaultViews()
        {
            if ( LocalServer == null)
                return;
            var saveDialog = new FileOpenSaveDialog( "opensavePlayerScript",
                                          PlayerViewResources.SelectDefaultViewsDialogTitle,
                                          PlayerViewResources.SelectDefaultViewsDialogButtonLabel,
                                          false, true, LocalServer, FileOpenSaveDialog.FileViews.TreeOnly);

            saveDialog.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.PlayerViews);
            saveDialog.AllowMultiSelect = true;
            saveDialog.AddFileFilter(  PlayerViewResources.MoxiePlayerView + "|*.Playerview");
            saveDialog.AddFileFilter( PlayerViewResources.AllFiles + " (*.*)|*.*");
            saveDialog.ModuleReference = this;

            var result = saveDialog.ShowDialog();

            // Items are added when the user found an item, or when a confirmed dialog selected
            // data-server items. Every selected path is added, in selection order.
            if ( saveDialog.UserFoundItem || (result.HasValue && result.Value == true && saveDialog.SelectedIsFromBackbone) )
            {
                if ( saveDialog.SelectedItems.Count > 0 )
                {
                    foreach (string newPath in saveDialog.SelectedItems)
                    {
                        _modelDefaultViews.AddNewItem(newPath);
                    }
                }
            }
        }

        bool AllScriptEnginesUseExternalTasks(IList<MoxieFolderItem> engines)
        {
            if ( ModuleMainForm.IsPlayerView)
                return true;
            // Versions are compared as strings, not numbers. "7.10" and "7.2" both sort at or
            // after "7.03", while a null version sorts before it and fails the test. An empty
            // engine list passes, because All is true on an empty sequence. In the players view
            // the check is skipped entirely.
            return (null != engines && engines.All(s => string.Compare(s.Version, "7.03") >= 0));
        }

        /// <summary>
        /// Lenient connectivity check used by the purge, restart and run gates. The non-empty test
        /// reads the active view's own selection, and the All test reads the form's SelectedPlayers
        /// or SelectedScriptEngines collection. In the tasks view it returns false.
        /// </summary>
        private bool AllSelectedAreConnected()
        {
            if ( ModuleMainForm != null && ModuleMainForm.IsPlayerView )
            {
                // Here "connected" means anything other than "false", so null or unknown states
                // pass. AllSelectedConnected below is stricter and requires the text "true".
                return ModuleMainForm.ActivePlayerView.SelectedPlayers.Count > 0 && ModuleMainForm.SelectedPlayers.All(p => !(string.Compare(p.Connected, "false", StringComparison.OrdinalIgnoreCase) == 0));
            } 
            if ( ModuleMainForm != null && ModuleMainForm.IsScriptEngineView )
            {
                return ModuleMainForm.ActiveScriptEnginesView.SelectedScriptEngines.Count > 0 && ModuleMainForm.SelectedScriptEngines.All(p => !(string.Compare(p.Connected, "false", StringComparison.OrdinalIgnoreCase) == 0));
            } 
            return false;
        }
        

        private bool AllSelectedConnected()
        {
            if ( ModuleMainForm != null)
            {
                if ( ModuleMainForm.IsScriptEngineView )
                    return ModuleMainForm.IsScriptEngineView && ModuleMainForm.ActiveScriptEnginesView != null && ModuleMainForm.ActiveScriptEnginesView.SelectedScriptEngines.Count > 0 && ModuleMainForm.SelectedScriptEngines.All(p => string.Compare(p.Connected, "true", StringComparison.OrdinalIgnoreCase) == 0); 
                // Every selected item must report exactly "true" (ignoring case). An empty
                // selection always gives false.
                return ModuleMainForm.IsPlayerView && ModuleMainForm.ActivePlayerView != null && ModuleMainForm.ActivePlayerView.SelectedPlayers.Count > 0 && ModuleMainForm.SelectedPlayers.All(p => string.Compare(p.Connected, "true", StringComparison.OrdinalIgnoreCase) == 0);
            } 
            return false;
        }

        /// <summary>
        /// Applying the options saves the default-views model through its save command.
        /// CancelOptions reverts it instead.
        /// </summary>
        private void ApplyOptions( object sender, ModuleEventArgs e)
        {
            SaveDefaultViewsChanges();
        }

        /// <summary>
        /// Lets the user pick from every script task on the data server, then adds each picked task
        /// to the config of every selected player. A cancelled dialog leaves everything unchanged,
        /// and players without a config are skipped.
        /// </summary>
        void AssignPlayerTasks()
        {
            var view = ModuleMainForm.ActivePlayerView;

            var tasks = SelectScriptTasks( LocalServer);
            if (tasks != null)
            {
                foreach (var player in view.SelectedPlayers)
                {
                    bool updated = false;
                    if ( player.Config != null)
                    { 
                        foreach (ScriptTask task in tasks)
                        {
                            var t = task;
                            // Task paths are matched ignoring case, so a task that is already
                            // assigned is never added a second time. The player is signalled once,
                            // and only if at least one task was added.
                            if (!player.Config.Tasks.Any(s => string.Compare(s.Key, t.TaskPath, StringComparison.OrdinalIgnoreCase) == 0))
                            {
                                // AddOrModifyTask is called with false only for paths not yet
                                // present. A task that is already assigned keeps its existing
                                // entry unchanged.
                                player.Config.AddOrModifyTask(task.TaskPath, false);
                                updated = true;
                            }
                        }
                        if (updated)
                            player.SignalClientConfigWasModified();
                    }
                }
            }
        }

        /// <summary>
        /// Engine version of AssignPlayerTasks. It acts on the script-engines view selection with
        /// the same pick-then-add flow and the same duplicate rule.
        /// </summary>
        void AssignScriptEngineTasks()
        {
            var view = ModuleMainForm.ActiveScriptEnginesView;

            var tasks = SelectScriptTasks( LocalServer);
            if (tasks != null)
            {
                foreach (var engine in view.SelectedScriptEngines)
                {
                    bool updated = false;
                    if ( engine.Config != null)
                    {
                        foreach ( ScriptTask task in tasks)
                        {
                            var t = task;
                            // Same duplicate rule as for players: case-insensitive path match, and
                            // at most one modification signal per engine.
                            if (!engine.Config.Tasks.Any(s => string.Compare(s.Key, t.TaskPath, StringComparison.OrdinalIgnoreCase) == 0))
                            {
                                engine.Config.AddOrModifyTask(task.TaskPath, false);
                                updated = true;
                            }
                        }
                        if (updated)
                            engine.SignalClientConfigWasModified();
                    }
                }
            }
        }

        /// <summary>
        /// During shutdown CanExecute is left at its default of false. Otherwise it needs the data
        /// server, the players view and the lenient connectivity test.
        /// </summary>
        void CanExecuteRestart(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!ModuleMainForm.ShutDownRequest)
                e.CanExecute = DataServerIsConnected() && ( ModuleMainForm != null && ModuleMainForm.IsPlayerView && AllSelectedAreConnected());
        }

        /// <summary>
        /// Reapplies the localized module name and description whenever the UI language changes.
        /// </summary>
        void CultureManager_UICultureChanged(object sender, EventArgs e)
        {
            DoLocalization();
        }

        /// <summary>
        /// Used by many CanExecute gates as the basic test. It gives false while no local server
        /// exists, so those gates disable their commands before Activate has started the backbone.
        /// </summary>
        private bool DataServerIsConnected()
        {
            return (LocalServer != null && LocalServer.IsDataServerConnected);
        }

        /// <summary>
        /// Resolves every waiting default-view locator in one request and hooks
        /// DefaultView_PointerResolved on each pointer returned. The views then load one by one as
        /// their resolve callbacks arrive. Without a connection nothing is resolved and no default
        /// view loads.
        /// </summary>
        void DefaultViewsBatchResolve()
        {
            if ( _remoteConnection != null)
            {
                List<BackboneDataPointer> pointerList =_remoteConnection.ResolvePointersViaBatch(_defaultViewsWaitList, false);
                if (pointerList != null)
                {
                    foreach (var backboneDataPointer in pointerList)
                    {
                        if ( backboneDataPointer != null)
                        {
                                // Only pointers returned by the batch get a handler. Null entries
                                // are skipped and never load a view.
                                backboneDataPointer.PointerResolved += DefaultView_PointerResolved;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Completion step for one default view. The handler unhooks itself so each pointer loads
        /// at most once. It then loads the item, selects the intended default view and updates the
        /// tracking lists.
        /// </summary>
        void DefaultView_PointerResolved(object sender, PointerResolvedEventArgs e)
        {
            var pointer = sender as BackboneDataPointer;

            if (pointer != null)
            {
                pointer.PointerResolved -= DefaultView_PointerResolved;
                BackboneDataItem item = _remoteConnection[pointer] as BackboneDataItem;
                // Marks the next load as a default-view load, so that LoadPlayerViewFromItem
                // clears StartupItemPath and this flag again on success.
                ModuleMainForm.DefaultViewStartup = true;
                // LoadPlayerViewFromItem returns false for a null item, so a pointer that yields
                // no data item opens nothing here.
                LoadPlayerViewFromItem(item);

                // For an invalid pointer the order produces two selections. SwitchViewIfNeeded
                // runs first with the old target. UpdateResolvedList may then move the target to
                // the next waiting view, and EnsurePathIsRemovedFromDefaultViews ends with a
                // second SwitchViewIfNeeded that selects the new target.
                SwitchViewIfNeeded(pointer.FullPath, pointer.IsValid);

                UpdateResolvedList(pointer.FullPath, pointer.IsValid );

            }
            // A default view whose locator did not resolve is offered for removal from the saved
            // defaults. Only a Yes answer changes and saves the list.
            if ( pointer != null && !pointer.IsValid )
            {
                EnsurePathIsRemovedFromDefaultViews(pointer.FullPath);
            }
        }

        /// <summary>
        /// Asks with Yes and No, and only Yes deletes. The selected tasks are removed from the data
        /// server and then from every known player and engine.
        /// </summary>
        void DeleteSelectedTaskFromDataServerAndAllPlayers(List<ScriptTask> selectedTasks)
        {
            if (selectedTasks != null)
            {
                var caption = PlayerViewResources.DeleteTask;
                // Picks the singular or plural wording from the number of tasks selected.
                var numOfTasksString = (selectedTasks.Count == 1) ? Resources.DeleteTaskPreInfo : Resources.DeleteTasksPreInfo;
                // The format receives the singular or plural lead text, two line breaks and the
                // trailing text, so the warning and the follow-up line are separated by a blank
                // line.
                var prompt = string.Format(Resources.DeleteTaskFormat, numOfTasksString, Environment.NewLine, Environment.NewLine, Resources.DeleteTaskPostInfo);
                var result = System.Windows.Forms.MessageBox.Show(prompt, caption,
                                   System.Windows.Forms.MessageBoxButtons.YesNo,
                                   System.Windows.Forms.MessageBoxIcon.Question);
                if (result == System.Windows.Forms.DialogResult.Yes)
                    DeleteTaskFromDataServer(selectedTasks);
            }
        }

        void DeleteTaskFromDataServer(List<ScriptTask> tasks)
        {
            if (tasks != null)
            {
                foreach (var scriptTask in tasks)
                {
                    // Each task is deleted from the data server first, and only if its locator
                    // still resolves. The references are then removed from every known player and
                    // engine, not just the selected ones.
                    var pointer = DataServer.ResolvePointer(scriptTask.TaskPath);
                    if ( pointer.IsValid)
                        DataServer.Delete(pointer);
                }

                // The removal from players and engines runs for every task in the list, including
                // tasks whose data-server item no longer resolved and so was not deleted above.
                foreach( var player in Players)
                {
                    DeleteTasksFromPlayer(player, tasks);
                }
                foreach (var engine in ScriptEngines)
                {
                    DeleteTasksFromScriptEngine(engine, tasks);
                }
            }
        }

        /// <summary>
        /// Removes each listed task path found by the config's own key lookup. Matching here is not
        /// the case-insensitive search that AssignPlayerTasks uses. Returns at once for a null
        /// player, a null task list or an empty list, and players without a config are left alone.
        /// </summary>
        void DeleteTasksFromPlayer(PlayerFolder player, List<ScriptTask> tasks)
        {
            if (player == null || tasks == null || tasks.Count() < 1)
                return;

            var updated = false;
            foreach (var task in tasks)
            {
                if (player.Config != null)
                {
                    // Each player or engine is signalled at most once, after all of its matching
                    // tasks have been removed.
                    if (player.Config.Tasks.ContainsKey(task.TaskPath))
                    {
                        updated = true;
                        player.Config.RemoveTask(task.TaskPath);

                        // hack to get around the backbone ring.. does not notify backbone of change
                        // the client will raise a notify and keep the new data
                        var config = player.Config;
                        // Keep this self-assignment after RemoveTask. The existing note relies on
                        // it to push the change out.
                        player.Config = config;
                    }
                }
            }
            if ( updated )
                player.SignalClientConfigWasModified();
        }

        /// <summary>
        /// Engine version of DeleteTasksFromPlayer with the same rules: key lookup in the config,
        /// removal, the config self-assignment, and at most one modification signal per engine.
        /// </summary>
        void DeleteTasksFromScriptEngine(MoxieFolderItem engine, List<ScriptTask> tasks)
        {
            if (engine == null || tasks == null || tasks.Count() < 1)
                return;

            var updated = false;
            foreach (var task in tasks)
            {
                if (engine.Config != null)
                {
                    if (engine.Config.Tasks.ContainsKey(task.TaskPath))
                    {
                        updated = true;
                        engine.Config.RemoveTask(task.TaskPath);

                        // hack to get around the backbone ring.. does not notify backbone of change
                        // the client will raise a notify and keep the new data
                        var config = engine.Config;
                        // Keep this self-assignment after RemoveTask, for the same reason as in
                        // DeleteTasksFromPlayer.
                        engine.Config = config;
                    }
                }
            }
            if ( updated )
                engine.SignalClientConfigWasModified();
        }

        /// <summary>
        /// Writes the localized name and description into the host properties and tells the host
        /// the language changed for Properties.Name, which Init has already set to ApplicationName.
        /// Called from Init and on each UI-culture change.
        /// </summary>
        void DoLocalization()
        {
            Properties.ModuleNameLocalized = Resources.ModuleName;
            Properties.Description = Resources.ModuleDescription;
            HostExtras.LanguageChanged( Properties.Name);
        }

        int DoPlayerPurge()
        {
            var currentIdx = _multiplePlayersIndex;
            // Exclusive end of this batch: the loop stops at the end of the list or after
            // MultiplePlayerTaskItemCount players, whichever comes first. The returned index is
            // where the next tick resumes.
            var healthBarIdx = _multiplePlayersIndex + MultiplePlayerTaskItemCount;
            while ((currentIdx < _multiplePlayers.Count) && (currentIdx != healthBarIdx))
            {
                // Skips players whose Connected text is "false" (in any case) and players whose
                // assignment is already empty. Every other value, including null, counts as
                // connected. Such players are still counted towards the batch.
                if (string.Compare(_multiplePlayers[currentIdx].Connected, "false", StringComparison.OrdinalIgnoreCase) != 0 && !string.IsNullOrEmpty(_multiplePlayers[currentIdx].CurrentAssignment))
                    _multiplePlayers[currentIdx].CurrentAssignment = string.Empty;
                currentIdx++;
            }
            return currentIdx;
        }

        int DoPlayerRestart()
        {
            var currentIdx = _multiplePlayersIndex;
            // Same batching rule as DoPlayerPurge. The window is [start, start + 75), clipped to
            // the list length.
            var healthBarIdx = _multiplePlayersIndex + MultiplePlayerTaskItemCount;
            while ((currentIdx < _multiplePlayers.Count) && (currentIdx != healthBarIdx))
            {
                // Anything other than "false" (ignoring case) is treated as connected, so players
                // in an unknown state are still sent a restart.
                if (string.Compare(_multiplePlayers[currentIdx].Connected, "false", StringComparison.OrdinalIgnoreCase) != 0)
                    _multiplePlayers[currentIdx].Restart();
                currentIdx++;
            }
            return currentIdx;
        }

        /// <summary>
        /// Builds a ScriptTask from the loaded task text and opens the task window modally. Null or
        /// empty text opens nothing. Exceptions thrown while the title is set or the dialog runs
        /// are swallowed, but building the task or the window happens outside the try.
        /// </summary>
        void EditTask(string taskData, string filename)
        {
            if (!string.IsNullOrEmpty(taskData))
            {
                var scriptTask = ScriptEventProcessor.GetScriptTask(filename, taskData);
                // The window gets both servers, the file name and the task's Id. OnExecuteNewTask
                // opens the same window with an empty file name and an empty Id.
                var dialog = new TaskWindow(Host.ApplicationMainForm, this, LocalServer, DataServer, true, filename, scriptTask.TaskId );

                try
                {
                    // The title shows only the segment after the last "|". For
                    // "||Data|Tasks|Nightly" it is "Properties - Nightly".
                    dialog.Title = $"{PlayerViewResources.Properties} - {filename.Substring(filename.LastIndexOf("|") + 1)}";
                    dialog.ScriptTask = scriptTask;
                    dialog.ShowDialog();
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Looks up the default-view entry whose full path equals the given path, ignoring case,
        /// and asks whether to remove it, showing its name and folder. Only a Yes answer removes
        /// the entry and saves the model.
        /// </summary>
        void EnsurePathIsRemovedFromDefaultViews(string path )
        {
            if ( _modelDefaultViews != null)
            {
                if (_modelDefaultViews.IsADefaultPath( path) )
                {
                    ModuleDefaultViewItem foundItem = null;
                    foreach( var item in _modelDefaultViews.ItemList)
                    {
                        if ( string.Compare( item.ViewFullPath, path, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            foundItem = item;
                            break;
                        }
                    }
                    if ( foundItem != null)
                    {
                        string message = string.Format( PlayerViewResources.RemovePathFromDefaultListConfirmation, foundItem.ViewName, foundItem.ViewPath, Environment.NewLine);
                        var result = MessageBox.Show( Application.Current.MainWindow, message, PlayerViewResources.RemovePathFromDefaultListConfirmationTitle,
                                       MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if ( result == MessageBoxResult.Yes)
                        {
                            _modelDefaultViews.RemoveItem(path);
                            _modelDefaultViews.Save();
                        }
                    }
                }
            }
            // Runs whatever the answer was and also when no entry is found. With "" as the last
            // view, SwitchViewIfNeeded selects _defaultViewToBeSelected unless that target is
            // itself the empty string.
            SwitchViewIfNeeded( "", false);
        }

        /// <summary>
        /// Opens the column chooser for the active players view. OnCanExecuteColumns allows this
        /// only outside the tasks view and while a players view is active.
        /// </summary>
        private void ExecuteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            _dialogs.ShowColumnsSelector( ModuleMainForm.ActivePlayerView);
        }

        void ExecuteEditTask(object sender, ExecutedRoutedEventArgs e)
        {
            // Guards against reentry: a second invocation while the edit dialog is open returns at
            // once. The finally block always clears the flag.
            if (_dialogIsActive)
                return;

            _dialogIsActive = true;

            try
            {
                if (ModuleMainForm.IsScriptEngineView)
                {
                    var engineTasks = ModuleMainForm.ActiveScriptEnginesView.SelectedTasks;
                    // Exactly one task must be selected. With zero or several engine tasks this
                    // branch is skipped and the player branch is tried next.
                    if (engineTasks != null && engineTasks.Count == 1)
                    {
                        var taskData = string.Empty;
                        if (TaskUtils.LoadTask(DataServer, engineTasks[0].TaskPath, out taskData))
                            EditTask(taskData, engineTasks[0].TaskPath);
                        // Once a single engine task was found, the player branch is not also
                        // tried, even when loading failed.
                        return;
                    }
                }
                if (ModuleMainForm.IsPlayerView)
                {
                    var playerTasks = ModuleMainForm.ActivePlayerView.SelectedTasks;
                    if (playerTasks != null && playerTasks.Count == 1)
                    {
                        var taskData = string.Empty;
                        if (TaskUtils.LoadTask(DataServer, playerTasks[0].TaskPath, out taskData))
                            EditTask(taskData, playerTasks[0].TaskPath);
                        return;
                    }
                }
            }
            finally
            {
                _dialogIsActive = false;
            }
        }

        /// <summary>
        /// Opens the first selected task's script in the matching host module for each active view
        /// kind. The OpenInModule gate only enables this with exactly one selected task that has a
        /// script name.
        /// </summary>
        void ExecuteOpenInModule(object sender, ExecutedRoutedEventArgs e)
        {
            if (ModuleMainForm == null)
                return;

            if (ModuleMainForm.IsPlayerView)
                OpenInModule(ModuleMainForm.ActivePlayerView.SelectedTasks[0]);
            if (ModuleMainForm.IsScriptEngineView)
                OpenInModule(ModuleMainForm.ActiveScriptEnginesView.SelectedTasks[0]);
            if (ModuleMainForm.IsTasksView)
                OpenInModule(ModuleMainForm.ActiveTasksView.SelectedTasks[0]);
        }

        /// <summary>
        /// Uses the same reentry guard as ExecuteEditTask. The selection is read from the tasks
        /// view, then the engines view, then the players view, and each needs exactly one selected
        /// task. Without such a task the flag is simply cleared again.
        /// </summary>
        void ExecuteProperties(object sender, ExecutedRoutedEventArgs e)
        {
            if (_dialogIsActive)
                return;

            _dialogIsActive = true;

            ScriptTask selectedTask = null;

            if (ModuleMainForm != null)
            {
                if (ModuleMainForm.IsTasksView)
                {
                    if (ModuleMainForm.ActiveTasksView != null && ModuleMainForm.ActiveTasksView.SelectedTasks.Count == 1)
                        selectedTask = ModuleMainForm.ActiveTasksView.SelectedTasks[0];
                }
                else if (ModuleMainForm.IsScriptEngineView)
                {
                    if (ModuleMainForm.ActiveScriptEnginesView != null && ModuleMainForm.ActiveScriptEnginesView.SelectedTasks != null && ModuleMainForm.ActiveScriptEnginesView.SelectedTasks.Count == 1)
                        selectedTask = ModuleMainForm.ActiveScriptEnginesView.SelectedTasks[0];
                }
                else if (ModuleMainForm.IsPlayerView)
                {
                    if (ModuleMainForm.ActivePlayerView != null && ModuleMainForm.ActivePlayerView.SelectedTasks != null && ModuleMainForm.ActivePlayerView.SelectedTasks.Count == 1)
                        selectedTask = ModuleMainForm.ActivePlayerView.SelectedTasks[0];
                }
            }
            try
            {
                if (selectedTask != null)
                {
                    var taskData = string.Empty;

                    if (TaskUtils.LoadTask(DataServer, selectedTask.TaskPath, out taskData))
                        EditTask(taskData, selectedTask.TaskPath);
                }
            }
            finally
            {
                _dialogIsActive = false;
            }
        }

        /// <summary>
        /// Handles both Filter and EditFilter, and both open the active players view's filter
        /// editor. With no active players view it does nothing.
        /// </summary>
        void ExecutePlayerFilter(object sender, ExecutedRoutedEventArgs e)
        {
            if (ModuleMainForm.ActivePlayerView != null)
                ModuleMainForm.ActivePlayerView.Filter();
        }

        /// <summary>
        /// Ctrl+C is dispatched by the active view's preview state. Log copies the selected log
        /// text, Task copies the selected tasks through ExecuteTaskCopy, and any other state copies
        /// the selected rows. The tasks view always copies tasks.
        /// </summary>
        void ExecuteCopy(object sender, ExecutedRoutedEventArgs e)
        {
            if (ModuleMainForm == null)
                return;

            if (ModuleMainForm.IsScriptEngineView && ModuleMainForm.ActiveScriptEnginesView != null)
            {
                if (ModuleMainForm.ActiveScriptEnginesView.State == PreviewState.Log)
                {
                    ModuleMainForm.ActiveScriptEnginesView.CopySelectedLogView();
                }
                else if (ModuleMainForm.ActiveScriptEnginesView.State == PreviewState.Task)
                {
                    ExecuteTaskCopy(sender, e);
                }
                else
                {
                    ModuleMainForm.ActiveScriptEnginesView.CopySelectedItemsToClipboard();
                }                
            }
            else if (ModuleMainForm.IsPlayerView && ModuleMainForm.ActivePlayerView != null)
            {
                if (ModuleMainForm.ActivePlayerView.State == PreviewState.Log)
                {
                    ModuleMainForm.ActivePlayerView.CopySelectedLogView();
                }
                else if (ModuleMainForm.ActivePlayerView.State == PreviewState.Task)
                {
                    ExecuteTaskCopy(sender, e);
                }
                else
                {
                    ModuleMainForm.ActivePlayerView.CopySelectedPlayersToClipboard();
                }

            }
            else if (ModuleMainForm != null && ModuleMainForm.IsTasksView)
                ExecuteTaskCopy(sender, e);
        }

        /// <summary>
        /// Copies the engine view's selected path to the clipboard, or lets the players view copy
        /// its own selected path. Clipboard failures and any other exception are ignored, so the
        /// command never reports an error.
        /// </summary>
        void ExecuteCopyPath(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (ModuleMainForm.IsScriptEngineView && ModuleMainForm.ActiveScriptEnginesView != null)
                {
                    var path = ModuleMainForm.ActiveScriptEnginesView.GetSelectedPath();
                    try
                    {
                        if (!string.IsNullOrEmpty(path))
                        {
                            Clipboard.SetText(path);
                        }
                    }
                    catch (Exception)
                    {
                        
                    }                    
                }
                else if (ModuleMainForm != null && ModuleMainForm.ActivePlayerView != null)
                    ModuleMainForm.ActivePlayerView.CopySelectedPath();
            }
            catch (Exception)
            {
            }
        }

        void ExecuteFind(object sender, ExecutedRoutedEventArgs e)
        {
            if ( ModuleMainForm == null || !DataServerIsConnected())
                return;

            var locator = string.Empty;
            if ( ModuleMainForm.IsPlayerView && ModuleMainForm.ActivePlayerView != null)
                locator = ModuleMainForm.ActivePlayerView.GetSelectedPath();
            if ( ModuleMainForm.IsScriptEngineView && ModuleMainForm.ActiveScriptEnginesView != null)
                locator = ModuleMainForm.ActiveScriptEnginesView.GetSelectedPath();

            // Only the text after the last "|" is searched for. For "||Data|Tasks|Nightly" the
            // search is "Nightly". Paths without "|" are ignored.
            if ( !string.IsNullOrEmpty( locator ) && locator.LastIndexOf("|") >= 0 )
                FindItemsForLocator( locator.Substring( locator.LastIndexOf("|")+1));
        }

        /// <summary>
        /// Opens the floating references dialog for the selected path in the active engine or
        /// players view. An empty path opens nothing.
        /// </summary>
        void ExecuteRelationships(object sender, ExecutedRoutedEventArgs e)
        {
            if (ModuleMainForm == null)
                return;
            if (ModuleMainForm.IsScriptEngineView && ModuleMainForm.ActiveScriptEnginesView != null)
            {
                var path = ModuleMainForm.ActiveScriptEnginesView.GetSelectedPath();
                if (!string.IsNullOrEmpty(path))
                    LookupReferencesForLocator(this, path);
            }
            if (ModuleMainForm.IsPlayerView && ModuleMainForm.ActivePlayerView != null)
            {
                var path = ModuleMainForm.ActivePlayerView.GetSelectedPath();
                if (!string.IsNullOrEmpty(path))
                    LookupReferencesForLocator(this, path);
            }
        }

        /// <summary>
        /// Removes the filter through the main form while a players view is active.
        /// OnCanExecuteDeletePlayerFilter enables this only when that view reports a filter.
        /// </summary>
        void ExecuteDeletePlayerFilter(object sender, ExecutedRoutedEventArgs e)
        {
            if (ModuleMainForm.ActivePlayerView != null)
                ModuleMainForm.DeleteFilter();
        }

        void ExecutePurgeScriptLogs(object sender, ExecutedRoutedEventArgs e)
        {
            PurgeScriptLogs();
        }

        void ExecuteRestart(object sender, ExecutedRoutedEventArgs e)
        {
            RestartSelectedPlayers();
        }

        /// <summary>
        /// Copies the selected tasks together with the grid's column set. The tasks view uses its
        /// own selection. The engine and player views copy only in Task preview state, taking the
        /// rows selected in their task grid.
        /// </summary>
        void ExecuteTaskCopy(object sender, ExecutedRoutedEventArgs e)
        {
            if ( ModuleMainForm.IsTasksView && ModuleMainForm.ActiveTasksView.SelectedTasks.Count > 0)
            {
                TaskClipboardUtil.CopySelectedTasksToClipboard(ModuleMainForm.ActiveTasksView.TasksGrid.Columns, ModuleMainForm.ActiveTasksView.SelectedTasks);
            }
            else
            {
                if ( ModuleMainForm != null && ModuleMainForm.IsScriptEngineView && ModuleMainForm.IsScriptEngineView )
                {
                    if ( ModuleMainForm.ActiveScriptEnginesView.State == PreviewState.Task &&
                       ModuleMainForm.ActiveScriptEnginesView.SelectedTasks != null &&
                       ModuleMainForm.ActiveScriptEnginesView.SelectedTasks.Count > 0)
                    {
                        var selectedItems = new List<ScriptTask>();
                        var grid = ModuleMainForm.ActiveScriptEnginesView._scriptEnginesTaskGrid;
                        if ( grid != null)
                        {
                            foreach (var item in grid.SelectedItems)
                            {
                                object temp = item;
                                selectedItems.Add(temp as ScriptTask);
                            }

                            TaskClipboardUtil.CopySelectedTasksToClipboard(grid.Columns, selectedItems);
                        }

                    }
                }
                else if ( ModuleMainForm != null && ModuleMainForm.IsPlayerView && ModuleMainForm.IsPlayerView )
                {
                    if ( ModuleMainForm.ActivePlayerView.State == PreviewState.Task &&
                       ModuleMainForm.ActivePlayerView.SelectedTasks != null &&
                       ModuleMainForm.ActivePlayerView.SelectedTasks.Count > 0)
                    {
                        var selectedItems = new List<ScriptTask>();
                        foreach (var item in ModuleMainForm.ActivePlayerView.PlayerTasksGrid.SelectedItems)
                        {
                            object temp = item;
                            selectedItems.Add(temp as ScriptTask);
                        }

                        TaskClipboardUtil.CopySelectedTasksToClipboard(ModuleMainForm.ActivePlayerView.PlayerTasksGrid.Columns, selectedItems);
                    }
                }
            }
        }

        void FindItemsForLocator(string value)
        {
            BackboneDataFolder group = null;
            // Searching starts from the "||Data" folder when it resolves. Otherwise the group
            // stays null and the dialog gets no starting folder.
            var pointer = DataServer.ResolvePointer("||Data");
            if (pointer.IsValid)
                group = DataServer.GetFolder(pointer);

            var dialog = new ItemFindDialog(DataServer, this, group, null, value, false)
                             {
                                 Owner = Application.Current.MainWindow
                             };
            dialog.ShowDialog();
            // The owner is cleared once the modal dialog has closed, so the dialog no longer
            // refers to the main window.
            dialog.Owner = null;
        }

        /// <summary>
        /// Formats a column header through TaskColumnValueConverter when it is a LocalizedItem. Any
        /// other header, or null, gives the empty string.
        /// </summary>
        string GetHeaderName(object header, TaskColumnsEnum colEnum)
        {
            LocalizedItem temp = header as LocalizedItem;
            if (temp != null)
                return TaskColumnValueConverter.ValueToString(colEnum, temp);
            return string.Empty;
        }

        /// <summary>
        /// Returns the script locator (ScriptName) of the single selected task in the active view.
        /// It returns null when shutdown is requested, the data server is down, or the selection is
        /// not exactly one task. The tasks view is checked first, then players, then engines.
        /// </summary>
        string GetSelectedScriptLocator()
        {
            if (!ModuleMainForm.ShutDownRequest &&
                DataServerIsConnected() && ModuleMainForm != null)
            {
                if (ModuleMainForm.IsTasksView && ModuleMainForm.ActiveTasksView != null && ModuleMainForm.ActiveTasksView.SelectedTasks.Count == 1)
                    return ModuleMainForm.ActiveTasksView.SelectedTasks[0].ScriptName;
                if (ModuleMainForm.IsPlayerView && ModuleMainForm.ActivePlayerView != null && ModuleMainForm.ActivePlayerView.SelectedTasks != null && ModuleMainForm.ActivePlayerView.SelectedTasks.Count == 1)
                    return ModuleMainForm.ActivePlayerView.SelectedTasks[0].ScriptName;
                if (ModuleMainForm.IsScriptEngineView && ModuleMainForm.ActiveScriptEnginesView != null && ModuleMainForm.ActiveScriptEnginesView.SelectedTasks != null && ModuleMainForm.ActiveScriptEnginesView.SelectedTasks.Count == 1)
                    return ModuleMainForm.ActiveScriptEnginesView.SelectedTasks[0].ScriptName;
            }
            return null;
        }

        /// <summary>
        /// Builds the status-bar control once and reuses it. The three status setters,
        /// StatusBarContent and Activate therefore all work on the same instance.
        /// </summary>
        private PlayerStatusBarCtrl GetStatusControl()
        {
            if ( _statusBarOut == null )
            {
                _statusBarOut = new PlayerStatusBarCtrl
                                    {
                                        Margin = new Thickness(6, 0, 6, 0),
                                        VerticalAlignment = VerticalAlignment.Center,
                                        HorizontalAlignment = HorizontalAlignment.Left
                                    };
            }
            return _statusBarOut;
        }

        /// <summary>
        /// The lookup starts after Show, so the dialog is already visible while it fills. The true
        /// argument asks for parent relations, as the inline note says.
        /// </summary>
        void LookupReferencesForLocator(AddInBase moduleRef, string path)
        {
            var model = new ItemReferenceModel( DataServer);
            var viewModel = new ItemReferenceViewModel(moduleRef, model);
            var dialog = new RelatedItemsDialog( viewModel, true, false)
                             {
                                 Owner = Application.Current.MainWindow
                             };
            // The owner is cleared right after Show, so the floating dialog does not stay tied to
            // the main window.
            dialog.Show(); // allow this dialog to act like a Modeless dialog - just let it float and support dynamic navigation
            dialog.Owner = null;
            viewModel.LookupItem( path, true); // lookup parent relations (ie references)
        }

        void MultiplePlayersTaskIsComplete()
        {
            if (_multiplePlayersTaskTimer != null)
            {
                _multiplePlayersTaskTimer.Stop();
                _multiplePlayersTaskTimer.Tick -= MultiplePlayersTaskTimer_Tick;
                _multiplePlayersTaskTimer = null;
            }

            // Both the timer and the snapshot are released here. _multiplePlayers is null
            // afterwards, so nothing may read it until a new job sets it.
            _multiplePlayers.Clear();
            _multiplePlayers = null;
        }

        void MultiplePlayersTaskSetupTimer()
        {
            if (_multiplePlayersTaskTimer != null)
            {
                _multiplePlayersTaskTimer.Stop();
                _multiplePlayersTaskTimer.Tick -= MultiplePlayersTaskTimer_Tick;
                _multiplePlayersTaskTimer = null;
            }

            // The timer is rebuilt from scratch so that only one Tick handler is ever attached. It
            // fires every 10 seconds on the dispatcher (UI) thread.
            _multiplePlayersTaskTimer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 10) };
            _multiplePlayersTaskTimer.Tick += MultiplePlayersTaskTimer_Tick;
            _multiplePlayersTaskTimer.Start();
        }

        void MultiplePlayersTaskTimer_Tick(object sender, EventArgs e)
        {
            // Example with 200 players: RestartSelectedPlayers handles 0–74 and leaves the index
            // at 75. Tick 1 handles 75–149 and sets 150. Tick 2 handles 150–199 and sets 200,
            // which equals the count, so the job completes.
            switch (_multiplePlayerTaskMode)
            {
                case MultiplePlayerTask.Restart:
                    _multiplePlayersIndex = DoPlayerRestart();
                    break;

                case MultiplePlayerTask.Purge:
                    _multiplePlayersIndex = DoPlayerPurge();
                    break;
            }
            // When the index reaches the list length, the timer is stopped and the player list is
            // dropped. Any later tick or batch needs a fresh list from RestartSelectedPlayers.
            if (_multiplePlayersIndex >= _multiplePlayers.Count)
            {
                MultiplePlayersTaskIsComplete();
            }
        }

        /// <summary>
        /// New, Save and Save As stay enabled until shutdown is requested, whatever the connection
        /// state. Saving without connectivity falls through to Save As or to a disk file.
        /// </summary>
        void OnCanDoCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !ModuleMainForm.ShutDownRequest;
        }

        /// <summary>
        /// Open also needs the data server, because the open dialog browses it.
        /// </summary>
        void OnCanDoOpenCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DataServerIsConnected() && !ModuleMainForm.ShutDownRequest;
        }

        /// <summary>
        /// In the tasks view or during shutdown CanExecute is left unchanged. Otherwise it needs an
        /// active players view.
        /// </summary>
        void OnCanExecuteColumns(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ModuleMainForm != null && !ModuleMainForm.ShutDownRequest && !ModuleMainForm.IsTasksView)
                e.CanExecute = (ModuleMainForm.ActivePlayerView != null);
        }

        /// <summary>
        /// Mirrors the dispatch in ExecuteCopy. Log state is always enabled, Task state defers to
        /// OnCanExecuteCopyTask, and the other states need a non-empty selection of players or
        /// engines.
        /// </summary>
        void OnCanExecuteCopy(object sender, CanExecuteRoutedEventArgs e)
        {
            if ( ModuleMainForm == null)
                return;

            if ( ModuleMainForm.IsScriptEngineView)
            {
                if ( ModuleMainForm.ActiveScriptEnginesView.State == PreviewState.Log )
                {
                    e.CanExecute = true;
                }
                else if ( ModuleMainForm.ActiveScriptEnginesView.State == PreviewState.Task )
                    OnCanExecuteCopyTask(sender, e);
                else
                    e.CanExecute = (ModuleMainForm.ActiveScriptEnginesView.SelectedScriptEngines.Count > 0);
            }
            else if ( ModuleMainForm.IsPlayerView)
            {
                if ( ModuleMainForm.ActivePlayerView.State == PreviewState.Log )
                {
                    e.CanExecute = true;
                }
                else if ( ModuleMainForm.ActivePlayerView.State == PreviewState.Task )
                    OnCanExecuteCopyTask(sender, e);
                else
                    e.CanExecute = (ModuleMainForm.ActivePlayerView.SelectedPlayers.Count > 0);
            }
            else 
            {
                if ( ModuleMainForm != null && ModuleMainForm.IsTasksView)
                {
                    OnCanExecuteCopyTask(sender, e);
                }
                else
                {
                    e.CanExecute = false;
                }
            }
        }
        /// <summary>
        /// Gate for CopyPath, Find and Relationships. In the engine and player views it is enabled
        /// only in Log state with a log path selected, and other states leave CanExecute at its
        /// default. Any other view disables it.
        /// </summary>
        void OnCanExecuteCopyPath(object sender, CanExecuteRoutedEventArgs e)
        {
            if ( ModuleMainForm == null)
                return;

            if ( ModuleMainForm.IsScriptEngineView && ModuleMainForm.ActiveScriptEnginesView != null)
            {
                if ( ModuleMainForm.ActiveScriptEnginesView.State == PreviewState.Log )
                    e.CanExecute = ModuleMainForm.ActiveScriptEnginesView.LogPathSelected();
            }
            else if ( ModuleMainForm.IsPlayerView && ModuleMainForm.ActivePlayerView != null)
            {
                if ( ModuleMainForm.ActivePlayerView.State == PreviewState.Log )
                    e.CanExecute = ModuleMainForm.ActivePlayerView.LogPathSelected();
            }
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// The tasks view needs the data server, SQL and at least one selected task. When that test
        /// fails, the engine and player views need only Task state and a non-empty task selection,
        /// without the connectivity tests.
        /// </summary>
        void OnCanExecuteCopyTask(object sender, CanExecuteRoutedEventArgs e)
        {
            var value = LocalServer.IsDataServerSqlConnected;
            var sqlIsConnected = value != null && value.Value;
            if (DataServerIsConnected() && sqlIsConnected && ModuleMainForm.IsTasksView &&
                (ModuleMainForm.ActiveTasksView.SelectedTasks != null &&
                 ModuleMainForm.ActiveTasksView.SelectedTasks.Count > 0))
            {
                e.CanExecute = true;
            }
            else if (ModuleMainForm != null && ModuleMainForm.IsScriptEngineView && ModuleMainForm.ActiveScriptEnginesView != null)
            {
                if (ModuleMainForm.ActiveScriptEnginesView.State == PreviewState.Task)
                {
                    e.CanExecute = ModuleMainForm.ActiveScriptEnginesView.SelectedTasks != null && ModuleMainForm.ActiveScriptEnginesView.SelectedTasks.Count > 0;
                }
            }
            else if (ModuleMainForm != null && ModuleMainForm.IsPlayerView && ModuleMainForm.ActivePlayerView != null)
            {
                if (ModuleMainForm.ActivePlayerView.State == PreviewState.Task)
                {
                    e.CanExecute = ModuleMainForm.ActivePlayerView.SelectedTasks != null && ModuleMainForm.ActivePlayerView.SelectedTasks.Count > 0;
                }
            }
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// Enabled only while the active players view reports a filter. During shutdown CanExecute
        /// is not touched.
        /// </summary>
        void OnCanExecuteDeletePlayerFilter(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!ModuleMainForm.ShutDownRequest)
            {
                e.CanExecute = false;
                if (ModuleMainForm.ActivePlayerView != null)
                    e.CanExecute = ModuleMainForm.ActivePlayerView.Filtered();
            }
        }

        /// <summary>
        /// Delete is a tasks-view command. It needs the data server, SQL and at least one selected
        /// task, and without connectivity CanExecute stays at its default.
        /// </summary>
        void OnCanExecuteDeleteTasks(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!DataServerIsConnected() || !IsSqlConnected)
                return;

            e.CanExecute = ModuleMainForm != null && ModuleMainForm.IsTasksView && (ModuleMainForm.ActiveTasksView.SelectedTasks.Count > 0);
        }

        /// <summary>
        /// Also drives the toggle button, whose checked state mirrors Log state, while enablement
        /// comes from ModuleMainForm.EvaluatePlay. Nothing is set without a button parameter, in
        /// the tasks view or during shutdown. Marking the event handled stops it from routing
        /// further.
        /// </summary>
        void OnCanExecuteDisplayScriptLog(object sender, CanExecuteRoutedEventArgs e)
        {
            var value = e.Parameter as IButtonCommandParameter;
            if (value == null || !DataServerIsConnected() || ModuleMainForm == null || ModuleMainForm.IsTasksView || ModuleMainForm.ShutDownRequest)
                return;
            var canExecute = false;
            if (ModuleMainForm.IsPlayerView)
            {
                if (ModuleMainForm.ActivePlayerView != null && e.Command == PlayerCommands.DisplayScriptLog)
                {
                    value.IsChecked = (ModuleMainForm.ActivePlayerView.State == PreviewState.Log);
                    value.ValueChanged = true;
                    canExecute = (ModuleMainForm.EvaluatePlay());
                }

                e.CanExecute = canExecute;
                e.Handled = true;
            }
            else if (ModuleMainForm.IsScriptEngineView)
            {
                if (ModuleMainForm.ActiveScriptEnginesView != null && e.Command == PlayerCommands.DisplayScriptLog)
                {
                    value.IsChecked = (ModuleMainForm.ActiveScriptEnginesView.State == PreviewState.Log);
                    value.ValueChanged = true;
                    canExecute = (ModuleMainForm.EvaluatePlay());
                }

                e.CanExecute = canExecute;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Needs the data server, SQL and exactly one selected task in the engine or player view.
        /// The tasks view is not enabled here, because ExecuteEditTask reads only the engine and
        /// player views.
        /// </summary>
        void OnCanExecuteEditTask(object sender, CanExecuteRoutedEventArgs e)
        {
            var value = LocalServer.IsDataServerSqlConnected;
            var sqlIsConnected = value != null && value.Value;
            if (ModuleMainForm.ShutDownRequest || !DataServerIsConnected() || !sqlIsConnected || ModuleMainForm == null)
                return;

            if (ModuleMainForm.IsScriptEngineView)
                e.CanExecute = (ModuleMainForm.ActiveScriptEnginesView != null && ModuleMainForm.ActiveScriptEnginesView.SelectedTasks != null && ModuleMainForm.ActiveScriptEnginesView.SelectedTasks.Count == 1);
            if (ModuleMainForm.IsPlayerView)
                e.CanExecute = (ModuleMainForm.ActivePlayerView != null && ModuleMainForm.ActivePlayerView.SelectedTasks != null && ModuleMainForm.ActivePlayerView.SelectedTasks.Count == 1);
        }

        /// <summary>
        /// A new task can be created only in the tasks view, and only with the data server and SQL
        /// connected.
        /// </summary>
        void OnCanExecuteNewTask(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!DataServerIsConnected() || !IsSqlConnected )
                return;

            e.CanExecute = ModuleMainForm != null && ModuleMainForm.IsTasksView;
        }

        /// <summary>
        /// Activate needs selected players, or engines that pass the version check, Task preview
        /// state, and at least one selected task that is inactive or mixed. Example: tasks [Active,
        /// Inactive] enable it, and a single Active task does not.
        /// </summary>
        void OnCanExecuteOnActivateTasks(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!DataServerIsConnected() || ModuleMainForm == null || ModuleMainForm.IsTasksView )
                return;

            if (ModuleMainForm.IsPlayerView)
            {
                e.CanExecute = ModuleMainForm.ActivePlayerView != null && ModuleMainForm.ActivePlayerView.SelectedPlayers != null && ModuleMainForm.ActivePlayerView.SelectedPlayers.Count > 0 && ModuleMainForm.ActivePlayerView.State == PreviewState.Task && ModuleMainForm.ActivePlayerView.SelectedTasks != null && SomeTasksAreDisabled(ModuleMainForm.ActivePlayerView.SelectedTasks);
                // With exactly one task selected, Activate is disabled when that task is already
                // Active or in LastRunFailed, even if other checks pass.
                if ( e.CanExecute && ModuleMainForm.ActivePlayerView.SelectedTasks.Count == 1)
                    if ( ModuleMainForm.ActivePlayerView.SelectedTasks[0].ActiveState == TaskActiveState.True ||
                         ModuleMainForm.ActivePlayerView.SelectedTasks[0].ActiveState == TaskActiveState.LastRunFailed )
                        e.CanExecute = false;
            }
            else if (ModuleMainForm.IsScriptEngineView)
            {
                e.CanExecute = ( ModuleMainForm.ActiveScriptEnginesView != null && 
                                 ModuleMainForm.ActiveScriptEnginesView.SelectedScriptEngines != null && 
                                 ModuleMainForm.ActiveScriptEnginesView.SelectedScriptEngines.Count > 0 &&
                                 AllScriptEnginesUseExternalTasks(ModuleMainForm.ActiveScriptEnginesView.SelectedScriptEngines) &&
                                 ModuleMainForm.ActiveScriptEnginesView.State == PreviewState.Task &&
                                 ModuleMainForm.ActiveScriptEnginesView.SelectedTasks != null && 
                                 SomeTasksAreDisabled(ModuleMainForm.ActiveScriptEnginesView.SelectedTasks));
                if ( e.CanExecute && ModuleMainForm.ActiveScriptEnginesView.SelectedTasks.Count == 1)
                    if ( ModuleMainForm.ActiveScriptEnginesView.SelectedTasks[0].ActiveState == TaskActiveState.True ||
                         ModuleMainForm.ActiveScriptEnginesView.SelectedTasks[0].ActiveState == TaskActiveState.LastRunFailed)
                        e.CanExecute = false;
            }
        }

        /// <summary>
        /// Deactivate mirrors Activate. It needs at least one selected task that is Active or
        /// mixed, and engines must pass the version check. A single Inactive or failed task
        /// disables it, as the inline note says.
        /// </summary>
        void OnCanExecuteOnDeactivateTasks(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!DataServerIsConnected() || ModuleMainForm == null || ModuleMainForm.IsTasksView )
                return;

            if (ModuleMainForm.IsPlayerView)
            {
                e.CanExecute = ModuleMainForm.ActivePlayerView.SelectedPlayers != null && ModuleMainForm.ActivePlayerView.SelectedPlayers.Count > 0 && ModuleMainForm.ActivePlayerView.State == PreviewState.Task && ModuleMainForm.ActivePlayerView.SelectedTasks != null && SomeTasksAreActivated(ModuleMainForm.ActivePlayerView.SelectedTasks);
                if ( e.CanExecute && ModuleMainForm.ActivePlayerView.SelectedTasks.Count == 1)
                {
                    // With a single selected task, Deactivate is disabled for Inactive and
                    // LastRunFailed tasks.
                    if (ModuleMainForm.ActivePlayerView.SelectedTasks[0].ActiveState == TaskActiveState.False ||
                        ModuleMainForm.ActivePlayerView.SelectedTasks[0].ActiveState == TaskActiveState.LastRunFailed)
                        e.CanExecute = false;
                }
            }
            else if ( ModuleMainForm.IsScriptEngineView)
            {
                e.CanExecute = ( ModuleMainForm.ActiveScriptEnginesView.SelectedScriptEngines != null && 
                                 ModuleMainForm.ActiveScriptEnginesView.SelectedScriptEngines.Count > 0 &&
                                 AllScriptEnginesUseExternalTasks(ModuleMainForm.ActiveScriptEnginesView.SelectedScriptEngines) &&
                                 ModuleMainForm.ActiveScriptEnginesView.State == PreviewState.Task &&
                                 ModuleMainForm.ActiveScriptEnginesView.SelectedTasks != null && 
                                 SomeTasksAreActivated(ModuleMainForm.ActiveScriptEnginesView.SelectedTasks)); // at least one task is Activated
                if ( e.CanExecute && ModuleMainForm.ActiveScriptEnginesView.SelectedTasks.Count == 1)
                    if ( ModuleMainForm.ActiveScriptEnginesView.SelectedTasks[0].ActiveState == TaskActiveState.False ||
                        ModuleMainForm.ActiveScriptEnginesView.SelectedTasks[0].ActiveState == TaskActiveState.LastRunFailed)
                        e.CanExecute = false;
            }
        }

        /// <summary>
        /// Remove needs a selection of players, or of engines that pass the version check, in Task
        /// state with at least one selected task. The tasks view is excluded, because removal is
        /// per player or engine.
        /// </summary>
        void OnCanExecuteOnPlayerTasks(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!DataServerIsConnected() || ModuleMainForm == null || ModuleMainForm.IsTasksView )
                return;

            if (ModuleMainForm.IsPlayerView)
            {
                e.CanExecute = ModuleMainForm.ActivePlayerView != null && ModuleMainForm.ActivePlayerView.SelectedPlayers != null && ModuleMainForm.ActivePlayerView.SelectedPlayers.Count > 0 && ModuleMainForm.ActivePlayerView.State == PreviewState.Task && ModuleMainForm.ActivePlayerView.SelectedTasks != null && ModuleMainForm.ActivePlayerView.SelectedTasks.Count > 0;
            }
            else if (ModuleMainForm.IsScriptEngineView)
            {
                e.CanExecute = ( ModuleMainForm.ActiveScriptEnginesView != null && 
                                 ModuleMainForm.ActiveScriptEnginesView.SelectedScriptEngines != null && 
                                 ModuleMainForm.ActiveScriptEnginesView.SelectedScriptEngines.Count > 0 &&
                                 AllScriptEnginesUseExternalTasks(ModuleMainForm.ActiveScriptEnginesView.SelectedScriptEngines) &&
                                 ModuleMainForm.ActiveScriptEnginesView.State == PreviewState.Task &&
                                 ModuleMainForm.ActiveScriptEnginesView.SelectedTasks != null && 
                                 ModuleMainForm.ActiveScriptEnginesView.SelectedTasks.Count > 0);
            }
        }

        /// <summary>
        /// Needs exactly one selected task with a non-empty script name in whichever view is
        /// active. ExecuteOpenInModule reads index 0 of that selection.
        /// </summary>
        void OnCanExecuteOpenInModule(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!DataServerIsConnected() || ModuleMainForm == null || ModuleMainForm.ShutDownRequest)
                return;
            if (ModuleMainForm.IsPlayerView)
                e.CanExecute = ModuleMainForm.ActivePlayerView != null && ModuleMainForm.ActivePlayerView.SelectedTasks != null && ModuleMainForm != null && ModuleMainForm.ActivePlayerView.SelectedTasks.Count() == 1 && !string.IsNullOrEmpty(ModuleMainForm.ActivePlayerView.SelectedTasks[0].ScriptName);
            if (ModuleMainForm.IsScriptEngineView)
                e.CanExecute = ModuleMainForm.ActiveScriptEnginesView != null && ModuleMainForm.ActiveScriptEnginesView.SelectedTasks != null && ModuleMainForm != null && ModuleMainForm.ActiveScriptEnginesView.SelectedTasks.Count() == 1 && !string.IsNullOrEmpty(ModuleMainForm.ActiveScriptEnginesView.SelectedTasks[0].ScriptName);
            if (ModuleMainForm.IsTasksView)
                e.CanExecute = ModuleMainForm.ActiveTasksView != null && ModuleMainForm.ActiveTasksView.SelectedTasks != null && ModuleMainForm != null && ModuleMainForm.ActiveTasksView.SelectedTasks.Count() == 1 && !string.IsNullOrEmpty(ModuleMainForm.ActiveTasksView.SelectedTasks[0].ScriptName);
        }

        /// <summary>
        /// Gate for Assign Tasks: at least one selected player, or engine that passes the version
        /// check, and a connected data server. In the tasks view CanExecute is not set.
        /// </summary>
        void OnCanExecutePlayerButton(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ModuleMainForm.IsPlayerView)
            {
                e.CanExecute = (ModuleMainForm.ActivePlayerView.SelectedPlayers.Count >= 1) && LocalServer.IsDataServerConnected;
            }
            else if ( ModuleMainForm.IsScriptEngineView)
            {
                e.CanExecute = (ModuleMainForm.ActiveScriptEnginesView.SelectedScriptEngines.Count >= 1) && LocalServer.IsDataServerConnected && AllScriptEnginesUseExternalTasks(ModuleMainForm.ActiveScriptEnginesView.SelectedScriptEngines);
            }
        }

        void OnCanExecutePlayerFilter(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ModuleMainForm != null && !ModuleMainForm.ShutDownRequest)
            {
                var value = e.Parameter as IButtonCommandParameter;
                // Only for the Filter button does the checked state mirror whether the view is
                // filtered. EditFilter shares this handler but leaves its button as it is.
                if (value != null && ModuleMainForm.ActivePlayerView != null && e.Command == PlayerCommands.Filter)
                {
                    value.IsChecked = (ModuleMainForm.ActivePlayerView.Filtered());
                    value.ValueChanged = true;
                }
                // Filtering is available only in the players view, and only once favourite-field
                // metadata has loaded.
                e.CanExecute = ModuleMainForm.IsPlayerView && (LocalServer.MetaDataStorage != null && (LocalServer.MetaDataStorage.FavoriteFieldsMetaData != null));
            }
        }

        /// <summary>
        /// Needs SQL, the data server and exactly one selected task, checking the views in the same
        /// priority as ExecuteProperties: tasks, engines, players.
        /// </summary>
        void OnCanExecuteProperties(object sender, CanExecuteRoutedEventArgs e)
        {
            var value = LocalServer.IsDataServerSqlConnected;
            var sqlIsConnected = value != null && value.Value;
            if (!sqlIsConnected || ModuleMainForm == null || ModuleMainForm.ShutDownRequest || !DataServerIsConnected())
                return;

            if (ModuleMainForm.IsTasksView)
            {
                e.CanExecute = ModuleMainForm.ActiveTasksView != null &&
                               ModuleMainForm.ActiveTasksView.SelectedTasks != null &&
                               (ModuleMainForm.ActiveTasksView.SelectedTasks.Count == 1);
            }
            else if ( ModuleMainForm.IsScriptEngineView)
            {
                e.CanExecute = ModuleMainForm.ActiveScriptEnginesView != null && ModuleMainForm.ActiveScriptEnginesView.SelectedTasks != null && ModuleMainForm.ActiveScriptEnginesView.SelectedTasks.Count == 1;
            }
            else if ( ModuleMainForm.IsPlayerView)
            {
                e.CanExecute = ModuleMainForm.ActivePlayerView != null && ModuleMainForm.ActivePlayerView.SelectedTasks != null && ModuleMainForm.ActivePlayerView.SelectedTasks.Count == 1;
            }
        }

        void OnCanExecutePurge(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!ModuleMainForm.ShutDownRequest)
                e.CanExecute = DataServerIsConnected() && ModuleMainForm != null && AllSelectedAreConnected();
            // For engines, purge is additionally limited to selections where every engine passes
            // the version check.
            if (e.CanExecute && ModuleMainForm.IsScriptEngineView)
                e.CanExecute = AllScriptEnginesUseExternalTasks( ModuleMainForm.ActiveScriptEnginesView.SelectedScriptEngines);
        }

        /// <summary>
        /// Engine restart is offered only in the engines view, and only when no selected engine
        /// reports "false". Marking the event handled stops further routing.
        /// </summary>
        void OnCanExecuteRestartScriptEngine(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!DataServerIsConnected() || ModuleMainForm == null || !ModuleMainForm.IsScriptEngineView)
                return;
            e.CanExecute = ModuleMainForm.IsScriptEngineView && AllSelectedAreConnected();
            e.Handled = true;
        }

        /// <summary>
        /// Run-once needs a connected data server and selection, no tasks view, and at least one
        /// selected player or engine with task execution enabled. It also needs exactly one
        /// selected task with a script name. Engines must also pass the version check.
        /// </summary>
        void OnCanExecuteRunScript(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!LocalServer.IsDataServerConnected || ModuleMainForm == null || ModuleMainForm.IsTasksView || !AllSelectedAreConnected())
                return;

            if (ModuleMainForm.IsPlayerView)
            {
                e.CanExecute = (ModuleMainForm.ActivePlayerView != null && ModuleMainForm.ActivePlayerView.SelectedTasks != null) && AllSelectedAreConnected() && SelectedCanRunTasks() && ModuleMainForm.ActivePlayerView.SelectedTasks.Count == 1 && !string.IsNullOrEmpty(ModuleMainForm.ActivePlayerView.SelectedTasks[0].ScriptName);
            }
            else if (ModuleMainForm.IsScriptEngineView)
            {
                e.CanExecute = (ModuleMainForm.ActiveScriptEnginesView.SelectedScriptEngines != null && ModuleMainForm.ActiveScriptEnginesView.SelectedTasks != null && AllScriptEnginesUseExternalTasks( ModuleMainForm.ActiveScriptEnginesView.SelectedScriptEngines)) && AllSelectedAreConnected() && SelectedCanRunTasks() && ModuleMainForm.ActiveScriptEnginesView.SelectedTasks.Count == 1 && !string.IsNullOrEmpty(ModuleMainForm.ActiveScriptEnginesView.SelectedTasks[0].ScriptName);
            }
        }

        /// <summary>
        /// Enabled when at least one selected player does not report "false" and every selected
        /// task is manual. During shutdown the event is neither set nor handled.
        /// </summary>
        void OnCanExecuteRunTasks(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!ModuleMainForm.ShutDownRequest)
            {
                if ( DataServerIsConnected() && ModuleMainForm.ActivePlayerView != null && ModuleMainForm != null && ModuleMainForm.ActivePlayerView.SelectedPlayers.Count > 0)
                {
                    if (ModuleMainForm.ActivePlayerView != null && ModuleMainForm.ActivePlayerView.SelectedPlayers != null && ModuleMainForm.ActivePlayerView.SelectedTasks != null && ModuleMainForm.ActivePlayerView.SelectedTasks.Count > 0)
                    {
                        if (ModuleMainForm.ActivePlayerView.SelectedPlayers.Any( p => !(string.Compare(p.Connected, "false", StringComparison.OrdinalIgnoreCase) == 0)))
                            e.CanExecute = ModuleMainForm.ActivePlayerView.SelectedTasks.All( t => t.IsManual );
                    }
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// The Disable button shows as checked when no selected engine has task execution enabled.
        /// The command is enabled for any non-empty engine selection that passes the version check.
        /// </summary>
        void OnCanExecuteScriptEngineDisable(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!DataServerIsConnected() || ModuleMainForm == null || !ModuleMainForm.IsScriptEngineView)
                return;
            var value = e.Parameter as IButtonCommandParameter;
            if (value != null )
            {
                value.IsChecked = !ModuleMainForm.SelectedScriptEngines.Any(p => p.ScriptTaskExecutionEnabled) &&
                                  AllScriptEnginesUseExternalTasks( ModuleMainForm.ActiveScriptEnginesView.SelectedScriptEngines);
                value.ValueChanged = true;
            }
            e.CanExecute = ModuleMainForm.SelectedScriptEngines.Count > 0 && AllScriptEnginesUseExternalTasks( ModuleMainForm.ActiveScriptEnginesView.SelectedScriptEngines);
            e.Handled = true;
        }

        /// <summary>
        /// The Enable button shows as checked when every selected engine has task execution
        /// enabled. Unlike Disable, CanExecute is set only when the button parameter is present.
        /// </summary>
        void OnCanExecuteScriptEngineEnable(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!DataServerIsConnected() || ModuleMainForm == null || !ModuleMainForm.IsScriptEngineView)
                return;
            var value = e.Parameter as IButtonCommandParameter;
            if (value != null)
            {
                value.IsChecked = ModuleMainForm.SelectedScriptEngines.All(p => p.ScriptTaskExecutionEnabled) && AllScriptEnginesUseExternalTasks( ModuleMainForm.ActiveScriptEnginesView.SelectedScriptEngines);
                value.ValueChanged = true;
                e.CanExecute = (ModuleMainForm.SelectedScriptEngines.Count > 0) && AllScriptEnginesUseExternalTasks( ModuleMainForm.ActiveScriptEnginesView.SelectedScriptEngines);
                e.Handled = true;
            }
        }
        void OnCanExecuteViewAssignedTasks(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!ModuleMainForm.ShutDownRequest)
            {
                var button = e.Parameter as IButtonCommandParameter;
                var playerOK = false;
                if (button != null && ModuleMainForm != null && ModuleMainForm.IsPlayerView)
                {
                    button.IsChecked = (ModuleMainForm.ActivePlayerView.State == PreviewState.Task);
                    button.ValueChanged = true;
                    playerOK = true;
                }
                if (button != null && ModuleMainForm != null && ModuleMainForm.IsScriptEngineView)
                {
                    button.IsChecked = (ModuleMainForm.ActiveScriptEnginesView.State == PreviewState.Task);
                    button.ValueChanged = true;
                    playerOK = true;
                }
                // The button's checked state follows the task preview, but execution is allowed
                // only while the data server is connected.
                e.CanExecute = !DataServerIsConnected() ? false : playerOK;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Needs SQL and exactly one selected task with a script name. The data-server test happens
        /// later, in GetSelectedScriptLocator, when the command runs.
        /// </summary>
        void OnCanExecuteViewScript(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ModuleMainForm == null || ModuleMainForm.ShutDownRequest || !IsSqlConnected)
                return;

            if (ModuleMainForm.IsTasksView)
                e.CanExecute = ModuleMainForm.ActiveTasksView != null && ModuleMainForm.ActiveTasksView.SelectedTasks.Count == 1 && !string.IsNullOrEmpty(ModuleMainForm.ActiveTasksView.SelectedTasks[0].ScriptName);
            else if (ModuleMainForm.IsPlayerView)
                e.CanExecute = (ModuleMainForm.ActivePlayerView != null && ModuleMainForm.ActivePlayerView.SelectedTasks != null && ModuleMainForm.ActivePlayerView.SelectedTasks.Count == 1 && !string.IsNullOrEmpty(ModuleMainForm.ActivePlayerView.SelectedTasks[0].ScriptName));
            else if (ModuleMainForm.IsScriptEngineView)
                e.CanExecute = (ModuleMainForm.ActiveScriptEnginesView != null && ModuleMainForm.ActiveScriptEnginesView.SelectedTasks != null && ModuleMainForm.ActiveScriptEnginesView.SelectedTasks.Count == 1 && !string.IsNullOrEmpty(ModuleMainForm.ActiveScriptEnginesView.SelectedTasks[0].ScriptName));
        }

        /// <summary>
        /// The toggle's checked state shows whether the active view's locator is already a default.
        /// The command stays enabled in both cases so that it can add or remove it. A missing dock
        /// window, a missing or empty description, or a non-locator description disables it.
        /// </summary>
        void OnCanMakeCurrentViewDefault(object sender, CanExecuteRoutedEventArgs e)
        {
            var value = e.Parameter as IButtonCommandParameter;
            var activePlayerView = ModuleMainForm.ActivePlayerView;
            if (activePlayerView != null && activePlayerView.ParentDockWindow != null && activePlayerView.ParentDockWindow.Description != null)
            {
                var desc = activePlayerView.ParentDockWindow.Description;
                if (string.IsNullOrEmpty(desc))
                {
                    e.CanExecute = false;
                    return;
                }
                // Only data-server locators, which start with "||", can become default views. Disk
                // files and unsaved views are refused.
                if (!desc.StartsWith("||"))
                {
                    e.CanExecute = false;
                    return;
                }
                if (_modelDefaultViews.IsADefaultPath(desc))
                {
                    if (value != null)
                        value.IsChecked = true;
                }
                else
                {
                    if (value != null)
                        value.IsChecked = false;
                }
            }
            else
            {
                if (value != null)
                    value.ValueChanged = true;
                e.CanExecute = false;
                return;
            }
            if (value != null)
                value.ValueChanged = true;
            e.CanExecute = true;
        }

        /// <summary>
        /// Shared by both commands: ActivateTask passes true and DeactivateTask passes false. The
        /// task grid is refreshed afterwards so that the new states show.
        /// </summary>
        void OnExecuteActivateDeactivateTask(object sender, ExecutedRoutedEventArgs e)
        {
 		    if (ModuleMainForm == null || ModuleMainForm.IsTasksView )
                return;
            if ( ModuleMainForm.IsPlayerView)
            {
                var view = ModuleMainForm.ActivePlayerView;
                if ( view != null)
                    view.ActivateDeactivateSelectedTask( e.Command.Equals(PlayerCommands.ActivateTask));
                view.UpdateSelectedPlayerTaskGridView();
            }
            else if ( ModuleMainForm.IsScriptEngineView)
            {
                var view = ModuleMainForm.ActiveScriptEnginesView;
                if (view != null)
                    view.ActivateDeactivateSelectedTask(e.Command.Equals(PlayerCommands.ActivateTask));
                view.UpdateSelectedItemsTaskGridView();
            }
        }

        /// <summary>
        /// Sends the command to the player or engine assignment flow, depending on which view kind
        /// is active.
        /// </summary>
        void OnExecuteAssignTasks(object sender, ExecutedRoutedEventArgs e)
        {
            if ( ModuleMainForm.IsPlayerView)
                AssignPlayerTasks();
            else if ( ModuleMainForm.IsScriptEngineView)
                AssignScriptEngineTasks();
        }

        void OnExecuteBrowseToSelectDefaultViews(object sender, ExecutedRoutedEventArgs e)
        {
            AddNewDefaultViews();
        }

        /// <summary>
        /// Acts on the tasks view selection. After confirmation the tasks are deleted from the data
        /// server and from every player and engine that references them.
        /// </summary>
        void OnExecuteDeleteTask(object sender, ExecutedRoutedEventArgs e)
        {
            if (ModuleMainForm != null && ModuleMainForm.IsTasksView && ModuleMainForm.ActiveTasksView.SelectedTasks.Count > 0)
                DeleteSelectedTaskFromDataServerAndAllPlayers(ModuleMainForm.ActiveTasksView.SelectedTasks);
        }

        void OnExecuteDisplayScriptLog(object sender, ExecutedRoutedEventArgs e)
        {
            if (ModuleMainForm != null)
            {
                PreviewState state;
                if ( ModuleMainForm.IsPlayerView)
                {
                    state = ModuleMainForm.ActivePlayerView.State;
                    // Toggles the log preview: any state other than Log goes to Log, and Log goes
                    // back to Data.
                    if ( state != PreviewState.Log)
                        ModuleMainForm.ActivePlayerView.State = PreviewState.Log;
                    else
                        ModuleMainForm.ActivePlayerView.State = PreviewState.Data;
                }
                else if ( ModuleMainForm.IsScriptEngineView)
                {
                    state = ModuleMainForm.ActiveScriptEnginesView.State;
                    if (state != PreviewState.Log)
                        ModuleMainForm.ActiveScriptEnginesView.State = PreviewState.Log;
                    else
                        ModuleMainForm.ActiveScriptEnginesView.State = PreviewState.Data;
                }
                e.Handled = true;
            }
        }

        void OnExecuteMakeCurrentViewDefault( object sender, ExecutedRoutedEventArgs e)
        {
            var activePlayerView = ModuleMainForm.ActivePlayerView;
            if (activePlayerView != null && activePlayerView.ParentDockWindow != null && activePlayerView.ParentDockWindow.Description != null)
            { 
                var desc = activePlayerView.ParentDockWindow.Description;
                // Toggles the active view in or out of the default list and saves it immediately,
                // outside the Options apply/cancel flow.
                if ( string.IsNullOrEmpty( desc ) || !desc.StartsWith("||"))
                {
                    return;
                }
                if ( _modelDefaultViews != null )
                {
                    if ( !_modelDefaultViews.IsADefaultPath( desc ))
                    {
                        _modelDefaultViews.AddNewItem(desc);
                    }
                    else
                    {
                        _modelDefaultViews.RemoveItem(desc);
                    }
                    _modelDefaultViews.Save();
                }
            }
        }

        /// <summary>
        /// Opens an extra unfiltered players view, but only while a players view is already active.
        /// </summary>
        void OnExecuteNew(object sender, ExecutedRoutedEventArgs e)
        {
            if (ModuleMainForm.ActivePlayerView != null)
                ModuleMainForm.AddNewUnfilteredPlayerView();
        }

        /// <summary>
        /// Opens an empty task window for creating a task. Any exception from the dialog is
        /// ignored.
        /// </summary>
        void OnExecuteNewTask(object sender, ExecutedRoutedEventArgs e)
        {
            var dialog = new TaskWindow(Host.ApplicationMainForm, this, LocalServer, DataServer, true, string.Empty, string.Empty);

            try
            {
                dialog.ShowDialog();
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// A string parameter opens that single path. Without one, the open-views dialog is shown
        /// and each chosen path is loaded.
        /// </summary>
        void OnExecuteOpen(object sender, ExecutedRoutedEventArgs e)
        {
            var pathToSelected = e.Parameter as string;
            if (!string.IsNullOrEmpty(pathToSelected))
            {
                // Leading "*" characters are stripped before the path is classified as a locator
                // or a disk path.
                LoadPlayerViewFromUnknownPath(pathToSelected.TrimStart(new char[]{'*'}));
            }
            else LoadPlayerViews();
        }

        /// <summary>
        /// Removes the selected tasks only from the selected players or engines, whereas
        /// DeleteTaskFromDataServer clears them from all of them. The task list is copied first, so
        /// later changes to the selection do not affect the loop.
        /// </summary>
        void OnExecuteRemoveTask(object sender, ExecutedRoutedEventArgs e)
        {
            if ( !LocalServer.IsDataServerConnected || ModuleMainForm == null || ModuleMainForm.IsTasksView)
                return;

            if ( ModuleMainForm.IsPlayerView)
            {
                var view = ModuleMainForm.ActivePlayerView;
                if (view != null)
                {
                    if (view.SelectedTasks.Count > 0 && view.SelectedPlayers.Count > 0)
                    {
                        var tasks = view.SelectedTasks.ToList();
                        foreach (var player in view.SelectedPlayers)
                        {
                            DeleteTasksFromPlayer( player, tasks);
                        }
                    }
                }
            }
            else if ( ModuleMainForm.IsScriptEngineView)
            {
                var view = ModuleMainForm.ActiveScriptEnginesView;
                if (view != null)
                {
                    if (view.SelectedTasks.Count > 0 && view.SelectedScriptEngines.Count > 0 && AllScriptEnginesUseExternalTasks( view.SelectedScriptEngines))
                    {
                        var tasks = view.SelectedTasks.ToList();
                        foreach (var engine in view.SelectedScriptEngines)
                        {
                            DeleteTasksFromScriptEngine( engine, tasks);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Confirms with No as the default button, then asks each selected engine to restart. The
        /// event is marked handled even when the user declines.
        /// </summary>
        void OnExecuteRestartScriptEngine(object sender, ExecutedRoutedEventArgs e)
        {
            if (ModuleMainForm != null)
            { 
                if (ModuleMainForm.IsScriptEngineView && (AllSelectedAreConnected()))
                {
                    // Two line breaks separate the warning from the prompt.
                    string message = string.Format("{0}{1}{2}", Resources.RestartWarning, Environment.NewLine + Environment.NewLine, Resources.RestartWarningPrompt);
                    var caption = Resources.RestartScriptEngine;

                    var result = System.Windows.Forms.MessageBox.Show(message, caption,
                                    System.Windows.Forms.MessageBoxButtons.YesNo,
                                    System.Windows.Forms.MessageBoxIcon.Exclamation,
                                    System.Windows.Forms.MessageBoxDefaultButton.Button2);
                    if (result == System.Windows.Forms.DialogResult.Yes)
                    {
                        foreach (var engine in ModuleMainForm.SelectedScriptEngines)
                            engine.RestartScriptEngine();
                    }
                }
                e.Handled = true;
            }

        }

        /// <summary>
        /// Runs the first selected task on the current selection. Engines must also pass the
        /// version check. An empty selection sends nothing, but the event is still handled.
        /// </summary>
        void OnExecuteRunScript(object sender, ExecutedRoutedEventArgs e)
        {
            if (!LocalServer.IsDataServerConnected || ModuleMainForm == null || ModuleMainForm.IsTasksView)
                return;

            if (ModuleMainForm.IsPlayerView && ModuleMainForm.ActivePlayerView != null)
            {
                if (ModuleMainForm.ActivePlayerView.SelectedPlayers.Count > 0)
                    RunTaskOnSelectedPlayers();
                e.Handled = true;
            }
            else if (ModuleMainForm.IsScriptEngineView && ModuleMainForm.ActiveScriptEnginesView != null)
            {
                if (ModuleMainForm.ActiveScriptEnginesView.SelectedScriptEngines.Count > 0 && AllScriptEnginesUseExternalTasks( ModuleMainForm.ActiveScriptEnginesView.SelectedScriptEngines))
                    RunTaskOnSelectedScriptEngines();
                e.Handled = true;
            }
        } 

        /// <summary>
        /// Sets ScriptTaskExecutionEnabled on every selected engine: true for Enable and false for
        /// Disable. Nothing changes when the selection fails the version check.
        /// </summary>
        void OnExecuteScriptEngineEnableDisable(object sender, ExecutedRoutedEventArgs e)
        {
            if (ModuleMainForm != null)
            {
                if (ModuleMainForm.IsScriptEngineView && AllScriptEnginesUseExternalTasks( ModuleMainForm.ActiveScriptEnginesView.SelectedScriptEngines))
                {
                    bool enabled = e.Command.Equals( PlayerCommands.Enable);
                    foreach (var engine in ModuleMainForm.SelectedScriptEngines)
                        engine.ScriptTaskExecutionEnabled = enabled;
                }
                e.Handled = true;
            }
        }
        
        void OnExecuteViewAssignedTasks(object sender, ExecutedRoutedEventArgs e)
        {
            PreviewState state;
            if (ModuleMainForm.IsPlayerView && ModuleMainForm.ActivePlayerView != null)
            {
                state = ModuleMainForm.ActivePlayerView.State;
                // Toggles between the task preview and the data preview. When starting from Log,
                // it goes to Task.
                if (state != PreviewState.Task)
                    ModuleMainForm.ActivePlayerView.State = PreviewState.Task;
                else
                    ModuleMainForm.ActivePlayerView.State = PreviewState.Data;
                e.Handled = true;
            }
            else if (ModuleMainForm.IsScriptEngineView && ModuleMainForm.ActiveScriptEnginesView != null)
            {
                state = ModuleMainForm.ActiveScriptEnginesView.State;
                if (state != PreviewState.Task)
                {
                    // When switching to the task preview, the view is set to Data first and then
                    // to Task. This way the view always goes through the same Data-to-Task
                    // transition, even when it starts from Log.
                    ModuleMainForm.ActiveScriptEnginesView.State = PreviewState.Data;
                    ModuleMainForm.ActiveScriptEnginesView.State = PreviewState.Task;
                }
                else
                    ModuleMainForm.ActiveScriptEnginesView.State = PreviewState.Data;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Resolves the selected task's script locator. An already valid pointer opens the preview
        /// at once, and otherwise the preview opens when the pointer resolves.
        /// </summary>
        void OnExecuteViewScript(object sender, ExecutedRoutedEventArgs e)
        {
            var scriptLocatorString = GetSelectedScriptLocator();
            if (!string.IsNullOrEmpty(scriptLocatorString))
            {
                var pointer = DataServer.ResolvePointer(scriptLocatorString);
                if (pointer.IsValid)
                    ScriptForViewResolved(pointer);
                else
                    pointer.PointerResolved += ScriptLocatorPointer_PointerResolved;
            }
        }

        /// <summary>
        /// Same resolve-now-or-later pattern as OnExecuteViewScript, but through _remoteConnection.
        /// The item's data type decides which host module opens it.
        /// </summary>
        void OpenInModule(ScriptTask script)
        {
            var itemLocator = script.ScriptName;
            var pointer = _remoteConnection.ResolvePointer(itemLocator);
            if (pointer.IsValid)
                OpenInModuleItemResolved(pointer);
            else
                pointer.PointerResolved += OpenInModulePointer_PointerResolved;
        }

        void OpenInModuleItemResolved(BackboneDataPointer pointer)
        {
            BackboneDataItem item = _remoteConnection[pointer] as BackboneDataItem;
            if (item != null)
            {
                // Each supported data type is handed to the host module that edits it. Any other
                // type does nothing.
                if (item.DataType == BackboneDataType.ScriptDataType)
                    HostExtras.Select("Script Editor", pointer.FullPath);
                else if (item.DataType == BackboneDataType.ScheduleDataType)
                    HostExtras.Select("Schedule Builder", pointer.FullPath);
                else if (item.DataType == BackboneDataType.PlaylistDataType)
                    HostExtras.Select("Playlist Builder", pointer.FullPath);
            }
        }

        /// <summary>
        /// One-shot handler. OpenInModuleItemResolved runs whatever the resolve outcome was, and it
        /// does nothing when the lookup yields no data item.
        /// </summary>
        void OpenInModulePointer_PointerResolved(object sender, PointerResolvedEventArgs e)
        {
            var pointer = sender as BackboneDataPointer;
            if (pointer != null)
            {
                pointer.PointerResolved -= OpenInModulePointer_PointerResolved;
                OpenInModuleItemResolved(pointer);
            }
        }
        /// <summary>
        /// Both branches confirm with No as the default button. Only a Yes answer purges anything.
        /// </summary>
        void PurgeScriptLogs()
        {
            string caption;
            string prompt;
            var playersView = ModuleMainForm.ActivePlayerView;
            // A players view with a selection takes priority. Otherwise the prompt and action
            // apply to the selected script engines.
            if ( playersView != null && playersView.SelectedPlayers.Count > 0 )
            {
                prompt = String.Format( "{0} {1}", PlayerViewResources.Warning, PlayerViewResources.PurgeSelectedPlayersScriptLogs);
                caption = PlayerViewResources.PurgePlayerScriptLogs;

                var result = System.Windows.Forms.MessageBox.Show( prompt, caption,
                                   System.Windows.Forms.MessageBoxButtons.YesNo,
                                   System.Windows.Forms.MessageBoxIcon.Exclamation,
                                   System.Windows.Forms.MessageBoxDefaultButton.Button2);
                if (result == System.Windows.Forms.DialogResult.Yes)
                {
                    foreach ( var player in ModuleMainForm.SelectedPlayers.ToList())
                    {
                        // Players reporting "false" are skipped. The selection is copied first, so
                        // the loop is not affected by later changes to it.
                        if (string.Compare(player.Connected, "false", StringComparison.OrdinalIgnoreCase) != 0)
                            player.PurgeScriptLogs();
                    }
                }
            }
            else
            {
                prompt = String.Format("{0} {1}", PlayerViewResources.Warning, PlayerViewResources.PurgeSelectedScriptEngineScriptLogs);
                caption = PlayerViewResources.PurgeScriptEngineLogs;

                var result = System.Windows.Forms.MessageBox.Show( prompt, caption,
                                   System.Windows.Forms.MessageBoxButtons.YesNo,
                                   System.Windows.Forms.MessageBoxIcon.Exclamation,
                                   System.Windows.Forms.MessageBoxDefaultButton.Button2);
                if (result == System.Windows.Forms.DialogResult.Yes)
                {
                    foreach ( var engine in ModuleMainForm.SelectedScriptEngines.ToList())
                    {
                        if (string.Compare(engine.Connected, "false", StringComparison.OrdinalIgnoreCase) != 0)
                            engine.PurgeScriptLogs();
                    }
                }
            }
        }

        void RefreshDefaultViewsModel()
        {
            if ( _modelDefaultViews != null)
            {
                _modelDefaultViews.CancelCommand.Execute(null);
            }
        }

        void RunTaskOnSelectedPlayers()
        {
            if (LocalServer.IsDataServerConnected)
            {
                var playersView = ModuleMainForm.ActivePlayerView;
                if (playersView != null && playersView.HasSelectedTasks)
                {
                    // Only the first selected task is run, even when several are selected.
                    var task = playersView.SelectedTasks[0];
                    if (task != null && !string.IsNullOrEmpty(task.ScriptName))
                    {
                        // The prompt is formatted with the UI culture and names the task. No is
                        // the default button, so pressing Enter declines.
                        string message = string.Format( CultureManager.UICulture, Resources.ExecutePlayersAsk, task.TaskName);
                        var result = System.Windows.Forms.MessageBox.Show(message,
                                       Resources.ExecuteTaskScriptTitle,
                                       System.Windows.Forms.MessageBoxButtons.YesNo,
                                       System.Windows.Forms.MessageBoxIcon.Question,
                                       System.Windows.Forms.MessageBoxDefaultButton.Button2);
                        if (result != System.Windows.Forms.DialogResult.Yes)
                            return;
                        var changedItem = string.Empty;
                        // Value-changed tasks ask for the changed item first (the mode itself is
                        // compared: its text may be any of that value's names). Cancelling that
                        // dialog aborts the run without sending anything.
                        if (task.RunMode == ScriptRunMode.ValueChanged)
                        {
                            var valueChangedDialog = new ValueChangedManualRunRequestWindow(LocalServer, DataServer)
                              {
                                  Owner = Host.ApplicationMainForm,
                                  TaskName = task.TaskName
                              };
                            var dialogResult = valueChangedDialog.ShowDialog();
                            // GetValueOrDefault is false for both null and false, so only an
                            // explicit OK continues.
                            if ( dialogResult.GetValueOrDefault() && dialogResult.HasValue)
                                changedItem = valueChangedDialog.ChangedItem;
                            else
                                return;
                        }
                        // The command is built once and sent to every selected player whose
                        // Connected text is not "false".
                        var taskXml = task.AsXmlRunCommand(changedItem);
                        foreach( var player in playersView.SelectedPlayers)
                        {
                            if (string.Compare(player.Connected, "false", StringComparison.OrdinalIgnoreCase) != 0)
                                player.RunScript(taskXml);
                        }
                    }
                }
            }
            else
                System.Windows.Forms.MessageBox.Show(@"DataServer is not connected", @"Connection", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Engine version of RunTaskOnSelectedPlayers. It uses the same confirm-then-changed-item
        /// order, runs only the first selected task, and shows the same fallback message when the
        /// data server is down.
        /// </summary>
        void RunTaskOnSelectedScriptEngines()
        {
            if (LocalServer.IsDataServerConnected)
            {
                var engineView = ModuleMainForm.ActiveScriptEnginesView;
                if (engineView != null && engineView.HasSelectedTasks)
                {
                    var task = engineView.SelectedTasks[0];
                    if (task != null && !string.IsNullOrEmpty(task.ScriptName))
                    {
                        string message = string.Format(CultureManager.UICulture, Resources.ExecuteScriptEnginesAsk, task.TaskName);
                        var result = System.Windows.Forms.MessageBox.Show(message,
                                       Resources.ExecuteTaskScriptTitle,
                                       System.Windows.Forms.MessageBoxButtons.YesNo,
                                       System.Windows.Forms.MessageBoxIcon.Question,
                                       System.Windows.Forms.MessageBoxDefaultButton.Button2);
                        if (result != System.Windows.Forms.DialogResult.Yes)
                            return;
                        var changedItem = string.Empty;
                        if (task.RunMode == ScriptRunMode.ValueChanged)
                        {
                            var valueChangedDialog = new ValueChangedManualRunRequestWindow(LocalServer, DataServer)
                            {
                                Owner = Host.ApplicationMainForm,
                                TaskName = task.TaskName
                            };
                            var dialogResult = valueChangedDialog.ShowDialog();
                            if (dialogResult.GetValueOrDefault() && dialogResult.HasValue)
                                changedItem = valueChangedDialog.ChangedItem;
                            else
                                return;
                        }
                        // Same rule as for players: one command is built and sent to each engine
                        // not reporting "false".
                        var taskXml = task.AsXmlRunCommand(changedItem);
                        foreach (var engine in engineView.SelectedScriptEngines)
                        {
                            if (string.Compare(engine.Connected, "false", StringComparison.OrdinalIgnoreCase) != 0)
                                engine.RunScript(taskXml);
                        }
                    }
                }
            }
            else
                System.Windows.Forms.MessageBox.Show(@"DataServer is not connected", @"Connection", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
        }

        void SaveDefaultViewsChanges()
        {
            if ( _modelDefaultViews != null)
            {
                _modelDefaultViews.SaveCommand.Execute(null);
            }
        }

        /// <summary>
        /// Null or invalid pointers return at once. The preview is modal and owned by the window
        /// that contains the host's main form.
        /// </summary>
        void ScriptForViewResolved(BackboneDataPointer pointer)
        {
            if (pointer == null || !pointer.IsValid)
                return;

            var item = DataServer[pointer] as BackboneDataItem;

            if (item != null)
            {
                // A script item with null or empty text opens no preview.
                var scriptText = DataServer[pointer].Value as string;
                if (!string.IsNullOrEmpty(scriptText))
                {
                    var script = new ScriptItemDecorator(item);

                    var previewWnd = new ScriptPreviewWindow
                    {
                        Owner = Window.GetWindow(Host.ApplicationMainForm),
                        ScriptItem = script
                        
                    };
                    previewWnd.ShowDialog();
                }
            }
        }

        /// <summary>
        /// One-shot handler. A failed resolve shows a not-found message that names the unresolved
        /// path.
        /// </summary>
        void ScriptLocatorPointer_PointerResolved(object sender, PointerResolvedEventArgs e)
        {
            var pointer = sender as BackboneDataPointer;
            if (pointer != null)
            {
                pointer.PointerResolved -= ScriptLocatorPointer_PointerResolved;

                if (e.Successful)
                {
                    ScriptForViewResolved(pointer);
                }
                else
                    MessageBox.Show(string.Format(Resources.ScriptNotFound, pointer.FullPath), Resources.ViewScript);
            }
        }

        /// <summary>
        /// True when at least one selected engine (or player, outside the engines view) has task
        /// execution enabled. The run-once gate uses it so that a run can reach at least one
        /// target.
        /// </summary>
        private bool SelectedCanRunTasks()
        {
            if ( ModuleMainForm != null )
            { 
                if ( ModuleMainForm.IsScriptEngineView )
                    return ModuleMainForm.IsScriptEngineView && ModuleMainForm.ActiveScriptEnginesView != null && ModuleMainForm.ActiveScriptEnginesView.SelectedScriptEngines.Count > 0 && ModuleMainForm.SelectedScriptEngines.Any(p => p.ScriptTaskExecutionEnabled);
                return ModuleMainForm.IsPlayerView && ModuleMainForm.ActivePlayerView != null && ModuleMainForm.ActivePlayerView.SelectedPlayers.Count > 0 && ModuleMainForm.SelectedPlayers.Any(p => p.ScriptTaskExecutionEnabled);
            }
            return false;
        }

        List<ScriptTask> SelectScriptTasks( LocalBackboneServer localServer)
        {
            var selectedTasks = new List<ScriptTask>();

            var items = new List<ScriptTask>();
            // All known script tasks are copied into a list that the selection dialog can take.
            foreach( var i in DataServerScriptTasks.AllScriptTasks())
                items.Add(i);

            // Returns null when the dialog is cancelled. A confirmed but empty selection returns
            // an empty list, which adds nothing.
            if (_dialogs.SelectTasks( items, localServer, out selectedTasks, SourceModule.ScriptManager))
            {
                return selectedTasks;
                
            }

            return null;
        }

        /// <summary>
        /// Creates the default-views model on a settings store keyed by module name, gives it the
        /// browse and add commands, and attaches it to the options form. Reading OptionsContent
        /// above creates the options form if needed, so _moduleOptions is set before the last call.
        /// </summary>
        void SetupDefaultViewsDataContext()
        {
            if ( LocalServer != null && OptionsContent != null)
            {
                var moduleName = ApplicationName;
                var dataStore = new ModuleDefaultViewsSettingsData( LocalServer, moduleName);
                _modelDefaultViews = new ModuleDefaultViewsModel( dataStore);

                _modelDefaultViews.BrowseToSelectDefaultViewsCommand = PlayerCommands.BrowseToSelectDefaultViews;
                _modelDefaultViews.AddNewViewsCommand = PlayerCommands.AddCurrentViewToDefaults;

                _moduleOptions.SetModelForDefaultViews( _modelDefaultViews);
            }
        }

        /// <summary>
        /// Example: defaults A and B with a locator startup item S give the wait list B, A, S. The
        /// not-resolved list becomes B, A, and S is the view to select. All three go into the batch
        /// resolve.
        /// </summary>
        void SetupDefaultViewsToBeLoaded()
        {
            if ( _modelDefaultViews != null && _modelDefaultViews.ItemList != null)
            {
                foreach (var item in _modelDefaultViews.ItemList)
                {
                    if ( item != null && !string.IsNullOrEmpty(item.ViewFullPath))
                    {
                        // Each item is inserted at the front, which reverses the order of the
                        // model. Items A, B, C become the wait list C, B, A, so A, the first
                        // default, ends up last and is the one chosen below.
                        _defaultViewsWaitList.Insert(0, item.ViewFullPath);
                    }
                }
            }

            // Snapshot of the default views taken before the startup item is added. Only these
            // paths are tracked as not yet resolved.
            _viewsNotResolvedList.AddRange( _defaultViewsWaitList);

            // Temporary patch to work around how we load default views because unlike other modules we dont wait for server data to load before initilizing the program
            if (!string.IsNullOrEmpty(StartupItemPath))
            {
                // A locator startup path joins the batch resolve unless it is already a default
                // (matched ignoring case). Either way it becomes the view to select.
                if (!_defaultViewsWaitList.Contains(StartupItemPath, StringComparer.OrdinalIgnoreCase) && LocatorTokenizer.IsLocator(StartupItemPath))
                {
                    _defaultViewsWaitList.Add(StartupItemPath);
                }

                // The startup item overrides the default view to be selected
                _defaultViewToBeSelected = StartupItemPath;
            }

            // A startup path that is not a locator is treated as a disk file and loaded
            // immediately, without waiting for the data server.
            if (!string.IsNullOrEmpty(StartupItemPath) && !LocatorTokenizer.IsLocator(StartupItemPath))
            {
                // Load this startup item
                LoadPlayerViewFromUnknownPath(StartupItemPath);
            }

            // The batch resolve runs only when there is at least one path. An empty list never
            // reaches the remote connection.
            if ( _defaultViewsWaitList.Count > 0 )
            {
                if (string.IsNullOrEmpty(_defaultViewToBeSelected))
                {
                    // Without a startup item, the last entry is selected. Because of the reversed
                    // insert, that is the first default view in the model.
                    _defaultViewToBeSelected = _defaultViewsWaitList[_defaultViewsWaitList.Count - 1];
                }

                DefaultViewsBatchResolve();
            }
        }

        static bool SomeTasksAreActivated(List<ScriptTask> selectedTasks)
        {
            // Mixed counts as both activated and disabled, so a Mixed selection enables both
            // Activate and Deactivate.
            return (selectedTasks.Any( s => s.ActiveState == TaskActiveState.True || s.ActiveState == TaskActiveState.TrueFalse) );
        }

        /// <summary>
        /// Inactive or mixed tasks count as disabled, so such a selection makes Activate available.
        /// </summary>
        static bool SomeTasksAreDisabled( List<ScriptTask> selectedTasks)
        {
            return ( selectedTasks.Any( s => s.ActiveState == TaskActiveState.False || s.ActiveState == TaskActiveState.TrueFalse ) );
        }

        /// <summary>
        /// Closes the startup tab through its description, then selects the target view unless the
        /// view that just resolved is that target, compared ignoring case. The isValid argument is
        /// not read here.
        /// </summary>
        void SwitchViewIfNeeded(string lastViewThatHasFocus, bool isValid)
        {
            
            ModuleMainForm.CloseStartupTabWindowBasedDescription();
            // Startup item is now a default view we make sure we dont double load the same item if by chance it is in the default view list
            if (String.Compare(lastViewThatHasFocus, _defaultViewToBeSelected, StringComparison.OrdinalIgnoreCase) != 0)
            {
                ModuleMainForm.SelectPlayerView(_defaultViewToBeSelected);
            }
        }

        void SyncTimerEvent(object sender, ModuleEventArgs e)
        {
            if (ModuleMainForm != null)
            {
                // The scripting status item is refreshed only on every sixth sync tick: counts 0,
                // 6, 12, and so on.
                if (Properties.SyncCount%6 == 0)
                {
                    if (_remoteConnection != null)
                        _remoteConnection.UpdateScriptingStatusRequestDataItemValue();
                }
            }
        }

        // Functional helpers
        void UpdateResolvedList(string path, bool isValid)
        {
            // Example: wait list B, A, S with target S. If S fails, it is removed and the target
            // becomes B, and StartupItemPath, which was S, becomes B as well.
            string foundItem;
            if (_viewsNotResolvedList != null)
            {
                // Matching here and below ignores case, in line with how paths are compared
                // elsewhere in this class.
                foundItem = _viewsNotResolvedList.Find(s => (String.Compare(path, s, StringComparison.OrdinalIgnoreCase) == 0));
                if (foundItem != null)
                {
                    _viewsNotResolvedList.Remove(foundItem);
                }
            }
            if (_defaultViewsWaitList != null)
            {
                foundItem = _defaultViewsWaitList.Find(s => (String.Compare(path, s, StringComparison.OrdinalIgnoreCase) == 0));
                // Only invalid paths leave the wait list. If the removed path was the one to
                // select, selection moves to the front entry of the remaining list.
                // StartupItemPath follows it when it was empty or equal to the removed path.
                if (foundItem != null && !isValid)
                {
                    _defaultViewsWaitList.Remove(foundItem);
                    if (string.Compare(_defaultViewToBeSelected, path, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (_defaultViewsWaitList.Count > 0)
                        {
                            _defaultViewToBeSelected = _defaultViewsWaitList[0];
                            if (string.IsNullOrEmpty(StartupItemPath) || string.Compare(StartupItemPath, path, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                StartupItemPath = _defaultViewToBeSelected;
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region External Properties

        /// <summary>
        /// The same object as _remoteConnection. It is null until LocalServer_Initialized connects,
        /// so callers that use it before then have no connection to work with.
        /// </summary>
        public BackboneConnection DataServer
        {
            get { return _remoteConnection; }
        }

        /// <summary>
        /// Set in InitializeBackbone on every Activate, and shut down in Deactivate.
        /// </summary>
        public LocalBackboneServer LocalServer { get; set; }

        /// <summary>
        /// Created on first read, so it is never null. ProcessDynamicListApplications adds to it,
        /// and the removal handlers dispose each wrapper they remove.
        /// </summary>
        public ObservableCollection<PlayerFolder> Players
        {
	        get
	        {
	        	if (_players == null) _players = new ObservableCollection<PlayerFolder>();
	        	return _players;
	        }
        }

        public ObservableCollection<MoxieFolderItem> ScriptEngines
        {
	        get
	        {
	        	if (_scriptEngines == null) _scriptEngines = new ObservableCollection<MoxieFolderItem>();
	        	return _scriptEngines;
	        }
        }

        #endregion

        #region External Actions

        public static bool IsFolderAPlayer(BackboneDataFolder dataFolder)
        {
            MetaDataField metaField;
            if (dataFolder.SystemMetadata.TryGetValue("ApplicationType", out metaField))
            {
                // A folder counts as a player only when its ApplicationType metadata holds a Guid
                // equal to the player application Guid. Missing metadata, or a value that is not a
                // Guid, gives false.
                return (metaField.Value is Guid && (Guid) metaField.Value == PlayerCommon.PlayerApplicationGuid);
            }

            return false;
        }


        public static bool IsFolderAScriptEngine(BackboneDataFolder dataFolder)
        {
            MetaDataField metaField;
            if (dataFolder.SystemMetadata.TryGetValue("ApplicationType", out metaField))
            {
                // Same test as IsFolderAPlayer, against a fixed application-type Guid.
                return (metaField.Value is Guid && (Guid) metaField.Value == new Guid("FAA6B876-50F1-40ec-9D90-C070E0BD5923"));
            }

            return false;
        }


        /// <summary>
        /// Iterates only the script engines. Players are notified through
        /// _LocalServer_IsDataServerConnectedChanged instead.
        /// </summary>
        public void ResetAllPlayerConnectionStates()
        {
            foreach (var ite in ScriptEngines)
                ite.NotifyConnectionState();
        }


        /// <summary>
        /// Keeps Players and ScriptEngines in step with the application dynamic list. A removed
        /// folder disposes its wrapper, and added folders go through
        /// ProcessDynamicListApplications. Reset and other actions change nothing.
        /// </summary>
        void AllApplications_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (BackboneDataFolder item in e.OldItems)
                {
                    if (IsFolderAPlayer(item))
                    {
                        foreach( var p in Players)
                            if ( p.Folder == item)
                        {
                            // The collection is changed while it is being enumerated, so the break
                            // right after Remove is required. Continuing the loop would throw.
                            Players.Remove(p);
                            p.Dispose();
                            break;
                        }
                    }
                    else if (IsFolderAScriptEngine(item))
                    {
                        foreach (var s in ScriptEngines)
                            if (s.Folder == item)
                            {
                                ScriptEngines.Remove(s);
                                s.Dispose();
                                break;
                            }
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Add)
            {
                ProcessDynamicListApplications(e.NewItems);
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
            }
        }

        void DataServer_Initialized()
        {
            // Makes sure the task, engine log and player view folders exist before any default
            // views are resolved or saved.
            _remoteConnection.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.ScriptTasks));
            // From 7.10 forward we will save some items inside the data server
            _remoteConnection.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.ScriptEngineLogs));
            _remoteConnection.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.PlayerViews));

            SetupDefaultViewsToBeLoaded();

            _allApplications = _remoteConnection.GetDynamicList(IdTypeConstant.ApplicationStore);

            ProcessDynamicListApplications(_allApplications.DataFolders);

            // The handler is attached after the initial pass over the list, so the folders already
            // present are processed exactly once, by the call above.
            _allApplications.DataFolders.CollectionChanged += AllApplications_CollectionChanged;

        }

        void DataServer_StateChanged(object sender, StateEventArgs e)
        {
            // The handler is removed before initialization so that DataServer_Initialized runs
            // only once, even if more state changes arrive.
            if (_remoteConnection.State.HasFlag(ConnectionState.Initialized))
            {
                _remoteConnection.StateChanged -= DataServer_StateChanged;
                DataServer_Initialized();
            }
        }

        /// <summary>
        /// Initialized is hooked before StartServer, so LocalServer_Initialized runs even when
        /// initialization is raised during the start. The dialog manager then gets the new server.
        /// </summary>
        void InitializeBackbone()
        {
            LocalServer = new LocalBackboneServer();
            LocalServer.Initialized += LocalServer_Initialized;

            var assembly = Assembly.GetExecutingAssembly();
            LocalServer.StartServer(ScriptModuleApplicationGuid, assembly, ApplicationName, assembly.GetName().Version);

            _dialogs.LocalServer = LocalServer;
        }

        void LocalServer_Initialized(object sender, EventArgs e)
        {
                if (LocalServer.DataServers.Count > 0)
                {
                    LocalServer.IsDataServerConnectedChanged += _LocalServer_IsDataServerConnectedChanged;

                    // Only the first listed data server is connected. When none are listed,
                    // nothing below runs and _remoteConnection stays null.
                    _remoteConnection = LocalServer.Connect(LocalServer.DataServers[0]);

                    _dialogs.Connection = _remoteConnection;

                    _remoteConnection.RemoveApplicationCompleted += _RemoteDataServer_RemoveApplicationCompleted;

                    // The default-views model must exist before DataServer_Initialized, because
                    // SetupDefaultViewsToBeLoaded reads it.
                    SetupDefaultViewsDataContext();

                    // The connection may already be initialized when it is returned. In that case
                    // the setup runs now instead of waiting for a state change that may never
                    // come.
                    if (_remoteConnection.State.HasFlag(ConnectionState.Initialized))
                        DataServer_Initialized();
                    else
                        _remoteConnection.StateChanged += DataServer_StateChanged;

                    //Bad ju-jui.. normally this is done automatically when the properties of a query manager or accessorList change..
                    CommandManager.InvalidateRequerySuggested();
                }
        }

        void ProcessDynamicListApplications(IList applicationFolders)
        {
            if (applicationFolders != null && applicationFolders.Count > 0)
            {
                var threadSleepEvery100 = 0;
                // With more than 5 application folders, each new player or engine gets a cache
                // limit of 100. With 5 or fewer, it gets 500. For example, 3 folders give 500 each
                // and 12 folders give 100 each.
                var fileLimitForCache = applicationFolders.Count > 5 ? 100 : 500;

                // Folders that are neither players nor script engines are skipped. The collections
                // only ever hold those two kinds.
                foreach (BackboneDataFolder applicationFolder in applicationFolders)
                {
                    if (IsFolderAPlayer(applicationFolder))
                    {
                        // A folder that is already wrapped is skipped, so repeated Add
                        // notifications never create a second PlayerFolder for it.
                        if ( !Players.Any(p => p.Folder == applicationFolder) )
                        {
                            // Each wrapper receives the host's current sync count and the cache
                            // limit chosen above.
                            var player = new PlayerFolder(applicationFolder, _remoteConnection, Properties.SyncCount, false, fileLimitForCache);

                            Players.Add(player);
                            if (threadSleepEvery100 > 100)
                            {
                                Thread.Sleep(100);
                                threadSleepEvery100 = 0;
                            }
                        }
                    }
                    else if (IsFolderAScriptEngine(applicationFolder))
                    {
                        if ( !ScriptEngines.Any(p => p.Folder == applicationFolder) )
                        {
                            var scriptEngine = new MoxieFolderItem(applicationFolder,
                                                                    _remoteConnection, KnownMoxieFullTrustApps.KnownMoxieApp.ScriptEngine,
                                                                    Properties.SyncCount, fileLimitForCache);
                            ScriptEngines.Add(scriptEngine);
                            if (threadSleepEvery100 > 100)
                            {
                                Thread.Sleep(100);
                                threadSleepEvery100 = 0;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passes data-server connection changes on: each non-null player and engine re-announces
        /// its connection state, and then the status bar is refreshed.
        /// </summary>
        void _LocalServer_IsDataServerConnectedChanged(object sender, EventArgs e)
        {
            if ( Players != null && Players.Count > 0)
            {
                foreach( var player in Players)
                    if ( player != null)
                    {
                        player.NotifyConnectionState();
                    }
            }
            if ( ScriptEngines != null && ScriptEngines.Count > 0)
            {
                foreach( var player in ScriptEngines)
                    if ( player != null)
                    {
                        player.NotifyConnectionState();
                    }
            }
            if ( ModuleMainForm != null)
                ModuleMainForm.UpdateStatusBar();
        }

        /// <summary>
        /// Runs when removing an application completes. UserState carries the removed application's
        /// Guid, and the first wrapper whose folder pointer has that Guid is removed and disposed.
        /// Leaving the loop right after Remove stops the foreach from continuing over the changed
        /// collection.
        /// </summary>
        void _RemoteDataServer_RemoveApplicationCompleted(object sender, OperationCompletedEventArgs e)
        {
            if (e.UserState == null)
                return;

            var appguid = (Guid) e.UserState;

            foreach (var i in Players)
            {
                if (i.Folder.Pointer.Guid == appguid)
                {
                    Players.Remove(i);
                    i.Dispose();
                    // A match among the players ends the method, so the engines are not searched
                    // for the same Guid.
                    return;
                }
            }
            foreach (var i in ScriptEngines)
            {
                if (i.Folder.Pointer.Guid == appguid)
                {
                    ScriptEngines.Remove(i);
                    i.Dispose();
                    break;
                }
            }
        }




        #region Default View loading

        /// <summary>
        /// Shows the open-views dialog and loads each chosen path through the split between
        /// locators and disk paths.
        /// </summary>
        void LoadPlayerViews()
        {
            string[]argOfFile;
            if ( _dialogs.OpenViews("opensavePlayerScript" , out argOfFile))
            {
                foreach (string path in argOfFile)
                    LoadPlayerViewFromUnknownPath(path);
            }
        }

        bool LoadPlayerViewFromUnknownPath(string path)
        {
            // Locator-shaped paths are loaded from the data server and everything else from disk.
            // The same rule applies to the startup item.
            if (LocatorTokenizer.IsLocator(path))
            {
                return LoadPlayerViewFromBackbone(path);
            }
            else
            {
                return LoadPlayerViewFromFileSystem(path);
            }
        }

        /// <summary>
        /// Each failure (missing file, wrong extension, read error) shows its own message and
        /// returns false. On success the view goes into the recent items under its file name
        /// without the extension, so "Lobby.Playerview" is listed as "Lobby".
        /// </summary>
        bool LoadPlayerViewFromFileSystem(string path)
        {
            if (File.Exists(path))
            {
                var extension = Path.GetExtension(path);
                // The extension match is case-sensitive: only ".Playerview" is accepted from disk.
                if (extension != null && extension.TrimStart(new[] {'.'}) == "Playerview")
                {
                    var name = Path.GetFileNameWithoutExtension(path);
                    string objectData = string.Empty;
                    try
                    {
                        objectData = File.ReadAllText(path);
                    }
                    catch (IOException)
                    {
                        System.Windows.Forms.MessageBox.Show(
                            string.Format(PlayerViewResources.CouldNotOpenThePlayerViewFile0, path),
                            PlayerViewResources.FileLoadError,
                            System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Error);
                        return false;
                    }
                    // An already open view for this path is selected instead of being loaded
                    // again.
                    if (ModuleMainForm.SelectPlayerView(path) || ModuleMainForm.LoadPlayerView(name, path, objectData))
                    {
                        // The path is compared with the startup path ignoring case. A match, or
                        // the one-second Startup window, clears the startup item and closes the
                        // startup tab.
                        if (Startup || (!string.IsNullOrEmpty(StartupItemPath) && (String.Compare(path, StartupItemPath, true) == 0)))
                        {
                            StartupItemPath = string.Empty;
                            ModuleMainForm.CloseStartupTabWindow();
                        }
                        RecentItems.Add(name, path);
                        return true;
                    }
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(
                        string.Format("{0} [{1}] {2}", PlayerViewResources.YourSelection, path,
                                      PlayerViewResources.DoesNotContainValidPlayerViewInformation),
                        PlayerViewResources.InvalidPlayerView,
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(string.Format(PlayerViewResources.CouldNotLocateThePlayerViewFile0, path),
                                     PlayerViewResources.FileLocationError,
                                     System.Windows.Forms.MessageBoxButtons.OK,
                                     System.Windows.Forms.MessageBoxIcon.Error);
            }
            return false;
        }

        /// <summary>
        /// Resolves the locator and hands the pointer on. The result is false whenever the pointer
        /// is not yet valid, even if the view loads later.
        /// </summary>
        bool LoadPlayerViewFromBackbone( string path)
        {
            var pointer = _remoteConnection.ResolvePointer(path);
            return LoadPlayerViewFromPointer(pointer);
        }

        bool LoadPlayerViewFromPointer( BackboneDataPointer pointer )
        {
            if (pointer != null)
            {
                if (pointer.IsValid)
                {
                    BackboneDataItem item = _remoteConnection[pointer] as BackboneDataItem;
                    if (item != null)
                        return LoadPlayerViewFromItem(item);
                    else
                        System.Windows.Forms.MessageBox.Show(string.Format(PlayerViewResources.CouldNotLocateThePlayerViewFile0, pointer.Name),
                                         PlayerViewResources.FileLocationError,
                                         System.Windows.Forms.MessageBoxButtons.OK,
                                         System.Windows.Forms.MessageBoxIcon.Error);
                }
                else
                {
                    // An unresolved pointer retries the load once it resolves. A failed resolve is
                    // dropped silently in PlayerView_PointerResolved.
                    pointer.PointerResolved += PlayerView_PointerResolved;
                }
            }
            return false;
        }

        bool LoadPlayerViewFromItem( BackboneDataItem item)
        {
            if (item != null)
            {
                MetaDataField extensionField;
                // Only items whose Extension metadata is exactly "Playerview" are opened. Any
                // other item shows the invalid-view message.
                if (item.SystemMetadata.TryGetValue("Extension".ToString(), out extensionField) && extensionField.Value as string == "Playerview")
                {
                    // When the cached value is stale, the file is subscribed and the load is
                    // retried from openDataItem_IsValueLatestChanged. This call reports false even
                    // though the view may still open later.
                    if (!item.IsValueLatest)
                    {
                        item.IsValueLatestChanged += openDataItem_IsValueLatestChanged;
                        item.SubscribeToFile();
                        return false;
                    }
                    else
                    {
                        // SelectPlayerView runs first, so a view that is already open is selected
                        // rather than loaded twice. The view text is the item's value read as a
                        // string.
                        if (ModuleMainForm.SelectPlayerView(item.Pointer.FullPath) || ModuleMainForm.LoadPlayerView(item.Name, item.Pointer.FullPath, item.Value as string))
                        {
                            // Unlike the disk path, this also clears DefaultViewStartup and does
                            // not close the startup tab. For default views, SwitchViewIfNeeded
                            // closes it.
                            if (Startup || 
                                ModuleMainForm.DefaultViewStartup ||
                                ( !string.IsNullOrEmpty(StartupItemPath) && (String.Compare(item.Pointer.FullPath, StartupItemPath, true) == 0)))
                            {
                                StartupItemPath = string.Empty;
                                ModuleMainForm.DefaultViewStartup = false;
                            }
                            RecentItems.Add(item.Name, item.Pointer.FullPath);
                            return true;
                        }
                    }
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(
                        string.Format("{0} [{1}] {2}",
                                      PlayerViewResources.YourSelection,
                                      item,
                                      PlayerViewResources.DoesNotContainValidPlayerViewInformation),
                        PlayerViewResources.InvalidPlayerView,
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Error);
                }
            }       
            return false;
        }

        void openDataItem_IsValueLatestChanged(object sender, EventArgs e)
        {
            var pointer = sender as BackboneDataItem;
            if (pointer != null && pointer.IsValueLatest == true)
            {
                // The handler is removed before loading so that one change triggers at most one
                // load. The file subscription is released afterwards.
                pointer.IsValueLatestChanged -= openDataItem_IsValueLatestChanged;
                LoadPlayerViewFromItem(pointer);
                pointer.UnsubscribeToFile();
            }
        }

        void PlayerView_PointerResolved( object sender, PointerResolvedEventArgs e)
        {
            var pointer = sender as BackboneDataPointer;
            if (pointer != null)
            {
                pointer.PointerResolved -= PlayerView_PointerResolved;
                if ( e.Successful )
                    LoadPlayerViewFromPointer( pointer );
            }

        }

        #endregion

        #region Saving


        /// <summary>
        /// The folder must allow new items and the connection must allow append-publish before the
        /// access bits are even examined. Otherwise the result is false.
        /// </summary>
        bool CheckFolderAccess( BackboneConnection backboneConnection, BackboneDataFolder selectedFolder)
        {
            // are we able to write into this folder
            if (BackboneDataPermissions.IsNewItemPermitted(selectedFolder) && backboneConnection.CanAppendPublish(selectedFolder))
            {
                // check that we have write access to this folder
                AccessAttributes accessAttrib;
                MetaDataField systemMetaField;
                if (selectedFolder.SystemMetadata.TryGetValue("AccessAttributes", out systemMetaField) && systemMetaField.DataType == BackboneDataType.AccessAttributesDataType)
                    accessAttrib = (AccessAttributes)systemMetaField.Value;
                else
                    accessAttrib = AccessAttributes.user_mask;

                // Both edit_write and edit_addchilditems must be set; having either one alone is
                // refused. A folder without an AccessAttributes entry of the right type is judged
                // by user_mask.
                return ((accessAttrib & (AccessAttributes.edit_write | AccessAttributes.edit_addchilditems)) == (AccessAttributes.edit_write | AccessAttributes.edit_addchilditems) );
            }

            return false;
        }

        /// <summary>
        /// Save goes through SavePlayerView, which falls back to Save As whenever an in-place save
        /// is not possible.
        /// </summary>
        void ExecuteSave( object sender, ExecutedRoutedEventArgs e)
        {
            var activeView = ModuleMainForm.ActivePlayerView;
            if ( activeView != null )
                SavePlayerView(activeView);
        }

        void ExecuteSaveAs( object sender, ExecutedRoutedEventArgs e)
        {
            var activeView = ModuleMainForm.ActivePlayerView;
            if ( activeView != null )
                SaveAsPlayerView(activeView);

        }

        /// <summary>
        /// After a successful save the view is marked unmodified and records its new location. Its
        /// dock window title and its recent-items entry use the last segment of the saved path.
        /// </summary>
        public bool SaveAsPlayerView( PlayersView view)
        {
            // Every "*" is removed from the description before it is offered as the default save
            // path.
            var path = view.ParentDockWindow.Description.Replace("*","");

            string fileToSaveAs;
            if ( _dialogs.SaveView( "opensavePlayerScript", path, out fileToSaveAs ))
            {
                if (SavePlayerView(fileToSaveAs, view.ToXmlString()))
                {
                    view.Modified = false;
                    view.DataServerItem = fileToSaveAs;

                    // The dock window title is the part after the last "|" of the saved locator.
                    // For "||Data|Views|Lobby" it is "Lobby". A path without "|" keeps its full
                    // text.
                    ModuleMainForm.IdentifyDockWindow(ModuleMainForm.ActiveDockWindow, fileToSaveAs.Substring( fileToSaveAs.LastIndexOf("|", StringComparison.Ordinal )+1), fileToSaveAs);
                    RecentItems.Add(fileToSaveAs.Substring(fileToSaveAs.LastIndexOf("|", StringComparison.Ordinal) + 1), fileToSaveAs);

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Example: "||Data|Views|Lobby" is saved in place when SQL is up. An empty description, or
        /// one like "*Untitled", goes straight to Save As.
        /// </summary>
        public bool SavePlayerView( PlayersView view)
        {
            var value = LocalServer.IsDataServerSqlConnected;
            var sqlIsConnected = DataServerIsConnected() && value != null && value.Value;
            var desc = view.ParentDockWindow.Description;
            // A description that is empty or starts with "*" always goes to Save As. So does a
            // failed save or missing SQL connectivity.
            if (sqlIsConnected && !string.IsNullOrEmpty(desc) && !desc.StartsWith("*") && SavePlayerView(desc, view.ToXmlString()))
            {
                view.Modified = false;
                view.DataServerItem = desc;
                return true;
            }
            return SaveAsPlayerView( view);
        }

        /// <summary>
        /// Returns true only after an existing item's value has been replaced, after a new item has
        /// been appended and its folder published, or after the disk write has completed. Every
        /// other path returns false.
        /// </summary>
        bool SavePlayerView( string filename, string data)
        {
            if (LocatorTokenizer.IsLocator(filename))
            {
                var value = LocalServer.IsDataServerSqlConnected;
                var sqlIsConnected = value != null && value.Value;
                var value1 = LocalServer.IsDataServerFileCacheConnected;
                var cacheIsConnected = value1 != null && value1.Value;
                // Saving to the data server requires the connection plus both SQL and file-cache
                // connectivity. If any of them is missing, false is returned and no message is
                // shown.
                if (_remoteConnection != null && LocalServer.IsDataServerConnected && cacheIsConnected && sqlIsConnected)
                {
                    var pointer = _remoteConnection.ResolvePointer(filename);
                    if (pointer != null && pointer.IsValid)
                    {
                        var existingItem = _remoteConnection[pointer] as BackboneDataItem;
                        // Overwriting is refused for items that have no parent, that sit directly
                        // under the root, or whose parent fails CheckFolderAccess.
                        if (existingItem == null || existingItem.Parent == null || existingItem.Parent == _remoteConnection.Root ||
                            !CheckFolderAccess(_remoteConnection, existingItem.Parent))
                            ShowAccessDeniedMessage(PlayerViewResources.UnableToSaveFileChanges);
                        else
                        {
                            MetaDataField extensionField;
                            // Makes sure the Extension metadata reads "Playerview", updating an
                            // existing entry or adding one. LoadPlayerViewFromItem only accepts
                            // items carrying that value.
                            if (existingItem.SystemMetadata.TryGetValue("Extension", out extensionField))
                                extensionField.Value = "Playerview";
                            else
                                existingItem.SystemMetadata.Add("Extension", new MetaDataField("Extension", "Playerview"));
                            existingItem.DataType = BackboneDataType.PlayerViewDataType;
                            existingItem.Value = data;
                            return true;
                        }
                    }
                    else
                    {
                        var tokens = LocatorTokenizer.Parse(filename);

                        // The last token is the new item's name. Resolving the tokens up to that
                        // index gives its parent folder. For example, "||Data|Views|Lobby" creates
                        // "Lobby" in the "Views" folder.
                        var idx = tokens.Count - 1;
                        // Get the parent of the last token.
                        var pointerFolder = _remoteConnection.ResolveTokens(tokens, idx);
                        if (pointerFolder != null && pointerFolder.IsValid)
                        {
                            var folder = _remoteConnection.GetFolder(pointerFolder);
                            // New items are never created directly under the root or in folders
                            // that fail CheckFolderAccess.
                            if (folder == null || folder == _remoteConnection.Root ||
                                !CheckFolderAccess(_remoteConnection, folder))
                                ShowAccessDeniedMessage(PlayerViewResources.UnableToSaveFileChanges);
                            else
                            {
                                var item = new BackboneDataItem(tokens[idx].Name, data, BackboneDataType.PlayerViewDataType);
                                item.SystemMetadata.Add("Extension", new MetaDataField("Extension", "Playerview"));
                                // The item is appended and then the folder is published, in that
                                // order, so that the new item is part of the publish.
                                _remoteConnection.AppendPublishItem(folder, item);
                                _remoteConnection.PublishFolder(folder);
                                return true;
                            }
                        }
                    }
                }
            }
            else
            {
                try
                {
                    // Disk saves overwrite the file. Access and IO errors show the same message
                    // and return false.
                    File.WriteAllText(filename, data);
                    return true;
                }
                catch (UnauthorizedAccessException)
                {
                    ShowAccessDeniedMessage(PlayerViewResources.UnableToSaveFileChanges);
                }
                catch (IOException)
                {
                    ShowAccessDeniedMessage(PlayerViewResources.UnableToSaveFileChanges);
                }
            }
            return false;
        }

        /// <summary>
        /// Shared warning box for save failures, titled with the access-denied text and showing
        /// only an OK button.
        /// </summary>
        void ShowAccessDeniedMessage(String text)
        {
            System.Windows.Forms.MessageBox.Show(text, PlayerViewResources.AccessDenied,
                                                 System.Windows.Forms.MessageBoxButtons.OK,
                                                 System.Windows.Forms.MessageBoxIcon.Warning);
        }

        #endregion

        #endregion

    }
}
