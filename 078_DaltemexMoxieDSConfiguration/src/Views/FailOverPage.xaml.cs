using System.Windows;
using System.Windows.Controls;
using Daltemex.Moxie.DSConfiguration.ViewModels;

namespace Daltemex.Moxie.DSConfiguration.Views
{
    /// <summary>
    /// The fail-over page; its DataContext is the FailoverViewModel the enterprise configurator hands it.
    /// </summary>
    public partial class FailOverPage : UserControl
    {
        public FailOverPage()
        {
            InitializeComponent();
        }

        /// <summary>A password box does not bind: its text goes to the view model as it is typed.</summary>
        private void PasswordChanged(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as FailoverViewModel;
            if (viewModel != null)
            {
                viewModel.Password = _passwordEditor.Password;
            }
        }
    }
}
