/*
 * Requests a ValueChanged run for a script task whenever a location it watches changes value. One
 * watcher is created per task as tasks are added to the shared collection, and it is torn down as
 * they are removed. The task-to-watcher map is touched only inside actions run on the connection's
 * dispatcher. Enabling and disabling do nothing here; instead, the change handler drops
 * notifications while the manager is disabled or when the task is no longer in ValueChanged mode.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using Daltemex.Data;
using Daltemex.Script;
using Daltemex.Script.Decorators;
using Daltemex.Script.RunRequests;

#endregion //Using Directives

namespace Daltemex.Script.Execution.Management.RunRequests
{
    [Switch( "Value Changed Run Request Manager", typeof( SourceSwitch ) )]
    public class ValueChangedRunRequestManager : RunRequestManagerBase
    {
        public ValueChangedRunRequestManager( BackboneConnection connection, ScriptTaskDecoratorCollection scriptTasks )
            : base( connection, scriptTasks )
        {
            // Only later collection changes create watchers. Tasks already present when the
            // manager is built get none until an Add, Replace or Reset event lists them.
            ScriptTasks.CollectionChanged += ScriptTasks_CollectionChanged;
        }

        #region RunRequestManagerBase Overrides

        protected override void OnEnabled()
        {
            // Nothing needs to be done
        }

        protected override void OnDisabled()
        {
            // Nothing needs to be done
        }

        #endregion

        #region Methods

        #region Watcher Stuff

        /// <summary>
        /// Keyed by task so each task has at most one watcher. The map is read and written only
        /// inside dispatcher actions.
        /// </summary>
        private readonly Dictionary<ScriptTaskDecorator, ScriptEventWatchedLocatorWatcher> _ScriptEventWatchers = new Dictionary<ScriptTaskDecorator, ScriptEventWatchedLocatorWatcher>();

        private void HookUpScriptTasks( IList scriptTasks )
        {
            foreach( ScriptTaskDecorator scriptTask in scriptTasks )
                HookUpScriptTask( scriptTask );
        }

        private void HookUpScriptTask( ScriptTaskDecorator scriptTask )
        {

            _TraceSource.TraceInformation( "Hooking Script Event {0}", scriptTask.BackboneDataItem.Pointer.FullPath );

            //
            // If there exist multiple event managers the connection object may be owned by another thread, so we need to invoke as the owner of the connection.
            //
            Action action = 
                () =>
                    {
                        // The ContainsKey check makes a repeated hook for the same task a no-op.
                        // Inside this action the current thread is the dispatcher's, and that
                        // thread is handed to the watcher.
                        if( !_ScriptEventWatchers.ContainsKey( scriptTask ) )
                        {
                            ScriptEventWatchedLocatorWatcher scriptEventWatcher = new ScriptEventWatchedLocatorWatcher( Connection, scriptTask, Thread.CurrentThread );
                            _ScriptEventWatchers.Add( scriptTask, scriptEventWatcher );
                            scriptEventWatcher.WatchedLocationValueChanged += watcher_WatchedLocationValueChanged;
                        }
                    };
            Connection.Dispatcher.InvokeAndWait( action );
        }

        private void UnhookScriptEvents( IList scriptEvents )
        {
            foreach( ScriptTaskDecorator scriptTask in scriptEvents )
                UnhookScriptTask( scriptTask );
        }

        private void UnhookScriptTask( ScriptTaskDecorator scriptTask )
        {
            _TraceSource.TraceInformation( "Unhooking Script Event {0}", scriptTask.BackboneDataItem.Pointer.FullPath );

            Action action =
                () =>
                    {
                        if( _ScriptEventWatchers.ContainsKey( scriptTask ) )
                        {
                            ScriptEventWatchedLocatorWatcher scriptEventWatcher = _ScriptEventWatchers[scriptTask];
                            // The watcher is stopped before its handler is detached and its entry
                            // dropped. A task with no entry in the map is ignored.
                            scriptEventWatcher.StopWatching();
                            scriptEventWatcher.WatchedLocationValueChanged -= watcher_WatchedLocationValueChanged;
                            _ScriptEventWatchers.Remove( scriptTask );
                        }
                    };
            Connection.Dispatcher.InvokeAndWait( action );
        }

        #endregion //Watcher Stuff

        #endregion //Methods

        #region Event Handlers

        private void ScriptTasks_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            _TraceSource.TraceData( TraceEventType.Verbose, 0, "Script Tasks Collection Changed" );

            switch( e.Action )
            {
                case NotifyCollectionChangedAction.Add:
                    HookUpScriptTasks( e.NewItems );
                    break;
                case NotifyCollectionChangedAction.Remove:
                    UnhookScriptEvents( e.OldItems );
                    break;
                case NotifyCollectionChangedAction.Replace:
                    UnhookScriptEvents( e.OldItems );
                    HookUpScriptTasks( e.NewItems );
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // After a Reset the collection no longer lists the old items, so every task
                    // in the map is unhooked, read on the dispatcher, before the current ones are hooked.
                    List<ScriptTaskDecorator> watchedTasks = null;
                    Connection.Dispatcher.InvokeAndWait( (Action)( () => watchedTasks = new List<ScriptTaskDecorator>( _ScriptEventWatchers.Keys ) ) );
                    UnhookScriptEvents( watchedTasks );
                    HookUpScriptTasks( ScriptTasks );
                    break;
                // Order means nothing to the watchers, so a move needs no work.
                case NotifyCollectionChangedAction.Move:
                    break;
            }
        }

        private void watcher_WatchedLocationValueChanged( object sender, WatchedLocationValueChangedEventArgs e )
        {
            // Watchers stay attached while the manager is disabled, so changes are filtered out
            // here instead.
            if( !this.IsEnabled )
                return;

            ScriptEventWatchedLocatorWatcher watcher = sender as ScriptEventWatchedLocatorWatcher;
            // The mode is re-read on every change because a task keeps its watcher after switching
            // to another run mode. The changed item's full path is passed along with the request.
            if( watcher != null && watcher.ScriptEvent.Item.RunMode == ScriptRunMode.ValueChanged )
                RequestRun( watcher.ScriptEvent, ScriptRunMode.ValueChanged, e.ChangedBackboneDataItem.Pointer.FullPath );
        }

        #endregion //Event Handlers

        #region Tracing

        private static readonly TraceSource _TraceSource = new TraceSource( "Value Changed Run Request Manager",
                                                                            SourceLevels.Off );

        #endregion //Tracing
    }
}
