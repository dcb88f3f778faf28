using Daltemex.Presentation.Actions;
using Daltemex.Presentation.Zones;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Daltemex.Presentation.Design
{
	abstract class TableWrapper : DependencyObject
	{
		/// <summary>
		/// Identifies the CellShading dependency property.
		/// </summary>
		public static readonly DependencyProperty CellShadingProperty =
			DependencyProperty.Register("CellShading", typeof(Brush), typeof(TableWrapper),
				new UIPropertyMetadata(null, CellShadingPropertyChanged));

		/// <summary>
		/// Identifies the CellLineBrush dependency property.
		/// </summary>
		public static readonly DependencyProperty CellLineBrushProperty =
			DependencyProperty.Register("CellLineBrush", typeof(Brush), typeof(TableWrapper),
				new UIPropertyMetadata(Brushes.White, CellLineBrushPropertyChanged));

		/// <summary>
		/// Identifies the CellBorders dependency property.
		/// </summary>
		public static readonly DependencyProperty CellBordersProperty =
			DependencyProperty.Register("CellBorders", typeof(CellBorders?), typeof(TableWrapper),
				new UIPropertyMetadata(null, CellBordersPropertyChanged));

		/// <summary>
		/// Identifies the CellBorderThickness dependency property.
		/// </summary>
		public static readonly DependencyProperty CellBorderThicknessProperty =
			DependencyProperty.Register("CellBorderThickness", typeof(double), typeof(TableWrapper),
				new UIPropertyMetadata((double)1, CellBorderThicknessPropertyChanged));

		/// <summary>
		/// Identifies the CellBorderStyle dependency property.
		/// </summary>
		public static readonly DependencyProperty CellBorderStyleProperty =
			DependencyProperty.Register("CellBorderStyle", typeof(DashStyle), typeof(TableWrapper),
				new UIPropertyMetadata(DashStyles.Solid, CellBorderStylePropertyChanged));

		/// <summary>
		/// Identifies the CellPadding dependency property.
		/// </summary>
		public static readonly DependencyProperty CellPaddingProperty =
			DependencyProperty.Register("CellPadding", typeof(Thickness?), typeof(TableWrapper),
				new UIPropertyMetadata(null, CellPaddingPropertyChanged));

		/// <summary>
		/// Gets if the table's row and column sizes can be set by the designer.
		/// </summary>
		public abstract bool RowColumnSizeEnabled { get; }

		/// <summary>
		/// Gets if the TableWrapper is currently updating.
		/// </summary>
		protected bool IsUpdating { get; private set; }

		/// <summary>
		/// Gets or sets the cell shading property.
		/// </summary>
		public Brush CellShading
		{
			get { return (Brush)GetValue(CellShadingProperty); }
			set { SetValue(CellShadingProperty, value); }
		}

		/// <summary>
		/// Gets or sets the line brush to use when drawing the border of a cell.
		/// </summary>
		public Brush CellLineBrush
		{
			get { return (Brush)GetValue(CellLineBrushProperty); }
			set { SetValue(CellLineBrushProperty, value); }
		}

		/// <summary>
		/// Gets or sets which cell borders are visible.
		/// </summary>
		public CellBorders? CellBorders
		{
			get { return (CellBorders?)GetValue(CellBordersProperty); }
			set { SetValue(CellBordersProperty, value); }
		}

		/// <summary>
		/// Gets or sets the cell border thickness.
		/// </summary>
		public double CellBorderThickness
		{
			get { return (double)GetValue(CellBorderThicknessProperty); }
			set { SetValue(CellBorderThicknessProperty, value); }
		}

		/// <summary>
		/// Gets or sets the cell border style.
		/// </summary>
		public DashStyle CellBorderStyle
		{
			get { return (DashStyle)GetValue(CellBorderStyleProperty); }
			set { SetValue(CellBorderStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the cell padding.
		/// </summary>
		public Thickness? CellPadding
		{
			get { return (Thickness?)GetValue(CellPaddingProperty); }
			set { SetValue(CellPaddingProperty, value); }
		}

		/// <summary>
		/// Called by derived classes to begin a non-user update.
		/// </summary>
		protected void BeginInternalUpdate()
		{
			// Updates cannot nest; a second Begin before End throws. While an update is active,
			// the property-changed callbacks below skip their notifications, so derived classes
			// can set these properties from cell state without re-applying them to the cells.
			if (IsUpdating)
				throw new InvalidOperationException("Already editing.");

			IsUpdating = true;
		}

		/// <summary>
		/// Called by derived classes to end a non-user update.
		/// </summary>
		protected void EndInternalUpdate()
		{
			// This is not guarded, so calling End without a matching Begin simply clears the flag.
			IsUpdating = false;
		}

		/// <summary>
		/// Called when the cell shading property has changed.
		/// </summary>
		/// <param name="newValue">The new value of the property.</param>
		/// <param name="oldValue">The old value of the property.</param>
		protected virtual void OnCellShadingPropertyChanged(Brush newValue, Brush oldValue) { }

		/// <summary>
		/// Called when the cell border property has changed.
		/// </summary>
		/// <param name="newValue">The new value of the property.</param>
		/// <param name="oldValue">The old value of the property.</param>
		protected virtual void OnCellBordersPropertyChanged(CellBorders? newValue, CellBorders? oldValue) { }

		/// <summary>
		/// Called when the cell padding property has changed.
		/// </summary>
		/// <param name="newValue">The new value of the property.</param>
		/// <param name="oldValue">The old value of the property.</param>
		protected virtual void OnCellPaddingPropertyChanged(Thickness? newValue, Thickness? oldValue) { }

		/// <summary>
		/// Updates the value of the cell-related border properties.
		/// </summary>
		protected virtual void UpdateBorderProperty() { }

		/// <summary>
		/// Gets the set of <see cref="CellBorders"/> on the specified groups.
		/// </summary>
		/// <param name="groups">The groupings to be evaluated.</param>
		/// <returns>A set of <see cref="CellBorders"/> if the borders are consistent on all groups; otherwise, <c>null</c>.</returns>
		protected CellBorders? GetCurrentBorders(IEnumerable<CellGrouping> groups)
		{
			CellBorder currentDefaultBorder = new CellBorder(CellLineBrush, CellBorderThickness, CellBorderStyle);
			// The starting flags are chosen from the current thickness, so a zero thickness means
			// "None" and each mismatching edge below can only clear flags, never add them.
			CellBorders borders = currentDefaultBorder.Thickness == 0 ? Design.CellBorders.None : Design.CellBorders.All;
			Boolean uniformCellBorders = true;

			Boolean hasHorizontalDivisions = false;
			Boolean hasVerticalDivisions = false;

			foreach (CellGrouping group in groups)
			{
				foreach (TableCell cell in group.Cells)
				{
					if (cell.Row == group.Row)
					{
						// A border counts as present only when it matches brush, thickness and
						// style exactly; a differing colour alone clears the flag.
						if (cell.TopBorder != currentDefaultBorder)
							borders &= ~(Design.CellBorders.Top);
						if (cell.TopBorder.Thickness != 0)
							uniformCellBorders = false;
					}

					if ((cell.Row + cell.RowSpan) == (group.Row + group.RowCount))
					{
						if (currentDefaultBorder != cell.BottomBorder)
							borders &= ~(Design.CellBorders.Bottom);
						if (cell.BottomBorder.Thickness != 0)
							uniformCellBorders = false;
					}

					if (cell.Column == group.Column)
					{
						if (cell.LeftBorder != currentDefaultBorder)
							borders &= ~(Design.CellBorders.Left);
						if (cell.LeftBorder.Thickness != 0)
							uniformCellBorders = false;
					}

					if ((cell.Column + cell.ColumnSpan) == (group.Column + group.ColumnCount))
					{
						if (cell.RightBorder != currentDefaultBorder)
							borders &= ~(Design.CellBorders.Right);
						if (cell.RightBorder.Thickness != 0)
							uniformCellBorders = false;
					}

					// Interior edges exist only when a cell is narrower than its group. Such an
					// edge's left border is checked if the cell is not in the first column, and
					// its right border if the cell does not reach the last column.
					if (cell.ColumnSpan < group.ColumnCount)
					{
						if (cell.Column > group.Column)
						{
							hasVerticalDivisions = true;
							if (cell.LeftBorder != currentDefaultBorder)
								borders &= ~(Design.CellBorders.VerticalCenter);
							if (cell.LeftBorder.Thickness != 0)
								uniformCellBorders = false;
						}
						if ((cell.Column + cell.ColumnSpan) < (group.Column + group.ColumnCount))
						{
							hasVerticalDivisions = true;
							if (cell.RightBorder != currentDefaultBorder)
								borders &= ~(Design.CellBorders.VerticalCenter);
							if (cell.RightBorder.Thickness != 0)
								uniformCellBorders = false;
						}
					}

					if (cell.RowSpan < group.RowCount)
					{
						if (cell.Row > group.Row)
						{
							hasHorizontalDivisions = true;

							if (cell.TopBorder != currentDefaultBorder)
								borders &= ~(Design.CellBorders.HorizontalCenter);
							if (cell.TopBorder.Thickness != 0)
								uniformCellBorders = false;
						}

						if ((cell.Row + cell.RowSpan) < (group.Row + group.RowCount))
						{
							hasHorizontalDivisions = true;

							if (cell.BottomBorder != currentDefaultBorder)
								borders &= ~(Design.CellBorders.HorizontalCenter);
							if (cell.BottomBorder.Thickness != 0)
								uniformCellBorders = false;
						}
					}
				}
			}

			// Without any interior edges, the center flags would otherwise survive from the
			// initial "All" and report dividers that do not exist.
			if (!hasVerticalDivisions)
				borders &= ~(Design.CellBorders.VerticalCenter);

			if (!hasHorizontalDivisions)
				borders &= ~(Design.CellBorders.HorizontalCenter);

			// An empty group set, or one where every border is at its default, returns the
			// starting flags unchanged. Null is returned only when some border has a non-zero
			// thickness and yet no flag survived, which signals a mixed state rather than a
			// uniform "no borders".
			return !uniformCellBorders && borders == Design.CellBorders.None ? default(CellBorders?) : borders;
		}

		/// <summary>
		/// Sets the <see cref="CellBorders"/> on the specified groups.
		/// </summary>
		/// <param name="groups">The groupings to be updated.</param>
		/// <param name="newValue">The new value of the borders.</param>
		/// <param name="oldValue">The old value of the borders.</param>
		protected void SetBorders(IEnumerable<CellGrouping> groups, CellBorders? newValue, CellBorders? oldValue)
		{
			if (newValue.HasValue)
			{
				CellBorders borders = newValue.Value;
				Double thickness = CellBorderThickness;
				Brush brush = CellLineBrush;
				DashStyle style = CellBorderStyle;

				// Only edges whose flag differs from the old value are touched, so untouched edges
				// keep their existing brush and style. With a null old value every edge is
				// written, so set flags are drawn and clear flags are turned off, e.g. new
				// Top|Left with old null draws top and left and clears the rest.
				CellBorders changed = oldValue.HasValue ? (CellBorders)((Int32)borders ^ (Int32)oldValue.Value) : Design.CellBorders.All;
				// A changed flag that is also set gets the current thickness. A changed flag that
				// is clear gets thickness 0, which turns that edge off.
				CellBorders enabled = borders & changed;
				foreach (CellGrouping group in groups)
				{
					foreach (TableCell cell in group.Cells)
					{
						// The outer edge takes precedence. A cell on the group's first row is
						// never treated as an interior top edge, even when HorizontalCenter also
						// changed.
						if ((changed & Design.CellBorders.Top) != 0 && cell.Row == group.Row)
						{
							Double borderThickness = (enabled & Design.CellBorders.Top) != 0 ? thickness : 0;
							cell.TopBorder = new CellBorder(brush, borderThickness, style);
						}

						else if ((changed & Design.CellBorders.HorizontalCenter) == Design.CellBorders.HorizontalCenter && cell.RowSpan < group.RowCount && cell.Row > group.Row)
						{
							Double borderThickness = (enabled & Design.CellBorders.HorizontalCenter) != 0 ? thickness : 0;
							cell.TopBorder = new CellBorder(brush, borderThickness, style);
						}

						if ((changed & Design.CellBorders.Bottom) != 0 && (cell.Row + cell.RowSpan) == (group.Row + group.RowCount))
						{
							cell.BottomBorder = new CellBorder(brush, (enabled & Design.CellBorders.Bottom) != 0 ? thickness : 0, style);
						}

						else if ((changed & Design.CellBorders.HorizontalCenter) == Design.CellBorders.HorizontalCenter && cell.RowSpan < group.RowCount && (cell.Row + cell.RowSpan) < (group.Row + group.RowCount))
						{
							cell.BottomBorder = new CellBorder(brush, (enabled & Design.CellBorders.HorizontalCenter) != 0 ? thickness : 0, style);
						}

						if ((changed & Design.CellBorders.Left) != 0 && cell.Column == group.Column)
						{
							cell.LeftBorder = new CellBorder(brush, (enabled & Design.CellBorders.Left) != 0 ? thickness : 0, style);
						}

						else if ((changed & Design.CellBorders.VerticalCenter) == Design.CellBorders.VerticalCenter && cell.ColumnSpan < group.ColumnCount && cell.Column > group.Column)
						{
							cell.LeftBorder = new CellBorder(brush, (enabled & Design.CellBorders.VerticalCenter) != 0 ? thickness : 0, style);
						}

						if ((changed & Design.CellBorders.Right) != 0 && ((cell.Column + cell.ColumnSpan) == (group.Column + group.ColumnCount)))
						{
							cell.RightBorder = new CellBorder(brush, (enabled & Design.CellBorders.Right) != 0 ? thickness : 0, style);
						}

						else if ((changed & Design.CellBorders.VerticalCenter) == Design.CellBorders.VerticalCenter && cell.ColumnSpan < group.ColumnCount && ((cell.Column + cell.ColumnSpan) < (group.Column + group.ColumnCount)))
						{
							cell.RightBorder = new CellBorder(brush, (enabled & Design.CellBorders.VerticalCenter) != 0 ? thickness : 0, style);
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets the value of the specified dependency property.
		/// </summary>
		/// <param name="cells">The cells to query the property value of.</param>
		/// <param name="property">The property.</param>
		/// <returns>The value of the property if all cells have the property value; otherwise, <c>null</c>.</returns>
		protected Object GetProperty(IEnumerable<TableCell> cells, DependencyProperty property)
		{
			// An empty sequence and a null value on the first cell both yield null, the same
			// result as disagreeing cells.
			TableCell firstCell = cells.FirstOrDefault();
			if (firstCell == null)
				return null;

			Object value = firstCell.GetValue(property);
			if (value == null)
				return null;

			foreach (TableCell cell in cells.Skip(1))
			{
				Object otherValue = cell.GetValue(property);
				// The reference check comes first so that shared instances match without calling
				// Equals. Boxed structs differ by reference, so they are compared with Equals.
				if (value != otherValue && !value.Equals(otherValue))
					return null;
			}

			return value;
		}

		/// <summary>
		/// Gets the value of the specified dependency property.
		/// </summary>
		/// <typeparam name="T">The type of property.</typeparam>
		/// <param name="cells">The cells to query the property value of.</param>
		/// <param name="property">The property.</param>
		/// <returns>The value of the property if all cells have the property value; otherwise, <c>null</c>.</returns>
		protected T GetReferenceProperty<T>(IEnumerable<TableCell> cells, DependencyProperty property) where T : class
		{
			Object value = GetProperty(cells, property);
			// A value of a different type yields null rather than throwing.
			return value as T;
		}

		/// <summary>
		/// Gets the value of the specified dependency property.
		/// </summary>
		/// <typeparam name="T">The type of property.</typeparam>
		/// <param name="cells">The cells to query the property value of.</param>
		/// <param name="property">The property.</param>
		/// <returns>The value of the property if all cells have the property value; otherwise, <c>null</c>.</returns>
		protected Nullable<T> GetStructProperty<T>(IEnumerable<TableCell> cells, DependencyProperty property) where T : struct
		{
			Object value = GetProperty(cells, property);
			if (value == null)
				return null;

			return (T)value;
		}

		private static void CellShadingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TableWrapper wrapper = d as TableWrapper;
			if (!wrapper.IsUpdating)
				wrapper.OnCellShadingPropertyChanged(e.NewValue as Brush, e.OldValue as Brush);
		}

		/// <summary>
		/// Brush, thickness and style share one handler because together they make up the default
		/// border used in comparisons and writes.
		/// </summary>
		private static void CellLineBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TableWrapper wrapper = d as TableWrapper;
			if (!wrapper.IsUpdating)
				wrapper.UpdateBorderProperty();
		}

		private static void CellBordersPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TableWrapper wrapper = d as TableWrapper;
			if (!wrapper.IsUpdating)
				wrapper.OnCellBordersPropertyChanged((CellBorders?)e.NewValue, (CellBorders?)e.OldValue);
		}

		private static void CellBorderThicknessPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TableWrapper wrapper = d as TableWrapper;
			if (!wrapper.IsUpdating)
				wrapper.UpdateBorderProperty();
		}

		private static void CellBorderStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TableWrapper wrapper = d as TableWrapper;
			if (!wrapper.IsUpdating)
				wrapper.UpdateBorderProperty();
		}

		private static void CellPaddingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TableWrapper wrapper = d as TableWrapper;
			if (!wrapper.IsUpdating)
				wrapper.OnCellPaddingPropertyChanged((Thickness?)e.NewValue, (Thickness?)e.OldValue);
		}
	}
}
