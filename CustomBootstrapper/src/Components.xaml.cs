using System.Windows.Controls;

namespace CustomBootstrapper
{
    /// <summary>
    /// The client, install folder and prerequisites page; its data is ComponentsViewModel.
    /// </summary>
    public partial class Components : UserControl
    {
        public Components()
        {
            InitializeComponent();
        }
    }
}
