namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar {
	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using QuaneniaSoftware.Windows.Media;

	/// <summary>
	/// Represents a view showing a month of days.
	/// </summary>
	[StyleTypedProperty(Property = "DayOfWeekItemStyle", StyleTargetType = typeof(DayOfWeekItem))]
	[StyleTypedProperty(Property = "DayItemStyle", StyleTargetType = typeof(DayItem))]
	[StyleTypedProperty(Property = "WeekNumberItemStyle", StyleTargetType = typeof(WeekNumberItem))]
	[DesignTimeVisible(false)]
	public class MonthView : ViewBase {
		/// <summary>
		/// Identifies the <see cref="CalendarWeekRule"/> dependency property.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		public static readonly DependencyProperty CalendarWeekRuleProperty = MonthCalendar.CalendarWeekRuleProperty.AddOwner(typeof(MonthView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, OnSubcomponentChanged));

		/// <summary>
		/// Identifies the <see cref="DayItemStyle"/> dependency property.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		public static readonly DependencyProperty DayItemStyleProperty = MonthCalendar.DayItemStyleProperty.AddOwner(typeof(MonthView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, OnSubcomponentChanged));

		/// <summary>
		/// Identifies the <see cref="DayItemStyleSelector"/> dependency property.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		public static readonly DependencyProperty DayItemStyleSelectorProperty = MonthCalendar.DayItemStyleSelectorProperty.AddOwner(typeof(MonthView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, OnSubcomponentChanged));

		/// <summary>
		/// Identifies the <see cref="DayOfWeekItemStyle"/> dependency property.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		public static readonly DependencyProperty DayOfWeekItemStyleProperty = MonthCalendar.DayOfWeekItemStyleProperty.AddOwner(typeof(MonthView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, OnSubcomponentChanged));

		/// <summary>
		/// Identifies the <see cref="DayOfWeekItemStyleSelector"/> dependency property.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		public static readonly DependencyProperty DayOfWeekItemStyleSelectorProperty = MonthCalendar.DayOfWeekItemStyleSelectorProperty.AddOwner(typeof(MonthView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, OnSubcomponentChanged));

		/// <summary>
		/// Identifies the <see cref="FirstDayOfWeek"/> dependency property.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		public static readonly DependencyProperty FirstDayOfWeekProperty = MonthCalendar.FirstDayOfWeekProperty.AddOwner(typeof(MonthView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, OnSubcomponentChanged));

		/// <summary>
		/// Identifies the <see cref="IsDayOfWeekHeaderVisible"/> dependency property.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		public static readonly DependencyProperty IsDayOfWeekHeaderVisibleProperty = MonthCalendar.IsDayOfWeekHeaderVisibleProperty.AddOwner(typeof(MonthView));

		/// <summary>
		/// Identifies the <see cref="IsWeekNumberColumnVisible"/> dependency property.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		public static readonly DependencyProperty IsWeekNumberColumnVisibleProperty = MonthCalendar.IsWeekNumberColumnVisibleProperty.AddOwner(typeof(MonthView));

		/// <summary>
		/// Identifies the <see cref="WeekNumberItemStyle"/> dependency property.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		public static readonly DependencyProperty WeekNumberItemStyleProperty = MonthCalendar.WeekNumberItemStyleProperty.AddOwner(typeof(MonthView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, OnSubcomponentChanged));

		/// <summary>
		/// Identifies the <see cref="WeekNumberItemStyleSelector"/> dependency property.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		public static readonly DependencyProperty WeekNumberItemStyleSelectorProperty = MonthCalendar.WeekNumberItemStyleSelectorProperty.AddOwner(typeof(MonthView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, OnSubcomponentChanged));

		/// <summary>
		/// Initializes static members of the <see cref="MonthView"/> class.
		/// </summary>
		static MonthView() {
			DefaultStyleKeyProperty.OverrideMetadata(typeof(MonthView), new FrameworkPropertyMetadata(typeof(MonthView)));
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="MonthView"/> class.
		/// </summary>
		public MonthView() {
			this.UpdateContent(false, true);
		}
		
		private static void OnSubcomponentChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e) {
			MonthView monthView = dependencyObject as MonthView;
			if (monthView != null) monthView.UpdateContent(true, true);
		}
		
		/// <summary>
		/// Gets or sets the <see cref="System.Globalization.CalendarWeekRule"/> used to determine the first week number.
		/// </summary>
		/// <value>The <see cref="System.Globalization.CalendarWeekRule"/> used to determine the first week number; the default is <c>null</c>.</value>
		/// <remarks>
		/// <para>When <c>null</c> the default settings for the current culture will be used.</para>
		/// </remarks>
		public System.Globalization.CalendarWeekRule? CalendarWeekRule {
			get { return (System.Globalization.CalendarWeekRule?)this.GetValue(CalendarWeekRuleProperty); }
			set { this.SetValue(CalendarWeekRuleProperty, value); }
		}
		
		/// <summary>
		/// Gets or sets the <see cref="Style"/> to apply when rendering a <see cref="DayItem"/>.
		/// </summary>
		/// <value>The <see cref="Style"/> to apply when rendering a <see cref="DayItem"/>; the default is <c>null</c>.</value>
		public Style DayItemStyle {
			get { return (Style)this.GetValue(DayItemStyleProperty); }
			set { this.SetValue(DayItemStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the <see cref="StyleSelector"/> to use when determining what <see cref="Style"/> should be applied when rendering a <see cref="DayItem"/>.
		/// </summary>
		/// <value>The <see cref="StyleSelector"/> to use when determining what <see cref="Style"/> should be applied when rendering a <see cref="DayItem"/>; the default is <c>null</c>.</value>
		public StyleSelector DayItemStyleSelector {
			get { return (StyleSelector)this.GetValue(DayItemStyleSelectorProperty); }
			set { this.SetValue(DayItemStyleSelectorProperty, value); }
		}
		
		/// <summary>
		/// Gets or sets the <see cref="Style"/> to apply when rendering a <see cref="DayOfWeekItem"/>.
		/// </summary>
		/// <value>The <see cref="Style"/> to apply when rendering a <see cref="DayOfWeekItem"/>; the default is <c>null</c>.</value>
		public Style DayOfWeekItemStyle {
			get { return (Style)this.GetValue(DayOfWeekItemStyleProperty); }
			set { this.SetValue(DayOfWeekItemStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the <see cref="StyleSelector"/> to use when determining what <see cref="Style"/> should be applied when rendering a <see cref="DayOfWeekItem"/>.
		/// </summary>
		/// <value>The <see cref="StyleSelector"/> to use when determining what <see cref="Style"/> should be applied when rendering a <see cref="DayOfWeekItem"/>; the default is <c>null</c>.</value>
		public StyleSelector DayOfWeekItemStyleSelector {
			get { return (StyleSelector)this.GetValue(DayOfWeekItemStyleSelectorProperty); }
			set { this.SetValue(DayOfWeekItemStyleSelectorProperty, value); }
		}
		
		/// <summary>
		/// Gets or sets the first day of the week.
		/// </summary>
		/// <value>The first day of the week; the default is <c>null</c>.</value>
		/// <remarks>
		/// <para>When <c>null</c> the default settings for the current culture will be used.</para>
		/// </remarks>
		public DayOfWeek? FirstDayOfWeek {
			get { return (DayOfWeek?)this.GetValue(FirstDayOfWeekProperty); }
			set { this.SetValue(FirstDayOfWeekProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the day-of-week header is visible.
		/// </summary>
		/// <value>
		/// <see langword="true"/> if the day-of-week header is visible; otherwise, <see langword="false"/>; the default is <see langword="true"/>.
		/// </value>
		public bool IsDayOfWeekHeaderVisible {
			get { return (bool)this.GetValue(IsDayOfWeekHeaderVisibleProperty); }
			set { this.SetValue(IsDayOfWeekHeaderVisibleProperty, value); }
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether the week number column is visible.
		/// </summary>
		/// <value>
		/// <see langword="true"/> if the week number column is visible; otherwise, <see langword="false"/>; the default is <see langword="true"/>.
		/// </value>
		public bool IsWeekNumberColumnVisible {
			get { return (bool)this.GetValue(IsWeekNumberColumnVisibleProperty); }
			set { this.SetValue(IsWeekNumberColumnVisibleProperty, value); }
		}

		/// <summary>
		/// Called when the <see cref="ViewBase.Date"/> property value has changed.
		/// </summary>
		/// <param name="oldValue">A <see cref="DateTime"/> that contains the old value of the property.</param>
		/// <param name="newValue">A <see cref="DateTime"/> that contains the new value of the property.</param>
		protected override void OnDateChanged(DateTime oldValue, DateTime newValue) {
			base.OnDateChanged(oldValue, newValue);
			this.UpdateContent(false, false);
		}

		/// <summary>
		/// Immediately refreshes the content of the current view.
		/// </summary>
		public override void Refresh() {
			this.UpdateContent(true, true);
		}

		/// <summary>
		/// Updates the content of the view.
		/// </summary>
		/// <param name="forceUpdate">
		///   <see langword="true"/> to force the content to be updated even if it is not currently visible; otherwise, <see langword="false"/>.
		/// </param>
		/// <param name="suppressAnimations">
		///   <see langword="true"/> to suppress transition animations during the update; otherwise, <see langword="false"/>.
		/// </param>
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		protected void UpdateContent(bool forceUpdate, bool suppressAnimations) {
			if ((forceUpdate) || (this.Content == null) || ((this.Date.Year != this.PreviousDate.Year) || (this.Date.Month != this.PreviousDate.Month))) {
				if (suppressAnimations) this.AreTransitionAnimationsEnabled = false;
				try {
					DateTime dateBegin = DateTimeHelper.GetFirstDateTimeInMonth(this.Date), dateEnd = DateTimeHelper.GetLastDateTimeInMonth(this.Date);
					DateTime date;
					try {
						date = dateBegin.AddDays(-DateTimeHelper.GetDayOfWeekSlotIndex(dateBegin, MonthCalendar.ToDayOfWeek(this.FirstDayOfWeek)));
					}
					catch (ArgumentOutOfRangeException) {
						date = DateTime.MinValue;
					}

					Grid root = new Grid();

					ColumnDefinition columnDefinition = new ColumnDefinition();
					columnDefinition.SetBinding(ColumnDefinition.WidthProperty, new Binding(QuaneniaSoftware.ProductInformation.ProductHelper.GetKeyedResult("", 18)) { Source = this, Converter = new DelegateConverter() { ConvertCallback = (value, targetType, parameter, culture) => (bool)value ? GridLength.Auto : new GridLength(0) } });
					root.ColumnDefinitions.Add(columnDefinition);

					columnDefinition = new ColumnDefinition();
					columnDefinition.SetBinding(ColumnDefinition.WidthProperty, new Binding(QuaneniaSoftware.ProductInformation.ProductHelper.GetKeyedResult("", 18)) { Source = this, Converter = new DelegateConverter() { ConvertCallback = (value, targetType, parameter, culture) => (bool)value ? new GridLength(3) : new GridLength(0) } });
					root.ColumnDefinitions.Add(columnDefinition);

					root.ColumnDefinitions.Add(new ColumnDefinition());
					root.ColumnDefinitions.Add(new ColumnDefinition());
					root.ColumnDefinitions.Add(new ColumnDefinition());
					root.ColumnDefinitions.Add(new ColumnDefinition());
					root.ColumnDefinitions.Add(new ColumnDefinition());
					root.ColumnDefinitions.Add(new ColumnDefinition());
					root.ColumnDefinitions.Add(new ColumnDefinition());

					RowDefinition rowDefinition = new RowDefinition();
					rowDefinition.SetBinding(RowDefinition.HeightProperty, new Binding(QuaneniaSoftware.ProductInformation.ProductHelper.GetKeyedResult("", 18)) { Source = this, Converter = new DelegateConverter() { ConvertCallback = (value, targetType, parameter, culture) => (bool)value ? GridLength.Auto : new GridLength(0) } });
					root.RowDefinitions.Add(rowDefinition);

					rowDefinition = new RowDefinition();
					rowDefinition.SetBinding(RowDefinition.HeightProperty, new Binding(QuaneniaSoftware.ProductInformation.ProductHelper.GetKeyedResult("", 18)) { Source = this, Converter = new DelegateConverter() { ConvertCallback = (value, targetType, parameter, culture) => (bool)value ? new GridLength(3) : new GridLength(0) } });
					root.RowDefinitions.Add(rowDefinition);

					root.RowDefinitions.Add(new RowDefinition());
					root.RowDefinitions.Add(new RowDefinition());
					root.RowDefinitions.Add(new RowDefinition());
					root.RowDefinitions.Add(new RowDefinition());
					root.RowDefinitions.Add(new RowDefinition());
					root.RowDefinitions.Add(new RowDefinition());

					if (this.IsKeyboardFocusWithin) {
						MonthCalendar calendar = VisualTreeHelperExtended.GetAncestor(this, typeof(MonthCalendar)) as MonthCalendar;
						if (calendar != null) calendar.Focus();
					}

					this.Content = root;
					
					// Create the day-of-week headers
					Style dayOfWeekItemStyle = this.DayOfWeekItemStyle;
					StyleSelector dayOfWeekItemStyleSelector = this.DayOfWeekItemStyleSelector;
					for (int i = 0; i < 7; i++) {
						System.DayOfWeek dayOfWeek = (DayOfWeek)((((int)MonthCalendar.ToDayOfWeek(this.FirstDayOfWeek)) + i) % 7);
						var dayOfWeekItem = new DayOfWeekItem() { Date = new DateTime(this.Date.Year, this.Date.Month, 1), DayOfWeek = dayOfWeek };
						Grid.SetColumn(dayOfWeekItem, i + 2);
						Grid.SetRow(dayOfWeekItem, 0);
						root.Children.Add(dayOfWeekItem);

						// Apply a style to the day-of-week headers if indicated
						Style style = dayOfWeekItemStyle;
						if ((style == null) && (dayOfWeekItemStyleSelector != null)) style = dayOfWeekItemStyleSelector.SelectStyle(dayOfWeekItem, dayOfWeekItem);
						if (style != null) {
							dayOfWeekItem.Style = style;
						}
					}

					// Create the day-of-week header separator
					var borderV = new Border() {
						BorderThickness = new Thickness(0, 1, 0, 0),
						VerticalAlignment = VerticalAlignment.Center,
						Margin = new Thickness(1, 0, 1, 0),
					};
					borderV.SetBinding(Border.BorderBrushProperty, new Binding(QuaneniaSoftware.ProductInformation.ProductHelper.GetKeyedResult("", 18)) { Source = this });
					Grid.SetColumn(borderV, 1);
					Grid.SetColumnSpan(borderV, 8);
					Grid.SetRow(borderV, 1);
					root.Children.Add(borderV);

					// Create the week-number headers

					Style weekNumberItemStyle = this.WeekNumberItemStyle;
					StyleSelector weekNumberItemStyleSelector = this.WeekNumberItemStyleSelector;
					for (int i = 0; i < 6; i++) {
						WeekNumberItem weekNumberItem = new WeekNumberItem() { Date = (i == 0 ? dateBegin : date.AddDays(7 * i)) };
						Grid.SetColumn(weekNumberItem, 0);
						Grid.SetRow(weekNumberItem, i + 2);
						root.Children.Add(weekNumberItem);

						// Apply a style to the week-number headers if indicated
						Style style = weekNumberItemStyle;
						if ((style == null) && (weekNumberItemStyleSelector != null)) style = weekNumberItemStyleSelector.SelectStyle(weekNumberItem, weekNumberItem);
						if (style != null) {
							weekNumberItem.Style = style;
						}
					}

					// Create the week-number header separator

					var borderH = new Border() {
						BorderThickness = new Thickness(1, 0, 0, 0),
						HorizontalAlignment = HorizontalAlignment.Center,
						Margin = new Thickness(0, 1, 0, 1),
					};
					borderH.SetBinding(Border.BorderBrushProperty, new Binding(QuaneniaSoftware.ProductInformation.ProductHelper.GetKeyedResult("", 18)) { Source = this });
					Grid.SetColumn(borderH, 1);
					Grid.SetRow(borderH, 1);
					Grid.SetRowSpan(borderH, 7);
					root.Children.Add(borderH);

					// Create the day items
					Style dayItemStyle = this.DayItemStyle;
					StyleSelector dayItemStyleSelector = this.DayItemStyleSelector;
					for (int i = 0; i < 6; i++) {
						for (int j = 0; j < 7; j++) {
							int slot = (i * 7) + j;
							DateTime day = date.AddDays(slot);
							var overflowDay = (day < dateBegin) || (day > dateEnd);
							var dayItem = new DayItem() { Date = day, IsOverflowItem = overflowDay };
							Grid.SetColumn(dayItem, j + 2);
							Grid.SetRow(dayItem, i + 2);
							root.Children.Add(dayItem);

							// Apply a style to the day item if indicated
							Style style = dayItemStyle;
							if ((style == null) && (dayItemStyleSelector != null)) style = dayItemStyleSelector.SelectStyle(dayItem, dayItem);
							if (style != null) {
								dayItem.Style = style;
							}
						}
					}
				}
				finally {
					if (suppressAnimations) this.ClearValue(ViewBase.AreTransitionAnimationsEnabledProperty);
				}
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="Style"/> to apply when rendering a <see cref="WeekNumberItem"/>.
		/// </summary>
		/// <value>The <see cref="Style"/> to apply when rendering a <see cref="WeekNumberItem"/>; the default is <c>null</c>.</value>
		public Style WeekNumberItemStyle {
			get { return (Style)this.GetValue(WeekNumberItemStyleProperty); }
			set { this.SetValue(WeekNumberItemStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the <see cref="StyleSelector"/> to use when determining what <see cref="Style"/> should be applied when rendering a <see cref="WeekNumberItem"/>.
		/// </summary>
		/// <value>The <see cref="StyleSelector"/> to use when determining what <see cref="Style"/> should be applied when rendering a <see cref="WeekNumberItem"/>; the default is <c>null</c>.</value>
		public StyleSelector WeekNumberItemStyleSelector {
			get { return (StyleSelector)this.GetValue(WeekNumberItemStyleSelectorProperty); }
			set { this.SetValue(WeekNumberItemStyleSelectorProperty, value); }
		}
	}
}
