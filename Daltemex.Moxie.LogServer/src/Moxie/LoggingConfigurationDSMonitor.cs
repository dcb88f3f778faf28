/*
 * Watches a data server item that holds a log server configuration and reports its current text to
 * listeners through PropertyChanged. The constructor derives the item's path from the connection's
 * application remote folder and starts resolving a shared default log configuration item. Start
 * then resolves the configuration item itself, either at once or when its pointer raises
 * PointerResolved. From then on, ValueChanged on the item feeds DataItemValue.
 * UpdateLogServerConfiguration writes a new configuration back and, when that text parses,
 * rewrites the connection settings held in the default item. Close detaches the handlers and drops
 * the connection, after which Start throws.
 */
using Daltemex.Data;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.Serialization;
using System;
using System.ComponentModel;
using System.Globalization;

namespace Daltemex.Moxie.LogServer.Moxie
{
    internal class LoggingConfigurationDSMonitor : INotifyPropertyChanged
    {
        private event PropertyChangedEventHandler _PropertyChanged;

        private const string DATASERVER_PATH_SEPARATOR = "|";
        /// <summary>
        /// Absolute data server path resolved in SubscribeToDefaultLogServerItem, unlike
        /// MonitorDataServerPath, which is built from the connection.
        /// </summary>
        private const string DEFAULT_LOG_CONFIG = "||System|Global Defaults|Default Log Configuration";

        private readonly string _DataItemName;

        /// <summary>
        /// Set only once the monitored pointer resolves; until then UpdateLogServerConfiguration
        /// does nothing and returns false.
        /// </summary>
        private Daltemex.Data.BackboneDataItem _ConfigDataItem;
        private Daltemex.Data.BackboneDataPointer _ConfigDataItemPointer;
        private Daltemex.Data.BackboneConnection _Connection;
        private string _DataItemValue;

