namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar
{
	// Imports
	using QuaneniaSoftware.Windows.Media;
	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// Represents the portion of a <see cref="MonthCalendar"/> easing navigation to years and months
	/// by displaying a 3 by 4 matrix of year items.
	/// </summary>
	[StyleTypedProperty(Property = "YearItemStyle", StyleTargetType = typeof(YearItem))]
	[DesignTimeVisible(false)]
	public class DecadeView : ViewBase
	{

		/// <summary>
		/// Identifies the <see cref="YearItemStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty YearItemStyleProperty;

		/// <summary>
		/// Identifies the <see cref="YearItemStyleSelector"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty YearItemStyleSelectorProperty;

		/// <summary>
		/// Initializes static members of the DecadeView class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static DecadeView()
		{
			YearItemStyleProperty = MonthCalendar.YearItemStyleProperty.AddOwner(
				typeof(DecadeView),
				new FrameworkPropertyMetadata(
					null,
					FrameworkPropertyMetadataOptions.Inherits,
					new PropertyChangedCallback(OnYearItemStyleChanged)
				)
			);

			YearItemStyleSelectorProperty = MonthCalendar.YearItemStyleSelectorProperty.AddOwner(
				typeof(DecadeView),
				new FrameworkPropertyMetadata(
					null,
					FrameworkPropertyMetadataOptions.Inherits,
					new PropertyChangedCallback(OnYearItemStyleSelectorChanged)
				)
			);

			DefaultStyleKeyProperty.OverrideMetadata(typeof(DecadeView), new FrameworkPropertyMetadata(typeof(DecadeView)));
		}

		/// <summary>
		/// Initializes a new instance of the DecadeView class.
		/// </summary>
		public DecadeView()
			: base()
		{
			this.UpdateContent(false, true);
		}

		/// <summary>
		/// Creates a string representation of the specified <see cref="DateTime"/> for display as the header of
		/// <see cref="DecadeView"/>.
		/// </summary>
		/// <param name="date">A <see cref="DateTime"/>.</param>
		/// <param name="useNonBreakingSpaces">true if non-breaking spaces will be used in the string; otherwise, false.</param>
		/// <returns>A string representation of the specified <see cref="DateTime"/>.</returns>
		internal static string GetText(DateTime date, bool useNonBreakingSpaces) {
			int decadeStartYear = date.Year / 10 * 10;
			return String.Format(
				CultureInfo.CurrentCulture,
				Duo.GetResourceString("DecadeView.Header"),
				decadeStartYear,
				(useNonBreakingSpaces ? "\u00A0" : ""),
				decadeStartYear + 9
			); 
		}

		/// <summary>
		/// Called when the value of the <see cref="YearItemStyle"/> property changes.
		/// </summary>
		/// <param name="d">The object that owns the property.</param>
		/// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"/> that contains information about the property change.</param>
		private static void OnYearItemStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			DecadeView decadeView = d as DecadeView;
			if (decadeView != null)
				decadeView.UpdateContent(true, true);
		}

		/// <summary>
		/// Called when the value of the <see cref="YearItemStyleSelector"/> property changes.
		/// </summary>
		/// <param name="d">The object that owns the property.</param>
		/// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"/> that contains information about the property change.</param>
		private static void OnYearItemStyleSelectorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			DecadeView decadeView = d as DecadeView;
			if (decadeView != null)
				decadeView.UpdateContent(true, true);
		}

		/// <summary>
		/// Called when the value of the <see cref="ViewBase.Date"/> property changes.
		/// </summary>
		protected override void OnDateChanged(DateTime oldValue, DateTime newValue) {

			base.OnDateChanged(oldValue, newValue);

			// Check if the date is in a different decade
			this.UpdateContent(false, false);

		}

		/// <summary>
		/// Refreshes the view.
		/// </summary>
		public override void Refresh() {
			this.UpdateContent(true, true);
		}

		/// <summary>
		/// Creates the required contents and sets the new contents.
		/// </summary>
		/// <param name="forceUpdate">Whether to update the contents even if the decade has not changed.</param>
		/// <param name="suppressAnimations">Whether to disable the transition animations during the update.</param>
		protected void UpdateContent(bool forceUpdate, bool suppressAnimations) {

			// Make sure the content actually needs updating
			if ((!forceUpdate) && (this.Content != null)) {
				int decadeStartYear = (this.Date.Year / 10 * 10) - 1;
				int parsedDecadeStartYear = (this.PreviousDate.Year / 10 * 10) - 1;
				if (decadeStartYear == parsedDecadeStartYear)
					return;
			}

			// Disable the transition animation
			if (suppressAnimations)
				this.AreTransitionAnimationsEnabled = false;

			try {

				// Create the grid for the years
				QuaneniaSoftware.Windows.Controls.Editors.MonthCalendar monthCalendar = null;
				Grid gridMonths = new Grid();
				gridMonths.ColumnDefinitions.Add(new ColumnDefinition());
				gridMonths.ColumnDefinitions.Add(new ColumnDefinition());
				gridMonths.ColumnDefinitions.Add(new ColumnDefinition());
				gridMonths.ColumnDefinitions.Add(new ColumnDefinition());
				gridMonths.RowDefinitions.Add(new RowDefinition());
				gridMonths.RowDefinitions.Add(new RowDefinition());
				gridMonths.RowDefinitions.Add(new RowDefinition());

				// Move focus to the month calendar
				if (this.IsKeyboardFocusWithin) {
					monthCalendar = VisualTreeHelperExtended.GetAncestor(this, typeof(QuaneniaSoftware.Windows.Controls.Editors.MonthCalendar))
						as QuaneniaSoftware.Windows.Controls.Editors.MonthCalendar;
					if (monthCalendar != null)
						monthCalendar.Focus();
				}

				this.Content = gridMonths;

				Style style = this.YearItemStyle;
				StyleSelector styleSelector = this.YearItemStyleSelector;
				for (int rowIndex = 0; rowIndex < 3; rowIndex++) {
					for (int columnIndex = 0; columnIndex < 4; columnIndex++) {

						// Create the year item
						DateTime date = new DateTime((((this.Date.Year / 10) * 10) - 1) + ((rowIndex * 4) + columnIndex), 1, 1);
						YearItem yearItem = new YearItem() { Date = date };

						// Position the year item in the grid
						Grid.SetColumn(yearItem, columnIndex);
						Grid.SetRow(yearItem, rowIndex);

						// Mark overflow years (years outside the current decade range)
						if (((columnIndex == 0) && (rowIndex == 0)) || ((columnIndex == 3) && (rowIndex == 2))) {
							yearItem.IsOverflowItem = true;
						}

						// Add the year item to the content area
						gridMonths.Children.Add(yearItem);

						// Apply the style
						Style selectedStyle = style;
						if ((selectedStyle == null) && (styleSelector != null))
							selectedStyle = styleSelector.SelectStyle(yearItem, yearItem);
						if (selectedStyle != null)
							yearItem.Style = selectedStyle;

					}
				}

			}
			finally {
				if (suppressAnimations)
					this.ClearValue(AreTransitionAnimationsEnabledProperty);
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="Style"/> of <see cref="YearItem"/> controls representing
		/// individual years.
		/// </summary>
		/// <value>A <see cref="Style"/>.</value>
		public Style YearItemStyle {
			get { return (Style)this.GetValue(YearItemStyleProperty); }
			set { this.SetValue(YearItemStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the custom logic to choose the style to apply for individual years.
		/// </summary>
		/// <value>A <see cref="StyleSelector"/>.</value>
		public StyleSelector YearItemStyleSelector {
			get { return (StyleSelector)this.GetValue(YearItemStyleSelectorProperty); }
			set { this.SetValue(YearItemStyleSelectorProperty, value); }
		}

	}
}
