using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Daltemex.BackboneShared;

namespace Daltemex.Data
{
    /// <summary>
    /// The local server's session with the data server as the Studio follows it: which data server it last
    /// worked with (kept in the cache folder), the client's registration (pass phrase and player id), the user
    /// being cut off for inactivity, and the local database being dropped.
    /// </summary>
    public partial class LocalBackboneServer
    {
        private const string DataServerIdentityFile = "DataServer.txt";

        /// <summary>Raised when a connection goes through the data proxy; this library connects directly, so it never is.</summary>
        public event EventHandler IsDataProxyConnectionEstablished;

        /// <summary>
        /// Raised when a connection initialized with a data server: RequiresRestart when it is another server than
        /// the one the local data came from (the name it gives of itself differs).
        /// </summary>
        public event EventHandler<DataServerHasChangedArgs> DataServerChangeDetected;

        /// <summary>Raised when the data server wants a pass phrase of this client and it has none.</summary>
        public event EventHandler<DataServerConnectResponseDataArgs> DataServerRegistrationChallenge;

        /// <summary>Raised when the dedicated data pipe's client changes state; this library has no such client, so it never is.</summary>
        public event EventHandler<DedicatedDataPipeClientComponentStateArgs> DedicatedDataPipeClientComponentStateChanges;

        /// <summary>The pass phrase this client gives the data server.</summary>
        public string Passphrase { get; private set; }

        /// <summary>The player id this client gives the data server.</summary>
        public string PlayerId { get; private set; }

        /// <summary>The Azure AD groups of the signed-in user, for the data server's permissions.</summary>
        public IList<IGroup> AzureAdGroups { get; private set; }

        /// <summary>True while the user is cut off for inactivity.</summary>
        public bool IsDisconnectedForInactivity { get; private set; }

        /// <summary>
        /// Drops the local database (the private section's cache file) before the local server opens it, after the
        /// data server changed; false when it cannot be deleted.
        /// </summary>
        public static bool TryDeleteLocalDatabase(Assembly assembly)
        {
            try
            {
                var file = Path.Combine(CacheFolder, "Private.xml");
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
                return true;
            }
            catch (Exception ex)
            {
                if (ex is IOException || ex is UnauthorizedAccessException)
                {
                    System.Diagnostics.Trace.TraceWarning("The local database of {0} was not deleted: {1}", assembly == null ? "?" : assembly.GetName().Name, ex.Message);
                    return false;
                }
                throw;
            }
        }

        /// <summary>Empties the private section now and drops its cache file.</summary>
        public void PurgeLocalDataBase()
        {
            lock (_Connections)
            {
                _Private = null;
            }
            TryDeleteLocalDatabase(null);
        }

        public void UpdateClientsAzureAdGroups(IEnumerable<IGroup> groups)
        {
            AzureAdGroups = groups == null ? new List<IGroup>() : groups.ToList();
        }

        /// <summary>
        /// Takes the pass phrase and player id the user gave (the connection wizard's answer to a registration
        /// challenge) and connects the data server again with them.
        /// </summary>
        public bool UpdatePassphraseAndPlayerIdAndConnect(string passphrase, string playerId, ref string errorMessage)
        {
            if (string.IsNullOrEmpty(passphrase))
            {
                errorMessage = "No pass phrase was given.";
                return false;
            }
            Passphrase = passphrase;
            PlayerId = playerId;
            Reconnect();
            return true;
        }

        /// <summary>Cuts the user off the data server (the Studio's inactivity rule): connections close until ReconnectAfterUserInactivity.</summary>
        public void DisconnectOnUserInactivity()
        {
            IsDisconnectedForInactivity = true;
            var timer = Interlocked.Exchange(ref _ProbeTimer, null);
            if (timer != null)
            {
                timer.Dispose();
            }
            foreach (var connection in ConnectionsNow())
            {
                connection.Disconnect();
            }
            if (_IsDataServerConnected == true)
            {
                _IsDataServerConnected = false;
                IsDataServerConnectedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void ReconnectAfterUserInactivity()
        {
            IsDisconnectedForInactivity = false;
            Reconnect();
            if (IsRunning && _ProbeTimer == null)
            {
                _ProbeTimer = new Timer(_ => Probe(), null, TimeSpan.Zero, ProbeInterval);
            }
        }

        private List<BackboneConnection> ConnectionsNow()
        {
            lock (_Connections)
            {
                return _Connections.ToList();
            }
        }

        private void Reconnect()
        {
            foreach (var connection in ConnectionsNow())
            {
                connection.Reconnect();
            }
        }

        /// <summary>
        /// Compares the data server a connection reached with the one the local data came from, keeps the new one,
        /// and tells (DataServerChangeDetected); then asks for a pass phrase when the server wants one and none was given.
        /// </summary>
        private void CheckDataServerIdentity(BackboneConnection connection)
        {
            var file = Path.Combine(CacheFolder, DataServerIdentityFile);
            string previous = null;
            try
            {
                previous = File.Exists(file) ? File.ReadAllText(file).Trim() : null;
                Directory.CreateDirectory(CacheFolder);
                File.WriteAllText(file, connection.ServerName ?? string.Empty);
            }
            catch (IOException ex)
            {
                System.Diagnostics.Trace.TraceWarning("The last data server could not be kept: {0}", ex.Message);
            }
            var requiresRestart = !string.IsNullOrEmpty(previous) && !string.Equals(previous, connection.ServerName, StringComparison.OrdinalIgnoreCase);
            DataServerChangeDetected?.Invoke(this, new DataServerHasChangedArgs(previous, connection.ServerName, requiresRestart));
            if (ClientMustUsePassphrase && string.IsNullOrEmpty(Passphrase))
            {
                DataServerRegistrationChallenge?.Invoke(this, new DataServerConnectResponseDataArgs("The data server " + connection.ServerName + " asks this client for its pass phrase.", false));
            }
        }
    }

    public partial class BackboneConnection
    {
        /// <summary>Connects again after Disconnect (the same connection, so its subscribers keep it).</summary>
        internal void Reconnect()
        {
            if (State != ConnectionState.Disconnected)
            {
                Disconnect();
            }
            _Disconnecting = false;
            Start();
        }
    }
}
