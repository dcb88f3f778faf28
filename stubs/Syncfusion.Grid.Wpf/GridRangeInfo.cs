// Stand-in for the Syncfusion grid ranges (Syncfusion.Windows.Controls.Grid.GridRangeInfo,
// GridRangeInfoList): a rectangle of cells given by its top, left, bottom and right row and column, and
// a list of them (the selection). Written from the calls of parts 045, 059, 067 and 077.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;

namespace Syncfusion.Windows.Controls.Grid
{
    public class GridRangeInfo
    {
        public static readonly GridRangeInfo Empty = new GridRangeInfo(0, 0, -1, -1);

        private GridRangeInfo(int top, int left, int bottom, int right)
        {
            Top = top;
            Left = left;
            Bottom = bottom;
            Right = right;
        }

        public int Top { get; private set; }

        public int Left { get; private set; }

        public int Bottom { get; private set; }

        public int Right { get; private set; }

        public int Height
        {
            get { return IsEmpty ? 0 : Bottom - Top + 1; }
        }

        public int Width
        {
            get { return IsEmpty ? 0 : Right - Left + 1; }
        }

        public bool IsEmpty
        {
            get { return Bottom < Top || Right < Left; }
        }

        /// <summary>A range of cells (here every range that is not empty).</summary>
        public bool IsCells
        {
            get { return !IsEmpty; }
        }

        public static GridRangeInfo Cell(int row, int column)
        {
            return new GridRangeInfo(row, column, row, column);
        }

        public static GridRangeInfo Cells(int top, int left, int bottom, int right)
        {
            return new GridRangeInfo(Math.Min(top, bottom), Math.Min(left, right), Math.Max(top, bottom), Math.Max(left, right));
        }

        public static GridRangeInfo Auto(int row, int column)
        {
            return Cell(row, column);
        }

        public static GridRangeInfo Auto(int top, int left, int bottom, int right)
        {
            return Cells(top, left, bottom, right);
        }

        /// <summary>The column letters of a spreadsheet: 1 is A, 26 is Z, 27 is AA.</summary>
        public static string GetAlphaLabel(int column)
        {
            StringBuilder label = new StringBuilder();
            for (int n = column; n > 0; n = (n - 1) / 26)
                label.Insert(0, (char)('A' + (n - 1) % 26));
            return label.ToString();
        }

        public bool Contains(GridRangeInfo range)
        {
            return !IsEmpty && range != null && !range.IsEmpty
                && range.Top >= Top && range.Bottom <= Bottom && range.Left >= Left && range.Right <= Right;
        }

        public bool IntersectsWith(GridRangeInfo range)
        {
            return !IntersectRange(range).IsEmpty;
        }

        public GridRangeInfo IntersectRange(GridRangeInfo range)
        {
            if (IsEmpty || range == null || range.IsEmpty)
                return Empty;
            return new GridRangeInfo(Math.Max(Top, range.Top), Math.Max(Left, range.Left), Math.Min(Bottom, range.Bottom), Math.Min(Right, range.Right));
        }

        /// <summary>The range kept within the given rows and columns.</summary>
        public GridRangeInfo ExpandRange(int minRow, int minColumn, int maxRow, int maxColumn)
        {
            return IntersectRange(new GridRangeInfo(minRow, minColumn, maxRow, maxColumn));
        }

        public bool GetFirstCell(out int row, out int column)
        {
            row = Top;
            column = Left;
            return !IsEmpty;
        }

        /// <summary>Moves to the next cell of the range, along the row (or down the column when
        /// <paramref name="byRows"/> is false); false past the last cell.</summary>
        public bool GetNextCell(ref int row, ref int column, bool byRows)
        {
            if (byRows)
            {
                if (++column > Right)
                {
                    column = Left;
                    row++;
                }
            }
            else if (++row > Bottom)
            {
                row = Top;
                column++;
            }
            return row <= Bottom && column <= Right;
        }

        public override string ToString()
        {
            if (IsEmpty)
                return "Empty";
            string first = "R" + Top + "C" + Left;
            return Height == 1 && Width == 1 ? first : first + ":R" + Bottom + "C" + Right;
        }
    }

    /// <summary>The selected ranges of a grid; the last one added is the active range. Changes go
    /// through the model's selection events when the list belongs to a model.</summary>
    public class GridRangeInfoList : Collection<GridRangeInfo>
    {
        private readonly GridModel _model;

        public GridRangeInfoList()
        {
        }

        internal GridRangeInfoList(GridModel model)
        {
            _model = model;
        }

        public GridRangeInfo ActiveRange
        {
            get { return Count > 0 ? this[Count - 1] : GridRangeInfo.Empty; }
        }

        public GridRangeInfoList Clone()
        {
            GridRangeInfoList copy = new GridRangeInfoList();
            foreach (GridRangeInfo range in this)
                copy.Add(range);
            return copy;
        }

        protected override void InsertItem(int index, GridRangeInfo item)
        {
            if (_model == null || _model.OnSelectionChanging(item))
            {
                base.InsertItem(index, item);
                if (_model != null)
                    _model.OnSelectionChanged(item);
            }
        }

        protected override void RemoveItem(int index)
        {
            GridRangeInfo item = this[index];
            base.RemoveItem(index);
            if (_model != null)
                _model.OnSelectionChanged(item);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            if (_model != null)
                _model.OnSelectionChanged(GridRangeInfo.Empty);
        }
    }
}
