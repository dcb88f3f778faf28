/*
 * Keeps the selected cells of a table zone editor and this wrapper's cell borders, padding,
 * shading, column width and row height in step in both directions. Each selection change arrives
 * through the weak event manager. It rebuilds one-way multi-bindings from the zone size and the
 * selected columns or rows into private internal properties. Their callbacks copy a shared value
 * into the public ColumnWidth and RowHeight inside an internal update. A change to those public
 * properties made outside such an update is spread back over all columns or rows as star lengths.
 * Changes to borders, padding and shading go to every selected cell.
 */
using Daltemex.Presentation.Design.Controls;
using Daltemex.Presentation.Zones;
using Daltemex.Presentation.Zones.Resources;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using TableZoneEditor = Daltemex.Presentation.Design.Controls.TableZoneEditor;

namespace Daltemex.Presentation.Design
{
    internal sealed class TableEditWrapper : TableWrapper, System.Windows.IWeakEventListener
    {
        /// <summary>
        /// The editor whose selection, columns, rows and zone this wrapper reads and writes.
        /// </summary>
        private TableZoneEditor _TableEditor;

        public static readonly DependencyProperty ColumnWidthProperty = DependencyProperty.Register("ColumnWidth",
            typeof(double?), typeof(TableEditWrapper), new UIPropertyMetadata(null, ColumnWidthPropertyChanged));
        public static readonly DependencyProperty RowHeightProperty = DependencyProperty.Register("RowHeight",
            typeof(double?), typeof(TableEditWrapper), new UIPropertyMetadata(null, RowHeightPropertyChanged));

        /// <summary>
        /// Private targets of the multi-bindings built from the current selection; their callbacks
        /// forward the bound values to ColumnWidth and RowHeight.
        /// </summary>
        private static readonly DependencyProperty InternalColumnWidthProperty = DependencyProperty.Register("InternalColumnWidth",
            typeof(double?), typeof(TableEditWrapper), new UIPropertyMetadata(null, InternalColumnWidthPropertyChanged));
        private static readonly DependencyProperty InternalRowHeightProperty = DependencyProperty.Register("InternalRowHeight",
            typeof(double?), typeof(TableEditWrapper), new UIPropertyMetadata(null, InternalRowHeightPropertyChanged));

        /// <summary>
        /// Always true here, since this wrapper can resize the selected rows and columns.
        /// </summary>
        public override bool RowColumnSizeEnabled
        {
            get { return true; }
        }

        public double? ColumnWidth
        {
            get { return (double?)GetValue(ColumnWidthProperty); }
            set { SetValue(ColumnWidthProperty, value); }
        }

        public double? RowHeight
        {
            get { return (double?)GetValue(RowHeightProperty); }
            set { SetValue(RowHeightProperty, value); }
        }

        public TableEditWrapper(TableZoneEditor tableEditor)
        {
            _TableEditor = tableEditor;
            // Registering through the weak event manager means the editor does not hold a strong
            // reference to this wrapper.
            CellSelectionWeakEventManager.AddListener(tableEditor, this);
            // An editor with no cells skips the initial load; the next selection change fills the
            // properties in.
            if (_TableEditor.Cells.Count > 0)
            {
                UpdateProperties();
            }
        }

        private void _TableEditor_CellSelectionChanged(object sender, EventArgs e)
        {
            UpdateProperties();
        }

        /// <summary>
        /// Rebuilds the width and height bindings for the new selection. It then reads the merged
        /// borders, padding and shading of the selected cells and loads them as one internal
        /// update.
        /// </summary>
        private void UpdateProperties()
        {
            RecreateColumnBinding();
            RecreateRowBinding();
            var borders = GetCurrentBorders(_TableEditor.SelectedItems);
            var cells = from g in _TableEditor.SelectedItems from c in g.Cells select c;
            var newPadding = GetStructProperty<Thickness>(cells, TableCell.PaddingProperty);
            var newShading = GetReferenceProperty<Brush>(cells, TableCell.BackgroundProperty);
            GetStructProperty<VerticalAlignment>(cells, FrameworkElement.VerticalAlignmentProperty);

            this.BeginInternalUpdate();
            this.CellBorders = borders;
            this.CellPadding = newPadding;
            this.CellShading = newShading;
            this.EndInternalUpdate();
        }

