/*
 * Undo action for binding a table zone's Source to a new value. Construction serializes the new
 * source and snapshots the zone's static columns, rows and cells as they are before the binding.
 * Undo clears Source and rebuilds the static content from that snapshot. Redo deserializes the
 * source and sets it again, without touching the static collections.
 */
using System;
using System.Windows;
using Daltemex.Presentation.Markup;
using Daltemex.Presentation.Zones;
using Daltemex.Undo;
using Annotations;

namespace Daltemex.Presentation.Design
{
    public class TableZoneStaticToNonStaticUndoAction : TableZoneUndoAction
    {
        private TableZoneStaticDataSerialization _PreBindTableZoneSerialization;
        private string _SourceBindingSerialization;

        public TableZoneStaticToNonStaticUndoAction(
            [NotNull] TableZone tableZone, [NotNull] object newValue, [NotNull] IZoneNameResolver resolver, [NotNull] IServiceProvider serviceProvider)
            : base(tableZone, resolver, serviceProvider)
        {
            // The source is held as a string, so each redo deserializes a new object instead of
            // reusing the original instance.
            _SourceBindingSerialization = ZoneSerializer.Serialize(newValue);
            _PreBindTableZoneSerialization = TableZoneStaticDataSerialization.GetTableZoneStaticDataSerialization(tableZone);
        }

        protected override void UndoCore()
        {
            var zone = GetTableZone();

            // Source is cleared first; the snapshot then replaces the columns, rows and cells.
            zone.SetValue(TableZone.SourceProperty, null);
            TableZoneStaticDataSerialization.SetupTableZone(zone, _PreBindTableZoneSerialization, ServiceProvider);
        }

        protected override void RedoCore()
        {
            var zone = GetTableZone();

            // The non-generic Deserialize call returns an object, which is passed straight to
            // SetValue.
            var source = ZoneSerializer.Deserialize(_SourceBindingSerialization, ServiceProvider);
            zone.SetValue(TableZone.SourceProperty, source);
        }
    }
}
