using System;
using System.Data;
using System.Linq;

namespace Daltemex.Script.Api.Concrete
{
    /// <summary>
    /// Cell Range class.
    /// </summary>
    public class CellRange : ICellRange
    {
        #region Constructor

        public CellRange(Sheet sheet, string anchorCellName, string lastCellName)
        {
            if (sheet == null)
            {
                // The text passed here becomes the parameter name of the exception, not its
                // message.
                throw new ArgumentNullException("sheet is not defined");
            }

            this.Sheet = sheet;

            if (string.IsNullOrWhiteSpace(anchorCellName))
            {
                throw new ArgumentNullException("Anchor Cell Name can not be empty");
            }

            try
            {
                // Indexer failures are rethrown as ArgumentException, which discards the original
                // exception.
                this.AnchorCell = (Cell)this.Sheet[anchorCellName];
            }
            catch
            {
                throw new ArgumentException(string.Format("Invalid anchor cell name '{0}'.", anchorCellName));
            }

            if (string.IsNullOrWhiteSpace(lastCellName))
            {
                throw new ArgumentNullException("Last cell name cannot be null.");
            }

            try
            {
                this.LastCell = (Cell)this.Sheet[lastCellName];
            }
            catch
            {
                throw new ArgumentException(string.Format("Invalid last cell name '{0}'.", lastCellName));
            }

            // Must run after both cells are set; it throws if the last cell lies left of or above
            // the anchor.
            this.SetCounts();
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// A cell location convert.
        /// </summary>
        private CellLocationConverter _cellLocationConverter;

        /// <summary>
        /// A converter used to convert the cell value.
        /// </summary>
        private Converter _converter;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the anchor cell for the range.
        /// </summary>
        public Cell AnchorCell { get; private set; }

        /// <summary>
        /// Gets the total cell count in the range.
        /// </summary>
        public int CellCount { get; private set; }

        /// <summary>
        /// Gets the column count spanned by the range.
        /// </summary>
        public int ColumnCount { get; private set; }

        /// <summary>
        /// Gets the last cell of the range.
        /// </summary>
        public Cell LastCell { get; private set; }

        /// <summary>
        /// Gets the row count spanned by the range.
        /// </summary>
        public int RowCount { get; private set; }

        /// <summary>
        /// Gets the parent sheet of the range.
        /// </summary>
        public Sheet Sheet { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Determines if the sheet contains a cell with the specified name.
        /// </summary>
        /// <param name="cellName">The name of the cell.</param>
        /// <returns>True if the range contains the specified cell.</returns>
        /// <exception cref="ArgumentException">Thrown if the cell name is not valid.</exception>
        public bool ContainsCell(string cellName)
        {
            try
            {
                var cell = (Cell)this.Sheet[cellName];

                if (cell.ColumnNumber < this.AnchorCell.ColumnNumber
                    || cell.ColumnNumber > this.LastCell.ColumnNumber)
                {
                    return false;
                }

                if (cell.RowNumber < this.AnchorCell.RowNumber
                    || cell.RowNumber > this.LastCell.RowNumber)
                {
                    return false;
                }

                return true;
            }
            catch
            {
                // This would only occur if the cell name could 
                // not be converted to a ICellLocation during the 
                // attempt at creating the cell.
                throw new ArgumentException(string.Format("Invalid cell name '{0}'.", cellName));
            }
        }

        /// <summary>
        /// Fills the range with the contents of the source range. The 
        /// range will expand to its maximum size with empty cells.  The 
        /// source range will be clipped to the maximum size of the target 
        /// range.
        /// </summary>
        /// <param name="sourceCellRange">The source cell range.</param>
        public void FillWithCellRange(CellRange sourceCellRange)
        {
            for (int r = 0; r < this.RowCount; r++)
            {
                // Source rows beyond the source height are cleared, and source data beyond this
                // range's size is ignored.
                bool forceToNull = r >= sourceCellRange.RowCount;

                for (int c = 0; c < this.ColumnCount; c++)
                {
                    if (!forceToNull && c < sourceCellRange.ColumnCount)
                    {
                        this.Sheet[this.AnchorCell.ColumnNumber + c, this.AnchorCell.RowNumber + r].Value = sourceCellRange.GetCellValue(c, r);
                    }
                    else
                    {
                        this.Sheet[this.AnchorCell.ColumnNumber + c, this.AnchorCell.RowNumber + r].Value = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Populates the range with the contents of the specified 
        /// data table.  Cells not covered by the data table are 
        /// cleared; data outside the range is ignored.
        /// </summary>
        /// <param name="sourceDataTable">
        /// The source data table to populate the range with.
        /// </param>
        public void FillWithDataTable(DataTable sourceDataTable)
        {
            this.FillWithDataTable(sourceDataTable, false);
        }

        /// <summary>
        /// Populates the range with the contents of the specified 
        /// data table.  Cells not covered by the data table are 
        /// cleared; data outside the range is ignored.
        /// </summary>
        /// <param name="sourceDataTable">
        /// The source data table to populate the range with.
        /// </param>
        /// <param name="includesColumnHeaders">
        /// Indicates if the first row of the range is reserved for 
        /// column headers.
        /// </param>
        public void FillWithDataTable(DataTable sourceDataTable,
            bool includesColumnHeaders)
        {
            try
            {
                if (includesColumnHeaders)
                {
                    // The header row takes the first row of the range, leaving RowCount - 1 rows
                    // for data.
                    for (int c = 0; c < this.ColumnCount; c++)
                    {
                        if (c < sourceDataTable.Columns.Count)
                        {
                            this.Sheet[this.AnchorCell.ColumnNumber + c, this.AnchorCell.RowNumber].Value = sourceDataTable.Columns[c].ColumnName;
                        }
                        else
                        {
                            this.Sheet[this.AnchorCell.ColumnNumber + c, this.AnchorCell.RowNumber].Value = string.Empty;
                        }
                    }
                }

                int offset = includesColumnHeaders ? 1 : 0;
                for (int r = 0; r < this.RowCount - offset; r++)
                {
                    bool forceToNull = r >= sourceDataTable.Rows.Count;

                    for (int c = 0; c < this.ColumnCount; c++)
                    {
                        if (!forceToNull && c < sourceDataTable.Columns.Count)
                        {
                            // DBNull values turn into empty strings through ToString.
                            this.Sheet[this.AnchorCell.ColumnNumber + c, this.AnchorCell.RowNumber + r + offset].Value = sourceDataTable.Rows[r][c].ToString();
                        }
                        else
                        {
                            this.Sheet[this.AnchorCell.ColumnNumber + c, this.AnchorCell.RowNumber + r + offset].Value = string.Empty;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sets all values in the range (including column and row
        /// headers) to the specified value.
        /// </summary>
        /// <param name="value">The value to set the range to.</param>
        public void FillWithString(string value)
        {
            if (value == null)
            {
                value = string.Empty;
            }

            for (int r = 0; r < this.RowCount; r++)
            {
                for (int c = 0; c < this.ColumnCount; c++)
                {
                    this.Sheet[this.AnchorCell.ColumnNumber + c, this.AnchorCell.RowNumber + r].Value = value;
                }
            }
        }



        /// <summary>
        /// Returns the cell value for the cell at the specified offset 
        /// from the anchor cell.
        /// </summary>
        /// <param name="columnOffset">The column offset of the cell.</param>
        /// <param name="rowOffset">The row offset of the cell.</param>
        /// <returns>The value of the cell.</returns>

        public string GetCellValue(int columnOffset, int rowOffset)
        {
            if (this.AnchorCell.ColumnNumber + columnOffset < 1 || this.AnchorCell.ColumnNumber + columnOffset > 199)
            {
                throw new ArgumentOutOfRangeException("columnOffset");
            }
            // The offset is only compared against ColumnCount, so an offset equal to ColumnCount
            // (one past the last cell) or a negative offset still passes when it lands on a valid
            // sheet column.
            if (columnOffset > this.ColumnCount)
            {
                throw new ArgumentOutOfRangeException("columnOffset");
            }

            if (this.AnchorCell.RowNumber + rowOffset < 1 || this.AnchorCell.RowNumber + rowOffset > 999)
            {
                throw new ArgumentOutOfRangeException("rowOffset");
            }

            if (rowOffset > this.RowCount)
            {
                throw new ArgumentOutOfRangeException("rowOffset");
            }

            return this.Sheet[this.AnchorCell.ColumnNumber + columnOffset, this.AnchorCell.RowNumber + rowOffset].Value;
        }

        /// <summary>
        /// Determines the last row of the range that contains one or more cells with 
        /// content.  This method is useful for determining if the last row of the 
        /// range is populated.  This method is also useful for when a range is used 
        /// as a list for a drop-down list since the range may be expanded with empty 
        /// values due to the sort order of the list.
        /// </summary>
        /// <returns>The last values row index of the range.</returns>
        /// <remarks>
        /// This method determines the last data row by locating the first row of all 
        /// empty cells.  Any rows prior to that first row of empty cells are considered 
        /// data rows.  The assumption is that a data row could be populated with some 
        /// cell values and other cells with no values and thus the row is a data row.  
        /// If no row contains all cells without a value, then the last data row of the 
        /// range is the last row of the range.  This method works well for determining
        /// the amount of values in a drop-down list but not for a range 
        /// that may contain rows following the first row of empty cells.
        /// </remarks>
        public int GetLastDataRowIndex()
        {
            /* Determine first empty row of all blank cells.  When found 
               return the index of the previous row. */
            for (int r = 0; r < this.RowCount; r++)
            {
                // If the first cell in the row has no value...
                if (this.Sheet[this.AnchorCell.ColumnNumber,
                               this.AnchorCell.RowNumber + r].Value == string.Empty)
                {
                    // Reached only when the first cell of the row is empty; a row whose first cell
                    // holds data is always treated as a data row.
                    bool allBlank = true;

                    /* Determine if all cells in the row are empty.  Assume they 
                       are until a non-empty cell is found. */
                    for (int c = 0; c < this.ColumnCount; c++)
                    {
                        if (this.Sheet[this.AnchorCell.ColumnNumber + c,
                                       this.AnchorCell.RowNumber + r].Value != string.Empty)
                        {
                            allBlank = false;
                        }
                    }

                    if (allBlank)
                    {
                        // This is the first row with all empty cells.
                        return r - 1;
                    }
                }
            }

            // There are no rows with all cells without a value.
            return this.RowCount - 1;
        }

        /// <summary>
        /// Returns the product of all values in the range.  If a cell in 
        /// the range does not contain a value that can be converted to a 
        /// decimal then that cell is ignored for the total.  If a product 
        /// cannot be computed, -1 is returned.  The caller must handle a 
        /// -1 result appropriatedly.
        /// </summary>
        /// <returns>The product, or -1</returns>
        public decimal GetProduct()
        {
            if (this._converter == null)
            {
                this._converter = new Converter();
            }

            // Starts at 1, so a range with no numeric cells returns 1, not 0.
            decimal product = 1;
            for (int c = 0; c < this.ColumnCount; c++)
            {
                for (int r = 0; r < this.RowCount; r++)
                {
                    string value = this.Sheet[
                        this.AnchorCell.ColumnNumber + c,
                        this.AnchorCell.RowNumber + r].Value;

                    if (this._converter.CanConvertToDecimal(value))
                    {
                        try
                        {
                            product *= this._converter.ToDecimal(value);
                        }
                        catch (OverflowException)
                        {
                            // -1 cannot be told apart from a real product or sum of -1.
                            return -1;
                        }
                    }
                }
            }
            return product;
        }

        /// <summary>
        /// Returns the sum of all values in the range.  If a cell in 
        /// the range does not contain a value that can be converted 
        /// to a decimal then that cell is ignored for the total.  If 
        /// a value cannot be computed, -1 is returned.  The caller 
        /// must handle a -1 result appropriatedly.
        /// </summary>
        /// <returns>The sum, or -1</returns>
        public decimal GetSum()
        {
            if (this._converter == null)
            {
                this._converter = new Converter();
            }

            // A range with no numeric cells returns 0.
            decimal total = 0;
            for (int c = 0; c < this.ColumnCount; c++)
            {
                for (int r = 0; r < this.RowCount; r++)
                {
                    string value = this.Sheet[
                        this.AnchorCell.ColumnNumber + c,
                        this.AnchorCell.RowNumber + r].Value;

                    if (this._converter.CanConvertToDecimal(value))
                    {
                        try
                        {
                            total += this._converter.ToDecimal(value);
                        }
                        catch (OverflowException)
                        {
                            return -1;
                        }
                    }
                }
            }
            return total;
        }

        /// <summary>
        /// Sets the cell at the specified offset from the anchor cell
        /// to the specified value.
        /// </summary>
        /// <param name="columnOffset">The column offset of the cell.</param>
        /// <param name="rowOffset">The row offset of the cell.</param>
        /// <param name="value">The value to set the cell to.</param>
        public void SetCellValue(int columnOffset, int rowOffset, string value)
        {
            if (value == null)
            {
                value = string.Empty;
            }

            if (this.AnchorCell.ColumnNumber + columnOffset < 1 || this.AnchorCell.ColumnNumber + columnOffset > 199)
            {
                throw new ArgumentOutOfRangeException("columnOffset");
            }
            // The offset must fall within the range.
            if (columnOffset < 0 || columnOffset >= this.ColumnCount)
            {
                throw new ArgumentOutOfRangeException("columnOffset");
            }

            if (this.AnchorCell.RowNumber + rowOffset < 1 || this.AnchorCell.RowNumber + rowOffset > 999)
            {
                throw new ArgumentOutOfRangeException("rowOffset");
            }

            if (rowOffset < 0 || rowOffset >= this.RowCount)
            {
                throw new ArgumentOutOfRangeException("rowOffset");
            }

            this.Sheet[this.AnchorCell.ColumnNumber + columnOffset,
                       this.AnchorCell.RowNumber + rowOffset].Value = value;
        }

        /// <summary>
        /// Converts the range to a <see cref="DataTable"/>.  The 
        /// generated <see cref="DataTable"/> contains columns 
        /// with generic names and without data types.
        /// </summary>
        /// <param name="includesColumnHeaders">
        /// A value indicating if the range contains a row of column 
        /// headers at the top of the range.
        /// </param>
        /// <returns>The converted <see cref="DataTable"/>.</returns>
        public DataTable ToDataTable(bool includesColumnHeaders)
        {
            // The table is named with ToString, for example "[Sheet1]A1:B2".
            DataTable dataTable = new DataTable(this.ToString());

            if (this._cellLocationConverter == null)
            {
                this._cellLocationConverter = new CellLocationConverter();
            }

            for (int columnOffset = 0; columnOffset < this.ColumnCount; columnOffset++)
            {
                if (!includesColumnHeaders)
                {
                    dataTable.Columns.Add(
                        this._cellLocationConverter.ToColumnName(this.AnchorCell.ColumnNumber + columnOffset),
                        typeof(string));
                }
                else
                {
                    // Header text becomes the column name; an empty or duplicate header makes
                    // DataColumnCollection assign a default name or throw.
                    dataTable.Columns.Add(
                        this.Sheet[this.AnchorCell.ColumnNumber + columnOffset, this.AnchorCell.RowNumber].Value);
                }
            }

            int offset = includesColumnHeaders ? 1 : 0;
            for (int rowOffset = offset; rowOffset < this.RowCount; rowOffset++)
            {
                dataTable.Rows.Add(dataTable.NewRow());

                for (int columnOffset = 0; columnOffset < this.ColumnCount; columnOffset++)
                {
                    // Subtracting the offset keeps table rows zero-based when the header row is
                    // skipped.
                    dataTable.Rows[rowOffset - offset][columnOffset] = this.Sheet[
                        this.AnchorCell.ColumnNumber + columnOffset, this.AnchorCell.RowNumber + rowOffset].Value;
                }
            }

            return dataTable;
        }

        /// <summary>
        /// Converts the range to a <see cref="DataTable"/>.  The 
        /// generated <see cref="DataTable"/> contains columns 
        /// with generic names and without data types.
        /// </summary>
        /// <returns>The converted <see cref="DataTable"/>.</returns>
        public DataTable ToDataTable()
        {
            return this.ToDataTable(false);
        }

        /// <summary>
        /// Provides the name of the cell range in the format 
        /// "[Sheet]AnchorCell:LastCell", i.e. "[Sheet1]A1:B2".
        /// </summary>
        public override string ToString()
        {
            return string.Format("[{0}]{1}:{2}", this.Sheet.Name, this.AnchorCell.Name, this.LastCell.Name);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Updates the column and row counts; call this method whenever the 
        /// anchor cell or last cell of the area is changed.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// Exception thrown if the row count or the column count is less
        /// than or equal to 0.
        /// </exception>
        private void SetCounts()
        {
            this.ColumnCount = this.LastCell.ColumnNumber - this.AnchorCell.ColumnNumber + 1;
            if (this.ColumnCount < 1)
            {
                throw new ArgumentException("Column count must be greater than 0. Verify first and last cell locations.");
            }

            this.RowCount = this.LastCell.RowNumber - this.AnchorCell.RowNumber + 1;
            if (this.RowCount < 1)
            {
                throw new ArgumentException("Row count must be greater than 0. Verify first and last cell lcoations.");
            }
            // A 3-column by 4-row range gives 12.
            this.CellCount = this.ColumnCount * this.RowCount;
        }

        #endregion
    }
}
