/*
 * Shows a remote data server's folders in a WPF tree and keeps an optional DataServerListControl
 * in step with the tree's selection. The constructor connects through the local backbone server.
 * Once the remote server is initialized, RemoteServerConnected adds the server root to
 * BackboneTree and asks a TreeNavigator to expand the tree down to the initial directory. When
 * that expansion finishes, FolderNavigationCompleteEvent is raised. Selecting a folder item raises
 * TreeFolderSelectionEvent, sets SelectedFolder and rebuilds the list view's contents. Shutdown
 * detaches the handlers and clears the tree and the list view's links to it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Moxie = Daltemex.Moxie;
using Daltemex.Data;

namespace Daltemex.Controls
    {
    /// <summary>
    /// Interaction logic for DataServerTreeControl.xaml
    /// </summary>
    public partial class DataServerTreeControl : UserControl
        {
        /// <summary>
        /// Signature shared by the two folder events below; the args carry the folder's display
        /// text and the folder object.
        /// </summary>
        public delegate void SelectedFolderEventHandler(object sender, SelectedFolderEventArgs e);
        public event SelectedFolderEventHandler TreeFolderSelectionEvent;
        /// <summary>
        /// Raised at most once per subscription, when TreeNavigator finishes its expansion and has
        /// a last item.
        /// </summary>
        public event SelectedFolderEventHandler FolderNavigationCompleteEvent;
        private DataServerListControl _BackboneListView;
        private BackboneConnection _RemoteServer;
        private string _InitialDirectory;
        private string _InitialDirectorySelectedFile;
        private BackboneServerIdentifier _RemoteServerIdentifier;
        private LocalBackboneServer _LocalBackboneServer;
        /// <summary>
        /// Set once the remote server is ready; it guards RemoteServerConnected against running
        /// twice and delays navigation until the root exists.
        /// </summary>
        private bool _RemoteServerConnected = false;
        private object[] _InitialDirectoryFolders;
        private TreeViewItem _FolderPathTreeItem;
        private bool _TreeInitialized = false;
        private TreeNavigator _TreeNavigator;
        public static readonly DependencyProperty SelectedFolderProperty = DependencyProperty.Register("SelectedFolder", typeof(IDataFolder),
                                                                                                       typeof(FileOpenSaveDialog), new UIPropertyMetadata(null));


        public IDataFolder SelectedFolder
            {
            get { return (IDataFolder)GetValue(SelectedFolderProperty); }
            set { SetValue(SelectedFolderProperty, value); }
            }

        public DataServerListControl BackboneListView
            {
            get { return _BackboneListView; }
            set { AssignListView(value); }
            }

        public BackboneConnection RemoteServer
            {
            get { return _RemoteServer; }
            }

        /// <summary>
        /// The value is stored even when not yet connected, and RemoteServerConnected navigates to
        /// it later; once connected, setting it navigates at once.
        /// </summary>
        public string InitialDirectory
            {
            set
                {
                _InitialDirectory = value;
                ResolveInitialDirectory();
                }
            }

        /// <summary>
        /// Only stored; nothing shown here reads it.
        /// </summary>
        public string InitialDirectorySelectedFile
            {
            set
                {
                _InitialDirectorySelectedFile = value;
                }
            }

        public DataServerTreeControl(LocalBackboneServer localBackboneConnection, BackboneServerIdentifier remoteServerIdentity, string initialDirectory)
            {
            InitializeComponent();
            // NaN lets WPF size the control to its content and container instead of a fixed size.
            this.Width = Double.NaN;
            this.Height = Double.NaN;

            _LocalBackboneServer = localBackboneConnection;
            _RemoteServerIdentifier = remoteServerIdentity;
            _InitialDirectory = initialDirectory;
            // The handlers are attached before InitializeBackbone because that call may run
            // RemoteServerConnected at once, adding the root item and starting navigation.
            BackboneTree.ItemContainerGenerator.StatusChanged += new EventHandler(InitialRootTreeNodeEstablished);
            _TreeNavigator = new TreeNavigator(BackboneTree);
            _TreeNavigator.TreeNavigationComplete += new EventHandler(_TreeNavigationComplete);
            InitializeBackbone();
            }

        /// <summary>
        /// The handlers are removed with new delegate instances; this works because delegate
        /// equality compares target and method.
        /// </summary>
        public void Shutdown()
            {
            if (_RemoteServer != null)
                _RemoteServer.Initialized -= new EventHandler(_RemoteServer_Initialized);
            if (_TreeNavigator != null)
                {
                _TreeNavigator.Close();
                _TreeNavigator.TreeNavigationComplete -= new EventHandler(_TreeNavigationComplete);
                _TreeNavigator = null;
                }
            if (BackboneListView != null)
                {
                BackboneListView.RemoteTree = null;
                BackboneListView.RemoteServer = null;
                }
            if (BackboneTree != null)
                {
                if (BackboneTree.ItemContainerGenerator != null)
                    BackboneTree.ItemContainerGenerator.StatusChanged -= new EventHandler(InitialRootTreeNodeEstablished);
                if (BackboneTree.Items != null)
                    BackboneTree.Items.Clear();
                }
            }

        void _TreeNavigationComplete(object sender, EventArgs e)
            {
            // Unsubscribes itself, so later navigations by the same TreeNavigator no longer raise
            // FolderNavigationCompleteEvent.
            _TreeNavigator.TreeNavigationComplete -= new EventHandler(_TreeNavigationComplete);
            if (FolderNavigationCompleteEvent != null && _TreeNavigator.LastItem != null)
                {
                // The DataContext may not be a BackboneDataFolder, in which case the event carries
                // a null folder.
                BackboneDataFolder folder = _TreeNavigator.LastItem.DataContext as BackboneDataFolder;
                FolderNavigationCompleteEvent(this, new SelectedFolderEventArgs(_TreeNavigator.LastItem.ToString(), folder));
                }
            _TreeInitialized = true;
            }

        /// <summary>
        /// Does nothing until the server is connected; RemoteServerConnected picks up the stored
        /// directory at that point.
        /// </summary>
        private void ResolveInitialDirectory()
            {
            if (_RemoteServerConnected == true)
                {
                if (!String.IsNullOrEmpty(_InitialDirectory))
                    NavigateTree(_InitialDirectory);
                }
            }

        private void InitializeBackbone()
            {
            // The connection object is kept in _RemoteServer and handed to the list view; later
            // calls assume it is non-null.
            _RemoteServer = _LocalBackboneServer.Connect(_RemoteServerIdentifier);
            // If the server is not ready yet, connection work waits for Initialized; otherwise it
            // runs at once.
            if (!_RemoteServer.IsInitialized)
                _RemoteServer.Initialized += new EventHandler(_RemoteServer_Initialized);
            else
                RemoteServerConnected();
            }

        /// <summary>
        /// Connection work runs first, and then the handler detaches itself, so it fires only once.
        /// </summary>
        void _RemoteServer_Initialized(object sender, EventArgs e)
            {
            RemoteServerConnected();
            _RemoteServer.Initialized -= new EventHandler(_RemoteServer_Initialized);
            }

        private void RemoteServerConnected()
            {
            // The flag makes this idempotent; both the immediate path and the Initialized event
            // can reach it.
            if (_RemoteServer != null && _RemoteServerConnected == false)
                {
                _RemoteServerConnected = true;
                if (BackboneListView != null)
                    {
                    BackboneListView.RemoteTree = this.BackboneTree;
                    BackboneListView.RemoteServer = _RemoteServer;
                    }
                // The server root becomes the tree's only top-level item; NavigateTree relies on
                // it being there to start expansion.
                BackboneTree.Items.Add(_RemoteServer.Root);
                // With no initial directory, navigation falls back to the fixed default path
                // "||Data".
                if (String.IsNullOrEmpty(_InitialDirectory))
                    _InitialDirectory = "||Data";
                NavigateTree(_InitialDirectory);
                }
            }

        /// <summary>
        /// RemoteServer is passed even before connection, so it may be null; RemoteTree is set only
        /// after connection, and otherwise RemoteServerConnected sets it later.
        /// </summary>
        private void AssignListView(DataServerListControl value)
            {
            _BackboneListView = value;
            if (_BackboneListView != null)
                {
                _BackboneListView.RemoteServer = RemoteServer;
                if (_RemoteServerConnected)
                    _BackboneListView.RemoteTree = this.BackboneTree;
                }
            }

        /// <summary>
        /// Event is triggered when an item is expanded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackboneItemExpanded(object sender, RoutedEventArgs e)
            {
            // Only marks the routed event handled so parent items do not also react to the
            // expansion.
            TreeViewItem childItem = sender as TreeViewItem;
            object folder = childItem.DataContext;
            e.Handled = true;
            }

        /// <summary>
        /// Event is triggered when an item is selected.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackboneItemSelected(object sender, RoutedEventArgs e)
            {
            TreeViewItem className = sender as TreeViewItem;
            BackboneDataFolder folder = className.DataContext as BackboneDataFolder;
            // Items whose DataContext is not a BackboneDataFolder are ignored, and the event is
            // left unhandled.
            if (folder == null)
                return;
            // Selection order: notify listeners, update SelectedFolder, then refresh the list view
            // for the new folder.
            _TreeInitialized = false;
            if (TreeFolderSelectionEvent != null)
                TreeFolderSelectionEvent(this, new SelectedFolderEventArgs(folder.ToString(), folder));

            SelectedFolder = folder;
            if (_BackboneListView != null)
                {
                // In an open-file dialog, the previous file selection is cleared so that it does
                // not carry over into another folder.
                if (_BackboneListView.IsOpenFileDialog == true)
                    _BackboneListView.ClearSelectedItem();
                _BackboneListView.BuildFolderItemsListView(folder);
                }
            _TreeInitialized = true;
            e.Handled = true;
            }

        /// <summary>
        /// Builds the chain of items from the root down to the target path and hands it to
        /// TreeNavigator, which expands each level in turn.
        /// </summary>
        private void NavigateTree(string initialDirectory)
            {
            var navPathItems = DataPathHelper.FindPathItems(_RemoteServer, initialDirectory);
            // The root is put first when the path lookup leaves it out, because expansion must
            // start from the tree's top-level item.
            if (!navPathItems.Contains(_RemoteServer.Root))
                {
                navPathItems.Insert(0, _RemoteServer.Root);
                }

            _TreeNavigator.ExpandTree(navPathItems);
            }

        /// <summary>
        /// Once the tree's item containers have been generated, navigates the tree
        /// using the InitialDirectory property; otherwise, it expands the root tree item.
        /// 
        /// The handler unregisters itself after the containers have been generated.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InitialRootTreeNodeEstablished(object sender, EventArgs e)
            {
            // StatusChanged fires several times while containers are built; only the
            // ContainersGenerated state acts, and then the handler detaches so it runs once.
            if (BackboneTree.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
                {
                BackboneTree.ItemContainerGenerator.StatusChanged -= InitialRootTreeNodeEstablished;
                if (!String.IsNullOrEmpty(_InitialDirectory))
                    NavigateTree(_InitialDirectory);
                else
                    {
                    // expand the Root-level tree item
                    if (BackboneTree.Items.Contains(_RemoteServer.Root))
                        {
                        // The container can still be null if it has not been realized, so the null
                        // check avoids a crash.
                        TreeViewItem treeItem = BackboneTree.ItemContainerGenerator.ContainerFromItem(_RemoteServer.Root)
                                                                    as TreeViewItem;
                        if (treeItem != null)
                            treeItem.IsExpanded = true;
                        }
                    }
                }
            }
        }
    }
