/*
 * Runs the IReport helper: at startup it loads settings, hooks unhandled-exception logging, and
 * then either prints help for a lone "/?" or parses the raw command line into a processing type
 * plus key/value arguments. A report request builds restart and report options and hands them to
 * ReportService, while a restart request hands restart options to RestartService. Each pipeline's
 * errors are logged and swallowed, and the call blocks until the pipeline yields a value or
 * completes. The application then shuts itself down explicitly.
 */
using Daltemex.ErrorHandling.Common;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;

namespace Daltemex.ErrorHandling.IReport {
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application {

        protected override void OnStartup(StartupEventArgs e) {

            Constants.AppSettings.InitializeAppSettings();

            // Exceptions escaping any thread in this domain are logged by the handler below, which
            // does not keep the process from terminating.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            // With explicit shutdown mode the application stays alive until Shutdown is called, so
            // every path through this method must reach a Shutdown call.
            Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            Logger.LogMessage("IReport started");
            Logger.LogMessage("Raw Startup Args: {0}", Environment.CommandLine);

            // e.Args excludes the executable name, so "IReport.exe /?" shows help while
            // "IReport.exe /? x" falls through to parsing.
            if (e.Args.Length == 1 && e.Args[0].Trim() == "/?") {
                WriteOutHelp();
                Shutdown();
                return;
            }

            Logger.LogMessage("Attempting to extract command line args");
            ProcessStartupArguments startupArgs = null;
            // Parsing uses the raw Environment.CommandLine, which still contains the executable
            // path, not e.Args; a failed parse or a type other than Report or Restart runs nothing
            // and falls through to Shutdown.
            if (ProcessStartupArguments.TryExtractFromCommandLine(Environment.CommandLine, out startupArgs)) {
                Logger.LogMessage("Extracted processing Type: {0}", startupArgs.ProcessingType);
                Logger.LogMessage("Extracted command line args: {0}", String.Join(",", startupArgs.Arguments.Select(p => String.Format("{0}={1}", p.Key, p.Value)).ToArray()));
                if (startupArgs.ProcessingType == ProcessingType.Report) {
                    RestartOptions restartOptions = RestartOptions.ExtractFromDictionary(startupArgs.Arguments);
                    // Reporting always kills the target, overriding any exit option taken from the
                    // arguments.
                    restartOptions.ExitOption = ExitOption.Kill;
                    ReportOptions reportOptions = ReportOptions.ExtractFromDictionary(startupArgs.Arguments);

                    // FirstOrDefault blocks until the pipeline yields its first value or
                    // completes; because Catch swaps any error for an empty sequence, a failure is
                    // only logged and FirstOrDefault returns the default Unit instead of throwing.
                    new ReportService(restartOptions.ProcessPath)
                        .ReportIncident(reportOptions, restartOptions)
                        .Catch<System.Reactive.Unit, Exception>(ex => {
                            Logger.LogMessage(System.Diagnostics.TraceEventType.Error, ex.Message);
                            return Observable.Empty<System.Reactive.Unit>();
                        })
                        .FirstOrDefault();
                }
                else if (startupArgs.ProcessingType == ProcessingType.Restart) {
                    RestartOptions restartOptions = RestartOptions.ExtractFromDictionary(startupArgs.Arguments);
                    // A plain restart waits for the target to exit rather than killing it.
                    restartOptions.ExitOption = ExitOption.WaitForExit;

                    new RestartService()
                        .Restart(restartOptions)
                        .Catch<System.Reactive.Unit, Exception>(ex => {
                            Logger.LogMessage(System.Diagnostics.TraceEventType.Error, ex.Message);
                            return Observable.Empty<System.Reactive.Unit>();
                        })
                        .FirstOrDefault();
                }
            }

            Shutdown();
        }

        private static void WriteOutHelp() {
            ConsoleHelper.WriteLine();
            ConsoleHelper.WriteLine();
            ConsoleHelper.WriteLine("IREPORT  Reports errors to Daltemex and restarts the application/service.");
            ConsoleHelper.WriteLine();
            ConsoleHelper.WriteLine("report   [/{0}] [/{1}] [/{2}] [/{3}] [/{4}] [/{5}]", 
                "error", "pid", "exe", "args", "service", "silent");
            ConsoleHelper.WriteLine("         Reports error to Daltemex, forcefully closes the application/service and then restarts it");
            ConsoleHelper.WriteLine();
            ConsoleHelper.WriteLine("restart  [/{0}] [/{1}] [/{2}] [/{3}]",
                "pid", "exe", "args", "service");
            ConsoleHelper.WriteLine("         Waits for application/service to exit and then restarts it.");
            ConsoleHelper.WriteLine();
            ConsoleHelper.WriteLine("Options:");
            ConsoleHelper.WriteLine("    /{0}    File path to the exception file to be sent to Daltemex.", "error");
            ConsoleHelper.WriteLine("    /{0}      ID of the process to kill.", "pid");
            ConsoleHelper.WriteLine("    /{0}      Path of the application to restart.", "exe");
            ConsoleHelper.WriteLine("    /{0}     Arguments to be passed to process/service on restart.", "args");
            ConsoleHelper.WriteLine("    /{0}  Name of the service to restart.", "service");
            ConsoleHelper.WriteLine("    /{0}   When included, suppresses all dialogs. [OPTIONAL]", "silent");
            ConsoleHelper.WriteLine();
        }

        protected override void OnExit(ExitEventArgs e) {
            Logger.LogMessage("Exiting IReport");
        }

        /// <summary>
        /// Only payloads that are Exception instances are logged; any other exception object is
        /// ignored.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e) {
            if (e != null) {
                Exception ex = e.ExceptionObject as Exception;
                if (ex != null) {
                    Daltemex.ErrorHandling.Common.Logger.LogException(ex);
                }
            }
        }
    }
}
