/*
 * Keeps DataFolders in step with the folders of one tree whose IdType metadata matches the list's
 * kind. Attach drops the old tree and walks the new one from its root. Every folder in the tree is
 * watched for child changes and for SystemMetadata changes, and any of these walks the whole tree
 * again. Refresh then reconciles both the watched set and DataFolders by difference, so matching
 * folders keep their place and only the changes raise events. Detach unhooks every folder but
 * leaves DataFolders as it is until the next Attach.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Daltemex.IdType.IdTypeConstants;

namespace Daltemex.Data
{
    /// <summary>
    /// The folders of a connection's tree whose kind (system metadata "IdType") belongs to the
    /// list's kind, kept up to date: folders added, removed or re-marked anywhere in the tree
    /// are added to or removed from DataFolders, raising its CollectionChanged.
    /// </summary>
    public class BackboneDynamicList
    {
        private readonly ObservableCollection<BackboneDataFolder> _DataFolders = new ObservableCollection<BackboneDataFolder>();
        /// <summary>
        /// This holds every folder of the tree, matching or not, because any of them can gain
        /// children or be re-marked.
        /// </summary>
        private readonly HashSet<BackboneDataFolder> _Watched = new HashSet<BackboneDataFolder>();
        private BackboneDataFolder _Root;

        internal BackboneDynamicList(IdTypeConstant idType)
        {
            IdType = idType;
        }

        public IdTypeConstant IdType { get; private set; }

        /// <summary>The matching folders, in tree order as they were found.</summary>
        public ObservableCollection<BackboneDataFolder> DataFolders
        {
            get { return _DataFolders; }
        }

        /// <summary>The kind a folder is marked with; None when it carries no (readable) IdType.</summary>
        public static IdTypeConstant KindOf(BackboneData folder)
        {
            MetaDataField field;
            int value;
            // The value is read as text and parsed: "7" gives (IdTypeConstant)7, while a missing
            // field, a null value or non-numeric text gives None.
            if (folder.SystemMetadata.TryGetValue(IdTypeConstants.MetadataName, out field) && field.Value != null
                && int.TryParse(field.Value.ToString(), out value))
            {
                return (IdTypeConstant)value;
            }
            return IdTypeConstant.None;
        }

        internal void Attach(BackboneDataFolder root)
        {
            // Unhooking first keeps the folders of an earlier root from still triggering
            // refreshes.
            Detach();
            _Root = root;
            Refresh();
        }

        internal void Detach()
        {
            foreach (var folder in _Watched)
            {
                folder.ChildrenChanged -= Folder_Changed;
                folder.PropertyChanged -= Folder_PropertyChanged;
            }
            _Watched.Clear();
            _Root = null;
        }

        private void Refresh()
        {
            var present = new HashSet<BackboneDataFolder>();
            var matching = new List<BackboneDataFolder>();
            if (_Root != null)
            {
                Walk(_Root, present, matching);
            }
            // Folders that have left the tree are unhooked, so changes in subtrees that were
            // removed no longer cause refreshes.
            foreach (var gone in _Watched.Where(f => !present.Contains(f)).ToList())
            {
                gone.ChildrenChanged -= Folder_Changed;
                gone.PropertyChanged -= Folder_PropertyChanged;
                _Watched.Remove(gone);
            }
            foreach (var folder in present.Where(f => !_Watched.Contains(f)))
            {
                folder.ChildrenChanged += Folder_Changed;
                folder.PropertyChanged += Folder_PropertyChanged;
                _Watched.Add(folder);
            }
            // Removals run before additions. Folders that still match keep their index, and new
            // matches go to the end, so after later changes the order is no longer strictly tree
            // order.
            foreach (var gone in _DataFolders.Where(f => !matching.Contains(f)).ToList())
            {
                _DataFolders.Remove(gone);
            }
            foreach (var folder in matching.Where(f => !_DataFolders.Contains(f)))
            {
                _DataFolders.Add(folder);
            }
        }

        private void Walk(BackboneDataFolder folder, HashSet<BackboneDataFolder> present, List<BackboneDataFolder> matching)
        {
            present.Add(folder);
            if (IdTypeConstants.Matches(IdType, KindOf(folder)))
            {
                matching.Add(folder);
            }
            // The loop walks a copy of Children, so it walks a fixed list of the children.
            foreach (var child in folder.Children.ToList())
            {
                Walk(child, present, matching);
            }
        }

        private void Folder_Changed(object sender, EventArgs e)
        {
            Refresh();
        }

        private void Folder_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of SystemMetadata can change a folder's kind, so other property
            // changes are ignored.
            if (e.PropertyName == "SystemMetadata")
            {
                Refresh();
            }
        }
    }
}