        /// <summary>
        /// Copies the bound width into ColumnWidth inside an internal update.
        /// ColumnWidthPropertyChanged resizes columns only when IsUpdating is false, so a width
        /// that came from the columns is shown rather than applied back to them.
        /// </summary>
        private static void InternalColumnWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var wrapper = d as TableEditWrapper;
            if (!wrapper.IsUpdating)
            {
                wrapper.BeginInternalUpdate();
                try
                {
                    wrapper.ColumnWidth = (double?)e.NewValue;
                }
                finally
                {
                    wrapper.EndInternalUpdate();
                }
            }
        }

        /// <summary>
        /// Returns the ordinals of the selected columns. First come all single-column groupings,
        /// without duplicates. Then each spanning grouping adds its whole range, but only if none
        /// of its columns is already listed. Selecting column 2 and a span over columns 1 to 3
        /// gives [2]; spans over 0–1 and 3–4 give [0, 1, 3, 4].
        /// </summary>
        private IEnumerable<int> GetSelectedTableColumns()
        {
            List<int> ordinals = new List<int>();
            foreach (var c in _TableEditor.SelectedItems)
            {
                if (c.ColumnCount == 1 && !ordinals.Contains(c.Column))
                {
                    ordinals.Add(c.Column);
                }
            }
            foreach (var c in _TableEditor.SelectedItems)
            {
                if (c.ColumnCount > 1)
                {
                    var newValues = new List<int>();
                    int columnEnd = c.Column + c.ColumnCount;
                    bool skip = false;
                    for (int i = c.Column; i < columnEnd; i++)
                    {
                        if (ordinals.Contains(i))
                        {
                            skip = true;
                            break;
                        }
                        newValues.Add(i);
                    }
                    if (!skip)
                        ordinals.AddRange(newValues);
                }
            }
            return ordinals;
        }

