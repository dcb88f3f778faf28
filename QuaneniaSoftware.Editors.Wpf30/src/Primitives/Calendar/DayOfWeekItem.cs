using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar
{
	/// <summary>
	/// Represents a day of week in a <see cref="MonthCalendar"/> control.
	/// </summary>
	[System.ComponentModel.DesignTimeVisible(false)]
	public class DayOfWeekItem : ViewItemBase
	{

		private static readonly DependencyPropertyKey isWeekendPropertyKey		= DependencyProperty.RegisterReadOnly("IsWeekend", typeof(bool), typeof(DayOfWeekItem), new FrameworkPropertyMetadata(false));
		
		public static readonly DependencyProperty DayOfWeekProperty				= DependencyProperty.Register("DayOfWeek", typeof(DayOfWeek), typeof(DayOfWeekItem), new FrameworkPropertyMetadata(DayOfWeek.Sunday, new PropertyChangedCallback(OnDayOfWeekChanged)));
		public static readonly DependencyProperty DayOfWeekFormatProperty		= MonthCalendar.DayOfWeekFormatProperty.AddOwner(typeof(DayOfWeekItem));
		public static readonly DependencyProperty IsDayOfWeekSelectionEnabledProperty = MonthCalendar.IsDayOfWeekSelectionEnabledProperty.AddOwner(typeof(DayOfWeekItem), new FrameworkPropertyMetadata(MonthCalendar.IsDayOfWeekSelectionEnabledProperty.DefaultMetadata.DefaultValue, FrameworkPropertyMetadataOptions.Inherits, new PropertyChangedCallback(OnIsDayOfWeekSelectionEnabledChanged)));
		public static readonly DependencyProperty IsWeekendProperty				= isWeekendPropertyKey.DependencyProperty;

		/// <summary>
		/// Initializes the <see cref="DayOfWeekItem"/> type.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static DayOfWeekItem() {
			DefaultStyleKeyProperty.OverrideMetadata(typeof(DayOfWeekItem), new FrameworkPropertyMetadata(typeof(DayOfWeekItem)));
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="DayOfWeekItem"/> class.
		/// </summary>
		public DayOfWeekItem() {
			this.UpdateIsWeekend();
		}
		
		private void UpdateIsWeekend() {
			this.IsWeekend = DateTimeHelper.IsWeekend(this.DayOfWeek);
		}
		
		private static void OnDayOfWeekChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e) {
			DayOfWeekItem item = depObj as DayOfWeekItem;
			if (item != null)
				item.UpdateState();
		}
		
		private static void OnIsDayOfWeekSelectionEnabledChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e) {
			DayOfWeekItem item = depObj as DayOfWeekItem;
			if (item != null)
				item.UpdateState();
		}

		/// <summary>
		/// Gets or sets the <see cref="DayOfWeek"/> of this instance.
		/// </summary>
		/// <value>The value of the property.</value>
		public DayOfWeek DayOfWeek {
			get { return (DayOfWeek)this.GetValue(DayOfWeekProperty); }
			set { this.SetValue(DayOfWeekProperty, value); }
		}
		
		/// <summary>
		/// Gets or sets the format the day of week will be displayed in.
		/// </summary>
		/// <value>
		/// A <see cref="CalendarDayOfWeekFormat"/> value indicating the format the day of week will be displayed in.
		/// </value>
		public CalendarDayOfWeekFormat DayOfWeekFormat {
			get { return (CalendarDayOfWeekFormat)this.GetValue(DayOfWeekFormatProperty); }
			set { this.SetValue(DayOfWeekFormatProperty, value); }
		}

		/// <summary>
		/// Gets the mode which the calendar should be in for this type of item to be active/on.
		/// </summary>
		/// <value>
		/// A <see cref="CalendarViewMode"/> value which is the mode of the calendar for the item to be active.
		/// </value>
		protected override CalendarViewMode DefaultViewMode {
			get { return CalendarViewMode.Month; }
		}

		/// <summary>
		/// Gets or sets a value indicating if this day of week item can be selected.
		/// </summary>
		/// <value>
		/// <c>true</c> if the day of week is selectable; otherwise, <c>false</c>.
		/// The default is <c>false</c>.
		/// </value>
		public bool IsDayOfWeekSelectionEnabled {
			get { return (bool)this.GetValue(IsDayOfWeekSelectionEnabledProperty); }
			set { this.SetValue(IsDayOfWeekSelectionEnabledProperty, value); }
		}
		
		/// <summary>
		/// Gets a value indicating if this view item represents a day which falls on a weekend.
		/// </summary>
		/// <value>The value of the property.</value>
		public bool IsWeekend {
			get { return (bool)this.GetValue(IsWeekendProperty); }
			private set { this.SetValue(isWeekendPropertyKey, value); }
		}

		/// <summary>
		/// Updates the visual state of the control.
		/// </summary>
		protected override void UpdateState() {
			base.UpdateState();
			this.UpdateIsWeekend();
		}
	}
}
