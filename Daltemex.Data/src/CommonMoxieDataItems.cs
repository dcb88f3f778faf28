/*
 * Publishes a fixed set of string items under an application's folder on the data server and keeps
 * them up to date. The constructor works out the folder locator, then either publishes at once or
 * waits for the connection's Initialized event. Publish builds the folder chain, writes the
 * version, machine name, start time and empty status and log, and then raises
 * CommomPropertiesInitialized. The Update methods and ScriptStatus share the folder that Publish
 * found, and every write goes through SetItem, which drops writes made before publishing or after
 * Shutdown.
 */
using System;
using System.Reflection;
using Daltemex.Configuration;

namespace Daltemex.Data
{
    /// <summary>
    /// The items every application publishes in its folder on the data server: current status,
    /// log, script status, version, machine and start time. Publishing waits for the connection
    /// to be initialized; CommomPropertiesInitialized tells when the items are there.
    /// </summary>
    public partial class CommonMoxieDataItems
    {
        public const string CurrentStatusItemName = "Current Status";
        public const string LogItemName = "Log";
        public const string ScriptStatusItemName = "Script Status";
        public const string VersionItemName = "Version";
        public const string MachineNameItemName = "Machine Name";
        public const string StartTimeItemName = "Start Time";

        private readonly BackboneConnection _Connection;
        private readonly Assembly _Assembly;
        private readonly string _Locator;
        /// <summary>
        /// Null until Publish has run; SetItem and ScriptStatus both read null as nothing published
        /// yet.
        /// </summary>
        private BackboneDataFolder _Folder;
        /// <summary>
        /// Set only by Shutdown and read by SetItem and Connection_Initialized, so nothing is
        /// written once it is true.
        /// </summary>
        private bool _IsShutdown;

        /// <param name="folderLocator">The application's folder: a path ("||System|Installed|App"),
        /// or a name under "||System|Installed".</param>
        public CommonMoxieDataItems(BackboneConnection connection, Assembly assembly, string folderLocator)
        {
            // The connection is required because every folder and item is published through it;
            // the assembly may be null and then gives an empty version.
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            _Connection = connection;
            _Assembly = assembly;
            // There are three cases. Null or empty uses the connection's own application folder. A
            // locator that already starts at the root path is kept as it is. A bare name such as
            // "Player" becomes "||System|Installed|Player".
            _Locator = string.IsNullOrEmpty(folderLocator) ? connection.ApplicationRemoteFolderLocator
                : folderLocator.StartsWith(BackboneDataPointer.RootPath, StringComparison.Ordinal) ? folderLocator
                : "||System|Installed|" + folderLocator;
            // When the connection is already initialized, the items are published during
            // construction, so CommomPropertiesInitialized fires before any caller could
            // subscribe; IsInitialized tells a caller that this happened.
            if (connection.IsInitialized)
            {
                Publish();
            }
            else
            {
                connection.Initialized += Connection_Initialized;
            }
        }

        public event EventHandler CommomPropertiesInitialized;

        public bool IsInitialized { get; private set; }

        public BackboneDataFolder Folder
        {
            get { return _Folder; }
        }

        public void UpdateCurrentStatus(string status)
        {
            SetItem(CurrentStatusItemName, status);
        }

        public void UpdateLog(string log)
        {
            SetItem(LogItemName, log);
        }

        public void UpdateScriptStatus(string status)
        {
            SetItem(ScriptStatusItemName, status);
        }

        public void UpdateScriptStatus(CurrentStatusData status)
        {
            // A null status is published as an empty string, which ScriptStatus reads back as a
            // new empty status.
            SetItem(ScriptStatusItemName, status == null ? string.Empty : status.Value);
        }

        /// <summary>The script status as published (an empty status before anything was).</summary>
        public CurrentStatusData ScriptStatus
        {
            get
            {
                var item = _Folder == null ? null : _Folder.FindItem(ScriptStatusItemName);
                var text = item == null ? null : item.Value as string;
                // A missing item, a value that is not a string, or an empty string all give an
                // empty CurrentStatusData instead of null.
                return string.IsNullOrEmpty(text) ? new CurrentStatusData() : new CurrentStatusData(text);
            }
        }

        /// <summary>Stops publishing; later updates are dropped.</summary>
        public void Shutdown()
        {
            _IsShutdown = true;
            _Connection.Initialized -= Connection_Initialized;
        }

        private void Connection_Initialized(object sender, EventArgs e)
        {
            // The handler unsubscribes first, so the items are published once even if the
            // connection raises Initialized again.
            _Connection.Initialized -= Connection_Initialized;
            if (!_IsShutdown)
            {
                Publish();
            }
        }

        private void Publish()
        {
            var folder = _Connection.Root;
            // Descends from the connection's root one name of the locator at a time, asking
            // AppendPublishFolder for each level, so the whole folder chain exists before any item
            // is written.
            foreach (var name in new BackboneDataPointer(_Locator).Names)
            {
                folder = _Connection.AppendPublishFolder(folder, name);
            }
            // Assigned before the SetItem calls below, because SetItem does nothing while the
            // folder is null.
            _Folder = folder;
            SetItem(VersionItemName, _Assembly == null ? string.Empty : _Assembly.GetName().Version.ToString());
            SetItem(MachineNameItemName, Environment.MachineName);
            // Uses UTC in the round-trip "o" format, so the value parses back exactly and reads
            // the same whatever time zone the reader is in.
            SetItem(StartTimeItemName, DateTime.UtcNow.ToString("o"));
            // Status and log are reset to empty on every publish, so values left from an earlier
            // run are overwritten.
            SetItem(CurrentStatusItemName, string.Empty);
            SetItem(LogItemName, string.Empty);
            // Set before the event is raised, so handlers already see the items as published.
            IsInitialized = true;
            CommomPropertiesInitialized?.Invoke(this, EventArgs.Empty);
        }

        private void SetItem(string name, string value)
        {
            if (_Folder == null || _IsShutdown)
            {
                return;
            }
            // Reuses an existing item of that name, so repeated updates change its value instead
            // of adding items; a found entry that is not a BackboneDataItem counts as missing.
            var item = _Folder.FindItem(name) as BackboneDataItem;
            if (item == null)
            {
                _Connection.AppendPublishItem(_Folder, new BackboneDataItem(name, value ?? string.Empty, BackboneDataType.StringDataType));
            }
            else
            {
                item.Value = value ?? string.Empty;
            }
        }
    }
}
