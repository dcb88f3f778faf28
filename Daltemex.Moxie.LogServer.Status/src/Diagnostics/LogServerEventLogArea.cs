using Daltemex.Common.Diagnostics;

namespace Daltemex.Moxie.LogServer.Status.Diagnostics
{
    /// <summary>
    /// Event-log areas of the status services; each value is that of the matching
    /// Daltemex.Common.Diagnostics.EventLogArea member, to which callers cast it.
    /// </summary>
    public enum LogServerEventLogArea
    {
        StatusRequestFileReaderService = EventLogArea.LogServerStatusRequestFileReaderServiceCriticalErrorEventLog,
    }
}
