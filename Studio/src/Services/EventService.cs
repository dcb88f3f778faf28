/*
 * Holds the items the modules add, skipping null and any item already in the list, along with a
 * dispatcher that SetDispatcher stores. Items hands out a read-only wrapper over the live list,
 * and Stop clears the list before the base class stops.
 */
using System.Collections.ObjectModel;
using System.Windows.Threading;
using Daltemex.Module.Services;

namespace Daltemex.Studio.Services
{
    /// <summary>The items the modules asked the Studio to watch, on the main window's dispatcher; Stop drops them.</summary>
    public class EventService : HostServiceBase, IEventService
    {
        private readonly Collection<BasicItem> _items = new Collection<BasicItem>();

        public EventService()
        {
            Name = "Event Service";
        }

        public Dispatcher Dispatcher { get; private set; }

        public ReadOnlyCollection<BasicItem> Items
        {
            get { return new ReadOnlyCollection<BasicItem>(_items); }
        }

        public void SetDispatcher(Dispatcher dispatcher)
        {
            Dispatcher = dispatcher;
        }

        public void AddEvent(BasicItem item)
        {
            if (item != null && !_items.Contains(item))
            {
                _items.Add(item);
            }
        }

        /// <summary>
        /// An item that is not in the list is left alone, because Collection.Remove then just
        /// returns false.
        /// </summary>
        public void RemoveEvent(BasicItem item)
        {
            _items.Remove(item);
        }

        public override void Stop()
        {
            _items.Clear();
            base.Stop();
        }
    }
}
