using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using QuaneniaSoftware.Windows;
using QuaneniaSoftware.Windows.Controls.Editors;
using QuaneniaSoftware.Windows.Controls.Editors.Automation.Peers;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar;
using QuaneniaSoftware.Windows.Controls.Editors.Themes;
using QuaneniaSoftware.Windows.Data;
using QuaneniaSoftware.Windows.Media;
using QuaneniaSoftware.Windows.Media.Animation;
using QuaneniaSoftware.Products;
using QuaneniaSoftware.Products.Editors;

namespace QuaneniaSoftware.Windows.Controls.Editors {
	/// <summary>
	/// Represents a calendar.
	/// </summary>
	[StyleTypedProperty(Property="DayItemStyle", StyleTargetType=typeof(DayItem))]
	[StyleTypedProperty(Property="YearItemStyle", StyleTargetType=typeof(YearItem))]
	[StyleTypedProperty(Property="DayOfWeekItemStyle", StyleTargetType=typeof(DayOfWeekItem))]
	[StyleTypedProperty(Property="DecadeItemStyle", StyleTargetType=typeof(DecadeItem))]
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	[StyleTypedProperty(Property="WeekNumberItemStyle", StyleTargetType=typeof(WeekNumberItem))]
	[SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification="The contained disposable object is disposed on unload.")]
	[StyleTypedProperty(Property="NextViewButtonStyle", StyleTargetType=typeof(CalendarButton))]
	[StyleTypedProperty(Property="MonthItemStyle", StyleTargetType=typeof(MonthItem))]
	[StyleTypedProperty(Property="PreviousViewButtonStyle", StyleTargetType=typeof(CalendarButton))]
	public partial class MonthCalendar : Control {

		// Events
		/// <summary>Occurs when the SelectedDates collection is changed.</summary>
		[Description("Occurs when the SelectedDates collection is changed.")]
		public event EventHandler<SelectionChangedRoutedEventArgs> SelectionChanged {
			add { AddHandler(SelectionChangedEvent, value); }
			remove { RemoveHandler(SelectionChangedEvent, value); }
		}

		/// <summary>Occurs when the SelectedDates collection is changing.</summary>
		[Description("Occurs when the SelectedDates collection is changing.")]
		public event EventHandler<SelectionChangingRoutedEventArgs> SelectionChanging {
			add { AddHandler(SelectionChangingEvent, value); }
			remove { RemoveHandler(SelectionChangingEvent, value); }
		}


		// Fields
		private DateRangeCollection disabledDates;
		private DateTime? lastSelectedInternal = null;
		private CalendarSelectionAction selectionAction;
		private DateRangeCollection selectedDates;
		private int updatingCounter;
		private QuaneniaLicenseToken token;
		private bool isSynchronizingSelection;
		private bool isDirty;

		// Routed event registrations
		/// <summary>Identifies the SelectionChanged event.</summary>
		public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(EventHandler<SelectionChangedRoutedEventArgs>), typeof(MonthCalendar));
		/// <summary>Identifies the SelectionChanging event.</summary>
		public static readonly RoutedEvent SelectionChangingEvent = EventManager.RegisterRoutedEvent("SelectionChanging", RoutingStrategy.Bubble, typeof(EventHandler<SelectionChangingRoutedEventArgs>), typeof(MonthCalendar));

		// Spoofed property registrations
		internal static readonly DependencyPropertyKey StateProviderPropertyKey = DependencyProperty.RegisterAttachedReadOnly("StateProvider", typeof(ICalendarStateProvider), typeof(MonthCalendar), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

		// Property registrations
		/// <summary>Identifies the ActiveDate dependency property.</summary>
		public static readonly DependencyProperty ActiveDateProperty = DependencyProperty.RegisterAttached("ActiveDate", typeof(DateTime), typeof(MonthCalendar), new FrameworkPropertyMetadata(DateTime.Today, FrameworkPropertyMetadataOptions.Inherits, new PropertyChangedCallback(ActiveDatePropertyChanged), new CoerceValueCallback(ActiveDatePropertyCoerceValue)));
		/// <summary>Identifies the ActiveViewMode dependency property.</summary>
		public static readonly DependencyProperty ActiveViewModeProperty = DependencyProperty.RegisterAttached("ActiveViewMode", typeof(CalendarViewMode), typeof(MonthCalendar), new FrameworkPropertyMetadata(CalendarViewMode.Month, FrameworkPropertyMetadataOptions.Inherits, null, new CoerceValueCallback(ActiveViewModePropertyCoerceValue)));
		/// <summary>Identifies the AreTransitionAnimationsEnabled dependency property.</summary>
		public static readonly DependencyProperty AreTransitionAnimationsEnabledProperty = DependencyProperty.RegisterAttached("AreTransitionAnimationsEnabled", typeof(bool), typeof(MonthCalendar), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));
		/// <summary>Identifies the CalendarWeekRule dependency property.</summary>
		public static readonly DependencyProperty CalendarWeekRuleProperty = DependencyProperty.RegisterAttached("CalendarWeekRule", typeof(CalendarWeekRule?), typeof(MonthCalendar), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
		/// <summary>Identifies the ClearButtonContent dependency property.</summary>
		public static readonly DependencyProperty ClearButtonContentProperty = DependencyProperty.Register("ClearButtonContent", typeof(object), typeof(MonthCalendar), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
		/// <summary>Identifies the ClearButtonContentTemplate dependency property.</summary>
		public static readonly DependencyProperty ClearButtonContentTemplateProperty = DependencyProperty.Register("ClearButtonContentTemplate", typeof(DataTemplate), typeof(MonthCalendar), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
		/// <summary>Identifies the DayItemStyle dependency property.</summary>
		public static readonly DependencyProperty DayItemStyleProperty = DependencyProperty.RegisterAttached("DayItemStyle", typeof(Style), typeof(MonthCalendar), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
		/// <summary>Identifies the DayItemStyleSelector dependency property.</summary>
		public static readonly DependencyProperty DayItemStyleSelectorProperty = DependencyProperty.RegisterAttached("DayItemStyleSelector", typeof(StyleSelector), typeof(MonthCalendar), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
		/// <summary>Identifies the DayOfWeekFormat dependency property.</summary>
		public static readonly DependencyProperty DayOfWeekFormatProperty = DependencyProperty.RegisterAttached("DayOfWeekFormat", typeof(CalendarDayOfWeekFormat), typeof(MonthCalendar), new FrameworkPropertyMetadata(CalendarDayOfWeekFormat.Shortest, FrameworkPropertyMetadataOptions.Inherits));
		/// <summary>Identifies the DayOfWeekItemStyle dependency property.</summary>
		public static readonly DependencyProperty DayOfWeekItemStyleProperty = DependencyProperty.RegisterAttached("DayOfWeekItemStyle", typeof(Style), typeof(MonthCalendar), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
		/// <summary>Identifies the DayOfWeekItemStyleSelector dependency property.</summary>
		public static readonly DependencyProperty DayOfWeekItemStyleSelectorProperty = DependencyProperty.RegisterAttached("DayOfWeekItemStyleSelector", typeof(StyleSelector), typeof(MonthCalendar), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
		/// <summary>Identifies the DecadeItemStyle dependency property.</summary>
		public static readonly DependencyProperty DecadeItemStyleProperty = DependencyProperty.RegisterAttached("DecadeItemStyle", typeof(Style), typeof(MonthCalendar), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
		/// <summary>Identifies the DecadeItemStyleSelector dependency property.</summary>
		public static readonly DependencyProperty DecadeItemStyleSelectorProperty = DependencyProperty.RegisterAttached("DecadeItemStyleSelector", typeof(StyleSelector), typeof(MonthCalendar), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
		/// <summary>Identifies the DisabledDaysOfWeek dependency property.</summary>
		public static readonly DependencyProperty DisabledDaysOfWeekProperty = DependencyProperty.Register("DisabledDaysOfWeek", typeof(DaysOfWeek), typeof(MonthCalendar), new FrameworkPropertyMetadata(DaysOfWeek.None, new PropertyChangedCallback(DisabledDatesPropertyChanged)));
		/// <summary>Identifies the FirstDayOfWeekProperty dependency property.</summary>
		public static readonly DependencyProperty FirstDayOfWeekProperty = DependencyProperty.RegisterAttached("FirstDayOfWeek", typeof(DayOfWeek?), typeof(MonthCalendar), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
		/// <summary>Identifies the IsClearButtonVisible dependency property.</summary>
		public static readonly DependencyProperty IsClearButtonVisibleProperty = DependencyProperty.Register("IsClearButtonVisible", typeof(bool), typeof(MonthCalendar), new FrameworkPropertyMetadata(false));
		/// <summary>Identifies the IsDayOfWeekHeaderVisible dependency property.</summary>
		public static readonly DependencyProperty IsDayOfWeekHeaderVisibleProperty = DependencyProperty.RegisterAttached("IsDayOfWeekHeaderVisible", typeof(bool), typeof(MonthCalendar), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits));
		/// <summary>Identifies the IsDayOfWeekSelectionEnabled dependency property.</summary>
		public static readonly DependencyProperty IsDayOfWeekSelectionEnabledProperty = DependencyProperty.RegisterAttached("IsDayOfWeekSelectionEnabled", typeof(bool), typeof(MonthCalendar), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits, null, new CoerceValueCallback(IsDayOfWeekSelectionEnabledPropertyCoerceValue)));
		/// <summary>Identifies the IsTodayButtonVisible dependency property.</summary>
		public static readonly DependencyProperty IsTodayButtonVisibleProperty = DependencyProperty.Register("IsTodayButtonVisible", typeof(bool), typeof(MonthCalendar), new FrameworkPropertyMetadata(true));
		/// <summary>Identifies the IsTodayHighlighted dependency property.</summary>
		public static readonly DependencyProperty IsTodayHighlightedProperty = DependencyProperty.RegisterAttached("IsTodayHighlighted", typeof(bool), typeof(MonthCalendar), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits));
		/// <summary>Identifies the IsWeekNumberColumnVisible dependency property.</summary>
		public static readonly DependencyProperty IsWeekNumberColumnVisibleProperty = DependencyProperty.RegisterAttached("IsWeekNumberColumnVisible", typeof(bool), typeof(MonthCalendar), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));
		/// <summary>Identifies the IsWeekNumberSelectionEnabled dependency property.</summary>
		public static readonly DependencyProperty IsWeekNumberSelectionEnabledProperty = DependencyProperty.RegisterAttached("IsWeekNumberSelectionEnabled", typeof(bool), typeof(MonthCalendar), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits, null, new CoerceValueCallback(IsWeekNumberSelectionEnabledPropertyCoerceValue)));
		/// <summary>Identifies the MaxDate dependency property.</summary>
		public static readonly DependencyProperty MaxDateProperty = DependencyProperty.Register("MaxDate", typeof(DateTime), typeof(MonthCalendar), new FrameworkPropertyMetadata(DateTimeHelper.DefaultMaxDateTime, new PropertyChangedCallback(MaxDatePropertyChanged), new CoerceValueCallback(MaxDatePropertyCoerceValue)));
		/// <summary>Identifies the MaxSelectionCount dependency property.</summary>
		public static readonly DependencyProperty MaxSelectionCountProperty = DependencyProperty.Register("MaxSelectionCount", typeof(int), typeof(MonthCalendar), new FrameworkPropertyMetadata((int)-1), new ValidateValueCallback(MaxSelectionCountPropertyIsValidValue));
		/// <summary>Identifies the MaxViewMode dependency property.</summary>
		public static readonly DependencyProperty MaxViewModeProperty = DependencyProperty.Register("MaxViewMode", typeof(CalendarViewMode), typeof(MonthCalendar), new FrameworkPropertyMetadata(CalendarViewMode.Century, new PropertyChangedCallback(MaxViewModePropertyChanged)));
		/// <summary>Identifies the MinDate dependency property.</summary>
		public static readonly DependencyProperty MinDateProperty = DependencyProperty.Register("MinDate", typeof(DateTime), typeof(MonthCalendar), new FrameworkPropertyMetadata(DateTimeHelper.DefaultMinDateTime, new PropertyChangedCallback(DateTimeRangePropertyChanged), new CoerceValueCallback(MinDatePropertyCoerceValue)));
		/// <summary>Identifies the MonthItemStyle dependency property.</summary>
		public static readonly DependencyProperty MonthItemStyleProperty = DependencyProperty.RegisterAttached("MonthItemStyle", typeof(Style), typeof(MonthCalendar), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
		/// <summary>Identifies the MonthItemStyleSelector dependency property.</summary>
		public static readonly DependencyProperty MonthItemStyleSelectorProperty = DependencyProperty.RegisterAttached("MonthItemStyleSelector", typeof(StyleSelector), typeof(MonthCalendar), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
		/// <summary>Identifies the NextViewButtonStyle dependency property.</summary>
		public static readonly DependencyProperty NextViewButtonStyleProperty = DependencyProperty.RegisterAttached("NextViewButtonStyle", typeof(Style), typeof(MonthCalendar), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
		/// <summary>Identifies the PreviousViewButtonStyle dependency property.</summary>
		public static readonly DependencyProperty PreviousViewButtonStyleProperty = DependencyProperty.RegisterAttached("PreviousViewButtonStyle", typeof(Style), typeof(MonthCalendar), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
		/// <summary>Identifies the SelectedDate dependency property.</summary>
		public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register("SelectedDate", typeof(DateTime?), typeof(MonthCalendar), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(SelectedDatePropertyChanged), new CoerceValueCallback(SelectedDatePropertyCoerceValue)));
		/// <summary>Identifies the SelectionMode dependency property.</summary>
		public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register("SelectionMode", typeof(CalendarSelectionMode), typeof(MonthCalendar), new FrameworkPropertyMetadata(CalendarSelectionMode.Single, new PropertyChangedCallback(SelectionModePropertyChanged)));
		/// <summary>Identifies the StateProvider dependency property.</summary>
		public static readonly DependencyProperty StateProviderProperty = MonthCalendar.StateProviderPropertyKey.DependencyProperty;
		/// <summary>Identifies the ViewResetMode dependency property.</summary>
		public static readonly DependencyProperty ViewResetModeProperty = DependencyProperty.Register("ViewResetMode", typeof(CalendarViewResetMode), typeof(MonthCalendar), new FrameworkPropertyMetadata(CalendarViewResetMode.None));
		/// <summary>Identifies the WeekNumberItemStyle dependency property.</summary>
		public static readonly DependencyProperty WeekNumberItemStyleProperty = DependencyProperty.RegisterAttached("WeekNumberItemStyle", typeof(Style), typeof(MonthCalendar), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
		/// <summary>Identifies the WeekNumberItemStyleSelector dependency property.</summary>
		public static readonly DependencyProperty WeekNumberItemStyleSelectorProperty = DependencyProperty.RegisterAttached("WeekNumberItemStyleSelector", typeof(StyleSelector), typeof(MonthCalendar), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
		/// <summary>Identifies the YearItemStyle dependency property.</summary>
		public static readonly DependencyProperty YearItemStyleProperty = DependencyProperty.RegisterAttached("YearItemStyle", typeof(Style), typeof(MonthCalendar), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
		/// <summary>Identifies the YearItemStyleSelectorProperty dependency property.</summary>
		public static readonly DependencyProperty YearItemStyleSelectorProperty = DependencyProperty.RegisterAttached("YearItemStyleSelector", typeof(StyleSelector), typeof(MonthCalendar), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));


		/// <summary>
		/// Initializes static members of the <see cref="MonthCalendar"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static MonthCalendar()  {
			DefaultStyleKeyProperty.OverrideMetadata(typeof(MonthCalendar), new FrameworkPropertyMetadata(typeof(MonthCalendar)));
			FocusableProperty.OverrideMetadata(typeof(MonthCalendar), new FrameworkPropertyMetadata(true));
			IsTabStopProperty.OverrideMetadata(typeof(MonthCalendar), new FrameworkPropertyMetadata(false));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MonthCalendar"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		public MonthCalendar() : base() {
			// Setup fields
			this.disabledDates = new DateRangeCollection();
			this.disabledDates.CollectionChanged += new NotifyCollectionChangedEventHandler(OnDisabledDatesCollectionChanged);
			this.selectedDates = new DateRangeCollection();
			this.selectedDates.InternalCollectionChanged += new EventHandler<DateRangeCollectionChangedEventArgs>(OnSelectedDatesInternalCollectionChanged);
			this.selectedDates.InternalCollectionChanging += new EventHandler<DateRangeCollectionChangingEventArgs>(OnSelectedDatesInternalCollectionChanging);
			this.selectedDates.FilterDateRangesCallback = delegate(SimpleDateRangeCollection r) { this.FilterDateRanges(r); };

			this.CoerceValue(IsDayOfWeekSelectionEnabledProperty);
			this.CoerceValue(IsWeekNumberSelectionEnabledProperty);
			this.ResetCommandBindings();
			this.ResetInputBindings();

			this.OnStateChanged();

			this.AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler(this.OnLoaded));
			this.AddHandler(FrameworkElement.UnloadedEvent, new RoutedEventHandler(this.OnUnloaded));

			if (BrowserInteropHelper.IsBrowserHosted)
				new EditorsAssemblyThemedResourceDictionaryRegistrar().Register();
		}

		private void ApplyDayItemSelectionRules(DayItem item, Boolean clearSelection) {
			if (item != null) {
				SelectedDates.BeginUpdate();
				try {
					// Reset if requested
					if (clearSelection)
						SelectedDates.Clear();
					this.selectedDates.Add(item.Date);
				}
				finally {
					SelectedDates.EndUpdate();
				}
			}
		}

		private void ApplyDayOfWeekItemSelectionRules(DayOfWeekItem item, Boolean clearSelection) {
			if (item != null) {
				SelectedDates.BeginUpdate();
				try {
					// Reset if requested
					if (clearSelection)
						SelectedDates.Clear();

					IDateRangeCollection dateRanges = DateRangeCollection.FromMonthAndDayOfWeek(item.Date, item.DayOfWeek);
					this.selectedDates.AddRange(dateRanges);
				}
				finally {
					SelectedDates.EndUpdate();
				}
			}
		}

		private void ApplyDecadeItemSelectionRules(DecadeItem item, Boolean clearSelection) {
			if (item != null) {
				SelectedDates.BeginUpdate();
				try {
					// Reset if requested
					if (clearSelection)
						SelectedDates.Clear();
					this.selectedDates.Add(DateRange.FromDecade(item.Date));
				}
				finally {
					SelectedDates.EndUpdate();
				}
			}
		}

		private void ApplyMonthItemSelectionRules(MonthItem item, Boolean clearSelection) {
			if (item != null) {
				SelectedDates.BeginUpdate();
				try {
					// Reset if requested
					if (clearSelection)
						SelectedDates.Clear();
					this.selectedDates.Add(DateRange.FromMonth(item.Date));
				}
				finally {
					SelectedDates.EndUpdate();
				}
			}
		}

		private void ApplyWeekNumberItemSelectionRules(WeekNumberItem item, Boolean clearSelection) {
			if (item != null) {
				SelectedDates.BeginUpdate();
				try {
					// Reset if requested
					if (clearSelection)
						SelectedDates.Clear();

					IDateRangeCollection dateRanges = DateRangeCollection.FromMonthAndWeek(item.Date, item.Week, GetCalendarWeekRule(CalendarWeekRule), GetFirstDayOfWeek(FirstDayOfWeek));
					this.selectedDates.AddRange(dateRanges);
				}
				finally {
					SelectedDates.EndUpdate();
				}
			}
		}

		private void ApplyYearItemSelectionRules(YearItem item, Boolean clearSelection) {
			if (item != null) {
				SelectedDates.BeginUpdate();
				try {
					// Reset if requested
					if (clearSelection)
						SelectedDates.Clear();
					SelectedDates.Add(DateRange.FromYear(item.Date));
				}
				finally {
					SelectedDates.EndUpdate();
				}
			}
		}

		internal void ApplySelectionRules(ViewItemBase item, Boolean clearSelection) {
			switch (item) {
				case DayItem dayItem:
					this.ApplyDayItemSelectionRules(dayItem, clearSelection);
					break;
				case DayOfWeekItem dayOfWeekItem:
					this.ApplyDayOfWeekItemSelectionRules(dayOfWeekItem, clearSelection);
					break;
				case DecadeItem decadeItem:
					this.ApplyDecadeItemSelectionRules(decadeItem, clearSelection);
					break;
				case MonthItem monthItem:
					this.ApplyMonthItemSelectionRules(monthItem, clearSelection);
					break;
				case WeekNumberItem weekNumberItem:
					this.ApplyWeekNumberItemSelectionRules(weekNumberItem, clearSelection);
					break;
				case YearItem yearItem:
					this.ApplyYearItemSelectionRules(yearItem, clearSelection);
					break;
			}
		}

		private void ClearViewSelectionCacheItems() {
			this.selectedDates.AddHandler();
		}

		/// <summary>
		/// Coerces the value of the <see cref="MonthCalendar.ActiveDateProperty"/>.
		/// </summary>
		/// <param name="o">The object to coerce the value on.</param>
		/// <param name="value">The value to coerce.</param>
		/// <returns>The coerced value.</returns>
		private static object ActiveDatePropertyCoerceValue(DependencyObject o, object value) {
			DateTime dateValue = ((DateTime)value).Date;

			MonthCalendar obj = o as MonthCalendar;
			if (obj != null) {
				
				if (dateValue > obj.MaxDate)
					dateValue = obj.MaxDate;
				else if (dateValue < obj.MinDate)
					dateValue = obj.MinDate;
			}

			return dateValue;
		}

		/// <summary>
		/// Coerces the value of the <see cref="MonthCalendar.ActiveViewModeProperty"/>.
		/// </summary>
		/// <param name="o">The object to coerce the value on.</param>
		/// <param name="value">The value to coerce.</param>
		/// <returns>The coerced value.</returns>
		private static object ActiveViewModePropertyCoerceValue(DependencyObject o, object value) {
			MonthCalendar obj = o as MonthCalendar;
			if ((obj != null) && ((CalendarViewMode)value > obj.MaxViewMode)) {
				return obj.MaxViewMode;
			}
			return value;
		}

		/// <summary>
		/// Coerces the value of the <see cref="MonthCalendar.IsDayOfWeekSelectionEnabledProperty"/>.
		/// </summary>
		/// <param name="o">The object to coerce the value on.</param>
		/// <param name="value">The value to coerce.</param>
		/// <returns>The coerced value.</returns>
		private static object IsDayOfWeekSelectionEnabledPropertyCoerceValue(DependencyObject o, object value) {
			MonthCalendar obj = o as MonthCalendar;
			if ((obj != null) && ((obj.SelectionMode == CalendarSelectionMode.None) || (obj.SelectionMode == CalendarSelectionMode.Range)))
				return false;
			return value;
		}

		/// <summary>
		/// Coerces the value of the <see cref="MonthCalendar.IsWeekNumberSelectionEnabledProperty"/>.
		/// </summary>
		/// <param name="o">The object to coerce the value on.</param>
		/// <param name="value">The value to coerce.</param>
		/// <returns>The coerced value.</returns>
		private static object IsWeekNumberSelectionEnabledPropertyCoerceValue(DependencyObject o, object value) {
			MonthCalendar obj = o as MonthCalendar;
			if ((obj != null) && (obj.SelectionMode == CalendarSelectionMode.None))
				return false;
			return value;
		}

		/// <summary>
		/// Coerces the value of the <see cref="MonthCalendar.MaxDateProperty"/>.
		/// </summary>
		/// <param name="o">The object to coerce the value on.</param>
		/// <param name="value">The value to coerce.</param>
		/// <returns>The coerced value.</returns>
		private static object MaxDatePropertyCoerceValue(DependencyObject o, object value) {
			DateTime dateValue = ((DateTime)value).Date;

			MonthCalendar obj = o as MonthCalendar;
			if ((obj != null) && (dateValue < obj.MinDate))
				dateValue = obj.MinDate;

			return dateValue;
		}

		/// <summary>
		/// Validates the value of the <see cref="MonthCalendar.MaxSelectionCountProperty"/>.
		/// </summary>
		/// <param name="value">The value to validate.</param>
		/// <returns><c>true</c> if the value is valid; otherwise, <c>false</c>.</returns>
		private static bool MaxSelectionCountPropertyIsValidValue(object value) {
			return ValidationHelper.ValidateInt32IsGreaterThanOrEqual(value, -1);
		}

		/// <summary>
		/// Coerces the value of the <see cref="MonthCalendar.MinDateProperty"/>.
		/// </summary>
		/// <param name="o">The object to coerce the value on.</param>
		/// <param name="value">The value to coerce.</param>
		/// <returns>The coerced value.</returns>
		private static object MinDatePropertyCoerceValue(DependencyObject o, object value)
		{
			return ((DateTime)value).Date;
		}

		/// <summary>
		/// Coerces the value of the <see cref="MonthCalendar.SelectedDateProperty"/>.
		/// </summary>
		/// <param name="o">The object to coerce the value on.</param>
		/// <param name="value">The value to coerce.</param>
		/// <returns>The coerced value.</returns>
		private static object SelectedDatePropertyCoerceValue(DependencyObject o, object value)
		{
			return value switch
			{
				DateTime dateTime => dateTime.Date,
				_ => null
			};
		}

		/// <summary>
		/// Returns a <see cref="CalendarWeekRule"/> in place of null.
		/// </summary>
		/// <param name="rule">The <see cref="CalendarWeekRule"/> value.</param>
		/// <returns><see cref="CalendarWeekRule"/> value.</returns>
		internal static CalendarWeekRule GetCalendarWeekRule(CalendarWeekRule? rule)
        {
			return rule ?? CultureInfo.CurrentCulture.DateTimeFormat.CalendarWeekRule;
		}

		/// <summary>
		/// Returns a <see cref="DayOfWeek"/> in place of null.
		/// </summary>
		/// <param name="day">The <see cref="DayOfWeek"/> value.</param>
		/// <returns><see cref="DayOfWeek"/> value.</returns>
		internal static DayOfWeek GetFirstDayOfWeek(DayOfWeek? day) {
			return day ?? CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
		}

		/// <summary>
		/// Returns if the specified date is valid and not disabled.
		/// </summary>
		/// <param name="date">The date to check.</param>
		/// <returns><c>True</c> if the date is valid and not disabled; otherwise, <c>false</c>.</returns>
		private Boolean IsValidAndEnabled(DateTime date) {
			if ((date < MinDate) || (date > MaxDate)) return false;
			if (DateTimeHelper.Contains(DisabledDaysOfWeek, date.DayOfWeek)) return false;
			return !this.disabledDates.Contains(date);
		}

		/// <summary>
		/// Checks whether the specified date can be selected and, when it lies in a disabled date range, how far the range extends.
		/// </summary>
		/// <param name="date">The <see cref="DateTime"/> to start at.</param>
		/// <param name="direction">if set to <c>false</c> go backwards; otherwise, go forwards.</param>
		/// <param name="days">When this method returns, contains the number of days to skip, or <see cref="Int32.MinValue"/> if all days of the week are disabled.</param>
		/// <returns><c>True</c> if the date can be selected; otherwise, <c>false</c>.</returns>
		private Boolean IsValidForward(DateTime date, Boolean direction, out Int32 days) {
			// Don't call when all of the contained days are disabled
			if (DaysOfWeek.All == DisabledDaysOfWeek) {
				days = Int32.MinValue;
				return false;
			}

			days = 1;
			if ((date < MinDate) || (date > MaxDate)) return false;
			if (DateTimeHelper.Contains(DisabledDaysOfWeek, date.DayOfWeek)) return false;

			// Get the index of the disabled range
			Int32 index = this.disabledDates.IndexOf(date);
			if (-1 == index)
				return true;

			// Get the disabled range
			DateRange range = disabledDates[index];
			TimeSpan span;

			// Forward
			if (direction) {
				span = (range.LastDate - date);
				days = (Int32)span.TotalDays + 1;
			}

			// Backward
			else {
				span = date - range.FirstDate;
				days = (Int32)span.TotalDays + 1;
			}

			return false;
		}

		private static Boolean IsControlAndShiftPressed()
		{
			return ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) == (ModifierKeys.Control | ModifierKeys.Shift));
		}

		private static Boolean IsControlPressed()
		{
			return ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control);
		}

		private static Boolean IsShiftPressed()
		{
			return ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift);
		}

		/// <summary>
		/// Indicates if the active day is being synchronized to or from the SelectedDate property.
		/// </summary>
		private Boolean IsSynchronizingSelection {
			get { return isSynchronizingSelection; }
			set { isSynchronizingSelection = value; }
		}

		/// <summary>
		/// Called when the value of the <see cref="MonthCalendar.ActiveDateProperty"/> changes.
		/// </summary>
		/// <param name="o">The dependency object the change occurred on.</param>
		/// <param name="e">Arguments identifying the change.</param>
		private static void ActiveDatePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
			MonthCalendar obj = o as MonthCalendar;
			if (obj != null)
				obj.OnStateChanged();
		}

		private void OnDisabledDatesCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e) {
			this.ClearViewSelectionCacheItems();
			this.OnStateChanged();
		}

		/// <summary>
		/// Called when the value of the <see cref="MonthCalendar.DisabledDaysOfWeekProperty"/> changes.
		/// </summary>
		/// <param name="o">The dependency object the change occurred on.</param>
		/// <param name="e">Arguments identifying the change.</param>
		private static void DisabledDatesPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
			MonthCalendar obj = o as MonthCalendar;
			if (obj != null) {
				obj.ClearViewSelectionCacheItems();
				obj.OnStateChanged();
			}
		}

		private void OnLoaded(Object sender, RoutedEventArgs e) {
            token = new EditorsLicenseToken(this);
        }

		/// <summary>
		/// Called when the value of the <see cref="MonthCalendar.MaxDateProperty"/> changes.
		/// </summary>
		/// <param name="o">The dependency object the change occurred on.</param>
		/// <param name="e">Arguments identifying the change.</param>
		private static void MaxDatePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
			MonthCalendar obj = o as MonthCalendar;
			if (obj != null) {
				obj.CoerceValue(MonthCalendar.ActiveDateProperty);
				obj.ClearViewSelectionCacheItems();
				obj.OnStateChanged();
			}
		}

		/// <summary>
		/// Called when the value of the <see cref="MonthCalendar.MinDateProperty"/> changes.
		/// </summary>
		/// <param name="o">The dependency object the change occurred on.</param>
		/// <param name="e">Arguments identifying the change.</param>
		private static void DateTimeRangePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
			MonthCalendar obj = o as MonthCalendar;
			if (obj != null) {
				obj.CoerceValue(MonthCalendar.MaxDateProperty);
				obj.CoerceValue(MonthCalendar.ActiveDateProperty);
				obj.ClearViewSelectionCacheItems();
				obj.OnStateChanged();
			}
		}

		/// <summary>
		/// Called when the value of the <see cref="MonthCalendar.MaxViewModeProperty"/> changes.
		/// </summary>
		/// <param name="o">The dependency object the change occurred on.</param>
		/// <param name="e">Arguments identifying the change.</param>
		private static void MaxViewModePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
			MonthCalendar obj = o as MonthCalendar;
			if (obj != null)
				obj.CoerceValue(MonthCalendar.ActiveViewModeProperty);
		}

		/// <summary>
		/// Called when the value of the <see cref="MonthCalendar.SelectedDateProperty"/> changes.
		/// </summary>
		/// <param name="o">The dependency object the change occurred on.</param>
		/// <param name="e">Arguments identifying the change.</param>
		private static void SelectedDatePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
			MonthCalendar obj = o as MonthCalendar;
			if (obj != null) {
				if (!obj.IsSynchronizingSelection) {
					obj.IsSynchronizingSelection = true;
					obj.SelectedDates.BeginUpdate();
					try {
						obj.SelectedDates.Clear();
						DateTime? value = obj.SelectedDate;
						if (value != null)
							obj.SelectedDates.Add(value.Value);
					}
					finally {
						obj.SelectedDates.EndUpdate();
						obj.IsSynchronizingSelection = false;
					}
				}

				// Set view appropriately
				if (obj.ViewResetMode == CalendarViewResetMode.FirstSelected) {
					var date = obj.SelectedDate;
					if (date.HasValue) {
						// Synchronize active date, without animations when not loaded
						Boolean suspendAnimations = !obj.IsLoaded;
						Boolean oldAnimationsEnabled = obj.AreTransitionAnimationsEnabled;
						if (suspendAnimations)
							obj.AreTransitionAnimationsEnabled = false;
						try {
							obj.ActiveDate = obj.SelectedDate.Value;
						}
						finally {
							if (suspendAnimations) {
								obj.ClearValue(MonthCalendar.AreTransitionAnimationsEnabledProperty);
								if (obj.AreTransitionAnimationsEnabled != oldAnimationsEnabled)
									obj.AreTransitionAnimationsEnabled = oldAnimationsEnabled;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Called when the selected dates collection has changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="DateRangeCollectionChangedEventArgs"/> instance containing the event data.</param>
		private void OnSelectedDatesInternalCollectionChanged(Object sender, DateRangeCollectionChangedEventArgs e) {
			// Synchronize the selected date
			if (!this.IsSynchronizingSelection) {
				this.IsSynchronizingSelection = true;
				try {
					if (SelectedDates.Count != 0)
						SelectedDate = SelectedDates[0].FirstDate;
					else
						SelectedDate = null;
				}
				finally {
					this.IsSynchronizingSelection = false;
				}
			}

			this.OnStateChanged();

			// Raise the event
			SelectionChangedRoutedEventArgs args = new SelectionChangedRoutedEventArgs(SelectionChangedEvent, e.OldItems, e.NewItems, this.selectionAction);
			this.selectionAction = CalendarSelectionAction.Unknown;
			this.OnSelectionChanged(args);

			// Update automation
			MonthCalendarAutomationPeer peer = UIElementAutomationPeer.FromElement(this) as MonthCalendarAutomationPeer;
			if (peer != null)
				peer.InvalidatePeer();
		}

		/// <summary>
		/// Called when the selected dates collection is changing.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="DateRangeCollectionChangingEventArgs"/> instance containing the event data.</param>
		private void OnSelectedDatesInternalCollectionChanging(Object sender, DateRangeCollectionChangingEventArgs e) {
			SelectionChangingRoutedEventArgs args = new SelectionChangingRoutedEventArgs(SelectionChangingEvent, e.OldItems, e.NewItems, this.selectionAction);
			this.OnSelectionChanging(args);
			if (args.Cancel) {
				e.Cancel = true;
				this.selectionAction = CalendarSelectionAction.Unknown;
			}
		}

		/// <summary>
		/// Called when the value of the <see cref="MonthCalendar.SelectionModeProperty"/> changes.
		/// </summary>
		/// <param name="o">The dependency object the change occurred on.</param>
		/// <param name="e">Arguments identifying the change.</param>
		private static void SelectionModePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
			MonthCalendar obj = o as MonthCalendar;
			if (obj != null) {
				obj.CoerceValue(MonthCalendar.IsDayOfWeekSelectionEnabledProperty);
				obj.CoerceValue(MonthCalendar.IsWeekNumberSelectionEnabledProperty);
				obj.ResetInputBindings();
			}
		}

		private void OnUnloaded(Object sender, RoutedEventArgs e) {
			if (this.token != null) {
				this.token.Dispose();
				this.token = null;
			}
		}

		/// <summary>
		/// Applies selection rules for a <see cref="DayItem"/>.
		/// </summary>
		/// <param name="item">The selected <see cref="DayItem"/>.</param>
		private void ApplyDayItemSelectionRules(DayItem item) {
			if (item == null) return;

			// Focus the item
			item.Focus();

			// Set the selection action
			this.selectionAction = CalendarSelectionAction.ItemClick;

			// Set selection
			this.SelectDates(item.Date);

			// Set the active date
			ActiveDate = item.Date;
		}

		/// <summary>
		/// Applies selection rules for a <see cref="DayOfWeekItem"/>.
		/// </summary>
		/// <param name="item">The selected <see cref="DayOfWeekItem"/>.</param>
		private void ApplyDayOfWeekItemSelectionRules(DayOfWeekItem item) {
			if (item == null) return;
			if (!IsDayOfWeekSelectionEnabled) return;

			// Set the selection action
			this.selectionAction = CalendarSelectionAction.ItemClick;

			// Set selection
			IDateRangeCollection dateRanges = DateRangeCollection.FromMonthAndDayOfWeek(item.Date, item.DayOfWeek);
			this.SelectDates(dateRanges);
		}

		/// <summary>
		/// Applies selection rules for a <see cref="DecadeItem"/>.
		/// </summary>
		/// <param name="item">The selected <see cref="DecadeItem"/>.</param>
		private void ApplyDecadeItemSelectionRules(DecadeItem item) {
			if (item == null) return;

			int x = (item.Date.Year / 10 * 10) + (ActiveDate.Year - (ActiveDate.Year / 10 * 10));

			SetValue(TransitionPresenter.IsTransitioningSuspendedProperty, true);
			try {
				// Switch to decade view
				ActiveViewMode = CalendarViewMode.Decade;

				// Apply active date
				int m = Math.Min(ActiveDate.Month, CultureInfo.InvariantCulture.Calendar.GetMonthsInYear(x));
				int d = Math.Min(ActiveDate.Day, DateTime.DaysInMonth(x, m));
				ActiveDate = new DateTime(x, m, d);
			}
			finally {
				ClearValue(TransitionPresenter.IsTransitioningSuspendedProperty);
			}
		}

		/// <summary>
		/// Applies selection rules for a <see cref="MonthItem"/>.
		/// </summary>
		/// <param name="item">The selected <see cref="MonthItem"/>.</param>
		private void ApplyMonthItemSelectionRules(MonthItem item) {
			if (item == null) return;

			SetValue(TransitionPresenter.IsTransitioningSuspendedProperty, true);
			try {
				// Switch to day view
				ActiveViewMode = CalendarViewMode.Month;

				// Apply active date
				int y = item.Date.Year;
				int m = Math.Min(item.Date.Month, CultureInfo.InvariantCulture.Calendar.GetMonthsInYear(y));
				int d = Math.Min(ActiveDate.Day, DateTime.DaysInMonth(y, m));
				ActiveDate = new DateTime(y, m, d);
			}
			finally {
				ClearValue(TransitionPresenter.IsTransitioningSuspendedProperty);
			}
		}

		/// <summary>
		/// Applies selection rules for a <see cref="WeekNumberItem"/>.
		/// </summary>
		/// <param name="item">The selected <see cref="WeekNumberItem"/>.</param>
		private void ApplyWeekNumberItemSelectionRules(WeekNumberItem item) {
			if (item == null) return;
			if (!IsWeekNumberSelectionEnabled) return;

			// Set the selection action
			this.selectionAction = CalendarSelectionAction.ItemClick;

			// Set selection
			IDateRangeCollection dateRanges = DateRangeCollection.FromMonthAndWeek(item.Date, item.Week, GetCalendarWeekRule(CalendarWeekRule), GetFirstDayOfWeek(FirstDayOfWeek));
			this.SelectDates(dateRanges);
		}

		/// <summary>
		/// Applies selection rules for a <see cref="YearItem"/>.
		/// </summary>
		/// <param name="item">The selected <see cref="YearItem"/>.</param>
		private void ApplyYearItemSelectionRules(YearItem item) {
			if (item == null) return;

			SetValue(TransitionPresenter.IsTransitioningSuspendedProperty, true);
			try {
				// Switch to year view
				ActiveViewMode = CalendarViewMode.Year;

				// Apply active date
				int y = item.Date.Year;
				int m = Math.Min(this.ActiveDate.Month, CultureInfo.InvariantCulture.Calendar.GetMonthsInYear(y));
				int d = Math.Min(ActiveDate.Day, DateTime.DaysInMonth(y, m));
				ActiveDate = new DateTime(y, m, d);
			}
			finally {
				ClearValue(TransitionPresenter.IsTransitioningSuspendedProperty);
			}
		}

		internal void ApplySelectionRules(ViewItemBase item) {
			switch (item) {
				case DayItem dayItem:
					this.ApplyDayItemSelectionRules(dayItem);
					break;
				case DayOfWeekItem dayOfWeekItem:
					this.ApplyDayOfWeekItemSelectionRules(dayOfWeekItem);
					break;
				case DecadeItem decadeItem:
					this.ApplyDecadeItemSelectionRules(decadeItem);
					break;
				case MonthItem monthItem:
					this.ApplyMonthItemSelectionRules(monthItem);
					break;
				case WeekNumberItem weekNumberItem:
					this.ApplyWeekNumberItemSelectionRules(weekNumberItem);
					break;
				case YearItem yearItem:
					this.ApplyYearItemSelectionRules(yearItem);
					break;
			}
		}

		/// <summary>
		/// Removes the selection of the specified <see cref="DayItem"/>.
		/// </summary>
		/// <param name="item">The item to remove.</param>
		private void RemoveDayItemSelectionRules(DayItem item) {
			if (item == null) return;

			SelectedDates.BeginUpdate();
			try {
				selectedDates.Remove(item.Date);
			}
			finally {
				SelectedDates.EndUpdate();
			}
		}

		/// <summary>
		/// Removes the selection of the specified <see cref="DayOfWeekItem"/>.
		/// </summary>
		/// <param name="item">The item to remove.</param>
		private void RemoveDayOfWeekItemSelectionRules(DayOfWeekItem item) {
			if (item == null) return;

			SelectedDates.BeginUpdate();
			try {
				IDateRangeCollection dateRanges = DateRangeCollection.FromMonthAndDayOfWeek(item.Date, item.DayOfWeek);
				this.selectedDates.RemoveRange(dateRanges);
			}
			finally {
				SelectedDates.EndUpdate();
			}
		}

		/// <summary>
		/// Removes the selection of the specified <see cref="DecadeItem"/>.
		/// </summary>
		/// <param name="item">The item to remove.</param>
		private void RemoveDecadeItemSelectionRules(DecadeItem item) {
			if (item == null) return;

			SelectedDates.BeginUpdate();
			try {
				this.selectedDates.Remove(DateRange.FromDecade(item.Date));
			}
			finally {
				SelectedDates.EndUpdate();
			}
		}

		/// <summary>
		/// Removes the selection of the specified <see cref="MonthItem"/>.
		/// </summary>
		/// <param name="item">The item to remove.</param>
		private void RemoveMonthItemSelectionRules(MonthItem item) {
			if (item == null) return;

			SelectedDates.BeginUpdate();
			try {
				this.selectedDates.Remove(DateRange.FromMonth(item.Date));
			}
			finally {
				SelectedDates.EndUpdate();
			}
		}

		/// <summary>
		/// Removes the selection of the specified <see cref="WeekNumberItem"/>.
		/// </summary>
		/// <param name="item">The item to remove.</param>
		private void RemoveWeekNumberItemSelectionRules(WeekNumberItem item) {
			if (item == null) return;

			SelectedDates.BeginUpdate();
			try {
				IDateRangeCollection dateRanges = DateRangeCollection.FromMonthAndWeek(item.Date, item.Week, GetCalendarWeekRule(CalendarWeekRule), GetFirstDayOfWeek(FirstDayOfWeek));
				this.selectedDates.RemoveRange(dateRanges);
			}
			finally {
				SelectedDates.EndUpdate();
			}
		}

		/// <summary>
		/// Removes the selection of the specified <see cref="YearItem"/>.
		/// </summary>
		/// <param name="item">The item to remove.</param>
		private void RemoveYearItemSelectionRules(YearItem item) {
			if (item == null) return;

			SelectedDates.BeginUpdate();
			try {
				this.selectedDates.Remove(DateRange.FromYear(item.Date));
			}
			finally {
				SelectedDates.EndUpdate();
			}
		}

		internal void RemoveSelectionRules(ViewItemBase item) {
			switch (item) {
				case DayItem dayItem:
					this.RemoveDayItemSelectionRules(dayItem);
					break;
				case DayOfWeekItem dayOfWeekItem:
					this.RemoveDayOfWeekItemSelectionRules(dayOfWeekItem);
					break;
				case DecadeItem decadeItem:
					this.RemoveDecadeItemSelectionRules(decadeItem);
					break;
				case MonthItem monthItem:
					this.RemoveMonthItemSelectionRules(monthItem);
					break;
				case WeekNumberItem weekNumberItem:
					this.RemoveWeekNumberItemSelectionRules(weekNumberItem);
					break;
				case YearItem yearItem:
					this.RemoveYearItemSelectionRules(yearItem);
					break;
			}
		}

		/// <summary>
		/// Moves the specified date to the nearest enabled date, searching in the specified direction first.
		/// </summary>
		/// <param name="date">The date to adjust.</param>
		/// <param name="forward">if set to <c>true</c> search forwards; otherwise, search backwards.</param>
		/// <returns><c>true</c> if an enabled date was found; otherwise, <c>false</c>.</returns>
		private Boolean CoerceToEnabledDate(ref DateTime date, Boolean forward) {
			return this.CoerceToEnabledDate(ref date, forward, true);
		}

		/// <summary>
		/// Moves the specified date to the nearest enabled date, searching in the specified direction.
		/// </summary>
		/// <param name="date">The date to adjust.</param>
		/// <param name="forward">if set to <c>true</c> search forwards; otherwise, search backwards.</param>
		/// <param name="tryOtherDirection">if set to <c>true</c> search the other direction when nothing was found.</param>
		/// <returns><c>true</c> if an enabled date was found; otherwise, <c>false</c>.</returns>
		private Boolean CoerceToEnabledDate(ref DateTime date, Boolean forward, Boolean tryOtherDirection) {
			if (this.IsValidAndEnabled(date))
				return true;

			// Clamp to the bounds
			if (forward) {
				if (date >= MaxDate) {
					date = MaxDate;
					if (this.IsValidAndEnabled(MaxDate))
						return true;
				}
			}
			else if (date <= MinDate) {
				date = MinDate;
				if (this.IsValidAndEnabled(MinDate))
					return true;
			}

			Int32 days;
			if (forward) {
				Int32 offset = 1;
				Int32 maxOffset = (Int32)(MaxDate - date).TotalDays;
				while (offset <= maxOffset) {
					DateTime candidate = date.AddDays(offset);
					if (this.IsValidForward(candidate, true, out days)) {
						date = candidate;
						return true;
					}
					if (days == Int32.MinValue)
						break;
					offset += days;
				}
			}
			else {
				Int32 offset = 1;
				Int32 maxOffset = (Int32)(date - MinDate).TotalDays;
				while (offset <= maxOffset) {
					DateTime candidate = date.AddDays(-offset);
					if (this.IsValidForward(candidate, false, out days)) {
						date = candidate;
						return true;
					}
					if (days == Int32.MinValue)
						break;
					offset += days;
				}
			}

			if (!tryOtherDirection)
				return false;

			return this.CoerceToEnabledDate(ref date, !forward, false);
		}

		/// <summary>
		/// Resets the view after focus has left the calendar.
		/// </summary>
		/// <param name="arg">Not used.</param>
		/// <returns>Always null.</returns>
		private Object ResetViewAfterViewResetCallback(Object arg) {
			// Do not try to reset the view if the control has focus
			if (this.IsKeyboardFocusWithin)
				return null;
			if (ViewResetMode == CalendarViewResetMode.None)
				return null;

			DateTime activeDate;
			switch (ViewResetMode) {
				case CalendarViewResetMode.Active:
					activeDate = ActiveDate;
					break;
				case CalendarViewResetMode.FirstSelected:
					if (this.SelectedDate.HasValue)
						activeDate = this.SelectedDate.Value;
					else
						activeDate = ActiveDate;
					break;
				case CalendarViewResetMode.Today:
				default:
					activeDate = DateTime.Today;
					break;
			}

			this.SetValue(TransitionPresenter.IsTransitioningSuspendedProperty, true);
			try {
				ActiveViewMode = CalendarViewMode.Month;
				this.ActiveDate = activeDate;
			}
			finally {
				this.ClearValue(TransitionPresenter.IsTransitioningSuspendedProperty);
			}
			return null;
		}

		/// <summary>
		/// Gets the date one cell forwards.
		/// </summary>
		private Boolean SelectCellForwardImpl(out DateTime activeDate) {
			activeDate = ActiveDate;
			if (MaxDate == activeDate)
				return false;

			switch (ActiveViewMode) {
				case CalendarViewMode.Month:
					activeDate = activeDate.AddDays(1);
					break;
				case CalendarViewMode.Year:
					activeDate = activeDate.AddMonths(1);
					break;
				case CalendarViewMode.Decade:
					activeDate = activeDate.AddYears(1);
					break;
				case CalendarViewMode.Century:
					activeDate = activeDate.AddYears(10);
					break;
			}

			activeDate = DateTimeHelper.Range(activeDate, MinDate, MaxDate);
			return this.CoerceToEnabledDate(ref activeDate, true);
		}

		/// <summary>
		/// Gets the date one row forwards.
		/// </summary>
		private Boolean SelectRowForwardImpl(out DateTime activeDate) {
			activeDate = ActiveDate;
			if (MaxDate == activeDate)
				return false;

			switch (ActiveViewMode) {
				case CalendarViewMode.Month:
					activeDate = activeDate.AddDays(7);
					break;
				case CalendarViewMode.Year:
					activeDate = activeDate.AddMonths(4);
					break;
				case CalendarViewMode.Decade:
					activeDate = activeDate.AddYears(4);
					break;
				case CalendarViewMode.Century:
					activeDate = activeDate.AddYears(40);
					break;
			}

			activeDate = DateTimeHelper.Range(activeDate, MinDate, MaxDate);
			return this.CoerceToEnabledDate(ref activeDate, true);
		}

		/// <summary>
		/// Gets the date one view forwards.
		/// </summary>
		private Boolean SelectViewForwardImpl(out DateTime activeDate) {
			activeDate = ActiveDate;
			if (MaxDate == activeDate)
				return false;

			switch (ActiveViewMode) {
				case CalendarViewMode.Month:
					activeDate = activeDate.AddMonths(1);
					break;
				case CalendarViewMode.Year:
					activeDate = activeDate.AddYears(1);
					break;
				case CalendarViewMode.Decade:
					activeDate = activeDate.AddYears(10);
					break;
				case CalendarViewMode.Century:
					activeDate = activeDate.AddYears(100);
					break;
			}

			activeDate = DateTimeHelper.Range(activeDate, MinDate, MaxDate);
			return this.CoerceToEnabledDate(ref activeDate, true);
		}

		/// <summary>
		/// Gets the date one cell backwards.
		/// </summary>
		private Boolean SelectCellBackwardImpl(out DateTime activeDate) {
			activeDate = ActiveDate;
			if (MinDate == activeDate)
				return false;

			switch (ActiveViewMode) {
				case CalendarViewMode.Month:
					activeDate = activeDate.AddDays(-1);
					break;
				case CalendarViewMode.Year:
					activeDate = activeDate.AddMonths(-1);
					break;
				case CalendarViewMode.Decade:
					activeDate = activeDate.AddYears(-1);
					break;
				case CalendarViewMode.Century:
					activeDate = activeDate.AddYears(-10);
					break;
			}

			activeDate = DateTimeHelper.Range(activeDate, MinDate, MaxDate);
			return this.CoerceToEnabledDate(ref activeDate, false);
		}

		/// <summary>
		/// Gets the date one row backwards.
		/// </summary>
		private Boolean SelectRowBackwardImpl(out DateTime activeDate) {
			activeDate = ActiveDate;
			if (MinDate == activeDate)
				return false;

			switch (ActiveViewMode) {
				case CalendarViewMode.Month:
					activeDate = activeDate.AddDays(-7);
					break;
				case CalendarViewMode.Year:
					activeDate = activeDate.AddMonths(-4);
					break;
				case CalendarViewMode.Decade:
					activeDate = activeDate.AddYears(-4);
					break;
				case CalendarViewMode.Century:
					activeDate = activeDate.AddYears(-40);
					break;
			}

			activeDate = DateTimeHelper.Range(activeDate, MinDate, MaxDate);
			return this.CoerceToEnabledDate(ref activeDate, false);
		}

		/// <summary>
		/// Gets the date one view backwards.
		/// </summary>
		private Boolean SelectViewBackwardImpl(out DateTime activeDate) {
			activeDate = ActiveDate;
			if (MinDate == activeDate)
				return false;

			switch (ActiveViewMode) {
				case CalendarViewMode.Month:
					activeDate = activeDate.AddMonths(-1);
					break;
				case CalendarViewMode.Year:
					activeDate = activeDate.AddYears(-1);
					break;
				case CalendarViewMode.Decade:
					activeDate = activeDate.AddYears(-10);
					break;
				case CalendarViewMode.Century:
					activeDate = activeDate.AddYears(-100);
					break;
			}

			activeDate = DateTimeHelper.Range(activeDate, MinDate, MaxDate);
			return this.CoerceToEnabledDate(ref activeDate, false);
		}

		private void SelectDates(DateTime date) {
			BeginUpdate();
			selectedDates.BeginUpdate();
			Int32 optimalMax = MaxSelectionCount;
			try {
				CalendarSelectionMode mode = SelectionMode;
				Int32 available = optimalMax;
				if (available > 0)
					available = Math.Max(0, available - selectedDates.DayCount);

				if (optimalMax == 0)
					return;

				// Add range
				if ((CalendarSelectionMode.Extended == mode) && IsControlAndShiftPressed()) {
					if (available != 0) {
						if (lastSelectedInternal.HasValue)
							selectedDates.Add(DateRange.FromRange(lastSelectedInternal.Value, date), available);
						else
							selectedDates.Add(date);
					}
					lastSelectedInternal = date;
				}

				// Toggle date
				else if ((CalendarSelectionMode.Multiple == mode) || ((CalendarSelectionMode.Extended == mode) && IsControlPressed())) {
					if (!selectedDates.Remove(date) && (available != 0))
						selectedDates.Add(date);
					lastSelectedInternal = date;
				}

				// Extend
				else if (((CalendarSelectionMode.Extended == mode) || (CalendarSelectionMode.Range == mode)) && IsShiftPressed()) {
					selectedDates.Clear();
					if (lastSelectedInternal.HasValue)
						selectedDates.Add(DateRange.FromRange(lastSelectedInternal.Value, date), optimalMax);
					else
						selectedDates.Add(date);
				}

				// Reset all dates
				else {
					selectedDates.Clear();
					selectedDates.Add(date);
					lastSelectedInternal = date;
				}
			}
			finally {
				if (selectedDates.IsDirty && ((-1 == optimalMax) || (selectedDates.DayCount <= optimalMax)))
					selectedDates.EndUpdate(true);
				else {
					this.selectionAction = CalendarSelectionAction.Unknown;
					selectedDates.EndUpdate(false);
				}
				EndUpdate();
			}
		}

		private void SelectDates(IEnumerable<DateRange> dateRanges) {
			BeginUpdate();
			selectedDates.BeginUpdate();
			Int32 optimalMax = MaxSelectionCount;
			try {
				CalendarSelectionMode mode = SelectionMode;
				Int32 available = optimalMax;
				if (available > 0)
					available = Math.Max(0, available - selectedDates.DayCount);

				if (optimalMax == 0)
					return;

				// Add
				if ((CalendarSelectionMode.Extended == mode) && IsControlAndShiftPressed())
					selectedDates.AddRange(dateRanges, available);

				// Multiple
				else if ((CalendarSelectionMode.Multiple == mode) || ((CalendarSelectionMode.Extended == mode) && IsControlPressed()))
					selectedDates.FilterDateRanges(dateRanges, available);

				// Extend
				else if ((CalendarSelectionMode.Extended == mode) && IsShiftPressed())
					selectedDates.AddRange(dateRanges, available);

				// Reset
				else {
					selectedDates.Clear();
					selectedDates.AddRange(dateRanges, optimalMax);
				}
			}
			finally {
				if (selectedDates.IsDirty && ((-1 == optimalMax) || (selectedDates.DayCount <= optimalMax)))
					selectedDates.EndUpdate(true);
				else {
					this.selectionAction = CalendarSelectionAction.Unknown;
					selectedDates.EndUpdate(false);
				}
				EndUpdate();
			}
		}

		/// <summary>
		/// Removes dates that cannot be selected from the specified date ranges.
		/// </summary>
		/// <param name="dateRanges">The date ranges to filter.</param>
		private void FilterDateRanges(SimpleDateRangeCollection dateRanges) {
			if (dateRanges == null) return;
			if (dateRanges.Count == 0) return;

			// Remove disabled dates
			if (this.disabledDates.Count != 0)
				dateRanges.RemoveRange(this.disabledDates.Days);

			// Remove dates out of range or on disabled days of week
			List<DateTime> invalidDates = new List<DateTime>();
			foreach (DateTime day in dateRanges.Days) {
				if ((day < MinDate) || (day > MaxDate) || DateTimeHelper.Contains(DisabledDaysOfWeek, day.DayOfWeek))
					invalidDates.Add(day);
			}

			if (invalidDates.Count == 0) return;
			dateRanges.RemoveRange(invalidDates);
		}

		/// <summary>
		/// Called when the state of the calendar changes.
		/// </summary>
		private void OnStateChanged() {
			if (IsStateChangeSuspended) {
				IsDirty = true;
				return;
			}

			// Update state provider
			StateProvider = new CalendarStateProvider(ActiveDate, selectedDates, disabledDates, DisabledDaysOfWeek, MinDate, MaxDate);
		}

		/// <summary>
		/// Gets or sets the active date.
		/// </summary>
		/// <value>The active date.</value>
		/// <remarks>The active date is the date, for example, navigated to using the keyboard</remarks>
		public DateTime ActiveDate {
			get { return (DateTime)GetValue(ActiveDateProperty); }
			set { SetValue(ActiveDateProperty, value); }
		}

		/// <summary>
		/// Gets or sets the active view mode.
		/// </summary>
		/// <value>The active view mode.</value>
		public CalendarViewMode ActiveViewMode {
			get { return (CalendarViewMode)GetValue(ActiveViewModeProperty); }
			set { SetValue(ActiveViewModeProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value that indicates whether or not transition animations are enabled.
		/// </summary>
		/// <value>
		/// <c>true</c> if transition animations are enabled; otherwise, <c>false</c>.
		/// </value>
		public Boolean AreTransitionAnimationsEnabled {
			get { return (Boolean)GetValue(AreTransitionAnimationsEnabledProperty); }
			set { SetValue(AreTransitionAnimationsEnabledProperty, value); }
		}

		/// <summary>
		/// Returns a value that indicates whether or not transition animations are enabled.
		/// </summary>
		/// <param name="obj">The object to read the value from.</param>
		/// <returns>
		///   <c>true</c> if transition animations are enabled; otherwise, <c>false</c>.
		/// </returns>
		[AttachedPropertyBrowsableForChildren(IncludeDescendants=true)]
		public static Boolean GetAreTransitionAnimationsEnabled(DependencyObject obj) {
			if (obj == null) throw new ArgumentNullException("obj");
			return (Boolean)obj.GetValue(MonthCalendar.AreTransitionAnimationsEnabledProperty);
		}
		/// <summary>
		/// Sets a value that indicates whether or not transition animations are enabled.
		/// </summary>
		/// <param name="obj">The object to write the value to.</param>
		/// <param name="value">
		///   <c>true</c> if transition animations are enabled; otherwise, <c>false</c>.
		/// </param>
		public static void SetAreTransitionAnimationsEnabled(DependencyObject obj, Boolean value) {
			if (obj == null) throw new ArgumentNullException("obj");
			obj.SetValue(MonthCalendar.AreTransitionAnimationsEnabledProperty, value);
		}


		/// <summary>
		/// Begins an update to process and cache changes without raising update events.  <see cref="EndUpdate"/> must be called to finalize updates.
		/// </summary>
		/// <remarks>This method supports being called multiple times by multiple methods.
		/// The update is not finalized until a corresponding number of <see cref="EndUpdate"/> calls have been made.</remarks>
		public void BeginUpdate() {
			updatingCounter = Math.Min(Int32.MaxValue - 1, updatingCounter + 1);
		}
		/// <summary>
		/// Gets or sets a value indicating how the system determines the first full week of the year.
		/// </summary>
		/// <value>A value indicating how the system determines the first full week of the year.</value>
		public CalendarWeekRule? CalendarWeekRule {
			get { return (CalendarWeekRule?)GetValue(CalendarWeekRuleProperty); }
			set { SetValue(CalendarWeekRuleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the clear button content.
		/// </summary>
		/// <value>The clear button content.</value>
		public Object ClearButtonContent {
			get { return GetValue(ClearButtonContentProperty); }
			set { SetValue(ClearButtonContentProperty, value); }
		}

		/// <summary>
		/// Gets or sets the clear button content template.
		/// </summary>
		/// <value>The clear button content template.</value>
		public DataTemplate ClearButtonContentTemplate {
			get { return (DataTemplate)GetValue(ClearButtonContentTemplateProperty); }
			set { SetValue(ClearButtonContentTemplateProperty, value); }
		}

		/// <summary>
		/// Gets or sets the day item style.
		/// </summary>
		/// <value>The day item style.</value>
		public Style DayItemStyle {
			get { return (Style)GetValue(DayItemStyleProperty); }
			set { SetValue(DayItemStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the day item style selector.
		/// </summary>
		/// <value>The day item style selector.</value>
		public StyleSelector DayItemStyleSelector {
			get { return (StyleSelector)GetValue(DayItemStyleSelectorProperty); }
			set { SetValue(DayItemStyleSelectorProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value that indicates the format to use to show the days of the week at the top of the control.
		/// </summary>
		/// <value>A value indicating the format to use to show the days of the week at the top of the control.</value>
		public CalendarDayOfWeekFormat DayOfWeekFormat {
			get { return (CalendarDayOfWeekFormat)GetValue(DayOfWeekFormatProperty); }
			set { SetValue(DayOfWeekFormatProperty, value); }
		}

		/// <summary>
		/// Gets or sets the day of week item style.
		/// </summary>
		/// <value>The day of week item style.</value>
		public Style DayOfWeekItemStyle {
			get { return (Style)GetValue(DayOfWeekItemStyleProperty); }
			set { SetValue(DayOfWeekItemStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the day of week item style selector.
		/// </summary>
		/// <value>The day of week item style selector.</value>
		public StyleSelector DayOfWeekItemStyleSelector {
			get { return (StyleSelector)GetValue(DayOfWeekItemStyleSelectorProperty); }
			set { SetValue(DayOfWeekItemStyleSelectorProperty, value); }
		}

		/// <summary>
		/// Gets or sets the decade item style.
		/// </summary>
		/// <value>The decade item style.</value>
		public Style DecadeItemStyle {
			get { return (Style)GetValue(DecadeItemStyleProperty); }
			set { SetValue(DecadeItemStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the decade item style selector.
		/// </summary>
		/// <value>The decade item style selector.</value>
		public StyleSelector DecadeItemStyleSelector {
			get { return (StyleSelector)GetValue(DecadeItemStyleSelectorProperty); }
			set { SetValue(DecadeItemStyleSelectorProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating the days of week that should not be selectable as a date value.
		/// </summary>
		/// <value>A value indicating the days of week that should not be selectable as a date value.</value>
		public DaysOfWeek DisabledDaysOfWeek {
			get { return (DaysOfWeek)GetValue(DisabledDaysOfWeekProperty); }
			set { SetValue(DisabledDaysOfWeekProperty, value); }
		}

		/// <summary>
		/// Ends an update to process cached changes, raising update events, if necessary.  This method must be paired with a previous BeginUpdate call.
		/// </summary>
		public void EndUpdate() {
			if (updatingCounter <= 0)
				return;

			updatingCounter = Math.Max(0, updatingCounter - 1);
			if (updatingCounter != 0)
				return;

			if (IsDirty) {
				IsDirty = false;
				OnStateChanged();
			}
		}
		/// <summary>
		/// Gets or sets a enumeration indicating the first day of the week.
		/// </summary>
		/// <value>A value indicating the first day of the week. When null, the value of the current culture is used.</value>
		public DayOfWeek? FirstDayOfWeek {
			get { return (DayOfWeek?)GetValue(FirstDayOfWeekProperty); }
			set { SetValue(FirstDayOfWeekProperty, value); }
		}

		/// <summary>
		/// Gets a object indicating the date ranges that are disabled.
		/// </summary>
		/// <value>A <see cref="DateRangeCollection"/> that contains the date ranges that are disabled.</value>
		public DateRangeCollection DisabledDates {
			get { return disabledDates; }
		}
		/// <summary>
		/// Gets or sets a value that indicates whether or not the clear button should be visible or not.
		/// </summary>
		/// <value>An <see cref="Boolean"/> that is <c>true</c> if the clear button is visible; otherwise, <c>false</c>.</value>
		public Boolean IsClearButtonVisible {
			get { return (Boolean)GetValue(IsClearButtonVisibleProperty); }
			set { SetValue(IsClearButtonVisibleProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value that indicates whether or not the day-of-week header should be visible or not.
		/// </summary>
		/// <value>An <see cref="Boolean"/> that is <c>true</c> if the day-of-week header is visible; otherwise, <c>false</c>.</value>
		public Boolean IsDayOfWeekHeaderVisible {
			get { return (Boolean)GetValue(IsDayOfWeekHeaderVisibleProperty); }
			set { SetValue(IsDayOfWeekHeaderVisibleProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value that indicates where or not selection by day-of-week is disabled or not.
		/// </summary>
		/// <value>An <see cref="Boolean"/> that is <c>true</c> if selection by day-of-week is enabled; otherwise, <c>false</c>.</value>
		public Boolean IsDayOfWeekSelectionEnabled {
			get { return (Boolean)GetValue(IsDayOfWeekSelectionEnabledProperty); }
			set { SetValue(IsDayOfWeekSelectionEnabledProperty, value); }
		}

		/// <summary>
		/// Gets a value indicating if this object has been marked dirty.
		/// </summary>
		/// <value>
		/// <c>true</c> if the object has been marked as dirty; otherwise, <c>false</c>.
		/// </value>
		public Boolean IsDirty {
			get { return isDirty; }
			private set { isDirty = value; }
		}

		/// <summary>
		/// Gets a value indicating if state changes are suspended.
		/// </summary>
		/// <value>
		/// <c>true</c> if state changes are suspended; otherwise, <c>false</c>.
		/// </value>
		public Boolean IsStateChangeSuspended {
			get { return updatingCounter > 0; }
		}

		/// <summary>
		/// Gets or sets a value that indicates whether or not the today button should be visible or not.
		/// </summary>
		/// <value>An <see cref="Boolean"/> that is <c>true</c> if the today button is visible; otherwise, <c>false</c>.</value>
		public Boolean IsTodayButtonVisible {
			get { return (Boolean)GetValue(IsTodayButtonVisibleProperty); }
			set { SetValue(IsTodayButtonVisibleProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating if the current date shall be highlighted.
		/// </summary>
		/// <value>A <see cref="Boolean"/> that is <c>true</c> if the current date is highlighted; otherwise, <c>false</c>.</value>
		public Boolean IsTodayHighlighted {
			get { return (Boolean)GetValue(IsTodayHighlightedProperty); }
			set { SetValue(IsTodayHighlightedProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value that indicates whether or not the week number column should be visible or not.
		/// </summary>
		/// <value>An <see cref="Boolean"/> that is <c>true</c> if the week number column is visible; otherwise, <c>false</c>.</value>
		public Boolean IsWeekNumberColumnVisible {
			get { return (Boolean)GetValue(IsWeekNumberColumnVisibleProperty); }
			set { SetValue(IsWeekNumberColumnVisibleProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value that indicates the day unit selection by week number is enabled.
		/// </summary>
		/// <value>true if the day unit selection by week number is enabled; false otherwise.</value>
		public Boolean IsWeekNumberSelectionEnabled {
			get { return (Boolean)GetValue(IsWeekNumberSelectionEnabledProperty); }
			set { SetValue(IsWeekNumberSelectionEnabledProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value that indicates the latest date that can be viewed in the control and/or selected.
		/// </summary>
		/// <value>
		/// A value that indicates the latest date that can be viewed in the control and/or selected.
		/// </value>
		public DateTime MaxDate {
			get { return (DateTime)GetValue(MaxDateProperty); }
			set { SetValue(MaxDateProperty, value); }
		}

		/// <summary>
		/// Gets or sets the maximum number of dates that can be selected.
		/// </summary>
		/// <value>The maximum number of dates that can be selected.</value>
		public Int32 MaxSelectionCount {
			get { return (Int32)GetValue(MaxSelectionCountProperty); }
			set { SetValue(MaxSelectionCountProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value that indicates the maximum view a user can see.
		/// </summary>
		/// <value>A value that indicates the maximum view a user can see.</value>
		public CalendarViewMode MaxViewMode {
			get { return (CalendarViewMode)GetValue(MaxViewModeProperty); }
			set { SetValue(MaxViewModeProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value that indicates the earliest date that can be viewed in the control and/or selected.
		/// </summary>
		/// <value>
		/// A value that indicates the earliest date that can be viewed in the control and/or selected.
		/// </value>
		public DateTime MinDate {
			get { return (DateTime)GetValue(MinDateProperty); }
			set { SetValue(MinDateProperty, value); }
		}

		/// <summary>
		/// Gets or sets the month item style.
		/// </summary>
		/// <value>The month item style.</value>
		public Style MonthItemStyle {
			get { return (Style)GetValue(MonthItemStyleProperty); }
			set { SetValue(MonthItemStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the month item style selector.
		/// </summary>
		/// <value>The month item style selector.</value>
		public StyleSelector MonthItemStyleSelector {
			get { return (StyleSelector)GetValue(MonthItemStyleSelectorProperty); }
			set { SetValue(MonthItemStyleSelectorProperty, value); }
		}

		/// <summary>
		/// Gets or sets the next view button style.
		/// </summary>
		/// <value>The next view button style.</value>
		public Style NextViewButtonStyle {
			get { return (Style)GetValue(NextViewButtonStyleProperty); }
			set { SetValue(NextViewButtonStyleProperty, value); }
		}

		/// <summary>
		/// Called when a command is asking if it can be executed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
		[SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers")]
		protected virtual void OnCanExecuteCommand(Object sender, CanExecuteRoutedEventArgs e) {
			DateTime date;
			if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.ClearSelection == e.Command) {
				e.CanExecute = (0 != SelectedDates.Count);
				e.Handled = true;
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToNextCell == e.Command) {
				e.CanExecute = this.SelectCellForwardImpl(out date);
				e.Handled = true;
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToNextRow == e.Command) {
				e.CanExecute = this.SelectRowForwardImpl(out date);
				e.Handled = true;
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToNextView == e.Command) {
				e.CanExecute = this.SelectViewForwardImpl(out date);
				e.Handled = true;
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToPreviousCell == e.Command) {
				e.CanExecute = this.SelectCellBackwardImpl(out date);
				e.Handled = true;
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToPreviousRow == e.Command) {
				e.CanExecute = this.SelectRowBackwardImpl(out date);
				e.Handled = true;
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToPreviousView == e.Command) {
				e.CanExecute = this.SelectViewBackwardImpl(out date);
				e.Handled = true;
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectNextCell == e.Command) {
				e.CanExecute = this.SelectCellForwardImpl(out date);
				e.Handled = true;
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectNextRow == e.Command) {
				e.CanExecute = this.SelectRowForwardImpl(out date);
				e.Handled = true;
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectNextView == e.Command) {
				e.CanExecute = this.SelectViewForwardImpl(out date);
				e.Handled = true;
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectPreviousCell == e.Command) {
				e.CanExecute = this.SelectCellBackwardImpl(out date);
				e.Handled = true;
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectPreviousRow == e.Command) {
				e.CanExecute = this.SelectRowBackwardImpl(out date);
				e.Handled = true;
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectPreviousView == e.Command) {
				e.CanExecute = this.SelectViewBackwardImpl(out date);
				e.Handled = true;
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectToday == e.Command) {
				e.CanExecute = true;
				e.Handled = true;
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectItem == e.Command) {
				e.CanExecute = true;
				e.Handled = true;
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToToday == e.Command) {
				e.CanExecute = true;
				e.Handled = true;
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.ZoomIn == e.Command) {
				e.CanExecute = (CalendarViewMode.Month != this.ActiveViewMode);
				e.Handled = true;
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.ZoomOut == e.Command) {
				e.CanExecute = (this.MaxViewMode != this.ActiveViewMode);
				e.Handled = true;
			}
		}

		/// <summary>
		/// Returns an automation peer for use by the automation infrastructure.
		/// </summary>
		/// <returns>The automation peer for use by the automation infrastructure.</returns>
		protected override AutomationPeer OnCreateAutomationPeer() {
			return new MonthCalendarAutomationPeer(this);
		}

		/// <summary>
		/// Called when a command has been submitted for execution.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="ExecutedRoutedEventArgs"/> instance containing the event data.</param>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		[SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers")]
		protected virtual void OnExecutedCommand(Object sender, ExecutedRoutedEventArgs e) {
			if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.ClearSelection == e.Command) {
				if (SelectedDates.Count == 0)
					return;
				SelectedDates.Clear();
				e.Handled = true;
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToNextCell == e.Command) {
				if (this.SelectCellForwardImpl(out DateTime activeDate)) {
					this.ActiveDate = activeDate;
					this.lastSelectedInternal = activeDate;
					e.Handled = true;
				}
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToNextRow == e.Command) {
				if (this.SelectRowForwardImpl(out DateTime activeDate)) {
					ActiveDate = activeDate;
					lastSelectedInternal = activeDate;
					e.Handled = true;
				}
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToNextView == e.Command) {
				if (this.SelectViewForwardImpl(out DateTime activeDate)) {
					ActiveDate = activeDate;
					lastSelectedInternal = activeDate;
					e.Handled = true;
				}
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToPreviousCell == e.Command) {
				if (this.SelectCellBackwardImpl(out DateTime activeDate)) {
					ActiveDate = activeDate;
					lastSelectedInternal = activeDate;
					e.Handled = true;
				}
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToPreviousRow == e.Command) {
				if (this.SelectRowBackwardImpl(out DateTime activeDate)) {
					ActiveDate = activeDate;
					lastSelectedInternal = activeDate;
					e.Handled = true;
				}
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToPreviousView == e.Command) {
				if (this.SelectViewBackwardImpl(out DateTime activeDate)) {
					ActiveDate = activeDate;
					lastSelectedInternal = activeDate;
					e.Handled = true;
				}
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectNextCell == e.Command) {
				if (SelectCellForwardImpl(out DateTime activeDate)) {
					this.selectionAction = CalendarSelectionAction.Command;
					SelectDates(activeDate);
					ActiveDate = activeDate;
					e.Handled = true;
				}
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectNextRow == e.Command) {
				if (this.SelectRowForwardImpl(out DateTime activeDate))
				{
					this.selectionAction = CalendarSelectionAction.Command;
					SelectDates(activeDate);
					ActiveDate = activeDate;
					e.Handled = true;
				}
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectNextView == e.Command) {
				if (this.SelectViewForwardImpl(out DateTime activeDate)) {
					this.selectionAction = CalendarSelectionAction.Command;
					SelectDates(activeDate);
					ActiveDate = activeDate;
					e.Handled = true;
				}
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectPreviousCell == e.Command) {
				if (SelectCellBackwardImpl(out DateTime activeDate)) {
					this.selectionAction = CalendarSelectionAction.Command;
					SelectDates(activeDate);
					ActiveDate = activeDate;
					e.Handled = true;
				}
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectPreviousRow == e.Command) {
				if (SelectRowBackwardImpl(out DateTime activeDate)) {
					this.selectionAction = CalendarSelectionAction.Command;
					SelectDates(activeDate);
					ActiveDate = activeDate;
					e.Handled = true;
				}
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectPreviousView == e.Command) {
				if (SelectViewBackwardImpl(out DateTime activeDate)) {
					this.selectionAction = CalendarSelectionAction.Command;
					SelectDates(activeDate);
					ActiveDate = activeDate;
					e.Handled = true;
				}
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectToday == e.Command) {
				DateTime today = DateTime.Today;
				Boolean forward = ActiveDate <= today;
				if (CoerceToEnabledDate(ref today, forward)) {
					this.selectionAction = CalendarSelectionAction.Command;
					SelectDates(today);
					ActiveDate = today;
					e.Handled = true;
				}
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectItem == e.Command) {
				if (e.Parameter is DateTime) {
					this.selectionAction = CalendarSelectionAction.Command;
					this.SelectDates((DateTime)e.Parameter);
					e.Handled = true;
				}
				else if (e.Parameter is DateRange) {
					this.selectionAction = CalendarSelectionAction.Command;
					this.SelectDates(new DateRange[] { (DateRange)e.Parameter });
					e.Handled = true;
				}
				else {
					IEnumerable<DateRange> dateRanges = e.Parameter as IEnumerable<DateRange>;
					if (dateRanges != null) {
						this.selectionAction = CalendarSelectionAction.Command;
						this.SelectDates(dateRanges);
						e.Handled = true;
					}
				}
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToToday == e.Command) {
				DateTime today = DateTime.Today;
				Boolean forward = ActiveDate <= today;
				if (CoerceToEnabledDate(ref today, forward)) {
					ActiveDate = today;
					lastSelectedInternal = today;
					e.Handled = true;
				}
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.ZoomIn == e.Command) {
				if (CalendarViewMode.Month != ActiveViewMode) {
					ActiveViewMode--;
					e.Handled = true;
				}
			}
			else if (QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.ZoomOut == e.Command) {
				if (MaxViewMode != ActiveViewMode) {
					ActiveViewMode++;
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Called when the value of the <see cref="System.Windows.UIElement.IsKeyboardFocusWithin"/> property changes.
		/// </summary>
		/// <param name="e">Arguments identifying the change.</param>
		protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e) {
			base.OnIsKeyboardFocusWithinChanged(e);
			if (((Boolean)e.NewValue != false) || (ViewResetMode == CalendarViewResetMode.None)) return;
			this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new DispatcherOperationCallback(this.ResetViewAfterViewResetCallback), null);
		}

		/// <summary>
		/// Raises the <see cref="MonthCalendar.SelectionChanged"/> event.
		/// </summary>
		/// <param name="e">A <see cref="SelectionChangedRoutedEventArgs"/>.</param>
		protected virtual void OnSelectionChanged(SelectionChangedRoutedEventArgs e) {
			RaiseEvent(e);
		}

		/// <summary>
		/// Raises the <see cref="MonthCalendar.SelectionChanging"/> event.
		/// </summary>
		/// <param name="e">A <see cref="SelectionChangingRoutedEventArgs"/>.</param>
		protected virtual void OnSelectionChanging(SelectionChangingRoutedEventArgs e) {
			RaiseEvent(e);
		}

		/// <summary>
		/// Gets or sets the previous view button style.
		/// </summary>
		/// <value>The previous view button style.</value>
		public Style PreviousViewButtonStyle {
			get { return (Style)GetValue(PreviousViewButtonStyleProperty); }
			set { SetValue(PreviousViewButtonStyleProperty, value); }
		}

		/// <summary>
		/// Refreshes the state of any items for this calendar.
		/// </summary>
		public void Refresh() {
			foreach (DependencyObject o in VisualTreeHelperExtended.GetAllDescendants(this, typeof(ICalendarRefreshable))) {
				ICalendarRefreshable refreshableElement = o as ICalendarRefreshable;
				if (refreshableElement != null)
					refreshableElement.Refresh();
			}
		}

		/// <summary>
		/// Resets the command bindings for the calendar.
		/// </summary>
		protected virtual void ResetCommandBindings() {
			CommandBindings.Clear();
			CommandBindings.Add(new CommandBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.ClearSelection, new ExecutedRoutedEventHandler(this.OnExecutedCommand), new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)));
			CommandBindings.Add(new CommandBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToNextCell, new ExecutedRoutedEventHandler(this.OnExecutedCommand), new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)));
			CommandBindings.Add(new CommandBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToNextRow, new ExecutedRoutedEventHandler(this.OnExecutedCommand), new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)));
			CommandBindings.Add(new CommandBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToNextView, new ExecutedRoutedEventHandler(this.OnExecutedCommand), new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)));
			CommandBindings.Add(new CommandBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToPreviousCell, new ExecutedRoutedEventHandler(this.OnExecutedCommand), new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)));
			CommandBindings.Add(new CommandBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToPreviousRow, new ExecutedRoutedEventHandler(this.OnExecutedCommand), new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)));
			CommandBindings.Add(new CommandBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToPreviousView, new ExecutedRoutedEventHandler(this.OnExecutedCommand), new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)));
			CommandBindings.Add(new CommandBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToToday, new ExecutedRoutedEventHandler(this.OnExecutedCommand), new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)));
			CommandBindings.Add(new CommandBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectNextCell, new ExecutedRoutedEventHandler(this.OnExecutedCommand), new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)));
			CommandBindings.Add(new CommandBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectNextRow, new ExecutedRoutedEventHandler(this.OnExecutedCommand), new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)));
			CommandBindings.Add(new CommandBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectNextView, new ExecutedRoutedEventHandler(this.OnExecutedCommand), new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)));
			CommandBindings.Add(new CommandBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectPreviousCell, new ExecutedRoutedEventHandler(this.OnExecutedCommand), new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)));
			CommandBindings.Add(new CommandBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectPreviousRow, new ExecutedRoutedEventHandler(this.OnExecutedCommand), new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)));
			CommandBindings.Add(new CommandBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectPreviousView, new ExecutedRoutedEventHandler(this.OnExecutedCommand), new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)));
			CommandBindings.Add(new CommandBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectToday, new ExecutedRoutedEventHandler(this.OnExecutedCommand), new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)));
			CommandBindings.Add(new CommandBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectItem, new ExecutedRoutedEventHandler(this.OnExecutedCommand), new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)));
			CommandBindings.Add(new CommandBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.ZoomIn, new ExecutedRoutedEventHandler(this.OnExecutedCommand), new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)));
			CommandBindings.Add(new CommandBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.ZoomOut, new ExecutedRoutedEventHandler(this.OnExecutedCommand), new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)));
		}

		#region Input Bindings

		/// <summary>
		/// Resets the input bindings for the calendar.
		/// </summary>
		protected virtual void ResetInputBindings() {
			for (Int32 i = this.InputBindings.Count - 1; i >= 0; i--) {
				if (this.InputBindings[i] is CalendarKeyBinding)
					this.InputBindings.RemoveAt(i);
			}

			if (SelectionMode != CalendarSelectionMode.Multiple) {
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToNextCell, Key.Right, ModifierKeys.Control));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToNextRow, Key.Down, ModifierKeys.Control));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToNextView, Key.Prior, ModifierKeys.Control));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToPreviousCell, Key.Left, ModifierKeys.Control));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToPreviousRow, Key.Up, ModifierKeys.Control));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToPreviousView, Key.Next, ModifierKeys.Control));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectNextCell, Key.Right, ModifierKeys.None));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectNextCell, Key.Right, ModifierKeys.Shift));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectNextCell, Key.Right, ModifierKeys.Control | ModifierKeys.Shift));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectNextRow, Key.Down, ModifierKeys.None));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectNextRow, Key.Down, ModifierKeys.Shift));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectNextRow, Key.Down, ModifierKeys.Control | ModifierKeys.Shift));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectNextView, Key.Prior, ModifierKeys.None));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectNextView, Key.Prior, ModifierKeys.Shift));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectNextView, Key.Prior, ModifierKeys.Control | ModifierKeys.Shift));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectPreviousCell, Key.Left, ModifierKeys.None));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectPreviousCell, Key.Left, ModifierKeys.Shift));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectPreviousCell, Key.Left, ModifierKeys.Control | ModifierKeys.Shift));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectPreviousRow, Key.Up, ModifierKeys.None));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectPreviousRow, Key.Up, ModifierKeys.Shift));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectPreviousRow, Key.Up, ModifierKeys.Control | ModifierKeys.Shift));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectPreviousView, Key.Next, ModifierKeys.None));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectPreviousView, Key.Next, ModifierKeys.Shift));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.SelectPreviousView, Key.Next, ModifierKeys.Control | ModifierKeys.Shift));
			}
			else {
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToNextCell, Key.Right, ModifierKeys.None));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToNextCell, Key.Right, ModifierKeys.Shift));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToNextCell, Key.Right, ModifierKeys.Control));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToNextRow, Key.Down, ModifierKeys.None));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToNextRow, Key.Down, ModifierKeys.Shift));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToNextRow, Key.Down, ModifierKeys.Control));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToNextView, Key.Prior, ModifierKeys.None));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToNextView, Key.Prior, ModifierKeys.Shift));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToNextView, Key.Prior, ModifierKeys.Control));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToPreviousCell, Key.Left, ModifierKeys.None));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToPreviousCell, Key.Left, ModifierKeys.Shift));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToPreviousCell, Key.Left, ModifierKeys.Control));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToPreviousRow, Key.Up, ModifierKeys.None));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToPreviousRow, Key.Up, ModifierKeys.Shift));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToPreviousRow, Key.Up, ModifierKeys.Control));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToPreviousView, Key.Next, ModifierKeys.None));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToPreviousView, Key.Next, ModifierKeys.Shift));
				this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.GoToPreviousView, Key.Next, ModifierKeys.Control));
			}

			// Add zoom in/out on control
			this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.ZoomIn, Key.Subtract, ModifierKeys.Control));
			this.InputBindings.Add(new CalendarKeyBinding(QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar.CalendarCommands.ZoomOut, Key.Add, ModifierKeys.Control));
		}

		private class CalendarKeyBinding : KeyBinding {

			/// <summary>
			/// Initializes a new instance of the <see cref="CalendarKeyBinding"/> class.
			/// </summary>
			/// <param name="command">The command.</param>
			/// <param name="key">The key.</param>
			/// <param name="modifiers">The modifiers.</param>
			public CalendarKeyBinding(ICommand command, Key key, ModifierKeys modifiers)
				: base(command, key, modifiers) {
			}
		}
		#endregion

		/// <summary>
		/// Gets or sets the selected date.
		/// </summary>
		/// <value>The selected date.</value>
		/// <remarks>
		/// <para>Setting this property clears any selection that may have existed beforehand.</para>
		/// </remarks>
		public DateTime? SelectedDate {
			get { return (DateTime?)GetValue(SelectedDateProperty); }
			set { SetValue(SelectedDateProperty, value); }
		}

		/// <summary>
		/// Gets an object indicating the currently selected dates.
		/// </summary>
		/// <value>A <see cref="DateRangeCollection"/> that contains the selected dates.</value>
		public DateRangeCollection SelectedDates {
			get { return selectedDates; }
		}

		/// <summary>
		/// Gets or sets the selection mode.
		/// </summary>
		/// <value>A value indicating the selection mode.</value>
		public CalendarSelectionMode SelectionMode {
			get { return (CalendarSelectionMode)GetValue(SelectionModeProperty); }
			set { SetValue(SelectionModeProperty, value); }
		}

		/// <summary>
		/// Shows the about window.
		/// </summary>
		public void ShowAboutWindow() {
			if (token != null)
				this.token.ShowAboutWindow();
		}

		/// <summary>
		/// Indicates the <see cref="ICalendarStateProvider"/> for this instance.
		/// </summary>
		/// <value>
		/// The <see cref="ICalendarStateProvider"/> associated with this instance.
		/// </value>
		public ICalendarStateProvider StateProvider {
			get { return (ICalendarStateProvider)GetValue(StateProviderProperty); }
			private set { SetValue(StateProviderPropertyKey, value); }
		}

		/// <summary>
		/// Gets or sets a value that indicates how the calendar will reset itself.
		/// </summary>
		/// <value>A value that indicates how the calendar will reset itself.</value>
		public CalendarViewResetMode ViewResetMode {
			get { return (CalendarViewResetMode)GetValue(ViewResetModeProperty); }
			set { SetValue(ViewResetModeProperty, value); }
		}

		/// <summary>
		/// Gets or sets the week number item style.
		/// </summary>
		/// <value>The week number item style.</value>
		public Style WeekNumberItemStyle {
			get { return (Style)GetValue(WeekNumberItemStyleProperty); }
			set { SetValue(WeekNumberItemStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the week number item style selector.
		/// </summary>
		/// <value>The week number item style selector.</value>
		public StyleSelector WeekNumberItemStyleSelector {
			get { return (StyleSelector)GetValue(WeekNumberItemStyleSelectorProperty); }
			set { SetValue(WeekNumberItemStyleSelectorProperty, value); }
		}

		/// <summary>
		/// Gets or sets the year item style.
		/// </summary>
		/// <value>The year item style.</value>
		public Style YearItemStyle {
			get { return (Style)GetValue(YearItemStyleProperty); }
			set { SetValue(YearItemStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the year item style selector.
		/// </summary>
		/// <value>The year item style selector.</value>
		public StyleSelector YearItemStyleSelector {
			get { return (StyleSelector)GetValue(YearItemStyleSelectorProperty); }
			set { SetValue(YearItemStyleSelectorProperty, value); }
		}
	}
}
