using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using QuaneniaSoftware.Windows.Media;
using QuaneniaSoftware.Windows.Media.Animation;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar {
	
	/// <summary>
	/// Represents a calendar view that displays the decades of a century.
	/// </summary>
	[DesignTimeVisible(false)]
	[StyleTypedProperty(Property="DecadeItemStyle", StyleTargetType=typeof(DecadeItem))]
	public class CenturyView : ViewBase {
		
		// Static fields
		
		/// <summary>Identifies the <see cref="DecadeItemStyle"/> dependency property.</summary>
		public static readonly DependencyProperty DecadeItemStyleProperty;

		/// <summary>Identifies the <see cref="DecadeItemStyleSelector"/> dependency property.</summary>
		public static readonly DependencyProperty DecadeItemStyleSelectorProperty;
		
		/// <summary>
		/// Initializes the type.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static CenturyView() {
			DecadeItemStyleProperty = MonthCalendar.DecadeItemStyleProperty.AddOwner(typeof(CenturyView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, OnDecadeItemStyleChanged));
			DecadeItemStyleSelectorProperty = MonthCalendar.DecadeItemStyleSelectorProperty.AddOwner(typeof(CenturyView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, OnDecadeItemStyleSelectorChanged));
			
			DefaultStyleKeyProperty.OverrideMetadata(typeof(CenturyView), new FrameworkPropertyMetadata(typeof(CenturyView)));
		}
		
		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public CenturyView() {
			this.UpdateContent(false, true);
		}
		
		/// <summary>
		/// Returns a string description of the century range for the specified date.
		/// </summary>
		/// <param name="dateTime">The <see cref="DateTime"/> containing the value.</param>
		/// <returns>A string description of the century range for the specified date.</returns>
		internal static string GetTextForCenturyRange(DateTime dateTime) {
			int century = (dateTime.Year / 100) * 100;
			return String.Format(System.Globalization.CultureInfo.CurrentCulture, Editors_MonthCalendarLocalizer.Instance.CenturyTextFormat, century, century + 99);
		}
		
		/// <summary>
		/// Handles when the property changes.
		/// </summary>
		private static void OnDecadeItemStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			// Reapply the content
			CenturyView control = (d as CenturyView);
			if (control != null)
				control.UpdateContent(true, true);
		}
		
		/// <summary>
		/// Handles when the property changes.
		/// </summary>
		private static void OnDecadeItemStyleSelectorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			// Reapply the content
			CenturyView control = (d as CenturyView);
			if (control != null)
				control.UpdateContent(true, true);
		}
		
		/// <summary>
		/// Gets or sets the <see cref="Style"/> applied for child <see cref="DecadeItem"/> contents.
		/// </summary>
		public Style DecadeItemStyle {
			get { return (Style)GetValue(DecadeItemStyleProperty); }
			set { SetValue(DecadeItemStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the <see cref="StyleSelector"/> for the <see cref="DecadeItemStyle"/> property.
		/// </summary>
		public StyleSelector DecadeItemStyleSelector {
			get { return (StyleSelector)GetValue(DecadeItemStyleSelectorProperty); }
			set { SetValue(DecadeItemStyleSelectorProperty, value); }
		}

		/// <summary>
		/// Called when the <c>Date</c> property value changes.
		/// </summary>
		protected override void OnDateChanged(DateTime oldValue, DateTime newValue) {
			base.OnDateChanged(oldValue, newValue);
			this.UpdateContent(false, false);
		}
		
		/// <summary>
		/// Immediately refreshes the ViewBase content.
		/// </summary>
		public override void Refresh() {
			this.UpdateContent(true, true);
		}
		
		/// <summary>
		/// Updates the displayed content.
		/// </summary>
		/// <param name="forceUpdate">Indicates whether to force an update of the content.</param>
		/// <param name="suppressAnimations">Indicates whether to suppress transition animations during the update.</param>
		protected void UpdateContent(bool forceUpdate, bool suppressAnimations) {
			int newCenturyRangeStart = (this.Date.Year / 100) * 100 - 10;
			int oldCenturyRangeStart = (this.PreviousDate.Year / 100) * 100 - 10;
			if ((forceUpdate) || (this.Content == null) || (newCenturyRangeStart != oldCenturyRangeStart)) {

				if (suppressAnimations)
					this.AreTransitionAnimationsEnabled = false;

				try {

					// Create the Grid
					Grid grid = new Grid {
						ColumnDefinitions = {
							new ColumnDefinition(),
							new ColumnDefinition(), 
							new ColumnDefinition(),
							new ColumnDefinition()
						},
						RowDefinitions = {
							new RowDefinition(),
							new RowDefinition(), 
							new RowDefinition()
						}
					};
					
					// Ensure the calendar has the focus
					if (this.IsKeyboardFocusWithin) {
						MonthCalendar monthCalendar = VisualTreeHelperExtended.GetAncestor(this, typeof(MonthCalendar)) as MonthCalendar;
						if (monthCalendar != null)
							monthCalendar.Focus();
					}
					
					// Update
					this.Content = grid;
					Style itemStyle = this.DecadeItemStyle;
					StyleSelector itemStyleSelector = this.DecadeItemStyleSelector;
					int i = 0;
					while (i < 3) {
						for (int j = 0; j < 4; j++) {
							int decade = (i * 4) + j;

							DecadeItem control = new DecadeItem() {
								Date = new DateTime(newCenturyRangeStart + (decade * 10), 1, 1)
							};
							Grid.SetColumn(control, j);
							Grid.SetRow(control, i);

							if ((decade == 0) || (decade == 11))
								control.IsOverflowItem = true;

							grid.Children.Add(control);

							// Apply style
							Style controlStyle = itemStyle;
							if ((controlStyle == null) && (itemStyleSelector != null))
								controlStyle = itemStyleSelector.SelectStyle(control, control);
							if (controlStyle != null)
								control.Style = controlStyle;
						}
						
						i++;
					}
					
				}
				finally {
					if (suppressAnimations)
						this.ClearValue(ViewBase.AreTransitionAnimationsEnabledProperty);
				}
			}
		}
	}
}
