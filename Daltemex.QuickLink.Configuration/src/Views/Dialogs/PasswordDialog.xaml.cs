using System.Windows;
using Daltemex.QuickLink.Configuration.ViewModels;
using Daltemex.QuickLink.Configuration.ViewModels.Dialogs;

namespace Daltemex.QuickLink.Configuration.Views.Dialogs
{
    /// <summary>
    /// Asks for a password; OK hands it to the view model, whose GetUserInput then returns it.
    /// </summary>
    public partial class PasswordDialog : Window
    {
        private readonly IPromptDialog _viewModel;

        public PasswordDialog(IPromptDialog viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = viewModel;
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            var passwordViewModel = _viewModel as PasswordDialogViewModel;
            if (passwordViewModel != null)
            {
                passwordViewModel.UserSecret = SecretBox.Password;
            }

            DialogResult = true;
        }
    }
}
