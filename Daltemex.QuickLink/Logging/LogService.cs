using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Text;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Resources;

namespace Daltemex.QuickLink.Logging
{
    /// <summary>
    /// Writes to the Windows event log under the name of the program that hosts it (the event source);
    /// the source is created on first use when the account may do so.
    /// </summary>
    public class LogService : ILogService
    {
        private readonly string _source;

        public LogService(string serviceName)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentNullException("serviceName");
            }

            _source = serviceName;
        }

        public void TypeOfLogService(Type logClass)
        {
        }

        public void LogFatal(string message)
        {
            Write(message, EventLogEntryType.Error);
        }

        public void LogError(string message)
        {
            Write(message, EventLogEntryType.Error);
        }

        public void LogError(Exception ex)
        {
            LogError(ex, null);
        }

        public void LogError(Exception e, MethodBase method, params object[] values)
        {
            var message = new StringBuilder();
            message.AppendFormat(CultureInfo.InvariantCulture, ErrorLogResources.LogMessagesAndStackTrace, e.Message, e.StackTrace);

            if (method != null)
            {
                values = values ?? new object[0];
                var parameters = method.GetParameters();
                message.AppendFormat(CultureInfo.InvariantCulture, "\r\nError in {0} (", method.Name);
                for (int i = 0; i < parameters.Length; i++)
                {
                    message.AppendFormat(CultureInfo.InvariantCulture, "{0} = {1}, ", parameters[i].Name, i < values.Length ? values[i] : string.Empty);
                }

                message.Append(")\r\n");
            }

            Write(message.ToString(), EventLogEntryType.Error);
        }

        public void LogWarn(string message)
        {
            Write(message, EventLogEntryType.Warning);
        }

        public void LogInfo(string message)
        {
            Write(message, EventLogEntryType.Information);
        }

        public void LogDebug(string message)
        {
        }

        /// <summary>
        /// A log that cannot be written (no event log, no right to create the source) loses the
        /// message rather than failing the work being logged.
        /// </summary>
        private void Write(string message, EventLogEntryType type)
        {
            try
            {
                if (!EventLog.SourceExists(_source))
                {
                    EventLog.CreateEventSource(_source, "Application");
                }

                EventLog.WriteEntry(_source, message, type);
            }
            catch (Exception)
            {
                Trace.WriteLine(message, _source);
            }
        }
    }
}
