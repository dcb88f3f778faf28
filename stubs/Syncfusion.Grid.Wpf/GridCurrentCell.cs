// Stand-in for the Syncfusion current cell (Syncfusion.Windows.Controls.Grid.GridCurrentCell): the cell
// that has the focus in a grid, and whether it is being edited. Written from the calls of parts 045,
// 059, 067 and 077.
using Syncfusion.Windows.Controls.Cells;

namespace Syncfusion.Windows.Controls.Grid
{
    public class GridCurrentCell
    {
        private readonly GridControl _grid;

        internal GridCurrentCell(GridControl grid)
        {
            _grid = grid;
            RowIndex = -1;
            ColumnIndex = -1;
        }

        public int RowIndex { get; private set; }

        public int ColumnIndex { get; private set; }

        public RowColumnIndex CellRowColumnIndex
        {
            get { return new RowColumnIndex(RowIndex, ColumnIndex); }
        }

        public bool IsEditing { get; private set; }

        public bool MoveTo(int rowIndex, int columnIndex)
        {
            Deactivate();
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
            _grid.InvalidateVisual();
            return true;
        }

        public bool MoveTo(RowColumnIndex cell)
        {
            return MoveTo(cell.RowIndex, cell.ColumnIndex);
        }

        public bool MoveDown()
        {
            return RowIndex + 1 < _grid.Model.RowCount && MoveTo(RowIndex + 1, ColumnIndex);
        }

        /// <summary>Makes the cell current and starts editing it.</summary>
        public void Activate(int rowIndex, int columnIndex)
        {
            if (RowIndex != rowIndex || ColumnIndex != columnIndex)
                MoveTo(rowIndex, columnIndex);
            BeginEdit();
        }

        public void Deactivate()
        {
            Deactivate(true);
        }

        /// <summary>Ends the edit, committed or not.</summary>
        public void Deactivate(bool commit)
        {
            if (IsEditing)
            {
                if (commit)
                    EndEdit();
                else
                    IsEditing = false;
            }
        }

        public void BeginEdit()
        {
            IsEditing = true;
        }

        public void EndEdit()
        {
            IsEditing = false;
            _grid.InvalidateVisual();
        }
    }
}
