using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar {
	/// <summary>
	/// Represents a repeat button control that can be used in a <see cref="MonthCalendar"/> control.
	/// </summary>
	[DesignTimeVisible(false)]
	public class CalendarRepeatButton : RepeatButton {

		/// <summary>
		/// Initializes the <see cref="CalendarRepeatButton"/> class.
		/// </summary>
		// Note: CA1810 is suppressed in order to produce better optimized code
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static CalendarRepeatButton() {
			DefaultStyleKeyProperty.OverrideMetadata(typeof(CalendarRepeatButton), new FrameworkPropertyMetadata(typeof(CalendarRepeatButton)));
		}

	}

}
