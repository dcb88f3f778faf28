namespace Daltemex.Script.Api
{
    /// <summary>
    /// The <see cref="ICellLocationConverter"/> interface provides a generic interface 
    /// to support converting between column numbers and Excel column names.
    /// </summary>
    public interface ICellLocationConverter
    {
        /// <summary>
        ///  Converts a column number to an equivalent corresponding Excel column name.
        /// </summary>
        /// <param name="columnNumber">Column number to convert</param>
        /// <returns>Equivalent corresponding Excel column name</returns>
        string ToColumnName(int columnNumber);

        /// <summary>
        /// Converts a column name to an equivalent corresponding column number.
        /// </summary>
        /// <param name="columnName">Column name to convert</param>
        /// <returns>Column number equivalent to columnName</returns>
        int ToColumnNumber(string columnName);

        /// <summary>
        /// Converts a cell location from a column number and
        /// row number into a standard Excel cell name.
        /// '1.1' to 'A1' for example
        /// </summary>
        /// <param name="columnNumber">Column number to convert [1 - 199]</param>
        /// <param name="rowNumber">Row number to convert [1- 999]</param>
        /// <returns>Equivalent Excel cell with header coordinates</returns>
        string ToCellName(int columnNumber, int rowNumber);

        /// <summary>
        /// Converts a header using an Excel cell convention
        /// like A1 to a coordinates in the form 1.1.
        /// </summary>
        /// <returns>Returns new instance of an ICellLocation object</returns>
        /// <param name="cellName">Excel cell identifier name column with header coordinates</param>
        ICellLocation ToCellLocation(string cellName);
    }
}
