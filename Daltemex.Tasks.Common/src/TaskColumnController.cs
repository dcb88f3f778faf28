using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml.Linq;
using Daltemex.Controls;
using Daltemex.Controls.StandardGrid;
using Daltemex.Data;
using Daltemex.Script.Dialogs;

namespace Daltemex.Tasks.Common
{
    /// <summary>
    /// The task column controller controls the properties displayed on the task view.
    /// </summary>
    public sealed class TaskColumnController : ITaskColumnController
    {
        #region Fields and Properties

        private readonly TaskGroupModeImageConverter _activeConverter;
        private readonly LocalBackboneServer _localServer;
        private readonly List<TaskColumnsEnum> _propertyColumns;
        private readonly TaskRunModeToImageConverter _runModeImageConverter;
        private readonly RunModeToResourceStringConverter _runModeResourceStringConverter;
        private readonly TaskColumnValueConverter _taskColumnValueConverter;
        private string _columnControllerName;
        private Dictionary<string, ListSortDirection?> _sortDescriptions;
        private Style _toolTipStyle;

        /// <summary>
        /// Gets the collection of enabled property columns that are enabled in the grid.
        /// </summary>
        public TaskColumnsEnum[] EnabledPropertyColumns
        {
            get { return _propertyColumns.ToArray(); }
        }

        /// <summary>
        /// Gets the standard grid control that has all of its columns controlled by the ColumnController.
        /// </summary>
        public StandardGridControl TaskGrid { get; private set; }

        #endregion

