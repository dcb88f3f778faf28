using System;
using System.Collections.Generic;
using System.Linq;
using Daltemex.Common;

namespace Daltemex.Data
{
    /// <summary>
    /// Copying and moving folders and items to another folder, and promoting a workspace's Draft content to its Release
    /// folder. Each call answers at once whether the user may (false: nothing was done); the copies are made then, and
    /// CopyCompleted, MoveCompleted or PromotionCompleted follows with the caller's user state, what was made, and the
    /// error met, if any.
    /// </summary>
    public partial class BackboneConnection
    {
        public event EventHandler<ItemsOperationCompletedEventArgs> CopyCompleted;

        public event EventHandler<ItemsOperationCompletedEventArgs> MoveCompleted;

        public event EventHandler<ItemsOperationCompletedEventArgs> PromotionCompleted;

        /// <summary>Copies the folder with all it holds into the target; overwrite replaces a folder of its name there.</summary>
        public bool TryCopy(BackboneDataFolder target, BackboneDataFolder folder, bool overwrite, object userState)
        {
            return Transfer(target, new[] { folder }, new BackboneDataItem[0], overwrite, false, userState);
        }

        /// <summary>Copies the items into the target; overwrite replaces items of their names there.</summary>
        public bool TryCopy(BackboneDataFolder target, IList<BackboneDataItem> items, bool overwrite, object userState)
        {
            return Transfer(target, new BackboneDataFolder[0], items, overwrite, false, userState);
        }

        /// <summary>Moves the folder into the target (a copy there, the folder deleted here).</summary>
        public bool TryMove(BackboneDataFolder target, BackboneDataFolder folder, bool overwrite, object userState)
        {
            return Transfer(target, new[] { folder }, new BackboneDataItem[0], overwrite, true, userState);
        }

        /// <summary>Moves the items into the target (copies there, the items deleted here).</summary>
        public bool TryMove(BackboneDataFolder target, IList<BackboneDataItem> items, bool overwrite, object userState)
        {
            return Transfer(target, new BackboneDataFolder[0], items, overwrite, true, userState);
        }

        /// <summary>
        /// Copies the folders and items of the workspace's Draft folder to the same places in its Release folder,
        /// replacing what is there; false when the workspace has no Release folder the user may write in.
        /// </summary>
        public bool TryPromote(BackboneDataFolder workspace, IList<BackboneDataFolder> folders, IList<BackboneDataItem> items, object userState)
        {
            if (!CanPromote(workspace))
            {
                return false;
            }
            var draft = FindMarkedChild(workspace, DraftMarker);
            var release = FindMarkedChild(workspace, ReleaseMarker);
            var result = new OperationResult();
            foreach (BackboneData source in folders.Cast<BackboneData>().Concat(items))
            {
                try
                {
                    var relative = RelativeNames(draft, source.Parent);
                    if (relative == null)
                    {
                        throw new InvalidOperationException("'" + source.FullPath + "' is not in the Draft folder of '" + workspace.FullPath + "'.");
                    }
                    var target = relative.Aggregate(release, (parent, name) => AppendPublishFolder(parent, name));
                    CopyInto(target, source, true, result);
                }
                catch (Exception ex) when (ex is InvalidOperationException || ex is DataServerException)
                {
                    result.Fail(source, ex);
                }
            }
            Complete(PromotionCompleted, result, userState);
            return true;
        }

        private bool Transfer(BackboneDataFolder target, IList<BackboneDataFolder> folders, IList<BackboneDataItem> items, bool overwrite, bool move, object userState)
        {
            var sources = folders.Cast<BackboneData>().Concat(items).ToList();
            if (!CanAppendPublish(target) || (move && sources.Any(s => !CanDelete(s.Pointer))))
            {
                return false;
            }
            var result = new OperationResult();
            foreach (var source in sources)
            {
                try
                {
                    if (target == source || (source is BackboneDataFolder && (target.FullPath + BackboneDataPointer.Separator).StartsWith(source.FullPath + BackboneDataPointer.Separator, StringComparison.OrdinalIgnoreCase)))
                    {
                        throw new InvalidOperationException("'" + source.FullPath + "' cannot be copied into itself.");
                    }
                    CopyInto(target, source, overwrite, result);
                    if (move)
                    {
                        Delete(source);
                    }
                }
                catch (Exception ex) when (ex is InvalidOperationException || ex is DataServerException)
                {
                    result.Fail(source, ex);
                }
            }
            Complete(move ? MoveCompleted : CopyCompleted, result, userState);
            return true;
        }

