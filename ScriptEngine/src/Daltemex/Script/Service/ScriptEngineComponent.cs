/*
 * Hosts the script engine as a connection-bound service component. On each connect it wraps the
 * connection's application remote folder in a decorator, loads engine settings from that
 * decorator, builds a task manager and links the manager's task and manual run request collections
 * to the decorator's subfolders. Later folder changes on the decorator re-run the matching setup
 * step, and changes to the shared settings' enabled flag are pushed to the live manager. Run
 * start, success, failure and end notifications from the manager are marshalled onto the
 * connection's dispatcher, where they write times and error text onto the script event. Disconnect
 * shuts the manager down and drops it.
 */
using System;
using System.Diagnostics;
using System.Reflection;

using Daltemex.Moxie.ServiceProcess;

using Daltemex.Data;

using Daltemex.Script.Decorators;
using Daltemex.Script.Execution.Management;
using Daltemex.Script.Service.Settings;
using Daltemex.Script.Util;
using Daltemex.Script.RunRequests;




namespace Daltemex.Script.Service
{
    [Switch("Script Engine Component", typeof(SourceSwitch))]
    public class ScriptEngineComponent : ConnectionComponentBase
    {
        #region Static fields

        /// <summary>
        /// Created with SourceLevels.Off, so none of the TraceInformation calls here produce output
        /// unless the level is raised, for example through the application's diagnostics
        /// configuration.
        /// </summary>
        private static readonly TraceSource _TraceSource = new TraceSource("Script Engine Component", SourceLevels.Off);
        /// <summary>
        /// Returned by the ApplicationGuid and ApplicationName overrides below; because the values
        /// are public static, they can also be read without an instance.
        /// </summary>
        public static readonly Guid _ApplicationGuid = new Guid("FAA6B876-50F1-40ec-9D90-C070E0BD5923");
        public static readonly String _ApplicationName = "Script Engine";

        #endregion Static fields



        #region Fields

        /// <summary>
        /// Null before the first connect and after each disconnect. The folder setup methods and
        /// the enabled-flag handler check for null first, so events that arrive while disconnected
        /// are only logged or ignored.
        /// </summary>
        private IScriptTaskManager _ScriptTaskManager = null;

        private DataPipeSheetEnsurer _DataPipeSheetEnsurer = null;

        #endregion Fields



        #region Events

		public event EventHandler ApplicationFolderChanged = null;

		#endregion Events



        #region Event Raisers

		/// <summary>
		/// Handlers run synchronously, in subscription order, on the thread that assigned
		/// ApplicationFolder, and each raise passes a new EventArgs.
		/// </summary>
		protected void OnApplicationFolderChanged()
		{
			if (ApplicationFolderChanged != null)
            {
				ApplicationFolderChanged(this, new EventArgs());
            }
		}

        #endregion Event Raisers



        #region	IServiceComponent implementation

        public override Assembly ApplicationAssembly
            {
            get
                {
                // Returns the assembly that contains this component's code, not the entry assembly
                // of the hosting process.
                return Assembly.GetExecutingAssembly();
                }
            }

        public override Guid ApplicationGuid
            {
            get { return _ApplicationGuid; }
            }

        public override String ApplicationName
            {
            get { return _ApplicationName; }
            } 

        #endregion	IServiceComponent implementation



        #region Public properties

        private ScriptEngineFolderDecorator _ApplicationFolder = null;
        public ScriptEngineFolderDecorator ApplicationFolder
            {
			get
				{
				return _ApplicationFolder;
				}
			// Raises PropertyChanged before ApplicationFolderChanged on every assignment, even
			// when the same decorator is assigned again; only OnConnected assigns it.
			private set
				{
				_ApplicationFolder = value;

                OnPropertyChanged("ApplicationFolder");
				OnApplicationFolderChanged();
				}
			}

        #endregion Public properties



        #region Constructors

