/*
 * A spreadsheet-style items control that places each item in a cell of a WPF Grid panel, paints
 * lettered column and numbered row headers, draws dashed grid lines and selects rectangular cell
 * ranges. When the template's Loaded handlers find the items-host Grid, the row and column
 * definition collections are bound to it, and each prepared or cleared container moves the highest
 * used row and column, which grows or trims the definitions. Header painting follows the scroll
 * offsets recorded by ScrollChanged. Clicks, Shift, Ctrl and left-button drags all change
 * SelectedItems through a remembered last-action cell, which bounds range selections.
 */
using Daltemex.BackboneShared;
using Daltemex.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Daltemex.Controls
{
    /// <summary>
    /// Provides a scrolling grid area containing items.
    /// </summary>
    public partial class DataGrid : MultiSelector, IDataGrid
    {
        /// <summary>
        /// Height of the column-header band and width of the row-header band. OnRender paints them,
        /// and MeasureOverride and ArrangeOverride set the items area back by the same amounts so
        /// the bands stay clear.
        /// </summary>
        private double _HeaderHeight = 20;
        private double _HeaderWidth = 50;
        private Grid _ChildGrid;
        /// <summary>
        /// One dashed Line per row or column definition, keyed by that definition. AddRow and
        /// AddColumn fill it, RemoveRow and RemoveColumn empty it, and the LayoutUpdated handler
        /// moves each line to its definition's current offset.
        /// </summary>
        private Dictionary<DefinitionBase, Line> _GridLines = new Dictionary<DefinitionBase, Line>();

        #region Anchor Item
        /// <summary>
        /// Held weakly, so a remembered item does not keep a removed item alive; the getter yields
        /// null once the target has been collected or was never set.
        /// </summary>
        private WeakReference _AnchorItem;
        private object AnchorItem
        {
            get
            {
                if (_AnchorItem == null)
                    return null;
                return _AnchorItem.Target;
            }
            set
            {
                _AnchorItem = new WeakReference(value);
            }
        }
        #endregion

        #region Last Action Item
        /// <summary>
        /// The cell of the last click or toggle, held weakly like the anchor item. Shift-click and
        /// mouse drags stretch a rectangle from this cell; if it is gone, Shift-click falls back to
        /// the first container and drags do nothing.
        /// </summary>
        private WeakReference _LastActionItem;
        private DataGridItem LastActionItem
        {
            get
            {
                if (_LastActionItem == null)
                    return null;
                return _LastActionItem.Target as DataGridItem;
            }
            set
            {
                _LastActionItem = new WeakReference(value);
            }
        }
        #endregion
        
        #region Dependency Properties and CLR
        /// <summary>
        /// Gets or sets a value indicating whether multiple items can be selected.
        /// </summary>
        /// <returns>
        /// true if multiple <see cref="T:System.Windows.Controls.Primitives.Selector" /> items can be selected at a time; otherwise, false. The default is false.
        /// </returns>
        public bool CanSelectMultipleItems
        {
            // Makes the protected multi-selection switch of MultiSelector public, with no extra
            // logic.
            get { return base.CanSelectMultipleItems; }
            set { base.CanSelectMultipleItems = value; }
        }
        #endregion

        /// <summary>
        /// Highest zero-based row and column index met while preparing containers; UpdateGridRows
        /// and UpdateGridColumns size the definition collections to these values plus one.
        /// </summary>
        private int _MaxRow;
        private int _MaxColumn;

        /// <summary>
        /// Initializes a new instance of the DataGrid class.
        /// </summary>
        public DataGrid()
        {
            ClipToBounds = true;
            // Every instance shares the static style built in the static constructor, which
            // supplies the Grid items panel and the ScrollViewer template.
            Style = _DataGridStyle;

            // An implicit ScrollViewer style in the control's own resources applies to the
            // template's ScrollViewer, so its ScrollChanged reaches ScrollChanged here and the
            // painted headers track the scroll position.
            Style scrollerStyle = new Style(typeof(ScrollViewer));
            scrollerStyle.Setters.Add(new EventSetter(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(ScrollChanged)));
            Resources.Add(typeof(ScrollViewer), scrollerStyle);

            _HeaderBrush = Brushes.LightGray;
            // The pen and typeface take Foreground and the font properties as they are at
            // construction; later changes to them do not reach the headers.
            _LinePen = new Pen(Foreground, 0.5);
            _CurrentXOffset = _CurrentYOffset = 0;
            _HeaderTypeFace = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);

            _RowDefinitions = new DefinitionCollection<RowDefinition>(this);
            _ColumnDefinitions = new DefinitionCollection<ColumnDefinition>(this);
        }

        /// <summary>
        /// Walks the visual tree upward from the given element, which is tested first, and returns
        /// the first element of type T, or null when the root is passed without a match.
        /// </summary>
        private static T FindElement<T>(DependencyObject currentElement) where T : DependencyObject
        {
            T element = currentElement as T;
            if (element != null)
                return element;
            DependencyObject parent = VisualTreeHelper.GetParent(currentElement);
            if (parent != null)
                return (FindElement<T>(parent));
            return default(T);
        }

        /// <summary>
        /// Loaded handler attached in the static constructor to the Grid used as the items panel;
        /// it hands that Grid to its owning DataGrid, which then binds its row and column
        /// definitions to it.
        /// </summary>
        private static void GridLoaded(object sender, RoutedEventArgs e)
        {
            Grid grid = sender as Grid;
            DataGrid dataGrid = FindElement<DataGrid>(grid);
            if (dataGrid != null)
            {
                dataGrid.ChildGrid = grid;
            }
        }

        /// <summary>
        /// Loaded handler for the Grid that wraps the ItemsPresenter in the control template; that
        /// Grid becomes the host for the dashed grid lines.
        /// </summary>
        private static void GridLinesGridLoaded(object sender, RoutedEventArgs e)
        {
            Grid grid = sender as Grid;
            DataGrid dataGrid = FindElement<DataGrid>(grid);
            if (dataGrid != null)
            {
                dataGrid.GridLinesGrid = grid;
            }
        }

        private Grid ChildGrid
        {
            get { return _ChildGrid; }
            set
            {
                // Assigning the same Grid again is ignored, so a repeated Loaded event does not
                // rebind definitions or subscribe LayoutUpdated a second time.
                if (value != _ChildGrid)
                {
                    Grid oldGrid = _ChildGrid;
                    _ChildGrid = value;
                    OnChildGridChanged(value, oldGrid);
                }
            }
        }

        private Grid _GridLinesGrid;
        private Grid GridLinesGrid
        {
            get { return _GridLinesGrid; }
            set 
            {
                if (value != _GridLinesGrid)
                {
                    Grid oldGrid = _GridLinesGrid;
                    _GridLinesGrid = value;
                    OnGridLinesGridChanged(value, oldGrid);
                }
            }
        }

        /// <summary>
        /// Moves every existing grid line from the old host to the new one. Lines created while no
        /// host exists are only recorded in _GridLines and get added here once a host arrives.
        /// </summary>
        private void OnGridLinesGridChanged(Grid newGrid, Grid oldGrid)
        {
            if (oldGrid != null)
            {
                foreach (KeyValuePair<DefinitionBase, Line> entry in _GridLines)
                {
                    oldGrid.Children.Remove(entry.Value);
                }
            }

            if (newGrid != null)
            {
                foreach (KeyValuePair<DefinitionBase, Line> entry in _GridLines)
                {
                    newGrid.Children.Add(entry.Value);
                }
            }
        }

        /// <summary>
        /// Unhooks the layout handler from the old panel, then points both definition collections
        /// at the new panel's definitions, sizes them to the current maxima and starts following
        /// its layouts. The sizing runs before the subscription, so rows and columns exist before
        /// the first line placement.
        /// </summary>
        private void OnChildGridChanged(Grid newGrid, Grid oldGrid)
        {
            if (oldGrid != null)
                oldGrid.LayoutUpdated -= new System.EventHandler(newGrid_LayoutUpdated);
            if (newGrid != null)
            {
                _RowDefinitions.DefinitionSource = newGrid.RowDefinitions;
                _ColumnDefinitions.DefinitionSource = newGrid.ColumnDefinitions;
                UpdateGridRows();
                UpdateGridColumns();
                newGrid.LayoutUpdated += new System.EventHandler(newGrid_LayoutUpdated);
            }
        }

        /// <summary>
        /// Definition offsets are only known after layout, so each layout pass moves the lines: a
        /// column line by its left margin, a row line by its top margin. Lines made in AddRow or
        /// AddColumn start at the offset known at that moment, possibly zero.
        /// </summary>
        private void newGrid_LayoutUpdated(object sender, EventArgs e)
        {
            foreach (KeyValuePair<DefinitionBase, Line> entry in _GridLines)
            {
                ColumnDefinition column = entry.Key as ColumnDefinition;
                if (column != null)
                {
                    entry.Value.Margin = new Thickness(column.Offset, 0, 0, 0);
                    continue;
                }
                RowDefinition row = entry.Key as RowDefinition;
                if (row != null)
                {
                    entry.Value.Margin = new Thickness(0, row.Offset, 0, 0);
                }
            }
            
        }

        /// <summary>
        /// Items that already are DataGridItem are used as their own containers; any other item is
        /// wrapped in a new DataGridItem.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return (item is DataGridItem);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new DataGridItem();
        }

        /// <summary>
        /// Places the container in the panel. IGridCell locations count from 1 and become
        /// zero-based, so Location row 3, column 2 ends up at Row 2, Column 1 with spans of 1.
        /// Other dependency objects give their Grid attached row, column and span values; any other
        /// item lands at row 0, column 0 with span 1.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            DataGridItem entry = element as DataGridItem;
            IGridCell selectedCell = item as IGridCell;
            int row = 0;
            int column = 0;
            int rowSpan = 1;
            int columnSpan = 1;
            if (selectedCell != null)
            {
                var cellLocation = selectedCell.Location;
                row = cellLocation.Row - 1;
                column = selectedCell.Location.Column - 1;
            }
            else
            {
                DependencyObject dependencyCell = item as DependencyObject;
                if (dependencyCell != null)
                {
                    row = (int)dependencyCell.GetValue(Grid.RowProperty);
                    column = (int)dependencyCell.GetValue(Grid.ColumnProperty);
                    rowSpan = (int)dependencyCell.GetValue(Grid.RowSpanProperty);
                    columnSpan = (int)dependencyCell.GetValue(Grid.ColumnSpanProperty);
                }
            }

            entry.Row = row;
            entry.Column = column;
            entry.RowSpan = rowSpan;
            entry.ColumnSpan = columnSpan;

            // Only the maxima grow here, so preparing an item at row 7 while _MaxRow is 4 makes
            // the next UpdateGridRows add definitions up to index 7; shrinking happens in
            // ClearContainerForItemOverride.
            if (row > _MaxRow) _MaxRow = row;
            if (column > _MaxColumn) _MaxColumn = column;

            UpdateGridRows();
            UpdateGridColumns();

            base.PrepareContainerForItemOverride(element, item);
        }

        /// <summary>
        /// countToAdd = Count - _MaxColumn. Above 1 it trims back to _MaxColumn + 1 entries. Otherwise
        /// the loop runs 1 - countToAdd times: with Count 3 and _MaxColumn 5 (countToAdd -2) it
        /// adds 3, giving 6 columns for indices 0..5.
        /// </summary>
        private void UpdateGridColumns()
        {
            var countToAdd = _ColumnDefinitions.Count - _MaxColumn;
            if (countToAdd > 1)
            {
                _ColumnDefinitions.RemoveRange(_MaxColumn + 1, countToAdd - 1);
            }
            else
            {
                for (int i = 0; i >= countToAdd; i--)
                {
                    _ColumnDefinitions.Add(new ColumnDefinition()
                    {
                        Width = _DefaultColumnWidth,
                        MaxWidth = 200,
                        MinWidth = 50,
                    });
                }
            }
        }

        /// <summary>
        /// Keeps the row definitions at _MaxRow + 1 in the same way as UpdateGridColumns: with
        /// Count 5 and _MaxRow 2, countToAdd is 3 and rows 3 and 4 are removed; with Count 0 and
        /// _MaxRow 0 the loop runs once and adds one 20-pixel row limited to 15..50.
        /// </summary>
        private void UpdateGridRows()
        {
            var countToAdd = _RowDefinitions.Count - _MaxRow;
            if (countToAdd > 1)
            {
                _RowDefinitions.RemoveRange(_MaxRow + 1, countToAdd - 1);
            }
            else
            {
                for (int i = 0; i >= countToAdd; i--)
                {
                    _RowDefinitions.Add(new RowDefinition()
                    {
                        Height = _DefaultRowHeight,
                        MaxHeight = 50,
                        MinHeight = 15,
                    });
                }
            }
        }

        #region Override OnRender
        /// <summary>
        /// Records the ScrollViewer's offsets and forces a repaint, because the headers are painted
        /// by this control rather than scrolled with the content.
        /// </summary>
        private void ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            _CurrentXOffset = e.HorizontalOffset;
            _CurrentYOffset = e.VerticalOffset;
            InvalidateVisual();
        }

        private Brush _HeaderBrush;
        private Pen _LinePen;
        private Typeface _HeaderTypeFace;
        private double _CurrentXOffset;
        private double _CurrentYOffset;

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // The top band spans the full width and the left band the full height; the corner
            // where they overlap is painted over again at the end of the method.
            drawingContext.DrawRectangle(_HeaderBrush, _LinePen, new Rect(0, 0, RenderSize.Width, _HeaderHeight));
            drawingContext.DrawRectangle(_HeaderBrush, _LinePen, new Rect(0, 0, _HeaderWidth, RenderSize.Height));

            double offset;
            // Finds the column that the horizontal scroll offset falls in and how far into it the
            // offset lies. With widths 100 and 100 and offset 150, the column is 1 and offset 50,
            // so drawing starts at x = 50 - 50 = 0 after the header, wait, at -50 plus the header
            // width, leaving the hidden half of column 1 under the row band.
            int columnIndex = GetColumn(_ColumnDefinitions, _CurrentXOffset, out offset);
            if (columnIndex >= 0)
            {
                double x = -offset + _HeaderWidth;
                // Each column gets a separator at its left edge and its letter centred in its
                // width; the loop stops once x passes the right edge, so only visible columns are
                // labelled.
                for (int i = columnIndex; i < _ColumnDefinitions.Count; i++)
                {
                    double width = _ColumnDefinitions[i].ActualWidth;
                    drawingContext.DrawLine(_LinePen, new Point(x, 0), new Point(x, _HeaderHeight));
                    FormattedText columnHeader = new FormattedText(GetColumnString(i), CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, _HeaderTypeFace, FontSize, Foreground);
                    drawingContext.DrawText(columnHeader, new Point(x + (width - columnHeader.Width) / 2, (_HeaderHeight - columnHeader.Height) / 2));
                    x += width;
                    if (x > RenderSize.Width) break; 
                }
            }

            // Same pass for rows: the vertical offset picks the first visible row, labels count
            // from 1, and the loop stops once y passes the bottom edge. An offset beyond all rows
            // returns -1 and no row labels are drawn.
            int rowIndex = GetRow(_RowDefinitions, _CurrentYOffset, out offset);
            if (rowIndex >= 0)
            {
                double y = -offset + _HeaderHeight;
                for (int i = rowIndex; i < _RowDefinitions.Count; i++)
                {
                    double height = _RowDefinitions[i].ActualHeight;
                    drawingContext.DrawLine(_LinePen, new Point(0, y), new Point(_HeaderWidth, y));
                    FormattedText columnHeader = new FormattedText((i + 1).ToString(), CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, _HeaderTypeFace, FontSize, Foreground);
                    drawingContext.DrawText(columnHeader, new Point((_HeaderWidth - columnHeader.Width) / 2, y + (height - columnHeader.Height) / 2));
                    y += height;
                    if (y > RenderSize.Height) break; 
                }
            }

            // Painted last so the corner box covers labels that have scrolled under the spot where
            // the two header bands meet.
            drawingContext.DrawRectangle(_HeaderBrush, _LinePen, new Rect(0, 0, _HeaderWidth, _HeaderHeight));
        }

        /// <summary>
        /// Sums column widths until the running total reaches the position and returns that
        /// column's index, with offset set to the distance from the column's left edge. A position
        /// of exactly 0 gives column 0 with offset 0; a position past the last column gives -1 with
        /// offset 0.
        /// </summary>
        private static int GetColumn(IList<ColumnDefinition> columnDefinitions, double position, out double offset)
        {
            double current = 0;
            for (int index = 0; index < columnDefinitions.Count; index++)
            {
                ColumnDefinition def = columnDefinitions[index];
                current += def.ActualWidth;
                double diff = position - current;
                if (diff <= 0)
                {
                    offset = def.ActualWidth + diff;
                    return index;
                }
            }
            offset = 0; 
            return -1;
        }

        /// <summary>
        /// Row counterpart of GetColumn using ActualHeight; the same rules hold for position 0 and
        /// for positions past the last row.
        /// </summary>
        private static int GetRow(IList<RowDefinition> rowDefinitions, double position, out double offset)
        {
            double current = 0;
            for (int index = 0; index < rowDefinitions.Count; index++)
            {
                RowDefinition def = rowDefinitions[index];
                current += def.ActualHeight;
                double diff = position - current;
                if (diff <= 0)
                {
                    offset = def.ActualHeight + diff;
                    return index;
                }
            }
            offset = 0;
            return -1;
        }

        private static string GetColumnString(int column)
        {
            // In Excel, columns are labeled A..Z, then AA..ZZ, then
            // AAA..ZZZ.  This function converts 0 to A, 1 to B, etc.,
            // and computes the appropriate string for each value.
            StringBuilder sb = new StringBuilder();
            // Bijective base-26: 0 gives "A", 25 gives "Z", 26 gives "AA", 27 gives "AB". Tracing
            // 27: index 1 inserts 'B', column becomes 26, divided by 26 gives 1, minus one gives
            // 0; the next pass inserts 'A', then column becomes -1 and the loop ends.
            while (column >= 0)
            {
                int index = column % 26;
                column -= index;
                sb.Insert(0, (char)('A' + index));
                column /= 26;
                column--;
            }
            return sb.ToString();
        }
        #endregion
        #region GridView Logic
        /// <summary>
        /// Every visual child gets the area right of and below the header bands, and the control
        /// keeps the full size it is offered.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            Rect finalRect = new Rect(_HeaderWidth, _HeaderHeight,
            arrangeBounds.Width - _HeaderWidth,
            arrangeBounds.Height - _HeaderHeight);
            for (int i = 0; i < VisualChildrenCount; i++)
            {
                UIElement child = GetVisualChild(i) as UIElement;
                child.Arrange(finalRect);
            }
            return arrangeBounds;
        }

        /// <summary>
        /// Finite sides lose the header sizes before children are measured, so the children fit
        /// into the space left beside the header bands.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            Size childConstraint = constraint;
            if (!double.IsInfinity(constraint.Height))
                childConstraint.Height -= _HeaderHeight;
            if (!double.IsInfinity(constraint.Width))
                childConstraint.Width -= _HeaderWidth;

            double childWidth = 0;
            double childHeight = 0;
            for (int i = 0; i < VisualChildrenCount; i++)
            {
                UIElement child = GetVisualChild(i) as UIElement;
                child.Measure(childConstraint);
                childWidth = Math.Max(childWidth, child.DesiredSize.Width);
                childHeight = Math.Max(childHeight, child.DesiredSize.Height);
            }
            // Reports the full constraint where finite, so the control takes all offered space;
            // an infinite side reports the children's size plus the header.
            Size result = constraint;
            if (double.IsInfinity(result.Width))
                result.Width = childWidth + _HeaderWidth;
            if (double.IsInfinity(result.Height))
                result.Height = childHeight + _HeaderHeight;
            return result;
        }
        #endregion
        /// <summary>
        /// With the left button held, at least one item selected and the event coming from inside
        /// the items panel, the cell under the pointer is found from the panel's column and row
        /// definitions and the selection is stretched from the last-action cell to it. Positions
        /// outside all definitions give -1 and change nothing.
        /// </summary>
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (_ChildGrid != null)
            {
                Point position = e.GetPosition(_ChildGrid);
                if ((e.LeftButton == MouseButtonState.Pressed) && (SelectedItems.Count > 0) && (_ChildGrid.FindCommonVisualAncestor(e.OriginalSource as DependencyObject) == _ChildGrid))
                {
                    double offset;
                    var column = GetColumn(ColumnDefinitions, position.X, out offset);
                    var row = GetRow(RowDefinitions, position.Y, out offset);
                    if ((LastActionItem != null) && (row != -1) && (column != -1))
                    {
                        MakeMultiSelection(LastActionItem, row, column);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Builds an inclusive rectangle from the anchor cell and the target row and column, in
        /// either direction: anchor (1, 1) and target (3, 0) give rows 1..3 and columns 0..1. Items
        /// whose first or last spanned cell lies inside are selected; any other selected item is
        /// deselected.
        /// </summary>
        private void MakeMultiSelection(DataGridItem anchorCell, int newRow, int newColumn)
        {
            int rowMin, colMin, rowMax, colMax;

            if (anchorCell.Row < newRow)
            {
                rowMin = anchorCell.Row; rowMax = newRow;
            }
            else
            {
                rowMin = newRow; rowMax = anchorCell.Row;
            }

            if (anchorCell.Column < newColumn)
            {
                colMin = anchorCell.Column; colMax = newColumn;
            }
            else
            {
                colMin = newColumn; colMax = anchorCell.Column;
            }

            // The Begin/End pair around the loop groups every add and remove into one selection
            // change, and the finally block closes the batch even if the loop throws.
            BeginUpdateSelectedItems();
            try
            {
                for (int Index = 0; Index < Items.Count; Index++)
                {
                    object item = Items[Index];
                    DataGridItem entry = ItemContainerGenerator.ContainerFromItem(item) as DataGridItem;
                    if (entry != null)
                    {
                        if (IsBetween(rowMin, rowMax, colMin, colMax, entry.Row, entry.Column)
                            || IsBetween(rowMin, rowMax, colMin, colMax, entry.Row + entry.RowSpan - 1, entry.Column + entry.ColumnSpan - 1))
                        {
                            if (!SelectedItems.Contains(item))
                            {
                                SelectedItems.Add(item);
                            }
                            entry.IsSelected = true;
                        }
                        else if (SelectedItems.Contains(item))
                        {
                            entry.IsSelected = false;
                            SelectedItems.Remove(item);
                        }
                    }
                }
            }
            finally
            {
                EndUpdateSelectedItems();
            }
        }

        /// <summary>
        /// Hit-tests a point in the items panel's coordinates: a column or row counts as hit when
        /// its running edge lies strictly beyond the point, then the first container whose spanned
        /// cells include that row and column is returned; null when the point is past the last
        /// column or row or no container covers the cell.
        /// </summary>
        private DataGridItem GetHitDataGridItem(Point position)
        {
            int gridColumn = -1;
            double current = 0;
            for (int listIndex = 0; listIndex < _ChildGrid.ColumnDefinitions.Count; listIndex++)
            {
                ColumnDefinition column = _ChildGrid.ColumnDefinitions[listIndex];
                current += column.ActualWidth;
                if (current > position.X)
                {
                    gridColumn = listIndex;
                    break;
                }
            }

            if (gridColumn == -1) return null;

            current = 0;
            int gridRow = -1;
            for (int listIndex = 0; listIndex < _ChildGrid.RowDefinitions.Count; listIndex++)
            {
                RowDefinition row = _ChildGrid.RowDefinitions[listIndex];
                current += row.ActualHeight;
                if (current > position.Y)
                {
                    gridRow = listIndex;
                    break;
                }
            }

            if (gridRow == -1) return null;

            for (int i = 0; i < Items.Count; i++)
            {
                DataGridItem entry = ItemContainerGenerator.ContainerFromIndex(i) as DataGridItem;
                if (IsBetween(entry.Row, entry.Row + entry.RowSpan - 1, entry.Column, entry.Column + entry.ColumnSpan - 1, gridRow, gridColumn))
                {
                    return entry;
                }
            }
            return null;
        }

        /// <summary>
        /// The entry is skipped while rebuilding, so the maxima reflect only the other items'
        /// containers; its placement is then reset to row 0, column 0 and span 1 so it starts clean
        /// if it is reused.
        /// </summary>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            DataGridItem entry = element as DataGridItem;

            // Maxima are rebuilt from the containers of the remaining items so rows and columns can
            // shrink after an item is removed.
            _MaxRow = 0;
            _MaxColumn = 0;
            foreach (object remaining in Items)
            {
                DataGridItem child = ItemContainerGenerator.ContainerFromItem(remaining) as DataGridItem;
                if (child == null || child == entry) continue;
                if (child.Row > _MaxRow) _MaxRow = child.Row;
                if (child.Column > _MaxColumn) _MaxColumn = child.Column;
            }
            UpdateGridRows();
            UpdateGridColumns();
            entry.Row = 0;
            entry.Column = 0;
            entry.RowSpan = 1;
            entry.ColumnSpan = 1;

            base.ClearContainerForItemOverride(element, item);
        }

        /// <summary>
        /// Left click: Shift extends a range from the last-action cell, Ctrl toggles one item, and
        /// a plain click selects only this item. Right click selects only this item unless Ctrl is
        /// held, in which case the selection stays as it is.
        /// </summary>
        internal void NotifyDataGridItemClicked(DataGridItem dataGridItem, MouseButton mouseButton)
        {
            if (mouseButton == MouseButton.Left)
            {
                if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
                {
                    MakeAnchorSelection(dataGridItem);
                    return;
                }

                if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
                {
                    MakeToggleSelection(dataGridItem);
                    return;
                }

                MakeSingleSelection(dataGridItem);
            }
            else if (mouseButton == MouseButton.Right)
            {
                if ((Keyboard.Modifiers & ModifierKeys.Control) == 0)
                {
                    MakeSingleSelection(dataGridItem);
                }
            }
        }

        /// <summary>
        /// The last-action cell is not moved here, so repeated Shift-clicks all stretch from the
        /// same cell. Without a last-action cell the first generated container becomes the anchor,
        /// and only if that is missing too does the click fall back to a single selection.
        /// </summary>
        private void MakeAnchorSelection(DataGridItem tableCell)
        {
            DataGridItem anchorCell = LastActionItem;
            if (anchorCell == null)
            {
                anchorCell = ItemContainerGenerator.ContainerFromIndex(0) as DataGridItem;
            }

            if (anchorCell != null)
            {
                MakeMultiSelection(anchorCell, tableCell);
                return;
            }
            MakeSingleSelection(tableCell);
        }

        /// <summary>
        /// Flips the container's selected state, adds or removes its item to match, and makes this
        /// cell the new anchor and last-action cell.
        /// </summary>
        private void MakeToggleSelection(DataGridItem gridItem)
        {
            bool isSelected = !gridItem.IsSelected;
            object item = ItemContainerGenerator.ItemFromContainer(gridItem);
            if (isSelected)
            {
                SelectedItems.Add(item);
            }
            else
            {
                SelectedItems.Remove(item);
            }

            gridItem.IsSelected = isSelected;
            UpdateAnchorAndActionItem(gridItem, item);
        }

        private void MakeSingleSelection(DataGridItem gridItem)
        {
            // Containers that belong to another items control are ignored. When the container
            // resolves to an item, all other selected containers are cleared and only that item
            // stays selected and takes focus; when it does not, the whole selection is cleared.
            if (ItemsControlFromItemContainer(gridItem) == this)
            {
                object item = ItemContainerGenerator.ItemFromContainer(gridItem);
                if (item != null)
                {
                    BeginUpdateSelectedItems();
                    try
                    {
                        foreach (object entry in SelectedItems)
                        {
                            DataGridItem potentialAnchorCell = ItemContainerGenerator.ContainerFromItem(entry) as DataGridItem;
                            if ((potentialAnchorCell != null) && (potentialAnchorCell != gridItem))
                            {
                                potentialAnchorCell.IsSelected = false;
                            }
                        }

                        SelectedItems.Clear();
                        SelectedItems.Add(item);
                        gridItem.IsSelected = true;
                    }
                    finally
                    {
                        EndUpdateSelectedItems();
                    }
                    gridItem.Focus();
                }
                else
                {
                    BeginUpdateSelectedItems();
                    try
                    {
                        foreach (object entry in SelectedItems)
                        {
                            DataGridItem potentialAnchorCell = ItemContainerGenerator.ContainerFromItem(entry) as DataGridItem;
                            if (potentialAnchorCell != null)
                            {
                                potentialAnchorCell.IsSelected = false;
                            }
                        }
                        SelectedItems.Clear();
                    }
                    finally
                    {
                        EndUpdateSelectedItems();
                    }
                }

                // Runs for both branches; with a null item it clears the anchor and last-action
                // cell, so a later Shift-click falls back to the first container.
                UpdateAnchorAndActionItem(gridItem, item);
            }
        }

        /// <summary>
        /// Container-based form of the range selection: rows and columns come from the two cells'
        /// own positions, and the same first-or-last-cell test decides which items are selected. If
        /// either cell has no item, only SelectedItems is cleared and the method returns.
        /// </summary>
        private void MakeMultiSelection(DataGridItem anchorCell, DataGridItem currentCell)
        {
            object anchorItem = ItemContainerGenerator.ItemFromContainer(anchorCell);
            object currentItem = ItemContainerGenerator.ItemFromContainer(currentCell);
            if ((anchorItem == null) || (currentItem == null))
            {
                SelectedItems.Clear();
                return;
            }
            int rowMin, rowMax, colMin, colMax;
            if (anchorCell.Row < currentCell.Row)
            {
                rowMin = anchorCell.Row; rowMax = currentCell.Row;
            }
            else
            {
                rowMin = currentCell.Row; rowMax = anchorCell.Row;
            }

            if (anchorCell.Column < currentCell.Column)
            {
                colMin = anchorCell.Column; colMax = currentCell.Column;
            }
            else
            {
                colMin = currentCell.Column; colMax = anchorCell.Column;
            }

            BeginUpdateSelectedItems();
            try
            {
                for (int Index = 0; Index < Items.Count; Index++)
                {
                    object item = Items[Index];
                    DataGridItem entry = ItemContainerGenerator.ContainerFromItem(item) as DataGridItem;
                    if (entry != null)
                    {
                        if (IsBetween(rowMin, rowMax, colMin, colMax, entry.Row, entry.Column)
                            || IsBetween(rowMin, rowMax, colMin, colMax, entry.Row + entry.RowSpan - 1, entry.Column + entry.ColumnSpan - 1))
                        {
                            if (!SelectedItems.Contains(item))
                            {
                                SelectedItems.Add(item);
                            }
                            entry.IsSelected = true;
                        }
                        else if (SelectedItems.Contains(item))
                        {
                            entry.IsSelected = false;
                            SelectedItems.Remove(item);
                        }
                    }
                }
            }
            finally
            {
                EndUpdateSelectedItems();
            }
        }

        /// <summary>
        /// Both references are set together, so the anchor item and the last-action cell always
        /// describe the same click; a null item clears both.
        /// </summary>
        private void UpdateAnchorAndActionItem(DataGridItem cell, object anchorItem)
        {
            if (anchorItem == null)
            {
                AnchorItem = null;
                LastActionItem = null;
                return;
            }

            AnchorItem = anchorItem;
            LastActionItem = cell;
        }

        /// <summary>
        /// Inclusive test of one cell against a rectangle: with rows 1..3 and columns 0..1, cell
        /// (3, 1) is inside and cell (4, 1) is not.
        /// </summary>
        private static bool IsBetween(int rowMin, int rowMax, int colMin, int colMax, int testRow, int testCol)
        {
            return (rowMin <= testRow && testRow <= rowMax && colMin <= testCol && testCol <= colMax);
        }

        /// <summary>
        /// Builds the shared look of every grid line: light gray, one pixel thick, dashed 4 on 4,
        /// Z-index 2 within its host Grid. Top and left alignment make the Margin the line's offset
        /// from the host's top-left corner.
        /// </summary>
        private static Line CreateLine()
        {
            Line newLine = new Line();
            Panel.SetZIndex(newLine, 2);
            newLine.Stretch = Stretch.Fill;
            newLine.VerticalAlignment = VerticalAlignment.Top;
            newLine.HorizontalAlignment = HorizontalAlignment.Left;
            newLine.Stroke = Brushes.LightGray;
            newLine.StrokeDashArray = new DoubleCollection() { 4, 4 };
            newLine.StrokeThickness = 1;
            return newLine;
        }

        /// <summary>
        /// Adds a grid line for a column or row definition; any other definition type is ignored.
        /// </summary>
        void IDataGrid.AddDefinition(DefinitionBase newLine)
        {
            ColumnDefinition column = newLine as ColumnDefinition;
            if (column != null)
            {
                AddColumn(column);
                return;
            }
            RowDefinition row = newLine as RowDefinition;
            if (row != null)
            {
                AddRow(row);
            }
        }

        /// <summary>
        /// Horizontal line for a row: X2 = 1 with Stretch.Fill and a stretched horizontal alignment
        /// spread it across the host's width, one pixel high, at the row's current top offset.
        /// Adding the same definition twice throws, because _GridLines is a dictionary keyed by
        /// definition.
        /// </summary>
        private void AddRow(RowDefinition newRow)
        {
            Line newLine = CreateLine();
            newLine.Margin = new Thickness(0, newRow.Offset, 0, 0);
            newLine.X2 = 1;
            newLine.Height = 1;
            newLine.HorizontalAlignment = HorizontalAlignment.Stretch;

            if (_GridLinesGrid != null)
            {
                _GridLinesGrid.Children.Add(newLine);
            }
            _GridLines.Add(newRow, newLine);
        }

        /// <summary>
        /// Vertical line for a column, built like AddRow with the axes swapped: Y2 = 1 and a
        /// stretched vertical alignment spread it over the host's height at the column's left
        /// offset.
        /// </summary>
        private void AddColumn(ColumnDefinition newColumn)
        {
            Line newLine = CreateLine();
            newLine.Margin = new Thickness(newColumn.Offset, 0, 0, 0);
            newLine.Y2 = 1;
            newLine.Width = 1;
            newLine.VerticalAlignment = VerticalAlignment.Stretch;
            
            if (_GridLinesGrid != null)
            {
                _GridLinesGrid.Children.Add(newLine);
            }
            _GridLines.Add(newColumn, newLine);
        }

        /// <summary>
        /// Removes the grid line of a column or row definition; any other definition type is
        /// ignored.
        /// </summary>
        void IDataGrid.RemoveDefinition(DefinitionBase oldLine)
        {
            ColumnDefinition column = oldLine as ColumnDefinition;
            if (column != null)
            {
                RemoveColumn(column);
                return;
            }
            RowDefinition row = oldLine as RowDefinition;
            if (row != null)
            {
                RemoveRow(row);
                return;
            }
        }

        /// <summary>
        /// Looks the line up by its definition, takes it out of the host grid if one exists and
        /// forgets it. A definition with no recorded line makes the dictionary lookup throw.
        /// </summary>
        private void RemoveRow(RowDefinition oldRow)
        {
            Line line = _GridLines[oldRow];
            if (_GridLinesGrid != null)
            {
                _GridLinesGrid.Children.Remove(line);
            }
            _GridLines.Remove(oldRow);
        }

        /// <summary>
        /// Column counterpart of RemoveRow, with the same lookup that throws when no line was
        /// recorded.
        /// </summary>
        private void RemoveColumn(ColumnDefinition oldColumn)
        {
            Line line = _GridLines[oldColumn];
            if (_GridLinesGrid != null)
            {
                _GridLinesGrid.Children.Remove(line);
            }
            _GridLines.Remove(oldColumn);
        }
    }
}
