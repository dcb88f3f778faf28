/*
 * Code-behind for the proxy comm ports options page; its constructor only loads the XAML layout.
 */
using System.Windows.Controls;

namespace Daltemex.Moxie.DSConfiguration.Views
{
    /// <summary>
    /// Interaction logic for ProxyCommPortsOptionsPage.xaml
    /// </summary>
    public partial class ProxyCommPortsOptionsPage : UserControl
    {
        public ProxyCommPortsOptionsPage()
        {
            this.InitializeComponent();
        }
    }
}
