using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Daltemex.Module.Services;

namespace Daltemex.Module
{
    /// <summary>
    /// A module's properties: what the host shows of it (name, description, icons, version, the main,
    /// ribbon, options and status-bar content) and its state (loaded, active, focused, favorite),
    /// and the events the host raises for it. The host's own properties class raises the events as
    /// the state changes; the module subscribes to them in its Init.
    /// </summary>
    public abstract class PropertiesBase : BasicItem
    {
        #region Handlers
        protected EventHandler<ModuleEventArgs> activatedHandler;
        protected EventHandler<ModuleEventArgs> deactivatedHandler;
        protected EventHandler<ModuleEventArgs> gotFocusHandler;
        protected EventHandler<ModuleEventArgs> lostFocusHandler;
        protected EventHandler<ModuleEventArgs> loadedHandler;
        protected EventHandler<ModuleEventArgs> unloadedHandler;
        protected EventHandler<ModuleEventArgs> unloadingHandler;
        protected EventHandler<ModuleEventArgs> applyOptionsHandler;
        protected EventHandler<ModuleEventArgs> cancelOptionsHandler;
        protected EventHandler<ModuleEventArgs> showOptionsHandler;
        protected EventHandler<ModuleEventArgs> timerHandler;
        protected EventHandler<ModuleEventArgs> applicationMenuHandler;
        #endregion

        private bool isActive;
        private bool isFocused;
        private bool isLoaded;
        private bool isFavorite;
        private string lastUsed;
        private string name;
        private string description;
        private string moduleNameLocalized;
        private FrameworkElement mainContent;
        private FrameworkElement ribbonContent;
        private FrameworkElement optionsContent;
        private FrameworkElement statusBarContent;
        private BitmapImage largeIcon;
        private bool showZoom;

        #region Events
        public event EventHandler<ModuleEventArgs> Activated
        {
            add { activatedHandler += value; }
            remove { activatedHandler -= value; }
        }

        public event EventHandler<ModuleEventArgs> Deactivated
        {
            add { deactivatedHandler += value; }
            remove { deactivatedHandler -= value; }
        }

        public event EventHandler<ModuleEventArgs> GotFocus
        {
            add { gotFocusHandler += value; }
            remove { gotFocusHandler -= value; }
        }

        public event EventHandler<ModuleEventArgs> LostFocus
        {
            add { lostFocusHandler += value; }
            remove { lostFocusHandler -= value; }
        }

        public event EventHandler<ModuleEventArgs> Loaded
        {
            add { loadedHandler += value; }
            remove { loadedHandler -= value; }
        }

        public event EventHandler<ModuleEventArgs> Unloaded
        {
            add { unloadedHandler += value; }
            remove { unloadedHandler -= value; }
        }

        /// <summary>Raised before the module unloads; a handler that sets Cancel keeps it loaded.</summary>
        public event EventHandler<ModuleEventArgs> Unloading
        {
            add { unloadingHandler += value; }
            remove { unloadingHandler -= value; }
        }

        public event EventHandler<ModuleEventArgs> ApplyOptions
        {
            add { applyOptionsHandler += value; }
            remove { applyOptionsHandler -= value; }
        }

        public event EventHandler<ModuleEventArgs> CancelOptions
        {
            add { cancelOptionsHandler += value; }
            remove { cancelOptionsHandler -= value; }
        }

        public event EventHandler<ModuleEventArgs> ShowOptions
        {
            add { showOptionsHandler += value; }
            remove { showOptionsHandler -= value; }
        }

        /// <summary>Raised on each tick of the host's sync timer (see SyncCount).</summary>
        public event EventHandler<ModuleEventArgs> Timer
        {
            add { timerHandler += value; }
            remove { timerHandler -= value; }
        }

        /// <summary>Raised when the host's application menu opens or closes (Cancel carries "hide").</summary>
        public event EventHandler<ModuleEventArgs> ApplicationMenuRequest
        {
            add { applicationMenuHandler += value; }
            remove { applicationMenuHandler -= value; }
        }
        #endregion

        #region State
        public virtual bool IsActive
        {
            get { return isActive; }
            set { isActive = value; }
        }

        public virtual bool IsFocused
        {
            get { return isFocused; }
            set { isFocused = value; }
        }

        public virtual bool IsLoaded
        {
            get { return isLoaded; }
            set { isLoaded = value; }
        }

        public virtual bool IsFavorite
        {
            get { return isFavorite; }
            set { isFavorite = value; }
        }

        public virtual string LastUsed
        {
            get { return lastUsed; }
            set { lastUsed = value; }
        }

        /// <summary>Whether the module may unload now.</summary>
        public virtual bool CanUnload
        {
            get { return true; }
        }

        /// <summary>The count of the host's sync-timer ticks.</summary>
        public ulong SyncCount { get; set; }
        #endregion

        #region Description
        /// <summary>The module's name, set by the module in Init; the host finds the module by it.</summary>
        public string Name
        {
            get { return name; }
            set { name = value; DoPropertyChange("Name"); }
        }

        public string ModuleNameLocalized
        {
            get { return moduleNameLocalized; }
            set { moduleNameLocalized = value; DoPropertyChange("ModuleNameLocalized"); }
        }

        public string Description
        {
            get { return description; }
            set { description = value; DoPropertyChange("Description"); }
        }

        public string Version { get; set; }

        public string FullVersion { get; set; }

        /// <summary>The module's access code; "SERVICE;..." marks a service module.</summary>
        public string Code { get; set; }

        /// <summary>The name of the folder the module's assembly stands in.</summary>
        public string ItemName { get; set; }

        public BitmapImage LargeIcon
        {
            get { return largeIcon; }
            set { largeIcon = value; DoPropertyChange("LargeIcon"); }
        }

        public BitmapImage SmallIcon
        {
            get { return Icon; }
            set { Icon = value; DoPropertyChange("SmallIcon"); }
        }

        /// <summary>Whether the host shows its zoom control for this module.</summary>
        public bool ShowZoom
        {
            get { return showZoom; }
            set { showZoom = value; DoPropertyChange("ShowZoom"); }
        }
        #endregion

        #region Content
        public FrameworkElement MainContent
        {
            get { return mainContent; }
            set { mainContent = value; DoPropertyChange("MainContent"); }
        }

        public FrameworkElement RibbonContent
        {
            get { return ribbonContent; }
            set { ribbonContent = value; DoPropertyChange("RibbonContent"); }
        }

        public FrameworkElement OptionsContent
        {
            get { return optionsContent; }
            set { optionsContent = value; DoPropertyChange("OptionsContent"); }
        }

        public FrameworkElement StatusBarContent
        {
            get { return statusBarContent; }
            set { statusBarContent = value; DoPropertyChange("StatusBarContent"); }
        }
        #endregion
    }
}
