using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Daltemex.Presentation.Zones;
using Daltemex.Presentation.Zones.Resources;

namespace Daltemex.Presentation.Design.Controls
{
	/// <summary>
	/// Defines the behavior for editing a <see cref="TableZone"/>.
	/// </summary>
	public sealed class TableZoneEditor : ZoneEditor<TableZone>
	{
		/// <summary>
		/// Working table that holds the cloned rows, columns and cells while an edit is open; the
		/// zone itself only changes when the edit is kept.
		/// </summary>
		private Table _Table;

		public event EventHandler<TableZoneEditorEndEditEventArgs> EditEnding;

		/// <summary>
		/// Raises the <see cref="EditEnding"/> event.
		/// </summary>
		protected void OnEditEnding(Boolean keep)
		{
			if (EditEnding != null)
				EditEnding(this, new TableZoneEditorEndEditEventArgs(keep));
		}

		public event EventHandler<TableZoneEditorEndEditEventArgs> EditEnded;

		/// <summary>
		/// Raises the <see cref="EditEnded"/> event.
		/// </summary>
		protected void OnEditEnded(Boolean keep)
		{
			if (EditEnded != null)
				EditEnded(this, new TableZoneEditorEndEditEventArgs(keep));
		}

		private event EventHandler _CellSelectionChanged;
		public event EventHandler CellSelectionChanged
		{
            add { _CellSelectionChanged += value; }
			remove { _CellSelectionChanged -= value; }
		}

		/// <summary>
		/// Gets the collection of cells in this editor.
		/// </summary>
		public CellCollection Cells { get; private set; }

		/// <summary>
		/// Gets a collection of selected items.
		/// </summary>
		public List<CellGrouping> SelectedItems { get; private set; }

		/// <summary>
		/// Gets whether or not row and column count can be modified in this editor.
		/// </summary>
		public Boolean CanModifyCellCount
		{
			get
			{
				if (CurrentZone == null) return false;
				// Row and column counts are fixed while the zone is bound to a source, the same
				// condition that makes cell text read-only.
				return CurrentZone.Source == null;
			}
		}

		/// <summary>
		/// Gets the columns defined in this editor.
		/// </summary>
		public IList<ColumnDefinition> Columns
		{
			get { return _Table.ColumnDefinitions; }
		}

		/// <summary>
		/// Gets the rows defined in this editor.
		/// </summary>
		public IList<RowDefinition> Rows
		{
			get { return _Table.RowDefinitions; }
		}

		/// <summary>
		/// Initializes a new <see cref="TableZoneEditor"/>.
		/// </summary>
		/// <param name="designLayer">The Canvas that this editor is contained within.</param>
		public TableZoneEditor(Canvas designLayer)
			: base(designLayer)
		{
			_Table = new Table(true);
			// The cast yields null if the table's selection collection is not a List, which would
			// make the Count check in the Loaded handler throw.
			SelectedItems = _Table.SelectedCellGroupings as List<CellGrouping>;
			_Table.SelectionChanged += _Table_SelectionChanged;
			_Table.TableCellFocused += _Table_TableCellFocused;
			this.Child = _Table;

			this.Loaded += TableZoneEditor_Loaded;
		}

		internal void NotifyDistributeRows()
		{
			_Table.DistributeRowsBackground();
		}

		/// <summary>
		/// Occurs from the designer to notify the underlying table zone editor
		/// that its row count has changed.  We need to manually redraw the backgrounds
		/// to account for any changes to the table layout.
		/// </summary>
		internal void NotifyRowsResized(GridLength[] newRowHeightList)
		{
			_Table.RefreshRowsBackgroundAfterResize(newRowHeightList);
		}

		internal void NotifyRowAdded(int rowAdded, GridLength[] newRowHeightList)
		{
			_Table.RefreshRowsBackgroundAfterInsert(rowAdded, newRowHeightList);
		}

		internal void NotifyRowsDeleted(List<int> deletedRows, GridLength[] newRowHeightList)
		{
			_Table.RefreshRowsBackgroundAfterDelete(deletedRows, newRowHeightList);
		}

