/*
 * Holds one cell write (sheet locator, column, row, string value), which SynchronousDataHelper
 * queues or compares before writing.
 */
namespace Daltemex.Script.Common.Synchronous {
    public struct CellUpdate {
        public string SheetLocator;
        public string Value;
        public int Column;
        public int Row;

        /// <summary>
        /// Takes column before row, in the same order as SetCellValue.
        /// </summary>
        public CellUpdate(string sheetLocator, int column, int row, string value) {
            SheetLocator = sheetLocator;
            Row = row;
            Column = column;
            Value = value;
        }

    }
}
