using System.Collections.Generic;
using Daltemex.QuickLink.DataPipe.Model;

namespace Daltemex.QuickLink.DataPipe
{
    /// <summary>
    /// Cells can be addressed either by A2 notation or by sheet index, row and column, and both
    /// forms should reach the same cell.
    /// </summary>
    public interface IDataPipeClient
    {
        /// <summary>
        /// Gets a value from a specific cell in the Data Pipe
        /// </summary>
        /// <param name="cellLocation">A2 notation</param>
        string GetCellValue(string cellLocation);
        string GetCellValue(int sheetIndex, int rowNumber, int columnNumber);

        /// <summary>
        /// Updates a cell with a value
        /// </summary>
        /// <param name="cellLocation">A2 notation</param>
        /// <param name="value">value to be written into to the cell</param>
        bool UpdateCell(string cellLocation, string value);
        /// <summary>
        /// The returned flag tells whether the write succeeded.
        /// </summary>
        bool UpdateCell(int sheetIndex, int rowNumber, int columnNumber, string value);

        string[] GetSheetNameCollection();
        string GetSheetNameBySheetIndex(int sheetIndex);

        /// <summary>
        /// Returns every cell of the sheet at the given index.
        /// </summary>
        IEnumerable<DataPipeCell> GetSheetCells(int sheetIndex);

        bool IsDataPipeConnected { get; }
    }
}
