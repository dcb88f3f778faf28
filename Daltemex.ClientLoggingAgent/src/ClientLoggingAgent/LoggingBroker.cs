using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Daltemex.Moxie.Compression;
using Daltemex.Moxie.Compression.GZip;
using Daltemex.Moxie.ContentLogging;
using Daltemex.Moxie.ContentLogging.ActiveDirectory;
using Daltemex.Moxie.ContentLogging.CommClient;
using Daltemex.Moxie.ContentLogging.Communications.Client;
using Daltemex.Moxie.ContentLogging.Communications.Common;
using Daltemex.Moxie.ContentLogging.IO;
using Daltemex.Moxie.ContentLogging.Packaging;
using Daltemex.Moxie.ContentLogging.Status;
using Daltemex.Moxie.ContentLogging.Status.Request;
using Daltemex.Moxie.NamedPipes;
using Daltemex.Common.Diagnostics;
using Daltemex.Common.IO;
using Daltemex.Common.IO.Watching;
using Daltemex.Moxie.ClientLoggingAgent.Status.Client;
using Daltemex.Moxie.ClientLoggingAgent.Status.Client.SqlCE;
using System.Linq;
using Daltemex.ClientLoggingAgent.Properties;

namespace Daltemex.ClientLoggingAgent
{
    /// <summary>
    /// Passes itself to NamedPipesServer as host, so monitor requests arrive in
    /// ProcessClientRequest. All other work runs on the timer thread, or on short tasks that the
    /// timer thread waits for before going on.
    /// </summary>
    public class LoggingBroker : INamedPipesServerHost
    {
        #region Fields
        /// <summary>
        /// Name of the statistics report in the log cache root. OuputPerformanceData writes it
        /// under a '~'-prefixed name first and then moves it onto this name.
        /// </summary>
        private const string ClaStatusFileName = "CLAStatistics.txt";
        /// <summary>
        /// Name under which the compressed status reply is looked for during the startup pass in
        /// ProcessExistingStatusFileIfFound.
        /// </summary>
        private const string CompressedStatusFileName = "status.ovxgz";
        /// <summary>
        /// Name of the compressed reconcile request. It is passed through
        /// GetActiveDirectoryFileName before use, so the file actually written carries the
        /// converted name.
        /// </summary>
        private const string CompressedStatusRequestFileName = "statusrequest.ovxgz";
        /// <summary>
        /// Extension used to find container files in the container folder. Files whose names begin
        /// with "status" are not opened for their contents.
        /// </summary>
        private const string ContainerFileExtension = "ovxgz";
        /// <summary>
        /// Measured in timer ticks, not seconds. There are 3600 ticks between folder cleanups, and
        /// a tick follows the end of the previous one by LogicTimerInterval, so cleanup runs about
        /// hourly or less often.
        /// </summary>
        private const int DefaultFolderCleanupFrequency = 60 * 60 * 1;
        /// <summary>
        /// Milliseconds the one-shot main timer waits before each tick. The wait starts only after
        /// the previous tick has finished.
        /// </summary>
        private const int LogicTimerInterval = 1000;
        /// <summary>
        /// Repository file kept in the LogStatusRepositoryPath subfolder of the client database
        /// folder. DoStartupProcedure deletes it during construction, so a new one is started each
        /// time the agent starts.
        /// </summary>
        private const string LogStatusRepository = "Repository.db";
        private const string LogStatusRepositoryPath = "Log Status Repository";
        /// <summary>
        /// Plain-text status file extracted from the server's reply. Each line holds a log guid and
        /// a numeric status separated by a comma.
        /// </summary>
        private const string StatusFileName = "status.csv";
        /// <summary>
        /// Temporary CSV that holds a reconcile request until it is compressed. It is deleted right
        /// after compression.
        /// </summary>
        private const string StatusRequestFileName = "statusrequest.csv";
        
        
        private readonly string _Domain;
        private readonly string _Forest;
        /// <summary>
        /// Held for the whole of StartInternal, so two concurrent Start paths cannot both set up
        /// services.
        /// </summary>
        private readonly object _SyncLockObject = new object();
        /// <summary>
        /// Guards the check-and-start of a status request in CheckForLogStatusFileTask.
        /// </summary>
        private readonly object _TaskStatusFileLock = new object();
        /// <summary>
        /// Guards the choice of a container and the start of its upload in UploadContainersTask.
        /// </summary>
        private readonly object _TaskUploadLock = new object();
        /// <summary>
        /// Passed to the storage space watcher as its checking interval.
        /// </summary>
        private readonly TimeSpan _FileStorageSpaceWatcherFrequency = TimeSpan.FromMinutes(1);
        private string _ComputerName = Environment.MachineName;
        private EventHandler _ConfigurationChanged;
        /// <summary>
        /// The defaults from here down to the upload frequency can be overridden by matching
        /// appSettings keys in SetupDefaultSettingsFromAppConfig.
        /// </summary>
        private int _DefaultContainersToBuffer = 3;
        private int _DefaultContentLogReconcileAgeInMinutes = 60;
        private int _DefaultContentLogReconcileFrequencyInMinutes = 60;       
        private int _MaxReconcileLogCount = 2000;
        private int _DefaultContentLogsPerContainer = 500;       
        private int _DefaultUploadContainerFrequencyInSeconds = 60;
        /// <summary>
        /// Counts down once per tick. When it reaches zero, CheckFolderCleanupTask cleans the
        /// content log folder and sets it back to DefaultFolderCleanupFrequency.
        /// </summary>
        private int _FolderCleanupFrequencyCounter;
        private string _FolderContainerPath; 
        private string _FolderContentLogsRootPath;
        private string _FolderLogCacheRootPath;
        private int _LastContainerCount;
        /// <summary>
        /// Path of the last container that was uploaded or reported as failing.
        /// LogServerCommunicationFailureEventLogEntry compares against it so it writes only one
        /// warning per container.
        /// </summary>
        private string _LastContainerSent = string.Empty;
        /// <summary>
        /// UTC time of the last successful exchange with the log server. It starts at construction
        /// time, so the 15-minute reconcile gate and the 5-minute switch timeout count from startup
        /// until the first real contact.
        /// </summary>
        private DateTime _LastLogServerContact = DateTime.UtcNow;
        /// <summary>
        /// UTC time of the last statistics write. CheckForStatusFileUpdate writes again once this
        /// is more than 15 seconds old.
        /// </summary>
        private DateTime _LastStatusFileUpdate;
        /// <summary>
        /// Count of plain content logs (no '$' or '~' prefix) from the last recount, capped at
        /// 25000 by LogsOnFileSystem. It chooses the upload and packaging frequencies.
        /// </summary>
        private int _LogsOnFileSystem;
        /// <summary>
        /// Count of '~'-prefixed content logs from the last recount. It is shown as incomplete logs
        /// in the statistics report.
        /// </summary>
        private int _IncompleteLogsOnFileSystem;
        /// <summary>
        /// Count of '$' logs on disk beyond the shared in-process counter, floored at zero. It is
        /// shown in the statistics report.
        /// </summary>
        private int _logsToReconcile;
        /// <summary>
        /// Ticks left before LogsOnFileSystem runs again. The count found sets how long the wait
        /// is.
        /// </summary>
        private int _LogsOnFileSystemCheckCount;
        /// <summary>
        /// 480 minutes, i.e. eight hours, without log server contact before a service restart is
        /// requested.
        /// </summary>
        private int _MinutesOfLostLogServerContactBeforeRestart = 480;
        /// <summary>
        /// UTC time from which the next reconcile request may be sent. The constructor sets it 15
        /// minutes ahead, and it is moved forward on a server switch and after each request.
        /// </summary>
        private DateTime _NextReconcileRequest = DateTime.UtcNow;        
        /// <summary>
        /// The Perf counters from here down are reported to the monitor application and written
        /// into the statistics file. They are never reset while the broker lives.
        /// </summary>
        private int _PerfContainersCorrupt;
        private int _PerfContainersSent;
        private int _PerfContainersSentFailed;
        private int _PerfLogsCorrupt;
        private int _PerfLogsFailedToProcess;
        private int _PerfLogsSuccessful;
        private int _PerfStatusRequests;
        private int _PerfStatusRequestsFailed;
        private IConfigurationHelperService _ServiceConfigurationMonitor;
        private ContentLogContainerService _ServiceContentLogContainer;
        private IContentLogStatusRepository _ServiceContentLogRepository;
        private IStorageSpaceWatcherService _ServiceFileSystemStorageSpaceValidator;
        private ICommunicationLoggerClientService _ServiceHttpCommunications;
        /// <summary>
        /// Set in a finally block of SetupInternalServices, so it becomes true even when setup
        /// threw. StartInternal then refuses to run a second time.
        /// </summary>
        private bool _ServiceInitialized;
        private NamedPipesServer _ServiceNamedPipeServer;
        private bool _ServiceStarted;
        /// <summary>
        /// Once true, loops over files stop early, the timer is no longer rescheduled, and ticks do
        /// no work.
        /// </summary>
        private bool _ShutdownHasBeenCalled;
        /// <summary>
        /// Local time. It is reset by Start and sent to the monitor as the service start time.
        /// </summary>
        private DateTime _ServiceStartTime = DateTime.Now;
        /// <summary>
        /// Interval between status requests, counted in ticks. A zero value is replaced by 30
        /// before it is used as a modulo divisor.
        /// </summary>
        private int _StatusFileFrequencyInSeconds = 30;
        /// <summary>
        /// Path of the status file extracted by the last request task. TaskStatusFileProcessResult
        /// reads it on the timer thread.
        /// </summary>
        private string _StatusFilePath = string.Empty;
        private string _StatusRepositoryPath;
        /// <summary>
        /// Counts empty or failed status replies and empty status files while a server switch is
        /// pending. Above 20 it forces the switch-over.
        /// </summary>
        private int _switchingLogServersStatusCount;
        /// <summary>
        /// Its token goes to the container service and to every request wait. StopInternal cancels
        /// it first, so waits end and tasks report 255.
        /// </summary>
        private CancellationTokenSource _TaskCanelationTokenSource;
        private System.Timers.Timer _TaskLogicTimer;
        /// <summary>
        /// Non-null only while a status request runs and until its result has been processed.
        /// TaskStatusFileReset clears it again.
        /// </summary>
        private Task<int> _TaskStatusFileRequest;
        /// <summary>
        /// Tick counter compared modulo _StatusFileFrequencyInSeconds to decide when a status
        /// request is due.
        /// </summary>
        private int _TaskStatusFileRequestFrequencyCounter;
        private Task<int> _TaskStatusReconcileRequest;
        private Task<int> _TaskUploadContainer;
        /// <summary>
        /// Tick counter compared modulo _TaskUploadContainerFrequencyInSeconds to decide when an
        /// upload round is due.
        /// </summary>
        private int _TaskUploadContainerFrequencyCounter;
        /// <summary>
        /// Current upload interval in ticks. CheckForUploadContainersFrequencyChange recomputes it
        /// on every tick that no upload is running.
        /// </summary>
        private int _TaskUploadContainerFrequencyInSeconds;
        /// <summary>
        /// Full path of the container chosen for upload. It is cleared after a success and kept
        /// after a failure, which makes the next round pick any container found in the folder.
        /// </summary>
        private string _TaskUploadCurrentContainer;
        /// <summary>
        /// Counts exceptions that escape a whole tick. Only the first two are written to the event
        /// log.
        /// </summary>
        private int _TimerExceptionCount;

        /// <summary>
        /// Cleared when the logs in process with the server reach MaxLogsInProcess, and set again
        /// when they drop below it. While false, no uploads start.
        /// </summary>
        private bool _UploadContainersEnabled = true;
        /// <summary>
        /// True after the first successful exchange. The restart timeout only applies while this is
        /// true.
        /// </summary>
        private bool _WeHaveMadeLogServerContact;
        /// <summary>
        /// Threshold for the shared in-process counter. At or above it, uploads pause. It can be
        /// overridden by the "maximumlogsinprocess" app setting.
        /// </summary>
        private int MaxLogsInProcess = 2500;
        /// <summary>
        /// Guids asked about in the latest reconcile request. A Success status for one of them
        /// removes it from this list instead of decrementing the in-process counter.
        /// </summary>
        private List<Guid> _reconcileList = new List<Guid>();
        #endregion

        /// <summary>
        /// Uses an empty client name, so the machine name identifies the client. The repository
        /// goes under the personal folder that CommonMethods builds for the executing assembly.
        /// </summary>
        public LoggingBroker(IConfigurationHelperService configurationMonitorService, ICommunicationLoggerClientService communicationLoggerClientService)
        {
            _Forest = ActiveDirectoryHelper.GetForestName();
            _Domain = ActiveDirectoryHelper.GetCurrentDomain();
            
            var dbpath = CommonMethods.GetPersonalFolder(System.Reflection.Assembly.GetExecutingAssembly(), true);
            InitializeLoggingBroker(configurationMonitorService, communicationLoggerClientService, "", dbpath);
        }
        /// <summary>
        /// A non-empty client name replaces the machine name and moves the cache under a "CLA
        /// Simulators" subfolder. This lets several named clients share one machine.
        /// </summary>
        public LoggingBroker(IConfigurationHelperService configurationMonitorService, ICommunicationLoggerClientService communicationLoggerClientService,
            string clientName, string clientDatabasePath)
        {
            _Forest = ActiveDirectoryHelper.GetForestName();
            _Domain = ActiveDirectoryHelper.GetCurrentDomain();
            InitializeLoggingBroker(configurationMonitorService, communicationLoggerClientService, clientName, clientDatabasePath);
        }

        #region Events
        public event EventHandler<EventArgs<IPCMessageData>> ClientRequestAdded;

        /// <summary>
        /// Stored in a private delegate so that OnConfigurationChanged can raise it after a
        /// configuration reload.
        /// </summary>
        public event EventHandler ConfigurationChanged
        {
            add { _ConfigurationChanged += value; }
            remove { _ConfigurationChanged -= value; }
        }

        

        #endregion

