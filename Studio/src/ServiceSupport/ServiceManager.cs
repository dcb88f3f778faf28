/*
 * Keeps a fixed table that maps each service interface to its implementing class and creates each
 * implementation once, on first request, then returns the same instance. ServiceFactory holds that
 * table in a static collection shared by the whole process. ServiceManager is the per-caller front
 * end: every lookup goes through ServiceFactory and also records the requested type in its own
 * client list. Its convenience methods fetch a concrete service, return quietly when the lookup
 * yields null, and otherwise forward the call, wrapping module names and senders in BasicItem
 * objects.
 */
using Daltemex.Module;
using Daltemex.Module.Services;
using Daltemex.Studio.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Daltemex.Studio.ServiceSupport
{
    public static class ServiceFactory
    {
        /// <summary>
        /// One entry per registered interface; the Service field of each entry starts null and is
        /// filled lazily by GetService.
        /// </summary>
        private static Collection<ServiceItem> serviceList;

        /// <summary>
        /// Registration order is also search order, since GetService scans the list front to back
        /// and stops at the first match.
        /// </summary>
        static ServiceFactory()
        {
            serviceList = new Collection<ServiceItem>();

            serviceList.Add(NewService(typeof(IRecentItemsService), typeof(RecentItemsService)));
            serviceList.Add(NewService(typeof(IChildItemsService), typeof(ChildItemsService)));
            serviceList.Add(NewService(typeof(ITabItemsService), typeof(TabItemsService)));
            serviceList.Add(NewService(typeof(IZoomService), typeof(ZoomService)));

            serviceList.Add(NewService(typeof(ICustomMenuService), typeof(CustomMenuService)));
            serviceList.Add(NewService(typeof(IDataService), typeof(DataService)));
            serviceList.Add(NewService(typeof(IHostExtrasService), typeof(HostExtrasService)));
            serviceList.Add(NewService(typeof(IUndoService), typeof(Services.UndoService)));

            serviceList.Add(NewService(typeof(IEventService), typeof(EventService)));
            serviceList.Add(NewService(typeof(ILogService), typeof(LogService)));
        }

        private static ServiceItem NewService(Type serviceInterface, Type serviceImplementation)
        {
            return new ServiceItem
            {
                ServiceInterface = serviceInterface,
                ServiceImplementation = serviceImplementation,
                Service = null
            };
        }

        /// <summary>
        /// Looks up the entry whose ServiceInterface equals serviceType exactly, so asking for the
        /// implementation class instead of the interface finds nothing and returns null.
        /// </summary>
        public static object GetService(Type serviceType)
        {
            ServiceItem si = null;

            foreach (ServiceItem serviceItem in serviceList)
            {
                if (serviceItem.ServiceInterface == serviceType)
                {
                    si = serviceItem;
                    break;
                }
            }

            if (si == null)
            {
                return null;
            }

            // The first request builds the instance through its parameterless constructor and
            // calls Start once; later requests for the same interface return that cached instance
            // without starting it again.
            if (si.Service == null)
            {
                si.Service = si.ServiceImplementation.GetConstructor(Type.EmptyTypes).Invoke(null) as HostServiceBase;
                si.Service.Start();
            }

            return si.Service;
        }

        /// <summary>
        /// Yields one string per registered entry, in registration order, taken from each entry's
        /// Name property.
        /// </summary>
        public static List<string> GetServicesList()
        {
            List<string> stringList = new List<string>();

            foreach (ServiceItem item in serviceList)
            {
                stringList.Add(item.Name);
            }

            return stringList;
        }
    }

    /// <summary>
    /// Holds one table row: the interface callers ask for, the class to build for it, and the
    /// instance once built.
    /// </summary>
    public class ServiceItem
    {
        public string Name { get; set; }
        public Type ServiceInterface { get; set; }
        public Type ServiceImplementation { get; set; }
        public HostServiceBase Service { get; set; }
    }

    public class ServiceManager
    {
        /// <summary>
        /// Every call to GetService appends a new entry here, so requesting the same service twice
        /// leaves two entries with the same type.
        /// </summary>
        private Collection<ServiceClientItem> clients = new Collection<ServiceClientItem>();

        public void AddEvent(BasicItem item)
        {
            EventService eventService = GetEventService();
            if (eventService == null)
            {
                return;
            }
            eventService.AddEvent(item);
        }

        /// <summary>
        /// The four ChildItems methods differ only in which service call they make; each builds its
        /// item through MakeItem from the module name and the sender.
        /// </summary>
        public void ChildItemsAdd(string moduleName, object sender)
        {
            ChildItemsService service = GetChildItemsService();
            if (service == null)
            {
                return;
            }
            service.Add(MakeItem(moduleName, sender));
        }

        public void ChildItemsInserted(string moduleName, object sender)
        {
            ChildItemsService service = GetChildItemsService();
            if (service == null)
            {
                return;
            }
            service.Insert(MakeItem(moduleName, sender));
        }

        public void ChildItemsRemove(string moduleName, object sender)
        {
            ChildItemsService service = GetChildItemsService();
            if (service == null)
            {
                return;
            }
            service.Remove(MakeItem(moduleName, sender));
        }

        public void ChildItemsRename(string moduleName, object sender)
        {
            ChildItemsService service = GetChildItemsService();
            if (service == null)
            {
                return;
            }
            // Rename gets null as its first argument and the rebuilt item as its second.
            service.Rename(null, MakeItem(moduleName, sender));
        }

        public ChildItemsService GetChildItemsService()
        {
            return GetService(typeof(IChildItemsService)) as ChildItemsService;
        }

        public DataService GetDataService()
        {
            return GetService(typeof(IDataService)) as DataService;
        }

        /// <summary>
        /// Attaches the main form's dispatcher on every lookup, before the service is handed to the
        /// caller.
        /// </summary>
        public EventService GetEventService()
        {
            EventService eventService = GetService(typeof(IEventService)) as EventService;
            eventService.SetDispatcher(App.MainForm.Dispatcher);
            return eventService;
        }

        public HostExtrasService GetHostExtrasService()
        {
            return GetService(typeof(IHostExtrasService)) as HostExtrasService;
        }

        /// <summary>
        /// The client is recorded with a null ModuleAddIn, so this path logs only which service
        /// type was asked for.
        /// </summary>
        public object GetService(Type serviceType)
        {
            object service = ServiceFactory.GetService(serviceType);
            RegisterClient(serviceType, null);
            return service;
        }

        public TabItemsService GetTabItemsService()
        {
            return GetService(typeof(ITabItemsService)) as TabItemsService;
        }

        public void HostExtrasSetFocus()
        {
            HostExtrasService hostExtras = GetHostExtrasService();
            if (hostExtras == null)
            {
                return;
            }
            hostExtras.SetFocus();
        }

        public void RegisterClient(Type serviceType, ModuleAddIn client)
        {
            ServiceClientItem sci = new ServiceClientItem();
            sci.Service = serviceType;
            sci.Client = client;
            clients.Add(sci);
        }

        public void RemoveEvent(BasicItem item)
        {
            EventService eventService = GetEventService();
            if (eventService == null)
            {
                return;
            }
            eventService.RemoveEvent(item);
        }

        public void ShutdownEvents()
        {
            EventService eventService = GetEventService();
            if (eventService == null)
            {
                return;
            }
            eventService.Stop();
        }

        /// <summary>
        /// Returns false when no tab service is available; otherwise returns whatever Select
        /// reports, for an item whose name and tab name are both moduleName.
        /// </summary>
        public bool TabItemsSelectTab(string moduleName, string path)
        {
            TabItemsService service = GetTabItemsService();
            if (service == null)
            {
                return false;
            }
            return service.Select(new BasicItem(moduleName, moduleName, path));
        }

        /// <summary>
        /// Reads the tab name and tab path from the sender through ModuleProperties and keeps the
        /// sender itself on the item.
        /// </summary>
        private BasicItem MakeItem(string moduleName, object sender)
        {
            return new BasicItem(moduleName, ModuleProperties.TabName(sender), ModuleProperties.TabPath(sender), null, sender);
        }
    }
}
