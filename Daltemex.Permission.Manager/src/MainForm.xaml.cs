/*
 * Hosts the permission manager UI. It opens a tab and starts a local backbone server; once that
 * server reports its data servers, it connects to the first one and builds a PermissionManager for
 * the active dock window. The connection can finish at once or later through the connection's
 * Initialized event, and both paths can end in DataServerInitialized. Dock window activation and
 * closing keep _CurrentPermissionManager and the list of managers in step with the windows the
 * user works in.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;

using DevComponents.WpfDock;
using Daltemex.Data;
using Daltemex.Controls;

using System.Reflection;
using System.Windows.Media.Effects;
using Daltemex.Permission.Manager.Properties;


namespace Daltemex.Permission.Manager
{
    /// <summary>
    /// Interaction logic for MainForm.xaml
    /// </summary>
    public partial class MainForm : UserControl
    {
        //An approximative list of active windows 
        List<PermissionManager> _PermissionManagerActiveList = new List<PermissionManager>();

        MoxieTabControl _MoxieTabControl;

        PermissionManagerModule _ModuleRef;

        BackboneConnection _Connection;
        string _DefaultDataServerAlias;

        /// <summary>
        /// Window that the next PermissionManager is built into. It is set when the tree tab is
        /// created and updated whenever a dock window is activated.
        /// </summary>
        DockWindow _ActiveDockWindow;

        LocalBackboneServer _LocalServer;

        PermissionManager _CurrentPermissionManager;

        public DockWindow ActiveDockWindow
        {
            get
            {
                return _ActiveDockWindow;
            }
        }

        public MoxieTabControl MoxieTabControlObject
        {
            get
            {
                return _MoxieTabControl;
            }
        }

        internal PermissionManager CurrentPermissionManager
        {
            get
            {
                return _CurrentPermissionManager;
            }
        }

        /// <summary>
        /// Order matters here. The tree tab is created before the server starts, so
        /// _ActiveDockWindow is already set when the connection later completes. The handlers are
        /// attached before StartServer, so an Initialized event raised during start-up still
        /// reaches them.
        /// </summary>
        public MainForm(PermissionManagerModule moduleRef)
        {
            InitializeComponent();

            _ModuleRef = moduleRef;

            _MoxieTabControl = new MoxieTabControl(_MainDock, this);

            _ModuleRef.TabItems.SetTabControl(_MoxieTabControl);

            CreateTreeDockWindow();
            _LocalServer = new LocalBackboneServer();

            _LocalServer.Initialized += new EventHandler(OnLocalServer_Initialized);

            _LocalServer.ReadViewPermissions = true;

            _LocalServer.IsDataServerConnectedChanged += new EventHandler(_LocalServer_IsDataServerConnectedChanged);

            _LocalServer.StartServer(PermissionManagerModule.PermissionManagerModuleGuid, Assembly.GetExecutingAssembly(),PermissionManagerModule.ModuleName, Assembly.GetExecutingAssembly().GetName().Version);
        }

        /// <summary>
        /// A null or empty identifier yields a null connection and nothing else. When called with
        /// out _Connection, the field itself is the out target, so it already holds the connection
        /// when DataServerInitialized reads it. If the connection is not yet connected, the
        /// handlers wait for Initialized instead.
        /// </summary>
        public void ConnectToDataServer(BackboneServerIdentifier serverIdentifier, out BackboneConnection connection)
        {
            if (serverIdentifier == null || serverIdentifier.IsEmpty)
            {
                connection = null;
                return;
            }

            connection = _LocalServer.Connect(serverIdentifier);

            if (connection.State.HasFlag(ConnectionState.Connected))
            {
                DataServerInitialized();
                return; //connected
            }

            connection.Initialized += new EventHandler(OnDataServerConnection_Initialized);

            connection.StateChanged += new EventHandler<StateEventArgs>(OnDataServerConnection_StateChanged);



        }

        public DockWindow CreateTreeDockWindow()
        {
            DockWindow dw;

            dw = new DockWindow();
            _ActiveDockWindow = dw;

            _MoxieTabControl.AddMoxieTab(dw, true, true);
            _MoxieTabControl.SetMoxieTabName(dw, Properties.Resources.PreparingToConnect, string.Empty);
            _MoxieTabControl.SelectMoxieTab(dw);

            return dw;
        }



        public void DoLocalization()
        {
            if (_CurrentPermissionManager != null)
                _CurrentPermissionManager.DoLocalizeation();
        }

        public void ShutDown()
        {

            if (_Connection != null)
                _Connection.Initialized -= new EventHandler(OnDataServerConnection_Initialized);

            if (_LocalServer != null)
            {
                _LocalServer.Initialized -= new EventHandler(OnLocalServer_Initialized);
                _LocalServer.ShutdownServer();
            }

        }

        private void CreatePermissionManager(DockWindow dw, BackboneConnection connection)
        {
            _CurrentPermissionManager = new PermissionManager(dw, connection, _MoxieTabControl);
            _PermissionManagerActiveList.Add(_CurrentPermissionManager);
        }



        /// <summary>
        /// Makes WPF commands re-check whether they can run after the data server connection state
        /// changes.
        /// </summary>
        private void _LocalServer_IsDataServerConnectedChanged(object sender, EventArgs e)
        {
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Unsubscribes first, so this handler builds at most one manager per connection. It then
        /// builds one only if the state carries the Connected flag.
        /// </summary>
        private void OnDataServerConnection_Initialized(object sender, EventArgs e)
        {
            BackboneConnection conn;
            conn = sender as BackboneConnection;
            if (conn != null)
            {
                conn.Initialized -= new EventHandler(OnDataServerConnection_Initialized);
                CheckServerState(conn.State);
            }
            else
                return;
        }

        private void OnDataServerConnection_StateChanged(object sender, StateEventArgs e)
        {

        }

        private void CheckServerState(ConnectionState state)
        {
            if (state.HasFlag(ConnectionState.Connected))
            {
                DataServerInitialized();
            }
        }

        /// <summary>
        /// Reads _Connection, so it relies on that field being assigned before this runs.
        /// </summary>
        private void DataServerInitialized()
        {
            CreatePermissionManager(_ActiveDockWindow, _Connection);
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Picks the first manager whose tree window or module window is the newly active one. If
        /// none matches, the previous current manager stays.
        /// </summary>
        private void OnDockWindowActivated(object sender, RoutedEventArgs e)
        {
            DockWindow currentDockWindow = _MainDock.ActiveDockWindow;
            this._ActiveDockWindow = currentDockWindow;

            foreach (PermissionManager ddm in this._PermissionManagerActiveList)
            {
                if (ddm.TreeDockWindow.Equals(currentDockWindow) || ddm.ModuleDockWindow.Equals(currentDockWindow))
                {
                    this._CurrentPermissionManager = ddm;
                    break;
                }
            }




        }


        /// <summary>
        /// Only tree windows remove a manager. The break right after Remove is needed, since
        /// continuing a foreach over the modified list throws InvalidOperationException.
        /// </summary>
        private void OnDockWindowClosed(object sender, RoutedEventArgs e)
        {
            DockWindow currentDockWindow = e.OriginalSource as DockWindow;
            foreach (PermissionManager ddm in this._PermissionManagerActiveList)
            {
                if (ddm.TreeDockWindow.Equals(currentDockWindow))
                {
                    _PermissionManagerActiveList.Remove(ddm);
                    break;
                }
            }

        }

        private void OnDockWindowClosing(object sender, CancelSourceRoutedEventArgs e)
        {
            var senderWin = e.OriginalSource;


        }

        private void OnDockWindowDeactivated(object sender, RoutedEventArgs e)
        {
            var senderWin = e.OriginalSource;
        }

        /// <summary>
        /// The text form of the first data server serves as the alias. It is resolved to an
        /// identifier, which renames the tab and, when not empty, starts the connection. With no
        /// data servers and no earlier alias, nothing connects.
        /// </summary>
        void OnLocalServer_Initialized(object sender, EventArgs e)
        {
            if (_LocalServer.DataServers.Count > 0)
            {
                _DefaultDataServerAlias = _LocalServer.DataServers[0].ToString();
            }

            if (!string.IsNullOrEmpty(_DefaultDataServerAlias))
            {
                BackboneServerIdentifier bsi = _LocalServer.ResolveAlias(_DefaultDataServerAlias);
                if (bsi != null)
                    this._MoxieTabControl.SetMoxieTabName(this._ActiveDockWindow, bsi.ToString(), bsi.ToString());

                if (bsi != null && !bsi.IsEmpty)
                {

                    ConnectToDataServer(bsi, out _Connection);

                }
            }
        }


    }
}
