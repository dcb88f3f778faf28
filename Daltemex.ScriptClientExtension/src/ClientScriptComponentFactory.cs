/*
 * Builds and caches the script component wiring: a client executor, run requesters, an execution
 * log manager, a task status manager, a script task manager and a task source, all tied to one
 * backbone connection. GetScriptComponent builds the runtime component once and returns that same
 * instance on later calls. GetScriptComponentForDesginMode keeps a separate cached instance that
 * has only manual runs and default API implementors. Each script run gets a fresh execution
 * wrapper from a factory delegate. Static helpers also read the task-execution setting from XML,
 * push connectivity flags to the scripting API and fetch application metadata.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Daltemex.Configuration;
using Daltemex.Data;
using Daltemex.Script.Api.Concrete.V3;
using Daltemex.Script.Common;
using Daltemex.Script.Execution.Management;
using Daltemex.Script.RunRequests;

using System.Xml.Linq;

using ConnectivityStatus = Daltemex.Script.Common.ConnectivityStatus;

namespace Daltemex.ScriptClientExtension
{
    /// <summary>
    /// Factory class do be used when instantiating a script component.
    /// </summary>
    public static partial class ClientScriptComponentFactory
    {
        /// <summary>
        /// The first apiHelper passed to GetScriptComponent, reused as the source of delegates for
        /// every runtime run.
        /// </summary>
        private static ApplicationSpecificCoreAPIImplementors _cachedImplementations;
        private static IClientScriptComponent _desingInstance;
        private static IClientScriptComponent _instance;
        private static TaskStatusManager _taskStatusManager;
        /// <summary>
        /// Null until GetScriptComponent builds the runtime component; the design-mode path does
        /// not set it.
        /// </summary>
        public static TaskStatusManager ScriptComponentTaskStatusManager
        {
            get { return _taskStatusManager; }
        }
        public static IMoxieScriptTaskSource GetClientScriptSource(BackboneConnection connection, BackboneDataItem clientTasks, IScriptTaskManager scriptTaskManager)
        {
            return new MoxieScriptTaskSource(connection, clientTasks, scriptTaskManager);
        }

        /// <summary>
        /// Restart and reboot do nothing, player sheet offsets come back null on every call, and
        /// metadata is read from the connection's remote application folder.
        /// </summary>
        public static ApplicationSpecificCoreAPIImplementors GetDefaultAPIImplementors(BackboneConnection connection)
        {
            if (connection == null) throw new ArgumentNullException("connection");

            return new ApplicationSpecificCoreAPIImplementors
            {
                RestartApplication = () =>
                {
                },
                RebootHostComputer = () =>
                {
                },
                GetPlayerSheetOffsets = offsetType =>
                {
                    return null;
                },
                GetApplicationMetadata = () =>
                {
                    // Captures the connection passed in, so each call reads that connection's
                    // current ApplicationRemoteFolder.
                    var connectionLocal = connection;
                    return GetAppMetadata(connectionLocal);
                }
            };
        }
        public static IClientScriptComponent GetScriptComponent(BackboneConnection connection, BackboneDataItem assignedClientScriptTasksStorage, ApplicationSpecificCoreAPIImplementors apiHelper, Func<TaskCurrentStatusData, string> statusUpdater )
        {
            if (connection == null) throw new ArgumentNullException("connection");
            if (assignedClientScriptTasksStorage == null) throw new ArgumentNullException("assignedClientScriptTasksStorage");
            if (apiHelper == null) throw new ArgumentNullException("apiHelper");
            if (statusUpdater == null) throw new ArgumentNullException("statusUpdater");

            // Later calls skip this block and return the cached component, ignoring their
            // arguments, including a different connection, apiHelper or statusUpdater.
            if (_instance == null) 
            {
                _watchedConnection = connection;
                //Construct DataSources 
                ApiDataSourcesBootstrap.BuildDataSources(connection);
                // Keeps the first helper even if a later build runs with a different one.
                if (_cachedImplementations == null)
                {
                    _cachedImplementations = apiHelper;
                }

                // Invoked by the executor once per run; each call copies the cached delegates into
                // a new implementors object, so disposing that copy nulls only its own properties
                // and leaves _cachedImplementations intact.
                Func<IScriptExecutionInstance> factoryMethod = () =>
                {
                    var connectionLocal = connection;

                    ApplicationSpecificCoreAPIImplementors _implementationsLocal = new ApplicationSpecificCoreAPIImplementors
                                                                                       {
                                                                                           GetApplicationMetadata = _cachedImplementations.GetApplicationMetadata, 
                                                                                           GetPlayerSheetOffsets = _cachedImplementations.GetPlayerSheetOffsets,
                                                                                           RestartApplication = _cachedImplementations.RestartApplication, 
                                                                                           RebootHostComputer = _cachedImplementations.RebootHostComputer
                                                                                       };
                    return new SimpleScriptExecutionWrapper(connectionLocal, _implementationsLocal);
                };
                var runRequestors = new List<RunRequester>();

                // The executor starts its background processing loop in its constructor, before
                // any requester or source exists.
                IClientScriptExecutor executor = new ClientScriptExecutor(factoryMethod);
                ScriptExecutionLogsStorage logsStorage = new ScriptExecutionLogsStorage(connection.LocalServer, connection.Dispatcher);
                ScriptExecutionLogsManager logsManager = new ScriptExecutionLogsManager(logsStorage);
                // Only the runtime component requests execution logs at build time; the
                // design-mode path skips this.
                logsManager.RequestExecutionLogs(true);
                _taskStatusManager = new TaskStatusManager(statusUpdater);
                // The timed and value-changed requesters start with empty task arrays; the same
                // requester list is handed to ScriptTaskManager below.
                var timedRequestor = new TimedRunRequester(new UnwrappedScriptTask[] {}, executor, logsManager, _taskStatusManager);
                runRequestors.Add(timedRequestor);

                var valueChangeRequestor = new ValueChangedRunRequester(new UnwrappedScriptTask[] {}, executor, GetEventWatchingConfigForObjectLocator, logsManager, _taskStatusManager);
                runRequestors.Add(valueChangeRequestor);
                var manualRunRequestor = new ManualRunRequester(executor, logsManager, _taskStatusManager);
                runRequestors.Add(manualRunRequestor);

                var scriptTaskManager = new ScriptTaskManager(runRequestors);
                var clientScriptSource = GetClientScriptSource(connection, assignedClientScriptTasksStorage, scriptTaskManager);

                // Registration order (timed, value-changed, manual) is the order in which the
                // component enables and disables them.
                var component = new ClientScriptComponent(executor, logsManager, scriptTaskManager, _taskStatusManager);
                component.AddRunReqester(timedRequestor);
                component.AddRunReqester(valueChangeRequestor);
                component.AddRunReqester(manualRunRequestor);
                component.AddScriptSource(clientScriptSource);
                _instance = component;
            }
            return _instance;
        }

        /// <summary>
        /// Cached separately from the runtime component; it uses only a manual requester, no task
        /// status manager and a fresh data item for storage, and it creates default API
        /// implementors for every run.
        /// </summary>
        public static IClientScriptComponent GetScriptComponentForDesginMode(BackboneConnection connection)
        {
            if (connection == null) throw new ArgumentNullException("connection");

            if (_desingInstance == null)
            {
                ApiDataSourcesBootstrap.BuildDataSources(connection);

                Func<IScriptExecutionInstance> factoryMethod = () =>
                {
                    var connectionLocal = connection;

                    // Fresh defaults per run, so design-mode runs use the no-op restart and reboot
                    // instead of the cached runtime delegates.
                    ApplicationSpecificCoreAPIImplementors _implementationsLocal = GetDefaultAPIImplementors(connectionLocal);

                    return new SimpleScriptExecutionWrapper(connectionLocal, _implementationsLocal);
                };
                var runRequestors = new List<RunRequester>();

                IClientScriptExecutor executor = new ClientScriptExecutor(factoryMethod);
                ScriptExecutionLogsStorage logsStorage = new ScriptExecutionLogsStorage(connection.LocalServer, connection.Dispatcher);
                ScriptExecutionLogsManager logsManager = new ScriptExecutionLogsManager(logsStorage);
                var manualRunRequestor = new ManualRunRequester(executor, logsManager, null);
                runRequestors.Add(manualRunRequestor);

                var scriptTaskManager = new ScriptTaskManager( runRequestors);
                var designComponent = new ClientScriptComponent(executor, logsManager, scriptTaskManager, null);
                designComponent.AddRunReqester(manualRunRequestor);
                BackboneDataItem assignedClientScriptTasksStorage = new BackboneDataItem("placeholder", string.Empty);
                var clientScriptSource = GetClientScriptSource(connection, assignedClientScriptTasksStorage, scriptTaskManager);
                designComponent.AddScriptSource(clientScriptSource);
                _desingInstance = designComponent;
            }

            return _desingInstance;
        }

        /// <summary>
        /// Returns the ScriptTaskExecutionEnabled setting from the XML; null or malformed input, or
        /// a failure inside ClientConfigData, is traced and gives false.
        /// </summary>
        public static bool GetScriptComponentTaskExecutionStatus(string xmlCollectionString)
        {
            try
            {
                // Parsing first makes malformed XML fail here, before ClientConfigData sees the
                // string.
                XElement xml = XElement.Parse(xmlCollectionString);
                ClientConfigData configData = new ClientConfigData(xmlCollectionString);
                return configData.ScriptTaskExecutionEnabled;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError("Could not parse player script execution status {0}", e);
                return false;
            }
        }

        /// <summary>
        /// The flags go to ConnectivityStatus.Now rather than to a component instance, so they
        /// apply whether or not a component has been built.
        /// </summary>
        public static void UpdateConnectivityForScriptingAPI(bool isDataServerConnected, bool isLocalDataPipeConnected, bool isGlobalDataPipeConnected)
        {
            ConnectivityStatus.Now.UpdateIsDataSeverConnected(isDataServerConnected);
            ConnectivityStatus.Now.UpdateIsLocalDataPipeConnected(isLocalDataPipeConnected);
            ConnectivityStatus.Now.UpdateIsGlobalDataPipeConnected(isGlobalDataPipeConnected);
        }


        private static bool GetAppIsConnected(BackboneConnection connection)
        {
            return connection.LocalServer.IsDataServerConnected; 
        }

        /// <summary>
        /// Returns null when the connection has no ApplicationRemoteFolder, and the default
        /// GetApplicationMetadata delegate passes that null straight back to its caller.
        /// </summary>
        private static MetaDataDictionary GetAppMetadata(BackboneConnection connection)
        {
            var connectionLocal = connection;
            return connectionLocal.ApplicationRemoteFolder != null ? connectionLocal.ApplicationRemoteFolder.UserMetadata : null;
        }
        
    }
}
