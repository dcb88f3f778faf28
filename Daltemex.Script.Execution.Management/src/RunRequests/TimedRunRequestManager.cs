/*
 * Polls the shared script task collection on a dedicated long-running task and requests timed runs
 * for the tasks that are due. Enabling starts the background loop, which sleeps for 250 ms, then
 * selects tasks under a lock on the pending run collection and calls RequestRun for each one.
 * Disabling cancels the token and waits for the loop to exit. When a run ends, its start time is
 * recorded per task; that time gates later polls and may trigger the next run at once. Start and
 * stop are serialized by one lock object, and IsProcessing is set around each poll so observers
 * can see when work is under way.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Daltemex.Common.Diagnostics;
using Daltemex.Common.Diagnostics.Exceptions;
using Daltemex.Data;
using Daltemex.Script;
using Daltemex.Script.Decorators;
using Daltemex.Script.RunRequests;
using Timer = System.Timers.Timer;

#endregion //Using Directives

namespace Daltemex.Script.Execution.Management.RunRequests
{
    [Switch( "Timed Run Request Manager", typeof( SourceSwitch ) )]
    public class TimedRunRequestManager : RunRequestManagerBase
    {
        #region Construction

        /// <summary>
        /// Both run collections are required. The instances passed here replace the ones created by
        /// the field initializers, so the duplicate checks in ProcessAll see whatever runs the
        /// caller keeps in them.
        /// </summary>
        public TimedRunRequestManager( BackboneConnection connection, ScriptTaskDecoratorCollection scriptTasks, PendingRunCollection pendingRuns, ActiveRunCollection activeRuns )
            : base( connection, scriptTasks )
        {
            if( pendingRuns == null )
                throw new ArgumentNullException( "pendingRuns" );
            if( activeRuns == null )
                throw new ArgumentNullException( "activeRuns" );

            _PendingRuns = pendingRuns;
            _ActiveRuns = activeRuns;
        }

        #endregion //Construction

        #region Event Methods

        public event EventHandler IsProcessingChanged;
        protected void OnIsProcessingChanged()
        {
            if( IsProcessingChanged != null )
                IsProcessingChanged( this, new EventArgs() );
        }

        #endregion //Event Methods

        #region Properties

        #region IsProcessing

        private bool _IsProcessing;
        public bool IsProcessing
        {
            get { return _IsProcessing; }
            // Raises PropertyChanged and IsProcessingChanged on every assignment, even when the
            // value is unchanged. The worker's finally block therefore notifies on each pass,
            // including the pass that ends by cancellation.
            private set
            {
                _IsProcessing = value;
                OnPropertyChanged( "IsProcessing" );
                OnIsProcessingChanged();
            }
        }

        #endregion //IsProcessing

        #region PendingRuns

        private readonly PendingRunCollection _PendingRuns = new PendingRunCollection();
        public PendingRunCollection PendingRuns
        {
            get { return _PendingRuns; }
        }

        #endregion //PendingRuns

        #region ActiveRuns

        private readonly ActiveRunCollection _ActiveRuns = new ActiveRunCollection();
        public ActiveRunCollection ActiveRuns
        {
            get { return _ActiveRuns; }
        }

        #endregion //ActiveRuns

        #endregion //Properties

        #region RunRequestManagerBase Overrides

        #region OnEnabled

        protected override void OnEnabled()
        {
            // Checked once without the lock so a repeated enable fails fast, then again inside it,
            // because another thread may enable between this check and Monitor.Enter.
            if( _IsStarted )
                throw new InvalidOperationException( "TimedRunRequestManager already enabled." );

            bool lockTaken = false;
            try
            {
                // The ref flag records whether the lock was acquired, so the finally block
                // releases it only in that case.
                Monitor.Enter( _StartStopLock, ref lockTaken );

                //Make sure we're really stopped
                if( _IsStarted )
                    throw new InvalidOperationException( "TimedRunRequestManager already enabled." );

                // A fresh source is created on each enable because a cancelled source cannot be
                // uncancelled. The token is copied to a field so the worker never reads the
                // source, which OnDisabled disposes.
                _CancellationTokenSource = new CancellationTokenSource();
                _CancellationToken = _CancellationTokenSource.Token;

                // LongRunning hints the scheduler to give this endless loop its own thread rather
                // than a thread-pool worker.
                _Task = new Task( Work, TaskCreationOptions.LongRunning );
                // The continuation runs however the task ends but logs only a faulted task. A task
                // faults when an exception escapes Work's handlers, such as the rethrown
                // OutOfMemoryException.
                _Task
                    .ContinueWith(
                    t =>
                    {
                        if( ( t != null ) && ( t.Exception != null ) )
                        {
                            string exceptionString = _ExceptionStringGenerator.GetExceptionString( t.Exception );
                            _EventLogWriter.Write( "Daltemex Moxie Script Engine", exceptionString, EventLogEntryType.Error, EventLogArea.TimedRunManager );
                        }
                    } );
                // _IsStarted is set only after the task has started, so a throw before this point
                // leaves the manager marked as stopped.
                _Task.Start();
                _IsStarted = true;
            }
            finally
            {
                if( lockTaken )
                    Monitor.Exit( _StartStopLock );
            }
        }

        #endregion //OnEnabled

        #region OnDisabled

        protected override void OnDisabled()
        {
            // The same check is made outside and inside the lock, as in OnEnabled.
            if( !_IsStarted )
                throw new InvalidOperationException( "TimedRunRequestManager already disabled." );

            bool lockTaken = false;
            try
            {
                Monitor.Enter( _StartStopLock, ref lockTaken );

                //Make sure we're really started
                if( !_IsStarted )
                    throw new InvalidOperationException( "TimedRunRequestManager already disabled." );

                // Cancelling makes the worker's sleep throw OperationCanceledException, or makes
                // ProcessAll throw before its next RequestRun; either one ends the loop.
                _CancellationTokenSource.Cancel();

                // Wait returns false after ten seconds if the loop is still busy, and throws
                // AggregateException if the task faulted. Both cases are swallowed, apart from
                // out-of-memory, since a fault is logged by the continuation.
                try
                {
                    //Wait for up to ten seconds, if necessary
                    _Task.Wait( TimeSpan.FromSeconds( 10 ) );
                }
                catch( OutOfMemoryException )
                {
                    throw;
                }
                catch
                {
                    // Ignore
                }

                _Task.Dispose();
                _CancellationTokenSource.Dispose();

                _Task = null;
                _CancellationTokenSource = null;
                // Resetting the field to None keeps it from holding a token of the disposed
                // source.
                _CancellationToken = CancellationToken.None;
                _IsStarted = false;
            }
            finally
            {
                if( lockTaken )
                    Monitor.Exit( _StartStopLock );
            }
        }

        #endregion OnDisabled

        #endregion //RunRequestManagerBase Overrides

        #region Functionality Methods

        /// <summary>
        /// Runs until cancelled. Each pass sleeps, polls and then clears IsProcessing. Ordinary
        /// errors are traced and the loop goes on to the next pass, so one failing poll does not
        /// stop timed runs.
        /// </summary>
        private void Work()
        {
            while( true )
            {
                try
                {
                    //Wait (wake if cancelled)
                    Sleep( _SleepTime, _CancellationToken );

                    IsProcessing = true;

                    //Process
                    ProcessAll( _CancellationToken );
                }
                catch( OutOfMemoryException )
                {
                    throw;
                }
                catch( OperationCanceledException )
                {
                    //Break out of the loop - We've been cancelled
                    break;
                }
                catch( Exception e )
                {
                    _TraceSource.TraceData( TraceEventType.Error,
                                            500,
                                            "Error Queuing Timed Scripts: " + e.Message );
                }
                finally
                {
                    IsProcessing = false;
                }
            }
        }

        /// <summary>
        /// Sleeps for the given TimeSpan, waking early if cancelled.
        /// </summary>
        private void Sleep( TimeSpan sleepTime, CancellationToken cancellationToken )
        {
            // Nothing ever sets this event, so Wait always lasts the full interval unless the
            // token is cancelled. In that case it throws OperationCanceledException instead of
            // returning.
            using( ManualResetEventSlim mres = new ManualResetEventSlim() )
            {
                mres.Wait( sleepTime, cancellationToken );
            }
        }

        /// <summary>
        /// Determines which timed scripts are due and queues them to be run.
        /// </summary>
        private void ProcessAll( CancellationToken cancellationToken )
        {
            // While IsEnabled is false a pass requests nothing, even though the loop keeps
            // running.
            if( !IsEnabled )
                return;

            // A task is selected only when every filter holds. It must not be marked for deletion,
            // must be in timed mode and active, must have no recorded run or be due relative to
            // its last recorded start, and must pass the parameterless IsReadyForRun check. It
            // must also have no timed run already pending or active; null entries in ActiveRuns
            // are skipped. The lock covers only this selection and is released before RequestRun
            // is called.
            ScriptTaskDecorator[] timedScripts;

            //Figure out what to run
            lock( PendingRuns )
            {
                //Create an array that contains all of the timed script looked up in the last runs dictionary cache.
                timedScripts =
                    ( from scriptEvent in ScriptTasks
                      where scriptEvent.IsMarkedForDeletion == false
                      where scriptEvent.Item.RunMode == ScriptRunMode.Timed
                      where scriptEvent.Item.IsActive
                      where ( !_ScriptEventLastRunDateTime.ContainsKey( scriptEvent ) || scriptEvent.Item.TimedSettings.IsReadyForRun( _ScriptEventLastRunDateTime[scriptEvent] ) )
                      where scriptEvent.Item.TimedSettings.IsReadyForRun()
                      where !PendingRuns.Any( item => ( item.ScriptEvent == scriptEvent ) && ( item.RunMode == ScriptRunMode.Timed ) )
                      where !ActiveRuns.Any( item => ( item != null ) && ( item.ScriptEvent == scriptEvent ) && ( item.RunMode == ScriptRunMode.Timed ) )
                      select scriptEvent )
                        .ToArray();
            }

            //Queue those scripts to actually run, if they aren't already.
            foreach( var timedScript in timedScripts )
            {
                // Checked between requests so a disable stops queuing partway through a batch; the
                // resulting exception ends the worker loop.
                cancellationToken.ThrowIfCancellationRequested();
                RequestRun( timedScript, ScriptRunMode.Timed );
            }
        }

        #region ScriptEventLastRunDateTime

        /// <summary>
        /// Holds the start time, not the end time, of each task's latest finished run.
        /// OnNotifyScriptTaskRunEnded writes it and ProcessAll reads it to gate the next timed run.
        /// </summary>
        private readonly Dictionary<ScriptTaskDecorator, DateTime> _ScriptEventLastRunDateTime = new Dictionary<ScriptTaskDecorator, DateTime>();
        #endregion //ScriptEventLastRunDateTime

        #region RunEnded

        /// <summary>
        /// A run without a start time records nothing and queues nothing. If the timed settings
        /// already treat the task as due relative to this start, QueueNextRunIfNeeded requests it
        /// at once instead of waiting for the next poll.
        /// </summary>
        protected override void OnNotifyScriptTaskRunEnded( ScriptTaskDecorator scriptTask, DateTime? runStartDateTime, DateTime? runEndDateTime, object token )
        {
            if( runStartDateTime.HasValue )
            {
                if( _ScriptEventLastRunDateTime.ContainsKey( scriptTask ) )
                    _ScriptEventLastRunDateTime[scriptTask] = runStartDateTime.Value;
                else
                    _ScriptEventLastRunDateTime.Add( scriptTask, runStartDateTime.Value );

                QueueNextRunIfNeeded( scriptTask, runStartDateTime.Value );
            }
        }

        /// <summary>
        /// Repeats ProcessAll's enabled, membership, mode and active checks for this one task, so a
        /// run ending on another thread does not requeue a task that was removed or changed in the
        /// meantime.
        /// </summary>
        private void QueueNextRunIfNeeded( ScriptTaskDecorator scriptTask, DateTime lastRunStartDateTime )
        {
            _TraceSource.TraceData( TraceEventType.Verbose, 0, "Determining if Next Run Needs to be Queued..." );

            if( !this.IsEnabled )
            {
                _TraceSource.TraceData( TraceEventType.Verbose, 0, "Not queuing next run. Run Request Manager is disabled." );
                return;
            }

            //Make sure the script still exists
            if( !ScriptTasks.Contains( scriptTask ) )
            {
                _TraceSource.TraceData( TraceEventType.Verbose, 0, "Not queuing next run. Script Task has been removed." );
                return;
            }

            //Make sure the script is still timed
            if( scriptTask.Item.RunMode != ScriptRunMode.Timed )
            {
                _TraceSource.TraceData( TraceEventType.Verbose, 0, "Not queuing next run. Task is not in Timed mode." );
                return; //Isn't timed mode, assume event handlers have already cleaned things up
            }

            //Make sure the script is still active
            if( !scriptTask.Item.IsActive )
            {
                _TraceSource.TraceData( TraceEventType.Verbose, 0, "Not queuing next run. Script Task is deactivated." );
                return; //Isn't active mode, assume event handlers have already cleaned things up
            }

            //Queue next run if enough time has elapsed
            if( scriptTask.Item.TimedSettings.IsReadyForRun( lastRunStartDateTime ) )
            {
                _TraceSource.TraceData( TraceEventType.Verbose, 0, "Queuing Next Run..." );
                this.RequestRun( scriptTask, ScriptRunMode.Timed );
            }
            else
            {
                _TraceSource.TraceData( TraceEventType.Verbose, 0, "Not queuing next run. Not enough time has elapsed since the previous run." );
            }
        }

        #endregion //RunEnded

        #region Misc

        /// <summary>
        /// Polling interval: a task that becomes due is noticed within about 250 ms plus the
        /// duration of the poll in progress.
        /// </summary>
        private readonly TimeSpan _SleepTime = TimeSpan.FromMilliseconds( 250 );
        private bool _IsStarted;
        private readonly object _StartStopLock = new object();
        private CancellationTokenSource _CancellationTokenSource;
        private CancellationToken _CancellationToken = CancellationToken.None;
        private Task _Task;

        private readonly IEventLogWriter _EventLogWriter = new EventLogWriter();
        /// <summary>
        /// Configured to include inner exceptions, so the text logged for a faulted task covers the
        /// exceptions wrapped in its AggregateException.
        /// </summary>
        private readonly ExceptionStringGenerator _ExceptionStringGenerator = new ExceptionStringGenerator( new ExceptionStringGeneratorConfiguration
                                                                              {
                                                                                  InnerExceptions = true
                                                                              } );

        #endregion //Misc

        #endregion //Functionality Methods

        #region Tracing

        /// <summary>
        /// Starts at SourceLevels.Off, so the verbose and error traces in this class produce
        /// nothing unless the source's level is raised, for example through application
        /// configuration.
        /// </summary>
        private static readonly TraceSource _TraceSource = new TraceSource( "Timed Run Request Manager", SourceLevels.Off );

        #endregion //Tracing
    }
}
