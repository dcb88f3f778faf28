/*
 * Sends event log entries through a shared, replaceable IEventLogWriter, always under the log
 * server's event source name.
 */
using System.Diagnostics;
using Daltemex.Common.Diagnostics;
using Daltemex.Moxie.LogServer;
using Daltemex.Moxie.LogServer.Properties;

namespace Daltemex.Moxie.LogServer
{
    /// <summary>
    /// This event log is singleton instance
    /// </summary>
    internal static class EventLogWrapper
    {
        private static IEventLogWriter _Writer;

        public static IEventLogWriter Writer
        {
            get
            {
                // The default writer is created lazily on first access. Setting the property to
                // null makes the next read create a new default writer.
                if (_Writer == null)
                {
                    _Writer = new EventLogWriter();
                }
                return _Writer;
            }
            set
            {
                _Writer = value;
            }
        }

        public static void WriteEntry(string message, EventLogEntryType logEntryType, EventLogArea area)
        {
            WriteEntryInternal(message, logEntryType, area);
        }

        private static void WriteEntryInternal(string message, EventLogEntryType logEntryType, EventLogArea area)
        {
            // The caller chooses the entry type and area, while the source name is fixed.
            Writer.Write(Resources.LogServerEventLogSourceName, message, logEntryType, area);
        }
    }
}
