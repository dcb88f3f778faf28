/*
 * A Thumb, which raises DragStarted, DragDelta and DragCompleted events as the mouse drags it.
 * This class adds no drag logic and only changes defaults: no focus, device-pixel snapping, a
 * style keyed by its own type, and its own automation peer.
 */
namespace QuaneniaSoftware.Windows.Controls.Navigation.Primitives {
    [System.ComponentModel.DesignTimeVisible(false)]
    public class NavigationBarSplitter : System.Windows.Controls.Primitives.Thumb {
        static NavigationBarSplitter() {
            // Not a tab stop and not focusable, so it never takes keyboard focus; it responds only
            // to mouse dragging, through the Thumb events.
            System.Windows.Controls.Control.IsTabStopProperty.OverrideMetadata(typeof(NavigationBarSplitter), new System.Windows.FrameworkPropertyMetadata(false));
            System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(NavigationBarSplitter), new System.Windows.FrameworkPropertyMetadata(typeof(NavigationBarSplitter)));
            System.Windows.UIElement.FocusableProperty.OverrideMetadata(typeof(NavigationBarSplitter), new System.Windows.FrameworkPropertyMetadata(false));
            System.Windows.UIElement.SnapsToDevicePixelsProperty.OverrideMetadata(typeof(NavigationBarSplitter), new System.Windows.FrameworkPropertyMetadata(true));
        }
        /// <summary>
        /// Automation clients see NavigationBarSplitterAutomationPeer instead of the default Thumb
        /// peer.
        /// </summary>
        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer() => new QuaneniaSoftware.Windows.Controls.Navigation.Automation.Peers.NavigationBarSplitterAutomationPeer(this);
    }
}
