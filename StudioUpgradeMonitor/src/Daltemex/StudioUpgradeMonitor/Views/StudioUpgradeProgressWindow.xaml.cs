using System.Windows;

namespace Daltemex.StudioUpgradeMonitor.Views
{
    /// <summary>
    /// Shows the upgrade's title and current step (StudioUpgradeProgressViewModel) while Studio is
    /// being replaced.
    /// </summary>
    public partial class StudioUpgradeProgressWindow : Window
    {
        public StudioUpgradeProgressWindow()
        {
            InitializeComponent();
        }
    }
}
