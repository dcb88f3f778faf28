/*
 * Saves the values of chosen dependency properties for every cell of a table zone, keyed by each
 * cell's column and row. It writes them back to the matching cells of a zone with the same column
 * and row counts. Values are held as ZoneSerializer strings, one SerializationRecord per cell with
 * one entry per property. DeserializeTo deserializes them into new objects on every call. It
 * rejects a destination whose column or row count differs, and it leaves untouched any cell
 * without a saved record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Daltemex.Presentation.Markup;
using Daltemex.Presentation.Zones;
using Annotations;

namespace Daltemex.Presentation.Design
{
    public class TableZoneTableCellPropertySerialization
    {
        /// <summary>
        /// One cell's saved values, keyed by property, together with the position used to find the
        /// matching cell later.
        /// </summary>
        private class SerializationRecord
        {
            [NotNull]
            public Dictionary<DependencyProperty, string> Serializations
            {
                get { return _Serializations; }
            }

            /// <summary>
            /// The source cell's position; DeserializeTo matches destination cells on this column
            /// and row pair.
            /// </summary>
            public int Column { get; private set; }
            public int Row { get; private set; }

            [NotNull]
            private readonly Dictionary<DependencyProperty, string> _Serializations = new Dictionary<DependencyProperty, string>();

            public SerializationRecord(int column, int row)
            {
                Column = column;
                Row = row;
            }
        }

        public DependencyProperty[] Properties { get; private set; }
        public int NumberOfColumns { get; private set; }
        public int NumberOfRows { get; private set; }

        /// <summary>
        /// Convenience overload for one property; a null property is rejected by the main
        /// constructor's element check.
        /// </summary>
        public TableZoneTableCellPropertySerialization(TableZone tableZone, DependencyProperty property)
            : this(tableZone, new[] { property })
        {
        }

        [NotNull]
        private readonly List<SerializationRecord> _CellPropertyValues = new List<SerializationRecord>();

        public TableZoneTableCellPropertySerialization([NotNull] TableZone tableZone, [NotNull] DependencyProperty[] properties)
        {
            if (tableZone == null)
            {
                throw new ArgumentNullException("tableZone");
            }

            if (properties == null)
            {
                throw new ArgumentNullException("properties");
            }

            if (properties.Length == 0)
            {
                throw new ArgumentException("Properties argument contains no properties.");
            }

            // Nulls are rejected here because Dictionary.Add below would throw on a null key.
            if (properties.Any(item => item == null))
            {
                throw new ArgumentException("Properties argument cannot contain null elements.");
            }

            foreach (TableCell cell in tableZone.Cells)
            {
                var cellPropertyValues = new SerializationRecord(cell.Column, cell.Row);

                // A property that appears twice in the array makes Dictionary.Add throw
                // ArgumentException on its second occurrence.
                foreach (var property in properties)
                {
                    // GetValue returns the effective value, so defaults and inherited values are
                    // saved as well as local ones.
                    string serialization = ZoneSerializer.Serialize(cell.GetValue(property));
                    cellPropertyValues.Serializations.Add(property, serialization);
                }

                _CellPropertyValues.Add(cellPropertyValues);
            }

            // These are counts of column and row definitions, not of cells; DeserializeTo checks
            // them against the destination.
            NumberOfColumns = tableZone.ColumnCollection.Count;
            NumberOfRows = tableZone.RowCollection.Count;
            Properties = properties;
        }

        public void DeserializeTo([NotNull] TableZone destinationTableZone, [NotNull] IServiceProvider serviceProvider)
        {
            if (destinationTableZone == null)
            {
                throw new ArgumentNullException("destinationTableZone");
            }

            // For example, a 3x2 source cannot be applied to a 4x2 destination, even if every
            // saved position exists in it.
            if (destinationTableZone.ColumnCollection.Count != NumberOfColumns)
            {
                throw new ArgumentException("The destination table zone has a different number of columns than the original serialized table");
            }

            if (destinationTableZone.RowCollection.Count != NumberOfRows)
            {
                throw new ArgumentException("The destination table zone has a different number of rows than the original serialized table");
            }

            foreach (TableCell cell in destinationTableZone.Cells)
            {
                // Does a linear search of the records for each destination cell; if two saved
                // cells share a position, the first one found is used.
                var serialization = _CellPropertyValues.FirstOrDefault(item => item.Column == cell.Column
                                                                               && item.Row == cell.Row);

                if (serialization != null)
                {
                    foreach (var property in Properties)
                    {
                        // Records built by the constructor hold every property, so this check only
                        // skips entries that are actually missing.
                        if (serialization.Serializations.ContainsKey(property))
                        {
                            string serRecord = serialization.Serializations[property];
                            // Each call deserializes a new value object, so destination cells
                            // never share an instance with a previous restore.
                            var value = ZoneSerializer.Deserialize(serRecord, serviceProvider);
                            cell.SetValue(property, value);
                        }
                    }
                }
            }
        }
    }
}
