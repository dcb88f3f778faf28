/*
 * Shows a modal WPF window for choosing a file to open or a place to save, from a local
 * file-system tab and/or a data server tab hosted in a tab control. The constructor sets up the
 * window and reads its stored size from the local server's private store. On Loaded,
 * RestoreLastUsedPathsAndTab reads the remembered paths and last tab (keyed by dialog id or
 * title), creates the tabs, and then pushes the stored filters and the multi-select flag to them.
 * Tab panels raise SelectionChanged and UserDoubleClicked, which update the recent-path box and
 * the Select button. Select and double-click run CloseDialog, which snapshots the selection into
 * fields, confirms overwrites, checks folder access and stores the last path and tab; closing
 * saves the size and shuts the panels down.
 */
using Daltemex.Common;
using Daltemex.Data;
using Daltemex.Moxie.ImageResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Daltemex.Controls.Dialogs
{
	public partial class FileOpenSaveDialog : System.Windows.Window 
	{
		// Class Members
		private string             _DialogHeightId     = "Dialog Height"; 
		/// <summary>
		/// Prefix of the keys for the last paths and tab; when it is empty, the dialog title is
		/// used instead.
		/// </summary>
		private string             _DialogId           = string.Empty;     // constructor
		private string             _DialogWidthId      = "Dialog Width";
		/// <summary>
		/// Makes sure the min/max buttons are removed only the first time the window becomes
		/// visible.
		/// </summary>
		private bool               _FirstTime          = true;

		// Class Members
		private FileOpenSaveTabPanel _ActivePanel           = null;            
		/// <summary>
		/// Kept so RestoreLastUsedPathsAndTab can reapply it to tabs created after the property was
		/// set.
		/// </summary>
		private bool                 _AllowMultiSelect      = false;
		private string               _DialogTitle           = null;            // Constructor
		/// <summary>
		/// When set, it overrides the remembered path of the same kind (locator or file system)
		/// during restore.
		/// </summary>
		private string               _InitialDirectory      = string.Empty;
		private string               _InitialDirectorySelectedItemName = string.Empty;
		private bool                 _IsOpenDialog          = false;    // Constructor
		private Predicate<string>    _IsSelectionValidFilter = null;
		private LocalBackboneServer  _LocalServer           = null;     // Constructor
		private MoxieTabControl      _MoxieTabControl       = null;
		/// <summary>
		/// True only when constructed without a local server; then no data server tab is created.
		/// </summary>
		private bool                 _OnlyShowLocalFileSystem; 
		private bool                 _OriginalPathsRestored = false;
		/// <summary>
		/// Null until the first filter is added; every filter is kept so that tabs created later
		/// receive them all.
		/// </summary>
		private List<string>         _Filters;
		/// <summary>
		/// Last folder navigated to or entered; put back into the path box when that box gets
		/// focus.
		/// </summary>
		private string               _RecentPathNavigated;
		/// <summary>
		/// Most-recent-first list bound to the path combo box, capped at 15 entries by
		/// MakeSelectionMostRecent.
		/// </summary>
		private ObservableCollection<string> _RecentPaths;       
		private BackboneConnection   _SelectedBackboneConnection    = null;
		private BackboneDataFolder   _SelectedBackboneDataFolder    = null;
		/// <summary>
		/// Set by PrepareSelectedInfo when the selected tab hosts a DataServerBrowserTab; it turns
		/// off default-extension handling.
		/// </summary>
		private bool                 _SelectedIsFromBackbone        = false;    
		private string               _SelectedItemFolder            = null;
		private string               _SelectedItemFullName          = null;
		private string               _SelectedItemName              = null;
		/// <summary>
		/// Cleared and refilled by each PrepareSelectedInfo call; SelectedItems hands out this same
		/// list instance.
		/// </summary>
		private List<string>         _SelectedItems                 = new List<string>();
		/// <summary>
		/// Controls whether a file-system tab is created; this is separate from
		/// _OnlyShowLocalFileSystem.
		/// </summary>
		private bool                 _ShowLocalFileSystem;

		// Constructor
		public FileOpenSaveDialog(string dialogId, string dialogTitle, string selectButtonCaption, bool showLocalFileSystem, 
								 bool isOpenDialog, LocalBackboneServer localBackboneConnection, FileViews defaultView) 
		{
			// Windows Forms wait cursor; the finally block restores the default cursor even if
			// initialization throws.
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			try
			{
				InitializeComponent();

                // Owner, centering and icon are applied only when the application has a main
                // window.
                if (Application.Current.MainWindow != null)
                {
                    this.Owner = Application.Current.MainWindow;
                    this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                    try
                    {
                        // If loading the icon fails, the error is swallowed and the window keeps
                        // its default icon.
                        Uri iconUri = new Uri("pack://application:,,,/Studio.ico", UriKind.RelativeOrAbsolute);
                        this.Icon = BitmapFrame.Create(iconUri);
                    }
                    catch { }  // not the end if this fails to set the icon.
                }
			    
				_LocalServer      = localBackboneConnection;
				_IsOpenDialog     = isOpenDialog;
				_DialogTitle      = dialogTitle;
				_DialogId         = dialogId;

				this.FileView     = defaultView;
				this.Title        = _DialogTitle;
				_btnSelect.Content = selectButtonCaption;
				_RecentPaths      = new ObservableCollection<string>();
				_ShowLocalFileSystem = showLocalFileSystem;

				// Without a local server, nothing can be stored, and the Get/Set backbone helpers
				// return early.
				if (localBackboneConnection == null)         // Should only show local file system
				{ _OnlyShowLocalFileSystem = true; }

				// Binding the observable collection lets changes made by MakeSelectionMostRecent
				// show up in the drop-down without further work.
				_PathInput.ItemsSource = _RecentPaths;

				// -----------------------------------
				_MoxieTabControl = new MoxieTabControl(_MainDock);
				// Tab activation drives _ActivePanel and the Select button state; ShutDownOpenTabs
				// removes this handler again.
				_MoxieTabControl.MoxieTabActivatedEvent += new RoutedEventHandler(_MoxieTabControl_MoxieTabActivatedEvent);

				// -----------------------------------
				this.Width  = GetLocalServerDouble(_DialogWidthId, this.Width);
				this.Height = GetLocalServerDouble(_DialogHeightId, this.Height);

			}
			finally
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			}
		}

		// Properties
		public bool AllowMultiSelect 
		{
			get { return _AllowMultiSelect; }
			set
			{
				// Applied only to panels that already exist. Tabs created on load get the flag
				// when RestoreLastUsedPathsAndTab assigns the property again.
				_AllowMultiSelect = value;

				foreach (DevComponents.WpfDock.DockWindow dw in _MoxieTabControl.TabWindowGroup.Items)
				{
					if (dw.Content is FileOpenSaveTabPanel)
					{
						FileOpenSaveTabPanel fst = dw.Content as FileOpenSaveTabPanel;
						fst.AllowMultiSelect = value;
					}

				}
			}
		}
		/// <summary>
		/// Write-only. It only seeds the stored path when none is stored yet, and it does not
		/// change _InitialDirectory.
		/// </summary>
		public string DefaultDirectory 
		{ 
			set 
			{
				SetDefaultDirectory(value); 
			}
		}

		/// <summary>
		/// Without a leading dot, e.g. "txt": a file-system name "report" becomes "report.txt" in
		/// GetSelectedFileName and GetSelectedFullPath.
		/// </summary>
		public string DefaultExtension { get; set; }

		public string DialogButtonText { set { _btnSelect.Content = value; } }        	


		[Obsolete("This is redundant. Just use Title.")]
		public string DialogTitle { set { Title = value; } }

		/// <summary>
		/// Copied to the file-system tab as DefaultView when that tab is created; later changes do
		/// not reach an existing tab.
		/// </summary>
		public FileViews FileView { get; set; }


		/// <summary>
		/// Because _InitialDirectory overrides the remembered path during restore, it must be set
		/// before the window loads to affect the first tabs.
		/// </summary>
		public string InitialDirectory 
		{ 
			get { return _InitialDirectory; }
			set
			{
				_InitialDirectory = value;
				SetDefaultDirectory(value);
			} 
		}
		/// <summary>
		/// The getter returns the current selected name (with the default extension) rather than
		/// the stored value. A non-empty value is pushed to the first file-system tab and the first
		/// data server tab, and is also kept for the restore step.
		/// </summary>
		public string InitialDirectorySelectedItemName 
		{
            get { return GetSelectedFileName(); }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _InitialDirectorySelectedItemName = string.Empty;
                }
                else
                {
                    _InitialDirectorySelectedItemName = value;
                }

                if (!string.IsNullOrEmpty(value))
                {
                    SetInitialSelectedFileItem(_InitialDirectorySelectedItemName);
                    SetInitialDataServerSelectedItem(_InitialDirectorySelectedItemName);
                }
            }
		}
        /// <summary>
        /// Setting this recomputes the Select button at once, and both branches also require a
        /// connected data server. Later rechecks in CheckForValidSelection use the predicate alone.
        /// </summary>
        public System.Predicate<string> IsSelectionValidFilter
        {
            set
            {
                _IsSelectionValidFilter = value;

                if (value != null)
                {
                    _btnSelect.IsEnabled = value(this.SelectedItemFullName) && this._LocalServer != null && this._LocalServer.IsDataServerConnected;
                }
                else
                {
                    _btnSelect.IsEnabled = !string.IsNullOrEmpty(this.SelectedItemFullName) && this._LocalServer != null && this._LocalServer.IsDataServerConnected;
                }     
            }
            get { return _IsSelectionValidFilter; }
        }
        /// <summary>
        /// Example: dialog id "Export" gives the key "Export LastDataServerPath"; with an empty id,
        /// the title takes its place.
        /// </summary>
        public string LastDataServerPathId
        {
            get
            {
                if (!string.IsNullOrEmpty(_DialogId))
                { return string.Format("{0} LastDataServerPath", _DialogId); }
                return string.Format("{0} LastDataServerPath", _DialogTitle);
            }
        }
        public string LastFileSystemPathId
        {
            get
            {
                if (!string.IsNullOrEmpty(_DialogId))
                { return string.Format("{0} LastFileSystemPath", _DialogId); }
                return string.Format("{0} LastFileSystemPath", _DialogTitle);
            }
        }
        /// <summary>
        /// The stored value "0" selects the data server tab on restore; any other non-empty value
        /// selects the file-system tab.
        /// </summary>
        public string LastOpenTabId
        {
            get
            {
                if (!string.IsNullOrEmpty(_DialogId))
                {return string.Format("{0} LastOpenTab", _DialogId);}
                return string.Format("{0} LastOpenTab", _DialogTitle);
            }
        }
        public LocalBackboneServer LocalServer { get { return _LocalServer; } set { _LocalServer = value; } }        
		public BackboneConnection SelectedBackboneConnection { get { return _SelectedBackboneConnection; } }
		public BackboneDataFolder SelectedBackboneDataFolder { get { return _SelectedBackboneDataFolder; } }
		public bool SelectedIsFromBackbone { get { return _SelectedIsFromBackbone; } }
		public string SelectedItemFolder { get { return _SelectedItemFolder; } }
		public string SelectedItemFullName { get { return _SelectedItemFullName; } }
		public string SelectedItemName { get { return _SelectedItemName; } }
		public List<string> SelectedItems { get { return _SelectedItems; } }

		// -----------------
		// Public Methods
		// -----------------
		public void AddAllFilesFilter()
		{
			// All files format.
			AddFileFilter(Daltemex.Controls.Properties.Resources.MoxieCommon_AllFiles + " (*.*)|*.*");
		}
		/// <summary>
		/// Returns null when the identifier is empty or a tab with the same header exists; in the
		/// second case TabExists has already activated that tab. Filters are not pushed here;
		/// restore applies them after the tabs exist.
		/// </summary>
		public DevComponents.WpfDock.DockWindow AddBackboneTab(BackboneServerIdentifier serverIdentifier, string initialFolder, string initialSelectedItem, 
															   bool insert)
		{
			DevComponents.WpfDock.DockWindow dw = null;
			if (!serverIdentifier.IsEmpty)
			{
				if (!TabExists(serverIdentifier.ToString()))
				{
					dw = _MoxieTabControl.NewMoxieDockWindow();
					DataServerBrowserTab dstab = new DataServerBrowserTab(_LocalServer, serverIdentifier, initialFolder);
					dstab.VerticalAlignment = VerticalAlignment.Stretch;
					dstab.HorizontalAlignment = HorizontalAlignment.Stretch;

					if (!string.IsNullOrEmpty(initialSelectedItem))
					{ dstab.InitialDirectorySelectedFile = initialSelectedItem; }

					// Both tab kinds share these handlers, so double-click and selection behave
					// the same on either tab.
					dstab.UserDoubleClicked += new EventHandler(UserDoubleClicked);
					dstab.SelectionChanged += new EventHandler(fs_SelectionChanged);
					dstab.IsOpenDialog = _IsOpenDialog;
					dw.Image = ImageDpiHelper.GetImageResourse("common/ModuleImages/DataManager_Small");


					// TabExists compares against this header to find a duplicate server tab.
					dw.Header = serverIdentifier.ToString();
					dw.Content = dstab;


					_MoxieTabControl.AddMoxieTab(dw, !insert, true);

				}
			}
			return dw;
		}
		/// <summary>
		/// Uses the "description|patterns" format seen in AddMediaFilters. Filters added before
		/// load are only stored; AddFiltersToTabs pushes them once the tabs exist.
		/// </summary>
		public void AddFileFilter(string filterDescription)
		{
			if (_Filters == null) 
			{ _Filters = new List<string>(); }

			_Filters.Add(filterDescription);

			foreach (DevComponents.WpfDock.DockWindow dw in _MoxieTabControl.TabWindowGroup.Items)
			{
				if (dw.Content is FileOpenSaveTabPanel)
				{
					FileOpenSaveTabPanel fst = dw.Content as FileOpenSaveTabPanel;
					fst.AddFileFilter(filterDescription);
				}

			}

		}
		public static string AllMediaExtensions()
		{
			return ".swf;.bmp;.jpg;.jpeg;.gif;.png;.ico;.jpeg;.hdp;.tif;.avi;.mpg;.mpa;.mpeg;.mov;.mp4;.m1v;.wav;.mp3;.aif;.aiff;.aifc;.au;.ivf;.mid;.midi;.mpe;.mp3;.mp2;.wav;.wm;.wmv;.asf;.wma;.avi;.mov;.mp4;.mpg;.mpa;.mpeg;.m1v;.mpe;.ivf;.wav;.mp3;.aif;.aiff;.aifc;.au;.mid;.mp2;.wma;.wmv;.asf;.wm;.wma";
		}
		public void AddMediaFilters()
		{
			// All Media formats.
			AddFileFilter(Daltemex.Controls.Properties.Resources.MoxieCommon_AllMediaFiles + "|*.swf; *.bmp; *.jpg; *.jpeg; *.gif; *.png; *.ico; *.jpeg; *.hdp; *.tif; *.avi; *.mpg; *.mpa; *.mpeg; *.mov; *.mp4; *.m1v; *.wav; *.mp3; *.aif; *.aiff; *.aifc; *.au; *.ivf; *.mid; *.midi; *.mpe; *.mp3; *.mp2; *.wav; *.wm; *.wmv; *.asf; *.wma");

			// Flash format.
			AddFileFilter(Daltemex.Controls.Properties.Resources.MoxieCommon_FlashFiles + " (swf)|*.swf");

			// Image formats.
			AddFileFilter(Daltemex.Controls.Properties.Resources.MoxieCommon_Images + " (bmp, jpg, jpeg, gif, png, ico, hdp, tif)|*.bmp; *.jpg; *.jpeg; *.gif; *.png; *.ico; *.hdp; *.tif");

			// Movie formats.
			AddFileFilter(Daltemex.Controls.Properties.Resources.MoxieCommon_MovieFiles + " (avi, ivf, m1v, mov, mp4, mpa, mpe, mpeg, mpg)|*.avi; *.mov; *.mp4; *.mpg; *.mpa; *.mpeg; *.m1v; *.mpe; *.ivf");

			// Audio formats.
			AddFileFilter(Daltemex.Controls.Properties.Resources.MoxieCommon_Audio + " (wav, mp3, aif, aiff, aifc, au, mid, midi, mp2, wma)|*.wav; *.mp3; *.aif; *.aiff; *.aifc; *.au; *.mid; *.mp2; *.wma");

			AddFileFilter(Daltemex.Controls.Properties.Resources.MoxieCommon_WindowsMedia + " (wmv, asf, wm, wma)|*.wmv; *.asf; *.wm; *.wma");
		}
		/// <summary>
		/// Example: if the full name is "MyLib, Version=...", the first comma field gives the URI
		/// "/MyLib;Component/" followed by the image name.
		/// </summary>
		public static BitmapImage GetImageFromLocalResource(string ImgFileName)
		{
			string[] sa = System.Reflection.Assembly.GetExecutingAssembly().FullName.Split(',');
			if (sa.Length > 0)
			{
				BitmapImage bmi = new BitmapImage(new Uri(string.Format(@"/{0};Component/{1}", sa[0], ImgFileName), UriKind.Relative));
				return bmi;
			}
			return null;
		}
		/// <summary>
		/// Returns the simple name of the entry assembly, i.e. the text before its first comma.
		/// </summary>
		public static string GetModuleName()
		{
			string[] sa = System.Reflection.Assembly.GetEntryAssembly().FullName.Split(',');
			return sa[0];
		}
		public void LogAction(string text)
		{}
		/// <summary>
		/// Writes only when nothing is stored yet for that kind of path, so a path the user used
		/// earlier wins. It also stores the matching last tab ("0" for a locator, "1" for a file
		/// path), so the next restore opens that tab.
		/// </summary>
		public void SetDefaultDirectory(string path)
		{
			if (_LocalServer == null)			{ return; }
			if (string.IsNullOrEmpty(path))			{ return; }
			// Get the default directory if Local Server is available.
			if (LocatorTokenizer.IsLocator(path))
			{
				// Path is Data Server Path
				string serverPath = GetBackboneValue(LastDataServerPathId);
				if (string.IsNullOrEmpty(serverPath))
				{
					SetupBackboneDataItem(LastDataServerPathId, path);
					SetupBackboneDataItem(LastOpenTabId, "0");				
				}
			}
			else
			{
				// Path is File System
				string filePath = GetBackboneValue(LastFileSystemPathId);
				if (string.IsNullOrEmpty(filePath))
				{
					SetupBackboneDataItem(LastFileSystemPathId, path);
					SetupBackboneDataItem(LastOpenTabId, "1");
				}
			}
		}

		// -----------------
		// Public Virtual Methods
		// -----------------
		protected override void OnClosed(EventArgs e)
		{
			// Handlers are detached and panels are closed before the base class raises Closed.
			ShutDownOpenTabs();
			base.OnClosed(e);
		}


		// -----------------
		// Private Methods
		// -----------------
		private DevComponents.WpfDock.DockWindow AddFileSystemTab(string initialPath, string initialSelectedItem)
		{
			// The header is fixed, and TabExists checks only data server tabs, so this method does
			// not guard against a second local tab.
			DevComponents.WpfDock.DockWindow dw  = _MoxieTabControl.NewMoxieDockWindow();
			
			FileSystemBrowserTab  fs    = new FileSystemBrowserTab();
			fs.VerticalAlignment        = VerticalAlignment.Stretch;
			fs.HorizontalAlignment      = HorizontalAlignment.Stretch;

			fs.UserDoubleClicked       += new EventHandler(UserDoubleClicked);
            fs.SelectionChanged        += new EventHandler(fs_SelectionChanged);

			// Values are set before the tab is added, so FileView is taken as it is at the moment
			// of creation.
			fs.DefaultView              = FileView;
			fs.IsOpenDialog             = _IsOpenDialog;
			fs.InitialDirectory         = initialPath;
			fs.InitialDirectorySelectedItem = initialSelectedItem;

			dw.Image                    = ImageDpiHelper.GetImageResourse("Common/Tree/FolderOpen_Small");
			dw.Header                   = "Local Computer";
			dw.Content                  = fs;
			_MoxieTabControl.AddMoxieTab(dw, true, true);
			return dw;
		}
		/// <summary>
		/// Pushes every stored filter to every current panel; restore calls it once, after the tabs
		/// are created.
		/// </summary>
		private void AddFiltersToTabs()
		{
			if (_Filters != null)
			{
				foreach (string filter in _Filters)
				{
					foreach (DevComponents.WpfDock.DockWindow dw in _MoxieTabControl.TabWindowGroup.Items)
					{
						if (dw.Content is FileOpenSaveTabPanel)
						{
							FileOpenSaveTabPanel fst = dw.Content as FileOpenSaveTabPanel;
							fst.AddFileFilter(filter);
						}

					}
				}
			}
		}
		private void Cancel_Click(object sender, RoutedEventArgs e)
		{
			// Setting DialogResult on a modally shown WPF window closes it.
			DialogResult = false;
		}
		/// <summary>
		/// When a predicate is set, it alone decides. Otherwise an open dialog needs an existing
		/// selection, and a save dialog needs a valid filename.
		/// </summary>
		private void CheckForValidSelection(FileOpenSaveTabPanel currentPanel)
		{
            if (_IsSelectionValidFilter != null)
            {
                _btnSelect.IsEnabled = _IsSelectionValidFilter(this.SelectedItemFullName);
                return;
            }

			if (_IsOpenDialog)
			{ _btnSelect.IsEnabled = currentPanel.SelectionExists; }
			else
			{
				_btnSelect.IsEnabled = currentPanel.IsFilenameValid;
			}
		}
		/// <summary>
		/// Takes a snapshot of the selection, then checks it. Open needs an existing selection.
		/// Save asks before overwriting an existing item, otherwise needs a valid filename, and for
		/// data server tabs checks folder access. If any check fails, the dialog stays open.
		/// </summary>
		private void CloseDialog()
		{
			PrepareSelectedInfo();
			// This assumes a tab is selected at this point.
			FileOpenSaveTabPanel fowt = (_MoxieTabControl.SelectedDockWindow.Content as FileOpenSaveTabPanel);

			if (fowt != null)
			{
				bool res;
				bool selectionExists = fowt.SelectionExists;
				if (_IsOpenDialog)
				{ res = selectionExists; }
				else
				{
					if (selectionExists)
					{
						// Confirm overwriting an existing file.
						System.Windows.Forms.DialogResult dialogResult = System.Windows.Forms.MessageBox.Show(Daltemex.Controls.Properties.Resources.DoYouWantToOverwriteThisFile, Daltemex.Controls.Properties.Resources.FileAlreadyExists,
																											 System.Windows.Forms.MessageBoxButtons.YesNo,
																											 System.Windows.Forms.MessageBoxIcon.Question);
						res = dialogResult == System.Windows.Forms.DialogResult.Yes;
					}
					else
					{
						res = fowt.IsFilenameValid;
					}

					if (res)
					{
						// The snapshot is taken again after acceptance; the restricted-folder
						// check below reads SelectedBackboneDataFolder from it.
						PrepareSelectedInfo();
					}

					// Check restricted folder.
					if (res && fowt is DataServerBrowserTab)
					{
						// Only save dialogs on data server tabs reach this check; opening skips
						// it.
						res = NotARestrictedFolder(this.SelectedBackboneDataFolder);
					}
				}

				if(res)
				{
					// SaveLastUsedPathsAndTabSettings reads SelectedItemFolder from the snapshot
					// taken above.
					DialogResult = true;
					SaveLastUsedPathsAndTabSettings();
					this.Close();
				}
			}
		}
		/// <summary>
		/// The path box shows the activated panel's folder only once the recent list has entries;
		/// otherwise it is cleared.
		/// </summary>
		private void DockWindowActivated(object sender, RoutedEventArgs e)
		{
			LogAction(GetDockWindowFileName(_MainDock.ActiveDockWindow) + " Activated");
			DevComponents.WpfDock.DockWindow dw = e.OriginalSource as DevComponents.WpfDock.DockWindow;

			ShowDialogTitle(dw);
			if(_RecentPaths.Count > 0)
			{
				_PathInput.Text = (dw.Content as FileOpenSaveTabPanel).CurrentSelectedFolder;
			}
			else
			{
				_PathInput.Text = string.Empty;
			}

			_MoxieTabControl.TabWindowGroup.SelectedItem = dw;
		}
		/// <summary>
		/// Removing the window from the group keeps later loops over Items from touching a closed
		/// tab.
		/// </summary>
		private void DockWindowClosed(object sender, RoutedEventArgs e)
		{
			DevComponents.WpfDock.DockWindow dw = e.OriginalSource as DevComponents.WpfDock.DockWindow;

			if (dw != null)
			{
				_MoxieTabControl.TabWindowGroup.Items.Remove(dw);
			}

			LogAction(GetDockWindowFileName(dw) + " Closed");
		}
		/// <summary>
		/// Closing is allowed only while more than one tab remains.
		/// </summary>
		private void DockWindowClosing(object sender, DevComponents.WpfDock.CancelSourceRoutedEventArgs e)
		{
			if (_MoxieTabControl.TabWindowGroup.Items.Count != 1)
			{
				DevComponents.WpfDock.DockWindow dw = e.OriginalSource as DevComponents.WpfDock.DockWindow;
				LogAction(GetDockWindowFileName(dw) + " Closing");
			}
			else
			{
				// Don't allow window to close if the last tab.  Will cause all tabs to disappear, blank.
				e.Cancel = true;
			}
		}
		private void DockWindowDeactivated(object sender, RoutedEventArgs e)
		{
			DevComponents.WpfDock.DockWindow dw = e.OriginalSource as DevComponents.WpfDock.DockWindow;

			dw.Focus();

			LogAction(GetDockWindowFileName(dw) + " was Deactivated");
		}
		/// <summary>
		/// Only the active panel counts. Example: if the box holds "C:\Data" and the panel moves to
		/// "c:\data", the case-insensitive compare finds them equal and nothing is recorded; moving
		/// to "C:\Data\Sub" records it and puts it at the top of the recent list.
		/// </summary>
		private void FolderSelectionChanged(FileOpenSaveTabPanel currentPanel)
		{
			if (currentPanel == null) {return;}

			if (currentPanel == _ActivePanel)
			{
				// User has to navigate to a different folder for this not to be false.  The first time is to navigate to the backbone
				// to the FIRST AND LAST used path and this code should not trigger.
				if (string.Compare(_PathInput.Text, currentPanel.CurrentSelectedFolder, true) != 0)
				{
					_RecentPathNavigated = currentPanel.CurrentSelectedFolder;
					MakeSelectionMostRecent(_RecentPathNavigated);
				}
			}

			if (currentPanel == _ActivePanel)
			{
                CheckForValidSelection(currentPanel); 
			}

		}
		private void fs_SelectionChanged(object sender, EventArgs e)
		{
			FolderSelectionChanged(sender as FileOpenSaveTabPanel);
		}
		/// <summary>
		/// Returns an empty string when there is no server or no stored item; callers treat empty
		/// as "nothing stored".
		/// </summary>
		private string GetBackboneValue(string id)
		{
			if (_LocalServer != null)
			{
				BackboneDataItem item = _LocalServer.Private.FindItem(id);
				if (item != null)
				{
					return (string)item.Value;
				}
			}
			return string.Empty;
		}
		private string GetDockWindowFileName(DevComponents.WpfDock.DockWindow dw)
		{
			if (dw != null)
			{
				return dw.Description;
			}
			return null;
		}
		/// <summary>
		/// A missing item is created with the default and the default is returned; an existing
		/// item's value is cast to double.
		/// </summary>
		private double GetLocalServerDouble(string id, double defaultValue)
		{
			if (_LocalServer == null)
			{ return defaultValue;}

			BackboneDataItem item = _LocalServer.Private.FindItem(id);
			if (item == null)
			{
				_LocalServer.AddItem(_LocalServer.Private, new BackboneDataItem(id, defaultValue, BackboneDataType.DoubleDataType));
			}
			else
			{
				return (double)item.Value;
			}
			return defaultValue;
		}
		/// <summary>
		/// This and the next two getters return null unless the selected tab hosts a
		/// DataServerBrowserTab.
		/// </summary>
		private BackboneConnection GetSelectedBackboneConnection()
		{
			if (_MoxieTabControl.SelectedDockWindow != null &&
				_MoxieTabControl.SelectedDockWindow.Content is DataServerBrowserTab)
			{
				return (_MoxieTabControl.SelectedDockWindow.Content as DataServerBrowserTab).GetSelectedBackboneConnection();
			}
			return null;
		}
		private BackboneDataFolder GetSelectedBackboneDataFolder()
		{
			if (_MoxieTabControl.SelectedDockWindow != null &&
				_MoxieTabControl.SelectedDockWindow.Content is DataServerBrowserTab)
			{
				return (_MoxieTabControl.SelectedDockWindow.Content as DataServerBrowserTab).SelectedDataFolder;
			}
			return null;
		}
		private BackboneDataItem GetSelectedBackboneDataItem()
		{
			if (_MoxieTabControl.SelectedDockWindow != null &&
				_MoxieTabControl.SelectedDockWindow.Content is DataServerBrowserTab)
			{
				return (_MoxieTabControl.SelectedDockWindow.Content as DataServerBrowserTab).SelectedDataItem;
			}
			return null;
		}
		/// <summary>
		/// Appends "." and the default extension only when the name contains no dot at all. For
		/// example, "notes" becomes "notes.txt", while "v1.2 draft" is left unchanged. Data server
		/// selections are never changed.
		/// </summary>
		private string GetSelectedFileName()
		{
			if (_MoxieTabControl.SelectedDockWindow != null &&
				_MoxieTabControl.SelectedDockWindow.Content is FileOpenSaveTabPanel)
			{
				if (!string.IsNullOrEmpty(DefaultExtension) && !this.SelectedIsFromBackbone)
				{
					string fn = (_MoxieTabControl.SelectedDockWindow.Content as FileOpenSaveTabPanel).CurrentSelectedFileName;
					if(fn.IndexOf(".") < 0)
					{ fn = string.Format("{0}.{1}", fn, DefaultExtension); }

					return fn;
				}
				else
				{ return (_MoxieTabControl.SelectedDockWindow.Content as FileOpenSaveTabPanel).CurrentSelectedFileName; }
			}
			return string.Empty;
		}
		private string GetSelectedFolderName()
		{
			if (_MoxieTabControl.SelectedDockWindow != null &&
				_MoxieTabControl.SelectedDockWindow.Content is FileOpenSaveTabPanel)
			{ return (_MoxieTabControl.SelectedDockWindow.Content as FileOpenSaveTabPanel).CurrentSelectedFolder; }

			return string.Empty;
		}
		/// <summary>
		/// Only file-system selections in a save dialog get the extension, and only when
		/// Path.GetExtension finds none. For example, "C:\Out\report" with "csv" becomes
		/// "C:\Out\report.csv", because ChangeExtension supplies the dot.
		/// </summary>
		private string GetSelectedFullPath()
		{
			if (_MoxieTabControl.SelectedDockWindow != null)
			{
				FileOpenSaveTabPanel fowt = (_MoxieTabControl.SelectedDockWindow.Content as FileOpenSaveTabPanel);

				if (fowt != null)
				{
					string res = fowt.CurrentItemFullName;
					// Append extension only on save operations.
					if (!this.SelectedIsFromBackbone && !_IsOpenDialog)
					{
						if (string.IsNullOrEmpty(Path.GetExtension(res)))
						{
							res = Path.ChangeExtension(res, DefaultExtension);                        
						}
					}
					return res;
				}
			}
			return string.Empty;
		}
		/// <summary>
		/// Always uses the first data server in the list; returns null when the server or its list
		/// is missing or empty.
		/// </summary>
		private DevComponents.WpfDock.DockWindow InitializeDataServerTab(string defDataServerPath, string _InitialDirectorySelectedItemName)
		{
			if (_LocalServer != null && _LocalServer.DataServers != null && _LocalServer.DataServers.Count > 0)
			{
				BackboneServerIdentifier serverIdentifier = _LocalServer.DataServers[0];
				return AddBackboneTab(serverIdentifier, defDataServerPath, _InitialDirectorySelectedItemName, false);
			}
			return null;
		}
		/// <summary>
		/// A locator argument is used unless _InitialDirectory is already a locator, in which case
		/// that one wins. A file path is made absolute first (an invalid path becomes empty) and is
		/// likewise replaced by a file-system _InitialDirectory.
		/// </summary>
		private string InitializeDefaultDirectory(string directory)
		{
			// See if the path is a Locator.
			if (LocatorTokenizer.IsLocator(directory))
			{
				// If directory for data server is not set yet and initial directory is a locator then usethe one passed in,
				if ((string.IsNullOrEmpty(_InitialDirectory) || !LocatorTokenizer.IsLocator(_InitialDirectory)))
				{ 
					SetInitialDataServerDirectory(directory);
					return directory;
				}
				else if (!string.IsNullOrEmpty(_InitialDirectory))
				{
					// _InitialDirectory is set and is a locator so use that one.
					SetInitialDataServerDirectory(_InitialDirectory);
					return _InitialDirectory;
				}
			}
			else
			{
				// Path is a file system path.
				try
				{ directory = Path.GetFullPath(directory); }
				catch (Exception)
				{ directory = string.Empty; }
				
				if ((string.IsNullOrEmpty(_InitialDirectory) || LocatorTokenizer.IsLocator(_InitialDirectory)))
				{
					SetInitialFileDirectory(directory);
					return directory;
				}
				else if (!string.IsNullOrEmpty(_InitialDirectory))
				{
					// _InitialDirectory is set and is a file system path so use that one.
					SetInitialFileDirectory(_InitialDirectory);
					return _InitialDirectory;
				}
			}

			return string.Empty;
		}
		/// <summary>
		/// Returns null when the local file system is not to be shown.
		/// </summary>
		private DevComponents.WpfDock.DockWindow InitializeFileSystemTab(string defLocalPath, string _InitialDirectorySelectedItemName)
		{
			if (_ShowLocalFileSystem)
			{
				return AddFileSystemTab(defLocalPath, _InitialDirectorySelectedItemName);
			}
			return null;
		}
		/// <summary>
		/// Removes every existing copy (exact, case-sensitive match), inserts the path at the
		/// front, and trims the list to 15 entries. Example: [A, B, C] with B gives [B, A, C].
		/// </summary>
		private void MakeSelectionMostRecent(string newPath)
		{
			if (string.IsNullOrEmpty(newPath)) {return;}

			// Make the new directory the most recent.
			while (_RecentPaths.IndexOf(newPath) >= 0) { _RecentPaths.Remove(newPath); }

			_RecentPaths.Insert(0, newPath);

			// Only show last 15.
			while (_RecentPaths.Count > 15)
			{
				_RecentPaths.RemoveAt(_RecentPaths.Count - 1);
			}
			_PathInput.Text = newPath;
		}
		/// <summary>
		/// A folder without an access-attributes entry counts as fully accessible. Otherwise all
		/// READ_WRITE bits must be set, or an error box is shown and false is returned.
		/// </summary>
		private bool NotARestrictedFolder(BackboneDataFolder selectedFolder)
		{
			AccessAttributes aaAttributes;
			MetaDataField searchResult;
			if (selectedFolder.SystemMetadata.TryGetValue("AccessAttributes", out searchResult) &&
				searchResult.DataType == BackboneDataType.AccessAttributesDataType)
			{
				aaAttributes = (AccessAttributes)searchResult.Value;
			}
			else
			{
				aaAttributes = AccessAttributes.ALL;
			}

            if ((aaAttributes & AccessAttributes.READ_WRITE) != AccessAttributes.READ_WRITE)
            {
                System.Windows.MessageBox.Show(Daltemex.Controls.Properties.Resources.UnableToSaveFileToTheCurrentlySelectedFolder, Daltemex.Controls.Properties.Resources.AccessDenied, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return false;
            }

			// Everything OK, select dataItem.
			return true;
		}
		private void Ok_Click(object sender, RoutedEventArgs e)
		{
			CloseDialog();
		}
		/// <summary>
		/// The backbone flag must be set first, because GetSelectedFileName and GetSelectedFullPath
		/// both read SelectedIsFromBackbone.
		/// </summary>
		private void PrepareSelectedInfo()
		{
			_SelectedIsFromBackbone = (_MoxieTabControl.SelectedDockWindow != null && _MoxieTabControl.SelectedDockWindow.Content is DataServerBrowserTab);
			_SelectedItemFolder     = GetSelectedFolderName();
			_SelectedItemName       = GetSelectedFileName();

			// Multi-select files.
			_SelectedItems.Clear();
			FileOpenSaveTabPanel fos = (_MoxieTabControl.SelectedDockWindow.Content as FileOpenSaveTabPanel);
			if (fos != null)
			{
				foreach (string newItem in fos.SelectedItems())
				{
					_SelectedItems.Add(newItem);
				}
			}

			// Build full path name.
			// Passing multiple items leaves _SelectedItemFullName unchanged.
			if (_SelectedItems.Count <= 1)
			{
				_SelectedItemFullName = GetSelectedFullPath();
			}

			if (this.SelectedIsFromBackbone)
			{
				_SelectedBackboneDataFolder = GetSelectedBackboneDataFolder();
				_SelectedBackboneConnection = GetSelectedBackboneConnection();
			}
		}
		/// <summary>
		/// Reads the stored paths and tab; a missing tab value counts as "0". A non-empty
		/// _InitialDirectory replaces the stored path of its kind. Example: with stored tab "1", a
		/// server present and the local file system shown, both tabs are created and the
		/// file-system tab is activated.
		/// </summary>
		private void RestoreLastUsedPathsAndTab(bool showLocalFileSystem)
		{
			string dataServerPath = GetBackboneValue(LastDataServerPathId);
			string selectedTab    = GetBackboneValue(LastOpenTabId) == string.Empty ? "0" : GetBackboneValue(LastOpenTabId);
			string fileSystemPath = GetBackboneValue(LastFileSystemPathId);
			_OriginalPathsRestored = true;

			if (!string.IsNullOrEmpty(_InitialDirectory))
			{
				if (LocatorTokenizer.IsLocator(_InitialDirectory))
				{ dataServerPath = _InitialDirectory; }
				else
				{ fileSystemPath = _InitialDirectory; }
			}

			// When the local file system is hidden, only the data server tab is created, and no
			// tab is explicitly activated.
			if (!showLocalFileSystem)
			{
				InitializeDataServerTab(dataServerPath, _InitialDirectorySelectedItemName);
			}
			else
			{
				DevComponents.WpfDock.DockWindow serverTab = null;
				DevComponents.WpfDock.DockWindow fsTab = null;
				if (!_OnlyShowLocalFileSystem)
				{
					serverTab = InitializeDataServerTab(dataServerPath, _InitialDirectorySelectedItemName);
				}
				if (showLocalFileSystem)
				{
					fsTab = InitializeFileSystemTab(fileSystemPath, _InitialDirectorySelectedItemName);
				}

				if (selectedTab == "0")
				{
					if (serverTab != null)
					{ SetActiveView(serverTab); }
				}
				else
				{
					if (fsTab != null)
					{SetActiveView(fsTab); }
				}
			}

			AddFiltersToTabs();
			// Assigning the property again runs its setter, which pushes the flag to the tabs just
			// created.
			this.AllowMultiSelect = this._AllowMultiSelect;
		}
		/// <summary>
		/// Counterpart of restore: a locator folder updates the server path with tab "0"; anything
		/// else updates the file path with tab "1".
		/// </summary>
		private void SaveLastUsedPathsAndTabSettings()
		{
			if (_LocalServer == null) { return; }

			if (LocatorTokenizer.IsLocator(this.SelectedItemFolder))
			{
				UpdateBackboneValue(LastDataServerPathId, this.SelectedItemFolder);
				UpdateBackboneValue(LastOpenTabId, "0");
			}
			else
			{
				UpdateBackboneValue(LastFileSystemPathId, this.SelectedItemFolder);
				UpdateBackboneValue(LastOpenTabId, "1");
			}
		}
		/// <summary>
		/// Overwrites an existing item or creates a new one, unlike GetLocalServerDouble, which
		/// never overwrites.
		/// </summary>
		private void SaveLocalServerDouble(string id, double value)
		{
			if (_LocalServer == null) { return; }

			BackboneDataItem item = _LocalServer.Private.FindItem(id);
			if (item == null)
			{
				_LocalServer.AddItem(_LocalServer.Private, new BackboneDataItem(id, value, BackboneDataType.DoubleDataType));
			}
			else
			{
				item.Value = value;
			}
		}
		/// <summary>
		/// Selects the tab, updates the title, focuses it and recomputes the Select button for its
		/// panel.
		/// </summary>
		private void SetActiveView(DevComponents.WpfDock.DockWindow dw)
		{
			if (dw != null)
			{
				_MoxieTabControl.TabWindowGroup.SelectedItem = dw;
			    this.ShowDialogTitle(dw);
			    dw.Focus();
				CheckForValidSelection(dw.Content as FileOpenSaveTabPanel);
			}
		}
		/// <summary>
		/// Acts only on the first data server tab, and also makes that tab active.
		/// </summary>
		private void SetInitialDataServerDirectory(string initialDirectory)
		{
			foreach (DevComponents.WpfDock.DockWindow dw in _MoxieTabControl.TabWindowGroup.Items)
			{
				DataServerBrowserTab dstab = dw.Content as DataServerBrowserTab;
				if (dstab != null)
				{
					dstab.InitialDirectory = initialDirectory;
					this.SetActiveView(dw);
					break;
				}
			}
		}
		private void SetInitialDataServerSelectedItem(string selectedItemName)
		{
			foreach (DevComponents.WpfDock.DockWindow dw in _MoxieTabControl.TabWindowGroup.Items)
			{
				DataServerBrowserTab dstab = dw.Content as DataServerBrowserTab;
				if (dstab != null)
				{
					dstab.SetSelectedItem(selectedItemName);
					break;
				}
			}
		}
		/// <summary>
		/// The tab is activated before its directory is assigned; an empty path does nothing.
		/// </summary>
		private void SetInitialFileDirectory(string initialDirectory)
		{
			if (string.IsNullOrEmpty(initialDirectory)) {return;}

			foreach (DevComponents.WpfDock.DockWindow dw in _MoxieTabControl.TabWindowGroup.Items)
			{
				if (dw.Content is FileSystemBrowserTab)
				{
					FileSystemBrowserTab fstab = dw.Content as FileSystemBrowserTab;
					this.SetActiveView(dw);
					fstab.InitialDirectory = initialDirectory;
					break;
				}
			}
		}
		private void SetInitialSelectedFileItem(string selectedItemName)
		{
			if (string.IsNullOrEmpty(selectedItemName)) { return; }

			foreach (DevComponents.WpfDock.DockWindow dw in _MoxieTabControl.TabWindowGroup.Items)
			{
				if (dw.Content is FileSystemBrowserTab)
				{
					FileSystemBrowserTab fstab = dw.Content as FileSystemBrowserTab;
					fstab.SetSelectedItem(selectedItemName);
					break;
				}
			}
		}
		/// <summary>
		/// The kind of path is decided by the current text of the path box. A locator navigates the
		/// data server tab and goes to the top of the recent list. A file path is added to the list
		/// only if the directory exists, but navigation is tried either way.
		/// </summary>
		private void SetSelectPath(string newPath)
		{
			if (string.IsNullOrEmpty(newPath)) { return; }

			_RecentPathNavigated = newPath;
			if (LocatorTokenizer.IsLocator(_PathInput.Text))
			{
				if (_LocalServer != null)
				{
				    BackboneDataPointer ptr = _LocalServer.ResolvePointer(newPath);
                    if (ptr != null)
                    {
                        this.MakeSelectionMostRecent(newPath);
                    }
				    
                    SetInitialDataServerDirectory(newPath);
				    this.MakeSelectionMostRecent(newPath);
				}
			}
			else
			{
				// Path is file system.
				if (System.IO.Directory.Exists(newPath))
				{ this.MakeSelectionMostRecent(newPath); }

				SetInitialFileDirectory(newPath);
			}
		}
		/// <summary>
		/// Creates a string item only when none exists and returns the given value. An existing
		/// item is left unchanged and its value is returned, so this never overwrites.
		/// </summary>
		private string SetupBackboneDataItem(string id, string value)
		{
			if (_LocalServer == null)
			{ return value; }

			string newValue = value;
			BackboneDataItem item = _LocalServer.Private.FindItem(id);
			if (item == null)
			{
				_LocalServer.AddItem(_LocalServer.Private, new BackboneDataItem(id, value, BackboneDataType.StringDataType));
			}
			else
			{
				newValue = (string)item.Value;
			}
			return newValue;
		}
		/// <summary>
		/// Example: title "Open" with the tab "Local Computer" gives "Open - Local Computer".
		/// </summary>
		private void ShowDialogTitle(DevComponents.WpfDock.DockWindow dw)
		{
			if (dw != null)
			{
				Title = string.Format("{0} - {1}", _DialogTitle, dw.Header);
			}
		}
		/// <summary>
		/// Removing with a new delegate works because delegates for the same target and method
		/// compare equal.
		/// </summary>
		private void ShutDownOpenTabs()
		{
			_MoxieTabControl.MoxieTabActivatedEvent -= new RoutedEventHandler(_MoxieTabControl_MoxieTabActivatedEvent);

			foreach (DevComponents.WpfDock.DockWindow dw in _MoxieTabControl.TabWindowGroup.Items)
			{
				if (dw.Content is FileOpenSaveTabPanel)
				{
					FileOpenSaveTabPanel fs = dw.Content as FileOpenSaveTabPanel;
					if (fs != null)
					{
						fs.SelectionChanged -= fs_SelectionChanged;
						fs.UserDoubleClicked -= UserDoubleClicked;
						fs.Close();
					}
					// Clearing Content drops the window's reference to the closed panel.
					dw.Content = null;  // Remove the reference to the tab control.
				}
			}
		}
		/// <summary>
		/// Besides checking, a match also activates the matching tab.
		/// </summary>
		private bool TabExists(string serverName)
		{
			foreach (DevComponents.WpfDock.DockWindow dw in _MoxieTabControl.TabWindowGroup.Items)
			{
				if (dw.Content is DataServerBrowserTab && dw.Header.Equals(serverName))
				{
					SetActiveView(dw);
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Overwrites an existing item; a missing item is created through SetupBackboneDataItem.
		/// </summary>
		private void UpdateBackboneValue(string id, string NewValue)
		{
			if (_LocalServer == null) { return; }

			BackboneDataItem item = _LocalServer.Private.FindItem(id);
			if (item != null)
			{
				item.Value = NewValue;
			}
			else
			{
				SetupBackboneDataItem(id, NewValue);
			}
		}

		// Event Handlers
		private void UserDoubleClicked(object sender, EventArgs e)
		{
			// Allow the double click to simulate a Select button click only if the button is enabled.
			// This would prevent a scenario where double clicking a data server in the server tree would choose the server as the final selection.
			if (_btnSelect.IsEnabled)
			{
				CloseDialog();
			}
		}
		/// <summary>
		/// Runs on every close attempt and stores the current width and height.
		/// </summary>
		private void Window_Closing(object sender, CancelEventArgs e)
		{
			SaveLocalServerDouble(_DialogWidthId, this.Width);
			SaveLocalServerDouble(_DialogHeightId, this.Height);
		}
		private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Do this to remove the minimize button from a WPF dialog.
			if ((bool)e.NewValue && _FirstTime)
			{
				WindowHelper.RemoveMinMax(this);
				_FirstTime = false;
			}
		}
		/// <summary>
		/// Tabs are created only here, so properties set between construction and showing the
		/// window take effect on them.
		/// </summary>
		void Window_Loaded(object sender, RoutedEventArgs e)
		{
			System.Windows.Forms.Application.EnableVisualStyles();

			RestoreLastUsedPathsAndTab(_ShowLocalFileSystem);

		}
		/// <summary>
		/// _ActivePanel is set first, because FolderSelectionChanged acts only on the active panel.
		/// </summary>
		void _MoxieTabControl_MoxieTabActivatedEvent(object sender, RoutedEventArgs e)
		{
			DevComponents.WpfDock.DockWindow dw = sender as DevComponents.WpfDock.DockWindow;
			if (dw != null)
			{
				_ActivePanel = dw.Content as FileOpenSaveTabPanel;
                CheckForValidSelection(dw.Content as FileOpenSaveTabPanel); 
				FolderSelectionChanged(_ActivePanel);


			}
		}
		/// <summary>
		/// Navigates to whatever text is in the box once the drop-down closes.
		/// </summary>
		private void _PathInput_DropDownClosed(object sender, EventArgs e)
		{
			SetSelectPath(_PathInput.Text);
		}
		/// <summary>
		/// Puts the last navigated path back into the box when it gains focus.
		/// </summary>
		private void _PathInput_GotFocus(object sender, RoutedEventArgs e)
		{
			if (!string.IsNullOrEmpty(_RecentPathNavigated))
			{
				_PathInput.Text = _RecentPathNavigated;
			}
		}
		/// <summary>
		/// Pressing Return navigates to the typed path.
		/// </summary>
		private void _PathInput_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			ComboBox cb = sender as ComboBox;
			string text = cb.Text;

			if (e.Key == Key.Return)
			{
				SetSelectPath(_PathInput.Text);
			}
		}
		private void _PathInput_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
		}

		/// <summary>
		/// View mode passed to the file-system tab as its DefaultView.
		/// </summary>
		public enum FileViews
		{
			LargeIcon,
			Details,
			SmallIcon,
			List,
			Thumbnails
		}
	}
}
