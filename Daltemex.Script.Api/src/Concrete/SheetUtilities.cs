/*
 * Provides rectangular range operations on an ISheet: clearing, copying, moving and swapping cell
 * values. Each can be addressed by numeric column and row, or by cell names that the converter
 * turns into locations before calling the numeric overload. The numeric copy, move and swap
 * methods share one pipeline: validate the six coordinates, derive the destination block from the
 * source size, read the source into a String[column,row] snapshot with SelectRangeArray, then
 * write snapshots back with UpdateRangeArray. Corners may be given in either order, because every
 * range is normalised to its upper-left and lower-right cells before cells are read or cleared.
 */
using System;

namespace Daltemex.Script.Api.Concrete
{
	public class SheetUtilities : ISheetUtilities
	{
		/// <summary>
		/// Each SheetUtilities instance creates its own converter, and only the cell-name overloads
		/// use it.
		/// </summary>
		private readonly ICellLocationConverter _CellLocationConverter = new CellLocationConverter();

		/// <summary>
		/// Sets every cell in the inclusive rectangle to String.Empty. Corners are normalised
		/// first, so (5,7)-(3,2) clears columns 3..5 and rows 2..7. Unlike the copy, move and swap
		/// methods, it does no range checks of its own, so the numbers go straight to the sheet
		/// indexer.
		/// </summary>
		public void ClearRange(ISheet sheet, int startingColumnNumber, int startingRowNumber, int endingColumnNumber, int endingRowNumber)
		{
			CellLocation startingLocation = this.GetUpperLeftCellLocation(startingColumnNumber, startingRowNumber, endingColumnNumber, endingRowNumber);
			CellLocation endingLocation = this.GetLowerRightCellLocation(startingColumnNumber, startingRowNumber, endingColumnNumber, endingRowNumber);

			for (Int32 columnIndex = startingLocation.Column; columnIndex <= endingLocation.Column; columnIndex++)
			{
				for (Int32 rowIndex = startingLocation.Row; rowIndex <= endingLocation.Row; rowIndex++)
				{
					sheet[columnIndex, rowIndex].Value = String.Empty;
				}
			}
		}

		/// <summary>
		/// Cell-name form of ClearRange; both names are converted before any cell is touched, and
		/// the numeric overload does the work.
		/// </summary>
		public void ClearRange(ISheet sheet, String startingCellName, String endingCellName)
		{
			ICellLocation startingLocation = _CellLocationConverter.ToCellLocation(startingCellName);
			ICellLocation endingLocation = _CellLocationConverter.ToCellLocation(endingCellName);

			this.ClearRange(sheet, startingLocation.Column, startingLocation.Row, endingLocation.Column, endingLocation.Row);
		}

		/// <summary>
		/// Copies values so that the cell at the source starting corner lands on the destination
		/// start. The destination ending is the start plus the signed source extent, and the
		/// upper-left of those two cells is the write anchor. Example: source columns 5 to 3 with
		/// destination column 10 give an ending column of 8, so the normalised source (columns
		/// 3..5) is written to columns 8..10.
		/// </summary>
		public void CopyRange(ISheet sourceSheet, Int32 startingSourceColumnNumber, Int32 startingSourceRowNumber, Int32 endingSourceColumnNumber, Int32 endingSourceRowNumber, ISheet destinationSheet, Int32 startingDestinationColumnNumber, Int32 startingDestinationRowNumber)
		{
			// Throws before anything is read or written, so a rejected copy leaves both sheets
			// unchanged.
			this.TestSourceAndDestinationRangeValidity(startingSourceColumnNumber, startingSourceRowNumber, endingSourceColumnNumber, endingSourceRowNumber, startingDestinationColumnNumber, startingDestinationRowNumber);

			CellLocation destinationEndingCellLocation = this.GetDestinationEndingCellLocation(startingSourceColumnNumber, startingSourceRowNumber, endingSourceColumnNumber, endingSourceRowNumber, startingDestinationColumnNumber, startingDestinationRowNumber);
			CellLocation destinationStartingCellLocation = this.GetUpperLeftCellLocation(startingDestinationColumnNumber, startingDestinationRowNumber, destinationEndingCellLocation.Column, destinationEndingCellLocation.Row);

			// Because the source is read into an array first, a copy within one sheet over
			// overlapping ranges still writes the original source values.
			String[,] sourceRange = this.SelectRangeArray(sourceSheet, startingSourceColumnNumber, startingSourceRowNumber, endingSourceColumnNumber, endingSourceRowNumber);
			this.UpdateRangeArray(destinationSheet, destinationStartingCellLocation.Column, destinationStartingCellLocation.Row, sourceRange);
		}

