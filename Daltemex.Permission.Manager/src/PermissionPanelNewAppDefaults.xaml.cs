/*
 * Code-behind for a WPF panel that lists the new-application placeholder folders and shows the
 * selected folder's permissions in a grid. The grid's binding is rebuilt when the list selection
 * changes and when the grid loads. One selected folder shows its converted permissions and
 * triggers a server request. No selection, or several selections, shows a single placeholder row
 * instead. The panel also routes grid keys and mouse actions to application and module commands,
 * relabels column headers when the UI culture changes, and copies selected rows to the clipboard
 * as tab-separated text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Infralution.Localization.Wpf;
using Daltemex.Controls;
using Daltemex.Controls.StandardGrid;
using Daltemex.Data;
using Daltemex.Module;
using Daltemex.Permission.Manager;

namespace Daltemex.Permission.Manager
{
    public partial class PermissionPanelNewAppDefaults
    {
        /// <summary>
        /// Reused to turn a selected folder into its DataItemPermissions object.
        /// </summary>
        private GetPermissionsConverter permConverter;

        private StandardGridControl _StandardGrid;
        private NewAppsDefaultPermissionsDataModel _Model;

        private IdentityAccessHolder IDHNotAvailable = new IdentityAccessHolder(PermissionManager.PlaceHolderNotAvailable);
        private IdentityAccessHolder IDHNotSelected = new IdentityAccessHolder(PermissionManager.PlaceHolderNoItemSelected);

        /// <summary>
        /// True only once the grid has loaded and has at least one selected row.
        /// </summary>
        public bool IsGridSelectionActive
        {
            get
            {
                if (_StandardGrid != null && _StandardGrid.SelectedItems.Count > 0)
                    return true;
                return false;
            }
        }
        /// <summary>
        /// Returns null rather than an empty list when nothing is selected or the grid has not
        /// loaded yet.
        /// </summary>
        public IList SelectedGridItems
        {
            get
            {
                if (_StandardGrid != null && _StandardGrid.SelectedItems.Count > 0)
                {
                    return _StandardGrid.SelectedItems;
                }
                return null;
            }
        }
        public IList SelectedAppFolders
        {
            get
            {
                if (_ListBoxNewAppsDefaultPermsHolder != null && _ListBoxNewAppsDefaultPermsHolder.SelectedItems.Count > 0)
                {
                    return _ListBoxNewAppsDefaultPermsHolder.SelectedItems;
                }
                return null;
            }
        }

        public PermissionPanelNewAppDefaults()
        {
            permConverter = new GetPermissionsConverter();
            InitializeComponent();
            // Column headers are relabelled from the localized PermissionType names whenever the
            // UI culture changes.
            CultureManager.UICultureChanged += CultureManager_UICultureChanged;
        }

        private void _UserControlPermissionNewAppDefaults_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var curControl = sender as PermissionPanelNewAppDefaults;
            if (curControl != null)
            {
                // A DataContext that is not the data model leaves _Model null; that only turns off
                // the server request on single selection.
                _Model = curControl.DataContext as NewAppsDefaultPermissionsDataModel;
            }
        }
        private void _ListBoxNewAppsDefaultPermsHolder_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdatateStandardGridBindingProp();
        }
        private void PermisionGridControl_GridLoaded(object sender, RoutedEventArgs e)
        {
            // The grid reference is captured only here, so selection changes made before the grid
            // loads do not touch the grid.
            _StandardGrid = sender as StandardGridControl;
            UpdatateStandardGridBindingProp();
        }
        private void UpdatateStandardGridBindingProp()
        {
            if (_StandardGrid == null)
                return;

            DataItemPermissions tmpPermission = null;
            // SelectedItem is the first selected entry, so curFolder is still set when several
            // folders are selected.
            BackboneDataFolder curFolder = _ListBoxNewAppsDefaultPermsHolder.SelectedItem as BackboneDataFolder;
            var selCount = _ListBoxNewAppsDefaultPermsHolder.SelectedItems.Count;

            // Order matters: the not-selected branch below runs afterwards and overwrites
            // tmpPermission whenever curFolder is null. Several folders therefore show the
            // not-available row, while an empty selection or a single non-folder item shows the
            // not-selected row.
            if (selCount > 1)
            {
                tmpPermission = new DataItemPermissions();
                IDHNotAvailable.Permission.Read = false;
                IDHNotAvailable.Permission.ViewPermission = false;
                IDHNotAvailable.Permission.ChangeMetadata = false;
                tmpPermission.PermissionList.Add(IDHNotAvailable);
            }
            if (curFolder == null)
            {
                tmpPermission = new DataItemPermissions();
                IDHNotSelected.Permission.Read = false;
                IDHNotSelected.Permission.ViewPermission = false;
                IDHNotSelected.Permission.ChangeMetadata = false;
                tmpPermission.PermissionList.Add(IDHNotSelected);
            }

            // Exactly one folder: the converter builds its permission object, and all of its
            // permissions are requested from the server again.
            if (curFolder != null && selCount == 1)
            {
                tmpPermission = permConverter.Convert(curFolder, typeof(DataItemPermissions), null, null) as DataItemPermissions;
                if (_Model != null && _Model.Connection != null)
                {
                    _Model.Connection.RequestAllPermissions(curFolder.Pointer, curFolder.Pointer.Guid);
                }
            }

            // Every branch above sets tmpPermission, unless the converter returns something that
            // is not a DataItemPermissions; in that case the grid keeps its previous binding.
            if (tmpPermission != null)
            {
                _StandardGrid.Binding = tmpPermission.PermissionList;
            }
        }
        private void PermisionGridControl_GridMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var curGrid = sender as StandardGridControl;
            // A double-click with no selected row is marked handled and runs nothing; otherwise
            // the module's Properties command runs.
            if (curGrid.SelectedItems == null || curGrid.SelectedItems.Count == 0)
            {
                e.Handled = true;
                return;
            }
            ModuleCommands.Properties.Execute(null, null);
        }
        private void PermisionGridControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Delete and Ctrl+C act only when keyboard focus is on a data grid cell or a data
            // grid. Delete is marked handled, while Ctrl+C is left unhandled and keeps routing.
            if (e.Key == Key.Delete || (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.C))
            {
                var currentFocusControl = Keyboard.FocusedElement;
                if (currentFocusControl is DataGridCell || currentFocusControl is System.Windows.Controls.DataGrid)
                {
                    if (e.Key == Key.Delete)
                    {
                        ApplicationCommands.Delete.Execute(null, null);
                        e.Handled = true;
                    }
                    if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.C)
                    {
                        ModuleCommands.Copy.Execute(null, (sender as Control));
                    }
                }
            }
        }
        /// <summary>
        /// A new context menu is built on every right-button press and attached to the grid, so the
        /// menu shown is always freshly created.
        /// </summary>
        private void PermisionGridControl_GridPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ((FrameworkElement)(sender as StandardGridControl)).ContextMenu = PermissionCommon.CreateRightClickContentMenu();
        }
        private void CultureManager_UICultureChanged(object sender, EventArgs e)
        {
            // Each column's HeaderStringFormat is matched against the name of each PermissionType
            // value. A matching column gets the localized text as its header, and unmatched
            // columns keep theirs.
            List<KeyValuePair<Enum, string>> values = ResourceEnumConverter.GetValues(typeof(PermissionType));
            if (values != null && _StandardGrid != null)
            {
                foreach (DataGridColumn c in _StandardGrid.Columns)
                {
                    foreach (KeyValuePair<Enum, String> _perm in values)
                    {
                        if (_perm.Key.ToString().Equals(c.HeaderStringFormat))
                        {
                            c.Header = _perm.Value;
                            break;
                        }
                    }
                }
            }
        }
        //=========================== Public methods =============
        public void CopySelectedItemsToCliboard()
        {
            // Column order for the copy comes from SortDataGridColumnClass applied to a separate
            // sortable collection built from the grid's columns.
            SortableObservableCollection<DataGridColumn> cols = new SortableObservableCollection<DataGridColumn>(_StandardGrid.Columns);
            IComparer<DataGridColumn> sorter = new SortDataGridColumnClass<DataGridColumn>();
            cols.Sort(sorter);
            StringBuilder sb = new StringBuilder();
            //building column title
            foreach (DataGridColumn c in cols)
            {
                // Only visible columns are written, and the first header has no leading tab: for
                // headers A, B and C the line is A, tab, B, tab, C.
                if (c.Visibility == Visibility.Visible)
                {
                    String _HeaderPart = c.Header.ToString();
                    if (sb.Length == 0)
                    {
                        sb.Append(_HeaderPart);
                    }
                    else
                    {
                        sb.Append("\t" + _HeaderPart);
                    }
                }
            }
            sb.AppendLine();
            //filling up with content
            foreach (Object item in SelectedGridItems)
            {
                // The first visible column always receives the identity's name, whatever that
                // column shows. Each later visible column receives GetColumnData's text for its
                // invariant header name.
                bool bFirstCol = true;
                IdentityAccessHolder idah = item as IdentityAccessHolder;
                foreach (DataGridColumn c in cols)
                {
                    if (c.Visibility == Visibility.Visible)
                    {
                        Object itemCol = GetColumnData(idah, PermissionPanelModules.GetInvariantHeaderName(c));
                        if (bFirstCol)
                        {
                            sb.Append(idah.Name);
                            bFirstCol = false;
                        }
                        else
                        {
                            sb.Append("\t" + itemCol);
                        }
                    }
                }
                sb.AppendLine();
            }
            // Any exception from the clipboard is swallowed, and the method returns normally.
            try
            {
                Clipboard.SetText(sb.ToString());
            }
            catch (Exception)
            { }
        }

        //=========================== Private methods =============
        private Object GetColumnData(IdentityAccessHolder _item, String _column)
        {
            // Matches the neutral-culture header text; any other text returns an empty string.
            if (_column.Equals("Read"))
            {
                // Each matched name casts its flag to Boolean and returns its text, "True" or
                // "False".
                return ((Boolean)_item.Permission.Read).ToString();
            }
            if (_column.Equals("Access"))
            {
                return ((Boolean)_item.Permission.AppAccess).ToString();
            }
            if (_column.Equals("Manage Metadata"))
            {
                return ((Boolean)_item.Permission.ChangeMetadata).ToString();
            }
            if (_column.Equals("Change Permissions"))
            {
                return ((Boolean)_item.Permission.ChangePermission).ToString();
            }
            if (_column.Equals("Delete"))
            {
                return ((Boolean)_item.Permission.Delete).ToString();
            }
            if (_column.Equals("None"))
            {
                return ((Boolean)_item.Permission.None).ToString();
            }
            if (_column.Equals("Player Access"))
            {
                return ((Boolean)_item.Permission.PlayerAccess).ToString();
            }
            if (_column.Equals("View Permissions"))
            {
                return ((Boolean)_item.Permission.ViewPermission).ToString();
            }
            if (_column.Equals("Write"))
            {
                return ((Boolean)_item.Permission.Write).ToString();
            }
            return String.Empty;
        }
	
	}
}
