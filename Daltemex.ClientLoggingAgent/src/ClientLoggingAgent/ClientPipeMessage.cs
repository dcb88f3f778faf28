namespace Daltemex.ClientLoggingAgent
{
    /// <summary>
    /// The requests the agent's monitor sends over the pipe, and the keys of their answers:
    /// the numbers of the agent's ServerPipeMessage requests.
    /// </summary>
    public enum ClientPipeMessage
    {
        /// <summary>Asks for the running statistics (ServerPipeMessage.RunningStats).</summary>
        RequestGeneralStats = ServerPipeMessage.RunningStats,
        /// <summary>The answer: "key|value" pairs of the statistics.</summary>
        GeneralStats = ServerPipeMessage.RunningStats,
        /// <summary>The pair of the answer that holds the service's start time.</summary>
        SystemTime = ServerPipeMessage.RunningStats,
        /// <summary>Asks for the configuration (ServerPipeMessage.ConfigRequest).</summary>
        RequestConfiguration = ServerPipeMessage.ConfigRequest,
    }
}
