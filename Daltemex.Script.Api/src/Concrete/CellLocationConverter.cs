using System;
using System.Text.RegularExpressions;

namespace Daltemex.Script.Api.Concrete
{
    /// <summary>
    /// Converts cell name and cell coordinatas based on the 
    /// Excel naming convention.  A cell name is defined as a 
    /// column header name followed by a row number, i.e. A1, 
    /// with column AA is preceeded by column Z.
    /// </summary>
    public class CellLocationConverter : ICellLocationConverter
    {
        #region Public Methods ...

        /// <summary>
        /// Converts a column number to a column name.
        /// </summary>
        public string ToColumnName(int columnNumber)
        {
            // This limit is tighter than the 702 that the two-letter conversion below supports.
            if (columnNumber < 1 || columnNumber > 199)
            {
                throw new ArgumentOutOfRangeException("columnNumber");
            }

            return NumberToColumnHeaderLetters(columnNumber);
        }

        /// <summary>
        /// Converts a column name to a column number.
        /// </summary>
        public int ToColumnNumber(string columnName)
        {
            return ColumnHeaderLettersToNumber(columnName);
        }

        /// <summary>
        /// Composes the cell's address from a column number and row number.
        /// </summary>
        public string ToCellName(int columnNumber, int rowNumber)
        {
            if (columnNumber < 1 || columnNumber > 199)
            {
                throw new ArgumentOutOfRangeException("columnNumber");
            }
            if (rowNumber < 1 || rowNumber > 999)
            {
                throw new ArgumentOutOfRangeException("rowNumber");
            }

            return this.ToColumnName(columnNumber) + rowNumber;
        }

        /// <summary>
        /// Converts a cell name to a <see cref="ICellLocation"/>.
        /// </summary>
        public ICellLocation ToCellLocation(string cellName)
        {
            // The pattern is anchored and case-sensitive, so "xAB12y" and "ab12"
            // fail; the row is not range-checked, so "A0" yields row 0.
            if (!Regex.IsMatch(cellName, "^(?<Column>[A-Z]{1,2})(?<Row>\\d{1,3})$"))
            {
                throw new ArgumentException("The cellName '" + cellName + "' is invalid.");
            }

            var match = Regex.Match(cellName, "^(?<Column>[A-Z]{1,2})(?<Row>\\d{1,3})$");
            string column = match.Groups["Column"].Value;
            int columnNumber = this.ToColumnNumber(column);
            int row = int.Parse(match.Groups["Row"].Value);

            return new CellLocation(columnNumber, row);
        }

        #endregion

        #region Private Methods ...

        /// <summary>
        /// Converts a letter to its corresponding numerical value 
        /// within the grid header.  A B C ... Z
        /// </summary>
        private static int ColumnHeaderLetterToNumber(char letter)
        {
            // 'A' is 65, so 'A' gives 1 and 'Z' gives 26; lower-case letters are converted to
            // upper case before this is called.
            return letter - 64;
        }

        /// <summary>
        /// Converts a letters to its corresponding numerical value 
        /// within the grid header.  AA AB AC ... BA BB BC ... DZ
        /// </summary>
        private static int ColumnHeaderLettersToNumber(string letters)
        {
            letters = letters.ToUpper().Trim();
            if (!Regex.IsMatch(letters, "^[A-Z]{1,2}$"))
            {
                throw new ArgumentException(
                    "The letters argument can only contain one or two letters");
            }

            char[] lettersArray = letters.ToCharArray();
            if (lettersArray.Length == 2)    // There are two letters.
            {
                int total = 0;

                // "AB" gives 1*26 + 2 = 28, and "ZZ" gives 702.
                total += ColumnHeaderLetterToNumber(lettersArray[0]) * 26;
                total += ColumnHeaderLetterToNumber(lettersArray[1]);
                return total;
            }
            else
            {
                return ColumnHeaderLetterToNumber(lettersArray[0]);
            }
        }

        /// <summary>
        /// Converts a number to the equivalent letter of the 
        /// grid header.
        /// </summary>
        private static char NumberToColumnHeaderLetter(int number)
        {
            if (number < 1 || number > 26)
            {
                throw new ArgumentException("The number must be between 1 and 26");
            }

            return (char)(number + 64);
        }

        /// <summary>
        /// Converts a number to the equivalent letters of the 
        /// grid header.
        /// </summary>
        private static string NumberToColumnHeaderLetters(int number)
        {
            if (number < 1 || number > 702)
            {
                throw new ArgumentException("The number must be between 1 and 702");
            }

            string letters = string.Empty;
            // For 28: first = 27/26 = 1 ('A'), second = 28 - 26 = 2 ('B'), giving "AB"; for 26,
            // first is 0 and the result is just "Z".
            int first = (number - 1) / 26;
            if (first != 0)
            {
                letters += NumberToColumnHeaderLetter(first);
            }

            int second = number - (first * 26);
            letters += NumberToColumnHeaderLetter(second);
            return letters;
        }

        #endregion
    }
}
