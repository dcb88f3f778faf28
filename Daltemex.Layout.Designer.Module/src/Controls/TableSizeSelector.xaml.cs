using System;
using System.Windows;
using System.Windows.Input;
using DevComponents.WpfRibbon;

namespace Daltemex.Presentation.Design.Controls
{
    /// <summary>
    /// Provides a row/column selection tool for the RibbonToggleButton control.
    /// </summary>
    public partial class TableSizeSelector
    {
        #region Constructors

        static TableSizeSelector()
        {
            RowsProperty = DependencyProperty.Register("Rows", typeof(int), typeof(TableSizeSelector), new UIPropertyMetadata(0, RowsPropertyChanged));
            ColumnsProperty = DependencyProperty.Register("Columns", typeof(int), typeof(TableSizeSelector), new UIPropertyMetadata(0, ColumnsPropertyChanged));
        }

        #endregion

        #region Fields

        /// <summary>
        /// DependencyProperty for the Rows property.
        /// </summary>
        public static readonly DependencyProperty RowsProperty;

        /// <summary>
        /// DependencyProperty for the Columns property.
        /// </summary>
        public static readonly DependencyProperty ColumnsProperty;

        /// <summary>
        /// True once a click has picked a size, so leaving the grid keeps Rows and Columns for the
        /// caller to read.
        /// </summary>
        private bool _ResetNeeded;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the number of rows selected.
        /// </summary>
        public int Rows
        {
            get { return (int)GetValue(RowsProperty); }
            set { SetValue(RowsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the number of columns selected.
        /// </summary>
        public int Columns
        {
            get { return (int)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a <see cref="TableSizeSelector"/> instance.
        /// </summary>
        public TableSizeSelector()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        private static void RowsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TableSizeSelector tss = d as TableSizeSelector;
            tss.OnRowsChanged((int)e.NewValue);
        }

        private static void ColumnsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TableSizeSelector tss = d as TableSizeSelector;
            tss.OnColumnsChanged((int)e.NewValue);
        }

        private void OnRowsChanged(int newValue)
        {
            // Each cell is 19 pixels, matching the tile size of the background brush; 3 rows gives
            // a height of 57.
            _SelectionRectangle.Height = (newValue * 19);
            UpdateHeader();
        }

        private void UpdateHeader()
        {
            if ((Rows == 0) || (Columns == 0))
            {
                _HeaderText.Text = Properties.Resources.InsertTable;
            }
            else
            {
                // Arguments are passed columns first, then rows.
                _HeaderText.Text = string.Format(Properties.Resources.InsertTableDimensionFeedback, Columns, Rows);
            }
        }

        private void OnColumnsChanged(int newValue)
        {
            _SelectionRectangle.Width = (newValue * 19);
            UpdateHeader();
        }

        /// <summary>
        /// Called before the <see cref="UIElement.MouseLeftButtonDown"/> event on this <see cref="UIElement"/>.
        /// </summary>
        /// <param name="e">we need this! :)</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            ButtonDropDown parentMenu = VisualUtils.FindLogicalAncestor<ButtonDropDown>(this);
            // Set before the popup is closed, because closing it can raise MouseLeave, which would
            // otherwise clear the selection.
            _ResetNeeded = true;
            if (parentMenu != null)
            {
                parentMenu.IsPopupOpen = false;
            }
        }

        /// <summary>
        /// Raises the <see cref="UIElement.MouseEnter"/> routed event.
        /// </summary>
        /// <param name="e">we need this! :)</param>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            // Entering again re-arms the clear on leave, so a click-chosen size lasts only until
            // the pointer comes back.
            _ResetNeeded = false;
        }

        /// <summary>
        /// Raises the <see cref="UIElement.MouseLeave"/> routed event.
        /// </summary>
        /// <param name="e">we need this! :)</param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if (!_ResetNeeded)
            {
                Rows = 0;
                Columns = 0;
            }
        }

        /// <summary>
        /// Called before the <see cref="UIElement.MouseMove"/> event on this <see cref="UIElement"/>.
        /// </summary>
        /// <param name="e">we need this! :)</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Measured from the selection rectangle, which is anchored at the grid's top-left, so
            // the position counts from the first cell.
            Point p = e.GetPosition(_SelectionRectangle);
            if (p.Y > 0)
            {
                // Partial cells round up and the count is capped at 8 rows; for example Y = 20
                // gives 2 rows and Y = 200 gives 8.
                Rows = Math.Min((Int32)Math.Ceiling(p.Y / 19), 8);
            }
            else
            {
                Rows = 0;
            }
            if (p.X > 0)
            {
                // Same rule for columns, capped at 10; X = 19 gives exactly 1 column.
                Columns = Math.Min((Int32)Math.Ceiling(p.X / 19), 10);
            }
            else
            {
                Columns = 0;
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Each time the dropdown opens, the selection starts again from empty.
            if (IsVisible)
            {
                Rows = 0;
                Columns = 0;
            }
        }

        #endregion
    }
}
