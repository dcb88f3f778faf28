/*
 * Queues script task runs and executes each one on its own Task. Three run-request managers
 * (manual, timed and value-changed) raise RunRequested, and every such event goes to
 * AddRunRequest. A 250 ms timer moves eligible queued runs from _PendingRuns into _ActiveRuns,
 * with no more than 50 active at once. Each active run's ScriptItemRunner reports its end, which
 * removes the run and notifies all three managers. Tasks in ScriptTasks are hooked on the
 * execution thread's dispatcher and mirrored into the ScriptItemManager, while tasks marked for
 * deletion are deleted from the connection by a 2 s timer once no run of theirs is pending or
 * active. Nothing is queued until IsEnabled is set true, and Shutdown stops intake, empties the
 * queue and marks the tasks as shut down.
 */
namespace Daltemex.Script.Execution.Management
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Timers;
    using System.Windows.Threading;
    using Daltemex.Data;
    using Daltemex.Script.Decorators;
    using Daltemex.Script.Execution.Management.RunRequests;
    using Daltemex.Script.Execution.ScriptExecutionLogs;
    using Daltemex.Script.RunRequests;
    using Action = System.Action;
    using Daltemex.Common.Diagnostics;

    using Trace = System.Diagnostics.Trace;
    using Thread = System.Threading.Thread;
    using Timer = System.Timers.Timer;
    using TraceEventType = System.Diagnostics.TraceEventType;
    using TraceSource = System.Diagnostics.TraceSource;
    using Task = System.Threading.Tasks.Task;
    using SourceLevels = System.Diagnostics.SourceLevels;
    using Script.Common;
    using System.Threading.Tasks;
    using System.Threading;
    using System.Globalization;

    /// <summary>
    /// Declares the source switch that _TraceSource uses under the same name, so its level can be
    /// set in configuration.
    /// </summary>
    [System.Diagnostics.SwitchAttribute("Script Task Manager", typeof(System.Diagnostics.SourceSwitch))]
    public class ThreadedScriptTaskManager : IScriptTaskManager
    {
        #region Fields

        /// <summary>
        /// Starts at SourceLevels.Off, so the many Verbose and Information traces below are emitted
        /// only when configuration sets a level for the "Script Task Manager" source.
        /// </summary>
        private static readonly TraceSource _TraceSource = new TraceSource("Script Task Manager", SourceLevels.Off);
        /// <summary>
        /// Cap on concurrent runs: ProcessPendingRuns stops taking runs from the queue while
        /// _ActiveRuns holds this many. A slot frees only when OnRunEnded or the faulted-run sweep
        /// removes an entry.
        /// </summary>
        private const int MaximumActiveRuns = 50;
        private readonly ManualRunRequestManager _ManualRunRequestManager;
        private readonly TimedRunRequestManager _TimedRunRequestManager;
        private readonly ValueChangedRunRequestManager _ValueChangedRunRequestManager;
        private readonly ScriptItemManager _ScriptItemManager;

        /// <summary>
        /// Runs waiting to start, shared with the timed request manager. Additions and per-task
        /// removals take lock(_PendingRuns) and then _RunQueueLockObject, while ProcessPendingRuns
        /// takes only the latter.
        /// </summary>
        private PendingRunCollection _PendingRuns = new PendingRunCollection();
        /// <summary>
        /// Polls the queue every 250 ms; the handler disables the timer while it works, so elapses
        /// never overlap.
        /// </summary>
        private Timer _ProcessPendingRunsTimer = new Timer( 250);

        /// <summary>
        /// Runs whose Task has been started, also shared with the timed request manager; each entry
        /// ties together the pending run, its Task, its runner and a Guid token.
        /// </summary>
        private ActiveRunCollection _ActiveRuns = new ActiveRunCollection();
        /// <summary>
        /// Every 10 s frees slots held by runs whose Task faulted, and drops null entries.
        /// </summary>
        private Timer _CleanUpFaultedActiveRunsTimer = new Timer(10000);

        /// <summary>
        /// Guards _ActiveRuns and the pick-and-remove step on _PendingRuns. It is held while
        /// ActivateRun adds the new active run and starts its task.
        /// </summary>
        private readonly object _RunQueueLockObject = new object();
        /// <summary>
        /// Tasks marked for deletion that still have to be deleted from the connection; an entry
        /// leaves only after its Connection.Delete succeeds.
        /// </summary>
        private readonly List<ScriptTaskDecorator> _TasksToDelete = new List<ScriptTaskDecorator>();
        /// <summary>
        /// Retries deletion every 2 s; the handler disables the timer while running and re-enables
        /// it unless a shutdown is in progress.
        /// </summary>
        private readonly Timer _DeleteTasksTimer = new Timer(2000);

        /// <summary>
        /// Task decorators this manager runs. Its CollectionChanged event drives hooking and
        /// unhooking, and AddRunRequest refuses any task no longer in it.
        /// </summary>
        private readonly ScriptTaskDecoratorCollection _ScriptTasks = new ScriptTaskDecoratorCollection();
        private readonly ManualRunRequestDecoratorCollection _ManualRunRequests = new ManualRunRequestDecoratorCollection();
        private BackboneConnection _BackboneConnection;
        private Thread _ExecutionThread;
        /// <summary>
        /// Source of the token handed to each new runner. CancelLongRunningScriptExecution replaces
        /// it, so which token a run gets depends on when it was activated.
        /// </summary>
        private CancellationTokenSource _longRunningTaskExecutionCancellationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// Gate checked by AddRunRequest and ProcessPendingRuns; it is false until set, and
        /// Shutdown sets it false again.
        /// </summary>
        private bool _IsEnabled;
        /// <summary>
        /// True only while Shutdown runs; AddRunRequest, ProcessPendingRuns and ActivateRun refuse
        /// work while it is set.
        /// </summary>
        private bool _ShuttingDown;
        #endregion

        #region Events

        /// <summary>
        /// Raised from the run's own Task, before the runner's handlers are attached and before Run
        /// is called.
        /// </summary>
        public event EventHandler<ScriptEventEventArgs> ScriptEventRunStarting;
        private void OnScriptEventRunStarting(ScriptTaskDecorator scriptEvent, ScriptItemDecorator scriptItem)
        {
            if (ScriptEventRunStarting != null)
            {
                ScriptEventRunStarting(this, new ScriptEventEventArgs(scriptEvent, scriptItem));
            }
        }

        /// <summary>
        /// Raised whenever the runner reports a RunStart change that leaves RunStart set.
        /// </summary>
        public event EventHandler<ScriptEventRunStartEventArgs> ScriptEventRunStarted;
        private void OnScriptEventRunStarted(ScriptTaskDecorator scriptEvent, ScriptItemDecorator scriptItem, DateTime runStart)
        {
            if (ScriptEventRunStarted != null)
            {
                ScriptEventRunStarted(this, new ScriptEventRunStartEventArgs(scriptEvent, scriptItem, runStart));
            }
        }

        /// <summary>
        /// Raised from OnRunEnded, and only when the runner has both RunStart and RunEnd.
        /// </summary>
        public event EventHandler<ScriptEventRunEndEventArgs> ScriptEventRunEnded;
        private void OnScriptEventRunEnded(ScriptTaskDecorator scriptEvent, ScriptItemDecorator scriptItem, DateTime runStart, DateTime runEnd)
        {
            if (ScriptEventRunEnded != null)
            {
                ScriptEventRunEnded(this, new ScriptEventRunEndEventArgs(scriptEvent, scriptItem, runStart, runEnd));
            }
        }
        /// <summary>
        /// Raised from the runner's RunSucceeded, and only when both run times are set.
        /// </summary>
        public event EventHandler<ScriptEventRunEndEventArgs> ScriptEventRunSucceeded;
        private void OnScriptEventRunSucceeded(ScriptTaskDecorator scriptEvent, ScriptItemDecorator scriptItem, DateTime runStart, DateTime runEnd)
        {
            if (ScriptEventRunSucceeded != null)
            {
                ScriptEventRunSucceeded(this, new ScriptEventRunEndEventArgs(scriptEvent, scriptItem, runStart, runEnd));
            }
        }

        /// <summary>
        /// Raised for failures the runner reports and for exceptions thrown out of Run. OnRunFailed
        /// fills in any run time the runner has not set.
        /// </summary>
        public event EventHandler<ScriptEventRunFailedEventArgs> ScriptRunFailed;
        private void OnScriptRunFailed(ScriptTaskDecorator scriptEvent, ScriptItemDecorator scriptItem, string[] errors, DateTime runStart, DateTime runEnd)
        {
            var handler = ScriptRunFailed;
            if (handler != null)
            {
                handler(this, new ScriptEventRunFailedEventArgs(scriptEvent, scriptItem, errors, runStart, runEnd));
            }
        }

        public event EventHandler<ManualScriptEventRunEndEventArgs> ManualScriptEventRunEnded;

        public event EventHandler<ManualScriptEventNotFoundEventArgs> ManualScriptEventNotFound;

        public event EventHandler<ManualScriptEventScriptNotFoundEventArgs> ManualScriptEventScriptNotFound;
        private void OnManualScriptEventScriptNotFound(ManualRunRequestDecorator manualRunRequest)
        {
            if (ManualScriptEventScriptNotFound != null)
            {
                ManualScriptEventScriptNotFound(this, new ManualScriptEventScriptNotFoundEventArgs(manualRunRequest));
            }
        }

        #endregion

        #region Properties

        public BackboneConnection Connection
        {
            get { return _BackboneConnection; }
            private set { _BackboneConnection = value; }
        }

        /// <summary>
        /// Thread whose dispatcher does all hooking and unhooking and owns the ScriptItemManager's
        /// task list.
        /// </summary>
        public Thread ExecutionThread
        {
            get { return _ExecutionThread; }
            private set { _ExecutionThread = value; }
        }

        public ScriptTaskDecoratorCollection ScriptTasks { get { return _ScriptTasks; } }

        public ManualRunRequestDecoratorCollection ManualRunRequests { get { return _ManualRunRequests; } }

        /// <summary>
        /// A plain flag with no side effect: setting it true starts nothing by itself, it only lets
        /// AddRunRequest queue runs and ProcessPendingRuns activate them.
        /// </summary>
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set { _IsEnabled = value; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Only connection is null-checked. The hooking code calls InvokeAndWait on
        /// Dispatcher.FromThread(executionThread), so that thread is expected to run a dispatcher
        /// before any task is added.
        /// </summary>
        public ThreadedScriptTaskManager(BackboneConnection connection, Thread executionThread)
        {
            if (connection == null) throw new ArgumentNullException("connection");

            Connection = connection;
            _ScriptItemManager = new ScriptItemManager(connection);
            // If the shared execution logger cannot be set up, the failure is logged and
            // construction continues.
            EnsureScripExecutionLoggerIsInitialized(connection);

            ExecutionThread = executionThread;
            // Subscribed before the request managers exist, so every task added from here on is
            // hooked on the execution thread.
            ScriptTasks.CollectionChanged += ScriptTasks_CollectionChanged;

            _ProcessPendingRunsTimer.Elapsed += _ProcessPendingRunsTimer_Elapsed;
            // Polling starts at once. With IsEnabled still false nothing can be queued, so the
            // handler finds an empty queue.
            _ProcessPendingRunsTimer.Enabled = true;

            _CleanUpFaultedActiveRunsTimer.Elapsed += _CleanUpFaultedActiveRunsTimer_Elapsed;
            _CleanUpFaultedActiveRunsTimer.Enabled = true;

            // All three managers raise RunRequested into AddRunRequest; the timed manager also
            // receives the pending and active run collections.
            _ManualRunRequestManager = new ManualRunRequestManager(Connection, ScriptTasks, ManualRunRequests);
            _ManualRunRequestManager.RunRequested += IRunRequestManager_RunRequested;
            _ManualRunRequestManager.IsEnabled = true;

            _TimedRunRequestManager = new TimedRunRequestManager(Connection, ScriptTasks, _PendingRuns, _ActiveRuns);
            _TimedRunRequestManager.RunRequested += IRunRequestManager_RunRequested;
            _TimedRunRequestManager.IsEnabled = true;

            _ValueChangedRunRequestManager = new ValueChangedRunRequestManager(Connection, ScriptTasks);
            _ValueChangedRunRequestManager.RunRequested += IRunRequestManager_RunRequested;
            _ValueChangedRunRequestManager.IsEnabled = true;

            _DeleteTasksTimer.Elapsed += _DeleteTasksTimer_Elapsed;
            _DeleteTasksTimer.Enabled = true;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Deletes tasks marked for deletion once none of their runs is pending or active. A task
        /// still in use stays in _TasksToDelete and is tried again on a later tick.
        /// </summary>
        private void _DeleteTasksTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _DeleteTasksTimer.Enabled = false;

            try
            {
                _TraceSource.TraceData(TraceEventType.Verbose, 0, "Delete Task Timer Fired.");
                ScriptTaskDecorator[] tasksToDelete = null;

                // The filter result is copied to an array under the lock, so the list can change
                // while the deletions run on the dispatcher.
                lock (_TasksToDelete)
                {
                    // Only get items not active or pending
                    tasksToDelete  = _TasksToDelete.Where(t => t != null && t.BackboneDataItem != null && !t.BackboneDataItem.IsDeleted &&
                                                                !_ActiveRuns.Contains(t) 
                                                                &&
                                                                !_PendingRuns.Contains(t)).ToArray();
                }
                _TraceSource.TraceData(TraceEventType.Verbose, 0, string.Format("{0} Tasks to Delete", tasksToDelete.Length));

                // Each deletion runs synchronously on the connection's dispatcher inside its own
                // try. A failing Connection.Delete is traced and its task stays listed for the
                // next tick, while the other tasks are still deleted.
                for(int c = tasksToDelete.Length - 1; c >= 0; c--)
                {
                    var task = tasksToDelete[c];
                    var taskFullPath = task.BackboneDataItem.Pointer.FullPath;

                    // If we don't do this as high priority, synchrnous, the folder might fill with these!
                    Connection.Dispatcher.InvokeAndWait(new System.Action(() =>
                    {
                        _TraceSource.TraceData(TraceEventType.Information, 0, 
                                               "Deleting Task " + taskFullPath);
                        try
                        {
                            lock (_TasksToDelete)
                            {
                                // The task is removed from the list only after the delete returns,
                                // so a task whose delete throws is kept.
                                Connection.Delete(task.BackboneDataItem.Pointer);
                                _TasksToDelete.Remove(task);
                                _TraceSource.TraceData(TraceEventType.Information, 0,
                                                       "Task " + taskFullPath + " Deleted");
                            }
                        }
                        catch (Exception exc)
                        {
                            _TraceSource.TraceData(TraceEventType.Error, 0, "Error deleting task " + taskFullPath + ": " + exc.GetFullDetails());
                        }

                    }));
                }
            }
            catch (Exception)
            {
                // Don't care
            }

            // An elapse that lands while Shutdown runs leaves this timer stopped, because Shutdown
            // does not re-enable it.
            if (!_ShuttingDown)
                _DeleteTasksTimer.Enabled = true; // Try again
        }

        /// <summary>
        /// Keeps the hooked set in step with ScriptTasks; Replace unhooks the old items before
        /// hooking the new ones.
        /// </summary>
        private void ScriptTasks_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _TraceSource.TraceData(TraceEventType.Verbose, 0, "Script Tasks Collection Changed");
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    HookUpScriptTasks(e.NewItems);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    UnhookScriptTasks(e.OldItems);
                    break;

                case NotifyCollectionChangedAction.Replace:
                    UnhookScriptTasks(e.OldItems);
                    HookUpScriptTasks(e.NewItems);
                    break;

                // Reset and Move carry no usable item lists, and after a Reset the collection no
                // longer lists the old items, so every task hooked so far (the ScriptItemManager's
                // list, read on the execution thread) is unhooked and the current ones hooked again;
                // unhooking first keeps each handler attached only once.
                case NotifyCollectionChangedAction.Reset:
                case NotifyCollectionChangedAction.Move:
                    ScriptTaskDecorator[] hookedTasks = null;
                    Dispatcher.FromThread(ExecutionThread).InvokeAndWait((Action)(() => hookedTasks = _ScriptItemManager.ScriptTasks.ToArray()));
                    UnhookScriptTasks(hookedTasks);
                    HookUpScriptTasks(ScriptTasks);
                    break;
            }
        }

        /// <summary>
        /// Hooks every task not marked for deletion. Marked tasks are not hooked; once the loop
        /// ends, their queued runs are dropped and they are added to _TasksToDelete for the delete
        /// timer.
        /// </summary>
        private void HookUpScriptTasks(System.Collections.IList scriptTasks)
        {
            // Add the items to this manager
            var deletedItems = new List<ScriptTaskDecorator>();
            foreach (ScriptTaskDecorator item in scriptTasks)
            {
                if (item.IsMarkedForDeletion)
                {
                    // Don't load!
                    deletedItems.Add(item);
                    continue;
                }
                HookUpScriptTask(item);
            }

            foreach (var item in deletedItems)
            {
                // if there are pending runs, remove them before deleting
                RemovePendingRuns(item);

                lock (_TasksToDelete)
                {
                    _TasksToDelete.Add(item);
                }              
            }
        }

        /// <summary>
        /// Sets Loading on the caller's thread, then blocks while the execution thread does three
        /// things: it sets Idle or Inactive from Item.IsActive, subscribes the two task handlers,
        /// and adds the task to the ScriptItemManager list unless it is already there.
        /// </summary>
        private void HookUpScriptTask(ScriptTaskDecorator scriptTask)
        {
            // A task that is deleted or marked for deletion keeps its current status here.
            if (!scriptTask.BackboneDataItem.IsDeleted && !scriptTask.IsMarkedForDeletion)
                scriptTask.Status = ScriptEventStatus.Loading;

            _TraceSource.TraceInformation("Hooking Script Event {0}", scriptTask.BackboneDataItem.Pointer.FullPath);
            Dispatcher dispatcher = Dispatcher.FromThread(ExecutionThread);

            Action action = () =>
            {
                if (!scriptTask.IsMarkedForDeletion)
                {
                    if (scriptTask.Item.IsActive)
                    {
                        scriptTask.Status = ScriptEventStatus.Idle;
                    }
                    else
                    {
                        scriptTask.Status = ScriptEventStatus.Inactive;
                    }
                }

                scriptTask.ItemUpdated += scriptTask_ItemUpdated;
                scriptTask.IsMarkedForDeletionChanged += scriptEvent_IsMarkedForDeletionChanged;

                if (!_ScriptItemManager.ScriptTasks.Contains(scriptTask))
                {
                    _ScriptItemManager.ScriptTasks.Add(scriptTask);
                }
            };

            dispatcher.InvokeAndWait(action);
        }

        /// <summary>
        /// Used for Remove, Replace and the Reset/Move path; each item is unhooked with its own
        /// blocking call on the execution thread.
        /// </summary>
        private void UnhookScriptTasks(System.Collections.IList scriptTasks)
        {
            foreach (ScriptTaskDecorator item in scriptTasks)
            {
                UnhookScriptTask(item);
            }
        }

        /// <summary>
        /// Removes the task from the ScriptItemManager list only if present, and removing a handler
        /// that is not subscribed has no effect, so unhooking a task twice, or one never hooked,
        /// does not fail.
        /// </summary>
        private void UnhookScriptTask(ScriptTaskDecorator scriptTask)
        {
            _TraceSource.TraceInformation("Unhooking Script Event {0}", scriptTask.BackboneDataItem.Pointer.FullPath);
            Dispatcher dispatcher = Dispatcher.FromThread(ExecutionThread);

            Action action = () =>
            {
                if (_ScriptItemManager.ScriptTasks.Contains(scriptTask)) _ScriptItemManager.ScriptTasks.Remove(scriptTask);

                scriptTask.ItemUpdated -= scriptTask_ItemUpdated;
                scriptTask.IsMarkedForDeletionChanged -= scriptEvent_IsMarkedForDeletionChanged;
            };

            dispatcher.InvokeAndWait(action);
        }


        /// <summary>
        /// Runs on whichever thread raises ItemUpdated. It only sets the status and, for an
        /// inactive task, drops its queued runs; a run already active continues.
        /// </summary>
        private void scriptTask_ItemUpdated(object sender, EventArgs e)
        {
            if (sender is ScriptTaskDecorator scriptEvent)
            {
                // The script event's item is updated (when an instance is deleted)
                // Note: "Name changes" will come thru this.
                _TraceSource.TraceData(TraceEventType.Information, 0,
                    $"Script Task Item Updated: {scriptEvent.BackboneDataItem.Pointer.FullPath}");

                // A marked task is handled by scriptEvent_IsMarkedForDeletionChanged instead.
                if (scriptEvent.IsMarkedForDeletion)
                {
                    _TraceSource.TraceData(TraceEventType.Verbose, 0,
                        $"Updated Task Is Marked for Deletion: {scriptEvent.BackboneDataItem.Pointer.FullPath}");
                    return;
                }

                if (scriptEvent.Item.IsActive)
                {
                    _TraceSource.TraceData(TraceEventType.Verbose, 0,
                        $"Updated Task Is Active: {scriptEvent.BackboneDataItem.Pointer.FullPath}");
                    // Making it active might not trigger a run if it's a date-time err.
                    scriptEvent.Status = ScriptEventStatus.Idle;
                }
                else
                {
                    _TraceSource.TraceData(TraceEventType.Verbose, 0,
                        $"Updated Task Is Inactive: {scriptEvent.BackboneDataItem.Pointer.FullPath}");
                    // Kill any pending runs
                    scriptEvent.Status = ScriptEventStatus.Inactive;
                    // Deactivation only empties the queue for this task; it does not stop an
                    // active run of it.
                    RemovePendingRuns(scriptEvent);
                }
            }
        }

        /// <summary>
        /// Removes every queued run of the task, holding both locks in the same order as
        /// AddRunRequest. Removal goes through a snapshot array, so the collection is not changed
        /// while the Where is enumerating it.
        /// </summary>
        private void RemovePendingRuns(ScriptTaskDecorator scriptTask)
        {
            lock (_PendingRuns)
            lock (_RunQueueLockObject)
            {
                var pendingRuns = _PendingRuns.Where(item => item.ScriptEvent == scriptTask).ToArray();
                foreach (var pendingRun in pendingRuns)
                {
                    _PendingRuns.Remove(pendingRun);
                }
            }
        }
        /// <summary>
        /// Reacts only when a task becomes marked: it is unhooked at once and queued for deletion,
        /// and the delete timer waits until its runs are gone. Queued runs of it are later dropped
        /// by ActivateRun's marked-for-deletion check.
        /// </summary>
        private void scriptEvent_IsMarkedForDeletionChanged(object sender, EventArgs e)
        {
            if (sender is ScriptTaskDecorator scriptEvent)
            {
                if (scriptEvent.IsMarkedForDeletion)
                {
                    _TraceSource.TraceData(TraceEventType.Information, 0,
                        "Script Task Item Marked for Deletion: " + scriptEvent.BackboneDataItem.Pointer.FullPath);
                    UnhookScriptTask(scriptEvent);
                    _TasksToDelete.Add(scriptEvent);
                }
            }
        }

        /// <summary>
        /// Common handler for the RunRequested events of all three request managers.
        /// </summary>
        private void IRunRequestManager_RunRequested(object sender, RunRequestEventArgs e)
        {
            AddRunRequest(e.Task, e.RunMode, e.ChangedItem, e.RequestToken);
        }

        /// <summary>
        /// Refuses the run when shutting down, when disabled, when the task is no longer in
        /// ScriptTasks, when the task is inactive and the mode is not Manual, or when the task is
        /// marked for deletion. For example, a Scheduled request for an inactive task is traced and
        /// dropped, while a Manual request for the same task is queued and sets its status to
        /// Queued.
        /// </summary>
        private void AddRunRequest(ScriptTaskDecorator scriptTask, ScriptRunMode runMode, string changedItem, object requestToken)
        {
            _TraceSource.TraceData(TraceEventType.Verbose, 0, string.Format("Attempting to add run request for Script Event {0}", scriptTask.BackboneDataItem.Name));
            if (_ShuttingDown)
            {
                _TraceSource.TraceData(TraceEventType.Verbose, 0, "Shutting down. Run will not be queued.");
                return;
            }
            if (!IsEnabled)
            {
                _TraceSource.TraceData(TraceEventType.Verbose, 0, "IsEnabled == false. Run will not be queued.");
                return;
            }

            lock (_PendingRuns)
            {
                // The checks and the enqueue happen inside lock(_PendingRuns), so
                // RemovePendingRuns cannot run between them.
                if (!_ScriptTasks.Contains(scriptTask))
                {
                    _TraceSource.TraceData(TraceEventType.Verbose, 0, string.Format("Script Event {0} has been removed and will not be queued", scriptTask.BackboneDataItem.Name));
                }
                else if (!scriptTask.Item.IsActive && runMode != ScriptRunMode.Manual)
                {
                    _TraceSource.TraceData(TraceEventType.Verbose, 0, string.Format("Script Task {0} is inactive and will not be queued", scriptTask.BackboneDataItem.Name));
                }
                else if (scriptTask.IsMarkedForDeletion)
                {
                    _TraceSource.TraceData(TraceEventType.Verbose, 0, string.Format("Script Event {0} has been marked for deletion and will not be queued", scriptTask.BackboneDataItem.Name));
                }
                else
                {
                    // Stamped with the current UTC time, together with the mode, the changed item
                    // and the caller's token.
                    var pendingRun = new PendingRun(scriptTask, DateTime.UtcNow, runMode, changedItem, requestToken);

                    lock(_RunQueueLockObject){
                        _PendingRuns.Add(pendingRun);
                    }


                    // All three managers hear of every queued run, whichever one requested it,
                    // along with its request token.
                    _ManualRunRequestManager.NotifyScriptTaskRunQueued(scriptTask, requestToken);
                    _TimedRunRequestManager.NotifyScriptTaskRunQueued(scriptTask, requestToken);
                    _ValueChangedRunRequestManager.NotifyScriptTaskRunQueued(scriptTask, requestToken);

                    if (!scriptTask.BackboneDataItem.IsDeleted && !scriptTask.IsMarkedForDeletion)
                        scriptTask.Status = ScriptEventStatus.Queued;                    

                    _TraceSource.TraceInformation("Queued Script Event {0}", scriptTask.BackboneDataItem.Name);
                }
            }
        }

        /// <summary>
        /// Disables the timer for the whole pass, so a slow pass is not overlapped by the next
        /// elapse. Every exception is swallowed, so one bad run does not stop the queue from being
        /// polled.
        /// </summary>
        private void _ProcessPendingRunsTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _ProcessPendingRunsTimer.Enabled = false;
            _TraceSource.TraceData(TraceEventType.Verbose, 0, "Process Pending Runs Elapsed");
            try
            {
                ProcessPendingRuns(100);
            }
            catch(Exception)
            {
                // Don't care. Survive anyway.
            }
            _ProcessPendingRunsTimer.Enabled = true;
        }

        /// <summary>
        /// Makes at most maxItems attempts per pass, stopping early when the queue is empty or 50
        /// runs are active. An attempt activates the first queued run allowed to start: Manual
        /// always; ValueChanged only if no active run has the same task and context; Scheduled only
        /// if no active Scheduled run has the same task; any other mode never. If no run qualifies,
        /// the attempt does nothing and the count still advances, so three Scheduled runs of a task
        /// already running stay queued through this pass.
        /// </summary>
        private void ProcessPendingRuns(int maxItems)
        {
            _TraceSource.TraceData(TraceEventType.Verbose, 0, "Processing Pending Runs to Max of {0} Items.", maxItems);
            for (var item = 1; _PendingRuns.Count > 0 && _ActiveRuns.Count < MaximumActiveRuns && item <= maxItems; item++)
            {
                // Checked before every attempt, so a shutdown or disable during a pass stops
                // activation at once.
                if (_ShuttingDown || !IsEnabled) return;

                PendingRun pendingRun = null;

                lock (_RunQueueLockObject)
                {
                    pendingRun = _PendingRuns.Where(pr =>
                    {

                        if (pr.RunMode == ScriptRunMode.Manual)
                            return true;

                        if (pr.RunMode == ScriptRunMode.ValueChanged)
                        {
                            return
                                !_ActiveRuns.Any(
                                    activeRun => activeRun != null && activeRun.ScriptEvent == pr.ScriptEvent && activeRun.Context == pr.Context);
                        }

                        if (pr.RunMode == ScriptRunMode.Scheduled)
                        {
                            return
                                !_ActiveRuns.Any(
                                    activeRun =>
                                    activeRun != null && activeRun.ScriptEvent == pr.ScriptEvent &&
                                    activeRun.RunMode == ScriptRunMode.Scheduled);
                        }

                        return false;
                    }).FirstOrDefault();

                    // The run leaves the queue even when ActivateRun refuses it (task removed,
                    // inactive, script missing or marked), so a refused run is dropped rather than
                    // retried.
                    if (pendingRun != null)
                    {
                        ActivateRun(pendingRun);
                        _PendingRuns.Remove(pendingRun);
                    }
                }
            }

            _TraceSource.TraceData(TraceEventType.Verbose, 0, "Finished Processing Pending Runs");
        }

        /// <summary>
        /// Called while _RunQueueLockObject is held. It validates the run, finds the single script
        /// item whose full path equals the task's ScriptName, and starts a Task that runs it.
        /// </summary>
        private void ActivateRun(PendingRun pendingRun)
        {
            if (_ShuttingDown)
            {
                _TraceSource.TraceInformation("Script Manager is Resetting. Run Aborted.");
                return;
            }
            if (pendingRun.ScriptEvent == null)
            {
                _TraceSource.TraceData(TraceEventType.Error, 0, "Pending Run Created Without Related Event.");
                return;
            }

            if(pendingRun.RunMode == ScriptRunMode.ValueChanged)
            {
                // A value-changed run needs a non-blank context, because the context is what keeps
                // two runs of one task apart in ProcessPendingRuns.
                if(string.IsNullOrWhiteSpace(pendingRun.Context))
                {
                    _TraceSource.TraceData(TraceEventType.Error, 0, "Pending Run Created in Value-Changed Mode Without Related Context.");
                    return;
                }
            }

            _TraceSource.TraceData(TraceEventType.Verbose, 0, "Running Event " + pendingRun.ScriptEvent.BackboneDataItem.Name);
            bool eventIsActive = pendingRun.ScriptEvent.Item.IsActive;

            _TraceSource.TraceData(TraceEventType.Verbose, 0, "Event.IsActive=" + eventIsActive);
            var targetScriptName = pendingRun.ScriptEvent.Item.ScriptName;

            // Check If Script Event is Deleted
            if(!_ScriptTasks.Contains(pendingRun.ScriptEvent))
            {
                _TraceSource.TraceData(TraceEventType.Information, 0, "Script Event was removed.");
                return;
            }

            // Ensure If Script Event is Active If It Wasn't a Manually Requested Run
            if(!eventIsActive && pendingRun.RunMode != ScriptRunMode.Manual)
            {
                _TraceSource.TraceData(TraceEventType.Information, 0, "Script Event is inactive and was not run manually.");
                return;
            }

            // IsScriptPathValid requires exactly one script item with that path; zero or several
            // matches drop the run without changing the task's status.
            if(!IsScriptPathValid(targetScriptName))
            {
                _TraceSource.TraceData(TraceEventType.Information, 0, string.Format("Script {0} Not Found.", targetScriptName));
                return;
            }

            if (pendingRun.ScriptEvent.IsMarkedForDeletion)
            {
                _TraceSource.TraceData(TraceEventType.Information, 0, string.Format("Script {0} Is Marked for Deletion.", targetScriptName));
                return;
            }
            

            _TraceSource.TraceData(TraceEventType.Verbose, 0, string.Format("Search for script item {0}...", targetScriptName));
            // Matched by exact string equality between each item's full path and the task's
            // ScriptName.
            var scriptItem = _ScriptItemManager.ScriptItems.Where(item => item.BackboneDataItem.Pointer.FullPath == targetScriptName).FirstOrDefault();

            // IsScriptPathValid has just found one match with the same test, so this branch is
            // reached only if ScriptItems changed in between.
            if (scriptItem == null)
            {
                if (!pendingRun.ScriptEvent.IsMarkedForDeletion)
                {
                    pendingRun.ScriptEvent.Status = ScriptEventStatus.Missing;
                }
                _TraceSource.TraceData(TraceEventType.Verbose, 0, 
                                       string.Format("Script {0} is required by Event {1} but was not found.", 
                                        pendingRun.ScriptEvent.Item.ScriptName,
                                        pendingRun.ScriptEvent.BackboneDataItem.Pointer.FullPath));
                return;
            }

            // Lets the task's catch block find this run's ActiveRun, which does not exist yet when
            // the action is built.
            var token = Guid.NewGuid();

            // If we're here, the script event was not flagged as deleted, the script event is marked as being active (on) and a matching script is still defined.
            _TraceSource.TraceData(TraceEventType.Verbose, 0, "Script Item Found.");
            _TraceSource.TraceData(TraceEventType.Verbose, 0, "Creating Script Runner...");

            var scriptItemRunner = new ScriptItemRunner(scriptItem, pendingRun.ScriptEvent);


            // Read at activation, so a later CancelLongRunningScriptExecution cancels this run,
            // while runs activated after that call get the fresh token.
            scriptItemRunner.ScriptCancellationToken = _longRunningTaskExecutionCancellationTokenSource.Token;

            _TraceSource.TraceData(TraceEventType.Verbose, 0, "Creating Action...");
            Action a = new Action(() =>
            {
                // Checked again when the task actually runs. A task marked in between does
                // nothing, and none of the run-end notifications fire for it.
                if (!pendingRun.ScriptEvent.IsMarkedForDeletion)
                {
                    OnScriptEventRunStarting(pendingRun.ScriptEvent, scriptItem);

                    // Handlers are attached before Run so every runner event is seen; OnRunEnded
                    // detaches them again.
                    scriptItemRunner.RunStartChanged += ScriptItemRunner_RunStartChanged;
                    scriptItemRunner.RunEnded += ScriptItemRunner_RunEnded;
                    scriptItemRunner.RunSucceeded += ScriptItemRunner_RunSucceeded;
                    scriptItemRunner.RunFailed += ScriptItemRunner_RunFailed;

                    pendingRun.ScriptEvent.Status = ScriptEventStatus.Running;

                    try
                    {
                        // If Run throws, the catch finds the ActiveRun by token and reports the
                        // failure and the end itself, so the run is still removed from
                        // _ActiveRuns.
                        scriptItemRunner.Run(Connection, pendingRun.Context, pendingRun.ScriptEvent.Item.ScriptName, false);
                    }
                    catch (Exception e)
                    {
                        ActiveRun run = null;

                        lock (_RunQueueLockObject)
                        {
                            run = _ActiveRuns.Where(item => item.RunToken == token).FirstOrDefault();
                        }
                        if (run != null)
                        {
                            OnRunFailed(run.ScriptItemRunner, new[] { e.GetFullDetails() });

                            OnRunEnded(run.ScriptItemRunner);
                        }
                    }
                }
            });

            _TraceSource.TraceData(TraceEventType.Verbose, 0, "Building Task...");
#pragma warning disable CA2008
            // Created unstarted and started only after its ActiveRun is in _ActiveRuns, so the run
            // counts against the limit before any of its code executes.
            Task t = new Task(a);
#pragma warning restore CA2008
            ActiveRun run1 = new ActiveRun(pendingRun, t, scriptItemRunner, token);

            _ActiveRuns.Add(run1);
            t.Start();

            // RunStart may still be unset this soon after Start. Each manager is notified inside
            // its own try, so one failing notification does not stop the others.
            try
            {                
                _ManualRunRequestManager.NotifyScriptTaskRunStarted(run1.ScriptEvent, run1.ScriptItemRunner.RunStart, run1.RequestToken);
            }
            catch (Exception)
            {
                // Don't care
            }

            try
            {                
                _TimedRunRequestManager.NotifyScriptTaskRunStarted(run1.ScriptEvent, run1.ScriptItemRunner.RunStart, run1.RequestToken);
            }
            catch (Exception)
            {
                // Don't care
            }

            try
            {                
                _ValueChangedRunRequestManager.NotifyScriptTaskRunStarted(run1.ScriptEvent, run1.ScriptItemRunner.RunStart, run1.RequestToken);
            }
            catch (Exception)
            {
                // Don't care
            }
        }

        /// <summary>
        /// Forwards only the changes that leave RunStart set.
        /// </summary>
        private void ScriptItemRunner_RunStartChanged(object sender, EventArgs e)
        {
            if (sender is ScriptItemRunner scriptItemRunner && scriptItemRunner.RunStart != null)
            {
                OnScriptEventRunStarted(scriptItemRunner.ScriptEvent, scriptItemRunner.ScriptItem, scriptItemRunner.RunStart.Value);
            }
        }

        private void ScriptItemRunner_RunSucceeded(object sender, EventArgs e)
        {
            _TraceSource.TraceInformation("Script Item Runner Succeeded");

            if (sender is ScriptItemRunner scriptItemRunner && scriptItemRunner.RunStart != null && scriptItemRunner.RunEnd != null)
            {
                OnScriptEventRunSucceeded(scriptItemRunner.ScriptEvent, scriptItemRunner.ScriptItem, scriptItemRunner.RunStart.Value, scriptItemRunner.RunEnd.Value);
            }
        }

        private void ScriptItemRunner_RunFailed(object sender, RunFailedEventArgs e)
        {
            OnRunFailed(sender as ScriptItemRunner, e.Errors);
        }

        private void ScriptItemRunner_RunEnded(object sender, EventArgs e)
        {            
            OnRunEnded(sender as ScriptItemRunner);  // The OnRunEnded method will unhook this, so it will only occur once!
        }

        /// <summary>
        /// A sender that is not a ScriptItemRunner arrives as null, and then no event is raised.
        /// </summary>
        private void OnRunFailed(ScriptItemRunner scriptItemRunner, string[] errors)
        {
            _TraceSource.TraceInformation("Run Failed");
            // A run time the runner has not set is passed as the time the failure is reported, so a
            // failure is still reported.
            if (scriptItemRunner != null) OnScriptRunFailed(scriptItemRunner.ScriptEvent, scriptItemRunner.ScriptItem, errors, scriptItemRunner.RunStart.GetValueOrDefault(DateTime.Now), scriptItemRunner.RunEnd.GetValueOrDefault(DateTime.Now));
        }


        /// <summary>
        /// Detaches the runner's four handlers, so a repeated RunEnded is ignored. It then resets
        /// the task to Idle or Inactive, raises ScriptEventRunEnded if both times are set, and
        /// tells all three managers. The finally removes the ActiveRun so its slot frees even if a
        /// notification throws; when no ActiveRun matches, only the handlers are removed.
        /// </summary>
        private void OnRunEnded(ScriptItemRunner scriptItemRunner)
        {
            _TraceSource.TraceInformation("Run Ended");

            ActiveRun run = null;
            lock (_RunQueueLockObject)
            {
                // Matched by runner reference; a null runner matches no entry.
                run = _ActiveRuns.FirstOrDefault(item => item != null && item.ScriptItemRunner == scriptItemRunner);
            }

            if (scriptItemRunner != null)
            {
                _TraceSource.TraceData(TraceEventType.Verbose, 0, string.Format("Script Item Run Ended for Script Item {0}, Script Event {1}", scriptItemRunner.ScriptItem.BackboneDataItem.Name, scriptItemRunner.ScriptEvent.BackboneDataItem.Name));
                scriptItemRunner.RunStartChanged -= ScriptItemRunner_RunStartChanged;
                scriptItemRunner.RunEnded -= ScriptItemRunner_RunEnded;
                scriptItemRunner.RunFailed -= ScriptItemRunner_RunFailed;
                scriptItemRunner.RunSucceeded -= ScriptItemRunner_RunSucceeded;
            }

            if (run != null)
            {
                try
                {
                    ResetScriptEventStatus(run.ScriptEvent);
                    
                    if (scriptItemRunner.RunStart != null && scriptItemRunner.RunEnd != null)
                    {
                        OnScriptEventRunEnded(scriptItemRunner.ScriptEvent, scriptItemRunner.ScriptItem, scriptItemRunner.RunStart.Value, scriptItemRunner.RunEnd.Value);
                    }



                    _ManualRunRequestManager.NotifyScriptTaskRunEnded(run.ScriptEvent, run.ScriptItemRunner.RunStart, run.ScriptItemRunner.RunEnd, run.RequestToken); // SCR #6190

                    _TimedRunRequestManager.NotifyScriptTaskRunEnded(run.ScriptEvent, run.ScriptItemRunner.RunStart, run.ScriptItemRunner.RunEnd, run.RequestToken);
                    _ValueChangedRunRequestManager.NotifyScriptTaskRunEnded(run.ScriptEvent, run.ScriptItemRunner.RunStart, run.ScriptItemRunner.RunEnd, run.RequestToken);
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    lock (_RunQueueLockObject)
                    {
                        if (_ActiveRuns.Contains(run))
                            _ActiveRuns.Remove(run);
                    }
                }
            }
        }

        /// <summary>
        /// A run whose task faulted before reaching Run, such as when a ScriptEventRunStarting
        /// handler threw, never reaches OnRunEnded. This sweep removes such runs under
        /// _RunQueueLockObject so their slots are not held forever.
        /// </summary>
        private void _CleanUpFaultedActiveRunsTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _CleanUpFaultedActiveRunsTimer.Enabled = false;
            try
            {
                ActiveRun[] faultedRuns = null;

                lock (_RunQueueLockObject)
                {
                    faultedRuns = _ActiveRuns.Where(item => item != null && item.Task.IsFaulted).ToArray();
                    foreach (var faultedRun in faultedRuns)
                    {
                        if (_ActiveRuns.Contains(faultedRun))
                            _ActiveRuns.Remove(faultedRun);
                    }

                    // Remove any nulls
                    for (int c = _ActiveRuns.Count - 1; c >= 0; c--)
                    {
                        if (_ActiveRuns[c] == null)
                            _ActiveRuns.RemoveAt(c);
                    }
                }
            }
            catch (Exception)
            {
                // Don't care
            }
            _CleanUpFaultedActiveRunsTimer.Enabled = true;
        }
        /// <summary>
        /// Swaps in a new source before cancelling the old one, so only runs activated earlier see
        /// the cancellation, and later runs start with an uncancelled token. Any failure other than
        /// OutOfMemoryException is only traced.
        /// </summary>
        public void CancelLongRunningScriptExecution()
        {
            try
            {
                var source = _longRunningTaskExecutionCancellationTokenSource;
                _longRunningTaskExecutionCancellationTokenSource = new CancellationTokenSource();
                source.Cancel();
            }
            catch (Exception e)
            {
                if (e is OutOfMemoryException) throw;
                Trace.TraceError("CancelLongRunningScriptExecution {0}", e);
            }
        }
        /// <summary>
        /// Stops intake first (the flag, IsEnabled and the three managers), then unlinks the task
        /// and manual request collections, empties the queue, marks each unmarked task ShutDown and
        /// stops the execution logger. Active runs are neither waited for nor cancelled here.
        /// </summary>
        public void Shutdown()
        {
            _ShuttingDown = true;

            
            _TraceSource.TraceInformation("Shutting Down Script Manager...");
            ScriptTaskDecorator[] tasks;
            try
            {
                IsEnabled = false;
                _ManualRunRequestManager.IsEnabled = false;
                _TimedRunRequestManager.IsEnabled = false;
                _ValueChangedRunRequestManager.IsEnabled = false;

                _TraceSource.TraceInformation("Clearing Scripts...");
                _TraceSource.TraceInformation("Scripts Cleared.");

                // Copied before ScriptTasks is unlinked; the ShutDown statuses below are set on
                // this copy.
                tasks = ScriptTasks.ToArray();

                _TraceSource.TraceInformation("Clearing Events...");
                ScriptTasks.LinkToFolder(null);
                _TraceSource.TraceInformation("Events Cleared.");

                _TraceSource.TraceData(TraceEventType.Verbose, 0, "Clearing Queue...");
                lock (_PendingRuns)
                {
                    _PendingRuns.Clear();
                }

                _TraceSource.TraceData(TraceEventType.Verbose, 0, "Queue Cleared");

                ManualRunRequests.LinkToFolder(null);

                foreach (var task in tasks)
                {
                    if (!task.IsMarkedForDeletion)
                    {
                        task.Status = ScriptEventStatus.ShutDown;
                    }
                }

                // Make sure Script execution logger is gone because ending the job has already happened by now and there is no more need.
                EnsureScripExecutionLoggerIsShutdown();
            }
            catch (Exception e)
            {
                // Errors only reach the trace, and the steps after the failing one are skipped.
                _TraceSource.TraceInformation("Script Manager Shut Down Error: {0}", e.Message);
            }

            _TraceSource.TraceInformation("Script Manager Is Shut Down.");
            // Clearing the flag lets the timers work again, but IsEnabled stays false, so nothing
            // is queued or activated until it is set true.
            _ShuttingDown = false;
        }

        private void ClearEvents()
        {
        }

        private void ClearScripts()
        {
        }

        /// <summary>
        /// A path held by two script items counts as invalid, just like a path held by none.
        /// </summary>
        private bool IsScriptPathValid(string scriptPath)
        {
            return _ScriptItemManager.ScriptItems.Where(scriptItem => scriptItem.BackboneDataItem.Pointer.FullPath == scriptPath).Count() == 1;
        }
        //legacy
        private static void ResetScriptEventStatus(ScriptTaskDecorator scriptEvent)
        {
            // Same status rule as hooking and ItemUpdated: a marked task is left alone, otherwise
            // Idle or Inactive follows Item.IsActive.
            if (scriptEvent.IsMarkedForDeletion)
            {
                return;
            }
            if (scriptEvent.Item.IsActive)
            {
                scriptEvent.Status = ScriptEventStatus.Idle;
            }
            else
            {
                scriptEvent.Status = ScriptEventStatus.Inactive;
            }
        }
        #endregion
        /// <summary>
        /// Builds the shared execution logger only when none exists yet, so a later manager reuses
        /// the existing one. A failure other than OutOfMemoryException is traced and written to the
        /// Windows event log, and construction continues without a logger.
        /// </summary>
        private void EnsureScripExecutionLoggerIsInitialized(BackboneConnection dc)
        {
            try
            {
                if (ScriptExecutionLoggerInstanceManager.Instance == null)
                {
                    ScriptExecutionLoggerInstanceManager.BuildScriptExecutionLoggerInstance(dc);
                }
            }
            catch(Exception e)
            {
                if (e is OutOfMemoryException) throw;
                
                _TraceSource.TraceData(TraceEventType.Error, 0, new object[] { e.Message, e.StackTrace });

                EventLogWriter eventLogWriter = new EventLogWriter();
                string message = string.Format(CultureInfo.InvariantCulture, "{0} {1}", "Failed to create a Scrip Execution logger instance.", e.Message);
                eventLogWriter.Write("Daltemex Moxie Script Engine", message, System.Diagnostics.EventLogEntryType.Error, (EventLogArea)InfostarEventLogCategories.ScriptTaskManagerScriptExecutionLogManagement);
            }
            
        }

        /// <summary>
        /// Stops the shared logger instance whether or not this manager built it; failures other
        /// than OutOfMemoryException are only traced.
        /// </summary>
        private void EnsureScripExecutionLoggerIsShutdown()
        {
            try
            {
                ScriptExecutionLoggerInstanceManager.StopScriptExecutionLoggerInstance();
            }
            catch (Exception e)
            {
                if (e is OutOfMemoryException) throw;

                _TraceSource.TraceData(TraceEventType.Error, 0, new object[] { e.Message, e.StackTrace  });
            }

        }

    }
}
