/*
 * Coordinates a script executor with its run requesters and script task sources, exposing enable,
 * disable and shutdown switches plus pass-throughs for queuing script requests. Enable, disable
 * and shutdown walk the requesters in registration order under one lock and then act on the
 * executor, so a change of state reaches every requester before the executor. Requesters and
 * sources are registered after construction, and registration is ignored once the component is
 * shut down. Exceptions from any step are traced and swallowed, except OutOfMemoryException, which
 * is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Daltemex.Script.RunRequests;

namespace Daltemex.ScriptClientExtension
{
    internal class ClientScriptComponent : IClientScriptComponent
    {
        private readonly IClientScriptExecutor _scriptExecutor;
        private readonly List<RunRequester> _runRequestors;
        private readonly List<IMoxieScriptTaskSource> _scriptSources;
        /// <summary>
        /// Serializes enable, disable and shutdown, and guards additions to and reads of the
        /// requester and source lists.
        /// </summary>
        private readonly object stateChangeGate = new object();
        private readonly IScriptTaskManager _scriptTaskManager;
        private readonly IScriptExecutionLogsManager _executionLogManager; 
        private readonly ITasksStatusManager _executionTaskStatusManager;

        public bool IsScriptExecutionEnabled { get; private set; }

        public bool IsShutdown { get; private set; }

        /// <summary>
        /// taskStatusManager is not null-checked; the design-mode component is built with null
        /// here.
        /// </summary>
        public ClientScriptComponent(IClientScriptExecutor scriptExecutor, IScriptExecutionLogsManager executionLogManager, IScriptTaskManager scriptTaskManager, ITasksStatusManager taskStatusManager)
        {
            if (scriptExecutor == null) throw new ArgumentNullException("scriptExecutor");
            if (executionLogManager == null) throw new ArgumentNullException("executionLogManager");
            if (scriptTaskManager == null) throw new ArgumentNullException("scriptTaskManager");

            _scriptExecutor = scriptExecutor;
            _executionLogManager = executionLogManager;
            _executionTaskStatusManager = taskStatusManager;
            _scriptTaskManager = scriptTaskManager;
            _runRequestors = new List<RunRequester>();
            _scriptSources = new List<IMoxieScriptTaskSource>();
        }

        public void EnableScriptExecution()
        {
            // The shutdown check is made before the lock is taken, so the check and the state
            // change are not one atomic step.
            if (IsShutdown) return;
            lock (stateChangeGate)
            {
                try
                {
                    foreach (var requester in _runRequestors)
                    {
                        try
                        {
                            requester.Enable();
                            // Spaces out requester enables by 100 ms each while the lock is held;
                            // with the three runtime requesters, enabling takes about 300 ms
                            // before the executor is reached.
                            System.Threading.Thread.Sleep(100);
                        }
                        catch (Exception e)
                        {
                            // Rethrown into the outer catch, which logs it again and rethrows, so
                            // one out-of-memory failure ends the loop and leaves
                            // IsScriptExecutionEnabled unchanged.
                            if (e is OutOfMemoryException) throw;

                            Trace.TraceError("ClientScriptComponent Run requester enable exception {0}", e);
                        }
                    }

                    // Reached even when some requesters failed to enable; the flag follows only
                    // the executor's outcome.
                    _scriptExecutor.Enable();
                    IsScriptExecutionEnabled = true;
                }
                catch (Exception e)
                {
                    Trace.TraceError("ClientScriptComponent scriptExecutor enable exception {0}", e);
                    if (e is OutOfMemoryException) throw;
                }
            }
        }

        public void DisableScriptExecution()
        {
            if (IsShutdown) return;
            lock (stateChangeGate)
            {
                try
                {
                    foreach (var requester in _runRequestors)
                    {
                        try
                        {
                            requester.Disable();
                        }
                        catch (Exception e)
                        {
                            if (e is OutOfMemoryException) throw;

                            Trace.TraceError("ClientScriptComponent Run requester disable exception {0}", e);
                        }
                    }

                    // If the executor throws, IsScriptExecutionEnabled keeps its previous value
                    // even though the requesters were already disabled.
                    _scriptExecutor.Disable();
                    IsScriptExecutionEnabled = false;
                }
                catch (Exception e)
                {
                    Trace.TraceError("ClientScriptComponent scriptExecutor disable exception {0}", e);
                    if (e is OutOfMemoryException) throw;
                }
            }
        }

        /// <summary>
        /// Unlike enable and disable, this runs even when already shut down, so repeated calls
        /// disable the requesters and call the executor's Shutdown again.
        /// </summary>
        public void Shutdown()
        {
            lock (stateChangeGate)
            {
                try
                {
                    foreach (var requester in _runRequestors)
                    {
                        try
                        {
                            requester.Disable();
                        }
                        catch (Exception e)
                        {
                            Trace.TraceError("ClientScriptComponent Run requester disable exception {0}", e);
                            if (e is OutOfMemoryException) throw;
                        }
                    }

                    _scriptExecutor.Shutdown();
                    // Set only when the executor's Shutdown returned normally; otherwise later
                    // calls to Enable and Disable still go ahead.
                    IsShutdown = true;
                }
                catch (Exception e)
                {
                    Trace.TraceError("ClientScriptComponent Shutdown exception {0}", e);
                    if (e is OutOfMemoryException) throw;
                }
            }
        }

        public void AddScriptSource(IMoxieScriptTaskSource source)
        {
            if (source == null) throw new ArgumentNullException("source");
            // After shutdown the source is dropped without error; the null check above still
            // throws first.
            if (IsShutdown) return;
            lock (stateChangeGate)
            {
                _scriptSources.Add(source);
            }
        }

        public IMoxieScriptTaskSource GetDefaultSource()
        {
            lock (stateChangeGate)
            {
                // The first source added is the default; null when none has been added.
                return _scriptSources.Count > 0 ? _scriptSources[0] : null;
            }
        }

        public IScriptExecutionLogsManager ExecutionLogManager { get { return _executionLogManager; } }

        public ITasksStatusManager ExecutionTaskStatusManager { get { return _executionTaskStatusManager; } }

        internal void AddRunReqester(RunRequester requester)
        {
            if (requester == null) throw new ArgumentNullException("requester");
            if (IsShutdown) return;
            lock (stateChangeGate)
            {
                _runRequestors.Add(requester);
            }
        }

        /// <summary>
        /// Forwards straight to the task manager without checking IsShutdown or taking the lock.
        /// </summary>
        public void AddScriptActionRequest(string requester, string scriptPath, string scriptText)
        {
            _scriptTaskManager.AddScriptActionTask(requester, scriptPath, scriptText);
        }
        public void AddManualScriptRequest(string requester, ScriptCommandInfo scriptCommandInfo, string scriptText)
        {
            _scriptTaskManager.AddManualScriptTask(requester, scriptCommandInfo, scriptText);
        }
    }
}
