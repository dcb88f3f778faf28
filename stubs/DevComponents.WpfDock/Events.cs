// Stand-in for the DevComponents library DevComponents.WpfDock (not served by any registry), written from
// the callers in this suite: the arguments and handlers of the docking events.
using System.Windows;

namespace DevComponents.WpfDock
{
    /// <summary>What started an action on a dock window.</summary>
    public enum eEventActionSource
    {
        Code,
        Mouse,
        Keyboard
    }

    public delegate void CancelSourceRoutedEventHandler(object sender, CancelSourceRoutedEventArgs e);

    /// <summary>A routed event that handlers may cancel; it tells what started the action.</summary>
    public class CancelSourceRoutedEventArgs : RoutedEventArgs
    {
        public CancelSourceRoutedEventArgs(RoutedEvent routedEvent, object source, eEventActionSource actionSource)
            : base(routedEvent, source)
        {
            ActionSource = actionSource;
        }

        public bool Cancel { get; set; }

        public eEventActionSource ActionSource { get; private set; }
    }

    public delegate void DockRoutedEventHandler(object sender, DockRoutedEventArgs e);

    /// <summary>Tells which control (a window or a window group) was docked.</summary>
    public class DockRoutedEventArgs : RoutedEventArgs
    {
        public DockRoutedEventArgs(RoutedEvent routedEvent, object source, FrameworkElement dockControl)
            : base(routedEvent, source)
        {
            DockControl = dockControl;
        }

        public FrameworkElement DockControl { get; private set; }
    }
}
