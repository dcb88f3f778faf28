/*
 * A content control that never takes keyboard focus, snaps to device pixels, and takes its
 * template from a style keyed by its own type. UI Automation sees it through
 * NavigationBarHeaderAutomationPeer.
 */
namespace QuaneniaSoftware.Windows.Controls.Navigation.Primitives {
    [System.ComponentModel.DesignTimeVisible(false)]
    public class NavigationBarHeader : System.Windows.Controls.ContentControl {
        static NavigationBarHeader() {
            System.Windows.Controls.Control.IsTabStopProperty.OverrideMetadata(typeof(NavigationBarHeader), new System.Windows.FrameworkPropertyMetadata(false));
            // Without this override the control would be drawn with the ContentControl style
            // instead of its own template.
            System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(NavigationBarHeader), new System.Windows.FrameworkPropertyMetadata(typeof(NavigationBarHeader)));
            System.Windows.UIElement.FocusableProperty.OverrideMetadata(typeof(NavigationBarHeader), new System.Windows.FrameworkPropertyMetadata(false));
            System.Windows.UIElement.SnapsToDevicePixelsProperty.OverrideMetadata(typeof(NavigationBarHeader), new System.Windows.FrameworkPropertyMetadata(true));
        }
        /// <summary>
        /// Automation clients get the header's own peer type instead of the default ContentControl
        /// peer.
        /// </summary>
        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer() => new QuaneniaSoftware.Windows.Controls.Navigation.Automation.Peers.NavigationBarHeaderAutomationPeer(this);
    }
}
