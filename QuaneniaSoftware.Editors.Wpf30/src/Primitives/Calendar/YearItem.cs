using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar {
	/// <summary>
	/// Represents a year in the <see cref="MonthCalendar" /> control.
	/// </summary>
	[DesignTimeVisible(false)]
	public class YearItem : ViewItemBase {
		/// <summary>
		/// Gets the default <see cref="CalendarViewMode"/>.
		/// </summary>
		/// <value>The default <see cref="CalendarViewMode"/>.</value>
		protected override CalendarViewMode DefaultViewMode {
			get { return CalendarViewMode.Decade; }
		}

		#region Constructor
		/// <summary>
		/// Initializes static members of the <see cref="YearItem"/> class.
		/// </summary>
		static YearItem() {
			DefaultStyleKeyProperty.OverrideMetadata(typeof(YearItem), new FrameworkPropertyMetadata(typeof(YearItem)));
		}
		#endregion
	}
}
