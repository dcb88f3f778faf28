using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;
using System.Xml.Linq;
using Daltemex.Common;

namespace Daltemex.Data
{
    /// <summary>
    /// The application's local side of the data server: it keeps the application's private
    /// section (a folder kept in a local cache file), knows the configured data servers, watches
    /// whether the first one can be reached, and makes connections to them. Its events and those
    /// of its connections are raised on the dispatcher of the thread that made it.
    /// </summary>
    /// <remarks>
    /// Settings (appSettings, or the environment variables in brackets): DataServerName
    /// (DALTEMEX_DATASERVER_NAME, default 127.0.0.1), DataServerPort (DALTEMEX_DATASERVER_PORT,
    /// default 8790), LocalBackboneCacheFolder (DALTEMEX_LOCALBACKBONE_CACHE, default
    /// LocalApplicationData/Daltemex/LocalBackbone).
    /// </remarks>
    public partial class LocalBackboneServer : IDataStore
    {
        public const int DefaultDataServerPort = 8790;
        private static readonly TimeSpan ProbeInterval = TimeSpan.FromSeconds(3);

        private readonly Dispatcher _Dispatcher;
        private readonly List<BackboneConnection> _Connections = new List<BackboneConnection>();
        private BackboneDataFolder _Private;
        private Timer _ProbeTimer;
        private bool? _IsDataServerConnected;
        private bool _InitializedRaised;

        public LocalBackboneServer()
        {
            _Dispatcher = Dispatcher.CurrentDispatcher;
            DataServers = new List<BackboneServerIdentifier>
            {
                new BackboneServerIdentifier(ConfiguredDataServerName, ConfiguredDataServerPort.ToString(CultureInfo.InvariantCulture))
            };
        }

        public event EventHandler Initialized;

        public event EventHandler IsDataServerConnectedChanged;

        public event EventHandler LicenseInformationChanged;

        public event EventHandler IsDataServerSqlConnectedChanged;

        public event EventHandler IsDataServerFileCacheConnectedChanged;

        public event EventHandler IsLicensedChanged;

        /// <summary>
        /// Whether the data server's database is up, as its last connection reported; null until
        /// a connection told, false after the connection went.
        /// </summary>
        public bool? IsDataServerSqlConnected { get; private set; }

        /// <summary>Whether the data server's file cache is up; null until known.</summary>
        public bool? IsDataServerFileCacheConnected { get; private set; }

        /// <summary>Whether the data server granted a licence; false once it refused, null until asked.</summary>
        public bool? IsLicensed { get; private set; }

        /// <summary>The data server's rule that players must be admitted by player id.</summary>
        public bool PlayerMustUsePlayerId { get; private set; }

        /// <summary>The data server's rule that clients must give the pass phrase.</summary>
        public bool ClientMustUsePassphrase { get; private set; }

        /// <summary>The data server's rule that players show the default content.</summary>
        public bool PlayersUseDefaultContent { get; private set; }

        /// <summary>Set by a tool that wants the local data purged at the next start.</summary>
        public bool IsPurgeRequested { get; set; }

        /// <summary>The metadata field definitions of the data server; null until a connection is initialized.</summary>
        public MetaDataStorage MetaDataStorage { get; private set; }

        /// <summary>Whether data goes over the dedicated data pipe (setting UsingDedicatedDatapipe).</summary>
        public static bool UsingDedicatedDatapipe
        {
            get
            {
                bool value;
                return bool.TryParse(ConfigurationManager.AppSettings["UsingDedicatedDatapipe"], out value) && value;
            }
        }

        /// <summary>The identifier of the application whose folder this is.</summary>
        public static IApplicationIdentifier GetApplicationIdentifier(BackboneDataFolder folder)
        {
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }
            return new ApplicationIdentifier(folder.FullPath);
        }

        /// <summary>The configured data servers; the first is the default.</summary>
        public IList<BackboneServerIdentifier> DataServers { get; private set; }

        public string DataServerName
        {
            get { return DataServers.Count == 0 ? string.Empty : DataServers[0].Name; }
        }

        public string UserName
        {
            get { return Environment.UserName; }
        }

        public bool IsRunning { get; private set; }

        public bool IsDataServerConnected
        {
            get { return _IsDataServerConnected == true; }
        }

        public Guid ApplicationGuid { get; private set; }

        public string ApplicationName { get; private set; }

        public Version ApplicationVersion { get; private set; }

