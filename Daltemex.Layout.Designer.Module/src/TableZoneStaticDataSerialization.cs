/*
 * Captures a table zone's columns, rows and cells as arrays of serialized strings, and rebuilds a
 * zone from them. A snapshot can be taken from a TableZone or from a TableZoneEditor's working
 * collections, so undo actions can keep both the stored state and the edited state as text.
 * SetupTableZone restores columns, then rows, then cells, each by clearing the collection and
 * adding newly deserialized objects. Because only strings are held, a snapshot can be applied any
 * number of times, and each time it creates new objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Daltemex.Presentation.Design.Controls;
using Daltemex.Presentation.Markup;
using Daltemex.Presentation.Zones;
using Annotations;

namespace Daltemex.Presentation.Design
{
    public class TableZoneStaticDataSerialization
    {
        [NotNull]
        public string[] SerializedColumns { get; private set; }
        [NotNull]
        public string[] SerializedRows { get; private set; }
        [NotNull]
        public string[] SerializedCells { get; private set; }

        /// <summary>
        /// The arrays are stored as passed, without copying and without null checks.
        /// </summary>
        public TableZoneStaticDataSerialization(string[] serializedColumns, string[] serializedRows, string[] serializedCells)
        {
            SerializedColumns = serializedColumns;
            SerializedRows = serializedRows;
            SerializedCells = serializedCells;
        }

        [NotNull]
        public static TableZoneStaticDataSerialization GetTableZoneStaticDataSerialization([NotNull] TableZone tableZone)
        {
            // Each collection is serialized in its current order, and SetupTableZone adds items
            // back in that same order.
            return new TableZoneStaticDataSerialization(GetSerializedColumns(tableZone.ColumnCollection),
                                                        GetSerializedRows(tableZone.RowCollection),
                                                        GetSerializedCells(tableZone.Cells));
        }

        [NotNull]
        public static TableZoneStaticDataSerialization GetTableZoneStaticDataSerialization(
            [NotNull] TableZoneEditor tableZoneEditor)
        {
            // Reads the editor's own Columns, Rows and Cells, which can differ from its
            // CurrentZone while an edit is in progress.
            return new TableZoneStaticDataSerialization(GetSerializedColumns(tableZoneEditor.Columns),
                                                        GetSerializedRows(tableZoneEditor.Rows),
                                                        GetSerializedCells(tableZoneEditor.Cells));
        }

        [NotNull]
        public static string[] GetSerializedColumns([NotNull] IList<ColumnDefinition> columns)
        {
            // Each column is serialized on its own, giving exactly one string per column.
            return columns.Select(col => ZoneSerializer.Serialize(col)).ToArray();
        }

        [NotNull]
        public static string[] GetSerializedRows([NotNull] IList<RowDefinition> rows)
        {
            return rows.Select(row => ZoneSerializer.Serialize(row)).ToArray();
        }

        [NotNull]
        public static string[] GetSerializedCells([NotNull] IList<TableCell> cells)
        {
            return cells.Select(cell => ZoneSerializer.Serialize(cell)).ToArray();
        }

        public static void SetupTableZone([NotNull] TableZone tableZone, [NotNull] TableZoneStaticDataSerialization serialization, [NotNull] IServiceProvider serviceProvider)
        {
            // Each collection is replaced in full; an empty array leaves that collection empty.
            SetupColumns(tableZone, serialization.SerializedColumns, serviceProvider);
            SetupRows(tableZone, serialization.SerializedRows, serviceProvider);
            SetupCells(tableZone, serialization.SerializedCells, serviceProvider);
        }

        public static void SetupColumns([NotNull] TableZone zone,
                                        [NotNull] string[] serializedColumns,
                                        [NotNull] IServiceProvider serviceProvider)
        {
            // The collection is cleared before anything is deserialized. If any string fails to
            // deserialize, the columns stay empty.
            zone.ColumnCollection.Clear();

            // ToArray deserializes every string before any is added, so the collection receives
            // either all the columns or none of them.
            var columns = serializedColumns.Select(sr => ZoneSerializer.Deserialize<ColumnDefinition>(sr, serviceProvider)).ToArray();
            foreach (var col in columns)
            {
                zone.ColumnCollection.Add(col);
            }
        }

        public static void SetupRows([NotNull] TableZone zone,
                                     [NotNull] string[] serializedRows,
                                     [NotNull] IServiceProvider serviceProvider)
        {
            zone.RowCollection.Clear();

            // As with columns, all rows are deserialized before any is added to the cleared
            // collection.
            var rows = serializedRows.Select(sr => ZoneSerializer.Deserialize<RowDefinition>(sr, serviceProvider)).ToArray();
            foreach (var row in rows)
            {
                zone.RowCollection.Add(row);
            }
        }

        public static void SetupCells([NotNull] TableZone zone,
                                      [NotNull] string[] serializedCells,
                                      [NotNull] IServiceProvider serviceProvider)
        {
            zone.Cells.Clear();

            // The cells are built in full first, then added in their saved order.
            var cells = serializedCells.Select(sr => ZoneSerializer.Deserialize<TableCell>(sr, serviceProvider)).ToArray();
            foreach (var cell in cells)
            {
                zone.Cells.Add(cell);
            }
        }
    }
}
