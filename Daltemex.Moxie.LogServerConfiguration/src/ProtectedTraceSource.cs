using System;
using System.Diagnostics;

namespace Daltemex.Moxie.ContentLogging.Configuration
{
    /// <summary>
    /// The application trace (<see cref="LogServerConfigGlobalTraces.LogServerConfigApplicationTrace"/>) for code
    /// that must not fail because of tracing: a listener's error is dropped (out-of-memory is rethrown).
    /// </summary>
    internal static class ProtectedTraceSource
    {
        public static void TraceInformation(string message)
        {
            TraceEvent(TraceEventType.Information, 0, message);
        }

        public static void TraceEvent(TraceEventType eventType, int id, string format, params object[] args)
        {
            try
            {
                LogServerConfigGlobalTraces.LogServerConfigApplicationTrace.TraceEvent(eventType, id, format, args);
            }
            catch (Exception ex)
            {
                if (ex is OutOfMemoryException)
                {
                    throw;
                }
            }
        }
    }
}
