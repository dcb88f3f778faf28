/*
 * Lets the user enter the data server's machine and port, starts a connection through the wizard,
 * and enables Finish only when the wizard reports a connection. The window subscribes to the
 * wizard's ConnectCompleted when created and unsubscribes when closed, so a wizard that outlives
 * the window stops updating it.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Daltemex.Connection
{
    /// <summary>The wizard's window: the data server's machine and port, Connect, Finish and Cancel.</summary>
    public partial class ConnectionWizardWindow : Window
    {
        private readonly ConnectionWizard _Wizard;

        public ConnectionWizardWindow(ConnectionWizard wizard)
        {
            _Wizard = wizard;
            InitializeComponent();
            _MachineTextBox.Text = wizard.CurrentDataServerMachine;
            _PortTextBox.Text = wizard.CurrentDataServerPort.ToString(CultureInfo.InvariantCulture);
            _PlayerIdPanel.Visibility = wizard.IsChallenge ? Visibility.Visible : Visibility.Collapsed;
            _Wizard.ConnectCompleted += Wizard_ConnectCompleted;
            Closed += (s, e) => _Wizard.ConnectCompleted -= Wizard_ConnectCompleted;
        }

        private void ConnectButton_Click(object sender, RoutedEventArgs e)
        {
            int port;
            // The port must parse as an invariant-culture integer from 1 to 65535; "0", "70000" or
            // an empty box stop here with a message, and no connection starts.
            if (string.IsNullOrWhiteSpace(_MachineTextBox.Text)
                || !int.TryParse(_PortTextBox.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out port)
                || port <= 0 || port > 65535)
            {
                _StatusText.Text = "Enter the data server's machine and a port from 1 to 65535.";
                return;
            }
            // Finish stays disabled until this attempt completes, so the connection of an earlier
            // attempt cannot be finished in the meantime.
            _FinishButton.IsEnabled = false;
            _StatusText.Text = "Connecting...";
            _Wizard.Connect(_MachineTextBox.Text, port);
        }

        private void Wizard_ConnectCompleted(object sender, EventArgs e)
        {
            // Enabled only for an initialized connection; a failed attempt leaves Finish disabled.
            _FinishButton.IsEnabled = _Wizard.IsConnected;
            _StatusText.Text = _Wizard.IsConnected
                ? "Connected to " + _Wizard.Connection.ServerIdentifier + "."
                : "The data server could not be reached.";
        }

        private void FinishButton_Click(object sender, RoutedEventArgs e)
        {
            _Wizard.PlayerId = _PlayerIdTextBox.Text;
            // DialogResult is set, which closes the window, only when Finish saved the connection;
            // otherwise the window stays open.
            if (_Wizard.Finish())
            {
                DialogResult = true;
            }
        }
    }
}
