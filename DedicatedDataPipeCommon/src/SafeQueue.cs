/*
 * A queue whose add and take each lock the inner queue, so several producers and the pump thread
 * can share it.
 */
using System.Collections.Generic;

namespace DedicatedDataPipeCommon
{
    internal sealed class SafeQueue<T>
    {
        private readonly Queue<T> _InternalQueue = new Queue<T>();

        public void Enqueue(T item)
        {
            lock (_InternalQueue)
                _InternalQueue.Enqueue(item);
        }

        /// <summary>
        /// Checks and removes in one locked step, so an empty queue returns false with default(T)
        /// instead of throwing.
        /// </summary>
        public bool TryDequeue(out T item)
        {
            lock (_InternalQueue)
            {
                if (_InternalQueue.Count > 0)
                {
                    item = _InternalQueue.Dequeue();
                    return true;
                }
                item = default(T);
                return false;
            }
        }
    }
}
