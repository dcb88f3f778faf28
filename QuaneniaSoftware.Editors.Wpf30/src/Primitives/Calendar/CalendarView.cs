using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using QuaneniaSoftware.Products.Editors;
using QuaneniaSoftware.Windows.Controls.Editors.Automation.Peers;
using QuaneniaSoftware.Windows.Media.Animation;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar {
	/// <summary>
	/// Represents a view of a <see cref="MonthCalendar"/> control.
	/// </summary>
	/// <remarks><see cref="CalendarView"/> implements a consistent <see cref="AutomationPeer"/> class.</remarks>
	[DesignTimeVisible(false)]
	public class CalendarView : ViewContentControlBase {

		private static readonly DependencyPropertyKey previousViewModePropertyKey;
		private static readonly DependencyPropertyKey titlePropertyKey;
		private static readonly DependencyPropertyKey transitionSelectorPropertyKey;

		/// <summary>
		/// Identifies the <see cref="ActiveViewMode"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ActiveViewModeProperty;

		/// <summary>
		/// Identifies the <see cref="AreTransitionAnimationsEnabled"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty AreTransitionAnimationsEnabledProperty;

		/// <summary>
		/// Identifies the <see cref="PreviousViewMode"/> read-only dependency property.
		/// </summary>
		public static readonly DependencyProperty PreviousViewModeProperty;

		/// <summary>
		/// Identifies the <see cref="Title"/> read-only dependency property.
		/// </summary>
		public static readonly DependencyProperty TitleProperty;

		/// <summary>
		/// Identifies the <see cref="TransitionSelector"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty TransitionSelectorProperty;

		/// <summary>
		/// Identifies the <see cref="ZoomInTransition"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ZoomInTransitionProperty;

		/// <summary>
		/// Identifies the <see cref="ZoomOutTransition"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ZoomOutTransitionProperty;

		/// <summary>
		/// Initializes the <see cref="CalendarView"/> class.
		/// </summary>
		// Note: CA1810 is suppressed in order to produce better optimized code
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static CalendarView() {
			// Initialize properties
			previousViewModePropertyKey = DependencyProperty.RegisterReadOnly("previousViewModePropertyKey", typeof(CalendarViewMode), typeof(CalendarView), new FrameworkPropertyMetadata(CalendarViewMode.Month));
			titlePropertyKey = DependencyProperty.RegisterReadOnly("Title", typeof(string), typeof(CalendarView), new FrameworkPropertyMetadata(null));
			transitionSelectorPropertyKey = DependencyProperty.RegisterReadOnly("TransitionSelector", typeof(TransitionSelector), typeof(CalendarView), new FrameworkPropertyMetadata(null));
			ActiveViewModeProperty = MonthCalendar.ActiveViewModeProperty.AddOwner(typeof(CalendarView), new FrameworkPropertyMetadata(MonthCalendar.ActiveViewModeProperty.DefaultMetadata.DefaultValue, FrameworkPropertyMetadataOptions.Inherits, new PropertyChangedCallback(CalendarView.ActiveViewModeProperty_Changed)));
			AreTransitionAnimationsEnabledProperty = MonthCalendar.AreTransitionAnimationsEnabledProperty.AddOwner(typeof(CalendarView));
			PreviousViewModeProperty = previousViewModePropertyKey.DependencyProperty;
			TitleProperty = titlePropertyKey.DependencyProperty;
			TransitionSelectorProperty = transitionSelectorPropertyKey.DependencyProperty;
			ZoomInTransitionProperty = DependencyProperty.Register("ZoomInTransition", typeof(Transition), typeof(CalendarView), new FrameworkPropertyMetadata(null));
			ZoomOutTransitionProperty = DependencyProperty.Register("ZoomOutTransition", typeof(Transition), typeof(CalendarView), new FrameworkPropertyMetadata(null));

			// Initialize type metadata
			DefaultStyleKeyProperty.OverrideMetadata(typeof(CalendarView), new FrameworkPropertyMetadata(typeof(CalendarView)));
			FocusableProperty.OverrideMetadata(typeof(CalendarView), new FrameworkPropertyMetadata(false));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CalendarView"/> class.
		/// </summary>
		/// <overloads>Initializes a new instance of the <see cref="CalendarView"/> class.</overloads>
		public CalendarView() {
			DelegateTransitionSelector transitionSelector = new DelegateTransitionSelector();
			transitionSelector.Callback = SelectTransition;
			TransitionSelector = transitionSelector;

			UpdateTitle();
		}

		/// <summary>
		/// Occurs when the <see cref="ActiveViewMode"/> property value changes.
		/// </summary>
		private static void ActiveViewModeProperty_Changed(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
			CalendarView calendarView = sender as CalendarView;
			if (calendarView != null) {
				calendarView.PreviousViewMode = (CalendarViewMode)e.OldValue;
				calendarView.UpdateTitle();
			}
		}

		/// <summary>
		/// Updates the title.
		/// </summary>
		private void UpdateTitle() {
			switch (ActiveViewMode) {
				case CalendarViewMode.Year:
					Title = Date.ToString(@"yyyy", CultureInfo.CurrentCulture);
					break;

				case CalendarViewMode.Month:
					Title = Date.ToString(@"Y", CultureInfo.CurrentCulture);
					break;

				case CalendarViewMode.Decade:
					Title = DecadeView.GetText(Date, false);
					break;

				case CalendarViewMode.Century:
					Title = CenturyView.GetTextForCenturyRange(Date);
					break;
			}
		}

		/// <summary>
		/// Gets or sets the active view mode.
		/// </summary>
		/// <value>The active view mode. The default value is <see cref="CalendarViewMode.Month"/>.</value>
		public CalendarViewMode ActiveViewMode {
			get { return (CalendarViewMode)GetValue(ActiveViewModeProperty); }
			set { SetValue(ActiveViewModeProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether transition animations are enabled.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if transition animations are enabled; otherwise, <c>false</c>. The
		/// default value is <c>true</c>.
		/// </value>
		public bool AreTransitionAnimationsEnabled {
			get { return (bool)GetValue(AreTransitionAnimationsEnabledProperty); }
			set { SetValue(AreTransitionAnimationsEnabledProperty, value); }
		}

		/// <summary>
		/// Occurs when the <see cref="ViewContentControlBase.Date"/> property value changes.
		/// </summary>
		/// <param name="oldValue">The old value.</param>
		/// <param name="newValue">The new value.</param>
		protected override void OnDateChanged(DateTime oldValue, DateTime newValue) {
			base.OnDateChanged(oldValue, newValue);
			UpdateTitle();
		}

		/// <summary>
		/// Gets the previous view mode.
		/// </summary>
		/// <value>The previous view mode.</value>
		public CalendarViewMode PreviousViewMode {
			get { return (CalendarViewMode)GetValue(PreviousViewModeProperty); }
			private set { SetValue(previousViewModePropertyKey, value); }
		}

		/// <summary>
		/// Gets the title.
		/// </summary>
		/// <value>The title. The default value is <see langword="null"/>.</value>
		public string Title {
			get { return (string)GetValue(TitleProperty); }
			private set { SetValue(titlePropertyKey, value); }
		}

		/// <summary>
		/// Gets or sets the <see cref="TransitionSelector"/>.
		/// </summary>
		/// <value>The transition selector. The default value is <see langword="null"/>.</value>
		public TransitionSelector TransitionSelector {
			get { return (TransitionSelector)GetValue(TransitionSelectorProperty); }
			protected set { SetValue(transitionSelectorPropertyKey, value); }
		}

		/// <summary>
		/// Gets or sets the zoom in <see cref="Transition"/> instance.
		/// </summary>
		/// <value>The zoom in <see cref="Transition"/> instance. The default value is <see langword="null"/>.</value>
		/// <seealso cref="ZoomOutTransition"/>
		public Transition ZoomInTransition {
			get { return (Transition)GetValue(ZoomInTransitionProperty); }
			set { SetValue(ZoomInTransitionProperty, value); }
		}

		/// <summary>
		/// Gets or sets the zoom out <see cref="Transition"/> instance.
		/// </summary>
		/// <value>The zoom out <see cref="Transition"/> instance. The default value is <see langword="null"/>.</value>
		/// <seealso cref="ZoomInTransition"/>
		public Transition ZoomOutTransition {
			get { return (Transition)GetValue(ZoomOutTransitionProperty); }
			set { SetValue(ZoomOutTransitionProperty, value); }
		}
		/// <summary>
		/// Selects the transition.
		/// </summary>
		/// <param name="transitionPresenter">The <see cref="TransitionPresenter"/> that is requesting the selection of a transition.  May be <see langword="null"/>.</param>
		/// <param name="oldContent">The content that was presented in the old <see cref="TransitionPresenter"/>.  May be <see langword="null"/>.</param>
		/// <param name="newContent">The content that should be presented in the new <see cref="TransitionPresenter"/>.  May be <see langword="null"/>.</param>
		/// <returns>A <see cref="Transition"/>.</returns>
		private Transition SelectTransition(TransitionPresenter transitionPresenter, object oldContent, object newContent) {
			// Determine if the content is navigating forward (zooming in)
			if (PreviousViewMode > ActiveViewMode) {
				// Only return a transition if the zoom in transition is set
				if ((AreTransitionAnimationsEnabled) && (ZoomInTransition != null))
					return ZoomInTransition;
			}
			else if (PreviousViewMode < ActiveViewMode) {
				// Only return a transition if the zoom out transition is set
				if ((AreTransitionAnimationsEnabled) && (ZoomOutTransition != null))
					return ZoomOutTransition;
			}
			
			return null;
		}

	}

}
