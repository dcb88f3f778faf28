using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Daltemex.BackboneShared;
using Daltemex.Data;

namespace Daltemex.Controls
{
    /// <summary>
    /// A grid control supporting selection of items.  The grid scrolls horizontally and vertically with the ability to scroll
    /// well beyond the end of the scroll extents.
    /// </summary>
    public class FastGrid : MultiSelector
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FastGrid"/> class.
        /// </summary>
        public FastGrid()
        {
            // Items and headers drawn past the grid's bounds are clipped, including content
            // scrolled under the header area.
            ClipToBounds = true;

            // Define a specialized scroll style to wire a scroll changed event.
            Style scrollViewerStyle = new Style(typeof(ScrollViewer));
            // The handler is attached through an implicit style in the grid's resources, so any
            // ScrollViewer in the template picks it up without being named.
            scrollViewerStyle.Setters.Add(new EventSetter(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(ScrollChanged)));
            Resources.Add(typeof(ScrollViewer), scrollViewerStyle);

            // Wire a notification of the FastGridPanel to get an "EmptyCellSelected" event
            FrameworkElementFactory grid = new FrameworkElementFactory(typeof(FastGridPanel));
            // The panel raises the event for clicks on cells that have no item, which the grid
            // turns into CellSelected.
            grid.AddHandler(FastGridPanel.EmptyCellSelectedEvent, new CellSelectedRoutedEventHandler(EmptyCellSelected));
            ItemsPanel = new ItemsPanelTemplate(grid);

            // A static style loaded in the static constructor; a local Style set later replaces it
            // entirely.
            Style = _GridStyle;

            _HeaderBrush = Brushes.LightGray;
            // The pen takes the Foreground value current at construction; a later change to
            // Foreground does not update the lines.
            _LinePen = new Pen(Foreground, 0.5);
            _CurrentXOffset = _CurrentYOffset = 0;
            // The typeface is built once from the font properties current at construction; later
            // font changes only affect FontSize, which is read on every render.
            _HeaderTypeFace = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);
        }

        #endregion

        #region Delegates

        /// <summary>
        /// Lets SelectCell be queued on the dispatcher with the cell as its argument.
        /// </summary>
        private delegate IGridCell SelectCellHandler(CellLocation cell);

        #endregion

        #region Public Events

        /// <summary>
        /// Occurs when a cell selection changes.  Includes cells from the "Data" property or
        /// any other region in the chart area.
        /// </summary>
        public event CellSelectedRoutedEventHandler CellSelected {
            add { AddHandler(CellSelectedEvent, value); }
            remove { RemoveHandler(CellSelectedEvent, value); }
        }

        /// <summary>
        /// Identifies the <see cref="CellSelected"/> routed event.
        /// </summary>
        public static readonly RoutedEvent CellSelectedEvent;

        #endregion

        #region Public Dependency Properties

        /// <summary>
        /// Gets or sets the size of the header regions on the left and bottom of the details display.
        /// </summary>
        public double HeaderSize {
            get { return (double)GetValue(HeaderSizeProperty); }
            set { SetValue(HeaderSizeProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="HeaderSize"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderSizeProperty;

        #endregion

        #region Support Routines - Selection

        /// <summary>
        /// Occurs when the "FastGridPanel" routes an "EmptyCellSelected" event to this control.
        /// Raises the "CellSelected" event for the cell and then tries to select it.
        /// </summary>
        private void EmptyCellSelected(object sender, CellSelectedRoutedEventArgs e)
        {
            // CellSelected is raised right away for the empty cell, before any item can be
            // selected.
            RaiseEvent(new CellSelectedRoutedEventArgs(CellSelectedEvent, this, e.Cell));

            // The OnSelectionChanged event won't happen on empty cells, so just call
            // it here.
            Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new SelectCellHandler(SelectCell), e.Cell);
        }

        /// <summary>
        /// Attempts to select a cell in the grid.
        /// </summary>
        private IGridCell SelectCell(CellLocation cell)
        {
            // Locate the cell in the data
            foreach (object candidate in Items)
            {
                // Items that do not implement IGridCell are skipped and can never be chosen here.
                IGridCell item = candidate as IGridCell;
                // The first match wins; if several items share a location, only the earliest in
                // Items is selected.
                if (item != null && item.Location == cell)
                {
                    // Select it
                    SelectedItem = item;
                    return item;
                }
            }
            // Null means no item sits at the cell; selection stays unchanged.
            return null;
        }

        #endregion

        #region UI Event Overrides

        /// <summary>
        /// Arrow keys move the selection only when the selected item is an IGridCell and nothing in
        /// this focus scope has logical focus; otherwise every key passes through untouched.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            IInputElement focusedElement = FocusManager.GetFocusedElement(this);
            IGridCell selectedCell = SelectedItem as IGridCell;
            if (selectedCell != null && focusedElement == null)
            {
                CellLocation newCell = selectedCell.Location;
                switch (e.Key)
                {
                    case Key.Up:
                        // Rows and columns are 1-based here: movement stops at row 1 and column 1,
                        // while Down and Right have no upper limit.
                        if (selectedCell.Location.IsValid && selectedCell.Location.Row > 1)
                            newCell = new CellLocation(selectedCell.Location.Row - 1, selectedCell.Location.Column);
                        break;
                    case Key.Down:
                        if (selectedCell.Location.IsValid)
                            newCell = new CellLocation(selectedCell.Location.Row + 1, selectedCell.Location.Column);
                        break;
                    case Key.Left:
                        if (selectedCell.Location.IsValid)
                        {
                            if (selectedCell.Location.Column > 1)
                                newCell = new CellLocation(selectedCell.Location.Row, selectedCell.Location.Column - 1);
                        }
                        break;
                    case Key.Right:
                        if (selectedCell.Location.IsValid)
                            newCell = new CellLocation(selectedCell.Location.Row, selectedCell.Location.Column + 1);
                        break;
                    default:
                        // Keys other than the arrows leave the event unhandled and are passed on.
                        return;
                }
                // Moving onto an empty cell raises CellSelected for it directly and queues another
                // selection attempt, the same as a click on an empty cell.
                if (SelectCell(newCell) == null)
                {
                    RaiseEvent(new CellSelectedRoutedEventArgs(CellSelectedEvent, this, newCell));

                    // The OnSelectionChanged event won't happen on empty cells, so just call
                    // it here.
                    Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new SelectCellHandler(SelectCell), newCell);
                }
                // Arrow keys are consumed even when the location is invalid or at the edge and the
                // selection does not move.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Renders the row/column header regions.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Draw header backgrounds
            drawingContext.DrawRectangle(_HeaderBrush, _LinePen, new Rect(0, 0, RenderSize.Width, HeaderSize));
            // Both header bands are drawn from the origin, so the top band runs full width and the
            // left band runs full height, over whatever is behind them.
            drawingContext.DrawRectangle(_HeaderBrush, _LinePen, new Rect(0, 0, HeaderSize, RenderSize.Height));

            // Draw column headers
            int currentColumn = (int)(_CurrentXOffset / ColumnWidth);
            int index = currentColumn;
            // Example: an offset of 250 and header 20 gives -50 + 21 = -29, so the partly scrolled
            // column starts left of the header and is covered by it.
            double visualColumn = -_CurrentXOffset % ColumnWidth + HeaderSize + 1;
            // Columns are drawn until past the right edge, so the header goes on without limit
            // however far the view has scrolled.
            while (visualColumn < RenderSize.Width)
            {
                drawingContext.DrawLine(_LinePen,
                    new Point(visualColumn, 0),
                    new Point(visualColumn, HeaderSize));
                // A new FormattedText is built for every visible header on each render, using the
                // culture-dependent constructor available in this framework.
                FormattedText nameText = new FormattedText(GetColumnString(index), CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                    _HeaderTypeFace, FontSize, Foreground);
                drawingContext.DrawText(nameText,
                    new Point(visualColumn + (ColumnWidth - nameText.Width) / 2, (HeaderSize - nameText.Height)/2));
               
                index++;
                visualColumn += ColumnWidth;
            }

            // Draw row headers
            int currentRow = (int)(_CurrentYOffset / RowHeight);
            // Row labels are 1-based, unlike the 0-based column index: an offset of 45 with height
            // 20 starts at row index 2, labelled "3".
            int indsex = currentRow + 1;
            double visualRow = -_CurrentYOffset % RowHeight + HeaderSize + 1;
            while (visualRow < RenderSize.Height)
            {
                drawingContext.DrawLine(_LinePen,
                    new Point(0, visualRow),
                    new Point(HeaderSize, visualRow));
                FormattedText nameText = new FormattedText(indsex.ToString(), CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                    _HeaderTypeFace, FontSize, Foreground);
                drawingContext.DrawText(nameText,
                    new Point((HeaderSize - nameText.Width) / 2, visualRow + (RowHeight - nameText.Height)/2));
                indsex++;
                visualRow += RowHeight;
            }

            // The corner square is drawn last so it covers where the column and row headers
            // overlap.
            drawingContext.DrawRectangle(_HeaderBrush, _LinePen, new Rect(0, 0, HeaderSize, HeaderSize));
        }

        /// <summary>
        /// Converts an integer to a column name string (base 26).
        /// </summary>
        private String GetColumnString(int column)
        {
            // Bijective base 26 with 0 as "A": 0 gives "A", 25 gives "Z", 26 gives "AA", 701 gives
            // "ZZ", 702 gives "AAA". A negative input returns an empty string.
            StringBuilder text = new StringBuilder();
            for (; column >= 0; column /= 26, column--)
            {
                int remainder = column % 26;
                // Taking off the remainder before the division leaves an exact multiple of 26; the
                // decrement in the loop step then moves to the next letter.
                column -= remainder;
                text.Insert(0, (char)('A' + remainder));
            }
            return text.ToString();
        }

        /// <summary>
        /// Occurs when the scroll viewer scrolls.
        /// </summary>
        private void ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Only the offsets are stored; the headers are redrawn from them in OnRender, not
            // repositioned.
            _CurrentXOffset = e.HorizontalOffset;
            _CurrentYOffset = e.VerticalOffset;

            InvalidateVisual();
        }

        /// <summary>
        /// Returns an instance of a "GridItem" for an "Item".
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Each generated container is a GridItem, which keeps the Location of an IGridCell
            // held as its content.
            return new GridItem();
        }

        /// <summary>
        /// Returns true if the item is a "GridItem".
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // A GridItem added directly to Items is used as its own container instead of being
            // wrapped.
            return item is GridItem;
        }

        /// <summary>
        /// Occurs when selection changes.  We need to notify our owner of this event.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            // Only a single selected IGridCell raises CellSelected; other items and cleared
            // selections raise nothing here.
            IGridCell gridCell = SelectedItem as IGridCell;
            if (gridCell != null)
                RaiseEvent(new CellSelectedRoutedEventArgs(CellSelectedEvent, this, gridCell.Location));
        }

        #endregion

        /// <summary>
        /// Occurs when an item in the selector is clicked on.
        /// </summary>
        internal void NotifyGridItemClicked(GridItem gridItem, MouseButton mouseButton)
        {
        }

        #region Private Fields

        // Current horizontal/vertical offset in scroll viewer
        private double _CurrentXOffset, _CurrentYOffset;

        // Colors for headers and lines
        private Brush _HeaderBrush;
        private Pen _LinePen;

        // For rendering header text
        private Typeface _HeaderTypeFace;

        /// <summary>
        /// Fixed row and column sizes used for header layout; they must match the size of the cells
        /// the panel lays out, or the headers drift out of line with the cells.
        /// </summary>
        private const double RowHeight = 20;
        private const double ColumnWidth = 100;

        private static Style _GridStyle;
        #endregion

        #region Miscellaneous Support Routines

        static FastGrid()
        {
            CellSelectedEvent = EventManager.RegisterRoutedEvent("CellSelected", RoutingStrategy.Bubble, typeof(CellSelectedRoutedEventHandler), typeof(FastGrid));
            HeaderSizeProperty = DependencyProperty.Register("HeaderSize", typeof(double), typeof(FastGrid),
                new FrameworkPropertyMetadata(RowHeight, FrameworkPropertyMetadataOptions.AffectsRender));

            // Load the grid style from "FastGridResources.xaml"
            ResourceDictionary resources = Application.LoadComponent(new Uri("/Daltemex.Controls;Component/FastGridResources.xaml", UriKind.Relative)) as ResourceDictionary;
            _GridStyle = resources["FastGridStyle"] as Style;
        }

        #endregion
    }

    /// <summary>
    /// This represents an "Item" in a "FastGrid".  We control an IGridCell object.
    /// </summary>
    internal class GridItem : ContentControl
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GridItem"/> class.
        /// </summary>
        public GridItem()
        {
            // Starts invalid until an IGridCell becomes the content.
            Location = CellLocation.InvalidLocation;
        }

        #endregion

        #region Internal Properties

        /// <summary>
        /// Gets the "Location" of the cell in the parent FastGrid. This comes
        /// from an "IGridCell" class if its the content of this "Item".
        /// </summary>
        internal CellLocation Location { get; private set; }

        #endregion

        #region Property Changed

        /// <summary>
        /// Occurs when "Content" changes.
        /// </summary>
        private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridItem gridItem = d as GridItem;
            // Location is taken when the content is assigned; a later change to the cell's own
            // Location is not picked up here.
            IGridCell cell = e.NewValue as IGridCell;
            if (cell != null)
                gridItem.Location = cell.Location;
            else
                gridItem.Location = CellLocation.InvalidLocation;
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Identifies the "Selected" routed event.
        /// </summary>
        public static readonly RoutedEvent SelectedEvent;

        /// <summary>
        /// Identifies the "Unselected" routed event.
        /// </summary>
        public static readonly RoutedEvent UnselectedEvent;

        /// <summary>
        /// Occurs when the item has been selected.
        /// </summary>
        public event RoutedEventHandler Selected
        {
            add { AddHandler(SelectedEvent, value); }
            remove { RemoveHandler(SelectedEvent, value); }
        }

        /// <summary>
        /// Occurs when an item is no longer selected.
        /// </summary>
        public event RoutedEventHandler Unselected
        {
            add { AddHandler(UnselectedEvent, value); }
            remove { RemoveHandler(UnselectedEvent, value); }
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Identifies the "IsSelected" dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty;

        /// <summary>
        /// Gets or sets a value that indicates whether the item is selected.
        /// </summary>
        [Category("Appearance")]
        [Bindable(true)]
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        #endregion

        #region Public Static Methods/Events/Properties

        /// <summary>
        /// Static class initializer.
        /// </summary>
        static GridItem()
        {
            // Shares the Selector property so that the MultiSelector parent can set selection on
            // the container.
            IsSelectedProperty = Selector.IsSelectedProperty.AddOwner(typeof(GridItem),
                new FrameworkPropertyMetadata(false,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal,
                    OnIsSelectedChanged));

            SelectedEvent = Selector.SelectedEvent.AddOwner(typeof(GridItem));
            UnselectedEvent = Selector.UnselectedEvent.AddOwner(typeof(GridItem));

            // Register a listener to keep the cell location of the "Content" up to date.
            ContentProperty.OverrideMetadata(typeof(GridItem), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, OnContentChanged));

            // Does the item support directional keyboard navigation between other items?
            KeyboardNavigation.DirectionalNavigationProperty.OverrideMetadata(typeof(GridItem), new FrameworkPropertyMetadata(KeyboardNavigationMode.Once));

            // Does the item support navigation to other focusable controls from within? Either "Local" of "None".
            // A "Continue" or "Cycle" would take you to other focusable controls past the items. We want to see the
            // entire document before navigating anywhere else. A "Contained" or "Once" prevents navigation even
            // to other controls within the item, which is not what we want.
            KeyboardNavigation.TabNavigationProperty.OverrideMetadata(typeof(GridItem), new FrameworkPropertyMetadata(KeyboardNavigationMode.Local));
        }

        #endregion

        #region Support Routines

        /// <summary>
        /// Handles a request to make item selected or unselected.
        /// </summary>
        private void HandleIsSelectedChanged(bool newValue, RoutedEventArgs e)
        {
            RaiseEvent(e);
        }

        /// <summary>
        /// Handles the mouse clicks.
        /// </summary>
        private void HandleMouseButtonDown(MouseButton mouseButton)
        {
            // Focus this item if possible; if this succeeds the container will
            // receive a notification and set the IsFocused property
            if (Focus())
            {
                // Notify owner that we were clicked
                FastGrid parent = ParentFastGrid;
                if (parent != null)
                    parent.NotifyGridItemClicked(this, mouseButton);
            }
        }

        /// <summary>
        /// Called when the value of the "IsSelected" dependency property changes.
        /// </summary>
        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridItem GridItem = d as GridItem;
            if ((bool)e.NewValue)
                GridItem.OnSelected(new RoutedEventArgs(Selector.SelectedEvent, GridItem));
            else
                GridItem.OnUnselected(new RoutedEventArgs(Selector.UnselectedEvent, GridItem));
        }

        #endregion

        #region UI Event Overrides

        /// <summary>
        /// Occurs when the left mouse button does down.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                HandleMouseButtonDown(MouseButton.Left);
            }
            base.OnMouseLeftButtonDown(e);
        }

        /// <summary>
        /// Occurs when the right mouse button goes down.
        /// </summary>
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                HandleMouseButtonDown(MouseButton.Right);
            }
            base.OnMouseRightButtonDown(e);
        }

        /// <summary>
        /// Occurs when the item has been selected.
        /// </summary>
        protected virtual void OnSelected(RoutedEventArgs e)
        {
            HandleIsSelectedChanged(true, e);
        }

        /// <summary>
        /// Occurs when an item is no longer selected.
        /// </summary>
        protected virtual void OnUnselected(RoutedEventArgs e)
        {
            HandleIsSelectedChanged(false, e);
        }

        /// <summary>
        /// Occurs when the visual parent is changed.
        /// </summary>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            // Has parent been removed?
            ItemsControl focusParent = null;
            if (VisualTreeHelper.GetParent(this) == null)
            {
                // The former owner is saved so focus can go back to the grid after this item
                // leaves the tree.
                if (IsKeyboardFocusWithin)
                    focusParent = ItemsControl.GetItemsOwner(oldParent);
            }
            else
            {
                // Might be part of container re-use; check against dataItem
                FastGrid parentGrid = ParentFastGrid;
                if (parentGrid != null && !IsSelected)
                {
                    // Check selection state
                    object dataItem = parentGrid.ItemContainerGenerator.ItemFromContainer(this);
                    if (dataItem != null)
                    {
                        // A reused container may be picked up from the grid's selection; it is
                        // only ever set to selected here, never cleared.
                        if (parentGrid.SelectedItems.Contains(dataItem))
                            IsSelected = true;
                    }
                }
            }

            // Do normal processing
            base.OnVisualParentChanged(oldParent);

            // Select parent
            if (focusParent != null)
                focusParent.Focus();
        }
        #endregion

        #region Support Routines

        /// <summary>
        /// Gets the selector that contains this "GridItem".
        /// </summary>
        private FastGrid ParentFastGrid
        {
            get { return ParentSelector as FastGrid; }
        }

        /// <summary>
        /// Gets the parent container the "Item" is in, typically when playing in a grid control.
        /// </summary>
        internal Selector ParentSelector
        {
            get { return ItemsControl.ItemsControlFromItemContainer(this) as Selector; }
        }

        #endregion
    }
}
