// Stand-in for the Syncfusion grid model (Syncfusion.Windows.Controls.Grid.GridModel and its options,
// selections and cell models): the grid's size, header rows and columns, the cell styles it stores, the
// selected ranges, and the events through which a grid in virtual mode is asked for its cells and told
// of edits. Written from the calls of parts 045, 059, 067 and 077.
using System;
using System.Collections.Generic;
using Syncfusion.Windows.Controls.Cells;

namespace Syncfusion.Windows.Controls.Grid
{
    public class GridModel
    {
        private readonly Dictionary<RowColumnIndex, GridStyleInfo> _cells = new Dictionary<RowColumnIndex, GridStyleInfo>();

        public GridModel()
        {
            Options = new GridModelOptions();
            HeaderStyle = new GridStyleInfo { CellType = "Static" };
            TableStyle = new GridStyleInfo { CellType = "TextBox" };
            SelectedRanges = new GridRangeInfoList(this);
            Selections = new GridModelSelections(SelectedRanges);
            CellModels = new Dictionary<string, GridCellModelBase>();
            foreach (string name in new[] { "TextBox", "Static", "FormulaCell" })
                CellModels.Add(name, new GridCellModelBase(name));
        }

        public event GridQueryCellInfoEventHandler QueryCellInfo;

        public event GridCommitCellInfoEventHandler CommitCellInfo;

        public event GridSelectionChangingEventHandler SelectionChanging;

        public event GridSelectionChangedEventHandler SelectionChanged;

        public int RowCount { get; set; }

        public int ColumnCount { get; set; }

        public int HeaderRows { get; set; }

        public int HeaderColumns { get; set; }

        public GridModelOptions Options { get; private set; }

        /// <summary>The style header cells start from.</summary>
        public GridStyleInfo HeaderStyle { get; private set; }

        /// <summary>The style the other cells start from.</summary>
        public GridStyleInfo TableStyle { get; private set; }

        public Dictionary<string, GridCellModelBase> CellModels { get; private set; }

        public GridRangeInfoList SelectedRanges { get; private set; }

        public GridModelSelections Selections { get; private set; }

        /// <summary>The active selected range; setting it selects that range alone.</summary>
        public GridRangeInfo SelectedCells
        {
            get { return SelectedRanges.ActiveRange; }
            set
            {
                SelectedRanges.Clear();
                if (value != null && !value.IsEmpty)
                    SelectedRanges.Add(value);
            }
        }

        /// <summary>The cell's style: what the model stores for it, completed by the QueryCellInfo
        /// handlers. What is then set on the style is committed back to the model, which keeps the
        /// value only when no CommitCellInfo handler has stored it.</summary>
        public GridStyleInfo this[int row, int column]
        {
            get
            {
                RowColumnIndex cell = new RowColumnIndex(row, column);
                GridStyleInfo stored;
                GridStyleInfo style = _cells.TryGetValue(cell, out stored)
                    ? stored.Copy()
                    : new GridStyleInfo { CellType = (row < HeaderRows || column < HeaderColumns ? HeaderStyle : TableStyle).CellType };
                if (QueryCellInfo != null)
                    QueryCellInfo(this, new GridQueryCellInfoEventArgs(cell, style));
                style.Owner = this;
                style.Row = row;
                style.Column = column;
                return style;
            }
        }

        internal void CommitCell(GridStyleInfo style)
        {
            RowColumnIndex cell = new RowColumnIndex(style.Row, style.Column);
            GridCommitCellInfoEventArgs e = new GridCommitCellInfoEventArgs(cell, style);
            if (CommitCellInfo != null)
                CommitCellInfo(this, e);
            GridStyleInfo stored = style.Copy();
            if (e.Handled)
                stored.ResetCellValue();
            _cells[cell] = stored;
        }

        internal bool OnSelectionChanging(GridRangeInfo range)
        {
            GridSelectionChangingEventArgs e = new GridSelectionChangingEventArgs(range);
            if (SelectionChanging != null)
                SelectionChanging(this, e);
            return !e.Cancel;
        }

        internal void OnSelectionChanged(GridRangeInfo range)
        {
            if (SelectionChanged != null)
                SelectionChanged(this, new GridSelectionChangedEventArgs(range));
        }
    }

    public class GridModelOptions
    {
        public GridSelectionFlags AllowSelection { get; set; }

        public bool ShowCurrentCell { get; set; }

        public bool ExcelLikeCurrentCell { get; set; }

        public bool ExcelLikeSelectionFrame { get; set; }

        public GridCellActivateAction ActivateCurrentCellBehavior { get; set; }
    }

    public class GridModelSelections
    {
        internal GridModelSelections(GridRangeInfoList ranges)
        {
            Ranges = ranges;
        }

        public GridRangeInfoList Ranges { get; private set; }

        public void Clear()
        {
            Ranges.Clear();
        }
    }

    [Flags]
    public enum GridSelectionFlags
    {
        None = 0,
        Any = 0xFF
    }

    public enum GridCellActivateAction
    {
        None,
        ClickOnCell,
        DblClickOnCell
    }

    /// <summary>A kind of cell (text box, static text, formula), named by a style's CellType.</summary>
    public class GridCellModelBase
    {
        public GridCellModelBase(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
