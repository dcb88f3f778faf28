/*
 * Represents a cell position as a row plus a one-based column and converts it to and from text
 * such as "B7". Both constructors pass their input through CheckRowColumn, which clamps it and
 * also fills two shared static lookup tables if they are still empty. TryParse,
 * GetColumnFromString, ToCellString and GetColumnString build the same tables on first use. They
 * then translate between one-based column numbers and letters by shifting by one to the zero-based
 * table key. Equality and hashing depend only on Row and Column.
 */
using System;
using System.Collections.Generic;

namespace Daltemex.BackboneShared
{
    public struct CellLocation
    {
        public CellLocation(int row, int column)
        {
            // A struct constructor must assign every field before it may call an instance method
            // such as CheckRowColumn, so both start at zero and are then overwritten.
            _Row = 0;
            _Column = 0;

            CheckRowColumn(row, column);
        }

        public CellLocation(TelvidorCellItem cell)
        {
            if (cell == null)
            {
                throw new ArgumentNullException("Cell must be defined.");
            }

            _Row = 0;
            _Column = 0;

            CheckRowColumn(cell.Row, cell.Column);
        }

        /// <summary>
        /// Keyed by zero-based column index and filled once for all instances;
        /// BuildColumnStringsCollection adds 200 entries.
        /// </summary>
        private static Dictionary<int, string> ColumnStrings = new Dictionary<int, string>();
        /// <summary>
        /// Reverse of ColumnStrings, looked up ignoring case, so "ab" and "AB" both give key 27.
        /// </summary>
        private static Dictionary<string, int> ColumnStringValues = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private static bool columnStringsInitialized = false;
        public const int MaxColumn = 199;
        public const int MaxRow = 999;

        #region Public members

        private short _Column;
        public int Column
        {
            get => _Column;
            set
            {
                if (_Column != value)
                {
                    _Column = (short)value;
                }
            }
        }

        /// <summary>
        /// Both parts are -1, which IsValid rejects; TryParse hands this back when parsing fails.
        /// </summary>
        public static CellLocation InvalidLocation => new CellLocation(-1, -1);

        /// <summary>
        /// A row or column of 0 still counts as valid; only the -1 that CheckRowColumn stores for
        /// negatives fails.
        /// </summary>
        public bool IsValid => _Row >= 0 && _Column >= 0;

        private short _Row;
        public int Row
        {
            get => _Row;
            set
            {
                if (_Row != value)
                {
                    _Row = (short)value;
                }
            }
        }

        #endregion

        #region Private members

        private void CheckRowColumn(int row, int col)
        {
            // Values above the limits are clamped to them and any negative becomes -1, e.g. (1200,
            // -5) is stored as (999, -1), which IsValid reports as invalid.
            if (row > MaxRow || col > MaxColumn || row < 0 || col < 0)
            {
                if (row > MaxRow)
                {
                    row = MaxRow;
                }
                if (col > MaxColumn)
                {
                    col = MaxColumn;
                }
                if (row < 0)
                {
                    row = -1;
                }
                if (col < 0)
                {
                    col = -1;
                }
            }

            _Row = (short)row;
            _Column = (short)col;

            // The first location constructed fills the static tables if no static method has
            // already done so.
            if (ColumnStrings.Count == 0)
            {
                BuildColumnStringsCollection();
            }
        }

        #endregion

        #region Operators

        /// <summary>
        /// Compares two CellLocation objects. A and B
        /// </summary>
        /// <param name="cell1">First cell to compare</param>
        /// <param name="cell2">Second cell to compare</param>
        /// <returns>True if the locations differ.</returns>
        public static bool operator !=(CellLocation cell1, CellLocation cell2)
        {
            return !(cell1 == cell2);
        }

        /// <summary>
        /// Compares two CellLocation objects. A and B
        /// </summary>
        /// <param name="cell1">First cell to compare</param>
        /// <param name="cell2">Second cell to compare</param>
        /// <returns>True if the location is the same.</returns>
        public static bool operator ==(CellLocation cell1, CellLocation cell2)
        {
            return (cell1.Row == cell2.Row) && (cell1.Column == cell2.Column);
        }

