using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar {
	/// <summary>
	/// Represents a button control that can be used in a <see cref="MonthCalendar"/> control.
	/// </summary>
	[DesignTimeVisible(false)]
	[StyleTypedProperty(Property = "BoldTextStyle", StyleTargetType = typeof(TextBlock))]
	[StyleTypedProperty(Property = "ItalicsTextStyle", StyleTargetType = typeof(TextBlock))]
	[StyleTypedProperty(Property = "HighlightedTextStyle", StyleTargetType = typeof(TextBlock))]
	[StyleTypedProperty(Property = "UnderscoreTextStyle", StyleTargetType = typeof(TextBlock))]
	public class CalendarButton : Button {
		
		/// <summary>
		/// Initializes the <see cref="CalendarButton"/> class.
		/// </summary>
		// Note: CA1810 is suppressed in order to produce better optimized code
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static CalendarButton() {
			DefaultStyleKeyProperty.OverrideMetadata(typeof(CalendarButton), new FrameworkPropertyMetadata(typeof(CalendarButton)));
			UIElement.FocusableProperty.OverrideMetadata(typeof(CalendarButton), new FrameworkPropertyMetadata(false));
			MonthCalendar.TextSettingsProperty.AddOwner(typeof(CalendarButton));
		}
		
	}

}