		private void TableZoneEditor_Loaded(object sender, RoutedEventArgs e)
		{
			// Set the initial keyboard focus to the first cell
			if (Cells != null && Cells[0] != null && SelectedItems.Count == 0)
			{
				Keyboard.Focus(Cells[0]);
			}

			if (CurrentZone  != null)
			    _Table.EnterEditorModeUpdateAlternateRowColorProperties(CurrentZone.AlternateRowColor, CurrentZone.OddRowColor, CurrentZone.EvenRowColor);
		}

		private void _Table_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Copied to a local first so a handler removed on another thread between the null
			// check and the call cannot cause a null dereference.
			EventHandler temp = _CellSelectionChanged;
			if (temp != null)
				temp(this, EventArgs.Empty);
		}


		private void _Table_TableCellFocused(object sender, TableCellEventArgs e)
		{
		}

		private void clone_Loaded(object sender, RoutedEventArgs e)
		{
			TableCell cell = sender as TableCell;
			// Detached on first load so the cell only takes focus once, not again if it is
			// reloaded.
			cell.Loaded -= clone_Loaded;
			cell.Focus();
		}

		/// <summary>
		/// Occurs when editing starts.  Implementations should initialize the contents
		/// of the edit UI so that it represents the state of the specified zone.
		/// </summary>
		/// <param name="zone">The zone being edited.</param>
		protected override void BeginEditCore(TableZone zone)
		{
			//If the table zone has a source, then we cannot modify the table
			_Table.IsTextReadonly = (zone.Source != null);

			//Copy the column definitions into the table
			for (Int32 c = 0; c < zone.ColumnCollection.Count; c++)
			{
				_Table.ColumnDefinitions.Add(new ColumnDefinition()
				{
					Width = zone.ColumnCollection[c].Width
				});
			}

			for (Int32 r = 0; r < zone.RowCollection.Count; r++)
			{
				_Table.RowDefinitions.Add(new RowDefinition()
				{
					Height = zone.RowCollection[r].Height
				});
			}

			//Set focus to the cell under the mouse cursor at the current layout edit position, if any, or (0,0) if not
			var targetCell = VisualUtils.FindAncestor<TableCell>(Mouse.DirectlyOver as System.Windows.DependencyObject);

			// Cells are cloned so that discarding the edit leaves the zone's own cells untouched.
			var newCells = new CellCollection();
			foreach (TableCell c in zone.Cells)
			{
				TableCell cell = c.Clone();
				// Only one clone gets the focus hook: the cell under the mouse, or the cell at row
				// 0, column 0 when the mouse is not over a cell.
				if (c == targetCell || (targetCell == null && c.Row == 0 && c.Column == 0))
				{
					cell.Loaded += clone_Loaded;
				}

				newCells.Add(cell);
			}

			Cells = newCells;
			_Table.ItemsSource = Cells;
		}

		/// <summary>
		/// Occurs when editing ends.  The <paramref name="keep"/> parameter indicates whether
		/// or not the edited values should be accepted or rejected by the zone being edited.
		/// </summary>
		/// <param name="keep">Whether or not the edited values should be kept.</param>
		protected override void EndEditCore(Boolean keep)
		{
			// The items source is detached before the cells are moved into the zone so the table
			// no longer displays them.
			_Table.ItemsSource = null;
			OnEditEnding(keep);

			//Move editor values into zone
			if (keep)
			{
				CurrentZone.ColumnCollection.Clear();
				// Each definition is removed from the table before it is added to the zone,
				// because a WPF row or column definition can belong to only one grid at a time.
				while (_Table.ColumnDefinitions.Count > 0)
				{
					ColumnDefinition c = _Table.ColumnDefinitions[0];
					_Table.ColumnDefinitions.RemoveAt(0);
					CurrentZone.ColumnCollection.Add(c);
				}

				CurrentZone.RowCollection.Clear();
				while (_Table.RowDefinitions.Count > 0)
				{
					RowDefinition r = _Table.RowDefinitions[0];
					_Table.RowDefinitions.RemoveAt(0);
					CurrentZone.RowCollection.Add(r);
				}

				CurrentZone.Cells.Clear();
				foreach (TableCell c in Cells)
				{
					CurrentZone.Cells.Add(c);
				}

				// Dropped after hand-over so this editor no longer references cells that now
				// belong to the zone.
				Cells = null;
			}

			// On discard the copied definitions are thrown away here; on keep these collections
			// are already empty.
			_Table.ColumnDefinitions.Clear();
			_Table.RowDefinitions.Clear();

			OnEditEnded(keep);
		}
	}
}
