using System.Windows;

namespace CustomBootstrapper
{
    /// <summary>
    /// The wizard's window: the configurator swaps the pages in PagesHolder.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
