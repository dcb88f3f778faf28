/*
 * Gives each subsystem's message class a fixed number and defines the contract for a writer that
 * logs a message with a source, a severity and one of those areas. The enum values run from 0
 * through 128 with no gap and no repeated value, so each number in that range maps to exactly one
 * name. Writers take the area alongside the System.Diagnostics entry type, so severity and
 * subsystem are chosen separately. Each write also raises a notification for observers.
 */
using System;
using System.Diagnostics;


namespace Daltemex.Common.Diagnostics
{
    /// <summary>
    /// Every area has an explicit number. New areas take the next free value, currently 129.
    /// </summary>
    public enum EventLogArea
    {
        /// <summary>
        /// None (0) means no specific area.
        /// </summary>
        None = 0,
        /// <summary>
        /// Every value is set explicitly, so moving or renaming a member keeps its number. Changing
        /// a number makes it mean a different area; for example, 5 is DataServerGenericError and 6
        /// is DataServerCommunicationError.
        /// </summary>
        AgentCommunicationChannelError = 1,
        AgentServiceExecuteError = 2,
        AgentServiceExecuteInfo = 3,
        DataServerGenericInfo = 4,
        DataServerGenericError = 5,
        DataServerCommunicationError = 6,
        DataServerDataPipeCommunicationInfo = 7,
        DataServerDataPipeCommunicationError = 8,
        DataServerDataPipeConnect = 9,
        DataServerDataPipeDisconnect = 10,
        DataServerHealthErrorSQLServer = 11,
        DataServerHealthInfoSQLServer = 12,
        DataServerHealthErrorFileCache = 13,
        DataServerHealthInfoFileCache = 14,
        DataServerHealthErrorImpersonation = 15,
        DataServerLicenseError = 16,
        DataServerLicenseInfo = 17,
        DataServerFilePacketizerError = 18,
        DataServerTransportError = 19,
        DataServerSQLError = 20,
        /// <summary>
        /// ServiceStart (21) and ServiceStop (22) are separate values from ServiceStartStop (128).
        /// Code that matches one of them does not match the other.
        /// </summary>
        ServiceStart = 21,
        ServiceStop = 22,
        FileStorageWatcherError = 23,
        FileStorageWatcherErrorDiskSpace = 24,
        FileStorageWatcherInfoDiskSpace = 25,
        ImportExportError = 26,
        LogServerInfo = 27,
        LogServerError = 28,
        LogServerCorruptContainer = 29,
        ZipUnZipInfo = 30,
        ZipUnZipError = 31,
        ContentLoggingInfo = 32,
        ContentLoggingError = 33,
        ContentLoggingWarning = 34,
        SyncServiceError = 35,
        SyncServiceInfo = 36,
        SyncServiceWarning = 37,
        ScriptEngineError = 38,
        ScriptEngineInfo = 39,
        ScriptEngineWarning = 40,
        RemoteDeployInfo = 41,
        /// <summary>
        /// Values 42 through 63 all name log server or log database uploader cases, with each
        /// member naming one specific failure.
        /// </summary>
        LogServerZipContainerUnpackagingCriticalError = 42,
        LogServerZipContainerUnpackagingSqlPermissionError = 43,
        LogServerZipContainerUnpackagingSqlError = 44,
        LogServerZipContainerUnpackagingError = 45,
        LogServerZipContainerUnpackagingErrorUnpackagingContainerFile = 46,
        LogServerZipContainerUnpackagingContainerCorrupt = 47,
        LogServerFolderCleanupCriticalError = 48,
        LogDatabaseUploaderStartError = 49,
        LogDatabaseUploaderStopError = 50,
        LogDatabaseUploaderCriticalErrorEventLog = 51,
        LogDatabaseUploaderTaskWaitFailed = 52,
        LogDatabaseUploaderStopFailed = 53,
        StartupLogServerServiceFailed = 54,
        LogServerConfigurationIsMissing = 55,
        LogServerStatusRepositoryConnectionFailed = 56,
        LogServerStatusFileWriterServiceCriticalErrorEventLog = 57,
        LogServerStatusRequestFileReaderServiceCriticalErrorEventLog = 58,
        LogServerLogFileReconciliationFileNameNotGuid = 59,
        LogServerLogFileReconciliationFileNameNotRelative =60,
        LogServerStatusDatabaseReconciliationWrittenToPermanentStorageStatusError = 61,
        LogServerStatusDatabaseReconciliationLogFileCorruptStatusError = 62,
        LogServerStatusDatabaseReconciliationBatchFailed = 63,
        /// <summary>
        /// InvalidPassPhrase (64) is the last member written one per line, so casting 64 to the
        /// enum yields this name.
        /// </summary>
        InvalidPassPhrase = 64,
        /// <summary>
        /// From here on, members share lines in groups, each group ending with a trailing comment.
        /// Anything added to such a line must go before the //, because the rest of the line is
        /// ignored. Numbering carries on from 65, straight after 64. Casting an int outside 0 to
        /// 128, such as 129, gives an unnamed value whose ToString is "129".
        /// </summary>
        DatabaseOperations = 65, DatabaseConnectionMonitoring = 66, DatabaseConnectionMonitoringError = 67, DatabaseConnectionMonitoringWarning = 68, LogServerDatabaseFound = 69, LogServerDatabaseNotFound = 70 // used by 050
        , ExceptionEvents = 71, Status_FileSystem = 72, Status = 73, ProblemEvents = 74, ConfigurationProblemEvents = 75, PermanentStorageProblemEvents = 76, ConfigurationValidationProblemEvents = 77, ReportingJob = 78, ReconciliationProblemEvents = 79, LOGSRV_FILE_RECONCILE_FOLDER = 80, LOGSRV_FILE_RECONCILE_FILE = 81, LOGSRV_FILE_RECONCILE_FILENAME = 82, LOGSRV_FILE_RECONCILE_RELATIVENAME = 83, Communication = 84 // used by 063
        , Boot = 85, Shutdown = 86, Critical = 87, Exceptions = 88, LogServerContainerProcessor = 89, LogServerContainerRepository = 90, LogServerContentProcessor = 91, ZipContainerUnpackaging = 92, ZipContainerUnpackagingFailures = 93, ZipContainerUnpackagingSql = 94, ZipContainerUnagingSqlPermission = 95, ZipContainerUnpackagingSqlPermissionCorrected = 96, ZipContainerUnpackingException = 97 // used by 061
        , DaltemexMoxieLogservice = 98, DaltemexMoxieLogserviceWarning = 99, DaltemexMoxieLogserviceError = 100, LogServer = 101, ContentLogControl = 102, ContentLoggingLogProcessingServiceStart = 103, ContentLoggingLogProcessingServiceStartError = 104, ContentLoggingLogProcessingComponentFault = 105, ContentLoggingDatabaseUploaderStartError = 106, ContentLoggingDatabaseUploaderStopError = 107, MoxieLogServerDatabaseUploaderDatabaseUpload = 108, MoxieLogServerDatabaseUploaderShutdownTaskWait = 109, MoxieLogServerDatabaseUploaderShutdown = 110 // used by 024
        , LogServerStart = 111, LogServerStop = 112 // used by 021
        , ClaService = 113, ClaServiceStart = 114, ClientLoggingAgent = 115, CommunicationLoggingClient = 116, ContentLogging = 117, Config = 118, IO = 119, Other = 120, LogServerConfig = 121, ServiceRegistry = 122, LoadConfigFromRegistry = 123 // used by 015
        , Core = 124 // used by 019
        , TimedRunManager = 125, ScriptEngine = 126, Service = 127, ServiceStartStop = 128 // used by 006, 064
    };

    /// <summary>
    /// The interface sets no rule for null or empty source or message strings, so each
    /// implementation decides how to handle them.
    /// </summary>
    public interface IEventLogWriter
    {
        /// <summary>
        /// Raised for each message written, so observers can mirror log output.
        /// </summary>
        event EventHandler<EventLogEventArgs> MessageWritten;
        /// <summary>
        /// type sets the event log severity; area classifies the message by subsystem.
        /// </summary>
        void Write(string source, string message, EventLogEntryType type, EventLogArea area);
    }
}
