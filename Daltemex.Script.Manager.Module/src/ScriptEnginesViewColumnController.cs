using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace Daltemex.Script.Manager.Module
{
    /// <summary>
    /// Manages the DataGridViewColumns 
    /// </summary>
    public sealed class ScriptEnginesViewColumnController
    {
        #region Converters

        private readonly Controls.Converters.BooleanToImageSourceConverter _connectedConverter;

        /// <summary>
        /// Converter used for the Bound Columns
        /// </summary>
        private readonly Daltemex.Common.ColumnValueConverter _columnValueConverter;

        /// <summary>
        /// Sort Directions for the Grid Columns
        /// </summary>
        private Dictionary<string, ListSortDirection?> _sortDescriptions;

        /// <summary>
        /// Converter for the ScriptTaskExecutionEnabled column
        /// </summary>
        private readonly Controls.Converters.BooleanToStringConverter _trueFalseColumnValueConverter;

        /// <summary>
        /// Manages the static Resources within this class
        /// </summary>
        public static ResourceLookupConverter ResourceLookup = new ResourceLookupConverter
        {
            ResourceAssembly = Assembly.GetExecutingAssembly().GetName().Name,
            ResourceManager = "Daltemex.Player.Script.Module.Properties.Resources"
        };

        /// <summary>
        /// Thew ToolTip Style
        /// </summary>
        private Style _toolTipStyle;
        #endregion

        #region Public Properties
        /// <summary>
        /// User Defined Properties whose headers are localized
        /// </summary>
        public List<string> DefinedPropertyColumns { get; private set; }

        /// <summary>
        /// The Grid this class is managing
        /// </summary>
        public Controls.StandardGrid.StandardGridControl Grid { get; private set; }
        #endregion

        #region Ctor

        /// <summary>
        /// Creates an instance of the ScriptEnginesViewColumnController that manages the Columns of the given Grid
        /// </summary>
        /// <param name="gridControl"></param>
        /// <param name="localServer"></param>
        public ScriptEnginesViewColumnController(Controls.StandardGrid.StandardGridControl gridControl, Data.LocalBackboneServer localServer)
        {
            Grid = gridControl;
            DefinedPropertyColumns = new List<string>();
            _connectedConverter = new Controls.Converters.BooleanToImageSourceConverter();
            _columnValueConverter = new Daltemex.Common.ColumnValueConverter();
            _sortDescriptions = new Dictionary<string, ListSortDirection?>();
            _trueFalseColumnValueConverter = new Controls.Converters.BooleanToStringConverter();
            gridControl.GridSorting += ScriptEngineView_GridSortClick;
            LoadToolTipStyleResource();
        }

        private void ScriptEngineView_GridSortClick(object sender, DataGridSortingEventArgs e)
        {
            Controls.StandardGrid.StandardGridControl dataGridView = Grid;
            string columnHeader = e.Column.Header.ToString();
            string sortBindingPath = e.Column.SortMemberPath;
            // Clicking a column flips its direction, and an unsorted column starts at Descending
            // rather than Ascending, so the first click sorts high to low.
            if ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Shift) != System.Windows.Input.ModifierKeys.Shift)
                foreach (DataGridColumn other in dataGridView.Columns)
                    if (other != e.Column) other.SortDirection = null;
            if (e.Column.SortDirection == null || e.Column.SortDirection == ListSortDirection.Ascending) e.Column.SortDirection = ListSortDirection.Descending;
            else e.Column.SortDirection = ListSortDirection.Ascending;
            // Counting stops at two because the only question is whether more than one column now
            // carries a sort direction.
            int sortedColumns = 0;
            foreach (DataGridColumn x in dataGridView.Columns)
            {
                if (x.SortDirection != null) sortedColumns++;
                if (sortedColumns > 1)
                {
                    break;
                }
            }

            if (_sortDescriptions == null)
                _sortDescriptions = new Dictionary<string, ListSortDirection?> { };
            // With at most one sorted column the previous sort keys are dropped, so a
            // single-column sort never inherits stale secondary keys from an earlier multi-column
            // sort.
            if (sortedColumns <= 1)
                _sortDescriptions.Clear();
            var found = false;
            // Keys are column header text, so a header that is renamed (for example by a culture
            // change) is treated as a new key and the old entry stays in the dictionary.
            foreach (var key in _sortDescriptions.Keys)
            {
                if (key == columnHeader)
                {
                    found = true;
                    var sortDirection = _sortDescriptions[columnHeader];
                    // For a key already present the stored direction is toggled on its own,
                    // independently of the direction just set on the column; a null stored value
                    // becomes Ascending.
                    if (sortDirection != null && sortDirection == ListSortDirection.Ascending)
                        _sortDescriptions[columnHeader] = ListSortDirection.Descending;
                    else
                        _sortDescriptions[columnHeader] = ListSortDirection.Ascending;
                    break;
                }
            }
            // A new key is appended at the end, and the comparer walks keys in dictionary order,
            // so the first column sorted stays the primary key and later ones act as tie-breakers.
            if (!found)
                _sortDescriptions.Add(columnHeader, e.Column.SortDirection);

            try
            {
                // Setting CustomSort makes the view re-sort with the comparer, which receives the
                // same dictionary instance rather than a snapshot.
                dataGridView.View.CustomSort = new ScriptEngineComparer(_sortDescriptions);
            }
            catch (NullReferenceException)
            {
                //Ignore this Exception for funky UI stuff
            }
            // Marking the event handled stops the grid's built-in sort from running and overriding
            // the custom comparer.
            e.Handled = true;
        }
        #endregion

        #region Public Methods
        public void SetColumnIndex(Controls.LocalizedItem columnId, int index)
        {
            // The localized item's Name string is converted to a ScriptEngineColumnsEnum before the
            // lookup, since FindColumn only matches headers holding the enum.
            var column = FindColumn(GetColumEnum(columnId.Name.ToString()));
            column.DisplayIndex = index;
        }

        public void SetColumnWidth(ScriptEngineColumnsEnum columnId, DataGridLength length)
        {
            // FindColumn returns null when no column has this enum as its header, for example
            // before SetupDefaultProperties has run, and the assignment then throws.
            var column = FindColumn(columnId);
            column.Width = length;
        }

        public void SetSortDirection(ScriptEngineColumnsEnum columnId, ListSortDirection? sort)
        {
            var column = FindColumn(columnId);
            column.SortDirection = sort;
            // The key is the enum name, which matches the header text used in the click handler
            // only while the header's ToString gives the enum name.
            _sortDescriptions[columnId.ToString()] = column.SortDirection;
        }
        #endregion

        #region Column Setup

        /// <summary>
        /// Setups the DataGridColumns with the Default Set of Properties
        /// </summary>
        public void SetupDefaultProperties()
        {
            // Array order is the initial left-to-right display order of the columns.
            ScriptEngineColumnsEnum[] propsToAdd =
            {
                ScriptEngineColumnsEnum.Connected,
                ScriptEngineColumnsEnum.ScriptTaskExecutionEnabled,
                ScriptEngineColumnsEnum.Name,
                ScriptEngineColumnsEnum.Computer,
                ScriptEngineColumnsEnum.Version,
                ScriptEngineColumnsEnum.CurrentStatus,
                ScriptEngineColumnsEnum.Location
            };
            foreach (ScriptEngineColumnsEnum column in propsToAdd)
            {
                var dataGridColumn = CreateColumn(column);
                Grid.Columns.Add(dataGridColumn);
            }
        }

        /// <summary>
        /// Updates columns with a new culture
        /// </summary>
        /// <param name="metaDataStorage"></param>
        public void UpdateColumnCulture(Data.MetaDataStorage metaDataStorage)
        {
            // Loop through the Grid Columns and Anything that's handled by the Resource
            // Re-acquire the String to show
            foreach (DataGridColumn c in Grid.Columns)
            {
                Controls.LocalizedItem lItem = c.Header as Controls.LocalizedItem;
                if (lItem != null)
                {
                    // Only columns registered in DefinedPropertyColumns are re-localized here;
                    // enum-headed columns get their text from the header template converter
                    // instead.
                    if (DefinedPropertyColumns.Contains(lItem.Name.ToString()))
                    {
                        lItem.LocalizedName = ResourceLookup.GetResourceString(lItem.Name.ToString());
                        continue;
                    }
                }
            }
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Creates a single Grid column.
        /// </summary>
        /// <param name="column">The ScriptEngineColumnsEnum that defines this column</param>
        /// <returns>The created Column</returns>
        private DataGridColumn CreateColumn(ScriptEngineColumnsEnum column)
        {
            // Header holds the enum value itself rather than text, so FindColumn can match on it
            // after the displayed text has been localized.
            return new DataGridTemplateColumn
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
        }
        /// <summary>
        /// Finds the column with the given Column Enum.
        /// </summary>
        /// <param name="columnName">The column to search for</param>
        /// <returns>The Found Column, Or Null if not found</returns>
        private DataGridColumn FindColumn(ScriptEngineColumnsEnum columnName)
        {
            // The type check comes first so headers of another type are skipped instead of
            // throwing InvalidCastException on the unboxing cast.
            return (from c in Grid.Columns where (c.Header is ScriptEngineColumnsEnum && (ScriptEngineColumnsEnum)c.Header == columnName) select c).FirstOrDefault();
        }

        /// <summary>
        /// Finds the less formatted column, for example a Descriptive String value
        /// in the Combobox
        /// </summary>
        /// <param name="columnId"></param>
        /// <returns>The column otherwise null</returns>
        private DataGridColumn FindColumn(object columnId)
        {
            // Search by Header, yeah I know!! Its is the only way to track
            // round down the Column (Changing the Culture will rename them)
            DataGridColumn column = null;
            if (columnId is ScriptEngineColumnsEnum)
            {
                column = FindColumn((ScriptEngineColumnsEnum)columnId);
            }
            return column;
        }
        /// <summary>
        /// Converts the given columnString into the Column enum, ignoring case.
        /// </summary>
        /// <param name="columnString">The string to convert.</param>
        /// <returns>The ScriptEngineColumnsEnum that matches the given string. If no columnm is found
        /// then ScriptEngineColumnsEnum.Name is returned.</returns>
        private ScriptEngineColumnsEnum GetColumEnum(string columnString)
        {
            // The match is case-insensitive, and any unmatched string falls back to Name, so an
            // unknown value still produces a text column.
            foreach (ScriptEngineColumnsEnum currentColumn in Enum.GetValues(typeof(ScriptEngineColumnsEnum)))
            {
                if (string.Compare(currentColumn.ToString(), columnString, StringComparison.OrdinalIgnoreCase) == 0)
                    return currentColumn;
            }
            // Fall back to the name column
            return ScriptEngineColumnsEnum.Name;
        }

        /// <summary>
        /// Provides the correct column property binding, based upon the given column
        /// </summary>
        /// <param name="column">The column to bind</param>
        /// <returns>A valid binding object</returns>
        private BindingBase GetColumnCellBinding(ScriptEngineColumnsEnum column)
        {
            // The computer column is formatted through the column value converter
            if (column == ScriptEngineColumnsEnum.Computer)
            {
                // FallbackValue shows an empty cell when the path cannot be resolved, instead of
                // the binding's default fallback.
                Binding itemTypeBinding = new Binding
                {
                    Path = new PropertyPath(ScriptEngineColumnsEnum.Computer.ToString()),
                    Converter = _columnValueConverter,
                    FallbackValue = string.Empty,
                    Mode = BindingMode.OneWay
                };
                return itemTypeBinding;
            }
            // The execution enabled column shows a true/false string
            if (column == ScriptEngineColumnsEnum.ScriptTaskExecutionEnabled)
            {
                Binding eventTypeBinding = new Binding
                {
                    Path = new PropertyPath(column.ToString()),
                    Converter = _trueFalseColumnValueConverter,
                    Mode = BindingMode.OneWay

                };
                return eventTypeBinding;
            }
            // Unless otherwise specified, the column is just a simple column binding
            Binding normalBinding = new Binding
            {
                Path = new PropertyPath(column.ToString()),
                Mode = BindingMode.OneWay
            };
            return normalBinding;
        }

        /// <summary>
        /// Gets an appropriate cell template, when supplied with the column.
        /// </summary>
        /// <param name="column">The column enum</param>
        /// <returns>The DataTemplate for cells within this column</returns>
        private DataTemplate GetColumnCellTemplate(ScriptEngineColumnsEnum column)
        {
            // Check for our special Columns First
            ScriptEngineColumnsEnum checkIfColumn = GetColumEnum(column.ToString());
            // Connected
            if (checkIfColumn == ScriptEngineColumnsEnum.Connected)
                return GetConnectedColumnImageCellTemplate(column);

            // Otherwise we'll use a simple textblock for this event
            DataTemplate cellTemplate = new DataTemplate();
            //and a frameworkdataelement
            FrameworkElementFactory elementFactory = new FrameworkElementFactory(typeof(TextBlock));
            // A 6 left and 6 right margin matches the header template so cell text lines up with
            // the header text.
            elementFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(6, 0, 6, 0));
            elementFactory.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
            // Long values are cut with an ellipsis on a single line, which keeps row heights
            // fixed.
            elementFactory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            // If we have a tool tip style load it
            if (_toolTipStyle != null)
                elementFactory.SetValue(FrameworkElement.StyleProperty, _toolTipStyle);


            // get the binding for the column.
            BindingBase bindingBase = GetColumnCellBinding(column);

            // assign the binding
            elementFactory.SetBinding(TextBlock.TextProperty, bindingBase);
            cellTemplate.VisualTree = elementFactory;
            return cellTemplate;
        }

        /// <summary>
        /// Creates a standard column header Template that uses the localized enum converter
        /// </summary>
        /// <returns></returns>
        private DataTemplate GetColumnHeaderTemplate()
        {
            DataTemplate headerTemplate = new DataTemplate();
            //and a frameworkdataelement
            var frameworkElementFactory = new FrameworkElementFactory(typeof(TextBlock));
            frameworkElementFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(6, 0, 6, 0));
            frameworkElementFactory.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
            frameworkElementFactory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            // No Path is given, so the binding source is the header's DataContext, which is the
            // enum value itself, and the converter turns it into localized text.
            frameworkElementFactory.SetBinding(TextBlock.TextProperty, new Binding
            {
                Mode = BindingMode.OneWay,
                Converter = new LocalizedScriptEngineViewCommonEnumConverter(typeof(ScriptEngineColumnsEnum))
            });
            if (_toolTipStyle != null)
                frameworkElementFactory.SetValue(TextBlock.StyleProperty, _toolTipStyle);

            headerTemplate.VisualTree = frameworkElementFactory;
            return headerTemplate;
        }

        /// <summary>
        /// Creates a cell template capable of displaying Images for a boolean value
        /// </summary>
        /// <param name="column">The column to use for this template</param>
        /// <returns>The created DataTemplate</returns>
        private DataTemplate GetConnectedColumnImageCellTemplate(ScriptEngineColumnsEnum column)
        {
            DataTemplate cellTemplate = new DataTemplate();
            //and a frameworkdataelement
            FrameworkElementFactory elementFactory = new FrameworkElementFactory(typeof(Image));
            elementFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(2, 2, 2, 2));
            // bind the image source to the connected converter
            elementFactory.SetBinding(Image.SourceProperty, new System.Windows.Data.Binding()
            {
                Path = new System.Windows.PropertyPath(column.ToString()),
                Converter = _connectedConverter,
                ConverterParameter = column.ToString(),

                Mode = System.Windows.Data.BindingMode.OneWay
            }

            );
            cellTemplate.VisualTree = elementFactory;
            return cellTemplate;
        }
        /// <summary>
        /// Gives a suggested width for the in-use columns based on their enum.
        /// </summary>
        /// <param name="column">The column holding the name.</param>
        /// <returns>The DataGridLength enum that suggests a width for this column.</returns>
        private DataGridLength GetWidthOfColumn(ScriptEngineColumnsEnum column)
        {
            // Fixed widths in device-independent pixels: Name 200, Computer 120, Connected 90,
            // Version 140.
            if (string.Compare(column.ToString(), ScriptEngineColumnsEnum.Name.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                return new DataGridLength(200);

            if (string.Compare(column.ToString(), ScriptEngineColumnsEnum.Computer.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                return new DataGridLength(120);

            if (string.Compare(column.ToString(), ScriptEngineColumnsEnum.Connected.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                return new DataGridLength(90);

            if (string.Compare(column.ToString(), ScriptEngineColumnsEnum.Version.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                return new DataGridLength(140);
            // For ScriptEngineColumnsEnum.ScriptTaskExecutionEnabled and ScriptEngineColumnsEnum.CurrentStatus and any other unfounds - size to content
            return DataGridLength.Auto;
        }

        /// <summary>
        /// Loads the tool tip style resource dictionary
        /// </summary>
        private void LoadToolTipStyleResource()
        {
            // A pack URI into the Daltemex.Controls assembly, which must be loadable at runtime for
            // the style to exist.
            ResourceDictionary toolTipResource =
                new ResourceDictionary
                {
                    Source =
                        new Uri("/Daltemex.Controls;component/StandardGrid/TextBlockServiceDictionary.xaml",
                            UriKind.RelativeOrAbsolute)
                };
            if (toolTipResource != null)
            {
                try
                {
                    // The new style is based on the looked-up "TextBlockService" style so it
                    // inherits its setters; if that key is missing, the as-cast gives null and the
                    // style has no base.
                    _toolTipStyle = new Style(typeof(TextBlock), toolTipResource["TextBlockService"] as Style);
                }
                catch (Exception)
                {
                    // Any failure leaves the style null, and the templates then skip setting it.
                    _toolTipStyle = null;
                }
            }
        }
        #endregion
    }
}
