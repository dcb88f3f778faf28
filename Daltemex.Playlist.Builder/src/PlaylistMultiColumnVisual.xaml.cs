/*
 * Hosts a Playlist in a multi-column Syncfusion tree with an optional preview pane, and turns user
 * edits into changes on the Playlist model. Add, import, paste, delete, move and drag-drop all
 * change parent playlists through Add, InsertAt or Remove, then HilightItem selects the result and
 * PlayListWasModified flags the change. Clipboard copy and drag-drop both serialize the selection
 * to XML rooted in a MoxiePlaylist element, and ImportPlaylist parses that XML back into the tree.
 * While previewing, a PlaylistViewer plays HostedPlaylist, and each item it starts is highlighted
 * and shown in the summary fields. After a load, PrepareForExpand, the controller's resolved event
 * and a one-second timer expand nodes until every node is open. Shared fields tie handlers
 * together: _ItemToSelectFocus links HilightItem to ItemGenerated, and _DragDropItems links drag
 * start and SelectedToXml to GetUserSelectedList.
 */
namespace Daltemex.Playlists.Builder
{
    using Daltemex.Playlists.Builder.Properties;
    using Daltemex.Data;
    using Daltemex.Presentation.Playlists;
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Shapes;
    using System.Windows.Threading;
    using System.Xml.Linq;
    using Syncfusion.Windows.Tools.Controls;

    /// <summary>
    /// The PlaylistMultiColumnVisual control is the generic editor for Playlists.
    /// </summary>
    public partial class PlaylistMultiColumnVisual : UserControl
    {
        #region Delegates and Events
        public delegate void ItemClickedEventHandler(object sender, ItemClickedEventArgs e);
        /// <summary>
        /// The type parameter named PlayItem is a generic parameter, so inside this delegate it
        /// stands for whatever type argument is supplied, not for the PlayItem class.
        /// </summary>
        public delegate void RoutedTreeItemEventHandler<PlayItem>(object sender, RoutedTreeItemEventArgs<PlayItem> e);

        /// <summary>
        /// Raised by Tree_MouseDoubleClick with the selected item, only when that item is not
        /// read-only and the preview viewer is neither playing nor previewing.
        /// </summary>
        public event ItemClickedEventHandler PlayItemDblClickedEvent;

        /// <summary>
        /// Raised on every handled selection change outside preview mode, with HostedPlaylist as
        /// the sender and the current SelectedItem in the arguments.
        /// </summary>
        public event ItemClickedEventHandler PlayItemSeletedEvent;

        /// <summary>
        /// Raised by PlayListWasModified after cut, import, drag copy and drag move.
        /// </summary>
        public event EventHandler PlaylistModified;

        /// <summary>
        /// Raised when the playback area is resized while visible, and when a tree column reports a
        /// new ActualWidth.
        /// </summary>
        public event EventHandler PreviewSizeModified;
        #endregion

        #region Public Member Variables
        /// <summary>
        /// C0 and C1 hold the widths of PlaybackArea columns 0 and 1. GetPreviewSizes captures them
        /// and ResetPreviewWindowSize writes them back.
        /// </summary>
        public GridLength C0 { get; set; }

        public GridLength C1 { get; set; }

        /// <summary>
        /// Root of the edited tree. It is the fallback target for imports, the fallback selection
        /// when nothing is selected, and the source for the preview viewer. AddNewPlaylistItem
        /// assigns it when it is null.
        /// </summary>
        public Playlist HostedPlaylist { get; set; }

        public LocalBackboneServer LocalServer { get; set; }

        /// <summary>
        /// Returns the same control as _PlaylistTree. The constructor configures it under both
        /// names.
        /// </summary>
        public TreeViewAdv MoxieTree
        {
            get { return _PlaylistTree; }
        }

        public ContextMenu NodeContextMenu
        {
            get { return _PlaylistTree.ContextMenu; }
            set { _PlaylistTree.ContextMenu = value; }
        }

        /// <summary>
        /// Null until previewing first starts. Close sets it back to null, so the next preview
        /// builds a new viewer.
        /// </summary>
        public PlaylistViewer PlaylistZoneWindow
        {
            get { return _PlaylistZoneWindow; }
        }

        /// <summary>
        /// R0 and R1 hold the heights of TreeItemVisual rows 1 and 2, which are the tree and
        /// preview rows that ResetPreviewWindowSize restores.
        /// </summary>
        public GridLength R0 { get; set; }

        public GridLength R1 { get; set; }

        /// <summary>
        /// Call this from any Visual to retrieve the nodes belonging to the Tree.
        /// </summary>
        public IEnumerable<TreeViewItemAdv> RecursiveNodeList
        {
            // Walks the tree depth-first, each parent before its children. Nodes whose containers
            // have not been generated yet, such as those under collapsed parents, are skipped
            // together with their subtrees.
            get
            {
                var constructed_response = _PlaylistTree.Items;               
                return BrowseContainers(_PlaylistTree);
            }
        }

        public BackboneConnection RemoteDataServer { get; set; }

        public TreeViewItemAdv RootNode
        {
            // Maps the first top-level data item to its container. This is null when the tree is
            // empty or when that container has not been generated yet.
            get
            {
                // Check to make sure we have add least one node to grab.
                if (_PlaylistTree.Items.Count > 0)
                {
                    var constructed_response = _PlaylistTree.ItemContainerGenerator.ContainerFromItem(_PlaylistTree.Items[0]) as TreeViewItemAdv;
                    return constructed_response;
                }

                return null;
            }
        }

        public bool RootNodeIsSelected
        {
            // False when there is no generated root container, so an empty or unrendered tree
            // never reports its root as selected.
            get
            {
                TreeViewItemAdv node = RootNode;
                if (node != null && node.IsSelected)
                {
                    return true;
                }

                return false;
            }
        }

        public PlayItem SelectedItem
        {
            // Prefers the tree's single SelectedItem and falls back to the first multi-selection
            // entry. Entries that are not PlayItem instances come back as null.
            get
            {
                if (_PlaylistTree.SelectedItem != null)
                {
                    return _PlaylistTree.SelectedItem as PlayItem;
                }
                else if (_PlaylistTree.SelectedItems.Count > 0)
                {
                    return _PlaylistTree.SelectedItems[0] as PlayItem;
                }

                return null;
            }

            // Clears any multi-selection, then selects through HilightItem. Setting null leaves
            // nothing selected because HilightItem returns at once on null.
            set
            {
                _PlaylistTree.SelectedItems.Clear();
                HilightItem(value);
            }
        }

        public List<PlayItem> SelectedItems
        {
            // Returns null rather than an empty list when nothing is selected. Non-PlayItem
            // entries in the multi-selection are skipped. When the multi-selection list is empty,
            // the single SelectedItem is wrapped in a one-element list.
            get
            {
                if (_PlaylistTree == null && _PlaylistTree.SelectedItems == null)
                {
                    return null;
                }

                if (_PlaylistTree.SelectedItems.Count > 0)
                {
                    List<PlayItem> selected = new List<PlayItem>();
                    PlayItem item;
                    foreach (object selectedItem in _PlaylistTree.SelectedItems)
                    {
                        item = selectedItem as PlayItem;
                        if (item != null)
                        {
                            selected.Add(item);
                        }
                    }

                    return selected;
                }
                else if (_PlaylistTree.SelectedItem != null)
                {
                    return
                        new List<PlayItem> { _PlaylistTree.SelectedItem as PlayItem };
                }

                return null;
            }
        }

        /// <summary>
        /// Set by ExpandAll. ExpandAllItemsOnPlaylistView reads it to decide whether the first full
        /// expansion has already run.
        /// </summary>
        public bool InitialExpandAllCalled { get; set; }            
        #endregion

        #region Member Variables - Private
        /// <summary>
        /// Custom clipboard format name, read from resources. Copy writes under this name, and
        /// paste detection checks for the same name.
        /// </summary>
        private string _PlaylistClipboardStr = Daltemex.Playlists.Builder.Properties.Resources.MoxiePlaylist;

        #endregion

        #region Constructors

        /// <summary>
        /// InitializeComponent must run first, because _PlaylistTree, TreeItemVisual and
        /// PlaybackArea come from the XAML. GetPreviewSizes runs before anything resizes the rows,
        /// so R0, R1, C0 and C1 start as the XAML layout values.
        /// </summary>
        public PlaylistMultiColumnVisual(BackboneConnection remoteDataServer, LocalBackboneServer localServer)
        {
            this.InitializeComponent();
            // NaN width and height make the control size itself to its container instead of
            // keeping fixed dimensions.
            this.Width = Double.NaN;
            this.Height = Double.NaN;

            _DataItemThumbnails = new List<KeyValuePair<string, BitmapSource>>();
            this.RemoteDataServer = remoteDataServer;
            this.LocalServer = localServer;

            _DragDropItems = new List<PlayItem>();

            _PlaylistTree.PreviewMouseRightButtonDown += _PlaylistTree_PreviewMouseRightButtonDown;
            _PlaylistTree.ItemGenerated += _PlaylistTree_ItemGenerated;

            // Drops are handled in the preview phase, so _PlaylistTree_DragEnd runs before the
            // tree's own drop logic and then marks the event handled.
            DragDrop.AddPreviewDropHandler(_PlaylistTree, _PlaylistTree_DragEnd);
         
            GetPreviewSizes();

            // With sorting off, the tree shows items in the playlist's own order, which the
            // index-based insert and move methods rely on.
            MoxieTree.EnabledRecursiveSorting = false;
            MoxieTree.Sorting = Syncfusion.Windows.Tools.SortDirection.None;
            MoxieTree.PreviewMouseLeftButtonDown += MoxieTree_PreviewMouseLeftButtonDown;
            MoxieTree.PreviewMouseDoubleClick += MoxieTree_PreviewMouseDoubleClick;
            _PlaylistTree.PreviewSelectedItemChanged += _PlaylistTree_PreviewSelectedItemChanged;

            this._PlaylistTree.VisualStyle = Syncfusion.Windows.Tools.TreeViewAdvVisualStyle.Classic;
            this._PlaylistTree.Background = Brushes.White;
            this._PlaylistTree.SelectedBackground = Daltemex.Controls.ModernProfile.ColorOffice2016Dark;
            this._PlaylistTree.SelectedBorderBrush = Daltemex.Controls.ModernProfile.ColorOffice2016Medium;
            this._PlaylistTree.MouseOverBackground = Daltemex.Controls.ModernProfile.ColorOffice2016Dark;
            this._PlaylistTree.MouseOverBorderBrush = Daltemex.Controls.ModernProfile.ColorOffice2016Text;
            this._PlaylistTree.SelectionUnfocussedBackcolor = Daltemex.Controls.ModernProfile.ColorOffice2016Dark;

            this.LocalizeTheColumnHeaders();
        }

