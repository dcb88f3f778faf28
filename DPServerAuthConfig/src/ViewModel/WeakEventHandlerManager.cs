namespace DPServerAuthConfig.ViewModel
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Keeps event handlers through weak references, so that a command does not keep alive the
    /// views that listen to it. Handlers whose target has been collected are dropped as the list
    /// is walked.
    /// </summary>
    internal static class WeakEventHandlerManager
    {
        /// <summary>
        /// Adds the handler, creating the list with the given size on first use.
        /// </summary>
        public static void AddWeakReferenceHandler(ref List<WeakReference> handlers, EventHandler handler, int defaultListSize)
        {
            if (handlers == null)
            {
                handlers = defaultListSize > 0 ? new List<WeakReference>(defaultListSize) : new List<WeakReference>();
            }

            handlers.Add(new WeakReference(handler));
        }

        /// <summary>
        /// Removes the handler, and with it every handler that is no longer alive.
        /// </summary>
        public static void RemoveWeakReferenceHandler(List<WeakReference> handlers, EventHandler handler)
        {
            if (handlers == null) return;

            for (int i = handlers.Count - 1; i >= 0; i--)
            {
                EventHandler existing = handlers[i].Target as EventHandler;
                if (existing == null || existing == handler)
                {
                    handlers.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Calls every live handler with the sender and empty event arguments.
        /// </summary>
        public static void CallWeakReferenceHandlers(object sender, List<WeakReference> handlers)
        {
            if (handlers == null) return;

            var callees = new List<EventHandler>(handlers.Count);
            for (int i = handlers.Count - 1; i >= 0; i--)
            {
                EventHandler handler = handlers[i].Target as EventHandler;
                if (handler == null)
                {
                    handlers.RemoveAt(i);
                }
                else
                {
                    callees.Insert(0, handler);
                }
            }

            foreach (EventHandler handler in callees)
            {
                handler(sender, EventArgs.Empty);
            }
        }
    }
}
