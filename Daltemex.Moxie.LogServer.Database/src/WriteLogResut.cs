namespace Daltemex.Moxie.LogServer.Database
{
    /// <summary>
    /// None is the default value and is never returned by TryWriteLogs.
    /// </summary>
    public enum WriteLogResut
    {
        None,
        Success,
        Fail,
        PartialSuccess,
        ConnectionFailed,//if we have failed to open the connection; there is no need to continue
        /// <summary>The name the log server's uploader (024) gives a write that failed as a whole.</summary>
        Failed = ConnectionFailed,
    }
}
