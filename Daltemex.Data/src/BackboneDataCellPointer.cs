using System;
using Daltemex.BackboneShared;

namespace Daltemex.Data
{
    /// <summary>A pointer at one cell of a sheet ("||Data|Sources|Sheet 1!B3"): the cell's location in CellLocation.</summary>
    public class BackboneDataCellPointer : BackboneDataPointer
    {
        public BackboneDataCellPointer(string fullPath)
            : base(fullPath)
        {
            var location = CellLocation.InvalidLocation;
            if (CellPart != null)
            {
                CellLocation.TryParse(CellPart, out location);
            }
            CellLocation = location;
        }

        public CellLocation CellLocation { get; private set; }
    }

    public partial class BackboneDataPointer
    {
        /// <summary>Characters a folder or item name may not hold.</summary>
        public static readonly char[] IllegalCharacters = { Separator, CellSeparator, '\\', '/', ':', '*', '?', '"', '<', '>' };

        /// <summary>A pointer for the path: a cell pointer when it names a single cell.</summary>
        public static BackboneDataPointer Create(string path)
        {
            var pointer = new BackboneDataPointer(path);
            if (pointer.CellPart != null && pointer.CellPart.IndexOf(':') < 0)
            {
                return new BackboneDataCellPointer(path);
            }
            return pointer;
        }
    }

    public partial class PointerResolvedEventArgs
    {
        /// <summary>True when the pointer found its target.</summary>
        public bool Successful
        {
            get { return Data != null; }
        }
    }
}
