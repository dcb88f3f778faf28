/*
 * Code-behind for the certificate dialog. It forwards the password box's contents to an action the
 * controller registers, because the password is not exposed through the view model. The handlers
 * are attached in the constructor and detached when the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DPServerAuthConfig.ViewModel;


namespace DPServerAuthConfig
{
    public partial class GenerateClientCertificateWindow : System.Windows.Window
    {
        Action<string> _passwordChangeAction;

        public GenerateClientCertificateWindow()
        {
            InitializeComponent();
            this._password.PasswordChanged += new System.Windows.RoutedEventHandler(this._password_PasswordChanged);
            this.Closed += GenerateClientCertificate_Closed;
        }

        /// <summary>
        /// Pushes the current password at once, so an action registered after the user has typed
        /// still gets the value.
        /// </summary>
        public void SetPasswordChangedAction(Action<string> passwordChangeAction)
        {
            _passwordChangeAction = passwordChangeAction;
            if (_passwordChangeAction != null)
            {
                _passwordChangeAction(_password.Password);
            }
        }


        private void _password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (_passwordChangeAction != null) _passwordChangeAction(_password.Password);
        }

        /// <summary>
        /// Unhooks both handlers and drops the action, so a closed window no longer writes into the
        /// controller.
        /// </summary>
        void GenerateClientCertificate_Closed(object sender, EventArgs e)
        {
            this._password.PasswordChanged -= new System.Windows.RoutedEventHandler(this._password_PasswordChanged);
            this.Closed -= GenerateClientCertificate_Closed;
            _passwordChangeAction = null;
        }
    }
}
