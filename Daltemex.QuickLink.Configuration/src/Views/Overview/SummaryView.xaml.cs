using System.Windows.Controls;

namespace Daltemex.QuickLink.Configuration.Views.Overview
{
    /// <summary>
    /// Wizard page view; its view model is its data context.
    /// </summary>
    public partial class SummaryView : UserControl
    {
        public SummaryView()
        {
            InitializeComponent();
            Loaded += (sender, e) => PageLoad.RunLoadedCommand(DataContext);
        }
    }
}
