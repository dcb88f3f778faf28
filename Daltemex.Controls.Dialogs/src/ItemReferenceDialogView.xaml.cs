/*
 * Window code for a two-way relationships view. One grid lists the items that reference the
 * current item, a second lists the items it uses, and a third lists cell-level details that takes
 * the second grid's place when the item is a data sheet. The constructor builds all three grids
 * with their columns, context menus and handlers, then binds them to collections on the view
 * model, which does the lookups. Double-clicks, the history combo boxes and paste all hand their
 * work back to that view model. Changes to the two reference collections are batched through a 100
 * ms dispatcher timer before both grids are re-sorted. Window size and splitter heights are saved
 * to and restored from view model user settings, and Window_Closing unhooks handlers and drops the
 * view model.
 */
using Infralution.Localization.Wpf;
using LogicNP.ShellObjects;
using Daltemex.Common.Interfaces.Controls;
using Daltemex.Controls.Dialogs.Properties;
using Daltemex.Controls.Resource;
using Daltemex.Controls.StandardGrid;
using Daltemex.Data;
using Daltemex.Metadata.Interfaces;
using Daltemex.Moxie.ImageResources;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Security.Permissions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;

namespace Daltemex.Controls.Dialogs
{
    public partial class RelatedItemsDialog : Window
    {
        /// <summary>
        /// Returns the same cached RoutedCommand on every access. GetCommand creates it on first
        /// use, all instances of the dialog share it, and the constructor binds it to Ctrl+V.
        /// </summary>
        public static RoutedCommand Paste { get { return GetCommand(LocalCommandId.Paste); } }
        /// <summary>
        /// Lock object guarding the check-and-create of _sortTimer in SortTimerStart.
        /// </summary>
        private readonly object _sortTimerLock = new object();
        /// <summary>
        /// Re-entrancy flag for the history combo boxes. It is set while SelectFromHistory runs, so
        /// a selection change raised during that call does not start a second history selection.
        /// </summary>
        private bool processingSelection = false;
        /// <summary>
        /// When false, Window_Loaded moves the window by a random offset of about up to 100
        /// horizontally and 80 vertically.
        /// </summary>
        private bool _firstInstance;
        /// <summary>
        /// Cell mode. True shows the cell detail grid and its splitter and hides the used-by grid.
        /// It can change after construction when a lookup resolves to a data sheet item, and it
        /// selects which splitter setting is saved and restored.
        /// </summary>
        private bool _cellDialog;
        private DataGridColumn _referencedByTypeColumn;
        /// <summary>
        /// Debounce timer for re-sorting. It is non-null only between the first collection change
        /// of a burst and the next tick.
        /// </summary>
        private DispatcherTimer _sortTimer;
        /// <summary>
        /// Last row selected in the referenced-by grid; its usage details fill the cell detail
        /// grid.
        /// </summary>
        private ReferenceItem _selectedRefItem;
        private DataGridColumn _usedByTypeColumn;
        private DataGridColumn _cellDetailTypeColumn;
        /// <summary>
        /// Lazily filled cache of routed commands, one slot per LocalCommandId value, indexed by
        /// the enum's integer value.
        /// </summary>
        private static RoutedCommand[] _InternalCommands = new RoutedCommand[Enum.GetValues(typeof(LocalCommandId)).Length];
        private ItemReferenceViewModel _viewModel;

        #region Construction

        /// <summary>
        /// Stores the view model and makes this window its owner before InitializeComponent. After
        /// initialising the grid helper, it builds the three grids on the named XAML elements
        /// before setting the DataContext, and adds the paste binding and Ctrl+V gesture last.
        /// </summary>
        public RelatedItemsDialog(ItemReferenceViewModel viewModel, bool firstInstance, bool cellDialog)
        {
            _viewModel = viewModel;
            _viewModel.Owner = this;
            _firstInstance = firstInstance; 
            _cellDialog = cellDialog;

            InitializeComponent();

            GridControlHelper.InitializeGridControlHelper();
            BuildReferencedByGrid(viewModel);
            BuildReferencedUsingGrid(viewModel);
            BuildCellDetailGrid(viewModel);
            this.DataContext = viewModel;

            //build command bindings
            KeyGesture ctrlV = new KeyGesture(Key.V, ModifierKeys.Control);
            // ExecutePaste and OnCanExecutePaste route Paste to the view model's PasteCommand and
            // keep it disabled while no view model is attached, including after the window has
            // closed.
            this.CommandBindings.Add(new CommandBinding(RelatedItemsDialog.Paste, ExecutePaste, OnCanExecutePaste));
            RelatedItemsDialog.Paste.InputGestures.Add(ctrlV);
        }

