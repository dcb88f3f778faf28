/*
 * Keeps one sheet cell's value and passes its changes on. The Value setter (which publishes) and
 * SetValueFromStore (which never publishes) follow the same steps: skip an equal value, store the
 * new one, raise PropertyChanged "Value" and ValueChanged, then hand the cell to its sheet's
 * OnCellChanged with the publish flag.
 */
using System;
using Daltemex.BackboneShared;

namespace Daltemex.Data
{
    /// <summary>
    /// One cell of a data sheet. Its pointer is the sheet item's path, '!', and the cell location
    /// (e.g. "||Data|Sheet!B3").
    /// </summary>
    public class BackboneDataCell : BackboneData, IDataItem
    {
        private object _Value;

        internal BackboneDataCell(BackboneDataSheet sheet, CellLocation location)
            : base(location.ToString())
        {
            // Sets the cell's own Parent, which hides the base one, so BackboneData.Parent stays
            // null for a cell.
            Parent = sheet;
            Location = location;
        }

        public event EventHandler ValueChanged;

        /// <summary>The sheet holding the cell.</summary>
        public new BackboneDataSheet Parent { get; private set; }

        public CellLocation Location { get; private set; }

        public override object Value
        {
            get { return _Value; }
            set { SetValue(value, true); }
        }

        public override string FullPath
        {
            get
            {
                var owner = Parent.Owner;
                // With no sheet owner the path is only the separator and the location, such as
                // "!B3" for B3.
                return (owner == null ? string.Empty : owner.FullPath) + BackboneDataPointer.CellSeparator + Location;
            }
        }

        internal override PointerType PointerType
        {
            get { return PointerType.Cell; }
        }

        IDataPointer IDataItem.Pointer
        {
            get { return Pointer; }
        }

        internal void SetValue(object value, bool publish)
        {
            // object.Equals counts two nulls as equal, so writing null over null changes nothing
            // and raises no event.
            if (Equals(_Value, value))
            {
                return;
            }
            _Value = value;
            OnValueChanged();
            Parent.OnCellChanged(this, publish);
        }

        internal void SetValueFromStore(string text)
        {
            if (Equals(_Value, text))
            {
                return;
            }
            _Value = text;
            OnValueChanged();
            Parent.OnCellChanged(this, false);
        }

        private void OnValueChanged()
        {
            OnPropertyChanged("Value");
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
