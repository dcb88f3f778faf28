/*
 * Shows and edits the cells of a BackboneDataSheet in a spreadsheet-style Syncfusion grid, with
 * lettered column headers, numbered row headers, clipboard commands and a highlighted lookup
 * column. Cell text is pulled from the sheet in the QueryCellInfo handler and written back in
 * CommitCellInfo, while sheet events invalidate grid cells so they are queried again. Grid
 * handlers are attached in Loaded and detached in Unloaded. Assigning DataSheet first commits the
 * current edit and detaches from the old sheet, then attaches to the new one. Cut is deferred:
 * copy snapshots the selection, and the next paste clears that snapshot on the sheet it came from.
 */
namespace Daltemex.PlayerView.Common
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using Daltemex.BackboneShared;
    using Daltemex.Controls;
    using Daltemex.Controls.Dialogs;
    using Daltemex.Controls.Properties;
    using Daltemex.Data;
    using Syncfusion.Windows.Controls.Cells;
    using Syncfusion.Windows.Controls.Grid;
    using Syncfusion.Windows.Controls.Scroll;

    /// <summary>
    /// Grid size, header layout and the context menu are set in the constructor before any data
    /// sheet is attached, so the grid shows 1000 empty rows by 200 columns until DataSheet is
    /// assigned.
    /// </summary>
    public class MoxieDataSheetGrid : GridControl
    {
        /// <summary>
        /// Routed command that blanks cell values, either in the current selection or in a
        /// GridRangeInfoList passed as its parameter. The static constructor binds it to the Delete
        /// key for every instance of the class.
        /// </summary>
        public static readonly RoutedCommand ClearContentsCommand;

        /// <summary>
        /// When false, Model_SelectionChanging cancels any selection change whose range text
        /// contains a colon. It defaults to true in SetupDefaultPropertyValues.
        /// </summary>
        public bool AllowMultiselect { get; set; }

        /// <summary>
        /// Largest row index that has received a committed value in Model_CommitCellInfo. Together
        /// with the column field below, it only grows while the instance lives.
        /// </summary>
        private int _maxRowDataSheet;

        private int _maxColumnDataSheet;

        /// <summary>
        /// Snapshot of the selected ranges, taken each time clipboard text is built. A paste after
        /// a cut uses it to know which source cells to clear, then sets it back to null.
        /// </summary>
        private GridRangeInfoList _lastSelection;

        /// <summary>
        /// Text of the latest selection: a '!' followed by one cell location, or by two locations
        /// joined with ':'. Model_SelectionChanged leaves it unchanged for selections that are not
        /// cell ranges.
        /// </summary>
        public String CurrentSelectionString;

        /// <summary>
        /// The gradient used to paint the cell background.
        /// </summary>
        private Brush _backgroundGradient;

        /// <summary>
        /// Clipboard state carried from Copy or Cut to the next Paste. Cut is only entered after a
        /// copy has reached the clipboard.
        /// </summary>
        private enum PasteMode
        {
            None = 0,
            Copy,
            Cut
        }

        /// <summary>
        /// Tells us if a copy or cut as executed last.
        /// </summary>
        private PasteMode _cutCopyAction;
        /// <summary>
        /// Data sheet shown when the last cut happened. At paste time it is compared with the
        /// current DataSheet to choose how the source cells are cleared, and it is reset to null
        /// after each paste.
        /// </summary>
        private BackboneDataSheet _sourceSheet;

        /// <summary>
        /// Class-level bindings apply to every grid of this type, so Delete invokes Clear Contents
        /// without per-instance setup. The static handlers only forward to the virtual instance
        /// methods, which lets subclasses override them.
        /// </summary>
        static MoxieDataSheetGrid()
        {
            ClearContentsCommand = new RoutedCommand("Clear Contents", typeof(MoxieDataSheetGrid));

            var currentType = typeof(MoxieDataSheetGrid);
            CommandManager.RegisterClassInputBinding(currentType, new InputBinding(ClearContentsCommand, new KeyGesture(Key.Delete)));
            CommandManager.RegisterClassCommandBinding(currentType, new CommandBinding(ClearContentsCommand, OnExecutedClearContents, OnCanExecuteClearContents));
        }

        /// <summary>
        /// The sender is the grid that the class binding was raised on, so the cast to this type
        /// holds.
        /// </summary>
        private static void OnCanExecuteClearContents(object sender, CanExecuteRoutedEventArgs e)
        {
            ((MoxieDataSheetGrid)sender).OnCanExecuteClearContents(e);
        }

        private static void OnExecutedClearContents(object sender, ExecutedRoutedEventArgs e)
        {
            ((MoxieDataSheetGrid)sender).OnExecutedClearContents(e);
        }

        private static new void OnCanExecuteCut(object sender, CanExecuteRoutedEventArgs e)
        {
            ((MoxieDataSheetGrid)sender).OnCanExecuteCut(e);
        }

        private static new void OnExecutedCut(object sender, ExecutedRoutedEventArgs e)
        {
            ((MoxieDataSheetGrid)sender).OnExecutedCut(e);
        }

        private static new void OnCanExecuteCopy(object sender, CanExecuteRoutedEventArgs e)
        {
            ((MoxieDataSheetGrid)sender).OnCanExecuteCopy(e);
        }

        private static new void OnExecutedCopy(object sender, ExecutedRoutedEventArgs e)
        {
            ((MoxieDataSheetGrid)sender).OnExecutedCopy(e);
        }

        private static new void OnCanExecutePaste(object sender, CanExecuteRoutedEventArgs e)
        {
            ((MoxieDataSheetGrid)sender).OnCanExecutePaste(e);
        }

        private static new void OnExecutedPaste(object sender, ExecutedRoutedEventArgs e)
        {
            ((MoxieDataSheetGrid)sender).OnExecutedPaste(e);
        }

        /// <summary>
        /// Default sizes and options are applied at once. Grid and data sheet events are hooked
        /// only when the control loads and unhooked when it unloads.
        /// </summary>
        public MoxieDataSheetGrid()
        {
            Trace.TraceInformation("MoxieDataSheetGrid New Instance Created:Begin");
            SetupDefaultPropertyValues();
            Loaded += MoxieDataSheetGrid_Loaded;
            Unloaded += MoxieDataSheetGrid_Unloaded;
            Trace.TraceInformation("MoxieDataSheetGrid New InstanceCreated:End");
        }

        private bool _readOnly;

        /// <summary>
        /// Switches every body cell between the non-editable Static cell type and TextBox. It also
        /// disables Clear Contents, Cut and Paste, while Copy stays available.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return _readOnly;
            }
            set
            {
                _readOnly = value;
                if (value)
                {
                    this.Model.TableStyle.CellType = "Static";
                }
                else
                {
                    this.Model.TableStyle.CellType = "TextBox";
                }
            }
        }

        private BackboneDataSheet _dataSheet;

        /// <summary>
        /// The setter throws on null, so a sheet cannot be detached through this property. Order
        /// matters here: the pending edit is committed and the old sheet's events are detached
        /// before the new sheet is stored and subscribed.
        /// </summary>
        public BackboneDataSheet DataSheet
        {
            get
            {
                return _dataSheet;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("DataSheet");
                }
                if (value == null)
                {
                    throw new ArgumentNullException("Invalid assignment,object beeing set is not of expected type : BackboneDataSheet");
                }
                OnDataSheetChanging();
                _dataSheet = value;
                OnDataSheetChanged();
            }
        }

        #region Menu

        private ContextMenu _menu;

        /// <summary>
        /// Context menu with a single Copy entry. It is attached to the grid only during a
        /// right-click over a non-empty active selection.
        /// </summary>
        public ContextMenu Menu
        {
            get { return _menu; }
        }

        #endregion Menu

        /// <summary>
        /// Builds clipboard text for every selected range by walking each range cell by cell. When
        /// the walk reaches a new row, a call with a null value and the third flag set goes between
        /// the rows, and the next value is passed with the second flag set, as the first cell of
        /// each range is. Any exception stops the walk, and the text built so far is returned.
        /// </summary>
        public String FormatClipboardCellValues(String format)
        {
            StringBuilder sbClipboardText = new StringBuilder();

            try
            {
                if (_lastSelection == null)
                {
                    _lastSelection = new GridRangeInfoList();
                }
                // The selection is cloned here, so a paste after a cut clears exactly what was
                // copied, even if a different selection has been made since.
                _lastSelection = this.Model.Selections.Ranges.Clone();
                GridRangeInfo rg;
                int row;
                int col;
                int rgRow;

                foreach (GridRangeInfo range in this.Model.Selections.Ranges)
                {
                    // Expanding against the grid's row and column counts bounds the range, so
                    // GetFirstCell and GetNextCell walk a finite block of cells.
                    rg = range.ExpandRange(0, 0, this.Model.RowCount, this.Model.ColumnCount);

                    if (rg.GetFirstCell(out row, out col))
                    {
                        ClipboardHelper.FormatCell(this.Model[row, col].CellValue, true, false,
                                                   sbClipboardText, format);
                        // Remembers the row being written, so a move to a new row can be detected
                        // during the walk.
                        rgRow = row;

                        while (rg.GetNextCell(ref row, ref col, true))
                        {
                            if (row != rgRow)
                            {
                                rgRow = row;
                                ClipboardHelper.FormatCell(null, false, true, sbClipboardText, format);
                                ClipboardHelper.FormatCell(this.Model[row, col].CellValue, true, false,
                                                   sbClipboardText, format);
                            }
                            else
                            {
                                ClipboardHelper.FormatCell(this.Model[row, col].CellValue, false, false,
                                                   sbClipboardText, format);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            return sbClipboardText.ToString();
        }

        #region Spectrum

        /// <summary>
        /// Converts a column index to its corresponding string representation.
        /// </summary>
        /// <remarks>
        /// Ex: 1->A
        ///     2->B ... 25->Y 26->Z 27->AA 28->AB 
        /// </remarks>
        /// <param name="columnIndex"> the column index</param>
        /// <returns>the corresponding string representation of an Excel-like column name</returns>
        public static string ConvertColumnIndexToString(int columnIndex)
        {
            // Works zero-based after this decrement. Example for 53: it becomes 52, which is above
            // 25, so the result is the letter for 52/26 = 2, which is B, followed by the letter
            // for 52%26+1 = 1, which is A, giving BA. For 702 it gives ZZ. An input of 0 becomes
            // -1, matches neither branch, and returns the invalid text with the original number.
            columnIndex--;
            if (columnIndex >= 0 && columnIndex < 26)
            {
                var column = (char)('A' + columnIndex);
                return column.ToString();
            }
            else if (columnIndex > 25)
            {
                return ConvertColumnIndexToString(columnIndex / 26) + ConvertColumnIndexToString(columnIndex % 26 + 1);
            }

            return "Invalid Column #" + (columnIndex + 1);
        }

        #endregion Spectrum

        /// <summary>
        /// Sets up 1000 data rows by 200 columns behind one header row and one header column.
        /// Column 0 is narrowed to 30 because it only shows row numbers.
        /// </summary>
        private void SetupDefaultPropertyValues()
        {
            CreateContextMenu();

            CanHorizontallyScroll = true;
            CanVerticallyScroll = true;

            ColumnWidths.DefaultLineSize = 100;
            ColumnWidths[0] = 30;
            RowHeights.DefaultLineSize = 20;

            AllowMultiselect = true;

            var formulaRenderer = this.CellRenderers["FormulaCell"] as GridCellFormulaRenderer;
            if (formulaRenderer != null)
            {
                formulaRenderer.RaiseCreated(this.Model.CellModels["FormulaCell"]);
            }

            var staticRenderer = this.CellRenderers["Static"] as GridCellStaticTextRenderer;
            if (staticRenderer != null)
            {
                staticRenderer.RaiseCreated(this.Model.CellModels["Static"]);
            }

            // Find is called again after each removal, so every controller registered under that
            // name is removed, not just the first one.
            IMouseController resizer;
            while ((resizer = this.MouseControllerDispatcher.Find("ResizeRowsMouseController")) != null)
            {
                this.MouseControllerDispatcher.Remove(resizer);
            }

            this.Model.RowCount = 1000;
            this.Model.ColumnCount = 200;
            this.Model.HeaderColumns = 1;
            this.Model.HeaderRows = 1;
            this.Model.Options.AllowSelection = GridSelectionFlags.Any;
            this.Model.Options.ShowCurrentCell = true;
            this.Model.Options.ExcelLikeCurrentCell = true;
            this.Model.Options.ExcelLikeSelectionFrame = true;
            this.Model.Options.ActivateCurrentCellBehavior = GridCellActivateAction.ClickOnCell;
            // Header cells are static text and body cells start as editable text boxes; ReadOnly
            // later switches the body cell type.
            this.Model.HeaderStyle.CellType = "Static";
            this.Model.TableStyle.CellType = "TextBox";
        }

        /// <summary>
        /// Built only once; later calls keep the existing menu and its single Copy item tied to
        /// ApplicationCommands.Copy.
        /// </summary>
        private void CreateContextMenu()
        {
            if (_menu == null)
            {
                _menu = new ContextMenu();
                _menu.OverridesDefaultStyle = false;

                MenuItem menuItem = new MenuItem();
                menuItem = new MenuItem();
                menuItem.Header = Localized.GetCommonString(Localized.MoxieCommon.Copy);
                menuItem.Command = ApplicationCommands.Copy;
                _menu.Items.Add(menuItem);
            }
        }

        /// <summary>
        /// Hooks the model events that move values between the grid and the data sheet. It then
        /// subscribes to the sheet again, which Unloaded keeps in _dataSheet for this moment.
        /// </summary>
        private void MoxieDataSheetGrid_Loaded(object sender, RoutedEventArgs e)
        {
            Trace.TraceInformation(String.Format("MoxieDataSheetGrid_Loaded;HashCode:{0}",sender.GetHashCode()));
            this.Model.QueryCellInfo += Model_QueryCellInfo;
            this.Model.CommitCellInfo += Model_CommitCellInfo;
            this.Model.SelectionChanging += Model_SelectionChanging;
            this.Model.SelectionChanged += Model_SelectionChanged;
            this.PreviewMouseRightButtonDown += MoxieDataSheetGrid_PreviewMouseRightButtonDown;
            this.MouseLeftButtonUp += MoxieDataSheetGrid_MouseLeftButtonUp;

            SubscribeToCellValueChanges();
        }



        /// <summary>
        /// After a mouse drag ends in lookup mode, the selection is narrowed to one column and the
        /// lookup column is painted. During the drag, painting is held back by the mouse-button
        /// check in PaintLookupColumn.
        /// </summary>
        private void MoxieDataSheetGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (LookupRangeMode)
            {
                LookupRangeAdjustSelection();
                LookupRangeColumnUpdate();
            }
        }

        private void MoxieDataSheetGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            Trace.TraceInformation(String.Format("MoxieDataSheetGrid_Unloaded;HashCode:{0}", sender.GetHashCode()));
            // UnsubscribeToAllCellValueChanges sets _dataSheet to null. The reference is saved
            // first and put back, so a later Loaded can subscribe to the same sheet again.
            var dataSheet = _dataSheet;
            UnsubscribeToAllCellValueChanges();
            _dataSheet = dataSheet;
            this.Model.QueryCellInfo -= Model_QueryCellInfo;
            this.Model.CommitCellInfo -= Model_CommitCellInfo;
            this.Model.SelectionChanging -= Model_SelectionChanging;
            this.Model.SelectionChanged -= Model_SelectionChanged;
            this.PreviewMouseRightButtonDown -= MoxieDataSheetGrid_PreviewMouseRightButtonDown;
        }

        /// <summary>
        /// With an empty active range, no menu is shown. A right-click outside the active range
        /// moves the current cell to the clicked cell before the menu is attached. Marking the
        /// event handled stops it from routing further.
        /// </summary>
        private void MoxieDataSheetGrid_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.Model.SelectedRanges.ActiveRange.IsEmpty)
            {
                this.ContextMenu = null;
                return;
            }

            var cell = this.PointToCellRowColumnIndex(new MouseEventArgs(e.MouseDevice, e.Timestamp));
            if (!this.Model.SelectedRanges.ActiveRange.Contains(GridRangeInfo.Cell(cell.RowIndex, cell.ColumnIndex)))
            {
                if (!this.CurrentCell.CellRowColumnIndex.Equals(cell))
                {
                    this.CurrentCell.MoveTo(cell);
                }
            }

            this.ContextMenu = this.Menu;
            e.Handled = true;
        }

        private void Model_QueryCellSpanBackgrounds(object sender, GridQueryCellSpanBackgroundsEventArgs e)
        {
            if (_backgroundGradient == null)
            {
                _backgroundGradient = new RadialGradientBrush(Color.FromArgb(136, 252, 172, 38), Color.FromArgb(136, 218, 229, 245));
                _backgroundGradient.Freeze();
            }
            if (e.CellRowColumnIndex.RowIndex % 8 == 3)
            {
                if (e.CellRowColumnIndex.ColumnIndex >= 2 && e.CellRowColumnIndex.ColumnIndex <= 4)
                {

                    var cellSpanBackgroundInfo = new Syncfusion.Windows.Controls.Cells.CellSpanBackgroundInfo(e.CellRowColumnIndex.RowIndex,
                        2, e.CellRowColumnIndex.RowIndex, 4);
                    cellSpanBackgroundInfo.Background = _backgroundGradient;

                    // First, create a new CellSpanBackgroundInfo collection that will be applied to the cell renderer.
                    e.Range = new List<CellSpanBackgroundInfo>();
                    e.Range.Add(cellSpanBackgroundInfo);

                    // Tell the event to get on with it. 
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Only the range text is checked. When multiselect is off, a non-empty range whose text
        /// contains a colon is refused by cancelling the change.
        /// </summary>
        private void Model_SelectionChanging(object sender, GridSelectionChangingEventArgs e)
        {
            if (!AllowMultiselect && !e.Range.IsEmpty && e.Range.ToString().Contains(":"))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// A single cell gives '!' plus its location and empties LookupRange. A larger cell range
        /// gives '!' plus its top-left and bottom-right locations, stores the range in
        /// _selectedRange, and sets LookupRange to the left column from the top to the bottom row.
        /// For a block spanning columns 2 to 4 and rows 3 to 7, LookupRange covers column 2, rows 3
        /// to 7.
        /// </summary>
        private void Model_SelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            if (e.Range.Height == 1 && e.Range.Width == 1 && e.Range.IsCells)
            {
                var loc = new CellLocation(e.Range.Top, e.Range.Left);
                CurrentSelectionString = "!" + loc.ToString();
                LookupRange = String.Empty;
            }
            else if (e.Range.Height > 1 || e.Range.Width > 1)
            {
                if (e.Range.IsCells)
                {
                    _selectedRange = e.Range;

                    var fromLoc = new CellLocation(e.Range.Top, e.Range.Left);
                    var toLoc = new CellLocation(e.Range.Bottom, e.Range.Right);
                    CurrentSelectionString = "!" + fromLoc.ToString() + ":" + toLoc.ToString();

                    fromLoc = new CellLocation(e.Range.Top, e.Range.Left);
                    toLoc = new CellLocation(e.Range.Bottom, e.Range.Left);
                    LookupRange = fromLoc.ToString() + ":" + toLoc.ToString();
                    _selectedRange = e.Range;
                }
            }
        }

        /// <summary>
        /// Writes an edited grid value into the data sheet. A missing data cell is created with the
        /// text, and the method returns without marking the event handled. An existing cell is
        /// overwritten only when its text differs under a current-culture comparison, so unchanged
        /// input does not reassign Value. With no value or no sheet, the event is left unhandled.
        /// </summary>
        private void Model_CommitCellInfo(object sender, GridCommitCellInfoEventArgs e)
        {
            // Header cells hold no data, just ignore them.
            if (e.Cell.RowIndex == 0 || e.Cell.ColumnIndex == 0)
            {
                e.Handled = true;
                return;
            }
            Trace.TraceInformation(String.Format("Model_CommitCellInfo was called. Row {0} Column {1}", e.Cell.RowIndex, e.Cell.ColumnIndex));
            if (e.Style.HasCellValue && _dataSheet != null)
            {
                BackboneDataCell currentDataCell = _dataSheet[e.Cell.RowIndex, e.Cell.ColumnIndex];
                // Tracks the furthest row and column that have received a committed value.
                _maxRowDataSheet = Math.Max(_maxRowDataSheet, e.Cell.RowIndex);
                _maxColumnDataSheet = Math.Max(_maxColumnDataSheet, e.Cell.ColumnIndex);
                // A null grid value is committed as empty text, and the sheet's value is turned
                // into text the same way before comparing.
                String s = e.Style.CellValue == null ? String.Empty : e.Style.CellValue.ToString();
                if (currentDataCell == null)
                {
                    CellLocation cellLocation = new CellLocation(e.Cell.RowIndex, e.Cell.ColumnIndex);
                    currentDataCell = _dataSheet.CreateCell(cellLocation, s);
                    Trace.TraceInformation(String.Format("Model_CommitCellInfo was called.Create cell.{0}", currentDataCell));
                    return;
                }
                else
                {
                    String text = currentDataCell.Value == null ? String.Empty : currentDataCell.Value.ToString();
                    if (currentDataCell != null && String.Compare(text, s, StringComparison.CurrentCulture) != 0)
                    {
                        currentDataCell.Value = s;
                        Trace.TraceInformation(String.Format("Model_CommitCellInfo was called.Update cell with value:{0}", s));
                    }
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Supplies display values on demand: row 0 shows column letters, column 0 shows row
        /// numbers, and other cells show their data sheet value as text, with a null value shown as
        /// empty. Positions without a data cell, and every position when no sheet is set, keep
        /// whatever style value the grid supplied. Cell (0,0) matches neither header branch and
        /// goes to the sheet lookup. The event is always marked handled.
        /// </summary>
        private void Model_QueryCellInfo(object sender, GridQueryCellInfoEventArgs e)
        {
            // Add column/row headers...
            if (e.Cell.RowIndex == 0 && e.Cell.ColumnIndex > 0)
            {
                e.Style.CellValue = GridRangeInfo.GetAlphaLabel(e.Cell.ColumnIndex);
                e.Style.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                e.Style.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                e.Handled = true;
            }
            else if (e.Cell.RowIndex > 0 && e.Cell.ColumnIndex == 0)
            {
                e.Style.CellValue = e.Cell.RowIndex;
                e.Style.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                e.Style.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                e.Handled = true;
            }
            else if (_dataSheet != null)
            {
                BackboneDataCell cell = _dataSheet[e.Cell.RowIndex, e.Cell.ColumnIndex];
                if (cell != null)
                {
                    var value = cell.Value == null ? String.Empty : cell.Value.ToString();
                    e.Style.CellValue = value;
                    this.InvalidateCell(new RowColumnIndex(e.Cell.RowIndex, e.Cell.ColumnIndex));
                    Trace.TraceInformation(String.Format("Model_QueryCellInfo was called for cell {1} {2}.Update UI cell value to: {0}", value, e.Cell.RowIndex, e.Cell.ColumnIndex));
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Runs before the new sheet is stored, so the pending edit is committed to the old sheet
        /// and the old sheet's events are detached.
        /// </summary>
        private void OnDataSheetChanging()
        {
            Trace.TraceInformation("OnDataSheetChanging:Begin");
            UnsubscribeToAllCellValueChanges();
            Trace.TraceInformation("OnDataSheetChanging:End");
        }

        private void OnDataSheetChanged()
        {
            Trace.TraceInformation("OnDataSheetChanged:Begin");
            if (_dataSheet != null)
            {
                SubscribeToCellValueChanges();
            }
            Trace.TraceInformation("OnDataSheetChanged:End");
        }

        /// <summary>
        /// The current cell is deactivated even when no sheet is set. With a sheet, both events are
        /// attached, so each value change and each added or removed cell invalidates grid
        /// positions.
        /// </summary>
        private void SubscribeToCellValueChanges()
        {
            Trace.TraceInformation("SubscribeToCellValueChanges:Begin");
            if (this.CurrentCell != null)
            {
                this.CurrentCell.Deactivate();
            }
            if (_dataSheet == null)
            {
                Trace.TraceInformation("SubscribeToCellValueChanges:End");
                return;
            }
            _dataSheet.CellValueChanged += _DataSheet_CellValueChanged;
            _dataSheet.CollectionChanged += _DataSheet_CollectionChanged;
            Trace.TraceInformation("SubscribeToCellValueChanges:End");
        }

        /// <summary>
        /// Besides detaching events, this unloads the arranged cells, repaints and sets _dataSheet
        /// to null, so the grid stops showing the old sheet. Callers that must keep the sheet, such
        /// as Unloaded, save and restore the field.
        /// </summary>
        private void UnsubscribeToAllCellValueChanges()
        {
            Trace.TraceInformation("UnSubscribeToAllCells:Begin");
            //Commit any changes to the active cell, if we don't do this
            //we will lose the yet to be written to the datasheet user input.
            this.CurrentCell.Deactivate(true);
            UnloadArrangedCells();
            InvalidateVisual(true);

            if (_dataSheet != null)
            {
                _dataSheet.CollectionChanged -= _DataSheet_CollectionChanged;
                _dataSheet.CellValueChanged -= _DataSheet_CellValueChanged;
            }
            _dataSheet = null;
            Trace.TraceInformation("UnSubscribeToAllCells:End");
        }

        /// <summary>
        /// Invalidating the cell's grid position makes the grid query it again, and
        /// Model_QueryCellInfo then reads the new value. The string cast is used only for the trace
        /// message and gives null for non-string values.
        /// </summary>
        private void _DataSheet_CellValueChanged(object sender, CellChangedEventArgs e)
        {
            BackboneDataCell cell = e.Cell;
            if (cell != null)
            {
                string cellText = cell.Value as string;
                Trace.TraceInformation(String.Format("cell value has changed;source cell: {0} cell new value: {1}", cell, cellText));
                this.InvalidateCell(new RowColumnIndex(cell.Location.Row, cell.Location.Column));
            }
        }

        /// <summary>
        /// Attaches nothing. It invalidates the grid position of each data cell in the list, so
        /// added cells are drawn from the sheet. A null list does nothing, which is what NewItems
        /// holds for a removal.
        /// </summary>
        private void SubscribeToCellList(IList cellList)
        {
            Trace.TraceInformation("SubscribeToCellList:Begin");

            if (cellList == null) return;

            foreach (var item in cellList)
            {
                BackboneDataCell cell = item as BackboneDataCell;
                if (cell != null)
                {
                    this.InvalidateCell(new RowColumnIndex(cell.Location.Row, cell.Location.Column));
                }
            }
            Trace.TraceInformation("SubscribeToCellList:End");

        }

        /// <summary>
        /// Resets the grid's stored value at each removed data cell's position and invalidates it,
        /// so the removed cell no longer shows its old text. Items that are not data cells, and a
        /// null list, are skipped.
        /// </summary>
        private void UnsubscribeFromCellList(IList cellList)
        {
            Trace.TraceInformation("UnsubscribeFromCellList:Begin");
            if (cellList == null) return;
            foreach (var item in cellList)
            {
                BackboneDataCell cell = item as BackboneDataCell;
                if (cell != null)
                {
                    this.Model[cell.Location.Row, cell.Location.Column].ResetCellValue();
                    this.InvalidateCell(new RowColumnIndex(cell.Location.Row, cell.Location.Column));
                    Trace.TraceInformation(String.Format("Unsubscribe from cell :{0} ", cell));
                }
            }
            Trace.TraceInformation("UnsubscribeFromCellList:End");
        }

        /// <summary>
        /// Only Add and Remove are handled, and both the same way: new items are redrawn and old
        /// items are reset. Replace, Move and Reset actions change nothing in the grid.
        /// </summary>
        private void _DataSheet_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Trace.TraceInformation(String.Format("_DataSheet_CollectionChanged event; Sheet {0} has been changed: {1}", sender, e.Action));
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                SubscribeToCellList(e.NewItems);
                UnsubscribeFromCellList(e.OldItems);
            }
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                SubscribeToCellList(e.NewItems);
                UnsubscribeFromCellList(e.OldItems);
            }
        }

        #region --- Functions dealing with LookupRange(aka. Lookup Column) ---

        /// <summary>
        /// Last multi-cell selection, or the range narrowed by lookup mode. The lookup column is
        /// placed relative to it and spans its rows.
        /// </summary>
        private GridRangeInfo _selectedRange = null;
        /// <summary>
        /// Currently chosen lookup column. ShowLookupColumn reuses only its Left index when it
        /// rebuilds the range for the selection's rows.
        /// </summary>
        private GridRangeInfo _lookupRangeColumn = null;
        /// <summary>
        /// Assigning a different range repaints. ShowLookupColumn rebuilds the column from the new
        /// range's Left index and the selection's rows, and a non-null value also runs the
        /// mouse-aware repaint.
        /// </summary>
        public GridRangeInfo LookupColumnRange
        {
            get
            {
                return _lookupRangeColumn;
            }
            set
            {
                if (_lookupRangeColumn != value)
                {
                    _lookupRangeColumn = value;
                    ShowLookupColumn();
                    if (value != null)
                    {
                        LookupRangeColumnUpdate();
                    }
                }
            }
        }

        /// <summary>
        /// Set by Model_SelectionChanged and emptied for single-cell selections. It stays null
        /// until the first selection change.
        /// </summary>
        public String LookupRange { get; private set; }

        public GridRangeInfo SelectedRange
        {
            get { return _selectedRange; }
            set { _selectedRange = value; }
        }

        private bool _lookupRangeMode;
        /// <summary>
        /// Turning the mode on narrows the current selection at once. Turning it off neither clears
        /// the painted column nor restores the selection.
        /// </summary>
        public bool LookupRangeMode
        {
            get
            {
                return _lookupRangeMode;
            }
            set
            {
                _lookupRangeMode = value;
                if (value)
                {
                    LookupRangeAdjustSelection();
                }
            }
        }

        /// <summary>
        /// Acts only when exactly one range is selected. That range is replaced by its left column,
        /// and a top row of 0 becomes 1, so the header row is left out. For example, rows 0 to 5
        /// across columns 3 to 6 become rows 1 to 5 in column 3. The new range then drives
        /// PaintLookupColumn.
        /// </summary>
        public void LookupRangeAdjustSelection()
        {
            if (LookupRangeMode)
            {
                var selections = this.Model.SelectedRanges;
                if (selections.Count == 1)
                {
                    var currSel = this.Model.SelectedRanges[0];
                    var newSel = GridRangeInfo.Cells(currSel.Top == 0 ? 1 : currSel.Top, currSel.Left, currSel.Bottom, currSel.Left);
                    this.Model.SelectedRanges.Remove(currSel);
                    this.Model.SelectedRanges.Add(newSel);

                    _selectedRange = newSel;
                    PaintLookupColumn(false);
                }
            }
        }

        /// <summary>
        /// The old column is unpainted while _lastLookupColumnRange still points at it. The
        /// selection is then dropped, so the ShowLookupColumn call made by the property setter
        /// returns without painting.
        /// </summary>
        public void ClearSelectedLookup()
        {
            ClearLookupColumn();
            SelectedRange = null;
            if (_lookupRangeColumn != null)
            {
                LookupColumnRange = null;
            }
        }

        /// <summary>
        /// A missing or single-cell selection removes the highlight. Otherwise, in lookup mode,
        /// painting waits until the left button is up unless forced, so the column is not repainted
        /// at each step of a drag. The mouse-up handler paints it afterwards.
        /// </summary>
        public void PaintLookupColumn(bool force)
        {
            if (_selectedRange == null || ((_selectedRange.Left == _selectedRange.Right) && (_selectedRange.Top == _selectedRange.Bottom)))
            {
                ClearLookupColumn();
                return;
            }
            if (_lookupRangeMode)
            {
                if (Mouse.LeftButton != MouseButtonState.Pressed || force)
                {
                    ShowLookupColumn();
                }
            }
        }

        /// <summary>
        /// The lookup column defaults to the column right of the selection. For a selection in
        /// column 3, rows 2 to 9, with no lookup column set, column 4 rows 2 to 9 is painted. A
        /// column chosen earlier keeps its index but takes the selection's rows. A different
        /// earlier highlight is cleared before the new one is painted and recorded.
        /// </summary>
        public void ShowLookupColumn()
        {
            if (_selectedRange == null || !_lookupRangeMode)
            {
                return;
            }
            int col = _lookupRangeColumn != null ? _lookupRangeColumn.Left : _selectedRange.Left + 1;
            _lookupRangeColumn = GridRangeInfo.Cells(_selectedRange.Top, col, _selectedRange.Bottom, col);

            if (_lookupRangeColumn != _lastLookupColumnRange)
            {
                ClearLookupColumn();
            }

            if (_lookupRangeColumn != null)
            {
                // The brush is built from the hex colour on every call and set on the style of
                // each cell in the column.
                SolidColorBrush brush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFE4B463");
                for (int row = _lookupRangeColumn.Top; row <= _lookupRangeColumn.Bottom; row++)
                {
                    GridStyleInfo style = this.Model[row, _lookupRangeColumn.Left];
                    style.Background = brush;
                }
                _lastLookupColumnRange = _lookupRangeColumn;
            }
        }

        /// <summary>
        /// Range most recently painted. It is kept so ClearLookupColumn can reset those exact cells
        /// even after _lookupRangeColumn has changed.
        /// </summary>
        GridRangeInfo _lastLookupColumnRange = null;

        /// <summary>
        /// Resets the cells of the last painted column to a white background, not to their earlier
        /// style, and forgets the range.
        /// </summary>
        private void ClearLookupColumn()
        {
            if (_lastLookupColumnRange != null)
            {
                for (int row = _lastLookupColumnRange.Top; row <= _lastLookupColumnRange.Bottom; row++)
                {
                    GridStyleInfo style = this.Model[row, _lastLookupColumnRange.Left];
                    style.Background = Brushes.White;
                }
            }
            _lastLookupColumnRange = null;
        }

        private void PaintCellRange(GridRangeInfo range, SolidColorBrush brush)
        {
            if (range != null)
            {
                for (int row = range.Top; row <= range.Bottom; row++)
                {
                    GridStyleInfo style = this.Model[row, range.Left];
                    style.Background = brush;
                }
            }
        }

        private void LookupRangeColumnUpdate()
        {
            PaintLookupColumn(false);
        }

        #endregion --- Functions dealing with LookupRange(aka. Lookup Column) ---

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // map Delete key to clears only cell content.
            switch (e.Key)
            {
                case Key.Delete:
                    // Outside cell editing, Delete runs Clear Contents, and then the base key
                    // handling still runs. Exceptions from the base handling are swallowed.
                    if (!this.CurrentCell.IsEditing) ClearContentsCommand.Execute(null, this);
                    break;
            }

            try
            {
                base.OnPreviewKeyDown(e);
            } catch { }
        }

        /// <summary>
        /// Picks the ranges to clear. A null parameter means the current selection, and a
        /// GridRangeInfoList parameter means those ranges, as used for a pending cut; any other
        /// parameter does nothing. Each cell in the expanded ranges is set to empty text in the
        /// grid model and redrawn, with BeginEdit called on the current cell before a range's first
        /// cell and EndEdit called once at the end.
        /// </summary>
        protected virtual void OnExecutedClearContents(ExecutedRoutedEventArgs e)
        {
            GridRangeInfoList rangesToClear = null;

            if (e.Parameter == null) rangesToClear = this.Model.Selections.Ranges;
            if (e.Parameter != null && e.Parameter is GridRangeInfoList) rangesToClear = e.Parameter as GridRangeInfoList;

            if (rangesToClear == null) return;

            // Commit the cell edition before clearing, to prevent concurrent access exception on the data collection.
            this.CurrentCell.Deactivate();

            // For each range clear individually their cell content.
            GridRangeInfo rg;
            int row;
            int col;
            foreach (GridRangeInfo range in rangesToClear)
            {
                rg = range.ExpandRange(0, 0, this.Model.RowCount, this.Model.ColumnCount);
                if (rg.GetFirstCell(out row, out col))
                {
                    this.CurrentCell.BeginEdit();
                    this.Model[row, col].CellValue = String.Empty;
                    this.InvalidateCell(new RowColumnIndex(row, col));
                    while (rg.GetNextCell(ref row, ref col, true))
                    {
                        this.Model[row, col].CellValue = String.Empty;
                        this.InvalidateCell(new RowColumnIndex(row, col));
                    }
                }
            }
            this.CurrentCell.EndEdit();
        }

        /// <summary>
        /// Disabled for read-only grids and when nothing is selected.
        /// </summary>
        protected virtual void OnCanExecuteClearContents(CanExecuteRoutedEventArgs e)
        {
            if (ReadOnly)
            {
                e.CanExecute = false;
            }
            else// everything else ...
            {
                e.CanExecute = this.Model.Selections.Ranges.Count > 0;
            }
        }

        /// <summary>
        /// Cut copies first and becomes a pending cut only when the copy reached the clipboard.
        /// Otherwise the state stays None and nothing is cleared later. The current DataSheet is
        /// remembered so that paste can tell a move within one sheet from a move between sheets.
        /// </summary>
        protected override void OnExecutedCut(ExecutedRoutedEventArgs e)
        {
            _cutCopyAction = PasteMode.None;
            OnExecutedCopy(e);
            if (_cutCopyAction != PasteMode.Copy) return;

            _cutCopyAction = PasteMode.Cut;
            _sourceSheet = this.DataSheet;

            //We'll explicitly clear the range once paste operation is completed on moxie source only...

        }

        protected override void OnCanExecuteCut(CanExecuteRoutedEventArgs e)
        {
            if (ReadOnly)
            {
                e.CanExecute = false;
            }
            else// everything else ...
            {
                e.CanExecute = this.Model.Selections.Ranges.Count > 0;
            }
        }

        /// <summary>
        /// Only Unicode text is put on the clipboard. A clipboard failure is shown in a message box
        /// and returns before the state is set, which Cut reads as a failed copy. Any other
        /// exception is swallowed, also without setting the state.
        /// </summary>
        protected override void OnExecutedCopy(ExecutedRoutedEventArgs e)
        {
            try
            {
                //Commit any changes, if we don't do this 
                //we'll get a bad copy to the clipboard if were in the middle of editing a cell
                this.CurrentCell.Deactivate();
                
                //Let's add utf-16 support..
                DataObject dtObj = new DataObject();
                var uniData = this.FormatClipboardCellValues(DataFormats.UnicodeText);
                dtObj.SetData(DataFormats.UnicodeText, uniData, false);
                try
                {
                    Clipboard.SetDataObject(dtObj);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Daltemex.Controls.Properties.Resources.AnErrorWasEncounteredWhileAccessingTheClipboardTheErrorWas + "\n" + ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                // Set only after the clipboard write succeeded; OnExecutedCut relies on this.
                _cutCopyAction = PasteMode.Copy;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Unlike Cut and Paste, Copy ignores ReadOnly, so a read-only grid can still be copied
        /// from.
        /// </summary>
        protected override void OnCanExecuteCopy(CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.Model.Selections.Ranges.Count > 0;
        }

        /// <summary>
        /// Reads Unicode text from the clipboard, writes it into the grid starting at the current
        /// cell, then ends any pending cut. A clipboard failure shows a message and returns before
        /// the cut state is reset.
        /// </summary>
        protected override void OnExecutedPaste(ExecutedRoutedEventArgs e)
        {
            // commit any changes
            this.CurrentCell.Deactivate();

            String clipboardText = null;

            try
            {
                clipboardText = Clipboard.GetText(TextDataFormat.UnicodeText);
            }
            catch (Exception ex)
            {
                MessageBox.Show(Daltemex.Controls.Properties.Resources.AnErrorWasEncounteredWhileAccessingTheClipboardTheErrorWas + "\n" + ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // The start position is read after the edit is committed, and each pasted line goes
            // back to this column.
            int startingColumn = this.CurrentCell.ColumnIndex;
            int startingRow = this.CurrentCell.RowIndex;
            int currentRow = startingRow;
            int currentColumn = startingColumn;

            // Each line of text fills one row and each tab-separated value fills the next column,
            // starting from the current cell. For example, "a\tb\nc" pasted at B2 gives B2=a, C2=b
            // and B3=c.
            // On the same sheet, the cut source is cleared before pasting, so overlapping cells
            // keep the pasted values.
            if (_cutCopyAction == PasteMode.Cut && _sourceSheet.Equals(this.DataSheet))
            {
                // Passing the snapshot as the parameter clears the ranges captured when the cut
                // copied, even if the selection has moved since.
                ClearContentsCommand.Execute(_lastSelection, this);
            }
            using (System.IO.TextReader textReader = new System.IO.StringReader(clipboardText))
            {
                string line = textReader.ReadLine();
                while (line != null)
                {
                    string[] lineValues = line.Split('\t');
                    foreach (var value in lineValues)
                    {
                        CellLocation pos = new CellLocation(currentRow, currentColumn);
                        // A data cell is created first where the sheet has none, so the model
                        // write that follows has a data cell at that position.
                        if (_dataSheet != null && _dataSheet[pos] == null)
                        {
                            _dataSheet.CreateCell(pos);
                        }
                        this.Model[currentRow, currentColumn].CellValue = value;
                        this.InvalidateCell(new RowColumnIndex(currentRow, currentColumn));
                        currentColumn++;
                    }
                    line = textReader.ReadLine();
                    currentColumn = startingColumn;
                    currentRow++;
                }
            }

            if (_cutCopyAction == PasteMode.Cut)
            {
                // On the same sheet, the source cells were already cleared through Clear Contents
                // before pasting. For another sheet, the source data cells are emptied directly,
                // and cells that do not exist there are skipped.
                if (!_sourceSheet.Equals(this.DataSheet))
                {
                    GridRangeInfo rg;
                    int row;
                    int col;

                    // The ranges come from the snapshot taken at copy time and are expanded
                    // against this grid's row and column counts.
                    foreach (GridRangeInfo range in _lastSelection)
                    {
                        rg = range.ExpandRange(0, 0, this.Model.RowCount, this.Model.ColumnCount);

                        if (rg.GetFirstCell(out row, out col))
                        {
                            if (_sourceSheet[row,col] != null) _sourceSheet[row, col].Value = String.Empty;

                            while (rg.GetNextCell(ref row, ref col, true))
                            {
                                if (_sourceSheet[row, col] != null) _sourceSheet[row, col].Value = String.Empty;
                            }
                        }
                    }
                }
            }
            // A pending cut is used up by one paste. Pasting the same clipboard text again works
            // like a paste after a copy.
            _sourceSheet = null;
            _lastSelection = null;
            _cutCopyAction = PasteMode.None;

        }

        /// <summary>
        /// Enabled only when the grid is editable and the clipboard holds non-empty Unicode text. A
        /// failed clipboard read counts as empty.
        /// </summary>
        protected override void OnCanExecutePaste(CanExecuteRoutedEventArgs e)
        {
            if (ReadOnly)
            {
                e.CanExecute = false;
                return;
            }
            String clipboardText = String.Empty;

            try
            {
                clipboardText = Clipboard.GetText(TextDataFormat.UnicodeText);
            }
            catch { }

            e.CanExecute = !String.IsNullOrEmpty(clipboardText);
        }

    }

}
