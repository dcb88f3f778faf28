#define CODE_ANALYSIS
using System;
using System.Windows.Input;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;

namespace QuaneniaSoftware.Windows.Controls.Navigation.Primitives {
	/// <summary>
	/// Represents an interactive control that pans its contents in the horizontal and vertical direction.
	/// </summary>
	[DesignTimeVisible(false)]
	public class PanPad : Control {

		// Private members
		private DispatcherTimer panTimer;

		// Routed events
		/// <summary>
		/// Identifies the <see cref="Pan"/> routed event.
		/// </summary>
		public static readonly RoutedEvent PanEvent = EventManager.RegisterRoutedEvent("Pan", RoutingStrategy.Bubble, typeof(EventHandler<PanEventArgs>), typeof(PanPad));

		/// <summary>
		/// Occurs when the control is panning.
		/// </summary>
		[Description("Occurs when the control is panning.")]
		public event EventHandler<PanEventArgs> Pan {
			add {
				this.AddHandler(PanEvent, value);
			}
			remove {
				this.RemoveHandler(PanEvent, value);
			}
		}

		// Dependency properties
		private static readonly DependencyPropertyKey IsPanningPropertyKey = DependencyProperty.RegisterReadOnly("IsPanning", typeof(bool), typeof(PanPad), new FrameworkPropertyMetadata(false));
		/// <summary>
		/// Identifies the <see cref="Interval"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IntervalProperty = DependencyProperty.Register("Interval", typeof(Duration), typeof(PanPad), new FrameworkPropertyMetadata(new Duration(TimeSpan.FromMilliseconds(50)), new PropertyChangedCallback(OnIntervalChanged)), QuaneniaSoftware.Windows.Data.ValidationHelper.ValidateDurationIsPositiveTimeSpan);
		/// <summary>
		/// Identifies the <see cref="IsPanning"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsPanningProperty = IsPanningPropertyKey.DependencyProperty;
		/// <summary>
		/// Identifies the <see cref="MaxOffset"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MaxOffsetProperty = DependencyProperty.Register("MaxOffset", typeof(double), typeof(PanPad), new FrameworkPropertyMetadata((double)0), QuaneniaSoftware.Windows.Data.ValidationHelper.ValidateDoubleIsPositive);

