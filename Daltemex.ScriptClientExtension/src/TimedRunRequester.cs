/*
 * Requests Timed-mode script runs on a one-second timer and logs how each run goes. Tasks reach a
 * concurrent table through the constructor, AddScriptTask or UpdateScriptTask, and a task in any
 * other run mode is removed instead. Once enabled, the timer calls CheckSchedules, which issues a
 * request for each active task whose timed settings are ready given its last recorded start and
 * which has no request still in flight. The OnNotify overrides write execution logs and task
 * status as runs are queued, start, write output and end. The end notice removes the request from
 * the in-flight table, so the task can be picked again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Daltemex.Script.RunRequests;

namespace Daltemex.ScriptClientExtension
{
    /// <summary>
    /// Runs the Timed tasks: once a second (while enabled) each task whose schedule
    /// (ScriptTimedSettings: days, hours and interval since its last start) says it is due, and
    /// that has no run queued or running, is requested to run.
    /// </summary>
    internal class TimedRunRequester : RunRequester
    {
        /// <summary>
        /// Period of the timer made in OnEnabled, and so the finest step at which a due task is
        /// noticed: a task that falls due 0.3 s after a tick starts on the next tick, up to a
        /// second later.
        /// </summary>
        private static readonly TimeSpan CheckInterval = TimeSpan.FromSeconds(1);
        private static readonly TraceSource _traceSource = new TraceSource("Timed Run Requester", SourceLevels.All);

        private readonly IScriptExecutionLogsManager _logManager;
        private readonly ITasksStatusManager _taskStatusManager;
        /// <summary>
        /// Keyed by task id; written by add, update and remove while the timer thread reads it,
        /// hence a concurrent dictionary.
        /// </summary>
        private readonly ConcurrentDictionary<string, UnwrappedScriptTask> _runableScriptTasks = new ConcurrentDictionary<string, UnwrappedScriptTask>();
        /// <summary>
        /// UTC time at which CheckSchedules last issued a request for each task; it outlives
        /// UpdateScriptTask and goes with RemoveScriptTask.
        /// </summary>
        private readonly ConcurrentDictionary<string, DateTime> _lastRunStarts = new ConcurrentDictionary<string, DateTime>();
        /// <summary>
        /// Requests issued whose end notice has not arrived yet, keyed by request id; a task with
        /// an entry here is skipped by CheckSchedules.
        /// </summary>
        private readonly ConcurrentDictionary<long, ScriptRunRequest> _activeRunRequests = new ConcurrentDictionary<long, ScriptRunRequest>();
        /// <summary>
        /// Makes the timer's creation in OnEnabled and its disposal in OnDisabled exclusive of each
        /// other.
        /// </summary>
        private readonly object _enableGate = new object();
        private Timer _timer;
        /// <summary>
        /// Last request id handed out; Interlocked.Increment gives 1, 2, 3 and so on, even across
        /// timer callbacks.
        /// </summary>
        private long _requestId;

        public TimedRunRequester(IEnumerable<UnwrappedScriptTask> scriptTasks, IClientScriptExecutor executor, IScriptExecutionLogsManager logManager, ITasksStatusManager taskStatusManager)
            : base(executor)
        {
            if (scriptTasks == null)
            {
                throw new ArgumentNullException("scriptTasks");
            }
            if (logManager == null)
            {
                throw new ArgumentNullException("logManager");
            }
            if (taskStatusManager == null)
            {
                throw new ArgumentNullException("taskStatusManager");
            }
            _logManager = logManager;
            _taskStatusManager = taskStatusManager;
            // The loop runs only after the fields are set, because AddScriptTask calls
            // RemoveScriptTask for a non-Timed task, and that uses _taskStatusManager.
            foreach (var scriptTask in scriptTasks)
            {
                AddScriptTask(scriptTask);
            }
        }

        public override void AddScriptTask(UnwrappedScriptTask scriptTask)
        {
            // A task without an Event counts as a null argument, since its RunMode is read from
            // the Event.
            if (scriptTask == null || scriptTask.Event == null)
            {
                throw new ArgumentNullException("scriptTask");
            }
            // A task that is no longer Timed is removed, which also drops its last start and
            // clears its status, so an earlier Timed version stops running.
            if (scriptTask.Event.RunMode != ScriptRunMode.Timed)
            {
                RemoveScriptTask(scriptTask.Id);
                return;
            }
            // The indexer overwrites any entry with the same id, so adding a task twice keeps the
            // later copy.
            _runableScriptTasks[scriptTask.Id] = scriptTask;
            _traceSource.TraceEvent(TraceEventType.Information, 0, "Script Task Id {0} was added as {1}", scriptTask.Id, scriptTask.Event.RunMode);
        }

        public override void RemoveScriptTask(string scriptTaskId)
        {
            if (scriptTaskId == null)
            {
                throw new ArgumentNullException("scriptTaskId");
            }
            UnwrappedScriptTask removed;
            DateTime lastRun;
            // The TryRemove results are ignored: for an unknown id both are no-ops, and only the
            // status call still runs.
            _runableScriptTasks.TryRemove(scriptTaskId, out removed);
            _lastRunStarts.TryRemove(scriptTaskId, out lastRun);
            _taskStatusManager.RemoveTaskStatus(scriptTaskId);
        }

        /// <summary>The new schedule counts from the task's last start.</summary>
        public override void UpdateScriptTask(string scriptTaskId, UnwrappedScriptTask updatedScriptTask)
        {
            if (updatedScriptTask == null || updatedScriptTask.Event == null)
            {
                throw new ArgumentNullException("updatedScriptTask");
            }
            if (updatedScriptTask.Event.RunMode != ScriptRunMode.Timed)
            {
                RemoveScriptTask(scriptTaskId);
                return;
            }
            // Stored under the given id, not updatedScriptTask.Id, and its entry in _lastRunStarts
            // is left in place.
            _runableScriptTasks[scriptTaskId] = updatedScriptTask;
        }

        protected override void OnEnabled()
        {
            lock (_enableGate)
            {
                _isEnabled = true;
                if (_timer == null)
                {
                    // A due time of zero makes the first check run at once; the null check lets a
                    // second enable keep the running timer.
                    _timer = new Timer(_ => CheckSchedules(), null, TimeSpan.Zero, CheckInterval);
                }
            }
        }

        protected override void OnDisabled()
        {
            lock (_enableGate)
            {
                _isEnabled = false;
                if (_timer != null)
                {
                    // Dispose stops further ticks but does not wait for a callback that is already
                    // running.
                    _timer.Dispose();
                    _timer = null;
                }
            }
        }

        protected override void OnNotifyScriptTaskRunQueued(ScriptRunRequest request)
        {
            base.OnNotifyScriptTaskRunQueued(request);
            _logManager.AddExecutionLogs(request, request.Status, ScriptRunMode.Timed);
        }

        protected override void OnNotifyScriptTaskRunStarted(ScriptRunRequest request)
        {
            base.OnNotifyScriptTaskRunStarted(request);
            _logManager.UpdateScriptTaskInfo(request.TaskId, request.RunMode, request.ManualMode);
            // Falls back to the current UTC time when the request carries no start time.
            _logManager.AddExecutionLogs(request, ScriptLogTimeType.LastRunStart, request.RunStartDateTime.HasValue ? request.RunStartDateTime.Value : DateTime.UtcNow);
        }

        protected override void OnNotifyScriptTaskRunEnded(ScriptRunRequest request)
        {
            base.OnNotifyScriptTaskRunEnded(request);
            var logType = ScriptLogTimeType.LastRunSucceed;
            // A failed run also stores its compact error output as the task's status.
            if (!request.RunSuccessful)
            {
                logType = ScriptLogTimeType.LastRunFail;
                _taskStatusManager.AddTaskStatus(request.TaskId, request.CompactErrorOutput());
            }
            _logManager.AddExecutionLogs(request, logType, request.RunEndDateTime.HasValue ? request.RunEndDateTime.Value : DateTime.UtcNow);
            _logManager.AddExecutionLogs(request, ScriptLogMessageType.Fail, request.CompactErrorOutput());
            _logManager.UpdateExecutionLogs();
            ScriptRunRequest removedRequest;
            // This removal comes after the logging and lets the next CheckSchedules pass start the
            // task again.
            _activeRunRequests.TryRemove(request.Id, out removedRequest);
        }

        protected override void OnNotifyScriptTaskDebugMessageWritten(ScriptRunRequest request)
        {
            _logManager.AddExecutionLogs(request, ScriptLogMessageType.DebugMessage, request.Output.DebugMessage);
        }

        protected override void OnNotifyScriptTaskStatusMessageWritten(ScriptRunRequest request)
        {
            _taskStatusManager.AddTaskStatus(request.TaskId, request.Output.TaskStatus);
        }

        private void CheckSchedules()
        {
            if (!IsEnabled)
            {
                return;
            }
            try
            {
                // ToArray takes a snapshot, so tasks added or removed during the pass don't
                // disturb the loop.
                foreach (var task in _runableScriptTasks.Values.ToArray())
                {
                    DateTime lastRun;
                    // Before a task's first run hasRun is false, and IsReadyForRun receives null.
                    var hasRun = _lastRunStarts.TryGetValue(task.Id, out lastRun);
                    if (_activeRunRequests.Values.Any(r => r.TaskId == task.Id)
                        || !task.Event.IsActive
                        || !task.Event.TimedSettings.IsReadyForRun(hasRun ? lastRun : (DateTime?)null))
                    {
                        continue;
                    }
                    // The start is recorded when the request is issued, not when the run begins,
                    // so the next readiness check counts from this moment.
                    _lastRunStarts[task.Id] = DateTime.UtcNow;
                    var request = new ScriptRunRequest(Interlocked.Increment(ref _requestId), task.Id, ScriptRunMode.Timed)
                    {
                        Requestor = this,
                        ScriptText = task.ScriptText,
                        ScriptPath = task.Event.ScriptName,
                        RequestToken = null
                    };
                    // The entry is added before RequestRun, so an end notice that arrives quickly
                    // still finds it to remove.
                    _activeRunRequests.TryAdd(request.Id, request);
                    RequestRun(request);
                }
            }
            catch (Exception e)
            {
                // OutOfMemoryException is rethrown. Any other error is traced and ends the pass,
                // skipping the tasks not yet checked; the next tick tries again.
                if (e is OutOfMemoryException)
                {
                    throw;
                }
                _traceSource.TraceEvent(TraceEventType.Error, 0, "CheckSchedules {0}", e);
            }
        }
    }
}
