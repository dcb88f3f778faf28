using System.Diagnostics.CodeAnalysis;

namespace Daltemex.Moxie.LogServer.Database.ErrorLogging
{
	using Common.Diagnostics;

	/// <summary>
	/// Static class for static utility methods
	/// </summary>
	[System.Obsolete("ErrorLogger is a carry-over from the original ContentLogging sub-system and needs to be factored to somewhere else.")]
	internal static class ErrorLogger
	{
		/// <summary>
		/// Event source name that every error from this class is written under; the entry goes to
		/// the log named by Log.
		/// </summary>
		internal const string Source = "Daltemex Moxie Log Server";
		internal const string Log = "Application";

		internal static EventLogWriter eventLog = new EventLogWriter();

		/// <summary>
		/// Logs an service error off of MoxieContentLogger. LogServer does NOT see these.
		/// </summary>
		/// <param name="error"></param>
		[ExcludeFromCodeCoverage]
		internal static void LogErrorEvent(string error)
		{
			// Always written as an Error entry in the DatabaseOperations area, whatever the text
			// says.
			eventLog.Write(Source, error, System.Diagnostics.EventLogEntryType.Error, EventLogArea.DatabaseOperations);
		}
	}
}
