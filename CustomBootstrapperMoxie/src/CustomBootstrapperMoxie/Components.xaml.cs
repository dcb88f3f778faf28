using System.Windows;
using System.Windows.Controls;

namespace CustomBootstrapperMoxie
{
    /// <summary>
    /// Interaction logic for Components.xaml
    /// </summary>
    public partial class Components : UserControl
    {
        /// <summary>
        /// Page with the install folder, prerequisites list and navigation; all behaviour comes
        /// from the markup.
        /// </summary>
        public Components()
        {
            InitializeComponent();
         }
    }
}
