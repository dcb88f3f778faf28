/*
 * Wraps a WPF DataGrid in a user control that re-raises the grid's focus, mouse, key, selection,
 * sorting and column events under its own names and passes many grid properties straight through.
 * Data arrives either through BindData, which wraps an IList in a ListCollectionView carrying the
 * stored filter, or through ItemSource, which hands any enumerable to the grid directly. Both
 * paths call GridContainsData, which moves scrolling between the outer scroll viewer and the grid
 * and collapses the placeholder text rows once data is present. Column headers can be rewritten
 * through a name map, and column visibility follows a list of header texts that RestrictColumns or
 * the column chooser dialog supplies. Header clicks are tracked from preview mouse down to preview
 * mouse up so that a resize or drag of a header is reported through GridColumHeadersModified.
 */
namespace Daltemex.Controls.StandardGrid {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;

    public partial class StandardGridControl : UserControl, INotifyPropertyChanged {
        /// <summary>
        /// Dictionary keyed case-insensitively by the constructor.
        /// </summary>
        private Dictionary<string, List<string>> _ActiveFilter;
        private bool _AutoGenerateColumns;
        /// <summary>
        /// Set once RemoveAnyInitialzedText has collapsed the placeholder rows, so that later calls
        /// do nothing; GridContainsData(true) clears it just before calling that method again.
        /// </summary>
        private bool _DataBindingDefined;
        /// <summary>
        /// Every column header text, rebuilt by _GenerateFieldList; it is the full list the column
        /// chooser offers.
        /// </summary>
        private List<string> _ExistingColumns;
        /// <summary>
        /// Kept even while no view exists, so that BindData can apply it to the next view it
        /// creates.
        /// </summary>
        private Predicate<object> _Filter;
        private Dictionary<string, List<string>> _FilterValues;
        /// <summary>
        /// Maps a current header text to its replacement; null turns renaming off.
        /// </summary>
        private Dictionary<string, string> _NameMap;
        /// <summary>
        /// Passed to the column chooser dialog only; ShowColumns does not read it.
        /// </summary>
        private List<string> _NonRemovableColumns;
        private bool _ShowScrollBars;
        /// <summary>
        /// Set by BindData and cleared by RemoveCurrentBinding; the data-presence checks that read
        /// a count go through it, so grids filled through ItemSource have no view here.
        /// </summary>
        private ListCollectionView _View;
        /// <summary>
        /// Header texts of the columns to show, compared by ShowColumns with default,
        /// case-sensitive string equality.
        /// </summary>
        private List<string> _ViewableColumns;
        /// <summary>
        /// Tracks whether a Ctrl key is held, set on key down and cleared on key up, so a mouse
        /// down with Ctrl held keeps the selection.
        /// </summary>
        private bool _ctrlDown = false;
        /// <summary>
        /// Incremented and decremented by the cell mouse enter and leave handlers;
        /// GridControl_MouseDown clears the selection only while it is zero.
        /// </summary>
        private int _pInside = 0;
        /// <summary>
        /// Header pressed in the last preview left button down, with its width and the pointer
        /// position at that moment; the matching preview left button up compares against these
        /// values.
        /// </summary>
        private DataGridColumnHeader selectedColumnHeader = null;
        private double selectedColumnHeaderOriginalWidth;
        private Point selectedColumnPos;

        #region Events
        public event EventHandler ActiveRecordChanged;
        public event EventHandler GridColumHeadersModified;
        public event RoutedEventHandler GridGotFocus;

        /// <summary>
        /// Public face of the private _GridInitialized event; GridControl_Initialized raises it
        /// before renaming and listing columns.
        /// </summary>
        public event EventHandler GridInitialized {
            add { _GridInitialized += value; }
            remove { _GridInitialized -= value; }
        }

        public event MouseButtonEventHandler GridLeftMouseButtonUp;
        public event RoutedEventHandler GridLoaded;
        public event EventHandler<DataGridRowEventArgs> GridLoadingRow;
        public event RoutedEventHandler GridLostFocus;
        public event MouseButtonEventHandler GridMouseDoubleClick;
        public event MouseButtonEventHandler GridMouseDown;
        public event MouseEventHandler GridMouseEnter;
        public event MouseEventHandler GridMouseLeave;
        public event MouseButtonEventHandler GridMouseLeftButtonDown;
        public event MouseEventHandler GridMouseMove;
        public event MouseButtonEventHandler GridMouseRightButtonDown;
        public event MouseButtonEventHandler GridMouseRightButtonUp;
        public event MouseButtonEventHandler GridMouseUp;
        public event MouseWheelEventHandler GridMouseWheel;
        public event MouseButtonEventHandler GridPreviewMouseDoubleClick;
        public event MouseButtonEventHandler GridPreviewMouseLeftButtonDown;
        public event MouseButtonEventHandler GridPreviewMouseRightButtonDown;
        public event KeyEventHandler GridPreviewKeyDown;
        public event SelectionChangedEventHandler GridSelectionChanged;
        public event EventHandler GridCurrentCellChanged;
        public event DataGridSortingEventHandler GridSorting;
        public event PropertyChangedEventHandler PropertyChanged;
        private event EventHandler _GridInitialized;

