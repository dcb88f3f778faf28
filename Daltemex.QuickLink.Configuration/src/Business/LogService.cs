/*
 * Writes log messages as entries in the Windows event log under one fixed source name, which the
 * constructor registers in the Application log when it is missing. Errors, warnings and
 * information become entries of the matching type, while fatal and debug messages and the type
 * setter do nothing. The exception overload adds the failing method's parameter names and the
 * values passed for them.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Resources;
using System.Text;

namespace Daltemex.QuickLink.Configuration.Business
{
	public class LogService : ILogService
	{
		private readonly string _eventLogSourceName = "QuickLink Configuration";

		public LogService()
		{
			// The source must be registered before WriteEntry can use it, and creating it can fail
			// without administrative rights.
			if (!EventLog.SourceExists(_eventLogSourceName))
			{
				EventLog.CreateEventSource(_eventLogSourceName, "Application");
			}
		}

		#region Implementation of ILogService

		public void TypeOfLogService(Type logClass)
		{
		}

		public void LogFatal(string message) { }
		[Obsolete("Use LogError(Exception ex) instead. This method will not log anything.")]
		public void LogError(string message)
		{
			// Leaving for backwards compatibility
			EventLog.WriteEntry(_eventLogSourceName, message, EventLogEntryType.Error);
		}
		/// <summary>
		/// Passes no method, so only the exception message and stack trace are written.
		/// </summary>
		public void LogError(Exception ex) { LogError(ex, null, null); }
		public void LogError(Exception e, MethodBase method, params object[] values)
		{
			var message = new StringBuilder();
			message.AppendFormat(CultureInfo.InvariantCulture, ErrorLogResources.LogMessagesAndStackTrace, e.Message, e.StackTrace);

			if (method != null)
			{
				var parameters = method.GetParameters();

				var keyValue = new object[2*parameters.Length];
				
				// Add Method name / parameter value pair as string to the original message
				var text = new StringBuilder();
				text.AppendFormat("Error in {0} (", method.Name);

				// Values pair with parameters by position, and a missing value prints as empty:
				// parameters a and b with values {1} give "Error in M (a = 1, b = , )".
				for (int i = 0, j = 0; i < parameters.Length; i++, j += 2)
				{
					text.AppendFormat("{0} = {1}, ", parameters[i].Name, (i < values.Length) ? values[i] : string.Empty);

					// Add Method name / parameter value pair to the key/value array
					keyValue[j] = parameters[i].Name;
					if (i < values.Length)
					{
						keyValue[j + 1] = values[i];
					}
				}

				text.Append(")");
				
				message.AppendFormat("\r\n{0}\r\n", text.ToString());
			}

			EventLog.WriteEntry(_eventLogSourceName, message.ToString(), EventLogEntryType.Error);
		}
		public void LogWarn(string message)
		{
			EventLog.WriteEntry(_eventLogSourceName, message, EventLogEntryType.Warning);
		}
		public void LogInfo(string message)
		{
			EventLog.WriteEntry(_eventLogSourceName, message, EventLogEntryType.Information);
		}
		public void LogDebug(string message) { }
		#endregion
	}

}
