/*
 * Turns lifecycle and failure events of the log processing service and its database uploader into
 * event log entries written through an IEventLogWriter. Every method follows one pattern. It
 * rejects a null writer, then builds the message from a resource string, filling any placeholders
 * with caller data under the invariant culture. It then passes the application name, message,
 * entry type and area to Write. Any exception from formatting or writing is swallowed, so logging
 * cannot interrupt the startup, shutdown or fault handling that calls it, and the methods hold no
 * state and need no call order.
 */
namespace Daltemex.Moxie.LogServer.LogProcessing
{
	using System;
	using System.Diagnostics;
	using System.Globalization;

	using Daltemex.Common.Diagnostics;
	using Daltemex.Moxie.LogServer.Properties;


	/// <summary>
	/// Entry types follow a fixed scheme: Information for normal starting, started, stopping and
	/// stopped events, Error for start and stop failures, and Warning for component faults,
	/// fault-driven stops and restarts, and the uploader's stop timeout.
	/// </summary>
	public static class EventLogWriterExtensionMethods
	{
		/// <summary>
		/// The null check sits outside the try, so a missing writer reaches the caller as
		/// ArgumentNullException, while failures inside Write are discarded.
		/// </summary>
		public static void LogProcessingServiceStarting(this IEventLogWriter eventLogWriter)
		{
			if(eventLogWriter == null) {
				throw new ArgumentNullException("eventLogWriter");
			}

			// The empty catch drops every exception from Write, so an unavailable event log leaves
			// no trace and the caller carries on.
			try {
				eventLogWriter.Write(
					Resources.ApplicationName,
					Resources.LogProcessingServiceStarting,
					EventLogEntryType.Information,
					EventLogArea.ContentLoggingLogProcessingServiceStart);
			}
			catch {
			}
		}

		public static void LogProcessingServiceStarted(this IEventLogWriter eventLogWriter)
		{
			if(eventLogWriter == null) {
				throw new ArgumentNullException("eventLogWriter");
			}

			try {
				eventLogWriter.Write(
					Resources.ApplicationName,
					Resources.LogProcessingServiceStarted,
					EventLogEntryType.Information,
					EventLogArea.ContentLoggingLogProcessingServiceStart);
			}
			catch {
			}
		}

		/// <summary>
		/// exceptionName and exceptionMessage fill the first and second placeholders of the
		/// resource format string; a null argument is formatted as an empty string.
		/// </summary>
		public static void LogProcessingServiceStartError(this IEventLogWriter eventLogWriter, string exceptionName, string exceptionMessage)
		{
			if(eventLogWriter == null) {
				throw new ArgumentNullException("eventLogWriter");
			}

			try {
				// Formatting is inside the try, so a resource string whose placeholders go past
				// the supplied arguments, such as one using {2} with only two arguments here,
				// raises a FormatException that is swallowed, and no entry is written.
				string message = string.Format(CultureInfo.InvariantCulture, Resources.LogProcessingServiceStartError, exceptionName, exceptionMessage);
				eventLogWriter.Write(
					Resources.ApplicationName,
					message,
					EventLogEntryType.Error,
					EventLogArea.ContentLoggingLogProcessingServiceStartError);
			}
			catch {
			}
		}

		public static void LogProcessingServiceStopping(this IEventLogWriter eventLogWriter)
		{
			if(eventLogWriter == null) {
				throw new ArgumentNullException("eventLogWriter");
			}

			try {
				eventLogWriter.Write(
					Resources.ApplicationName,
					Resources.LogProcessingServiceStopping,
					EventLogEntryType.Information,
					EventLogArea.ContentLoggingLogProcessingServiceStart);
			}
			catch {
			}
		}

		public static void LogProcessingServiceStopped(this IEventLogWriter eventLogWriter)
		{
			if(eventLogWriter == null) {
				throw new ArgumentNullException("eventLogWriter");
			}

			try {
				eventLogWriter.Write(
					Resources.ApplicationName,
					Resources.LogProcessingServiceStopped,
					EventLogEntryType.Information,
					EventLogArea.ContentLoggingLogProcessingServiceStart);
			}
			catch {
			}
		}

