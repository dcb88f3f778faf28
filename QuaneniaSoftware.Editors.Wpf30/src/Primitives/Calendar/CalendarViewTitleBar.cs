using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using QuaneniaSoftware.Windows.Controls.Editors.Automation.Peers;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar {
	/// <summary>
	/// Represents a <see cref="UIElement">UIElement</see> that is a title bar part of a <see cref="CalendarView"/>.
	/// </summary>
	/// <remarks><see cref="CalendarViewTitleBar"/> implements a consistent <see cref="AutomationPeer"/> class.</remarks>
	[DesignTimeVisible(false)]
	[StyleTypedProperty(Property = "PreviousViewButtonStyle", StyleTargetType = typeof(CalendarButton))]
	[StyleTypedProperty(Property = "NextViewButtonStyle", StyleTargetType = typeof(CalendarButton))]
	public class CalendarViewTitleBar : ContentControl {

		/// <summary>
		/// Identifies the <see cref="AreSmallChangeButtonsVisible"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty AreSmallChangeButtonsVisibleProperty;

		/// <summary>
		/// Identifies the <see cref="NextViewButtonStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty NextViewButtonStyleProperty;

		/// <summary>
		/// Identifies the <see cref="PreviousViewButtonStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty PreviousViewButtonStyleProperty;

		/// <summary>
		/// Initializes the <see cref="CalendarViewTitleBar"/> class.
		/// </summary>
		// Note: CA1810 is suppressed in order to produce better optimized code
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static CalendarViewTitleBar() {
			// Initialize properties
			AreSmallChangeButtonsVisibleProperty = DependencyProperty.Register("AreSmallChangeButtonsVisible", typeof(bool), typeof(CalendarViewTitleBar), new FrameworkPropertyMetadata(true));
			NextViewButtonStyleProperty = MonthCalendar.NextViewButtonStyleProperty.AddOwner(typeof(CalendarViewTitleBar));
			PreviousViewButtonStyleProperty = MonthCalendar.PreviousViewButtonStyleProperty.AddOwner(typeof(CalendarViewTitleBar));

			// Initialize type metadata
			DefaultStyleKeyProperty.OverrideMetadata(typeof(CalendarViewTitleBar), new FrameworkPropertyMetadata(typeof(CalendarViewTitleBar)));
			FocusableProperty.OverrideMetadata(typeof(CalendarViewTitleBar), new FrameworkPropertyMetadata(false));
		}

		/// <summary>
		/// Gets or sets a value indicating whether the small change buttons are visible.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if the small change buttons are visible; otherwise, <c>false</c>.
		/// The default value is <c>true</c>.
		/// </value>
		public bool AreSmallChangeButtonsVisible {
			get { return (bool)GetValue(AreSmallChangeButtonsVisibleProperty); }
			set { SetValue(AreSmallChangeButtonsVisibleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the <see cref="Style"/> to apply to the next view button.
		/// </summary>
		/// <value>The <see cref="Style"/> to apply to the next view button. The default value is <see langword="null"/>.</value>
		/// <remarks>Use a <see cref="Style"/> whose <see cref="Style.TargetType"/> property is set to the <see cref="CalendarButton"/> type.</remarks>
		public Style NextViewButtonStyle {
			get { return (Style)GetValue(NextViewButtonStyleProperty); }
			set { SetValue(NextViewButtonStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the <see cref="Style"/> to apply to the previous view button.
		/// </summary>
		/// <value>The <see cref="Style"/> to apply to the previous view button. The default value is <see langword="null"/>.</value>
		/// <remarks>Use a <see cref="Style"/> whose <see cref="Style.TargetType"/> property is set to the <see cref="CalendarButton"/> type.</remarks>
		public Style PreviousViewButtonStyle {
			get { return (Style)GetValue(PreviousViewButtonStyleProperty); }
			set { SetValue(PreviousViewButtonStyleProperty, value); }
		}

	}

}
