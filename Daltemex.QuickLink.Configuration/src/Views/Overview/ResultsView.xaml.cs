using System.Windows.Controls;

namespace Daltemex.QuickLink.Configuration.Views.Overview
{
    /// <summary>
    /// Wizard page view; its view model is its data context.
    /// </summary>
    public partial class ResultsView : UserControl
    {
        public ResultsView()
        {
            InitializeComponent();
            Loaded += (sender, e) => PageLoad.RunLoadedCommand(DataContext);
        }
    }
}
