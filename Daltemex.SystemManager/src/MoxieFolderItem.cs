/*
 * Wraps one application folder from the data store as a bindable object for the System Manager UI,
 * exposing its status, configuration and identity and raising PropertyChanged as they change. The
 * constructor parses the folder locator and starts a one-shot DispatcherTimer. When the timer
 * fires, a fixed set of child paths is resolved in one batch, and each found item is stored in a
 * field through a setter lambda and counted. Once the count reaches the expected total, every
 * item's PropertyChanged is hooked, so value changes and deletions feed back into notifications.
 * Config setters edit a parsed ClientConfigData that SignalClientConfigWasModified writes back,
 * and player actions go out as PlayerCommands values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using System.Security;
using System.Windows.Threading;
using Daltemex.Common;
using Daltemex.Configuration;
using Daltemex.Data;
using Daltemex.Threading;
using BackboneDataType = Daltemex.Data.BackboneDataType;
using IScheduler = System.Reactive.Concurrency.IScheduler;
using MetaDataField = Daltemex.Data.MetaDataField;
using Daltemex.Moxie.ContentLogging.Configuration;

namespace Daltemex.SystemManager
{
	/// <summary>
	/// Contains the SystemManager wrapper of information from a Player item in the data store
	/// </summary>
	public sealed class MoxieFolderItem : INotifyPropertyChanged, IDisposable
	{
		/// <summary>
		/// Only the Unknown name is used, through ToString, and the resulting text "Unknown" is
		/// also the literal start value of _lastConnected and is compared in
		/// GetDedicatedDatatpipeStatus, so renaming it changes those results.
		/// </summary>
		private enum ConnectedState
		{
			Disconnected,
			Connected,
			Unknown
		}

		/// <summary>
		/// Each member is cast to int and passed to SendCommand, so the numbers come from
		/// declaration order (None is 0, ScreenOn 11, ScreenOff 12); inserting or reordering
		/// members changes what is sent.
		/// </summary>
		public enum PlayerCommands
		{
			None,
			EnablePreview,
			DisablePreview,
			PlayerRestart,
			PurgeCache,
			EnableTransmissionLogPreview,
			DisableTransmissionLogPreview,
			EnableProofOfPlayPreview,
			DisableProofOfPlayPreview,
			RunTask,
			PurgeScriptLogs,
			ScreenOn,
			ScreenOff
		};

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Time each GetDataFromPath request in GetData may take before a null is substituted for
        /// its result.
        /// </summary>
        private static readonly TimeSpan DsRequestTimeout = TimeSpan.FromMinutes(15);
		/// <summary>
		/// Spacing handed to Sequence in GetData while the request result is still null.
		/// </summary>
		private static readonly TimeSpan PropertySearchInterval = TimeSpan.FromSeconds(15);
		/// <summary>
		/// Limit in FindProperty on waiting for the first item; when it passes, the callback
		/// receives null instead.
		/// </summary>
		private static readonly TimeSpan PropertySearchTimeout = TimeSpan.FromMinutes(15);
		/// <summary>
		/// Joined in PlayerID in the order EP2, EP3, EP1, EP4 to form the decryption passcode.
		/// </summary>
		private const string EP1 = "EP1_PLACEHOLDER";
		private const string EP4 = "EP4_PLACEHOLDER";
		private const string EP3 = "EP3_PLACEHOLDER";
		private const string EP2 = "EP2_PLACEHOLDER";
		
	    /// <summary>
	    /// Number of items UpdateDataItem must count before value-change handlers are hooked;
	    /// GetApplicationProperties sets it to the number of paths it searches before any item is
	    /// counted.
	    /// </summary>
	    private int _propertyTotal = 6;
		/// <summary>
		/// Cache for the decrypted player ID; once it is non-empty, PlayerID returns it without
		/// decrypting again.
		/// </summary>
		private string _UnencryptedPlayerID = string.Empty;

        public KnownMoxieFullTrustApps.KnownMoxieApp ApplicationId { get; private set; }

        /// <summary>
        /// Non-empty only for SignClient applications whose configuration has loaded. The setter
        /// changes only the in-memory configuration and notifies; nothing reaches the data store
        /// until SignalClientConfigWasModified runs.
        /// </summary>
        public string ClientIdentifier
        {
            get { return _clientConfigInternal != null && _clientConfigInternal.ClientIdentifier != null && ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.SignClient ? _clientConfigInternal.ClientIdentifier : string.Empty;}
            set
            {
                if (_clientConfigInternal != null && _clientConfigInternal.ClientIdentifier != value)
                {
                    _clientConfigInternal.ClientIdentifier = value;
                    NotifyPropertyChanged("ClientIdentifier");
                }
            }
        }

        public string Computer { get; private set; }

        /// <summary>
        /// Until the Settings|Config item has been found, each read returns a new ClientConfigData
        /// built from an empty string, so changes made to that instance are not kept. The setter
        /// replaces the in-memory config and notifies without writing to the store.
        /// </summary>
        public ClientConfigData Config
        {
	        get { return _configDataItem != null ? _clientConfigInternal : new ClientConfigData(String.Empty);}
            set
            {
                _clientConfigInternal = value;
                NotifyClientConfigPropertiesChanged();
            }
        }

        /// <summary>
        /// Reading gives the stored value text, for example "True", or "Unknown" from
        /// GetConnectedState.
        /// </summary>
        public string Connected
        {
            get { return GetConnectedState(); }
            set
            {
                // Compares with the last value set through this setter, ignoring case, not with
                // the store's current value, so repeating a state neither writes nor notifies;
                // nothing is written before the Connected item has been found.
                if(_connectedStateDataItem != null && !_lastConnected.Equals(value,StringComparison.OrdinalIgnoreCase))
                {
                    _connectedStateDataItem.Value = value;
                    NotifyConnectionState();
                    System.Diagnostics.Trace.WriteLine($@"System Manager -> Application {Name}: Connection State changed [From {_lastConnected} to {value}]");
					// Updated after the trace so the message can show both the previous and the
					// new state.
					_lastConnected = value;
                }
            }
        }

        public BackboneConnection Connection
        {
	        get { return _connection; }
        }

        /// <summary>
        /// Backed by the Settings|Current Schedule item. Setter precondition: that item must
        /// already have been found, because it is written directly.
        /// </summary>
        public string CurrentAssignedItem
        {
			get { return _currentAssignedDataItem != null ? _currentAssignedDataItem.Value as string : String.Empty; }
				set
	        {
				 _currentAssignedDataItem.Value = value;
			}
        }

		public string CurrentProgress
        {
            // Progress text that starts with a UTC timestamp is shown in local time through
            // GetLocalStatusTimeValue. The setter has the same precondition as
            // CurrentAssignedItem: the Current Progress item must exist.
            get { return _currentProgressDataItem != null ? GetLocalStatusTimeValue(_currentProgressDataItem.Value as string) : String.Empty; }
            set
            {
                _currentProgressDataItem.Value = value;
                NotifyPropertyChanged("CurrentProgress");
            }
        }

        /// <summary>
        /// Same text as CurrentProgress, but with the local time in yyyy-MM-dd HH:mm:ss form, so
        /// ordinal string sorting follows time order.
        /// </summary>
        public string CurrentProgressSortable
        {
            get { return _currentProgressDataItem != null ? GetSortableProgessValue(_currentProgressDataItem.Value as string) : String.Empty; }
        }

	    public string CurrentStatus
        {
	        // Built from the parsed _currentStatus rather than the raw item text, so it stays
	        // empty until CurrentStatusDataItemChanged has parsed a non-empty status.
	        get { return _currentStatusDataItem != null && _currentStatus != null ? $"{_currentStatus.UtcLocalTimeStamp} {_currentStatus.Message}" : String.Empty; }

	        set
	        {
		        // Writes the raw text to the store, then parses it again here only to refresh the
		        // dedicated datapipe code; _currentStatus is replaced only in
		        // CurrentStatusDataItemChanged.
		        _currentStatusDataItem.Value = value;
                var status = new CurrentStatusData(value);
                _dedicatedDatapipeConnection = status.DedicatedDataPipeConnectionStatus;
				NotifyPropertyChanged("CurrentStatus");
				NotifyPropertyChanged("DedicatedDatapipeConnection");
	        }
        }

		public string CurrentStatusSortable
        {
	        // A fixed yyyy-MM-dd HH:mm:ss timestamp makes text order equal chronological order.
	        get { return _currentStatusDataItem != null && _currentStatus != null ? $"{_currentStatus.UtcLocalTimeStamp.ToString("yyyy-MM-dd HH:mm:ss")} {_currentStatus.Message}" : String.Empty; }
        }

        public string DedicatedDatapipeConnection { get { return GetDedicatedDatatpipeStatus(); } }

		/// <summary>
		/// Unlike most config setters, this one pushes the change to the store at once through
		/// SignalClientConfigWasModified.
		/// </summary>
		public bool DisconnectedWaterMark
	    {
			get { return _clientConfigInternal != null && _clientConfigInternal.DisconnectedWaterMark; }
			set
		    {
				if (_clientConfigInternal != null && _clientConfigInternal.DisconnectedWaterMark != value)
				{
					_clientConfigInternal.DisconnectedWaterMark = value;
					SignalClientConfigWasModified();
				}
			}
	    }

	    public string Domain { get; private set; }

    	public BackboneDataFolder Folder { get; private set; }

        public string Forest { get; private set; }

        public string FriendlyName { get; private set; }

        public string HardDriveFreeSpace { get { return _hdFreeSpaceDataItem != null ? _hdFreeSpaceDataItem.Value as string : String.Empty; } }

        public string HardDriveTotalSize { get { return _hdSizeDataItem != null ? _hdSizeDataItem.Value as string : String.Empty; } }

        public string InstallPath { get { return _locationDataItem != null ? _locationDataItem.Value as string : String.Empty; } }

        /// <summary>
        /// Gives one of four texts: empty when local datapipe data is off, "unknown" when no
        /// primary server IP is set, "true" or "false" from the parsed status when the Connected
        /// item reads "True" (case ignored), and "Unknown" otherwise, including status codes other
        /// than 0 and 1.
        /// </summary>
        public string LocalDataConnectedStatus
        {
            get
            {
                if (Config == null || !Config.UseLocalDataPipeData)
                {
                    return string.Empty;
                }

                if (Config == null || string.IsNullOrEmpty(Config.PrimaryDataPipeServerIp))
                {
                    return "unknown";
                }

                if (_connectedStateDataItem != null && String.Compare((string)_connectedStateDataItem.Value, "True", StringComparison.OrdinalIgnoreCase) == 0 &&
                     _currentStatus != null) 
	            {
                    switch (_currentStatus.LocalDataPipeconnectionStatus)
                    {
                        case 0:
                            return "true";

                        case 1:
                            return "false";
                    }
	            }
	            return "Unknown";
            }
        }

        /// <summary>
        /// Only SignClient players with local datapipe data on and a primary IP configured get a
        /// value. Server id 0 in the parsed status selects the primary IP and port and 1 the
        /// secondary, each formatted as "[label] ip portlabelport"; a missing status or any other
        /// id yields the undefined resource text.
        /// </summary>
        public string LocalDataStatus
        {
            get
            {
                if (ApplicationId != KnownMoxieFullTrustApps.KnownMoxieApp.SignClient
                    || Config == null
                    || !Config.UseLocalDataPipeData
                    || string.IsNullOrEmpty(Config.PrimaryDataPipeServerIp))
                {
                    return string.Empty;
                }

                if (_currentStatus != null)
                {
                    switch (_currentStatus.LocalDataPipeServerId)
                    {
                        case 0:
                            return string.Format("[{0}] {1} {2}{3}",
                                Properties.Resources.Primary,
                                Config.PrimaryDataPipeServerIp,
                                Properties.Resources.DP3LblPrimePort,
                                Config.PrimaryDataPipePort);

                        case 1:
                            return string.Format("[{0}] {1} {2}{3}",
                                PlayerView.Common.PlayerViewResources.LocalDataSecondary,
                                Config.SecondaryDataPipeServerIp,
                                Properties.Resources.DP3LblPrimePort,
                                Config.SecondaryDataPipePort);
                    }
                }
                return PlayerView.Common.PlayerViewResources.LocalDataUndefined;
            }
        }

        public string Locator
        {
            // Folder is set first in the constructor, so this is available before any data item
            // arrives.
            get { return Folder.Pointer.FullPath; }
        }

        public string Name
        {
            // Falls back to FriendlyName while the Name item is missing or empty; for SignClient
            // that is the Initializing resource text set in the constructor.
            get { return _nameDataItem != null && !string.IsNullOrEmpty(_nameDataItem.Value as string) ? _nameDataItem.Value as string : FriendlyName; }
            set
            {
                // Precondition: the Name item must already have been found, since it is written
                // directly.
                _nameDataItem.Value = value;
                NotifyPropertyChanged("Name");
            }
        }

        /// <summary>
        /// The setter does nothing until the Deployments item exists, which only SignClient
        /// searches for.
        /// </summary>
        public string PlayerDeployment { get { return _deploymentDataItem != null ? _deploymentDataItem.Value as string : String.Empty; } set { if (_deploymentDataItem != null) _deploymentDataItem.Value = value; } }

        public string PlayerID
        {
            // Empty when the Player ID item was never found. Otherwise the stored encrypted text
            // is decrypted once and cached, so later changes to the item are not picked up.
            get
            {
				//not in the system manager-server scenario
	            if (_playerIdDataItem == null)
	            {
		            return string.Empty;
	            }
				//we already have what we need return it
	            if (!string.IsNullOrEmpty(_UnencryptedPlayerID))
	            {
		            return _UnencryptedPlayerID;
	            }
	            // ToSecureStringInternal turns a null or blank value into an empty SecureString.
	            var encryptedString = ToSecureStringInternal(_playerIdDataItem.Value as string);
	            var passcode = ToSecureStringInternal(EP2 + EP3 + EP1 + EP4);

            	_UnencryptedPlayerID = Secure.DecryptSecure(encryptedString, passcode);
	                // Both secure strings are disposed once the plain result has been obtained.
	                passcode.Dispose();
	                encryptedString.Dispose();

	                return _UnencryptedPlayerID;
            }
        }

        /// <summary>
        /// The port is stored as int, so the setter truncates the double, and 8080.7 becomes 8080.
        /// As with ClientIdentifier, the change stays in memory until SignalClientConfigWasModified
        /// is called.
        /// </summary>
        public double PrimaryDataPipePort { get { return _clientConfigInternal != null && ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.SignClient ? _clientConfigInternal.PrimaryDataPipePort : 0; } set { if (_clientConfigInternal != null && _clientConfigInternal.PrimaryDataPipePort != value) { _clientConfigInternal.PrimaryDataPipePort = (int)value; NotifyPropertyChanged("PrimaryDataPipePort"); } } }

        public string PrimaryDataPipeServerIp { get { return _clientConfigInternal != null && ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.SignClient ? _clientConfigInternal.PrimaryDataPipeServerIp : ""; } set { if (_clientConfigInternal != null && _clientConfigInternal.PrimaryDataPipeServerIp != value) { _clientConfigInternal.PrimaryDataPipeServerIp = value; NotifyPropertyChanged("PrimaryDataPipeServerIp");}}}

        /// <summary>
        /// Reads and writes Config.ScriptTaskExecutionEnabled. The setter does nothing before the
        /// Config item is found and does not push the change to the store.
        /// </summary>
        public bool ScriptTaskExecutionEnabled
        {
            get { return GetScriptTaskEnabledIndidicator(); }
            set { SetScriptTaskEnabledIndidicator(value); }
        }

        public double SecondaryDataPipePort { get { return _clientConfigInternal != null && ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.SignClient ? _clientConfigInternal.SecondaryDataPipePort : 0; } set { if (_clientConfigInternal != null && _clientConfigInternal.SecondaryDataPipePort != value) { _clientConfigInternal.SecondaryDataPipePort = (int)value;  NotifyPropertyChanged("SecondaryDataPipePort"); } } }

        public string SecondaryDataPipeServerIp { get { return _clientConfigInternal != null && ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.SignClient ? _clientConfigInternal.SecondaryDataPipeServerIp : string.Empty; } set { if (_clientConfigInternal != null && _clientConfigInternal.SecondaryDataPipeServerIp != value) { _clientConfigInternal.SecondaryDataPipeServerIp = value; NotifyPropertyChanged("SecondaryDataPipeServerIp"); } }}

        /// <summary>
        /// Precondition: a connection was passed to the constructor; it is dereferenced without a
        /// check.
        /// </summary>
        public string Server { get { return _connection.ServerIdentifier.ToString(); } }

        public string TransmissionSchedule 
		{ 
			get
	        {
		        return _clientConfigInternal != null && ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.SignClient ? _clientConfigInternal.TransmissionSchedulePath : string.Empty;
	        }
			set
	        {
		        if (_clientConfigInternal != null && _clientConfigInternal.TransmissionSchedulePath != value)
		        {
			        _clientConfigInternal.TransmissionSchedulePath = value;
			        // Clearing the schedule moves any pending assigned path into the Current
			        // Schedule item through CurrentAssignedItem and empties the pending field.
			        // Example: schedule "" with pending "A" writes "A" to the store item and
			        // leaves pending "".
			        if (string.IsNullOrEmpty(_clientConfigInternal.TransmissionSchedulePath) && !string.IsNullOrEmpty(_clientConfigInternal.TransmissionAssignedPath))
			        {
				        CurrentAssignedItem = _clientConfigInternal.TransmissionAssignedPath;
				        _clientConfigInternal.TransmissionAssignedPath = string.Empty;
			        }
			        // Scheduled transmission is on only when both a schedule path and a pending
			        // assigned path remain, so after the step above it is false whenever the
			        // schedule is empty.
			        _clientConfigInternal.UseScheduledTransmission = !string.IsNullOrEmpty(_clientConfigInternal.TransmissionSchedulePath) && !string.IsNullOrEmpty(_clientConfigInternal.TransmissionAssignedPath);
			        NotifyPropertyChanged("TransmissionSchedule");
		        }
			} 
		}

        public bool UseDataPipeLocalData
        {
            get { return _clientConfigInternal != null && ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.SignClient && _clientConfigInternal.UseLocalDataPipeData; }
            set
            {
                if (_clientConfigInternal != null && _clientConfigInternal.UseLocalDataPipeData != value)
                {
                    _clientConfigInternal.UseLocalDataPipeData = value;
                    NotifyPropertyChanged("UseDataPipeLocalData");
                }
            }
        }

        public bool UseSecondaryDataPipeServer
        {
            get { return _clientConfigInternal != null && ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.SignClient && _clientConfigInternal.UseSecondaryDataPipeServer; }
            set
            {
                if (_clientConfigInternal != null && _clientConfigInternal.UseSecondaryDataPipeServer != value )
                {
                    _clientConfigInternal.UseSecondaryDataPipeServer = value;
                    NotifyPropertyChanged("UseSecondaryDataPipeServer");
                }
            }
        }

        public string Version { get { return _playerVersionDataItem != null ? _playerVersionDataItem.Value as string : String.Empty; } }

        /// <summary>
        /// Empty except for SignClient. Without a LogServerId in the player's config, the default
        /// log server path from the logging configuration monitor is cut down to the text after the
        /// "|Computers|" marker, up to and including the first ")". For example,
        /// "...|Computers|HOST (x)|..." gives "HOST (x)". Otherwise the configured id is returned.
        /// </summary>
        public string LogServer
        {
            get
            {
                if (ApplicationId != KnownMoxieFullTrustApps.KnownMoxieApp.SignClient)
                {
                    return String.Empty; 
                }
                //player doesn't have a defined log server check for the default
                if (_clientConfigInternal == null || string.IsNullOrEmpty(_clientConfigInternal.LogServerId))
                {
	                if (Connection.LoggingConfigurationMonitor != null)
	                {
		                IClientLogServerConfiguration logConfig = Connection.LoggingConfigurationMonitor.CurrentClientLoggingAgentConfiguration;
		                if (logConfig != null)
		                {
			                var path = logConfig.DefaultLogServerPath;

			                if (string.IsNullOrEmpty(path))
			                {
				                return String.Empty;
			                }
			                // 11 is the length of "|Computers|", so the cut starts just after the
			                // marker.
			                path = path.Substring(path.IndexOf("|Computers|") + 11);
			                path = path.Substring(0, path.IndexOf(")") + 1);
			                return path;
		                }
	                }
                }
                //player has a log server defined so show the log server path
                if (_clientConfigInternal != null)
                {
                    return _clientConfigInternal.LogServerId;
                }
                return String.Empty;
            }
            set
            {
                if (_clientConfigInternal != null && _clientConfigInternal.LogServerId != value)
                {
                    _clientConfigInternal.LogServerId = value;
                    // The config path is looked up from the id, and clearing the id clears the
                    // path too; the change is then pushed to the store.
                    _clientConfigInternal.LogServerConfigPath = !String.IsNullOrEmpty(value) ? LogServersHelper.GetLogServerPath(value) : String.Empty;
                    SignalClientConfigWasModified();
                    NotifyPropertyChanged("LogServer");
                }
            }
        }


		readonly BackboneConnection _connection;
        IApplicationIdentifier _application;
        /// <summary>
        /// Parsed copy of the Settings|Config item. Config-backed properties read and write this
        /// object, and SignalClientConfigWasModified serializes it back through its Value.
        /// </summary>
        ClientConfigData _clientConfigInternal;
        BackboneData _configDataItem;
        BackboneData _connectedStateDataItem;
        BackboneData _currentAssignedDataItem;
        BackboneData _currentProgressDataItem;
        /// <summary>
        /// Parsed form of the Current Status item; it is replaced only when the item holds
        /// non-empty string text.
        /// </summary>
        CurrentStatusData _currentStatus;
        BackboneData _currentStatusDataItem;
        BackboneData _deploymentDataItem;
        BackboneData _hdFreeSpaceDataItem;
        BackboneData _hdSizeDataItem;
        BackboneData _locationDataItem;
	    BackboneData _nameDataItem;
	    BackboneData _playerIdDataItem;
        BackboneData _playerVersionDataItem;

        /// <summary>
        /// Holds every search subscription and item event hook, so that Dispose releases them
        /// together; GetApplicationProperties creates it anew.
        /// </summary>
        CompositeDisposable _propertySearch;
        private IScheduler _scheduler;
        private string _lastConnected = "Unknown";

        /// <summary>
        /// Items reported so far. Reaching _propertyTotal triggers hooking, and a deleted item
        /// lowers it so that finding the item again brings the count back to the total.
        /// </summary>
        int _subscribeCount;
        /// <summary>
        /// Found items waiting to be hooked: the data item, its locator, the property name used for
        /// notifications and the setter that stores it in its field.
        /// </summary>
        List<Tuple<BackboneData, string, string, Action<BackboneData>>> _subscribeList;
		/// <summary>
		/// Last dedicated datapipe code taken from the status; a code of 2 is reported unchanged
		/// even when the player reads as disconnected.
		/// </summary>
		private int _dedicatedDatapipeConnection;
	    private string _logServer;

	    /// <summary>
	    /// Only sets identity and starts a delayed search, so data-backed properties stay empty or
	    /// default until the timer fires after ms milliseconds and items arrive. It must run on a
	    /// thread with a Dispatcher, since the scheduler and the startup timer both use the current
	    /// one.
	    /// </summary>
	    public MoxieFolderItem(BackboneDataFolder folder, BackboneConnection connection, KnownMoxieFullTrustApps.KnownMoxieApp appType, ulong syncCount, int ms)
        {
            _scheduler = new DispatcherScheduler(Dispatcher.CurrentDispatcher);

            Folder = folder;
            folder.PropertyChanged += folder_PropertyChanged;
            ApplicationId = appType;
			if (appType == KnownMoxieFullTrustApps.KnownMoxieApp.SignClient)
			{
				_application = LocalBackboneServer.GetApplicationIdentifier(folder);
				FriendlyName = Properties.Resources.Initializing;
			}
			else
			{
				FriendlyName = folder.Name;
				NotifyPropertyChanged("Name");
			}
            _connection = connection;

            // Tokens are taken by position: index 1 is the forest, 2 the domain and 4 the
            // computer. A shorter path leaves the missing parts empty.
            var tokens = LocatorTokenizer.Parse(folder.Pointer.Path);
            Forest = tokens.Count > 1 ? tokens[1].Name : string.Empty;
            Domain = tokens.Count > 2 ? tokens[2].Name : string.Empty;
            Computer = tokens.Count > 4 ? tokens[4].Name : string.Empty;
            StartInitialization(ms);
        }

        /// <summary>
        /// Detaches the folder handler and releases all search subscriptions and item hooks held in
        /// _propertySearch.
        /// </summary>
        public void Dispose()
        {
            if (Folder != null)
            {
                Folder.PropertyChanged -= folder_PropertyChanged;
            }

            if (_propertySearch != null)
            {
                _propertySearch.Dispose();
            }
        }

        public void DoLanguageChanged()
        {
        }

        public void MonitorCommand(bool on)
        {
	        // Sends ScreenOn (11) or ScreenOff (12) with an empty argument.
	        if (on)
	        {
				_connection.SendCommand(_application, (int)PlayerCommands.ScreenOn, "");
		        return;
	        }
			_connection.SendCommand(_application, (int)PlayerCommands.ScreenOff, "");
        }

        public void NotifyConnectionState()
        {
            NotifyPropertyChanged("Connected");
        }

        /// <summary>
        /// Clears scheduled transmission, the pending assignment and the spot schedule in the
        /// config and pushes them before the purge command is sent. If the config item has not been
        /// found, Config is a new throwaway instance and none of this reaches the store, but the
        /// command is still sent.
        /// </summary>
        public void PurgeCache()
        {
            if (Config != null)
            {
                Config.UseScheduledTransmission = false;
                Config.TransmissionAssignedPath = string.Empty;
                Config.SpotSchedule = string.Empty;
                SignalClientConfigWasModified();
            }
            _connection.SendCommand(_application, (int)PlayerCommands.PurgeCache, "");
        }

        /// <summary>
        /// Re-raises Connected so that bindings read the current state again through
        /// GetConnectedState.
        /// </summary>
        public void ResetConnectionState()
        {
            if (_connectedStateDataItem != null)
            {
                String.Compare((string)_connectedStateDataItem.Value, "True", StringComparison.OrdinalIgnoreCase);
            }
            NotifyConnectionState();
        }

        public void Restart()
        {
            _connection.SendCommand(_application, (int)PlayerCommands.PlayerRestart, "");
        }

        /// <summary>
        /// Sends RunTask with the restart script text from resources; nothing is sent when that
        /// resource is empty.
        /// </summary>
        public void RebootComputer()
        {
			if (!string.IsNullOrEmpty(Properties.Resources.RestartPlayerComputerScript))
            {
				_connection.SendCommand(_application, (int)PlayerCommands.RunTask, Properties.Resources.RestartPlayerComputerScript);
            }
        }

        /// <summary>
        /// Call this when you know the client config data is different than what is in the data store.
        ///  This method will modify the data item and cause it to push the updates to the DS. 
        /// Will cause PropertyChanged event to be fired for various properties.
        /// </summary>
        public void SignalClientConfigWasModified()
        {
	        // Writes only when the serialized config differs from the stored text, ignoring case,
	        // so repeated calls without changes cause no store write and no notifications.
	        // Precondition: whenever the config item exists, _clientConfigInternal must be
	        // non-null.
	        if (_configDataItem != null && String.Compare((string) _configDataItem.Value, _clientConfigInternal.Value, StringComparison.OrdinalIgnoreCase) != 0)
	        {
		        _configDataItem.Value = _clientConfigInternal.Value;
		        NotifyClientConfigPropertiesChanged();
	        }
        }

        /// <summary>
        /// Lookup by property name for callers that work with names rather than bindings. Bools
        /// come back as "True" or "False" and ports in invariant culture, so 8080 gives "8080"; a
        /// name not listed returns false with a null value.
        /// </summary>
        public bool TryGetValue(string itemToFind, out string value)
        {
            switch (itemToFind)
            {
                case "Connected":
                    value = Connected;
                    break;
                case "Name":
                    value = Name;
                    break;
                case "Version":
                    value = Version;
                    break;
                case "ApplicationId":
                    value = ApplicationId.ToString();
                    break;
                case "CurrentStatus":
                    value = CurrentStatus;
                    break;
                case "CurrentProgress":
                    value = CurrentProgress;
                    break;
                case "InstallPath":
                    value = InstallPath;
                    break;
                case "HardDriveFreeSpace":
                    value = HardDriveFreeSpace;
                    break;
                case "HardDriveTotalSize":
                    value = HardDriveTotalSize;
                    break;
                case "Computer":
                    value = Computer;
                    break;
                case "Domain":
                    value = Domain;
                    break;
                case "Forest":
                    value = Forest;
                    break;
                case "PlayerID":
                    value = PlayerID;
                    break;
                case "Locator":
                    value = Locator;
                    break;
                case "ClientIdentifier":
                    value = ClientIdentifier;
                    break;
                case "UseDataPipeLocalData":
                    value = UseDataPipeLocalData.ToString();
                    break;
                case "PrimaryDataPipeServerIp":
                    value = PrimaryDataPipeServerIp;
                    break;
                case "PrimaryDataPipePort":
                    value = PrimaryDataPipePort.ToString(CultureInfo.InvariantCulture);
                    break;
                case "UseSecondaryDataPipeServer":
                    value = UseSecondaryDataPipeServer.ToString();
                    break;
                case "SecondaryDataPipeServerIp":
                    value = SecondaryDataPipeServerIp;
                    break;
                case "SecondaryDataPipePort":
                    value = SecondaryDataPipePort.ToString(CultureInfo.InvariantCulture);
                    break;
                case "LocalDataStatus":
                    value = LocalDataStatus;
                    break;
                case "LocalDataConnectedStatus":
                    value = LocalDataConnectedStatus;
                    break;
                case "DedicatedDatapipeConnection":
                    value = DedicatedDatapipeConnection;
                    break;
                case "TransmissionSchedule":
                    value = TransmissionSchedule;
                    break;
                case "LogServer":
                    value = LogServer;
                    break;
                default:
                    value = null;
                    return false;
            }
            return true;
        }

	    /// <summary>
	    /// A null, empty or whitespace-only source yields an empty SecureString; otherwise each
	    /// character is appended in order.
	    /// </summary>
	    static SecureString ToSecureStringInternal(string source)
		{
			if (string.IsNullOrWhiteSpace(source))
			{
				return new SecureString();
			}
			var result = new SecureString();
			foreach (var c in source.ToCharArray())
			{
				result.AppendChar(c);
			}
			return result;
		}

        /// <summary>
        /// Rebuilds the whole config from the item text whenever it holds a value; a null value
        /// keeps the previous config object.
        /// </summary>
        void ConfigDataItemChanged()
        {
	        if (_configDataItem != null && _configDataItem.Value != null)
	        {
		        Config = new ClientConfigData((string)_configDataItem.Value);
		        NotifyClientConfigPropertiesChanged();
	        }
        }

        void ConnectedStateChanged()
        {
	        NotifyConnectionState();
            System.Diagnostics.Trace.WriteLine($@"System Manager -> {Name}: Connection State changed [{GetConnectedState()}]");
        }

        /// <summary>
        /// Empty or non-string status text keeps the previous parsed status, but the dependent
        /// notifications are raised in every case.
        /// </summary>
        void CurrentStatusDataItemChanged()
        {
			if (_currentStatusDataItem != null && _currentStatusDataItem.Value != null)
	        {
		        string statusData = _currentStatusDataItem.Value as string;
		        if (!string.IsNullOrEmpty(statusData))
		        {
			        _currentStatus = new CurrentStatusData(statusData);
			        _dedicatedDatapipeConnection = _currentStatus.DedicatedDataPipeConnectionStatus;
		        }
	        }
            NotifyCurrentStatusChanged();
        }

        /// <summary>
        /// Routes a value change from HookUpEvent by the property name registered in
        /// SetupItemSubscription. Connected returns early because ConnectedStateChanged already
        /// raises its notification. CurrentStatus is reparsed only for string values, Config is
        /// reparsed, and every name other than Connected then raises a change under that name.
        /// </summary>
        void DataItemValueChanged(string propertyName, object value)
        {
	        if (propertyName == "Connected")
			{
				ConnectedStateChanged();
				return;
	        }
	        else if (propertyName == "CurrentStatus")
			{
				if (value is string)
				{
					CurrentStatusDataItemChanged();
				}
	        }
	        else if (propertyName == "Config")
	        {
		        ConfigDataItemChanged();
	        }
			if (!String.IsNullOrEmpty(propertyName))
			{
				NotifyPropertyChanged(propertyName);
			}
        }

        /// <summary>
        /// Passes on only the first item; if none arrives within PropertySearchTimeout, the action
        /// receives a single null instead.
        /// </summary>
        IDisposable FindProperty(
            IObservable<BackboneData> firstLocation, Action<BackboneData> action)
        {
            //subscribe once and take it
            return firstLocation.Take(1).Timeout(PropertySearchTimeout, Observable.Return((BackboneData)null)).Subscribe(action);
        }

        void folder_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Builds the child paths to resolve under the folder path and sets _propertyTotal to their
        /// count. SignClient searches 12: Location, nine SignClient-only paths, Current Status and
        /// Connected. Other types search 5: Location, Name, Version, Current Status and Connected.
        /// The counters and the subscription container are reset first.
        /// </summary>
        void GetApplicationProperties(string path)
        {
            _propertySearch = new CompositeDisposable();
            _subscribeList = new List<Tuple<BackboneData, string, string, Action<BackboneData>>>();
            _subscribeCount = 0;
            var pathsBeingSearched = new List<string> { path + "|Data|Location" };

            if(ApplicationId==KnownMoxieFullTrustApps.KnownMoxieApp.SignClient)
            {
                _propertyTotal = 12;
                pathsBeingSearched.Add(path + "|Settings|Deployments");
                pathsBeingSearched.Add(path + "|Data|Hard Drive|Free Space");
                pathsBeingSearched.Add(path + "|Data|Hard Drive|Total Size");
                pathsBeingSearched.Add(path + "|Data|Current Progress");
                pathsBeingSearched.Add(path + "|Settings|Current Schedule");
                pathsBeingSearched.Add(path + "|Data|Version");
                pathsBeingSearched.Add(path + "|Data|Name");
                pathsBeingSearched.Add(path + "|Data|Player ID");
                pathsBeingSearched.Add(path + "|Settings|Config");
            }
            else
            {
                _propertyTotal = 5;
                pathsBeingSearched.Add(path + "|Data|Name");
                pathsBeingSearched.Add(path + "|Data|Version");
            }
            
            pathsBeingSearched.Add(path + "|Data|Current Status");
            pathsBeingSearched.Add(path + "|Data|Connected");
            _subscribeCount = 0;
            ProcessPointers(Connection.ResolvePointersViaBatch(pathsBeingSearched, false));
        }

	    /// <summary>
	    /// Codes are returned only while the dedicated datapipe is in use and the app is a
	    /// SignClient, Station or RestreamingClient. Examples: Connected "Unknown" gives "2";
	    /// "False" with stored code 1 gives "0"; "False" with stored 2 gives "2"; "True" with
	    /// stored 1 gives "1".
	    /// </summary>
	    string GetDedicatedDatatpipeStatus()
	    {
		    if (LocalBackboneServer.UsingDedicatedDatapipe)
		    {
				if (ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.SignClient || ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.Station || ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.RestreamingClient)
			    {
				    if (Connected.Equals("Unknown", StringComparison.CurrentCultureIgnoreCase))
				    {
					    return "2";
				    }

				    if (Connected.Equals("False", StringComparison.OrdinalIgnoreCase) && _dedicatedDatapipeConnection != 2)
				    {
					    return "0";
				    }

				    return _dedicatedDatapipeConnection.ToString();
			    }
				return string.Empty;
		    }
			return string.Empty;
	    }

        string GetConnectedState()
        {
	        // "Unknown" when there is no connection, the local server reports no data server
	        // connection, or the Connected item is missing or holds null; otherwise the item's
	        // value text.
	        return Connection == null || !Connection.LocalServer.IsDataServerConnected || _connectedStateDataItem == null || _connectedStateDataItem.Value == null ? ConnectedState.Unknown.ToString() : _connectedStateDataItem.Value.ToString();
        }

        /// <summary>
        /// A request that yields nothing within DsRequestTimeout becomes null. Sequence is given
        /// the null test and PropertySearchInterval, then nulls are filtered out and only the first
        /// real item is passed on.
        /// </summary>
        IObservable<BackboneData> GetData(string propertyPath)
        {
            // keep sampling until it's there, but only if it's not there yet and 
            //   for a relatively long time (because we'll find it eventually, 
            //   or know it's not there yet eventually)
            return _connection.GetDataFromPath(propertyPath).Timeout(DsRequestTimeout, Observable.Return((BackboneData)null))
                              .Sequence(d => d == null, PropertySearchInterval).Where(d => d != null).Take(1);
        }

		/// <summary>
		/// For text containing "UTC", the part before it is parsed as a yyyy-MM-dd HH:mm:ss UTC
		/// time and, with AssumeUniversal and no AdjustToUniversal, comes back as local time. The
		/// text from four characters after "UTC" (the marker plus one separator) follows it, so
		/// "&lt;timestamp&gt; UTC Downloading" becomes "&lt;local time&gt; Downloading". Text
		/// without "UTC" is returned unchanged.
		/// </summary>
		string GetLocalStatusTimeValue(string statusStr)
		{
			if (statusStr.Contains("UTC"))
			{
				var timeStr = statusStr.Substring(0, statusStr.IndexOf("UTC")).Trim();
				var time = DateTime.UtcNow;
				string localTime;
				try
				{
					DateTime.TryParseExact(timeStr, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out time);
					// If nothing follows "UTC", the Substring start passes the end of the string;
					// the exception is caught and the raw text is returned.
					localTime = $"{time} {statusStr.Substring(statusStr.IndexOf("UTC") + 4)}";
				}
				catch (Exception)
				{
					// ignored
					localTime = statusStr;
				}
				return localTime;
			}
			return statusStr;
		}

		/// <summary>
		/// Same parsing as GetLocalStatusTimeValue, but the local time is rendered in the fixed
		/// sortable format instead of the culture default.
		/// </summary>
		string GetSortableProgessValue(string statusStr)
		{
			if (statusStr.Contains("UTC"))
			{
				var timeStr = statusStr.Substring(0, statusStr.IndexOf("UTC")).Trim();
				var time = DateTime.UtcNow;
				string localTime;
				try
				{
					DateTime.TryParseExact(timeStr, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out time);
					localTime = $"{time.ToString("yyyy-MM-dd HH:mm:ss")} {statusStr.Substring(statusStr.IndexOf("UTC") + 4)}";
				}
				catch (Exception)
				{
					// ignored
					localTime = statusStr;
				}
				return localTime;
			}
			return statusStr;
		}
        /// <summary>
        /// Yields the named system metadata field once, or an observable that never produces a
        /// value when the field is absent.
        /// </summary>
        IObservable<BackboneData> GetMetadata(string name)
        {
            MetaDataField metaData;
            return Folder.SystemMetadata.TryGetValue(name, out metaData) ? Observable.Return((BackboneData)metaData) : Observable.Never<BackboneData>();
        }

        /// <summary>
        /// Starts a single-item search. Its callback first stores the result, which is null when
        /// nothing was found in time and then clears the field, and then records it through
        /// UpdateDataItem, like an item from the initial batch.
        /// </summary>
        void GetProperty(string locator, string propertyName, Action<BackboneData> updateProperty)
        {
            _propertySearch.Add(FindProperty(GetData(locator), dataItem =>
			{
				updateProperty(dataItem);
				UpdateDataItem(dataItem, locator, propertyName, updateProperty);
			}));
        }

        /// <summary>
        /// Reads int or double values as int, truncating doubles toward zero (3.9 gives 3); null
        /// items and other data types give 0.
        /// </summary>
        static int GetSafeIntValue(BackboneData dataItem)
        {
            if (dataItem != null)
            {
                if (dataItem.DataType == BackboneDataType.IntegerDataType)
                {
                    return (int)dataItem.Value;
                }
                if (dataItem.DataType == BackboneDataType.DoubleDataType)
                {
                    return (int)(double)dataItem.Value;
                }
            }
            return 0;
        }

        bool GetScriptTaskEnabledIndidicator()
        {
	        return Config == null ? false : Config.ScriptTaskExecutionEnabled;
        }

        /// <summary>
        /// Value changes go to DataItemValueChanged under the registered name. IsDeleted lowers the
        /// count and, after three seconds at Render priority, searches the same locator again
        /// through GetProperty. Any other property change just raises the registered name.
        /// </summary>
        void HookUpEvent(Tuple<BackboneData, string, string, Action<BackboneData>> tuple)
        {
            _propertySearch.Add(Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>
                (h => tuple.Item1.PropertyChanged += h, h => tuple.Item1.PropertyChanged -= h).Subscribe(e =>
				{
	                if (e.EventArgs.PropertyName == "Value")
	                {
		                DataItemValueChanged(tuple.Item3, tuple.Item1.Value);
	                }
	                else if (e.EventArgs.PropertyName == "IsDeleted")
					{
						// Example with a total of 12: a deletion drops the count to 11, and the
						// item's re-discovery brings it back to 12, which hooks just that item,
						// because the pending list was cleared earlier.
						_subscribeCount--;
						DispatcherThreadOperation.DelayedBeginInvoke(TimeSpan.FromSeconds(3), new Action<Tuple<BackboneData, string, string, Action<BackboneData>>>(t => GetProperty(t.Item2, t.Item3, t.Item4)), DispatcherPriority.Render, tuple);
	                }
					else if (!string.IsNullOrEmpty(tuple.Item3))
					{
						NotifyPropertyChanged(tuple.Item3);
					}
				}));
        }

        /// <summary>
        /// Raises every property derived from the parsed status together, so bindings re-read all
        /// of them.
        /// </summary>
        void NotifyCurrentStatusChanged()
        {
            NotifyPropertyChanged("CurrentStatus");
            NotifyPropertyChanged("LocalDataConnectedStatus");
            NotifyPropertyChanged("LocalDataStatus");
            NotifyPropertyChanged("Connected");
            NotifyPropertyChanged("DedicatedDatapipeConnection");
        }

        /// <summary>
        /// Raises each name tied to config-derived values after the config object changes or is
        /// written back.
        /// </summary>
        void NotifyClientConfigPropertiesChanged()
        {
			NotifyPropertyChanged("ScriptTaskExecutionEnabled");
            NotifyPropertyChanged("ClientIdentifier");
            NotifyPropertyChanged("PrimaryDataPipeServerIp");
            NotifyPropertyChanged("PrimaryDataPipePort");
            NotifyPropertyChanged("SecondaryDataPipeServerIp");
            NotifyPropertyChanged("SecondaryDataPipePort");
            NotifyPropertyChanged("UseDataPipeLocalDataInfo");
            NotifyPropertyChanged("UseSecondaryDataPipeServer");
            NotifyPropertyChanged("TransmissionSchedulePath");
            NotifyPropertyChanged("PendingAssignment");
            NotifyPropertyChanged("PendingTransmission");
            NotifyPropertyChanged("SpotContentSchedulePath");
            NotifyPropertyChanged("SpotContentInterrupt");
            NotifyPropertyChanged("LogServerConfig");
            NotifyPropertyChanged("LogServer");
            NotifyPropertyChanged("DisconnectedWaterMark");
        }

        // Create the OnPropertyChanged method to raise the event
        void NotifyPropertyChanged(string property)
        {
	        // Copying the delegate to a local means a handler removed on another thread between
	        // the check and the call cannot cause a null invocation.
	        var handler = PropertyChanged;
	        if (handler != null)
	        {
		        handler(this, new PropertyChangedEventArgs(property));
	        }
        }


		/// <summary>
		/// Batch resolution can return pointers that are not yet resolved; these are set up only
		/// once their PointerResolved event reports success.
		/// </summary>
		void ProcessPointers(IEnumerable<BackboneDataPointer> pointers)
		{
			foreach (var dataItemPointer in pointers)
			{
				if (dataItemPointer.IsValid)
				{
					SetupItemSubscription(dataItemPointer);
				}
				else
				{
					dataItemPointer.PointerResolved += PlayerItemPointer_PointerResolved;
				}
			}
		}

        private void PlayerItemPointer_PointerResolved(object sender, PointerResolvedEventArgs e)
        {
	        if (!(sender is BackboneDataPointer itemPointer)) return;
			if (e.Successful)
			{
				// The handler is removed only after a successful resolution, so a failed attempt
				// leaves it attached for a later one.
				itemPointer.PointerResolved -= PlayerItemPointer_PointerResolved;
				SetupItemSubscription(itemPointer);
			}
		}

        void SetScriptTaskEnabledIndidicator(bool indicator)
        {
            // Changes only the in-memory flag, and only when the config item exists; nothing is
            // pushed to the store here.
            if (_configDataItem != null)
            {
				if (_clientConfigInternal.ScriptTaskExecutionEnabled != indicator)
				{
					Config.ScriptTaskExecutionEnabled = indicator;
				}
            }
        }

		/// <summary>
		/// Matches the pointer text against path fragments in the order below, where the first
		/// match wins, and records the item under the property name used for its notifications.
		/// Pointers that do not give a BackboneDataItem are left without being recorded or counted.
		/// </summary>
		void SetupItemSubscription(BackboneDataPointer pointer)
        {
			var dataItem = Connection[pointer] as BackboneDataItem;
            if (dataItem == null)
            {
	            return;
            }
            if (pointer.ToString().Contains("|Data|Current Progress"))
			{
				UpdateDataItem(dataItem, ((BackboneData)dataItem).Pointer.ToString(), "CurrentProgress", d => _currentProgressDataItem = d);
	        }
			else if (pointer.ToString().Contains("|Settings|Deployments"))
            {
				UpdateDataItem(dataItem, ((BackboneData)dataItem).Pointer.ToString(), "Deployments", d => _deploymentDataItem = d);
            }
	        else if (pointer.ToString().Contains("|Data|Hard Drive|Free Space"))
			{
				UpdateDataItem(dataItem, ((BackboneData)dataItem).Pointer.ToString(), "HardDriveFreeSpace", d => _hdFreeSpaceDataItem = d);
	        }
	        else if (pointer.ToString().Contains("|Data|Hard Drive|Total Size"))
			{
				UpdateDataItem(dataItem, ((BackboneData)dataItem).Pointer.ToString(), "HardDriveTotalSize", d => _hdSizeDataItem = d);
	        }
	        else if (pointer.ToString().Contains("|Data|Version"))
			{
				UpdateDataItem(dataItem, ((BackboneData)dataItem).Pointer.ToString(), "Version", d => _playerVersionDataItem = d);
	        }
			else if (pointer.ToString().Contains("|Data|Location"))
			{
				UpdateDataItem(dataItem, ((BackboneData)dataItem).Pointer.ToString(), "InstallPath", d => _locationDataItem = d);
			}
			else if (pointer.ToString().Contains("|Data|Current Status"))
			{
				UpdateDataItem(dataItem, ((BackboneData)dataItem).Pointer.ToString(), "CurrentStatus", d => _currentStatusDataItem = d);
				// Parses the status at once, so CurrentStatus has content before any value change
				// arrives.
				CurrentStatusDataItemChanged();
			}
			else if (pointer.ToString().Contains("|Settings|Current Schedule"))
			{
				UpdateDataItem(dataItem, ((BackboneData) dataItem).Pointer.ToString(), "CurrentSchedule", d => _currentAssignedDataItem = d);
			}
			else if (pointer.ToString().Contains("|Data|Connected"))
			{
				UpdateDataItem(dataItem, ((BackboneData) dataItem).Pointer.ToString(), "Connected", d => _connectedStateDataItem = d);
				// Makes the Connected item's first value visible to bindings immediately.
				NotifyConnectionState();
			}
			else if (pointer.ToString().Contains("|Data|Version"))
			{
				UpdateDataItem(dataItem, ((BackboneData)dataItem).Pointer.ToString(), "Version", d => _playerVersionDataItem = d);
			}
			else if (pointer.ToString().Contains("|Data|Name"))
			{
				UpdateDataItem(dataItem, ((BackboneData)dataItem).Pointer.ToString(), "Name", d => _nameDataItem = d);
			}
			else if (pointer.ToString().Contains("|Data|Player ID"))
			{
				UpdateDataItem(dataItem, ((BackboneData)dataItem).Pointer.ToString(), "PlayerID", d => _playerIdDataItem = d);
			}
			else if (pointer.ToString().Contains("|Settings|Config"))
			{
				UpdateDataItem(dataItem, ((BackboneData)dataItem).Pointer.ToString(), "Config", d => _configDataItem = d);
				// Parses the config at once, so config-backed properties have content before any
				// value change arrives.
				ConfigDataItemChanged();
			}
		}

		/// <summary>
		/// Stores a found item through its setter and queues it for hooking. A null item, which
		/// comes from a timed-out GetProperty search, is still counted.
		/// </summary>
		void UpdateDataItem(BackboneData dataItem, string locator, string propertyName, Action<BackboneData> updateProperty)
		{
			if (dataItem != null)
			{
				updateProperty(dataItem);
				Tuple<BackboneData, string, string, Action<BackboneData>> newTuple = new Tuple<BackboneData, string, string, Action<BackboneData>>(dataItem, locator, propertyName, updateProperty);
				_subscribeList.Add(newTuple);
				if (!string.IsNullOrEmpty(propertyName))
				{
					NotifyPropertyChanged(propertyName);
				}
			}
			_subscribeCount++;
			// Hooks are installed only after all expected items have reported; for example, a
			// SignClient hooks nothing until its twelfth item arrives.
			if (_subscribeCount >= _propertyTotal)
			{
				//Now that everyone is there, listen for value changes
				foreach (var item in _subscribeList)
				{
					HookUpEvent(item);
				}
				// Cleared so that an item found again later is hooked on its own instead of
				// hooking earlier items a second time.
				_subscribeList.Clear();
			}
		}

		/// <summary>
		/// Delays the property search by ms milliseconds on the current dispatcher, after
		/// construction has returned.
		/// </summary>
		void StartInitialization(int ms)
		{
			// ReSharper disable once UseObjectOrCollectionInitializer   // do use even though resharper says so
			var startUpTimer = new DispatcherTimer();
			startUpTimer.Tick += GetPropertiesNow;
			startUpTimer.Interval = TimeSpan.FromMilliseconds(ms);
			startUpTimer.Start();
		}

		/// <summary>
		/// Runs once: the timer is stopped and unhooked on its first tick, then the search starts
		/// from the folder pointer's text, and ApplicationId is announced.
		/// </summary>
		void GetPropertiesNow(object sender, EventArgs e)
		{
			if (sender is DispatcherTimer startupTimer)
			{
				startupTimer.Stop();
				startupTimer.Tick -= GetPropertiesNow;
				startupTimer = null;
			}
			GetApplicationProperties(Folder.Pointer.ToString());
			NotifyPropertyChanged("ApplicationId");
		}
    }
}
