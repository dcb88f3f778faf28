namespace Daltemex.Moxie.ContentLogging.Configuration.Repository
{
    /// <summary>
    /// Log server repository state
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(LocalizedConverter))]
    internal enum LogServerRepositoryState
    {
        /// <summary>
        /// none.
        /// </summary>
        None,

        /// <summary>
        /// The retrieve current log server configuration state.
        /// </summary>
        RetrieveCurrentLogServerConfiguration,

        /// <summary>
        /// The log server configuration retrieval complete state.
        /// </summary>
        LogServerConfigurationRetrievalComplete,

        /// <summary>
        /// The update configuration state.
        /// </summary>
        UpdateConfigurationToLogServer,

        /// <summary>
        /// The update configuration complete.
        /// </summary>
        UpdateConfigurationComplete = 99,

        /// <summary>
        /// The log server connection established state.
        /// </summary>
        LogServerConnectionEstablished = 5,

        /// <summary>
        /// The log server connection lost state.
        /// </summary>
        LogServerConnectionLost,

        /// <summary>
        /// The log server connection waiting state.
        /// </summary>
        LogServerConnectionWaiting,

        /// <summary>
        /// The retrieve current log server configuration state, asking the log server to stop processing logs
        /// (the log server's ConfigRequestWithStopProcessing).
        /// </summary>
        GetLogServerStateAndShutdownLogProcessing = 10,
    }
}
