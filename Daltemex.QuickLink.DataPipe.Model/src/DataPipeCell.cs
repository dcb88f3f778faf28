/*
 * Maps between numeric sheet, row and column coordinates and the two text notations chosen by
 * CellLocationType, "Name!A1" and "S1R1C1". The string constructor picks a regex by notation and
 * fills the coordinates, while TryParse only reports which notation a string matches.
 * ColumnToNumber and NumberToColumn convert letter columns to 1-based numbers and back, and
 * ToString writes a cell in either notation.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Daltemex.QuickLink.DataPipe.Model
{
    public class DataPipeCell
    {
        public int Sheet { get; set; }
        public int Column { get; set; }
        public int Row { get; set; }
        public string Value { get; set; }

        /// <summary>
        /// Defaults every coordinate to 1, the first sheet, row and column.
        /// </summary>
        public DataPipeCell()
        {
            Sheet = 1;
            Column = 1;
            Row = 1;
        }

        public DataPipeCell(string location, CellLocationType locationType)
        {
            if (string.IsNullOrEmpty(location)) throw new ArgumentNullException("location");

            if (!string.IsNullOrEmpty(location))
            {
                int sheet = 0, column = 0, row = 0;

                // The user-interface pattern takes a column of one or two letters (A to ZZ) and a
                // row of 1 to 999; the other pattern takes a sheet of up to two digits, and a row
                // and column of 1 to 999 each.
                Match match = Regex.Match(location, locationType == CellLocationType.UserInterfaceCellLocation ? UserInterfacePattern : DataPipePattern, RegexOptions.IgnoreCase);

                if ((match.Success == false)) throw new InvalidOperationException("Invalid location format.");

                if (match.Length > 0)
                {
                    // In user-interface notation this group holds a sheet name, so only an
                    // all-digit name parses; "Sheet1!B3" gives Sheet -1, Column 2, Row 3.
                    if (!int.TryParse(match.Groups["SheetIndex"].Value, out sheet)) sheet = -1;

                    int.TryParse(match.Groups["RowNumber"].Value, out row);

                    if (locationType == CellLocationType.UserInterfaceCellLocation)
                        column = ColumnToNumber(match.Groups["ColumnNumber"].Value);
                    else
                        int.TryParse(match.Groups["ColumnNumber"].Value, out column);
                }

                Sheet = sheet;
                Row = row;
                Column = column;
            }
        }

        public DataPipeCell(int sheet, int row, int column, string value = "")
        {
            Sheet = sheet;
            Row = row;
            Column = column;
            Value = value;
        }

        /// <summary>
        /// Tests the "S..R..C.." notation first, then the "Name!A1" one; with no match it returns
        /// false and leaves locationType as DataPipeCellLocation.
        /// </summary>
        public static bool TryParse(string location, out CellLocationType locationType)
        {
            if (string.IsNullOrEmpty(location)) throw new ArgumentNullException("location");

            locationType = CellLocationType.DataPipeCellLocation;

            Match match = Regex.Match(location, DataPipePattern, RegexOptions.IgnoreCase);
            
            if (match.Success)
            {
                locationType = CellLocationType.DataPipeCellLocation;
                return true;
            }

            match = Regex.Match(location, UserInterfacePattern, RegexOptions.IgnoreCase);

            if (match.Success)
            {
                locationType = CellLocationType.UserInterfaceCellLocation;
                return true;
            }

            return false;

        }

        public int ColumnToNumber(string columnName)
        {
            if (string.IsNullOrEmpty(columnName)) throw new ArgumentNullException("columnName");

            columnName = columnName.ToUpperInvariant();

            if (columnName.Take(columnName.Length).Any(c => c < 'A' || c > 'Z')) throw new ArgumentException("Column characters can only be in the range A-Z.", "columnName");

            double column = 0;

            // Reads the letters as bijective base 26 with A=1 and Z=26: "AB" is B (2) plus A (1)
            // times 26, giving 28.
            for (int i = 0; i < columnName.Length; i++) column += ((columnName[columnName.Length - i - 1] - A_INT_VALUE + 1) * Math.Pow(CHARACTER_COUNT, i));

            return (int)column;
        }

        public string NumberToColumn(int column)
        {
            // Only zero is rejected; a negative number skips the loop and returns an empty string.
            if (column == 0) throw new ArgumentOutOfRangeException("column", "Column number must be greater than or equal to 1.");

            StringBuilder columnNameBuilder = new StringBuilder();

            while (column > 0)
            {
                // Shifting to 0-based before each digit lets Z (26) map to remainder 25; for 28
                // the steps give 27 % 26 = 1 ("B"), then 0 % 26 = 0 ("A"), so "AB".
                column -= 1;
                int remainder = column % CHARACTER_COUNT;
                column = column / CHARACTER_COUNT;
                columnNameBuilder.Insert(0, (char)(A_INT_VALUE + (remainder)));
            }

            return columnNameBuilder.ToString();

        }

        public string ToString(CellLocationType formatOption)
        {
            if (formatOption == CellLocationType.DataPipeCellLocation)
                return string.Format(CultureInfo.InvariantCulture, DataPipeFormat, Sheet, Column, Row);

            // The user-interface form has no sheet part; Column 28, Row 4 gives "AB4".
            return string.Format(CultureInfo.InvariantCulture, "{0}{1}", NumberToColumn(Column), Row);
        }

        /// <summary>
        /// Arguments are passed as Sheet, Column, Row but print as sheet, row, column: Sheet 2,
        /// Column 3, Row 5 gives "S2R5C3".
        /// </summary>
        private const string DataPipeFormat = "S{0}R{2}C{1}";
        private const string UserInterfacePattern = @"^(?<SheetIndex>.{1,}?)!(?<ColumnNumber>[A-Z]{1,2})(?<RowNumber>[1-9][0-9]{0,2})$";
        private const string DataPipePattern = @"^S(?<SheetIndex>[0-9]{1,2})R(?<RowNumber>[1-9][0-9]{0,2})C(?<ColumnNumber>[1-9][0-9]{0,2})$";
        private const int A_INT_VALUE = 65;
        private const int CHARACTER_COUNT = 26;
    }
}
