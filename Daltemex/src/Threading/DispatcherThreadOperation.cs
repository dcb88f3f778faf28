using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Threading;

namespace Daltemex.Threading {

    /// <summary>
    /// Used to invoke an operation from a dispatcher thread.
    /// </summary>
    public static class DispatcherThreadOperation {
        #region DataContainer Class

        /// <summary>
        /// Used to store the operation data and the returned result.
        /// </summary>
        class DataContainer {
            /// <summary>
            /// The frame used to reenter the main thread WPF message loop.
            /// </summary>
            public DispatcherFrame Frame;

            /// <summary>
            /// The delegate to invoke.
            /// </summary>
            public Delegate        Handler;

            /// <summary>
            /// The parameters to pass to the delegate during invokation.
            /// </summary>
            public Object[]        Parameters;

            /// <summary>
            /// The return value from the invoked delegate.
            /// </summary>
            public Object          Result;

            /// <summary>
            /// The exception thrown by the invoked delegate, if any.
            /// </summary>
            public Exception       Error;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Invokes an operation by non-blockingly waiting on a thread pool thread.
        /// </summary>
        /// <param name="handler">Delegate that allows method calls on the main thread.</param>
        /// <param name="parameters">Method parameters to be passed to the delegate.</param>
        public static void Run(Delegate handler, params Object[] parameters) {
            if (handler == null) {
                throw new ArgumentNullException("handler");
            }

            // The frame exits when asked because exitWhenRequested is true, so an application
            // shutdown can also end the wait.
            var frame = new DispatcherFrame(true);

            // Create data container that will store the delegate parameters, result, and wait condition
            var container = new DataContainer {
                Frame      = frame,
                Handler    = handler,
                Parameters = parameters
            };

            // Wait on the thread pool
            if (ThreadPool.QueueUserWorkItem(RunCallback, container)) {
                // Non-blocking wait that reenters the dispatcher message loop
                // The frame's Continue property is set to false when the delegate has returned
                Dispatcher.PushFrame(frame);
                if (container.Error != null) {
                    throw container.Error;
                }
            }
        }

        /// <summary>
        /// Invokes an operation by non-blockingly waiting on a thread pool thread.
        /// </summary>
        /// <typeparam name="TResult">Delegate return type.</typeparam>
        /// <param name="handler">Delegate that allows method calls on the main thread.</param>
        /// <param name="parameters">Method Parameters that will be passed to the delegate.</param>
        /// <returns>The invoked method's return value.</returns>
        public static TResult Run<TResult>(Delegate handler, params Object[] parameters) {
            if (handler == null) {
                throw new ArgumentNullException("handler");
            }

            // Same waiting scheme as the void overload; see the comments there.
            var frame = new DispatcherFrame(true);

            // Create data container that will store parameters required for the delegate call, the result, and wait condition
            var container = new DataContainer {
                Frame      = frame,
                Handler    = handler,
                Parameters = parameters
            };

            // Wait on the thread pool
            if (ThreadPool.QueueUserWorkItem(RunCallback, container)) {
                // Non-blocking wait that reenters the dispatcher message loop
                // The frame's Continue property is set to false when the delegate has returned
                Dispatcher.PushFrame(frame);
                if (container.Error != null) {
                    throw container.Error;
                }

                // A null result becomes default(TResult), so a value type gets its zero value
                // instead of failing the unboxing cast.
                Object result = container.Result;
                if (result == null) {
                    result = default(TResult);
                }

                // This cast throws InvalidCastException when the handler returns a type that is
                // not TResult.
                return (TResult)result;
            }

            // Reached only when the work item could not be queued; the handler never ran.
            return default(TResult);
        }

        /// <summary>
        /// Thread pool method. Invokes a delegate call by passing its stored parameters and stores its result.
        /// Tells the non-blocking frame to stop waiting.
        /// </summary>
        /// <param name="data">Instance of a DataContainer.</param>
        private static void RunCallback(Object data) {
            // Casting should work here
            var container = data as DataContainer;

            // This runs on a thread pool thread, so the handler must not touch WPF objects owned
            // by the dispatcher thread. Parameters must match the delegate signature in number and
            // type or DynamicInvoke throws.
            try {
                container.Result = container.Handler.DynamicInvoke(container.Parameters);
            } catch (Exception ex) {
                container.Error = ex;
            } finally {
                // Runs even if DynamicInvoke throws, so the pushed frame always exits.
                container.Frame.Continue = false;
            }
        }
        #endregion
        #region Dispatcher Delay

