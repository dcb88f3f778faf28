/*
 * Undo entries for table zones. Each action stores the table's path instead of the table itself
 * and resolves it again when it runs. Cell property changes are undone and redone by writing back
 * a stored before or after snapshot. Distributing columns or rows is undone by restoring sizes
 * captured when the action was built, and redone by running the distribution again.
 */
using System;
using System.Windows;
using Daltemex.Presentation.Zones;
using Daltemex.Undo;

namespace Daltemex.Presentation.Design
{
    /// <summary>
    /// Holds the table path, resolver and service provider shared by table actions. All three
    /// constructor inputs must be non-null.
    /// </summary>
    public abstract class TableZoneUndoAction : UndoAction
    {
        public string TableZonePath { get; private set; }

        public IServiceProvider ServiceProvider { get; private set; }

        public IZoneNameResolver Resolver { get; private set; }

        public TableZoneUndoAction(TableZone tableZone, IZoneNameResolver resolver, IServiceProvider serviceProvider)
        {
            if (tableZone == null)
                throw new ArgumentNullException("tableZone");
            if (resolver == null)
                throw new ArgumentNullException("resolver");
            if (serviceProvider == null)
                throw new ArgumentNullException("serviceProvider");

            this.ServiceProvider = serviceProvider;

            this.Resolver = resolver;
            // The path is taken at construction; later moves of the table are not tracked.
            this.TableZonePath = resolver.GetPath(tableZone);
        }


        /// <summary>
        /// Looks up the table on every call. It throws when the path no longer resolves, or
        /// resolves to something that is not a TableZone.
        /// </summary>
        protected TableZone GetTableZone()
        {
            var tableZone = Resolver.FindZone(TableZonePath) as TableZone;
            if (tableZone == null)
            {
                throw new Exception("Could not resolve path to table '" + TableZonePath + "'");
            }

            return tableZone;
        }

    }

    /// <summary>
    /// Restores cell properties by writing a whole snapshot back into the table, the old one on
    /// undo and the new one on redo.
    /// </summary>
    public class TableZoneTableCellPropertyUndoAction : TableZoneUndoAction
    {
        TableZoneTableCellPropertySerialization _OldValue;
        TableZoneTableCellPropertySerialization _NewValue;

        public TableZoneTableCellPropertyUndoAction(TableZone tableZone, TableZoneTableCellPropertySerialization oldValue, TableZoneTableCellPropertySerialization newValue, IZoneNameResolver resolver, IServiceProvider serviceProvider)
            : base(tableZone, resolver, serviceProvider)
        {
            if (oldValue == null)
                throw new ArgumentNullException("oldValue");

            if (newValue == null)
                throw new ArgumentNullException("newValue");

            // Only the property counts are compared; the properties themselves are not matched one
            // by one.
            if (oldValue.Properties.Length != newValue.Properties.Length)
                throw new ArgumentException("oldValue.Property and newValue.Property do not match.");

            this._OldValue = oldValue;
            this._NewValue = newValue;
        }

        protected override void UndoCore()
        {
            var tableZone = GetTableZone();
            _OldValue.DeserializeTo(tableZone, ServiceProvider);
        }

        protected override void RedoCore()
        {
            var tableZone = GetTableZone();
            _NewValue.DeserializeTo(tableZone, ServiceProvider);
        }
    }

    /// <summary>
    /// The constructor must run before the distribution is applied, because it captures the current
    /// sizes that undo later restores.
    /// </summary>
    public class TableZoneDistributeColumnRowUndoAction : UndoAction
    {
        private IZoneNameResolver _Resolver;
        private ColumnRowType _ColumnRowType;
        private string _TableZonePath;
        private GridLength[] _GridLengths;

        public TableZoneDistributeColumnRowUndoAction(ColumnRowType columnRowType, TableZone tableZone, IZoneNameResolver resolver)
        {
            this._Resolver = resolver;

            this._ColumnRowType = columnRowType;

            this._TableZonePath = _Resolver.GetPath(tableZone);

            // Copies the current column widths or row heights. Any other ColumnRowType value is
            // rejected here.
            switch (columnRowType)
            {
                case ColumnRowType.Column:
                    this._GridLengths = ColumnCollectionHelper.GetColumnWidths(tableZone.ColumnCollection);
                    break;
                case ColumnRowType.Row:
                    this._GridLengths = RowCollectionHelper.GetRowHeights(tableZone.RowCollection);
                    break;
                default:
                    throw new ArgumentException("columnRowType is invalid.");
            }
        }

        /// <summary>
        /// Restores the captured sizes. The default branch does nothing; the constructor already
        /// rejects other values.
        /// </summary>
        protected override void UndoCore()
        {
            switch (this._ColumnRowType)
            {
                case ColumnRowType.Column:
                    ColumnCollectionHelper.SetColumnWidths(this.GetTableZone().ColumnCollection, _GridLengths);
                    break;
                case ColumnRowType.Row:
                    RowCollectionHelper.SetRowHeights(this.GetTableZone().RowCollection, _GridLengths);
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Redo distributes again rather than replaying stored sizes, so its result depends on the
        /// table's state at redo time.
        /// </summary>
        protected override void RedoCore()
        {
            switch (this._ColumnRowType)
            {
                case ColumnRowType.Column:
                    ColumnCollectionHelper.DistributeColumns(this.GetTableZone().ColumnCollection);
                    break;
                case ColumnRowType.Row:
                    RowCollectionHelper.DistributeRows(this.GetTableZone().RowCollection);
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Same lookup as TableZoneUndoAction.GetTableZone, repeated here because this class
        /// derives from UndoAction directly.
        /// </summary>
        private TableZone GetTableZone()
        {
            var tableZone = _Resolver.FindZone(_TableZonePath) as TableZone;
            if (tableZone == null)
            {
                throw new Exception("Could not resolve path to table '" + _TableZonePath + "'");
            }

            return tableZone;
        }

        /// <summary>
        /// Names the action by column or row and appends the table path.
        /// </summary>
        public override string ToString()
        {
            var basicInfo = String.Format(": Table Path={0}", _TableZonePath);
            switch (this._ColumnRowType)
            {
                case ColumnRowType.Column:
                    return "Distribute Columns" + basicInfo;
                case ColumnRowType.Row:
                    return "Distribute Rows" + basicInfo;
            }

            return "Distribute Columns/Rows" + basicInfo;
        }
    }

    
}
