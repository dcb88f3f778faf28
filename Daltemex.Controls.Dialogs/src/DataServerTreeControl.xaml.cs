/*
 * Shows a remote data server's folders in a WPF tree, fills it once the connection reports it is
 * ready, and then expands the tree down to a starting path. The constructor connects at once. When
 * the connection is ready, RemoteServerConnected adds the server root, links any list control to
 * the tree and connection, and passes the path items, with the root first, to a TreeNavigator.
 * That navigator's first completion raises FolderNavigationCompleteEvent. Selecting a folder item
 * snapshots it from the server, raises TreeFolderSelectionEvent, sets SelectedFolder and rebuilds
 * the list control. Shutdown detaches the handlers and clears the tree, and the file also holds
 * event argument types and a filter entry parsed from a "name|extensions" string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.Windows.Threading;

using Daltemex.Data;
using Daltemex.Common;
using Daltemex.BackboneShared;


namespace Daltemex.Controls.Dialogs
{
    public partial class DataServerTreeControl : System.Windows.Controls.UserControl
    {
        public delegate void SelectedFolderEventHandler(object sender, SelectedFolderEventArgs e);
        /// <summary>
        /// Raised for each folder item the user selects, before SelectedFolder and the list control
        /// are updated.
        /// </summary>
        public event SelectedFolderEventHandler TreeFolderSelectionEvent;
        /// <summary>
        /// Raised at most once, when the first navigation finishes on an item.
        /// </summary>
        public event SelectedFolderEventHandler FolderNavigationCompleteEvent;

        public static readonly DependencyProperty SelectedFolderProperty
                = DependencyProperty.Register("SelectedFolder",
                                              typeof(IDataFolder),
                                              typeof(FileOpenSaveDialog),
                                              new UIPropertyMetadata(null));

        public IDataFolder SelectedFolder
        {
            get { return (IDataFolder)GetValue(SelectedFolderProperty); }
            set { SetValue(SelectedFolderProperty, value); }
        }

        private bool _initialDirResolved = false;
        private DataServerListControl _BackboneListView;
        private BackboneConnection _RemoteServer;
        private string _InitialDirectory;
        private string _InitialDirectorySelectedFile;
        private BackboneServerIdentifier _RemoteServerIdentifier;
        private LocalBackboneServer _LocalBackboneServer;
        /// <summary>
        /// Set once the connection is ready. It stops RemoteServerConnected from running twice, and
        /// it decides whether a later InitialDirectory or list-control assignment can use the tree.
        /// </summary>
        private bool _RemoteServerConnected;
        private object[] _InitialDirectoryFolders;
        private System.Windows.Controls.TreeViewItem _FolderPathTreeItem;
        /// <summary>
        /// Cleared while a selection is processed and set again when it ends or when the first
        /// navigation completes.
        /// </summary>
        private bool _TreeInitialized;
        private TreeNavigator _TreeNavigator;

        public DataServerListControl BackboneListView
        {
            get { return _BackboneListView; }
            // Goes through AssignListView so that a list assigned after the connection is ready
            // still receives the tree.
            set { AssignListView ( value ); }
        }

        public BackboneConnection RemoteServer { get { return _RemoteServer; } }
        /// <summary>
        /// Navigates right away only when the connection is up and the path is non-empty; otherwise
        /// the stored value waits for RemoteServerConnected.
        /// </summary>
        public string InitialDirectory { set { _InitialDirectory = value; ResolveInitialDirectory (); } }
        public string InitialDirectorySelectedFile { set { _InitialDirectorySelectedFile = value; } }

        /// <summary>
        /// Connects during construction and adds the root once the connection is initialized, which
        /// may be before the control is shown.
        /// </summary>
        public DataServerTreeControl ( LocalBackboneServer localBackboneConnection, BackboneServerIdentifier remoteServerIdentity, string initialDirectory )
        {
            InitializeComponent ();
            // NaN means Auto in WPF, so the control takes its size from layout rather than a fixed
            // value.
            Width = double.NaN;
            Height = double.NaN;
            _LocalBackboneServer = localBackboneConnection;
            _RemoteServerIdentifier = remoteServerIdentity;
            _InitialDirectory = initialDirectory;
            // Hooked before any root exists, so the generator's first container pass for the root
            // is seen.
            BackboneTree.ItemContainerGenerator.StatusChanged += new EventHandler ( InitialRootTreeNodeEstablished );
            _TreeNavigator = new TreeNavigator ( BackboneTree );
            // Must be wired before InitializeBackbone, because an already initialized connection
            // starts navigation inside this constructor.
            _TreeNavigator.TreeNavigationComplete += new EventHandler ( _TreeNavigationComplete );
            InitializeBackbone ();
        }

        public void Shutdown ()
        {
            // A connection still initializing would otherwise fill and navigate the closed tree.
            if ( _RemoteServer != null )
            {
                _RemoteServer.Initialized -= _RemoteServer_Initialized;
            }
            if ( _TreeNavigator != null )
            {
                _TreeNavigator.Close ();
                _TreeNavigator.TreeNavigationComplete -= _TreeNavigationComplete;
                _TreeNavigator = null;
            }
            // Unlinks the list control so it stops working against a tree and connection that are
            // being torn down.
            if ( BackboneListView != null )
            {
                BackboneListView.RemoteTree = null;
                BackboneListView.RemoteServer = null;
            }
            if ( BackboneTree != null )
            {
                if ( BackboneTree.ItemContainerGenerator != null )
                {
                    BackboneTree.ItemContainerGenerator.StatusChanged -= InitialRootTreeNodeEstablished;
                }
                if ( BackboneTree.Items != null )
                {
                    // Removing the root drops every generated container beneath it.
                    BackboneTree.Items.Clear ();
                }
            }
        }

        private void _TreeNavigationComplete ( object sender, EventArgs e )
        {
            // Unhooked on the first completion, so later navigations, such as those started by the
            // InitialDirectory setter, raise no further FolderNavigationCompleteEvent.
            _TreeNavigator.TreeNavigationComplete -= _TreeNavigationComplete;
            if ( FolderNavigationCompleteEvent != null && _TreeNavigator.LastItem != null )
            {
                // The data context may not be a BackboneDataFolder, in which case the event still
                // fires with the item's text and a null folder.
                BackboneDataFolder finalFolder = _TreeNavigator.LastItem.DataContext as BackboneDataFolder;
                FolderNavigationCompleteEvent ( this, new SelectedFolderEventArgs ( _TreeNavigator.LastItem.ToString (), finalFolder ) );
            }
            _TreeInitialized = true;
        }

        private void ResolveInitialDirectory ()
        {
            if ( _RemoteServerConnected && !string.IsNullOrEmpty ( _InitialDirectory ) )
            {
                NavigateTree ( _InitialDirectory );
            }
        }

        private void InitializeBackbone ()
        {
            // If the connection is not yet initialized, the handler is hooked and
            // RemoteServerConnected runs when the Initialized event arrives; otherwise it is
            // called at once.
            _RemoteServer = _LocalBackboneServer.Connect ( _RemoteServerIdentifier );
            if ( !( _RemoteServer.IsInitialized ) )
            {
                _RemoteServer.Initialized += new EventHandler ( _RemoteServer_Initialized );
            }
            else
            {
                // With a ready connection the root is added and navigation begins synchronously,
                // still inside the constructor.
                RemoteServerConnected ();
            }
        }

        private void _RemoteServer_Initialized ( object sender, EventArgs e )
        {
            RemoteServerConnected ();
            // Unhooked after the first call; the _RemoteServerConnected flag would also turn a
            // repeat call into a no-op.
            _RemoteServer.Initialized -= new EventHandler ( _RemoteServer_Initialized );
        }

        private void RemoteServerConnected ()
        {
            if ( _RemoteServer != null && !( _RemoteServerConnected ) )
            {
                _RemoteServerConnected = true;
                if ( BackboneListView != null )
                {
                    // The tree goes to the list only after the root exists, so the list never sees
                    // an empty tree.
                    BackboneListView.RemoteTree = BackboneTree;
                    BackboneListView.RemoteServer = _RemoteServer;
                }
                // Adding the root starts container generation, which
                // InitialRootTreeNodeEstablished watches.
                BackboneTree.Items.Add ( _RemoteServer.Root );
                if ( string.IsNullOrEmpty ( _InitialDirectory ) )
                {
                    // An empty start path falls back to this fixed path, so navigation always has
                    // a target.
                    _InitialDirectory = "||Data";
                }
                NavigateTree ( _InitialDirectory );
            }
        }

        private void AssignListView ( DataServerListControl value )
        {
            _BackboneListView = value;
            if ( _BackboneListView != null )
            {
                // The connection is passed even before it is ready; the tree is passed only once
                // it is connected.
                _BackboneListView.RemoteServer = _RemoteServer;
                if ( _RemoteServerConnected )
                {
                    _BackboneListView.RemoteTree = BackboneTree;
                }
            }
        }

        private void BackboneItemExpanded ( object sender, RoutedEventArgs e )
        {
            System.Windows.Controls.TreeViewItem freshItem = sender as System.Windows.Controls.TreeViewItem;
            BackboneDataFolder selectedFolder = freshItem.DataContext as BackboneDataFolder;
            // Loads the expanded folder and its children from the server so their items can be
            // shown.
            _RemoteServer.SnapShotServerFolderAndChildren ( selectedFolder );
            // Expanded bubbles through the ancestor items. Marking it handled stops each ancestor
            // from snapshotting its own folder as well.
            e.Handled = true;
        }

        private void BackboneItemSelected ( object sender, RoutedEventArgs e )
        {
            System.Windows.Controls.TreeViewItem selectedItem = sender as System.Windows.Controls.TreeViewItem;
            BackboneDataFolder selectedFolder = selectedItem.DataContext as BackboneDataFolder;
            // Items whose data is not a folder are ignored, and the event is left unhandled.
            if ( selectedFolder == null )
            {
                return;
            }
            _RemoteServer.SnapShotServerFolderAndChildren ( selectedFolder );
            _TreeInitialized = false;
            if ( TreeFolderSelectionEvent != null )
            {
                TreeFolderSelectionEvent ( this, new SelectedFolderEventArgs ( selectedFolder.ToString (), selectedFolder ) );
            }
            SelectedFolder = selectedFolder;
            if ( BackboneListView != null )
            {
                // In an open-file list, the previous file choice is cleared so it does not carry
                // over into the newly listed folder.
                if ( BackboneListView.IsOpenFileDialog )
                {
                    BackboneListView.ClearSelectedItem ();
                }
                BackboneListView.BuildFolderItemsListView ( selectedFolder );
            }
            _TreeInitialized = true;
            // Selected bubbles up through the ancestor items. Without this, each ancestor's
            // handler would run in turn, and the root's folder would end up as SelectedFolder and
            // in the list.
            e.Handled = true;
        }

        private void NavigateTree ( string initialDirectory )
        {
            // Turns the path into the chain of items to expand. Because a chain must start at a
            // top-level container, the root is put first when missing; for example, [Data] becomes
            // [Root, Data]. The returned list must allow Insert.
            IList initialItemsToExpand = DataPathHelper.FindPathItems ( _RemoteServer, initialDirectory );
            if ( !( initialItemsToExpand.Contains ( _RemoteServer.Root ) ) )
            {
                initialItemsToExpand.Insert ( 0, _RemoteServer.Root );
            }
            _TreeNavigator.ExpandTree ( initialItemsToExpand );
        }

        private void InitialRootTreeNodeEstablished ( object sender, EventArgs e )
        {
            // StatusChanged fires for several generator states, and only ContainersGenerated
            // guarantees the root's container exists. The handler unhooks there so its work runs
            // once.
            if ( BackboneTree.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated )
            {
                BackboneTree.ItemContainerGenerator.StatusChanged -= new EventHandler ( InitialRootTreeNodeEstablished );
                if ( !( string.IsNullOrEmpty ( _InitialDirectory ) ) )
                {
                    NavigateTree ( _InitialDirectory );
                    return;
                }
                // With no start path, only the root is expanded, and only if its container has
                // been generated.
                if ( BackboneTree.Items.Contains ( _RemoteServer.Root ) )
                {
                    System.Windows.Controls.TreeViewItem item = BackboneTree.ItemContainerGenerator.ContainerFromItem ( _RemoteServer.Root ) as System.Windows.Controls.TreeViewItem;
                    if ( item != null )
                    {
                        item.IsExpanded = true;
                    }
                }
            }
        }
    } // Class

    /// <summary>
    /// Carries a list selection to listeners: the current item and folder text, the count, the
    /// items themselves, and whether a double-click produced it.
    /// </summary>
    public class SelectedItemsEventArgs : EventArgs
    {
        public string CurrentlySelectedItem;
        public string CurrentlySelectedFolder;
        public int SelectedCount;
        public IEnumerable SelectedItems;
        public bool DblClicked;

        public SelectedItemsEventArgs ( string currentlySelectedItem, string currentlySelectedFolder, int selectedCount, IEnumerable selectedItems, bool dblClicked )
        {
            CurrentlySelectedItem = currentlySelectedItem;
            CurrentlySelectedFolder = currentlySelectedFolder;
            SelectedCount = selectedCount;
            SelectedItems = selectedItems;
            DblClicked = dblClicked;
        }
    } // Class

    public class SelectedFolderEventArgs : EventArgs
    {
        /// <summary>
        /// The folder's ToString text, which this file passes alongside the folder object.
        /// </summary>
        public string SelectedFolder;
        public BackboneDataFolder DataFolder;

        public SelectedFolderEventArgs ( string selectedFolder, BackboneDataFolder dataFolder )
        {
            SelectedFolder = selectedFolder;
            DataFolder = dataFolder;
        }
    } // Class


    public class FilterItem
    {
        private string _FilterExtensions;
        private string _FilterName;

        public string FilterExtensions { get { return _FilterExtensions; } set { _FilterExtensions = value; } }
        public string FilterName { get { return _FilterName; } set { _FilterName = value; } }

        public FilterItem ( string filterString )
        {
            // Splits at the first bar, so "Images|*.bmp;*.png" gives the name "Images" and the
            // extensions "*.bmp;*.png", and any later bars stay in the extensions. Without a bar,
            // the name becomes a format hint and the extensions stay null; a null string throws
            // here.
            if ( filterString.Contains ( "|" ) )
            {
                _FilterName = filterString.Substring ( 0, filterString.IndexOf ( "|" ) );
                _FilterExtensions = filterString.Substring ( filterString.IndexOf ( "|" ) + 1 );
                return;
            }
            _FilterName = "Filter Error. Format is > Image Files (bmp, jpg, png)|*.bmp;*.jpg;*.png <";
        }

        public override string ToString ()
        {
            // Returns only the name, so a list or combo box bound to these items displays the
            // filter's title.
            return _FilterName;
        }
    } // Class    

}/* EOF - Namespace */