        /// <summary>
        /// Executes the specified delegate at a future point in time.
        /// </summary>
        /// <param name="dateTime">DateTime object specifying when to invoke the delegate.</param>
        /// <param name="method">A delegate to a method that takes parameters of the same number and type that are contained in the args parameter.</param>
        /// <param name="priority">Specifies the priority of the operation relative to other pending operations in the Dispatcher queue.</param>
        /// <param name="args">An array of objects to pass as arguments to the given method.</param>
        /// <returns></returns>
        public static DispatcherOperation DelayedBeginInvoke(
            DateTime dateTime,
            Delegate method,
            DispatcherPriority priority = DispatcherPriority.Normal,
            params object[] args) {

            if (method == null) {
                throw new ArgumentNullException("method");
            }

            // A time already past, or equal to now, becomes a zero delay and runs at once.
            TimeSpan time = TimeSpan.Zero;
            // The comparison uses UtcNow, so a dateTime of local kind is converted to UTC first.
            if (dateTime.Kind == DateTimeKind.Local) {
                dateTime = dateTime.ToUniversalTime();
            }
            DateTime now = DateTime.UtcNow;

            if (dateTime > now) {
                time = dateTime - now;
            }

            return DelayedBeginInvoke(time, method, priority, args);
        }

        /// <summary>
        /// Executes the specified delegate at a future point in time.
        /// </summary>
        /// <param name="time">Number of seconds/milliseconds to delay the invokation of the specified delegate parameter.</param>
        /// <param name="method">A delegate to a method that takes parameters of the same number and type that are contained in the args parameter.</param>
        /// <param name="priority">Specifies the priority of the operation relative to other pending operations in the Dispatcher queue.</param>
        /// <param name="args">An array of objects to pass as arguments to the given method.</param>
        /// <returns></returns>
        public static DispatcherOperation DelayedBeginInvoke(
            TimeSpan time,
            Delegate method,
            DispatcherPriority priority = DispatcherPriority.Normal,
            params Object[] args) {
            if (method == null) {
                throw new ArgumentNullException("method");
            }

            // Invoke delegate immediately
            if (time <= TimeSpan.Zero) {
                // Uses the dispatcher of the calling thread, so call this from the thread whose
                // dispatcher should run the delegate.
                return Dispatcher.CurrentDispatcher.BeginInvoke(method, priority, args);
            }

            // Create an operation, but store it in a low priority so it doesn't get executed
            DispatcherOperation operation = Dispatcher.CurrentDispatcher.BeginInvoke(method,
                                                                                     DispatcherPriority.Inactive,
                                                                                     args);

            // DispatcherOperation needs to do the following:
            //      1) Prioritize the operation onto the Dispatcher's current thread (message handler, etc.)
            //      2) Dispatch itself onto the thread

            // Create a timer with the given priority and bind it to OnTimerDispatched()
            var timer = new DispatcherTimer(priority);
            // The tick handler reads the operation back from Tag, so Tag must hold the
            // DispatcherOperation before Start.
            timer.Tick += OnTimerDispatched;
            timer.Interval = time;
            timer.Tag = operation;
            // The returned operation can be aborted before the tick; raising the priority of an
            // aborted operation then has no effect to run it.
            timer.Start();

            return operation;
        }

        /// <summary>
        /// Method called by a DispatcherTimer object to dispatch a DispatcherOperation's delegate.
        /// </summary>
        /// <param name="sender">DispatcherTimer object.</param>
        /// <param name="args">Event arguments.</param>
        private static void OnTimerDispatched(Object sender, EventArgs args) {
            var timer = (DispatcherTimer)sender;
            // Stopping first makes the timer fire only once.
            timer.Stop();

            var operation = (DispatcherOperation)timer.Tag;
            // Raising from Inactive to Normal lets the dispatcher run the queued delegate. The
            // priority passed by the caller set only the timer's priority, not the operation's.
            operation.Priority = DispatcherPriority.Normal;
        }

        /// <summary>
        /// Performs a non-blocking wait that is used to delay invokation of remaining code.
        /// Useful for waiting a specified amount of time without freezing the WPF application.
        /// </summary>
        /// <param name="time">Amount of time to wait for.</param>
        /// <param name="priority">Priority at which the timer is processed.</param>
        public static void DelayedInvoke(
            TimeSpan time,
            DispatcherPriority priority = DispatcherPriority.Normal) {

            // Create timer and bind OnDispatched method to it
            var timer = new DispatcherTimer(priority);
            // OnDispatched reads the frame from Tag and ends the wait.
            timer.Tick += OnDispatched;
            timer.Interval = time;

            // Create a new Dispatcher frame
            var frame = new DispatcherFrame(false);
            // Passing false to the frame means it does not exit on a shutdown request, only when
            // the timer tick clears Continue.
            timer.Tag = frame;

            // Start timer and push a new Dispatcher frame
            timer.Start();
            // Returns only after the tick; the message loop keeps running while waiting, so other
            // handlers, including re-entrant calls, can run here.
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Method called by a DispatcherTimer object to stop the non-blocking frame.
        /// </summary>
        /// <param name="sender">DispatcherTimer object.</param>
        /// <param name="args">Event arguments.</param>
        private static void OnDispatched(Object sender, EventArgs args) {
            // Stop timer
            var timer = (DispatcherTimer)sender;
            // Stopping makes the wait end after a single interval.
            timer.Stop();

            // Tell frame to stop awaiting
            var frame = (DispatcherFrame)timer.Tag;
            // Clearing Continue makes PushFrame in DelayedInvoke return.
            frame.Continue = false;
        }
        #endregion
    }
}
