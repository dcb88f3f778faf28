using System.Collections.Generic;
using System.Linq;
using Daltemex.BackboneShared;

namespace Daltemex.Backbone_Analyzer_Library
{
    /// <summary>What is wrong with a record of the data server's database.</summary>
    public enum ErrorCode
    {
        /// <summary>The item's folder is not in the database.</summary>
        ItemFolderMissing = 1,
        /// <summary>The item is in a folder whose list of items does not name it.</summary>
        ItemNotInValueList = 2,
        /// <summary>A folder's list of items names an item that is not there, or is in another folder.</summary>
        ValueListEntryInvalid = 3,
        /// <summary>The folder's parent is not in the database.</summary>
        FolderParentMissing = 4,
        /// <summary>The folder's parent does not name it in its list of child folders.</summary>
        FolderNotInChildList = 5,
        /// <summary>A folder's list of child folders names a folder that is not there, or is another folder's child.</summary>
        ChildListEntryInvalid = 6
    }

    /// <summary>One fault found: its code, the folder and item it concerns and, for a list entry, the entry.</summary>
    public class Error
    {
        public Error(ErrorCode code, IDataFolder folder, IDataItem item, string entry)
        {
            Code = code;
            Folder = folder;
            Item = item;
            Entry = entry;
        }

        public ErrorCode Code { get; private set; }

        public IDataFolder Folder { get; private set; }

        public IDataItem Item { get; private set; }

        public string Entry { get; private set; }
    }

    /// <summary>
    /// Checks the links between the folders and items of the data server's database: each item's
    /// folder and each folder's parent must exist, and a folder's lists of item ids (ValueList) and
    /// child folder ids (ChildList, both separated by semicolons) must name exactly its items and
    /// children. Folders whose parent is 0 or less are roots.
    /// </summary>
    public class Analyzer
    {
        private Error[] _Errors = new Error[0];

        /// <summary>The faults the last Analyze found.</summary>
        public Error[] Errors
        {
            get { return _Errors; }
        }

        public void Analyze(List<IDataFolder> folders, List<IDataItem> items)
        {
            var errors = new List<Error>();
            var folderById = new Dictionary<int, IDataFolder>();
            foreach (var folder in folders)
            {
                folderById[folder.Id] = folder;
            }
            var itemById = new Dictionary<int, IDataItem>();
            foreach (var item in items)
            {
                itemById[item.Id] = item;
            }

            foreach (var folder in folders)
            {
                IDataFolder parent;
                if (folder.Parent > 0)
                {
                    if (!folderById.TryGetValue(folder.Parent, out parent))
                    {
                        errors.Add(new Error(ErrorCode.FolderParentMissing, folder, null, null));
                    }
                    else if (!IdList.Contains(parent.ChildList, folder.Id))
                    {
                        errors.Add(new Error(ErrorCode.FolderNotInChildList, folder, null, null));
                    }
                }
                foreach (var entry in IdList.Entries(folder.ChildList))
                {
                    int id;
                    IDataFolder child;
                    if (!int.TryParse(entry, out id) || !folderById.TryGetValue(id, out child) || child.Parent != folder.Id)
                    {
                        errors.Add(new Error(ErrorCode.ChildListEntryInvalid, folder, null, entry));
                    }
                }
                foreach (var entry in IdList.Entries(folder.ValueList))
                {
                    int id;
                    IDataItem item;
                    if (!int.TryParse(entry, out id) || !itemById.TryGetValue(id, out item) || item.DataFolderId != folder.Id)
                    {
                        errors.Add(new Error(ErrorCode.ValueListEntryInvalid, folder, null, entry));
                    }
                }
            }

            foreach (var item in items)
            {
                IDataFolder folder;
                if (!folderById.TryGetValue(item.DataFolderId, out folder))
                {
                    errors.Add(new Error(ErrorCode.ItemFolderMissing, null, item, null));
                }
                else if (!IdList.Contains(folder.ValueList, item.Id))
                {
                    errors.Add(new Error(ErrorCode.ItemNotInValueList, folder, item, null));
                }
            }
            _Errors = errors.ToArray();
        }

        /// <summary>
        /// The file items whose value is a full path: they are given the data server's relative
        /// form "Cache|name" (see TelvidorBackboneCommon.LocalToRelativePath) and returned, to be
        /// written back.
        /// </summary>
        public List<IDataItem> UpdateRelativePathsFiles(List<IDataItem> items)
        {
            var changed = new List<IDataItem>();
            foreach (var item in items.Where(i => i.DataType == TelvidorDataType.TelvidorFileGuid))
            {
                var relative = Daltemex.Backbone.Common.TelvidorBackboneCommon.LocalToRelativePath(item.Value);
                if (relative != item.Value)
                {
                    item.Value = relative;
                    changed.Add(item);
                }
            }
            return changed;
        }
    }

    /// <summary>The semicolon-separated id lists of a folder.</summary>
    internal static class IdList
    {
        public static IEnumerable<string> Entries(string list)
        {
            return (list ?? string.Empty).Split(';').Select(e => e.Trim()).Where(e => e.Length > 0);
        }

        public static bool Contains(string list, int id)
        {
            return Entries(list).Contains(id.ToString());
        }

        public static string Add(string list, int id)
        {
            return string.Join(";", Entries(list).Concat(new[] { id.ToString() }));
        }

        public static string Remove(string list, string entry)
        {
            return string.Join(";", Entries(list).Where(e => e != entry));
        }
    }
}