        /// <summary>The licence the data server granted; stays null when it refuses.</summary>
        public LicenseInformation LicenseInformation { get; private set; }

        /// <summary>The application's private section, kept on this machine.</summary>
        public BackboneDataFolder Private
        {
            get
            {
                if (_Private == null)
                {
                    _Private = LoadPrivate();
                }
                return _Private;
            }
        }

        public static string CacheFolder
        {
            get
            {
                return Setting("LocalBackboneCacheFolder", "DALTEMEX_LOCALBACKBONE_CACHE")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Daltemex", "LocalBackbone");
            }
        }

        internal static string ConfiguredDataServerName
        {
            get { return Setting("DataServerName", "DALTEMEX_DATASERVER_NAME") ?? DataServerConnectionSettings.SavedMachine ?? "127.0.0.1"; }
        }

        internal static int ConfiguredDataServerPort
        {
            get
            {
                int port;
                var text = Setting("DataServerPort", "DALTEMEX_DATASERVER_PORT");
                return text != null && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out port) ? port : DataServerConnectionSettings.SavedPort ?? DefaultDataServerPort;
            }
        }

        /// <summary>
        /// Starts the local server for the application: from now on it watches the default data
        /// server and raises Initialized once it knows whether it can be reached, then
        /// IsDataServerConnectedChanged as that changes.
        /// </summary>
        public void StartServer(Guid applicationGuid, Assembly assembly, string applicationName, Version version)
        {
            ApplicationGuid = applicationGuid;
            ApplicationName = applicationName;
            ApplicationVersion = version;
            IsRunning = true;
            _ProbeTimer = new Timer(_ => Probe(), null, TimeSpan.Zero, ProbeInterval);
        }

        public void ShutdownServer()
        {
            IsRunning = false;
            var timer = _ProbeTimer;
            _ProbeTimer = null;
            if (timer != null)
            {
                timer.Dispose();
            }
            List<BackboneConnection> connections;
            lock (_Connections)
            {
                connections = _Connections.ToList();
                _Connections.Clear();
            }
            foreach (var connection in connections)
            {
                connection.Disconnect();
            }
            if (_Private != null)
            {
                SavePrivate();
            }
        }

        /// <summary>
        /// Starts a connection to the data server; it is returned before it is initialized (see
        /// BackboneConnection.Initialized and StateChanged).
        /// </summary>
        public BackboneConnection Connect(BackboneServerIdentifier serverIdentifier)
        {
            if (serverIdentifier == null || serverIdentifier.IsEmpty)
            {
                throw new ArgumentException("No data server is named.", "serverIdentifier");
            }
            var connection = new BackboneConnection(this, serverIdentifier, _Dispatcher);
            lock (_Connections)
            {
                _Connections.Add(connection);
            }
            connection.Start();
            return connection;
        }

        /// <summary>
        /// The configured data server of the alias ("name", "name:port" or "port"); an alias of
        /// the form "name:port" not configured gives a new identifier; otherwise Empty.
        /// </summary>
        public BackboneServerIdentifier ResolveAlias(string alias)
        {
            if (string.IsNullOrEmpty(alias))
            {
                return DataServers.Count > 0 ? DataServers[0] : BackboneServerIdentifier.Empty;
            }
            var known = DataServers.FirstOrDefault(s => string.Equals(s.ToString(), alias, StringComparison.OrdinalIgnoreCase)
                || string.Equals(s.Name, alias, StringComparison.OrdinalIgnoreCase) || s.QueueName == alias);
            if (known != null)
            {
                return known;
            }
            var colon = alias.LastIndexOf(':');
            return colon > 0 ? new BackboneServerIdentifier(alias.Substring(0, colon), alias.Substring(colon + 1)) : BackboneServerIdentifier.Empty;
        }

        /// <summary>Adds the item to the folder and creates it where the folder is kept.</summary>
        public void AddItem(BackboneDataFolder folder, BackboneDataItem item)
        {
            folder.AddItem(item);
            if (folder.Store != null)
            {
                folder.Store.CreateItem(item);
                folder.Store.OnAdded(item);
            }
        }

        /// <summary>Removes the item from its folder and from where it is kept.</summary>
        public void DeleteItem(BackboneDataItem item)
        {
            var folder = item.Parent;
            if (folder != null && folder.Remove(item) && folder.Store != null)
            {
                folder.Store.Delete(item);
            }
        }

        internal void OnConnectionInitialized(BackboneConnection connection)
        {
            if (MetaDataStorage == null)
            {
                MetaDataStorage = new MetaDataStorage(connection);
            }
            bool licensed;
            try
            {
                LicenseInformation = connection.RequestLicenseInformation();
                licensed = LicenseInformation != null;
                LicenseInformationChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (DataServerException ex)
            {
                // The licence stays unknown (null): the code's licence checks stay in force.
                System.Diagnostics.Trace.TraceWarning("Licence request refused by the data server: {0}", ex.Message);
                licensed = false;
            }
            if (IsLicensed != licensed)
            {
                IsLicensed = licensed;
                IsLicensedChanged?.Invoke(this, EventArgs.Empty);
            }
            CheckDataServerIdentity(connection);
        }

        /// <summary>
        /// Takes the state the data server reported when a connection paired (its "name=0|1"
        /// fields); null when the connection went, which leaves database and file cache down.
        /// </summary>
        internal void OnServerStatus(IDictionary<string, bool> status)
        {
            bool value;
            PlayerMustUsePlayerId = status != null && status.TryGetValue("playerid", out value) && value;
            ClientMustUsePassphrase = status != null && status.TryGetValue("passphrase", out value) && value;
            PlayersUseDefaultContent = status != null && status.TryGetValue("defaultcontent", out value) && value;
            var sql = status != null && status.TryGetValue("database", out value) && value;
            if (IsDataServerSqlConnected != sql)
            {
                IsDataServerSqlConnected = sql;
                IsDataServerSqlConnectedChanged?.Invoke(this, EventArgs.Empty);
            }
            var fileCache = status != null && status.TryGetValue("filecache", out value) && value;
            if (IsDataServerFileCacheConnected != fileCache)
            {
                IsDataServerFileCacheConnected = fileCache;
                IsDataServerFileCacheConnectedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void Probe()
        {
            if (!IsRunning || DataServers.Count == 0)
            {
                return;
            }
            bool reachable;
            var server = DataServers[0];
            try
            {
                using (var client = new TcpClient())
                {
                    var connect = client.BeginConnect(server.Name, server.Port, null, null);
                    reachable = connect.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(2)) && client.Connected;
                }
            }
            catch (Exception)
            {
                reachable = false;
            }
            _Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() => OnProbed(reachable)));
        }

        private void OnProbed(bool reachable)
        {
            if (!IsRunning)
            {
                return;
            }
            if (!_InitializedRaised)
            {
                _InitializedRaised = true;
                _IsDataServerConnected = reachable;
                Initialized?.Invoke(this, EventArgs.Empty);
                IsDataServerConnectedChanged?.Invoke(this, EventArgs.Empty);
                return;
            }
            if (_IsDataServerConnected != reachable)
            {
                _IsDataServerConnected = reachable;
                IsDataServerConnectedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private static string Setting(string appSetting, string environmentVariable)
        {
            var value = Environment.GetEnvironmentVariable(environmentVariable);
            if (string.IsNullOrEmpty(value))
            {
                value = ConfigurationManager.AppSettings[appSetting];
            }
            return string.IsNullOrEmpty(value) ? null : value;
        }

        private string PrivateFile
        {
            get { return Path.Combine(CacheFolder, "Private.xml"); }
        }

        private BackboneDataFolder LoadPrivate()
        {
            var folder = new BackboneDataFolder("Private");
            var file = PrivateFile;
            if (File.Exists(file))
            {
                DataTree.Load(folder, XElement.Load(file));
            }
            folder.SetStore(this);
            return folder;
        }

        private void SavePrivate()
        {
            var file = PrivateFile;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            lock (_Connections)
            {
                DataTree.ToXml(_Private).Save(file);
            }
        }

        #region IDataStore (the private section)

        void IDataStore.CreateFolder(BackboneDataFolder folder)
        {
            SavePrivate();
        }

        void IDataStore.CreateItem(BackboneDataItem item)
        {
            SavePrivate();
        }

        void IDataStore.WriteValue(BackboneDataItem item)
        {
            SavePrivate();
        }

        void IDataStore.WriteMetadata(BackboneData data)
        {
            SavePrivate();
        }

        void IDataStore.Delete(BackboneData data)
        {
            SavePrivate();
        }

        void IDataStore.OnAdded(BackboneData data)
        {
        }

        void IDataStore.Rename(BackboneData data, string oldPath)
        {
            SavePrivate();
        }

        #endregion
    }
}
