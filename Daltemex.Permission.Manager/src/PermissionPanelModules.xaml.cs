/*
 * Lists the modules of the connection's installed system folder in a list box and shows the
 * permissions of the selected module in a permission grid. Assigning Connection empties the list
 * and reloads it; if the folder pointer is unresolved or the folder is empty, loading resumes from
 * the PointerResolved or ItemsChanged handler. When the grid loads or the selection changes, the
 * grid is bound to a placeholder row for zero or several selections, or to the converter's
 * permissions for one module. Key and mouse handlers route delete, copy and properties to shared
 * commands.
 */
using Infralution.Localization.Wpf;
using Daltemex.Controls;
using Daltemex.Controls.StandardGrid;
using Daltemex.Common;
using Daltemex.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Shell;
using System.Text;
using System.Reflection;
using System.ComponentModel;
using System.Globalization;

namespace Daltemex.Permission.Manager
{
    /// <summary>
    /// Interaction logic for PermissionPanelModules.xaml
    /// </summary>
    public partial class PermissionPanelModules : UserControl
    {
        BackboneConnection _Connection;
        /// <summary>
        /// Prefix of module names kept out of the list, matched case-insensitively at the start of
        /// the name by _KeepModuleFunc.
        /// </summary>
        const string LogViewerModuleName = "Daltemex.Log.Viewer.Module.";

        public BackboneConnection Connection
        {
            get { return _Connection; }
            // Order matters: the list is emptied before the field changes, then reloaded through
            // OnConnectionChanged from the new connection.
            set
            {
                OnConnectionChanging(value);
                _Connection = value;
                OnConnectionChanged(value);
            }
        }
        
        /// <summary>
        /// Set once the installed folder is found; the ItemsChanged handler reads its Items afresh
        /// each time it fires.
        /// </summary>
        BackboneDataFolder _InstalledFolder = null;
        /// <summary>
        /// Taken from the sender in the GridLoaded handler and null until then, so selection
        /// changes before the grid loads skip binding.
        /// </summary>
        StandardGridControl _StandardGrid;
        /// <summary>
        /// Turns a selected module into its DataItemPermissions; created before InitializeComponent
        /// runs.
        /// </summary>
        private GetPermissionsConverter permConverter;

