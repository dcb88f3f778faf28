using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives;
using DevComponents.WpfDock;
using Microsoft.Win32;
using Daltemex.Common;
using Daltemex.Configuration;
using Daltemex.Controls;
using Daltemex.Controls.Dialogs;
using Daltemex.Data;
using Daltemex.Script.Api.Concrete.V3;
using Daltemex.Script.Execution;
using Daltemex.Controls;
using Daltemex.Script.Extensions;
using Daltemex.Script.Module.Core;
using Daltemex.Script.PropertyWindowHelper;
using Daltemex.Script.Client;
using Path = System.IO.Path;
using Selector = System.Windows.Controls.Primitives.Selector;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;
using UserControl = System.Windows.Controls.UserControl;

namespace Daltemex.Script.Editor.Module
{
 /// <summary>
 /// Main content control for script editor.
 /// </summary>
 public partial class MainContentControl : UserControl, INotifyPropertyChanged
 {
 public const string ScriptExtension = "script";

 #region Events

 /// <summary>
 /// Occurs when a property value is changed.
 /// </summary>
 public event PropertyChangedEventHandler PropertyChanged;

 /// <summary>
 /// Occurs when the Server property is changed.
 /// </summary>
 public event EventHandler ServerChanged;

 /// <summary>
 /// Occurs when the Connection property is changed.
 /// </summary>
 public event EventHandler ConnectionChanged;

 /// <summary>
 /// Occurs when the LastScriptPath property is changed.
 /// </summary>
 public static event EventHandler LastScriptPathChanged;

 #endregion //Events

 #region Event Processing

 /// <summary>
 /// Called when a property value is changed.
 /// </summary>
 /// <param name="propertyName">Property being changed.</param>
 private void OnPropertyChanged(string propertyName)
 {
 // The handler is copied to a local so that a subscriber detaching between the check and the call
 // cannot cause a null call.
 var handler = PropertyChanged;
 if (handler != null)
 {
 handler(this, new PropertyChangedEventArgs(propertyName));
 }
 }

 /// <summary>
 /// Called when the Server property is changed.
 /// </summary>
 protected void OnServerChanged()
 {
 var handler = ServerChanged;
 if (handler != null)
 {
 handler(this, EventArgs.Empty);
 }
 }

 /// <summary>
 /// Called when the Connection property is changed.
 /// </summary>
 protected void OnConnectionChanged()
 {
 var handler = ConnectionChanged;
 if (handler != null)
 {
 handler(this, EventArgs.Empty);
 }
 }

 /// <summary>
 /// Called when the LastScriptPath property is changed.
 /// </summary>
 private static void OnLastScriptPathChanged()
 {
 var handler = LastScriptPathChanged;
 if (handler != null)
 {
 handler(null, EventArgs.Empty);
 }
 }

 #endregion //Event Processing

 #region Constructors

 /// <summary>
 /// Contructor for the class.
 /// </summary>
 /// <param name="module">The script editor module.</param>
 public MainContentControl(ScriptEditorModule module)
 {
 InitializeComponent();

 _ModuleRef = module;

 SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;

 _ScriptTabs = new MoxieTabControl(_MainDock, this);
 _ScriptTabs.Name = "_ScriptTabs";
 _ScriptTabs.Focusable = true;
 _ScriptTabs.SelectionChanged += _ScriptTabs_SelectionChanged;

 _ScriptRecoveryManager = new ScriptRecoveryManager();
 recoveredScriptItems = _ScriptRecoveryManager.RecoveredScripts;

 // A blank script is created first so there is always one tab, even when recovery is declined.
 NewScript();

 // The recovery prompt appears only when scripts from an earlier session are found.
 if (recoveredScriptItems.Count() > 0)
 {
 ScriptRecoveryWindow window = new ScriptRecoveryWindow(_ScriptRecoveryManager);
 window.RecoverScripts += new EventHandler(ScriptRecoveryWindow_RecoverScripts);
 window.Owner = module.Host.ApplicationMainForm;
 window.ShowDialog();
 }
 }

 void ScriptRecoveryWindow_RecoverScripts(object sender, EventArgs e)
 {
 // Recovered tabs are loaded first, then the stored copies are deleted. Their contents now live
 // only in the open tabs.
 LoadRecoveredScripts(recoveredScriptItems);
 _ScriptRecoveryManager.DeleteRecoveredScripts();
 }

 private void LoadRecoveredScripts(List<ScriptItem> recoveredScriptItems)
 {
 foreach (var scriptItem in recoveredScriptItems)
 {
 var editorControl = new ScriptEditorControl();
 editorControl.ScriptItem = scriptItem;

 var dockWindow = _ScriptTabs.NewMoxieDockWindow();
 dockWindow.Content = editorControl;
 dockWindow.Closing += dockWindow_Closing;

 var tabHeader = scriptItem.Description;

 _ScriptTabs.AddMoxieTab(dockWindow, tabHeader, string.Empty);
 // Recovered scripts start as changed, so closing them prompts for a save.
 _Documents.Add(new ScriptDocument { ScriptItem = scriptItem, DockWindow = dockWindow, ScriptEditorControl = editorControl, IsChangedSinceLastSave = true });
 scriptItem.PropertyChanged += scriptItem_PropertyChanged;
 _NewTabHeaders.Add(scriptItem, tabHeader);
 SetupTabHeader(scriptItem);
 }
 }

 #endregion //Constructors

 #region Fields

 private List<ScriptItem> recoveredScriptItems;
 private TestRunScriptWindow window;
 private ScriptEditorModule _ModuleRef;
 private string _StartupItemPath;
 private MoxieTabControl _ScriptTabs;
 private ScriptRecoveryManager _ScriptRecoveryManager;
 private LocalBackboneServer _Server;
 private BackboneConnection _Connection;
 private int _LastNewScriptNumber;
 private bool _WasCanceled;
 private bool _IsClosingAll;
 private FindReplaceWindow _CurrentScriptEditorFindReplaceWindow;

 #endregion //Fields

 #region Properties

 /// <summary>
 /// Gets or sets the local backbone server.
 /// </summary>
 public LocalBackboneServer Server
 {
 get { return _Server; }
 set
 {
 _Server = value;

 OnPropertyChanged("Server");
 OnServerChanged();
 }
 }

 /// <summary>
 /// Gets or sets the backbone connection.
 /// </summary>
 public BackboneConnection Connection
 {
 get { return _Connection; }
 set
 {
 _Connection = value;

 OnPropertyChanged("Connection");
 // Once a connection exists, later string Open commands are opened at once instead of being
 // deferred.
 _IsStartup = false;
 // Opens the path that was deferred during startup. This must come after _Connection is assigned
 // because OpenScript resolves locators through Connection.
 if (!string.IsNullOrEmpty(_StartupItemPath))
 {
 OpenScript(_StartupItemPath);
 }
 OnConnectionChanged();
 
 }
 }

 /// <summary>
 /// Gets a collection of script documents being worked on.
 /// </summary>
 public ScriptDocumentCollection Documents
 {
 get { return _Documents; }
 }

 /// <summary> Gets the script Count of all scripts being worked on. Zero if none. </summary>
 public int Count
 {
 get { return this.Documents.Count; }
 }

