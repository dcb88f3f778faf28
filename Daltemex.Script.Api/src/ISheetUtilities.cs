/*
 * Declares rectangular range operations on sheets, each in two overloads: one with numeric column
 * and row bounds, one with cell names. Copy, move and swap take a source rectangle given by its
 * starting and ending corners, a target sheet, and the destination's starting corner only.
 */
namespace Daltemex.Script.Api
{
    public interface ISheetUtilities
    {
        /// <summary>
        /// Clearing works within a single sheet, so it takes just the two corners of the area to
        /// clear.
        /// </summary>
        void ClearRange(ISheet sheet, int startingColumnNumber, int startingRowNumber, int endingColumnNumber, int endingRowNumber);

        void ClearRange(ISheet sheet, string startingCellName, string endingCellName);

        void CopyRange(ISheet sourceSheet, int startingSourceColumnNumber, int startingSourceRowNumber, int endingSourceColumnNumber, int endingSourceRowNumber, ISheet targetSheet, int startingDestinationColumnNumber, int startingDestinationRowNumber);

        void CopyRange(ISheet sourceSheet, string startingSourceCellName, string endingSourceCellName, ISheet targetSheet, string startingDestinationCellName);

        void MoveRange(ISheet sourceSheet, int startingSourceColumnNumber, int startingSourceRowNumber, int endingSourceColumnNumber, int endingSourceRowNumber, ISheet targetSheet, int startingDestinationColumnNumber, int startingDestinationRowNumber);

        void MoveRange(ISheet sourceSheet, string startingSourceCellName, string endingSourceCellName, ISheet targetSheet, string startingDestinationCellName);

        /// <summary>
        /// The source and target sheets may be the same object or different ones.
        /// </summary>
        void SwapRange(ISheet sourceSheet, int startingSourceColumnNumber, int startingSourceRowNumber, int endingSourceColumnNumber, int endingSourceRowNumber, ISheet targetSheet, int startingDestinationColumnNumber, int startingDestinationRowNumber);

        void SwapRange(ISheet sourceSheet, string startingSourceCellName, string endingSourceCellName, ISheet targetSheet, string startingDestinationCellName);
    }
}
