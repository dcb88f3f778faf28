namespace Daltemex.Moxie.LogServer.Status.Database
{
    /// <summary>
    /// Values are stored and compared by name here. Inserting a member before the end renumbers the
    /// ones after it.
    /// </summary>
    public enum ContentLogStatus
    {
        LogFileNotFound, // In log viewer the log is not yet on the log server or never will be because the client logging agent never sent it.
        Unpackaged, // The client logging agent has packed it, but the log server since has sent it to the client logging agent.
        WrittenToPermanentStorage, // The log server has downloaded the file from the client logging agent and it is stored in the cache location.
        LogFileCorrupt, // The zip file is corrupt.
        ContainerFileCorrupt, // The container file is corrupt.
        ErrorWritingToPermanentStorage, // The log server tried to downloaded the file from the client logging agent and it happened to be corrupt.
        ContainerFileNotUnpacked, // The container file required by this file is not unpacked.

        // The names the log server's uploaders (024) give the same states: a log the unpacker has
        // just added (status 1) is New/OkToStore; a failed first write leaves it FirstAttempt; a
        // failed retry leaves it NextAttempt, corrupt; a written one is LogFileProcessed.
        New = Unpackaged,
        OkToStore = Unpackaged,
        FirstAttempt = ErrorWritingToPermanentStorage,
        NextAttempt = LogFileCorrupt,
        LogFileProcessed = WrittenToPermanentStorage,
    }
}