        /// <summary>
        /// Cancels any sort the tree tries to apply, keeping the playlist order.
        /// </summary>
        private void MoxieTree_BeforeItemSort(object sender, SortModeChangeEventArgs e)
        {
            e.Cancel = true;
        }
        #endregion

        #region Static Methods

        /// <summary>
        /// foreach casts each element of nodes to TreeViewItemAdv, so this walk suits collections
        /// that hold containers directly. Nodes are yielded parent first. A node with a null header
        /// ends only its own level: in A(children B with null header, then C), A is yielded, B's
        /// level stops before C, and the walk resumes with A's next sibling.
        /// </summary>
        public static IEnumerable<TreeViewItemAdv> BrowseNodes(ItemCollection nodes)
        {
            foreach (TreeViewItemAdv node in nodes)
            {
                if (node.Header == null)
                {
                    yield break;
                }

                yield return node;

                foreach (TreeViewItemAdv n in BrowseNodes(node.Items))
                {
                    yield return n;
                }
            }
        }

        /// <summary>
        /// Works for data-bound trees as well. Each item is used as a container if it is one;
        /// otherwise the ItemContainerGenerator maps it to one. Items without a generated container
        /// are skipped. The null-header rule matches BrowseNodes.
        /// </summary>
        private static IEnumerable<TreeViewItemAdv> BrowseContainers(ItemsControl parent)
        {
            foreach (object o in parent.Items)
            {
                TreeViewItemAdv node = (o as TreeViewItemAdv) ?? (parent.ItemContainerGenerator.ContainerFromItem(o) as TreeViewItemAdv);
                if (node == null)
                {
                    continue;
                }

                if (node.Header == null)
                {
                    yield break;
                }

                yield return node;

                foreach (TreeViewItemAdv n in BrowseContainers(node))
                {
                    yield return n;
                }
            }
        }
        #endregion

        #region Functions - Public

        /// <summary>
        /// The parent is set and its container expanded before insertion, so the new row appears in
        /// an open node. The item goes right after targetItem or at the end. Thumbnail creation
        /// runs last, once the item sits in the playlist.
        /// </summary>
        public void AddNewPlaylistItem(Playlist playlist, PlayItem item, PlayItem targetItem)
        {
            item.ParentPlaylist = playlist;

            ExpandPlaylist(playlist);

            // Check to see if we need to set the item to the same mode type as its parent playlist.
            if (playlist.PlayType == PlaylistType.TimeBased && (!item.IsPlaylist))
            {
                item.PlayType = PlaylistType.TimeBased;
                if (item.DurationType == PlaylistItemDurationType.DataTrigger)
                {
                    item.DurationType = PlaylistItemDurationType.Seconds; // Reset to default seconds.
                }
            }

            // An empty playlist just gets the item. If no hosted playlist exists, this playlist
            // becomes the root the control works on.
            if (playlist.Items.Count == 0)
            {
                playlist.Add(item);
                if (HostedPlaylist == null)
                {
                    // If the Root Playlist is gone then set this list as the main/root playlist.
                    HostedPlaylist = playlist;
                }
            }
            else
            {
                // Example with items [a,b,c]: target b gives index 1, so InsertAt(2) puts the item
                // between b and c. Target c gives index 2, which equals Count-1, so the item is
                // appended. A null target, or one not in the list, leaves index -1, so InsertAt(0)
                // puts the item first.
                int index = -1;
                if (targetItem != null)
                {
                    index = playlist.Items.IndexOf(targetItem);
                }

                if (playlist.Items.Count == 0 || index == playlist.Items.Count - 1)
                {
                    playlist.Add(item);
                }
                else
                {
                    playlist.InsertAt(index + 1, item);
                }
            }

            playlist.GetThumbnail(item);
        }

        /// <summary>
        /// The tree's top level becomes the playlist's Items collection rather than the playlist
        /// itself. Nothing happens before the XAML tree exists.
        /// </summary>
        public void AssignItemsSource(Playlist playlist)
        {
            if (_PlaylistTree != null)
            {
                _PlaylistTree.ItemsSource = playlist.Items;
            }
        }

        /// <summary>
        /// Copying always happens first. Deletion follows only for a cut whose copy produced
        /// non-empty XML, so a failed clipboard write never removes items.
        /// </summary>
        public void ClipboardGetSelectedItems(bool cut)
        {
            ClipboardCopySelectedAppointments();
            if (cut && _ClipboardCopied)
            {
                DeleteSelectedItems();
            }
        }

        public bool ClipboardHasMoxieAppointments()
        {
            // Returns true only when the clipboard holds the custom format and a tree item is
            // selected to paste onto. Any exception from clipboard access is swallowed and
            // reported as false.
            try
            {
                IDataObject dataObject = System.Windows.Clipboard.GetDataObject();
                if (dataObject != null)
                {
                    return dataObject.GetDataPresent(_PlaylistClipboardStr) && (_PlaylistTree.SelectedItem != null);
                }
            }
            catch (Exception)
            {
                
            }

            return false;
        }

        public string ClipboardPlaylistXmlData()
        {
            // Goes through ClipboardHasMoxieAppointments, so it also needs a current selection. It
            // returns an empty string when the format is absent, nothing is selected, or any
            // exception occurs.
            try
            {
                if (ClipboardHasMoxieAppointments())
                {
                    IDataObject dataObject = System.Windows.Clipboard.GetDataObject();
                    if ((dataObject != null) && dataObject.GetDataPresent(_PlaylistClipboardStr))
                    {
                        object xmlData = dataObject.GetData(_PlaylistClipboardStr);
                        return xmlData.ToString();
                    }
                }
                
                return string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }               
        }

        public void Close()
        {
            // Nothing happens if preview never started. The viewer is detached from the host
            // border and unsubscribed before Stop(true), so any ItemPlayingEvent raised while
            // stopping no longer reaches PreviewWindow_NewItemEvent.
            if (_PlaylistZoneWindow != null)
            {
                if (_PlayBackWindow != null && _PlayBackWindow.Child != null)
                {
                    _PlayBackWindow.Child = null;
                }

                _PlaylistZoneWindow.ItemPlayingEvent -= PreviewWindow_NewItemEvent;
                _PlaylistZoneWindow.Stop(true);
                _PlaylistZoneWindow = null;
            }
        }

        public void CollapseAll()
        {
            TreeViewHelper.CollapseAll(this._PlaylistTree);
        }

        /// <summary>
        /// Both gallery methods go through CollapseAllofType. Only the expand flag differs, false
        /// here and true in ExpandGalleries.
        /// </summary>
        public void CollapseGalleries()
        {
            CollapseAllofType(_PlaylistTree, false, PlaylistType.Gallery);
        }

        /// <summary>
        /// Copy does not call PlayListWasModified, because the playlist itself is unchanged.
        /// </summary>
        public void Copy()
        {
            ClipboardGetSelectedItems(false);            
        }

        /// <summary>
        /// Cut reports a modification even when the copy failed and nothing was deleted.
        /// </summary>
        public void Cut()
        {
            ClipboardGetSelectedItems(true);
            PlayListWasModified();
        }

        /// <summary>
        /// The replacement selection is computed before each removal, because GetNewSelection needs
        /// the item's current index in its parent.
        /// </summary>
        public void DeleteSelectedItems()
        {
            PlayItem newSelection = null;

            if (_PlaylistTree.SelectedItems.Count == 1) // Single selected item.
            {
                PlayItem item = _PlaylistTree.SelectedItem as PlayItem;
                if (item != null)
                {
                    newSelection = GetNewSelection(item);
                    item.ParentPlaylist.Remove(item);
                }
            }
            else // have some selected off a multiple selection.
            {
                // The selection is copied to a list first, because removing items can change the
                // tree's SelectedItems while the loop runs. With several items, newSelection ends
                // up as the neighbour of the last one processed.
                List<PlayItem> itemList = new List<PlayItem>();
                foreach (PlayItem item in _PlaylistTree.SelectedItems)
                {
                    itemList.Add(item);
                }

                foreach (PlayItem item in itemList)
                {
                    newSelection = GetNewSelection(item);

                    if (item.ParentPlaylist != null)
                    {
                        item.ParentPlaylist.Remove(item);
                    }
                    
                }
            }

            if (newSelection != null)
            {
                HilightItem(newSelection);
            }
        }

        /// <summary>
        /// The flag is set before expanding, so ExpandAllItemsOnPlaylistView sees the initial
        /// expansion as done even if the helper does not finish opening every node.
        /// </summary>
        public void ExpandAll()
        {
            InitialExpandAllCalled = true;

            TreeViewHelper.ExpandAll(this._PlaylistTree);
        }

        public void ExpandGalleries()
        {
            CollapseAllofType(_PlaylistTree, true, PlaylistType.Gallery);
        }

        /// <summary>
        /// Collects ancestor playlist names, nearest last, and leaves out the item's own name.
        /// Example: item x in playlist P inside root R. The first pass sets path to "P". The second
        /// gives "R \ P". The loop then stops at R because R.IsRoot.
        /// </summary>
        public string FindFullPath(PlayItem item)
        {
            string path = string.Empty;

            while (item.ParentPlaylist != null && !item.IsRoot)
            {
                if (path.Equals(string.Empty))
                {
                    path = item.ParentPlaylist.Name;
                }
                else
                {
                    path = string.Format("{0} \\ {1}", item.ParentPlaylist.Name, path);
                }

                item = item.ParentPlaylist;
            }

            if (path.StartsWith("\\ "))
            {
                return path.Substring(2);
            }

            return path;
        }

