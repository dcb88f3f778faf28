using System.Windows.Controls;

namespace Daltemex.Moxie.DSConfiguration.Views
{
    /// <summary>
    /// The data server's ports page; its DataContext is the PortsViewModel the configurators hand it.
    /// </summary>
    public partial class PortsOptionsPage : UserControl
    {
        public PortsOptionsPage()
        {
            InitializeComponent();
        }
    }
}
