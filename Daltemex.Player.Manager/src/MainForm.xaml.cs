/*
 * Hosts the Player Manager's tabbed document area, where each tab is a dock window from the shared
 * tab control and its content is a players view over the module's single player collection. The
 * active grid view, the selected players and the status-bar text all follow whichever tab is
 * selected. Player collection, property and metadata events are passed to the active view.
 * Status-bar refreshes go through one five-second timer when the player list is large or a status
 * changes. Closing a modified tab prompts to save, and closing the last tab replaces it with a
 * fresh unfiltered view unless startup is still in progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Infralution.Localization.Wpf;
using Microsoft.Win32;
using Daltemex.Common;
using Daltemex.Data;
using Daltemex.PlayerView.Common;
using Keyboard = System.Windows.Input.Keyboard;

namespace Daltemex.Player.Manager
{
    /// <summary>
    /// User control for the Player Manager
    /// </summary>
    public partial class MainForm
    {
        #region Fields

        /// <summary>
        /// Module that supplies the shared player collection, data server, tab items, status-bar
        /// text and save logic used throughout.
        /// </summary>
        private readonly PlayersModule _moduleRef;
        private readonly Daltemex.Controls.MoxieTabControl _moxieTabControl;
        /// <summary>
        /// Numbers the default tab names. It is pre-incremented so the first tab is 1, and it is
        /// reset to 0 when the last tab closes and is replaced.
        /// </summary>
        private int _newTabCount;
        /// <summary>
        /// Non-null only while a deferred status-bar refresh is pending, so it also serves as the
        /// flag that merges repeated requests.
        /// </summary>
        private DispatcherTimer _statusBarTimer;
        
        #endregion Fields

        #region Properties
        
        public DevComponents.WpfDock.DockWindow ActiveDockWindow
        {
            get
            {
                // Null when nothing is selected or the selected item is not a dock window.
                var selectedItem = _moxieTabControl.TabWindowGroup.SelectedItem as DevComponents.WpfDock.DockWindow;
                
                return selectedItem;
            }
            set
            {
                _moxieTabControl.TabWindowGroup.SelectedItem = value;
            }
        }

        public PlayersView ActiveGridView
        {
            get
            {
                // Read from the selected tab's content on every call, so it is null when no tab is
                // selected or that tab does not hold a players view.
                return ActiveDockWindow != null ? ActiveDockWindow.Content as PlayersView : null;
            }
        }

        public IList<PlayerFolder> AllPlayers
        {
            get
            {
                PlayersView activeGridView = ActiveGridView;

                if (activeGridView != null)
                    return activeGridView.Players;
                // Callers get a fresh empty list when no view is active, so they need no null
                // check.
                return new List<PlayerFolder>(0);
            }
        }

        public Boolean DefaultViewStartup
        {
            get;
            set;
        }

        public IList<PlayerFolder> SelectedPlayers
        {
            get
            {
                PlayersView activeGridView = ActiveGridView;

                if (activeGridView != null)
                    return activeGridView.SelectedPlayers;

                return new List<PlayerFolder>(0);
            }
        }

        public Boolean ShutDownRequest
        {
            get;
            set;
        }

        public Boolean UpdatePlayerCount
        {
            get; 
            set;
        }

        #endregion Properties

        #region Constructors

        public MainForm(PlayersModule moduleRef)
        {
            InitializeComponent();

            ShutDownRequest = false;
            _moduleRef = moduleRef;
            // The tab control wraps the dock area built by InitializeComponent, so it must be
            // created after that call.
            _moxieTabControl = new Daltemex.Controls.MoxieTabControl(_MainDock, this);

            //---we have to do this otherwise the panels load to the left
            _moduleRef.TabItems.SetTabControl(_moxieTabControl);
            
            _moxieTabControl.MoxieTabActivatedEvent += _MoxieTabControl_MoxieTabActivatedEvent;

            CultureManager.UICultureChanged += CultureManager_UICultureChanged;

            // The first tab is created before the handler on the player collection is attached, so
            // its count is updated explicitly at the end of the constructor.
            AddNewUnfilteredPlayerView();

            moduleRef.Players.CollectionChanged += Players_CollectionChanged;
            // Players already in the collection raise no Add event, so their property and metadata
            // handlers are attached here.
            SetupPlayerEvents(moduleRef.Players);


            if (ActiveGridView != null)
            {
                ActiveGridView.UpdatePlayerCount();
            }            
        }
        

        #endregion Constructors

        #region Methods

        //------------------------------------------------------------------------------------
        public void AddNewUnfilteredPlayerView()
        {
            DevComponents.WpfDock.DockWindow dwPlayers = CreateNewPlayerStandardGridView();
            // Selecting the new tab makes it the active grid view.
            SetSelectedDocumentWindow(dwPlayers);
        }

        //------------------------------------------------------------------------------------
        public void CloseStartupTabWindow()
        {
            // Only the first tab is checked, and it is closed only when its Description starts
            // with an asterisk. A null or empty description leaves it open.
            if (_moxieTabControl.TabWindowGroup.Items.Count > 0)
            {
                var win = (DevComponents.WpfDock.DockWindow) _moxieTabControl.TabWindowGroup.Items[0];
                if (win != null && !string.IsNullOrEmpty(win.Description) && win.Description.StartsWith("*"))
                {
                    win.Close();
                }
            }
        }

        //------------------------------------------------------------------------------------
        public void CloseStartupTabWindowBasedDescription()
        {
            // Same check as CloseStartupTabWindow, but only when at least two tabs exist, so a
            // sole tab is never closed here.
            if (_moxieTabControl.TabWindowGroup.Items.Count > 1)
            {
                var win = (DevComponents.WpfDock.DockWindow)_moxieTabControl.TabWindowGroup.Items[0];
                if (win != null && !string.IsNullOrEmpty(win.Description) && win.Description.StartsWith("*"))
                {
                    win.Close();
                }
            }
        }

        //------------------------------------------------------------------------------------
        public void DeleteFilter()
        {
            string confirmation = PlayerViewResources.AreYouSureYouWantToDeleteTheFilterForThisPlayerView;

            var results = System.Windows.Forms.MessageBox.Show(confirmation, PlayerViewResources.DeleteFilter, System.Windows.Forms.MessageBoxButtons.YesNoCancel, System.Windows.Forms.MessageBoxIcon.Question);
            // No and Cancel both leave the filter unchanged.
            if (results == System.Windows.Forms.DialogResult.Yes)
            {
                // An empty Filters element replaces the view's filter. The view is then refreshed
                // and flagged as modified, so closing it later prompts to save.
                ActiveGridView.XmlFilter = @"<Filters Limit='1'></Filters>";
                ActiveGridView.RefreshFilterView();
                SetPlayerViewModified(true);
            }
        }

        //------------------------------------------------------------------------------------
        public Boolean EvaluatePlay()
        {
            // Play is allowed only when exactly one player is selected in the active view. Zero or
            // several selected players disable it.
            return ActiveGridView != null && ActiveGridView.SelectedPlayers.Count == 1;
        }

        //------------------------------------------------------------------------------------
        public Boolean EvaluateStop()
        {
            // Stop is allowed whenever the active view's preview is in any state other than
            // Stopped.
            return ActiveGridView != null && ActiveGridView.State != PreviewState.Stopped;
        }

        //------------------------------------------------------------------------------------
        public void IdentifyDockWindow(DevComponents.WpfDock.DockWindow dockWindow, String title, String description)
        {
            if (dockWindow != null)
            {
                // A null window is ignored. Otherwise the tab is renamed and also made the active
                // tab.
                _moxieTabControl.SetMoxieTabName(dockWindow, title, description);
                ActiveDockWindow = dockWindow;
            }            
        }

        //------------------------------------------------------------------------------------
        public Boolean LoadPlayerView(String name, String fullPath, String xmlData)
        {
            Boolean retVal;
            // A null or empty path returns false without creating a tab.
            if (!String.IsNullOrEmpty(fullPath))
            {
                DevComponents.WpfDock.DockWindow dwSource = _moxieTabControl.NewMoxieDockWindow();

                try
                {
                    dwSource.Header = name;
                    var pv = new PlayersView(dwSource, _moduleRef.Players, _moduleRef.DataServer, true);

                    // The XML is applied before the count handler is attached and before the tab
                    // is added, so a load failure throws before the tab appears.
                    pv.LoadFromXml(xmlData);

                    pv.PlayerCountChanged += PlayerCountChanged;

                    _moxieTabControl.AddMoxieTab(dwSource, name, fullPath, false);
                    SetSelectedDocumentWindow(dwSource);
                    retVal = true;
                }
                catch
                {
                    // On any failure the new window is taken out of the tab group and the
                    // exception is rethrown to the caller.
                    _moxieTabControl.TabWindowGroup.Items.Remove(dwSource);
                    throw;
                }
            }
            else
            {
                return false;
            }

            return retVal;
        }

        //------------------------------------------------------------------------------------
        public static void LogAction(String text)
        {
        }

        //------------------------------------------------------------------------------------
        public Boolean RequestShutDown()
        {
            // DockWindowClosing clears this flag when the user cancels a save prompt, and that is
            // how the cancel reaches this loop.
            ShutDownRequest = true;
            try
            {
                if (_moxieTabControl.TabWindowGroup != null)
                {
                    if (_moxieTabControl.TabWindowGroup.Items != null)
                    {
                        int count = 0;

                        count = _moxieTabControl.TabWindowGroup.Items.Count;

                        // Tabs are closed from the last index down. The count guard stops the loop
                        // after as many closes as there were tabs at the start.
                        while (count > 0 && _moxieTabControl.TabWindowGroup.Items.Count > 0)
                        {
                            var win = (DevComponents.WpfDock.DockWindow)_moxieTabControl.TabWindowGroup.Items[count - 1];
                            if (win != null)
                            {
                                // Close raises DockWindowClosing, which may prompt to save. If the
                                // user cancels there, ShutDownRequest is cleared and the method
                                // returns false, leaving the remaining tabs open.
                                win.Close();
                                if (ShutDownRequest)
                                {
                                    ShutdownPlayerView(win);
                                    win = null;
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
            }
            finally
            {
                // The flag is cleared on every exit, including an early false return or an
                // exception.
                ShutDownRequest = false;
            }

            return true;
        }

        //------------------------------------------------------------------------------------
        public Boolean SelectPlayerView(String playerViewName)
        {
            foreach (DevComponents.WpfDock.DockWindow win in _moxieTabControl.TabWindowGroup.Items)
            {
                // Descriptions are matched without regard to case. The first matching tab is
                // selected, and false means no tab matched.
                if (String.Compare(win.Description, playerViewName, true) == 0)
                {
                    SetSelectedDocumentWindow(win);
                    return true;
                }
            }

            return false;
        }

        public void SelectTopItem()
        {
        }

        //------------------------------------------------------------------------------------
        public void SetPlayerViewModified(bool value)
        {
            // Does nothing when no view is active.
            if (ActiveGridView != null)
                ActiveGridView.Modified = value;
        }

        //------------------------------------------------------------------------------------
        public void SetSelectedDocumentWindow(DevComponents.WpfDock.DockWindow dockWindow)
        {
            if (dockWindow != null)
                _moxieTabControl.TabWindowGroup.SelectedItem = dockWindow;
        }

        /// <summary>
        /// Updates the status bar counts
        /// </summary>
        public void UpdateStatusBar()
        {
            PlayersView view = ActiveGridView;

            if (view != null)
            {
                if (view.ParentDockWindow != null)
                {
                    // Status text is written only for the view in the selected tab.
                    if (view.ParentDockWindow == ActiveDockWindow)
                    {
                        _moduleRef.PlayersStatus1 = $"{PlayerViewResources.PlayersTotal}:  {view.PlayerCount}";
                        _moduleRef.PlayersStatus2 = $"{PlayerViewResources.PlayersConnected}:  {view.PlayerConnectedCount}";

                        LicenseInformation info = _moduleRef.LocalServer.LicenseInformation;

                        // Remaining is the licence's player allowance minus the players present.
                        // For example, an allowance of 100 with 40 players shows 60. Without
                        // licence information only the total is shown.
                        if (info != null)
                            _moduleRef.PlayersStatus3 = $"{PlayerViewResources.TotalPlayers}:  {_moduleRef.Players.Count}  [{PlayerViewResources.Remaining}: {info.NumberOfPlayers - _moduleRef.Players.Count}]";
                        else
                            _moduleRef.PlayersStatus3 = $"{PlayerViewResources.TotalPlayers}:  {_moduleRef.Players.Count}";
                    }
                }
            }
        }

        //------------------------------------------------------------------------------------
        private DevComponents.WpfDock.DockWindow CreateNewPlayerStandardGridView()
        {
            DevComponents.WpfDock.DockWindow dwPlayers = _moxieTabControl.NewMoxieDockWindow();
            var name = $"{PlayerViewResources.PlayersView} {++_newTabCount}";
            var pv = new PlayersView(dwPlayers, _moduleRef.Players, _moduleRef.DataServer, true);
            
            pv.PlayerCountChanged += PlayerCountChanged;

            // New tabs get an empty path, unlike tabs loaded by LoadPlayerView. They are not
            // selected here; AddNewUnfilteredPlayerView does that.
            _moxieTabControl.AddMoxieTab(dwPlayers, name, string.Empty);

            return dwPlayers;
        }

        //------------------------------------------------------------------------------------
        private void CultureManager_UICultureChanged(object sender, EventArgs e)
        {
            // Every tab's view is told about the culture change, not just the active one. Tabs
            // holding other content are skipped.
            foreach (PlayersView pv in _moxieTabControl.TabWindowGroup.Items.OfType<DevComponents.WpfDock.DockWindow>().Select(w => w.Content as PlayersView))
            {
                if (pv != null)
                    pv.UpdateUiCulture();
            }
        }

        //------------------------------------------------------------------------------------
        private void DockWindowActivated(object sender, RoutedEventArgs e)
        {
            LogAction(GetDockWindowFileName(_MainDock.ActiveDockWindow) + @" Activated");
        }

        //------------------------------------------------------------------------------------
        private void DockWindowClosed(object sender, RoutedEventArgs e)
        {
            // from the closing event this part is called            
            var dw = e.OriginalSource as DevComponents.WpfDock.DockWindow;
            // The view is stopped and closed, and the content cleared, before the window leaves
            // the tab group.
            if (dw.Content is PlayersView)
            {
                (dw.Content as PlayersView).State = PreviewState.Stopped;
                (dw.Content as PlayersView).ClosePlayerView();
                dw.Content = null;
            }

            // Removing the window here keeps Items.Count in step with the last-tab check in
            // DockWindowClosing.
            _moxieTabControl.TabWindowGroup.Items.Remove(dw);

            LogAction(GetDockWindowFileName(dw) + " Closed");
        }

        //------------------------------------------------------------------------------------
        private void DockWindowClosing(object sender, DevComponents.WpfDock.CancelSourceRoutedEventArgs e)
        {
            var dw = e.OriginalSource as DevComponents.WpfDock.DockWindow;
            PlayersView pv = null;
            if (dw.Content is PlayersView)
            {
                pv = dw.Content as PlayersView;
            }

            // The closing tab is made active first so that ActiveGridView and the save prompt
            // refer to it.
            ActiveDockWindow = dw;

            if (pv != null)
            {
                (dw.Content as PlayersView).State = PreviewState.Stopped;

                // Only modified views prompt. Cancel keeps the tab open; Yes saves and keeps the
                // tab open if the save fails; No closes without saving.
                if (pv.Modified)
                {
                    _moduleRef.HostExtras.Select(PlayersModule.ApplicationName, string.Empty);
                    SetSelectedDocumentWindow(dw);
                    System.Windows.Forms.DialogResult results = Daltemex.Controls.MoxieTabControl.SaveTabPrompt(dw.Header.ToString());

                    if (results == System.Windows.Forms.DialogResult.Cancel)
                    {
                        e.Cancel = true;
                    }
                    else if (results == System.Windows.Forms.DialogResult.Yes)
                    {
                        e.Cancel = !_moduleRef.SavePlayerView(pv);
                    }
                }
            }

            if (!e.Cancel)
            {
                // The count handler is detached only if the close goes ahead, so a cancelled tab
                // keeps its status-bar updates.
                ShutdownPlayerView(dw);
            }

            // The closing window is still in the group at this point, so a count of 1 means the
            // last tab is closing. Outside startup it is replaced by a new view, and numbering
            // restarts at 1.
            if (_moxieTabControl.TabWindowGroup.Items.Count == 1 && !_moduleRef.Startup && !e.Cancel)
            {
                _newTabCount = 0;
                AddNewUnfilteredPlayerView();
            }

            // Clearing the flag tells RequestShutDown that the user cancelled, so it stops closing
            // tabs.
            if (ShutDownRequest && e.Cancel)
            {
                ShutDownRequest = false;
            }

            LogAction(GetDockWindowFileName(dw) + " Closing");
        }

        //------------------------------------------------------------------------------------
        private void DockWindowDeactivated(object sender, RoutedEventArgs e)
        {
            var dw = e.OriginalSource as DevComponents.WpfDock.DockWindow;
            LogAction(GetDockWindowFileName(dw) + @" was Deactivated");
        }

        //------------------------------------------------------------------------------------
        private static String GetDockWindowFileName(DevComponents.WpfDock.DockWindow dw)
        {
            return dw != null ? dw.Description : null;
        }
        
        private void PlayerCountChanged(object sender, EventArgs e)
        {
            // With more than 50 players the refresh is deferred to the timer, so a burst of count
            // changes causes one refresh. With 51 players the update waits five seconds; with 50
            // it runs at once.
            if (_moduleRef.Players.Count > 50)
                StatusBarTimerStart();
            else
                UpdateStatusBar();
        }

        //------------------------------------------------------------------------------------
        private void Players_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removed players lose their property handler, so their changes no longer reach the
            // view.
            if (e.OldItems != null)
            {
                foreach (PlayerFolder plr in e.OldItems)
                {
                    plr.PropertyChanged -= Player_PropertyChanged;
                }
            }

            if (e.NewItems != null)
            { 
                SetupPlayerEvents(e.NewItems);
            }

            if (ActiveGridView != null)
            {
                //---temporary fix because the refresh filter, which calls a number of methods which forward potentially to a binding with item binding, will crash if it gets to that point without having UpdatePlayerCount executed on the gui thread
                ActiveGridView.UpdatePlayerCount();
                ActiveGridView.InvalidateVisual();
            }
        }

        //------------------------------------------------------------------------------------
        private void Player_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PlayersView view = ActiveGridView;

            if (view != null)
            {
                // Every property change is passed to the active view. Only CurrentStatus and
                // Connected changes also schedule a status-bar refresh.
                view.FieldValueChanged(e.PropertyName);

                if (e.PropertyName.Equals("CurrentStatus"))
                    StatusBarTimerStart();
                else
                    if (e.PropertyName.Equals("Connected"))
                        StatusBarTimerStart();
            }
        }

        //------------------------------------------------------------------------------------
        private void ProcessMetadataFieldsNewFolder(BackboneDataFolder pFolder)
        {
            pFolder.UserMetadata.CollectionChanged += UserMetadata_CollectionChanged;
        }

        private void SetupPlayerEvents(IList players)
        {
            if (players == null)
                return;

            foreach (PlayerFolder plr in players)
            {
                plr.PropertyChanged += Player_PropertyChanged;
                // Each player's folder metadata is watched as well, so added or removed metadata
                // fields reach the view.
                ProcessMetadataFieldsNewFolder(plr.Folder);
            }
        }

        //------------------------------------------------------------------------------------
        private void ShutdownPlayerView(DevComponents.WpfDock.DockWindow dw)
        {
            if (dw != null)
            {
                if (dw.Content != null)
                {
                    PlayersView pv = dw.Content as PlayersView;

                    // Only the count handler is detached; the view itself is left as it is.
                    if (pv != null)
                        pv.PlayerCountChanged -= PlayerCountChanged;   
                }
            }
        }

        //------------------------------------------------------------------------------------
        private void StatusBarTimerStart()
        {
            // While a timer is pending, further requests are absorbed, so at most one refresh is
            // queued per five-second window.
            if (_statusBarTimer != null)
                return;

            _statusBarTimer = new DispatcherTimer(DispatcherPriority.Input) {Interval = new TimeSpan(0, 0, 5)};
            _statusBarTimer.Tick += StatusBarTimer_Tick;
            _statusBarTimer.Start();
        }

        //------------------------------------------------------------------------------------
        private void StatusBarTimerStop()
        {
            if (_statusBarTimer != null)
            {
                _statusBarTimer.Stop();
                _statusBarTimer.IsEnabled = false;
                // Unhooking Tick and clearing the field lets the next StatusBarTimerStart create a
                // fresh timer.
                _statusBarTimer.Tick -= StatusBarTimer_Tick;
                _statusBarTimer = null;
            }
        }

        //------------------------------------------------------------------------------------
        private void StatusBarTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the timer fire once. The status bar and the active view's
            // filter are then refreshed a single time.
            StatusBarTimerStop();
            UpdateStatusBar();

            if (ActiveGridView != null)
                ActiveGridView.RefreshFilterView();
        }

        //------------------------------------------------------------------------------------
        private void UserMetadata_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var item in e.NewItems)
                {
                    // Items are expected to be pairs of a string and a MetaDataField; any other
                    // item type makes this cast throw.
                    var keyValuePair = (KeyValuePair<string, MetaDataField>)item;
                    if (ActiveGridView != null)
                        ActiveGridView.FieldValueChanged(string.Format("{0}:{1}", PlayerViewResources.Player, keyValuePair.Key));
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var item in e.OldItems)
                {
                    var keyValuePair = (KeyValuePair<string, MetaDataField>)item;
                    if (ActiveGridView != null)
                        ActiveGridView.FieldValueChanged(string.Format("{0}:{1}", PlayerViewResources.Player, keyValuePair.Key));
                }
            }
        }

        private void _MoxieTabControl_MoxieTabActivatedEvent(object sender, RoutedEventArgs e)
        {
            var panel = sender as DevComponents.WpfDock.DockWindow;
            if (panel != null)
            {
                // Activation makes the tab the selected one, then refreshes its status bar, filter
                // and sort.
                ActiveDockWindow = panel;
                var pv = panel.Content as PlayersView;

                if (pv != null)
                {
                    UpdateStatusBar();
                    pv.RefreshFilterView();
                    pv.DoManualGridSort();
                }
            }
        }

        #endregion Methods
    }
}
