// Stand-in for the layout engine's table zone model (Daltemex.Presentation.Zones: TableZone's cells, rows and columns;
// Daltemex.Presentation.Zones.Resources: the Table grid the Layout Designer edits a table zone in, its cell selection
// and the arithmetic that resizes its rows and columns). The renderer's drawing is not rebuilt: cells are WPF content
// controls placed on a grid at their row and column.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Daltemex.Presentation.Zones
{
    /// <summary>One border of a table cell: its brush, thickness and dash style.</summary>
    [TypeConverter(typeof(CellBorderConverter))]
    public struct CellBorder : IEquatable<CellBorder>
    {
        public CellBorder(Brush brush, double thickness, DashStyle style)
            : this()
        {
            Brush = brush;
            Thickness = thickness;
            Style = style;
        }

        public Brush Brush { get; private set; }

        public double Thickness { get; private set; }

        public DashStyle Style { get; private set; }

        /// <summary>Equal when thickness, colour and dash style are the same.</summary>
        public bool Equals(CellBorder other)
        {
            return Thickness.Equals(other.Thickness) && SameBrush(Brush, other.Brush) && SameStyle(Style, other.Style);
        }

        public override bool Equals(object obj)
        {
            return obj is CellBorder && Equals((CellBorder)obj);
        }

        public override int GetHashCode()
        {
            return Thickness.GetHashCode();
        }

        public static bool operator ==(CellBorder left, CellBorder right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(CellBorder left, CellBorder right)
        {
            return !left.Equals(right);
        }

        static bool SameBrush(Brush a, Brush b)
        {
            if (ReferenceEquals(a, b))
                return true;
            var sa = a as SolidColorBrush;
            var sb = b as SolidColorBrush;
            return sa != null && sb != null && sa.Color == sb.Color && sa.Opacity.Equals(sb.Opacity);
        }

        static bool SameStyle(DashStyle a, DashStyle b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if (a == null || b == null)
                return false;
            return a.Offset.Equals(b.Offset) && a.Dashes.SequenceEqual(b.Dashes);
        }

        public override string ToString()
        {
            var solid = Brush as SolidColorBrush;
            var dashes = Style == null ? "" : string.Join(" ", Style.Dashes.Select(d => d.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0};{1};{2}", solid == null ? "" : solid.Color.ToString(System.Globalization.CultureInfo.InvariantCulture), Thickness, dashes);
        }
    }

    /// <summary>Writes a cell border as "colour;thickness;dashes" and reads it back (so a saved table keeps its borders).</summary>
    public class CellBorderConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            var text = value as string;
            if (text == null)
                return base.ConvertFrom(context, culture, value);
            var parts = text.Split(';');
            Brush brush = parts[0].Length == 0 ? null : new SolidColorBrush((Color)ColorConverter.ConvertFromString(parts[0]));
            double thickness = parts.Length > 1 ? double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture) : 0;
            DashStyle style = null;
            if (parts.Length > 2 && parts[2].Length > 0)
                style = new DashStyle(parts[2].Split(' ').Select(d => double.Parse(d, System.Globalization.CultureInfo.InvariantCulture)), 0);
            return new CellBorder(brush, thickness, style);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is CellBorder)
                return value.ToString();
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>A cell of a table zone: its text, place and span, borders and text format.</summary>
    public class TableCell : ContentControl
    {
        public static readonly DependencyProperty RowProperty = PropertyManager.Register<int>("Row", typeof(TableCell), 0, OnPlaceChanged);
        public int Row { get { return (int)GetValue(RowProperty); } set { SetValue(RowProperty, value); } }
        public static readonly DependencyProperty ColumnProperty = PropertyManager.Register<int>("Column", typeof(TableCell), 0, OnPlaceChanged);
        public int Column { get { return (int)GetValue(ColumnProperty); } set { SetValue(ColumnProperty, value); } }
        public static readonly DependencyProperty RowSpanProperty = PropertyManager.Register<int>("RowSpan", typeof(TableCell), 1, OnPlaceChanged);
        public int RowSpan { get { return (int)GetValue(RowSpanProperty); } set { SetValue(RowSpanProperty, value); } }
        public static readonly DependencyProperty ColumnSpanProperty = PropertyManager.Register<int>("ColumnSpan", typeof(TableCell), 1, OnPlaceChanged);
        public int ColumnSpan { get { return (int)GetValue(ColumnSpanProperty); } set { SetValue(ColumnSpanProperty, value); } }
        public static readonly DependencyProperty TopBorderProperty = PropertyManager.Register<CellBorder>("TopBorder", typeof(TableCell));
        public CellBorder TopBorder { get { return (CellBorder)GetValue(TopBorderProperty); } set { SetValue(TopBorderProperty, value); } }
        public static readonly DependencyProperty BottomBorderProperty = PropertyManager.Register<CellBorder>("BottomBorder", typeof(TableCell));
        public CellBorder BottomBorder { get { return (CellBorder)GetValue(BottomBorderProperty); } set { SetValue(BottomBorderProperty, value); } }
        public static readonly DependencyProperty LeftBorderProperty = PropertyManager.Register<CellBorder>("LeftBorder", typeof(TableCell));
        public CellBorder LeftBorder { get { return (CellBorder)GetValue(LeftBorderProperty); } set { SetValue(LeftBorderProperty, value); } }
        public static readonly DependencyProperty RightBorderProperty = PropertyManager.Register<CellBorder>("RightBorder", typeof(TableCell));
        public CellBorder RightBorder { get { return (CellBorder)GetValue(RightBorderProperty); } set { SetValue(RightBorderProperty, value); } }
        public static readonly DependencyProperty TextAlignmentProperty = PropertyManager.Register<TextAlignment>("TextAlignment", typeof(TableCell));
        public TextAlignment TextAlignment { get { return (TextAlignment)GetValue(TextAlignmentProperty); } set { SetValue(TextAlignmentProperty, value); } }

        public TableCell()
        {
            Focusable = true;
        }

        /// <summary>The cell's text.</summary>
        public string Text
        {
            get { return Content as string; }
            set { Content = value; }
        }

        static void OnPlaceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cell = (TableCell)d;
            Grid.SetRow(cell, Math.Max(0, cell.Row));
            Grid.SetColumn(cell, Math.Max(0, cell.Column));
            Grid.SetRowSpan(cell, Math.Max(1, cell.RowSpan));
            Grid.SetColumnSpan(cell, Math.Max(1, cell.ColumnSpan));
        }

        /// <summary>A new cell holding this cell's settings and text.</summary>
        public TableCell Clone()
        {
            var clone = new TableCell();
            var local = GetLocalValueEnumerator();
            while (local.MoveNext())
            {
                if (!local.Current.Property.ReadOnly && !ReferenceEquals(local.Current.Property, NameProperty))
                    clone.SetValue(local.Current.Property, local.Current.Value);
            }
            return clone;
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            var table = Parent as Resources.Table;
            if (table != null)
                table.OnCellFocused(this);
        }
    }

    /// <summary>The cells of a table.</summary>
    public class CellCollection : ObservableCollection<TableCell>
    {
        public CellCollection()
        {
        }

        public CellCollection(IEnumerable<TableCell> cells) : base(cells)
        {
        }

        /// <summary>The cell covering the row and column (null when none does).</summary>
        public TableCell GetCell(int row, int column)
        {
            return this.FirstOrDefault(c => row >= c.Row && row < c.Row + Math.Max(1, c.RowSpan) && column >= c.Column && column < c.Column + Math.Max(1, c.ColumnSpan));
        }
    }

    /// <summary>A rectangular block of selected cells: its first row and column and how many it covers.</summary>
    public class CellGrouping
    {
        public CellGrouping(IEnumerable<TableCell> cells)
        {
            Cells = new List<TableCell>(cells ?? Enumerable.Empty<TableCell>());
            UpdateInformation();
        }

        /// <summary>Works the block's first row and column and its size out again from its cells (after they moved or changed span).</summary>
        public void UpdateInformation()
        {
            if (Cells.Count == 0)
            {
                Row = Column = RowCount = ColumnCount = 0;
                return;
            }
            Row = Cells.Min(c => c.Row);
            Column = Cells.Min(c => c.Column);
            RowCount = Cells.Max(c => c.Row + Math.Max(1, c.RowSpan)) - Row;
            ColumnCount = Cells.Max(c => c.Column + Math.Max(1, c.ColumnSpan)) - Column;
        }

        public IList<TableCell> Cells { get; private set; }

        public int Row { get; private set; }

        public int Column { get; private set; }

        public int RowCount { get; private set; }

        public int ColumnCount { get; private set; }
    }

    public class TableCellEventArgs : EventArgs
    {
        public TableCellEventArgs(TableCell cell)
        {
            Cell = cell;
        }

        public TableCell Cell { get; private set; }
    }

    public partial class TableZone : IEditableZone
    {
        readonly CellCollection _Cells = new CellCollection();
        readonly List<ColumnDefinition> _Columns = new List<ColumnDefinition>();
        readonly List<RowDefinition> _Rows = new List<RowDefinition>();

        /// <summary>The table's cells.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CellCollection Cells
        {
            get { return _Cells; }
        }

        /// <summary>The table's columns, with their widths.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<ColumnDefinition> ColumnCollection
        {
            get { return _Columns; }
        }

        /// <summary>The table's rows, with their heights.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<RowDefinition> RowCollection
        {
            get { return _Rows; }
        }

        public bool IsEditing { get; private set; }

        public void BeginEdit()
        {
            IsEditing = true;
        }

        public void EndEdit()
        {
            IsEditing = false;
        }
    }

    public partial class TextZone : IEditableZone
    {
        public bool IsEditing { get; private set; }

        public void BeginEdit()
        {
            IsEditing = true;
        }

        public void EndEdit()
        {
            IsEditing = false;
        }
    }
}

