/*
 * A modal window that lists the local backbone connection's data servers. OK is enabled only while
 * a server is selected, and OK or Cancel sets DialogResult, which closes the window when it was
 * shown with ShowDialog.
 */
using System.Windows;
using System.Windows.Controls;
using Moxie = Daltemex.Moxie;
using Daltemex.Data;

namespace Daltemex.Controls.Dialogs
    {
    /// <summary>
    /// Interaction logic for DataServerSelectDialog.xaml
    /// </summary>
    public partial class DataServerSelectDialog : Window
        {
        private LocalBackboneServer _LocalBackboneConnection;

        public DataServerSelectDialog(LocalBackboneServer localBackboneConnection)
            {
            _LocalBackboneConnection = localBackboneConnection;
            InitializeComponent();
            _DataServerQueueList.ItemsSource = _LocalBackboneConnection.DataServers;
            // Owning the main window keeps the dialog above it; without a main window the dialog
            // has no owner.
            if (Application.Current.MainWindow != null)
                this.Owner = Application.Current.MainWindow;
            }

        private void btnOK_Click(object sender, RoutedEventArgs e)
            {
            DialogResult = true;
            }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
            {
            DialogResult = false;
            }

        private void _DataServerQueueList_SelectionChanged(object sender, SelectionChangedEventArgs e)
            {
            // Disables OK whenever the selection is cleared, so a true result always has a
            // selected server.
            btnOK.IsEnabled = (_DataServerQueueList.SelectedItem != null);
            }
        }
    }
