/*
 * Builds and runs a WPF window with two grids of related items for one item held in an
 * ItemReferenceViewModel: the items that reference it and the items it uses. The constructor gives
 * the view model this window as its Owner and builds each grid's columns, cell templates and
 * context menu in code. It then sets the DataContext, so bindings declared in the window's markup
 * resolve against the same view model. Double-clicks and history combo box picks pass a locator or
 * a history index to the view model. Changes to the view model's ReferencedBy collection then set
 * the grids' placeholder text and the cursor. Window size and splitter height are read from and
 * written back to per-user settings through the view model, and Closing detaches handlers and
 * releases references.
 */
using Daltemex.Controls.Dialogs;
namespace Daltemex.Controls.RelationshipLookup {
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Specialized;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Markup;
    using Infralution.Localization.Wpf;
    using Daltemex.Controls.StandardGrid;
    using Daltemex.Data;
    using Daltemex.Moxie.ImageResources;
    
    
    public partial class RelatedItemsDialog : System.Windows.Window {
        
        /// <summary>
        /// Re-entry guard for both history combo box handlers: while SelectFromHistory runs, any
        /// SelectionChanged raised during that call is ignored, so one user pick causes at most one
        /// history jump.
        /// </summary>
        private bool processingSelection;
        /// <summary>
        /// When false, Window_Loaded moves Left and Top by a random offset before the saved size is
        /// applied.
        /// </summary>
        private bool _firstInstance;
        /// <summary>
        /// The three converters are created once in the constructor and shared by every cell
        /// template. They must exist before the grids are built, because each template captures the
        /// instance when it is created.
        /// </summary>
        private ReferenceTypeToOpacityConverter _referenceOpacityConverter;
        private ReferenceTypeToImageSourceConverter _referenceTypeImageConverter;
        private ReferenceTypeToTypeNameConverter _referenceTypeNameConverter;
        /// <summary>
        /// Style applied to cell and header TextBlocks. It stays null if loading the resource
        /// throws, and each template builder then leaves Style unset.
        /// </summary>
        private System.Windows.Style _toolTipStyle;
        private ItemReferenceViewModel _viewModel;

        /// <summary>
        /// The order matters. InitializeComponent creates the named grids that the Build calls use,
        /// and the converters and tool tip style must exist before the templates that capture them
        /// are built. DataContext is set last, once both grids are bound.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="Long but straight forward to evaluate.")]
        public RelatedItemsDialog(ItemReferenceViewModel viewModel, bool firstInstance) {
            _viewModel = viewModel;
            _viewModel.Owner = this;
            _firstInstance = firstInstance;
            InitializeComponent();
            _referenceTypeImageConverter = new ReferenceTypeToImageSourceConverter();
            _referenceOpacityConverter = new ReferenceTypeToOpacityConverter();
            _referenceTypeNameConverter = new ReferenceTypeToTypeNameConverter();
            // Must run before the grids are built: templates read _toolTipStyle only when they are
            // created, so a later load would leave every column unstyled.
            LoadToolTipStyleResource();
            BuildReferencedByGrid(viewModel);
            BuildReferencedUsingGrid(viewModel);
            this.DataContext = viewModel;
        }
        
        /// <summary>
        /// The backward list passes true as the second argument of SelectFromHistory, and the
        /// forward handler passes false. Both handlers share the same guard flag.
        /// </summary>
        private void BackwardComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            var comboBox = sender as ComboBox;
            if (!processingSelection && comboBox != null) {
                processingSelection = true;
                _viewModel.SelectFromHistory(comboBox.SelectedIndex, true);
                processingSelection = false;
            }
        }
        