        public bool IsGridSelectionActive
        {
            get
            {
                if (_StandardGrid != null && _StandardGrid.SelectedItems.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Returns null rather than an empty list when nothing is selected, so callers must test
        /// for null.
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
        public IList SelectedModules
        {
            get
            {
                if (_ListBoxModules != null && _ListBoxModules.SelectedItems.Count > 0)
                {
                    return _ListBoxModules.SelectedItems;
                }
                return null;
            }
        }
        /// <summary>
        /// Bound source of the module list box; only Clear and Add are applied to it, so bindings
        /// keep the same instance.
        /// </summary>
        ObservableCollection<BackboneDataItem> _StudioModulesList = new ObservableCollection<BackboneDataItem>();
        public ObservableCollection<BackboneDataItem> StudioModulesList
        {
            get { return _StudioModulesList; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PermissionPanelModules()
        {
            permConverter = new GetPermissionsConverter();
            InitializeComponent();
            // Re-localises the permission column headers whenever the UI culture changes.
            CultureManager.UICultureChanged += new EventHandler(CultureManager_UICultureChanged);
        }

        private void CultureManager_UICultureChanged(object sender, EventArgs e)
        {
            // Each pair maps a PermissionType member to its display text in the current culture.
            List<KeyValuePair<Enum, string>> perTypes = Infralution.Localization.Wpf.ResourceEnumConverter.GetValues(typeof(PermissionType));
            if (perTypes != null)
            {
                if (_StandardGrid != null)
                {
                    foreach (DataGridColumn column in _StandardGrid.Columns)
                    {
                        foreach (KeyValuePair<Enum, string> permType in perTypes)
                        {
                            // Permission columns keep the enum member name in HeaderStringFormat
                            // as a stable key; e.g. a column whose HeaderStringFormat equals a
                            // member's name gets that member's localized text as header, while
                            // unmatched columns keep their header.
                            if (permType.Key.ToString().Equals(column.HeaderStringFormat))
                            {
                                column.Header = permType.Value;
                                break;
                            }
                        }
                    }
                }
            }
             
        }



        /// <summary>
        /// Get the list of modules in the Installed folder
        /// </summary>
        void GetModuleDataItems()
        {
            // An unresolved pointer is not treated as an error: loading is handed to
            // installedFolderPointer_PointerResolved.
            BackboneDataPointer installedFolderPointer = Connection.ResolvePointer("||System|Installed");
            if (installedFolderPointer.IsValid)
            {
                _InstalledFolder = Connection.GetFolder(installedFolderPointer);
            }
            else
            {
                installedFolderPointer.PointerResolved += installedFolderPointer_PointerResolved;
                return;
            }
            if (_InstalledFolder != null)
            {
                // An empty folder is treated as not yet filled, and the list is built later by
                // _InstalledFolder_ItemsChanged.
                if (_InstalledFolder.Items.Count == 0)
                {
                    _InstalledFolder.ItemsChanged += _InstalledFolder_ItemsChanged;
                    return;
                }
                // Unlike the ItemsChanged path, this loop applies only the name filter, with no
                // ViewPermission check, and leaves the list box selection as it is.
                foreach (BackboneDataItem DataItem in _InstalledFolder.Items)
                {
                    if (_KeepModuleFunc(DataItem))
                    {
                        _StudioModulesList.Add(DataItem);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps an item only if it and its name are non-null and the name does not begin with
        /// LogViewerModuleName; e.g. a name starting with that prefix in lower case is still
        /// dropped.
        /// </summary>
        private Func<BackboneDataItem, bool> _KeepModuleFunc = (module) =>
                module != null
                && module.Name != null
                && !module.Name.StartsWith(LogViewerModuleName, StringComparison.OrdinalIgnoreCase);

        void OnConnectionChanged(BackboneConnection connection)
        {
            GetModuleDataItems();
        }

        void OnConnectionChanging(BackboneConnection connection)
        {
            if (_StudioModulesList.Count > 0)
            {
                _StudioModulesList.Clear();
            }
        }

        /// <summary>
        /// Applies the same three-way binding as _ListBoxModules_SelectionChanged, so a selection
        /// made before the grid existed is shown once it loads.
        /// </summary>
        private void PermisionGridControl_GridLoaded(object sender, RoutedEventArgs e)
        {
            DataItemPermissions dip;
            _StandardGrid = sender as StandardGridControl;
            // Several modules selected: the grid shows one placeholder row with Read,
            // ViewPermission and ChangeMetadata cleared instead of any merged permissions.
            if (_StandardGrid != null && _ListBoxModules.SelectedItems.Count > 1)
            {
                dip = new DataItemPermissions();
                IdentityAccessHolder IAH = new IdentityAccessHolder(PermissionManager.PlaceHolderNotAvailable);
                IAH.Permission.Read = false;
                IAH.Permission.ViewPermission = false;
                IAH.Permission.ChangeMetadata = false;
                dip.PermissionList.Add(IAH);

                _StandardGrid.Binding = dip.PermissionList;
                _StandardGrid.DataContext = dip.PermissionList;
            }
            else if (_ListBoxModules.SelectedItem == null && _StandardGrid != null)
            {
                dip = new DataItemPermissions();
                IdentityAccessHolder IAH = new IdentityAccessHolder(PermissionManager.PlaceHolderNoItemSelected);
                IAH.Permission.Read = false;
                IAH.Permission.ViewPermission = false;
                IAH.Permission.ChangeMetadata = false;
                dip.PermissionList.Add(IAH);

                _StandardGrid.Binding = dip.PermissionList;
                _StandardGrid.DataContext = dip.PermissionList;
            }
            else
            {
                // One module selected: the converter builds the permissions; DataContext is the
                // whole DataItemPermissions here but only the list in the placeholder cases.
                DataItemPermissions dataItemPer = null;
                if (_ListBoxModules.SelectedItem != null)
                {
                    dataItemPer = permConverter.Convert(_ListBoxModules.SelectedItem, typeof(DataItemPermissions), null, null) as DataItemPermissions;
                }
                if (dataItemPer != null)
                {
                    _StandardGrid.Binding = dataItemPer.PermissionList;
                    _StandardGrid.DataContext = dataItemPer;
                }
            }
        }

        private void PermisionGridControl_GridMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            StandardGridControl grid = sender as StandardGridControl;
            // A double-click with no selected row is swallowed; otherwise the shared Properties
            // command runs with no parameter or target.
            if (grid.SelectedItems == null || grid.SelectedItems.Count == 0)
            {
                e.Handled = true;
                return;
            }
            ModuleCommands.Properties.Execute(null, null);
        }

        /// <summary>
        /// Builds a fresh context menu on every right-button press, in the preview phase before the
        /// grid shows it.
        /// </summary>
        private void PermisionGridControl_GridPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            (sender as StandardGridControl).ContextMenu = PermissionCommon.CreateRightClickContentMenu();
        }

        private void PermisionGridControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Delete and Ctrl+C are intercepted, and only while focus is on a grid cell or a
            // DataGrid, so these keys act normally elsewhere.
            if (e.Key == Key.Delete || (
                (Keyboard.Modifiers == ModifierKeys.Control) && e.Key == Key.C))
            {
                if ((Keyboard.FocusedElement is DataGridCell) || (Keyboard.FocusedElement is System.Windows.Controls.DataGrid))
                {
                    if (e.Key == Key.Delete)
                    {
                        ApplicationCommands.Delete.Execute(null, null);
                        // Delete is marked handled so the DataGrid does not run its own delete as
                        // well; Ctrl+C is left unhandled.
                        e.Handled = true;
                    }
                    if ((Keyboard.Modifiers == ModifierKeys.Control) && e.Key == Key.C)
                    {
                        // The grid that raised the key event is passed as the command target.
                        ModuleCommands.Copy.Execute(null, sender as Control);
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds the whole list on each change, keeping only items the connection grants
        /// ViewPermission on that also pass the name filter, then selects the first entry so
        /// SelectionChanged rebinds the grid.
        /// </summary>
        void _InstalledFolder_ItemsChanged(object sender, EventArgs e)
        {
            _StudioModulesList.Clear();
            foreach (BackboneDataItem item in _InstalledFolder.Items)
            {
                if (Connection.HasAccess(item.Pointer, AccessAttributes.ViewPermission)
                    && _KeepModuleFunc(item))
                {
                    _StudioModulesList.Add(item);
                }
            }
            _ListBoxModules.SelectedIndex = 0;
        }
        

        private void _ListBoxModules_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            DataItemPermissions dip;
            if (_StandardGrid != null && _ListBoxModules.SelectedItems.Count > 1)
            {
                dip = new DataItemPermissions();
                IdentityAccessHolder IAH = new IdentityAccessHolder(PermissionManager.PlaceHolderNotAvailable);
                IAH.Permission.Read = false;
                IAH.Permission.ViewPermission = false;
                IAH.Permission.ChangeMetadata = false;
                dip.PermissionList.Add(IAH);

                _StandardGrid.Binding = dip.PermissionList;
                _StandardGrid.DataContext = dip.PermissionList;
            }
            else if (_ListBoxModules.SelectedItem == null && _StandardGrid != null)
            {
                dip = new DataItemPermissions();
                IdentityAccessHolder IAH = new IdentityAccessHolder(PermissionManager.PlaceHolderNoItemSelected);
                IAH.Permission.Read = false;
                IAH.Permission.ViewPermission = false;
                IAH.Permission.ChangeMetadata = false;
                dip.PermissionList.Add(IAH);

                _StandardGrid.Binding = dip.PermissionList;
                _StandardGrid.DataContext = dip.PermissionList;
            }
            else
            {
                // The converter is called directly instead of through a binding, with null
                // parameter and culture.
                dip = permConverter.Convert(_ListBoxModules.SelectedItem, typeof(DataItemPermissions), null, null) as DataItemPermissions;
                if (dip != null && _StandardGrid != null)
                {
                    _StandardGrid.Binding = dip.PermissionList;
                    _StandardGrid.DataContext = dip;
                }
                BackboneDataItem item = _ListBoxModules.SelectedItem as BackboneDataItem;
                if (item != null)
                {
                    // Asks the connection for the full permission set of the module by pointer and
                    // GUID, after the grid is bound to the converter's result.
                    _Connection.RequestAllPermissions(item.Pointer, item.Pointer.Guid);
                }
            }
        }


        /// <summary>
        /// Deferred half of GetModuleDataItems: runs once the installed folder path resolves and
        /// follows the same empty-or-load split, but also selects the first module after loading.
        /// </summary>
        private void installedFolderPointer_PointerResolved(object sender, PointerResolvedEventArgs e)
        {
            BackboneDataPointer installedFolderPointer = sender as BackboneDataPointer;
            if (installedFolderPointer != null && installedFolderPointer.IsValid)
            {
                _InstalledFolder = Connection.GetFolder(installedFolderPointer);
                if (_InstalledFolder != null)
                {
                    if (_InstalledFolder.Items.Count == 0)
                        // subscribe to add/delete events
                    {
                        _InstalledFolder.ItemsChanged += _InstalledFolder_ItemsChanged;
                    }
                    else
                    {
                        foreach (BackboneDataItem DataItem in _InstalledFolder.Items)
                        {
                            if (_KeepModuleFunc(DataItem))
                            {
                                _StudioModulesList.Add(DataItem);
                            }
                        }
                        _ListBoxModules.SelectedIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Writes one line of visible column headers, then one line per selected row,
        /// tab-separated, to the clipboard.
        /// </summary>
        public void CopySelectedItemsToCliboard()
        {
            SortableObservableCollection<DataGridColumn> sortedColumn = new SortableObservableCollection<DataGridColumn>(_StandardGrid.Columns);
            IComparer<DataGridColumn> compare = new Daltemex.Controls.SortDataGridColumnClass<DataGridColumn>();
            // Sorted with SortDataGridColumnClass so the copied column order follows that comparer
            // and not the order of the Columns collection.
            sortedColumn.Sort(compare);
            StringBuilder copyContent = new StringBuilder();
            foreach (DataGridColumn column in sortedColumn)
            {
                if (column.Visibility == Visibility.Visible)
                {
                    // The header line uses the displayed, possibly localized, header text, while
                    // row values are looked up by the invariant name.
                    String headerName = column.Header.ToString();
                    
                    if (copyContent.Length == 0)
                    {
                        copyContent.Append(headerName);
                    }
                    else
                    {
                        copyContent.Append("\t" + headerName);
                    }
                }
            }
            copyContent.AppendLine();
            foreach (Object item in this.SelectedGridItems)
            {
                Boolean firstElement = true;

                // Rows are cast to IdentityAccessHolder; the first visible column of each row
                // emits the row's Name, whatever that column shows.
                IdentityAccessHolder itemx = (item as IdentityAccessHolder);
                foreach (DataGridColumn column in sortedColumn)
                {
                    if (column.Visibility == Visibility.Visible)
                    {
                        String headerName = GetInvariantHeaderName(column);
                        object ColumnData = GetColumnData(itemx, headerName);
                        if (firstElement)
                        {
                            copyContent.Append(itemx.Name);
                            firstElement = false;
                        }
                        else
                        {
                            copyContent.Append("\t" + ColumnData);
                        }
                    }
                }
                copyContent.AppendLine();
            }

            // Any exception from setting the clipboard is caught and discarded, so a failed copy
            // gives the user no message.
            try
            {
                Clipboard.SetText(copyContent.ToString());
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Returns the culture-invariant header text for a permission column, taken from the enum
        /// name held in HeaderStringFormat. Other columns return their displayed header. The other
        /// permission panels copy their rows through it too.
        /// </summary>
        internal static string GetInvariantHeaderName(DataGridColumn column)
        {
            // Both checks are needed because Enum.Parse throws on a string that is no member, such
            // as an empty or custom HeaderStringFormat, so such columns fall back to
            // Header.ToString().
            if (!string.IsNullOrEmpty(column.HeaderStringFormat) && Enum.IsDefined(typeof(PermissionType), column.HeaderStringFormat))
            {
                object value = Enum.Parse(typeof(PermissionType), column.HeaderStringFormat);
                // Converting with the invariant culture yields the same text under any UI culture,
                // which is what GetColumnData compares against.
                return TypeDescriptor.GetConverter(typeof(PermissionType)).ConvertToString(null, CultureInfo.InvariantCulture, value);
            }
            return column.Header.ToString();
        }

        /// <summary>
        /// Matches on the culture-invariant header text, so a column whose header does not equal
        /// one of these strings copies as an empty string. Calling .Value assumes the rights are set.
        /// </summary>
        private Object GetColumnData(IdentityAccessHolder _item, string _column)
        {
            // E.g. a column whose invariant header is "Write" yields the Write right as "True" or
            // "False"; "None" is converted directly without .Value.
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
            else
            {
                return string.Empty;
            }

        }
    }
}