		/// <summary>
		/// additionalInformation becomes the third format argument, {2}, after the exception name
		/// and message.
		/// </summary>
		public static void LogProcessingServiceStopError(this IEventLogWriter eventLogWriter, string exceptionName, string exceptionMessage, string additionalInformation)
		{
			if(eventLogWriter == null) {
				throw new ArgumentNullException("eventLogWriter");
			}

			try {
				// Shares the ContentLoggingLogProcessingServiceStartError area with the start
				// error above, so a filter on that area sees both kinds of failure.
				string message = string.Format(CultureInfo.InvariantCulture, Resources.LogProcessingServiceStopError, exceptionName, exceptionMessage, additionalInformation);
				eventLogWriter.Write(
					Resources.ApplicationName,
					message,
					EventLogEntryType.Error,
					EventLogArea.ContentLoggingLogProcessingServiceStartError);
			}
			catch {
			}
		}

		/// <summary>
		/// componentName is the only format argument, filling {0}; the entry is a Warning in the
		/// component-fault area rather than an Error.
		/// </summary>
		public static void LogProcessingServiceComponentFault(this IEventLogWriter eventLogWriter, string componentName)
		{
			if(eventLogWriter == null) {
				throw new ArgumentNullException("eventLogWriter");
			}

			try {
				string message = string.Format(CultureInfo.InvariantCulture, Resources.LogProcessingServiceComponentFault, componentName);
				eventLogWriter.Write(
					Resources.ApplicationName,
					message,
					EventLogEntryType.Warning,
					EventLogArea.ContentLoggingLogProcessingComponentFault);
			}
			catch {
			}
		}

        /// <summary>
        /// Like LogProcessingServiceStartingDueToFault below, this uses Warning and the
        /// component-fault area, so fault-driven stops and restarts sit beside the fault reports.
        /// </summary>
        public static void LogProcessingServiceStoppingDueToFault(this IEventLogWriter eventLogWriter)
        {
            if(eventLogWriter == null)
            {
                throw new ArgumentNullException("eventLogWriter");
            }

            try
            {
                eventLogWriter.Write(
                    Resources.ApplicationName,
                    Resources.LogProcessingServiceStoppingDueToFault,
                    EventLogEntryType.Warning,
                    EventLogArea.ContentLoggingLogProcessingComponentFault);
            }
            catch
            {
            }
        }

        public static void LogProcessingServiceStartingDueToFault(this IEventLogWriter eventLogWriter)
        {
            if(eventLogWriter == null)
            {
                throw new ArgumentNullException("eventLogWriter");
            }

            try
            {
                eventLogWriter.Write(
                    Resources.ApplicationName,
                    Resources.LogProcessingServiceStartingDueToFault,
                    EventLogEntryType.Warning,
                    EventLogArea.ContentLoggingLogProcessingComponentFault);
            }
            catch
            {
            }
        }


		/// <summary>
		/// The uploader's starting, started, stopping and stopped messages reuse the service's
		/// start area and the Information type; only their resource text sets them apart from the
		/// service's own events.
		/// </summary>
		public static void LogDatabaseUploaderStarting(this IEventLogWriter eventLogWriter)
		{
			if(eventLogWriter == null) {
				throw new ArgumentNullException("eventLogWriter");
			}

			try {
				eventLogWriter.Write(
					Resources.ApplicationName,
					Resources.LogDatabaseUploaderStarting,
					EventLogEntryType.Information,
					EventLogArea.ContentLoggingLogProcessingServiceStart);
			}
			catch {
			}
		}

		public static void LogDatabaseUploaderStarted(this IEventLogWriter eventLogWriter)
		{
			if(eventLogWriter == null) {
				throw new ArgumentNullException("eventLogWriter");
			}

			try {
				eventLogWriter.Write(
					Resources.ApplicationName,
					Resources.LogDatabaseUploaderStarted,
					EventLogEntryType.Information,
					EventLogArea.ContentLoggingLogProcessingServiceStart);
			}
			catch {
			}
		}