        public ScriptEngineComponent()
            {
			// Subscribed here so the first connect gets the per-folder wiring; the handler
			// unsubscribes itself after it runs, and OnConnected adds it back for later connects.
			ApplicationFolderChanged += new EventHandler(ScriptEngineComponent_ApplicationFolderChanged);
            // The settings object is a shared singleton, so this handler follows enabled-flag
            // changes whether or not a manager currently exists.
            Settings.ScriptEngineSettings.Instance.IsEnabledChanged += new EventHandler(ScriptEngineSettings_IsEnabledChanged);
            }

        #endregion Constructors



        #region Private methods

        protected override void OnConnected()
        {
            if (Connection != null)
            {
                if (ApplicationFolder != null)
                {
                    // Detaches from the previous decorator before it is replaced, so folder
                    // changes on the old decorator can no longer run the setup methods against the
                    // new manager.
                    ApplicationFolder.TasksFolderChanged -= ApplicationFolder_TasksFolderChanged;
                    ApplicationFolder.RunRequestsFolderChanged -= ApplicationFolder_RunRequestsFolderChanged;
                    ApplicationFolder.ScriptEngineSettingsDataItemChanged -= ApplicationFolder_ScriptEngineSettingsDataItemChanged;
                }

                // Removing and then adding leaves exactly one subscription. On the first connect
                // the constructor's subscription is still present and would otherwise run the
                // setup twice; on later connects the handler has already removed itself, and this
                // adds it back.
                ApplicationFolderChanged -= ScriptEngineComponent_ApplicationFolderChanged;
                ApplicationFolderChanged += ScriptEngineComponent_ApplicationFolderChanged;

                // Setting ApplicationFolder raises ApplicationFolderChanged. On each connect
                // this runs the per-folder wiring before the manager exists, so the folder setup
                // there only logs that the manager is null.
                ApplicationFolder = new ScriptEngineFolderDecorator(Connection, Connection.ApplicationRemoteFolder, true);

                _DataPipeSheetEnsurer = new DataPipeSheetEnsurer(Connection);

                // The manager is created after the folder is set, and it links its own folders
                // here. This covers every connect.
                CreateScriptManager();
            }
        }

        protected override void OnConnectionStateChanged(ConnectionState connectionState)
        {
        }

        protected override void OnDisconnected()
        {
            DestroyScriptManager();
        }

        /// <summary>
        /// The manager's initial enabled flag is read here, after the folder assignment in
        /// OnConnected has already loaded settings; later changes reach it through
        /// ScriptEngineSettings_IsEnabledChanged. Any exception, including one rethrown by the
        /// folder setup methods, is caught and logged, so it does not propagate out of OnConnected.
        /// </summary>
        private void CreateScriptManager()
        {
            _TraceSource.TraceInformation("Creating Script Manager");

            try
            {
                _ScriptTaskManager = new ThreadedScriptTaskManager(Connection, StartupThread);

                _ScriptTaskManager.IsEnabled = ScriptEngineSettings.Instance.IsEnabled;

                // DestroyScriptManager detaches these same four handlers, so any handler added
                // here must also be removed there.
                _ScriptTaskManager.ScriptEventRunStarted += _ScriptManager_ScriptEventRunStarted;
                _ScriptTaskManager.ScriptEventRunSucceeded += _ScriptManager_ScriptEventRunSucceeded;
                _ScriptTaskManager.ScriptRunFailed += _ScriptManager_ScriptRunFailed;
                _ScriptTaskManager.ScriptEventRunEnded += _ScriptManager_ScriptIteRunEnded;

                SetupScriptManagerTasksFolder();
                SetupScriptManagerManualRunRequestsFolder();
            }
            catch (Exception e)
            {
                _TraceSource.TraceInformation("Error Creating Script Manager", e);
            }
        }