        /// <summary>Copies the folder or item into the target; a folder or item of its name there is replaced when overwrite is set.</summary>
        private void CopyInto(BackboneDataFolder target, BackboneData source, bool overwrite, OperationResult result)
        {
            var existing = (BackboneData)target.FindChild(source.Name) ?? target.FindItem(source.Name);
            if (existing != null)
            {
                if (!overwrite)
                {
                    throw new InvalidOperationException("'" + target.FullPath + "' already holds '" + source.Name + "'.");
                }
                Delete(existing);
            }
            var folder = source as BackboneDataFolder;
            if (folder != null)
            {
                var copy = new BackboneDataFolder(folder.Name);
                CopyMetadata(folder, copy);
                target.AddChild(copy);
                CreateFolder(copy);
                OnAdded(copy);
                result.Folders.Add(copy);
                foreach (var child in folder.Children.ToList())
                {
                    CopyInto(copy, child, overwrite, result);
                }
                foreach (var item in folder.Items.ToList())
                {
                    CopyInto(copy, item, overwrite, result);
                }
                return;
            }
            var original = (BackboneDataItem)source;
            var itemCopy = new BackboneDataItem(original.Name, original.DataType.ConvertFromString(original.ValueText), original.DataType);
            CopyMetadata(original, itemCopy);
            itemCopy.FileIsOnDataServer = original.FileIsOnDataServer;
            AppendPublishItem(target, itemCopy);
            if (original.DataType.StorageType == StorageType.File && LocalFile(original) == null && original.FileIsOnDataServer == "1")
            {
                _Channel.Request("FILECOPY", itemCopy.FullPath, original.FullPath);
            }
            result.Items.Add(itemCopy);
        }

        private static void CopyMetadata(BackboneData source, BackboneData copy)
        {
            copy.SystemMetadata.LoadXml(source.SystemMetadata.ToXml());
            copy.UserMetadata.LoadXml(source.UserMetadata.ToXml());
        }

        /// <summary>The names of the folders from the ancestor down to the folder; null when the folder is not below it.</summary>
        private static List<string> RelativeNames(BackboneDataFolder ancestor, BackboneDataFolder folder)
        {
            var names = new List<string>();
            for (var f = folder; f != null; f = f.Parent)
            {
                if (f == ancestor)
                {
                    names.Reverse();
                    return names;
                }
                names.Add(f.Name);
            }
            return null;
        }

        private void Complete(EventHandler<ItemsOperationCompletedEventArgs> handler, OperationResult result, object userState)
        {
            Exception error = result.FailedItems.Count + result.FailedFolders.Count == 0 ? null
                : new ItemsOperationError(string.Join(Environment.NewLine, result.Errors), result.FailedItems, result.FailedFolders, result.Errors);
            var args = new ItemsOperationCompletedEventArgs(result.Items, result.Folders, error, false, userState);
            Post(() => handler?.Invoke(this, args));
        }

        /// <summary>What an operation made, and what failed with which error.</summary>
        private sealed class OperationResult
        {
            public readonly List<BackboneDataItem> Items = new List<BackboneDataItem>();
            public readonly List<BackboneDataFolder> Folders = new List<BackboneDataFolder>();
            public readonly List<BackboneDataItem> FailedItems = new List<BackboneDataItem>();
            public readonly List<BackboneDataFolder> FailedFolders = new List<BackboneDataFolder>();
            public readonly List<string> Errors = new List<string>();

            public void Fail(BackboneData source, Exception error)
            {
                if (source is BackboneDataFolder)
                {
                    FailedFolders.Add((BackboneDataFolder)source);
                }
                else
                {
                    FailedItems.Add((BackboneDataItem)source);
                }
                Errors.Add(error.Message);
            }
        }
    }
}
