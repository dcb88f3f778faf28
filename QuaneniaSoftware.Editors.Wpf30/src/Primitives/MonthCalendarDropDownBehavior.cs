using System;
using System.Windows;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {
	/// <summary>
	/// A user interface (UI) behavior that hooks into a drop-down MonthCalendar control and closes its parent drop-down.
	/// </summary>
	public abstract class MonthCalendarDropDownBehavior : DropDownBehavior {
		
		#region Static Fields

		/// <summary>
		/// Identifies the CloseOnClearSelection dependency property.
		/// </summary>
		public static readonly DependencyProperty CloseOnClearSelectionProperty = DependencyProperty.RegisterAttached("CloseOnClearSelection", typeof(bool), typeof(MonthCalendarDropDownBehavior), new FrameworkPropertyMetadata(false, CloseOnClearSelectionChanged));

		/// <summary>
		/// Identifies the CloseOnSingleSelection dependency property.
		/// </summary>
		public static readonly DependencyProperty CloseOnSingleSelectionProperty = DependencyProperty.RegisterAttached("CloseOnSingleSelection", typeof(bool), typeof(MonthCalendarDropDownBehavior), new FrameworkPropertyMetadata(false, CloseOnClearSelectionChanged));
		#endregion
		
		#region Static Methods

		/// <summary>
		/// Occurs when the selection of the MonthCalendar changes.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">A <see cref="SelectionChangedRoutedEventArgs"/> that contains event data.</param>
		private static void CalendarSelectionChanged(object sender, SelectionChangedRoutedEventArgs e) {
			// See if the calendar and drop-down behavior are valid
			MonthCalendar calendar = sender as MonthCalendar;
			if (calendar == null)
				return;

			// Determine whether the drop-down should be closed
			bool shouldClose = false;
			if (GetCloseOnClearSelection(calendar)) {
				if (calendar.SelectedDates.Count == 0)
					shouldClose = true;
			}
			if (GetCloseOnSingleSelection(calendar)) {
				if (e.Action == CalendarSelectionAction.ItemClick)
					shouldClose = true;
			}

			// Close and set handled
			if (shouldClose && DropDownBehavior.ClosePopup(sender as DependencyObject))
				e.Handled = true;
		}

		/// <summary>
		/// Occurs when the value of the CloseOnClearSelection or CloseOnSingleSelection dependency property changes.
		/// </summary>
		/// <param name="d">A <see cref="DependencyObject"/> object that contains event data.</param>
		/// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"/> that contains event data.</param>
		private static void CloseOnClearSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			MonthCalendar calendar = (d as MonthCalendar);
			if (calendar != null) {
				// Attach the handler when one option is enabled, detach it when none are
				bool closeOnClear = GetCloseOnClearSelection(calendar);
				bool closeOnSingle = GetCloseOnSingleSelection(calendar);
				
				if (closeOnClear ^ closeOnSingle)
					calendar.SelectionChanged += new EventHandler<SelectionChangedRoutedEventArgs>(CalendarSelectionChanged);
				else if ((!closeOnClear) && (!closeOnSingle))
					calendar.SelectionChanged -= new EventHandler<SelectionChangedRoutedEventArgs>(CalendarSelectionChanged);
			}
		}

		/// <summary>
		/// Gets the CloseOnClearSelection value.
		/// </summary>
		/// <param name="obj">The object that is being queried.</param>
		/// <returns>
		/// <c>true</c> if the drop-down should close when the selection is cleared; otherwise, <c>false</c>.
		/// </returns>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
		public static bool GetCloseOnClearSelection(MonthCalendar obj) {
			if (obj == null)
				throw new ArgumentNullException("obj");
			return (bool)obj.GetValue(CloseOnClearSelectionProperty);
		}

		/// <summary>
		/// Sets the value of the CloseOnClearSelection property for an element.
		/// </summary>
		/// <param name="obj">The object whose child element property is set.</param>
		/// <param name="value">
		/// <c>true</c> if the drop-down should close when the selection is cleared; otherwise, <c>false</c>.
		/// </param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
		public static void SetCloseOnClearSelection(MonthCalendar obj, bool value) {
			if (obj == null)
				throw new ArgumentNullException("obj");
			obj.SetValue(CloseOnClearSelectionProperty, value);
		}

		/// <summary>
		/// Gets the CloseOnSingleSelection value.
		/// </summary>
		/// <param name="obj">The object that is being queried.</param>
		/// <returns>
		/// <c>true</c> if the drop-down should close when only one date is selected; otherwise, <c>false</c>.
		/// </returns>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
		public static bool GetCloseOnSingleSelection(MonthCalendar obj) {
			if (obj == null)
				throw new ArgumentNullException("obj");
			return (bool)obj.GetValue(CloseOnSingleSelectionProperty);
		}

		/// <summary>
		/// Sets the value of the CloseOnSingleSelection property for an element.
		/// </summary>
		/// <param name="obj">The object whose child element property is set.</param>
		/// <param name="value">
		/// <c>true</c> if the drop-down should close when only one date is selected; otherwise, <c>false</c>.
		/// </param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
		public static void SetCloseOnSingleSelection(MonthCalendar obj, bool value) {
			if (obj == null)
				throw new ArgumentNullException("obj");
			obj.SetValue(CloseOnSingleSelectionProperty, value);
		}
		#endregion
	}
}