        #endregion

        #region Command

        private enum LocalCommandId
        {
            Paste,
        }

        /// <summary>
        /// Forwards to the view model's paste command with the window as parameter. It does nothing
        /// once Window_Closing has cleared the view model.
        /// </summary>
        private void ExecutePaste(object sender, ExecutedRoutedEventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.PasteCommand.Execute(this);
            }
        }

        private void OnCanExecutePaste(object sender, CanExecuteRoutedEventArgs e)
        {
            bool canExecute = _viewModel != null && _viewModel.PasteCommand.CanExecute(null);
            e.CanExecute = canExecute;
        }

        /// <summary>
        /// Returns the cached command for the id, or creates it on first request with the enum name
        /// as its command name. For example, Paste uses slot 0 and the name "Paste".
        /// </summary>
        private static RoutedCommand GetCommand(LocalCommandId commandId)
        {
            // Try to get the predefined command (if already created)
            int index = (int)commandId;
            RoutedCommand command = _InternalCommands[index];
            if (command == null)
            {
                // Create new command
                command = new RoutedCommand(commandId.ToString(), typeof(RelatedItemsDialog));

                // Cache it for future reuse
                _InternalCommands[index] = command;
            }

            // Return the command that is assigned to a button
            return command;
        }

        #endregion
        
        #region GUI

