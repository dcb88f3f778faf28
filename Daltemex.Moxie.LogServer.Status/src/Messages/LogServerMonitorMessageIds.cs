namespace Daltemex.Moxie.LogServer.Status.Messages
{
    /// <summary>
    /// Message ids the log server passes to LogServerPerformanceCounter.SendMessageToMonitor.
    /// </summary>
    public static class LogServerMonitorMessageIds
    {
        /// <summary>
        /// A plain status line for the monitor's message list; the id the other senders pass as 0
        /// (the pipe's status message).
        /// </summary>
        public const int GeneralMessage = 0;
    }
}
