/*
 * Runs the server-browsing side of a data-manager module. It connects one connection's copy, move,
 * promotion, import, export and file-transfer events to a tree and grid panel, a status bar and
 * modal progress windows, and it implements the panel's commands: create, delete, rename, paste,
 * promote, open, preview and metadata editing. Long operations are tagged with a Guid kept in
 * _PendingOperations. Workspace imports and exports are also registered with a background monitor,
 * so a closed progress window can be reopened while the work goes on. The export file move runs on
 * a thread-pool thread, so the completion helpers check Dispatcher access and re-post themselves
 * before touching windows or the status bar. Uploads are tracked per FileImport batch and as rows
 * in a shared transfer-grid collection whose row count sizes the grid.
 */
namespace Daltemex.DataManager
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Collections.Specialized;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Threading;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using System.Windows.Documents;
	using System.Windows.Input;
	using System.Windows.Media.Animation;
	using System.Windows.Threading;

	using QuaneniaSoftware.Windows.Controls.Navigation;

	using DevComponents.WpfDock;

	using Daltemex.BackboneShared;
	using Daltemex.Common;
	using Daltemex.Controls;
	using Daltemex.Controls.Dialogs;
	using Daltemex.Data;
	using Daltemex.DataManager.Properties;
	using Daltemex.DataManager.Views;
	using Daltemex.Module;
	using Daltemex.Presentation;
	using Action = System.Action;

	using Syncfusion.Windows.Controls.Grid;

	/// <summary>
	/// Derives from DependencyObject so the explorer can hold dependency properties. That lets
	/// TreeSelectedItem be the target of a one-way binding to the panel's tree view and receive
	/// change callbacks.
	/// </summary>
	public sealed class ServerExplorer : DependencyObject
	{
		/// <summary>
		/// Defaults to an empty string. Its change callback has an empty body, so setting this
		/// property only stores the value.
		/// </summary>
		public static readonly DependencyProperty StatusBarMessageProperty = DependencyProperty.Register(
			"StatusBarMessage",
			typeof(string),
			typeof(ServerExplorer),
			new UIPropertyMetadata(string.Empty, StatusBarMessagePropertyChanged));

		/// <summary>
		/// Bound one-way to the tree view's SelectedItem in IntializeUIReferences. Its change
		/// callback splits each new value into TreeSelectedFolder and TreeSelectedDataItem.
		/// </summary>
		public static readonly DependencyProperty TreeSelectedItemProperty = DependencyProperty.Register(
			"TreeSelectedItem",
			typeof(object),
			typeof(ServerExplorer),
			new UIPropertyMetadata(null, TreeSelectedItemPropertyChanged));

		/// <summary>
		/// Passed with every read and write of the last-used-path setting, so GetLastPath and
		/// UpdateLastPath must use the same version to find each other's value. It is static but
		/// not readonly, so replacing it changes which stored value is found.
		/// </summary>
		public static Version SettingsVersion = new Version(6, 3);

		public readonly string LastPathUsedSettingName = "lastUsedPath";

		/// <summary>
		/// Paths here are separated by '|' and start with "||" at the root. This one is copied into
		/// _PathToWorkspacesFolder and resolved by DoNewWorkspace.
		/// </summary>
		public readonly string SuffixPathToWorkspaces = "||Data|Workspaces";

		/// <summary>
		/// Stored without the dot. GetFilePathToExport appends ".mxd" when the chosen name doesn't
		/// already end in these letters, and SetPropertiesOnDialogWindow gives it to the file
		/// dialog as the default extension.
		/// </summary>
		public readonly string WorkspaceExportFileDefaultExtension = "mxd";

		/// <summary>
		/// Appended to a localized description to form a "description|pattern" filter entry for the
		/// file dialog.
		/// </summary>
		public readonly string WorkspaceExportFileExtensionFilter = "|*.mxd";

		/// <summary>
		/// IsDeploymentFolder compares this against a folder's whole full path, ignoring case, so
		/// only that exact folder matches and none of its subfolders do.
		/// </summary>
		private const string DeploymentFolderFullPath = "||Data|Deployments";

		private const string DraftFolderName = "Draft";

		/// <summary>
		/// This and ReleaseSheets are matched as path endings by IsFolderSheetFolderEx. A Sheets
		/// folder therefore counts only when it sits directly under a folder named Draft or
		/// Release.
		/// </summary>
		private const string DraftSheets = "Draft|Sheets";

		/// <summary>
		/// The upload-progress, upload-complete and download-progress handlers ignore items whose
		/// full path starts with this prefix or with SystemPrefix, so those items never get
		/// transfer-grid rows.
		/// </summary>
		private const string NetworkPrefix = "||Network";

		private const string ReleaseFolderName = "Release";

		private const string ReleaseSheets = "Release|Sheets";

		private const string ScriptingFolderName = "Scripting";

		private const string SheetsFolderName = "Sheets";

		private const string SystemPrefix = "||System";

		private static readonly string[] _ScriptingSubFolderNames = { "Scripts", "Tasks" };

		/// <summary>
		/// The order matters. IsFolderSheetFolder reads index 7 as the sheets folder name, and
		/// CreateWorkspaceFolderStructure creates these subfolders in this order under each area
		/// folder, so inserting or reordering entries changes both.
		/// </summary>
		private static readonly string[] _WorkspaceSubFolderNames = { "Files", "Layouts", "Playlists", "Schedules", "Resources", "Maps", "Scripting", "Sheets" };

		/// <summary>
		/// Keyed, ignoring case, by the prospective full path (folder path, '|', new name). Each
		/// entry holds the folder and the new name until the server reports that the path is free.
		/// </summary>
		private readonly Dictionary<string, Tuple<BackboneDataFolder, string>> _PendingNameChanges;

		/// <summary>
		/// Holds one FileImport per upload batch. Connection_UploadComplete removes a batch once
		/// every item in it has succeeded, and CheckForPendingFilesOnConnectionLost clears the
		/// whole list when transfers were still running.
		/// </summary>
		private readonly List<FileImport> _PendingFileImports = new List<FileImport>();

		/// <summary>
		/// Item source of the file-transfer grid. Rows are matched by pointer Guid plus transfer
		/// direction, and the row count drives the grid height in AdjustTransferGridSize.
		/// </summary>
		private readonly ObservableCollection<FileItemTransferProgress> _PendingTransferItems = new ObservableCollection<FileItemTransferProgress>();

		private DispatcherTimer _previewWindowResizeTimer;

		/// <summary>
		/// Holds the most recent previewable selection. Whichever selection timer fires next reads
		/// this field, not the item that was selected when that timer started.
		/// </summary>
		private BackboneDataItem _selectedItem;

		/// <summary>
		/// Kept after the modal window closes while the export is still running. This lets the
		/// completion and error handlers update its view model and reopen the window if it is
		/// hidden.
		/// </summary>
		private ExportWorkspaceProgress _ExportWorkspaceProgressDialog;

		/// <summary>
		/// Only the constructor that takes a status bar creates it. Otherwise it stays null, which
		/// IsImportExportOperationInProgress checks before using it.
		/// </summary>
		private readonly BackgroundOperationMonitor _backgroundMonitor;

		private ImportWorkspaceProgress _ImportWorkspaceProgressDialog;

		private DataPanelDM _DataManagerPanel;

		public Breadcrumb _NavigationBarMaster;

		/// <summary>
		/// Replaced on each DoPromote call and shown by the promotion dialog.
		/// Connection_PromotionCompleted writes status and results into it and returns at once
		/// while it is still null.
		/// </summary>
		private PromotionProgressData promotionData;

		private string _ExportFilePath;

		private AddInBase _ModuleRef;

		private string _PathToWorkspacesFolder;

		/// <summary>
		/// Maps an operation Guid to the export destination path, or to a plain label for import,
		/// copy, move and promotion. Completion handlers remove entries by the Guid carried in
		/// UserState.
		/// </summary>
		private Dictionary<Guid, string> _PendingOperations;

		private PromotionResultDialog _PromotionDialogWindow;

		private StatusBarDM _StatusBarDM;

		private OnDemandThumbnailGenerator _thumbnailGenerator;
		/// <summary>
		/// Set by Dialog_CellSelectedEvent and read by DoSelect, which may run later from
		/// SheetLoadedEvent. It must contain a '!' separating the pointer part from the cell part.
		/// </summary>
		string fullPath;

		/// <summary>
		/// This constructor leaves _StatusBarDM and _backgroundMonitor null and subscribes only to
		/// copy and promotion completion. Members that use the status bar or the monitor (export,
		/// import, upload, CanClose) therefore depend on the other constructor. navBar and
		/// moduleRef are stored without null checks.
		/// </summary>
		public ServerExplorer(DockWindow dw, BackboneConnection connection, LocalBackboneServer localServer, Breadcrumb navBar, AddInBase moduleRef)
		{
			if (dw == null)
			{
				// ArgumentNullException takes this single string as the parameter name, so the
				// text shows up as ParamName, not as the message.
				throw new ArgumentNullException("dw Display Dock Window");
			}

			if (connection == null)
			{
				throw new ArgumentNullException("connection");
			}

			if (localServer == null)
			{
				throw new ArgumentNullException("localServer");
			}

			this._NavigationBarMaster = navBar;
			this.DisplayDockWindow = dw;
			this.Connection = connection;
			this.ServerIdentifier = connection.ServerIdentifier;
			// Ignoring case lets renames that differ only in letter case share one pending entry,
			// and makes lookups by a resolved path match regardless of case.
			this._PendingNameChanges = new Dictionary<string, Tuple<BackboneDataFolder, string>>(StringComparer.OrdinalIgnoreCase);
			this._PendingOperations = new Dictionary<Guid, string>();
			this._PathToWorkspacesFolder = this.SuffixPathToWorkspaces;
			this.LocalServer = localServer;
			this._ModuleRef = moduleRef;
			// Must run before the panel event subscriptions below because it assigns
			// _DataManagerPanel. It expects the dock window content to be a DockPanel holding
			// children with the expected Uids.
			this.IntializeUIReferences();

			Connection.CopyCompleted += Connection_CopyCompleted;
			Connection.PromotionCompleted += Connection_PromotionCompleted;
			_thumbnailGenerator = new OnDemandThumbnailGenerator(Connection);
			_DataManagerPanel.SelectionChanged += _DataManagerPanel_SelectionChanged;
			_DataManagerPanel.GridSelectionChanged += _DataManagerGridPanel_SelectionChanged;
		}

		/// <summary>
		/// This constructor supports the full feature set: status bar, background monitor, transfer
		/// grid and import/export events. _ModuleRef stays null here, so the file dialogs receive a
		/// null module reference. statusBar is dereferenced below without a check, so it must not
		/// be null.
		/// </summary>
		public ServerExplorer(DockWindow dw, BackboneConnection connection, LocalBackboneServer localServer, StatusBarDM statusBar)
		{
			if (dw == null)
			{
				throw new ArgumentNullException("dw Display Dock Window");
			}

			if (connection == null)
			{
				throw new ArgumentNullException("connection");
			}

			if (localServer == null)
			{
				throw new ArgumentNullException("localServer");
			}

			this.DisplayDockWindow = dw;
			this.Connection = connection;
			_StatusBarDM = statusBar;
			this.ServerIdentifier = connection.ServerIdentifier;
			this._PathToWorkspacesFolder = this.SuffixPathToWorkspaces;
			this._PendingNameChanges = new Dictionary<string, Tuple<BackboneDataFolder, string>>(StringComparer.OrdinalIgnoreCase);
			this._PendingOperations = new Dictionary<Guid, string>();
			this.LocalServer = localServer;
			this.IntializeUIReferences();
			
			Connection.CopyCompleted += Connection_CopyCompleted;
			Connection.MoveCompleted += Connection_MoveCompleted;
			Connection.PromotionCompleted += Connection_PromotionCompleted;
			Connection.ExportCompleted += Connection_ExportCompleted;
			Connection.ImportCompleted += Connection_ImportCompleted;
			Connection.UploadProgress += Connection_UploadProgress;
			Connection.UploadComplete += Connection_UploadComplete;
			Connection.DownloadComplete += Connection_DownloadComplete;
			Connection.DownloadProgress += Connection_DownloadProgress;
			// The monitor reports progress text through the status bar's UpdateProgressText
			// method.
			_backgroundMonitor = new BackgroundOperationMonitor(_StatusBarDM.UpdateProgressText);
			// A double-click on the status bar reopens the window of a running import or export,
			// without asking first.
			_StatusBarDM.MouseDoubleClick += _StatusBarDM_MouseDoubleClick;
			// Losing any part of the data server connection fails the running import or export
			// through HandleDataServerConnectionLost.
			Connection.LocalServer.IsDataServerConnectedChanged +=
				LocalServer_IsDataServerConnectedChanged;

			_thumbnailGenerator = new OnDemandThumbnailGenerator(Connection);

			// When the data server changes, LocalServer is replaced by the event sender.
			LocalServer.DataServerChangeDetected += this.LocalServer_DataServerChangeDetected;
			_DataManagerPanel.SelectionChanged += _DataManagerPanel_SelectionChanged;
			_DataManagerPanel.GridSelectionChanged += _DataManagerGridPanel_SelectionChanged;
		}

		private delegate void Del();

		/// <summary>
		/// Wraps parameterless methods so they can be queued with Dispatcher.BeginInvoke.
		/// </summary>
		private delegate void ProcessDelegate();

		/// <summary>
		/// Selects the file-dialog settings in SetPropertiesOnDialogWindow.
		/// </summary>
		private enum WorkType
		{
			ImportWorkspace,
			ExportWorkspace,
			ImportScripts,
			ExportScripts,
			ImportItems
		}

		public BackboneConnection Connection { get; private set; }

		public string DataManagerMessageBoxCaption
		{
			get
			{
				return Daltemex.DataManager.Properties.Resources.ModuleName;
			}
		}

		public DockWindow DisplayDockWindow { get; private set; }

		public bool IsZoomEnabled
		{
			get
			{
				return false;
			}
		}

		public LocalBackboneServer LocalServer { get; private set; }

		/// <summary>
		/// Builds the default name from the Workspace resource plus a space and the local user
		/// name, or just the resource text when there is no local server. For resource "W" and user
		/// "u" the result is "W u". NameGenerator then makes it unique inside the parent folder.
		/// </summary>
		public string NewWorkspaceDefaultName
		{
			get
			{
				if (this.LocalServer == null)
				{
					return Resources.Workspace;
				}

				return Resources.Workspace + " " + this.LocalServer.UserName;
			}
		}

		public List<ISupportsMetadata> SelectedItems
		{
			get
			{
				return this._DataManagerPanel.CurentSelectionList;
			}
		}

		public BackboneServerIdentifier ServerIdentifier { get; private set; }

		public string StatusBarMessage
		{
			get
			{
				return (string)this.GetValue(StatusBarMessageProperty);
			}

			set
			{
				this.SetValue(StatusBarMessageProperty, value);
			}
		}

		public BackboneDataItem TreeSelectedDataItem { get; set; }

		public BackboneDataFolder TreeSelectedFolder { get; set; }

		public object TreeSelectedItem
		{
			get
			{
				return this.GetValue(TreeSelectedItemProperty);
			}

			set
			{
				this.SetValue(TreeSelectedItemProperty, value);
			}
		}

		public DataPanelDM DataManagerPanel
		{
			get
			{
				return _DataManagerPanel;
			}
		}

		/// <summary>
		/// Creates a sheet item, appends it to the folder and optionally publishes it. It returns
		/// null when the append is refused, so callers must handle null, as
		/// CreateWorkspaceFolderStructure does.
		/// </summary>
		public BackboneDataItem CreateDataSheet(BackboneDataFolder parentFolder, string sheetName, bool publishImediate)
		{
			if (parentFolder == null)
			{
				throw new ArgumentNullException("parentFolder of DataSheet");
			}

			// Both branches go through NameGenerator, so a name already used in the folder is
			// replaced by a generated unique one. A null or empty name falls back to the Sheet
			// resource.
			if (string.IsNullOrEmpty(sheetName))
			{
				sheetName = NameGenerator.GetNewName(parentFolder, Resources.Sheet);
			}
			else
			{
				sheetName = NameGenerator.GetNewName(parentFolder, sheetName);
			}

			BackboneDataSheet sheet = new BackboneDataSheet();
			BackboneDataItem dataItem = new BackboneDataItem(sheetName, sheet, BackboneDataType.DataSheetDataType);
			// Permissions are applied before the item is appended, so the published item carries
			// them.
			Daltemex.Controls.BackboneDataPermissions.ApplyAllPermissions(dataItem);

			// The sheet gets one cell at (1,1) before it is appended.
			CellLocation location = new CellLocation(1, 1);
			sheet.CreateCell(location);

			if (!Connection.TryAppendPublishItem(parentFolder, dataItem))
			{
				ShowInsufficentPermissionMessage();
				return null;
			}

			// Passing false lets the caller publish the folder once after adding several sheets,
			// as CreateWorkspaceFolderStructure does.
			if (publishImediate)
			{
				Connection.PublishFolder(parentFolder);
			}

			return dataItem; 
		}

		/// <summary>
		/// Empties the transfer-grid rows and collapses the grid row to zero height.
		/// </summary>
		public void DoClearCompletedItems()
		{
			_PendingTransferItems.Clear();
			AdjustTransferGridSize(true);
		}

		public void DoCollapseFolder()
		{
			this._DataManagerPanel.CurentTVICollapse(2);
		}

		/// <summary>
		/// Deletes the selected folders and items after checking delete permission for each one. It
		/// asks for one confirmation for a multi-selection, or a specific confirmation for a single
		/// entry.
		/// </summary>
		public void DoDelete()
		{
			MessageBoxResult res = MessageBoxResult.No;

			List<ISupportsMetadata> cvlDelFold = new List<ISupportsMetadata>();

			// Works on a copy, so any change to the panel's list during the deletions doesn't
			// affect the loop.
			List<ISupportsMetadata> list = this._DataManagerPanel.CurentSelectionList.ToList();

			// Each entry is checked for delete permission. Refused entries get a message and are
			// left out of cvlDelFold.
			foreach (var item in list)
			{
				if (item is BackboneDataFolder)
				{
					var folder = item as BackboneDataFolder;

					if (this.Connection.CanDelete(folder.Pointer))
					{
						cvlDelFold.Add(item);
					}
					else
					{
						MessageBox.Show(
							string.Format(
								Resources.InfoMessageNoPermissionsToDelete,
								Daltemex.DataManager.Properties.Resources.Folder.ToLower(),
								folder.Name,
								Environment.NewLine,
								'\t'), this.DataManagerMessageBoxCaption);
					}
				}

				if (item is BackboneDataItem)
				{
					var dataItem = item as BackboneDataItem;

					if (Connection.CanDelete(dataItem.Pointer))
					{
						cvlDelFold.Add(item);
					}
					else
					{
						MessageBox.Show(
							string.Format(
								Resources.InfoMessageNoPermissionsToDelete,
								Daltemex.DataManager.Properties.Resources.Item.ToLower(),
								dataItem.Name,
								Environment.NewLine,
								'\t'),
							this.DataManagerMessageBoxCaption);
					}
				}
			}

			int cvlDelFoldCount = cvlDelFold.Count;

			// With more than one deletable entry, a single Yes/No covers them all. A Yes stays in
			// res for every entry in the loop below, and No ends the method. With no deletable
			// entries the loop below does nothing.
			if (cvlDelFoldCount > 1)
			{
				res = MessageBox.Show(
					Application.Current.MainWindow,
					string.Format(
						Daltemex.DataManager.Properties.Resources.ConfirmTextMultiSelection, cvlDelFoldCount),
					Daltemex.DataManager.Properties.Resources.ConfirmCaptionMultiSelection,
					MessageBoxButton.YesNo,
					MessageBoxImage.Exclamation,
					MessageBoxResult.No);

				if (res == MessageBoxResult.No)
				{
					return;
				}
			}

			for (int n = 0; n < cvlDelFold.Count; n++)
			{
				var folder = cvlDelFold[n] as BackboneDataFolder;
				if (folder != null)
				{
					string typeOfDelete;
					string inBetween = string.Empty;
					
					// Per-entry confirmation happens only when exactly one entry is deletable.
					// With several, res still holds the earlier Yes.
					if (cvlDelFoldCount == 1)
					{
						// A workspace folder gets the extra WorkspaceAdditional text inserted
						// after the type word in the confirmation.
						if (DataUtil.IsWorkspace(folder))
						{
							typeOfDelete = Daltemex.DataManager.Properties.Resources.Workspace;
							inBetween = string.Format(" {0}", Resources.WorkspaceAdditional);
						}
						else
						{
							typeOfDelete = Daltemex.DataManager.Properties.Resources.Folder;
						}

						res = MessageBox.Show(
							string.Format(
								Resources.ConfirmTextDeleteItemOrFolder,
								typeOfDelete.ToLower() + inBetween,
								folder.Name,
								Environment.NewLine,
								'\t'),
							string.Format(
								Resources.ConfirmCaptionDeleteItemOrFolder,
								typeOfDelete),
							MessageBoxButton.YesNo,
							MessageBoxImage.Exclamation,
							MessageBoxResult.No);
					}

					if (res == MessageBoxResult.Yes)
					{
						try
						{
							Connection.Delete(folder.Pointer);
						}
						catch (Exception ex)
						{
							MessageBox.Show(Resources.ErrorWhileDeleting + "\n " + ex.Message);
							// Rethrown after the message, so the remaining entries are not deleted
							// and the caller sees the exception.
							throw;
						}
					}
				}
				else
				{
					var item = cvlDelFold[n] as BackboneDataItem;
					if (item != null)
					{
						if (cvlDelFoldCount == 1)
						{
							res = MessageBox.Show(
								string.Format(
									Resources.ConfirmTextDeleteItemOrFolder,
									Daltemex.DataManager.Properties.Resources.Item.ToLower(),
									item.Name,
									Environment.NewLine,
									'\t'),
								string.Format(
									Resources.ConfirmCaptionDeleteItemOrFolder,
									Daltemex.DataManager.Properties.Resources.Item),
								MessageBoxButton.YesNo,
								MessageBoxImage.Exclamation,
								MessageBoxResult.No);
						}

						if (res == MessageBoxResult.Yes)
						{
							try
							{
								Connection.Delete(item.Pointer);
							}
							catch (Exception ex)
							{
								MessageBox.Show(Resources.ErrorWhileDeleting + "\n " + ex.Message);
								throw;
							}
						}
					}
				}
			}
		}

		public void DoExpandFolder()
		{
			this._DataManagerPanel.CurentTVIExpand(2);
		}

		/// <summary>
		/// The parameter shadows the field of the same name. The preview dialog is set up on every
		/// call, shown only if it isn't already open, and then plays the first selected entry.
		/// </summary>
		public void DoPreview(DataManagerModule _ModuleRef)
		{
			BackboneDataItem item;
			if (_DataManagerPanel.CurentSelectionList.Count > 0)
			{
				item = _DataManagerPanel.CurentSelectionList[0] as BackboneDataItem;
			}
			else
			{
				return;
			}

			PreviewDialogManager.InitializePreviewDialog(Connection, Connection.LocalServer, _ModuleRef);
			bool showPreview = !PreviewDialogManager.PreviewWidowIsShowing();
			PreviewDialog previewDialog = PreviewDialogManager.GetPreviewDialog();
			if (showPreview)
			{
				previewDialog.Show();
			}

			PlaybackItem(item);
		}

		/// <summary>
		/// Brings the preview window to the front. Setting Topmost to true and then back to false
		/// raises it above other windows without leaving it pinned on top.
		/// </summary>
		private void PlaybackItem(BackboneDataItem item)
		{
			PreviewDialog previewDialog = PreviewDialogManager.GetPreviewDialog();
			previewDialog.PlayItem(item);
			previewDialog.Activate();
			previewDialog.Topmost = true;
			previewDialog.Topmost = false;
			previewDialog.Focus();
		}

		/// <summary>
		/// While the preview window is open, a tree selection change queues a 100 ms delay before
		/// playing the newly selected item.
		/// </summary>
		private void _DataManagerPanel_SelectionChanged(object sender, EventArgs e)
		{
			if (PreviewDialogManager.PreviewWidowIsShowing())
			{
				BackboneDataPointer pointer = _DataManagerPanel.SelectedPointer;
				if (pointer != null && pointer.IsValid)
				{
					_selectedItem = Connection[pointer] as BackboneDataItem;
					if (_selectedItem != null)
					{
						// Each selection change creates its own one-shot timer, so several can be
						// pending at once. Each timer plays whatever _selectedItem holds when it
						// fires, so after quick changes the latest selection is the one played.
						DispatcherTimer timer = new DispatcherTimer();
						timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
						timer.Tick += SelectionTime_Tick;
						timer.Start();
					}
				}
			}
		}

		/// <summary>
		/// Same behavior as the tree handler, but it reads the grid's selected pointer.
		/// </summary>
		private void _DataManagerGridPanel_SelectionChanged(object sender, EventArgs e)
		{
			if (PreviewDialogManager.PreviewWidowIsShowing())
			{
				BackboneDataPointer pointer = _DataManagerPanel.SelectedGridPointer;
				if (pointer != null && pointer.IsValid)
				{
					_selectedItem = Connection[pointer] as BackboneDataItem;
					if (_selectedItem != null)
					{
						DispatcherTimer timer = new DispatcherTimer();
						timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
						timer.Tick += SelectionTime_Tick;
						timer.Start();
					}
				}
			}
		}

		/// <summary>
		/// Makes the timer one-shot by detaching this handler and stopping it on the first tick.
		/// </summary>
		private void SelectionTime_Tick(object sender, EventArgs e)
		{
			DispatcherTimer timer = sender as DispatcherTimer;
			if (timer != null)
			{
				timer.Tick -= SelectionTime_Tick;
				timer.Stop();
			}

			if (_selectedItem != null)
			{
				// Only layouts, playlists and file-stored items are played. Any other type leaves
				// the preview unchanged.
				if (_selectedItem.DataType == BackboneDataType.LayoutDataType ||
					_selectedItem.DataType == BackboneDataType.PlaylistDataType ||
					_selectedItem.DataType.StorageType == StorageType.File)
				{
					PlaybackItem(_selectedItem);
				}
			}
		}

		/// <summary>
		/// Asks for a destination file, records it under a new Guid, starts the server export and
		/// then blocks in the modal progress window. The file is moved into place later by
		/// Connection_ExportCompleted.
		/// </summary>
		public void DoExportWorkspace(BackboneDataFolder exportFolder)
		{
			if (exportFolder == null)
			{
				return;
			}

			_ExportFilePath = string.Empty;
			// The folder name becomes the dialog's initial item name, and the dialog replaces it
			// with the chosen full path.
			_ExportFilePath = exportFolder.Name;
			if (GetFilePathToExport(ref _ExportFilePath, Properties.Resources.ExportSavePackageWindowTitle, WorkType.ExportWorkspace))
			{
				var workSpaceFolder = exportFolder;
				var exportGuid = Guid.NewGuid();
				// Connection_ExportCompleted looks up the destination path under this Guid.
				_PendingOperations.Add(exportGuid, _ExportFilePath);
				_StatusBarDM.StartDelayAnimation(Properties.Resources.ExportStarted);
				this.Connection.ExportAsync(workSpaceFolder, exportGuid);
				string fileName = Path.GetFileName(_ExportFilePath);
				string exportPath = Path.GetDirectoryName(_ExportFilePath);
				this.SetupExportProgressWindow(exportFolder.Name, fileName, exportPath, exportGuid);
			}
		}

		/// <summary>
		/// Returns false when there is no monitor (the short constructor) or nothing is running.
		/// When an operation is running, it reopens that operation's window, after a Yes/No prompt
		/// if showWarning is set, and returns true even if the user answers No.
		/// </summary>
		internal bool IsImportExportOperationInProgress(bool showWarning)
		{
			if (_backgroundMonitor == null)
			{
				return false;
			}
			if (_backgroundMonitor.HasOperationInProgress())
			{
				var viewModelcurrentOpInProgress = _backgroundMonitor.GetOperationInProgress();
				RestoreImportExportProgressWindow(viewModelcurrentOpInProgress, showWarning);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Removes the pending entry and unregisters the monitor operation. On error it fails the
		/// progress window; on success it queues the move of the exported file from the cache to
		/// the chosen destination.
		/// </summary>
		private void Connection_ExportCompleted(object sender, ExportOperationCompletedEventArgs e)
		{
			string exportDestPathStr = string.Empty;
			// remove the entry from the lookup table
			Guid key;
			if (e.UserState is Guid)
			{
				key = (Guid)e.UserState;
				if (this._PendingOperations.Keys.Contains(key))
				{
					exportDestPathStr = this._PendingOperations[key];
					this._PendingOperations.Remove(key);
				}

				// Unregistered before the file move, so the monitor no longer reports the export
				// as running while the move is still in progress.
				_backgroundMonitor.UnregisterOperation(key);
			}
			_StatusBarDM.UpdateProgressText(Resources.ExportServerProcessingCompleted);
			if (e.OperationError != null)
			{
				var errorMsg = string.Format(Resources.ErrorDuringExport, e.OperationError.Message);
				HandleExportError(errorMsg);
				return;
			}

			// The move runs on the thread pool, with a tuple of (cache file, destination path,
			// Guid). This catch covers only the queuing; failures during the move are handled
			// inside MoveExportFileFromCache.
			if (!String.IsNullOrEmpty(e.Filename) && e.UserState is Guid)
			{
				key = (Guid)e.UserState;
				Tuple<String, String, Guid> exportArgs = new Tuple<string, string, Guid>(e.Filename, exportDestPathStr, key);
				try
				{
					ThreadPool.QueueUserWorkItem(new WaitCallback(MoveExportFileFromCache), exportArgs);
				}
				catch (Exception ex)
				{
					var errorMsg = string.Format(Resources.ErrorDuringExport, ex.Message);
					HandleExportError(errorMsg);
				}
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread. Every window or status-bar update goes through helpers
		/// that re-post themselves to the Dispatcher.
		/// </summary>
		private void MoveExportFileFromCache(object exportArgs)
		{
			Tuple<String, String, Guid> fileToMove = exportArgs as Tuple<String, String, Guid>;
			if (fileToMove != null)
			{
				string sourceFilePath = fileToMove.Item1;
				string backboneExportLocation = fileToMove.Item2;
				Guid operationId = fileToMove.Item3;

				try
				{
					UpdateExportProgressWindow();
					// An existing destination file is deleted and then replaced. Once this block
					// moves the file, the source no longer exists, so the next check fails and
					// completion is reported once. If the source is missing, neither block runs
					// and no completion is reported.
					if (File.Exists(sourceFilePath) && File.Exists(backboneExportLocation))
					{
						File.Delete(backboneExportLocation);
						File.Move(sourceFilePath, backboneExportLocation);
						HandleExportCompletion(operationId);
					}
					if (File.Exists(sourceFilePath) && !File.Exists(backboneExportLocation))
					{
						File.Move(sourceFilePath, backboneExportLocation);
						HandleExportCompletion(operationId);
					}
				}
				catch (Exception ex)
				{
					var errorMsg = string.Format(Resources.ErrorDuringExport, ex.Message);
					HandleExportError(errorMsg);
				}
			}
		}

		/// <summary>
		/// Registers the view model with the monitor before the modal window opens. If the
		/// operation has finished when the window closes, everything is cleared. Otherwise the
		/// field keeps the window so the error and completion handlers can reach it.
		/// </summary>
		private void SetupExportProgressWindow(string newWorkspaceName, string exportFileName, string exportFileLocation, Guid importGuid)
		{
			// Populate its data context to carry the source/destination paths
			Views.ExportWorkspaceProgress exportProgershUIWindow = new Views.ExportWorkspaceProgress();
			ExportWorkspaceProgressViewModel newOpVM = new ExportWorkspaceProgressViewModel(
				newWorkspaceName, exportFileName, exportFileLocation, this.Connection, importGuid);
			newOpVM.WorkspacePath = newWorkspaceName;
			exportProgershUIWindow.DataContext = newOpVM;
			exportProgershUIWindow.Owner = Application.Current.MainWindow;
			exportProgershUIWindow.ShowInTaskbar = false;
			exportProgershUIWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			_backgroundMonitor.RegisterOperation(newOpVM, importGuid);
			_ExportWorkspaceProgressDialog = exportProgershUIWindow;
			_ExportWorkspaceProgressDialog.ShowDialog();
			if (newOpVM.IsOperationCompleted())
			{
				newOpVM.Close();
				_backgroundMonitor.UnregisterOperation(newOpVM.OperationGuid);
				_ExportWorkspaceProgressDialog.DataContext = null;
				_ExportWorkspaceProgressDialog = null;
				UpdateStatusBarExportState();
			}
			// else the progress will continue in the background without being attached to the WorkspaceExportRogress dialog window
		}

		/// <summary>
		/// Re-posts itself to the UI thread when called from another thread. It touches a progress
		/// window only if one was created, but it always queues the status-bar reset.
		/// </summary>
		private void HandleExportError(string message)
		{
			if (!this.Dispatcher.CheckAccess())
			{
				this.Dispatcher.BeginInvoke(new Action<string>(HandleExportError), DispatcherPriority.Normal, new object[] { message });
			}
			else
			{

				var progDialog = _ExportWorkspaceProgressDialog;
				if (progDialog != null)
				{
					var progVM = progDialog.DataContext as ExportWorkspaceProgressViewModel;
					if (progVM != null)
					{
						_backgroundMonitor.UnregisterOperation(progVM.OperationGuid);
						// An operation that has already completed keeps its completed state and is
						// not marked as failed.
						if (!progVM.IsOperationCompleted())
						{
							progVM.ExportStatusToFailed(message);
						}
					}
					// A hidden window is reopened modally, so the user sees the failure.
					if (!progDialog.IsVisible)
					{
						RestoreImportExportProgressWindow(progVM, false);
					}
				}
				this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ProcessDelegate(UpdateStatusBarExportState));
			}
		}

		/// <summary>
		/// Re-posts itself to the UI thread when needed. It unregisters the operation, marks the
		/// view model complete and reopens a hidden window so the user sees the result.
		/// </summary>
		private void HandleExportCompletion(Guid opId)
		{
			if (!this.Dispatcher.CheckAccess())
			{
				this.Dispatcher.BeginInvoke(new Action<Guid>(HandleExportCompletion), DispatcherPriority.Normal, new object[] { opId });
			}
			else
			{
				_backgroundMonitor.UnregisterOperation(opId);

				var progDialog = _ExportWorkspaceProgressDialog;
				if (progDialog != null)
				{
					var opsVM = progDialog.DataContext as ExportWorkspaceProgressViewModel;
					if (opsVM != null)
					{
						opsVM.UpdateComplete();
					}
					if (!progDialog.IsVisible)
					{
						RestoreImportExportProgressWindow(opsVM, false);
					}
				}
				this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ProcessDelegate(UpdateStatusBarExportState));
			}
		}

		/// <summary>
		/// Moves the window's view model to the cache-move step. It is posted asynchronously, so it
		/// may run after the move has already started.
		/// </summary>
		private void UpdateExportProgressWindow()
		{
			if (!this.Dispatcher.CheckAccess())
			{
				this.Dispatcher.BeginInvoke(new Action(UpdateExportProgressWindow), DispatcherPriority.Normal);
			}
			else
			{
				var progDialog = _ExportWorkspaceProgressDialog;
				if (progDialog != null)
				{
					var opsVM = progDialog.DataContext as ExportWorkspaceProgressViewModel;
					if (opsVM != null)
					{
						opsVM.UpdateStepToMoveFileFromCache();
					}
				}
			}
		}

		private void UpdateStatusBarExportState()
		{
			_StatusBarDM.UpdateProgressText(Resources.ExportCompleted);
			_StatusBarDM.StopDelayAnimation();
		}

		private void _StatusBarDM_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			IsImportExportOperationInProgress(false);
		}

		/// <summary>
		/// Chooses the export or import window by the view model's runtime type. A null or other
		/// view model does nothing. With showWarning set, the window is reopened only after the
		/// user answers Yes.
		/// </summary>
		private void RestoreImportExportProgressWindow(IProgressOperationStepAndStage vm, bool showWarning)
		{
			var exportVM = vm as ExportWorkspaceProgressViewModel;
			var importVM = vm as ImportWorkspaceProgressViewModel;
			if (exportVM != null)
			{
				if (showWarning)
				{
					// remind the user only when the export is not completed
					if (ShowImportExportPendingWarning(Properties.Resources.WarningPendingExport))
					{
						RestoreExportProgressWindow(exportVM);
					}
				}
				else
				{
					RestoreExportProgressWindow(exportVM);
				}
			}
			else if (importVM != null)
			{
				if (showWarning)
				{
					// remind the user only when the import is not completed
					if (ShowImportExportPendingWarning(Properties.Resources.WarningPendingImport))
					{
						RestoreImportProgressWindow(importVM);
					}
				}
				else
				{
					RestoreImportProgressWindow(importVM);
				}
			}
		}

		/// <summary>
		/// Returns true only for a Yes answer. Closing the box returns false.
		/// </summary>
		public bool ShowImportExportPendingWarning(string message)
		{
			bool ret = false;
			var result = MessageBox.Show(message, DataManagerMessageBoxCaption, MessageBoxButton.YesNo);
			if (result == MessageBoxResult.Yes)
			{
				ret = true;
			}
			return ret;
		}

		/// <summary>
		/// Builds a new window around the same running view model. It doesn't touch the monitor;
		/// unregistering is left to the completion handlers.
		/// </summary>
		private void RestoreExportProgressWindow(ExportWorkspaceProgressViewModel viewModelcurrentOpInProgress)
		{
			var exportProgershUIWindow = new Views.ExportWorkspaceProgress();
			exportProgershUIWindow.DataContext = viewModelcurrentOpInProgress;
			exportProgershUIWindow.Owner = Application.Current.MainWindow;
			exportProgershUIWindow.ShowInTaskbar = false;
			exportProgershUIWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			_ExportWorkspaceProgressDialog = exportProgershUIWindow;
			_ExportWorkspaceProgressDialog.ShowDialog();
			if (viewModelcurrentOpInProgress.IsOperationCompleted())
			{
				viewModelcurrentOpInProgress.Close();
				_ExportWorkspaceProgressDialog.DataContext = null;
				_ExportWorkspaceProgressDialog = null;
				UpdateStatusBarExportState();
			}
		}

		private void LocalServer_IsDataServerConnectedChanged(object sender, EventArgs e)
		{
			// Any of the three connection flags reporting a lost connection triggers the failure
			// handling.
			if (!Connection.LocalServer.IsDataServerConnected ||
				Connection.LocalServer.IsDataServerFileCacheConnected == false ||
				Connection.LocalServer.IsDataServerSqlConnected == false)
			{
				HandleDataServerConnectionLost();
			}
		}

		/// <summary>
		/// Runs both the export and import error paths, whichever operation was active. Any
		/// operation still registered afterwards is closed and unregistered.
		/// </summary>
		private void HandleDataServerConnectionLost()
		{
			HandleExportError(Resources.ExportErrorLostConnectionToDataServer);
			HandleImportError(Resources.ImportErrorLostConnectionToDataServer);
			// make sure to clean up the monitor too
			if (_backgroundMonitor.HasOperationInProgress())
			{
				var opVM = _backgroundMonitor.GetOperationInProgress();
				opVM.Close(); // this was added for cover the case when import failed (server disconnected)
				_backgroundMonitor.UnregisterOperation(opVM.OperationGuid);
			}
		}

		/// <summary>
		/// Imports a workspace package into the Workspaces child of the root's Data child.
		/// Cancelling the file dialog or the name dialog ends the method before any operation is
		/// recorded.
		/// </summary>
		public void DoImportWorkspace()
		{
			var parentToImportFolder = Connection.Root.FindChild("Data").FindChild("Workspaces");
			// This generated default is replaced by the trimmed name the user enters once the name
			// dialog returns OK.
			var newWorkspaceName = NameGenerator.GetNewName(parentToImportFolder, NewWorkspaceDefaultName);

			string tipWindowTitle = Resources.ImportWorkspaceTip;
			string importFilePath = GetFilePathToImport(tipWindowTitle, WorkType.ImportWorkspace);

			if (string.IsNullOrEmpty(importFilePath))
			{
				return;
			}
			string suggestedName = Path.GetFileNameWithoutExtension(importFilePath);
			var newOpDialog = new GetNameForNewFolder();
			WorkspaceImportViewModel newOpVM = new WorkspaceImportViewModel(parentToImportFolder, Connection, this.Dispatcher, newOpDialog);
			newOpVM.FilePathImportPackage = importFilePath;
			newOpVM.TitleWindow = Resources.ImportWorkspaceGetNameWindowTitle;
			newOpVM.SuggestedNewName = suggestedName;
			newOpDialog.DataContext = newOpVM;
			newOpDialog.Owner = Application.Current.MainWindow;
			newOpDialog.ShowInTaskbar = false;
			newOpDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			var result = newOpDialog.ShowDialog();
			if (result.HasValue && result.Value == true)
			{
				newWorkspaceName = newOpVM.UserEnteredName.Trim();
			}
			else
			{
				return;
			}

			// set guid for this operation
			var importGuid = Guid.NewGuid();
			// The Guid is recorded under a label before TryImport runs. The status animation and
			// the progress window start only when the import is accepted.
			_PendingOperations.Add(importGuid, "ImportWorkspace");
			if (Connection.TryImport(newWorkspaceName, importFilePath, importGuid))
			{
				_StatusBarDM.StartDelayAnimation(Resources.ImportStarted); // thiis statup the ... progress animation
				string fileName = Path.GetFileName(importFilePath);
				string importPath = Path.GetDirectoryName(importFilePath);
				this.SetupImportProgressWindow(newWorkspaceName, fileName, importPath, importGuid);
			}
			else
			{
				ShowInsufficentPermissionMessage();
			}
		}

		/// <summary>
		/// Ignores completions whose UserState is not a Guid. An error is reported only when it has
		/// a non-null message. Cleanup runs for every Guid-tagged completion, whether it succeeded
		/// or failed.
		/// </summary>
		private void Connection_ImportCompleted(object sender, OperationCompletedEventArgs e)
		{
			Guid key;
			if (e.UserState is Guid)
			{
				key = (Guid)e.UserState;
			}
			else
			{
				return;
			}
			if (e.OperationError != null)
			{
				String message = "\n";
				if (e.OperationError.Message != null)
				{
					if (e.OperationError.Message != null)
					{
						message = e.OperationError.Message;
					}
					// The final text is the ImportCompletedErrors resource, a newline, and the
					// error message.
					string finalMessage = String.Format("{0}\n{1}", Resources.ImportCompletedErrors, message);
					HandleImportError(finalMessage);
				}
			}
			else
			{
				HandleImportCompletion(key);
			}
			CleanupImportProcess(key);
		}

		/// <summary>
		/// Sets the first step before registering with the monitor and showing the window modally.
		/// If the import is still running when the window closes, the field keeps the window for
		/// later handlers.
		/// </summary>
		private void SetupImportProgressWindow(string newWorkspaceName, string fileName, string location, Guid importGuid)
		{
			var importProgershUIWindow = new Views.ImportWorkspaceProgress();
			ImportWorkspaceProgressViewModel newOpVM = new ImportWorkspaceProgressViewModel(newWorkspaceName, fileName, location, this.Connection, importGuid);
			newOpVM.WorkspacePath = newWorkspaceName;
			newOpVM.TitleWindow = Resources.ImportWorkspaceTip;
			importProgershUIWindow.DataContext = newOpVM;
			importProgershUIWindow.Owner = Application.Current.MainWindow;
			importProgershUIWindow.ShowInTaskbar = false;
			importProgershUIWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			newOpVM.UpdateStepToCopyMxdFileInLocalCache();

			_backgroundMonitor.RegisterOperation(newOpVM, importGuid);
			_ImportWorkspaceProgressDialog = importProgershUIWindow;
			_ImportWorkspaceProgressDialog.ShowDialog();
			if (newOpVM.IsOperationCompleted())
			{
				newOpVM.Close();
				_backgroundMonitor.UnregisterOperation(newOpVM.OperationGuid);
				importProgershUIWindow.DataContext = null;
				UpdateStatusBarImportState();
				_ImportWorkspaceProgressDialog = null;
			}
			// else the progress will continue in the background without being attached to the WorkspaceImportProgress dialog window
		}

		/// <summary>
		/// Same steps as HandleExportError, but it runs on the calling thread without re-posting,
		/// and only the status-bar reset is queued.
		/// </summary>
		private void HandleImportError(string message)
		{
			var progDialog = _ImportWorkspaceProgressDialog;
			if (progDialog != null)
			{
				var progVM = progDialog.DataContext as ImportWorkspaceProgressViewModel;
				if (progVM != null)
				{
					_backgroundMonitor.UnregisterOperation(progVM.OperationGuid);
					if (!progVM.IsOperationCompleted())
					{
						progVM.ImportStatusToFailed(message);
					}
				}
				if (!progDialog.IsVisible)
				{
					RestoreImportExportProgressWindow(progVM, false);
				}
			}
			this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ProcessDelegate(UpdateStatusBarImportState));
		}

		/// <summary>
		/// Re-posts itself to the UI thread when needed. It then unregisters the operation, marks
		/// the view model complete and reopens a hidden window.
		/// </summary>
		private void HandleImportCompletion(Guid opId)
		{
			if (!this.Dispatcher.CheckAccess())
			{
				this.Dispatcher.BeginInvoke(new Action<Guid>(HandleImportCompletion), DispatcherPriority.Normal, new object[] { opId });
			}
			else
			{
				_backgroundMonitor.UnregisterOperation(opId);

				var progDialog = _ImportWorkspaceProgressDialog;
				if (progDialog != null)
				{
					var progVM = progDialog.DataContext as ImportWorkspaceProgressViewModel;
					if (progVM != null)
					{
						progVM.UpdateComplete();
					}
					if (!progDialog.IsVisible)
					{
						RestoreImportExportProgressWindow(progVM, false);
					}
				}
				this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ProcessDelegate(UpdateStatusBarImportState));
			}
		}

		private void UpdateStatusBarImportState()
		{
			_StatusBarDM.StopDelayAnimation();
			_StatusBarDM.UpdateProgressText(Resources.ImportCompleted);
		}

		/// <summary>
		/// Runs after every Guid-tagged import result. It closes the view model, and drops the
		/// window references only when the window is hidden. A visible window keeps them so the
		/// code after its ShowDialog can finish with them.
		/// </summary>
		private void CleanupImportProcess(Guid operationGuid)
		{
			if (_PendingOperations.Keys.Contains(operationGuid))
			{
				_PendingOperations.Remove(operationGuid);
			}
			UpdateStatusBarImportState();

			_backgroundMonitor.UnregisterOperation(operationGuid);

			var progDialog = _ImportWorkspaceProgressDialog;
			if (progDialog != null)
			{
				var progVM = progDialog.DataContext as ImportWorkspaceProgressViewModel;
				if (progVM != null)
				{
					progVM.Close();
				}
				
				if (!progDialog.IsVisible)
				{
					_ImportWorkspaceProgressDialog = null;
					progDialog.DataContext = null;
				}
			}
		}

		/// <summary>
		/// Builds a new window around the running import view model. The references are cleared
		/// only if the import has finished when the window closes.
		/// </summary>
		private void RestoreImportProgressWindow(ImportWorkspaceProgressViewModel viewModelcurrentOpInProgress)
		{
			var importProgershUIWindow = new Views.ImportWorkspaceProgress();
			importProgershUIWindow.DataContext = viewModelcurrentOpInProgress;
			importProgershUIWindow.Owner = Application.Current.MainWindow;
			importProgershUIWindow.ShowInTaskbar = false;
			importProgershUIWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			_ImportWorkspaceProgressDialog = importProgershUIWindow;
			_ImportWorkspaceProgressDialog.ShowDialog();
			if (viewModelcurrentOpInProgress.IsOperationCompleted())
			{
				viewModelcurrentOpInProgress.Close();
				importProgershUIWindow.DataContext = null;
				UpdateStatusBarImportState();
				_ImportWorkspaceProgressDialog = null;
			}
			// else the progress will continue in the background without being attached to the WorkspaceImportProgress dialog window
		}

		/// <summary>
		/// Asks for a destination through the export dialog, records it under a new Guid and starts
		/// the status-bar animation.
		/// </summary>
		public void DoExportScripts()
		{
			_ExportFilePath = string.Empty;
			string finalPath = string.Empty;
			if (GetFilePathToExport(ref finalPath, Properties.Resources.ExportScripts, WorkType.ExportScripts))
			{
				var exportGuid = Guid.NewGuid();
				_PendingOperations.Add(exportGuid, finalPath);
				_StatusBarDM.StartDelayAnimation(Properties.Resources.ExportStarted);
			}
		}

		/// <summary>
		/// Collects the full paths of readable selected items and of the Items of readable selected
		/// folders, then opens the file-cleanup dialog. Nothing happens when no path is collected.
		/// </summary>
		public void DoFileCleanup(DataManagerModule moduleRef)
		{
			if (this._DataManagerPanel.CurentSelectionList != null && this._DataManagerPanel.CurentSelectionList.Count > 0)
			{
				List<String> paths = new List<String>();
				foreach (ISupportsMetadata item in this._DataManagerPanel.CurentSelectionList)
				{
					if (item is BackboneDataItem && this.Connection.HasAccess((item as BackboneDataItem).Pointer, AccessAttributes.Read))
					{
						paths.Add((item as BackboneDataItem).Pointer.FullPath);
					}

					if (item is BackboneDataFolder)
					{
						var theFolder = item as BackboneDataFolder;
						if (this.Connection.HasAccess(theFolder.Pointer, AccessAttributes.Read))
						{
							foreach (BackboneDataItem folderItem in theFolder.Items)
							{
								paths.Add(folderItem.Pointer.FullPath);
							}
						}
					}
				}
				if (paths.Count > 0)
				{
					LookupDependenciesForLocator(moduleRef, paths);
				}
			}
		}

		/// <summary>
		/// Uses the command parameter's path list and target folder when both are present.
		/// Otherwise it passes an empty list with the tree's folder, which makes DoUploadFileList
		/// open the file dialog.
		/// </summary>
		public void DoImportItems(object sender, ExecutedRoutedEventArgs args)
		{
			try
			{
				var importParams = args.Parameter as FileImportEventArgs;
				if (importParams != null && importParams.PathList != null && importParams.TargetFolder != null)
				{
					this.DoUploadFileList(importParams.PathList, importParams.TargetFolder);
				}
				else
				{
					this.DoUploadFileList(new List<string>(), this.TreeSelectedFolder);
				}
			}
			catch (Exception)
			{
				// This gets thrown when the user cancels the file selection dialog
			}
		}

		/// <summary>
		/// Asks for a package file and records a new Guid under a label. A cancelled dialog returns
		/// without recording anything.
		/// </summary>
		public void DoImportScripts()
		{
			string tipWindowTitle = Resources.ImportScripts;
			string importFilePath = GetFilePathToImport(tipWindowTitle, WorkType.ImportScripts);

			if (string.IsNullOrEmpty(importFilePath))
			{
				return;
			}

			// set guid for this operation
			var importGuid = Guid.NewGuid();
			_PendingOperations.Add(importGuid, "ImportScripts");
		}

		/// <summary>
		/// Assigning SelectedString makes the panel navigate to that path. Empty paths are ignored.
		/// </summary>
		public void DoLocate(string path)
		{
			if (!string.IsNullOrEmpty(path) && _DataManagerPanel != null)
			{
				_DataManagerPanel.SelectedString = path;
			}
		}

		public void DoNewDataLink()
		{
		}

		/// <summary>
		/// Creates a uniquely named folder under the tree's selected folder, applies permissions
		/// after the append succeeds, and tells the panel to wait for that name.
		/// </summary>
		public void DoNewFolder()
		{
			if (this.TreeSelectedFolder is null)
			{
				return;
			}

			var newFolderName = NameGenerator.GetNewName(this.TreeSelectedFolder, Resources.Folder);
			BackboneDataFolder newFolder;
			if (!Connection.TryAppendPublishFolder(this.TreeSelectedFolder, newFolderName, out newFolder))
			{
				ShowInsufficentPermissionMessage();
				return;
			}
			Daltemex.Controls.BackboneDataPermissions.ApplyAllPermissions(newFolder);
			_DataManagerPanel.WaitForNewFolder(newFolderName);
		}

		/// <summary>
		/// Creates a new layout, playlist or schedule in the tree's selected folder, publishes it
		/// and opens the matching module on it. Any other parameter value does nothing.
		/// </summary>
		public void DoNewItem(DataManagerModule _ModuleRef, string parameter)
		{
			BackboneDataFolder parentFolder = this.TreeSelectedFolder;

			if (parentFolder == null ||
				_ModuleRef == null)
			{
				return;
			}

			var _ModuleExtras = _ModuleRef.HostExtras;

			// Each {0} placeholder in the opening tag receives the new layout name through
			// string.Format.
			string layoutXML = "<layout exportableMemories=\"{0}\" isExportable=\"{0}\" mode=\"RGBRGB\">" +
			   "<rootMemory name=\"localPlayer\" type=\"object\">" +
			   "<member name=\"height\" type=\"Integer\">1080</member>" +
			   "<member name=\"LayoutCode\" type=\"string\">FHDTEST</member>" +
			   "<member name=\"stacking\" type=\"string\">0</member>" +
			   "<member name=\"width\" type=\"Integer\">1920</member>" +
			   "<member name=\"x\" type=\"Integer\">0</member>" +
			   "<member name=\"y\" type=\"Integer\">0</member>" +
			   "</rootMemory>" +
			   "<template name=\"Template1\">" +
			   "<memory name=\"Track1\">" +
			   "<video name=\"RUN\" xPos=\"0\" yPos=\"1\" width=\"0.25\" height=\"0.25\" bgAlpha=\"1\" bgColor=\"0xff000000\" chan=\"0\" outputId=\"1\" originalVideoWidth=\"1920\" originalVideoHeight=\"1080\" link=\"\"></video>" +
			   "</memory>" +
			   "<memory name=\"Track2\">" +
			   "<sequence name=\"sequence movies\" repeat=\"true\">" +
			   "<video name=\"Intro movie\" xPos=\"0\" yPos=\"0\" width=\"1\" height=\"1\" bgAlpha=\"1\" bgColor=\"0xff000000\" chan=\"0\" outputId=\"1\" originalVideoWidth=\"960\" originalVideoHeight=\"540\" link=\"\"></video>" +
			   "<video name=\"Outro movie\" xPos=\"0\" yPos=\"0\" width=\"1\" height=\"1\" bgAlpha=\"1\" bgColor=\"0xff000000\" chan=\"0\" outputId=\"1\" originalVideoWidth=\"960\" originalVideoHeight=\"540\" link=\"\"></video>" +
			   "<video name=\"RUN\" xPos=\"0\" yPos=\"0\" width=\"1\" height=\"1\" bgAlpha=\"1\" bgColor=\"0xff000000\" chan=\"0\" outputId=\"1\" originalVideoWidth=\"1920\" originalVideoHeight=\"1080\" link=\"\"></video>" +
			   "</sequence>" +
			   "</memory>" +
			   "</template>" +
			   "<modules>" +
			   "<module category=\"a\" libName=\"VideoImage\" name=\"Video & Image\"></module>" +
			   "</modules>" +
			   "</layout>";

			string playlistXML = "<playlist>" +
				"<macro name=\"mainMacro\"></macro>" +
				"<attributes userName=\"\"></attributes>" +
				"<macro name=\"dataSync_setupNewPlaylist\">dataSync_setupNewPlaylist | varSet LastItem %USER_ID% %PLAYLIST_GUID% %PLAYLIST_NAME% 1 0 | varSet ActivePlaylistID %PLAYLIST_GUID%</macro></playlist>";

			string scheduleXML = "<schedule></schedule>";

			switch (parameter)
			{
				case "Layout":
					{
						var newLayoutName = NameGenerator.GetNewName(parentFolder, Resources.NewLayoutDefaultName);
						var newLayoutXml = string.Format(layoutXML, newLayoutName, DateTime.Now.ToString());
						var layout = new BackboneDataItem(newLayoutName, newLayoutXml, BackboneDataType.LayoutDataType);
						// The Extension metadata values "layout", "play" and "sched" are the keys
						// OpenItemInModule and IsCurentItemXMLViewable switch on.
						layout.SystemMetadata.Add("Extension", new MetaDataField("Extension", "layout"));
						Daltemex.Controls.BackboneDataPermissions.ApplyAllPermissions(layout);
						Connection.AppendPublishItem(parentFolder, layout);
						Connection.PublishFolder(parentFolder);
						_ModuleExtras.Select("Layout Designer", layout.Pointer.FullPath);
						break;
					}

				case "Playlist":
					{
						var newPlaylistName = NameGenerator.GetNewName(parentFolder, Resources.NewPlaylistDefaultName);
						var playlist = new BackboneDataItem(newPlaylistName, playlistXML, BackboneDataType.PlaylistDataType);
						playlist.SystemMetadata.Add("Extension", new MetaDataField("Extension", "play"));
						Daltemex.Controls.BackboneDataPermissions.ApplyAllPermissions(playlist);
						Connection.AppendPublishItem(parentFolder, playlist);
						Connection.PublishFolder(parentFolder);
						// The pointer Guid and path are read only after the first publish, then
						// the value is reassigned and the folder is published a second time.
						string playlistAsString = string.Format(playlistXML,
												newPlaylistName,
												parentFolder.Pointer.FullPath + "|" + newPlaylistName,
												playlist.Pointer.Guid.ToString());

						playlist.Value = playlistAsString;
						Connection.PublishFolder(parentFolder);
						_ModuleExtras.Select("Playlist Builder", playlist.Pointer.FullPath);
						break;
					}

				case "Schedule":
					{
						var newScheduleName = NameGenerator.GetNewName(parentFolder, Resources.NewScheduleDefaultName);
						var schedule = new BackboneDataItem(newScheduleName, scheduleXML, BackboneDataType.ScheduleDataType);

						schedule.SystemMetadata.Add("Extension", new MetaDataField("Extension", "sched"));
						Daltemex.Controls.BackboneDataPermissions.ApplyAllPermissions(schedule);
						Connection.AppendPublishItem(parentFolder, schedule);
						Connection.PublishFolder(parentFolder);
						_ModuleExtras.Select("Schedule Builder", schedule.Pointer.FullPath);
						break;
					}
			}
		}

		public void DoNewMetadata()
		{
		}
		/// <summary>
		/// Resolves the Workspaces folder, creates a uniquely named workspace under it, and builds
		/// the Draft area and then the Release area. The parent is published once at the end, and
		/// the panel waits for the new name.
		/// </summary>
		public void DoNewWorkspace()
		{
			var dataFolderPointer = this.Connection.ResolvePointer(_PathToWorkspacesFolder);
			// A missing or invalid pointer gets an error box and stops the method before anything
			// is created.
			if (dataFolderPointer is null || !dataFolderPointer.IsValid)
			{
				MessageBox.Show(
					Application.Current.MainWindow,
					Resources.PointerToParentFolderWorkspacesIsInvalid,
					this.DataManagerMessageBoxCaption,
					MessageBoxButton.OK,
					MessageBoxImage.Error);

				return;
			}

			var parentFolder = this.Connection.GetFolder(dataFolderPointer);
            if (parentFolder == null)
			{
				MessageBox.Show(
					Application.Current.MainWindow,
					Resources.CouldNotFindParentFolderWorkspacesFolderIsNull,
					DataManagerMessageBoxCaption,
					MessageBoxButton.OK,
					MessageBoxImage.Error);

				return;
			}

			var newWorkspaceName = NameGenerator.GetNewName(parentFolder, NewWorkspaceDefaultName);
			BackboneDataFolder NewWorkspace;
			if (!Connection.TryAppendPublishFolder(parentFolder, newWorkspaceName, out NewWorkspace))
			{
				this.ShowInsufficentPermissionMessage();
				return;
			}
			DataUtil.SetWorkspacePermission(NewWorkspace, false); //applies only for workspace folder not all of the subfolders

			var custVal = new MetaDataField("folderType", 70, BackboneDataType.IntegerDataType);

			NewWorkspace.SystemMetadata.Add("folderType", custVal);
			CreateWorkspaceFolderStructure(NewWorkspace, DraftFolderName); //Draft
			CreateWorkspaceFolderStructure(NewWorkspace, ReleaseFolderName); //Release
			Connection.PublishFolder(parentFolder);
			_DataManagerPanel.WaitForNewFolder(newWorkspaceName);
		}

		#region Open Functions

		/// <summary>
		/// A folder or a data sheet is opened inside this panel by navigating to its path. Other
		/// items are sent to a module chosen by their extension metadata, and an empty extension
		/// does nothing.
		/// </summary>
		public void DoOpen(DataManagerModule _ModuleRef)
		{
			BackboneDataItem item;
			BackboneDataFolder folder;

			if (_DataManagerPanel.CurentSelectionList.Count > 0)
			{
				item = _DataManagerPanel.CurentSelectionList[0] as BackboneDataItem;
				folder = _DataManagerPanel.CurentSelectionList[0] as BackboneDataFolder;
			}
			else
			{
				return;
			}

			if (folder != null)
			{
				_DataManagerPanel.SelectedString = folder.Pointer.FullPath;
				return;
			}

			if (item != null && item.DataType == BackboneDataType.DataSheetDataType)
			{
				this._DataManagerPanel.SelectedString = item.Pointer.FullPath;
				return;
			}

			var fileExtension = DataUtil.GetFileExtension(item);
			if (!string.IsNullOrEmpty(fileExtension))
			{
				OpenItemInModule(_ModuleRef, item.Pointer, fileExtension);
			}
		}

		/// <summary>
		/// Like DoOpen, except that an item with an extension opens its release or draft
		/// counterpart: the locator returned for the item's path is resolved and that pointer is
		/// opened instead.
		/// </summary>
		public void DoOpen(DataManagerModule _ModuleRef, bool releaseCopy)
		{
			BackboneDataItem item;
			BackboneDataFolder folder;

			if (_DataManagerPanel.CurentSelectionList.Count > 0)
			{
				item = _DataManagerPanel.CurentSelectionList[0] as BackboneDataItem;
				folder = _DataManagerPanel.CurentSelectionList[0] as BackboneDataFolder;
			}
			else
			{
				return;
			}

			if (folder != null)
			{
				_DataManagerPanel.SelectedString = folder.Pointer.FullPath;
				return;
			}

			if (item != null && item.DataType == BackboneDataType.DataSheetDataType)
			{
				this._DataManagerPanel.SelectedString = item.Pointer.FullPath;
				return;
			}

            if (item != null)
            {
                var fileExtension = DataUtil.GetFileExtension(item);
                if (!string.IsNullOrEmpty(fileExtension))
                {
                    string portableLocator = releaseCopy ?
                        Connection.GetReleaseLocator(item.Pointer.FullPath) :
                        Connection.GetDraftLocator(item.Pointer.FullPath);

                    var targetPointer = Connection.ResolvePointer(portableLocator);
                    OpenItemInModule(_ModuleRef, targetPointer, fileExtension);
                }
            }
        }

		#endregion Open Functions

		#region Copy Functions

		/// <summary>
		/// Pastes into destinationFolder, or into the tree's folder when that is null. A Copy
		/// selection copies items and then folders; a Cut selection moves them. Every exception is
		/// swallowed.
		/// </summary>
		public void DoPaste(BackboneDataClipboardFormat selection, BackboneDataFolder destinationFolder)
		{
			try
			{
				BackboneDataFolder targetFolder = null;

				if (destinationFolder == null)
				{
					targetFolder = this.TreeSelectedFolder;

					if (targetFolder == null)
					{
						return;
					}
				}
				else
				{
					targetFolder = destinationFolder;
				}

				List<BackboneDataItem> dataItemList = new List<BackboneDataItem>();
				List<BackboneDataFolder> dataFolderList = new List<BackboneDataFolder>();

				bool overwriteFlag = false;

				// VerifySelection may already delete destination items the user agreed to
				// overwrite, before any copy or move starts.
				VerifySelection(targetFolder, selection, ref dataItemList, ref dataFolderList, ref overwriteFlag);

				if (selection.Mode == BackboneDataClipboardFormat.SelectionMode.Copy)
				{
					DoCopy(targetFolder, dataItemList, overwriteFlag);
					DoCopy(targetFolder, dataFolderList, overwriteFlag);
					// After an overwriting copy, every item in the target folder is queued for
					// thumbnail generation.
					if (overwriteFlag)
					{
						this._thumbnailGenerator.AddItem(targetFolder.Items);
					}
				}

				if (selection.Mode == BackboneDataClipboardFormat.SelectionMode.Cut)
				{
					DoMove(targetFolder, dataItemList, overwriteFlag);
					DoMove(targetFolder, dataFolderList, overwriteFlag);
				}
			}
			catch (Exception)
			{
				
			}
		}
		
		#endregion Copy Functions

		#region Promote Functions

		/// <summary>
		/// Promotes the panel's selected item or folder from its workspace's Draft area to the
		/// Release folder, then shows a modal dialog bound to promotionData.
		/// Connection_PromotionCompleted fills that data in.
		/// </summary>
		public void DoPromote(DataManagerModule moduleRef)
		{
			var item = Connection.ResolvePointer(_DataManagerPanel.SelectedString);
			// A selected cell or transient item is re-resolved from its pointer's Path before the
			// draft folder is looked up.
			if (item.Type == PointerType.DataCell || item.Type == PointerType.TransientDataItem)
			{
				string res = item.Path;
				item = Connection.ResolvePointer(res);
			}

			BackboneDataFolder draftFolder = DataUtil.GetDraftFolder(item, this.Connection);
			if (draftFolder == null)
			{
				MessageBox.Show(Application.Current.MainWindow,
					Resources.TheSelectedItemIsNotAChildOrDescendantOfDraftFolderPromoteOperationCanTContinue,
					Resources.DataManagerPromotion,
					MessageBoxButton.OK);
				return;
			}

			BackboneDataFolder releaseFolder = DataUtil.GetReleaseFolder(draftFolder);
			if (releaseFolder == null)
			{
				MessageBox.Show(Application.Current.MainWindow,
					Resources.TheCurrentWorkspaceDoesNotHaveAReleaseFolderPromoteOperationCanTContinue,
					Resources.DataManagerPromotion, 
					MessageBoxButton.OK);
				return;
			}

			this.promotionData = new PromotionProgressData();
			// Each of the two pointer types starts its own promotion. For any other type neither
			// block runs, and the dialog opens with only the workspace, target and status filled.
			if (item.Type == PointerType.DataItem)
			{
				var i = Connection[item] as BackboneDataItem;
				// set guid for this operation
				var promoteGuid = Guid.NewGuid();
				_PendingOperations.Add(promoteGuid, "Promotion");
				// The workspace (the draft folder's parent) is the promotion scope. A refusal
				// removes the Guid and ends the method before the dialog opens.
				if (!Connection.TryPromote(
					draftFolder.Parent,
					new List<BackboneDataFolder>(),
					new List<BackboneDataItem> { i },
					promoteGuid))
				{
					this.ShowInsufficentPermissionMessage();
					_PendingOperations.Remove(promoteGuid);
					return;
				}

				this.promotionData.SourceItems = i.Pointer.FullPath;
			}

			if (item.Type == PointerType.DataFolder)
			{
				var f = this.Connection.GetFolder(item);

				// set guid for this operation
				var promoteGuid = Guid.NewGuid();
				_PendingOperations.Add(promoteGuid, "Promotion");
				if (!Connection.TryPromote(
					draftFolder.Parent,
					new List<BackboneDataFolder> { f },
					new List<BackboneDataItem>(),
					promoteGuid))
				{
					this.ShowInsufficentPermissionMessage();
					_PendingOperations.Remove(promoteGuid);
					return;
				}
				this.promotionData.SourceItems = f.Pointer.FullPath;
			}

			this.promotionData.SourceWorkspace = draftFolder.Parent;
			this.promotionData.TargetReleaseFolder = releaseFolder.Pointer.FullPath;
			this.promotionData.Status = Resources.ProcessStarted;

			this._PromotionDialogWindow = new PromotionResultDialog();
			this._PromotionDialogWindow.ProgressData = this.promotionData;
			this._PromotionDialogWindow.Owner = Application.Current.MainWindow;
			this._PromotionDialogWindow.ShowDialog();
		}

		#endregion Promote Functions

		/// <summary>
		/// Shows the property window for the whole selection. Editable user-metadata fields are the
		/// union of the selected entries' keys. Read-only system fields appear only when no folder
		/// is selected. Edits are committed only on OK, and only with write permission.
		/// </summary>
		public void DoPropertieShow()
		{
			System.Collections.Generic.IEnumerable<MetaDataDictionary> metadataCollection = new List<MetaDataDictionary>();

			string windowTitle = string.Empty;

			// A deferred query over the selection list. Count, SelectMany and the
			// BeginUpdate/EndUpdate loops each enumerate it again.
			var groupMetatadaDictionaries = this._DataManagerPanel.CurentSelectionList.Select(item => item.UserMetadata);

			ISupportsMetadata wsFolderCount = this._DataManagerPanel.CurentSelectionList.Where(i => i is BackboneDataFolder).FirstOrDefault();      

			// One entry gives its own name as the title, several give MultipleItems, and none
			// leaves the title empty.
			if (groupMetatadaDictionaries.Count() == 1)
			{
				var singleFolder = this._DataManagerPanel.CurentSelectionList[0] as BackboneDataFolder;
				var singleItem = this._DataManagerPanel.CurentSelectionList[0] as BackboneDataItem;
				var singleName = "";

				if (singleFolder != null)
				{
					singleName = singleFolder.Name;
				}

				if (singleItem != null)
				{
					singleName = singleItem.Name;
				}

				windowTitle = string.Format("{0}", singleName);
			}
			else if (groupMetatadaDictionaries.Count() > 1)
			{
				windowTitle = Properties.Resources.MultipleItems;
			}

			MetaDataDictionary mainNameValue = new MetaDataDictionary();
			mainNameValue.Add(
				"Name",
				new MetaDataField("Name", windowTitle, BackboneDataType.StringDataType));

			((List<MetaDataDictionary>)metadataCollection).Add(mainNameValue);

			var fields = new HashSet<string>();
			ObservableList<PropertyItem> properties = new ObservableList<PropertyItem>();
			// Key names are collected from every selected dictionary, so a field present on any
			// one item appears once.
			fields = new HashSet<string>(
				groupMetatadaDictionaries.SelectMany(
					item => item.Keys,
					(item, key) => key));

			bool currUserHaveWritePermissions = this.CanChangeMetadata();

			foreach (var field in fields)
			{
				if (this.LocalServer.MetaDataStorage != null)
				{
					var propertyItem = new MetadataFieldItem(groupMetatadaDictionaries, field, this.LocalServer.MetaDataStorage);
					propertyItem.IsEnabled = currUserHaveWritePermissions;
					properties.Add(propertyItem);
				}
				else
				{
					System.Diagnostics.Trace.TraceWarning("Metadata column not added because metadata storage is not available");
				}
			}

			// wsFolderCount is null only when the selection contains no folder. The system
			// metadata dictionaries then replace the list holding the name-only dictionary.
			if (wsFolderCount is null)
			{
				metadataCollection = new List<MetaDataDictionary>(
					this._DataManagerPanel.CurentSelectionList.Select(
						item => item.SystemMetadata));

				// HashSet enumeration order is not guaranteed, so these fields are not necessarily
				// added in the order written here.
				foreach (var field in new HashSet<string>
				{
					"Title",
					"Extension",
					"LastWriteTime",
					"CreationDate",
					"FileSize",
					"Width",
					"Height",
					"ColorSpace",
					"BitDepth",
					"HorizontalResolution",
					"VerticalResolution",
					"VideoLength",
					"FrameWidth",
					"FrameHeight",
					"FrameRate"
				})
				{
					properties.Add(new ReadonlyMetadataFieldItem(metadataCollection, field, this.ReadFormatter));
				}
			}
			else
			{
				//these are WS folders then show only Name
				properties.Add(new ReadonlyMetadataFieldItem(metadataCollection, "Name", this.ReadFormatter));
			}

			// Add the properties collection (whether system or user) plus the group title to
			// our display model and pop up the properties modal
			var theView = new ListCollectionView(properties);

			DMMetadataFieldsGroupDescription metadataGroupDescriptions = new DMMetadataFieldsGroupDescription();
			metadataGroupDescriptions.GroupNames.Add(DMMetadataFieldsGroupDescription.PropertiesGroupDisplayName);
			metadataGroupDescriptions.GroupNames.Add(MetadataHeaderTemplateSelector.GroupName.Metadata);
			theView.GroupDescriptions.Add(metadataGroupDescriptions);

			// The window opens read-only when the user lacks write access on any selected entry.
			PropertyWindow windowMetadata = new PropertyWindow(windowTitle, !currUserHaveWritePermissions);
			windowMetadata.SelectedGroupChanged += this.PropertyWindowSelectedGroupChanged;

			// Make the property browser window displaying user metadata to be multiselect
			windowMetadata.SelectionMode = System.Windows.Controls.SelectionMode.Extended;
			windowMetadata.HeaderTemplate = null;
			windowMetadata.HeaderTemplateSelector = new MetadataHeaderTemplateSelector();
			windowMetadata.CopyPasteVisible = true;
			
			// If the user has write permissions, we need to setup the PropertyItems for change notification
			if (currUserHaveWritePermissions)
			{
				windowMetadata.EnableMetadataModifications(groupMetatadaDictionaries, this.LocalServer.MetaDataStorage);
			}

			windowMetadata.Properties = theView;
			windowMetadata.PropertyTemplateSelector = new DefaultPropertyTemplateSelector();
			windowMetadata.Owner = Application.Current.MainWindow;
			windowMetadata.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			var dialogResult = windowMetadata.ShowDialog();

			// New user-metadata columns are bound to the grid before the values are committed, so
			// the grid has columns for fields added in the window.
			if (dialogResult.HasValue && dialogResult.Value == true)
			{
				if (currUserHaveWritePermissions)
				{
					// Update our USER_METADATA DataColumns based on responses from the property browser
					_DataManagerPanel.BindNewUserMetadataColumnsToGrid(properties);

					try
					{
						foreach (var element in groupMetatadaDictionaries)
						{
							element.BeginUpdate();
						}

						// Update our user metadata directly from the property items
						foreach (var propertyItem in properties)
						{
							propertyItem.Commit();
						}
					}
					catch (Exception ex)
					{
						MessageBox.Show(Application.Current.MainWindow, Resources.AnErrorWasEncounteredWhileSettingMetadataFields + ex.Message, DataManagerMessageBoxCaption, MessageBoxButton.OK, MessageBoxImage.Error);
					}
					finally
					{
						// Running in finally pairs every BeginUpdate with an EndUpdate, even when
						// a Commit throws.
						foreach (var element in groupMetatadaDictionaries)
						{
							element.EndUpdate();
						}
					} 
				}
			}
		}

		public void DoRemoveMetadata()
		{
		}
		/// <summary>
		/// Refuses with a message when the tree's selected item or folder lacks rename access.
		/// Otherwise it starts in-place renaming, whose result arrives in
		/// OnDataFolderOrItemNameChanged.
		/// </summary>
		public void DoRename()
		{
			if (this.TreeSelectedItem is BackboneDataItem && !this.Connection.HasAccess((this.TreeSelectedItem as BackboneDataItem).Pointer, AccessAttributes.Rename))
			{
				ShowInsufficentPermissionMessage();
				return;
			}

			if (this.TreeSelectedItem is BackboneDataFolder && !this.Connection.HasAccess((this.TreeSelectedItem as BackboneDataFolder).Pointer, AccessAttributes.Rename))
			{
				ShowInsufficentPermissionMessage();
				return;
			}

			this._DataManagerPanel.CurentTVIRename();
		}

		/// <summary>
		/// Sets the value of the item with this name in the local server's private folder. A
		/// missing local server or item is ignored.
		/// </summary>
		public void UpdateBackboneValue(string id, string NewValue)
		{
			if (LocalServer is null)
			{
				return;
			}

			BackboneDataItem item = this.LocalServer.Private.FindItem(id);
			if (item is not null)
			{
				item.Value = NewValue;
			}
		}

		public void DoSelectAll()
		{
		}
		public void DoSelectColumns()
		{
			this._DataManagerPanel.ShowGridChooseColumnsDialog();
		}
		/// <summary>
		/// For a readable data sheet, the locator is the pointer's string form followed by the
		/// grid's current selection string. Only the first selected entry is used, and non-sheet
		/// items do nothing.
		/// </summary>
		public void DoShowCellRelationships(DataManagerModule moduleRef)
		{
			if (this._DataManagerPanel.CurentSelectionList != null && this._DataManagerPanel.CurentSelectionList.Count > 0)
			{
				ISupportsMetadata itemToShow = this._DataManagerPanel.CurentSelectionList[0];

				if (itemToShow is BackboneDataItem)
				{
					if (!this.Connection.HasAccess((itemToShow as BackboneDataItem).Pointer, AccessAttributes.Read))
					{
						ShowInsufficentPermissionMessage();
						return;
					}

					BackboneDataItem dataItem = itemToShow as BackboneDataItem;

					if (dataItem.DataType == BackboneDataType.DataSheetDataType)
					{
						string portableLocator = dataItem.Pointer + _DataManagerPanel.DataSheetGrid.CurrentSelectionString;
						this.LookupReferencesForLocator(moduleRef, portableLocator, true);
					}
				}
			}
		}

		/// <summary>
		/// Data sheets are looked up with the grid's selection appended when a grid is loaded, and
		/// with the cell dialog flag set. Other items are looked up by their full path.
		/// </summary>
		public void DoShowRelationships(DataManagerModule moduleRef)
		{
			if (_DataManagerPanel.CurentSelectionList != null && _DataManagerPanel.CurentSelectionList.Count > 0)
			{
				var itemToShow = _DataManagerPanel.CurentSelectionList[0];
				
				if (itemToShow is BackboneDataItem)
				{
					if (!this.Connection.HasAccess((itemToShow as BackboneDataItem).Pointer, AccessAttributes.Read))
					{
						ShowInsufficentPermissionMessage();
						return;
					}

					BackboneDataItem dataItem = itemToShow as BackboneDataItem;

					if (dataItem.DataType == BackboneDataType.DataSheetDataType)
					{
						string portableLocator = dataItem.Pointer.ToString();
						if (_DataManagerPanel.DataSheetGrid != null)
						{
							
							portableLocator += _DataManagerPanel.DataSheetGrid.CurrentSelectionString;
						}

						this.LookupReferencesForLocator(moduleRef, portableLocator, true);
					}
					else
					{
						this.LookupReferencesForLocator(moduleRef, dataItem.Pointer.FullPath, false);
					}
				}
			}
		}

		/// <summary>
		/// Uses the first selected entry. An empty selection makes SelectedItems[0] throw
		/// ArgumentOutOfRangeException, and a folder gives a null item.
		/// </summary>
		public void DoShowXMLViewer()
		{
			IsCurentItemXMLViewable();
			var itemToView = SelectedItems[0] as BackboneDataItem;

			Window xmlWindow = new XMLViewer(itemToView);
			xmlWindow.Owner = Application.Current.MainWindow;
			xmlWindow.ShowDialog();
		}

		/// <summary>
		/// Filters the paths so existing server-stored files are overwritten only after a Yes. It
		/// then starts a FileImport batch, tracks it and its transfer rows, binds the status bar to
		/// its progress, and queues processing on the Dispatcher.
		/// </summary>
		public void DoUploadFileList(IList<string> filePathList, BackboneDataFolder parentFolder)
		{
			if (filePathList == null || filePathList.Count() == 0)
			{
				// A null or empty list opens the file dialog. A cancelled dialog returns null, and
				// the foreach below then throws, which DoImportItems' empty catch absorbs.
				filePathList = GetFileListToImport();
			}

			IList<string> filterList = new List<string>();
			string fileName;
			BackboneDataItem existingItem;
			foreach (var filePath in filePathList)
			{
				fileName = Path.GetFileName(filePath);
				existingItem = parentFolder.FindItem(fileName);
				// FileIsOnDataServer is set to "1" by Connection_UploadComplete on success.
				// Matching items that lack that flag are replaced without a prompt.
				if (existingItem != null && existingItem.FileIsOnDataServer == "1")
				{
					var showPrompt = MessageBox.Show(Application.Current.MainWindow, string.Format(Daltemex.DataManager.Properties.Resources.ItemWillBeOvewrritten, (parentFolder.Pointer.FullPath + "|" + fileName)), DataManagerMessageBoxCaption, MessageBoxButton.YesNo, MessageBoxImage.Question);
					if (showPrompt == MessageBoxResult.Yes)
					{
						filterList.Add(filePath);
					}
				}
				else
				{
					filterList.Add(filePath);
				}
			}

			if (filterList == null || filterList.Count() == 0)
			{
				return;
			}

			var import = new FileImport(filterList, Connection, parentFolder);
			_PendingFileImports.Add(import);
			
			import.ImportCompleted += OnFileImportCompleted;
			((INotifyCollectionChanged)import.TransferList).CollectionChanged += OnFileItemTransferCollectionChanged;
			this.UpdateStatusBarFileImportUpdateBinding(import);
			// Processing is queued at Normal priority instead of being run directly, so it starts
			// after the current handler returns.
			this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ProcessDelegate(import.ProcessImportList));
		}

		/// <summary>
		/// InvalidateRequerySuggested makes WPF re-evaluate command CanExecute states after the
		/// view changes.
		/// </summary>
		public void DoViewContent()
		{
			this._DataManagerPanel.DetailPanelViewType = DetailPanelView.ContentsDefault;
			System.Windows.Input.CommandManager.InvalidateRequerySuggested();
		}

		public void DoViewMetadata()
		{
			this._DataManagerPanel.DetailPanelViewType = DetailPanelView.MetadataView;
		}

		/// <summary>
		/// Opens the find dialog on the first selected entry. A folder is searched directly; an
		/// item is searched through its parent folder.
		/// </summary>
		public void FindItem(DataManagerModule moduleRef)
		{
			if (_DataManagerPanel.CurentSelectionList != null && _DataManagerPanel.CurentSelectionList.Count > 0)
			{
				var itemToShow = _DataManagerPanel.CurentSelectionList[0];
				
				if (itemToShow is BackboneDataItem)
				{
					BackboneDataItem dataItem = itemToShow as BackboneDataItem;
					if (dataItem is not null)
					{
						// When the data type Id is 29, the item itself is passed to the dialog;
						// otherwise only its parent is.
						if (dataItem.DataType.Id.Equals(29))
						{
							this.FindItemsForLocator(moduleRef, dataItem.Parent, dataItem, string.Empty);
						}
						else
						{
							this.FindItemsForLocator(moduleRef, dataItem.Parent, null, string.Empty);
						}
					}
				}

				if (itemToShow is BackboneDataFolder)
				{
					this.FindItemsForLocator(moduleRef, itemToShow as BackboneDataFolder, null, string.Empty);
				}
			}
		}

		/// <summary>
		/// Only items in the selection are queued for thumbnails. Folders are skipped.
		/// </summary>
		public void GenerateThumbnails(string source)
		{
			List<BackboneDataItem> selectedItemList = new List<BackboneDataItem>();
			foreach (ISupportsMetadata list in _DataManagerPanel.CurentSelectionList)
			{
				var currentItem = list as BackboneDataItem;
				if (currentItem != null)
				{
					selectedItemList.Add(currentItem);
				}
			}
			_thumbnailGenerator.AddItem(selectedItemList);
		}

		/// <summary>
		/// Returns true for a first selected item of script or map type, or with extension
		/// "layout", "play" or "sched". Anything else, including an empty selection, returns false.
		/// </summary>
		public bool IsCurentItemXMLViewable()
		{
			if (SelectedItems.Count > 0 && SelectedItems[0] is BackboneDataItem)
			{
				string fieldvalue = DataUtil.GetFileExtension(SelectedItems[0] as BackboneDataItem);
				BackboneDataItem item = SelectedItems[0] as BackboneDataItem;
				if (item is not null)
				{
					if (item.DataType == BackboneDataType.ScriptDataType
						|| item.DataType == BackboneDataType.MapDataType)
					{
						return true;
					}
				}
				if (fieldvalue == "layout" ||
					fieldvalue == "play" ||
					fieldvalue == "sched")
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Finds the draft folder from the tree's selected folder or item and asks the connection
		/// whether its workspace (the draft folder's parent) can be promoted. It returns false when
		/// no draft folder is found.
		/// </summary>
		public bool IsCurentSelectionValidForPromotion()
		{
			BackboneDataFolder draftFolder = null;
			BackboneDataPointer selectedPoiner = null;

			if (this.TreeSelectedItem is BackboneDataFolder)
			{
				selectedPoiner = (this.TreeSelectedItem as BackboneDataFolder).Pointer;
			}

			if (this.TreeSelectedItem is BackboneDataItem)
			{
				selectedPoiner = (this.TreeSelectedItem as BackboneDataItem).Pointer;
			}

			if (selectedPoiner is not null)
			{
				draftFolder = DataUtil.GetDraftFolder(selectedPoiner, this.Connection);
			}

			if (draftFolder != null && draftFolder.Parent is not null)
			{
				bool prom = Connection.CanPromote(draftFolder.Parent);

				return prom;
			}

			return false;
		}

		public bool IsDeploymentFolder(BackboneDataFolder folder)
		{
			return folder != null && folder.Pointer != null && string.Compare(folder.Pointer.FullPath, DeploymentFolderFullPath, StringComparison.InvariantCultureIgnoreCase) == 0;
		}

		/// <summary>
		/// Compares only the folder name with "Sheets" (index 7), ignoring case. A null folder
		/// throws inside the try and returns false.
		/// </summary>
		public bool IsFolderSheetFolder(BackboneDataFolder folder)
		{
			try
			{
				return string.Compare(_WorkspaceSubFolderNames[7], folder.Name, true) == 0;
			}
			catch { }

			return false;
		}

		/// <summary>
		/// Stricter form: the name must be "Sheets" and the full path must end with "Draft|Sheets"
		/// or "Release|Sheets". For example "||Data|Workspaces|W|Draft|Sheets" matches, while a
		/// Sheets folder under any other parent does not.
		/// </summary>
		public bool IsFolderSheetFolderEx(BackboneDataFolder folder)
		{
			try
			{
				if (folder == null || folder.Pointer == null)
				{
					return false;
				}

				return string.Compare(_WorkspaceSubFolderNames[7], folder.Name, StringComparison.OrdinalIgnoreCase) == 0 
					&& (folder.Pointer.FullPath.EndsWith(DraftSheets, StringComparison.OrdinalIgnoreCase)
					|| folder.Pointer.FullPath.EndsWith(ReleaseSheets, StringComparison.OrdinalIgnoreCase));
			}
			catch { }

			return false;
		}

		public bool IsViewCurrent(DetailPanelView view)
		{
			return view == _DataManagerPanel.DetailPanelViewType;
		}

		/// <summary>
		/// Stores the path under the root pointer's full path, so each data server keeps its own
		/// last-used path.
		/// </summary>
		public void UpdateLastPath(string path)
		{
			var dataServerName = this.Connection.Root.Pointer.FullPath;
			this.LocalServer.Configuration.SaveSetting(dataServerName, LastPathUsedSettingName, SettingsVersion, path);
		}

		public void ZoomXMLViewer(double zoom)
		{
			_DataManagerPanel.ZoomXMLViewer(zoom);
		}

		/// <summary>
		/// Returns true unless the user answers No. When file transfers and an import or export are
		/// both pending, two prompts appear and the second answer decides. Before each prompt the
		/// module is brought forward through HostExtras.Select.
		/// </summary>
		internal bool CanClose(DataManagerModule modRef)
		{
			bool ret = true;

			var dataServerIsConnected = this.Connection.LocalServer.IsDataServerSqlConnected == true
				&& this.Connection.LocalServer.IsDataServerFileCacheConnected == true;
			if (this.Connection != null && this.Connection.ServerIdentifier is not null)
			{
				if (this.Connection.LocalServer.IsDataServerConnected && dataServerIsConnected)
				{
					// check if there are file transfers
					bool pendingTransfers = IsFileTransferOnGoing();
					if (pendingTransfers)
					{
						if (modRef is not null)
						{
							modRef.HostExtras.Select(modRef.Properties.Name, this.Connection.ServerIdentifier.ToString());
						}
						var msg = string.Format(Resources.ConfirmCloseOnPendingTransfers, Environment.NewLine);
						ret = MessageBox.Show(Application.Current.MainWindow, msg, this.DataManagerMessageBoxCaption, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes;
					}
					bool pendingImportExport = _backgroundMonitor.HasOperationInProgress();
					if (pendingImportExport)
					{
						if (modRef is not null)
						{
							modRef.HostExtras.Select(modRef.Properties.Name, this.Connection.ServerIdentifier.ToString());
						}
						var msg = string.Format(Resources.ConfirmCloseOnPendingImport, Environment.NewLine);
						var op = _backgroundMonitor.GetOperationInProgress() as ExportWorkspaceProgressViewModel;
						if (op != null)
						{
							msg = string.Format(Resources.ConfirmCloseOnPendingExport, Environment.NewLine);
						}
						ret = MessageBox.Show(Application.Current.MainWindow, msg, this.DataManagerMessageBoxCaption, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes;
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Every pending import releases its temporary subscription first. If a transfer was still
		/// running, the pending list is cleared and the user is warned.
		/// </summary>
		internal void CheckForPendingFilesOnConnectionLost()
		{
			if (_PendingFileImports.Count > 0)
			{
				foreach (var item in _PendingFileImports)
				{					
					item.CleanupTempSubscription();
				}
			}

			bool isTransferInProgress = IsFileTransferOnGoing();
			if (isTransferInProgress)
			{
				_PendingFileImports.Clear();
				var msg = string.Format(Resources.WarningConnectionLostDuringFileTransfer, Environment.NewLine);
				MessageBox.Show(Application.Current.MainWindow, msg, Resources.WarningCaption, MessageBoxButton.OK, MessageBoxImage.Warning);
			}
		}

		internal bool IsFileTransferOnGoing()
		{
			// Only the FileImport batches are checked; rows left in _PendingTransferItems don't
			// count.
			if (_PendingFileImports == null || _PendingFileImports.Count == 0)
			{
				return false;
			}
			// Every FileImport's transfer list is examined. Select produces one result per import,
			// and the outer FirstOrDefault keeps the first non-null one. As a result, a running
			// transfer in any import makes this return true.
			var itemInProgress = _PendingFileImports
				.Select(fi => 
					fi.TransferList.FirstOrDefault(
						p => p.TransmissionCompletedStatus == null))
				.FirstOrDefault(p => p != null);
			return itemInProgress != null;
		}

		/// <summary>
		/// The transfer grid occupies row 3 of the panel's main grid. Its height is rows times 22
		/// plus a 23 header plus a 22 border; for 3 rows that is 66 + 23 + 22 = 111.
		/// </summary>
		private void AdjustTransferGridSize(bool hide)
		{
			int headerHeight = 23;
			int defaultRowHeight = 22;
			int borderHeight = 22;
			if (hide)
			{
				_DataManagerPanel._mainGrid.RowDefinitions[3].Height = new GridLength(0.0);
			}
			else
			{
				_DataManagerPanel._mainGrid.RowDefinitions[3].Height = new GridLength((_PendingTransferItems.Count * defaultRowHeight) + headerHeight + borderHeight);
			}
		}

		/// <summary>
		/// Returns true for an empty selection. Otherwise it stops at the first item or folder
		/// lacking WriteData access and returns false.
		/// </summary>
		private bool CanChangeMetadata()
		{
			bool ret = true;

			foreach (var item in SelectedItems)
			{
				if (item is BackboneDataItem)
				{
					ret = this.Connection.HasAccess((item as BackboneDataItem).Pointer, AccessAttributes.WriteData);
					if (!ret)
					{
						break;
					}
				}

				if (item is BackboneDataFolder)
				{
					ret = this.Connection.HasAccess((item as BackboneDataFolder).Pointer, AccessAttributes.WriteData);
					if (!ret)
					{
						break;
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// Records the pending rename under the target path and asks the server to resolve that
		/// path. The answer arrives in pointer_PointerResolved.
		/// </summary>
		private void StartValidationOfNewName(BackboneDataFolder folder, string newName)
		{
			var folderToFullPath = string.Format(CultureInfo.InvariantCulture, "{1}|{0}", newName, folder.Pointer.Path);
			Tuple<BackboneDataFolder, string> nameToCheck = null;
			// An entry already pending for the same path is kept, so a repeated rename doesn't
			// make Add throw on a duplicate key.
			if (!this._PendingNameChanges.TryGetValue(folderToFullPath, out nameToCheck))
			{
				nameToCheck = new Tuple<BackboneDataFolder, string>(folder, newName);
				this._PendingNameChanges.Add(folderToFullPath, nameToCheck);
			}

			// A single path is resolved in the batch, so the first pointer is the one to watch.
			var pointers = Connection.ResolvePointersViaBatch(new List<string> { folderToFullPath }, true);

			var pointer = pointers[0];

			pointer.PointerResolved += this.pointer_PointerResolved;
		}

		private void pointer_PointerResolved(object sender, PointerResolvedEventArgs e)
		{
			this.ProcessPointerResolvedResponse(sender as BackboneDataPointer, e);
		}

		/// <summary>
		/// Detaches the handler so each request is handled once. A pointer that doesn't resolve,
		/// for a reason other than missing read access, means the name is free and the folder is
		/// renamed.
		/// </summary>
		private void ProcessPointerResolvedResponse(BackboneDataPointer pointer, PointerResolvedEventArgs results)
		{
			if (pointer == null)
			{
				return;
			}

			pointer.PointerResolved -= this.pointer_PointerResolved;

			bool isNameAvailable = false;
			Tuple<BackboneDataFolder, string> pendingChange = null;

			if (!pointer.IsValid && !results.UserHasNoReadAccess)
			{
				isNameAvailable = true;
			}

			// The resolved pointer's FullPath must equal the stored key, ignoring case. When the
			// name is taken, the entry stays and the folder keeps its old name.
			if (isNameAvailable && this._PendingNameChanges.TryGetValue(pointer.FullPath, out pendingChange) && pendingChange != null)
			{
				pendingChange.Item1.Name = pendingChange.Item2;
				this._PendingNameChanges.Remove(pointer.FullPath);
			}
		}

		/// <summary>
		/// Removes the copy's Guid when present and shows any error. Several TryCopy calls can
		/// share one Guid, so this runs once for each completion that carries it.
		/// </summary>
		private void Connection_CopyCompleted(object sender, ItemsOperationCompletedEventArgs e)
		{
			// remove the entry from the lookup table
			if (e.UserState is not null
				&& e.UserState is Guid)
			{
				var copyGuid = (Guid)e.UserState;
				if (this._PendingOperations.Keys.Contains(copyGuid))
				{
					this._PendingOperations.Remove(copyGuid);
				}
			}

			if (e.OperationError is not null)
			{
				MessageBox.Show(string.Format(Resources.ErrorDuringCopy, e.OperationError.Message));
			}
		}

		/// <summary>
		/// Updates only rows that already exist. Download progress never creates rows for System or
		/// Network paths, so their completions find nothing.
		/// </summary>
		private void Connection_DownloadComplete(object sender, TransmissionCompletedEventArgs e)
		{
			if (e.Item is null)
			{
				return;
			}

			var item = _PendingTransferItems.Where(x => x.DataItem.Pointer.Guid == e.Item.Pointer.Guid
				&& x.TransferType == FileItemTransferType.Download).FirstOrDefault();
			if (item != null)
			{
				item.TransmissionCompletedStatus = e;
			}
		}

		private void Connection_DownloadProgress(object sender, ProgressChangedEventArgs e)
		{
			if (e.Item is null)
			{
				return;
			}

			try
			{
				string fullPath = e.Item.Pointer.FullPath;
				if (fullPath.StartsWith(ServerExplorer.SystemPrefix, StringComparison.InvariantCultureIgnoreCase) ||
					fullPath.StartsWith(ServerExplorer.NetworkPrefix, StringComparison.InvariantCultureIgnoreCase))
				{
					return;
				}
			}
			catch { }

			var item = _PendingTransferItems.Where(x => x.DataItem.Pointer.Guid == e.Item.Pointer.Guid
				&& x.TransferType == FileItemTransferType.Download).FirstOrDefault();
			if (item == null)
			{
				var newItem = new FileItemTransferProgress(e, FileItemTransferType.Download);
				// fix for crash, it is safer to add items direct to the grid data source instead of the binding
				_PendingTransferItems.Add(newItem);
				AdjustTransferGridSize(false);
			}
			else
			{
				// The cast truncates, so a Progress of 45.6 is stored as 45. Setting the status
				// back to null marks the row as running again.
				item.Progress = (int)e.Progress;
				item.TransmissionCompletedStatus = null;
			}
		}

		/// <summary>
		/// Removes the move's Guid when present and shows any error.
		/// </summary>
		private void Connection_MoveCompleted(object sender, ItemsOperationCompletedEventArgs e)
		{
			// remove the entry from the lookup table
			if (e.UserState is not null
				&& e.UserState is Guid)
			{
				var moveGuid = (Guid)e.UserState;
				if (this._PendingOperations.Keys.Contains(moveGuid))
				{
					this._PendingOperations.Remove(moveGuid);
				}
			}

			if (e.OperationError is not null)
			{
				MessageBox.Show(string.Format(Resources.ErrorDuringMove, e.OperationError.Message));
			}
		}

		/// <summary>
		/// Sets Status to completed first, then overwrites it: an error takes precedence over
		/// cancellation, and success is set only when neither applies.
		/// </summary>
		private void Connection_PromotionCompleted(object sender, ItemsOperationCompletedEventArgs e)
		{
			if (promotionData == null)
			{
				return;
			}

			this.promotionData.Status = Resources.PromotionProcessCompleted;

			if (e.UserState != null && e.UserState is Guid)
			{
				var key = (Guid)e.UserState;
				if (_PendingOperations != null && _PendingOperations.Keys != null && this._PendingOperations.Keys.Contains(key))
				{
					this._PendingOperations.Remove(key);
				}
			}

			if (e.Items != null)
			{
				this.promotionData.PromotedItems = e.Items.ToList();
			}

			if (e.Folders != null)
			{
				this.promotionData.PromotedFolders = e.Folders.ToList();
			}

			// ItemsOperationError details are kept on promotionData before the general error check
			// returns.
			if (e.OperationError is ItemsOperationError)
			{
				var oErr = e.OperationError as ItemsOperationError;
				this.promotionData.PromotionExceptions = oErr as ItemsOperationError;
			}

			if (e.OperationError is not null)
			{
				this.promotionData.Status = Resources.ErrorDuringPromotion;
				return;
			}

			if (e.Cancelled)
			{
				this.promotionData.Status = Resources.PromotionCancelled;
				return;
			}

			this.promotionData.Status = Resources.PromotionCompleteSuccess;
		}

		/// <summary>
		/// Marks the matching transfer in every batch that contains the item's Guid, and removes
		/// batches whose items have all succeeded. It then updates the grid row and flags
		/// successful items as stored on the data server.
		/// </summary>
		private void Connection_UploadComplete(object sender, TransmissionCompletedEventArgs e)
		{
			if (e.Item == null)
			{
				return;
			}
			try
			{
				string fullPath = e.Item.Pointer.FullPath;
				if (fullPath.StartsWith(ServerExplorer.SystemPrefix, StringComparison.InvariantCultureIgnoreCase) ||
					fullPath.StartsWith(ServerExplorer.NetworkPrefix, StringComparison.InvariantCultureIgnoreCase))
				{
					return;
				}
			}
			catch { }

			var importsFinished = new List<FileImport>();
			// A deferred query over _PendingFileImports. Removing batches while enumerating it
			// would throw InvalidOperationException, so finished batches are collected and removed
			// after the loop.
			var pendingImport = _PendingFileImports.Where(fi => fi.TransferList.Any(i => i.DataItem.Pointer.Guid == e.Item.Pointer.Guid));
			foreach (var fileImport in pendingImport)
			{
				var itemTransfer = fileImport.TransferList.Where(i => i.DataItem.Pointer.Guid == e.Item.Pointer.Guid).FirstOrDefault();
				if (itemTransfer != null)
				{
					itemTransfer.TransmissionCompletedStatus = e;

					// cleanup the current import if all files have been transferred
					bool allFinished = fileImport.TransferList.All(item => item.TransmissionCompletedStatus != null && item.TransmissionCompletedStatus.Succeeded);
					if (allFinished)
					{
						importsFinished.Add(fileImport);
					}
				}
			}

			foreach (var processedImport in importsFinished)
			{
				_PendingFileImports.Remove(processedImport);
			}
			var theItem = this._PendingTransferItems.Where(x => x.DataItem.Pointer.Guid == e.Item.Pointer.Guid
				&& x.TransferType == FileItemTransferType.Upload).FirstOrDefault();
			if (theItem != null)
			{
				theItem.TransmissionCompletedStatus = e;
				if (e.Succeeded)
				{
					// DoUploadFileList checks this flag to decide whether to ask before
					// overwriting.
					theItem.DataItem.FileIsOnDataServer = "1";
				}
			}
		}

		private void Connection_UploadProgress(object sender, ProgressChangedEventArgs e)
		{
			if (e.Item == null)
			{
				return;
			}
			try
			{
				string fullPath = e.Item.Pointer.FullPath;
				if (fullPath.StartsWith(ServerExplorer.SystemPrefix, StringComparison.InvariantCultureIgnoreCase) ||
					fullPath.StartsWith(ServerExplorer.NetworkPrefix, StringComparison.InvariantCultureIgnoreCase))
				{
					return;
				}
			}
			catch { }

			var item = this._PendingTransferItems.Where(x => x.DataItem.Pointer.Guid == e.Item.Pointer.Guid
				&& x.TransferType == FileItemTransferType.Upload).FirstOrDefault();
			if (item == null)
			{
				var newItem = new FileItemTransferProgress(e, FileItemTransferType.Upload);
				// fix for crash, it is safer to add items direct to the grid data source instead of the binding
				_PendingTransferItems.Add(newItem);
				AdjustTransferGridSize(false);
			}
			else
			{
				// Progress is multiplied by 100 and truncated, so 0.456 becomes 45.
				int newProgress = (int)(e.Progress * 100);
				item.Progress = newProgress;
				item.TransmissionCompletedStatus = null;
			}
		}

		/// <summary>
		/// Builds one area folder (Draft or Release) under the workspace, with every standard
		/// subfolder, the Scripting subfolders and three sheets. Any refused folder creation
		/// deletes the whole workspace and returns.
		/// </summary>
		private void CreateWorkspaceFolderStructure(BackboneDataFolder parentFolder, string area)
		{
			if (parentFolder is null)
			{
				return;
			}

			try
			{
				BackboneDataFolder draftAreaFolder;
				if (!Connection.TryAppendPublishFolder(parentFolder, area, out draftAreaFolder))
				{
					ShowInsufficentPermissionMessage();
					Connection.TryDelete(parentFolder.Pointer);
					return;
				}

				//Create the custom metadata properties
				var custVal = new MetaDataField(area);
				var custSysAttr = new MetaDataField("AccessAttributes");

				// Draft and Release each get their own integer value stored under the area name.
				// Other area names keep the plain field.
				if (area == DraftFolderName)
				{
					custVal = new MetaDataField(area, 37, BackboneDataType.IntegerDataType);
				}

				if (area == ReleaseFolderName)
				{
					custVal = new MetaDataField(area, 38, BackboneDataType.IntegerDataType);
				}

				draftAreaFolder.SystemMetadata.Add(area, custVal);
				// true here, unlike the workspace folder itself, so the permission applies to the
				// area and its subfolders.
				DataUtil.SetWorkspacePermission(draftAreaFolder, true);
				
				BackboneDataFolder sheetsFolder = null;
				BackboneDataFolder scriptingFolder = null;

				foreach (string folderName in ServerExplorer._WorkspaceSubFolderNames)
				{
					BackboneDataFolder newSubFolder;
					if (Connection.TryAppendPublishFolder(draftAreaFolder, folderName, out newSubFolder))
					{
						DataUtil.SetWorkspacePermission(newSubFolder, true);
						if (newSubFolder.Name == ServerExplorer.SheetsFolderName)
						{
							sheetsFolder = newSubFolder;
						}

						if (newSubFolder.Name == ServerExplorer.ScriptingFolderName)
						{
							scriptingFolder = newSubFolder;
							foreach (string scriptingSubFolderName in ServerExplorer._ScriptingSubFolderNames)
							{
								BackboneDataFolder newScriptingSubFolder;
								if (Connection.TryAppendPublishFolder(scriptingFolder, scriptingSubFolderName, out newScriptingSubFolder))
								{
									DataUtil.SetWorkspacePermission(newScriptingSubFolder, true);
								}
							}
						}
					}
					else
					{
						ShowInsufficentPermissionMessage();
						Connection.TryDelete(parentFolder.Pointer);
						return;
					}
				}

				// Three sheets are created from the same base name; NameGenerator keeps each one
				// unique. Publishing is deferred to the caller.
				if (sheetsFolder is not null)
				{
					for (int i = 0; i < 3; i++)
					{
						var newSheet = this.CreateDataSheet(sheetsFolder, Resources.Sheet, false);
						if (newSheet is not null)
						{
							DataUtil.SetWorkspacePermission(newSheet, true);
						}
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(Application.Current.MainWindow, string.Format(Resources.ErrorDuringCreateWorkspace, ex.Message, Environment.NewLine), DataManagerMessageBoxCaption, MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		/// <summary>
		/// Stops at the first pointer that can't be resolved. A permission refusal shows a message
		/// and moves on to the next entry.
		/// </summary>
		private void DeleteSelection(BackboneDataClipboardFormat selection)
		{
			BackboneDataPointer ptr;
			foreach (BackboneDataClipboardFormat.ClipboardFormattedPointer fmtptr in selection.PointerList)
			{
				ptr = Connection.ResolvePointer(fmtptr.Guid);
				if (ptr is null)
				{
					break;
				}

				if (!Connection.TryDelete(ptr))
				{
					ShowInsufficentPermissionMessage();
				}
			}
		}

		/// <summary>
		/// Checks copy permission for the whole folder list, then copies each folder in its own
		/// call, all tagged with one Guid. Dictionary.Remove on an already removed key returns
		/// false without throwing, so repeated failures in the loop are harmless.
		/// </summary>
		private void DoCopy(BackboneDataFolder target, IList<BackboneDataFolder> folderList, bool overwriteFlag)
		{
			if (folderList != null && folderList.Count > 0)
			{
				if (!Daltemex.Controls.BackboneDataPermissions.IsCopyPermitted(folderList.Cast<ISupportsMetadata>().Select(fld => fld).ToList()))
				{
					ShowSystemAttributesRestrictCurrentOperation();
					return;
				}

				// set guid for this operation
				var copyGuid = Guid.NewGuid();
				_PendingOperations.Add(copyGuid, "Copy");

				foreach (BackboneDataFolder folder in folderList)
				{
					try
					{
						if (!Connection.TryCopy(target, folder, overwriteFlag, copyGuid))
						{
							ShowInsufficentPermissionMessage();
							// remove the guid from operations
							_PendingOperations.Remove(copyGuid);
						}
					}
					catch (Exception e)
					{
						// remove the guid operations
						_PendingOperations.Remove(copyGuid);
						MessageBox.Show(Application.Current.MainWindow,
							string.Format("{0}:\n{1}", e.GetType(), e.Message), 
							DataManagerMessageBoxCaption,
							MessageBoxButton.OK,
							MessageBoxImage.Error);
					}
				}
			}
		}

		/// <summary>
		/// Copies all items in a single call tagged with one Guid. A refusal or exception removes
		/// that Guid again.
		/// </summary>
		private void DoCopy(BackboneDataFolder target, IList<BackboneDataItem> itemList, bool overwriteFlag)
		{
			if (itemList != null && itemList.Count > 0)
			{
				if (!Daltemex.Controls.BackboneDataPermissions.IsCopyPermitted(itemList.Cast<ISupportsMetadata>().Select(fld => fld).ToList()))
				{
					ShowSystemAttributesRestrictCurrentOperation();
					return;
				}
				// set guid for this operation
				var copyGuid = Guid.NewGuid();
				_PendingOperations.Add(copyGuid, "Copy");

				try
				{
					if (!Connection.TryCopy(target, itemList, overwriteFlag, copyGuid))
					{
						ShowInsufficentPermissionMessage();
						// remove the guid from operations
						_PendingOperations.Remove(copyGuid);
					}
				}
				catch (Exception ex)
				{
					// remove the guid from operations
					_PendingOperations.Remove(copyGuid);
					MessageBox.Show(Application.Current.MainWindow,
						string.Format("{0}:\n{1}", ex.GetType(), ex.Message),
						DataManagerMessageBoxCaption,
						MessageBoxButton.OK,
						MessageBoxImage.Error);
				}
			}
		}

		/// <summary>
		/// Checks cut permission for the whole item list and moves all items in one call tagged
		/// with one Guid.
		/// </summary>
		private void DoMove(BackboneDataFolder target, IList<BackboneDataItem> itemList, bool overwriteFlag)
		{
			if (itemList != null && itemList.Count > 0)
			{
				if (!Daltemex.Controls.BackboneDataPermissions.IsCutPermitted(itemList.Cast<ISupportsMetadata>().Select(fld => fld).ToList()))
				{
					ShowSystemAttributesRestrictCurrentOperation();
					return;
				}
				// set guid for this operation
				var moveGuid = Guid.NewGuid();
				_PendingOperations.Add(moveGuid, "Move");

				try
				{
					if (!Connection.TryMove(target, itemList, overwriteFlag, moveGuid))
					{
						ShowInsufficentPermissionMessage();
						// remove the guid from operations
						_PendingOperations.Remove(moveGuid);
					}
				}
				catch (Exception exc)
				{
					// remove the guid from operations
					_PendingOperations.Remove(moveGuid);
					MessageBox.Show(Application.Current.MainWindow,
						string.Format("{0}:\n{1}", exc.GetType(), exc.Message),
						DataManagerMessageBoxCaption,
						MessageBoxButton.OK,
						MessageBoxImage.Error);
				}
			}
		}

		/// <summary>
		/// Checks cut permission for the whole folder list, then moves each folder in its own call,
		/// all sharing one Guid.
		/// </summary>
		private void DoMove(BackboneDataFolder target, IList<BackboneDataFolder> folderList, bool overwriteFlag)
		{
			if (folderList != null && folderList.Count > 0)
			{
				if (!Daltemex.Controls.BackboneDataPermissions.IsCutPermitted(folderList.Cast<ISupportsMetadata>().Select(fld => fld).ToList()))
				{
					ShowSystemAttributesRestrictCurrentOperation();
					return;
				}
				// set guid for this operation
				var moveGuid = Guid.NewGuid();
				_PendingOperations.Add(moveGuid, "Move");

				foreach (BackboneDataFolder folder in folderList)
				{
					try
					{
						if (!Connection.TryMove(target, folder, overwriteFlag, moveGuid))
						{
							ShowInsufficentPermissionMessage();
							// remove the guid from operations
							_PendingOperations.Remove(moveGuid);
						}
					}
					catch (Exception exc)
					{
						// remove the guid from operations
						_PendingOperations.Remove(moveGuid);
						MessageBox.Show(Application.Current.MainWindow,
							string.Format("{0}:\n{1}", exc.GetType(), exc.Message),
							DataManagerMessageBoxCaption,
							MessageBoxButton.OK,
							MessageBoxImage.Error);
					}
				}
			}
		}

		/// <summary>
		/// Shows the find dialog modally. A cell chosen in it triggers Dialog_CellSelectedEvent
		/// while the dialog is open.
		/// </summary>
		private void FindItemsForLocator(DataManagerModule moduleRef, BackboneDataFolder rootFolder, BackboneDataItem dataItem, string value)
		{
			ItemFindDialog fwin = new ItemFindDialog(this.Connection, moduleRef, rootFolder, dataItem, value, false);
			fwin.Owner = Application.Current.MainWindow;
			fwin.CellSelectedEvent += new EventHandler(Dialog_CellSelectedEvent);
			fwin.ShowDialog();
			// Removing a newly created delegate works because delegates compare equal when they
			// share the same target and method.
			fwin.CellSelectedEvent -= new EventHandler(Dialog_CellSelectedEvent);
			fwin.Owner = null;
		}

		void Dialog_CellSelectedEvent(object sender, EventArgs e)
		{
			fullPath = (sender as ItemFindDialog).SelectedCellFullpath;
			// The pointer part ends just before the '!'. The length passed is IndexOf('!'), so
			// only the '!' and what follows are dropped. If there is no '!', IndexOf returns -1
			// and Substring throws.
			this._DataManagerPanel.SelectedPointer = this.Connection.ResolvePointer(fullPath.Substring(0, fullPath.IndexOf('!')));
			// If the sheet grid is not loaded yet, selection waits for SheetLoadedEvent.
			if (this._DataManagerPanel.DataSheetGrid != null)
			{
				this.DoSelect();
			}

			else
			{
				this._DataManagerPanel.SheetLoadedEvent += new EventHandler(DataManagerPanel_SheetLoadedEvent);
			}
		}

		/// <summary>
		/// Detaches itself once the grid exists, so it selects the cell a single time.
		/// </summary>
		void DataManagerPanel_SheetLoadedEvent(object sender, EventArgs e)
		{
			if (this._DataManagerPanel.DataSheetGrid != null)
			{
				this._DataManagerPanel.SheetLoadedEvent -= new EventHandler(DataManagerPanel_SheetLoadedEvent);
				this.DoSelect();
			}
		}

		/// <summary>
		/// Clears the grid selection and selects the cell parsed from the text after the first '!'.
		/// If parsing fails, cell keeps its default value.
		/// </summary>
		private void DoSelect()
		{
			this._DataManagerPanel.DataSheetGrid.Model.Selections.Clear();
			CellLocation cell = default(CellLocation);
			CellLocation.TryParse(fullPath.Substring((fullPath.IndexOf('!') + 1), fullPath.Length - (fullPath.IndexOf('!') + 1)), out cell);
			GridRangeInfo gridRange = GridRangeInfo.Cell(cell.Row, cell.Column);
			this._DataManagerPanel.DataSheetGrid.Model.SelectedCells = gridRange;
		}

		/// <summary>
		/// Opens a multi-select file dialog. It returns the chosen paths when the dialog reports a
		/// found item or an OK with at least one selection, and null otherwise.
		/// </summary>
		private IList<string> GetFileListToImport()
		{
			var dialog = new FileOpenSaveDialog(
				"ImagePath", 
				Resources.ImportFiles,
				Resources.ImportTip, 
				true,
				true,
				null);

			dialog.ModuleReference = this._ModuleRef;
			dialog.LocalServer = Connection.LocalServer;
			this.SetPropertiesOnDialogWindow(dialog, WorkType.ImportItems);
			var res = dialog.ShowDialog();
			if (dialog.UserFoundItem
				|| (res.HasValue
					&& res.Value
					&& dialog.SelectedItems != null
					&& dialog.SelectedItems.Count() > 0))
			{
				IList<string> stringList = new List<String>();
				foreach (string selectedItem in dialog.SelectedItems)
				{
					stringList.Add(selectedItem);
				}

				return stringList;
			}
			return null;
		}

		/// <summary>
		/// Returns true and writes the chosen path back through the ref parameter when the dialog
		/// ends with OK and a non-empty name. "C:\out\ws" becomes "C:\out\ws.mxd", while a name
		/// already ending in those letters is left as it is.
		/// </summary>
		private bool GetFilePathToExport(ref String filePathString, string windowTitleName, WorkType workType)
		{
			var dialog = new FileOpenSaveDialog(
				"ExportPath",
				windowTitleName,
				Resources.ExportSaveButtonLbl,
				true,
				false,
				null);

			dialog.LocalServer = this.Connection.LocalServer;
			dialog.InitialDirectorySelectedItemName = filePathString;
			SetPropertiesOnDialogWindow(dialog, workType);
			var res = dialog.ShowDialog();
			if (res.HasValue && res.Value == true)
			{
				string pathFromDialogForDownload = dialog.SelectedItemFullName;
				if (!String.IsNullOrEmpty(pathFromDialogForDownload))
				{
					if (!pathFromDialogForDownload.EndsWith(this.WorkspaceExportFileDefaultExtension, StringComparison.InvariantCultureIgnoreCase))
					{
						pathFromDialogForDownload = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", pathFromDialogForDownload, this.WorkspaceExportFileDefaultExtension);
					}
					filePathString = pathFromDialogForDownload;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Accepts either a found item or an OK with exactly one selection, and returns the first
		/// selected path. Otherwise it returns null.
		/// </summary>
		private String GetFilePathToImport(string windowTitleName, WorkType workType)
		{
			var dialog = new FileOpenSaveDialog(
				"ImportPath",
				windowTitleName,
				Resources.Import,
				true,
				true,
				null);

			dialog.LocalServer = Connection.LocalServer;
			dialog.ModuleReference = this._ModuleRef;
			SetPropertiesOnDialogWindow(dialog, workType);
			var res = dialog.ShowDialog();
			if (dialog.UserFoundItem
				|| (res.HasValue 
					&& res.Value 
					&& dialog.SelectedItems != null 
					&& dialog.SelectedItems.Count() == 1))
			{
				string p = String.Empty;

				foreach (string selectedItem in dialog.SelectedItems)
				{
					p = selectedItem;
					break;
				}

				return p;
			}
			return null;
		}

		/// <summary>
		/// Falls back to the server name when no setting is stored and the out value is null.
		/// </summary>
		private string GetLastPath(string dataServerName)
		{
			string p = dataServerName;
			this.LocalServer.Configuration.TryGetSetting(dataServerName, LastPathUsedSettingName, SettingsVersion, out p);
			return p ?? dataServerName;
		}

		/// <summary>
		/// Finds the panel by Uid inside the dock window's DockPanel and main grid, hands it the
		/// connection and local server, and binds the tree selection to TreeSelectedItem. The last
		/// step makes the transfer collection the grid's data source.
		/// </summary>
		private void IntializeUIReferences()
		{
			// First we set up our container children
			var mainHost = this.DisplayDockWindow.Content as System.Windows.Controls.DockPanel;
			System.Windows.Controls.Grid mainGrid = null;

			if (mainHost == null)
			{
				return;
			}

			foreach (var element in mainHost.Children)
			{
				if ((element as System.Windows.UIElement).Uid == "_mainGrid")
				{
					mainGrid = element as System.Windows.Controls.Grid;
					break;
				}
			}

			// Named elements are problematic when creating separate instances of the same DataTemplate usage
			foreach (var element in mainGrid.Children)
			{
				if ((element as System.Windows.UIElement).Uid == "_DataManagerPanel")
				{
					this._DataManagerPanel = element as DataPanelDM;
					this._DataManagerPanel.Name = "_DataManagerPanel";
				}
			}

			// Reads the property only for whatever its getter does; the value is thrown away.
			_ = ModuleResources.Dictionary;
			this._DataManagerPanel.DataFolderOrItemNameChanged += this.OnDataFolderOrItemNameChanged;
			this._DataManagerPanel.Connection = Connection;
			this._DataManagerPanel.LocalServer = this.LocalServer;

			Binding selectedData = new Binding("SelectedItem") { Source = _DataManagerPanel._TreeView, Mode = System.Windows.Data.BindingMode.OneWay };
			BindingOperations.SetBinding(this, ServerExplorer.TreeSelectedItemProperty, selectedData);
			_DataManagerPanel.SetDataSourceForFileTransferGrid(_PendingTransferItems);
		}

		/// <summary>
		/// Returns true for the listed content types. OnFileItemTransferCollectionChanged marks
		/// those as already complete.
		/// </summary>
		private bool IsDataItemMemoryBased(BackboneDataItem dItem)
		{
			if (dItem == null)
			{
				return false;
			}

			if (dItem.DataType == BackboneDataType.LayoutDataType ||
				dItem.DataType == BackboneDataType.PlaylistDataType ||
				dItem.DataType == BackboneDataType.ScheduleDataType ||
				dItem.DataType == BackboneDataType.ScriptDataType ||
				dItem.DataType == BackboneDataType.PlayerViewDataType ||
				dItem.DataType == BackboneDataType.ScriptTaskDataType ||
				dItem.DataType == BackboneDataType.TransmissionScheduleDataType ||
				dItem.DataType == BackboneDataType.DataConverterDataType)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Leaves value unchanged when there is no local server or no item. The unboxing cast
		/// throws InvalidCastException unless the stored value is a boxed int.
		/// </summary>
		private void LoadPrivateValue(string name, ref int value)
		{
			if (this.LocalServer != null)
			{
				BackboneDataItem item = this.LocalServer.Private.FindItem(name);
				if (item != null)
				{
					value = (int)item.Value;
				}
			}
		}

		/// <summary>
		/// A sender that is not a LocalBackboneServer sets LocalServer to null, after which
		/// NewWorkspaceDefaultName drops the user name.
		/// </summary>
		private void LocalServer_DataServerChangeDetected(object sender, DataServerHasChangedArgs e)
		{
			this.LocalServer = sender as LocalBackboneServer;
		}

		/// <summary>
		/// Shows the cleanup dialog modally after starting the lookup of the given paths.
		/// </summary>
		private void LookupDependenciesForLocator(DataManagerModule moduleRef, List<string> paths)
		{
			ReferenceResultModel model = new ReferenceResultModel(this.Connection);
			ReferenceResultViewModel viewModel = new ReferenceResultViewModel(moduleRef, model);
			FileCleanupDialog cleanupDialog = new FileCleanupDialog(viewModel);
			cleanupDialog.Owner = Application.Current.MainWindow;
			cleanupDialog.LocateItems(paths);
			cleanupDialog.ShowDialog();
			cleanupDialog.Owner = null;
		}

		/// <summary>
		/// The related-items window is modeless. It is shown first, its owner is cleared right
		/// away, and then the lookup starts.
		/// </summary>
		private void LookupReferencesForLocator(DataManagerModule moduleRef, string path, bool cellDialog)
		{
			ItemReferenceModel model = new ItemReferenceModel(this.Connection);
			ItemReferenceViewModel viewModel = new ItemReferenceViewModel(moduleRef, model);
			RelatedItemsDialog relatedDialog = new RelatedItemsDialog(viewModel, true, cellDialog);
			relatedDialog.Owner = Application.Current.MainWindow;
			relatedDialog.Show();
			relatedDialog.Owner = null;
			viewModel.LookupItem(path, true);
		}

		/// <summary>
		/// Hides the status bar's text border and shows its progress control bound to this publish
		/// progress.
		/// </summary>
		private void NewPublishStatus(PublishProgress progress)
		{
			progress.Name = Resources.Uploading;
			_StatusBarDM._BorderTextProgress.Visibility = Visibility.Collapsed;
			_StatusBarDM.Progress.Progress = progress;
			_StatusBarDM.Progress.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Applies a name edit from the panel. Unpublished folders and all items are renamed at
		/// once, and the parent is published if it is unpublished. A published folder whose name
		/// changes beyond letter case is validated on the server when permissions are enabled.
		/// </summary>
		private void OnDataFolderOrItemNameChanged(object sender, EventArgs e)
		{
			var dataManagerGridPanelEventType = e as DataPanelDmEventArgs;
			string itemCurrentName = dataManagerGridPanelEventType.NewName;
			string itemOldName = dataManagerGridPanelEventType.OldName;

			if (dataManagerGridPanelEventType.IsFolder)
			{
				var bdFolderNameChanged = dataManagerGridPanelEventType.Folder;
				if (bdFolderNameChanged != null)
				{
					if (bdFolderNameChanged.IsUnpublished)
					{
						bdFolderNameChanged.Name = itemCurrentName;
						if (bdFolderNameChanged.IsUnpublished)
						{
							Connection.PublishFolder(bdFolderNameChanged.Parent);
						}
					}
					else if (string.Compare(itemCurrentName, itemOldName, StringComparison.OrdinalIgnoreCase) != 0)
					{
						// validate ws name on the server, if permission state enabled
						if (Connection.PermissionsState == PermissionsState.Enabled)
						{
							StartValidationOfNewName(bdFolderNameChanged, itemCurrentName);
						}
						else
						{
							bdFolderNameChanged.Name = itemCurrentName;
						}
					}
				}				
			}
			else
			{
				var bdItemNameChanged = dataManagerGridPanelEventType.DataItem;
				if (bdItemNameChanged != null)
				{
					bdItemNameChanged.Name = itemCurrentName;
					if (bdItemNameChanged.IsUnpublished)
					{
						this.Connection.PublishFolder(bdItemNameChanged.Parent);
					}
				} 
			}
		}

		/// <summary>
		/// Detaches both handlers, stops the status-bar import binding, publishes the target folder
		/// when required and releases the temporary subscription. Removing the batch from
		/// _PendingFileImports is left to Connection_UploadComplete.
		/// </summary>
		private void OnFileImportCompleted(object sender, FileImportEventArgs e)
		{
			FileImport fi = (sender as FileImport);
			fi.ImportCompleted -= OnFileImportCompleted;
			this.UpdateStatusBarFileImportUpdateBinding(null);
			((INotifyCollectionChanged)fi.TransferList).CollectionChanged -= OnFileItemTransferCollectionChanged;
			if (fi.IsTargetFolderPublishRequired)
			{
				this.Connection.PublishFolder(fi.TargetBackboneFolder);
			}
			fi.CleanupTempSubscription();
		}

		/// <summary>
		/// Only additions are handled. A new row is added unless an upload row with the same Guid
		/// already exists, in which case that row is reset to zero progress and a running state.
		/// </summary>
		private void OnFileItemTransferCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
                    {
						// these will be the changed nodes as far as the collection is concerned
						var newItems = e.NewItems.Cast<FileItemTransferProgress>();
						foreach (var item in newItems)
						{
							var existingUpload = _PendingTransferItems.
								Where(p => p.DataItem.Pointer.Guid == item.DataItem.Pointer.Guid && p.TransferType == FileItemTransferType.Upload).
								FirstOrDefault();
							if (existingUpload == null)
							{
								// memory based items, e.g. script files the progress is 100%
								if (this.IsDataItemMemoryBased(item.DataItem))
								{
									// Content types held in memory get a completion status right
									// away, so IsFileTransferOnGoing doesn't count them as
									// running.
									item.Progress = 1;
									item.TransmissionCompletedStatus = new TransmissionCompletedEventArgs(item.DataItem, false, TransportError.None);
								}
								// fix for crash, it is safer to add items direct to the grid data source instead of the binding
								_PendingTransferItems.Add(item);
								AdjustTransferGridSize(false);
							}
							else
							{
								existingUpload.Progress = 0;
								existingUpload.TransmissionCompletedStatus = null;
							}
						}
						break;
                    }
				case NotifyCollectionChangedAction.Remove:
				case NotifyCollectionChangedAction.Replace:
				case NotifyCollectionChangedAction.Move:
				case NotifyCollectionChangedAction.Reset:
				default:
					return;
			}
		}

		/// <summary>
		/// Updates the tree folder only for folder events, and always asks WPF to re-query command
		/// states.
		/// </summary>
		private void OnParentFolderChanged(object sender, EventArgs e)
		{
			var dataManagerGridPanelEventType = e as DataPanelDmEventArgs;
			if (dataManagerGridPanelEventType.IsFolder)
			{
				this.TreeSelectedFolder = dataManagerGridPanelEventType.Folder;
			}
			System.Windows.Input.CommandManager.InvalidateRequerySuggested();
		}

		private void OnPublishProgressComplete(object sender, EventArgs e)
		{
			PublishProgress comp = sender as PublishProgress;
			comp.Complete -= this.OnPublishProgressComplete;
		}

		/// <summary>
		/// Maps the extension value, case-sensitively, to a module name and opens the pointer
		/// there. Unknown values and a missing HostExtras do nothing.
		/// </summary>
		private void OpenItemInModule(DataManagerModule _ModuleRef, BackboneDataPointer pointer, string extensionFieldValue)
		{
			var _ModuleExtras = _ModuleRef.HostExtras;

			if (_ModuleExtras != null)
			{
				if (!string.IsNullOrEmpty(extensionFieldValue))
				{
					string modAddInAction = extensionFieldValue;

					switch (modAddInAction)
					{
						case "datamanagerview":
							_ModuleExtras.Select("Data Manager", pointer.FullPath);
							break;
						case "play":
							_ModuleExtras.Select("Playlist Builder", pointer.FullPath);
							break;

						case "layout":
							_ModuleExtras.Select("Layout Designer", pointer.FullPath);
							break;

						case "sched":
							_ModuleExtras.Select("Schedule Builder", pointer.FullPath);
							break;

						case "script":
							_ModuleExtras.Select("Script Editor", pointer.FullPath);
							break;

						case "Playerview":
							_ModuleExtras.Select("Player Manager", pointer.FullPath);
							break;

						case "logview":
							_ModuleExtras.Select("Log Viewer", pointer.FullPath);
							break;

						case "systemview":
							_ModuleExtras.Select("System Manager", pointer.FullPath);
							break;

						case "mmap":
							_ModuleExtras.Select("Map Builder", pointer.FullPath);
							break;
					}
				}
			}
		}

		/// <summary>
		/// The group named "Properties" allows single selection only; every other group allows
		/// extended selection.
		/// </summary>
		private void PropertyWindowSelectedGroupChanged(object sender, EventArgs args)
		{
			var wind = sender as PropertyWindow;
			if (wind != null)
			{
				if (wind.SelectedGroupName != null && wind.SelectedGroupName.ToString() == "Properties")
				{
					wind.SelectionMode = System.Windows.Controls.SelectionMode.Single;
				}
				else
				{
					wind.SelectionMode = System.Windows.Controls.SelectionMode.Extended;
				}
			}
		}

		/// <summary>
		/// Formats read-only values with ToString, showing null as an empty string.
		/// </summary>
		private string ReadFormatter(object val)
		{
			if (val != null)
			{
				return val.ToString();
			}

			return string.Empty;
		}

		/// <summary>
		/// Creates an integer item when none exists. Otherwise it forces the type to integer and
		/// overwrites the value.
		/// </summary>
		private void SavePrivateValue(string name, int value)
		{
			if (this.LocalServer != null)
			{
				BackboneDataItem item = this.LocalServer.Private.FindItem(name);
				if (item == null)
				{
					item = new BackboneDataItem(name, value, BackboneDataType.IntegerDataType);
					this.LocalServer.AddItem(this.LocalServer.Private, item);
					return;
				}

				item.DataType = BackboneDataType.IntegerDataType;
				item.Value = value;
			}
		}

		/// <summary>
		/// Sets the extension, filter and multi-select options for each WorkType. The all-files
		/// filter is added last for every type, after the type-specific filter.
		/// </summary>
		private void SetPropertiesOnDialogWindow(FileOpenSaveDialog dialog, WorkType workType)
		{
			if (dialog == null)
			{
				return;
			}

			switch (workType)
			{
				case WorkType.ImportWorkspace:
					{
						dialog.AllowMultiSelect = false;
						dialog.DefaultExtension = this.WorkspaceExportFileDefaultExtension;
						dialog.AddFileFilter(Resources.WorkspaceExport + this.WorkspaceExportFileExtensionFilter);
						break;
					}

				case WorkType.ExportWorkspace:
					{
						dialog.DefaultExtension = this.WorkspaceExportFileDefaultExtension;
						dialog.AddFileFilter(Resources.ExportFilterNameWorkspaceExport + this.WorkspaceExportFileExtensionFilter);
						break;
					}

				case WorkType.ImportScripts:
					{
						dialog.DefaultExtension = this.WorkspaceExportFileDefaultExtension;
						dialog.AddFileFilter(Resources.ExportScripts + this.WorkspaceExportFileExtensionFilter);
						break;
					}

				case WorkType.ExportScripts:
					{
						dialog.DefaultExtension = this.WorkspaceExportFileDefaultExtension;
						dialog.AddFileFilter(Resources.ExportScripts + this.WorkspaceExportFileExtensionFilter);
						break;
					}

				case WorkType.ImportItems:
					{
						dialog.AllowMultiSelect = true;
						break;
					}
			}

			dialog.AddFileFilter(Daltemex.Controls.Localized.GetCommonString(Localized.MoxieCommon.AllFiles) + " (*.*)|*.*");
		}

		private void ShowInsufficentPermissionMessage()
		{
			MessageBox.Show(Application.Current.MainWindow, Resources.InfoMessageInsuficientPermissions, this.DataManagerMessageBoxCaption, MessageBoxButton.OK, MessageBoxImage.Error);
		}

		private void ShowSystemAttributesRestrictCurrentOperation()
		{
			MessageBox.Show(Application.Current.MainWindow, Resources.InfoMessageSysAttributesDoNotAllowRequestedOp, this.DataManagerMessageBoxCaption, MessageBoxButton.OK, MessageBoxImage.Error);
		}

		private static void StatusBarMessagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		}

		/// <summary>
		/// Exactly one of the two properties is non-null for a folder or an item, and both are null
		/// for anything else.
		/// </summary>
		private static void TreeSelectedItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ServerExplorer se = d as ServerExplorer;
			se.TreeSelectedFolder = e.NewValue as BackboneDataFolder;
			se.TreeSelectedDataItem = e.NewValue as BackboneDataItem;
		}

		/// <summary>
		/// Always clears the previous text binding first. With a batch, the status text follows its
		/// ProgressText property and the animation starts; with null, the animation stops.
		/// </summary>
		private void UpdateStatusBarFileImportUpdateBinding(FileImport fi)
		{
			BindingOperations.ClearBinding(this._StatusBarDM.textMessage, TextBlock.TextProperty);
			if (fi != null)
			{
				var binding = new Binding() { Mode = BindingMode.OneWay, Source = fi };
				_StatusBarDM.StartDelayAnimation(Resources.ImportItems);
				binding.Path = new PropertyPath("ProgressText");
				this._StatusBarDM.textMessage.SetBinding(TextBlock.TextProperty, binding);
			}
			else
			{
				_StatusBarDM.StopDelayAnimation();
			}
		}

		/// <summary>
		/// Turns the clipboard pointers into item and folder lists for the paste. It skips anything
		/// that would land in its own location, asks before overwriting, and deletes destination
		/// items the user agrees to replace. An invalid pointer stops processing of all remaining
		/// entries.
		/// </summary>
		private void VerifySelection(BackboneDataFolder target, BackboneDataClipboardFormat selection, ref List<BackboneDataItem> itemList, ref List<BackboneDataFolder> folderList, ref bool IsOverwriteAllowed)
		{
			BackboneDataPointer destPtr;
			BackboneDataItem item;
			BackboneDataPointer destItemPtr;
			BackboneDataItem destItem;
			MessageBoxResult userResponse;
			BackboneDataFolder folder;
			string targetPath, folderPath, errorMessage;
			bool matchFound, abortDirMove, existingFolderWasDeleted;
			MessageBoxResult messageBoxResult;

			foreach (BackboneDataClipboardFormat.ClipboardFormattedPointer fmtptr in selection.PointerList)
			{
				destPtr = this.Connection.ResolvePointer(fmtptr.FullPath);

				if (destPtr is null || !destPtr.IsValid)
				{
					// destination not longer exists
					MessageBox.Show(Application.Current.MainWindow, string.Format(Resources.ItemNolongerValid, fmtptr.FullPath), this.DataManagerMessageBoxCaption, 
						MessageBoxButton.OK, MessageBoxImage.Information);
					break;
				}

				if (destPtr.Type == PointerType.DataItem)
				{
					item = this.Connection[destPtr] as BackboneDataItem;

					if (item is null)
					{
						// destination not longer exists
						MessageBox.Show(Application.Current.MainWindow, string.Format(Resources.ItemNolongerValid, fmtptr.FullPath),
							this.DataManagerMessageBoxCaption, MessageBoxButton.OK, MessageBoxImage.Information);
						continue;
					}

					destItemPtr = this.Connection.ResolvePointer(target.Pointer.FullPath + "|" + item.Name);

					if (destItemPtr != null && destItemPtr.IsValid)
					{
						// name must be changed or overwrite prompt must be answered
						destItem = this.Connection[destItemPtr] as BackboneDataItem;

						if (string.Compare(destItemPtr.FullPath, item.Pointer.FullPath, StringComparison.OrdinalIgnoreCase) == 0)
						{
							// An item pasted into the folder that already holds it is skipped with
							// a message.
							MessageBox.Show(Application.Current.MainWindow, string.Format(Resources.UnabletoCopyItemSameLocation, item.Name),
								this.DataManagerMessageBoxCaption, MessageBoxButton.OK, MessageBoxImage.Information);

							continue;
						}
						else if (destItem != null)
						{
							// prompt to overwrite or abort
							userResponse = MessageBox.Show(Application.Current.MainWindow, string.Format(Resources.ItemWillBeOvewrritten, destItem.Pointer.FullPath), this.DataManagerMessageBoxCaption, MessageBoxButton.YesNo, MessageBoxImage.Question);
							if (userResponse == MessageBoxResult.Yes)
							{
								IsOverwriteAllowed = true;

								itemList.Add(item);
								// The existing destination item is deleted here, before the copy
								// or move starts. Answering No leaves the pasted item out.
								Connection.TryDelete(destItemPtr);
							}
						}
					}
					else
					{
						itemList.Add(item);
					}
				}

				if (destPtr.Type == PointerType.DataFolder)
				{
					folder = this.Connection.GetFolder(destPtr);

					// A folder pasted onto itself or into its current parent is skipped.
					if (folder.Pointer.Guid == target.Pointer.Guid ||
						folder.Parent.Pointer.Guid == target.Pointer.Guid)
					{
						MessageBox.Show(Application.Current.MainWindow,
							Resources.UnabletoCopyFolderSameLocation,
							this.DataManagerMessageBoxCaption, MessageBoxButton.OK, MessageBoxImage.Information);
						continue;
					}

					targetPath = string.Format("{0}|", target.Pointer.FullPath);
					folderPath = string.Format("{0}|", folder.Pointer.FullPath);
					// The trailing '|' makes this a whole-segment test. Target "||Data|A|B|"
					// starts with folder "||Data|A|" and is refused, while "||Data|AB|" does not
					// match.
					if (targetPath.StartsWith(folderPath))
					{
						errorMessage = String.Format(Daltemex.DataManager.Properties.Resources.UnabletoCopyFolderOnItself,
							folder.Name);
						MessageBox.Show(Application.Current.MainWindow,
							errorMessage,
							Daltemex.DataManager.Properties.Resources.CopyFolder,
							MessageBoxButton.OK,
							MessageBoxImage.Information);
					}
					else
					{
						if (target.Children.Count == 0)
						{
							folderList.Add(folder);
						}
						else
						{
							matchFound = false;
							abortDirMove = false;

							foreach (BackboneDataFolder f in target.Children)
							{
								if (string.Compare(f.Name, folder.Name, StringComparison.OrdinalIgnoreCase) == 0)
								{
									// When the existing folder can be deleted, the user may choose
									// to overwrite it. No aborts this folder, and a non-deletable
									// clash only warns and skips it.
									existingFolderWasDeleted = BackboneDataPermissions.IsDeletePermitted(f) &&  this.Connection.CanDelete(f.Pointer);
									if (existingFolderWasDeleted)
									{
										messageBoxResult = MessageBox.Show(Application.Current.MainWindow, 
											string.Format(Resources.FolderWillBeOverwrriten, f.Pointer.FullPath), 
											this.DataManagerMessageBoxCaption, 
											MessageBoxButton.YesNo, 
											MessageBoxImage.Question);

										if (messageBoxResult == MessageBoxResult.Yes)
										{
											IsOverwriteAllowed = true;

											matchFound = true;
											folderList.Add(folder);
										}
										else
										{
											abortDirMove = true;
										}
									}
									else
									{
										// cannot overwrite folder
										MessageBox.Show(Application.Current.MainWindow, string.Format(Resources.ItemAlreadyExistCantbeOverwriten, f.Pointer.FullPath),
											this.DataManagerMessageBoxCaption,
											MessageBoxButton.OK, 
											MessageBoxImage.Warning);

											matchFound = true;
									}
								}
							}

							if (!matchFound && !abortDirMove)
							{
								// no name conflict
								folderList.Add(folder);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Places read-only field items before editable ones and orders each kind by Name. Any
		/// other pair compares as equal.
		/// </summary>
		private class AddSorter : IComparer
		{
			public int Compare(object x, object y)
			{
				if (x is MetadataFieldItem && y is ReadonlyMetadataFieldItem)
				{
					return 1;
				}

				if (x is ReadonlyMetadataFieldItem && y is MetadataFieldItem)
				{
					return -1;
				}

				if (x is MetadataFieldItem && y is MetadataFieldItem)
				{
					return (x as MetadataFieldItem).Name.CompareTo((y as MetadataFieldItem).Name);
				}

				if (x is ReadonlyMetadataFieldItem && y is ReadonlyMetadataFieldItem)
				{
					return (x as ReadonlyMetadataFieldItem).Name.CompareTo((y as ReadonlyMetadataFieldItem).Name);
				}

				return 0;
			}
		}
	}
}