		/// <summary>
		/// Converts the three cell names and passes them to the numeric CopyRange, which does all
		/// validation.
		/// </summary>
		public void CopyRange(ISheet sourceSheet, String startingSourceCellName, String endingSourceCellName, ISheet destinationSheet, String startingDestinationCellName)
		{
			ICellLocation startingSourceLocation = _CellLocationConverter.ToCellLocation(startingSourceCellName);
			ICellLocation endingSourceLocation = _CellLocationConverter.ToCellLocation(endingSourceCellName);
			ICellLocation startingDestinationLocation = _CellLocationConverter.ToCellLocation(startingDestinationCellName);

			this.CopyRange(sourceSheet, startingSourceLocation.Column, startingSourceLocation.Row, endingSourceLocation.Column, endingSourceLocation.Row, destinationSheet, startingDestinationLocation.Column, startingDestinationLocation.Row);
		}

		/// <summary>
		/// Uses the same destination arithmetic as CopyRange, but the source is cleared between
		/// reading and writing.
		/// </summary>
		public void MoveRange(ISheet sourceSheet, Int32 startingSourceColumnNumber, Int32 startingSourceRowNumber, Int32 endingSourceColumnNumber, Int32 endingSourceRowNumber, ISheet destinationSheet, Int32 startingDestinationColumnNumber, Int32 startingDestinationRowNumber)
		{
			this.TestSourceAndDestinationRangeValidity(startingSourceColumnNumber, startingSourceRowNumber, endingSourceColumnNumber, endingSourceRowNumber, startingDestinationColumnNumber, startingDestinationRowNumber);

			CellLocation destinationEndingCellLocation = this.GetDestinationEndingCellLocation(startingSourceColumnNumber, startingSourceRowNumber, endingSourceColumnNumber, endingSourceRowNumber, startingDestinationColumnNumber, startingDestinationRowNumber);
			CellLocation destinationStartingCellLocation = this.GetUpperLeftCellLocation(startingDestinationColumnNumber, startingDestinationRowNumber, destinationEndingCellLocation.Column, destinationEndingCellLocation.Row);

			String[,] sourceRange = this.SelectRangeArray(sourceSheet, startingSourceColumnNumber, startingSourceRowNumber, endingSourceColumnNumber, endingSourceRowNumber);
			// This clear must come after the snapshot and before the write. When source and
			// destination overlap on one sheet, the overlapping cells then end up holding the
			// moved values instead of being emptied.
			this.ClearRange(sourceSheet, startingSourceColumnNumber, startingSourceRowNumber, endingSourceColumnNumber, endingSourceRowNumber);
			this.UpdateRangeArray(destinationSheet, destinationStartingCellLocation.Column, destinationStartingCellLocation.Row, sourceRange);
		}

