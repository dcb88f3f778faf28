/*
 * Adds navigation and copy helpers to BackboneDataCell, which reach other cells through its Parent
 * by row and column. GetNeighbor resolves the cell at a relative offset and creates it when the
 * sheet has none there. The copy methods build on GetNeighbor, so copying into empty positions
 * creates the target cells. Only Value is copied.
 */
using System;
using Daltemex.BackboneShared;
using Daltemex.Data;

namespace Daltemex.Script.Extensions
{
    public static class BackboneDataCellExtensionMethods
    {
        public static BackboneDataCell GetNeighbor(this BackboneDataCell dataCell, int columnOffset, int rowOffset)
        {
            // A zero offset returns the cell itself, with no range check or lookup.
            if (columnOffset == 0 && rowOffset == 0)
            {
                return dataCell;
            }
            var neighborColumn = dataCell.Location.Column + columnOffset;
            var neighborRow = dataCell.Location.Row + rowOffset;

            // Allowed columns are 1 to 199 and allowed rows 1 to 999. A column outside that range
            // throws ArgumentOutOfRangeException and a row outside it throws ArgumentException,
            // each naming the offset parameter.
            if (neighborColumn <= 0 || neighborColumn >= 200)
            {
                throw new ArgumentOutOfRangeException("columnOffset", "Column " + neighborColumn + " is out of range.");
            }

            if (neighborRow <= 0 || neighborRow >= 1000)
            {
                throw new ArgumentException("Row " + neighborRow + " is out of range.", "rowOffset");
            }

            // Passed row then column, the same order the other helpers here use.
            var neighbor = dataCell.Parent[neighborRow, neighborColumn];

            if (neighbor == null)
            {
                neighbor = dataCell.Parent.CreateCell(new CellLocation(neighborRow, neighborColumn));
            }

            return neighbor;
        }

        /// <summary>
        /// These helpers do not create a missing cell. They return whatever the indexer gives,
        /// which GetNeighbor treats as possibly null.
        /// </summary>
        public static BackboneDataCell GetFirstCellInColumn(this BackboneDataCell dataCell)
        {
            return dataCell.Parent[1, dataCell.Location.Column];
        }

        public static BackboneDataCell GetFirstCellInRow(this BackboneDataCell dataCell)
        {
            return dataCell.Parent[dataCell.Location.Row, 1];
        }

        public static BackboneDataCell GetFirstCellInSheet(this BackboneDataCell dataCell)
        {
            return dataCell.Parent[1, 1];
        }

        public static void CopyTo(this BackboneDataCell dataCell, BackboneDataCell neighbor)
        {
            neighbor.Value = dataCell.Value;
        }

        public static void CopyToNeighbor(this BackboneDataCell dataCell, int columnOffset, int rowOffset)
        {
            var neighbor = dataCell.GetNeighbor(columnOffset, rowOffset);

            dataCell.CopyTo(neighbor);
        }

        /// <summary>
        /// Copies the rectangle spanned by the starting cell and the cell at the ending offsets
        /// onto a rectangle of the same shape starting at startingNeighborDataCell; negative
        /// offsets walk left or up. Example: offsets (1, -2) visit column offsets 0 and 1 and row
        /// offsets 0, -1 and -2, which is six cells.
        /// </summary>
        public static void CopyRangeTo(this BackboneDataCell startingDataCell, int endingColumnOffset, int endingRowOffset, BackboneDataCell startingNeighborDataCell)
        {
            // Resolving both far corners first makes an out-of-range rectangle throw before any
            // cell is copied. These calls may also create the corner cells.
            var endingCell = startingDataCell.GetNeighbor(endingColumnOffset, endingRowOffset);
            var endingNeighbor = startingNeighborDataCell.GetNeighbor(endingColumnOffset, endingRowOffset);

            var columnCounter = 0;

            var columnComplete = false;

            while (!columnComplete)
            {
                var rowCounter = 0;
                var rowComplete = false;

                while (!rowComplete)
                {
                    // Cells are copied one at a time, so if the two rectangles overlap, a later
                    // source cell may already hold a copied value.
                    var dataCell = startingDataCell.GetNeighbor(columnCounter, rowCounter);
                    var neighbor = startingNeighborDataCell.GetNeighbor(columnCounter, rowCounter);

                    dataCell.CopyTo(neighbor);

                    if (endingRowOffset >= 0)
                    {
                        rowCounter++;
                        rowComplete = rowCounter > endingRowOffset;
                    }
                    else
                    {
                        rowCounter--;
                        rowComplete = rowCounter < endingRowOffset;
                    }
                }

                if (endingColumnOffset >= 0)
                {
                    columnCounter++;
                    columnComplete = columnCounter > endingColumnOffset;
                }
                else
                {
                    columnCounter--;
                    columnComplete = columnCounter < endingColumnOffset;
                }
            }
        }

        /// <summary>
        /// The target start is itself an offset from the source start; for example, (0, 3) copies
        /// the range to the block three rows lower.
        /// </summary>
        public static void CopyRangeToNeighbor(this BackboneDataCell startingDataCell, int endingColumnOffset, int endingRowOffset, int startingNeighborColumnOffset, int startingNeighborRowOffset)
        {
            var startingNeighbor = startingDataCell.GetNeighbor(startingNeighborColumnOffset, startingNeighborRowOffset);

            startingDataCell.CopyRangeTo(endingColumnOffset, endingRowOffset, startingNeighbor);
        }
    }
}
