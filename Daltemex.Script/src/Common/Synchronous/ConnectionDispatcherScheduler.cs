/*
 * Each scheduled action is wrapped so it runs once on the given Dispatcher at normal priority,
 * unless the returned handle was disposed before then. A positive delay first goes through a
 * one-shot Timer, which posts the same wrapper when it fires.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Threading;
using System.Windows.Threading;

namespace Daltemex.Script.Common.Synchronous
{
    /// <summary>
    /// Runs scheduled work on a connection's dispatcher thread, through the BeginInvoke form every
    /// dispatcher implements (Rx's DispatcherScheduler calls one Mono's WindowsBase lacks); work
    /// due later waits on a timer first.
    /// </summary>
    internal sealed class ConnectionDispatcherScheduler : LocalScheduler
    {
        private readonly Dispatcher _Dispatcher;

        public ConnectionDispatcherScheduler(Dispatcher dispatcher)
        {
            if (dispatcher == null)
            {
                throw new ArgumentNullException("dispatcher");
            }
            _Dispatcher = dispatcher;
        }

        public override IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            // The handle the action returns goes into work, so disposing the returned handle
            // disposes it too. run checks cancel only when it executes, so disposing before the
            // dispatcher reaches the action skips it.
            var work = new SingleAssignmentDisposable();
            var cancel = new BooleanDisposable();
            Action run = () =>
            {
                if (!cancel.IsDisposed)
                {
                    work.Disposable = action(this, state);
                }
            };
            // Normalize turns a negative due time into zero, so a due time in the past is posted
            // at once, just as zero is.
            var delay = Scheduler.Normalize(dueTime);
            if (delay == TimeSpan.Zero)
            {
                _Dispatcher.BeginInvoke(DispatcherPriority.Normal, run);
                return new CompositeDisposable(cancel, work);
            }
            // The variable is declared before the timer is created so that the callback can
            // dispose its own timer. The infinite period makes the timer fire only once.
            Timer timer = null;
            timer = new Timer(_ =>
            {
                timer.Dispose();
                _Dispatcher.BeginInvoke(DispatcherPriority.Normal, run);
            }, null, delay, Timeout.InfiniteTimeSpan);
            return new CompositeDisposable(cancel, work, timer);
        }
    }
}
