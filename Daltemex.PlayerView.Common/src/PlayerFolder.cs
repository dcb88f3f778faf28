#define TRACE

using Daltemex.Configuration;
using Daltemex.Controls;
using Daltemex.Data;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.Serialization;
using Daltemex.Tasks.Common;
using Daltemex.Threading;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Xml.Serialization;
using XmlSerializer = System.Xml.Serialization.XmlSerializer;

namespace Daltemex.PlayerView.Common
{
    #region Wrappers and Reference classes

    /// <summary>
    /// This class  provides a nice wrap of a backbone folder that should represent a player.  This class makes it easier
    /// to display columned data for multiple machines and grab notifications on when certain preferential items
    /// change.
    /// </summary>
    public sealed class PlayerFolder : ITaskAssignable, INotifyPropertyChanged, IDisposable
    {
        #region Nested Types

        /// <summary>
        /// Connection states of a player.
        /// </summary>
        private enum ConnectedState
        {
            Disconnected,

            Connected,

            Unknown
        }

        #endregion Nested Types

        #region Constants and Fields

        /// <summary>
        /// The number of properties that need to be aquired before resolving a player sync
        /// </summary>
        private const int PropertyTotal = 30;

        /// <summary>
        /// Hold Value for event ConfigurationChanged
        /// </summary>
        private EventHandler _ConfigurationChanged;

        /// <summary>
        /// Hold Value for event LocalSheetsDataChanged
        /// </summary>
        private EventHandler _LocalSheetsDataChanged;

        /// <summary>
        /// Hold Value for event PlayerItemsComplete
        /// </summary>
        private EventHandler _PlayerItemsComplete;

        /// <summary>
        /// Hold Value for event PropertyChanged
        /// </summary>
        private PropertyChangedEventHandler _PropertyChanged;

        /// <summary>
        /// Hold value for event ReloadLocalSheetsData
        /// </summary>
        private EventHandler _ReloadLocalSheetsData;

        /// <summary>
        /// Hold Value for event ThumbnailChanged
        /// </summary>
        private EventHandler _ThumbnailChanged;

        /// <summary>
        /// A Connection object to faciliate communication with the Backbone framework
        /// </summary>
        private readonly BackboneConnection _connection;

        /// <summary>
        /// This field is the timeout period for data getting search attempts.  An attempt to grab a
        /// non-existent data item will fail and attempt again after the timeout elapses.
        /// </summary>
        private static readonly TimeSpan _dsRequestTimeout = TimeSpan.FromMinutes(15);

        /// <summary>
        /// This time span sets the interval between each preview request for updated playback information. Lower timespan
        /// values provide a more frequest update of the playback contents.
        /// </summary>
        private static readonly TimeSpan _previewCommandFrequency = TimeSpan.FromSeconds(10);

        /// <summary>
        /// This timespan determines how frequent to attempt a property.
        /// </summary>
        private static readonly TimeSpan _propertySearchInterval = TimeSpan.FromSeconds(10);

        /// <summary>
        /// This timespan determines how long the folder attempts to find all of its properties before giving up.
        /// </summary>
        private static readonly TimeSpan _propertySearchTimeout = TimeSpan.FromMinutes(10);

        /// <summary>
        /// This field is related to application communication and allows backbone items to be sent to the player.
        /// </summary>
        private readonly IApplicationIdentifier _playerApplication;

        /// <summary>
        /// Field used to store missing content information grab from log report send back from the player.
        /// </summary>
        private readonly ObservableCollection<string> _missingContentItems = new ObservableCollection<string>();

        /// <summary>
        /// Field used to store script log items grabbed from the poplog.
        /// </summary>
        private readonly ObservableCollection<string> _playerScriptLogItems = new ObservableCollection<string>();

        /// <summary>
        /// Field used to store Proof of Play items received from the player.
        /// </summary>
        private readonly ObservableCollection<string> _poPStatsItems = new ObservableCollection<string>();

        /// <summary>
        /// Uniformly scheduled scheduler for task that need to occur on a timely basis.
        /// </summary>
        private readonly IScheduler _scheduler;

        /// <summary>
        /// Contains a list of content log messages gathered during the playback process.
        /// </summary>
        private readonly ObservableCollection<string> _transmissionLogItems = new ObservableCollection<string>();

        /// <summary>
        /// Preview scale dictates the scale of the screen capture sent back to the player.
        /// </summary>
        private double _previewScale = 0.5;

        /// <summary>
        /// Hold the internal value for PlayerFolder.
        /// </summary>
        private ClientConfigData _clientConfigInternal;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private BackboneData _columnOffsetDataItem;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private BackboneData _configDataItem;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private BackboneData _connectedStateDataItem;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private BackboneData _currentAssignmentDataItem;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private BackboneData _currentProgressDataItem;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private ObservableCollection<string> _currentStatistics;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private CurrentStatusData _currentStatusData;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private BackboneData _currentStatusDataItem;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private int _dedicatedDatapipeConnection;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private BackboneData _deploymentDataItem;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private BackboneData _diagnosticUpdateDelayDataItem;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private List<CheckableItem> _filteredTasks;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private BackboneData _hdFreeSpaceDataItem;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private BackboneData _hdSizeDataItem;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private BackboneData _heightDataItem;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private BackboneData _isLoggingDataItem;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private BackboneData _isMonitorDataItem;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private BackboneData _leftDataItem;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private string _localDataSource;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private BackboneData _locationDataItem;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private BackboneData _logDataItem;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private DispatcherTimer _logUpdateTimer;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private BackboneData _nameDataItem;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private BackboneData _playerMouseCursorItem;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private string _playerScriptLogsXMLString;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private BackboneData _playerVersionDataItem;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private BackboneData _playerWindowLockDataItem;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private BackboneDataItem _previewDataItem;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private bool _previewing;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private IDisposable _previewingLocalDataOperation;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private IDisposable _previewingOperation;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private IDisposable _previewingTransmissionOperation;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private CompositeDisposable _propertySearch;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private BackboneData _rowOffsetDataItem;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private CurrentStatusData _scriptStatus;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private BackboneData _scriptStatusDataItem;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private BackboneData _sheetOffsetDataItem;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private SpotContentInterruptConverter _spotConverter;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private int _subscribeCount;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private List<Tuple<BackboneData, string, string, Action<BackboneData>>> _subscribeList;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private BackboneData _syncParentItem;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private BackboneData _syncPortItem;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private BackboneData _syncStateItem;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private BackboneData _topDataItem;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private TransmissionSchedule _transmissionSchedule;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private BackboneData _widthDataItem;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private BackboneData _windowStateDataItem;

        /// <summary>
        /// Holds the value for the data items
        /// </summary>
        private BackboneData _windowStyleDataItem;

        #endregion Constants and Fields

        #region Constructors and Destructors


        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public PlayerFolder(BackboneDataFolder folder, BackboneConnection connection, ulong syncCount, bool restrictedScriptLogView, int ms)
        {
            this._filteredTasks = new List<CheckableItem>();
            this.RestrictedScriptLogView = restrictedScriptLogView;
            this._currentStatistics = this._transmissionLogItems;

            // Grab a uniform scheduler for each player to use.
            this._scheduler = new DispatcherScheduler(Dispatcher.CurrentDispatcher);

            this.Folder = folder;
            folder.PropertyChanged += this.folder_PropertyChanged;
            this._playerApplication = LocalBackboneServer.GetApplicationIdentifier(folder);

            // Specify the connection to use for backbone communication.
            this._connection = connection;

            // Grab the locator string and pull out some pertinent pieces of data.
            LocatorTokenCollection folderTokens = LocatorTokenizer.Parse(this.Folder.Pointer.Path);
            // The token positions follow the folder path layout: index 1 is the forest, 2 the
            // domain and 4 the computer. A shorter path leaves those parts empty.
            this.Forest = (folderTokens.Count > 1) ? folderTokens[1].Name : string.Empty;
            this.Domain = (folderTokens.Count > 2) ? folderTokens[2].Name : string.Empty;
            this.Computer = (folderTokens.Count > 4) ? folderTokens[4].Name : string.Empty;

            // The property search does not start in the constructor but after ms milliseconds on
            // the dispatcher. This lets callers spread out the start-up of many players.
            this.StartInitialization(ms);
        }

        #endregion Constructors and Destructors

        #region Events

        /// <summary>
        /// Raised when config is changed
        /// </summary>
        public event EventHandler ConfigurationChanged
        {
            //  Based on implementation description of: http://msdn.microsoft.com/en-us/library/wc5ys42k.aspx
            add
            {
                // This is a lock-free subscribe: it combines with the current list and retries the
                // compare-exchange until no other thread has swapped the field in between. The
                // same pattern is used for every event below.
                EventHandler handler2;
                EventHandler eventHandler = this._ConfigurationChanged;
                do
                {
                    handler2 = eventHandler;
                    EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                    eventHandler = Interlocked.CompareExchange(ref this._ConfigurationChanged, handler3, handler2);
                }
                while ((object)eventHandler != (object)handler2);
            }
            //  Based on implementation description of: http://msdn.microsoft.com/en-us/library/wc5ys42k.aspx
            remove
            {
                EventHandler handler2;
                EventHandler eventHandler = this._ConfigurationChanged;
                do
                {
                    handler2 = eventHandler;
                    EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                    eventHandler = Interlocked.CompareExchange(ref this._ConfigurationChanged, handler3, handler2);
                }
                while ((object)eventHandler != (object)handler2);
            }
        }

        /// <summary>
        /// Raised when the local sheets data is changed
        /// </summary>
        public event EventHandler LocalSheetsDataChanged
        {
            //  Based on implementation description of: http://msdn.microsoft.com/en-us/library/wc5ys42k.aspx
            add
            {
                EventHandler handler2;
                EventHandler eventHandler = this._LocalSheetsDataChanged;
                do
                {
                    handler2 = eventHandler;
                    EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                    eventHandler = Interlocked.CompareExchange(ref this._LocalSheetsDataChanged, handler3, handler2);
                }
                while ((object)eventHandler != (object)handler2);
            }
            //  Based on implementation description of: http://msdn.microsoft.com/en-us/library/wc5ys42k.aspx
            remove
            {
                EventHandler handler2;
                EventHandler eventHandler = this._LocalSheetsDataChanged;
                do
                {
                    handler2 = eventHandler;
                    EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                    eventHandler = Interlocked.CompareExchange(ref this._LocalSheetsDataChanged, handler3, handler2);
                }
                while ((object)eventHandler != (object)handler2);
            }
        }

        /// <summary>
        /// Indicates to any watchers that this player has found all of its connected properties.
        /// </summary>
        public event EventHandler PlayerItemsComplete
        {
            //  Based on implementation description of: http://msdn.microsoft.com/en-us/library/wc5ys42k.aspx
            add
            {
                EventHandler handler2;
                EventHandler eventHandler = this._PlayerItemsComplete;
                do
                {
                    handler2 = eventHandler;
                    EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                    eventHandler = Interlocked.CompareExchange(ref this._PlayerItemsComplete, handler3, handler2);
                }
                while ((object)eventHandler != (object)handler2);
            }
            //  Based on implementation description of: http://msdn.microsoft.com/en-us/library/wc5ys42k.aspx
            remove
            {
                EventHandler handler2;
                EventHandler eventHandler = this._PlayerItemsComplete;
                do
                {
                    handler2 = eventHandler;
                    EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                    eventHandler = Interlocked.CompareExchange(ref this._PlayerItemsComplete, handler3, handler2);
                }
                while ((object)eventHandler != (object)handler2);
            }
        }

        /// <summary>
        /// Raised when a property (public) is changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            //  Based on implementation description of: http://msdn.microsoft.com/en-us/library/wc5ys42k.aspx
            add
            {
                PropertyChangedEventHandler handler2;
                PropertyChangedEventHandler eventHandler = this._PropertyChanged;
                do
                {
                    handler2 = eventHandler;
                    PropertyChangedEventHandler handler3 = (PropertyChangedEventHandler)Delegate.Combine(handler2, value);
                    eventHandler = Interlocked.CompareExchange(ref this._PropertyChanged, handler3, handler2);
                }
                while ((object)eventHandler != (object)handler2);
            }
            //  Based on implementation description of: http://msdn.microsoft.com/en-us/library/wc5ys42k.aspx
            remove
            {
                PropertyChangedEventHandler handler2;
                PropertyChangedEventHandler eventHandler = this._PropertyChanged;
                do
                {
                    handler2 = eventHandler;
                    PropertyChangedEventHandler handler3 = (PropertyChangedEventHandler)Delegate.Remove(handler2, value);
                    eventHandler = Interlocked.CompareExchange(ref this._PropertyChanged, handler3, handler2);
                }
                while ((object)eventHandler != (object)handler2);
            }
        }

        /// <summary>
        /// Raised when the local sheet view needs to be reloaded
        /// </summary>
        public event EventHandler ReloadLocalSheetsData
        {
            //  Based on implementation description of: http://msdn.microsoft.com/en-us/library/wc5ys42k.aspx
            add
            {
                EventHandler handler2;
                EventHandler eventHandler = this._ReloadLocalSheetsData;
                do
                {
                    handler2 = eventHandler;
                    EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                    eventHandler = Interlocked.CompareExchange(ref this._ReloadLocalSheetsData, handler3, handler2);
                }
                while ((object)eventHandler != (object)handler2);
            }
            //  Based on implementation description of: http://msdn.microsoft.com/en-us/library/wc5ys42k.aspx
            remove
            {
                EventHandler handler2;
                EventHandler eventHandler = this._ReloadLocalSheetsData;
                do
                {
                    handler2 = eventHandler;
                    EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                    eventHandler = Interlocked.CompareExchange(ref this._ReloadLocalSheetsData, handler3, handler2);
                }
                while ((object)eventHandler != (object)handler2);
            }
        }

        /// <summary>
        /// Raised when the thumbnail changed
        /// </summary>
        public event EventHandler ThumbnailChanged
        {
            //  Based on implementation description of: http://msdn.microsoft.com/en-us/library/wc5ys42k.aspx
            add
            {
                EventHandler handler2;
                EventHandler eventHandler = this._ThumbnailChanged;
                do
                {
                    handler2 = eventHandler;
                    EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                    eventHandler = Interlocked.CompareExchange(ref this._ThumbnailChanged, handler3, handler2);
                }
                while ((object)eventHandler != (object)handler2);
            }
            //  Based on implementation description of: http://msdn.microsoft.com/en-us/library/wc5ys42k.aspx
            remove
            {
                EventHandler handler2;
                EventHandler eventHandler = this._ThumbnailChanged;
                do
                {
                    handler2 = eventHandler;
                    EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                    eventHandler = Interlocked.CompareExchange(ref this._ThumbnailChanged, handler3, handler2);
                }
                while ((object)eventHandler != (object)handler2);
            }
        }

        #endregion Events

        #region Public Properties

        /// <summary>
        /// Determines if log updates are allowed. If log updates are not allowed any accumulated log updates will be
        /// parsed and displayed. No additional updates are collected while this parameter remains false. Setting this
        /// property to true will display any accumulated log updates and allow future updates as they are received.
        /// </summary>
        public bool AllowLogUpdates { get; set; }

        /// <summary>
        /// The string the player manager uses to execute a player command in a thread safe manner.  In theory, a
        /// script can execute the same command.
        /// </summary>
        public string BackboneLocator
        {
            get
            {
                return this.Folder.Pointer.FullPath;
            }
        }

