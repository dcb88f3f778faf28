using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Daltemex.BackboneShared;

namespace Daltemex.Data
{
    /// <summary>
    /// The value of a data-sheet item: cells by location. Changing a cell writes the sheet to the
    /// data server through the item holding it.
    /// </summary>
    public partial class BackboneDataSheet
    {
        private readonly Dictionary<CellLocation, BackboneDataCell> _Cells = new Dictionary<CellLocation, BackboneDataCell>();

        public BackboneDataSheet()
        {
            IsLoaded = true;
        }

        /// <summary>Raised after a cell was created or its value changed.</summary>
        public event EventHandler<CellChangedEventArgs> CellChanged;

        /// <summary>The item whose value this sheet is; null while the sheet stands alone.</summary>
        public BackboneDataItem Owner { get; internal set; }

        public bool IsLoaded { get; internal set; }

        public IEnumerable<BackboneDataCell> Cells
        {
            get
            {
                lock (_Cells)
                {
                    return _Cells.Values.OrderBy(c => c.Location.Row).ThenBy(c => c.Location.Column).ToList();
                }
            }
        }

        /// <summary>The cell at the location, or null when the sheet has none there.</summary>
        public BackboneDataCell this[CellLocation location]
        {
            get
            {
                BackboneDataCell cell;
                lock (_Cells)
                {
                    return _Cells.TryGetValue(location, out cell) ? cell : null;
                }
            }
        }

        public BackboneDataCell this[int row, int column]
        {
            get { return this[new CellLocation(row, column)]; }
        }

        public BackboneDataCell CreateCell(CellLocation location)
        {
            return CreateCell(location, string.Empty, true);
        }

        /// <summary>
        /// Creates the cell at the location (or takes the one there) with the value; publish
        /// writes the sheet to the data server.
        /// </summary>
        public BackboneDataCell CreateCell(CellLocation location, object value, bool publish)
        {
            if (!location.IsValid || location.Row == 0 || location.Column == 0)
            {
                throw new ArgumentOutOfRangeException("location", "'" + location + "' is not a cell of a sheet.");
            }
            BackboneDataCell cell;
            bool added = false;
            lock (_Cells)
            {
                if (!_Cells.TryGetValue(location, out cell))
                {
                    cell = new BackboneDataCell(this, location);
                    _Cells.Add(location, cell);
                    added = true;
                }
            }
            cell.SetValue(value, publish);
            if (added)
            {
                OnCellAdded(cell);
            }
            return cell;
        }

        internal void OnCellChanged(BackboneDataCell cell, bool publish)
        {
            CellChanged?.Invoke(this, new CellChangedEventArgs(cell));
            if (Owner != null)
            {
                Owner.OnSheetChanged(publish);
            }
        }

        internal string ToXml()
        {
            return new XElement("sheet", Cells.Select(c => new XElement("cell",
                new XAttribute("r", c.Location.Row),
                new XAttribute("c", c.Location.Column),
                c.Value == null ? string.Empty : c.Value.ToString()))).ToString(SaveOptions.DisableFormatting);
        }

        internal static BackboneDataSheet FromXml(string xml)
        {
            var sheet = new BackboneDataSheet();
            sheet.LoadXml(xml);
            return sheet;
        }

        /// <summary>Takes the cells of the stored XML: existing cells change in place.</summary>
        internal void LoadXml(string xml)
        {
            var seen = new HashSet<CellLocation>();
            if (!string.IsNullOrEmpty(xml))
            {
                foreach (var element in XElement.Parse(xml).Elements("cell"))
                {
                    var location = new CellLocation((int)element.Attribute("r"), (int)element.Attribute("c"));
                    seen.Add(location);
                    var cell = this[location];
                    bool added = cell == null;
                    if (added)
                    {
                        cell = new BackboneDataCell(this, location);
                        lock (_Cells)
                        {
                            _Cells.Add(location, cell);
                        }
                    }
                    cell.SetValueFromStore(element.Value);
                    if (added)
                    {
                        // Cells the data server adds are announced like the ones created here.
                        OnCellAdded(cell);
                    }
                }
            }
            lock (_Cells)
            {
                foreach (var gone in _Cells.Keys.Where(k => !seen.Contains(k)).ToList())
                {
                    _Cells.Remove(gone);
                }
            }
        }
    }

    public class CellChangedEventArgs : EventArgs
    {
        public CellChangedEventArgs(BackboneDataCell cell)
        {
            Cell = cell;
        }

        public BackboneDataCell Cell { get; private set; }
    }
}