        #endregion

        #region Properties
        public DataTemplate RowHeaderTemplate {
            get { return _GridControl.RowHeaderTemplate; }
            set { _GridControl.RowHeaderTemplate = value; }
        }

        public double RowHeaderWidth {
            get { return _GridControl.RowHeaderWidth; }
            set { _GridControl.RowHeaderWidth = value; }
        }

        /// <summary>
        /// Same value as SelectedItem, but GridControl_SelectionChanged raises PropertyChanged only
        /// under this name, so bindings should target ActiveRecord.
        /// </summary>
        public object ActiveRecord {
            get { return _GridControl.SelectedItem; }
            set { _GridControl.SelectedItem = value; }
        }

        /// <summary>
        /// Kept in a field and also pushed to the grid, so the getter reports the last value set
        /// here.
        /// </summary>
        public bool AutoGenerateColumns {
            get { return _AutoGenerateColumns; }
            set {
                _AutoGenerateColumns = value;
                _GridControl.AutoGenerateColumns = value;
            }
        }

        /// <summary>
        /// Write-only route into BindData, which replaces any earlier view.
        /// </summary>
        public IList Binding {
            set { BindData(value); }
        }

        public DataGridClipboardCopyMode ClipboardCopyMode {
            get { return _GridControl.ClipboardCopyMode; }
            set { _GridControl.ClipboardCopyMode = value; }
        }

        public ObservableCollection<DataGridColumn> Columns {
            get { return _GridControl.Columns; }
        }

        public bool EnableColumnVirtualization {
            get { return _GridControl.EnableColumnVirtualization; }
            set { _GridControl.EnableColumnVirtualization = value; }
        }

        public bool EnableRowVirtualization {
            get { return _GridControl.EnableRowVirtualization; }
            set { _GridControl.EnableRowVirtualization = value; }
        }

        /// <summary>
        /// The setter stores the predicate even without a view, and with a view applies it at once,
        /// which refreshes the rows shown.
        /// </summary>
        public Predicate<object> Filter {
            get { return _Filter; }
            set {
                _Filter = value;
                if (_View != null) {
                    _View.Filter = value;

                    // All the alias members of InitialTextMode equal RemoveOnNewData, so only
                    // RemoveOnBinding reaches this call.
                    if (InitialTextModeHandling != InitialTextMode.RemoveOnNewData) {
                        RemoveAnyInitialzedText();
                    }
                }
            }
        }

        public bool GridFocusable {
            get { return _GridControl.Focusable; }
            set { _GridControl.Focusable = value; }
        }

        public DataGridGridLinesVisibility GridLineVisibility {
            get { return _GridControl.GridLinesVisibility; }
            set { _GridControl.GridLinesVisibility = value; }
        }

        public DataGridHeadersVisibility HeadersVisibility {
            get { return _GridControl.HeadersVisibility; }
            set { _GridControl.HeadersVisibility = value; }
        }

        public ScrollBarVisibility HorizontalScrollBarVisibility {
            get { return _GridControl.HorizontalScrollBarVisibility; }
            set { _GridControl.HorizontalScrollBarVisibility = value; }
        }

        /// <summary>
        /// Setting the text always shows it again, whatever InitialTextModeHandling says and
        /// whether or not data is bound.
        /// </summary>
        public string InitializeText {
            get { return _InitialzeText.Text; }
            set {
                _InitialzeText.Text = value;
                ShowAnyInitialzedText();
            }
        }

        public InitialTextMode InitialTextModeHandling { get; set; }

        public bool IsReadOnly {
            get { return _GridControl.IsReadOnly; }
            set { _GridControl.IsReadOnly = value; }
        }

        public InputBindingCollection InputBindings {
            get { return _GridControl.InputBindings; }
        }

        public Style ItemContainerStyle {
            get { return _GridControl.ItemContainerStyle; }
            set { _GridControl.ItemContainerStyle = value; }
        }

