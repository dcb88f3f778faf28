/*
 * Runs the script engine service from start to shutdown. StartUp creates a local server and a
 * connection service, and the first Connected notification starts the local server. When the local
 * server initializes, it connects to the first listed data server, initializes it and builds the
 * common data items. Once those are published, the status becomes Ready and OnConnected does its
 * one-time wiring: commands, connectivity tracking, the config item lookup and removal of the
 * legacy tasks folder. When the config item resolves with a value, scripting is set up, a log
 * preview service is created and run-task commands are routed to the manual script runner.
 * ShutDown marks the service NotReady, tears scripting down and starts a timer that stops the
 * dispatcher once the script component reports it is shut down.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reactive.Linq;
using System.Windows.Threading;
using System.Xml.Linq;
using Daltemex.Diagnostics;
using Daltemex.Common;
using Daltemex.Configuration;
using Daltemex.Data;
using Daltemex.Script.Common;
using Daltemex.ScriptClientExtension;


namespace Daltemex.ScriptEngine.Service
{
    /// <summary>
    /// Holds the connection objects, the scripting bootstrapper and the data items as shared state,
    /// and each asynchronous step of startup is driven by an event from the step before it.
    /// </summary>
    public class ScriptEngineCore
    {
        /// <summary>
        /// Created in the constructor, so ShutDown and the command handler can use it before the
        /// config item has been read.
        /// </summary>
        private ScriptingBootstrap _scriptBootstrapper;
        #region Properties
        // { Events
        public delegate void RunScriptEventHandler(object sender, LocatorsEventArgs args);
        /// <summary>
        /// Raised by OnRunScripts with locators parsed from a RunTask command; the manual script
        /// runner subscribes only once the config item is ready, so earlier commands reach no
        /// handler.
        /// </summary>
        public event RunScriptEventHandler RunScriptsCommand;
        // }
        // { Application Constants

        public static readonly Guid _ApplicationGuid = new Guid("FAA6B876-50F1-40ec-9D90-C070E0BD5923");
        public static readonly string _ApplicationName = "Script Engine";
        // }
        // { Backbone

        /// <summary>
        /// Gets the Backbone data server.
        /// </summary>
        public BackboneConnection DataServer { get; private set; }

        /// <summary>
        /// Gets the Backbone local server.
        /// </summary>
        public LocalBackboneServer LocalServer { get; private set; }
        // }
        // { Assembly

        /// <summary>
        /// Gets the assembly for this application.
        /// </summary>
        public Assembly ApplicationAssembly
        {
            get
            {
                return Assembly.GetExecutingAssembly();
            }
        }

        /// <summary>
        /// Gets the GUID for the application.
        /// </summary>
        public Guid ApplicationGuid
        {
            get
            {
                return _ApplicationGuid;
            }
        }

        /// <summary>
        /// Gets the name of the application.
        /// </summary>
        public string ApplicationName
        {
            get
            {
                return _ApplicationName;
            }
        }

        #endregion

        #region DataItem Properties

        /// <summary>
        /// Set by ConfigItemIsReady; scripting is set up only when this item exists and has a
        /// non-null value.
        /// </summary>
        private BackboneDataItem _configDataItem;
        private BackboneDataItem _currentStatusDataItem;

        #endregion

        /// <summary>
        /// Set true by the first Connected notification; StartLocalServer does nothing until then.
        /// </summary>
        private bool _Running;

        private ConnectionService _ConnectionService;
        /// <summary>
        /// Subscription to the first Connected notification, disposed and cleared in
        /// ConnectionServiceCleanUp.
        /// </summary>
        private IDisposable _ConnectionServiceStream;

        /// <summary>
        /// Guards OnConnected so handlers and lookups are attached once, even if the method runs
        /// again.
        /// </summary>
        private bool _connectivityEventsAreWired = false;

        private BackboneDataFolder _legacyTasksFolder;

        private LogPreviewService _logPreviewService;

        private ManualScriptRunResolver _manualScriptRunner;

        private CommonMoxieDataItems _moxieCommonProperties;

        private ClientConfigData _playerConfigData; 

        /// <summary>
        /// Created by ShutDown; its ticks finish the shutdown once scripting has stopped.
        /// </summary>
        DispatcherTimer _shutDownTimer;

        #region Callback Helpers

        /// <summary>
        /// Called once the data server is connected and the common data items are published.
        /// </summary>
        protected void OnConnected()
        {

            if (DataServer != null)
            {
                // Connectivity is pushed on every call, including calls after the one-time wiring
                // below.
                UpdateConnectivityStateForScriptingAPI(LocalServer);

                if (!_connectivityEventsAreWired)
                {
                    _connectivityEventsAreWired = true;
                    DataServer.CommandReceived += DataServer_CommandReceived;

                    // These lambdas cannot be detached later; any one of the three changes
                    // recomputes all three flags.
                    LocalServer.IsDataServerConnectedChanged += (s, e) => UpdateConnectivityStateForScriptingAPI(LocalServer);
                    LocalServer.LocalDataPipeStatusChanged += (s, e) => UpdateConnectivityStateForScriptingAPI(LocalServer);
                    LocalServer.GlobalDataPipeStatusChanged += (s, e) => UpdateConnectivityStateForScriptingAPI(LocalServer);

                    WireUpConfigurationDataItems();
                    RemoveLegacyTasksFolder();
                }

            }

        }

        /// <summary>
        /// Raises RunScriptsCommand only when a handler is attached; with none, the locators are
        /// dropped.
        /// </summary>
        protected void OnRunScripts(Dictionary<string, ScriptCommandInfo> scriptLocators)
        {
            if (RunScriptsCommand != null)
            {
                RunScriptsCommand(this, new LocatorsEventArgs(scriptLocators));
            }
        }

        #endregion

        #region Startup/Run/Shutdown
        public ScriptEngineCore()
        {
            _scriptBootstrapper = new ScriptingBootstrap();
        }

        /// <summary>
        /// Order matters: the status is set to NotReady before the common items shut down, event
        /// handlers are detached, scripting and the manual runner stop, and only then does the
        /// timer start. Connection cleanup and dispatcher shutdown happen later, in the timer tick.
        /// </summary>
        public void ShutDown()
        {
            if (_moxieCommonProperties != null)
            {
                _moxieCommonProperties.UpdateCurrentStatus(MoxieCommonLocalized.GetStatusStateString(MoxieCommonLocalized.StatusState.NotReady));
                _moxieCommonProperties.Shutdown();

            }

            if (LocalServer != null)
                LocalServer.Initialized -= LocalServer_Initialized;

            if (_scriptBootstrapper != null)
                _scriptBootstrapper.ShutdownScripting();

            if (_manualScriptRunner != null)
                _manualScriptRunner.ShutdownManualScriptRunResolver();

            if (DataServer != null)
                DataServer.Initialized -= DataServer_Initialized;

            // Runs even when nothing was started; the tick then finds no script component and
            // shuts down on its first firing.
            DisconnectionTimerSetup();

        }

        /// <summary>
        /// Take(1) means only the first Connected notification starts the local server; later ones
        /// are ignored.
        /// </summary>
        public void StartUp()
        {
            LocalServer = new LocalBackboneServer();

            LocalServer.Initialized += LocalServer_Initialized;

            _ConnectionService = new ConnectionService();

            _ConnectionServiceStream = _ConnectionService.Connected
                                            .Take(1)
                                            .Subscribe(u => {
                                                _Running = true;
                                                StartLocalServer();
                                            });

            // The subscription above is made before Start is called.
            _ConnectionService.Start();
        }

        #endregion

        #region Status Updates
        /// <summary>
        /// Republishes the current status, but only after the common data items are initialized.
        /// </summary>
        public void UpdateCurrentStatus()
        {
            if (_moxieCommonProperties != null && _moxieCommonProperties.IsInitialized)
                _moxieCommonProperties.UpdateCurrentStatus(_moxieCommonProperties.CurrentStatus);
        }
        #endregion

        #region Connection Setup/Cleanup

        /// <summary>
        /// Shuts the local server down, stops the connection service and disposes the Connected
        /// subscription. Clearing the fields makes a second call skip work that is already done.
        /// </summary>
        private void ConnectionServiceCleanUp()
        {
            if (LocalServer != null)
                LocalServer.ShutdownServer();

            if (_ConnectionService != null)
            {
                _ConnectionService.Stop();
                _ConnectionService = null;
            }

            if (_ConnectionServiceStream != null)
            {
                _ConnectionServiceStream.Dispose();
                _ConnectionServiceStream = null;
            }
        }

        /// <summary>
        /// If the common items are already initialized, startup continues at once; otherwise it
        /// waits for their initialized event, whose handler detaches itself.
        /// </summary>
        private void DataServerIsNowConnected()
        {
            _moxieCommonProperties = new CommonMoxieDataItems(DataServer, Assembly.GetEntryAssembly(), DataServer.ApplicationRemoteFolderLocator);

            if (_moxieCommonProperties.IsInitialized)
                ServerCommonDataItemsArePublished();
            else
                _moxieCommonProperties.CommomPropertiesInitialized += _MoxieCommonProperties_CommomPropertiesInitialized;
        }

        private void StartLocalServer()
        {
            if (_Running)
            {
                LocalServer.StartServer(ApplicationGuid, ApplicationAssembly, ApplicationName, Assembly.GetExecutingAssembly().GetName().Version, true);
            }
        }

        private void DisconnectionTimerSetup()
        {
            _shutDownTimer = new DispatcherTimer();
            _shutDownTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            _shutDownTimer.Tick += _shutDownTimer_Tick;
            _shutDownTimer.Start();
        }

        /// <summary>
        /// Each pipe counts as connected only when its status equals Connected; any other status
        /// publishes false.
        /// </summary>
        private void UpdateConnectivityStateForScriptingAPI(LocalBackboneServer localServer)
        {
            if (localServer == null)
            {
                return;
            }

            ConnectivityStatus.Now.UpdateIsLocalDataPipeConnected(localServer.LocalDataPipeStatus == DataPipeConnectionStatus.Connected);
            ConnectivityStatus.Now.UpdateIsGlobalDataPipeConnected(localServer.GlobalDataPipeStatus == DataPipeConnectionStatus.Connected);
            ConnectivityStatus.Now.UpdateIsDataSeverConnected(localServer.IsDataServerConnected);
        }

        #endregion

        #region DataItems Stuff

        /// <summary>
        /// Builds the complete absolute data pointer to the application using the provided relative path and name.
        /// </summary>
        /// <param name="relativePath">Path to the item relative to the application folder.</param>
        /// <param name="name">Name of the item.</param>
        private string BuildApplicationLocator(string relativePath, string name)
        {
            // Joins the folder locator with the path and name. For example, folder locator X with
            // "|Settings|" and "Config" gives X|Settings|Config. When the remote folder locator is
            // null, the result is empty.
            if (DataServer.ApplicationRemoteFolderLocator != null)
                return DataServer.ApplicationRemoteFolderLocator + relativePath + name;


            return string.Empty;
        }

        /// <summary>
        /// SetupScriptingBootstrapper runs first: the log preview needs ScriptLogManager, which
        /// stays null until the script component exists, and the subscription below needs the
        /// manual runner that the setup creates. Each call adds one more handler to
        /// RunScriptsCommand.
        /// </summary>
        private void ConfigItemIsReady(BackboneDataPointer pointer)
        {
            if (pointer != null)
            {
                _configDataItem = DataServer[pointer] as BackboneDataItem;
                if (_configDataItem != null && _configDataItem.Value != null)
                {
                    SetupScriptingBootstrapper();

                    _logPreviewService = new LogPreviewService(DataServer, _moxieCommonProperties, string.Empty, _scriptBootstrapper.ScriptLogManager);

                    RunScriptsCommand += _manualScriptRunner.OnRunScriptCommand;

                }
            }
        }

        /// <summary>
        /// Detaches itself so a resolution is handled only once.
        /// </summary>
        private void ConfigPointerResolved(object sender, PointerResolvedEventArgs e)
        {
            BackboneDataPointer pointer = sender as BackboneDataPointer;
            pointer.PointerResolved -= ConfigPointerResolved;

            ConfigItemIsReady(pointer);
        }

        /// <summary>
        /// Commands are chosen by casting CommandDataType to IncommingCommands; values with no case
        /// are ignored.
        /// </summary>
        private void DataServer_CommandReceived(object sender, CommandReceivedEventArgs e)
        {
            switch ((IncommingCommands)e.CommandDataType)
            {
                case IncommingCommands.EnableTransmissionLogPreview:
                    // Preview requests that arrive before the config item is ready are dropped,
                    // because the service does not exist yet.
                    if (_logPreviewService != null)
                    {
                        _logPreviewService.UpdatePreviewRequest(e.CommandSource);
                    }
                    break;
                case IncommingCommands.DisableTransmissionLogPreview:
                    if (_logPreviewService != null)
                        _logPreviewService.RemovePreviewRequest(e.CommandSource);
                    break;
                case IncommingCommands.PurgeScriptLogs:
                    if (_scriptBootstrapper != null && _scriptBootstrapper.ScriptLogManager != null)
                    {
                        // The logs are cleared first, and then the emptied log is published
                        // through the common items.
                        _scriptBootstrapper.ScriptLogManager.ClearExecutionLogs();
                        if (_moxieCommonProperties != null)
                            _moxieCommonProperties.UpdateLog(_scriptBootstrapper.ScriptLogManager.GetExecutionLogs());
                    }
                    break;
                case IncommingCommands.RestartService:
                    if (_scriptBootstrapper != null && _scriptBootstrapper.ScriptLogManager != null)
                    {
                        // Scripting is shut down before the agent is asked to launch the
                        // application at IReport.IReportLocation.
                        _scriptBootstrapper.ShutdownScripting();
                        string scriptEngineApplicationLocator = IReport.IReportLocation;

                        DataServer.LocalServer.SendApplicationLaunchCommandToAgent(scriptEngineApplicationLocator, "Daltemex Moxie Script Engine");
                    }
                    break;
                case IncommingCommands.RunTask:
                    ProcessRunScriptLocators(e.Data);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Detaches before continuing, so initialization is handled once.
        /// </summary>
        private void DataServer_Initialized(object sender, EventArgs e)
        {
            DataServer.Initialized -= DataServer_Initialized;

            DataServerIsNowConnected();
        }

        /// <summary>
        /// Looks for the Tasks folder under |Data| in the application folder. It is deleted at once
        /// if the pointer is already valid; otherwise deletion waits until the pointer resolves.
        /// </summary>
        protected void RemoveLegacyTasksFolder()
        {
            string legacyTasksFolder = BuildApplicationLocator("|Data|", "Tasks");
            var pointer = DataServer.ResolvePointer(legacyTasksFolder);
            if(pointer.IsValid)
                DeleteLegacyTasksFolder(pointer);
            else
                pointer.PointerResolved += LegacyTasksFolder_PointerResolved;
        }

        /// <summary>
        /// Deletes only when a folder is actually found at the pointer.
        /// </summary>
        private void DeleteLegacyTasksFolder(BackboneDataPointer pointer)
        {
            if (pointer != null)
            {
                BackboneDataFolder tasksFolder = DataServer.GetFolder(pointer);
                if (tasksFolder != null)
                    DataServer.TryDelete(pointer);
            }
        }

        private void LegacyTasksFolder_PointerResolved(object sender, PointerResolvedEventArgs e)
        {
            var pointer = sender as BackboneDataPointer;
            if (pointer != null)
            {
                pointer.PointerResolved -= LegacyTasksFolder_PointerResolved;
                // An unsuccessful resolution means the folder is absent, so nothing is deleted.
                if (e.Successful)
                    DeleteLegacyTasksFolder(pointer);
            }
        }
        /// <summary>
        /// Connects only while DataServer is null, and only to the first listed data server. If the
        /// list is empty, FirstOrDefault yields the default value and no connection is made.
        /// </summary>
        private void LocalServer_Initialized(object sender, EventArgs e)
        {
              if (DataServer == null)
            {
               BackboneServerIdentifier dataServerConnection = LocalServer.DataServers.FirstOrDefault();
               if (dataServerConnection != default(BackboneServerIdentifier))
                {
                    DataServer = LocalServer.Connect(dataServerConnection, true);
                    if (!DataServer.IsInitialized)
                    {
                        DataServer.Initialized += DataServer_Initialized;
                        DataServer.StartInitialization();
                    }
                    else
                        DataServerIsNowConnected();
                }
            }
        }

        /// <summary>
        /// Parses a RunTask payload: each child element becomes one entry keyed by its path
        /// attribute. Attribute names are matched ignoring case, and missing attributes stay empty.
        /// For example, &lt;r&gt;&lt;s Path="a" RunMode="m" TaskPath="t"/&gt;&lt;/r&gt; gives key
        /// "a" with ScriptCommandInfo("m"), Path "t" and an empty ChangedItemLocator.
        /// </summary>
        private void ProcessRunScriptLocators(string scriptXml)
        {
            if (String.IsNullOrEmpty(scriptXml))
                return;
            try
            {
                var runScripts = new Dictionary<string, ScriptCommandInfo>();
                XElement scriptLocatorXml = XElement.Parse(scriptXml);
                // A root with no child elements leaves the dictionary empty, so no event is
                // raised.
                if (scriptLocatorXml.HasElements)
                {
                    foreach (var scriptLocator in scriptLocatorXml.Elements())
                    {
                        string path = string.Empty;
                        string runMode = string.Empty;
                        string taskPath = string.Empty;
                        string changedItemPath = string.Empty;

                        foreach (var scriptAttribute in scriptLocator.Attributes())
                        {
                            if (String.Compare(scriptAttribute.Name.ToString(), "path", StringComparison.OrdinalIgnoreCase) == 0)
                                path = scriptAttribute.Value;
                            if (String.Compare(scriptAttribute.Name.ToString(), "runmode", StringComparison.OrdinalIgnoreCase) == 0)
                                runMode = scriptAttribute.Value;
                            if (String.Compare(scriptAttribute.Name.ToString(), "taskpath", StringComparison.OrdinalIgnoreCase) == 0)
                                taskPath = scriptAttribute.Value;
                            if (String.Compare(scriptAttribute.Name.ToString(), "change", StringComparison.OrdinalIgnoreCase) == 0)
                                changedItemPath = scriptAttribute.Value;
                        }

                        // Dictionary.Add throws on a repeated path, including two elements that
                        // both lack one. The catch below traces the error, and no script from that
                        // payload runs.
                        runScripts.Add(path, new ScriptCommandInfo(runMode) { Path = taskPath, ChangedItemLocator = changedItemPath });
                    }
                }

                if (runScripts.Count > 0)
                    OnRunScripts(runScripts);
            }
            catch (Exception ex)
            {
                // Malformed XML also ends here, so a bad payload is only traced.
                System.Diagnostics.Trace.TraceError("Error in ProcessRunScriptLocators {0}", ex);
            }

        }
        /// <summary>
        /// The status is set to Ready before the one-time wiring in OnConnected.
        /// </summary>
        private void ServerCommonDataItemsArePublished()
        {
            _moxieCommonProperties.UpdateCurrentStatus(MoxieCommonLocalized.GetStatusStateString(MoxieCommonLocalized.StatusState.Ready));

            OnConnected();
        }

        /// <summary>
        /// Needs both the data server and the config item; each call creates a new manual script
        /// runner.
        /// </summary>
        private void SetupScriptingBootstrapper()
        {
            if (DataServer != null && _configDataItem != null)
            {
               _scriptBootstrapper.SetupScriptComponent(DataServer, _configDataItem, _moxieCommonProperties);
               _manualScriptRunner = new ManualScriptRunResolver(DataServer, _scriptBootstrapper);
            }

        }

        /// <summary>
        /// Reads Config under |Settings|. It uses the item at once if the pointer is valid;
        /// otherwise it waits for the pointer to resolve.
        /// </summary>
        private void WireUpConfigurationDataItems()
        {
            string pointer = BuildApplicationLocator("|Settings|", "Config");
            var configPointer = DataServer.ResolvePointer(pointer);
            if (configPointer.IsValid)
                ConfigItemIsReady(configPointer);
            else
                configPointer.PointerResolved += ConfigPointerResolved;
        }



        #endregion

        #region Callbacks

        /// <summary>
        /// Detaches itself so startup continues only once.
        /// </summary>
        private void _MoxieCommonProperties_CommomPropertiesInitialized(object sender, EventArgs e)
        {
            _moxieCommonProperties.CommomPropertiesInitialized -= _MoxieCommonProperties_CommomPropertiesInitialized;

            ServerCommonDataItemsArePublished();
        }

        private void _shutDownTimer_Tick(object sender, EventArgs e)
        {
            // Polls every 500 ms. Shutdown proceeds when there is no bootstrapper, when no script
            // component was ever created, or when the component reports it is shut down; until
            // then, each tick does nothing.
            if (_scriptBootstrapper == null || _scriptBootstrapper.ScriptComponent == null || _scriptBootstrapper.ScriptComponent.IsShutdown)
            {
                _shutDownTimer.Stop();
                ConnectionServiceCleanUp();
                // Frames are exited before the current dispatcher is shut down.
                Dispatcher.ExitAllFrames();
                Dispatcher.CurrentDispatcher.InvokeShutdown();
            }
        }

        #endregion

    }

}
