using System;
using System.Globalization;
using System.Windows;
using Daltemex.Backbone.Common;
using Daltemex.BackboneHelper;
using Daltemex.Controls;
using Daltemex.Data;

namespace Daltemex.Connection
{
    /// <summary>
    /// The data-server connection wizard: the user names the data server (machine and port), the
    /// wizard connects to it through Daltemex.Data, and when the connection is initialized Finish
    /// saves it as this machine's data server (DataServerConnectionSettings, read by every program's
    /// LocalBackboneServer) and in the login settings. Connect runs on the thread of a running
    /// dispatcher (the window's); ConnectCompleted tells when the connection is ready or failed.
    /// </summary>
    public class ConnectionWizard : Wizard
    {
        private LocalBackboneServer _LocalServer;

        public ConnectionWizard(string deployId, bool silent, bool isChallenge)
        {
            Guid applicationGuid;
            ApplicationGuid = Guid.TryParse(deployId, out applicationGuid) ? applicationGuid : Guid.Empty;
            IsChallenge = isChallenge;
            CurrentDataServerMachine = DataServerConnectionSettings.SavedMachine ?? string.Empty;
            CurrentDataServerPort = DataServerConnectionSettings.SavedPort ?? LocalBackboneServer.DefaultDataServerPort;
            PlayerId = string.Empty;
        }

        /// <summary>Raised when the connection started by Connect is initialized or has failed.</summary>
        public event EventHandler ConnectCompleted;

        public Guid ApplicationGuid { get; private set; }

        /// <summary>The data server asked for the player id (registration challenge).</summary>
        public bool IsChallenge { get; private set; }

        /// <summary>The data server's machine: the saved one, then the one last connected to.</summary>
        public string CurrentDataServerMachine { get; private set; }

        public int CurrentDataServerPort { get; private set; }

        /// <summary>The player id the user entered (challenge only).</summary>
        public string PlayerId { get; set; }

        /// <summary>The connection last started; null before Connect and after DisposeConnection.</summary>
        public BackboneConnection Connection { get; private set; }

        public bool IsConnected
        {
            get { return Connection != null && Connection.IsInitialized; }
        }

        /// <summary>Whether this machine's data server has been set up (saved by the wizard).</summary>
        public bool IsConnectionSetup()
        {
            return DataServerConnectionSettings.IsSaved;
        }

        /// <summary>Shows the wizard's window; true when the user finished with a working connection.</summary>
        protected override bool? ShowWindow(object ownerWindow)
        {
            var window = new ConnectionWizardWindow(this);
            var owner = ownerWindow as Window;
            if (owner != null)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            return window.ShowDialog();
        }

        /// <summary>Starts a connection to the data server on the machine and port (the previous one ends).</summary>
        /// <exception cref="ArgumentException">No machine is named.</exception>
        public void Connect(string machine, int port)
        {
            if (string.IsNullOrWhiteSpace(machine))
            {
                throw new ArgumentException("No data server is named.", "machine");
            }
            DisposeConnection();
            CurrentDataServerMachine = machine.Trim();
            CurrentDataServerPort = port;
            _LocalServer = new LocalBackboneServer();
            var connection = _LocalServer.Connect(new BackboneServerIdentifier(CurrentDataServerMachine, port.ToString(CultureInfo.InvariantCulture)));
            Connection = connection;
            connection.Initialized += (s, e) => OnConnectCompleted(connection);
            connection.StateChanged += (s, e) =>
            {
                if (e.StateChange == ConnectionState.Disconnected && !connection.IsInitialized)
                {
                    OnConnectCompleted(connection);
                }
            };
        }

        /// <summary>
        /// Saves the connected data server as this machine's; false (nothing saved) while there is no
        /// initialized connection.
        /// </summary>
        public bool Finish()
        {
            if (!IsConnected)
            {
                return false;
            }
            var port = CurrentDataServerPort.ToString(CultureInfo.InvariantCulture);
            TelvidorLoginSettings.DataServerValuesChanged =
                !string.Equals(DataServerConnectionSettings.SavedMachine, CurrentDataServerMachine, StringComparison.OrdinalIgnoreCase)
                || DataServerConnectionSettings.SavedPort != CurrentDataServerPort;
            DataServerConnectionSettings.Save(CurrentDataServerMachine, CurrentDataServerPort);
            TelvidorLoginSettings.LoginDsComputer = CurrentDataServerMachine;
            TelvidorLoginSettings.LoginPort = port;
            TelvidorLoginSettings.Changed = true;
            return true;
        }

        /// <summary>The data server ("machine:port") and player id the user finished with.</summary>
        public void GetLastConnectOptions(ref string connectionString, ref string newPlayerId)
        {
            connectionString = CurrentDataServerMachine + ":" + CurrentDataServerPort.ToString(CultureInfo.InvariantCulture);
            newPlayerId = PlayerId ?? string.Empty;
        }

        /// <summary>Ends the wizard's connection to the data server.</summary>
        public void DisposeConnection()
        {
            var server = _LocalServer;
            _LocalServer = null;
            Connection = null;
            if (server != null)
            {
                server.ShutdownServer();
            }
        }

        private void OnConnectCompleted(BackboneConnection connection)
        {
            // A connection that was replaced or disposed meanwhile tells nothing.
            if (connection == Connection)
            {
                ConnectCompleted?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