        /// <summary>
        /// Asks the view model to raise CanExecuteChanged so the menu items re-query whether their
        /// commands are enabled when the menu opens.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.RaiseCanExecuteChanged();
            }
        }

        private void ComboBox_DropDownClosed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Builds the context menu for a reference grid: Open, Copy location, a separator,
        /// Relationships, and Relationships in a new window. Each item's command comes from the
        /// view model and gets the grid itself as its CommandParameter. Each icon is a 16-high
        /// image loaded through ImageDpiHelper.
        /// </summary>
        private ContextMenu CreateContentMenu(StandardGridControl grid)
        {
            ContextMenu newMenu = new ContextMenu();

            MenuItem openOption = new MenuItem();

            openOption.Header = Daltemex.Controls.Dialogs.Properties.Resources.MenuOpen;
           
            openOption.Command = _viewModel.OpenCommand;
            openOption.CommandParameter = grid;

            Image openImage = new Image();

            openImage.Height = 16;
            openImage.SnapsToDevicePixels = true;
            openImage.Source = ImageDpiHelper.GetImageResourse("Common/HeaderToolbar/Open_Small");

            openOption.Icon = openImage;

            newMenu.Items.Add(openOption);

            MenuItem copyLocationOption = new MenuItem();

             copyLocationOption.Header = Daltemex.Controls.Dialogs.Properties.Resources.MenuCopyLocation;
            copyLocationOption.Command = _viewModel.CopyLocationCommand;
            copyLocationOption.CommandParameter = grid;

            Image copyLocationImage = new Image();

            copyLocationImage.SnapsToDevicePixels = true;
            copyLocationImage.Height = 16;
            copyLocationImage.Source = ImageDpiHelper.GetImageResourse("Common/Edit/Copy_Small");

            copyLocationOption.Icon = copyLocationImage;

            newMenu.Items.Add(copyLocationOption);

            newMenu.Items.Add(new Separator());

            MenuItem relationshipsOption = new MenuItem();

            relationshipsOption.Header = Daltemex.Controls.Dialogs.Properties.Resources.MenuRelationships;
            relationshipsOption.Command = _viewModel.RelationshipsCommand;
            relationshipsOption.CommandParameter = grid;

            Image relationshipsImage = new Image();

            relationshipsImage.Height = 16;
            relationshipsImage.SnapsToDevicePixels = true;
            relationshipsImage.Source = ImageDpiHelper.GetImageResourse("Modules/Datamanager/Misc/Relationship_Small");

            relationshipsOption.Icon = relationshipsImage;

            newMenu.Items.Add(relationshipsOption);

            MenuItem newWindowRelationshipsOption = new MenuItem();

            newWindowRelationshipsOption.Header = Daltemex.Controls.Dialogs.Properties.Resources.MenuRelationshipInNewWindow;
            newWindowRelationshipsOption.Command = _viewModel.NewRelationshipDialogCommand;
            newWindowRelationshipsOption.CommandParameter = grid;

            Image newWindowRelationshipsImage = new Image();

            newWindowRelationshipsImage.Height = 16;
            newWindowRelationshipsImage.SnapsToDevicePixels = true;
            newWindowRelationshipsImage.Source = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Table/Collection_Small");

            newWindowRelationshipsOption.Icon = newWindowRelationshipsImage;

            newMenu.Items.Add(newWindowRelationshipsOption);

            return newMenu;
        }

        /// <summary>
        /// Makes the grid show the given message as its initial text instead of rows. Callers use
        /// it both at build time and to reset a grid before new data arrives.
        /// </summary>
        private void SetupGridInitializingText(StandardGridControl grid, string msg)
        {
            grid.InitialTextModeHandling = StandardGridControl.InitialTextMode.ShowText;
            grid.InitializeText = msg;
        }

        /// <summary>
        /// Builds the referenced by grid.
        /// </summary>
        private void BuildReferencedByGrid(ItemReferenceViewModel viewModel)
        {
            SetupGridInitializingText(_referencedByGrid, Daltemex.Controls.Dialogs.Properties.Resources.ReferencedByInitialMessage);

            // First Column - Which Represents the direction of the related item.
            _referencedByTypeColumn = GridControlHelper.CreateColumn(ReferenceColumnsEnum.ThumbnailImagePath);
            // The first column is the only one given a sort direction here, ready for the manual
            // sort at the end of this method.
            _referencedByTypeColumn.SortDirection = ListSortDirection.Ascending;
            _referencedByGrid.Columns.Add(_referencedByTypeColumn);

            // Second Column - The name of the Item.
            DataGridColumn nameColumn = GridControlHelper.CreateColumn(ReferenceColumnsEnum.Name);
            nameColumn.Width = DataGridLength.Auto;
            _referencedByGrid.Columns.Add(nameColumn);

            // Third Column - The Location of the Item.
            _referencedByGrid.Columns.Add(GridControlHelper.CreateColumn(ReferenceColumnsEnum.Location));

            // Binds the grid to the view model's collection. The CollectionChanged subscription
            // below is removed again in Window_Closing.
            _referencedByGrid.BindData(viewModel.ReferencedBy);

            viewModel.ReferencedBy.CollectionChanged += ReferencedBy_CollectionChanged;
            _referencedByGrid.ContextMenu = CreateContentMenu(_referencedByGrid);

            _referencedByGrid.ContextMenu.Opened += ContextMenu_Opened;
            // Both reference grids share the double-click and sort handlers. Only this grid
            // reports selection changes, and those drive the cell detail grid.
            _referencedByGrid.MouseDoubleClick += Grid_MouseDoubleClick;
            _referencedByGrid.GridSorting += _referencedByGrid_GridSorting;
            _referencedByGrid.GridSelectionChanged += _ReferencedByGrid_GridSelectionChanged;

            // Force sort to ensure SortDirections are applied at initial load
            GridControlHelper.DoManualSort(_referencedByGrid);
        }

        /// <summary>
        /// Builds the referenced using grid.
        /// </summary>
        private void BuildReferencedUsingGrid(ItemReferenceViewModel viewModel)
        {
            // Starts with the same message that ReferencedBy_CollectionChanged and SelectItem
            // restore when they reset this grid.
            SetupGridInitializingText(_UsingGrid, Daltemex.Controls.Dialogs.Properties.Resources.ReferencingFailedMessage);

            // First Column - Which Represents the direction of the related item.
            _usedByTypeColumn = GridControlHelper.CreateColumn(ReferenceColumnsEnum.ThumbnailImagePath);
            _usedByTypeColumn.SortDirection = ListSortDirection.Ascending;
            _UsingGrid.Columns.Add(_usedByTypeColumn);

            // Second Column - The name of the Item.
            DataGridColumn nameColumn = GridControlHelper.CreateColumn(ReferenceColumnsEnum.Name);
            nameColumn.Width = DataGridLength.Auto;
            _UsingGrid.Columns.Add(nameColumn);

            // Third Column - The Location of the Item.
            _UsingGrid.Columns.Add(GridControlHelper.CreateColumn(ReferenceColumnsEnum.Location));

            // Fourth Column - The Details of the Item.
            _UsingGrid.Columns.Add(GridControlHelper.CreateColumn(ReferenceColumnsEnum.Details));

            
            
           
            _UsingGrid.BindData(viewModel.ReferencesUsedByThisItem);
            _UsingGrid.ContextMenu = CreateContentMenu(_UsingGrid);
            _UsingGrid.ContextMenu.Opened += ContextMenu_Opened;
            _UsingGrid.MouseDoubleClick += Grid_MouseDoubleClick;

            // Uses the same header-click toggle as the referenced-by grid.
            _UsingGrid.GridSorting += _referencedByGrid_GridSorting;
            // Hidden rather than Collapsed, so in cell mode the area keeps its layout space while
            // the cell detail grid is shown.
            _GridContentUsedBy.Visibility = _cellDialog ? Visibility.Hidden : Visibility.Visible;



            // Changes to this collection schedule the batched sort instead of sorting at once.
            viewModel.ReferencesUsedByThisItem.CollectionChanged += this.ReferencesUsedByThisItem_CollectionChanged;

            // Force sort to ensure SortDirections are applied at initial load
            GridControlHelper.DoManualSort(_UsingGrid);
        }


        /// <summary>
        /// Builds the cell detail grid.
        /// </summary>
        private void BuildCellDetailGrid(ItemReferenceViewModel viewModel)
        {
            SetupGridInitializingText(_cellDetailGrid, string.Empty);

            // First Column - The cell.
            _cellDetailTypeColumn = GridControlHelper.CreateColumn(ReferenceColumnsEnum.Cell);
            // The Cell column is at least 100 wide and auto-sized beyond that, and it is this
            // grid's initial ascending sort column.
            _cellDetailTypeColumn.MinWidth = 100;
            _cellDetailTypeColumn.Width = DataGridLength.Auto;
            _cellDetailTypeColumn.SortDirection = ListSortDirection.Ascending;
            _cellDetailGrid.Columns.Add(_cellDetailTypeColumn);

            // Second Column - The name of the Item.
            _cellDetailGrid.Columns.Add(GridControlHelper.CreateColumn(ReferenceColumnsEnum.Name));

            _cellDetailGrid.BindData(viewModel.CellDetailsForItem);

            _GridCellDetail.Visibility = _cellDialog ? Visibility.Visible : Visibility.Hidden;
            // This grid uses the detail variant of the manual sort, both at initial load and on
            // header clicks.
            _cellDetailGrid.GridSorting += DoDetailGridSort;

            // Force sort to ensure SortDirections are applied at initial load
            GridControlHelper.DoManualDetailSort(_cellDetailGrid);
        }

        /// <summary>
        /// Takes only the first newly selected row. It sets the heading to the usage-detail label,
        /// " - " and the row's name, then asks the view model to fill CellDetailsForItem for that
        /// row. A selection change with no added items leaves the previous details in place.
        /// </summary>
        private void _ReferencedByGrid_GridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                _selectedRefItem = e.AddedItems[0] as ReferenceItem;
                _textBlockCell.Text = Daltemex.Controls.Dialogs.Properties.Resources.UsageDetail + " - " + _selectedRefItem.Name;
                _viewModel.BuildCellDetailCollection(_selectedRefItem);
            }
        }

        /// <summary>
        /// Toggles the clicked column's direction, re-sorts by hand, and marks the event handled so
        /// the DataGrid's built-in sort does not also run. A column that is Ascending becomes
        /// Descending; one that is Descending or has no direction becomes Ascending, so the first
        /// click on an unsorted column sorts ascending.
        /// </summary>
        private void _referencedByGrid_GridSorting(object sender, DataGridSortingEventArgs e)
        {
            StandardGridControl grid = sender as StandardGridControl;
            if (e.Column.SortDirection.HasValue && (e.Column.SortDirection != ListSortDirection.Descending))
            {
                e.Column.SortDirection = ListSortDirection.Descending;
            }
            else
            {
                e.Column.SortDirection = ListSortDirection.Ascending;
            }
            
            // Force Manual Sort

            GridControlHelper.DoManualSort(grid);

            // Prevent Standard Disable Framework Sort
            e.Handled = true;
        }


        /// <summary>
        /// Same direction toggle as the handler above, but re-sorts through
        /// GridControlHelperResult.
        /// </summary>
        private void DoGridSort(object sender, DataGridSortingEventArgs e)
        {
            StandardGridControl grid = sender as StandardGridControl;
            if (e.Column.SortDirection.HasValue && (e.Column.SortDirection != ListSortDirection.Descending))
            {
                e.Column.SortDirection = ListSortDirection.Descending;
            }
            else
            {
                e.Column.SortDirection = ListSortDirection.Ascending;
            }

            // Force Manual Sort
            GridControlHelperResult.DoManualSort(grid);

            // Prevent Standard Disable Framework Sort
            e.Handled = true;
        }

        /// <summary>
        /// Same direction toggle, re-sorting with the detail sort used by the cell detail grid.
        /// </summary>
        private void DoDetailGridSort(object sender, DataGridSortingEventArgs e)
        {
            StandardGridControl grid = sender as StandardGridControl;
            if (e.Column.SortDirection.HasValue && (e.Column.SortDirection != ListSortDirection.Descending))
            {
                e.Column.SortDirection = ListSortDirection.Descending;
            }
            else
            {
                e.Column.SortDirection = ListSortDirection.Ascending;
            }

            // Force Manual Sort
            GridControlHelper.DoManualDetailSort(grid);

            // Prevent Standard Disable Framework Sort
            e.Handled = true;
        }

          /// <summary>
        /// Double clicking a cell which contains a Locator, will move the source of the references grids to that selected reference.
        /// </summary>
        /// <param name="sender">The item that calls it - The datagrid.</param>
        /// <param name="e">Mouse Button up</param>
        private void Grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Guard against header double-clicks
            Point p = e.GetPosition(sender as IInputElement);

            // Only points more than 24 units below the top of the grid count as row double-clicks.
            if (p.Y > 24)
            {
                StandardGridControl grid = sender as StandardGridControl;
                // Needs a selected row and the helper's consent to show relationships for this
                // grid.
                if (grid != null && grid.SelectedItem != null && GridControlHelper.CanShowRelationships(grid))
                {
                    string locator = String.Empty;

                    // A selected item that is not a ReferenceItem throws on the cast, and the
                    // empty catch leaves the locator empty, so the click is ignored. Rows with
                    // view permission denied also keep an empty locator.
                    try
                    {
                        if (!((ReferenceItem)(grid.SelectedItem)).ViewPermissionDenied)
                        {
                            locator = ((ReferenceItem)(grid.SelectedItem)).Locator;
                        }
                    }
                    catch (Exception)
                    {
                    }

                    if (!string.IsNullOrEmpty(locator))
                    {
                        LocateItem(locator);
                    }
                }
            }

            // Marked handled on every path, including ignored clicks and header clicks.
            e.Handled = true;
        }

        /// <summary>
        /// Locates the item.
        /// </summary>
        /// <param name="locator">The item's locator.</param>
        private void LocateItem(string locator)
        {
            // Set the locator as the target of the relationship request.
            if (!string.IsNullOrEmpty(locator))
            {
                // Set our cursor to busy
                this.Cursor = Cursors.Wait;

                // Set the item location as the item we are requesting relationships from. 
                _viewModel.LookupItem(locator, true);
            }
        }

        /// <summary>
        /// Referenced by collection changed.
        /// Can have 1 of 3 items.
        /// 1 - No Referenced by (No related items or some error in the lookup.).
        /// 2 - OneReference Selected. This will be the original item passed in, and should auto select it in the Use grid.
        /// 3 - If we have one original item selected, and the user is double clicked on the referenced by grid.
        /// 4 - More than one Type of item Reference Returned.
        /// </summary>
        private void ReferencedBy_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Case 1 - No Rerences Back - Either a bad lookup or non-exisitant item, or error in lookup.
            if (_viewModel.ReferencedBy.Count == 0)
            {
                // Puts both grids back on their starting messages so they show text instead of
                // stale rows.
                SetupGridInitializingText(_UsingGrid, Daltemex.Controls.Dialogs.Properties.Resources.ReferencingFailedMessage);
                SetupGridInitializingText(_referencedByGrid, Daltemex.Controls.Dialogs.Properties.Resources.ReferencedByInitialMessage);
            }
            // Case 2 - One Reference - This means we have 1 row in the ReferencedBy Grid.
            else if (_viewModel.ReferencedBy.Count == 1)
            {
                // Restores the arrow cursor set by LocateItem or SelectItem; this branch is the
                // only place that does so.
                ReferenceLookupComplete();
                // This means the item was never used, but does exist.
                if (string.IsNullOrEmpty(_viewModel.ReferencedBy[0].Locator))
                {
                    SetupGridInitializingText(_referencedByGrid, Daltemex.Controls.Dialogs.Properties.Resources.ReferencedByNoReferencesMessage);
                }

                // Resolves the looked-up item. For a valid pointer to a data item, the dialog
                // switches to cell mode for data sheets and to normal mode otherwise, swaps which
                // lower grid is visible, and reapplies the saved size and splitter settings for
                // that mode.
                BackboneDataPointer pointer = _viewModel.ModelReference.DataServer.ResolvePointer(_viewModel.LookupItemLocator);
                if (pointer != null && pointer.IsValid)
                {
                    var item = this._viewModel.ModelReference.DataServer[pointer] as BackboneDataItem;
                    if (item != null )
                    { 
                        _cellDialog = (item.DataType == BackboneDataType.DataSheetDataType); 
                        _GridCellDetail.Visibility = _cellDialog ? Visibility.Visible : Visibility.Hidden;
                        _GridContentUsedBy.Visibility = _cellDialog ? Visibility.Hidden : Visibility.Visible;

                        GetUserPreferedSettings();
                    }
                    }
            }

            // Case 3 - More than 1 Referenced By Item.
            SortTimerStart();
        }


        private void ReferencesUsedByThisItem_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Joins referenced-by changes in the same pending sort.
            SortTimerStart();
        }

        #region Used To Delay Timer

        /// <summary>
        /// Starts the debounce timer unless one is already pending, so a burst of collection
        /// changes gives one re-sort of both grids 100 ms after the first change. Later changes do
        /// not push the tick back: rows added at 0, 30 and 60 ms are sorted once, at about 100 ms.
        /// </summary>
        private void SortTimerStart()
        {
            bool iLockTaken = false;
            object toLock = _sortTimerLock;
            try
            {
                Monitor.Enter(toLock, ref iLockTaken);

                // Check timer to see if already created
                if (_sortTimer != null)
                {
                    // Leaves through finally, which releases the lock.
                    return;
                }

                // A DispatcherTimer ticks on the dispatcher thread, so the tick handler can work
                // on the grids directly.
                _sortTimer = new DispatcherTimer(DispatcherPriority.Normal);
                _sortTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
                _sortTimer.Tick += SortTimer_Tick;
                _sortTimer.Start();
            }
            finally
            {
                if (iLockTaken)
                {
                    Monitor.Exit(toLock);
                }
            }
        }

        /// <summary>
        /// Stops and unhooks the timer and clears the field, which lets the next SortTimerStart
        /// create a fresh one.
        /// </summary>
        private void SortTimerStop()
        {
            if (_sortTimer != null)
            {
                _sortTimer.Stop();
                _sortTimer.IsEnabled = false;
                _sortTimer.Tick -= SortTimer_Tick;

                _sortTimer = null;
            }
        }

        private void SortTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the timer one-shot and reopens SortTimerStart before the sorts
            // run, so any collection change raised during them schedules a new pass.
            SortTimerStop();
            GridControlHelper.DoManualSort(_UsingGrid);
            GridControlHelper.DoManualSort(_referencedByGrid);
        }

        #endregion

        #region save restore user preferences for size/location

        private void SizeChanged_Dialog(object sender, SizeChangedEventArgs e)
        {
            SaveUserPreferredSizes();
        }

        private void SizeChanged_SplitterPosition(object sender, SizeChangedEventArgs e)
        {
            SaveUserPreferredSplitterPosition();
        }

        /// <summary>
        /// In normal mode it saves row 1's height under "splitter"; in cell mode it saves row 3's
        /// under "splittercell". A row is saved only when it has a pixel height, not a star or auto
        /// height. The value is truncated to int, so 230.7 is saved as 230.
        /// </summary>
        private void SaveUserPreferredSplitterPosition()
        {
            if (_viewModel != null)
            {
                if (_relationshipsDialogGrid.RowDefinitions[1].Height.IsAbsolute && !_cellDialog)
               { 
                    int splitterPosition = (int)_relationshipsDialogGrid.RowDefinitions[1].Height.Value;
                    _viewModel.SaveUserSetting("splitter", splitterPosition);
               }

                if (_relationshipsDialogGrid.RowDefinitions[3].Height.IsAbsolute && _cellDialog)
                {
                    int splitterPositionCell = (int)_relationshipsDialogGrid.RowDefinitions[3].Height.Value;
                    _viewModel.SaveUserSetting("splittercell", splitterPositionCell);
                }
            }
        }

        /// <summary>
        /// Saves the window's Width and Height truncated to whole numbers.
        /// </summary>
        private void SaveUserPreferredSizes()
        {
            if (_viewModel != null)
            {
                _viewModel.SaveUserSetting("width", (int) this.Width);
                _viewModel.SaveUserSetting("height", (int) this.Height);
            }
        }

        /// <summary>
        /// Restores the window size, defaulting to 900 by 800, and the splitter row for the current
        /// mode. The default is 401 for row 3 in cell mode and 230 for row 1 otherwise. The other
        /// mode's row is pinned to a height of 1 and its splitter hidden.
        /// </summary>
        private void GetUserPreferedSettings()
        {
            if (_viewModel != null)
            {
                this.Width = _viewModel.GetUserSavedSetting("width", 900);
                this.Height = _viewModel.GetUserSavedSetting("height", 800);
                
                //first row is for header area
                GridLength rowHeight;
                if (_cellDialog)
                {
                    rowHeight = new GridLength(_viewModel.GetUserSavedSetting("splittercell", 401));
                    if (rowHeight.IsAbsolute)
                    {
                        _relationshipsDialogGrid.RowDefinitions[3].Height = rowHeight;
                    }
                    
                    //set up the proper values for the first splitter
                    rowHeight = new GridLength(1);

                    if (rowHeight.IsAbsolute)
                    {
                        _relationshipsDialogGrid.RowDefinitions[1].Height = rowHeight;
                    }
                    
                    PlaybackAreaGridSplitter.Visibility = Visibility.Hidden;

                    PlaybackCellGridSplitter.Visibility = Visibility.Visible;
                }
                else
                {
                    rowHeight = new GridLength(1);
                    if (rowHeight.IsAbsolute)
                    {
                        _relationshipsDialogGrid.RowDefinitions[3].Height = rowHeight;
                    }

                    rowHeight = new GridLength(_viewModel.GetUserSavedSetting("splitter", 230));

                    if (rowHeight.IsAbsolute)
                    {
                        _relationshipsDialogGrid.RowDefinitions[1].Height = rowHeight;
                    }
                    
                    PlaybackAreaGridSplitter.Visibility = Visibility.Visible;
                    PlaybackCellGridSplitter.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>     
        /// Selects an item based on an index.    
        /// </summary>          
        /// <param name="index">The index of the item to be selected.</param>   
        private void SelectItem(int index, bool backwardItemList)
        {
            // Negative indexes, such as -1 for no selection, are ignored.
            if (index >= 0)
            {
                // Set our cursor to busy
                this.Cursor = Cursors.Wait;

                // Clear both modified grids. They could jump and be annoying as the data changes.
                SetupGridInitializingText(_UsingGrid, Daltemex.Controls.Dialogs.Properties.Resources.ReferencingFailedMessage);
                SetupGridInitializingText(_referencedByGrid, Daltemex.Controls.Dialogs.Properties.Resources.ReferencedByInitialMessage);
                _viewModel.SelectFromHistory(index, backwardItemList);
            }
        }

        #endregion

    
        /// <summary>
        /// All done cursor.
        /// </summary>
        private void ReferenceLookupComplete()
        {
            // Returns from the wait cursor set when a lookup starts.
            this.Cursor = Cursors.Arrow;
        }

        #endregion
        #region Window Events

        /// <summary>
        /// Ensures to clean up bindings when dismissing the window.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Unhooks both collection handlers before closing the view model, so its collections
            // no longer call into this window.
            if (_viewModel != null)
            {
                _viewModel.ReferencedBy.CollectionChanged -= ReferencedBy_CollectionChanged;
                _viewModel.ReferencesUsedByThisItem.CollectionChanged -= ReferencesUsedByThisItem_CollectionChanged;
                _viewModel.Close();
            }
            this.SizeChanged -= SizeChanged_Dialog;
            this._UsingGrid.SizeChanged -= SizeChanged_SplitterPosition;
            this._cellDetailGrid.SizeChanged -= SizeChanged_SplitterPosition;

            _referencedByGrid.GridSelectionChanged -= _ReferencedByGrid_GridSelectionChanged;
            // After these fields are cleared, handlers that check _viewModel for null skip their
            // work.
            _referencedByGrid = null;
            _UsingGrid = null;
            _viewModel = null;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            // Windows other than the first are offset at random, by up to 100 horizontally and 80
            // vertically.
            if (!_firstInstance)
            {
                Left = GetPositiveLocation(Left, 100);
                Top = GetPositiveLocation(Top, 80);
            }

            // Saved settings are applied before the size handlers below are attached.
            GetUserPreferedSettings();

            this.SizeChanged += SizeChanged_Dialog;
            this._UsingGrid.SizeChanged += SizeChanged_SplitterPosition;
            this._cellDetailGrid.SizeChanged += SizeChanged_SplitterPosition;
        }

        /// <summary>
        /// Adds a random offset in the range -variance to variance - 1, since Random.Next excludes
        /// its upper bound. On a negative result it draws again, but only while a non-negative
        /// result is possible, that is while originalPosition + variance - 1 is at least 0. With 30
        /// and variance 100 the draw spans -70 to 129 and negatives are redrawn; with -150 the
        /// first draw is returned as is.
        /// </summary>
        private double GetPositiveLocation(double originalPosition, int variance)
        {
            // Using Random here can be ok, since it's not supposed to be part of a security protocal.
           var rand = new Random();
            double newPosition = originalPosition;
            newPosition += rand.Next(-variance, variance);  

            // Check if position is valid. If it was originally (almost) at 0, then
            // the random wouldn't always allow a positive position. So repeat the operation
            // with non-negative values until a valid value is reached.
            while (newPosition < 0 && originalPosition + variance - 1 >= 0)
            {
                newPosition = originalPosition;
                newPosition += rand.Next(-variance, variance);                    // Using Random here can be ok, since it's not supposed to be part of a security protocal.
            }

            return newPosition;
        }

        #endregion
        private void ForwardComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;

            // The flag keeps a selection change raised during SelectFromHistory from re-entering
            // it. The index is passed unchanged, with false for the forward list.
            if (!processingSelection && comboBox != null)
            {
                processingSelection = true;
                _viewModel.SelectFromHistory(comboBox.SelectedIndex, false);
                processingSelection = false;
            }
        }

        private void BackwardComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;

            // Same guard as the forward combo box; true selects from the backward list.
            if (!processingSelection && comboBox != null)
            {
                processingSelection = true;
                _viewModel.SelectFromHistory(comboBox.SelectedIndex, true);
                processingSelection = false;
            }

        }
    }
}