		/// <summary>
		/// Initializes the static members of the <see cref="PanPad"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static PanPad() {
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PanPad), new FrameworkPropertyMetadata(typeof(PanPad)));
		}

		/// <summary>
		/// Gets the center point of the <see cref="PanPad"/>.
		/// </summary>
		private Point CenterPoint {
			get {
				return new Point(this.ActualWidth / 2, this.ActualHeight / 2);
			}
		}

		/// <summary>
		/// Synchronizes the state of the internal pan timer.
		/// </summary>
		private void EnsurePanTimer() {
			if (panTimer != null) {
				bool isEnabled = panTimer.IsEnabled;
				this.StopPanTimer();
				
				// Recreate
				this.CreatePanTimer();

				if (isEnabled) this.StartPanTimer();
			}
			else 
				this.CreatePanTimer();
		}

		private static void OnIntervalChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
			PanPad panPad = obj as PanPad;
			if (panPad != null) panPad.EnsurePanTimer();
		}

		/// <summary>
		/// Raises the <see cref="Pan"/> event.
		/// </summary>
		/// <param name="point">The absolute mouse point.</param>
		private void OnPan(Point point) {
			// Convert point to offset variation
			Point center = this.CenterPoint;
			point.Offset(-center.X, -center.Y);
			double maxOffset = this.MaxOffset;
			if (maxOffset != 0) {
				point.X = QuaneniaSoftware.Windows.Data.MathHelper.Range(point.X, -maxOffset, maxOffset);
				point.Y = QuaneniaSoftware.Windows.Data.MathHelper.Range(point.Y, -maxOffset, maxOffset);
			}

			// Raise the pan event
			PanEventArgs e = new PanEventArgs(point.X, point.Y, PanEvent, this);
			OnPan(e);
		}

		private void OnPanTimerTick(object sender, EventArgs e) {
			if (!this.IsPanning) return;
			if (this.IsMouseCaptured) {
				this.OnPan(Mouse.GetPosition(this));
			}
			else {
				this.StopPanning();
			}
		}

		/// <summary>
		/// Starts the panning.
		/// </summary>
		private void StartPanning() {
			this.IsPanning = true;
			this.CaptureMouse();
			this.StartPanTimer();
		}

		/// <summary>
		/// Creates the panning timer.
		/// </summary>
		private void CreatePanTimer() {
			// Create the timer
			panTimer = new DispatcherTimer(DispatcherPriority.Normal, this.Dispatcher);
			panTimer.Interval = Interval.TimeSpan;
			panTimer.Tick += new EventHandler(OnPanTimerTick);
		}

		/// <summary>
		/// Starts the panning timer.
		/// </summary>
		private void StartPanTimer() {
			if (panTimer == null) this.EnsurePanTimer();
			if (!panTimer.IsEnabled) panTimer.Start();
		}

		/// <summary>
		/// Stops the panning.
		/// </summary>
		private void StopPanning() {
			this.StopPanTimer();
			if (this.IsMouseCaptured) this.ReleaseMouseCapture();
			this.IsPanning = false;
		}

		/// <summary>
		/// Stops the panning timer.
		/// </summary>
		private void StopPanTimer() {
			if (panTimer == null) return;
			if (panTimer.IsEnabled) panTimer.Stop();
		}

		/// <summary>
		/// Gets or sets the timespan period between pan events when panning.
		/// </summary>
		public Duration Interval {
			get {
				return (Duration)GetValue(IntervalProperty);
			}
			set {
				SetValue(PanPad.IntervalProperty, value);
			}
		}

		/// <summary>
		/// Gets a value indicating if the <see cref="PanPad"/> is panning.
		/// </summary>
		public bool IsPanning {
			get {
				return (bool)GetValue(IsPanningProperty);
			}
			private set {
				SetValue(IsPanningPropertyKey, value);
			}
		}

		/// <summary>
		/// Gets or sets the maximum offset.
		/// </summary>
		/// <value>A value greater than or equal to 0.0.</value>
		public double MaxOffset {
			get {
				return (double)GetValue(MaxOffsetProperty);
			}
			set {
				SetValue(MaxOffsetProperty, value);
			}
		}

		/// <summary>
		/// Invoked when an unhandled Mouse.MouseDown attached event reaches an element in its route that is derived from this class. Implement this method to add class handling for this event.
		/// </summary>
		/// <param name="e">The <see cref="MouseButtonEventArgs"/> that contains the event data. The event data reports that the left mouse button was pressed.</param>
		protected override void OnMouseDown(MouseButtonEventArgs e) {
			base.OnMouseDown(e);
			if (MouseButtonState.Pressed != e.LeftButton) return;
			this.StartPanning();
			e.Handled = true;
		}

		/// <summary>
		/// Invoked when an unhandled Mouse.MouseUp attached event reaches an element in its route that is derived from this class. Implement this method to add class handling for this event.
		/// </summary>
		/// <param name="e">The <see cref="MouseButtonEventArgs"/> that contains the event data. The event data reports that the left mouse button was released.</param>
		protected override void OnMouseUp(MouseButtonEventArgs e) {
			base.OnMouseUp(e);
			if (!this.IsPanning) return;
			this.StopPanning();
			e.Handled = true;
		}

		/// <summary>
		/// Raises the <see cref="Pan"/> event.
		/// </summary>
		/// <param name="e">A <see cref="PanEventArgs"/> that contains the event data.</param>
		protected virtual void OnPan(PanEventArgs e) => this.RaiseEvent(e);

	}

}
