using System.Windows;
using System.Windows.Controls;
using Daltemex.Moxie.ContentLogging.Configuration.ViewModels;

namespace Daltemex.Moxie.ContentLogging.Configuration.Views
{
    /// <summary>
    /// The page of the account the log server uses for its daily work on the databases; with SQL Server
    /// authentication its button checks that account's rights on the four databases.
    /// </summary>
    public partial class SqlGeneralOptionView : UserControl
    {
        private readonly SqlGeneralOptionViewModel _ViewModel;

        public SqlGeneralOptionView()
        {
            InitializeComponent();
            _ViewModel = (SqlGeneralOptionViewModel)Resources["viewModel"];
            _Password.Password = _ViewModel.Password ?? string.Empty;
        }

        private void Password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            _ViewModel.Password = _Password.Password;
        }

        private void Verify_Click(object sender, RoutedEventArgs e)
        {
            _ViewModel.CheckUserAccessRights();
        }
    }
}