        #region Public Members
        /// <summary>
        /// Answers a request read from the named pipe. The reply is the incoming message object
        /// with its Value replaced, or a new NAK message.
        /// </summary>
        public IPCMessageData ProcessClientRequest(IPCMessageData message)
        {
            // A null message throws rather than getting a NAK reply.
            if (message == null)
                throw new ArgumentException("message is not defined");

            if (_ServiceConfigurationMonitor != null)
            {
                // The integer key is cast to ServerPipeMessage. Keys not handled below fall
                // through to the NAK reply.
                switch ((ServerPipeMessage)message.Key)
                {
                    case ServerPipeMessage.ConfigurationUpdate:
                        // The reply keeps the request key and carries "ACK" as its value.
                        _ServiceConfigurationMonitor.TryToLoadConfigFromString(message.Value, true);
                        message.Value = "ACK";
                        return message; 

                    case ServerPipeMessage.RunningStats:
                        // Builds a dictionary keyed by ServerPipeMessage values, serialised with
                        // DictionaryToString. The request's own key carries the service start
                        // time. LogsProcessed is processed minus failed, and is left out while no
                        // container service exists.
                        var kvp = new Dictionary<int, string>();
                        kvp.Add(message.Key, string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss}", _ServiceStartTime));
                        kvp.Add((int)ServerPipeMessage.ContainersSent, _PerfContainersSent.ToString(CultureInfo.InvariantCulture));
                        kvp.Add((int)ServerPipeMessage.ContainerRequestsFailed, _PerfContainersSentFailed.ToString(CultureInfo.InvariantCulture));
                        kvp.Add((int)ServerPipeMessage.ContainersCorrupt, _PerfContainersCorrupt.ToString(CultureInfo.InvariantCulture));
                        if (_ServiceContentLogContainer != null) kvp.Add((int)ServerPipeMessage.LogsProcessed, (_ServiceContentLogContainer.LogFileProcessed - _PerfLogsFailedToProcess).ToString(CultureInfo.InvariantCulture));
                        kvp.Add((int)ServerPipeMessage.LogsSuccessful, _PerfLogsSuccessful.ToString(CultureInfo.InvariantCulture));
                        kvp.Add((int)ServerPipeMessage.LogsCorrupt, _PerfLogsCorrupt.ToString(CultureInfo.InvariantCulture));
                        kvp.Add((int)ServerPipeMessage.StatusRequests, _PerfStatusRequests.ToString(CultureInfo.InvariantCulture));
                        kvp.Add((int)ServerPipeMessage.StatusRequestsFailed, _PerfStatusRequestsFailed.ToString(CultureInfo.InvariantCulture));
                        kvp.Add((int)ServerPipeMessage.StatusFrequency, _StatusFileFrequencyInSeconds.ToString(CultureInfo.InvariantCulture));
                        message.Value = CommonMethods.DictionaryToString(kvp);
                        return message;

                    // Answered only when a configuration is loaded. Otherwise it falls through to
                    // the NAK reply.
                    case ServerPipeMessage.ConfigRequest:
                        if (_ServiceConfigurationMonitor != null && _ServiceConfigurationMonitor.Configuration != null)
                        {
                            message.Value = CommonMethods.ClientConfigurationToString(_ServiceConfigurationMonitor.Configuration);
                            return message;
                        }
                        break;
                    // Sends its answers as separate pipe messages and then breaks out of the
                    // switch, so the caller still receives NAK as the direct reply.
                    case ServerPipeMessage.ConfigStatus:
                        if (_ServiceConfigurationMonitor != null && _ServiceConfigurationMonitor.Configuration != null)
                        {
                            SendStatusToMonitorApplication(new IPCMessageData() { Key = IPCMessageType.StatusInformation, Value = Resources.ConfigurationCurrent });
                            _ServiceConfigurationMonitor.SendConfigToMonitor();
                        }
                        break;
                }
            }

            // Key 99 with "NAK" is the reply to any request not answered above, including every
            // request when no configuration monitor is set.
            return new IPCMessageData() { Key = 99, Value = "NAK" };
        }

        /// <summary>
        /// One-shot. The flag is never cleared, so a second Start, even after Stop, does nothing.
        /// </summary>
        public void Start()
        {
            if (!_ServiceStarted)
            {
                _ServiceStarted = true;
                _ServiceStartTime = DateTime.Now;

                StartInternal();
            }

            return;
        }

        /// <summary>
        /// Sets the shutdown flag before StopInternal, so file loops and the timer see it before
        /// tasks are cancelled and services torn down.
        /// </summary>
        public void Stop()
        {
            if (!_ShutdownHasBeenCalled)
            {
                _ShutdownHasBeenCalled = true;
                StopInternal();
            }
            return;
        }
        #endregion

        #region New Methods
        /// <summary>
        /// Worked example: a forced cleanup sets the counter to 3600; the 3600th tick after that
        /// decrements it to zero and cleans again. StartInternal forces one cleanup at startup.
        /// </summary>
        private void CheckFolderCleanupTask(bool forceCleanup)
        {
            _FolderCleanupFrequencyCounter--;
            if (_FolderCleanupFrequencyCounter == 0 || forceCleanup)
            {
                _FolderCleanupFrequencyCounter = DefaultFolderCleanupFrequency;
                CommonMethods.CleanUpFolder(_FolderContentLogsRootPath);
            }
        }

        /// <summary>
        /// Sends a reconcile request only when none is in flight, the log server answered within
        /// the last 15 minutes, and the scheduled time has been reached.
        /// </summary>
        private void CheckForContentLogsReconcileRequest()
        {
            if (_TaskStatusReconcileRequest == null
                && !CommonMethods.DateOlderThan(_LastLogServerContact, TimeSpan.FromMinutes(15))
                && DateTime.UtcNow >= _NextReconcileRequest)
            {
                // The next time is set before the request, so a request that throws still waits
                // out the interval: 10 minutes during a switch, otherwise the configured frequency
                // (60 by default). A finished request reschedules from its own end.
                _NextReconcileRequest = DateTime.UtcNow.AddMinutes(_ServiceConfigurationMonitor.SwitchingLogServers ? 10 : _DefaultContentLogReconcileFrequencyInMinutes);
                PerformContentLogReconcileRequest();
                // After the request, '$' logs missing from the repository are registered again,
                // unless shutdown has begun.
                if (!_ShutdownHasBeenCalled) ProcessStrandedLogFilesOnFileSystem(_FolderContentLogsRootPath);
            }
        }

        /// <summary>
        /// Starts at most one status request every _StatusFileFrequencyInSeconds ticks, and only
        /// when none is pending.
        /// </summary>
        private void CheckForLogStatusFileTask()
        {
            if (_TaskStatusFileRequest == null)
            {
                // A zero frequency would make the modulo below divide by zero, so it falls back to
                // 30.
                if (_StatusFileFrequencyInSeconds == 0) _StatusFileFrequencyInSeconds = 30;
                // TaskStatusFileReset zeroes the counter after each request and the increment
                // below follows. With a frequency of 30 the next request therefore fires when the
                // counter reaches 30 again, 30 ticks later.
                if (_TaskStatusFileRequestFrequencyCounter % _StatusFileFrequencyInSeconds == 0)
                {
                    var lockTaken = false;
                    try
                    {
                        // The null check is repeated under the lock. The request runs
                        // synchronously: TaskStatusFileRequestBegin waits for its task and
                        // processes the result before returning, so the field is null again when
                        // the lock is released.
                        Monitor.Enter(_TaskStatusFileLock, ref lockTaken);
                        if (_TaskStatusFileRequest == null) TaskStatusFileRequestBegin(); 
                    }
                    finally
                    {
                        if (lockTaken) Monitor.Exit(_TaskStatusFileLock);
                    }

                    // During a server switch, the containers still on disk are unpacked on each
                    // status round. Their logs go back to plain files and the containers are
                    // deleted instead of uploaded.
                    if (_ServiceConfigurationMonitor.SwitchingLogServers)  ProcessCompressedLogsOnFileSystem(_FolderContainerPath); 
                }

                _TaskStatusFileRequestFrequencyCounter++;
            }
        }

