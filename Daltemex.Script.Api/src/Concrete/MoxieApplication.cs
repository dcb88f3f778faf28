namespace Daltemex.Script.Api.Concrete
{
    using System;
    using System.Collections.Generic;

    using Daltemex.Configuration;
    using Daltemex.Data;
    using Daltemex.Script.Api.Concrete.V3;

    /// <summary>
    ///     MoxieApplication class
    /// </summary>
    public sealed class MoxieApplication : IMoxieApplication
    {
        private readonly Dictionary<string, MoxieItem> _applicationItems = new Dictionary<string, MoxieItem>(StringComparer.OrdinalIgnoreCase);

        private readonly MoxieFolder _appFolder;

        private readonly MoxieCoreAppData _coreApp;

        private readonly object _gate = new object();

        private IMoxieItem _configItem;

        private bool _initialized;

        private IMoxieItem _statusItem;

        private IMoxieItem _scriptStatusItem;

        /// <summary>
        ///     Gets the Guid
        /// </summary>
        public Guid Guid
        {
            get { return _appFolder.Guid; }
        }

        /// <summary>
        ///     Gets the IsDeleted value
        /// </summary>
        public bool IsDeleted
        {
            get { return _appFolder.IsDeleted; }
        }

        /// <summary>
        ///     Gets the Locator value
        /// </summary>
        public string Locator
        {
            get { return _appFolder.Locator; }
        }

        /// <summary>
        ///     Gets the Name value
        /// </summary>
        public string Name
        {
            get { return _appFolder.Name; }
        }

        /// <summary>
        ///     Gets the Type value
        /// </summary>
        public string Type
        {
            get { return _coreApp.ApplicationType; }
        }

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="coreApp"></param>
        internal MoxieApplication(MoxieCoreAppData coreApp)
        {
            if (coreApp == null)
            {
                throw new ArgumentNullException("coreApp");
            }

            _coreApp = coreApp;
            _appFolder = new MoxieFolder(coreApp.Folder, null, coreApp.ApplicationType);
        }

        /// <summary>
        ///     Add (or Override) the a metadata field value
        /// </summary>
        /// <param name="fieldName">Metadata field name</param>
        /// <param name="value">Metadata field value</param>
        public void AddMetadataFieldValue(string fieldName, object value)
        {
            _appFolder.AddMetadataFieldValue(fieldName, value);
        }

        /// <summary>
        ///     Determines whether the metadata field exists for the applicaiton
        /// </summary>
        /// <param name="fieldName">Metadata field name</param>
        /// <returns>Returns a boolean value if the metadata field exists</returns>
        public bool ExistsMetadataField(string fieldName)
        {
            return _appFolder.ExistsMetadataField(fieldName);
        }

        /// <summary>
        ///     Gets the current status value which is a timestamp and message
        /// </summary>
        /// <returns>
        ///     Current status object value (CurrentStatus) of the MoxieApplication. If non exists, it returns a empty string.
        /// </returns>
        public string GetCurrentStatus()
        {
            var currentStatusData = GetCurrentStatusData();
            if (currentStatusData != null)
            {
                // The timestamp is printed as stored, without the local-time conversion that
                // GetCurrentStatusDateTime applies.
                return string.Format("{0} {1}", currentStatusData.UtcLocalTimeStamp, currentStatusData.Message);
            }

            return string.Empty;
        }

        /// <summary>
        ///     Gets the current status value timestamp (UTC Local Time)
        /// </summary>
        /// <returns>Current status value (CurrentStatus) Utc local timestamp</returns>
        public DateTime GetCurrentStatusDateTime()
        {
            var currentStatusData = GetCurrentStatusData();
            if (currentStatusData != null)
            {
                return currentStatusData.UtcLocalTimeStamp.ToLocalTime();
            }

            // Unlike the string getters, which return an empty string, this throws when there is
            // no status, using the property name as the message.
            throw new InvalidOperationException(MoxieApplicationProperty.Instance.CurrentStatus);
        }

        /// <summary>
        ///     Gets the current scripts tasks status value which is a timestamp and message
        /// </summary>
        /// <returns>
        ///     Current Scripts Tasks status object value of the MoxieApplication. If non exists, it returns a empty
        ///     string.
        /// </returns>
        public string GetCurrentScriptTasksStatus()
        {
            var currentStatusData = GetCurrentScriptTasksStatusData();
            if (currentStatusData != null)
            {
                return string.Format("{0} {1}", currentStatusData.UtcLocalTimeStamp, currentStatusData.Value);
            }

            return string.Empty;
        }

        /// <summary>
        ///     Gets the current scripts tasks status value timestamp (UTC Local Time)
        /// </summary>
        /// <returns>Current Scripts Tasks status value (CurrentStatus) Utc local timestamp</returns>
        public DateTime GetCurrentScriptTasksStatusDateTime()
        {
            // This reads the ScriptStatus property directly, while GetCurrentScriptTasksStatus
            // picks ScriptStatus or CurrentStatus by version, but both cache into the same field,
            // so whichever runs first decides the item both use.
            var statusdata = GetScriptStatusData();
            if (statusdata != null)
            {
                return statusdata.UtcLocalTimeStamp.ToLocalTime();
            }

            throw new InvalidOperationException(MoxieApplicationProperty.Instance.ScriptStatus);
        }

        /// <summary>
        ///     Gets the current status value message
        /// </summary>
        /// <returns>
        ///     Current status message of the MoxieApplication. If non exists, it returns an empty string.
        /// </returns>
        public string GetCurrentStatusMessage()
        {
            var currentStatusData = GetCurrentStatusData();
            if (currentStatusData != null)
            {
                return currentStatusData.Message;
            }

            return string.Empty;
        }

        /// <summary>
        ///     Gets the current Scripts Tasks status value message
        /// </summary>
        /// <returns>
        ///     Current Scripts Tasks status message of the MoxieApplication. If non exists, it returns an empty
        ///     string.
        /// </returns>
        public string GetCurrentScriptTasksStatusMessage()
        {
            var currentStatusData = GetCurrentScriptTasksStatusData();
            if (currentStatusData != null)
            {
                return currentStatusData.Message;
            }

            return string.Empty;
        }

        /// <summary>
        ///     Gets a list of all the metadata field names
        /// </summary>
        /// <returns>All metadata field names</returns>
        public string[] GetMetadataFieldNames()
        {
            return _appFolder.GetMetadataFieldNames();
        }

        /// <summary>
        ///     Gets the metadata field value
        /// </summary>
        /// <param name="fieldName">Metadata field name</param>
        /// <returns>Metadata field value or null if value or metadata field does not exist</returns>
        public object GetMetadataFieldValue(string fieldName)
        {
            return _appFolder.GetMetadataFieldValue(fieldName);
        }

        /// <summary>
        ///     Gets the named property
        /// </summary>
        /// <param name="propertyName">
        ///     Application property name.
        /// </param>
        /// <returns>
        ///     Application property object, or null if the property does not exist.
        /// </returns>
        public IMoxieItem GetProperty(string propertyName)
        {
            // All properties listed by the core app are loaded before the lookup, so a miss below
            // means the property was not in that initial list.
            EnsureInitialProps();

            MoxieItem item = null;

            // Lookup and insert run under one lock so that two callers cannot both add the same
            // name, which would make Dictionary.Add throw.
            lock (_applicationItems)
            {
                if (_applicationItems.TryGetValue(propertyName, out item))
                {
                    return item;
                }

                // This returns null when the core app has no such property, and nothing is cached,
                // so the next call looks it up again.
                item = AddApplicationItem(propertyName);
            }

            return item;
        }

        /// <summary>
        ///     Gets the specified task status value message
        /// </summary>
        /// <param name="taskIdentifier">task identifier</param>
        /// <returns>
        ///     Task status of the Task. If non exists, it returns an empty string.
        /// </returns>
        public string GetTaskStatus(string taskIdentifier)
        {
            if (!string.IsNullOrEmpty(taskIdentifier))
            {
                // The task must be present in the script status or the current status before
                // either is read.
                if (TaskStatusExists(taskIdentifier))
                {
                    // The script tasks status takes priority, and the current status is read only
                    // when the task is not in the script tasks status.
                    var currentStatusData = GetCurrentScriptTasksStatusData();
                    if (currentStatusData != null)
                    {
                        var taskStatus = currentStatusData.CurrentTasksStatus.TaskStatusCollection[taskIdentifier];
                        if (taskStatus != null)
                        {
                            return string.Format("{0} {1}", taskStatus.UtcTime.ToLocalTime(), taskStatus.Status);
                        }
                    }

                    currentStatusData = GetCurrentStatusData();
                    if (currentStatusData != null)
                    {
                        var taskStatus = currentStatusData.CurrentTasksStatus.TaskStatusCollection[taskIdentifier];
                        if (taskStatus != null)
                        {
                            return string.Format("{0} {1}", taskStatus.UtcTime.ToLocalTime(), taskStatus.Status);
                        }
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        ///     Gets the specified task status value timestamp (UTC Local Time)
        /// </summary>
        /// <param name="taskIdentifier">task identifier</param>
        /// <returns>Task status value (CurrentStatus) Utc local timestamp</returns>
        public DateTime GetTaskStatusDateTime(string taskIdentifier)
        {
            if (!string.IsNullOrEmpty(taskIdentifier))
            {
                if (TaskStatusExists(taskIdentifier))
                {
                    var currentStatusData = GetCurrentScriptTasksStatusData();
                    if (currentStatusData != null)
                    {
                        var taskStatus = currentStatusData.CurrentTasksStatus.TaskStatusCollection[taskIdentifier];
                        if (taskStatus != null)
                        {
                            return taskStatus.UtcTime.ToLocalTime();
                        }
                    }

                    currentStatusData = GetCurrentStatusData();
                    if (currentStatusData != null)
                    {
                        var taskStatus = currentStatusData.CurrentTasksStatus.TaskStatusCollection[taskIdentifier];
                        if (taskStatus != null)
                        {
                            return taskStatus.UtcTime.ToLocalTime();
                        }
                    }
                }
            }

            // When there is no status for the task, or the identifier is null or empty, this
            // throws with the identifier as the message instead of returning a default date.
            throw new InvalidOperationException(taskIdentifier);
        }

        /// <summary>
        ///     Gets the specified task status value message
        /// </summary>
        /// <param name="taskIdentifier">task identifier</param>
        /// <returns>
        ///     Task status message of the Task. If non exists, it returns an empty string.
        /// </returns>
        public string GetTaskStatusMessage(string taskIdentifier)
        {
            if (!string.IsNullOrEmpty(taskIdentifier))
            {
                if (TaskStatusExists(taskIdentifier))
                {
                    var currentStatusData = GetCurrentScriptTasksStatusData();
                    if (currentStatusData != null)
                    {
                        var taskStatus = currentStatusData.CurrentTasksStatus.TaskStatusCollection[taskIdentifier];
                        if (taskStatus != null)
                        {
                            return taskStatus.Status;
                        }
                    }

                    currentStatusData = GetCurrentStatusData();
                    if (currentStatusData != null)
                    {
                        var taskStatus = currentStatusData.CurrentTasksStatus.TaskStatusCollection[taskIdentifier];
                        if (taskStatus != null)
                        {
                            return taskStatus.Status;
                        }
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        ///     Determines whether the metadata field exists for the application
        /// </summary>
        /// <param name="fieldName">Metadata field name</param>
        /// <returns>Returns a boolean value if metadata field exists</returns>
        public bool MetadataFieldExists(string fieldName)
        {
            return _appFolder.ExistsMetadataField(fieldName);
        }

        /// <summary>
        ///     Removes the metadata field value
        /// </summary>
        /// <param name="fieldName">Metadata field name</param>
        public void RemoveMetadataFieldValue(string fieldName)
        {
            _appFolder.RemoveMetadataFieldValue(fieldName);
        }

        /// <summary>
        ///     Sets the metadata field value
        /// </summary>
        /// <param name="fieldName">Metadata field name</param>
        /// <param name="value">Metadata field value</param>
        public void SetMetadataFieldValue(string fieldName, object value)
        {
            _appFolder.SetMetadataFieldValue(fieldName, value);
        }

        /// <summary>
        ///     Set the handler for metadata changes
        /// </summary>
        /// <param name="handler">User defined handler</param>
        public void SetOnMetadataChangedHandler(Action<object, string[], string[], string[]> handler)
        {
            _appFolder.SetOnMetadataChangedHandler(handler);
        }

        /// <summary>
        ///     Sets the specified Task Status in the Config file to activate the Task. It returns a Boolean value on the whether
        ///     the
        ///     Task has been assigned for processing by the io Script.
        /// </summary>
        /// <param name="taskIdentifier">The name of the task in the config file.</param>
        /// <returns>A task has been found to activate.</returns>
        public bool TaskActivate(string taskIdentifier)
        {
            // Returns true whenever the task is configured, even when it was already active, and
            // writes the config only when the flag actually changes.
            if (TaskAssigned(taskIdentifier))
            {
                // The config string is parsed again on every call, so each change works on a fresh
                // copy of the stored value.
                var configData = GetCurrentConfigData();
                if (configData != null)
                {
                    if (configData.Tasks.ContainsKey(taskIdentifier))
                    {
                        if (!configData.Tasks[taskIdentifier])
                        {
                            configData.Tasks[taskIdentifier] = true;
                            _configItem.UpdateItemValue(configData.Value);
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        ///     Determines whether the specified task is assigned to the current container.
        /// </summary>
        /// <param name="taskIdentifier">The name of the task in the config file.</param>
        /// <returns>A task has been found to activate.</returns>
        public bool TaskAssigned(string taskIdentifier)
        {
            if (!string.IsNullOrEmpty(taskIdentifier))
            {
                var configData = GetCurrentConfigData();
                if (configData != null)
                {
                    return configData.Tasks.ContainsKey(taskIdentifier);
                }
            }

            return false;
        }

        /// <summary>
        ///     Sets the specified Task Status in the Config file to deactivate the Task. It returns a Boolean value on the whether
        ///     the
        ///     Task has been assigned for processing by the io Script.
        /// </summary>
        /// <param name="taskIdentifier">The name of the task in the config file.</param>
        /// <returns>A task has been found to deactivate.</returns>
        public bool TaskDeactivate(string taskIdentifier)
        {
            if (TaskAssigned(taskIdentifier))
            {
                var configData = GetCurrentConfigData();
                if (configData != null)
                {
                    if (configData.Tasks.ContainsKey(taskIdentifier))
                    {
                        // The config is written only when the flag goes from true to false.
                        if (configData.Tasks[taskIdentifier])
                        {
                            configData.Tasks[taskIdentifier] = false;
                            _configItem.UpdateItemValue(configData.Value);
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        ///     Sets the specified Task Status in the Config file to restart the Task. It returns a Boolean value on the whether the
        ///     Task has been assigned for processing by the io Script.
        /// </summary>
        /// <param name="taskIdentifier">The name of the task in the config file.</param>
        /// <returns>A task has been found to Restart.</returns>
        public bool TaskRestart(string taskIdentifier)
        {
            if (TaskAssigned(taskIdentifier))
            {
                var configData = GetCurrentConfigData();
                if (configData != null)
                {
                    if (configData.Tasks.ContainsKey(taskIdentifier))
                    {
                        // An active task is first switched off and held that way for two seconds,
                        // blocking this thread, so the config can be seen in the off state before
                        // it is switched back on.
                        if (configData.Tasks[taskIdentifier])
                        {
                            configData.Tasks[taskIdentifier] = false;
                            _configItem.UpdateItemValue(configData.Value);

                            // Wait and see if Client that owns Config has a chance to scan it !!!!
                            System.Threading.Tasks.Task.Delay(2000).Wait();
                        }

                        // The task is always left active, and an inactive task is simply switched
                        // on with no wait.
                        configData.Tasks[taskIdentifier] = true;
                        _configItem.UpdateItemValue(configData.Value);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        ///     Determines if a task status exists
        /// </summary>
        /// <param name="taskIdentifier">task identifier</param>
        /// <returns>Returns a boolean value if a task status exists</returns>
        public bool TaskStatusExists(string taskIdentifier)
        {
            if (!string.IsNullOrEmpty(taskIdentifier))
            {
                var currentStatusData = GetCurrentScriptTasksStatusData();
                if (currentStatusData != null)
                {
                    if (currentStatusData.CurrentTasksStatus.TaskStatusCollection.ContainsKey(taskIdentifier))
                    {
                        return true;
                    }
                }

                currentStatusData = GetCurrentStatusData();
                if (currentStatusData != null)
                {
                    return currentStatusData.CurrentTasksStatus.TaskStatusCollection.ContainsKey(taskIdentifier);
                }
            }

            return false;
        }

        /// <summary>
        /// Deletes the specified application.
        /// </summary>
        /// <returns>A boolean value indicting the status of the deletion request.</returns>
        public bool DeleteApplication()
        {
            // Applications of the DataServer type are never deleted here, and the method reports
            // false.
            if (MoxieApplicationType.IsApplicationTypeMatch(Type, MoxieApplicationType.Instance.DataServer))
            {
                return false;
            }

            return _appFolder.DeleteFolder();
        }

        /// <summary>
        ///     Dispose
        /// </summary>
        internal void Dispose()
        {
            _appFolder.Dispose();

            // Every cached item is disposed and the cache is emptied, so a later GetProperty call
            // builds new items.
            lock (_applicationItems)
            {
                foreach (var item in _applicationItems.Values)
                {
                    item.Dispose();
                }

                _applicationItems.Clear();
            }
        }

        private MoxieItem AddApplicationItem(string propertyName)
        {
            MoxieItem item = null;

            var coreItem = _coreApp.GetAppProperty(propertyName);

            if (coreItem != null)
            {
                var canUpdate = MoxieAppPropertyMap.CanItemValueBeUpdated(propertyName);
                item = new MoxieItem(coreItem, canUpdate, this);
                // The item's own name is the key, and the key lookup ignores case.
                _applicationItems.Add(item.Name, item);
            }

            return item;
        }

        private void EnsureInitialProps()
        {
            // Double-checked with _gate so the initial load runs once, but the dictionary writes
            // here lock _gate, not _applicationItems as GetProperty does.
            if (!_initialized)
            {
                lock (_gate)
                {
                    if (!_initialized)
                    {
                        foreach (var property in _coreApp.GetAppProperties())
                        {
                            var canUpdate = MoxieAppPropertyMap.CanItemValueBeUpdated(property.Name);
                            var item = new MoxieItem(property, canUpdate, this);
                            _applicationItems.Add(item.Name, item);
                        }

                        _initialized = true;
                    }
                }
            }
        }

        private ClientConfigData GetCurrentConfigData()
        {
            // The item is cached only once it is found, so a missing Config property is looked up
            // again on every call.
            if (_configItem == null)
            {
                _configItem = GetProperty(MoxieApplicationProperty.Instance.Config);
                if (_configItem == null)
                {
                    return null;
                }
            }

            if (_configItem.Value != null)
            {
                var configValue = _configItem.Value as string;
                if (!string.IsNullOrEmpty(configValue))
                {
                    return new ClientConfigData(configValue);
                }
            }

            return null;
        }

        private CurrentStatusData GetCurrentStatusData()
        {
            if (_statusItem == null)
            {
                _statusItem = GetProperty(MoxieApplicationProperty.Instance.CurrentStatus);

                if (_statusItem == null)
                {
                    return null;
                }
            }

            if (_statusItem.Value != null)
            {
                var statusValue = _statusItem.Value as string;

                if (!string.IsNullOrEmpty(statusValue))
                {
                    return new CurrentStatusData(statusValue);
                }
            }

            return null;
        }

        private CurrentStatusData GetCurrentScriptTasksStatusData()
        {
            if (_scriptStatusItem == null)
            {
                try
                {
                    // With no version, or an empty one, the application is treated as version 7.05
                    // and uses ScriptStatus.
                    var appVer = "7.05";

                    var verProp = GetProperty(MoxieApplicationProperty.Instance.Version);
                    if ((verProp != null) && (!string.IsNullOrEmpty(verProp.Value as string)))
                    {
                        appVer = verProp.Value as string;
                    }

                    // Major versions are compared as numbers; within the same major version the
                    // strings are compared ignoring case.
                    if (CompareVersions(appVer, "7.05") >= 0)
                    {
                        _scriptStatusItem = GetProperty(MoxieApplicationProperty.Instance.ScriptStatus);
                    }
                    else
                    {
                        _scriptStatusItem = GetProperty(MoxieApplicationProperty.Instance.CurrentStatus);
                    }
                }
                catch
                {
                }

                if (_scriptStatusItem == null)
                {
                    return null;
                }
            }

            if (_scriptStatusItem.Value != null)
            {
                var statusValue = _scriptStatusItem.Value as string;

                if (!string.IsNullOrEmpty(statusValue))
                {
                    return new CurrentStatusData(statusValue);
                }
            }

            return null;
        }

        private static int CompareVersions(string left, string right)
        {
            int leftMajor, rightMajor;
            var leftDot = left.IndexOf('.');
            var rightDot = right.IndexOf('.');
            if (int.TryParse(leftDot < 0 ? left : left.Substring(0, leftDot), out leftMajor) &&
                int.TryParse(rightDot < 0 ? right : right.Substring(0, rightDot), out rightMajor) &&
                leftMajor != rightMajor)
            {
                return leftMajor.CompareTo(rightMajor);
            }

            return string.Compare(left, right, true);
        }

        private CurrentStatusData GetScriptStatusData()
        {
            if (_scriptStatusItem == null)
            {
                _scriptStatusItem = GetProperty(MoxieApplicationProperty.Instance.ScriptStatus);

                if (_scriptStatusItem == null)
                {
                    return null;
                }
            }

            if (_scriptStatusItem.Value != null)
            {
                var statusValue = _scriptStatusItem.Value as string;

                if (!string.IsNullOrEmpty(statusValue))
                {
                    return new CurrentStatusData(statusValue);
                }
            }

            return null;
        }
    }
}
