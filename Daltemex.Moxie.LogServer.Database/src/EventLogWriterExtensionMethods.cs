using Daltemex.Common.Diagnostics;
using Daltemex.Moxie.LogServer.Database.Properties;
using System;

namespace Daltemex.Moxie.LogServer.Database
{
    /// <summary>
    /// Extension methods for logging various events.
    /// </summary>
    public static class EventLogWriterExtensionMethods
    {
        #region Database Connection Monitoring

        /// <summary>
        /// Logs an event that says that the Database Connection Monitor is starting.
        /// </summary>
        /// <param name="eventLogWriter">Event Log Writer to use.</param>
        public static void DatabaseConnectionMonitorStarting(this IEventLogWriter eventLogWriter)
        {
            // The null check sits outside the try, so a missing writer still throws even though
            // write failures are swallowed.
            if (eventLogWriter == null)
            {
                throw new System.ArgumentNullException("eventLogWriter");
            }

            // Failures while writing to the event log are swallowed, so a logging problem never
            // stops the monitor from starting.
            try
            {
                eventLogWriter.Write(
                    Resources.ApplicationName,
                    Resources.DatabaseConnectionMonitorStarting,
                    System.Diagnostics.EventLogEntryType.Information,
                    EventLogArea.DatabaseConnectionMonitoring);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Logs an event that says that the Database Connection Monitor has started.
        /// </summary>
        /// <param name="eventLogWriter">Event Log Writer to use.</param>
        public static void DatabaseConnectionMonitorStarted(this IEventLogWriter eventLogWriter)
        {
            // Thrown before the try, so a null writer is reported rather than silently ignored.
            if (eventLogWriter == null)
            {
                throw new System.ArgumentNullException("eventLogWriter");
            }

            // Any write failure is discarded; this call never throws once the writer is non-null.
            try
            {
                eventLogWriter.Write(
                    Resources.ApplicationName,
                    Resources.DatabaseConnectionMonitorStarted,
                    System.Diagnostics.EventLogEntryType.Information,
                    EventLogArea.DatabaseConnectionMonitoring);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Logs an event that says that the Database Connection Monitor could not start.
        /// </summary>
        /// <param name="eventLogWriter">Event Log Writer to use.</param>
        /// <param name="exceptionName">Type name of the exception that caused the error being logged.</param>
        /// <param name="exceptionMessage">Message of the exception that caused the error being logged.</param>
        public static void DatabaseConnectionMonitorStartError(this IEventLogWriter eventLogWriter, string exceptionName, string exceptionMessage)
        {
            // The argument check stays outside the try so a null writer reaches the caller.
            if (eventLogWriter == null)
            {
                throw new System.ArgumentNullException("eventLogWriter");
            }

            // The formatting is inside the try, so a resource string whose placeholders do not
            // match the two arguments is swallowed along with write failures.
            try
            {
                // Invariant culture keeps the text the same whatever the server's regional
                // settings; the resource expects the exception type name first, then its message.
                string text =
                    string.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        Resources.DatabaseConnectionMonitorStartError,
                        exceptionName,
                        exceptionMessage);

                // Logged in the error area rather than the normal monitoring area, so start
                // failures can be filtered apart from status messages.
                eventLogWriter.Write(
                    Resources.ApplicationName,
                    text,
                    System.Diagnostics.EventLogEntryType.Error,
                    EventLogArea.DatabaseConnectionMonitoringError);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Logs an event that says that the Database Connection Monitor is stopping.
        /// </summary>
        /// <param name="eventLogWriter">Event Log Writer to use.</param>
        public static void DatabaseConnectionMonitorStopping(this IEventLogWriter eventLogWriter)
        {
            // Same rule as the other helpers: a null writer throws, everything after it is
            // swallowed.
            if (eventLogWriter == null)
            {
                throw new System.ArgumentNullException("eventLogWriter");
            }

            // A failed write here must not interrupt stopping the monitor.
            try
            {
                eventLogWriter.Write(
                    Resources.ApplicationName,
                    Resources.DatabaseConnectionMonitorStopping,
                    System.Diagnostics.EventLogEntryType.Information,
                    EventLogArea.DatabaseConnectionMonitoring);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Logs an event that says a timeout occurred waiting for the Database Connection Monitor to shut down.
        /// </summary>
        /// <param name="eventLogWriter">Event Log Writer to use.</param>
        public static void DatabaseConnectionMonitorStopTaskWaitTimeout(this IEventLogWriter eventLogWriter)
        {
            // A null writer throws ArgumentNullException before any logging is tried.
            if (eventLogWriter == null)
            {
                throw new System.ArgumentNullException("eventLogWriter");
            }

            // Written as a Warning in its own area, because the monitor still finishes stopping
            // after the wait runs out.
            try
            {
                eventLogWriter.Write(
                    Resources.ApplicationName,
                    Resources.DatabaseConnectionMonitorStopTaskWaitTimeout,
                    System.Diagnostics.EventLogEntryType.Warning,
                    EventLogArea.DatabaseConnectionMonitoringWarning);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Logs an event that says that the Database Connection Monitor has stopped.
        /// </summary>
        /// <param name="eventLogWriter">Event Log Writer to use.</param>
        public static void DatabaseConnectionMonitorStopped(this IEventLogWriter eventLogWriter)
        {
            // Only the null check can throw from this method.
            if (eventLogWriter == null)
            {
                throw new System.ArgumentNullException("eventLogWriter");
            }

            // Write failures are discarded so the stop sequence can still complete.
            try
            {
                eventLogWriter.Write(
                        Resources.ApplicationName,
                        Resources.DatabaseConnectionMonitorStopped,
                        System.Diagnostics.EventLogEntryType.Information,
                        EventLogArea.DatabaseConnectionMonitoring);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Logs an event that says that the Database Connection Monitor could not stop.
        /// </summary>
        /// <param name="eventLogWriter">Event Log Writer to use.</param>
        /// <param name="exceptionName">Type name of the exception that caused the error being logged.</param>
        /// <param name="exceptionMessage">Message of the exception that caused the error being logged.</param>
        public static void DatabaseConnectionMonitorStopError(this IEventLogWriter eventLogWriter, string exceptionName, string exceptionMessage)
        {
            // The null check is kept outside the try so the caller sees a missing writer.
            if (eventLogWriter == null)
            {
                throw new System.ArgumentNullException("eventLogWriter");
            }

            // Formatting and writing share one try, so a failure in either is swallowed.
            try
            {
                // Invariant culture; the resource takes the exception type name as the first
                // argument and its message as the second.
                string text =
                    string.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        Resources.DatabaseConnectionMonitorStopError,
                        exceptionName,
                        exceptionMessage);

                eventLogWriter.Write(
                    Resources.ApplicationName,
                    text,
                    System.Diagnostics.EventLogEntryType.Error,
                    EventLogArea.DatabaseConnectionMonitoringError);
            }
            catch
            {
            }
        }
        #endregion Database Connection Monitoring
    }
}