        public override bool Equals(object obj)
        {
            // Only a boxed CellLocation can match; any other type, or null, gives false.
            if (obj is CellLocation)
            {
                CellLocation loc = (CellLocation)obj;
                return this == loc;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Row moves into the upper 16 bits and Column is added, e.g. (7, 2) gives 7 * 65536 +
            // 2 = 458754; within MaxRow and MaxColumn each pair gets its own hash.
            return (Row << 16) + Column;
        }

        #endregion

        #region ToString and Parsing

        public override string ToString()
        {
            // GetColumnString takes the one-based column, so (7, 2) prints "B7"; a column outside
            // 1 to 200 adds no letters, so InvalidLocation prints "-1".
            return GetColumnString(_Column) + _Row.ToString();
        }

        public static bool TryParse(string location, out CellLocation result)
        {
            if (location.StartsWith("["))
            {
                // A leading bracketed prefix such as "[x]" is dropped up to and including the
                // first "]".
                location = location.Substring(location.IndexOf("]", StringComparison.Ordinal) + 1);
            }

            if (!columnStringsInitialized)
            {
                BuildColumnStringsCollection();
            }

            // Stays 0 when no digit exists and also when a digit comes first, so both cases fail
            // below; at least one column letter must precede the row.
            int firstDigitIndex = 0;

            for (int i = 0; i < location.Length; i++)
            {
                if (char.IsNumber(location, i))
                {
                    firstDigitIndex = i;
                    break;
                }
            }

            if (firstDigitIndex > 0 && firstDigitIndex < location.Length)
            {
                string rowString = location.Substring(firstDigitIndex, location.Length - firstDigitIndex);
                // Example: for "B7" the first digit is at index 1, rowString is "7" and the column
                // is 2, so the result is (7, 2).
                int column = GetColumnFromString(location);

                int row;
                // A column of 0 means the letters were not found; a row part with trailing
                // non-digits, such as "B7x", fails Int32.TryParse.
                if (column > 0 && column <= MaxColumn
                    && Int32.TryParse(rowString, out row)
                    && row <= MaxRow)
                {
                    result = new CellLocation(row, column);
                    return true;
                }
            }

            result = InvalidLocation;
            return false;
        }

        public static int GetColumnFromString(string cellString)
        {
            if (string.IsNullOrEmpty(cellString))
            {
                return 0;
            }

            if (!columnStringsInitialized)
            {
                BuildColumnStringsCollection();
            }

            string column = string.Empty;

            if (cellString.Length == 1)
            {
                column = cellString;
            }
            else
            {
                // See if this is a two character collumn (for example - "AA", or "CB", etc.)
                if (cellString[1] >= 'A' && cellString[1] <= 'Z')
                {
                    // Only an uppercase second letter makes a two-letter column, so "AB12" reads
                    // "AB" while "C5" reads "C".
                    column = cellString.Substring(0, 2);
                }
                else
                {
                    column = cellString.Substring(0, 1);
                }
            }

            int colNum;
            if (ColumnStringValues.TryGetValue(column, out colNum))
            {
                // The table is zero-based and the result one-based: "AB" has key 27 and returns
                // 28. Unknown letters return 0.
                colNum += 1;
                return colNum;
            }

            return 0;
        }

        public static string ToCellString(int row, int column)
        {
            if (!columnStringsInitialized)
            {
                BuildColumnStringsCollection();
            }

            // Turns the one-based column into the table key; ToCellString(7, 2) gives "B7", while
            // a column of 0 or above 200 gives "A0".
            --column;
            if (column >= 0 && column < 200)
            {
                return ColumnStrings[column] + row.ToString();
            }

            return "A0";
        }

        public static string GetColumnString(int column)
        {
            if (!columnStringsInitialized)
            {
                BuildColumnStringsCollection();
            }

            // Same shift as ToCellString, but an out-of-range column gives an empty string.
            --column;
            if (column >= 0 && column < 200)
            {
                return ColumnStrings[column];
            }

            return "";
        }

        // builds the column letter lookups, for example 0==A, 1==B, 26==AA, etc
        private static void BuildColumnStringsCollection()
        {
            // The flag is set before the tables are filled. For each index from 26 up, the first
            // letter is at position i / 26 - 1 and the second at i % 26: 52 gives "BA" and 199
            // gives "GR".
            columnStringsInitialized = true;
            for (int i = 0; i < 200; i++)
            {
                if (i < 26)
                {
                    // A - Z
                    ColumnStrings.Add(i, "ABCDEFGHIJKLMNOPQRSTUVWXYZ".Substring((i % 26), 1));
                    ColumnStringValues.Add("ABCDEFGHIJKLMNOPQRSTUVWXYZ".Substring((i % 26), 1), i);
                }
                else
                {
                    // Truncating the decimal quotient equals integer division here, since i is
                    // never negative.
                    int divisor = (int)Math.Truncate(i / 26.0M);
                    string cstr = "ABCDEFGHIJKLMNOPQRSTUVWXYZ"[divisor - 1].ToString() + "ABCDEFGHIJKLMNOPQRSTUVWXYZ"[(i % 26)].ToString();

                    ColumnStrings.Add(i, cstr);
                    ColumnStringValues.Add(cstr, i);
                }
            }
        }

        #endregion
    }
}