        /// <summary>
        /// Starts the grid with its initial placeholder text. Only this grid watches its
        /// collection: ReferencedBy_CollectionChanged updates the placeholder text of both grids.
        /// </summary>
        private void BuildReferencedByGrid(ItemReferenceViewModel viewModel) {
            SetupGridInitializingText(_referencedByGrid, Properties.Resources.ReferencedByInitialMessage);
            _referencedByGrid.Columns.Add(CreateColumn(ReferenceColumnsEnum.ThumbnailImagePath));
            _referencedByGrid.Columns.Add(CreateColumn(ReferenceColumnsEnum.Name));
            _referencedByGrid.Columns.Add(CreateColumn(ReferenceColumnsEnum.Location));
            
            _referencedByGrid.BindData(viewModel.ReferencedBy);
            // Window_Closing removes this with a new delegate to the same method and target, which
            // delegate equality treats as the same handler.
            viewModel.ReferencedBy.CollectionChanged += new NotifyCollectionChangedEventHandler(ReferencedBy_CollectionChanged);
            _referencedByGrid.ContextMenu = CreateContentMenu(_referencedByGrid);
            _referencedByGrid.ContextMenu.Opened += new RoutedEventHandler(ContextMenu_Opened);
            _referencedByGrid.MouseDoubleClick += new MouseButtonEventHandler(Grid_MouseDoubleClick);
        }
        
        private void BuildReferencedUsingGrid(ItemReferenceViewModel viewModel) {
            // Starts with ReferencingFailedMessage as its placeholder. This grid has no
            // CollectionChanged handler of its own, so it depends on
            // ReferencedBy_CollectionChanged to reset its text.
            SetupGridInitializingText(_UsingGrid, Properties.Resources.ReferencingFailedMessage);
            _UsingGrid.Columns.Add(CreateColumn(ReferenceColumnsEnum.ThumbnailImagePath));
            _UsingGrid.Columns.Add(CreateColumn(ReferenceColumnsEnum.Name));
            _UsingGrid.Columns.Add(CreateColumn(ReferenceColumnsEnum.Location));
            _UsingGrid.BindData(viewModel.ReferencesUsedByThisItem);
            _UsingGrid.ContextMenu = CreateContentMenu(_UsingGrid);
            _UsingGrid.ContextMenu.Opened += new RoutedEventHandler(ContextMenu_Opened);
            _UsingGrid.MouseDoubleClick += new MouseButtonEventHandler(Grid_MouseDoubleClick);
        }
        
        private void ComboBox_DropDownClosed(object sender, System.EventArgs e) {
        }
        
        /// <summary>
        /// Both grids' menus share this handler. It asks the view model to re-raise
        /// CanExecuteChanged each time a menu opens, so the four commands re-evaluate their enabled
        /// state against the current grid.
        /// </summary>
        void ContextMenu_Opened(object sender, RoutedEventArgs e) {
            if (_viewModel != null) {
                _viewModel.RaiseCanExecuteChanged();
            }
        }
        
        /// <summary>
        /// The enum name is used for both SortMemberPath and the cell binding path, so the row
        /// items need properties named ThumbnailImagePath, Name and Location. Header holds the enum
        /// value itself, which the header template turns into localized text.
        /// </summary>
        private DataGridColumn CreateColumn(ReferenceColumnsEnum column) {
            return new DataGridTemplateColumn {
                        CellTemplate = GetColumnCellTemplate(column),
                        CanUserResize = true,
                        CanUserSort = true,
                        CanUserReorder = true,
                        SortMemberPath = column.ToString(),
                        Width = GetWidthOfColumn(column),
                        Header = column,
                        HeaderTemplate = GetColumnHeaderTemplate(), };
        }
        
