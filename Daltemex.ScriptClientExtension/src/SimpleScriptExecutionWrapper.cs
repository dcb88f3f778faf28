/*
 * Runs one script request on the client. CreateExecutableRequest takes the script out of its XML
 * wrapper, builds a ScriptRunner, hooks its events and returns an unstarted Task; when that task
 * is started, it sets up the host context and runs the script against the backbone connection. The
 * runner's events write success, errors, debug and status messages into the request's output and
 * raise the request's notifications. RunEnded, or an exception during start-up, triggers
 * RunEndCleanUp, which copies the final output, unhooks the events, disposes the API helper and
 * signals the end of the run. State lives in fields, so a second CreateExecutableRequest call
 * replaces the first call's request and runner.
 */
namespace Daltemex.ScriptClientExtension
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Daltemex.Data;
    using Daltemex.Script;
    using Daltemex.Script.Api.Concrete;
    using Daltemex.Script.Common;
    using Daltemex.Script.Execution;
    using System.Xml.Linq;

    public sealed class SimpleScriptExecutionWrapper : IScriptExecutionInstance
    {
        /// <summary>
        /// Name of the child element whose text ExtractScriptCode takes as the script; it is public
        /// and writable, so it can be changed before a request is created.
        /// </summary>
        public string ScriptElementName = "Script";
        private readonly BackboneConnection _connection;
        private readonly List<string> _debugMessageLog = new List<string>();
        /// <summary>
        /// Errors collected over the run; they are copied into the request output on failure and
        /// again at cleanup.
        /// </summary>
        private readonly List<string> _errorOutput = new List<string>();
        private ApplicationSpecificCoreAPIImplementors _apiHelper;
        private ScriptRunRequest _runRequest;
        private ScriptRunner _scriptRunner;
        private Task<ScriptRunRequest> _task;

        public SimpleScriptExecutionWrapper(
            BackboneConnection connection,
            ApplicationSpecificCoreAPIImplementors apiHelper)
        {
            if (apiHelper == null)
            {
                throw new ArgumentNullException("apiHelper");
            }
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }

            _connection = connection;
            _apiHelper = apiHelper;
        }

        /// <summary>
        /// Constructor for mocking.
        /// </summary>
        internal SimpleScriptExecutionWrapper()
        {
        }

        /// <summary>
        /// The returned task is created but not started, so the caller must start it; if the token
        /// is cancelled before then, the callback does not run.
        /// </summary>
        public Task<ScriptRunRequest> CreateExecutableRequest(ScriptRunRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }
            _runRequest = request;

            // The item is an Daltemex 13 Data package "macro" - an XML blob that includes the script in question.
            // We have to extract that first.
            string scriptCode = ExtractScriptCode(request.ScriptText);
            _scriptRunner = new ScriptRunner(scriptCode);
            _scriptRunner.RunEnded += ScriptRunner_RunEnded;
            _scriptRunner.RunSucceeded += ScriptRunner_RunSucceeded;
            _scriptRunner.RunFailed += ScriptRunner_RunFailed;
            _scriptRunner.DebugMessageWritten += _ScriptRunner_DebugMessageWritten;
            _scriptRunner.TaskStatusMessageWritten += _ScriptRunner_TaskStatusMessageWritten;
            Func<ScriptRunRequest> runRequestCallback = () =>
            {
                HostExtendedContextInformation hostExtendedContextInformation = null;
                try
                {
                    hostExtendedContextInformation = HostExtendedContextInformation.GetInstance(_connection.Dispatcher, _apiHelper.GetApplicationMetadata, _apiHelper.GetPlayerSheetOffsets);
                    hostExtendedContextInformation.SetApplicationRestartImplementation(_apiHelper.RestartApplication);
                    hostExtendedContextInformation.SetApplicationRebootmplementation(_apiHelper.RebootHostComputer);
                    ContextInformation ci = null;
                    ci = new ContextInformation();
                    ci.ScriptPath = request.ScriptPath;

                    hostExtendedContextInformation.CurrentWorkspacePath = _scriptRunner.GetCurrentWorkspacePath(ci);

                    // With a context, the locator is split across three levels: the grandparent's
                    // path becomes Location, the parent's name becomes SheetName, and the
                    // locator's own name becomes CellName.
                    if (!string.IsNullOrWhiteSpace(request.Context))
                    {
                        Locator loc = request.Context;
                        ci.Location = loc.Parent.Parent.Path;
                        ci.SheetName = loc.Parent.Name;
                        ci.CellName = loc.Name;
                    }
                    EnsureScriptRunRequestCancellationSource(request);
                    // A cancellation source on the request takes precedence; otherwise the token
                    // passed in is used.
                    hostExtendedContextInformation.ScriptCancellationToken = request.ScriptRunCancellationSource != null
                        ? request.ScriptRunCancellationSource.Token
                        : cancellationToken;
                    _scriptRunner.RunClientHosted(_connection, ci, hostExtendedContextInformation, GetRunModeString(request), request.TaskId);

                }
                catch (Exception ex)
                {
                    // A failure before or during the run call is recorded as an error, and
                    // RunEndCleanUp is called at once, so the request is still told that the run
                    // ended.
                    _errorOutput.Add(System.Environment.NewLine + "Run Generated an Unhandled Exception: " + ex.Message);
                    RunEndCleanUp();
                }

                if (hostExtendedContextInformation != null)
                {
                    hostExtendedContextInformation.Cleanup();
                }
                // RunEndCleanUp sets _apiHelper to null, so when cleanup has already run, this
                // check skips a second Dispose.
                if (_apiHelper != null)
                {
                    _apiHelper.Dispose();
                }

                // Returns the request object itself; the event handlers have filled in its Output
                // and RunSuccessful.
                return _runRequest;
            };
            _task = new Task<ScriptRunRequest>(runRequestCallback, cancellationToken);
            return _task;
        }

        /// <summary>
        /// The manual mode wins: Soft, Hard and Undefined return their own names, and only some
        /// other manual mode value falls through to the run mode's name.
        /// </summary>
        private string GetRunModeString(ScriptRunRequest request)
        {
            if (request.ManualMode == ScriptManualModeType.Soft)
            {
                return ScriptManualModeType.Soft.ToString();
            }
            else if (request.ManualMode == ScriptManualModeType.Hard)
            {
                return ScriptManualModeType.Hard.ToString();
            }
            else if (request.ManualMode == ScriptManualModeType.Undefined)
            {
                return ScriptManualModeType.Undefined.ToString();
            }
            return request.RunMode.ToString();
        }

        /// <summary>
        /// Builds a fresh output from the collected errors and adds the runner's final variables
        /// only while a runner exists; after cleanup the runner is null and Variables is left
        /// unset.
        /// </summary>
        public ScriptExecutionOutput GetExecutionOutput()
        {
            ScriptExecutionOutput output = new ScriptExecutionOutput()
            {
                Errors = _errorOutput.ToArray(),
            };
            if (_scriptRunner != null)
            {
                output.Variables = _scriptRunner.FinalVariableValues;
            }

            return output;
        }

        private static void EnsureScriptRunRequestCancellationSource(ScriptRunRequest request)
        {
        }

        /// <summary>
        /// Returns the input unchanged when it is not parseable XML or has no direct child with
        /// that name; a parse failure is traced, not thrown.
        /// </summary>
        private string ExtractScriptCode(string xml)
        {
            string script = xml;
            try
            {
                XElement root = XElement.Parse(xml);
                XElement val = root.Elements(ScriptElementName).FirstOrDefault();
                if (val != null)
                {
                    script = val.Value;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("Ex: {0}", ex);
            }

            return script;
        }

        /// <summary>
        /// Order matters here: output is copied from the runner before the runner is unhooked and
        /// dropped, and the end notification is raised last, so listeners see the final errors and
        /// variables.
        /// </summary>
        private void RunEndCleanUp()
        {
            _runRequest.Output.Errors = _errorOutput.ToArray();
            if (_scriptRunner != null)
            {
                _runRequest.Output.Variables = _scriptRunner.FinalVariableValues;
                _scriptRunner.RunEnded -= ScriptRunner_RunEnded;
                _scriptRunner.RunSucceeded -= ScriptRunner_RunSucceeded;
                _scriptRunner.RunFailed -= ScriptRunner_RunFailed;
                _scriptRunner.DebugMessageWritten -= _ScriptRunner_DebugMessageWritten;
                _scriptRunner.TaskStatusMessageWritten -= _ScriptRunner_TaskStatusMessageWritten;
            }
            _scriptRunner = null;
            if (_apiHelper != null)
            {
                _apiHelper.Dispose();
            }
            _apiHelper = null;
            _runRequest.NotifyScriptTaskRunEnded();
        }

        private void ScriptRunner_RunEnded(object sender, EventArgs e)
        {
            RunEndCleanUp();
        }

        private void ScriptRunner_RunFailed(object sender, RunFailedEventArgs e)
        {
            _runRequest.RunSuccessful = false;
            // Errors accumulate across calls, and the output's array is rebuilt each time, so it
            // already holds them before the run ends.
            _errorOutput.AddRange(e.Errors);
            _runRequest.Output.Errors = _errorOutput.ToArray();
        }

        private void ScriptRunner_RunSucceeded(object sender, EventArgs e)
        {
            _runRequest.RunSuccessful = true;
        }

        private void _ScriptRunner_DebugMessageWritten(object sender, Script.Api.DebugMessageEventArgs e)
        {
            // Only the latest debug message is kept in the output, so listeners must read it on
            // each notification.
            _runRequest.Output.DebugMessage = e.Message;
            _runRequest.NotifyScriptTaskDebugMessageWritten();
        }

        /// <summary>
        /// Fires when a task status message is raised by the script task: 
        /// </summary>
        private void _ScriptRunner_TaskStatusMessageWritten(object sender, Script.Api.DebugMessageEventArgs e)
        {
            _runRequest.Output.TaskStatus = e.Message;
            _runRequest.NotifyScriptTaskStatusMessageWritten();
        }

    }
}
