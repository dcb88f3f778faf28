using System;
using System.Collections.Generic;
using System.Linq;
using Daltemex.BackboneShared;

namespace Daltemex.Data
{
    public partial class BackboneDataPointer
    {
        /// <summary>A pointer of the kind its text names: a cell pointer for "...!B3", a plain pointer otherwise.</summary>
        public static BackboneDataPointer Create(string fullPath)
        {
            var pointer = new BackboneDataPointer(fullPath);
            return pointer.IsWellFormed && pointer.Type == PointerType.Cell ? new BackboneDataCellPointer(fullPath) : pointer;
        }

        /// <summary>Two pointers are equal when they name the same path (case ignored).</summary>
        public static bool operator ==(BackboneDataPointer left, BackboneDataPointer right)
        {
            return ReferenceEquals(left, right) || (!ReferenceEquals(left, null) && left.Equals(right));
        }

        public static bool operator !=(BackboneDataPointer left, BackboneDataPointer right)
        {
            return !(left == right);
        }
    }

    /// <summary>A pointer to one cell of a data sheet ("||Data|Sheet!B3").</summary>
    public class BackboneDataCellPointer : BackboneDataPointer
    {
        public BackboneDataCellPointer(string fullPath)
            : base(fullPath)
        {
            CellLocation location;
            CellLocation.TryParse(CellPart ?? string.Empty, out location);
            CellLocation = location;
        }

        public CellLocation CellLocation { get; private set; }

        /// <summary>The path of the sheet item holding the cell.</summary>
        public string SheetPath
        {
            get { return Path; }
        }
    }

    /// <summary>A pointer whose cells move with the data (sheet offsets); it is resolved when it is read.</summary>
    public class DynamicBackboneDataPointer : BackboneDataPointer
    {
        public DynamicBackboneDataPointer(string fullPath)
            : base(fullPath)
        {
        }
    }

    public partial class BackboneDataSheet
    {
        /// <summary>The cell the pointer points at, or null when the sheet has none there.</summary>
        public BackboneDataCell this[BackboneDataCellPointer pointer]
        {
            get { return this[pointer.CellLocation]; }
        }
    }

    public partial class BackboneConnection
    {
        /// <summary>The items of the whole tree that match, in tree order.</summary>
        public BackboneDataItem[] FindItems(Func<BackboneDataItem, bool> match)
        {
            var found = new List<BackboneDataItem>();
            if (_Root != null)
            {
                Collect(_Root, match, found);
            }
            return found.ToArray();
        }

        /// <summary>The data-sheet item holding the cell the pointer points at; null when there is none.</summary>
        public BackboneDataItem FindSheetItem(BackboneDataCellPointer pointer)
        {
            var item = DataTree.Find(_Root, new BackboneDataPointer(pointer.SheetPath)) as BackboneDataItem;
            return item != null && item.Value is BackboneDataSheet ? item : null;
        }

        private static void Collect(BackboneDataFolder folder, Func<BackboneDataItem, bool> match, List<BackboneDataItem> found)
        {
            found.AddRange(folder.Items.ToList().Where(match));
            foreach (var child in folder.Children.ToList())
            {
                Collect(child, match, found);
            }
        }
    }
}

namespace Daltemex.Data
{
    public partial class BackboneConnection
    {
        /// <summary>Deletes what the pointer points at; false when it points at nothing of this server.</summary>
        public bool TryDelete(BackboneDataPointer pointer)
        {
            var data = pointer == null ? null : DataTree.Find(_Root, pointer);
            if (data == null || data.Parent == null)
            {
                return false;
            }
            Delete(data);
            return true;
        }
    }
}

namespace Daltemex.Data
{
    public partial class LocalBackboneServer
    {
        /// <summary>Writes the private section, kept in memory, to its cache file now.</summary>
        public void SaveMemoryItemsIntoDatabase()
        {
            if (_Private != null)
            {
                SavePrivate();
            }
        }
    }
}

namespace Daltemex.Data
{
    public partial class PointerResolvedEventArgs
    {
        /// <summary>True when the pointer found its target.</summary>
        public bool Successful
        {
            get { return Data != null; }
        }
    }
}
