using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Daltemex.BackboneShared;
using Daltemex.Common;

namespace Daltemex.Data
{
    /// <summary>
    /// The references between the data server's items: an item uses another when its value (or a cell of its
    /// sheet) names the other's locator. The lookups run over the tree the connection keeps in step with the
    /// data server and report through LocatorReferenceResolved, on the dispatcher, as the data server does.
    /// </summary>
    public partial class BackboneConnection
    {
        private static readonly Regex LocatorPattern = new Regex(@"\|\|[^""'<>\r\n\t]+", RegexOptions.Compiled);

        /// <summary>Raised once for each reference found, or once without a referencing item when there is none.</summary>
        public event EventHandler<TelvidorLocatorReferenceArgs> LocatorReferenceResolved;

        /// <summary>Looks up the items that use the locator (LocatorReferenceType.ReferencedByLocator).</summary>
        public void RequestLocatorUsedByReferences(string locator)
        {
            var results = FindUsedBy(locator);
            Post(() => Report(results));
        }

        public void RequestLocatorUsedByReferences(IEnumerable<string> locators)
        {
            var results = locators.SelectMany(FindUsedBy).ToList();
            Post(() => Report(results));
        }

        /// <summary>Looks up the locators the item at the locator uses (LocatorReferenceType.UsedByLocator).</summary>
        public void RequestLocatorUsingReferences(string locator)
        {
            var original = Find(locator);
            var results = new List<TelvidorLocatorReferenceArgs>();
            var item = original as BackboneDataItem;
            if (item != null)
            {
                foreach (var used in LocatorsIn(item).Distinct(StringComparer.OrdinalIgnoreCase))
                {
                    var target = Find(used);
                    results.Add(Reference(locator, original, LocatorReferenceType.UsedByLocator, used, target));
                }
            }
            if (results.Count == 0)
            {
                results.Add(Reference(locator, original, LocatorReferenceType.UsedByLocator, null, null));
            }
            Post(() => Report(results));
        }

        /// <summary>
        /// Looks up the items whose name holds the text (case ignored) below the folder of the guid (the whole
        /// data folder for Guid.Empty); each is reported as referencing the text.
        /// </summary>
        public void RequestSearchForItemReferences(Guid rootFolderGuid, string text)
        {
            var root = (rootFolderGuid == Guid.Empty ? Find("||Data") : FindByGuid(_Root, rootFolderGuid)) as BackboneDataFolder;
            var results = root == null || string.IsNullOrEmpty(text)
                ? new List<TelvidorLocatorReferenceArgs>()
                : ItemsBelow(root).Where(i => i.Name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                    .Select(i => Reference(text, null, LocatorReferenceType.ReferencedByLocator, i.FullPath, i)).ToList();
            Post(() => Report(results));
        }

        /// <summary>The cells of the sheet at the container's locator that name the used locator.</summary>
        public IEnumerable<CellLocatorDetail> GetUsageDetailForItem(string containerLocator, string usedLocator)
        {
            var item = Find(containerLocator) as BackboneDataItem;
            var sheet = item == null ? null : item.Value as BackboneDataSheet;
            if (sheet == null)
            {
                return Enumerable.Empty<CellLocatorDetail>();
            }
            return sheet.FindText(usedLocator).Select(c => new CellLocatorDetail(c.Cell, c.Name, c.FullText, usedLocator)).ToList();
        }

        /// <summary>Whether the data the pointer points at exists, is not the root and may be deleted.</summary>
        public bool CanDelete(BackboneDataPointer pointer)
        {
            var data = pointer == null ? null : DataTree.Find(_Root, pointer);
            return data != null && data != _Root && (data.AccessAttributes & AccessAttributes.Delete) == AccessAttributes.Delete;
        }

        /// <summary>
        /// Brings the folder and its children up to date with the data server. The connection keeps its whole
        /// tree in step with the server's changes, so they are current already.
        /// </summary>
        public void SnapShotServerFolderAndChildren(BackboneDataFolder folder)
        {
        }

        /// <summary>A pointer at the folder or item of the guid; invalid when there is none.</summary>
        public BackboneDataPointer ResolvePointer(Guid guid)
        {
            var data = FindByGuid(_Root, guid);
            return data == null ? new BackboneDataPointer(string.Empty) : ResolvePointer(data.FullPath);
        }

        private List<TelvidorLocatorReferenceArgs> FindUsedBy(string locator)
        {
            var original = Find(locator);
            var results = _Root == null || string.IsNullOrEmpty(locator)
                ? new List<TelvidorLocatorReferenceArgs>()
                : ItemsBelow(_Root).Where(i => i != original && LocatorsIn(i).Any(l => string.Equals(l, locator, StringComparison.OrdinalIgnoreCase)))
                    .Select(i => Reference(locator, original, LocatorReferenceType.ReferencedByLocator, i.FullPath, i)).ToList();
            if (results.Count == 0)
            {
                results.Add(Reference(locator, original, LocatorReferenceType.ReferencedByLocator, null, null));
            }
            return results;
        }

        private static TelvidorLocatorReferenceArgs Reference(string locator, BackboneData original, LocatorReferenceType type,
                                                              string referencePath, BackboneData reference)
        {
            return new TelvidorLocatorReferenceArgs(locator, original == null ? null : original.SystemMetadata.ToString(), TypeId(original),
                type, referencePath, TypeId(reference), reference != null, reference == null ? null : reference.SystemMetadata.ToString());
        }

        private static int TypeId(BackboneData data)
        {
            var item = data as BackboneDataItem;
            return item != null ? item.DataType.Id : 0;
        }

        /// <summary>The locators an item's value names: in its text, or in the cells of its sheet.</summary>
        private static IEnumerable<string> LocatorsIn(BackboneDataItem item)
        {
            var sheet = item.Value as BackboneDataSheet;
            var texts = sheet != null
                ? sheet.Cells.Where(c => c.Value != null).Select(c => c.Value.ToString())
                : new[] { item.Value == null ? null : item.Value.ToString() };
            return texts.Where(t => !string.IsNullOrEmpty(t))
                .SelectMany(t => LocatorPattern.Matches(t).Cast<Match>().Select(m => m.Value.TrimEnd()));
        }

        private static IEnumerable<BackboneDataItem> ItemsBelow(BackboneDataFolder folder)
        {
            return folder.Items.Concat(folder.Children.SelectMany(ItemsBelow));
        }

        private static BackboneData FindByGuid(BackboneDataFolder folder, Guid guid)
        {
            if (folder == null)
            {
                return null;
            }
            if (folder.Guid == guid)
            {
                return folder;
            }
            return (BackboneData)folder.Items.FirstOrDefault(i => i.Guid == guid)
                ?? folder.Children.Select(c => FindByGuid(c, guid)).FirstOrDefault(d => d != null);
        }

        private BackboneData Find(string locator)
        {
            return _Root == null || string.IsNullOrEmpty(locator) ? null : DataTree.Find(_Root, new BackboneDataPointer(locator));
        }

        private void Report(IEnumerable<TelvidorLocatorReferenceArgs> results)
        {
            var handler = LocatorReferenceResolved;
            if (handler != null)
            {
                foreach (var result in results)
                {
                    handler(this, result);
                }
            }
        }
    }
}
