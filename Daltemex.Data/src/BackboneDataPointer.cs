using System;
using System.Linq;
using Daltemex.BackboneShared;

namespace Daltemex.Data
{
    /// <summary>
    /// The address of a folder, item, cell or range of the data server: "||" for the root, then
    /// names joined by '|' ("||Data|Deployments|Lobby"), then for cells '!' and a cell ("!B3") or
    /// range ("!A1:C3"). A pointer that was resolved against a tree knows its target; one whose
    /// target does not exist yet raises PointerResolved when it appears.
    /// </summary>
    public partial class BackboneDataPointer : IDataPointer
    {
        public const string RootPath = "||";
        public const char Separator = '|';
        public const char CellSeparator = '!';

        private BackboneData _Data;

        public BackboneDataPointer(string fullPath)
            : this(fullPath, PointerType.Unknown, null)
        {
        }

        internal BackboneDataPointer(string fullPath, PointerType type, BackboneData data)
        {
            FullPath = fullPath ?? string.Empty;
            string[] names;
            string cellPart;
            IsWellFormed = TryParse(FullPath, out names, out cellPart);
            Names = names ?? new string[0];
            CellPart = cellPart;
            _Data = data;
            Type = type != PointerType.Unknown ? type : TypeFromText(cellPart, IsWellFormed);
        }

        public event EventHandler<PointerResolvedEventArgs> PointerResolved;

        public string FullPath { get; private set; }

        /// <summary>The last name of the path (the cell or range text for cells and ranges).</summary>
        public string Name
        {
            get
            {
                if (CellPart != null)
                {
                    return CellPart;
                }
                return Names.Length == 0 ? string.Empty : Names[Names.Length - 1];
            }
        }

        /// <summary>The path of the folder holding the target.</summary>
        public string Path
        {
            get
            {
                if (CellPart != null)
                {
                    return FullPath.Substring(0, FullPath.LastIndexOf(CellSeparator));
                }
                return Names.Length <= 1 ? RootPath : RootPath + string.Join(Separator.ToString(), Names.Take(Names.Length - 1));
            }
        }

        public PointerType Type { get; private set; }

        /// <summary>True when the pointer points at an existing folder, item, cell or range.</summary>
        public bool IsValid
        {
            get { return _Data != null; }
        }

        public bool IsItem
        {
            get { return Type == PointerType.Item; }
        }

        public Guid Guid
        {
            get { return _Data == null ? Guid.Empty : _Data.Guid; }
        }

        /// <summary>True when the text has the form of a pointer, whether or not its target exists.</summary>
        internal bool IsWellFormed { get; private set; }

        internal string[] Names { get; private set; }

        internal string CellPart { get; private set; }

        internal BackboneData Data
        {
            get { return _Data; }
        }

        internal void SetTarget(BackboneData data)
        {
            _Data = data;
            Type = data.PointerType;
        }

        internal void Resolve(BackboneData data)
        {
            SetTarget(data);
            PointerResolved?.Invoke(this, new PointerResolvedEventArgs(this, data));
        }

        /// <summary>Tells the handlers that the target was not found (PointerResolvedEventArgs.Successful false).</summary>
        internal void ReportNotFound()
        {
            PointerResolved?.Invoke(this, new PointerResolvedEventArgs(this, null));
        }

        /// <summary>
        /// Splits a pointer text into its names and its cell part; false when the text is not a
        /// pointer (no leading "||", an empty name, or a bad cell or range).
        /// </summary>
        public static bool TryParse(string text, out string[] names, out string cellPart)
        {
            names = null;
            cellPart = null;
            if (string.IsNullOrEmpty(text) || !text.StartsWith(RootPath, StringComparison.Ordinal))
            {
                return false;
            }
            var rest = text.Substring(RootPath.Length);
            var bang = rest.IndexOf(CellSeparator);
            if (bang >= 0)
            {
                cellPart = rest.Substring(bang + 1);
                rest = rest.Substring(0, bang);
                if (!IsCellOrRange(cellPart) || rest.Length == 0)
                {
                    return false;
                }
            }
            names = rest.Length == 0 ? new string[0] : rest.Split(Separator);
            if (names.Any(n => n.Trim().Length == 0))
            {
                names = null;
                return false;
            }
            return true;
        }

        private static bool IsCellOrRange(string text)
        {
            CellLocation location;
            var parts = text.Split(':');
            return parts.Length <= 2 && parts.All(p => p.Length > 0 && CellLocation.TryParse(p, out location) && location.Row > 0);
        }

        private static PointerType TypeFromText(string cellPart, bool wellFormed)
        {
            if (!wellFormed)
            {
                return PointerType.Unknown;
            }
            if (cellPart == null)
            {
                return PointerType.Unknown;
            }
            return cellPart.Contains(":") ? PointerType.Range : PointerType.Cell;
        }

        public override string ToString()
        {
            return FullPath;
        }

        public override bool Equals(object obj)
        {
            var other = obj as BackboneDataPointer;
            return other != null && string.Equals(other.FullPath, FullPath, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(FullPath);
        }
    }

    public partial class PointerResolvedEventArgs : EventArgs
    {
        public PointerResolvedEventArgs(BackboneDataPointer pointer, BackboneData data)
        {
            Pointer = pointer;
            Data = data;
        }

        public BackboneDataPointer Pointer { get; private set; }

        public BackboneData Data { get; private set; }
    }
}
