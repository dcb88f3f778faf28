using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar
{
	/// <summary>
	/// Represents a day in a <see cref="MonthCalendar"/> control.
	/// </summary>
	[System.ComponentModel.DesignTimeVisible(false)]
	public class DayItem : ViewItemBase
	{

		private static readonly DependencyPropertyKey isTodayPropertyKey	= DependencyProperty.RegisterReadOnly("IsToday", typeof(bool), typeof(DayItem), new FrameworkPropertyMetadata(false));
		private static readonly DependencyPropertyKey isWeekendPropertyKey	= DependencyProperty.RegisterReadOnly("IsWeekend", typeof(bool), typeof(DayItem), new FrameworkPropertyMetadata(false));
		
		public static readonly DependencyProperty IsTodayProperty			= isTodayPropertyKey.DependencyProperty;
		public static readonly DependencyProperty IsWeekendProperty			= isWeekendPropertyKey.DependencyProperty;

		/// <summary>
		/// Initializes the <see cref="DayItem"/> type.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static DayItem() {
			DefaultStyleKeyProperty.OverrideMetadata(typeof(DayItem), new FrameworkPropertyMetadata(typeof(DayItem)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DayItem"/> class.
		/// </summary>
		public DayItem() {
			this.UpdateVisualState();
		}

		private void UpdateVisualState() {
			ICalendarStateProvider stateProvider = this.StateProvider;
			if (stateProvider != null)
				this.IsToday = stateProvider.GetContainsToday(this);

			this.IsWeekend = DateTimeHelper.IsWeekend(this.Date);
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
		/// Gets a value indicating if this view item represents today.
		/// </summary>
		/// <value>The value of the property.</value>
		public bool IsToday {
			get { return (bool)this.GetValue(IsTodayProperty); }
			private set { this.SetValue(isTodayPropertyKey, value); }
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
			this.UpdateVisualState();
		}
	}
}