namespace Daltemex.Presentation.Zones.Resources
{
    /// <summary>
    /// The grid a table is edited in: its cells (the items source) placed at their rows and columns, a click selecting a
    /// cell (Shift adding the block up to it, Ctrl adding it), and the alternating row colours.
    /// </summary>
    public class Table : Grid
    {
        readonly List<CellGrouping> _Selected = new List<CellGrouping>();
        IEnumerable<TableCell> _ItemsSource;
        TableCell _Anchor;
        bool _Alternate;
        Brush _OddRowBrush;
        Brush _EvenRowBrush;

        public Table(bool editable)
        {
            IsEditable = editable;
        }

        public bool IsEditable { get; private set; }

        /// <summary>When true (a table bound to data), the cells' text cannot be typed over.</summary>
        public bool IsTextReadonly { get; set; }

        public event SelectionChangedEventHandler SelectionChanged;

        public event EventHandler<TableCellEventArgs> TableCellFocused;

        /// <summary>The selected blocks of cells.</summary>
        public IList<CellGrouping> SelectedCellGroupings
        {
            get { return _Selected; }
        }

        /// <summary>The cells shown; each becomes a child placed at its row and column.</summary>
        public IEnumerable<TableCell> ItemsSource
        {
            get { return _ItemsSource; }
            set
            {
                var oldCollection = _ItemsSource as INotifyCollectionChanged;
                if (oldCollection != null)
                    oldCollection.CollectionChanged -= OnCellsChanged;
                _ItemsSource = value;
                var newCollection = value as INotifyCollectionChanged;
                if (newCollection != null)
                    newCollection.CollectionChanged += OnCellsChanged;
                ClearSelection();
                ShowCells();
            }
        }

