/*
 * Addresses one cell of a sheet, row and column grid, and converts it to and from text locators
 * such as S1R2C3, T1R2C3 (high priority) or [S1]R2C3. The struct holds three coordinates, a
 * priority flag and a cached text form. Setters that change the text refresh the cache, while the
 * constructors leave it empty for ToString to fill on first use. BreakUpLocator runs the static
 * Locator and Check methods in order: letters present, letters in order, brackets stripped, then
 * sheet, row and column parsed and range-checked. Equality, hashing and ordering use only the
 * coordinates, never the priority flag.
 */
using System;
namespace Daltemex.Communication.DataPipe
{
	[Serializable]
	public struct DataPipeCell : IComparable<DataPipeCell>
	{
		private bool _highPriority;
		private int sheet;
		private int row;
		private int column;
		/// <summary>
		/// Cache of the unbracketed text form; empty or null means ToString must rebuild it.
		/// </summary>
		private string dataPipeString;
		/// <summary>
		/// Built through FromSRC, so the zero row and column skip the setter range checks; its
		/// cache is null and HighPriority is false.
		/// </summary>
		public static DataPipeCell Empty = DataPipeCell.FromSRC(0, 0, 0);

		/// <summary>
		/// CheckSheetNumber accepts stored sheets 0 to 19; rows 1 to 999 and columns 1 to 199 bound
		/// both the setters and the Check methods.
		/// </summary>
		private const int MAX_SHEET_COUNT = 19;
		private const int MIN_SHEET_COUNT = 0;
		private const int MAX_COLUMN_COUNT = 199;
		private const int MIN_COLUMN_COUNT = 1;
		private const int MAX_ROW_COUNT = 999;
		private const int MIN_ROW_COUNT = 1;

        /// <summary>
        /// Neither constructor validates its arguments, and both leave the cache empty so that
        /// ToString builds the text lazily.
        /// </summary>
        public DataPipeCell(int sheet, int row, int column)
        {
            this.sheet = sheet;
            this.column = column;
            this.row = row;
            this._highPriority = false;
            this.dataPipeString = string.Empty;
        }

		public DataPipeCell(int sheet, int row, int column, bool hiPriority)
		{
			this.sheet = sheet;
			this.column = column;
			this.row = row;
			this._highPriority = hiPriority;
			this.dataPipeString = string.Empty;
		}

        public bool HighPriority
        {
            get
            {
                return this._highPriority;
            }
            set
            {
                this._highPriority = value;
                // The flag decides the S or T prefix of the text, so the cache is rebuilt.
                this.dataPipeString = this.AsString();
            }
        }

        public int Sheet
        {
            get
            {
                return this.sheet;
            }
            set
            {
                // Unlike Row and Column, the sheet is stored without a range check.
                this.sheet = value;
                this.dataPipeString = this.AsString();
            }
        }

        public int Row
        {
            get
            {
                return this.row;
            }
            set
            {
                this.row = value;
                // Accepts 1 to 999; 0 or 1000 throws InvalidCellException.
                if (this.row > MAX_ROW_COUNT || this.row < 1)
                {
                    throw new InvalidCellException("Invalid Row Value: " + this.row);
                }
                this.dataPipeString = this.AsString();
            }
        }

        public int Column
        {
            get
            {
                return this.column;
            }
            set
            {
                this.column = value;
                // Accepts 1 to 199; 0 or 200 throws InvalidCellException.
                if (this.column > MAX_COLUMN_COUNT || this.column < 1)
                {
                    throw new InvalidCellException("Invalid Column Value: " + this.column);
                }
                this.dataPipeString = this.AsString();
            }
        }

        /// <summary>
        /// Case-sensitive test for S, R and C anywhere in the string; a high-priority text such as
        /// T1R2C3 has no S and fails here.
        /// </summary>
        public static bool LocatorContainsSRC(string Locator)
        {
            if (Locator.IndexOf("S", 0, Locator.Length) == -1)
            {
                return false;
            }
            if (Locator.IndexOf("R", 0, Locator.Length) == -1)
            {
                return false;
            }
            if (Locator.IndexOf("C", 0, Locator.Length) == -1)
            {
                return false;
            }
            return true;
        }

