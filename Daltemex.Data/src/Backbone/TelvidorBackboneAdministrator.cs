using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Sockets;
using System.Reflection;
using Daltemex.Backbone;
using Daltemex.Backbone.Common;
using Daltemex.BackboneShared;
using Daltemex.Common;
using Daltemex.Data;

namespace Daltemex.BackboneHelper
{
    /// <summary>The outcome of an attempt to reach the data server.</summary>
    public enum ConnectAttemptStatus
    {
        Success = 0,
        STATUS_COMPLETE = Success,
        STATUS_COULD_NOT_TCP,
        STATUS_FAULTED_CHANNEL,
        STATUS_FAULTED_FAULTED,
        STATUS_COULD_NOT_FAULTED,
        STATUS_DOMAIN_ERROR,
        STATUS_IN_USE,
        STATUS_BUSY,
        STATUS_ACTIVATION_ERROR,
        STATUS_ACTION_NOT_SUPPORTED,
        STATUS_COMMUNICATION_ERROR,
        STATUS_ENDPOINT_ERROR
    }

    /// <summary>The outcome of opening a process's backbone listeners.</summary>
    public enum CommunicationInitialization
    {
        Success = 0,
        Failed
    }

    /// <summary>
    /// A tool's link to the data server for the login, licensing and proxy programs: it starts
    /// the tool's local backbone server, connects to the configured data server through
    /// BackboneConnection and tells each step through its events (raised on the dispatcher of
    /// the thread that called StartupBackbone). Licence requests go to the data server, which
    /// may refuse them: then the licence stays unknown and OnUpdatedLicenseEventHandler gives
    /// false.
    /// </summary>
    public partial class TelvidorBackboneAdministrator : IDisposable, ITelvidorHeartbeatConnection
    {
        public delegate void ConnectExtendedDelegate(ITelvidorCommandInfo commandInformation, int serverPort);
        public delegate void AliasSnapShotDelegate(string sourceMachine, string sourceQueue, List<IDataFolder> items, List<Daltemex.BackboneShared.IDataItem> values);
        public delegate void DataServerConnectDelegate(bool connected);
        public delegate void UpdatedLicenseDelegate(bool updated);
        public delegate void ConnectionChangedDelegate(object sender, ITelvidorHeartbeatConnection connection);
        public delegate void LoginCredentialResponseDelegate(LoginResponse response);
        public delegate void DataServerConnectionInitDelegate(ConnectStatusNotification args);
        public delegate void LoginDlgDataServerConnectionInitDelegate(ConnectStatusNotification args);

        private static readonly TimeSpan ProbeTimeout = TimeSpan.FromSeconds(5);

        private LocalBackboneServer _LocalServer;
        private BackboneConnection _Connection;
        private bool _WasConnected;

        /// <summary>The data server answered and the tree is loaded (see CreateConnectInformation for the command info).</summary>
        public event ConnectExtendedDelegate ConnectExtendedEventHandler;

        /// <summary>A snapshot of the aliases of the applications registered with the data server, after ConnectExtended.</summary>
        public event AliasSnapShotDelegate OnAliasSnapShotEventHandler;

        /// <summary>True when the connection to the data server is ready, false when it failed or went.</summary>
        public event DataServerConnectDelegate OnDataServerConnectEventHandler;

        /// <summary>The answer to UpdateLicenseAtDataServer: whether the data server took the licence.</summary>
        public event UpdatedLicenseDelegate OnUpdatedLicenseEventHandler;

        /// <summary>The link to the data server changed (connected, licence known, lost).</summary>
        public event ConnectionChangedDelegate ConnectionChangedEventHandler;

        /// <summary>The data server's answer to credentials posted with PostLogon.</summary>
        public event LoginCredentialResponseDelegate LoginCredentialResponseEventHandler;

        /// <summary>The steps of the connection: Connecting, Validating, then Success or Failed.</summary>
        public event DataServerConnectionInitDelegate DataServerConnectionInitEventHandler;

        /// <summary>The same steps for the login dialog, which stop at Validating: the data server takes credentials.</summary>
        public event LoginDlgDataServerConnectionInitDelegate LoginDlgDataServerConnectionInitEventHandler;

        public LocalBackboneServer LocalServer
        {
            get { return _LocalServer; }
        }

        public BackboneConnection Connection
        {
            get { return _Connection; }
        }

        public bool IsConnected
        {
            get { return _Connection != null && _Connection.IsInitialized && _Connection.IsConnected; }
        }

        public LicenseInformation LicInfo
        {
            get { return _LocalServer == null ? null : _LocalServer.LicenseInformation; }
        }

