namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar
{
	// Imports
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Threading;

	/// <summary>
	/// Represents a month item within a <see cref="MonthCalendar"/>.
	/// </summary>
	[DesignTimeVisible(false)]
	public class MonthItem : ViewItemBase
	{

		/// <summary>
		/// Initializes static members of the MonthItem class.
		/// </summary>
		static MonthItem() {
			DefaultStyleKeyProperty.OverrideMetadata(typeof(MonthItem), new FrameworkPropertyMetadata(typeof(MonthItem)));
		}

		/// <summary>
		/// Returns the view mode depicted by this view.
		/// </summary>
		/// <returns>A <see cref="CalendarViewMode"/>.</returns>
		protected override CalendarViewMode DefaultViewMode {
			get { return CalendarViewMode.Year; }
		}

		/// <summary>
		/// Initializes a new instance of the MonthItem class.
		/// </summary>
		public MonthItem() {
		}

	}

}
