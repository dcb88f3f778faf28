/*
 * Hosts the module's docked tabs: system views and player ID views, each a DockWindow whose
 * Content is an ITabView, managed through a MoxieTabControl built around _MainDock. The
 * constructor hooks tab activation, UI culture changes and changes to the module's MoxieApps
 * collection, and every app item gets its PropertyChanged and folder metadata events hooked, so
 * the active view can react to changes. Status text is written to the module's three PlayersStatus
 * properties by UpdateStatusBar, either at once or after a single pending five-second
 * DispatcherTimer. Closing a tab runs DockWindowClosing (save prompt, unhooking, replacement tab)
 * and then DockWindowClosed. RequestShutDown closes the tabs from last to first and relies on the
 * ShutDownRequest flag, which DockWindowClosing clears when a close is cancelled.
 */
namespace Daltemex.SystemManager
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    using DevComponents.WpfDock;
    using Infralution.Localization.Wpf;
    using Daltemex.Common;
    using Daltemex.Controls;
    using Daltemex.Data;

    /// <summary>
    /// Interaction logic for MainForm.xaml
    /// </summary>
    public partial class MainForm : UserControl
    {
        /// <summary>
        /// Module that supplies the host window, tab item list, MoxieApps collection, local server
        /// and license data, ribbon layout and view saving; the constructor dereferences it, so it
        /// must not be null there.
        /// </summary>
        private readonly SystemModule _moduleRef;
        private readonly MoxieTabControl _MoxieTabControl;
        /// <summary>
        /// Running numbers appended to the descriptions of new player ID tabs; they are
        /// pre-incremented, so the first tab gets 1.
        /// </summary>
        private int _NewPlayerIdTabCount;
        /// <summary>
        /// Running number for new system tabs; DockWindowClosing resets it to 0 before adding a
        /// replacement tab, so that replacement is numbered 1 again.
        /// </summary>
        private int _NewSystemTabCount;
        /// <summary>
        /// Non-null only while a deferred status bar refresh is pending; StatusBarTimerStart uses
        /// this to keep at most one timer alive.
        /// </summary>
        private DispatcherTimer _StatusBarTimer;  

        /// <summary>
        /// Null when there is no module reference; otherwise the host's main application window.
        /// </summary>
        public System.Windows.Window MainWindow
        {
            get { return _moduleRef == null ? null : _moduleRef.Host.ApplicationMainForm; }
        }

        /// <summary>
        /// The selected item of the tab group, or null when the selection is not a DockWindow;
        /// setting it changes which tab is shown.
        /// </summary>
        public DockWindow ActiveDockWindow
        {
            get { return _MoxieTabControl.TabWindowGroup.SelectedItem as DockWindow; }
            set { _MoxieTabControl.TabWindowGroup.SelectedItem = value; }
        }

        /// <summary>
        /// Null when no tab is selected or when the selected tab's content does not implement
        /// ITabView.
        /// </summary>
        public ITabView ActiveGridView
        {
            get
            {
                return ActiveDockWindow != null
                    ? ActiveDockWindow.Content as ITabView
                    : null;
            }
        }

        /// <summary>
        /// Is this the default view selected on the Moxie Toolbar
        /// </summary>
        public bool DefaultViewStartup { get; set; }

        /// <summary>
        /// Reads ActiveGridView once into a local, so both the null test and the result use the
        /// same view; null when no tab view is active.
        /// </summary>
        public IList SelectedItems
        {
            get
            {
                var activeGridView = ActiveGridView;
                return activeGridView != null
                    ? activeGridView.SelectedItems
                    : null;
            }
        }

        /// <summary>
        /// When closing the application need to save dirty workspaces
        /// </summary>
        public bool ShutDownRequest { get; set; }

        public MainForm(SystemModule moduleRef)
        {
            // InitializeComponent has to run first, because it assigns the XAML-named _MainDock
            // that the tab control is built on.
            this.InitializeComponent();

            ShutDownRequest = false;
            _moduleRef = moduleRef;
           
            _MoxieTabControl = new MoxieTabControl(_MainDock, this);
            
            // Gives the module's tab item list the tab control before any events are hooked, so
            // tab operations made through the module reach this control.
            _moduleRef.TabItems.SetTabControl(_MoxieTabControl);
            _MoxieTabControl.MoxieTabActivatedEvent += _MoxieTabControl_MoxieTabActivatedEvent;

            CultureManager.UICultureChanged += CultureManager_UICultureChanged;
            // Only later additions and removals arrive through CollectionChanged; apps already in
            // the collection are hooked on the next line.
            moduleRef.MoxieApps.CollectionChanged += Players_CollectionChanged;

            // Apps that exist before this form is built get their PropertyChanged and metadata
            // handlers here, since CollectionChanged will never report them.
            SetupMoxieAppEvents(moduleRef.MoxieApps);            
        }

        /// <summary>
        /// Add a new unfiltered TabView
        /// </summary>
        /// <returns></returns>
        public DockWindow AddNewUnfilteredPlayerIDTabView()
        {
            return CreateNewPlayerIDTabView();
        }

        /// <summary>
        /// Add a new Unfiltered system view
        /// </summary>
        /// <returns></returns>
        public DockWindow AddNewUnfilteredSystemView()
        {
            return CreateNewSystemTabView();
        }

        /// <summary>
        /// Sometimes refreshing the system view results in a startup tabwindow
        /// that is empty.  This removes it.
        /// </summary>
        public void CloseStartupTabWindow(bool systemView)
        {
            // Finds the first tab whose Description starts with "*" and whose content is a
            // SystemTabView when systemView is true, or a PlayerIdTabView otherwise.
            if (_MoxieTabControl.TabWindowGroup.Items.Count > 0)
            {
                bool bFound = false;
                DockWindow pDockWindow = null;
                foreach (var item in _MoxieTabControl.TabWindowGroup.Items)
                {
                    pDockWindow = (DockWindow)item;
                    if (pDockWindow != null && pDockWindow.Description.StartsWith("*"))
                    {
                        if (systemView)
                        {
                            bFound = pDockWindow.Content as SystemTabView != null;
                        }
                        else
                        {
                            bFound = pDockWindow.Content as PlayerIdTabView != null;
                        }
                        // The loop stops at the first match, so pDockWindow then holds that
                        // window; if nothing matched, bFound stays false and the last examined
                        // window is not touched.
                        if (bFound)
                        {
                            break;
                        }
                    }
                }

                if (bFound)
                {
                     // AppCountChanged is unhooked before the window closes, so the view stops
                     // updating the status bar.
                     ShutdownTabView(pDockWindow);
                    pDockWindow.Close();
                }
            }
        }

        /// <summary>
        /// Closes the startup tab window if there is more than one window.
        /// </summary>
        public void CloseStartupTabWindowBasedDescription()
        {
            // A lone tab is never closed here; with two or more tabs only the first one is checked
            // for the "*" description prefix.
            if (_MoxieTabControl.TabWindowGroup.Items.Count > 1)
            {
                DockWindow pDockWindow = (DockWindow)_MoxieTabControl.TabWindowGroup.Items[0];
                if ((pDockWindow != null) && (!String.IsNullOrEmpty(pDockWindow.Description)) && pDockWindow.Description.StartsWith("*"))
                {
                    pDockWindow.Close();
                }
            }      
        }

        public void DeleteFilter()
        {
            var message = Properties.Resources.AreYouSureYouWantToDeleteTheFilterForThisPlayerView;

            // The dialog offers Yes, No and Cancel, but only Yes changes anything; No and Cancel
            // both leave the filter as it is.
            var mResult = System.Windows.Forms.MessageBox.Show(message, Properties.Resources.DeleteFilter, System.Windows.Forms.MessageBoxButtons.YesNoCancel,System.Windows.Forms.MessageBoxIcon.Question);
            if (mResult == System.Windows.Forms.DialogResult.Yes)
            {
                // Replaces the filter with an empty Filters element that keeps a limit of 5000;
                // this needs an active tab view, because ActiveGridView is dereferenced without a
                // check.
                ActiveGridView.XMLFilter = "<Filters Limit='5000'></Filters>";
                ActiveGridView.RefreshFilterView();
                // Marking the view modified makes DockWindowClosing show the save prompt when this
                // tab is later closed.
                SetViewModified(true);
            }
        }

        public void IdentifyDockWindow(DockWindow dockWindow, string title, string description)
        {
            // A null window is ignored; otherwise the tab is renamed and brought to the front.
            if (dockWindow != null)
            {
                _MoxieTabControl.SetMoxieTabName(dockWindow, title, description);
                ActiveDockWindow = dockWindow;
            }
        }

        public bool LoadAView(string name,string fullPath, string xmlData)
        {
            // Returns false without creating a window when no path is given; true means the tab
            // was created, loaded and selected.
            if (!String.IsNullOrEmpty(fullPath))
            {
                // Are we trying to open a system or a filter view here?

                var newWindow = _MoxieTabControl.NewMoxieDockWindow();
                try
                {
                    newWindow.Header = name;

                    ITabView newView;
                    // The view type comes from a plain substring test: XML that contains
                    // "MoxieSystemView" anywhere gets a SystemTabView, and any other XML gets a
                    // PlayerIdTabView.
                    if (xmlData.Contains ("MoxieSystemView"))
                    {
                        newView = new SystemTabView(newWindow, _moduleRef);
                    }
                    else
                    {
                        newView = new PlayerIdTabView (newWindow, _moduleRef);
                    }

                    // The XML is loaded before the tab is added, so a load failure goes to the
                    // catch block, which removes the new window and rethrows.
                    newView.LoadViewFromXml(xmlData);
                    SystemTabView pSysView = newView as SystemTabView;
                    if (pSysView != null)
                    {
                        // Loaded system views are hooked the same way as new ones in
                        // CreateNewSystemTabView, so their count changes update the status bar.
                        pSysView.AppCountChanged += AppCountChanged;
                    }
                    _MoxieTabControl.AddMoxieTab(newWindow, name, fullPath, !DefaultViewStartup);
                    SetSelectedDocumentWindow(newWindow);
                    return true;
                }
                catch (Exception)
                {
                    _MoxieTabControl.TabWindowGroup.Items.Remove(newWindow);
                    throw;
                }
            }
            return false;
        }

        public static void LogAction(string text)
        {
 
        }

        /// <summary>
        /// Request that the application closes
        /// </summary>
        /// <returns>true if the application can close, false if the shutdown is cancelled.</returns>
        public bool RequestShutDown()
        {
            // Closing handlers read this flag; DockWindowClosing sets it back to false when the
            // user cancels a close, which is how this loop learns that the shutdown was cancelled.
            ShutDownRequest = true;
            try
            {                
                if (_MoxieTabControl.TabWindowGroup != null)
                {
                    if (_MoxieTabControl.TabWindowGroup.Items != null)
                    {
                        int cnt = _MoxieTabControl.TabWindowGroup.Items.Count;

                        // Tabs are closed from last to first; cnt counts down on its own and only
                        // after a close that left the flag set, so the loop ends when cnt reaches
                        // zero or the group is empty.
                        while (cnt > 0 && _MoxieTabControl.TabWindowGroup.Items.Count > 0)
                        {
                            var window = (DockWindow)_MoxieTabControl.TabWindowGroup.Items[cnt - 1];
                            if (window != null)
                            {
                                window.Close();

                                // A flag that is still true after Close means the close went
                                // through, so the view is unhooked and the next tab down is
                                // handled.
                                if (ShutDownRequest)
                                {
                                    ShutdownTabView(window);
                                    window = null;
                                    cnt--;
                                }
                                else
                                {
                                    // A close was cancelled, so shutdown stops here and the tabs
                                    // that are still open stay open.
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
                // Runs on both returns and on exceptions, so the flag never stays set after this
                // method.
                ShutDownRequest = false;
            }
        }

        public void SelectTabView(DockWindow tabView)
        {
            // BeginInvoke queues the selection on the dispatcher instead of running it now, so it
            // happens after the current work, such as the tab creation in SetupInitialTabs, has
            // finished.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new SelectInitialMoxieTabDelegate(SetSelectedDocumentWindow), tabView);            
        }

        public bool SelectTabView(string viewName)
        {
            foreach (DockWindow w in _MoxieTabControl.TabWindowGroup.Items)
            {
                // Compares descriptions case-insensitively and selects the first match; for
                // example "system view 1" matches a tab described as "System View 1".
                if (String.Compare(w.Description, viewName, true) == 0)
                {
                    SelectTabView (w);
                    return true;
                }
            }
            return false;
        }

		/// <summary>
        /// Set the selected Window Group based on the dock window
        /// </summary>
        /// <param name="dockWindow"></param>
        public void SetSelectedDocumentWindow(DockWindow dockWindow)
        {
            if (dockWindow != null)
            {
                _MoxieTabControl.TabWindowGroup.SelectedItem = dockWindow;
            }
        }

        /// <summary>
        /// Put up a new system view
        /// </summary>
        public void SetupInitialTabs()
        {
            // A system view is always created first; a player ID view is added only when the local
            // server requires player IDs, and the system view is then selected through a deferred
            // call.
            var systemTabView = AddNewUnfilteredSystemView();

            if (_moduleRef.LocalServer.PlayerMustUsePlayerId)
            {
                AddNewUnfilteredPlayerIDTabView();
            }

            SelectTabView(systemTabView);
        }

        /// <summary>
        /// Hooks or unhooks the handler for the new tab button.
        /// </summary>
        public void SetupMoxieTabControlNewTab(bool active)
        {
            if (_MoxieTabControl != null)
            {
                // The handler is removed before it may be added again, so calling this repeatedly
                // with true never hooks it twice; removing a handler that was never added does
                // nothing.
                _MoxieTabControl.OnNewTabClicked -= _MoxieTabControl_OnNewTabClicked;
                if (active)
                {
                    _MoxieTabControl.OnNewTabClicked += _MoxieTabControl_OnNewTabClicked;
                }
            }
        }

        public void SetViewModified(bool value)
        {
            // With no active tab view this does nothing.
            if (ActiveGridView != null)
            {
                ActiveGridView.Modified = value;
            }
        }

        public void UpdateStatusBar()
        {
            var gridView = ActiveGridView;

            // Status text for a system view is written only when the view's parent window is the
            // active tab, so an inactive view does not overwrite the status bar.
            if (gridView != null && gridView as SystemTabView != null && ((SystemTabView)gridView).ParentDockWindow != null)
            {
                if (((SystemTabView)gridView).ParentDockWindow == ActiveDockWindow)
                {
                    _moduleRef.PlayersStatus1 = string.Format("{0}:  {1}", Properties.Resources.PlayersTotal, ((SystemTabView)gridView).AppCount);
                    _moduleRef.PlayersStatus2 = string.Format("{0}:  {1}", Properties.Resources.ApplicationsConnected, ConnectedApplicationsInView());

                    // Counts only apps whose ApplicationId is Player; this count, not
                    // MoxieApps.Count, is compared with the license.
                    int cnt = GetPlayerAndLogServerCount();

                    var licenseInformation = _moduleRef.LocalServer.LicenseInformation;

                    if (licenseInformation != null)
                    {
                        // Remaining is the licensed count minus the players in use: for example 10
                        // licensed and 7 players give "Remaining: 3"; it becomes negative when
                        // players exceed the license.
                        _moduleRef.PlayersStatus3 = string.Format("{0}:  {1}  [{2}: {3}]", Properties.Resources.TotalPlayers, cnt, Properties.Resources.Remaining, licenseInformation.NumberOfPlayers - cnt);
                    }
                    else
                    {
                        // With no license data the total is every item in MoxieApps, not only
                        // players.
                        _moduleRef.PlayersStatus3 = string.Format("{0}:  {1}", Properties.Resources.TotalPlayers, _moduleRef.MoxieApps.Count);
                    }
                }
            }

            else if (gridView != null && (gridView as PlayerIdTabView) != null && ((PlayerIdTabView)gridView).ParentDockWindow != null && ((DockWindow)((PlayerIdTabView)gridView).ParentDockWindow).Equals(ActiveDockWindow))
            {
                _moduleRef.PlayersStatus1 = string.Format("{0}:  0", Properties.Resources.PlayersTotal);
                _moduleRef.PlayersStatus2 = string.Format("{0}:  0", Properties.Resources.ApplicationsConnected);

                   // ConnectedApplicationsInView returns 0 unless the active view is a
                   // SystemTabView, so in this branch cnt is 0 and Remaining shows the full
                   // licensed count.
                   int cnt = ConnectedApplicationsInView();

                var licenseInformation = _moduleRef.LocalServer.LicenseInformation;

                if (licenseInformation != null)
                {
                    _moduleRef.PlayersStatus3 = string.Format("{0}:  {1}  [{2}: {3}]", Properties.Resources.TotalPlayers, cnt, Properties.Resources.Remaining, licenseInformation.NumberOfPlayers - cnt);

                }
                else
                {
                    _moduleRef.PlayersStatus3 = string.Format("{0}:  {1}", Properties.Resources.TotalPlayers, _moduleRef.MoxieApps.Count);
                }
            }


        }

        private void AppCountChanged(object sender, EventArgs e)
        {
            // If we are dealing with a lot of players and apps, don't bog down the main thread.
            if (_moduleRef.MoxieApps.Count > 50)
            {
                StatusBarTimerStart();
            }
            else
            {
                UpdateStatusBar();
            }
        }

        /// <summary>
        /// Gets the total number of applications that are currently connected
        /// to player Ids on our system
        /// </summary>
        /// <returns></returns>
        private int ConnectedApplicationsInView()
        {
            int cnt = 0;

            // Only system views keep a connected count; any other view, or no view, gives 0.
            if (ActiveGridView is SystemTabView)
            {
                return ((SystemTabView)ActiveGridView).ConnectedCount;
            }

            return cnt;
        }

        private DockWindow CreateNewPlayerIDTabView()
        {
            var newWindow = _MoxieTabControl.NewMoxieDockWindow();
            var description = string.Format("{0} {1}", Properties.Resources.PlayerIDView, ++_NewPlayerIdTabCount);
            // The view is passed the new window; nothing here keeps the local reference or sets
            // the window content.
            PlayerIdTabView newView = new PlayerIdTabView(newWindow, _moduleRef);
            _MoxieTabControl.AddMoxieTab(newWindow, description, string.Empty);
            return newWindow;
        }

        private DockWindow CreateNewSystemTabView()
        {
            var newWindow = _MoxieTabControl.NewMoxieDockWindow();
            var description = string.Format("{0} {1}", Properties.Resources.SystemView, ++_NewSystemTabCount);            
            SystemTabView newView = new SystemTabView(newWindow, _moduleRef);
            // Hooked so count changes refresh the status bar; ShutdownTabView removes this handler
            // again when the tab closes.
            newView.AppCountChanged += AppCountChanged;
            _MoxieTabControl.AddMoxieTab(newWindow, description, String.Empty);
            return newWindow;
        }

        private void CultureManager_UICultureChanged(object sender, EventArgs e)
        {
            // Tabs whose content is not a SystemTabView turn into null here and are skipped below,
            // so only system views get the new UI culture.
            foreach (SystemTabView view in _MoxieTabControl.TabWindowGroup.Items.OfType<DockWindow>().Select(w => w.Content as SystemTabView))
            {
                if (view != null)
                {
                    view.UpdateUiCulture();
                }
            }
        }

        private void DockWindowActivated(object sender, RoutedEventArgs e)
        {
            // Logs the description of the dock control's active window, or null when there is
            // none.
            LogAction(GetDockWindowFileName(_MainDock.ActiveDockWindow) + " Activated");
        }

        private void DockWindowClosed(object sender, RoutedEventArgs e)
        {
            var dw = e.OriginalSource as DockWindow;
            // The tab view is closed and detached from the window before the window is removed
            // from the tab group.
            if (dw.Content is ITabView)
            {
                // Close the tabview
                (dw.Content as ITabView).CloseTabView();
                // remove the handle 
                dw.Content = null;
            }
            // Removal happens here, after closing has finished, so DockWindowClosing still sees
            // the closing window in Items.
            _MoxieTabControl.TabWindowGroup.Items.Remove(dw);
            LogAction(GetDockWindowFileName(dw) + " Closed");
        }

        /// <summary>
        /// Closing checks whether a modified view should be saved.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DockWindowClosing(object sender, CancelSourceRoutedEventArgs e)
        {
            // Events that do not come from a DockWindow are ignored.
            DockWindow pDockWindow = e.OriginalSource as DockWindow;

            if (pDockWindow == null)
            {
                return;
            }


            ITabView pTabView; 
            // The content is read as a system view or else as a player ID view; any other content
            // gives null, so no save prompt is shown for it.
            if (pDockWindow.Content is SystemTabView)
            {
                pTabView = pDockWindow.Content as SystemTabView;
            }

            else
            {
                pTabView = pDockWindow.Content as PlayerIdTabView;
            }

            // The closing tab is made active before the prompt, so the user can see which view the
            // prompt is about.
            ActiveDockWindow = pDockWindow;
            if (pTabView != null && pTabView.Modified)
            {
                _moduleRef.HostExtras.Select(SystemModule.ApplicationName, string.Empty);

                SetSelectedDocumentWindow(pDockWindow);
                try
                {
                    string pName = pDockWindow.Header.ToString();

                    // Cancel keeps the tab open; Yes saves and keeps the tab open if SaveView
                    // returns false; No closes the tab without saving.
                    var res = MoxieTabControl.SaveTabPrompt(pName);
                    if (res == System.Windows.Forms.DialogResult.Cancel)
                    {
                        e.Cancel = true;
                    }
                    else if (res == System.Windows.Forms.DialogResult.Yes)
                    {
                        e.Cancel = !_moduleRef.SaveView(pTabView);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from the prompt or save are logged and cancel the close, so
                    // unsaved changes are kept.
                    LogAction(GetDockWindowFileName(pDockWindow) + " threw " + ex.Message);
                    e.Cancel = true;
                }
            }

            // Handlers are only removed when the close goes ahead, so a cancelled tab keeps
            // updating the status bar.
            if (!e.Cancel)
            {
                // Get rid of the tabview memory handles
                ShutdownTabView(pDockWindow);
            }

            // Once we close a tab, maybe we need to open a new one
            // cant get rid of your only tab
            if (_MoxieTabControl.TabWindowGroup.Items.Count == 1 && _moduleRef.Startup == false && !e.Cancel)
            {
                _NewSystemTabCount = 0;
                // when you remove all the tabs, you get a new one!
                SetSelectedDocumentWindow(AddNewUnfilteredSystemView());
            }

            // Clearing the flag on a cancelled close tells RequestShutDown that the user stopped
            // the shutdown.
            if (ShutDownRequest && e.Cancel)
            {
                ShutDownRequest = false;
            }
            LogAction(GetDockWindowFileName(pDockWindow) + " Closing");
        }

        private void DockWindowDeactivated(object sender, RoutedEventArgs e)
        {
            var dw = e.OriginalSource as DockWindow;

            LogAction(GetDockWindowFileName(dw) + " was Deactivated");
        }

        /// <summary>
        /// Returns the window's Description, or null for a null window.
        /// </summary>
        private static string GetDockWindowFileName(DockWindow dw)
        {
            if (dw != null)
            {
                return dw.Description;
            }
            return null;
        }

        private int GetPlayerAndLogServerCount()
        {
            int count = 0;

            foreach (MoxieFolderItem item in _moduleRef.MoxieApps)
            {
                if (item.ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.Player)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Removed items lose their PropertyChanged handler and added items get their handlers; log
        /// servers are added to or removed from the shared list in both directions.
        /// </summary>
        private void Players_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            bool playerCountChanged = false;
            // Remove handler.
            if (e.OldItems != null)
            {
                foreach (MoxieFolderItem item in e.OldItems)
                {
                    // Only removals set this flag, so adding apps never calls UpdatePlayerCount on
                    // the system view, while removing any app does.
                    playerCountChanged = true;
                    item.PropertyChanged -= Player_PropertyChanged;

                    if (item.ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.LogServer)
                    {
                        UpdateLogServers(item, e.Action);
                    }
                }
            }

            // Add handler.
            if (e.NewItems != null)
            {
                // New items get their PropertyChanged and metadata handlers before the log server
                // list is updated.
                SetupMoxieAppEvents(e.NewItems);

                foreach (MoxieFolderItem item in e.NewItems)
                {
                    if (item.ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.LogServer)
                    {
                        // For a Replace, the old and new items are both passed with the Replace
                        // action, which UpdateLogServers ignores, so the list stays as it was.
                        UpdateLogServers(item, e.Action);
                    }
                }
            }

            var pSysView = ActiveGridView as SystemTabView;
            if (pSysView != null)
            {
                if (playerCountChanged)
                {
                    pSysView.UpdatePlayerCount();
                }
            }

            // Runs for every collection change, whichever tab is active.
            UpdateStatusBar();
        }

        private void Player_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // With a system view active, every property change is passed to the view, and the
            // method returns without reaching the player ID view check.
            ITabView pDockWindow = ActiveGridView as SystemTabView;
            if (pDockWindow != null)
            {
                 ((SystemTabView)pDockWindow).FieldValueChanged(e.PropertyName);

                // If we are dealing with a lot of players and apps, don't bog down the main thread.
                if (e.PropertyName.Equals("CurrentStatus"))
                {
                    StatusBarTimerStart();
                }
                else if (e.PropertyName.Equals("Connected"))
                {
                    StatusBarTimerStart();
                }
                return;
            }

            pDockWindow = ActiveGridView as PlayerIdTabView;
            bool playerViewNameChanged = false;
            if (pDockWindow != null)
            {
                // The name is compared without regard to case; for a player ID view no other
                // property triggers a refresh.
                if (string.Compare(e.PropertyName, "Name", StringComparison.OrdinalIgnoreCase) == 0)
                { // if name changes, we need to refresh our view as the name influences the sorting order
                    playerViewNameChanged = true;
                }
            }
            
            if (playerViewNameChanged)
            {
                pDockWindow.RefreshView();
            }
        }

        private void ProcessMetadataFieldsNewFolder(BackboneDataFolder pFolder)
        {
            // Hooks metadata changes on each app's folder, so added or removed metadata fields
            // reach the active system view.
            pFolder.UserMetadata.CollectionChanged += UserMetadata_CollectionChanged;
        }
        
        private void SetupMoxieAppEvents(IList moxieApps)
        {
            // A null list is allowed and does nothing, for example NewItems when nothing was
            // added.
            if (moxieApps == null)
            {
                return;
            }

            foreach (MoxieFolderItem item in moxieApps)
            {
                item.PropertyChanged += Player_PropertyChanged;
                ProcessMetadataFieldsNewFolder(item.Folder);
            }
        }

        private void ShutdownTabView(DockWindow dw)
        {
            // Only system views have a handler to remove; other content and a null window are
            // ignored.
            if (dw != null && dw.Content != null)
            {
                SystemTabView view = dw.Content as SystemTabView;
                if (view != null)
                {
                    view.AppCountChanged -= AppCountChanged;
                }
            }
        }

        private void StatusBarTimerStart()
        {
            // A pending timer is left as it is, so repeated requests within five seconds produce
            // one refresh.
            if (_StatusBarTimer != null)
            {
                return;
            }

            // A DispatcherTimer ticks on the UI thread, so UpdateStatusBar can touch the module's
            // status properties from the tick.
            _StatusBarTimer = new DispatcherTimer(DispatcherPriority.Input);
            _StatusBarTimer.Interval = new TimeSpan(0, 0, 5);
            _StatusBarTimer.Tick += StatusBarTimer_Tick;
            _StatusBarTimer.Start();
        }

        private void StatusBarTimerStop()
        {
            if (_StatusBarTimer != null)
            {
                _StatusBarTimer.Stop();
                // The tick handler is removed and the field is set to null, so the next
                // StatusBarTimerStart builds a new timer.
                _StatusBarTimer.IsEnabled = false;
                _StatusBarTimer.Tick -= StatusBarTimer_Tick;
                _StatusBarTimer = null;
            }
        }

        private void StatusBarTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes each timer fire only once.
            StatusBarTimerStop();

            UpdateStatusBar();
        }

        private void UpdateLogServers(MoxieFolderItem folder, NotifyCollectionChangedAction action)
        {
            // The key is the app's Computer value formatted with the invariant culture, paired
            // with its Locator.
            string key = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}", folder.Computer);
            Tuple<string, string> pair = new Tuple<string, string>(key, folder.Locator);

            // Only Add and Remove change the list; Replace, Move and Reset leave it as it is.
            switch (action)
            {
                case NotifyCollectionChangedAction.Add:
                        // Tuple equality compares the two strings, so a pair with the same
                        // computer and locator is found even if it is a different Tuple instance;
                        // adds skip existing pairs and removes skip missing ones.
                        if (!LogServersHelper.LogServers.Contains(pair))
                        {
                            LogServersHelper.LogServers.Add(pair);
                        }
                        break;
                case NotifyCollectionChangedAction.Remove:                    
                        if (LogServersHelper.LogServers.Contains(pair))
                        {
                            LogServersHelper.LogServers.Remove(pair);
                        }
                            
                        break;
                
            }
             
        }

        private void UserMetadata_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Metadata changes are only passed on while a system view is active; other views
            // ignore them.
            var pDockWindow = ActiveGridView as SystemTabView;
            if (pDockWindow != null)
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    foreach (var item in e.NewItems)
                    {
                        // Items are cast to string-keyed MetaDataField pairs; the view gets
                        // "Application:" plus the key, for example "<Application text>:Site" for a
                        // field named Site.
                        var oldvalue = (KeyValuePair<String, MetaDataField>) item;
                        pDockWindow.FieldValueChanged(string.Format("{0}:{1}", Properties.Resources.Application, oldvalue.Key));
                    }
                }
                // Only Add and Remove are passed on; Replace and other actions are ignored.
                if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    foreach (var item in e.OldItems)
                    {
                        var oldvalue = (KeyValuePair<String, MetaDataField>) item;
                        pDockWindow.FieldValueChanged(string.Format("{0}:{1}", Properties.Resources.Application, oldvalue.Key));

                    }
                }
            }
        }

        /// <summary>
        /// Activation of one of hte Moxie Tabs
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _MoxieTabControl_MoxieTabActivatedEvent(object sender, RoutedEventArgs e)
        {
            // Only DockWindow senders are handled, and the window is made active before its view
            // is set up.
            var window = sender as DockWindow;
            if (window != null)
            {
                ActiveDockWindow = window;

                if (window.Content is ITabView)
                {
                    var tview = window.Content as ITabView;

                    // A player ID view is initialized and the ribbon switches to the player
                    // layout; any other tab view gets the system manager ribbon.
                    if (tview is PlayerIdTabView)
                    {
                        (tview as PlayerIdTabView).InitializePlayerIdView();
                        _moduleRef.RibbonLayout.SetPlayerView();
                    }
                    else
                    {
                        _moduleRef.RibbonLayout.SetSystemManagerView();
                    }

                    // The filter view and status bar are refreshed on every activation, so they
                    // match the new tab.
                    tview.RefreshFilterView();
                    UpdateStatusBar();
                }
            }
        }

        private void _MoxieTabControl_OnNewTabClicked(object sender, EventArgs e)
        {
            // A new menu is built on each click: the module's menu commands are added first, then
            // the system view and player ID view items.
            var menu = new ContextMenu();
            _moduleRef.InitializeMenuCommands(menu);
            var mnuSystemView = new MenuItem();
			mnuSystemView.Header = Properties.Resources.SystemView;
            mnuSystemView.Command = SystemManagerCommands.NewSystemView;
            menu.Items.Add(mnuSystemView);

            var mnuPlayerIDView = new MenuItem();
			mnuPlayerIDView.Header = Properties.Resources.PlayerIDView;
            mnuPlayerIDView.Command = SystemManagerCommands.NewPlayerView;
            menu.Items.Add(mnuPlayerIDView);

            // Setting IsOpen shows the menu at once.
            menu.IsOpen = true;
        }

        /// <summary>
        /// Signature for the deferred BeginInvoke call in SelectTabView, which runs
        /// SetSelectedDocumentWindow.
        /// </summary>
        private delegate void SelectInitialMoxieTabDelegate(DockWindow tabview);       
    }
}
