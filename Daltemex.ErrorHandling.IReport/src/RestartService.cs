/*
 * Stops, starts or restarts a target that is a Windows service when a service name is given, or
 * otherwise a process identified by ID and path. Each public entry point checks the options first
 * and, for null or invalid options, returns a single Unit without acting, so a skipped run looks
 * like success to callers. The work is delegated to ProcessUtility or ServiceUtility and composed
 * as observables, with a restart chaining start after stop through SelectMany. Log lines in these
 * methods run when the method is called, while the Do logging runs as values arrive.
 */
using Daltemex.ErrorHandling.Common;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;

namespace Daltemex.ErrorHandling.IReport {
    internal class RestartService : IRestartService {
        /// <summary>
        /// Process stops use this per-instance timeout, while service stops and starts read their
        /// timeouts straight from Constants.Restart.
        /// </summary>
        private TimeSpan _ProcessWaitForExitTimeout = Constants.Restart.ProcessStopTimeout;
        public IObservable<Unit> Restart(RestartOptions options) {
            Logger.LogMessage("Validating restart options");
            // Null is checked first, so a missing options object short-circuits before AreValid is
            // called on it.
            if (options == null || !options.AreValid()) {
                Logger.LogMessage("Provided restart options were not valid, no restart will be attempted");
                return Observable.Return(Unit.Default);
            }
            // A non-blank service name wins over any process ID or path in the same options; a
            // whitespace-only name counts as blank.
            if (!String.IsNullOrWhiteSpace(options.ServiceName)) {
                return this.RestartNTService(options);
            } else {
                return this.RestartProcess(options);
            }
        }

        public IObservable<Unit> Stop(RestartOptions options) {
            Logger.LogMessage("Validating restart options");
            if (options == null || !options.AreValid()) {
                Logger.LogMessage("Provided stop options were not valid, no stop will be attempted");
                return Observable.Return(Unit.Default);
            }
            if (!String.IsNullOrWhiteSpace(options.ServiceName)) {
                return this.StopNTService(options);
            } else {
                return this.StopProcess(options);
            }
        }

        public IObservable<Unit> Start(RestartOptions options) {
            Logger.LogMessage("Validating restart options");
            if (options == null || !options.AreValid()) {
                Logger.LogMessage("Provided start options were not valid, no start will be attempted");
                return Observable.Return(Unit.Default);
            }
            if (!String.IsNullOrWhiteSpace(options.ServiceName)) {
                return this.StartNTService(options);
            } else {
                return this.StartProcess(options);
            }
        }

        private IObservable<Unit> RestartProcess(RestartOptions options) {

            Logger.LogMessage("Begining restart process...");
            ProcessUtility processUtility = new ProcessUtility();
            return
                processUtility.StopProcess(options.ProcessID, options.ExitOption, this._ProcessWaitForExitTimeout)
                    .Do(r => {
                        Logger.LogMessage("Successfully stopped process [{0}] with id: {1}", options.ProcessPath, options.ProcessID);
                    })
                    .Catch<System.Reactive.Unit, Exception>(ex => {
                        Logger.LogMessage(System.Diagnostics.TraceEventType.Error, ex.Message);
                        return Observable.Return(Unit.Default);
                    })
                    .SelectMany(u => processUtility.StartProcess(options.ProcessPath, options.RestartArgs))
                    .Do(r => {
                        Logger.LogMessage("Successfully started process [{0}] with startup args {1}", options.ProcessPath, options.RestartArgs);
                    });
        }

        private IObservable<Unit> StopProcess(RestartOptions options) {
            Logger.LogMessage("Stopping Process...");
            ProcessUtility processUtility = new ProcessUtility();
            return
                processUtility.StopProcess(options.ProcessID, options.ExitOption, this._ProcessWaitForExitTimeout)
                    .Do(r => {
                        Logger.LogMessage("Successfully stopped process [{0}] with id: {1}", options.ProcessPath, options.ProcessID);
                    })
                    .Catch<System.Reactive.Unit, Exception>(ex => {
                        Logger.LogMessage(System.Diagnostics.TraceEventType.Error, ex.Message);
                        return Observable.Return(Unit.Default);
                    });
        }

        private IObservable<Unit> StartProcess(RestartOptions options) {
            Logger.LogMessage("Begining start process...");
            ProcessUtility processUtility = new ProcessUtility();
            return
                processUtility.StartProcess(options.ProcessPath, options.RestartArgs)
                    .Do(r => {
                        Logger.LogMessage("Successfully started process [{0}] with startup args {1}", options.ProcessPath, options.RestartArgs);
                    });
        }

        private IObservable<Unit> RestartNTService(RestartOptions options) {
            Logger.LogMessage("Begining restart service...");
            ServiceUtility serviceUtility = new ServiceUtility();
            return
                serviceUtility.StopService(options.ServiceName, options.ExitOption, Constants.Restart.ServiceStopTimeout)
                    .SelectMany(u => {
                        return serviceUtility.StartService(options.ServiceName, options.RestartArgs, Constants.Restart.ServiceStartTimeout);
                    });
        }

        private IObservable<Unit> StopNTService(RestartOptions options) {
            Logger.LogMessage("Begining stop service...");
            ServiceUtility serviceUtility = new ServiceUtility();
            return serviceUtility.StopService(options.ServiceName, options.ExitOption, Constants.Restart.ServiceStopTimeout);
        }

        private IObservable<Unit> StartNTService(RestartOptions options) {
            Logger.LogMessage("Begining start service...");
            ServiceUtility serviceUtility = new ServiceUtility();
            return serviceUtility.StartService(options.ServiceName, options.RestartArgs, Constants.Restart.ServiceStartTimeout);
        }
    }
}
