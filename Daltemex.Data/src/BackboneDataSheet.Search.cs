using System;
using System.Collections.Generic;
using System.Linq;
using Daltemex.BackboneShared;

namespace Daltemex.Data
{
    public partial class BackboneDataSheet
    {
        // CellValueChanged and CollectionChanged are in ScriptApi/ScriptApiSupport.cs.
        /// <summary>Creates the cell (or takes the one there) with the value and writes the sheet to the data server.</summary>
        public BackboneDataCell CreateCell(CellLocation location, object value)
        {
            return CreateCell(location, value, true);
        }

        /// <summary>The range of the sheet between two corner cells.</summary>
        public BackboneDataSheetRange CreateRange(CellLocation start, CellLocation end)
        {
            return new BackboneDataSheetRange(this, start, end);
        }

        /// <summary>The cells whose text holds the text (case ignored), in row then column order.</summary>
        public IEnumerable<CellLocatorDetail> FindText(string text)
        {
            var sheetName = Owner == null ? string.Empty : Owner.Name;
            if (string.IsNullOrEmpty(text))
            {
                return Enumerable.Empty<CellLocatorDetail>();
            }
            return Cells.Where(c => c.Value != null && c.Value.ToString().IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                .Select(c => new CellLocatorDetail(c.Location.ToString(), sheetName, c.Value.ToString(), null))
                .ToList();
        }

    }
}
