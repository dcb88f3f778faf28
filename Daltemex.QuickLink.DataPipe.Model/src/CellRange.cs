using System;
using System.Globalization;
using System.Linq;

namespace Daltemex.QuickLink.DataPipe.Model
{
    /// <summary>
    /// A rectangular span from Start to End. A single cell has Start and End at the same position.
    /// </summary>
    public class CellRange
    {
        /// <summary>
        /// The placeholders are {0}=sheet name, {1}=column letters, {2}=row number.
        /// </summary>
        private const string UserInterfaceFormat = "{0}!{1}{2}";
        private const string UserInterfaceSecondRangeFormat = ":{0}{1}";
        /// <summary>
        /// Same placeholder order as DataPipeCell: {0}=sheet, {1}=column, {2}=row.
        /// </summary>
        private const string DataPipeFormat = "S{0}R{2}C{1}";

        public DataPipeCell Start { get; set; }
        public DataPipeCell End { get; set; }

        /// <summary>
        /// Constructor for a range of cells in column and row format
        /// </summary>
        /// <param name="startColumn">Number representing the starting column</param>
        /// <param name="startRow">Number representing the starting row</param>
        /// <param name="endColumn">Number representing the ending column</param>
        /// <param name="endRow">Number representing the ending row</param>
        /// <param name="sheet">Number representing the sheet for all cells</param>
        public CellRange(int startColumn, int startRow, int endColumn, int endRow, int sheet)
        {
            // Both cells start at 1,1,1 and are then overwritten. Both always get the same sheet.
            Start = new DataPipeCell();
            End = new DataPipeCell();

            Start.Column = startColumn;
            Start.Row = startRow;
            Start.Sheet = sheet;

            End.Column = endColumn;
            End.Row = endRow;
            End.Sheet = sheet;
        }

        /// <summary>
        /// Constructor for a single cell in column and row format
        /// </summary>
        /// <param name="column">Number representing the column</param>
        /// <param name="row">Number representing the row</param>
        /// <param name="sheet">Number representing the sheet for all cells</param>
        public CellRange(int column, int row, int sheet)
        {
            Start = new DataPipeCell();
            End = new DataPipeCell();

            Start.Column = column;
            Start.Row = row;
            Start.Sheet = sheet;

            End.Column = column;
            End.Row = row;
            End.Sheet = sheet;
        }

        /// <summary>
        /// Constructor for a range of cells in UserInterface format (using sheet name and A1 column name + number format)
        /// </summary>
        /// <param name="range">String representing the range of cells in the UserInterface format (for example, Sheet1!A1:B1 or Sheet1!A2)</param>
        public CellRange(string range)
        {
            if (string.IsNullOrEmpty(range)) throw new ArgumentNullException("range");

            // A colon at position 0 does not count as a separator, so that string goes down the
            // single-cell path.
            if (range.IndexOf(':') > 0)
            {
                string startCellLocation = range.Substring(0, range.IndexOf(':'));
                // The end cell has no sheet prefix of its own, so the start's "Sheet!" text is
                // copied onto it. For example, "Sheet1!A1:B2" gives "Sheet1!A1" and "Sheet1!B2".
                string endCellLocation = range.Substring(0, range.IndexOf('!') + 1) + range.Substring(range.IndexOf(':') + 1);

                Start = new DataPipeCell(startCellLocation, CellLocationType.UserInterfaceCellLocation);
                End = new DataPipeCell(endCellLocation, CellLocationType.UserInterfaceCellLocation);

            }
            else
            {
                Start = new DataPipeCell(range, CellLocationType.UserInterfaceCellLocation);
                // Start and End are the same instance here, so changing one changes the other.
                End = Start;
            }
        }

        /// <summary>
        /// Returns a string representing the range in the UserInterface format, using the sheet name and A1 column name + number format
        /// (for example, Sheet1!A1:B1 or Sheet1!A2)
        /// </summary>
        /// <param name="extended">True if the final result should include the ":A1" token in a single cell range</param>
        /// <param name="sheetName">String representing the sheet name</param>
        public string GetUserInterfaceRange(bool extended, string sheetName)
        {
            // The sheet name is passed in rather than taken from the cells, because the cells hold
            // only a sheet number.
            string result = string.Format(CultureInfo.InvariantCulture, UserInterfaceFormat, sheetName, Start.NumberToColumn(Start.Column), Start.Row);

            // Only row and column are compared to decide single-cell output; the sheet is not
            // compared.
            if (Start.Row == End.Row && Start.Column == End.Column)
            {
                // The extended form writes a single cell as "Sheet1!A2:A2".
                if (extended) result += string.Format(CultureInfo.InvariantCulture, UserInterfaceSecondRangeFormat, Start.NumberToColumn(Start.Column), Start.Row);
            }
            else
                result += string.Format(CultureInfo.InvariantCulture, UserInterfaceSecondRangeFormat, End.NumberToColumn(End.Column), End.Row);

            return result;

        }

        /// <summary>
        /// Returns a string representing the range in the DataPipe format, built from sheet, row and column
        /// </summary>
        /// <param name="extended">True if the final result should repeat the start cell in a single cell range</param>
        public string GetDataPipeRange(bool extended)
        {
            string result = string.Format(CultureInfo.InvariantCulture, DataPipeFormat, Start.Sheet, Start.Column, Start.Row);

            // Same single-cell test as GetUserInterfaceRange: the sheet is not compared.
            if (Start.Row == End.Row && Start.Column == End.Column)
            {
                if (extended) result += string.Format(CultureInfo.InvariantCulture, DataPipeFormat, Start.Sheet, Start.Column, Start.Row);
            }
            else
                result += string.Format(CultureInfo.InvariantCulture, DataPipeFormat, End.Sheet, End.Column, End.Row);

            return result;

        }
    }
}