        private void DestroyScriptManager()
        {
            if (_ScriptTaskManager != null)
            {
                _TraceSource.TraceInformation("Destroying Script Manager");

                try
                {
                    if (_ScriptTaskManager != null)
                    {
                        // Shutdown is called before the handlers are detached, so run
                        // notifications raised during shutdown still reach the dispatcher
                        // handlers.
                        _ScriptTaskManager.Shutdown();

                        _ScriptTaskManager.ScriptEventRunStarted -= _ScriptManager_ScriptEventRunStarted;
                        _ScriptTaskManager.ScriptEventRunSucceeded -= _ScriptManager_ScriptEventRunSucceeded;
                        _ScriptTaskManager.ScriptRunFailed -= _ScriptManager_ScriptRunFailed;
                        _ScriptTaskManager.ScriptEventRunEnded -= _ScriptManager_ScriptIteRunEnded;

                        _ScriptTaskManager = null;
                    }
                }
                catch (Exception e)
                {
                    _TraceSource.TraceInformation("Error Destroying Script Manager", e);
                }
            }
        }

        /// <summary>
        /// Returns with only a log line when there is no decorator. When only the manager is
        /// missing, it logs and skips the link, because CreateScriptManager calls this method again
        /// once the manager exists. The decorator's TasksFolder is passed to LinkToFolder even when
        /// it is null, and the log then shows the literal text null.
        /// </summary>
        private void SetupScriptManagerTasksFolder()
        {
            try
            {
                _TraceSource.TraceInformation("Attempting to Set Up Script Manager's Script Events Folder");

                if (ApplicationFolder == null)
                {
                    _TraceSource.TraceInformation("Could Not Set Up Manager's Script Events Folder - Application Folder Decorator is null");
                    return;
                }

                if (_ScriptTaskManager == null)
                {
                    _TraceSource.TraceInformation("Could Not Set Up Manager's Script EventS Folder - Script Manager is null");
                }
                else
                {
                    _ScriptTaskManager.ScriptTasks.LinkToFolder(ApplicationFolder.TasksFolder);

                    String folderPath = "null";

                    if (ApplicationFolder.TasksFolder != null)
                    {
                        folderPath = ApplicationFolder.TasksFolder.Pointer.FullPath;
                    }

                    _TraceSource.TraceInformation("Script Manager's Script Tasks Folder Set to {0}", folderPath);
                }
            }
            catch (Exception)
            {
                // Rethrows with the original stack. CreateScriptManager logs the failure, while
                // the folder-changed handlers let it escape to whatever raised the event.
                throw;
            }
        }