        /// <summary>
        /// Stays null if the default pointer fails to resolve or the lookup yields no data item, in
        /// which case UpdateDefaultConfigurationItem skips the shared default.
        /// </summary>
        private Daltemex.Data.BackboneDataItem _DefaultLogServerDataItem;
        /// <summary>
        /// Limits ProcessDefaultLogConfiguration to one nested re-subscribe when reading the
        /// default item throws.
        /// </summary>
        private bool _RetryingDefaultLogConfig;


        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _PropertyChanged += value;
            }
            remove
            {
                _PropertyChanged -= value;
            }
        }

        public string DataItemValue
        {
            get { return _DataItemValue; }
            private set
            {
                // The comparison ignores case and treats two nulls as equal. Changing "ABC" to
                // "abc" keeps the old casing and raises no event, and null to null raises nothing.
                if (string.Compare(_DataItemValue, value, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    _DataItemValue = value;
                    OnPropertyChanged(nameof(DataItemValue));
                }
            }
        }


        public string MonitorDataServerPath { get; private set; }


        /// <summary>
        /// Becomes true the first time a non-null value is seen; the code shown never sets it back
        /// to false.
        /// </summary>
        public bool LogConfigurationIsAvailable { get; private set; }


        public LoggingConfigurationDSMonitor(Daltemex.Data.BackboneConnection connection, string dataItemName)
        {
            if (connection == null)
                throw new ArgumentNullException(nameof(connection));

            if (connection.ApplicationRemoteFolder == null)
                throw new ArgumentException("application remote folder is null. invalid data layer state", nameof(connection));

            if (connection.ApplicationRemoteFolder.Pointer == null)
                throw new ArgumentException("application remote folder pointer null. invalid data layer state", nameof(connection));

            if (dataItemName == null)
                throw new ArgumentNullException(nameof(dataItemName));

            // IsNullOrWhiteSpace also covers the empty case, so names such as "" or "   " are
            // rejected here after the null check above.
            if (string.IsNullOrEmpty(dataItemName) || string.IsNullOrWhiteSpace(dataItemName))
                throw new ArgumentException("is empty or whitespaces", nameof(dataItemName));

            _Connection = connection;

            _DataItemName = dataItemName;

            // The path must be known before Start resolves it. The default item subscription
            // starts here, so it may already be resolved before Start is called.
            BuildPathToLogginConfiguration(_Connection.ApplicationRemoteFolder.Pointer.ToString(), _DataItemName);
            SubscribeToDefaultLogServerItem();
        }


        private LoggingConfigurationDSMonitor()
        {
            // no Start for you.
        }


        public void Close()
        {
            CloseInternal();
        }


        public void Start()
        {
            StartInternal();
        }


        public bool UpdateLogServerConfiguration(string newConfig)
        {
            if (_ConfigDataItem != null)
            {
                // A null current value always counts as a change. Otherwise text that differs only
                // in case is treated as unchanged and nothing is written.
                if (_ConfigDataItem.Value == null || string.Compare(newConfig, (string)_ConfigDataItem.Value, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    // Also update global defaults
                    UpdateDefaultConfigurationItem(newConfig);

                    _ConfigDataItem.Value = newConfig;
                    return true; // changes
                }
            }

            return false; // no changes
        }


        private void BuildPathToLogginConfiguration(string basePath, string dataItemPath)
        {
            var baseLastDash = basePath.LastIndexOf(DATASERVER_PATH_SEPARATOR, StringComparison.OrdinalIgnoreCase);

            // LastIndexOf gives -1 when the separator is missing and 0 when it only leads the
            // string; both are rejected. For example, basePath "||A|B" with name "X" passes,
            // because the last "|" is at index 3, and yields "||A|B|Settings|X".
            if (baseLastDash < 1)
                throw new ArgumentException("data item name");

            MonitorDataServerPath = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}{3}{4}", basePath, DATASERVER_PATH_SEPARATOR, "Settings", DATASERVER_PATH_SEPARATOR, dataItemPath);
        }


        private void CloseInternal()
        {
            UnwireEvents();

            _ConfigDataItem = null;
            _ConfigDataItemPointer = null;

            _Connection = null;
        }

        private void ConfigurationWasResolved(Daltemex.Data.BackboneDataPointer pointer)
        {
            // Looks the item up through the connection's indexer. The ValueChanged handler is
            // attached before the current value is pushed, so later updates keep reaching clients.
            _ConfigDataItem = _Connection[pointer] as Daltemex.Data.BackboneDataItem;

            if (_ConfigDataItem == null)
            {
                throw new InvalidOperationException("data layer invalid state. pointer is valid but data item is null");
            }

            _ConfigDataItem.ValueChanged += OnConfigDataItemValueChanged;

            SetConfigValueForClients(_ConfigDataItem);
        }


        private void DefaultLogLogServerPointerResolved(object sender, Daltemex.Data.PointerResolvedEventArgs e)
        {
            if (sender is Daltemex.Data.BackboneDataPointer pointer)
            {
                // The handler is removed whether or not resolution succeeded. After a failure
                // nothing retries, and the default item stays null.
                pointer.PointerResolved -= DefaultLogLogServerPointerResolved;

                if (e.Successful)
                {
                    ProcessDefaultLogConfiguration(pointer);
                }
            }
        }


        private void OnConfigDataItemPointerResolved(object sender, Daltemex.Data.PointerResolvedEventArgs e)
        {
            if (sender is Daltemex.Data.BackboneDataPointer pointer)
            {
                pointer.PointerResolved -= OnConfigDataItemPointerResolved;

                if (pointer.IsValid)
                {
                    ConfigurationWasResolved(pointer);
                }
                else
                {
                    // Thrown from inside the PointerResolved handler, so the exception surfaces
                    // wherever the data layer raises that event.
                    throw new InvalidOperationException("data layer invalid state. pointer is NOT valid");
                }
            }
        }


        private void OnConfigDataItemValueChanged(object sender, EventArgs e)
        {
            SetConfigValueForClients(sender as Daltemex.Data.BackboneDataItem);
        }


        private void OnPropertyChanged(string propertyName)
        {
            _PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        private void ProcessDefaultLogConfiguration(BackboneDataPointer pointer)
        {
            try
            {
                // Reading the item through the connection can throw; the catch below treats that
                // as a reason to resolve the pointer again.
                _DefaultLogServerDataItem = _Connection[pointer] as Daltemex.Data.BackboneDataItem;
                if (_DefaultLogServerDataItem != null)
                {
                    _DefaultLogServerDataItem.ValueChanged += _DefaultLogServerDataItem_ValueChanged;
                }
            }
            catch (Exception)
            {
                // Any failure while reading the item starts the resolve over. A failure during
                // that restarted resolve is passed to the caller instead of retrying again.
                if (_RetryingDefaultLogConfig)
                    throw;
                // The flag is raised only for the nested call, and finally clears it. A failure in
                // a later, separate attempt, such as one that arrives through the PointerResolved
                // handler, can therefore retry once more.
                _RetryingDefaultLogConfig = true;
                try
                {
                    SubscribeToDefaultLogServerItem();
                }
                finally
                {
                    _RetryingDefaultLogConfig = false;
                }
            }

        }


        private void SetConfigValueForClients(BackboneDataItem dataItem)
        {
            // When the item or its value is null, DataItemValue becomes null, which raises
            // PropertyChanged only if a value was set before.
            if (dataItem != null && dataItem.Value != null)
            {
                LogConfigurationIsAvailable = true;
                DataItemValue = _ConfigDataItem.Value.ToString();
            }
            else
            {
                DataItemValue = null;
            }
        }


        private void StartInternal()
        {
            if (_Connection == null)
            {
                throw new InvalidOperationException("object is closed.");
            }

            // A pointer that is already valid is handled synchronously; otherwise its
            // PointerResolved event completes the setup later.
            _ConfigDataItemPointer = _Connection.ResolvePointer(this.MonitorDataServerPath);

            if (_ConfigDataItemPointer.IsValid) // got the data item really fast
            {
                ConfigurationWasResolved(_ConfigDataItemPointer);
            }
            else
            {
                _ConfigDataItemPointer.PointerResolved += OnConfigDataItemPointerResolved;
            }
        }

        private void SubscribeToDefaultLogServerItem()
        {
            // Resolves the same way as StartInternal: synchronously when the pointer is already
            // valid, otherwise through DefaultLogLogServerPointerResolved.
            var logConfigPointer = _Connection.ResolvePointer(DEFAULT_LOG_CONFIG);
            if (logConfigPointer.IsValid) // got the data item really fast
            {
                ProcessDefaultLogConfiguration(logConfigPointer);
            }
            else
            {
                logConfigPointer.PointerResolved += DefaultLogLogServerPointerResolved;
            }
        }


        private void UnwireEvents()
        {
            // Detaches every handler this object attached so that the data layer stops calling
            // back into a closed monitor.
            if (_ConfigDataItemPointer != null)
            {
                _ConfigDataItemPointer.PointerResolved -= OnConfigDataItemPointerResolved;
            }

            if (_ConfigDataItem != null)
            {
                _ConfigDataItem.ValueChanged -= OnConfigDataItemValueChanged;
            }

            if (_DefaultLogServerDataItem != null)
            {
                _DefaultLogServerDataItem.ValueChanged -= _DefaultLogServerDataItem_ValueChanged;
            }
        }


        private void UpdateDefaultConfigurationItem(string newConfig)
        {
            ISerializerService svc = ConfigurationUtility.BuildSerializerService();

            ILogServerConfiguration servConfig = null;
            string[] errors = null;
            // The new text must parse as a server configuration; if it doesn't, the default item
            // is left untouched.
            bool success = ConfigurationUtility.TryGetLogServerConfiguration(svc, newConfig, out servConfig, out errors);
            IClientLogServerConfiguration clientConfig;

            if (success && _DefaultLogServerDataItem != null)
            {
                var createdClient = false;
                // An empty or missing default starts from a fresh client configuration whose
                // minimum free disk percent is 10, and that configuration is always filled in
                // below.
                if (_DefaultLogServerDataItem.Value == null || string.IsNullOrEmpty(_DefaultLogServerDataItem.Value as string))
                {
                    createdClient = true;

                    clientConfig = new ClientLogServerConfiguration();
                    clientConfig.MinimumFreeDiskPercent = 10;
                }
                else
                {

                    string currentConfig = _DefaultLogServerDataItem.Value as string;
                    // An existing default that can't be parsed aborts the whole update, so it is
                    // never overwritten with partial data.
                    if (!ConfigurationUtility.GetClientConfigFromString(currentConfig, out clientConfig, out errors))
                        return;
                }

                if (clientConfig != null)
                {
                    // The connection fields are overwritten only when the client configuration was
                    // just created, lacks a default path or server name, or names a default path
                    // that prefixes this item's pointer.
                    if (createdClient || string.IsNullOrEmpty(clientConfig.DefaultLogServerPath) || string.IsNullOrEmpty(clientConfig.LogServer) || _ConfigDataItem.Pointer.ToString().StartsWith(clientConfig.DefaultLogServerPath, StringComparison.OrdinalIgnoreCase))
                    {
                        clientConfig.LogServer = servConfig.Communication.LogServerName;
                        clientConfig.HttpPort = servConfig.Communication.HttpPort;
                        clientConfig.HttpsPort = servConfig.Communication.HttpsPort;
                        // Any protocol other than LogServerProtocol.Http is written as "Https".
                        clientConfig.Protocol = (servConfig.Communication.Protocol == LogServerProtocol.Http ? "Http" : "Https");
                        clientConfig.ClientCertificate = servConfig.Communication.ClientCertificate;
                        clientConfig.LogToPipe = servConfig.ExcludeDataServerLogging;

                        // The default path is set to the configuration item's grandparent pointer,
                        // which later updates test with StartsWith.
                        clientConfig.DefaultLogServerPath = _ConfigDataItem.Parent.Parent.Pointer.ToString();
                    }

                }

                if (_DefaultLogServerDataItem != null)
                {
                    string updatedString = string.Empty;
                    // The default item is written only when the client configuration serializes
                    // without error.
                    success = ConfigurationUtility.GetStringFromClientConfig(clientConfig, out updatedString, out errors);
                    if (success)
                    {
                        _DefaultLogServerDataItem.Value = updatedString;

                    }

                }
            }
        }

        /// <summary>
        /// Attached to the default item so that UnwireEvents has a matching handler to remove; it
        /// reacts to no change.
        /// </summary>
        private void _DefaultLogServerDataItem_ValueChanged(object sender, EventArgs e)
        {
        }
    }
}
