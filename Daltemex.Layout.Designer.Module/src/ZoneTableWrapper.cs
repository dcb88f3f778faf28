/*
 * Keeps a table-formatting wrapper in step with the table zones selected in a layout designer, and
 * pushes its edits back to those tables. The constructor registers a weak listener on the
 * designer's selection collection. Each selection change reads borders, padding and shading from
 * the selected tables' cells into the wrapper's properties, inside an internal-update bracket.
 * When one of those properties is then changed, the matching override snapshots the affected cell
 * properties per table, applies the value to the cells, snapshots again and hands each
 * before/after pair to the manager as an undo action. All of that happens inside the designer's
 * BeginUpdate/EndUpdate pair.
 */
namespace Daltemex.Presentation.Design {
    using System;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using Daltemex.Presentation.Zones;
    
    
    internal sealed class ZoneTableWrapper : TableWrapper, IWeakEventListener {
        
        /// <summary>
        /// Serves two roles: as the ribbon manager it records undo actions, and cast to
        /// ILayoutDesigner it supplies the selection and the update bracket. The casts assume every
        /// manager passed in also implements that interface.
        /// </summary>
        private IRibbonZoneManager _Manager;
        
        public ZoneTableWrapper(IRibbonZoneManager manager) {
            this._Manager = manager;
            // Being weak, the subscription keeps the selection collection from holding a strong
            // reference to this wrapper.
            CollectionChangedEventManager.AddListener(((ILayoutDesigner)(manager)).SelectedZones as INotifyCollectionChanged, this);
        }
        
