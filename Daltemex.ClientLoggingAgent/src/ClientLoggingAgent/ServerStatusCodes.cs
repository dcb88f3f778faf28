namespace Daltemex.ClientLoggingAgent
{
    /// <summary>
    /// The per-log status codes in the status file the log server sends back (one "guid,code" line
    /// a log): the numbers of the log server's content log statuses.
    /// </summary>
    public enum ServerStatusCodes
    {
        /// <summary>The log server does not know the log (its container did not arrive).</summary>
        Unknown = 0,
        /// <summary>The log server has unpacked the log and not yet stored it.</summary>
        UnknownLog = 1,
        /// <summary>The log is stored.</summary>
        Success = 2,
        /// <summary>The log is corrupt.</summary>
        Corrupt = 3,
        /// <summary>The log's container is corrupt (the line holds the container's guid).</summary>
        CorruptCont = 4,
        /// <summary>Writing the log failed on the log server; it is tried again there.</summary>
        DuplicateLog = 5,
        /// <summary>The log's container is not unpacked yet.</summary>
        DuplicateCont = 6,
    }
}