        /// <summary>
        /// Gets or sets the client identifier.
        /// </summary>
        public string ClientIdentifier
        {
            get
            {
                if (this._clientConfigInternal != null && this._clientConfigInternal.ClientIdentifier != null)
                {
                    return this._clientConfigInternal.ClientIdentifier;
                }
                return String.Empty;
            }
            set
            {
                if (this._clientConfigInternal != null && this._clientConfigInternal.ClientIdentifier != value)
                {
                    this._clientConfigInternal.ClientIdentifier = value;
                    this.NotifyPropertyChanged("ClientIdentifier");
                }
            }
        }


        /// <summary>
        /// Signifies the Column Offset for the display of the player.
        /// </summary>
        public int ColumnOffset
        {
            get
            {
                return GetSafeIntValue(this._columnOffsetDataItem);
            }
            set
            {
                if (this._columnOffsetDataItem != null)
                {
                    this._columnOffsetDataItem.Value = value;
                    this.NotifyPropertyChanged("ColumnOffset");
                    this.NotifyLocalSheetReload();
                }
            }
        }

        /// <summary>
        /// Returns the Computer location of this player.
        /// </summary>
        public string Computer { get; private set; }

        /// <summary>
        /// Holds the configuration information in string form for the current player.
        /// </summary>
        public ClientConfigData Config
        {
            get
            {
                // The cached config is built once from the raw item text. Later item changes
                // replace it through ConfigDataItemChanged, not here.
                if (this._configDataItem != null && this._clientConfigInternal == null)
                {
                    this._clientConfigInternal = new ClientConfigData(this._configDataItem.Value as string);
                }

                if (this._configDataItem != null)
                {
                    return this._clientConfigInternal;
                }
                
                // Before the Config item is found, a fresh empty config is returned on each read.
                // Changes made to it are lost, and it is never null.
                return new ClientConfigData(string.Empty);
            }

            set
            {
                // The setter raises ConfigurationChanged, writes the config text back to the
                // backbone item, prunes task status and then refreshes the bound properties.
                this._clientConfigInternal = value;

                EventHandler configHandlers = this._ConfigurationChanged;

                if (configHandlers != null)
                {
                    configHandlers(this, EventArgs.Empty);
                }

                this.SignalClientConfigWasModified();
                this.DoTaskStatusCleanups(value);
                this.NotifyClientConfigPropertiesChanged();
            }
        }

        /// <summary>
        /// Returns a PlayerFolder's configuration data for each player.
        /// </summary>
        public BackboneData ConfigDataItem
        {
            get
            {
                return this._configDataItem;
            }
        }

        /// <summary>
        /// Returns a value which indicates if the player is connected to the server.
        /// </summary>
        public string Connected
        {
            get
            {
                return this.GetConnectedState();
            }

            set
            {
                if (this._connectedStateDataItem != null)
                {
                    // The trace line prints the old value first and the player name second, inside
                    // the "[From … to …]" text.
                    Trace.WriteLine(string.Format("Player Manager -> Player {0}: Connection State changed [From {1} to {2}]", this._connectedStateDataItem.Value == null ? "Unknown" : this._connectedStateDataItem.Value, this.Name, value));
                    this._connectedStateDataItem.Value = value;
                    this.NotifyConnectionState();
                    this.NotifyLocalSheetReload();
                }
            }
        }

        /// <summary>
        /// Returns the item this player is currently assigned to display.
        /// </summary>
        public string CurrentAssignment
        {
            get
            {
                if (this._currentAssignmentDataItem != null)
                {
                    return this._currentAssignmentDataItem.Value as string;
                }
                
                return string.Empty;
            }

            set
            {
                if (this._currentAssignmentDataItem != null)
                {
                    this._currentAssignmentDataItem.Value = value;
                }
                // The assignment notifications are raised even before the item is found.
                this.NotifyAssignedItem();
                this.NotifyLocalSheetReload();
            }
        }

        /// <summary>
        /// Returns a string that indicates how much longer this player will continue to display its current assignment.
        /// However, this is only to be used when considering a list-view control.
        /// </summary>
        public string CurrentProgress
        {
            get
            {
                if (this._currentProgressDataItem != null)
                {
                    // Player current progress sent as timestamp instead of timespan. Need to convert from timestamp to
                    // timespan and then to string.
                    return this.GetStatusAsString(this._currentProgressDataItem.Value as string);
                }
                
                return string.Empty;
            }

            set
            {
                this._currentProgressDataItem.Value = value;
                this.NotifyPropertyChanged("CurrentProgress");
            }
        }

