/*
 * Undo action for an edit made in a TableZoneEditor. At construction it snapshots the columns,
 * rows and cells twice: from the zone as it stands, and from the editor's working copy. Undo
 * rebuilds the zone from the first snapshot and redo from the second.
 */
using System;
using Daltemex.Presentation.Design.Controls;
using Daltemex.Presentation.Zones;
using Annotations;

namespace Daltemex.Presentation.Design
{
    public class TableZoneEditorUndoAction : TableZoneUndoAction
    {
        private TableZoneStaticDataSerialization _PreEditStaticDataSerialization;
        private TableZoneStaticDataSerialization _PostEditStaticDataSerialization;

        public TableZoneEditorUndoAction([NotNull] TableZoneEditor editor, [NotNull] IZoneNameResolver resolver, [NotNull] IServiceProvider serviceProvider)
            : base(editor.CurrentZone, resolver, serviceProvider)
        {
            // The pre-edit state is read from the zone and the post-edit state from the editor.
            // The action must be built before the editor's changes reach the zone; otherwise both
            // snapshots would match.
            _PreEditStaticDataSerialization = TableZoneStaticDataSerialization.GetTableZoneStaticDataSerialization(editor.CurrentZone);
            _PostEditStaticDataSerialization = TableZoneStaticDataSerialization.GetTableZoneStaticDataSerialization(editor);
        }

        protected override void UndoCore()
        {
            var zone = GetTableZone();
            TableZoneStaticDataSerialization.SetupTableZone(zone, _PreEditStaticDataSerialization, ServiceProvider);
        }

        protected override void RedoCore()
        {
            var zone = GetTableZone();
            TableZoneStaticDataSerialization.SetupTableZone(zone, _PostEditStaticDataSerialization, ServiceProvider);
        }
    }
}
