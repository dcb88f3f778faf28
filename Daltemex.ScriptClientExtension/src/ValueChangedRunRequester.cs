/*
 * Runs script tasks when watched data values change. Tasks are kept by id. While the requester is
 * enabled, each task gets one watcher from the injected factory; the requester subscribes to the
 * watcher's change event and starts it on the watcher's dispatcher. A change event moves to a
 * thread-pool task, is checked against the enabled flag and both maps, and becomes a
 * ScriptRunRequest with a fresh id that is passed to RequestRun. The base class then calls the
 * OnNotify overrides as the run is queued, started, writes messages and ends, and these forward to
 * the log and task status managers. Disabling stops watchers but keeps them, while removing a task
 * destroys its watcher.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Daltemex.Script.Execution.Management;
using Daltemex.Script.RunRequests;
using System.Windows.Threading;


namespace Daltemex.ScriptClientExtension
{
    internal class ValueChangedRunRequester: RunRequester
    {
        private readonly IScriptExecutionLogsManager _logManager;
        private readonly ConcurrentDictionary<long, ScriptRunRequest> _activeRunRequests = new ConcurrentDictionary<long, ScriptRunRequest>();
        /// <summary>
        /// Serializes OnEnabled and OnDisabled so wiring and stopping of watchers cannot
        /// interleave; add, remove and update do not take it.
        /// </summary>
        private readonly object _enableGate = new object();
        /// <summary>
        /// Task entries by task id. FreeThreadedCall reads the task from here on every fire, so the
        /// script text and name used for a run are whatever is stored at that moment.
        /// </summary>
        private readonly ConcurrentDictionary<string, UnwrappedScriptTask> _runableScriptTasks = new ConcurrentDictionary<string, UnwrappedScriptTask>();
        /// <summary>
        /// At most one watcher per task id, because entries go in through TryAdd. Disabling leaves
        /// entries in place for reuse; only StopWatchers with destroy set removes them.
        /// </summary>
        private readonly ConcurrentDictionary<string, ScriptEventLocatorWatcherDispatcherBound> _scriptEventWatchers = new ConcurrentDictionary<string, ScriptEventLocatorWatcherDispatcherBound>();
        /// <summary>
        /// Called only when a task has no watcher yet during wiring; a null result is logged and
        /// that task is skipped.
        /// </summary>
        private readonly Func<UnwrappedScriptTask, TraceSource, ScriptEventLocatorWatcherDispatcherBound> _scriptValueWatcherFactory;
        /// <summary>
        /// Static, so all instances share it; it is also handed to the factory so watchers trace to
        /// the same source.
        /// </summary>
        private static readonly TraceSource _traceSource = new TraceSource("Value Changed Run Requester", SourceLevels.All);
        private readonly ITasksStatusManager _taskStatusManager;
        /// <summary>
        /// Incremented with Interlocked because change events run on pool threads concurrently; the
        /// first request gets id 1.
        /// </summary>
        private long _requestId;

        /// <summary>
        /// Only registers the tasks; no watcher exists until OnEnabled wires them. The tasks are
        /// stored as given, and their Event is read for tracing.
        /// </summary>
        public ValueChangedRunRequester(IEnumerable<UnwrappedScriptTask> scriptTasks, IClientScriptExecutor executor,
            Func<UnwrappedScriptTask, TraceSource, ScriptEventLocatorWatcherDispatcherBound> scriptValueWatcherFactory, IScriptExecutionLogsManager logManager, ITasksStatusManager taskStatusManager)
            : base(executor)
        {
            if (scriptTasks == null)
            {
                throw new ArgumentNullException("scriptTasks");
            }
            if (scriptValueWatcherFactory == null)
            {
                throw new ArgumentNullException("scriptValueWatcherFactory");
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
            _scriptValueWatcherFactory = scriptValueWatcherFactory;

            AddToRunnableTasks(scriptTasks);
        }

        public override void AddScriptTask(UnwrappedScriptTask scriptTask)
        {
            if (scriptTask == null)
            {
                throw new ArgumentNullException("scriptTask");
            }
            if (scriptTask.Event == null)
            {
                throw new ArgumentNullException("scriptTask");
            }
            // A task switched to another run mode is handled as a removal, so its watcher is
            // destroyed and its status entry cleared.
            if (scriptTask.Event.RunMode != ScriptRunMode.ValueChanged)
            {
                RemoveScriptTask(scriptTask.Id);
                return;
            }
            var addedScriptTasks = new[] { scriptTask };
            AddToRunnableTasks(addedScriptTasks);
            // When disabled, the watcher is created later by OnEnabled, which wires every stored
            // task.
            if (IsEnabled)
            {
                WireDataValueTriggersForScriptTasks(addedScriptTasks);
            }
        }

        /// <summary>
        /// Destroys the task's watcher before dropping the task entry. The status entry is removed
        /// even when the id was never known.
        /// </summary>
        public override void RemoveScriptTask(string scriptTaskId)
        {
            if (scriptTaskId == null)
            {
                throw new ArgumentNullException("scriptTaskId");
            }

            //Remove the script from the tasks
            UnwrappedScriptTask st;
            var found = _runableScriptTasks.TryGetValue(scriptTaskId, out st);
            if (found && st != null)
            {
                // Removing the watcher first means a change event already in flight finds no
                // watcher in FreeThreadedCall and logs instead of starting a run.
                StopScriptTasks(new[] {st}, true);
                _runableScriptTasks.TryRemove(scriptTaskId, out st);
                _traceSource.TraceEvent(TraceEventType.Verbose, 0, "Script task id {0} was removed.", scriptTaskId);
            }

            //Also remove the status entry for this task.
            if (_taskStatusManager != null)
            {
                _taskStatusManager.RemoveTaskStatus(scriptTaskId);
            }
        }

        /// <summary>
        /// An update is a full remove-then-add: the old watcher is destroyed and, if enabled, a new
        /// one comes from the factory with the updated locators. An id that is not stored is only
        /// traced, never added.
        /// </summary>
        public override void UpdateScriptTask(string scriptTaskId, UnwrappedScriptTask updatedScriptTask)
        {
            if (scriptTaskId == null)
            {
                throw new ArgumentNullException("scriptTaskId");
            }
            if (updatedScriptTask == null)
            {
                throw new ArgumentNullException("updatedScriptTask");
            }
            if (updatedScriptTask.Event == null)
            {
                throw new ArgumentNullException("updatedScriptTask");
            }

            if (updatedScriptTask.Event.RunMode != ScriptRunMode.ValueChanged)
            {
                //The type has changed so we don't need to update the task, but we do need to remove it.
                RemoveScriptTask(scriptTaskId);
                return;
            }

            UnwrappedScriptTask scriptTask = null;
            var found = _runableScriptTasks.TryGetValue(scriptTaskId, out scriptTask);
            if (found && scriptTask != null)
            {
                //Remove the existing task
                RemoveScriptTask(scriptTaskId);

                //Add the new task, this will also wire the watchers back up
                AddScriptTask(updatedScriptTask);
            }
            else
            {
                _traceSource.TraceEvent(TraceEventType.Information, 0,
                    "UpdateScriptTask script task with Id {0} was not found.", scriptTaskId);
            }
        }

        /// <summary>
        /// Unsubscribes every watcher at once and posts StopMonitoring to the dispatcher, but keeps
        /// the watchers so OnEnabled can resubscribe them. The flag is cleared even if stopping
        /// throws.
        /// </summary>
        protected override void OnDisabled()
        {
            lock (_enableGate)
            {
                try
                {
                    var watchersToStop = _scriptEventWatchers.Values.ToArray();
                    StopWatchers(watchersToStop, false);
                }
                catch (Exception e)
                {
                    // OutOfMemoryException is rethrown; any other error is traced so the flag
                    // still gets cleared.
                    if (e is OutOfMemoryException)
                    {
                        throw;
                    }
                    _traceSource.TraceEvent(TraceEventType.Error, 0, "OnDisabled {0}", e);
                }
                _isEnabled = false;
            }
        }

        /// <summary>
        /// Rewires every stored task. Existing watchers are reused, and missing ones are built by
        /// the factory.
        /// </summary>
        protected override void OnEnabled()
        {

            lock (_enableGate)
            {
                var tasksToStart = _runableScriptTasks.Values.ToArray();
                WireDataValueTriggersForScriptTasks(tasksToStart);
                _isEnabled = true;
            }
        }

        protected override void OnNotifyScriptTaskDebugMessageWritten(ScriptRunRequest request)
        {
            _logManager.AddExecutionLogs(request, ScriptLogMessageType.DebugMessage, request.Output.DebugMessage);
        }

        /// <summary>
        /// The end time falls back to the current UTC time when the request has none. On failure,
        /// the compact error is also posted as the task status. A Fail message entry is written on
        /// every end, and then the logs are flushed.
        /// </summary>
        protected override void OnNotifyScriptTaskRunEnded(ScriptRunRequest request)
        {
            base.OnNotifyScriptTaskRunEnded(request);
            var logType = ScriptLogTimeType.LastRunSucceed;
            if (!request.RunSuccessful)
            {
                logType = ScriptLogTimeType.LastRunFail;
                _taskStatusManager.AddTaskStatus(request.TaskId, request.CompactErrorOutput());
            }
            _logManager.AddExecutionLogs(request, logType, (request.RunEndDateTime.HasValue ? request.RunEndDateTime.Value : DateTime.UtcNow));
            _logManager.AddExecutionLogs(request, ScriptLogMessageType.Fail, request.CompactErrorOutput());
            _logManager.UpdateExecutionLogs();

            ScriptRunRequest removedRequest;
            _activeRunRequests.TryRemove(request.Id, out removedRequest); //We don't care if we remove the task from the dictionary or not.
        }

        protected override void OnNotifyScriptTaskRunQueued(ScriptRunRequest request)
        {
            base.OnNotifyScriptTaskRunQueued(request);
            // Logs the queued status together with the run mode.
            _logManager.AddExecutionLogs(request, request.Status, ScriptRunMode.ValueChanged);
        }

        protected override void OnNotifyScriptTaskRunStarted(ScriptRunRequest request)
        {
            base.OnNotifyScriptTaskRunStarted(request);
            if (_logManager != null)
            {
                // Records the task's run mode and manual flag before the start time is logged; the
                // start time falls back to UtcNow like the end time.
                _logManager.UpdateScriptTaskInfo(request.TaskId, request.RunMode, request.ManualMode);
                _logManager.AddExecutionLogs(request, ScriptLogTimeType.LastRunStart, (request.RunStartDateTime.HasValue ? request.RunStartDateTime.Value : DateTime.UtcNow));
            }
        }

        protected override void OnNotifyScriptTaskStatusMessageWritten(ScriptRunRequest request)
        {
            // The script's status output replaces the task's status entry through the status
            // manager.
            _taskStatusManager.AddTaskStatus(request.TaskId, request.Output.TaskStatus);
        }

        /// <summary>
        /// First add wins: if two tasks with the same id arrive, the first is kept and the second
        /// is only traced.
        /// </summary>
        private void AddToRunnableTasks(IEnumerable<UnwrappedScriptTask> scriptTasks)
        {
            foreach (var scriptTask in scriptTasks)
            {
                if (_runableScriptTasks.TryAdd(scriptTask.Id, scriptTask))
                {
                    _traceSource.TraceEvent(TraceEventType.Information, 0, "Script Task Id {0} was added as {1}", scriptTask.Id, scriptTask.Event.RunMode);
                }
                else
                {
                    _traceSource.TraceEvent(TraceEventType.Information, 0, "Script Task Id {0} already existed. Duplicate call to add task detected, no update made.", scriptTask.Id);
                }
            }
        }

        /// <summary>
        /// Do the actual work off a watcher active call.
        /// </summary>
        /// <param name="watcher">The watcher</param>
        /// <param name="e">The event data holding the data item that changed.</param>
        private void FreeThreadedCall(ScriptEventLocatorWatcherDispatcherBound watcher, WatchedLocationValueChangedEventArgs e)
        {
            // Checked again here because the event was queued to the pool and the requester may
            // have been disabled meanwhile.
            if (!IsEnabled)
            {
                return;
            }

            if (watcher == null)
            {
                return;
            }

            ScriptEventLocatorWatcherDispatcherBound result;
            // A missing watcher entry means RemoveScriptTask has already run for this task, so the
            // late event is dropped.
            if (_scriptEventWatchers.TryGetValue(watcher.TaskId, out result))
            {
                UnwrappedScriptTask scriptTask = null;
                _runableScriptTasks.TryGetValue(watcher.TaskId, out scriptTask);
                // Covers the short window in RemoveScriptTask after the watcher is gone but before
                // the task entry is removed, as well as any other missing entry.
                if (scriptTask == null)
                {
                    //If we don't have a valid scriptTask there is nothing left to do.
                    return;
                }

                //Build the requests
                var currentId = Interlocked.Increment(ref _requestId);
                // Context carries the full path of the data item that changed, so the script can
                // tell which watched value fired.
                var request = new ScriptRunRequest(currentId, scriptTask.Id, ScriptRunMode.ValueChanged)
                {
                    Requestor = this,
                    ScriptText = scriptTask.ScriptText,
                    Context = e.ChangedBackboneDataItem.Pointer.FullPath,
                    ScriptPath = scriptTask.Event.ScriptName,
                    RequestToken = null,
                };

                //log the request
                _traceSource.TraceEvent(TraceEventType.Verbose, 0, "Watcher fired for {0}", e.ChangedBackboneDataItem.Pointer.FullPath);

                //launch the task
                RequestRun(request);
            }
            else
            {
                _traceSource.TraceEvent(TraceEventType.Information, 0, "Watcher fired after the script task has been removed.");
            }
        }

        /// <summary>
        /// Updates in place: the existing watcher gets the new locators and keeps its subscription,
        /// and the stored task is replaced. With no watcher, nothing changes and an error is
        /// traced.
        /// </summary>
        private void ProcessScriptTaskUpdate(UnwrappedScriptTask oldScriptTask, UnwrappedScriptTask updatedScriptTask)
        {
            try
            {
                ScriptEventLocatorWatcherDispatcherBound watcher;
                if (_scriptEventWatchers.TryGetValue(oldScriptTask.Id, out watcher) && watcher != null)
                {
                    watcher.ReplaceWatchedLocators(updatedScriptTask.Event.WatchedLocators);
                    _runableScriptTasks[oldScriptTask.Id] = updatedScriptTask;
                    _traceSource.TraceEvent(TraceEventType.Information, 0, "UpdateScriptTask script task with Id {0} was updated.", oldScriptTask.Id);
                }
                else
                {
                    _traceSource.TraceEvent(TraceEventType.Error, 0, "UpdateScriptTask script task with Id {0} does not have a watcher.", oldScriptTask.Id);
                }
            }
            catch (Exception e)
            {
                if (e is OutOfMemoryException)
                {
                    throw;
                }
                _traceSource.TraceEvent(TraceEventType.Error, 0, "ProcessScriptTaskUpdate {0}", e);
            }
        }

        /// <summary>
        /// Collects the watchers of the given tasks that have one; a task that was never wired,
        /// such as one added while disabled, is skipped. Errors are traced rather than thrown so
        /// RemoveScriptTask still drops the task.
        /// </summary>
        private void StopScriptTasks(UnwrappedScriptTask[] scriptTasks, bool destroyWatchers)
        {
            try
            {
                var watchersToStop = new List<ScriptEventLocatorWatcherDispatcherBound>(scriptTasks.Length);
                foreach (var st in scriptTasks)
                {
                    ScriptEventLocatorWatcherDispatcherBound watcher;
                    if (_scriptEventWatchers.TryGetValue(st.Id, out watcher) && watcher != null)
                    {
                        watchersToStop.Add(watcher);
                    }
                }

                StopWatchers(watchersToStop, destroyWatchers);
            }
            catch (Exception e)
            {
                if (e is OutOfMemoryException)
                {
                    throw;
                }
                _traceSource.TraceEvent(TraceEventType.Error, 0, "StopScriptTasks {0}", e);
            }
        }

        /// <summary>
        /// The synchronous part removes map entries and unsubscribes at once, so no further events
        /// reach this requester. The stop or destroy calls are posted to the dispatcher. The last
        /// watcher's dispatcher is used for all of them, so this relies on them sharing one. For an
        /// empty list, nothing is posted.
        /// </summary>
        private void StopWatchers(IEnumerable<ScriptEventLocatorWatcherDispatcherBound> watchers, bool destroyWatchers)
        {
            Dispatcher dispatcher = null;
            // Materialized once so the loop here and the deferred action see the same watchers
            // even if the source collection changes.
            var watcherArray = watchers as IList<ScriptEventLocatorWatcherDispatcherBound> ?? watchers.ToList();
            foreach (var watcher in watcherArray)
            {
                if (destroyWatchers)
                {
                    ScriptEventLocatorWatcherDispatcherBound removedWatcher;
                    _scriptEventWatchers.TryRemove(watcher.TaskId, out removedWatcher);
                }
                watcher.WatchedLocationValueChanged -= watcher_WatchedLocationValueChanged;
                dispatcher = watcher.Dispatcher;
            }

            Action stopAction = () =>
            {
                // Destroy replaces StopMonitoring when the watchers are being removed for good.
                var destroy = destroyWatchers;
                foreach (var watcher in watcherArray)
                {
                    if (destroy)
                    {
                        watcher.Destroy();
                    }
                    else
                    {
                        watcher.StopMonitoring();
                    }
                }
            };


            if (dispatcher != null)
            {
                dispatcher.BeginInvoke(DispatcherPriority.Normal, stopAction);
            }
        }



        /// <summary>
        /// Hands the work to the thread pool so the dispatcher thread is not held by run-request
        /// setup; a sender that is not a watcher becomes null and is ignored in FreeThreadedCall.
        /// </summary>
        void watcher_WatchedLocationValueChanged(object sender, WatchedLocationValueChangedEventArgs e)
        {
            Task.Factory.StartNew(() =>
            {
                //The work is done off a task rather than on the watcher's dispatcher thread.
                FreeThreadedCall(sender as ScriptEventLocatorWatcherDispatcherBound, e);

            });
        }

        /// <summary>
        /// Collects the watchers to start, subscribing each to the change event, then posts a
        /// single start action to the last collected watcher's dispatcher. If the loop throws
        /// partway, the watchers collected before the error are still started.
        /// </summary>
        private void WireDataValueTriggersForScriptTasks(IEnumerable<UnwrappedScriptTask> scriptTasks)
        {
            var watchers = new List<ScriptEventLocatorWatcherDispatcherBound>();
            Dispatcher dispatcher = null;
            try
            {
                foreach (var scriptTask in scriptTasks)
                {
                    _traceSource.TraceInformation("WireDataValueTriggersForScriptTasks processing script task id {0}",
                        scriptTask.Id);
                    ScriptEventLocatorWatcherDispatcherBound watcher;
                    _scriptEventWatchers.TryGetValue(scriptTask.Id, out watcher);
                    // No watcher yet for this id, so one is built and registered; an existing one
                    // is reused below.
                    if (watcher == null)
                    {
                        watcher = _scriptValueWatcherFactory.Invoke(scriptTask, _traceSource);
                        if (watcher == null)
                        {
                            _traceSource.TraceEvent(TraceEventType.Error, 0,
                                "   Value watcher factory returned a null reference {0}", scriptTask.Id);
                            continue;
                        }

                        if (!_scriptEventWatchers.TryAdd(scriptTask.Id, watcher))
                        {
                            //Failing to add is ok.  Something else got there first.
                            continue;
                        }
                        // Subscription happens only after TryAdd succeeds, so a watcher that lost
                        // the race is never subscribed or started.
                        watcher.WatchedLocationValueChanged += watcher_WatchedLocationValueChanged;
                        //We need this to start or stop on the same thread.
                        watchers.Add(watcher);
                        dispatcher = watcher.Dispatcher;
                    }
                    else
                    {
                        // Removing before adding keeps exactly one subscription even if the
                        // watcher was never unsubscribed, such as when AddScriptTask repeats an id
                        // while enabled.
                        watcher.WatchedLocationValueChanged -= watcher_WatchedLocationValueChanged;
                        watcher.WatchedLocationValueChanged += watcher_WatchedLocationValueChanged;
                        watchers.Add(watcher);
                        dispatcher = watcher.Dispatcher;
                    }
                }
            }
            catch (Exception e)
            {
                if (e is OutOfMemoryException)
                {
                    throw;
                }
                _traceSource.TraceEvent(TraceEventType.Error, 0, "WireDataValueTriggersForScriptTasks {0}", e);
            }

            Action startAction = () =>
            {
                foreach (var watcher in watchers)
                {
                    watcher.StartMonitoring();
                }
            };

            // The dispatcher stays null when no watcher was collected, so no start action is
            // posted.
            if (dispatcher != null)
            {
                dispatcher.BeginInvoke(DispatcherPriority.Normal, startAction);
            }
        }
    }
}