        /// <summary>
        /// Each grid gets its own menu with four items and one separator. The commands come from
        /// the view model and are shared, and the grid is passed as CommandParameter so each
        /// command can tell which grid's selection to act on.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification="Used within WPF context menu.")]
        private System.Windows.Controls.ContextMenu CreateContentMenu(StandardGridControl grid) {
            ContextMenu contextMenu = new ContextMenu();
            
            // ..Open
            MenuItem openMenuItem = new MenuItem();
            openMenuItem.Header = Properties.Resources.MenuOpen;
            openMenuItem.Command = _viewModel.OpenCommand;
            openMenuItem.CommandParameter = grid;
            Image openImage = new Image();
            openImage.Height = 16d;
            openImage.SnapsToDevicePixels = true;
            // Every menu icon is 16 units high with pixel snapping. The icon's width follows from
            // the image's aspect ratio.
            openImage.Source = ImageDpiHelper.GetImageResourse("Common/HeaderToolbar/Open_Small");
            openMenuItem.Icon = openImage;
            contextMenu.Items.Add(openMenuItem);
            
            // ..Copy Item Location
            MenuItem copyMenuItem = new MenuItem();
            copyMenuItem.Header = Properties.Resources.MenuCopyLocation;
            copyMenuItem.Command = _viewModel.CopyLocationCommand;
            copyMenuItem.CommandParameter = grid;
            Image copyImage = new Image();
            
            copyImage.SnapsToDevicePixels = true;
            copyImage.Height = 16d;
            copyImage.Source = ImageDpiHelper.GetImageResourse("Common/Edit/Copy_Small");
            copyMenuItem.Icon = copyImage;
            contextMenu.Items.Add(copyMenuItem);
            
            // seperator
            contextMenu.Items.Add(new Separator());
            
            // ..Relationships
            MenuItem relationshipMenuItem = new MenuItem();
            relationshipMenuItem.Header = Properties.Resources.MenuRelationships;
            relationshipMenuItem.Command = _viewModel.RelationshipsCommand;
            relationshipMenuItem.CommandParameter = grid;
            Image relationshipImage = new Image();
            relationshipImage.Height = 16d;
            relationshipImage.SnapsToDevicePixels = true;
            relationshipImage.Source = ImageDpiHelper.GetImageResourse("Modules/Datamanager/Misc/Relationship_Small");
            relationshipMenuItem.Icon = relationshipImage;
            contextMenu.Items.Add(relationshipMenuItem);
            
            // .. Relationships in new window
            MenuItem relationshipNewWindowMenuItem = new MenuItem();
            relationshipNewWindowMenuItem.Header = Properties.Resources.MenuRelationshipInNewWindow;
            relationshipNewWindowMenuItem.Command = _viewModel.NewRelationshipDialogCommand;
            relationshipNewWindowMenuItem.CommandParameter = grid;
            Image relationshipNewWindowImage = new Image();
            relationshipNewWindowImage.Height = 16d;
            relationshipNewWindowImage.SnapsToDevicePixels = true;
            relationshipNewWindowImage.Source = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Table/Collection_Small");
            relationshipNewWindowMenuItem.Icon = relationshipNewWindowImage;
            contextMenu.Items.Add(relationshipNewWindowMenuItem);
            
            return contextMenu;
        }
        
