/*
 * Code-behind for the shared install progress control; it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using CustomBootstrapperShared;

namespace CustomBootstrapperShared
{
    public partial class InstallProgress : UserControl
    {
        public InstallProgress()
        {
            InitializeComponent();
        }
    }
}
