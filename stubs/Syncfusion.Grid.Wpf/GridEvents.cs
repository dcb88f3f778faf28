// Stand-in for the Syncfusion grid events (Syncfusion.Windows.Controls.Grid): a cell's style asked for or
// committed, the selection changing and changed, and the span backgrounds asked for. Written from the
// calls of parts 045, 059, 067 and 077.
using System;
using System.Collections.Generic;
using Syncfusion.Windows.Controls.Cells;

namespace Syncfusion.Windows.Controls.Grid
{
    public class GridQueryCellInfoEventArgs : EventArgs
    {
        public GridQueryCellInfoEventArgs(RowColumnIndex cell, GridStyleInfo style)
        {
            Cell = cell;
            Style = style;
        }

        public RowColumnIndex Cell { get; private set; }

        public GridStyleInfo Style { get; private set; }

        public bool Handled { get; set; }
    }

    public delegate void GridQueryCellInfoEventHandler(object sender, GridQueryCellInfoEventArgs e);

    public class GridCommitCellInfoEventArgs : EventArgs
    {
        public GridCommitCellInfoEventArgs(RowColumnIndex cell, GridStyleInfo style)
        {
            Cell = cell;
            Style = style;
        }

        public RowColumnIndex Cell { get; private set; }

        public GridStyleInfo Style { get; private set; }

        /// <summary>Set by a handler that has stored the value itself; the model then keeps no copy of the value.</summary>
        public bool Handled { get; set; }
    }

    public delegate void GridCommitCellInfoEventHandler(object sender, GridCommitCellInfoEventArgs e);

    public class GridSelectionChangingEventArgs : EventArgs
    {
        public GridSelectionChangingEventArgs(GridRangeInfo range)
        {
            Range = range;
        }

        public GridRangeInfo Range { get; private set; }

        public bool Cancel { get; set; }
    }

    public delegate void GridSelectionChangingEventHandler(object sender, GridSelectionChangingEventArgs e);

    public class GridSelectionChangedEventArgs : EventArgs
    {
        public GridSelectionChangedEventArgs(GridRangeInfo range)
        {
            Range = range;
        }

        public GridRangeInfo Range { get; private set; }
    }

    public delegate void GridSelectionChangedEventHandler(object sender, GridSelectionChangedEventArgs e);

    public class GridQueryCellSpanBackgroundsEventArgs : EventArgs
    {
        public GridQueryCellSpanBackgroundsEventArgs(RowColumnIndex cellRowColumnIndex)
        {
            CellRowColumnIndex = cellRowColumnIndex;
        }

        public RowColumnIndex CellRowColumnIndex { get; private set; }

        public List<CellSpanBackgroundInfo> Range { get; set; }

        public bool Handled { get; set; }
    }
}