        /// <summary>
        /// A null value only clears the grid's source; the scroll layout and the placeholder are
        /// left as they were.
        /// </summary>
        public IEnumerable ItemSource {
            get { return _GridControl.ItemsSource; }
            set {
                _GridControl.ItemsSource = value;

                if (value != null) {
                    // Remove initialtext
                    if (InitialTextModeHandling == InitialTextMode.RemoveOnBinding) {
                        RemoveAnyInitialzedText();
                    }

                    try {
                        // Datagridcontrol.ItemsSource only require a IEnumerable. So it is not and IList but might still be IObservableCollection
                        var observable = value as INotifyCollectionChanged;

                        if (observable != null) {
                            // Unlike BindData, no view is created here, so data_CollectionChanged
                            // only renames columns for this source and does not update the layout.
                            observable.CollectionChanged += data_CollectionChanged; ;
                        }
                    } catch {
                    }

                    // Reading one element tells whether the source has any items without counting
                    // them all; an empty source passes false.
                    var enumerator = value.GetEnumerator();
                    GridContainsData(enumerator.MoveNext());
                }
            }
        }

        public List<string> NonRemovableColumns {
            get { return _NonRemovableColumns; }
            set { _NonRemovableColumns = value; }
        }

        public ItemCollection Rows {
            get { return _GridControl.Items; }
        }

        public IList SelectedItems {
            get { return _GridControl.SelectedItems; }
        }

        public object SelectedItem {
            get { return _GridControl.SelectedItem; }
            set { _GridControl.SelectedItem = value; }
        }

        public int SelectedIndex {
            get { return _GridControl.SelectedIndex; }
            set { _GridControl.SelectedIndex = value; }
        }

        public DataGridSelectionMode SelectionMode {
            get { return _GridControl.SelectionMode; }
            set { _GridControl.SelectionMode = value; }
        }

        public DataGridSelectionUnit SelectionUnit {
            get { return _GridControl.SelectionUnit; }
            set { _GridControl.SelectionUnit = value; }
        }

        public SortDescriptionCollection SortDescriptions {
            get { return _GridControl.Items.SortDescriptions; }
        }

        public ScrollBarVisibility VerticalScrollBarVisibility {
            get { return _GridControl.VerticalScrollBarVisibility; }
            set { _GridControl.VerticalScrollBarVisibility = value; }
        }

        public ListCollectionView View {
            get { return _View; }
            set { _View = value; }
        }
        #endregion

        public bool CanUserReorderColumns {
            get { return _GridControl.CanUserReorderColumns; }
            set { _GridControl.CanUserReorderColumns = value; }
        }

        public bool CanUserDeleteRows {
            get { return _GridControl.CanUserDeleteRows; }
            set { _GridControl.CanUserDeleteRows = value; }
        }

        public bool CanUserSortColumns {
            get { return _GridControl.CanUserSortColumns; }
            set { _GridControl.CanUserSortColumns = value; }
        }

        public DataGridCellInfo CurrentCell {
            get { return _GridControl.CurrentCell; }
            set { _GridControl.CurrentCell = value; }
        }

        public DataGridColumn CurrentColumn {
            get { return _GridControl.CurrentColumn; }
            set { _GridControl.CurrentColumn = value; }
        }

        public ItemCollection Items {
            get { return _GridControl.Items; }
        }

        public DataGrid InternalDataGrid {
            get {
                return _GridControl; // OMNRS-115
            }
        }

        public Style RowStyle {
            get {
                return _GridControl.RowStyle;
            }
            set {
                _GridControl.RowStyle = value;
            }
        }
        public Style RowHeaderStyle {
            get {
                return _GridControl.RowHeaderStyle;
            }
            set {
                _GridControl.RowHeaderStyle = value;
            }
        }

