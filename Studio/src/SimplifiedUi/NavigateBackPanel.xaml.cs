using System.Windows;

namespace Daltemex.Studio.SimplifiedUi
{
    /// <summary>
    /// The "go back" bar of the start page's detail pages: its caption names the page it leads to, and a click
    /// raises NavigateEvent with that page's command.
    /// </summary>
    public partial class NavigateBackPanel
    {
        private SimplifiedUiCommands.CommandId _target = SimplifiedUiCommands.CommandId.Home;

        public NavigateBackPanel()
        {
            InitializeComponent();
        }

        public delegate void NavigationPanelEventHandler(object sender, NavigationPanelEventArgs e);

        public event NavigationPanelEventHandler NavigateEvent;

        /// <summary>Shows the panel with the caption, leading to the page of the command.</summary>
        public void InitializeBackPanel(string caption, SimplifiedUiCommands.CommandId target)
        {
            _BackCaption.Text = caption;
            _target = target;
            Visibility = Visibility.Visible;
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            var handler = NavigateEvent;
            if (handler != null)
            {
                handler(this, new NavigationPanelEventArgs(this, _target));
            }
        }
    }
}
