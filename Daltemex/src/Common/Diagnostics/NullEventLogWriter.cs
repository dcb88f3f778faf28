using System;
using System.Diagnostics;
using Daltemex.Common.Diagnostics;

namespace Daltemex.Common.Diagnostics
{
    /// <summary>
    /// An event log writer that writes nothing to the event log; it only raises <see cref="MessageWritten"/>.
    /// </summary>
    public class NullEventLogWriter : IEventLogWriter
    {
        /// <summary>
        /// Event raised on every message writte to EventLog
        /// </summary>
        public event EventHandler<EventLogEventArgs> MessageWritten;

        /// <summary>
        /// This writer only raises the event, so listeners get the same notifications as from a
        /// successful real write.
        /// </summary>
        private void OnMessageWritten(string source, string message, EventLogEntryType type)
        {
            if (MessageWritten != null)
                MessageWritten(this, new EventLogEventArgs(source, message, type));
        }


        #region WriteEntry overloads

        /// <summary>
        /// Raises <see cref="MessageWritten"/> for the message without writing it anywhere.
        /// </summary>
        /// <param name="source">A source name</param>
        /// <param name="message">The message you wish to log</param>
        /// <param name="type">The type of message</param>
        /// <param name="area">The area of the message (not used)</param>
        public void Write(string source, string message, EventLogEntryType type, EventLogArea area)
        {
            // The area is ignored and id 0 passed. A null message throws here, while the int
            // overload hands null on to listeners.
            Write(source, message.ToString(), type, 0);
        }

        /// <summary>
        /// Raises <see cref="MessageWritten"/> for the message without writing it anywhere.
        /// </summary>
        /// <param name="source">A source name</param>
        /// <param name="message">The message you wish to log</param>
        /// <param name="type">The type of message</param>
        /// <param name="eventId">The Event log Event ID (not used)</param>
        public void Write(string source, string message, EventLogEntryType type, int eventId)
        {
            // Every call raises the event; nothing is written or thrown.
            OnMessageWritten(source, message, type);
        }


        /// <summary>
        /// Registers nothing.
        /// </summary>
        /// <param name="source">The name of the event source.</param>
        /// <param name="logName">The name of the log.</param>
        /// <returns>Always false.</returns>
        public bool RegisterEventSource(string source, string logName)
        {
            // No source is ever registered here.
            return false;
        }

        #endregion WriteEntry overloads
    }
}