        /// <summary>
        /// Width and Height of NaN let the control size itself from its container; the handlers are
        /// wired before the final call so the grid starts in the empty layout.
        /// </summary>
        public StandardGridControl() {
            InitializeComponent();
            // Setters that run later, such as ItemSource, read this mode to decide whether to hide
            // the placeholder.
            InitialTextModeHandling = InitialTextMode.RemoveOnBinding; // Better to set this before a binding occurs
            this.Width = Double.NaN;
            this.Height = Double.NaN;
            _ViewableColumns = new List<string>();
            _NonRemovableColumns = new List<string>();
            _ActiveFilter = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            _FilterValues = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

            _GridControl.Initialized += GridControl_Initialized;
            _GridControl.SelectionChanged += GridControl_SelectionChanged;
            _GridControl.LostFocus += GridControl_LostFocus;
            _GridControl.GotFocus += GridControl_GotFocus;
            _GridControl.AutoGeneratedColumns += GridControl_AutoGeneratedColumns;
            _GridControl.Loaded += GridControl_Loaded;
            _GridControl.LoadingRow += GridControl_RowLoading;
            _GridControl.Sorting += GridControl_Sorting;
            _GridControl.PreviewMouseRightButtonDown += GridControl_PreviewMouseRightButtonDown;
            _GridControl.MouseDoubleClick += GridControl_MouseDoubleClick;
            _GridControl.MouseDown += GridControl_MouseDown;
            _GridControl.MouseEnter += GridControl_MouseEnter;
            _GridControl.MouseLeave += GridControl_MouseLeave;
            _GridControl.MouseLeftButtonDown += GridControl_MouseLeftButtonDown;
            _GridControl.MouseLeftButtonUp += GridControl_MouseLeftButtonUp;
            _GridControl.MouseMove += GridControl_MouseMove;
            _GridControl.MouseRightButtonDown += GridControl_MouseRightButtonDown;
            _GridControl.MouseRightButtonUp += GridControl_MouseRightButtonUp;
            _GridControl.MouseUp += GridControl_MouseUp;
            _GridControl.MouseWheel += GridControl_MouseWheel;
            _GridControl.KeyDown += StandardGridControl_KeyDown;
            _GridControl.KeyUp += GridControl_KeyUp;
            _GridControl.PreviewKeyDown += GridControl_PreviewKeyDown;
            _GridControl.PreviewMouseDoubleClick += GridControl_PreviewMouseDoubleClick;
            _GridControl.PreviewMouseLeftButtonDown += GridControl_PreviewMouseLeftButtonDown;
            _GridControl.PreviewMouseLeftButtonUp += GridControl_PreviewMouseLeftButtonUp;
            _GridControl.ColumnDisplayIndexChanged += GridControl_ColumnDisplayIndexChanged;
            _GridControl.ColumnReordered += GridControl_ColumnReordered;
            _GridControl.CurrentCellChanged += _GridControl_CurrentCellChanged;
            // Puts the control into the no-data layout, which only changes anything if the outer
            // horizontal scroll bar is currently Disabled.
            GridContainsData(false);
        }

        public void AddContextMenu(ContextMenu menu) {
            this.ContextMenu = menu;
        }

        /// <summary>
        /// Detaches any earlier view and its handlers first; a null list just leaves the grid
        /// unbound with the layout unchanged.
        /// </summary>
        public void BindData(IList data) {
            RemoveCurrentBinding();

            if (data != null) {
                // The layout is chosen from the list's count before the view exists, so a list of
                // three items switches scrolling to the grid at once.
                GridContainsData(data.Count > 0);

                _View = new ListCollectionView(data);

                // Add a collection Changed event to the data, after the view's own, so the view has
                // taken the change in before data_CollectionChanged reads its Count.
                var observable = data as INotifyCollectionChanged;

                if (observable != null) {
                    observable.CollectionChanged += data_CollectionChanged;
                }

                _View.CurrentChanged += _View_CurrentChanged;
                // Applies the filter stored through the Filter property, which may have been set
                // before this call.
                _View.Filter = _Filter;
                _GridControl.ItemsSource = _View;

                _RenameColumns();
            }
        }

        /// <summary>
        /// Returns true only when the dialog closes with true; _ViewableColumns is regenerated from
        /// the visible columns before the dialog opens, so a cancel still leaves it matching what
        /// is shown.
        /// </summary>
        public bool ChooseColumns() {
            _GenerateFieldList();

            // The dialog receives every header, the currently shown headers and the headers it
            // must keep, and is owned by the application's main window.
            var sel = new DialogColumnChooser(_ExistingColumns, _ViewableColumns, _NonRemovableColumns) {
                Owner = Application.Current.MainWindow
            };

            var dr = sel.ShowDialog();

            // Nullable true is the only value that passes, because GetValueOrDefault gives false
            // for both false and null.
            if ((dr.GetValueOrDefault()) && (dr.HasValue)) {
                _ViewableColumns = sel.SelectedColumns;
                ShowColumns();
                return true;
            }

            return false;
        }

        public void CopySelectionToClipboard() {
            ApplicationCommands.Copy.Execute(null, _GridControl);
        }

        /// <summary>
        /// Keeps the caller's dictionary itself, so later edits to it take effect on the next
        /// rename pass.
        /// </summary>
        public void RenameColumns(Dictionary<String, String> rename) {
            _NameMap = rename;
            _RenameColumns();
        }

        /// <summary>
        /// Keeps the caller's list itself; any column whose header text is missing from it is
        /// collapsed, and with an empty list every column is hidden.
        /// </summary>
        public void RestrictColumns(List<String> VisibleColumns) {
            _ViewableColumns = VisibleColumns;
            ShowColumns();
        }

        public void ScrollIntoView(object item) {
            if (_GridControl != null) {
                _GridControl.ScrollIntoView(item);
            }
        }

        /// <summary>
        /// Selects every row and then moves keyboard focus to the first focusable element inside
        /// the grid; an empty grid is left untouched.
        /// </summary>
        public void SelectAll() {
            // if the grid control is in the middle of begin edited, just return
            if (_GridControl.IsKeyboardFocusWithin)
                return;

            if (_GridControl.Items.Count > 0) {
                _GridControl.Focus();

                Keyboard.Focus(_GridControl);

                DataGrid.SelectAllCommand.Execute(null, _GridControl);

                _GridControl.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
            }
        }

