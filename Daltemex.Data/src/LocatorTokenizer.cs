using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Daltemex.BackboneShared;

namespace Daltemex.Data
{
    /// <summary>What a locator token stands for.</summary>
    public enum LocatorTokenType
    {
        /// <summary>A folder or item name of the path.</summary>
        Name = 0,
        /// <summary>A single cell after '!' ("B3").</summary>
        Cell,
        /// <summary>A cell range after '!' ("A1:C3"); its inner tokens are the two corner cells.</summary>
        Range,
        Resource,
        Coded,
        Index,
        OptionalIndex,
        IdentifierUserMetadata
    }

    /// <summary>Which parts of a cell of a locator move with the data (offsets).</summary>
    [Flags]
    public enum DynamicRowColumn
    {
        None = 0,
        DynamicRow = 1,
        DynamicColumn = 2,
        Dynamic = DynamicRow | DynamicColumn,
        Rows = DynamicRow,
        Columns = DynamicColumn,
        Both = Dynamic
    }

    /// <summary>One part of a locator: a name of its path, or its cell or range.</summary>
    public class LocatorToken
    {
        private static readonly LocatorTokenCollection NoTokens = new LocatorTokenCollection(new LocatorToken[0]);

        public LocatorToken(string name, LocatorTokenType type)
            : this(name, type, null)
        {
        }

        public LocatorToken(string name, LocatorTokenType type, IEnumerable<LocatorToken> innerTokens)
        {
            Name = name;
            Type = type;
            InnerTokens = innerTokens == null ? NoTokens : new LocatorTokenCollection(innerTokens);
        }

        public string Name { get; private set; }

        public LocatorTokenType Type { get; private set; }

        /// <summary>The tokens inside this one (a range's two cells); empty for others.</summary>
        public LocatorTokenCollection InnerTokens { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>A cell token of a locator.</summary>
    public class CellLocatorToken : LocatorToken
    {
        public CellLocatorToken(CellLocation location)
            : base(location.ToString(), LocatorTokenType.Cell)
        {
            Location = location;
        }

        public CellLocation Location { get; private set; }

        public DynamicRowColumn Dynamics { get; internal set; }
    }

    /// <summary>The tokens of a locator in order; ToString gives the locator text back.</summary>
    public class LocatorTokenCollection : IEnumerable<LocatorToken>
    {
        private readonly List<LocatorToken> _Tokens;

        public LocatorTokenCollection(IEnumerable<LocatorToken> tokens)
        {
            _Tokens = tokens.ToList();
        }

        public int Count
        {
            get { return _Tokens.Count; }
        }

        public LocatorToken this[int index]
        {
            get { return _Tokens[index]; }
        }

        /// <summary>The count tokens from startIndex on.</summary>
        public LocatorTokenCollection Subset(int startIndex, int count)
        {
            return new LocatorTokenCollection(_Tokens.GetRange(startIndex, count));
        }

        /// <summary>"||" and the names joined by '|', then '!' and the cell or range if there is one.</summary>
        public override string ToString()
        {
            var sb = new StringBuilder(BackboneDataPointer.RootPath);
            bool first = true;
            foreach (var token in _Tokens)
            {
                if (token.Type == LocatorTokenType.Cell || token.Type == LocatorTokenType.Range)
                {
                    sb.Append(BackboneDataPointer.CellSeparator);
                }
                else if (!first)
                {
                    sb.Append(BackboneDataPointer.Separator);
                }
                sb.Append(token.Name);
                first = false;
            }
            return sb.ToString();
        }

        public IEnumerator<LocatorToken> GetEnumerator()
        {
            return _Tokens.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Splits data-server locators ("||Data|Deployments|Lobby", "||Data|Sheet!B3",
    /// "||Data|Sheet!A1:C3") into tokens: one per name, then one for the cell or range.
    /// </summary>
    public static class LocatorTokenizer
    {
        /// <exception cref="ArgumentException">The text is null or empty.</exception>
        /// <exception cref="FormatException">A name is empty, or the cell or range is not one.</exception>
        public static LocatorTokenCollection Parse(string locator)
        {
            if (string.IsNullOrEmpty(locator))
            {
                throw new ArgumentException("A locator is needed.", "locator");
            }
            var rest = locator.StartsWith(BackboneDataPointer.RootPath, StringComparison.Ordinal) ? locator.Substring(BackboneDataPointer.RootPath.Length) : locator;
            string cellPart = null;
            var bang = rest.IndexOf(BackboneDataPointer.CellSeparator);
            if (bang >= 0)
            {
                cellPart = rest.Substring(bang + 1);
                rest = rest.Substring(0, bang);
            }
            var tokens = new List<LocatorToken>();
            if (rest.Length > 0)
            {
                foreach (var name in rest.Split(BackboneDataPointer.Separator))
                {
                    if (name.Trim().Length == 0)
                    {
                        throw new FormatException("'" + locator + "' has an empty name.");
                    }
                    tokens.Add(new LocatorToken(name, LocatorTokenType.Name));
                }
            }
            if (cellPart != null)
            {
                if (tokens.Count == 0)
                {
                    throw new FormatException("'" + locator + "' names a cell without a sheet.");
                }
                var corners = cellPart.Split(':');
                if (corners.Length > 2)
                {
                    throw new FormatException("'" + cellPart + "' is not a cell or range.");
                }
                var cells = corners.Select(c => new CellLocatorToken(ParseCell(c))).ToList();
                tokens.Add(cells.Count == 1 ? (LocatorToken)cells[0] : new LocatorToken(cellPart, LocatorTokenType.Range, cells));
            }
            return new LocatorTokenCollection(tokens);
        }

        /// <summary>True when the text is a locator of the data server (starts with "||" and parses).</summary>
        public static bool IsLocator(string text)
        {
            if (string.IsNullOrEmpty(text) || !text.StartsWith(BackboneDataPointer.RootPath, StringComparison.Ordinal))
            {
                return false;
            }
            try
            {
                Parse(text);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        private static CellLocation ParseCell(string text)
        {
            CellLocation location;
            if (text.Length == 0 || !CellLocation.TryParse(text, out location) || !location.IsValid || location.Row == 0)
            {
                throw new FormatException("'" + text + "' is not a cell.");
            }
            return location;
        }
    }
}
