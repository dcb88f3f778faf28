/*
 * Stops and starts operating system processes behind observables. Each subscription runs its work
 * synchronously inside Observable.Create. On success it emits one Unit and completes. On failure
 * it passes the exception to OnError instead of throwing. Because the work finishes before the
 * subscribe call returns, the returned disposer does nothing and cannot cancel it.
 */
namespace Daltemex.ErrorHandling.IReport
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Reactive;
    using System.Reactive.Linq;
    using SysProcess = System.Diagnostics.Process;
    using Logger = Daltemex.ErrorHandling.Common.Logger;
    using System.IO;

    internal class ProcessUtility : IProcessUtility
    {
        /// <summary>
        /// Looks up the process and either kills it or asks its main window to close, then waits up
        /// to the timeout. A missing process becomes an ArgumentOutOfRangeException. Any lookup
        /// error other than ArgumentException reaches the catch and goes to OnError.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly")]
        public IObservable<Unit> StopProcess(int processId, ExitOption exitOption, TimeSpan waitTimeout)
        {
            return Observable.Create<Unit>(
                 (obs) =>
                 {
                     if (exitOption == ExitOption.Kill)
                     {
                         Logger.LogMessage("Attempting to stop process with PID='{0}'", processId);
                     }
                     else if (exitOption == ExitOption.WaitForExit)
                     {
                         Logger.LogMessage("Waiting for process with PID='{0}' to exit", processId);
                     }

                     try
                     {
                         SysProcess process;
                         if (!this.TryGetProcess(processId, out process))
                         {
                             throw new ArgumentOutOfRangeException("processId", "Process does not exist");
                         }

                         if (exitOption == ExitOption.Kill)
                         {
                             process.Kill();
                         }
                         else
                         {
                             // CloseMainWindow only sends a close request, and its return value is
                             // ignored. A process with no main window that does not exit on its
                             // own is caught by the timeout below.
                             process.CloseMainWindow();
                         }

                         // The timeout is converted to milliseconds: one minute becomes 60000. If
                         // the wait ends first, the TimeoutException reports the timeout in
                         // seconds, for example "60s".
                         if (!process.WaitForExit((int)waitTimeout.TotalMilliseconds))
                         {
                             throw new TimeoutException(string.Format(CultureInfo.InvariantCulture, "Process was unable to be stopped within the specified timeout of {0}s", waitTimeout.TotalSeconds));
                         }

                         obs.OnNext(Unit.Default);
                         obs.OnCompleted();
                     }
                     catch (Exception ex)
                     {
                         obs.OnError(ex);
                     }

                     // The work has already run by this point, so there is nothing to undo on
                     // disposal.
                     return () => { };
                 });
        }

        /// <summary>
        /// Checks the path before launching, so a blank path gives an ArgumentNullException and a
        /// missing file gives a FileNotFoundException, both passed to OnError. With UseShellExecute
        /// set to false, FileName must point to an executable itself, not to a document opened
        /// through the shell.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly")]
        public IObservable<Unit> StartProcess(string executablePath, string arguments)
        {
            return Observable.Create<Unit>(
                (obs) =>
                {
                    Logger.LogMessage("Attempting to start process '{0}' with startup args '{1}", executablePath, arguments);
                    var process = new SysProcess();
                    try
                    {
                        if (string.IsNullOrWhiteSpace(executablePath))
                        {
                            throw new ArgumentNullException("executablePath");
                        }

                        if (!File.Exists(executablePath))
                        {
                            throw new FileNotFoundException("No exe was found at the specified location", executablePath);
                        }

                        process.StartInfo.FileName = executablePath;
                        process.StartInfo.UseShellExecute = false;

                        // Blank arguments are skipped, so StartInfo.Arguments keeps its default.
                        if (!string.IsNullOrWhiteSpace(arguments))
                        {
                            process.StartInfo.Arguments = arguments;
                        }

                        process.Start();

                        obs.OnNext(Unit.Default);
                        obs.OnCompleted();
                    }
                    catch (Exception ex)
                    {
                        obs.OnError(ex);
                    }
                    finally
                    {
                        // Close frees only this Process component's resources and runs on every
                        // path. The launched process keeps running.
                        process.Close();
                    }

                    return () => { };
                });
        }

        /// <summary>
        /// GetProcessById throws ArgumentException when no process with that ID is running. That
        /// case is turned into a false result, while other exceptions propagate to the caller.
        /// </summary>
        private bool TryGetProcess(int processId, out SysProcess process)
        {
            try
            {
                process = SysProcess.GetProcessById(processId);
                return true;
            }
            catch (ArgumentException)
            {
                process = null;
                return false;
            }
        }
    }
}