        public void BeginEdit() {
            _GridControl.BeginEdit();
        }

        /// <summary>
        /// Indices are positions in Columns and Items; Items reflects the view's filter and sort,
        /// and out-of-range values are ignored without error.
        /// </summary>
        public void Focus(int column, int row) {
            if (((column >= 0) && (column < _GridControl.Columns.Count)) && ((row >= 0) && (row < _GridControl.Items.Count))) {
                _GridControl.CurrentCell = new DataGridCellInfo(_GridControl.Items[row], _GridControl.Columns[column]);
            }
        }

        /// <summary>
        /// Depth-first search that returns the element itself when it already has type T, or the
        /// first match among its visual descendants, or null for a null element.
        /// </summary>
        private static T FindElementOfType<T>(FrameworkElement element) where T : FrameworkElement {
            var ele = element as T;

            if (ele != null) {
                return ele;
            }

            if (element != null) {
                var childrenCount = VisualTreeHelper.GetChildrenCount(element);

                for (int i = 0; i < childrenCount; i++) {
                    var childElement = FindElementOfType<T>(VisualTreeHelper.GetChild(element, i) as FrameworkElement);

                    if (childElement != null) {
                        return childElement;
                    }
                }
            }

            return null;
        }

        private void CellMouseEnter(object sender, MouseEventArgs e) {
            _pInside++;
        }

        private void CellMouseLeave(object sender, MouseEventArgs e) {
            _pInside--;
        }

        /// <summary>
        /// Runs whenever the grid's column collection changes: renames first so that the
        /// regenerated lists hold the new header texts.
        /// </summary>
        private void Fields_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            _RenameColumns();
            _GenerateFieldList();
        }

        /// <summary>
        /// Reads the offset from the scroll viewer named DG_ScrollViewer in the grid's template,
        /// returning 0 if the template has no such part.
        /// </summary>
        private double GetDataGridHorizontalScrollPosition() {
            var scrollViewer = _GridControl.Template.FindName("DG_ScrollViewer", _GridControl) as ScrollViewer;

            if (scrollViewer != null) {
                return scrollViewer.HorizontalOffset;
            }

            return 0d;
        }

        /// <summary>
        /// Walks up from the event source, starting with the source itself, to the nearest cell or
        /// column header, returning null if neither is found; the source must be a DependencyObject
        /// or the cast throws.
        /// </summary>
        private DependencyObject GetDependencyObject(object e) {
            var dep = (DependencyObject)e;

            while ((dep != null) && !(dep is DataGridCell) && !(dep is DataGridColumnHeader)) {
                dep = VisualTreeHelper.GetParent(dep);
            }

            return dep;
        }

        /// <summary>
        /// Depth-first search below the parent, not counting the parent itself, returning the first
        /// visual of type T or null.
        /// </summary>
        private T GetVisualChild<T>(Visual parent) where T : Visual {
            T child = null;
            var numbersOfChildren = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < numbersOfChildren; i++) {
                var v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;

                if (child == null) {
                    child = GetVisualChild<T>(v);
                }

                if (child != null) {
                    break;
                }
            }

