/*
 * Main window that opens above other windows, then stops staying on top.
 */
using System.Windows;

namespace Daltemex.Moxie.DSConfiguration
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            // Set before InitializeComponent so the window is already topmost when first shown;
            // cleared again in the Loaded handler below.
            this.Topmost = true;
            InitializeComponent();
        }

        void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            Topmost = false;
        }
    }
}