        /// <summary>
        /// Combines the zone size with the grid lengths of the selected columns or rows. It returns
        /// the shared length value times the zone size, or null when the lengths differ, so a mixed
        /// selection shows no value. With a zone width of 400 and two columns of 0.25*, the result
        /// is 100; columns of 0.25* and 0.5* give null.
        /// </summary>
        private class GridLengthMultiValueConverter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // The first entry must be the zone size and the second a GridLength; fewer than
                // two entries give null.
                if (values.Length < 2 || !(values[0] is double) || !(values[1] is GridLength))
                    return null;
                double mainValue = (double)values[0];
                GridLength gridValue = (GridLength)values[1];
                double correctValue = gridValue.Value;
                for (int i = 2; i < values.Length; i++)
                {
                    object o = values[i];
                    if (o is GridLength && ((GridLength)o).Value == correctValue)
                        continue;
                    return null;
                }
                return correctValue * mainValue;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }


        /// <summary>
        /// Replaces the previous selection's binding. Column ordinals beyond the current column
        /// count are dropped before their ColumnDefinitions are bound.
        /// </summary>
        private void RecreateColumnBinding()
        {
            BindingOperations.ClearBinding(this, InternalColumnWidthProperty);
            var columns = from c in GetSelectedTableColumns()
                          where c < _TableEditor.Columns.Count
                          select _TableEditor.Columns[c];
            var multiBinding = new MultiBinding();
            multiBinding.Mode = System.Windows.Data.BindingMode.OneWay;
            multiBinding.Converter = new GridLengthMultiValueConverter();
            multiBinding.FallbackValue = null;

            // The zone width is added first because the converter reads it from index 0.
            multiBinding.Bindings.Add(new Binding()
            {
                Source = _TableEditor.CurrentZone,
                Path = new PropertyPath(BaseZone.WidthProperty),
                Mode = System.Windows.Data.BindingMode.OneWay
            });
            foreach (var column in columns)
            {
                multiBinding.Bindings.Add(new Binding()
                {
                    Source = column,
                    Path = new PropertyPath(ColumnDefinition.WidthProperty),
                    Mode = System.Windows.Data.BindingMode.OneWay
                });
            }
            // A binding count of one means only the zone is bound and no column is selected, so no
            // binding is set.
            if (multiBinding.Bindings.Count > 1)
            {
                BindingOperations.SetBinding(this, InternalColumnWidthProperty, multiBinding);
            }
        }

        /// <summary>
        /// Mirrors InternalColumnWidthPropertyChanged for row height.
        /// </summary>
        private static void InternalRowHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var wrapper = d as TableEditWrapper;
            if (!wrapper.IsUpdating)
            {
                wrapper.BeginInternalUpdate();
                try
                {
                    wrapper.RowHeight = (double?)e.NewValue;
                }
                finally
                {
                    wrapper.EndInternalUpdate();
                }
            }
        }

        /// <summary>
        /// Builds the row-height binding the same way as the column binding, from the zone height
        /// and the heights of the selected rows.
        /// </summary>
        private void RecreateRowBinding()
        {
            BindingOperations.ClearBinding(this, InternalRowHeightProperty);
            var rows = from r in GetSelectedTableRows()
                       where r < _TableEditor.Rows.Count
                       select _TableEditor.Rows[r];
            var multiBinding = new MultiBinding();
            multiBinding.Mode = System.Windows.Data.BindingMode.OneWay;
            multiBinding.Converter = new GridLengthMultiValueConverter();
            multiBinding.FallbackValue = null;
            multiBinding.Bindings.Add(new Binding()
            {
                Source = _TableEditor.CurrentZone,
                Path = new PropertyPath(BaseZone.HeightProperty),
                Mode = System.Windows.Data.BindingMode.OneWay
            });
            foreach (var row in rows)
            {
                multiBinding.Bindings.Add(new Binding()
                {
                    Source = row,
                    Path = new PropertyPath(RowDefinition.HeightProperty),
                    Mode = System.Windows.Data.BindingMode.OneWay
                });
            }
            if (multiBinding.Bindings.Count > 1)
            {
                BindingOperations.SetBinding(this, InternalRowHeightProperty, multiBinding);
            }
        }

        private IEnumerable<int> GetSelectedTableRows()
        {
            List<int> ordinals = new List<int>();
            foreach (var c in _TableEditor.SelectedItems)
            {
                if (c.RowCount == 1 && !ordinals.Contains(c.Row))
                {
                    ordinals.Add(c.Row);
                }
            }
            foreach (var c in _TableEditor.SelectedItems)
            {
                if (c.RowCount > 1)
                {
                    var newValues = new List<int>();
                    int rowEnd = c.Row + c.RowCount;
                    bool skip = false;
                    for (int i = c.Row; i < rowEnd; i++)
                    {
                        if (ordinals.Contains(i))
                        {
                            skip = true;
                            break;
                        }
                        newValues.Add(i);
                    }
                    if (!skip)
                        ordinals.AddRange(newValues);
                }
            }
            return ordinals;
        }

        /// <summary>
        /// Applies the brush to every cell of every selected grouping.
        /// </summary>
        protected override void OnCellShadingPropertyChanged(Brush newValue, Brush oldValue)
        {
            foreach (var cellGrouping in _TableEditor.SelectedItems)
            {
                foreach (var cell in cellGrouping.Cells)
                {
                    cell.Background = newValue;
                }
            }
        }

        /// <summary>
        /// Resizes columns only for changes that do not arrive during an internal update.
        /// </summary>
        private static void ColumnWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var wrapper = d as TableEditWrapper;
            if (!wrapper.IsUpdating)
            {
                wrapper.OnColumnWidthPropertyChanged((double?)e.NewValue, (double?)e.OldValue);
            }
        }

        private static void RowHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var wrapper = d as TableEditWrapper;
            if (!wrapper.IsUpdating)
            {
                wrapper.OnRowHeightPropertyChanged((double?)e.NewValue, (double?)e.OldValue);
            }
        }


        /// <summary>
        /// Turns a new width into star widths for all columns. Table.CalculateColumnRowResize
        /// receives the selected ordinals, the requested width, the zone width and the current
        /// width value of every column. Its result is written back column by column as star
        /// lengths. A null width or an empty column selection leaves the columns unchanged.
        /// </summary>
        protected void OnColumnWidthPropertyChanged(double? newValue, double? oldValue)
        {
            if (newValue.HasValue)
            {
                int[] selectedOrdinals = GetSelectedTableColumns().ToArray();
                if (selectedOrdinals.Length > 0)
                {
                    // The width value of every column is passed, so the result is indexed by
                    // column and must cover Columns.Count entries.
                    var initialValues = from c in _TableEditor.Columns select c.Width.Value;
                    double[] result = Zones.Resources.Table.CalculateColumnRowResize(selectedOrdinals, newValue.Value, _TableEditor.CurrentZone.Width, initialValues.ToArray());
                    for (int i = 0; i < _TableEditor.Columns.Count; i++)
                    {
                        _TableEditor.Columns[i].Width = new GridLength(result[i], GridUnitType.Star);
                    }
                }
            }
        }

        /// <summary>
        /// Does the same for rows, then passes the new heights to NotifyRowsResized once all
        /// RowDefinitions are updated.
        /// </summary>
        protected void OnRowHeightPropertyChanged(double? newValue, double? oldValue)
        {
            if (newValue.HasValue)
            {
                var selectedOrdinals = GetSelectedTableRows();
                var initialValues = from c in _TableEditor.Rows select c.Height.Value;
                var result = Zones.Resources.Table.CalculateColumnRowResize(selectedOrdinals.ToArray(), newValue.Value, _TableEditor.CurrentZone.Height, initialValues.ToArray());
                var resizeValues = new GridLength[_TableEditor.Rows.Count];
                for (int i = 0; i < _TableEditor.Rows.Count; i++)
                {
                    resizeValues[i] = new GridLength(result[i], GridUnitType.Star);
                    _TableEditor.Rows[i].Height = resizeValues[i];
                }
                _TableEditor.NotifyRowsResized(resizeValues);
            }
        }


        /// <summary>
        /// Reloads the merged borders of the current selection as an internal update rather than an
        /// edit.
        /// </summary>
        protected override void UpdateBorderProperty()
        {
            this.BeginInternalUpdate();
            this.CellBorders = GetCurrentBorders(_TableEditor.SelectedItems);
            this.EndInternalUpdate();
        }

        protected override void OnCellPaddingPropertyChanged(Thickness? newValue, Thickness? oldValue)
        {
            // A null padding means mixed values and leaves the cells as they are.
            if (newValue.HasValue)
            {
                foreach (var item in _TableEditor.SelectedItems)
                {
                    foreach (var cell in item.Cells)
                    {
                        cell.Padding = newValue.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Hands both the old and the new borders to the base SetBorders.
        /// </summary>
        protected override void OnCellBordersPropertyChanged(CellBorders? newValue, CellBorders? oldValue)
        {
            SetBorders(_TableEditor.SelectedItems, newValue, oldValue);
        }

        /// <summary>
        /// Only CellSelectionWeakEventManager events are handled; returning false reports any other
        /// manager's event as unhandled.
        /// </summary>
        bool System.Windows.IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(CellSelectionWeakEventManager))
            {
                this._TableEditor_CellSelectionChanged(sender, e);
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
