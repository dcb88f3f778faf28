using Daltemex.Common.Diagnostics;
using Daltemex.Moxie.LogServer.Status.Properties;
using System;
using System.Diagnostics;
using System.Globalization;


namespace Daltemex.Moxie.LogServer.Status.FileSystem
{
    /// <summary>
    /// Class containing extension methods for the StatusFileWriter class.
    /// </summary>
    public static class StatusFileWriterEventLogWriterExtensions
    {
        /// <summary>
        /// Write a log entry to the event log and note that a temp status file has been deleted.
        /// </summary>
        /// <param name="eventLogWriter">Event Log Writer instance.</param>
        /// <param name="tempStatusFilePath">The path to the temp status file.</param>
        /// <param name="forest">Forest name</param>
        /// <param name="domain">Domain name</param>
        /// <param name="computerName">The name of the computer initiating the request.</param>
        public static void StatusFileWriterDeletedTempNonCompressedStatusFile(this IEventLogWriter eventLogWriter, string tempStatusFilePath, string forest, string domain, string computerName)
        {
            // The null check sits outside the try so a missing writer still surfaces to the caller
            // as ArgumentNullException; every other failure in these methods is swallowed.
            if (eventLogWriter == null)
            {
                throw new ArgumentNullException("eventLogWriter");
            }

            // Formatting and writing share one try so that a format string whose placeholders do
            // not match the four arguments fails silently here instead of interrupting the file
            // operation being reported.
            try
            {
                // Arguments fill placeholders 0 to 3 in the order path, forest, domain, computer;
                // the resource text must use that order. Null arguments format as empty text.
                var logMessage = string.Format(CultureInfo.InvariantCulture, Resources.StatusFileWriterDeletedTempNonCompressedStatusFile,
                     tempStatusFilePath, forest, domain, computerName);

                eventLogWriter.Write(Resources.ApplicationName,
                          logMessage,
                          EventLogEntryType.Warning,
                          EventLogArea.Status_FileSystem);
            }
            catch
            {
                // Logging is best effort: any exception from formatting or from the event log,
                // such as a full or inaccessible log, is dropped so the status file work can
                // continue.
                ;
            }
        }


        /// <summary>
        /// Write a log entry to the event log and note that a temp compressed status file has been deleted.
        /// </summary>
        /// <param name="eventLogWriter">Event Log Writer instance.</param>
        /// <param name="tempCompressedStatusFilePath">The path to the temp compressed status file.</param>
        /// <param name="forest">Forest name</param>
        /// <param name="domain">Domain name</param>
        /// <param name="computerName">The name of the computer initiating the request.</param>
        public static void StatusFileWriterDeletedTempCompressedStatusFile(this IEventLogWriter eventLogWriter, string tempCompressedStatusFilePath, string forest, string domain, string computerName)
        {
            if (eventLogWriter == null)
            {
                throw new ArgumentNullException("eventLogWriter");
            }

            try
            {
                // Same argument order as the non-compressed variant: temp compressed path, forest,
                // domain, computer, as placeholders 0 to 3.
                var logMessage = string.Format(CultureInfo.InvariantCulture, Resources.StatusFileWriterDeletedTempCompressedStatusFile,
                     tempCompressedStatusFilePath, forest, domain, computerName);

                eventLogWriter.Write(Resources.ApplicationName,
                          logMessage,
                          EventLogEntryType.Warning,
                          EventLogArea.Status_FileSystem);
            }
            catch
            {
                ;
            }
        }


        /// <summary>
        /// Write a log entry to the event log and note that a compressed status file has been completed.
        /// </summary>
        /// <param name="eventLogWriter">Event Log Writer instance.</param>
        /// <param name="statusFilePath">The path to the status file.</param>
        /// <param name="forest">Forest name</param>
        /// <param name="domain">Domain name</param>
        /// <param name="computerName">The name of the computer initiating the request.</param>
        public static void StatusFileWriterCompressedCompletedStatusFile(this IEventLogWriter eventLogWriter, string statusFilePath, string forest, string domain, string computerName)
        {
            if (eventLogWriter == null)
            {
                throw new ArgumentNullException("eventLogWriter");
            }

            try
            {
                // Although this reports a completed file, it is written as a Warning under
                // Status_FileSystem like the delete entries, so filters on entry type will show it
                // alongside them.
                var logMessage = string.Format(CultureInfo.InvariantCulture, Resources.StatusFileWriterCompressedCompletedStatusFile,
                     statusFilePath, forest, domain, computerName);

                eventLogWriter.Write(Resources.ApplicationName,
                          logMessage,
                          EventLogEntryType.Warning,
                          EventLogArea.Status_FileSystem);
            }
            catch
            {
                ;
            }
        }


