/*
 * Carries the source, message text and System.Diagnostics entry type of one event-log record as
 * event data; the constructor sets all three values and other code can only read them.
 */
namespace Daltemex.Common.Diagnostics
{
    using System.Diagnostics;
    using System;

    public class EventLogEventArgs : EventArgs
    {
        public String Source
        {
            get;
            private set;
        }

        public String Message
        {
            get;
            private set;
        }

        public EventLogEntryType Type
        {
            get;
            private set;
        }

        public EventLogEventArgs(String source, String message, EventLogEntryType type)
        {
            this.Source = source;
            this.Message = message;
            this.Type = type;
        }

    }
}
