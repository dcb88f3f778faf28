using System.Reflection;

namespace Daltemex.Module
{
    /// <summary>
    /// Base of every module. The host creates the module (the first exported subclass in a module
    /// assembly), hands it its properties and host, and calls Init, where the module fills in its
    /// properties and subscribes to their events. Through HostExtras, RecentItems, TabItems and Zoom
    /// the module reaches the host's services.
    /// </summary>
    public abstract class AddInBase : IAddIn
    {
        private HostExtras hostExtras;
        private RecentItems recentItems;
        private TabItems tabItems;
        private Zoom zoom;

        public Assembly Assembly { get; set; }

        public HostBase Host { get; set; }

        public PropertiesBase Properties { get; set; }

        /// <summary>The host's own calls: focus, language change, opening an item in a module.</summary>
        public HostExtras HostExtras
        {
            get { return hostExtras ?? (hostExtras = new HostExtras(this)); }
        }

        /// <summary>The host's list of recently used items.</summary>
        public RecentItems RecentItems
        {
            get { return recentItems ?? (recentItems = new RecentItems(this)); }
        }

        /// <summary>The host's view of the module's document tabs.</summary>
        public TabItems TabItems
        {
            get { return tabItems ?? (tabItems = new TabItems(this)); }
        }

        /// <summary>The host's zoom value of this module.</summary>
        public Zoom Zoom
        {
            get { return zoom ?? (zoom = new Zoom(this)); }
        }

        /// <summary>Called by the host once the properties and the host are set.</summary>
        public virtual void Init()
        {
        }

        /// <summary>The host's service of type T, or null when there is no host or no such service.</summary>
        protected internal T GetService<T>() where T : class
        {
            return Host == null ? null : Host.GetService(typeof(T)) as T;
        }

        /// <summary>The module's name as the host knows it.</summary>
        internal string ModuleNameForHost
        {
            get { return Properties == null ? null : Properties.Name; }
        }
    }
}
