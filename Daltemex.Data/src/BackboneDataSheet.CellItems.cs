using Daltemex.BackboneShared;

namespace Daltemex.Data
{
    public partial class BackboneDataSheet
    {
        /// <summary>A sheet of its own (no item holds it) with the cells of a data-pipe cell collection.</summary>
        public BackboneDataSheet(TelvidorCellItemCollection cellItems)
            : this()
        {
            if (cellItems == null || cellItems.CellItems == null)
            {
                return;
            }
            foreach (var cellItem in cellItems.CellItems.Values)
            {
                if (cellItem != null && cellItem.Row > 0 && cellItem.Column > 0)
                {
                    CreateCell(new CellLocation(cellItem.Row, cellItem.Column), cellItem.Value, false);
                }
            }
        }
    }

    public partial class BackboneDataSheetRange
    {
        /// <summary>
        /// The cell at the row and column counted from the range's first cell (from 0); an empty cell is made there when
        /// the sheet has none (it is not written to the data server).
        /// </summary>
        public BackboneDataCell GetCell(int row, int column)
        {
            var location = new CellLocation(Start.Row + row, Start.Column + column);
            return Sheet[location] ?? Sheet.CreateCell(location, string.Empty, false);
        }
    }
}
