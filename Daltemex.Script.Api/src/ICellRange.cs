namespace Daltemex.Script.Api
{
    using System.Data;

    using Daltemex.Script.Api.Concrete;

    /// <summary>
    /// The <see Cref="ICellRange"/> interface provides a generic interface for performing
    /// common operations on a range of cells.
    /// </summary>
    public interface ICellRange
    {
        /// <summary>
        /// Gets the anchor cell. The anchor cell is 
        /// the cell used to determine where the range
        /// of cells starts.
        /// </summary>
        Cell AnchorCell
        {
            // The anchor is the top-left corner of the range. Offsets in GetCellValue and
            // SetCellValue count from this cell.
            get;
        }

        /// <summary>
        /// Gets The number of cells in this range of cells.
        /// </summary>
        int CellCount
        {
            // This is ColumnCount multiplied by RowCount. A range of 3 columns by 4 rows holds 12
            // cells.
            get;
        }

        /// <summary>
        ///  Gets The number of columns in this range of cells.
        /// </summary>
        int ColumnCount
        {
            get;
        }

        /// <summary>
        /// Gets The last column in this range of cells
        /// </summary>
        Cell LastCell
        {
            // The last cell is the opposite corner from the anchor. Together the two corners bound
            // the range.
            get;
        }

        /// <summary>
        /// Gets The number of rows in this range of cells.
        /// </summary>
        int RowCount
        {
            get;
        }

        /// <summary>
        /// Gets The owning parent sheet.
        /// </summary>
        Sheet Sheet
        {
            get;
        }

        /// <summary>
        /// Returns a <see cref="bool"/> value indicating whether the specified cell was part of the range
        /// </summary>
        /// <param name="cellName">The cell name.</param>
        /// <returns>The contains cell.</returns>
        bool ContainsCell(string cellName);

        /// <summary>
        /// Fills the with cell range.
        /// </summary>
        /// <param name="sourceCellRange">The source cell range.</param>
        void FillWithCellRange(CellRange sourceCellRange);

        /// <summary>
        /// Fills the with data table.
        /// </summary>
        /// <param name="sourceDataTable">The source data table.</param>
        void FillWithDataTable(DataTable sourceDataTable);

        /// <summary>
        /// Fills the with data table.
        /// </summary>
        /// <param name="sourceDataTable">The source data table.</param>
        /// <param name="includesColumnHeaders">if set to <c>true</c> [includes column headers].</param>
        void FillWithDataTable(DataTable sourceDataTable, bool includesColumnHeaders);

        /// <summary>
        /// Fills the with string.
        /// </summary>
        /// <param name="value">The value.</param>
        void FillWithString(string value);

        /// <summary>
        /// Gets the cell value.
        /// </summary>
        /// <param name="columnOffset">The column offset.</param>
        /// <param name="rowOffset">The row offset.</param>
        /// <returns>The cell value.</returns>
        string GetCellValue(int columnOffset, int rowOffset);

        /// <summary>
        /// Gets the last data row index.
        /// </summary>
        /// <returns>The last data row index.</returns>
        int GetLastDataRowIndex();

        /// <summary>
        /// Gets the product.
        /// </summary>
        /// <returns>The product.</returns>
        decimal GetProduct();

        /// <summary>
        /// Gets the sum.
        /// </summary>
        /// <returns>The sum.</returns>
        decimal GetSum();

        /// <summary>
        /// Sets the cell value to input value
        /// </summary>
        /// <param name="columnOffset">Column offset</param>
        /// <param name="rowOffset">Row offset</param>
        /// <param name="value">value to set the cell to</param>
        void SetCellValue(int columnOffset, int rowOffset, string value);

        /// <summary>
        /// To the data table.
        /// </summary>
        /// <returns>The data table.</returns>
        DataTable ToDataTable();

        /// <summary>
        /// To the data table.
        /// </summary>
        /// <param name="includesColumnHeaders">
        /// if set to <c>true</c> [includes column headers].
        /// </param>
        /// <returns>The data table.</returns>
        DataTable ToDataTable(bool includesColumnHeaders);

        /// <summary>
        /// Returns a <see cref="string"/> that represents the current <see cref="ICellRange"/> object.
        /// </summary>
        /// <returns>
        /// A <see cref="string"/> that represents the current <see cref="ICellRange"/> object.
        /// </returns>
        string ToString();
    }
}
