/*
 * A tab panel of the open/save dialog that browses folders and items on a data server, with a tree
 * control for folders and a list control for the current folder's items. Tree and list events feed
 * FileSelectionChanged and OnSelectionChanged in the base panel, which hold the selected folder
 * and file name. Full item names join folder and name with '|'. If the constructor gets no local
 * connection it only shows a warning, leaving both controls null, which is why most members test
 * _DataServerTreeView first. Close unhooks events and shuts the tree down, and the splitter width
 * is restored at construction and saved in ParentClosing.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Daltemex.Controls.Dialogs.Properties;
using Daltemex.Data;
using Daltemex.Data.Configuration;
using Microsoft.Win32;
using System.Collections.Generic;
using Daltemex.BackboneShared.Controls;
using Daltemex.Common.Interop;

namespace Daltemex.Controls.Dialogs
{
   public class DataServerBrowserTab : FileOpenSaveTabPanel
   {
      #region Member Properties
      /// <summary>
      /// Switches the list's ListBox between Extended selection (several items via Ctrl/Shift) and
      /// Single. The ListBox is reached through the tree control's BackboneListView, which the
      /// constructor sets to the list control.
      /// </summary>
      public override bool AllowMultiSelect
      {
         get { return _AllowMultiSelect; }
         set
         {
            if (value)
            {
               ((ListBox)_DataServerTreeView.BackboneListView._BackboneListView).SelectionMode = SelectionMode.Extended;
            }
            else
            {
               ((ListBox)_DataServerTreeView.BackboneListView._BackboneListView).SelectionMode = SelectionMode.Single;
            }
            _AllowMultiSelect = value;
         }
      }

      /// <summary>
      /// Returns "folder|file", or just the folder when no file name is selected;
      /// IsFilenameValidCore counts the '|' separators in this string.
      /// </summary>
      public override string CurrentItemFullName
      {
         get
         {
            if (string.IsNullOrEmpty(CurrentSelectedFileName))
            {
               return CurrentSelectedFolder;
            }

            return string.Format("{0}|{1}", CurrentSelectedFolder, CurrentSelectedFileName);
         }
      }

      public string InitialDirectory
      {
         get { return _InitialDirectory; }
         // Stores the value and forwards it to the tree control when one exists.
         set
         {
            _InitialDirectory = value;
            if (_DataServerTreeView != null)
            {
               _DataServerTreeView.InitialDirectory = value;
            }
         }
      }

      public string InitialDirectorySelectedFile
      {
         get { return _InitialDirectorySelectedFile; }
         // A non-empty name is also placed in the file name box with the caret at its end; an
         // empty value leaves the box unchanged.
         set
         {
            _InitialDirectorySelectedFile = value;
            if (!string.IsNullOrEmpty(value))
            {
               _FileNameTextBox.Text = value;
               _FileNameTextBox.CaretIndex = value.Length;
            }
         }
      }

      public LocalBackboneServer LocalBackboneConnection { get; private set; }

      public BackboneServerIdentifier RemoteServerIdentity { get; private set; }

      /// <summary>
      /// Gets the selected folder from the BackboneTreeViewControl
      /// </summary>
      public BackboneDataFolder SelectedDataFolder
      {
         get { return _DataServerTreeView.SelectedFolder as BackboneDataFolder; }
      }

      /// <summary>
      /// Gets the selected item from the BackboneListViewControl
      /// </summary>
      public BackboneDataItem SelectedDataItem
      {
         get { return _DataServerListView.SelectedItem; }
      }
      #endregion

      #region Member Fields
      public string _InitialDirectorySelectedFile;
      /// <summary>
      /// Folder string from the latest tree selection event, used when a list selection is cleared.
      /// </summary>
      private string _LastSelectedFolder = string.Empty;
      private static string _ApplicationGuid = string.Empty;
      private static string _ApplicationMajorVersion = string.Empty;
      private static string _ApplicationName = string.Empty;
      private static string _CurrentQueue = string.Empty;
      private static string _CurrentServer = string.Empty;

      private DataServerListControl _DataServerListView;

      private DataServerTreeControl _DataServerTreeView;

      private BackboneDataFolder _CurrentFolder;

      private bool _AllowMultiSelect;

      private string _InitialDirectory;
      #endregion

      #region Constructors
      /// <summary>
      /// The tree is built with the initial directory and linked to the list control so it can
      /// reach the list's ListBox. Both controls' events are subscribed before the splitter
      /// position is restored.
      /// </summary>
      public DataServerBrowserTab(LocalBackboneServer localBackboneConnection, BackboneServerIdentifier remoteServerIdentity,
                          string initialDirectory)
      {

         if (localBackboneConnection != null)
         {
            LocalBackboneConnection = localBackboneConnection;
            RemoteServerIdentity = remoteServerIdentity;
            _DataServerTreeView = new DataServerTreeControl(LocalBackboneConnection, RemoteServerIdentity, initialDirectory);
            _DataServerTreeView.FolderNavigationCompleteEvent += _DataServerTreeView_FolderNavigationCompleteEvent;
            _DataServerTreeView.TabIndex = 2;

            CreateDataServerListView();

            _LabelName.Text = Daltemex.Controls.Dialogs.Properties.Resources.ItemName;
            _LabelType.Text = Daltemex.Controls.Dialogs.Properties.Resources.DataType;

            _ListViewPanel.Child = _DataServerListView;
            _DataServerTreeView.BackboneListView = _DataServerListView;

            _DataServerListView.ListItemSelectionEvent += _DataServerListView_ListItemSelectionEvent;

            _TreeViewPanel.Child = _DataServerTreeView;
            _DataServerTreeView.TreeFolderSelectionEvent += _DataServerTreeView_TreeFolderSelectionEvent;

            // Clears any pending item name without touching the text box.
            InitialDirectorySelectedFile = string.Empty;

            SetWindowPositions();

         }
         else
         {
            // Without a connection no controls are created, so later calls see null controls and
            // return empty or false results.
            System.Windows.Forms.MessageBox.Show(Daltemex.Controls.Dialogs.Properties.Resources.NoDataServerConnectionEstablished,
            Daltemex.Controls.Dialogs.Properties.Resources.ConnectionError, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
         }
      }
      #endregion

      #region Public Methods
      /// <summary>
      /// GetFileFilter yields the extensions for the index, or an empty string when the index is
      /// out of range.
      /// </summary>
      public override void ChangeFilterIndex(int filterIndex)
      {
         if (_DataServerListView != null)
            _DataServerListView.ValidExtensions = GetFileFilter(filterIndex);
      }

      /// <summary>
      /// Kills the list's events before the tree is shut down, then detaches both controls from
      /// their panels. Once _DataServerTreeView is null, a second call does nothing and the folder
      /// and validity queries return empty or false.
      /// </summary>
      public override void Close()
      {
         if (_DataServerTreeView != null)
         {
            if (_DataServerListView != null)
            {
               _DataServerListView.DataServerListControlKillEvents();
               _DataServerListView.ListItemSelectionEvent -= _DataServerListView_ListItemSelectionEvent;
               _DataServerListView._BackboneListView.ItemsSource = null;
               _DataServerListView._BackboneListView = null;
            }
            
            if (_DataServerTreeView != null)
            {
               _DataServerTreeView.FolderNavigationCompleteEvent -= _DataServerTreeView_FolderNavigationCompleteEvent;
               _DataServerTreeView.TreeFolderSelectionEvent -= _DataServerTreeView_TreeFolderSelectionEvent;
               _DataServerTreeView.Shutdown();
               _TreeViewPanel.Child = null;
               _ListViewPanel.Child = null;
               _DataServerTreeView = null;
            }

            _FileNameTextBox.GotFocus -= _FileNameTextBox_GotFocus;
         }
      }

      /// <summary>
      /// Returns the list control's server only while the tree exists; after Close or a failed
      /// construction it returns null.
      /// </summary>
      public BackboneConnection GetSelectedBackboneConnection()
      {
         
         if (_DataServerTreeView != null)
         {
            return _DataServerListView.RemoteServer;
         }

         return null;
      }

      /// <summary>
      /// Formats the tree's selected folder as "Parent|Name". It returns empty when nothing is
      /// selected, the selection is not a BackboneDataFolder, or the tree is gone.
      /// </summary>
      public override string GetSelectedFolder()
      {
         if (_DataServerTreeView != null)
         {
            BackboneDataFolder selectedItem = _DataServerTreeView.SelectedFolder as BackboneDataFolder;
            if (selectedItem != null)
            {
               return string.Format("{0}|{1}", selectedItem.Parent, selectedItem.Name);
            }
         }
         return string.Empty;
      }

      public override List<string> SelectedItems()
      {
         return GetSelectedItems();
      }

      public void SetSelectedItem(string itemName)
      {
         InitialDirectorySelectedFile = itemName;
      }
      #endregion
      /// <summary>
      /// Valid only with a remote server and a non-empty name free of
      /// BackboneDataPointer.IllegalCharacters. The full name must also hold more than four '|'
      /// characters: "||A|B|C|D" has five and passes, while "||A|B|C" has four and fails.
      /// </summary>
      protected override bool IsFilenameValidCore()
      {
         if (_DataServerTreeView != null)
         {
            BackboneConnection remoteServer = _DataServerTreeView.RemoteServer;
            if (remoteServer != null)
            {
               if (!string.IsNullOrEmpty(CurrentSelectedFileName))
               {
                  if (CurrentSelectedFileName.IndexOfAny(BackboneDataPointer.IllegalCharacters) == -1)
                  {
                     string itemName = CurrentItemFullName;

                     int items = (from c in itemName where c == '|' select c).Count();
                     return items > 4;
                  }
               }
            }
         }

         return false;
      }

      protected override void OnSelectionChanged(string itemName, string folderName)
      {
         base.OnSelectionChanged(itemName, folderName);
      }

      /// <summary>
      /// In single-select mode the whole name must be found in the selected folder. In multi-select
      /// mode every quoted name must be found, and one missing name makes the result false.
      /// </summary>
      protected override bool SelectionExistsCore()
      {
         if (_DataServerTreeView != null)
         {
            BackboneConnection remoteServer = _DataServerTreeView.RemoteServer;
            if ((remoteServer != null) && (SelectedDataFolder != null))
            {
               if (!string.IsNullOrEmpty(CurrentSelectedFileName))
               {
                  if (AllowMultiSelect == false)
                  {
                     return SelectedDataFolder.FindItem(CurrentSelectedFileName) != null;
                  }
                  if (string.IsNullOrEmpty(CurrentSelectedFileName))
                  {
                     return false;
                  }

                  var items = GetSelectedItems();
                  foreach (var item in items)
                  {
                     // LastIndexOf returns -1 when there is no '|', so +1 keeps the whole string.
                     string fileName = item.Substring(item.LastIndexOf("|") + 1);
                     if (!string.IsNullOrEmpty(fileName))
                     {
                        if (SelectedDataFolder.FindItem(fileName) == null)
                           return false;
                     }
                  }
                  return true;
               }
            }
         }

         return false;
      }

      #region Private Methods
      /// <summary>
      /// IsOpenDialog is copied here at creation and copied again on every folder navigation.
      /// </summary>
      private void CreateDataServerListView()
      {
         _DataServerListView = new DataServerListControl();
         _DataServerListView.IsOpenFileDialog = IsOpenDialog;
         _DataServerListView.TabIndex = 4;
      }

      private void DataServerBrowserTab_Loaded(object sender, RoutedEventArgs e)
      {
      }

      /// <summary>
      /// Returns the text after the last '|' only for names starting with "||"; any other name
      /// gives an empty string.
      /// </summary>
      private string GetItemName(string itemName)
      {
         if (itemName.StartsWith("||"))
         {
            return itemName.Substring(itemName.LastIndexOf("|") + 1);
         }
         return string.Empty;
      }

      /// <summary>
      /// Splits the file name box text on double quotes. For "\"a\" \"b\"" the pieces "", "a", " ",
      /// "b", "" are trimmed and the empty ones dropped, giving "folder|a" and "folder|b". An
      /// unquoted name gives one entry, and an empty name gives an empty list.
      /// </summary>
      private List<string> GetSelectedItems()
      {
         List<string> selections = new List<string>();
         if (!string.IsNullOrEmpty(CurrentSelectedFileName))
         {
            string[] fileNames = CurrentSelectedFileName.Split('"');
            foreach (string file in fileNames)
            {
               string fileNameTrimmed = file.Trim();
               if (!string.IsNullOrEmpty(fileNameTrimmed))
               {
                  selections.Add(CurrentSelectedFolder + "|" + fileNameTrimmed);
               }
            }
         }

         return selections;
      }

      private void _DataServerListView_ListItemSelectionEvent(object sender, SelectedListItemEventArgs e)
      {
         //If the dataitempointer is null, it means there was a selection change event but nothing was selected
         if (e.DataItemPointer == null)
         {
            // An open dialog clears the file name, while a save dialog keeps the typed name; both
            // fall back to the last tree folder.
            if (IsOpenDialog)
            {
               FileSelectionChanged(string.Empty, _LastSelectedFolder, false);
            }
            else
            {
               FileSelectionChanged(_FileNameTextBox.Text, _LastSelectedFolder, false);
            }
         }
         else
         {
            if (e.DataItemPointer.IsItem)
            {
               if (!AllowMultiSelect)
               {

                  FileSelectionChanged(e.DataItemPointer.Name, e.DataItemPointer.Path, e.DoubleClicked);
               }
               else
               {
                  //The multiselected items has an extended version of the file name
                  string fileName = string.Empty;
                  // With one selected item its plain name is used. With several, the names are
                  // quoted and joined by spaces, which is the form GetSelectedItems parses back.
                  // With none selected the else branch produces an empty name.
                  if (((ListBox)_DataServerTreeView.BackboneListView._BackboneListView).SelectedItems.Count == 1)
                  {
                     var selected = ((ListBox)_DataServerTreeView.BackboneListView._BackboneListView).SelectedItems[0] as Daltemex.Data.BackboneData;
                     if (selected != null)
                     {
                        fileName = selected.Name;
                     }
                  }
                  else
                  {
                     var selectedFiles = new StringBuilder();
                     foreach (BackboneData data in ((ListBox)_DataServerTreeView.BackboneListView._BackboneListView).SelectedItems)
                     {
                        if (selectedFiles.Length > 0)
                        {
                           selectedFiles.Append(string.Format(" {0}{1}{0}", "\"", data.Name));
                        }
                        else
                        {
                           selectedFiles.Append(string.Format("{0}{1}{0}", "\"", data.Name));
                        }
                     }
                     fileName = selectedFiles.ToString();
                  }
                  FileSelectionChanged(fileName, e.DataItemPointer.Path, e.DoubleClicked);
               }
            }
            else
            {
               // Folder clicks reach the selection only in a save dialog, as the folder's full
               // path plus the list's current item text; an open dialog ignores them here.
               if (!IsOpenDialog)
               {
                  FileSelectionChanged(e.CurrentlySelectedItem, e.DataItemPointer.FullPath, e.DoubleClicked);
               }
            }
         }

      }

      /// <summary>
      /// After the tree finishes navigating, list events are set up and the folder becomes
      /// CurrentSelectedFolder. The list is rebuilt with any pending item name as its selection,
      /// and that name is then written to the text box and focused.
      /// </summary>
      private void _DataServerTreeView_FolderNavigationCompleteEvent(object sender, SelectedFolderEventArgs e)
      {
         _DataServerListView.DataServerListControlSetupEvents();
         if (_DataServerTreeView != null)
         {
            BackboneDataFolder folder = e.DataFolder;
            _CurrentFolder = folder;
            CurrentSelectedFolder = e.DataFolder.ToString();

            _DataServerListView.IsOpenFileDialog = IsOpenDialog;
            _DataServerListView.SelectedItemName = this.InitialDirectorySelectedFile;
            _DataServerListView.BuildFolderItemsListView(folder);
         }
         else
         {
            InitialDirectorySelectedFile = string.Empty;
         }

         if (!string.IsNullOrEmpty(InitialDirectorySelectedFile))
         {
            _FileNameTextBox.Text = InitialDirectorySelectedFile;
            _FileNameTextBox.CaretIndex = InitialDirectorySelectedFile.Length;
            _FileNameTextBox.Focus();
         }
      }

      /// <summary>
      /// Passes the current file name with the new folder so a typed name survives a folder change
      /// and SelectionChanged is raised.
      /// </summary>
      private void _DataServerTreeView_TreeFolderSelectionEvent(object sender, SelectedFolderEventArgs e)
      {
         _LastSelectedFolder = e.SelectedFolder;
         OnSelectionChanged(CurrentSelectedFileName, e.SelectedFolder);
      }

      private void _FileNameTextBox_GotFocus(object sender, RoutedEventArgs e)
      {
         if (!string.IsNullOrEmpty(_FileNameTextBox.Text))
         {
            // Runs only when the box has text.
            _FileNameTextBox.SelectionStart = 1;
            _FileNameTextBox.SelectionLength = _FileNameTextBox.Text.Length;
            _FileNameTextBox.CaretIndex = _FileNameTextBox.Text.Length;
         }
      }
      #endregion
      #region Event Handlers
      /// <summary>
      /// Left empty, so the base class's OnInitialized call to ParentInitialized has no effect
      /// here.
      /// </summary>
      public override void ParentInitialized()
      {

      }
      #endregion

      #region Private Methods
      /// <summary>
      /// This function sets the window positions
      /// </summary>
      private void SetWindowPositions()
      {
         // Starts from a star width of 200 and replaces it with the stored
         // "OpenSaveDialog"/"SplitterPosition" setting when one converts. A stored "250" becomes a
         // 250-pixel width. Any exception from reading or converting is swallowed and the default
         // is kept.
         if (LocalBackboneConnection != null)
         {
            //Set left panel column size
            Column0 = new GridLength(200, GridUnitType.Star);
            GridLengthConverter gridLengthConverter = new GridLengthConverter();
            string setting = string.Empty;
            try
            {
               if (LocalBackboneConnection.Configuration.TryGetSetting("OpenSaveDialog",
                                             "SplitterPosition",
                                             new Version("1.0.0"), out setting))
               {
                  Column0 = (GridLength)gridLengthConverter.ConvertFromString(setting);
               }
            }
            catch (Exception)
            {

            }

            // The tree panel sits in column 1; the base class reads this column's width back into
            // Column0 whenever the tree panel resizes.
            _GridView.ColumnDefinitions[1].Width = Column0;
         }

      }
      #endregion
      /// <summary>
      /// This function gets called when the parent dialog is closing.
      /// </summary>
      public override void ParentClosing()
      {
         // Saves Column0 with '*' removed, so a star width 200 ("200*") is stored as "200" and
         // restored as 200 pixels. Nothing is saved when there is no local connection.
         if (LocalBackboneConnection != null)
         {
            string leftPanelWidth = Column0.ToString().Replace("*", "");
            LocalBackboneConnection.Configuration.SaveSetting("OpenSaveDialog",
               "SplitterPosition",
               new Version("1.0.0"), leftPanelWidth);
         }
      }
   }
}
