/*
 * Loads its XAML and nothing more; the data binding dialog creates it and sets its DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Controls.DataBindingDialog
{
    /// <summary>
    /// Interaction logic for DataBindingPartView.xaml
    /// </summary>
    public partial class DataBindingPartView : UserControl
    {
        public DataBindingPartView()
        {
            InitializeComponent();
        }
    }
}
