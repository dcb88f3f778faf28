using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

#if CODE_ANALYSIS
using System.Diagnostics.CodeAnalysis;
#endif

namespace QuaneniaSoftware.Windows.Controls.Editors
{
	/// <summary>
	/// Represents an analog clock control.
	/// </summary>
	[TemplatePart(Name = "PART_Root", Type = typeof(FrameworkElement))]
	[TemplatePart(Name = "PART_HourHand", Type = typeof(FrameworkElement))]
	[TemplatePart(Name = "PART_SecondHand", Type = typeof(FrameworkElement))]
	[TemplatePart(Name = "PART_MinuteHand", Type = typeof(FrameworkElement))]
	public class AnalogClock : Control
	{
  /// <summary>Identfies the AreMinuteTicksVisible dependency property.</summary>
  public static readonly DependencyProperty AreMinuteTicksVisibleProperty = DependencyProperty.Register("AreMinuteTicksVisible", typeof(bool), typeof(AnalogClock), new FrameworkPropertyMetadata(true));
		/// <summary>Identifies the IsReadOnly dependency property.</summary>
		public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(AnalogClock), new FrameworkPropertyMetadata(false));

	#if CODE_ANALYSIS
		[SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "SecondHand")]
	#endif
		/// <summary>Identifies the IsSecondHandVisible dependency property.</summary>
		public static readonly DependencyProperty IsSecondHandVisibleProperty = DependencyProperty.Register("IsSecondHandVisible", typeof(bool), typeof(AnalogClock), new FrameworkPropertyMetadata(true));
		/// <summary>Identifies the Time property.</summary>
		public static readonly DependencyProperty TimeProperty = DependencyProperty.Register("Time", typeof(DateTime?), typeof(AnalogClock), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTimeChanged));

	  private const double RadToDegMultiplier = 360.0 / (Math.PI * 2.0);
		private const string PART_Root = "PART_Root";
		private const string PART_HourHand = "PART_HourHand";
		private const string PART_MinuteHand = "PART_MinuteHand";
		private const string PART_SecondHand = "PART_SecondHand";
		private ScaleTransform rootScaleTransform = new ScaleTransform() { CenterX = 0, CenterY = 0 };
		private FrameworkElement root;
		private FrameworkElement hourHand;
		private FrameworkElement minuteHand;
		private FrameworkElement secondHand;
		private bool isDraggingHourHand;
		private bool isDraggingMinuteHand;

		/// <summary>
		/// Initializes a new instance of the AnalogClock class.
		/// </summary>
		public AnalogClock()
		{
			this.DefaultStyleKey = typeof(AnalogClock);
			this.InvalidateHandPositions();
		}

		/// <summary>
		/// Calculates the angle between an origin and a specific point.
		/// </summary>
		/// <param name="position"></param>
		/// <returns></returns>
		private double CalcAngle(Point position)
		{
			double r = Math.Min(this.ActualHeight, this.ActualWidth) / 2;
			double x = position.X - r;
			double y = position.Y - r;

			if (x > 0)
			{
				if (y > 0)
					return Math.Atan(Math.Abs(y / x)) * RadToDegMultiplier + 0;
				else if (y < 0)
					return 360 - Math.Atan(Math.Abs(y / x)) * RadToDegMultiplier;
				else if (y == 0)
					return 0;
				else
					return 0;
			}
			else if (x < 0)
			{
				if (y > 0)
					return 180 - Math.Atan(Math.Abs(y / x)) * RadToDegMultiplier;
				else if (y < 0)
					return Math.Atan(Math.Abs(y / x)) * RadToDegMultiplier + 180;
				else if (y == 0)
					return 180;
				else
					return 0;
			}
			else if (x == 0)
			{
				if (y > 0)
					return 90;
				else if (y < 0)
					return 270;
				else if (y == 0)
					return 0;
				else
					return 0;
			}
			else
				return 0;
		}
		
		/// <summary>
		/// Calculates a scaling factor according to the desired and effective sizes.
		/// </summary>
		/// <param name="size"></param>
		/// <param name="desiredSize"></param>
		/// <returns></returns>
		private static double CalculateScaleFactor(Size size, Size desiredSize)
		{
			double scaleX;

			if (IsAlmostZero(desiredSize.Width))
				scaleX = 0;
			else
				scaleX = size.Width / desiredSize.Width;
			double scaleY;
			if (IsAlmostZero(desiredSize.Height))
				scaleY = 0;
			else
				scaleY = size.Height / desiredSize.Height;

			// Use the cleaner smaller value.
			return Math.Min(scaleX, scaleY);
		}

		/// <summary>
		/// Gets the effective time.
		/// </summary>
		private DateTime EffectiveTime
		{
			get
			{
				if (this.Time.HasValue) return this.Time.Value;

				return DateTime.Today;
			}
		}

		/// <summary>
		/// Indicates if the value is virtually zero.
		/// </summary>
		/// <param name="x"></param>
		/// <returns></returns>
		private static bool IsAlmostZero(double x)
		{
			return (Math.Abs(x) < 2.220446049250313E-15);
		}
		
		#region Event Handlers

		/// <summary>
		/// Occurs when the left mouse button is pressed.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnRootMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (this.IsReadOnly)
				return;
			if (root != null)
			{
				root.CaptureMouse();
				this.Focus();

				double d = Math.Min(this.ActualHeight, this.ActualWidth);
				double rHour = 0;
				if (this.hourHand != null)
				{
					double scale = CalculateScaleFactor(root.RenderSize, root.DesiredSize);
					rHour = hourHand.ActualWidth * scale - 2;
				}
				if (rHour == 0)
					rHour = d / 5;

				double rA = d / 2 - rHour;
				double rB = d / 2 + rHour;
				Point position = e.GetPosition(this);
				if (position.X >= rA && position.X <= rB && position.Y >= rA && position.Y <= rB)
					this.isDraggingHourHand = true;
				else if (position.X >= 0 && position.X <= d && position.Y >= 0 && position.Y <= d)
					this.isDraggingMinuteHand = true;

				e.Handled = true;
			}
		}

		/// <summary>
		/// Occurs when the left mouse button is released.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnRootMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (root != null)
			{
				if (this.isDraggingHourHand)
				{
					this.isDraggingHourHand = false;
					DateTime t = this.EffectiveTime;
					double angle = CalcAngle(e.GetPosition(this));
					int hour = (int)(((angle / 30.0) + 3.5) % 12);
					if (hour == 12 || t.Hour < 12)
						hour = hour;
					else
						hour += 12;
					this.Time = t.AddHours(hour - t.Hour);
					InvalidateHandPositions();
					e.Handled = true;
				}

				else if (this.isDraggingMinuteHand)
				{
					this.isDraggingMinuteHand = false;
					DateTime t = this.EffectiveTime;
					double angle = CalcAngle(e.GetPosition(this));
					int minute = (int)(((angle / 6.0) + 15.5) % 60);
					this.Time = t.AddMinutes(minute - t.Minute);
					InvalidateHandPositions();
					e.Handled = true;
				}

				root.ReleaseMouseCapture();
			}
		}

		/// <summary>
		/// Occurs when the mouse is moving.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnRootMouseMove(object sender, MouseEventArgs e)
		{
			if (this.isDraggingHourHand)
				RotateElement(hourHand, CalcAngle(e.GetPosition(this)));
			else if (this.isDraggingMinuteHand)
				RotateElement(minuteHand, CalcAngle(e.GetPosition(this)));
		}

		/// <summary>
		/// Occurs when the Time property has changed.
		/// </summary>
		/// <param name="d"></param>
		/// <param name="e"></param>
		private static void OnTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AnalogClock clock = d as AnalogClock;
			if (clock != null)
				clock.InvalidateHandPositions();
		}

		#endregion

		#region Static Methods

		/// <summary>
		/// Rotates a specified element according to an angle.
		/// </summary>
		/// <param name="element"></param>
		/// <param name="angle"></param>
		private static void RotateElement(UIElement element, double angle)
		{
			if (element == null)
				return;

			Transform renderTransform = element.RenderTransform;
			if ((renderTransform != null) && renderTransform.IsFrozen)
			{
				renderTransform = renderTransform.Clone();
			}
			RotateTransform transform = renderTransform as RotateTransform;
			if (transform == null)
			{
				TransformGroup transform2 = renderTransform as TransformGroup;
				if (transform2 != null)
				{
					foreach (Transform transform3 in transform2.Children)
					{
						transform = transform3 as RotateTransform;
						if (transform != null)
							break;
					}
				}
			}

			if (transform == null)
				return;
			transform.Angle = angle;

			if ((renderTransform != null) && renderTransform.CanFreeze)
				renderTransform.Freeze();

			element.RenderTransform = renderTransform;
		}
		#endregion

		#region Properties

		/// <summary>Gets/sets whether to display minute ticks.</summary>
		public bool AreMinuteTicksVisible
		{
			get { return (bool)GetValue(AreMinuteTicksVisibleProperty); }
			set { SetValue(AreMinuteTicksVisibleProperty, value); }
		}

		/// <summary>Provides the actual arrange sizing logic for elements that derive from FrameworkElement.</summary>
		/// <returns>The element's desired size.</returns>
		/// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
		protected override Size ArrangeOverride(Size finalSize)
		{
			if (root != null)
			{
				// Calculate scaling factor and apply to scale transform in layout cycle.
				Size actual = root.DesiredSize;
				double scale = CalculateScaleFactor(finalSize, actual);
				rootScaleTransform.ScaleX = scale;
				rootScaleTransform.ScaleY = scale;

				// Based the actual size according to the scaling factor.
				finalSize.Width = actual.Width * scale;
				finalSize.Height = actual.Height * scale;

				root.Arrange(new Rect(0, 0, actual.Width, actual.Height));
			}

			return finalSize;
		}

		/// <summary>Gets/sets whether the analog clock is read only.</summary>
		public bool IsReadOnly
		{
			get { return (bool)GetValue(IsReadOnlyProperty); }
			set { SetValue(IsReadOnlyProperty, value); }
		}

	#if CODE_ANALYSIS
		[SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "SecondHand")]
	#endif
		/// <summary>Gets/sets whether to display the second hand.</summary>
		public bool IsSecondHandVisible
		{
			get { return (bool)GetValue(IsSecondHandVisibleProperty); }
			set { SetValue(IsSecondHandVisibleProperty, value); }
		}

		/// <summary>Provides the behavior for the Measure pass of layout. Classes can override this method to define their own Measure pass behavior.</summary>
		/// <returns>The System.Windows.Size that represents the desired size of the element.</returns>
		/// <param name="availableSize">The available size that is given by the parent.</param>
		protected override Size MeasureOverride(Size availableSize)
		{
			// Find the preferable size at max constraints.
			if (root != null)
			{
				Size constraint = new Size(double.PositiveInfinity, double.PositiveInfinity);
				root.Measure(constraint);

				// Calculate actual size according to scaling factor.
				Size actual = root.DesiredSize;
				double scale = CalculateScaleFactor(availableSize, actual);
				// Unbounded in both directions: keep the preferable size unscaled.
				if (double.IsInfinity(scale))
					scale = 1;
				return new Size(actual.Width * scale, actual.Height * scale);
			}

      return new Size();
		}

		/// <summary>When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate. In simplest terms, this means the method is called just before a UI element displays in an application.</summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

      if (root != null)
      {
        root.MouseLeftButtonDown -= new MouseButtonEventHandler(OnRootMouseLeftButtonDown);
				root.MouseLeftButtonUp -= new MouseButtonEventHandler(OnRootMouseLeftButtonUp);
				root.MouseMove -= new MouseEventHandler(OnRootMouseMove);
			}

			root = this.GetTemplateChild(PART_Root) as FrameworkElement;
			if (root != null)
			{
        root.MouseLeftButtonDown += new MouseButtonEventHandler(OnRootMouseLeftButtonDown);
				root.MouseLeftButtonUp += new MouseButtonEventHandler(OnRootMouseLeftButtonUp);
				root.MouseMove += new MouseEventHandler(OnRootMouseMove);
				root.RenderTransform = rootScaleTransform;
			}

			hourHand = this.GetTemplateChild(PART_HourHand) as FrameworkElement;
			minuteHand = this.GetTemplateChild(PART_MinuteHand) as FrameworkElement;
			secondHand = this.GetTemplateChild(PART_SecondHand) as FrameworkElement;

			this.InvalidateHandPositions();
		}

		/// <summary>Invoked when an unhandled System.Windows.Input.Key.KeyDown attached event reaches an element in its route that is derived from this class. Implement this method to add class handling for this event. Raises the System.Windows.UIElement.KeyDown event.</summary>
		/// <param name="e">Provides data about the event.</param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				if (this.isDraggingHourHand || this.isDraggingMinuteHand)
				{
					this.isDraggingHourHand = false;
					this.isDraggingMinuteHand = false;
					this.InvalidateHandPositions();
					e.Handled = true;
				}
			}

			base.OnKeyDown(e);
		}

		/// <summary>Gets/sets the current time for the analog clock, or null to use the current date.</summary>
		public DateTime? Time
		{
			get { return (DateTime?)GetValue(TimeProperty); }
			set { SetValue(TimeProperty, value); }
		}

		/// <summary>
		/// Invalidates the rotation positions of the hands based on the effective time.
		/// </summary>
		private void InvalidateHandPositions()
		{
			RotateElement(hourHand, -90 + (((double)EffectiveTime.Hour) / 12) * 360 + (((double)EffectiveTime.Minute) / 60) * 30);
			RotateElement(minuteHand, -90 + (((double)EffectiveTime.Minute) / 60) * 360 + (((double)EffectiveTime.Second) / 60) * 6);
			RotateElement(secondHand, -90 + (((double)EffectiveTime.Second) / 60) * 360 + (((double)EffectiveTime.Millisecond) / 1000) * 6);
		}
	#endregion
	}
}
