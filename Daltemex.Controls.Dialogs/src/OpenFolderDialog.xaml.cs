/*
 * A WPF dialog that lets the user pick a folder from a tree of a backbone server connection. On
 * Loaded, LoadSetup builds a DataServerTreeControl from Server's local server and identifier,
 * starting at the already selected folder's path or else at InitialFolder, and hosts it in
 * _Border. Tree navigation and selection events both go through UpdateSelection, which stores the
 * folder pointer, refreshes the path combo box and enables OK through SelectionValidator or a
 * non-null check. Server and InitialFolder are read only when the window loads, so callers set
 * them before showing the dialog; with no Server the tree is never built. Paths committed from the
 * combo box or OK go through SetSelectPath, which keeps a most-recent list of at most 15 entries.
 */
using Daltemex.BackboneShared.Platform;
using Daltemex.Common;
using Daltemex.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Xml.Linq;

namespace Daltemex.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for OpenFolderDialog.xaml
    /// </summary>
    public partial class OpenFolderDialog : Window
    {
        /// <summary>
        /// Created only in LoadSetup, so it stays null until the window has loaded with a non-null
        /// Server.
        /// </summary>
        private DataServerTreeControl _DataServerTreeView;
        BackboneServerIdentifier _RemoteServerIdentity { get; set; }
        /// <summary>
        /// Item source of the path combo box, created in LoadSetup; UpdatePathInput and
        /// MakeSelectionMostRecent read and reorder it.
        /// </summary>
        ObservableCollection<String> _RecentPaths;
        /// <summary>
        /// Set by every SetSelectPath call with a non-empty path; put back into the combo box when
        /// it gets focus.
        /// </summary>
        string _RecentPathNavigated;
        /// <summary>
        /// Starting path for the tree, used only when no folder has been selected before the window
        /// loads.
        /// </summary>
        private string _InitialFolder;
        public string InitialFolder
        {
            get { return _InitialFolder; }
            set { _InitialFolder = value; }
        }

        private BackboneConnection _Server;
        public BackboneConnection Server
        {
            get { return _Server; }
            set { _Server = value; }
        }

        /// <summary>
        /// Written only by UpdateSelection from tree events; callers can read it but not set it.
        /// </summary>
        BackboneDataPointer _SelectedFolder;
        public BackboneDataPointer SelectedFolder
        {
            get
            {
                return _SelectedFolder;
            }
        }

        /// <summary>
        /// Gets the fully qualified path of the folder selected in the dialog.
        /// </summary>
        public string SelectedFolderPath
        {
            // Returns an empty string rather than null when nothing is selected, so callers can
            // use the result without a null check.
            get
            {
                if (_SelectedFolder == null)
                {
                    return string.Empty;
                }

                return _SelectedFolder.FullPath;
            }
        }
        /// <summary>
        /// Optional rule for which folders may be accepted; when null, any non-null selection
        /// enables OK.
        /// </summary>
        Predicate<BackboneDataPointer> _SelectionValidator;
        public Predicate<BackboneDataPointer> SelectionValidator
        {
            get { return _SelectionValidator; }
            // Re-evaluates OK at once, so a validator assigned after a selection still takes
            // effect; the validator gets null if nothing is selected yet.
            set
            {
                _SelectionValidator = value;
                if (value != null)
                {
                    _OKButton.IsEnabled = value(SelectedFolder);
                }
                else
                {
                    _OKButton.IsEnabled = SelectedFolder != null;
                }
            }
        }

        /// <summary>
        /// Runs once per Loaded event; it needs Server set, and it wires the tree events before
        /// hosting the tree so no early notification is missed.
        /// </summary>
        private void LoadSetup()
        {
            if (this.Server != null)
            {
                _RemoteServerIdentity = this.Server.ServerIdentifier;
                _RecentPaths = new ObservableCollection<string>();
                _PathInput.ItemsSource = _RecentPaths;
                string initFolder = _InitialFolder;
                // A folder already chosen wins over InitialFolder, so reopening the dialog starts
                // where the user left off.
                if (_SelectedFolder != null)
                {
                    initFolder = _SelectedFolder.FullPath;
                }
                _DataServerTreeView = new DataServerTreeControl(Server.LocalServer, _RemoteServerIdentity, initFolder);
                _DataServerTreeView.FolderNavigationCompleteEvent += new DataServerTreeControl.SelectedFolderEventHandler(_DataServerTreeView_FolderNavigationCompleteEvent);
                _DataServerTreeView.TreeFolderSelectionEvent += new DataServerTreeControl.SelectedFolderEventHandler(_DataServerTreeView_TreeFolderSelectionEvent);
                _Border.Child = _DataServerTreeView;
            }
        }

        /// <summary>
        /// Owner defaults to the application's main window unless this dialog is itself the main
        /// window, since a window cannot own itself.
        /// </summary>
        public OpenFolderDialog()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(OpenFolderDialog_Loaded);

            // Please do not change this and do not resurrect the need to pass in a parent when using this object
            //  This causes issues for more than just this consumer and also, this is the standard way
            //  for showing our dialogs.
            if (!object.Equals(Application.Current.MainWindow, this))
            {
                this.Owner = Application.Current.MainWindow;
            }

            // A missing or unreadable icon resource is ignored so the dialog still opens.
            try
            {
                Uri url = new Uri("pack://application:,,,/Studio.ico", UriKind.RelativeOrAbsolute);
                this.Icon = BitmapFrame.Create(url);
            }
            catch (Exception)
            {
            }
        }

        public OpenFolderDialog(Window parent)
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(OpenFolderDialog_Loaded);

            // Please do not change this and do not resurrect the need to pass in a parent when using this object 
            //  This causes issues for more than just this consumer and also, this is the standard way
            //  for showing our dialogs.
            if (!object.Equals(parent, this))
            {
                this.Owner = parent;
            }
        }

        /// <summary>
        /// Owner given as a native window handle, set through WindowInteropHelper because
        /// Window.Owner accepts only a WPF Window; this constructor and the Window one leave the
        /// icon unset.
        /// </summary>
        public OpenFolderDialog(IntPtr ownerWindowHandle)
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(OpenFolderDialog_Loaded);

            WindowInteropHelper interopHelper = new WindowInteropHelper(this);
            interopHelper.Owner = ownerWindowHandle;
        }

        public void SetMessage(string message)
        {
            // The message becomes the feedback element's DataContext, so how it shows depends on
            // that element's XAML binding.
            this._SelectionFeedback.DataContext = message;
        }

        void OpenFolderDialog_Loaded(object sender, EventArgs e)
        {
            this.LoadSetup();
        }

        void _DataServerTreeView_FolderNavigationCompleteEvent(object sender, SelectedFolderEventArgs e)
        {
            // Skips events that arrive before LoadSetup has assigned the tree.
            if (_DataServerTreeView != null)
            {
                this.UpdateSelection(e);
            }
        }

        string _LastSelectedFolder = string.Empty;
        void _DataServerTreeView_TreeFolderSelectionEvent(object sender, SelectedFolderEventArgs e)
        {
            // Records the raw path string of the last folder clicked in the tree.
            _LastSelectedFolder = e.SelectedFolder;
            this.UpdateSelection(e);
        }

        /// <summary>
        /// Ignores events with no DataFolder. The box first gets the event's path, then
        /// UpdatePathInput overwrites it with the pointer's FullPath, or clears it while the recent
        /// list is empty.
        /// </summary>
        void UpdateSelection(SelectedFolderEventArgs e)
        {
            if (e != null && e.DataFolder != null)
            {
                this._SelectedFolder = e.DataFolder.Pointer;
                _PathInput.Text = e.SelectedFolder; 
                UpdatePathInput();
                if (_SelectionValidator != null)
                {
                    _OKButton.IsEnabled = _SelectionValidator(_SelectedFolder); 
                }
                else
                {
                    _OKButton.IsEnabled = this.SelectedFolder != null;
                }
            }
        }

        /// <summary>
        /// Coerces null or non-string values to an empty string, so readers never see null.
        /// </summary>
        private static object CoerceSelectedStringProperty(DependencyObject d, object value)
        {
            string response = value as string;
            if (response == null)
                return string.Empty;
            return response;
        }

        static void SelectedStringPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Walks the tree depth-first, deselecting each TreeViewItem and recursing into its
        /// children; items with no generated container yield null and are skipped along with their
        /// subtrees.
        /// </summary>
        private static void ClearSelection(ItemsControl itemsControl)
        {
            foreach (object childItem in itemsControl.Items)
            {
                TreeViewItem item = itemsControl.ItemContainerGenerator.ContainerFromItem(childItem)
                    as TreeViewItem;
                if (item != null)
                {
                    item.IsSelected = false;
                    ClearSelection(item);
                }
            }
        }

        #region Element Event Handlers
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.RemoveMinMax(this);
        }

        void OKClick(object sender, RoutedEventArgs e)
        {
            // DialogResult is set before the path is recorded, so ShowDialog callers see true once
            // the window closes.
            this.DialogResult = true;
            SetSelectPath(_SelectedFolder.FullPath);
            this.Close();
        }
        #endregion

        static void SelectedFolderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // OK is enabled exactly when the new value is non-null.
            OpenFolderDialog dlg = d as OpenFolderDialog;

            // If no selected folder, disable ok button
            dlg._OKButton.IsEnabled = !(e.NewValue == null);
        }

        static void ServerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
        }

        void _TreeNavigationComplete(object sender, EventArgs e)
        {
        }

        void ResolveInitialDirectory()
        {
        }

        void NavigateTree(string initialDirectory)
        {
        }

        void InitialRootTreeNodeEstablished(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The box shows the selected pointer's full path only once at least one recent path
        /// exists; otherwise it is emptied.
        /// </summary>
        void UpdatePathInput()
        {
            if (_RecentPaths.Count > 0)
            {
                _PathInput.Text = _SelectedFolder.FullPath;
            }
            else
            {
                _PathInput.Text = string.Empty;
            }

        }
        void SetSelectPath(string newPath)
        {
            // Null or empty paths are ignored and leave _RecentPathNavigated unchanged.
            if (newPath == null || newPath.Length == 0)
            { return; }

            _RecentPathNavigated = newPath;
            // The test is on the combo box's current text, not on newPath, and needs a Server
            // before any lookup or recent-list update.
            if (_PathInput.Text.StartsWith("||") && Server != null)
            {
                BackboneDataPointer pointer = _Server.ResolvePointer(newPath);
                if (pointer != null)
                {
                    MakeSelectionMostRecent(newPath);
                }
                SetInitialDataServerDirectory(newPath);
                MakeSelectionMostRecent(newPath);
            }
        }

        void SetInitialDataServerDirectory(string initialDirectory)
        {
            BackboneServerIdentifier si = Server.LocalServer.ResolveAlias(initialDirectory);
        }

        /// <summary>
        /// Removes every copy of the path, inserts it at the front and trims from the end down to
        /// 15 entries. For example, [A, B, C] with B becomes [B, A, C]; a second call with the same
        /// path leaves the list unchanged.
        /// </summary>
        void MakeSelectionMostRecent(string newPath)
        {
            while (_RecentPaths.IndexOf(newPath) >= 0)
            {
                _RecentPaths.Remove(newPath);
            }
            _RecentPaths.Insert(0, newPath);
            while (_RecentPaths.Count > 15)
            {
                _RecentPaths.RemoveAt(_RecentPaths.Count - 1);
            }
            _PathInput.Text = newPath;
        }

        /// <summary>
        /// Puts the last committed path back when the box gets focus, replacing whatever text it
        /// held.
        /// </summary>
        private void _PathInput_GotFocus(object sender, RoutedEventArgs e)
        {
            // If we have put something in the path, causing a navigation to occur
            //  We will want to put the control into edit mode and have it constrain
            //  the selection to chose this item as the now path
            if (!string.IsNullOrEmpty(_RecentPathNavigated))
            {
                _PathInput.Text = _RecentPathNavigated;
            }
        }

        private void _PathInput_KeyDown(object sender, KeyEventArgs e)
        {
            string inputText = (sender as ComboBox).Text;
            // Return commits the typed text through the same path as closing the drop-down.
            if (e.Key == Key.Return)
            {
                SetSelectPath(_PathInput.Text);
            }

        }

        private void _PathInput_DropDownClosed(object sender, EventArgs e)
        {
            // Closing the drop-down commits whatever text the box then holds, whether chosen from
            // the list or typed.
            SetSelectPath(_PathInput.Text);
        }

        private void _PathInput_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