        /// <summary>
        /// Keeps statistics writes to at most one per 15 seconds and returns whether one was
        /// written. OuputPerformanceData also stamps the time itself.
        /// </summary>
        private bool CheckForStatusFileUpdate()
        {
            if (DateTime.UtcNow.Subtract(TimeSpan.FromSeconds(15)) > _LastStatusFileUpdate)
            {
                _LastStatusFileUpdate = DateTime.UtcNow;
                OuputPerformanceData();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the packaging frequency from the backlog and returns the upload interval in ticks.
        /// Example: 9000 logs give 15, 3000 give 20, 500 give 30. With no logs, packaging returns
        /// to the configured value and uploads use _DefaultUploadContainerFrequencyInSeconds (60 by
        /// default).
        /// </summary>
        private int CheckForUploadContainersFrequencyChange()
        {
            if (_LogsOnFileSystem > 0)
            {
                if (_LogsOnFileSystem > 8000)
                {
                    SetPackagingFrequency(15);
                    return 15;
                }

                if (_LogsOnFileSystem > 1000)
                {
                    SetPackagingFrequency(20);
                    return 20;
                }

                if (_LogsOnFileSystem < 1000)
                {
                    SetPackagingFrequency(30);
                    return 30;
                }
            }
            SetPackagingFrequencyToConfigValue();
            return _DefaultUploadContainerFrequencyInSeconds;
        }

        /// <summary>
        /// Recounts logs on disk only when the countdown reaches zero, and otherwise just counts
        /// down. Example: 6000 logs found means the next recount is 25 ticks later, and 300 logs
        /// means 15 ticks.
        /// </summary>
        private void CheckLogsOnFileSystem()
        {
            if (_LogsOnFileSystemCheckCount == 0)
            {
                _LogsOnFileSystem = LogsOnFileSystem(25000);
                if (_LogsOnFileSystem > 25000)
                    _LogsOnFileSystemCheckCount = 60;
                else if (_LogsOnFileSystem > 5000)
                    _LogsOnFileSystemCheckCount = 25;
                else
                    _LogsOnFileSystemCheckCount = 15;



                // The in-process limit is not applied during a server switch, so draining is not
                // held back by uploads being paused.
                if (!_ServiceConfigurationMonitor.SwitchingLogServers)
                {
                    // Uploads are paused once the counter reaches MaxLogsInProcess (2500 by
                    // default) and resumed once it drops below. Only the change of state sends a
                    // monitor message.
                    if (CommonMethods.LogsInProcessWithLogServer() >= MaxLogsInProcess)
                    {
                        if (_UploadContainersEnabled)
                        {
                            _UploadContainersEnabled = false;
                            SendStatusToMonitorApplication(new IPCMessageData { Key = IPCMessageType.StatusInformation, Value = string.Format(CultureInfo.InvariantCulture, Resources.MaxLogsInProcess, CommonMethods.LogsInProcessWithLogServer()) });
                        }
                    }
                    else if (!_UploadContainersEnabled)
                    {
                        _UploadContainersEnabled = true;
                        SendStatusToMonitorApplication(new IPCMessageData { Key = IPCMessageType.StatusInformation, Value = string.Format(CultureInfo.InvariantCulture, Resources.ResumingContainerLogs, CommonMethods.LogsInProcessWithLogServer()) });
                    }
                }
            }
            else
            {
                _LogsOnFileSystemCheckCount--;
            }
        }

        private void ClientMessageReceived(object sender, EventArgs<IPCMessageData> e)
        {
        }

        /// <summary>
        /// Handles configuration changes. When a server switch is pending, packaging pauses, the
        /// timer stops, the monitor is told, the reconcile request is postponed, and leftover
        /// containers are unpacked. A plain reload re-applies the settings and raises
        /// ConfigurationChanged.
        /// </summary>
        private void ConfigurationMonitorService_ConfigurationChangedEvent(object sender, EventArgs e)
        {
           
            
            if (_ServiceConfigurationMonitor != null && _ServiceConfigurationMonitor.SwitchingLogServers)
            {
                
                try
                {
                    if(_ServiceContentLogContainer != null) _ServiceContentLogContainer.Pause();
                    // The timer is stopped before the 10-second sleep and the container unpacking,
                    // so no tick runs while containers are being unpacked. The sleep blocks the
                    // thread that raised the event.
                    TaskMainLogicTimerStop();
                    SendStatusToMonitorApplication(new IPCMessageData() { Key = IPCMessageType.StatusInformation, Value = Resources.ConfigurationHasChanged });
                    _ServiceConfigurationMonitor.SendSwitchingConfigToMonitor();
                    // The reconcile request is postponed so that
                    // CheckForContentLogsReconcileRequest does not fire during the switch
                    // start-up.
                    _NextReconcileRequest = DateTime.UtcNow.AddMinutes(10);
                    Thread.Sleep(10000);
                    ProcessCompressedLogsOnFileSystem(_FolderContainerPath);
                }
                catch (Exception)
                {

                }
                finally
                {
                    // Restarts the timer only if it was stopped. This also happens when a step
                    // above threw, since the catch swallows all exceptions.
                    if (_TaskLogicTimer == null) TaskMainLogicTimerStart();
                }
                
            }
            else
                if (_ServiceConfigurationMonitor != null && _ServiceConfigurationMonitor.HasConfig)
                {
                    // Plain reload: reconfigures the HTTP client and the settings and forgets the
                    // earlier contact, so the restart timeout waits for contact under the new
                    // settings. It then restarts packaging and notifies subscribers.
                    SendStatusToMonitorApplication(new IPCMessageData() { Key = IPCMessageType.StatusInformation, Value = Resources.ConfigurationHasChanged });
                    _ServiceConfigurationMonitor.SendConfigToMonitor();
                    SetupHTTPComService();
                    InitializeSettingsFromConfigurationFile();
                    _WeHaveMadeLogServerContact = false;
                    if (_ServiceContentLogContainer != null) _ServiceContentLogContainer.Start();
                    OnConfigurationChanged();
                }
        }

        /// <summary>
        /// Forwards the configuration monitor's status text to the pipe as StatusInformation.
        /// </summary>
        private void ConfigurationMonitorService_StatusEvent(object sender, EventArgs<IPCMessageData> e)
        {
            SendStatusToMonitorApplication(new IPCMessageData() { Key = IPCMessageType.StatusInformation, Value = e.Data.Value });
        }

        /// <summary>
        /// Extracts into the folder of the compressed file. A missing file yields an empty path
        /// without throwing.
        /// </summary>
        private static void DecompressStatusFile(string compressedStatusFilePath, out string statusFilePath)
        {
            if (!File.Exists(compressedStatusFilePath))
            {
                statusFilePath = string.Empty;
                return;
            }

            var dcs = new GZipFileCompressorService();
            var extractionPath = Path.GetDirectoryName(compressedStatusFilePath);

            string[] decompressedFiles = null;
            string[] decompressionErrors = null;
            FileDecompressionError topLevelDecompressionError = 0;
            // The compressed file is deleted next, whether or not decompression succeeded.
            bool decompressed = dcs.TryDecompress(compressedStatusFilePath, extractionPath, out decompressedFiles, out decompressionErrors, out topLevelDecompressionError);

            // Delete the compressed file
            CommonMethods.TryDeleteFile(compressedStatusFilePath);

            // A failed decompression throws InvalidOperationException, with the errors joined by
            // GetErrorString.
            if (!decompressed)
            {
                string strErrorMessage = string.Format(
                    CultureInfo.InvariantCulture,
                    Resources.StatusFileDecompressionError,
                    compressedStatusFilePath,
                    GetErrorString(decompressionErrors));

                throw new InvalidOperationException(strErrorMessage);
            }

            // Only the first extracted file is used as the status file. If nothing was extracted,
            // the path is empty.
            if (decompressedFiles != null && decompressedFiles.Length > 0)
                statusFilePath = decompressedFiles[0];
            else
                statusFilePath = string.Empty;
        }

        /// <summary>
        /// Runs inside the constructor, before Start. It reads any leftover status file, deletes
        /// the repository file so it is rebuilt, unpacks leftover containers so their logs are sent
        /// again, and writes the statistics file.
        /// </summary>
        private void DoStartupProcedure()
        {
            CommonMethods.UpdateEventLog(EventLogEntryType.Information, Resources.StartupBegin, EventLogArea.ClientLoggingAgent);

            // Status lines with status 2 found here remove the matching content log files before
            // any service runs.
            if (!_ShutdownHasBeenCalled) ProcessExistingStatusFileIfFound(_FolderContentLogsRootPath); 
                
            
            int retryCount = 0;
            // Tries the delete up to six times. Five 5-second sleeps lie between the failed
            // attempts, so it waits at most 25 seconds and then gives up with the file still
            // there. It stops early if shutdown begins.
            while (!_ShutdownHasBeenCalled && File.Exists(_StatusRepositoryPath))
            {
                CommonMethods.TryDeleteFile(_StatusRepositoryPath);
                if (File.Exists(_StatusRepositoryPath))
                {
                    retryCount++;
                    if (retryCount == 6) break;
                    Thread.Sleep(5000);
                }
            }
            // Unpacks containers left from an earlier run. The '$' logs they hold are reset to
            // plain files so they are packaged again.
            if (!_ShutdownHasBeenCalled) ProcessCompressedLogsOnFileSystem(_FolderContainerPath);
            OuputPerformanceData();
        }

        /// <summary>
        /// Creates the folder if it is missing and returns true when it exists afterwards. The
        /// listed I/O exceptions turn into false, and any other exception propagates.
        /// </summary>
        private static bool EnsureStorageFolder(string path)
        {
            bool success = false;
            try
            {

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                success = true;
            }
            catch (ArgumentException)
            {
                success = false;
            }
            catch (NotSupportedException)
            {
                success = false;
            }
            catch (PathTooLongException)
            {
                success = false;
            }
            catch (UnauthorizedAccessException)
            {
                success = false;
            }
            catch (DirectoryNotFoundException)
            {
                success = false;
            }
            catch (IOException)
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Joins error messages with "; " for the decompression error text. Null or empty input
        /// gives an empty string.
        /// </summary>
        private static object GetErrorString(string[] errors)
        {
            if (errors == null || errors.Length == 0)
                return string.Empty;

            return string.Join("; ", errors);
        }

        /// <summary>
        /// Builds &lt;cache root&gt;\&lt;forest&gt;\&lt;domain&gt;\&lt;computer&gt; from the raw
        /// names, then rebuilds it from file-system-safe names when the converter succeeds.
        /// </summary>
        private string GetFileStoragePath()
        {
            string storagePath = _FolderLogCacheRootPath + Path.DirectorySeparatorChar + _Forest + Path.DirectorySeparatorChar + _Domain + Path.DirectorySeparatorChar + _ComputerName;

            var converter = new FileSystemSafeNameConverter();
            if (converter.TryGetSafeActiveDirectoryFolderNames(_Forest, out var safeFileSystemForest, _Domain, out var safeFileSystemDomain, _ComputerName, out var safeFileSystemServer, out _))
            {
                storagePath = _FolderLogCacheRootPath + Path.DirectorySeparatorChar + safeFileSystemForest + Path.DirectorySeparatorChar + safeFileSystemDomain + Path.DirectorySeparatorChar + safeFileSystemServer;
            }

            // If the folders cannot be created, the cache root itself is used as the storage path.
            if (!EnsureStorageFolder(storagePath))
            {
                // return the root folder if we can't create the sub folders.
                // - hopefully it'll be automatically shortened down so it'll be used directly in the future.
                return _FolderLogCacheRootPath;
            }
            else
            {
                return storagePath;
            }            
        }

        /// <summary>
        /// Order matters here. The configuration monitor is stored before the pipe server is
        /// created, so SetNamedPipeServer reaches it. The pipe server exists before
        /// DoStartupProcedure, so startup progress can reach a connected monitor. The HTTP client
        /// and app settings are set only after the startup pass.
        /// </summary>
        private void InitializeLoggingBroker(IConfigurationHelperService configurationMonitorService, ICommunicationLoggerClientService communicationLoggerClientService,
            string clientName, string clientDatabasePath)
        {
            if (configurationMonitorService == null)
                throw new ArgumentNullException("configurationMonitorService");

            // A null or empty client name falls back to the machine name, and that name is what
            // GetFileStoragePath and the status-file paths use.
            _ComputerName = string.IsNullOrEmpty(clientName)? Environment.MachineName : clientName;

            _ServiceConfigurationMonitor = configurationMonitorService;

            SetupNamedPipeServerInternal(null);
            // With an empty client name, Path.Combine adds nothing, so every unnamed client uses
            // the same "Compressed Logs" folder under common application data.
            _FolderContainerPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Daltemex", "Moxie", "Compressed Logs", clientName);

            string cachefolder = CommonMethods.BuildCacheConfigForLoggingService();
            // Named client: the parent of the cache folder plus "CLA Simulators\<client>".
            // Example: cache "D:\Cache\Logs" and client "sim1" give "D:\Cache\CLA
            // Simulators\sim1".
            _FolderLogCacheRootPath = string.IsNullOrEmpty(clientName) ? cachefolder : Path.Combine(cachefolder.Substring(0, cachefolder.LastIndexOf(Path.DirectorySeparatorChar)), "CLA Simulators", clientName);
            // Content logs are read from the same root as the cache, so statistics, status files
            // and logs share one tree.
            _FolderContentLogsRootPath = _FolderLogCacheRootPath;

            if (!Directory.Exists(clientDatabasePath))
            {
                Directory.CreateDirectory(clientDatabasePath);
            }
            // The repository sits in a "Log Status Repository" subfolder of the database folder,
            // which is created above when missing.
            _StatusRepositoryPath = Path.Combine(clientDatabasePath, LogStatusRepositoryPath, LogStatusRepository);
            // start the reconcile 15 minutes in to allow client to startup and get some configuration            
            _NextReconcileRequest = DateTime.UtcNow.AddMinutes(15);
            DoStartupProcedure();

            _ServiceHttpCommunications = communicationLoggerClientService;

            // Reads the app settings after the startup pass, so the pass itself uses the field
            // defaults.
            SetupDefaultSettingsFromAppConfig();
        }

        /// <summary>
        /// Copies the status frequency and free-disk minimum from the loaded configuration and
        /// resets the packaging frequency.
        /// </summary>
        private void InitializeSettingsFromConfigurationFile()
        {
            if (_ServiceConfigurationMonitor != null && _ServiceConfigurationMonitor.HasConfig)
            {
                // Whole seconds, with any fraction truncated: 90.5 seconds becomes 90.
                _StatusFileFrequencyInSeconds = (int)_ServiceConfigurationMonitor.Configuration.StatusRequestFrequency.TotalSeconds;
                if (_ServiceFileSystemStorageSpaceValidator != null)
                {
                    _ServiceFileSystemStorageSpaceValidator.MinimumPercentAvailableFreeSpace = _ServiceConfigurationMonitor.Configuration.MinimumFreeDiskPercent;
                }
                SetPackagingFrequencyToConfigValue();
                // Setting the counter to the frequency makes the next check fire at once, since 45
                // % 45 == 0 for a 45-second frequency.
                _TaskStatusFileRequestFrequencyCounter = _StatusFileFrequencyInSeconds;
            }
        }

        /// <summary>
        /// True only for an existing zero-length file. Missing or unreadable files give false, so
        /// callers go on and meet the error later.
        /// </summary>
        private static bool IsEmptyStatusFile(string compressedFilePath)
        {
            bool isEmpty = false;
            if (File.Exists(compressedFilePath))
            {
                try
                {
                    FileInfo fi = new FileInfo(compressedFilePath);
                    isEmpty = fi.Length == 0;
                }
                catch (Exception)
                {
                    isEmpty = false;
                }
            }

            return isEmpty;

        }
        /// <summary>
        /// When an exception is given, reports it to the monitor and event log. It then keeps the
        /// bad file for inspection.
        /// </summary>
        private void LogCorruptStatusFile(string compressedFilePath, Exception ex)
        {

            if (ex != null)
            {
                SendStatusToMonitorApplication(new IPCMessageData() { Value = ex.Message });
                SendStatusToMonitorApplication(ServerPipeMessage.StatusRequestsFailed, _PerfStatusRequestsFailed);
                CommonMethods.UpdateEventLog(EventLogEntryType.Error, string.Format(CultureInfo.InvariantCulture, Resources.StatusFileDecompressError, ex.Message), EventLogArea.ContentLogging);
            }

            if (_ServiceNamedPipeServer != null)
            {
                // The file is moved when a monitor is connected or when the path does not begin
                // with "CLA Simulators".
                if (_ServiceNamedPipeServer.HasConnectedClients || compressedFilePath.IndexOf("CLA Simulators", StringComparison.OrdinalIgnoreCase) != 0)
                {
                    var fileName = Path.GetFileName(compressedFilePath);
                    var filePath = Path.GetDirectoryName(compressedFilePath);
                    filePath = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", filePath, Path.DirectorySeparatorChar, "Diagnostics");
                    // Target is a "Diagnostics" subfolder next to the file. The name gets a local
                    // "yyyy-MM-dd hh-mm-ss" prefix, where hh is a 12-hour hour.
                    CommonMethods.MoveFileOnHardDisk(compressedFilePath, string.Format(CultureInfo.InvariantCulture, "{0}{1}{2} {3}", filePath, Path.DirectorySeparatorChar, DateTime.Now.ToString("yyyy-MM-dd hh-mm-ss", CultureInfo.InvariantCulture), fileName));
                }
                    
            }
        }

        /// <summary>
        /// Writes one event-log warning per container. Repeated failures of the same container are
        /// filtered out because the current container equals _LastContainerSent after the first
        /// warning.
        /// </summary>
        private void LogServerCommunicationFailureEventLogEntry()
        {
            // filter so that not every failed attempt doesn't generate a new log entry.
            if (string.Compare(_LastContainerSent, _TaskUploadCurrentContainer, StringComparison.OrdinalIgnoreCase) != 0)
            {
                var message = string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} [{3}]", Resources.FailedSendToLogServer, Resources.LogServer, _ServiceConfigurationMonitor.Configuration.LogServer, _TaskUploadCurrentContainer);
                CommonMethods.UpdateEventLog(EventLogEntryType.Warning, message, EventLogArea.CommunicationLoggingClient);
                _LastContainerSent = _TaskUploadCurrentContainer;
            }
        }
                
        /// <summary>
        /// Walks every subfolder for content logs and sorts them by name prefix. '$' logs are
        /// counted toward reconciliation, '~' logs as incomplete, and all others toward the
        /// returned total.
        /// </summary>
        private int LogsOnFileSystem(int maxToCount)
        {
            var totalFound = 0;
            var drainCountFound = 0;
            _IncompleteLogsOnFileSystem = 0;

            if (Directory.Exists(_FolderContentLogsRootPath))
            {
                var folderContentLogsRoot = new DirectoryInfo(_FolderContentLogsRootPath);
                var nameFilter = "*" + CommonMethods.ContentLogExtension;
                try
                {
                    // The enumeration is lazy, so an error part-way through lands in the catch
                    // below.
                    foreach (var fi in folderContentLogsRoot.EnumerateFiles(nameFilter, SearchOption.AllDirectories)) 
                    {
                        if (fi.Name.StartsWith("$", StringComparison.OrdinalIgnoreCase))
                        {
                            drainCountFound++;
                        }
                        else if (fi.Name.StartsWith("~", StringComparison.OrdinalIgnoreCase))
                        {
                            _IncompleteLogsOnFileSystem++;
                        }
                        else
                        {
                            totalFound++;
                        }
                            
                        // Returns as soon as maxToCount plain logs are seen. In that case
                        // _logsToReconcile and the in-process counter keep their previous values.
                        if (totalFound >= maxToCount) return totalFound;
                    }
                    // Example: 120 '$' files on disk with the counter at 100 give 20 logs to
                    // reconcile. A negative difference is floored at zero.
                    _logsToReconcile = drainCountFound - CommonMethods.LogsInProcessWithLogServer();
                    if (_logsToReconcile < 0) _logsToReconcile = 0;
                }
                catch (Exception)
                {
                    // An enumeration error returns the partial count and skips the counter check
                    // below.
                    return totalFound;
                }
                // The counter is never left above the number of '$' files on disk: with 150
                // counted and 120 found, it is set to 120.
                if (CommonMethods.LogsInProcessWithLogServer() > drainCountFound) CommonMethods.ResetLogsInProcessWithLogServer(drainCountFound);
                return totalFound;
            }
            return 0;
        }

        /// <summary>
        /// Each empty status file during a server switch counts toward the 20 that force the
        /// switch-over.
        /// </summary>
        private void NoLogsToProcess()
        {
            SendStatusToMonitorApplication(new IPCMessageData { Key = IPCMessageType.StatusInformation, Value = Resources.MonitorNoLogs });
            if (_ServiceConfigurationMonitor.SwitchingLogServers) _switchingLogServersStatusCount++;
            
        }

        private void OnConfigurationChanged()
        {
            if (_ConfigurationChanged != null)
            {
                _ConfigurationChanged.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Writes a plain-text report of identity, uptime, server contact and counters into the
        /// cache root.
        /// </summary>
        private void OuputPerformanceData()
        {

            try
            {
                // The report is written under a '~'-prefixed temporary name and moved onto the
                // final name afterwards.
                string claStatusFile = Path.Combine(_FolderLogCacheRootPath, "~" + ClaStatusFileName);
                if (File.Exists(claStatusFile)) CommonMethods.TryDeleteFile(claStatusFile);
                
                try
                {
                    using (StreamWriter sw = File.CreateText(claStatusFile))
                    {
                        sw.WriteLine(string.Format(CultureInfo.InvariantCulture, Resources.PerfUpdateTime, DateTime.Now));
                        sw.WriteLine("  ");
                        sw.WriteLine(string.Format(CultureInfo.InvariantCulture, Resources.PerfClaName, _ComputerName));
                        sw.WriteLine(string.Format(CultureInfo.InvariantCulture, Resources.PerfStartTime, string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss}", _ServiceStartTime)));
                        var runningTime = DateTime.Now - _ServiceStartTime;
                        // Example: 1 day, 2 h, 5 min and 7 s gives "Running: 1 Day(s) 2:05:07".
                        // Minutes and seconds are padded to two digits and hours are not.
                        if (runningTime.Days > 0)
                        {
                            sw.WriteLine(string.Format(CultureInfo.InvariantCulture, Resources.PerfRunningTime, string.Format("Running: {0} Day(s) {1}:{2}:{3}", runningTime.Days, runningTime.Hours, runningTime.Minutes.ToString().PadLeft(2, '0'), runningTime.Seconds.ToString().PadLeft(2, '0'))));
                        }
                        else
                        {
                            sw.WriteLine(string.Format(CultureInfo.InvariantCulture, Resources.PerfRunningTime, string.Format("Running: {0}:{1}:{2}", runningTime.Hours, runningTime.Minutes.ToString().PadLeft(2, '0'), runningTime.Seconds.ToString().PadLeft(2, '0'))));
                        }
                        sw.WriteLine("  ");
                        var currLogServer = "Not Configured";
                        if (!string.IsNullOrEmpty(_ServiceConfigurationMonitor.Configuration.LogServer)) currLogServer = _ServiceConfigurationMonitor.Configuration.LogServer;
                        // During a pending switch, the line shows both the current server and the
                        // switch target.
                        if (_ServiceConfigurationMonitor.SwitchingLogServers)
                        {
                            currLogServer = string.Format(CultureInfo.InvariantCulture, Resources.ReconcilingLogsOnServerSwitch, currLogServer, _ServiceConfigurationMonitor.SwitchConfiguration.LogServer);
                        }
                        sw.WriteLine(string.Format(CultureInfo.InvariantCulture, Resources.PerfLogServer, currLogServer));

                        // Until the first contact, a fixed text replaces the contact time, which
                        // would otherwise be the construction time.
                        if (_WeHaveMadeLogServerContact)
                        {
                            sw.WriteLine(string.Format(CultureInfo.InvariantCulture, Resources.PerfLogServerLastContact, _LastLogServerContact.ToLocalTime()));
                        }
                        else
                        {
                            sw.WriteLine(string.Format(CultureInfo.InvariantCulture, Resources.PerfLogServerLastContact, Resources.NoLogServerContact));
                        }

                        sw.WriteLine(string.Format(CultureInfo.InvariantCulture, Resources.PerfCommunicationFailed, _PerfContainersSentFailed));
                        sw.WriteLine("  ");
                        sw.WriteLine(string.Format(CultureInfo.InvariantCulture, Resources.PerfLogsCorrupt, _PerfLogsCorrupt));
                        sw.WriteLine(string.Format(CultureInfo.InvariantCulture, Resources.PerfContainersCorrupt, _PerfContainersCorrupt));
                        sw.WriteLine(string.Format(CultureInfo.InvariantCulture, Resources.PerfLogsIncomplete, _IncompleteLogsOnFileSystem.ToString()));
                        sw.WriteLine("  ");
                        sw.WriteLine(string.Format(CultureInfo.InvariantCulture, Resources.PerfContainersSent, _PerfContainersSent));
                        if (_ServiceContentLogContainer != null) sw.WriteLine(string.Format(CultureInfo.InvariantCulture, Resources.PerfLogsProcessed, (_ServiceContentLogContainer.LogFileProcessed - _PerfLogsFailedToProcess).ToString(CultureInfo.InvariantCulture)));
                        // Values at or above 25000 are printed as "More than 25,000".
                        // LogsOnFileSystem stops counting at that cap.
                        sw.WriteLine(string.Format(CultureInfo.InvariantCulture, Resources.PerfLogsToReconcileOnFileSystem, _logsToReconcile >= 25000 ? "More than 25,000" : _logsToReconcile.ToString()));
                        sw.WriteLine(string.Format(CultureInfo.InvariantCulture, Resources.PerfLogsOnFileSystem, _LogsOnFileSystem >= 25000 ? "More than 25,000" : _LogsOnFileSystem.ToString()));
                        sw.WriteLine(string.Format(CultureInfo.InvariantCulture, Resources.PerfLogsInProcessOnFileSystem, CommonMethods.LogsInProcessWithLogServer() >= 25000 ? "More than 25,000" : CommonMethods.LogsInProcessWithLogServer().ToString()));
                        sw.WriteLine(string.Format(CultureInfo.InvariantCulture, Resources.PerfLogsSuccessful, _PerfLogsSuccessful));

                    }
                }
                catch (IOException ex)
                {
                    CommonMethods.UpdateEventLog(EventLogEntryType.Warning, ex.Message, EventLogArea.CommunicationLoggingClient);
                }
            

                string filePath;
                try
                {
                    // The old report is deleted and the temporary file moved onto its name. I/O
                    // errors are only logged as warnings.
                    filePath = Path.Combine(_FolderLogCacheRootPath, ClaStatusFileName);
                    if (File.Exists(filePath)) File.Delete(filePath);
                    File.Move(claStatusFile, filePath);

                }
                catch (IOException ex)
                {
                    CommonMethods.UpdateEventLog(EventLogEntryType.Warning, ex.Message, EventLogArea.ClientLoggingAgent);
                }
            }
            finally
            {
                // Stamped even when writing failed, so the next attempt still waits 15 seconds.
                _LastStatusFileUpdate = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Builds a reconcile request for logs the repository still holds as unprocessed and sends
        /// it synchronously. The answers arrive later in ordinary status files.
        /// </summary>
        private void PerformContentLogReconcileRequest()
        {
            if (_ServiceContentLogRepository != null)
            {
                SendStatusToMonitorApplication(new IPCMessageData { Key = IPCMessageType.StatusInformation, Value = Resources.MonitorReconcileStarted });
                string[] errors;

                ContentLogRecord[] contentLogRecords;
                TimeSpan reconcileAge = TimeSpan.FromMinutes(_DefaultContentLogReconcileAgeInMinutes);
                // During a server switch every unprocessed record qualifies (age one second),
                // after a 2-second pause on the timer thread.
                if (_ServiceConfigurationMonitor.SwitchingLogServers)
                {
                    reconcileAge = TimeSpan.FromSeconds(1);
                    Thread.Sleep(2000);
                }
                // Cleared before the lookup, so the list holds only the guids of this request.
                _reconcileList.Clear();

                if (_ServiceContentLogRepository.TryGetUnprocessedContentLogRecords(reconcileAge, out contentLogRecords, out errors))
                {
                    var currentContainers = CommonMethods.GetListOfContainersOnTheFileSystem(_FolderContainerPath);
                    StatusRequestRecordCollection statusRequestRecords = new StatusRequestRecordCollection();
                    var maxReconcile = _MaxReconcileLogCount;
                    foreach (var currentLog in contentLogRecords)
                    {
                        // Uploads delete their container, so a container still on disk has not
                        // been sent. Only logs whose container is gone are asked about.
                        if (!currentContainers.Contains(currentLog.ContainerId))
                        {
                            statusRequestRecords.Add(new StatusRequestRecord(currentLog.Guid, currentLog.ContainerId));
                            SendStatusToMonitorApplication(new IPCMessageData { Key = IPCMessageType.StatusInformation, Value = string.Format(CultureInfo.InvariantCulture, Resources.MonitorRequestingInfoOnLogFile, currentLog.FileName) });
                            _reconcileList.Add(currentLog.Guid);
                            maxReconcile--;
                            // Caps the request. With the default 2000, the loop stops right after
                            // the 2000th log is added.
                            if (maxReconcile == 0) break;
                        }
                        else
                        {
                            SendStatusToMonitorApplication(new IPCMessageData { Key = IPCMessageType.StatusInformation, Value = string.Format(CultureInfo.InvariantCulture, Resources.MonitorLogFileFoundInCompressed, currentLog.FileName) });
                        }
                    }
                    // Sent only when there is something to ask. TaskStatusReconcileRequestBegin
                    // waits for the upload before returning.
                    if (statusRequestRecords.Count > 0 && _TaskStatusReconcileRequest == null)
                    {
                        TaskStatusReconcileRequestBegin(statusRequestRecords);    
                    }         
                }
            }
        }

        /// <summary>
        /// Reads the entry names of each container in the folder, deletes the containers, and then
        /// resets the '$' logs that appear in them to plain names.
        /// </summary>
        private void ProcessCompressedLogsOnFileSystem(string containerFolderPath)
        {


            if (Directory.Exists(containerFolderPath))
            {
                List<Guid> reconcileIDs = new List<Guid>();
                var folderContainers = new DirectoryInfo(containerFolderPath);
                var nameFilter = "*." + ContainerFileExtension;
                IEnumerable<FileInfo> fileInfos;
                if (folderContainers != null)
                {
                    fileInfos = folderContainers.EnumerateFiles(nameFilter, SearchOption.TopDirectoryOnly);
                    // Count() enumerates the folder once just to decide whether to log the start
                    // message, and the foreach enumerates it again.
                    if (fileInfos.Count() > 0) CommonMethods.UpdateEventLog(EventLogEntryType.Information, Resources.StartupProcessingContainers, EventLogArea.ClientLoggingAgent);
                    foreach (var fileInfo in fileInfos)
                    {
                        // Containers whose names start with "status" are not opened. Contents are
                        // also not read after shutdown begins or when the container cannot be
                        // queried.
                        if (!fileInfo.Name.StartsWith("status", StringComparison.OrdinalIgnoreCase)
                        && !_ShutdownHasBeenCalled
                        && CommonMethods.TryQueryContainerFileContents(fileInfo.FullName, out string[] files, out string[] errors))
                        {

                            foreach (var file in files)
                            {
                                if (_ShutdownHasBeenCalled) break;
                                
                                    if (file.EndsWith(CommonMethods.ContentLogExtension, StringComparison.OrdinalIgnoreCase))
                                    {
                                        // The id is the entry name up to the extension:
                                        // "<id><ext>" gives "<id>". Duplicates are added only
                                        // once.
                                        var contentLogId = file.Substring(0, file.IndexOf(CommonMethods.ContentLogExtension, StringComparison.OrdinalIgnoreCase));
                                        
                                        try
                                        {
                                            var realGuid = CommonMethods.StringToGuid(contentLogId);
                                            if (!reconcileIDs.Contains(realGuid))
                                            {
                                                reconcileIDs.Add(realGuid);
                                            }
                                        }
                                        catch (OutOfMemoryException) 
                                        {
                                            throw;
                                        }

                                    }
                            }
                        }
                        // Every enumerated container is deleted whether or not its contents were
                        // read, including those whose names start with "status".
                        CommonMethods.TryDeleteFile(fileInfo.FullName); 
                    }
                }

                // Second pass, over '$' files under the content log root, to match the collected
                // ids.
                if (reconcileIDs != null && reconcileIDs.Count > 0)
                {
                    CommonMethods.UpdateEventLog(EventLogEntryType.Information, Resources.StartupResetingContentLogs, EventLogArea.ClientLoggingAgent);
                    folderContainers = new DirectoryInfo(_FolderContentLogsRootPath);
                    nameFilter = "$*";
                    if (folderContainers != null)
                    {
                        // Searches all subfolders, since logs are stored in forest, domain and
                        // computer folders.
                        var inProcessLogFiles = folderContainers.EnumerateFiles(nameFilter, SearchOption.AllDirectories);
                        foreach (var fileInfo in inProcessLogFiles)
                        {
                            if (_ShutdownHasBeenCalled) break;                            
                            if (fileInfo.Name.EndsWith(CommonMethods.ContentLogExtension, StringComparison.OrdinalIgnoreCase))
                            {
                                // Skips the leading '$': "$<id><ext>" gives "<id>".
                                var contentLogId = fileInfo.Name.Substring(1, fileInfo.Name.IndexOf(CommonMethods.ContentLogExtension, StringComparison.OrdinalIgnoreCase) - 1);
                                var realGuid = CommonMethods.StringToGuid(contentLogId);
                                if (reconcileIDs.Contains(realGuid))
                                {
                                    // Dropping the '$' returns the log to the pool for packaging.
                                    // The counter goes down once per match, and removing the id
                                    // stops a second '$' file with the same id from being reset.
                                    CommonMethods.RenameContentLogFileOnHardDisk(fileInfo.FullName, realGuid, "$", "");
                                    CommonMethods.DecLogsInProcessWithLogServer(1);
                                    reconcileIDs.Remove(realGuid);
                                }
                            }

                        }

                    }

                }
            }
            // Temporary .tmp files in the container folder are removed on every call, including
            // when no containers were found.
            RemoveTempFilesOnFileSystem(containerFolderPath);

        }

        /// <summary>
        /// Logs a warning that names the container by its converted file name. Every log the
        /// repository lists for that container is then taken out of the in-process count and the
        /// repository and reset to a plain name, so it is packaged again.
        /// </summary>
        private void ProcessCorruptContainer(ref string[] recordErrors, string containerGuid)
        {
            var containerFileName = containerGuid + '.' + Resources.ContainerExtension;

            var converter = new ActiveDirectoryFileNameConverter();
            string[] errors = null;
            converter.TryConvert(containerGuid, ActiveDirectoryHelper.GetForestName(), ActiveDirectoryHelper.GetCurrentDomain(), _ComputerName, out containerFileName, out errors);
            var message = string.Format(CultureInfo.CurrentCulture, "{0} {1} {2}.{3}", Resources.EventLogCorruptContainer, Resources.ID, containerFileName, Resources.ContainerExtension);
            CommonMethods.UpdateEventLog(EventLogEntryType.Warning, message, EventLogArea.CommunicationLoggingClient);
            SendStatusToMonitorApplication(new IPCMessageData { Value = message });
            ContentLogRecord[] contentLogInfos;
            // Records are looked up by the container guid, which arrives in the guid field of the
            // status line.
            _ServiceContentLogRepository.TryGetContentLogRecordsForContainer(CommonMethods.StringToGuid(containerGuid), out contentLogInfos, out recordErrors);
            foreach (var cli in contentLogInfos)
            {
                _PerfLogsFailedToProcess++;
                CommonMethods.DecLogsInProcessWithLogServer(1);
                RemoveContentLogFromDatabase(cli.Guid);

                // The '$' prefix is removed so the container service can pick the file up again.
                CommonMethods.RenameContentLogFileOnHardDisk(cli.FileName, cli.Guid, "$" , "");
            }
        }

        /// <summary>
        /// A log reported corrupt is first tried locally. The report increments its send count.
        /// </summary>
        private void ProcessCorruptLog(ref string[] recordErrors, string guid)
        {
            var logGuid = CommonMethods.StringToGuid(guid);

            ContentLogRecord contentLogRecord;
            if (_ServiceContentLogRepository.TryGetContentLogRecord(logGuid, out contentLogRecord, out recordErrors))
            {
                long? newCount = 0;
                // The increment returns the new count, which decides between waiting and
                // quarantine below.
                if (_ServiceContentLogRepository.TryIncrementContentLogNumberOfSends(logGuid, out newCount, out recordErrors))
                {
                    //try to open the file, if it works ignore the corruption and retry when we have content log server contact again...
                    if (CanDeserializeLog(contentLogRecord, out var contentLogJSONerrors))
                    {
                        // The file can be read locally, so the report is treated as passing. The
                        // log is taken out of the in-process count and the repository and reset so
                        // it is sent again.
                        CommonMethods.DecLogsInProcessWithLogServer(1);
                        RemoveContentLogFromDatabase(contentLogRecord.Guid);
                        CommonMethods.RenameContentLogFileOnHardDisk(contentLogRecord.FileName, contentLogRecord.Guid, "$", "");
                    }
                    else if (contentLogJSONerrors != null && !File.Exists(contentLogRecord.FileName))
                    {
                        // Read failed and the file is gone, so only the repository record is
                        // dropped.
                        RemoveContentLogFromDatabase(contentLogRecord.Guid);
                    }
                    else if (newCount.HasValue && newCount <= 5)//only move log after max number of deserialization attempts have happened
                    {
                        // With counts 1 to 5 nothing changes and the log waits for another report.
                        // The sixth report with an unreadable file reaches quarantine below.
                        return;
                    }
                    else
                    {
                        // Quarantine: the '$' prefix is swapped for "CORRUPT_", the record
                        // removed, and the file moved into a "Corrupt Logs" folder under the
                        // content log root.
                        var renamed = string.Empty;
                        CommonMethods.DecLogsInProcessWithLogServer(1);
                        CommonMethods.RenameContentLogFileOnHardDisk(contentLogRecord.FileName, contentLogRecord.Guid, "$", "CORRUPT_", out renamed);
                        RemoveContentLogFromDatabase(contentLogRecord.Guid);
                        _PerfLogsFailedToProcess++;

                        var fileNewLocation = Path.Combine(_FolderContentLogsRootPath, "Corrupt Logs", Path.GetFileName(renamed));

                        CommonMethods.MoveFileOnHardDisk(renamed, fileNewLocation);

                        // The message starts with the local long time and names the log with its
                        // "CORRUPT_" prefix.
                        var message = DateTime.Now.ToLongTimeString() +
                            string.Format(CultureInfo.CurrentCulture, "{0} {1} {2} {3}{4}{5}]", Resources.Separator, Resources.EventLogRemovingCorruptLog, Resources.ID, "CORRUPT_", guid, CommonMethods.ContentLogExtension);
                        _PerfLogsCorrupt++;
                        SendStatusToMonitorApplication(ServerPipeMessage.LogsCorrupt, _PerfLogsCorrupt);
                        SendStatusToMonitorApplication(new IPCMessageData { Value = message });
                        try
                        {
                            _PerfLogsFailedToProcess++;
                            CommonMethods.UpdateEventLog(EventLogEntryType.Warning, message, EventLogArea.CommunicationLoggingClient);
                        }
                        catch (OutOfMemoryException) { throw; }
                    }
                }
            }
        }
        /// <summary>
        /// Returns whether TryReadContentLogFile could read the log file. Its errors are handed
        /// back through the out parameter.
        /// </summary>
        private bool CanDeserializeLog(ContentLogRecord logInfo, out string[] errors)
        {
            IContentLog contentLog = null;
            errors = null;
            return CommonMethods.TryReadContentLogFile(logInfo.FileName, out contentLog, out errors);
        }
        /// <summary>
        /// Startup pass over a status file left from an earlier run. It removes from disk the logs
        /// whose status field is 2.
        /// </summary>
        private void ProcessExistingStatusFileIfFound(string logFilePath)
        {
            string statusLogPath = null;
            string compressedFilePath = null;

            var converter = new FileSystemSafeNameConverter();
            // Uses file-system-safe forest, domain and computer names when the converter succeeds,
            // and the raw names otherwise.
            if (converter.TryGetSafeActiveDirectoryFolderNames(ActiveDirectoryHelper.GetForestName(), out var safeFileSystemForest, ActiveDirectoryHelper.GetCurrentDomain(), out var safeFileSystemDomain, _ComputerName, out var safeFileSystemServer, out _))
            {


                statusLogPath = Path.Combine(logFilePath, safeFileSystemForest, safeFileSystemDomain, safeFileSystemServer, StatusFileName);
                compressedFilePath = Path.Combine(logFilePath, safeFileSystemForest, safeFileSystemDomain, safeFileSystemServer, CompressedStatusFileName);
            }
            else
            {
                statusLogPath = Path.Combine(logFilePath, ActiveDirectoryHelper.GetForestName(), ActiveDirectoryHelper.GetCurrentDomain(), _ComputerName, StatusFileName);
                compressedFilePath = Path.Combine(logFilePath, ActiveDirectoryHelper.GetForestName(), ActiveDirectoryHelper.GetCurrentDomain(), _ComputerName, CompressedStatusFileName);
            }

            // Should delete the empty status.csv.gz file
            if (File.Exists(compressedFilePath) )
            {
                // A non-empty compressed file is extracted, and statusLogPath becomes the
                // extracted file, or empty if nothing came out. If extraction throws,
                // statusLogPath keeps the plain status.csv path. An empty compressed file is just
                // deleted.
                if (!IsEmptyStatusFile(compressedFilePath))
                {
                    try
                    {
                        DecompressStatusFile(compressedFilePath, out statusLogPath);
                    }
                    catch (OutOfMemoryException) { throw; }
                    catch (Exception ex)
                    {
                        CommonMethods.UpdateEventLog(EventLogEntryType.Error, string.Format(CultureInfo.InvariantCulture, Resources.StatusFileDecompressError, ex.Message), EventLogArea.ContentLogging);
                    }
                }
                else
                    CommonMethods.TryDeleteFile(compressedFilePath);
               
            }

            // Works on either the extracted file or a plain status.csv already in the folder.
            if (File.Exists(statusLogPath))
            {
                SendStatusToMonitorApplication(new IPCMessageData { Value = Resources.StartupProcessingStatusFile });
                CommonMethods.UpdateEventLog(EventLogEntryType.Information, Resources.StartupProcessingStatusFile, EventLogArea.ClientLoggingAgent);
                List<string> logsToRemove = new List<string>();
                try
                {
                    using (StreamReader sr = new StreamReader(statusLogPath))
                    {
                        string statusFileEntry;
                        int logCount = 0;
                        // Reading stops early when shutdown begins.
                        while (!_ShutdownHasBeenCalled && (statusFileEntry = sr.ReadLine()) != null)
                        {
                            if (!string.IsNullOrEmpty(statusFileEntry))
                            {
                                // Fields beyond the first two are ignored. A status that fails to
                                // parse counts as 0.
                                string[] logStatusInfo = statusFileEntry.Split(',');
                                logCount++;
                                if (logStatusInfo.Length > 1)
                                {
                                    string guid = logStatusInfo[0];
                                    string status = logStatusInfo[1];
                                    int result = 0;
                                    int.TryParse(status, out result);

                                    // Each distinct guid with status 2 lowers the in-process
                                    // counter once and is queued for removal.
                                    if (result == 2 && !logsToRemove.Contains(guid))
                                    {
                                        CommonMethods.DecLogsInProcessWithLogServer(1);
                                        logsToRemove.Add(guid);
                                        SendStatusToMonitorApplication(new IPCMessageData { Value = string.Format(CultureInfo.InvariantCulture, "{0} {1}.contentlog", "Found Log", guid) });
                                    }
                                }
                            }
                        }
                    }
                    // The status file is deleted and the listed content log files removed only
                    // when at least one guid matched. Otherwise the file stays where it is.
                    if (logsToRemove.Count > 0)
                    {
                        CommonMethods.TryDeleteFile(statusLogPath);
                        CommonMethods.UpdateEventLog(EventLogEntryType.Information, Resources.StartupRemovingContentLogsByGuids, EventLogArea.ClientLoggingAgent);
                        SendStatusToMonitorApplication(new IPCMessageData { Value = Resources.StartupRemovingContentLogsByGuids });
                        CommonMethods.RemoveContentLogFilesByGuids(logFilePath, logsToRemove);
                        SendStatusToMonitorApplication(new IPCMessageData { Value = string.Format(CultureInfo.InvariantCulture, Resources.StartupRemedContentLogs, logsToRemove.Count) });

                    }
                    else
                    {
                        SendStatusToMonitorApplication(new IPCMessageData { Value = Resources.MonitorNoLogs });
                    }
                    
                }
                catch (OutOfMemoryException) { throw; }
                catch (Exception ex)
                {
                    // Any other error is only traced, and the files stay as they are.
                    Trace.WriteLine("General Exception " + ex.Message);
                }
            }
            else
            {
                CommonMethods.UpdateEventLog(EventLogEntryType.Information, Resources.StartupNoStatusFile, EventLogArea.ClientLoggingAgent);
                SendStatusToMonitorApplication(new IPCMessageData { Value = Resources.StartupNoStatusFile });
            }            
        }

        /// <summary>
        /// Returns false when no repository exists or the update fails. Callers then report the log
        /// to the monitor.
        /// </summary>
        private bool ProcessLogServerNewLogStatus(ref string[] recordErrors, string guid, ContentLogStatus newStatus)
        {

            var logGuid = CommonMethods.StringToGuid(guid);
            if (_ServiceContentLogRepository != null)
            {
                return _ServiceContentLogRepository.TryUpdateContentLogStatus(logGuid, newStatus, out recordErrors);
            }
            return false;
        }

        /// <summary>
        /// Applies each "guid,status" line through UpdateContentLogStatus. A failing line is logged
        /// and skipped. When reading ends, the folders that held removed logs are checked for
        /// emptiness.
        /// </summary>
        private void ProcessLogStatusFile(string statusLogPath)
        {
            if (File.Exists(statusLogPath))
            {
                var recordErrors = (string[])null;

                var orderedFolders = new List<string>();
                var contentLogsProcessed = new List<ContentLogRecord>();
                var filesProcessedInStatus = 0;
                try
                {
                    using (var sr = new StreamReader(statusLogPath))
                    {
                        string statusFileEntry;
                        int logCount = 0;
                        // logCount counts every non-empty line, including lines without a status
                        // field.
                        while ((statusFileEntry = sr.ReadLine()) != null)
                        {
                            if (!string.IsNullOrEmpty(statusFileEntry))
                            {
                                try
                                {
                                    string[] logStatusInfo = statusFileEntry.Split(',');
                                    logCount++;
                                    if (logStatusInfo.Length > 1)
                                    {
                                        string guid = logStatusInfo[0];
                                        string status = logStatusInfo[1];
                                        recordErrors = null;
                                        int result = 0;
                                        int.TryParse(status, out result);
                                        // The lists and counter passed by ref collect folders to
                                        // check and logs to delete across all lines.
                                        UpdateContentLogStatus(ref recordErrors, ref orderedFolders, ref contentLogsProcessed, ref filesProcessedInStatus, guid, result);
                                    }
                                }
                                catch (OutOfMemoryException) { throw; }
                                catch (Exception entryException)
                                {
                                    CommonMethods.UpdateEventLog(EventLogEntryType.Error, string.Format(CultureInfo.InvariantCulture, Resources.StatusFileException, statusFileEntry, entryException.Message), EventLogArea.ContentLogging);
                                }
                            }
                        }
                        // A file without any lines counts as an empty reply, which during a switch
                        // moves toward the forced switch-over.
                        if (logCount == 0)
                        {
                            NoLogsToProcess();
                        }
                        else
                        {
                            if (_ServiceContentLogContainer != null) SendStatusToMonitorApplication(ServerPipeMessage.LogsProcessed, _ServiceContentLogContainer.LogFileProcessed - _PerfLogsFailedToProcess);
                            SendStatusToMonitorApplication(ServerPipeMessage.LogsSuccessful, _PerfLogsSuccessful);
                            SendStatusToMonitorApplication(new IPCMessageData { Value = string.Format(CultureInfo.InvariantCulture, Resources.MonitorFileProcessed, logCount) });
                            // Not awaited: the deletions run on the thread pool while the caller
                            // goes on and deletes the status file.
                            DeleteLogsAsync(contentLogsProcessed);
                        }
                    }
                }
                catch (OutOfMemoryException) { throw; }
                catch (Exception ex)
                {
                    string statusMessage = string.Format(CultureInfo.InvariantCulture, Resources.MonitorStatusFailed, ex.Message);
                    CommonMethods.UpdateEventLog(EventLogEntryType.Error, statusMessage, EventLogArea.ContentLogging);
                    SendStatusToMonitorApplication(new IPCMessageData { Value = statusMessage });
                }
                // Runs even after a failure, over whatever folders were collected before it.
                CommonMethods.CheckForEmptyFolders(orderedFolders);

            }
        }


        

        /// <summary>
        /// Deletes each file and reports it to the monitor on a thread-pool task. The result is
        /// true in every case, including an empty or null list.
        /// </summary>
        public async Task<bool> DeleteLogsAsync(List<ContentLogRecord> logsToDelete)
        {
            if (logsToDelete != null && logsToDelete.Count > 0)
            {
              await Task.Run(() =>
                 {
                     foreach (var cl in logsToDelete)
                     {
                         CommonMethods.DeleteLogFileFromDisk(cl);
                         SendStatusToMonitorApplication(new IPCMessageData { Value = string.Format(CultureInfo.InvariantCulture, Resources.MonitorLogWritten, cl.FileName) });
                     }
                     SendStatusToMonitorApplication(new IPCMessageData { Value = string.Format(CultureInfo.InvariantCulture, Resources.RemovedLogFiles, logsToDelete.Count) });
                 });
                return true;
            }
            return true;
        }
        /// <summary>
        /// The status file is deleted in the finally block, even when processing throws, so the
        /// same file is not applied twice.
        /// </summary>
        private void ProcessStatusFileImmediately(string statusLogPath)
        {
            SendStatusToMonitorApplication(new IPCMessageData { Value = Resources.MonitorLogRetrieved });
            try
            {
                ProcessLogStatusFile(statusLogPath);
            }
            finally
            {
                CommonMethods.TryDeleteFile(statusLogPath);
            }
        }

        /// <summary>
        /// Finds '$' logs that the repository does not know and registers them. The parameter
        /// receives the content log root, not the container folder.
        /// </summary>
        private void ProcessStrandedLogFilesOnFileSystem(string containerFolderPath)
        {
            SendStatusToMonitorApplication(new IPCMessageData { Key = IPCMessageType.StatusInformation, Value = Resources.ProcessStrandedLogFiles });
            var folderContentLogsRoot = new DirectoryInfo(containerFolderPath);
            var nameFilter = "$*";

            if (folderContentLogsRoot != null)
            {
                IEnumerable<FileInfo> fileInfos;
                // Searches all subfolders, and stops early when shutdown begins.
                fileInfos = folderContentLogsRoot.EnumerateFiles(nameFilter, SearchOption.AllDirectories);
                foreach (var fileInfo in fileInfos)
                {
                    if (_ShutdownHasBeenCalled) break;
                    if (fileInfo.Name.EndsWith(CommonMethods.ContentLogExtension, StringComparison.OrdinalIgnoreCase))
                    {
                        // Strips the '$' and the extension: "$<id><ext>" gives "<id>".
                        var contentLogId = fileInfo.Name.Substring(1, fileInfo.Name.IndexOf(CommonMethods.ContentLogExtension, StringComparison.OrdinalIgnoreCase) - 1);
                        var realGuid = CommonMethods.StringToGuid(contentLogId);

                        // check if guid already in db
                        if (!_ServiceContentLogRepository.TryGetContentLogRecord(realGuid, out _, out _))
                        {


                            // The record points at the name without '$'. Its date is that file's
                            // last access time, and stays the current UTC time if FileInfo throws.
                            var entryDate = DateTime.UtcNow;
                            string contentLogPath = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}.contentlog", fileInfo.Directory, Path.DirectorySeparatorChar, contentLogId);
                            try
                            {
                                var contentLogFileInfo = new FileInfo(contentLogPath);
                                entryDate = contentLogFileInfo.LastAccessTimeUtc;
                            }
                            catch (Exception) { }
                            // Registered as Sent, so later reconcile and status passes find the
                            // log in the repository.
                            ContentLogRecord cl = new ContentLogRecord(realGuid, contentLogPath, ContentLogStatus.Sent, entryDate, 0, 0);
                            _ServiceContentLogRepository.TryAdd(cl, false, out var errors);
                        }
                    }

                }
            }

        }





        /// <summary>
        /// Looks the log up and removes its record. The folder is added, without duplicates, only
        /// when the removal succeeded. The looked-up record is returned either way.
        /// </summary>
        private ContentLogRecord ProcessSuccessfulLog(ref string[] recordErrors, ref List<string> folders, string guid)
        {
            var logGuid = CommonMethods.StringToGuid(guid);
            if (_ServiceContentLogRepository.TryGetContentLogRecord(logGuid, out var log, out recordErrors))
            {
                if (RemoveContentLogFromDatabase(log.Guid))
                {
                    string folder = Path.GetDirectoryName(log.FileName);
                    if (!folders.Contains(folder))
                    {
                        folders.Add(folder);
                    }
                }
            }
            // ProcessLogStatusFile deletes the returned record's file later, in the background.
            return log;
        }

        /// <summary>
        /// Success is judged from the errors array, not from the call's return value. Each error is
        /// sent to the monitor and then written as one warning, joined with CRLF.
        /// </summary>
        private bool RemoveContentLogFromDatabase(Guid logGuid)
        {
            _ServiceContentLogRepository.TryRemoveContentLog(logGuid, out string[] errors);
            if (errors != null && errors.Length > 0)
            {
                var message = Resources.MonitorErrorRemovingContentLog;
                SendStatusToMonitorApplication(new IPCMessageData { Value = message });
                foreach (string err in errors)
                {
                    SendStatusToMonitorApplication(new IPCMessageData { Value = string.Format(CultureInfo.InvariantCulture, Resources.MonitorError, err) });
                    message = message + err + "\r\n";
                }
                message = message + "\r\n";

                CommonMethods.UpdateEventLog(EventLogEntryType.Warning, message, EventLogArea.CommunicationLoggingClient);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Deletes *.tmp files in the top folder only. A missing folder is skipped.
        /// </summary>
        private static void RemoveTempFilesOnFileSystem(string containerFolderPath)
        {

            if (Directory.Exists(containerFolderPath))
            {
                var folderContainers = new DirectoryInfo(containerFolderPath);
                var nameFilter = "*.tmp";
                if (folderContainers != null)
                {
                    var fileInfos = folderContainers.EnumerateFiles(nameFilter, SearchOption.TopDirectoryOnly);
                    foreach (var fileInfo in fileInfos)
                    {
                        CommonMethods.TryDeleteFile(fileInfo.FullName);
                    }
                }
            }


        }

        /// <summary>
        /// Example: 75 seconds gives "1:15", and 65 gives "1:05" because the {1,2:00} format pads
        /// seconds to two digits.
        /// </summary>
        private void SendCurrentFrequency()
        {
            var mins = _ServiceContentLogContainer.FrequencyToPackageContainersInSeconds / 60;
            var secs = _ServiceContentLogContainer.FrequencyToPackageContainersInSeconds - (mins * 60);
            var msg = string.Format(CultureInfo.InvariantCulture, "   " + Resources.ConfigurationPackageContainerFrequency, string.Format(CultureInfo.InvariantCulture, "{0}:{1,2:00}", mins, secs));
            SendStatusToMonitorApplication(new IPCMessageData { Key = IPCMessageType.StatusInformation, Value = msg });
        }

        /// <summary>
        /// Sent only while a client is connected.
        /// </summary>
        private void SendStatusToMonitorApplication(IPCMessageData message)
        {
            if (_ServiceNamedPipeServer != null && message != null)
            {
                if (_ServiceNamedPipeServer.HasConnectedClients)
                {
                    // The local timestamp is prefixed onto message.Value itself, so the same
                    // message object sent twice carries two timestamps.
                    message.Value = string.Format(CultureInfo.InvariantCulture, "{0}   {1}", DateTime.Now, message.Value);
                    _ServiceNamedPipeServer.SendMessageToClient(message);
                }
            }
        }

        /// <summary>
        /// Numeric counters go through CommonMethods, with no connected-client check made here.
        /// </summary>
        private void SendStatusToMonitorApplication(ServerPipeMessage messageType, int value)
        {
            if (_ServiceNamedPipeServer != null)
            {
                CommonMethods.SendStatusInformationToMonitor(_ServiceNamedPipeServer, messageType, value);
            }
        }

        /// <summary>
        /// Pushes and announces a new frequency only when it changes, so calls on every tick do not
        /// flood the monitor.
        /// </summary>
        private void SetPackagingFrequency(int totalSeconds)
        {
            if (_ServiceContentLogContainer != null)
            {
                if (_ServiceContentLogContainer.FrequencyToPackageContainersInSeconds != totalSeconds)
                {
                    _ServiceContentLogContainer.FrequencyToPackageContainersInSeconds = totalSeconds;
                    SendCurrentFrequency();
                }
            }
        }

        /// <summary>
        /// Whole seconds of the configured package frequency. Requires a loaded configuration.
        /// </summary>
        private void SetPackagingFrequencyToConfigValue()
        {
            SetPackagingFrequency((int)_ServiceConfigurationMonitor.Configuration.ContainerPackageFrequency.TotalSeconds);
        }

         
        /// <summary>
        /// Subscribes to status and change events and starts the monitor.
        /// ShutdownConfigurationMonitor removes the same handlers.
        /// </summary>
        private void SetupConfigurationMonitor()
        {
            if (_ServiceConfigurationMonitor != null)
            {
                _ServiceConfigurationMonitor.StatusEvent += ConfigurationMonitorService_StatusEvent;
                _ServiceConfigurationMonitor.ConfigurationChangedEvent += ConfigurationMonitorService_ConfigurationChangedEvent;
                _ServiceConfigurationMonitor.Start();
            }
        }

        /// <summary>
        /// Built only once. It reads _TaskCanelationTokenSource.Token, so the token source must
        /// already exist, as StartInternal ensures.
        /// </summary>
        private void SetupContentLogContainerService()
        {
            if (_ServiceContentLogContainer == null)
            {
                IContentLogFileStatusManager contentLogHashStatusManager = new ContentLogFileStatusManager(true);
                IClaRepositoryService claRepositoryService = new ContentLogFileSystemRepositoryService(_FolderContentLogsRootPath, contentLogHashStatusManager);
               
                IFileCompressorService compressorService = new GZipFileCompressorService();

                // Until a configuration is loaded, the free-space minimum is 10 percent and
                // packaging runs every 30 seconds.
                int minimumPercentAvailableFreeSpace = 10;
                if (_ServiceConfigurationMonitor != null && _ServiceConfigurationMonitor.HasConfig)
                {
                    InitializeSettingsFromConfigurationFile();
                    minimumPercentAvailableFreeSpace = _ServiceConfigurationMonitor.Configuration.MinimumFreeDiskPercent;
                }

                // Drive letter from the first character of the path root, upper-cased: "c:\logs"
                // gives "C".
                string driveToWatch = Path.GetPathRoot(_FolderContentLogsRootPath).Substring(0, 1).ToUpperInvariant();
                _ServiceFileSystemStorageSpaceValidator = new FileSystemStorageSpaceWatcherService(Resources.ServiceFriendlyName, driveToWatch, minimumPercentAvailableFreeSpace, _FileStorageSpaceWatcherFrequency);

                var frequencyInNumberOfSecondsToPackageAContainer = 30;
                if (_ServiceConfigurationMonitor != null && _ServiceConfigurationMonitor.HasConfig)
                {
                    frequencyInNumberOfSecondsToPackageAContainer = (int)_ServiceConfigurationMonitor.Configuration.ContainerPackageFrequency.TotalSeconds;
                }

                // The repository is created here, at the file DoStartupProcedure deleted, so the
                // pass before it ran without a repository.
                _ServiceContentLogRepository = new SqlCEContentLogStatusRepository(_StatusRepositoryPath);
                // The container service shares the repository, the hash status manager, the
                // storage watcher, the pipe server and the cancellation token with this broker.
                _ServiceContentLogContainer = new ContentLogContainerService(claRepositoryService, compressorService, _FolderContainerPath, null, _DefaultContainersToBuffer, frequencyInNumberOfSecondsToPackageAContainer, _DefaultContentLogsPerContainer, _ServiceContentLogRepository, contentLogHashStatusManager, _ServiceFileSystemStorageSpaceValidator, _ServiceNamedPipeServer, _TaskCanelationTokenSource.Token, _ComputerName);

            }
        }

        /// <summary>
        /// Reads the app settings and overrides the matching defaults. Values that are not integers
        /// leave the default in place.
        /// </summary>
        private void SetupDefaultSettingsFromAppConfig()
        {
            System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (config != null)
            {
                KeyValueConfigurationCollection settings = config.AppSettings.Settings;

                if (settings != null)
                {
                    foreach (var key in ConfigurationManager.AppSettings)
                    {
                        // Keys are compared in lower case, so "ContainersToBuffer" and
                        // "containerstobuffer" both match.
                        switch (key.ToString().ToLowerInvariant())
                        {
                            case "contentlogreconcilefrequencyinminutes":
                                {
                                    var value = ConfigurationManager.AppSettings[key.ToString()];
                                    int reconcilefrequencyInMinutes;
                                    if (int.TryParse(value, out reconcilefrequencyInMinutes))
                                    {
                                        _DefaultContentLogReconcileFrequencyInMinutes = reconcilefrequencyInMinutes;
                                    }
                                    break;
                                }
                            case "contentlogreconcileageinminutes":
                                {

                                    var value = ConfigurationManager.AppSettings[key.ToString()];
                                    int reconcileAgeInMinutes;
                                    if (int.TryParse(value, out reconcileAgeInMinutes))
                                    {
                                        _DefaultContentLogReconcileAgeInMinutes = reconcileAgeInMinutes;
                                    }
                                    break;
                                }
                            case "maxlogreconcilecount":
                                {

                                    var value = ConfigurationManager.AppSettings[key.ToString()];
                                    int reconcileMaxCount;
                                    if (int.TryParse(value, out reconcileMaxCount))
                                    {
                                        _MaxReconcileLogCount = reconcileMaxCount;
                                    }
                                    break;
                                }

                            case "containeruploadfrequencyinseconds":
                                {
                                    var value = ConfigurationManager.AppSettings[key.ToString()];
                                    int frequencyInSeconds;
                                    if (int.TryParse(value, out frequencyInSeconds))
                                    {
                                        _DefaultUploadContainerFrequencyInSeconds = frequencyInSeconds;
                                    }
                                    break;
                                }

                            case "containerstobuffer":
                                {
                                    var value = ConfigurationManager.AppSettings[key.ToString()];
                                    int containersToBuffer;
                                    if (int.TryParse(value, out containersToBuffer))
                                    {
                                        _DefaultContainersToBuffer = containersToBuffer;
                                    }
                                    break;
                                }

                            case "contentlogspercontainer":
                                {
                                    var value = ConfigurationManager.AppSettings[key.ToString()];
                                    int jobsPerContainer;
                                    if (int.TryParse(value, out jobsPerContainer))
                                    {
                                        _DefaultContentLogsPerContainer = jobsPerContainer;
                                    }
                                    break;
                                }
                            case "minutesoflostlogservercontactbeforeservicerestart":
                                {
                                    var value = ConfigurationManager.AppSettings[key.ToString()];
                                    int minutesOfLog;
                                    if (int.TryParse(value, out minutesOfLog))
                                    {
                                        _MinutesOfLostLogServerContactBeforeRestart = minutesOfLog;
                                    }
                                    break;
                                }
                            case "maximumlogsinprocess":
                                {
                                    var max = ConfigurationManager.AppSettings[key.ToString()];
                                    if (int.TryParse(max, out int mx))
                                    {
                                        MaxLogsInProcess = mx;
                                    }
                                    break;
                                }
                        }
                    }
                }
            }
            // The current upload interval starts from the possibly overridden default.
            _TaskUploadContainerFrequencyInSeconds = _DefaultUploadContainerFrequencyInSeconds;
        }

        /// <summary>
        /// Builds the cache root if it is still unset. It creates the HTTP client service only when
        /// none was injected, and then pushes the current configuration to it.
        /// </summary>
        private void SetupHTTPComService()
        {
            if (_FolderLogCacheRootPath == null) _FolderLogCacheRootPath = CommonMethods.BuildCacheConfigForLoggingService();
            
            if (_ServiceConfigurationMonitor != null && _ServiceConfigurationMonitor.HasConfig)
            {
                try
                {
                    // An instance passed to the constructor is kept, and only its configuration is
                    // updated.
                    if (_ServiceHttpCommunications == null)
                    {
                        _ServiceHttpCommunications =
                            new CommunicationLoggerClientService(
                                _ComputerName,
                                _ServiceConfigurationMonitor.Configuration,
                                _FolderLogCacheRootPath);
                    }
                    _ServiceHttpCommunications.UpdateConfiguration(_ServiceConfigurationMonitor.Configuration, _FolderLogCacheRootPath);
                }
                catch (OutOfMemoryException) { throw;  }
                catch (Exception ex)
                {
                    SendStatusToMonitorApplication(new IPCMessageData { Value = string.Format(CultureInfo.InvariantCulture, Resources.MonitorConfigError, ex.Message) });
                }
            }
        }

        /// <summary>
        /// Setup order: configuration monitor, HTTP client when configured, container service, then
        /// the storage watcher that the container setup created.
        /// </summary>
        private void SetupInternalServices()
        {
            try
            {
                SetupConfigurationMonitor();
                if (_ServiceConfigurationMonitor != null)
                {
                    _ServiceConfigurationMonitor.Start();
                    if (_ServiceConfigurationMonitor.HasConfig)
                    {
                        SetupHTTPComService();
                    }
                }

                SetupContentLogContainerService();

                // The watcher is created in SetupContentLogContainerService, which must run first.
                _ServiceFileSystemStorageSpaceValidator.Startup();
            }
            finally
            {
                // Set in the finally block, so even a failed setup blocks a second StartInternal.
                _ServiceInitialized = true;
            }
        }

        /// <summary>
        /// Disposes any earlier server, hosts a new one on this broker, and hands it to the
        /// configuration monitor when one is set.
        /// </summary>
        private void SetupNamedPipeServerInternal(SynchronizationContext context)
        {
            if (_ServiceNamedPipeServer != null)
            {
                _ServiceNamedPipeServer.Dispose();
                _ServiceNamedPipeServer = null;
            }

            _ServiceNamedPipeServer = new NamedPipesServer(this, context);
            _ServiceNamedPipeServer.ClientMessageReceived += ClientMessageReceived;
            // Checked after the constructor and event hook-up.
            if (_ServiceNamedPipeServer == null)
                throw new InvalidOperationException("Named PipeServer must be defined");

            // During construction this runs after the monitor field is set, so the monitor gets
            // the server.
            if (_ServiceConfigurationMonitor != null)
            {
                _ServiceConfigurationMonitor.SetNamedPipeServer(_ServiceNamedPipeServer);
            }
        }

        /// <summary>
        /// Handlers are removed before Dispose, so no change or status events arrive during
        /// teardown. The container service is then stopped and dropped.
        /// </summary>
        private void ShutdownConfigurationMonitor()
        {
            if (_ServiceConfigurationMonitor != null)
            {
                _ServiceConfigurationMonitor.StatusEvent -= ConfigurationMonitorService_StatusEvent;
                _ServiceConfigurationMonitor.ConfigurationChangedEvent -= ConfigurationMonitorService_ConfigurationChangedEvent;
                _ServiceConfigurationMonitor.Dispose();
            }

            if (_ServiceContentLogContainer != null)
            {
                _ServiceContentLogContainer.Stop();
                _ServiceContentLogContainer = null;
            }
        }

        /// <summary>
        /// Runs under _SyncLockObject. It creates the cancellation source, sets up services, cleans
        /// folders, starts packaging, reconciles the repository with the files, and starts the
        /// timer.
        /// </summary>
        private void StartInternal()
        {
            var lockTaken = false;
            try
            {
                Monitor.Enter(_SyncLockObject, ref lockTaken);

                // A second call after setup throws.
                if (_ServiceInitialized)
                    throw new InvalidOperationException("broker already initialized");


                // Must exist before SetupInternalServices, because the container service takes its
                // token.
                _TaskCanelationTokenSource = new CancellationTokenSource();

                SetupInternalServices();
                // The forced cleanup also sets the countdown to 3600 ticks.
                CheckFolderCleanupTask(true);
                if (_ServiceContentLogContainer != null)
                {
                    _ServiceContentLogContainer.Start();
                    CommonMethods.UpdateEventLog(EventLogEntryType.Information, Resources.StartupProcessStatusDatabase, EventLogArea.ClientLoggingAgent);

                    // When the repository reconcile against the files returns true, the first
                    // reconcile request is pushed 15 minutes out. The timer starts only when a
                    // container service exists.
                    if (_ServiceContentLogRepository.ReconcileLogsOnFileSystem(_FolderContentLogsRootPath, false))
                    {
                        _NextReconcileRequest = DateTime.UtcNow.AddMinutes(15);
                    }

                    CommonMethods.UpdateEventLog(EventLogEntryType.Information, Resources.StartupEnd, EventLogArea.ClientLoggingAgent);

                    // Let's start doing main logic of the service
                    TaskMainLogicTimerStart();
                }

            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_SyncLockObject);
            }
        }

        /// <summary>
        /// Cancels first, so a status, reconcile or upload wait on the timer thread ends and
        /// running tasks report 255. Services are stopped and the timer stopped after that.
        /// </summary>
        private void StopInternal()
        {
            // Cancel all long-running tasks
            _TaskCanelationTokenSource.Cancel();

            if (_ServiceContentLogContainer != null)
            {
                _ServiceContentLogContainer.Stop();
            }

            if (_ServiceFileSystemStorageSpaceValidator != null)
            {
                _ServiceFileSystemStorageSpaceValidator.Shutdown();
            }

            ShutdownConfigurationMonitor();
            TaskMainLogicTimerStop();
        }

        /// <summary>
        /// A new one-shot timer is built on each start, and TaskMainLogicTimerStop drops it again.
        /// </summary>
        private void TaskMainLogicTimerStart()
        {
            // We want to tick only after the operation completed
            _TaskLogicTimer = new System.Timers.Timer(LogicTimerInterval);
            _TaskLogicTimer.Elapsed += TaskMainLogicTimer_Elapsed;
            // With AutoReset off, the timer fires once and is restarted at the end of each tick,
            // so ticks never overlap.
            _TaskLogicTimer.AutoReset = false;
            _TaskLogicTimer.Start();
        }

        /// <summary>
        /// Clearing the field lets the configuration change handler see that the timer is stopped
        /// and start it again.
        /// </summary>
        private void TaskMainLogicTimerStop()
        {
            _TaskLogicTimer.Stop();
            _TaskLogicTimer.Elapsed -= TaskMainLogicTimer_Elapsed;
            _TaskLogicTimer = null;
        }

        /// <summary>
        /// Does nothing unless the broker is not shutting down or cancelled and a configuration
        /// with a log server is loaded. Rescheduling still happens in the finally block.
        /// </summary>
        private void TaskMainLogicTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                try
                {
                    if (!_ShutdownHasBeenCalled)
                    {
                        // Nothing runs until a log server is configured, but the timer keeps
                        // ticking.
                        if (!_TaskCanelationTokenSource.Token.IsCancellationRequested && _ServiceConfigurationMonitor.HasConfig && !string.IsNullOrEmpty(_ServiceConfigurationMonitor.Configuration.LogServer))
                        {
                            if (_ServiceConfigurationMonitor.SwitchingLogServers)
                            {
                                // A pending switch is forced when the server has not answered for
                                // 5 minutes or more than 20 empty or failed status replies were
                                // counted.
                                if (CommonMethods.DateOlderThan(_LastLogServerContact, TimeSpan.FromMinutes(5)) || _switchingLogServersStatusCount > 20)
                                {
                                    DoLogServerSwitchOver();
                                }
                            }
                            // The flag is read again, so the switch-over above decides which
                            // branch runs on this tick.
                            if(!_ServiceConfigurationMonitor.SwitchingLogServers)
                            {
                                try
                                {
                                    // Each step is guarded on its own, so one failing step does
                                    // not skip the rest. The order is upload, status, cleanup,
                                    // reconcile, statistics, recount.
                                    UploadContainersTask();
                                }
                                catch (Exception ex) 
                                {
                                    CommonMethods.UpdateEventLog(EventLogEntryType.Error, "Fail in UploadContainersTask: " + ex.Message, EventLogArea.CommunicationLoggingClient);
                                }

                                try
                                {
                                    CheckForLogStatusFileTask();
                                }
                                catch (Exception ex)
                                {
                                    CommonMethods.UpdateEventLog(EventLogEntryType.Error, "Fail in CheckForLogStatusFileTask: " + ex.Message, EventLogArea.CommunicationLoggingClient);
                                }

                                try
                                {
                                    CheckFolderCleanupTask(false); 
                                }
                                catch (Exception ex)
                                {
                                    CommonMethods.UpdateEventLog(EventLogEntryType.Error, "Fail in CheckFolderCleanupTask: " + ex.Message, EventLogArea.CommunicationLoggingClient);
                                }
                                try
                                {
                                    CheckForContentLogsReconcileRequest();
                                }
                                catch (Exception ex)
                                {
                                    CommonMethods.UpdateEventLog(EventLogEntryType.Error, "Fail in CheckForContentLogsReconcileRequest: " + ex.Message, EventLogArea.CommunicationLoggingClient);
                                }

                                
                                try
                                { 
                                    CheckForStatusFileUpdate(); 
                                }
                                catch (Exception ex)
                                {
                                    CommonMethods.UpdateEventLog(EventLogEntryType.Error, "Fail in CheckForStatusFileUpdate: " + ex.Message, EventLogArea.CommunicationLoggingClient);
                                }

                                try
                                { 
                                    CheckLogsOnFileSystem(); 
                                }
                                catch (Exception ex)
                                {
                                    CommonMethods.UpdateEventLog(EventLogEntryType.Error, "Fail in CheckLogsOnFileSystem: " + ex.Message, EventLogArea.CommunicationLoggingClient);
                                }
                                // The restart applies only after contact has been made at least
                                // once and then lost for the configured minutes.
                                if (_WeHaveMadeLogServerContact && CommonMethods.DateOlderThan(_LastLogServerContact, TimeSpan.FromMinutes(_MinutesOfLostLogServerContactBeforeRestart)))
                                {
                                    
                                    CommonMethods.UpdateEventLog(EventLogEntryType.Warning, string.Format(CultureInfo.InvariantCulture,Resources.ClaRestart, _MinutesOfLostLogServerContactBeforeRestart ), EventLogArea.ContentLogging);
                                    RestartClaService();
                                    _WeHaveMadeLogServerContact = false; //let us wait the 8 hours again only start checking after we talk to the server in the first place...
                                }
                            }
                            else
                            {//switching Log Servers Start
                                // Drain mode: the same steps without uploads and without separate
                                // guards. An exception ends the tick early and reaches the outer
                                // catch.
                                CheckForContentLogsReconcileRequest();
                                CheckForLogStatusFileTask();
                                CheckFolderCleanupTask(false);
                                CheckForStatusFileUpdate();
                                CheckLogsOnFileSystem();
                                // Once no '$' log remains on disk, the switch is made.
                                if (!LogsInProcessOnFileSystem())
                                {
                                    DoLogServerSwitchOver();
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Reached even when a step threw, and before the outer catch runs, so errors
                    // do not stop the timer.
                    if (!_ShutdownHasBeenCalled)
                    {
                        if (!_TaskCanelationTokenSource.Token.IsCancellationRequested)
                        {
                            _TaskLogicTimer.Start();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _TimerExceptionCount++;
                // Only the first two tick failures are logged. Later ones are counted silently.
                if (_TimerExceptionCount < 3)
                {
                    CommonMethods.UpdateEventLog(EventLogEntryType.Warning, ex.Message, EventLogArea.CommunicationLoggingClient);
                }
            }
        }

        /// <summary>
        /// Zeroes the in-process counter, performs the switch, clears the empty-reply count, and
        /// restarts packaging that was paused when the switch began.
        /// </summary>
        private void DoLogServerSwitchOver()
        {
            CommonMethods.ResetLogsInProcessWithLogServer(0);
            _ServiceConfigurationMonitor.PerformLogServerSwitch();
            _switchingLogServersStatusCount = 0;
            _ServiceContentLogContainer.Start();
        }

        /// <summary>
        /// Returns true at the first '$' content log, which ends the enumeration. A missing folder
        /// gives false.
        /// </summary>
        private bool LogsInProcessOnFileSystem()
        {

            if (Directory.Exists(_FolderContentLogsRootPath))
            {
                var folderContentLogsRoot = new DirectoryInfo(_FolderContentLogsRootPath);
                var nameFilter = "*" + CommonMethods.ContentLogExtension;
                if (folderContentLogsRoot != null)
                {
                    foreach (var fi in folderContentLogsRoot.EnumerateFiles(nameFilter, SearchOption.AllDirectories))
                    {
                        if (fi.Name.StartsWith("$", StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        } 
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Called from the tick when contact has been lost beyond the limit. The service's display
        /// name is passed.
        /// </summary>
        private void RestartClaService()
        {
            Diagnostics.IReport.RestartService("Daltemex Moxie Client Logging Agent", string.Empty);
        }

        /// <summary>
        /// Acts on the request task's result code and clears the request state in the finally
        /// block.
        /// </summary>
        private void TaskStatusFileProcessResult()
        {
            if (_TaskStatusFileRequest != null)
            {

                try
                {
                    // Reading Result blocks until the task finishes, including after the wait was
                    // cancelled.
                    switch (_TaskStatusFileRequest.Result)
                    {
                        case 0:
                            {
                                try
                                {
                                    ProcessStatusFileImmediately(_StatusFilePath);

                                    _PerfStatusRequests++;
                                    UpdateLogServerContact();
                                    if (_ServiceConfigurationMonitor.SwitchingLogServers) _switchingLogServersStatusCount = 0;
                                    SendStatusToMonitorApplication(ServerPipeMessage.StatusRequests, _PerfStatusRequests);
                                    SendStatusToMonitorApplication(ServerPipeMessage.StatusFrequency, _StatusFileFrequencyInSeconds);
                                }
                                catch (OutOfMemoryException) { throw; }
                                catch (Exception)
                                {
                                    SendStatusToMonitorApplication(ServerPipeMessage.StatusRequestsFailed, _PerfStatusRequestsFailed++);
                                }
                                break;
                            }
                        // 401 is returned when the status reply was empty. It counts as a failure
                        // and, during a switch, toward the forced switch-over.
                        case 401:
                            SendStatusToMonitorApplication(new IPCMessageData { Value = Resources.MonitorStatusEmpty });
                            _PerfStatusRequestsFailed++;
                            SendStatusToMonitorApplication(ServerPipeMessage.StatusRequestsFailed, _PerfStatusRequestsFailed);
                            if (_ServiceConfigurationMonitor.SwitchingLogServers) _switchingLogServersStatusCount++;
                            break;
                        // 404 is returned when the request threw. It is counted like 401.
                        case 404:
                            SendStatusToMonitorApplication(new IPCMessageData { Value = Resources.MonitorStatusNoConnectionToLogServer });
                            _PerfStatusRequestsFailed++;
                            SendStatusToMonitorApplication(ServerPipeMessage.StatusRequestsFailed, _PerfStatusRequestsFailed);
                            if (_ServiceConfigurationMonitor.SwitchingLogServers) _switchingLogServersStatusCount++;
                            break;
                        // 255 means cancellation was requested. Only a message is sent.
                        case 255:
                            SendStatusToMonitorApplication(new IPCMessageData { Value = Resources.MonitorStatusAborted });
                            break;
                        // 999 means the status file could not be extracted, which
                        // LogCorruptStatusFile has already reported.
                        case 999:
                            break;

                    }
                }
                finally
                {
                    TaskStatusFileReset();
                }
            }
        }


        /// <summary>
        /// Runs the request on a task but waits for it on the timer thread and processes the result
        /// right away. With no HTTP client nothing happens, and the counter keeps rising until the
        /// next multiple.
        /// </summary>
        private void TaskStatusFileRequestBegin()
        {
            if (_ServiceHttpCommunications != null)
            {

                // The task returns 0, 401, 404, 255 or 999. TaskStatusFileProcessResult maps these
                // codes.
                _TaskStatusFileRequest = Task.Factory.StartNew(() =>
                {
                    SendStatusToMonitorApplication(new IPCMessageData { Value = Resources.MonitorRequestStatus });
                    using (var client = _ServiceHttpCommunications.GetCommunicationLoggerClient())
                    {
                        string compressedFilePath;
                        try
                        {

                            compressedFilePath = null;
                            client.GetStatus(out compressedFilePath);
                            // DeleteStatus is called right after GetStatus, before the reply is
                            // checked.
                            client.DeleteStatus();

                            // An empty reply is deleted and reported as 401.
                            if (IsEmptyStatusFile(compressedFilePath))
                            {
                                CommonMethods.TryDeleteFile(compressedFilePath);
                                return 401;
                            }
                            try
                            {
                                // Writes the shared _StatusFilePath for the timer thread to
                                // process. A successful extraction already counts as server
                                // contact.
                                DecompressStatusFile(compressedFilePath, out _StatusFilePath);
                                UpdateLogServerContact();
                            }
                            
                            catch (Exception ex)
                            {
                                // A reply that cannot be extracted is reported and kept under
                                // Diagnostics. Without cancellation the result is 999.
                                LogCorruptStatusFile(compressedFilePath, ex);
                                return _TaskCanelationTokenSource.Token.IsCancellationRequested ? 255 : 999;

                            }

                            return _TaskCanelationTokenSource.Token.IsCancellationRequested ? 255 : 0;
                        }
                        catch (OutOfMemoryException) { throw; }
                        catch (Exception ex)
                        {
                            SendStatusToMonitorApplication(new IPCMessageData { Value = $"Status request error: {ex.Message}" });
                            // Any other failure is reported as 404, or as 255 once cancellation
                            // was requested.
                            return _TaskCanelationTokenSource.Token.IsCancellationRequested ? 255 : 404;
                        }
                    }

                });

                try
                {
                    // The wait ends early on cancellation. The result is processed either way.
                    _TaskStatusFileRequest.Wait(_TaskCanelationTokenSource.Token);
                }
                catch (OutOfMemoryException) { throw; }
                catch (OperationCanceledException ex)
                {
                    SendStatusToMonitorApplication(new IPCMessageData { Value = string.Format(CultureInfo.InvariantCulture, Resources.MonitorStatusRequestCanceled, DateTime.Now, ex.Message) });
                }
                catch (Exception ex)
                {
                    var message = string.Format(CultureInfo.InvariantCulture, Resources.MonitorStatusRequestFailed, DateTime.Now, ex.Message);
                    SendStatusToMonitorApplication(new IPCMessageData { Value = message });
                }

                TaskStatusFileProcessResult();
            }
        }

        /// <summary>
        /// Zeroing the counter starts the next status interval from this point.
        /// </summary>
        private void TaskStatusFileReset()
        {
            _TaskStatusFileRequest = null;
            _TaskStatusFileRequestFrequencyCounter = 0;
        }

        /// <summary>
        /// Writes the request records to an ASCII CSV, compresses it under a converted name,
        /// uploads it, and waits on the timer thread for the outcome.
        /// </summary>
        private void TaskStatusReconcileRequestBegin(StatusRequestRecordCollection statusRequestRecords)
        {
            if (_ServiceHttpCommunications != null)
            {

                _TaskStatusReconcileRequest = Task.Factory.StartNew(() =>
                {
                    SendStatusToMonitorApplication(new IPCMessageData { Value = Resources.MonitorReconcileRequest });
                    using (var client = _ServiceHttpCommunications.GetCommunicationLoggerClient())
                    {
                        try
                        {
                            // GetFileStoragePath may fall back to the cache root if the
                            // per-computer folders cannot be created.
                            string statusRequestFileName = Path.Combine(GetFileStoragePath(), StatusRequestFileName);
                            string activeDirectoryFileName = string.Empty;

                            // Without a converted name nothing is sent and the result is 255.
                            if (_ServiceContentLogContainer.GetActiveDirectoryFileName(CompressedStatusRequestFileName, out activeDirectoryFileName))
                            {
                                string compressedFile = Path.Combine(GetFileStoragePath(), activeDirectoryFileName);

                                var statusRequestSerializer = new StatusRequestSerializer();
                                // The CSV exists only between this write and the delete right
                                // after compression.
                                byte[] fileBytes = statusRequestSerializer.GetCsvBytes(statusRequestRecords, System.Text.Encoding.ASCII);
                                File.WriteAllBytes(statusRequestFileName, fileBytes);

                                var compressorService = new GZipFileCompressorService();
                                string[] resultFiles = null;
                                var success = compressorService.TryCompress(new[] { statusRequestFileName }, compressedFile, out resultFiles);                                
                                CommonMethods.TryDeleteFile(statusRequestFileName);

                                // A compression failure throws, and the catch below turns it into
                                // 404.
                                if (success == false)
                                {
                                    throw new InvalidOperationException("Failed to compress status request file.");
                                }
                                try
                                {
                                    // The upload takes the cancellation token, so StopInternal can
                                    // interrupt it.
                                    client.UploadStatusRequest(compressedFile, _TaskCanelationTokenSource.Token);
                                }
                                finally
                                {
                                    // The compressed request is deleted whether or not the upload
                                    // succeeded.
                                    CommonMethods.TryDeleteFile(compressedFile);
                                }

                                return _TaskCanelationTokenSource.Token.IsCancellationRequested ? 255 : 0;
                            }
                            else
                            {
                                return 255;
                            }
                        }
                        catch (OutOfMemoryException) { throw; }
                        catch (Exception)
                        {
                            return _TaskCanelationTokenSource.Token.IsCancellationRequested ? 255 : 404;
                        }
                    }
                });

                try
                {
                    _TaskStatusReconcileRequest.Wait(_TaskCanelationTokenSource.Token);
                }
                catch (OutOfMemoryException) { throw; }
                catch (OperationCanceledException ex)
                {
                    SendStatusToMonitorApplication(new IPCMessageData { Value = string.Format(CultureInfo.InvariantCulture, "{0} {1} [{2}]", DateTime.Now, Resources.MonitorReconcileCanceled, ex.Message) });
                }
                catch (Exception ex)
                {
                    SendStatusToMonitorApplication(new IPCMessageData { Value = string.Format(CultureInfo.InvariantCulture, "{0} {1} [{2}]", DateTime.Now, Resources.MonitorContentReconcileFailed, ex.Message) });
                }

                TaskStatusReconcileRequestProcessResult();
            }
        }

        /// <summary>
        /// A result of 0 counts as a sent container and as server contact. Any other result only
        /// reports a failure.
        /// </summary>
        private void TaskStatusReconcileRequestProcessResult()
        {
            if (_TaskStatusReconcileRequest != null)
            {
                try
                {
                    switch (_TaskStatusReconcileRequest.Result)
                    {
                        case 0:
                            {
                                SendStatusToMonitorApplication(new IPCMessageData { Value = Resources.MonitorReconcileComplete });
                                _TaskUploadCurrentContainer = string.Empty;
                                _PerfContainersSent++;
                                SendStatusToMonitorApplication(ServerPipeMessage.ContainersSent, _PerfContainersSent);
                                UpdateLogServerContact();
                                _NextReconcileRequest = DateTime.UtcNow.AddMinutes(_DefaultContentLogReconcileFrequencyInMinutes);
                                break;
                            }
                        // Both branches schedule the next request one full reconcile interval from
                        // now. This replaces the time set when the request started.
                        default:
                            {
                                SendStatusToMonitorApplication(new IPCMessageData { Value = Resources.MonitorReconcileFailed });
                                _NextReconcileRequest = DateTime.UtcNow.AddMinutes(_DefaultContentLogReconcileFrequencyInMinutes);
                                break;
                            }
                    }
                }
                finally
                {
                    TaskStatusReconcileRequestReset();
                }
            }
        }

        private void TaskStatusReconcileRequestReset()
        {
            _TaskStatusReconcileRequest = null;
        }

        /// <summary>
        /// Uploads one container on a task and waits for it on the timer thread. The file is
        /// deleted only after a successful upload.
        /// </summary>
        private void TaskUploadContainerBegin(string path)
        {
            if (_ServiceHttpCommunications != null)
            {
                _TaskUploadContainer = Task.Factory.StartNew(() =>
                {
                    SendStatusToMonitorApplication(new IPCMessageData { Value = string.Format(CultureInfo.InvariantCulture, "{0} [{1}]", Resources.MonitorUploadStarted, path) });
                    using (var client = _ServiceHttpCommunications.GetCommunicationLoggerClient())
                    {
                        
                        try
                        {
                            // The container's sending state is logged on a separate task that
                            // nobody waits for, in parallel with the upload.
                            Task.Factory.StartNew(() => _ServiceContentLogContainer.LogThatContainerIsSending(path));
                            client.UploadContainer(path);
                            // Reached only if UploadContainer returns without throwing. A failed
                            // upload leaves the file for a later round.
                            CommonMethods.TryDeleteFile(path);
                            _LastContainerSent = path; //filter multiple errors to the same container
                            return _TaskCanelationTokenSource.Token.IsCancellationRequested ? 255 : 0;
                        }
                        catch (Exception)
                        {
                            // A failed upload returns 404, or 255 once cancellation was requested.
                            return _TaskCanelationTokenSource.Token.IsCancellationRequested ? 255 : 404;
                        }
                    }
                });

                try
                {
                    // Cancellation ends the wait early. The result is processed regardless.
                    _TaskUploadContainer.Wait(_TaskCanelationTokenSource.Token);
                }
                catch (OperationCanceledException ex)
                {
                    SendStatusToMonitorApplication(new IPCMessageData { Value = string.Format(CultureInfo.InvariantCulture, "{0} [{1}]", Resources.MonitorUplaodCanceled, ex.Message) });
                }
                catch (Exception ex)
                {
                    SendStatusToMonitorApplication(new IPCMessageData { Value = string.Format(CultureInfo.InvariantCulture, "{0} [{1}]", Resources.MonitorUploadFailed, ex.Message) });
                }

                // Processes the result and clears the upload state before returning to the tick.
                TaskUploadProcessResult();
            }
        }

        /// <summary>
        /// A result of 0 adds the number of logs the container service reports as sent to the
        /// in-process counter. 404 and 255 write the one-per-container warning.
        /// </summary>
        private void TaskUploadProcessResult()
        {
            if (_TaskUploadContainer != null)
            {
                try
                {
                switch (_TaskUploadContainer.Result)
                {
                    case 0:
                        {
                            // _LastContainerSent was set by the upload task to the container just
                            // uploaded.
                            var enLogsOnFS = _ServiceContentLogContainer.ContainerSentFilesSuccessfully(_LastContainerSent);
                            CommonMethods.IncLogsInProcessWithLogServer(enLogsOnFS);

                            SendStatusToMonitorApplication(new IPCMessageData { Value = Resources.MonitorUploadComplete });
                            _TaskUploadCurrentContainer = string.Empty;
                            _PerfContainersSent++;
                            SendStatusToMonitorApplication(ServerPipeMessage.ContainersSent, _PerfContainersSent);
                            UpdateLogServerContact();
                            break;
                        }
                    // A communication failure keeps _TaskUploadCurrentContainer, so the next round
                    // picks from the container folder.
                    case 404:
                        {
                            LogServerCommunicationFailureEventLogEntry();
                            
                            SendStatusToMonitorApplication(new IPCMessageData { Value = Resources.MonitorNoConnectionToLogServer });
                            _PerfContainersSentFailed++;
                            SendStatusToMonitorApplication(ServerPipeMessage.ContainerRequestsFailed, _PerfContainersSentFailed);
                            break;
                        }
                    // On cancellation only the warning and an aborted message are sent. No failure
                    // counter changes.
                    case 255:
                        {
                            LogServerCommunicationFailureEventLogEntry();
                            SendStatusToMonitorApplication(new IPCMessageData { Value = Resources.MonitorTaskAborted });
                            break;
                        }
                }

                }
                finally
                {
                    TaskUploadReset();
                }
            }
        }

        /// <summary>
        /// Zeroes the counter, so the next upload round comes one full interval later.
        /// </summary>
        private void TaskUploadReset()
        {
            _TaskUploadContainer = null;
            _TaskUploadContainerFrequencyCounter = 0;
        }

        /// <summary>
        /// Applies one status line to one log, or to a container for CorruptCont. The result is
        /// compared with ServerStatusCodes values.
        /// </summary>
        private void UpdateContentLogStatus(ref string[] recordErrors, ref List<string> foldersProcessed, ref List<ContentLogRecord> logsToDelete, ref int _filesProcessedInStatus, string guid, int result)
        {
            switch (result)
            {
                // Unknown: the log is reset for resending when its container is no longer on disk.
                // While the container still waits on disk, the log is reset only during a server
                // switch.
                case (int)ServerStatusCodes.Unknown:  //Status of Unknown implies that the container isn't there so reset the log to try again...
                    {
                        var currentContainers = CommonMethods.GetListOfContainersOnTheFileSystem(_FolderContainerPath);
                        var logGuid = CommonMethods.StringToGuid(guid);
                        ContentLogRecord cl;
                        if (_ServiceContentLogRepository.TryGetContentLogRecord(logGuid, out cl, out _))
                        {
                            // Reset means removing the '$' prefix, dropping the guid from the
                            // reconcile list, and removing the repository record.
                            if (!currentContainers.Contains(cl.ContainerId))
                            {
                                CommonMethods.RenameContentLogFileOnHardDisk(cl.FileName, cl.Guid,"$","");
                                if (_reconcileList.Contains(cl.Guid))
                                {
                                    _reconcileList.Remove(cl.Guid);
                                }
                                RemoveContentLogFromDatabase(cl.Guid);
                                SendStatusToMonitorApplication(new IPCMessageData { Value = string.Format(CultureInfo.InvariantCulture, Resources.MonitorStatusLogNotFound, cl.FileName) });
                            }
                            else
                            {
                                SendStatusToMonitorApplication(new IPCMessageData { Value = string.Format(CultureInfo.InvariantCulture, Resources.MonitorStatusRequestFoundInContainer, cl.FileName, cl.ContainerId) });
                                // During a switch, even logs still inside a local container are
                                // released, since containers are being unpacked.
                                if (_ServiceConfigurationMonitor.SwitchingLogServers)
                                {
                                    CommonMethods.RenameContentLogFileOnHardDisk(cl.FileName, cl.Guid, "$", "");
                                    if (_reconcileList.Contains(cl.Guid))
                                    {
                                        _reconcileList.Remove(cl.Guid);
                                    }
                                    RemoveContentLogFromDatabase(cl.Guid);
                                    
                                }
                            }
                        }
                        _filesProcessedInStatus++;
                        break;
                    }
                // UnknownLog: the record is set back to New. The monitor hears about it only when
                // that update fails.
                case (int)ServerStatusCodes.UnknownLog:  // New log guid so if we deleted the status file this will refresh the log
                    {
                        
                        // ProcessLogServerNewLogStatus returns false when there is no repository
                        // or the update fails.
                        if (!ProcessLogServerNewLogStatus(ref recordErrors, guid, ContentLogStatus.New))
                        {
                            var logGuid = CommonMethods.StringToGuid(guid);
                            ContentLogRecord cl;
                            if (_ServiceNamedPipeServer != null && (_ServiceNamedPipeServer != null && _ServiceNamedPipeServer.HasConnectedClients) && _ServiceContentLogRepository.TryGetContentLogRecord(logGuid, out cl, out _))
                            {
                                SendStatusToMonitorApplication(new IPCMessageData { Value = string.Format(CultureInfo.InvariantCulture, Resources.MonitorUnpacked, cl.FileName) });
                            }
                            _filesProcessedInStatus++;
                        }
                        break;
                    }
                // Success: the record is removed, its folder noted, and the record queued for
                // deletion of its file.
                case (int)ServerStatusCodes.Success:
                    {
                        ContentLogRecord cl = ProcessSuccessfulLog(ref recordErrors, ref foldersProcessed, guid);
                        if (cl != null)
                        {
                            logsToDelete.Add(cl);
                            // A log named in the latest reconcile request is taken off that list
                            // instead of lowering the in-process counter.
                            if (!_reconcileList.Contains(cl.Guid)) CommonMethods.DecLogsInProcessWithLogServer(1);
                            else _reconcileList.Remove(cl.Guid);
                        }
                        _PerfLogsSuccessful++;
                        _filesProcessedInStatus++;
                        break;
                    }
                // Corrupt: ProcessCorruptLog either retries, waits, or quarantines, depending on
                // the send count.
                case (int)ServerStatusCodes.Corrupt:
                    {
                        ProcessCorruptLog(ref recordErrors, guid);
                        break;
                    }
                // CorruptCont: the guid field holds the container id, and each log in that
                // container is reset for repackaging.
                case (int)ServerStatusCodes.CorruptCont:
                    { 
                        ProcessCorruptContainer(ref recordErrors, guid);
                        _PerfContainersCorrupt++;
                        SendStatusToMonitorApplication(ServerPipeMessage.ContainersCorrupt, _PerfContainersCorrupt);
                        break;
                    }
                // DuplicateLog: the record becomes PreExisting. A failed update is counted and
                // reported.
                case (int)ServerStatusCodes.DuplicateLog:
                    {

                        if (!ProcessLogServerNewLogStatus(ref recordErrors, guid, ContentLogStatus.PreExisting))
                        {
                            _filesProcessedInStatus++;
                            var logGuid = CommonMethods.StringToGuid(guid);
                            ContentLogRecord cl;
                            if (_ServiceNamedPipeServer != null && (_ServiceNamedPipeServer != null && _ServiceNamedPipeServer.HasConnectedClients) && _ServiceContentLogRepository.TryGetContentLogRecord(logGuid, out cl, out _))
                            {
                                SendStatusToMonitorApplication(new IPCMessageData { Value = string.Format(CultureInfo.InvariantCulture, Resources.MonitorWriteNotSuccessful, cl.FileName) });
                            }
                        }
                        break;
                    }
                // DuplicateCont: the record becomes Failed. A failed update is counted and
                // reported.
                case (int)ServerStatusCodes.DuplicateCont:
                    {
                        if (!ProcessLogServerNewLogStatus(ref recordErrors, guid, ContentLogStatus.Failed))
                        {
                            _filesProcessedInStatus++;
                            var logGuid = CommonMethods.StringToGuid(guid);
                            ContentLogRecord cl;
                            if (_ServiceNamedPipeServer != null && (_ServiceNamedPipeServer != null && _ServiceNamedPipeServer.HasConnectedClients) && _ServiceContentLogRepository.TryGetContentLogRecord(logGuid, out cl, out _))
                            {
                                SendStatusToMonitorApplication(new IPCMessageData { Value = string.Format(CultureInfo.InvariantCulture, Resources.MonitorUnpackedContainer, cl.FileName) });
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// The UTC stamp feeds the 15-minute reconcile gate, the 5-minute switch timeout, and the
        /// restart timeout.
        /// </summary>
        private void UpdateLogServerContact()
        {
            _WeHaveMadeLogServerContact = true;
            _LastLogServerContact = DateTime.UtcNow;
        }

        /// <summary>
        /// Chooses and uploads at most one container per due round, only while no upload runs and
        /// uploads are enabled.
        /// </summary>
        private void UploadContainersTask()
        {
            if (_TaskUploadContainer == null && _UploadContainersEnabled)
            {
                // The interval is recomputed on every tick from the last backlog count.
                _TaskUploadContainerFrequencyInSeconds = CheckForUploadContainersFrequencyChange();

                // Example: with an interval of 20, TaskUploadReset sets the counter to 0 and the
                // increment makes it 1, so the next round is due 20 ticks later. When no upload
                // starts, the counter is not reset and the next round comes at the next multiple.
                if (_TaskUploadContainerFrequencyCounter % _TaskUploadContainerFrequencyInSeconds == 0)
                {
                    SendStatusToMonitorApplication(ServerPipeMessage.UploadFrequency, _TaskUploadContainerFrequencyInSeconds);
                    var lockTaken = false;
                    try
                    {
                        Monitor.Enter(_TaskUploadLock, ref lockTaken);

                        if (_ServiceContentLogContainer != null && _TaskUploadContainer == null)
                        {

                            // With no container in hand, the container service supplies the next
                            // one.
                            if (string.IsNullOrEmpty(_TaskUploadCurrentContainer))
                            {
                                _TaskUploadCurrentContainer = _ServiceContentLogContainer.NextContainer();
                            }
                            else // Container currently processing, check for container backlog
                            {
                                // A container is still set after a failed upload, so any container
                                // found in the folder is taken instead. This may be the same file.
                                _TaskUploadCurrentContainer = CommonMethods.GetAnyContainerOnTheFileSystem(_FolderContainerPath);
                            }

                            if (!string.IsNullOrEmpty(_TaskUploadCurrentContainer))
                            {
                                // A chosen path that has vanished is cleared, so the next round
                                // asks the container service again.
                                if (File.Exists(_TaskUploadCurrentContainer))
                                {
                                    TaskUploadContainerBegin(_TaskUploadCurrentContainer);
                                }
                                else
                                {
                                    _TaskUploadCurrentContainer = string.Empty;
                                }
                            }
                            else
                            {
                                // Sent when neither source produced a container.
                                SendStatusToMonitorApplication(new IPCMessageData { Key = IPCMessageType.StatusInformation, Value = Resources.MonitorNoContainersAvailable });
                            }
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                            Monitor.Exit(_TaskUploadLock);
                    }
                    // Every due round sends the service start time to a connected monitor.
                    if (_ServiceNamedPipeServer != null && _ServiceNamedPipeServer.HasConnectedClients)
                    {
                        _ServiceNamedPipeServer.SendMessageToClient(new IPCMessageData { Key = (int)ServerPipeMessage.ServiceStartTime, Value = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss}", _ServiceStartTime) });
                    }
                }
                // Counts ticks only while no upload runs and uploads are enabled.
                _TaskUploadContainerFrequencyCounter++;
            }
        }
        #endregion


    }
}
