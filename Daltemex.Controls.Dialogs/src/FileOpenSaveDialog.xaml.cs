/*
 * Runs a modal open or save dialog whose tabs browse either the local disk or a data server. Tabs
 * are built in Window_Loaded, not in the constructor, so filters, the initial folder and
 * multi-select that a caller sets after construction still reach them. Each tab raises
 * SelectionChanged and UserDoubleClicked; the dialog uses these to keep the select button's
 * enabled state and a most-recent path list current. On a confirmed close, PrepareSelectedInfo
 * copies the active tab's selection into the Selected* properties. The last folder, tab, view and
 * window size are kept in the local server's Private store under keys built from the dialog id or
 * title.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using DevComponents.WpfDock;
using DevComponents.WpfDock.Serialization;
using System.IO;
using System.Windows.Controls;
using System.ComponentModel.Design;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.TextFormatting;
using LogicNP.FileViewControl;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Daltemex.Common;
using Daltemex.Data;
using Daltemex.Module;
using Daltemex.Moxie.ImageResources;
using FileView = LogicNP.FileViewControl.FileView;
using Daltemex.Controls.Controls;
using Daltemex.Controls.Properties;
using Daltemex.Controls.FileOpenSaveDialog.FileSystemControl;

namespace Daltemex.Controls.Dialogs
{
    public partial class FileOpenSaveDialog : Window
    {
        /// <summary>
        /// Names the dialog's view styles; the other members are aliases that share these five
        /// values. AddFileSystemTab casts the value to ViewStyles by its number, so these numbers
        /// must keep matching that enum's order.
        /// </summary>
        public enum FileViews
        {
            /// <summary>
            /// Value 0; the first five members take 0 to 4 in order.
            /// </summary>
            LargeIcon,
            Details,
            SmallIcon,
            List,
            Thumbnails,
            // The file-system tab's name for the list view.
            ListView = List,
            // 058's item dialog's name for the plain list.
            Simple = List,
            // The Playlist Builder's (065) names of the detail view and of the picture view it opens playlists in.
            DetailsView = Details,
            Display = Thumbnails,
            // The script dialogs' (043) names of the small and large icon views.
            Small = SmallIcon,
            Normal = LargeIcon,
            // The player views' (067) name of the file list's detail view.
            FileView = Details,
            // The layout designer's (044) names: layout previews as thumbnails, the content and the data server and
            // disk lists as details.
            Previews = Thumbnails,
            Content = Details,
            BackboneAndFileSystem = Details,
            // The script editor's (046) name of the item list's detail view.
            Item = Details,
            // The player and script managers' (040, 055) names of the same view in their default views' dialog.
            Files = Details,
            TreeOnly = Details,
            // The Map Builder's (017) name of the view its map and image dialogs open in.
            SpecifyLocation = Details
        }

        #region [Fields]

        /// <summary>
        /// The panel of the tab last reported by MoxieTabActivatedEvent; selection events from
        /// other tabs are ignored.
        /// </summary>
        private FileOpenSaveTabPanel _ActivePanel;
        private bool _AllowMultiSelect;
        private string _DialogTitle;
        /// <summary>
        /// Every filter added so far, kept so that tabs built later in RestoreLastUsedPathsAndTab
        /// get them through AddFiltersToTabs.
        /// </summary>
        private List<string> _Filters;
        private bool _IsOpenDialog;
        private Predicate<string> _IsSelectionValidFilter;
        private Predicate<bool> _IsViewButtonVisibleFilter;
        private LocalBackboneServer _LocalServer;
        private AddInBase _moduleRef;
        private MoxieTabControl _MoxieTabControl;
        /// <summary>
        /// Set when the constructor gets no server connection; this stops
        /// RestoreLastUsedPathsAndTab from adding a data server tab.
        /// </summary>
        private bool _OnlyShowLocalFileSystem;
        private bool _OriginalPathsRestored;
        /// <summary>
        /// The last path navigated to; _PathInput_GotFocus puts it back into the path box.
        /// </summary>
        private string _RecentPathNavigated;
        /// <summary>
        /// Items source of the path box, newest first and capped at 15 entries by
        /// MakeSelectionMostRecent.
        /// </summary>
        private ObservableCollection<string> _RecentPaths;
        private BackboneConnection _SelectedBackboneConnection;
        private BackboneDataFolder _SelectedBackboneDataFolder;
        private bool _SelectedIsFromBackbone;
        private string _SelectedItemFolder;
        private string _SelectedItemFullName;
        private string _SelectedItemName;
        private bool _ShowLocalFileSystem;
        /// <summary>
        /// Set by Enter in the path box; if Ok_Click follows while it is set, that click only
        /// clears it and the dialog stays open.
        /// </summary>
        private bool _NavigatingToFolder;

        #endregion

        #region [Properties]

        public bool AllowMultiSelect
        {
            get { return _AllowMultiSelect; }
            // Pushes the value to the tabs that exist now; RestoreLastUsedPathsAndTab assigns it
            // again so tabs made later get it too.
            set
            {
                _AllowMultiSelect = value;
                foreach (DockWindow dw in _MoxieTabControl.TabWindowGroup.Items)
                    if (dw.Content is FileOpenSaveTabPanel)
                    {
                        FileOpenSaveTabPanel fosp = dw.Content as FileOpenSaveTabPanel;
                        fosp.AllowMultiSelect = value;
                    }
            }
        }

        public string DefaultDirectory
        {
            // Only seeds the stored path when none is saved yet, so a folder the user last chose
            // takes priority over this value.
            set { SetDefaultDirectory(value); }
        }

        public string DefaultExtension { get; set; }

        public string DialogButtonText
        {
            set { _btnSelect.Content = value; }
        }

        [Obsolete("This is redundant. Just use Title.")]
        public string DialogTitle
        {
            set { Title = value; }
        }

        public FileViews FileView { get; set; }

        public string InitialDirectory
        {
            get { return _InitialDirectory; }
            // Also seeds the stored path; RestoreLastUsedPathsAndTab then uses this value in place
            // of the saved path of the same kind, data server or disk.
            set
            {
                _InitialDirectory = value;
                SetDefaultDirectory(value);
            }
        }

        public string InitialDirectorySelectedItemName
        {
            // Returns the active tab's current file name rather than the value that was set.
            get { return GetSelectedFileName(); }
            set
            {
                // A null value is stored as empty so RestoreLastUsedPathsAndTab can pass it to new
                // tabs.
                if (string.IsNullOrEmpty(value))
                    _InitialDirectorySelectedItemName = string.Empty;
                else
                    _InitialDirectorySelectedItemName = value;
                // Reaches only tabs that already exist, and only the first disk tab and the first
                // data server tab; tabs made later get the name from RestoreLastUsedPathsAndTab.
                if (!string.IsNullOrEmpty(value))
                {
                    SetInitialSelectedFileItem(_InitialDirectorySelectedItemName);
                    SetInitialDataServerSelectedItem(_InitialDirectorySelectedItemName);
                }
            }
        }

        public Predicate<string> IsSelectionValidFilter
        {
            get { return _IsSelectionValidFilter; }
            set
            {
                _IsSelectionValidFilter = value;

                // With a predicate, the button also needs a connected data server. For example, a
                // predicate that returns true still leaves the button disabled when _LocalServer
                // is null.
                if (value != null)
                {
                    _btnSelect.IsEnabled = value(SelectedItemFullName) && _LocalServer != null && _LocalServer.IsDataServerConnected;
                }
                else
                {
                    _btnSelect.IsEnabled = !string.IsNullOrEmpty(SelectedItemFullName) && _LocalServer != null && _LocalServer.IsDataServerConnected;
                }
            }
        }

        // ReSharper disable once MemberCanBeMadeStatic.Global
        public string LastDataServerPathId
        {
            // Key in the Private store, e.g. id "Export" gives "Export LastDataServerPath"; with
            // an empty id the title is used instead, so dialogs with no id and the same title
            // share the saved value.
            get
            {
                if (!string.IsNullOrEmpty(_DialogId))
                    return string.Format("{0} LastDataServerPath", _DialogId);
                return string.Format("{0} LastDataServerPath", _DialogTitle);
            }
        }

        // ReSharper disable once MemberCanBeMadeStatic.Global
        public string LastFileSystemPathId
        {
            get
            {
                if (!string.IsNullOrEmpty(_DialogId))
                    return string.Format("{0} LastFileSystemPath", _DialogId);
                return string.Format("{0} LastFileSystemPath", _DialogTitle);
            }
        }

        // ReSharper disable once MemberCanBeMadeStatic.Global
        public string LastOpenTabId
        {
            get
            {
                if (!string.IsNullOrEmpty(_DialogId))
                    return string.Format("{0} LastOpenTab", _DialogId);
                return string.Format("{0} LastOpenTab", _DialogTitle);
            }
        }

        // ReSharper disable once MemberCanBeMadeStatic.Global
        public string LastFileViewId
        {
            get
            {
                if (!string.IsNullOrEmpty(_DialogId))
                    return string.Format("{0} LastFileView", _DialogId);
                return string.Format("{0} LastFileView", _DialogTitle);
            }
        }

        public LocalBackboneServer LocalServer
        {
            get { return _LocalServer; }
            set { _LocalServer = value; }
        }

        public AddInBase ModuleReference
        {
            get { return _moduleRef; }
            set
            {
                // Shows the find button; FindButtonEnabledCheck enables it only while a data
                // server tab is active.
                _moduleRef = value;
                _btnFind.Visibility = Visibility.Visible;
                FindButtonEnabledCheck();
            }
        }

        public BackboneConnection SelectedBackboneConnection
        {
            get { return _SelectedBackboneConnection; }
        }

        public BackboneDataFolder SelectedBackboneDataFolder
        {
            get { return _SelectedBackboneDataFolder; }
        }

        public bool SelectedIsFromBackbone
        {
            get { return _SelectedIsFromBackbone; }
        }

        public string SelectedItemFolder
        {
            get { return _SelectedItemFolder; }
            set { _SelectedItemFolder = value; }
        }

        public string SelectedItemFullName
        {
            get
            {
                return _SelectedItemFullName;
            }
            set { _SelectedItemFullName = value; }
        }

        public string SelectedItemName
        {
            get { return _SelectedItemName; }
            set { _SelectedItemName = value; }
        }

        public List<string> SelectedItems
        {
            get { return _SelectedItems; }
        }

        private string _DialogHeightId = "Dialog Height";
        private string _DialogId = string.Empty;
        private string _DialogWidthId = "Dialog Width";
        private bool _FirstTime = true;
        private string _InitialDirectory = string.Empty;
        private string _InitialDirectorySelectedItemName = string.Empty;
        private List<string> _SelectedItems = new List<string>();
        public bool UserFoundItem { get; set; }
        #endregion

        #region [Constructors]
        public FileOpenSaveDialog(string dialogId, string dialogTitle, string selectButtonCaption, bool showLocalFileSystem,
            bool isOpenDialog, LocalBackboneServer localBackboneConnection, FileViews defaultView = FileViews.Details)
        {
            // The wait cursor is reset in finally, so it is restored even if InitializeComponent
            // throws.
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            try
            {
                InitializeComponent();

                // Without a main window the dialog gets no owner or icon and is not centred on an
                // owner.
                if (Application.Current.MainWindow != null)
                {
                    Owner = Application.Current.MainWindow;
                    WindowStartupLocation = WindowStartupLocation.CenterOwner;

                    try
                    {
                        // A failed icon load is swallowed and the dialog still opens.
                        Uri iconUri = new Uri("pack://application:,,,/Studio.ico", UriKind.RelativeOrAbsolute);
                        Icon = BitmapFrame.Create(iconUri);
                    }
                    catch (Exception)
                    {
                        // Not the end of the world if we can't load ICON
                    }
                }

                _LocalServer = localBackboneConnection;
                _IsOpenDialog = isOpenDialog;
                _DialogTitle = dialogTitle;
                _DialogId = dialogId;

                FileView = defaultView;

                Title = _DialogTitle;
                _btnSelect.Content = selectButtonCaption;

                _RecentPaths = new ObservableCollection<string>();
                _ShowLocalFileSystem = showLocalFileSystem;

                // With no connection the dialog can only show the local disk.
                if (localBackboneConnection == null) _OnlyShowLocalFileSystem = true;

                _PathInput.ItemsSource = _RecentPaths;

                // Tabs are not created here; Window_Loaded builds them through
                // RestoreLastUsedPathsAndTab.
                _MoxieTabControl = new MoxieTabControl(_MainDock);
                _MoxieTabControl.MoxieTabActivatedEvent += _MoxieTabControl_MoxieTabActivatedEvent;

                // set last used width and height values, or for first time opening default values.
                Width = GetLocalServerDouble(_DialogWidthId, Width);
                // The first time, GetLocalServerDouble stores the size set in XAML and returns it,
                // so later opens reuse the last saved size.
                Height = GetLocalServerDouble(_DialogHeightId, Height);
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        #endregion

        #region [Public Methods]

        /// <summary>
        /// Filter text is "description|patterns", the split that the tabs' AddFileFilter receives.
        /// </summary>
        public void AddAllFilesFilter()
        {
            AddFileFilter(Properties.Resources.MoxieCommon_AllFiles + " (*.*)|*.*");
        }

        public DockWindow AddBackboneTab(BackboneServerIdentifier serverIdentifier, string initialFolder, string initialSelectedItem, bool insert)
        {
            // Returns null for an empty identifier, and also when TabExists finds a data server
            // tab whose header equals the identifier's text; in that case the existing tab is
            // activated.
            if (serverIdentifier.IsEmpty) return null;

            if (!TabExists(serverIdentifier.ToString()))
            {
                DockWindow dw = _MoxieTabControl.NewMoxieDockWindow();
                DataServerBrowserTab fs = new DataServerBrowserTab(_LocalServer, serverIdentifier, initialFolder);
                fs.VerticalAlignment = VerticalAlignment.Stretch;
                fs.HorizontalAlignment = HorizontalAlignment.Stretch;

                if (!string.IsNullOrEmpty(initialSelectedItem)) fs.InitialDirectorySelectedFile = initialSelectedItem;

                fs.UserDoubleClicked += UserDoubleClicked;
                fs.SelectionChanged += fs_SelectionChanged;
                fs.IsOpenDialog = _IsOpenDialog;
                dw.Image = ImageDpiHelper.GetImageResourse("common/ModuleImages/DataManager_Small");
                dw.Header = Properties.Resources.DataServer;
                dw.Content = fs;

                // insert is passed negated; AddFileSystemTab always passes true here.
                _MoxieTabControl.AddMoxieTab(dw, !insert, true);

                return dw;
            }
            return null;
        }

        public void AddFileFilter(string filterDescription)
        {
            if (_Filters == null)
                _Filters = new List<string>();

            // Filters added before the tabs exist are only recorded here; AddFiltersToTabs applies
            // them once the tabs are built.
            _Filters.Add(filterDescription);

            foreach (DockWindow dw in _MoxieTabControl.TabWindowGroup.Items)
                if (dw.Content is FileOpenSaveTabPanel)
                {
                    FileOpenSaveTabPanel fosp = dw.Content as FileOpenSaveTabPanel;
                    fosp.AddFileFilter(filterDescription);
                }
        }

        public void AddMediaFilters()
        {
            // Adds five filters in this order, starting with one that covers every media type.
            AddFileFilter(Properties.Resources.MoxieCommon_AllMediaFiles + @"|*.bmp; *.jpg; *.jpeg; *.gif; *.png; *.ico; *.jpeg; *.hdp; *.tif; *.avi; *.mpg; *.mpa; *.mpeg; *.mov; *.mp4; *.m1v; *.wav; *.mp3; *.aif; *.aiff; *.aifc; *.au; *.ivf; *.mid; *.midi; *.mpe; *.mp3; *.mp2; *.wav; *.wm; *.wmv; *.asf; *.wma");
            AddFileFilter(Properties.Resources.MoxieCommon_MovieFiles + @" (avi, ivf, m1v, mkv, h264, mov, mp4, mpa, mpe, mpeg, mpg)|*.avi; *.mov; *.mkv; *.h264; *.mp4; *.mpg; *.mpa; *.mpeg; *.m1v; *.mpe; *.ivf");
            AddFileFilter(Properties.Resources.MoxieCommon_Audio + @" (wav, mp3, aif, aiff, aifc, au, mid, midi, mp2, wma)|*.wav; *.mp3; *.aif; *.aiff; *.aifc; *.au; *.mid; *.mp2; *.wma");
            AddFileFilter(Properties.Resources.MoxieCommon_WindowsMedia + @" (wmv, asf, wm, wma)|*.wmv; *.asf; *.wm; *.wma");
            AddFileFilter(Properties.Resources.MoxieCommon_Images + @" (bmp, jpg, jpeg, gif, png, ico, hdp, tif)|*.bmp; *.jpg; *.jpeg; *.gif; *.png; *.ico; *.hdp; *.tif");
        }

        public void AddpdfFilter()
        {
            AddFileFilter(Properties.Resources.MoxieCommon_PDFFiles + "|*.pdf");
        }

        public static string AllMediaExtensions()
        {
            // Unlike the filter patterns, extensions here carry a leading dot and no star, and are
            // separated by semicolons with no spaces.
            return ".bmp;.jpg;.jpeg;.gif;.png;.ico;.jpeg;.hdp;.tif;.avi;.mpg;.mpa;.mpeg;.mov;.mp4;.m1v;.wav;.mp3;.aif;.aiff;.aifc;.au;.ivf;.mid;.midi;.mpe;.mp3;.mp2;.wav;.wm;.wmv;.asf;.wma;.h264;.avi;.mkv;.mov;.mp4;.mpg;.mpa;.mpeg;.m1v;.mpe;.ivf;.wav;.mp3;.aif;.aiff;.aifc;.au;.mid;.mp2;.wma;.wmv;.asf;.wm;.wma";
        }

        public static void CanNotSaveToDataServer(bool isSqlConnected)
        {
            string message = Properties.Resources.UnableToSaveDataServer + Environment.NewLine +
                           Properties.Resources.SaveLocally;
            // The caption depends on the flag: true shows NotConnectedToDataServer, false shows
            // NotConnectedToSqlServer. The two methods below use the same rule.
            MessageBox.Show(
                Application.Current.MainWindow,
                message, isSqlConnected ? Properties.Resources.NotConnectedToDataServer : Properties.Resources.NotConnectedToSqlServer,
                MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public static void DataServerFuctionalityLimited(bool isSqlConnected)
        {
            string message = Properties.Resources.CanNotCompleteDataServerCommand;
            MessageBox.Show(Application.Current.MainWindow, message,
                isSqlConnected ? Properties.Resources.NotConnectedToDataServer : Properties.Resources.NotConnectedToSqlServer,
                MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public static void DataServerIsDisconnectedWarning(bool isSqlConnected)
        {
            string message = Properties.Resources.UnableToSaveDataServer + Environment.NewLine +
                            Properties.Resources.SaveWhenConnectionRestored;
            MessageBox.Show(Application.Current.MainWindow,
                message,
                isSqlConnected ? Properties.Resources.NotConnectedToDataServer : Properties.Resources.NotConnectedToSqlServer, MessageBoxButton.OK,
                MessageBoxImage.Warning);
        }

        public static BitmapImage GetImageFromLocalResource(string ImgFileName)
        {
            // The first comma-separated part of an assembly's full name is its simple name. It is
            // used to build a relative "/Name;Component/file" resource URI.
            string[] strArray = Assembly.GetExecutingAssembly().FullName.Split(',');
            if (strArray.Length != 0)
            {
                return (new System.Windows.Media.Imaging.BitmapImage(new Uri(string.Format("/{0};Component/{1}",
                    strArray[0], ImgFileName), UriKind.Relative)));
            }
            return null;
        }

        public static string GetModuleName()
        {
            // Returns the simple name of the process's entry assembly, the text before the first
            // comma.
            string[] entryArray = Assembly.GetEntryAssembly().FullName.Split(',');
            return entryArray[0];
        }

        public void LogAction(string text)
        {
        }

        public void SetDefaultDirectory(string path)
        {
            // Does nothing without a server or with an empty path, so the value is not remembered
            // for later opens.
            if (_LocalServer == null || string.IsNullOrEmpty(path)) return;

            // A data server locator seeds the data server path and marks tab "0" as last open. Any
            // other path seeds the disk path, tab "1" and the current view name.
            if (LocatorTokenizer.IsLocator(path))
            {
                if (string.IsNullOrEmpty(GetBackboneValue(LastDataServerPathId)))
                {
                    SetupBackboneDataItem(LastDataServerPathId, path);
                    SetupBackboneDataItem(LastOpenTabId, "0");
                }
            }
            else
            {
                if (string.IsNullOrEmpty(GetBackboneValue(LastFileSystemPathId)))
                {
                    SetupBackboneDataItem(LastFileSystemPathId, path);
                    SetupBackboneDataItem(LastOpenTabId, "1");
                    // ReSharper disable once ExceptionNotDocumented
                    SetupBackboneDataItem(LastFileViewId, FileView.ToString());
                }
            }
        }

        #endregion

        #region [Protected Methods]

        protected override void OnClosed(EventArgs e)
        {
            // Unhooks and closes every tab panel before the base close runs.
            ShutDownOpenTabs();

            base.OnClosed(e);
        }

        #endregion

        #region [Private Methods]

        private DockWindow AddFileSystemTab(string initialPath, string initialSelectedItem)
        {
            DockWindow dw = _MoxieTabControl.NewMoxieDockWindow();
            // The view button is enabled both before and after the tab is added.
            _MoxieTabControl.EnableImageViewButton();
            FileSystemBrowserTab fsb = new FileSystemBrowserTab();

            fsb.VerticalAlignment = VerticalAlignment.Stretch;
            fsb.HorizontalAlignment = HorizontalAlignment.Stretch;
            fsb.UserDoubleClicked += UserDoubleClicked;
            fsb.SelectionChanged += fs_SelectionChanged;
            // Settings go in before the tab is shown, so it opens at the given folder and item in
            // the dialog's view.
            fsb.DefaultView = FileView;
            fsb.IsOpenDialog = _IsOpenDialog;

            fsb.InitialDirectory = initialPath;
            fsb.InitialDirectorySelectedItem = initialSelectedItem;

            dw.Image = ImageDpiHelper.GetImageResourse("Common/Tree/FolderOpen_Small");
            dw.Header = Properties.Resources.LocalComputer;
            dw.Content = fsb;

            _MoxieTabControl.AddMoxieTab(dw, true, true);
            _MoxieTabControl.EnableImageViewButton();
            // The cast goes by number, e.g. Details (1) becomes the ViewStyles member numbered 1.
            _MoxieTabControl.FileView = (ViewStyles)FileView;
            _MoxieTabControl.OnViewChangeClicked += _MoxieTabControl_OnViewChangeClicked;

            return dw;
        }

        private void _MoxieTabControl_OnViewChangeClicked(object sender, EventArgs e)
        {
            // A view change only affects the active disk tab; data server tabs ignore it.
            FileSystemBrowserTab fosp = _ActivePanel as FileSystemBrowserTab;
            if (fosp != null)
                fosp.SetView(_MoxieTabControl.FileView);
        }

        private void AddFiltersToTabs()
        {
            // add preset filters
            if (_Filters != null)
                foreach (string filter in _Filters)
                {
                    foreach (DockWindow dw in _MoxieTabControl.TabWindowGroup.Items)
                        if (dw.Content is FileOpenSaveTabPanel)
                        {
                            (dw.Content as FileOpenSaveTabPanel).AddFileFilter(filter);
                        }
                }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void CheckForValidSelection(FileOpenSaveTabPanel currentPanel)
        {
            // Priority order: a caller's predicate decides first. Otherwise an open dialog needs
            // an existing selection and a save dialog needs a valid file name.
            Predicate<string> isValidPredicate = _IsSelectionValidFilter;
            if (isValidPredicate != null)
            {
                // The predicate gets SelectedItemFullName as last stored. PrepareSelectedInfo or
                // Find_Click refresh that value, not the panel's live selection.
                _btnSelect.IsEnabled = isValidPredicate(SelectedItemFullName);
            }
            else if (_IsOpenDialog)
            {
                _btnSelect.IsEnabled = currentPanel.SelectionExists;
            }
            else
            {
                _btnSelect.IsEnabled = currentPanel.IsFilenameValid;
            }
        }

        private void UpdateViewButtonVisibility(FileOpenSaveTabPanel currentPanel)
        {
            if (_MoxieTabControl == null) return;

            // The view button is kept only for open dialogs on a disk tab.
            if (_IsOpenDialog)
            {
                if (currentPanel is FileSystemBrowserTab)
                    _MoxieTabControl.EnableImageViewButton();
                else
                    _MoxieTabControl.DisableImageViewButton();
            }
            else
                _MoxieTabControl.DisableImageViewButton();
        }

        private void CloseDialog()
        {
            // Takes the active tab's selection before the checks below read it.
            PrepareSelectedInfo();
            bool proceed;

            FileOpenSaveTabPanel dockWindowPanel = _MoxieTabControl.SelectedDockWindow.Content as FileOpenSaveTabPanel;
            if (dockWindowPanel == null)
                return;

            bool selectionExists = dockWindowPanel.SelectionExists;

            // An open dialog closes only with an existing selection.
            if (_IsOpenDialog)
                proceed = selectionExists;
            else
            {
                // In a save dialog, an existing file triggers a yes or no overwrite prompt; a new
                // name must pass the panel's file name check.
                if (selectionExists)
                {
                    System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(
                        Properties.Resources.DoYouWantToOverwriteThisFile,
                        Properties.Resources.FileAlreadyExists,
                        System.Windows.Forms.MessageBoxButtons.YesNo,
                        System.Windows.Forms.MessageBoxIcon.Question);
                    proceed = result == System.Windows.Forms.DialogResult.Yes;
                }
                else
                {
                    proceed = dockWindowPanel.IsFilenameValid;
                }

                if (proceed == false)
                    return;

                // The selection is read again after the prompt, before the folder check and the
                // saved paths use it.
                PrepareSelectedInfo();

                // Saving to a data server folder also needs add-folder and add-item rights there.
                if (dockWindowPanel is DataServerBrowserTab)
                    proceed = NotARestrictedFolder(SelectedBackboneDataFolder);
            }

            if (proceed)
            {
                // DialogResult is set before the paths are saved and before Close, so the caller
                // sees true.
                DialogResult = true;

                SaveLastUsedPathsAndTabSettings();

                Close();
            }
        }

        private void DockWindowActivated(object sender, RoutedEventArgs e)
        {
            LogAction(GetDockWindowFileName(_MainDock.ActiveDockWindow) + " Activated");

            DockWindow dw = e.OriginalSource as DockWindow;

            ShowDialogTitle(dw);

            // The path box shows the tab's folder only once the recent list has an entry; until
            // then it stays empty.
            if (_RecentPaths.Count > 0)
                _PathInput.Text = (dw.Content as FileOpenSaveTabPanel).CurrentSelectedFolder;
            else
                _PathInput.Text = string.Empty;

            _MoxieTabControl.TabWindowGroup.SelectedItem = dw;
        }

        private void DockWindowClosed(object sender, RoutedEventArgs e)
        {
            DockWindow dw = e.OriginalSource as DockWindow;
            // Removes the closed window from the tab group so later loops over Items no longer see
            // it.
            if (dw != null) _MoxieTabControl.TabWindowGroup.Items.Remove(dw);
            LogAction(GetDockWindowFileName(dw) + " Closed");
        }

        private void DockWindowClosing(object sender, CancelSourceRoutedEventArgs e)
        {
            // Closing is cancelled when only one tab is left, so the dialog always keeps a tab.
            if (_MoxieTabControl.TabWindowGroup.Items.Count != 1)
            {
                DockWindow dw = e.OriginalSource as DockWindow;
                LogAction(GetDockWindowFileName(dw) + " Closing");
            }
            else
                e.Cancel = true;
        }

        private void DockWindowDeactivated(object sender, RoutedEventArgs e)
        {
            DockWindow dw = e.OriginalSource as DockWindow;
            // The window that just lost activation is given focus.
            dw.Focus();
            LogAction(GetDockWindowFileName(dw) + " was Deactivated");
        }

        private void FindButtonEnabledCheck()
        {
            // Find needs both a module reference and an active data server tab.
            _btnFind.IsEnabled = _moduleRef != null && _ActivePanel is DataServerBrowserTab;
        }

        private void Find_Click(object sender, RoutedEventArgs e)
        {
            // Takes the connection of the active data server tab; the find button is enabled only
            // while such a tab is active.
            _SelectedBackboneConnection = GetSelectedBackboneConnection();
            BackboneDataPointer pointer = _SelectedBackboneConnection.ResolvePointer("||Data");
            if (pointer != null && pointer.IsValid)
            {
                _SelectedBackboneDataFolder = _SelectedBackboneConnection.GetFolder(pointer);
                _SelectedIsFromBackbone = true;

                ItemFindDialog find = new ItemFindDialog(_SelectedBackboneConnection, _moduleRef, _SelectedBackboneDataFolder, null, string.Empty, true);
                find.Owner = Application.Current.MainWindow;

                // The dialog is hidden while the find dialog runs modally over the main window.
                this.Opacity = 0;
                this.Visibility = Visibility.Hidden;

                // add any preset filters
                if (_Filters != null)
                    foreach (string filter in _Filters)
                        find.AddNewFileFilter(filter);

                // The selection is cleared first, so a cancelled or empty find leaves the
                // Selected* properties empty.
                SelectedItemFolder = string.Empty;
                SelectedItemFullName = string.Empty;
                SelectedItemName = string.Empty;
                _SelectedItems.Clear();

                if (find.ShowDialog() == true)
                {
                    if (!string.IsNullOrEmpty(find.SelectedItemName))
                    {
                        SelectedItemFolder = find.SelectedItemFolder;
                        SelectedItemFullName = find.SelectedItemFullpath;
                        SelectedItemName = find.SelectedItemName;
                        // A found item becomes the single entry in SelectedItems, and
                        // UserFoundItem marks that it came from the search.
                        _SelectedItems.Add(SelectedItemFullName);
                        UserFoundItem = true;
                    }
                }
            }
        }

        private void FolderSelectionChanged(FileOpenSaveTabPanel currentPanel)
        {
            if (currentPanel == null) return;

            // Only the active panel's events count. A new folder goes to the recent list only when
            // it differs from the path box text, compared case-insensitively; for example
            // "C:\Data" against "c:\data" changes nothing.
            if (currentPanel == _ActivePanel && string.Compare(_PathInput.Text, currentPanel.CurrentSelectedFolder, true) != 0)
            {
                _RecentPathNavigated = currentPanel.CurrentSelectedFolder;
                MakeSelectionMostRecent(_RecentPathNavigated);
            }

            if (currentPanel == _ActivePanel)
                CheckForValidSelection(currentPanel);
        }

        private void fs_SelectionChanged(object sender, EventArgs e)
        {
            FolderSelectionChanged(sender as FileOpenSaveTabPanel);
        }

        private string GetBackboneValue(string id)
        {
            if (_LocalServer != null)
            {
                // Returns the stored string, or empty when there is no server or no item with that
                // id. The cast throws if the item holds a value that is not a string.
                BackboneDataItem item = _LocalServer.Private.FindItem(id);
                if (item != null)
                {
                    // ReSharper disable once ExceptionNotDocumented
                    return (string)_LocalServer.Private.FindItem(id).Value;
                }
            }
            return string.Empty;
        }

        private string GetDockWindowFileName(DockWindow dw)
        {
            if (dw != null)
                return dw.Description;
            else
                return null;
        }

        private double GetLocalServerDouble(string id, double defaultValue)
        {
            if (_LocalServer == null)
                return defaultValue;

            // A missing item is created with the default, so the default is both returned and
            // saved; an existing one returns its stored double.
            BackboneDataItem item = _LocalServer.Private.FindItem(id);
            if (item == null)
                _LocalServer.AddItem(_LocalServer.Private, new BackboneDataItem(id, defaultValue, BackboneDataType.DoubleDataType));
            else
                // ReSharper disable once ExceptionNotDocumented
                return (double)_LocalServer.Private.FindItem(id).Value;
            return defaultValue;
        }

        private BackboneConnection GetSelectedBackboneConnection()
        {
            // Returns null unless the active tab is a data server tab; the two getters below
            // follow the same rule.
            BackboneConnection connection = null;

            if (_MoxieTabControl.SelectedDockWindow != null &&
                _MoxieTabControl.SelectedDockWindow.Content is DataServerBrowserTab)
            {
                connection = (_MoxieTabControl.SelectedDockWindow.Content as DataServerBrowserTab).GetSelectedBackboneConnection();
            }
            return connection;
        }

        private BackboneDataFolder GetSelectedBackboneDataFolder()
        {
            BackboneDataFolder result = null;

            if (_MoxieTabControl.SelectedDockWindow != null &&
                _MoxieTabControl.SelectedDockWindow.Content is DataServerBrowserTab)
            {
                result = (_MoxieTabControl.SelectedDockWindow.Content as DataServerBrowserTab).SelectedDataFolder;
            }
            return result;
        }

        private BackboneDataItem GetSelectedBackboneDataItem()
        {
            BackboneDataItem result = null;

            if (_MoxieTabControl.SelectedDockWindow != null &&
                _MoxieTabControl.SelectedDockWindow.Content is DataServerBrowserTab)
            {
                result = (_MoxieTabControl.SelectedDockWindow.Content as DataServerBrowserTab).SelectedDataItem;
            }
            return result;
        }

        private string GetSelectedFileName()
        {
            if (_MoxieTabControl.SelectedDockWindow != null && _MoxieTabControl.SelectedDockWindow.Content is FileOpenSaveTabPanel)
            {
                // For disk names with no dot, DefaultExtension is added after a dot. For example,
                // "report" with "csv" gives "report.csv"; a name that already has a dot is left as
                // it is.
                if (!string.IsNullOrEmpty(DefaultExtension) && !SelectedIsFromBackbone)
                {
                    string result = (_MoxieTabControl.SelectedDockWindow.Content as FileOpenSaveTabPanel).CurrentSelectedFileName;
                    if (result.IndexOf(".") < 0)
                        result = string.Format("{0}.{1}", result, DefaultExtension);

                    return result;
                }

                return (_MoxieTabControl.SelectedDockWindow.Content as FileOpenSaveTabPanel).CurrentSelectedFileName;
            }

            return string.Empty;
        }

        private string GetSelectedFolderName()
        {
            if (_MoxieTabControl.SelectedDockWindow != null && _MoxieTabControl.SelectedDockWindow.Content is FileOpenSaveTabPanel)
            {
                return (_MoxieTabControl.SelectedDockWindow.Content as FileOpenSaveTabPanel).CurrentSelectedFolder;
            }
            return string.Empty;
        }

        private string GetSelectedFullPath()
        {
            string result = string.Empty;

            if (_MoxieTabControl.SelectedDockWindow != null)
            {
                FileOpenSaveTabPanel fosp = _MoxieTabControl.SelectedDockWindow.Content as FileOpenSaveTabPanel;
                if (fosp != null)
                {
                    result = fosp.CurrentItemFullName;
                    // Only save dialogs on the disk get an extension added, and only when the path
                    // has none. For example, "C:\out\report" with "csv" becomes
                    // "C:\out\report.csv".
                    if (!SelectedIsFromBackbone && !_IsOpenDialog && string.IsNullOrEmpty(Path.GetExtension(result)))
                        result = Path.ChangeExtension(result, DefaultExtension);
                }
            }

            return result;
        }

        private DockWindow InitializeDataServerTab(string defDataServerPath, string _InitialDirectorySelectedItemName)
        {
            // Only the first configured data server gets a tab; returns null when there is no
            // server list or it is empty.
            if (_LocalServer != null && _LocalServer.DataServers != null && _LocalServer.DataServers.Count > 0)
            {
                BackboneServerIdentifier id = _LocalServer.DataServers[0];
                return AddBackboneTab(id, defDataServerPath, _InitialDirectorySelectedItemName, false);
            }

            return null;
        }

        private string InitializeDefaultDirectory(string directory)
        {
            // An InitialDirectory of the same kind as the argument wins over the argument.
            // Otherwise the argument is applied to the matching tab and returned.
            if (LocatorTokenizer.IsLocator(directory))
            {
                if (string.IsNullOrEmpty(_InitialDirectory) || !LocatorTokenizer.IsLocator(_InitialDirectory))
                {
                    // we are initializing with a DataServer path
                    SetInitialDataServerDirectory(directory);
                    return directory;
                }

                if (!string.IsNullOrEmpty(_InitialDirectory))
                {
                    SetInitialDataServerDirectory(_InitialDirectory);
                    return _InitialDirectory;
                }
            }
            else
            {
                try
                {
                    // A path that GetFullPath rejects becomes empty, which SetInitialFileDirectory
                    // ignores.
                    directory = Path.GetFullPath(directory);
                }
                catch (Exception)
                {
                    directory = string.Empty;
                }

                if (string.IsNullOrEmpty(_InitialDirectory) || LocatorTokenizer.IsLocator(_InitialDirectory))
                {
                    SetInitialFileDirectory(directory);
                    return directory;
                }

                if (!string.IsNullOrEmpty(_InitialDirectory))
                {
                    SetInitialFileDirectory(_InitialDirectory);
                    return _InitialDirectory;
                }
            }
            return string.Empty;
        }

        private DockWindow InitializeFileSystemTab(string defLocalPath, string _InitialDirectorySelectedItemName)
        {
            // Returns null when the local disk is hidden.
            if (_ShowLocalFileSystem)
                return AddFileSystemTab(defLocalPath, _InitialDirectorySelectedItemName);

            return null;
        }

        private void MakeSelectionMostRecent(string newPath)
        {
            if (!string.IsNullOrEmpty(newPath))
            {
                // Every existing copy is removed first, using an exact, case-sensitive match. For
                // example, [A, B, C] with B becomes [B, A, C].
                while (_RecentPaths.IndexOf(newPath) >= 0)
                {
                    _RecentPaths.Remove(newPath);
                }

                _RecentPaths.Insert(0, newPath);

                // Drops the oldest entries beyond 15.
                while (_RecentPaths.Count > 15)
                {
                    _RecentPaths.RemoveAt(_RecentPaths.Count - 1);
                }
                _PathInput.Text = newPath;
            }
        }

        private bool NotARestrictedFolder(BackboneDataFolder selectedFolder)
        {
            AccessAttributes accessAttributes;

            // A folder with no AccessAttributes metadata of the right type is treated as having
            // all rights.
            if (selectedFolder.SystemMetadata.TryGetValue("AccessAttributes", out MetaDataField metaDataField) && metaDataField.DataType == BackboneDataType.AccessAttributesDataType)
            {
                accessAttributes = (AccessAttributes)metaDataField.Value;
            }
            else
            {
                accessAttributes = AccessAttributes.All;
            }

            // Both rights are required. For example, a folder with only CanAddItems fails the
            // check, shows an access denied message and returns false.
            if ((accessAttributes & (AccessAttributes.CanAddFolders | AccessAttributes.CanAddItems)) != (AccessAttributes.CanAddFolders | AccessAttributes.CanAddItems))
            {
                MessageBox.Show(Properties.Resources.UnableToSaveFileToTheCurrentlySelectedFolder, Properties.Resources.AccessDenied, MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                return false;
            }

            return true;
        }

        // ReSharper disable once InconsistentNaming
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            if (!_NavigatingToFolder)
            {
                CloseDialog();
            }
            _NavigatingToFolder = false;
        }

        private void PrepareSelectedInfo()
        {
            // Captures the active tab's selection as a snapshot, which CloseDialog and the caller
            // read after the dialog closes.
            _SelectedIsFromBackbone = _MoxieTabControl.SelectedDockWindow != null && _MoxieTabControl.SelectedDockWindow.Content is DataServerBrowserTab;
            _SelectedItemFolder = GetSelectedFolderName();
            _SelectedItemName = GetSelectedFileName();

            _SelectedItems.Clear();
            FileOpenSaveTabPanel fosp = _MoxieTabControl.SelectedDockWindow.Content as FileOpenSaveTabPanel;
            if (fosp != null)
                foreach (string multiItem in fosp.SelectedItems())
                {
                    _SelectedItems.Add(multiItem);
                }

            // With more than one item selected, SelectedItemFullName keeps its previous value and
            // SelectedItems holds the full list.
            if (_SelectedItems.Count <= 1)
                _SelectedItemFullName = GetSelectedFullPath();

            // The data server folder and connection change only for data server selections; a disk
            // selection keeps the old values.
            if (_SelectedIsFromBackbone)
            {
                _SelectedBackboneDataFolder = GetSelectedBackboneDataFolder();
                _SelectedBackboneConnection = GetSelectedBackboneConnection();
            }
        }

        private void RestoreLastUsedPathsAndTab(bool showLocalFileSystem)
        {
            string dataServerPath = GetBackboneValue(LastDataServerPathId);
            // With no saved tab, "0" (the data server tab) is the default.
            string tabToOpen = GetBackboneValue(LastOpenTabId) == string.Empty ? "0" : GetBackboneValue(LastOpenTabId);
            string fileSystemPath = GetBackboneValue(LastFileSystemPathId);

            _OriginalPathsRestored = true;

            // An InitialDirectory set by the caller replaces the saved path of its own kind.
            if (!string.IsNullOrEmpty(_InitialDirectory))
            {
                if (LocatorTokenizer.IsLocator(_InitialDirectory))
                    dataServerPath = _InitialDirectory;
                else
                    fileSystemPath = _InitialDirectory;
            }

            // Without the local disk, only the data server tab is built, and it is not explicitly
            // activated here.
            if (!showLocalFileSystem)
            {
                InitializeDataServerTab(dataServerPath, _InitialDirectorySelectedItemName);
            }
            else
            {
                DockWindow dataServerDW = null;
                DockWindow fileSystemDW = null;

                if (!_OnlyShowLocalFileSystem)
                {
                    dataServerDW = InitializeDataServerTab(dataServerPath, _InitialDirectorySelectedItemName);
                }

                if (showLocalFileSystem)
                {
                    fileSystemDW = InitializeFileSystemTab(fileSystemPath, _InitialDirectorySelectedItemName);
                    // A missing saved view, or "Report" in any case, gives the report view; any
                    // other stored text gives thumbnails.
                    string fileView = GetBackboneValue(LastFileViewId) == string.Empty ? "Report" : GetBackboneValue(LastFileViewId);
                    _MoxieTabControl.FileView = fileView.Equals("Report", StringComparison.OrdinalIgnoreCase) ? ViewStyles.Report : ViewStyles.Thumbnails;
                    FileSystemBrowserTab fs = fileSystemDW.Content as FileSystemBrowserTab;
                    if (fs != null)
                        fs.SetView(_MoxieTabControl.FileView);
                }

                // "0" activates the data server tab and any other value the disk tab, each only if
                // that tab was made.
                if (tabToOpen == "0")
                {
                    if (dataServerDW != null)
                        SetActiveView(dataServerDW);
                }
                else
                {
                    if (fileSystemDW != null)
                        SetActiveView(fileSystemDW);
                }
            }

            // Filters and multi-select are applied after the tabs exist, covering values the
            // caller set before the dialog loaded.
            AddFiltersToTabs();
            AllowMultiSelect = _AllowMultiSelect;
        }

        private void SaveLastUsedPathsAndTabSettings()
        {
            if (_LocalServer != null)
            {
                // The kind of the chosen folder decides which path key and tab number are saved.
                // The view name is saved only for disk folders, e.g. "Report", which
                // RestoreLastUsedPathsAndTab reads back.
                if (LocatorTokenizer.IsLocator(SelectedItemFolder))
                {
                    UpdateBackboneValue(LastDataServerPathId, SelectedItemFolder);
                    UpdateBackboneValue(LastOpenTabId, "0");
                }
                else
                {
                    UpdateBackboneValue(LastFileSystemPathId, SelectedItemFolder);
                    UpdateBackboneValue(LastOpenTabId, "1");
                    // ReSharper disable once ExceptionNotDocumented
                    UpdateBackboneValue(LastFileViewId, _MoxieTabControl.FileView.ToString());
                }
            }
        }

        private void SaveLocalServerDouble(string id, double value)
        {
            if (_LocalServer == null)
                return;

            BackboneDataItem item = _LocalServer.Private.FindItem(id);
            // Adds the item the first time; after that it overwrites the stored value.
            if (item == null)
                _LocalServer.AddItem(_LocalServer.Private, new BackboneDataItem(id, value, BackboneDataType.DoubleDataType));
            else
                item.Value = value;
        }

        private void SetActiveView(DockWindow dw)
        {
            if (dw != null)
            {
                _MoxieTabControl.TabWindowGroup.SelectedItem = dw;
                ShowDialogTitle(dw);
                dw.Focus();
                // The select button is re-evaluated against the newly shown panel.
                CheckForValidSelection(dw.Content as FileOpenSaveTabPanel);
            }
        }

        private void SetInitialDataServerDirectory(string initialDirectory)
        {
            // Only the first data server tab is changed and activated.
            foreach (DockWindow dw in _MoxieTabControl.TabWindowGroup.Items)
            {
                DataServerBrowserTab ds = dw.Content as DataServerBrowserTab;
                if (ds != null)
                {
                    ds.InitialDirectory = initialDirectory;
                    SetActiveView(dw);
                    break;
                }
            }
        }

        private void SetInitialDataServerSelectedItem(string selectedItemName)
        {
            foreach (DockWindow dw in _MoxieTabControl.TabWindowGroup.Items)
            {
                DataServerBrowserTab ds = dw.Content as DataServerBrowserTab;
                if (ds != null)
                {
                    ds.SetSelectedItem(selectedItemName);
                    break;
                }
            }
        }

        private void SetInitialFileDirectory(string initialDirectory)
        {
            // An empty path is ignored and the active tab stays as it is.
            if (string.IsNullOrEmpty(initialDirectory))
                return;

            foreach (DockWindow dw in _MoxieTabControl.TabWindowGroup.Items)
            {
                if (dw.Content is FileSystemBrowserTab)
                {
                    FileSystemBrowserTab fileSystem = dw.Content as FileSystemBrowserTab;
                    // The tab is activated before its folder is set.
                    SetActiveView(dw);
                    fileSystem.InitialDirectory = initialDirectory;
                    break;
                }
            }
        }

        private void SetInitialSelectedFileItem(string selectedItemName)
        {
            if (string.IsNullOrEmpty(selectedItemName))
                return;

            foreach (DockWindow dw in _MoxieTabControl.TabWindowGroup.Items)
            {
                if (dw.Content is FileSystemBrowserTab)
                {
                    FileSystemBrowserTab fileSystem = dw.Content as FileSystemBrowserTab;
                    fileSystem.SetSelectedItem(selectedItemName);
                    break;
                }
            }
        }

        private void SetSelectPath(string newPath)
        {
            if (string.IsNullOrEmpty(newPath))
                return;

            _RecentPathNavigated = newPath;
            // The data server or disk branch is chosen from the path box text, not from newPath.
            if (LocatorTokenizer.IsLocator(_PathInput.Text))
            {
                if (_LocalServer != null)
                {
                    // The path is navigated to whether or not the pointer resolves, and it is
                    // always added to the recent list.
                    BackboneDataPointer bp = _LocalServer.ResolvePointer(newPath);
                    if (bp != null)
                    {
                        MakeSelectionMostRecent(newPath);
                    }
                    SetInitialDataServerDirectory(newPath);
                    MakeSelectionMostRecent(newPath);
                }
            }
            else
            {
                // A disk path enters the recent list only if the directory exists, but the disk
                // tab is asked to open it either way.
                if (Directory.Exists(newPath))
                {
                    MakeSelectionMostRecent(newPath);
                }
                SetInitialFileDirectory(newPath);
            }
        }

        private string SetupBackboneDataItem(string id, string value)
        {
            if (_LocalServer == null)
                return value;

            // Never overwrites: an existing item's value is returned and kept, and the given value
            // is stored only when the id is new. Without a server, the value is returned and
            // nothing is stored.
            string result = value;
            BackboneDataItem item = _LocalServer.Private.FindItem(id);
            if (item == null)
                _LocalServer.AddItem(_LocalServer.Private, new BackboneDataItem(id, value, BackboneDataType.StringDataType));
            else
                // ReSharper disable once ExceptionNotDocumented
                result = (string)_LocalServer.Private.FindItem(id).Value;

            return result;
        }

        private void ShowDialogTitle(DockWindow dw)
        {
            // For example, title "Open" and tab header "X" give "Open - X".
            if (dw != null)
                Title = string.Format("{0} - {1}", _DialogTitle, dw.Header);
        }

        private void ShutDownOpenTabs()
        {
            // Unhooks the tab control and panel events before closing each panel, so no handler
            // runs on a closing panel.
            _MoxieTabControl.MoxieTabActivatedEvent -= _MoxieTabControl_MoxieTabActivatedEvent;
            _MoxieTabControl.OnViewChangeClicked -= _MoxieTabControl_OnViewChangeClicked;
            foreach (DockWindow dw in _MoxieTabControl.TabWindowGroup.Items)
            {
                if (dw.Content is FileOpenSaveTabPanel)
                {
                    FileOpenSaveTabPanel fosp = dw.Content as FileOpenSaveTabPanel;
                    if (fosp != null)
                    {
                        fosp.SelectionChanged -= fs_SelectionChanged;
                        fosp.UserDoubleClicked -= UserDoubleClicked;
                        fosp.Close();
                    }
                    // Detaches the panel from its window once it is closed.
                    dw.Content = null;
                }
            }
        }

        private bool TabExists(string serverName)
        {
            foreach (DockWindow dw in _MoxieTabControl.TabWindowGroup.Items)
            {
                // A match also activates that tab, so callers that get true find the tab already
                // shown.
                if (dw.Content is DataServerBrowserTab && dw.Header.Equals(serverName))
                {
                    SetActiveView(dw);
                    return true;
                }
            }
            return false;
        }

        private void UpdateBackboneValue(string id, string NewValue)
        {
            if (_LocalServer == null)
                return;

            BackboneDataItem item = _LocalServer.Private.FindItem(id);
            // Overwrites an existing item; a new id is created through SetupBackboneDataItem.
            if (item != null)
                item.Value = NewValue;
            else
                SetupBackboneDataItem(id, NewValue);
        }

        private void UserDoubleClicked(object sender, EventArgs e)
        {
            // A double-click closes only when the select button is enabled, so it follows the same
            // validity rules as a click.
            if (_btnSelect.IsEnabled)
                CloseDialog();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The size is saved on every closing, whatever the dialog result, and
            // GetLocalServerDouble reads it on the next open.
            SaveLocalServerDouble(_DialogWidthId, Width);
            SaveLocalServerDouble(_DialogHeightId, Height);
        }

        // ReSharper disable InconsistentNaming
        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs once, the first time the window becomes visible.
            if ((bool)e.NewValue && _FirstTime)
            {
                WindowHelper.RemoveMinMax(this);
                _FirstTime = false;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.Application.EnableVisualStyles();

            // prepare tabs
            // ReSharper disable once ExceptionNotDocumented
            RestoreLastUsedPathsAndTab(_ShowLocalFileSystem);
        }
        #endregion

        private void _MoxieTabControl_MoxieTabActivatedEvent(object sender, RoutedEventArgs e)
        {
            DockWindow dw = sender as DockWindow;
            if (dw != null)
            {
                // _ActivePanel is set first because FolderSelectionChanged and
                // FindButtonEnabledCheck compare against it.
                _ActivePanel = dw.Content as FileOpenSaveTabPanel;
                CheckForValidSelection(dw.Content as FileOpenSaveTabPanel);
                UpdateViewButtonVisibility(dw.Content as FileOpenSaveTabPanel);
                FolderSelectionChanged(_ActivePanel);
                if (_IsOpenDialog)
                    FindButtonEnabledCheck();
            }
        }

        private void _PathInput_DropDownClosed(object sender, EventArgs e)
        {
            // Navigates to the entry picked from the recent list.
            SetSelectPath(_PathInput.Text);
        }

        // ReSharper disable once InconsistentNaming
        private void _PathInput_GotFocus(object sender, RoutedEventArgs e)
        {
            // Puts back the last navigated path in place of any text left half-typed.
            if (!string.IsNullOrEmpty(_RecentPathNavigated))
                _PathInput.Text = _RecentPathNavigated;
        }

        private void _PathInput_KeyDown(object sender, KeyEventArgs e)
        {
            string pathInput = (sender as ComboBox).Text;

            // Enter navigates to the typed path and sets the flag that makes the next Ok_Click
            // keep the dialog open.
            if(e.Key == Key.Return)
            {
                _NavigatingToFolder = true;
                SetSelectPath(_PathInput.Text);
            }
        }

        private void _PathInput_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
        // ReSharper restore InconsistentNaming
    }
}
