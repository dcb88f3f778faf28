using System.Diagnostics;

namespace Daltemex.Common.Diagnostics.EventLogging
{
    /// <summary>Writes the entries of one source to the Application event log.</summary>
    public class SimpleEventLog
    {
        public SimpleEventLog(string source)
        {
            Source = source;
        }

        public string Source { get; private set; }

        public void WriteEntry(string message, EventLogEntryType type, int eventId)
        {
            EventLog.WriteEntry(Source, message, type, eventId);
        }
    }
}
