/*
 * Implements the local file system tab of the open/save dialog using the LogicNP folder tree and
 * file list controls. The tree's view is linked to the list's view, so choosing a folder in the
 * tree changes the list. Selection changes in the list become a file name and folder pair that is
 * passed to the base OnSelectionChanged. Several selected names are joined as quoted text, which
 * GetSelectedItems splits back into full paths. A short timer merges bursts of multi-selection
 * events into one update, and Close detaches the handlers and links when the dialog shuts down.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.IO;
using LogicNP.FileViewControl;
using LogicNP.FolderViewControl;
using Daltemex.Controls.Dialogs;

namespace Daltemex.Controls.FileOpenSaveDialog.FileSystemControl
    {
    // The dialog class, not the namespace Daltemex.Controls.FileOpenSaveDialog of the same name.
    using FileOpenSaveDialog = Daltemex.Controls.Dialogs.FileOpenSaveDialog;

    public class FileSystemBrowserTab : FileOpenSaveTabPanel
        {
        /// <summary>
        /// Tracks a folder change started by FolderSetPath: if the tree raises AfterSelect while
        /// the change is in progress, the state becomes ssFailed and the previous folder is
        /// restored.
        /// </summary>
        private enum _selectFolderState
            {
            ssStart = 0,
            ssInProgress = 1,
            ssFailed = 2
            }
        private bool _AllowMultiSelect = false;
        private string _InitialDirectory = string.Empty;
        private string _InitialDirectorySelectedItem = string.Empty;
        private FileOpenSaveDialog.FileViews _DefaultView = FileOpenSaveDialog.FileViews.ListView;
        private FileTreeControlWPF _FolderView;
        private FileListControlWPF _FileItems;
        /// <summary>
        /// Re-entrancy guard: setting CurrentFolder inside OnSelectionChanged raises
        /// CurrentFolderChanged, which calls OnSelectionChanged again.
        /// </summary>
        private bool _InternalSelectionUpdate = false;
        private _selectFolderState _SelectionState;

        /// <summary>
        /// Gets the current full pathname, which combines the current folder path name with the current filename.
        /// </summary>
        public override string CurrentItemFullName
            {
            get
                {
                // With no file name, the folder alone is returned; otherwise the two are combined,
                // for example "C:\Docs" and "a.txt" give "C:\Docs\a.txt".
                if (string.IsNullOrEmpty(CurrentSelectedFileName))
                    return this.CurrentSelectedFolder;
                else
                    {
                    try
                        {
                        return System.IO.Path.Combine(this.CurrentSelectedFolder, CurrentSelectedFileName);
                        }
                    catch (Exception)
                        {
                        // Path.Combine throws on invalid path characters; the user is told, and an
                        // empty string is returned instead of a path.
                        System.Windows.MessageBox.Show("Error in the filename [" + CurrentSelectedFileName + "]. Possibly invalid characters",
                                                            "Invalid filename", MessageBoxButton.OK);
                        return String.Empty;
                        }
                    }
                }
            }

        /// <summary>
        /// Gets the number of selected items in the list.
        /// </summary>
        /// <value> The selected count.</value>
        public int SelectedCount
            {
            get
                {
                if (_FileItems != null)
                    return _FileItems.View.SelectedCount;
                else
                    return 0;
                }
            }

        /// <summary>
        /// Gets / sets whether or not multi-select is supported.
        /// </summary>
        /// <value>True/False for Multi-select.</value>
        public override bool AllowMultiSelect
            {
            get
                {
                // Once the list exists, its own setting is the source of truth; the field only
                // covers the time before construction finishes.
                if (_FileItems != null)
                    return _FileItems.View.AllowMultipleSelection;
                else
                    return _AllowMultiSelect;
                }
            set
                {
                _AllowMultiSelect = value;
                if (_FileItems != null)
                    _FileItems.View.AllowMultipleSelection = value;
                }
            }

        /// <summary>
        /// Gets / sets the initial directory.
        /// </summary>
        public string InitialDirectory
            {
            get { return _InitialDirectory; }
            set
                {
                _InitialDirectory = value;
                if (_FileItems != null)
                    _FileItems.InitialDirectory = value;
                }
            }

        /// <summary>
        /// Gets / sets the initial selected item.  The value has the full pathname and the current values
        /// in this class will update to reflect the initial selected item.
        /// </summary>
        public string InitialDirectorySelectedItem
            {
            get { return _InitialDirectorySelectedItem; }
            set
                {
                _InitialDirectorySelectedItem = value;
                // The name is shown in the file name box with the caret at the end; the list item
                // itself is selected only by the Loaded handler.
                if (!string.IsNullOrEmpty(value))
                    {
                    _FileNameTextBox.Text = value;
                    _FileNameTextBox.CaretIndex = value.Length;
                    }
                }
            }

        /// <summary>
        /// Gets / sets the default view style.
        /// </summary>
        public FileOpenSaveDialog.FileViews DefaultView
            {
            get { return _DefaultView; }
            set
                {
                _DefaultView = value;
                // The cast relies on FileViews values matching ViewStyles numerically, one for
                // one.
                _FileItems.View.ViewStyle = (LogicNP.FileViewControl.ViewStyles)(int)value;
                }
            }

        /// <summary>
        /// Shows the files in the view style (the tab strip's view button).
        /// </summary>
        public void SetView(ViewStyles viewStyle)
            {
            _FileItems.View.ViewStyle = viewStyle;
            }

        public FileSystemBrowserTab()
            {
            _FileItems = new FileListControlWPF();
            _FileItems.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            _FileItems.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            _FileItems.View.AllowMultipleSelection = _AllowMultiSelect;
            _ListViewPanel.Child = _FileItems;

            _FolderView = new FileTreeControlWPF();
            _FolderView.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            _FolderView.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            // Linking the tree to the list's view makes folder selection in the tree drive the
            // file list.
            _FolderView.View.FileView = _FileItems.View;
            _TreeViewPanel.Child = _FolderView;

            _FileItems.View.ItemDblClick += new ItemDblClickEventHandler(FileItems_ItemDblClick);
            _FileItems.View.AfterSelectionChange += new AfterSelectionChangeEventHandler(FileItems_AfterSelectionChange);
            // The list starts with the pattern for the current filter index; ChangeFilterIndex
            // updates it later.
            _FileItems.View.FilePattern = GetFileFilter(this.FilterIndex);

            _FileItems.View.CurrentFolderChanged += new CurrentFolderChangedEventHandler(_FileView_CurrentFolderChanged);
            _SelectionState = _selectFolderState.ssStart;
            this.Loaded += new RoutedEventHandler(FileSystemBrowserTab_Loaded);
            }


        private ListItem _LastSelectedItem;
        private DispatcherTimer _FileSelectionTimer;

        private void FileItems_AfterSelectionChange(object sender, FileViewEventArgs e)
            {
            // Folders and custom items are skipped here; only real file selections update the file
            // name.
            if (e.Item.IsCustom() == false && e.Item.IsFolder() == false)
                {
                // Every new file event cancels a pending timer, so only the last event in a burst
                // is acted on.
                FileSelectionTimerStop();
                _LastSelectedItem = e.Item;
                // With several files selected, the update is delayed 100 ms, so each added item
                // does not rebuild the quoted name list.
                if (_FileItems.View.SelectedCount > 1)
                    {
                    FileSelectionTimerStart();
                    return;
                    }
                FileItemsSelectionChange(sender, e.Item);
                }
            }

        private void FileItems_ItemDblClick(object sender, FileViewCancelEventArgs e)
            {
            // A double-click commits the selection, with the final argument true, only when the
            // selected file or files exist.
            if (SelectionExists)
                FileSelectionChanged(CurrentSelectedFileName, CurrentSelectedFolder, true);
            }

        private void _FileSelectionTimer_Tick(object sender, EventArgs e)
            {
            FileSelectionTimerStop();
            FileItemsSelectionChange(sender, _LastSelectedItem);
            }

        private void FileSelectionTimerStart()
            {
            // Stopping first ensures at most one timer and one pending tick exist at a time.
            FileSelectionTimerStop();
            _FileSelectionTimer = new DispatcherTimer();
            _FileSelectionTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            _FileSelectionTimer.Tick += new EventHandler(_FileSelectionTimer_Tick);
            _FileSelectionTimer.Start();
            }

        private void FileSelectionTimerStop()
            {
            if (_FileSelectionTimer != null)
                {
                _FileSelectionTimer.Stop();
                _FileSelectionTimer.IsEnabled = false;
                // The Tick handler is detached and the timer dropped, so a stopped timer cannot
                // call back.
                _FileSelectionTimer.Tick -= _FileSelectionTimer_Tick;
                _FileSelectionTimer = null;
                }
            }

        private void FileItemsSelectionChange(object sender, ListItem item)
            {
            try
                {
                if (_FileItems.View.SelectedCount > 0)
                    {
                    string selectedFiles = string.Empty;
                    string selectedFolder = string.Empty;
                    
                    // A single folder or custom item selects that folder with no file name.
                    if (_FileItems.View.SelectedCount == 1)
                        {
                        if (item.IsCustom() || item.IsFolder())
                            {
                            selectedFolder = item.Path;
                            OnSelectionChanged(string.Empty, selectedFolder);
                            return;
                            }
                        }
                    try
                        {
                        // The folder is taken from the item's own path, so the reported folder
                        // follows the clicked item.
                        selectedFolder = Path.GetDirectoryName(item.Path);
                        if (_AllowMultiSelect == false)
                            selectedFiles = Path.GetFileName(item.Path);
                        else
                            {
                            if (_FileItems.View.SelectedCount == 1)
                                {
                                foreach(ListItem listItem in _FileItems.View.SelectedItems)
                                    {
                                    selectedFiles = Path.GetFileName(listItem.Path);
                                    break;
                                    }
                                }
                            else
                                {
                                // Names are joined as quoted text with a leading space, for
                                // example ` "a.txt" "b.txt"`, which GetSelectedItems parses back.
                                StringBuilder fileList = new StringBuilder();
                                foreach (ListItem listItem in _FileItems.View.SelectedItems)
                                    {
                                    fileList.AppendFormat(" \"{0}\"", Path.GetFileName(listItem.Path));
                                    }
                                selectedFiles = fileList.ToString();
                                }
                            }
                        OnSelectionChanged(selectedFiles, selectedFolder);
                        }
                    catch (Exception)
                        {
                        // A path that Path cannot parse leaves the previous selection unchanged.
                        return;
                        }
                    }
                else
                    OnSelectionChanged(string.Empty, CurrentSelectedFolder);
                }
            catch (Exception)
                {
                return;
                }
            }

        /// <summary>
        /// Returns a list of selected items (full path).
        /// </summary>
        /// <returns>List</returns>
        public override List<string> SelectedItems()
            {
            return GetSelectedItems();
            }

        private List<string> GetSelectedItems()
            {
            List<string> result = new List<string>();

            if (String.IsNullOrEmpty(CurrentSelectedFileName) == false)
                {
                // Splitting ` "a.txt" "b.txt"` on quotes gives " ", "a.txt", " " and "b.txt"; the
                // single-space pieces are dropped, leaving the two names. A plain single name
                // yields itself.
                string[] files = CurrentSelectedFileName.Split(new char[] { '"' }, StringSplitOptions.RemoveEmptyEntries);
                // Each name is prefixed with the folder and a backslash, for example
                // "C:\Docs\a.txt".
                string prefix = CurrentSelectedFolder + "\\";

                foreach (string file in files)
                    {
                    if (file != " ")
                        result.Add(prefix + file);
                    }
                }
            return result;
            }

        /// <summary>
        /// Performs clean up functions on shutdown.
        /// </summary>
        public override void Close()
            {
            // The timer is stopped first, so a late tick cannot reach a list whose view is about
            // to be released.
            FileSelectionTimerStop();

            _FileItems.View.AfterSelectionChange -= FileItems_AfterSelectionChange;
            _FileItems.View.ItemDblClick -= FileItems_ItemDblClick;
            _FileItems.View.CurrentFolderChanged -= _FileView_CurrentFolderChanged;
            // After this, the tab is not usable; GetSelectedFolder returns empty once _FolderView
            // is null.
            _FileItems.View = null;

            _FolderView.View.FileView = null;
            _FolderView = null;
            _TreeViewPanel.Child = null;
            }

        /// <summary>
        /// Event is fired when the FileSystemBrowser control is loaded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileSystemBrowserTab_Loaded(object sender, RoutedEventArgs e)
            {
            // One-shot handler: applies the initial folder first, so that the list contains that
            // folder's items before looking for the initial item.
            this.Loaded -= this.FileSystemBrowserTab_Loaded;
            if (!String.IsNullOrEmpty(_InitialDirectory))
                _FileItems.View.CurrentFolder = _InitialDirectory;
            if (!String.IsNullOrEmpty(_InitialDirectorySelectedItem))
                {
                foreach (ListItem item in _FileItems.View.Items)
                    {
                    // The comparison is an exact, case-sensitive match against the display name;
                    // only the first match is selected.
                    if (item.DisplayName.Equals(_InitialDirectorySelectedItem))
                        {
                        item.State |= ItemStates.Selected;
                        break;
                        }

                    }
                }
            }


        private void _FileView_CurrentFolderChanged(object sender, EventArgs e)
            {
            string oldFileName = string.Empty;
            string newFolderPath = _FileItems.View.CurrentFolder;
            // Folders whose path starts with "::" are not reported as selections.
            if (_FileItems.View.CurrentFolder.StartsWith("::") == false)
                {
                // An open dialog clears the file name on a folder change, while a save dialog
                // keeps the name the user typed.
                if (this.IsOpenDialog)
                    OnSelectionChanged(string.Empty, _FileItems.View.CurrentFolder);
                else
                    OnSelectionChanged(this.CurrentSelectedFileName, _FileItems.View.CurrentFolder);
                }
            }

        protected override void OnSelectionChanged(string fileName, string folderName)
            {
            if (_InternalSelectionUpdate == false)
                {
                _InternalSelectionUpdate = true;
                string fileNamePrevious = string.Empty;

                try
                    {
                    // The current folder is read first, so that a failed change below can be
                    // rolled back to it.
                    fileNamePrevious = _FileItems.View.CurrentFolder;
                    }
                catch (Exception)
                    {
                    fileNamePrevious = string.Empty;
                    }
                try
                    {
                    // Changing only when different avoids a needless refresh and a
                    // CurrentFolderChanged event.
                    if (!_FileItems.View.CurrentFolder.Equals(folderName))
                        _FileItems.View.CurrentFolder = folderName;
                    }
                catch (Exception)
                    {
                    if (!string.IsNullOrEmpty(fileNamePrevious))
                        _FileItems.View.CurrentFolder = fileNamePrevious;
                    }
                // The guard is cleared before calling the base class, so later, separate selection
                // changes are handled normally.
                _InternalSelectionUpdate = false;
                base.OnSelectionChanged(fileName, folderName);
                }
            }

        public override void ChangeFilterIndex(int filterIndex)
            {
            if (_FileItems != null)
                _FileItems.View.FilePattern = GetFileFilter(filterIndex);
            }

        protected override bool IsFilenameValidCore()
            {
            // Only the folder must exist; the file may be new, as when saving.
            return (String.IsNullOrEmpty(CurrentSelectedFileName) == false && Directory.Exists(CurrentSelectedFolder));
            }

        protected override bool SelectionExistsCore()
            {
            // For a single selection, the file counts as existing either as typed or with the
            // current filter's extension added.
            if (AllowMultiSelect == false)
                return System.IO.File.Exists(CurrentItemFullName) || CheckFileNameExpandedExists();
            // For multi-select, an empty name or any missing or unreadable file makes the whole
            // selection fail.
            if (string.IsNullOrEmpty(CurrentSelectedFileName))
                return false;
            List<string> selectedItems = GetSelectedItems();
            foreach(string item in selectedItems)
                {
                try
                    {
                    if (System.IO.File.Exists(item) == false)
                        return false;
                    }
                catch (Exception)
                    {
                    return false;
                    }
                }
            return true;
            }

        private bool CheckFileNameExpandedExists()
            {
            if (!string.IsNullOrEmpty(this.CurrentItemFullName))
                {
                string fullFilter = this.GetFileFilter(this.FilterIndex);
                // A filter of "*.*" or an empty filter gives no extension to add, so this returns
                // false.
                if ((fullFilter == "*.*" || fullFilter.Length < 1))
                    return false;
                // Drops the leading "*": "*.txt" gives ".txt", so "C:\Docs\report" is checked as
                // "C:\Docs\report.txt".
                string filterExt = fullFilter.Substring(1);
                string expandedFileName = string.Empty;
                // A name that already ends with the extension leaves expandedFileName empty, so
                // File.Exists returns false.
                if (!this.CurrentItemFullName.EndsWith(filterExt, StringComparison.InvariantCultureIgnoreCase))
                    expandedFileName = this.CurrentItemFullName + filterExt;
                try
                    {
                    return System.IO.File.Exists(expandedFileName);
                    }
                catch (Exception)
                    {
                    }
                }
            return false;
            }

        public override bool CanNavigateToFolder(string folder)
            {
            // Only existing directories are accepted; the list moves there, and true tells the
            // caller that navigation happened.
            if (Directory.Exists(folder))
                {
                if (_FileItems != null)
                    _FileItems.View.CurrentFolder = folder;
                return true;
                }
            return false;
            }

        public override string GetSelectedFolder()
            {
            if (_FolderView == null)
                return string.Empty;
            else
                return (_FolderView.View.SelectedNode.Path + System.IO.Path.DirectorySeparatorChar);
            }

        private void FolderView_AfterSelect(object sender, FolderViewEventArgs e)
            {
            // An AfterSelect raised while FolderSetPath is changing the folder only marks the
            // change as failed and is otherwise ignored.
            if (_SelectionState == _selectFolderState.ssInProgress)
                {
                _SelectionState = _selectFolderState.ssFailed;
                return;
                }
            if (e.Node.Path.StartsWith("::") == false)
                {
                FolderSetPath(e.Node.Path);
                }
            else
                {
                // For nodes whose path starts with "::", the node's display text is used as the
                // folder instead.
                FolderSetPath(e.Node.Text);
                }
            }

        private void FolderSetPath(string newpath)
            {
            _FileItems.View.AfterSelectionChange -= FileItems_AfterSelectionChange;
            string pathNow;
            try
                {
                pathNow = _FileItems.View.CurrentFolder;
                }
            catch (Exception)
                {
                pathNow = string.Empty;
                }
            // The state is set before CurrentFolder changes, so that a tree AfterSelect raised
            // during the change can mark it ssFailed.
            _SelectionState = _selectFolderState.ssInProgress;
            _FileItems.View.CurrentFolder = newpath;
            if (_SelectionState == _selectFolderState.ssFailed)
                {
                // On failure, the folder read before the change is restored; if that read failed,
                // an empty path is set.
                _FileItems.View.CurrentFolder = pathNow; //restore original path
                }
            _SelectionState = _selectFolderState.ssStart;
            }

        public void SetSelectedItem(string itemName)
            {
            // Goes through the property, so the file name box is updated immediately.
            this.InitialDirectorySelectedItem = itemName;
            }
        }
    }