		/// <summary>
		/// Converts the three cell names and delegates to the numeric MoveRange.
		/// </summary>
		public void MoveRange(ISheet sourceSheet, String startingSourceCellName, String endingSourceCellName, ISheet destinationSheet, String startingDestinationCellName)
		{
			ICellLocation startingSourceLocation = _CellLocationConverter.ToCellLocation(startingSourceCellName);
			ICellLocation endingSourceLocation = _CellLocationConverter.ToCellLocation(endingSourceCellName);
			ICellLocation startingDestinationLocation = _CellLocationConverter.ToCellLocation(startingDestinationCellName);

			this.MoveRange(sourceSheet, startingSourceLocation.Column, startingSourceLocation.Row, endingSourceLocation.Column, endingSourceLocation.Row, destinationSheet, startingDestinationLocation.Column, startingDestinationLocation.Row);
		}

		/// <summary>
		/// Exchanges the contents of two equally sized blocks. Both blocks are read into snapshots
		/// before either is written, so neither write sees the other's new values.
		/// </summary>
		public void SwapRange(ISheet sourceSheet, Int32 startingSourceColumnNumber, Int32 startingSourceRowNumber, Int32 endingSourceColumnNumber, Int32 endingSourceRowNumber, ISheet destinationSheet, Int32 startingDestinationColumnNumber, Int32 startingDestinationRowNumber)
		{
			this.TestSourceAndDestinationRangeValidity(startingSourceColumnNumber, startingSourceRowNumber, endingSourceColumnNumber, endingSourceRowNumber, startingDestinationColumnNumber, startingDestinationRowNumber);

			// The source anchor must be the normalised upper-left corner. SelectRangeArray stores
			// the source normalised, and UpdateRangeArray writes from its anchor rightwards and
			// downwards.
			CellLocation sourceStartingCellLocation = this.GetUpperLeftCellLocation(startingSourceColumnNumber, startingSourceRowNumber, endingSourceColumnNumber, endingSourceRowNumber);
			CellLocation destinationEndingCellLocation = this.GetDestinationEndingCellLocation(startingSourceColumnNumber, startingSourceRowNumber, endingSourceColumnNumber, endingSourceRowNumber, startingDestinationColumnNumber, startingDestinationRowNumber);
			CellLocation destinationStartingCellLocation = this.GetUpperLeftCellLocation(startingDestinationColumnNumber, startingDestinationRowNumber, destinationEndingCellLocation.Column, destinationEndingCellLocation.Row);
			CellLocation destinationLowerRightCellLocation = this.GetLowerRightCellLocation(startingDestinationColumnNumber, startingDestinationRowNumber, destinationEndingCellLocation.Column, destinationEndingCellLocation.Row);

			String[,] sourceRange = this.SelectRangeArray(sourceSheet, startingSourceColumnNumber, startingSourceRowNumber, endingSourceColumnNumber, endingSourceRowNumber);
			String[,] destinationRange = this.SelectRangeArray(destinationSheet, destinationStartingCellLocation.Column, destinationStartingCellLocation.Row, destinationLowerRightCellLocation.Column, destinationLowerRightCellLocation.Row);

			// The destination is written first and the source second. If the two blocks overlap on
			// the same sheet, the overlapping cells therefore keep the old destination values.
			this.UpdateRangeArray(destinationSheet, destinationStartingCellLocation.Column, destinationStartingCellLocation.Row, sourceRange);
			this.UpdateRangeArray(sourceSheet, sourceStartingCellLocation.Column, sourceStartingCellLocation.Row, destinationRange);
		}

		/// <summary>
		/// Converts the three cell names and delegates to the numeric SwapRange.
		/// </summary>
		public void SwapRange(ISheet sourceSheet, String startingSourceCellName, String endingSourceCellName, ISheet destinationSheet, String startingDestinationCellName)
		{
			ICellLocation startingSourceLocation = _CellLocationConverter.ToCellLocation(startingSourceCellName);
			ICellLocation endingSourceLocation = _CellLocationConverter.ToCellLocation(endingSourceCellName);
			ICellLocation startingDestinationLocation = _CellLocationConverter.ToCellLocation(startingDestinationCellName);

			this.SwapRange(sourceSheet, startingSourceLocation.Column, startingSourceLocation.Row, endingSourceLocation.Column, endingSourceLocation.Row, destinationSheet, startingDestinationLocation.Column, startingDestinationLocation.Row);
		}