        /// <summary>
        /// Follows the same steps as SetupScriptManagerTasksFolder, applied to the manual run
        /// requests collection and the decorator's RunRequestsFolder.
        /// </summary>
        private void SetupScriptManagerManualRunRequestsFolder()
        {
            try
            {
                _TraceSource.TraceInformation("Attempting to Set Up Script Manager's Manual Run Requests Folder");

                if (ApplicationFolder == null)
                {
                    _TraceSource.TraceInformation("Could Not Set Up Manager's Manual Run Requests Folder - Application Folder Decorator is null");

                    return;
                }

                if (_ScriptTaskManager == null)
                {
                    _TraceSource.TraceInformation("Could Not Set Up Manager's Manual Run Requests Folder - Script Manager is null");
                }
                else
                {
                    _ScriptTaskManager.ManualRunRequests.LinkToFolder(ApplicationFolder.RunRequestsFolder);

                    String folderPath = "null";

                    if (ApplicationFolder.RunRequestsFolder != null)
                    {
                        folderPath = ApplicationFolder.RunRequestsFolder.Pointer.FullPath;
                    }

                    _TraceSource.TraceInformation("Script Manager's Manual Run Requests Folder Set to {0}", folderPath);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Does nothing unless both the decorator and its settings data item exist. The data item
        /// is stored on the static ScriptEngineSettingsProcessor, so the most recent call replaces
        /// it for every user of that processor.
        /// </summary>
        private void SetupScriptEngineSettings()
        {
            if (ApplicationFolder != null && ApplicationFolder.ScriptEngineSettingsDataItem != null)
            {
                ScriptEngineSettingsProcessor.ScriptEngineSettingsDataItem = ApplicationFolder.ScriptEngineSettingsDataItem;

                ScriptEngineSettingsProcessor.AutomaticallyUpdateSettingsInstance = true;

                ScriptEngineSettingsProcessor.LoadSettings();
            }
        }

        #endregion Private methods



        #region Main thread methods (Use these to update data items, touch communications folders, etc.)

        void ScriptEngineComponent_ApplicationFolderChanged(object sender, EventArgs e)
        {
            if (ApplicationFolder != null)
            {
                // Only execute this bit of code once per connect.
                this.ApplicationFolderChanged -= this.ScriptEngineComponent_ApplicationFolderChanged;

                SetupScriptEngineSettings();

                SetupScriptManagerTasksFolder();

                SetupScriptManagerManualRunRequestsFolder();

                // Folder-change subscriptions are made only after the initial setup calls, and
                // OnConnected removes them from this decorator before the next decorator replaces
                // it.
                ApplicationFolder.TasksFolderChanged += new EventHandler(ApplicationFolder_TasksFolderChanged);
                ApplicationFolder.RunRequestsFolderChanged += new EventHandler(ApplicationFolder_RunRequestsFolderChanged);

                ApplicationFolder.ScriptEngineSettingsDataItemChanged += new EventHandler(ApplicationFolder_ScriptEngineSettingsDataItemChanged);
            }
        }

        void ApplicationFolder_TasksFolderChanged(object sender, EventArgs e)
        {
            SetupScriptManagerTasksFolder();
        }

        void ApplicationFolder_RunRequestsFolderChanged(object sender, EventArgs e)
        {
            SetupScriptManagerManualRunRequestsFolder();
        }

        void ApplicationFolder_ScriptEngineSettingsDataItemChanged(object sender, EventArgs e)
        {
            SetupScriptEngineSettings();
        }

        void _ScriptManager_ScriptEventRunStarted(Object sender, ScriptEventRunStartEventArgs e)
        {
            // Dispatcher.Invoke runs the update synchronously on the connection's dispatcher
            // thread, whatever thread raised the event, and blocks the caller until the update
            // completes. Events marked for deletion are left untouched.
            Connection.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
				if (!e.ScriptEvent.IsMarkedForDeletion)
				{
					e.ScriptEvent.LastRunStart = e.RunStart;
				}
            }
            ));
        }

        void _ScriptManager_ScriptRunFailed(Object sender, ScriptEventRunFailedEventArgs e)
        {
            Connection.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
				if (!e.ScriptEvent.IsMarkedForDeletion)
				{
					e.ScriptEvent.LastRunFail = e.RunEnd;
					// Errors are joined one per line, so errors "a" and "b" give "a", a newline,
					// then "b"; an empty set of errors gives an empty string.
					e.ScriptEvent.LastRunFailErrorMessage = String.Join(Environment.NewLine, e.Errors);
				}

            }
            ));
        }

        void _ScriptManager_ScriptEventRunSucceeded(Object sender, ScriptEventRunEndEventArgs e)
        {
            Connection.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
				if (!e.ScriptEvent.IsMarkedForDeletion)
				{
					e.ScriptEvent.LastRunSucceed = e.RunEnd;
				}
            }
            ));
        }

        void _ScriptManager_ScriptIteRunEnded(Object sender, ScriptEventRunEndEventArgs e)
        {
            // Uses the same marshalling and deletion check as the handlers above, and writes only
            // LastRunEnd.
            Connection.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
				if (!e.ScriptEvent.IsMarkedForDeletion)
				{
					e.ScriptEvent.LastRunEnd = e.RunEnd;
				}
            }
            ));
        }

        /// <summary>
        /// Update the underlying Script Engine's enabled-ness to the service's engine enabled-ness.
        /// </summary>
        void ScriptEngineSettings_IsEnabledChanged(object sender, EventArgs e)
        {
            // With no manager, before a connect or after a disconnect, the change is ignored here;
            // CreateScriptManager reads the current value when it next builds a manager.
            if (_ScriptTaskManager != null)
            {
                _ScriptTaskManager.IsEnabled = ScriptEngineSettings.Instance.IsEnabled;
            }
        }

        #endregion Main thread methods (Use these to update data items, touch communications folders, etc.)
    }
}
