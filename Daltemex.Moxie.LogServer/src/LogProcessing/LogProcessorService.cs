/*
 * Runs a fixed set of processing components that all work under the configured cache folder, and
 * keeps them running as one unit. Startup builds and starts them so that each constructor receives
 * collaborators that were built earlier. Shutdown stops them from last to first and then disposes
 * them, and UpdateConfiguration validates a new configuration and restarts everything if the set
 * is running. Every transition runs under one lock and sets _IsStarted only after its work
 * succeeds. When any component raises Faulted, the whole set is shut down, paused for five seconds
 * and started again. Tunables such as frequencies and batch sizes come from the executable's
 * appSettings and fall back to each configuration type's defaults.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using Daltemex.Common.Diagnostics;
using Daltemex.Common.Diagnostics.Exceptions;
using Daltemex.Common.IO.Watching;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.ContentLogging.Configuration.Validation;
using Daltemex.Moxie.LogServer.Database;
using Daltemex.Moxie.LogServer.Database.Monitoring;
using Daltemex.Moxie.LogServer.Database.SqlClient;
using Daltemex.Moxie.LogServer.FileSystem;
using Daltemex.Moxie.LogServer.PerformanceCounters;
using Daltemex.Moxie.LogServer.Properties;
using Daltemex.Moxie.LogServer.Status.Database;
using Daltemex.Moxie.LogServer.Status.Database.Monitoring;
using Daltemex.Moxie.LogServer.Status.Database.SqlClient;
using Daltemex.Moxie.LogServer.Status.FileSystem;

namespace Daltemex.Moxie.LogServer.LogProcessing
{
    /// <summary>
    /// Callers construct it with a configuration, which is validated at once, then call Startup.
    /// IsStarted and CurrentConfiguration expose state that Startup, Shutdown, UpdateConfiguration
    /// and the fault handlers change under _StartStopLock.
    /// </summary>
    internal class LogProcessorService : ILogProcessorService, IDisposable
    {
        /// <summary>
        /// Serialises Startup, Shutdown, UpdateConfiguration and fault-driven restarts, so only one
        /// of them runs at a time.
        /// </summary>
        private readonly object _StartStopLock = new object();

        private readonly IEventLogWriter _EventLogWriter = new EventLogWriter();
        /// <summary>
        /// Configured to include inner exceptions and stack traces. Used only to build the detailed
        /// text that is logged when OnShutdown fails.
        /// </summary>
        private readonly ExceptionStringGenerator _ExceptionStringGenerator = new ExceptionStringGenerator(new ExceptionStringGeneratorConfiguration
        {
            InnerExceptions = true,
            StackTrace = true
        });
        /// <summary>
        /// The component fields below are created in OnStartup and set back to null by OnShutdown
        /// or ReleasePartialStartup. They are non-null only while a start has completed or is in
        /// progress.
        /// </summary>
        private ILogServerContainerRepositoryService _ContainerRepositoryService;
        private IStorageSpaceWatcherService _StorageSpaceWatcherService;
        private IStatusRepositoryConnectionMonitor _ContainerUnpackagerMonitor;
        private ZipContainerUnpackagerService _ContainerUnpackagerService;
        private ILogServerStatusRepository _StatusRepository;

        /// <summary>
        /// First-attempt pipeline: a bulk content-logging service feeding an uploader, plus
        /// monitors of that uploader's stage-1 database connection and its status repository
        /// connection.
        /// </summary>
        private ISqlContentLoggingService _NewSqlContentLoggingService;
        private ILogDatabaseUploader _NewLogDatabaseUploader;
        private IDatabaseConnectionMonitor _NewLogDatabaseUploaderMonitor;
        private IStatusRepositoryConnectionMonitor _NewStatusRepositoryConnectionMonitor;

        /// <summary>
        /// Retry pipeline with the same shape as the first-attempt one, but built on the serial
        /// content-logging service and on the second-attempt uploader settings.
        /// </summary>
        private ISqlContentLoggingService _RetrySqlContentLoggingService;
        private ILogDatabaseUploader _RetryLogDatabaseUploader;
        private IDatabaseConnectionMonitor _RetryLogDatabaseUploaderMonitor;
        private IStatusRepositoryConnectionMonitor _RetryStatusRepositoryConnectionMonitor;

        private StatusFileWriterService _StatusFileWriterService;
        private IStatusRepositoryConnectionMonitor _StatusFileWriterMonitor;

        private StatusRequestFileReaderService _StatusRequestFileReaderService;
        private IStatusRepositoryConnectionMonitor _StatusRequestFileReaderMonitor;

        private FolderCleanupService _FolderCleanupService;
        /// <summary>
        /// Replaced by UpdateConfiguration. OnStartup reads it on every call, so a restart always
        /// uses the newest stored value.
        /// </summary>
        private ILogServerConfiguration _CurrentConfiguration;
        /// <summary>
        /// Written only after OnStartup or OnShutdown returns without throwing, and always under
        /// _StartStopLock. The public methods and the fault handler also read it without the lock
        /// for their early checks.
        /// </summary>
        private bool _IsStarted;
        private bool _IsDisposed;
        public ILogServerConfiguration CurrentConfiguration => _CurrentConfiguration;
        public bool IsStarted => _IsStarted;

        private LogProcessorService()
        {
            //Hiding default constructor by making it private.
        }

        /// <summary>
        /// Validation happens here and in UpdateConfiguration before any assignment, so
        /// _CurrentConfiguration only ever holds a configuration that passed the validator. Nothing
        /// is started until Startup is called.
        /// </summary>
        public LogProcessorService(ILogServerConfiguration logServerConfiguration)
        {
            // Checked before validation, so a null argument gives ArgumentNullException without
            // reaching the validator.
            if (logServerConfiguration == null)
            {
                throw new ArgumentNullException(nameof(logServerConfiguration));
            }

            //Throws Exception if not valid.
            ValidateConfiguration(logServerConfiguration);
            
            _CurrentConfiguration = logServerConfiguration;
        }

        /// <summary>
        /// Asks the validator for a verdict plus messages and turns a failure into
        /// ArgumentException. For example, messages "A" and "B" give the text "Configuration is
        /// invalid.\r\nA\r\nB".
        /// </summary>
        private void ValidateConfiguration(ILogServerConfiguration logServerConfiguration)
        {
            IConfigurationValidator<ILogServerConfiguration> validator = new LogServerConfigurationValidator();
            string[] errorMessages = null;
            if (!validator.IsValid(logServerConfiguration, out errorMessages))
            {
                string exceptionMessage = "Configuration is invalid.";
                // A failure that comes with a null or empty message array still throws, just with
                // the bare first sentence.
                if (errorMessages != null && errorMessages.Length > 0)
                {
                    exceptionMessage = string.Concat(exceptionMessage, "\r\n", string.Join("\r\n", errorMessages));
                }
                throw new ArgumentException(exceptionMessage, nameof(logServerConfiguration));
            }
        }

        /// <summary>
        /// Each component's Faulted handler is attached before that component is started, so a
        /// fault raised during start is logged. OnComponentFaulted does not restart anything at
        /// that point because _IsStarted is still false. Progress and failure go to the
        /// performance-counter monitor, when one is connected, and to the event log.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        private void OnStartup()
        {
            // The outer try also catches everything the inner one rethrows, so a start failure is
            // reported twice. The first report is a start error that is followed by release of the
            // partial work; the second is a generic service start failure.
            try
            {
                if (LogServerPerformanceCounter.MonitorIsConnected() == true)
                {
                    LogServerPerformanceCounter.SendMessageToMonitor(0, Resources.LogProcessorServiceStarting);
                }
                try
                {
                    _EventLogWriter.LogProcessingServiceStarting();

                    // Created first because the unpacker, both uploaders and both status file
                    // services take this repository as a constructor argument.
                    _StatusRepository = new LogServerStatusRepository(CurrentConfiguration.StatusDatabase);
                    _StatusRepository.StartService();

                    _ContainerRepositoryService = new ZipContainerRepositoryService(CurrentConfiguration.Cache.CacheLocation);
                    _ContainerRepositoryService.StartService();

                    // Watches free space on the drive letter from GetCacheDrive against the
                    // configured minimum free percentage. The unpacker built next receives this
                    // watcher.
                    _StorageSpaceWatcherService = new FileSystemStorageSpaceWatcherService(Resources.LogServerEventLogSourceName, GetCacheDrive(), CurrentConfiguration.Cache.MinimumFreeDiskPercent, TimeSpan.FromSeconds(3));
                    _StorageSpaceWatcherService.Faulted += _StorageSpaceWatcherService_Faulted;
                    _StorageSpaceWatcherService.Startup();

                    // Receives the container repository, the status repository and the space
                    // watcher, all of which have already been started above.
                    _ContainerUnpackagerService = new ZipContainerUnpackagerService(CurrentConfiguration.Cache.CacheLocation, GetZipContainerUnpackagerConfiguration(), _ContainerRepositoryService, _StatusRepository, _StorageSpaceWatcherService);
                    _ContainerUnpackagerService.Faulted += _ContainerUnpackagerService_Faulted;
                    _ContainerUnpackagerService.StartService();

                    // Each StatusRepositoryConnectionMonitor wraps a component that has already
                    // been started and is given that component's succeeded and failed resource
                    // texts. Unlike the DatabaseConnectionMonitor instances, no Faulted handler is
                    // attached to these monitors.
                    _ContainerUnpackagerMonitor = new StatusRepositoryConnectionMonitor(_ContainerUnpackagerService, Resources.ApplicationName, Resources.ZipContainerUnpackagerStatusDbConnectionSucceeded, Resources.ZipContainerUnpackagerStatusDbConnectionFailed);
                    _ContainerUnpackagerMonitor.StartMonitor();

                    // The uploader receives New and FirstAttempt as its two status values. The
                    // retry uploader below receives FirstAttempt as its first value, so the two
                    // pipelines share that status.
                    _NewSqlContentLoggingService = new BulkSqlClientFlatContentLoggingService(CurrentConfiguration.Stage1Database);
                    _NewLogDatabaseUploader = new LogDatabaseUploader(CurrentConfiguration.Cache.CacheLocation, GetLogDatabaseUploaderConfigurationFirstAttempt(), ContentLogStatus.New, ContentLogStatus.FirstAttempt, _StatusRepository, _NewSqlContentLoggingService);
                    _NewLogDatabaseUploader.Faulted += _NewLogDatabaseUploader_Faulted;
                    _NewLogDatabaseUploader.Startup();
                    // Wraps the uploader that was just started. Its Faulted event goes through the
                    // same restart path as the components' own events.
                    _NewLogDatabaseUploaderMonitor = new DatabaseConnectionMonitor(_NewLogDatabaseUploader, Resources.NewLogDatabaseUploaderStage1DbConnectionSucceeded, Resources.NewLogDatabaseUploaderStage1DbConnectionFailed);
                    _NewLogDatabaseUploaderMonitor.Faulted += _NewDatabaseConnectionMonitor_Faulted;
                    _NewLogDatabaseUploaderMonitor.StartService();
                    _NewStatusRepositoryConnectionMonitor = new StatusRepositoryConnectionMonitor(_NewLogDatabaseUploader, Resources.ApplicationName, Resources.NewLogDatabaseUploaderStatusDbConnectionSucceeded, Resources.NewLogDatabaseUploaderStatusDbConnectionFailed);
                    _NewStatusRepositoryConnectionMonitor.StartMonitor();

                    // The serial service and the second-attempt settings make this pipeline differ
                    // from the first one only in the content-logging service and the batch-size
                    // key.
                    _RetrySqlContentLoggingService = new SerialSqlClientFlatContentLoggingService(CurrentConfiguration.Stage1Database);
                    _RetryLogDatabaseUploader = new LogDatabaseUploader(CurrentConfiguration.Cache.CacheLocation, GetLogDatabaseUploaderConfigurationSecondAttempt(), ContentLogStatus.FirstAttempt, ContentLogStatus.NextAttempt, _StatusRepository, _RetrySqlContentLoggingService);
                    _RetryLogDatabaseUploader.Faulted += _RetryLogDatabaseUploader_Faulted;
                    _RetryLogDatabaseUploader.Startup();
                    _RetryLogDatabaseUploaderMonitor = new DatabaseConnectionMonitor(_RetryLogDatabaseUploader, Resources.RetryLogDatabaseUploaderStage1DbConnectionSucceeded, Resources.RetryLogDatabaseUploaderStage1DbConnectionFailed);
                    _RetryLogDatabaseUploaderMonitor.Faulted += _RetryDatabaseConnectionMonitor_Faulted;
                    _RetryLogDatabaseUploaderMonitor.StartService();
                    _RetryStatusRepositoryConnectionMonitor = new StatusRepositoryConnectionMonitor(_RetryLogDatabaseUploader, Resources.ApplicationName, Resources.RetryLogDatabaseUploaderStatusDbConnectionSucceeded, Resources.RetryLogDatabaseUploaderStatusDbConnectionFailed);
                    _RetryStatusRepositoryConnectionMonitor.StartMonitor();

                    // Writer and reader both get a status repository connection monitor but,
                    // unlike the uploaders, no database connection monitor.
                    _StatusFileWriterService = new StatusFileWriterService(CurrentConfiguration.Cache.CacheLocation, GetStatusFileWriterConfiguration(), _StatusRepository);
                    _StatusFileWriterService.Faulted += _StatusFileWriterService_Faulted;
                    _StatusFileWriterService.StartService();
                    _StatusFileWriterMonitor = new StatusRepositoryConnectionMonitor(_StatusFileWriterService, Resources.ApplicationName, Resources.StatusFileWriterStatusDbConnectionSucceeded, Resources.StatusFileWriterStatusDbConnectionFailed);
                    _StatusFileWriterMonitor.StartMonitor();

                    // Takes the status repository before its configuration, the reverse of the
                    // StatusFileWriterService argument order.
                    _StatusRequestFileReaderService = new StatusRequestFileReaderService(CurrentConfiguration.Cache.CacheLocation, _StatusRepository, GetStatusRequestFileReaderConfiguration());
                    _StatusRequestFileReaderService.Faulted += _StatusRequestFileReaderService_Faulted;
                    _StatusRequestFileReaderService.StartService();
                    _StatusRequestFileReaderMonitor = new StatusRepositoryConnectionMonitor(_StatusRequestFileReaderService, Resources.ApplicationName, Resources.StatusRequestFileReaderStatusDbConnectionSucceeded, Resources.StatusRequestFileReaderStatusDbConnectionFailed);
                    _StatusRequestFileReaderMonitor.StartMonitor();

                    // Folder cleanup is the only component started here that gets no connection
                    // monitor.
                    _FolderCleanupService = new FolderCleanupService(CurrentConfiguration.Cache.CacheLocation, GetFolderCleanupConfiguration());
                    _FolderCleanupService.Faulted += _FolderCleanupService_Faulted;
                    _FolderCleanupService.StartService();

                    if (LogServerPerformanceCounter.MonitorIsConnected() == true)
                    {
                        LogServerPerformanceCounter.SendMessageToMonitor(0, Resources.LogProcessorServiceStartSucceeded);
                    }
                    _EventLogWriter.LogProcessingServiceStarted();
                }
                catch (OutOfMemoryException)
                {
                    // Out-of-memory skips the start-error report and the partial release in this
                    // handler. The outer catch still logs it and rethrows it.
                    throw;
                }
                catch (Exception exception)
                {
                    if (LogServerPerformanceCounter.MonitorIsConnected() == true)
                    {
                        LogServerPerformanceCounter.SendMessageToMonitor(0, string.Format(CultureInfo.InvariantCulture, Resources.LogProcessorServiceStartFailed, exception.Message));
                    }
                    // Logs the failure first, then stops and disposes whatever was already built.
                    // This leaves the fields null again, so a later Startup builds everything from
                    // scratch.
                    _EventLogWriter.LogProcessingServiceStartError(exception.GetType().Name, exception.Message);
                    ReleasePartialStartup();
                    throw;
                }
            }
            catch (Exception exception)
            {
                if (LogServerPerformanceCounter.MonitorIsConnected() == true)
                {
                    var message = string.Format(CultureInfo.InvariantCulture, Resources.LogProcessorServiceStartFailed, exception.Message);
                    LogServerPerformanceCounter.SendMessageToMonitor(0, message);
                }
                // Second report of the same failure, written as a generic start failure in the
                // ContentLogControl area of the event log.
                _EventLogWriter.Write(Resources.ApplicationName, string.Format(CultureInfo.InvariantCulture, Resources.StartupLogServerServiceFailed, exception.Message), EventLogEntryType.Error, EventLogArea.ContentLogControl);
                throw;
            }
        }

        /// <summary>
        /// Takes the first character of the cache path's root and lower-cases it. For example,
        /// D:\Cache\Logs has the root D:\ and gives "d".
        /// </summary>
        private string GetCacheDrive()
        {
            return Path.GetPathRoot(CurrentConfiguration.Cache.CacheLocation).Substring(0, 1).ToLower(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Stops and disposes whatever OnStartup had built before it failed, in the same order as
        /// OnShutdown, carrying on past any step that throws, and clears the fields.
        /// </summary>
        private void ReleasePartialStartup()
        {
            // Handlers are detached before anything is stopped, so no fault raised during teardown
            // runs this class's Faulted handlers. The null checks skip components that were never
            // created.
            if (_FolderCleanupService != null) _FolderCleanupService.Faulted -= _FolderCleanupService_Faulted;
            if (_StatusFileWriterService != null) _StatusFileWriterService.Faulted -= _StatusFileWriterService_Faulted;
            if (_StatusRequestFileReaderService != null) _StatusRequestFileReaderService.Faulted -= _StatusRequestFileReaderService_Faulted;
            if (_RetryLogDatabaseUploader != null) _RetryLogDatabaseUploader.Faulted -= _RetryLogDatabaseUploader_Faulted;
            if (_RetryLogDatabaseUploaderMonitor != null) _RetryLogDatabaseUploaderMonitor.Faulted -= _RetryDatabaseConnectionMonitor_Faulted;
            if (_NewLogDatabaseUploader != null) _NewLogDatabaseUploader.Faulted -= _NewLogDatabaseUploader_Faulted;
            if (_NewLogDatabaseUploaderMonitor != null) _NewLogDatabaseUploaderMonitor.Faulted -= _NewDatabaseConnectionMonitor_Faulted;
            if (_ContainerUnpackagerService != null) _ContainerUnpackagerService.Faulted -= _ContainerUnpackagerService_Faulted;
            if (_StorageSpaceWatcherService != null) _StorageSpaceWatcherService.Faulted -= _StorageSpaceWatcherService_Faulted;

            // Every stop runs before any Dispose, as in OnShutdown. Each monitor is stopped before
            // the component it watches, and the status repository is stopped last.
            TryRun(() => _FolderCleanupService?.StopService());
            TryRun(() => _StatusFileWriterMonitor?.StopMonitor());
            TryRun(() => _StatusFileWriterService?.StopService());
            TryRun(() => _StatusRequestFileReaderMonitor?.StopMonitor());
            TryRun(() => _StatusRequestFileReaderService?.StopService());
            TryRun(() => _RetryStatusRepositoryConnectionMonitor?.StopMonitor());
            TryRun(() => _RetryLogDatabaseUploaderMonitor?.StopService());
            TryRun(() => _RetryLogDatabaseUploader?.Shutdown());
            TryRun(() => _NewStatusRepositoryConnectionMonitor?.StopMonitor());
            TryRun(() => _NewLogDatabaseUploaderMonitor?.StopService());
            TryRun(() => _NewLogDatabaseUploader?.Shutdown());
            TryRun(() => _ContainerUnpackagerMonitor?.StopMonitor());
            TryRun(() => _ContainerUnpackagerService?.StopService());
            TryRun(() => _StorageSpaceWatcherService?.Shutdown());
            TryRun(() => _ContainerRepositoryService?.StopService());
            TryRun(() => _StatusRepository?.StopService());

            // Disposal follows the same top-down order as the stops above. The null-conditional
            // calls skip fields that OnStartup never reached.
            TryRun(() => _FolderCleanupService?.Dispose());
            TryRun(() => _StatusFileWriterService?.Dispose());
            TryRun(() => _StatusRequestFileReaderService?.Dispose());
            TryRun(() => _RetryLogDatabaseUploaderMonitor?.Dispose());
            TryRun(() => _RetryLogDatabaseUploader?.Dispose());
            TryRun(() => _NewLogDatabaseUploaderMonitor?.Dispose());
            TryRun(() => _NewLogDatabaseUploader?.Dispose());
            TryRun(() => _ContainerUnpackagerService?.Dispose());
            TryRun(() => _StorageSpaceWatcherService?.Dispose());
            TryRun(() => _ContainerRepositoryService?.Dispose());

            // Nulling every field, including the two content-logging services, drops all
            // references to the torn-down set before the next OnStartup assigns new instances.
            _FolderCleanupService = null;
            _StatusFileWriterMonitor = null;
            _StatusFileWriterService = null;
            _StatusRequestFileReaderMonitor = null;
            _StatusRequestFileReaderService = null;
            _RetryStatusRepositoryConnectionMonitor = null;
            _RetryLogDatabaseUploaderMonitor = null;
            _RetryLogDatabaseUploader = null;
            _RetrySqlContentLoggingService = null;
            _NewStatusRepositoryConnectionMonitor = null;
            _NewLogDatabaseUploaderMonitor = null;
            _NewLogDatabaseUploader = null;
            _NewSqlContentLoggingService = null;
            _ContainerUnpackagerMonitor = null;
            _ContainerUnpackagerService = null;
            _StorageSpaceWatcherService = null;
            _ContainerRepositoryService = null;
            _StatusRepository = null;
        }

        /// <summary>
        /// Runs one teardown step and discards any exception it throws. Every later step in
        /// ReleasePartialStartup therefore still runs, and the exception that OnStartup rethrows is
        /// the original start failure.
        /// </summary>
        private static void TryRun(Action action)
        {
            try
            {
                action();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Every field is dereferenced without a null check, so this method needs a completed
        /// OnStartup. Shutdown, UpdateConfiguration, Dispose and OnComponentFaulted call it only
        /// while _IsStarted is true. On any failure the error is logged and rethrown, and fields
        /// after the failing step stay set.
        /// </summary>
        private void OnShutdown()
        {
            try
            {
                _EventLogWriter.LogProcessingServiceStopping();

                // All handlers are removed before the first stop, so a component that faults while
                // being stopped does not run the fault handlers from inside this shutdown.
                _FolderCleanupService.Faulted -= _FolderCleanupService_Faulted;

                _StatusFileWriterService.Faulted -= _StatusFileWriterService_Faulted;

                _StatusRequestFileReaderService.Faulted -= _StatusRequestFileReaderService_Faulted;

                _RetryLogDatabaseUploader.Faulted -= _RetryLogDatabaseUploader_Faulted;
                _RetryLogDatabaseUploaderMonitor.Faulted -= _RetryDatabaseConnectionMonitor_Faulted;

                _NewLogDatabaseUploader.Faulted -= _NewLogDatabaseUploader_Faulted;
                _NewLogDatabaseUploaderMonitor.Faulted -= _NewDatabaseConnectionMonitor_Faulted;

                _ContainerUnpackagerService.Faulted -= _ContainerUnpackagerService_Faulted;

                _StorageSpaceWatcherService.Faulted -= _StorageSpaceWatcherService_Faulted;

                // Stops run from the last-started component back to the first. Each monitor stops
                // before the component it watches, and the status repository stops last because
                // the other components were built on it.
                _FolderCleanupService.StopService();

                _StatusFileWriterMonitor.StopMonitor();
                _StatusFileWriterService.StopService();

                _StatusRequestFileReaderMonitor.StopMonitor();
                _StatusRequestFileReaderService.StopService();

                _RetryStatusRepositoryConnectionMonitor.StopMonitor();
                _RetryLogDatabaseUploaderMonitor.StopService();
                _RetryLogDatabaseUploader.Shutdown();

                _NewStatusRepositoryConnectionMonitor.StopMonitor();
                _NewLogDatabaseUploaderMonitor.StopService();
                _NewLogDatabaseUploader.Shutdown();

                _ContainerUnpackagerMonitor.StopMonitor();
                _ContainerUnpackagerService.StopService();

                _StorageSpaceWatcherService.Shutdown();

                _ContainerRepositoryService.StopService();

                _StatusRepository.StopService();

                // Disposal starts only after every component has stopped, so no component is
                // disposed while another one that was built on it is still running.
                _FolderCleanupService.Dispose();

                _StatusFileWriterService.Dispose();

                _StatusRequestFileReaderService.Dispose();

                _RetryLogDatabaseUploaderMonitor.Dispose();
                _RetryLogDatabaseUploader.Dispose();

                _NewLogDatabaseUploaderMonitor.Dispose();
                _NewLogDatabaseUploader.Dispose();

                _ContainerUnpackagerService.Dispose();

                _StorageSpaceWatcherService.Dispose();

                _ContainerRepositoryService.Dispose();

                // Fields are cleared only if every step above succeeded. The next OnStartup
                // assigns fresh instances to all of them.
                _FolderCleanupService = null;

                _StatusFileWriterMonitor = null;
                _StatusFileWriterService = null;

                _StatusRequestFileReaderMonitor = null;
                _StatusRequestFileReaderService = null;

                _RetryStatusRepositoryConnectionMonitor = null;
                _RetryLogDatabaseUploaderMonitor = null;
                _RetryLogDatabaseUploader = null;

                _NewStatusRepositoryConnectionMonitor = null;
                _NewLogDatabaseUploaderMonitor = null;
                _NewLogDatabaseUploader = null;

                _ContainerUnpackagerMonitor = null;
                _ContainerUnpackagerService = null;

                _StorageSpaceWatcherService = null;

                _ContainerRepositoryService = null;

                _StatusRepository = null;

                _EventLogWriter.LogProcessingServiceStopped();
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (AggregateException exception)
            {
                // Logs the type name, the message and the full text with inner exceptions and
                // stack trace, then rethrows. Because of the rethrow, the caller skips its own
                // _IsStarted = false.
                _EventLogWriter.LogProcessingServiceStopError(exception.GetType().Name, exception.Message,
                    _ExceptionStringGenerator.GetExceptionString(exception));
                throw;
            }
            catch (Exception exception)
            {
                _EventLogWriter.LogProcessingServiceStopError(exception.GetType().Name, exception.Message,
                    _ExceptionStringGenerator.GetExceptionString(exception));
                throw;
            }
        }

        /// <summary>
        /// Starts from the type's defaults and overrides Frequency only when the key exists and
        /// parses as an int, which is read as milliseconds. "1500" gives 1.5 seconds, while "fast"
        /// or a missing key keeps the default. Any exception while reading the configuration
        /// returns a fresh default instance.
        /// </summary>
        private ZipContainerUnpackagerConfiguration GetZipContainerUnpackagerConfiguration()
        {
            try
            {
                ZipContainerUnpackagerConfiguration configuration = new ZipContainerUnpackagerConfiguration();
                System.Configuration.Configuration exeConfiguration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                if (exeConfiguration != null)
                {
                    KeyValueConfigurationCollection settings = exeConfiguration.AppSettings.Settings;
                    // Key presence is checked on the opened configuration's collection, but the
                    // value is read through ConfigurationManager.AppSettings.
                    if (settings != null && settings.AllKeys.Contains("ContainerUnpackagingFrequencyMilliseconds"))
                    {
                        string configurationValue = ConfigurationManager.AppSettings["ContainerUnpackagingFrequencyMilliseconds"];
                        int frequencyMilliseconds;
                        if (int.TryParse(configurationValue, out frequencyMilliseconds))
                        {
                            configuration.Frequency = TimeSpan.FromMilliseconds(frequencyMilliseconds);
                        }
                    }
                }
                return configuration;
            }
            catch
            {
                return new ZipContainerUnpackagerConfiguration();                
            }
        }

        /// <summary>
        /// Follows the same pattern with three keys: two frequency keys shared with the
        /// second-attempt settings and a batch-size key used only for the first attempt. Each key
        /// is applied on its own, so one bad value leaves the others in effect. For example, "2000"
        /// and a batch size of "ten" give a two-second Frequency and the default BatchSize.
        /// </summary>
        private LogDatabaseUploaderConfiguration GetLogDatabaseUploaderConfigurationFirstAttempt()
        {
            try
            {
                LogDatabaseUploaderConfiguration configuration = new LogDatabaseUploaderConfiguration();
                System.Configuration.Configuration exeConfiguration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                if (exeConfiguration != null)
                {
                    KeyValueConfigurationCollection settings = exeConfiguration.AppSettings.Settings;
                    if (settings != null)
                    {
                        if (settings.AllKeys.Contains("LogUploadingFrequencyMilliseconds"))
                        {
                            string configurationValue = ConfigurationManager.AppSettings["LogUploadingFrequencyMilliseconds"];
                            int frequencyMilliseconds;
                            if (int.TryParse(configurationValue, out frequencyMilliseconds))
                            {
                                configuration.Frequency = TimeSpan.FromMilliseconds(frequencyMilliseconds);
                            }
                        }
                        if (settings.AllKeys.Contains("LogUploadingNoLoadFrequencyMilliseconds"))
                        {
                            string configurationValue = ConfigurationManager.AppSettings["LogUploadingNoLoadFrequencyMilliseconds"];
                            int frequencyMilliseconds;
                            if (int.TryParse(configurationValue, out frequencyMilliseconds))
                            {
                                configuration.NoLoadFrequency = TimeSpan.FromMilliseconds(frequencyMilliseconds);
                            }
                        }
                        if (settings.AllKeys.Contains("LogUploadingBatchSizeFirstAttempt"))
                        {
                            string configurationValue = ConfigurationManager.AppSettings["LogUploadingBatchSizeFirstAttempt"];
                            int batchSize;
                            if (int.TryParse(configurationValue, out batchSize))
                            {
                                configuration.BatchSize = batchSize;
                            }
                        }
                    }
                }
                return configuration;
            }
            catch
            {
                return new LogDatabaseUploaderConfiguration();
            }
        }

        /// <summary>
        /// Identical to the first-attempt reader except for the batch-size key. Both uploaders
        /// therefore always read the same frequency settings and differ only in batch size.
        /// </summary>
        private LogDatabaseUploaderConfiguration GetLogDatabaseUploaderConfigurationSecondAttempt()
        {
            try
            {
                LogDatabaseUploaderConfiguration configuration = new LogDatabaseUploaderConfiguration();
                System.Configuration.Configuration exeConfiguration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                if (exeConfiguration != null)
                {
                    KeyValueConfigurationCollection settings = exeConfiguration.AppSettings.Settings;
                    if (settings != null)
                    {
                        if (settings.AllKeys.Contains("LogUploadingFrequencyMilliseconds"))
                        {
                            string configurationValue = ConfigurationManager.AppSettings["LogUploadingFrequencyMilliseconds"];
                            int frequencyMilliseconds;
                            if (int.TryParse(configurationValue, out frequencyMilliseconds))
                            {
                                configuration.Frequency = TimeSpan.FromMilliseconds(frequencyMilliseconds);
                            }
                        }
                        if (settings.AllKeys.Contains("LogUploadingNoLoadFrequencyMilliseconds"))
                        {
                            string configurationValue = ConfigurationManager.AppSettings["LogUploadingNoLoadFrequencyMilliseconds"];
                            int frequencyMilliseconds;
                            if (int.TryParse(configurationValue, out frequencyMilliseconds))
                            {
                                configuration.NoLoadFrequency = TimeSpan.FromMilliseconds(frequencyMilliseconds);
                            }
                        }
                        if (settings.AllKeys.Contains("LogUploadingBatchSizeSecondAttempt"))
                        {
                            string configurationValue = ConfigurationManager.AppSettings["LogUploadingBatchSizeSecondAttempt"];
                            int batchSize;
                            if (int.TryParse(configurationValue, out batchSize))
                            {
                                configuration.BatchSize = batchSize;
                            }
                        }
                    }
                }
                return configuration;
            }
            catch
            {
                return new LogDatabaseUploaderConfiguration();
            }
        }

        /// <summary>
        /// Reads StatusProcessingMaximumThreads as an int and keeps the default when it is missing
        /// or unparsable. No range check happens here, so 0 or a negative number is passed on
        /// unchanged.
        /// </summary>
        private StatusFileWriterConfiguration GetStatusFileWriterConfiguration()
        {
            try
            {
                StatusFileWriterConfiguration configuration = new StatusFileWriterConfiguration();
                System.Configuration.Configuration exeConfiguration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                if (exeConfiguration != null)
                {
                    KeyValueConfigurationCollection settings = exeConfiguration.AppSettings.Settings;
                    if (settings != null && settings.AllKeys.Contains("StatusProcessingMaximumThreads"))
                    {
                        string configurationValue = ConfigurationManager.AppSettings["StatusProcessingMaximumThreads"];
                        int maximumThreads;
                        if (int.TryParse(configurationValue, out maximumThreads))
                        {
                            configuration.StatusProcessingMaximumThreads = maximumThreads;
                        }
                    }
                }
                return configuration;
            }
            catch
            {
                return new StatusFileWriterConfiguration();
            }
        }

        /// <summary>
        /// Reads two independent keys: a request-processing frequency in whole seconds, and an age
        /// in days stored as PurgeArchiveRecordsOlderThanDays even though the key name differs.
        /// </summary>
        private StatusRequestFileReaderConfiguration GetStatusRequestFileReaderConfiguration()
        {
            try
            {
                StatusRequestFileReaderConfiguration configuration = new StatusRequestFileReaderConfiguration();
                System.Configuration.Configuration exeConfiguration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                if (exeConfiguration != null)
                {
                    KeyValueConfigurationCollection settings = exeConfiguration.AppSettings.Settings;
                    if (settings != null)
                    {
                        if (settings.AllKeys.Contains("StatusRequestProcessingFrequencySeconds"))
                        {
                            string configurationValue = ConfigurationManager.AppSettings["StatusRequestProcessingFrequencySeconds"];
                            int frequencySeconds;
                            if (int.TryParse(configurationValue, out frequencySeconds))
                            {
                                configuration.StatusRequestProcessingFrequencySeconds = frequencySeconds;
                            }
                        }
                        if (settings.AllKeys.Contains("PurgeContentLogStatusArchiveRecordsAfterDays"))
                        {
                            string configurationValue = ConfigurationManager.AppSettings["PurgeContentLogStatusArchiveRecordsAfterDays"];
                            int purgeContentLogStatusArchiveRecordsAfterDays;
                            if (int.TryParse(configurationValue, out purgeContentLogStatusArchiveRecordsAfterDays))
                            {
                                configuration.PurgeArchiveRecordsOlderThanDays = purgeContentLogStatusArchiveRecordsAfterDays;
                            }
                        }
                    }
                }
                return configuration;
            }
            catch
            {
                return new StatusRequestFileReaderConfiguration();
            }
        }

        /// <summary>
        /// This frequency is in seconds, unlike the millisecond keys of the unpacker and uploaders:
        /// "30" gives a 30-second interval.
        /// </summary>
        private FolderCleanupConfiguration GetFolderCleanupConfiguration()
        {
            try
            {
                FolderCleanupConfiguration configuration = new FolderCleanupConfiguration();
                System.Configuration.Configuration exeConfiguration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                if (exeConfiguration != null)
                {
                    KeyValueConfigurationCollection settings = exeConfiguration.AppSettings.Settings;
                    if (settings != null && settings.AllKeys.Contains("FolderCleanupFrequencySeconds"))
                    {
                        string configurationValue = ConfigurationManager.AppSettings["FolderCleanupFrequencySeconds"];
                        int frequencySeconds;
                        if (int.TryParse(configurationValue, out frequencySeconds))
                        {
                            configuration.Frequency = TimeSpan.FromSeconds(frequencySeconds);
                        }
                    }
                }
                return configuration;
            }
            catch
            {
                return new FolderCleanupConfiguration();
            }
        }

        #region Public API

        /// <summary>
        /// Checks IsStarted once without the lock to fail fast, and again under the lock because
        /// another thread may have finished a start in between. The ref-flag form of Monitor.Enter
        /// lets the finally block release the lock only if it was actually taken.
        /// </summary>
        public void Startup()
        {
            if (IsStarted == true)
            {
                throw new InvalidOperationException("Already started.");
            }
            bool isLockAcquired = false;
            try
            {
                System.Threading.Monitor.Enter(_StartStopLock, ref isLockAcquired);
                if (IsStarted == true)
                {
                    throw new InvalidOperationException("Already started.");
                }

                // OnStartup throws on the first component that fails, so _IsStarted stays false;
                // before throwing it stops and releases the components it had already started.
                OnStartup();

                _IsStarted = true;
            }
            finally
            {
                if (isLockAcquired == true)
                {
                    System.Threading.Monitor.Exit(_StartStopLock);
                }
            }
        }

        /// <summary>
        /// Mirrors Startup. If OnShutdown throws, _IsStarted stays true and the exception reaches
        /// the caller.
        /// </summary>
        public void Shutdown()
        {
            if (IsStarted == false)
            {
                throw new InvalidOperationException("Already shutdown.");
            }

            bool isLockAcquired = false;
            try
            {
                System.Threading.Monitor.Enter(_StartStopLock, ref isLockAcquired);
                if (IsStarted == false)
                {
                    throw new InvalidOperationException("Already shutdown.");
                }

                OnShutdown();

                _IsStarted = false;
            }
            finally
            {
                if (isLockAcquired == true)
                {
                    System.Threading.Monitor.Exit(_StartStopLock);
                }
            }
        }

        /// <summary>
        /// Takes the lock before validating, so this call cannot interleave with a start, a stop or
        /// a fault recovery. An invalid configuration throws before anything changes. A valid one
        /// is stored even while the service is stopped and is used by the next Startup.
        /// </summary>
        public void UpdateConfiguration(ILogServerConfiguration logServerConfiguration)
        {
            bool isLockAcquired = false;
            try
            {
                System.Threading.Monitor.Enter(_StartStopLock, ref isLockAcquired);
                
                //Throws Exception if not valid.
                ValidateConfiguration(logServerConfiguration);

                _CurrentConfiguration = logServerConfiguration;

                //If service is started then restart service with new configuration.
                if (_IsStarted == true)
                {
                    // The new configuration is already stored. If OnStartup throws, the service
                    // stays stopped with that configuration. If OnShutdown throws, _IsStarted
                    // stays true and OnStartup is not attempted.
                    OnShutdown();
                    _IsStarted = false;
                    OnStartup();
                    _IsStarted = true;
                }
            }
            finally
            {
                if (isLockAcquired == true)
                {
                    System.Threading.Monitor.Exit(_StartStopLock);
                }
            }
        }

        #endregion

        #region Component Connectivity Monitoring

        /// <summary>
        /// Each of the nine Faulted handlers logs a fixed component label without looking at
        /// sender, then goes through the same full restart in OnComponentFaulted.
        /// </summary>
        private void _ContainerUnpackagerService_Faulted(object sender, EventArgs e)
        {
            _EventLogWriter.LogProcessingServiceComponentFault("ContainerUnpackagerService");
            OnComponentFaulted();
        }

        private void _FolderCleanupService_Faulted(object sender, EventArgs e)
        {
            _EventLogWriter.LogProcessingServiceComponentFault("FolderCleanupService");
            OnComponentFaulted();
        }

        private void _StorageSpaceWatcherService_Faulted(object sender, EventArgs e)
        {
            _EventLogWriter.LogProcessingServiceComponentFault("StorageSpaceWatcherService");
            OnComponentFaulted();
        }

        private void _NewDatabaseConnectionMonitor_Faulted(object sender, EventArgs e)
        {
            _EventLogWriter.LogProcessingServiceComponentFault("NewDatabaseConnectionMonitor");
            OnComponentFaulted();
        }

        private void _RetryDatabaseConnectionMonitor_Faulted(object sender, EventArgs e)
        {
            _EventLogWriter.LogProcessingServiceComponentFault("RetryDatabaseConnectionMonitor");
            OnComponentFaulted();
        }

        private void _RetryLogDatabaseUploader_Faulted(object sender, EventArgs e)
        {
            _EventLogWriter.LogProcessingServiceComponentFault("RetryLogDatabaseUploader");
            OnComponentFaulted();
        }

        private void _NewLogDatabaseUploader_Faulted(object sender, EventArgs e)
        {
            _EventLogWriter.LogProcessingServiceComponentFault("NewLogDatabaseUploader");
            OnComponentFaulted();
        }

        private void _StatusFileWriterService_Faulted(object sender, EventArgs e)
        {
            _EventLogWriter.LogProcessingServiceComponentFault("StatusFileWriterService");
            OnComponentFaulted();
        }

        private void _StatusRequestFileReaderService_Faulted(object sender, EventArgs e)
        {
            _EventLogWriter.LogProcessingServiceComponentFault("StatusRequestFileReaderService");
            OnComponentFaulted();
        }

        /// <summary>
        /// Restarts the whole set after any component fault. The unlocked check skips the work
        /// while stopped, for example for a fault raised during OnStartup. The locked check skips
        /// the restart if a Shutdown completed while this thread waited. A fault that waits behind
        /// another restart finds _IsStarted true afterwards and restarts again.
        /// </summary>
        private void OnComponentFaulted()
        {
            if (IsStarted == true)
            {
                bool isLockAcquired = false;
                try
                {
                    System.Threading.Monitor.Enter(_StartStopLock, ref isLockAcquired);
                    if (IsStarted == true)
                    {
                        _EventLogWriter.LogProcessingServiceStoppingDueToFault();
                        OnShutdown();
                        _IsStarted = false;
                        // Blocks this handler's thread for five seconds while still holding the
                        // lock, so Startup, Shutdown and UpdateConfiguration wait until the
                        // restart finishes.
                        Sleep(TimeSpan.FromSeconds(5));
                        _EventLogWriter.LogProcessingServiceStartingDueToFault();
                        // If this throws, the exception leaves the Faulted handler and the service
                        // is left reported as stopped.
                        OnStartup();
                        _IsStarted = true;
                    }
                }
                finally
                {
                    if (isLockAcquired == true)
                    {
                        System.Threading.Monitor.Exit(_StartStopLock);
                    }
                }
            }
        }

        /// <summary>
        /// Waits on an event that nothing ever sets, so Wait simply returns after the timeout and
        /// acts as a blocking delay on the calling thread.
        /// </summary>
        private void Sleep(TimeSpan sleepTime)
        {
            using (var manualResetEvent = new System.Threading.ManualResetEventSlim())
            {
                manualResetEvent.Wait(sleepTime);
            }
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Suppressing finalisation is harmless here because no finalizer is declared in this
        /// class. Dispose(true) does all the work.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Shuts the components down only on an explicit Dispose while started, and leaves
        /// _IsStarted as it is. If OnShutdown throws, the exception propagates before _IsDisposed
        /// is set, so the flag stays false.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_IsDisposed == false)
            {
                if (disposing == true && _IsStarted == true)
                {
                    OnShutdown();
                }

                _IsDisposed = true;
            }
        }

        #endregion

    }
}