		/// <summary>
		/// Takes the smaller column and the smaller row independently, so the result can mix
		/// coordinates from different corners: (2,9) and (7,4) give (2,4).
		/// </summary>
		private CellLocation GetUpperLeftCellLocation(Int32 startingColumnNumber, Int32 startingRowNumber, Int32 endingColumnNumber, Int32 endingRowNumber)
		{
			Int32 columnNumber = (startingColumnNumber < endingColumnNumber) ? startingColumnNumber : endingColumnNumber;
			Int32 rowNumber = (startingRowNumber < endingRowNumber) ? startingRowNumber : endingRowNumber;
			return new CellLocation(columnNumber, rowNumber);
		}
		/// <summary>
		/// Counterpart of GetUpperLeftCellLocation that takes the larger of each coordinate: (2,9)
		/// and (7,4) give (7,9).
		/// </summary>
		private CellLocation GetLowerRightCellLocation(Int32 startingColumnNumber, Int32 startingRowNumber, Int32 endingColumnNumber, Int32 endingRowNumber)
		{
			Int32 columnNumber = (startingColumnNumber > endingColumnNumber) ? startingColumnNumber : endingColumnNumber;
			Int32 rowNumber = (startingRowNumber > endingRowNumber) ? startingRowNumber : endingRowNumber;
			return new CellLocation(columnNumber, rowNumber);
		}

		/// <summary>
		/// Offsets the destination start by the signed source extent, keeping the direction of the
		/// source corners. Source (3,2)-(5,6) with destination (10,1) gives (12,5), while the
		/// reversed source (5,6)-(3,2) gives (8,-3), above and left of the start.
		/// </summary>
		private CellLocation GetDestinationEndingCellLocation(Int32 startingSourceColumnNumber, Int32 startingSourceRowNumber, Int32 endingSourceColumnNumber, Int32 endingSourceRowNumber, Int32 startingDestinationColumnNumber, Int32 startingDestinationRowNumber)
		{
			Int32 columnNumber = startingDestinationColumnNumber + (endingSourceColumnNumber - startingSourceColumnNumber);
			Int32 rowNumber = startingDestinationRowNumber + (endingSourceRowNumber - startingSourceRowNumber);

			return new CellLocation(columnNumber, rowNumber);
		}

		/// <summary>
		/// Checks each supplied column against 1..199 and each row against 1..999. It then throws
		/// ArgumentException when CellLocation.IsValid rejects the derived destination end. That
		/// end can fall outside these ranges even when every input is inside them, e.g. destination
		/// column 199 with a three-column source gives column 201.
		/// </summary>
		private void TestSourceAndDestinationRangeValidity(Int32 startingSourceColumnNumber, Int32 startingSourceRowNumber, Int32 endingSourceColumnNumber, Int32 endingSourceRowNumber, Int32 startingDestinationColumnNumber, Int32 startingDestinationRowNumber)
		{
			SheetUtilities.TestColumnNumber("startingSourceColumnNumber", startingSourceColumnNumber);
			SheetUtilities.TestRowNumber("startingSourceRowNumber", startingSourceRowNumber);

			SheetUtilities.TestColumnNumber("endingSourceColumnNumber", endingSourceColumnNumber);
			SheetUtilities.TestRowNumber("endingSourceRowNumber", endingSourceRowNumber);

			SheetUtilities.TestColumnNumber("startingDestinationColumnNumber", startingDestinationColumnNumber);
			SheetUtilities.TestRowNumber("startingDestinationRowNumber", startingDestinationRowNumber);

			CellLocation destinationEndingCellLocation = this.GetDestinationEndingCellLocation(startingSourceColumnNumber, startingSourceRowNumber, endingSourceColumnNumber, endingSourceRowNumber, startingDestinationColumnNumber, startingDestinationRowNumber);
			if (!destinationEndingCellLocation.IsValid)
			{
				throw new ArgumentException("The calculated destination ending cell location " + destinationEndingCellLocation.ToString() + " is invalid.");
			}
		}

