using System;
using System.Diagnostics;
using System.Globalization;
using System.ComponentModel;
using Daltemex.Common.Diagnostics;
using Daltemex.Moxie.LogServer.PerformanceCounters;
using Daltemex.Moxie.LogServer.Properties;


namespace Daltemex.Moxie.LogServer
{
    /// <summary>
    /// A common module of helpful methods
    /// </summary>
    public static class LogServerCommon
    {
        /// <summary>
        /// Disk space string
        /// </summary>
        /// <param name="bytes">a file size in bytes</param>
        /// <returns>a string representation for disk size</returns>
        public static string GetDiskSizeString(double bytes)
        {
            if (bytes < 1024 * 1000)
            {
                return (String.Format(CultureInfo.InvariantCulture, "{0} {1}", GetDiskSizeAsHumanReadable(bytes), Resources.DiskBytes));
            }
            if (bytes < 1024 * 1024 * 1000)
            {
                return (String.Format(CultureInfo.InvariantCulture, "{0} {1}", GetDiskSizeAsHumanReadable(bytes), Resources.DiskMB));
            }
            return (String.Format(CultureInfo.InvariantCulture, "{0} {1}", GetDiskSizeAsHumanReadable(bytes), Resources.DiskGB));

        }

        /// <summary>
        /// Get a sane value that can be easily displayed in a text box
        /// </summary>
        /// <param name="bytes">size in bytes, could be huge</param>
        /// <returns>size that is reasonable, for example value in GigaBytes is less than 9999.9999</returns>
        public static double GetDiskSizeAsHumanReadable(double bytes)
        {
            if (bytes < (1024 * 1000))
            {
                return ((int)bytes);
            }
            if (bytes < (1024 * 1024 * 1000))
            {
                return ((int)(bytes / (1024 * 1024)));
            }
            return ((int)(bytes / (1024 * 1024 * 1024)));
        }

        //====================================================================
        // term::UpdateEventLog
        //--------------------------------------------------------------------
        // Update the Windows Event Log with a new event
        //
        // Parameters:
        //    eventLogEntryType - information, warning, error type
        //    message - event text
        //
        // Returns:
        //    True if success, false if failure
        //====================================================================
        private static IEventLogWriter EventLogWriter;

        /// <summary>
        /// Writes event into event Log.
        /// Also, this message is written as trace information message
        /// </summary>
        /// <param name="eventLogEntryType">information, warning, error type</param>
        /// <param name="message">event text</param>
        public static bool UpdateEventLog(EventLogEntryType eventLogEntryType, string message)
        {
            try
            {
                if (EventLogWriter == null)
                {
                    EventLogWriter = new EventLogWriter();
                }

                EventLogArea eventLogArea = EventLogArea.DaltemexMoxieLogservice;
                if (eventLogEntryType == EventLogEntryType.Warning)
                {
                    eventLogArea = EventLogArea.DaltemexMoxieLogserviceWarning;
                }
                else if (eventLogEntryType == EventLogEntryType.Error)
                {
                    eventLogArea = EventLogArea.DaltemexMoxieLogserviceError;
                }

                EventLogWriter.Write(Resources.LogServerEventLogSourceName, message, eventLogEntryType, eventLogArea);

                LogServerTraces.WindowsServiceTrace.TraceData(TraceEventType.Information, (int)LogServerTraces.Category.General, message);

                // Log Server Performance Counter Message
                if (LogServerPerformanceCounter.MonitorIsConnected())
                {
                    LogServerPerformanceCounter.SendMessageToMonitor((int)LogServerTraces.Category.General, message);
                }

                return true;
            }
            catch (ArgumentException exc)
            {
                LogServerTraces.WindowsServiceTrace.TraceData(TraceEventType.Error, (int)LogServerTraces.Category.General,
                    String.Format(CultureInfo.InvariantCulture, Resources.CommonEventLogFailed, message, exc.Message));
            }
            catch (InvalidOperationException exOp)
            {
                LogServerTraces.WindowsServiceTrace.TraceData(TraceEventType.Error, (int)LogServerTraces.Category.General,
                    String.Format(CultureInfo.InvariantCulture, Resources.CommonEventLogFailed, message, exOp.Message));
            }
            catch (Win32Exception exWin)
            {
                LogServerTraces.WindowsServiceTrace.TraceData(TraceEventType.Error, (int)LogServerTraces.Category.General,
                    String.Format(CultureInfo.InvariantCulture, Resources.CommonEventLogFailed, message, exWin.Message));
            }

            return false;
        }
        
        /// <summary>
        /// make a file name relative, so it does not contain root app directory
        /// C:/VOILA/image.jpg (1) / C:/VOILA = 1 + 3 = 4
        /// </summary>
        public static string MakeFileNameRelative(string rootPath, string logFileName)
        {
            if (string.IsNullOrEmpty(rootPath) || string.IsNullOrEmpty(logFileName))
            {
                return logFileName;
            }

            string root = rootPath.TrimEnd('\\', '/');
            if (logFileName.Length > root.Length && logFileName.StartsWith(root, StringComparison.OrdinalIgnoreCase)
                && (logFileName[root.Length] == '\\' || logFileName[root.Length] == '/'))
            {
                return logFileName.Substring(root.Length + 1);
            }

            return logFileName;
        }
    }
}
