// Stand-in for the Syncfusion grid's cell coordinates (Syncfusion.Windows.Controls.Cells): a cell's row
// and column, and the background painted across a span of cells. Written from the calls of parts 045
// and 067.
using System;
using System.Windows.Media;

namespace Syncfusion.Windows.Controls.Cells
{
    public struct RowColumnIndex : IEquatable<RowColumnIndex>
    {
        public RowColumnIndex(int rowIndex, int columnIndex)
            : this()
        {
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
        }

        public int RowIndex { get; set; }

        public int ColumnIndex { get; set; }

        public bool Equals(RowColumnIndex other)
        {
            return RowIndex == other.RowIndex && ColumnIndex == other.ColumnIndex;
        }

        public override bool Equals(object obj)
        {
            return obj is RowColumnIndex && Equals((RowColumnIndex)obj);
        }

        public override int GetHashCode()
        {
            return RowIndex * 397 ^ ColumnIndex;
        }

        public override string ToString()
        {
            return "R" + RowIndex + "C" + ColumnIndex;
        }
    }

    public class CellSpanBackgroundInfo
    {
        public CellSpanBackgroundInfo(int top, int left, int bottom, int right)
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

        public Brush Background { get; set; }
    }
}