        /// <summary>
        /// Write a log entry to the event log that deleting the completed non-compressed status file failed.
        /// </summary>
        /// <param name="eventLogWriter">Event Log Writer instance.</param>
        /// <param name="statusFilePath">The path to the status file.</param>
        /// <param name="exceptionName">Name of the exception that was thrown.</param>
        /// <param name="exceptionMessage">Error message of the exception that was thrown.</param>
        public static void StatusFileWriterErrorDeletingNonCompressedStatusFile(this IEventLogWriter eventLogWriter, string statusFilePath, string exceptionName, string exceptionMessage)
        {
            if (eventLogWriter == null)
            {
                throw new ArgumentNullException("eventLogWriter");
            }

            try
            {
                // Takes only three values, path, exception name and message, as placeholders 0 to
                // 2; there is no forest, domain or computer in this entry.
                var logMessage = string.Format(CultureInfo.InvariantCulture, Resources.StatusFileWriterErrorDeletingNonCompressedStatusFile,
                                statusFilePath, exceptionName, exceptionMessage);

                eventLogWriter.Write(Resources.ApplicationName,
                          logMessage,
                          EventLogEntryType.Warning,
                          EventLogArea.Status_FileSystem);
            }
            catch
            {
                ;
            }
        }


        /// <summary>
        /// Write a log entry to the event log that renaming the temp compressed status file failed.
        /// </summary>
        /// <param name="eventLogWriter">Event Log Writer instance.</param>
        /// <param name="tempCompressedStatusFilePath">The path to the temp compressed status file.</param>
        /// <param name="compressedStatusFilePath">The path to the compressed status file.</param>
        /// <param name="exceptionName">Name of the exception that was thrown.</param>
        /// <param name="exceptionMessage">Error message of the exception that was thrown.</param>
        public static void StatusFileWriterErrorRenamingTempCompressedStatusFile(this IEventLogWriter eventLogWriter, string tempCompressedStatusFilePath, string compressedStatusFilePath, string exceptionName, string exceptionMessage)
        {
            if (eventLogWriter == null)
            {
                throw new ArgumentNullException("eventLogWriter");
            }

            try
            {
                // Four values in the order temp path, target path, exception name, exception
                // message; a resource string expecting a different count throws FormatException,
                // which the catch below hides.
                var logMessage = string.Format(CultureInfo.InvariantCulture, Resources.StatusFileWriterErrorRenamingTempCompressedStatusFile,
                                tempCompressedStatusFilePath, compressedStatusFilePath, exceptionName, exceptionMessage);

                eventLogWriter.Write(Resources.ApplicationName,
                          logMessage,
                          EventLogEntryType.Warning,
                          EventLogArea.Status_FileSystem);
            }
            catch
            {
                ;
            }
        }


        /// <summary>
        /// Write a log entry that there was an exception deleting the requested content log statuses for a reset.
        /// </summary>
        /// <param name="eventLogWriter">Event Log Writer instance.</param>
        /// <param name="forest">Forest name</param>
        /// <param name="domain">Domain name</param>
        /// <param name="computerName">The name of the computer initiating the request.</param>
        /// <param name="exceptionName">Name of the exception</param>
        /// <param name="exceptionMessage">Message of the exception</param>
        public static void StatusFileWriterErrorDeletingRequestedContentLogStatuses(this IEventLogWriter eventLogWriter, string forest, string domain, string computerName, string exceptionName, string exceptionMessage)
        {
            if (eventLogWriter == null)
            {
                throw new ArgumentNullException("eventLogWriter");
            }

            try
            {
                // The reset error entries all pass five values as placeholders 0 to 4: forest,
                // domain, computer, exception name, exception message.
                var logMessage = string.Format(CultureInfo.InvariantCulture, Resources.StatusFileWriterErrorDeletingRequestedContentLogStatuses,
                     forest, domain, computerName, exceptionName, exceptionMessage);

                eventLogWriter.Write(Resources.ApplicationName,
                          logMessage,
                          EventLogEntryType.Warning,
                          EventLogArea.Status_FileSystem);
            }
            catch
            {
                ;
            }
        }


