/*
 * A rectangle of a data sheet's cells, seen as one value. The constructor orders the two corners.
 * Value and Cells read the sheet's cells each time they are asked and hold no cells of their own.
 * The range listens to the sheet's CellChanged only while ValueChanged has handlers, and passes on
 * only changes to cells inside the rectangle. FullPath is built from the owning item's path plus
 * the corners, so it is empty before the '!' while the sheet stands alone.
 */
using System;
using System.Collections.Generic;
using Daltemex.BackboneShared;

namespace Daltemex.Data
{
    /// <summary>
    /// A rectangle of cells of a data sheet, e.g. "||Data|Sheet!A1:C3". Its value is the cells'
    /// values by row.
    /// </summary>
    public partial class BackboneDataSheetRange : BackboneData, IDataItem
    {
        internal BackboneDataSheetRange(BackboneDataSheet sheet, CellLocation start, CellLocation end)
            : base(start + ":" + end)
        {
            Sheet = sheet;
            // Corners given in any order become top-left and bottom-right: start (3,3) and end
            // (1,1) give Start (1,1) and End (3,3). Rows, Columns, Value and the bounds check all
            // rely on Start not being past End.
            Start = new CellLocation(Math.Min(start.Row, end.Row), Math.Min(start.Column, end.Column));
            End = new CellLocation(Math.Max(start.Row, end.Row), Math.Max(start.Column, end.Column));
        }

        private EventHandler _ValueChanged;

        /// <summary>
        /// Raised when a cell inside the range is created or changes its value; the range watches
        /// its sheet only while someone listens.
        /// </summary>
        public event EventHandler ValueChanged
        {
            add
            {
                // The first handler hooks the sheet, so a range nobody listens to costs the sheet
                // nothing.
                if (_ValueChanged == null)
                {
                    Sheet.CellChanged += Sheet_CellChanged;
                }
                _ValueChanged += value;
            }
            remove
            {
                _ValueChanged -= value;
                // Once the last handler is gone the range unhooks again, so the sheet's
                // CellChanged no longer refers to it.
                if (_ValueChanged == null)
                {
                    Sheet.CellChanged -= Sheet_CellChanged;
                }
            }
        }

        public BackboneDataSheet Sheet { get; private set; }

        public CellLocation Start { get; private set; }

        public CellLocation End { get; private set; }

        public int Rows
        {
            // Bounds are inclusive: rows 2 to 4 give 4 - 2 + 1 = 3.
            get { return End.Row - Start.Row + 1; }
        }

        public int Columns
        {
            get { return End.Column - Start.Column + 1; }
        }

        /// <summary>The cells of the range by row; a place with no cell gives null.</summary>
        public IEnumerable<BackboneDataCell> Cells
        {
            get
            {
                for (int row = Start.Row; row <= End.Row; row++)
                {
                    for (int column = Start.Column; column <= End.Column; column++)
                    {
                        // This is evaluated lazily, one row at a time, and reads the sheet as it
                        // is at each step; a location with no cell yields null.
                        yield return Sheet[row, column];
                    }
                }
            }
        }

        /// <summary>The values as [row, column], zero-based inside the range.</summary>
        public override object Value
        {
            get
            {
                // Each call builds a new snapshot. With Start (2,2), values[1,0] is the cell at
                // row 3, column 2; a location with no cell stays null.
                var values = new object[Rows, Columns];
                for (int row = 0; row < Rows; row++)
                {
                    for (int column = 0; column < Columns; column++)
                    {
                        var cell = Sheet[Start.Row + row, Start.Column + column];
                        values[row, column] = cell == null ? null : cell.Value;
                    }
                }
                return values;
            }
            set { throw new NotSupportedException("Set the cells of a range one by one."); }
        }

        public override string FullPath
        {
            get
            {
                // An owner-less sheet gives a path such as "!A1:C3" with no item part.
                var owner = Sheet.Owner;
                return (owner == null ? string.Empty : owner.FullPath) + BackboneDataPointer.CellSeparator + Start + ":" + End;
            }
        }

        internal override PointerType PointerType
        {
            get { return PointerType.Range; }
        }

        IDataPointer IDataItem.Pointer
        {
            get { return Pointer; }
        }

        private void Sheet_CellChanged(object sender, CellChangedEventArgs e)
        {
            var location = e.Cell.Location;
            // The check is inclusive on all four sides, so cells on the edge count and any cell
            // outside is ignored.
            if (location.Row >= Start.Row && location.Row <= End.Row && location.Column >= Start.Column && location.Column <= End.Column)
            {
                OnPropertyChanged("Value");
                _ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
