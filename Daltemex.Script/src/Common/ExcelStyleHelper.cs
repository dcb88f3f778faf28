/*
 * Converts between spreadsheet column letters and 1-based column numbers, and between "A1"-style
 * cell references and CellLocation values. Columns span one or two letters, A to Z and then AA to
 * ZZ, which is numbers 1 to 702. Building a reference also limits the row to 1 to 999, while
 * parsing a reference only requires the row to be digits.
 */
using System;
using System.Text.RegularExpressions;
using Daltemex.BackboneShared;

namespace Daltemex.Script.Common
{
    /// <summary>
    /// All funtionality in this class should be moved to other places - particularly the ICellLocationConverter interface
    /// </summary>
    [Obsolete("All funtionality in this class should be moved to other places - particularly the ICellLocationConverter interface")]
    public static class ExcelStyleHelper
    {
        #region GetColumnReferenceFromNumber
        /// <summary>
        /// 'A' gives 1 and 'Z' gives 26; the character is not checked here, so other characters
        /// give values outside that range.
        /// </summary>
        public static int ColumnHeaderLetterToNumber(char letter)
        {
            return letter - 64;
        }

        public static int ColumnHeaderLettersToNumber(string letters)
        {
            letters = letters.ToUpper().Trim();

            if (!Regex.IsMatch(letters, "^[A-Z]{1,2}$"))
            {
                throw new ArgumentException("The letters argument can only contain one or two letters");
            }

            var chars = letters.ToCharArray();
            var column = 0;

            // Two letters work as base 26 with no zero digit: "AB" is 1*26+2 = 28, and "ZZ" is
            // 26*26+26 = 702, the largest value.
            if (chars.Length == 2)
            {
                column += ColumnHeaderLetterToNumber(chars[0]) * 26;
                column += ColumnHeaderLetterToNumber(chars[1]);
                return column;
            }

            return ColumnHeaderLetterToNumber(chars[0]);
        }

        public static char NumberToColumnHeaderLetter(int number)
        {
            if (number < 1 || number > 26)
            {
                throw new ArgumentException("The number must be between 1 and 26");
            }

            return (char)(number + 64);
        }

        public static string NumberToColumnHeaderLetters(int number)
        {
            if (number < 1 || number > 702)
            {
                throw new ArgumentException("The number must be between 1 and 702");
            }

            var letters = string.Empty;

            // Subtracting 1 keeps multiples of 26 as one letter. 26 gives first 0, so "Z". 27
            // gives first 1 and second 1, so "AA". 702 gives first 26 and second 26, so "ZZ".
            var first = (number - 1) / 26;

            if (first != 0)
            {
                letters += NumberToColumnHeaderLetter(first).ToString();
            }

            var second = number - (first * 26);

            letters += NumberToColumnHeaderLetter(second).ToString();

            return letters;
        }
        #endregion

        #region GetCellReference

        /// <summary>
        /// Only upper-case letters match. The row has no length limit in the pattern, so a row too
        /// long for an int makes int.Parse throw OverflowException, and a row of 0 is accepted.
        /// </summary>
        public static CellLocation GetCellLocation(string cellReference)
        {
            var m = Regex.Match(cellReference, "^(?<Column>[A-Z]{1,2})(?<Row>[0-9]+)$");

            if (m.Length == 0)
            {
                throw new ArgumentException("Invalid cell reference");
            }
            
            int row = int.Parse(m.Groups["Row"].Value);
            int col = ColumnHeaderLettersToNumber(m.Groups["Column"].Value);
                
            return new CellLocation(row, col);
        }

        public static string GetCellReference(CellLocation location)
        {
            return GetCellReference(location.Column, location.Row);
        }

        /// <summary>
        /// Takes the column first and the row second, matching the letters-then-digits order of the
        /// result; for example, (28, 5) gives "AB5".
        /// </summary>
        public static string GetCellReference(int column, int row)
        {
            if (column < 1 || column > 702)
            {
                throw new ArgumentException("Column must be between 1 and 702");
            }

            if (row < 1 || row > 999)
            {
                throw new ArgumentException("Row must be between 1 and 999");
            }

            var cellReferenceRow = string.Empty;

            cellReferenceRow += NumberToColumnHeaderLetters(column);
            cellReferenceRow += row.ToString();

            return cellReferenceRow;
        }

        #endregion
    }
}