		/// <summary>
		/// Unlike the service, the uploader has dedicated error areas:
		/// ContentLoggingDatabaseUploaderStartError here and
		/// ContentLoggingDatabaseUploaderStopError for stop failures.
		/// </summary>
		public static void LogDatabaseUploaderStartError(this IEventLogWriter eventLogWriter, string exceptionName, string exceptionMessage)
		{
			if(eventLogWriter == null) {
				throw new ArgumentNullException("eventLogWriter");
			}

			try {
				string message = string.Format(CultureInfo.InvariantCulture, Resources.LogDatabaseUploaderStartError, exceptionName, exceptionMessage);
				eventLogWriter.Write(
					Resources.ApplicationName,
					message,
					EventLogEntryType.Error,
					EventLogArea.ContentLoggingDatabaseUploaderStartError);
			}
			catch {
			}
		}

		public static void LogDatabaseUploaderStopping(this IEventLogWriter eventLogWriter)
		{
			if(eventLogWriter == null) {
				throw new ArgumentNullException("eventLogWriter");
			}

			try {
				eventLogWriter.Write(
					Resources.ApplicationName,
					Resources.LogDatabaseUploaderStopping,
					EventLogEntryType.Information,
					EventLogArea.ContentLoggingLogProcessingServiceStart);
			}
			catch {
			}
		}

		/// <summary>
		/// Reported as a Warning in the component-fault area; the message is fixed and carries no
		/// timeout value or task detail.
		/// </summary>
		public static void LogDatabaseUploaderStopTaskWaitTimeout(this IEventLogWriter eventLogWriter)
		{
			if(eventLogWriter == null) {
				throw new ArgumentNullException("eventLogWriter");
			}

			try {
				eventLogWriter.Write(
					Resources.ApplicationName,
					Resources.LogDatabaseUploaderStopTaskWaitTimeout,
					EventLogEntryType.Warning,
					EventLogArea.ContentLoggingLogProcessingComponentFault);
			}
			catch {
			}
		}

		public static void LogDatabaseUploaderStopped(this IEventLogWriter eventLogWriter)
		{
			if(eventLogWriter == null) {
				throw new ArgumentNullException("eventLogWriter");
			}

			try {
				eventLogWriter.Write(
					Resources.ApplicationName,
					Resources.LogDatabaseUploaderStopped,
					EventLogEntryType.Information,
					EventLogArea.ContentLoggingLogProcessingServiceStart);
			}
			catch {
			}
		}

		public static void LogDatabaseUploaderStopError(this IEventLogWriter eventLogWriter, string exceptionName, string exceptionMessage)
		{
			if(eventLogWriter == null) {
				throw new ArgumentNullException("eventLogWriter");
			}

			try {
				string message = string.Format(CultureInfo.InvariantCulture, Resources.LogDatabaseUploaderStopError, exceptionName, exceptionMessage);
				eventLogWriter.Write(
					Resources.ApplicationName,
					message,
					EventLogEntryType.Error,
					EventLogArea.ContentLoggingDatabaseUploaderStopError);
			}
			catch {
			}
		}

		/// <summary>
		/// Logged at Information in the start area, the same as an ordinary stop, so only the
		/// resource text distinguishes a dispose-triggered stop.
		/// </summary>
		public static void LogDatabaseUploaderStoppingDueToDispose(this IEventLogWriter eventLogWriter)
		{
			if(eventLogWriter == null) {
				throw new ArgumentNullException("eventLogWriter");
			}

			try {
				eventLogWriter.Write(
					Resources.ApplicationName,
					Resources.LogDatabaseUploaderStoppingDueToDispose,
					EventLogEntryType.Information,
					EventLogArea.ContentLoggingLogProcessingServiceStart);
			}
			catch {
			}
		}
	}
}
