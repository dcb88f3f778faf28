/*
 * Options page that shows connection and license details from App.LocalServer. It registers itself
 * as the content of an OptionsPagePropertiesBase for the Connections page. It listens to
 * LicenseInformationChanged only while it is visible, and it refreshes its fields whenever it
 * becomes visible or the license changes. Its buttons open the connection wizard, which may flag a
 * restart, and the licensing dialog.
 */
using Daltemex.BackboneHelper;
using Daltemex.Common;
using Daltemex.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Daltemex.Studio.Options
{
    /// <summary>
    /// Interaction logic for OptionsConnections.xaml
    /// </summary>
    public partial class OptionsConnections : UserControl, IOptionsPage
    {
        /// <summary>
        /// Describes this page to the options host; the constructor fills it in and points
        /// PageContent back at this control.
        /// </summary>
        public OptionsPagePropertiesBase PageProperties { get; set; }

        public OptionsConnections()
        {
            InitializeComponent();
            PageProperties = new OptionsPagePropertiesBase();
            PageProperties.OptionsPage = OptionPages.Connections;
            PageProperties.Title = Properties.Resources.Connections;
            PageProperties.PageContent = this;

            UpdateDataeServerID(string.Empty);

            this.IsVisibleChanged += OptionsConnections_IsVisibleChanged;
        }

        private void OptionsConnections_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The subscription follows visibility, so a hidden page holds no handler on
            // LocalServer; removing a handler that was never added has no effect.
            if (!IsVisible)
            {
                if (App.LocalServer != null)
                {
                    //Unsubscribe to events
                    App.LocalServer.LicenseInformationChanged -= LocalServer_LicenseInformationChanged;
                }
            }
            else
            {
                //we need to keep the information up to date
                //Subscribe to events
                if (App.LocalServer != null)
                {
                    App.LocalServer.LicenseInformationChanged += LocalServer_LicenseInformationChanged;
                }
                //make sure we sync up
                UpdateLicenseInformation();
            }
        }

        void LocalServer_LicenseInformationChanged(object sender, EventArgs e)
        {
            UpdateLicenseInformation();
        }

        private void UpdateLicenseInformation()
        {
            // With no LocalServer nothing changes, and the fields keep their current text.
            if (App.LocalServer != null)
            {
                if (App.DataServerId != null)
                {
                    UpdateDataeServerID(App.DataServerId.ToString());
                }

                LicenseInformation info = App.LocalServer.LicenseInformation;
                // A null LicenseInformation leaves every field as it was.
                if (info != null)
                {
                    this.CompanyName.Text = info.CompanyName;
                    this.InstallationCode.Text = info.InstallationCode;
                    this.ActivationCode.Text = info.ActivationCode;
                    this.Fingerprint.Text = info.Fingerprint;
                    this.KeyType.Text = info.DaltemexLicenseType;
                    if (info.DaysLeft < 1000) //1000 is the min/default value for this
                    {
                        // At 1000 or more the DaysLeft field is not written, so it keeps its
                        // previous text.
                        this.DaysLeft.Text = info.DaysLeft.ToString();
                    }
                    this.NumberOfPlayers.Text = info.NumberOfPlayers.ToString();
                    this.NumberOfUsers.Text = info.NumberOfUsers.ToString();

                    // Enterprise is tested first; a type that is neither Enterprise nor commercial
                    // leaves InstallationType unchanged.
                    if (info.BackOfficeType == MoxieProductType.Enterprise)
                    {
                        this.InstallationType.Text = Properties.Resources.InstallationTypeEnterprise;
                    }
                    else if (MoxieProductType.IsCommercial(info.BackOfficeType))
                    {
                        this.InstallationType.Text = Properties.Resources.InstallationTypeCommercial;
                    }
                }
            }
        }
        //click for the setup (connection) wizard
        private void SetupHandler(object sender, EventArgs e)
        {
            try
            {
                // Show returns whether the wizard may have changed settings; a restart is flagged
                // only when it did and the data server values really changed.
                bool musthaveUpdated = ConnectionWizardManager.Show(Application.Current.MainWindow, string.Empty);

                if ((musthaveUpdated == true) && (TelvidorLoginSettings.DataServerValuesChanged == true))
                {
                    UpdateDataeServerID(ConnectionWizardManager.ConnectionWizard.CurrentDataServerMachine);
                    App.RestartRequired = true;
                }
            }
            finally
            {
                // The wizard manager is disposed in finally, so it is released even when Show or
                // the update throws.
                ConnectionWizardManager.Dispose();
            }
        }

        private void TextBoxDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking selects the whole text of a text box; any other sender is ignored.
            TextBox textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }
            textBox.SelectAll();
        }

        //this doesn't really do anything yet
        private void UpdateDataeServerID(string server)
        {

        }

        private void LicenseHandler (object sender, RoutedEventArgs e)
        {
            // The licensing dialog is modal and owned by the main window, so this handler waits
            // until the dialog closes.
            Daltemex.LicensingCallHome.CallHomeMain w = new Daltemex.LicensingCallHome.CallHomeMain();
            w.Owner = Application.Current.MainWindow;
            w.ShowDialog();
        }
    }
}
