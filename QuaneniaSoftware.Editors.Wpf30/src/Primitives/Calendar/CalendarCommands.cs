using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar {
	/// <summary>
	/// Declares a set of commands for the <see cref="MonthCalendar"/> control.
	/// </summary>
	public static class CalendarCommands {

		private static RoutedCommand clearSelection;
		private static RoutedCommand goToNextCell;
		private static RoutedCommand goToNextRow;
		private static RoutedCommand goToNextView;
		private static RoutedCommand goToPreviousCell;
		private static RoutedCommand goToPreviousRow;
		private static RoutedCommand goToPreviousView;
		private static RoutedCommand goToToday;
		private static RoutedCommand selectNextCell;
		private static RoutedCommand selectNextRow;
		private static RoutedCommand selectNextView;
		private static RoutedCommand selectPreviousCell;
		private static RoutedCommand selectPreviousRow;
		private static RoutedCommand selectPreviousView;
		private static RoutedCommand selectToday;
		private static RoutedCommand selectItem;
		private static RoutedCommand zoomIn;
		private static RoutedCommand zoomOut;

		/// <summary>
		/// Gets the command that clears the
		/// <see cref="SpecialDaysCollection.SelectedDates">SpecialDaysCollection.SelectedDates</see> collection.
		/// </summary>
		public static RoutedCommand ClearSelection {
			get {
				if (clearSelection == null)
					clearSelection = new RoutedCommand("ClearSelection", typeof(MonthCalendar));
				return clearSelection;
			}
		}

		/// <summary>
		/// Gets the command for navigating to the next cell.
		/// </summary>
		public static RoutedCommand GoToNextCell {
			get {
				if (goToNextCell == null)
					goToNextCell = new RoutedCommand("GoToNextCell", typeof(MonthCalendar));
				return goToNextCell;
			}
		}

		/// <summary>
		/// Gets the command for navigating to the next row.
		/// </summary>
		public static RoutedCommand GoToNextRow {
			get {
				if (goToNextRow == null)
					goToNextRow = new RoutedCommand("GoToNextRow", typeof(MonthCalendar));
				return goToNextRow;
			}
		}

		/// <summary>
		/// Gets the command for navigating to the next view.
		/// </summary>
		public static RoutedCommand GoToNextView {
			get {
				if (goToNextView == null)
					goToNextView = new RoutedCommand("GoToNextView", typeof(MonthCalendar));
				return goToNextView;
			}
		}

		/// <summary>
		/// Gets the command for navigating to the previous cell.
		/// </summary>
		public static RoutedCommand GoToPreviousCell {
			get {
				if (goToPreviousCell == null)
					goToPreviousCell = new RoutedCommand("GoToPreviousCell", typeof(MonthCalendar));
				return goToPreviousCell;
			}
		}

		/// <summary>
		/// Gets the command for navigating to the previous row.
		/// </summary>
		public static RoutedCommand GoToPreviousRow {
			get {
				if (goToPreviousRow == null)
					goToPreviousRow = new RoutedCommand("GoToPreviousRow", typeof(MonthCalendar));
				return goToPreviousRow;
			}
		}

		/// <summary>
		/// Gets the command for navigating to the previous view.
		/// </summary>
		public static RoutedCommand GoToPreviousView {
			get {
				if (goToPreviousView == null)
					goToPreviousView = new RoutedCommand("GoToPreviousView", typeof(MonthCalendar));
				return goToPreviousView;
			}
		}

		/// <summary>
		/// Gets the command for navigating to the current day.
		/// </summary>
		public static RoutedCommand GoToToday {
			get {
				if (goToToday == null)
					goToToday = new RoutedCommand("GoToToday", typeof(MonthCalendar));
				return goToToday;
			}
		}

		/// <summary>
		/// Gets the command for selecting the cell after the currently-selected one.
		/// </summary>
		/// <remarks>The selected date in the <see cref="MonthCalendar"/> control does not change until an actual date is selected.</remarks>
		public static RoutedCommand SelectNextCell {
			get {
				if (selectNextCell == null)
					selectNextCell = new RoutedCommand("SelectNextCell", typeof(MonthCalendar));
				return selectNextCell;
			}
		}

		/// <summary>
		/// Gets the command for selecting the cell(s) in the next row.
		/// </summary>
		/// <remarks>The selected date in the <see cref="MonthCalendar"/> control does not change until an actual date is selected.</remarks>
		public static RoutedCommand SelectNextRow {
			get {
				if (selectNextRow == null)
					selectNextRow = new RoutedCommand("SelectNextRow", typeof(MonthCalendar));
				return selectNextRow;
			}
		}

		/// <summary>
		/// Gets the command for selecting the item after the selected one.
		/// </summary>
		/// <remarks>The selected date in the <see cref="MonthCalendar"/> control does not change until an actual date is selected.</remarks>
		public static RoutedCommand SelectNextView {
			get {
				if (selectNextView == null)
					selectNextView = new RoutedCommand("SelectNextView", typeof(MonthCalendar));
				return selectNextView;
			}
		}

		/// <summary>
		/// Gets the command for selecting the cell before the currently-selected one.
		/// </summary>
		/// <remarks>The selected date in the <see cref="MonthCalendar"/> control does not change until an actual date is selected.</remarks>
		public static RoutedCommand SelectPreviousCell {
			get {
				if (selectPreviousCell == null)
					selectPreviousCell = new RoutedCommand("SelectPreviousCell", typeof(MonthCalendar));
				return selectPreviousCell;
			}
		}

		/// <summary>
		/// Gets the command for selecting the cell(s) in the previous row.
		/// </summary>
		/// <remarks>The selected date in the <see cref="MonthCalendar"/> control does not change until an actual date is selected.</remarks>
		public static RoutedCommand SelectPreviousRow {
			get {
				if (selectPreviousRow == null)
					selectPreviousRow = new RoutedCommand("SelectPreviousRow", typeof(MonthCalendar));
				return selectPreviousRow;
			}
		}

		/// <summary>
		/// Gets the command for selecting the item prefore the selected one.
		/// </summary>
		/// <remarks>The selected date in the <see cref="MonthCalendar"/> control does not change until an actual date is selected.</remarks>
		public static RoutedCommand SelectPreviousView {
			get {
				if (selectPreviousView == null)
					selectPreviousView = new RoutedCommand("SelectPreviousView", typeof(MonthCalendar));
				return selectPreviousView;
			}
		}

		/// <summary>
		/// Gets the command for selecting the item that represents the current day.
		/// </summary>
		/// <remarks>The selected date in the <see cref="MonthCalendar"/> control does not change until an actual date is selected.</remarks>
		public static RoutedCommand SelectToday {
			get {
				if (selectToday == null)
					selectToday = new RoutedCommand("SelectToday", typeof(MonthCalendar));
				return selectToday;
			}
		}

		/// <summary>
		/// Gets the command that selects the item.
		/// </summary>
		/// <remarks>The selected date in the <see cref="MonthCalendar"/> control changes as a result of invoking this command.</remarks>
		public static RoutedCommand SelectItem {
			get {
				if (selectItem == null)
					selectItem = new RoutedCommand("SelectItem", typeof(MonthCalendar));
				return selectItem;
			}
		}

		/// <summary>
		/// Gets the command for zooming into the currently-selected item.
		/// </summary>
		/// <remarks>The selected date in the <see cref="MonthCalendar"/> control does not change unless an actual date is selected.</remarks>
		public static RoutedCommand ZoomIn {
			get {
				if (zoomIn == null)
					zoomIn = new RoutedCommand("ZoomIn", typeof(MonthCalendar));
				return zoomIn;
			}
		}

		/// <summary>
		/// Gets the command for zooming out of the current view.
		/// </summary>
		/// <remarks>The selected date in the <see cref="MonthCalendar"/> control does not change.</remarks>
		public static RoutedCommand ZoomOut {
			get {
				if (zoomOut == null)
					zoomOut = new RoutedCommand("ZoomOut", typeof(MonthCalendar));
				return zoomOut;
			}
		}

	}

}
