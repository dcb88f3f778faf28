/*
 * Dialog that reports a name it could not find, putting that name into its instruction text and
 * remove option, and lets the user pick a container through a nested locator dialog.
 */
using Daltemex.Common;
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Permission.Manager
{
    /// <summary>
    /// Interaction logic for NameNotFoundWindow.xaml
    /// </summary>
    public partial class NameNotFoundWindow : Window
    {
        public NameNotFoundWindow(string nameNotFound)
        {
            InitializeComponent();
            _LabelInstruction.Text = string.Format(Properties.Resources.AnObjectCannotBeFound, nameNotFound);
            _RadioButtonRemoveSelection.Content = string.Format(Properties.Resources.RemoveFromSelection, nameNotFound);
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.RemoveMinMax(this);
        }

        private void buttonLocations_Click(object sender, RoutedEventArgs e)
        {
            ADContainerLocatorWindow AWindow = new ADContainerLocatorWindow();
            AWindow.Owner = Application.Current.MainWindow;
            AWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            bool? result = AWindow.ShowDialog();
            if (result.HasValue && result.Value)
            {
                _LocationString.Text = AWindow.SelectedOption;
                // Setting DialogResult closes this window, and that only happens when the locator
                // returned true, so cancelling the locator leaves this dialog open.
                DialogResult = true;
            }
        }
    }
}
