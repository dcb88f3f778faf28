using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Daltemex.Script.Common.Synchronous {
    /// <summary>
    /// Observable extensions for more synchronous operation
    /// </summary>
    public static class ObservableEx {

        /// <summary>
        /// Subscribes to the observable, and only returns when receiving completed or error from the pipe.
        /// </summary>
        public static void Run<T>(this IObservable<T> observable) {
            // Blocks the calling thread until the sequence ends. Calling this on the thread the
            // observable is scheduled on would never return.
            var waitHandle = new ManualResetEventSlim(initialState: false);
            // Errors release the wait and are rethrown on the calling thread.
            Exception error = null;
            observable.Subscribe(
                _ => { },
                e => { error = e; waitHandle.Set(); },
                () => waitHandle.Set());

            // No timeout here; a sequence that never ends blocks forever unless the source applies
            // one.
            waitHandle.Wait();
            if (error != null) {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        /// <summary>
        /// Subscribes to the observable, and only returns when receiving completed or error from the pipe.
        /// </summary>
        /// <param name="observable">The observable.</param>
        /// <param name="onNext">The action to execute for each value.</param>
        public static void Run<T>(this IObservable<T> observable, Action<T> onNext) {
            // Same as the overload above, with onNext run for each value before the wait is
            // released.
            var waitHandle = new ManualResetEventSlim(initialState: false);
            Exception error = null;
            observable.Subscribe(
                onNext,
                e => { error = e; waitHandle.Set(); },
                () => waitHandle.Set());

            waitHandle.Wait();
            if (error != null) {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }
    }
}
