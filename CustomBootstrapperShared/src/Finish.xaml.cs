using System.Windows.Controls;

namespace CustomBootstrapperShared
{
    /// <summary>
    /// Interaction logic for Finish.xaml
    /// </summary>
    public partial class Finish : UserControl
    {
        public Finish()
        {
            // Creates the XAML-declared elements. LaunchClient is null until this call returns.
            InitializeComponent();
        }
    }
}
