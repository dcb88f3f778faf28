/*
 * Watches the data locations that a script task lists and raises WatchedLocationValueChanged
 * whenever one of their values changes. Each locator is resolved through the backbone connection
 * into a data item, and the item's ValueChanged event is subscribed. The pairs are kept in a map
 * so each can be unsubscribed later. Locators that fail to resolve go to a retry list, which a
 * five-second timer works through on the execution thread's dispatcher. Edits to the task's
 * WatchedLocators collection are mirrored as they happen until StopWatching detaches the handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Timers;
using System.Windows.Threading;
using Daltemex.Data;
using Daltemex.Script.Common;
using Daltemex.Script.Decorators;
using Daltemex.Script.Execution.Management.Watchers;

namespace Daltemex.Script.Execution.Management
{
    public class ScriptEventWatchedLocatorWatcher
    {
        public event EventHandler<WatchedLocationValueChangedEventArgs> WatchedLocationValueChanged;
        /// <summary>
        /// Raised on whichever thread the data item fires ValueChanged.
        /// </summary>
        private void OnWatchedLocationValueChanged(IDataItem changedBackboneDataItem)
        {
            if (WatchedLocationValueChanged != null)
                WatchedLocationValueChanged(this, new WatchedLocationValueChangedEventArgs(changedBackboneDataItem));
        }

        private Thread _ExecutionThread;
        public Thread ExecutionThread
        {
            get { return _ExecutionThread; }
            private set { _ExecutionThread = value; }
        }

        private BackboneConnection _BackboneConnection;
        public BackboneConnection BackboneConnection
        {
            get { return _BackboneConnection; }
            private set { _BackboneConnection = value; }
        }

        private ScriptTaskDecorator _ScriptEvent;
        public ScriptTaskDecorator ScriptEvent
        {
            get { return _ScriptEvent; }
            private set { _ScriptEvent = value; }
        }

        private delegate void NoArgumentDelegate();
        /// <summary>
        /// Maps each hooked locator to the data item it resolved to. A locator already present is
        /// skipped, so ValueChanged is subscribed at most once per key.
        /// </summary>
        private readonly Dictionary<Locator, IDataItem> _LocatorToDataItem = new Dictionary<Locator, IDataItem>();
        /// <summary>
        /// Locators whose path could not be resolved; each appears at most once and is removed once
        /// hooking succeeds.
        /// </summary>
        private readonly List<Locator> _LocatorsThatFailedToHook = new List<Locator>();
        /// <summary>
        /// Retry interval in milliseconds. The same timer object also serves as the lock that
        /// guards hooking.
        /// </summary>
        private readonly System.Timers.Timer _LocatorsThatFailedToHookTimer = new System.Timers.Timer(5000);

        public ScriptEventWatchedLocatorWatcher(BackboneConnection backboneConnection, ScriptTaskDecorator scriptEvent, Thread executionThread)
        {
            if (backboneConnection == null)
                throw new ArgumentNullException("backboneConnection", "backboneConnection cannot be null.");

            if (scriptEvent == null)
                throw new ArgumentNullException("scriptItem", "scriptItem cannot be null.");

            BackboneConnection = backboneConnection;
            ScriptEvent = scriptEvent;
            ExecutionThread = executionThread;

            // Hooks the current locators before subscribing to collection changes, then starts the
            // retry timer only after the first attempt has filled the failed list.
            RefreshWatchedLocations();
            ScriptEvent.Item.WatchedLocators.CollectionChanged += WatchedLocators_CollectionChanged;

            _LocatorsThatFailedToHookTimer.Elapsed += _LocatorsThatFailedToHookTimer_Elapsed;
            _LocatorsThatFailedToHookTimer.Enabled = true;
        }

        /// <summary>
        /// Unhooks and then rehooks every locator in the current list, so each data item is fetched
        /// again from the connection.
        /// </summary>
        public void RefreshWatchedLocations()
        {
            UnhookLocators( ScriptEvent.Item.WatchedLocators);
            HookLocators( ScriptEvent.Item.WatchedLocators);
        }

        public void StopWatching()
        {
            UnhookLocators( ScriptEvent.Item.WatchedLocators);
            ScriptEvent.Item.WatchedLocators.CollectionChanged -= WatchedLocators_CollectionChanged;
        }

        public void RefreshLocatorHooks()
        {
            UnhookLocators(ScriptEvent.Item.WatchedLocators);
            HookLocators(ScriptEvent.Item.WatchedLocators);
        }

        /// <summary>
        /// Applies only the delta for incremental edits. A Reset carries no old items, so it falls
        /// back to a full rehook of the current list. A Move changes order but not membership, so
        /// it needs nothing.
        /// </summary>
        private void WatchedLocators_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    HookLocators(e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    UnhookLocators( e.OldItems);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    UnhookLocators( e.OldItems);
                    HookLocators(e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    RefreshLocatorHooks();
                    break;
                case NotifyCollectionChangedAction.Move:
                default:
                    break;
            }
        }

        private void HookLocator(Locator locator)
        {
            System.Timers.Timer timer = _LocatorsThatFailedToHookTimer;
            lock(timer)
            {
                HookLocatorNoLock(locator);
            }
        }

        /// <summary>
        /// Callers must hold the timer lock; the retry path relies on the timer thread holding it
        /// while this runs on the dispatcher.
        /// </summary>
        private void HookLocatorNoLock(Locator locator)
        {
            if (!_LocatorToDataItem.ContainsKey(locator))
            {
                try
                {
                    // An invalid path makes this throw. Subscription and map insertion follow it,
                    // so a failure leaves no partial hook behind.
                    IDataItem dataItem = BackboneConnection.GetIDataItem(locator.Path);
                    dataItem.ValueChanged += dataItem_ValueChanged;
                    _LocatorToDataItem.Add(locator, dataItem);

                    if (_LocatorsThatFailedToHook.Contains(locator))
                        _LocatorsThatFailedToHook.Remove(locator);
                }
                catch (Exception)
                {
                    // Cannot get the IDataItem because the path is invalid. This function will attempt again. 
                    if (!_LocatorsThatFailedToHook.Contains(locator))
                        _LocatorsThatFailedToHook.Add(locator);
                }
            }
        }

        private void _LocatorsThatFailedToHookTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Disabling the timer for the whole pass keeps ticks from overlapping when a pass
            // takes longer than five seconds. The timer is re-enabled after the lock is released.
            _LocatorsThatFailedToHookTimer.Enabled = false;
            System.Timers.Timer timer = _LocatorsThatFailedToHookTimer;
            lock (timer)
            {
                try
                {
                    // Rehook all locators that failed to hook the first time

                    // We loop down instead of up so that hte locators hooked succesfully can be removed.
                    // The next time this event fires, this reduces the number of locators that need to be looped through.
                    for (int i = _LocatorsThatFailedToHook.Count - 1; i >= 0; i--)
                    {
                        Locator locator = _LocatorsThatFailedToHook[i];

                        // Hooking is sent to the execution thread's dispatcher, which presumably
                        // is the thread that owns the data items. Any exception, including one
                        // caused by the thread having no dispatcher, ends the whole pass. The
                        // remaining locators wait for the next tick.
                        Dispatcher dispatcher = Dispatcher.FromThread(ExecutionThread);
                        // The lambda captures the per-iteration local, so each call hooks its own
                        // locator.
                        NoArgumentDelegate noArgumentDelegate = () =>
                        {
                            HookLocatorNoLock(locator);
                        };
                        dispatcher.InvokeAndWait(noArgumentDelegate);
                    }
                }
                catch (Exception)
                {
                }
            }
            _LocatorsThatFailedToHookTimer.Enabled = true;
        }

        private void HookLocators(IList locators)
        {
            foreach (Locator locator in locators)
            {
                HookLocator(locator);
            }
        }

        /// <summary>
        /// A locator that was never hooked is ignored. This method does not touch the failed list.
        /// </summary>
        private void UnhookLocator(Locator locator)
        {
            if ( _LocatorToDataItem.ContainsKey(locator))
            {
                IDataItem dataItem = _LocatorToDataItem[locator];
                dataItem.ValueChanged -= dataItem_ValueChanged;
                _LocatorToDataItem.Remove(locator);
            }
        }

        private void UnhookLocators( IList locators)
        {
            foreach (Locator locator in locators)
            {
                UnhookLocator(locator);
            }
        }

        /// <summary>
        /// If the sender is not an IDataItem, the cast yields null and listeners receive null as
        /// the changed item.
        /// </summary>
        private void dataItem_ValueChanged (object sender, EventArgs e)
        {
            OnWatchedLocationValueChanged(sender as IDataItem);
        }
    }
}
