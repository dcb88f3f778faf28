// Stand-in for the Syncfusion WPF grid control (Syncfusion.Windows.Controls.Grid.GridControl), a WPF
// Control: it holds a model, a current cell, row heights and column widths, draws the cells it can show
// and routes the Cut, Copy and Paste commands to members a derived grid overrides. It has no in-place
// editor. Written from the calls of parts 045, 059, 067 and 077.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Syncfusion.Windows.Controls.Cells;
using Syncfusion.Windows.Controls.Scroll;

namespace Syncfusion.Windows.Controls.Grid
{
    public class GridControl : Control
    {
        static GridControl()
        {
            Type type = typeof(GridControl);
            CommandManager.RegisterClassCommandBinding(type, new CommandBinding(ApplicationCommands.Cut,
                (s, e) => ((GridControl)s).OnExecutedCut(e), (s, e) => ((GridControl)s).OnCanExecuteCut(e)));
            CommandManager.RegisterClassCommandBinding(type, new CommandBinding(ApplicationCommands.Copy,
                (s, e) => ((GridControl)s).OnExecutedCopy(e), (s, e) => ((GridControl)s).OnCanExecuteCopy(e)));
            CommandManager.RegisterClassCommandBinding(type, new CommandBinding(ApplicationCommands.Paste,
                (s, e) => ((GridControl)s).OnExecutedPaste(e), (s, e) => ((GridControl)s).OnCanExecutePaste(e)));
        }

        public GridControl()
        {
            Model = new GridModel();
            CurrentCell = new GridCurrentCell(this);
            ColumnWidths = new LineSizeCollection { DefaultLineSize = 64 };
            RowHeights = new LineSizeCollection { DefaultLineSize = 20 };
            HScrollBar = new ScrollBar { Orientation = Orientation.Horizontal };
            VScrollBar = new ScrollBar { Orientation = Orientation.Vertical };
            MouseControllerDispatcher = new MouseControllerDispatcher();
            // Only three renderers are registered, and nothing in this stub looks one up to draw a
            // cell. The Syncfusion grid registers a renderer for each of its many built-in cell
            // types.
            CellRenderers = new Dictionary<string, GridCellRendererBase>
            {
                { "TextBox", new GridCellRendererBase() },
                { "Static", new GridCellStaticTextRenderer() },
                { "FormulaCell", new GridCellFormulaRenderer() }
            };
            Focusable = true;
        }

        public GridModel Model { get; private set; }

        public GridCurrentCell CurrentCell { get; private set; }

        public LineSizeCollection ColumnWidths { get; private set; }

        public LineSizeCollection RowHeights { get; private set; }

        /// <summary>The scroll offsets in pixels.</summary>
        public ScrollBar HScrollBar { get; private set; }

        public ScrollBar VScrollBar { get; private set; }

        public bool CanHorizontallyScroll { get; set; }

        public bool CanVerticallyScroll { get; set; }

        public MouseControllerDispatcher MouseControllerDispatcher { get; private set; }

        public Dictionary<string, GridCellRendererBase> CellRenderers { get; private set; }

        private bool _rendering;

        /// <summary>Redraws the grid (not while it is being drawn, when the cells are being asked for anyway).</summary>
        public void InvalidateCell(RowColumnIndex cell)
        {
            if (!_rendering)
                InvalidateVisual();
        }

        public void InvalidateVisual(bool invalidateMeasure)
        {
            if (invalidateMeasure)
                InvalidateMeasure();
            InvalidateVisual();
        }

        /// <summary>Drops what was drawn for the cells, so that they are asked for again.</summary>
        public void UnloadArrangedCells()
        {
            InvalidateVisual();
        }

        /// <summary>The cell under the mouse, or -1 for a row or column past the grid.</summary>
        public RowColumnIndex PointToCellRowColumnIndex(MouseEventArgs e)
        {
            Point point = e.GetPosition(this);
            return new RowColumnIndex(RowHeights.LineAt(point.Y + VScrollBar.Value, Model.RowCount),
                ColumnWidths.LineAt(point.X + HScrollBar.Value, Model.ColumnCount));
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            _rendering = true;
            try
            {
                RenderCells(drawingContext);
            }
            finally
            {
                _rendering = false;
            }
        }