        void OnCellsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ShowCells();
        }

        void ShowCells()
        {
            foreach (var cell in Children.OfType<TableCell>().ToArray())
                cell.PreviewMouseLeftButtonDown -= OnCellMouseDown;
            Children.Clear();
            if (_ItemsSource == null)
                return;
            foreach (var cell in _ItemsSource)
            {
                var parent = LogicalTreeHelper.GetParent(cell) as Panel;
                if (parent != null)
                    parent.Children.Remove(cell);
                cell.PreviewMouseLeftButtonDown += OnCellMouseDown;
                Children.Add(cell);
            }
            ApplyRowBackgrounds();
        }

        void OnCellMouseDown(object sender, MouseButtonEventArgs e)
        {
            var cell = (TableCell)sender;
            var removed = _Selected.ToArray();
            if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0 && _Anchor != null && _ItemsSource != null)
            {
                int top = Math.Min(_Anchor.Row, cell.Row), left = Math.Min(_Anchor.Column, cell.Column);
                int bottom = Math.Max(_Anchor.Row + _Anchor.RowSpan, cell.Row + cell.RowSpan);
                int right = Math.Max(_Anchor.Column + _Anchor.ColumnSpan, cell.Column + cell.ColumnSpan);
                _Selected.Clear();
                _Selected.Add(new CellGrouping(_ItemsSource.Where(c => c.Row >= top && c.Row < bottom && c.Column >= left && c.Column < right)));
            }
            else
            {
                if ((Keyboard.Modifiers & ModifierKeys.Control) == 0)
                    _Selected.Clear();
                _Selected.Add(new CellGrouping(new[] { cell }));
                _Anchor = cell;
            }
            OnSelectionChanged(removed, _Selected.ToArray());
        }

        void ClearSelection()
        {
            if (_Selected.Count == 0)
                return;
            var removed = _Selected.ToArray();
            _Selected.Clear();
            OnSelectionChanged(removed, new object[0]);
        }

        void OnSelectionChanged(System.Collections.IList removed, System.Collections.IList added)
        {
            var handler = SelectionChanged;
            if (handler != null)
                handler(this, new SelectionChangedEventArgs(System.Windows.Controls.Primitives.Selector.SelectionChangedEvent, removed, added));
        }

        internal void OnCellFocused(TableCell cell)
        {
            var handler = TableCellFocused;
            if (handler != null)
                handler(this, new TableCellEventArgs(cell));
        }

        /// <summary>The table shows its alternating row colours while it is edited.</summary>
        public void EnterEditorModeUpdateAlternateRowColorProperties(bool alternate, Brush oddRowBrush, Brush evenRowBrush)
        {
            _Alternate = alternate;
            _OddRowBrush = oddRowBrush;
            _EvenRowBrush = evenRowBrush;
            ApplyRowBackgrounds();
        }

        public void DistributeRowsBackground()
        {
            ApplyRowBackgrounds();
        }

        public void RefreshRowsBackgroundAfterResize(GridLength[] rowHeights)
        {
            ApplyHeights(rowHeights);
        }

        public void RefreshRowsBackgroundAfterInsert(int insertedRow, GridLength[] rowHeights)
        {
            ApplyHeights(rowHeights);
        }

        public void RefreshRowsBackgroundAfterDelete(List<int> deletedRows, GridLength[] rowHeights)
        {
            ApplyHeights(rowHeights);
        }

        void ApplyHeights(GridLength[] rowHeights)
        {
            if (rowHeights != null)
                for (int i = 0; i < rowHeights.Length && i < RowDefinitions.Count; i++)
                    RowDefinitions[i].Height = rowHeights[i];
            ApplyRowBackgrounds();
        }

        void ApplyRowBackgrounds()
        {
            if (!_Alternate)
                return;
            foreach (var cell in Children.OfType<TableCell>())
            {
                if (cell.ReadLocalValue(BackgroundProperty) != DependencyProperty.UnsetValue && !ReferenceEquals(cell.Background, _OddRowBrush) && !ReferenceEquals(cell.Background, _EvenRowBrush))
                    continue;
                cell.Background = cell.Row % 2 == 0 ? _OddRowBrush : _EvenRowBrush;
            }
        }

        /// <summary>
        /// The sizes of rows (or columns) after the one at the index is given a new size: the others keep their proportions
        /// and share what remains of the total.
        /// </summary>
        public static double[] CalculateColumnRowResize(int index, double newSize, double totalSize, double[] currentSizes)
        {
            return CalculateColumnRowResize(new[] { index }, new[] { newSize }, totalSize, currentSizes);
        }

        /// <summary>The sizes after every row (or column) at the indexes is given the same new size.</summary>
        public static double[] CalculateColumnRowResize(int[] indexes, double newSize, double totalSize, double[] currentSizes)
        {
            return CalculateColumnRowResize(indexes, (indexes ?? new int[0]).Select(i => newSize).ToArray(), totalSize, currentSizes);
        }

        /// <summary>
        /// The sizes after the rows (or columns) at the indexes are given their new sizes (in the order of the indexes):
        /// the new sizes are kept (cut to the total), the others are scaled to fill what remains, in proportion to their
        /// current sizes (equally when they have none).
        /// </summary>
        public static double[] CalculateColumnRowResize(int[] indexes, double[] newSizes, double totalSize, double[] currentSizes)
        {
            if (currentSizes == null)
                throw new ArgumentNullException("currentSizes");
            indexes = indexes ?? new int[0];
            newSizes = newSizes ?? new double[0];
            var result = (double[])currentSizes.Clone();
            var fixedIndexes = new HashSet<int>();
            double fixedTotal = 0;
            for (int i = 0; i < indexes.Length && i < newSizes.Length; i++)
            {
                int index = indexes[i];
                if (index < 0 || index >= result.Length || !fixedIndexes.Add(index))
                    continue;
                result[index] = Math.Max(0, Math.Min(newSizes[i], totalSize - fixedTotal));
                fixedTotal += result[index];
            }
            var others = Enumerable.Range(0, result.Length).Where(i => !fixedIndexes.Contains(i)).ToArray();
            if (others.Length == 0)
                return result;
            double remaining = Math.Max(0, totalSize - fixedTotal);
            double othersTotal = others.Sum(i => Math.Max(0, currentSizes[i]));
            foreach (int i in others)
                result[i] = othersTotal > 0 ? remaining * Math.Max(0, currentSizes[i]) / othersTotal : remaining / others.Length;
            return result;
        }
    }
}
