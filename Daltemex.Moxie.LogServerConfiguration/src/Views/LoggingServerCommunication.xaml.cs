using System.Windows;
using System.Windows.Controls;
using Daltemex.Moxie.ContentLogging.Configuration.ViewModels;

namespace Daltemex.Moxie.ContentLogging.Configuration.Views
{
    /// <summary>
    /// The communication page: the log server's name, protocol and port, and for HTTPS its certificate from the
    /// machine's store and the agents' passphrase (a password box, handed to the view model as it changes).
    /// </summary>
    public partial class LoggingServerCommunication : UserControl
    {
        private readonly LoggingServerCommunicationViewModel _ViewModel;

        public LoggingServerCommunication()
        {
            InitializeComponent();
            _ViewModel = (LoggingServerCommunicationViewModel)Resources["viewModel"];
            _Passphrase.Password = _ViewModel.CertificatePassphrase ?? string.Empty;
            _ViewModel.LoadLocalMachineCertificates();
            _Certificates.Items.Refresh();
        }

        private void Passphrase_PasswordChanged(object sender, RoutedEventArgs e)
        {
            _ViewModel.CertificatePassphrase = _Passphrase.Password;
        }
    }
}
