/*
 * Routes modified data-pipe cells to per-sheet callbacks. Incoming cells are grouped by their
 * sheet number, which indexes the item array given at construction. Each group is converted to
 * TelvidorCellItem values and passed, with that item's GUID, to the notification action, once per
 * group.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Daltemex.BackboneHelper.DataPipe;
using Daltemex.BackboneShared;
using Daltemex.Communication.DataPipe;

namespace Daltemex.LocalDataSheetsExtension
{
    internal sealed class LocalPrivateDataSheetSubscriberNotifier : IUpdateNotificationService
    {
        private readonly IDataItem[] _sheetDataItems;
        private readonly Action<Guid, List<TelvidorCellItem>> _notificationAction;

        public LocalPrivateDataSheetSubscriberNotifier(Action<Guid, List<TelvidorCellItem>> notificationAction, IDataItem[] sheetDataItems)
        {
            // Both arguments are checked here so NotifySubscribers can use them without null
            // checks.
            if (notificationAction == null)
                throw new ArgumentNullException(nameof(notificationAction));

            if (sheetDataItems == null)
                throw new ArgumentNullException(nameof(sheetDataItems));

            _notificationAction = notificationAction;
            _sheetDataItems = sheetDataItems;
        }

        public void NotifySubscribers(IEnumerable<DataPipeCell> modifiedCells)
        {
            // A null sequence is a no-op.
            if (modifiedCells == null)
                return;

            // Null entries are dropped before grouping, so each sheet gets one callback, not one
            // per cell.
            var cells = modifiedCells.Where(c => c != null).GroupBy(cell => cell.Cell.Sheet);
            foreach (var group in cells)
            {
                // Sheet numbers outside the array are skipped silently; with three items, sheet 3
                // or -1 is ignored.
                if (group.Key < 0 || group.Key >= _sheetDataItems.Length)
                    continue;

                var cellList = new List<TelvidorCellItem>();
                cellList.AddRange(group.Select(CellConverter.Convert));
                if (cellList.Count == 0)
                    continue;
                var dataItem = _sheetDataItems[group.Key];
                // A null slot means the sheet has no item, so its cells are dropped.
                if (dataItem == null)
                    continue;

                Trace.TraceInformation("Local private data cells received: {0} {1} cell count {2}", dataItem.Guid, dataItem.Locator, cellList.Count);
                _notificationAction.Invoke(dataItem.GuidAsGuid, cellList);
            }
        }
    }
}
