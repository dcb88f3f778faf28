using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using QuaneniaSoftware.Products.Editors;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar {
	/// <summary>
	/// Represents an object that represents the "Today's Date" button in a <see cref="MonthCalendar"/> control.
	/// </summary>
	[DesignTimeVisible(false)]
	public class CalendarTodayButton : CalendarButton {
		
		private   DateTime                 displayedDate = DateTime.MinValue;
		
		/// <summary>
		/// Identifies the <see cref="IsTodayHighlighted"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsTodayHighlightedProperty;

		private static          DispatcherTimer     staticUpdateTimer;
		private static readonly DependencyPropertyKey textPropertyKey;

		/// <summary>
		/// Identifies the <see cref="Text"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty TextProperty;

		/// <summary>
		/// Initializes the <see cref="CalendarTodayButton"/> class.
		/// </summary>
		// Note: CA1810 is suppressed in order to produce better optimized code
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static CalendarTodayButton() {
			// Initialize properties
			textPropertyKey = DependencyProperty.RegisterReadOnly("Text", typeof(string), typeof(CalendarTodayButton), new FrameworkPropertyMetadata(string.Empty));
			IsTodayHighlightedProperty = MonthCalendar.IsTodayHighlightedProperty.AddOwner(typeof(CalendarTodayButton));
			TextProperty = textPropertyKey.DependencyProperty;
			DefaultStyleKeyProperty.OverrideMetadata(typeof(CalendarTodayButton), new FrameworkPropertyMetadata(typeof(CalendarTodayButton)));
			FocusableProperty.OverrideMetadata(typeof(CalendarTodayButton), new FrameworkPropertyMetadata(false));

			// Initialize static update timer
			// ...Create the static timer
			staticUpdateTimer = new DispatcherTimer();
			staticUpdateTimer.Interval = GetStaticNextUpdateInterval();
			staticUpdateTimer.IsEnabled = true;
			staticUpdateTimer.Tick += OnStaticUpdateTimerTick;

			if (!BrowserInteropHelper.IsBrowserHosted) {
				// ...Sign up for the TimeChanged system events as long as it is not the browser
				SubscribeToStaticTimeChangedEvents();
			}

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CalendarTodayButton"/> class.
		/// </summary>
		/// <overloads>Initializes a new instance of the <see cref="CalendarTodayButton"/> class.</overloads>
		public CalendarTodayButton() : base() {
			CalculateText();
		}

		/// <summary>
		/// Subscribes to static TimeChanged system events.
		/// </summary>
		private static void SubscribeToStaticTimeChangedEvents() {
			Microsoft.Win32.SystemEvents.TimeChanged += OnSystemEventsTimeChanged;
		}

		/// <summary>
		/// Returns the next update interval for the button.
		/// </summary>
		/// <returns>A <see cref="TimeSpan"/> representing the next update interval for the button.</returns>
		private static TimeSpan GetStaticNextUpdateInterval() {
			// Subtract the current date and time and round
			TimeSpan returnTimeSpan = DateTime.Today.AddDays(1) - DateTime.Now;
			if (returnTimeSpan.TotalHours > 2.00)
				return TimeSpan.FromHours(2.00);
			else
				return returnTimeSpan;
		}

		/// <summary>
		/// Occurs when the static update timer "ticks".
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		private static void OnStaticUpdateTimerTick(object sender, EventArgs e) {
			staticUpdateTimer.Interval = GetStaticNextUpdateInterval();
		}

		/// <summary>
		/// Occurs when the time on the system is changed.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		private static void OnSystemEventsTimeChanged(object sender, EventArgs e) {
			// On any rare occasion the time is changed, poll the displayed date a tick later
			staticUpdateTimer.Interval = TimeSpan.FromMilliseconds(1);
		}

		/// <summary>
		/// Occurs when an update timer is ticked.
		/// </summary>
		/// <param name="sender">The sender of this event.</param>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		private void OnUpdateTimerTick(object sender, EventArgs e) {
			CalculateText();
		}

		/// <summary>
		/// Calculates the text that is displayed on the button.
		/// </summary>
		private void CalculateText() {
			DateTime currentDate = DateTime.Today;
			if (displayedDate != currentDate) {
				displayedDate = currentDate;
				Text = string.Format(CultureInfo.CurrentCulture, SR.GetString(SRName.UICalendarTodayButtonFormat), displayedDate);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether today is highlighted.
		/// </summary>
		/// <value>
		/// <c>true</c> if today is highlighted; otherwise, <c>false</c>. The default value is <c>true</c>.
		/// </value>
		public bool IsTodayHighlighted {
			get { return (bool)GetValue(IsTodayHighlightedProperty); }
			set { SetValue(IsTodayHighlightedProperty, value); }
		}

		/// <summary>
		/// Called when a dependency property is changed on the instance.
		/// </summary>
		/// <param name="e">A <see cref="T:DependencyPropertyChangedEventArgs"/> that includes the identifier of the property that was changed and old and new values.</param>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) { 
			base.OnPropertyChanged(e);

			if (e.Property == UIElement.IsVisibleProperty) {
				if ((bool)e.NewValue)
					staticUpdateTimer.Tick += OnUpdateTimerTick;
				else
					staticUpdateTimer.Tick -= OnUpdateTimerTick;
			}
		}

		/// <summary>
		/// Gets or sets the text.
		/// </summary>
		/// <value>The text.</value>
		public string Text {
			get { return (string)GetValue(TextProperty); }
			private set { SetValue(textPropertyKey, value); }
		}

	}

}