        /// <summary>
        /// The item is stored in _ItemToSelectFocus before the container lookup. If its container
        /// is not generated yet, _PlaylistTree_ItemGenerated finishes the selection later. While
        /// that field is set, _PlaylistTree_PreviewSelectedItemChanged leaves the selection alone.
        /// </summary>
        public void HilightItem(PlayItem item)
        {
            if (item == null)
            {
                return;
            }

            _ItemToSelectFocus = item;

            TreeViewItemAdv tvi = _PlaylistTree.GetContainerFromItem(item);
            if (tvi != null)
            {
                // Multi-select is switched off around the IsSelected change so it acts as a single
                // selection, then switched back on. Highlighted playlists are fully expanded. Rows
                // are scrolled into view only while previewing, so the playing item stays visible.
                _PlaylistTree.AllowMultiSelect = false;
                tvi.IsSelected = true;
                if (item.IsPlaylist)
                {
                    TreeViewHelper.ExpandAll(MoxieTree, tvi);
                }

                if (_Previewing)
                {
                    _PlaylistTree.BringIntoView(tvi);
                }

                _PlaylistTree.AllowMultiSelect = true;
            }
        }

        public void ExpandPlaylist(Playlist playlist)
        {
            // Only playlists whose container already exists are expanded. Otherwise the call does
            // nothing.
            if (playlist == null)
            {
                return;
            }

            TreeViewItemAdv tvi = _PlaylistTree.GetContainerFromItem(playlist);
            if (tvi != null)
            {
                tvi.IsExpanded = true;
            }
        }

