namespace QuaneniaSoftware.Windows.Controls.Navigation.Primitives {
    [System.ComponentModel.DesignTimeVisible(false)]
    public class NavigationBarSplitter : System.Windows.Controls.Primitives.Thumb {
        static NavigationBarSplitter() {
            System.Windows.Controls.Control.IsTabStopProperty.OverrideMetadata(typeof(NavigationBarSplitter), (System.Windows.PropertyMetadata)new System.Windows.FrameworkPropertyMetadata((object)false));
            System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(NavigationBarSplitter), (System.Windows.PropertyMetadata)new System.Windows.FrameworkPropertyMetadata((object)typeof(NavigationBarSplitter)));
            System.Windows.UIElement.FocusableProperty.OverrideMetadata(typeof(NavigationBarSplitter), (System.Windows.PropertyMetadata)new System.Windows.FrameworkPropertyMetadata((object)false));
            System.Windows.UIElement.SnapsToDevicePixelsProperty.OverrideMetadata(typeof(NavigationBarSplitter), (System.Windows.PropertyMetadata)new System.Windows.FrameworkPropertyMetadata((object)true));
        }
        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer() => new QuaneniaSoftware.Windows.Controls.Navigation.Automation.Peers.NavigationBarSplitterAutomationPeer(this);
    }
}
