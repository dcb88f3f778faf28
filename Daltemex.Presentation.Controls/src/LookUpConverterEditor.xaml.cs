using Daltemex.Controls;
using Daltemex.Controls.Dialogs;
using Daltemex.Data;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Data.Converters;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using DataGrid = System.Windows.Controls.DataGrid;

namespace Daltemex.Presentation.Controls
{
    /// <summary>
    /// Interaction logic for LookUpConverterEditor.xaml
    /// </summary>
    public partial class LookUpConverterEditor : UserControl, INotifyPropertyChanged
    {
        #region Fields

        public static readonly DependencyProperty DialogsProperty = DependencyProperty.Register(
            "Dialogs",
            typeof(IDialogManager),
            typeof(LookUpConverterEditor),
            new UIPropertyMetadata(null));
        
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            "IsReadOnly",
            typeof(bool),
            typeof(LookUpConverterEditor),
            new UIPropertyMetadata(false, IsReadOnly_PropertyChanged));
        
        public static readonly DependencyProperty ClausesProperty = DependencyProperty.Register(
         "Clauses",
         typeof(ObservableCollection<LookUpConverterClause>),
         typeof(LookUpConverterEditor),
         new UIPropertyMetadata(null, Clauses_PropertyChanged));

        public static readonly DependencyProperty FallbackValueProperty = DependencyProperty.Register(
         "FallbackValue",
         typeof(string),
         typeof(LookUpConverterEditor),
         new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty UseFallbackValueProperty = DependencyProperty.Register(
         "UseFallbackValue",
         typeof(bool),
         typeof(LookUpConverterEditor),
         new UIPropertyMetadata(false));

        public static readonly DependencyProperty ShowAllButtons = DependencyProperty.Register(
            "ShowAllButtons",
            typeof(bool),
            typeof(LookUpConverterEditor),
            new UIPropertyMetadata(false));

        private bool _CodeSelection;
        #endregion

        #region Events

        /// <summary>
        /// Occurs when a property value is changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Occurs when the selected item(s) change in the grid. 
        /// </summary>
        public event EventHandler<SelectionChangedEventArgs> GridSelectionChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the selected row index in the grid.
        /// </summary>
        /// <value>
        /// The index of the selected row.
        /// </value>
        public int SelectedIndex
        {
            get { return _DefaultViewItemsGrid != null && _DefaultViewItemsGrid.InternalDataGrid != null ? _DefaultViewItemsGrid.InternalDataGrid.SelectedIndex : -1; }
        }

        /// <summary>
        /// Gets the selected items in the grid.
        /// </summary>
        /// <value>
        /// The selected items.
        /// </value>
        public IList SelectedItems
        {
            get { return _DefaultViewItemsGrid != null && _DefaultViewItemsGrid.InternalDataGrid != null ? _DefaultViewItemsGrid.InternalDataGrid.SelectedItems : null; }
        }

        /// <summary>
        /// Gets the first selected item in the grid.
        /// </summary>
        /// <value>
        /// The first selected item.
        /// </value>
        public object SelectedItem
        {
            get { return _DefaultViewItemsGrid != null && _DefaultViewItemsGrid.InternalDataGrid != null ? _DefaultViewItemsGrid.InternalDataGrid.SelectedItem : null; }
        }

        /// <summary>
        /// Determines if more than one item is selected.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is multi selected; otherwise, <c>false</c>.
        /// </value>
        public bool IsMultiSelected
        {
            get { return (_DefaultViewItemsGrid != null && _DefaultViewItemsGrid.InternalDataGrid != null) && _DefaultViewItemsGrid.InternalDataGrid.SelectedItems.Count > 1; }
        }

        /// <summary>
        /// Determines if the selection is multi selected and contiguous. This helps determine if the move up and down buttons are active when multi-selected.
        /// </summary>
        /// <value><c>true</c> if this instance is multi-selected; otherwise, <c>false</c>.</value>
        public bool IsMultiSelectionContiguous
        {
            get
            {
                if (_DefaultViewItemsGrid != null && _DefaultViewItemsGrid.InternalDataGrid != null)
                {
                    if (_DefaultViewItemsGrid.InternalDataGrid.SelectedItems == null)
                    {
                        return false;
                    }
                    // Rows are sorted by clause Index, so the result does not depend on the order
                    // in which they were clicked. For example, indexes 3, 4, 5 count as
                    // contiguous, while 3 and 5 do not. A single selected row returns false.
                    var selectedItems = _DefaultViewItemsGrid.InternalDataGrid.SelectedItems.OfType<LookUpConverterClause>().OrderBy(item => item.Index).ToArray();
                    if (selectedItems.Length > 1)
                    {
                        var lastIndex = selectedItems[0].Index;
                        for (var i = 1; i < selectedItems.Length; ++i)
                        {
                            var index = selectedItems[i].Index;
                            if (index != lastIndex + 1)
                            {
                                return false;
                            }
                            lastIndex = index;
                        }
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Gets the first selected item in the grid (by index, instead of grid.SelectedItems).
        /// </summary>
        /// <value>
        /// The first selected item.
        /// </value>
        public object FirstSelectedItem
        {
            get
            {
                return _DefaultViewItemsGrid != null && _DefaultViewItemsGrid.InternalDataGrid != null
                    ? _DefaultViewItemsGrid.InternalDataGrid.SelectedItems.OfType<LookUpConverterClause>().OrderBy(item => item.Index).FirstOrDefault()
                    : null;
            }
        }

        /// <summary>
        /// Gets the last selected item in the grid (uses index, not grid.SelectedItems).
        /// </summary>
        /// <value>
        /// The last selected item.
        /// </value>
        public object LastSelectedItem
        {
            get
            {
                if (_DefaultViewItemsGrid != null && _DefaultViewItemsGrid.InternalDataGrid != null)
                {
                    // This getter also moves focus to the row of the grid's SelectedItem. That row
                    // is not always the one it returns.
                    var dataGridRow = (DataGridRow)_DefaultViewItemsGrid.InternalDataGrid.ItemContainerGenerator.ContainerFromItem(_DefaultViewItemsGrid.SelectedItem);
                    if (dataGridRow != null)
                    {
                        dataGridRow.Focus();
                    }
                    return _DefaultViewItemsGrid.InternalDataGrid.SelectedItems.OfType<LookUpConverterClause>().OrderBy(item => item.Index).LastOrDefault();
                }
                return null;
            }
        }

        /// <summary>
        /// Gets or sets the dialogs.
        /// </summary>
        /// <value>
        /// The dialogs.
        /// </value>
        public IDialogManager Dialogs
        {
            get { return (IDialogManager)GetValue(DialogsProperty); }
            set { SetValue(DialogsProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the grid is read only.
        /// </summary>
        /// <value><c>true</c> if the grid is read only; otherwise, <c>false</c>.</value>
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Gets or sets the clauses of the LookUpConverter.
        /// </summary>
        /// <value>
        /// The clauses.
        /// </value>
        public ObservableCollection<LookUpConverterClause> Clauses
        {
            get { return (ObservableCollection<LookUpConverterClause>)GetValue(ClausesProperty); }
            set { SetValue(ClausesProperty, value); }
        }

        /// <summary>
        /// Gets or sets the fallback value.
        /// </summary>
        /// <value>The fallback value.</value>
        public string FallbackValue
        {
            get { return (string)GetValue(FallbackValueProperty); }
            set { SetValue(FallbackValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [use fallback value].
        /// </summary>
        /// <value><c>true</c> if [use fallback value]; otherwise, <c>false</c>.</value>
        public bool UseFallbackValue
        {
            get { return (bool)GetValue(UseFallbackValueProperty); }
            set { SetValue(UseFallbackValueProperty, value); }
        }
        #endregion

        #region Ctor

        public LookUpConverterEditor()
        {
            this.InitializeComponent();

            //Add DataGridCell style
            this._DefaultViewItemsGrid.InternalDataGrid.CellStyle = this._DefaultViewItemsGrid.Resources["StandardGridDataGridCellStyleForConverter"] as Style;

            // The control is its own DataContext at first. A DataContext set from outside replaces
            // it and fires DataContextChanged, which loads Clauses from the new value.
            this.DataContext = this;
            this.DataContextChanged += LookUpConverterEditor_DataContextChanged;
        }

        #endregion

        #region Methods
        /// <summary>
        /// Selected the item such that it is highlighted in the grid.
        /// </summary>
        /// <param name="index">The index of the item to select in the grid.</param>
        public void EnsureItemIsSelected(int index)
        {
            if (_DefaultViewItemsGrid != null && _DefaultViewItemsGrid.InternalDataGrid != null)
            {
                // Indexes outside 0 to Count-1 are ignored, but the code-selection flag is still
                // set and then cleared.
                var lastGoodIndex = -1;
                if (_DefaultViewItemsGrid.Items != null)
                {
                    lastGoodIndex = _DefaultViewItemsGrid.Items.Count - 1;
                }
                // The flag holds back GridSelectionChanged for selection changes made here. It is
                // a plain bool, so nested calls clear it at the first End.
                BeginCodeSelection();
                if (lastGoodIndex != -1 && index >= 0 && index <= lastGoodIndex)
                {
                    _DefaultViewItemsGrid.SelectedIndex = index;
                }
                EndCodeSelection();
            }
        }

        /// <summary>
        /// Selected the item such that it is highlighted in the grid.
        /// </summary>
        /// <param name="item">The item of the row to select in the grid.</param>
        public void EnsureItemIsSelected(object item)
        {
            if (_DefaultViewItemsGrid != null && _DefaultViewItemsGrid.InternalDataGrid != null)
            {
                BeginCodeSelection();
                _DefaultViewItemsGrid.InternalDataGrid.SelectedItem = item;
                EndCodeSelection();
            }
        }

        /// <summary>
        /// Ensures the item is in view.
        /// </summary>
        /// <param name="gridItem">The grid item.</param>
        public void EnsureItemIsInView(object gridItem)
        {
            if (_DefaultViewItemsGrid != null && _DefaultViewItemsGrid.InternalDataGrid != null)
            {
                _DefaultViewItemsGrid.InternalDataGrid.ScrollIntoView(gridItem);
            }
        }

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void OnPropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void BeginCodeSelection()
        {
            _CodeSelection = true;
        }

        private void EndCodeSelection()
        {
            _CodeSelection = false;
        }

        /// <summary>
        /// Determines whether a selection is being caused by selecting an item in code, and not user action.
        /// </summary>
        /// <returns>true if selection is being driven in code; otherwise false.</returns>
        private bool IsSelectionCausedByCode()
        {
            return _CodeSelection;
        }

        /// <summary>
        /// Called when [grid selection changed].
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void OnGridSelectionChanged(SelectionChangedEventArgs e)
        {
            var handler = this.GridSelectionChanged;
            // Selection caused by code is still passed on as PropertyChanged notifications by the
            // grid handler; only this event is held back.
            if (handler != null && !this.IsSelectionCausedByCode())
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Gets the data grid row.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <returns>The DataGridRow</returns>
        private DataGridRow GetDataGridRow(object sender)
        {
            // Walks up the visual tree from the clicked button to the row that holds it; returns
            // null if there is no row above it.
            var current = sender as Visual;
            while (current != null)
            {
                if (current is DataGridRow)
                {
                    return (DataGridRow)current;
                }
                current = VisualTreeHelper.GetParent(current) as Visual;
            }
            return null;
        }

        /// <summary>
        /// Gets the color string.
        /// </summary>
        /// <param name="existingColor">The existing color.</param>
        /// <returns>The selected color as a string, or null if the dialog was cancelled.</returns>
        private string GetColorString(string existingColor)
        {
            //Initialize brush converter
            var converter = new BrushConverter();

            //Set default brush so the dialog will show the correct color
            SolidColorBrush existingBrush = null;

            // Text that cannot be parsed, or that parses to a brush other than a solid colour,
            // falls back to black. The existing value is only used to seed the dialog.
            if (!string.IsNullOrWhiteSpace(existingColor))
            {
                try
                {
                    existingBrush = converter.ConvertFromString(existingColor) as SolidColorBrush;
                }
                catch
                {
                    //do nothing
                }
            }
            if (existingBrush == null)
            {
                existingBrush = Brushes.Black;
            }

            var colorSelectDialog = new ColorSelectDialog { Color = existingBrush.Color, ShowInTaskbar = false, Owner = Window.GetWindow(this), WindowStartupLocation = WindowStartupLocation.CenterOwner };

            var results = colorSelectDialog.ShowDialog();
            if (results.HasValue && results.Value)
            {
                // The colour comes back in Color.ToString form, for example "#FFFF0000" for opaque
                // red.
                return colorSelectDialog.Color.ToString();
            }
            return null;
        }

        /// <summary>
        /// Gets the data pointer.
        /// </summary>
        /// <param name="existingLocator">The existing locator.</param>
        /// <returns>The full path of the selected data, or null if nothing was selected.</returns>
        private string GetLocatorString(string existingLocator)
        {
            IDataReference dataSelected;
            var validation = GetSelectDataValidationPredicate();
            // With no Dialogs set this always returns null and nothing is changed. The last
            // argument passed to SelectData is false.
            if (this.Dialogs != null && this.Dialogs.SelectData(existingLocator, validation, out dataSelected, false))
            {
                return dataSelected.Pointer.FullPath;
            }
            return null;
        }

        /// <summary>
        /// Gets the select data validation predicate.
        /// </summary>
        /// <returns>The predicate that validates a selected data reference.</returns>
        private Predicate<IDataReference> GetSelectDataValidationPredicate()
        {
            Predicate<IDataReference> validation =
                (dataReference) =>
                    {
                        if (dataReference == null)
                        {
                            return false;
                        }

                        var pointer = dataReference.Pointer;
                        if (pointer.Type == PointerType.Root || pointer.Type == PointerType.KeyListing)
                        {
                            return false;
                        }

                        var backboneData = dataReference.DataSource[pointer] as BackboneData;
                        return backboneData != null && backboneData.DataType != BackboneDataType.DataSheetDataType;
                    };
            return validation;
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Called when [preview mouse left button down].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void DataGridCell_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var dataGridCell = sender as DataGridCell;
            if (dataGridCell != null && (!dataGridCell.IsEditing && !dataGridCell.IsReadOnly))
            {
                if (!dataGridCell.IsFocused)
                {
                    dataGridCell.Focus();
                }
                // Runs only for a cell that is neither editing nor read-only. In cell selection
                // mode the cell is selected and the grid's row index is cleared. In full-row mode
                // the whole row is selected instead.
                DataGrid dataGrid = FindVisualParent<DataGrid>(dataGridCell);
                if (dataGrid != null)
                {
                    if (dataGrid.SelectionUnit != DataGridSelectionUnit.FullRow)
                    {
                        if (!dataGridCell.IsSelected)
                        {
                            dataGridCell.IsSelected = true;
                        }

                        // Setting SelectedIndex to -1 lets the clicked cell be the selection, with
                        // no row index held at the same time.
                        this._DefaultViewItemsGrid.SelectedIndex = -1;
                    }
                    else
                    {
                        DataGridRow dataGridRow = FindVisualParent<DataGridRow>(dataGridCell);
                        if (dataGridRow != null && !dataGridRow.IsSelected)
                        {
                            dataGridRow.IsSelected = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the DataContextChanged event of the LookUpConverterEditor control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void LookUpConverterEditor_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = e.NewValue as IStaticConverterViewModel;
            var lookupConverter = e.NewValue as LookUpConverter;
            
            //Update the clauses
            if (viewModel != null)
            {
                // A view model takes priority over a LookUpConverter; with neither, the editor
                // gets an empty collection instead of null.
                Clauses = viewModel.Clauses;
            }
            else
            {
                if (lookupConverter != null)
                {
                    Clauses = lookupConverter.Clauses;

                    // Rows are read after Clauses is set, because the Clauses change handler is
                    // what points the grid at the new collection. Every clause of a plain
                    // LookUpConverter is then disabled and the selection is cleared.
                    var rows = _LookUpConverterEditor._DefaultViewItemsGrid.Rows;
                    // Each row is cast to LookUpConverterClause, so a row of any other type would
                    // throw here.
                    foreach (LookUpConverterClause clause in rows)
                    {
                        clause.IsEnabled = false;
                    }

                    this._DefaultViewItemsGrid.SelectedIndex = -1;
                }
                else
                {
                    Clauses = new ObservableCollection<LookUpConverterClause>();
                }
            }
            
        }

        /// <summary>
        /// Handles the SelectionChanged event of the _DefaultViewItemsGrid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void _DefaultViewItemsGrid_GridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Every selection-related property is raised by name after each selection change, so
            // bindings to them update whenever the selection moves.
            this.OnGridSelectionChanged(e);

            //I've opted to manually evaluate all properties in one event handler because it gives more control
            //over the exact PropertyChanged event arguments.  If we used no property name, or the generic binding,
            //state like Current may change without an event being fired.
            this.OnPropertyChanged("SelectedItems");
            this.OnPropertyChanged("SelectedItem");
            this.OnPropertyChanged("LastSelectedItem");
            this.OnPropertyChanged("SelectedIndex");
            this.OnPropertyChanged("IsMultiSelected");
            this.OnPropertyChanged("IsMultiSelectionContiguous");
        }

        /// <summary>
        /// Handles the PreviewKeyDown event of the _DefaultViewItemsGrid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
        private void _DefaultViewItemsGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                var dataGridRow = (DataGridRow)this._DefaultViewItemsGrid.InternalDataGrid.ItemContainerGenerator.ContainerFromItem(this._DefaultViewItemsGrid.SelectedItem);
                if (dataGridRow != null)
                {
                    // On Tab the selected row stops being focusable, so keyboard focus moves into
                    // its cells or past the grid rather than stopping on the row itself. The flag
                    // is not set back here.
                    dataGridRow.Focusable = false;
                }
            }
            else
            {
                if (e.Key == Key.Return)
                {
                    var cell = GetCell(this._DefaultViewItemsGrid.CurrentCell);
                    if (cell == null)
                    {
                        return;
                    }
                    int rowIndex = GetRowIndex(cell);
                    int colIndex = cell.Column.DisplayIndex;

                    // Only Enter on the last column of the last row adds a clause, and the new row
                    // is selected and scrolled into view. Enter anywhere else is still marked
                    // handled, so the grid never moves the current cell down on Return.
                    if (rowIndex == this._DefaultViewItemsGrid.Items.Count - 1 && colIndex == this._DefaultViewItemsGrid.Columns.Count - 1)
                    {
                        Clauses.Add(new LookUpConverterClause());
                        // This selection goes through the code-selection guard, so
                        // GridSelectionChanged is not raised to listeners for the new row.
                        this.EnsureItemIsSelected(Clauses.Count - 1);
                        this._DefaultViewItemsGrid.InternalDataGrid.ScrollIntoView(this._DefaultViewItemsGrid.InternalDataGrid.SelectedItem);
                    }

                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the rowHeader control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void rowHeader_Click(object sender, RoutedEventArgs e)
        {
            // Walks up from the clicked element to its row, then clears keyboard focus before
            // focusing the row, so any cell being edited gives up focus first.
            DependencyObject dep = (DependencyObject)e.OriginalSource;

            // iteratively traverse the visual tree
            while (dep != null && !(dep is DataGridRow))
            {
                dep = VisualTreeHelper.GetParent(dep);
            }
            var currentRow = dep as DataGridRow;
            if (currentRow != null)
            {
                Keyboard.ClearFocus();
                currentRow.Focus();
            }
        }

        /// <summary>
        /// Handles the Click event of the lookUpBrushButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void lookUpBrushButton_Click(object sender, RoutedEventArgs e)
        {
            var dataGridRow = GetDataGridRow(sender);
            if (dataGridRow != null)
            {
                var clause = dataGridRow.Item as LookUpConverterClause;
                if (clause != null)
                {
                    var originalValue = clause.ToValue;

                    //Get the color string
                    var value = GetColorString(originalValue);
                    if (value != null)
                    {
                        clause.ToValue = value;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the lookUpLocatorButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void lookUpLocatorButton_Click(object sender, RoutedEventArgs e)
        {
            var dataGridRow = GetDataGridRow(sender);
            if (dataGridRow != null)
            {
                var clause = dataGridRow.Item as LookUpConverterClause;
                if (clause != null)
                {
                    var originalValue = clause.ToValue;
                    // A ToValue that does not start with "||" is not passed to the data dialog as
                    // a starting location; the dialog opens with an empty one. This assumes
                    // ToValue is not null.
                    if (!originalValue.StartsWith("||"))
                    {
                        originalValue = string.Empty;
                    }

                    var value = GetLocatorString(originalValue);
                    if (value != null)
                    {
                        clause.ToValue = value;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the fallback color button.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void lookUpBrushFallbackButton_Click(object sender, RoutedEventArgs e)
        {
            // The fallback buttons read and write the text box directly; its two-way binding then
            // updates FallbackValue.
            var originalValue = this.txtFallBackValue.Text;

            var value = GetColorString(originalValue);
            if (value != null)
            {
                this.txtFallBackValue.Text = value;
            }
        }

        /// <summary>
        /// Handles the Click event of the fallback locator button.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void lookUpLocatorFallbackButton_Click(object sender, RoutedEventArgs e)
        {
            var originalValue = this.txtFallBackValue.Text;

            // Unlike the row buttons, the fallback text is passed to the dialog as a starting
            // location whether or not it starts with "||".
            var value = GetLocatorString(originalValue);
            if (value != null)
            {
                this.txtFallBackValue.Text = value;
            }
        }

        #endregion

        #region Static Event Handlers

        /// <summary>
        /// Called when the IsReadOnly property changes.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void IsReadOnly_PropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var cmb = sender as LookUpConverterEditor;
            if (cmb != null)
            {
                // IsReadOnly is copied to the grid only when the value changes, so the grid starts
                // at its own default until the value is first set.
                cmb._DefaultViewItemsGrid.IsReadOnly = (bool)e.NewValue;
            }
        }

        /// <summary>
        /// Called when the Clauses property changes.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void Clauses_PropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var editor = sender as LookUpConverterEditor;
            if (editor != null)
            {
                // Any value that is not an ObservableCollection of clauses clears the grid source.
                var clauses = e.NewValue as ObservableCollection<LookUpConverterClause>;
                if (clauses == null)
                {
                    editor._DefaultViewItemsGrid.ItemSource = null;
                }
                else
                {
                    editor._DefaultViewItemsGrid.ItemSource = clauses;
                    // A non-null collection always selects its first row, even when it is empty.
                    editor._DefaultViewItemsGrid.SelectedIndex = 0;
                }
                // Scroll bar settings are applied after every Clauses change, including a change
                // to null.
                editor._DefaultViewItemsGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                editor._DefaultViewItemsGrid.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            }
        }
        #endregion

        private T FindVisualParent<T>(UIElement element) where T : UIElement
        {
            var parent = element;
            while (parent != null)
            {
                var correctlyTyped = parent as T;
                if (correctlyTyped != null)
                {
                    return correctlyTyped;
                }
                parent = VisualTreeHelper.GetParent(parent) as UIElement;
            }
            return null;
        }

        private DataGridCell GetCell(DataGridCellInfo dataGridCellInfo)
        {
            if (!dataGridCellInfo.IsValid)
            {
                return null;
            }
            var cellContent = dataGridCellInfo.Column.GetCellContent(dataGridCellInfo.Item);
            // Returns null when no cell content has been built for the item, for example when the
            // row has not been created yet.
            return cellContent != null ? (DataGridCell)cellContent.Parent : null;
        }

        private int GetRowIndex(DataGridCell dataGridCell)
        {
            // Reads the non-public RowDataItem property of the cell by reflection and finds its
            // index in the grid's items; returns -1 when the cell is null or the item is not in
            // the list.
            return dataGridCell == null ? -1 : this._DefaultViewItemsGrid.Items.IndexOf(dataGridCell.GetType().GetProperty("RowDataItem", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(dataGridCell, null));
        }
    }
}
