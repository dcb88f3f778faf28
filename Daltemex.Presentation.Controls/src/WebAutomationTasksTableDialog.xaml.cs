/*
 * A modal window for editing a list of web automation tasks shown in a grid bound to one task
 * collection. The toolbar handlers add, remove, reorder, copy and paste tasks, and each ends by
 * recomputing which buttons are enabled. Copy and paste go through the system clipboard as an XML
 * string stored under a custom format name, with SelectedToXml writing it and
 * GetAutomationTasksFromXML reading it back. Selections made by code are wrapped in a flag so that
 * they are not forwarded to GridSelectionChanged subscribers.
 */
using Daltemex.Common;
using Daltemex.Data;
using Daltemex.Presentation.Controls.Dialogs;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Zones.Resources.Web.Automation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;

namespace Daltemex.Presentation.Controls
{
    /// <summary>
    /// Lets the user edit a list of web automation tasks.
    /// </summary>
    public partial class WebAutomationTasksTableDialog : Window, System.ComponentModel.INotifyPropertyChanged
  {
    /// <summary>
    /// The single task list the dialog edits. The constructor binds it to the grid, and every add,
    /// insert, remove and paste changes it directly.
    /// </summary>
    WebAutomationTaskCollection _webAutomationTasks = new WebAutomationTaskCollection();
    /// <summary>
    /// Element and clipboard-format names shared by SelectedToXml, GetAutomationTasksFromXML and
    /// the clipboard checks, so a copied payload is only recognised if all of them agree.
    /// </summary>
    string _webAutomationTaskCollectionStr = "WebAutomationTaskColection";
    string _webAutomationTasksStr = "WebAutomationTasks";
    string _webAutomationTaskStr = "WebAutomationTask";
    public WebAutomationTasksTableDialog()
    {
      // InitializeComponent must run first because it creates the grid that the following lines
      // configure.
      InitializeComponent();
      _DefaultViewItemsGrid.InternalDataGrid.CellStyle = _DefaultViewItemsGrid.Resources["StandardGridDataGridCellStyleForConverter"] as System.Windows.Style;
			// Making the window its own DataContext lets XAML bindings reach its properties and
			// the selection names raised through PropertyChanged.
			DataContext = this;
      _DefaultViewItemsGrid.Binding = _webAutomationTasks;
      // Sets the buttons for the still-empty list, so the Remove, Copy and move buttons start
      // disabled.
      UpdateButtonStates();
    }

    /// <summary>
    /// Explicit accessors combine handlers into _GridSelectionChanged, which OnGridSelectionChanged
    /// invokes only for selections not made by code.
    /// </summary>
    public event EventHandler<SelectionChangedEventArgs> GridSelectionChanged
    {
      add
      {
        _GridSelectionChanged = (EventHandler<SelectionChangedEventArgs>)Delegate.Combine(_GridSelectionChanged, value);
      }
      remove
      {
        _GridSelectionChanged = (EventHandler<SelectionChangedEventArgs>)Delegate.Remove(_GridSelectionChanged, value);
      }
    }

    /// <summary>
    /// Handlers are stored in _PropertyChanged and raised by OnPropertyChanged.
    /// </summary>
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
    {
      add
      {
        _PropertyChanged = (System.ComponentModel.PropertyChangedEventHandler)Delegate.Combine(_PropertyChanged, value);
      }
      remove
      {
        _PropertyChanged = (System.ComponentModel.PropertyChangedEventHandler)Delegate.Remove(_PropertyChanged, value);
      }
    }

    #region Properties

    public WebAutomationTaskCollection WebAutomationTasks => _webAutomationTasks;

    public IDialogManager Dialogs { get; set; }

        #endregion

		#region Methods

		/// <summary>
		/// Converts between a displayed pointer string and a ValueReference. Server must be set
		/// before ConvertBack, otherwise ConvertBack returns null.
		/// </summary>
		private class ValueReferenceConverter : System.Windows.Data.IValueConverter
    {
            public LocalBackboneServer Server { get; set; }

            /// <summary>
            /// A null value becomes an empty string, and anything else is shown through its
            /// ToString.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
        if (value == null)
          return string.Empty;

        return value.ToString();
      }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
        string pointer = value as string;
        LocalBackboneServer server = Server;

