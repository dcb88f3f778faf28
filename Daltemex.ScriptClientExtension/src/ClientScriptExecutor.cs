/*
 * Queues script run requests and runs them in the background, with at most 50 active at once. The
 * constructor starts a long-running loop that moves queued requests into runs every 250 ms. Each
 * run uses a fresh execution instance from the factory delegate. A run leaves the active set when
 * its task's continuation fires or when starting it fails. Requests are accepted only while
 * enabled and not shut down; disabling empties the queue, and shutting down cancels the token
 * shared by the loop and every run. Enable, Disable and Shutdown use separate locks, and
 * _isEnabled is read without one.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

using Daltemex.Script.Execution.Management;

namespace Daltemex.ScriptClientExtension
{
    internal class ClientScriptExecutor : IClientScriptExecutor
    {
        const int MaximumActiveRuns = 50;
        internal const int ProcessingTimeCycleInMs = 250;
        private readonly Func<IScriptExecutionInstance> _executionInstanceFactory;
        private readonly Task _processingTask;
        private readonly ConcurrentQueue<ScriptRunRequest> _pendingRequests = new ConcurrentQueue<ScriptRunRequest>();
        /// <summary>
        /// Used as a set keyed by the request itself; the value repeats the key.
        /// </summary>
        private readonly ConcurrentDictionary<ScriptRunRequest, ScriptRunRequest> _activeRequests = new ConcurrentDictionary<ScriptRunRequest, ScriptRunRequest>();
        private readonly object _enableDisableGate = new object();
        private readonly object _shutdownGate = new object();
        private bool _isEnabled;
        private bool _isShutdown;
        private readonly CancellationTokenSource _processingLoopCancellationSource;
        /// <summary>
        /// Static, so every executor writes to the same trace source.
        /// </summary>
        private static readonly TraceSource _traceSource = new TraceSource("Script Task Executor", SourceLevels.All);

        public ClientScriptExecutor(Func<IScriptExecutionInstance> executionInstanceFactory)
        {
            if (executionInstanceFactory == null) throw new ArgumentNullException("executionInstanceFactory");

            _executionInstanceFactory = executionInstanceFactory;
            _processingLoopCancellationSource = new CancellationTokenSource();
            // Starts the loop at construction, before Enable, so it runs while disabled; it stops
            // only after Shutdown cancels the token.
            _processingTask = Task.Factory.StartNew(MainProcessingLoop, _processingLoopCancellationSource.Token, TaskCreationOptions.LongRunning, Task.Factory.Scheduler ?? TaskScheduler.Current);
        }

        public void AddRunRequest(ScriptRunRequest runRequest)
        {
            if (runRequest == null) throw new ArgumentNullException("runRequest");
            // A request without a requestor is rejected with the same parameter name as a null
            // request.
            if (runRequest.Requestor == null)  throw new ArgumentNullException("runRequest");

            AddRunRequestInternal(runRequest);
        }

        public void Enable()
        {
            if (!_isEnabled)
            {
                lock (_enableDisableGate)
                {
                    // Enabling after Shutdown has no effect because _isShutdown is checked here.
                    if (!_isEnabled && !_isShutdown)
                    {
                        _isEnabled = true;
                    }
                }
            }
            // Logs the loop task's status on every call, including when already enabled.
            _traceSource.TraceEvent(TraceEventType.Information, 0, "Processing Task status : {0}", _processingTask.Status);
        }

        public void Disable()
        {
            if (_isEnabled)
            {
                lock (_enableDisableGate)
                {
                    if (_isEnabled)
                    {
                        _isEnabled = false;
                        // Drops everything still queued; requests already dequeued or running are
                        // not affected.
                        ClearPendingRequests();
                    }
                }
            }
        }

        public void Shutdown()
        {
            try
            {
                if (!_isShutdown)
                {
                    lock (_shutdownGate)
                    {
                        if (!_isShutdown)
                        {
                            // Cancelling makes the loop exit after its current sleep, up to 250 ms
                            // later, and cancels continuations still registered with this token.
                            _processingLoopCancellationSource.Cancel();
                            _isShutdown = true;
                            _isEnabled = false;
                        }
                        CancelActiveRuns();
                    }
                }
            }
            catch (Exception e)
            {
                _traceSource.TraceEvent(TraceEventType.Error, 0, "Script Executor Shutdown : {0}", e);
            }
        }

        private void CancelActiveRuns()
        {
        }

        private void ClearPendingRequests()
        {
            try
            {
                // The enabled check stops the draining if Enable runs again concurrently, so newer
                // requests stay queued.
                while (_pendingRequests.Count > 0 && (!_isEnabled))
                {
                    ScriptRunRequest item;
                    _pendingRequests.TryDequeue(out item);
                }
            }
            catch (Exception e)
            {
                _traceSource.TraceEvent(TraceEventType.Error, 0, "Clear Pending Requests on disable : {0}", e);
            }
        }

        private void AddRunRequestInternal(ScriptRunRequest request)
        {
            if (CanProcessAddRequest(request))
            {
                _pendingRequests.Enqueue(request);
                // Only enqueued requests are notified; ignored ones are only traced.
                request.NotifyScriptTaskRunQueued();
                _traceSource.TraceInformation("Queued Script Event: {1} {0}", request.Id, request.RunMode);
            }
            else
            {
               _traceSource.TraceInformation("Script Event ignored {1} {0}", request.Id, request.RunMode);
            }
        }

        private bool CanProcessAddRequest(ScriptRunRequest req)
        {
           return CanProcessRequests() && req != null && _isEnabled;
        }

        private bool CanProcessRequests()
        {
            return !_isShutdown && !_processingLoopCancellationSource.IsCancellationRequested;
        }

        private void MainProcessingLoop()
        {
            while (CanProcessRequests())
            {
                // Passes 55. With 45 runs active and 100 queued, the 50-run cap stops the loop
                // after 5 starts. The 55 limit binds only when dequeued requests do not become
                // active, as while disabled, when up to 55 are discarded per cycle.
                ProcessPendingRuns(MaximumActiveRuns + 5);
                Thread.Sleep(ProcessingTimeCycleInMs);
            }
            _traceSource.TraceEvent(TraceEventType.Error, 0, "MainProcessingLoop will now exit");
        }

        private void ProcessPendingRuns(int maxItems)
        {
            try
            {
                // index starts at 1 and is compared with <=, so at most maxItems requests are
                // dequeued per call.
                int index = 1;
                while (_pendingRequests.Count > 0 && (_activeRequests.Count < MaximumActiveRuns) && (index <= maxItems))
                {
                    index++;
                    ScriptRunRequest pendingRequest;
                    if (_pendingRequests.TryDequeue(out pendingRequest) && pendingRequest != null)
                    {
                        ActivateRun(pendingRequest, _processingLoopCancellationSource.Token);
                    }
                }
            }
            catch (Exception e)
            {
                
                // An ordinary exception ends only this cycle's dequeuing, and the loop tries again
                // after the next sleep; a rethrown OutOfMemoryException ends the loop task itself.
                _traceSource.TraceEvent(TraceEventType.Error, 0, "ProcessPendingRuns : {0}", e);
                if (e is OutOfMemoryException) throw;
            }
        }

        private void ActivateRun(ScriptRunRequest pendingRequest, CancellationToken cancellationToken)
        {
            Action runAction = () =>
            {
                // Created before the try and before the enabled check, so a factory exception
                // escapes to ProcessPendingRuns, and a new instance is built even for a request
                // that is then not run.
                IScriptExecutionInstance scriptInstance = _executionInstanceFactory.Invoke();
                try
                {
                    if (!cancellationToken.IsCancellationRequested && _isEnabled)
                    {
                        // Added before the task starts, so the 50-run cap counts it at once.
                        _activeRequests.TryAdd(pendingRequest, pendingRequest);
                        pendingRequest.NotifyScriptTaskRunStarted();
                        var task = scriptInstance.CreateExecutableRequest(pendingRequest, cancellationToken);
                        // ContinueWith without options fires whether the script task completes,
                        // faults or is cancelled. It is itself cancelled if the token is cancelled
                        // first, and in that case the request stays in _activeRequests.
                        task.ContinueWith(result => HandleSuccessfulRunFinished(pendingRequest), cancellationToken);
						// Task.Start throws on a task that has already started, so
						// CreateExecutableRequest has to return it unstarted.
						task.Start();
                    }
                    else
                    {
                        _traceSource.TraceEvent(TraceEventType.Information, 0, "Run request not executed, processing is now disabled.");
                        // Covers a disable or cancel between the outer check and this one; the
                        // request is told its run ended without starting.
                        pendingRequest.NotifyScriptTaskRunEnded();
                   }
                }
                catch (Exception e)
                {
                    if (e is OutOfMemoryException) throw;
                    _traceSource.TraceEvent(TraceEventType.Error, 0, "Execution of a script has failed: {0}", e);
                    HandleFastFailScriptRunEnd(pendingRequest);
                }
            };

            // When this check fails, the dequeued request is dropped with only a trace entry and
            // gets no end notification.
            if (!cancellationToken.IsCancellationRequested && _isEnabled)
            {
                runAction.Invoke();
            }
            else
            {
                _traceSource.TraceEvent(TraceEventType.Information, 0, "Run request not started, processing is now disabled.");
            }
        }

        /// <summary>
        /// Only removes the request from the active set; no end notification is sent here.
        /// </summary>
        private void HandleSuccessfulRunFinished(ScriptRunRequest runRequest)
        {
            try
            {
                ScriptRunRequest result;
                _activeRequests.TryRemove(runRequest, out result);
            }
            catch (Exception e)
            {
                _traceSource.TraceEvent(TraceEventType.Error, 0, "HandleSuccessfulRunFinished {0}", e);
                if (e is OutOfMemoryException) throw;
            }
        }

        private void HandleFastFailScriptRunEnd(ScriptRunRequest pendingRequest)
        {
            try
            {
                ScriptRunRequest result;
                _activeRequests.TryRemove(pendingRequest, out result);
                // The run is marked failed before listeners are notified, so they see the failure
                // result.
                pendingRequest.RunSuccessful = false;
                pendingRequest.NotifyScriptTaskRunEnded();
            }
            catch (Exception e)
            {
                _traceSource.TraceEvent(TraceEventType.Error, 0, "HandleScriptRunEnd of a script has failed: {0}", e);
                if (e is OutOfMemoryException) throw;
            }
        }

    }
}
