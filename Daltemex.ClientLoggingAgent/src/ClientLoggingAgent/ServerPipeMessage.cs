namespace Daltemex.ClientLoggingAgent {
    /// <summary>
    /// Messages communicated through client/server pipe
    /// </summary>
    public enum ServerPipeMessage {
        /// <summary>
        /// The status message
        /// </summary>
        StatusMessage,
        /// <summary>
        /// The configuration update
        /// </summary>
        ConfigurationUpdate,
        /// <summary>
        /// The running stats
        /// </summary>
        RunningStats,
        /// <summary>
        /// The configuration request
        /// </summary>
        ConfigRequest,
        /// <summary>
        /// The containers sent
        /// </summary>
        ContainersSent,
        /// <summary>
        /// The logs processed
        /// </summary>
        LogsProcessed,
        /// <summary>
        /// The logs corrupt
        /// </summary>
        LogsCorrupt,
        /// <summary>
        /// The logs successful
        /// </summary>
        LogsSuccessful,
        /// <summary>
        /// The containers corrupt
        /// </summary>
        ContainersCorrupt,
        /// <summary>
        /// The status requests
        /// </summary>
        StatusRequests,
        /// <summary>
        /// The status requests failed
        /// </summary>
        StatusRequestsFailed,
        /// <summary>
        /// The container requests failed
        /// </summary>
        ContainerRequestsFailed,
        /// <summary>
        /// The configuration status
        /// </summary>
        ConfigStatus,
        /// <summary>
        /// The start time
        /// </summary>
        StartTime,
        /// <summary>
        /// Logs on file system counts updated
        /// (ie: they were placed there from LogCleaning Service)
        /// </summary>
        LogsOnFileSystem,
        /// <summary>
        /// The upload frequency
        /// </summary>
        UploadFrequency,
        /// <summary>
        /// Logs moved back to log root folder
        /// </summary>
        LogsProcessedOnFileSystem,
        /// <summary>
        /// The status frequency
        /// </summary>
        StatusFrequency,
        /// <summary>
        /// The service's start time, sent with each upload cycle
        /// </summary>
        ServiceStartTime = StartTime,

        // The names the agent's monitor gives the same messages.
        InformationMessage = StatusMessage,
        Configuration = ConfigRequest,
        LogWritten = LogsProcessed,
        LogsWritten = LogsSuccessful,
        CorruptLogs = LogsCorrupt,
        CorruptContainers = ContainersCorrupt,
        FailedContainers = ContainerRequestsFailed,
        FailedStatus = StatusRequestsFailed,
        StatusRequestFrequency = StatusFrequency,
        UploadContainerFrequency = UploadFrequency,
        ResponseContactTime = StartTime,
    }
}
