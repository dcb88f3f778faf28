 /*
  * A WPF dialog that searches for data items in one of two modes and lists the results in one of
  * two grids that share _itemsFoundCollection. The constructor picks the mode once: full-text
  * search over data sheets, or a reference search sent to the connection. In reference mode,
  * GoFindIt sends the request and results arrive one at a time through LocatorReferenceResolved
  * into FindItemReferenceFound. That handler filters each result, adds it, and starts a chain of
  * pointer resolutions that fill in default icons and then real thumbnails. In sheet mode,
  * GoFindIt calls FindText on each sheet and fills the collection in one pass. Closing removes the
  * event subscriptions and saves the window size through _bachelorModeService.
  */
 using System;
 using System.Collections.Generic;
 using System.Collections.ObjectModel;
 using System.Collections.Specialized;
 using System.ComponentModel;
 using System.Linq;
 using System.Windows;
 using System.Windows.Controls;
 using System.Windows.Input;
 using DevComponents.WpfDock;
 using Daltemex.BackboneShared;
 using Daltemex.Controls.Commands;
 using Daltemex.Controls.Dialogs.Properties;
 using Daltemex.Controls.StandardGrid;
 using Daltemex.Data;
 using Daltemex.Moxie.ImageResources;

 namespace Daltemex.Controls.Dialogs
 {
    /// <summary>
    /// Interaction logic for ItemFindDialog.xaml
    /// </summary>
    public partial class ItemFindDialog : System.Windows.Window
    {
        /// <summary>
        /// Raised on a double-click in the sheet grid when a row is selected. It carries no data,
        /// so listeners read SelectedCellFullpath for the chosen cell.
        /// </summary>
        public event EventHandler CellSelectedEvent;

        /// <summary>
        /// The results list bound to whichever grid is set up. GoFindIt clears it at the start of
        /// every search, and thumbnail updates walk it to find matching rows.
        /// </summary>
        public ObservableCollection<ReferenceItem> _itemsFoundCollection;
        BachelorModeService _bachelorModeService;
        DelegateCommand<object> _commandCopyLocation;
        DelegateCommand<object> _commandOpen;
        DelegateCommand<object> _commandRelationshipsDialog;
        DelegateCommand<object> _commandCopyFoundItems;
        private BackboneConnection _connection;
        /// <summary>
        /// Holds upper-cased extensions with the "*." prefix removed. While it is empty,
        /// ExtensionPassesFilter lets every result through.
        /// </summary>
        StringCollection _MetaDataFilters;
        private Guid _rootFolderGuid;
        private BackboneDataFolder _dataFolder;
        private BackboneDataItem _dataItem;
        private Daltemex.Module.AddInBase _studioModuleReference;
        /// <summary>
        /// Keyed by thumbnail pointer full path, ignoring case. Records each thumbnail item whose
        /// ValueChanged this dialog subscribed to, so each is subscribed once and detached on
        /// close.
        /// </summary>
        private Dictionary<string, BackboneDataItem> _thumbnailReferenceCollection;
        private DataGridColumn _usedByTypeColumn;
        private ReferenceItem _workingLocator;
        /// <summary>
        /// Set only in the constructor. It chooses full-text sheet search (true) or server
        /// reference search (false), and which grid is shown.
        /// </summary>
        private bool _sheetSearch;

        protected void OnCellSelectedEvent()
        {
            if (CellSelectedEvent != null)
            {
                CellSelectedEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Reads the reference grid only and returns an empty string when nothing is selected;
        /// SelectedCellFullpath is the counterpart for the sheet grid.
        /// </summary>
        public string SelectedItemFolder
        {
            get
            {
                return null != _itemsFoundGrid.SelectedItem ?
                    (_itemsFoundGrid.SelectedItem as ReferenceItem).Location : string.Empty;
            }
        }

        public string SelectedItemFullpath
        {
            get
            {
                return null != _itemsFoundGrid.SelectedItem ?
                    (_itemsFoundGrid.SelectedItem as ReferenceItem).Locator : string.Empty;
            }
        }

        public string SelectedItemName
        {
            get
            {
                return null != _itemsFoundGrid.SelectedItem ?
                    (_itemsFoundGrid.SelectedItem as ReferenceItem).Name : string.Empty;
            }
        }

        /// <summary>
        /// The only selection property that reads the sheet grid; listeners of CellSelectedEvent
        /// use it.
        /// </summary>
        public string SelectedCellFullpath
        {
            get
            {
                return null != _itemsFoundGridSheet.SelectedItem ?
                    (_itemsFoundGridSheet.SelectedItem as ReferenceItem).Locator : string.Empty;
            }
        }
        
        /// <summary>
        /// A non-null dataItem takes precedence over rootFolder; with neither, the search covers
        /// the default root. When isSelectable is true, the OK button is shown and, in reference
        /// mode, a double-click confirms the dialog. A non-empty value is placed in the search box
        /// and searched at once, after every grid and event subscription is in place.
        /// </summary>
        public ItemFindDialog(BackboneConnection connection, Daltemex.Module.AddInBase studioModuleReference, BackboneDataFolder rootFolder, BackboneDataItem dataItem, string value, bool isSelectable)
        {
            InitializeComponent();
            _MetaDataFilters = new System.Collections.Specialized.StringCollection();
            // Hidden until the mode is known; the visibility of both grids is set again once
            // _sheetSearch is decided.
            _itemsFoundGridSheet.Visibility = System.Windows.Visibility.Hidden;
            if (dataItem != null)
            {
                // Searching a single item always uses sheet mode, and GoFindIt then searches only
                // that item's sheet.
                _sheetSearch = true;
                _dataItem = dataItem;               
                _searchIn.Text = dataItem.Pointer.FullPath;
            }
            else if (rootFolder != null)
            {
                _dataFolder = rootFolder;
                _searchIn.Text = rootFolder.Pointer.FullPath;
                _rootFolderGuid = rootFolder.Pointer.Guid;
                // A folder uses sheet mode when its path equals the data pipe, local or sources
                // path, or starts with the workspaces prefix and ends with the draft-sheet suffix,
                // or ends with the release-sheet suffix. Any other folder uses reference search
                // scoped by _rootFolderGuid.
                _sheetSearch = (_dataFolder.Pointer.FullPath.Equals(Daltemex.Controls.Dialogs.Properties.Resources.DataPipePath))
                    || _dataFolder.Pointer.FullPath.Equals(Daltemex.Controls.Dialogs.Properties.Resources.LocalPath)
                    || ((_dataFolder.Pointer.FullPath.StartsWith(Daltemex.Controls.Dialogs.Properties.Resources.WorkspacesInitialPath))
                        && (_dataFolder.Pointer.FullPath.EndsWith(Daltemex.Controls.Dialogs.Properties.Resources.DraftSheetEndPath)))
                    || ((_dataFolder.Pointer.FullPath.EndsWith(Daltemex.Controls.Dialogs.Properties.Resources.ReleaseSheetEndPath)))
                    || _dataFolder.Pointer.FullPath.Equals(Daltemex.Controls.Dialogs.Properties.Resources.SourcesPath);
            }
            else
            {
                _searchIn.Text = "||Data";
                // With no folder given, Guid.Empty is what RequestSearchForItemReferences receives
                // as the search root.
                _rootFolderGuid = Guid.Empty;
            }
            _itemsFoundGridSheet.Visibility = _sheetSearch ? Visibility.Visible : Visibility.Hidden;
            _itemsFoundGrid.Visibility = _sheetSearch ? Visibility.Hidden : Visibility.Visible;
            _studioModuleReference = studioModuleReference;
            _connection = connection;
            // Settings are stored under the "ItemFindDialog" key; only width and height are read
            // and written.
            _bachelorModeService = new BachelorModeService(connection.LocalServer, "ItemFindDialog");
            if (!string.IsNullOrEmpty(value))
            {
                _locatorToFind.Text = value;
            }
            _itemsFoundCollection = new ObservableCollection<ReferenceItem>();
            _locatorToFind.Focus();
            if (_sheetSearch)
            {
                StepUpResultSheetGrid();
            }
            else
            {
                StepUpResultGrid(isSelectable);
            }
            // Uses a case-insensitive comparer, so thumbnail paths that differ only in case share
            // one subscription.
            if (_thumbnailReferenceCollection == null)
            {
                _thumbnailReferenceCollection = new Dictionary<string, BackboneDataItem>(StringComparer.OrdinalIgnoreCase);
            }
            // Must come before the GoFindIt call below so results raised during that request reach
            // FindItemReferenceFound. FindItemClosing removes it again.
            _connection.LocatorReferenceResolved += new EventHandler<TelvidorLocatorReferenceArgs>(FindItemReferenceFound);
            if (isSelectable)
            {
                _btnOk.Visibility = Visibility.Visible;
            }
            if (!string.IsNullOrEmpty(value))
            {
                GoFindIt();
            }
        }
        /// <summary>
        /// Splits on ';' and '|' and keeps the text after the first "*." in each segment,
        /// upper-cased and without duplicates. For example, "Images|*.png;*.JPG" gives "Images",
        /// "*.png" and "*.JPG", which add "PNG" and "JPG"; "Images" has no "*." and is ignored.
        /// </summary>
        public void AddNewFileFilter(string filters)
        {
            if (!string.IsNullOrEmpty(filters))
            {
                string [] filter = new string [20];
                filter = filters.Split(';', '|');
                foreach (string f in filter)
                {
                    if (0 <= f.IndexOf("*."))
                    {                       
                        string e = f.Substring(f.IndexOf("*.") + 2);
                        if (e.Equals("*"))
                        {
                            // A "*.*" segment ends processing at once. Extensions added from
                            // earlier segments stay, and later segments are never read.
                            return;
                        }
                        e = e.ToUpper();
                        if (!_MetaDataFilters.Contains(e))
                        {
                            _MetaDataFilters.Add(e);
                        }                        
                    }                  
                }                
            }
        }

        public int GetUserSavedSetting(string setting, int defaultValue)
        {
            return _bachelorModeService.GetValue(setting, defaultValue);
        }
        /// <summary>
        /// The commands exist only after CreateContentMenu has run, so each one is null-checked.
        /// This is called when the context menu opens, so each item's enabled state is re-evaluated
        /// against the current grid.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            if (_commandOpen != null)
            {
                _commandOpen.RaiseCanExecuteChanged();
            }
            if (_commandCopyLocation != null)
            {
                _commandCopyLocation.RaiseCanExecuteChanged();
            }
            if (_commandRelationshipsDialog != null)
            {
                _commandRelationshipsDialog.RaiseCanExecuteChanged();
            }
            if (_commandCopyFoundItems != null)
            {
                _commandCopyFoundItems.RaiseCanExecuteChanged();
            }
        }
        public void SaveUserSetting(string item, int value)
        {
            _bachelorModeService.SetValue(item, value);
        }
        void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult requires the window to have been opened with ShowDialog; Close
            // then ends the dialog.
            DialogResult = false;
            Close();
        }
        /// <summary>
        /// Detaches ThumbnailItemChanged from every tracked thumbnail item and empties the map, so
        /// later file changes no longer update this dialog's rows.
        /// </summary>
        void ClearUpThumbnailSubscriptions()
        {
            if (_thumbnailReferenceCollection != null)
            {
                foreach (BackboneDataItem dataItem in _thumbnailReferenceCollection.Values)
                {
                    dataItem.ValueChanged -= ThumbnailItemChanged;
                }
                _thumbnailReferenceCollection.Clear();
            }
        }
        /// <summary>
        /// Attached to the Open menu item's Click, so choosing Open also closes the dialog.
        /// </summary>
        void CloseDialogClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
        void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            RaiseCanExecuteChanged();
        }
        /// <summary>
        /// Creates the four commands and stores them in fields that RaiseCanExecuteChanged uses;
        /// each call replaces them. Every menu item receives the grid as its CommandParameter.
        /// </summary>
        private ContextMenu CreateContentMenu(StandardGridControl grid)
        {
            _commandOpen = GridControlHelper.NewCommandOpen(_studioModuleReference) as DelegateCommand<object>;
            _commandCopyLocation = GridControlHelper.NewCopyLocationCommand(_studioModuleReference) as DelegateCommand<object>;
            _commandRelationshipsDialog = GridControlHelper.NewRealtionsShipsDialogCommand(Application.Current.MainWindow, _connection, _studioModuleReference) as DelegateCommand<object>;
            _commandCopyFoundItems = GridControlHelper.NewCopyFoundItemsCommand(_studioModuleReference) as DelegateCommand<object>;

            ContextMenu ctxMenu = new ContextMenu();
            MenuItem openMenuItem = new MenuItem();
            openMenuItem.Header = Daltemex.Controls.Dialogs.Properties.Resources.MenuOpen;
            openMenuItem.Command = _commandOpen;
            openMenuItem.CommandParameter = grid;
            Image openImage = new Image();
            openImage.Height = 16;
            openImage.SnapsToDevicePixels = true;
            openImage.Source = ImageDpiHelper.GetImageResourse("Common/HeaderToolbar/Open_Small");
            openMenuItem.Icon = openImage;
            ctxMenu.Items.Add(openMenuItem);
            // Besides running _commandOpen, this item closes the dialog.
            openMenuItem.Click += CloseDialogClick;
            MenuItem copyMenuItem = new MenuItem();
            copyMenuItem.Header = Daltemex.Controls.Dialogs.Properties.Resources.MenuCopy;
            copyMenuItem.Command = _commandCopyFoundItems;
            copyMenuItem.CommandParameter = grid;
            Image copyImage = new Image();
            copyImage.SnapsToDevicePixels = true;
            copyImage.Height = 16;
            copyImage.Source = ImageDpiHelper.GetImageResourse("Common/Edit/Copy_Small");
            copyMenuItem.Icon = copyImage;
            ctxMenu.Items.Add(copyMenuItem);

            MenuItem copyLocationMenuItem = new MenuItem();
            copyLocationMenuItem.Header = Daltemex.Controls.Dialogs.Properties.Resources.MenuCopyLocation;
            copyLocationMenuItem.Command = _commandCopyLocation;
            copyLocationMenuItem.CommandParameter = grid;
            ctxMenu.Items.Add(copyLocationMenuItem);

            ctxMenu.Items.Add(new Separator());

            MenuItem relationshipsMenuItem = new MenuItem();
            relationshipsMenuItem.Header = Daltemex.Controls.Dialogs.Properties.Resources.MenuRelationshipInNewWindow;
            relationshipsMenuItem.Command = _commandRelationshipsDialog;
            relationshipsMenuItem.CommandParameter = grid;
            Image realtionshipImage = new Image();
            realtionshipImage.Height = 16;
            realtionshipImage.SnapsToDevicePixels = true;
            realtionshipImage.Source = ImageDpiHelper.GetImageResourse("Modules/Datamanager/Misc/Relationship_Small");
            relationshipsMenuItem.Icon = realtionshipImage;
            ctxMenu.Items.Add(relationshipsMenuItem);
            return ctxMenu;
        }
        /// <summary>
        /// An empty filter set accepts everything, including a null extension. Otherwise the match
        /// ignores case: with filters {"PNG"}, "png" passes and "" fails.
        /// </summary>
        bool ExtensionPassesFilter(string extension)
        {
            if (_MetaDataFilters.Count == 0)
            {
                return true;
            }
            if (!string.IsNullOrEmpty(extension))
            {
                return _MetaDataFilters.Contains(extension.ToUpper());
            }            
            return false;
        }
        /// <summary>
        /// Runs when the window is closing. It detaches from the connection and from both grids;
        /// removing a handler that was never attached does nothing. It then drops the thumbnail
        /// subscriptions and saves the size.
        /// </summary>
        private void FindItemClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _connection.LocatorReferenceResolved -= FindItemReferenceFound;
            _itemsFoundGrid.MouseDoubleClick -= ItemsFoundGrid_MouseDoubleClick;
            _itemsFoundGrid.GridSorting -= ItemsFoundGrid_GridSorting;
            _itemsFoundGridSheet.MouseDoubleClick -= ItemsFoundGrid_MouseDoubleClick;
            _itemsFoundGridSheet.GridSorting -= ItemsFoundGrid_GridSorting;
            ClearUpThumbnailSubscriptions();
            SaveUserPreferredSizes();
        }
        /// <summary>
        /// Called once for each search result from the connection. It skips locators already
        /// listed, using a case-sensitive comparison, as well as null results and results the user
        /// may not view. It then applies the extension filter, adds the item and starts thumbnail
        /// resolution.
        /// </summary>
        private void FindItemReferenceFound(object sender, TelvidorLocatorReferenceArgs e)
        {
            if (_itemsFoundCollection != null)
            {
                if (!_itemsFoundCollection.Any(r => string.Compare(r.Locator, e.ReferenceItemFullPath) == 0))
                {
                    ReferenceItem reference = GridControlHelper.BuildReferenceItem(e, true);
                    if ((reference != null) && (!reference.ViewPermissionDenied))
                    {
                        // Items without an extension are filtered by their type name, so a filter
                        // set must contain the upper-cased type name for them to pass.
                        if (ExtensionPassesFilter(string.IsNullOrEmpty(reference.Extension) ?
                            reference.LocatorTypeName : reference.Extension))
                        {
                            _itemsFoundCollection.Add(reference);
                            ResolveReferenceItemForThumbnail(reference);
                            // Fires only while the grid holds exactly one item, so the first
                            // result is auto-selected and later results leave the selection alone.
                            if ((_itemsFoundGrid != null) && (_itemsFoundGrid.Items.Count == 1))
                            {
                                _itemsFoundGrid.SelectedItem = _itemsFoundGrid.Items[0];
                            }
                        }                       
                    }
                    // Reached only after a new result has been handled. The failure text appears
                    // when every result so far was rejected; a search with no results at all never
                    // reaches here.
                    if (_itemsFoundCollection.Count == 0)
                    {
                        SetupGridInitializingText(_itemsFoundGrid, Daltemex.Controls.Dialogs.Properties.Resources.FailedToFindItem);
                    }
                }
            }
        }
        void FindItem_Click(object sender, RoutedEventArgs e)
        {
            GoFindIt();
        }
        /// <summary>
        /// Sets a default icon first, chosen from the data type and extension and matched by the
        /// item's own path. If the metadata has a "Thumbnail" entry, it then resolves that
        /// thumbnail, which can later replace the icon.
        /// </summary>
        private void GetThumbnailImageForBackboneDataItem(BackboneDataItem dataItem)
        {
            string extension = string.Empty;
            if (dataItem.SystemMetadata != null)
            {
                extension = GridControlHelper.GetExtension(dataItem.SystemMetadata);
            }
            string defaultImagePath = GridControlHelper.FindImageForBackboneDataType(dataItem.DataType.Id, extension, "Small");
            if (!string.IsNullOrEmpty(defaultImagePath))
            {
                UpdateItemsUsingThumbnail(dataItem.Pointer.FullPath, defaultImagePath, true);
            }
            if ((dataItem.SystemMetadata != null) && (dataItem.SystemMetadata.ContainsKey("Thumbnail")))
            {
                ResolveThumbnailLocator(dataItem);
            }
        }
        /// <summary>
        /// Falls back to 600 by 500 when no size has been saved.
        /// </summary>
        void GetUserPreferedSettings()
        {
            Width = GetUserSavedSetting("width", 600);
            Height = GetUserSavedSetting("height", 500);
        }
        /// <summary>
        /// Sheet mode runs the whole search at once on this thread. Reference mode only sends a
        /// request, and the rows arrive later through FindItemReferenceFound. Both modes clear the
        /// previous results first; nothing is searched without a connection.
        /// </summary>
        void GoFindIt()
        {
            if (_connection != null)
            {
                _itemsFoundCollection.Clear();
                if (_sheetSearch)
                {
                    // An empty string clears any earlier message, such as the not-found text,
                    // before the new results appear.
                    SetupGridInitializingText(_itemsFoundGridSheet, string.Empty);
                    List<CellLocatorDetail> lsFullText = new List<CellLocatorDetail>();
                    if (_dataItem != null)
                    {
                        // In sheet mode, a given data item is searched on its own and _dataFolder
                        // is never consulted.
                        BackboneDataSheet sheet = _dataItem.Value as BackboneDataSheet;
                        lsFullText.AddRange(sheet.FindText(_locatorToFind.Text));
                    } else if(_dataFolder.Pointer.FullPath.Equals(Daltemex.Controls.Dialogs.Properties.Resources.SourcesPath))
                    {
                        // The sources folder needs at least two child folders, and only the direct
                        // items of the first two are searched.
                        BackboneDataFolder firstChildFolder = _dataFolder.Children[0];
                        BackboneDataFolder secondChildFolder = _dataFolder.Children[1];
                        foreach (BackboneDataItem bdItem in firstChildFolder.Items)
                        {
                            BackboneDataSheet sheet = bdItem.Value as BackboneDataSheet;
                            lsFullText.AddRange(sheet.FindText(_locatorToFind.Text));
                        }
                        foreach (BackboneDataItem bdItem in secondChildFolder.Items)
                        {
                            BackboneDataSheet sheet = bdItem.Value as BackboneDataSheet;
                            lsFullText.AddRange(sheet.FindText(_locatorToFind.Text));
                        }
                    }
                    else
                    {
                        // Only the folder's direct items are searched; subfolders are not visited.
                        foreach (BackboneDataItem bdItem in _dataFolder.Items)
                        {
                            BackboneDataSheet sheet = bdItem.Value as BackboneDataSheet;
                            lsFullText.AddRange(sheet.FindText(_locatorToFind.Text));
                        }
                    }
                    // Unlike reference results, sheet matches are neither filtered by extension
                    // nor checked for duplicates, and no thumbnails are resolved for them.
                    foreach (CellLocatorDetail cld in lsFullText)
                    {
                        ReferenceItem reference = GridControlHelper.BuildReferenceItemSearch(cld);
                        _itemsFoundCollection.Add(reference);
                    }
                    if ((_itemsFoundGridSheet != null) && (_itemsFoundGridSheet.Items.Count == 1))
                    {
                        _itemsFoundGridSheet.SelectedItem = _itemsFoundGridSheet.Items[0];
                    }
                }
                else
                {
                    SetupGridInitializingText(_itemsFoundGrid, string.Empty);
                    // Results come back through LocatorReferenceResolved, which the constructor
                    // subscribed to FindItemReferenceFound.
                    _connection.RequestSearchForItemReferences(_rootFolderGuid, _locatorToFind.Text);
                }
            }
        }
        /// <summary>
        /// Cycles the clicked column between ascending and descending: no direction or descending
        /// becomes ascending, and ascending becomes descending. DoManualSort then sorts the grid,
        /// and Handled stops the grid's built-in sort.
        /// </summary>
        private void ItemsFoundGrid_GridSorting(object sender, DataGridSortingEventArgs e)
        {
            StandardGridControl grid = sender as StandardGridControl;
            if (e.Column.SortDirection == null ||
                e.Column.SortDirection == ListSortDirection.Descending)
            {
                e.Column.SortDirection = ListSortDirection.Ascending;
            }
            else
            {
                e.Column.SortDirection = ListSortDirection.Descending;
            }
            GridControlHelper.DoManualSort(grid);
            e.Handled = true;
        }

        /// <summary>
        /// Same toggle as ItemsFoundGrid_GridSorting, attached to the sheet grid.
        /// </summary>
        private void ItemsFoundSheetGrid_GridSorting(object sender, DataGridSortingEventArgs e)
        {
            StandardGridControl grid = sender as StandardGridControl;
            if (e.Column.SortDirection == null ||
                e.Column.SortDirection == ListSortDirection.Descending)
            {
                e.Column.SortDirection = ListSortDirection.Ascending;
            }
            else
            {
                e.Column.SortDirection = ListSortDirection.Descending;
            }
            GridControlHelper.DoManualSort(grid);
            e.Handled = true;
        }

        /// <summary>
        /// Attached only when the dialog is selectable. With a row selected, it sets DialogResult
        /// to true, which closes a dialog shown with ShowDialog.
        /// </summary>
        void ItemsFoundGrid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (_itemsFoundGrid.SelectedItem != null)
            {
                DialogResult = true;
            }
        }

        /// <summary>
        /// Does not close the dialog; it raises CellSelectedEvent so the caller can act on
        /// SelectedCellFullpath.
        /// </summary>
        void ItemsFoundSheetGrid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (_itemsFoundGridSheet.SelectedItem != null)
            {
                OnCellSelectedEvent();
            }
        }

        /// <summary>
        /// If the connection returns a data item for the pointer, its icon and thumbnail are worked
        /// out. Otherwise a gallery image is applied to the rows that match the pointer's path.
        /// </summary>
        void LocatorDataItemAvailable(BackboneDataPointer pointer)
        {
            BackboneDataItem dataItem = _connection[pointer] as BackboneDataItem;
            if (dataItem != null)
            {
                GetThumbnailImageForBackboneDataItem(dataItem);
            }
            else
            {
                string imagePath = "Modules/PlaylistBuilder/Insert/Gallery_Medium";
                UpdateItemsUsingThumbnail(pointer.FullPath, imagePath, false);
            }
        }
        void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
        /// <summary>
        /// Each subscription is used once: the handler detaches itself before doing anything else.
        /// A failed resolution is dropped, so the row keeps the image it already had.
        /// </summary>
        void ReferenceLocatorPointerResolved(object sender, PointerResolvedEventArgs e)
        {
            BackboneDataPointer pointer = sender as BackboneDataPointer;
            if (pointer != null)
            {
                pointer.PointerResolved -= ReferenceLocatorPointerResolved;
                if (e.Successful)
                {
                    LocatorDataItemAvailable(pointer);
                }
            }
        }
        /// <summary>
        /// Skips missing items and empty locators. A pointer that is already valid is handled at
        /// once; otherwise the work waits for its PointerResolved event.
        /// </summary>
        void ResolveReferenceItemForThumbnail(ReferenceItem refItem)
        {
            if ((refItem != null) && (!refItem.ItemMissing) && (!string.IsNullOrEmpty(refItem.Locator)))
            {
                BackboneDataPointer pointer = _connection.ResolvePointer(refItem.Locator);
                if (pointer.IsValid)
                {
                    LocatorDataItemAvailable(pointer);
                }
                else
                {
                    pointer.PointerResolved += ReferenceLocatorPointerResolved;
                }
            }
        }
        /// <summary>
        /// Reads the "Thumbnail" metadata value and stores it as ThumbnailLocator on the matching
        /// rows before resolving it. UpdateItemsUsingThumbnail later matches thumbnail results
        /// against ThumbnailLocator, so this order matters. A failure while reading is swallowed,
        /// and only a non-empty locator is resolved.
        /// </summary>
        void ResolveThumbnailLocator(BackboneDataItem dataItem)
        {
            if (dataItem.SystemMetadata.ContainsKey("Thumbnail"))
            {
                string thumbnailLocator = string.Empty;
                try
                {
                    thumbnailLocator = 
                            (dataItem.SystemMetadata["Thumbnail"].Value).ToString();
                    UpdateItemsThumbnailLocator(dataItem.Pointer.FullPath, thumbnailLocator);
                }
                catch (Exception)
                {
                }                
                if (!string.IsNullOrEmpty(thumbnailLocator))
                {
                    BackboneDataPointer pointer = _connection.ResolvePointer(thumbnailLocator);
                    if (pointer.IsValid)
                    {
                        ThumbnailDataItemAvailable(pointer);
                    }
                    else
                    {
                        pointer.PointerResolved += ThumbnailPointerResolved;
                    }
                }
            }
        }
        /// <summary>
        /// The casts drop the fraction, so a width of 612.7 is saved as 612.
        /// </summary>
        void SaveUserPreferredSizes()
        {
            SaveUserSetting("width", (int)Width);
            SaveUserSetting("height", (int)Height);
        }
        /// <summary>
        /// Puts the grid into custom initial-text mode and sets the message; an empty message
        /// clears it.
        /// </summary>
        private void SetupGridInitializingText(StandardGridControl grid, string msg)
        {
            grid.InitialTextModeHandling = StandardGridControl.InitialTextMode.Custom;
            grid.InitializeText = msg;
        }
        /// <summary>
        /// Adds the thumbnail, name (auto width) and location columns. The thumbnail column is
        /// marked ascending so that DoManualSort at the end applies that order at once. The
        /// double-click handler is attached only when the dialog is selectable.
        /// </summary>
        private void StepUpResultGrid(bool selectable)
        {
            GridControlHelper.InitializeGridControlHelper();
            _usedByTypeColumn = GridControlHelper.CreateColumn(ReferenceColumnsEnum.ThumbnailImagePath);
            _usedByTypeColumn.SortDirection = System.ComponentModel.ListSortDirection.Ascending;
            _itemsFoundGrid.Columns.Add(_usedByTypeColumn);
            var col = GridControlHelper.CreateColumn(ReferenceColumnsEnum.Name);
            col.Width = System.Windows.Controls.DataGridLength.Auto;
            _itemsFoundGrid.Columns.Add(col);
            _itemsFoundGrid.Columns.Add(GridControlHelper.CreateColumn(ReferenceColumnsEnum.Location));
            _itemsFoundGrid.BindData(_itemsFoundCollection);
            _itemsFoundGrid.ContextMenu = CreateContentMenu(_itemsFoundGrid);
            _itemsFoundGrid.ContextMenu.Opened += ContextMenu_Opened;
            if (selectable)
            {
                _itemsFoundGrid.MouseDoubleClick += ItemsFoundGrid_MouseDoubleClick;
            }
            _itemsFoundGrid.GridSorting += ItemsFoundGrid_GridSorting;
            GridControlHelper.DoManualSort(_itemsFoundGrid);
        }

        /// <summary>
        /// Adds the location and full-text columns, sorted by location. Unlike the reference grid,
        /// double-click is always attached and raises CellSelectedEvent rather than closing the
        /// dialog.
        /// </summary>
        private void StepUpResultSheetGrid()
        {
            GridControlHelper.InitializeGridControlHelper();            
            var col = GridControlHelper.CreateColumn(ReferenceColumnsEnum.Location);
            col.SortDirection = System.ComponentModel.ListSortDirection.Ascending;
            _itemsFoundGridSheet.Columns.Add(col);
            _itemsFoundGridSheet.Columns.Add(GridControlHelper.CreateColumn(ReferenceColumnsEnum.FullText));
            _itemsFoundGridSheet.BindData(_itemsFoundCollection);
            _itemsFoundGridSheet.ContextMenu = CreateContentMenu(_itemsFoundGridSheet);
            _itemsFoundGridSheet.ContextMenu.Opened += ContextMenu_Opened;
            _itemsFoundGridSheet.MouseDoubleClick += ItemsFoundSheetGrid_MouseDoubleClick;
            _itemsFoundGridSheet.GridSorting += ItemsFoundSheetGrid_GridSorting;
            GridControlHelper.DoManualSort(_itemsFoundGridSheet);

        }
        /// <summary>
        /// Shows the thumbnail if its value maps to an existing local file. On first sight of a
        /// thumbnail path, it records the item, attaches ThumbnailItemChanged and calls
        /// SubscribeToFile so later changes refresh the image.
        /// </summary>
        private void ThumbnailDataItemAvailable(BackboneDataPointer pointer)
        {
            BackboneDataItem thumbnailDataItem = _connection[pointer] as BackboneDataItem;
            if (thumbnailDataItem != null)
            {
                string thumbnailPath = ThumbnailLocalPath(thumbnailDataItem.Value);
                if (!string.IsNullOrEmpty(thumbnailPath))
                {
                    UpdateItemsUsingThumbnail(pointer.FullPath, thumbnailPath, false);
                }
                if (!_thumbnailReferenceCollection.Keys.Contains(pointer.FullPath))
                {
                    _thumbnailReferenceCollection.Add(pointer.FullPath, thumbnailDataItem);
                    thumbnailDataItem.ValueChanged += ThumbnailItemChanged;
                    thumbnailDataItem.SubscribeToFile();
                }
            }
        }
        /// <summary>
        /// Re-applies the image when a tracked thumbnail item changes, keyed by that item's own
        /// path.
        /// </summary>
        private void ThumbnailItemChanged(object sender, EventArgs e)
        {
            BackboneDataItem tnailDataItem = sender as BackboneDataItem;
            if (tnailDataItem != null)
            {
                string tnailLocation = ThumbnailLocalPath(tnailDataItem.Value);
                if (!string.IsNullOrEmpty(tnailLocation))
                {
                    UpdateItemsUsingThumbnail(tnailDataItem.Pointer.FullPath, tnailLocation, false);
                }
            }
        }
        /// <summary>
        /// Returns a path only when the value is a Uri whose local file exists. A value that is not
        /// a Uri leaves path null; the resulting exception, like one from a relative Uri, is caught
        /// and null is returned.
        /// </summary>
        string ThumbnailLocalPath(object thumbnailValue)
        {
            if (thumbnailValue != null)
            {
                try
                {
                    Uri path = thumbnailValue as Uri;
                    if (System.IO.File.Exists(path.LocalPath))
                    {
                        return path.LocalPath;
                    }
                }
                catch (Exception) { }
            }
            return null;
        }
        /// <summary>
        /// Used once, like ReferenceLocatorPointerResolved: it detaches itself and ignores failed
        /// resolutions.
        /// </summary>
        void ThumbnailPointerResolved(object sender, PointerResolvedEventArgs e)
        {
            BackboneDataPointer pointer = sender as BackboneDataPointer;
            if (pointer != null)
            {
                pointer.PointerResolved -= ThumbnailPointerResolved;
                if (e.Successful)
                {
                    ThumbnailDataItemAvailable(pointer);
                }
            }
        }
        /// <summary>
        /// Compares ignoring case and updates every row whose Locator matches, not just the first.
        /// </summary>
        void UpdateItemsThumbnailLocator(string itemLocator, string thumbnailLocator)
        {
            foreach (ReferenceItem refItem in _itemsFoundCollection)
            {
                if (string.Compare(refItem.Locator, itemLocator, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    refItem.ThumbnailLocator = thumbnailLocator;
                }
            }
        }
        /// <summary>
        /// thumbnailPath is the key to match, not a file. With defaultImage true, or when a row has
        /// no ThumbnailLocator, rows are matched by Locator; otherwise by ThumbnailLocator. For
        /// example, a row with Locator "A" and ThumbnailLocator "T" gets its default icon from a
        /// call with "A" and true, and its real thumbnail from a call with "T" and false.
        /// </summary>
        void UpdateItemsUsingThumbnail(string thumbnailPath, string imagePath, bool defaultImage)
        {
            string locator;
            foreach (ReferenceItem refItem in _itemsFoundCollection)
            {
                locator = (defaultImage || string.IsNullOrEmpty(refItem.ThumbnailLocator)) ?
                    refItem.Locator : refItem.ThumbnailLocator;
                if (string.Compare(locator, thumbnailPath, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    refItem.ThumbnailImagePath = imagePath;
                }
            }
        }
        /// <summary>
        /// Restores the saved size once the window has loaded; FindItemClosing saves it again.
        /// </summary>
        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            GetUserPreferedSettings();
        }
     }
 }
