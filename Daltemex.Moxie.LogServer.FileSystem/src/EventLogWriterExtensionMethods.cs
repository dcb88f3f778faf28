/*
 * Static extension methods on IEventLogWriter write one fixed event log entry for each lifecycle
 * step of the folder cleanup service and of the zip container unpackager service. Every method
 * throws ArgumentNullException for a null writer, then writes inside a catch-all block, so a
 * failing event log never reaches the caller. The start and stop error methods first format the
 * exception type name and message into a resource template using the invariant culture. Each entry
 * uses the Boot area, except the stop-task-wait-timeout entries, which are Warnings in the
 * Shutdown area.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using Daltemex.Common.Diagnostics;
using Daltemex.Moxie.LogServer.FileSystem.Properties;

namespace Daltemex.Moxie.LogServer.FileSystem
{
    /// <summary>
    /// Extensions to write log entries for specific FolderCleanupService events.
    /// </summary>
    public static class EventLogWriterExtensionMethods
    {
        #region Folder Cleanup Extensions
        /// <summary>
        /// Log a Information log entry for FolderCleanupService.Starting.
        /// </summary>
        public static void FolderCleanupServiceStarting(this IEventLogWriter eventLogWriter)
        {
            // The null check sits outside the try block, so a null writer surfaces as
            // ArgumentNullException instead of being swallowed like a failed write.
            if (eventLogWriter == null)
            {
                throw new ArgumentNullException("eventLogWriter");
            }

            // The bare catch swallows every exception from Write, OutOfMemoryException included.
            // FolderCleanupService calls these methods around its start and stop steps, and
            // because they never throw, its catch blocks can log and then rethrow the original
            // exception unchanged.
            try
            {
                eventLogWriter.Write(Resources.ApplicationName, Resources.FolderCleanupServiceStarting, EventLogEntryType.Information, EventLogArea.Boot);
            }
            catch
            {
                // Whatever.
            }
        }

        /// <summary>
        /// Log a Information log entry for FolderCleanupService.Started.
        /// </summary>
        public static void FolderCleanupServiceStarted(this IEventLogWriter eventLogWriter)
        {
            if (eventLogWriter == null)
            {
                throw new ArgumentNullException("eventLogWriter");
            }

            try
            {
                // FolderCleanupService writes this only after its worker task has been created and
                // started, so this entry follows a successful task launch.
                eventLogWriter.Write(Resources.ApplicationName, Resources.FolderCleanupServiceStarted, EventLogEntryType.Information, EventLogArea.Boot);
            }
            catch
            {
                // Whatever.
            }
        }

        /// <summary>
        /// Log a Information log entry for FolderCleanupService.StartError.
        /// </summary>
        public static void FolderCleanupServiceStartError(this IEventLogWriter eventLogWriter, string exceptionName, string exceptionMessage)
        {
            if (eventLogWriter == null)
            {
                throw new ArgumentNullException("eventLogWriter");
            }

            try
            {
                // exceptionName fills placeholder {0} and exceptionMessage fills {1}.
                // FolderCleanupService passes e.GetType().Name and e.Message, so an IOException
                // yields "IOException" plus its message. A template with a placeholder beyond {1}
                // throws FormatException here; the catch below swallows it, and no entry is
                // written.
                string message = String.Format(CultureInfo.InvariantCulture, Resources.FolderCleanupServiceStartError, exceptionName, exceptionMessage);
                // The entry is written with the Information type and the Boot area, the same as
                // the non-error start events.
                eventLogWriter.Write(Resources.ApplicationName, message, EventLogEntryType.Information, EventLogArea.Boot);
            }
            catch
            {
                // Whatever.
            }
        }

        /// <summary>
        /// Log a Information log entry for FolderCleanupService.Stopping.
        /// </summary>
        public static void FolderCleanupServiceStopping(this IEventLogWriter eventLogWriter)
        {
            if (eventLogWriter == null)
            {
                throw new ArgumentNullException("eventLogWriter");
            }

            try
            {
                eventLogWriter.Write(Resources.ApplicationName, Resources.FolderCleanupServiceStopping, EventLogEntryType.Information, EventLogArea.Boot);
            }
            catch
            {
                // Whatever.
            }
        }

        /// <summary>
        /// Log a Warning log entry for FolderCleanupService.StopTaskWaitTimeout.
        /// </summary>
        public static void FolderClearnupServiceStopTaskWaitTimeout(this IEventLogWriter eventLogWriter)
        {
            if (eventLogWriter == null)
            {
                throw new ArgumentNullException("eventLogWriter");
            }

            try
            {
                // Warning in the Shutdown area. FolderCleanupService writes this when its worker
                // task has not finished within the two-minute Task.Wait that follows cancellation.
                eventLogWriter.Write(Resources.ApplicationName, Resources.FolderCleanupServiceStopTaskWaitTimeout, EventLogEntryType.Warning, EventLogArea.Shutdown);
            }
            catch
            {
                // Whatever.
            }
        }

        /// <summary>
        /// Log a Information log entry for FolderCleanupService.Stopped.
        /// </summary>
        public static void FolderCleanupServiceStopped(this IEventLogWriter eventLogWriter)
        {
            if (eventLogWriter == null)
            {
                throw new ArgumentNullException("eventLogWriter");
            }

            try
            {
                eventLogWriter.Write(Resources.ApplicationName, Resources.FolderCleanupServiceStopped, EventLogEntryType.Information, EventLogArea.Boot);
            }
            catch
            {
                // Whatever.
            }
        }

        /// <summary>
        /// Log a Information log entry for FolderCleanupService.StopError.
        /// </summary>
        public static void FolderCleanupServiceStopError(this IEventLogWriter eventLogWriter, string exceptionName, string exceptionMessage)
        {
            if (eventLogWriter == null)
            {
                throw new ArgumentNullException("eventLogWriter");
            }

            try
            {
                // Formatted like the start error, but with the stop template. FolderCleanupService
                // calls this from the catch in OnStopService, which also runs when the service
                // stops itself after its task faults.
                string message = String.Format(CultureInfo.InvariantCulture, Resources.FolderCleanupServiceStopError, exceptionName, exceptionMessage);
                eventLogWriter.Write(Resources.ApplicationName, message, EventLogEntryType.Information, EventLogArea.Boot);
            }
            catch
            {
                // Whatever.
            }
        }
		#endregion Folder Cleanup Extensions

		#region Zip Container Unpackager Extensions
		/// <summary>
		/// Log a Information log entry for ZipContainerUnpackagerService.Starting.
		/// </summary>
		public static void ZipContainerUnpackagerServiceStarting(this IEventLogWriter eventLogWriter)
		{
			// The zip container unpackager methods mirror the folder cleanup ones one for one,
			// with the same entry types and areas; only the resource strings differ.
			if (eventLogWriter == null)
			{
				throw new ArgumentNullException("eventLogWriter");
			}

			try
			{
				eventLogWriter.Write(Resources.ApplicationName, Resources.ZipContainerUnpackagerServiceStarting, EventLogEntryType.Information, EventLogArea.Boot);
			}
			catch
			{
				// Whatever.
			}
		}

		/// <summary>
		/// Log a Information log entry for ZipContainerUnpackagerService.Started.
		/// </summary>
		public static void ZipContainerUnpackagerServiceStarted(this IEventLogWriter eventLogWriter)
		{
			if (eventLogWriter == null)
			{
				throw new ArgumentNullException("eventLogWriter");
			}

			try
			{
				eventLogWriter.Write(Resources.ApplicationName, Resources.ZipContainerUnpackagerServiceStarted, EventLogEntryType.Information, EventLogArea.Boot);
			}
			catch
			{
				// Whatever.
			}
		}

		/// <summary>
		/// Log a Information log entry for ZipContainerUnpackagerService.StartError.
		/// </summary>
		public static void ZipContainerUnpackagerServiceStartError(this IEventLogWriter eventLogWriter, string exceptionName, string exceptionMessage)
		{
			if (eventLogWriter == null)
			{
				throw new ArgumentNullException("eventLogWriter");
			}

			try
			{
				// Formats exceptionName into {0} and exceptionMessage into {1} of the unpackager
				// start error template. As with the write itself, a FormatException is swallowed.
				string message = String.Format(CultureInfo.InvariantCulture, Resources.ZipContainerUnpackagerServiceStartError, exceptionName, exceptionMessage);
				eventLogWriter.Write(Resources.ApplicationName, message, EventLogEntryType.Information, EventLogArea.Boot);
			}
			catch
			{
				// Whatever.
			}
		}

		/// <summary>
		/// Log a Information log entry for ZipContainerUnpackagerService.Stopping.
		/// </summary>
		public static void ZipContainerUnpackagerServiceStopping(this IEventLogWriter eventLogWriter)
		{
			if (eventLogWriter == null)
			{
				throw new ArgumentNullException("eventLogWriter");
			}

			try
			{
				eventLogWriter.Write(Resources.ApplicationName, Resources.ZipContainerUnpackagerServiceStopping, EventLogEntryType.Information, EventLogArea.Boot);
			}
			catch
			{
				// Whatever.
			}
		}

		/// <summary>
		/// Log a Warning log entry for ZipContainerUnpackagerService.StopTaskWaitTimeout.
		/// </summary>
		public static void ZipContainerUnpackagerServiceStopTaskWaitTimeout(this IEventLogWriter eventLogWriter)
		{
			if (eventLogWriter == null)
			{
				throw new ArgumentNullException("eventLogWriter");
			}

			try
			{
				// This is the only unpackager entry written as a Warning and in the Shutdown area.
				eventLogWriter.Write(Resources.ApplicationName, Resources.ZipContainerUnpackagerServiceStopTaskWaitTimeout, EventLogEntryType.Warning, EventLogArea.Shutdown);
			}
			catch
			{
				// Whatever.
			}
		}

		/// <summary>
		/// Log a Information log entry for ZipContainerUnpackagerService.Stopped.
		/// </summary>
		public static void ZipContainerUnpackagerServiceStopped(this IEventLogWriter eventLogWriter)
		{
			if (eventLogWriter == null)
			{
				throw new ArgumentNullException("eventLogWriter");
			}

			try
			{
				// Stopped is written in the Boot area, like Starting and Started, so the start and
				// stop entries of this service share one area.
				eventLogWriter.Write(Resources.ApplicationName, Resources.ZipContainerUnpackagerServiceStopped, EventLogEntryType.Information, EventLogArea.Boot);
			}
			catch
			{
				// Whatever.
			}
		}

		/// <summary>
		/// Log a Information log entry for ZipContainerUnpackagerService.StopError.
		/// </summary>
		public static void ZipContainerUnpackagerServiceStopError(this IEventLogWriter eventLogWriter, string exceptionName, string exceptionMessage)
		{
			if (eventLogWriter == null)
			{
				throw new ArgumentNullException("eventLogWriter");
			}

			try
			{
				// Stop errors are formatted like start errors. Every failure, including a
				// formatting one, ends in the empty catch, so callers get no signal that the entry
				// was lost.
				string message = String.Format(CultureInfo.InvariantCulture, Resources.ZipContainerUnpackagerServiceStopError, exceptionName, exceptionMessage);
				eventLogWriter.Write(Resources.ApplicationName, message, EventLogEntryType.Information, EventLogArea.Boot);
			}
			catch
			{
				// Whatever.
			}
		}
		#endregion Zip Container Unpackager Extensions


	}
}
