/*
 * Creates the client script component once and manages its life. It supplies host callbacks, a
 * task status callback and the default task source, and it enables or disables execution from the
 * tasks config item, checking again whenever that item changes. Incoming task statuses are merged
 * into the shared script status. The merged status is published at once when the global
 * status-request item has a non-empty value or cannot be resolved; otherwise it is held and
 * published once after a one-minute single-shot timer. ShutdownScripting disables and shuts down
 * the component but keeps the reference.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Timers;
using Daltemex.Configuration;
using Daltemex.Data;
using Daltemex.ScriptClientExtension;

namespace Daltemex.ScriptEngine.Service
{
    public class ScriptingBootstrap
    {
        #region Properties
        public IClientScriptComponent ScriptComponent
        {
            get { return _scriptComponent; }
        }

        public IScriptExecutionLogsManager ScriptLogManager
        {
            // Null until SetupScriptComponent has created the component.
            get { return (_scriptComponent == null) ? null : _scriptComponent.ExecutionLogManager; }
        }

        public ITasksStatusManager TaskStatusManager
        {
            get { return (_scriptComponent == null) ? null : _scriptComponent.ExecutionTaskStatusManager; }
        }       

        #endregion

        /// <summary>
        /// Resolved by WireupScriptingStatusMonitor; a non-empty value here switches status
        /// publishing to immediate.
        /// </summary>
        public const string GlobalScriptingStatusRequestPath = "||System|Global Defaults|ScriptStatusReq";
        private IClientScriptComponent _scriptComponent;
        private IMoxieScriptTaskSource _sourceInstance;
        private CommonMoxieDataItems _commonMoxieDataItems;
        private Timer _statusTimer;
        /// <summary>
        /// Latest merged status waiting for the timer; cleared once it is published.
        /// </summary>
        private CurrentStatusData LastScriptStatusUpdate;
        private bool _isSendingScriptingStatusUpdates;
        private BackboneConnection _dataServer;

        #region Relay Actions

        /// <summary>
        /// Requests are forwarded only after setup has produced a default source; earlier requests
        /// are dropped.
        /// </summary>
        public void RelayRunScriptCommand(string id, ScriptCommandInfo scriptCommandInfo, string scriptText)
        {
            if (_sourceInstance != null)
            {
                _scriptComponent.AddManualScriptRequest(id, scriptCommandInfo, scriptText);
            }
        }

        #endregion

        #region Command Implementations
        /// <summary>
        /// Returns null for every property name; passed to the component as GetPlayerSheetOffsets.
        /// </summary>
        public IDataItem GetScriptEngineOffset(string propertyName)
        {
            return null;
        }

        #endregion

        #region StatusUpdates

        /// <summary>
        /// Merges incoming task statuses into the shared status by key: matching keys are
        /// overwritten, new keys are added, and other tasks are kept. For example, existing {A:s1}
        /// with incoming {A:s2, B:s3} becomes {A:s2, B:s3}. The keys and values lists come from the
        /// same dictionary, so their indexes line up. The result is always empty.
        /// </summary>
        private string UpdateCurrentStatusWithTaskStatusUpdates(TaskCurrentStatusData taskStatusData)
        {
            if (taskStatusData == null || _commonMoxieDataItems == null)
                return string.Empty;

            var tasksAddedOrUpdated = taskStatusData.TaskStatusCollection.Values.ToList();
            var tasksKeys = taskStatusData.TaskStatusCollection.Keys.ToList();

            Dictionary<string, TaskStatus> statusesCollection;
            CurrentStatusData playerStatus = null;


            playerStatus = _commonMoxieDataItems.ScriptStatus;
            statusesCollection = playerStatus.CurrentTasksStatus.TaskStatusCollection;

            if (statusesCollection != null)
            {
                // The timestamp is refreshed before the merge.
                playerStatus.UpdateTimeStamp();
                for (int i = 0; i < tasksAddedOrUpdated.Count; i++)
                {
                    if (statusesCollection.ContainsKey(tasksKeys[i]))
                        statusesCollection[tasksKeys[i]] = tasksAddedOrUpdated[i];
                    else
                        statusesCollection.Add(tasksKeys[i], tasksAddedOrUpdated[i]);
                }

                if (playerStatus != null)
                {
                    // When immediate updates are off, only the newest status is kept, and the
                    // timer publishes it later.
                    if (_isSendingScriptingStatusUpdates)
                        _commonMoxieDataItems.UpdateScriptStatus(playerStatus);
                    else 
                    {
                        LastScriptStatusUpdate = playerStatus;
                        InititializeStatusUpdate();
                    }
                }

            }
            return string.Empty;
        }

        /// <summary>
        /// A timer is created only when none is pending, so several deferred updates within the
        /// window collapse into one publish of the latest status. With AutoReset false, it fires
        /// once after 60000 ms, which is 60 seconds.
        /// </summary>
        private void InititializeStatusUpdate()
        {
            if (_statusTimer == null)
            {
                _statusTimer = new Timer();
                lock (_statusTimer)
                {
                    _statusTimer.AutoReset = false;
                    _statusTimer.Elapsed += StatusOutputInterval;
                    _statusTimer.Interval = 60000;
                    _statusTimer.Start();
                }
            }
        }

        /// <summary>
        /// The timer is detached and cleared under the lock, so the next deferred update starts a
        /// fresh one. The pending status is then published and cleared.
        /// </summary>
        private void StatusOutputInterval(object sender, System.Timers.ElapsedEventArgs e)
        {
            lock (_statusTimer)
            {
                _statusTimer.Elapsed -= StatusOutputInterval;
                _statusTimer = null;
            }
            if (LastScriptStatusUpdate != null && _commonMoxieDataItems != null)
            {
                _commonMoxieDataItems.UpdateScriptStatus(LastScriptStatusUpdate);
                LastScriptStatusUpdate = null;
            }
        }

        #endregion

        /// <summary>
        /// Setup Script Component with passed in dataserver, script tasks item and common data items
        /// </summary>
        /// <param name="dataServerConnection">The data server connection.</param>
        /// <param name="scriptTasks">The script tasks configuration item.</param>
        /// <param name="commonMoxieDataItems">The common application data items.</param>
        public void SetupScriptComponent(BackboneConnection dataServerConnection, BackboneDataItem scriptTasks, CommonMoxieDataItems commonMoxieDataItems)
        {
            // These fields are updated on every call, but the component is built only on the first
            // call.
            _dataServer = dataServerConnection;
            _commonMoxieDataItems = commonMoxieDataItems;
            if (_scriptComponent == null)
            {
                // Runs first because it uses _dataServer, set just above.
                WireupScriptingStatusMonitor();
                Func<TaskCurrentStatusData, string> statusUpdateAction = (x) => UpdateCurrentStatusWithTaskStatusUpdates(x);
               
                var settings = new ApplicationSpecificCoreAPIImplementors();
                settings.RestartApplication = () => { };
                // Runs shutdown.exe with -r -t 0, which restarts the machine without delay, in a
                // hidden window.
                settings.RebootHostComputer = () =>
                {
                    ProcessStartInfo psi = new ProcessStartInfo("shutdown.exe", "-r -t 0")
                    {
                        WindowStyle = ProcessWindowStyle.Hidden
                    };
                    Process.Start(psi);
                };
                settings.GetPlayerSheetOffsets = GetScriptEngineOffset;
                settings.GetApplicationMetadata = () => GetAppMetadata(dataServerConnection);

                _scriptComponent = ClientScriptComponentFactory.GetScriptComponent(dataServerConnection, scriptTasks, settings, statusUpdateAction);

                _sourceInstance = _scriptComponent.GetDefaultSource();

                if (_scriptComponent.ExecutionLogManager != null)
                {
                    _scriptComponent.ExecutionLogManager.ExecutionLogsAvailable += ExecutionLogManager_ExecutionLogsAvailable;
                }

                // Applies the current config value first and then follows later changes to it.
                UpdatesScriptExecutionStatus(scriptTasks.Value as string);

                scriptTasks.ValueChanged += scriptTasks_ValueChanged;
            }
        }


        #region Metadata Helpers

        private static bool GetAppIsConnected(BackboneConnection connection)
        {
            return (connection != null && connection.LocalServer != null && connection.LocalServer.IsDataServerConnected);
        }

        /// <summary>
        /// Returns the remote folder's user metadata, or null when there is no remote folder.
        /// </summary>
        private static MetaDataDictionary GetAppMetadata(BackboneConnection connection)
        {
            BackboneConnection server = connection;
            if (server.ApplicationRemoteFolder != null)
            {
                return server.ApplicationRemoteFolder.UserMetadata;
            }
            else
                return null;
        }

        #endregion

        #region Scripting Status Monitor

        /// <summary>
        /// Reads the status-request item now if the pointer is valid; otherwise waits until it
        /// resolves.
        /// </summary>
        private void WireupScriptingStatusMonitor()
        {
            string pointer = GlobalScriptingStatusRequestPath;
            var resolvedPointer = _dataServer.ResolvePointer(pointer);
            if (resolvedPointer != null)
            {

                if (resolvedPointer.IsValid)
                    GlobalScriptingStatusRequestsComplete(resolvedPointer);
                else
                    resolvedPointer.PointerResolved += GlobalScriptStatusRequestsResolvedPointerResolved;
            }
        }

        void GlobalScriptingStatusRequestsComplete(BackboneDataPointer pointer)
        {

            BackboneDataItem statusItem = _dataServer[pointer] as BackboneDataItem;
            if(statusItem != null)
            {
                // Immediate updates are on whenever the item holds a non-empty string, and the
                // lambda keeps this in step with later changes.
                _isSendingScriptingStatusUpdates = !string.IsNullOrEmpty(statusItem.Value as string);
                statusItem.ValueChanged += (s, e) => 
                    {
                        _isSendingScriptingStatusUpdates = !string.IsNullOrEmpty(statusItem.Value as string); 
                    };
            }                                           
        }


        void GlobalScriptStatusRequestsResolvedPointerResolved(object sender, PointerResolvedEventArgs e)
        {
            BackboneDataPointer pointer = sender as BackboneDataPointer;
            if (pointer != null)
            {
                pointer.PointerResolved -= GlobalScriptStatusRequestsResolvedPointerResolved;
                if (e.Successful)
                    GlobalScriptingStatusRequestsComplete(pointer);
                else
                    _isSendingScriptingStatusUpdates = true;    // if the item does not exist default to on (when it is created we will switch to monitoring updates)
            }
        }
        #endregion

        #region Script Execution Status
        private void scriptTasks_ValueChanged(object sender, EventArgs e)
        {
            var item = sender as BackboneDataItem;
            if (item != null)
            {
                UpdatesScriptExecutionStatus(item.Value as string);
            }
        }

        private void UpdatesScriptExecutionStatus(string latestTaskScriptConfig)
        {
            // The factory decides from the config string. Enabling turns execution on and then
            // starts monitoring the source; disabling stops monitoring first and then turns
            // execution off.
            var enableTasks = ClientScriptComponentFactory.GetScriptComponentTaskExecutionStatus(latestTaskScriptConfig);
            if (enableTasks)
            {
                Trace.TraceInformation("Script execution is enabled.");

                if (_scriptComponent != null)
                {
                    _scriptComponent.EnableScriptExecution();
                }

                if (_sourceInstance != null)
                {
                    _sourceInstance.StartMonitoring();
                }
            }
            else
            {
                Trace.TraceInformation("Script execution is disabled.");

                if (_sourceInstance != null)
                {
                    _sourceInstance.StopMonitoring();
                }

                DisableScriptExecution();
            }

        }

        #endregion

        #region Shutdown
        /// <summary>
        /// Does nothing before setup. The component reference is kept, so its IsShutdown flag stays
        /// readable by the core's shutdown timer.
        /// </summary>
        public void ShutdownScripting()
        {
            if (_scriptComponent == null)
                return;

            if (_scriptComponent != null)
            {
                _scriptComponent.DisableScriptExecution();
                _scriptComponent.Shutdown();
                _scriptComponent.ExecutionLogManager.ExecutionLogsAvailable -= ExecutionLogManager_ExecutionLogsAvailable;
            }
            return;
        }

        private void DisableScriptExecution()
        {
            if (_scriptComponent != null)
            {
                _scriptComponent.DisableScriptExecution();
            }
        }
        #endregion

        /// <summary>
        /// Attached during setup and detached in ShutdownScripting; it takes no action.
        /// </summary>
        private void ExecutionLogManager_ExecutionLogsAvailable(object sender, EventArgs e)
        {
        }
    }
}
