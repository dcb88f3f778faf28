using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Daltemex.Data;

namespace Daltemex.Presentation.Common.Controls.VideoManager
{
    /// <summary>The data-pipe references found in an assignment, and which offsets they use.</summary>
    public class PreviewReferenceFoundEventArgs : EventArgs
    {
        public PreviewReferenceFoundEventArgs(List<string> datapipeRefs)
        {
            DatapipeRefs = datapipeRefs;
            HasSheetOffsets = datapipeRefs.Any(r => r.Contains("[S") || r.Contains("]^"));
            var cells = datapipeRefs.Select(CellPart).ToList();
            HasRowOffsets = cells.Any(c => c.TrimStart('^').EndsWith("^") || c.Contains("^:"));
            HasColumnOffsets = cells.Any(c => Regex.IsMatch(c, @"[A-Za-z]\^"));
        }

        public List<string> DatapipeRefs { get; private set; }

        public bool HasSheetOffsets { get; private set; }

        public bool HasRowOffsets { get; private set; }

        public bool HasColumnOffsets { get; private set; }

        /// <summary>The cell part of a reference: after its "!" and a sheet part "[...]", before a lookup.</summary>
        private static string CellPart(string reference)
        {
            var cell = reference.Contains("!") ? reference.Substring(reference.LastIndexOf('!') + 1) : string.Empty;
            var lookup = cell.IndexOf("<", StringComparison.Ordinal);
            if (lookup >= 0)
            {
                cell = cell.Substring(0, lookup);
            }
            if (cell.Contains("]"))
            {
                cell = cell.Substring(cell.LastIndexOf(']') + 1);
            }
            return cell;
        }
    }

    /// <summary>
    /// Finds the data-pipe references (locators in the global or local data pipe, "|Sources|DataPipe|" and
    /// "|Sources|Local|", and in the workspaces, "|Data|Workspaces|") that the content of an assignment shows: those
    /// named in the item's value and, through the items it names (a schedule's playlists and layouts), in theirs.
    /// </summary>
    public class PreviewReferenceResolver
    {
        private static readonly Regex Locator = new Regex(@"\|\|[^""'\r\n\t<>]+(<Lookup![^>]*>)?", RegexOptions.Compiled);
        private static readonly string[] DataPipeFolders = { "|Sources|DataPipe|", "|Sources|Local|", "|Data|Workspaces|" };

        private readonly BackboneConnection _Connection;
        private readonly string _ItemPath;

        public PreviewReferenceResolver(BackboneConnection connection, string itemPath)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            _Connection = connection;
            _ItemPath = itemPath;
        }

        /// <summary>Raised once the search is done, with the references found in the order they were met.</summary>
        public event EventHandler<PreviewReferenceFoundEventArgs> ResolutionComplete;

        public void StartSearch()
        {
            var found = new List<string>();
            var visited = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            Search(_ItemPath, found, visited);
            ResolutionComplete?.Invoke(this, new PreviewReferenceFoundEventArgs(found));
        }

        private void Search(string path, List<string> found, HashSet<string> visited)
        {
            if (string.IsNullOrEmpty(path) || !visited.Add(path))
            {
                return;
            }
            var pointer = _Connection.ResolvePointer(path, false, false);
            var item = pointer.IsValid ? _Connection[pointer] as BackboneDataItem : null;
            var text = item == null ? null : item.Value as string;
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            // Content is XML: a lookup ("<Lookup!...>") stands escaped in it.
            foreach (Match match in Locator.Matches(System.Net.WebUtility.HtmlDecode(text)))
            {
                var locator = match.Value.Trim();
                if (DataPipeFolders.Any(f => locator.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0))
                {
                    if (!found.Contains(locator, StringComparer.OrdinalIgnoreCase))
                    {
                        found.Add(locator);
                    }
                }
                else if (locator.IndexOf('!') < 0)
                {
                    Search(locator, found, visited);
                }
            }
        }
    }
}
