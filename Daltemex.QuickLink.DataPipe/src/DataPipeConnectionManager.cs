/*
 * Keeps one primary and an optional backup connection to a data pipe server as static state, and
 * mirrors the cells the server pushes into DataPipeLocal. Open stores the config and calls Run,
 * which uses Init to rebuild both pipe objects and wire their handlers, then connects the primary
 * and tries the backup only if the primary flag is still false. Connected handlers clear the local
 * cell store and set their flag. Data-received handlers copy each cell in and, once the server
 * stops flagging initial loading, mark loading complete and publish the sheet names. ChangeServer
 * needs Open to have run first, since it uses the existing primary pipe object.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System.Globalization;
using Daltemex.Communication.DataPipe;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.DataPipe.Model;

namespace Daltemex.QuickLink.DataPipe
{
    internal static class DataPipeConnectionManager
    {
        #region Private variables

        /// <summary>
        /// The _data pipe config.
        /// </summary>
        private static DataPipeConfig _dataPipeConfig;

        /// <summary>
        /// The _primary data pipe.
        /// </summary>
        private static global::Daltemex.Communication.DataPipe.DataPipe _PrimaryDataPipe;

        /// <summary>
        /// The _backup data pipe.
        /// </summary>
        private static global::Daltemex.Communication.DataPipe.DataPipe _BackupDataPipe;

        /// <summary>
        /// The _initial data loading.
        /// </summary>
        private static bool _initialDataLoading;
        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets a value indicating whether this instance is primary connected.
        /// </summary>
        /// <value><c>true</c> if this instance is connected; otherwise, <c>false</c>.</value>
        public static bool IsPrimaryConnected { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is backup connected.
        /// </summary>
        /// <value><c>true</c> if this instance is backup connected; otherwise, <c>false</c>.</value>
        public static bool IsBackupConnected { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether a task is running.
        /// </summary>
        /// <value><c>true</c> if a task is running; otherwise, <c>false</c>.</value>
        public static bool TaskRunning { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Start the data pipe.
        /// </summary>
        /// <param name="dataPipeConfig">Data pipe config.</param>
        public static void Open(DataPipeConfig dataPipeConfig)
        {
            // Only the primary flag blocks a rebuild, so Open still runs Run when just the backup
            // is connected, and Init then tears that backup down.
            if (!IsPrimaryConnected)
            {
                // Only the first non-null config is kept; a later config passed to Open is
                // ignored, and ChangeServer is the way to replace it.
                if (_dataPipeConfig == null)
                {
                    _dataPipeConfig = dataPipeConfig;
                }

                Run();
            }
        }

        /// <summary>
        /// Changes the server ip.
        /// </summary>
        /// <param name="dataPipeConfig">Data pipe config.</param>
        public static void ChangeServer(DataPipeConfig dataPipeConfig)
        {
            // A null config keeps the stored one, so ChangeServer(null) reconnects to the same
            // endpoints.
            if (dataPipeConfig != null)
            {
                _dataPipeConfig = dataPipeConfig;
            }

            // Both pipes are disconnected before their host, port and identifier are rewritten.
            if (_PrimaryDataPipe != null)
            {
                _PrimaryDataPipe.DisconnectFromServer();
            }

            if (_BackupDataPipe != null)
            {
                _BackupDataPipe.DisconnectFromServer();
            }

            // The primary pipe object is reused, not recreated, so its event handlers from Init
            // stay attached exactly once.
            _PrimaryDataPipe.Host = _dataPipeConfig.Host;
            _PrimaryDataPipe.Port = Convert.ToInt32(_dataPipeConfig.Port, CultureInfo.CurrentCulture);
            _PrimaryDataPipe.UniqueIdentifier = _dataPipeConfig.ClientIdentifier;

            if (_dataPipeConfig.UseSecondary)
            {
                // The backup is built here only if none exists, for example when UseSecondary was
                // false at Open; handlers are attached only in this branch, so an existing backup
                // is never subscribed twice.
                if (_BackupDataPipe == null)
                {
                    _BackupDataPipe = new global::Daltemex.Communication.DataPipe.DataPipe();
                    _BackupDataPipe.Host = _dataPipeConfig.SecondaryHost;
                    _BackupDataPipe.Port = Convert.ToInt32(_dataPipeConfig.SecondaryPort, CultureInfo.CurrentCulture);
                    _BackupDataPipe.Connected += _BackupDataPipe_Connected;
                    _BackupDataPipe.DataReceived += _BackupDataPipe_DataReceived;
                    _BackupDataPipe.Disconnected += _BackupDataPipe_Disconnected;
                    _BackupDataPipe.ApplicationName = _dataPipeConfig.ApplicationName;
                    _BackupDataPipe.UniqueIdentifier = _dataPipeConfig.ClientIdentifier;
                    _BackupDataPipe.VersionString = Convert.ToString(Assembly.GetExecutingAssembly().GetName().Version, CultureInfo.InvariantCulture);
                    _BackupDataPipe.InitializeSocket(false, new Dictionary<int, string>());
                }
                else
                {
                    _BackupDataPipe.Host = _dataPipeConfig.SecondaryHost;
                    _BackupDataPipe.Port = Convert.ToInt32(_dataPipeConfig.SecondaryPort, CultureInfo.CurrentCulture);
                    _BackupDataPipe.UniqueIdentifier = _dataPipeConfig.ClientIdentifier;
                }
            }

            // The primary flag is set only by the Connected handler, so the backup is tried only
            // if that event has not set the flag by the time ConnectToServer returns.
            InitPrimaryConnection();

            if (!IsPrimaryConnected && _dataPipeConfig.UseSecondary)
            {
                InitBackupConnection();
            }
        }

        /// <summary>
        /// Send a cell value to the server.
        /// </summary>
        /// <param name="sheet">Sheet.</param>
        /// <param name="row">Row.</param>
        /// <param name="column">Column.</param>
        /// <param name="value">Value.</param>
        public static bool SendData(int sheet, int row, int column, string value)
        {
            // AddEx takes a list, so the single cell is wrapped in a one-item collection.
            bool result = false;
            List<DataPipeCellValue> cellValueCollection = new List<DataPipeCellValue>();
            global::Daltemex.Communication.DataPipe.DataPipeCell dataPipeCell = new global::Daltemex.Communication.DataPipe.DataPipeCell(sheet, row, column);
            cellValueCollection.Add(new DataPipeCellValue(dataPipeCell, value));

            // The primary is preferred whenever both are connected. The method returns false and
            // sends nothing when neither is connected; true only means the cell was handed to
            // AddEx, not that the server applied it.
            if (IsPrimaryConnected)
            {
                _PrimaryDataPipe.AddEx(cellValueCollection);
                result = true;
            }
            else if (IsBackupConnected)
            {
                _BackupDataPipe.AddEx(cellValueCollection);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Inits the primary connection.
        /// </summary>
        public static void InitPrimaryConnection()
        {
            // The identifier is reassigned on every connect so a value changed by ChangeServer
            // takes effect.
            _PrimaryDataPipe.UniqueIdentifier = _dataPipeConfig.ClientIdentifier;
            _PrimaryDataPipe.ConnectToServer(_dataPipeConfig.Host, Convert.ToInt32(_dataPipeConfig.Port, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Inits the backup connection.
        /// </summary>
        public static void InitBackupConnection()
        {
            // Requires the backup pipe to exist, which Init and ChangeServer ensure only when
            // UseSecondary is true; callers here check that flag first.
            _BackupDataPipe.UniqueIdentifier = _dataPipeConfig.ClientIdentifier;
            _BackupDataPipe.ConnectToServer(_dataPipeConfig.SecondaryHost, Convert.ToInt32(_dataPipeConfig.SecondaryPort, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Disconnect from primary.
        /// </summary>
        public static void DisconnectPrimary()
        {
            try
            {
                if (_PrimaryDataPipe != null)
                {
                    _PrimaryDataPipe.DisconnectFromServer();
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Disconnect from backup.
        /// </summary>
        public static void DisconnectBackup()
        {
            try
            {
                if (_BackupDataPipe != null)
                {
                    _BackupDataPipe.DisconnectFromServer();
                }
            }
            catch
            {
                throw;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Run data pipe.
        /// </summary>
        private static void Run()
        {
            // Guards a direct Run while the primary is up; Open already checks the same flag
            // before calling.
            if (IsPrimaryConnected)
            {
                throw new System.InvalidOperationException("Connectin is open.");
            }

            // Init must come first because it creates the pipe objects that the connect calls use.
            Init();
            InitPrimaryConnection();

            if (!IsPrimaryConnected && _dataPipeConfig.UseSecondary)
            {
                InitBackupConnection();
            }
        }

        /// <summary>
        /// Initiate the data pipe
        /// </summary>
        private static void Init()
        {
            // Old handlers are removed before the pipe is replaced so a late event from the
            // discarded pipe cannot change the shared flags.
            if (_PrimaryDataPipe != null)
            {
                _PrimaryDataPipe.Connected -= _DataPipe_Connected;
                _PrimaryDataPipe.DataReceived -= _DataPipe_DataReceived;
                _PrimaryDataPipe.Disconnected -= _DataPipe_Disconnected;
                _PrimaryDataPipe.DisconnectFromServer();
            }

            if (_BackupDataPipe != null)
            {
                _BackupDataPipe.Connected -= _BackupDataPipe_Connected;
                _BackupDataPipe.DataReceived -= _BackupDataPipe_DataReceived;
                _BackupDataPipe.Disconnected -= _BackupDataPipe_Disconnected;
                _BackupDataPipe.DisconnectFromServer();
                // The backup reference is dropped and its flag cleared here, since a new backup is
                // created below only when UseSecondary is set.
                _BackupDataPipe = null;
                IsBackupConnected = false;
            }

            // A new primary pipe is built on every Run, taking host, port, application name,
            // identifier and this assembly's version from the stored config.
            _PrimaryDataPipe = new global::Daltemex.Communication.DataPipe.DataPipe();
            _PrimaryDataPipe.Host = _dataPipeConfig.Host;
            _PrimaryDataPipe.Port = Convert.ToInt32(_dataPipeConfig.Port, CultureInfo.CurrentCulture);
            _PrimaryDataPipe.Connected += _DataPipe_Connected;
            _PrimaryDataPipe.DataReceived += _DataPipe_DataReceived;
            _PrimaryDataPipe.Disconnected += _DataPipe_Disconnected;
            _PrimaryDataPipe.ApplicationName = _dataPipeConfig.ApplicationName;
            _PrimaryDataPipe.UniqueIdentifier = _dataPipeConfig.ClientIdentifier;
            _PrimaryDataPipe.VersionString = Convert.ToString(Assembly.GetExecutingAssembly().GetName().Version, CultureInfo.InvariantCulture);
            _PrimaryDataPipe.InitializeSocket(false, new Dictionary<int, string>());

            // Without UseSecondary the backup stays null, so SendData and the disconnect methods
            // only use the primary.
            if (_dataPipeConfig.UseSecondary)
            {
                _BackupDataPipe = new global::Daltemex.Communication.DataPipe.DataPipe();
                _BackupDataPipe.Host = _dataPipeConfig.SecondaryHost;
                _BackupDataPipe.Port = Convert.ToInt32(_dataPipeConfig.SecondaryPort, CultureInfo.CurrentCulture);
                _BackupDataPipe.Connected += _BackupDataPipe_Connected;
                _BackupDataPipe.DataReceived += _BackupDataPipe_DataReceived;
                _BackupDataPipe.Disconnected += _BackupDataPipe_Disconnected;
                _BackupDataPipe.ApplicationName = _dataPipeConfig.ApplicationName;
                _BackupDataPipe.UniqueIdentifier = _dataPipeConfig.ClientIdentifier;
                _BackupDataPipe.VersionString = Convert.ToString(Assembly.GetExecutingAssembly().GetName().Version, CultureInfo.InvariantCulture);
                _BackupDataPipe.InitializeSocket(false, new Dictionary<int, string>());
            }
        }

        #region DataPipe events

        /// <summary>
        /// Handle the _DataPipe_Connected event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private static void _DataPipe_Connected(object sender, DPClientConnectEventArgs e)
        {
            // A Connected event reporting false is ignored and leaves the flag as it was.
            if (e.Connected)
            {
                // Clearing the store lets the server's initial data replace stale cells, and
                // _initialDataLoading starts the watch for the end of that initial load.
                DataPipeLocal.RemoveAllDataPipeCell();
                IsPrimaryConnected = e.Connected;
                _initialDataLoading = true;
            }
        }

        /// <summary>
        /// Handle the _BackupDataPipe_Connected event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private static void _BackupDataPipe_Connected(object sender, DPClientConnectEventArgs e)
        {
            if (e.Connected)
            {
                DataPipeLocal.RemoveAllDataPipeCell();
                IsBackupConnected = e.Connected;
                _initialDataLoading = true;
            }
        }

        /// <summary>
        /// Handle the _DataPipe_DataReceived event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private static void _DataPipe_DataReceived(object sender, DPClientReceiveEventArgs e)
        {
            // Cells are stored before the completion check, so the batch that ends the initial
            // load is already in DataPipeLocal when completion is signalled.
            DataReceived(e.ReceivedData);

            if (InitialDataLoadingCompleted(sender, e))
            {
                DataPipeLocal.InitialDataLoadingCompleted = true;
                // Sheet names come from a static member of the communication DataPipe class, not
                // from this event.
                DataPipeLocal.SheetNames = global::Daltemex.Communication.DataPipe.DataPipe.SheetNames;
            }
        }

        /// <summary>
        /// Handle the _BackupDataPipe_DataReceived event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private static void _BackupDataPipe_DataReceived(object sender, DPClientReceiveEventArgs e)
        {
            // Same flow as the primary handler; both share _initialDataLoading, so whichever pipe
            // finishes its initial load first signals completion.
            DataReceived(e.ReceivedData);

            if (InitialDataLoadingCompleted(sender, e))
            {
                DataPipeLocal.InitialDataLoadingCompleted = true;
                DataPipeLocal.SheetNames = global::Daltemex.Communication.DataPipe.DataPipe.SheetNames;
            }
        }

        /// <summary>
        /// Handle data received event.
        /// </summary>
        /// <param name="receivedData">Received Data.</param>
        private static void DataReceived(IList<DataPipeDataStruct> receivedData)
        {
            // Every received cell is converted into a model cell and passed to DataPipeLocal; an
            // empty list adds nothing.
            foreach (DataPipeDataStruct cell in receivedData)
            {
                global::Daltemex.Communication.DataPipe.DataPipeCell dataPipeCell = cell.Locator;
                int sheet = dataPipeCell.Sheet;
                int row = dataPipeCell.Row;
                int column = dataPipeCell.Column;
                string value = cell.Data;

                Model.DataPipeCell dataPipe = new Model.DataPipeCell(sheet, row, column, value);

                if (dataPipe != null)
                {
                    DataPipeLocal.AddDataPipeCell(dataPipe);
                }
            }
        }

        /// <summary>
        /// Check if initial data loading completed.
        /// </summary>
        /// <returns><c>true</c>, if DataPipeLocal.DataPipeCellCollection is complete, <c>false</c> otherwise.</returns>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private static bool InitialDataLoadingCompleted(object sender, DPClientReceiveEventArgs e)
        {
            // Fires once per connection. Example: after Connected sets the flag, batches with
            // LoadingInitialServerData true return false, the first batch with it false returns
            // true and resets the flag, and every later batch returns false until the next
            // Connected.
            if (_initialDataLoading && !e.LoadingInitialServerData)
            {
                _initialDataLoading = false;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Handle the _DataPipe_Disconnected event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private static void _DataPipe_Disconnected(object sender, DPClientDisconnectEventArgs e)
        {
            // Only the flag and the pending-load marker are reset; cached cells stay in
            // DataPipeLocal and no reconnect is attempted here.
            IsPrimaryConnected = false;
            _initialDataLoading = false;
        }

        /// <summary>
        /// Handle the _BackupDataPipe_Disconnected event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private static void _BackupDataPipe_Disconnected(object sender, DPClientDisconnectEventArgs e)
        {
            // Because _initialDataLoading is shared, a backup disconnect also cancels a primary
            // initial load still in progress.
            IsBackupConnected = false;
            _initialDataLoading = false;
        }

        #endregion

        #endregion
    }
}
