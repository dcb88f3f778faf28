/*
 * Window whose code only loads its XAML-defined content through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Moxie.DSConfiguration.Views
{
    /// <summary>
    /// Interaction logic for ServiceProgressDialog.xaml
    /// </summary>
    public partial class ServiceProgressDialog : Window
    {
        public ServiceProgressDialog()
        {
            InitializeComponent();
        }
    }
}
