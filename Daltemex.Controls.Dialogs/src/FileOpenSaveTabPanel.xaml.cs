using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Daltemex.Data;
using Daltemex.Controls.Dialogs.Properties;

namespace Daltemex.Controls.Dialogs
{
   /// <summary>
   /// Interaction logic for FileOpenSaveTabPanel.xaml
   /// </summary>
   public partial class FileOpenSaveTabPanel : UserControl
   {
      #region Member Fields
      /// <summary>
      /// Gets or sets an event handler that is fired when a user double clicks on a data item
      /// </summary>
      public event EventHandler UserDoubleClicked;

      /// <summary>
      /// Gets or sets an event handler that is fired when a user single clicks on a valid data item. if their is an
      /// accept button then that should become enabled.
      /// </summary>
      private event EventHandler _SelectionChanged;
      public event EventHandler SelectionChanged
      {
         add
         {
            _SelectionChanged += value;
         }
         remove
         {
            _SelectionChanged -= value;
         }
      }

      private int _FilterIndex = -1;
      private List<string> _FileFilters;
      private List<string> _BackboneFilters;
      private List<string> _MruPathData;
      private string _CurrentSelectedFolder;
      private string _CurrentSelectedFileName;
      private bool _IsOpenDialog;
      private bool _InternalTextBoxUpdate;

      #endregion

      #region Member Properties
      public GridLength Column0 { get; set; }

      public GridLength Column1 { get; set; }

      public List<string> MruPathData
      {
         get { return _MruPathData; }
         set
         {
            _MruPathData = value;
         }
      }

      public string CurrentSelectedFolder
      {
         get
         {
            return _CurrentSelectedFolder;
         }
         set
         {
            _CurrentSelectedFolder = value;
         }
      }

      public string CurrentSelectedFileName
      {
         get
         {
            return _CurrentSelectedFileName;
         }
         private set
         {
            _CurrentSelectedFileName = value.Trim();
         }
      }

      /// <summary>
      /// Plain concatenation; derived tabs that use other separators override this.
      /// </summary>
      public virtual string CurrentItemFullName
      {
         get
         {
            return _CurrentSelectedFolder + _CurrentSelectedFileName;
         }
      }

      public bool IsFilenameValid
      {
         get
         {
            return IsFilenameValidCore();
         }
      }

      public bool SelectionExists
      {
         get
         {
            return SelectionExistsCore();
         }
      }

      public int FilterIndex
      {
         get { return _FilterIndex; }
         set
         {
            _FilterIndex = value;
            ChangeFilterIndex(value);
         }
      }

      public bool IsOpenDialog
      {
         get { return _IsOpenDialog; }
         set { _IsOpenDialog = value; }
      }

      public virtual bool AllowMultiSelect
      {
         get; set;
      }
      #endregion

      #region Constructor
      public FileOpenSaveTabPanel()
      {
         InitializeComponent();
         _CurrentSelectedFolder = string.Empty;
         _CurrentSelectedFileName = string.Empty;
         _FilterIndex = -1;
         _FileFilters = new List<string>(20);         // Allocate 20 for now
         _BackboneFilters = new List<string>(20);
         _MruPathData = new List<string>(11);

         _TreeViewPanel.SizeChanged += new SizeChangedEventHandler(_TreeViewPanel_SizeChanged);
      }
      #endregion

      #region Event Handlers
      private void _TreeViewPanel_SizeChanged(object sender, SizeChangedEventArgs e)
      {
         Column0 = _GridView.ColumnDefinitions[1].Width;
      }

      /// <summary>
      /// This method should be called when a user selects a new file. This metho
      /// will cause the public properties for the filename, filder and filenameandpath to be
      /// changed.
      /// </summary>
      /// <param name="fileName"></param>
      /// <param name="folderName"></param>
      /// <param name="dblClicked"></param>
      public void FileSelectionChanged(string fileName, string folderName, bool dblClicked)
      {
         OnSelectionChanged(fileName, folderName);
         if (dblClicked && UserDoubleClicked != null)
         {
            UserDoubleClicked(this, new EventArgs());
         }
      }
      #endregion

      public virtual void ParentLoaded()
      {
      }

      /// <summary>
      /// This function returns a list of items in the dialog. If the dialog does not allow
      /// multi select then only a single item will be returned in the list
      /// </summary>
      /// <returns>List of currently selected items</returns>
      public virtual List<string> SelectedItems()
      {
         return new List<string>();
      }

      public virtual void ParentInitialized()
      {
      }
      
      public virtual void ParentClosing()
      {
      }

      public virtual void ChangeCurrentFolder(string folder)
      {
      }

      public virtual void ChangeFilterIndex(int filterIndex)
      {
      }

      protected virtual bool IsFilenameValidCore()
      {
         return false;
      }

      protected virtual bool SelectionExistsCore()
      {
         return false;
      }

      /// <summary>
      /// The flag stops the text-changed handler from feeding this programmatic write back into
      /// OnSelectionChanged and recursing.
      /// </summary>
      protected virtual void OnSelectionChanged(string fileName, string folderName)
      {
         _InternalTextBoxUpdate = true;

         // Both arguments must be non-null or Trim throws.
         _CurrentSelectedFileName = fileName.Trim();
         _CurrentSelectedFolder = folderName.Trim();
         // The box receives the untrimmed name while the stored name is trimmed.
         _FileNameTextBox.Text = fileName;

         _InternalTextBoxUpdate = false;

         // Copied to a local so a handler removed on another thread cannot null the delegate
         // between the check and the call.
         var selectedChanged = this._SelectionChanged;
         if (selectedChanged != null)
         {
            selectedChanged(this, EventArgs.Empty);
         }
      }