        if (string.IsNullOrEmpty(pointer) || server == null)
          return null;

        // The pointer text is split on "|" with empty parts dropped; the first two parts are
        // matched to a data server's computer and application names; fewer than two parts has no
        // match.
        string[] arr = pointer.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
        if (arr.Length < 2)
          return null;
        // Returns on the first data server whose names match. For a pointer "PC1|App|Tag" the
        // match needs computer "PC1" and application "App", ignoring case, and the whole pointer
        // string is then resolved on that connection.
        foreach (var daServerId in server.DataServers.Where(s => string.Compare(s.ComputerName, arr[0], StringComparison.OrdinalIgnoreCase) == 0 &&
                                                                 string.Compare(s.ApplicationName, arr[1], StringComparison.OrdinalIgnoreCase) == 0))
        {
          var connection = server.Connect(daServerId);

          var dataPointer = connection.ResolvePointer(pointer);
          return new ValueReference(connection, dataPointer);
        }
        return null;
      }
    }

    protected override void OnActivated(System.EventArgs e)
        {
            base.OnActivated(e);
            // Runs on every activation, not only the first time the window is shown.
            WindowHelper.RemoveMinMax(this);
        }

    public void EnsureItemIsInView(object gridItem)
    {
      // Make sure the view item is visible
      if (_DefaultViewItemsGrid != null && _DefaultViewItemsGrid.InternalDataGrid != null)
        _DefaultViewItemsGrid.InternalDataGrid.ScrollIntoView(gridItem);
    }

    public void EnsureItemIsSelected(object item)
    {
      if (_DefaultViewItemsGrid != null && _DefaultViewItemsGrid.InternalDataGrid != null)
      {
        // Sets the code-selection flag so that OnGridSelectionChanged, if reached during this
        // assignment, updates the buttons without raising GridSelectionChanged.
        BeginCodeSelection();

        _DefaultViewItemsGrid.InternalDataGrid.SelectedItem = item;

        EndCodeSelection();
      }
    }

    // ======================================
    // events
    void ActionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Clears the value of the row selected in the grid whenever its action combo changes,
      // because a value entered for one action may not fit another.
      var task = this._DefaultViewItemsGrid.InternalDataGrid.SelectedItem as WebAutomationTask;

      if (task != null)
        task.Value = string.Empty;
    }

    void AddButton_Click(object sender, RoutedEventArgs e)
    {
      WebAutomationTask newItem = new WebAutomationTask();

      // Insert position is one after the selection. With 3 rows and index 1 selected, the new task
      // goes to index 2. With the last row selected, the index is 3, which equals Count and still
      // inserts at the end. With no selection the task is appended.
      int insertIndex = -1;
      if (_DefaultViewItemsGrid.InternalDataGrid.SelectedItem != null)
      {
        insertIndex = _DefaultViewItemsGrid.InternalDataGrid.SelectedIndex + 1;
        if (insertIndex > _DefaultViewItemsGrid.InternalDataGrid.Items.Count)
          insertIndex = -1;
      }

      if (insertIndex == -1)
        _webAutomationTasks.Add(newItem);
      else
        _webAutomationTasks.Insert(insertIndex, newItem);

      EnsureItemIsInView(newItem);
      EnsureItemIsSelected(newItem);

            UpdateButtonStates();
    }

    void AddPageButton_Click(object sender, RoutedEventArgs e)
    {
      WebAutomationTask newItem = new WebAutomationTask();
      // Same placement rules as AddButton_Click, but the new task starts with the WaitForPageLoad
      // action.
      newItem.Action = WebAutomationAction.WaitForPageLoad;

      int insertIndex = -1;
      if (_DefaultViewItemsGrid.InternalDataGrid.SelectedItem != null)
      {
        insertIndex = _DefaultViewItemsGrid.InternalDataGrid.SelectedIndex + 1;
        if (insertIndex > _DefaultViewItemsGrid.InternalDataGrid.Items.Count)
          insertIndex = -1;
      }

      if (insertIndex == -1)
        _webAutomationTasks.Add(newItem);
      else
        _webAutomationTasks.Insert(insertIndex, newItem);

      EnsureItemIsInView(newItem);
      EnsureItemIsSelected(newItem);

      UpdateButtonStates();
    }

    void BeginCodeSelection()
    {
      _CodeSelection = true;
    }

    /// <summary>
    /// Any exception from clipboard access is swallowed and reported as false, so a busy clipboard
    /// only disables Paste.
    /// </summary>
    bool ClipboardHasWebAutomationTasks()
    {
      try
      {
        IDataObject data = Clipboard.GetDataObject();
        if (data != null)
        {
          return data.GetDataPresent(_webAutomationTasksStr);
                }
      }
      catch (Exception)
      {
      }

      return false;
    }

    // ======================================
    // events
        void CopyButton_Click(System.Object sender, System.Windows.RoutedEventArgs e)
    {
      if (_DefaultViewItemsGrid.SelectedItems.Count > 0)
      {
        // Create the new clipboard data
        DataObject clip = new DataObject(_webAutomationTasksStr,
                                                                   SelectedToXml(_DefaultViewItemsGrid.SelectedItems));
        // Try to copy it to the system clipboard
        const int retries = 5;
        // Tries up to five times with no pause between tries. A throw moves on to the next try,
        // and a success breaks out. If all five fail, nothing is copied and no error is shown.
        for (int i = retries; i > 0; i--)
        {
          try
          {
            if (clip != null)
            {
              // The clipboard is cleared before setting the new data object.
              Clipboard.Clear();
              Clipboard.SetDataObject(clip);
            }
          }
          catch (Exception)
          {
            // This can throw an exception if the clipboard is busy
            continue;
          }
          break;
        }

        UpdateButtonStates();
      }
    }

    /// <summary>
    /// Focuses an editable cell on the first click. In cell selection mode it selects the cell and
    /// sets the grid's SelectedIndex to -1, while in full-row mode it selects the containing row.
    /// </summary>
    void DataGridCell_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      var cell = sender as DataGridCell;
      if (cell != null && !cell.IsEditing && !cell.IsReadOnly)
      {
        if (!cell.IsFocused)
          cell.Focus();

        var dataGrid = FindVisualParent<DataGrid>(cell);
        if (dataGrid != null)
        {
          if (dataGrid.SelectionUnit != DataGridSelectionUnit.FullRow)
          {
            if (!cell.IsSelected)
              cell.IsSelected = true;
            _DefaultViewItemsGrid.SelectedIndex = -1;
          }
          else
          {
            var row = FindVisualParent<DataGridRow>(cell);
            if (row != null && !row.IsSelected)
            {
              row.IsSelected = true;
            }
          }
        }
      }

      UpdateButtonStates();
    }

    private void DelayEdit_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double?> e)
    {
      var spinEdit = sender as Daltemex.Controls.SpinEdit;
      if (spinEdit != null)
      {
        var task = spinEdit.DataContext as WebAutomationTask;
        if (e.NewValue.HasValue)
          task.DelayMilliseconds = (int)e.NewValue.Value;
      }
    }

    void EndCodeSelection()
    {
      _CodeSelection = false;
    }

    /// <summary>
    /// Starts the search at the element itself, so an element that is already a T is returned. It
    /// stops with null at the root or at the first parent that is not a UIElement.
    /// </summary>
    T FindVisualParent<T>(UIElement element) where T : UIElement
    {
      var parent = element;
      while (parent != null)
      {
        var correctlyTyped = parent as T;
        if (correctlyTyped != null)
        {
          return correctlyTyped;
        }

        parent = System.Windows.Media.VisualTreeHelper.GetParent(parent) as UIElement;
      }

      return null;
    }

    /// <summary>
    /// Expects a root element holding a collection element whose children are tasks. Child element
    /// names are not checked: any child that has attributes becomes a task, and children without
    /// attributes are skipped.
    /// </summary>
    System.Collections.Generic.List<WebAutomationTask> GetAutomationTasksFromXML(String xmlData)
    {
      var tasks = new List<WebAutomationTask>();

      if (!String.IsNullOrEmpty(xmlData))
      {
        try
        {
          XElement root = XElement.Parse(xmlData);
          if (root.HasElements)
          {
            XElement taskCollection = root.Element(_webAutomationTaskCollectionStr);
            foreach (XElement task in taskCollection.Elements())
            {
              if (task.HasAttributes)
              {
                WebAutomationTask currentTask = new WebAutomationTask();

                // Attribute names match without regard to case, and attributes other than the four
                // known ones are ignored.
                foreach (XAttribute attribute in task.Attributes())
                {
                  if (String.Compare(attribute.Name.ToString(), "Method", StringComparison.OrdinalIgnoreCase) == 0)
                  {
                    WebAutomationMethod method = new WebAutomationMethod();
                    // When TryParse fails it leaves the enum's default value, so an unknown name
                    // still yields a task rather than being rejected.
                    Enum.TryParse<WebAutomationMethod>(attribute.Value, out method);
                    currentTask.Method = method;
                  }
                  if (String.Compare(attribute.Name.ToString(), "Name", StringComparison.OrdinalIgnoreCase) == 0)
                  {
                    currentTask.Name = attribute.Value;
                  }
                  if (String.Compare(attribute.Name.ToString(), "Value", StringComparison.OrdinalIgnoreCase) == 0)
                  {
                    currentTask.Value = attribute.Value;
                  }
                  if (String.Compare(attribute.Name.ToString(), "Action", StringComparison.OrdinalIgnoreCase) == 0)
                  {
                    WebAutomationAction action = new WebAutomationAction();
                    Enum.TryParse<WebAutomationAction>(attribute.Value, out action);
                    currentTask.Action = action;
                  }
                }

                tasks.Add(currentTask);
              }
            }
          }
        }
        catch (Exception)
        {
          // Any parse error, including a missing collection element, stops parsing and returns the
          // tasks gathered up to that point.
          return tasks;
        }
      }

      return tasks;
    }

    DataGridCell GetCell(DataGridCellInfo dataGridCellInfo)
    {
      if (!dataGridCellInfo.IsValid)
        return null;

      // GetCellContent returns the content element inside the cell, and its Parent is the
      // DataGridCell. The result is null when that row has no generated container.
      var rowContainer = dataGridCellInfo.Column.GetCellContent(dataGridCellInfo.Item);
      if (rowContainer != null)
        return (DataGridCell)rowContainer.Parent;

      return null;
    }

    int GetRowIndex(DataGridCell dataGridCell)
    {
      if (dataGridCell == null)
        return -1;

      // Reads the non-public RowDataItem property of the cell through reflection and looks it up
      // in the grid's Items. The result is -1 for a null cell or an item not in the list.
      System.Reflection.PropertyInfo property = dataGridCell.GetType().GetProperty("RowDataItem", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
      return _DefaultViewItemsGrid.Items.IndexOf(property.GetValue(dataGridCell, null));
    }

    bool IsSelectionCausedByCode()
    {
      return _CodeSelection;
    }

    void ListBoxItem_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      Border border = sender as Border;
      if (border != null)
      {
        // When keyboard focus enters the templated Border, the owning ListBoxItem is selected so
        // that focus and selection stay on the same item.
        var listBoxItem = border.TemplatedParent as ListBoxItem;
        if (listBoxItem != null && listBoxItem.IsKeyboardFocusWithin)
        {
          listBoxItem.IsSelected = true;
        }
      }
    }

    void moveDownButton_Click(object sender, RoutedEventArgs e)
    {
      WebAutomationTask item = _DefaultViewItemsGrid.SelectedItem as WebAutomationTask;
      if (item != null)
      {
        // The collection does the reordering. The item stays selected and is scrolled into view,
        // and the button states are recomputed for its new position.
        WebAutomationTasks.MoveDown(item);
        EnsureItemIsInView(item);
        UpdateButtonStates();
      }
    }

    void moveUpButton_Click(object sender, RoutedEventArgs e)
    {
      WebAutomationTask item = _DefaultViewItemsGrid.SelectedItem as WebAutomationTask;
      if (item != null)
      {
        WebAutomationTasks.MoveUp(item);
        EnsureItemIsInView(item);
        UpdateButtonStates();
      }
    }

    void OKButton_Click(object sender, RoutedEventArgs e)
    {
      // Setting DialogResult to true is what ShowDialog returns to the caller.
      DialogResult = true;
      Close();
    }

    private void OnGridSelectionChanged(SelectionChangedEventArgs e)
    {
      // Subscribers hear only user-driven selection changes, but the buttons are refreshed for
      // every change.
      if (_GridSelectionChanged != null && !IsSelectionCausedByCode())
        _GridSelectionChanged(this, e);
      UpdateButtonStates();
    }

    private void OnPropertyChanged(string propertyName)
    {
      if (_PropertyChanged != null)
        _PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }

    void PasteButton_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        string strValue = string.Empty;

        // Checks for the format first, then reads it again, because the clipboard can change or
        // throw between the two calls.
        if (ClipboardHasWebAutomationTasks())
        {
          IDataObject data = Clipboard.GetDataObject();
          if (data != null && data.GetDataPresent(_webAutomationTasksStr))
          {
            var value = data.GetData(_webAutomationTasksStr);
            strValue = value.ToString();
          }
        }

        if (!string.IsNullOrEmpty(strValue))
        {
          var taskItems = GetAutomationTasksFromXML(strValue);

          for (var i = 0; i < taskItems.Count; ++i)
          {
            WebAutomationTask newItem = taskItems[i];
            // Pasted tasks are always appended at the end, not inserted after the selection as Add
            // does.
            _webAutomationTasks.Add(newItem);
          }

          if (taskItems.Count > 0)
          {
            WebAutomationTask newItem = taskItems[0];
            if (newItem != null)
              _DefaultViewItemsGrid.SelectedItem = newItem;
          }
        }
      }
      catch (Exception)
      {
      }

      // Runs even after a swallowed exception, so the buttons reflect whatever part of the paste
      // took effect.
      UpdateButtonStates();
    }

    void RemoveButton_Click(object sender, RoutedEventArgs e)
    {
      IList selectedItems = _DefaultViewItemsGrid.SelectedItems;

      // Copies the selection first, because each Remove changes SelectedItems while it is being
      // enumerated.
      var itemsToBeRemoved = new List<WebAutomationTask>();

      foreach (WebAutomationTask item in selectedItems)
      {
        itemsToBeRemoved.Add(item);
      }

      foreach (WebAutomationTask relation in itemsToBeRemoved)
      {
        _webAutomationTasks.Remove(relation);
      }
      UpdateButtonStates();
    }

    void rowHeader_Click(object sender, RoutedEventArgs e)
    {
      // Walks up the visual tree from the clicked element to its row. Focus is cleared first so
      // the row itself takes focus rather than an editing control inside it.
      System.Windows.DependencyObject dep = (System.Windows.DependencyObject)e.OriginalSource;

      while ((dep != null) && !(dep is DataGridRow))
      {
        dep = System.Windows.Media.VisualTreeHelper.GetParent(dep);
      }

      var row = dep as DataGridRow;
      if (row != null)
      {
        Keyboard.ClearFocus();
        row.Focus();
      }
    }

    /// <summary>
    /// Writes the same three-level layout that GetAutomationTasksFromXML reads: a root element, the
    /// collection element, and one element per task with Method, Name, Action and Value attributes.
    /// A null list gives an empty string, which Paste ignores.
    /// </summary>
    string SelectedToXml(IList selected)
    {
      if (selected != null)
      {
        XElement root = new XElement(_webAutomationTasksStr);
        XElement taskCollection = new XElement(_webAutomationTaskCollectionStr);
        foreach (var item in selected)
        {
          var task = item as WebAutomationTask;

          XElement taskItem =
                       new XElement(_webAutomationTaskStr,
                            new XAttribute("Method", task.Method.ToString()),
                            new XAttribute("Name", task.Name),
                            new XAttribute("Action", task.Action.ToString()),
                            new XAttribute("Value", task.Value));
          taskCollection.Add(taskItem);
        }

        root.Add(taskCollection);

        return root.ToString();
      }

      return string.Empty;
    }

    void UpdateButtonStates()
    {
      removeButton.IsEnabled = _DefaultViewItemsGrid.SelectedItems != null && _DefaultViewItemsGrid.SelectedItems.Count > 0;
      CopyButton.IsEnabled = _DefaultViewItemsGrid.SelectedItems != null && _DefaultViewItemsGrid.SelectedItems.Count > 0;
      // Move Down needs exactly one selected row that is not the last one. With 3 rows and index 2
      // selected, it is disabled.
      moveDownButton.IsEnabled = _DefaultViewItemsGrid.SelectedItems != null && _DefaultViewItemsGrid.SelectedItems.Count == 1 && _DefaultViewItemsGrid.Items.Count > 1 && _DefaultViewItemsGrid.SelectedIndex < _DefaultViewItemsGrid.Items.Count - 1;
      moveUpButton.IsEnabled = _DefaultViewItemsGrid.SelectedItems != null && _DefaultViewItemsGrid.SelectedItems.Count == 1 && _DefaultViewItemsGrid.Items.Count > 1 && _DefaultViewItemsGrid.SelectedIndex != 0;
      // Reflects the clipboard only at the moments this method runs, so data copied elsewhere
      // enables Paste only after the next call.
      PasteButton.IsEnabled = ClipboardHasWebAutomationTasks();
      // On an empty grid Add is disabled while Add Page stays enabled. Both are disabled when more
      // than one row is selected.
      addButton.IsEnabled = _DefaultViewItemsGrid.Items.Count != 0 && (_DefaultViewItemsGrid.SelectedItem == null || (_DefaultViewItemsGrid.SelectedItem != null && _DefaultViewItemsGrid.SelectedItems.Count == 1));
      addPageButton.IsEnabled = _DefaultViewItemsGrid.SelectedItem == null || (_DefaultViewItemsGrid.SelectedItem != null && _DefaultViewItemsGrid.SelectedItems.Count == 1);
    }

    void _DefaultViewItemsGrid_GridSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // After notifying subscribers, raises change notifications for six selection-related names
      // so that bindings on them refresh.
      OnGridSelectionChanged(e);

      OnPropertyChanged("SelectedItems");
      OnPropertyChanged("SelectedItem");
      OnPropertyChanged("LastSelectedItem");
      OnPropertyChanged("SelectedIndex");
      OnPropertyChanged("IsMultiSelected");
      OnPropertyChanged("IsMultiSelectionContiguous");
    }

    private void _DefaultViewItemsGrid_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
      switch (e.Key)
      {
        case Key.Tab:
          // Makes the selected row container non-focusable so that Tab does not stop on the row
          // itself.
          var row = (DataGridRow)_DefaultViewItemsGrid.InternalDataGrid.ItemContainerGenerator.ContainerFromItem(_DefaultViewItemsGrid.SelectedItem);
          if (row != null)
            row.Focusable = false;
          break;

        case Key.Return:
          var cell = GetCell(_DefaultViewItemsGrid.CurrentCell);
          if (cell == null)
            return;

          // Enter on the last column of the last row appends a blank task and selects it.
          var rowIndex = GetRowIndex(cell);
          var colIndex = cell.Column.DisplayIndex;

          if (rowIndex == _DefaultViewItemsGrid.Items.Count - 1 && colIndex == _DefaultViewItemsGrid.Columns.Count - 1)
          {
            var newItem = new WebAutomationTask();
            _webAutomationTasks.Add(newItem);
            EnsureItemIsSelected(newItem);
            this._DefaultViewItemsGrid.InternalDataGrid.ScrollIntoView(this._DefaultViewItemsGrid.InternalDataGrid.SelectedItem);
          }
          // Enter is marked handled whenever a cell was found, which stops the grid's own Enter
          // handling. If no cell is found, the key is left unhandled.
          e.Handled = true;
          break;
      }
    }

    private void _DefaultViewItemsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (_DefaultViewItemsGrid.SelectedIndex != -1)
      {
        var selectedContainer = _DefaultViewItemsGrid.InternalDataGrid.ItemContainerGenerator.ContainerFromIndex(_DefaultViewItemsGrid.SelectedIndex) as ListBoxItem;
        if (selectedContainer != null)
        {
          // Moves focus into the selected container when focus is outside it or sits on the
          // container itself, so that an inner element receives the keyboard.
          if (!selectedContainer.IsKeyboardFocusWithin || selectedContainer.IsKeyboardFocused)
          {
            selectedContainer.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
          }
        }
      }

      UpdateButtonStates();
    }

		#endregion

		#region Private Members

		EventHandler<SelectionChangedEventArgs> _GridSelectionChanged;
    System.ComponentModel.PropertyChangedEventHandler _PropertyChanged;
    /// <summary>
    /// True only between BeginCodeSelection and EndCodeSelection, and read by
    /// IsSelectionCausedByCode.
    /// </summary>
    bool _CodeSelection = false;

		#endregion
	}
}
