/*
 * Names each counter the log server can count, and the counter class keys each one by the member's
 * name. The numbers follow the category the counter is routed to: 1xxx Containers, 2xxx Logs, 3xxx
 * to 5xxx Database, 6xxx LogProcessing, 7xxx Status and 8xxx StatusRequest.
 */
namespace Daltemex.Moxie.LogServer.PerformanceCounters
{
    public enum PerfCounterName
    {
        /// <summary>
        /// None has no case in the counter switch, so increasing it changes nothing.
        /// </summary>
        None = 0,

        ContainerReceived = 1001,
        ContainerProcessed = 1002,
        ContainerCorrupt = 1003,
        ContainerUnpackagingTime = 1004,
        ContainerIOException = 1005,
        ContainerUnpackageEvents = 1006,
        ContainersConverted = 1007,
        MscuDecompressErrorsPerSec = 1008,
        MscuDecompressFilesErrorsPerSec = 1009,
        NumberOfUploadedContainers = 1010,

        LogUnpacked = 2001,
        LogCorrupt = 2002,
        FilesConverted = 2003,

        /// <summary>
        /// The 3xxx, 4xxx and 5xxx groups all go to the one Database category.
        /// </summary>
        DatabaseConnectionStage1Success = 3001,
        DatabaseConnectionStage1Failure = 3002,
        DatabaseConnectionStatusSuccess = 3003,
        DatabaseConnectionStatusFailure = 3004,

        DatabaseStatusTransactionDeadlock = 3005,
        DatabaseStatusTransactionDeadlockRetry = 3006,
        DatabaseStatusTransactionDeadlockCancel = 3007,
        DatabaseConnectionFailed = 3008,
        NumberOfSuccessfulConnectionsToMSSQLServer = 3009,
        NumberOfFailedConnectionsToMSSQLServer = 3010,
        TimeToBulkCopyInTicks = 3011,
        SendStatusDatabaseConnectSucceeded = 3012,
        SendStatusDatabaseConnectFailed = 3013,
        SendStatusDatabaseDeadlock = 3014,
        SendStatusDatabaseDeadlockFailure = 3015,
        SendStatusDatabaseDeadlockRetry = 3016,
        StatusInsertionFails = 3017,

        /// <summary>
        /// The processing counters, and the 5xxx retry counters below, mirror each other member for
        /// member.
        /// </summary>
        DatabaseProcessingCycles = 4001,
        DatabaseRecordsToProcess = 4002,
        DatabaseLogsSuccessful = 4003,
        DatabaseLogsFailed = 4004,
        DatabaseProcessingTime = 4005,

        DatabaseProcessingCyclesRetry = 5001,
        DatabaseRecordsToProcessRetry = 5002,
        DatabaseLogsSuccessfulRetry = 5003,
        DatabaseLogsFailedRetry = 5004,
        DatabaseProcessingTimeRetry = 5005,

        LogProcessingHashTime = 6001,
        LogProcessingHashesComputed = 6002,
        /// <summary>
        /// Gaps inside a group, such as from 6002 to 6011, leave numbers unused. The counter class
        /// uses only the members' names, so the gaps do not affect counting.
        /// </summary>
        LogProcessingFileReadSuccess = 6011,
        LogProcessingFileReadFail = 6012,
        LogProcessingFileReadTime = 6013,
        LogProcessingFileReadContentsTime = 6014, //containerunpackaging time
        LogProcessingFileParseXmlTime = 6015, //describingtime
        LogProcessingFileDeserializeTime = 6016, //deserializationtime
        LogProcessingGetStatusRecordsTime = 6021,
        LogProcessingWriteLogsTime = 6031,
        LogProcessingCleanupTime = 6041,
        LogProcessingFlatteningTime = 6051,
        LogProcessingFlattenedLogs = 6052,
        LogProcessingDataTableGenerationTime = 6061,
        LogProcessingDataTableRecords = 6062,
        LogProcessingDatabaseBulkInsertTime = 6071,
        LogProcessingDatabaseSerialInsertTime = 6081,
        Hashes = 6091,
        TicksHashing = 6092,
        SerialFlatContentLogFactory_TotalTicksToFlattenLogs = 6093,
        SerialFlatContentLogFactory_TotalNumberOfContentLogsFlattened = 6094,
        FlatContentLogDataTableFactory_TotalTicksToCreateDataTable = 6095,
        FlatContentLogDataTableFactory_TotalNumberOfContentLogsConvertedToData = 6096,
        LogServerXmlFileLoadTotalTime = 6097,
        LogServerXmlDeserializationTotalTime = 6098,
        LogServerLogFileReaderTotalTime = 6099,
        LogSvrReconcileContentLogXMLParseTime = 6100,
        LogSvrReconcileContentLogExtractFieldsTime = 6101,
        LogSvrReconcileContentLogTime = 6102,

        /// <summary>
        /// StatusFileAlreadyExist has no case in the switch and is never registered, so increases
        /// of it are ignored. StatusFileAlreadyExists at 7021 is the member that is counted.
        /// </summary>
        StatusFileAlreadyExist = 7000,
        StatusFilesTotal = 7001,
        StatusFilesSucceeded = 7002,
        StatusFilesFailed = 7003,
        StatusFileWriteTime = 7004,
        StatusRecordsWritten = 7005,
        StatusRecordsDeleted = 7011,
        StatusRecordDeleteTime = 7012,
        StatusFileAlreadyExists = 7021,
        StatusFileCreateAttempts = 7022,
        StatusFileCreateFailures = 7023,
        StatusFileCreateSuccesses = 7024,
        StatusFileLastWriteTime = 7025,
        StatusFileRecordsDeleted = 7026,
        StatusFileRecordsWritten = 7027,
        StatusFileSumTimeOfDbQueryAndDeletes = 7028,

        /// <summary>
        /// The StatusRequest group, including the average counter and its base, is routed to the
        /// StatusRequest category.
        /// </summary>
        StatusRequestProcessingTotal = 8001,
        StatusRequestProcessingSucceeded = 8002,
        StatusRequestProcessingFailed = 8003,
        StatusRequestProcessingTime = 8004,
        AverageStatusRequestFileProcessingTime = 8005,
        AverageStatusRequestFileProcessingTimeBase = 8006,
        FilesCsvProcessed = 8007,
        InternalErrorsCsvProcessing = 8008,
    }
}