        /// <summary>
        /// Each visible cell is drawn as its style's Background with a light gray border and one
        /// line of CellValue text in the control's own font and Foreground. The CellRenderers are
        /// never used, whereas in Syncfusion each cell is drawn by the renderer registered for its
        /// cell type.
        /// </summary>
        private void RenderCells(DrawingContext drawingContext)
        {
            Pen pen = new Pen(Brushes.LightGray, 1);
            double dpi = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            double y = -VScrollBar.Value;
            for (int row = 0; row < Model.RowCount && y < ActualHeight; y += RowHeights[row], row++)
            {
                if (y + RowHeights[row] <= 0)
                    continue;
                double x = -HScrollBar.Value;
                for (int column = 0; column < Model.ColumnCount && x < ActualWidth; x += ColumnWidths[column], column++)
                {
                    if (x + ColumnWidths[column] <= 0)
                        continue;
                    Rect cell = new Rect(x, y, ColumnWidths[column], RowHeights[row]);
                    GridStyleInfo style = Model[row, column];
                    drawingContext.DrawRectangle(style.Background, pen, cell);
                    if (style.CellValue != null)
                    {
                        FormattedText text = new FormattedText(Convert.ToString(style.CellValue, CultureInfo.CurrentCulture), CultureInfo.CurrentCulture,
                            FlowDirection, new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, Foreground, dpi);
                        text.MaxTextWidth = Math.Max(1, cell.Width - 4);
                        text.MaxLineCount = 1;
                        drawingContext.DrawText(text, new Point(cell.X + 2, cell.Y + 2));
                    }
                }
            }
        }

        protected virtual void OnCanExecuteCut(CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Model.Selections.Ranges.Count > 0;
        }

        /// <summary>Copies the selected cells, then clears them.</summary>
        protected virtual void OnExecutedCut(ExecutedRoutedEventArgs e)
        {
            OnExecutedCopy(e);
            foreach (GridRangeInfo range in Model.Selections.Ranges)
                for (int row = range.Top; row <= range.Bottom; row++)
                    for (int column = range.Left; column <= range.Right; column++)
                        Model[row, column].CellValue = string.Empty;
            InvalidateVisual();
        }

        protected virtual void OnCanExecuteCopy(CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Model.Selections.Ranges.Count > 0;
        }

        /// <summary>Puts the active range on the clipboard as text: cells split by tabs, rows by new lines.</summary>
        protected virtual void OnExecutedCopy(ExecutedRoutedEventArgs e)
        {
            GridRangeInfo range = Model.SelectedRanges.ActiveRange;
            if (range.IsEmpty)
                return;
            StringBuilder text = new StringBuilder();
            for (int row = range.Top; row <= range.Bottom; row++)
            {
                for (int column = range.Left; column <= range.Right; column++)
                {
                    if (column > range.Left)
                        text.Append('\t');
                    text.Append(Convert.ToString(Model[row, column].CellValue, CultureInfo.CurrentCulture));
                }
                text.AppendLine();
            }
            Clipboard.SetText(text.ToString());
        }

        protected virtual void OnCanExecutePaste(CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CurrentCell.RowIndex >= 0 && Clipboard.ContainsText();
        }

        /// <summary>Writes clipboard text (cells split by tabs, rows by new lines) from the current cell on.</summary>
        protected virtual void OnExecutedPaste(ExecutedRoutedEventArgs e)
        {
            string[] lines = Clipboard.GetText().Replace("\r\n", "\n").TrimEnd('\n').Split('\n');
            for (int i = 0; i < lines.Length && CurrentCell.RowIndex + i < Model.RowCount; i++)
            {
                string[] values = lines[i].Split('\t');
                for (int j = 0; j < values.Length && CurrentCell.ColumnIndex + j < Model.ColumnCount; j++)
                    Model[CurrentCell.RowIndex + i, CurrentCell.ColumnIndex + j].CellValue = values[j];
            }
            InvalidateVisual();
        }
    }
}
