using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Resources;
using System.Security;
using Daltemex.Common.Diagnostics.EventLogging;

namespace Daltemex.Common.Diagnostics
{
    /// <summary>
    /// EventLogs are great diagnostics but they need to be utilized much more.  Initializing them is expensive,
    /// Window's CreateEventSource action is a relatively slow action (it makes several round trips to a d/c and back).
    /// This wrapper writes entries to the event log, using event ids looked up by area.
    /// </summary>
    public class EventLogWriter : IEventLogWriter
    {
        /// <summary>
        /// Flag is set during the class constructor.  If true, exceptions that occur writing to the event log should be ignored.  False, we
        /// allow all exceptions to surface.
        /// </summary>
        private readonly bool _IgnoreExceptions;

        /// <summary>
        /// False when Information entries are left out (EventLogWriter(logInformational: false)).
        /// </summary>
        private readonly bool _LogInformational = true;

        /// <summary>
        /// Resources that map each area name to its event log id.
        /// </summary>
        private static ResourceManager idResources;

        /// <summary>
        /// Event raised on every message writte to EventLog
        /// </summary>
        public event EventHandler<EventLogEventArgs> MessageWritten;

        /// <summary>
        /// Listeners are told only after EventLog.WriteEntry has returned, so a failed write never
        /// raises MessageWritten.
        /// </summary>
        private void OnMessageWritten(string source, string message, EventLogEntryType type)
        {
            if (MessageWritten != null)
                MessageWritten(this, new EventLogEventArgs(source, message, type));
        }


        #region Constructor(s)

        /// <summary>
        /// The default contructor ignores all exceptions that occur during a log operation (they are swallowed
        /// instead of escaping).  The default can be overridden by calling the alternative constructor with
        /// 'ignoreExceptions' set to false.
        /// </summary>
        public EventLogWriter()
            : this(true)
        {
        }

        /// <summary>
        /// The alternative contructor sets whether exceptions that occur writing to the event log are ignored.
        /// </summary>
        public EventLogWriter(bool ignoreExceptions)
        {
            //We utilize a resource file of custom event log numbers; each area name is looked up in it
            //to get the number (an integer stored as a string) to write with.
            idResources = EventLogIds.ResourceManager;
            // The private Write overload reads this flag to decide whether a failed write is
            // rethrown or dropped.
            _IgnoreExceptions = ignoreExceptions;
        }

        /// <summary>
        /// Sets whether exceptions are ignored and whether Information entries are written at all.
        /// </summary>
        public EventLogWriter(bool ignoreExceptions = true, bool logInformational = true)
            : this(ignoreExceptions)
        {
            _LogInformational = logInformational;
        }

        #endregion Constructor(s)

        #region WriteEntry overloads

        /// <summary>
        /// Writes an entry to the specified log source, using the event id of the given area.
        /// </summary>
        /// <param name="source">A valid string that represents a source name that MUST be registered prior to calling this overload</param>
        /// <param name="message">The message you wish to log</param>
        /// <param name="type">The type of message</param>
        /// <param name="area">The area whose Event log Event ID is used</param>
        public void Write(string source, string message, EventLogEntryType type, EventLogArea area)
        {
            try
            {
                // The area is turned into its id before writing; an area with no numeric entry in
                // EventLogIds is written with id 0.
                Write(source, message, type, GetEventLogId(area));
            }
            catch
            {
                if (!_IgnoreExceptions)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Writes an entry to the specified log source.  If the root WriteEntry fails, the exception is swallowed
        /// when exceptions are ignored and rethrown otherwise.
        /// </summary>
        /// <param name="source">A valid string that represents a source name that MUST be registered prior to calling this overload</param>
        /// <param name="message">The message you wish to log</param>
        /// <param name="type">The type of message</param>
        /// <param name="eventId">The Event log Event ID (must be in the 0-65,000) range</param>
        private void Write(string source, string message, EventLogEntryType type, int eventId)
        {
            if (!_LogInformational && type == EventLogEntryType.Information)
            {
                return;
            }
            try
            {
                EventLog.WriteEntry(source, message, type, eventId);
                // This runs only if WriteEntry did not throw.
                OnMessageWritten(source, message, type);
            }   
            catch (Exception e)
            {
                // With the default constructor the flag is true, so the failure is dropped and no
                // event is raised.
                if (!_IgnoreExceptions)
                {
                    // A bare throw keeps the original stack trace.
                    throw;
                }

            }
        }


        /// <summary>
        /// Registers the event source (if the source name already exists), it is first deleted.
        /// Learning from Microsoft.  When you create a new event source, you must register it.  The SAME event source should never
        /// be registered twice.
        /// </summary>
        /// <see cref="http://support.microsoft.com/kb/890162"/>.
        /// <param name="eventLogSource">The name of the event source to register.</param>
        /// <param name="logName">The name of the log the source writes to.</param>
        private bool RegisterEventSource(string eventLogSource, string logName)
        {
            // An existing registration is removed first, so the source is recreated against
            // logName even if it was bound to another log.
            if (EventLog.SourceExists(eventLogSource))
            {
                EventLog.DeleteEventSource(eventLogSource);
            }

            // Existence is checked again after the delete, so true means this call created the
            // source.
            if (!string.IsNullOrEmpty(eventLogSource) && !EventLog.SourceExists(eventLogSource))
            {
                EventLog.CreateEventSource(eventLogSource, logName);
                return true;
            }

            return false;
        }

        #endregion WriteEntry overloads

        /// <summary>
        /// Utility method to convert an enum to a int.
        /// </summary>
        /// <param name="value">The enum value (Area) to convert.</param>
        /// <returns>an integer representing the event log id</returns>
        public static int GetEventLogId(EventLogArea value)
        {
            // The converter yields the enum member name, which is the key in EventLogIds; for
            // example, a member named ServiceStart reads the ServiceStart entry.
            var converter = TypeDescriptor.GetConverter(typeof(EventLogArea));
            try
            {
                string memberName = converter.ConvertToString(value);
                if (!string.IsNullOrEmpty(memberName))
                {
                    // idResources is static and assigned only by the constructor, so before any
                    // EventLogWriter exists this throws and the method ends at the return of 0
                    // below.
                    var resourceValue = idResources.GetString(memberName);
                    int eventLogValue = 0;
                    // TryParse leaves 0 when the key is missing or its value is not an integer.
                    int.TryParse(resourceValue, out eventLogValue);

                    return eventLogValue;
                }
                return 2001;
            }
            catch (Exception e)
            {

            }

            // Any failure in conversion or lookup gives id 0.
            return 0;
        }
    }
}
