/*
 * Turns unwrapped script tasks into ScriptRunRequests, but only for three of the event run modes.
 * Each request gets an id from an interlocked counter, is kept in a concurrent map and is handed
 * to the base class executor through RequestRun. The request's Notify methods route through its
 * Requestor to the hooks here. The base class stamps the status and times first, then this class
 * writes task info and execution logs to the required log manager. It also writes task status to
 * the optional status manager, and drops the request from the map when it ends. While disabled,
 * incoming tasks are traced and dropped.
 */
using Daltemex.Script.RunRequests;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Daltemex.ScriptClientExtension
{
    /// <summary>
    /// Enqueues manual script-or-task-execution run requests
    /// </summary>
    class ManualRunRequester : RunRequester
    {
        /// <summary>
        /// Last issued request id. Process increments it atomically, so concurrent calls get
        /// distinct ids, starting at 1.
        /// </summary>
        long _requestId = 0;
        readonly IScriptExecutionLogsManager _logManager;
        readonly ITasksStatusManager _taskStatusManager;
        /// <summary>
        /// Requests that have been queued and not yet reported ended, keyed by request id. Process
        /// adds entries and OnNotifyScriptTaskRunEnded removes them.
        /// </summary>
        readonly ConcurrentDictionary<long, ScriptRunRequest> _activeRunRequests = new ConcurrentDictionary<long, ScriptRunRequest>();
        
        public ManualRunRequester(IClientScriptExecutor executor, IScriptExecutionLogsManager logManager, ITasksStatusManager taskStatusManager) : base(executor)
        {
            if (logManager == null)
                throw new ArgumentNullException(nameof(logManager));

            _logManager = logManager;
            // Unlike logManager this may be null. Every use of it checks for null first.
            _taskStatusManager = taskStatusManager;
        }

		/// <summary>
		/// Feed the manual requester by a new task
		/// </summary>
		/// <param name="scriptTask"></param>
		public override void AddScriptTask(UnwrappedScriptTask scriptTask)
		{
			if (scriptTask == null)
				throw new ArgumentNullException(nameof(scriptTask));

			if (scriptTask.Event == null)
				throw new ArgumentNullException(nameof(scriptTask));


			// Only these three run modes start a run. A task with any other mode passes the checks
			// but is silently ignored.
			if ((scriptTask.Event.RunMode == ScriptRunMode.ScheduledPlatformTime) ||
				(scriptTask.Event.RunMode == ScriptRunMode.RunWithPresentation) ||
				(scriptTask.Event.RunMode == ScriptRunMode.UseLastRun))
			{
				Process(scriptTask);
			}
		}
		
		/// <summary>
		/// Only clears any stored status for the task. A request already handed to the executor is
		/// left alone.
		/// </summary>
		public override void RemoveScriptTask(string scriptTaskId)
		{
			if (_taskStatusManager != null)
			{
				_taskStatusManager.RemoveTaskStatus(scriptTaskId);
			}
		}
		
		public override void UpdateScriptTask(string scriptTaskId, UnwrappedScriptTask updatedScriptTask)
		{
			
		}

		/// <summary>
		/// Enable and Disable reach here. Process reads the flag through IsEnabled before queuing
		/// anything.
		/// </summary>
		protected override void OnEnabled()
        {
            _isEnabled = true;
        }

        protected override void OnDisabled()
        {
            _isEnabled = false;
        }

        protected override void OnNotifyScriptTaskRunQueued(ScriptRunRequest request)
        {
            // The base call goes first so that Status is Queued and QueuedDateTime is set before
            // request.Status is logged below.
            base.OnNotifyScriptTaskRunQueued(request);
            _logManager.UpdateScriptTaskInfo(request.TaskId, request.RunMode, request.ManualMode);
            _logManager.AddExecutionLogs(request, request.Status, request.ManualMode);
        }

        protected override void OnNotifyScriptTaskRunStarted(ScriptRunRequest request)
        {
            // The base call stamps RunStartDateTime, which is the time logged below. UtcNow is
            // used only if that value is still unset.
            base.OnNotifyScriptTaskRunStarted(request);
            _logManager.UpdateScriptTaskInfo(request.TaskId, request.RunMode, request.ManualMode);
            _logManager.AddExecutionLogs(request, ScriptLogTimeType.LastRunStart, (request.RunStartDateTime.HasValue ? request.RunStartDateTime.Value : DateTime.UtcNow));
        }

        protected override void OnNotifyScriptTaskRunEnded(ScriptRunRequest request)
        {
            base.OnNotifyScriptTaskRunEnded(request);
            // Defaults to success. A failed run switches to LastRunFail and, if a status manager
            // exists, records the compacted error lines as the task's status.
            var scriptStatusEventType = ScriptLogTimeType.LastRunSucceed;
            if(!request.RunSuccessful)
            {
                scriptStatusEventType = ScriptLogTimeType.LastRunFail;
                _taskStatusManager?.AddTaskStatus(request.TaskId, request.CompactErrorOutput());
            }
            _logManager.AddExecutionLogs(request, scriptStatusEventType, (request.RunEndDateTime.HasValue ? request.RunEndDateTime.Value : DateTime.UtcNow));
            // Added on every end. CompactErrorOutput returns an empty string when Output or its
            // Errors is null, otherwise one error per line.
            _logManager.AddExecutionLogs(request, ScriptLogMessageType.Fail, request.CompactErrorOutput());
            
            // Runs only after all end-of-run entries have been added for this request.
            _logManager.UpdateExecutionLogs();
            ScriptRunRequest removedRequest;
            // TryRemove tolerates a request that is not in the map, and its result is not used.
            _activeRunRequests.TryRemove(request.Id, out removedRequest);
        }

        protected override void OnNotifyScriptTaskDebugMessageWritten(ScriptRunRequest request)
        {
            _logManager.AddExecutionLogs(request, ScriptLogMessageType.DebugMessage, request.Output.DebugMessage);
        }

        protected override void OnNotifyScriptTaskStatusMessageWritten(ScriptRunRequest request)
        {
            _taskStatusManager?.AddTaskStatus(request.TaskId, request.Output.TaskStatus);
        }

		private void Process(UnwrappedScriptTask task)
		{
			// A disabled requester consumes no id and queues nothing.
			if (!IsEnabled)
			{
				Trace.TraceInformation("ManualRunRequester is disabled. Request to run {0} is ignored.", task.Id);
				return;
			}

            // Three calls, even from different threads, yield 1, 2 and 3 in some order.
            var requestId = System.Threading.Interlocked.Increment(ref _requestId);

            var request = new ScriptRunRequest(requestId, task.Id, task.Event.RunMode)
            {
                Requestor = this,
                ScriptText = task.ScriptText,
                Context = null,
                RequestToken = null
            };
            // ManualMode and Context come from the task, and ScriptPath from the event's
            // ScriptName. These assignments override the initializer values.
            request.ManualMode = task.ManualMode;
            request.Context = task.Context;
            request.ScriptPath = task.Event.ScriptName;
            
          
			// Added before RequestRun so the entry already exists if the executor reports the
			// run's end before RequestRun returns.
			_activeRunRequests.TryAdd(requestId, request);
            RequestRun(request);
		}
	}
}
