/*
 * Shows the settings panel for the login type picked in a ComboBox (Active Directory, Azure
 * AD/Entra ID or LDAP) and hides the other two.
 */
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Moxie.DSConfiguration.Views
{
    /// <summary>
    /// Interaction logic for PermissionOptionsPage.xaml
    /// </summary>
    public partial class PermissionOptionsPage : UserControl
    {

        public PermissionOptionsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Matches the exact display strings below. Both "NT (local users and groups)" and "No
        /// permissions" hide all three panels. Any other value, including a null selection, falls
        /// back to the Active Directory panel; for example, "LDAP" shows only LdapGrid.
        /// </summary>
        private void LoginOptionOnChange(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // A non-ComboBox sender throws NullReferenceException here, and a selected item that
            // is not a string becomes null and takes the default branch.
            string selectedLogin = (sender as System.Windows.Controls.ComboBox).SelectedItem as string;
            if (selectedLogin == "Active Directory")
            {
                ADGrid.Visibility = Visibility.Visible;
                AADGrid.Visibility = Visibility.Collapsed;
                LdapGrid.Visibility = Visibility.Collapsed;
            }
            else if (selectedLogin == "Azure Active Directory/Entra ID")
            {
                LdapGrid.Visibility = Visibility.Collapsed;
                ADGrid.Visibility = Visibility.Collapsed;
                AADGrid.Visibility = Visibility.Visible;
            }
            else if (selectedLogin == "LDAP")
            {
                LdapGrid.Visibility = Visibility.Visible;
                ADGrid.Visibility = Visibility.Collapsed;
                AADGrid.Visibility = Visibility.Collapsed;
            }
            else if (selectedLogin == "NT (local users and groups)")
            {
                LdapGrid.Visibility = Visibility.Collapsed;
                ADGrid.Visibility = Visibility.Collapsed;
                AADGrid.Visibility = Visibility.Collapsed;
            }
            else if (selectedLogin == "No permissions")
            {
                LdapGrid.Visibility = Visibility.Collapsed;
                ADGrid.Visibility = Visibility.Collapsed;
                AADGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                ADGrid.Visibility = Visibility.Visible;
                AADGrid.Visibility = Visibility.Collapsed;
                LdapGrid.Visibility = Visibility.Collapsed;
            }
        }
    }
}
