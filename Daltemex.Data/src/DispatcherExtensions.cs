using System;
using System.Threading;
using System.Windows.Threading;

namespace Daltemex.Data
{
    /// <summary>
    /// Waiting for work handed to a connection's dispatcher in the forms every dispatcher runs:
    /// Mono's WindowsBase implements BeginInvoke(priority, method[, args]) and the operations'
    /// Completed/Aborted events, but not Dispatcher.Invoke from another thread nor
    /// DispatcherOperation.Wait, which the applications of the suite call.
    /// </summary>
    public static class DispatcherExtensions
    {
        /// <summary>
        /// Runs the method on the dispatcher's thread and waits for it, as Dispatcher.Invoke does;
        /// an exception of the method is thrown here.
        /// </summary>
        public static object InvokeAndWait(this Dispatcher dispatcher, Delegate method, params object[] args)
        {
            if (dispatcher.CheckAccess())
            {
                return method.DynamicInvoke(args);
            }
            object result = null;
            Exception error = null;
            Action call = () =>
            {
                try
                {
                    result = method.DynamicInvoke(args);
                }
                catch (System.Reflection.TargetInvocationException ex)
                {
                    error = ex.InnerException ?? ex;
                }
            };
            var operation = dispatcher.BeginInvoke(DispatcherPriority.Normal, call);
            operation.WaitForCompletion(Timeout.InfiniteTimeSpan);
            if (error != null)
            {
                throw error;
            }
            return result;
        }

        /// <summary>
        /// Waits until the operation ran or was aborted, at most the timeout, as
        /// DispatcherOperation.Wait does; gives the operation's status then.
        /// </summary>
        public static DispatcherOperationStatus WaitForCompletion(this DispatcherOperation operation, TimeSpan timeout)
        {
            using (var done = new ManualResetEventSlim(false))
            {
                EventHandler finished = (s, e) => done.Set();
                operation.Completed += finished;
                operation.Aborted += finished;
                // Mono's dispatcher sets the status and then reads the Completed handlers with no barrier between,
                // so a handler added at that moment may be missed: the status is looked at again now and then.
                var end = timeout == Timeout.InfiniteTimeSpan ? DateTime.MaxValue : DateTime.UtcNow + timeout;
                while ((operation.Status == DispatcherOperationStatus.Pending || operation.Status == DispatcherOperationStatus.Executing)
                    && DateTime.UtcNow < end)
                {
                    done.Wait(50);
                }
                operation.Completed -= finished;
                operation.Aborted -= finished;
            }
            return operation.Status;
        }
    }
}
