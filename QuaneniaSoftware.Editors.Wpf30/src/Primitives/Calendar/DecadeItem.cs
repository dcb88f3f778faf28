using System.Windows;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar
{
	/// <summary>
	/// Represents a decade in a <see cref="MonthCalendar"/> control.
	/// </summary>
	[System.ComponentModel.DesignTimeVisible(false)]
	public class DecadeItem : ViewItemBase
	{
		/// <summary>
		/// Initializes the <see cref="DecadeItem"/> type.
		/// </summary>
		static DecadeItem() {
			DefaultStyleKeyProperty.OverrideMetadata(typeof(DecadeItem), new FrameworkPropertyMetadata(typeof(DecadeItem)));
		}

		/// <summary>
		/// Gets the mode which the calendar should be in for this type of item to be active/on.
		/// </summary>
		/// <value>
		/// A <see cref="CalendarViewMode"/> value which is the mode of the calendar for the item to be active.
		/// </value>
		protected override CalendarViewMode DefaultViewMode {
			get { return CalendarViewMode.Century; }
		}
	}
}
