/*
 * Hosts a WPF dialog that splits looked-up entries into two tick-to-delete grids, one for entries
 * that are used and one for entries that are not, plus a third grid listing what uses the selected
 * entry. LocateItems passes locators to the view model; the view model fills its BeignUsed,
 * NotBeignUsed and ItemReferences collections. Their CollectionChanged events drive a debounced
 * re-sort and the grids' placeholder text. Each header "All" checkbox is bound two-way to a
 * view-model flag. Row clicks and the _workingOnHeaderColumn flags keep header and row ticks
 * consistent. Window size and splitter positions are read back on Initialized and saved through
 * the view model on resize and on closing.
 */
using Daltemex.Controls.StandardGrid;
using Daltemex.Data;
using Daltemex.Common;
using Daltemex.Moxie.ImageResources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Collections.Specialized;
using System.Linq;




namespace Daltemex.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for FileCleanupView.xaml
    /// </summary>
    public partial class FileCleanupDialog : Window
    {

        #region local variables

        /// <summary>
        /// Entry last chosen in the used grid through a selection change; the references grid is
        /// built for it.
        /// </summary>
        private ReferenceItem _selectedRefItem;
        /// <summary>
        /// Thumbnail column of the references grid; it is given an ascending sort direction before
        /// binding, so the first manual sort has a column to sort by.
        /// </summary>
        private DataGridColumn _relationshipTypeColumn;
        /// <summary>
        /// Debounce timer for re-sorting both tick grids. It is null when idle, created by
        /// SortTimerStart and cleared again by SortTimerStop on its first tick.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _sortTimer;
        /// <summary>
        /// Guards the check-then-create of _sortTimer in SortTimerStart so only one timer exists at
        /// a time.
        /// </summary>
        private readonly object _sortTimerLock = new object();
        private ReferenceResultViewModel _viewModel;
        /// <summary>
        /// Set by the used grid's preview mouse-up when a CheckBox was the source, and cleared by
        /// its mouse-up. While set, the header checkbox may overwrite every row's tick.
        /// </summary>
        private bool _workingOnHeaderColumnWith;
        /// <summary>
        /// Same role as _workingOnHeaderColumnWith, but for the not-used grid and its header
        /// checkbox.
        /// </summary>
        private bool _workingOnHeaderColumnWithouth;
        /// <summary>
        /// Lazily filled cache of routed commands, one slot per LocalCommandId value, so the array
        /// length tracks the enum.
        /// </summary>
        private static RoutedCommand[] _InternalCommands = new RoutedCommand[Enum.GetValues(typeof(LocalCommandId)).Length];

        private enum LocalCommandId
        {
            Paste = 0,
        }

        #endregion local variables

        #region constructor

        /// <summary>
        /// The view model gets this window as Owner before the XAML loads. All three grids get
        /// their columns and bindings before DataContext is set. A Ctrl+V gesture is then attached
        /// to the shared Paste command, and the local binding routes it to the view model's
        /// PasteCommand.
        /// </summary>
        public FileCleanupDialog(ReferenceResultViewModel viewModel)
        {
            _viewModel = viewModel;
            _viewModel.Owner = this;
            InitializeComponent();

            // Initialize the commands supported by the control.
            GridControlHelperResult.InitializeGridControlHelper();
            BuildBeignUsedGrid(viewModel);
            BuildNotBeignUsedGrid(viewModel);
            BuildReferencesGrid(viewModel);
            DataContext = viewModel;

            const Key PasteKey = Key.V;

            // KeyGesture Objects
            KeyGesture pasteGesture = new KeyGesture(PasteKey, ModifierKeys.Control);
            // Create a command binding for the local Paste command.
            CommandBinding binding = new CommandBinding(
                Paste,
                new ExecutedRoutedEventHandler(ExecutePaste),
                new CanExecuteRoutedEventHandler(OnCanExecutePaste));

            CommandBindings.Add(binding);
            Paste.InputGestures.Add(pasteGesture);
            btnClose.Click += BtnClose_Click;
        }


        #endregion constructor

        #region public



        /// <summary>
        /// One RoutedCommand instance shared by every dialog instance, created on first access by
        /// GetCommand.
        /// </summary>
        public static RoutedCommand Paste
        {
            get { return GetCommand(LocalCommandId.Paste); }
        }

        /// <summary>
        /// Precondition: the list holds at least one locator, and the first one contains "|".
        /// Otherwise LastIndexOf returns -1 and Substring throws. The title uses the text before
        /// the last "|": "a|b|c" gives "a|b". The wait cursor set here stays until
        /// ReferenceLookupComplete restores the arrow.
        /// </summary>
        public void LocateItems(List<string> locators)
        {
            this.Cursor = Cursors.Wait;
            string _itemPath = locators[0].Substring(0, locators[0].LastIndexOf("|"));
            Title = Properties.Resources.FileCleanTitle + _itemPath;
            _viewModel.LookupItem(locators, true);
        }

        #endregion public



        #region private
        /// <summary>
        /// Column order matters. Column 0 is the tick box, which the mouse-up handler detects
        /// through DisplayIndex 0. Index 3 is the Location column, kept but hidden. Single
        /// selection lets one clicked entry drive the references grid, and the initial DoManualSort
        /// orders whatever is already bound.
        /// </summary>
        private void BuildBeignUsedGrid(ReferenceResultViewModel viewModel)
        {
            SetupGridInitializingText(_BeignUsedGrid, string.Empty);
            _BeignUsedGrid.Columns.Add(CreateCheckBoxColumn(ReferenceColumnsEnum.ToBeDeleted, true));
            _BeignUsedGrid.Columns.Add(GridControlHelperResult.CreateColumn(ReferenceColumnsEnum.ThumbnailImagePath));
            _BeignUsedGrid.Columns.Add(GridControlHelperResult.CreateColumn(ReferenceColumnsEnum.Name));
            _BeignUsedGrid.Columns.Add(GridControlHelperResult.CreateColumn(ReferenceColumnsEnum.Location));
            _BeignUsedGrid.Columns[3].Visibility = Visibility.Hidden;
            _BeignUsedGrid.BindData(viewModel.BeignUsed);
            viewModel.BeignUsed.CollectionChanged += BeignUsed_CollectionChanged;
            ((FrameworkElement)_BeignUsedGrid).ContextMenu = CreateContentMenu(_BeignUsedGrid);
            ((FrameworkElement)_BeignUsedGrid).ContextMenu.Opened += ContextMenu_Opened;
            _BeignUsedGrid.GridSorting += DoGridSort;
            ((UIElement)_BeignUsedGrid).MouseLeftButtonUp += _BeignUsedGrid_MouseLeftButtonUp;
            ((UIElement)_BeignUsedGrid).PreviewMouseLeftButtonUp += _BeignUsedGrid_PreviewMouseLeftButtonUp;
            _BeignUsedGrid.SelectionMode = DataGridSelectionMode.Single;
            _BeignUsedGrid.GridSelectionChanged += _BeignUsedGrid_GridSelectionChanged;
            _BeignUsedGrid.GridLoadingRow += _Grid_LoadingRow;
            GridControlHelperResult.DoManualSort(_BeignUsedGrid);
        }

        /// <summary>
        /// Mirrors the used grid's layout, with tick, thumbnail, name and hidden location. There is
        /// no selection-changed handler here, because entries that are not used have no references
        /// to show.
        /// </summary>
        private void BuildNotBeignUsedGrid(ReferenceResultViewModel viewModel)
        {
            SetupGridInitializingText(_NotBeignUsedGrid, string.Empty);
            _NotBeignUsedGrid.Columns.Add(CreateCheckBoxColumn(ReferenceColumnsEnum.ToBeDeleted, false));
            _NotBeignUsedGrid.Columns.Add(GridControlHelperResult.CreateColumn(ReferenceColumnsEnum.ThumbnailImagePath));
            _NotBeignUsedGrid.Columns.Add(GridControlHelperResult.CreateColumn(ReferenceColumnsEnum.Name));
            _NotBeignUsedGrid.Columns.Add(GridControlHelperResult.CreateColumn(ReferenceColumnsEnum.Location));
            _NotBeignUsedGrid.Columns[3].Visibility = Visibility.Hidden;
            _NotBeignUsedGrid.BindData(viewModel.NotBeignUsed);
            ((FrameworkElement)_NotBeignUsedGrid).ContextMenu = CreateContentMenu(_NotBeignUsedGrid);
            ((FrameworkElement)_NotBeignUsedGrid).ContextMenu.Opened += ContextMenu_Opened;
            _NotBeignUsedGrid.GridLoadingRow += _Grid_LoadingRow;
            _NotBeignUsedGrid.GridSorting += DoGridSort;
            ((UIElement)_NotBeignUsedGrid).MouseLeftButtonUp += _NotBeignUsedGrid_MouseLeftButtonUp;
            ((UIElement)_NotBeignUsedGrid).PreviewMouseLeftButtonUp += _NotBeignUsedGrid_PreviewMouseLeftButtonUp;
            viewModel.NotBeignUsed.CollectionChanged += WithoutRefernces_CollectionChanged;
            GridControlHelperResult.DoManualSort(_NotBeignUsedGrid);
        }

        /// <summary>
        /// Unlike the tick grids, this grid has no tick column. Its context menu adds copy-location
        /// and relationships entries.
        /// </summary>
        private void BuildReferencesGrid(ReferenceResultViewModel viewModel)
        {
            SetupGridInitializingText(_BeignUsedGrid, string.Empty);
            _relationshipTypeColumn = GridControlHelperResult.CreateColumn(ReferenceColumnsEnum.ThumbnailImagePath);
            _relationshipTypeColumn.SortDirection = ListSortDirection.Ascending;
            _referencedByGrid.Columns.Add(_relationshipTypeColumn);
            _referencedByGrid.Columns.Add(GridControlHelperResult.CreateColumn(ReferenceColumnsEnum.Name));
            _referencedByGrid.Columns.Add(GridControlHelperResult.CreateColumn(ReferenceColumnsEnum.Location));
            _referencedByGrid.BindData(viewModel.ItemReferences);
            ((FrameworkElement)_referencedByGrid).ContextMenu = CreateContentMenuRef(_referencedByGrid);
            ((FrameworkElement)_referencedByGrid).ContextMenu.Opened += ContextMenu_Opened;
            _referencedByGrid.GridSorting += DoGridSort;
            _referencedByGrid.GridLoadingRow += _Grid_LoadingRow;
            GridControlHelper.DoManualSort(_referencedByGrid);
        }

        /// <summary>
        /// Builds the tick column. Its header is an "All" CheckBox bound two-way, with
        /// PropertyChanged as the trigger, to a view-model property whose path comes from the
        /// resources. with_rel picks the used-grid path and handler when true, and the not-used
        /// pair otherwise. CanUserSort is false, so clicking this header never reaches DoGridSort.
        /// </summary>
        private DataGridColumn CreateCheckBoxColumn(ReferenceColumnsEnum column, bool with_rel)
        {
            Binding CheckBind;
            if (with_rel)
            {
                CheckBind = new Binding(Properties.Resources.CheckWith);
                CheckBind.Mode = BindingMode.TwoWay;
                CheckBind.Source = _viewModel;
                CheckBind.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
            }
            else
            {
                CheckBind = new Binding(Properties.Resources.CheckWithouth);
                CheckBind.Mode = BindingMode.TwoWay;
                CheckBind.Source = _viewModel;
                CheckBind.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
            }


            // HeaderTemplate
            DataTemplate headerTemplate = new DataTemplate();
            // The header is built through a FrameworkElementFactory because a header template
            // needs a visual tree rather than a single control instance.
            var factory = new FrameworkElementFactory(typeof(CheckBox));
            factory.SetBinding(CheckBox.IsCheckedProperty, CheckBind);
            factory.SetValue(ContentProperty, "All");
            factory.SetValue(FlowDirectionProperty, FlowDirection.LeftToRight);
            factory.SetValue(FrameworkElement.MarginProperty, new Thickness(19, 0, 0, 0));
            if (with_rel)
            {
                // Both Checked and Unchecked go to one handler, which reads IsChecked to learn the
                // new state.
                factory.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(Checked_Changed_WithRel));
                factory.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(Checked_Changed_WithRel));
            }
            else
            {
                factory.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(Checked_Changed_WithoutRel));
                factory.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(Checked_Changed_WithoutRel));
            }
            headerTemplate.VisualTree = factory;
            var cl = new DataGridTemplateColumn
            {
                CellTemplate = GridControlHelperResult.GetColumnCellTemplate(column),
                HeaderTemplate = headerTemplate,
                Width = new DataGridLength(80),
                CanUserResize = false,
                CanUserSort = false
            };

            return cl;
        }

        /// <summary>
        /// Passing the grid as CommandParameter tells the shared view-model command which grid's
        /// selection to act on.
        /// </summary>
        private System.Windows.Controls.ContextMenu CreateContentMenu(StandardGridControl grid)
        {
            ContextMenu menu = new ContextMenu();

            // Create menu items
            MenuItem openMenuItem = new MenuItem()
            {
                Header = Properties.Resources.MenuOpen,
                Command = _viewModel.OpenCommand, IsEnabled = true,
                CommandParameter = grid
            };
            var iconOpen = new System.Windows.Controls.Image
            {
                Height = 16,
                SnapsToDevicePixels = true,
                Source = ImageDpiHelper.GetImageResourse("Common/HeaderToolbar/Open_Small")
            };

            // Assign icons
            openMenuItem.Icon = iconOpen;

            menu.Items.Add(openMenuItem);

            return menu;
        }

        /// <summary>
        /// Same Open item as CreateContentMenu, plus copy-location, a separator and a relationships
        /// item, all pointing at the references grid.
        /// </summary>
        private ContextMenu CreateContentMenuRef(StandardGridControl grid)
        {
            ContextMenu menu = new ContextMenu();

            // Create menu items
            MenuItem openMenuItem = new MenuItem()
            {
                Header = Properties.Resources.MenuOpen,
                Command = _viewModel.OpenCommand,
                CommandParameter = grid,
            };

            var iconOpen = new System.Windows.Controls.Image
            {
                Height = 16,
                SnapsToDevicePixels = true,
                Source = ImageDpiHelper.GetImageResourse("Common/HeaderToolbar/Open_Small")
            };
            // Assign icons
            openMenuItem.Icon = iconOpen;

            menu.Items.Add(openMenuItem);


            MenuItem copyMenuItem = new MenuItem()
            {
                Header = Properties.Resources.MenuCopyLocation,
                Command = _viewModel.CopyLocationCommand,
                CommandParameter = grid,
            };
            var iconCopy = new System.Windows.Controls.Image
            {
                SnapsToDevicePixels = true,
                Height = 16,
                Source = ImageDpiHelper.GetImageResourse("Common/Edit/Copy_Small")
            };
            copyMenuItem.Icon = iconCopy;
            menu.Items.Add(copyMenuItem);

            menu.Items.Add(new Separator());


            MenuItem relMenuItem = new MenuItem()
            {
                Header = Properties.Resources.MenuRelationships,
                Command = _viewModel.RelationshipsCommand,
            };
            // The Click handler sets a view-model flag alongside the RelationshipsCommand that the
            // item also carries.
            relMenuItem.Click += new RoutedEventHandler(RelMenu_Click);
            relMenuItem.CommandParameter = grid;
            var iconRel = new System.Windows.Controls.Image
            {
                Height = 16,
                SnapsToDevicePixels = true,
                Source = ImageDpiHelper.GetImageResourse("Modules/Datamanager/Misc/Relationship_Small")
            };

            // Assign icons
            relMenuItem.Icon = iconRel;

            menu.Items.Add(relMenuItem);



            return menu;
        }

        /// <summary>
        /// Builds a row tooltip 400 units wide. A fixed 128-unit column holds the thumbnail, bound
        /// through the grid helper's image binding to the row item, and a star column holds the
        /// metadata lines. The tooltip is built once per loaded row.
        /// </summary>
        private Grid Create_ToolTip(ObservableCollection<string> _thumbnailData)
        {
            // Create a Grid and set its properties.
            Grid dockpanel = new Grid
            {
                Width = 400,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                ShowGridLines = false,
                Background = new SolidColorBrush(Colors.LightSteelBlue)
            };

            // Add column definitions to the Grid.
            ColumnDefinition gridFirstCol = new ColumnDefinition
            {
                Width = new GridLength(128)
            };
            ColumnDefinition gridSecondCol = new ColumnDefinition
            {
                Width = new GridLength(1, GridUnitType.Star)
            };
            dockpanel.ColumnDefinitions.Add(gridFirstCol);
            dockpanel.ColumnDefinitions.Add(gridSecondCol);

            // Add row definitions to the Grid.
            RowDefinition gridOneRow = new RowDefinition();
            gridOneRow.Height = new GridLength(1, GridUnitType.Star);
            dockpanel.RowDefinitions.Add(gridOneRow);


            System.Windows.Controls.Image thumbnailImage = new System.Windows.Controls.Image();
            // The binding has no explicit source, so it resolves against the tooltip's inherited
            // DataContext.
            var columnBinding = GridControlHelperResult.GetColumnImageCellBinding(ReferenceColumnsEnum.ThumbnailImagePath);
            thumbnailImage.SetBinding(System.Windows.Controls.Image.SourceProperty, columnBinding);
            thumbnailImage.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            thumbnailImage.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            thumbnailImage.Stretch = Stretch.Uniform;
            thumbnailImage.Margin = new Thickness(4, 4, 4, 4);
            Grid.SetRow(thumbnailImage, 0);
            Grid.SetColumn(thumbnailImage, 0);


            StackPanel tbPanel = new StackPanel();
            tbPanel.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            tbPanel.Margin = new Thickness(2, 2, 2, 2);

            TextBlock metaText = new TextBlock();
            metaText.Margin = new Thickness(2, 0, 0, 0);
            // All metadata strings are shown in one TextBlock as CRLF-joined lines.
            metaText.Text = _Process_ThumbnailData(_thumbnailData);
            metaText.Foreground = Brushes.Black;
            tbPanel.Children.Add(metaText);

            Grid.SetRow(tbPanel, 0);
            Grid.SetColumn(tbPanel, 1);

            // Set the Grid properties.
            var backgroundBrush = new LinearGradientBrush();
            backgroundBrush.StartPoint = new System.Windows.Point(0, 0);
            backgroundBrush.EndPoint = new System.Windows.Point(0, 1);

            GradientStop _temp;
            _temp = new GradientStop();
            _temp.Color = (Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFF2F9FD");
            _temp.Offset = 0;
            backgroundBrush.GradientStops.Add(_temp);


            _temp = new GradientStop();
            _temp.Color = (Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFDEF1FC");
            _temp.Offset = .3;
            backgroundBrush.GradientStops.Add(_temp);

            _temp = new GradientStop();
            _temp.Color = (Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFC8E8FA");
            // The stops at .965 and .966 sit 0.001 apart, so the gradient steps sharply near the
            // bottom edge instead of blending.
            _temp.Offset = .965;
            backgroundBrush.GradientStops.Add(_temp);
            _temp = new GradientStop();
            _temp.Color = (Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFDEF1FC");
            _temp.Offset = .966;
            backgroundBrush.GradientStops.Add(_temp);

            // The border spans both columns and is added before the image and text, so it draws
            // behind them as the tooltip background.
            Border border = new Border();
            border.BorderThickness = new Thickness(1);
            border.BorderBrush = FindResource(SystemColors.HighlightBrushKey) as Brush;
            border.SetValue(Grid.ColumnProperty, 0);
            border.SetValue(Grid.RowProperty, 0);
            border.SetValue(Grid.ColumnSpanProperty, 2);
            border.Background = backgroundBrush;

            dockpanel.Children.Add(border);

            // Add children to the Grid.
            dockpanel.Children.Add(thumbnailImage);
            dockpanel.Children.Add(tbPanel);

            return dockpanel;
        }

        /// <summary>
        /// Enables Delete when at least one row in either grid is ticked. Each loop stops at the
        /// first ticked row. The null check matters because Window_Closing sets both grid fields to
        /// null while commands can still be queried; in that case CanExecute keeps its default of
        /// false.
        /// </summary>
        private void Delete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if ((_BeignUsedGrid != null) && (_NotBeignUsedGrid != null))
            {
                bool someChecked = false;
                for (int i = 0; i < _BeignUsedGrid.Rows.Count && !someChecked; ++i)
                {
                    someChecked = ((ReferenceItem)_BeignUsedGrid.Rows[i]).ToBeDeleted;
                }
                if (!someChecked)
                {
                    for (int i = 0; i < _NotBeignUsedGrid.Rows.Count && !someChecked; ++i)
                    {
                        someChecked = ((ReferenceItem)_NotBeignUsedGrid.Rows[i]).ToBeDeleted;
                    }
                }
                e.CanExecute = someChecked;
            }
        }

        /// <summary>
        /// Collects ticked rows from both grids and resolves each locator to a data-server item.
        /// Items the server refuses are skipped after a notice. With more than one deletable item,
        /// one Yes/No confirmation covers them all; with exactly one, a per-item prompt is shown.
        /// Only rows whose locator matches a deleted item's full path leave the view-model
        /// collections afterwards.
        /// </summary>
        private void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            MessageBoxResult result = MessageBoxResult.No;

            List<ISupportsMetadata> deleteItems = new List<ISupportsMetadata>();
            List<ReferenceItem> deleteRefItems = new List<ReferenceItem>();

            List<string> deletedItems = new List<string>();

            for (int i = 0; i < _BeignUsedGrid.Rows.Count; i++)
            {
                ReferenceItem refItem = (ReferenceItem)_BeignUsedGrid.Rows[i];
                if (refItem.ToBeDeleted)
                {
                    var data = _viewModel.ModelReference.DataServer.ResolvePointer(refItem.Locator);

                    // The `as` cast yields null when the resolved object is not a
                    // BackboneDataItem, and item.Pointer would then throw on the next line.
                    BackboneDataItem item = _viewModel.ModelReference.DataServer[data] as BackboneDataItem;

                    if (_viewModel.ModelReference.DataServer.CanDelete(item.Pointer))
                    {
                        deleteItems.Add(item);
                        deleteRefItems.Add(refItem);
                    }
                    else
                    {
                        MessageBox.Show(string.Format(Properties.Resources.InfoMessageNoPermissionsToDelete, Properties.Resources.Item.ToLower(), item.Name, Environment.NewLine, '\t'), "Data Manager");
                    }
                }
            }

            for (int i = 0; i < _NotBeignUsedGrid.Rows.Count; i++)
            {
                ReferenceItem refItem = (ReferenceItem)_NotBeignUsedGrid.Rows[i];
                if (refItem.ToBeDeleted)
                {
                    var data = _viewModel.ModelReference.DataServer.ResolvePointer(refItem.Locator);

                    BackboneDataItem item = _viewModel.ModelReference.DataServer[data] as BackboneDataItem;

                    if (_viewModel.ModelReference.DataServer.CanDelete(item.Pointer))
                    {
                        deleteItems.Add(item);
                        deleteRefItems.Add(refItem);
                    }
                    else
                    {
                        MessageBox.Show(string.Format(Properties.Resources.InfoMessageNoPermissionsToDelete, Properties.Resources.Item.ToLower(), item.Name, Environment.NewLine, '\t'), Properties.Resources.Module);
                    }

                }
            }

            int itemsCount = deleteItems.Count;


            // With two or more items, answering No returns before any deletion, and result stays
            // Yes for the loop below. With one item, result is still No here and gets set by the
            // per-item prompt.
            if (itemsCount > 1)
            {
                result = MessageBox.Show(string.Format(Properties.Resources.ConfirmTextMultiSelection, itemsCount)
                    , Properties.Resources.DeleteMultipleItems, MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No);
                if (result == MessageBoxResult.No)
                {
                    return;
                }


            }

            for (int i = 0; i < deleteItems.Count; i++)
            {
                ISupportsMetadata metaObj = deleteItems[i];
                if (metaObj is BackboneDataFolder)
                {
                    // Folder entries are deleted only when result is already Yes. Their paths are
                    // not added to deletedItems, so their rows stay in the grids.
                    if (result == MessageBoxResult.Yes)
                    {
                        try
                        {
                            _viewModel.ModelReference.DataServer.Delete(((BackboneDataFolder)metaObj).Pointer);
                        }
                        catch (Exception ec)
                        {
                            MessageBox.Show(string.Format("{0}\n {1}", Properties.Resources.ErrorWhileDeleting, ec.Message));
                            // The exception is shown and then rethrown, so remaining items are not
                            // processed and the grid cleanup below does not run.
                            throw;
                        }
                    }

                }
                else
                {
                    if (metaObj is BackboneDataItem)
                    {
                        if (itemsCount == 1)
                        {
                            result = MessageBox.Show(string.Format(Properties.Resources.ConfirmTextDeleteItemOrFolder, Properties.Resources.Item.ToLower(), (((BackboneDataItem)metaObj).Name), Environment.NewLine, '\t'),
                            string.Format(Properties.Resources.ConfirmCaptionDeleteItemOrFolder, Properties.Resources.Item)
                            , MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No);
                        }
                        if (result == MessageBoxResult.Yes)
                        {
                            try
                            {
                                _viewModel.ModelReference.DataServer.Delete(((BackboneDataItem)metaObj).Pointer);
                                deletedItems.Add(((BackboneDataItem)metaObj).Pointer.FullPath);
                            }
                            catch (Exception ec)
                            {
                                MessageBox.Show(string.Format("{0}\n {1}", Properties.Resources.ErrorWhileDeleting, ec.Message));
                                throw;
                            }
                        }

                    }
                }
            }

            for (int i = 0; i < deleteRefItems.Count; ++i)
            {
                // Matching is by string: a row's Locator must equal the deleted pointer's
                // FullPath. Rows whose deletion was declined or refused therefore stay listed and
                // keep their tick.
                if (deletedItems.Contains(deleteRefItems[i].Locator))
                {
                    if (_viewModel.BeignUsed.Contains(deleteRefItems[i]))
                    {
                        _viewModel.BeignUsed.Remove(deleteRefItems[i]);

                    }
                    else
                    {
                        if (_viewModel.NotBeignUsed.Contains(deleteRefItems[i]))
                        {
                            _viewModel.NotBeignUsed.Remove(deleteRefItems[i]);
                        }
                    }

                }
            }

            _NotBeignUsedGrid.Unselect_All();
            _BeignUsedGrid.Unselect_All();

            // All() returns true on an empty sequence, so the count guard keeps the header box
            // unticked once a grid is emptied. For example, 2 rows both ticked give true; 0 rows
            // give false.
            _viewModel.AllWithRefTrue = _viewModel.BeignUsed.Count > 0 ? _viewModel.BeignUsed.All(o => o.ToBeDeleted) : false;
            _viewModel.AllWithouthRefTrue = _viewModel.NotBeignUsed.Count > 0 ? _viewModel.NotBeignUsed.All(o => o.ToBeDeleted) : false;

            // The references grid shows the uses of a row that may just have been removed, so it
            // is emptied along with its caption.
            _viewModel.ItemReferences.Clear();
            _txBlockRef.Text = "";
        }

        /// <summary>
        /// Replaces the DataGrid's own sorting. A column with no direction, or one sorted
        /// descending, becomes ascending; an ascending column becomes descending. DoManualSort then
        /// reorders, and Handled stops the built-in sort from running as well.
        /// </summary>
        private void DoGridSort(object sender, DataGridSortingEventArgs e)
        {
            var grid = sender as StandardGridControl;

            if (e.Column.SortDirection.HasValue
                && e.Column.SortDirection.Value != ListSortDirection.Descending)
            {
                e.Column.SortDirection = ListSortDirection.Descending;
            }
            else
                e.Column.SortDirection = ListSortDirection.Ascending;

            GridControlHelperResult.DoManualSort(grid);
            e.Handled = true;
        }


        private void ExecutePaste(object sender, ExecutedRoutedEventArgs e)
        {
            if (_viewModel == null)
            {
                return;
            }
            _viewModel.PasteCommand.Execute(this);
        }

        /// <summary>
        /// Creates the command on first request and stores it in the slot indexed by the enum
        /// value. Paste is 0, so it lands in slot 0 of the one-element array. Later calls return
        /// the same instance.
        /// </summary>
        private static RoutedCommand GetCommand(LocalCommandId commandId)
        {
            int commandIndex = (int)commandId;
            RoutedCommand routedCommand = _InternalCommands[commandIndex];
            if (routedCommand == null)
            {
                routedCommand = new RoutedCommand(
                    commandId.ToString(),
                    typeof(RelatedItemsDialog));
                _InternalCommands[commandIndex] = routedCommand;
            }
            return routedCommand;
        }

        /// <summary>
        /// BeginInit/EndInit brackets the UriSource assignment so the bitmap loads once, with the
        /// URI set.
        /// </summary>
        private static BitmapImage GetImage(string imageUri)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(imageUri, UriKind.RelativeOrAbsolute);
            image.EndInit();
            return image;
        }

        /// <summary>
        /// Adds a random offset from -variance up to variance-1, since the upper bound of Next is
        /// exclusive, and redraws until the result is not negative. For example, originalPosition
        /// 10 and variance 20 give candidates from -10 to 29, and any negative draw is retried. A
        /// new Random is created per call.
        /// </summary>
        private double GetPositiveLocation(double originalPosition, int variance)
        {
            Random r = new Random();
            double location = originalPosition;
            location += r.Next(-variance, variance);
            while (location < 0)
            {
                location = originalPosition;
                location += r.Next(-variance, variance);
            }
            return location;
        }

        /// <summary>
        /// Reads the saved size and splitter values, with defaults of 1100x800 for the window,
        /// 300:700 for rows 0 and 2, and 350:400 for columns 0 and 2. Star units make these values
        /// proportions, so rows 0 and 2 share their star space 3:7 by default.
        /// </summary>
        private void GetUserPreferedSettings()
        {

            if (_viewModel != null)
            {
                Width = _viewModel.GetUserSavedSetting("width", 1100);
                Height = _viewModel.GetUserSavedSetting("height", 800);

                GridLength _heightR0 = new GridLength(_viewModel.GetUserSavedSetting("SplitterHorizontalPosR0", 300), GridUnitType.Star);
                GridLength _heightR2 = new GridLength(_viewModel.GetUserSavedSetting("SplitterHorizontalPosR2", 700), GridUnitType.Star);

                if (_heightR0.IsStar)
                {
                    _globalDialogGrid.RowDefinitions[0].Height = _heightR0;
                }
                if (_heightR2.IsStar)
                {
                    _globalDialogGrid.RowDefinitions[2].Height = _heightR2;
                }

                GridLength _widthC0 = new GridLength(_viewModel.GetUserSavedSetting("SplitterVerticalPosC0", 350), GridUnitType.Star);
                GridLength _widthC2 = new GridLength(_viewModel.GetUserSavedSetting("SplitterVerticalPosC2", 400), GridUnitType.Star);

                if (_widthC0.IsStar)
                {
                    _BottomGrid.ColumnDefinitions[0].Width = _widthC0;
                }
                if (_widthC2.IsStar)
                {
                    _BottomGrid.ColumnDefinitions[2].Width = _widthC2;
                }
            }
        }

        /// <summary>
        /// CanExecute is written only when a view model exists; after closing, the routed default
        /// of false stands.
        /// </summary>
        private void OnCanExecutePaste(object sender, CanExecuteRoutedEventArgs e)
        {
            bool handled = false;
            if (_viewModel != null)
            {
                if (_viewModel.PasteCommand.CanExecute(null))
                {
                    handled = true;
                }
                e.CanExecute = handled;
            }
        }

        /// <summary>
        /// Restores the arrow cursor set by LocateItems. A grid whose collection is empty gets its
        /// placeholder text reset to empty.
        /// </summary>
        private void ReferenceLookupComplete()
        {
            this.Cursor = Cursors.Arrow;
            if (_viewModel.BeignUsed.Count == 0)
            {
                SetupGridInitializingText(_BeignUsedGrid, string.Empty);
            }

            if (_viewModel.NotBeignUsed.Count == 0)
            {
                SetupGridInitializingText(_NotBeignUsedGrid, string.Empty);
            }
        }

      



        /// <summary>
        /// Applies the header tick to every row, but only when the header was clicked directly, or
        /// when no row is ticked yet. When a row click changes AllWithRefTrue, the bound header
        /// fires Unchecked too. With rows A and B both ticked, unticking A sets the flag false; B
        /// is still ticked and the flag is clear, so B is left alone.
        /// </summary>
        private void Refresh_Checked_BeignUsedGrid(bool value)
        {

            bool areThereCheckedRows = _BeignUsedGrid.Rows.OfType<ReferenceItem>().Any(x => x.ToBeDeleted);
            if (_workingOnHeaderColumnWith || !areThereCheckedRows)
            {
                for (int i = 0; i < _BeignUsedGrid.Rows.Count; ++i)
                {
                    ReferenceItem refItem = (ReferenceItem)_BeignUsedGrid.Rows[i];
                    refItem.ToBeDeleted = value;
                }
            }
        }

        /// <summary>
        /// Same guard as Refresh_Checked_BeignUsedGrid, using _workingOnHeaderColumnWithouth and
        /// the not-used rows.
        /// </summary>
        private void Refresh_Checked_NotBeignUsedGrid(bool value)
        {

            bool areThereCheckedRows = _NotBeignUsedGrid.Rows.OfType<ReferenceItem>().Any(x => x.ToBeDeleted);
            if (_workingOnHeaderColumnWithouth || !areThereCheckedRows)
            {
                for (int i = 0; i < _NotBeignUsedGrid.Rows.Count; ++i)
                {
                    ReferenceItem refItem = (ReferenceItem)_NotBeignUsedGrid.Rows[i];
                    refItem.ToBeDeleted = value;
                }
            }
        }


        /// <summary>
        /// Sizes are truncated to whole units: a width of 1099.6 is stored as 1099.
        /// </summary>
        private void SaveUserPreferredSizes()
        {
            if (_viewModel != null)
            {
                _viewModel.SaveUserSetting("width", (int)Width);
                _viewModel.SaveUserSetting("height", (int)Height);

            }
        }

        /// <summary>
        /// Star values are stored truncated to int, so 312.7* is saved as 312. Rows that are not
        /// star-sized are not saved, and GetUserPreferedSettings then falls back to its defaults
        /// for them.
        /// </summary>
        private void SaveUserPreferredSplitterHorizontalPosition()
        {
            if (_viewModel != null)
            {
                if (_globalDialogGrid.RowDefinitions[0].Height.IsStar)
                {
                    _viewModel.SaveUserSetting("SplitterHorizontalPosR0", (int)(_globalDialogGrid.RowDefinitions[0].Height.Value));
                }

                if (_globalDialogGrid.RowDefinitions[2].Height.IsStar)
                {
                    _viewModel.SaveUserSetting("SplitterHorizontalPosR2", (int)(_globalDialogGrid.RowDefinitions[2].Height.Value));
                }


            }
        }

        private void SaveUserPreferredSplitterVerticalPosition()
        {
            if (_viewModel != null)
            {
                if (_BottomGrid.ColumnDefinitions[0].Width.IsStar)
                {
                    _viewModel.SaveUserSetting("SplitterVerticalPosC0", (int)(_BottomGrid.ColumnDefinitions[0].Width.Value));
                }

                if (_BottomGrid.ColumnDefinitions[2].Width.IsStar)
                {
                    _viewModel.SaveUserSetting("SplitterVerticalPosC2", (int)(_BottomGrid.ColumnDefinitions[2].Width.Value));
                }


            }
        }

        /// <summary>
        /// Switches the grid to its text-control placeholder mode and sets the message; an empty
        /// message clears it.
        /// </summary>
        private void SetupGridInitializingText(StandardGridControl grid, string msg)
        {
            grid.InitialTextModeHandling = StandardGridControl.InitialTextMode.TextControl;
            grid.InitializeText = msg;
        }

        private void SizeChanged_Dialog(object sender, SizeChangedEventArgs e)
        {
            SaveUserPreferredSizes();
        }

        /// <summary>
        /// Starts at most one 100 ms timer. Further collection changes inside that window find
        /// _sortTimer set and return, so a burst of adds gives one re-sort. lockTaken makes sure
        /// the finally block releases the monitor only if it was acquired.
        /// </summary>
        private void SortTimerStart()
        {
            bool lockTaken = false;
            object mutex = null;
            try
            {
                System.Threading.Monitor.Enter(mutex = _sortTimerLock, ref lockTaken);
                if (_sortTimer != null)
                {
                    return;
                }
                _sortTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Normal);
                _sortTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
                _sortTimer.Tick += new EventHandler(SortTimer_Tick);
                _sortTimer.Start();
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(mutex);
                }
            }
        }

        /// <summary>
        /// Unhooks and drops the timer so the next SortTimerStart can create a fresh one.
        /// </summary>
        private void SortTimerStop()
        {
            if (_sortTimer != null)
            {
                _sortTimer.Stop();
                _sortTimer.IsEnabled = false;
                _sortTimer.Tick -= new EventHandler(SortTimer_Tick);
                _sortTimer = null;
            }
        }

        /// <summary>
        /// The timer is stopped before sorting, so each burst sorts both tick grids once. The
        /// references grid is not re-sorted here.
        /// </summary>
        private void SortTimer_Tick(object sender, EventArgs e)
        {
            SortTimerStop();
            GridControlHelperResult.DoManualSort(_NotBeignUsedGrid);
            GridControlHelperResult.DoManualSort(_BeignUsedGrid);
        }

        /// <summary>
        /// Splitter positions are saved before the view model closes. Handlers attached in the
        /// build methods and Window_Initialized are detached. Nulling the grid fields makes
        /// Delete_CanExecute skip its scan afterwards.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (_viewModel != null)
            {
                SaveUserPreferredSplitterHorizontalPosition();
                SaveUserPreferredSplitterVerticalPosition();
                _viewModel.BeignUsed.CollectionChanged -= BeignUsed_CollectionChanged;
                _viewModel.NotBeignUsed.CollectionChanged -= WithoutRefernces_CollectionChanged;
                _viewModel.Close();
            }
            this.SizeChanged -= SizeChanged_Dialog;
            ((UIElement)_BeignUsedGrid).MouseLeftButtonUp -= _BeignUsedGrid_MouseLeftButtonUp;
            _BeignUsedGrid.GridSelectionChanged -= _BeignUsedGrid_GridSelectionChanged;
            ((UIElement)_NotBeignUsedGrid).MouseLeftButtonUp -= _NotBeignUsedGrid_MouseLeftButtonUp;
            _BeignUsedGrid = null;
            _NotBeignUsedGrid = null;
            _viewModel = null;
        }

        /// <summary>
        /// Settings are applied before SizeChanged is hooked, so restoring the saved size does not
        /// save it straight back.
        /// </summary>
        private void Window_Initialized(object sender, EventArgs e)
        {
            GetUserPreferedSettings();
            this.SizeChanged += SizeChanged_Dialog;
        }

        /// <summary>
        /// Each change to the not-used collection schedules a re-sort and refreshes the cursor and
        /// empty-grid text.
        /// </summary>
        private void WithoutRefernces_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SortTimerStart();
            ReferenceLookupComplete();
        }

        /// <summary>
        /// Only the first added item is used, which fits the grid's single selection mode. Removals
        /// alone leave the references grid unchanged.
        /// </summary>
        private void _BeignUsedGrid_GridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                _selectedRefItem = e.AddedItems[0] as ReferenceItem;
                _txBlockRef.Text = Properties.Resources.ItemUsing + _selectedRefItem.Name;
                _viewModel.BuildReferencesCollection(_selectedRefItem);
            }
        }

        /// <summary>
        /// Clears the other grid's selection so one entry at a time drives the references grid. A
        /// left click in column 0 flips the row's tick. The header flag is then cleared before
        /// AllWithRefTrue is updated, so the header's Checked/Unchecked echo does not overwrite
        /// other rows.
        /// </summary>
        private void _BeignUsedGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            StandardGridControl sgrid = (StandardGridControl)sender;
            ReferenceItem refItem = (ReferenceItem)sgrid.ActiveRecord;
            if (refItem != null)
            {
                _NotBeignUsedGrid.Unselect_All();

                if (e.ChangedButton == MouseButton.Left && sgrid.CurrentColumn.DisplayIndex == 0)
                {
                    refItem.ToBeDeleted = !refItem.ToBeDeleted;
                }
                _txBlockRef.Text = Properties.Resources.ItemUsing + refItem.Name;
                _viewModel.BuildReferencesCollection(refItem);
                _workingOnHeaderColumnWith = false;
                _viewModel.AllWithRefTrue = _viewModel.BeignUsed.All(o => o.ToBeDeleted);

            }
        }

        /// <summary>
        /// The preview event fires before MouseLeftButtonUp, so a click whose source is a CheckBox
        /// marks the header as the origin. The bubbling handler clears the mark again when a row is
        /// active.
        /// </summary>
        private void _BeignUsedGrid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CheckBox checkBox = e.OriginalSource as CheckBox;
            if (checkBox != null)
            {
                _workingOnHeaderColumnWith = true;
            }
        }

        /// <summary>
        /// Row items are assumed to be ReferenceItem; each loaded row gets a new tooltip built from
        /// that item's thumbnail metadata.
        /// </summary>
        private void _Grid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            if (e.Row != null)
            {
                var refItem = (ReferenceItem)e.Row.Item;
                e.Row.ToolTip = Create_ToolTip(refItem.ThumbnailData);
            }
        }

        /// <summary>
        /// Works like the used grid's handler, but it also puts the entry's location in the title.
        /// It clears the references grid because entries that are not used have no references to
        /// list.
        /// </summary>
        private void _NotBeignUsedGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            StandardGridControl sgrid = (StandardGridControl)sender;
            ReferenceItem refItem = (ReferenceItem)sgrid.ActiveRecord;
            if (refItem != null)
            {
                _BeignUsedGrid.Unselect_All();
                Title = Properties.Resources.FileCleanTitle + refItem.Location;
                if (e.ChangedButton == MouseButton.Left && sgrid.CurrentColumn.DisplayIndex == 0)
                {
                    refItem.ToBeDeleted = !refItem.ToBeDeleted;

                }
                _workingOnHeaderColumnWithouth = false;
                _viewModel.AllWithouthRefTrue = _viewModel.NotBeignUsed.All(o => o.ToBeDeleted);
                _viewModel.ItemReferences.Clear();
            }
        }

        private void _NotBeignUsedGrid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CheckBox checkBox = e.OriginalSource as CheckBox;
            if (checkBox != null)
            {
                _workingOnHeaderColumnWithouth = true;
            }
        }

        /// <summary>
        /// Joins the strings with CRLF, putting no separator before the first. ["a", "b"] gives
        /// "a\r\nb", and an empty collection gives "".
        /// </summary>
        private string _Process_ThumbnailData(ObservableCollection<string> _thumbnailData)
        {
            var culture = new CultureInfo("en-US");
            string metaValue = "";
            foreach (var item in _thumbnailData)
            {
                if (metaValue.Length > 0)
                {
                    metaValue += "\r\n";
                }
                metaValue += Convert.ToString(item, culture);

            }
            return metaValue;
        }

        #endregion private

        #region clicks and changed

        /// <summary>
        /// An empty collection shows the initial message. A single entry with an empty locator is
        /// shown as the no-references message instead of a real row. Every change also schedules
        /// the debounced re-sort.
        /// </summary>
        private void BeignUsed_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_viewModel.BeignUsed.Count == 0)
            {
                SetupGridInitializingText(_BeignUsedGrid, Properties.Resources.ReferencedByInitialMessage);
            }
            else
            if (_viewModel.BeignUsed.Count == 1)
            {
                ReferenceLookupComplete();
                if (string.IsNullOrEmpty(_viewModel.BeignUsed[0].Locator))
                {
                    SetupGridInitializingText(_BeignUsedGrid, Properties.Resources.ReferencedByNoReferencesMessage);
                }
            }
            SortTimerStart();
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            Close();
        }



        #endregion clicks and changed

        #region command implementation

        /// <summary>
        /// IsChecked.Value assumes a two-state header box; a null (indeterminate) value would
        /// throw.
        /// </summary>
        private void Checked_Changed_WithRel(object sender, RoutedEventArgs e)
        {
            CheckBox checkBoxSender = sender as CheckBox;
            Refresh_Checked_BeignUsedGrid(checkBoxSender.IsChecked.Value);
        }

        private void Checked_Changed_WithoutRel(object sender, RoutedEventArgs e)
        {
            CheckBox checkBoxSender = sender as CheckBox;
            Refresh_Checked_NotBeignUsedGrid(checkBoxSender.IsChecked.Value);
        }

        private void ComboBox_DropDownClosed(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Makes the view model re-query CanExecute so the menu items reflect the current selection
        /// when the menu opens.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.RaiseCanExecuteChanged();
            }
        }
        /// <summary>
        /// Only sets the view model's _blockCollectionChanged flag; the command bound to the same
        /// menu item runs separately.
        /// </summary>
        private void RelMenu_Click(object sender, EventArgs e)
        {
            _viewModel._blockCollectionChanged = true;
        }

        #endregion command implementation

    }
}
