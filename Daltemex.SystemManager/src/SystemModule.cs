/*
 * Hosts the system manager add-in. Init wires the host lifecycle events, and Activate builds the
 * main form, ribbon, status bar and command bindings, then starts a local backbone server. When
 * the first data server connection reports Initialized, DataServer_Initialized loads the
 * application list into MoxieApps, resolves the global-default data items that feed the options
 * ConfigurationShim, and queues the default views. Those views open in their configured order only
 * after every awaited IsLatest reply has returned. Ribbon commands act on the selection of the
 * active grid, which is either a system tab of MoxieFolderItem applications or a player ID tab of
 * PlayerIDRecord items. Restart, purge and delete share one index, item list and DispatcherTimer
 * and run in batches, while schedules and views are saved to data server locators when possible
 * and otherwise to local files.
 */
namespace Daltemex.SystemManager
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Collections.Specialized;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Text;
	using System.Threading;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Forms;
	using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using DevComponents.WpfRibbon;
    using Infralution.Localization.Wpf;
    using Microsoft.Win32;
	using Daltemex.Common;
	using Daltemex.Configuration;
	using Daltemex.Controls;
	using Daltemex.Controls.Commands;
	using Daltemex.Controls.Dialogs;
	using Daltemex.Controls.ScheduledTransmission;
    using Daltemex.Data;
    using Daltemex.IdType.IdTypeConstants;
    using Daltemex.Module;
	using Daltemex.Moxie.ImageResources;
	using Daltemex.PlayerView.Common;
    using Daltemex.Presentation;
    using Daltemex.SystemManager.Properties;
    using Daltemex.Tasks.Common;

    /// <summary>
	/// SystemModule
	/// </summary>
	public sealed class SystemModule : AddInBase
	{
		#region Fields

		/// <summary>
		/// Both icons stay null until the LargeIcon or SmallIcon getter first runs. The getter then
		/// loads the image once and every later read returns the cached instance.
		/// </summary>
		private BitmapImage _appImage;
		private BitmapImage _appSmallImage;

		// These are the things that get updated by the default views.
		private readonly List<string> _defaultViewsStartOrderList = new List<string>();
		/// <summary>
		/// Holds the default-view paths whose IsLatest reply is still awaited. Paths leave it as
		/// replies arrive or as pointers fail to resolve. When it empties, CheckForLatestComplete
		/// opens the views from _defaultViewsStartOrderList.
		/// </summary>
		private readonly List<string> _defaultViewsWaitList = new List<string>();
		/// <summary>
		/// Set once the wait list has drained, so the ordered load in CheckForLatestComplete
		/// happens at most once per activation even if late replies keep arriving.
		/// </summary>
		private bool _defaultViewsCompleted;
		/// <summary>
		/// Path of the tab to select after default views load. It is the startup locator when one
		/// is given, otherwise the last queued path. UpdateResolvedList moves it to another waiting
		/// view when the chosen one fails to load.
		/// </summary>
		private string _defaultViewToBeSelected;

		// These are the things that we wait on before things can be loaded a non-default view.
		private readonly List<string> _viewsNotResolvedList = new List<string>();

		/// <summary>
		/// The Tasks property hands out this same dictionary instance, so callers read and edit
		/// shared state rather than a copy.
		/// </summary>
		private readonly Dictionary<string, bool> _taskList = new Dictionary<string, bool>();

		/// <summary>
		/// Re-entry guard for ExecuteProperties. It is set for the lifetime of one properties
		/// dialog and cleared in a finally block.
		/// </summary>
		private bool _dialogIsActive;
		/// <summary>
		/// Created anew on every Activate with the host's main form. InitializeBackbone and
		/// LocalServer_Initialized later give it LocalServer and the data server connection, which
		/// its pick and save dialogs use.
		/// </summary>
		private DialogManager _dialogs;

		/// <summary>
		/// Built in SetupDefaultViewsDataContext only after the data server initializes and only
		/// when the options form exists. Until then it is null, so callers test it first.
		/// </summary>
		private ModuleDefaultViewsModel _modelDefaultViews;

		/// <summary>
		/// Created lazily by OptionsContent. Activate reads that property, so the form exists
		/// before the backbone starts.
		/// </summary>
		private OptionsForm _moduleOptions;

		/// <summary>
		/// These four fields form the single shared batch job for restart, purge and delete. The
		/// mode picks the worker that the timer tick calls, the list is a snapshot of the
		/// selection, and the index marks the first item the next batch will process.
		/// </summary>
		private MultiplePlayerTask _multipleApplicationsTaskMode;
		/// <summary>
		/// Non-null only while a batch job still has items left. The CanExecute handlers for
		/// restart, purge and delete test it to block a second job.
		/// </summary>
		private DispatcherTimer _multipleApplicationsTaskTimer;
		private List<MoxieFolderItem> _multiplePlayers;
		private int _multiplePlayersIndex;
		/// <summary>
		/// The pass-phrase view model and its provider are built together in
		/// SetupPassPhraseDataContext. The options Save and Cancel commands drive the model.
		/// </summary>
		private PassPhraseViewModel _passPhraseModel;
		private PassPhraseProviderData _passPhraseProviderData;

		private StatusBarCtrl _statusBarOut;
		private static string _version;

		/// <summary>
		/// Static, so all instances share it. InitializeValidTypes fills it on first use, and
		/// AddApplicationType can extend it later. IsFolderValidType filters application folders
		/// against it.
		/// </summary>
		private static List<Guid> _allValidTypes;
		/// <summary>
		/// The data server's dynamic list of application folders. Its CollectionChanged feeds
		/// additions and removals into MoxieApps.
		/// </summary>
		private BackboneDynamicList _allApplications;
		/// <summary>
		/// Set when an application removal is observed, either from the completion callback or from
		/// the folder list. A delete batch tick runs only after this flag turns true.
		/// </summary>
		private bool _applicationDeletesOccured;

		/// <summary>
		/// True only while ApplyOptions runs. The value-changed and configuration-change handlers
		/// check it and skip reloading the dialog from values the method is itself writing.
		/// </summary>
		private bool _configurationUpdatesUnderway;
		/// <summary>
		/// The _current fields hold the last values loaded from or written to the server.
		/// CancelOptions restores the shim from them, discarding dialog edits.
		/// </summary>
		private string _currentDefaultTransmissionSchedule;
		private bool _currentDefaultTransmissionScheduleEnabled;
		private bool _currentStreamingEnabled;
		private bool _currentSupressStatusUpdates;
		/// <summary>
		/// Global-default data items resolved in DataServer_Initialized. Any of them stays null if
		/// its locator never resolves, so every reader checks for null.
		/// </summary>
		private BackboneDataItem _defaultPlayerContentDataItem;
		private BackboneDataItem _defaultTransmissionScheduleDataItem;
		private BackboneDataItem _defaultTransmissionScheduleEnabledDataItem;
		private ObservableCollection<MoxieFolderItem> _moxieApps;
		private BackboneDataItem _statusUpdatesModeDataItem;
		private BackboneDataItem _streamingEnabledDataItem;
		private BackboneDataItem _studioInactivityRuleDataItem;

		public static readonly string ApplicationName = "System Manager";
		public static readonly Guid BackboneApplicationGuid = new Guid("8FE882DE-D4A8-4F45-ACC5-C9A09CF242B5");
		/// <summary>
		/// Passed to LocalServer.StartServer in InitializeBackbone to identify this module to the
		/// local server.
		/// </summary>
		public static readonly Guid SystemModuleApplicationGuid = new Guid("9040EA8E-EB97-4679-9DBA-7B384AE7ACC1");
		public const string ApplicationMajorVersion = "6";
		/// <summary>
		/// Suggested save name for a schedule that has no storage path yet, returned by
		/// GetNameForSaveAs.
		/// </summary>
		private const string DefaultTransmissionScheduleName = "Transmission Schedule 1";
		/// <summary>
		/// Batch sizes: deletes use MultipleApplicationTaskTaskItemCount, and restarts and purges
		/// use MultiplePlayerTaskItemCount. Each DispatcherTimer tick processes at most one batch.
		/// </summary>
		private const int MultipleApplicationTaskTaskItemCount = 30;
		private const int MultiplePlayerTaskItemCount = 30;
		private const string ClientAttributeName = "client";
		private const string ConfigElementName = "clientconfiguration";
		private const string DataPipeElementName = "datapipe";
		private const string EnabledAttributeName = "enabled";
		private const string ScriptTaskElementName = "task";
		private const string ScriptTaskExecutionElementName = "scripttaskexecution";
		private const string ScriptTaskListElementName = "scripttasklist";
		private const string ScriptTaskPathAttributeName = "path";
		private const string ScriptTaskScriptAttributeName = "script";
		private const string TaskActiveAttributeName = "active";

		#endregion

		#region Nested types

		/// <summary>
		/// The mode of the running batch job. MultipleApplicationsTaskTimer_Tick reads it to choose
		/// between DoPlayerRestart, DoPlayerPurge and DoApplicationDelete.
		/// </summary>
		private enum MultiplePlayerTask
		{
			Restart = 0,
			Purge = 1,
			Delete = 2,
		}

		/// <summary>
		/// Signature used to queue the player ID error message box onto the UI dispatcher with
		/// BeginInvoke.
		/// </summary>
		private delegate void ShowMessageDelegate(string msg);

		#endregion

		#region Properties

		/// <summary>
		/// Comes from localized resources, whereas Name returns the fixed ApplicationName constant
		/// regardless of culture.
		/// </summary>
		public static string Description
		{
			get { return Resources.ManagerDescription; }
		}

		/// <summary>
		/// Set in LocalServer_Initialized to the connection for the first listed data server. It is
		/// null until then, and many handlers check it.
		/// </summary>
		public BackboneConnection DataServer { get; set; }

		/// <summary>
		/// Created in InitializeBackbone during Activate. Deactivate detaches its connection
		/// handler and shuts it down.
		/// </summary>
		public LocalBackboneServer LocalServer { get; set; }

		/// <summary>
		/// Loaded from the DPI-aware image resources on first read and cached in _appImage.
		/// </summary>
		public BitmapImage LargeIcon
		{
			get
			{
				if (_appImage == null)
				{
					_appImage = ImageDpiConverter.GetImageResourse("Common/ModuleImages/SystemManager_Large");
				}

				return _appImage;
			}
		}

		/// <summary>
		/// Created in Activate and set to null in Unloaded. Command handlers dereference it, so
		/// they depend on the module being active.
		/// </summary>
		public MainForm ModuleMainForm { get; private set; }

		/// <summary>
		/// Created on first access, so the getter never returns null.
		/// ProcessDynamicListApplications fills it, and the removal handlers prune and dispose its
		/// entries.
		/// </summary>
		public ObservableCollection<MoxieFolderItem> MoxieApps
		{
			get { return _moxieApps ?? (_moxieApps = new ObservableCollection<MoxieFolderItem>()); }
		}

		public static string Name
		{
			get { return ApplicationName; }
		}

		/// <summary>
		/// Creates the options form on first access with the ModuleMainForm and LocalServer held at
		/// that moment. Activate first reads this property before InitializeBackbone creates a new
		/// LocalServer.
		/// </summary>
		public FrameworkElement OptionsContent
		{
			get
			{
				if (_moduleOptions == null)
				{
					_moduleOptions = new OptionsForm(ModuleMainForm, LocalServer);
				}

				return _moduleOptions;
			}
		}

		/// <summary>
		/// Write-only setters that push text into the three status fields of the shared status bar
		/// control, creating that control first if needed.
		/// </summary>
		public string PlayersStatus1
		{
			set { GetStatusControl().Status1Text = value; }
		}

		public string PlayersStatus2
		{
			set { GetStatusControl().Status2Text = value; }
		}

		public string PlayersStatus3
		{
			set { GetStatusControl().Status3Text = value; }
		}

		/// <summary>
		/// Created in Activate, where its ribbon is handed to the host, and set to null in
		/// Unloaded.
		/// </summary>
		public ModuleRibbonLayout RibbonLayout { get; private set; }

		public BitmapImage SmallIcon
		{
			get
			{
				if (_appSmallImage == null)
				{
					_appSmallImage = ImageDpiConverter.GetImageResourse("Common/ModuleImages/SystemManager_Small");
				}

				return _appSmallImage;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the module is starting up
		/// </summary>
		public bool Startup { get; private set; }

		/// <summary>
		/// Gets or sets the the module startup item by modifying the default context item path
		/// </summary>
		public string StartupItemPath { get; set; }

		/// <summary>
		/// The getter returns the module's own lazily created status control. The setter forwards
		/// the value to the host properties, and Activate uses it to publish that control.
		/// </summary>
		public FrameworkElement StatusBarContent
		{
			get { return GetStatusControl(); }
			set
			{
				base.Properties.StatusBarContent = value;
			}
		}

		/// <summary>
		/// Returns the live dictionary, so changes made by a caller are seen by every other holder.
		/// </summary>
		public Dictionary<string, bool> Tasks
		{
			get
			{
				return _taskList;
			}
		}

		#endregion

		#region Methods

		// This is for the dynamic applications list.
		public static void AddApplicationType(Guid appGuid)
		{
			// Duplicates are ignored, so the list behaves like a set. The list must already exist:
			// InitializeValidTypes creates it before adding the built-in types.
			if (!_allValidTypes.Contains(appGuid))
			{
				_allValidTypes.Add(appGuid);
			}
		}

		/// <summary>
		/// Registers the host lifecycle handlers and the culture listener. If the base class leaves
		/// Properties null, the method returns before setting icons or handlers and the module
		/// stays inert.
		/// </summary>
		public override void Init()
		{
			base.Init();
			if (base.Properties == null)
			{
				return;
			}

			base.Properties.SmallIcon = SmallIcon;
			base.Properties.LargeIcon = LargeIcon;
			base.Properties.Name = ApplicationName;
			base.Properties.Activated += Activate;
			base.Properties.Deactivated += Deactivate;
			base.Properties.GotFocus += GotFocus;
			base.Properties.LostFocus += LostFocus;
			base.Properties.ApplyOptions += ApplyOptions;
			base.Properties.CancelOptions += CancelOptions;
			base.Properties.ShowOptions += ShowOptions;
			base.Properties.Unloading += Unloading;
			base.Properties.Unloaded += Unloaded;
			// Unloaded detaches this Timer handler.
			base.Properties.Timer += SyncTimerEvent;
			CultureManager.UICultureChanged += CultureManager_UICultureChanged;
			// Applies the localized name and description now. The UICultureChanged handler above
			// reapplies them on every later culture change.
			DoLocalization();
		}

		public void Activate(object sender, ModuleEventArgs e)
		{
			// Raised before any view can load, so early loads take the startup branches in
			// LoadViewFromItem and LoadViewFromFileSystem.
			Startup = true;
			// Every activation builds a fresh dialog manager, ribbon and main form. Unloaded later
			// clears the form and the ribbon.
			_dialogs = new DialogManager(this, base.Host.ApplicationMainForm);
			RibbonLayout = new ModuleRibbonLayout();
			ModuleMainForm = new MainForm(this);
			ModuleMainForm.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
			ModuleMainForm.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
			ModuleMainForm.Focusable = true;
			e.Properties.MainContent = ModuleMainForm;
			e.Properties.RibbonContent = RibbonLayout._Ribbon;
			StatusBarContent = GetStatusControl();
			// Binding on the main form lets routed commands from its grids and ribbon reach the
			// handlers in this class.
			InitializeCommands(ModuleMainForm);
			// Ctrl+C maps to Copy and Ctrl+L maps to CopyAlternative. Both commands are static, so
			// the gestures are added to shared command objects.
			SystemManagerCommands.Copy.InputGestures.Add(new KeyGesture(Key.C, ModifierKeys.Control));
			SystemManagerCommands.CopyAlternative.InputGestures.Add(new KeyGesture(Key.L, ModifierKeys.Control));
			e.Properties.OptionsContent = OptionsContent;

			// The options-page commands are bound on the options form so they are handled when
			// invoked from inside it. ChangePassPhrase also gets a CanExecute handler that
			// requires exactly one selected phrase.
			if (OptionsContent != null)
			{
				OptionsContent.CommandBindings.Add(new CommandBinding(SystemManagerCommands.BrowseToSelectDefaultViews, OnExecuteBrowseToSelectDefaultViews));
				OptionsContent.CommandBindings.Add(new CommandBinding(SystemManagerCommands.AddPassPhrase, OnExecuteAddPassPhrase));
				OptionsContent.CommandBindings.Add(new CommandBinding(SystemManagerCommands.ChangePassPhrase, OnExecuteChangePassPhrase, OnCanExecuteChangePassPhraseCommand));
				OptionsContent.CommandBindings.Add(new CommandBinding(SystemManagerCommands.ChangeDefaultPlayerContent, OnExecuteChangeDefaultPlayerContent));
				OptionsContent.CommandBindings.Add(new CommandBinding(SystemManagerCommands.TransmissionScheduleSelect, OnExecuteChangeDefaultTransmissionSchedule));
			}

			// Requests the local server start. The data server connection and all setup that
			// depends on it finish later, in LocalServer_Initialized and DataServer_Initialized.
			InitializeBackbone();

			if (ModuleMainForm != null && ModuleMainForm.ActiveDockWindow != null)
			{
				ModuleMainForm.SetSelectedDocumentWindow(ModuleMainForm.ActiveDockWindow);
			}

			ModuleMainForm.SetupInitialTabs();

			// Startup stays true for two seconds after activation so the first view loads are
			// handled as startup loads.
			System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				Thread.Sleep(2000);
				Startup = false;
			});
		}

		/// <summary>
		/// Discards unsaved option edits. The default-views and pass-phrase models run their Cancel
		/// commands, the inactivity view model refreshes, and the logging shim is refilled from the
		/// monitor's current configuration before the _current values are put back.
		/// </summary>
		public void CancelOptions(object sender, ModuleEventArgs e)
		{
			RefreshDefaultViewsModel();
			RefreshPassPhrasesViewModel();
			RefreshStudioInactivityConfiguration();

			// The monitor is reachable only after DataServer_Initialized has set
			// _moduleOptions.Connection. Before that this evaluates to null and the copy is
			// skipped.
			ClientLoggingConfigurationMonitor configurationMonitor = _moduleOptions != null && _moduleOptions.Connection != null ? _moduleOptions.Connection.LoggingConfigurationMonitor : null;
			if (_moduleOptions != null && _moduleOptions.ConfigurationShim != null && configurationMonitor != null && configurationMonitor.CurrentClientLoggingAgentConfiguration != null)
			{
				_moduleOptions.ConfigurationShim.CopyFromConfig(configurationMonitor.CurrentClientLoggingAgentConfiguration);
			}

			if (_moduleOptions != null && _moduleOptions.ConfigurationShim != null)
			{
				// The values last applied or loaded are restored, discarding unsaved edits in the
				// options dialog.
				_moduleOptions.ConfigurationShim.SupressStatusUpdates = _currentSupressStatusUpdates;
				_moduleOptions.ConfigurationShim.StreamingEnabled = _currentStreamingEnabled;
				_moduleOptions.ConfigurationShim.DefaultTransmissionSchedule = _currentDefaultTransmissionSchedule;
				_moduleOptions.ConfigurationShim.DefaultTransmissionScheduleEnabled = _currentDefaultTransmissionScheduleEnabled;
			}

			if (_moduleOptions != null)
			{
				_moduleOptions.RefreshUI();
			}
		}

		/// <summary>The options page is shown: its data-pipe settings are read from the data server and shown.</summary>
		public void ShowOptions(object sender, ModuleEventArgs e)
		{
			if (_moduleOptions != null)
			{
				_moduleOptions.Refresh();
				_moduleOptions.DoShowSettings();
			}
		}

		/// <summary>
		/// Always returns true. The shutdown veto is handled in Unloading instead.
		/// </summary>
		public bool CanUnload(bool forced)
		{
			return true;
		}

		/// <summary>
		/// The connection-change handler is detached before the local server is shut down.
		/// </summary>
		public void Deactivate(object sender, ModuleEventArgs e)
		{
			if (LocalServer != null)
			{
				LocalServer.IsDataServerConnectedChanged -= LocalServer_IsDataServerConnectedChanged;
				LocalServer.ShutdownServer();
			}
		}

		/// <summary>
		/// Assembly full names have the form "Name, Version=..., Culture=..., PublicKeyToken=...",
		/// so the first comma-separated part is the simple assembly name.
		/// </summary>
		public static string GetModuleName()
		{
			string[] parts = Assembly.GetExecutingAssembly().FullName.Split(',');
			return parts[0];
		}

		/// <summary>
		/// On focus each known application re-raises its connection state for the UI, and the
		/// preview dialog manager is pointed at this module.
		/// </summary>
		public void GotFocus(object sender, ModuleEventArgs e)
		{
			if (DataServer != null)
			{
				ResetAllPlayerConnectionStates();
			}

			PreviewDialogManager.SetModule(this);
		}

		/// <summary>
		/// Binds every ribbon and keyboard command to its Execute and CanExecute handlers on the
		/// given element. Several commands share CanExecute handlers: Restart,
		/// RestartPlayerComputer and Upgrade all use OnCanExecuteRestart, and PurgeCache, ScreenOn
		/// and ScreenOff all use OnCanExecutePurge. A change to one of those handlers affects every
		/// command that uses it.
		/// </summary>
		public void InitializeCommands(UIElement element)
		{
			CommandBindingCollection bindings = element.CommandBindings;
			bindings.Add(new CommandBinding(SystemManagerCommands.AddRemoveColumns, OnExecuteSelectColumns, OnCanExecuteColumns));
			bindings.Add(new CommandBinding(SystemManagerCommands.Filter, ExecutePlayerFilter, OnCanExecutePlayerFilter));
			bindings.Add(new CommandBinding(SystemManagerCommands.EditFilter, ExecutePlayerFilter));
			bindings.Add(new CommandBinding(SystemManagerCommands.DeleteFilter, ExecuteDeletePlayerFilter, OnCanExecuteDeletePlayerFilter));
			bindings.Add(new CommandBinding(SystemManagerCommands.AddCurrentViewToDefaults, OnExecuteMakeCurrentViewDefault, OnCanMakeCurrentViewDefault));
			bindings.Add(new CommandBinding(SystemManagerCommands.Properties, ExecuteProperties, OnCanExecuteProperties));

			// Alt+Enter opens the properties dialog for the selection.
			KeyGesture propertiesGesture = new KeyGesture(Key.Return, ModifierKeys.Alt);
			SystemManagerCommands.Properties.InputGestures.Add(propertiesGesture);

			bindings.Add(new CommandBinding(SystemManagerCommands.Restart, ExecuteRestart, OnCanExecuteRestart));
			bindings.Add(new CommandBinding(SystemManagerCommands.RestartPlayerComputer, ExecuteRestartComputer, OnCanExecuteRestart));
			bindings.Add(new CommandBinding(SystemManagerCommands.Upgrade, ExecuteDeploy, OnCanExecuteRestart));
			bindings.Add(new CommandBinding(SystemManagerCommands.PurgeCache, ExecutePurgeCache, OnCanExecutePurge));
			bindings.Add(new CommandBinding(SystemManagerCommands.PurgeStudio, ExecutePurgeStudio, OnCanExecutePurgeStudio));
			bindings.Add(new CommandBinding(SystemManagerCommands.Delete, ExecuteDelete, OnCanExecuteDelete));
			bindings.Add(new CommandBinding(SystemManagerCommands.Copy, ExecuteCopy, OnCanExecuteCopy));
			// The standard Paste command is routed to player ID paste, which loads a record from
			// the clipboard into a player ID tab.
			bindings.Add(new CommandBinding(ApplicationCommands.Paste, ExecutePlayerIdPaste, OnCanExecuteAssignedPlayerIdPaste));
			bindings.Add(new CommandBinding(SystemManagerCommands.CopyAlternative, ExecuteCopyAlternative, OnCanExecuteCopyAlternative));
			bindings.Add(new CommandBinding(SystemManagerCommands.ScreenOn, ExecuteMonitorOn, OnCanExecutePurge));
			bindings.Add(new CommandBinding(SystemManagerCommands.ScreenOff, ExecuteMonitorOff, OnCanExecutePurge));
			bindings.Add(new CommandBinding(ApplicationCommands.New, OnExecuteNew, OnCanDoCommand));
			bindings.Add(new CommandBinding(ApplicationCommands.Save, ExecuteSave, OnCanDoCommand));
			bindings.Add(new CommandBinding(ApplicationCommands.SaveAs, ExecuteSaveAs, OnCanDoCommand));
			bindings.Add(new CommandBinding(ApplicationCommands.Open, OnExecuteOpen, OnCanDoOpenCommand));
			bindings.Add(new CommandBinding(SystemManagerCommands.TransmissionScheduleAdd, ExecuteTransmissionScheduleAdd, OnCanExecuteIsDataServerConnected));
			bindings.Add(new CommandBinding(SystemManagerCommands.TransmissionScheduleEdit, ExecuteTransmissionScheduleEdit, OnCanExecuteIsDataServerConnected));
			bindings.Add(new CommandBinding(SystemManagerCommands.TransmissionScheduleTransmitNow, ExecuteTransmissionScheduleTransmitNow, OnCanExecuteTransmissionScheduleTransmitNow));
			bindings.Add(new CommandBinding(SystemManagerCommands.TransmissionScheduleSelect, ExecuteSelectTransmissionSchedule, OnCanExecuteAssignTransmissionSchedule));
			bindings.Add(new CommandBinding(SystemManagerCommands.TransmissionScheduleClear, ExecuteTransmissionScheduleTransmitClear, OnCanExecuteClearTransmissionSchedule));
			bindings.Add(new CommandBinding(SystemManagerCommands.InsertNewPlayerID, ExecuteInsertNewPlayerId, OnCanExecuteAddPlayerId));
			bindings.Add(new CommandBinding(SystemManagerCommands.AssignLayout, ExecuteAssignLayout, OnCanExecutePlayerIdFunctions));
			bindings.Add(new CommandBinding(SystemManagerCommands.AssignMediaFile, ExecuteAssignMediaFile, OnCanExecutePlayerIdFunctions));
			bindings.Add(new CommandBinding(SystemManagerCommands.AssignPlaylist, ExecuteAssignPlaylist, OnCanExecutePlayerIdFunctions));
			bindings.Add(new CommandBinding(SystemManagerCommands.AssignSchedule, ExecuteAssignSchedule, OnCanExecutePlayerIdFunctions));
			bindings.Add(new CommandBinding(SystemManagerCommands.NewPlayerView, ExecuteNewPlayerIdView, OnCanExecuteNewPlayerId));
			bindings.Add(new CommandBinding(SystemManagerCommands.NewSystemView, ExecuteNewSystemView, OnCanDoCommand));
			bindings.Add(new CommandBinding(SystemManagerCommands.ManageCustomMetadata, ExecuteManageCustomMetadata, OnCanExecuteManageCustomMetadata));
			bindings.Add(new CommandBinding(SystemManagerCommands.AssignTasks, ExecuteAssignTasks, OnCanExecutePlayerIdFunctions));
			bindings.Add(new CommandBinding(SystemManagerCommands.GetSettings, ExecuteGetSettings, OnCanExecuteGetSettingsPlayerId));
		}

		/// <summary>
		/// A smaller binding set for other elements: just the two new-view commands, with the same
		/// handlers InitializeCommands uses.
		/// </summary>
		public void InitializeMenuCommands(UIElement element)
		{
			CommandBindingCollection bindings = element.CommandBindings;
			bindings.Add(new CommandBinding(SystemManagerCommands.NewPlayerView, ExecuteNewPlayerIdView, OnCanExecuteNewPlayerId));
			bindings.Add(new CommandBinding(SystemManagerCommands.NewSystemView, ExecuteNewSystemView, OnCanDoCommand));
		}

		public void Load(object sender, ModuleEventArgs e)
		{
		}

		public void LostFocus(object sender, ModuleEventArgs e)
		{
		}

		/// <summary>
		/// Asks for confirmation, then restarts the selection in batches of
		/// MultiplePlayerTaskItemCount. With one selected item the prompt names that item, and if
		/// the item is not a MoxieFolderItem the message stays null while the title is still set.
		/// </summary>
		public void RestartSelectedPlayers()
		{
			string title;
			string msg = null;

			if (ModuleMainForm.SelectedItems.Count == 1)
			{
				MoxieFolderItem moduleId = ModuleMainForm.SelectedItems[0] as MoxieFolderItem;
				if (moduleId != null)
				{
					msg = $"{Resources.Warning}  {Resources.RestartPlayer} [{moduleId.Name}]?";
				}

				title = Resources.RestartPlayerTitle;
			}
			else
			{
				title = Resources.RestartPlayers;
				msg = $"{Resources.Warning}  {Resources.RestartTheSelectedPlayers}?";
			}

			// Button2 (Cancel) is the default, so pressing Enter does not restart. Any result
			// other than Cancel proceeds.
			DialogResult result = System.Windows.Forms.MessageBox.Show(msg, title, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);

			if (result != DialogResult.Cancel)
			{
				// Batch state is shared with purge and delete. The first batch runs immediately,
				// and the timer handles the rest every 10 seconds until the index reaches the
				// count.
				_multiplePlayersIndex = 0;
				// The selection is copied so later selection changes do not alter the running job.
				// Cast<MoxieFolderItem> throws InvalidCastException if a selected item is of
				// another type, and OnCanExecuteRestart returns early on player ID tabs.
				_multiplePlayers = ModuleMainForm.SelectedItems.Cast<MoxieFolderItem>().ToList();
				_multipleApplicationsTaskMode = MultiplePlayerTask.Restart;
				_multiplePlayersIndex = DoPlayerRestart();

				// Example: 45 players. The immediate batch covers indices 0-29 and returns 30,
				// which is below 45, so the timer is started for the remaining 15.
				if (_multiplePlayersIndex >= _multiplePlayers.Count)
				{
					MultipleApplicationTaskIsComplete();
				}
				else
				{
					MultipleApplicationsTaskSetupTimer();
				}
			}
		}

		/// <summary>
		/// Shows the task selection dialog modally over the main form. The out list starts as a
		/// copy of all tasks and is replaced by the dialog's selection only on OK, so callers
		/// should use it only when the method returns true.
		/// </summary>
		public bool SelectTasks(List<ScriptTask> alltasks, LocalBackboneServer connection, out List<ScriptTask> selectedTasks, SourceModule sourceModule)
		{
			TaskSelectionView taskSelectionView = new TaskSelectionView(true, alltasks, connection, sourceModule);
			TaskSelectionViewModel viewModel = new TaskSelectionViewModel(alltasks);
			taskSelectionView.DataContext = viewModel;
			// A new list holding the same task objects, so the out parameter is assigned even when
			// the dialog is cancelled.
			selectedTasks = alltasks.ToList();

			bool? result = WindowShowDialog(taskSelectionView);
			if (result == true)
			{
				selectedTasks = taskSelectionView.SelectedTasks;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Clearing the form and ribbon makes the next Activate build fresh ones.
		/// </summary>
		public void Unloaded(object sender, ModuleEventArgs e)
		{
			base.Properties.Timer -= SyncTimerEvent;
			ModuleMainForm = null;
			RibbonLayout = null;
		}

		/// <summary>
		/// ShutDownRequest is set before the form is asked, so CanExecute handlers that check it
		/// disable commands even when the form then refuses and the unload is cancelled.
		/// </summary>
		public void Unloading(object sender, ModuleEventArgs e)
		{
			if (ModuleMainForm != null)
			{
				ModuleMainForm.ShutDownRequest = true;
				if (!ModuleMainForm.RequestShutDown())
				{
					e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// Data-pipe settings can be edited only when license information exists and its
		/// back-office type grants data suite access. A null server or missing license gives false.
		/// </summary>
		internal static bool CanEnableDataPipeConfigurationChanges(LocalBackboneServer server)
		{
			if (server == null || server.LicenseInformation == null)
			{
				return false;
			}

			return MoxieProductType.CanAccessDataSuite(server.LicenseInformation.BackOfficeType);
		}

		/// <summary>
		/// Lets the user pick saved views on the data server and adds each chosen path to the
		/// default-views model. Nothing reaches the server until the options are applied through
		/// SaveDefaultViewsChanges.
		/// </summary>
		private void AddNewDefaultViews()
		{
			if (LocalServer == null)
			{
				return;
			}

			FileOpenSaveDialog dialog = new FileOpenSaveDialog(DialogManager.OpenSaveDialogId, Resources.SelectDefaultViewsDialogTitle, Resources.Select, false, true, LocalServer, FileOpenSaveDialog.FileViews.List);
			dialog.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.SystemViews);
			dialog.AllowMultiSelect = true;
			dialog.ModuleReference = this;
			DialogManager.AddAllViewsFilter(dialog);
			dialog.AddFileFilter(Resources.MoxiePlayerIDView + "|*.playeridview");
			dialog.AddFileFilter(Resources.MoxieSystemView + "|*.systemview");
			dialog.AddFileFilter(Resources.AllFiles + " (*.*)|*.*");

			bool? result = dialog.ShowDialog();
			// Paths are added only when the user found an item, or confirmed a selection that came
			// from the backbone.
			if (dialog.UserFoundItem || (result == true && dialog.SelectedIsFromBackbone))
			{
				if (dialog.SelectedItems.Count > 0)
				{
					foreach (string path in dialog.SelectedItems)
					{
						_modelDefaultViews.AddNewItem(path);
					}
				}
			}
		}

		/// <summary>
		/// The dialog receives a snapshot list of existing phrases. On OK the new phrase is added
		/// to the model, and the options Save command commits it.
		/// </summary>
		private void AddPassPhrase()
		{
			DialogPassPhrase dialog = new DialogPassPhrase(_passPhraseModel.PassPhrases.ToList(), PassPhraseAction.Add);
			dialog.Title = Resources.PassPhraseAddTitle;
			dialog.ShowDialog();

			if (dialog.DialogResult == true)
			{
				_passPhraseModel.AddPassPhrase(new PassPhraseData(dialog.PassPhrase, dialog.Comments));
				dialog.Close();
			}
		}

		/// <summary>
		/// Commits every options page to the data server, then refreshes the _current snapshots
		/// that CancelOptions restores from. The finally block clears the in-progress flag even
		/// when a save throws.
		/// </summary>
		private void ApplyOptions(object sender, ModuleEventArgs e)
		{
			try
			{
				// The flag stops the ValueChanged and configuration-change handlers from reloading
				// the dialog while these writes echo back.
				_configurationUpdatesUnderway = true;
				SavePassPhrasesChanges();
				SaveDefaultViewsChanges();
				SaveDefaultPlayerContentChanges();
				SaveDefaultTransmissionScheduleChanges();
				SaveStudioInactivityConfiguration();
				// Pushes the logging settings in the shim to the configuration monitor.
				UpdateConfiguration();

				if (_statusUpdatesModeDataItem != null)
				{
					// The server stores 0 for suppressed status updates and 1 otherwise, the
					// inverse of the shim flag.
					_statusUpdatesModeDataItem.Value = _moduleOptions.ConfigurationShim.SupressStatusUpdates ? 0 : 1;
				}

				_currentSupressStatusUpdates = _moduleOptions.ConfigurationShim.SupressStatusUpdates;
				_currentStreamingEnabled = _moduleOptions.ConfigurationShim.StreamingEnabled;

				if (_streamingEnabledDataItem != null)
				{
					// Streaming is stored as 1 for on and 0 for off, matching the "1" test in
					// CurrentStreamingEnabledReady and SetConfigOptionsDialog.
					_streamingEnabledDataItem.Value = _currentStreamingEnabled ? 1 : 0;
				}

				_currentDefaultTransmissionSchedule = _moduleOptions.ConfigurationShim.DefaultTransmissionSchedule;
				if (_defaultTransmissionScheduleDataItem != null)
				{
					_defaultTransmissionScheduleDataItem.Value = _currentDefaultTransmissionSchedule;
				}

				_currentDefaultTransmissionScheduleEnabled = _moduleOptions.ConfigurationShim.DefaultTransmissionScheduleEnabled;
				if (_defaultTransmissionScheduleEnabledDataItem != null)
				{
					// A bool is stored here. Readers that stringify and parse it see "True" or
					// "False", and bool.TryParse accepts both regardless of case.
					_defaultTransmissionScheduleEnabledDataItem.Value = _currentDefaultTransmissionScheduleEnabled;
				}

				_moduleOptions.DoApplySettings();
			}
			finally
			{
				_configurationUpdatesUnderway = false;
			}
		}

		/// <summary>
		/// A change is done as remove then add: the selected entry leaves the list and a new entry
		/// with the edited phrase and comments is appended, so the item's position can move. The
		/// command is enabled only when exactly one phrase is selected.
		/// </summary>
		private void ChangePassPhrase()
		{
			DialogPassPhrase dialog = new DialogPassPhrase(_passPhraseModel.PassPhrases.ToList(), PassPhraseAction.Change);
			dialog.Title = Resources.PassPhraseChangeTitle;
			dialog.PassPhrase = _passPhraseModel.SelectedItem.PassPhrase;
			dialog.Comments = _passPhraseModel.SelectedItem.Comments;
			dialog.ShowDialog();

			if (dialog.DialogResult == true)
			{
				_passPhraseModel.PassPhrases.Remove(_passPhraseModel.SelectedItem);
				_passPhraseModel.AddPassPhrase(new PassPhraseData(dialog.PassPhrase, dialog.Comments));
				dialog.Close();
			}
		}

		/// <summary>
		/// A new schedule opens with the factory's default contents and no storage path, so its
		/// first Save prompts for a location.
		/// </summary>
		private void CreateNewTransmissionSchedule()
		{
            TransmissionSchedule contents = CreateDefaultTrasmissionSchedule();
            DoTransmisssionScheduleEdit(contents, null);
        }

		/// <summary>
		/// Loads a schedule from a locator or a local file and opens the editor on it. Empty paths
		/// and content the factory cannot parse are reported as invalid. A locator that does not
		/// resolve to a data item opens nothing and shows no message.
		/// </summary>
		private void OpenTransmissionScheduleForEdit()
		{
			string path;
			if (_dialogs.SelectTransmissionSchedule(Resources.TransmissionScheduleOpenLabel, out path, true))
			{
                if (String.IsNullOrEmpty(path))
                {
                    ShowInvalidDataItemForTransmissionSchedule(path);
                    return;
                }

                if (LocatorTokenizer.IsLocator(path))
                {
                    // For locators the schedule text is the data item's value, read as a string. A
                    // non-string value reaches the factory as null.
                    BackboneDataPointer pointer = DataServer.ResolvePointer(path);
                    if (pointer != null)
                    {
                        BackboneDataItem resource = DataServer[pointer] as BackboneDataItem;
                        if (resource != null)
                        {
                            string data = resource.Value as string;
                            PrepareForEditTransmissionSchedule(path, data);
                        }
                    }
                }
                else
                {
                    string data = GetTransmissionScheduleLocalFileValue(path);
                    PrepareForEditTransmissionSchedule(path, data);
                }
            }
        }

        /// <summary>
        /// Returns empty text when the file does not exist. That empty string is then passed to
        /// TransmissionScheduleFactory.Create.
        /// </summary>
        private string GetTransmissionScheduleLocalFileValue(string path)
        {
            string data = String.Empty;
            if (File.Exists(path))
            {
                // The path goes through Uri so that LocalPath yields a plain file-system path. new
                // Uri needs an absolute path and throws UriFormatException for a relative one.
                Uri fileUri = new Uri(path);
                using (StreamReader file = new StreamReader(fileUri.LocalPath))
                {
                    data = file.ReadToEnd();
                }
            }
            
            return data;
        }

        /// <summary>
        /// A null model from the factory means the text could not be turned into a schedule, and
        /// the user sees the invalid-data message with the path.
        /// </summary>
        private void PrepareForEditTransmissionSchedule(string path, string xmlData)
        {
            TransmissionSchedule model = TransmissionScheduleFactory.Create(xmlData);
            if (model == null)
            {
                ShowInvalidDataItemForTransmissionSchedule(path);
                return;
            }

            DoTransmisssionScheduleEdit(model, path);
        }

        private void ShowInvalidDataItemForTransmissionSchedule(string path)
        {
            string msg = String.Format(Resources.TransmissionScheduleInvalidDataItemContent, path);
            System.Windows.Forms.MessageBox.Show(msg, Resources.TransmissionScheduleInvalidLabel, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        private string GetNameForSaveAs(string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                return DefaultTransmissionScheduleName;
            }
            else if (path.Contains("||"))
            {
                // A locator such as "||Folder|Name" yields just the last segment, "Name", as the
                // suggested save name. A plain file path is offered unchanged.
                return path.Substring(path.LastIndexOf("|") + 1);
            }
            else
            {
                return path;
            }
        }

        /// <summary>
        /// Opens the modal schedule editor for one schedule. The view model is built from the
        /// schedule, and the Save and Save As commands close over both, so SaveTransmissionSchedule
        /// can copy edits back into the same model object. The path is null for a new schedule.
        /// </summary>
        private void DoTransmisssionScheduleEdit(TransmissionSchedule transmissionSchedule, string path)
        {
            TransmissionScheduleViewModel viewModel = TransmissionScheduleViewModelFactory.Create(transmissionSchedule, true);
            viewModel.StoragePath = path;
            TransmissionScheduleEditorDialogWindow editor = new TransmissionScheduleEditorDialogWindow();
            // Owned by the application main window, so it stays in front of that window while
            // modal.
            editor.Owner = System.Windows.Application.Current.MainWindow;
            viewModel.CancelCommand = null;

            // Save closes the editor only when a path was obtained. Save As never closes it.
            DelegateCommand<object> saveCommand = new DelegateCommand<object>(a =>
            {
                var vm = viewModel;
                var model = transmissionSchedule;

                // When the data server is disconnected, Save behaves like Save As so the user can
                // pick a local path.
                if (SaveTransmissionSchedule(vm, model, !LocalServer.IsDataServerConnected))
                {
                    editor.Close();
                }
            }, a => CanSaveTransmissionSchedule(a));
            viewModel.SaveCommand = saveCommand;

            DelegateCommand<object> saveAsCommand = new DelegateCommand<object>(a =>
            {
                var vm = viewModel;
                var model = transmissionSchedule;

                SaveTransmissionSchedule(vm, model, true);
            }, a => CanSaveTransmissionSchedule(a));
            viewModel.SaveAsCommand = saveAsCommand;

            // The hourly grid view model gets its own commands. The two selection processors map
            // changes in the day and hour pickers onto the grid selection through SelectDayEx and
            // SelectHourEx.
            HourlyScheduleViewModel subModel = viewModel.SubModel;
            PrepareSubModel(viewModel.SubModel, editor);

            editor.UpdateWeekDaySelectionProcessor((SelectionChangedEventArgs e) =>
            {
                var data = subModel.DataSourceItems;
                var selection = editor.GetSelection();
                SelectDayEx(e, subModel, data, selection);
            });
            editor.UpdateHourSelectionProcessor((SelectionChangedEventArgs e) =>
            {
                var data = subModel.DataSourceItems;
                var selection = editor.GetSelection();
                SelectHourEx(e, subModel, data, selection);
            });

            editor.DataContext = viewModel;
            editor.ShowDialog();
            // The commands and selection processors are detached after the modal dialog returns,
            // so the closures holding the editor and view model are released.
            viewModel.SaveAsCommand = null;
            viewModel.SaveCommand = null;
            viewModel.CancelCommand = null;
            editor.UpdateHourSelectionProcessor(null);
            CloseSubModel(subModel);
        }

        /// <summary>
        /// Wires the grid commands. A command parameter is a day or hour number in string form, and
        /// a parameter that does not parse is ignored. Enable and Disable set IsEnabled on every
        /// ScheduleHour currently selected in the editor.
        /// </summary>
        private void PrepareSubModel(HourlyScheduleViewModel subModel, TransmissionScheduleEditorDialogWindow scheduleEditor)
        {
            IList<ScheduleHour> list = subModel.DataSourceItems;

            DelegateCommand<object> selectDayExCommand = new DelegateCommand<object>((object a) =>
            {
                int day = 0;
                // Example: parameter "3" selects day 3, entries 48-71, and "100" selects the whole
                // week.
                if (int.TryParse(a as string, out day))
                {
                    SelectDay(day, list, scheduleEditor.GetSelection());
                }
            });

            DelegateCommand<object> selectHourForAllWeekDaysCommand = new DelegateCommand<object>((object a) =>
            {
                int hour = 0;
                if (int.TryParse(a as string, out hour))
                {
                    SelectHourForAllWeekDays(hour, list, scheduleEditor.GetSelection());
                }
            });

            DelegateCommand<object> enableTransmissionCommand = new DelegateCommand<object>((object a) =>
            {
                UpdateIsEnabled(subModel, scheduleEditor.GetSelection(), true);
            });

            DelegateCommand<object> disableTransmissionCommand = new DelegateCommand<object>((object a) =>
            {
                UpdateIsEnabled(subModel, scheduleEditor.GetSelection(), false);
            });

            subModel.SelectAFullDayCommand = selectDayExCommand;
            subModel.SelectOneHourForAllWeekDaysCommand = selectHourForAllWeekDaysCommand;
            subModel.EnableCommand = enableTransmissionCommand;
            subModel.DisableCommand = disableTransmissionCommand;

            // The commands above captured this list instance, so replacing DataSourceItems later
            // would leave them working on the old list.
            subModel.DataSourceItems = list;
        }

        /// <summary>
        /// Clearing the commands releases the closures over the editor and the list once the dialog
        /// has closed.
        /// </summary>
        private void CloseSubModel(HourlyScheduleViewModel subModel)
        {
            subModel.SelectAFullDayCommand = null;
            subModel.SelectOneHourForAllWeekDaysCommand = null;
            subModel.EnableCommand = null;
            subModel.DisableCommand = null;
        }

        /// <summary>
        /// Returns true only when the schedule was written somewhere. On success StoragePath
        /// becomes the written path, so the next Save goes there without prompting.
        /// </summary>
        private bool SaveTransmissionSchedule(TransmissionScheduleViewModel vm, TransmissionSchedule model, bool isSaveAs)
        {
            if (LocalServer == null)
            {
                return false;
            }

            // This only warns. The save still goes on and PersistTransmissionSchedule may fall
            // back to the local file system.
            if (!(LocalServer.IsDataServerConnected && LocalServer.IsDataServerSqlConnected == true))
            {
                FileOpenSaveDialog.CanNotSaveToDataServer(LocalServer.IsDataServerSqlConnected == true);
            }

            string path = vm.StoragePath;
            bool pathOk = true;
            // A new schedule (no StoragePath) or Save As always prompts for a location. Cancelling
            // leaves the model unchanged and returns false, so the editor stays open.
            if (String.IsNullOrEmpty(path) || isSaveAs)
            {
                string nameForSaveAs = GetNameForSaveAs(vm.StoragePath);
                if (_dialogs.GetTransmissionScheduleSaveLocation(nameForSaveAs, out path) && path != null)
                {
                    pathOk = true;
                }
                else
                {
                    path = null;
                    pathOk = false;
                }
            }

            if (pathOk)
            {
                // The factory turns the updated model into the schedule text, and
                // PersistTransmissionSchedule writes that string unchanged to whichever target it
                // chooses.
                TransmissionScheduleViewModelFactory.UpdateModelFromViewModel(vm, model);
                string data = TransmissionScheduleFactory.GetString(model);

                // "tsched" is recorded as the Extension metadata on server items.
                pathOk = PersistTransmissionSchedule(path, data, "tsched");
                if (pathOk)
                {
                    // When the local fallback wrote the file, StoragePath keeps the path as given,
                    // without any ".tsched" suffix the local save appended. The next local save
                    // appends it again and reaches the same file.
                    vm.StoragePath = path;
                }
            }

            return pathOk;
        }

        /// <summary>
        /// Returns true when the data went either to the server or to a local file. Each refusal
        /// along the way is reported to the user in a message box.
        /// </summary>
        private bool PersistTransmissionSchedule(string locator, string data, string extension)
        {
            // Locator paths go to the data server. An existing item is overwritten in place, and a
            // missing item is created in its parent folder, which must not be Root and must pass
            // CheckFolderAccess.
            if (LocatorTokenizer.IsLocator(locator))
            {
                if (DataServer != null && LocalServer.IsDataServerConnected)
                {
                    BackboneDataPointer pointer = DataServer.ResolvePointer(locator);
                    // A valid pointer means the item already exists on the server.
                    if (pointer != null && pointer.IsValid)
                    {
                        BackboneDataItem resource = DataServer[pointer] as BackboneDataItem;
                        // An existing item whose parent is missing, is Root, or fails
                        // CheckFolderAccess is refused. Control then falls through to the local
                        // file save further down.
                        if (resource == null || resource.Parent == null || resource.Parent == DataServer.Root || !CheckFolderAccess(DataServer, resource.Parent))
                        {
                            ShowAccessDeniedMessage(Resources.UnableToSaveFileChanges);
                        }
                        else
                        {
                            // The Extension metadata is updated in place or added, so it reads
                            // "tsched" afterwards either way.
                            if (resource.SystemMetadata.TryGetValue("Extension", out MetaDataField ext))
                            {
                                ext.Value = extension;
                            }
                            else
                            {
                                resource.SystemMetadata.Add("Extension", new MetaDataField("Extension", extension));
                            }

                            resource.DataType = BackboneDataType.TransmissionScheduleDataType;
                            // Assigning Value is the write for an existing item. No folder publish
                            // follows, unlike the new-item branch.
                            resource.Value = data;
                            return true;
                        }
                    }
                    else
                    {
                        LocatorTokenCollection tokens = LocatorTokenizer.Parse(locator);

                        // The last token is the new item's name. Resolving the tokens before it
                        // gives the target folder.
                        int endIndex = tokens.Count - 1;
                        BackboneDataPointer folderPointer = DataServer.ResolveTokens(tokens, endIndex);
                        if ((folderPointer != null) && (folderPointer.IsValid))
                        {
                            BackboneDataFolder selectedFolder = DataServer.GetFolder(folderPointer);
                            if (selectedFolder == null || selectedFolder == DataServer.Root || !CheckFolderAccess(DataServer, selectedFolder))
                            {
                                ShowAccessDeniedMessage(Resources.UnableToSaveFileChanges);
                            }
                            else
                            {
                                // Example: for "||Schedules|Lobby" the folder comes from
                                // "||Schedules" and the new item is named "Lobby".
                                BackboneDataItem newItem = new BackboneDataItem(tokens[endIndex].Name, data,
                                                                           BackboneDataType.TransmissionScheduleDataType);
                                newItem.SystemMetadata.Add("Extension", new MetaDataField("Extension", extension));
                                DataServer.AppendPublishItem(selectedFolder, newItem);
                                DataServer.PublishFolder(selectedFolder);
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    // With no server connection the user is told why, and the local save below is
                    // still tried.
                    System.Windows.Forms.MessageBox.Show($"{Resources.UnableToSaveToTheDataServer}{Environment.NewLine}{Resources.MoxieStudioIsNotConnectedToTheDataServer}", Resources.UnableToSave, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            // Reached when the path is not a locator, or when a server save was refused or
            // impossible. The same string is then written as a local .tsched file.
            if (SaveTransmissionScheduleToLocalFileSystem(locator, data))
            {
                return true;
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(Resources.UnableToSaveFileChanges,
                    Resources.UnableToSave, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            return false;
        }

        private bool SaveTransmissionScheduleToLocalFileSystem(string filename, string xmlData)
        {
            try
            {
                // The extension is appended only when missing, so "a.tsched" stays as it is and
                // "a" becomes "a.tsched".
                if (!filename.EndsWith(".tsched", StringComparison.OrdinalIgnoreCase))
                {
                    filename += ".tsched";
                }

                // Any existing file is deleted before it is rewritten. Any exception reports
                // failure as false.
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }

                // File.CreateText writes UTF-8 text.
                using (StreamWriter sw = File.CreateText(filename))
                {
                    sw.Write(xmlData);
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Translates a SelectionChanged from the day picker into the grid selection: each added
        /// day selects its 24 hours and each removed day deselects them. Items in AddedItems and
        /// RemovedItems must be boxed ints, otherwise the foreach cast throws.
        /// </summary>
        private void SelectDayEx(SelectionChangedEventArgs e, HourlyScheduleViewModel vm, IList<ScheduleHour> list,
            IList selection)
        {
            foreach (int day in e.AddedItems)
            {
                UpdateDay(day, true, list, selection);
            }
            foreach (int day in e.RemovedItems)
            {
                UpdateDay(day, false, list, selection);
            }
        }

        /// <summary>
        /// The same translation for the hour picker: each added or removed hour toggles that hour
        /// across all seven days.
        /// </summary>
        private void SelectHourEx(SelectionChangedEventArgs e, HourlyScheduleViewModel vm, IList<ScheduleHour> list, IList selection)
        {
            foreach (int hour in e.AddedItems)
            {
                UpdateHourForAllWeekDays(hour, true, list, selection);
            }
            foreach (int hour in e.RemovedItems)
            {
                UpdateHourForAllWeekDays(hour, false, list, selection);
            }
        }

        private void UpdateDay(int day, bool isSelected, IList<ScheduleHour> list, IList selection)
        {
            // Day value 100 stands for the whole week: every hour is added to the selection.
            // Unlike a normal day, deselecting 100 removes nothing.
            if (day == 100)
            {
                foreach (var item in list)
                {
                    selection.Add(item);
                }
            }
            else
            {
                int start = 0;
                int end = 0;

                // Each day owns 24 consecutive ScheduleHour entries, so day 1 covers indices 0-23
                // and day 3 covers 48-71. Days are 1-based, and a day outside 1-7 indexes past the
                // list and throws.
                start = (day - 1) * 24;
                end = start + 24;

                for (int index = start; index < end; index++)
                {
                    var item = list[index];
                    if (isSelected)
                    {
                        // The Contains check keeps the selection free of duplicates where day and
                        // hour selections overlap.
                        if (!selection.Contains(item))
                        {
                            selection.Add(item);
                        }
                    }
                    else
                    {
                        selection.Remove(item);
                    }
                }
            }
        }

        private void UpdateHourForAllWeekDays(int hour, bool isSelected, IList<ScheduleHour> list, IList selection)
        {
            // Hour h of each weekday sits at h, h+24, h+48 and so on. For hour 5 that is indices
            // 5, 29, 53, 77, 101, 125 and 149. The hour must be 0-23 or the last step runs past
            // the 168-entry list.
            int index = hour;
            for (int j = 0; j < 7; j++)
            {
                var item = list[index];
                index += 24;

                if (isSelected)
                {
                    if (!selection.Contains(item))
                    {
                        selection.Add(item);
                    }
                }
                else
                {
                    selection.Remove(item);
                }
            }
        }

        private void SelectDay(int day, IList<ScheduleHour> list, IList selection)
        {
            // A command click replaces the selection, whereas the SelectionChanged path in
            // UpdateDay only adds to or removes from it.
            selection.Clear();
            if (day == 100)
            {
                foreach (var item in list)
                {
                    selection.Add(item);
                }
            }
            else
            {
                int start = 0;
                int end = 0;

                start = (day - 1) * 24;
                end = start + 24;

                for (int index = start; index < end; index++)
                {
                    var item = list[index];
                    if (!selection.Contains(item))
                    {
                        selection.Add(item);
                    }
                }
            }
        }

        private void SelectHourForAllWeekDays(int hour, IList<ScheduleHour> list, IList selection)
        {
            // The selection is cleared first, so exactly the seven cells for this hour stay
            // selected.
            selection.Clear();
            int index = hour;
            for (int j = 0; j < 7; j++)
            {
                var item = list[index];
                index += 24;

                if (!selection.Contains(item))
                {
                    selection.Add(item);
                }
            }
        }

		/// <summary>
		/// Entries in the selection that are not ScheduleHour objects are skipped.
		/// </summary>
		private void UpdateIsEnabled(HourlyScheduleViewModel vm, IList selection, bool isEnabled)
		{
            foreach (object o in selection)
            {
                ScheduleHour model = o as ScheduleHour;
                if (model != null)
                {
                    model.IsEnabled = isEnabled;
                }
            }
        }

        private TransmissionSchedule CreateDefaultTrasmissionSchedule()
        {
			return TransmissionScheduleFactory.CreateDefaultTransmissionSchedule();
        }

        /// <summary>
        /// Opens the task picker for the selected player ID records that are not in use,
        /// preselecting tasks any of them already has. On OK the same task string is written to
        /// each of those records.
        /// </summary>
        public void AssignPlayerIdTasks()
		{
			List<ScriptTask> selectedTasks = new List<ScriptTask>();
			ClientConfigData playerIdTasks = new ClientConfigData();
            List<ScriptTask> alltasks = new List<ScriptTask>();

			// Selected is cleared on each task first, so only tasks assigned to the current
			// records come out preselected.
			foreach (ScriptTask task in DataServerScriptTasks.AllScriptTasks())
			{
				task.Selected = false;
                alltasks.Add(task);
            }

			// Only player IDs not yet used take part. Used records remain selected but are not
			// changed.
			List<PlayerIDRecord> selectedPlayerIDRecords = ModuleMainForm.SelectedItems.Cast<PlayerIDRecord>().Where(p => !p.IsUsed).ToList();

			if (selectedPlayerIDRecords.Count > 0)
			{
                foreach (PlayerIDRecord playerIdRecord in selectedPlayerIDRecords)
                {
					// One ClientConfigData is reused, so tasks already assigned to any selected
					// record show as preselected.
					playerIdTasks.AssignScriptTasksFromString(playerIdRecord.ScriptTasks);

                    foreach (KeyValuePair<string, bool> playerIdTask in playerIdTasks.Tasks)
                    {
						foreach (ScriptTask task in alltasks)
                        {
                            // Task paths match without case, so a record entry "Scripts\A"
                            // preselects a task whose path is "scripts\a".
                            if (playerIdTask.Key.Equals(task.TaskPath, StringComparison.OrdinalIgnoreCase))
                            {
                                task.Selected = true;
                            }
                        }
                    }
                }

                if (SelectTasks(alltasks, LocalServer, out selectedTasks, SourceModule.System))
                {
                    // A fresh configuration holds only the tasks picked in the dialog, so any task
                    // left unchecked is dropped from every record.
                    playerIdTasks = new ClientConfigData();
                    foreach (ScriptTask task in selectedTasks)
                    {
                        playerIdTasks.AddOrModifyTask(task.TaskPath, true);
                    }
                    string newScriptTasks = playerIdTasks.ScriptTasks.ToString();

                    foreach (PlayerIDRecord playerIdRecord in selectedPlayerIDRecords)
                    {
                        playerIdRecord.ScriptTasks = newScriptTasks ;
                        // The whole selected list is sent to the server once for each record.
                        DataServer.UpdatePlayerIDs(selectedPlayerIDRecords);
                    }
                }
            }

            // The grid is refreshed even when the user cancels or no unused record was selected.
            ModuleMainForm.ActiveGridView.RefreshFilterView();
        }

        /// <summary>
        /// For each selected application with scheduled transmission on, CurrentAssignedItem is set
        /// to the path its schedule assigns. Applications missing either the schedule path or the
        /// assigned path are skipped.
        /// </summary>
        private void AssignScheduledContentNow()
		{
			List<MoxieFolderItem> selectedApps =
				ModuleMainForm.SelectedItems.Cast<MoxieFolderItem>().Where(p => p.Config != null && p.Config.UseScheduledTransmission).ToList();

			foreach (MoxieFolderItem app in selectedApps)
			{
				if (!string.IsNullOrEmpty(app.Config.TransmissionSchedulePath) && !string.IsNullOrEmpty(app.Config.TransmissionAssignedPath))
				{
					app.CurrentAssignedItem = app.Config.TransmissionAssignedPath;
				}
			}
		}

		private bool CanSaveTransmissionSchedule(object a)
		{
			return true;
		}

		/// <summary>
		/// Only the shim changes here. SaveDefaultPlayerContentChanges writes the server item when
		/// the options are applied, and cancelling the picker leaves the shim unchanged.
		/// </summary>
		private void ChangeDefaultPlayerContent()
		{
			string path;
			if (_dialogs.SelectMoxieResource(_moduleOptions.ConfigurationShim.DefaultPlayerContent, out path))
			{
				_moduleOptions.ConfigurationShim.DefaultPlayerContent = path;
			}
		}

		/// <summary>
		/// Same pattern for the default schedule path, using the generic resource picker.
		/// </summary>
		private void ChangeDefaultTransmissionSchedule()
		{
			string path;
			if (_dialogs.SelectMoxieResource(_moduleOptions.ConfigurationShim.DefaultTransmissionSchedule, out path))
			{
				_moduleOptions.ConfigurationShim.DefaultTransmissionSchedule = path;
			}
		}

		/// <summary>
		/// Loads the default views in their original order once none of them is waiting any more.
		/// </summary>
		private void CheckForLatestComplete()
		{
			// This runs only once, when the last awaited view has reported back. The IsLatest
			// subscription is then dropped, so late replies are ignored.
			if (!_defaultViewsCompleted && _defaultViewsWaitList.Count == 0)
			{
				_defaultViewsCompleted = true;
				DataServer.IsLatestQueryCompleted -= DataServer_IsLatestQueryCompleted;

				// Open the tabs in the "right" order - they were added in the wrong order.
				foreach (string path in _defaultViewsStartOrderList)
				{
					// Each path is resolved again at load time. A path that no longer resolves to
					// a valid pointer is skipped without a message.
					BackboneDataPointer dataPointer = DataServer.ResolvePointer(path);
					if (dataPointer != null && dataPointer.IsValid)
					{
						BackboneDataItem dataItem = DataServer[dataPointer] as BackboneDataItem;
						// A default view that cannot be loaded is offered for removal from the
						// defaults list.
						if (dataItem != null && !LoadViewFromItem(dataItem, false))
						{
							EnsurePathIsRemovedFromDefaultViews(dataItem.Pointer.FullPath);
						}
					}
				}
			}
		}

		/// <summary>
		/// Mirrors server policy into the options shim. Without a local server all three flags are
		/// turned off. With one, the two policy flags are copied and the schedule-enabled flag is
		/// left as it is.
		/// </summary>
		private void CheckOptionControlsEnabledState()
		{
			if ( this._moduleOptions != null )
			{
                if (LocalServer != null)
                {
                    this._moduleOptions.ConfigurationShim.PassPhraseEnabled = this.LocalServer.ClientMustUsePassphrase;
                    this._moduleOptions.ConfigurationShim.DefaultPlayerContentEnabled = this.LocalServer.PlayersUseDefaultContent;
                }
                else
                {
                    this._moduleOptions.ConfigurationShim.PassPhraseEnabled = false;
                    this._moduleOptions.ConfigurationShim.DefaultPlayerContentEnabled = false;
                    this._moduleOptions.ConfigurationShim.DefaultTransmissionScheduleEnabled = false;
                }
            }
		}

		/// <summary>
		/// On a system tab every selected MoxieStudio application gets an empty schedule after the
		/// user confirms. On a player ID tab, unused records that have a schedule are cleared and
		/// sent to the server in one update, without a prompt.
		/// </summary>
		private void ClearTransmissionScheduleOnSelectedPlayers()
		{
			if (ModuleMainForm == null)
			{
				return;
			}

			string title = Resources.RemoveTransmissionSchedule;
            String contMsg = string.Empty;
            // Stays true on a player ID tab, which skips the confirmation.
            bool contYes = true;

            if (ModuleMainForm.ActiveGridView is SystemTabView)
			{
				if (ModuleMainForm.SelectedItems.Count == 1)
				{
					MoxieFolderItem moduleId = ModuleMainForm.SelectedItems[0] as MoxieFolderItem;
					if (moduleId != null)
					{
						// The resource format receives the item name, a blank-line separator and
						// the Continue text as arguments 0 to 2.
						contMsg = String.Format(Resources.RemovePlayerTranmissionSchedule, moduleId.Name, Environment.NewLine + Environment.NewLine, Resources.Continue);
					}
					else
					{
						PlayerIDRecord playerIDRecord = ModuleMainForm.SelectedItems[0] as PlayerIDRecord;
						if (playerIDRecord != null)
						{
							contMsg = String.Format(Resources.RemovePlayerTranmissionSchedule, playerIDRecord.ClientIdentifier, Environment.NewLine + Environment.NewLine, Resources.Continue);
						}
					}
				}
				else
				{
					contMsg = String.Format(Resources.RemovePlayersTransmissionSchedule, Environment.NewLine + Environment.NewLine, Resources.Continue);
				}

                DialogResult result = System.Windows.Forms.MessageBox.Show(contMsg, title, MessageBoxButtons.YesNo, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                contYes = (result == DialogResult.Yes);
			}

            if (contYes )
            {
                if (ModuleMainForm.ActiveGridView is SystemTabView)
                {
                    List<MoxieFolderItem> selectedApps =
                        ModuleMainForm.SelectedItems.Cast<MoxieFolderItem>().Where(p => p.ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.MoxieStudio).ToList();

                    foreach (MoxieFolderItem app in selectedApps)
                    {
                        app.TransmissionSchedule = string.Empty;
                        app.SignalClientConfigWasModified();
                    }
                }
                else
                {
                    List<PlayerIDRecord> selectedPlayerIDRecords = ModuleMainForm.SelectedItems.Cast<PlayerIDRecord>().Where(p => (!String.IsNullOrEmpty(p.TransmissionSchedule) && !p.IsUsed)).ToList();

                    foreach (PlayerIDRecord record in selectedPlayerIDRecords)
                    {
                        record.TransmissionSchedule = String.Empty;
                    }

                    this.DataServer.UpdatePlayerIDs(selectedPlayerIDRecords);
                }
                ModuleMainForm.ActiveGridView.RefreshFilterView();
            }
		}

		private void CultureManager_UICultureChanged(object sender, EventArgs e)
		{
			this.DoLocalization();
		}

		/// <summary>
		/// Handles each IsLatest reply for a default view. A normal reply removes the path from the
		/// wait list and may trigger the ordered load. A cancelled reply, which
		/// DefaultView_PointerResolved also produces for views that no longer resolve, offers to
		/// drop the path from the defaults and reselects the chosen tab.
		/// </summary>
		private void DataServer_IsLatestQueryCompleted(object sender, OperationResultEventArgs<bool> e)
		{
			if (!e.Cancelled)
			{
				// The data item passed as state to IsLatest by DefaultView_PointerResolved. In the
				// cancelled case the state is the path string instead.
				BackboneDataItem item = e.UserState as BackboneDataItem;

				// Only paths still awaited count, and they are compared without case.
				if (item != null && _defaultViewsWaitList.Contains(item.Pointer.FullPath, StringComparer.OrdinalIgnoreCase))
				{
					// DefaultViewStartup makes LoadViewFromItem treat the coming loads as startup
					// loads.
					ModuleMainForm.DefaultViewStartup = true;
					_defaultViewsWaitList.Remove(item.Pointer.FullPath);
					CheckForLatestComplete();
				}
			}
			else
			{
				var userState = e.UserState as string;
				EnsurePathIsRemovedFromDefaultViews(userState);
				CheckForLatestComplete();
				ModuleMainForm.SelectTabView(_defaultViewToBeSelected);
			}
		}

		/// <summary>
		/// Copies the wait list as the load order, then resolves all of its paths in one batch.
		/// Each pointer reports back through DefaultView_PointerResolved, which requests the latest
		/// version, and the IsLatest replies drain the wait list.
		/// </summary>
		private void DefaultViewsBatchResolve()
		{
			if (DataServer != null)
			{
				// This is only used for loading the actual series of things in the default views in the right order.
				foreach (string omvPath in _defaultViewsWaitList)
				{
					_defaultViewsStartOrderList.Add(omvPath);
				}

				// Subscribe to get the latest list
				DataServer.IsLatestQueryCompleted += DataServer_IsLatestQueryCompleted;
                // The handler is subscribed before the batch is sent, so replies that follow any
                // resolution are observed.
                List<BackboneDataPointer> batch = DataServer.ResolvePointersViaBatch(_defaultViewsWaitList, true);
                if (batch != null)
                {
					foreach (var defaultView in batch)
					{
						if (defaultView != null)
						{
                            defaultView.PointerResolved += DefaultView_PointerResolved;
                        }
					}
				}
			}
		}

		/// <summary>
		/// Each pointer unsubscribes itself on its first resolution, whether it succeeded or
		/// failed.
		/// </summary>
		private void DefaultView_PointerResolved(object sender, PointerResolvedEventArgs e)
		{
			// Unsubscribe to the event.
			BackboneDataPointer pointer = sender as BackboneDataPointer;

			if (pointer != null)
			{
				pointer.PointerResolved -= DefaultView_PointerResolved;

				if (e.Successful)
				{
					// Get the latest version of the file to display.
					BackboneDataItem item = DataServer[pointer] as BackboneDataItem;

					if (item != null)
					{
						// The item is also passed as the user state, so
						// DataServer_IsLatestQueryCompleted can cast it back to find the path.
						DataServer.IsLatest(item, item);
					}
				}
				else
				{
					// Item is gone, so remove it from the list.
					if (_defaultViewsWaitList.Contains(pointer.FullPath))
					{
						_defaultViewsWaitList.Remove(pointer.FullPath);

						// A view that cannot be resolved is treated as a cancelled IsLatest reply,
						// so the wait list can still empty and startup can finish.
						DataServer_IsLatestQueryCompleted(sender, new OperationResultEventArgs<bool>(false, new OperationError("Deleted"), true, pointer.FullPath));
					}
				}
			}
		}

		/// <summary>
		/// Confirms, then deletes the selected applications from the data server in batches of
		/// MultipleApplicationTaskTaskItemCount. Each later batch waits for a timer tick on which a
		/// removal has been observed. The prompt defaults to No, and nothing happens without a data
		/// server.
		/// </summary>
		public void DeleteSelectedItems()
		{
			string msg = String.Format("{0}\n\n{1}", Resources.AreYouSureYouWantToDeleteSelectedApps, Resources.DeletingSelectedApps);
			string title = Resources.DeleteApps;
			DialogResult result = System.Windows.Forms.MessageBox.Show(msg, title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
			if (result == DialogResult.Yes && this.DataServer != null)
			{
				try
				{
					_multiplePlayersIndex = 0;
					_multiplePlayers = ModuleMainForm.SelectedItems.Cast<MoxieFolderItem>().ToList();
					_multipleApplicationsTaskMode = MultiplePlayerTask.Delete;

					_multiplePlayersIndex = DoApplicationDelete();

					if (_multiplePlayersIndex >= _multiplePlayers.Count)
					{
						MultipleApplicationTaskIsComplete();
					}
					else
					{
						MultipleApplicationsTaskSetupTimer();
					}
				}
				catch (Exception)
				{
					// An exception in the first batch or in the timer setup shows one generic
					// failure message. Removals already issued are not undone here.
					System.Windows.Forms.MessageBox.Show(Resources.FailedToDelete, Resources.DeleteError,
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// Deletes all selected player ID records in one call. OnCanExecuteDelete enables this only
		/// when none of them is in use.
		/// </summary>
		private void DeleteSelectedPlayerIDs()
		{
			string msg = string.Format("{0}", Resources.AreYouSureYouWantToDeleteSelectedPlayerIDs);
			string title = Resources.DeletePlayerIDs;
			DialogResult result = System.Windows.Forms.MessageBox.Show(msg, title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);

			if (result == DialogResult.Yes && this.DataServer != null)
			{
				try
				{
					List<PlayerIDRecord> selectedPlayerIDs = ModuleMainForm.SelectedItems.Cast<PlayerIDRecord>().ToList();

					// Skipped when the server holds no player ID collection or when nothing is
					// selected.
					if (DataServer.PlayerIDCollection != null && selectedPlayerIDs.Count > 0)
					{
						DataServer.DeletePlayerIDs(selectedPlayerIDs);
					}
				}
				catch (Exception)
				{
					System.Windows.Forms.MessageBox.Show(Resources.FailedToDelete, Resources.DeleteError, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		private int DoApplicationDelete()
		{
			// Cleared before each batch. RemoveApplicationCompleted or a collection Remove sets it
			// again, and the timer only runs the next delete batch after the UI has seen at least
			// one removal.
			_applicationDeletesOccured = false;
			int index = _multiplePlayersIndex;
			// Each pass handles at most MultipleApplicationTaskTaskItemCount items from the
			// current index. With 75 items the passes cover 0-29, 30-59 and 60-74. The returned
			// index is where the next timer tick resumes.
			for (int last = _multiplePlayersIndex + MultipleApplicationTaskTaskItemCount; index < _multiplePlayers.Count && index != last; index++)
			{
				DataServer.RemoveApplication(_multiplePlayers[index].Folder, _multiplePlayers[index].Folder.Pointer.Guid);
				// Deletes are spaced half a second apart. This blocks the calling thread, which is
				// the UI thread when driven by the DispatcherTimer.
				Thread.Sleep(500);
			}

			return index;
		}

		/// <summary>
		/// Reapplies the localized module name and description, then tells the host that the
		/// language changed for this module's name.
		/// </summary>
		private void DoLocalization()
		{
			base.Properties.ModuleNameLocalized = Resources.SystemManager;
			base.Properties.Description = Resources.ManagerDescription;
			base.HostExtras.LanguageChanged(base.Properties.Name);
		}

		private int DoPlayerPurge()
		{
			int index = _multiplePlayersIndex;
			// Purge runs in batches of MultiplePlayerTaskItemCount, just like restart. Players
			// whose Connected text is "false" are skipped but still consume a slot in the batch.
			for (int last = _multiplePlayersIndex + MultiplePlayerTaskItemCount; index < _multiplePlayers.Count && index != last; index++)
			{
				// "false" is compared without case, so "False" is skipped too, while "unknown" or
				// any other text still proceeds.
				if (String.Compare(_multiplePlayers[index].Connected, "false", StringComparison.OrdinalIgnoreCase) != 0)
				{
					_multiplePlayers[index].PurgeCache();
					// The 100 ms pause spaces out purge requests, so a full batch of 30 connected
					// players blocks for about 3 seconds.
					Thread.Sleep(100);
					_multiplePlayers[index].CurrentAssignedItem = string.Empty;
				}
			}

			return index;
		}

		private int DoPlayerRestart()
		{
			int index = _multiplePlayersIndex;
			// Batches of up to 30 players. The returned index past the end of _multiplePlayers
			// signals completion to the caller.
			for (int last = _multiplePlayersIndex + MultiplePlayerTaskItemCount; index < _multiplePlayers.Count && index != last; index++)
			{
				if (String.Compare(_multiplePlayers[index].Connected, "false", StringComparison.OrdinalIgnoreCase) != 0)
				{
					_multiplePlayers[index].Restart();
					// With 25 ms between restarts, a full batch of 30 players blocks for up to
					// 0.75 seconds.
					Thread.Sleep(25);
				}
			}

			return index;
		}

		/// <summary>
		/// Asks before removing a default view that failed, and saves the list at once if the user
		/// agrees. Paths that are not defaults, or that have no matching item, are ignored.
		/// </summary>
		private void EnsurePathIsRemovedFromDefaultViews(string path)
		{
			if (_modelDefaultViews != null && _modelDefaultViews.IsADefaultPath(path))
			{
				ModuleDefaultViewItem matchingModel = null;

				foreach (var model in _modelDefaultViews.ItemList)
				{
					// View paths are matched without case, and the first match wins.
					if (string.Compare(model.ViewFullPath, path, StringComparison.OrdinalIgnoreCase) == 0)
					{
						matchingModel = model;
						break;
					}
				}

				if (matchingModel != null)
				{
					string msg = string.Format(Resources.RemovePathFromDefaultListConfirmation,
							matchingModel.ViewName,
							matchingModel.ViewPath,
							Environment.NewLine);
					MessageBoxResult result = System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow,
						msg,
						Resources.RemovePathFromDefaultListConfirmationTitle,
						MessageBoxButton.YesNo,
						MessageBoxImage.Question);

					if (result == MessageBoxResult.Yes)
					{
						_modelDefaultViews.RemoveItem(path);
						_modelDefaultViews.Save();
					}
				}
			}
		}

		/// <summary>
		/// Assigns the chosen layout to every selected player ID that is not in use, saves them,
		/// and warns when some selected records were skipped because they are in use. A choice that
		/// does not resolve to a layout item gets the invalid-file message below.
		/// </summary>
		private void ExecuteAssignLayout(object sender, ExecutedRoutedEventArgs e)
		{
			string data;
			if (DataServer != null && _dialogs.SelectLayout(out data))
			{
				BackboneDataPointer pointer = DataServer.ResolvePointer(data);
				if (pointer != null && pointer.IsValid)
				{
                    BackboneDataItem resource = DataServer[pointer] as BackboneDataItem;
					if (resource != null && resource.DataType == BackboneDataType.LayoutDataType)
					{
						List<PlayerIDRecord> selectedPlayerIDs = ModuleMainForm.SelectedItems.Cast<PlayerIDRecord>().Where(p => !p.IsUsed).ToList();

						foreach (PlayerIDRecord playerIDRecord in selectedPlayerIDs)
						{
							playerIDRecord.Assignment = data;
						}

						ModuleMainForm.ActiveGridView.RefreshFilterView();
						this.DataServer.UpdatePlayerIDs(selectedPlayerIDs);
						// A selection larger than the filtered list means some player IDs were
						// already in use and were skipped, so the user is warned.
						if (ModuleMainForm.SelectedItems != null && (ModuleMainForm.SelectedItems.Count != selectedPlayerIDs.Count))
						{
							System.Windows.Forms.MessageBox.Show(Resources.PlayerGotAssignedPlayerID, Resources.PlayerGotAssigned,
								MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}

						// The return skips the invalid-file message below, which every failed
						// check falls through to.
						return;
					}
				}

				System.Windows.Forms.MessageBox.Show($"{Resources.TheFile} [{data}] {Resources.IsNotAValidScheduleFile}", Resources.InvalidFileFormat,
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Same flow as the layout command, but a media file set is recognised by its data type's
		/// storage type rather than by one exact data type.
		/// </summary>
		private void ExecuteAssignMediaFile(object sender, ExecutedRoutedEventArgs e)
		{
			string data;
			if (DataServer != null && _dialogs.SelectMediaFiles(out data))
			{
				BackboneDataPointer pointer = DataServer.ResolvePointer(data);
				if (pointer != null && pointer.IsValid)
				{
                    BackboneDataItem resource = DataServer[pointer] as BackboneDataItem;
					if (resource != null && resource.DataType.StorageType == StorageType.MediaFileSetDataStorage)
					{
						List<PlayerIDRecord> selectedPlayerIDs = ModuleMainForm.SelectedItems.Cast<PlayerIDRecord>().Where(p => !p.IsUsed).ToList();

						foreach (PlayerIDRecord playerIDRecord in selectedPlayerIDs)
						{
							playerIDRecord.Assignment = data;
						}

						this.DataServer.UpdatePlayerIDs(selectedPlayerIDs);
						ModuleMainForm.ActiveGridView.RefreshFilterView();
						if (ModuleMainForm.SelectedItems != null && (ModuleMainForm.SelectedItems.Count != selectedPlayerIDs.Count))
						{
							System.Windows.Forms.MessageBox.Show(Resources.PlayerGotAssignedPlayerID, Resources.PlayerGotAssigned,
								MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}

						return;
					}
				}
				System.Windows.Forms.MessageBox.Show($"{Resources.TheFile} [{data}] {Resources.IsNotAValidScheduleFile}", Resources.InvalidFileFormat,
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Same flow as the layout command, checking for the playlist data type.
		/// </summary>
		private void ExecuteAssignPlaylist(object sender, ExecutedRoutedEventArgs e)
		{
			string data;
			if (DataServer != null && _dialogs.SelectPlaylist(out data))
			{
				BackboneDataPointer pointer = DataServer.ResolvePointer(data);
				if (pointer != null && pointer.IsValid)
				{
                    BackboneDataItem resource = DataServer[pointer] as BackboneDataItem;
					if (resource != null && resource.DataType == BackboneDataType.PlaylistDataType)
					{
						List<PlayerIDRecord> selectedPlayerIDs = ModuleMainForm.SelectedItems.Cast<PlayerIDRecord>().Where(p => !p.IsUsed).ToList();

						foreach (PlayerIDRecord playerIDRecord in selectedPlayerIDs)
						{
							playerIDRecord.Assignment = data;
						}
						DataServer.UpdatePlayerIDs(selectedPlayerIDs);
						ModuleMainForm.ActiveGridView.RefreshFilterView();
						if (ModuleMainForm.SelectedItems != null && (ModuleMainForm.SelectedItems.Count != selectedPlayerIDs.Count))
						{
							System.Windows.Forms.MessageBox.Show(Resources.PlayerGotAssignedPlayerID, Resources.PlayerGotAssigned,
																MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}

						return;
					}
				}
				System.Windows.Forms.MessageBox.Show($"{Resources.TheFile} [{data}] {Resources.IsNotAValidScheduleFile}", Resources.InvalidFileFormat,
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Same flow as the layout command, but schedules are recognised by Extension metadata
		/// equal to "sched" without case, not by data type.
		/// </summary>
		private void ExecuteAssignSchedule(object sender, ExecutedRoutedEventArgs e)
		{
			string data;

			if (DataServer != null && _dialogs.SelectSchedule(out data))
			{
				BackboneDataPointer pointer = DataServer.ResolvePointer(data);
				if (pointer != null && pointer.IsValid)
				{
                    BackboneDataItem resource = DataServer[pointer] as BackboneDataItem;
					MetaDataField mdfExtension;

					// An item without Extension metadata falls through to the invalid-file
					// message.
					if (resource != null && resource.SystemMetadata.TryGetValue("Extension", out mdfExtension))
					{
						string ext = mdfExtension.Value as string;

						if (string.Compare(ext, "sched", StringComparison.OrdinalIgnoreCase) == 0)
						{
							List<PlayerIDRecord> selectedPlayerIDs = ModuleMainForm.SelectedItems.Cast<PlayerIDRecord>().Where(p => !p.IsUsed).ToList();
							foreach (PlayerIDRecord playerIDRecord in selectedPlayerIDs)
							{
								playerIDRecord.Assignment = data;
							}

							DataServer.UpdatePlayerIDs(selectedPlayerIDs);
							ModuleMainForm.ActiveGridView.RefreshFilterView();
							if (ModuleMainForm.SelectedItems != null && (ModuleMainForm.SelectedItems.Count != selectedPlayerIDs.Count))
							{
								System.Windows.Forms.MessageBox.Show(Resources.PlayerGotAssignedPlayerID, Resources.PlayerGotAssigned,
									MessageBoxButtons.OK, MessageBoxIcon.Warning);
							}

							return;
						}
					}
				}

				System.Windows.Forms.MessageBox.Show($"{Resources.TheFile} [{data}] {Resources.IsNotAValidScheduleFile}", Resources.InvalidFileFormat,
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void ExecuteAssignTasks(object sender, ExecutedRoutedEventArgs e)
		{
			AssignPlayerIdTasks();
		}

		/// <summary>
		/// Copies the active grid's selection to the clipboard on both system and player ID tabs.
		/// Nothing happens without SQL access to the data server or with an empty selection.
		/// </summary>
		private void ExecuteCopy(object sender, ExecutedRoutedEventArgs e)
		{
			if (!WeCanAccessDataServer() || ModuleMainForm.SelectedItems.Count == 0)
			{
				return;
			}

            if (ModuleMainForm != null && ModuleMainForm.ActiveGridView is SystemTabView)
            {
                SystemTabView systemTabView = ModuleMainForm.ActiveGridView as SystemTabView;
                if (systemTabView != null)
                {
                    ModuleMainForm.ActiveGridView.CopySelectedItemsToClipboard();
                }
            }
            else if (ModuleMainForm != null && ModuleMainForm.ActiveGridView is PlayerIdTabView)
            {
                if (ModuleMainForm != null && ModuleMainForm.ActiveGridView != null)
                {
                    ModuleMainForm.ActiveGridView.CopySelectedItemsToClipboard();
                }
            }
		}

		/// <summary>
		/// On a system tab the selected applications' locators go to the clipboard. On any other
		/// tab the player ID is copied.
		/// </summary>
		private void ExecuteCopyAlternative(object sender, ExecutedRoutedEventArgs e)
		{
			if (ModuleMainForm != null && ModuleMainForm.ActiveGridView != null)
			{
                if (ModuleMainForm.ActiveGridView is SystemTabView)
                {
                    SystemTabView systemTabView = ModuleMainForm.ActiveGridView as SystemTabView;
                    if (systemTabView != null)
                    {
                        systemTabView.CopySelectedLocatorsToClipboard();
                    }
                }
                else
                {
                    PlayerIdTabView playerIdTabView = ModuleMainForm.ActiveGridView as PlayerIdTabView;
                    if (playerIdTabView != null)
                    {
                        playerIdTabView.CopyPlayerIdToClipboard();
                    }
                }
            }
        }

		/// <summary>
		/// Any tab other than a system tab is treated as a player ID tab.
		/// </summary>
		private void ExecuteDelete(object sender, ExecutedRoutedEventArgs e)
		{
            if (ModuleMainForm != null && ModuleMainForm.ActiveGridView is SystemTabView)
            {
                DeleteSelectedItems();
            }
            else
            {
                DeleteSelectedPlayerIDs();
            }
        }

		private void ExecuteDeletePlayerFilter(object sender, ExecutedRoutedEventArgs e)
		{
			if (ModuleMainForm.ActiveGridView != null)
			{
				ModuleMainForm.DeleteFilter();
			}
		}

		/// <summary>
		/// Remote upgrade. The user confirms, machines that also host a data server, remote or file
		/// cache application are left out after a second confirmation, and the deploy dialog opens
		/// with the values kept in the static DeploymentItem.
		/// </summary>
		private void ExecuteDeploy(object sender, ExecutedRoutedEventArgs e)
		{
			DialogResult result = System.Windows.Forms.MessageBox.Show(string.Format(Resources.RemoteUpgradeMessage, Environment.NewLine, Environment.NewLine),
				Resources.RemoteUpgradeMessageTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Information, MessageBoxDefaultButton.Button2);

			if (result == DialogResult.No)
			{
				return;
			}

			DialogDeploy dialogDeploy = new DialogDeploy(System.Windows.Application.Current.MainWindow, this.DataServer, _dialogs);
			List<MoxieFolderItem> selectedApps = new List<MoxieFolderItem>();
			List<MoxieFolderItem> dataserversList = new List<MoxieFolderItem>();

			// Upgrade acts only on a system tab with a selection. Machines that also run a data
			// server, remote or file cache app are dropped, after the user agrees.
			if (ModuleMainForm.SelectedItems.Count > 0 && ModuleMainForm.ActiveGridView is SystemTabView)
			{
				//find any Data servers, and remote control. These can not be upgraded remotely
				foreach (MoxieFolderItem app in MoxieApps)
				{
					// The search runs over MoxieApps, which holds every known application and not
					// just the selection, so a co-hosted server is found even when it is not
					// selected.
					if (app.ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.MoxieDataservers 
						|| app.ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.MoxieRemote
						|| app.ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.MoxieFileCache)
					{
						dataserversList.Add(app);
					}
				}

				//remove the non-upgradable features, if the user wants to continue
				if (dataserversList.Count > 0)
				{
					bool installedNonUpgradable = false;

					// Each selected item whose machine name matches a listed application's machine
					// is excluded, and the remaining items become the upgrade set.
					foreach (var item in ModuleMainForm.SelectedItems)
					{
						if (IsNonRemoteUpgradableFeatureInstalled((MoxieFolderItem)item, dataserversList))
						{
							installedNonUpgradable = true;
						}
						else
						{
							selectedApps.Add((MoxieFolderItem)item);
						}
					}

					if (installedNonUpgradable)
					{
						// Declining stops the whole upgrade, not just the excluded machines.
						if (!RemoveNonRemoteUpgradableFeatures())
						{
							return;
						}
					}
				}
				else
				{
					foreach (var item in ModuleMainForm.SelectedItems)
					{
						selectedApps.Add((MoxieFolderItem)item);
					}
				}

				if (selectedApps.Count != 0)
				{
					dialogDeploy.DeployItemPath = (NotNullString(DeploymentItem.DeployItemPath));
					// Args always come from the fixed installer string in GetPlayerUpgradeArgs,
					// not from the stored DeployArgs, while path, user, domain and data reuse the
					// stored values.
					dialogDeploy.Args = (GetPlayerUpgradeArgs());
					dialogDeploy.User = (NotNullString(DeploymentItem.DeployUser));
					dialogDeploy.Domain = (NotNullString(DeploymentItem.DeployDomain));
					dialogDeploy.Data = (DeploymentItem.DeployData);

					bool? dialogResult = dialogDeploy.ShowDialog();
					// The deployment settings entered are stored in DeploymentItem only when the
					// dialog returns true, so later upgrades start from them.
					if (dialogResult.GetValueOrDefault() && dialogResult.HasValue)
					{
						// Save the potentially modified values to the static class
						DeploymentItem.DeployItemPath = dialogDeploy.DeployItemPath;
						DeploymentItem.DeployArgs = dialogDeploy.Args;
						DeploymentItem.DeployUser = dialogDeploy.User;
						DeploymentItem.DeployData = dialogDeploy.Data;
						DeploymentItem.DeployDomain = dialogDeploy.Domain;
						DeploymentItem.UseCredentials = dialogDeploy.UseCredentials;

						// All known applications and the filtered selection are passed along with
						// the credentials choice made in the dialog.
						DeploymentItem.DeployToSelectedPlayers(MoxieApps, selectedApps, dialogDeploy.UseCredentials);
					}
				}
				else
				{
					System.Windows.Forms.MessageBox.Show(Resources.UpgradeNoPlayersToUpgrade, Resources.UpgradeCanceled, MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
		}

		/// <summary>
		/// The fixed argument string handed to the deploy dialog for each upgrade.
		/// </summary>
		private string GetPlayerUpgradeArgs()
		{
			return "ADDLOCAL=\"Placeholder,Agent,CleanSweep,Player,ireport,RemoteDeployConsole\" LAUNCHRDC=\"1\"";
		}

		/// <summary>
		/// For each selected in-use player ID that maps to a known application, a PlayerFolder is
		/// created to load that player's items. PlayerItemsLoadingComplete then copies the settings
		/// back into the record.
		/// </summary>
		private void ExecuteGetSettings(object sender, ExecutedRoutedEventArgs e)
		{
			List<PlayerIDRecord> selectedPlayerIDs = ModuleMainForm.SelectedItems.Cast<PlayerIDRecord>().Where(p => p.IsUsed).ToList();

			foreach (PlayerIDRecord playerIDRec in selectedPlayerIDs)
			{
				MoxieFolderItem folderItem = PlayerIdLookupColumnConverter.GetPlayerFromPlayerId(playerIDRec);

				if (null != folderItem)
				{
					PlayerFolder player = new PlayerFolder(folderItem.Folder, folderItem.Connection, base.Properties.SyncCount, true, 1);
					player.PlayerId = folderItem.PlayerID;
					player.PlayerItemsComplete += this.PlayerItemsLoadingComplete;
				}
			}
		}

		private void PlayerItemsLoadingComplete(object sender, EventArgs e)
		{
			PlayerFolder player = sender as PlayerFolder;
			if (null != player)
			{
				player.PlayerItemsComplete -= PlayerItemsLoadingComplete;
				// The selection is read again when loading finishes, so a record deselected in the
				// meantime is not updated.
				List<PlayerIDRecord> selectedPlayerIDs = ModuleMainForm.SelectedItems.Cast<PlayerIDRecord>().Where(p => p.IsUsed).ToList();

				foreach (PlayerIDRecord playerIDRec in selectedPlayerIDs)
				{
					// Settings are copied only to the selected used record whose PlayerID matches
					// the loaded player. That record is then saved and copied to the clipboard.
					if (playerIDRec.PlayerID.Equals(player.PlayerId))
					{
						TransferAllSettings(playerIDRec, player);

						this.DataServer.UpdatePlayerIDs(new List<PlayerIDRecord>() { playerIDRec });
						playerIDRec.ToClipboard();
						break;
					}
				}
			}
		}

		/// <summary>
		/// Copies the player's current settings into the record field by field. Nothing is copied
		/// when either argument is null.
		/// </summary>
		private void TransferAllSettings(PlayerIDRecord playerIdRec, PlayerFolder player)
		{
			if (playerIdRec != null && player != null)
			{
				playerIdRec.Assignment = player.CurrentAssignment;
				playerIdRec.MetadataDefinitions = player.Folder.UserMetadata.ToString();
				// Position and size are cast to int. If they are floating-point values the cast
				// truncates, so 10.7 becomes 10.
				playerIdRec.Top = (int)player.Top;
				playerIdRec.Left = (int)player.Left;
				playerIdRec.Width = (int)player.Width;
				playerIdRec.Height = (int)player.Height;
				playerIdRec.ColumnOffset = player.ColumnOffset;
				playerIdRec.RowOffset = player.RowOffset;
				playerIdRec.SheetOffset = player.SheetOffset;
				playerIdRec.Logging = player.Logging;
				playerIdRec.UseMonitor = player.Monitor;
				playerIdRec.WindowLock = player.PlayerWindowLock;
				playerIdRec.WindowStyle = (int)player.WindowStyle;
				playerIdRec.WindowState = (int)player.WindowState;
				playerIdRec.MouseCursor = player.PlayerMouseCursor;
				playerIdRec.PlayerName = player.Name;
				playerIdRec.ClientIdentifier = player.PlayerId;
				playerIdRec.UseDataPipeLocalData = player.UseDataPipeLocalDataInfo;
				playerIdRec.PrimaryDataPipeServerIp = player.PrimaryDataPipeServerIp;
				playerIdRec.PrimaryDataPipePort = player.PrimaryDataPipePort;
				playerIdRec.UseSecondaryDataPipeServer = player.UseSecondaryDataPipeServer;
				playerIdRec.SecondaryDataPipeServerIp = player.SecondaryDataPipeServerIp;
				playerIdRec.SecondaryDataPipePort = player.SecondaryDataPipePort;
				playerIdRec.ScriptTaskExecutionEnabled = player.ScriptTaskExecutionEnabled;
				playerIdRec.ScriptTasks = player.Config.ScriptTasks;
				// A null transmission schedule becomes empty text. Otherwise its string form is
				// stored.
				playerIdRec.TransmissionSchedule = player.TransmissionSchedule == null ? String.Empty : player.TransmissionSchedule.ToString();
				playerIdRec.SpotContentSchedulePath = player.SpotContentSchedulePath;
				playerIdRec.LogServer = player.LogServer;
				playerIdRec.DisconnectedIndicator = player.DisconnectedIndicator;
			}
		}

		/// <summary>
		/// Opens the new player ID dialog over the server's player ID collection, then re-sorts the
		/// player ID grid whether or not an ID was added.
		/// </summary>
		private void ExecuteInsertNewPlayerId(object sender, ExecutedRoutedEventArgs e)
		{
			PlayerIDProviderData providerData = new PlayerIDProviderData(this.DataServer, this.DataServer.PlayerIDCollection);
			PlayerIdViewModel viewModel = new PlayerIdViewModel(providerData);

			NewPlayerID newPlayerIDDialog = new NewPlayerID(System.Windows.Application.Current.MainWindow, viewModel)
			{
				DataContext = viewModel
			};
			newPlayerIDDialog.ShowDialog();

			if (ModuleMainForm != null)
			{
			    PlayerIdTabView playerIDTabView = ModuleMainForm.ActiveGridView as PlayerIdTabView;
				if (playerIDTabView != null)
				{
					playerIDTabView.DoManualGridSort();
				}
			}
		}

		private void ExecuteManageCustomMetadata(object sender, ExecutedRoutedEventArgs e)
		{
			_dialogs.ShowCustomMetadataDialog();
		}

		private void ExecuteMonitorOff(object sender, ExecutedRoutedEventArgs e)
		{
			MonitorCommandOnSelectedPlayers(false);
		}

		private void ExecuteMonitorOn(object sender, ExecutedRoutedEventArgs e)
		{
			MonitorCommandOnSelectedPlayers(true);
		}

		private void ExecuteNewPlayerIdView(object sender, ExecutedRoutedEventArgs e)
		{
            if (ModuleMainForm != null)
			{
			    ModuleMainForm.AddNewUnfilteredPlayerIDTabView();
			}
		}

		private void ExecuteNewSystemView(object sender, ExecutedRoutedEventArgs e)
		{
            if (ModuleMainForm != null)
			{
				ModuleMainForm.AddNewUnfilteredSystemView();

                // The new view becomes the active grid and starts with no rows selected.
                SystemTabView systemTabView = ModuleMainForm.ActiveGridView as SystemTabView;
				if (systemTabView != null)
				{
					systemTabView.DeselectAllRows();
				}
			}
		}

		private void ExecutePlayerFilter(object sender, ExecutedRoutedEventArgs e)
		{
			if (ModuleMainForm.ActiveGridView != null)
			{
				ModuleMainForm.ActiveGridView.FilterDialog();
			}
		}

		private void ExecuteProperties(object sender, ExecutedRoutedEventArgs e)
		{
			// This guard keeps a second properties dialog from opening while one is showing.
			if (_dialogIsActive)
			{
				return;
			}

			_dialogIsActive = true;
			try
			{
				// Pipe edit rights come from the license of the connection's local server, as
				// checked by CanEnableDataPipeConfigurationChanges.
				bool pipeEditRights = CanEnableDataPipeConfigurationChanges(this.DataServer.LocalServer);

				if (ModuleMainForm.ActiveGridView is SystemTabView)
				{
					// After the application properties dialog the grid is refreshed. For player
					// IDs, the in-use warning appears whenever the dialog returns true.
					_dialogs.ShowApplicationPropertiesDialog(ModuleMainForm.SelectedItems.Cast<MoxieFolderItem>().ToList(), this.LocalServer.MetaDataStorage, pipeEditRights, LogServersHelper.LogServers.ToList());
				}
				else if (ModuleMainForm.ActiveGridView is PlayerIdTabView && _dialogs.ShowPlayerIdPropertiesDialog(ModuleMainForm.SelectedItems.Cast<PlayerIDRecord>().ToList(), this.LocalServer.MetaDataStorage, pipeEditRights))
				{
					System.Windows.Forms.MessageBox.Show(Resources.PlayerGotAssignedPlayerID, Resources.PlayerGotAssigned,
							MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				ModuleMainForm.ActiveGridView.RefreshFilterView();
			}
			finally
			{
				// Cleared in finally, so an exception inside a dialog still lets a later
				// properties command run.
				_dialogIsActive = false;
			}
		}

		private void ExecutePurgeCache(object sender, ExecutedRoutedEventArgs e)
		{
			PurgeCacheOnSelectedPlayers();
		}

		private void ExecutePurgeStudio(object sender, ExecutedRoutedEventArgs e)
		{
			PurgeStudio();
		}

		private void ExecuteRestart(object sender, ExecutedRoutedEventArgs e)
		{
			RestartSelectedPlayers();
		}

		/// <summary>
		/// Reboots the computers behind the selected applications. Machines that also run a remote
		/// or file cache application are excluded after a prompt, and a final confirmation defaults
		/// to No.
		/// </summary>
		private void ExecuteRestartComputer(object sender, ExecutedRoutedEventArgs e)
		{
			List<MoxieFolderItem> selectedApps = new List<MoxieFolderItem>();
			List<MoxieFolderItem> nonRestartableList = new List<MoxieFolderItem>();

			if (ModuleMainForm.SelectedItems.Count > 0 && ModuleMainForm.ActiveGridView is SystemTabView)
			{
				//find any remote control and file cache applications. These are non-restartable
				foreach (MoxieFolderItem app in MoxieApps)
				{
					if (app.ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.MoxieRemote
						|| app.ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.MoxieFileCache)
					{
						nonRestartableList.Add(app);
					}
				}

				//remove the computers running them, if the user wants to continue
				if (nonRestartableList.Count > 0)
				{
					bool installedNonRestartable = false;

					foreach (var item in ModuleMainForm.SelectedItems)
					{
						// The same machine-name check excludes computers running remote or
						// file-cache apps from reboot.
						if (IsNonRemoteUpgradableFeatureInstalled((MoxieFolderItem)item, nonRestartableList))
						{
							installedNonRestartable = true;
						}
						else
						{
							selectedApps.Add((MoxieFolderItem)item);
						}
					}

					if (installedNonRestartable)
					{
						if (!RemoveNonRebootableComputers())
						{
							return;
						}
					}
				}
				else
				{
					foreach (var item in ModuleMainForm.SelectedItems)
					{
						selectedApps.Add((MoxieFolderItem)item);
					}
				}

				if (selectedApps.Count != 0)
				{
					DialogResult result = System.Windows.Forms.MessageBox.Show(string.Format("{0}{1}{2}{3}",
						Resources.RestartComputersWarning,
						Environment.NewLine,
						Environment.NewLine,
						Resources.RestartComputersQuestion),
						Resources.RemoteUpgradeMessageTitle,
						MessageBoxButtons.YesNo,
						MessageBoxIcon.Exclamation,
						MessageBoxDefaultButton.Button2);

					if (result == DialogResult.No)
					{
						return;
					}
					else
					{
						foreach (MoxieFolderItem item in selectedApps)
						{
							// Reboot requests are issued one after another with no batching or
							// pause.
							item.RebootComputer();
						}
					}
				}
				else
				{
					System.Windows.Forms.MessageBox.Show(Resources.RestartNoPlayersToRestart, Resources.RestartCanceled, MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
		}

		private void ExecuteSaveAs(object sender, ExecutedRoutedEventArgs e)
		{
			var view = ModuleMainForm.ActiveGridView;
			if (view != null)
			{
                SaveAsView(view);
            }
		}

        /// <summary>
        /// Prompts for a location starting from the tab's description and saves the view XML there.
        /// On success the tab is renamed and marked unmodified, and the path is added to recent
        /// items.
        /// </summary>
        public bool SaveAsView(ITabView view)
        {
            // The "*" marking an unsaved tab is stripped before the name is offered as the save
            // path.
            string path = view.ParentDockWindow.Description.Replace("*", "");
            string localPath;
            bool pathOk = false;

            // Get a path to save the file if the file is a new SystemView or they are saving as a different name
            if (_dialogs.SaveView(view, path, out localPath))
            {
                // We have a path, save the data to the view.
                if (SaveSystemView(localPath, view.ViewToXmlString(), GetViewExtension(view)))
                {
                    //bookkeeping
                    view.Modified = false;
                    view.DataServerItem = localPath;
                    // The tab title and recent-items name use the last "|" segment of the path.
                    ModuleMainForm.IdentifyDockWindow(ModuleMainForm.ActiveDockWindow, localPath.Substring(localPath.LastIndexOf("|") + 1), localPath);
                    // Example: "||Views|Floor 2" shows as "Floor 2". A local path with no "|"
                    // gives LastIndexOf -1, so the whole path is kept.
                    RecentItems.Add(localPath.Substring(localPath.LastIndexOf("|") + 1), localPath);
                    pathOk = true;
                }
            }
            return pathOk;
        }

        /// <summary>
        /// The type of view chooses the extension, and any view that is not a SystemTabView is
        /// treated as a player ID view. The result is stored as Extension metadata on server items.
        /// </summary>
        public static string GetViewExtension(ITabView view)
        {
            return view is SystemTabView ? "systemview" : "playeridview";
        }

        public bool SaveView(ITabView view)
        {
            string path = view.ParentDockWindow.Description;
            // A description starting with "*" means the view was never saved, so the user goes to
            // Save As instead.
            if (!string.IsNullOrEmpty(path) && !path.StartsWith("*") && SaveSystemView(path, view.ViewToXmlString(), GetViewExtension(view)))
            {
                view.Modified = false;
                view.DataServerItem = path;
                return true;
            }

            return SaveAsView(view);
        }

        private bool CheckFolderAccess(BackboneConnection backboneConnection, BackboneDataFolder selectedFolder)
		{
			// Permission is granted only when the folder allows new items, the connection may
			// append-publish, and the folder's AccessAttributes include both Readable and
			// Writeable.
			bool canAppendAndNotReadOnlyOrSystem = BackboneDataPermissions.IsNewItemPermitted(selectedFolder);

			if (canAppendAndNotReadOnlyOrSystem && backboneConnection.CanAppendPublish(selectedFolder))
			{
				AccessAttributes accessAttributes;

				// Metadata of any other data type is ignored, and full rights are assumed.
				if (selectedFolder.SystemMetadata.TryGetValue("AccessAttributes", out MetaDataField mdfAccessAttributes) &&
					(mdfAccessAttributes.DataType == BackboneDataType.AccessAttributesDataType))
				{
					accessAttributes = (AccessAttributes)mdfAccessAttributes.Value;
				}
				else
				{
					// Folders without AccessAttributes metadata are treated as having full rights.
					accessAttributes = AccessAttributes.Readable | AccessAttributes.Writeable | AccessAttributes.Deleteable | AccessAttributes.Renameable | AccessAttributes.Executable | AccessAttributes.Moveable;//default rights
				}

				AccessAttributes required = AccessAttributes.Readable | AccessAttributes.Writeable;
				return (accessAttributes & required) == required;
			}

			return false;
		}

		private void ExecuteSave(object sender, ExecutedRoutedEventArgs e)
		{
            var view = ModuleMainForm.ActiveGridView;
			if (view != null)
			{
                SaveView(view);
			}
		}

		/// <summary>
		/// Mirrors PersistTransmissionSchedule for views but has no local fallback. Locators go to
		/// the server, other paths are written as local files, and any refusal returns false.
		/// </summary>
		private bool SaveSystemView(string filename, string data, string extension)
		{
			if (LocatorTokenizer.IsLocator(filename))
			{
				// A locator save with no data server connection falls through to return false and
				// shows no message.
				if (DataServer != null && LocalServer.IsDataServerConnected)
				{
					BackboneDataPointer pointer = DataServer.ResolvePointer(filename);
					if (pointer != null && pointer.IsValid)
					{
						BackboneDataItem resource = DataServer[pointer] as BackboneDataItem;
						if (resource == null || resource.Parent == null || resource.Parent == DataServer.Root || !CheckFolderAccess(DataServer, resource.Parent))
						{
							ShowAccessDeniedMessage(Resources.UnableToSaveFileChanges);
							return false;
						}
						else
						{
							if (resource.SystemMetadata.TryGetValue("Extension", out MetaDataField ext))
							{
								ext.Value = extension;
							}
							else
							{
								resource.SystemMetadata.Add("Extension", new MetaDataField("Extension", extension));
							}

							// Overwriting an existing server item stamps it with PlayerViewDataType,
							// the same data type new items get.
							resource.DataType = BackboneDataType.PlayerViewDataType;
							resource.Value = data;
							return true;
						}
					}
					else
					{
                        LocatorTokenCollection tokens = LocatorTokenizer.Parse(filename);

                        int endIndex = tokens.Count - 1;
						BackboneDataPointer folderPointer = DataServer.ResolveTokens(tokens, endIndex);
						if (folderPointer != null && folderPointer.IsValid)
						{
                            BackboneDataFolder selectedFolder = DataServer.GetFolder(folderPointer);
							if (selectedFolder == null || selectedFolder == DataServer.Root || !CheckFolderAccess(DataServer, selectedFolder))
							{
								ShowAccessDeniedMessage(Resources.UnableToSaveFileChanges);
								return false;
							}
							else
							{
								BackboneDataItem newItem = new BackboneDataItem(tokens[endIndex].Name, data, BackboneDataType.PlayerViewDataType);
								newItem.SystemMetadata.Add("Extension", new MetaDataField("Extension", extension));
								DataServer.AppendPublishItem(selectedFolder, newItem);
								DataServer.PublishFolder(selectedFolder);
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
					// Local files are written as given, without appending an extension. Only
					// access and I/O errors are caught here, so other exceptions, such as one for
					// an invalid path, reach the caller.
					File.WriteAllText(filename, data);
					return true;
				}
				catch (UnauthorizedAccessException)
				{
					ShowAccessDeniedMessage(Resources.UnableToSaveFileChanges);
				}
				catch (IOException)
				{
					ShowAccessDeniedMessage(Resources.UnableToSaveFileChanges);
				}
			}
			return false;
		}

		private void ShowAccessDeniedMessage(string text)
		{
			System.Windows.Forms.MessageBox.Show(text, Resources.AccessDenied, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		private void ExecuteSelectColumns(object sender, ExecutedRoutedEventArgs e)
		{
			_dialogs.ShowColumnsSelector(ModuleMainForm.ActiveGridView, this.LocalServer.MetaDataStorage);
		}

		/// <summary>
		/// Assigns the chosen schedule path to the selected MoxieStudio applications on a system
		/// tab, or to every selected record on a player ID tab, then refreshes the grid.
		/// </summary>
		private void ExecuteSelectTransmissionSchedule(object sender, ExecutedRoutedEventArgs e)
		{
			if (ModuleMainForm == null)
			{
				return;
			}

			string localPath = string.Empty;
			if (_dialogs.SelectTransmissionSchedule(Resources.TransmissionScheduleSelectLabel, out localPath, false))
			{
                if (ModuleMainForm.ActiveGridView is SystemTabView)
                {
                    List<MoxieFolderItem> selectedApps = ModuleMainForm.SelectedItems.Cast<MoxieFolderItem>().Where(p => p.ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.MoxieStudio).ToList();

                    foreach (MoxieFolderItem app in selectedApps)
                    {
                        app.TransmissionSchedule = localPath;
                        app.SignalClientConfigWasModified();
                    }
                }
                else if (ModuleMainForm.ActiveGridView is PlayerIdTabView)
				{
					// No in-use filter is applied here, because
					// OnCanExecuteAssignTransmissionSchedule enables the command on a player ID
					// tab only when every selected record is unused.
					List<PlayerIDRecord> selectedPlayerIDRecords = ModuleMainForm.SelectedItems.Cast<PlayerIDRecord>().ToList();

					foreach (PlayerIDRecord playerIDRecord in selectedPlayerIDRecords)
					{
						playerIDRecord.TransmissionSchedule = localPath;
					}
					DataServer.UpdatePlayerIDs(selectedPlayerIDRecords);
				}
				ModuleMainForm.ActiveGridView.RefreshFilterView();
			}
		}

		private void ExecuteTransmissionScheduleAdd(object sender, ExecutedRoutedEventArgs e)
		{
			CreateNewTransmissionSchedule();
		}

		private void ExecuteTransmissionScheduleEdit(object sender, ExecutedRoutedEventArgs e)
		{
			OpenTransmissionScheduleForEdit();
		}

		private void ExecuteTransmissionScheduleTransmitClear(object sender, ExecutedRoutedEventArgs e)
		{
			ClearTransmissionScheduleOnSelectedPlayers();
		}

		private void ExecuteTransmissionScheduleTransmitNow(object sender, ExecutedRoutedEventArgs e)
		{
			AssignScheduledContentNow();
		}

		private void ExecutePlayerIdPaste(object sender, ExecutedRoutedEventArgs e)
		{
            if (ModuleMainForm != null && ModuleMainForm.ActiveGridView != null)
            {
                PlayerIdTabView playerIdTabView = ModuleMainForm.ActiveGridView as PlayerIdTabView;
                if (playerIdTabView != null)
                {
                    playerIdTabView.LoadFromClipboard();
                }
            }
        }

		private void ExecuteCopyPlayerId(object sender, ExecutedRoutedEventArgs e)
		{
            if (ModuleMainForm != null && ModuleMainForm.ActiveGridView != null)
            {
                PlayerIdTabView playerIdTabView = ModuleMainForm.ActiveGridView as PlayerIdTabView;
                if (playerIdTabView != null)
                {
                    playerIdTabView.CopyPlayerIdToClipboard();
                }
            }
        }

		/// <summary>
		/// Created once and reused, so StatusBarContent and the PlayersStatus setters all share one
		/// control.
		/// </summary>
		private StatusBarCtrl GetStatusControl()
		{
			if (_statusBarOut == null)
			{
				_statusBarOut = new StatusBarCtrl();
				_statusBarOut.Margin = new Thickness(6, 0, 6, 0);
				_statusBarOut.VerticalAlignment = System.Windows.VerticalAlignment.Center;
				_statusBarOut.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
			}

			return _statusBarOut;
		}

		/// <summary>
		/// "true" and "unknown" count as connected and "false" does not, all compared without case.
		/// For example, "Unknown" gives true.
		/// </summary>
		private bool IsConnected(MoxieFolderItem app)
		{
			if (String.Compare(app.Connected, "true", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return true;
			}
			else if (String.Compare(app.Connected, "unknown", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return true;
			}
			else if (String.Compare(app.Connected, "false", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return false;
			}

			// Connected values other than true, unknown or false fall back to the status text. A
			// player whose status shows monitor-off counts as disconnected.
			return !app.CurrentStatus.Contains(Localized.GetCommonString(Localized.MoxieCommon.MonitorOff));
		}

		/// <summary>
		/// Determine if the machine we are about to remote upgrade has any important software we can't remote install
		/// </summary>
		/// <param name="item">player about to be upgraded</param>
		/// <param name="dataServers">list of remote installable features</param>
		/// <returns></returns>
		private bool IsNonRemoteUpgradableFeatureInstalled(MoxieFolderItem item, IEnumerable<MoxieFolderItem> dataServers)
		{
			// Machine names are compared only up to the first space in Computer, ignoring case.
			string playerMachineName = item.Computer.IndexOf(' ') == -1 ? item.Computer : item.Computer.Substring(0, item.Computer.IndexOf(' '));

			foreach (MoxieFolderItem app in dataServers)
			{
				// Example: a Computer value of "HOST01 extra" reduces to "HOST01", which matches
				// "host01".
				string applicationMachineName = app.Computer.IndexOf(' ') == -1 ? app.Computer : app.Computer.Substring(0, app.Computer.IndexOf(' '));
				// The type test repeats the filter the callers used when they built the list.
				if (app.ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.MoxieDataservers
					 || app.ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.MoxieRemote
					 || app.ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.MoxieFileCache)
				{
					if (String.Compare(playerMachineName, applicationMachineName, StringComparison.OrdinalIgnoreCase) == 0)
					{
						return true;
					}
				}
			}

			return false;
		}

		private bool LocalServerConnected()
		{
			return LocalServer != null && LocalServer.IsDataServerConnected;
		}

		/// <summary>
		/// Turning screens off needs a confirmation that defaults to No, while turning them on does
		/// not. Only MoxieStudio applications not reporting "false" receive the command.
		/// </summary>
		private void MonitorCommandOnSelectedPlayers(bool on)
		{
			if (!on)
			{
				string title = Resources.ScreenOffWarning;
				string warning = $"{Resources.ScreenOffWarningMessage}{Environment.NewLine + Environment.NewLine}{Resources.ScreenOffWarningQuestion}";

				DialogResult result = System.Windows.Forms.MessageBox.Show(warning, title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);

				if (result != DialogResult.Yes)
				{
					return;
				}
			}

			List<MoxieFolderItem> selectedApps = ModuleMainForm.SelectedItems.Cast<MoxieFolderItem>().ToList();
			foreach (var app in selectedApps)
			{
				if (app.ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.MoxieStudio)
				{
                    if (string.Compare(app.Connected, "false", StringComparison.OrdinalIgnoreCase) != 0)
                    {
                    	app.MonitorCommand(on);
                    }
				}
			}
		}

		private void MultipleApplicationsTaskSetupTimer()
		{
			// Any earlier timer is detached first, so only one Tick handler drives the batch
			// state.
			if (_multipleApplicationsTaskTimer != null)
			{
				_multipleApplicationsTaskTimer.Stop();
				_multipleApplicationsTaskTimer.Tick -= MultipleApplicationsTaskTimer_Tick;
				_multipleApplicationsTaskTimer = null;
			}

			_multipleApplicationsTaskTimer = new DispatcherTimer();
			// Ten seconds between batches.
			_multipleApplicationsTaskTimer.Interval = new TimeSpan(0, 0, 0, 10);
			_multipleApplicationsTaskTimer.Tick += MultipleApplicationsTaskTimer_Tick;
			_multipleApplicationsTaskTimer.Start();
		}

		private void MultipleApplicationsTaskTimer_Tick(object sender, EventArgs e)
		{
			// The timer is stopped during the batch so a slow batch cannot overlap the next tick.
			// The finally block restarts it only if MultipleApplicationTaskIsComplete has not
			// nulled it.
			_multipleApplicationsTaskTimer.Stop();
			try
			{
				switch (_multipleApplicationsTaskMode)
				{
					case MultiplePlayerTask.Restart:
						_multiplePlayersIndex = DoPlayerRestart();
						break;
					case MultiplePlayerTask.Purge:
						_multiplePlayersIndex = DoPlayerPurge();
						break;
					case MultiplePlayerTask.Delete:
						// In delete mode, a tick with no removals observed since the last batch
						// does nothing and waits for the next tick.
						if (_applicationDeletesOccured) //better to allow the updates to the UI occur before doing any more work
						{
							_multiplePlayersIndex = DoApplicationDelete();
						}
						break;
				}

				// In delete mode a skipped tick leaves the index unchanged, so completion waits
				// for a tick that actually runs a batch.
				if (_multiplePlayersIndex >= _multiplePlayers.Count)
				{
					MultipleApplicationTaskIsComplete();
				}
			}
			finally
			{
				if (_multipleApplicationsTaskTimer != null)
				{
					_multipleApplicationsTaskTimer.Start();
				}
			}
		}

		/// <summary>
		/// After this, _multiplePlayers is null. OnCanExecutePurge tests that to re-enable purge,
		/// and the restart and delete checks test the null timer.
		/// </summary>
		private void MultipleApplicationTaskIsComplete()
		{
			if (_multipleApplicationsTaskTimer != null)
			{
				_multipleApplicationsTaskTimer.Stop();
				_multipleApplicationsTaskTimer.Tick -= MultipleApplicationsTaskTimer_Tick;
				_multipleApplicationsTaskTimer = null;
			}

			_multiplePlayers.Clear();
			_multiplePlayers = null;
		}

		private string NotNullString(string value)
		{
			if (value == null)
			{
				return string.Empty;
			}
			return value;
		}

		/// <summary>
		/// Generic commands stay enabled until a shutdown has been requested.
		/// </summary>
		private void OnCanDoCommand(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = ModuleMainForm.ShutDownRequest == false;
		}

		/// <summary>
		/// Open also needs a connected data server.
		/// </summary>
		private void OnCanDoOpenCommand(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = ModuleMainForm.ShutDownRequest == false && LocalServer.IsDataServerConnected;
		}

		/// <summary>
		/// Adding player IDs needs SQL access, the server policy requiring player IDs, and an
		/// active player ID tab.
		/// </summary>
		private void OnCanExecuteAddPlayerId(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = WeCanAccessDataServer() && this.LocalServer.PlayerMustUsePlayerId && ModuleMainForm.ActiveGridView is PlayerIdTabView;
		}

		private void OnCanExecuteCopyPlayerId(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = WeCanAccessDataServer() && ModuleMainForm.SelectedItems.Count == 1 && ModuleMainForm.ActiveGridView is PlayerIdTabView;
		}

		private void OnCanExecuteAssignedPlayerIdPaste(object sender, CanExecuteRoutedEventArgs e)
		{
			// Returning early leaves CanExecute at its default false.
			if (!WeCanAccessDataServer() || ModuleMainForm.SelectedItems.Count == 0)
			{
				return;
			}

			e.CanExecute = PlayerIDRecord.PlayerIdRecordInClipboard();
		}

		/// <summary>
		/// Leaving CanExecute unset means false. On a player ID tab the command needs a connection,
		/// a selection and only unused records. Elsewhere it needs a file cache connection and a
		/// system tab selection made only of MoxieStudio applications.
		/// </summary>
		private void OnCanExecuteAssignTransmissionSchedule(object sender, CanExecuteRoutedEventArgs e)
		{
			if (ModuleMainForm == null)
			{
				return;
			}


			if (ModuleMainForm.ShutDownRequest == false)
			{
				bool result = false;

				if (ModuleMainForm.ActiveGridView is PlayerIdTabView)
				{
					result = LocalServerConnected() && ModuleMainForm.SelectedItems.Count > 0 && ModuleMainForm.SelectedItems.Cast<PlayerIDRecord>().All(p => !p.IsUsed);
				}
				else if (LocalServer != null && LocalServer.IsDataServerConnected && LocalServer.IsDataServerFileCacheConnected == true)
				{
					if (LocalServer.IsDataServerFileCacheConnected == true)
					{
						if (ModuleMainForm.SelectedItems.Count > 0 && ModuleMainForm.ActiveGridView is SystemTabView)
						{
							result = ModuleMainForm.SelectedItems.Cast<MoxieFolderItem>().All(p => p.ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.MoxieStudio);
						}
					}
				}

				e.CanExecute =  result;
			}
		}

		private void OnCanExecuteChangePassPhraseCommand(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = this.LocalServer.IsDataServerConnected && this._passPhraseModel != null && this._passPhraseModel.SelectedItems != null && this._passPhraseModel.SelectedItems.Count == 1;
		}

		/// <summary>
		/// Enabled only when there is something to clear. On a player ID tab some selected record
		/// must have a schedule and none may be in use. On a system tab all selected items must be
		/// MoxieStudio applications and at least one must have a schedule path in its config.
		/// </summary>
		private void OnCanExecuteClearTransmissionSchedule(object sender, CanExecuteRoutedEventArgs e)
		{
			if (ModuleMainForm == null)
			{
				return;
			}

			if (ModuleMainForm.ShutDownRequest == false)
			{
				bool result = false;
				if (ModuleMainForm.ActiveGridView is PlayerIdTabView)
				{
					if (LocalServerConnected())
					{
						result = ModuleMainForm.SelectedItems.Cast<PlayerIDRecord>().Any(p => !String.IsNullOrEmpty(p.TransmissionSchedule));
						if (result)
						{
							result = ModuleMainForm.SelectedItems.Cast<PlayerIDRecord>().All(p => !p.IsUsed);
						}
					}
				}
				else if (LocalServerConnected() && ModuleMainForm.ActiveGridView is SystemTabView)
				{
					result = ModuleMainForm.SelectedItems.Cast<MoxieFolderItem>().All(p => p.ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.MoxieStudio);
					if (result)
					{
						result = ModuleMainForm.SelectedItems.Cast<MoxieFolderItem>().Any(p => (p.ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.MoxieStudio && p.Config != null && !String.IsNullOrEmpty(p.Config.TransmissionSchedulePath)));						
					}
				}

				e.CanExecute = result;
			}
		}

		/// <summary>
		/// Enabled only for the add/remove columns button parameter, and only while favourite-field
		/// metadata is available from the local server.
		/// </summary>
		private void OnCanExecuteColumns(object sender, CanExecuteRoutedEventArgs e)
		{
			if (LocalServer.IsDataServerConnected && ModuleMainForm.ShutDownRequest == false)
			{
				IButtonCommandParameter buttonParam = e.Parameter as IButtonCommandParameter;

				if (buttonParam != null && ModuleMainForm != null && ModuleMainForm.ActiveGridView != null && e.Command == SystemManagerCommands.AddRemoveColumns)
				{
					e.CanExecute = LocalServerConnected() && this.LocalServer.MetaDataStorage != null && this.LocalServer.MetaDataStorage.FavoriteFieldsMetaData != null;
				}
			}
		}

		private void OnCanExecuteCopy(object sender, CanExecuteRoutedEventArgs e)
		{
			if (LocalServer.IsDataServerConnected && ModuleMainForm.ShutDownRequest == false)
			{
				e.CanExecute = LocalServerConnected() && ModuleMainForm != null && ModuleMainForm.SelectedItems.Count > 0;
			}
		}

		/// <summary>
		/// A system tab allows copying locators for any non-empty selection. Other tabs need
		/// exactly one record, since a single player ID is copied.
		/// </summary>
		private void OnCanExecuteCopyAlternative(object sender, CanExecuteRoutedEventArgs e)
		{
            if (ModuleMainForm.ActiveGridView is SystemTabView)
            {
                if (LocalServer.IsDataServerConnected && ModuleMainForm.ShutDownRequest == false)
                {
                    e.CanExecute = LocalServerConnected() && ModuleMainForm != null && ModuleMainForm.SelectedItems.Count > 0;
                }
            }
            else
            {
                if (LocalServer.IsDataServerConnected && ModuleMainForm.ShutDownRequest == false)
                {
                    e.CanExecute = LocalServerConnected() && ModuleMainForm != null && ModuleMainForm.SelectedItems.Count == 1;
                }
            }
        }

        /// <summary>
        /// Blocked while any batch job timer is running. On a player ID tab the collection must be
        /// non-empty and every selected record unused.
        /// </summary>
        private void OnCanExecuteDelete(object sender, CanExecuteRoutedEventArgs e)
		{
			if (LocalServer.IsDataServerConnected && ModuleMainForm.ShutDownRequest == false)
			{
				if (ModuleMainForm.SelectedItems.Count == 0)
				{
					return;
				}

				bool result = LocalServerConnected() && ModuleMainForm != null && _multipleApplicationsTaskTimer == null;

				if (result)
				{
					if (ModuleMainForm.ActiveGridView is SystemTabView)
					{
						// A remote app can be deleted only while it is not connected.
						result = ModuleMainForm.SelectedItems.Cast<MoxieFolderItem>().All(p => p.ApplicationId != KnownMoxieFullTrustApps.KnownMoxieApp.MoxieRemote || p.ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.MoxieRemote && !p.Connected.Equals("true", StringComparison.OrdinalIgnoreCase));
					}
					else
					{
						result = DataServer.PlayerIDCollection.Count > 0 && ModuleMainForm.SelectedItems.Cast<PlayerIDRecord>().All(p => !p.IsUsed);
					}
				}

				e.CanExecute = result;
			}
		}

		private void OnCanExecuteDeletePlayerFilter(object sender, CanExecuteRoutedEventArgs e)
		{
			if (LocalServer.IsDataServerConnected && ModuleMainForm.ShutDownRequest == false)
			{
				e.CanExecute = false;
				if (ModuleMainForm.ActiveGridView != null)
				{
					e.CanExecute = ModuleMainForm.ActiveGridView.Filtered() && LocalServerConnected();
				}
			}
		}

		private void OnCanExecuteIsDataServerConnected(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = this.LocalServer.IsDataServerConnected;
		}

		private void OnCanExecuteManageCustomMetadata(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		/// <summary>
		/// Depends only on the player ID policy, not on a connection.
		/// </summary>
		private void OnCanExecuteNewPlayerId(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = this.LocalServer.PlayerMustUsePlayerId;
		}

		/// <summary>
		/// Besides enabling the command, this keeps the Filter button's checked state in step with
		/// whether the active grid is filtered.
		/// </summary>
		private void OnCanExecutePlayerFilter(object sender, CanExecuteRoutedEventArgs e)
		{
			if (LocalServer.IsDataServerConnected && ModuleMainForm.ShutDownRequest == false)
			{
				IButtonCommandParameter buttonParam = e.Parameter as IButtonCommandParameter;
				if (buttonParam != null && ModuleMainForm != null && ModuleMainForm.ActiveGridView != null && e.Command == SystemManagerCommands.Filter)
				{
					buttonParam.IsChecked = ModuleMainForm.ActiveGridView.Filtered();
					buttonParam.ValueChanged = true;
					e.CanExecute = LocalServerConnected() && this.LocalServer.MetaDataStorage != null && this.LocalServer.MetaDataStorage.FavoriteFieldsMetaData != null;
				}
			}
		}

		/// <summary>
		/// Shared by the assign commands: it needs the player ID policy, a player ID tab and only
		/// unused records.
		/// </summary>
		private void OnCanExecutePlayerIdFunctions(object sender, CanExecuteRoutedEventArgs e)
		{
			if (!WeCanAccessDataServer() || ModuleMainForm.SelectedItems.Count == 0)
			{
				return;
			}

			e.CanExecute = this.LocalServer.PlayerMustUsePlayerId && ModuleMainForm.ActiveGridView is PlayerIdTabView && ModuleMainForm.SelectedItems.Cast<PlayerIDRecord>().All(p => !p.IsUsed);
		}

		/// <summary>
		/// The inverse record test: Get Settings needs every selected record to be in use.
		/// </summary>
		private void OnCanExecuteGetSettingsPlayerId(object sender, CanExecuteRoutedEventArgs e)
		{
			if (!WeCanAccessDataServer() || ModuleMainForm.SelectedItems.Count == 0)
			{
				return;
			}

			e.CanExecute = this.LocalServer.PlayerMustUsePlayerId && ModuleMainForm.ActiveGridView is PlayerIdTabView && ModuleMainForm.SelectedItems.Cast<PlayerIDRecord>().All(p => p.IsUsed);
		}

		/// <summary>
		/// On a player ID tab every selected record must be unused. On a system tab any non-empty
		/// selection is enough.
		/// </summary>
		private void OnCanExecuteProperties(object sender, CanExecuteRoutedEventArgs e)
		{
			bool result = ModuleMainForm.ShutDownRequest == false && LocalServerConnected() && ModuleMainForm != null && ModuleMainForm.ActiveGridView != null && ModuleMainForm.ActiveGridView.SelectedItems.Count != 0;

			if (result && ModuleMainForm.ActiveGridView is PlayerIdTabView)
			{
				result = ModuleMainForm.SelectedItems.Cast<PlayerIDRecord>().All(p => !p.IsUsed);
			}

			e.CanExecute = result;
		}

		/// <summary>
		/// Purge and the screen commands need a connection, no running batch, and only MoxieStudio
		/// applications whose Connected text is exactly "true", compared without case. This is
		/// stricter than IsConnected, which also accepts "unknown".
		/// </summary>
		private void OnCanExecutePurge(object sender, CanExecuteRoutedEventArgs e)
		{
			if (ModuleMainForm.ShutDownRequest == false)
			{
				if (ModuleMainForm.ActiveGridView is PlayerIdTabView)
				{
					return;
				}

				bool result = LocalServerConnected() && ModuleMainForm != null && _multipleApplicationsTaskTimer == null && _multiplePlayers == null && ModuleMainForm.SelectedItems.Count > 0;

				if (result && ModuleMainForm.ActiveGridView is SystemTabView)
				{
					result = ModuleMainForm.SelectedItems.Cast<MoxieFolderItem>().All(p => p.ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.MoxieStudio && String.Compare(p.Connected, "true", true) == 0);
				}

				e.CanExecute = result;
			}
		}

		private void OnCanExecutePurgeStudio(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		/// <summary>
		/// Also unchecks the toggle button whenever no shutdown is pending. Restart accepts the
		/// "unknown" connection state through IsConnected, unlike purge.
		/// </summary>
		private void OnCanExecuteRestart(object sender, CanExecuteRoutedEventArgs e)
		{
			if (ModuleMainForm.ShutDownRequest == false)
			{
				IButtonCommandParameter command = e.Parameter as IButtonCommandParameter;
				if (command != null)
				{
					command.IsChecked = false;
				}

				if (ModuleMainForm.ActiveGridView is PlayerIdTabView)
				{
					return;
				}

				bool result = LocalServerConnected() && _multipleApplicationsTaskTimer == null && ModuleMainForm != null && ModuleMainForm.SelectedItems.Count > 0;

				if (result && ModuleMainForm.ActiveGridView is SystemTabView)
				{
					result = ModuleMainForm.SelectedItems.Cast<MoxieFolderItem>().All(p => IsConnected(p)
						&& p.ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.MoxieStudio);
				}

                e.CanExecute = (LocalServer.IsDataServerConnected) && result;
			}
		}

		/// <summary>
		/// Transmit Now is offered only when every selected application uses scheduled transmission
		/// and is not already showing the schedule's assigned path.
		/// </summary>
		private void OnCanExecuteTransmissionScheduleTransmitNow(object sender, CanExecuteRoutedEventArgs e)
		{
			if (ModuleMainForm.ShutDownRequest == false)
			{
				if (ModuleMainForm.ActiveGridView is PlayerIdTabView)
				{
					return;
				}

				bool result = false;
				if (LocalServerConnected() && ModuleMainForm.ActiveGridView is SystemTabView)
				{
					result = ModuleMainForm.SelectedItems.Cast<MoxieFolderItem>().All(p => IsConnected(p) &&
						p.ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.MoxieStudio
						&& p.Config != null
						&& p.Config.UseScheduledTransmission
						&& String.Compare(p.CurrentAssignedItem, p.Config.TransmissionAssignedPath, StringComparison.OrdinalIgnoreCase) != 0);
				}

                e.CanExecute = (LocalServer.IsDataServerConnected) && result;
			}
		}

		/// <summary>
		/// Sets the button's checked state to show whether the current view is already a default.
		/// Only views saved on the data server can be toggled.
		/// </summary>
		private void OnCanMakeCurrentViewDefault(object sender, CanExecuteRoutedEventArgs e)
		{
			IButtonCommandParameter buttonParam = e.Parameter as IButtonCommandParameter;
			ITabView currentView = ModuleMainForm.ActiveGridView;

			if (buttonParam != null && currentView != null && currentView.ParentDockWindow != null && currentView.ParentDockWindow.Description != null)
			{
				string path = currentView.ParentDockWindow.Description;

				if (String.IsNullOrEmpty(path))
				{
					e.CanExecute = false;
					return;
				}
				// Only data server locators, which start with "||", can be default views.
				if (!path.StartsWith("||"))
				{
					e.CanExecute = false;
					return;
				}

				if (_modelDefaultViews.IsADefaultPath(path))
				{
					buttonParam.IsChecked = true;
				}
				else
				{
					buttonParam.IsChecked = false;
				}
			}
			else
			{
				if (buttonParam != null)
				{
					buttonParam.ValueChanged = true;
				}
				e.CanExecute = false;
				return;
			}

			buttonParam.ValueChanged = true;
			e.CanExecute = true;
		}

		private void OnExecuteAddPassPhrase(object sender, ExecutedRoutedEventArgs e)
		{
			AddPassPhrase();
		}

		private void OnExecuteBrowseToSelectDefaultViews(object sender, ExecutedRoutedEventArgs e)
		{
			AddNewDefaultViews();
		}

		private void OnExecuteChangeDefaultPlayerContent(object sender, ExecutedRoutedEventArgs e)
		{
			ChangeDefaultPlayerContent();
		}

		/// <summary>
		/// Uses the transmission schedule picker, whereas ChangeDefaultTransmissionSchedule uses
		/// the generic resource picker. The value reaches the server when the options are applied.
		/// </summary>
		private void OnExecuteChangeDefaultTransmissionSchedule(object sender, ExecutedRoutedEventArgs e)
		{
			string path = string.Empty;

			if (_dialogs.SelectTransmissionSchedule(Resources.TransmissionScheduleSelectLabel, out path, false))
			{
				_moduleOptions.ConfigurationShim.DefaultTransmissionSchedule = path;
			}
		}

		private void OnExecuteChangePassPhrase(object sender, ExecutedRoutedEventArgs e)
		{
			ChangePassPhrase();
		}

		/// <summary>
		/// Works as a toggle: it adds the current view to the defaults or removes it, then saves
		/// the list at once instead of waiting for Apply.
		/// </summary>
		private void OnExecuteMakeCurrentViewDefault(object sender, ExecutedRoutedEventArgs e)
		{
			ITabView currentView = ModuleMainForm.ActiveGridView;

			if (currentView != null && currentView.ParentDockWindow != null && currentView.ParentDockWindow.Description != null)
			{
				string path = currentView.ParentDockWindow.Description;

				if (String.IsNullOrEmpty(path))
				{
					return;
				}
				if (!path.StartsWith("||"))
				{
					return;
				}

				if (_modelDefaultViews != null)
				{
					if (!_modelDefaultViews.IsADefaultPath(path))
					{
						_modelDefaultViews.AddNewItem(path);
					}
					else
					{
						_modelDefaultViews.RemoveItem(path);
					}

					_modelDefaultViews.Save();
				}
			}
		}

		/// <summary>
		/// New opens another tab of the same kind as the active one.
		/// </summary>
		private void OnExecuteNew(object sender, ExecutedRoutedEventArgs e)
		{
			if (ModuleMainForm.ActiveGridView != null)
			{
				if (ModuleMainForm.ActiveGridView is SystemTabView)
				{
					ModuleMainForm.AddNewUnfilteredSystemView();

					SystemTabView systemTabView = ModuleMainForm.ActiveGridView as SystemTabView;
					if (systemTabView != null)
					{
						systemTabView.DeselectAllRows();
					}
				}
				else
				{
					ModuleMainForm.AddNewUnfilteredPlayerIDTabView();
				}
			}
		}

		/// <summary>
		/// A command parameter is treated as a path with any leading "*" unsaved marker removed.
		/// Without a parameter the open dialog is shown.
		/// </summary>
		private void OnExecuteOpen(object sender, ExecutedRoutedEventArgs e)
		{
            string uri = e.Parameter as string;
			if (!String.IsNullOrEmpty(uri))
			{
				LoadViewFromUnknownPath(uri.TrimStart('*'));
			}
			else
			{
				LoadViews();
			}
		}

		private void OnExecuteSelectColumns(object sender, ExecutedRoutedEventArgs e)
		{
			_dialogs.ShowColumnsSelector(ModuleMainForm.ActiveGridView, this.LocalServer.MetaDataStorage);
		}

		private void OnRemoteServerAvailable(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = (this.DataServer != null &&
				LocalServerConnected() &&
				Configuration.ConfigurationManager.ApplicationConfig.GetValue("IgnoreServerConnectionStatus", false));
		}

		private void PassPhrases_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			CheckOptionControlsEnabledState();
		}

		/// <summary>
		/// Same batch pattern as restart, but the prompt is Yes/No and needs an explicit Yes.
		/// </summary>
		private void PurgeCacheOnSelectedPlayers()
		{
			string title = Resources.PurgeCache;
			string msg = string.Empty;

			if (ModuleMainForm.SelectedItems.Count == 1)
			{
				MoxieFolderItem moduleId = ModuleMainForm.SelectedItems[0] as MoxieFolderItem;
				if (moduleId != null)
				{
					msg = $"{Resources.Warning}  {Resources.PurgePlayerFiles} [{moduleId.Name}]?";
				}

				title = Resources.PurgeCache;
			}
			else
			{
				title = Resources.PurgeCache;
				msg = $"{Resources.Warning}  {Resources.PurgeTheSelectedPlayers}?";
			}

			DialogResult result = System.Windows.Forms.MessageBox.Show(msg, title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);

			if (result == DialogResult.Yes)
			{
				_multiplePlayersIndex = 0;
				_multiplePlayers = ModuleMainForm.SelectedItems.Cast<MoxieFolderItem>().ToList();
				_multipleApplicationsTaskMode = MultiplePlayerTask.Purge;
				_multiplePlayersIndex = DoPlayerPurge();

				if (_multiplePlayersIndex >= _multiplePlayers.Count)
				{
					MultipleApplicationTaskIsComplete();
				}
				else
				{
					MultipleApplicationsTaskSetupTimer();
				}
			}
		}

		private void PurgeStudio()
		{
			string msg = $"{Resources.PurgeStudioLine1}{Environment.NewLine}{Resources.PurgeStudioLine2}"
				+ $"{Environment.NewLine + Environment.NewLine}{Resources.PurgeStudioLine3}"
				+ $"{Environment.NewLine + Environment.NewLine}{Resources.PurgeStudioLine4}";
			string title = Resources.PurgeStudioCacheTitle;
			DialogResult result = System.Windows.Forms.MessageBox.Show(msg, title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);

			if (result != DialogResult.Yes)
			{
				return;
			}

			// This flags a purge for the local server and then closes the main window.
			LocalServer.IsPurgeRequested = true;
			System.Windows.Application.Current.MainWindow.Close();
		}

		/// <summary>
		/// Runs the model's Cancel command, which discards unsaved edits.
		/// </summary>
		private void RefreshDefaultViewsModel()
		{
			if (_modelDefaultViews != null)
			{
				_modelDefaultViews.CancelCommand.Execute(null);
			}
		}

		private void RefreshPassPhrasesViewModel()
		{
			if (_passPhraseModel != null)
			{
				_passPhraseModel.CancelCommand.Execute(null);
			}
		}

		private void RefreshStudioInactivityConfiguration()
		{
			var viewModel = _moduleOptions.AppInactivityViewModel;
			viewModel.Refresh();
		}

		/// <summary>
		/// Returns true when the user agrees to continue without the excluded machines.
		/// </summary>
		private bool RemoveNonRebootableComputers()
		{
			DialogResult result = System.Windows.Forms.MessageBox.Show(Resources.NonRestartableComputersWarning,
				Resources.NonRemoteUpgradableFeaturePresent, MessageBoxButtons.YesNo, MessageBoxIcon.Information, MessageBoxDefaultButton.Button2);

			return result == DialogResult.Yes;
		}

		/// <summary>
		/// Returns true when the user agrees to upgrade the remaining machines only.
		/// </summary>
		private bool RemoveNonRemoteUpgradableFeatures()
		{
			DialogResult result = System.Windows.Forms.MessageBox.Show(Resources.NonRemoteUpgradableFeaturePresentWarning,
				Resources.NonRemoteUpgradableFeaturePresent, MessageBoxButtons.YesNo, MessageBoxIcon.Information, MessageBoxDefaultButton.Button2);

			return result == DialogResult.Yes;
		}

		/// <summary>
		/// Writes only when the item has been resolved. Otherwise the change stays in the shim
		/// alone.
		/// </summary>
		private void SaveDefaultPlayerContentChanges()
		{
			if (DataServer != null)
			{
				BackboneDataItem item = GetDefaultPlayerContentDataItem();
				if (item != null)
				{
					item.Value = _moduleOptions.ConfigurationShim.DefaultPlayerContent;
				}
			}
		}

		private void SaveDefaultTransmissionScheduleChanges()
		{
			if (DataServer != null)
			{
				BackboneDataItem item = GetDefaultTransmissionScheduleDataItem();
				if (item != null)
				{
					item.Value = _moduleOptions.ConfigurationShim.DefaultTransmissionSchedule;
				}
			}
		}

		private void SaveDefaultViewsChanges()
		{
			if (_modelDefaultViews != null)
			{
				_modelDefaultViews.SaveCommand.Execute(null);
			}
		}

		private void SavePassPhrasesChanges()
		{
			if (_passPhraseModel != null)
			{
				_passPhraseModel.SaveCommand.Execute(null);
			}
		}

		/// <summary>
		/// The rule is stored as the serialized ApplicationInactivityConfiguration built from the
		/// view model. Nothing is written while the item is unresolved.
		/// </summary>
		private void SaveStudioInactivityConfiguration()
		{
			var dataItemRuleChanged = _studioInactivityRuleDataItem;

			if (dataItemRuleChanged != null)
			{
				var viewModel = _moduleOptions.AppInactivityViewModel;
				var config = new ApplicationInactivityConfiguration
				{
					UseAppInactivityConfig = viewModel.UseAppInactivityConfig,
					InactivityDurationInMinutes = viewModel.InactivityDurationInMinutes
				};

				dataItemRuleChanged.Value = ApplicationInactivityConfiguration.Serialize(config);
			}
		}

		/// <summary>
		/// The model reads and writes its list through a settings provider keyed by the application
		/// name.
		/// </summary>
		private void SetupDefaultViewsDataContext()
		{
			// Defaut Views Processing 
			if ((LocalServer != null) && (_moduleOptions != null))
			{
				IModuleDefaultViewsSettingsProvider deafultViewsSettingsProvider = new ModuleDefaultViewsSettingsData(LocalServer, ApplicationName);
				_modelDefaultViews = new ModuleDefaultViewsModel(deafultViewsSettingsProvider);

				// Wire-up model commands...
				_modelDefaultViews.BrowseToSelectDefaultViewsCommand = SystemManagerCommands.BrowseToSelectDefaultViews;
				_modelDefaultViews.AddNewViewsCommand = SystemManagerCommands.AddCurrentViewToDefaults;

				// Model back to form...
				_moduleOptions.SetModelForDefaultViews(_modelDefaultViews);
			}
		}

		private void SetupDefaultViewsToBeLoaded()
		{
			// Load the Defaults
			if (_modelDefaultViews != null && _modelDefaultViews.ItemList != null && _modelDefaultViews.ItemList.Count > 0)
			{
				foreach (var item in _modelDefaultViews.ItemList)
				{
					// Add them to the startup wait list here since we have them all.
					if (item != null && !String.IsNullOrEmpty(item.ViewFullPath))
					{
						// Inserting at index 0 stores the configured default views in reverse
						// order. _defaultViewsStartOrderList copies this list, so
						// CheckForLatestComplete opens them in the stored order.
						_defaultViewsWaitList.Insert(0, item.ViewFullPath);
					}
				}
			}

			// Populate the "resolve" list - other processing will pull items off as the item is resolved or otherwise found not to be present.
			_viewsNotResolvedList.AddRange(_defaultViewsWaitList);

			// A startup locator joins the wait list once, compared without case, and becomes the
			// tab to select.
			if (!String.IsNullOrEmpty(StartupItemPath) && LocatorTokenizer.IsLocator(StartupItemPath))
			{
				if (!_defaultViewsWaitList.Contains(StartupItemPath, StringComparer.OrdinalIgnoreCase))
				{
					_defaultViewsWaitList.Add(StartupItemPath);
				}
				_defaultViewToBeSelected = StartupItemPath;
			}

			// Non-Backbone resources - handle immediately
			if (!String.IsNullOrEmpty(StartupItemPath) && !LocatorTokenizer.IsLocator(StartupItemPath))
			{
				// Startup items that are local files load right away and never enter the wait
				// list.
				LoadViewFromUnknownPath(StartupItemPath);
			}

			if (_defaultViewsWaitList.Count > 0)
			{
				// No default to select yet, set it to the last item in the work queue.
				if (String.IsNullOrEmpty(_defaultViewToBeSelected))
				{
					// With no startup item, the last queued path is selected. That is the first
					// configured default view.
					_defaultViewToBeSelected = _defaultViewsWaitList[_defaultViewsWaitList.Count - 1];
				}

				DefaultViewsBatchResolve();
			}
		}

		/// <summary>
		/// Hooks the pass-phrase list so the option enabled flags are recomputed whenever phrases
		/// are added or removed.
		/// </summary>
		private void SetupPassPhraseDataContext()
		{
			// PassPhrase
			if ((LocalServer != null) && (_moduleOptions != null))
			{
				this._passPhraseProviderData = new PassPhraseProviderData(this.DataServer);
				this._passPhraseModel = new PassPhraseViewModel(this._passPhraseProviderData);

				// Wire-up model commands...
				this._passPhraseModel.AddPassPhraseCommand = SystemManagerCommands.AddPassPhrase;
				this._passPhraseModel.ChangePassPhraseCommand = SystemManagerCommands.ChangePassPhrase;

				// Model back to form...
				_moduleOptions.SetModelForPassPhrase(this._passPhraseModel);
				this._passPhraseModel.PassPhrases.CollectionChanged += this.PassPhrases_CollectionChanged;
				this.CheckOptionControlsEnabledState();
			}
		}

		private static byte[] StrToByteArray(string str)
		{
			UTF8Encoding encoding = new UTF8Encoding();
			return encoding.GetBytes(str);
		}

		private void SyncTimerEvent(object sender, ModuleEventArgs e)
		{
			MainForm mainForm = ModuleMainForm;
		}

		private void UpdateConfiguration()
		{
			ConfigurationShim shim = this._moduleOptions.ConfigurationShim;

			ClientLoggingConfigurationMonitor configurationMonitor = this._moduleOptions.Connection.LoggingConfigurationMonitor;
			if (configurationMonitor != null)
			{
				configurationMonitor.UpdateConfig(shim);
			}
		}

		/// <summary>
		/// Returns true once every default view has left the not-resolved list, which
		/// LoadViewFromItem treats as the end of startup loading. With three default views, the
		/// third successful load returns true.
		/// </summary>
		private bool UpdateResolvedList(string path, bool isValid)
		{
			// Remove it from the "original order" list if it's there..
			if (_viewsNotResolvedList != null)
			{
				// The view leaves the not-resolved list whether or not it is valid. It leaves the
				// wait list only when it is invalid.
				var item = _viewsNotResolvedList.Find(s => String.Compare(s, path, StringComparison.OrdinalIgnoreCase) == 0);
				if (item != null)
				{
					_viewsNotResolvedList.Remove(item);
				}
			}

			// In the event of a failure, remove it from the wait list if it's there and select a new default view if needed.
			if (_defaultViewsWaitList != null)
			{
				var item = _defaultViewsWaitList.Find(s => String.Compare(s, path, StringComparison.OrdinalIgnoreCase) == 0);
				if (item != null && !isValid)
				{
					_defaultViewsWaitList.Remove(item);
					// If the view meant for selection failed, the first remaining waiting view
					// takes its place. StartupItemPath follows it when it was unset or was this
					// same path.
					if ((String.Compare(_defaultViewToBeSelected, path, StringComparison.OrdinalIgnoreCase) == 0) && (_defaultViewsWaitList.Count > 0))
					{
						_defaultViewToBeSelected = _defaultViewsWaitList[0];
						if (String.IsNullOrEmpty(StartupItemPath) || String.Compare(StartupItemPath, path, StringComparison.OrdinalIgnoreCase) == 0)
						{
							StartupItemPath = _defaultViewToBeSelected;
						}
					}
				}
			}

			return _viewsNotResolvedList != null && _viewsNotResolvedList.Count == 0;
		}

		/// <summary>
		/// True only when the SQL link reports true and the data server connection is up. Any other
		/// SQL state counts as down.
		/// </summary>
		private bool WeCanAccessDataServer()
		{
			if (LocalServer.IsDataServerSqlConnected == true)
			{
				return LocalServer.IsDataServerConnected;
			}

			return false;
		}

		private bool? WindowShowDialog(Window window)
		{
			Stack<Window> stack = new Stack<Window>(4);

			// The dialog is owned by the module's main window so it stays modal over it.
			stack.Push(ModuleMainForm.MainWindow);
			window.Owner = stack.Peek();
			stack.Push(window);
            try
            {
                return window.ShowDialog();
            }
            finally
            {
                stack.Pop();
            }
        }

		public BackboneDataItem GetDefaultPlayerContentDataItem()
		{
			return _defaultPlayerContentDataItem;
		}

		public BackboneDataItem GetDefaultTransmissionScheduleDataItem()
		{
			return _defaultTransmissionScheduleDataItem;
		}

		public BackboneDataItem GetDefaultTransmissionScheduleEnabledDataItem()
		{
			return _defaultTransmissionScheduleEnabledDataItem;
		}

		/// <summary>
		/// Reads the ApplicationType Guid metadata and maps it through its string form. A missing
		/// or non-Guid value gives Unknown.
		/// </summary>
		public static KnownMoxieFullTrustApps.KnownMoxieApp GetFolderKnownApplicationType(BackboneDataFolder dataFolder)
		{
			MetaDataField field;
			if (dataFolder.SystemMetadata.TryGetValue("ApplicationType", out field) && field.Value is Guid)
			{
				return KnownMoxieFullTrustApps.GetApplicationTypeFromGuid(field.Value.ToString());
			}

			return KnownMoxieFullTrustApps.KnownMoxieApp.Unknown;
		}

		/// <summary>
		/// A folder counts as a player only when its ApplicationType metadata is a Guid equal to
		/// the player application Guid.
		/// </summary>
		public static bool IsFolderAPlayer(BackboneDataFolder dataFolder)
		{
			MetaDataField field;
			return dataFolder.SystemMetadata.TryGetValue("ApplicationType", out field)
				&& field.Value is Guid
				&& (Guid)field.Value == SystemManagerCommon.PlayerApplicationGuid;
		}

		/// <summary>
		/// Folders without ApplicationType metadata, or whose value is not one of the Guids in
		/// _allValidTypes, are rejected.
		/// </summary>
		public static bool IsFolderValidType(BackboneDataFolder dataFolder)
		{
			InitializeValidTypes();

			MetaDataField field;
			if (dataFolder.SystemMetadata.TryGetValue("ApplicationType", out field))
			{
				return field.Value is Guid && _allValidTypes.Contains((Guid)field.Value);
			}

			return false;
		}

		public void ResetAllPlayerConnectionStates()
		{
			if (DataServer != null)
			{
				foreach (MoxieFolderItem app in MoxieApps)
				{
					app.NotifyConnectionState();
				}
			}
		}

		private void AllApplications_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == NotifyCollectionChangedAction.Remove)
			{
				_applicationDeletesOccured = true;
				// A folder removed from the dynamic list disposes its wrapper. The flag lets a
				// pending delete batch proceed.
				foreach (BackboneDataFolder folder in e.OldItems)
				{
					if (IsFolderValidType(folder))
					{
						foreach (MoxieFolderItem app in MoxieApps)
						{
							if (app.Folder == folder)
							{
								MoxieApps.Remove(app);
								app.Dispose();

								PlayerIdTabView playerIdTabView = ModuleMainForm.ActiveGridView as PlayerIdTabView;
								if (playerIdTabView != null)
								{
									playerIdTabView.RefreshView();
								}
								break;
							}
						}
					}
				}
			}
			else if (e.Action == NotifyCollectionChangedAction.Add)
			{
				// Added folders go through the same filtering and de-duplication as the initial
				// load.
				ProcessDynamicListApplications(e.NewItems);
			}
		}

		/// <summary>
		/// Logging changes on the server reload the dialog, except while ApplyOptions is writing
		/// them.
		/// </summary>
		private void ConfigurationMoniter_ClientLogAgentConfigurationChanged(object sender, EventArgs e)
		{
			if (!_configurationUpdatesUnderway)
			{
				SetConfigOptionsDialog(DataServer.LoggingConfigurationMonitor);
			}
		}

		/// <summary>
		/// Keeps the StatusMode item, reloads the dialog from it, then watches the item for later
		/// changes.
		/// </summary>
		private void CurrentStatusModeReady(BackboneDataPointer pointer)
		{
			_statusUpdatesModeDataItem = DataServer[pointer] as BackboneDataItem;
			SetConfigOptionsDialog(DataServer.LoggingConfigurationMonitor);
			if (_statusUpdatesModeDataItem != null)
			{
				_statusUpdatesModeDataItem.ValueChanged += StatusDataItem_ValueChanged;
			}
		}

		/// <summary>
		/// The handler unsubscribes only after a successful resolve, so a failed attempt keeps it
		/// waiting.
		/// </summary>
		private void CurrentStatusUpdateModePointerResolved(object sender, PointerResolvedEventArgs e)
		{
			BackboneDataPointer pointer = sender as BackboneDataPointer;
			if (e.Successful && pointer != null)
			{
				pointer.PointerResolved -= CurrentStatusUpdateModePointerResolved;
				CurrentStatusModeReady(pointer);
			}
		}

		private void CurrentStreamingEnabledPointerResolved(object sender, PointerResolvedEventArgs e)
		{
			BackboneDataPointer pointer = sender as BackboneDataPointer;
			if (e.Successful && pointer != null)
			{
				pointer.PointerResolved -= CurrentStreamingEnabledPointerResolved;
				CurrentStreamingEnabledReady(pointer);
			}
		}

		private void CurrentStreamingEnabledReady(BackboneDataPointer pointer)
		{
			_streamingEnabledDataItem = DataServer[pointer] as BackboneDataItem;
			if (_streamingEnabledDataItem != null)
			{
				// "1" means streaming is on.
				_currentStreamingEnabled = _streamingEnabledDataItem.Value.ToString() == "1";
				SetConfigOptionsDialog(DataServer.LoggingConfigurationMonitor);
				_streamingEnabledDataItem.ValueChanged += StatusDataItem_ValueChanged;
			}
		}

		/// <summary>
		/// Runs once per connection after it is initialised. The application list is loaded before
		/// the global-default items are resolved, and the option models are built before the
		/// default views are queued.
		/// </summary>
		private void DataServer_Initialized()
		{
			// Makes sure the last view folder and the schedules folder exist on the server.
			DataServer.EnsureFullPath(_dialogs.LastViewPath);
			DataServer.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.TransmissionSchedules));
			GetLatestDeploymentFiles();

			_allApplications = DataServer.GetDynamicList(IdTypeConstant.Applications);
			ProcessDynamicListApplications(_allApplications.DataFolders);
			// Subscribed after the initial pass, so folders already present are processed once by
			// the call above.
			INotifyCollectionChanged applicationFolders = _allApplications.DataFolders;
			applicationFolders.CollectionChanged += AllApplications_CollectionChanged;

			ResolveAndInitializeStatusUpdateMode();
			ResolveAndInitializeStudioInactivityRule();
			ResolveAndInitializeDefaultPlayerContent();
			ResolveAndInitializeDefaultTransmissionSchedule();
			ResolveAndInitializeDefaultTransmissionScheduleEnabled();
			ResolveAndInitializeStreamingEnabledMode();

			if (LocalServer.PlayerMustUsePlayerId)
			{
				DataServer.SubscribeToPlayerIDs();
				DataServerScriptTasks.InitializeDataServerScriptTaskCollection(DataServer);
			}

			ModuleMainForm.SetupMoxieTabControlNewTab(LocalServer.PlayerMustUsePlayerId);
			DataServer.PlayerIDDataReceivedFailed += DataServer_PlayerIDDataReceivedFailed;

			// The default-views model must exist before SetupDefaultViewsToBeLoaded reads its
			// ItemList.
			SetupDefaultViewsDataContext();
			SetupPassPhraseDataContext();
			SetupDefaultViewsToBeLoaded();
			GetLogServerConfiguration();
			// The Connection assignment comes last, and CancelOptions and UpdateConfiguration read
			// _moduleOptions.Connection.
			_moduleOptions.Connection = DataServer;
		}

		/// <summary>
		/// Hooks the deployment folder's ChildrenChanged, either now when the pointer is already
		/// valid or once it resolves.
		/// </summary>
		private void GetLatestDeploymentFiles()
		{
			BackboneDataPointer pointer = DataServer.ResolvePointer(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Deployment));
			if (pointer.IsValid)
			{
				DeploymentFolderReady(pointer);
			}
			else
			{
				pointer.PointerResolved += DeploymentFolderPointerResolved;
			}
		}

		private void DeploymentFolderPointerResolved(object sender, PointerResolvedEventArgs e)
		{
			BackboneDataPointer pointer = sender as BackboneDataPointer;
			if (pointer != null)
			{
				pointer.PointerResolved -= DeploymentFolderPointerResolved;
				DeploymentFolderReady(pointer);
			}
		}

		private void DeploymentFolderReady(BackboneDataPointer pointer)
		{
			BackboneDataFolder folder = DataServer.GetFolder(pointer);
			if (folder != null)
			{
				folder.ChildrenChanged += DeploymentChildrenChanged;
			}
		}

		private void DeploymentChildrenChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// The message box is queued on the application dispatcher with BeginInvoke, so the thread
		/// raising the event does not block.
		/// </summary>
		private void DataServer_PlayerIDDataReceivedFailed(object sender, EventArgs e)
		{
			string msg = string.Format(Resources.PlayerIDDatabaseTransactionFailedMessage, Environment.NewLine);
			System.Windows.Application.Current.Dispatcher.BeginInvoke(new ShowMessageDelegate(ShowErrorMessageOnMainThread), msg);
		}

		/// <summary>
		/// Unsubscribes on the first state that includes Initialized, so the setup runs once.
		/// </summary>
		private void DataServer_StateChanged(object sender, StateEventArgs e)
		{
			if (DataServer != null && DataServer.State.HasFlag(ConnectionState.Initialized))
			{
				DataServer.StateChanged -= DataServer_StateChanged;
				DataServer_Initialized();
			}
		}

		/// <summary>
		/// Changes to the default content on the server flow into the shim. A null value is ignored
		/// and the shim keeps its value.
		/// </summary>
		private void DefaultPlayerContentDataItem_ValueChanged(object sender, EventArgs e)
		{
			if (_moduleOptions.ConfigurationShim != null && _defaultPlayerContentDataItem != null && _defaultPlayerContentDataItem.Value != null)
			{
				_moduleOptions.ConfigurationShim.DefaultPlayerContent = _defaultPlayerContentDataItem.Value as string;
			}
		}

		/// <summary>
		/// This handler detaches itself on any resolution, even a failed one, unlike the
		/// status-mode handler.
		/// </summary>
		private void DefaultPlayerContentPointerResolved(object sender, PointerResolvedEventArgs e)
		{
			BackboneDataPointer pointer = sender as BackboneDataPointer;
			if (sender != null && pointer != null)
			{
				pointer.PointerResolved -= DefaultPlayerContentPointerResolved;
			}

			if (e.Successful && pointer != null)
			{
				DefaultPlayerContentReady(pointer);
			}
		}

		private void DefaultPlayerContentReady(BackboneDataPointer pointer)
		{
			_defaultPlayerContentDataItem = DataServer[pointer] as BackboneDataItem;
			if (_defaultPlayerContentDataItem != null)
			{
				// A value that is not a string gives null in the shim.
				_moduleOptions.ConfigurationShim.DefaultPlayerContent = _defaultPlayerContentDataItem.Value as string;
				_defaultPlayerContentDataItem.ValueChanged += DefaultPlayerContentDataItem_ValueChanged;
			}
		}

		private void DefaultTransmissionScheduleDataItem_ValueChanged(object sender, EventArgs e)
		{
			if (_moduleOptions.ConfigurationShim != null && _defaultTransmissionScheduleDataItem != null && _defaultTransmissionScheduleDataItem.Value != null)
			{
				_moduleOptions.ConfigurationShim.DefaultTransmissionSchedule = _defaultTransmissionScheduleDataItem.Value as string;
			}
		}

		private void DefaultTransmissionScheduleEnabledDataItem_ValueChanged(object sender, EventArgs e)
		{
			bool enabled = false;
			if (_moduleOptions.ConfigurationShim != null && _defaultTransmissionScheduleEnabledDataItem != null && _defaultTransmissionScheduleEnabledDataItem.Value != null)
			{
				// The value is stringified and parsed as a bool, and any other text means
				// disabled.
				bool.TryParse(_defaultTransmissionScheduleEnabledDataItem.Value.ToString(), out enabled);
			}

			// When the item or its value is null, the shim is set to false rather than left
			// unchanged.
			_moduleOptions.ConfigurationShim.DefaultTransmissionScheduleEnabled = enabled;
		}

		private void DefaultTransmissionScheduleEnabledPointerResolved(object sender, PointerResolvedEventArgs e)
		{
			BackboneDataPointer pointer = sender as BackboneDataPointer;
			if (sender != null && pointer != null)
			{
				pointer.PointerResolved -= DefaultTransmissionScheduleEnabledPointerResolved;
			}

			if (e.Successful && pointer != null)
			{
				DefaultTransmissionScheduleEnabledReady(pointer);
			}
		}

		/// <summary>
		/// Parses the stored text and also updates the snapshot for CancelOptions. A missing item
		/// means disabled.
		/// </summary>
		private void DefaultTransmissionScheduleEnabledReady(BackboneDataPointer pointer)
		{
			_defaultTransmissionScheduleEnabledDataItem = DataServer[pointer] as BackboneDataItem;
			bool enabled = false;
			if (_defaultTransmissionScheduleEnabledDataItem != null)
			{
				bool.TryParse(_defaultTransmissionScheduleEnabledDataItem.Value as string, out enabled);
				_defaultTransmissionScheduleEnabledDataItem.ValueChanged += DefaultTransmissionScheduleEnabledDataItem_ValueChanged;
			}

			_moduleOptions.ConfigurationShim.DefaultTransmissionScheduleEnabled = enabled;
			_currentDefaultTransmissionScheduleEnabled = enabled;
		}

		private void DefaultTransmissionSchedulePointerResolved(object sender, PointerResolvedEventArgs e)
		{
			BackboneDataPointer pointer = sender as BackboneDataPointer;
			if (sender != null && pointer != null)
			{
				pointer.PointerResolved -= DefaultTransmissionSchedulePointerResolved;
			}

			if (e.Successful && pointer != null)
			{
				DefaultTransmissionScheduleReady(pointer);
			}
		}

		/// <summary>
		/// Also updates the snapshot that CancelOptions restores.
		/// </summary>
		private void DefaultTransmissionScheduleReady(BackboneDataPointer pointer)
		{
			_defaultTransmissionScheduleDataItem = DataServer[pointer] as BackboneDataItem;
			if (_defaultTransmissionScheduleDataItem != null)
			{
				_moduleOptions.ConfigurationShim.DefaultTransmissionSchedule = _defaultTransmissionScheduleDataItem.Value as string;
				_currentDefaultTransmissionSchedule = _moduleOptions.ConfigurationShim.DefaultTransmissionSchedule;
				_defaultTransmissionScheduleDataItem.ValueChanged += DefaultTransmissionScheduleDataItem_ValueChanged;
			}
		}

		/// <summary>
		/// Subscribes first, then applies the current configuration only when the monitor already
		/// has one. Otherwise the change event supplies it later.
		/// </summary>
		private void GetLogServerConfiguration()
		{
			ClientLoggingConfigurationMonitor configurationMonitor = DataServer.LoggingConfigurationMonitor;
			configurationMonitor.ClientLogAgentConfigurationChanged += ConfigurationMoniter_ClientLogAgentConfigurationChanged;
			if (configurationMonitor.IsConfigurationAvalible)
			{
				SetConfigOptionsDialog(configurationMonitor);
			}
		}

		/// <summary>
		/// Starts the local server under this module's Guid, name and assembly version. Initialized
		/// fires later, so DataServer stays null until LocalServer_Initialized runs.
		/// </summary>
		private void InitializeBackbone()
		{
			InitializeValidTypes();
			LocalServer = new LocalBackboneServer();
			LocalServer.Initialized += LocalServer_Initialized;
			Assembly assembly = Assembly.GetExecutingAssembly();
			LocalServer.StartServer(SystemModuleApplicationGuid, assembly, ApplicationName, assembly.GetName().Version);
			_dialogs.LocalServer = LocalServer;
		}

		/// <summary>
		/// Because the list is static, this runs once per process. The seven listed Guids form the
		/// starting set of valid types.
		/// </summary>
		private static void InitializeValidTypes()
		{
			if (_allValidTypes == null)
			{
				_allValidTypes = new List<Guid>();
				AddApplicationType(new Guid("91ACE87D-FD67-437b-A409-54E58FDEC39E"));
				AddApplicationType(new Guid("6cfcba83-416e-4ab8-99a3-12b19b8d7a4c"));
				AddApplicationType(new Guid("352BC2E5-06A5-4118-9D78-033796E30A5D"));
				AddApplicationType(new Guid("0DEB67C2-7D5C-4d4a-BBB4-125E4D0371DE"));
				AddApplicationType(new Guid("FAA6B876-50F1-40ec-9D90-C070E0BD5923"));
				AddApplicationType(new Guid("F0C39229-4DD5-4364-B0F7-A6AB6609C538"));
				AddApplicationType(new Guid("80C2B798-02EF-4CCF-93D2-BF18042F669D"));
			}
		}

		private void LocalServer_Initialized(object sender, EventArgs e)
		{
			if (LocalServer.DataServers.Count > 0)
			{
				LocalServer.IsDataServerConnectedChanged += LocalServer_IsDataServerConnectedChanged;
				// Only the first listed data server is connected.
				DataServer = LocalServer.Connect(LocalServer.DataServers[0]);
				_dialogs.Connection = DataServer;
				DataServer.RemoveApplicationCompleted += RemoteDataServer_RemoveApplicationCompleted;

				// If the connection is already initialized, setup runs now. Otherwise it waits for
				// the first StateChanged that carries the Initialized flag.
				if (DataServer.State.HasFlag(ConnectionState.Initialized))
				{
					DataServer_Initialized();
				}
				else
				{
					DataServer.StateChanged += DataServer_StateChanged;
				}

				// Asks WPF to re-query every CanExecute handler now that a connection exists.
				CommandManager.InvalidateRequerySuggested();
			}
		}

		/// <summary>
		/// On each connection change every application resets its state, player IDs are
		/// re-subscribed under the player ID policy, and the new-tab choices, option flags and
		/// status bar are refreshed.
		/// </summary>
		private void LocalServer_IsDataServerConnectedChanged(object sender, EventArgs e)
		{
			if (MoxieApps != null && MoxieApps.Count > 0)
			{
				foreach (MoxieFolderItem app in MoxieApps)
				{
					app.ResetConnectionState();
				}
			}

			if (LocalServer == null || DataServer == null)
			{
				return;
			}

			if (LocalServer.PlayerMustUsePlayerId)
			{
				DataServer.SubscribeToPlayerIDs();
			}

			if (ModuleMainForm == null)
			{
				return;
			}

			ModuleMainForm.SetupMoxieTabControlNewTab(LocalServer.PlayerMustUsePlayerId);
			CheckOptionControlsEnabledState();
			ModuleMainForm.UpdateStatusBar();
		}

		/// <summary>
		/// Does nothing without a data server or with an empty list.
		/// </summary>
		private void ProcessDynamicListApplications(IList applicationFolders)
		{
			if (applicationFolders != null && applicationFolders.Count > 0 && DataServer != null)
			{
				int addedCount = 0;

				foreach (BackboneDataFolder folder in applicationFolders)
				{
					// ItemsChanged is attached for the duration of the add loop and detached after
					// it.
					if (IsFolderValidType(folder))
					{
						folder.ItemsChanged += ApplicationFolder_ItemsChanged;
					}
				}

				foreach (BackboneDataFolder applicationFolder in applicationFolders)
				{
					if (IsFolderValidType(applicationFolder) && MoxieApps.All(p => p.Folder != applicationFolder))
					{
						// Only valid application types are wrapped, and a folder already in
						// MoxieApps is never added twice.
						MoxieFolderItem app = new MoxieFolderItem(applicationFolder, DataServer, GetFolderKnownApplicationType(applicationFolder), base.Properties.SyncCount, 10);
						MoxieApps.Add(app);
						addedCount++;
						// After every 101 additions the thread pauses for 100 ms.
						if (addedCount > 100)
						{
							// Example: with 250 new valid folders, the pauses come after the 101st
							// and the 202nd additions.
							Thread.Sleep(100);
							addedCount = 0;
						}
					}
				}

				foreach (BackboneDataFolder folder in applicationFolders)
				{
					if (IsFolderValidType(folder))
					{
						folder.ItemsChanged -= ApplicationFolder_ItemsChanged;
					}
				}
			}
		}

		private void ApplicationFolder_ItemsChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Replies without state are ignored. Otherwise the flag lets the next delete batch run,
		/// and the matching application is removed from MoxieApps and disposed.
		/// </summary>
		private void RemoteDataServer_RemoveApplicationCompleted(object sender, OperationCompletedEventArgs e)
		{
			if (e.UserState == null)
			{
				return;
			}

			_applicationDeletesOccured = true;
			// UserState carries the Guid of the removed application's folder, as passed to
			// RemoveApplication in DoApplicationDelete.
			Guid applicationGuid = (Guid)e.UserState;
			foreach (MoxieFolderItem app in MoxieApps)
			{
				if (app.Folder.Pointer.Guid == applicationGuid)
				{
					MoxieApps.Remove(app);
					app.Dispose();
					break;
				}
			}
		}

		/// <summary>
		/// Resolves a fixed global-defaults locator. A valid pointer is used at once, otherwise
		/// setup waits for PointerResolved, and a null pointer leaves the item unset.
		/// </summary>
		private void ResolveAndInitializeDefaultPlayerContent()
		{
			BackboneDataPointer pointer = DataServer.ResolvePointer("||System|Global Defaults|Default Content");
			if (pointer != null)
			{
				if (pointer.IsValid)
				{
					DefaultPlayerContentReady(pointer);
				}
				else
				{
					pointer.PointerResolved += DefaultPlayerContentPointerResolved;
				}
			}
		}

		/// <summary>
		/// Same resolve-now-or-later pattern for the default schedule path.
		/// </summary>
		private void ResolveAndInitializeDefaultTransmissionSchedule()
		{
			BackboneDataPointer pointer = DataServer.ResolvePointer("||System|Global Defaults|Default Transmission Schedule");
			if (pointer != null)
			{
				if (pointer.IsValid)
				{
					DefaultTransmissionScheduleReady(pointer);
				}
				else
				{
					pointer.PointerResolved += DefaultTransmissionSchedulePointerResolved;
				}
			}
		}

		/// <summary>
		/// Same pattern for the flag that turns the default schedule on.
		/// </summary>
		private void ResolveAndInitializeDefaultTransmissionScheduleEnabled()
		{
			BackboneDataPointer pointer = DataServer.ResolvePointer("||System|Global Defaults|Use Default Transmission Schedule");
			if (pointer != null)
			{
				if (pointer.IsValid)
				{
					DefaultTransmissionScheduleEnabledReady(pointer);
				}
				else
				{
					pointer.PointerResolved += DefaultTransmissionScheduleEnabledPointerResolved;
				}
			}
		}

		/// <summary>
		/// Same pattern for the status mode item.
		/// </summary>
		private void ResolveAndInitializeStatusUpdateMode()
		{
			BackboneDataPointer pointer = DataServer.ResolvePointer("||System|Global Defaults|StatusMode");
			if (pointer != null)
			{
				if (pointer.IsValid)
				{
					CurrentStatusModeReady(pointer);
				}
				else
				{
					pointer.PointerResolved += CurrentStatusUpdateModePointerResolved;
				}
			}
		}

		/// <summary>
		/// Same pattern for the streaming item, written with a combined condition.
		/// </summary>
		private void ResolveAndInitializeStreamingEnabledMode()
		{
			BackboneDataPointer pointer = DataServer.ResolvePointer("||System|Global Defaults|Streaming");
			if (pointer != null && pointer.IsValid)
			{
				CurrentStreamingEnabledReady(pointer);
			}
			else if (pointer != null)
			{
				pointer.PointerResolved += CurrentStreamingEnabledPointerResolved;
			}
		}

		/// <summary>
		/// Same pattern for the inactivity rule item.
		/// </summary>
		private void ResolveAndInitializeStudioInactivityRule()
		{
			BackboneDataPointer pointer = DataServer.ResolvePointer("||System|Global Defaults|AppInactivityConfig");
			if (pointer != null)
			{
				if (pointer.IsValid)
				{
					StudioInactivityRuleReady(pointer);
				}
				else
				{
					pointer.PointerResolved += StudioInactivityRulePointerResolved;
				}
			}
		}

		/// <summary>
		/// Reloads the options shim from the logging monitor and the resolved global items, and
		/// refreshes the _current snapshots so Cancel returns to these values.
		/// </summary>
		private void SetConfigOptionsDialog(ClientLoggingConfigurationMonitor loggingConfigurationMonitor)
		{
			if (_moduleOptions != null && _moduleOptions.ConfigurationShim != null && loggingConfigurationMonitor != null)
			{
				_moduleOptions.ConfigurationShim.CopyFromConfig(loggingConfigurationMonitor.CurrentClientLoggingAgentConfiguration);
			}

			if (_moduleOptions != null && _moduleOptions.ConfigurationShim != null)
			{
				// A missing or null StatusMode item counts as suppressed. Only "1" is written back
				// when updates are enabled.
				_moduleOptions.ConfigurationShim.SupressStatusUpdates = _statusUpdatesModeDataItem == null
					|| _statusUpdatesModeDataItem.Value == null
					|| String.Compare(_statusUpdatesModeDataItem.Value.ToString(), "0", StringComparison.OrdinalIgnoreCase) == 0;
				_currentSupressStatusUpdates = _moduleOptions.ConfigurationShim.SupressStatusUpdates;

				// Streaming defaults to enabled when its item or value is missing. Only "1" counts
				// as on once a value exists.
				_moduleOptions.ConfigurationShim.StreamingEnabled = _streamingEnabledDataItem == null
					|| _streamingEnabledDataItem.Value == null
					|| String.Compare(_streamingEnabledDataItem.Value.ToString(), "1", StringComparison.OrdinalIgnoreCase) == 0;
				_currentStreamingEnabled = _moduleOptions.ConfigurationShim.StreamingEnabled;

				// A non-string value gives null here rather than empty text.
				_moduleOptions.ConfigurationShim.DefaultTransmissionSchedule = _defaultTransmissionScheduleDataItem == null ? string.Empty : _defaultTransmissionScheduleDataItem.Value as string;
				_currentDefaultTransmissionSchedule = _moduleOptions.ConfigurationShim.DefaultTransmissionSchedule;

				bool enabled = false;
				if (_defaultTransmissionScheduleEnabledDataItem != null)
				{
					// Unparsable text leaves the flag false.
					bool.TryParse(_defaultTransmissionScheduleEnabledDataItem.Value.ToString(), out enabled);
				}

				_moduleOptions.ConfigurationShim.DefaultTransmissionScheduleEnabled = enabled;
				_currentDefaultTransmissionScheduleEnabled = enabled;
			}
		}

		private void ShowErrorMessageOnMainThread(string msg)
		{
			System.Windows.Forms.MessageBox.Show(msg, Resources.PlayerIDDatabaseTransactionFailedTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		/// <summary>
		/// Shared by the StatusMode and Streaming items.
		/// </summary>
		private void StatusDataItem_ValueChanged(object sender, EventArgs e)
		{
			if (!_configurationUpdatesUnderway)
			{
				SetConfigOptionsDialog(DataServer.LoggingConfigurationMonitor);
			}
		}

		private void StudioInactivityRuleDataItem_ValueChanged(object sender, EventArgs e)
		{
			if (_moduleOptions.AppInactivityViewModel != null && _studioInactivityRuleDataItem != null && _studioInactivityRuleDataItem.Value != null)
			{
				_moduleOptions.AppInactivityViewModel.StudioInactivityRuleDataItemValue = _studioInactivityRuleDataItem.Value as string;
			}
		}

		private void StudioInactivityRulePointerResolved(object sender, PointerResolvedEventArgs e)
		{
			BackboneDataPointer pointer = sender as BackboneDataPointer;
			if (sender != null && pointer != null)
			{
				pointer.PointerResolved -= StudioInactivityRulePointerResolved;
			}

			if (e.Successful && pointer != null)
			{
				StudioInactivityRuleReady(pointer);
			}
		}

		private void StudioInactivityRuleReady(BackboneDataPointer pointer)
		{
			_studioInactivityRuleDataItem = DataServer[pointer] as BackboneDataItem;
			if (_studioInactivityRuleDataItem != null)
			{
				_moduleOptions.AppInactivityViewModel.StudioInactivityRuleDataItemValue = _studioInactivityRuleDataItem.Value as string;
				_studioInactivityRuleDataItem.ValueChanged += StudioInactivityRuleDataItem_ValueChanged;
			}
		}

		/// <summary>
		/// Returns false without a data server. Otherwise it returns LoadViewFromPointer's result,
		/// which is false while a load is still pending.
		/// </summary>
		private bool LoadViewFromBackbone(string path)
		{
			if (DataServer != null)
			{
				BackboneDataPointer pointer = DataServer.ResolvePointer(path);
				return LoadViewFromPointer(pointer);
			}

			return false;
		}

		/// <summary>
		/// Only existing files whose extension is exactly "systemview" or "playeridview" load. The
		/// comparison is case-sensitive, so "A.SystemView" is rejected.
		/// </summary>
		private bool LoadViewFromFileSystem(string path)
		{
			if (File.Exists(path))
			{
				string extension = Path.GetExtension(path).TrimStart('.');
				if (extension == "systemview" || extension == "playeridview")
				{
					string name = Path.GetFileNameWithoutExtension(path);
					string xml = string.Empty;
					try
					{
						xml = File.ReadAllText(path);
					}
					catch (IOException)
					{
						System.Windows.Forms.MessageBox.Show(string.Format(Resources.CouldNotOpenThePlayerViewFile0, path), Resources.FileLoadError, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return false;
					}

					// A tab that is already open is selected instead of loading a second copy.
					if (ModuleMainForm.SelectTabView(path) || ModuleMainForm.LoadAView(name, path, xml))
					{
						// In this condition && binds tighter than ||, so it reads Startup ||
						// (StartupItemPath matches path).
						if (Startup || !String.IsNullOrEmpty(StartupItemPath) && String.Compare(path, StartupItemPath, true) == 0)
						{
							StartupItemPath = string.Empty;
							// Whether the startup tab to close is a system tab is decided by the
							// path text containing "systemview".
							ModuleMainForm.CloseStartupTabWindow(path.Contains("systemview"));
						}

						RecentItems.Add(name, path);
						return true;
					}
				}
				else
				{
					System.Windows.Forms.MessageBox.Show($"{Resources.YourSelection} [{path}] {Resources.DoesNotContainValidSystemViewInformation}", Resources.InvalidSystemView, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			else
			{
				System.Windows.Forms.MessageBox.Show(string.Format(Resources.CouldNotLocateThePlayerViewFile0, path), Resources.FileLocationError, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			return false;
		}

		/// <summary>
		/// Returns true when the view is shown now, and false when the item is not a view or its
		/// latest value is still being fetched.
		/// </summary>
		private bool LoadViewFromItem(BackboneDataItem item, bool checkForLatest)
		{
			if (item != null)
			{
				MetaDataField extension;
				item.SystemMetadata.TryGetValue("Extension", out extension);

				if (extension != null && (extension.Value as string == "systemview" || extension.Value as string == "playeridview"))
				{
					// A stale server copy is not shown yet. openDataItem_IsValueLatestChanged
					// reloads the item once the latest value arrives, and false is returned
					// meanwhile.
					if (checkForLatest && !item.IsValueLatest)
					{
						item.IsValueLatestChanged += openDataItem_IsValueLatestChanged;
						item.SubscribeToFile();
						return false;
					}

					if (ModuleMainForm.SelectTabView(item.Pointer.FullPath) || ModuleMainForm.LoadAView(item.Name, item.Pointer.FullPath, item.Value as string))
					{
						// During startup or default-view loading, each loaded view is counted as
						// resolved, and the chosen default tab is reselected after every load.
						if (Startup || ModuleMainForm.DefaultViewStartup || !String.IsNullOrEmpty(StartupItemPath) && String.Compare(item.Pointer.FullPath, StartupItemPath, true) == 0)
						{
							if (UpdateResolvedList(item.Pointer.FullPath, item.Pointer.IsValid))
							{
								StartupItemPath = string.Empty;
								ModuleMainForm.DefaultViewStartup = false;
							}

							ModuleMainForm.SelectTabView(_defaultViewToBeSelected);
						}

						RecentItems.Add(item.Name, item.Pointer.FullPath);
						return true;
					}
				}
				else
				{
					System.Windows.Forms.MessageBox.Show($"{Resources.YourSelection} [{item}] {Resources.DoesNotContainValidSystemViewInformation}", Resources.InvalidSystemView, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}

			return false;
		}

		private bool LoadViewFromPointer(BackboneDataPointer pointer)
		{
			if (pointer != null)
			{
				if (pointer.IsValid)
				{
					BackboneDataItem item = DataServer[pointer] as BackboneDataItem;
					if (item != null)
					{
						return LoadViewFromItem(item, true);
					}

					System.Windows.Forms.MessageBox.Show(string.Format(Resources.CouldNotLocateThePlayerViewFile0, pointer.Name), Resources.FileLocationError, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					System.Windows.Forms.MessageBox.Show(string.Format(Resources.CouldNotLocateThePlayerViewFile0, pointer.Name), Resources.FileLocationError, MessageBoxButtons.OK, MessageBoxIcon.Error);
					// An unresolved pointer reports "not found" now but still retries the load if
					// it resolves later.
					pointer.PointerResolved += View_PointerResolved;
				}
			}

			return false;
		}

		/// <summary>
		/// Locator text goes to the data server, and anything else is treated as a file path.
		/// </summary>
		private bool LoadViewFromUnknownPath(string path)
		{
			if (LocatorTokenizer.IsLocator(path))
			{
				return LoadViewFromBackbone(path);
			}

			return LoadViewFromFileSystem(path);
		}

		/// <summary>
		/// Each chosen path loads on its own, so one failure does not stop the others.
		/// </summary>
		private void LoadViews()
		{
			string[] paths;
			if (_dialogs.OpenViews(ModuleMainForm.ActiveGridView, out paths))
			{
				foreach (string path in paths)
				{
					LoadViewFromUnknownPath(path);
				}
			}
		}

		/// <summary>
		/// Notifications that arrive before IsValueLatest turns true are ignored. The item is then
		/// loaded without another latest check, and the file subscription is dropped.
		/// </summary>
		private void openDataItem_IsValueLatestChanged(object sender, EventArgs e)
		{
			BackboneDataItem item = sender as BackboneDataItem;
			if (item.IsValueLatest)
			{
				item.IsValueLatestChanged -= openDataItem_IsValueLatestChanged;
				LoadViewFromItem(item, false);
				item.UnsubscribeToFile();
			}
		}

		/// <summary>
		/// The retry goes through LoadViewFromPointer, so a pointer that is still invalid shows the
		/// not-found message and subscribes again.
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

        #endregion
    }
}
