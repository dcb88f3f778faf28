/*
 * Queues the start and completion of one AsyncOperation onto the dispatcher of the thread that
 * built the manager, so its state changes and Completed event run there, in the order they were
 * queued.
 */
namespace Daltemex
{
    public sealed class AsyncManager
    {
        private delegate void OperationInvokeHandler();
        private delegate void OperationCompletedHandler(object result);

        public AsyncManager()
        {
            Operation = new AsyncOperation();
        }

        public AsyncOperation Operation { get; private set; }

        public void Begin()
        {
            Operation.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new OperationInvokeHandler(this.Operation.Begin));
        }

        public void Complete(object result)
        {
            Operation.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new OperationCompletedHandler(this.Operation.Complete), result);
        }
    }
}