        /// <summary>
        /// Write a log entry that there was an exception deleting all of the container statuses for a reset.
        /// </summary>
        /// <param name="eventLogWriter">Event Log Writer instance.</param>
        /// <param name="forest">Forest name</param>
        /// <param name="domain">Domain name</param>
        /// <param name="computerName">The name of the computer initiating the request.</param>
        /// <param name="exceptionName">Name of the exception</param>
        /// <param name="exceptionMessage">Message of the exception</param>
        public static void StatusFileWriterErrorDeletingContainerStatuses(this IEventLogWriter eventLogWriter, string forest, string domain, string computerName, string exceptionName, string exceptionMessage)
        {
            if (eventLogWriter == null)
            {
                throw new ArgumentNullException("eventLogWriter");
            }

            try
            {
                // Same five-value layout as the other reset errors, so the three reset resources
                // can share one placeholder order.
                var logMessage = string.Format(CultureInfo.InvariantCulture, Resources.StatusFileWriterErrorDeletingContainerStatuses,
                    forest, domain, computerName, exceptionName, exceptionMessage);

                eventLogWriter.Write(Resources.ApplicationName,
                          logMessage,
                          EventLogEntryType.Warning,
                          EventLogArea.Status_FileSystem);
            }
            catch
            {
                ;
            }
        }


        /// <summary>
        /// Write a log entry that there was an exception deleting all of the content log statuses for a reset.
        /// </summary>
        /// <param name="eventLogWriter">Event Log Writer instance.</param>
        /// <param name="forest">Forest name</param>
        /// <param name="domain">Domain name</param>
        /// <param name="computerName">The name of the computer initiating the request.</param>
        /// <param name="exceptionName">Name of the exception</param>
        /// <param name="exceptionMessage">Message of the exception</param>
        public static void StatusFileWriterErrorDeletingContentLogStatuses(this IEventLogWriter eventLogWriter, string forest, string domain, string computerName, string exceptionName, string exceptionMessage)
        {
            if (eventLogWriter == null)
            {
                throw new ArgumentNullException("eventLogWriter");
            }

            try
            {
                // Same five-value layout as the other reset errors.
                var logMessage = string.Format(CultureInfo.InvariantCulture, Resources.StatusFileWriterErrorDeletingContentLogStatuses,
                    forest, domain, computerName, exceptionName, exceptionMessage);

                eventLogWriter.Write(Resources.ApplicationName,
                          logMessage,
                          EventLogEntryType.Warning,
                          EventLogArea.Status_FileSystem);
            }
            catch
            {
                ;
            }
        }


        /// <summary>
        /// Write a log entry that there was an exception writing a status file.
        /// </summary>
        /// <param name="eventLogWriter">Event Log Writer instance.</param>
        /// <param name="forest">Forest name</param>
        /// <param name="domain">Domain name</param>
        /// <param name="computerName">The name of the computer initiating the request.</param>
        /// <param name="exceptionName">Name of the exception</param>
        /// <param name="exceptionMessage">Message of the exception</param>
        public static void StatusFileWriterErrorWritingStatusFile(this IEventLogWriter eventLogWriter, string forest, string domain, string computerName, string exceptionName, string exceptionMessage)
        {
            if (eventLogWriter == null)
            {
                throw new ArgumentNullException("eventLogWriter");
            }

            try
            {
                // Write failures reuse the reset error layout of forest, domain, computer,
                // exception name and message.
                var logMessage = string.Format(CultureInfo.InvariantCulture, Resources.StatusFileWriterErrorWritingStatusFile,
                    forest, domain, computerName, exceptionName, exceptionMessage);

                eventLogWriter.Write(Resources.ApplicationName,
                          logMessage,
                          EventLogEntryType.Warning,
                          EventLogArea.Status_FileSystem);
            }
            catch
            {
                ;
            }
        }


        /// <summary>
        /// Write a log entry that the status file writer service is starting.
        /// </summary>
        /// <param name="eventLogWriter">Event Log Writer instance.</param>
        public static void StatusFileWriterServiceStarting(this IEventLogWriter eventLogWriter)
        {
            if (eventLogWriter == null)
            {
                throw new ArgumentNullException("eventLogWriter");
            }

            // The service lifecycle entries pass the resource text unformatted, so braces in these
            // strings are written literally and cannot cause a format error.
            try
            {
                // Lifecycle entries use the Status area rather than Status_FileSystem, which keeps
                // them apart from the per-file entries.
                eventLogWriter.Write(Resources.ApplicationName,
                          Resources.StatusFileWriterServiceStarting,
                          EventLogEntryType.Information,
                          EventLogArea.Status);
            }
            catch
            {
                ;
            }
        }


        /// <summary>
        /// Write a log entry that the status file writer service has started.
        /// </summary>
        /// <param name="eventLogWriter">Event Log Writer instance.</param>
        public static void StatusFileWriterServiceStarted(this IEventLogWriter eventLogWriter)
        {
            if (eventLogWriter == null)
            {
                throw new ArgumentNullException("eventLogWriter");
            }

            try
            {
                eventLogWriter.Write(Resources.ApplicationName,
                          Resources.StatusFileWriterServiceStarted,
                          EventLogEntryType.Information,
                          EventLogArea.Status);
            }
            catch
            {
                ;
            }
        }


