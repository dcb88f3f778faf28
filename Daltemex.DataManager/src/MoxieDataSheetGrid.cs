using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using Daltemex.Controls;
using Daltemex.BackboneShared;
using Daltemex.Data;
using Daltemex.DataManager.Properties;
using Daltemex.Moxie.ImageResources;
using Daltemex.Presentation;
using EventManager = System.Windows.EventManager;
using Syncfusion.Windows.Controls.Cells;
using Syncfusion.Windows.Controls.Grid;
using Syncfusion.Windows.Controls.Scroll;

namespace Daltemex.DataManager
{ 
    /// <summary>
   /// Moxie implementation of Syncfusion DataSheet Grid control.
   /// </summary>
    public class MoxieDataSheetGrid : GridControl
    {
        #region ViewReferences Event declaration

        /// <summary>Identifies the MoxieDataSheetGrid.ViewReferences routed event.</summary>
        public static readonly RoutedEvent ViewReferencesEvent = EventManager.RegisterRoutedEvent("ViewReferences", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(MoxieDataSheetGrid));

        /// <summary>Event raised when the user wants to view cell references.</summary>
        public event RoutedEventHandler ViewReferences
        {
            add { AddHandler(ViewReferencesEvent, value); }
            remove { RemoveHandler(ViewReferencesEvent, value); }
        }

        private void RaiseViewReferencesEvent()
        {            
            RoutedEventArgs evnt = new RoutedEventArgs(MoxieDataSheetGrid.ViewReferencesEvent);
            RaiseEvent(evnt);
        }


        #endregion

        #region Command Handling

        /// <summary>The clear contents command.</summary>
        public static readonly RoutedCommand ClearContentsCommand;

        /// <summary>The view references command.</summary>
        public static readonly RoutedCommand ViewReferencesCommand;

        /// <summary>
        /// Creates the commands of this control and registers their class bindings.
        /// </summary>
        static MoxieDataSheetGrid()
        {
            ClearContentsCommand = new RoutedCommand("Clear Contents", typeof(MoxieDataSheetGrid));
            ViewReferencesCommand = new RoutedCommand("View References", typeof(MoxieDataSheetGrid));

            Type ownerType = typeof(MoxieDataSheetGrid);
            CommandManager.RegisterClassInputBinding(ownerType, new InputBinding(ClearContentsCommand, new KeyGesture(Key.Delete)));
            CommandManager.RegisterClassCommandBinding(ownerType, new CommandBinding(ClearContentsCommand, new ExecutedRoutedEventHandler(OnExecutedClearContents), new CanExecuteRoutedEventHandler(OnCanExecuteClearContents)));
            CommandManager.RegisterClassCommandBinding(ownerType, new CommandBinding(ViewReferencesCommand, new ExecutedRoutedEventHandler(OnExecutedViewReferences), new CanExecuteRoutedEventHandler(OnCanExecuteViewReferences)));
        }

        /// <summary>
        /// Called when a command can be executed.
        /// </summary>
        /// <param name="sender">The object that invoked the event.</param>
        /// <param name="e">The event args.</param>
        private static void OnCanExecuteClearContents(object sender, CanExecuteRoutedEventArgs e)
        {
            ((MoxieDataSheetGrid)sender).OnCanExecuteClearContents(e);
        }

        /// <summary>
        /// Called when a command can be executed.
        /// </summary>
        /// <param name="sender">The object that invoked the event.</param>
        /// <param name="e">The event args.</param>
        private static void OnCanExecuteViewReferences(object sender, CanExecuteRoutedEventArgs e)
        {
            ((MoxieDataSheetGrid)sender).OnCanExecuteViewReferences(e);
        }

        /// <summary>
        /// Called when a command has been executed.
        /// </summary>
        /// <param name="sender">The object that invoked the event.</param>
        /// <param name="e">The event args.</param>
        private static void OnExecutedClearContents(object sender, ExecutedRoutedEventArgs e)
        {
            ((MoxieDataSheetGrid)sender).OnExecutedClearContents(e);
        }

        /// <summary>
        /// Called when a command can be executed.
        /// </summary>
        /// <param name="sender">The object that invoked the event.</param>
        /// <param name="e">The event args.</param>
        private static void OnCanExecuteCut(object sender, CanExecuteRoutedEventArgs e)
        {
            ((MoxieDataSheetGrid)sender).OnCanExecuteCut(e);
        }

        /// <summary>
        /// Called when a command has been executed.
        /// </summary>
        /// <param name="sender">The object that invoked the event.</param>
        /// <param name="e">The event args.</param>
        private static void OnExecutedCut(object sender, ExecutedRoutedEventArgs e)
        {
            ((MoxieDataSheetGrid)sender).OnExecutedCut(e);
        }


        /// <summary>
        /// Called when a command can be executed.
        /// </summary>
        /// <param name="sender">The object that invoked the event.</param>
        /// <param name="e">The event args.</param>
        private static void OnCanExecuteCopy(object sender, CanExecuteRoutedEventArgs e)
        {
            ((MoxieDataSheetGrid)sender).OnCanExecuteCopy(e);
        }

        /// <summary>
        /// Called when a command has been executed.
        /// </summary>
        /// <param name="sender">The object that invoked the event.</param>
        /// <param name="e">The event args.</param>
        private static void OnExecutedCopy(object sender, ExecutedRoutedEventArgs e)
        {
            ((MoxieDataSheetGrid)sender).OnExecutedCopy(e);
        }

        /// <summary>
        /// Called when a command can be executed.
        /// </summary>
        /// <param name="sender">The object that invoked the event.</param>
        /// <param name="e">The event args.</param>
        private static void OnCanExecutePaste(object sender, CanExecuteRoutedEventArgs e)
        {
            ((MoxieDataSheetGrid)sender).OnCanExecutePaste(e);
        }