      public virtual bool CanNavigateToFolder(string folder)
      {
         return false;
      }

      public virtual bool CurrentSelectionIsValid()
      {
         return true;
      }
      /// <summary>
      /// This function gets called when the dialog is closed. The derived class should take
      /// this opportunity to clean up any resources.
      /// </summary>
      public virtual void Close()
      {

      }

      public virtual string GetSelectedFolder()
      {
         return string.Empty;
      }
      #region Event Processing
      private void OnInitialized(object sender, System.EventArgs e)
      {
         // NaN lets the control size to its container instead of a fixed size.
         Width = Double.NaN;
         Height = Double.NaN;
         ParentInitialized();
      }

      private void OnLoaded(object sender, RoutedEventArgs e)
      {
         ParentLoaded();
      }

      public void AddFileFilter(string filterDescription)
      {
         FilterItem filterItem = new FilterItem(filterDescription);
         // Duplicates are detected by extension list only, so a second filter with the same
         // extensions but another name is dropped.
         if (_FileFilters.Contains(filterItem.FilterExtensions) == false)
         {
            _FileFilters.Add(filterItem.FilterExtensions);
            _FileFilterComboBox.Items.Add(filterItem.FilterName);
            // The first filter added becomes the selected one; setting the combo index also raises
            // its selection handler, which pushes the filter through FilterIndex.
            if (_FilterIndex == -1)
            {
               _FilterIndex = 0;
               _FileFilterComboBox.SelectedIndex = _FilterIndex;
            }
         }
      }

      public string GetFileFilter(int value)
      {
         // Out-of-range or negative indexes, including the initial -1, yield an empty filter
         // string.
         if (_FileFilters.Count > 0 && value >= 0 && value < _FileFilters.Count)
         {
            return _FileFilters[value];
         }
         return string.Empty;
      }

      #endregion

      /// <summary>
      /// This function is called when the user has accepted the modal dialog and is 
      /// ready to close this tab. This function returns true if the selected item is
      /// valid. This method is called when the user clicks the Open/Save button.
      /// </summary>
      /// <returns>true to close the dialog.</returns>
      public bool CloseQuery()
      {
         return CurrentSelectionIsValid();
      }

      /// <summary>
      /// Returns everything up to and including the last separator; "a\b\c.x" gives "a\b\".
      /// </summary>
      private string StripOutFolderPath(string fileName)
      {
         string thisFileName = fileName;
         string folderName = string.Empty;
         while(thisFileName.Contains(Path.DirectorySeparatorChar.ToString()))
         {
            folderName += thisFileName.Substring(0, thisFileName.IndexOf(Path.DirectorySeparatorChar) + 1);
            thisFileName = thisFileName.Substring(thisFileName.IndexOf(Path.DirectorySeparatorChar) + 1);
         }

         return folderName;
      }

      /// <summary>
      /// Returns the text after the last separator; "a\b\c.x" gives "c.x".
      /// </summary>
      private string StripOutFileName(string fileName)
      {
         string thisFileName = fileName;
         if (!string.IsNullOrEmpty(thisFileName))
         {
            while (thisFileName.IndexOf(Path.DirectorySeparatorChar) >= 0)
            {
               thisFileName = thisFileName.Substring(thisFileName.IndexOf(Path.DirectorySeparatorChar) + 1);
            }
            return thisFileName;
         }

         return string.Empty;
      }

      private void _FileNameTextBox_Changed(object sender, TextChangedEventArgs e)
      {
         if (_InternalTextBoxUpdate == false)
         {
            string selectedFile = _FileNameTextBox.Text;
            if (string.IsNullOrEmpty(selectedFile))
            {
               OnSelectionChanged(string.Empty, CurrentSelectedFolder);
            }
            else if (selectedFile.Contains(@"\\") || selectedFile.Contains("||") || selectedFile.Contains(@":\") ||
                     selectedFile.Contains(Path.DirectorySeparatorChar.ToString()))
            {
               int caretIndex = _FileNameTextBox.CaretIndex;
               OnSelectionChanged(StripOutFileName(selectedFile), StripOutFolderPath(selectedFile));
               // Keep the typed path in the box so Enter can still navigate to it.
               _InternalTextBoxUpdate = true;
               _FileNameTextBox.Text = selectedFile;
               _FileNameTextBox.CaretIndex = Math.Min(caretIndex, selectedFile.Length);
               _InternalTextBoxUpdate = false;
            }
            else
            {
               OnSelectionChanged(selectedFile, CurrentSelectedFolder);
            }
         }
      }

      private void _FileFilterComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         FilterIndex = _FileFilterComboBox.SelectedIndex;
      }

      private void _FileNameTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
      {
         if (e.Key == Key.Return)
         {
            string selectedFile = _FileNameTextBox.Text;
            // Enter on a path-like entry tries folder navigation; the box is cleared and the key
            // swallowed only when navigation is accepted.
            if (selectedFile.Contains(@"\") || selectedFile.Contains("||") || selectedFile.Contains(@":\") ||
                selectedFile.Contains(Path.DirectorySeparatorChar.ToString()))
            {
               if (CanNavigateToFolder(selectedFile))
               {
                  _FileNameTextBox.Text = string.Empty;
                  e.Handled = true;
               }
            }
         }
      }

      #region Private Methods
      public void SetUserEnteredPath(string newPath)
      {
      }

      private void OnUnloaded(object sender, RoutedEventArgs e)
      {
         ParentClosing();
      }
      #endregion
   }
}