        #region Constructors and Initializers

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskColumnController"/> class.
        /// </summary>
        /// <param name="tableName">The name of the table to get the properties for.</param>
        /// <param name="gridControl">The grid control to place the elements in.</param>
        /// <param name="localServer">The local server to get the metadata from.</param>
        public TaskColumnController(string tableName, StandardGridControl gridControl, LocalBackboneServer localServer)
        {
            _localServer = localServer;
            TaskGrid = gridControl;

            _propertyColumns = new List<TaskColumnsEnum>();

            _activeConverter = new TaskGroupModeImageConverter();
            _taskColumnValueConverter = new TaskColumnValueConverter();
            _runModeImageConverter = new TaskRunModeToImageConverter();
            _runModeResourceStringConverter = new RunModeToResourceStringConverter();

            LoadToolTipStyleResource();

            // Any header change (reorder, resize, visibility) is written to storage at once
            // through SaveTaskViewLayout.
            gridControl.GridColumHeadersModified += TaskView_GridColumHeadersModified;
            // Both handlers run on every sort click, in this order. The save therefore captures
            // the directions from before _playersTasks_GridSortClick flips them.
            gridControl.GridSorting += TaskView_GridSortClick;
            gridControl.GridSorting += _playersTasks_GridSortClick;

            // The store key is "<calling assembly simple name>.<tableName>", for example
            // "Tasks.Main". GetCallingAssembly depends on who calls this constructor, so
            // constructing it from a different assembly reads and writes a different saved layout.
            string[] nameFrags = Assembly.GetCallingAssembly().FullName.Split(',');

            _columnControllerName = string.Format("{0}.{1}", nameFrags[0], tableName);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets value indicating whether the column with the specified metadata name
        /// is enabled on the state.
        /// </summary>
        /// <param name="column">The column to check.</param>
        /// <returns>
        /// True if the column is currently being displayed, false otherwise.
        /// </returns>
        public bool ColumnIsEnabled(TaskColumnsEnum column)
        {
            var colFind = FindColumn(column);

            return colFind != null && colFind.Visibility == Visibility.Visible;
        }

        /// <summary>
        /// Disables all of the metadata columns that are being displayed
        /// in the state.
        /// </summary>
        public void DisableAllColumns()
        {
            // disable the columns in the column collection that are controlled by this controller
            var removeCollection = new List<DataGridColumn>();
            // Every column is collapsed. Columns whose header is not a TaskColumnsEnum are also
            // removed from the grid, while enum columns stay in place hidden so that EnableColumn
            // can show them again.
            foreach (DataGridColumn col in TaskGrid.Columns)
            {
                if (!(col.Header is TaskColumnsEnum))
                {
                    removeCollection.Add(col);
                }

                // disable them all
                col.Visibility = Visibility.Collapsed;
            }

            // Removal happens in a second pass, because changing TaskGrid.Columns while the
            // foreach enumerates it would throw.
            foreach (var removeCol in removeCollection)
            {
                TaskGrid.Columns.Remove(removeCol);
            }

            _propertyColumns.Clear();
        }

        /// <summary>
        /// Disables the metadata column with the specified metadata name.
        /// </summary>
        /// <param name="column">The column to disable.</param>
        public void DisableColumn(TaskColumnsEnum column)
        {
            var colFind = FindColumn(column);

            if (colFind != null)
            {
                colFind.Visibility = Visibility.Collapsed;

                // Only a column that exists in the grid is removed from the enabled list. Asking
                // for an unknown column does nothing.
                _propertyColumns.Remove(column);
            }
        }

        /// <summary>
        /// Enabled the metadata column with the specified metadata name.
        /// </summary>
        /// <param name="column">The column to enable.</param>
        public void EnableColumn(TaskColumnsEnum column)
        {
            var colFind = FindColumn(column);

            if (colFind != null)
            {
                colFind.Visibility = Visibility.Visible;

                // Guards against duplicates in the enabled list when an existing hidden column is
                // shown again.
                if (!_propertyColumns.Contains(column))
                {
                    _propertyColumns.Add(column);
                }

                return;
            }

            // create a new column
            colFind = this.CreateColumn(column);

            TaskGrid.Columns.Add(colFind);

            // add to list of grid columns
            _propertyColumns.Add(column);
        }

        /// <summary>
        /// Loads the task view from storage.
        /// </summary>
        public void LoadTaskViewFromStorage()
        {
            // Created case-insensitive so keys written by different handlers with differing case
            // refer to the same column.
            if (_sortDescriptions == null)
            {
                _sortDescriptions = new Dictionary<string, ListSortDirection?>(StringComparer.OrdinalIgnoreCase);
            }

            // Two try blocks: the outer one covers the settings read, the inner one covers parsing
            // and applying the XML. Any failure leaves the default columns as they were.
            try
            {
                var xmlText = this.LoadTaskCollectionValue(_columnControllerName);

                if (!string.IsNullOrEmpty(xmlText))
                {
                    try
                    {
                        XElement root = XElement.Parse(xmlText);

                        ReadXmlTaskView(root);

                        // Must run after ReadXmlTaskView, since it reads the SortDirection values
                        // that the load just restored.
                        DoManualGridSort();
                    }
                    catch (Exception)
                    {
                        //Exceptions such as xml parse errors should not interrupt the program
                    }
                }
            }
            catch (Exception)
            {
                //Exceptions such as xml parse errors should not interrupt the program
            }
        }

        /// <summary>
        /// Sets the column index.
        /// </summary>
        /// <param name="columnId">The column to adjust the index on.</param>
        /// <param name="index">The new index.</param>
        public void SetColumnIndex(object columnId, int index)
        {
            // Returns null for any id that is not a TaskColumnsEnum or has no column, and the next
            // line then throws NullReferenceException. During a load, that exception is swallowed
            // by the catch blocks in LoadTaskViewFromStorage.
            DataGridColumn colFind = FindColumn(columnId);

            colFind.DisplayIndex = index;
        }

        /// <summary>
        /// Sets the width of the column.
        /// </summary>
        /// <param name="columnId">The column to resize.</param>
        /// <param name="length">The length to resize it to.</param>
        public void SetColumnWidth(object columnId, DataGridLength length)
        {
            // Same null rule as SetColumnIndex: an unknown id throws here.
            DataGridColumn colFind = this.FindColumn(columnId);
            colFind.Width = length;
        }

        /// <summary>
        /// Sets the sort direction for the column.
        /// </summary>
        /// <param name="columnId">The column to store the sorting with.</param>
        /// <param name="sort">The direction of the sort.</param>
        public void SetSortDirection(object columnId, ListSortDirection? sort)
        {
            DataGridColumn colFind = this.FindColumn(columnId);
            colFind.SortDirection = sort;

            // Only a string id is recorded in _sortDescriptions. The loader passes TaskColumnsEnum
            // values, so restored directions reach only the header until DoManualGridSort copies
            // them into the dictionary.
            string colName = columnId as string;

            if (!string.IsNullOrEmpty(colName))
            {
                // Needs _sortDescriptions to exist. LoadTaskViewFromStorage creates it before
                // reading, but a direct call made before any load or sort click has no dictionary
                // to write to.
                _sortDescriptions[colName] = colFind.SortDirection;
            }
        }

        /// <summary>
        /// Sets up all of the default columns for the state.
        /// </summary>
        /// <param name="showSelected">check property columns to be displayed in ExeTask</param>
        public void SetupDefaultProperties(bool showSelected)
        {
            TaskColumnsEnum[] columns = new[]
                                        {
                                            TaskColumnsEnum.Selected,
                                            TaskColumnsEnum.ActiveState,
                                            TaskColumnsEnum.TaskCurrentStatus,
                                            TaskColumnsEnum.RunMode,
                                            TaskColumnsEnum.TaskName,
                                            TaskColumnsEnum.TaskPath,
                                            TaskColumnsEnum.ScriptName,
                                            TaskColumnsEnum.Interval,
                                            TaskColumnsEnum.AllDay,
                                            TaskColumnsEnum.StartTime,
                                            TaskColumnsEnum.EndTime,
                                            TaskColumnsEnum.Days
                                        };

            foreach (var column in columns)
            {
                var excludeSelected = false;
                var isSelected = (column == TaskColumnsEnum.Selected);

                // Selected is the only column that showSelected can leave out. The other columns
                // are always added, in the order of the array.
                if (!showSelected && isSelected)
                {
                    excludeSelected = true;
                }

                if (excludeSelected == false)
                {
                    // Columns are added without checking for existing ones, so a second call adds
                    // duplicate columns and duplicate entries in the enabled list.
                    var sColumn = this.CreateColumn(column);
                    this.TaskGrid.Columns.Add(sColumn);
                    _propertyColumns.Add(column);
                }
            }
        }

        /// <summary>
        /// Gets an XML string of all the columns on the state.
        /// </summary>
        /// <returns>The XML string.</returns>
        public string ViewXmlString()
        {
            var xmlRoot = new XElement("MoxieTaskView");

            xmlRoot.Add(new XAttribute("Version", Assembly.GetExecutingAssembly().GetName().Version.ToString()));

            // add the visible task columns to the output
            var propColumnNode = new XElement("Columns");

            // Columns are copied and then sorted with SortDataGridColumnClass. columnIndex is the
            // position among visible enum columns after that sort, not the grid's own
            // DisplayIndex. For example, if a hidden column sits between two shown ones, the shown
            // ones are saved as 0 and 1.
            var listOfGridColumns = new SortableObservableCollection<DataGridColumn>(this.TaskGrid.Columns);
            IComparer<DataGridColumn> sortObjectSortCol = new SortDataGridColumnClass<DataGridColumn>();

            listOfGridColumns.Sort(sortObjectSortCol);
            int columnIndex = 0;

            foreach (DataGridColumn thumbColumn in listOfGridColumns)
            {
                if (thumbColumn.Visibility == Visibility.Visible && (thumbColumn.Header is TaskColumnsEnum))
                {
                    var column = (TaskColumnsEnum)thumbColumn.Header;
                    var columnNode = new XElement(
                        "column",
                        new XAttribute("name", (int)column),
                        new XAttribute("columnIndex", columnIndex),
                        new XAttribute("sort", thumbColumn.SortDirection.ToString()),
                        new XAttribute("width", this.GetColumnWidth(thumbColumn.Width)));

                    propColumnNode.Add(columnNode);
                    columnIndex++;
                }
            }

            xmlRoot.Add(propColumnNode);

            return xmlRoot.ToString();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates a new column with the specified header.
        /// </summary>
        /// <param name="column"></param>
        /// <returns>
        /// A newly created column.
        /// </returns>
        private DataGridColumn CreateColumn(TaskColumnsEnum column)
        {
            var newColumn = new DataGridTemplateColumn
            {
                CellTemplate = GetColumnCellTemplate(column),
                CanUserResize = true,
                CanUserSort = true,
                CanUserReorder = true,
                SortMemberPath = column.ToString(),
                Width = GetWidthOfColumn(column),
                Header = column,
                HeaderTemplate = GetColumnHeaderTemplate()
            };

            return newColumn;
        }

        /// <summary>
        /// This method is used to show the sorting direction of the column in the column header as
        /// well as sorting the view.
        /// </summary>
        private void DoManualGridSort()
        {
            var listOfGridColumns = new SortableObservableCollection<DataGridColumn>(this.TaskGrid.Columns);
            var sortColName = "";

            DataGridColumn columnFound = null;

            // Only the first visible column with a direction, in collection order rather than
            // display order, is restored as a sort. Any other saved directions stay on their
            // headers but are not added to the comparer here.
            foreach (DataGridColumn gridColumn in listOfGridColumns)
            {
                if (gridColumn.Visibility == Visibility.Visible && gridColumn.SortDirection != null)
                {
                    sortColName = gridColumn.SortMemberPath;
                    columnFound = gridColumn;

                    break;
                }
            }

            if (columnFound == null)
            {
                return;
            }

            if (_sortDescriptions == null)
            {
                _sortDescriptions = new Dictionary<string, ListSortDirection?>(StringComparer.OrdinalIgnoreCase);
            }

            // if shift key is not down then clear the stored sorting
            if (!Keyboard.Modifiers.HasFlag(ModifierKeys.Shift) && _sortDescriptions != null &&
                _sortDescriptions.Count > 0)
            {
                _sortDescriptions.Clear();
            }

            // A column restored from storage keeps its saved direction. Only a column with no
            // direction yet is forced to Ascending. The null case cannot be reached from the loop
            // above, which picks only non-null directions.
            switch (columnFound.SortDirection)
            {
                case null:
                    {
                        // no sorting yet - sort ascending
                        _sortDescriptions[sortColName] = ListSortDirection.Ascending;
                        columnFound.SortDirection = ListSortDirection.Ascending;

                        break;
                    }
                case ListSortDirection.Ascending:
                    {
                        // already ascending - keep ascending
                        _sortDescriptions[sortColName] = ListSortDirection.Ascending;
                        break;
                    }
                default:
                    {
                        // already descending - keep descending
                        _sortDescriptions[sortColName] = ListSortDirection.Descending;
                        break;
                    }
            }

            columnFound.SortDirection = _sortDescriptions[sortColName];

            // With no bound view there is nothing to sort yet. The header arrow set above still
            // shows.
            if (this.TaskGrid.View == null)
            {
                return;
            }

            try
            {
                this.TaskGrid.View.CustomSort = new TaskComparer(_sortDescriptions);
            }
            catch (NullReferenceException)
            {
                // ignore sorting failures
            }
        }

        /// <summary>
        /// Enables the data grid column from load.
        /// </summary>
        /// <param name="columnId">The column to enable.</param>
        private void EnableDataGridColumnFromLoad(object columnId)
        {
            if (columnId is TaskColumnsEnum && !ColumnIsEnabled((TaskColumnsEnum)columnId))
            {
                EnableColumn((TaskColumnsEnum)columnId);
            }
        }

        /// <summary>
        /// Finds the specified formatted header text.
        /// </summary>
        /// <param name="metadataFieldName">Name of the metadata field.</param>
        /// <returns>
        /// The column with the specified header text.
        /// </returns>
        private DataGridColumn FindColumn(LocalizedItem metadataFieldName)
        {
            // Matches LocalizedItem headers by comparing Name as strings. Columns with a
            // TaskColumnsEnum header are never matched by this overload.
            return (from c in this.TaskGrid.Columns.Select(c => new { c, field = c.Header as LocalizedItem })
                    where c.field != null && c.field.Name.ToString() == metadataFieldName.Name.ToString()
                    select c.c).FirstOrDefault();
        }

        /// <summary>
        /// Finds the column with the specified metadata name.
        /// </summary>
        /// <param name="column">The column to look for.</param>
        /// <returns>
        /// The column with the specified metadata name.
        /// </returns>
        private DataGridColumn FindColumn(TaskColumnsEnum column)
        {
            return (from DataGridColumn c in this.TaskGrid.Columns where (c.Header is TaskColumnsEnum) && (TaskColumnsEnum)c.Header == column select c).FirstOrDefault();
        }

        /// <summary>
        /// Finds the column with the specified identifier.
        /// </summary>
        /// <param name="columnId">The column identifier.</param>
        /// <returns>
        /// The matching column or null.
        /// </returns>
        private DataGridColumn FindColumn(object columnId)
        {
            // Any id that is not a TaskColumnsEnum (for example a string) gives null, and callers
            // that dereference the result throw.
            DataGridColumn result = null;

            if (columnId is TaskColumnsEnum)
            {
                result = FindColumn((TaskColumnsEnum)columnId);
            }

            return result;
        }

        /// <summary>
        /// Gets the Active Column Image Cell Template.
        /// </summary>
        /// <param name="column"></param>
        /// <returns>
        /// The Active Column Image Cell Template.
        /// </returns>
        private DataTemplate GetActiveColumnImageCellTemplate(TaskColumnsEnum column)
        {
            var template = new DataTemplate();
            var grid = new FrameworkElementFactory(typeof(Image));

            grid.SetValue(FrameworkElement.MarginProperty, new Thickness(2, 2, 2, 2));

            var imageBinding = new Binding
            {
                Path = new PropertyPath(column.ToString()),
                Converter = _activeConverter,
                ConverterParameter = column.ToString(),
                Mode = BindingMode.OneWay
            };

            grid.SetBinding(Image.SourceProperty, imageBinding);

            template.VisualTree = grid;
            return template;
        }

        /// <summary>
        /// Gets the column by name. For TaskColumnsEnum types the int value is saved in column name and the return value is the column enum value.
        /// </summary>
        /// <param name="colName">Name of the col.</param>
        /// <returns>
        /// The pass name.
        /// </returns>
        private object GetColumn(string colName)
        {
            var colInt = 0;

            // The integer is cast to the enum without a range check. An unknown number gives an
            // enum value with no matching column, and a non-number gives null.
            if (Int32.TryParse(colName, out colInt))
            {
                return (TaskColumnsEnum)colInt;
            }

            return null;
        }

        /// <summary>
        /// Gets the column cell binding.
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        private BindingBase GetColumnCellBinding(TaskColumnsEnum column)
        {
            return new MultiBinding
            {
                Converter = _taskColumnValueConverter,
                ConverterParameter = column.ToString(),
                Bindings =
                                  {
                                      new Binding
                                      {
                                          // The first binding passes the whole row item, so the
                                          // converter can format this column using other
                                          // properties of the row. The second binding makes the
                                          // cell refresh when this column's own property changes.
                                          Path = new PropertyPath("."),
                                          Mode = BindingMode.OneWay
                                      },
                                      new Binding
                                      {
                                          Path = new PropertyPath(column.ToString()),
                                          Mode = BindingMode.OneWay
                                      }
                                  }
            };
        }

        /// <summary>
        /// Gets the column cell template.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns>
        /// The DataTemplate that is used to display any column content.
        /// </returns>
        private DataTemplate GetColumnCellTemplate(TaskColumnsEnum column)
        {
            if (column == TaskColumnsEnum.ActiveState)
            {
                return GetActiveColumnImageCellTemplate(column);
            }

            if (column == TaskColumnsEnum.RunMode)
            {
                return GetColumnImageWithTextCellTemplate(column);
            }

            if (column == TaskColumnsEnum.Selected)
            {
                return GetColumnCheckboxCellTemplate(column);
            }

            var template = new DataTemplate();
            var textBlock = new FrameworkElementFactory(typeof(TextBlock));
            textBlock.SetValue(FrameworkElement.MarginProperty, new Thickness(6, 0, 6, 0));
            textBlock.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
            textBlock.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);

            if (_toolTipStyle != null)
            {
                textBlock.SetValue(FrameworkElement.StyleProperty, _toolTipStyle);
            }

            var valueBinding = this.GetColumnCellBinding(column);

            textBlock.SetBinding(TextBlock.TextProperty, valueBinding);

            template.VisualTree = textBlock;

            return template;
        }

        /// <summary>
        /// Gets the column checkbox cell template.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns>
        /// The DataTemplate that is used to display any column content.
        /// </returns>
        private DataTemplate GetColumnCheckboxCellTemplate(TaskColumnsEnum column)
        {
            var template = new DataTemplate();

            // The element is a CheckBox, not a StackPanel, so the Orientation and Grid.Column
            // values set next have no visible effect on it.
            var stackPanel = new FrameworkElementFactory(typeof(CheckBox));
            stackPanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            stackPanel.SetValue(Grid.ColumnProperty, 1);
            stackPanel.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            stackPanel.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);

            // A two-way binding with PropertyChanged writes the row's Selected property on every
            // click, not only when focus is lost.
            stackPanel.SetBinding(
                ToggleButton.IsCheckedProperty,
                new Binding
            {
                Path = new PropertyPath("Selected"),
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Mode = BindingMode.TwoWay
                });

            template.VisualTree = stackPanel;

            return template;
        }

