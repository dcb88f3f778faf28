namespace Daltemex.Moxie.LogServer.Status.Diagnostics
{
    /// <summary>
    /// Event ids of the status trace sources (LogServerStatusTraceSources).
    /// </summary>
    public enum LogServerStatusTraceEventId
    {
        General = 0,
    }
}