        /// <summary>
        /// Starts the tool's local backbone server (application guid, name and major version) and
        /// connects to the configured data server.
        /// </summary>
        public void StartupBackbone(bool isService, bool connectToDataServer, Assembly assembly, string applicationGuid, string applicationName,
            string applicationMajorVersion, string defaultSid, string defaultPath, string userName)
        {
            int major;
            var version = int.TryParse(applicationMajorVersion, NumberStyles.Integer, CultureInfo.InvariantCulture, out major) ? new Version(major, 0) : assembly.GetName().Version;
            _LocalServer = new LocalBackboneServer();
            _LocalServer.StartServer(new Guid(applicationGuid), assembly, applicationName, version);
            if (connectToDataServer)
            {
                Connect(_LocalServer.DataServers[0]);
            }
        }

        /// <summary>Connects to the data server of the identifier, raising the connect events as it goes.</summary>
        public void Connect(BackboneServerIdentifier server)
        {
            if (_LocalServer == null)
            {
                throw new InvalidOperationException("StartupBackbone must run first.");
            }
            Raise(ConnectStatusNotification.Connecting);
            _Connection = _LocalServer.Connect(server);
            _Connection.StateChanged += Connection_StateChanged;
            _Connection.Initialized += Connection_Initialized;
        }

        /// <summary>Starts the local backbone server of the data proxy (not connected yet: see ProxyAgentSetup).</summary>
        public void ProxyStartup(Assembly assembly)
        {
            _LocalServer = new LocalBackboneServer();
            var name = assembly.GetName();
            _LocalServer.StartServer(Guid.Empty, assembly, name.Name, name.Version);
            UseProxyDataServer();
        }

        /// <summary>Tries to reach the data server over TCP; Success when it answers in time.</summary>
        public ConnectAttemptStatus ProxyAgentSetup()
        {
            if (_LocalServer == null || _LocalServer.DataServers.Count == 0 || _LocalServer.DataServers[0].IsEmpty)
            {
                return ConnectAttemptStatus.STATUS_ENDPOINT_ERROR;
            }
            var server = _LocalServer.DataServers[0];
            try
            {
                using (var client = new TcpClient())
                {
                    var connect = client.BeginConnect(server.Name, server.Port, null, null);
                    if (!connect.AsyncWaitHandle.WaitOne(ProbeTimeout))
                    {
                        return ConnectAttemptStatus.STATUS_COULD_NOT_TCP;
                    }
                    client.EndConnect(connect);
                }
            }
            catch (SocketException)
            {
                return ConnectAttemptStatus.STATUS_COULD_NOT_TCP;
            }
            return ConnectAttemptStatus.Success;
        }

        /// <summary>
        /// Asks the data server to take a licence for the computer and queue; gives the server's
        /// answer and raises OnUpdatedLicenseEventHandler with whether it took it.
        /// </summary>
        public string UpdateLicenseAtDataServer(string computer, string queue)
        {
            string answer;
            bool updated = false;
            if (_Connection == null || !_Connection.IsConnected)
            {
                answer = "Not connected to the data server.";
            }
            else
            {
                try
                {
                    answer = _Connection.RequestRegistration(computer, queue);
                    updated = true;
                }
                catch (DataServerException ex)
                {
                    answer = ex.Message;
                }
            }
            OnUpdatedLicenseEventHandler?.Invoke(updated);
            return answer;
        }

        public void Dispose()
        {
            StopProxyListener();
            if (_Connection != null)
            {
                _Connection.StateChanged -= Connection_StateChanged;
                _Connection.Initialized -= Connection_Initialized;
            }
            if (_LocalServer != null)
            {
                _LocalServer.ShutdownServer();
            }
            _Connection = null;
        }

        private void Connection_StateChanged(object sender, StateEventArgs e)
        {
            if (e.StateChange.HasFlag(ConnectionState.Pairing) && !e.StateChange.HasFlag(ConnectionState.Paired))
            {
                Raise(ConnectStatusNotification.Validating);
            }
            else if (e.StateChange == ConnectionState.Disconnected)
            {
                Raise(ConnectStatusNotification.Failed);
                OnDataServerConnectEventHandler?.Invoke(false);
                if (_WasConnected)
                {
                    _WasConnected = false;
                    ConnectionChangedEventHandler?.Invoke(this, this);
                }
            }
        }

        private void Connection_Initialized(object sender, EventArgs e)
        {
            _WasConnected = true;
            Raise(ConnectStatusNotification.Success);
            OnDataServerConnectEventHandler?.Invoke(true);
            var server = _Connection.ServerIdentifier;
            var information = CreateConnectInformation(server);
            ConnectExtendedEventHandler?.Invoke(information, server.Port);
            RaiseAliasSnapShot(information);
            ConnectionChangedEventHandler?.Invoke(this, this);
        }

        private void Raise(ConnectStatusNotification step)
        {
            DataServerConnectionInitEventHandler?.Invoke(step);
            if (step != ConnectStatusNotification.Success)
            {
                LoginDlgDataServerConnectionInitEventHandler?.Invoke(step);
            }
        }
    }
}
