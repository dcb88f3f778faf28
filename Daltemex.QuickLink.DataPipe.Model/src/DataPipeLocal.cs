/*
 * Holds one static list of cells, keyed by sheet, row and column, plus a loading flag and sheet
 * names that all callers in the process share.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daltemex.QuickLink.DataPipe.Model
{
    public static class DataPipeLocal
    {
        public static bool InitialDataLoadingCompleted { get; set; }

        public static string[] SheetNames { get; set; }

        private static List<DataPipeCell> _dataPipeCellCollection = new List<DataPipeCell>();

        /// <summary>
        /// Returns a copied array, so later adds or clears do not change a snapshot already taken.
        /// </summary>
        internal static IEnumerable<DataPipeCell> DataPipeCellCollection { get { return _dataPipeCellCollection.ToArray(); } }

        internal static void AddDataPipeCell(DataPipeCell cellLocation)
        {
            if (cellLocation == null) throw new ArgumentNullException("cellLocation");

            DataPipeCell finalCellLocation =
                _dataPipeCellCollection.Where(x => x.Sheet == cellLocation.Sheet && x.Row == cellLocation.Row && x.Column == cellLocation.Column)
                    .FirstOrDefault();

            // A cell already stored at the same coordinates keeps its object and only takes the
            // new Value; otherwise the given instance itself is stored.
            if (finalCellLocation != null) finalCellLocation.Value = cellLocation.Value;

            else _dataPipeCellCollection.Add(cellLocation);
        }

        internal static void RemoveAllDataPipeCell()
        {
            _dataPipeCellCollection.Clear();
        }
    }
}
