using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar {

	/// <summary>
	/// Represents the weeknumber of a <see cref="CalendarViewMode.Month">month</see> in a <see cref="MonthCalendar" />
	/// control.
	/// </summary>
	[DesignTimeVisible(false)]
	public class WeekNumberItem : ViewItemBase {
		
		private static readonly DependencyPropertyKey WeekPropertyKey;
		
		/// <summary>
		/// Identifies the <see cref="CalendarWeekRule"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty CalendarWeekRuleProperty;

		/// <summary>
		/// Identifies the <see cref="FirstDayOfWeek"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty FirstDayOfWeekProperty;

		/// <summary>
		/// Identifies the <see cref="IsWeekNumberSelectionEnabled"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsWeekNumberSelectionEnabledProperty;

		/// <summary>
		/// Identifies the <see cref="Week"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty WeekProperty;

		/// <summary>
		/// Gets or sets a <see cref="CalendarWeekRule"/> indicating how to determine the first week of the year.
		/// </summary>
		/// <value>
		/// A <see cref="CalendarWeekRule"/> from the <see cref="MonthCalendar" /> that indicates how to determine the
		/// first week of the year.
		/// </value>
		/// <remarks>
		/// You can use the <see cref="CalendarWeekRule" /> property to specify an object from the 
		/// <see cref="CalendarWeekRule" /> enumeration that determines the first week of the year. 
		/// For example, you can specify the <see cref="CalendarWeekRule"/> property to have the end of each week in the month defined by the <see cref="FirstDayOfWeek"/>, the start of the first full week as the first week of the year, or have the first and last days of the month in the same week as the first week of the year.
		/// </remarks>
		public CalendarWeekRule? CalendarWeekRule {
			get { return (CalendarWeekRule?)this.GetValue(CalendarWeekRuleProperty); }
			set { this.SetValue(CalendarWeekRuleProperty, value); }
		}

		/// <summary>
		/// Gets the default <see cref="CalendarViewMode"/>.
		/// </summary>
		/// <value>The default <see cref="CalendarViewMode"/>.</value>
		protected override CalendarViewMode DefaultViewMode {
			get { return CalendarViewMode.Month; }
		}

		/// <summary>
		/// Gets or sets a <see cref="DayOfWeek"/> representing the first day of the week.
		/// </summary>
		/// <value>
		/// A <see cref="DayOfWeek"/> from the <see cref="MonthCalendar" /> that indicates the first day of the
		/// week.
		/// </value>
		public DayOfWeek? FirstDayOfWeek {
			get { return (DayOfWeek?)this.GetValue(FirstDayOfWeekProperty); }
			set { this.SetValue(FirstDayOfWeekProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether clicking a week number selects the entire week.
		/// </summary>
		/// <value>
		/// <see langword="true"/> if clicking a week number selects the entire week; otherwise, <see langword="false"/>.
		/// The default is <see langword="false"/>.
		/// </value>
		public Boolean IsWeekNumberSelectionEnabled {
			get { return (Boolean)this.GetValue(IsWeekNumberSelectionEnabledProperty); }
			set { this.SetValue(IsWeekNumberSelectionEnabledProperty, value); }
		}

		/// <summary>
		/// Updates the <see cref="Week"/> property.
		/// </summary>
		private void UpdateWeek() {

			var week = MonthCalendar.GetCalendarWeekRule(this.CalendarWeekRule);
			var firstDay = MonthCalendar.GetFirstDayOfWeek(this.FirstDayOfWeek);
			this.Week = CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(this.Date, week, firstDay);
		}

		#region Week

		/// <summary>
		/// Gets a value indicating the week.
		/// </summary>
		/// <value>A value indicating the week.</value>
		public Int32 Week {
			get { return (Int32)this.GetValue(WeekProperty); }
			private set { this.SetValue(WeekPropertyKey, value); }
		}

		#endregion

		#region Events

		/// <summary>
		/// Called when the <see cref="ViewItemBase.Date"/> property changes.
		/// </summary>
		/// <param name="oldValue">The old value of the date.</param>
		/// <param name="newValue">The new value of the date.</param>
		protected override void OnDateChanged(DateTime oldValue, DateTime newValue) {
			this.UpdateWeek();
			base.OnDateChanged(oldValue, newValue);
		}

		/// <summary>
		/// Identifies the <see cref="CalendarWeekRuleProperty"/> dependency property changed callback.
		/// </summary>
		/// <param name="d">
		/// The <see cref="DependencyObject"/> whose property changed.
		/// </param>
		/// <param name="e">
		/// A <see cref="DependencyPropertyChangedEventArgs"/> that contains event data.
		/// </param>
		private static void CalendarWeekRuleProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			WeekNumberItem item = d as WeekNumberItem;
			if (item != null)
				item.UpdateWeek();
		}

		/// <summary>
		/// Identifies the <see cref="FirstDayOfWeekProperty"/> dependency property changed callback.
		/// </summary>
		/// <param name="d">
		/// The <see cref="DependencyObject"/> whose property changed.
		/// </param>
		/// <param name="e">
		/// A <see cref="DependencyPropertyChangedEventArgs"/> that contains event data.
		/// </param>
		private static void FirstDayOfWeekProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			WeekNumberItem item = d as WeekNumberItem;
			if (item != null)
				item.UpdateWeek();
		}

		/// <summary>
		/// Identifies the <see cref="IsWeekNumberSelectionEnabledProperty"/> dependency property changed callback.
		/// </summary>
		/// <param name="d">
		/// The <see cref="DependencyObject"/> whose property changed.
		/// </param>
		/// <param name="e">
		/// A <see cref="DependencyPropertyChangedEventArgs"/> that contains event data.
		/// </param>
		private static void IsWeekNumberSelectionEnabledProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			(d as WeekNumberItem)?.UpdateState();
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes static members of the <see cref="WeekNumberItem"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]  
		static WeekNumberItem() {
			WeekPropertyKey = DependencyProperty.RegisterReadOnly("Week", typeof(Int32), typeof(WeekNumberItem), new FrameworkPropertyMetadata(0));
			CalendarWeekRuleProperty = MonthCalendar.CalendarWeekRuleProperty.AddOwner(typeof(WeekNumberItem), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, CalendarWeekRuleProperty_Changed));
			FirstDayOfWeekProperty = MonthCalendar.FirstDayOfWeekProperty.AddOwner(typeof(WeekNumberItem), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, FirstDayOfWeekProperty_Changed));
			IsWeekNumberSelectionEnabledProperty = MonthCalendar.IsWeekNumberSelectionEnabledProperty.AddOwner(typeof(WeekNumberItem), new FrameworkPropertyMetadata(MonthCalendar.IsWeekNumberSelectionEnabledProperty.DefaultMetadata.DefaultValue, FrameworkPropertyMetadataOptions.Inherits, IsWeekNumberSelectionEnabledProperty_Changed));
			WeekProperty = WeekPropertyKey.DependencyProperty;

			DefaultStyleKeyProperty.OverrideMetadata(typeof(WeekNumberItem), new FrameworkPropertyMetadata(typeof(WeekNumberItem)));
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="WeekNumberItem"/> class.
		/// </summary>
		public WeekNumberItem() {
			this.UpdateWeek();
		}
		#endregion
	}
}