        public void ImportPlaylist(PlayItem target, string xmlData, string fileName, bool asLink, Guid playlistGuid)
        {
            // An empty fileName means the XML came from the clipboard or a drag, and its items are
            // added one by one. A file name means the whole XML becomes one named playlist, either
            // copied or linked.
            bool isNew = String.IsNullOrEmpty(fileName);
            bool importWasSuccessful = false;

            // With no target, the last top-level item of HostedPlaylist is used, or HostedPlaylist
            // itself when it is empty. Without a hosted playlist nothing is imported.
            if (target == null)
            {
                if (HostedPlaylist == null)
                {
                    return;
                }

                target = HostedPlaylist;
                if (HostedPlaylist.Items.Count > 0)
                {
                    target = HostedPlaylist.Items[HostedPlaylist.Items.Count - 1];
                }
            }

            Playlist parentPlaylist;

            // Dropping onto a modifiable playlist puts new items inside it. Dropping onto anything
            // else makes them siblings after the target. In the first case the target is not among
            // its own items, so AddNewPlaylistItem inserts at index 0.
            if (target.IsPlaylist && PlaylistUtil.CanBeModified(target as Playlist))
            {
                parentPlaylist = target as Playlist;
            }
            else
            {
                parentPlaylist = target.ParentPlaylist;
            }

            // We are checking the parent playlist because we may be dropping on an item (parentPlaylist) 
            // within our selected playlist (where we going to be putting the new stuff into).
            if (parentPlaylist != null)
            {
                // Remembered so Controller_PlaylistResolvedAllItemsEvent can expand this playlist
                // once the controller has resolved everything.
                this.importTarget = parentPlaylist;
                // Only XML that begins with one of these two root elements is parsed. Any other
                // text leaves importWasSuccessful false and ends in the invalid-playlist warning.
                if ((xmlData.StartsWith("<MoxiePlaylist")) || (xmlData.StartsWith("<Playlist")))
                {   
                    Playlist playlist = new Playlist(null, LocalServer);
                    if (playlist != null)
                    {
                        // The temporary playlist is parented to the destination and shares the
                        // hosted data server before loading, and it is never treated as a root.
                        playlist.ParentPlaylist = parentPlaylist;
                        playlist.DataServer = HostedPlaylist.DataServer;

                        playlist.LoadPlaylistFromXml(xmlData);
                        playlist.IsRoot = false;

                        // Check to see if the playlist contains an out of range playlist, and if the
                        // playlist container we are dropping into is not supported the out of range concept.
                        // If it does, warn the users.
                        if ((playlist.Items.Count > 0) && (playlist.Items[0] != null) &&
                            parentPlaylist.PlayType == PlaylistType.TimeBased)
                        {
                            if (OutOfRangeIssue(parentPlaylist, playlist.Items[0]))
                            {
                                System.Windows.Forms.DialogResult result = System.Windows.Forms.DialogResult.Yes;
                                // Links skip the prompt. result stays Yes, so a linked
                                // out-of-range playlist is always downgraded to a regular
                                // playlist.
                                if (!asLink)
                                {
                                    result =
                                    System.Windows.Forms.MessageBox.Show(string.Format("{0} [{1}] {2}{3}",
                                        Daltemex.Playlists.Builder.Properties.Resources.ThePlaylist, parentPlaylist.Name, Daltemex.Playlists.Builder.Properties.Resources.AlreadyContainsAnOutOfRangePlaylist, Environment.NewLine) +
                                    Daltemex.Playlists.Builder.Properties.Resources.DoYouWishToInsertThisPlaylistAsATimeBasedPlaylist,
                                    Daltemex.Playlists.Builder.Properties.Resources.OutOfRangeExists, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Warning);
                                    
                                }
                                
                                if (result != System.Windows.Forms.DialogResult.Cancel)
                                {
                                    // Since this playlist is inserted into a time based playlist, and we already
                                    // have an OOR playlist, then we force the dropped playlist to be just a regular
                                    // playlist.
                                    PlayItem firstPlayListItem = playlist.Items[0];
                                    firstPlayListItem.PlayType = PlaylistType.Playlist;
                                }
                                else
                                {
                                    // Cancelling leaves the method before the controller rescan,
                                    // the expansion, the modified notice and the warning.
                                    return;
                                }
                            }
                        }

                        // For a locator, the name is the text after the last '|' and the locator
                        // becomes the data path. For a file, the name is the file name without its
                        // extension, so C:\Shows\Evening.xml gives Evening.
                        if (!isNew)
                        {
                            string name = string.Empty;
                            if (LocatorTokenizer.IsLocator(fileName))
                            {
                                name = fileName.Substring(fileName.LastIndexOf("|") + 1);
                                playlist.DataServerItemPath = fileName;
                            }
                            else
                            {
                                name = System.IO.Path.GetFileNameWithoutExtension(fileName);
                            }

                            playlist.Name = name;

                            if (!asLink)
                            {
                                this.AddNewPlaylistItem(parentPlaylist, playlist, target);
                            }
                            else
                            {
                                this.LinkNewPlaylistItem(parentPlaylist, playlist, target);
                            }

                            HilightItem(playlist);
                        }
                        else
                        {
                            #region process each item since it is not a link but a copy of 1 or more playitems.
                            // Each item is inserted after the one before it, so order is kept.
                            // With target T and items a and b, a goes after T and b after a.
                            PlayItem t = target; // Initialize to what we selected for new playlist.
                            foreach (PlayItem item in playlist.Items)
                            {
                                // Check to make sure if the playlists item IS NOT a time based but an item says it is an out of range playlist,
                                // then change it to a regular playlist.
                                if ((parentPlaylist.PlayType != PlaylistType.TimeBased) &&
                                    ( item.PlayType == PlaylistType.OutOfRange))
                                {
                                    item.PlayType = PlaylistType.Playlist;
                                }
                                                                
                                // Add the item to the playlist tree.
                                AddNewPlaylistItem(parentPlaylist, item, t);
                                t = item;
                            }

                            // Highlight the first added item, or the parent playlist if nothing was added.
                            if (playlist.Items.Count > 0)
                            {
                                HilightItem(playlist.Items[0]);
                            }
                            else
                            {
                                HilightItem(parentPlaylist);
                            }
                            #endregion
                        }

                        importWasSuccessful = true;
                    }
                    
                    // Runs after any accepted XML, including an empty one. Linked playlists are
                    // rescanned, the destination is expanded and a modification is reported.
                    HostedPlaylist.Controller.LookForAllLinkedPlaylistsAndStartSubscriptions(false);
                    this.ExpandPlaylist(parentPlaylist);
                    PlayListWasModified();
                }

                // The warning names fileName, which is empty for clipboard and drag imports.
                if (!importWasSuccessful)
                {
                    System.Windows.Forms.MessageBox.Show(string.Format("{0} [{1}] {2}",
                                    Daltemex.Playlists.Builder.Properties.Resources.YourSelection, fileName, Daltemex.Playlists.Builder.Properties.Resources.NotValidPlaylistInformation),
                                    Daltemex.Playlists.Builder.Properties.Resources.InvalidPlaylist,
                                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }
            }
        }

        public void PrepareForExpand()
        {
            // Must be called before the controller raises PlaylistResolvedAllItemsEvent. Otherwise
            // the handler never runs, and nothing here resets the wait cursor.
            this.Cursor = Cursors.Wait;
            if (HostedPlaylist != null)
            {
                if (HostedPlaylist.Controller != null)
                {
                    HostedPlaylist.Controller.PlaylistResolvedAllItemsEvent += Controller_PlaylistResolvedAllItemsEvent;
                }
            }
        }

        void Controller_PlaylistResolvedAllItemsEvent(object sender, EventArgs e)
        {
            // The handler removes itself, so each PrepareForExpand call leads to one expansion
            // pass. It then starts the timer that keeps expanding and finally restores the arrow
            // cursor.
            if (HostedPlaylist != null)
            {
                if (HostedPlaylist.Controller != null)
                {
                    HostedPlaylist.Controller.PlaylistResolvedAllItemsEvent -= Controller_PlaylistResolvedAllItemsEvent;
                }
            }
            
            if (this.importTarget != null)
            {
                ExpandPlaylist(this.importTarget);
            }

            PlaylistViewTimerStart();
        }

        /// <summary>
        /// Fills the column headers and the summary pane labels from resources. The constructor
        /// calls it as its last step.
        /// </summary>
        public void LocalizeTheColumnHeaders()
        {
            _ItemDataTriggerSourceLbl.Text = Daltemex.Playlists.Builder.Properties.Resources.DataTriggerSource;
            
            _ItemDataTriggerLbl.Text = Daltemex.Playlists.Builder.Properties.Resources.DataTriggerValue;

            _ItemNameLbl.Text = Daltemex.Playlists.Builder.Properties.Resources.Name;

            _ItemDurationLbl.Text = Daltemex.Playlists.Builder.Properties.Resources.Duration;


            _ColumName.Header = Daltemex.Playlists.Builder.Properties.Resources.Name;

            _ColumnFilter.Header = Daltemex.Playlists.Builder.Properties.Resources.RuleApplied;

            _ColumnMode.Header = Daltemex.Playlists.Builder.Properties.Resources.PlaybackMode;

            _ColumnDuration.Header = Daltemex.Playlists.Builder.Properties.Resources.Duration;

            _ColumnDataTriggerSource.Header = Daltemex.Playlists.Builder.Properties.Resources.DataTriggerSource;

            _ColumnDataTrigger.Header = Daltemex.Playlists.Builder.Properties.Resources.TriggerValue;

            _ColumnDataItem.Header = Daltemex.Playlists.Builder.Properties.Resources.ColumnDataItem;

            _ItemLocation.Text = Daltemex.Playlists.Builder.Properties.Resources.GridItemLocation;

            _PlaylistLocation.Text = Daltemex.Playlists.Builder.Properties.Resources.GridPlaylistLocation;

            _Mode.Text = Daltemex.Playlists.Builder.Properties.Resources.PlaybackMode;
        }

        /// <summary>
        /// Example with items [a,b,c] and item a: index goes from 0 to 1, removal leaves [b,c], and
        /// Insert(1) gives [b,a,c]. Moving the last item pushes index to Count, so nothing happens.
        /// The Items collection is edited directly, and PlaylistModified is not raised.
        /// </summary>
        public void MoveItemDown(PlayItem item)
        {
            if (item.ParentPlaylist == null)
            {
                return;
            }

            int index = item.ParentPlaylist.Items.IndexOf(item);
            index++;
            if (index < item.ParentPlaylist.Items.Count)
            {
                Playlist playlist = item.ParentPlaylist;
                playlist.Items.Remove(item);
                playlist.Items.Insert(index, item);

                HilightItem(item);
            }
        }

        /// <summary>
        /// Example with items [a,b,c] and item c: index goes from 2 to 1, removal leaves [a,b], and
        /// Insert(1) gives [a,c,b]. The first item reaches index -1, so nothing happens.
        /// </summary>
        public void MoveItemUp(PlayItem item)
        {
            if (item.ParentPlaylist == null)
            {
                return;
            }

            int index = item.ParentPlaylist.Items.IndexOf(item);
            index--;
            if (index >= 0)
            {
                Playlist playlist = item.ParentPlaylist;
                playlist.Items.Remove(item);
                playlist.Items.Insert(index, item);

                HilightItem(item);
            }
        }

        public void MoveSelectedItemsUp()
        {
            // Only the tree's single SelectedItem moves. Other entries in a multi-selection stay
            // where they are.
            if (_PlaylistTree.SelectedItem != null)
            {
                PlayItem item = _PlaylistTree.SelectedItem as PlayItem;
                this.MoveItemUp(item);
            }
        }

        public void PlaybackViewer(Visibility visibility, Playlist playlist)
        {
            // Visible means previewing. Rows, splitter, viewer playback and drag permission all
            // follow this flag.
            _Previewing = (visibility == Visibility.Visible);
            
            PlaybackArea.Visibility = visibility;
            PlaybackAreaGridSplitter.Visibility = visibility;

            if (_Previewing)
            {
                this.SetupPlaybackWindow();
                
                // Make sure we are not double subscribed.
                _PlaylistZoneWindow.ItemPlayingEvent -= this.PreviewWindow_NewItemEvent;
                _PlaylistZoneWindow.ItemPlayingEvent += this.PreviewWindow_NewItemEvent;
                // Saved sizes are restored after the playback area is shown, because
                // ResetPreviewWindowSize does nothing while the area is hidden.
                this.ResetPreviewWindowSize();
                _PlaylistZoneWindow.Play();
                ExpandGalleries();
            }
            else
            {
                // Hiding stops the viewer with Stop(false) but keeps the instance. The next
                // preview reuses it, and SetupPlaybackWindow resets the controller instead of
                // building a new viewer.
                if (_PlaylistZoneWindow != null)
                {
                    _PlaylistZoneWindow.ItemPlayingEvent -= this.PreviewWindow_NewItemEvent;
                    _PlaylistZoneWindow.Stop(false);
                }

                // Row 2, the preview row, collapses to zero so the tree takes the freed space.
                this.TreeItemVisual.RowDefinitions[2].Height = new GridLength(0);
            }

            // Dragging is turned off while previewing so the playlist cannot be rearranged during
            // playback.
            _PlaylistTree.AllowDragDrop = !_Previewing;
        }

        public void RefreshTreeVisual()
        {
        }

        public void ResetPreviewWindowSize()
        {
            // PlaybackArea_SizeChanged refreshes the saved sizes on every resize while visible, so
            // this brings back the last layout the user had.
            if (PlaybackArea.Visibility == Visibility.Visible)
            {
                this.TreeItemVisual.RowDefinitions[1].Height = this.R0;
                this.TreeItemVisual.RowDefinitions[2].Height = this.R1;
                PlaybackArea.ColumnDefinitions[0].Width = this.C0;
                PlaybackArea.ColumnDefinitions[1].Width = this.C1;
            }
        }
        #endregion

        // This procedure is being recursively called for each view item
        // found, and toggling their expand to true or false:
        private static void CollapseAllofType(ItemsControl parentContainer, bool expand, PlaylistType pType)
        {
            foreach (object o in parentContainer.Items)
            {
                var currentContainer = parentContainer.ItemContainerGenerator.ContainerFromItem(o) as TreeViewItemAdv;
                if (currentContainer != null)
                {                    
                    if ((o as PlayItem).PlayType == pType)
                    {
                        currentContainer.IsExpanded = expand;
                    }

                    // Recursively call this method for each child TreeViewItem
                    // That has been generated:
                    if (currentContainer.ItemContainerGenerator.Status !=
                        GeneratorStatus.ContainersGenerated)
                    {
                        EventHandler eh = null;
                        eh = delegate
                        {
                            if (currentContainer.ItemContainerGenerator.Status ==
                                GeneratorStatus.ContainersGenerated)
                            {
                                CollapseAllofType(currentContainer, expand, pType);
                                currentContainer.ItemContainerGenerator.StatusChanged -= eh;
                            }
                        };
                        currentContainer.ItemContainerGenerator.StatusChanged += eh;
                    }
                    else
                    {
                        CollapseAllofType(currentContainer, expand, pType);
                    }
                }
            }
        }

        #region Functions - Private
        /// <summary>
        /// _ClipboardCopied is true only when non-empty XML reached the clipboard. An exception
        /// leaves it false. With nothing selected, the XML is still a non-empty wrapper, so the
        /// flag is set.
        /// </summary>
        private void ClipboardCopySelectedAppointments()
        {
            _ClipboardCopied = false;
            try
            {
                string xml = SelectedToXml();
                DataObject dataObject = new DataObject(_PlaylistClipboardStr, xml);
                if (dataObject != null)
                {
                    System.Windows.Clipboard.Clear();
                    System.Windows.Clipboard.SetDataObject(dataObject);
                    _ClipboardCopied = !string.IsNullOrEmpty(xml);
                }                
            }
            catch (Exception)
            {
                
            }
        }

        private void DataServerPointerResolved(object sender, PointerResolvedEventArgs e)
        {
            // The handler is removed only on success. A failed resolution leaves it attached, so a
            // later successful resolution still starts processing.
            BackboneDataPointer pointer = sender as BackboneDataPointer;
            if (e.Successful)
            {
                pointer.PointerResolved -= DataServerPointerResolved;
                ProcessRemoteServerPlayItem(pointer);
            }
        }

        /// <summary>
        /// When expanderAllowed is false, a hit on a Path, or on a Border whose child is a Path,
        /// returns null. This keeps clicks on expander glyphs from counting as item hits. Any other
        /// FrameworkElement hit is resolved through its DataContext.
        /// </summary>
        private PlayItem GetItemAtLocation(Point location, bool expanderAllowed)
        {
            HitTestResult hitTestResults = VisualTreeHelper.HitTest(_PlaylistTree, location);
            if (hitTestResults != null)
            {
                if (hitTestResults.VisualHit is FrameworkElement)
                {
                    if (!expanderAllowed)
                    {
                        if (hitTestResults.VisualHit is Path)
                        {
                            return null;
                        }

                        // May hit the border object, check to see if child is path.
                        if (hitTestResults.VisualHit is Border)
                        {
                            var border = (Border)hitTestResults.VisualHit;
                            if (border.Child != null)
                            {
                                if (border.Child is Path)
                                {
                                    return null;
                                }
                            }
                        }
                    }

                    Object dataObject = ((FrameworkElement)hitTestResults.VisualHit).DataContext;

                    if (dataObject != null)
                    {
                        return GetItemAtLocation(dataObject, hitTestResults);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// A DataContext that is itself a PlayItem is returned directly. Otherwise visual parents
        /// are walked up until one carries a PlayItem DataContext. If none does, the result is
        /// null.
        /// </summary>
        private PlayItem GetItemAtLocation(Object dataObject, HitTestResult hitTestResults)
        {
            if (dataObject != null)
            {
                if (dataObject is PlayItem)
                {
                    return (PlayItem) dataObject;
                }

                if (hitTestResults != null)
                {
                    DependencyObject obj = hitTestResults.VisualHit;
                    DependencyObject parent = VisualTreeHelper.GetParent(obj);
                    while (parent != null && !((parent as FrameworkElement).DataContext is PlayItem))
                    {
                        parent = VisualTreeHelper.GetParent(parent);
                    }

                    if (parent != null)
                    {
                        return (PlayItem) (parent as FrameworkElement).DataContext;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The new link points at the source playlist's data server path and takes its name and
        /// override flag, so the tree shows the linked playlist under its original name.
        /// </summary>
        private void GetLinkedPlaylistProperties(Playlist linkedPlaylist, Playlist item)
        {                
            // Copy common settings.
            linkedPlaylist.TransferLinkedPlaylistProperties(item);

            // Copy path information.
            linkedPlaylist.LinkPath = item.DataServerItemPath;
            linkedPlaylist.LinkPathGuid = item.LinkPathGuid;
            linkedPlaylist.OverrideLinkProperties = item.OverrideLinkProperties;
            linkedPlaylist.Name = item.Name;
        }

        /// <summary>
        /// Picks the neighbour that will take the removed item's place in the selection. Example
        /// with items [a,b,c]: removing c, the last, selects b; removing a selects b; removing an
        /// only child selects its parent. An item with no parent falls back to HostedPlaylist.
        /// </summary>
        private PlayItem GetNewSelection(PlayItem item)
        {
            if (item.ParentPlaylist != null)
            {
                int index = item.ParentPlaylist.Items.IndexOf(item);
                if (index >= 0 && item.ParentPlaylist.Items.Count > 1)
                {
                    if (index == item.ParentPlaylist.Items.Count - 1)
                    {
                        index--;
                    }
                    else
                    {
                        index++;
                    }
                    return item.ParentPlaylist.Items[index];
                }
                else
                {
                    return item.ParentPlaylist;
                }
            }
 
            return HostedPlaylist;
        }

        private PlayItem GetParentLinkedPlaylist(PlayItem item)
        {
            Playlist playlist;

            // The search starts at the item if it is a playlist, or at its parent otherwise.
            if (item.IsPlaylist)
            {
                playlist = item as Playlist;
            }
            else
            {
                playlist = item.ParentPlaylist;
            }

            // A detached playlist without a data server wraps the playlist we are looking for.
            if (playlist != null && !playlist.IsRoot && playlist.ParentPlaylist == null && playlist.DataServer == null)
            {
                playlist = playlist.Items[0] as Playlist;
            }

            // Climbs until a playlist with a LinkPath or the root is found. The result can be the
            // root even when no link exists, so callers still check IsLinkedPlaylist. If the chain
            // ends, the result is null.
            while (playlist != null && 
             (String.IsNullOrEmpty(playlist.LinkPath) && !playlist.IsRoot))
            {
                playlist = playlist.ParentPlaylist;
            }
            
            return playlist;
        }

        /// <summary>
        /// Builds the path from the item upward using each item's string form, leaving out the
        /// parentless top item. For x in P under R, the result is separator + P + separator + x.
        /// </summary>
        private string GetPathToItem(PlayItem item)
        {
            string path = string.Empty;
            if (item != null)
            {
                while (item != null && item.ParentPlaylist != null)
                {
                    path = _PlaylistTree.PathSeparator + item + path;
                    item = item.ParentPlaylist;
                }
            }

            return path;
        }

        private void GetPreviewSizes()
        {
            // Captures the current row heights and column widths so they can be restored when the
            // preview reopens.
            this.R0 = TreeItemVisual.RowDefinitions[1].Height;
            this.R1 = TreeItemVisual.RowDefinitions[2].Height;

            this.C0 = PlaybackArea.ColumnDefinitions[0].Width;
            this.C1 = PlaybackArea.ColumnDefinitions[1].Width;
        }
 
        private List<PlayItem> GetUserSelectedList()
        {
            List<PlayItem> items = new List<PlayItem>(); // Make out own list, because we don't want a child item to be included if its parent container has been selected.

            // A row is dropped when another dragged entry is a playlist for which
            // PlaylistUtil.IsChildOf(thatPlaylist, row) holds. Exact repeats are dropped too, so
            // the first occurrence survives in the original order.
            foreach (PlayItem selectedRow in _DragDropItems)
            {
                bool found = false;

                foreach (PlayItem item in _DragDropItems)
                {
                    if (!selectedRow.Equals(item) &&
                        (item.IsPlaylist && PlaylistUtil.IsChildOf(item as Playlist, selectedRow)))
                    {
                        found = true;
                        break; // Skip because it is a duplicate.
                    }
                }

                if ((!found) && (!items.Contains(selectedRow)))
                {
                    items.Add(selectedRow);
                }
            }

            return items;
        }

        private FrameworkElement GetVisualAtLocation(Point location)
        {
            // Returns the nearest Grid ancestor of the element that was hit, which the drag
            // indicator uses as the row to align with. A direct hit on a Grid returns null.
            HitTestResult hitTestResults = VisualTreeHelper.HitTest(_PlaylistTree, location);
            if ((hitTestResults != null) && (hitTestResults.VisualHit != null))
            {
                if (hitTestResults.VisualHit is FrameworkElement)
                {
                    if (hitTestResults.VisualHit is Grid)
                    {
                        return null;
                    }

                    DependencyObject obj = hitTestResults.VisualHit;
                    DependencyObject parent = VisualTreeHelper.GetParent(obj);
                    while (parent != null && !(parent is Grid))
                    {
                        parent = VisualTreeHelper.GetParent(parent);
                    }

                    return parent as FrameworkElement;
                }
            }

            return null;
        }

        private bool IsCtrlPressed()
        {
            // Reads the live keyboard state through Windows Forms rather than event arguments, so
            // it reflects the keys held when the method runs.
            return (System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control;
        }

        private bool IsReadOnlyItem(PlayItem itemUnderMouse)
        {
            // Check to see if this item is a read only linked playlists.
            if (itemUnderMouse is Playlist && !String.IsNullOrEmpty((itemUnderMouse as Playlist).LinkPath))
            {
                return true;
            }
           
            return itemUnderMouse.IsReadOnly;
        }

        private bool IsShiftPressed()
        {
            return (System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) == System.Windows.Forms.Keys.Shift;
        }

        private bool ItemUnderMouseIsExpander(Point location)
        {
            try
            {
                // Get the object within the tree control, ignore the Expanders.
                HitTestResult hitTestResults = VisualTreeHelper.HitTest(_PlaylistTree, location);
                if (hitTestResults.VisualHit is FrameworkElement)
                {                    
                    return hitTestResults.VisualHit is Path;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Inserts with the same index rule as AddNewPlaylistItem: a target missing from the list
        /// gives index -1 and insertion at 0. Unlike that method, it does not expand the parent,
        /// change play types or request a thumbnail.
        /// </summary>
        private void LinkNewPlaylistItem(Playlist parentPlaylist, Playlist item, PlayItem target)
        {                
            // We linked to a playlist and added this linked playlist to our current playlist.
            Playlist linkedPlaylist = new Playlist(parentPlaylist, LocalServer);
            linkedPlaylist.DataServer = HostedPlaylist.DataServer;
            // Copy custom properties.
            GetLinkedPlaylistProperties(linkedPlaylist, item);

            // If the dropped Link Playlist gets added into a Time Based Playlist, use the
            // DataTriggerSource of the container playlist for the dropped playlist so
            // our tree DataTriggerSource will be correctly displayed.
            if (parentPlaylist.PlayType == PlaylistType.TimeBased)
            {
                linkedPlaylist.DataTriggerSource = parentPlaylist.DataTriggerSource;
            }

            if (parentPlaylist.Items.Count == 0)
            {
                parentPlaylist.Add(linkedPlaylist);
            }
            else
            {
                int index = parentPlaylist.Items.IndexOf(target);

                if (parentPlaylist.Items.Count == 0 ||
                    index == parentPlaylist.Items.Count - 1)
                {
                    parentPlaylist.Add(linkedPlaylist);
                }
                else
                {
                    parentPlaylist.InsertAt(index + 1, linkedPlaylist);
                }
            }
        }

        private void LoadAndPlayPresentation(PlayItem item)
        {
            if ((item == null) || (item.DataServerItemPath == null))
            {
                return;
            }

            // A pointer that is already valid is processed at once. Otherwise processing waits for
            // PointerResolved. When the path cannot be resolved to any pointer, nothing happens.
            BackboneDataPointer itemPointer = this.RemoteDataServer.ResolvePointer(item.DataServerItemPath);
            if ((itemPointer != null) && (itemPointer.IsValid))
            {                
                this.ProcessRemoteServerPlayItem(itemPointer);
            }
            else if (itemPointer != null)
            {
                itemPointer.PointerResolved += DataServerPointerResolved;
            }
        }

        private void MoxieTree_PreviewMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Both preview mouse handlers swallow presses that land on column-header text, so the
            // tree does not treat header clicks as item clicks.
            e.Handled = WeHitColumnHeaderText(e);
        }

        private void MoxieTree_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = WeHitColumnHeaderText(e);
        }

        private bool OutOfRangeIssue(PlayItem dropTargetItem, PlayItem itemToDrop)
        {
            // Returns true for a conflicting drop. That covers dropping an item onto itself, and
            // dropping an out-of-range playlist onto a target whose playlist is time-based and
            // already has one, or is not time-based at all. Other items never conflict. Exceptions
            // count as no conflict.
            try
            {
                if (dropTargetItem == itemToDrop)
                {
                    return true;
                }

                Playlist targetParentPlayList = null;

                // Check to see if we are dropping an out of range playlist, and out parent playlist is set to TimeBased.
                if (itemToDrop.IsPlaylist && itemToDrop.PlayType == PlaylistType.OutOfRange)
                {
                    if (dropTargetItem.IsPlaylist)
                    {
                        targetParentPlayList = dropTargetItem as Playlist;
                    }
                    else
                    {
                        targetParentPlayList = dropTargetItem.ParentPlaylist;
                    }

                    if (targetParentPlayList != null &&
                        targetParentPlayList.PlayType == PlaylistType.TimeBased)
                    {
                        if (PlaylistCommon.FindOutOfRangePlaylist(targetParentPlayList) != null)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void PlaybackArea_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Ignored while the preview is hidden. Otherwise all four saved sizes are captured
            // again, so ResetPreviewWindowSize later restores this layout.
            if (PlaybackArea.Visibility == Visibility.Visible)
            {
                _PreviewHeight = this.TreeItemVisual.RowDefinitions[2].Height;
                this.GetPreviewSizes();
                if (PreviewSizeModified != null)
                {
                    PreviewSizeModified(this, new EventArgs());
                }

                // Check to see if the size changed of objects is correct. For some reason it
                // is not updating the player correctly.
                _PlayBackWindow.InvalidateMeasure();
            }
        }

        private void PlaybackStartTimerStart(PlayItem item)
        {
            // Any pending start is cancelled first, so only the most recently requested item is
            // waiting. The item travels in the timer's Tag and fires after 250 ms.
            PlaybackStartTimerStop();

            _PlaybackStartTimer = new DispatcherTimer();
            _PlaybackStartTimer.Tag = item;
            _PlaybackStartTimer.Interval = new TimeSpan(0, 0, 0, 0, 250);
            _PlaybackStartTimer.Tick += _PlaybackStartTimer_Tick;
            _PlaybackStartTimer.Start();
        }

        private void PlaybackStartTimerStop()
        {
            if (_PlaybackStartTimer != null)
            {
                // The tick is unhooked before stopping and the field is cleared, so a later tick
                // sees a null timer and does nothing.
                _PlaybackStartTimer.Tick -= _PlaybackStartTimer_Tick;
                _PlaybackStartTimer.Stop();
                _PlaybackStartTimer.IsEnabled = false;
                _PlaybackStartTimer = null;
            }
        }

        private bool PlaylistInsideSelf(PlayItem itemUnderUs)
        {
            try
            {
                // Returns true when the item under the pointer lies anywhere inside a selected
                // playlist, which would put a playlist inside its own subtree. Dropping onto the
                // selected item itself is caught by OutOfRangeIssue's equality check instead.
                List<PlayItem> playlists = new List<PlayItem>();
                foreach (object selectedItem in _PlaylistTree.SelectedItems)
                {
                    playlists.Add(selectedItem as PlayItem);
                }

                foreach (PlayItem playlist in playlists)
                {
                    if (playlist.IsPlaylist)
                    {
                        if (SearchForSelf(playlist as Playlist, itemUnderUs))
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return false;
        }

        private void PlayListWasModified()
        {
            // The model flag and the event are independent. The event is raised even without a
            // hosted playlist.
            if (HostedPlaylist != null)
            {
                HostedPlaylist.Modified = true;
            }
            if (PlaylistModified != null)
            {
                PlaylistModified(this, new EventArgs());
            }
        }

        private void PreviewWindow_NewItemEvent(object sender, EventArgs e)
        {
            // Called for each item the preview starts. The sender is treated as the
            // PlaylistViewer, and its CurrentItem is highlighted and summarized. Because
            // _Previewing is true, HilightItem also scrolls the row into view.
            var itemSelected = (sender as PlaylistViewer).CurrentItem;
            if (itemSelected != null)
            {
                HilightItem(itemSelected);
                SetupSummaryWindow(itemSelected);
            }
        }

        private void ProcessRemoteServerPlayItem(BackboneDataPointer itemPointer)
        {
            if (this.RemoteDataServer != null && itemPointer != null)
            {
                BackboneDataItem dataItem = RemoteDataServer[itemPointer] as BackboneDataItem;                
            }
        }

        /// <summary>
        /// Depth-first search through nested playlists using Equals. The playlist passed in is not
        /// compared with itemUnderUs itself.
        /// </summary>
        private bool SearchForSelf(Playlist playlist, PlayItem itemUnderUs)
        {
            foreach (PlayItem item in playlist.Items)
            {
                if (item.Equals(itemUnderUs))
                {
                    return true;
                }

                if (item.IsPlaylist)
                {
                    if (SearchForSelf(item as Playlist, itemUnderUs))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        
        private string SelectedToXml(List<PlayItem> selected)
        {
            // Output shape: a MoxiePlaylist root with a Version attribute from the executing
            // assembly, wrapping one Playlist element that holds each item's XML. ImportPlaylist
            // accepts this shape. A null list gives an empty string, which ImportPlaylist rejects
            // with its warning.
            if (selected != null)
            {
                XElement root = new XElement("MoxiePlaylist",
                    new XAttribute("Version", Assembly.GetExecutingAssembly().GetName().Version.ToString()));

                XElement temp = new XElement("Playlist");
                foreach (PlayItem item in selected)
                {
                    if (item.IsPlaylist)
                    {
                        temp.Add((item as Playlist).PlaylistToXmlElement());
                    }
                    else
                    {
                        temp.Add(item.ToXmlElement());
                    }
                }

                root.Add(temp);

                return root.ToString();
            }

            return string.Empty;
        }

        private string SelectedToXml()
        {
            // Refills _DragDropItems from the current selection before deduplicating. A clipboard
            // copy therefore replaces any drag snapshot. Any exception yields an empty string,
            // which leaves _ClipboardCopied false.
            try
            {
                XElement root = new XElement("MoxiePlaylist",
                                             new XAttribute("Version", Assembly.GetExecutingAssembly().GetName().Version.ToString()));
                XElement temp = new XElement("Playlist");

                _DragDropItems.Clear();
                foreach (PlayItem selectedRow in _PlaylistTree.SelectedItems)
                {
                    _DragDropItems.Add(selectedRow);
                }

                List<PlayItem> selected = GetUserSelectedList();

                bool playlistDone = false;

                // Convert it to an XML representation.
                foreach (PlayItem item in selected)
                {
                    if (item.IsPlaylist)
                    {
                        // Only the first playlist has its root label replaced. A non-playlist
                        // item seen earlier sets the flag, so later playlists take the else
                        // branch.
                        if (!playlistDone)
                        {
                            XElement ele = (item as Playlist).PlaylistToXmlElement();
                            var att = ele.FirstAttribute;
                            if (att != null)
                            {
                                // A playlist whose first attribute reads Root Playlist is
                                // relabelled with its own name, so pasting the root does not
                                // create a second element with the root label.
                                if (att.Value.ToString().Equals("Root Playlist"))
                                {
                                    att.Value = item.Name;
                                }
                            }

                            temp.Add(ele);
                            playlistDone = true;
                        }
                        else
                        {
                            temp.Add((item as Playlist).PlaylistToXmlElement());
                        }
                    }
                    else
                    {
                        playlistDone = true;
                        temp.Add(item.ToXmlElement());
                    }
                }

                root.Add(temp);
                return root.ToString();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private void SetupPlaybackWindow()
        {
            // A viewer already present only has its controller reset, so the preview restarts from
            // the beginning of HostedPlaylist. In both cases the viewer is placed in the host
            // border again.
            if (_PlaylistZoneWindow == null) // Create a playlist zone window for playback.
            {
                _PlaylistZoneWindow = new PlaylistViewer(this.HostedPlaylist, LocalServer, RemoteDataServer);
            }
            else // Just reset it, to make sure everything is at default state.
            {
                HostedPlaylist.Controller.ResetEntirePlaylist(HostedPlaylist);
            }

            _PlayBackWindow.Child = _PlaylistZoneWindow;
        }

        private void SetupSummaryWindow(PlayItem item)
        {
            _ItemName.Text = item.Name;
            _ItemDataPath.Text = item.DataServerItemPath;
            _ItemPath.Text = FindFullPath(item);
            _ItemMode.Text = item.ModeString;
            _ItemDuration.Text = item.DurationInfo;
            // Trigger fields apply only to time-based items. The source comes from the parent
            // playlist and the value from the item. Other items get empty fields and greyed
            // labels.
            if (item.PlayType != PlaylistType.TimeBased)
            {
                _ItemDataTriggerLbl.Foreground = Brushes.Gray;
                _ItemDataTriggerSourceLbl.Foreground = Brushes.Gray;

                _ItemDataTriggerSource.Text = string.Empty;
                _ItemDataTrigger.Text = string.Empty;
            }
            else
            {
                _ItemDataTriggerLbl.Foreground = _ItemNameLbl.Foreground;
                _ItemDataTriggerSourceLbl.Foreground = _ItemNameLbl.Foreground;

                _ItemDataTriggerSource.Text = item.ParentPlaylist.DataTriggerSource;
                _ItemDataTrigger.Text = item.DataTriggerValue;
            }
        }

        private void TreeViewColumn_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Column resizes are reported as preview size changes, so listeners can save layout
            // from one event.
            if (e.PropertyName.Equals("ActualWidth"))
            {
                if (PreviewSizeModified != null)
                {
                    PreviewSizeModified(this, new EventArgs());
                }
            }
        }

        private void Tree_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // If this is read only item or even a locator file, then suppress
            // any default behavior, because we don't want to edit these item types.
            e.Handled = true;

            PlayItem item = GetItemAtLocation(e.GetPosition(this), false);
            if (item == null)
            {
                e.Handled = true;
                return;
            }
            
            // Acts only when the double-clicked item is the current selection. It does nothing
            // while the viewer is playing or previewing.
            if (_PlaylistTree.SelectedItem == null || item != _PlaylistTree.SelectedItem)
            {
                return;
            }

            if (_PlaylistZoneWindow != null)
            {
                if (_PlaylistZoneWindow.State == PlaylistController.ControllerState.Playing || 
                    _PlaylistZoneWindow.State == PlaylistController.ControllerState.Previewing)
                {
                    return;
                }
            }

            PlayItem selectedPlaylistItem = _PlaylistTree.SelectedItem as PlayItem;

            // Since it a read only linked playlist that was opened, we prompt the user to open the actual linked item.
            if (selectedPlaylistItem != null && selectedPlaylistItem.IsReadOnly)
            {
                // First see if we can find a regular playlist within the parent path.
                selectedPlaylistItem = GetParentLinkedPlaylist(selectedPlaylistItem);
                if ((selectedPlaylistItem != null) && (selectedPlaylistItem.IsPlaylist))
                {
                    if (selectedPlaylistItem is Playlist)
                    {
                        if ((selectedPlaylistItem as Playlist).IsLinkedPlaylist)
                        {
                            // We found a linked playlist, so lets open it up.
                            PlaylistCommands.OpenLinkedPlaylist.Execute(selectedPlaylistItem, this);
                        }
                    }
                }

                // Read only items are never edited directly.
                return;
            }

            if (PlayItemDblClickedEvent != null && selectedPlaylistItem != null)
            {
                PlayItemDblClickedEvent(sender, new ItemClickedEventArgs(selectedPlaylistItem));
            }
        }

        /// <summary>
        /// The indicator is placed 18 px left of the row. For a plain item it sits at the row's
        /// bottom edge, meaning insert after; for a playlist it sits 22 px below the top, meaning
        /// insert inside. Example: a row at (40,100) with height 20 gives (22,120) for an item and
        /// (22,122) for a playlist.
        /// </summary>
        private void UpdateItemUnderneath(FrameworkElement item, bool isPlaylist)
        {
            if (_DragIndicatorPosition != null)
            {
                Point absolutePosition = item.TranslatePoint(new Point(0, 0), this);

                TranslateTransform trans = new TranslateTransform();
                trans.X = absolutePosition.X - 18;
                if (!isPlaylist)
                {
                    trans.Y = absolutePosition.Y + item.ActualHeight;   // bottom of item.
                }
                else
                {
                    trans.Y = absolutePosition.Y + 22;  // + a few pixels.
                }

                _DragIndicatorPosition.RenderTransform = trans;
            }
        }

        /// <summary>
        /// The top 24 px of the control count as the header band. Only a hit whose type is exactly
        /// TextBlock, not a subclass, counts as header text. A missing tree returns true, so the
        /// press is swallowed.
        /// </summary>
        private bool WeHitColumnHeaderText(MouseButtonEventArgs e)
        {
            var tree = MoxieTree;
            if (tree == null)
            {
                return true;
            }
            
            // Check to see if we are mouse downing in the column header area.
            if (e.GetPosition(this).Y <= 24)
            {
                HitTestResult hitTestResults = VisualTreeHelper.HitTest(MoxieTree, e.GetPosition(this));
                if (hitTestResults == null || hitTestResults.VisualHit == null)
                {
                    return false;
                }

                return hitTestResults.VisualHit.GetType() == typeof(TextBlock);

            }

            return false;
        }
        #endregion

        #region Local Variables
        /// <summary>
        /// Snapshot of the selection taken at drag start and again by SelectedToXml.
        /// GetUserSelectedList deduplicates it.
        /// </summary>
        private List<PlayItem> _DragDropItems;
        /// <summary>
        /// Last effect chosen in DragOver: Copy, Move or None. The drop reads it to choose copy or
        /// move. DragDoneDragging resets it to None.
        /// </summary>
        private DragDropEffects _DragMode;
        private bool _isDragging;
        private bool _isDraggingOver;
        /// <summary>
        /// Item waiting for selection after HilightItem. It is cleared once
        /// _PlaylistTree_ItemGenerated applies it.
        /// </summary>
        private PlayItem _ItemToSelectFocus;
        /// <summary>
        /// Time of day when the drag started. The drop uses it to detect a press released in under
        /// 200 ms.
        /// </summary>
        private TimeSpan _MouseDragStartTime;
        private DispatcherTimer _PlaybackStartTimer;
        private PlaylistViewer _PlaylistZoneWindow;
        private GridLength _PreviewHeight;
        private bool _Previewing;
        /// <summary>
        /// Last target that passed the DragOver checks. It is not cleared after a drop.
        /// </summary>
        private PlayItem _TargetDrop;
        private List<KeyValuePair<string, BitmapSource>> _DataItemThumbnails;
        private DispatcherTimer _PlaylistViewTimer;
        /// <summary>
        /// Playlist that most recently received an import. It is expanded again once the controller
        /// has resolved all items.
        /// </summary>
        private Playlist importTarget;
        private bool _ClipboardCopied;
        #endregion

        #region UI Area / Event Code
        private void _PlaybackStartTimer_Tick(object sender, EventArgs e)
        {
            if (_PlaybackStartTimer != null)
            {
                // The timer is stopped right after its item is read, so each start fires once. If
                // a viewer exists but is hidden, the same item is rescheduled every 250 ms until
                // the viewer becomes visible. Without a viewer the request is dropped.
                PlayItem item = _PlaybackStartTimer.Tag as PlayItem;
                PlaybackStartTimerStop();
                if (item != null && _PlaylistZoneWindow != null)
                {
                    if (_PlaylistZoneWindow.Visibility == Visibility.Visible)
                    {
                        if (item != null)
                        {                            
                            HilightItem(item);
                            SetupSummaryWindow(item);
                            LoadAndPlayPresentation(item);
                        }
                    }
                    else
                    {
                        PlaybackStartTimerStart(item);
                    }
                }
            }
        }
                
        private void _PlayBackWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Checks this control's Visibility, not the new value in the event. The host border is
            // re-measured and re-arranged whenever the control is visible.
            if ((this.Visibility == Visibility.Visible) && (sender is Border))
            {
                // Check to see if the size changed of objects is correct. For some reason it
                // is not updating the player correctly.
                (sender as Border).InvalidateMeasure();
                (sender as Border).InvalidateArrange();
            }
        }

        private void _PlaylistTree_DeselectDropTarget()
        {
            // Clears only the drag-over highlight on the target's container. _TargetDrop itself
            // stays set.
            if (_TargetDrop != null)
            {
                TreeViewItemAdv tvi = _PlaylistTree.GetContainerFromItem(_TargetDrop);
                if (tvi != null)
                {
                    tvi.IsDragOver = false;
                }
            }
        }
        
        private void _PlaylistTree_DragDoCopy()
        {
           // Needs a drag snapshot and a validated target. The deduplicated items are serialized
           // without root relabelling and imported with an empty file name, so they are pasted one
           // by one after the target.
           if (_DragDropItems == null || _DragDropItems.Count == 0 || _TargetDrop == null)
            {
                return;
            }

            List<PlayItem> selected = GetUserSelectedList();
            string xmlData = SelectedToXml(selected);

            this.ImportPlaylist(_TargetDrop, xmlData, string.Empty, false, Guid.Empty);

            PlayListWasModified();

        }

        private void _PlaylistTree_DragDoEndComplete()
        {
            // Elapsed time since the drag started is the current time minus _MouseDragStartTime.
            // If the hours, minutes and seconds parts are zero and the milliseconds are under 200,
            // drag state is reset first. That sets _DragMode to None, so the switch below does
            // nothing. Example: a start at 10:00:00.050 and a drop at 10:00:00.180 give 130 ms, so
            // no drop happens.
            DateTime time = DateTime.Now;

            TimeSpan result = new TimeSpan(time.Day, time.Hour, time.Minute, time.Second, time.Millisecond);

            result = result.Subtract(_MouseDragStartTime);

            if (result.Hours == 0 && result.Minutes == 0 && result.Seconds == 0 && result.Milliseconds < 200)
            {
                _PlaylistTree_DragDoneDragging();
            }

            switch (_DragMode)
            {
                case DragDropEffects.Copy:
                    _PlaylistTree_DragDoCopy();
                    break;

                case DragDropEffects.Move:
                    _PlaylistTree_DragDoMove();
                    break;
            }

            // Always runs, so cursor, indicator and flags are reset after every drop, whether or
            // not anything moved.
            _PlaylistTree_DragDoneDragging();
        }

        private void _PlaylistTree_DragDoMove()
        {
            if (_DragDropItems == null || _DragDropItems.Count == 0)
            {
                return;
            }

            // The XML is captured before the originals are removed, so the serialized copy still
            // holds every dragged item. With no _TargetDrop, ImportPlaylist falls back to the last
            // top-level item of HostedPlaylist.
            List<PlayItem> selected = GetUserSelectedList();

            // Convert it to an XML representation.
            string xmlData = SelectedToXml(selected);

            foreach (PlayItem item in selected)
            {
                item.ParentPlaylist.Remove(item);
            }

            ImportPlaylist(_TargetDrop, xmlData, string.Empty, false, Guid.Empty);
            PlayListWasModified();
        }
        
        private void _PlaylistTree_DragDoneDragging()
        {
            // _isDraggingOver is not reset here. Only DragEnd clears it.
            _DragMode = DragDropEffects.None;
            _isDragging = false;
            Mouse.SetCursor(System.Windows.Input.Cursors.Arrow);

            // Deselect the drop target:
            _PlaylistTree_DeselectDropTarget();
            _DragIndicatorPosition.Visibility = Visibility.Collapsed;
        }

        private void _PlaylistTree_DragEnd(object sender, DragEventArgs e)
        {
            // Completes a drop only for drags that started in this tree. The event is marked
            // handled in every case, so the tree's own drop logic never runs.
            if (_isDragging)
            {
                _isDraggingOver = false;
                _PlaylistTree_DragDoEndComplete();

                // Deselect the drop target:
                _PlaylistTree_DeselectDropTarget();
            }

            e.Handled = true;
        }
        
        private void _PlaylistTree_DragGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // During an internal drag, the cursor follows _DragMode: Copy, Move or an error cursor
            // for None. Otherwise the event is marked handled without setting any cursor.
            if (_isDragging)
            {
                // Set style depending on the drag mode.
                switch (_DragMode)
                {                    
                    case DragDropEffects.Copy:
                        Mouse.SetCursor(PlaylistUtil.CopyCursor());
                        break;
                    case DragDropEffects.Move:
                        Mouse.SetCursor(PlaylistUtil.MoveCursor());
                        break;
                    case DragDropEffects.None:
                        Mouse.SetCursor(PlaylistUtil.DragErrorCursor());
                        break;
                    default:
                        Mouse.SetCursor(Cursors.Arrow);
                        break;
                }

                e.UseDefaultCursors = false;
                e.Handled = true;
                return;
            }

            // Use default Cursors:
            e.Handled = true;
        }

        private void _PlaylistTree_DragOver(object sender, DragEventArgs e)
        {          
            // Copy needs exactly the left button plus Ctrl. Because the test is equality, any
            // extra key such as Shift gives Move. Without a PlayItem under the pointer, the effect
            // is None and the indicator is hidden.
            if (_isDragging)
            {
                e.Handled = true; // Take care of the rest.

                PlayItem itemUnderMouse = GetItemAtLocation(e.GetPosition(this), false);
                if (itemUnderMouse != null && _isDraggingOver)
                {
                    if (e.KeyStates == (DragDropKeyStates.LeftMouseButton | DragDropKeyStates.ControlKey))
                    {
                        e.Effects = DragDropEffects.Copy;
                    }
                    else
                    {
                        e.Effects = DragDropEffects.Move;
                    }
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                    _DragIndicatorPosition.Visibility = Visibility.Collapsed;
                    _DragMode = e.Effects;

                    return;
                }

                if (itemUnderMouse != null)
                {
                    // A target is accepted only if it is not inside a dragged playlist, causes no
                    // out-of-range conflict with the selected item, and is not read-only.
                    // Otherwise the effect becomes None and _TargetDrop keeps its earlier value.
                    if (!PlaylistInsideSelf(itemUnderMouse) &&
                        !OutOfRangeIssue(itemUnderMouse, SelectedItem) &&
                        !IsReadOnlyItem(itemUnderMouse))
                    {
                        _TargetDrop = itemUnderMouse;
                    }
                    else
                    {
                        e.Effects = DragDropEffects.None;
                    }
                    
                    FrameworkElement element = GetVisualAtLocation(e.GetPosition(this));
                    if (element != null)
                    {
                        if (element.DataContext is PlayItem)
                        {
                            UpdateItemUnderneath(element, itemUnderMouse.IsPlaylist);
                        }
                    }
                }

                // _DragMode is recorded before Effects is widened to All, so the drop still knows
                // whether Copy or Move was chosen.
                _DragMode = e.Effects;

                if (e.Effects != DragDropEffects.None)
                {
                    e.Effects = DragDropEffects.All;
                }

                _DragIndicatorPosition.Visibility = (e.Effects != DragDropEffects.None) ? Visibility.Visible : Visibility.Collapsed;

                _isDragging = true;
            }
        }

        private void _PlaylistTree_DragStart(object sender, DragTreeViewItemAdvEventArgs e)
        {
            // While previewing, this handler does nothing; PlaybackViewer has already turned tree
            // dragging off.
            if (!_Previewing) // Don't allow dragging while previewing.
            {
                PlayItem item = GetItemAtLocation(Mouse.GetPosition(this), false);
                // Root and read-only items cannot be dragged. Otherwise the start time and the
                // current selection are recorded, and Move is the default mode until DragOver sees
                // Ctrl.
                if (item != null && (!item.IsReadOnly && !item.IsRoot))
                {

                    _MouseDragStartTime = DateTime.Now.TimeOfDay;

                    _DragMode = DragDropEffects.Move;

                    _DragDropItems.Clear();
                    foreach (object selectedItem in _PlaylistTree.SelectedItems)
                    {
                        _DragDropItems.Add(selectedItem as PlayItem);
                    }

                    _isDragging = true;
                    _isDraggingOver = true;

                    // Get rid of WPF drag indicator.
                    _PlaylistTree.DragIndicatorStyle = null;

                }
                else
                {
                    _isDragging = false;
                    e.AllowDragDrop = false;
                    e.Handled = true;
                }
            }
        }
        
        private void _PlaylistTree_ItemGenerated(object sender, RoutedEventArgs e)
        {
            // Applies a selection that HilightItem requested before the container existed.
            // Multi-select is restored in the finally block even if focusing or bringing the row
            // into view throws. The pending item is cleared only once its container has been
            // found.
            if (_ItemToSelectFocus != null && _PlaylistTree != null)
            {
                TreeViewItemAdv tvi = _PlaylistTree.GetContainerFromItem(_ItemToSelectFocus);
                if (tvi != null)
                {
                    _PlaylistTree.AllowMultiSelect = false;

                    try
                    {
                        _PlaylistTree.BringIntoView(tvi);
                        tvi.Focus();
                        try
                        {
                            tvi.IsSelected = true;
                            if (_ItemToSelectFocus.IsPlaylist)
                            {
                                TreeViewHelper.ExpandAll(MoxieTree, tvi);
                            }
                        }
                        catch (Exception)
                        {
                        }

                        _PlaylistTree_DeselectDropTarget();
                    }
                    finally
                    {
                        _PlaylistTree.AllowMultiSelect = true;
                    }

                    _ItemToSelectFocus = null;
                }
            }
        }
        
        private void _PlaylistTree_KeyUp(object sender, KeyEventArgs e)
        {
            // Escape stops playback through the Stop command, but only while the viewer is
            // actually playing.
            if (e.Key == Key.Escape)
            {
                if (HostedPlaylist != null && _PlaylistZoneWindow != null)
                {
                    if (_PlaylistZoneWindow.State == PlaylistController.ControllerState.Playing)
                    {
                        PlaylistCommands.Stop.Execute(null, this);
                    }
                }
            }
        }
        
        private void _PlaylistTree_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Right-clicking selects the item under the pointer, replacing any multi-selection, so
            // the context menu acts on that item. The list built before that holds the item's
            // ancestors in order from HostedPlaylist down to its parent.
            PlayItem item = GetItemAtLocation(e.GetPosition(this), false);
            if (item != null)
            {
                // Create a selection list of all the playlist items leading up to the selected item.
                var selectionList = new List<Object>();

                if (!item.IsRoot)
                {
                    Playlist itemParentPlaylist = item.ParentPlaylist;
                    while (!itemParentPlaylist.Equals(HostedPlaylist))
                    {
                        selectionList.Insert(0, itemParentPlaylist);
                        itemParentPlaylist = itemParentPlaylist.ParentPlaylist;
                    }

                    selectionList.Insert(0, HostedPlaylist);
                }

                HilightItem(item);
            }
        }

        private void _PlaylistTree_PreviewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Skipped while a programmatic highlight is pending. A plain left click without Ctrl
            // or Shift collapses any multi-selection to the clicked item. Ctrl, Shift and
            // right-button presses let the tree extend the selection itself.
            if (_ItemToSelectFocus == null)
            {
                if (_PlaylistTree.SelectedItems.Count > 0 && (!IsCtrlPressed() && !IsShiftPressed() && Mouse.RightButton != MouseButtonState.Pressed))
                {
                    if (_PlaylistTree.SelectedItems.Count == 1 && 
                        _PlaylistTree.SelectedItems[0] == e.NewValue)
                    {
                        e.Handled = true;
                        return;
                    }

                    _PlaylistTree.ClearSelection();
                    TreeViewItemAdv tvi = _PlaylistTree.GetContainerFromItem(e.NewValue);
                    _PlaylistTree.AddNodeToSelectedItems(tvi);

                    e.Handled = true;
                }
            }
        }

        private void _PlaylistTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Selection changes made while previewing are not reported to listeners.
            if (_Previewing)
            {
                e.Handled = true;
                return;
            }

            // If the selection becomes empty, the first multi-selected entry is selected, or
            // HostedPlaylist when there is none, so a row always stays highlighted.
            if (SelectedItem == null)
            {
                if (_PlaylistTree.SelectedItems.Count > 1)
                {
                    HilightItem(_PlaylistTree.SelectedItems[0] as PlayItem);
                }
                else
                {
                    HilightItem(HostedPlaylist);
                }
            }
            
            if (PlayItemSeletedEvent != null)
            {
                PlayItemSeletedEvent(this.HostedPlaylist, new ItemClickedEventArgs(this.SelectedItem));
            }
        }
        
        private void _PlaylistTree_PreviewMouseCheck(object sender, MouseButtonEventArgs e)
        {
            // Outside preview this handler does nothing. While previewing, presses on items,
            // expanders included, are swallowed so the selection stays with the playing item.
            if (!this._Previewing)
            {
                return;
            }

            PlayItem item = GetItemAtLocation(e.GetPosition(this), true);
            e.Handled = (item != null);
        }
        #endregion

        #region PlaylistViewTimer

        private void PlaylistViewTimerStart()
        {
            // Any running timer is replaced. The Input priority lets the expansion ticks run at
            // input priority on the UI thread.
            if (_PlaylistViewTimer != null)
            {
                PlaylistViewTimerStop();
            }

            _PlaylistViewTimer = new DispatcherTimer(DispatcherPriority.Input);
            _PlaylistViewTimer.Interval = new TimeSpan(0, 0, 1);
            _PlaylistViewTimer.Tick += PlaylistViewTimer_Tick;
            _PlaylistViewTimer.Start();
        }

        private void PlaylistViewTimerStop()
        {
            if (_PlaylistViewTimer != null)
            {
                _PlaylistViewTimer.Stop();
                _PlaylistViewTimer.IsEnabled = false;
                _PlaylistViewTimer.Tick -= PlaylistViewTimer_Tick;
                _PlaylistViewTimer = null;
            }
        }

        private void PlaylistViewTimer_Tick(object sender, EventArgs e)
        {

            // When every node is open, the wait cursor set by PrepareForExpand is replaced and the
            // timer stops. Otherwise another expansion pass runs on the next tick.
            bool allExpanded = TreeViewHelper.AreAllExpanded(this.MoxieTree);
            if (allExpanded)
            {
                this.Cursor = Cursors.Arrow;
                PlaylistViewTimerStop();
            }
            else
            {
                ExpandAllItemsOnPlaylistView();
            }
        }

        private bool ExpandAllItemsOnPlaylistView()
        {
            // Returns false while the hosted playlist's top-level container has not been generated
            // yet. The timer retries one second later.
            TreeViewItemAdv tvi = this.MoxieTree.ItemContainerGenerator.ContainerFromItem(this.HostedPlaylist) as TreeViewItemAdv;
            if (tvi != null)
            {
                // The first expansion uses ExpandAll, which sets the flag. After that, ticks
                // expand again while any node is still collapsed.
                if (!this.InitialExpandAllCalled || !TreeViewHelper.AreAllExpanded(this.MoxieTree))
                {
                    tvi.IsExpanded = true;
                    this.ExpandAll();
                }
                return true;
            }

            return false;
        }
        #endregion
    }
}
