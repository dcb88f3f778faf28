/*
 * Turns a script string into one complete run on a shared IronPython engine. Run and
 * RunClientHosted differ only in how they build the Application object, the changed-item text, the
 * mode and the task id; both end in Execute. Execute fills a fresh scope with the API objects,
 * compiles, executes under cancellation, gathers errors, captures the final variables, raises the
 * result event, logs the run, detaches its listeners and disposes the run's objects before
 * RunEnded. All runners share one engine, while each runner keeps its own script, run times and
 * collected debug lines. Compile errors and script exceptions become error strings instead of
 * escaping, except OutOfMemoryException and the optional throw at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Daltemex.Data;
using Daltemex.Script.Api;
using Daltemex.Script.Api.Concrete;
using Daltemex.Script.Api.Concrete.V3;
using Daltemex.Script.Execution.Properties;
using Daltemex.Script.Execution.ScriptExecutionLogs;
using IronPython.Hosting;
using IronPython.Runtime.Exceptions;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;

namespace Daltemex.Script.Execution
{
    /// <summary>
    /// Compiles and runs one script with IronPython (Python 3.4, IronPython 3.4.2) against a
    /// data-server connection. The script finds the object model of the script API (048) in its
    /// globals: Application (data, sheets, cells, applications, items), Context (the changed
    /// item that started the run), Debug, TaskStatus, Environment and Converter. A run raises
    /// RunStartChanged, then RunSucceeded or RunFailed, then RunEnded; its debug and task-status
    /// lines come as DebugMessageWritten and TaskStatusMessageWritten. Each run is written to
    /// the script execution log when one is built (ScriptExecutionLoggerInstanceManager).
    /// </summary>
    public class ScriptRunner
    {
        /// <summary>
        /// One engine per process, created on first use; ExecutionAndPublication gives concurrent
        /// first callers the same instance.
        /// </summary>
        private static readonly Lazy<ScriptEngine> _Engine = new Lazy<ScriptEngine>(Python.CreateEngine, LazyThreadSafetyMode.ExecutionAndPublication);
        /// <summary>
        /// The globals the runner itself injects; GetVariableValues leaves them out of the final
        /// variables.
        /// </summary>
        private static readonly string[] _ApiVariableNames = { "Application", "Context", "Debug", "TaskStatus", "Environment", "Converter" };

        private readonly string _Script;
        /// <summary>
        /// The debug lines this runner has received, filled by the debug handler and copied when a
        /// run is logged; access is guarded by locking the list itself.
        /// </summary>
        private readonly List<string> _DebugLines = new List<string>();
        private DateTime? _RunStart;

        public ScriptRunner(string script)
        {
            // A null script runs as an empty one, which compiles to no statements.
            _Script = script ?? string.Empty;
            FinalVariableValues = new string[0];
            // With CancellationToken.None the run cannot be cancelled and executes without a trace
            // hook.
            ScriptCancellationToken = CancellationToken.None;
        }

        public event EventHandler RunStartChanged;

        public event EventHandler RunSucceeded;

        public event EventHandler<RunFailedEventArgs> RunFailed;

        public event EventHandler RunEnded;

        public event EventHandler<DebugMessageEventArgs> DebugMessageWritten;

        public event EventHandler<DebugMessageEventArgs> TaskStatusMessageWritten;

        public string Script
        {
            get { return _Script; }
        }

        /// <summary>Cancels the run: the script stops at its next line, a data wait at once.</summary>
        public CancellationToken ScriptCancellationToken { get; set; }

        public DateTime? RunStart
        {
            get { return _RunStart; }
            private set
            {
                // Every assignment, including the one at the start of each run, raises
                // RunStartChanged.
                _RunStart = value;
                var handler = RunStartChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Set once the script has finished or failed; no event is raised for it.
        /// </summary>
        public DateTime? RunEnd { get; private set; }

        /// <summary>The script's own global variables when it ended, as "name = value" lines.</summary>
        public string[] FinalVariableValues { get; private set; }

        internal static ScriptEngine CreateEngine()
        {
            return _Engine.Value;
        }

        /// <summary>The workspace (the first four names) of the script's path; null when the path is shorter.</summary>
        public string GetCurrentWorkspacePath(ContextInformation contextInformation)
        {
            return contextInformation == null ? null : ContextInformation.GetWorspacePathFromString(contextInformation.ScriptPath);
        }

        /// <summary>
        /// Runs the script in this process (a task of the engine, or a test run of the editor).
        /// </summary>
        /// <param name="changedItem">The locator of the item whose change started the run; null or empty when none did.</param>
        /// <param name="scriptPath">The path of the script item.</param>
        /// <param name="throwOnError">When true, a failed run ends with an exception carrying its errors.</param>
        public void Run(BackboneConnection connection, string changedItem, string scriptPath, bool throwOnError)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            // Data sources are built for the connection before the Application object that works
            // with it is made.
            ApiDataSourcesBootstrap.BuildDataSources(connection);
            var disposer = new Disposer();
            var contextInformation = new ContextInformation { ScriptPath = scriptPath };
            var application = new Application(connection, disposer, GetCurrentWorkspacePath(contextInformation), ScriptCancellationToken);
            // A blank changed item is passed as null and any other one trimmed; mode and task are
            // null, so no task line is written and the log record has empty run details.
            Execute(application, disposer, string.IsNullOrWhiteSpace(changedItem) ? null : changedItem.Trim(), scriptPath, null, null, throwOnError);
        }

        /// <summary>
        /// Runs the script for the client task engine (031): the host gives the run's context
        /// (workspace, cancellation, metadata and sheet offsets), the mode and the task.
        /// </summary>
        public void RunClientHosted(BackboneConnection connection, ContextInformation contextInformation, HostExtendedContextInformation hostInformation, string mode, string taskId)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            if (hostInformation == null)
            {
                throw new ArgumentNullException("hostInformation");
            }
            // Only a token given by the host replaces the current one; without it the token
            // already set on the runner stays.
            if (hostInformation.ScriptCancellationToken.HasValue)
            {
                ScriptCancellationToken = hostInformation.ScriptCancellationToken.Value;
            }
            var disposer = new Disposer();
            var application = new Application(connection, disposer, hostInformation);
            string changedItem = null;
            // Example: location "/Plant/Line1", sheet "Data" and cell "B2" give
            // "/Plant/Line1|Data!B2"; without a cell name there is no changed item.
            if (contextInformation != null && !string.IsNullOrEmpty(contextInformation.CellName))
            {
                changedItem = contextInformation.Location + "|" + contextInformation.SheetName + "!" + contextInformation.CellName;
            }
            // Host runs never throw on failure; they report through RunFailed instead.
            Execute(application, disposer, changedItem, contextInformation == null ? null : contextInformation.ScriptPath, mode, taskId, false);
        }

        /// <summary>
        /// Lets a subclass add its own details to the log record of the run, or cancel logging it.
        /// </summary>
        protected virtual void OnAddInformationToLogItem(ScriptExecutionDynamicValues logItem, bool fail, out bool cancelLogging)
        {
            // By default every run is logged.
            cancelLogging = false;
        }

        private void Execute(Application application, Disposer disposer, string changedItem, string scriptPath, string mode, string taskId, bool throwOnError)
        {
            var engine = CreateEngine();
            var debugListener = new DebugListener();
            // Subscribing before the first WriteLine puts the task and path lines into the
            // collected lines and the DebugMessageWritten event.
            debugListener.MessageWritten += DebugListener_MessageWritten;
            var statusListener = new TaskStatusListener();
            statusListener.TaskStatusWritten += StatusListener_TaskStatusWritten;
            var debug = new Debug(debugListener);

            // A task id marks a task run: it adds a task line and selects the task start and end
            // texts.
            if (taskId != null)
            {
                debug.WriteLine(string.Format(Resources.TaskPath, taskId));
            }
            if (!string.IsNullOrEmpty(scriptPath))
            {
                debug.WriteLine(string.Format(Resources.ScriptPath, scriptPath));
            }

            // Each run gets a new scope, so one run's variables do not carry into the next even
            // though the engine is shared.
            var scope = engine.CreateScope();
            scope.SetVariable("Application", application);
            scope.SetVariable("Context", new Context(changedItem));
            scope.SetVariable("Debug", debug);
            scope.SetVariable("TaskStatus", new Daltemex.Script.Api.Concrete.TaskStatus(statusListener));
            scope.SetVariable("Environment", new Daltemex.Script.Api.Concrete.Environment());
            scope.SetVariable("Converter", new Converter());

            var errors = new List<string>();
            Exception exception = null;
            debug.WriteLine(taskId != null ? Resources.TaskRunStart : Resources.ScriptRunStart);
            RunStart = DateTime.Now;
            try
            {
                var listener = new ScriptErrorListener();
                // Compiled as a statement block; compile problems are gathered by the listener
                // rather than thrown.
                var compiled = engine.CreateScriptSourceFromString(_Script, SourceCodeKind.Statements).Compile(listener);
                // A null result or any listed error counts as a compile failure, and the script is
                // then not executed.
                if (compiled == null || listener.NumberOfErrors > 0)
                {
                    errors.AddRange(listener.Errors);
                }
                else
                {
                    ExecuteCancellable(engine, compiled, scope);
                }
            }
            catch (Exception ex)
            {
                // Out of memory propagates at once, so none of the end steps below run: no RunEnd,
                // no events, no log and no cleanup.
                if (ex is OutOfMemoryException)
                {
                    throw;
                }
                exception = ex;
                // A cancellation is reported by its message alone; any other exception is
                // formatted by the engine's exception service.
                errors.Add(ex is OperationCanceledException ? ex.Message : engine.GetService<ExceptionOperations>().FormatException(ex));
            }
            RunEnd = DateTime.Now;
            // Taken after a failure too, so variables assigned before the error still appear.
            FinalVariableValues = GetVariableValues(scope);

            // Any error, compile or runtime, makes the run failed.
            var failed = errors.Count > 0;
            foreach (var error in errors)
            {
                debug.WriteLine(string.Format(Resources.ScriptRunError, error));
            }
            var result = failed ? "Failed" : "Succeeded";
            debug.WriteLine(string.Format(taskId != null ? Resources.TaskRunEnd : Resources.ScriptRunEnd, result));
            if (failed)
            {
                // The result event fires before the run is logged and before the API objects are
                // cleaned up.
                RunFailed?.Invoke(this, new RunFailedEventArgs(errors.ToArray()));
            }
            else
            {
                RunSucceeded?.Invoke(this, EventArgs.Empty);
            }

            WriteLog(changedItem, mode, errors, exception, failed);
            // The listeners are detached only after logging, so the end lines written above are
            // part of the logged debug lines.
            debugListener.MessageWritten -= DebugListener_MessageWritten;
            statusListener.TaskStatusWritten -= StatusListener_TaskStatusWritten;
            // The API objects are cleaned up and the disposer run before RunEnded, so RunEnded
            // handlers see the run fully finished.
            application.CleanUpAPIObjects();
            disposer.Dispose();
            RunEnded?.Invoke(this, EventArgs.Empty);

            if (failed && throwOnError)
            {
                // The joined errors form the message, and the caught exception, which is null
                // after compile errors, becomes the inner exception.
                throw new InvalidOperationException(string.Join(System.Environment.NewLine, errors), exception);
            }
        }

        /// <summary>Runs the compiled code; while the token can be cancelled, each line checks it.</summary>
        private void ExecuteCancellable(ScriptEngine engine, CompiledCode compiled, ScriptScope scope)
        {
            var token = ScriptCancellationToken;
            // A token that is already cancelled stops the run before any script line executes.
            token.ThrowIfCancellationRequested();
            if (!token.CanBeCanceled)
            {
                compiled.Execute(scope);
                return;
            }
            TracebackDelegate trace = null;
            // The hook checks the token on each trace event and returns itself so that tracing
            // continues in nested frames; the OperationCanceledException it throws leaves through
            // compiled.Execute and reaches Execute's catch.
            trace = (frame, result, payload) =>
            {
                token.ThrowIfCancellationRequested();
                return trace;
            };
            engine.SetTrace(trace);
            try
            {
                compiled.Execute(scope);
            }
            finally
            {
                // Clearing the hook in finally keeps the shared engine from tracing later runs
                // with this token.
                engine.SetTrace(null);
            }
        }

        private static string[] GetVariableValues(ScriptScope scope)
        {
            var values = new List<string>();
            foreach (var pair in scope.GetItems())
            {
                object value = pair.Value;
                // Skips dunder names, the injected API globals, and delegates, types, Python
                // functions, modules and classes; a script ending with x = 5, s = None and def
                // f(): pass yields "x = 5" and "s = None".
                if (pair.Key.StartsWith("__", StringComparison.Ordinal) || _ApiVariableNames.Contains(pair.Key)
                    || value is Delegate || value is Type || value is IronPython.Runtime.PythonFunction || value is IronPython.Runtime.PythonModule
                    || value is IronPython.Runtime.Types.PythonType)
                {
                    continue;
                }
                values.Add(pair.Key + " = " + (value == null ? "None" : value.ToString()));
            }
            return values.ToArray();
        }

        /// <summary>The display text of the run mode (or manual mode) name the engine gives; other names stay as they are.</summary>
        private static string GetRunModeText(string mode)
        {
            // Several engine names share one display text, so "Timed" and "Scheduled" both give
            // the timed text; an unknown name such as "Custom" is returned unchanged.
            switch (mode)
            {
                case "Manual":
                case "ManuallyRun":
                case "Simulation":
                case "ScheduledPlatformTime":
                case "Soft":
                    return Resources.RunModeManual;
                case "Hard":
                case "ScriptAction":
                    return Resources.RunModeScriptAction;
                case "Player":
                case "PlayerManager":
                    return Resources.RunModePlayerManager;
                case "Timed":
                case "Scheduled":
                    return Resources.RunModeTimed;
                case "ValueChanged":
                case "CommWatchOnTime":
                    return Resources.RunModeValueChange;
                case "RunWithPresentation":
                case "UseLastRun":
                    return Resources.RunModeOnStartup;
                default:
                    return mode;
            }
        }

        private void WriteLog(string changedItem, string mode, List<string> errors, Exception exception, bool failed)
        {
            // When no logger has been built, runs are not logged at all.
            var logger = ScriptExecutionLoggerInstanceManager.Instance;
            if (logger == null)
            {
                return;
            }
            string[] debugLines;
            // Copied under the same lock the debug handler adds under, so the copy is not taken
            // while a line is being added.
            lock (_DebugLines)
            {
                debugLines = _DebugLines.ToArray();
            }
            // The subject uses the script run's end text for task runs too; RunDetails is empty
            // when no mode was given.
            var logItem = new ScriptExecutionDynamicValues
            {
                Subject = string.Format(Resources.ScriptRunEnd, failed ? "Failed" : "Succeeded"),
                Script = _Script,
                Errors = string.Join(System.Environment.NewLine, errors),
                Exception = exception == null ? string.Empty : exception.ToString(),
                RunDetails = mode == null ? string.Empty : GetRunModeText(mode),
                ScriptEngine = logger.ApplicationName,
                ScriptEngineHostName = System.Environment.MachineName,
                DebugLines = string.Join(System.Environment.NewLine, debugLines),
                Variables = string.Join(System.Environment.NewLine, FinalVariableValues),
                ChangedBackboneDataItem = changedItem ?? string.Empty
            };
            bool cancelLogging;
            // A subclass may add fields to the record or set cancelLogging to skip it.
            OnAddInformationToLogItem(logItem, failed, out cancelLogging);
            if (!cancelLogging)
            {
                string[] logErrors;
                // RunStart and RunEnd both hold values here, because Execute sets them before
                // calling WriteLog.
                if (!logger.TryLog(logItem, RunStart.Value, RunEnd.Value, out logErrors))
                {
                    // A logging failure is only traced; it does not change the run's result.
                    System.Diagnostics.Trace.TraceError("The script run could not be logged: {0}", string.Join("; ", logErrors ?? new string[0]));
                }
            }
        }

        private void DebugListener_MessageWritten(object sender, DebugMessageEventArgs e)
        {
            lock (_DebugLines)
            {
                _DebugLines.Add(e.Message);
            }
            // Forwarded after the line has been stored for the log.
            DebugMessageWritten?.Invoke(this, e);
        }

        private void StatusListener_TaskStatusWritten(object sender, DebugMessageEventArgs e)
        {
            // Status lines are forwarded but are neither collected nor logged.
            TaskStatusMessageWritten?.Invoke(this, e);
        }
    }
}