 /// <summary> Gets wether or not there are any changes in any of the existing scripts that are being worked on. False if none or if none are changed. </summary>
 public bool HasUnsavedScripts
 {
 get
 {
 for (int idx = 0; idx < _Documents.Count; idx++)
 {
 var changed = _Documents[idx].IsChangedSinceLastSave;
 // Returns at the first changed document. An empty collection gives false.
 if (changed is bool && changed == true)
 return true;
 }
 return false;
 }
 }

 /// <summary>
 /// Gets the tab control.
 /// </summary>
 public MoxieTabControl TabControl
 {
 get { return _ScriptTabs; }
 }

 /// <summary>
 /// Gets or sets the Last Script Path used.
 /// </summary>
 public static string LastScriptPath
 {
 get { return _LastScriptPath; }
 set
 {
 _LastScriptPath = value;
 OnLastScriptPathChanged();
 }
 }

 /// <summary>
 /// Gets the selected dock window.
 /// </summary>
 public DockWindow SelectedDockWindow
 {
 get { return _ScriptTabs.SelectedItem as DockWindow; }
 }

 /// <summary> Gets the selected script document in the selected tab. Null if none. </summary>
 public ScriptDocument SelectedDocument
 {
 get
 {
 if (SelectedDockWindow == null)
 return null;

 if (!_Documents.Contains(SelectedDockWindow))
 return null;
 return _Documents[SelectedDockWindow];
 }
 }

 /// <summary>
 /// Gets the selected data item.
 /// </summary>
 public BackboneDataItem SelectedBackboneDataItem
 {
 get
 {
 if (SelectedDockWindow == null)
 return null;

 if (!_Documents.Contains(SelectedDockWindow))
 return null;
 return _Documents[SelectedDockWindow].DataItem;
 }
 }

 /// <summary> Gets the selected script editor control in the selected tab. Null if none. </summary>
 public ScriptEditorControl SelectedScriptEditorControl
 {
 get
 {
 if (SelectedDockWindow == null)
 return null;

 if (!_Documents.Contains(SelectedDockWindow))
 return null;
 return _Documents[SelectedDockWindow].ScriptEditorControl;
 }
 }

 /// <summary>
 /// Gets the selected script item in the selected tab. Null if none.
 /// </summary>
 public ScriptItem SelectedScriptItem
 {
 get
 {
 if (SelectedDockWindow == null)
 return null;

 if (!_Documents.Contains(SelectedDockWindow))
 return null;
 return _Documents[SelectedDockWindow].ScriptItem;
 }
 }

 /// <summary>
 /// Gets the selected test run item in the selected tab. Null if none.
 /// </summary>
 public string SelectedTestRunChangedItem
 {
 get
 {
 if (SelectedDockWindow == null)
 return string.Empty;

 if (!_Documents.Contains(SelectedDockWindow))
 return null;
 return _Documents[SelectedDockWindow].TestRunChangedItem;
 }
 }

 #endregion //Properties

 #region Fields

 private readonly Dictionary<ScriptItem, string> _NewTabHeaders = new Dictionary<ScriptItem, string>();
 private bool _IsStartup = true;
 private readonly ScriptDocumentCollection _Documents = new ScriptDocumentCollection();

 #endregion //Fields

 #region Methods

 /// <summary>
 /// Creates a new script.
 /// </summary>
 private void NewScript()
 {
 var item = new ScriptItem();
 var ec = new ScriptEditorControl();
 ec.ScriptItem = item;

 var dw = _ScriptTabs.NewMoxieDockWindow();
 dw.Content = ec;
 dw.Closing += dockWindow_Closing;

 var tabHeader = this.GetNewTabName();

 _ScriptTabs.AddMoxieTab(dw, tabHeader, string.Empty);
 _Documents.Add(new ScriptDocument { ScriptItem = item, DockWindow = dw, ScriptEditorControl = ec, IsChangedSinceLastSave = false });
 item.PropertyChanged += scriptItem_PropertyChanged;
 _NewTabHeaders.Add(item, tabHeader);
 }

 /// <summary>
 /// Opens an existing script.
 /// </summary>
 private void OpenScript()
 {
 var dl = FileOpenSaveScriptDialogFactory.GetFileOpenScriptDialog(
 includeBackbone: true,
 includeFileSystem: false,
 server: this.Server,
 connection: this.Connection,
 allowedView: FileOpenSaveDialog.FileViews.Item);

 dl.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.WorkspaceDraftScripting);
 dl.ModuleReference = _ModuleRef;

 if (dl.ShowDialog() == true || dl.UserFoundItem)
 {
 OpenScript(dl.SelectedItemFullName);
 }
 }

 /// <summary>
 /// Opens an existing script.
 /// </summary>
 /// <param name="path">Path to the file/BackboneDataItem (can be filesystem path or backbone path(locator))</param>
 private void OpenScript(string path)
 {
 if (LocatorTokenizer.IsLocator(path))
 {
 // A pointer that is already valid is opened immediately. Otherwise the open waits for the
 // PointerResolved event.
 var pointer = Connection.ResolvePointer(path);
 if (pointer.IsValid)
 {
 ProcessScriptPointerResolved(pointer);
 return;
 }
 pointer.PointerResolved += Script_PointerResolved;
 }
 else if (File.Exists(path))
 OpenItemFromFileSystem(path);
 else
 OpenItemFromDockWindowHeader(path);
 }

 private void Script_PointerResolved(object sender, PointerResolvedEventArgs e)
 {
 var pointer = sender as BackboneDataPointer;
 if (pointer == null)
 return;

 // The handler is one-shot, so it unsubscribes before processing.
 pointer.PointerResolved -= Script_PointerResolved;
 ProcessScriptPointerResolved(pointer);
 }

 private void ProcessScriptPointerResolved(BackboneDataPointer itemPointer)
 {
 var item = Connection[itemPointer] as BackboneDataItem;
 if (item == null)
 return;
 item.ValueChanged += Item_ValueChanged;
 // We must first check if our local data has changed
 _Connection.IsLatestQueryCompleted += _Connection_IsLatestQueryCompleted;
 _Connection.IsLatest(item, item);
 }

 void Item_ValueChanged(object sender, EventArgs e)
 {
 var item = sender as BackboneDataItem;
 if (item == null) return;
 item.ValueChanged -= Item_ValueChanged;
 }

 void _Connection_IsLatestQueryCompleted(object sender, OperationResultEventArgs<bool> e)
 {
 // One-shot: each IsLatest call subscribes again.
 _Connection.IsLatestQueryCompleted -= _Connection_IsLatestQueryCompleted;

 var returnItem = e.UserState as BackboneDataItem;
 if (returnItem != null)
 OpenItemFromBackbone(returnItem);
 }