            return child;
        }

        /// <summary>
        /// Scrolling belongs either to the outer _GridScrollView (no data) or to the grid (data).
        /// The guard on the outer horizontal visibility makes each switch happen once per change of
        /// state, so repeated calls with the same value do nothing.
        /// </summary>
        private void GridContainsData(bool data) {
            if (data) {
                if (_GridScrollView.HorizontalScrollBarVisibility == ScrollBarVisibility.Auto) {
                    _GridScrollView.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    _GridScrollView.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;

                    // The outer scroll offset is carried over to the grid so the columns do not
                    // jump when the grid takes over scrolling.
                    _GridControl.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                    SetDataGridHorizontalScrollPosition(_GridScrollView.HorizontalOffset);
                    _GridControl.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                    // Cleared so the placeholder removal below runs even if it ran for an earlier
                    // binding.
                    _DataBindingDefined = false;
                    RemoveAnyInitialzedText();
                }
            } else {
                if (_GridScrollView.HorizontalScrollBarVisibility == ScrollBarVisibility.Disabled) {
                    _GridScrollView.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                    // The grid's offset is copied back only while a view exists; grids filled
                    // through ItemSource keep the outer offset.
                    if (_View != null) {
                        _GridScrollView.ScrollToHorizontalOffset(GetDataGridHorizontalScrollPosition());
                    }

                    _GridScrollView.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;

                    _GridControl.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    _GridControl.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                }
            }
        }

        private void GridControl_AutoGeneratedColumns(object sender, EventArgs e) {
            _RenameColumns();
        }

        private void GridControl_ColumnDisplayIndexChanged(object sender, DataGridColumnEventArgs e) {
            if ((GridColumHeadersModified != null)) {
                GridColumHeadersModified(this, e);
            }
        }

        private void GridControl_ColumnReordered(object sender, DataGridColumnEventArgs e) {
            if ((GridColumHeadersModified != null)) {
                GridColumHeadersModified(this, e);
            }
        }

        private void GridControl_GotFocus(object sender, RoutedEventArgs e) {
            if ((GridGotFocus != null)) {
                GridGotFocus(this, e);
            }
        }

        /// <summary>
        /// Runs once when the grid is initialized: listeners hear first, then headers are renamed,
        /// lists built and every column's header appended to _ViewableColumns.
        /// </summary>
        private void GridControl_Initialized(object sender, EventArgs e) {
            if ((_GridInitialized != null)) {
                _GridInitialized(this, e);
            }

            _RenameColumns();
            _GenerateFieldList();
            for (int i = 0; i < _GridControl.Columns.Count; i++) {
                _ViewableColumns.Add(_GridControl.Columns[i].Header.ToString());
            }
            // Subscribing after the initial pass means only later column changes go through
            // Fields_CollectionChanged.
            _GridControl.Columns.CollectionChanged += Fields_CollectionChanged;
        }

        private void GridControl_KeyUp(object sender, KeyEventArgs e) {
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl) {
                _ctrlDown = false;
            }
        }

        private void GridControl_PreviewKeyDown(object sender, KeyEventArgs e) {
            if (GridPreviewKeyDown != null) {
                GridPreviewKeyDown(this, e);
            }
        }

        private void GridControl_Loaded(object sender, RoutedEventArgs e) {
            if (GridLoaded != null) {
                GridLoaded(this, e);
            }
        }

        private void GridControl_RowLoading(object sender, DataGridRowEventArgs e) {
            if (GridLoadingRow != null) {
                GridLoadingRow(this, e);
            }
        }

        private void GridControl_LostFocus(object sender, RoutedEventArgs e) {
            if (GridLostFocus != null) {
                GridLostFocus(this, e);
            }
        }

        /// <summary>
        /// Double clicks count only over a data cell; elsewhere the event is marked handled so
        /// GridMouseDoubleClick is not raised.
        /// </summary>
        private void GridControl_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            if (ItemUnderMouseIsDataGridCell(e.GetPosition(this))) {
                if (GridMouseDoubleClick != null) {
                    GridMouseDoubleClick(this, e);
                }
            } else {
                e.Handled = true;
            }
        }

        private void GridControl_MouseDown(object sender, MouseButtonEventArgs e) {
            // The selection is cleared only for a left press outside any cell per _pInside,
            // without Ctrl held, and whose source is the scroll viewer itself.
            if ((e.LeftButton == MouseButtonState.Pressed) && (_pInside == 0) && (!_ctrlDown)) {
                if (e.OriginalSource != null && e.OriginalSource is ScrollViewer) { // OMNRHS-977 clear selection only when they were scrolling
                    _GridControl.UnselectAll();
                }
            }

            if (GridMouseDown != null) {
                GridMouseDown(this, e);
            }
        }

        public void Unselect_All() {
            _GridControl.UnselectAll();
        }

        private void GridControl_MouseEnter(object sender, MouseEventArgs e) {
            if (GridMouseEnter != null) {
                GridMouseEnter(this, e);
            }
        }

        private void GridControl_MouseLeave(object sender, MouseEventArgs e) {
            if (GridMouseLeave != null) {
                GridMouseLeave(this, e);
            }
        }

        private void GridControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            if (GridMouseLeftButtonDown != null) {
                GridMouseLeftButtonDown(this, e);
            }
        }

        private void GridControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            if (GridLeftMouseButtonUp != null) {

                GridLeftMouseButtonUp(this, e);
            }
        }

        private void GridControl_MouseMove(object sender, MouseEventArgs e) {
            if (GridMouseMove != null) {
                GridMouseMove(this, e);
            }
        }

        private void GridControl_MouseRightButtonDown(object sender, MouseButtonEventArgs e) {
            if (GridMouseRightButtonDown != null) {
                GridMouseRightButtonDown(this, e);
            }
        }

        private void GridControl_MouseRightButtonUp(object sender, MouseButtonEventArgs e) {
            if (GridMouseRightButtonUp != null) {
                GridMouseRightButtonUp(this, e);
            }
        }

        private void GridControl_MouseUp(object sender, MouseButtonEventArgs e) {
            if (GridMouseUp != null) {
                GridMouseUp(this, e);
            }
        }

        private void GridControl_MouseWheel(object sender, MouseWheelEventArgs e) {
            if (GridMouseWheel != null) {
                GridMouseWheel(this, e);
            }
        }

        private void GridControl_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e) {
            if (GridPreviewMouseDoubleClick != null) {
                GridPreviewMouseDoubleClick(this, e);
            }
        }

        /// <summary>
        /// Header tracking runs only while someone listens to GridColumHeadersModified; the saved
        /// header is reset on every press so a press off a header leaves nothing to compare.
        /// </summary>
        private void GridControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            if (GridColumHeadersModified != null) {
                selectedColumnHeader = null;
                DependencyObject originalSource = GetDependencyObject(e.OriginalSource);
                if (originalSource != null && originalSource is DataGridColumnHeader) {
                    selectedColumnHeader = originalSource as DataGridColumnHeader;
                    selectedColumnHeaderOriginalWidth = selectedColumnHeader.ActualWidth;
                    selectedColumnPos = e.GetPosition(this);
                }
            }

            if (GridPreviewMouseLeftButtonDown != null) {
                GridPreviewMouseLeftButtonDown(this, e);
            }
        }

        private void GridControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            // Reports a header whose width or horizontal pointer position differs between press
            // and release; for example a width going from 120 to 150 raises the event, while a
            // plain click with neither changed does not.
            if (GridColumHeadersModified != null && selectedColumnHeader != null) {
                DependencyObject originalSource = GetDependencyObject(e.OriginalSource);
                if (originalSource != null && originalSource is DataGridColumnHeader) {
                    DataGridColumnHeader columnHeader = originalSource as DataGridColumnHeader;
                    if (columnHeader.Equals(selectedColumnHeader)) {
                        Point endPos = e.GetPosition(this);
                        if (selectedColumnHeaderOriginalWidth != columnHeader.ActualWidth || endPos.X != selectedColumnPos.X) {
                            GridColumHeadersModified(this, new DataGridColumnEventArgs(columnHeader.Column));
                        }
                    }
                    // Tracking is reset only when the release lands on a header; a release
                    // elsewhere leaves the saved header until the next press resets it.
                    selectedColumnPos = new Point();
                    selectedColumnHeader = null;
                }
            }
        }

        private void GridControl_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e) {
            if (GridPreviewMouseRightButtonDown != null) {
                GridPreviewMouseRightButtonDown(this, e);
            }
        }

        /// <summary>
        /// Raises GridSelectionChanged, then ActiveRecordChanged, then a property change for
        /// ActiveRecord, in that order.
        /// </summary>
        private void GridControl_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (GridSelectionChanged != null) {
                GridSelectionChanged(this, e);
            }

            if (ActiveRecordChanged != null) {
                ActiveRecordChanged(this, new EventArgs());
            }

            OnPropertyChanged("ActiveRecord");
        }

        /// <summary>
        /// Sorting also counts as a header change, raised after GridSorting so sort handlers run
        /// first.
        /// </summary>
        private void GridControl_Sorting(object sender, DataGridSortingEventArgs e) {
            if (GridSorting != null) {
                GridSorting(this, e);
            }

            if (GridColumHeadersModified != null) {
                GridColumHeadersModified(this, e);
            }
        }

        /// <summary>
        /// Hit-tests at a point relative to this control and climbs from the hit visual's parent
        /// until it meets a cell, a column header or a scroll bar; only a cell yields true, as does
        /// nothing else.
        /// </summary>
        private bool ItemUnderMouseIsDataGridCell(Point location) {
            var http = VisualTreeHelper.HitTest(this, location);

            if ((http != null) && (http.VisualHit != null) && (http.VisualHit is FrameworkElement)) {
                DependencyObject d = http.VisualHit;

                if (d != null) {
                    DependencyObject e = VisualTreeHelper.GetParent(d);

                    while ((e != null) && !(e is DataGridCell) && !(e is DataGridColumnHeader) && !(e is ScrollBar)) {
                        e = VisualTreeHelper.GetParent(e);
                    }

                    return e is DataGridCell;
                }
            }

            return false;
        }

        private void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Collapses the placeholder text and gives its two rows zero height, only when the layout
        /// has more than one row definition and only once until _DataBindingDefined is cleared.
        /// </summary>
        private void RemoveAnyInitialzedText() {
            if (!_DataBindingDefined) {
                if (_internalGrid.RowDefinitions.Count > 1) {
                    _DataBindingDefined = true;
                    _InitialzeText.Visibility = Visibility.Collapsed;

                    var rd = _internalGrid.RowDefinitions[0];
                    rd.Height = new GridLength(0d);
                    var fd = _internalGrid.RowDefinitions[1];
                    fd.Height = new GridLength(0d);
                }

            }
        }

        /// <summary>
        /// Assumes the internal grid has at least two row definitions; it gives them heights of 2
        /// and 26 and does not touch _DataBindingDefined.
        /// </summary>
        private void ShowAnyInitialzedText() {

            var rd = _internalGrid.RowDefinitions[0];
            rd.Height = new GridLength(2d);
            var fd = _internalGrid.RowDefinitions[1];
            fd.Height = new GridLength(26d);


            _InitialzeText.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Unhooks this control from the old view's source collection and current-item event and
        /// clears its filter and custom sort before dropping it, so the old list no longer drives
        /// this grid.
        /// </summary>
        private void RemoveCurrentBinding() {
            if (_View != null) {
                var observable = _View.SourceCollection as INotifyCollectionChanged;

                if (observable != null) {
                    observable.CollectionChanged -= data_CollectionChanged;
                }

                _View.CurrentChanged -= _View_CurrentChanged;
                _View.Filter = null;
                _View.CustomSort = null;
                _View = null;
                _GridControl.ItemsSource = null;
            }
        }

        private void SetDataGridHorizontalScrollPosition(double offset) {
            var scrollViewer = _GridControl.Template.FindName("DG_ScrollViewer", _GridControl) as ScrollViewer;

            if (scrollViewer != null) {
                scrollViewer.ScrollToHorizontalOffset(offset);
            }
        }

        /// <summary>
        /// Matches each column's header text against _ViewableColumns; a column named "Total" stays
        /// visible only if "Total" is in the list with the same case.
        /// </summary>
        private void ShowColumns() {
            bool display = false;

            for (int i = 0; i < _GridControl.Columns.Count; i++) {
                display = _ViewableColumns.Contains(_GridControl.Columns[i].Header.ToString());

                if (!display) {
                    _GridControl.Columns[i].Visibility = Visibility.Collapsed;
                } else {
                    _GridControl.Columns[i].Visibility = Visibility.Visible;
                }
            }
        }

        private void StandardGridControl_KeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl) {
                _ctrlDown = true;
            }
        }

        /// <summary>
        /// Replaces both lists with new ones: every header goes into _ExistingColumns and only
        /// visible columns into _ViewableColumns; a column with a null header throws here.
        /// </summary>
        private void _GenerateFieldList() {
            _ExistingColumns = new List<string>();
            _ViewableColumns = new List<string>();

            for (int i = 0; i < _GridControl.Columns.Count; i++) {
                _ExistingColumns.Add(_GridControl.Columns[i].Header.ToString());

                if (_GridControl.Columns[i].Visibility == Visibility.Visible) {
                    _ViewableColumns.Add(_GridControl.Columns[i].Header.ToString());
                }
            }
        }

        /// <summary>
        /// Replaces any header found as a key in _NameMap and rewrites matching entries of
        /// _ViewableColumns so visibility keeps working by the new text. Each pass moves one step:
        /// with a map of A to B and B to C, a header A becomes B, and C only on a later pass.
        /// </summary>
        private void _RenameColumns() {
            if (_NameMap != null) {
                string s;
                string rs;

                for (int i = 0; i < _GridControl.Columns.Count; i++) {
                    s = _GridControl.Columns[i].Header.ToString();

                    if (_NameMap.TryGetValue(s, out rs)) {
                        _GridControl.Columns[i].Header = rs;
                    }
                }

                for (int i = 0; i < _ViewableColumns.Count; i++) {
                    if (_NameMap.TryGetValue(_ViewableColumns[i], out rs)) {
                        _ViewableColumns[i] = rs;
                    }
                }
            }
        }

        /// <summary>
        /// Re-evaluates the layout from the view's count each time its current item moves, which
        /// also happens when filtering leaves it empty.
        /// </summary>
        private void _View_CurrentChanged(object sender, EventArgs e) {
            GridContainsData(_View.Count != 0);

            if (InitialTextModeHandling == InitialTextMode.RemoveOnBinding) {
                RemoveAnyInitialzedText();
            }
        }

        /// <summary>
        /// Column headers are renamed again on every source change; the layout is only updated when
        /// this control owns a view.
        /// </summary>
        private void data_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            _RenameColumns();

            if (_View != null) {
                GridContainsData(_View.Count > 0);
            }
        }

        private void _GridControl_CurrentCellChanged(object sender, EventArgs e) {
            if (GridCurrentCellChanged != null)
                GridCurrentCellChanged(this, e);
        }

        /// <summary>
        /// Every member other than RemoveOnBinding has the value 1, so they all compare equal to
        /// each other and any of their names may be printed for that value.
        /// </summary>
        public enum InitialTextMode {
            RemoveOnBinding = 0,
            RemoveOnNewData = 1,
            // The names the dialogs give the text kept until data arrives.
            TextControl = RemoveOnNewData,
            Custom = RemoveOnNewData,
            ShowText = RemoveOnNewData,
            DataCount = RemoveOnNewData,
            Always = RemoveOnNewData,
        }
    }
}
