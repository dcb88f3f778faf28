using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Daltemex.ErrorHandling.Common
{
    /// <summary>
    /// Static Diagnostics Helper class which all projects uses to log errors/messages
    /// </summary>
	public static class Logger
    {

        /// <summary>
        /// Log an Exception
        /// </summary>
        /// <param name="ex">Excetpion to Log</param>
        public static void LogException(Exception ex)
        {
            // recursively build up the exception string
            Exception currentException = ex;
            // Appends each exception in the InnerException chain, outermost first, with a blank
            // line between them. A null ex logs only the "Exception:" prefix.
            StringBuilder sb = new StringBuilder();
            while (currentException != null)
            {
                sb.AppendLine(currentException.ToString());
                sb.AppendLine();
                currentException = currentException.InnerException;
            }

            LogMessageInternal(TraceEventType.Critical, "Exception:{0}", new object[] { sb.ToString() }, _TraceSource);
        }

        /// <summary>
        /// Log a Info type message (formatted)
        /// </summary>
        /// <param name="format">Format string of the message to be logged</param>
        /// <param name="args">Arguments for the format string</param>
        public static void LogMessage(string format, params object[] args)
        {
            LogMessageInternal(TraceEventType.Information, format, args, _TraceSource);
        }

        /// <summary>
        /// args may be omitted. Null is treated as an empty argument list.
        /// </summary>
        public static void LogMessage(TraceEventType type, string format,
            object[] args = null)
        {
            LogMessageInternal(type, format, args, _TraceSource);
        }




		/// <summary>
        /// Initializes Trace Listeners etc.
        /// </summary>
        private static void Initialize()
        {
            PrepareTraceSource();

            // Set only after PrepareTraceSource returns, so if that throws, the next log call
            // tries again.
            _IsInitialized = true;
        }

        /// <summary>
        /// Prepare the Trace Source and set options on it
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private static void PrepareTraceSource()
        {
			// Auto Flush logs to trace
			Trace.AutoFlush = true;
			
			// Remove the default listener -- we don't want any debug popups from us.
            _TraceSource.Listeners.Remove("Default");
            // All levels pass the source switch, so any filtering is left to the configured
            // listeners.
            _TraceSource.Switch.Level = SourceLevels.All;
        }

        private static void LogMessageInternal(TraceEventType type, string format,
            object[] args, TraceSource traceSource)
        {
            // The second check under the lock keeps two threads that both saw false from preparing
            // the trace source twice.
            if (!_IsInitialized)
            {
                lock (_SyncObject)
                {
                    if (!_IsInitialized)
                        Initialize();
                }
            }




            // The UTC timestamp is joined onto the format string itself, so it becomes part of the
            // text that String.Format parses.
            string timeString = DateTime.Now.ToUniversalTime().ToString("[MM/dd/yy hh:mm:ss.ff] "
                    , CultureInfo.InvariantCulture);

            string msg;
            try
            {
                // Passing an empty array instead of null lets a format with no placeholders go
                // through unchanged.
                msg = String.Format(CultureInfo.InvariantCulture, timeString + format, args ?? new object[0]);
            }
            catch (FormatException ex)
            {
                // On a bad format string, the message, its arguments and the timestamp are
                // dropped. Only the formatting error's text is traced.
                msg = String.Format(CultureInfo.InvariantCulture,
                    "Unable to Log message {0}", ex.Message);
            }

            // The event id is always 0, so entries are told apart only by their type and text.
            traceSource.TraceEvent(type, 0, msg);
        }

        #region Private Data Members
        private static bool _IsInitialized = false;
        private static TraceSource _TraceSource =
            new TraceSource("Daltemex.ErrorHandling");

        private static Object _SyncObject = new Object();


        #endregion
    }
}