 /// <summary>
 /// Opens an existing script.
 /// </summary>
 /// <param name="backboneDataItem">BackboneDataItem containing script item xml.</param>
 private void OpenItemFromBackbone(BackboneDataItem backboneDataItem)
 {
 if (backboneDataItem == null)
 throw new ArgumentNullException("backboneDataItem", "The backboneDataItem argument cannot be null.");

 // Makes sure the whole folder chain of the item is loaded before the tab and recent-items entry
 // use it.
 Connection.EnsureFullPath(backboneDataItem.Pointer.FullPath);

 // An item that is already open is only brought to the front and is never loaded twice.
 if (HasOpen(backboneDataItem))
 {
 SelectExistingTab(backboneDataItem);
 return;
 }

 // A null Value becomes an empty string, which then goes through the same validity check as any
 // other content.
 var fileContents = string.Empty;
 if (backboneDataItem.Value != null)
 fileContents = backboneDataItem.Value.ToString();

 if (!ScriptItemProcessor.IsValidScriptItemXml(fileContents))
 {
 MessageBox.Show(Properties.Resources.InvalidScriptItemFile);
 return;
 }

 ScriptItem scriptItem = null;

 try
 {
 // Parsing can still throw on content that passed the check. Both failures show the same message
 // and open nothing.
 scriptItem = ScriptItemProcessor.GetScriptItem(fileContents);
 }
 catch (Exception)
 {
 MessageBox.Show(Properties.Resources.InvalidScriptItemFile);
 return;
 }

 var editorControl = new ScriptEditorControl();
 editorControl.ScriptItem = scriptItem;

 var dockWindow = _ScriptTabs.NewMoxieDockWindow();
 dockWindow.Content = editorControl;
 dockWindow.Closing += dockWindow_Closing;

 _ScriptTabs.AddMoxieTab(dockWindow, backboneDataItem.Name, backboneDataItem.Pointer.FullPath);
 _Documents.Add(new ScriptDocument { DataItem = backboneDataItem, ScriptItem = scriptItem, DockWindow = dockWindow, ScriptEditorControl = editorControl, IsChangedSinceLastSave = false });

 scriptItem.PropertyChanged += scriptItem_PropertyChanged;

 string path = backboneDataItem.ToString();
 _ModuleRef.RecentItems.Add(GetFileNameFromPath(path), path);

 CloseStartupTabWindow();

 // The folder of the last opened item becomes the default location for later Save As dialogs.
 if (backboneDataItem.Parent != null)
 LastScriptPath = backboneDataItem.Parent.Pointer.FullPath;

 }

 /// <summary> Opens an existing script. </summary>
 /// <param name="filePath">Path to the folder of the item being opened.</param>
 private void OpenItemFromFileSystem(string filePath)
 {
 // Null fails fast. A path that does not exist throws ArgumentException below.
 if (filePath == null)
 throw new ArgumentNullException("fullPath", "The fullPath argument cannot be null or zero-length.");

 var fi = new FileInfo(filePath);
 if (!fi.Exists)
 throw new System.ArgumentException("fullPath", "The file path '" + filePath + "' is invalid.");

 if (HasOpen(filePath))
 {
 SelectExistingTab(filePath);
 return;
 }

 string fileContents = File.ReadAllText(filePath);

 if (!ScriptItemProcessor.IsValidScriptItemXml(fileContents))
 {
 MessageBox.Show(Properties.Resources.InvalidScriptItemFile);
 return;
 }

 ScriptItem scriptItem = null;

 try
 {
 scriptItem = ScriptItemProcessor.GetScriptItem(fileContents);
 }
 catch (Exception)
 {
 MessageBox.Show(Properties.Resources.InvalidScriptItemFile);
 return;
 }

 var editorControl = new ScriptEditorControl();
 editorControl.ScriptItem = scriptItem;

 var dockWindow = _ScriptTabs.NewMoxieDockWindow();
 dockWindow.Content = editorControl;
 dockWindow.Closing += dockWindow_Closing;

 _ScriptTabs.AddMoxieTab(dockWindow, Path.GetFileNameWithoutExtension(filePath), filePath);
 _Documents.Add(new ScriptDocument { DataItem = null, ScriptItem = scriptItem, DockWindow = dockWindow, ScriptEditorControl = editorControl, IsChangedSinceLastSave = false, FilePath = filePath });

 scriptItem.PropertyChanged += scriptItem_PropertyChanged;

 _ModuleRef.RecentItems.Add(GetFileNameFromPath(filePath), filePath);

 CloseStartupTabWindow();
 }

 /// <summary> Opens an existing script. </summary>
 /// <param name="path">String path(Header). Usually a file name.</param>
 private void OpenItemFromDockWindowHeader(String path)
 {
 // The header is matched exactly first, then with a leading asterisk. If neither matches, nothing
 // happens.
 var alreadyOpen = _Documents
 .Where(document => document.DockWindow != null && (document.DockWindow.Header as string) == path)
 .Select(document => document.DockWindow).FirstOrDefault();
 if (alreadyOpen != null)
 {
 SelectExistingTab(alreadyOpen);
 return;
 }

 var alreadyOpenWithUnsavedChangesMarker = _Documents
 .Where(document => document.DockWindow != null && "*" + document.DockWindow.Header == path)
 .Select(document => document.DockWindow).FirstOrDefault();
 if (alreadyOpenWithUnsavedChangesMarker != null)
 {
 SelectExistingTab(alreadyOpenWithUnsavedChangesMarker);
 }
 }

 /// <summary>
 /// Saves the selected alert item.
 /// </summary>
 /// <remarks>
 /// If this is a new, unsaved, alert item we'll pop up the save dialog to prompt the user for the
 /// type/location.
 /// </remarks>
 private bool SaveSelectedItem()
 {
 var dockWindow = _ScriptTabs.SelectedItem as DockWindow;
 if (dockWindow != null)
 {
 SaveItem(dockWindow);
 return true;
 }

 MessageBox.Show(Properties.Resources.ScriptNotSelected);
 return false;
 }

 /// <summary> Saves the selected item. </summary>
 /// <param name="dockWindow"> The selected dock window item. </param>
 public bool SaveItem(DockWindow dockWindow)
 {
 // We need this proxy method because the command execution framework passes a different blah as the first
 // argument. Great way to get InvalidCastExceptions :(
 return SaveItem(Documents.Where(item => item != null && item.DockWindow == dockWindow).First());
 }

 /// <summary> Saves the selected item. </summary>
 /// <param name="document"> The ScriptDocument being saved. </param>
 public bool SaveItem(ScriptDocument document)
 {
 // Without a data server connection, every save goes through the Save As dialog.
 if (!WeAreConnectedToDataServer())
 return SaveAs(document);

 var item = document.DataItem;
 var path = document.FilePath;
 var scriptItem = document.ScriptItem;
 // The modification stamp uses UTC and the version of the running assembly.
 scriptItem.LastModifiedDateTime = DateTime.UtcNow;
 scriptItem.LastModifiedMoxieVersion = new AssemblyName(Assembly.GetExecutingAssembly().FullName).Version.ToString();

 scriptItem.ModifiedBy = _Connection.LocalServer.UserName;
 string contents = ScriptItemProcessor.GetXml(scriptItem);

 // Documents that came from the data server are saved back by assigning their Value. File
 // documents are rewritten on disk. A new script with neither goes to Save As.
 if (item != null)
 {
 item.DataType = BackboneDataType.ScriptDataType;
 item.Value = contents;
 document.IsChangedSinceLastSave = false;
 SetupTabHeader(scriptItem);
 return true;
 }
 // A whitespace-only path counts as no path.
 if (path != null && path.Trim().Length > 0)
 {
 File.WriteAllText(path, contents);
 document.IsChangedSinceLastSave = false;
 SetupTabHeader(scriptItem);
 return true;
 }
 return SaveAs(document);
 }