        /// <summary>
        /// Gets the column header template.
        /// </summary>
        /// <returns>
        /// The DataTemplate that is used to display the column header content.
        /// </returns>
        private DataTemplate GetColumnHeaderTemplate()
        {
            var template = new DataTemplate();
            var textBlock = new FrameworkElementFactory(typeof(TextBlock));

            textBlock.SetValue(FrameworkElement.MarginProperty, new Thickness(6, 0, 6, 0));
            textBlock.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
            textBlock.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);

            // The binding has no path, so it binds to the header itself, a TaskColumnsEnum that
            // the converter turns into the localized caption.
            var valueBinding = new Binding()
            {
                Mode = BindingMode.OneWay,
                Converter = new LocalizedTaskColumnEnumConverter(typeof(TaskColumnsEnum))
            };

            textBlock.SetBinding(TextBlock.TextProperty, valueBinding);

            if (_toolTipStyle != null)
            {
                textBlock.SetValue(FrameworkElement.StyleProperty, _toolTipStyle);
            }

            template.VisualTree = textBlock;
            return template;
        }

        /// <summary>
        /// Gets the Task Column Image With Text Cell Template. The text is passed through the  RunModeToResourceStringConverter.
        /// </summary>
        /// <param name="column"></param>
        /// <returns>
        /// The Active Column Image Cell Template.
        /// </returns>
        private DataTemplate GetColumnImageWithTextCellTemplate(TaskColumnsEnum column)
        {
            var template = new DataTemplate();
            var stackPanel = new FrameworkElementFactory(typeof(StackPanel));
            stackPanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);

