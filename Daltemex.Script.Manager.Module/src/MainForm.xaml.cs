/*
 * Hosts a tabbed dock that holds one script-engines tab that cannot be closed, a tasks tab placed
 * first, and any number of player views. The tab group's SelectedItem is the single record of
 * which view is active, and every Active… and Selected… property is derived from it. Player
 * collection, property and metadata events are routed to whichever player view is active, and
 * status bar refreshes are deferred by a one-second timer when events arrive in bursts. The dock
 * window closing handlers prompt to save modified player views, unhook count events and reopen a
 * fresh player view when the last tab goes. RequestShutDown closes tabs from last to first and
 * stops as soon as a close is cancelled, because the closing handler clears ShutDownRequest.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using DevComponents.WpfDock;
using Infralution.Localization.Wpf;
using Microsoft.Win32;
using Daltemex.Api;
using Daltemex.Controls;
using Daltemex.Data;
using Daltemex.IdTypeConstants;
using Daltemex.PlayerView.Common;
using Daltemex.PlayerView.Common.Dialogs.Api;
using Daltemex.Script.PropertyGridServices;
using Daltemex.Script.InfoProviders;
using Daltemex.Script.PropertyGridProviders;
using Daltemex.Script.RunRequests;
using Daltemex.Scriptor;
using Daltemex.Tasks.Common;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Threading.Tasks;
using System.Windows.Forms;
using Daltemex.Controls.Dialogs;
using Daltemex.Script.Manager.Module.Properties;
using Daltemex.Script.Dialogs;

namespace Daltemex.Script.Manager.Module {
	/// <summary>
	/// Interaction logic for MainForm.xaml
	/// </summary>
	public partial class MainForm : System.Windows.Controls.UserControl {
		/// <summary>
		/// Numbers the default titles of new player views; DockWindowClosing resets it to 0 so the
		/// replacement view starts again at 1.
		/// </summary>
		int _newTabCount = 0;
		private readonly ScriptManagerModule _moduleRef;
		private readonly MoxieTabControl _moxieTabControl;

		private ScriptEnginesTabView _scriptEnginesTabView;
		/// <summary>
		/// Holds only the player view most recently made by CreateNewPlayerStandardGridView; views
		/// opened through LoadPlayerView are not stored here.
		/// </summary>
		private PlayersView _playersTabView;
		/// <summary>
		/// Non-null only while a deferred status bar refresh is pending, so repeated starts
		/// collapse into one tick.
		/// </summary>
		private DispatcherTimer? _statusBarTimer;

		/// <summary>
		/// Order matters: the tab control must exist and be handed to the module before tabs are
		/// added, and the engines tab is added before the first player view. The tasks tab is
		/// created last but is inserted at the front and selected.
		/// </summary>
		public MainForm(ScriptManagerModule moduleRef) {
			InitializeComponent();

			ShutDownRequest = false;
			_moduleRef = moduleRef;

			_moxieTabControl = new MoxieTabControl(_MainDock, this);

			moduleRef.TabItems.SetTabControl(_moxieTabControl);

			this._moxieTabControl.MoxieTabActivatedEvent += this._MoxieTabControl_MoxieTabActivatedEvent;
			this._moxieTabControl.OnNewTabClicked += Tabs_OnOnNewTabClicked;

			CultureManager.UICultureChanged += CultureManager_UICultureChanged;

			this.CreateScriptEngineStandardGridView();
			this.AddNewUnfilteredPlayerView();

			moduleRef.Players.CollectionChanged += Players_CollectionChanged;
			// Players already in the collection are wired here, because the CollectionChanged
			// handler only covers later additions.
			SetupPlayerEvents(moduleRef.Players);

			if (ActivePlayerView is not null)
				ActivePlayerView.UpdatePlayerCount();

			CreateNewTaskTabView();
		}

		/// <summary>
		/// Switching to a player tab refreshes the status bar and clears the engines view's player
		/// task grid; switching to the engines tab clears the stored player view's grid instead.
		/// Either way the newly shown view refreshes its active task state and re-sorts.
		/// </summary>
		private void _MoxieTabControl_MoxieTabActivatedEvent(object sender, RoutedEventArgs e) {
			if (sender is DockWindow dockWindow) {
				ActiveDockWindow = dockWindow;
				if (dockWindow.Content is PlayersView plyrs) {
					UpdateStatusBar();
					_scriptEnginesTabView?.ClearPlayerTaskGridView();
					plyrs.UpdateScriptTasksActiveState();
					plyrs.DoManualGridSort();
				} else {
					if (dockWindow.Content is ScriptEnginesTabView engines) {
						_playersTabView?.ClearPlayerTaskGridView();
						engines.UpdateScriptTasksActiveState();
						engines.DoManualGridSort();
					}
				}
			}
		}

		void CultureManager_UICultureChanged(object? sender, EventArgs e)
		{
			// Only tabs holding a PlayersView need the culture update; other content yields null
			// from the cast and is skipped.
			foreach (var playersView in _moxieTabControl.TabWindowGroup.Items.OfType<DockWindow>().Select(w => w.Content as PlayersView))
			{
				if (playersView is not null)
					playersView.UpdateUiCulture();
			}
		}

		public bool DefaultViewStartup { get; set; }

		public void AddNewUnfilteredPlayerView() {
			var docWin = CreateNewPlayerStandardGridView();
			SetSelectedDocumentWindow(docWin);
		}
		/// <summary>
		/// Does exactly what AddNewUnfilteredPlayerView does: creates a player view tab and selects
		/// it.
		/// </summary>
		public void AddTaskView()
		{
			var docWin = CreateNewPlayerStandardGridView();
			SetSelectedDocumentWindow(docWin);
		}

		/// <summary>
		/// The PlayersView.
		/// </summary>
		public PlayersView? ActivePlayerView
		{
			// Returns null when no tab is selected or the selected tab holds some other kind of
			// view.
			get {
				if(ActiveDockWindow is not null && IsPlayerView)
					return ActiveDockWindow.Content as PlayersView;
				return null;
			}
		}

		public ScriptEnginesTabView? ActiveScriptEnginesView {
			get {
				if(ActiveDockWindow is not null && IsScriptEngineView)
					return ActiveDockWindow.Content as ScriptEnginesTabView;
				return null;
			}
		}
		public TasksView? ActiveTasksView {
			get {
				if(ActiveDockWindow is not null && IsTasksView)
					return ActiveDockWindow.Content as TasksView;
				return null;
			}
		}

		/// <summary>
		/// Reads and writes the tab group's SelectedItem, so assigning a window here selects that
		/// tab.
		/// </summary>
		public DockWindow? ActiveDockWindow {
			get {
				return _moxieTabControl.TabWindowGroup.SelectedItem as DockWindow;
			}
			set {
				_moxieTabControl.TabWindowGroup.SelectedItem = value;
			}
		}

		public bool IsPlayerView {
			get {
				return ActiveDockWindow is not null &&
						(ActiveDockWindow.Content is PlayersView);
			}
		}


		public bool IsScriptEngineView {
			get {
				return ActiveDockWindow is not null &&
				(ActiveDockWindow.Content is ScriptEnginesTabView);
			}
		}

		public bool IsTasksView {
			get {
				return ActiveDockWindow is not null && (ActiveDockWindow.Content is TasksView);
			}
		}

		public LocalBackboneServer LocalServer => _moduleRef.LocalServer;

		public Window? MainWindow => _moduleRef?.Host.ApplicationMainForm;

		public IList<PlayerFolder> SelectedPlayers {
			get {
				if (this.IsPlayerView) {
					PlayersView? pv = this.ActivePlayerView;
					if(pv is not null)
						return pv.SelectedPlayers;
				}
				// An empty list rather than null is returned, so callers can read Count without a
				// null check.
				return new List<PlayerFolder>(0);
			}
		}

		public IList<MoxieFolderItem> SelectedScriptEngines {
			get {
				if (this.IsScriptEngineView) {
					ScriptEnginesTabView? pv = this.ActiveScriptEnginesView;
					if(pv is not null)
						return pv.SelectedScriptEngines;
				}
				return new List<MoxieFolderItem>(0);
			}
		}
		/// <summary>
		/// Script tasks tab
		/// </summary>
		public IList<ScriptTask> SelectedTasks {
			get {
				if (this.IsTasksView) {
					TasksView? sv = this.ActiveTasksView;
					if(sv is not null)
						return sv.SelectedTasks;
				}
				return new List<ScriptTask>(0);
			}
		}

		public bool ShutDownRequest { get; set; }

		/// <summary>
		/// Reads the first tab rather than the active one, since CreateNewTaskTabView inserts the
		/// tasks window at the front; it still returns null when no tab is active or the first tab
		/// holds other content.
		/// </summary>
		public TasksView? TasksView {
			get {
				if (ActiveDockWindow is not null && _moxieTabControl is not null && _moxieTabControl.Items[0] is not null) {
					var dockWindow = _moxieTabControl.Items[0] as DockWindow;
					return dockWindow?.Content as TasksView;
				}
				return null;
			}
		}

		public bool UpdatePlayerCount { get; set; }

		/// <summary>
		/// A first tab whose Description starts with "*" counts as a startup tab and is closed even
		/// if it is the only tab.
		/// </summary>
		public void CloseStartupTabWindow() {
			if (_moxieTabControl.TabWindowGroup.Items.Count > 0) {
				DockWindow startupTab = (DockWindow)_moxieTabControl.TabWindowGroup.Items[0];
				if (startupTab is not null && !string.IsNullOrEmpty(startupTab.Description) &&
					startupTab.Description.StartsWith("*"))
					startupTab.Close();
			}
		}
		/// <summary>
		/// Same check as CloseStartupTabWindow, but only when at least two tabs exist, so the last
		/// remaining tab is never closed.
		/// </summary>
		public void CloseStartupTabWindowBasedDescription() {
			if (_moxieTabControl.TabWindowGroup.Items.Count > 1) {
				DockWindow startupTab = (DockWindow)_moxieTabControl.TabWindowGroup.Items[0];
				if (startupTab is not null && !string.IsNullOrEmpty(startupTab.Description) &&
					startupTab.Description.StartsWith("*"))
					startupTab.Close();
			}
		}

		public void DeleteFilter() {
			var delMsg = PlayerViewResources.AreYouSureYouWantToDeleteTheFilterForThisPlayerView;
			var deleteResult = System.Windows.Forms.MessageBox.Show(delMsg, PlayerViewResources.DeleteFilter,
				 System.Windows.Forms.MessageBoxButtons.YesNoCancel, System.Windows.Forms.MessageBoxIcon.Question);
			if (deleteResult == System.Windows.Forms.DialogResult.Yes) {
				// An empty Filters element with Limit='1' replaces the current filter; the view is
				// then refreshed and marked modified, so closing it later prompts to save.
				ActivePlayerView.XmlFilter = "<Filters Limit='1'></Filters>";
				ActivePlayerView.RefreshFilterView();
				SetPlayerViewModified(true);
			}
		}

		/// <summary>
		/// Play needs exactly one selection in the active player or engines view; for example, two
		/// selected players gives false, as does the tasks tab.
		/// </summary>
		public bool EvaluatePlay() {
			if (this.IsPlayerView)
				return this.ActivePlayerView != null
						&& this.ActivePlayerView.SelectedPlayers.Count == 1;
			else if (IsScriptEngineView)
				return this.ActiveScriptEnginesView != null
						&& this.ActiveScriptEnginesView.SelectedScriptEngines.Count == 1;
			else
				return false;
		}

		/// <summary>
		/// Stop is offered whenever the active player view is in any state other than StoppedAll.
		/// </summary>
		public bool EvaluateStop() {
			return ActivePlayerView != null &&
					 ActivePlayerView.State != PreviewState.StoppedAll;
		}

		public void IdentifyDockWindow(DockWindow dockWindow, string title, string description) {
			if (dockWindow is not null) {
				_moxieTabControl.SetMoxieTabName(dockWindow, title, description);
				ActiveDockWindow = dockWindow;
			}
		}

		public bool LoadPlayerView(string name, string fullPath, string xmlData) {
			// An empty path returns false without creating a tab.
			if (string.IsNullOrEmpty(fullPath))
				return false;

			var dockWindow = _moxieTabControl.NewMoxieDockWindow();
			try {
				dockWindow.Header = name;

				// ReSharper disable once UseObjectOrCollectionInitializer
				var pv = new PlayersView(dockWindow, _moduleRef.Players, _moduleRef.DataServer, false, PreviewState.EditAvailable);
				pv.LoadFromXml(xmlData);

				pv.PlayerCountChanged += PlayerCountChanged;

				// The full path becomes the tab description, which SelectPlayerView later matches
				// against.
				_moxieTabControl.AddMoxieTab(dockWindow, name, fullPath, false);
				SetSelectedDocumentWindow(dockWindow);

				return true;
			} catch {
				// A failure while building or loading the view removes the half-made window from
				// the group, then rethrows.
				_moxieTabControl.TabWindowGroup.Items.Remove(dockWindow);
				throw;
			}
		}

		public static void LogAction(string text) {
		}

		public bool RequestShutDown() {
			// Set before closing tabs; DockWindowClosing clears it when a close is cancelled,
			// which is how the loop below learns to stop.
			ShutDownRequest = true;

			try {
				if (_moxieTabControl.TabWindowGroup is not null && _moxieTabControl.TabWindowGroup.Items is not null) {
					int count = _moxieTabControl.TabWindowGroup.Items.Count;
					while (count > 0 && _moxieTabControl.TabWindowGroup.Items.Count > 0) {
						// Closes from the last index down; with three tabs it closes indexes 2, 1
						// and 0. After each close the flag is checked: if it was cleared by a
						// cancellation, false is returned and the remaining tabs stay open.
						var dockWindow = (DockWindow)_moxieTabControl.TabWindowGroup.Items[count - 1];
						if (dockWindow is not null) {
							dockWindow.Close();
							if (ShutDownRequest) {
								ShutdownPlayerView(dockWindow);
								dockWindow = null;
								--count;
							} else {
								return false;
							}
						}
					}
				}
				_scriptEnginesTabView?.CloseTabView();
				return true;
			} finally {
				// Reset in every outcome, including exceptions, so later ordinary closes are not
				// treated as part of a shutdown.
				ShutDownRequest = false;
			}
		}

		public bool SelectPlayerView(string playerViewName) {

			foreach (DockWindow dw in _moxieTabControl.TabWindowGroup.Items) {
				// Case-insensitive match on Description; the first matching tab is selected.
				if (string.Compare(dw.Description, playerViewName, true) == 0) {
					SetSelectedDocumentWindow(dw);
					return true;
				}
			}
			return false;
		}

		public void SelectTopItem() {
		}

		public void SetPlayerViewModified(bool value) {
			if (ActivePlayerView is not null)
				ActivePlayerView.Modified = value;
		}

		public void SetSelectedDocumentWindow(DockWindow dockWindow) {
			if (dockWindow is not null)
				_moxieTabControl.TabWindowGroup.SelectedItem = dockWindow;
		}

		public void UpdateStatusBar() {
			PlayersView? pv = ActivePlayerView;
			if (pv is not null && pv.ParentDockWindow is not null) {

				// Status text is written only when the active player view's own window is the
				// selected one.
				if (pv.ParentDockWindow == ActiveDockWindow) {
					_moduleRef.PlayersStatus1 =  $"{PlayerViewResources.PlayersTotal}:  { pv.PlayerCount}";
					_moduleRef.PlayersStatus2 = $"{PlayerViewResources.PlayersConnected}:  {pv.PlayerConnectedCount}";
					var li = _moduleRef.LocalServer.LicenseInformation;
					if(li is not null)
						_moduleRef.PlayersStatus3 = $"{PlayerViewResources.TotalPlayers}:  {_moduleRef.Players.Count}  [{PlayerViewResources.Remaining}: {li.NumberOfPlayers - _moduleRef.Players.Count}]";
					else
						_moduleRef.PlayersStatus3 = $"{PlayerViewResources.TotalPlayers}:  {_moduleRef.Players.Count}";
				}
			}
		}

		DockWindow CreateNewPlayerStandardGridView() {
			DockWindow win = _moxieTabControl.NewMoxieDockWindow();

			// The counter is incremented before use, so the first view after construction or a
			// reset is numbered 1.
			string title = $"{PlayerViewResources.PlayersView} {++_newTabCount}";
			// ReSharper disable once UseObjectOrCollectionInitializer
			_playersTabView = new PlayersView(win, _moduleRef.Players, _moduleRef.DataServer, false, PreviewState.EditAvailable);
			// The view's PlayerCountChanged drives status bar updates until ShutdownPlayerView
			// unhooks it.
			_playersTabView.PlayerCountChanged += PlayerCountChanged;
			_moxieTabControl.AddMoxieTab(win, title, string.Empty);

			return win;
		}
		void CreateNewTaskTabView() {
			DockWindow win = _moxieTabControl.NewMoxieDockWindow();
			win.Header = Properties.Resources.TasksView;
			win.Description = Properties.Resources.TasksView;
			// ReSharper disable once ObjectCreationAsStatement
			var scriptTasksTabView = new TasksView(win, _moduleRef);
			_moxieTabControl.AddMoxieFirstTab(win, true);
			SetSelectedDocumentWindow(win);
		}

		DockWindow CreateScriptEngineStandardGridView() {
			DockWindow win = _moxieTabControl.NewMoxieDockWindow();

			string titlescriptengines = Properties.Resources.ScriptEngines;
			_scriptEnginesTabView = new ScriptEnginesTabView(win, _moduleRef);
			_moxieTabControl.AddMoxieTab(win, titlescriptengines, string.Empty);

			// The engines tab cannot be closed by the user, so it lasts until RequestShutDown
			// closes the engines view directly.
			MoxieTabControl.SetIsWindowClosable(win, false);

			return win;
		}

		void DockWindowActivated(object sender, RoutedEventArgs e) {
			LogAction(GetDockWindowFileName(_MainDock.ActiveDockWindow) + " Activated");
			DockWindow dw = _MainDock.ActiveDockWindow;
			if (dw is not null) {
				if (dw.Content is System.Windows.Controls.ListView) {
				}
			}
		}

		void DockWindowClosed(object sender, RoutedEventArgs e) {
			var dw = (DockWindow)e.OriginalSource;
			// The view is forced to StoppedAll before it is closed, and its content is detached
			// from the window before the window leaves the group.
			if (dw.Content is PlayersView) {
				(dw.Content as PlayersView).State = PreviewState.StoppedAll; // Closing Win32 Shell won't kill the rendering
				(dw.Content as PlayersView).ClosePlayerView();
				dw.Content = null;
			} else if (dw.Content is ScriptEnginesTabView) {
				(dw.Content as ScriptEnginesTabView).State = PreviewState.StoppedAll; // Closing Win32 Shell won't kill the rendering
				(dw.Content as ScriptEnginesTabView).CloseTabView();
				dw.Content = null;
			}

			_moxieTabControl.TabWindowGroup.Items.Remove(dw);
			LogAction(GetDockWindowFileName(dw) + " Closed");
		}

		void DockWindowClosing(object sender, CancelSourceRoutedEventArgs e) {
			DockWindow dw = e.OriginalSource as DockWindow;

			// Make sure we are on the right window
			PlayersView? pv = null;
			if (dw.Content is PlayersView) {
				pv = dw.Content as PlayersView;
			}

			// Selecting the closing window first makes the save prompt and ActivePlayerView refer
			// to the tab being closed.
			ActiveDockWindow = dw;

			// Make sure we are not playing
			if (pv is not null) {
				(dw.Content as PlayersView).State = PreviewState.StoppedAll; // Closing Win32 Shell won't kill the rendering
				if (pv.Modified) {

					_moduleRef.HostExtras.Select(ScriptManagerModule.ApplicationName, string.Empty);
					SetSelectedDocumentWindow(dw);

					// Cancel keeps the tab open; Yes closes only if saving succeeds; any other
					// answer closes without saving.
					DialogResult mbResult = MoxieTabControl.SaveTabPrompt(dw.Header.ToString());
					if (mbResult == DialogResult.Cancel) {
						e.Cancel = true;
					} else {
						if (mbResult == DialogResult.Yes)
							e.Cancel = !_moduleRef.SavePlayerView(pv);
					}
				}
			}

			// Unregister events

			if (!e.Cancel)
				ShutdownPlayerView(dw);

			// When a close goes ahead outside startup with only one window left in the group, a
			// new player view is opened so the dock never ends up empty of player views.
			if (_moxieTabControl.TabWindowGroup.Items.Count == 1 && !_moduleRef.Startup &&
				 !e.Cancel) {
				_newTabCount = 0; // reset count since all playerviews are being closed
				this.AddNewUnfilteredPlayerView();
			}

			// A cancelled close during shutdown clears the flag so RequestShutDown stops closing
			// tabs and returns false.
			if (ShutDownRequest && e.Cancel)
				ShutDownRequest = false;
			LogAction(GetDockWindowFileName(dw) + " Closing");
		}

		void DockWindowDeactivated(object sender, RoutedEventArgs e) {
			var dw = e.OriginalSource as DockWindow;
			LogAction(GetDockWindowFileName(dw) + " was Deactivated");
		}

		void EditTask(string taskData, string filename) {
			if (!string.IsNullOrEmpty(taskData)) {
				// Task data that cannot be parsed into an event ends the edit without a dialog.
				ScriptEvent sEvent = ScriptEventProcessor.GetScriptTask(filename, taskData);
				if (sEvent is null)
					return;

				var newTaskDlg = new TaskWindow(this.MainWindow, _moduleRef, _moduleRef.LocalServer, _moduleRef.DataServer, true, filename, sEvent.TaskId);

				try {
					newTaskDlg.ScriptTask = sEvent;
					// Exceptions raised while showing the dialog are swallowed.
					newTaskDlg.ShowDialog();
				} catch (Exception) { }
			}
		}

		void EditTaskRequest(object sender, LocatorsEventArgs args) {
			// Only the first locator is used, and only when it is non-empty and the task loads.
			if (args.Locators.Count > 0 && !string.IsNullOrEmpty(args.Locators[0])) {
				var currTaskData = string.Empty;
				if (TaskUtils.LoadTask(_moduleRef.DataServer, args.Locators[0], out currTaskData))
					EditTask(currTaskData, args.Locators[0]);
			}
		}

		static string GetDockWindowFileName(DockWindow dw) {
			if (dw is not null)
				return dw.Description;
			return null;
		}

		void PlayerCountChanged(object sender, EventArgs e) {
			// Above 20 players the refresh waits for the timer so bursts of count changes cause
			// one update; at 20 or fewer it runs at once.
			if (_moduleRef.Players.Count > 20)
				StatusBarTimerStart();
			else
				UpdateStatusBar();
		}

		void Players_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			// Removed players are unhooked and added ones hooked before the active view recounts.
			if (e.OldItems is not null) {
				foreach (PlayerFolder p in e.OldItems) {
					p.PropertyChanged -= Player_PropertyChanged;
				}
			}
			if (e.NewItems is not null) {
				SetupPlayerEvents(e.NewItems);
			}

			if (ActivePlayerView is not null)
				ActivePlayerView.UpdatePlayerCount();
		}

		void Player_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			PlayersView? pv = ActivePlayerView;
			if (pv is not null) {
				pv.FieldValueChanged(e.PropertyName);

				// A status change recounts players at once; a connection change defers the status
				// bar refresh through the timer.
				if (e.PropertyName.Equals("CurrentStatus")) {
					pv.UpdatePlayerCount();
				} else {
					if (e.PropertyName.Equals("Connected")) {
						StatusBarTimerStart();
					}
				}
			}
		}

		void ProcessMetadataFieldsNewFolder(BackboneDataFolder pFolder) {
			pFolder.UserMetadata.CollectionChanged += UserMetadata_CollectionChanged;
		}


		void SetupPlayerEvents(System.Collections.IList players) {
			if (players is null)
				return;

			// Each player gets its property handler and its folder's metadata collection handler.
			foreach (PlayerFolder player in players) {
				player.PropertyChanged += Player_PropertyChanged;
				ProcessMetadataFieldsNewFolder(player.Folder);
			}
		}
		void ShutdownPlayerView(DockWindow dw) {
			if (dw is not null) {
				if (dw.Content is not null) {
					if (dw.Content is PlayersView pv)
						pv.PlayerCountChanged -= PlayerCountChanged;
				}
			}
		}

		void StatusBarTimerStart() {
			if (_statusBarTimer is not null)
				return;
			// Input priority with a one-second interval; because the field is already set while
			// waiting, a second start before the tick does nothing.
			_statusBarTimer = new DispatcherTimer(DispatcherPriority.Input);
			_statusBarTimer.Interval = new TimeSpan(0, 0, 1);
			_statusBarTimer.Tick += StatusBarTimer_Tick;
			_statusBarTimer.Start();
		}

		void StatusBarTimerStop() {
			if (_statusBarTimer is not null) {
				_statusBarTimer.Stop();
				_statusBarTimer.IsEnabled = false;
				_statusBarTimer.Tick -= StatusBarTimer_Tick;
				_statusBarTimer = null;
			}
		}

		void StatusBarTimer_Tick(object sender, EventArgs e) {
			// The timer is torn down before refreshing so the next burst of events can start a new
			// one.
			StatusBarTimerStop();
			UpdateStatusBar();
			if(ActivePlayerView is not null)
				ActivePlayerView.RefreshFilterView();
		}

		void Tabs_OnOnNewTabClicked(object sender, EventArgs e) {
			AddNewUnfilteredPlayerView();
		}

		void UserMetadata_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			// Added and removed metadata both notify the active view of a field name built from
			// the player label and the key; other collection actions are ignored.
			if (e.Action == NotifyCollectionChangedAction.Add) {
				foreach (object obj in e.NewItems) {
					var ins = (KeyValuePair<string, MetaDataField>)obj;
					if (ActivePlayerView is not null) {
						ActivePlayerView.FieldValueChanged(string.Format("{0}:{1}", PlayerViewResources.Player, ins.Key));
					}
				}
			}
			if (e.Action == NotifyCollectionChangedAction.Remove) {
				foreach (object obj in e.OldItems) {
					var ins = (KeyValuePair<string, MetaDataField>)obj;
					if (ActivePlayerView is not null) {
						ActivePlayerView.FieldValueChanged(string.Format("{0}:{1}", PlayerViewResources.Player, ins.Key));
					}
				}
			}

		}
	}
}
