using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using QuaneniaSoftware.Windows.Controls.Editors.Automation.Peers;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar {
	/// <summary>
	/// Serves as a base class for elements in a view of a <see cref="MonthCalendar"/> control.
	/// </summary>
	/// <remarks><see cref="ViewContentControlBase"/> implements a consistent <see cref="AutomationPeer"/> class.</remarks>
	[DesignTimeVisible(false)]
	public abstract class ViewContentControlBase : ContentControl {

		/// <summary>
		/// Identifies the <see cref="Date"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DateProperty;

		/// <summary>
		/// Occurs when the <see cref="DateProperty"/> dependency property changes its value.
		/// </summary>
		#pragma warning disable 0169, 0414
		private static void DateProperty_Changed(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
			ViewContentControlBase viewControl = sender as ViewContentControlBase;
			if (viewControl != null)
				viewControl.OnDateChanged((DateTime)e.OldValue, (DateTime)e.NewValue);
		}
		#pragma warning restore 0169, 0414

		/// <summary>
		/// Initializes the <see cref="ViewContentControlBase"/> class.
		/// </summary>
		// Note: CA1810 is suppressed in order to produce better optimized code
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static ViewContentControlBase() {
			// Initialize properties
			DateProperty = DependencyProperty.RegisterAttached("Date", typeof(DateTime), typeof(ViewContentControlBase), new FrameworkPropertyMetadata(DateTime.Today, FrameworkPropertyMetadataOptions.Inherits, new PropertyChangedCallback(ViewContentControlBase.DateProperty_Changed)));
		}
		
		/// <summary>
		/// Gets or sets the date.
		/// </summary>
		/// <value>The date. The default value is <see cref="DateTime.Today"/>.</value>
		public DateTime Date {
			get { return (DateTime)GetValue(DateProperty); }
			set { SetValue(DateProperty, value); }
		}

		/// <summary>
		/// Returns class-specific instances of <see cref="AutomationPeer"/> subclasses.
		/// </summary>
		/// <returns>The current control's <see cref="ViewContentControlBaseAutomationPeer"/>.</returns>
		protected override AutomationPeer OnCreateAutomationPeer() {
			return new ViewContentControlBaseAutomationPeer(this);
		}

		/// <summary>
		/// Occurs when the <see cref="Date"/> property value changes.
		/// </summary>
		/// <param name="oldValue">The old value.</param>
		/// <param name="newValue">The new value.</param>
		protected virtual void OnDateChanged(DateTime oldValue, DateTime newValue) {
		}

	}

}
