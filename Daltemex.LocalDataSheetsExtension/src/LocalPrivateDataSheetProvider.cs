using Daltemex.Backbone;
using Daltemex.BackboneHelper.DataPipe;
using Daltemex.BackboneShared;
using Daltemex.Common;
using Daltemex.Communication.DataPipe;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Daltemex.LocalDataSheetsExtension {

    public sealed class LocalPrivateDataPipeServerSheetUpdatesArgs : EventArgs {
        public Guid ChangedItemGuid { get; private set; }

        public List<TelvidorCellItem> CellItems { get; private set; }

        public LocalPrivateDataPipeServerSheetUpdatesArgs(Guid changedItemGuid, List<TelvidorCellItem> cellItems) {
            // Cells is never null for subscribers, though it may be empty.
            if (cellItems == null) {
                throw new ArgumentNullException("cellItems");
            }
            ChangedItemGuid = changedItemGuid;
            CellItems = cellItems;
        }
    }

    /// <summary>
    /// Simplifies private data pipe usage for client applications. Keeps the sheet data
    /// in local persistent storage and synchronizes it with the data pipe server.
    /// </summary>
    public class LocalPrivateDataSheetProvider {
        #region members

        /// <summary>
        /// Cell address on sheet 19 whose arrival ends a primary run.
        /// </summary>
        private const string EndCellMarker = "GQ999";

        private readonly System.Collections.Generic.List<DataPipeCell> _updatedCells = new System.Collections.Generic.List<DataPipeCell>();

        /// <summary>
        /// Cells that we set to empty after an earlier primary run
        /// </summary>
        private Dictionary<string, DataPipeCell> _clearedCells;

        private bool _primaryRun;

        private readonly Object _dataUpdateSyncRoot = new Object();

        private readonly List<SheetNameChangedEventArgs> _sheetNameChanges = new List<SheetNameChangedEventArgs>();

        private Moxie.DataPipe3.Communication.DataPipeContainer _dataPipeContainer;

        private IUpdateNotificationService _notificationService;

        private IDataPipeDataSender _dataSender;

        private readonly LocalDataPipePersistentStore _persistentStore;

        private readonly LocalPrivateCellCache _cellCache;

        private bool _started;

        private readonly List<IDataItem> _writableSheetCollection;

        private readonly ReadOnlyCollection<IDataItem> _internalSheets; 

        #endregion

        #region properties

        public ReadOnlyCollection<IDataItem> Sheets {
            get {
                return _internalSheets;
            }
        }

        /// <summary>
        /// Local Sheet Data Folder
        /// </summary>
        /// <returns></returns>
        public IDataFolder LocalSheetsDataFolder {
            get {
                return _persistentStore.LocalSheetsDataFolder;
            }
        }

        public bool IsConnected {
            get {
                return _dataPipeContainer != null && _dataPipeContainer.IsConnected;
            }
        }

        /// <summary>
        /// Primary configuration.
        /// </summary>
        private DataPipeConfiguration _primary;

        public DataPipeConfiguration PrimaryConfiguration {
            get {
                return _primary;
            }
            set {
                _primary = value;
                if (_dataPipeContainer != null) {
                    _dataPipeContainer.PrimaryConfiguration = value;
                }
            }
        }

        /// <summary>
        /// Backup configuration.
        /// </summary>
        private DataPipeConfiguration _backup;

        public DataPipeConfiguration BackupConfiguration {
            get {
                return _backup;
            }
            set {
                _backup = value;
                if (_dataPipeContainer != null) {
                    _dataPipeContainer.BackupConfiguration = value;
                }
            }
        }

        /// <summary>
        /// Private event backing the Data Pipe connection status notifications.
        /// </summary>
        private event EventHandler<DpStatusChangedEventArgs> _dataPipeConnectionStatusChanged;

        /// <summary>
        /// Event that is raised when Data Pipe connection status has been changed.
        /// </summary>
        public event EventHandler<DpStatusChangedEventArgs> DataPipeConnectionStatusChanged {
            add {
                _dataPipeConnectionStatusChanged += value;
            }
            remove {
                _dataPipeConnectionStatusChanged -= value;
            }
        }

        /// <summary>
        /// Private event backing the sheet name change notifications.
        /// </summary>
        private event EventHandler<LocalPrivateSheetNameChangedArgs> _localDataPipeSheetNameChanged;

        /// <summary>
        /// Event that is raised when a Data Pipe sheet name has been changed.
        /// </summary>
        public event EventHandler<LocalPrivateSheetNameChangedArgs> LocalDataPipeSheetNameChanged {
            add {
                _localDataPipeSheetNameChanged += value;
            }
            remove {
                _localDataPipeSheetNameChanged -= value;
            }
        }

        private event EventHandler<LocalPrivateDataPipeServerSheetUpdatesArgs> _dataPipeServerSheetUpdated;

        public event EventHandler<LocalPrivateDataPipeServerSheetUpdatesArgs> DataPipeServerSheetUpdated {
            add {
                _dataPipeServerSheetUpdated += value;
            }
            remove {
                _dataPipeServerSheetUpdated -= value;
            }
        }

        #endregion properties

        public LocalPrivateDataSheetProvider(ITelvidorBackboneComponentInterface backboneRef, ICollection<IDataFolder> allFolders, ICollection<IDataItem> allItems) {
            if (backboneRef == null) {
                throw new ArgumentNullException("backboneRef");
            }

            if (allFolders == null) {
                throw new ArgumentNullException("allFolders");
            }

            if (allItems == null) {
                throw new ArgumentNullException("allItems");
            }

            _writableSheetCollection = new List<IDataItem>();
            _internalSheets = new ReadOnlyCollection<IDataItem>(_writableSheetCollection);

            var databaseProvider = backboneRef.TelvidorData.SQLiteCache.DatabaseProvider;
            _persistentStore = new LocalDataPipePersistentStore(backboneRef, databaseProvider, allFolders, allItems);
            _cellCache = new LocalPrivateCellCache(_persistentStore.UpdateDataItemValue);
        }

        /// <summary>
        /// Handles cells received from the server; during a primary run the cells are
        /// collected until the end marker cell arrives.
        /// </summary>
        private void DataUpdateReceived(IList<DataPipeCell> receivedData) {
            try {
                lock (_dataUpdateSyncRoot) {
                    if (!_primaryRun) {
                        // Outside a primary run, received cells go straight to the cache and to
                        // subscribers; invalid cells are dropped in both places.
                        _cellCache.Update(receivedData.Where(c => c.IsValid));
                        _notificationService.NotifySubscribers(receivedData.Where(c => c.IsValid));
                        return;
                    }
                    // if this is the first cell received in this primary run, then
                    // remember the existing values so that we can tell the client
                    // applications about any deviations
                    if (_clearedCells == null) {
                        // The first batch of a primary run takes a snapshot of the cache and
                        // clears it; the snapshot stays non-null until PrimaryRunComplete, so
                        // later batches of the same run add to _updatedCells without clearing
                        // again.
                        _clearedCells = _cellCache.Clear();
                    }
                    // Every cell of the run is held back, invalid ones included, and nothing
                    // reaches the cache or subscribers until the end marker cell arrives on sheet
                    // 19.
                    _updatedCells.AddRange(receivedData);

                    foreach (var cell in receivedData) {
                        // The end marker is cell GQ999 on sheet 19, compared without regard to
                        // case; the run ends when a batch carries it, even if that cell is not the
                        // last one in the batch.
                        if (cell.Cell.Sheet == 19) {
                            if (string.Compare(cell.Cell.CellString, EndCellMarker, StringComparison.OrdinalIgnoreCase) == 0) {
                                _primaryRun = false;
                                PrimaryRunComplete();
                                // Any cells after the marker in the same batch are still in
                                // _updatedCells, so they are applied by PrimaryRunComplete.
                                break;
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                System.Diagnostics.Trace.TraceError("Error: {0}", ex);
                // Other exceptions are traced and swallowed so one bad batch does not end the
                // receive callback; out of memory is rethrown.
                if (ex is OutOfMemoryException)
                    throw;
            }
        }

        private void PrimaryRunComplete() {
            // Must run while _clearedCells is set and before the blanked cells are appended below,
            // so the blanks reach subscribers but are never written to the cache.
            _cellCache.Update(_updatedCells.Where(c => c.IsValid));

            // Whatever is still in _clearedCells after this loop was held before the reconnect but
            // not sent in this run.
            foreach (var cell in _updatedCells) {
                if (_clearedCells.ContainsKey(cell.Cell.DPString)) {
                    _clearedCells.Remove(cell.Cell.DPString);
                }
            }

            foreach (var cell in _clearedCells.Values) {
                // Each stale cell is reported to subscribers with an empty value, e.g. if 10 cells
                // were cached and the server sent 8 of them, 2 blank updates go out.
                _updatedCells.Add(new DataPipeCell(cell.Cell, string.Empty));
            }
            _notificationService.NotifySubscribers(_updatedCells.Where(c => c.IsValid));
            _updatedCells.Clear();
            // Resetting to null makes the next primary run take a fresh snapshot.
            _clearedCells = null;

            // Name changes held back during the run are applied only now, after the run's cell
            // values, so they can share one flush.
            EnsureNameChangesAreSent();

            _primaryRun = false;
        }

        /// <summary>
        /// Ensures that all sheetName changes are synchonized with the client
        /// </summary>
        private void EnsureNameChangesAreSent() {
            try {
                Flush();

                // Changes are applied in the order they arrived; if one throws, the rest and the
                // Clear below are skipped, and the list keeps them until the next reconnect clears
                // it.
                foreach (var change in _sheetNameChanges) {
                    //Update the local data pipe
                    _persistentStore.UpdateName(change.SheetIndex, change.NewName);
                    //Notify subscribers
                    OnSheetNameChanged(change);
                }
                _sheetNameChanges.Clear();
            } catch (Exception ex) {
                System.Diagnostics.Trace.TraceError("Error in EnsureNameChangesAreSent {0}", ex);
            }
        }

        /// <summary>
        /// Updates private data pipe Sheet Data Item when Sheet name is changed.
        /// </summary>
        private void _DataPipe_SheetNameChanged(object sender, SheetNameChangedEventArgs e) {
            try {
                // we should wait and not do this until we have the rest of the cell values and then do it all in one transaction 
                if (_primaryRun) {
                    // During a primary run the name change is queued and applied in
                    // EnsureNameChangesAreSent once the end marker arrives.
                    _sheetNameChanges.Add(e);
                    return;
                }

                // flush the cache so that this doesn't get a isolated transaction all of its own
                Flush();

                //Update the local data pipe
                _persistentStore.UpdateName(e.SheetIndex, e.NewName);

                //Notify subscribers
                OnSheetNameChanged(e);

            } catch (Exception ex) {
                System.Diagnostics.Trace.TraceError("Error: {0}", ex);
                if (ex is OutOfMemoryException)
                    throw;
            }
        }

        /// <summary>
        /// Loads the local sheets and starts the Data Pipe Container.
        /// </summary>       
        public void Startup(string applicationName) {
            // Startup runs at most once; _started is set before the work, so a failed start is not
            // retried.
            if (_started) {
                return;
            }

            try {
                _started = true;

                _persistentStore.Initialize();

                // _internalSheets wraps this list, so Sheets shows the loaded sheets from here on.
                _writableSheetCollection.AddRange(_persistentStore.Sheets);
                var currentSheets = _persistentStore.Sheets.ToArray();
                _cellCache.Initialize(currentSheets);
                _notificationService = new LocalPrivateDataSheetSubscriberNotifier(OnDataPipeServerSheetUpdates, currentSheets);

                // Start data display only if Data Pipe Container does not exist.
                if (_dataPipeContainer == null) {
                    _dataPipeContainer = new Moxie.DataPipe3.Communication.DataPipeContainer(applicationName, new DefaultDataPipeClientLogger()) {
                        PrimaryConfiguration = _primary,
                        BackupConfiguration = _backup
                    };
                    // add events
                    _dataPipeContainer.ConnectionChanged += _DataPipe_ConnectionChanged;
                    _dataPipeContainer.DataUpdateReceived += _DataPipe_DataUpdateReceived;
                    _dataPipeContainer.SheetNameChanged += _DataPipe_SheetNameChanged;
                    _dataPipeContainer.StatusChanged += _DataPipe_StatusChanged;
                    // Sender built with 250 for the container; it is only created along with the
                    // container, so UpdateCells sends nothing before Startup.
                    _dataSender = new DataPipeSender(_dataPipeContainer, 250);

                    // Throws if _primary or its Address is null; the exception is only traced, and
                    // the container is then left unconnected.
                    if (_primary.IsEnabled && !string.IsNullOrEmpty(_primary.Address.Trim())) {
                        // The first status is announced here, before Init, so subscribers can see
                        // a state before the container reports any.
                        OnConnectioStatusChanged(DataPipeServerId.Primary, DataPipeConnectionStatus.Connecting);
                    } else {
                        OnConnectioStatusChanged(DataPipeServerId.Primary, DataPipeConnectionStatus.Disconnecting);
                    }

                    _dataPipeContainer.Init();
                }
            } catch (Exception ex) {
                System.Diagnostics.Trace.TraceError("Error: {0}", ex);
                if (ex is OutOfMemoryException)
                    throw;
            }
        }

        private void _DataPipe_DataUpdateReceived(object sender, DPClientReceiveEventArgs e) {
            DataUpdateReceived(e.ReceivedData);
        }

        private void _DataPipe_ConnectionChanged(object sender, DPClientConnectEventArgs e) {
            try {
                //If we've just connected then we are in a primary run, which in our applications (Gemini Scan)
                // means that we can safely clear local cache until we have a better way to detect this scenario
                if (e.Connected) {
                    // Any connect, primary or backup, starts a new primary run; name changes
                    // queued before it are dropped because the run brings the current names.
                    lock (_dataUpdateSyncRoot) {
                        _sheetNameChanges.Clear();
                        _primaryRun = true;
                    }
                }
            } catch (Exception ex) {
                System.Diagnostics.Trace.TraceError("Error: {0}", ex);
                if (ex is OutOfMemoryException)
                    throw;
            }
        }

        #region Event excecutors

        /// <summary>
        /// Excecutor of Data Pipe Connection status changed event.
        /// </summary>
        /// <param name="server"></param>
        /// <param name="connectStatus"></param>
        private void OnConnectioStatusChanged(DataPipeServerId server, DataPipeConnectionStatus connectStatus) {
            if (_dataPipeConnectionStatusChanged != null) {
                _dataPipeConnectionStatusChanged(this, new DpStatusChangedEventArgs(server, connectStatus));
            }
        }

        /// <summary>
        /// Excecutor of Data Pipe Sheet Name Changed event.
        /// </summary>
        /// <param name="e"></param>
        private void OnSheetNameChanged(SheetNameChangedEventArgs e) {
            if (_localDataPipeSheetNameChanged != null) {
                // Indexes Sheets directly, so a SheetIndex outside the loaded sheets throws;
                // callers catch and trace it.
                var changedSheetDataItem = Sheets[e.SheetIndex];
                var newEvent = new LocalPrivateSheetNameChangedArgs(
                    changedSheetDataItem,
                    e.SheetIndex);
                _localDataPipeSheetNameChanged(this, newEvent);
            }
        }

        private void OnDataPipeServerSheetUpdates(Guid guid, List<TelvidorCellItem> cells) {
            if (_dataPipeServerSheetUpdated != null) {
                _dataPipeServerSheetUpdated(this, new LocalPrivateDataPipeServerSheetUpdatesArgs(guid, cells));
            }
        }

        #endregion

        /// <summary>
        /// Flush all changes to persistent storage to improve performance.
        /// </summary>
        public void Flush() {
            try {
                if (_cellCache != null) {
                    // Takes the same lock as the data handlers so a flush never interleaves with a
                    // cache update.
                    lock (_dataUpdateSyncRoot) {
                        _cellCache.Flush();
                    }
                }
            } catch (Exception ex) {
                System.Diagnostics.Trace.TraceError("Error: {0}", ex);
                if (ex is OutOfMemoryException)
                    throw;
            }
        }

        /// <summary>
        /// Causes the provider to stop writing to the storage: values that are subsequently set
        /// are no longer saved persistently.
        /// </summary>
        public void DisablePersistenceLayer() {
            // Both the cache and the store are stopped; values set after this stay in memory only.
            _cellCache.SuspendUpdatesToStorage();
            _persistentStore.DisableSavesInStorage();
        }

        /// <summary>
        /// Shut down DataPipe Container when application is closed.
        /// </summary>
        public void Shutdown() {
            try {
                if (_dataPipeContainer != null) {
                    // Flushed before disconnecting so pending cache writes are stored.
                    Flush();
                    _dataPipeContainer.Disconnect();
                }
            } catch (Exception ex) {
                System.Diagnostics.Trace.TraceError("Error: {0}", ex);
                if (ex is OutOfMemoryException)
                    throw;
            }
        }

        public void UpdateCells(int sheetIndex, IEnumerable<TelvidorCellItem> cellItems) {
            DataPipeCell[] validDataPipeCells;
            try {
                //Convert cell items to data pipe cells and filter
                //any null values since they will have been filtered on the OSDC
                //level as well.
                validDataPipeCells = cellItems
                    .Select(c => CellConverter.Convert(sheetIndex, c))
                    .Where(c => c != null)
                    .ToArray();
                // A single cell with Priority set makes the whole batch go out at once, and then
                // the batch is not written to the local cache here.
                var considerAsPrimary = validDataPipeCells.Any(c => c.Priority);
                if (!considerAsPrimary) {
                    lock (_dataUpdateSyncRoot) {
                        _cellCache.Update(validDataPipeCells);
                        System.Diagnostics.Trace.TraceInformation("Phase 1 sending cells to DPS");
                    }
                }

                // Nothing is queued for later: cells changed while disconnected or during a
                // primary run are only kept locally.
                if (IsConnected && !_primaryRun && _dataSender != null) {
                    if (!considerAsPrimary) {
                        _dataSender.SendUpdates(validDataPipeCells);
                    } else {
                        _dataSender.SendImmediateCellUpdate(validDataPipeCells);
                    }

                }
            } catch (Exception ex) {
                System.Diagnostics.Trace.TraceError("Error: {0}", ex);
                if (ex is OutOfMemoryException)
                    throw;
            }
        }

        /// <summary>
        /// Returns the data item holding the private data pipe configuration.
        /// </summary>
        public IDataItem GetConfigurationDataItem() {
            return _persistentStore.PrivateDataPipeConfigurationItem;
        }

        void _DataPipe_StatusChanged(object sender, DpStatusChangedEventArgs e) {
            var message = string.Format(
                "Server={0} status={1}",
                e.Connection,
                e.ConnectionStatus);

            System.Diagnostics.Debug.WriteLine(message);
            OnConnectioStatusChanged(e.Connection, e.ConnectionStatus);
        }
    }
}
