/*
 * Collects the settings of a remote deployment: the installer path (typed, or picked through the
 * dialog manager), its arguments, and an optional account of user, domain and password. Each
 * property reads and writes its control directly and stores null as empty text. A caller can
 * therefore fill the properties before ShowDialog and read them after a true result. The Deploy
 * button's state is set on construction and worked out again on each input change.
 */
using System.Windows;
using Daltemex.Data;

namespace Daltemex.SystemManager
{
    /// <summary>
    /// The remote upgrade's settings (ExecuteDeploy): the installer on the data server (picked through the module's
    /// dialogs), its arguments, and the account it runs as.
    /// </summary>
    public partial class DialogDeploy : Window
    {
        /// <summary>
        /// May be null; browsing then does nothing.
        /// </summary>
        private readonly DialogManager _Dialogs;

        public DialogDeploy(Window owner, BackboneConnection dataServer, DialogManager dialogs)
        {
            InitializeComponent();
            if (owner != null)
            {
                Owner = owner;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            Title = Properties.Resources.DeployTitle;
            DataServer = dataServer;
            _Dialogs = dialogs;
            // Sets the button's starting state, for example disabled while the file box is still
            // empty.
            UpdateDeployButton();
        }

        public BackboneConnection DataServer { get; private set; }

        /// <summary>The installer's locator.</summary>
        public string DeployItemPath
        {
            get { return _TextBoxFile.Text; }
            set { _TextBoxFile.Text = value ?? string.Empty; }
        }

        public string Args
        {
            get { return _TextBoxArgs.Text; }
            set { _TextBoxArgs.Text = value ?? string.Empty; }
        }

        public string User
        {
            get { return _TextBoxUser.Text; }
            set { _TextBoxUser.Text = value ?? string.Empty; }
        }

        public string Domain
        {
            get { return _TextBoxDomain.Text; }
            set { _TextBoxDomain.Text = value ?? string.Empty; }
        }

        /// <summary>The user's password.</summary>
        public string Data
        {
            get { return _PasswordBox.Password; }
            set { _PasswordBox.Password = value ?? string.Empty; }
        }

        public bool UseCredentials
        {
            // IsChecked is a nullable bool, so an indeterminate box counts as unchecked.
            get { return _CheckBoxUseCredentials.IsChecked == true; }
            set { _CheckBoxUseCredentials.IsChecked = value; }
        }

        private void ButtonBrowse_Click(object sender, RoutedEventArgs e)
        {
            string path;
            // The path is taken only when the selection returns true; a cancelled browse keeps the
            // current text.
            if (_Dialogs != null && _Dialogs.SelectDeployment(out path))
            {
                DeployItemPath = path;
            }
        }

        private void ButtonDeploy_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window and makes ShowDialog return true.
            DialogResult = true;
        }

        private void Input_Changed(object sender, RoutedEventArgs e)
        {
            UpdateDeployButton();
        }

        /// <summary>Deploying needs an installer, and a user when credentials are used.</summary>
        private void UpdateDeployButton()
        {
            // The guard skips the update while the button field is still unset.
            if (_ButtonDeploy != null)
            {
                // Example: file "setup.exe" with credentials on and an empty or blank user gives
                // disabled; turning credentials off enables it.
                _ButtonDeploy.IsEnabled = !string.IsNullOrWhiteSpace(_TextBoxFile.Text) && (!UseCredentials || !string.IsNullOrWhiteSpace(_TextBoxUser.Text));
            }
        }
    }
}
