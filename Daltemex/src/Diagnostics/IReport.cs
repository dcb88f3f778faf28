/*
 * Starts the external error-reporting tool with command lines that either restart a service or an
 * application or send an error report. The static constructor looks up the tool's path once
 * through IReportLocationHelper. Each method builds a quoted argument string and hands it to
 * RunIReport, which returns null when the tool cannot be started.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace Daltemex.Diagnostics
{
    public static class IReport
    {
        private static readonly string _ErrorApplicationLocation;
        /// <summary>
        /// If the location lookup throws, the type fails to initialize, and every later use of
        /// IReport throws TypeInitializationException.
        /// </summary>
        static IReport()
        {
            _ErrorApplicationLocation = IReportLocationHelper.GetErrorApplicationLocation();
        }

        public static string IReportLocation
        {
            get { return _ErrorApplicationLocation; }
        }

        /// <summary>
        /// Has an empty body; calling it only ensures that the static constructor, and so the
        /// location lookup, has run.
        /// </summary>
        internal static void Setup()
        {
        }

        public static void RestartService(string serviceName, string startArguments = null)
        {
            StringBuilder sb = new StringBuilder("restart");
            sb.AppendFormat(" /service:\"{0}\"", serviceName);
            if (!String.IsNullOrEmpty(startArguments))
                sb.AppendFormat(" /args:\"{0}\"", startArguments);

            RunIReport(sb.ToString());
        }

        /// <summary>
        /// Example: process 42, "app.exe" and "-x" give restart /pid:42 /exe:"app.exe" /args:"-x";
        /// null or empty arguments leave out /args.
        /// </summary>
        public static void RestartApplication(int processId, string applicationExe, string startArguments = null)
        {
            StringBuilder sb = new StringBuilder("restart");
            sb.AppendFormat(" /pid:{0}", processId);
            sb.AppendFormat(" /exe:\"{0}\"", applicationExe);
            if (!String.IsNullOrEmpty(startArguments))
                sb.AppendFormat(" /args:\"{0}\"", startArguments);

            RunIReport(sb.ToString());
        }

        internal static void SendServiceErrorReport(string errorReportLocation, bool silent, string serviceName, string startArguments = null)
        {
            StringBuilder sb = new StringBuilder("report");
            sb.AppendFormat(" /error:\"{0}\"", errorReportLocation);
            sb.AppendFormat(" /service:\"{0}\"", serviceName);
            if (!String.IsNullOrEmpty(startArguments))
                sb.AppendFormat(" /args:\"{0}\"", startArguments);

            if (silent) sb.Append(" /silent");

            RunIReport(sb.ToString());
        }

        internal static void SendApplicationErrorReport(string errorReportLocation, bool silent, int processId, string applicationExecutable, string startArguments = null)
        {
            StringBuilder sb = new StringBuilder("report");
            sb.AppendFormat(" /error:\"{0}\"", errorReportLocation);
            sb.AppendFormat(" /pid:{0}", processId);
            sb.AppendFormat(" /exe:\"{0}\"", applicationExecutable);
            if (!String.IsNullOrEmpty(startArguments))
                sb.AppendFormat(" /args:\"{0}\"", startArguments);

            if (silent) sb.Append(" /silent");

            // Unlike the service report, this blocks the caller until the tool process has ended.
            Process ireportProcess = RunIReport(sb.ToString());

            if (ireportProcess != null)
                if (!ireportProcess.HasExited)
                    ireportProcess.WaitForExit();
        }

        /// <summary>
        /// Starts the tool without waiting for it. If Start returns false or throws, the method
        /// returns null instead of an exception.
        /// </summary>
        private static Process RunIReport(string arguments)
        {
            ProcessStartInfo si = new ProcessStartInfo(_ErrorApplicationLocation, arguments);
            Process process = new Process();
            process.StartInfo = si;
            try
            {
                if (process.Start())
                    return process;
                else
                    return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