        public override bool RowColumnSizeEnabled {
            get {
                // Row and column sizing is switched off for zone tables.
                return false;
            }
        }
        
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            // A Move only reorders the selection, so the values read from it cannot change and the
            // refresh is skipped.
            if ((e.Action != NotifyCollectionChangedAction.Move)) {
                // Materialized once, so the count test and the queries below all see the same set
                // of tables.
                System.Collections.Generic.List<TableZone> selectedTables = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OfType<TableZone>(((ILayoutDesigner)(this._Manager)).SelectedZones));
                if ((selectedTables.Count > 0)) {
                    // Tables with no cells are left out of the border grouping. The cells query
                    // below needs no such filter, since an empty table simply contributes nothing.
                    // Both queries are lazy and only run inside the Get calls.
                    System.Collections.Generic.IEnumerable<CellGrouping> cellGroups = System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(selectedTables, t => (t.Cells.Count > 0)), t => new CellGrouping(t.Cells));
                    CellBorders? borders = this.GetCurrentBorders(cellGroups);
                    System.Collections.Generic.IEnumerable<TableCell> cells = System.Linq.Enumerable.SelectMany(selectedTables, t => t.Cells, (t, c) => c);
                    // Padding is a Thickness struct, so it goes through the nullable struct
                    // helper; shading is a Brush and uses the reference helper.
                    System.Nullable<Thickness> padding = this.GetStructProperty<Thickness>(cells, TableCell.PaddingProperty);
                    Brush shading = this.GetReferenceProperty<Brush>(cells, TableCell.BackgroundProperty);
                    // The assignments are bracketed as internal updates, the same way
                    // UpdateBorderProperty refreshes borders. The user-edit overrides below
                    // instead open a designer update and record undo.
                    this.BeginInternalUpdate();
                    this.CellBorders = borders;
                    this.CellPadding = padding;
                    this.CellShading = shading;
                    this.EndInternalUpdate();
                }
                else {
                    // With no table zones selected, all three properties are cleared to null.
                    this.BeginInternalUpdate();
                    this.CellBorders = null;
                    this.CellPadding = null;
                    this.CellShading = null;
                    this.EndInternalUpdate();
                }
            }
        }
        
        protected override void OnCellShadingPropertyChanged(Brush newValue, Brush oldValue) {
            ((ILayoutDesigner)(this._Manager)).BeginUpdate();
            TableZone[] selectedTables = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.OfType<TableZone>(((ILayoutDesigner)(this._Manager)).SelectedZones));
            // The background of every cell is captured per table before the change, so each table
            // later gets its own undo entry pairing this snapshot with the one taken after.
            System.Collections.Generic.Dictionary<TableZone, TableZoneTableCellPropertySerialization> undoItems = new System.Collections.Generic.Dictionary<TableZone, TableZoneTableCellPropertySerialization>();
            TableZoneTableCellPropertySerialization cellSerialization;
            foreach (TableZone table in selectedTables) {
                cellSerialization = new TableZoneTableCellPropertySerialization(table, TableCell.BackgroundProperty);
                undoItems.Add(table, cellSerialization);
            }
            foreach (TableZone table in System.Linq.Enumerable.OfType<TableZone>(((ILayoutDesigner)(this._Manager)).SelectedZones)) {
                foreach (TableCell cell in table.Cells) {
                    // A null brush is applied as is. Tables with no cells are not filtered out
                    // here; they simply have no cells to change.
                    cell.Background = newValue;
                }
            }
            TableZoneTableCellPropertySerialization oldCellSerialization;
            TableZoneTableCellPropertySerialization newCellSerialization;
            foreach (TableZone table in selectedTables) {
                oldCellSerialization = undoItems[table];
                newCellSerialization = new TableZoneTableCellPropertySerialization(table, TableCell.BackgroundProperty);
                // One undo action per table is recorded, and only after every table has been
                // changed.
                this._Manager.AddTableZoneTableCellPropertyChangedUndoAction(table, oldCellSerialization, newCellSerialization);
            }
            ((ILayoutDesigner)(this._Manager)).EndUpdate();
        }
        
        protected override void OnCellPaddingPropertyChanged(Thickness? newValue, Thickness? oldValue) {
            // Clearing the padding, a null value, changes nothing. Padding edits record an undo
            // entry, like shading and borders.
            if (newValue.HasValue) {
                ((ILayoutDesigner)(this._Manager)).BeginUpdate();
                TableZone[] selectedTables = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.OfType<TableZone>(((ILayoutDesigner)(this._Manager)).SelectedZones));
                System.Collections.Generic.Dictionary<TableZone, TableZoneTableCellPropertySerialization> undoItems = new System.Collections.Generic.Dictionary<TableZone, TableZoneTableCellPropertySerialization>();
                foreach (TableZone table in selectedTables) {
                    undoItems.Add(table, new TableZoneTableCellPropertySerialization(table, TableCell.PaddingProperty));
                }
                foreach (TableZone table in selectedTables) {
                    foreach (TableCell cell in table.Cells) {
                        cell.Padding = newValue.Value;
                    }
                }
                foreach (TableZone table in selectedTables) {
                    this._Manager.AddTableZoneTableCellPropertyChangedUndoAction(table, undoItems[table], new TableZoneTableCellPropertySerialization(table, TableCell.PaddingProperty));
                }
                ((ILayoutDesigner)(this._Manager)).EndUpdate();
            }
        }
        
        protected override void OnCellBordersPropertyChanged(CellBorders? newValue, CellBorders? oldValue) {
            ((ILayoutDesigner)(this._Manager)).BeginUpdate();
            // Only tables that have cells are edited and recorded, matching the groupings passed
            // to SetBorders.
            TableZone[] selectedTables = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(System.Linq.Enumerable.OfType<TableZone>(((ILayoutDesigner)(this._Manager)).SelectedZones), item => (item.Cells.Count > 0)));
            System.Collections.Generic.Dictionary<TableZone, TableZoneTableCellPropertySerialization> undoItems = new System.Collections.Generic.Dictionary<TableZone, TableZoneTableCellPropertySerialization>();
            // All four sides are snapshotted together, since SetBorders may change any of them.
            DependencyProperty[] borderProperties = new DependencyProperty[] {
                    TableCell.TopBorderProperty,
                    TableCell.BottomBorderProperty,
                    TableCell.LeftBorderProperty,
                    TableCell.RightBorderProperty};
            TableZoneTableCellPropertySerialization cellSerialization;
            foreach (TableZone table in selectedTables) {
                cellSerialization = new TableZoneTableCellPropertySerialization(table, borderProperties);
                undoItems.Add(table, cellSerialization);
            }
            System.Collections.Generic.IEnumerable<CellGrouping> selectedCells = System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(System.Linq.Enumerable.OfType<TableZone>(((ILayoutDesigner)(this._Manager)).SelectedZones), t => (t.Cells.Count > 0)), t => new CellGrouping(t.Cells));
            // SetBorders receives both the new and the previous value. Its groupings are built
            // lazily from the live selection rather than from the array above.
            this.SetBorders(selectedCells, newValue, oldValue);
            TableZoneTableCellPropertySerialization oldCellSerialization;
            TableZoneTableCellPropertySerialization newCellSerialization;
            foreach (TableZone table in selectedTables) {
                oldCellSerialization = undoItems[table];
                newCellSerialization = new TableZoneTableCellPropertySerialization(table, borderProperties);
                this._Manager.AddTableZoneTableCellPropertyChangedUndoAction(table, oldCellSerialization, newCellSerialization);
            }
            ((ILayoutDesigner)(this._Manager)).EndUpdate();
        }
        
        /// <summary>
        /// Re-reads the combined borders of the selected tables' cells and stores them through the
        /// internal-update bracket rather than the edit path.
        /// </summary>
        protected override void UpdateBorderProperty() {
            System.Collections.Generic.IEnumerable<CellGrouping> selectedCells = System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(System.Linq.Enumerable.OfType<TableZone>(((ILayoutDesigner)(this._Manager)).SelectedZones), t => (t.Cells.Count > 0)), t => new CellGrouping(t.Cells));
            CellBorders? borders = this.GetCurrentBorders(selectedCells);
            this.BeginInternalUpdate();
            this.CellBorders = borders;
            this.EndInternalUpdate();
        }
        
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e) {
            // Only collection-change events are handled; any other manager type returns false,
            // telling the weak-event system the event was not handled.
            if ((managerType == typeof(CollectionChangedEventManager))) {
                this.OnCollectionChanged(sender, (e as NotifyCollectionChangedEventArgs));
                return true;
            }
            else {
                return false;
            }
        }
    }
}