		/// <summary>
		/// Copies the normalised rectangle into an array indexed [column offset, row offset] from
		/// zero. For example, columns 2..4 on row 3 give a 3-by-1 array whose [0,0] is cell (2,3).
		/// </summary>
		private String[,] SelectRangeArray(ISheet sheet, Int32 startingColumnNumber, Int32 startingRowNumber, Int32 endingColumnNumber, Int32 endingRowNumber)
		{
			CellLocation startingLocation = this.GetUpperLeftCellLocation(startingColumnNumber, startingRowNumber, endingColumnNumber, endingRowNumber);
			CellLocation endingLocation = this.GetLowerRightCellLocation(startingColumnNumber, startingRowNumber, endingColumnNumber, endingRowNumber);

			Int32 columnCount = endingLocation.Column - startingLocation.Column + 1;
			Int32 rowCount = endingLocation.Row - startingLocation.Row + 1;

			String[,] rangeArray = new String[columnCount, rowCount];

			for (Int32 columnIndex = 0; columnIndex < columnCount; columnIndex++)
			{
				for (Int32 rowIndex = 0; rowIndex < rowCount; rowIndex++)
				{
					rangeArray[columnIndex, rowIndex] = sheet[startingLocation.Column + columnIndex, startingLocation.Row + rowIndex].Value;
				}
			}

			return rangeArray;
		}

		/// <summary>
		/// Writes the array with its [0,0] element at the anchor and sizes the loops from the
		/// array's bounds, so callers must pass the upper-left cell of the target block. It does no
		/// range checks itself.
		/// </summary>
		private void UpdateRangeArray(ISheet sheet, Int32 anchorColumnNumber, Int32 anchorRowNumber, String[,] array)
		{
			CellLocation anchorLocation = new CellLocation(anchorColumnNumber, anchorRowNumber);

			// GetUpperBound plus one is the length of each dimension: dimension 0 is columns and
			// dimension 1 is rows, matching SelectRangeArray's layout.
			Int32 columnCount = array.GetUpperBound(0) + 1;
			Int32 rowCount = array.GetUpperBound(1) + 1;

			for (Int32 columnIndex = 0; columnIndex < columnCount; columnIndex++)
			{
				for (Int32 rowIndex = 0; rowIndex < rowCount; rowIndex++)
				{
					sheet[anchorLocation.Column + columnIndex, anchorLocation.Row + rowIndex].Value = array[columnIndex, rowIndex];
				}
			}
		}

		/// <summary>
		/// Throws ArgumentOutOfRangeException, naming the argument, when a column number is outside
		/// 1..199 inclusive.
		/// </summary>
		internal static void TestColumnNumber(String argumentName, Int32 value)
		{
			if (value < 1)
			{
				throw new ArgumentOutOfRangeException(argumentName, "The argument " + argumentName + " is less than the minimum value of " + 1.ToString());
			}

			if (value > 199)
			{
				throw new ArgumentOutOfRangeException(argumentName, "The argument " + argumentName + " is greater than the maximum value of " + 199.ToString());
			}
		}
		/// <summary>
		/// Row counterpart of TestColumnNumber, with the inclusive range 1..999.
		/// </summary>
		internal static void TestRowNumber(String argumentName, Int32 value)
		{
			if (value < 1)
			{
				throw new ArgumentOutOfRangeException(argumentName, "The argument " + argumentName + " is less than the minimum value of " + 1.ToString());
			}

			if (value > 999)
			{
				throw new ArgumentOutOfRangeException(argumentName, "The argument " + argumentName + " is greater than the maximum value of " + 999.ToString());
			}
		}
	}
}
