/*
 * Runs the main window of a playlist editor, where each tab pairs a tree visual with a root
 * playlist, and the selected tab decides ActivePlaylist, which nearly every command acts on.
 * Construction starts a local server; its Initialized event resolves a saved data-server alias,
 * starts a 15-second timer and connects, and data-server initialization then creates a first empty
 * tab, ensures default folders and loads any StartupItemPath. Opening from the data server
 * resolves a pointer, waits for PointerResolved if needed, then waits for the item's latest value
 * through its subscription, ValueChanged or an IsLatest result; _loadingDataItems lets only the
 * first of these open the tab. The Evaluate methods gate commands on selection, read-only and
 * linked state and playback state. Edits put a "*" on the tab header through SetPlaylistModified,
 * which saving clears and closing prompts on, and preview sizes and column widths are shared by
 * all tabs and stored at shutdown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using DevComponents.WpfDock;
using Daltemex.Common;
using Daltemex.Controls;
using Daltemex.Controls.Dialogs;
using Daltemex.Data;
using Daltemex.Moxie.ImageResources;
using Daltemex.Playlists.Builder.Properties;
using Daltemex.Presentation;
using Daltemex.Presentation.Actions;
using Daltemex.Presentation.Playlists;
using Daltemex.Presentation.Zones.Resources;
using Syncfusion.Windows.Tools;
using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;
using Action = Daltemex.Presentation.Action;
using TreeViewAdv = Syncfusion.Windows.Tools.Controls.TreeViewAdv;
using TreeViewColumn = Syncfusion.Windows.Tools.Controls.TreeViewColumn;
using TreeViewColumnCollection = Syncfusion.Windows.Tools.Controls.TreeViewColumnCollection;
using ControllerState = Daltemex.Presentation.Playlists.PlaylistController.ControllerState;

namespace Daltemex.Playlists.Builder
{
    public partial class MainForm
    {
        /// <summary>
        /// Built in the constructor from this form and the local server; AddNewAction passes each
        /// selected item to it.
        /// </summary>
        public PlaylistActionManager ActionManager { get; set; }
        /// <summary>
        /// Reads and writes the tab group's selected item; the getter yields null when nothing is
        /// selected or the selection is not a DockWindow.
        /// </summary>
        public DockWindow ActiveDockWindow
        {
            get { return _moxieTabControl.TabWindowGroup.SelectedItem as DockWindow; }
            set { _moxieTabControl.TabWindowGroup.SelectedItem = value; }
        }

        /// <summary>
        /// The tree visual shown in the selected tab, or null when no tab is selected or its
        /// content is some other control. Each read re-reads the tab group's selection, so the
        /// value follows tab switches at once.
        /// </summary>
        public PlaylistMultiColumnVisual ActiveMoxieTreeVisual
        {
            get
            {
                if (ActiveDockWindow != null)
                {
                    return ActiveDockWindow.Content as PlaylistMultiColumnVisual;
                }

                return null;
            }
        }

        /// <summary>
        /// Prefers the playlist hosted by the visual and falls back to the tab's Tag. Both are set
        /// to the same root playlist when a tab is built, so the fallback covers a tab whose visual
        /// has no hosted playlist. Null when no tab is selected.
        /// </summary>
        public Playlist ActivePlaylist
        {
            get
            {
                if (ActiveMoxieTreeVisual != null)
                {
                    if (ActiveMoxieTreeVisual.HostedPlaylist != null)
                    {
                        return ActiveMoxieTreeVisual.HostedPlaylist;
                    }
                }

                if (ActiveDockWindow != null)
                {
                    if (ActiveDockWindow.Tag is Playlist)
                    {
                        return ActiveDockWindow.Tag as Playlist;
                    }
                }

                return null;
            }
        }

        public IPlaylistDialogManager Dialogs { get; set; }
        public LocalBackboneServer LocalServer { get; set; }
        public BackboneConnection RemoteDataServer { get; private set; }
        /// <summary>
        /// Reads the local server's connection flag, not RemoteDataServer, so it is false until the
        /// local server exists and reports a connected data server.
        /// </summary>
        public bool RemoteDataServerConnected
        {
            get { return LocalServer != null && LocalServer.IsDataServerConnected; }
        }

        /// <summary>
        /// Set from the local server's first data server when it initializes and again by
        /// ConnectToDataServer; SavePlayerSettings stores it under RemoteServerAliasId.
        /// </summary>
        public string RemoteServerAlias { get; private set; }
        /// <summary>
        /// True while RequestShutDown closes tabs. DockWindowClosing sets it back to false when a
        /// close is cancelled, and RequestShutDown reads that to stop and return false; tab
        /// activation and preview-size handlers ignore events while it is set.
        /// </summary>
        public bool ShutDownRequest { get; set; }
        /// <summary>
        /// True from construction until the connection has been processed by
        /// ProcessConnectionTimer, or until the saved alias fails to resolve. While it is true,
        /// closing the last tab does not create a replacement tab.
        /// </summary>
        public bool Startup { get; private set; }
        /// <summary>
        /// Path opened once the data-server connection is processed. When it opens,
        /// OpenFromLatestDataItem closes the first tab and clears this path, so it is used once.
        /// </summary>
        public string StartupItemPath { get; set; }
        public string RemoteServerAliasId = string.Empty;

        /// <summary>
        /// XML of column widths taken from the last tree whose preview size changed, for example
        /// &lt;Columns&gt;&lt;Name&gt;200&lt;/Name&gt;&lt;/Columns&gt;. New tabs apply it and
        /// shutdown stores it under "Columns".
        /// </summary>
        private string _columnWidths;
        /// <summary>
        /// Created only when a saved alias resolves. Its first tick, or an earlier data-server
        /// initialization, runs ProcessConnectionTimer, which stops and drops it.
        /// </summary>
        private DispatcherTimer _connectionTimer;
        private readonly PlaylistModule _moduleRef;
        private readonly MoxieTabControl _moxieTabControl;
        /// <summary>
        /// Numbers new tabs as "Playlist N"; it is pre-incremented, so the first tab is "Playlist
        /// 1". It returns to 0 when the last tab closes or the startup tab is closed.
        /// </summary>
        private int _newTabCount;
        /// <summary>
        /// These four grid lengths are shared by every tab's preview split: rows default to 60* and
        /// 40*, columns to 50* and 50*.
        /// </summary>
        private GridLength _previewHeightR0;
        private GridLength _previewHeightR1;
        private GridLength _previewWidthC0;
        private GridLength _previewWidthC1;
        private MetaDataStorage _metadataStorage;
        /// <summary>
        /// Data-server items that have been resolved but are waiting for their latest value before
        /// they open. Items are matched by pointer path, ignoring case, and the list is cleared
        /// when the data server disconnects.
        /// </summary>
        private readonly List<BackboneDataItem> _loadingDataItems = new List<BackboneDataItem>();
        /// <summary>
        /// Set by PlaylistPlay and cleared by PlaylistStop; it tracks those calls, not the
        /// controller's state.
        /// </summary>
        private bool _splitPreviewIsPlaying = false;
        /// <summary>
        /// Keeps the linked flag from ImportNewPlaylist while a pointer resolves asynchronously, so
        /// OpenLinkedPlaylistPointerIsValid can still pass it on.
        /// </summary>
        private bool _linkRequest;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainForm" /> class.
        /// </summary>
        /// <param name="playlistModule"></param>
        public MainForm(PlaylistModule playlistModule)
        {
            // Startup stays true until the data-server connection has been handled, so tabs closed
            // in the meantime do not spawn new empty tabs.
            Startup = true;
            ShutDownRequest = false;
            _moduleRef = playlistModule;

            // InitializeComponent creates _MainDock, which the tab control needs, so it must run
            // first.
            InitializeComponent();

            _moxieTabControl = new MoxieTabControl(_MainDock, this);
            // The module's tab list is given the same tab control, so both work on one set of
            // tabs.
            _moduleRef.TabItems.SetTabControl(_moxieTabControl);
            _moxieTabControl.MoxieTabActivatedEvent += _MoxieTabControl_MoxieTabActivatedEvent;

            LocalServer = new LocalBackboneServer();
            // The handler is attached before StartServer is called, so the initialization notice
            // reaches this form whenever the server raises it.
            LocalServer.Initialized += LocalServer_Initialized;
            LocalServer.StartServer(PlaylistModule.PlaylistApplicationGuid, Assembly.GetExecutingAssembly(), PlaylistModule.ApplicationName, Assembly.GetExecutingAssembly().GetName().Version);

            // ActionManager and Dialogs both take the local server, so they are built after it;
            // the dialog manager gets its data-server connection later, in ConnectToDataServer.
            ActionManager = new PlaylistActionManager(this, LocalServer);
            Dialogs = new DialogManager(Application.Current.MainWindow, ActionManager, _moduleRef);
        }

        public static void LogAction(string text)
        {
        }

        /// <summary>
        /// Asks the dialog manager for an action for the given event. On confirmation, the same
        /// action is added to every selected item and the tab is marked modified; without an active
        /// tree visual no dialog is shown.
        /// </summary>
        public void AddNewAction(PresentationEvent itemEvent)
        {
            Action newAction;

            if (ActiveMoxieTreeVisual != null && Dialogs.SelectNewAction(itemEvent, out newAction))
            {
                foreach (PlayItem item in ActiveMoxieTreeVisual.SelectedItems)
                {
                    ActionManager.AddAction(item, itemEvent, newAction);
                }

                SetPlaylistModified(true);
            }
        }
        /// <summary>
        /// Lets the user pick media of the given type, edits the picked items in one dialog, then
        /// inserts them in order after the selection. Items after the first take their timing and
        /// rules from the first.
        /// </summary>
        public void AddNewContent(ResourceEnums.MediaType mediaType)
        {
            // The target is the selected playlist when it can be modified, otherwise the selected
            // item's parent, or the active playlist when nothing is selected.
            Playlist playlist = GetSelectedParentPlaylist();
            List<PlayItem> newItem = PlaylistUtil.SelectNewPlayItem(playlist, LocalServer, Properties.Resources.Add, true, string.Empty, mediaType, _moduleRef);
            // A null result or a list whose first entry is null means the picker was dismissed,
            // and nothing is added.
            if (newItem != null)
            {
                if (newItem.Count > 0 && newItem[0] != null)
                {
                    foreach (PlayItem item in newItem)
                    {
                        // Each new item starts with the target playlist's default duration before
                        // the properties dialog opens.
                        item.Duration = playlist.DefaultDuration;
                    }

                    // The item dialog is time-based unless the tab's hosted root playlist is
                    // data-driven; the root's type is used here, not the target's.
                    bool timeBased = ActiveMoxieTreeVisual.HostedPlaylist.PlayType != PlaylistType.DataDriven;
                    // Items are inserted only when the dialog reports a change.
                    if (EditPlayListItem(playlist, newItem, true, timeBased))
                    {
                        // Items go in after the first selected tree item, or at the target
                        // playlist itself when nothing is selected.
                        PlayItem previousItem = ActiveMoxieTreeVisual.MoxieTree.SelectedItems.Count > 0 ? ActiveMoxieTreeVisual.MoxieTree.SelectedItems[0] as PlayItem : null;

                        if (previousItem == null)
                        {
                            previousItem = playlist;
                        }

                        ActiveMoxieTreeVisual.ExpandPlaylist(playlist);

                        foreach (PlayItem item in newItem)
                        {
                            // The first item keeps the values set in the dialog, and every other
                            // item copies them. A PlayToEnd first item passes PlayToEnd on only to
                            // items CanPlayToEnd accepts. For example, if the second item cannot
                            // play to end, it falls back to Duration with the first item's
                            // duration.
                            if (!item.Equals(newItem[0]))
                            {
                                if (newItem[0].DurationType == PlaylistItemDurationType.PlayToEnd)
                                {
                                    if (!PlaylistCommon.CanPlayToEnd(RemoteDataServer, item))
                                    {
                                        item.DurationType = PlaylistItemDurationType.Duration;
                                    }
                                    else
                                    {
                                        item.DurationType = PlaylistItemDurationType.PlayToEnd;
                                    }
                                }
                                else
                                {
                                    item.DurationType = newItem[0].DurationType;
                                }
                                item.Duration = newItem[0].Duration;
                                // Rules are assigned through TransferExpressions, as everywhere
                                // else in this file that rules move between items.
                                item.PlaybackRules = ExpressionHelper.TransferExpressions(newItem[0].PlaybackRules);
                                item.RuleMode = newItem[0].RuleMode;
                            }

                            // Each item becomes the anchor for the next, so A, B, C land in that
                            // order after the original anchor.
                            AddNewPlaylistItem(playlist, item, previousItem);
                            previousItem = item;

                            // The thumbnail subscription is dropped before the parent fetches a
                            // new thumbnail, the same pair used after property edits.
                            item.UnSubscribeToThumbnail();
                            playlist.GetThumbnail(item);
                        }

                        if (newItem.Count > 0)
                        {
                            // The first new item gets the highlight, so the view points at the
                            // start of the inserted run.
                            ActiveMoxieTreeVisual.HilightItem(newItem[0]);
                        }
                        else
                        {
                            ActiveMoxieTreeVisual.HilightItem(playlist);
                        }
                    }
                }
            }
        }

        public void AddPdf()
        {
            // Uses the same pick, edit and insert path as other content, limited to PDF media.
            AddNewContent(ResourceEnums.MediaType.PDF);
        }

        /// <summary>
        /// Creates a Gallery playlist bound to a chosen data-server folder, edits it in the
        /// playlist properties dialog, and inserts it only when that dialog reports a change.
        /// </summary>
        public void AddNewGallery()
        {
            //  Get the folder for the gallery
            BackboneDataPointer newFolder = PlaylistUtil.SelectNewFolder(Application.Current.MainWindow, string.Empty, LocalServer);
            if (newFolder != null)
            {
                // The gallery goes under the selected modifiable playlist, the selected item's
                // parent, or the active playlist.
                Playlist parent = GetSelectedParentPlaylist();
                if (parent != null)
                {
                    var item = new Playlist(parent, LocalServer);
                    // The gallery's content source is the chosen folder's path.
                    item.DataServerItemPath = newFolder.ToString();
                    item.PlayType = PlaylistType.Gallery;
                    item.ItemType = PlaylistItemType.Playlist;
                    // Default content logging comes from the data server's logging monitor and is
                    // false when none is available.
                    item.LogChildContent = LogContentDefaultSetting();


                    var playlist = new List<PlayItem>();
                    playlist.Add(item);

                    var playlistRoot = PlaylistCommon.GetRootPlaylist(parent);

                    var dlgMgr = new PlaylistDialogManager(_moduleRef, _moduleRef.Host.ApplicationMainForm, LocalServer, RemoteDataServer);
                    // The dialog is time-based when the parent is time-driven, is never for a
                    // root, and is data-driven when the tree's root playlist is data-driven.
                    dlgMgr.ShowPlaylistPropertiesDialog(playlist, parent.PlayType == PlaylistType.TimeDriven, false,
                        playlistRoot.PlayType == PlaylistType.DataDriven);

                    if (dlgMgr.Modified)
                    {
                        SetPlaylistModified(true);

                        // The anchor is the selected tree item, or the new gallery itself when
                        // nothing is selected.
                        PlayItem anchorItem = ActiveMoxieTreeVisual.MoxieTree.SelectedItem as PlayItem;

                        if (anchorItem == null)
                        {
                            anchorItem = item;
                        }

                        ActiveMoxieTreeVisual.ExpandPlaylist(parent);

                        AddNewPlaylistItem(parent, item, anchorItem);
                        SetPlaylistModified(true);

                        ActiveMoxieTreeVisual.HilightItem(item);
                    }

                }
            }

        }
        /// <summary>
        /// Adds layouts picked from the data server to the target playlist. Every picked layout,
        /// the first included, then takes duration type, duration and rules from the first layout
        /// after the edit.
        /// </summary>
        public void AddNewLayoutContent()
        {
            Playlist parent = GetSelectedParentPlaylist();
            var newItem = PlaylistUtil.SelectNewLayout(parent, LocalServer, _moduleRef);
            if (newItem != null)
            {
                foreach (PlayItem item in newItem)
                {
                    // Each layout is attached to the target playlist before the properties dialog
                    // opens.
                    item.ParentPlaylist = parent;
                }

                // As for other content, only a data-driven hosted root turns off the time-based
                // dialog.
                bool timeBased = ActiveMoxieTreeVisual.HostedPlaylist.PlayType != PlaylistType.DataDriven;
                if (EditPlayListItem(parent, newItem, true, timeBased))
                {
                    // The anchor is the selected tree item, or the target playlist when nothing is
                    // selected.
                    PlayItem previousItem = ActiveMoxieTreeVisual.MoxieTree.SelectedItem as PlayItem;

                    if (previousItem == null)
                    {
                        previousItem = parent;
                    }

                    ActiveMoxieTreeVisual.ExpandPlaylist(parent);

                    foreach (PlayItem item in newItem)
                    {
                        // This runs for the first layout too, so its own PlayToEnd is checked
                        // again against CanPlayToEnd.
                        if (newItem[0].DurationType == PlaylistItemDurationType.PlayToEnd)
                        {
                            if (!PlaylistCommon.CanPlayToEnd(RemoteDataServer, item))
                            {
                                item.DurationType = PlaylistItemDurationType.Duration;
                            }
                            else
                            {
                                item.DurationType = PlaylistItemDurationType.PlayToEnd;
                            }
                        }
                        else
                        {
                            item.DurationType = newItem[0].DurationType;
                        }
                        item.Duration = newItem[0].Duration;
                        item.PlaybackRules = ExpressionHelper.TransferExpressions(newItem[0].PlaybackRules);
                        item.RuleMode = newItem[0].RuleMode;


                        // Each inserted layout becomes the anchor for the next one, which keeps
                        // their order.
                        AddNewPlaylistItem(parent, item, previousItem);
                        previousItem = item;

                        item.UnSubscribeToThumbnail();
                        parent.GetThumbnail(item);
                    }

                    if (newItem.Count > 0)
                    {
                        ActiveMoxieTreeVisual.HilightItem(newItem[0]);
                    }
                    else
                    {
                        ActiveMoxieTreeVisual.HilightItem(parent);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a child playlist of the given type and inserts it after the selection once the
        /// properties dialog reports a change.
        /// </summary>
        public void AddNewPlaylist(PlaylistType pType)
        {
            Playlist parent = GetSelectedParentPlaylist();

            // A Layout playlist goes beside the selected item, in its parent, unless the selection
            // is a data-driven playlist. For example, with time-driven child P selected, the new
            // layout goes into P's parent; with data-driven P selected, it goes inside P. A
            // selected root keeps the target.
            if (pType == PlaylistType.Layout)
            {
                var playlist = ActiveMoxieTreeVisual.SelectedItem as Playlist;
                bool playlistChildItem = playlist != null && ActiveMoxieTreeVisual.SelectedItem != null && ActiveMoxieTreeVisual.SelectedItem.IsPlaylist && playlist.PlayType == PlaylistType.DataDriven;
                if (!playlistChildItem)
                {
                    if (ActiveMoxieTreeVisual.SelectedItem != null && !ActiveMoxieTreeVisual.SelectedItem.IsRoot)
                    {
                        parent = ActiveMoxieTreeVisual.SelectedItem.ParentPlaylist;
                    }
                }
            }

            if (parent != null)
            {
                ActiveMoxieTreeVisual.ExpandPlaylist(parent);

                // The type and default logging are set before the dialog, so the dialog shows
                // them.
                var item = new Playlist(parent, LocalServer);
                item.PlayType = pType;
                item.LogChildContent = LogContentDefaultSetting();

                var playlist = new List<PlayItem>();
                playlist.Add(item);

                // EditPlayList returns true only when the dialog changed something; otherwise the
                // new playlist is discarded.
                if (EditPlayList(item, playlist, false))
                {
                    SetPlaylistModified(true);

                    // The new playlist is inserted after the selected tree item. Without a
                    // selection it is anchored on the parent.
                    if (ActiveMoxieTreeVisual.MoxieTree.SelectedItem != null)
                    {
                        AddNewPlaylistItem(parent, item, ActiveMoxieTreeVisual.MoxieTree.SelectedItem as PlayItem);
                    }
                    else
                    {
                        AddNewPlaylistItem(parent, item, parent);
                    }

                    ActiveMoxieTreeVisual.HilightItem(item);
                    SetPlaylistModified(true);
                }
            }
        }

        /// <summary>
        /// Creates a time-driven child playlist under the target and inserts it after the
        /// selection, or after itself when nothing is selected, once the dialog reports a change.
        /// </summary>
        public void AddNewPlaylist()
        {
            Playlist parent = GetSelectedParentPlaylist();

            if (parent != null)
            {
                var item = new Playlist(parent, PlaylistType.TimeDriven, LocalServer);

                var playlist = new List<PlayItem>();
                playlist.Add(item);

                if (EditPlayList(item, playlist, false))
                {
                    ActiveMoxieTreeVisual.ExpandPlaylist(parent);

                    // With no selected tree item, the new playlist is its own anchor.
                    PlayItem targetItem = ActiveMoxieTreeVisual.MoxieTree.SelectedItem as PlayItem;
                    if (targetItem == null)
                    {
                        targetItem = item;
                    }
                    SetPlaylistModified(true);
                    AddNewPlaylistItem(parent, item, targetItem);
                    ActiveMoxieTreeVisual.HilightItem(item);
                    SetPlaylistModified(true);
                }
            }
        }

        /// <summary>
        /// Opens a new tab with an empty root playlist and shows the root's properties dialog. The
        /// tab stays whatever the dialog returns.
        /// </summary>
        public void AddNewUnnamedPlaylist()
        {
            // CreateNewPlaylistView already selects the tab; selecting it again makes
            // ActivePlaylist return the new root.
            DockWindow newView = CreateNewPlaylistView();

            SetSelectedDocumentWindow(newView);

            Playlist parent = ActivePlaylist;

            var playlist = new List<PlayItem>();
            playlist.Add(parent);

            // isRoot is true because the playlist being edited is the tab's root.
            EditPlayList(parent, playlist, true);

            var visualPlaylist = newView.Content as PlaylistMultiColumnVisual;

            // If the visual has lost its hosted playlist, it gets the root back so the tree shows
            // it.
            if (visualPlaylist != null && visualPlaylist.HostedPlaylist == null)
            {
                (newView.Content as PlaylistMultiColumnVisual).HostedPlaylist = parent;
            }
            ActiveMoxieTreeVisual.ExpandPlaylist(parent);
            ActiveMoxieTreeVisual.HilightItem(parent);
        }

        /// <summary>
        /// Collapses every node, then collapses and selects the root, so the selection never sits
        /// on a hidden node.
        /// </summary>
        public void CollapseAll()
        {
            if (ActivePlaylist != null)
            {
                ActiveMoxieTreeVisual.CollapseAll();
                ActiveMoxieTreeVisual.RootNode.IsExpanded = false;
                ActiveMoxieTreeVisual.RootNode.IsSelected = true;
            }
        }

        /// <summary>
        /// Connects to the given data server and saves its alias first, so the setting is stored
        /// even if the connection never comes up. A null or empty identifier is ignored.
        /// </summary>
        public void ConnectToDataServer(BackboneServerIdentifier serverIdentifier)
        {
            if (serverIdentifier == null || serverIdentifier.IsEmpty)
            {
                return;
            }

            RemoteServerAlias = serverIdentifier.ToString();

            SavePlayerSettings();

            RemoteDataServer = LocalServer.Connect(serverIdentifier);
            ((DialogManager)Dialogs).CurrentConnection = RemoteDataServer;

            // If the local server already reports a connected data server, initialization runs
            // now. Otherwise it waits for the connection's Initialized event, and
            // DataServer_Initialized removes both handlers once it runs.
            if (!LocalServer.IsDataServerConnected)
            {
                RemoteDataServer.StateChanged += RemoteDataServer_StateChanged;
                RemoteDataServer.Initialized += RemoteDataServer_Initialized;
            }
            else
            {
                DataServer_Initialized();
            }

            // Subscribed in both cases, since opening a data-server playlist waits on IsLatest
            // results for its waiting list.
            RemoteDataServer.IsLatestQueryCompleted += RemoteDataServer_IsLatestQueryCompleted;
        }

        /// <summary>
        /// Deletes whatever the tree visual has selected and marks the tab modified whether or not
        /// anything was removed.
        /// </summary>
        public void DeleteSelectedItem()
        {
            ActiveMoxieTreeVisual.DeleteSelectedItems();
            SetPlaylistModified(true);
        }

        /// <summary>
        /// Edits the default rules a playlist gives its children. After an accepted, changed edit,
        /// each direct child's rule mode is refreshed and the tab is marked modified; a selection
        /// that is not a playlist does nothing.
        /// </summary>
        public void EditChildRule()
        {
            PlayItem playItem = GetSelectedItem();
            var playlist = playItem as Playlist;
            if (playlist == null)
            {
                return;
            }

            var dialog = new LogicEditDialog(null, LocalServer, playlist.DefaultPlaybackRules, false);
            // The title uses the text after the last "|" in the name: "Root|Sub|Intro" gives
            // "Intro". For a name without "|", LastIndexOf gives -1, so the whole name is used.
            dialog.Title = string.Format("{0} - {1}", Properties.Resources.ChildRuleBuilder, playlist.Name.Substring(playlist.Name.LastIndexOf("|", StringComparison.Ordinal) + 1));

            bool? result = dialog.ShowDialog();
            // ShowDialog returns a nullable result, so the rules are taken only on an explicit
            // true plus a reported change.
            if (result.HasValue && result.Value && dialog.Modified)
            {
                playlist.DefaultPlaybackRules = ExpressionHelper.TransferExpressions(dialog.Expressions);
                UpdatePlaylistRules(playlist);
                SetPlaylistModified(true);
            }
        }

        /// <summary>
        /// The dialog is filled from one item, but an accepted, changed result is copied to every
        /// selected item, and each of them is set to Custom rule mode.
        /// </summary>
        public void EditItemRule()
        {
            // With nothing or the root selected, GetSelectedItem gives the hosted root playlist,
            // so root rules can be edited as well.
            PlayItem playItem = GetSelectedItem();
            if (playItem == null)
            {
                return;
            }

            var dialog = new LogicEditDialog(null, LocalServer, playItem.PlaybackRules, playItem.IsPlaylist);
            dialog.Title = string.Format("{0} - {1}", Properties.Resources.RuleBuilder, playItem.Name.Substring(playItem.Name.LastIndexOf("|", StringComparison.Ordinal) + 1));

            bool? result = dialog.ShowDialog();
            if (result.HasValue && result.Value && dialog.Modified)
            {
                if (ActiveMoxieTreeVisual != null)
                {
                    foreach (PlayItem item in ActiveMoxieTreeVisual.SelectedItems)
                    {
                        item.PlaybackRules = ExpressionHelper.TransferExpressions(dialog.Expressions);
                        item.RuleMode = RuleUsageType.Custom;
                    }
                }

                SetPlaylistModified(true);
            }
        }

        /// <summary>
        /// Opens the right properties dialog for the selection, chosen by the first selected item:
        /// the root dialog when the root node is selected, the playlist dialog for selected
        /// playlists, or the item dialog for content followed by a thumbnail refresh.
        /// </summary>
        public void EditProperties()
        {
            Playlist parent = GetSelectedParentPlaylist();
            if (parent != null)
            {
                if (ActiveMoxieTreeVisual.MoxieTree.SelectedItems != null && ActiveMoxieTreeVisual.MoxieTree.SelectedItems.Count > 0)
                {
                    var playItem = ActiveMoxieTreeVisual.MoxieTree.SelectedItems[0] as PlayItem;

                    var items = new List<PlayItem>();

                    if (playItem != null)
                    {
                        // The tree's root playlist is passed as the parent for both playlist
                        // branches.
                        Playlist rootPlaylist = PlaylistCommon.GetRootPlaylist(playItem);
                        if (EvaluateRootSelected())
                        {
                            items.Add(rootPlaylist);
                            if (!EditPlayList(rootPlaylist, items, true))
                            {
                                return;
                            }
                        }
                        else if (playItem.IsPlaylist)
                        {
                            foreach (PlayItem item in ActiveMoxieTreeVisual.MoxieTree.SelectedItems)
                            {
                                items.Add(item);
                            }
                            if (!EditPlayList(rootPlaylist, items, false))
                            {
                                return;
                            }
                        }
                        else
                        {
                            foreach (PlayItem item in ActiveMoxieTreeVisual.MoxieTree.SelectedItems)
                            {
                                items.Add(item);
                            }

                            // As when adding, only a data-driven hosted root turns off the
                            // time-based item dialog.
                            bool timeBased = ActiveMoxieTreeVisual.HostedPlaylist.PlayType != PlaylistType.DataDriven;

                            EditPlayListItem(parent, items, false, timeBased);

                            // Thumbnails are requested again because the edit may have changed
                            // what an item shows.
                            foreach (PlayItem item in items)
                            {
                                item.UnSubscribeToThumbnail();
                                parent.GetThumbnail(item);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// True when the active playlist has no items or none that can play. Without an active
        /// playlist it is false, so the transport checks that negate it do not fail for that
        /// reason.
        /// </summary>
        public bool EmptyPlaylist()
        {
            return ActivePlaylist != null &&
                    (ActivePlaylist.Items.Count == 0 ||
                    !PlaylistCommon.HasPlayableItems(ActivePlaylist));
        }

        /// <summary>
        /// Actions can be added only while the playlist is stopped and the target is not read-only.
        /// A selected root node stands in for the active playlist, and a child-action request also
        /// needs the target to be a playlist.
        /// </summary>
        public bool EvaluateCanAddAction(bool childRequest)
        {
            if (ActiveMoxieTreeVisual == null) return false;

            if (!EvaluateCanEditItems()) return false;

            PlayItem playItem = GetSelectedItem();
            if (playItem == null)
            {
                if (ActiveMoxieTreeVisual.RootNode.IsSelected)
                {
                    playItem = ActivePlaylist;
                }
                else
                {
                    return false;
                }
            }

            if (playItem.IsReadOnly)
            {
                return false;
            }

            return !childRequest || playItem == null || playItem.IsPlaylist;
        }

        /// <summary>
        /// Deleting needs a tree context menu, a stopped playlist and a selected item that is
        /// neither the root nor read-only. It is always refused during shutdown.
        /// </summary>
        public bool EvaluateCanDelete()
        {
            if (ActiveMoxieTreeVisual != null && !ShutDownRequest)
            {
                if (ActiveMoxieTreeVisual.NodeContextMenu != null && EvaluateCanEditItems())
                {
                    PlayItem playItem = GetSelectedItem();
                    if (playItem != null)
                    {
                        return !playItem.IsRoot && !playItem.IsReadOnly;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Child rules apply only to playlists that are not data-driven, are editable and not
        /// read-only, and are not a linked playlist still using the link's own properties.
        /// </summary>
        public bool EvaluateCanEditChildRule()
        {
            if (ActiveMoxieTreeVisual == null)
            {
                return false;
            }

            PlayItem playItem = GetSelectedItem();
            if (UsingLinkedPlaylistProperties())
            {
                return false;
            }

            if (playItem == null || playItem.PlayType == PlaylistType.DataDriven)
            {
                return false;
            }

            return (playItem.IsPlaylist && EvaluateCanEditItems() && !playItem.IsReadOnly);
        }

        /// <summary>
        /// Editing is allowed only while there is an active playlist that is neither playing nor
        /// paused. GetCurrentPlaybackState expects an active tree visual.
        /// </summary>
        public bool EvaluateCanEditItems()
        {
            return (ActivePlaylist != null &&
                    (GetCurrentPlaybackState() != ControllerState.Playing) &&
                    (GetCurrentPlaybackState() != ControllerState.Paused));
        }

        /// <summary>
        /// Logic edits are limited to items in time-driven playlists that are neither root nor
        /// read-only, and only while playback is stopped.
        /// </summary>
        public bool EvaluateCanEditLogic()
        {
            if (ActiveMoxieTreeVisual == null)
            {
                return false;
            }

            PlayItem playItem = GetSelectedItem();

            return playItem != null && playItem.PlayType == PlaylistType.TimeDriven &&
                   ActiveMoxieTreeVisual != null && !playItem.IsReadOnly && !playItem.IsRoot &&
                   GetCurrentPlaybackState() != ControllerState.Playing &&
                   (GetCurrentPlaybackState() != ControllerState.Paused);
        }

        /// <summary>
        /// Decides whether item rules can be edited. For a playlist, it depends only on being
        /// non-root and on its parent: any playlist whose parent is data-driven is refused. For
        /// example, a time-driven child of a data-driven parent gives false, and a data-driven
        /// child of a time-driven parent gives true. For content, editing must be allowed, the item
        /// must not be root or read-only, and its parent must not be data-driven.
        /// </summary>
        public bool EvaluateCanEditRule()
        {
            if (ActiveMoxieTreeVisual == null)
            {
                return false;
            }

            PlayItem playItem = GetSelectedItem();
            if (UsingLinkedPlaylistProperties())
            {
                return false;
            }

            var playlist = playItem as Playlist;
            if (playlist != null)
            {
                Playlist selectedPlaylist = playItem as Playlist;
                if (selectedPlaylist != null)
                {
                    if (!selectedPlaylist.IsRoot)
                    {
                        if (selectedPlaylist.PlayType != PlaylistType.DataDriven
                            && selectedPlaylist.ParentPlaylist != null
                            && selectedPlaylist.ParentPlaylist.PlayType == PlaylistType.DataDriven)
                        {
                            return false;
                        }
                        if (selectedPlaylist.PlayType == PlaylistType.DataDriven &&
                            selectedPlaylist.ParentPlaylist != null &&
                            selectedPlaylist.ParentPlaylist.PlayType == PlaylistType.DataDriven)
                        {
                            return false;
                        }
                        return true;
                    }
                    return false;
                }

                return false;
            }

            return EvaluateCanEditItems() && playItem != null && !playItem.IsRoot && !playItem.IsReadOnly && playItem.ParentPlaylist != null && playItem.ParentPlaylist.PlayType != PlaylistType.DataDriven;
        }

        /// <summary>
        /// Item commands are refused for a linked playlist that cannot be modified and has a link
        /// path, and for anything inside a linked playlist; otherwise the general edit check
        /// decides.
        /// </summary>
        public bool EvaluateCanItems()
        {
            if ((ActiveMoxieTreeVisual == null) || ActiveMoxieTreeVisual.SelectedItem == null)
            {
                return false;
            }


            PlayItem playList = ActiveMoxieTreeVisual.SelectedItem;
            var linkedPlaylist = playList as Playlist;
            if (linkedPlaylist != null)
            {
                if (ActivePlaylist != null && playList != null && (playList.IsPlaylist && !PlaylistUtil.CanBeModified(linkedPlaylist) && !string.IsNullOrEmpty(linkedPlaylist.LinkPath)))
                {
                    return false;
                }
            }

            if (playList.IsPartOfLinkedPlaylist(playList))
            {
                return false;
            }

            return EvaluateCanEditItems();
        }

        /// <summary>
        /// Move Down works on exactly one item that is not root or read-only and not already last.
        /// For example, with three siblings, index 2 is not below Count - 1 = 2, so the result is
        /// false.
        /// </summary>
        public bool EvaluateCanMoveDown()
        {
            if (ActiveMoxieTreeVisual == null)
            {
                return false;
            }

            if (ActiveMoxieTreeVisual.MoxieTree.SelectedItems.Count > 1)
            {
                return false;
            }

            PlayItem playItem = GetSelectedItem();
            return playItem != null && 
                    !playItem.IsRoot && EvaluateCanEditItems() && !playItem.IsReadOnly &&
                   playItem.ParentPlaylist.Items.IndexOf(playItem) <
                   playItem.ParentPlaylist.Items.Count - 1;
        }

        /// <summary>
        /// Move Up needs a single non-root, writable selection that is not at index 0, while
        /// playback is stopped.
        /// </summary>
        public bool EvaluateCanMoveUp()
        {
            if (ActiveMoxieTreeVisual == null)
            {
                return false;
            }

            if (ActiveMoxieTreeVisual.MoxieTree.SelectedItems.Count > 1)
            {
                return false;
            }

            var selectedItem = GetSelectedItem();
            return selectedItem != null && !selectedItem.IsRoot && EvaluateCanEditItems() && !selectedItem.IsReadOnly &&
                   selectedItem.ParentPlaylist.Items.IndexOf(selectedItem) != 0;
        }

        /// <summary>
        /// An out-of-range playlist can be added only while stopped, under a writable data-driven
        /// playlist that does not already have one, and not through a linked playlist still using
        /// the link's properties. A selected root node stands in for the active playlist.
        /// </summary>
        public bool EvaluateCanOutOfRange()
        {
            if (ActiveMoxieTreeVisual == null)
            {
                return false;
            }
            if (GetCurrentPlaybackState() != ControllerState.Stopped)
            {
                return false;
            }

            if (UsingLinkedPlaylistProperties())
            {
                return false;
            }

            PlayItem playItem = GetSelectedItem();
            if (playItem == null)
            {
                if (ActiveMoxieTreeVisual.RootNodeIsSelected)
                {
                    playItem = ActivePlaylist;
                }
                else
                {
                    return false;
                }
            }

            if (playItem.IsReadOnly)
            {
                return false;
            }

            return playItem.IsPlaylist && 
                   playItem.PlayType == PlaylistType.DataDriven && 
                   PlaylistCommon.FindOutOfRangePlaylist(playItem as Playlist) == null;
        }

        public bool EvaluateCanViewAction()
        {
            return true;
        }

        public bool EvaluateCanViewChildAction()
        {
            return true;
        }

        /// <summary>
        /// Reports the flag set by PlaylistPlay and cleared by PlaylistStop.
        /// </summary>
        internal bool IsSplitPreviewRunning()
        {
            return _splitPreviewIsPlaying;
        }

        /// <summary>
        /// Checks whether the selected items can share one operation: they must have the same
        /// parent, and unless allowMixed is set they must be all playlists or all content. No
        /// selection and a single selection both give true; for example, two items under different
        /// playlists give false.
        /// </summary>
        public bool EvaluateCommonItemsSelected(bool allowMixed)
        {
            if (ActiveMoxieTreeVisual == null)
            {
                return false;
            }

            //  only a single selection, that's allways true
            if (ActiveMoxieTreeVisual.MoxieTree.SelectedItems.Count == 1)
            {
                return true;
            }

            if (ActiveMoxieTreeVisual.MoxieTree.SelectedItems.Count > 1)
            {
                var firstItem = ActiveMoxieTreeVisual.MoxieTree.SelectedItems[0] as PlayItem;

                if (firstItem != null)
                {
                    Playlist parent = firstItem.ParentPlaylist;
                    bool isPlaylist = firstItem.IsPlaylist;
                    foreach (PlayItem item in ActiveMoxieTreeVisual.MoxieTree.SelectedItems)
                    {
                        if (item.ParentPlaylist != parent)
                        {
                            return false;
                        }

                        if (!allowMixed && item.IsPlaylist != isPlaylist)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// True only for a writable, data-driven playlist selection while playback is stopped.
        /// </summary>
        public bool EvaluateDataDrivenAction()
        {
            PlayItem selectedItem = GetSelectedItem();
            if (selectedItem == null || selectedItem.IsReadOnly)
            {
                return false;
            }

            if (ActivePlaylist != null && GetSelectedItem() != null && GetSelectedItem().PlayType == PlaylistType.DataDriven && GetSelectedItem().IsPlaylist)
            {
                if (EvaluateCanEditItems())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The First, Last, Next and Previous checks follow the controller's own button flags,
        /// limited to time-driven playlists that are not empty.
        /// </summary>
        public bool EvaluateFirst()
        {
            if (ActiveMoxieTreeVisual == null || ActiveMoxieTreeVisual.PlaylistZoneWindow == null)
            {
                return false;
            }
            return ActivePlaylist.PlayType == PlaylistType.TimeDriven && ActiveMoxieTreeVisual.PlaylistZoneWindow.PlaylistController.ButtonFirstEnabled && !EmptyPlaylist();
        }

        public bool EvaluateIsTimeBased()
        {
            return ActivePlaylist != null && ActivePlaylist.PlayType == PlaylistType.TimeDriven;
        }

        public bool EvaluateItemSelected()
        {
            return ActiveMoxieTreeVisual != null && (ActiveMoxieTreeVisual.SelectedItem != null || ActiveMoxieTreeVisual.RootNodeIsSelected);
        }

        public bool EvaluateLast()
        {
            if (ActiveMoxieTreeVisual == null || ActiveMoxieTreeVisual.PlaylistZoneWindow == null || ActiveMoxieTreeVisual.PlaylistZoneWindow.PlaylistController == null)
            {
                return false;
            }
            return ActivePlaylist.PlayType == PlaylistType.TimeDriven && ActiveMoxieTreeVisual.PlaylistZoneWindow.PlaylistController.ButtonLastEnabled && !EmptyPlaylist();
        }

        public bool EvaluateNext()
        {
            if (ActiveMoxieTreeVisual == null || ActiveMoxieTreeVisual.PlaylistZoneWindow == null || ActiveMoxieTreeVisual.PlaylistZoneWindow.PlaylistController == null)
            {
                return false;
            }
            return ActivePlaylist.PlayType == PlaylistType.TimeDriven && ActiveMoxieTreeVisual.PlaylistZoneWindow.PlaylistController.ButtonNextEnabled && !EmptyPlaylist();
        }

        /// <summary>
        /// Pause follows the controller's pause flag for any playlist type that has playable items.
        /// </summary>
        public bool EvaluatePause()
        {
            if (ActiveMoxieTreeVisual == null || ActiveMoxieTreeVisual.PlaylistZoneWindow == null || ActiveMoxieTreeVisual.PlaylistZoneWindow.PlaylistController == null) return false;
            return ActiveMoxieTreeVisual.PlaylistZoneWindow.PlaylistController.ButtonPauseEnabled && !EmptyPlaylist();
        }

        /// <summary>
        /// Play is turned off while Pause is on, so the two are never on together. With no playback
        /// window yet, only the empty check applies.
        /// </summary>
        public bool EvaluatePlay()
        {
            if (ActiveMoxieTreeVisual == null)
            {
                return false;
            }
            if (ActiveMoxieTreeVisual.PlaylistZoneWindow != null && ActiveMoxieTreeVisual.PlaylistZoneWindow.PlaylistController != null && ActiveMoxieTreeVisual.PlaylistZoneWindow.PlaylistController.ButtonPauseEnabled)
            {
                return false;
            }
            return !EmptyPlaylist();
        }

        public bool EvaluatePrevious()
        {
            if (ActiveMoxieTreeVisual == null || ActiveMoxieTreeVisual.PlaylistZoneWindow == null || ActiveMoxieTreeVisual.PlaylistZoneWindow.PlaylistController == null)
            {
                return false;
            }

            return ActivePlaylist.PlayType == PlaylistType.TimeDriven && ActiveMoxieTreeVisual.PlaylistZoneWindow.PlaylistController.ButtonPreviousEnabled && !EmptyPlaylist();
        }

        public bool EvaluateRootSelected()
        {
            return ActiveMoxieTreeVisual != null && ActiveMoxieTreeVisual.RootNodeIsSelected;
        }

        /// <summary>
        /// Stop is on only while the playlist is playing or paused and has playable items.
        /// </summary>
        public bool EvaluateStop()
        {
            if (ActiveMoxieTreeVisual == null)
            {
                return false;
            }

            return (GetCurrentPlaybackState() == ControllerState.Playing || GetCurrentPlaybackState() == ControllerState.Paused
                    ) && !EmptyPlaylist();
        }

        public void ExpandAll()
        {
            if (ActivePlaylist != null)
            {
                TreeViewHelper.ExpandAll(ActiveMoxieTreeVisual.MoxieTree);
            }
        }

        /// <summary>
        /// A tab that has never started playback has no playback window and reports Stopped. The
        /// active tree visual must exist.
        /// </summary>
        public ControllerState GetCurrentPlaybackState()
        {
            if (ActiveMoxieTreeVisual.PlaylistZoneWindow != null)
            {
                return ActiveMoxieTreeVisual.PlaylistZoneWindow.State;
            }

            return ControllerState.Stopped;
        }

        /// <summary>
        /// Returns the selected item.
        /// </summary>
        /// <returns>Item</returns>
        public PlayItem GetSelectedItem()
        {
            if (ActiveMoxieTreeVisual != null)
            {
                if (ActiveMoxieTreeVisual.SelectedItem != null && ActiveMoxieTreeVisual.SelectedItem.ParentPlaylist != null)
                {
                    return ActiveMoxieTreeVisual.SelectedItem;
                }
                return ActiveMoxieTreeVisual.HostedPlaylist;
            }
            return null;
        }

        /// <summary>
        /// True when the selected playlist defines default rules for its children.
        /// </summary>
        public bool HasChildItemRules()
        {
            PlayItem playItem = GetSelectedItem();
            if (playItem != null && playItem.IsPlaylist)
            {
                Playlist playlist = playItem as Playlist;
                return playlist != null && playlist.DefaultPlaybackRules.Count > 0;
            }

            return false;
        }

        /// <summary>
        /// Looks up the selected item's actions for the event; a missing collection counts as
        /// having none.
        /// </summary>
        public bool HasEvents(PresentationEvent itemEvent)
        {
            PlayItem playItem = GetSelectedItem();
            if (playItem != null)
            {
                ActionCollection actions = playItem.Events.GetActions(itemEvent);
                if (actions == null) return false;
                return actions.Count > 0;
            }

            return false;
        }

        public bool HasItemRules()
        {
            PlayItem playItem = GetSelectedItem();

            return playItem != null && playItem.PlaybackRules != null && playItem.PlaybackRules.Count > 0;
        }
        
        /// <summary>
        /// Configures the specified dock window.
        /// </summary>
        /// <param name="dockWindow">The dock window.</param>
        /// <param name="title">The title.</param>
        /// <param name="description">The description.</param>
        public void IdentifyDockWindow(DockWindow dockWindow, string title, string description)
        {
            if (dockWindow != null)
            {
                _moxieTabControl.SetMoxieTabName(dockWindow, title, description);
                ActiveDockWindow = dockWindow;
            }
        }

        /// <summary>
        /// Imports a playlist into the selected item, as a copy or as a link. Local files are read
        /// and imported at once as copies; data-server picks are resolved by pointer first, and the
        /// link flag is kept in _linkRequest for the asynchronous path.
        /// </summary>
        public void ImportNewPlaylist(bool linked)
        {
            _linkRequest = linked;
            var fod = new FileOpenSaveDialog("PlaylistPath", Properties.Resources.SelectAPlaylist, Properties.Resources.Select, !linked, true, LocalServer, FileOpenSaveDialog.FileViews.Display);
            fod.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Playlists);
            fod.AddFileFilter(Properties.Resources.MoxieMultiplePlaylists + "|*.play");
            fod.AddFileFilter(Properties.Resources.AllFiles + " (*.*)|*.*");
            fod.ModuleReference = _moduleRef;
            var result = fod.ShowDialog();

            // The import goes ahead when the dialog found an item, or was accepted with a
            // non-empty name.
            if (fod.UserFoundItem || (result.HasValue && result.Value && !string.IsNullOrEmpty(fod.SelectedItemName)))
            {
                if (fod.SelectedIsFromBackbone)
                {
                    BackboneConnection remoteDataServer = fod.SelectedBackboneConnection;
                    BackboneDataPointer playlistPointer = remoteDataServer.ResolvePointer(fod.SelectedItemFullName, false, false);

                    // A pointer that is already valid imports now; otherwise OpenPointerResolved
                    // finishes the import when the pointer resolves.
                    if (playlistPointer.IsValid)
                    {
                        OpenLinkedPlaylistPointerIsValid(playlistPointer);
                        return;
                    }
                    else
                    {
                        playlistPointer.PointerResolved += OpenPointerResolved;
                    }    
                }
                else
                {
                    ActiveMoxieTreeVisual.ImportPlaylist(ActiveMoxieTreeVisual.SelectedItem, GetLocalPlaylistAsString(fod.SelectedItemFullName), fod.SelectedItemFullName, false, Guid.Empty);
                }
            }
        }

        /// <summary>
        /// Any failure, including no data-server connection yet, gives false, so new playlists
        /// default to no content logging.
        /// </summary>
        private bool LogContentDefaultSetting()
        {
            try
            {
                if (RemoteDataServer.LoggingConfigurationMonitor != null)
                {
                    return RemoteDataServer.LoggingConfigurationMonitor.DefaultContentLoggingProperty;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// Removes itself before importing, so each pointer is imported once.
        /// </summary>
        private void OpenPointerResolved(object sender, PointerResolvedEventArgs e)
        {
            BackboneDataPointer pointer = sender as BackboneDataPointer;
            if (pointer != null)
            {
                pointer.PointerResolved -= OpenPointerResolved;
                OpenLinkedPlaylistPointerIsValid(pointer);
            }
        }

        /// <summary>
        /// Reads the resolved item from the current data-server connection; a null item is passed
        /// on, and OpenResolvedImportPlaylist skips it.
        /// </summary>
        private void OpenLinkedPlaylistPointerIsValid(BackboneDataPointer pointer)
        {
            var item = RemoteDataServer[pointer] as BackboneDataItem;

            OpenResolvedImportPlaylist(item, _linkRequest);
        }

        /// <summary>
        /// Opens one or more playlists into new tabs. A single data-server pick resolves through
        /// the dialog's own connection, and several picks resolve through RemoteDataServer; local
        /// files are read straight from disk.
        /// </summary>
        public void LoadAPlaylistDialog()
        {
            var fod = new FileOpenSaveDialog("PlaylistPath", Properties.Resources.OpenAPlaylist, Properties.Resources.Open, true, true, LocalServer, FileOpenSaveDialog.FileViews.Display);
            fod.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Playlists);
            fod.AllowMultiSelect = true;
            fod.AddFileFilter(Properties.Resources.MoxieMultiplePlaylists + "|*.play");
            fod.AddFileFilter(Properties.Resources.AllFiles + " (*.*)|*.*");
            fod.ModuleReference = _moduleRef;
            var result = fod.ShowDialog();

            if (fod.UserFoundItem || (result.HasValue && result.Value && !string.IsNullOrEmpty(fod.SelectedItemName)))
            {
                // The single-item and multi-item branches differ only in how the pointer is
                // resolved; both open through OpenLoadedPlaylistPointerIsValid or
                // LoadAPlaylistFromCode.
                if (fod.SelectedItems.Count() == 1)
                {
                    if (fod.SelectedIsFromBackbone)
                    {
                        BackboneConnection remoteDataServer = fod.SelectedBackboneConnection;
                        BackboneDataPointer playlistPointer = remoteDataServer.ResolvePointer(fod.SelectedItemFullName, false, true);
                        if (playlistPointer.IsValid)
                        {
                            OpenLoadedPlaylistPointerIsValid(playlistPointer);
                        }
                        else
                        {
                            playlistPointer.PointerResolved += LoadPlaylist_PointerResolved;
                        }    
                    }
                    else
                    {
                        LoadAPlaylistFromCode(fod.SelectedItemFullName, GetLocalPlaylistAsString(fod.SelectedItemFullName), null);
                    }
                }
                else
                {
                    foreach (string itemName in fod.SelectedItems)
                    {
                        // The dialog's data-server flag covers the whole selection, so every name
                        // is resolved the same way.
                        if (fod.SelectedIsFromBackbone)
                        {
                            BackboneDataPointer playlistPointer = RemoteDataServer.ResolvePointer(itemName);
                            if (playlistPointer.IsValid)
                            {
                                OpenLoadedPlaylistPointerIsValid(playlistPointer);
                            }
                            else
                            {
                                playlistPointer.PointerResolved += LoadPlaylist_PointerResolved;
                            }       
                        }
                        else
                        {
                            LoadAPlaylistFromCode(itemName, GetLocalPlaylistAsString(itemName), null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes itself first, so a pointer can only trigger one open.
        /// </summary>
        private void LoadPlaylist_PointerResolved(object sender, PointerResolvedEventArgs e)
        {
            BackboneDataPointer pointer = sender as BackboneDataPointer;
            if (pointer != null)
            {
                pointer.PointerResolved -= LoadPlaylist_PointerResolved;
                OpenLoadedPlaylistPointerIsValid(pointer);
            }
        }

        /// <summary>
        /// OpenPlaylistItem opens the item only if its Extension metadata is "play".
        /// </summary>
        private void OpenLoadedPlaylistPointerIsValid(BackboneDataPointer pointer)
        {
            var item = RemoteDataServer[pointer] as BackboneDataItem;
            if (item != null)
            {
                OpenPlaylistItem(item, RemoteDataServer);
            }
        }

        /// <summary>
        /// If a tab already has this location as its description, it is brought forward instead of
        /// being opened twice. Otherwise a new tab is loaded, added to recent items and its root
        /// highlighted; a failed load is swallowed and adds no recent entry.
        /// </summary>
        public void LoadAPlaylistFromCode(string fileName, string xmldata, BackboneDataItem playlistItem)
        {
            if (!SelectPlayerView(fileName))
            {
                try
                {
                    LoadPlaylist(fileName, xmldata, playlistItem);

                    _moduleRef.RecentItems.Add(GetFileNameFromPath(fileName), fileName);
                    ActiveMoxieTreeVisual.HilightItem(ActivePlaylist);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// A data-server name is resolved through the given connection, or RemoteDataServer when
        /// none is given, and nothing happens when both are null. A pointer that is already valid
        /// opens now; otherwise Playlist_PointerResolved opens it later.
        /// </summary>
        public void LoadSelectedPlaylist(string fileName, bool selectedIsFromBackbone, BackboneConnection remoteDataServer)
        {
            if (selectedIsFromBackbone)
            {
                if (remoteDataServer == null)
                {
                    remoteDataServer = RemoteDataServer;
                }

                if (remoteDataServer != null)
                {
                    BackboneDataPointer playlistPointer = remoteDataServer.ResolvePointer(fileName);
                    if (playlistPointer.IsValid)
                    {
                        ProcessPlaylistResolved(playlistPointer);
                    }
                    else
                    {
                        playlistPointer.PointerResolved += Playlist_PointerResolved;
                    }
                }
            }
            else
            {
                LoadAPlaylistFromCode(fileName, GetLocalPlaylistAsString(fileName), null);
            }
        }

        /// <summary>
        /// Reapplies localized column headers in every tab that holds a playlist visual.
        /// </summary>
        public void LocalizeOpenTabWindows()
        {
            foreach (DockWindow window in _moxieTabControl.TabWindowGroup.Items)
            {
                var visual = window.Content as PlaylistMultiColumnVisual;

                if (visual != null)
                {
                    visual.LocalizeTheColumnHeaders();
                }
            }
        }

        /// <summary>
        /// Moves the single selected item; a root item is left in place.
        /// </summary>
        public void MoveItemDown()
        {
            PlayItem item = GetSelectedItem();
            if (!item.IsRoot)
            {
                ActiveMoxieTreeVisual.MoveItemDown(item);
                SetPlaylistModified(true);
            }
        }

        /// <summary>
        /// Moves every selected item up and marks the tab modified.
        /// </summary>
        public void MoveItemUp()
        {
            ActiveMoxieTreeVisual.MoveSelectedItemsUp();
            SetPlaylistModified(true);
        }

        /// <summary>
        /// Pastes the playlist data held on the clipboard.
        /// </summary>
        public void Paste()
        {
            // Clipboard text is imported into the selected item only if it contains the playlist
            // root tag checked here. A null or unreadable clipboard, or a failed import, ends
            // silently.
            try
            {
                string fileName = ActiveMoxieTreeVisual.ClipboardPlaylistXmlData();
                if(fileName.Contains("<MoxiePlaylist"))
                {
                    ActiveMoxieTreeVisual.ImportPlaylist(ActiveMoxieTreeVisual.SelectedItem, fileName, string.Empty, false, Guid.Empty);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Pause, Next and Previous go through the playback window and highlight the item it
        /// returns, so the tree follows playback.
        /// </summary>
        public void PlaylistPause()
        {
            if (ActivePlaylist != null && ActiveMoxieTreeVisual != null && ActiveMoxieTreeVisual.PlaylistZoneWindow != null)
            {
                PlayItem item = ActiveMoxieTreeVisual.PlaylistZoneWindow.Pause();
                if (item != null)
                {
                    ActiveMoxieTreeVisual.HilightItem(item);
                }
            }
        }

        /// <summary>
        /// If paused, playback resumes and Next is called. Otherwise multi-select is turned off and
        /// the playback viewer is shown before playing. The tree is then expanded so the playing
        /// item is visible.
        /// </summary>
        public void PlaylistPlay()
        {
            _splitPreviewIsPlaying = true;

            if (ActivePlaylist != null && ActiveMoxieTreeVisual != null)
            {
                bool isPaused = (GetCurrentPlaybackState() == ControllerState.Paused);
                if (isPaused)
                {
                    ActivePlaylist.Controller.Play(false);
                    ActivePlaylist.Controller.Next();
                }
                else
                {
                    ActiveMoxieTreeVisual.MoxieTree.AllowMultiSelect = false;
                    ActiveMoxieTreeVisual.PlaybackViewer(Visibility.Visible, ActivePlaylist);
                    ActivePlaylist.Controller.Play(false);
                }

                ActiveMoxieTreeVisual.ExpandAll();
            }
        }

        public void PlaylistPlayNext()
        {
            if (ActivePlaylist != null && ActiveMoxieTreeVisual != null && ActiveMoxieTreeVisual.PlaylistZoneWindow != null)
            {
                PlayItem item = ActiveMoxieTreeVisual.PlaylistZoneWindow.Next();
                if (item != null)
                {
                    ActiveMoxieTreeVisual.HilightItem(item);
                }
            }
        }

        /// <summary>
        /// Previews a copy made by writing the active playlist to XML and loading it into a new
        /// playlist bound to the data server, so the preview never changes the edited playlist. The
        /// dialog is shown only if it is not already showing.
        /// </summary>
        public void PlaylistPreviewDialog()
        {
            if (ActivePlaylist != null && ActiveMoxieTreeVisual != null)
            {
                PreviewDialogManager.InitializePreviewDialog(RemoteDataServer, LocalServer, _moduleRef);
                bool loadLastPosition = false;
                if (!PreviewDialogManager.PreviewWidowIsShowing())
                {
                    loadLastPosition = true;
                }
                var dlg = PreviewDialogManager.GetPreviewDialog();
                if (loadLastPosition)
                {
                    dlg.Show();
                }
                string xmlData = ActivePlaylist.ToXmlString();
                var tempPlaylist = new Playlist(null, LocalServer);
                tempPlaylist.DataServer = RemoteDataServer;
                tempPlaylist.LoadPlaylistFromXml(xmlData);
                dlg.PlayPlaylist(tempPlaylist);
            }
        }

        /// <summary>
        /// Plays the active playlist itself, not a copy, in the preview dialog. PlaylistStop runs
        /// when that dialog closes.
        /// </summary>
        public void PlaylistPlaySpecificMetadata()
        {
            if (ActivePlaylist != null && ActiveMoxieTreeVisual != null)
            {
                PreviewDialogManager.InitializePreviewDialog(RemoteDataServer, LocalServer, _moduleRef);
                bool loadLastPosition = false;
                if (!PreviewDialogManager.PreviewWidowIsShowing())
                {
                    loadLastPosition = true;
                }
                var dlg = PreviewDialogManager.GetPreviewDialog();
                if (loadLastPosition)
                {
                    dlg.Show();
                }
                dlg.PlayPlaylist(ActivePlaylist);
                dlg.Closed += PreviewDlg_Closed;
            }
        }

        void PreviewDlg_Closed(object sender, EventArgs e)
        {
            PlaylistStop();
        }

        private string ReadFormatter(object val)
        {
            if (val != null)
            {
                return val.ToString();
            }
            return string.Empty;
        }

        public void PlaylistPlayPrevious()
        {
            if (ActivePlaylist != null && ActiveMoxieTreeVisual != null && ActiveMoxieTreeVisual.PlaylistZoneWindow != null)
            {
                PlayItem item = ActiveMoxieTreeVisual.PlaylistZoneWindow.Previous();
                if (item != null)
                {
                    ActiveMoxieTreeVisual.HilightItem(item);
                }
            }
        }

        /// <summary>
        /// Restart needs a selected item and a playback window, and highlights the item the
        /// controller restarts on.
        /// </summary>
        public void PlaylistRestart()
        {
            if (ActivePlaylist != null && ActiveMoxieTreeVisual != null && ActiveMoxieTreeVisual.SelectedItem != null && ActiveMoxieTreeVisual.PlaylistZoneWindow != null)
            {
                PlayItem item = ActiveMoxieTreeVisual.PlaylistZoneWindow.PlaylistController.Restart();
                ActiveMoxieTreeVisual.HilightItem(item);
            }
        }

        /// <summary>
        /// Stops playback and undoes PlaylistPlay's view changes: galleries collapse, the viewer is
        /// hidden, the root is selected and highlighted, and multi-select is turned back on.
        /// </summary>
        public void PlaylistStop()
        {
            _splitPreviewIsPlaying = false;

            if (ActivePlaylist != null && ActiveMoxieTreeVisual != null)
            {
                ActivePlaylist.Controller.Stop();
                ActiveMoxieTreeVisual.CollapseGalleries();
                ShutDownPlaylistController(ActiveMoxieTreeVisual, false);
                ActiveMoxieTreeVisual.SelectedItem = ActivePlaylist;
                ActiveMoxieTreeVisual.PlaybackViewer(Visibility.Collapsed, null);
                ActiveMoxieTreeVisual.InvalidateArrange();
                ActiveMoxieTreeVisual.HilightItem(ActivePlaylist);
                ActiveMoxieTreeVisual.MoxieTree.AllowMultiSelect = true;
            }
        }

        /// <summary>
        /// Closes every tab, last to first, and returns false as soon as the user cancels one.
        /// Preview sizes are saved before any tab closes. For example, with three tabs and a cancel
        /// on the second, the third is closed, two remain, and the result is false. The flag is
        /// cleared in every case.
        /// </summary>
        public bool RequestShutDown()
        {
            ShutDownRequest = true;
            SavePreviewWindowSize();

            try
            {
                if (_moxieTabControl.TabWindowGroup != null && _moxieTabControl.TabWindowGroup.Items != null)
                {
                    int itemCount = _moxieTabControl.TabWindowGroup.Items.Count;
                    // The loop counts down from the starting number of tabs, so a replacement tab
                    // created while the last one closes is not closed by it.
                    while (itemCount > 0 && _moxieTabControl.TabWindowGroup.Items.Count >0)
                    { 
                        var dw = (DockWindow)_moxieTabControl.TabWindowGroup.Items[itemCount-1];
                        if (dw != null)
                        {
                            dw.Close();

                            // DockWindowClosing clears ShutDownRequest when the user cancels,
                            // which stops the loop here.
                            if (ShutDownRequest)
                            {
                                // Forcefully dispose of the DockWindow and everything attached to it.
                                TearDownDockWindow(dw);

                                itemCount--;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            finally
            {
                ShutDownRequest = false;
            }

            return true;
        }

        /// <summary>
        /// Removes the tab's links to its playlist and visual: the visual's hosted playlist, the
        /// Tag and the Content are cleared.
        /// </summary>
        private void TearDownDockWindow(DockWindow dw)
        {
            if (dw != null)
            {
                if (dw.Content != null)
                {
                    var visual = dw.Content as PlaylistMultiColumnVisual;
                    if (visual != null)
                    {
                        visual.HostedPlaylist = null;
                    }
                }

                dw.Tag = null;
                dw.Content = null;
                dw = null;
            }
        }

        /// <summary>
        /// Save As. If the data server or its SQL side is down, a warning is shown and the dialog
        /// is limited to local files. A data-server target is checked for folder access and then
        /// created or overwritten; a local target is written by SavePlaylist. On success the tab is
        /// renamed and added to recent items.
        /// </summary>
        public bool SaveAsPlaylistView()
        {
            if( !(LocalServer.IsDataServerConnected && LocalServer.IsDataServerSqlConnected == true))
            {
                FileOpenSaveDialog.CanNotSaveToDataServer(LocalServer.IsDataServerSqlConnected == true);
            }

            // Comparing with true treats any SQL-connected value other than true as not connected.
            bool canSaveToDataServer = LocalServer.IsDataServerConnected && LocalServer.IsDataServerSqlConnected == true;

            var fod = new FileOpenSaveDialog("PlaylistPath", Properties.Resources.SavePlaylist, Properties.Resources.Save, true, false, canSaveToDataServer ? LocalServer : null, FileOpenSaveDialog.FileViews.Display);
            fod.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Playlists);
            // The tab title without its "*" is offered as the first name.
            fod.InitialDirectorySelectedItemName = ((DockWindow)ActiveDockWindow).Header.ToString().Replace("*", "");
            fod.DefaultExtension = "play";
            fod.AddFileFilter(Properties.Resources.MoxiePlaylist + "|*.play");
            fod.AddFileFilter(Properties.Resources.AllFiles + " (*.*)|*.*");
            var result = fod.ShowDialog();

            if (result.HasValue && result.Value && !string.IsNullOrEmpty(fod.SelectedItemName))
            {
                if (string.IsNullOrEmpty(fod.SelectedItemFullName))
                {
                    return false;
                }

                string itemName = fod.SelectedItemName;
                if (fod.SelectedIsFromBackbone)
                {
                    BackboneConnection remoteDataServer = fod.SelectedBackboneConnection;
                    var selectedFolder = fod.SelectedBackboneDataFolder;
                    if (remoteDataServer == null || selectedFolder == null)
                    {
                        return false;
                    }

                    // The item path is the folder path plus "|" and the name; folder
                    // "Root|Playlists" and name "Lobby" give "Root|Playlists|Lobby".
                    string fullPath = selectedFolder.ToString() + "|";

                    // The playlist's name, path and pointer are set before the folder checks
                    // below.
                    ActivePlaylist.Name = itemName;
                    ActivePlaylist.DataServerItemPath = fod.SelectedItemFullName;

                    BackboneDataPointer selectedItemPointer = remoteDataServer.ResolvePointer(fullPath + itemName);
                    ActivePlaylist.BackboneDataPointer = selectedItemPointer;

                    // Saving straight into the root folder, or into a folder without new-item,
                    // publish, read and write access, is refused.
                    if (selectedFolder == remoteDataServer.Root || !CheckFolderAccess(remoteDataServer, selectedFolder))
                    {
                        ShowAccessDeniedMessage(Properties.Resources.UnableToSaveFileToFolder);
                        return false;
                    }

                    // No valid item at that path means a new item: the XML is added to the folder,
                    // tagged with the "play" extension, and the folder is published.
                    if (selectedItemPointer == null || !selectedItemPointer.IsValid)
                    {
                        string xmlData = ActivePlaylist.ToXmlString();
                        ActiveMoxieTreeVisual.RefreshTreeVisual();

                        var item = new BackboneDataItem(itemName, xmlData, BackboneDataType.PlaylistDataType);
                        //  Since playlist will not default to FileMetaData mode, need to set the 
                        //  Extension manually, here.
                        item.SystemMetadata.Add("Extension", new MetaDataField("Extension", "play"));
                        remoteDataServer.AppendPublishItem(selectedFolder, item);
                        remoteDataServer.PublishFolder(selectedFolder);
                        remoteDataServer.ResolvePointer(fullPath + itemName); //Forces subscription for auto-load
                    }
                    else
                    {
                        // An existing item is overwritten in place; its type and extension are set
                        // so it is treated as a playlist from now on.
                        if (remoteDataServer[selectedItemPointer] is BackboneDataItem)
                        {
                            var item = remoteDataServer[selectedItemPointer] as BackboneDataItem;
                            item.DataType = BackboneDataType.PlaylistDataType;

                            //  Since playlist will not default to FileMetaData mode, need to set the 
                            //  Extension manually, here.
                            if (item.SystemMetadata.ContainsKey("Extension"))
                            {
                                item.SystemMetadata["Extension"].Value = "play";
                            }
                            else
                            {
                                item.SystemMetadata.Add("Extension", new MetaDataField("Extension", "play"));
                            }

                            remoteDataServer[selectedItemPointer].Value = ActivePlaylist.ToXmlString();
                        }
                        else
                        {
                            // A folder with the chosen name cannot be overwritten, so the save
                            // stops with an invalid-name message.
                            var folder = remoteDataServer.GetFolder(selectedItemPointer);
                            if (folder != null)
                            {
                                System.Windows.Forms.MessageBox.Show(string.Format(Properties.Resources.InvalidPlaylistNameInfo, selectedItemPointer.Name), Properties.Resources.InvalidPlaylistName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
                                return false;
                            }
                        }
                    }
                    SetPlaylistModified(false);

                    IdentifyDockWindow(ActiveDockWindow, itemName, fod.SelectedItemFullName);
                    // itemName becomes the full path, so the recent-items title below comes from
                    // GetFileNameFromPath on that path.
                    itemName = fod.SelectedItemFullName;
                }
                else if (SavePlaylist(fod.SelectedItemFullName))
                {
                    IdentifyDockWindow(ActiveDockWindow, Path.GetFileNameWithoutExtension(itemName), fod.SelectedItemFullName);
                }
                else
                {
                    return false;
                }

                _moduleRef.RecentItems.Add(GetFileNameFromPath(itemName), fod.SelectedItemFullName);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stores the current alias under RemoteServerAliasId when both are set.
        /// </summary>
        public void SavePlayerSettings()
        {
            if (LocalServer != null)
            {
                if (RemoteServerAliasId != null && RemoteServerAlias != null)
                {
                    PlaylistUtil.UpdateBackboneValue(LocalServer, RemoteServerAliasId, RemoteServerAlias);
                }
            }
        }

        public bool SaveSelectedPlaylist()
        {
            // With no active tab there is nothing to save, and the result is false.
            if (ActiveDockWindow != null)
            {
                var itemName = GetDockWindowFileName(ActiveDockWindow);

                var isDataServerConnected = LocalServer.IsDataServerConnected;

                // A non-empty description without a leading or trailing "*" is taken as an
                // existing save location.
                // Saving in place also needs a connected data server; otherwise Save As is shown.
                if (!string.IsNullOrEmpty(itemName) && !itemName.StartsWith("*") && !itemName.EndsWith("*") && isDataServerConnected)
                {
                    // Playlist has already been saved at least once and the DataServer was connected 
                    return SavePlaylist(itemName);
                }

                return SaveAsPlaylistView();
            }

            return false;
        }

        /// <summary>
        /// Nothing selected counts as read-only. A single selection that is not a PlayItem also
        /// counts as read-only, and for several selected items one read-only item is enough.
        /// </summary>
        public bool SelectedIsReadOnly()
        {
            if (ActiveMoxieTreeVisual.MoxieTree.SelectedItems.Count == 0)
            {
                return true;
            }

            if (ActiveMoxieTreeVisual.MoxieTree.SelectedItems.Count == 1)
            {
                var item = ActiveMoxieTreeVisual.MoxieTree.SelectedItem as PlayItem;
                return item == null || item.IsReadOnly;
            }

            foreach (PlayItem item in ActiveMoxieTreeVisual.MoxieTree.SelectedItems)
            {
                if (item.IsReadOnly)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Finds an open tab whose description exactly matches the name, case included, and selects
        /// it. LoadPlaylist stores the full path as the description.
        /// </summary>
        public bool SelectPlayerView(string playerViewName)
        {
            // Look for a file already open matching the selected item.
            foreach (DockWindow window in _moxieTabControl.TabWindowGroup.Items)
            {
                if (window.Description == playerViewName)
                {
                    SetSelectedDocumentWindow(window);
                    return true;
                }
            }

            return false;
        }

        public bool SelectTab(string playlistName)
        {
            // Look for a file already open matching the selected item.
            foreach (DockWindow window in _moxieTabControl.TabWindowGroup.Items)
            {
                if (window.Description == playlistName)
                {
                    SetSelectedDocumentWindow(window);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Applies the type to the active playlist and, through UpdatePlaylistMode, to everything
        /// under it.
        /// </summary>
        public void SetPlaylistMode(PlaylistType playlistType)
        {
            UpdatePlaylistMode(ActivePlaylist, playlistType);
        }
        
        /// <summary>
        /// Marking adds one "*" to the tab header when none is there, so "Lobby" becomes "Lobby*"
        /// and stays that way on later calls. Clearing removes every "*". The playlist's Modified
        /// flag is what DockWindowClosing checks; with no active playlist, nothing changes.
        /// </summary>
        public void SetPlaylistModified(bool modified)
        {
            if (ActivePlaylist != null)
            {
                if (modified)
                {
                    if (!((DockWindow)ActiveDockWindow).Header.ToString().Contains("*"))
                    {
                        ((DockWindow)ActiveDockWindow).Header = string.Format("{0}*", ((DockWindow)ActiveDockWindow).Header.ToString());
                    }
                }
                else
                {
                    ((DockWindow)ActiveDockWindow).Header = ((DockWindow)ActiveDockWindow).Header.ToString().Replace("*", "");
                }

                ActivePlaylist.Modified = modified;
            }
        }

        /// <summary>
        /// Sets the selected document window.
        /// </summary>
        /// <param name="dockWindow">The document window.</param>
        public void SetSelectedDocumentWindow(DockWindow dockWindow)
        {
            // A null window is ignored; otherwise the tab is selected in the group and recorded as
            // active.
            if (dockWindow != null)
            {
                _moxieTabControl.TabWindowGroup.SelectedItem = dockWindow;
                ActiveDockWindow = dockWindow;
            }
        }

        /// <summary>
        /// Passes the selected item and event to the ribbon so it can refresh its action list.
        /// </summary>
        public void ShowHideActions(PresentationEvent selectedEvent)
        {
            PlayItem item = GetSelectedItem();
            _moduleRef.RibbonLayout.UpdateActionList(item, selectedEvent);
        }

        public void ShutDownServer()
        {
            if (LocalServer != null)
            {
                LocalServer.ShutdownServer();
            }
        }

        /// <summary>
        /// Zero when the tab group has not been created.
        /// </summary>
        public int TabCount()
        {
            if (_moxieTabControl.TabWindowGroup != null)
            {
                return _moxieTabControl.TabWindowGroup.Items.Count;
            }
            return 0;
        }

        /// <summary>
        /// True only for a linked playlist that does not override the link's properties. Rule and
        /// out-of-range edits are refused while it is true.
        /// </summary>
        public bool UsingLinkedPlaylistProperties()
        {
            if (ActiveMoxieTreeVisual == null)
            {
                return false;
            }

            PlayItem item = GetSelectedItem();
            var selectedPlaylist = item as Playlist;

            if (selectedPlaylist != null)
            {
                if (selectedPlaylist.IsLinkedPlaylist)
                {
                    return !selectedPlaylist.OverrideLinkProperties;
                }
            }

            return false;
        }

        /// <summary>
        /// Shows the action dialog for every selected item and the given event.
        /// </summary>
        public void ViewAction(PresentationEvent itemEvent)
        {
            if (ActiveMoxieTreeVisual != null)
            {
                List<PlayItem> selected = ActiveMoxieTreeVisual.SelectedItems;
                Dialogs.ShowActionsDialog(selected, itemEvent);
            }
        }

        private static string GetDockWindowFileName(DockWindow dw)
        {
            if (dw != null)
            {
                return dw.Description;
            }

            return null;
        }

        /// <summary>
        /// Gives the short name: a locator ending in "|Lobby" gives "Lobby", and a file path ending
        /// in "Lobby.play" gives "Lobby".
        /// </summary>
        private static string GetFileNameFromPath(string fileName)
        {
            if (LocatorTokenizer.IsLocator(fileName))
            {
                string real = fileName.Substring(fileName.LastIndexOf("|", StringComparison.Ordinal) + 1);
                return real;
            }
            
            return Path.GetFileNameWithoutExtension(fileName);
        }

        private void AddCategory(object sender, ExecutedRoutedEventArgs e)
        {
            // Marks the routed command as handled so it goes no further.
            e.Handled = true;
        }


        /// <summary>
        /// All tree insertions go through here, so each one marks the tab modified.
        /// </summary>
        private void AddNewPlaylistItem(Playlist playlist, PlayItem item, PlayItem targetItem)
        {
            ActiveMoxieTreeVisual.AddNewPlaylistItem(playlist, item, targetItem);
            SetPlaylistModified(true);
        }


        /// <summary>
        /// When one tab's preview split or columns change, the sizes are stored as the shared
        /// values and applied to every other tab. Events are ignored during shutdown, after the
        /// sizes have been saved.
        /// </summary>
        private void BachelorModePropertiesModified(object sender, EventArgs e)
        {
            if (ShutDownRequest)
            {
                return;
            }

            var visual = sender as PlaylistMultiColumnVisual;
            if (visual != null)
            {
                _previewHeightR0 = visual.R0;
                _previewHeightR1 = visual.R1;
                _previewWidthC0 = visual.C0;
                _previewWidthC1 = visual.C1;
                _columnWidths = GetColumWidths(visual.MoxieTree);


                foreach (DockWindow window in _moxieTabControl.TabWindowGroup.Items)
                {
                    var visualPlaylist = window.Content as PlaylistMultiColumnVisual;
                    if (visualPlaylist != null && visualPlaylist != visual)
                    {
                        SetCurrentPreviewSize(visualPlaylist);
                        SetColumnSizes(visual.MoxieTree, visualPlaylist.MoxieTree);
                        visualPlaylist.ResetPreviewWindowSize();
                    }
                }
            }
        }

        /// <summary>
        /// Allows saving into a folder only if it permits new items and publishing, and its access
        /// attributes include both UserRead and UserWrite. Folders without access-attribute
        /// metadata count as UserAll. For example, a folder with only UserRead gives UserRead after
        /// the mask, which is not UserRead | UserWrite, so access is denied.
        /// </summary>
        private bool CheckFolderAccess(BackboneConnection backboneConnection, BackboneDataFolder selectedFolder)
        {
            //  Before we go deeper, we need to know if the selected 
            //  folder is a Data Plugin virtual printer type of folder
            //  if true then need to validate permission on that level
            if (BackboneDataPermissions.IsNewItemPermitted(selectedFolder) && backboneConnection.CanAppendPublish(selectedFolder))
            {
                AccessAttributes accessAttributes;
                MetaDataField accessAttributesField;

                if (selectedFolder.SystemMetadata.TryGetValue("AccessAttributes", out accessAttributesField) && accessAttributesField.DataType == BackboneDataType.AccessAttributesDataType)
                {
                    // Access type found 
                    accessAttributes = (AccessAttributes)accessAttributesField.Value;
                }
                else
                {
                   // Default access type 
                    accessAttributes = AccessAttributes.UserAll;
                }
    
                const AccessAttributes requiredPermissions = AccessAttributes.UserRead | AccessAttributes.UserWrite;
                if ((accessAttributes & requiredPermissions) == requiredPermissions)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Closes the first tab, the empty tab made when the data server came up, and restarts tab
        /// numbering. The close goes through DockWindowClosing, so a modified tab still gets a save
        /// prompt.
        /// </summary>
        private void CloseStartupTabWindow()
        {
            if (_moxieTabControl.TabWindowGroup.Items.Count > 0)
            {
                _newTabCount = 0;
                var window = (DockWindow)_moxieTabControl.TabWindowGroup.Items[0];
                if (window != null)
                {
                    window.Close();
                }
            }
        }

        /// <summary>
        /// Builds an empty playlist tab. The visual's events are wired to this form, and the shared
        /// preview sizes and a new context menu are applied. The root playlist is the only child of
        /// a container playlist, which is the tree's items source. The root gets a controller that
        /// raises dynamic-change events, and it is stored as both the tab's Tag and the visual's
        /// hosted playlist. The tab is then added and selected.
        /// </summary>
        private DockWindow CreateNewPlaylistView()
        {
            var newView = _moxieTabControl.NewMoxieDockWindow();

            var newTabName = string.Format("{0} {1}",Properties.Resources.Playlist,++_newTabCount);
        
            // RemoteDataServer can still be null here; DataServer_Initialized later sets the
            // connection on every open tab.
            var playlistBox = new PlaylistMultiColumnVisual(RemoteDataServer, LocalServer);
            playlistBox.PlayItemDblClickedEvent += PlayItemDblClickedEvent;
            playlistBox.PlaylistModified += PlaylistModifiedInVisualEditor;
            playlistBox.PreviewSizeModified += BachelorModePropertiesModified;

            SetCurrentPreviewSize(playlistBox);
            playlistBox.NodeContextMenu = CreateTreeContentMenu();
            playlistBox.VerticalAlignment = VerticalAlignment.Stretch;
            playlistBox.HorizontalAlignment = HorizontalAlignment.Stretch;

            newView.Content = playlistBox;
            playlistBox.PlaybackViewer(Visibility.Collapsed, null);

            // The container has no parent; the root is added to it so the tree shows the root as
            // its only top node.
            var itemsSource = new Playlist(null, LocalServer);

            var playlistRoot = new Playlist(itemsSource, LocalServer);
            playlistRoot.IsRoot = true;
            playlistRoot.DataServer = RemoteDataServer;
            playlistRoot.Name = newTabName;
            // Propagate Default Logging settings to create nodes.
            playlistRoot.LogChildContent = LogContentDefaultSetting();

            itemsSource.Add(playlistRoot);

            var controller = new PlaylistController(playlistRoot, true);
            controller.NeedThumbnails = true;

            playlistRoot.Controller = controller;
            controller.PlaylistDynamicallyChangedEvent += PlaylistDynamicallyChangedEvent;

            // Tag and HostedPlaylist must point to the same root, because ActivePlaylist reads
            // either one.
            newView.Tag = playlistRoot;
            playlistBox.HostedPlaylist = playlistRoot;
            playlistBox.AssignItemsSource(itemsSource);

            _moxieTabControl.AddMoxieTab(newView, newTabName, string.Empty);

            SetSelectedDocumentWindow(newView);

            return newView;
        }

        /// <summary>
        /// Builds a new context menu for each tab. Each entry is tied to a routed command;
        /// CommandParameter "Data" or "Time" picks the playlist type, and within the Import submenu
        /// the Link entry passes "Linked" while Copy passes nothing.
        /// </summary>
        private ContextMenu CreateTreeContentMenu()
        {
            var nodeMenu = new ContextMenu();


            //  ADD NEW
            //      +ADD DATA DT PLAYLIST
            var dmiAddDataDtPlaylist = new MenuItem
            {
                Header = Properties.Resources.AddDataDrivenPlaylist,
                Command = PlaylistCommands.AddPlaylist,
                CommandParameter = "Data",
                Icon = new Image
                {
                    Height = 16,
                    Source = ImageDpiHelper.GetImageResourse("Modules/PlaylistBuilder/Insert/DataDriven_Small")
                }
            };
            nodeMenu.Items.Add(dmiAddDataDtPlaylist);
            //
            //      +ADD TIME DT PLAYLIST
            var dmiAddTimeDtPlaylist = new MenuItem
            {
                Header = Properties.Resources.AddTimeDrivenPlaylist,
                Command = PlaylistCommands.AddPlaylist,
                CommandParameter = "Time",
                Icon = new Image
                {
                    Height = 16,
                    Source = ImageDpiHelper.GetImageResourse("Modules/PlaylistBuilder/Insert/TimeDriven_Small")
                }
            };
            nodeMenu.Items.Add(dmiAddTimeDtPlaylist);
            //
            //      +ADD OUT OF RANGE PLAYLIST
            var dmiAddOutOfRange = new MenuItem
            {
                Header = Properties.Resources.AddOutOfRangePlaylist,
                Command = PlaylistCommands.AddOutOfRangePlaylist,
                Icon = new Image
                {
                    Height = 16,
                    Source = ImageDpiHelper.GetImageResourse("Modules/PlaylistBuilder/Insert/OutOfRange_Small")
                }
            };
            nodeMenu.Items.Add(dmiAddOutOfRange);
            //
            //      +ADD IMPORT/COPY/LINK PLAYLIST
            var dmiImportPlaylist = new MenuItem
            {
                Header = Properties.Resources.Import,
                Command = PlaylistCommands.ImportPlaylist,
                Icon = new Image
                    {
                        Height = 16,
                        Source = ImageDpiHelper.GetImageResourse("Modules/PlaylistBuilder/Insert/Import_Small")
                    }
            };

            var dmiCopyPlaylist = new MenuItem
            {
                Header = Properties.Resources.CopyAPlaylist,
                Command = PlaylistCommands.ImportPlaylist,
                Icon = new Image
                {
                    Height = 16,
                    Source = ImageDpiHelper.GetImageResourse("Modules/PlaylistBuilder/Misc/CopyPlaylist_Small")
                }
            };
            // Copy and Link are nested under Import, and all three use the import command.
            dmiImportPlaylist.Items.Add(dmiCopyPlaylist);

            var dmiLinkPlaylist = new MenuItem
            {
                Header = Properties.Resources.LinkAPlaylist,
                Command = PlaylistCommands.ImportPlaylist,
                CommandParameter = "Linked",
                Icon = new Image
                {
                    Height = 16,
                    Source = ImageDpiHelper.GetImageResourse("Modules/PlaylistBuilder/Misc/LinkPlaylist_Small")
                }
            };
            dmiImportPlaylist.Items.Add(dmiLinkPlaylist);
            nodeMenu.Items.Add(dmiImportPlaylist);
            nodeMenu.Items.Add(new Separator());
            //
            //      +ADD LAYOUT
            var dmiLyoLayout = new MenuItem
            {
                Header = Properties.Resources.AddLayout,
                Command = PlaylistCommands.AddLayout,
                Icon = new Image
                {
                    Height = 16,
                    Source = ImageDpiHelper.GetImageResourse("Common/ModuleImages/LayoutDesigner_Small")
                }
            };
            nodeMenu.Items.Add(dmiLyoLayout);

            //      +ADD CONTENT
            var dmiAddContent = new MenuItem
            {
                Header = Properties.Resources.AddContent,
                Command = PlaylistCommands.AddContent,
                Icon = new Image
                {
                    Height = 16,
                    Source = ImageDpiHelper.GetImageResourse("Modules/SystemManager/PlayerId/AssignMedia_Small")
                }
            };
            nodeMenu.Items.Add(dmiAddContent);

            //      +ADD PDF
            var dmiAddPdf = new MenuItem
            {
                Header = Properties.Resources.AddPdf,
                Command = PlaylistCommands.AddPdf,
                Icon = new Image
                {
                    Height = 16,
                    Source = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/pdf_Small")
                }
            };
            nodeMenu.Items.Add(dmiAddPdf);

            //      +ADD GALLERY
            var dmiAddGallery = new MenuItem
            {
                Header = Properties.Resources.AddGallery,
                Command = PlaylistCommands.AddGallery,
                Icon = new Image
                {
                    Height = 16,
                    Source = ImageDpiHelper.GetImageResourse("Modules/PlaylistBuilder/Insert/Gallery_Small")
                }
            };
            nodeMenu.Items.Add(dmiAddGallery);


            //  SEPARATOR
            nodeMenu.Items.Add(new Separator());

            //  DELETE
            var dmiDelete = new MenuItem
            {
                Header = Properties.Resources.DeleteItem,
                Command = ApplicationCommands.Delete,
                Icon = new Image
                {
                    Source = ImageDpiHelper.GetImageResourse("Common/Edit/Delete_Small"),
                    Height = 16
                }
            };
            nodeMenu.Items.Add(dmiDelete);

            //  CUT
            var dmiCut = new MenuItem
            {
                Header = Properties.Resources.Cut,
                Command = ApplicationCommands.Cut,
                Icon = new Image
                {
                    Source = ImageDpiHelper.GetImageResourse("Common/Edit/Cut_Small"),
                    Height = 16
                }
            };
            nodeMenu.Items.Add(dmiCut);

            //  COPY
            var dmiCopy = new MenuItem
            {
                Header = Properties.Resources.Copy,
                Command = ApplicationCommands.Copy,
                Icon = new Image
                {
                    Source = ImageDpiHelper.GetImageResourse("Common/Edit/Copy_Small"),
                    Height = 16
                }
            };
            nodeMenu.Items.Add(dmiCopy);

            //  PASTE
            var dmiPaste = new MenuItem
            {
                Header = Properties.Resources.Paste,
                Command = ApplicationCommands.Paste,
                Icon = new Image
                {
                    Source = ImageDpiHelper.GetImageResourse("Common/Edit/Paste_Small"),
                    Height = 16
                }
            };
            nodeMenu.Items.Add(dmiPaste);

            nodeMenu.Items.Add(new Separator());

            //  Open in Layout Designer
            var dmiOpenInLayoutDesigner = new MenuItem()
                          {
                              Header = Properties.Resources.OpenInLayoutDesigner,
                              Command = PlaylistCommands.OpenInLayoutDesigner,
                              Icon = new Image
                              {
                                  Source = ImageDpiHelper.GetImageResourse("Common/HeaderToolbar/Open_Small"),
                                  Height = 16
                              }
                          };
            nodeMenu.Items.Add(dmiOpenInLayoutDesigner);

            nodeMenu.Items.Add(new Separator());

            //  EXPAND ALL
            var dmiExpandAll = new MenuItem
            {
                Header = Properties.Resources.ExpandAll,
                Command = PlaylistCommands.ExpandAll,
                Icon = new Image
                {
                    Source = ImageDpiHelper.GetImageResourse("Common/Edit/AddItem_Small"),
                    Width = 16,
                    Height = 16
                }
            };
            nodeMenu.Items.Add(dmiExpandAll);

            //  COLLAPSE ALL
            var dmiCollapseAll = new MenuItem
            {
                Header = Properties.Resources.CollapseAll,
                Command = PlaylistCommands.CollapseAll,
                Icon = new Image
                {
                    Source = ImageDpiHelper.GetImageResourse("Common/Tree/Collapse_Small"),
                    Width = 16,
                    Height = 16
                }
            };
            nodeMenu.Items.Add(dmiCollapseAll);

            nodeMenu.Items.Add(new Separator());

            //  PROPERTIES
            var dmiProperties = new MenuItem
            {
                Header=Properties.Resources.Properties, 
                Command=PlaylistCommands.Properties, 
                InputGestureText=Properties.Resources.PropertyShortCut,
                Icon = new Image
                {
                    Source = ImageDpiHelper.GetImageResourse("Common/Edit/Properties_Small"),
                    Width = 16,
                    Height = 16
                }
            };
            nodeMenu.Items.Add(dmiProperties);

       
            return nodeMenu;
        }

        /// <summary>
        /// Runs after each successful data-server connection and creates a new empty tab every
        /// time. It then loads column widths, makes sure the standard folders exist, gives the
        /// connection to every open tab and playlist, handles the startup item, and asks WPF to
        /// recheck which commands are enabled.
        /// </summary>
        private void DataServer_Initialized()
        {
            // Both handlers are removed so a later Initialized or state change from the same
            // connection does not start this again.
            RemoteDataServer.StateChanged -= RemoteDataServer_StateChanged;
            RemoteDataServer.Initialized -= RemoteDataServer_Initialized;

            // Create New Window if no existing playlists
            CreateNewPlaylistView();
            ActiveMoxieTreeVisual.HilightItem(ActivePlaylist);
            // Column widths come from the saved "Columns" setting, with the new tree's current
            // widths as the default.
            InitializeColumnWidths(ActiveMoxieTreeVisual.MoxieTree);

            EnsurePathsAreSetup(RemoteDataServer);
            // Tabs opened before the connection were built with a null or stale connection, so
            // each visual and playlist is updated here.
            foreach (DockWindow window in _moxieTabControl.TabWindowGroup.Items)
            {
                if (window != null && window.Content != null)
                {
                    var visual = window.Content as PlaylistMultiColumnVisual;
                    if (visual != null)
                    {
                        visual.RemoteDataServer = RemoteDataServer;
                    }

                    var column = window.Content as PlaylistMultiColumnVisual;
                    if (column != null)
                    {
                        column.LocalServer = LocalServer;
                    }

                    var playlist = window.Tag as Playlist;
                    if (playlist != null)
                    {
                        playlist.DataServer = RemoteDataServer;
                    }
                }
            }

            // If this runs before the timer's first tick, the startup item is handled now and the
            // timer is stopped.
            ProcessConnectionTimer();

            // Command enablement depends on the connection, so WPF is asked to query the commands
            // again.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Records the main dock's active window; for a playlist tab it is also selected in the tab
        /// group.
        /// </summary>
        private void DockWindowActivated(object sender, RoutedEventArgs e)
        {
            DockWindow window = _MainDock.ActiveDockWindow;
            ActiveDockWindow = window;
            if (window != null)
            {
                var playlistMultiColumnVisual = window.Content as PlaylistMultiColumnVisual;
                if (playlistMultiColumnVisual != null)
                {
                    SetSelectedDocumentWindow(window);
                }
            }
        }

        /// <summary>
        /// Removes the closed tab from the group; this is what lowers the count that
        /// DockWindowClosing checks.
        /// </summary>
        private void DockWindowClosed(object sender, RoutedEventArgs e)
        {
            var window = e.OriginalSource as DockWindow;
            if (window != null)
            {
                _moxieTabControl.TabWindowGroup.Items.Remove(window);
                LogAction(GetDockWindowFileName(window) + " Closed");
            }
        }

        /// <summary>
        /// Docks the window closing.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void DockWindowClosing(object sender, CancelSourceRoutedEventArgs e)
        {
            var window = e.OriginalSource as DockWindow;
            // Making the closing window active means ActivePlaylist below is this tab's playlist.
            ActiveDockWindow = window;
            if (window != null)
            {
                var playlist = window.Tag as Playlist;

                if (playlist != null)
                {
                    if (playlist.Modified)
                    {
                        _moduleRef.HostExtras.Select(PlaylistModule.ApplicationName, string.Empty);

                        SetSelectedDocumentWindow(window);
                        System.Windows.Forms.DialogResult result = MoxieTabControl.SaveTabPrompt(window.Header.ToString());
                        if (result == System.Windows.Forms.DialogResult.Cancel)
                        {
                            e.Cancel = true;
                        }
                        else if (result == System.Windows.Forms.DialogResult.Yes)
                        {
                            e.Cancel = !SaveSelectedPlaylist();
                        }
                    }

                    if (!e.Cancel)
                    {
                        if (window.Content is PlaylistMultiColumnVisual)
                        {
                            // The visual is closed with its handlers removed, then the playlist's
                            // controller is stopped and closed before the tab gives up its
                            // references.
                            ShutDownPlaylistController(window.Content as PlaylistMultiColumnVisual, true);
                            // do a full play list stop.
                            ActivePlaylist.Controller.Stop();
                            ActivePlaylist.Controller.Close();

                            TearDownDockWindow(window);
                        }
                    }
                }
            }

            // The closing tab is still in the group here, since DockWindowClosed removes it, so a
            // count of one means the last tab is closing.
            if (_moxieTabControl.TabWindowGroup.Items.Count == 1 && !e.Cancel)
            {
                //  Flush tab count to 0 to avoid potential playlist collisions
                _newTabCount = 0;

                //  Need to check id this is a script call or closing app, as it should not be 
                //  auto creating a new playlist on new window if the app is closing
                if (!Startup)
                {
                    CreateNewPlaylistView();

                    if (ActiveDockWindow != null)
                    {
                        // The description is the header plus "*", so SaveSelectedPlaylist treats
                        // the new tab as unsaved and opens Save As.
                        IdentifyDockWindow(ActiveDockWindow, ActiveDockWindow.Header.ToString(), string.Format("{0}*",ActiveDockWindow.Header.ToString()));
                    }
                }
            }

            //  Need to clean the shutdownrequest only at the last cycle
            if (ShutDownRequest && e.Cancel)
            {
                ShutDownRequest = false;
            }

            if (!e.Cancel)
            {
                LogAction(GetDockWindowFileName(window) + " Closing");
            }
        }

        /// <summary>
        /// Moves focus back to the tab that lost activation.
        /// </summary>
        private void DockWindowDeactivated(object sender, RoutedEventArgs e)
        {
            var window = e.OriginalSource as DockWindow;
            if (window != null)
            {
                window.Focus();
            }
        }


        /// <summary>
        /// Shows the playlist properties dialog for the items, with dialog modes taken from the
        /// parent and the tree root. When it reports a change, any item whose type changed is
        /// converted with ChangeItemTypes; for example, an item changed from TimeDriven to
        /// DataDriven is converted to DataDriven. A null parent gives false.
        /// </summary>
        private bool EditPlayList(Playlist parentPlaylist, List<PlayItem> items, bool isRoot)
        {
            if (parentPlaylist != null)
            {
                // The old types are stored by index, so items[i] must still match oldTypes[i]
                // after the dialog.
                var oldTypes = new List<PlaylistType>();

                foreach (PlayItem item in items)
                {
                    oldTypes.Add(item.PlayType);
                }

                var dlgMgr = new PlaylistDialogManager(_moduleRef,_moduleRef.Host.ApplicationMainForm, LocalServer, RemoteDataServer);
                var parentPlaylistRoot = PlaylistCommon.GetRootPlaylist(parentPlaylist);
                dlgMgr.ShowPlaylistPropertiesDialog(items, parentPlaylist.PlayType == PlaylistType.TimeDriven, isRoot, parentPlaylistRoot.PlayType == PlaylistType.DataDriven);

                if (dlgMgr.Modified)
                {
                    SetPlaylistModified(true);

                    // Check to see if any of the play types were updated
                    for (int i = 0; i < oldTypes.Count(); i++)
                    {
                        if (oldTypes[i] != items[i].PlayType)
                        {
                            PlaylistUtil.ChangeItemTypes(items[i] as Playlist, items[i].PlayType);
                        }
                    }

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Edits the play list item.
        /// </summary>
        /// <param name="playList">The playlist.</param>
        /// <param name="items">The playlist items.</param>
        /// <param name="newItem">if set to <c>true</c> [new item].</param>
        /// <param name="timeBased"></param>
        /// <returns></returns>
        private bool EditPlayListItem(Playlist playList, List<PlayItem> items, bool newItem, bool timeBased)
        {
            var dlgMgr = new PlaylistItemsDialogManager(_moduleRef, _moduleRef.Host.ApplicationMainForm, LocalServer,RemoteDataServer);
            dlgMgr.ShowPlaylistItemPropertiesDialog(items, timeBased, playList);

            if (dlgMgr.Modified)
            {
                SetPlaylistModified(true);

                //  Evaluate some modified values
                foreach (PlayItem item in items)
                {
                    //  In case durationType was modified to something else
                    //  check to ensure the format is valid. if not reset properly
                    PlaylistItemDurationType oldDurationType = item.DurationType;
                    if (item.DurationType == PlaylistItemDurationType.PlayToEnd)
                    {
                        item.DurationType = PlaylistCommon.CanPlayToEnd(RemoteDataServer, item) ? PlaylistItemDurationType.PlayToEnd : PlaylistItemDurationType.Duration;
                    }

                    if (item.DurationType != oldDurationType)
                    {
                        SetPlaylistModified(true);
                    }

                    string extension;
                    if (item.BackboneDataItem.SystemMetadata.ContainsKey("Extension"))
                    {
                        // The lower-cased extension is looked up in the semicolon list with
                        // Contains, so "png" or "jpg" takes the static-image path.
                        extension = item.BackboneDataItem.SystemMetadata["Extension"].Value.ToString().ToLower();
                        if ("bmp;jpg;jpeg;gif;png;ico;hdp;tif".Contains(extension))
                        {
                            //  Static Images are supported only by NativeRenderer
                            //  Therefore if previously not set, it will now be set
                            if (item.MediaPlayerType != MediaPlayerTypes.None)
                            {
                                item.MediaPlayerType = MediaPlayerTypes.None;
                                item.MediaRenderType = MediaRenderer.Foreground;
                                SetPlaylistModified(true);
                            }
                        }
                    }

                    RuleUsageType oldRuleMode = item.RuleMode;
					if (item.RuleMode == RuleUsageType.Custom && string.IsNullOrEmpty(LogicExpressionHelper.ToString(item.PlaybackRules)))
						item.RuleMode = RuleUsageType.Unspecified;
                    if (item.RuleMode != oldRuleMode)
                    {
                        SetPlaylistModified(true);
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Makes sure the five standard folders exist on the connected data server.
        /// </summary>
        private void EnsurePathsAreSetup(BackboneConnection connection)
        {
            connection.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Ctrl));
            connection.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Ctrl_Local));
            connection.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Layouts));
            connection.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Media));
            connection.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Playlists));
        }


        /// <summary>
        /// Returns the column widths.
        /// </summary>
        /// <param name="tree">The tree.</param>
        /// <returns>String</returns>
        private string GetColumWidths(TreeViewAdv tree)
        {
            if (tree != null)
            {
                TreeViewColumnCollection cols = tree.Columns;
                var el = new XElement("Columns");
                foreach (TreeViewColumn tvc in cols)
                {
                    var ele = new XElement(tvc.Header.ToString().Replace(" ", ""), tvc.ActualWidth);
                    el.Add(ele);
                }

                return el.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// While the context menu is open, the command target is the item the menu was opened on,
        /// or the root's data when the target's header is not a PlayItem. Otherwise it is the
        /// selected item.
        /// </summary>
        private PlayItem GetCommandItem()
        {
            ContextMenu contextMenu = ActiveMoxieTreeVisual.NodeContextMenu;
            if (contextMenu.IsVisible)
            {
                var treeViewItem = (TreeViewItem)contextMenu.PlacementTarget;
                if (treeViewItem.Header is PlayItem)
                {
                    return (PlayItem)treeViewItem.Header;
                }
                return (PlayItem)((FrameworkElement)ActiveMoxieTreeVisual.RootNode).DataContext;
            }
            return ActiveMoxieTreeVisual.SelectedItem;
        }

        /// <summary>
        /// Reads a local ".play" file, with the extension matched ignoring case. Lines are joined
        /// with no separator, so "&lt;a&gt;" and "&lt;b/&gt;" become "&lt;a&gt;&lt;b/&gt;". A
        /// missing file or another extension shows a warning, and every failure returns an empty
        /// string.
        /// </summary>
        private string GetLocalPlaylistAsString(string fileName)
        {
            try
            {
                string ext = Path.GetExtension(fileName);
                if (ext != null && ext.ToLower().Equals(".play"))
                {
                    if (File.Exists(fileName))
                    {
                        var sb = new StringBuilder();
                        using (StreamReader sr = File.OpenText(fileName))
                        {
                            string s = string.Empty;
                            while ((s = sr.ReadLine()) != null)
                            {
                                sb.Append(s);
                            }
                        }

                        return sb.ToString();
                    }
                    CouldNotLocate(fileName);
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(string.Format("{0} [{1}] {2}", Properties.Resources.YourSelection, fileName, Properties.Resources.NotValidPlaylistInformation), Properties.Resources.InvalidPlaylist, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }
            }
            catch(Exception)
            {
            }
            return string.Empty;
        }

        private void CouldNotLocate(string fileName)
        {
            System.Windows.Forms.MessageBox.Show(string.Format("{0} [{1}] {2}", Properties.Resources.CouldNotLocateThePlaylistFile, fileName, Properties.Resources.CouldNotLocateThePlaylistFile2), Properties.Resources.FileOpenError, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
        }


        /// <summary>
        /// A selected playlist that can be modified is the target itself; any other selection gives
        /// its parent, and no selection gives the active playlist. The active tree visual must
        /// exist.
        /// </summary>
        private Playlist GetSelectedParentPlaylist()
        {
            if (ActiveMoxieTreeVisual.SelectedItem == null)
            {
                return ActivePlaylist;
            }
            if ((ActiveMoxieTreeVisual.SelectedItem.IsPlaylist) && (PlaylistUtil.CanBeModified(ActiveMoxieTreeVisual.SelectedItem as Playlist)))
            {
                return ActiveMoxieTreeVisual.SelectedItem as Playlist;
            }
            return ActiveMoxieTreeVisual.SelectedItem.ParentPlaylist;
        }

        private void InitializeColumnWidths(TreeViewAdv tree)
        {
            string cols = PlaylistUtil.SetupParam(LocalServer, "Columns", GetColumWidths(ActiveMoxieTreeVisual.MoxieTree));

            if (tree != null)
            {
                SetupColumnWidthsFromXML(cols, tree);
            }
        } 

        private void InitializePreviewDimensions()
        {
            var converter = new GridLengthConverter();

            try
            {
                object resultH0 = converter.ConvertFromString(
                    PlaylistUtil.SetupParam(LocalServer, "ViewSettingR0", new GridLength(60d, GridUnitType.Star).ToString()));
                if (resultH0 != null)
                {
                    _previewHeightR0 = (GridLength)resultH0;
                }
                object resultH1 = converter.ConvertFromString(
                    PlaylistUtil.SetupParam(LocalServer, "ViewSettingR1", new GridLength(40d, GridUnitType.Star).ToString()));
                if (resultH1 != null)
                {
                    _previewHeightR1 = (GridLength)resultH1;
                }
                object resultW0 = converter.ConvertFromString(
            PlaylistUtil.SetupParam(LocalServer, "ViewSettingC0", new GridLength(50d, GridUnitType.Star).ToString()));
                if (resultW0 != null)
                {
                    _previewWidthC0 = (GridLength)resultW0;
                }
                object resultW1 = converter.ConvertFromString(
                    PlaylistUtil.SetupParam(LocalServer, "ViewSettingC1", new GridLength(50d, GridUnitType.Star).ToString()));
                if (resultW1 != null)
                {
                    _previewWidthC1 = (GridLength)resultW1;
                }

                if (_previewHeightR0 == GridLength.Auto || _previewHeightR1 == GridLength.Auto || _previewWidthC0 == GridLength.Auto || _previewWidthC1 == GridLength.Auto)
                {
                    InitializeWindowSettings();
                }
            }
            catch (Exception)
            {
                InitializeWindowSettings();
            }

        }

        private void InitializeWindowSettings()
        {
            _previewHeightR0 = new GridLength(60d, GridUnitType.Star);
            _previewHeightR1 = new GridLength(40d, GridUnitType.Star);
            _previewWidthC0 = new GridLength(50d, GridUnitType.Star);
            _previewWidthC1 = new GridLength(50d, GridUnitType.Star);
        } 

        /// <summary>
        /// Any non-empty name that is not a data-server locator is treated as a local file path.
        /// </summary>
        private bool IsLocalFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }

            if (!LocatorTokenizer.IsLocator(fileName))
            {
                return true;
            }

            return false;
        }

        ///<summary>
        /// Loads the playlist.
        /// </summary>
        /// <param name="fullFileName">Name of the file.</param>
        /// <param name="xmlData">Data for the playlist.</param>
        /// <param name="playlistItem"></param>
        private void LoadPlaylist(string fullFileName, string xmlData, BackboneDataItem playlistItem)
        {
            if (!string.IsNullOrEmpty(fullFileName))
            {
                var newView = _moxieTabControl.NewMoxieDockWindow();
                try
                {
                    newView.Header = GetFileNameFromPath(fullFileName);
                    var itemsSource = new Playlist(null, LocalServer);

                    if (itemsSource != null)
                    {
                        var playlist = new Playlist(itemsSource, LocalServer);
                        playlist.DataServer = RemoteDataServer;
                        // The name is the full path while the XML loads, and is replaced by the
                        // short name once the controller is set up.
                        playlist.Name = fullFileName;
                        playlist.LoadPlaylistFromXml(xmlData);

                        itemsSource.Add(playlist);

                        var controller = new PlaylistController(playlist, true, true);
                        controller.NeedThumbnails = true;
                        playlist.Controller = controller;
                        controller.PlaylistDynamicallyChangedEvent += PlaylistDynamicallyChangedEvent;

                        playlist.Name = GetFileNameFromPath(fullFileName);
                        var playlistBox = new PlaylistMultiColumnVisual(RemoteDataServer, LocalServer);
                        playlistBox.PlayItemDblClickedEvent += PlayItemDblClickedEvent;
                        playlistBox.PlaylistModified += PlaylistModifiedInVisualEditor;
                        playlistBox.PreviewSizeModified += BachelorModePropertiesModified;
                        // The tree's expand animation is turned off for loaded playlists.
                        playlistBox.MoxieTree.AnimationType = AnimationType.None; //Fix for Omex-1523

                        SetCurrentPreviewSize(playlistBox);

                        playlistBox.HostedPlaylist = playlist;
                        playlistBox.AssignItemsSource(itemsSource);


                        newView.Tag = playlist;
                        playlistBox.NodeContextMenu = CreateTreeContentMenu();
                        newView.Content = playlistBox;
                        playlistBox.PlaybackViewer(Visibility.Collapsed, null);

                        // The tab title is the short name and its description is the full path,
                        // which SelectPlayerView and saving in place depend on.
                        _moxieTabControl.AddMoxieTab(newView, GetFileNameFromPath(fullFileName), fullFileName);

                        SetSelectedDocumentWindow(newView);
                        playlistBox.PrepareForExpand();
                        controller.LookForAllLinkedPlaylistsAndStartSubscriptions(false);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Runs once, then follows data-server connection changes. The alias comes from the first
        /// data server, and preview sizes are loaded before any tab exists. A resolvable alias
        /// starts the 15-second fallback timer and connects; an unresolvable one ends startup. With
        /// no alias, Startup is left unchanged.
        /// </summary>
        private void LocalServer_Initialized(object sender, EventArgs e)
        {
            LocalServer.Initialized -= LocalServer_Initialized;
            LocalServer.IsDataServerConnectedChanged += LocalServer_IsDataServerConnectedChanged;

            if (LocalServer.DataServers.Count > 0)
            {
                // Save alias, in case Module is shut down before connection is established
                RemoteServerAlias = LocalServer.DataServers[0].ToString();
            }

            // Now that we know that the local server process has started, open the
            // default data server.

            InitializePreviewDimensions();

            if (!string.IsNullOrEmpty(RemoteServerAlias))
            {
                BackboneServerIdentifier remoteDataServerIdentifier = LocalServer.ResolveAlias(RemoteServerAlias);
                if (remoteDataServerIdentifier != null && !remoteDataServerIdentifier.IsEmpty)
                {
                    _connectionTimer = new DispatcherTimer();
                    _connectionTimer.Interval = new TimeSpan(0, 0, 15);
                    _connectionTimer.Start();
                    _connectionTimer.Tick += _ConnectionTimer_Tick;
                    ConnectToDataServer(remoteDataServerIdentifier);
                }
                else
                {
                    Startup = false;
                }
            }
        }

        /// <summary>
        /// A new connection runs the full initialization. A lost connection clears the waiting
        /// list, so late value or IsLatest events for those items are ignored.
        /// </summary>
        private void LocalServer_IsDataServerConnectedChanged(object sender, EventArgs e)
        {
            if (LocalServer != null)
            {
                if (LocalServer.IsDataServerConnected)
                {
                    DataServer_Initialized();
                }
                if (!LocalServer.IsDataServerConnected)
                {
                    // Flush the waiting data items
                    _loadingDataItems.Clear();
                }
            }
        }

        /// <summary>
        /// Hands the first selected item's data-server path to the host's layout designer module;
        /// items without a path are ignored. At least one item must be selected.
        /// </summary>
        public void OpenInLayoutDesigner()
        {

            var selectedPlaylistItem =
                ActiveMoxieTreeVisual.MoxieTree.SelectedItems[0] as PlayItem;

            string itemFullPath = selectedPlaylistItem.DataServerItemPath;


            if (!string.IsNullOrEmpty(itemFullPath))
            {
                _moduleRef.HostExtras.Select("Layout Designer", itemFullPath);
            }

        }

        /// <summary>
        /// Only items whose Extension metadata is "play", in any case, are opened. An item without
        /// Extension metadata gets an invalid-playlist warning, and other extensions are ignored.
        /// </summary>
        private void OpenPlaylistItem(BackboneDataItem item, BackboneConnection server)
        {
            if (item != null && item.SystemMetadata.ContainsKey("Extension"))
            {
                var metaDataField = new MetaDataField("Extension");
                item.SystemMetadata.TryGetValue("Extension", out metaDataField);
                if (metaDataField != null && metaDataField.Value.ToString().ToUpper().Equals("play".ToUpper()))
                {
                    LoadSelectedPlaylist(item.ToString(), true, server);
                }
            }
            else if (item != null)
            {
                System.Windows.Forms.MessageBox.Show(string.Format("{0} [{1}] {2}", Properties.Resources.YourSelection, item, Properties.Resources.NotValidPlaylistInformation), Properties.Resources.InvalidPlaylist, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Imports the item's XML into the selected item, passing its path, the linked flag and the
        /// pointer's Guid.
        /// </summary>
        private void OpenResolvedImportPlaylist(BackboneDataItem item, bool linked)
        {
            if (item != null)
            {
                PlayItem itemTarget = GetSelectedItem();
                ActiveMoxieTreeVisual.ImportPlaylist(itemTarget, item.Value.ToString(), item.ToString(), linked, item.Pointer.Guid);
            }
        }

        /// <summary>
        /// Opens the playlist from the item's current value. If a startup path is pending, the
        /// first tab is then closed and the path cleared, so this happens once.
        /// </summary>
        private void OpenFromLatestDataItem(BackboneDataItem item)
        {
            Trace.TraceInformation("Loading playlist {0}  with latest value.", item.Pointer);
            string xmlData = item.Value.ToString();
            LoadAPlaylistFromCode(item.ToString(), xmlData, item);

            if ( !string.IsNullOrEmpty(StartupItemPath) )
            {
                CloseStartupTabWindow();
                StartupItemPath = string.Empty;
            }

        }

        /// <summary>
        /// Subscribed items open at once. Others go on the waiting list and open on whichever comes
        /// first, a value change or a true IsLatest result.
        /// </summary>
        private void OpenResolvedPlaylist(BackboneDataItem item)
        {
            // For auto loading we are interested in the latest values for the given item
            if (item.IsItemSubscribed)
            {
                // Recently subscribed, we already have the latest value and we are initialized already through the
                // ValueChanged thru the Subscription
                Trace.TraceInformation("Playlist {0} is subscribed", item.Pointer);
                OpenFromLatestDataItem(item);
            }
            else
            {
                // Here we are potentially initialized but not up-to-date with the latest value so if we want to make sure
                // we have the latest value we need to wait for the Event ValueChanged but that may never fire (Optimization can
                // just check IsLatest).
                _loadingDataItems.Add(item);
                item.ValueChanged += item_ValueChanged;

                // IsLatest may be sync so the result may have already been in the state event prior to even issuing the request
                RemoteDataServer.IsLatest(item, item);
            }
        }

        /// <summary>
        /// Removes itself first. The item opens only if it is still on the waiting list, which
        /// keeps the IsLatest path from opening it a second time.
        /// </summary>
        private void item_ValueChanged(object sender, EventArgs e)
        {
            var dataItem = sender as BackboneDataItem;
            if (dataItem != null)
            {
                dataItem.ValueChanged -= item_ValueChanged;
                if (ItemIsInWaitingList(dataItem))
                {
                    _loadingDataItems.Remove(dataItem);
                    OpenFromLatestDataItem(dataItem);
                }
                else
                {
                    Trace.TraceInformation("Ignore Received updated value for {0}  after the playlist was opened.", dataItem.Pointer);
                }
            }
        }

        /// <summary>
        /// UserState is the item passed to IsLatest. A true result opens it and drops the
        /// value-change handler; a false result keeps waiting for ValueChanged.
        /// </summary>
        private void RemoteDataServer_IsLatestQueryCompleted(object sender, OperationResultEventArgs<bool> e)
        {
            var dataItem = e.UserState as BackboneDataItem;

            // If this is not determined by the UserState then this is not relate to the event
            if (dataItem == null)
            {
                return;
            }

            if (ItemIsInWaitingList(dataItem))
            {
                if (e.Result)
                {
                    Trace.TraceInformation("Playlist open processing: isLatest event fired for: {0}", e.Result);
                    dataItem.ValueChanged -= item_ValueChanged;
                    _loadingDataItems.Remove(dataItem);
                    OpenFromLatestDataItem(dataItem);
                }
                else
                {
                    Trace.TraceInformation("Playlist open processing : waiting for latest value of {0} ", dataItem.Pointer);
                }
            }
            else
            {
                Trace.TraceInformation("Ignore IsLatest event for {0}  after the playlist was opened.", dataItem.Pointer);
            }
        }

        /// <summary>
        /// Compares full pointer paths ignoring case, not object references, so another object for
        /// the same path counts as waiting.
        /// </summary>
        private bool ItemIsInWaitingList(BackboneDataItem dataItem)
        {
            if (dataItem == null || dataItem.Pointer == null)
            {
                return false;
            }

            var result = _loadingDataItems.FirstOrDefault(di => di != null && di.Pointer != null && string.Compare(dataItem.Pointer.FullPath, di.Pointer.FullPath, StringComparison.OrdinalIgnoreCase) == 0);

            return result != null;
        }

        /// <summary>
        /// Double-clicking an item opens the same properties dialog as the Properties command.
        /// </summary>
        private void PlayItemDblClickedEvent(object sender, ItemClickedEventArgs e)
        {
            EditProperties();
        }

        private void PlayListDblClickedEvent(object sender, ItemClickedEventArgs e)
        {

        }

        /// <summary>
        /// Refreshes thumbnails when a controller reports a dynamic change to a playlist hosted in
        /// an open tab; a playlist shown in several tabs is refreshed once per tab.
        /// </summary>
        private void PlaylistDynamicallyChangedEvent(object sender, EventArgs e)
        {
            //  A linked playlist was dynamically changed, we will need to refresh the underlying playlist here

            var playlist = sender as Playlist;
            if (playlist != null)
            {
                foreach (DockWindow window in _moxieTabControl.TabWindowGroup.Items)
                {
                    var visual = window.Content as PlaylistMultiColumnVisual;
                    if (visual != null && visual.HostedPlaylist == playlist)
                    {
                        playlist.GetAllThumbnails(playlist);
                    }
                }
            }
        }

        /// <summary>
        /// Changes made in the tree visual mark the active tab modified.
        /// </summary>
        private void PlaylistModifiedInVisualEditor(object sender, EventArgs e)
        {
            SetPlaylistModified(true);
        }

        /// <summary>
        /// Removes itself so a pointer opens once, then opens the resolved playlist.
        /// </summary>
        private void Playlist_PointerResolved(object sender, PointerResolvedEventArgs e)
        {
            var pointer = sender as BackboneDataPointer;
            if (pointer != null)
            {
                pointer.PointerResolved -= Playlist_PointerResolved;
                ProcessPlaylistResolved(pointer);
            }
        }

        /// <summary>
        /// Runs on the timer's first tick or on data-server initialization, whichever comes first,
        /// and stops the timer. The startup item loads only if the data server is connected, but
        /// Startup ends either way. For example, if the server is still down after 15 seconds, the
        /// startup item is skipped now and is loaded by the next initialization, since the path is
        /// still set.
        /// </summary>
        private void ProcessConnectionTimer()
        {
            try
            {
                if (_connectionTimer != null)
                {
                    _connectionTimer.Tick -= _ConnectionTimer_Tick;
                    _connectionTimer.Stop();
                    _connectionTimer = null;
                }


                //  Only connects if data server is connected
                //  This also prevents autostart (FileLoading before Startup completes
                if (RemoteDataServerConnected && !string.IsNullOrEmpty(StartupItemPath))
                {
                    LoadSelectedPlaylist(StartupItemPath, LocatorTokenizer.IsLocator(StartupItemPath), null);
                }
            }
            finally
            {
                Startup = false;
            }
        }

        /// <summary>
        /// A pointer with no data item behind it shows the could-not-locate message.
        /// </summary>
        private void ProcessPlaylistResolved(BackboneDataPointer itemPointer)
        {
            var item = RemoteDataServer[itemPointer] as BackboneDataItem;
            if (item != null)
            {
                OpenResolvedPlaylist(item);
            }
            else
            {
                CouldNotLocate(itemPointer.ToString());
            }
        }

        private void RemoteDataServer_Initialized(object sender, EventArgs e)
        {
            DataServer_Initialized();
        }

        private void RemoteDataServer_StateChanged(object sender, StateEventArgs e)
        {
        }

        /// <summary>
        /// Saves to playlist.
        /// </summary>
        private bool SavePlaylist(string fileName)
        {
            var playlist = ((FrameworkElement)ActiveDockWindow).Tag as Playlist;
            if (playlist != null)
            {
                string xmlData = playlist.ToXmlString();
                // A name that is not a locator is written as a local file. Write errors are
                // reported, and the playlist stays unsaved.
                if (IsLocalFile(fileName))
                {
                    try
                    {
                        using (StreamWriter sw = File.CreateText(fileName))
                        {
                            sw.Write(xmlData);
                        }
                    }
                    catch
                    {
                        ShowAccessDeniedMessage(Properties.Resources.UnableToSaveFileChanges);
                        return false;
                    }
                    SetPlaylistModified(false);
                }
                else if (RemoteDataServer != null)
                {
                    //works in tandem with FileOpenSaveDialog.CanSaveToDataServer property getter
                    bool canSave = LocalServer.IsDataServerFileCacheConnected == true &&
                                   LocalServer.IsDataServerSqlConnected == true &&
                                   LocalServer.IsDataServerConnected;
                    if (canSave)
                    {
                        BackboneDataPointer selectedItemPointer = RemoteDataServer.ResolvePointer(fileName, false, false);

                        if (selectedItemPointer != null && selectedItemPointer.IsValid)
                        {
                            var item = RemoteDataServer[selectedItemPointer] as BackboneDataItem;
                            if (item == null || (item.Parent != null && !CheckFolderAccess(RemoteDataServer, item.Parent)))
                            {
                                ShowAccessDeniedMessage(Properties.Resources.UnableToSaveFileChanges);
                                return false;
                            }
                            
                            item.DataType = BackboneDataType.PlaylistDataType;
                            item.Value = xmlData;

                            SetPlaylistModified(false);
                        }
                    }
                }
            }
            // Only the access-denied and local write failure paths return false. Every other
            // outcome reports success to the caller.
            return true;
        }

        /// <summary>
        /// Stores the shared preview sizes and column widths under the keys that
        /// InitializePreviewDimensions and InitializeColumnWidths read back.
        /// </summary>
        private void SavePreviewWindowSize()
        {
            PlaylistUtil.UpdateBackboneValue(LocalServer, "ViewSettingR0", _previewHeightR0.ToString());
            PlaylistUtil.UpdateBackboneValue(LocalServer, "ViewSettingR1", _previewHeightR1.ToString());
            PlaylistUtil.UpdateBackboneValue(LocalServer, "ViewSettingC0", _previewWidthC0.ToString());
            PlaylistUtil.UpdateBackboneValue(LocalServer, "ViewSettingC1", _previewWidthC1.ToString());
            PlaylistUtil.UpdateBackboneValue(LocalServer, "Columns", _columnWidths);
        }

        /// <summary>
        /// Copies the source tree's actual column widths to columns with the same header in the
        /// other tree; a width that already matches is left as it is.
        /// </summary>
        private void SetColumnSizes(TreeViewAdv origTree, TreeViewAdv newTree)
        {
            if (origTree != newTree)
            {
                foreach (TreeViewColumn origColumn in origTree.Columns)
                {
                    foreach (TreeViewColumn newColumn in newTree.Columns)
                    {
                        if (origColumn.Header.ToString().Equals(newColumn.Header.ToString()))
                        {
                            if (newColumn.Width == origColumn.ActualWidth)
                            {
                                break;
                            }
                            newColumn.Width = origColumn.ActualWidth;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the shared preview split, resets the preview layout, then applies the shared
        /// column widths.
        /// </summary>
        private void SetCurrentPreviewSize(PlaylistMultiColumnVisual pv)
        {
            pv.R0 = _previewHeightR0;
            pv.R1 = _previewHeightR1;
            pv.C0 = _previewWidthC0;
            pv.C1 = _previewWidthC1;
            pv.ResetPreviewWindowSize();
            SetupColumnWidthsFromXML(_columnWidths, pv.MoxieTree);
        }

        /// <summary>
        /// Each element name is compared with a header that has its spaces removed, and that column
        /// gets the element's number as its width. Elements that do not parse as numbers are
        /// skipped one by one.
        /// </summary>
        private void SetupColumnWidthsFromXML(string cols, TreeViewAdv tree)
        {
            if (!string.IsNullOrEmpty(cols) && tree != null)
            {
                XElement element = XElement.Parse(cols);
                if (tree != null && element != null)
                {
                    foreach (XElement columnElement in element.Elements())
                    {
                        string colname = columnElement.Name.ToString();
                        
                        try
                        {
                            double colsize = double.Parse(columnElement.Value);
                            foreach (TreeViewColumn tvc in tree.Columns)
                            {
                                if (colname.Equals(tvc.Header.ToString().Replace(" ", "")))
                                {
                                    tvc.Width = colsize;
                                    break;
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the item Type.
        /// </summary>
        /// <param name="item">The item.</param>
        private void SetupItemType(PlayItem item)
        {
            if (PlaylistCommon.IsLayout(RemoteDataServer, item))
            {
                item.ItemType = PlaylistItemType.Layout;
            }
            else
            {
                item.ItemType = PlaylistCommon.CanPlayToEnd(RemoteDataServer, item) ? PlaylistItemType.SinglePlayGroup : PlaylistItemType.Content;
            }

        }

        private void ShowAccessDeniedMessage(string text)
        {
            MessageBox.Show(text, Properties.Resources.AccessDenied, MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        /// <summary>
        /// Shuts down playlist controller.
        /// </summary>
        private void ShutDownPlaylistController(PlaylistMultiColumnVisual visualPlaylist, bool closeIt)
        {
            if (visualPlaylist != null)
            {
                if (closeIt)
                {
                    visualPlaylist.PlayItemDblClickedEvent -= PlayItemDblClickedEvent;
                    visualPlaylist.PlaylistModified -= PlaylistModifiedInVisualEditor;
                    visualPlaylist.PreviewSizeModified -= BachelorModePropertiesModified;
                    visualPlaylist.Close();
                }
                else
                {
                    visualPlaylist.PlaybackViewer(Visibility.Collapsed, null);
                }
            }
        }

        /// <summary>
        /// Sets the type on the playlist and on everything below it. For example, a root with child
        /// playlist P holding a and b, plus item c, ends with the root, P, a, b and c all of the
        /// new type.
        /// </summary>
        private void UpdatePlaylistMode(Playlist playlist, PlaylistType playlistType)
        {
            playlist.PlayType = playlistType;

            for (int i = 0; i < playlist.Items.Count; i++)
            {
                if (playlist.Items[i].IsPlaylist)
                {
                    UpdatePlaylistMode(playlist.Items[i] as Playlist, playlistType);
                }
                else
                {
                    playlist.Items[i].PlayType = playlistType;
                }
            }
        }

        /// <summary>
        /// Refreshes the rule mode of direct children only; deeper items are not touched.
        /// </summary>
        private void UpdatePlaylistRules(Playlist playlist)
        {
            foreach (PlayItem item in playlist.Items)
            {
                item.UpdateRuleMode();
            }
        }

        private void _ConnectionTimer_Tick(object sender, EventArgs e)
        {
            ProcessConnectionTimer();
        }

        /// <summary>
        /// Switching tabs pauses playback in every other tab that is playing and continues the
        /// activated tab if it was paused. For example, with A playing, moving to B pauses A, and
        /// moving back to A continues it. Ignored during shutdown.
        /// </summary>
        private void _MoxieTabControl_MoxieTabActivatedEvent(object sender, RoutedEventArgs e)
        {
            if (ShutDownRequest)
            {
                return;
            }

            var window = sender as DockWindow;

            if (window != null && _moxieTabControl.TabWindowGroup != null && _moxieTabControl.TabWindowGroup.Items != null)
            {
                SetSelectedDocumentWindow(window);

                foreach (DockWindow dw in _moxieTabControl.TabWindowGroup.Items)
                {
                    var playlistMultiColumnVisual = dw.Content as PlaylistMultiColumnVisual;

                    if ((playlistMultiColumnVisual != null) && (playlistMultiColumnVisual.HostedPlaylist != null) && (playlistMultiColumnVisual.HostedPlaylist.Controller != null))
                    {
                        if (dw != window)
                        {
                            // Playing item may have moved during the update
                            if (playlistMultiColumnVisual.HostedPlaylist.Controller.CurrentState == ControllerState.Playing)
                            {
                                playlistMultiColumnVisual.HostedPlaylist.Controller.Pause();
                            }
                        }
                        else
                        {
                            if (playlistMultiColumnVisual.HostedPlaylist.Controller.CurrentState == ControllerState.Paused)
                            {
                                playlistMultiColumnVisual.HostedPlaylist.Controller.Continue();
                            }
                        }
                    }
                }
            }
        }
    }
}
