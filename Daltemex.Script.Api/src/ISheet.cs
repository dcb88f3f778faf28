namespace Daltemex.Script.Api
{
    using Daltemex.Script.Api.Concrete;

    /// <summary>
    /// The <see cref="ISheet"/> interface provides a generic interface for accessing
    /// and writing to table data.
    /// </summary>
    public interface ISheet
    {
        /// <summary>
        /// Gets the name of the selected Excel sheet
        /// </summary>
        string Name
        {
            get;
        }

        /// <summary>
        /// Gets the path to the Excel file containing the needed sheet
        /// </summary>
        string FullPath
        {
            get;
        }

        /// <summary>
        /// Gets the index of the selected Excel sheet within the Excel file
        /// </summary>
        int Index
        {
            get;
        }

        /// <summary>
        ///  Gets the cell at the specified columnNumber and rowNumber
        /// </summary>
        /// <param name="columnNumber">Column to be accessed [1-199]</param>
        /// <param name="rowNumber">Row to be accessed [1-999]</param>
        /// <returns>The Excel cell at the requested address</returns>
        ICell this[int columnNumber, int rowNumber]
        {
            // This throws ArgumentOutOfRangeException when the column is outside 1 to 199 or the
            // row is outside 1 to 999.
            get;
        }

        /// <summary>
        /// Gets the cell at the specified columnName and rowNumber
        /// </summary>
        /// <param name="columnName">Column name (A-ET) to be accessed</param>
        /// <param name="rowNumber">Row to be accessed sent as an int">-</param>
        /// <returns>The Excel cell at the requested address</returns>
        ICell this[string columnName, int rowNumber]
        {
            // The column name is converted to a number, so it is bound by the same 1 to 199 limit.
            get;
        }

        /// <summary>
        /// Gets the cell at the specified cellName.
        /// </summary>
        /// <param name="name">The cell name (E.G. "A1").</param>
        /// <returns>The cell at the specified cellName.</returns>
        ICell this[string name]
        {
            // A name that is malformed or out of range throws ArgumentException.
            get;
        }

        /// <summary>
        /// Gets a range of cells within the sheet.
        /// </summary>
        /// <param name="anchorCell">
        /// The anchor cell. The anchor cell is 
        /// the cell used to determine where the range
        /// of cells starts.
        /// </param>
        /// <param name="lastCell">
        /// The last cell.
        /// The lastCell is the cell in the last 
        /// column in the row in this range.
        /// </param>
        /// <returns>
        /// The cell range.
        /// </returns>
        ICellRange GetCellRange(string anchorCell, string lastCell);        
    }
}
