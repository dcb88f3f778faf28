using System;
using System.Collections.Generic;
using System.Linq;
using Daltemex.Common;

namespace Daltemex.Data
{
    /// <summary>
    /// The folders and items added only where the user's rights allow (the Try... calls answer false where they do
    /// not), the user's folder, and the Draft and Release areas of workspaces.
    /// </summary>
    public partial class BackboneConnection
    {
        private const string DataFolderPath = "||Data";
        private const string UsersFolderPath = "||Users";
        private const string DraftMarker = "Draft";
        private const string ReleaseMarker = "Release";

        /// <summary>The folder of this user ("||Users|name"); null when the server has none.</summary>
        public BackboneDataFolder UserFolder
        {
            get { return GetFolder(new BackboneDataPointer(UsersFolderPath + BackboneDataPointer.Separator + LocalServer.UserName)); }
        }

        /// <summary>Whether a workspace may be imported (the user may write in the Data folder).</summary>
        public bool CanImport()
        {
            return HasAccess(new BackboneDataPointer(DataFolderPath), AccessAttributes.WriteOrCreate);
        }

        /// <summary>Whether the workspace's Draft may be promoted: it has a Release folder the user may write in.</summary>
        public bool CanPromote(BackboneDataFolder workspace)
        {
            return CanAppendPublish(FindMarkedChild(workspace, ReleaseMarker));
        }

        /// <summary>Creates the folder under the parent (or gives the one there); false, and no folder, where the user may not.</summary>
        public bool TryAppendPublishFolder(BackboneDataFolder parent, string name, out BackboneDataFolder folder)
        {
            folder = CanAppendPublish(parent) ? AppendPublishFolder(parent, name) : null;
            return folder != null;
        }

        /// <summary>The path of the same item in its workspace's Draft folder (the path itself when it is in none).</summary>
        public string GetDraftLocator(string path)
        {
            return SwitchArea(path, ReleaseMarker, DraftMarker);
        }

        /// <summary>The path of the same item in its workspace's Release folder (the path itself when it is in none).</summary>
        public string GetReleaseLocator(string path)
        {
            return SwitchArea(path, DraftMarker, ReleaseMarker);
        }

        /// <summary>
        /// The path with the workspace area it passes through (the first folder on it marked Draft or Release, or so
        /// named) replaced by the sibling area of the other kind.
        /// </summary>
        private string SwitchArea(string path, string fromMarker, string toMarker)
        {
            var pointer = new BackboneDataPointer(path);
            var folder = _Root;
            for (int i = 0; folder != null && i < pointer.Names.Length - 1; i++)
            {
                folder = folder.FindChild(pointer.Names[i]);
                if (folder != null && IsMarked(folder, fromMarker))
                {
                    var other = FindMarkedChild(folder.Parent, toMarker);
                    if (other == null)
                    {
                        return path;
                    }
                    var names = pointer.Names.ToArray();
                    names[i] = other.Name;
                    return BackboneDataPointer.RootPath + string.Join(BackboneDataPointer.Separator.ToString(), names)
                        + (pointer.CellPart == null ? string.Empty : BackboneDataPointer.CellSeparator + pointer.CellPart);
                }
            }
            return path;
        }

        private static bool IsMarked(BackboneDataFolder folder, string marker)
        {
            return folder.SystemMetadata.ContainsKey(marker) || string.Equals(folder.Name, marker, StringComparison.OrdinalIgnoreCase);
        }

        private static BackboneDataFolder FindMarkedChild(BackboneDataFolder parent, string marker)
        {
            return parent == null ? null : parent.Children.FirstOrDefault(f => IsMarked(f, marker));
        }
    }

    public partial class BackboneDataPointer
    {
        /// <summary>Tells the listeners that the server has no target for the pointer.</summary>
        internal void OnNotFound()
        {
            PointerResolved?.Invoke(this, new PointerResolvedEventArgs(this, null));
        }
    }
}
