using System;

namespace Daltemex.ScriptClientExtension
{
    /// <summary>
    /// Runs script execution requests
    /// </summary>
    abstract class RunRequester
    {
        /// <summary>
        /// Every request passed to RequestRun goes to this executor; the constructor rejects null,
        /// so it is never null afterwards.
        /// </summary>
        readonly IClientScriptExecutor _executor;
        protected bool _isEnabled;
		
		/// <summary>
		/// Every timestamp the base notifications write comes from here; it is set to UTC in the
		/// constructor and nothing else here reassigns it.
		/// </summary>
		Func<DateTime> _getTime;

		/// <summary>
		/// Indicates whether the requester is enabled or not
		/// </summary>
		public bool IsEnabled
		{
			get { return _isEnabled; }
		}

        protected RunRequester(IClientScriptExecutor executor)
        {
            if(executor == null)
            {
                throw new ArgumentNullException(nameof(executor));
            }
            _executor = executor;
			_getTime = () => DateTime.UtcNow;
		}

        /// <summary>
        /// Enable calls this. Derived classes set _isEnabled here, because IsEnabled only reads it.
        /// </summary>
        protected abstract void OnEnabled();

        protected abstract void OnDisabled();

        /// <summary>
        /// This is the first call when a rule makes a run request.  It's to notify you that the run has been queued and is
        /// ready for processing. The default status is set to Queued.
        /// </summary>
        /// <param name="request"></param>
        protected virtual void OnNotifyScriptTaskRunQueued(ScriptRunRequest request)
        {
			// A null request is ignored here without error. Overrides that read the request after
			// calling base still need their own check.
			if(request == null)
			{
				return;
			}

			// Queued status and queue time are set together, so QueuedDateTime stays on the same
			// UTC clock as the start and end times.
			request.Status = Daltemex.Script.Decorators.ScriptEventStatus.Queued;
			request.QueuedDateTime = _getTime();
        }

        /// <summary>
        /// Called when the executor is about to execute the script in the request.
        /// </summary>
        /// <param name="request"></param>
        protected virtual void OnNotifyScriptTaskRunStarted(ScriptRunRequest request)
        {
			if(request == null)
			{
				return;
			}

			request.Status = Daltemex.Script.Decorators.ScriptEventStatus.Executing;
			// RunStartDateTime is only set here. Callers that read it before the start
			// notification see null.
			request.RunStartDateTime = _getTime() ;
        }

        /// <summary>
        /// Called when the executor has finished attempting to run the requested script.
        /// </summary>
        /// <param name="request"></param>
        protected virtual void OnNotifyScriptTaskRunEnded(ScriptRunRequest request)
        {
			// Unlike queued and started, ended leaves Status as it is; success is carried by
			// RunSuccessful instead.
			if(request != null)
			{
				request.RunEndDateTime = _getTime();
			}
		}

		/// <summary>
		/// Called when the script writes something via the Debug API
		/// </summary>
		/// <param name="request"></param>
        protected virtual void OnNotifyScriptTaskDebugMessageWritten(ScriptRunRequest request)
        {

        }

        /// <summary>
        /// Called when the task writes something via the status API.
        /// </summary>
        /// <param name="request"></param>
        protected virtual void OnNotifyScriptTaskStatusMessageWritten(ScriptRunRequest request)
        {

        }

        /// <summary>
        /// Queues the specified request for processing.
        /// </summary>
        /// <param name="request"></param>
        protected void RequestRun(ScriptRunRequest request)
        {
            // Only queues the request with the executor. The queued, started and ended
            // notifications come back later through ScriptRunRequest.Requestor.
            _executor.AddRunRequest(request);
        }

        /// <summary>
        /// Has no body, so calling it leaves the request queued with the executor.
        /// </summary>
        protected void RemoveRequestRun(ScriptRunRequest request)
        {
        }

        public void NotifyScriptTaskRunQueued(ScriptRunRequest runRequest)
        {
            OnNotifyScriptTaskRunQueued(runRequest);
        }

        public void NotifyScriptTaskRunStarted(ScriptRunRequest runRequest)
        {
            OnNotifyScriptTaskRunStarted(runRequest);
        }

        public void NotifyScriptTaskRunEnded(ScriptRunRequest runRequest)
        {
            OnNotifyScriptTaskRunEnded(runRequest);
        }

        public void NotifyScriptTaskDebugMessageWritten(ScriptRunRequest runRequest)
        {
            OnNotifyScriptTaskDebugMessageWritten(runRequest);
        }

        public void NotifyScriptTaskStatusMessageWritten(ScriptRunRequest runRequest)
        {
            OnNotifyScriptTaskStatusMessageWritten(runRequest);
        }

        public void Enable()
        {
            OnEnabled();
        }

        public void Disable()
        {
            OnDisabled();
        }

		public virtual void AddScriptTask(UnwrappedScriptTask scriptTask)
		{
			
		}

		public virtual void RemoveScriptTask(string scriptTaskId)
		{
			
		}
		
		public virtual void UpdateScriptTask(string scriptTaskId, UnwrappedScriptTask updatedScriptTask)
		{
			
		}
	}
}
