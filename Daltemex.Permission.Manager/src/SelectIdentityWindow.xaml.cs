/*
 * Dialog for choosing the identities a permission is granted to and the access they get. Names
 * typed into a semicolon-separated box become IdentityValidationContainer rows. Check Names sends
 * one wildcard lookup through the BackboneConnection for each unresolved row, and the
 * IdentityRequestCompleted handler resolves, drops or merges rows as answers arrive, matching each
 * answer by a Guid. OK and Properties stay disabled while any row has no Identity. On OK the
 * resolved identities fill SelectedIdentities, and NewPermission is computed from default per-tab
 * access unless the properties window already produced it; callers read SelectedIdentities,
 * NewPermission and ApplyToExstingDescendants once DialogResult is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Infralution.Localization.Wpf;
using System.Windows.Threading;
using Daltemex.BackboneShared;
using Daltemex.Common;
using Daltemex.Controls;
using Daltemex.Data;

namespace Daltemex.Permission.Manager
{
    /// <summary>
    /// Interaction logic for SelectIdentityWindow.xaml
    /// </summary>
    public partial class SelectIdentityWindow : Window
    {
        /// <summary>
        /// One row per name in the text box. Id stays null until a lookup resolves it, UniqueId
        /// ties an asynchronous lookup answer back to its row, and IsActive marks the rows to keep
        /// while Check Names rebuilds the list.
        /// </summary>
        private class IdentityValidationContainer
        {
            public string VisibleName { get; set; }
            public Identity Id { get; set; }
            public Guid UniqueId { get; set; }
            public bool IsActive { get; set; }
        }

        public List<Identity> SelectedIdentities
        {
            get { return _SelectedIdentities; }
            set { _SelectedIdentities = value; }
        }

        internal PermissionTabEnum ActivePanel { get; set; }

        internal bool ApplyToExstingDescendants
        {
            get { return _ApplyToExstingDescendants; }
            set { _ApplyToExstingDescendants = value; }
        }

        /// <summary>
        /// Replacing the connection moves the event subscription from the old object to the new
        /// one, so only answers from the current connection reach this window.
        /// </summary>
        internal BackboneConnection Connection
        {
            get { return _Connection; }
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

        internal string Location
        {
            get { return _Location; }
            // The value is also written to the location text box, so a location picked in the
            // locator dialog shows at once.
            set { _Location = value; textBoxLocation.Text = _Location; }
        }

        internal AccessAtributesContainer NewPermission
        {
            get { return _NewPermission; }
            set { _NewPermission = value; }
        }

        internal BackboneDataPointer PointerToSelectedItem { get; set; }

        private readonly string IdentitySeparator = ";";

        private bool _ApplyToExstingDescendants;
        private BackboneConnection _Connection;
        private string _Location;
        private AccessAtributesContainer _NewPermission;
        /// <summary>
        /// Set once the properties window is confirmed; OK then keeps that window's NewPermission
        /// instead of recomputing defaults.
        /// </summary>
        private bool _PropertyWindowWasUsed;
        private bool _IsSelectionValid;

        private List<Identity> _SelectedIdentities = new List<Identity>();
        private List<IdentityValidationContainer> _IdentityValidationList = new List<IdentityValidationContainer>();

        /// <summary>
        /// Search types default to groups, and a permission with only Read set is in place before
        /// any identity is chosen.
        /// </summary>
        public SelectIdentityWindow()
        {
            InitializeComponent();

            textBoxObjectTypes.Text = PermissionCommon.GetStringFromEnum(IdentitySearchTargetTypesEnum.Groups);

            _NewPermission = new AccessAtributesContainer();
            _NewPermission.Read = true;

            this.Closed += new EventHandler(SelectIdentityWindow_Closed);
        }

        /// <summary>
        /// Builds one IdentityAccessHolder per selected identity. When an item is selected, an
        /// identity already in that item's permission list with the same name, type, forest and
        /// domain is reused with its current access. Otherwise a new holder gets PlayerAccess on
        /// the Players tab, or AppAccess on the sync, script and new-apps tabs. When no item is
        /// selected, only the Players and SyncServices tabs set a flag.
        /// </summary>
        private List<IdentityAccessHolder> PrepareListOfIdentities()
        {
            List<IdentityAccessHolder> stack = new List<IdentityAccessHolder>();
            DataItemPermissions permissions;
            IdentityAccessHolder identityCoreContainer;

            if (this.PointerToSelectedItem != null)
            {
                permissions = DataItemPermissions.GetPermissions(this.PointerToSelectedItem);
                {
                    foreach (var item in this.SelectedIdentities)
                    {
                        identityCoreContainer = permissions == null ? null : permissions.PermissionList.Where(id => id.CoreIdentity.Name == item.Name && id.CoreIdentity.TypeOfIdentity == item.TypeOfIdentity && id.CoreIdentity.Forest == item.Forest && id.CoreIdentity.Domain == item.Domain).FirstOrDefault();
                        if (identityCoreContainer == null)
                        {
                            IdentityAccessHolder container = new IdentityAccessHolder(item);
                            if (this.ActivePanel == PermissionTabEnum.Players) { container.Permission.PlayerAccess = true; }
                            if (this.ActivePanel == PermissionTabEnum.SyncServices) { container.Permission.AppAccess = true; }
                            if (this.ActivePanel == PermissionTabEnum.ScriptServices) { container.Permission.AppAccess = true; }
                            if (this.ActivePanel == PermissionTabEnum.NewAppsDefault) { container.Permission.AppAccess = true; }

                            stack.Add(container);
                        }
                        else
                        {
                            stack.Add(identityCoreContainer);
                        }
                    }
                }
            }
            else
            {
                foreach (var item in this.SelectedIdentities)
                {
                    IdentityAccessHolder container = new IdentityAccessHolder(item);
                    if (this.ActivePanel == PermissionTabEnum.Players) { container.Permission.PlayerAccess = true; }
                    if (this.ActivePanel == PermissionTabEnum.SyncServices) { container.Permission.AppAccess = true; }
                    stack.Add(container);
                }

            }
            return stack;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.RemoveMinMax(this);
        }

        private void SelectIdentityWindow_Closed(object sender, EventArgs e)
        {
            _Connection.IdentityRequestCompleted -= _Connection_IdentityRequestCompleted;
        }

        // Handles one identity completition event
        private void _Connection_IdentityRequestCompleted(object sender, RequestIdentitiesEventArgs e)
        {
            // UserState carries the UniqueId that Check Names sent with the lookup. Zero results
            // drop the row. Otherwise the first result becomes the row's Id and its name, and the
            // row is dropped if another row already resolved to that name, so "ann" and "anna"
            // that both resolve to "anna" leave one row. Validity is recomputed even when no row
            // matched.
            if (e.UserState is Guid)
            {
                IdentityValidationContainer iValidationContainer = _IdentityValidationList.Where(i => i.UniqueId == (Guid)e.UserState).FirstOrDefault();
                if (iValidationContainer != null && e.Identities != null)
                {
                    // If identity is resolved but none found
                    if (e.Identities.Count() == 0)
                    {
                        _IdentityValidationList.Remove(iValidationContainer);
                    }

                    // If more identities found
                    if (e.Identities.Count() >= 1)
                    {
                        iValidationContainer.Id = e.Identities[0] as Identity;
                        iValidationContainer.VisibleName = iValidationContainer.Id.Name;

                        IdentityValidationContainer existingIdentityContainer = _IdentityValidationList.Where(i => i.Id != null && i.Id.Name == iValidationContainer.Id.Name && i.UniqueId != iValidationContainer.UniqueId).FirstOrDefault();
                        if (existingIdentityContainer != null)
                        {
                            // Remove dupsicate
                            _IdentityValidationList.Remove(iValidationContainer);
                        }
                    }

                    // Rewriting the text fires TextChanged, which disables the buttons, so
                    // EnsureSelectionIsValid has to run after this to enable them again.
                    UpdateTextBoxValue();
                }
                EnsureSelectionIsValid();
            }
        }

        /// <summary>
        /// Joins the visible names, each followed by the separator; rows "Admins" and "Editors"
        /// give "Admins;Editors;", and cutting the last character leaves "Admins;Editors".
        /// </summary>
        private void UpdateTextBoxValue()
        {
            StringBuilder newList = new StringBuilder();
            foreach (var item in _IdentityValidationList)
            {
                newList.Append(item.VisibleName);
                newList.Append(IdentitySeparator);
            }

            // Removee tralining separator
            if (newList.Length > 1) newList.Remove(newList.Length - 1, 1);

            textBoxObjectNames.Text = newList.ToString();
        }

        /// <summary>
        /// Identities picked in the advanced search are already resolved, so they are added with Id
        /// set and count as valid. One already listed with the same name and type is skipped.
        /// Cancelling, or selecting nothing, leaves the list unchanged.
        /// </summary>
        private void buttonAdvanced_Click(object sender, RoutedEventArgs e)
        {
            SelectIdentityAdvancedWindow advancedWindow = new SelectIdentityAdvancedWindow(this.Location);
            advancedWindow.Owner = Application.Current.MainWindow;
            advancedWindow.Connection = this.Connection;
            advancedWindow.ShowDialog();

            if (advancedWindow.DialogResult != null)
            {
                if (advancedWindow.DialogResult.Value)
                {
                    if (advancedWindow.SelectedItems == null || advancedWindow.SelectedItems.Count == 0)
                    {
                        return;
                    }

                    foreach (var item in advancedWindow.SelectedItems)
                    {
                        // Find if we have the identity in the list already
                        IdentityValidationContainer findValidationContainer = _IdentityValidationList.Where(i => i.Id != null && i.Id.Name == item.Name && i.Id.TypeOfIdentity == item.TypeOfIdentity).FirstOrDefault();
                        if (findValidationContainer == null)
                        {
                            _IdentityValidationList.Add(new IdentityValidationContainer() { Id = item, VisibleName = item.Name, IsActive = true, UniqueId = Guid.NewGuid() });
                        }
                    }

                    UpdateTextBoxValue();
                    EnsureSelectionIsValid();
                }
            }
        }

        /// <summary>
        /// Reconciles the typed names with the existing rows, then starts lookups. The text is
        /// split on the separator into at most 100 parts, and duplicates are removed ignoring case,
        /// so "ann;Bob;ANN" gives "ann" and "Bob". Existing rows are matched by VisibleName,
        /// ignoring case, and kept, so rows already resolved are not looked up again.
        /// </summary>
        private async void buttonCheckNames_Click(object sender, RoutedEventArgs e)
        {
            string newIdentities = this.textBoxObjectNames.Text;
            if (!string.IsNullOrEmpty(newIdentities))
            {
                //Cleanup entered identities  
                string[] singleIdentityNames = textBoxObjectNames.Text.Split(new string[] { this.IdentitySeparator }, 100, StringSplitOptions.RemoveEmptyEntries).Distinct(StringComparer.InvariantCultureIgnoreCase).ToArray();

                // Targett
                // Can we convert the context to the search enum group? If not it means we are searching everything which is the default anyway
                var searchTargetType = IdentitySearchTargetTypes.GetEnumType(textBoxObjectTypes.Text);  // Combination of those values

                // 1) Mark all alredy identified items
                foreach (var item in _IdentityValidationList)
                {
                    item.IsActive = false;
                }

                // 2) lets ad new identities to the identity list
                foreach (var item in singleIdentityNames)
                {
                    IdentityValidationContainer container = _IdentityValidationList.Where(i => string.Compare(i.VisibleName, item, true) == 0).FirstOrDefault();
                    if (container == null)
                    {
                        container = new IdentityValidationContainer() { VisibleName = item, UniqueId = Guid.NewGuid() };
                        _IdentityValidationList.Add(container);
                    }

                    container.IsActive = true;
                }

                // Rows still inactive belong to names that are no longer in the text box, and are
                // removed here.
                this._IdentityValidationList = this._IdentityValidationList.Where(i => i.IsActive).ToList();

                // 3) Try to Resovle
                foreach (IdentityValidationContainer idContainer in this._IdentityValidationList.Where(i => i.Id == null))
                {
                    // The trailing "*" makes this a prefix search, and the Guid comes back as
                    // UserState in the completion event.
                    this.Connection.GetAllIdentities(idContainer.VisibleName + "*", idContainer.UniqueId);
                }

                EnsureSelectionIsValid();
            }
        }

        /// <summary>
        /// The selection is valid when no row lacks an Id, so an empty list also counts as valid;
        /// Properties and OK are enabled exactly when it is valid.
        /// </summary>
        private void EnsureSelectionIsValid()
        {
            // Check selection is valid
            if (this._IdentityValidationList.Count(i => i.Id == null) > 0)
            {
                this._IsSelectionValid = false;
            }
            else
            {
                this._IsSelectionValid = true;
            }

            // finally
            if (_IsSelectionValid)
            {
                this.buttonProperties.IsEnabled = true;
                this.buttonOK.IsEnabled = true;
            }
            else
            {
                this.buttonProperties.IsEnabled = false;
                this.buttonOK.IsEnabled = false;
            }
        }

        /// <summary>
        /// A location chosen in the locator dialog replaces Location; cancelling keeps the old one.
        /// </summary>
        private void buttonLocations_Click(object sender, RoutedEventArgs e)
        {
            ADContainerLocatorWindow advancedWindow = new ADContainerLocatorWindow();
            advancedWindow.Owner = Application.Current.MainWindow;
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            bool? result = advancedWindow.ShowDialog();

            if (result.HasValue && result.Value)
            {
                this.Location = advancedWindow.SelectedOption;
            }
        }

        /// <summary>
        /// Copies the resolved Ids into SelectedIdentities only when every row is resolved;
        /// otherwise it shows a message, disables both buttons and leaves SelectedIdentities as it
        /// was.
        /// </summary>
        private void UpdateSelectionList()
        {
            EnsureSelectionIsValid();

            if (!_IsSelectionValid)
            {
                MessageBox.Show("Some Items are not valid!");
                this.buttonProperties.IsEnabled = false;
                this.buttonOK.IsEnabled = false;
                return;
            }

            this.SelectedIdentities.Clear();
            foreach (var item in this._IdentityValidationList)
            {
                this.SelectedIdentities.Add(item.Id);
            }
        }

        /// <summary>
        /// Fills SelectedIdentities, then closes with DialogResult true so the caller can read the
        /// selection and NewPermission.
        /// </summary>
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            UpdateSelectionList();

            // If property window was not used to get permissions, build them from basic set
            if (!_PropertyWindowWasUsed)
            {
                var settings = PrepareListOfIdentities();
                var attributes = PermissionManager.ComputeAccessAttributes(settings);
                this._NewPermission = attributes;
            }

            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Computes attributes for the current selection and lets the user edit them as property
        /// items. On confirmation it commits each item and keeps the attributes as NewPermission.
        /// ApplyToAllDescendants is not an access attribute, so its value is parsed and stored in
        /// ApplyToExstingDescendants; a value that fails to parse, or parses to null, leaves that
        /// flag unchanged.
        /// </summary>
        private void buttonProperties_Click(object sender, RoutedEventArgs e)
        {
            UpdateSelectionList();

            var settings = PrepareListOfIdentities();
            var attributes = PermissionManager.ComputeAccessAttributes(settings);

            ObservableList<PropertyItem> propertyItens = PermissionManager.BuildPropertyList(this.ActivePanel, attributes);
            bool? result = PermissionManager.ShowEditPermissionPropertyWindow(settings, propertyItens);

            if (result != null && result.Value)
            {
                // Back to access container
                foreach (PropertyItem pr in propertyItens)
                {
                    pr.Commit();

                    // Apply to other descendants valuse stored separately
                    if (pr is PermissionPropertyItem)
                    {
                        PermissionPropertyItem pItem = pr as PermissionPropertyItem;
                        if (pItem.PermissionType == PermissionType.ApplyToAllDescendants)
                        {
                            bool? value = null;
                            if (AccessAtributesContainer.TryParseNullable(pItem.Value, ref value) && value.HasValue)
                            {
                                _ApplyToExstingDescendants = value.Value;
                            }
                        }
                    }
                }

                this._NewPermission = attributes;
                this._PropertyWindowWasUsed = true;
            }
        }

        /// <summary>
        /// Any edit disables OK and Properties until Check Names or a lookup answer recomputes
        /// validity.
        /// </summary>
        private void textBoxObjectNames_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.buttonProperties.IsEnabled = false;
            this.buttonOK.IsEnabled = false;
            _IsSelectionValid = false;
        }
    }
}
