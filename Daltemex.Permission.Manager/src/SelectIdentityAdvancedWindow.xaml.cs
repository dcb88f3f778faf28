/*
 * A modal dialog that lets the user search for identities and return the ones they pick. A search
 * goes either to an Azure AD group lookup, when the session is logged into Azure AD, or to the
 * backbone connection's asynchronous identity request, whose completion event is matched against
 * the latest request id so that older replies are dropped. Both paths replace _CurrentIdentities
 * and bind it to the result list, while the object-type combo instead shows already known
 * identities filtered by type. Connection must be set before searching or closing, because those
 * handlers use it directly. On OK or a double-click the selected rows are copied into
 * SelectedItems, and the completion handler is unhooked before the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Daltemex.Common;
using Daltemex.Data;
using Daltemex.Module;
using Daltemex.Permission.Manager.Properties;
using Daltemex.BackboneShared;
using Daltemex.IdTypeConstants;
using Daltemex.Login;

namespace Daltemex.Permission.Manager
{
    /// <summary>
    /// Represents a Window that manages the process of Selecting new Identities to be Added to an ACL
    /// </summary>
    public partial class SelectIdentityAdvancedWindow : Window
    {
        #region Properties

        /// <summary>
        /// Get the Selected Items (gets populated when the user clicks the OK button.
        /// </summary>
        public List<Identity> SelectedItems
        {
            get
            {
                // Returns the window's own list, not a copy; it stays empty unless OK or a
                // double-click added rows.
                return _SelectedItems;
            }
        }



        /// <summary>
        /// Gets or sets the Backbone Connection
        /// </summary>
        internal BackboneConnection Connection
        {
            get
            {
                return _Connection;
            }
            // Moving the subscription along with the connection keeps one completion handler on
            // the current connection; an old connection left hooked would keep updating this
            // window.
            set
            {
                if (_Connection != null)
                {
                    _Connection.IdentityRequestCompleted -= _Connection_IdentityRequestCompleted;
                }


                _Connection = value;

                if (_Connection != null)
                {
                    _Connection.IdentityRequestCompleted += _Connection_IdentityRequestCompleted;
                }
            }
        }

        #endregion

        #region Private Fields
        /// <summary>
        /// Tags the latest backbone request; replies carrying any other id are ignored.
        /// </summary>
        private Guid _LastRequestId = Guid.Empty;
        private List<Identity> _SelectedItems = new List<Identity>();

        private BackboneConnection _Connection = null;
        /// <summary>
        /// Results of the latest search; finished searches replace this list rather than adding to
        /// it.
        /// </summary>
        private List<Identity> _CurrentIdentities = new List<Identity>();

        #endregion

        #region Constructors
        /// <summary>
        /// Creates the window with the given default location
        /// </summary>
        public SelectIdentityAdvancedWindow(string defaultLocation)
        {
            InitializeComponent();
            this.textBoxLocation.Text = defaultLocation;
        }
        #endregion

        #region Methods
        private void ComboBoxAddItems(ComboBox comboBox)
        {
            if (comboBox != null)
            {
                // Groups is the only target type offered, so index 0 selects it.
                comboBox.Items.Add(PermissionCommon.GetStringFromEnum<IdentitySearchTargetTypesEnum>(IdentitySearchTargetTypesEnum.Groups));

                comboBox.SelectedIndex = 0;
            }
        }

        private void InitializeSearchOperatorItems(ComboBox comboBox)
        {
            if (comboBox != null)
            {
                // The first option depends on the login mode: Contains for Azure AD, StartsWith
                // otherwise, followed by IsExactly in both cases.
                if (!AzureAdUserHelpers.IsLoggedIntoAzureAd)
                {
                    string startsWithString = PermissionCommon.GetStringFromEnum<IdentitySearchOptionsEnum>(IdentitySearchOptionsEnum.StartsWith);
                    comboBox.Items.Add(startsWithString);
                }
                else
                {
                    string containsString = PermissionCommon.GetStringFromEnum<IdentitySearchOptionsEnum>(IdentitySearchOptionsEnum.Contains);
                    comboBox.Items.Add(containsString);
                }

                string exactlyString = PermissionCommon.GetStringFromEnum<IdentitySearchOptionsEnum>(IdentitySearchOptionsEnum.IsExactly);
                comboBox.Items.Add(exactlyString);

                // Index 0 preselects the login-specific option, which buttonFindNow_Click also
                // uses as its parse fallback.
                comboBox.SelectedIndex = 0;
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Handles a Window loaded or element loaded event
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // We only want the close button
            WindowHelper.RemoveMinMax(this);
        }

        /// <summary>
        /// Handles a ComboBox loaded or element loaded event
        /// </summary>
        private void _ComboBoxSearchOperator_Loaded(object sender, RoutedEventArgs e)
        {
            // The cast yields null for a sender that isn't a ComboBox, which the called method
            // checks.
            InitializeSearchOperatorItems(sender as ComboBox);
        }

        /// <summary>
        /// Handles the MouseDoubelClick event of the ListView
        /// </summary>
        private void _ListViewResults_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Return if nothing is selected
            if (_ListViewResults.SelectedItems.Count == 0)
            {
                return;
            }

            foreach (var item in _ListViewResults.SelectedItems)
            {
                _SelectedItems.Add(item as Identity);
            }

            // Unhooking before closing stops late search replies from updating a closed window.
            _Connection.IdentityRequestCompleted -= _Connection_IdentityRequestCompleted;
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Handles the Click event of the Search Now Button
        /// </summary>
        private void buttonFindNow_Click(object sender, RoutedEventArgs e)
        {
            bool isLoggedIntoAzureAd = AzureAdUserHelpers.IsLoggedIntoAzureAd;
            // The fallback for unparsable combo text follows the login mode, matching the options
            // built in InitializeSearchOperatorItems.
            IdentitySearchOptionsEnum searchOperator = isLoggedIntoAzureAd
                ? PermissionCommon.GetEnumFromString(_ComboBoxSearchOperator.SelectedItem.ToString(), IdentitySearchOptionsEnum.Contains) 
                : PermissionCommon.GetEnumFromString(_ComboBoxSearchOperator.SelectedItem.ToString(), IdentitySearchOptionsEnum.StartsWith);

            IdentitySearchTargetTypesEnum searchTargetType =
                PermissionCommon.GetEnumFromString(_ComboBoxObjectType.SelectedItem.ToString(), IdentitySearchTargetTypesEnum.Groups);

            string filterCriteria = this.textBoxNameToSearch.Text;

            if(string.IsNullOrEmpty(filterCriteria))
            {
                // An empty name with StartsWith or Contains matches everything (StartsWith sends
                // "*", Contains lists every Azure AD group), so the user confirms first; IsExactly
                // with an empty name is sent without asking.
                if(searchOperator == IdentitySearchOptionsEnum.StartsWith || searchOperator == IdentitySearchOptionsEnum.Contains)
                {
                    if(MessageBoxResult.No == MessageBox.Show(Properties.Resources.BlankSearchWarning, Properties.Resources.ModuleName, MessageBoxButton.YesNo, MessageBoxImage.Warning))
                    {
                        return;
                    }
                }
            }

            MakeSearchRequest(searchOperator, this.textBoxNameToSearch.Text);
        }

        /// <summary>
        /// Makes a Search Request
        /// </summary>
        private void MakeSearchRequest(IdentitySearchOptionsEnum searchOperator, string filterCriteria)
        {
            bool isLoggedIntoAzureAd = AzureAdUserHelpers.IsLoggedIntoAzureAd;

            // Clear the Status label
            _TextBlockStatus.Text = string.Empty;

            // Example: StartsWith with "adm" sends "adm*", and an empty name sends "*"; text
            // already holding a '*' anywhere, such as "a*b", is sent unchanged.
            if (searchOperator == IdentitySearchOptionsEnum.StartsWith && !filterCriteria.Contains('*'))
            {
                filterCriteria += "*";
            }

            // Clear the Current identities
            _CurrentIdentities.Clear();

            // Clear the List View
            _ListViewResults.ItemsSource = null;
            // Setting null first makes the view drop its old rows, because assigning the same list
            // instance again would not refresh it.
            _ListViewResults.ItemsSource = _CurrentIdentities;

            // Create a new LastRequestId
            _LastRequestId = Guid.NewGuid();

            // Make the request

            if (isLoggedIntoAzureAd)
            {
                // The call is not awaited, so this method returns before results arrive; the
                // awaits resume on the UI thread and set the list there.
                GetAzureAdGroups(searchOperator, filterCriteria);
            }
            else
            {
                // The reply comes through IdentityRequestCompleted, where the handler compares
                // e.UserState with this id.
                _Connection.GetAllIdentities(filterCriteria, _LastRequestId);
            }
        }

        /// <summary>
        /// Contains with text searches by that text, Contains with empty text fetches every group,
        /// and any other operator (IsExactly here) looks up one exact name, adding it only when
        /// found.
        /// </summary>
        private async void GetAzureAdGroups(IdentitySearchOptionsEnum searchOperator, string filterCriteria)
        {
            var groups = new List<IGroup>();
            if (searchOperator == IdentitySearchOptionsEnum.Contains)
            {
                if (!string.IsNullOrEmpty(filterCriteria))
                {
                    groups = await AzureAdUserHelpers.SearchForGroups(filterCriteria);
                }
                else
                {
                    groups = await AzureAdUserHelpers.AllAzureAdGroups();
                }
            }
            else
            {
                var group = await AzureAdUserHelpers.SearchForExactGroup(filterCriteria);
                if (group != null)
                {
                    groups.Add(group);
                }
            }

            var searchResults = new List<Identity>();

            foreach (var group in groups)
            {
                // Every result is typed as a group, since only groups are looked up on this path.
                var identity = new Identity()
                {
                    Domain = group.Domain,
                    Forest = group.Forest,
                    Name = group.GroupName,
                    TypeOfIdentity = GroupTypeEnum.Group
                };

                searchResults.Add(identity);
            }

            _TextBlockStatus.Text = Properties.Resources.SearchCompleted;
            // A new list is bound here, so the view must be pointed at it; the earlier empty list
            // is discarded.
            _CurrentIdentities = searchResults;
            _ListViewResults.ItemsSource = _CurrentIdentities;
        }




        /// <summary>
        /// Handles the Completion of the Search Request
        /// </summary>
        void _Connection_IdentityRequestCompleted(object sender, RequestIdentitiesEventArgs e)
        {

            // If the RequestIds match
            if (e.UserState is Guid && (Guid)e.UserState == _LastRequestId)
            {
                // Set the Status Text
                _TextBlockStatus.Text = Properties.Resources.SearchCompleted;

                // Set the Results
                _CurrentIdentities = e.Identities.Cast<Identity>().ToList();
                // Only replies whose UserState is the Guid from the latest MakeSearchRequest reach
                // this point; the cast copies the identities into a new list, which replaces
                // whatever the view showed.
                _ListViewResults.ItemsSource = _CurrentIdentities;
            }
        }


        /// <summary>
        /// Handles the Click event of the Locations button
        /// </summary>
        private void buttonLocations_Click(object sender, RoutedEventArgs e)
        {

            // The locator dialog is owned by the application's main window rather than by this
            // dialog.
            ADContainerLocatorWindow win = new ADContainerLocatorWindow();
            win.Owner = Application.Current.MainWindow;
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

            // ShowDialog returns a nullable bool; only true updates the location, and closing or
            // cancelling leaves it as it was.
            if (win.ShowDialog() == true)
            {
                this.textBoxLocation.Text = win.SelectedOption;
            }
        }




        /// <summary>
        /// Handles the click event of the OK button
        /// </summary>
        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            // The OK button is enabled only while the list has a selection, as set in
            // _ListViewResults_SelectionChanged.
            foreach (var item in _ListViewResults.SelectedItems)
            {
                _SelectedItems.Add(item as Identity);
            }

            _Connection.IdentityRequestCompleted -= _Connection_IdentityRequestCompleted;
            // Setting DialogResult on a window shown with ShowDialog closes it and hands the value
            // back to the caller.
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Handles the click event of the Cancel button
        /// </summary>
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to false closes a dialog shown with ShowDialog without an
            // explicit Close, and SelectedItems is left unchanged.
            _Connection.IdentityRequestCompleted -= _Connection_IdentityRequestCompleted;
            this.DialogResult = false;
        }

        /// <summary>
        /// Handles the Loaded event
        /// </summary>
        private void comboBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Adding the Groups option also selects it, so the call after this finds a selected
            // item.
            ComboBoxAddItems(sender as ComboBox);
            // The handler reads only _ComboBoxObjectType, so null event args are enough to show
            // the known identities of the preselected type before any search.
            comboBox_SelectionChanged(_ComboBoxObjectType, null);
        }

        /// <summary>
        /// Handles the Selection Changed event
        /// </summary>
        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Return if the control hasn't been loaded yet
            if (_ComboBoxObjectType == null || _ComboBoxObjectType.SelectedItem == null)
                return;

            //Get the Search Target Type
            IdentitySearchTargetTypesEnum searchTargetType =
                PermissionCommon.GetEnumFromString(_ComboBoxObjectType.SelectedItem.ToString(), IdentitySearchTargetTypesEnum.Groups);

            // Filter based on the type to search
            if (searchTargetType == IdentitySearchTargetTypesEnum.Users)
            {
                if (_ListViewResults != null)
                {
                    // The Where query is lazy, so it reflects AllLKnownIdentities when the view
                    // enumerates it, not when the type was selected.
                    _ListViewResults.ItemsSource =
                        DataItemPermissions.AllLKnownIdentities.Where(id => id.TypeOfIdentity == GroupTypeEnum.User);
                }
            }

            if (searchTargetType == IdentitySearchTargetTypesEnum.Groups)
            {
                if (_ListViewResults != null)
                {
                    _ListViewResults.ItemsSource =
                        DataItemPermissions.AllLKnownIdentities.Where(
                            id => id.TypeOfIdentity == GroupTypeEnum.Group);
                }
            }

            // UsersOrGroups shows every known identity unfiltered; a value matching none of the
            // three cases leaves the list as it was.
            if (searchTargetType == IdentitySearchTargetTypesEnum.UsersOrGroups)
            {
                if (_ListViewResults != null)
                {
                    _ListViewResults.ItemsSource = DataItemPermissions.AllLKnownIdentities;
                }
            }
        }

        /// <summary>
        /// Handles the selection changed of the list view
        /// </summary>
        private void _ListViewResults_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView listView = sender as ListView;

            // OK tracks whether any row is selected; a sender that isn't a ListView disables it.
            if (listView != null && listView.SelectedItems.Count > 0)
            {
                buttonOK.IsEnabled = true;
            }
            else
            {
                buttonOK.IsEnabled = false;
            }
        }
        #endregion

    }
}