 /// <summary> Performs a save as operation on the selected script item. </summary>
 /// <returns> Returns true/false if went true. </returns>
 public bool SaveAsSelectedItem()
 {
 return SaveAs(SelectedDocument);
 }

 bool WeAreConnectedToDataServer()
 {
 return Connection != null && Connection.LocalServer != null
 && Connection.LocalServer.IsDataServerConnected;
 }

 /// <summary>
 /// Performs a save as operation on the selected script item.
 /// </summary>
 /// <returns></returns>
 public bool SaveAs(ScriptDocument document)
 {
 if (document == null)
 {
 MessageBox.Show(Properties.Resources.ScriptNotSelected);
 return false;
 }

 // An unknown SQL connection state (null) is treated as not connected. In that case the dialog
 // gets no server.
 var sqlServerConnected = WeAreConnectedToDataServer() && (Connection.LocalServer.IsDataServerSqlConnected ?? false);
 if (!sqlServerConnected)
 FileOpenSaveDialog.CanNotSaveToDataServer(Connection != null && Connection.LocalServer != null && (Connection.LocalServer.IsDataServerSqlConnected ?? false));

 var sfd = FileOpenSaveScriptDialogFactory.GetFileSaveScriptDialog(
 includeBackbone: true,
 includeFileSystem: false,
 server: sqlServerConnected ? Server : null,
 connection: Connection,
 allowedView: FileOpenSaveDialog.FileViews.Item);

 sfd.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.WorkspaceDraftScripting);
 if (document.DataItem != null)
 {
 sfd.InitialDirectorySelectedItemName = document.DataItem.Name;
 if (document.DataItem.Parent != null)
 sfd.InitialDirectory = document.DataItem.Parent.Pointer.FullPath;
 else
 sfd.InitialDirectory = LastScriptPath;
 }
 else if(!string.IsNullOrWhiteSpace(document.FilePath))
 {
 var directory = new FileInfo(document.FilePath);
 if (directory.Directory.Exists)
 {
 sfd.InitialDirectory = directory.Directory.FullName;
 if (directory.Exists)
 sfd.InitialDirectorySelectedItemName = directory.Name;
 }
 }
 else
 {
 // A new script suggests its generated tab name. This relies on every document without a data item
 // or file having an entry in _NewTabHeaders, which NewScript and LoadRecoveredScripts add.
 sfd.InitialDirectorySelectedItemName = _NewTabHeaders[document.ScriptItem];
 sfd.InitialDirectory = LastScriptPath;
 }

