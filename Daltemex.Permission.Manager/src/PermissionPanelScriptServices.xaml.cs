/*
 * Code-behind for a panel that lists script-service applications and shows the permissions of the
 * selected one in a grid. Selection changes and the grid's Loaded event both rebuild the grid's
 * rows. A single application gets its real permissions, and that folder's permissions are also
 * requested through the model's connection; no selection or several selections get a placeholder
 * row. On a UI culture change, permission column headers are relabeled, and the original header
 * text is kept. Ctrl+C copying uses that text to map columns to permission values and writes them
 * to the clipboard as tab-separated text.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Infralution.Localization.Wpf;
using System.Collections.Generic;
using Daltemex.Controls;
namespace Daltemex.Permission.Manager
{
    /// <summary>
    /// Interaction logic for PermissionPanelScriptServices.xaml
    /// </summary>
    public partial class PermissionPanelScriptServices : UserControl
    {
        /// <summary>
        /// Turns the selected application into the DataItemPermissions whose list becomes the
        /// grid's rows.
        /// </summary>
        private GetPermissionsConverter permConverter;
        /// <summary>
        /// Taken from this control's DataContext; it is null when the context is some other type,
        /// which skips the permission request.
        /// </summary>
        private ScriptServicesPermissionsDataModel _Model;

        private Controls.StandardGrid.StandardGridControl _StandardGrid;
        /// <summary>
        /// Maps each relabeled column to the header text it had before its first localization,
        /// which is the name GetColumnData compares against.
        /// </summary>
        private Dictionary<DataGridColumn, string> _columnKeys = new Dictionary<DataGridColumn, string>();

        /// <summary>
        /// These placeholder rows are shared. Each rebuild reuses the same instance and resets its
        /// Read, ViewPermission and ChangeMetadata to false before binding it.
        /// </summary>
        private IdentityAccessHolder IDHNotAvailable = new IdentityAccessHolder(PermissionManager.PlaceHolderNotAvailable);
        private IdentityAccessHolder IDHNotSelected = new IdentityAccessHolder(PermissionManager.PlaceHolderNoItemSelected);

        public bool IsGridSelectionActive
        {
            get
            {
                if (_StandardGrid != null && _StandardGrid.SelectedItems.Count > 0)
                {
                    return true;
                }
                else { return false; }
            }
        }
        public IList SelectedAppFolders
        {
            get
            {
                if (_ListBoxScriptServices != null && _ListBoxScriptServices.SelectedItems.Count > 0)
                {
                    return _ListBoxScriptServices.SelectedItems;
                }
                else { return null; }
            }
        }
        public IList SelectedGridItems
        {
            get
            {
                if (_StandardGrid != null && _StandardGrid.SelectedItems.Count > 0)
                {
                    return _StandardGrid.SelectedItems;
                }
                else { return null; }
            }
        }

        public PermissionPanelScriptServices()
        {
            permConverter = new GetPermissionsConverter();
            InitializeComponent();
            CultureManager.UICultureChanged +=  new EventHandler (CultureManager_UICultureChanged);
        }

        /// <summary>
        /// Output is a header line of the visible column headers joined by tabs, then one line per
        /// selected row. Columns are ordered by SortDataGridColumnClass once, before both passes,
        /// so header and data fields line up.
        /// </summary>
        public void CopySelectedItemsToCliboard()
        {
            SortableObservableCollection<DataGridColumn> sortCols = new SortableObservableCollection<DataGridColumn>(this._StandardGrid.Columns);
            IComparer<DataGridColumn> ascMail = new SortDataGridColumnClass<DataGridColumn>();
            sortCols.Sort(ascMail);
            StringBuilder sb = new StringBuilder();

            foreach (DataGridColumn column in sortCols)
            {
                if (column.Visibility == Visibility.Visible)
                {
                    string s = column.Header.ToString();
                    if (sb.Length == 0)
                    {
                        sb.Append(s);
                    }
                    else
                    {
                        
                        sb.Append("\t" + s);
                    }
                }
            }
            sb.AppendLine();
            bool line = true;
            foreach (var item in SelectedGridItems)
            {
                // In each row the first visible column always receives the row's Name instead of
                // looked-up data. For example, visible columns Name, Read, Write produce the Name,
                // a tab, the Read value, a tab, then the Write value.
                line = true;
                var _item = item as IdentityAccessHolder;
                foreach (DataGridColumn column in sortCols)
                {
                    if (column.Visibility == Visibility.Visible)
                    {
                        // The lookup uses the original header text kept before localization.
                        string key;
                        var columnData = GetColumnData(_item, _columnKeys.TryGetValue(column, out key) ? key : column.Header.ToString());
                        if (line)
                        {
                            sb.Append(_item.Name);
                            line = false;
                        }
                        else
                        {
                            sb.Append("\t" + columnData);
                        }
                    }
                }
                sb.AppendLine();
            }
            try
            {
                Clipboard.SetText(sb.ToString());
            }
            catch (System.Exception) // Catch exception when multiple windows are copying to clipboard
            {
                return;
            }
        }

        /// <summary>
        /// Only columns whose HeaderStringFormat equals a PermissionType member name are relabeled.
        /// Other columns keep their header and get no stored key, so copying falls back to their
        /// current header text. Nothing happens if the grid has not loaded yet.
        /// </summary>
        private void CultureManager_UICultureChanged(object sender, EventArgs e)
        {
            var values = ResourceEnumConverter.GetValues(typeof(PermissionType));
            if (values != null)
            {
                if (_StandardGrid != null)
                {
                    foreach (var item in _StandardGrid.Columns)
                    {
                        foreach (KeyValuePair<Enum, string> pair in values)
                        {
                            if (pair.Key.ToString().Equals(item.HeaderStringFormat))
                            {
                                // The key is stored only once, so after several culture switches
                                // it still holds the header from before localization rather than
                                // an earlier translation.
                                if (!_columnKeys.ContainsKey(item))
                                {
                                    _columnKeys[item] = Convert.ToString(item.Header);
                                }
                                item.Header = pair.Value;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches the unlocalized column name exactly and case-sensitively; any name not listed
        /// here yields an empty string.
        /// </summary>
        private object GetColumnData(IdentityAccessHolder _item, string _column)
        {
            if (_column.Equals("Read"))
            {
                return _item.Permission.Read.Value.ToString();
            }
            else if (_column.Equals("Access"))
            {
                return _item.Permission.AppAccess.Value.ToString();
            }

            else if (_column.Equals("Manage Metadata"))
            {
                return _item.Permission.ChangeMetadata.Value.ToString();
            }

            else if (_column.Equals("Change Permissions"))
            {
                return _item.Permission.ChangePermission.Value.ToString();
            }

            else if (_column.Equals("Delete"))
            {
                return _item.Permission.Delete.Value.ToString();
            }

            else if (_column.Equals("None"))
            {
                return _item.Permission.None.ToString();
            }

            else if (_column.Equals("Player Access"))
            {
                return _item.Permission.PlayerAccess.Value.ToString();
            }

            else if (_column.Equals("View Permissions"))
            {
                return _item.Permission.ViewPermission.Value.ToString();
            }

            else if (_column.Equals("Write"))
            {
                return _item.Permission.Write.Value.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// The list may already have a selection before the grid exists, so the binding is
        /// refreshed as soon as the grid is captured.
        /// </summary>
        private void PermisionGridControl_GridLoaded(object sender, RoutedEventArgs e)
        {
            _StandardGrid = sender as Controls.StandardGrid.StandardGridControl;
            UpdatateStandardGridBindingProp();
        }

        private void PermisionGridControl_GridMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var standardGrid = sender as Controls.StandardGrid.StandardGridControl;
            if (standardGrid.SelectedItems == null || standardGrid.SelectedItems.Count == 0)
            {
                e.Handled = true;
                return;
            }
            ModuleCommands.Properties.Execute(null, null);
        }

        /// <summary>
        /// A new context menu is built on every right-button press, before WPF opens it.
        /// </summary>
        private void PermisionGridControl_GridPreviewMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            (sender as Controls.StandardGrid.StandardGridControl).ContextMenu = PermissionCommon.CreateRightClickContentMenu();
        }

        private void PermisionGridControl_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // && binds tighter than ||, so this reads as Delete, or Control with C.
            // Keyboard.Modifiers must be exactly Control, so Ctrl+Shift+C does not match.
            if (e.Key == Key.Delete || Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.C)
            {
                if (Keyboard.FocusedElement is System.Windows.Controls.DataGridCell || Keyboard.FocusedElement is System.Windows.Controls.DataGrid)
                {
                    if (e.Key == System.Windows.Input.Key.Delete)
                    {
                        ApplicationCommands.Delete.Execute(null, null);
                        e.Handled = true;
                    }
                    if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == System.Windows.Input.Key.C)
                    {
                        // Copy runs with the grid control as its target, and unlike Delete the key
                        // is not marked handled.
                        ModuleCommands.Copy.Execute(null, sender as Control);
                    }
                }
            }
        }

        /// <summary>
        /// The cases are checked in order. More than one selection gives the not-available row. No
        /// MoxieApplication as the primary selection gives the not-selected row and overrides the
        /// first case. Exactly one application gives its real permissions. Example: with two
        /// applications selected, SelectedItem is non-null and the count is 2, so only the first
        /// block runs. If the converter returns null, the grid keeps its current binding.
        /// </summary>
        private void UpdatateStandardGridBindingProp()
        {
            if (_StandardGrid == null) { return; }

            DataItemPermissions dip = null;
            //If one item is selected then show the permissions.

            MoxieApplication app = _ListBoxScriptServices.SelectedItem as MoxieApplication;
            int selCount = _ListBoxScriptServices.SelectedItems.Count;

            if (selCount > 1)
            {
                dip = new DataItemPermissions();
                IDHNotAvailable.Permission.Read = false;
                IDHNotAvailable.Permission.ViewPermission = false;
                IDHNotAvailable.Permission.ChangeMetadata = false;
                dip.PermissionList.Add(IDHNotAvailable);
            }

            if (app == null )
            {
                dip = new DataItemPermissions();
                IDHNotSelected.Permission.Read = false;
                IDHNotSelected.Permission.ViewPermission = false;
                IDHNotSelected.Permission.ChangeMetadata = false;
                dip.PermissionList.Add(IDHNotSelected);

            }

            if (app != null && selCount == 1)
            {
                dip = permConverter.Convert(app, typeof(DataItemPermissions), null, null) as DataItemPermissions;

                if (_Model != null && _Model.Connection != null)
                {
                    // Requests all permissions for the application's folder, passing the folder
                    // pointer and its Guid; this is skipped when there is no model or connection.
                    _Model.Connection.RequestAllPermissions(app.Folder.Pointer, app.Folder.Pointer.Guid);
                }

            }
            if (dip != null)
            {
                _StandardGrid.Binding = dip.PermissionList;
            }

        }

        private void _ListBoxScriptServices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdatateStandardGridBindingProp();
        }

        /// <summary>
        /// The sender is this panel itself, so the model comes from the panel's own DataContext.
        /// </summary>
        private void _UserControlPermissionSyncServices_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var d = sender as Daltemex.Permission.Manager.PermissionPanelScriptServices;
            if (d != null)
            {
                _Model = d.DataContext as ScriptServicesPermissionsDataModel;
            }
        }

    }
}