            var grid = new FrameworkElementFactory(typeof(Image));

            // Width, Height and Margin for Image only - textBlock have own 
            grid.SetValue(FrameworkElement.WidthProperty, 16.0);
            grid.SetValue(FrameworkElement.HeightProperty, 16.0);
            grid.SetValue(FrameworkElement.MarginProperty, new Thickness(4, 0, 0, 0));

            var imageBinding = new Binding
            {
                Path = new PropertyPath(column.ToString()),
                Converter = _runModeImageConverter,
                ConverterParameter = column.ToString(),
                Mode = BindingMode.OneWay
            };

            grid.SetBinding(Image.SourceProperty, imageBinding);
            stackPanel.AppendChild(grid);

            var textBlock = new FrameworkElementFactory(typeof(TextBlock));
            textBlock.SetValue(FrameworkElement.MarginProperty, new Thickness(6, 0, 6, 0));
            textBlock.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
            textBlock.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);

            if (_toolTipStyle != null)
            {
                textBlock.SetValue(FrameworkElement.StyleProperty, _toolTipStyle);
            }

            var valueBinding = new Binding
            {
                Path = new PropertyPath(column.ToString()),
                Converter = _runModeResourceStringConverter,
                ConverterParameter = column.ToString(),
                Mode = BindingMode.OneWay
            };

            textBlock.SetBinding(TextBlock.TextProperty, valueBinding);
            stackPanel.AppendChild(textBlock);

            template.VisualTree = stackPanel;

            return template;
        }

        /// <summary>
        /// Gets the length of the column width from a string value.
        /// </summary>
        /// <param name="value">The width identifier value.</param>
        /// <returns>The data grid length to use for width.</returns>
        private DataGridLength GetColumnWidth(string value)
        {
            if (string.Compare(value, "Auto", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return DataGridLength.Auto;
            }

            if (string.Compare(value, "SizeToHeader", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return DataGridLength.SizeToHeader;
            }

            if (string.Compare(value, "SizeToCells", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return DataGridLength.SizeToCells;
            }

            // The initial 100 is always overwritten by TryParse. Parsing uses the current culture,
            // while GetColumnWidth(DataGridLength) writes with the invariant culture, so for
            // example "120.5" can be misread under a culture that uses a comma separator. Text
            // that does not parse falls back to SizeToCells.
            var sizeToCells = 100D;

            if (double.TryParse(value, out sizeToCells))
            {
                return new DataGridLength(sizeToCells);
            }

            return DataGridLength.SizeToCells;
        }

        /// <summary>
        /// Gets the column width identifier value.
        /// </summary>
        /// <param name="dataGridLength">The DataGridLength width.</param>
        /// <returns>The column width identifier string.</returns>
        private string GetColumnWidth(DataGridLength dataGridLength)
        {
            if (dataGridLength.IsAuto)
            {
                return "Auto";
            }

            if (dataGridLength.IsSizeToHeader)
            {
                return "SizeToHeader";
            }

            if (dataGridLength.IsSizeToCells)
            {
                return "SizeToCells";
            }

            // A numeric width is written with the invariant culture, for example 180 becomes "180"
            // and 120.5 becomes "120.5". Star widths have no case of their own and are saved as
            // the bare number.
            return dataGridLength.Value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets the list sort direction by name.
        /// </summary>
        /// <param name="value">The sort direction name.</param>
        /// <returns>The sort direction or null.</returns>
        private ListSortDirection? GetListSortDirection(string value)
        {
            if (string.Compare(value, "Ascending", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ListSortDirection.Ascending;
            }

            if (string.Compare(value, "Descending", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ListSortDirection.Descending;
            }

            return null;
        }

        /// <summary>
        /// Gets the width of the column.
        /// </summary>
        /// <param name="column"></param>
        /// <returns>The width of the column.</returns>
        private DataGridLength GetWidthOfColumn(TaskColumnsEnum column)
        {
            double columnWidth;

            switch (column)
            {
                case TaskColumnsEnum.TaskName:
                    columnWidth = 180;
                    break;
                case TaskColumnsEnum.TaskPath:
                    columnWidth = 350;
                    break;
                case TaskColumnsEnum.RunMode:
                    columnWidth = 125;
                    break;
                case TaskColumnsEnum.TaskCurrentStatus:
                    columnWidth = 225;
                    break;

                // Columns with no case of their own get the 75 default from below. The Auto group
                // sizes itself to its content instead of a fixed width.
                case TaskColumnsEnum.Interval:
                case TaskColumnsEnum.AllDay:
                    columnWidth = 74;
                    break;

                case TaskColumnsEnum.ActiveState:
                case TaskColumnsEnum.ScriptName:
                case TaskColumnsEnum.StartTime:
                case TaskColumnsEnum.EndTime:
                case TaskColumnsEnum.Days:
                    return DataGridLength.Auto;

                default:
                    columnWidth = 75;
                    break;
            }

            return new DataGridLength(columnWidth);
        }

        /// <summary>
        /// Loads the stored task view columns value using the local server.
        /// </summary>
        /// <param name="moduleName"></param>
        /// <returns>The stored XML text, or an empty string if none is stored.</returns>
        private string LoadTaskCollectionValue(string moduleName)
        {
            if (_localServer != null)
            {
                var settingName = string.Format("{0}.TaskViewColumns", moduleName);
                var dataItem = _localServer.Private.FindItem(settingName);

                if (dataItem != null)
                {
                    // A stored value that is not a string comes back as null, and the caller
                    // treats that the same as empty.
                    return dataItem.Value as string;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Loads the tool tip style resource.
        /// </summary>
        private void LoadToolTipStyleResource()
        {
            var dictionary = new ResourceDictionary();
            // The dictionary loads when Source is set, here outside the try, so a missing resource
            // throws from the constructor. Only a failure while building the style is caught. With
            // a null style, cells simply get no tooltip behaviour.
            dictionary.Source = new Uri("/Daltemex.Controls;component/StandardGrid/TextBlockServiceDictionary.xaml", UriKind.RelativeOrAbsolute);
            try
            {
                _toolTipStyle = new Style(typeof(TextBlock), dictionary["TextBlockService"] as Style);
            }
            catch (Exception)
            {
                _toolTipStyle = null;
            }
        }

        /// <summary>
        /// Reads the root node of the responds.
        /// </summary>
        /// <param name="root">The root node.</param>
        private void ReadXmlTaskView(XElement root)
        {
            // XName compared to a string is exact and case-sensitive, so a root with any other
            // name is ignored without error.
            if (root.Name == "MoxieTaskView")
            {
                ReadXmlTaskViewValues(root);
            }
        }

        /// <summary>
        /// Parses the exe task grid strings value.
        /// </summary>
        /// <param name="xmlNode">The XML node.</param>
        private void ReadXmlTaskViewValues(XElement xmlNode)
        {
            try
            {
                var loadedColumnNames = new List<string>();

                foreach (var node in xmlNode.Elements())
                {
                    if (string.Compare(node.Name.ToString(), "columns", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // BeginInit is paired with the EndInit in finally, but only the first
                        // "columns" element calls BeginInit, while EndInit runs once even when no
                        // "columns" element was found.
                        TaskGrid.BeginInit();

                        foreach (var columnNode in node.Elements().Where(x => string.Compare(x.Name.ToString(), "column", StringComparison.OrdinalIgnoreCase) == 0))
                        {
                            var colName = columnNode.Attribute("name");
                            if (colName != null)
                            {
                                // A name that is not a number makes column null, and
                                // column.ToString() below throws NullReferenceException. That
                                // aborts the load, which the caller swallows.
                                var column = GetColumn(colName.Value);

                                // If a column appears more than once, only its first entry is
                                // applied.
                                if (!loadedColumnNames.Contains(column.ToString()))
                                {
                                    loadedColumnNames.Add(column.ToString());
                                    // The column must exist and be visible before its index, sort
                                    // and width are applied, because those setters look it up and
                                    // throw if it is missing.
                                    EnableDataGridColumnFromLoad(column);

                                    var columnIndex = columnNode.Attributes().FirstOrDefault(x => string.Compare(x.Name.ToString(), "columnIndex", StringComparison.OrdinalIgnoreCase) == 0);

                                    if (columnIndex != null)
                                    {
                                        var index = 0;

                                        if (Int32.TryParse(columnIndex.Value, out index))
                                        {
                                            SetColumnIndex(column, index);
                                        }
                                    }

                                    var sort = columnNode.Attributes().FirstOrDefault(x => string.Compare(x.Name.ToString(), "sort", StringComparison.OrdinalIgnoreCase) == 0);

                                    if (sort != null && !String.IsNullOrEmpty(sort.Value))
                                    {
                                        var sortDirection = this.GetListSortDirection(sort.Value);
                                        SetSortDirection(column, sortDirection);
                                    }

                                    var width = columnNode.Attributes().FirstOrDefault(x => string.Compare(x.Name.ToString(), "width", StringComparison.OrdinalIgnoreCase) == 0);

                                    if (width != null && !String.IsNullOrEmpty(width.Value))
                                    {
                                        var length = this.GetColumnWidth(width.Value);
                                        SetColumnWidth(column, length);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                TaskGrid.EndInit();
            }
        }        

        /// <summary>
        /// Saves the Task View Layout using the local server.
        /// </summary>
        /// <param name="moduleName">Name of the module.</param>
        private void SaveTaskViewLayout(string moduleName)
        {
            if (_localServer != null)
            {
                // The ViewSplitter entry also stores the column XML, so ViewXmlString is built
                // twice on every save.
                SaveTaskViewSplitterToStorage(moduleName);

                var settingName = string.Format("{0}.TaskViewColumns", moduleName);
                var dataItem = _localServer.Private.FindItem(settingName);

                if (dataItem == null)
                {
                    dataItem = new BackboneDataItem(settingName, ViewXmlString(), BackboneDataType.StringDataType);
                    _localServer.AddItem(_localServer.Private, dataItem);
                }
                else
                {
                    // Assigning Value to an existing item replaces the previous layout.
                    dataItem.Value = ViewXmlString();
                }
            }
        }

        /// <summary>
        /// Saves the task view splitter to storage.
        /// </summary>
        /// <param name="moduleName">Name of the module.</param>
        private void SaveTaskViewSplitterToStorage(string moduleName)
        {
            var settingName = string.Format("{0}.ViewSplitter", moduleName);
            var dataItem = _localServer.Private.FindItem(settingName);

            if (dataItem == null)
            {
                dataItem = new BackboneDataItem(settingName, ViewXmlString(), BackboneDataType.StringDataType);
                _localServer.AddItem(_localServer.Private, dataItem);
            }
            else
            {
                dataItem.Value = ViewXmlString();
            }
        }

        void TaskView_GridColumHeadersModified(object sender, EventArgs e)
        {
            SaveTaskViewLayout(_columnControllerName);
        }

        void TaskView_GridSortClick(object sender, DataGridSortingEventArgs e)
        {
            SaveTaskViewLayout(_columnControllerName);
        }

        /// <summary>
        /// Runs after TaskView_GridSortClick, because both are attached to GridSorting in that
        /// order, so the layout is saved before the direction below is flipped. Setting e.Handled
        /// stops the grid's own sort, and the dictionary-driven TaskComparer takes its place.
        /// </summary>
        private void _playersTasks_GridSortClick(object sender, DataGridSortingEventArgs e)
        {
            var subjectDataGrid = TaskGrid;

            // The sort key is the header's text, which for enum headers is the enum member name.
            // That is the same text used as SortMemberPath and as the key written by
            // DoManualGridSort, so both paths share keys.
            var sColumn = e.Column.Header.ToString();

            // Without Shift the click starts a single-column sort, so the other columns drop
            // their direction.
            if ((Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift)
            {
                foreach (DataGridColumn other in subjectDataGrid.Columns.Where(c => c != e.Column))
                {
                    other.SortDirection = null;
                }
            }

            // Flips the column's visible arrow: Descending becomes Ascending, and anything else
            // (Ascending or null) becomes Descending.
            if (e.Column.SortDirection != null && e.Column.SortDirection == ListSortDirection.Descending)
            {
                e.Column.SortDirection = ListSortDirection.Ascending;
            }
            else
            {
                e.Column.SortDirection = ListSortDirection.Descending;
            }

            // count the sorted columns
            int columnCount = 0;

            // Stops counting once a second sorted column is seen, because only "one or fewer"
            // against "more than one" matters below.
            foreach (DataGridColumn column in subjectDataGrid.Columns)
            {
                if (column.SortDirection != null)
                {
                    columnCount++;
                }

                if (columnCount > 1)
                {
                    break;
                }
            }

            if (_sortDescriptions == null)
            {
                _sortDescriptions = new Dictionary<string, ListSortDirection?>(StringComparer.OrdinalIgnoreCase);
            }

            // if there is only 1 column sort everything
            if (columnCount <= 1)
            {
                _sortDescriptions.Clear();
            }

            // check if the column already exists
            var isColumnFound = false;

            // The loop breaks right after writing to the dictionary, so it does not keep
            // enumerating Keys after the change. Without that break the next step of the
            // enumeration would throw.
            foreach (var col in _sortDescriptions.Keys)
            {
                if (col == sColumn)
                {
                    isColumnFound = true;

                    // if the column has sorting - update it
                    if (_sortDescriptions[sColumn] != null && _sortDescriptions[sColumn] == ListSortDirection.Ascending)
                    {
                        _sortDescriptions[sColumn] = ListSortDirection.Descending;
                    }
                    else
                    {
                        _sortDescriptions[sColumn] = ListSortDirection.Ascending;
                    }

                    break;
                }
            }

            // if the column is not found then add the column
            if (!isColumnFound)
            {
                // A new key takes the direction just set on the column header.
                _sortDescriptions.Add(sColumn, e.Column.SortDirection);
            }

            try
            {
                // View may be null before the grid is bound. The resulting NullReferenceException
                // is swallowed, so the click is still marked handled and the rows simply stay
                // unsorted.
                subjectDataGrid.View.CustomSort = new TaskComparer(_sortDescriptions);
            }
            catch (NullReferenceException)
            {
                // ignore sorting failures
            }

            e.Handled = true;
        }

        #endregion
    }
}
