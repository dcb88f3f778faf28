/*
 * Code-behind for the comm ports options page; its constructor only loads the XAML layout.
 */
using System.Windows.Controls;

namespace Daltemex.Moxie.DSConfiguration.Views
{
    /// <summary>
    /// Interaction logic for CommPortsOptionsPage.xaml
    /// </summary>
    public partial class CommPortsOptionsPage : UserControl
    {
        public CommPortsOptionsPage()
        {
            this.InitializeComponent();
        }
    }
}
