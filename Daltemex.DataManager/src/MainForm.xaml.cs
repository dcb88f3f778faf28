/*
 * Hosts the data manager's tabbed workspace. Each tab is a DockWindow filled with the
 * DataServerView panel from DataManagerView.xaml and paired with a BackboneConnection and a
 * ServerExplorer. The constructor starts a LocalBackboneServer. When that server reports
 * Initialized, the default server alias is resolved and connected. Once the connection
 * initialises, the standard server paths are ensured, the first tab is created and bound, and the
 * default views are queued. Activation, closing and closed handlers keep the active window, the
 * current explorer, the explorer list and the window-to-connection map in step.
 * DataManagerCommands hands out lazily created routed commands keyed by CommandId, and
 * ModuleResources merges the same view dictionary into the application resources on first use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Xml.Linq;

using DevComponents.WpfDock;

using QuaneniaSoftware.Windows;
using QuaneniaSoftware.Windows.Controls.Navigation;


using Daltemex.Controls;
using Daltemex.Controls.Dialogs;
using Daltemex.Data;
using Daltemex.Module;

using Application = System.Windows.Application;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using KeyEventHandler = System.Windows.Input.KeyEventHandler;
using MessageBoxButton = System.Windows.MessageBoxButton;
using Path = System.IO.Path;
using ResizeMode = System.Windows.ResizeMode;

namespace Daltemex.DataManager
{
    /// <summary>
    /// Interaction logic for MainForm.xaml
    /// </summary>
    public partial class MainForm : UserControl
    {
        private const string _ServerViewPath = "||Data|Applications|Data Manager|Views";

        private static string _OpenSaveDialogId = "datamanageropensave"; // dialog id

        #region Attributes

        private DataManagerModule                       _ModuleRef;
        private MoxieTabControl _MoxieTabControl;
        private DockWindow                              _ActiveDockWindow;
        /// <summary>
        /// Counter used to number new default tabs; it is incremented before use, so the first tab
        /// gets suffix 1, and it is reset to 0 when the last tab is replaced on close.
        /// </summary>
        private int                                     _NewDataServerTabCount;
        /// <summary>
        /// Filled once the local server has initialised, with the resolved form of every known data
        /// server identifier.
        /// </summary>
        private List<string>                            _ListOfAliases = new List<string>();
        /// <summary>
        /// Maps each open tab to the connection it was bound with; entries are overwritten on
        /// rebinding and removed when the tab's close completes.
        /// </summary>
        private Dictionary<DockWindow, BackboneConnection> dwToConnection = new Dictionary<DockWindow, BackboneConnection>();
        /// <summary>
        /// The explorer of the tab the user last activated; SetBackboneConnectionToWindow replaces
        /// it with each newly created explorer.
        /// </summary>
        private ServerExplorer                          _CurrentServerExplorer;
        /// <summary>
        /// One explorer per bound tab, matched to its tab through DisplayDockWindow; the activation
        /// and closed handlers search this list in order and use the first match.
        /// </summary>
        private List<ServerExplorer>                    _ListOfServerExplorers = new List<ServerExplorer>();
        private bool                                    _DataServerConnected;
        /// <summary>
        /// Connection to the default data server; it is assigned through the out parameter of
        /// ConnectToDataServer while the local server is initialising.
        /// </summary>
        private BackboneConnection                      _Connection = null;
        private DeferrableObservableCollection<object>  _FavoritesItemCollection = new DeferrableObservableCollection<object>();
        private DeferrableObservableCollection<object>  _RecentItemsCollection = new DeferrableObservableCollection<object>();
        private string                                  _DefaultDataServerAlias = "";
        /// <summary>
        /// Created in the constructor and shut down in ShutDown; its events drive the connect
        /// sequence and the lost-connection handling.
        /// </summary>
        private LocalBackboneServer                     _LocalServer;       // local BackboneServer which manages cache and connections
        private string                                  _CurrentTabSelectedString;
        #endregion Attributes

        #region Constructors

        public MainForm(DataManagerModule moduleRef)
        {
            // Reset before InitializeComponent so the first default tab is numbered 1.
            _NewDataServerTabCount = 0;
            InitializeComponent();

            _ModuleRef = moduleRef;

            // Must follow InitializeComponent, because the tab control is built on _MainDock,
            // which only exists once the XAML has been loaded.
            _MoxieTabControl = new MoxieTabControl(_MainDock, this);
            _MoxieTabControl.MoxieTabActivatedEvent += _MoxieTabControl_MoxieTabActivatedEvent;
            // Hands the same tab control to the module's tab item collection, so module code and
            // this form act on one set of tabs.
            _ModuleRef.TabItems.SetTabControl(_MoxieTabControl);
            // start-up the backbone server
            _LocalServer = new LocalBackboneServer();
            // Subscribed before StartServer, so the handler is already attached if StartServer
            // raises Initialized before it returns.
            _LocalServer.Initialized += OnLocalServer_Initialized;
            // The server is identified by the module's application GUID, a display name and this
            // assembly's version.
            _LocalServer.StartServer(DataManagerModule.DataManagerModuleApplicationGuid,
                Assembly.GetExecutingAssembly(), "Data Manager Module",
                Assembly.GetExecutingAssembly().GetName().Version);
            _LocalServer.IsDataServerConnectedChanged += _LocalServer_IsDataServerConnectedChanged;

            // OnMainFormLoaded currently has an empty body.
            Loaded += OnMainFormLoaded;
        }

        #endregion Constructors

        // currently active window in CommonView
        public DockWindow ActiveDockWindow 
        { 
            get 
            {
                // Reads the live selection of the tab group rather than the _ActiveDockWindow
                // field. The two can differ, because the field is only updated by the methods that
                // assign it, so code that needs the displayed tab should use this property.
                return _MoxieTabControl.TabWindowGroup.SelectedItem as DockWindow;
            }
            set
            {
                // The setter changes the visible selection only; it does not update
                // _ActiveDockWindow.
                _MoxieTabControl.TabWindowGroup.SelectedItem = value;
            }
        } 

        public MoxieTabControl ViewTabs
        {
            get
            {
                return _MoxieTabControl;
            }
        }

        public ServerExplorer CurrentServerExplorer
        {
            get
            {
                return _CurrentServerExplorer;
            }
            private set
            {
                _CurrentServerExplorer = value;
            }
        }

        /// <summary>
        /// Set to true when the default connection (_Connection) finishes initialising; other
        /// connections do not change it.
        /// </summary>
        public bool DataServerConnected
        {
            get
            {
                return _DataServerConnected;
            }
            set
            {
                _DataServerConnected = value;
            }
        }

        public BackboneConnection Connection
        {
            get
            {
                return _Connection;
            }
        }

        public string DefaultDataServerAlias
        {
            get
            {
                return _DefaultDataServerAlias;
            }
        }

        public LocalBackboneServer LocalServer
        {
            get
            {
                return _LocalServer;
            }
            set
            {
                _LocalServer = value;
            }
        }

        public bool DefaultViewStartup { get; set; }

        /// <summary>
        /// Renames the tab through the tab control and makes it the selected tab. A null window is
        /// ignored.
        /// </summary>
        public void IdentifyDockWindow(DockWindow dockWindow, string title, string description)
        {
            if (dockWindow != null)
            {
                _MoxieTabControl.SetMoxieTabName(dockWindow, title, description);
                ActiveDockWindow = dockWindow;
            }
        }

        private void OnMainFormLoaded(Object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Asks the module to set up its default views; it is invoked about a second after the
        /// default connection initialises.
        /// </summary>
        private void DoTabViews()
        {
            _ModuleRef.SetupDefaultViewsToBeLoaded();
        }

        private void MainForm_Unloaded(Object sender, RoutedEventArgs e)
        {
        }

        // save option settings for data manager module, shutdown backbone server
        public void ShutDown()
        {
            // Option values are saved first, while the module and server are still running.
            _ModuleRef.SaveOptionValues();

            // shut down server
            if (_Connection != null)
            {
                // Detaches only the default connection's one-shot handler, in case it has not
                // fired yet; other connections remove their own handler when they initialise.
                _Connection.Initialized -= OnDataServerConnection_Initialized;
            }
            if (_LocalServer != null)
            {
                // Both handlers are removed before ShutdownServer, so no connection-changed or
                // initialised event reaches this form during or after shutdown.
                _LocalServer.Initialized -= OnLocalServer_Initialized;
                _LocalServer.IsDataServerConnectedChanged -= _LocalServer_IsDataServerConnectedChanged;
                _LocalServer.ShutdownServer();
            }
        }

        // set up connections and launch resolution to server files when succesful connection certain
        // asynchronous process
        public void ConnectToDataServer(BackboneServerIdentifier serverIdentifier, out BackboneConnection connection)
        {
            // A null or empty identifier yields a null connection and starts nothing, so callers
            // must check the out value.
            if (serverIdentifier == null || serverIdentifier.IsEmpty)
            {
                connection = null;
                return;
            }

            // When called with out _Connection, the out parameter aliases the field. _Connection
            // therefore already holds this connection before the handler below runs, even when it
            // runs synchronously, and the equality check in the handler succeeds.
            connection = _LocalServer.Connect(serverIdentifier);

            // Wait for the connection to complete before getting the root.
            if (connection.IsInitialized)
            {
                // already done
                OnDataServerConnection_Initialized(connection, EventArgs.Empty);
            }
            else
            {
                // The handler removes itself when it fires, so each connection runs the set-up
                // sequence once.
                connection.Initialized += OnDataServerConnection_Initialized;
            }
        }

        // when connection is sucesfully into database engine do some file and path checks and open the servers
        // contents in an opened moxietab
        private void OnDataServerConnection_Initialized(object sender, EventArgs e)
        {
            // Only a BackboneConnection sender is handled; anything else returns without touching
            // state.
            BackboneConnection connection = sender as BackboneConnection;
            if (connection != null)
            {
                // Unsubscribed first so a repeated Initialized event cannot create a second
                // default tab for the same connection.
                connection.Initialized -= OnDataServerConnection_Initialized;
            }
            else
            {
                return;
            }

            // Only the default connection flips DataServerConnected; other servers connected
            // through ConnectToDataServer still get a tab but leave the flag alone.
            if (connection == _Connection)
            {
                _DataServerConnected = true;
            }

            // Makes sure the default server folders for metadata, data, data items, script source
            // and portable scripts exist before any view browses them.
            connection.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Metadata));
            connection.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Data));
            connection.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.DataItem));
            connection.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.ScriptSource));
            connection.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.ScriptPortable));

            // update menus etc.
            CommandManager.InvalidateRequerySuggested();

            // CreateDefaultDataManagerView also stores the new tab in _ActiveDockWindow, so the
            // binding below attaches this connection to the tab just created.
            DockWindow dockWindow = CreateDefaultDataManagerView();

            if (_ActiveDockWindow != null)
            {
                SetBackboneConnectionToWindow(_ActiveDockWindow, connection);
            }

            // Runs after the new tab is bound, so the default views' data context can use the new
            // connection and explorer.
            _ModuleRef.SetupDefaultViewsDataContext();

            // DoTabViews runs as a continuation about one second later; the task is not awaited,
            // and any exception it throws is not observed here.
            Task taskUpdateStartupViews = Task.Delay(1000).ContinueWith((t) =>
                {
                    DoTabViews();
                });
        }

        /// <summary>
        /// Builds a new numbered tab from the DataServerView template and selects it. It does not
        /// bind a connection; callers such as CreateNewMoxieTab and the connection-initialised
        /// handler do that afterwards.
        /// </summary>
        public DockWindow CreateDefaultDataManagerView()
        {
            DockWindow dataManagerDW = _MoxieTabControl.NewMoxieDockWindow();
            // The title is the DataServer resource string followed by the incremented counter; for
            // example, with a counter of 2 the new tab ends in " 3".
            string tabTitle = string.Format("{0} {1}", Properties.Resources.DataServer, ++_NewDataServerTabCount);
            DockPanel mainDocumentPanel = null;

            // Recorded as active before the tab is added, so handlers raised while it is added and
            // selected already see it.
            _ActiveDockWindow = dataManagerDW;

            _MoxieTabControl.AddMoxieTab(dataManagerDW, tabTitle, String.Empty, true);

            /* load the xaml into panel */
            ResourceDictionary resourceDictionary = Application.LoadComponent(
                new Uri("/Daltemex.Data.Manager.Module;Component/DataManagerView.xaml",
                UriKind.Relative)) as ResourceDictionary;

            // The content is set only when the dictionary holds a DockPanel under the key
            // DataServerView; otherwise the tab stays empty.
            if (resourceDictionary.Contains("DataServerView"))
            {
                mainDocumentPanel = (resourceDictionary["DataServerView"]) as DockPanel;
            }

            if (mainDocumentPanel != null)
            {
                dataManagerDW.Content = mainDocumentPanel;
                // A null FocusVisualStyle removes the focus rectangle around the whole panel.
                dataManagerDW.FocusVisualStyle = null;
            }

            SelectTabView(dataManagerDW);

            return dataManagerDW;
        }

        public void SelectTabView(DockWindow tabView)
        {
            SetSelectedDocumentWindow(tabView);
        }

        /// <summary>
        /// Matches the tab's Description, not its header, ignoring case; the first matching tab is
        /// selected and true is returned, otherwise false.
        /// </summary>
        public bool SelectTabView(string viewName)
        {
            foreach (DockWindow dw in _MoxieTabControl.TabWindowGroup.Items)
            {
                if (String.Compare(dw.Description, viewName, true) == 0)
                {
                    SelectTabView(dw);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Opens a saved view in a new tab bound to the default connection. The view's full path is
        /// stored as the tab description and the XML restores the view state. The method returns
        /// false without doing anything when fullPath is null or empty.
        /// </summary>
        public bool LoadAView(string name, string fullPath, string xmlData)
        {
            if (fullPath != null && fullPath.Length > 0)
            {
                // Created directly rather than through NewMoxieDockWindow, and it does not advance
                // the default-tab counter.
                DockWindow dataManagerDW = new DockWindow();
                DockPanel mainDocumentPanel = null;

                try
                {
                    dataManagerDW.Header = name;

                    /* load the xaml into panel */
                    ResourceDictionary resourceDictionary = Application.LoadComponent(
                        new Uri("/Daltemex.Data.Manager.Module;Component/DataManagerView.xaml", 
                        UriKind.Relative)) as ResourceDictionary;

                    if (resourceDictionary.Contains("DataServerView"))
                    {
                        mainDocumentPanel = (resourceDictionary["DataServerView"]) as DockPanel;
                    }

                    if (mainDocumentPanel != null)
                    {
                        dataManagerDW.Content = mainDocumentPanel;
                        dataManagerDW.FocusVisualStyle = null;
                    }

                    // The view is bound before the tab is added, so its ServerExplorer exists when
                    // the tab becomes active.
                    SetBackboneConnectionToWindow(dataManagerDW, Connection);
                    _MoxieTabControl.AddMoxieTab(dataManagerDW, name, fullPath, false);
                    SetSelectedDocumentWindow(dataManagerDW);
                    // Blocks the calling thread for 200 ms after the tab is selected, before its
                    // visual children are read.
                    Thread.Sleep(200);

                    // Relies on the DataServerView layout: the panel's first child must be a Grid
                    // whose second child is the DataPanelDM. If the template changes shape, this
                    // line throws, and the catch below removes the tab.
                    DataPanelDM dataManager = ((((dataManagerDW.Content as DockPanel).Children[0] as Grid)).Children[1] as DataPanelDM);
                    if (dataManager != null)
                    {
                        dataManager.ViewFromXmlString(xmlData);
                        // Cleared after loading, so a freshly opened view is not treated as
                        // unsaved when its tab is closed.
                        dataManager.Modified = false;
                    }

                    return true;
                }
                catch (Exception)
                {
                    // Takes the half-built tab out of the tab group, then rethrows so the caller
                    // still sees the failure.
                    _MoxieTabControl.TabWindowGroup.Items.Remove(dataManagerDW);
                    throw;
                }
            }

            return false;
        }

        // close the startup tab window..
        public void CloseStartupTabWindow(bool systemView)
        {
            // The startup tab is recognised by a Description that begins with "*". Only the first
            // such tab is shut down and closed.
            if (_MoxieTabControl.TabWindowGroup.Items.Count > 0)
            {
                bool startupViewTab = false;
                DockWindow dockWindow = null;

                foreach (var item in _MoxieTabControl.TabWindowGroup.Items)    // search for the tab whose description starts with *
                {
                    dockWindow = (DockWindow)item;
                    // The flag is recomputed for each item, so after the loop dockWindow is the
                    // matching tab only when the flag is true.
                    startupViewTab = dockWindow != null && dockWindow.Description.StartsWith("*");

                    if (startupViewTab)
                        break;
                }

                if (startupViewTab)
                {
                    ShutdownTabView(dockWindow);
                    dockWindow.Close();
                }
            }
        }

        // select the given window as the current document
        public void SetSelectedDocumentWindow(DockWindow dockWindow)
        {
            // A null window is ignored. Otherwise both the visible selection and the
            // _ActiveDockWindow field are updated, which keeps the two in step.
            if (dockWindow != null)
            {
                _MoxieTabControl.TabWindowGroup.SelectedItem = dockWindow;
                _ActiveDockWindow = dockWindow;
            }
        }

        private void _MoxieTabControl_MoxieTabActivatedEvent(object sender, RoutedEventArgs e)
        {
            // Raised by the tab control with the activated tab as sender. It makes that tab active
            // and, when one of its explorers is found, makes it current and pulls in the other
            // tabs' breadcrumb items.
            DockWindow activeDW = sender as DockWindow;

            if (activeDW != null)
            {
                ActiveDockWindow = activeDW;

                if (_ListOfServerExplorers != null)
                {
                    int searchIndex = 0;
                    bool found = false;
                    // Stops at the first explorer shown in the active tab. If none matches,
                    // CurrentServerExplorer keeps its previous value and no refresh happens.
                    while (searchIndex < _ListOfServerExplorers.Count && found == false)
                    {
                        var exp = _ListOfServerExplorers[searchIndex];
                        if (exp.DisplayDockWindow == ActiveDockWindow)
                        {
                            CurrentServerExplorer = exp;
                            found = true;
                        }
                        searchIndex++;
                    }

                    if (found)
                    {
                        RefreshBreadCrumbBarItems();
                    }
                }
            }
        }

        /// <summary>
        /// Copies every other explorer's favorites and recent items into the current explorer's
        /// breadcrumb bar, skipping items it already contains. For example, a current bar with
        /// favorites {A} and another bar with {A, B} ends with {A, B}. Items only flow into the
        /// current explorer; the others are not updated.
        /// </summary>
        private void RefreshBreadCrumbBarItems()
        {
            foreach (var server in _ListOfServerExplorers)
            {
                // skip the current server
                if (server != CurrentServerExplorer)
                {
                    // update the current server's breadcrumb bar to contain the items form the other servers.
                    var otherDataManagerPanel = server.DataManagerPanel;
                    if (otherDataManagerPanel != null)
                    {
                        foreach (var fav in otherDataManagerPanel.BreadcrumbBar.FavoritesItemCollection)
                        {
                            // This line needs CurrentServerExplorer and its DataManagerPanel to be
                            // non-null whenever another explorer has a panel.
                            if (!CurrentServerExplorer.DataManagerPanel.BreadcrumbBar.FavoritesItemCollection.Contains(fav))
                            {
                                CurrentServerExplorer.DataManagerPanel.BreadcrumbBar.FavoritesItemCollection.Add(fav);
                            }
                        }

                        foreach (var recent in otherDataManagerPanel.BreadcrumbBar.RecentItemsCollection)
                        {
                            if (!CurrentServerExplorer.DataManagerPanel.BreadcrumbBar.RecentItemsCollection.Contains(recent))
                            {
                                CurrentServerExplorer.DataManagerPanel.BreadcrumbBar.RecentItemsCollection.Add(recent);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a numbered default tab and binds it to the default connection; the close handler
        /// uses this to replace the last tab.
        /// </summary>
        public DockWindow CreateNewMoxieTab()
        {
            _ActiveDockWindow = CreateDefaultDataManagerView();
            SetBackboneConnectionToWindow(_ActiveDockWindow, Connection);
            return _ActiveDockWindow;
        }

        public void CloseStartupTabWindowBasedDescription()
        {
            // Acts only when more than one tab is open, and checks only the first tab, closing it
            // when its Description starts with "*".
            if (_MoxieTabControl.TabWindowGroup.Items.Count > 1)
            {
                DockWindow dockWindow = (DockWindow)_MoxieTabControl.TabWindowGroup.Items[0];
                if (dockWindow != null)
                {
                    if (!String.IsNullOrEmpty(dockWindow.Description))
                    {
                        if (dockWindow.Description.StartsWith("*"))
                        {
                            dockWindow.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// FullName has the form "Name, Version=..., Culture=..., PublicKeyToken=...", so the first
        /// comma-separated part is the simple assembly name. For example, file "a.png" in assembly
        /// Foo gives the relative URI "/Foo;Component/a.png".
        /// </summary>
        public static BitmapImage GetImageFromLocalResource(string imageFileName)
        {
            string[] splitAssemblyName = Assembly.GetExecutingAssembly().FullName.Split(new char[] { ',' });

            if (splitAssemblyName.Length > 0)
            {
                return new BitmapImage(new Uri(String.Format("/{0};Component/{1}", splitAssemblyName[0], imageFileName), UriKind.Relative));
            }
            return null;
        }

        /// <summary>
        /// Returns the value of the first attribute of the first direct child element named
        /// DataServer, or an empty string when there is none. XElement.Parse throws on malformed
        /// XML.
        /// </summary>
        private string GetServerAlias(string xmlData)
        {
            XElement rootXElement = XElement.Parse(xmlData);
            string ret = string.Empty;

            foreach (XElement xe in rootXElement.Elements())
            {
                if (xe.Name.LocalName.Equals("DataServer"))
                {
                    ret = xe.FirstAttribute.Value;
                    break;
                }
            }

            return ret;
        }
         
        private void ShutdownTabView(DockWindow dw)
        {
            if (dw != null)
            {
                var vw = dw.Content;
            }
        }

        /// <summary>
        /// Binds a tab to a connection: it records the pair, creates a ServerExplorer for the tab
        /// and makes it current, clears its modified flag, registers it, and merges breadcrumb
        /// items from the other explorers into it.
        /// </summary>
        private void SetBackboneConnectionToWindow(DockWindow dw, BackboneConnection bconn)
        {
            // The indexer overwrites any earlier connection for the same window instead of
            // throwing on a duplicate key.
            dwToConnection[dw] = bconn;
            
            _CurrentServerExplorer = new ServerExplorer(dw, bconn, _LocalServer, _ModuleRef.StatusBarContent);

            if (CurrentServerExplorer != null && CurrentServerExplorer.DataManagerPanel != null)
            {
                CurrentServerExplorer.DataManagerPanel.ConnectBreadCrumbBar();
                CurrentServerExplorer.DataManagerPanel.Modified = false;
            }

            // Each call appends a new explorer, even for a window that already has one in the
            // list.
            _ListOfServerExplorers.Add(CurrentServerExplorer);
            RefreshBreadCrumbBarItems();
        }


        #region Side Bar Button Handlers

        private void _ContentsRadioButton_Checked(Object sender, RoutedEventArgs e)
        {
            SetContentDisplayType(DetailPanelView.ContentsViewStandardGrid);
        }

        private void _MetadataRadioButton_Checked(Object sender, RoutedEventArgs e)
        {
            SetContentDisplayType(DetailPanelView.MetadataView);
        }

        /// <summary>
        /// Applies the chosen detail view (contents grid or metadata) to the panels of every open
        /// explorer, not only the current one.
        /// </summary>
        private void SetContentDisplayType(DetailPanelView contentType)
        {
            if (_ListOfServerExplorers != null)
            {
                foreach (var server in _ListOfServerExplorers)
                {
                    server.DataManagerPanel.DetailPanelViewType = contentType;
                }
            }
        }

        #endregion Side Bar Button Handlers

        // handle case where the remote connection is lost
        private void _LocalServer_IsDataServerConnectedChanged(object sender, EventArgs e)
        {
            // A null status for the SQL or file-cache link counts as not connected, so isConnected
            // is true only when both report true.
            bool isConnected = (_LocalServer.IsDataServerSqlConnected ?? false) && (_LocalServer.IsDataServerFileCacheConnected ?? false);
            // The lost-connection path runs only when the server reports the data server
            // disconnected and the SQL and file-cache links are not both up; only the current
            // explorer is asked to check its pending files.
            if (!_LocalServer.IsDataServerConnected && !isConnected)
            {
                // lost connection...
                if (CurrentServerExplorer != null)
                {
                    CurrentServerExplorer.CheckForPendingFilesOnConnectionLost();
                }
            }
            // Always requeried, so command availability follows the connection state whether it
            // was lost or restored.
            CommandManager.InvalidateRequerySuggested();
        }

        // local server initilaized, so we have a list of servers which we could connect to.
        private void OnLocalServer_Initialized(object sender, EventArgs e)
        {
            // With no known servers, the default alias stays empty and no connection is attempted
            // below.
            if (_LocalServer.DataServers.Count > 0)
            {
                _DefaultDataServerAlias = _LocalServer.DataServers[DataManagerModule.DefaultDataServerIndex].ToString();
            }

            // Option values are loaded after the default alias is chosen and before the alias list
            // is built and the default server is connected.
            _ModuleRef.LoadOptionValues(this);

            // list of known Aliases
            foreach (BackboneServerIdentifier id in _LocalServer.DataServers)
            {
                // Each identifier is stored as the text of its resolved alias.
                _ListOfAliases.Add(_LocalServer.ResolveAlias(id.ToString()).ToString());
            }

            // connect to our preferred server - make enabled calls run, and a backbone ready
            if (!String.IsNullOrEmpty(_DefaultDataServerAlias))
            {
                BackboneServerIdentifier serverIdentifier = _LocalServer.ResolveAlias(_DefaultDataServerAlias);
                if (serverIdentifier != null && !serverIdentifier.IsEmpty)
                {
                    // Passing the field as the out argument means _Connection is assigned inside
                    // ConnectToDataServer, before the connection's Initialized handler can compare
                    // against it.
                    ConnectToDataServer(serverIdentifier, out _Connection);
                }
            }
        }

        // current active DataManager window            
        private void OnDockWindowActivated(Object sender, RoutedEventArgs e)
        {
            // Takes the dock's own active window rather than the event source, and makes the first
            // explorer shown in it current; if none matches, the current explorer is unchanged.
            DockWindow window = _MainDock.ActiveDockWindow;
            _ActiveDockWindow = window;

            foreach (var exp in _ListOfServerExplorers)
            {
                if (exp.DisplayDockWindow == window)
                {
                    CurrentServerExplorer = exp;
                    break;
                }
            }
        }

        private void OnDockWindowDeactivated(Object sender, RoutedEventArgs e)
        {
            var x = e.OriginalSource;
        }

        /// <summary>
        /// Runs before a tab closes. A header containing "*" marks unsaved changes: Cancel keeps
        /// the tab open, Yes saves it and keeps it open if the save fails, and No closes it without
        /// saving.
        /// </summary>
        private void OnDockWindowClosing(Object sender, CancelSourceRoutedEventArgs e)
        {
            DockWindow dw = e.OriginalSource as DockWindow;
            if (dw == null)
            {
                return;
            }

            // Setting the closing tab active first means the prompt and DoSaveView act on the tab
            // being closed.
            ActiveDockWindow = dw;

            if (dw.Header.ToString().Contains("*"))
            {
                SetSelectedDocumentWindow(dw);

                try
                {
                    System.Windows.Forms.DialogResult result = MoxieTabControl.SaveTabPrompt(dw.Header.ToString());
                    if (result == System.Windows.Forms.DialogResult.Cancel)
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        if (result == System.Windows.Forms.DialogResult.Yes)
                        {
                            // DoSaveView returning false cancels the close, so a failed save never
                            // discards the view.
                            e.Cancel = !_ModuleRef.DoSaveView(dw);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception from the prompt or save cancels the close, so unsaved changes
                    // are kept.
                    System.Windows.MessageBox.Show(ex.Message);
                    e.Cancel = true;
                }
            }

            if (e.Cancel == false)
            {
                ShutdownTabView(dw);
            }

            // The closing tab is still counted in Items here, so a count of 1 means the last tab
            // is closing. Outside module startup, the counter is reset and a fresh default tab is
            // created, so the next tab again gets number 1.
            if (_MoxieTabControl.TabWindowGroup.Items.Count == 1 && _ModuleRef.Startup == false && e.Cancel == false)
            {
                _NewDataServerTabCount = 0;
                SetSelectedDocumentWindow(CreateNewMoxieTab());
            }
        }

        private void OnDockWindowClosed(Object sender, RoutedEventArgs e)
        {
            DockWindow dw = e.OriginalSource as DockWindow;
            // Removes only the first explorer shown in the closed tab. The break is required,
            // because the foreach would throw on its next step after the list is modified.
            foreach (var exp in _ListOfServerExplorers)
            {
                if (exp.DisplayDockWindow == dw)
                {
                    _ListOfServerExplorers.Remove(exp);
                    break;
                }
            }
            _MoxieTabControl.TabWindowGroup.Items.Remove(dw);
            // Drops the tab's connection entry, so the map holds only open tabs.
            dwToConnection.Remove(dw);
        }
    }


    public static class DataManagerCommands
    {
        /// <summary>
        /// One slot per CommandId value. The lookup below uses each enum value as an index, so the
        /// values must run from 0 to count minus 1, or the index is out of range.
        /// </summary>
        private static RoutedCommand[] _InternalCommands = new RoutedCommand[Enum.GetValues(typeof(CommandId)).Length];


        #region Group: Item Selection Commands


        #endregion Group: Item Selection Commands



        #region Group: Properties


        #region Property: Properties

        /// <summary>
        /// Gets the Properties command.
        /// </summary>
        public static RoutedCommand Properties
        {
            get
            {
                return GetCommand(CommandId.Properties);
            }
        }
        #endregion


        #endregion


        #region Group: Datamanager Commands

        #region Property DM: SelectAll

        /// <summary>
        /// Gets the SelectAll command.
        /// </summary>
        public static RoutedCommand SelectAll
        {
            get
            {
                return GetCommand(CommandId.SelectAll);
            }
        }
        #endregion Property DM: SelectAll

        #region Property: ExpandTree

        /// <summary>
        /// Gets the ExpandAll command.
        /// </summary>
        public static RoutedCommand ExpandTree
        {
            get
            {
                return GetCommand(CommandId.ExpandTree);
            }
        }
        #endregion

        #region Property: CollapseTree

        /// <summary>
        /// Gets the CollapseAll command.
        /// </summary>
        public static RoutedCommand CollapseTree
        {
            get
            {
                return GetCommand(CommandId.CollapseTree);
            }
        }
        #endregion

        #region Property DM: NewFolder

        /// <summary>
        /// Gets the NewFolder command.
        /// </summary>
        public static RoutedCommand NewFolder
        {
            get
            {
                return GetCommand(CommandId.NewFolder);
            }
        }
        #endregion

        #region Property DM: NewMetadata

        /// <summary>
        /// Gets the NewMetadata command.
        /// </summary>
        public static RoutedCommand NewMetadata
        {
            get
            {
                return GetCommand(CommandId.NewMetadata);
            }
        }
        #endregion

        #region Property DM: NewWorkspace

        /// <summary>
        /// Gets the NewWorkspace command.
        /// </summary>
        public static RoutedCommand NewWorkspace
        {
            get
            {
                return GetCommand(CommandId.NewWorkspace);
            }
        }
        #endregion

        #region Property DM: NewDataItemFile

        /// <summary>
        /// Gets the NewDataItemFile command.
        /// </summary>
        public static RoutedCommand NewDataItemFile
        {
            get
            {
                return GetCommand(CommandId.NewDataItemFile);
            }
        }
        #endregion

        #region Property DM: Open

        /// <summary>
        /// Gets the Open command.
        /// </summary>
        public static RoutedCommand Open
        {
            get
            {
                return GetCommand(CommandId.Open);
            }
        }
        #endregion

        #region Property DM: OpenDraft

        /// <summary>
        /// Gets the OpenDraft command.
        /// </summary>
        public static RoutedCommand OpenDraft
        {
            get
            {
                return GetCommand(CommandId.OpenDraft);
            }
        }
        #endregion

        #region Property DM: OpenRelease

        /// <summary>
        /// Gets the OpenRelease command.
        /// </summary>
        public static RoutedCommand OpenRelease
        {
            get
            {
                return GetCommand(CommandId.OpenRelease);
            }
        }
        #endregion

        #region Property DM: Preview

        /// <summary>
        /// Gets the Preview command.
        /// </summary>
        public static RoutedCommand Preview
        {
            get
            {
                return GetCommand(CommandId.Preview);
            }
        }
        #endregion

        #region Property DM: PreviewMetadata

        /// <summary>
        /// Gets the PreviewMetadata command.
        /// </summary>
        public static RoutedCommand PreviewMetadata
        {
            get
            {
                return GetCommand(CommandId.PreviewMetadata);
            }
        }
        #endregion

        #region Property DM: PreviewActualSize

        /// <summary>
        /// Gets the PreviewActualSize command.
        /// </summary>
        public static RoutedCommand PreviewActualSize
        {
            get
            {
                return GetCommand(CommandId.PreviewActualSize);
            }
        }
        #endregion

        #region Property DM: Rename

        /// <summary>
        /// Gets the Rename command.
        /// </summary>
        public static RoutedCommand Rename
        {
            get
            {
                return GetCommand(CommandId.Rename);
            }
        }
        #endregion

        #region Property DM: Delete

        /// <summary>
        /// Gets the Delete command.
        /// </summary>
        public static RoutedCommand Delete
        {
            get
            {
                return GetCommand(CommandId.Delete);
            }
        }
        #endregion

        #region Property DM: NewDataLink

        /// <summary>
        /// Gets the NewDataLink command.
        /// </summary>
        public static RoutedCommand NewDataLink
        {
            get
            {
                return GetCommand(CommandId.NewDataLink);
            }
        }
        #endregion

        #region Property DM: MyCopy

        /// <summary>
        /// Gets the MyCopy command.
        /// </summary>
        public static RoutedCommand MyCopy
        {
            get
            {
                return GetCommand(CommandId.MyCopy);
            }
        }
        #endregion

        #region Property DM: Promote

        /// <summary>
        /// Gets the Promote command.
        /// </summary>
        public static RoutedCommand Promote
        {
            get
            {
                return GetCommand(CommandId.Promote);
            }
        }
        #endregion

        #region Property DM: PromoteTo

        /// <summary>
        /// Gets the PromoteTo command.
        /// </summary>
        public static RoutedCommand PromoteTo
        {
            get
            {
                return GetCommand(CommandId.PromoteTo);
            }
        }
        #endregion

        #region Property DM: ImportItems

        /// <summary>
        /// Gets the ImportItems command.
        /// </summary>
        public static RoutedCommand ImportItems
        {
            get
            {
                return GetCommand(CommandId.ImportItems);
            }
        }

        #endregion // Property DM: ImportItems

        #region Property DM: ImportWorkspace

        /// <summary>
        /// Gets the ImportWorkspace command.
        /// </summary>
        public static RoutedCommand ImportWorkspace
        {
            get
            {
                return GetCommand(CommandId.ImportWorkspace);
            }
        }

        #endregion // Property DM: ImportWorkspace

        #region Property DM: ExportWorkspace

        /// <summary>
        /// Gets the ExportWorkspace command.
        /// </summary>
        public static RoutedCommand ExportWorkspace
        {
            get
            {
                return GetCommand(CommandId.ExportWorkspace);
            }
        }

        #endregion // Property DM: ExportWorkspace

        #region Property DM: ImportScripts

        /// <summary>
        /// Gets the ImportScripts command.
        /// </summary>
        public static RoutedCommand ImportScripts
        {
            get
            {
                return GetCommand(CommandId.ImportScripts);
            }
        }

        #endregion // Property DM: ImportScripts

        #region Property DM: ExportScripts

        /// <summary>
        /// Gets the ExportScripts command.
        /// </summary>
        public static RoutedCommand ExportScripts
        {
            get
            {
                return GetCommand(CommandId.ExportScripts);
            }
        }

        #endregion // Property DM: ExportScripts

        #region Property DM: SelectColumns

        /// <summary>
        /// Gets the SelectColumns command.
        /// </summary>
        public static RoutedCommand SelectColumns
        {
            get
            {
                return GetCommand(CommandId.SelectColumns);
            }
        }

        #endregion // Property DM: SelectColumns

        #region Property DM: ViewMetadata

        /// <summary>
        /// Gets the ViewMetadata command.
        /// </summary>
        public static RoutedCommand ViewMetadata
        {
            get
            {
                return GetCommand(CommandId.ViewMetadata);
            }
        }

        #endregion // Property DM: ViewMetadata

        #region Property DM: ViewContents

        /// <summary>
        /// Gets the ViewContents command.
        /// </summary>
        public static RoutedCommand ViewContents
        {
            get
            {
                return GetCommand(CommandId.ViewContents);
            }
        }

        #endregion // Property DM: ViewContents

        #region Property DM: ViewXMLContent

        /// <summary>
        /// Gets the ViewXMLContent command.
        /// </summary>
        public static RoutedCommand ViewXMLContent
        {
            get
            {
                return GetCommand(CommandId.ViewXMLContent);
            }
        }

        #endregion // Property DM: ViewXMLContent

        #region Property DM: AddCurrentViewToDefaults

        /// <summary>
        /// Gets the AddCurrentViewToDefaults command.
        /// </summary>
        public static RoutedCommand AddCurrentViewToDefaults
        {
            get
            {
                return GetCommand(CommandId.AddCurrentViewToDefaults);
            }
        }

        #endregion // Property DM: AddCurrentViewToDefaults

        #region Property DM: ClearCompletedFileTransferItems

        /// <summary>
        /// Gets the ClearCompletedFileTransferItems command.
        /// </summary>
        public static RoutedCommand ClearCompletedFileTransferItems
        {
            get
            {
                return GetCommand(CommandId.ClearCompletedFileTransferItems);
            }
        }

        #endregion // Property DM: ClearCompletedFileTransferItems
        #endregion // Group: Datamanager Commands

        #region Group: Grid Commands

        #region Property: ShowCellSelectionMenu

        /// <summary>
        /// Gets the ShowCellSelectionMenu command.
        /// </summary>
        public static RoutedCommand ShowCellSelectionMenu
        {
            get
            {
                return GetCommand(CommandId.ShowCellSelectionMenu);
            }
        }

        #endregion

        #region Property: ColumnMenu
        public static RoutedCommand ColumnMenu
        {
            get
            {
                return GetCommand(CommandId.ColumnMenu);
            }
        }
        #endregion

        #region Property: RowMenu
        public static RoutedCommand RowMenu
        {
            get
            {
                return GetCommand(CommandId.RowMenu);
            }
        }
        #endregion

        #region Property: BothMenu
        public static RoutedCommand BothMenu
        {
            get
            {
                return GetCommand(CommandId.BothMenu);
            }
        }
        #endregion

        #region Property: ShowRelationships

        /// <summary>
        /// Gets the ShowRelationships command.
        /// </summary>
        public static RoutedCommand ShowRelationships
        {
            get
            {
                return GetCommand(CommandId.ShowRelationships);
            }
        }
        #endregion

        #region Property: ShowCellRelationships
        public static RoutedCommand ShowCellRelationships
        {
            get
            {
                return GetCommand(CommandId.ShowCellRelationships);
            }
        }
        #endregion

        #region Property: ViewDependencies
        public static RoutedCommand ViewDependencies
        {
            get
            {
                return GetCommand(CommandId.ViewDependencies);
            }
        }
        #endregion
        #endregion

        #region Group: DataManager Toolbar Commands

        #region Property: FindItem
        public static RoutedCommand FindItem
        {
            get
            {
                return GetCommand(CommandId.FindItem);
            }
        }
        #endregion // Property: FindItem

        #region Property: FileCleanup

        public static RoutedCommand FileCleanup
        {
            get
            {
                return GetCommand(CommandId.FileCleanup);
            }
        }

        #endregion // Property: FileCleanup

        #region Property: GenerateThumbnail

        /// <summary>
        /// Gets the GenerateThumbnail command.
        /// </summary>
        public static RoutedCommand GenerateThumbnail
        {
            get
            {
                return GetCommand(CommandId.GenerateThumbnail);
            }
        }

        #endregion // Property: GenerateThumbnail

        #region Property: BrowseToSelectDefaultViews

        /// <summary>
        /// Gets the BrowseToSelectDefaultViews command.
        /// </summary>
        public static RoutedCommand BrowseToSelectDefaultViews
        {
            get
            {
                return GetCommand(CommandId.BrowseToSelectDefaultViews);
            }
        }

        #endregion // Property: BrowseToSelectDefaultViews

        #endregion // Group: DataManager Toolbar Commands


        /// <summary>
        /// Creates each command on first request and caches it in its slot, so every property
        /// returns the same RoutedCommand instance each time. The command is named after the enum
        /// member and owned by DataManagerCommands.
        /// </summary>
        static RoutedCommand GetCommand(CommandId commandId)
        {
            Int32 index = (Int32)commandId;
            RoutedCommand command = _InternalCommands[index];
            if (command == null)
            {
                command = new RoutedCommand(commandId.ToString(), typeof(DataManagerCommands));
                _InternalCommands[index] = command;
            }

            return command;
        }


    }


    /// <summary>
    /// Gives module code one place to look up the DataManagerView.xaml resources.
    /// </summary>
    public static class ModuleResources
    {
        private static ResourceDictionary dictionary;

        #region Properties
        public static ResourceDictionary Dictionary
        {
            get
            {
                return dictionary;
            }
            set
            {
                dictionary = value;
            }
        }
        #endregion Properties

        #region Constructors
        /// <summary>
        /// Runs on first use of the class and needs Application.Current to exist. It loads
        /// DataManagerView.xaml twice: one copy is merged into the application resources, so keys
        /// resolve app-wide, and a separate copy is wrapped in the dictionary that the Dictionary
        /// property exposes.
        /// </summary>
        static ModuleResources()
        {
            ResourceDictionary workspacePanelDictionary = GetDictionary("/Daltemex.Data.Manager.Module;Component/DataManagerView.xaml");

            System.Windows.Application.Current.Resources.MergedDictionaries.Add(workspacePanelDictionary);

            dictionary = new ResourceDictionary();

            dictionary.MergedDictionaries.Add(GetDictionary("/Daltemex.Data.Manager.Module;Component/DataManagerView.xaml"));
        }
        #endregion Constructors

        #region Private Static Methods

        /// <summary>
        /// Each call builds a new ResourceDictionary that loads its content from the relative pack
        /// URI, so the two calls above produce separate instances.
        /// </summary>
        private static ResourceDictionary GetDictionary(String uri)
        {
            return new ResourceDictionary() { Source = new Uri(uri, UriKind.Relative) };
        }
        #endregion
    }

}
