using System.Windows.Controls;

namespace Daltemex.Moxie.DSConfiguration.Views
{
    /// <summary>
    /// The fail-over page; its DataContext is the FailoverViewModel the enterprise configurator hands it.
    /// </summary>
    public partial class FailOverPage : UserControl
    {
        public FailOverPage()
        {
            InitializeComponent();
        }
    }
}
