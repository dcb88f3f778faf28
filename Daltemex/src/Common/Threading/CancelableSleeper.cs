using System;
using System.Threading;

namespace Daltemex.Common.Threading
{
    /// <summary>
    /// Sleep a thread for a given time
    /// </summary>
    public class CancelableSleeper : ICancelableSleeper
    {
        /// <summary>
        /// determines if we should throw an exception on a blocking operation
        /// </summary>
        public readonly bool _ThrowOnCancel;

        /// <summary>
        /// Initializes a new instance of the <see cref="CancelableSleeper"/> class.
        /// </summary>
        public CancelableSleeper() : this(false)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CancelableSleeper" /> class.
        /// </summary>
        /// <param name="throwOnCancel">if set to <c>true</c> throws an exception on cancellation of the wait.</param>
        /// <remarks>
        /// Setting false will cancel the wait without any immediate indication however the next block syncronous access
        /// will throw an Task cancellation exception.
        /// </remarks>
        public CancelableSleeper(bool throwOnCancel)
        {
            _ThrowOnCancel = throwOnCancel;
        }

        /// <summary>
        /// Sleeps for the specified duration.
        /// </summary>
        /// <param name="duration">Amount of time to sleep.</param>
        /// <param name="token">Cancellation token</param>        
        public void Sleep(TimeSpan duration, CancellationToken token)
        {
            // A token that is already cancelled returns or throws before any wait handle is
            // created.
            if (token.IsCancellationRequested)
            {
                if (_ThrowOnCancel)
                {
                    throw new OperationCanceledException();
                }
                return;
            }

            try
            {
                // wait for the amount of time given as the duration of the sleep
                using (
                var evt = new ManualResetEventSlim()
                {

                })
                {
                    // Nothing ever sets the event, so the wait ends only on timeout or
                    // cancellation. A zero duration returns at once. Timeout.InfiniteTimeSpan
                    // waits until cancellation.
                    evt.Wait(duration, token);
                }
            }
            catch (OperationCanceledException)
            {
                // Without the flag, cancellation ends the sleep early and returns normally.
                if (_ThrowOnCancel)
                {
                    throw;
                }
            }
        }
    }
}
