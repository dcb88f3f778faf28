using System;
using System.Collections.Specialized;
using System.Windows;
using DevComponents.WpfDock;

namespace Daltemex.Controls
{
    /// <summary>
    /// The tab control's calls on its host (the Studio follows a module's tabs as the module's child items): with
    /// UseExternalEventCalls on, it raises TabAdded (a tab added at the end), TabInserted (elsewhere), TabClosing,
    /// RequestRename and RequestFocus (a tab activated), the dock window being the sender.
    /// </summary>
    public partial class MoxieTabControl
    {
        private bool _useExternalEventCalls;
        private bool _hostHandlersAttached;

        public event EventHandler RequestFocus;

        public event EventHandler<MoxieTabRenameEventArgs> RequestRename;

        public event EventHandler TabClosing;

        public event EventHandler TabAdded;

        public event EventHandler TabInserted;

        /// <summary>Set while the host closes the module: activations then ask for no focus.</summary>
        public bool IgnoreShutdownSelects { get; set; }

        public bool HasItems
        {
            get { return Items.Count > 0; }
        }

        public bool UseExternalEventCalls
        {
            get { return _useExternalEventCalls; }
            set
            {
                _useExternalEventCalls = value;
                if (value && !_hostHandlersAttached)
                {
                    _hostHandlersAttached = true;
                    TabWindowGroup.AddHandler(DockWindow.ActivatedEvent, new RoutedEventHandler(Host_Activated));
                    TabWindowGroup.AddHandler(DockWindow.ClosingEvent, new CancelSourceRoutedEventHandler(Host_Closing));
                    ((INotifyCollectionChanged)Items).CollectionChanged += Host_ItemsChanged;
                }
            }
        }

        /// <summary>Selects the tab and asks the host for the focus on it.</summary>
        public void DockWindowRequestFocus(DockWindow dockWindow)
        {
            SelectMoxieTab(dockWindow);
            RaiseHostEvent(RequestFocus, dockWindow);
        }

        private void OnTabRenamed(DockWindow dockWindow, string oldName, string oldDescription)
        {
            var handler = RequestRename;
            if (_useExternalEventCalls && handler != null)
            {
                handler(dockWindow, new MoxieTabRenameEventArgs(oldName, dockWindow.Header as string, oldDescription, dockWindow.Description));
            }
        }

        private void Host_Activated(object sender, RoutedEventArgs e)
        {
            if (!IgnoreShutdownSelects)
            {
                RaiseHostEvent(RequestFocus, e.OriginalSource as DockWindow);
            }
        }

        private void Host_Closing(object sender, CancelSourceRoutedEventArgs e)
        {
            RaiseHostEvent(TabClosing, e.OriginalSource as DockWindow);
        }

        private void Host_ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Add)
            {
                return;
            }
            foreach (var dockWindow in e.NewItems)
            {
                RaiseHostEvent(e.NewStartingIndex == Items.Count - 1 ? TabAdded : TabInserted, dockWindow as DockWindow);
            }
        }

        private void RaiseHostEvent(EventHandler handler, DockWindow dockWindow)
        {
            if (_useExternalEventCalls && handler != null && dockWindow != null)
            {
                handler(dockWindow, EventArgs.Empty);
            }
        }
    }
}