		public static bool LocatorHasCorrectOrder(string Locator)
		{
			// Compares first occurrences: in [S1]R2C3, S is at 1, R at 4 and C at 6, so the order
			// holds; R2S1C3 fails.
			int positionOfS = Locator.IndexOf("S", 0, Locator.Length);
			int positionOfR = Locator.IndexOf("R", 0, Locator.Length);
			int positionOfC = Locator.IndexOf("C", 0, Locator.Length);
			if (positionOfS == -1 || positionOfR == -1 || positionOfC == -1)
			{
				return false;
			}
			if (positionOfR <= positionOfS)
			{
				return false;
			}
			if (positionOfC <= positionOfR)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Removes every [ and ], turning [S1]R2C3 into S1R2C3; all other characters are kept.
		/// </summary>
		public static string StripOutLocatorBrackets(string Locator)
		{
			string empty = string.Empty;
			foreach (char c in Locator)
			{
				if (c.ToString() != "[" && c.ToString() != "]")
				{
					empty += c.ToString();
				}
			}
			return empty;
		}

        /// <summary>
        /// Expects S at index 0 and reads up to the first R. S1R2C3 yields 1, stored as sheet 0
        /// after the subtraction, and returns 0. S0 or non-numeric text returns -1, and S21 (stored
        /// as 20, above 19) returns 1. Parse, by contrast, keeps the sheet as written.
        /// </summary>
        public static int CheckSheetNumber(string Locator, out int SheetNum)
        {
            SheetNum = -1;
            int index = Locator.IndexOf("R", 0, Locator.Length);
            string s = Locator.Substring(1, index - 1);
            try
            {
                if (!int.TryParse(s, out SheetNum))
                {
                    return -1;
                }
                SheetNum -= 1;
            }
            catch
            {
                SheetNum = -1;
            }
            if (SheetNum < 0)
            {
                return -1;
            }
            if (SheetNum >= 0 && SheetNum <= MAX_SHEET_COUNT)
            {
                return 0;
            }
            return SheetNum > MAX_SHEET_COUNT ? 1 : -1;
        }

        public static int CheckRowNumber(string Locator, out int RowNum)
        {
            RowNum = -1;
            int positionOfR = Locator.IndexOf("R", 0, Locator.Length);
            int positionOfC = Locator.IndexOf("C", 0, Locator.Length);
            // Parses the text between the first R and the first C: S1R2C3 gives 2 and returns 0;
            // R1000 returns 1; R0 or a non-numeric row returns -1.
            if (!int.TryParse(Locator.Substring(positionOfR + 1, positionOfC - positionOfR - 1), out RowNum))
            {
                return -1;
            }
            if (RowNum < 1)
            {
                return -1;
            }
            if (RowNum >= 1 && RowNum <= MAX_ROW_COUNT)
            {
                return 0;
            }
            return RowNum > MAX_ROW_COUNT ? 1 : -1;
        }

		public static int CheckColumnNumber(string Locator, out int ColumnNum)
		{
			ColumnNum = -1;
			int index = Locator.IndexOf("C", 0, Locator.Length);
			// Everything after the first C must be the number: C199 returns 0, C200 returns 1, and
			// C0 or C3x returns -1.
			if (!int.TryParse(Locator.Substring(index + 1), out ColumnNum))
			{
				return -1;
			}
			if (ColumnNum < 1)
			{
				return -1;
			}
			if (ColumnNum >= 1 && ColumnNum <= MAX_COLUMN_COUNT)
			{
				return 0;
			}
			return ColumnNum > MAX_COLUMN_COUNT ? 1 : -1;
		}

        /// <summary>
        /// Order matters here. The presence and order checks run on the raw string, and the
        /// brackets are stripped before CheckSheetNumber, which relies on S sitting at index 0. The
        /// first failing step returns false, leaving later outputs at -1 and the failing one at
        /// whatever it parsed, so the outputs are meaningful only when true is returned.
        /// </summary>
        public static bool BreakUpLocator(string Locator, out int SheetNum, out int RowNum, out int ColumnNum)
        {
            SheetNum = -1;
            RowNum = -1;
            ColumnNum = -1;
            if (!DataPipeCell.LocatorContainsSRC(Locator))
            {
                return false;
            }
            if (!DataPipeCell.LocatorHasCorrectOrder(Locator))
            {
                return false;
            }
            Locator = DataPipeCell.StripOutLocatorBrackets(Locator);
            if (DataPipeCell.CheckSheetNumber(Locator, out SheetNum) != 0)
            {
                return false;
            }
            if (DataPipeCell.CheckRowNumber(Locator, out RowNum) != 0)
            {
                return false;
            }
            return DataPipeCell.CheckColumnNumber(Locator, out ColumnNum) == 0;
        }

		public static bool IsValidAnchor(string Anchor)
		{
			int SheetNum = -1;
			int RowNum = -1;
			int ColumnNum = -1;
			// Runs the full BreakUpLocator chain and discards the parsed numbers.
			return DataPipeCell.BreakUpLocator(Anchor, out SheetNum, out RowNum, out ColumnNum);
		}

        /// <summary>
        /// Equality ignores HighPriority, so S1R2C3 == T1R2C3 is true.
        /// </summary>
        public static bool operator !=(DataPipeCell leftCell, DataPipeCell rightCell)
        {
            return !leftCell.Equals(rightCell);
        }

        public static bool operator ==(DataPipeCell leftCell, DataPipeCell rightCell)
        {
            return leftCell.Equals(rightCell);
        }

        public static DataPipeCell operator +(DataPipeCell leftCell, int rightInteger)
        {
            // Moves the row down, capped at 999: row 998 + 5 gives 999. The result comes from the
            // constructor, so HighPriority resets to false.
            int row = Math.Min(leftCell.row + rightInteger, MAX_ROW_COUNT);
            return new DataPipeCell(leftCell.sheet, row, leftCell.column);
        }

        public static DataPipeCell operator -(DataPipeCell leftCell, int rightInteger)
        {
            // Moves the row up, floored at 1: row 3 - 5 gives 1. HighPriority also resets.
            int row = Math.Max(leftCell.row - rightInteger, MIN_ROW_COUNT);
            return new DataPipeCell(leftCell.sheet, row, leftCell.column);
        }

		public override int GetHashCode()
		{
			// On a little-endian machine this packs the column into the low 16 bits, the low byte
			// of the row into bits 16 to 23 and the low byte of the sheet into the top byte: sheet
			// 1, row 2, column 3 gives 0x01020003. Rows 44 and 300 share a low byte and can hash
			// alike, which CompareTo and DataPipeComparer settle by row.
			byte[] bytes = BitConverter.GetBytes((ushort)column);
			return BitConverter.ToInt32(new byte[] { bytes[0], bytes[1], (byte)row, (byte)sheet }, 0);
		}

		public override string ToString()
		{
			// Fills the cache on first use; because this is a struct, the cache is written to this
			// copy only.
			if (string.IsNullOrEmpty(this.dataPipeString))
			{
				this.dataPipeString = AsString();
			}
			return this.dataPipeString;
		}

		private string AsString()
		{
			// No brackets: sheet 1, row 2, column 3 gives S1R2C3, or T1R2C3 when high priority.
			return (this._highPriority ? "T" : "S") + this.sheet + "R" + this.row + "C" + this.column;
		}

        public string ToStringWithBrackets()
        {
            // Bracketed form [S1]R2C3 or [T1]R2C3; this form is not cached.
            return this._highPriority ? string.Format("[T{0}]R{1}C{2}", this.sheet, this.row, this.column) : string.Format("[S{0}]R{1}C{2}", this.sheet, this.row, this.column);
        }

		public override bool Equals(object obj)
		{
			// Matches only a boxed DataPipeCell; the cache and priority flag take no part, in line
			// with GetHashCode.
			if (obj.GetType() != typeof(DataPipeCell))
			{
				return false;
			}
			DataPipeCell dataPipeCell = (DataPipeCell)obj;
			return dataPipeCell.sheet == this.sheet && dataPipeCell.row == this.row && dataPipeCell.column == this.column;
		}

        public static DataPipeCell Parse(string data)
        {
            // Strips brackets, turns every T into S, and splits on the three letters with empty
            // parts removed, so [T1]R2C3 gives 1, 2, 3. No range checks run, the sheet is not
            // shifted by one, and the priority flag is lost. Fewer than three parts or non-numeric
            // text throws.
            string[] numbers = data.Replace("[", "").Replace("]", "").Replace('T', 'S').Split(new string[3]
            {
                "S",
                "R",
                "C"
            }, StringSplitOptions.RemoveEmptyEntries);
            return new DataPipeCell()
            {
                sheet = Convert.ToInt32(numbers[0]),
                row = Convert.ToInt32(numbers[1]),
                column = Convert.ToInt32(numbers[2])
            };
        }

		private static DataPipeCell FromSRC(int sheet, int row, int column)
		{
			// Sets the fields directly, bypassing setter validation, so out-of-range coordinates
			// such as zeros are kept.
			return new DataPipeCell()
			{
				sheet = sheet,
				row = row,
				column = column
			};
		}

		/// <summary>
		/// Result follows the hash, so it is reversed: a cell with a larger hash sorts first. Cells
		/// whose hashes are equal are then ordered by row, in the same reversed direction.
		/// </summary>
		public int CompareTo(DataPipeCell other)
		{
			// Clamps the hash difference to -1..1: this hash 10 against the other's 20 gives 1, so
			// this cell sorts after the other.
			int result = Math.Min(1, Math.Max(-1, other.GetHashCode() - this.GetHashCode()));
			// Equal hashes fall back to rows, reversed: this row 44 against the other's row 300
			// gives 1.
			return result != 0 ? result : other.row.CompareTo(this.row);
		}
    }
}
