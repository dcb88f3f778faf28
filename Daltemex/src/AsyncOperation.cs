using System;
using System.Windows.Threading;

namespace Daltemex
{
    // Provides a wrapper class for the DispatcherOperation class to return
    // results from the invoked method (e.g. AsyncOperation.Result)
    public sealed class AsyncOperation : DispatcherObject
    {
        /// <summary>
        /// Private backing events let the public events wrap add and remove.
        /// </summary>
        private event EventHandler _Aborted;
        private event EventHandler _Completed;

        public event EventHandler Aborted
        {
            add
            {
                _Aborted += value;
            }

            remove
            {
                _Aborted -= value;
            }
        }

        public event EventHandler Completed
        {
            add
            {
                _Completed += value;
            }

            remove
            {
                _Completed -= value;
            }
        }

        // Returns the value returned by the asynchronous method invocation
        public object Result { get; private set; }

        // Returns the status of the asynchronous method invocation
        public DispatcherOperationStatus Status { get; private set; }

        internal AsyncOperation()
        {
            this.Status = DispatcherOperationStatus.Pending;
        }

        public bool Abort()
        {
            // Only a pending or executing operation can be aborted; any other state returns false
            // and raises nothing.
            if ((this.Status == DispatcherOperationStatus.Pending) ||
                (this.Status == DispatcherOperationStatus.Executing))
            {
                this.Status = DispatcherOperationStatus.Aborted;
                if (this._Aborted != null)
                {
                    // The Aborted handlers are queued on the dispatcher rather than called inline,
                    // so they run on its thread after Abort returns.
                    base.Dispatcher.BeginInvoke(DispatcherPriority.Normal, this._Aborted, this, EventArgs.Empty);
                }
                return true;
            }
            return false;
        }

        internal void Begin()
        {
            if (this.Status == DispatcherOperationStatus.Pending)
            {
                this.Status = DispatcherOperationStatus.Executing;
            }
            else
            {
                // Begin is valid only from Pending, so an aborted or started operation cannot be
                // restarted.
                throw new InvalidOperationException("Operation has already started.");
            }
        }

        internal void Complete(object result)
        {
			// A second completion is rejected; the completion of an aborted operation is ignored and
			// the operation stays Aborted.
			if (this.Status == DispatcherOperationStatus.Aborted)
			{
				return;
			}
			if (this.Status == DispatcherOperationStatus.Completed)
			{
				throw new InvalidOperationException("Operation has already completed.");
			}

            this.Result = result;
            this.Status = DispatcherOperationStatus.Completed;
            if (this._Completed != null)
            {
                // Completed handlers run synchronously on whichever thread calls Complete.
                this._Completed(this, EventArgs.Empty);
            }
        }
    }
}