        /// <summary>
        /// Write a log entry that the status file writer service could not be started.
        /// </summary>
        /// <param name="eventLogWriter">Event Log Writer instance.</param>
        /// <param name="exceptionName">Name of the exception.</param>
        /// <param name="exceptionMessage">Error message associated with the exception.</param>
        public static void StatusFileWriterServiceStartError(this IEventLogWriter eventLogWriter, string exceptionName, string exceptionMessage)
        {
            if (eventLogWriter == null)
            {
                throw new ArgumentNullException("eventLogWriter");
            }

            try
            {
                // Two values, exception name then message, as placeholders 0 and 1.
                var logMessage = string.Format(CultureInfo.InvariantCulture, Resources.StatusFileWriterServiceStartError,
                                exceptionName, exceptionMessage);

                // A failed start is recorded as Information, not Warning or Error, so it will not
                // appear under filters that select only warnings or errors.
                eventLogWriter.Write(Resources.ApplicationName,
                          logMessage,
                          EventLogEntryType.Information,
                          EventLogArea.Status);
            }
            catch
            {
                ;
            }
        }


        /// <summary>
        /// Write a log entry that the status file writer service is stopping.
        /// </summary>
        /// <param name="eventLogWriter">Event Log Writer instance.</param>
        public static void StatusFileWriterServiceStopping(this IEventLogWriter eventLogWriter)
        {
            if (eventLogWriter == null)
            {
                throw new ArgumentNullException("eventLogWriter");
            }

            try
            {
                eventLogWriter.Write(Resources.ApplicationName,
                          Resources.StatusFileWriterServiceStopping,
                          EventLogEntryType.Information,
                          EventLogArea.Status);
            }
            catch
            {
                ;
            }
        }


        /// <summary>
        /// Write a log entry that the status file writer service has spent the maximum amount of time 
        /// waiting for a stop task to finish and is stopping.
        /// </summary>
        /// <param name="eventLogWriter">Event Log Writer instance.</param>
        public static void StatusFileWriterServiceStopTaskWaitTimeout(this IEventLogWriter eventLogWriter)
        {
            // Unlike the other stop entries, the timeout is a Warning under Status_FileSystem,
            // grouping it with the file entries instead of the lifecycle ones.
            if (eventLogWriter == null)
            {
                throw new ArgumentNullException("eventLogWriter");
            }

            try
            {
                // Written without formatting, so the resource text carries no wait duration; any
                // limit has to be stated in the string itself.
                eventLogWriter.Write(Resources.ApplicationName,
                          Resources.StatusFileWriterServiceStopTaskWaitTimeout,
                          EventLogEntryType.Warning,
                          EventLogArea.Status_FileSystem);
            }
            catch
            {
                ;
            }
        }


        /// <summary>
        /// Write a log entry that the status file writer service was stopped.
        /// </summary>
        /// <param name="eventLogWriter">Event Log Writer instance.</param>
        public static void StatusFileWriterServiceStopped(this IEventLogWriter eventLogWriter)
        {
            if (eventLogWriter == null)
            {
                throw new ArgumentNullException("eventLogWriter");
            }

            try
            {
                eventLogWriter.Write(Resources.ApplicationName,
                          Resources.StatusFileWriterServiceStopped,
                          EventLogEntryType.Information,
                          EventLogArea.Status);
            }
            catch
            {
                ;
            }
        }


        /// <summary>
        /// Write a log entry that the status file writer service could not be stopped.
        /// </summary>
        /// <param name="eventLogWriter">Event Log Writer instance.</param>
        /// <param name="exceptionName">Name of the exception.</param>
        /// <param name="exceptionMessage">Error message associated with the exception.</param>
        public static void StatusFileWriterServiceStopError(this IEventLogWriter eventLogWriter, string exceptionName, string exceptionMessage)
        {
            if (eventLogWriter == null)
            {
                throw new ArgumentNullException("eventLogWriter");
            }

            try
            {
                // Two values, exception name then message, matching the start error layout.
                var logMessage = string.Format(CultureInfo.InvariantCulture, Resources.StatusFileWriterServiceStopError,
                                exceptionName, exceptionMessage);

                // As with the start error, a failed stop is logged as Information under Status.
                eventLogWriter.Write(Resources.ApplicationName,
                          logMessage,
                          EventLogEntryType.Information,
                          EventLogArea.Status);
            }
            catch
            {
                ;
            }
        }
    }
}
