/*
 * Gives scripts cells of one sheet by numeric column and row, by column name and row, or by cell
 * name such as "A1". The two name-based indexers turn their input into numbers and call the
 * numeric indexer. The numeric indexer checks bounds and creates each Cell only once, caching it
 * in _CellsInUse, so repeated lookups of one address return the same object. GetCellRange hands
 * this sheet to a new CellRange.
 */
using System;
using System.Collections.Generic;
using Daltemex.Script.Api;
using Daltemex.BackboneShared;

namespace Daltemex.Script.Api.Concrete
{
    public class Sheet : ISheet
    {
        private readonly ICellLocationConverter _CellLocationConverter = new CellLocationConverter();
        private readonly Data _Data;

        /// <summary>
        /// Cache of cells already handed out, keyed by "column.row"; entries are never removed for
        /// the life of the sheet.
        /// </summary>
        private readonly Dictionary<string, ICell> _CellsInUse = new Dictionary<string, ICell>();

        public string FullPath
        {
            get;
            private set;
        }

        public int Index
        {
            get;
            internal set;
        }

        public string Name
        {
            get;
            private set;
        }

        internal Data Data
        {
            get
            {
                return _Data;
            }
        }
        
        internal Sheet(Data data, string sheetFullPath, string sheetName)
        {
            _Data = data;
            FullPath = sheetFullPath;
            Name = sheetName;
        }

        public ICell this[int columnNumber, int rowNumber]
        {
            get
            {
                // Columns must be 1 to 199 and rows 1 to 999. Column errors are checked before row
                // errors, so (0, 0) reports "columnNumber".
                if (columnNumber < 1 || columnNumber > 199 || rowNumber < 1 || rowNumber > 999)
                {
                    if (columnNumber < 1)
                    {
                        throw new ArgumentOutOfRangeException("columnNumber");
                    }
                    else if (columnNumber > 199)
                    {
                        throw new ArgumentOutOfRangeException("columnNumber");
                    }
                    else if (rowNumber < 1)
                    {
                        throw new ArgumentOutOfRangeException("rowNumber");
                    }
                    else if (rowNumber > 999)
                    {
                        throw new ArgumentOutOfRangeException("rowNumber");
                    }
                }

                ICell cell = null;

                // The key uses numbers, not column letters, so this[3, 12] is cached under "3.12"
                // whichever indexer reached it.
                string cellName = columnNumber.ToString() + "." + rowNumber.ToString();

                this._CellsInUse.TryGetValue(cellName, out cell);

                if (cell != null)
                {
                    return cell;
                }

                // Add runs only after TryGetValue missed, so the key is not yet present and Add
                // does not throw for a duplicate.
                cell = new Cell(this, columnNumber, rowNumber);

                this._CellsInUse.Add(cellName, cell);

                return cell;
            }
        }

        public ICell this[string columnName, int rowNumber]
        {
            get
            {
                // The column name is converted to a number, and the numeric indexer then applies
                // the same range check and cache.
                int columnNumber = _CellLocationConverter.ToColumnNumber(columnName);
                return this[columnNumber, rowNumber];
            }
        }

        public ICell this[string name]
        {
            get
            {
                Daltemex.BackboneShared.CellLocation cell = default;

                // A name that does not parse, or that parses to an invalid location, throws
                // ArgumentException with no parameter name.
                if (!Daltemex.BackboneShared.CellLocation.TryParse(name, out cell))
                    throw new ArgumentException();

                if (!cell.IsValid)
                    throw new ArgumentException();

                return this[cell.Column, cell.Row];
            }
        }

        public ICellRange GetCellRange(string anchorCell, string lastCell)
        {
            return new CellRange(this, anchorCell, lastCell);
        }
    }
}
