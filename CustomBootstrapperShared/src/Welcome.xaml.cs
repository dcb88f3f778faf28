using System.Windows.Controls;

namespace CustomBootstrapperShared
{
    /// <summary>
    /// Interaction logic for Welcome.xaml
    /// </summary>
    public partial class Welcome : UserControl
    {
        public Welcome()
        {
            // Builds the XAML content. Code touching its elements belongs after this call.
            InitializeComponent();
        }
    }
}