        /// <summary>
        /// Gets a sortable string that indicates how much longer this player will continue to display its content.
        /// </summary>
        public string CurrentProgressSortable
        {
            get
            {
                if (this._currentProgressDataItem != null)
                {
                    // Current Progress imported from player as timestamp instead of timespan. Need to convert from
                    // timestamp to timespan to sortable timestamp that also handles time zone conversions accordingly.
                    return this.GetSortableProgessValue(this._currentProgressDataItem.Value as string);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the collection of statistic entries being displayed in the log viewer.
        /// </summary>
        /// <value>
        /// The current statistics.
        /// </value>
        public ObservableCollection<string> CurrentStatistics
        {
            get
            {
                return this._currentStatistics;
            }
        }

        /// <summary>
        /// Returns a string containing the last known player status.
        /// </summary>
        public string CurrentStatus
        {
            get
            {
                if (this._currentStatusData == null && this._currentStatusDataItem != null)
                {
                    this._currentStatusData = new CurrentStatusData(this._currentStatusDataItem.Value as string);
                }

                if (this._currentStatusDataItem != null && this._currentStatusData != null)
                {
                    return string.Format("{0} {1}", this._currentStatusData.UtcLocalTimeStamp, this._currentStatusData.Message);
                }
                else
                {
                    return string.Empty;
                }
            }

            set
            {
                if (this._currentStatusDataItem != null)
                {
                    string existingCurrentStatus = this.CurrentStatus;

                    // Determine what the status of the new data is.
                    CurrentStatusData newData = new CurrentStatusData(value);

                    string testStatus = string.Format("{0} {1}", newData.UtcLocalTimeStamp, newData.Message);
                    // The stored status is replaced when its displayed text differs, or when a
                    // task status time is later than the status timestamp. In that second case a
                    // task changed even though the headline message stayed the same.
                    if (!testStatus.Equals(existingCurrentStatus) || DateTime.Compare(newData.CurrentTasksStatus.UtcTime.ToLocalTime(), newData.UtcLocalTimeStamp) > 0)
                    {
                        this._currentStatusDataItem.Value = value;
                        this._currentStatusData = newData;

                        try
                        {
                            if (newData != null)
                            {
                                // The dedicated datapipe status comes from the newest status. If
                                // reading it throws, 2 is stored, and GetDedicatedDatapipeStatus
                                // treats 2 as a distinct state.
                                this._dedicatedDatapipeConnection = newData.DedicatedDataPipeConnectionStatus;
                            }
                        }
                        catch (Exception)
                        {
                            this._dedicatedDatapipeConnection = 2;
                        }

                        this.NotifyCurrentStatusChanged();

                        // Below 7.05 as UseScriptStatus compares it: "7.04" is below, "10.0" is
                        // not, and an empty version is below as well.
                        if (!this.UseScriptStatus)
                        {
                            //  fire ConfigurationChanged event on players below version 7.05
                            EventHandler configHandlers = this._ConfigurationChanged;

                            if (configHandlers != null)
                            {
                                configHandlers(this, EventArgs.Empty);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets a string that can be used to sort the status in ascending and descending order from a listview.
        /// </summary>
        public string CurrentStatusSortable
        {
            get
            {
                if (this._currentStatusDataItem != null && this._currentStatusData != null)
                {
                    return string.Format("{0} {1}", this._currentStatusData.UtcLocalTimeStamp.ToString("yyyy-MM-dd HH:mm:ss"), this._currentStatusData.Message);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets or sets the data server.
        /// </summary>
        public BackboneConnection DataServer
        {
            get
            {
                return this._connection;
            }
        }

        /// <summary>
        /// Determines connection status of the dedicated datapipe if there is one.
        /// </summary>
        public string DedicatedDatapipeConnection
        {
            get
            {
                return this.GetDedicatedDatapipeStatus();
            }
        }

        /// <summary>
        /// Keeps track of this player's current deployment id
        /// </summary>
        public string Deployment
        {
            get
            {
                if (this._deploymentDataItem != null)
                {
                    return this._deploymentDataItem.Value as string;
                }

                return string.Empty;
            }

            set
            {
                if (this._deploymentDataItem != null)
                {
                    this._deploymentDataItem.Value = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the diagnostic update delay timespan value.
        /// </summary>
        public TimeSpan DiagnosticUpdateDelay
        {
            get
            {
                if (this._diagnosticUpdateDelayDataItem != null)
                {
                    return (TimeSpan)this._diagnosticUpdateDelayDataItem.Value;
                }
                
                return TimeSpan.Zero;
            }
            
            set
            {
                if (this._diagnosticUpdateDelayDataItem != null)
                {
                    this._diagnosticUpdateDelayDataItem.Value = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the state of the disconnected indicator.
        /// </summary>
        /// <value>The state of the disconnected indicator.</value>
        /// <remarks>
        /// True if watermark is shown, false if not.
        /// </remarks>
        public bool DisconnectedIndicator
        {
            get
            {
                return this._clientConfigInternal != null ? this._clientConfigInternal.DisconnectedWaterMark : false;
            }

            set
            {
                if (this._clientConfigInternal != null && this._clientConfigInternal.DisconnectedWaterMark != value)
                {
                    this._clientConfigInternal.DisconnectedWaterMark = value;
                    this.SignalClientConfigWasModified();                    
                }
            }
        }

        /// <summary>
        /// Returns the Domain of this computer.
        /// </summary>
        public string Domain { get; private set; }

        /// <summary>
        /// Holds the value of the filered tasks when displaying the script log entries.
        /// </summary>
        public List<CheckableItem> FilteredTasks
        {
            get
            {
                return this._filteredTasks;
            }

            set
            {
                this._filteredTasks = value;
                // A new filter re-parses the current log right away.
                RefreshDedugLog();
            }
        }

        /// <summary>
        /// Returns the actual folder associated with this player.
        /// </summary>
        public BackboneDataFolder Folder { get; private set; }

        /// <summary>
        /// The Forest for this computer
        /// </summary>
        public string Forest { get; private set; }

        /// <summary>
        /// Returns the available free disk space of the active hard drive.
        /// </summary>
        public string HardDriveFreeSpace
        {
            get
            {
                if (this._hdFreeSpaceDataItem != null)
                {
                    return this._hdFreeSpaceDataItem.Value as string;
                }
                
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the total disk size of the active hard drive.
        /// </summary>
        public string HardDriveTotalSize
        {
            get
            {
                if (this._hdSizeDataItem != null)
                {
                    return this._hdSizeDataItem.Value as string;
                }
                
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the height of the screen to be displayed in the player.
        /// </summary>
        public double Height
        {
            get
            {
                if (this._heightDataItem != null)
                {
                    return (double)this._heightDataItem.Value;
                }
                
                return 0;
            }

            set
            {
                if (this._heightDataItem != null)
                {
                    this._heightDataItem.Value = value;
                    this.NotifyPropertyChanged("Size");
                }
            }
        }

        /// <summary>
        /// Returns the left coordinate of the screen to be displayed on the player.
        /// </summary>
        public double Left
        {
            get
            {
                if (this._leftDataItem != null)
                {
                    return (double)this._leftDataItem.Value;
                }
                
                return 0;
            }

            set
            {
                if (this._leftDataItem != null)
                {
                    this._leftDataItem.Value = value;
                    this.NotifyPropertyChanged("TopLeft");
                }
            }
        }

        /// <summary>
        /// Identifies the status of local datapipe if there's player is using one.
        /// </summary>
        public string LocalDataConnectedStatus
        {
            get
            {
                // Without the local datapipe this reports empty. Without a primary server IP it
                // reports lowercase "unknown". Otherwise it reports "true" or "false" from status
                // code 0 or 1. Every other case gives "Unknown" with a capital U.
                if (this.Config == null || !this.Config.UseLocalDataPipeData)
                {
                    // No LDP
                    return string.Empty;
                }

                if (this.Config == null || string.IsNullOrEmpty(this.Config.PrimaryDataPipeServerIp))
                {
                    return "unknown";
                }

                if (this._connectedStateDataItem != null &&
                    string.Compare(this._connectedStateDataItem.Value as string, "True", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    if (this._currentStatusData != null)
                    {
                        switch (this._currentStatusData.LocalDataPipeconnectionStatus)
                        {
                            case 0:
                                return "true";
                            case 1:
                                return "false";
                            default:
                                break;
                        }
                    }
                }

                return "Unknown";
            }
        }

        /// <summary>
        /// Identifies which server local datapipe server is currently connected to.
        /// </summary>
        public string LocalDataServerId
        {
            get
            {
                if (this.Config == null ||
                    !this.Config.UseLocalDataPipeData ||
                    string.IsNullOrEmpty(this.Config.PrimaryDataPipeServerIp))
                {
                    return string.Empty;
                }

                if (this._currentStatusData != null)
                {
                    int serverId = this._currentStatusData.LocalDataPipeServerId;
                    // Server id 0 names the primary and 1 the secondary datapipe, each shown as
                    // address and port. Any other id is reported as undefined.
                    switch (serverId)
                    {
                        case 0:
                            return string.Format("[{0}] {1} {2}{3}",
                                PlayerViewResources.LocalDataPrimary,
                                this.Config.PrimaryDataPipeServerIp,
                                PlayerViewResources.Port,
                                this.Config.PrimaryDataPipePort);
                        case 1:
                            return string.Format("[{0}] {1} {2}{3}",
                                PlayerViewResources.LocalDataSecondary,
                                this.Config.SecondaryDataPipeServerIp,
                                PlayerViewResources.Port,
                                this.Config.SecondaryDataPipePort);
                        default:
                            break;
                    }
                }

                return PlayerViewResources.LocalDataUndefined;
            }
        }

        /// <summary>
        /// Gets the local sheets data and the sheet online state.
        /// </summary>
        public LocalSheetsDictionary<string, string> LocalDataSheets { get; set; }

        public string LocalDataSource
        {
            get
            {
                this.UpdateLocalDatapipeSource();
                return this._localDataSource;
            }
            set
            {
                this._localDataSource = value;
            }

        }

        /// <summary>
        /// Gets the name of the player's current physical location.
        /// </summary>
        public string Location
        {
            get
            {
                if (this._locationDataItem != null)
                {
                    return this._locationDataItem.Value as string;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Determines if the player will be in log debug mode.
        /// </summary>
        public bool Logging
        {
            get
            {
                if (this._isLoggingDataItem != null)
                {
                    return (bool)this._isLoggingDataItem.Value;
                }
                
                return false;
            }

            set
            {
                if (this._isLoggingDataItem != null)
                {
                    this._isLoggingDataItem.Value = value;
                }
                this.NotifyPropertyChanged("Logging");
            }
        }

        /// <summary>
        /// Gets the path to the log server folder where this player's logs will be stored.
        /// </summary>
        public string LogServer
        {
            get
            {
                if (this._clientConfigInternal == null || string.IsNullOrEmpty(this._clientConfigInternal.LogServerId))
                {
                    //  empty log server, return default logging path
                    if (this.DataServer.LoggingConfigurationMonitor != null)
                    {
                        IClientLogServerConfiguration logConfig = this.DataServer.LoggingConfigurationMonitor.CurrentClientLoggingAgentConfiguration;
                        if (logConfig != null)
                        {
                            string defaultConfig = logConfig.DefaultLogServerPath;

                            if (string.IsNullOrEmpty(defaultConfig))
                            {
                                return string.Empty;
                            }

                            // For example, "x|Computers|Srv (A)|y" becomes "Srv (A)".
                            defaultConfig = defaultConfig.Substring(defaultConfig.IndexOf("|Computers|") + 11);
                            defaultConfig = defaultConfig.Substring(0, defaultConfig.IndexOf(")") + 1);
                            return defaultConfig;
                        }
                    }
                }

                if (this._clientConfigInternal != null)
                {
                    return this._clientConfigInternal.LogServerId;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Sets the parsed player monitor color selection on or off
        /// </summary>
        /// <value><c>true</c> if [color monitor]; otherwise, <c>false</c>.</value>
        public bool Monitor
        {
            get
            {
                if (this._isMonitorDataItem != null)
                {
                    return (bool)this._isMonitorDataItem.Value;
                }

                return false;
            }
            set
            {
                if (this._isMonitorDataItem != null)
                {
                    this._isMonitorDataItem.Value = value;
                }
                this.NotifyPropertyChanged("Monitor");
            }
        }

        /// <summary>
        /// Specifies the friendly name of this player for the player manager grid.
        /// </summary>
        public string Name
        {
            get
            {
                // An empty name is shown as the initializing text until the real name arrives.
                if (this._nameDataItem != null && !string.IsNullOrEmpty(this._nameDataItem.Value as string))
                {
                    return this._nameDataItem.Value as string;
                }
                return PlayerViewResources.PlayerInitializing;
            }

            set
            {
                if (this._nameDataItem != null)
                {
                    this._nameDataItem.Value = value;
                    this.NotifyPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Gets the pending assignment.
        /// </summary>
        public string PendingAssignment
        {
            get
            {
                return this.GetPendingAssignment();
            }
        }

        /// <summary>
        /// Gets the pending transmission.
        /// </summary>
        public string PendingTransmission
        {
            get
            {
                return this.GetNextPendingTransmission();
            }
        }

        /// <summary>
        /// Gets the player unique identifier.
        /// </summary>
        public string PlayerId { get; set; }

        /// <summary>
        /// Indicates the screen mouse cursor setting for the player.
        /// </summary>
        public int PlayerMouseCursor 
        {
            get
            {
                if (this._playerMouseCursorItem != null)
                {
                    return (int)this._playerMouseCursorItem.Value;
                }
                
                return 0;
            }
            
            set
            {
                if (this._playerMouseCursorItem != null)
                {
                    this._playerMouseCursorItem.Value = value;
                    this.NotifyPropertyChanged("PlayerMouseCursor");
                }
            }
        }

        /// <summary>
        /// Gets the player script logs XML string.
        /// </summary>
        public string PlayerScriptLogsXMLString
        {
            get
            {
                return this._playerScriptLogsXMLString;
            }
        }

        /// <summary>
        /// Indicates the flags related to the fullscreen behavior of the player.
        /// </summary>
        public int PlayerWindowLock 
        {
            get
            {
                if (this._playerWindowLockDataItem != null)
                {
                    return (int)this._playerWindowLockDataItem.Value;
                }
                
                return 0;
            }

            set
            {
                if (this._playerWindowLockDataItem != null)
                {
                    this._playerWindowLockDataItem.Value = value;
                    this.NotifyPropertyChanged("PlayerWindowLock");
                }
            }
        }

        public bool Previewing
        {
            get
            {
                return this._previewing;
            }

            set
            {
                // Previewing only acts on a real change. EnablePreviewing has no guard of its own
                // against a second timer.
                if (this._previewing != value)
                {
                    this._previewing = value;
                    if (value)
                    {
                        this.EnablePreviewing();
                        return;
                    }
                    this.DisablePreviewing();
                }
            }
        }

        /// <summary>
        /// This value signifies the scale of each thumbnail capture created by the player.
        /// </summary>
        public double PreviewScale
        {
            get
            {
                return this._previewScale;
            }

            set
            {
                if (this._previewScale != value)
                {
                    this._previewScale = value;

                    // A scale change while previewing is sent at once instead of waiting up to 10
                    // s for the next timed pulse.
                    if (this._previewing)
                    {
                        this.SendPreviewPulse();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the primary data pipe port.
        /// </summary>
        public int PrimaryDataPipePort
        {
            get
            {
                if (this._clientConfigInternal != null)
                {
                    return this._clientConfigInternal.PrimaryDataPipePort;
                }
                // 9091 is only the fallback shown before any config has loaded. It is never
                // written to the config.
                return 9091;
            }

            set
            {
                if (this._clientConfigInternal != null && this._clientConfigInternal.PrimaryDataPipePort != value)
                {
                    this._clientConfigInternal.PrimaryDataPipePort = value;
                    this.CommitClientConfigChanges();
                    this.NotifyPropertyChanged("PrimaryDataPipePort");
                }
            }
        }

        /// <summary>
        /// Gets or sets the primary data pipe server ip.
        /// </summary>
        public string PrimaryDataPipeServerIp
        {
            get
            {
                if (this._clientConfigInternal != null)
                {
                    return this._clientConfigInternal.PrimaryDataPipeServerIp;
                }
                // Before the config loads, the primary server shows the loopback address.
                return "127.0.0.1";
            }

            set
            {
                if (this._clientConfigInternal != null && this._clientConfigInternal.PrimaryDataPipeServerIp != value)
                {
                    this._clientConfigInternal.PrimaryDataPipeServerIp = value;
                    this.CommitClientConfigChanges();
                    this.NotifyPropertyChanged("PrimaryDataPipeServerIp");
                }
            }
        }

        /// <summary>
        /// Determines if the premium script log viewer is visible or not
        /// </summary>
        public bool RestrictedScriptLogView { get; private set; }

        /// <summary>
        /// Gets or sets the Row offset item.
        /// </summary>
        public int RowOffset
        {
            get
            {
                return GetSafeIntValue(this._rowOffsetDataItem);
            }
            set
            {
                if (this._rowOffsetDataItem != null)
                {
                    this._rowOffsetDataItem.Value = value;
                }
                this.NotifyPropertyChanged("RowOffset");
                this.NotifyLocalSheetReload();
            }
        }

        /// <summary>
        /// Gets or sets the script task execution enabled.
        /// </summary>
        /// <value><c>true</c> if [script task execution enabled]; otherwise, <c>false</c>.</value>
        public bool ScriptTaskExecutionEnabled
        {
            get
            {
                return this.GetScriptTaskEnabledIndidicator();
            }

            set
            {
                this.SetScriptTaskEnabledIndidicator(value);
            }
        }

        /// <summary>
        /// Gets or sets the secondary data pipe port.
        /// </summary>
        public int SecondaryDataPipePort
        {
            get
            {
                if (this._clientConfigInternal != null)
                {
                    return this._clientConfigInternal.SecondaryDataPipePort;
                }
                return 9091;
            }

            set
            {
                if (this._clientConfigInternal != null && this._clientConfigInternal.SecondaryDataPipePort != value)
                {
                    this._clientConfigInternal.SecondaryDataPipePort = value;
                    this.CommitClientConfigChanges();
                    this.NotifyPropertyChanged("SecondaryDataPipePort");
                }
            }
        }

        /// <summary>
        /// Gets or sets the secondary data pipe server ip.
        /// </summary>
        public string SecondaryDataPipeServerIp
        {
            get
            {
                if (this._clientConfigInternal != null)
                {
                    return this._clientConfigInternal.SecondaryDataPipeServerIp;
                }
                return String.Empty;
            }

            set
            {
                if (this._clientConfigInternal != null && this._clientConfigInternal.SecondaryDataPipeServerIp != value)
                {
                    this._clientConfigInternal.SecondaryDataPipeServerIp = value;
                    this.CommitClientConfigChanges();
                    this.NotifyPropertyChanged("SecondaryDataPipeServerIp");
                }
            }
        }

        /// <summary>
        /// Returns the primary data server this player is connected to for comparison purposes.
        /// </summary>
        public string Server
        {
            get
            {
                return this._connection.ServerIdentifier.ToString();
            }
        }

        /// <summary>
        /// Gets or sets the sheet offset item.
        /// </summary>
        public int SheetOffset
        {
            get
            {
                return GetSafeIntValue(this._sheetOffsetDataItem);
            }
            set
            {
                if (this._sheetOffsetDataItem != null)
                {
                    this._sheetOffsetDataItem.Value = value;
                }
                this.NotifyPropertyChanged("SheetOffset");
                this.NotifyLocalSheetReload();
            }
        }

        /// <summary>
        /// A convenient string for displaying the screen dimensions in a row.
        /// </summary>
        public string Size
        {
            get
            {
                return string.Format("{0} x {1} Pixels", this.Width, this.Height);
            }
        }

        /// <summary>
        /// Gets or sets the spot content interrupt.
        /// </summary>
        public int SpotContentInterrupt
        {
            get
            {
                return this.GetSpotContentInterrupt();
            }
            set
            {
                this.SetSpotContentInterrupt(value);
            }
        }

        /// <summary>
        /// Gets or sets the spot content schedule path.
        /// </summary>
        public string SpotContentSchedulePath
        {
            get
            {
                if (this._clientConfigInternal != null)
                {
                    return this._clientConfigInternal.SpotSchedule;
                }
                return string.Empty;
            }
        }
        
        /// <summary>
        /// The name of the player currently used as the synchronization parent.
        /// </summary>
        public string SyncParent
        {
            get
            {
                if (this._syncParentItem != null)
                {
                    return this._syncParentItem.Value as string;
                }
                return string.Empty;
            }

            set
            {
                if (this._syncParentItem != null)
                {
                    this._syncParentItem.Value = value;
                    this.NotifyPropertyChanged("SyncParent");
                }
            }
        }

        /// <summary>
        /// The port used to communicate sync information across players.
        /// </summary>
        public int SyncPort
        {
            get
            {
                if (this._syncPortItem != null)
                {
                    return (int)this._syncPortItem.Value;
                }
                return 0;
            }

            set
            {
                if (this._syncPortItem != null)
                {
                    this._syncPortItem.Value = value;
                    this.NotifyPropertyChanged("SyncPort");
                }
            }
        }

        /// <summary>
        /// Public access to the player's current sync state.
        /// </summary>
        public int SyncState
        {
            get
            {
                if (this._syncStateItem != null)
                {
                    return (int)this._syncStateItem.Value;
                }
                return 0;
            }

            set
            {
                if (this._syncStateItem != null)
                {
                    this._syncStateItem.Value = value;
                    this.NotifyPropertyChanged("SyncState");
                }
            }
        }

        /// <summary>
        /// Gets or sets the thumbnail.
        /// </summary>
        public BitmapSource Thumbnail { get; set; }

        /// <summary>
        /// Returns the top coordinate for the player's screen when on display.
        /// </summary>
        public double Top
        {
            get
            {
                if (this._topDataItem != null)
                {
                    return (double)this._topDataItem.Value;
                }
                
                return 0;
            }

            set
            {
                if (this._topDataItem != null)
                {
                    this._topDataItem.Value = value;
                    this.NotifyPropertyChanged("TopLeft");
                }
            }
        }

        /// <summary>
        /// A convenient string for displaying the top and left coordinates in one row.
        /// </summary>
        public string TopLeft
        {
            get
            {
                return string.Format("{0}, {1}", this.Top, this.Left);
            }
        }

        /// <summary>
        /// Gets or sets the transmission schedule.
        /// </summary>
        public TransmissionSchedule TransmissionSchedule
        {
            get
            {
                return this._transmissionSchedule;
            }

            set
            {
                this._transmissionSchedule = value;
                this.NotifyClientConfigPropertiesChanged();
            }
        }

        /// <summary>
        /// Gets the path to the transmission schedule item.
        /// </summary>
        public string TransmissionSchedulePath
        {
            get
            {
                if (this._clientConfigInternal != null)
                {
                    return this._clientConfigInternal.TransmissionSchedulePath;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether use data pipe local data info.
        /// </summary>
        /// <value><c>true</c> if use data pipe local data info; otherwise, <c>false</c>.</value>
        public bool UseDataPipeLocalDataInfo
        {
            get
            {
                return this._clientConfigInternal != null ? this._clientConfigInternal.UseLocalDataPipeData : false;
            }

            set
            {
                if (this._clientConfigInternal != null && this._clientConfigInternal.UseLocalDataPipeData != value)
                {
                    this._clientConfigInternal.UseLocalDataPipeData = value;
                    this.CommitClientConfigChanges();
                    this.NotifyPropertyChanged("UseDataPipeLocalDataInfo");
                }
            }
        }

        public bool UseScriptStatus 
        {
            get
            {
                // The major version is compared numerically, then the text against "7.05". An empty
                // Version is lower, so script status is not used until the version item has arrived.
                int major;
                if (int.TryParse(this.Version.Split('.')[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out major) && major != 7) return major > 7;
                return this.Version.CompareTo("7.05") >= 0;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether use secondary data pipe server.
        /// </summary>
        public bool UseSecondaryDataPipeServer
        {
            get
            {
                return this._clientConfigInternal != null ? this._clientConfigInternal.UseSecondaryDataPipeServer : false;
            }

            set
            {
                if (this._clientConfigInternal != null && this._clientConfigInternal.UseSecondaryDataPipeServer != value)
                {
                    this._clientConfigInternal.UseSecondaryDataPipeServer = value;
                    this.CommitClientConfigChanges();
                    this.NotifyPropertyChanged("UseSecondaryDataPipeServer");
                }
            }
        }

        /// <summary>
        /// Gets the version number for the player being displayed.
        /// </summary>
        public string Version
        {
            get
            {
                if (this._playerVersionDataItem != null)
                {
                    return this._playerVersionDataItem.Value as string;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the width of the screen to be displayed in the player.
        /// </summary>
        public double Width
        {
            get
            {
                if (this._widthDataItem != null)
                {
                    return (double)this._widthDataItem.Value;
                }
                return 0;
            }

            set
            {
                if (this._widthDataItem != null)
                {
                    this._widthDataItem.Value = value;
                    this.NotifyPropertyChanged("Size");
                }
            }
        }

        /// <summary>
        /// Gets or sets the window state.
        /// </summary>
        public WindowState WindowState
        {
            get
            {
                if (this._windowStateDataItem != null)
                {
                    // An empty or unparseable state falls back to Normal.
                    string foundState = this._windowStateDataItem.Value as string;
                    if (String.IsNullOrEmpty(foundState) == false)
                    {
                        try
                        {
                            WindowState configInfoWindowState;

                            if (Enum.TryParse(foundState, true, out configInfoWindowState))
                                return configInfoWindowState;
                        }
                        catch (ArgumentException)
                        {
                        }
                    }
                }
                return WindowState.Normal;
            }

            set
            {
                if (this._windowStateDataItem != null)
                {
                    this._windowStateDataItem.Value = value.ToString();
                }
                this.NotifyPropertyChanged("WindowState");
            }
        }

        /// <summary>
        /// Gets or sets the window style this player will use when reloaded.
        /// </summary>
        public WindowStyle WindowStyle
        {
            get
            {
                if (this._windowStyleDataItem != null)
                {
                    string foundState = this._windowStyleDataItem.Value as string;
                    if (String.IsNullOrEmpty(foundState) == false)
                    {
                        //  older players may have "Border" instead of SingleBorder, make sure we catch this and return
                        //  WindowStyle.SingleBorderWindow instead
                        if (foundState.Equals("Border"))
                        {
                            return WindowStyle.SingleBorderWindow;
                        }
                        try
                        {
                            return (WindowStyle)Enum.Parse(typeof(WindowStyle), foundState, true);
                        }
                        catch (ArgumentException)
                        {
                        }
                    }
                }
                return WindowStyle.SingleBorderWindow;
            }

            set
            {
                if (this._windowStyleDataItem != null)
                {
                    //  Any style other than None is stored as "Border" for the player.
                    if (value != WindowStyle.None)
                    {
                        this._windowStyleDataItem.Value = "Border";
                    }
                    else
                    {
                        this._windowStyleDataItem.Value = value.ToString();
                    }
                }
                this.NotifyPropertyChanged("WindowStyle");
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Sends player command to player asking it to remove log preview mode.
        /// </summary>
        public void DisableTransmissionLogPreviewing()
        {
            // The disable command goes out even when no log preview is active. The log is then
            // reset to its placeholder text.
            this._connection.SendCommand(this._playerApplication, (int)PlayerCommands.DisableTransmissionLogPreview, "");

            if (this._previewingTransmissionOperation != null)
            {
                this._previewingTransmissionOperation.Dispose();
            }

            this._previewingTransmissionOperation = null;
            this.ResetTransmissionLog();
        }

        /// <summary>
        /// Disconnects the statistics data item.
        /// </summary>
        public void DisconnectStatisticsDataItem()
        {
            if (this._logDataItem != null)
            {
                // The handler is removed before the value is cleared, so blanking the item here
                // does not start another log refresh.
                this._logDataItem.ValueChanged -= this.LogDataItem_ValueChanged;
                // Setting the value to empty writes it back through the backbone item.
                this._logDataItem.Value = string.Empty;
                this._logDataItem = null;
            }
        }

        public void Dispose()
        {
            // The search composite also holds the hooked value-change subscriptions, so disposing
            // it stops all backbone updates to this object.
            if (this._propertySearch != null)
            {
                this._propertySearch.Dispose();
            }

            if (this._previewingOperation != null)
            {
                this._previewingOperation.Dispose();
            }

            if (this._previewingLocalDataOperation != null)
            {
                this._previewingLocalDataOperation.Dispose();
            }

            if (this._previewingTransmissionOperation != null)
            {
                this._previewingTransmissionOperation.Dispose();
            }

            // Unwiring also blanks the preview value on the backbone item.
            this.UnwirePreviewDataItem();
            this.DisconnectStatisticsDataItem();
        }

        /// <summary>
        /// Changes the language of the porperties in a player frame
        /// </summary>
        public void DoLanguageChanged()
        {
            this.NotifyPropertyChanged("Logging");

            this.NotifyPropertyChanged("Monitor");

            this.NotifyPropertyChanged("WindowState");
            this.NotifyPropertyChanged("WindowStyle");
        }

        /// <summary>
        /// Gets the client configuration data actual object associated with the player folder.
        /// </summary>
        /// <returns>The complete client configuration data object.</returns>
        public ClientConfigData GetConfig()
        {
            return this.Config;
        }

        /// <summary>
        /// Gets the current task status.
        /// </summary>
        /// <param name="taskId">task id to search for</param>
        /// <returns>The current status for given taskId.</returns>
        public string GetCurrentTaskStatus(string taskId)
        {
            string taskStatus = string.Empty;

            // Players at or above version 7.05 report task status in the separate ScriptStatus
            // item. Older players embed it in CurrentStatus.
            CurrentStatusData currentStatus = this.UseScriptStatus ? this._scriptStatus : this._currentStatusData;

            if (currentStatus != null)
            {
                foreach (KeyValuePair<string, TaskStatus> kvp in currentStatus.CurrentTasksStatus.TaskStatusCollection)
                {
                    if (string.Compare(taskId, kvp.Key, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // The task id match ignores case. The time is shown in this machine's
                        // local time, and a task that is not found gives an empty string.
                        taskStatus = string.Format("{0} {1}", kvp.Value.UtcTime.ToLocalTime(), kvp.Value.Status);
                        break;
                    }
                }
            }
            return taskStatus;
        }

        /// <summary>
        /// Gets the value for player column.
        /// </summary>
        /// <param name="column">column</param>
        /// <returns>Player column data</returns>
        public object GetPlayerColumnData(ApplicationColumnsEnum column)
        {
            // Columns not listed here return an empty string, not null.
            switch (column)
            {
                case ApplicationColumnsEnum.Connected:
                    return this.Connected;
                case ApplicationColumnsEnum.Name:
                    return this.Name;
                case ApplicationColumnsEnum.Version:
                    return this.Version;
                case ApplicationColumnsEnum.CurrentAssignment:
                    return this.CurrentAssignment;
                case ApplicationColumnsEnum.CurrentStatus:
                    return this.CurrentStatus;
                case ApplicationColumnsEnum.CurrentProgress:
                    return this.CurrentProgress;
                case ApplicationColumnsEnum.WindowStyle:
                    return this.WindowStyle;
                case ApplicationColumnsEnum.WindowState:
                    return this.WindowState;
                case ApplicationColumnsEnum.Logging:
                    return this.Logging;
                case ApplicationColumnsEnum.Monitor:
                    return this.Monitor;
                case ApplicationColumnsEnum.Top:
                    return this.Top;
                case ApplicationColumnsEnum.Left:
                    return this.Left;
                case ApplicationColumnsEnum.Width:
                    return this.Width;
                case ApplicationColumnsEnum.Height:
                    return this.Height;
                case ApplicationColumnsEnum.RowOffset:
                    return this.RowOffset;
                case ApplicationColumnsEnum.ColumnOffset:
                    return this.ColumnOffset;
                case ApplicationColumnsEnum.SheetOffset:
                    return this.SheetOffset;
                case ApplicationColumnsEnum.Location:
                    return this.Location;
                case ApplicationColumnsEnum.SyncParent:
                    return this.SyncParent;
                case ApplicationColumnsEnum.SyncPort:
                    return this.SyncPort;
                case ApplicationColumnsEnum.PlayerWindowLock:
                    return this.PlayerWindowLock;
                case ApplicationColumnsEnum.PlayerMouseCursor:
                    return this.PlayerMouseCursor;
                case ApplicationColumnsEnum.SyncState:
                    return this.SyncState;
                case ApplicationColumnsEnum.HardDriveFreeSpace:
                    return this.HardDriveFreeSpace;
                case ApplicationColumnsEnum.HardDriveTotalSize:
                    return this.HardDriveTotalSize;
                case ApplicationColumnsEnum.Computer:
                    return this.Computer;
                case ApplicationColumnsEnum.Domain:
                    return this.Domain;
                case ApplicationColumnsEnum.Forest:
                    return this.Forest;
                case ApplicationColumnsEnum.ScriptTaskExecutionEnabled:
                    return this.ScriptTaskExecutionEnabled.ToString();
                case ApplicationColumnsEnum.UseDataPipeLocalDataInfo:
                    return this.UseDataPipeLocalDataInfo.ToString();
                case ApplicationColumnsEnum.ClientIdentifier:
                    return this.ClientIdentifier;
                case ApplicationColumnsEnum.PrimaryDataPipeServerIp:
                    return this.PrimaryDataPipeServerIp;
                case ApplicationColumnsEnum.PrimaryDataPipePort:
                    return this.PrimaryDataPipePort.ToString(CultureInfo.InvariantCulture);
                case ApplicationColumnsEnum.UseSecondaryDataPipeServer:
                    return this.UseSecondaryDataPipeServer.ToString();
                case ApplicationColumnsEnum.SecondaryDataPipeServerIp:
                    return this.SecondaryDataPipeServerIp;
                case ApplicationColumnsEnum.SecondaryDataPipePort:
                    return this.SecondaryDataPipePort.ToString(CultureInfo.InvariantCulture);
                case ApplicationColumnsEnum.LocalDataServerId:
                    return this.LocalDataServerId;
                case ApplicationColumnsEnum.LocalDataConnectedStatus:
                    return this.LocalDataConnectedStatus;
                case ApplicationColumnsEnum.DedicatedDatapipeConnection:
                    return this.DedicatedDatapipeConnection;
                case ApplicationColumnsEnum.TransmissionSchedulePath:
                    return this.TransmissionSchedulePath;
                case ApplicationColumnsEnum.PendingAssignment:
                    return this.PendingAssignment;
                case ApplicationColumnsEnum.PendingTransmission:
                    return this.PendingTransmission;
                case ApplicationColumnsEnum.SpotContentSchedulePath:
                    return this.SpotContentSchedulePath;
                case ApplicationColumnsEnum.SpotContentInterrupt:
                    return this.SpotContentInterrupt;
                default:
                    break;
            }

            return string.Empty;
        }

        /// <summary>
        /// This method queries the metadata values by supplied id.
        /// </summary>
        /// <param name="name">The id of the associated metadata item.</param>
        /// <returns>The object if found, null if not found.</returns>
        public object GetUserMetadataValue(string name)
        {
            MetaDataField metaDataField;

            // This only looks in user metadata. GetMetadata checks system metadata before user
            // metadata.
            if (this.Folder.UserMetadata.TryGetValue(name, out metaDataField) == true)
            {
                return metaDataField.Value;
            }
            
            return null;
        }

        public void NotifyConnectionState()
        {
            this.NotifyPropertyChanged("Connected");

            this.NotifyPropertyChanged("DedicatedDatapipeConnection");

            this.NotifyAssignedItem();
        }

        /// <summary>
        /// Torches the cache of the player.
        /// </summary>
        public void PurgeCache()
        {
            //  Make sure we cancel any possible scheduled items so that once the player is restarted,  it
            //  doesn't accidentally put the schedule back into action.
            if (this.Config != null)
            {
                // The transmission schedule and spot schedule are cleared and committed before the
                // purge, so the restarted player does not bring the schedule back into action.
                this.Config.UseScheduledTransmission = false;
                this.Config.TransmissionAssignedPath = string.Empty;
                this.Config.SpotSchedule = string.Empty;
                this.SignalClientConfigWasModified();
            }

            //remove all content and restart player
            this._connection.SendCommand(this._playerApplication, (int)PlayerCommands.PurgeCache, "");
        }

        /// <summary>
        /// Purge script logs from view.
        /// </summary>
        public void PurgeScriptLogs()
        {
            this._connection.SendCommand(this._playerApplication, (int)PlayerCommands.PurgeScriptLogs, "");
        }

        /// <summary>
        /// Refreshes the dedug log.
        /// </summary>
        public void RefreshDedugLog()
        {
            if (this._logDataItem != null)
            {
                string s = this._logDataItem.Value as string;
                if (!String.IsNullOrEmpty(s))
                {
                    this.ProcessTransmissionLogData(s);
                }
            }
        }

        /// <summary>
        /// Sends restart command to player.  Player is killed off.
        /// </summary>
        public void Restart()
        {
            this._connection.SendCommand(this._playerApplication, (int)PlayerCommands.PlayerRestart, "");
        }

        /// <summary>
        /// Runs the script.
        /// </summary>
        /// <param name="scriptListXml">The script list XML.</param>
        public void RunScript(string scriptListXml)
        {
            if (!string.IsNullOrEmpty(scriptListXml))
            {
                this._connection.SendCommand(this._playerApplication, (int)PlayerCommands.RunTask, scriptListXml);
            }
        }

        /// <summary>
        /// Sends the string command ScreenOn or ScreenOff to the player command facility.
        /// </summary>
        /// <param name="on">if set to <c>true</c> [on].</param>
        public void ScreenCommand(bool on)
        {
            this._connection.SendCommand(this._playerApplication, on ? (int)PlayerCommands.ScreenOn : (int)PlayerCommands.ScreenOff, "");
        }

        /// <summary>
        /// Sets the config.
        /// </summary>
        /// <param name="config">The config.</param>
        public void SetConfig(ClientConfigData config)
        {
            this.Config = config;
        }

        /// <summary>
        /// Sends player command to player asking it to set log preview mode.
        /// </summary>
        public void SetCurrentPlayerToMode(PreviewState previewStats)
        {
            if (previewStats == PreviewState.ViewPlayerLocalData)
            {
                this.SetupPlayerPreviewLocalData();
            }

            if (previewStats == PreviewState.LogView)
            {
                // Change collection to the log
                this._currentStatistics = this._transmissionLogItems;
                this.EnableTransmissionLog();
            }

            if (previewStats == PreviewState.PlayerMissingContent)
            {
                // Change collection to the MC
                this._currentStatistics = this._missingContentItems;
                this.EnableTransmissionLog();
            }

            if (previewStats == PreviewState.ProofOfPlay)
            {
                this._currentStatistics = this._poPStatsItems;
                this.EnableTransmissionLog();
            }

            if (previewStats == PreviewState.ScriptLogView)
            {
                this._currentStatistics = this._playerScriptLogItems;
                this.EnableTransmissionLog();
            }

            if (previewStats == PreviewState.Stopped)
            {
                this.DisableTransmissionLogPreviewing();
                // Stopped turns off all three preview kinds. DisablePreviewing sends its command
                // even when no preview was running.
                this.DisablePlayerPreviewLocalData();
                this.DisablePreviewing();
            }

            // Update the log info
            if (this._logDataItem != null)
            {
                string s = this._logDataItem.Value as string;
                if (!String.IsNullOrEmpty(s))
                {
                    this.ProcessTransmissionLogData(s);
                }
            }
        }

        /// <summary>
        /// This method used to force a player sync.
        /// </summary>
        public void SignalClientConfigWasModified()
        {
            // This writes the serialized config back to the backbone item, which is what sends the
            // change to the player. The caller must have set _clientConfigInternal first.
            if (this._configDataItem != null)
            {
                this._configDataItem.Value = this._clientConfigInternal.Value;
            }
            this.NotifyClientConfigPropertiesChanged();
        }

        /// <summary>
        /// Tries to get value under the specified column
        /// </summary>
        /// <param name="itemToFind">Column Name</param>
        /// <param name="value">Value</param>
        /// <returns></returns>
        public bool TryGetValue(string itemToFind, out string value)
        {
            switch (itemToFind)
            {
                case "Connected":
                    value = this.Connected;
                    return true;
                case "Name":
                    value = this.Name;
                    return true;
                case "Version":
                    value = this.Version;
                    return true;
                case "CurrentAssignment":
                    value = this.CurrentAssignment;
                    return true;
                case "CurrentStatus":
                    value = this.CurrentStatus;
                    return true;
                case "CurrentProgress":
                    value = this.CurrentProgress;
                    return true;
                case "WindowStyle":
                    // Enums and numbers are formatted invariantly, so the text does not depend on
                    // the culture.
                    value = ((WindowStyle)this.WindowStyle).ToString();
                    return true;
                case "WindowState":
                    value = ((WindowState)this.WindowState).ToString();
                    return true;
                case "Logging":
                    value = this.Logging.ToString();
                    return true;
                case "Monitor":
                    value = this.Monitor.ToString();
                    return true;
                case "Top":
                    value = this.Top.ToString(CultureInfo.InvariantCulture);
                    return true;
                case "Left":
                    value = this.Left.ToString(CultureInfo.InvariantCulture);
                    return true;
                case "Width":
                    value = this.Width.ToString(CultureInfo.InvariantCulture);
                    return true;
                case "Height":
                    value = this.Height.ToString(CultureInfo.InvariantCulture);
                    return true;
                case "RowOffset":
                    value = this.RowOffset.ToString(CultureInfo.InvariantCulture);
                    return true;
                case "ColumnOffset":
                    value = this.ColumnOffset.ToString(CultureInfo.InvariantCulture);
                    return true;
                case "SheetOffset":
                    value = this.SheetOffset.ToString(CultureInfo.InvariantCulture);
                    return true;
                case "Location":
                    value = this.Location;
                    return true;
                case "SyncParent":
                    value = this.SyncParent;
                    return true;
                case "SyncPort":
                    value = this.SyncPort.ToString(CultureInfo.InvariantCulture);
                    return true;
                case "PlayerWindowLock":
                    value = ((PlayerWindowLock)this.PlayerWindowLock).ToString();
                    return true;
                case "PlayerMouseCursor":
                    value = ((PlayerMouseCursor)this.PlayerMouseCursor).ToString();
                    return true;
                case "SyncState":
                    value = ((SyncState)this.SyncState).ToString();
                    return true;
                case "HardDriveFreeSpace":
                    value = this.HardDriveFreeSpace;
                    return true;
                case "HardDriveTotalSize":
                    value = this.HardDriveTotalSize;
                    return true;
                case "Computer":
                    value = this.Computer;
                    return true;
                case "Domain":
                    value = this.Domain;
                    return true;
                case "Forest":
                    value = this.Forest;
                    return true;
                case "Config":
                    value = this.Config != null ? this.Config.Value : string.Empty;
                    return true;
                case "ScriptTaskExecutionEnabled":
                    value = this.ScriptTaskExecutionEnabled.ToString();
                    return true;
                case "UseDataPipeLocalDataInfo":
                    value = this.UseDataPipeLocalDataInfo.ToString();
                    return true;
                case "ClientIdentifier":
                    value = this.ClientIdentifier;
                    return true;
                case "PrimaryDataPipeServerIp":
                    value = this.PrimaryDataPipeServerIp;
                    return true;
                case "PrimaryDataPipePort":
                    value = this.PrimaryDataPipePort.ToString(CultureInfo.InvariantCulture);
                    return true;
                case "UseSecondaryDataPipeServer":
                    value = this.UseSecondaryDataPipeServer.ToString();
                    return true;
                case "SecondaryDataPipeServerIp":
                    value = this.SecondaryDataPipeServerIp;
                    return true;
                case "SecondaryDataPipePort":
                    value = this.SecondaryDataPipePort.ToString(CultureInfo.InvariantCulture);
                    return true;
                case "LocalDataServerId":
                    value = this.LocalDataServerId;
                    return true;
                case "LocalDataConnectedStatus":
                    value = this.LocalDataConnectedStatus;
                    return true;
                case "DedicatedDatapipeConnection":
                    value = this.DedicatedDatapipeConnection;
                    return true;
                case "PendingAssignment":
                    value = PendingAssignment;
                    return true;
                case "PendingTransmission":
                    value = PendingTransmission;
                    return true;
                case "TransmissionSchedulePath":
                    value = this.TransmissionSchedulePath;
                    return true;
                case "SpotContentSchedulePath":
                    value = this.SpotContentSchedulePath;
                    return true;
                case "SpotContentInterrupt":
                    // The converter is created on first use and then reused. It turns the mode
                    // number into display text in the current UI culture.
                    if (this._spotConverter == null)
                    {
                        this._spotConverter = new SpotContentInterruptConverter();
                    }
                    value = this._spotConverter.Convert(this.SpotContentInterrupt, typeof(Int32), null, CultureInfo.CurrentUICulture) as string;
                    return true;
                // Both names lead to the same flag.
                case "DisconnectedWaterMark":
                    value = this.DisconnectedIndicator.ToString();
                    return true;
                case "DisconnectedIndicator":
                    value = this.DisconnectedIndicator.ToString();
                    return true;
                default:
                    break;
            }
            value = null;
            return false;
        }

        #endregion Public Methods

        #region Methods

        private static int GetSafeIntValue(BackboneData dataItem)
        {
            if (dataItem != null)
            {
                // The offset items may be stored as integers or doubles. Doubles are truncated
                // toward zero, so 2.9 gives 2. Any other type, or a missing item, gives 0.
                if (dataItem.DataType == BackboneDataType.IntegerDataType)
                {
                    return (int)dataItem.Value;
                }

                if (dataItem.DataType == BackboneDataType.DoubleDataType)
                {
                    return (int)((double)dataItem.Value);
                }
            }

            return 0;
        }

        private void AddToObservable(ObservableCollection<string> target, string[] source)
        {
            if (target == null || source == null)
            {
                return;
            }

            foreach (string s in source)
            {
                target.Add(s);
            }
        }

        /// <summary>
        /// This method used to force a player sync.
        /// </summary>
        private void CommitClientConfigChanges()
        {
            // This is the same write-back as SignalClientConfigWasModified, without the property
            // notifications. Setters that call it raise only their own property.
            if (this._configDataItem != null)
            {
                this._configDataItem.Value = this._clientConfigInternal.Value;
            }
        }

        /// <summary>
        /// Invoked when [configuration data item changed].
        /// </summary>
        private void ConfigDataItemChanged()
        {
            if (this._configDataItem != null)
            {
                if (this._clientConfigInternal == null)
                {
                    this._clientConfigInternal = new ClientConfigData(this._configDataItem.Value as string);
                }
            }

            // Any non-null item value is parsed again into a new config, replacing the one built
            // just above. The Config setter then fires ConfigurationChanged and the cleanup again,
            // so both run twice per change.
            if (this._configDataItem != null && this._configDataItem.Value != null)
            {
                ClientConfigData config = new ClientConfigData(this._configDataItem.Value as string);
                if (config != null)
                {
                    this.Config = config;
                    EventHandler configHandlers = this._ConfigurationChanged;

                    if (configHandlers != null)
                    {
                        configHandlers(this, EventArgs.Empty);
                    }

                    this.DoTaskStatusCleanups(config);
                }

                this.NotifyClientConfigPropertiesChanged();
            }
        }

        /// <summary>
        /// This method notifies observers that the connected state has changed.
        /// </summary>
        private void ConnectedStateChanged()
        {
            this.NotifyConnectionState();

            Trace.WriteLine(string.Format("Player Manager -> {0}: Connection State changed [{1}]", this.Name, this.Connected));
        }

        private void CurrentStatusDataItemChanged()
        {
            if (this._currentStatusDataItem != null && this._currentStatusDataItem.Value != null)
            {
                string s = this._currentStatusDataItem.Value as string;

                if (!string.IsNullOrEmpty(s))
                {
                    // An empty status string keeps the previous parsed status. The dedicated
                    // datapipe value below is then read from that earlier object.
                    this._currentStatusData = new CurrentStatusData(s);
                }

                try
                {
                    this._dedicatedDatapipeConnection = this._currentStatusData.DedicatedDataPipeConnectionStatus;
                }
                catch (Exception)
                {
                    this._dedicatedDatapipeConnection = 2;
                }

                this.NotifyCurrentStatusChanged();

                if (String.Compare(this.Version, "7.05") < 0)
                {
                    //  fire ConfigurationChanged event on players below version 7.05
                    EventHandler configHandlers = this._ConfigurationChanged;

                    if (configHandlers != null)
                    {
                        configHandlers(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Handles the value changed event.
        /// </summary>
        /// <param name="itemName">Name of the backbone item.</param>
        /// <param name="value">New value of the backbone item.</param>
        private void DataItemValueChanged(string itemName, object value)
        {
            if (!string.IsNullOrEmpty(itemName))
            {
                if (itemName.Equals("Connected", StringComparison.OrdinalIgnoreCase))
                {
                    this.ConnectedStateChanged();
                }
                else if (itemName.Equals("CurrentStatus", StringComparison.OrdinalIgnoreCase))
                {
                    if (value is String)
                    {
                        this.CurrentStatusDataItemChanged();
                    }
                }
                else if (itemName.Equals("ScriptStatus", StringComparison.OrdinalIgnoreCase))
                {
                    if (value is String)
                    {
                        this.ScriptStatusDataItemChanged();
                    }
                }
                else if (itemName.Equals("Config", StringComparison.OrdinalIgnoreCase))
                {
                    // Config changes also reach the sheet view, because the config holds the local
                    // datapipe choice.
                    this.ConfigDataItemChanged();
                    this.NotifyLocalSheetReload();
                }
                else if (itemName.Equals("CurrentAssignment", StringComparison.OrdinalIgnoreCase))
                {
                    this.NotifyAssignedItem();
                    this.NotifyLocalSheetReload();
                }
                else
                {
                    this.NotifyPropertyChanged(itemName);

                    if (itemName.Equals("Top", StringComparison.OrdinalIgnoreCase) || itemName.Equals("Left", StringComparison.OrdinalIgnoreCase))
                    {
                        // The composite display properties are raised alongside their parts,
                        // because bindings only listen for the name that changed.
                        this.NotifyPropertyChanged("TopLeft");
                    }
                    else if (itemName.Equals("Width", StringComparison.OrdinalIgnoreCase) || itemName.Equals("Height", StringComparison.OrdinalIgnoreCase))
                    {
                        this.NotifyPropertyChanged("Size");
                    }

                    // A change to any offset affects how the local sheets line up, so listeners
                    // must reload them.
                    if (itemName.Equals("RowOffset", StringComparison.OrdinalIgnoreCase) ||
                        itemName.Equals("ColumnOffset", StringComparison.OrdinalIgnoreCase) ||
                        itemName.Equals("SheetOffset", StringComparison.OrdinalIgnoreCase))
                    {
                        this.NotifyLocalSheetReload();
                    }
                }
            }
        }

        private void DisablePlayerPreviewLocalData()
        {
            if (this._previewingLocalDataOperation != null)
            {
                // The off command is only sent if a local data preview was started.
                this._connection.SendCommand(this._playerApplication, (int)PlayerCommands.LocalDataOff, "");
                this._previewingLocalDataOperation.Dispose();
                this._previewingLocalDataOperation = null;
                this.UnwirePreviewDataItem();
            }
        }

        private void DisablePreviewing()
        {
            this._connection.SendCommand(this._playerApplication, (int)PlayerCommands.DisablePreview, "");

            if (this._previewingOperation != null)
            {
                this._previewingOperation.Dispose();
            }

            this._previewingOperation = null;
            this._previewing = false;
            this.UnwirePreviewDataItem();
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void DoTaskStatusCleanups(ClientConfigData newConfig)
        {
            // The same status source is chosen as in GetCurrentTaskStatus. After entries for tasks
            // deleted from the new config are pruned, the status is written back to the data item
            // it came from.
            CurrentStatusData currentStatus = this.UseScriptStatus ? this._scriptStatus : this._currentStatusData;

            if (newConfig != null && currentStatus != null && currentStatus.Value != null)
            {
                try
                {
                    TaskStatusHelper.RemoveOldDeletedTaskStatusEntries(currentStatus, newConfig);
                    if (this.UseScriptStatus)
                    {
                        this._scriptStatusDataItem.Value = currentStatus.Value;
                    }
                    else
                    {
                        this._currentStatusDataItem.Value = currentStatus.Value;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void EnablePreviewing()
        {
            this.WireUpPreviewDataItem();

            // The first preview pulse goes out after 500 ms and then every
            // _previewCommandFrequency (10 s). It runs on the dispatcher scheduler, so pulses
            // never run alongside UI-thread code.
            this._previewingOperation = Observable.Timer(new TimeSpan(0, 0, 0, 0, 500), PlayerFolder._previewCommandFrequency, this._scheduler).Subscribe(l =>
            {
                this.SendPreviewPulse();
            });
        }

        private void EnableTransmissionLog()
        {
            // Flush the log first
            this.ResetTransmissionLog();

            //  Make sure we have the log data item
            this.GetLoggingDataItem();

            // Only one log pulse timer ever runs. Switching between log views reuses it, and it
            // keeps going until DisableTransmissionLogPreviewing disposes it.
            if (this._previewingTransmissionOperation == null)
            {
                // This pulses at once and then every 15 seconds. Each pulse sends the current
                // local time as the command payload.
                this._previewingTransmissionOperation = Observable.Timer(TimeSpan.Zero, new TimeSpan(0, 0, 15), this._scheduler).Subscribe(l =>
                {
                    this.SendLogPreviewPulse();
                });
            }
        }

        private void EnsurePostParsingMessages(string currentRawString, string[] pop, string[] missingContent)
        {
            if (currentRawString == null)
                return;
            // These are 'informational' messages.
            if (string.Compare(currentRawString, PlayerViewResources.InitializeStatistics, StringComparison.OrdinalIgnoreCase) == 0 ||
                string.Compare(currentRawString, PlayerViewResources.StatisticsNotAvailable, StringComparison.OrdinalIgnoreCase) == 0)
            {
                this._missingContentItems.Add(currentRawString);
                this._poPStatsItems.Add(currentRawString);
                return;
            }

            // Older players still need to have some output displayed.
            if (!currentRawString.StartsWith("<stats>") && pop == null)
            {
                this._poPStatsItems.Add(PlayerViewResources.StatisticsNotAvailableReasonOldPlayerVersion);
            }

            if (missingContent == null)
            {
                this._missingContentItems.Add(PlayerViewResources.StatisticsNotAvailableReasonOldPlayerVersion);

            }
        }

        /// <summary>
        /// Creates a search operation for the player frame to locate its connect backbone values.
        /// </summary>
        /// <param name="firstLocation">The first location to test for and existing backbone item.</param>
        /// <param name="action">The action to take if a value is found.</param>
        /// <returns>A disposable object that contains the observer.</returns>
        private IDisposable FindProperty(IObservable<BackboneData> firstLocation, Action<BackboneData> action)
        {
            // Only the first found item is used. If nothing arrives within _propertySearchTimeout
            // (10 minutes), null is delivered on the dispatcher instead, and SetupDataItem still
            // counts that as a report.
            return firstLocation.Take(1).Timeout(PlayerFolder._propertySearchTimeout, Observable.Return<BackboneData>(null).ObserveOnDispatcher()).Subscribe(action);
        }

        /// <summary>
        /// Handles the PropertyChanged event of the backbone folder.  Nothing is done here.
        /// </summary>
        /// <param name="sender">This object represents the backbone folder object.</param>
        /// <param name="e">The event parameters.</param>
        private void folder_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        private string GetConnectedState()
        {
            // Until the connection object, the server link and the Connected item all exist with a
            // value, the state is reported as "Unknown". Otherwise the value's own text is
            // returned, for example "True" or "False".
            if (this._connection == null || !this._connection.LocalServer.IsDataServerConnected ||
                this._connectedStateDataItem == null || this._connectedStateDataItem.Value == null)
            {
                return "Unknown";
            }
            
            return this._connectedStateDataItem.Value.ToString();
        }

        /// <summary>
        /// Creates a backbone query in the form of an observer sequence.  This sequence ends after the first
        /// non-null value is found.
        /// </summary>
        /// <param name="propertyPath">The full path of a property item.</param>
        /// <returns>An observer sequence which can be used to handle this value in pulses.</returns>
        private IObservable<BackboneData> GetData(string propertyPath)
        {
            // Each lookup is itself cut off after _dsRequestTimeout (15 minutes) and turned into
            // null. Sequence retries every _propertySearchInterval (10 s) while the result is
            // null, and the null results are filtered out, so only a real item ends the sequence.
            return
                this._connection.GetDataFromPath(propertyPath).Timeout(_dsRequestTimeout, Observable.Return<BackboneData>(null)).Sequence(d => d == null, PlayerFolder._propertySearchInterval).Where(d => d != null).Take(1);
        }

        /// <summary>
        /// Gets the dedicated datapipe status.
        /// </summary>
        /// <returns>The dedicated datapipe status.</returns>
        private string GetDedicatedDatapipeStatus()
        {
            if (LocalBackboneServer.UsingDedicatedDatapipe)
            {
                // This uses the values "2" (unknown), "0" and the stored status. A player known to
                // be disconnected reports "0" unless the last parse failed and stored 2.
                if (this.Connected.Equals("Unknown", StringComparison.CurrentCultureIgnoreCase))
                {
                    return "2";
                }

                if (this.Connected.Equals("False", StringComparison.OrdinalIgnoreCase) && this._dedicatedDatapipeConnection != 2)
                {
                    return "0";
                }

                // While connected, the value last parsed from the status is reported, or 2 if
                // reading it failed.
                return this._dedicatedDatapipeConnection.ToString();
            }
            
            return string.Empty;
        }

        /// <summary>
        /// This method attempt to handle the retrival process for talking to the player log debug item
        /// for the option of running the log debug mode. Retrieval process is made over time, there's
        /// no guarantee on the first poll it'll be available for handling.
        /// </summary>
        private void GetLoggingDataItem()
        {
            if (this.DataServer != null)
            {
                if (this._logDataItem == null)
                {
                    // The log item may not exist yet. In that case the pointer's PointerResolved
                    // event finishes the setup later.
                    BackboneDataPointer playerLogDebugItemPointer = this.DataServer.ResolvePointer(this.Folder.Pointer.FullPath + "|Data|Log", false, true);
                    if (playerLogDebugItemPointer.IsValid)
                    {
                        this.LogDataItemReady(playerLogDebugItemPointer);
                    }
                    else
                    {
                        playerLogDebugItemPointer.PointerResolved += this.LogDataItemPointerResolved;
                    }
                }
            }
        }

        /// <summary>
        /// This method query the metadata properties.
        /// </summary>
        /// <param name="name">The name of the metadata item.</param>
        /// <returns>An observer sequence containg the metadata item under question.</returns>
        private IObservable<BackboneData> GetMetadata(string name)
        {
            MetaDataField field;

            if (this.Folder.SystemMetadata.TryGetValue(name, out field))
            {
                return Observable.Return((BackboneData)field);
            }

            if (this.Folder.UserMetadata.TryGetValue(name, out field))
            {
                return Observable.Return((BackboneData)field);
            }

            // A missing name gives a sequence that never completes, so no callback ever runs.
            return Observable.Never<BackboneData>();
        }

        /// <summary>
        /// Gets the next pending transmission.
        /// </summary>
        /// <returns>The next pending transmission.</returns>
        private string GetNextPendingTransmission()
        {
            // A pending transmission exists only when a schedule is in use, a target path is set
            // and that target differs from what is playing now. When the target is already
            // playing, the result is empty.
            if (this._clientConfigInternal == null || !this._clientConfigInternal.UseScheduledTransmission ||
                 this._clientConfigInternal.TransmissionAssignedPath == string.Empty ||
                 string.Compare(this.CurrentAssignment, this._clientConfigInternal.TransmissionAssignedPath, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return string.Empty;
            }

            string pendingTransmission = string.Empty;

            if (this._clientConfigInternal != null && this._clientConfigInternal.UseScheduledTransmission && this._clientConfigInternal.TransmissionAssignedPath != string.Empty && this.TransmissionSchedule == null)
            {
                // The schedule path is set but its schedule object has not been loaded. The
                // message names the last segment after "|".
                return string.Format(PlayerViewResources.UnableToLocateSchedule, this._clientConfigInternal.TransmissionSchedulePath.Substring(this._clientConfigInternal.TransmissionSchedulePath.LastIndexOf("|") + 1));
            }
            
            if (this._clientConfigInternal != null && this._clientConfigInternal.UseScheduledTransmission && !String.IsNullOrEmpty(this._clientConfigInternal.TransmissionAssignedPath) && this.TransmissionSchedule != null)
            {
                // The next transfer is worked out in the player's local time from its last status,
                // and falls back to this machine's clock before any status has arrived.
                DateTime localTime = this._currentStatusData == null ? DateTime.Now : this._currentStatusData.LocalTime;

                DateTime? nextTransmission;
                bool nextContent = TimeFrameHelper.NextContentTransfer(this._transmissionSchedule, localTime, out nextTransmission);

                if (nextContent == true && nextTransmission.HasValue)
                {
                    // For example, a target of "A|B|Loop" shows as "[Loop] - <long date> at <short
                    // time>, local player time".
                    pendingTransmission = string.Format("[{0}] - {1} {2} {3}, {4}", this._clientConfigInternal.TransmissionAssignedPath.Substring(this._clientConfigInternal.TransmissionAssignedPath.LastIndexOf("|") + 1), nextTransmission.Value.ToLongDateString(), PlayerViewResources.At, nextTransmission.Value.ToShortTimeString(), PlayerViewResources.LocalPlayerTime);
                }
                else
                {
                    pendingTransmission = PlayerViewResources.NoPendingTransmission;
                }
            }

            return pendingTransmission;
        }

        /// <summary>
        /// Gets the pending assignment.
        /// </summary>
        /// <returns>The pending assignment if there is one.</returns>
        private string GetPendingAssignment()
        {
            // The assignment is pending whenever the scheduled target path differs, ignoring case,
            // from the current assignment.
            if (this._clientConfigInternal != null && this._clientConfigInternal.UseScheduledTransmission && string.Compare(this._clientConfigInternal.TransmissionAssignedPath, this.CurrentAssignment, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return this._clientConfigInternal.TransmissionAssignedPath;
            }

            return string.Empty;
        }

        /// <summary>
        /// This method gathers the player's property information from the backbone pointers.
        /// </summary>
        /// <param name="path">The player's backbone path.</param>
        private void GetPlayerProperties(string path)
        {
            this._propertySearch = new CompositeDisposable();
            this._subscribeList = new List<Tuple<BackboneData, string, string, Action<BackboneData>>>();

            this._subscribeCount = 0;
            // Each path ends in a folder suffix and a leaf name that SetupItemSubscription and the
            // Process*Item methods match exactly. Adding a path here also needs a matching branch
            // there and a bump to PropertyTotal.
            List<string> values = new List<string>();
            values.Add(path + "|Data|Version");
            values.Add(path + "|Settings|Window|Left");
            values.Add(path + "|Settings|Window|Top");
            values.Add(path + "|Settings|Window|Width");
            values.Add(path + "|Settings|Window|Height");
            values.Add(path + "|Settings|Window|State");
            values.Add(path + "|Data|Location");
            values.Add(path + "|Data|Preview Image");
            values.Add(path + "|Settings|Diagnostic Update Delay");
            values.Add(path + "|Settings|Logging");
            values.Add(path + "|Settings|Monitor");
            values.Add(path + "|Data|Hard Drive|Free Space");
            values.Add(path + "|Data|Hard Drive|Total Size");
            values.Add(path + "|Settings|Sync|Parent");
            values.Add(path + "|Settings|Sync|Port");
            values.Add(path + "|Settings|Sync|State");
            values.Add(path + "|Settings|Offsets|Column");
            values.Add(path + "|Settings|Offsets|Row");
            values.Add(path + "|Settings|Offsets|Sheet");
            values.Add(path + "|Settings|Window|Style");
            values.Add(path + "|Settings|Window|Mouse Cursor");
            values.Add(path + "|Settings|Window|Lock");
            values.Add(path + "|Data|Name");
            values.Add(path + "|Data|Current Progress");
            values.Add(path + "|Data|Current Status");
            values.Add(path + "|Data|Connected");
            values.Add(path + "|Data|ScriptStatus");
            values.Add(path + "|Settings|Current Schedule");
            values.Add(path + "|Settings|Deployments");
            values.Add(path + "|Settings|Config");

            this._subscribeCount = 0;

            // Stranded paths are passed through to the batch resolve so it can treat them
            // differently. The list of paths is the same either way.
            bool valuesAreStranded = this._connection.PathIsInStrandedPaths(path);

            // Pointers that are already valid are handled at once. The rest wait for
            // PointerResolved, so properties can arrive in any order and at any later time.
            this.ProcessPointers(this.DataServer.ResolvePointersViaBatch(values, valuesAreStranded));
        }

        private void GetPropertiesNow(object sender, EventArgs e)
        {
            DispatcherTimer timer = sender as DispatcherTimer;
            
            if (timer != null)
            {
                // The timer is stopped before the properties are gathered so that the search runs
                // exactly once.
                timer.Stop();
                timer.Tick -= this.GetPropertiesNow;
                timer = null;
            }

            // The path passed in is used as the prefix for all 30 relative property paths.
            this.GetPlayerProperties(this.Folder.Pointer.ToString());
        }

        /// <summary>
        /// Gets the property.
        /// </summary>
        /// <param name="locator">The locator.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="updateProperty">The update property.</param>
        private void GetProperty(string locator, string propertyName, Action<BackboneData> updateProperty)
        {
            // Every search subscription is kept in _propertySearch so that Dispose can cancel
            // outstanding searches and hooked events together.
            this._propertySearch.Add(this.FindProperty(this.GetData(locator), (Action<BackboneData>)((d) =>
            {
                updateProperty(d);
                this.SetupDataItem(d, propertyName, updateProperty);
            })));
        }

        /// <summary>
        /// Gets the scripttask enabling flag from client config.  Handles exception if configdata is null.
        /// </summary>
        /// <returns>The enabling flag for script task execution.</returns>
        private bool GetScriptTaskEnabledIndidicator()
        {
            if (this.Config == null)
            {
                return false;
            }
            return this.Config.ScriptTaskExecutionEnabled;
        }

        /// <summary>
        /// Parses the player's current progress value into a string that will sorted correctly in the listview.
        /// </summary>
        /// <param name="statusStr">
        /// The status string returned from the player of format "[0]IN[1]UTC" where [0] is timestamp value and [1] is current message.
        /// </param>
        /// <returns>The parse player current progress value.</returns>
        private string GetSortableProgessValue(string statusStr)
        {
            // Current Progress value coming from the player is going to be the stamp of the UTC value when
            // the player's transmission service will next run its schedule. Needs to be converted and a time
            // sortable format. Need to properly handle time zone conversion as well.
            if (statusStr.Contains("UTC"))
            {
                // The player sends "stamp UTC message". The stamp before "UTC" is re-emitted as
                // "yyyy-MM-dd HH:mm:ss" and followed by the text 4 characters past the start of
                // "UTC", which skips "UTC" and one space.
                string stampValue = statusStr.Substring(0, statusStr.IndexOf("UTC")).Trim();
                DateTime nextTransStamp = DateTime.UtcNow;

                try
                {
                    // A failed TryParseExact leaves nextTransStamp at DateTime.MinValue. It does
                    // not keep the UtcNow default set above, because the out parameter is always
                    // assigned.
                    DateTime.TryParseExact(stampValue, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out nextTransStamp);

                    // With AssumeUniversal and no AdjustToUniversal, the parsed stamp comes back
                    // converted to local time. For example, "2000-01-01 12:00:00 UTC x" at UTC+1
                    // gives "2000-01-01 13:00:00 x".
                    return string.Format("{0} {1}", nextTransStamp.ToString("yyyy-MM-dd HH:mm:ss"), statusStr.Substring(statusStr.IndexOf("UTC") + 4));
                }
                catch (Exception)
                {
                    // Possibly format exception, return the incoming value instead.
                    return statusStr;
                }
            }

            return statusStr;
        }

        private int GetSpotContentInterrupt()
        {
            if (this.Config == null)
            {
                return 0;
            }
            return this.Config.SpotInterruptMode;
        }

        /// <summary>
        /// Player current progress value comes in from the player as a UTC timestamp instead of Timespan. Convert this into
        /// a timespan value for display in the gridview.
        /// </summary>
        /// <param name="statusString">
        /// Status string from the player of format "[0]IN[1]UTC" where [0] is UTC timestamp and [1] is current message.
        /// </param>
        /// <returns>string representing the timespan of the UTC</returns>
        private string GetStatusAsString(string statusString)
        {
            if (string.IsNullOrEmpty(statusString) == false)
            {
                CurrentStatusData istatus = new CurrentStatusData(statusString);

                return string.Format("{0} {1}", istatus.UtcLocalTimeStamp, istatus.Message);
            }

            return string.Empty;
        }

        /// <summary>
        /// Hooks up the events and things.
        /// </summary>
        /// <param name="tuple">The tuple.</param>
        private void HookUpEvent(Tuple<BackboneData, string, string, Action<BackboneData>> tuple)
        {
            this._propertySearch.Add(Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(h => tuple.Item1.PropertyChanged += h, h => tuple.Item1.PropertyChanged -= h).Subscribe(e =>
            {
                // A "Value" change is routed by property name so that composite and dependent
                // properties also get notified.
                if (e.EventArgs.PropertyName == "Value")
                {
                    this.DataItemValueChanged(tuple.Item3, tuple.Item1.Value);
                }
                else if (e.EventArgs.PropertyName == "IsDeleted")
                {
                    // A deleted item counts as one more report. The search for it is then
                    // restarted after 3 seconds, and the new find calls SetupDataItem again, which
                    // adds to the count once more.
                    this._subscribeCount++;
                    // The delay gives the backbone time to recreate the item before the path is
                    // searched again. The tuple keeps the locator, property name and setter from
                    // the first find.
                    DispatcherThreadOperation.DelayedBeginInvoke(TimeSpan.FromSeconds(3), new Action<Tuple<BackboneData, string, string, Action<BackboneData>>>((Tuple<BackboneData, string, string, Action<BackboneData>> t) =>
                    {
                        this.GetProperty(t.Item2, t.Item3, t.Item4);
                    }), DispatcherPriority.Render, tuple);
                }
                else
                {
                    // Any other property change on the item is passed on under the bound property
                    // name. Items registered with no name, such as the preview image, are skipped.
                    if (!string.IsNullOrEmpty(tuple.Item3))
                    {
                        this.NotifyPropertyChanged(tuple.Item3);
                    }
                }
            }));
        }

        /// <summary>
        /// Handles the delayed appearance of the log entry data item being ready to be processed.
        /// </summary>
        /// <param name="sender">The object that initiated this change.</param>
        /// <param name="e">An event object with poitner reolution results.</param>
        private void LogDataItemPointerResolved(object sender, PointerResolvedEventArgs e)
        {
            BackboneDataPointer pointer = sender as BackboneDataPointer;

            if (pointer != null)
            {
                pointer.PointerResolved -= this.LogDataItemPointerResolved;
                this.LogDataItemReady(pointer);
            }
        }

        /// <summary>
        /// Populates the log data from the first time this object is accessed.
        /// </summary>
        /// <param name="pointer">This object represents the backbon datapointer object.</param>
        private void LogDataItemReady(BackboneDataPointer pointer)
        {
            this._logDataItem = this.DataServer[pointer];
            if (this._logDataItem != null)
            {
                // The handler is removed before it is added so that resolving the same item twice
                // never attaches two handlers.
                this._logDataItem.ValueChanged -= this.LogDataItem_ValueChanged;
                this._logDataItem.ValueChanged += this.LogDataItem_ValueChanged;

                // This calls ToString on the value, unlike the other paths, which use "as string".
                // An empty value gives an empty string, which the parser skips.
                this.ProcessTransmissionLogData(this._logDataItem.Value.ToString());
            }
        }

        /// <summary>
        /// Handles the ValueChanged event of the _logDataItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void LogDataItem_ValueChanged(object sender, EventArgs e)
        {
            this.LogUpdateTimerStart();
        }

        /// <summary>
        /// Starts the log update timer.  If there's already a timer set, we don't want to start a new one.  
        /// The purpose of this is to wait a bit to make sure that any double click on a player still results
        /// in only ONE refresh of the grid.
        /// </summary>
        private void LogUpdateTimerStart()
        {
            // Check to see if the timer is in use already.  If it there, we are just going to wait for that
            // timer to finish its cycle to hit its tick.
            if (this._logUpdateTimer != null)
            {
                return;
            }

            // Set up a timer to wait a second so if a user is double clicking into a player from the preview mode, we don't
            // hit the refresh twice.
            this._logUpdateTimer = new DispatcherTimer(DispatcherPriority.Normal);
            this._logUpdateTimer.Interval = new TimeSpan(0, 0, 1);
            this._logUpdateTimer.Tick += this.LogUpdateTimer_Tick;
            this._logUpdateTimer.Start();
        }

        /// <summary>
        /// Ends log view update process.
        /// </summary>
        private void LogUpdateTimerStop()
        {
            if (this._logUpdateTimer != null)
            {
                this._logUpdateTimer.Stop();
                this._logUpdateTimer.IsEnabled = false;
                this._logUpdateTimer.Tick -= this.LogUpdateTimer_Tick;
                this._logUpdateTimer = null;
            }
        }

        /// <summary>
        /// Handles the Tick event of the _logUpdateTimer control.  Processes the latest log data once the
        /// wait has elapsed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void LogUpdateTimer_Tick(object sender, EventArgs e)
        {
            // no longer needed
            this.LogUpdateTimerStop();

            // While AllowLogUpdates is false, the changes are dropped at this tick. Nothing is
            // queued, and a later RefreshDedugLog or a mode change picks up the current value.
            if ((this._logDataItem != null) && this.AllowLogUpdates)
            {
                //small chance that the log data item changed while we were using it during it's 
                //one second timer, make sure we have a fresh value and process it
                this.ProcessTransmissionLogData(this._logDataItem.Value as string);
            }
        }

        /// <summary>
        /// Notifies the assigned item.
        /// </summary>
        private void NotifyAssignedItem()
        {
            this.NotifyPropertyChanged("CurrentAssignment");
            this.NotifyPropertyChanged("PendingAssignment");
            this.NotifyPropertyChanged("PendingTransmission");
        }

        /// <summary>
        /// Notifies the client config properties changed.
        /// </summary>
        private void NotifyClientConfigPropertiesChanged()
        {
            this.NotifyPropertyChanged("ScriptTaskExecutionEnabled");
            this.NotifyPropertyChanged("ClientIdentifier");
            this.NotifyPropertyChanged("PrimaryDataPipeServerIp");
            this.NotifyPropertyChanged("PrimaryDataPipePort");
            this.NotifyPropertyChanged("SecondaryDataPipeServerIp");
            this.NotifyPropertyChanged("SecondaryDataPipePort");
            this.NotifyPropertyChanged("UseDataPipeLocalDataInfo");
            this.NotifyPropertyChanged("UseSecondaryDataPipeServer");
            this.NotifyPropertyChanged("TransmissionSchedulePath");
            this.NotifyPropertyChanged("PendingAssignment");
            this.NotifyPropertyChanged("PendingTransmission");
            this.NotifyPropertyChanged("SpotContentSchedulePath");
            this.NotifyPropertyChanged("SpotContentInterrupt");
            this.NotifyPropertyChanged("LogServerConfig");
            this.NotifyPropertyChanged("LogServer");
            this.NotifyPropertyChanged("DisconnectedWaterMark");
        }

        private void NotifyCurrentStatusChanged()
        {
            this.NotifyPropertyChanged("CurrentStatus");

            this.NotifyPropertyChanged("LocalDataConnectedStatus");

            this.NotifyPropertyChanged("LocalDataServerId");

            this.NotifyPropertyChanged("DedicatedDatapipeConnection");
        }

        private void NotifyLocalSheetReload()
        {
            // The datapipe source text is refreshed only when someone listens for reloads.
            if (this._ReloadLocalSheetsData != null)
            {
                this.UpdateLocalDatapipeSource();
                this._ReloadLocalSheetsData(this, new EventArgs());
            }
        }

        private void NotifyPropertyChanged(string property)
        {
            // The handler is copied first, so a concurrent unsubscribe cannot null it between the
            // check and the call.
            var handlers = this._PropertyChanged;

            if (handlers != null)
            {
                handlers(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// Handles the PointerResolved event of the PlayerItemPointer control.  This event occurs when
        /// a pointer (path) is resolved and a data item has 'materialized' in the backbone.  This method
        /// handles those data item objects.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="PointerResolvedEventArgs"/> instance containing the event data.</param>
        private void PlayerItemPointer_PointerResolved(object sender, PointerResolvedEventArgs e)
        {
            BackboneDataPointer dataPointer = sender as BackboneDataPointer;

            // A successful resolve unhooks the handler and sets up the item. A failed one still
            // counts toward PropertyTotal so completion is not held back. When the sender is not a
            // pointer and the resolve succeeded, nothing happens.
            if (dataPointer != null && e.Successful)
            {
                dataPointer.PointerResolved -= this.PlayerItemPointer_PointerResolved;
                this.SetupItemSubscription(dataPointer);
            }
            else if (!e.Successful)
            {
                this._subscribeCount++;
            }
        }

        /// <summary>
        /// Handles the ValueChanged event of the PreviewDataItem control.  This event is fired when the data
        /// item that represents the path to the preview has changed.  This obviously means something has changed
        /// so that the path a new preview is available.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void PreviewDataItemValueChanged(object sender, EventArgs e)
        {
            this.ProcessPreviewData();
        }

        /// <summary>
        /// Processes the data path item.
        /// </summary>
        /// <param name="pointer">This object represents the backbon datapointer object.</param>
        private void ProcessDataPathItem(BackboneDataPointer pointer)
        {
            BackboneData playerItem = this.DataServer[pointer];

            if (playerItem == null)
            {
                return;
            }

            if (pointer.Name.Equals("Name"))
            {
                this.SetupDataItem(playerItem, "Name", d => this._nameDataItem = d);
            }
            else if (pointer.Name.Equals("Location"))
            {
                this.SetupDataItem(playerItem, "Location", d => this._locationDataItem = d);
            }
            else if (pointer.Name.Equals("Preview Image"))
            {
                try
                {
                    // The preview item is registered with no property name, so it raises no
                    // binding notification. It is cast to the concrete item type, and a null
                    // result leaves previewing without an item.
                    this.SetupDataItem(playerItem, null, d => this._previewDataItem = d as BackboneDataItem);
                }
                catch (Exception)
                {

                    // Locator syntax changed in trinity framework but 6.x players are not 
                    // aware of this syntax change and cause crash
                }

            }
            else if (pointer.Name.Equals("Version"))
            {
                this.SetupDataItem(playerItem, "Version", d => this._playerVersionDataItem = d);
            }
            else if (pointer.Name.Equals("Current Progress"))
            {
                this.SetupDataItem(playerItem, "CurrentProgress", d => this._currentProgressDataItem = d);
            }
            else if (pointer.Name.Equals("Current Status"))
            {
                this.SetupDataItem(playerItem, "CurrentStatus", d => this._currentStatusDataItem = d);
                // The status is parsed at once on first find, so the derived columns fill without
                // waiting for a change.
                this.CurrentStatusDataItemChanged();
            }
            else if (pointer.Name.Equals("ScriptStatus"))
            {
                this.SetupDataItem(playerItem, "ScriptStatus", d => this._scriptStatusDataItem = d);
                this.ScriptStatusDataItemChanged();
            }
            else if (pointer.Name.Equals("Connected"))
            {
                this.SetupDataItem(playerItem, "Connected", d => this._connectedStateDataItem = d);
                // Connected is raised on first find so bound rows leave the "Unknown" state.
                this.NotifyConnectionState();
            }
        }

        /// <summary>
        /// Processes the hard drive path item.
        /// </summary>
        /// <param name="pointer">This object represents the backbon datapointer object.</param>
        private void ProcessHardDrivePathItem(BackboneDataPointer pointer)
        {
            BackboneData playerItem = this.DataServer[pointer];

            if (playerItem == null)
            {
                return;
            }

            if (pointer.Name.Equals("Free Space"))
            {
                this.SetupDataItem(playerItem, "HardDriveFreeSpace", d => this._hdFreeSpaceDataItem = d);
            }
            else if (pointer.Name.Equals("Total Size"))
            {
                this.SetupDataItem(playerItem, "HardDriveTotalSize", d => this._hdSizeDataItem = d);
            }
        }

        /// <summary>
        /// Processes the offset item.
        /// </summary>
        /// <param name="pointer">This object represents the backbon datapointer object.</param>
        private void ProcessOffsetItem(BackboneDataPointer pointer)
        {
            BackboneData playerItem = this.DataServer[pointer];

            if (playerItem == null)
            {
                return;
            }

            if (pointer.Name.Equals("Column"))
            {
                this.SetupDataItem(playerItem, "ColumnOffset", d => this._columnOffsetDataItem = d);
            }
            else if (pointer.Name.Equals("Row"))
            {
                this.SetupDataItem(playerItem, "RowOffset", d => this._rowOffsetDataItem = d);
            }
            else if (pointer.Name.Equals("Sheet"))
            {
                this.SetupDataItem(playerItem, "SheetOffset", d => this._sheetOffsetDataItem = d);
            }
        }

        /// <summary>
        /// Processes the pointers for this player frame.  Mainly this focuses on the results of the resolved
        /// pointers and hooks up the necessary events in the event of a failed resolve for these pointers.
        /// </summary>
        /// <param name="pointers">This object represents the pointers for the items we wish to show.</param>
        private void ProcessPointers(IEnumerable<BackboneDataPointer> pointers)
        {
            foreach (var pointer in pointers)
            {
                if (pointer.IsValid)
                {
                    this.SetupItemSubscription(pointer);
                }
                else
                {
                    pointer.PointerResolved += this.PlayerItemPointer_PointerResolved;
                }
            }
        }

        /// <summary>
        /// Processes the preview data.
        /// </summary>
        private void ProcessPreviewData()
        {
            if (this._previewDataItem != null && this._previewDataItem.Value != null)
            {
                Uri fileLocation = this._previewDataItem.Value as Uri;
                // The value may arrive either as a Uri or as a string. A string that is not an
                // absolute URI makes the Uri constructor throw.
                if (fileLocation == null) { fileLocation = new Uri(this._previewDataItem.Value as string); }
                if (fileLocation.IsAbsoluteUri && System.IO.File.Exists(fileLocation.LocalPath))
                {
                    // The preview item carries either a .png screen capture or a .xml local sheets
                    // file. The extension check is case-sensitive and picks the branch.
                    if (fileLocation.LocalPath.EndsWith(".png"))
                    {
                        BitmapImage image = new BitmapImage();
                        image.BeginInit();
                        image.UriSource = fileLocation;
                        // IgnoreImageCache together with OnLoad reads the file fully now and skips
                        // WPF's URI cache. The player overwrites the same path, so a cached image
                        // would come back stale, and OnLoad also releases the file for the next
                        // write.
                        image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.EndInit();
                        BitmapImage bmp = this.Thumbnail as BitmapImage;
                        this.Thumbnail = image;
                        if (bmp != null)
                        {
                            // The old image's UriSource is cleared once the new image has replaced
                            // it.
                            bmp.UriSource = null;
                        }
                        this.NotifyPropertyChanged("Thumbnail");
                        if (this._ThumbnailChanged != null)
                        {
                            this._ThumbnailChanged(this, EventArgs.Empty);
                        }
                    }
                    else if (System.IO.File.Exists(fileLocation.LocalPath) && fileLocation.LocalPath.EndsWith(".xml"))
                    {
                        try
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(LocalSheetsDictionary<string, string>));

                            TextReader reader = new StreamReader(fileLocation.LocalPath);
                            LocalSheetsDictionary<string, string> newSheet;
                            // The sheets file is deserialized into a new dictionary, which then
                            // replaces LocalDataSheets as a whole. Any read or parse failure below
                            // leaves the previous sheets in place.
                            newSheet = (LocalSheetsDictionary<string, string>)serializer.Deserialize(reader);
                            reader.Close();
                            this.LocalDataSheets = newSheet;

                            if (this._LocalSheetsDataChanged != null)
                            {
                                this._LocalSheetsDataChanged(this, new EventArgs());
                            }
                        }
                        catch (Exception)
                        {
                            // Incase for some reason it fails when getting the data, we are user safe.
                        }


                    }
                }
            }
        }

        /// <summary>
        /// Processes the setting path item.
        /// </summary>
        /// <param name="pointer">This object represents the backbon datapointer object.</param>
        private void ProcessSettingPathItem(BackboneDataPointer pointer)
        {
            BackboneData playerItem = this.DataServer[pointer];

            if (playerItem == null)
            {
                return;
            }

            if (pointer.Name.Equals("Current Schedule"))
            {
                this.SetupDataItem(playerItem, "CurrentAssignment", d => this._currentAssignmentDataItem = d);
            }
            else if (pointer.Name.Equals("Deployments"))
            {
                this.SetupDataItem(playerItem, "Deployments", d => this._deploymentDataItem = d);
            }
            else if (pointer.Name.Equals("Diagnostic Update Delay"))
            {
                this.SetupDataItem(playerItem, "DiagnosticUpdateDelay", d => this._diagnosticUpdateDelayDataItem = d);
            }
            else if (pointer.Name.Equals("Logging"))
            {
                this.SetupDataItem(playerItem, "Logging", d => this._isLoggingDataItem = d);
            }
            else if (pointer.Name.Equals("Monitor"))
            {
                this.SetupDataItem(playerItem, "Monitor", d => this._isMonitorDataItem = d);
            }
            else if (pointer.Name.Equals("Config"))
            {
                this.SetupDataItem(playerItem, "Config", d => this._configDataItem = d);
                // The config is parsed when the item is first found, so config-backed columns show
                // real values straight away.
                this.ConfigDataItemChanged();
            }
        }

        /// <summary>
        /// Processes the synchronize item.
        /// </summary>
        /// <param name="pointer">This object represents the backbon datapointer object.</param>
        private void ProcessSyncItem(BackboneDataPointer pointer)
        {
            BackboneData playerItem = this.DataServer[pointer];

            if (playerItem == null)
            {
                return;
            }

            if (pointer.Name.Equals("Parent"))
            {
                this.SetupDataItem(playerItem, "SyncParent", d => this._syncParentItem = d);
            }
            else if (pointer.Name.Equals("Port"))
            {
                this.SetupDataItem(playerItem, "SyncPort", d => this._syncPortItem = d);
            }
            else if (pointer.Name.Equals("State"))
            {
                this.SetupDataItem(playerItem, "SyncState", d => this._syncStateItem = d);
            }
        }

        /// <summary>
        /// Processes data from the player's log debug stream.
        /// </summary>
        /// <param name="s">The XML data.</param>
        private void ProcessTransmissionLogData(string s)
        {
            if (!String.IsNullOrEmpty(s))
            {
                // Parse the XML data.
                string[] transferLogs, popLogs, missingContentLogs, scriptLogs;
                string rawXml;
                #region Script Log
                PlayerCommon.TryParseRawXmlString(s, RestrictedScriptLogView, out transferLogs, out popLogs, out missingContentLogs, out scriptLogs, out rawXml);

                // The script list is rebuilt from scratch on every parse, so changing the filter
                // and re-parsing the same XML gives a consistent view.
                this._playerScriptLogItems.Clear();

                if (scriptLogs != null)
                {
                    //indicator if all selected
                    bool selectall = this._filteredTasks.All(f => f.IsSelected == true);
                    bool selectedAllScriptActions = false;
                    bool selectedAllPlayerManagerTasks = false;

                    List<string> selectedTasks = new List<string>();

                    if (!selectall)
                    {
                        //check individal for other specialized masks
                        selectedAllScriptActions = this._filteredTasks.Any(f => String.Compare(f.Name, PlayerViewResources.ScriptAction, StringComparison.OrdinalIgnoreCase) == 0 && f.IsSelected == true);
                        selectedAllPlayerManagerTasks = this._filteredTasks.Any(f => String.Compare(f.Name, PlayerViewResources.PlayerManagerTasks, StringComparison.OrdinalIgnoreCase) == 0 && f.IsSelected == true);

                        //populate what's selected
                        foreach (var item in this._filteredTasks)
                        {
                            if (item.IsSelected)
                            {
                                selectedTasks.Add(item.Name);
                            }
                        }
                    }

                    //suppress all other lines except header in nologview even when we're deselected
                    //everything
                    int limit = scriptLogs.Count();
                    int cnt = 0;

                    foreach (var item in scriptLogs)
                    {
                        if (selectall)
                        {
                            this._playerScriptLogItems.Add(item);
                        }
                        else
                        {
                            foreach (var line in selectedTasks)
                            {
                                //mask "ScriptAction" exists...
                                if (selectedAllScriptActions && item.Contains(PlayerViewResources.ScriptActionMarker))
                                {
                                    this._playerScriptLogItems.Add(item);
                                    break;
                                }
                                //mask "PlayerManagerTasks" exist
                                if (selectedAllPlayerManagerTasks && item.Contains(PlayerViewResources.PlayerManagerTasksMarker))
                                {
                                    this._playerScriptLogItems.Add(item);
                                    break;
                                }
                                //normal, look for the line in specific script actions, when watcher stopped, this returns
                                //-1
                                if (item.IndexOf(line, StringComparison.OrdinalIgnoreCase) > 0)
                                {
                                    this._playerScriptLogItems.Add(item);
                                    break;
                                }
                            }

                            // When filtering, the last two lines are always shown whatever the
                            // selection. For example, with 10 lines the items at cnt 8 and 9 are
                            // added (cnt > 7). A line that also matched a filter is then added
                            // twice.
                            if (cnt > (limit - 3))
                            {
                                this._playerScriptLogItems.Add(item);
                            }
                            cnt++;
                        }
                    }

                }
                #endregion

                // Add to the observable properties.
                // these guys need to be blanked out on every refresh otherwise we'll keep adding more to the collection
                this._transmissionLogItems.Clear();
                this._missingContentItems.Clear();
                this._poPStatsItems.Clear();

                this.AddToObservable(this._transmissionLogItems, transferLogs);
                this.AddToObservable(this._missingContentItems, missingContentLogs);
                this.AddToObservable(this._poPStatsItems, popLogs);

                // Store the xml string so that we can update this value at a later time
                this._playerScriptLogsXMLString = rawXml;

                // Make sure we have all the informational troopers in all of the categories that need them.
                this.EnsurePostParsingMessages(s, popLogs, missingContentLogs);
            }

            // Update the observable for the datagrid
            this.NotifyPropertyChanged("CurrentStatistics");
        }

        /// <summary>
        /// Processes the window setting path item.
        /// </summary>
        /// <param name="pointer">This object represents the backbon datapointer object.</param>
        private void ProcessWindowSettingPathItem(BackboneDataPointer pointer)
        {
            BackboneData playerItem = this.DataServer[pointer];

            if (playerItem == null)
            {
                return;
            }

            if (pointer.Name.Equals("Left"))
            {
                this.SetupDataItem(playerItem, "Left", d => this._leftDataItem = d);
            }
            else if (pointer.Name.Equals("Top"))
            {
                this.SetupDataItem(playerItem, "Top", d => this._topDataItem = d);
            }
            else if (pointer.Name.Equals("Width"))
            {
                this.SetupDataItem(playerItem, "Width", d => this._widthDataItem = d);
            }
            else if (pointer.Name.Equals("Height"))
            {
                this.SetupDataItem(playerItem, "Height", d => this._heightDataItem = d);
            }
            else if (pointer.Name.Equals("State"))
            {
                this.SetupDataItem(playerItem, "WindowState", d => this._windowStateDataItem = d);
            }
            else if (pointer.Name.Equals("Style"))
            {
                this.SetupDataItem(playerItem, "WindowStyle", d => this._windowStyleDataItem = d);
            }
            else if (pointer.Name.Equals("Mouse Cursor"))
            {
                this.SetupDataItem(playerItem, "PlayerMouseCursor", d => this._playerMouseCursorItem = d);
            }
            else if (pointer.Name.Equals("Lock"))
            {
                this.SetupDataItem(playerItem, "PlayerWindowLock", d => this._playerWindowLockDataItem = d);
            }
        }

        /// <summary>
        /// Resets the log view back to its initial state.
        /// </summary>
        private void ResetTransmissionLog()
        {
            if (this._currentStatistics != null)
            {
                // Make sure the grid text is valid according to the status of the player.  If the player is connected,
                // notify user we're waiting for data, if not, say that the player is not active.
                if (WeAreConnected())
                {
                    this.ProcessTransmissionLogData(PlayerViewResources.InitializeStatistics);
                }
                else
                {
                    this.ProcessTransmissionLogData(PlayerViewResources.StatisticsNotAvailable);
                }
            }
        }

        private void ScriptStatusDataItemChanged()
        {
            if (this._scriptStatusDataItem != null && this._scriptStatusDataItem.Value != null)
            {
                string s = this._scriptStatusDataItem.Value as string;
                bool firstScriptStatusUpdate = this._scriptStatus == null;

                // A new status object is only built when the raw string differs from the stored
                // one. The first update does not raise "ScriptStatus" because nothing was bound to
                // it before. ConfigurationChanged is raised on every accepted update, including
                // the first.
                if (firstScriptStatusUpdate || this._scriptStatus.Value.Equals(s) == false)
                {
                    // An empty string leaves the previous script status in place.
                    if (!string.IsNullOrEmpty(s))
                    {
                        this._scriptStatus = new CurrentStatusData(s);
                        if (firstScriptStatusUpdate == false)
                        {
                            this.NotifyPropertyChanged("ScriptStatus");
                        }

                        EventHandler configHandlers = this._ConfigurationChanged;

                        if (configHandlers != null)
                        {
                            configHandlers(this, EventArgs.Empty);
                        }
                    }
                }
            }
        }

        private void SendLocalDataPreviewPulse()
        {
            XElement preview = new XElement("Preview",
                                            new XAttribute("Size", this._previewScale),
                                            new XAttribute("Frequency", PlayerCommon.LoadPreviewFrequency(this._connection.LocalServer)));

            this._connection.SendCommand(this._playerApplication, (int)PlayerCommands.LocalDataOn, preview.ToString());
        }

        private void SendLogPreviewPulse()
        {
            this._connection.SendCommand(this._playerApplication, (int)PlayerCommands.EnableTransmissionLogPreview, DateTime.Now.ToString());
        }

        /// <summary>
        /// This method sends a pulse to the scheduled player to continue sending screen captures.
        /// </summary>
        private void SendPreviewPulse()
        {
            XElement preview = new XElement("Preview",
                                            new XAttribute("Size", this._previewScale),
                                            new XAttribute("Frequency", PlayerCommon.LoadPreviewFrequency(this._connection.LocalServer)));

            this._connection.SendCommand(this._playerApplication, (int)PlayerCommands.EnablePreview, preview.ToString());
        }

        private void SendProofOfPlayPreviewPulse()
        {
            this._connection.SendCommand(this._playerApplication, (int)PlayerCommands.EnableProofOfPlayPreview, DateTime.Now.ToString());
        }

        /// <summary>
        /// Sets the  script task execution indidicator.
        /// </summary>
        /// <param name="indicator">if set to <c>true</c> [indicator].</param>
        private void SetScriptTaskEnabledIndidicator(bool indicator)
        {
            // The check needs the Config item to have been found. Both the compare and the write
            // go through the cached config instance.
            if (this._configDataItem != null && this._clientConfigInternal.ScriptTaskExecutionEnabled != indicator)
            {
                this.Config.ScriptTaskExecutionEnabled = indicator;
                this.SignalClientConfigWasModified();
            }
        }

        /// <summary>
        /// Sets the spot content interrupt.
        /// </summary>
        /// <param name="mode">The mode.</param>
        private void SetSpotContentInterrupt(int mode)
        {
            if (this._configDataItem != null && this._clientConfigInternal.SpotInterruptMode != mode)
            {
                this.Config.SpotInterruptMode = mode;
                this.SignalClientConfigWasModified();
            }
        }

        /// <summary>
        /// Performs a common set of steps for updating backbone data items.  It sets the data item, notifies
        /// the user if necessary and increases the subscribe count.  If the container makes it to the total
        /// number of backbone properties, we'll stop searching.
        /// </summary>
        /// <param name="dataItem">The backbone data item we need to set.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="updateProperty">The property update mechanism.</param>
        private void SetupDataItem(BackboneData dataItem, string propertyName, Action<BackboneData> updateProperty)
        {
            if (dataItem != null)
            {
                updateProperty(dataItem);
                // The item is only queued here. Its change events are hooked later, in the
                // completion block below, not straight away.
                this._subscribeList.Add(new Tuple<BackboneData, string, string, Action<BackboneData>>(dataItem, dataItem.Pointer.FullPath, propertyName, updateProperty));

                if (!string.IsNullOrEmpty(propertyName))
                {
                    this.NotifyPropertyChanged(propertyName);
                }
            }

            // The count goes up even when dataItem is null, so a property the search gave up on
            // still counts toward PropertyTotal and does not block completion.
            this._subscribeCount++;
            // Once every expected property has reported, found or not, the value events are hooked
            // for all collected items in one pass and PlayerItemsComplete is raised. Hooking
            // earlier could let an event fire while other items are still being delivered in their
            // own sequence.
            if (this._subscribeCount >= PlayerFolder.PropertyTotal)
            {
                // Since we've not updated all the data correctly, we cannot properly handle our subscribes
                // since they may mistakenly get suppressed during the update call (IsBatchDataFetchAllowed)
                // Also, we cant subscribe events from within a subscribe handler since the event may fire while still
                // processing other data items that must finish firing in their sequence.
                foreach (Tuple<BackboneData, string, string, Action<BackboneData>> tuple in this._subscribeList)
                {
                    this.HookUpEvent(tuple);
                }
                this._subscribeList.Clear();

                if (this._PlayerItemsComplete != null)
                {
                    this._PlayerItemsComplete(this, new EventArgs());
                }
            }
        }

        private void SetupItemSubscription(BackboneDataPointer pointer)
        {
            // Matching goes by the folder suffix of the pointer path. "|Settings|Window" has to be
            // tested before "|Settings", and "|Data|Hard Drive" is distinct from "|Data" because
            // EndsWith matches the whole tail.
            if (pointer.Path.EndsWith("|Settings|Window"))
            {
                this.ProcessWindowSettingPathItem(pointer);
            }
            else if (pointer.Path.EndsWith("|Data"))
            {
                this.ProcessDataPathItem(pointer);
            }
            else if (pointer.Path.EndsWith("|Settings"))
            {
                this.ProcessSettingPathItem(pointer);
            }
            else if (pointer.Path.EndsWith("|Data|Hard Drive"))
            {
                this.ProcessHardDrivePathItem(pointer);
            }
            else if (pointer.Path.EndsWith("|Settings|Sync"))
            {
                this.ProcessSyncItem(pointer);
            }
            else if (pointer.Path.EndsWith("|Settings|Offsets"))
            {
                this.ProcessOffsetItem(pointer);
            }
        }

        /// <summary>
        /// Sends player command to player asking it to set log preview mode.
        /// </summary>
        private void SetupPlayerPreviewLocalData()
        {
            this.WireUpPreviewDataItem();

            if (this._previewingLocalDataOperation == null)
            {

                // Like the log timer, this pulses at once and then every 15 seconds, and at most
                // one runs. The payload carries the preview scale and the server's preview
                // frequency.
                this._previewingLocalDataOperation = Observable.Timer(TimeSpan.Zero, new TimeSpan(0, 0, 15), this._scheduler).Subscribe(l =>
                {

                    this.SendLocalDataPreviewPulse();
                });
            }

        }

        /// <summary>
        /// Starts the initialization process.  The player properties are gathered once the given delay elapses.
        /// </summary>
        private void StartInitialization(int ms)
        {
            // The one-shot timer stops and detaches itself in GetPropertiesNow before the search
            // begins.
            DispatcherTimer longer = new DispatcherTimer();
            longer.Tick += this.GetPropertiesNow;
            longer.Interval = TimeSpan.FromMilliseconds(ms);
            longer.Start();
        }


        private void UnwirePreviewDataItem()
        {
            if (this._previewDataItem != null)
            {
                this._previewDataItem.ValueChanged -= this.PreviewDataItemValueChanged;
                // The value is blanked and the sheets emptied so the next wire-up starts from
                // nothing, not from a stale capture.
                this._previewDataItem.UnsubscribeToFile();
                this._previewDataItem.Value = string.Empty;
                this.LocalDataSheets = new LocalSheetsDictionary<string, string>();
            }
        }

        private void UpdateLocalDatapipeSource()
        {
            // This reads Config, which is never null, so before load it reflects an empty config.
            string localDataSource = this.Config.UseLocalDataPipeData ? PlayerViewResources.LocalDataPlayer : PlayerViewResources.LocalDataServer;
            this._localDataSource = string.Format(PlayerViewResources.LocalDataSource, localDataSource);
        }

        private bool WeAreConnected()
        {
            return string.Compare(this.Connected, "true", StringComparison.OrdinalIgnoreCase) == 0;
        }

        private void WireUpPreviewDataItem()
        {
            // Until the preview item has been found, wiring is skipped. It is never retried by
            // this method.
            if ((this._previewDataItem != null) == true)
            {
                // Unwiring first ensures the handler and the file subscription are attached only
                // once. It also clears the value and the sheets, and ProcessPreviewData below then
                // reloads them.
                this.UnwirePreviewDataItem();

                this._previewDataItem.ValueChanged += this.PreviewDataItemValueChanged;
                this._previewDataItem.SubscribeToFile();

                this.ProcessPreviewData();
            }
        }

        #endregion Methods

        /// <summary>
        /// This set of flags determines what type of commands we can send to the player in order to give it something to do
        /// </summary>
        public enum PlayerCommands
        {
            /// <summary>
            /// This is the first type and shouldn't be used.
            /// </summary>
            None,

            /// <summary>
            /// This enables the preview functionality in the player.
            /// </summary>
            EnablePreview,

            /// <summary>
            /// This disables the preview functionality in the player.
            /// </summary>
            DisablePreview,

            /// <summary>
            /// This command will cause a player to restart.
            /// </summary>
            PlayerRestart,

            /// <summary>
            /// This command causes the player to remove all its backed out content.
            /// </summary>
            PurgeCache,

            /// <summary>
            /// This turns on PlayerLog preview
            /// </summary>
            EnableTransmissionLogPreview,

            /// <summary>
            /// This turns off PlayerLog preview
            /// </summary>
            DisableTransmissionLogPreview,

            /// <summary>
            /// This turns on ProofOfPlay preview
            /// </summary>
            EnableProofOfPlayPreview,

            /// <summary>
            /// This turns off ProofOfPlay preview
            /// </summary>
            DisableProofOfPlayPreview,

            /// <summary>
            /// Runs a task.
            /// </summary>
            RunTask,

            /// <summary>
            /// Erases the script logs from the view.
            /// </summary>
            PurgeScriptLogs,

            /// <summary>
            /// The command values are the enum's positions as sent over the wire. New values have
            /// to go at the end so the existing numbers stay the same.
            /// </summary>
            ScreenOn,

            ScreenOff,

            LocalDataOn,

            LocalDataOff,
        }
    }
    #endregion
}
