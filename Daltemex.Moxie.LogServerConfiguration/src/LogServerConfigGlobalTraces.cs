/*
 * Holds two process-wide trace sources, one for general application tracing and one for database
 * access checks. Both are created once and exposed read-only.
 */
using System.Diagnostics;

namespace Daltemex.Moxie.ContentLogging.Configuration
{
    internal static class LogServerConfigGlobalTraces
    {
        #region Fields
        /// <summary>
        /// A configuration file's sources section must use this exact name to route or filter this
        /// output.
        /// </summary>
        private static TraceSource _LogServerConfigApplicationTrace = new TraceSource("Log Server Configuration Application Trace");

        private static TraceSource _DatabaseAccessVerifierTrace = new TraceSource("Log Server Configuration Database Access Verifier Trace");
        #endregion

        #region Public Properties
        public static TraceSource LogServerConfigApplicationTrace
        {
            get { return _LogServerConfigApplicationTrace; }
        }

        public static System.Diagnostics.TraceSource DatabaseAccessVerifierTrace
        {
            get { return _DatabaseAccessVerifierTrace; }
        }
        #endregion
    }
}