        private void ForwardComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            var comboBox = sender as ComboBox;
            if (!processingSelection && comboBox != null) {
                processingSelection = true;
                _viewModel.SelectFromHistory(comboBox.SelectedIndex, false);
                processingSelection = false;
            }
        }
        
        /// <summary>
        /// Used for text cells. The path is the enum name, for example ReferenceColumnsEnum.Name
        /// binds to the row's Name property, one way only.
        /// </summary>
        private System.Windows.Data.BindingBase GetColumnCellBinding(ReferenceColumnsEnum column) {
            return new Binding {
                            Path = new PropertyPath(column.ToString()),
                            Mode = BindingMode.OneWay, };
        }
        
        /// <summary>
        /// The thumbnail column gets an icon-plus-text template. Every other column gets a single
        /// trimmed, non-wrapping TextBlock bound to its named property.
        /// </summary>
        private DataTemplate GetColumnCellTemplate(ReferenceColumnsEnum column) {
            switch (column) {
                case ReferenceColumnsEnum.ThumbnailImagePath:
                    return GetColumnImageWithTextCellTemplate(column);
                default:
                    var template = new DataTemplate();
                    var element = new FrameworkElementFactory(typeof(TextBlock));
                    element.SetValue(FrameworkElement.MarginProperty, new Thickness(6d, 0d, 6d, 0d));
                    element.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
                    element.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
                    // This binding has no Path, so the opacity converter receives the whole row
                    // item rather than one property of it.
                    element.SetBinding(UIElement.OpacityProperty, new Binding {
                                    Converter = _referenceOpacityConverter,
                                    Mode = BindingMode.OneWay});
                    if (_toolTipStyle != null) {
                        element.SetValue(FrameworkElement.StyleProperty, _toolTipStyle);
                    }
                    var binding = GetColumnCellBinding(column);
                    element.SetBinding(TextBlock.TextProperty, binding);
                    template.VisualTree = element;
                    return template;
            }
        }
        
        private DataTemplate GetColumnHeaderTemplate() {
            DataTemplate dataTemplate = new DataTemplate();
            FrameworkElementFactory frameworkElementFactory = new FrameworkElementFactory(typeof(TextBlock));
            frameworkElementFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(6d, 0d, 6d, 0d));
            frameworkElementFactory.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
            frameworkElementFactory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            // No Path: in a column header the data is the column's Header, which CreateColumn sets
            // to the enum value. The converter maps that value to the localized column title.
            frameworkElementFactory.SetBinding(TextBlock.TextProperty, new Binding {
                                Mode = BindingMode.OneWay,
                                Converter = new Dialogs.LocalizedEnumConverter(typeof(ReferenceColumnsEnum))});
            if (_toolTipStyle != null) {
                frameworkElementFactory.SetValue(FrameworkElement.StyleProperty, _toolTipStyle);
            }
            dataTemplate.VisualTree = frameworkElementFactory;
            return dataTemplate;
        }
        
        /// <summary>
        /// Binds the image to the row's ThumbnailImagePath property, passed through the shared
        /// image converter.
        /// </summary>
        private System.Windows.Data.BindingBase GetColumnImageCellBinding(ReferenceColumnsEnum column) {
            return new Binding {
                            Path = new PropertyPath(column.ToString()),
                            Converter = _referenceTypeImageConverter,
                            Mode = BindingMode.OneWay,};
        }
        
        /// <summary>
        /// Builds a horizontal panel holding a 16 by 16 icon and a text. The icon comes from
        /// ThumbnailImagePath, and the text comes from the whole row item through the type name
        /// converter. Sorting this column still uses ThumbnailImagePath.
        /// </summary>
        private DataTemplate GetColumnImageWithTextCellTemplate(ReferenceColumnsEnum column) {
            DataTemplate dataTemplate = new DataTemplate();
            FrameworkElementFactory stackPanel = new FrameworkElementFactory(typeof(StackPanel));
            stackPanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            FrameworkElementFactory frameworkElementFactory = new FrameworkElementFactory(typeof(Image));
            var binding = GetColumnImageCellBinding(column);
            frameworkElementFactory.SetBinding(Image.SourceProperty, binding);
            frameworkElementFactory.SetValue(FrameworkElement.WidthProperty, 16d);
            frameworkElementFactory.SetValue(FrameworkElement.HeightProperty, 16d);
            frameworkElementFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(4d, 0d, 0d, 0d));
            stackPanel.AppendChild(frameworkElementFactory);
            frameworkElementFactory = new FrameworkElementFactory(typeof(TextBlock));
            frameworkElementFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(6d, 0d, 6d, 0d));
            frameworkElementFactory.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
            frameworkElementFactory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            if (_toolTipStyle != null) {
                frameworkElementFactory.SetValue(FrameworkElement.StyleProperty, _toolTipStyle);
            }
            // No Path here either, so the type name converter also receives the whole row item.
            frameworkElementFactory.SetBinding(TextBlock.TextProperty, new Binding {
                            Mode = BindingMode.OneWay,
                            Converter = _referenceTypeNameConverter});
            stackPanel.AppendChild(frameworkElementFactory);
            dataTemplate.VisualTree = stackPanel;
            return dataTemplate;
        }
        
        /// <summary>
        /// The offset is drawn from [-variance, variance - 1], because Random.Next excludes its
        /// upper bound. Draws repeat until the result is not negative, when such a result can be
        /// drawn; otherwise the first draw is kept. For example, a Left of 50
        /// with a variance of 100 gives a value in [-50, 49], redrawn until it is 0 or more.
        /// </summary>
        private double GetPositiveLocation(double originalPosition, int variance) {
            Random random = new Random();
            double ret = originalPosition;
            ret += random.Next(-variance, variance);
            while (ret < 0 && originalPosition + variance - 1 >= 0) {
                ret = originalPosition;
                ret += random.Next(-variance, variance);
            }
            return ret;
        }
        
        /// <summary>
        /// The defaults are 900 wide, 800 high and 230 for the splitter row when nothing is saved.
        /// Row 1 of _relationshipsDialogGrid is the same row that SaveUserPreferredSplitterPosition
        /// reads. This runs from Window_Loaded before the SizeChanged handlers are attached.
        /// </summary>
        private void GetUserPreferedSettings() {
            if (_viewModel != null) {
                Width = _viewModel.GetUserSavedSetting("width", 900);
                Height = _viewModel.GetUserSavedSetting("height", 800);
                var splitterGridLength = new GridLength(_viewModel.GetUserSavedSetting("splitter", 230));
                if (splitterGridLength.IsAbsolute) {
                    _relationshipsDialogGrid.RowDefinitions[1].Height = splitterGridLength;
                }
            }
        }
        
        /// <summary>
        /// Location is 550 wide, Name 200 and ThumbnailImagePath 130. Any other value falls back to
        /// 100.
        /// </summary>
        private DataGridLength GetWidthOfColumn(ReferenceColumnsEnum column) { 
            double width = 100d;
            switch (column) {
                case ReferenceColumnsEnum.Location:
                    width = 550d;
                    break;
                case ReferenceColumnsEnum.Name:
                    width = 200d;
                    break;
                case ReferenceColumnsEnum.ThumbnailImagePath:
                    width = 130d;
                    break;
            } 
            return new DataGridLength(width);
        }
        
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification="Catching all exceptions here")]
        void Grid_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            // Double-clicks 24 units or less below the grid's top edge are ignored. The event is
            // marked handled in every case.
            if (e.GetPosition(sender as IInputElement).Y > 24) {
                var grid = sender as StandardGridControl;
                if (grid != null &&
                    grid.SelectedItem != null &&
                    GridControlHelper.CanShowRelationships(grid)) {
                    // The locator stays empty when the item has no view permission, or when the
                    // cast or the property read throws. An empty locator leads to no action.
                    string locator = string.Empty;
                    try {
                        if (((ReferenceItem)grid.SelectedItem).HasViewPermission) {
                            locator = ((ReferenceItem)grid.SelectedItem).Locator;
                        }
                    } catch (Exception) {
                    }
                    if (!string.IsNullOrEmpty(locator)) {
                        LocateItem(locator);
                    }
                }
            }
            e.Handled = true;
        }
        
        /// <summary>
        /// Loads the dictionary from a pack URI and creates a TextBlock style that takes
        /// "TextBlockService" as its BasedOn. If the key is missing, the lookup gives null and the
        /// style has no base. If creating the style throws, the field stays null.
        /// </summary>
        private void LoadToolTipStyleResource() {
            var resourceDictionary = new ResourceDictionary();
            resourceDictionary.Source = new System.Uri("/Daltemex.Controls;component/StandardGrid/TextBlockServiceDictionary.xaml", System.UriKind.RelativeOrAbsolute);

            try {
                _toolTipStyle = new Style(typeof(TextBlock), resourceDictionary["TextBlockService"] as Style);
            } catch (Exception) {
                _toolTipStyle = null;
            }
        }
        
        /// <summary>
        /// Shows the wait cursor and hands the locator to the view model through LookupItemLocator.
        /// The cursor returns to Arrow only through ReferenceLookupComplete.
        /// </summary>
        private void LocateItem(string locator) {
            if (!string.IsNullOrEmpty(locator)) {
                this.Cursor = System.Windows.Input.Cursors.Wait;
                _viewModel.LookupItemLocator = locator;
            }
        }
        
        /// <summary>
        /// A count of 0 resets both placeholders, and a count of 1 restores the cursor. If that
        /// single item has an empty Locator, the ReferencedBy grid shows the no-references message.
        /// Counts above 1 change nothing. For example, if three items are added one at a time after
        /// a clear, the counts run 0, 1, 2, 3, and only the add that reaches 1 resets the cursor.
        /// </summary>
        void ReferencedBy_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (_viewModel.ReferencedBy.Count == 0) {
                SetupGridInitializingText(_UsingGrid, Properties.Resources.ReferencingFailedMessage);
                SetupGridInitializingText(_referencedByGrid, Properties.Resources.ReferencedByInitialMessage);
            } else if (_viewModel.ReferencedBy.Count == 1) {
                ReferenceLookupComplete();
                if (String.IsNullOrEmpty(_viewModel.ReferencedBy[0].Locator)) {
                    SetupGridInitializingText(_referencedByGrid, Properties.Resources.ReferencedByNoReferencesMessage);
                }
            }
        }
        
        private void ReferenceLookupComplete() {
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }
        
        /// <summary>
        /// Sizes are cast to int, so a width of 900.7 is saved as 900.
        /// </summary>
        private void SaveUserPreferredSizes() {
            if (_viewModel != null) {
                _viewModel.SaveUserSetting("width", (int)Width);
                _viewModel.SaveUserSetting("height", (int)Height);
            }
        }
        
        /// <summary>
        /// Reads the same row 1 that GetUserPreferedSettings writes. Only absolute heights are
        /// saved, so a star or Auto height is never written.
        /// </summary>
        private void SaveUserPreferredSplitterPosition() {
            if (_viewModel != null) {
                var splitterGridLength = _relationshipsDialogGrid.RowDefinitions[1].Height;
                if (splitterGridLength.IsAbsolute) {
                    var saveValue = _relationshipsDialogGrid.RowDefinitions[1].Height.Value;
                    _viewModel.SaveUserSetting("splitter", (int)saveValue);
                }
            }
        }
        
        /// <summary>
        /// Negative indexes are ignored. Otherwise it shows the wait cursor and resets both
        /// placeholders before asking the view model for the history entry.
        /// </summary>
        private void SelectItem(int index, bool backwardItemList) {
            if (index >= 0) {
                this.Cursor = System.Windows.Input.Cursors.Wait;
                SetupGridInitializingText(_UsingGrid, Properties.Resources.ReferencingFailedMessage);
                SetupGridInitializingText(_referencedByGrid, Properties.Resources.ReferencedByInitialMessage);
                _viewModel.SelectFromHistory(index, backwardItemList);
            }
        }
        
        /// <summary>
        /// Sets both the mode and the message. Each placeholder change in this window goes through
        /// here.
        /// </summary>
        private void SetupGridInitializingText(StandardGridControl grid, string msg) {
            grid.InitialTextModeHandling = StandardGridControl.InitialTextMode.Always;
            grid.InitializeText = msg;
        }
        
        /// <summary>
        /// Attached in Window_Loaded after the saved size is applied, so restoring settings does
        /// not immediately save them again.
        /// </summary>
        private void SizeChanged_Dialog(object sender, System.Windows.SizeChangedEventArgs e) {
            SaveUserPreferredSizes();
        }
        
        /// <summary>
        /// Fires whenever _UsingGrid changes size, and the splitter row height is saved each time.
        /// </summary>
        private void SizeChanged_SplitterPosition(object sender, System.Windows.SizeChangedEventArgs e) {
            SaveUserPreferredSplitterPosition();
        }
        
        /// <summary>
        /// Detaches the collection and size handlers, calls Close on the view model and nulls the
        /// fields. After this, the handlers that check _viewModel for null do nothing.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            if (_viewModel != null) {
                _viewModel.ReferencedBy.CollectionChanged -= new NotifyCollectionChangedEventHandler(ReferencedBy_CollectionChanged);
                _viewModel.Close();
            }
            SizeChanged -= new SizeChangedEventHandler(SizeChanged_Dialog);
            _UsingGrid.SizeChanged -= new SizeChangedEventHandler(SizeChanged_SplitterPosition);
            _referencedByGrid = null;
            _UsingGrid = null;
            _viewModel = null;
        }
        
        /// <summary>
        /// The order is a random offset for later instances, then the saved size and splitter, and
        /// only then the handlers that save them.
        /// </summary>
        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            if (!_firstInstance) {
                // not always the first instance, random position
                Left = GetPositiveLocation(Left, 100);
                Top = GetPositiveLocation(Top, 80);
            }
            GetUserPreferedSettings();
            SizeChanged += new SizeChangedEventHandler(SizeChanged_Dialog);
            _UsingGrid.SizeChanged += new SizeChangedEventHandler(SizeChanged_SplitterPosition);
        }
    }
}
