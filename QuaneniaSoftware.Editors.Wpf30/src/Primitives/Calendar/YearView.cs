using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using QuaneniaSoftware.Windows.Media;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar {
	/// <summary>
	/// Displays the months in a <see cref="CalendarViewMode.Year">calendar year</see> for the <see cref="MonthCalendar" />
	/// control.
	/// </summary>
	[DesignTimeVisible(false), StyleTypedProperty(Property = "MonthItemStyle", StyleTargetType=typeof(MonthItem))]
	public class YearView : ViewBase {
		
		/// <summary>
		/// Identifies the <see cref="MonthItemStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MonthItemStyleProperty;

		/// <summary>
		/// Identifies the <see cref="MonthItemStyleSelector"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MonthItemStyleSelectorProperty;

		/// <summary>
		/// Gets or sets the <see cref="Style"/> that is applied to the month items.
		/// </summary>
		/// <value>
		/// A <see cref="Style"/>  that is applied to the month items. The default
		/// is <see langword="null"/>.
		/// </value>
		public Style MonthItemStyle {
			get { return (Style)this.GetValue(MonthItemStyleProperty); }
			set { this.SetValue(MonthItemStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the <see cref="StyleSelector"/> used to deterime the <see cref="Style"/> that is applied to the month items.
		/// </summary>
		/// <value>
		/// A <see cref="StyleSelector"/> used to determine the <see cref="Style"/> that is applied to the month items.
		/// The default is <see langword="null"/>.
		/// </value>
		public StyleSelector MonthItemStyleSelector {
			get { return (StyleSelector)this.GetValue(MonthItemStyleSelectorProperty); }
			set { this.SetValue(MonthItemStyleSelectorProperty, value); }
		}

		/// <summary>
		/// Called when the <see cref="ViewItemBase.Date"/> property changes.
		/// </summary>
		/// <param name="oldValue">The old value of the date.</param>
		/// <param name="newValue">The new value of the date.</param>
		protected override void OnDateChanged(DateTime oldValue, DateTime newValue) {
			base.OnDateChanged(oldValue, newValue);
			this.UpdateContent(false, false);
		}

		/// <summary>
		/// Identifies the <see cref="MonthItemStyleProperty"/> dependency property changed callback.
		/// </summary>
		/// <param name="d">
		/// The <see cref="DependencyObject"/> whose property changed.
		/// </param>
		/// <param name="e">
		/// A <see cref="DependencyPropertyChangedEventArgs"/> that contains event data.
		/// </param>
		private static void MonthItemStyleProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			YearView view = d as YearView;
			if (view != null)
				view.UpdateContent(true, true);
		}

		/// <summary>
		/// Identifies the <see cref="MonthItemStyleSelectorProperty"/> dependency property changed callback.
		/// </summary>
		/// <param name="d">
		/// The <see cref="DependencyObject"/> whose property changed.
		/// </param>
		/// <param name="e">
		/// A <see cref="DependencyPropertyChangedEventArgs"/> that contains event data.
		/// </param>
		private static void MonthItemStyleSelectorProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			YearView view = d as YearView;
			if (view != null)
				view.UpdateContent(true, true);
		}
		
		/// <summary>
		/// Refreshes the view.
		/// </summary>
		public override void Refresh() {
			this.UpdateContent(true, true);
		}

		/// <summary>
		/// Updates the view in response to an update of a relevant property or a call to <see cref="Refresh"/>.
		/// </summary>
		/// <param name="forceUpdate"><see langword="true"/> to force the view to update if the dates are the same.</param>
		/// <param name="suppressAnimations"><see langword="true"/> to suppress animations for the update.</param>
		protected void UpdateContent(Boolean forceUpdate, Boolean suppressAnimations) {
			// Recreate the view when necessary
			if ((Content != null) && (!forceUpdate) && (this.Date.Year == this.PreviousDate.Year))
				return;

			if (suppressAnimations) {
				AreTransitionAnimationsEnabled = false;
			}

			try {
				Grid grid = new Grid();
				grid.ColumnDefinitions.Add(new ColumnDefinition());
				grid.ColumnDefinitions.Add(new ColumnDefinition());
				grid.ColumnDefinitions.Add(new ColumnDefinition());
				grid.ColumnDefinitions.Add(new ColumnDefinition());
				grid.RowDefinitions.Add(new RowDefinition());
				grid.RowDefinitions.Add(new RowDefinition());
				grid.RowDefinitions.Add(new RowDefinition());

				// If keyboard focus exists, refocus appropriately
				if (this.IsKeyboardFocusWithin) {
					MonthCalendar monthCalendar = VisualTreeHelperExtended.GetAncestor(this, typeof(MonthCalendar)) as MonthCalendar;
					if (monthCalendar != null)
						monthCalendar.Focus();
				}

				Content = grid;

				Style commonMonthItemStyle = this.MonthItemStyle;
				StyleSelector monthItemStyleSelector = this.MonthItemStyleSelector;
				for (Int32 i = 0; i < 3; i++) {
					for (Int32 j = 0; j < 4; j++) {
						Int32 monthIndex = (i * 4) + j;
						MonthItem item = new MonthItem();
						item.Date = new DateTime(this.Date.Year, monthIndex + 1, 1);
						Grid.SetColumn(item, j);
						Grid.SetRow(item, i);
						grid.Children.Add(item);

						Style itemStyle = commonMonthItemStyle;
						if ((itemStyle == null) && (monthItemStyleSelector != null))
							itemStyle = monthItemStyleSelector.SelectStyle(item, item);
						if (itemStyle != null)
							item.Style = itemStyle;
					}
				}
			}

			finally {
				if (suppressAnimations) {
					this.ClearValue(ViewBase.AreTransitionAnimationsEnabledProperty);
				}
			}
		}

		#region Constructor
		/// <summary>
		/// Initializes static members of the <see cref="YearView"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static YearView() {
			MonthItemStyleProperty = MonthCalendar.MonthItemStyleProperty.AddOwner(typeof(YearView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, MonthItemStyleProperty_Changed));
			MonthItemStyleSelectorProperty = MonthCalendar.MonthItemStyleSelectorProperty.AddOwner(typeof(YearView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, MonthItemStyleSelectorProperty_Changed));

			DefaultStyleKeyProperty.OverrideMetadata(typeof(YearView), new FrameworkPropertyMetadata(typeof(YearView)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="YearView"/> class.
		/// </summary>
		public YearView() {
			this.UpdateContent(false, true);
		}
		#endregion
	}
}