        /// <summary>
        /// Called when a command has been executed.
        /// </summary>
        /// <param name="sender">The object that invoked the event.</param>
        /// <param name="e">The event args.</param>
        private static void OnExecutedPaste(object sender, ExecutedRoutedEventArgs e)
        {
            ((MoxieDataSheetGrid)sender).OnExecutedPaste(e);
        }

        /// <summary>
        /// Called when a command has been executed.
        /// </summary>
        /// <param name="sender">The object that invoked the event.</param>
        /// <param name="e">The event args.</param>
        private static void OnExecutedViewReferences(object sender, ExecutedRoutedEventArgs e)
        {
            ((MoxieDataSheetGrid)sender).OnExecutedViewReferences(e);
        }




        #endregion

        #region MoxieDataSheetGrid Properties

        /// <summary>
        /// The textual form of the current cell selection.
        /// </summary>
        public string CurrentSelectionString;
    
            /// <summary>
        ///  If a user is allowed to Multi Select.
        /// </summary>
        public bool AllowMultiselect
        {
            get
            {
                return _AllowMultiselect;
            }
            set
            {
                _AllowMultiselect = value;
            }
        }

        private bool _AllowMultiselect;




        /// <summary>
        /// Gets or sets if this grid is entirely read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return _IsReadOnly;
            }
            set
            {
                _IsReadOnly = value;
                if (value)
                {
                    // Set all cells to the non-editable cell control (AKA the static control).
                    Model.TableStyle.CellType = "Static";
                }
                else
                {
                    Model.TableStyle.CellType = "TextBox";
                }
            }
        }
        bool _IsReadOnly;



        /// <summary>
        /// Gets or sets the DataSheet to which this grid is bound.
        /// </summary>
        public BackboneDataSheet DataSheet
        {
            get
            {
                return _DataSheet;
            }
            set
            {
                if ( null == value )
                {
                    throw new ArgumentNullException("DataSheet is null");
                }
                if ( null == value as BackboneDataSheet )
                {
                    throw new ArgumentException("Invalid assignment,object beeing set is not of expected type : BackboneDataSheet");
                }
                OnDataSheetChanging();
                _DataSheet = value;
                OnDataSheetChanged();
            }
        }
        BackboneDataSheet _DataSheet;


        #endregion

        #region Startup Handling

        /// <summary>
        /// MoxieDataSheetGrid Default Constructor. For use when created via XAML.
        /// </summary>
        public MoxieDataSheetGrid()
        {
            Trace.TraceInformation("MoxieDataSheetGrid New Instance Created:Begin");
            SetupDefaultPropertyValues();
            Loaded += new RoutedEventHandler(MoxieDataSheetGrid_Loaded);
            Unloaded += new RoutedEventHandler(MoxieDataSheetGrid_Unloaded);
            Model.QueryCellInfo += new GridQueryCellInfoEventHandler(Model_QueryCellInfo);
            Model.CommitCellInfo += new GridCommitCellInfoEventHandler(Model_CommitCellInfo);
            Model.SelectionChanged += new GridSelectionChangedEventHandler(Model_SelectionChanged);
            PreviewMouseRightButtonDown += new MouseButtonEventHandler(MoxieDataSheetGrid_PreviewMouseRightButtonDown);
            PreviewMouseLeftButtonDown += new MouseButtonEventHandler(MoxieDataSheetGrid_PreviewMouseLeftButtonDown);
            Trace.TraceInformation("MoxieDataSheetGrid New Instance Created:End");
        }

        /// <summary>
        /// Converts a one-based column index to its column letters.
        /// </summary>
        public static string ConvertColumnIndexToString(int columnIndex)
        {
            // The index is made zero-based so 'A' is 0; e.g. 28 becomes 27, which splits into 27 /
            // 26 = 1 ("A") and 27 % 26 + 1 = 2 ("B"), giving "AB".
            columnIndex = columnIndex - 1;

            // Determine if it matches primary set then just return the column string.
            if (columnIndex >= 0 && columnIndex < 26)
            {
                return ((char)('A' + columnIndex)).ToString();

            }
            // Not within the first set.So seperate it out into the 
            // values before it, and the last one, which we can do
            // recursively and add them together for the values.
            if (columnIndex > 25)
            {

                // The quotient is passed back as a one-based index, so for 53 (zero-based 52) the
                // prefix is index 2 = "B" and the suffix index 1 = "A", giving "BA".
                return ConvertColumnIndexToString(columnIndex / 26) + ConvertColumnIndexToString(columnIndex % 26 + 1);
            }
            // Zero and negative indexes come out as text, not as an exception.
            return "Invalid Column #" + (columnIndex + 1).ToString();
        }

        /// <summary>
        /// Converts clipboard cell values to a formated string.
        /// </summary>
        /// <param name="format">Format for data to paste.</param>
        public string FormatClipboardCellValues(string format)
        {
            var strBuilder = new StringBuilder();
            int columnIndex, rowIndex;

            try
            {                
                if (_LastSelection == null)
                    _LastSelection = new GridRangeInfoList();
                // The selection is saved so a later paste after a cut knows which cells to clear;
                // it is replaced by every copy and cut.
                _LastSelection = Model.Selections.Ranges.Clone();
                // Iterate through each selection we have.
                foreach (GridRangeInfo current in Model.Selections.Ranges)
                {
                    var previousRow = -1;

                    // Convert the range specified in the dynamic version above.
                    GridRangeInfo rangeInfo = current.ExpandRange(1, 1, Model.RowCount,
                                                                  Model.ColumnCount);

                    // Only format the cells if this is a range.
                    if (rangeInfo.GetFirstCell(out rowIndex, out columnIndex))
                    {
                        // The first cell of each range starts the line, and a null cell follows
                        // it.
                        ClipboardHelper.FormatCell(Model[rowIndex, columnIndex].CellValue, true, false, strBuilder, format);
                        ClipboardHelper.FormatCell(null, true, false, strBuilder, format);

                        previousRow = rowIndex;

                        while (rangeInfo.GetNextCell(ref rowIndex, ref columnIndex, true))
                        {
                            // A change of row ends the previous line and starts a new one with the
                            // first cell of this row.
                            if (rowIndex != previousRow)
                            {
                                previousRow = rowIndex;
                                ClipboardHelper.FormatCell(null, false, true, strBuilder, format);
                                ClipboardHelper.FormatCell(Model[rowIndex, columnIndex].CellValue, true, false, strBuilder, format);
                            }
                            else
                            {
                                ClipboardHelper.FormatCell(Model[rowIndex, columnIndex].CellValue, false, false, strBuilder, format);

                            }
                        }
                    }
                    // After the loop the row and column point at the last cell visited; an empty
                    // last cell gets an extra line end.
                    var x = Model[rowIndex, columnIndex].CellValue as String;
                    if (String.IsNullOrEmpty(x))
                        ClipboardHelper.FormatCell(null, false, true, strBuilder, format);
                }
            }
            catch (Exception)
            {
            }

            return strBuilder.ToString();
        }

        /// <summary>
        /// Sets the current scroll position of this sheet.
        /// </summary>
        /// <param name="pos">The object holding the position to use when setting the scroll positions.</param>
        internal void SetSheetScrollPosition(SheetScrollPosition pos)
        {
            // Stored positions are clamped to the current scrollbar limits before use, and the
            // clamped values are written back into the passed object.
            if (pos != null)
            {
                if (pos.HScroll < HScrollBar.Minimum)
                    pos.HScroll = HScrollBar.Minimum;
                if (HScrollBar.Maximum < pos.HScroll)
                    pos.HScroll = HScrollBar.Maximum;
                if (pos.VScroll < VScrollBar.Minimum)
                    pos.VScroll = VScrollBar.Minimum;
                if (VScrollBar.Maximum < pos.VScroll)
                    pos.VScroll = VScrollBar.Maximum;

                HScrollBar.Value = pos.HScroll;
                VScrollBar.Value = pos.VScroll;
            }
            // A null position is still stored, and GetSheetScrollPosition then returns null.
            this._CurrentPosition = pos;
        }

        /// <summary>
        /// Returns the most current scroll position so the calling code can store it for later.
        /// </summary>
        internal SheetScrollPosition GetSheetScrollPosition()
        {
            // The stored object is refreshed in place from the scrollbars, so callers holding it
            // see the newest values.
            if (_CurrentPosition != null)
            {
                _CurrentPosition.HScroll = HScrollBar.Value;
                _CurrentPosition.VScroll = VScrollBar.Value;
            }
            return _CurrentPosition;
        }

        /// <summary>
        /// Large function which sets up all of the default property values for this control,
        /// as one would normally do via XAML.
        /// </summary>
        void SetupDefaultPropertyValues()
        {
            CreateContextMenu();

            // Set scrolling capabilities. Example of how to use a Syncfusion-speicifc property.
            CanHorizontallyScroll = true;
            CanVerticallyScroll = true;
            // Set up some default values.
            ColumnWidths.DefaultLineSize = 100;
            // Column 0 is the row-number header, so it is kept narrower than the data columns.
            ColumnWidths[0] = 30;
            RowHeights.DefaultLineSize = 20;
            AllowMultiselect = true;

            // The formula and static renderers are created up front with their cell models before
            // the grid is used.
            GridCellFormulaRenderer formulaRendererBase = CellRenderers["FormulaCell"] as GridCellFormulaRenderer;
            formulaRendererBase.RaiseCreated(Model.CellModels["FormulaCell"]);

            GridCellStaticTextRenderer staticCellRendererBase = CellRenderers["Static"] as GridCellStaticTextRenderer;
            staticCellRendererBase.RaiseCreated(Model.CellModels["Static"]);
       


            // Get rid of the "resize row" controllers.
            IMouseController mouseController;
          // Every resize-rows controller is removed, so row heights stay fixed at the default
          // size.
          while ((mouseController = MouseControllerDispatcher.Find("ResizeRowsMouseController")) != null)            
                MouseControllerDispatcher.Remove(mouseController);
            
            // Set up some default dimensions for the grid. Dynamically changing them doesn't seem to be supported.
            Model.RowCount = 1000;
            Model.ColumnCount = 200;
            Model.HeaderColumns = 1;
            Model.HeaderRows = 1;
            

            Model.Options.AllowSelection = GridSelectionFlags.Any;
            Model.Options.ShowCurrentCell = true;
            Model.Options.ExcelLikeCurrentCell = true;
            Model.Options.ExcelLikeSelectionFrame = true;
            // A cell goes into editing only on double click, so single clicks just select.
            Model.Options.ActivateCurrentCellBehavior = GridCellActivateAction.DblClickOnCell;


            Model.HeaderStyle.CellType = "Static";
           Model.TableStyle.CellType = "TextBox";
        }


        private void CreateContextMenu()
        {
            // The menu is built once; the right-click handler attaches it to the grid only when a
            // data cell is clicked.
            if ( null == _Menu )
            {
                _Menu = new ContextMenu();
                MenuItem hMenuItem = new MenuItem();
                hMenuItem.Header = Daltemex.Controls.Localized.GetCommonString(Daltemex.Controls.Localized.MoxieCommon.CommandCut);
                hMenuItem.Command = ApplicationCommands.Cut;
                _Menu.Items.Add(hMenuItem);

                hMenuItem = new MenuItem();
                hMenuItem.Header = Daltemex.Controls.Localized.GetCommonString(Daltemex.Controls.Localized.MoxieCommon.CommandCopy);
                hMenuItem.Command = ApplicationCommands.Copy;
                _Menu.Items.Add(hMenuItem);

                hMenuItem = new MenuItem();
                hMenuItem.Header = Daltemex.Controls.Localized.GetCommonString(Daltemex.Controls.Localized.MoxieCommon.CommandPaste);
                hMenuItem.Command = ApplicationCommands.Paste;
                _Menu.Items.Add(hMenuItem);

                hMenuItem = new MenuItem();
                hMenuItem.Header = Daltemex.DataManager.Properties.Resources.MoxieDataSheetGrid;
                hMenuItem.Command = ClearContentsCommand;
                _Menu.Items.Add(hMenuItem);

                hMenuItem = new MenuItem();
                hMenuItem.Header = Daltemex.DataManager.Properties.Resources.CellRelationships;
                hMenuItem.Command = ViewReferencesCommand;

                Image image = new Image();
                image.Height = 16.0;
                image.SnapsToDevicePixels = true;
                image.Source = ImageDpiHelper.GetImageResourse("Modules/DataManager/Misc/RelationshipCell_Small");

                hMenuItem.Icon = image;
                _Menu.Items.Add(hMenuItem); 
            }
             
        }
        #endregion

        #region Event Handlers


        /// <summary>
        /// Don't need anything here right now.
        /// </summary>
        /// <param name="sender">Object that called the event.</param>
        /// <param name="e">Event arguments.</param>
        void MoxieDataSheetGrid_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        void MoxieDataSheetGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            UnsubscribeToAllCellValueChanges();
        }

        /// <summary>
        /// If the cell being selected is not a data value cell, don't let 'em.
        /// </summary>
        /// <param name="sender">Object that called the event.</param>
        /// <param name="e">Event arguments.</param>
        void MoxieDataSheetGrid_PreviewMouseLeftButtonDown (object sender, MouseButtonEventArgs e)
        {
            var rci = PointToCellRowColumnIndex(new MouseEventArgs(e.MouseDevice, e.Timestamp));
            // Don't allow selection changes to the labels rows/columns.
            if (rci.ColumnIndex <= 0 || rci.RowIndex <= 0)
            {
                e.Handled = true;
            }            
        }

        /// <summary>
        /// On the right click for contextual menu, set the current cell and execute the command.
        /// </summary>
        void MoxieDataSheetGrid_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var rci = PointToCellRowColumnIndex(new MouseEventArgs(e.MouseDevice, e.Timestamp));            
            if (rci.ColumnIndex <= 0 || rci.RowIndex <= 0)
            {
                // No context menu is shown over the headers.
                e.Handled = true;
                return;
            }
            ContextMenu = _Menu;
            Focus();
                    
            if (Model.SelectedRanges.ActiveRange.IsEmpty)
            {
                // Selection is empty no need to do anything when right mouse bottom is clicked on grid control.
                return;
            }
            // A right click inside the current selection keeps it, so the menu commands act on the
            // whole selection; outside it the current cell moves to the clicked cell.
            if (!Model.SelectedRanges.ActiveRange.Contains(GridRangeInfo.Cell(rci.RowIndex, rci.ColumnIndex)))
            {
                if (!CurrentCell.CellRowColumnIndex.Equals(rci))
                {
                    CurrentCell.MoveTo(rci);
                }
            }
            e.Handled = true;
        }


        void MoxieDataSheetGrid_CurrentCellMoved(object sender, GridCurrentCellMovedEventArgs e)
        {

        }

        void MoxieDataSheetGrid_CurrentCellMoving(object sender, GridCurrentCellMovingEventArgs e )
        {
        }

        /// <summary>
        /// Provides a colored background cell span.
        /// </summary>
        /// <param name="sender">Object that called the event.</param>
        /// <param name="e">Event Arguments.</param>
        void Model_QueryCellSpanBackgrounds(object sender, GridQueryCellSpanBackgroundsEventArgs e)
        {
            if (_BackgroundGradient == null)
            {
                _BackgroundGradient = new RadialGradientBrush(Color.FromArgb(136, 252, 172, 38), Color.FromArgb(136, 218, 229, 245));
                _BackgroundGradient.Freeze();
            }
            if (e.CellRowColumnIndex.RowIndex % 8 == 3 && e.CellRowColumnIndex.ColumnIndex >= 2 && e.CellRowColumnIndex.ColumnIndex <= 4)
            {
                var b = new Syncfusion.Windows.Controls.Cells.CellSpanBackgroundInfo(e.CellRowColumnIndex.RowIndex, 2, e.CellRowColumnIndex.RowIndex, 4);
                b.Background = _BackgroundGradient;
                e.Range = new List<Syncfusion.Windows.Controls.Cells.CellSpanBackgroundInfo>();
                e.Range.Add(b);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Keeps the current selection string up to date.
        /// </summary>
        /// <param name="sender">Object that called the event.</param>
        /// <param name="e">Event Arguments.</param>
        void Model_SelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            // Has to be a cell range.
            if (e.Range.Height == 1 && e.Range.Width == 1 && e.Range.IsCells )
            {
                // A single cell is written as "!" plus its location; larger ranges use
                // "!first:last". Row or column selections leave the string unchanged.
                var hCell = new CellLocation(e.Range.Top, e.Range.Left);
                CurrentSelectionString = "!" + hCell.ToString();
            }
            else
                if(( e.Range.Height > 1 || e.Range.Width > 1 ) && e.Range.IsCells )
                {
                    var topLeftCell = new CellLocation(e.Range.Top, e.Range.Left);
                    var bottomRightCell = new CellLocation(e.Range.Bottom, e.Range.Right);

                    CurrentSelectionString = "!" + topLeftCell.ToString() + ":" + bottomRightCell.ToString();
                }
        }

        /// <summary>
        /// Modify the underlying engineering sheet with the values which the user set.
        /// </summary>
        /// <param name="sender">Object that called the event.</param>
        /// <param name="e">Event Arguments.</param>
        void Model_CommitCellInfo(object sender, GridCommitCellInfoEventArgs e)
        {
            //Don't do anything if it's a row/column header selection.
            if (e.Cell.RowIndex == 0 || e.Cell.ColumnIndex == 0)
            {
                e.Handled = true;
                return;
            }
            Trace.TraceInformation(String.Format(@"Model_CommitCellInfo was called. Row {0} Column {1}", e.Cell.RowIndex, e.Cell.ColumnIndex));
            if (e.Style.HasCellValue)
            {
                // Don't do anything if we have
                // no data sheet to work with.
                if (null == _DataSheet)
                {
                    return;
                }
                var cell = _DataSheet[e.Cell.RowIndex, e.Cell.ColumnIndex];
                var value = e.Style.CellValue == null ? String.Empty : e.Style.CellValue.ToString();
                // A sheet cell is created only when there is a non-empty value, so clearing an
                // empty position does not create empty cells.
                if (null == cell && !String.IsNullOrEmpty(value))
                {
                    var pos = new CellLocation(e.Cell.RowIndex, e.Cell.ColumnIndex);
                    cell = _DataSheet.CreateCell( pos, value );
                    Trace.TraceInformation(String.Format(@"Model_CommitCellInfo was called.Create cell.{0}", cell));
                    return;
                }
                else if (null == cell && String.IsNullOrEmpty(value))
                {
                    // No  valid updates.
                    return;
                }

                var cellValue = (cell.Value != null ? cell.Value.ToString() : String.Empty);
                // The value is written only when it differs, which keeps a change event from
                // firing for an unchanged value.
                if (null != cell && String.Compare(cellValue, value, StringComparison.CurrentCulture) != 0)
                {
                    cell.Value = value;
                    Trace.TraceInformation(String.Format(@"Model_CommitCellInfo was called.Update cell with value:{0}",value));
                }

               
                e.Handled = true;
            }

        }

        /// <summary>
        /// If the sheet is displayed, display a blank grid. Otherwise, populate with sheet information.
        /// </summary>
        /// <param name="sender">Object that called the event.</param>
        /// <param name="e">Event Arguments.</param>
        void Model_QueryCellInfo(object sender, Syncfusion.Windows.Controls.Grid.GridQueryCellInfoEventArgs e)
        {
            // Label headers at the top of the grid.
            if (e.Cell.RowIndex == 0 && e.Cell.ColumnIndex > 0)
            {
                // Header labels are produced here and never come from the sheet.
                e.Style.CellValue = GridRangeInfo.GetAlphaLabel(e.Cell.ColumnIndex);
                e.Style.HorizontalAlignment = HorizontalAlignment.Center;
                e.Style.VerticalAlignment = VerticalAlignment.Center;
                e.Handled = true;
            }
            // Label headers at the left of the grid.
            else if (e.Cell.RowIndex > 0 && e.Cell.ColumnIndex == 0)
            {
                e.Style.CellValue = e.Cell.RowIndex;
                e.Style.HorizontalAlignment = HorizontalAlignment.Center;
                e.Style.VerticalAlignment = VerticalAlignment.Center;
                e.Handled = true;
            }
            else
            {
                if (null != _DataSheet)
                {
                    // Get the cell value.
                    var cell = _DataSheet[e.Cell.RowIndex, e.Cell.ColumnIndex];
                    if (null != cell)
                    {
                        var value = cell.Value != null ? cell.Value.ToString() : String.Empty;
                        e.Style.CellValue = value;
                    }
                }
                // Data cells are marked handled even with no sheet or no sheet cell, so the grid
                // shows them blank.
                e.Handled = true;
            }
        }



        #endregion

        #region Event Handling

        /// <summary>
        /// Prepares the current data sheet and all its components for changing assignment.
        /// Perfoms removal of cell property bindings.
        /// </summary>
        void OnDataSheetChanging()
        {
            Trace.TraceInformation("OnDataSheetChanging:Begin");
            // Unsubscribing also sets _DataSheet to null, and the setter assigns the new sheet
            // after this call.
            UnsubscribeToAllCellValueChanges();
            Trace.TraceInformation("OnDataSheetChanging:End");
        }

        /// <summary>
        /// Sets up references to dependent data for events and performs all necessary event subscriptions.
        /// Calls all necessary events for updates of dependent data after dependent data subscriptions.
        /// 
        /// Assumptions: _DataSheet and current parent references are valid.
        /// </summary>
        void OnDataSheetChanged()
        {                       
            Trace.TraceInformation("OnDataSheetChanged:Begin");

            if (null != _DataSheet)
            {             
                SubscribeToCellValueChanges();
            }
            Trace.TraceInformation("OnDataSheetChanged:End");
        }

        /// <summary>
        /// Subscribes to cell value changed events 
        /// Assumptions: _DataSheet is valid. 
        /// </summary>
        void SubscribeToCellValueChanges()
        {
            Trace.TraceInformation("SubscribeToCellValueChanges:Begin");
            if( null != CurrentCell)
            {
                // Any active editor is closed so an edit meant for the old sheet is not committed
                // to the new one.
                CurrentCell.Deactivate();    
            }

            if( null == DataSheet )
            {
                Trace.TraceInformation("SubscribeToCellValueChanges:End");
                return;            
            }
            _DataSheet.CellValueChanged += new EventHandler<CellChangedEventArgs>(_DataSheet_CellValueChanged);
            _DataSheet.CollectionChanged += new NotifyCollectionChangedEventHandler(_DataSheet_CollectionChanged);
            Trace.TraceInformation("SubscribeToCellValueChanges:End");
        }


        /// <summary>
        /// Unsubscribes from all cell subscriptions and the containing sheet.
        /// Assumption: _DataSheet is valid if not null.
        /// </summary>
        void UnsubscribeToAllCellValueChanges()
        {
            Trace.TraceInformation("UnSubscribeToAllCells:Begin");
            // Ending the current edit first keeps a pending value from being committed while the
            // subscriptions are torn down.
            base.CurrentCell.Deactivate(true);
    
            UnloadArrangedCells();
            InvalidateVisual(true);
            if( null != _DataSheet)
            {
                _DataSheet.CollectionChanged -= _DataSheet_CollectionChanged;        
                _DataSheet.CellValueChanged -= new EventHandler<CellChangedEventArgs>(_DataSheet_CellValueChanged);
            }
            _DataSheet = null;
            CurrentSelectionString = string.Empty;
            Trace.TraceInformation("UnSubscribeToAllCells:End");            
        }

        /// <summary>
        /// Handles cell value changdes.
        /// </summary>
        void _DataSheet_CellValueChanged(object sender, CellChangedEventArgs e)
        {
            var dataCell = e.Cell;
            if ((dataCell == null)) return;
            // Need to force a refresh of the cell on screen.
            InvalidateCell(new RowColumnIndex(dataCell.Location.Row,dataCell.Location.Column));           
        }
        /// <summary>
        /// Subscribes to cell list value changed events.
        /// Assumptions : None.
        /// </summary>
        /// <param name="cellList">List of cells.</param>
        void SubscribeToCellList(IList cellList)
        {
            Trace.TraceInformation("SubscribeToCellList:Begin");
            if (null == cellList)
                return;
            foreach (var item in cellList)
            {
                // Need to force a refresh of the cell on screen.
                var cell = item as BackboneDataCell;
                if (null == cell) continue;                                   
                InvalidateCell(new RowColumnIndex(cell.Location.Row, cell.Location.Column));                
            }
            Trace.TraceInformation("SubscribeToCellList:End");
        }

        /// <summary>
        /// Unsubcribes from cell list value changed events.
        /// Assumptions : None.
        /// </summary>
        /// <param name="cellList">List of cells to unsubscribe from.</param>
        void UnsubscribeFromCellList(IList cellList)
        {
            Trace.TraceInformation("UnsubscribeFromCellList:Begin");
            if (null == cellList)
                return;
            foreach (var item in cellList)
            {
                
                var cell = item as BackboneDataCell;
                if (null == cell) continue;
                // The grid's cached value is reset so a removed cell shows up blank and not with
                // its old value.
                Model[cell.Location.Row, cell.Location.Column].ResetCellValue();
                // Need to force a refresh of the cell on screen.                
                InvalidateCell(new RowColumnIndex(cell.Location.Row, cell.Location.Column));
                Trace.TraceInformation(String.Format(@"Unsubscribe from cell :{0} ", cell));
            }
            Trace.TraceInformation("UnsubscribeFromCellList:End");
        }

        void _DataSheet_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

            // Add and Remove are handled the same way: new cells are redrawn and old cells are
            // reset. Other actions such as Reset are ignored.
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

        bool GridRangeContainsCell( GridRangeInfo range, int row, int column)
        {
            if( range != null )
            {
                var g = GridRangeInfo.Auto(row, column);
                // Any overlap counts as containing the cell, and a null range contains nothing.
                return (range.IntersectsWith( g));
            }
            return false;
        }

        void LookupReferencesForLocator(DataManagerModule moduleRef, GridRangeInfo range)
        {
        }
        #endregion

        #region Event Handling
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
             
            switch (e.Key)
            {
              
                // Delete outside editing clears the selection and then reopens the current cell;
                // while editing, Delete reaches the editor as usual.
                case Key.Delete:
                    if (null != CurrentCell)
                    {
                        if (!CurrentCell.IsEditing)
                        {
                            ClearContentsCommand.Execute(null, this);
                            e.Handled = true;
                            CurrentCell.Activate(CurrentCell.RowIndex, CurrentCell.ColumnIndex);
                            return;
                        }
                    }
                    break;
                // Return commits any edit and then moves down, like a spreadsheet.
                case Key.Return:
                    if ((CurrentCell != null) && (CurrentCell.IsEditing == true))
                        CurrentCell.EndEdit();
                    if (null != CurrentCell)
                    {
                        CurrentCell.MoveDown();
                        e.Handled = true;
                        return;
                    }
                    break;
                
            }

 
            try
            {
                // Exceptions from the base key handling are swallowed so a failed key press does
                // not reach the application.
                base.OnPreviewKeyDown(e);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Called when this command has been executed to clear the contents of the grid range.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected virtual void OnExecutedClearContents(ExecutedRoutedEventArgs e)
        {
            var ranges = e.Parameter as GridRangeInfoList;
            var hTuple = e.Parameter as Tuple<GridRangeInfo, GridRangeInfoList>;
            GridRangeInfo myRange = null;
            // A list, a (range to keep, list) tuple, or nothing (the current selection) can be
            // passed as the parameter.
            if (null == ranges && null == hTuple)
            {
                ranges = Model.Selections.Ranges;
            }
            if (hTuple != null)
            {
                ranges = hTuple.Item2;
                myRange = hTuple.Item1;
            }
            if (null == ranges)
            {
                return;
            }
            // Disable the current cell, in case there is one (it messes everything up).
            CurrentCell.Deactivate();

            int i, j;
            foreach (GridRangeInfo current in ranges)
            {
                // Ranges are expanded starting at index 0, unlike copy, so a whole-row or
                // whole-column selection also reaches the header cells.
                GridRangeInfo rangeInfo = current.ExpandRange(0, 0, Model.RowCount, Model.ColumnCount);
                // Only clear cells if this is a range.
                if (rangeInfo.GetFirstCell(out i, out j))
                {
                    // IF the cell isn't with the given ranged dont clear the cell

                    if (!GridRangeContainsCell(myRange, i, j))
                    {
                        CurrentCell.BeginEdit();
                        var val = Model[i, j].CellValue;
                        if (val != null)
                        {
                            // Writing an empty string goes through CommitCellInfo, which writes
                            // the empty value to an existing sheet cell.
                            Model[i, j].CellValue = string.Empty;

                            InvalidateCell(new RowColumnIndex(i, j));
                        }
                    }
                
                    while (rangeInfo.GetNextCell(ref i, ref j, true))
                    {
                      
                        if (!GridRangeContainsCell(myRange, i, j))
                        {
                            var val = Model[i, j].CellValue;
                            if (null != val && !String.IsNullOrEmpty( val.ToString()))
                            {
                                Model[i, j].CellValue = string.Empty;
                            
                              InvalidateCell(new RowColumnIndex(i, j));
                            }
                            
                        }
                    }
                }
                
            }
            CurrentCell.EndEdit();
        }

        /// <summary>
        /// Called when this command has been executed to view cell references.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected virtual void OnExecutedViewReferences(ExecutedRoutedEventArgs e)
        {
            RaiseViewReferencesEvent();
        }

        /// <summary>
        /// Determines whether this command can be executed to clear contents of the grid.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected virtual void OnCanExecuteClearContents(CanExecuteRoutedEventArgs e)
        {
            // Can't clear contents if readonly.
            if (IsReadOnly)
            {
                e.CanExecute = false;
                return;
            }

            // Clearing is allowed whenever a selection or a current cell exists.
            e.CanExecute = (Model.Selections.Ranges.Count > 0) || CurrentCell != null;
        }

        /// <summary>
        /// Determines whether this command can be executed to view cell references.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected virtual void OnCanExecuteViewReferences(CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (Model.Selections.Ranges.Count > 0) || CurrentCell != null;
        }

        private GridRangeInfoList _LastSelection;

        private enum PasteMode { None, Copy, Cut }

        private PasteMode _CutCopyAction = PasteMode.None;
        private BackboneDataSheet _SourceSheet = null;
        private SheetScrollPosition _CurrentPosition;
        private ContextMenu _Menu;
        private Brush _BackgroundGradient;
        
        /// <summary>
        /// Called when this command has been executed to cut selected cells.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void OnExecutedCut(ExecutedRoutedEventArgs e)
        {
            // Copy the cell properties.
            _CutCopyAction = PasteMode.None;
            OnExecutedCopy(e);
            if (_CutCopyAction != PasteMode.Copy)
                return;

            // This is set after OnExecutedCopy, which sets the mode to Copy on success; reversing
            // the order would turn every cut into a copy.
            _CutCopyAction = PasteMode.Cut;
            // The source sheet is remembered so a paste into another sheet can still clear the cut
            // cells there.
            _SourceSheet = DataSheet;
            // We don't want to cut the values. They will still be valid for 
            // cut --> paste operations.
        }

        /// <summary>
        /// Determines whether this command can be executed to cut selected cells.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void OnCanExecuteCut(CanExecuteRoutedEventArgs e)
        {
            // Can't clear contents if readonly.
            if (IsReadOnly)
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = (Model.Selections.Ranges.Count > 0) || CurrentCell != null;
        }

        /// <summary>
        /// Called when this command has been executed to copy selected cells.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void OnExecutedCopy(ExecutedRoutedEventArgs e)
        {
            try
            {
                // Any open editor is closed first so its value is committed before the cells are
                // read.
                this.CurrentCell.Deactivate();
                // Assemble the formats. Use the UnicodeText format, 
                // for pasting back into the program.

                var clipboardData = new DataObject();

                var formattedValues = FormatClipboardCellValues(DataFormats.UnicodeText);

                clipboardData.SetData(DataFormats.UnicodeText, formattedValues, false);

                // Finally copy it to the clipboard.
                try
                {
                    // A clipboard failure shows a message and leaves the previous cut or copy mode
                    // in place.
                    Clipboard.SetDataObject(clipboardData);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Daltemex.DataManager.Properties.Resources.AnErrorWasEncounteredWhileAccessingTheClipboardTheErrorWas + "\n" + ex.Message, Daltemex.DataManager.Properties.Resources.ModuleName, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                _CutCopyAction = PasteMode.Copy;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Determines whether this command can be executed to copy selected cells.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void OnCanExecuteCopy(CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (Model.Selections.Ranges.Count > 0) || CurrentCell != null;
        }

        /// <summary>
        /// Called when this command has been executed to paste from a selected cell.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void OnExecutedPaste(ExecutedRoutedEventArgs e)
        {
            try
            {
                this.CurrentCell.Deactivate();

                // get the text data
                String tempText = null;
                try
                {
                    // Pasted text is read as tab-separated columns and one line per row, starting
                    // at the current cell.
                    tempText = Clipboard.GetText(TextDataFormat.UnicodeText);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Daltemex.DataManager.Properties.Resources.AnErrorWasEncounteredWhileAccessingTheClipboardTheErrorWas + "\n" + ex.Message, Daltemex.DataManager.Properties.Resources.ModuleName, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                var lColumnIndex = this.CurrentCell.ColumnIndex;
                var lRowIndex = this.CurrentCell.RowIndex;
                /*In case paste in selected last row linefeed*/
                if ( lRowIndex == 0 )
                    lRowIndex = 1;
                if (lColumnIndex == 0)
                    lColumnIndex = 1;

                TextReader textReader = new StringReader(tempText);

                var line = textReader.ReadLine();
                while (line != null)
                {
                    /*Get the parsed line as tab delimited*/
                    var split = line.Split('\t');
                    foreach (var par in split)
                    {
                        var position  = new CellLocation(lRowIndex, lColumnIndex);
                        // Empty parts make no new sheet cells, but they do empty existing ones.
                        if (null == _DataSheet[position] && !String.IsNullOrEmpty(par))
                        {
                            _DataSheet.CreateCell( position, par);
                        }
                        else if (null != _DataSheet[position])
                        { 
                            // Existing cells are written through the grid so CommitCellInfo
                            // updates the sheet.
                            Model[lRowIndex, lColumnIndex].CellValue = par;
                        }
                        InvalidateCell(new RowColumnIndex(lRowIndex, lColumnIndex));
    
                        lColumnIndex++;
                    }
                   
                    line = textReader.ReadLine();
                    // Each new clipboard line restarts at the current cell's column, not at the
                    // adjusted one, so a paste started from a header column (column 0) puts later
                    // lines one column left of the first line.
                    lColumnIndex = this.CurrentCell.ColumnIndex;
                    lRowIndex++;

                }

             
                // A cut is finished here, after the paste: the source values stay in place until
                // then, so cut followed by paste works like a move.
                if (_CutCopyAction == PasteMode.Cut)
                {
                    //Before we really clear the cells check the current DataSheet and
                    //The source DataSheet
                    if (_SourceSheet.Equals(DataSheet))
                    {

                        if (null != CurrentCell && null != _LastSelection && _LastSelection.ActiveRange != null)
                        {



                            var rowi = CurrentCell.RowIndex;
                            var coli = CurrentCell.ColumnIndex;
                            // The source selection's height and width anchored at the current cell
                            // give the pasted block, e.g. a 3x2 selection pasted at row 5, column
                            // 4 spans rows 5 to 7 and columns 4 to 5.
                            var rowj = CurrentCell.RowIndex + _LastSelection.ActiveRange.Height - 1;
                            var colj = CurrentCell.ColumnIndex + _LastSelection.ActiveRange.Width - 1;




                            if (rowi == 0)
                                rowi = 1;
                            // These bounds are tied to the 1000 rows and 200 columns set in
                            // SetupDefaultPropertyValues; changing those counts means changing
                            // these numbers too.
                            if (rowj > 1000 || rowj < 0)
                                rowj = 999;

                            if (colj > 200 || colj < 0)
                                colj = 199;

                            var g = GridRangeInfo.Auto(rowi, coli, rowj, colj);
                            // Only the part of the source that overlaps the pasted block is passed
                            // on, so a cut pasted over part of its own source keeps the freshly
                            // pasted values in the overlap.
                            var range = _LastSelection.ActiveRange.IntersectRange(g);

                            var myP = new Tuple<GridRangeInfo, GridRangeInfoList>(range, _LastSelection);
                            // With a tuple parameter, clear contents empties every cell of the
                            // source selection except those inside the overlap range.
                            ClearContentsCommand.Execute(myP, this);

                        }

                    }
                    else
                    {

                        // When the cut came from another sheet, the source cells are emptied
                        // directly on that sheet, because the grid shows only the current sheet.
                        foreach( GridRangeInfo current in _LastSelection)
                        {


                            GridRangeInfo rangeInfo = current.ExpandRange(0, 0, Model.RowCount, Model.ColumnCount);
                            int rowIndex;
                            int columnIndex;
                            // if it is a cell get in the loop.                      
                            if (!rangeInfo.GetFirstCell(out rowIndex, out columnIndex)) continue;


                            if (null != _SourceSheet[rowIndex, columnIndex])
                                _SourceSheet[rowIndex, columnIndex].Value=string.Empty;
                     
                            while (rangeInfo.GetNextCell(ref rowIndex, ref columnIndex, true))
                            {
                                if (null != _SourceSheet[rowIndex, columnIndex])
                                {
                                    _SourceSheet[rowIndex, columnIndex].Value = string.Empty;
                                }
                            }


                        }
                    }

                }
                // Cut state lasts only until the first paste; a second paste of the same text does
                // not clear anything.
                _SourceSheet = null;
             
                _LastSelection = null;
               _CutCopyAction = PasteMode.None;

            }
            catch (Exception) { }
        }


        /// <summary>
        /// Determines whether this command can be executed to paste in the selected cell.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void OnCanExecutePaste(CanExecuteRoutedEventArgs e)
        {
            // Can't paste stuff if readonly.
            if (IsReadOnly)
            {
                e.CanExecute = false;
                return;
            }

            // Check if there is anything in the clipboard.
            String tempText = string.Empty;
            try
            {
                tempText = Clipboard.GetText(TextDataFormat.UnicodeText);
            }
            catch { }

            // Paste is enabled only when the clipboard holds non-empty Unicode text; a clipboard
            // error counts as empty.
            e.CanExecute = !string.IsNullOrEmpty(tempText);
          
        }
        #endregion
    }
}