 if (sfd.ShowDialog() == true)
 {
 var scriptItem = document.ScriptItem;
 // The creation time is set only on the first Save As and kept afterwards.
 if (!scriptItem.CreatedDateTime.HasValue)
 scriptItem.CreatedDateTime = DateTime.UtcNow;
 scriptItem.ModifiedBy = _Connection.LocalServer.UserName;
 scriptItem.LastModifiedDateTime = DateTime.UtcNow;
 scriptItem.LastModifiedMoxieVersion = new AssemblyName(Assembly.GetExecutingAssembly().FullName).Version.ToString();

 var scriptItemXml = ScriptItemProcessor.GetXml(scriptItem);

 bool result = false;
 if (sfd.SelectedIsFromBackbone)
 result = SaveAsToBackbone(document, scriptItemXml, sfd.SelectedItemName, sfd.SelectedItemFullName, sfd.SelectedItemFolder);
 else
 result = SaveAsToFileSystem(document, scriptItemXml, sfd.SelectedItemFullName);

 // The recent-items entry is added only when the save succeeded.
 if (result)
   _ModuleRef.RecentItems.Add(GetFileNameFromPath(sfd.SelectedItemName), sfd.SelectedItemFullName);

 return result;
 }
 return false;
 }

 private static string GetFileNameFromPath(string fileName)
 {
 if (LocatorTokenizer.IsLocator(fileName))
 {
 // Locators use '|' separators, so "||Data|Workspaces|Foo" gives "Foo". Other paths lose their
 // directory and extension.
 return fileName.Substring(fileName.LastIndexOf("|", StringComparison.Ordinal) + 1);
 }
 return Path.GetFileNameWithoutExtension(fileName);
 }

 /// <summary>
 /// Performs a save as operation on the backbone where the contents are saved as a BackboneDataItem of the specified item's name and location.
 /// </summary>
 /// <param name="contents">String xml that represents the contents to save.</param>
 /// <param name="itemName">Name of the backbone data item to save the contents as.</param>
 /// <param name="itemFullName">The full path of the backbone item in the data server.</param>
 /// <param name="folderPath">Path to where the backbone data item will be created/saved.</param>
 /// <returns>If the operation was successful.</returns>
 private bool SaveAsSelectedItemToBackbone(string contents, string itemName, string itemFullName, string folderPath)
 {
 return SaveAsToBackbone(SelectedDocument, contents, itemName, itemFullName, folderPath);
 }

 /// <summary>
 /// Performs a save as operation on the backbone where the contents are saved as a BackboneDataItem of the specified item's name and location.
 /// </summary>
 /// <param name="document">The script document to use.</param>
 /// <param name="contents">String xml that represents the contents to save.</param>
 /// <param name="itemName">Name of the backbone data item to save the contents as.</param>
 /// <param name="itemFullName">The full path of the backbone item in the data server.</param>
 /// <param name="folderPath">Path to where the backbone data item will be created/saved.</param>
 /// <returns>If the operation was successful.</returns>
 private bool SaveAsToBackbone(ScriptDocument document, string contents, string itemName, string itemFullName, string folderPath)
 {
 if (!Server.IsDataServerConnected)
 {
 // The configuration value IgnoreServerConnectionStatus lets a save continue while the server
 // reports itself disconnected.
 if (!ConfigurationManager.ApplicationConfig.GetValue("IgnoreServerConnectionStatus", false))
 {
 var message = Properties.Resources.UnableToSaveDataServer + Environment.NewLine + Properties.Resources.MoxieStudioNotConnected;
 MessageBox.Show(message, Properties.Resources.UnableToSave, MessageBoxButton.OK, MessageBoxImage.Warning);
 return false;
 }
 }

 var pointer = Connection.ResolvePointer(itemFullName);
 BackboneDataItem item = null;
 // Precondition: folderPath must match an existing folder exactly, otherwise indexing [0] throws.
 var folder = Connection.FindFolders(i => i.Pointer.FullPath == folderPath)[0];

 // An empty Guid means the name did not resolve to an existing item, so a new item is created.
 bool isNew = pointer.Guid == default(Guid); 

 if (isNew)
 {
 item = new BackboneDataItem(itemName, contents, BackboneDataType.ScriptDataType);
 item.SystemMetadata.Add("Extension", new MetaDataField("Extension", ScriptExtension));

 // The new item is appended to the folder. If publishing fails, the document's save state is left
 // unchanged.
 if (!Connection.TryAppendPublishItem(folder, item))
 {
 MessageBox.Show(Properties.Resources.UnableToSaveDataServer);
 return false;
 }
 }
 else
 {
 item = Connection[pointer] as BackboneDataItem;
 // The pointer resolves but not to a data item, for example to a folder with that name. The user
 // is told and nothing is saved.
 if (item == null)
 {
 // folder might not be null.
 var family = Connection.GetFolder(pointer);
 if (family != null)
 {
 System.Windows.Forms.MessageBox.Show(string.Format(Properties.Resources.InvalidScriptItemFileNameInfo, family.Name), Properties.Resources.InvalidScriptFileName , System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
 return false;
 }
 else 
 return false;
 }

 item.SystemMetadata.AddUpdate("Extension", ScriptExtension);
 // The item is fetched again by full path before the new contents are written.
 item = Connection.FindItems(i => i.Pointer.FullPath == pointer.FullPath)[0];
 item.DataType = BackboneDataType.ScriptDataType;
 item.Value = contents;
 item.SetAccessAttributes(AccessAttributes.ReadWriteExecAll);
 }

 item.SetAccessAttributes(AccessAttributes.ReadWriteExecAll);
 // The whole parent folder is published so the new or changed item reaches the server.
 Connection.PublishFolder(item.Parent);

 document.DataItem = item;
 // After this the document is tied to the data server only. A previous file path is dropped so
 // later saves go to the server.
 document.FilePath = string.Empty;
 document.IsChangedSinceLastSave = false;
 SetupTabHeader(document.ScriptItem);

 LastScriptPath = item.Parent.Pointer.FullPath;
 return true;

 }

 /// <summary>
 /// Performs a save as operation on the file system where the contents are saved as a file of the specified full path.
 /// </summary>
 /// <param name="contents">String xml that represents the contents to save.</param>
 /// <param name="fullPath">Path to where the file will be created/saved.</param>
 /// <returns>If the operation was successful.</returns>
 private bool SaveAsSelectedItemToFileSystem(string contents, string fullPath)
 {
 return SaveAsToFileSystem(SelectedDocument, contents, fullPath);
 }

 /// <summary>
 /// Performs a save as operation on the file system where the contents are saved as a file of the specified full path.
 /// </summary>
 /// <param name="document">The script document to use.</param>
 /// <param name="contents">String xml that represents the contents to save.</param>
 /// <param name="fullPath">Path to where the file will be created/saved.</param>
 /// <returns>If the operation was successful.</returns>
 private bool SaveAsToFileSystem(ScriptDocument document, string contents, string fullPath)
 {
 File.WriteAllText(fullPath, contents);

 document.IsChangedSinceLastSave = false;
 // After this the document is tied to the file only, the reverse of SaveAsToBackbone.
 document.DataItem = null;
 document.FilePath = fullPath;
 SetupTabHeader(document.ScriptItem);

 LastScriptPath = Path.GetDirectoryName(fullPath);
 return true;
 }
 
 /// <summary>
 /// Shows the script properties.
 /// </summary>
 private void ShowProperties()
 {
 if (SelectedScriptItem == null)
 {
 MessageBox.Show(Properties.Resources.NoScriptSelected);
 return;
 }

 var propertyItems = new ObservableList<PropertyItem>();
 var descriptionItem = new ReflectedStringPropertyItem(SelectedScriptItem, Properties.Resources.ScriptItemDescription, Properties.Resources.GeneralProperties);
 propertyItems.Add(descriptionItem);
 var cv = new ListCollectionView(propertyItems);
 var groupDescription = new GroupablePropertyGroupDescription();
 cv.GroupDescriptions.Add(groupDescription);

 var window = new PropertyWindow
 {
 Width = 360,
 SizeToContent = SizeToContent.Manual,
 Owner = Window.GetWindow(this),
 WindowStartupLocation = WindowStartupLocation.CenterOwner,
 Properties = cv,
 SelectedGroupName = Properties.Resources.GeneralProperties,
 HeaderTemplate = ResourceManager.DefaultHeaderTemplate,
 CopyPasteVisible = false
 };

 if (window.ShowDialog() == true)
 {
 // Edited values are written back to the script item only when the dialog returns OK. A cancel
 // discards them.
 foreach (PropertyItem item in cv)
 {
 item.Commit();
 }
 }
 }

 private void scriptItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
 {
 var scriptItem = sender as ScriptItem;
 if (scriptItem != null)
 {
 // Any property change on the script marks its document as unsaved and refreshes the asterisk in
 // the tab.
 _Documents[scriptItem].IsChangedSinceLastSave = true;
 SetupTabHeader(scriptItem);
 }
 }

 private void SetupTabHeader(ScriptItem scriptItem)
 {
 if (scriptItem != null)
 {
 var header = GetTabHeader(scriptItem);
 var description = GetTabDescription(scriptItem);
 // Without a data item or file path, the tooltip text falls back to the header with a leading
 // asterisk.
 if (String.IsNullOrEmpty(description))
 description = "*" + header;
 var window = _Documents[scriptItem].DockWindow;

 // An empty header leaves the tab unchanged.
 if (window != null && header.Length > 0)
 {
 bool changesUnsaved = _Documents[scriptItem].IsChangedSinceLastSave;
 _ScriptTabs.SetMoxieTabName(window, header, description);
 // Unsaved documents show a trailing asterisk, for example "Script 2*". The header set by
 // SetMoxieTabName is overwritten here.
 if (changesUnsaved)
 window.Header = header + "*";
 }
 }
 }

 private string GetTabHeader(ScriptItem scriptItem)
 {
 var document = _Documents[scriptItem];
 var item = document.DataItem;
 var path = document.FilePath;

 var tabHeader = string.Empty;

 // The priority order is data server name, then file name without extension, then the generated
 // name for new scripts, and finally an empty string.
 if (item != null)
 tabHeader = item.Name;
 else if (path != null && path.Trim().Length > 0)
 return Path.GetFileNameWithoutExtension(path);
 else if (_NewTabHeaders.ContainsKey(scriptItem))
 tabHeader = _NewTabHeaders[scriptItem];

 return tabHeader;
 }

 public string GetTabHeader(DockWindow dockWindow)
 {
 var scriptItem = _Documents[dockWindow].ScriptItem;
 if (scriptItem != null)
 return GetTabHeader(scriptItem);

 return String.Empty;
 }

 private string GetTabDescription(ScriptItem scriptItem)
 {
 var document = _Documents[scriptItem];
 var item = document.DataItem;
 var path = document.FilePath;

 if (item != null)
 return item.Pointer.FullPath;
 else if (path != null && path.Trim().Length > 0)
 return path;

 return string.Empty;
 }

 private bool IsTabHeaderInUse(string header)
 {
 // Compares against the header text computed without the unsaved marker.
 foreach (DockWindow dockWindow in _ScriptTabs.TabWindowGroup.Items)
 {
 var windowHeader = GetTabHeader(dockWindow);
 if (header == windowHeader)
 return true;
 }

 return false;
 }

 private string GetNewTabName()
 {
 var tabHeader = string.Empty;
 // Increments until a name is free. For example, if "Script 1" and "Script 2" are open and the
 // counter is 0, the result is "Script 3". The counter never goes back down except in
 // CloseStartupTabWindow.
 do
 {
 ++_LastNewScriptNumber;
 tabHeader = Properties.Resources.Script + " " + _LastNewScriptNumber.ToString();
 } while (IsTabHeaderInUse(tabHeader));
 return tabHeader;
 }

 /// <summary> Closes all scripts being worked on. </summary>
 /// <remarks> Returns false if any error or cancel is clicked in confirmation prompt. </remarks>
 /// <returns> Returns bool as true/false for success. </returns>
 public bool TryCloseAllScripts()
 {
 _WasCanceled = false;
 _IsClosingAll = true;
 // Closes tabs from the last one backwards. The Closing handler sets _WasCanceled when the user
 // cancels a prompt, which stops the loop and keeps the remaining tabs.
 while (_ScriptTabs.Items.Count > 0)
 {
 var dockWindow = _ScriptTabs.Items[_ScriptTabs.Items.Count - 1] as DockWindow;
 if (dockWindow != null)
 {
 // The tab is selected first so the user can see which script the save prompt refers to.
 dockWindow.IsSelected = true;
 dockWindow.Close();
 if (_WasCanceled)
 {
 _IsClosingAll = false;
 return false;
 }
 }
 }
 _IsClosingAll = false;
 return true;
 }

 void dockWindow_Closing(object sender, CancelSourceRoutedEventArgs e)
 {
 var dockWindow = sender as DockWindow;
 if (dockWindow != null)
 {
 var wasClosed = TryTearDownScriptTab(dockWindow);
 if (!wasClosed)
 {
 // Cancelling the routed event keeps the window open. The flag reports the cancel back to
 // TryCloseAllScripts.
 e.Cancel = true;
 _WasCanceled = true;
 }
 }
 }

 private bool TryTearDownScriptTab(DockWindow dockWindow)
 {
  var document = _Documents[dockWindow];
 var isChangedSinceLastSave = document.IsChangedSinceLastSave;
 var cancel = false;
 // Only documents with unsaved changes prompt. Cancel keeps the tab open, No discards the changes,
 // and Yes keeps the tab open if the save fails or the Save As dialog is dismissed.
 if (isChangedSinceLastSave)
 {
 var result = MoxieTabControl.SaveTabPrompt(GetTabHeader(dockWindow));
 switch (result)
 {
 case System.Windows.Forms.DialogResult.Cancel:
 {
 cancel = true;
 break;
 }
 case System.Windows.Forms.DialogResult.No:
 {
 break;
 }
 case System.Windows.Forms.DialogResult.Yes:
 {
 if (!SaveItem(dockWindow))
 cancel = true;
 break;
 }
 }
 }

 if (!cancel)
 {
 // release the handlers, then close the window
 // (in case you hang onto a ref to the reeditor control--someplace,
 // somewhere, somewhere --, the ref won't prevent garbage collections
 // with the event handlers released ahead of time)
 var scriptItem = document.ScriptItem;
 // Handlers are released before Close so that closing the window does not raise dockWindow_Closing
 // again and re-enter this teardown.
 scriptItem.PropertyChanged -= scriptItem_PropertyChanged;
 dockWindow.Closing -= dockWindow_Closing;

 // Creates a fresh script before closing the last tab, so the tab group never becomes empty,
 // except while all scripts are being closed.
 if (_ScriptTabs.TabWindowGroup.Items.Count == 1 && !_IsClosingAll)
 NewScript();

 dockWindow.Close();
 // The document is removed only after the window is closed. Lookups by window during Close still
 // find it.
 _Documents.Remove(document);
 }
 return !cancel;
 }

 /// <summary> Shows find/replace window for use in Script Editor. </summary>
 /// <param name="mode"> The search mode. </param>
 private void ShowFindReplaceWindow(EditorSearchMode mode)
 {
 // Only one find window exists at a time. A second request re-activates it, and the Closed handler
 // clears the field so the next request creates a new one.
 if (_CurrentScriptEditorFindReplaceWindow == null)
 {
 _CurrentScriptEditorFindReplaceWindow = new FindReplaceWindow();
 _CurrentScriptEditorFindReplaceWindow.Closed += _CurrentScriptEditorFindReplaceWindow_Closed;
 _CurrentScriptEditorFindReplaceWindow.MainContentControl = this;
 // Precondition: a script editor is selected. The Find and Replace CanExecute handlers require
 // this.
 var selectedText = SelectedScriptEditorControl._ScriptSyntaxEditor.ActiveView.SelectedText;
 if (selectedText.Length > 0)
 {
 // Only the first non-empty line of a multi-line selection seeds the search text.
 var tempValue = selectedText.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
 if (tempValue.Length > 0)
 selectedText = tempValue[0];
 }
 if (!string.IsNullOrWhiteSpace(selectedText))
 _CurrentScriptEditorFindReplaceWindow.EditorSearchOptions.FindText = selectedText;
 _CurrentScriptEditorFindReplaceWindow.Owner = Window.GetWindow(this);
 _CurrentScriptEditorFindReplaceWindow.Show();
 }
 else
 _CurrentScriptEditorFindReplaceWindow.Activate();

 // The mode is applied both to a new window and to a reused one.
 _CurrentScriptEditorFindReplaceWindow.Mode = mode;
 }

 void _CurrentScriptEditorFindReplaceWindow_Closed(object sender, EventArgs e)
 {
 _CurrentScriptEditorFindReplaceWindow = null;
 }

 /// <summary> Determines if BackboneDataItem is open in primary workspace. </summary>
 /// <param name="backboneDataItem"> The backbone data item. </param>
 /// <returns> Returns a value indicating if tabs contains BackboneDataItem. </returns>
 public bool HasOpen(BackboneDataItem backboneDataItem)
 {
 return _Documents.Contains(backboneDataItem);
 }

 /// <summary> Determines if File Path is open in primary workspace. </summary>
 /// <param name="filePath"> Full path of file. </param>
 /// <returns> Returns a value indicating if tabs contains File. </returns>
 public bool HasOpen(String filePath)
 {
 return _Documents.Contains(filePath);
 }

 /// <summary>
 /// Selects a tab the first tab with the same BackboneDataItem.
 /// </summary>
 /// <param name="dataItem"> Backbone data item tab to find/select. </param>
 private void SelectExistingTab(BackboneDataItem dataItem)
 {
 var dockWindow = _Documents[dataItem].DockWindow;
 if (dockWindow != null)
 _ScriptTabs.SelectedItem = dockWindow;
 }

 /// <summary>
 /// Selects a tab for the first file with the same FilePath.
 /// </summary>
 /// <param name="filePath"> File path tab to find/select. </param>
 private void SelectExistingTab(String filePath)
 {
 var dockWindow = _Documents[filePath].DockWindow;
 SelectExistingTab(dockWindow);
 }

 /// <summary>
 /// Selects the given tab.
 /// </summary>
 /// <param name="dockWindow"> The dock window to select. </param>
 private void SelectExistingTab(DockWindow dockWindow)
 {
 if (dockWindow != null)
 _ScriptTabs.SelectedItem = dockWindow;
 }

 #endregion //Methods

 #region Command Event Handlers

 /// <summary>
 /// Command executed method for New.
 /// </summary>
 /// <param name="sender">The Sender.</param>
 /// <param name="e">The event data.</param>
 private void OnExecuteNew(object sender, ExecutedRoutedEventArgs e)
 {
 NewScript();
 }

 /// <summary>
 /// Command can execute method for New.
 /// </summary>
 /// <param name="sender">The Sender.</param>
 /// <param name="e">The event data.</param>
 private void OnCanExecuteNew(object sender, CanExecuteRoutedEventArgs e)
 {
 e.CanExecute = true;
 }

 /// <summary>
 /// Command executed method for Open.
 /// </summary>
 /// <param name="sender">The Sender.</param>
 /// <param name="e">The event data.</param>
 private void OnExecuteOpen(object sender, ExecutedRoutedEventArgs e)
 {
 // A string parameter is a path to open directly. While the control is still starting up there is
 // no Connection yet, so the path is only remembered and the Connection setter opens it later.
 if (e.Parameter != null && e.Parameter.GetType() == typeof(String))
 {
 if (!_IsStartup)
 OpenScript(e.Parameter.ToString());
 else
 _StartupItemPath = e.Parameter.ToString();
 return;
 }

 OpenScript();
 }

 /// <summary>
 /// Command can execute method for Open.
 /// </summary>
 /// <param name="sender">The Sender.</param>
 /// <param name="e">The event data.</param>
 private void OnCanExecuteOpen(object sender, CanExecuteRoutedEventArgs e)
 {
 e.CanExecute = WeAreConnectedToDataServer();
 }

 /// <summary>
 /// Executed command for the Save button.
 /// </summary>
 /// <param name="sender"> The source whose command invokes the event. </param>
 /// <param name="e"> Routed event arguments required by commands. </param>
 private void OnExecuteSave(object sender, ExecutedRoutedEventArgs e)
 {
 SaveSelectedItem();
 }

 /// <summary>
 /// Determines if the save button can be executed.
 /// </summary>
 /// <param name="sender"> The source whose command invokes the event. </param>
 /// <param name="e"> Routed event arguments required by commands. </param>
 private void OnCanExecuteSave(object sender, CanExecuteRoutedEventArgs e)
 {
 e.CanExecute = _ScriptTabs.SelectedDockWindow != null;
 }

 private void OnExecuteSaveAs(object sender, ExecutedRoutedEventArgs e)
 {
 SaveAsSelectedItem();
 }

 private void OnCanExecuteSaveAs(object sender, CanExecuteRoutedEventArgs e)
 {
 e.CanExecute = _ScriptTabs.SelectedDockWindow != null;
 }

 private void OnExecuteTestRunScript(object sender, ExecutedRoutedEventArgs e)
 {
 // Writes every open document to the recovery store before the test run, so a crash during the run
 // still leaves the unsaved scripts recoverable on the next start. The window's DeleteScriptFiles
 // event removes them again.
 _ScriptRecoveryManager.SaveScripts(_Documents, _NewTabHeaders);

 // Focus is restored after the modal window closes.
 IInputElement focused = Keyboard.FocusedElement;
 var path = GetPathFromDataItem(SelectedBackboneDataItem);
 ApiDataSourcesBootstrap.BuildDataSources(this.Connection);
 // Data sources are built against the current connection before the window runs the script.
 window = new TestRunScriptWindow(this.Server, this.Connection,this.SelectedScriptItem.Script, path);
 window.Owner = Window.GetWindow(this);
 window.ChangedItem = SelectedTestRunChangedItem;
 window.DeleteScriptFiles += new EventHandler(Window_DeleteScriptFiles);
 window.ShowDialog();
 window.Owner = null;
 // Keeps the window's changed item per document so the next test run of the same tab starts from
 // it.
 _Documents[this.SelectedDockWindow].TestRunChangedItem = window.ChangedItem;
 Keyboard.Focus(focused);
 }

 void Window_DeleteScriptFiles(object sender, EventArgs e)
 {
 _ScriptRecoveryManager.DeleteRecoveredScripts();
 window.DeleteScriptFiles -= Window_DeleteScriptFiles;
 }

 private string GetPathFromDataItem(BackboneDataItem dataItem)
 {
 String path = null;
 if (dataItem != null)
 {
 var dataPointer = dataItem.Pointer;
 if (dataPointer != null && dataPointer.FullPath != null)
 return dataPointer.FullPath;
 }
 return path;
 }

 private void OnCanExecuteTestRunScript(object sender, CanExecuteRoutedEventArgs e)
 {
 e.CanExecute = SelectedScriptItem != null;
 }

 /// <summary> Executed method for the Zoom button. </summary>
 /// <param name="sender"> The Sender.</param>
 /// <param name="e"> The event data.</param>
 public void OnExecuteZoom(object sender, ExecutedRoutedEventArgs e)
 {
 if (SelectedScriptEditorControl != null)
 {
 var zoomValue = (double)e.Parameter;
 SelectedScriptEditorControl.ScriptZoom = zoomValue;
 }
 }

 /// <summary> Method to execute add reference to script command. </summary>
 /// <param name="sender"> The Sender.</param>
 /// <param name="e"> The event data.</param>
 public void OnExecuteAddReferenceToScript(object sender, ExecutedRoutedEventArgs e)
 {
 if (SelectedScriptEditorControl != null)
 SelectedScriptEditorControl.AddReferenceToScript();
 }

 /// <summary>
 /// Command can execute method for Zoom.
 /// </summary>
 /// <param name="sender">The Sender.</param>
 /// <param name="e">The event data.</param>
 public void OnCanExecuteZoom(object sender, CanExecuteRoutedEventArgs e)
 {
 // Zoom commands need a double parameter within the editor's minimum and maximum zoom. Anything
 // else disables the command.
 if (e.Parameter is double)
 {
 var zoomValue = (double)e.Parameter;
 e.CanExecute = SelectedScriptEditorControl != null && zoomValue <= SelectedScriptEditorControl.MaxScriptZoomValue && zoomValue >= SelectedScriptEditorControl.MinScriptZoomValue;
 }
 else
 e.CanExecute = false;
 }

 /// <summary>
 /// Executed method for the Properties button.
 /// </summary>
 /// <param name="sender"> The source whose command invokes the event. </param>
 /// <param name="e"> Routed event arguments required by commands. </param>
 private void OnExecuteProperties(object sender, ExecutedRoutedEventArgs e)
 {
 ShowProperties();
 }

 /// <summary>
 /// Determines if the Properties button can be executed.
 /// </summary>
 /// <param name="sender"> The source whose command invokes the event. </param>
 /// <param name="e"> Routed event arguments required by commands. </param>
 private void OnCanExecuteProperties(object sender, CanExecuteRoutedEventArgs e)
 {
 e.CanExecute = SelectedScriptItem != null;
 }

 /// <summary> Executed method for the Find button. </summary>
 /// <param name="sender"> The Sender.</param>
 /// <param name="e"> The event data.</param>
 private void OnExecuteFind(object sender, ExecutedRoutedEventArgs e)
 {
 try
 {
 ShowFindReplaceWindow(EditorSearchMode.Standard);
 }
 catch (Exception ex)
 {
 }

 }

 /// <summary> Can execute method for the Find button. </summary>
 /// <param name="sender"> The Sender.</param>
 /// <param name="e"> The event data.</param>
 private void OnCanExecuteFind(object sender, CanExecuteRoutedEventArgs e)
 {
 e.CanExecute = SelectedScriptEditorControl != null;
 }

 /// <summary> Executed method for the Replace button. </summary>
 /// <param name="sender"> The Sender.</param>
 /// <param name="e"> The event data.</param>
 private void OnExecuteReplace(object sender, ExecutedRoutedEventArgs e)
 {
 ShowFindReplaceWindow(EditorSearchMode.Replace);
 }

 /// <summary> Can execute method for the Replace button. </summary>
 /// <param name="sender"> The Sender.</param>
 /// <param name="e"> The event data.</param>
 private void OnCanExecuteReplace(object sender, CanExecuteRoutedEventArgs e)
 {
 e.CanExecute = SelectedScriptEditorControl != null;
 }

 /// <summary> Executed method for the Goto button. </summary>
 /// <param name="sender"> The Sender.</param>
 /// <param name="e"> The event data.</param>
 private void OnExecuteGoto(object sender, ExecutedRoutedEventArgs e)
 {
 var window = new ScriptEditorGotoWindow(SelectedScriptEditorControl._ScriptSyntaxEditor);
 window.Owner = Window.GetWindow(this);
 window.ShowDialog();
 }

 /// <summary> Can execute method for the Goto button. </summary>
 /// <param name="sender"> The Sender.</param>
 /// <param name="e"> The event data.</param>
 private void OnCanExecuteGoto(object sender, CanExecuteRoutedEventArgs e)
 {
 e.CanExecute = SelectedScriptEditorControl != null;
 }

 /// <summary> Executed method for the Comment button. </summary>
 /// <param name="sender"> The Sender.</param>
 /// <param name="e"> The event data.</param>
 private void OnExecuteComment(object sender, ExecutedRoutedEventArgs e)
 {
 if (SelectedScriptEditorControl != null)
 SelectedScriptEditorControl.Comment();
 }

 /// <summary> Can execute method for the Comment button. </summary>
 /// <param name="sender"> The Sender.</param>
 /// <param name="e"> The event data.</param>
 private void OnCanExecuteComment(object sender, CanExecuteRoutedEventArgs e)
 {
 try
 {
 e.CanExecute = SelectedScriptEditorControl != null;
 }
 catch (Exception ex)
 {
 }
 }

 /// <summary> Executed method for the Uncomment button. </summary>
 /// <param name="sender"> The Sender.</param>
 /// <param name="e"> The event data.</param>
 private void OnExecuteUncomment(object sender, ExecutedRoutedEventArgs e)
 {
 if (SelectedScriptEditorControl != null)
 SelectedScriptEditorControl.Uncomment();
 }

 /// <summary> Can execute method for the Uncomment button. </summary>
 /// <param name="sender"> The Sender.</param>
 /// <param name="e"> The event data.</param>
 private void OnCanExecuteUncomment(object sender, CanExecuteRoutedEventArgs e)
 {
 try
 {
 e.CanExecute = SelectedScriptEditorControl != null;
 }
 catch (Exception ex)
 {
 }
 }

 private void Paste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
 {
 try
 {
 // Paste is enabled only when an editor is selected and the clipboard holds text.
 this.OnCanExecuteFind(sender, e);

 if (e.CanExecute)
 e.CanExecute = System.Windows.Forms.Clipboard.ContainsText();
 }
 catch (Exception ex)
 {
 }

 }

 private void Paste_Executed(object sender, ExecutedRoutedEventArgs e)
 {
 try
 {
 if (SelectedScriptEditorControl != null)
 {
 if (System.Windows.Forms.Clipboard.ContainsText())
 {
 SelectedScriptEditorControl._ScriptSyntaxEditor.ActiveView.PasteFromClipboard();
 }
 }
 }
 catch (Exception ex)
 {
 }
 }

 #endregion //Command Event Handlers

 #region Event Handlers

 private void _ScriptTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
 {
 }

 private void UserControl_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
 {
 // Focus entering the control is forwarded to the active editor view so typing goes to the script.
 if (SelectedScriptEditorControl != null && SelectedScriptEditorControl._ScriptSyntaxEditor != null && SelectedScriptEditorControl._ScriptSyntaxEditor.ActiveView != null)
 SelectedScriptEditorControl._ScriptSyntaxEditor.ActiveView.Focus();
 }

 #endregion //Event Handlers

 /// <summary>
 /// The default location for Save As until a script is opened or saved somewhere else. It is shared
 /// by all instances because the field is static.
 /// </summary>
 private static string _LastScriptPath = "||Data|Workspaces|Workspace 1|Draft|Scripting|Scripts";

 /// <summary>
 /// Closes the first tab once a startup item has been opened.
 /// </summary>
 private void CloseStartupTabWindow()
 {
 try
 {
 // Runs only when a deferred startup path was opened. Items[0] is then the blank tab the
 // constructor created, and it is replaced by the opened script.
 if (!String.IsNullOrEmpty(_StartupItemPath) && _ScriptTabs.TabWindowGroup.Items.Count > 0)
 {
 var startupDockWindow = ((DockWindow)_ScriptTabs.TabWindowGroup.Items[0]);
 if (startupDockWindow != null)
 {
 // Cleared before Close so later opens do not close another tab.
 _StartupItemPath = string.Empty;
 // Resets numbering so the next new script is named "Script 1" again.
 _LastNewScriptNumber = 0;
 startupDockWindow.Close();
 }
 }
 }
 catch (Exception ex)
 {
 // Wraps any failure in a generic exception carrying the original as the inner exception.
 throw new Exception("Error Closing Startup Tab", ex);
 }

 }

 private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
 {
 try
 {
 Trace.TraceInformation("SessionSwitch {0}", e.Reason);

 //because ruler.Visibility got changed to collapsed or hidden after unlock than re-lock, than unlock one more time, ruler outline will not be displayed. work around is to hide the ruler again when Workstation is Unlocked
 foreach (var document in _Documents)
 {
 if (document != null && document.ScriptEditorControl != null)
 {
 HideRuler(document.ScriptEditorControl);
 }
 }

 }
 catch (Exception ex)
 {
 Trace.TraceInformation("HideRuler exception {0}", ex);
 }
 }

 private void HideRuler(DependencyObject parent)
 {
 // Walks the visual tree depth first and stops after collapsing the first EditorRulerMargin under
 // each branch. Canvas subtrees are not searched.
 int children = VisualTreeHelper.GetChildrenCount(parent);
 for (int i = 0; i < children; i++)
 {
 DependencyObject child = VisualTreeHelper.GetChild(parent, i);

 var type = child.GetType().Name;
 if (type == "EditorRulerMargin")
 {
 var ruler = child as UIElement;
 ruler.Visibility = Visibility.Collapsed;
 return;
 }
 else if (type == "Canvas")
 {
 continue;
 }
 HideRuler(child);
 }
 }
 }
}
