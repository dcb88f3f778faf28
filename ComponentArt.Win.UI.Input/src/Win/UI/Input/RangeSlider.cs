/*
 * Lets the user pick a start and end value on a pluggable ISliderAxis by dragging either end thumb
 * or the band between them, or by turning the mouse wheel. Positions are held as pixels along the
 * axis: `_leftValue` and `_rightValue` hold where the thumbs sit, and `_selectionStart` and
 * `_selectionEnd` hold the committed selection. The axis converts between pixels and axis values.
 * OnApplyTemplate picks the H_ or V_ template parts and wraps each in OrientExpress. It hooks
 * either Thumb drag events or raw mouse events, and both routes feed the same
 * start/dragging/completed methods. Those methods clamp the position, call moveThumb to resize the
 * two curtains, and raise SelectionChanging and SelectionChanged. Most work returns early until
 * Axis_AxisChanged or the first axis-container resize has set `_axisInitialized` and
 * `_loadingComplete`.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using ComponentArt.Win.UI.Utils;
using Visual = ComponentArt.Win.UI.Utils.Visual;


namespace ComponentArt.Win.UI.Input
{
    /// <summary>
    /// Implements IDisposable only to detach from the axis and dispose it. Selection values are
    /// untyped objects whose meaning is set by the current Axis.
    /// </summary>
    public class RangeSlider : global::System.Windows.Controls.Control, IControl, IDisposable
    {
        #region locals
        /// <summary>
        /// Limit for a single end thumb during a drag, in axis pixels. It is set at drag start to
        /// the tick one step inside the opposite end, so the dragged thumb cannot reach or cross
        /// it. NaN means there is no such tick, and isValidPosition then turns the limit off.
        /// </summary>
        double minPositionForSingleSliderMove = double.NaN;
        /// <summary>
        /// Running pointer position along the axis, in AxisControl coordinates. Each drag delta is
        /// added to it, so it follows the pointer without re-reading absolute coordinates.
        /// </summary>
        double prevMouseDragPosition = 0;
        /// <summary>
        /// Last pointer position in root coordinates. It is passed to the tooltip event and used to
        /// compute deltas for the raw-mouse handlers.
        /// </summary>
        Point absoluteMouseDraggingPosition;
        bool scrubberMouseDown = false;
        /// <summary>
        /// Where the pointer grabbed the thumb, relative to its selection point. It is subtracted
        /// from the running pointer position so the selection point, not the pointer, follows the
        /// drag.
        /// </summary>
        double thumbMousePos = 0.0;
        double prevMousePos = 0.0;
        /// <summary>
        /// Number of tick steps the band covered when a centre drag began. CentreDragging refuses
        /// positions that would change this width.
        /// </summary>
        int startingSelectedTickMarkCount = 0;

        /// <summary>
        /// Set once, by the first axis-container SizeChanged or the first AxisChanged. Until then
        /// moveThumb, animateThumb and the OnSelection*Changed methods do nothing.
        /// </summary>
        bool _loadingComplete = false;
        /// <summary>
        /// Cached pixel of Minimum; -1 marks it as not computed. The `_minimumPosition` getter
        /// recomputes it whenever the stored value is negative.
        /// </summary>
        double __priv_cached_minimum = -1;
        /// <summary>
        /// Full snap-animation length in milliseconds, scaled down by AnimationTimeForConstantSpeed
        /// for short moves.
        /// </summary>
        int AnimationLength = 200;
        double __priv_cached_maximum = -1;

        internal OrientExpress AxisContainer;
        internal Storyboard ResizingAnimation;
        internal Storyboard TooltipFadeOutAnimation;
        internal OrientExpress Thumb;
        internal OrientExpress MainGrid;
        internal OrientExpress LeftCurtain, RightCurtain;
        internal OrientExpress LeftSlider, RightSlider, CentreSlider;
        internal OrientExpress LeftSelectionPoint, RightSelectionPoint;
        internal SplineDoubleKeyFrame LeftEndFrame, RightEndFrame, LeftStartFrame, RightStartFrame;
		
		/// <summary>
		/// Cached Minimum axis value; null marks it as not computed. resetCachedAxisData clears it
		/// together with the pixel caches.
		/// </summary>
		object __priv_cached_minimumValue = null;
		
		object __priv_cached_maximumValue = null;

        /// <summary>
        /// Left thumb pixel at the start of a drag. CentreDragCompleted uses it to rebuild the old
        /// start and end values for its event.
        /// </summary>
        internal double startingValue;
        /// <summary>
        /// Current thumb pixels. During a drag they may sit between ticks, while `_selectionStart`
        /// and `_selectionEnd` keep the committed values.
        /// </summary>
        internal double _leftValue;
        internal double _rightValue;
        /// <summary>
        /// Popup that shows the value being dragged. It is taken from the template part
        /// ToolTipPopup, or created on first use in displayTooltip.
        /// </summary>
        CommonPopup _tooltip;
        bool AnimateSnaps;
        /// <summary>
        /// Band length captured at the start of a centre drag, so the band keeps its size while it
        /// is dragged.
        /// </summary>
        double draggedThumbSize;
        #endregion

        public RangeSlider()
        {
            // Tells the framework to look up the default style keyed by this type, which supplies
            // the H_ and V_ template parts.
            this.DefaultStyleKey = typeof(RangeSlider);
            BaseRangeSlider();
        }

        #region Thumb style
        public Style StartThumbStyle
        {
            get { return (Style)this.GetValue(StartThumbStyleProperty); }
            set { this.SetValue(StartThumbStyleProperty, value); }
        }

		public static readonly DependencyProperty StartThumbStyleProperty =
            DependencyProperty.Register("StartThumbStyle", typeof(Style), typeof(RangeSlider), new PropertyMetadata(null, OnStartThumbStylePropertyChanged));

        /// <summary>
        /// Change callback for StartThumbStyle: it applies the style to the live thumb, then raises
        /// the property notification.
        /// </summary>
        private static void OnStartThumbStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RangeSlider r = d as RangeSlider;
            if (r != null)
            {
                r.OnStartThumbStyleChanged();
                r.OnPropertyChanged("StartThumbStyle");
            }

        }

        /// <summary>
        /// Only a Thumb template part can take the style; an older non-Thumb part throws
        /// MissingTemplateException. OnApplyTemplate calls this again, so a style set before the
        /// template exists is applied once the thumb is created.
        /// </summary>
        private void OnStartThumbStyleChanged()
        {
            if (LeftSlider != null && StartThumbStyle != null)
            {
                if (LeftSlider.HostControl is Thumb)
                    LeftSlider.HostControl.Style = StartThumbStyle;
                else throw new MissingTemplateException("RangeSlider.StartThumbStyle property requires a newer version of the RangeSlider control template. Please update your custom template.", true);
            }
        }

        public Style EndThumbStyle
        {
            get { return (Style)this.GetValue(EndThumbStyleProperty); }
            set { this.SetValue(EndThumbStyleProperty, value); }
        }

		public static readonly DependencyProperty EndThumbStyleProperty =
            DependencyProperty.Register("EndThumbStyle", typeof(Style), typeof(RangeSlider), new PropertyMetadata(null, OnEndThumbStylePropertyChanged));

        private static void OnEndThumbStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RangeSlider r = d as RangeSlider;
            if (r != null)
            {
                r.OnEndThumbStyleChanged();
                r.OnPropertyChanged("EndThumbStyle");
            }

        }

        /// <summary>
        /// Mirror of OnStartThumbStyleChanged for the end thumb and EndThumbStyle.
        /// </summary>
        private void OnEndThumbStyleChanged()
        {
            if (RightSlider != null && EndThumbStyle != null)
            {
                if (RightSlider.HostControl is Thumb)
                    RightSlider.HostControl.Style = EndThumbStyle;
                else throw new MissingTemplateException("RangeSlider.EndThumbStyle property requires a newer version of the RangeSlider control template. Please update your custom template.", true);
            }
        }
		#endregion


        #region control handlers
        /// <summary>
        /// Prepares a drag of the start thumb: it records the starting pixel, the pointer position
        /// along the axis, and the grab offset inside the thumb. It then shows the tooltip at the
        /// thumb centre.
        /// </summary>
        void LeftDragStarted(Point mousePosition)
        {
            if (!_axisInitialized) return;
            startingValue = _leftValue;
            prevMouseDragPosition = orientationPoint(Visual.PointRelativeTo(mousePosition, AxisControl.HostControl));

            // Example: with ticks at pixels 0, 50, 100, 150 and the selection end at 150, the
            // limit is 100, so the start can be dragged no further than 100.
            minPositionForSingleSliderMove = GetNextTickMarkFrom(_selectionEnd, SliderTickMarkTraversalDirection.Decreasing, 1);


            thumbMousePos = orientationPoint(Visual.PointRelativeTo(mousePosition, LeftSelectionPoint.HostControl));
            if (ShowTooltip)
            {
                Point slidelocation = Visual.PositionRelativeTo(LeftSlider.HostControl, null);
                if (Orientation == Orientation.Horizontal)
                {
                    slidelocation.X += LeftSlider.ActualSize / 2;
                }
                else
                {
                    slidelocation.Y += LeftSlider.ActualSize / 2;
                }
                // The tooltip is anchored to the midpoint of the thumb along the axis, which is
                // the thumb origin plus half its length.
                displayTooltip(String.Format("{0}", SelectionStart), slidelocation, mousePosition, RangeSliderDragPoint.SelectionStart);
            }
        }

        /// <summary>
        /// Moves the start thumb by one drag delta, then reports any change of axis value. Example:
        /// a pointer position of 100 plus a delta of 5, minus a grab offset of 3, gives 102, which
        /// is then clamped to the range from `_minimumPosition` to the limit.
        /// </summary>
        void LeftDragging(double delta, Point absoluteMousePosition)
        {

            if (!_axisInitialized) return;

            // Axis value before the move. Comparing it with the value after moveThumb ensures
            // events fire only when the value changes, not on sub-pixel motion.
            object oldValue = Axis.GetAxisValue(_leftValue);

            prevMouseDragPosition += delta;
            double leftThumbLocation = prevMouseDragPosition - thumbMousePos;

            if (leftThumbLocation < _minimumPosition)
                leftThumbLocation = _minimumPosition;

            if (isValidPosition(minPositionForSingleSliderMove) && leftThumbLocation > minPositionForSingleSliderMove)
                leftThumbLocation = minPositionForSingleSliderMove;


            // moveThumb may snap the position, or refuse it when the band would be narrower than
            // one tick step or the thumb sizes, so `_leftValue` is re-read afterwards.
            moveThumb(leftThumbLocation, _selectionEnd);

            object newValue = Axis.GetAxisValue(_leftValue);
            if (compareAxisValues(oldValue, newValue) != 0)
            {
                // The end does not move in this drag, so both end arguments carry SelectionEnd.
                // SelectionChanged is raised during the drag only when
                // IsSelectionChangedWhileDragging is true.
                FireSelectionChangingEvent(new RangeSliderSelectionChangedEventArgs(oldValue, newValue, this.SelectionEnd, this.SelectionEnd));
                if (this.IsSelectionChangedWhileDragging) FireSelectionChangedEvent(new RangeSliderSelectionChangedEventArgs(oldValue, newValue, this.SelectionEnd, this.SelectionEnd));
            }

            if (ShowTooltip)
            {
                Point slidelocation = Visual.PositionRelativeTo(LeftSlider.HostControl, null);

                if (Orientation == Orientation.Horizontal)
                {
                    slidelocation.X += LeftSlider.ActualSize / 2;
                }
                else
                {
                    slidelocation.Y += LeftSlider.ActualSize / 2;
                }

                displayTooltip(String.Format("{0}", newValue), slidelocation, absoluteMousePosition, RangeSliderDragPoint.SelectionStart);
            }
        }


        /// <summary>
        /// Ends a start-thumb drag. If the thumb rests off a tick, it is moved or animated onto the
        /// position GetNearestTickMark returns.
        /// </summary>
        void LeftDragCompleted()
        {


            double nearestPoint = GetNearestTickMark(_leftValue);
            if (nearestPoint != _leftValue)
            {
                if (AnimateSnaps)
                    animateThumb(nearestPoint, _selectionEnd, true);

                else moveThumb(nearestPoint, this._selectionEnd);
            }


            // In deferred mode the selection has not been committed yet. Assigning
            // `_selectionStart` writes SelectionStart through its setter, and a single
            // SelectionChanged then reports the whole drag.
            if (!IsSelectionChangedWhileDragging)
            {
                object oldValue = this.SelectionStart;
                _selectionStart = _leftValue;
                FireSelectionChangedEvent(new RangeSliderSelectionChangedEventArgs(oldValue, this.SelectionStart, this.SelectionEnd, this.SelectionEnd));
            }

            // The tooltip closes after a delay; see hideTooltip.
            hideTooltip();
        }

        /// <summary>
        /// Mirror of LeftDragStarted for the end thumb. Its limit is the tick one step above the
        /// selection start, so the end always stays at least one tick past it.
        /// </summary>
        void RightDragStarted(Point mousePosition)
        {
            if (!_axisInitialized) return;
            startingValue = _rightValue;
            prevMouseDragPosition = orientationPoint(Visual.PointRelativeTo(mousePosition, AxisControl.HostControl));

            minPositionForSingleSliderMove = GetNextTickMarkFrom(_selectionStart, SliderTickMarkTraversalDirection.Increasing, 1);

            thumbMousePos = orientationPoint(Visual.PointRelativeTo(mousePosition, RightSelectionPoint.HostControl));
            if (ShowTooltip)
            {
                Point slidelocation = Visual.PositionRelativeTo(RightSlider.HostControl, null);

                if (Orientation == Orientation.Horizontal)
                {
                    slidelocation.X += RightSlider.ActualSize / 2;
                }
                else
                {
                    slidelocation.Y += RightSlider.ActualSize / 2;
                }

                displayTooltip(string.Format("{0}", SelectionEnd), slidelocation, mousePosition, RangeSliderDragPoint.SelectionEnd);
            }

        }

        /// <summary>
        /// Mirror of LeftDragging. Here the position is clamped above by `_maximumPosition` and
        /// below by the limit set in RightDragStarted.
        /// </summary>
        void RightDragging(double delta, Point absoluteMousePosition)
        {

            object oldValue = Axis.GetAxisValue(_rightValue);

            prevMouseDragPosition += delta;
            double rightSliderLocation = prevMouseDragPosition - thumbMousePos;

            if (rightSliderLocation > _maximumPosition)
                rightSliderLocation = _maximumPosition;

            if (isValidPosition(minPositionForSingleSliderMove) && rightSliderLocation < minPositionForSingleSliderMove)
                rightSliderLocation = minPositionForSingleSliderMove;


            moveThumb(_selectionStart, rightSliderLocation);

            object newValue = Axis.GetAxisValue(_rightValue);
            if (compareAxisValues(oldValue, newValue) != 0)
            {
                // The start does not move, so both start arguments carry SelectionStart.
                FireSelectionChangingEvent(new RangeSliderSelectionChangedEventArgs(this.SelectionStart, this.SelectionStart, oldValue, newValue));
                if (this.IsSelectionChangedWhileDragging) FireSelectionChangedEvent(new RangeSliderSelectionChangedEventArgs(this.SelectionStart, this.SelectionStart, oldValue, newValue));
            }

            if (ShowTooltip)
            {

                Point slidelocation = Visual.PositionRelativeTo(RightSlider.HostControl, null);

                if (Orientation == Orientation.Horizontal)
                {
                    slidelocation.X += RightSlider.ActualSize / 2;
                }
                else
                {
                    slidelocation.Y += RightSlider.ActualSize / 2;
                }

                displayTooltip(String.Format("{0}", newValue), slidelocation, absoluteMousePosition, RangeSliderDragPoint.SelectionEnd);
            }
        }

        /// <summary>
        /// Mirror of LeftDragCompleted: it snaps the end thumb, commits `_selectionEnd` in deferred
        /// mode, and schedules the tooltip to close.
        /// </summary>
        void RightDragCompleted()
        {

            double nearestPoint = GetNearestTickMark(_rightValue);
            if (nearestPoint != _rightValue)
            {
                if (AnimateSnaps) animateThumb(_selectionStart, nearestPoint, true);

                else moveThumb(this._selectionStart, nearestPoint);
            }

            if (!IsSelectionChangedWhileDragging)
            {
                object oldValue = this.SelectionEnd;
                _selectionEnd = _rightValue;
                FireSelectionChangedEvent(new RangeSliderSelectionChangedEventArgs(this.SelectionStart, this.SelectionStart, oldValue, this.SelectionEnd));
            }

            hideTooltip();
        }


        /// <summary>
        /// Prepares a drag of the whole band. It captures the band length, the grab offset and the
        /// tick-step width, so CentreDragging can move the band without resizing it.
        /// </summary>
        void CentreDragStarted(Point mousePosition)
        {
            if (!_axisInitialized) return;
            draggedThumbSize = Thumb.ActualSize;
            thumbMousePos = orientationPoint(Visual.PointRelativeTo(mousePosition, LeftSelectionPoint.HostControl));
            prevMouseDragPosition = orientationPoint(Visual.PointRelativeTo(mousePosition, AxisControl.HostControl));
            startingValue = _leftValue;
            // Example: with the start on tick 2 and the end on tick 5, SelectedTickMarksCount
            // counts ticks 2, 3 and 4 (each strictly below the end), which gives 3.
            startingSelectedTickMarkCount = SelectedTickMarksCount(_leftValue, _rightValue);
            prevMousePos = orientationPoint(Visual.PointRelativeTo(mousePosition, AxisControl.HostControl));

            if (ShowTooltip)
            {
                Point c = Visual.PositionRelativeTo(Thumb.HostControl, null);

                if (Orientation == Orientation.Horizontal)
                {
                    c.X += Thumb.ActualSize / 2;
                }
                else
                {
                    c.Y += Thumb.ActualSize / 2;
                }

                displayTooltip(String.Format("{0} – {1}", SelectionStart, SelectionEnd), c, mousePosition, RangeSliderDragPoint.WholeSlider);
            }


        }

        /// <summary>
        /// Moves the band by one drag delta. In fast mode it moves freely. Otherwise it either
        /// lands the start on a tick, or moves it in proportion between ticks, so the band still
        /// spans the same number of tick steps.
        /// </summary>
        void CentreDragging(double delta, Point absoluteMousePosition)
        {

            prevMouseDragPosition += delta;
            double left = prevMouseDragPosition - thumbMousePos;
            if (left < _minimumPosition) left = _minimumPosition;
            // The selected extent is the band length minus the parts of the thumb outside the
            // selection points. Example: left 50, band 40, paddings 5 and 5 give right 80. With a
            // maximum of 75, the overshoot of 5 shifts the band to run from 45 to 75.
            double right = left + draggedThumbSize - leftSelectionPadding - rightSelectionPadding;
            if (right > _maximumPosition)
            {
                left -= right - _maximumPosition;
                right = _maximumPosition;
            }

            // Fast mode (see needForSpeed) skips every tick lookup and moves the band straight to
            // the pointer.
            if (needForSpeed)
            {
                moveThumb(left, right);
                return;
            }

            double newLeftThumb = GetNearestTickMark(left);
            // When the start lies within SnapThreshold of its tick, the end is placed exactly
            // startingSelectedTickMarkCount ticks later. If that runs past the last tick, the band
            // is anchored to the maximum and the start is counted back from there.
            if (IsWithinSnapThreshold(left, newLeftThumb))
            {
                right = GetNextTickMarkFrom(newLeftThumb, SliderTickMarkTraversalDirection.Increasing, startingSelectedTickMarkCount);

                if (!isValidPosition(right))
                {
                    right = _maximumPosition;
                    newLeftThumb = GetNextTickMarkFrom(right, SliderTickMarkTraversalDirection.Decreasing, startingSelectedTickMarkCount);
                }

                // Ticks can be unevenly spaced, so if the recomputed band covers a different
                // number of steps this delta is dropped and the band stays where it was.
                if (SelectedTickMarksCount(newLeftThumb, right) != startingSelectedTickMarkCount)
                    return;
            }
            else
            {
                // Otherwise the start is between ticks: i is the tick below the GetNearestTickMark
                // result. At the very first tick, where no lower tick exists, `_minimumPosition`
                // serves as i.
                double i = GetNextTickMarkFrom(newLeftThumb, SliderTickMarkTraversalDirection.Decreasing, 1);
                if (!isValidPosition(i)
                    && comparePixels(newLeftThumb, _minimumPosition) == 0)
                {
                    i = _minimumPosition;
                    newLeftThumb = GetNextTickMarkFrom(i, SliderTickMarkTraversalDirection.Increasing, startingSelectedTickMarkCount);
                }

                // Each lookup yields NaN past the end of the axis; any NaN drops this delta and
                // leaves the band unmoved.
                if (!isValidPosition(i)) return;

                right = GetNextTickMarkFrom(i, SliderTickMarkTraversalDirection.Increasing, startingSelectedTickMarkCount);
                if (!isValidPosition(right)) return;

                double leftNext = NextTickMark(i);
                if (!isValidPosition(leftNext)) return;

                double rightNext = NextTickMark(right);
                if (!isValidPosition(rightNext)) return;

                // Both the current and the next tick pairs must span the starting width; otherwise
                // interpolating between them would change the band width.
                if (SelectedTickMarksCount(leftNext, rightNext) != startingSelectedTickMarkCount)
                    return;

                double k = (left - i) / (leftNext - i); //how close the left value gets to its next tick mark, expressed as a percentage
                // Example: i = 40, leftNext = 60 and left = 45 give k = 0.25. With right = 100 and
                // rightNext = 140, the end becomes 100 + 40 × 0.25 = 110, so on uneven spacing the
                // end moves proportionally with the start.
                right = right + (rightNext - right) * k;

                if (right > _maximumPosition)
                {
                    left -= right - _maximumPosition;
                    right = _maximumPosition;
                }

            }

            // Old values are read before moveThumb. Events fire only when the start value changes,
            // since the end moves with it.
            object oldLeft = Axis.GetAxisValue(_leftValue);

            object oldValue = this.SelectionEnd;
            moveThumb(left, right);
            object newLeft = Axis.GetAxisValue(_leftValue);
            object newRight = Axis.GetAxisValue(_rightValue);
            if (compareAxisValues(oldLeft, newLeft) != 0)
            {
                FireSelectionChangingEvent(new RangeSliderSelectionChangedEventArgs(oldLeft, newLeft, oldValue, newRight));
                if (this.IsSelectionChangedWhileDragging)
                    FireSelectionChangedEvent(new RangeSliderSelectionChangedEventArgs(oldLeft, this.SelectionStart, oldValue, this.SelectionEnd));
            }

            if (ShowTooltip)
            {

                Point c = Visual.PositionRelativeTo(Thumb.HostControl, null);

                if (Orientation == Orientation.Horizontal)
                {
                    c.X += Thumb.ActualSize / 2;
                }
                else
                {
                    c.Y += Thumb.ActualSize / 2;
                }

                // The band tooltip shows both values, separated by an en dash.
                displayTooltip(String.Format("{0} – {1}", newLeft, newRight), c, absoluteMousePosition, RangeSliderDragPoint.WholeSlider);
            }



        }


        /// <summary>
        /// Ends a band drag by snapping both ends. If the start snapped down while the end snapped
        /// up, the band grew, so the end steps back one tick. If the start snapped up while the end
        /// snapped down, the band shrank, so the end steps forward one. This keeps the band width.
        /// </summary>
        void CentreDragCompleted()
        {

            double newLeftThumb = GetNearestTickMark(_leftValue);
            double newRightThumb = GetNearestTickMark(_rightValue);


            if (newLeftThumb != _leftValue)
            {
                if (newLeftThumb < _leftValue && newRightThumb > _rightValue)
                    newRightThumb = GetNextTickMarkFrom(newRightThumb, SliderTickMarkTraversalDirection.Decreasing, 1);

                else if (newLeftThumb > _leftValue && newRightThumb < _rightValue)
                    newRightThumb = GetNextTickMarkFrom(newRightThumb, SliderTickMarkTraversalDirection.Increasing, 1);

                moveThumb(newLeftThumb, newRightThumb);
            }

            if (!IsSelectionChangedWhileDragging)
            {
                _selectionStart = _leftValue;
                _selectionEnd = _rightValue;

                // SelectionChanged is raised only when the start moved by at least one rounded
                // pixel. The old end is rebuilt as the current width laid from startingValue.
                // Example: startingValue 100, left 140 and right 200 give an old end at pixel 160.
                if (SelectionChanged != null && comparePixels(startingValue, _leftValue) != 0)
                    SelectionChanged(this, new RangeSliderSelectionChangedEventArgs(Axis.GetAxisValue(startingValue), SelectionStart, Axis.GetAxisValue(_rightValue - _leftValue + startingValue), SelectionEnd));
            }

            hideTooltip();
        }



        void LeftSlider_DragStarted(object sender, DragStartedEventArgs e)
        {
            // For Thumb parts, the drag-start offsets become the starting point that each
            // DragDelta adds to.
            absoluteMouseDraggingPosition = new Point(e.HorizontalOffset, e.VerticalOffset);

            // A disabled thumb still raises drag events, but no drag state is set up for it.
            if ((LeftSlider.HostControl as Thumb).IsEnabled) LeftDragStarted(absoluteMouseDraggingPosition);

        }

        void LeftSlider_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Only the change along the slider's orientation moves the thumb. The absolute point
            // tracks both axes for the tooltip event.
            double delta = Orientation == Orientation.Horizontal ? e.HorizontalChange : e.VerticalChange;
            absoluteMouseDraggingPosition = new Point(absoluteMouseDraggingPosition.X + e.HorizontalChange, absoluteMouseDraggingPosition.Y + e.VerticalChange);
            LeftDragging(delta, absoluteMouseDraggingPosition);


        }

        void LeftSlider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            LeftDragCompleted();
        }


        void RightSlider_DragStarted(object sender, DragStartedEventArgs e)
        {
            absoluteMouseDraggingPosition = new Point(e.HorizontalOffset, e.VerticalOffset);

            if ((RightSlider.HostControl as Thumb).IsEnabled) RightDragStarted(absoluteMouseDraggingPosition);

        }

        void RightSlider_DragDelta(object sender, DragDeltaEventArgs e)
        {

            double delta = Orientation == Orientation.Horizontal ? e.HorizontalChange : e.VerticalChange;
            absoluteMouseDraggingPosition = new Point(absoluteMouseDraggingPosition.X + e.HorizontalChange, absoluteMouseDraggingPosition.Y + e.VerticalChange);
            RightDragging(delta, absoluteMouseDraggingPosition);
        }

        void RightSlider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            RightDragCompleted();
        }

        void CentreSlider_DragStarted(object sender, DragStartedEventArgs e)
        {
            absoluteMouseDraggingPosition = new Point(e.HorizontalOffset, e.VerticalOffset);

            CentreDragStarted(absoluteMouseDraggingPosition);

        }

        void CentreSlider_DragDelta(object sender, DragDeltaEventArgs e)
        {
            double delta = Orientation == Orientation.Horizontal ? e.HorizontalChange : e.VerticalChange;
            absoluteMouseDraggingPosition = new Point(absoluteMouseDraggingPosition.X + e.HorizontalChange, absoluteMouseDraggingPosition.Y + e.VerticalChange);
            CentreDragging(delta, absoluteMouseDraggingPosition);

        }

        void CentreSlider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            CentreDragCompleted();

        }
        #endregion

        #region non-template related event handlers
        /// <summary>
        /// Raw-mouse fallback for templates whose slider parts are not Thumbs. The flag marks that
        /// a press began on this part, so stray moves are ignored.
        /// </summary>
        bool LeftSliderMouseDown = false;
        void oldstyleLeftSlider_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!_axisInitialized) return;
            e.Handled = true;
            LeftSliderMouseDown = true;
            // Capturing the mouse keeps move and button-up events coming to this element even when
            // the pointer leaves it during the drag.
            LeftSlider.HostControl.CaptureMouse();
            absoluteMouseDraggingPosition = e.GetPosition(null);
            LeftDragStarted(absoluteMouseDraggingPosition);
        }

        void oldstyleLeftSlider_MouseMove(object sender, MouseEventArgs e)
        {
            if (LeftSliderMouseDown)
            {
                // The delta along the axis is measured from the last recorded root-space position;
                // that position is then replaced, so deltas do not build up.
                double delta = orientationPoint(Visual.PointRelativeTo(e.GetPosition(null), absoluteMouseDraggingPosition));
                absoluteMouseDraggingPosition = e.GetPosition(null);
                LeftDragging(delta, absoluteMouseDraggingPosition);
            }
        }

        void oldstyleLeftSlider_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            LeftSliderMouseDown = false;
            // Capture is released before completing, so the pointer is freed even if completion
            // throws.
            LeftSlider.HostControl.ReleaseMouseCapture();
            e.Handled = true;
            LeftDragCompleted();
        }

        bool RightSliderMouseDown = false;

        void oldstyleRightSlider_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!_axisInitialized) return;
            RightSliderMouseDown = true;
            RightSlider.HostControl.CaptureMouse();
            e.Handled = true;
            absoluteMouseDraggingPosition = e.GetPosition(null);
            RightDragStarted(absoluteMouseDraggingPosition);
        }

        void oldstyleRightSlider_MouseMove(object sender, MouseEventArgs e)
        {
            if (RightSliderMouseDown)
            {
                double delta = orientationPoint(Visual.PointRelativeTo(e.GetPosition(null), absoluteMouseDraggingPosition));
                absoluteMouseDraggingPosition = e.GetPosition(null);
                RightDragging(delta, absoluteMouseDraggingPosition);
            }
        }

        void oldstyleRightSlider_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            RightSliderMouseDown = false;
            RightSlider.HostControl.ReleaseMouseCapture();
            e.Handled = true;
            RightDragCompleted();
        }

        /// <summary>
        /// Raw-mouse fallback for the band; it uses scrubberMouseDown as its pressed flag.
        /// </summary>
        internal void oldstyleCentreSlider_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!_axisInitialized) return;
            scrubberMouseDown = true;
            CentreSlider.HostControl.CaptureMouse();
            e.Handled = true;
            absoluteMouseDraggingPosition = e.GetPosition(null);
            CentreDragStarted(absoluteMouseDraggingPosition);

        }

        internal void oldstyleCentreSlider_MouseMove(object sender, MouseEventArgs e)
        {
            if (scrubberMouseDown)
            {
                double delta = orientationPoint(Visual.PointRelativeTo(e.GetPosition(null), absoluteMouseDraggingPosition));
                absoluteMouseDraggingPosition = e.GetPosition(null);
                CentreDragging(delta, absoluteMouseDraggingPosition);
            }
        }

        internal void oldstyleCentreSlider_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            scrubberMouseDown = false;
            CentreSlider.HostControl.ReleaseMouseCapture();
            e.Handled = true;
            CentreDragCompleted();

        }

        #endregion



        /// <summary>
        /// On the first resize of the axis container, the control counts as loaded. Thumb pixels
        /// come from the committed selection when SelectionStart or SelectionEnd has been set, and
        /// otherwise from the full axis range.
        /// </summary>
        private void Image_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!_loadingComplete)
            {
                _loadingComplete = true;

                if (_axisInitialized)
                {
                    if (localValueForSelectionStart) _leftValue = _selectionStart;
                    else _leftValue = _minimumPosition;

                    if (localValueForSelectionEnd) _rightValue = _selectionEnd;
                    else _rightValue = _maximumPosition;
                }
            }
        }
        #region Outstanding Properties
        # region BaseSlider
        void BaseRangeSlider()
        {
        }


        /// <summary>
        /// Pixel of the axis Minimum, computed lazily and cached. Without an axis it returns 0
        /// without caching. A negative result is never kept, because negative marks the cache as
        /// empty.
        /// </summary>
        internal double _minimumPosition
        {
            get
            {
                if (__priv_cached_minimum < 0)
                {
                    if (Axis != null) __priv_cached_minimum = Axis.GetPositionForAxisValue(Minimum, SliderAxisValueRangeEdges.Equal);
                    else return 0;
                    return __priv_cached_minimum;
                }
                else
                    return __priv_cached_minimum;
            }
        }

        /// <summary>
        /// Pixel of the axis Maximum, cached the same way as `_minimumPosition`.
        /// </summary>
        internal double _maximumPosition
        {
            get
            {
                if (__priv_cached_maximum < 0)
                {
                    if (Axis != null) __priv_cached_maximum = Axis.GetPositionForAxisValue(Maximum, SliderAxisValueRangeEdges.Equal);
                    else return 0;
                    return __priv_cached_maximum;
                }
                else
                    return __priv_cached_maximum;
            }

        }


        /// <summary>
        /// Clears all four caches; called whenever the axis is replaced or reports a change, so
        /// stale bounds are never used.
        /// </summary>
        void resetCachedAxisData()
        {
            __priv_cached_minimum = -1;
            __priv_cached_maximum = -1;
            __priv_cached_minimumValue = null;
            __priv_cached_maximumValue = null;
        }

        /// <summary>
        /// Lowest axis value, taken lazily from the axis and cached; null when there is no axis.
        /// </summary>
        public object Minimum
        {
            get
            {
                if (__priv_cached_minimumValue == null)
                {
                    if (Axis != null) __priv_cached_minimumValue = Axis.GetAxisMinimum();
                    else return null;
                    return __priv_cached_minimumValue;
                }
                else
                    return __priv_cached_minimumValue;
            }
        }

        /// <summary>
        /// Highest axis value, cached like Minimum.
        /// </summary>
        public object Maximum
        {
            get
            {
                if (__priv_cached_maximumValue == null)
                {
                    if (Axis != null) __priv_cached_maximumValue = Axis.GetAxisMaximum();
                    else return null;
                    return __priv_cached_maximumValue;
                }
                else
                    return __priv_cached_maximumValue;
            }
        }
        #endregion
        #endregion
        public event EventHandler<RangeSliderSelectionChangedEventArgs> SelectionChanged;
        public event EventHandler<RangeSliderSelectionChangedEventArgs> SelectionChanging;
        public event EventHandler<RangeSliderBeforeTooltipShownEventArgs> BeforeTooltipShown;

        internal void FireSelectionChangedEvent(RangeSliderSelectionChangedEventArgs e)
        {
            if (SelectionChanged != null) SelectionChanged(this, e);
        }

        internal void FireSelectionChangingEvent(RangeSliderSelectionChangedEventArgs e)
        {
            if (SelectionChanging != null) SelectionChanging(this, e);
        }

        internal void FireBeforeTooltipShownEvent(RangeSliderBeforeTooltipShownEventArgs e)
        {
            if (BeforeTooltipShown != null) BeforeTooltipShown(this, e);
        }

        /// <summary>
        /// Set the first time the SelectionStart property changes from any source.
        /// Image_SizeChanged uses it to choose between the stored selection and the full range.
        /// </summary>
        internal bool localValueForSelectionStart = false;
        internal bool localValueForSelectionEnd = false;

        /// <summary>
        /// Committed start pixel. The setter acts only on a real change. Once the axis is ready, it
        /// converts the pixel to an axis value and, if one exists, stores the pixel and writes
        /// SelectionStart, which runs the property callback. A pixel with no axis value is ignored.
        /// Before the axis is ready, only the pixel is stored.
        /// </summary>
        internal double _selectionStart
        {
            get
            {
                return ___priv_selectionStart;
            }
            set
            {
                if (___priv_selectionStart != value)
                {
                    if (_axisInitialized)
                    {
                        object val = Axis.GetAxisValue(value);
                        if (val != null)
                        {
                            ___priv_selectionStart = value;
                            SelectionStart = val;

                        }
                    }
                    else
                        ___priv_selectionStart = value;
                }
            }
        }
        private double ___priv_selectionStart = 0;

        public object SelectionStart
        {
            get { return this.GetValue(SelectionStartProperty); }
            set { this.SetValue(SelectionStartProperty, value); }
        }

		public static readonly DependencyProperty SelectionStartProperty =
            DependencyProperty.Register("SelectionStart", typeof(object), typeof(RangeSlider), new PropertyMetadata(null, OnSelectionStartPropertyChanged));

        /// <summary>
        /// Change callback: it records that a value was set, then syncs the thumb to the new value.
        /// </summary>
        private static void OnSelectionStartPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RangeSlider r = d as RangeSlider;
            if (r != null)
            {
                r.localValueForSelectionStart = true;
                r.OnSelectionStartChanged();
                r.OnPropertyChanged("SelectionStart");
            }

        }

        /// <summary>
        /// Converts the SelectionStart value to a pixel. An unmappable or negative pixel resets the
        /// property to Minimum, which re-enters this method through the callback. The thumb moves
        /// only when the rounded pixel differs from where it already sits, so echoes from drags do
        /// not move it twice.
        /// </summary>
        internal void OnSelectionStartChanged()
        {

            if (_loadingComplete && _axisInitialized)
            {
                _selectionStart = Axis.GetPositionForAxisValue(SelectionStart, SliderAxisValueRangeEdges.Equal);

                if (!isValidPosition(_selectionStart))
                {
                    SelectionStart = Minimum;
                    return;
                }

                if (Math.Round(_selectionStart) != Math.Round(_leftValue))
                {
                    moveThumb(_selectionStart, _selectionEnd);
                }
            }

        }


        /// <summary>
        /// A usable pixel is finite and non-negative. NaN is the sentinel that the tick lookups
        /// return for "no such tick".
        /// </summary>
        internal static bool isValidPosition(double pixel)
        {
            bool result;
            result = !double.IsNaN(pixel) && !double.IsInfinity(pixel) && !double.IsNegativeInfinity(pixel) && !double.IsPositiveInfinity(pixel) && pixel >= 0;
            return result;
        }

        /// <summary>
        /// Orders two axis values by their rounded pixels. Example: 10.4 and 10.6 round to 10 and
        /// 11, giving -1; 10.2 and 9.6 both round to 10, giving 0. It returns -1 when the axis is
        /// not ready or either value is null, so callers treat those cases as "less".
        /// </summary>
        internal int compareAxisValues(object x, object y)
        {
            if (!this._axisInitialized) return -1;
            if (x == null || y == null) return -1;
            return Math.Round(Axis.GetPositionForAxisValue(x, SliderAxisValueRangeEdges.Equal)).CompareTo(Math.Round(Axis.GetPositionForAxisValue(y, SliderAxisValueRangeEdges.Equal)));
        }


        /// <summary>
        /// Committed end pixel; its setter follows the same rules as `_selectionStart` but writes
        /// SelectionEnd.
        /// </summary>
        internal double _selectionEnd
        {
            get
            {
                return ___priv_selectionEnd;
            }
            set
            {
                if (___priv_selectionEnd != value)
                {
                    if (_axisInitialized)
                    {
                        object val = Axis.GetAxisValue(value);
                        if (val != null)
                        {
                            ___priv_selectionEnd = value;
                            SelectionEnd = val;
                        }
                    }
                    else
                        ___priv_selectionEnd = value;
                }

            }
        }
        double ___priv_selectionEnd = 0;

        public object SelectionEnd
        {
            get { return this.GetValue(SelectionEndProperty); }
            set { this.SetValue(SelectionEndProperty, value); }
        }

		public static readonly DependencyProperty SelectionEndProperty =
            DependencyProperty.Register("SelectionEnd", typeof(object), typeof(RangeSlider), new PropertyMetadata(null, OnSelectionEndPropertyChanged));

        /// <summary>
        /// Change callback for SelectionEnd, mirroring OnSelectionStartPropertyChanged.
        /// </summary>
        private static void OnSelectionEndPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RangeSlider r = d as RangeSlider;
            if (r != null)
            {
                r.localValueForSelectionEnd = true;
                r.OnSelectionEndChanged();
                r.OnPropertyChanged("SelectionEnd");
            }

        }

        /// <summary>
        /// Mirror of OnSelectionStartChanged: an unmappable end resets to Maximum, and the thumb
        /// moves only on a rounded-pixel change.
        /// </summary>
        internal void OnSelectionEndChanged()
        {
            if (_loadingComplete && _axisInitialized)
            {
                _selectionEnd = Axis.GetPositionForAxisValue(SelectionEnd, SliderAxisValueRangeEdges.Equal);
                if (!isValidPosition(_selectionEnd))
                {
                    SelectionEnd = Maximum;
                    return;
                }
                else if (Math.Round(_selectionEnd) != Math.Round(_rightValue))
                {
                    moveThumb(_selectionStart, _selectionEnd);
                }


            }
        }

        /// <summary>
        /// When false, displayTooltip hides the popup instead of showing it. Turning it on also
        /// turns off fast mode.
        /// </summary>
        public bool ShowTooltip
        {
            get { return (bool)this.GetValue(ShowTooltipProperty); }
            set { this.SetValue(ShowTooltipProperty, value); }
        }
		public static readonly DependencyProperty ShowTooltipProperty =
            DependencyProperty.Register("ShowTooltip", typeof(bool), typeof(RangeSlider), new PropertyMetadata(false, OnShowTooltipPropertyChanged));

        private static void OnShowTooltipPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RangeSlider r = d as RangeSlider;
            if (r != null)
            {
                r.OnPropertyChanged("ShowTooltip");
            }

        }

        /// <summary>
        /// Shows the value tooltip next to a thumb. It fills a ContentControl, measures it, and
        /// places the popup beside the thumb. BeforeTooltipShown may then cancel the tooltip, or
        /// replace its content, template or position. Positions are in root coordinates and are
        /// turned into offsets relative to MainGrid.
        /// </summary>
        internal void displayTooltip(object content, Point thumbCenterPos, Point mousePos, RangeSliderDragPoint dragPoint)
        {

            if (content == null || !ShowTooltip)
            {
                hideTooltip();
                return;
            }

            // A fade-out still running would hide the popup being shown now, so it is stopped
            // first.
            if (this.TooltipFadeOutAnimation != null && this.TooltipFadeOutAnimation.GetCurrentState() == ClockState.Active)
                this.TooltipFadeOutAnimation.Stop();

            // If the template supplied no popup, one is created and added to MainGrid, so its
            // offsets are relative to that grid.
            if (_tooltip == null)
            {
                _tooltip = Tools.CreatePopup();
                _tooltip.PlacementTarget = (_tooltip.Parent as UIElement);
                (MainGrid.HostControl as Grid).Children.Add(_tooltip);
            }

            ContentControl tooltipcontent;

            if (_tooltip.Child == null)
            {
                tooltipcontent = new ContentControl();
                tooltipcontent.Background = new SolidColorBrush(Color.FromArgb(255, 255, 255, 128));
                _tooltip.Child = tooltipcontent;
            }
            else
            {
                tooltipcontent = _tooltip.Child as ContentControl;
            }

            tooltipcontent.ContentTemplate = TooltipTemplate;
            tooltipcontent.Content = content;



            // The content must be set before measuring, because the size depends on the text or
            // template.
            Size s = getTooltipSize(_tooltip);

            Point screenPos = new Point();

            // Horizontal sliders put the tooltip centred above the thumb with a 10-pixel gap;
            // vertical sliders put it centred to the left. Example: thumb centre (200, 50) and
            // size 60×20 give (170, 20).
            if (Orientation == Orientation.Horizontal)
            {
                screenPos.X = thumbCenterPos.X - s.Width / 2;


                screenPos.Y = thumbCenterPos.Y - s.Height - 10;
            }
            else
            {
                screenPos.X = thumbCenterPos.X - s.Width - 10;

                screenPos.Y = thumbCenterPos.Y - s.Height / 2;
            }


            // The event receives the proposed position, so a handler that leaves it alone keeps
            // the default placement.
            RangeSliderBeforeTooltipShownEventArgs arg = new RangeSliderBeforeTooltipShownEventArgs(content, new Point(screenPos.X, screenPos.Y), mousePos, dragPoint);
            FireBeforeTooltipShownEvent(arg);

            if (arg.Cancel || arg.TooltipContent == null)
            {
                hideTooltip();
                return;
            }

            Point rootPos = Visual.PositionRelativeTo(MainGrid.HostControl, null);
            _tooltip.HorizontalOffset = arg.Position.X - rootPos.X;
            _tooltip.VerticalOffset = arg.Position.Y - rootPos.Y;

            bool changed = false;
            if (arg.TooltipContent != content)
            {
                tooltipcontent.Content = arg.TooltipContent;

                if (tooltipcontent.Content is Control)
                {
                    (tooltipcontent.Content as Control).ApplyTemplate();
                }
                changed = true;
            }
            if (arg.TooltipTemplate != null)
            {
                tooltipcontent.ContentTemplate = arg.TooltipTemplate;
                changed = true;
            }
            // When a handler changed the content or template but not the position along the axis,
            // the popup is measured again and recentred. The cross-axis offset is recomputed only
            // if the handler also left that coordinate alone.
            if (changed)
            {
                if (orientationPoint(arg.Position) == orientationPoint(screenPos))
                {
                    s = getTooltipSize(_tooltip);
                    if (Orientation == Orientation.Horizontal)
                    {
                        _tooltip.HorizontalOffset = thumbCenterPos.X - s.Width / 2 - rootPos.X;
                        if (screenPos.Y == arg.Position.Y)
                            _tooltip.VerticalOffset = thumbCenterPos.Y - 10 - s.Height - rootPos.Y;
                    }
                    else
                    {
                        _tooltip.VerticalOffset = thumbCenterPos.Y - s.Height / 2 - rootPos.Y;
                        if (screenPos.X == arg.Position.X)
                            _tooltip.HorizontalOffset = thumbCenterPos.X - 10 - s.Width - rootPos.X;
                    }
                }
            }

            _tooltip.IsOpen = true;
        }

        /// <summary>
        /// If the measured width is under 10 pixels, the size of the content's text is used
        /// instead.
        /// </summary>
        Size getTooltipSize(CommonPopup p)
        {
            Size size = popupSize(p);
            if (size.Width < 10)
                size = MeasureString((p.Child as ContentControl).Content.ToString());
            return size;
        }

        private Size MeasureString(string text)
        {

            TextBlock textBlock = new TextBlock()
            {
                FontFamily = this.FontFamily,
                FontSize = this.FontSize,
                Text = text,
            };


            return new Size(textBlock.ActualWidth, textBlock.ActualHeight);
        }


        /// <summary>
        /// The popup child can only be measured while open, so the popup is opened collapsed,
        /// measured with unlimited space, then closed and made visible again. The caller must
        /// reopen it afterwards.
        /// </summary>
        internal Size popupSize(CommonPopup popup)
        {
            if (popup == null || popup.Child == null)
                return new Size(0, 0);
            FrameworkElement fp = popup.Child as FrameworkElement;
            popup.Visibility = Visibility.Collapsed;
            popup.IsOpen = true;
            fp.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            Size _prefsize = fp.DesiredSize;
            popup.IsOpen = false;
            popup.Visibility = Visibility.Visible;

            return _prefsize;
        }
        /// <summary>
        /// Forces a layout pass. When the element still has no actual size, it falls back to
        /// DesiredSize from an unconstrained Measure.
        /// </summary>
        internal Size getElementSize(FrameworkElement el)
        {
            if (el == null)
                return new Size(0, 0);
            el.UpdateLayout();
            if (el.ActualHeight == 0 && el.ActualWidth == 0)
            {
                el.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                return el.DesiredSize;
            }
            return new Size(el.ActualWidth, el.ActualHeight);
        }

        /// <summary>
        /// Closes the tooltip about 600 ms later, not at once. Each call starts its own
        /// DispatcherTimer, so the popup stays up briefly after a drag or wheel step.
        /// </summary>
        internal void hideTooltip()
        {
            DispatcherTimer timer = new DispatcherTimer();
            timer.Tick -= new EventHandler(_ttipCloseTimer_Tick);
            timer.Tick += new EventHandler(_ttipCloseTimer_Tick);
            timer.Interval = TimeSpan.FromMilliseconds(600);
            timer.Start();
        }

        /// <summary>
        /// Stopping and unhooking the timer makes it fire only once.
        /// </summary>
        void _ttipCloseTimer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer timer = sender as DispatcherTimer;
            if (timer != null)
            {
                timer.Stop();
                timer.Tick -= new EventHandler(_ttipCloseTimer_Tick);
                realHideTooltip();
            }

        }

        /// <summary>
        /// Closes the popup and drops its content. Opacity is reset to 1 in case a fade left it
        /// lowered, so the next show is fully visible.
        /// </summary>
        internal void realHideTooltip()
        {
            if (_tooltip != null)
            {
                _tooltip.IsOpen = false;

                if (_tooltip.Child is ContentControl)
                    (_tooltip.Child as ContentControl).Content = null;
                if (_tooltip.Child is FrameworkElement)
                    (_tooltip.Child as FrameworkElement).Opacity = 1;
            }
        }

        /// <summary>
        /// Once the fade finishes, the popup is closed for real and the fade's speed reset for its
        /// next run.
        /// </summary>
        private void TooltipFadeOutAnimation_Completed(object sender, EventArgs e)
        {
            realHideTooltip();

            if (TooltipFadeOutAnimation != null)
                TooltipFadeOutAnimation.SpeedRatio = 1;
        }

        public DataTemplate TooltipTemplate
        {
            get { return (DataTemplate)this.GetValue(TooltipTemplateProperty); }
            set { this.SetValue(TooltipTemplateProperty, value); }
        }
		public static readonly DependencyProperty TooltipTemplateProperty =
            DependencyProperty.Register("TooltipTemplate", typeof(DataTemplate), typeof(RangeSlider), new PropertyMetadata(null, OnTooltipTemplatePropertyChanged));

        private static void OnTooltipTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RangeSlider r = d as RangeSlider;
            if (r != null)
            {
                r.OnTooltipTemplateChanged();
                r.OnPropertyChanged("TooltipTemplate");
            }

        }

        /// <summary>
        /// Pushes the template into a tooltip that already exists; new tooltips get it in
        /// displayTooltip.
        /// </summary>
        private void OnTooltipTemplateChanged()
        {
            if (this._tooltip != null && _tooltip.Child is ContentControl)
                (this._tooltip.Child as ContentControl).ContentTemplate = TooltipTemplate;


        }

        /// <summary>
        /// Defaults to true, which raises SelectionChanged on every value change during a drag and
        /// lets moveThumb commit the selection live. When false, the drag-completed methods commit
        /// once at the end.
        /// </summary>
        public bool IsSelectionChangedWhileDragging
        {
            get { return (bool)this.GetValue(IsSelectionChangedWhileDraggingProperty); }
            set { this.SetValue(IsSelectionChangedWhileDraggingProperty, value); }
        }

		public static readonly DependencyProperty IsSelectionChangedWhileDraggingProperty =
            DependencyProperty.Register("IsSelectionChangedWhileDragging", typeof(bool), typeof(RangeSlider), new PropertyMetadata(true, OnIsSelectionChangedWhileDraggingPropertyChanged));

        private static void OnIsSelectionChangedWhileDraggingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RangeSlider r = d as RangeSlider;
            if (r != null)
                r.OnPropertyChanged("IsSelectionChangedWhileDragging");
        }

        /// <summary>
        /// Counts the tick steps from leftValue up to rightValue, exclusive, by walking the axis's
        /// Increasing neighbours. It stops at the first value not strictly below the end, or at
        /// null past the last tick. It returns 0 while the axis is not ready.
        /// </summary>
        internal int SelectedTickMarksCount(double leftValue, double rightValue)
        {
            if (!this._axisInitialized) return 0;
            object leftVal = Axis.GetAxisValue(leftValue);
            object rightVal = Axis.GetAxisValue(rightValue);
            int count = 0;

            for (object tickValue = leftVal; tickValue != null
                && compareAxisValues(tickValue, rightVal) == -1;
                tickValue = Axis.GetAxisValue(tickValue, SliderTickMarkTraversalDirection.Increasing, SliderTickMarkKind.None)
                )
            {
                count += 1;
            }
            return count;
        }

        /// <summary>
        /// Steps distance ticks from the axis value at pixel from and returns that tick's pixel.
        /// Example: with ticks at 0, 50, 100, from 10 Increasing 2 gives 100. It returns NaN when
        /// the axis is not ready, when from has no value, or when the walk runs off the axis. A
        /// distance of 0 returns the pixel of from's own value.
        /// </summary>
        internal double GetNextTickMarkFrom(double from, SliderTickMarkTraversalDirection direction, int distance)
        {
            if (!this._axisInitialized) return double.NaN;
            object axisValue = Axis.GetAxisValue(from);
            if (axisValue == null)
                return double.NaN;
            for (int i = 0; i < distance; i++)
            {
                axisValue = Axis.GetAxisValue(axisValue, direction, SliderTickMarkKind.None);
                if (axisValue == null)
                    return double.NaN;
            }
            return Axis.GetPositionForAxisValue(axisValue, SliderAxisValueRangeEdges.Equal);
        }

        internal double NextTickMark(double point)
        {
            return GetNextTickMarkFrom(point, SliderTickMarkTraversalDirection.Increasing, 1);
        }

        /// <summary>
        /// Distance in pixels within which a dragged position lands exactly on its tick. It
        /// defaults to 0, so only exact hits snap. Values below 1 allow fast mode.
        /// </summary>
        public double SnapThreshold
        {
            get { return (double)this.GetValue(SnapThresholdProperty); }
            set { this.SetValue(SnapThresholdProperty, value); }

        }
		public static readonly DependencyProperty SnapThresholdProperty =
            DependencyProperty.Register("SnapThreshold", typeof(double), typeof(RangeSlider), new PropertyMetadata((double)0));


        /// <summary>
        /// Returns the pixel of the tick the axis gives for x, by converting to an axis value and
        /// back. Negative or NaN results are clamped to `_minimumPosition`, and results past the
        /// maximum or infinite are clamped to `_maximumPosition`. It returns NaN when the axis is
        /// not ready or x has no value.
        /// </summary>
        internal double GetNearestTickMark(double x)
        {
            if (this._axisInitialized)
            {
                object axisValue = Axis.GetAxisValue(x);
                if (axisValue == null)
                    return double.NaN;
                double position = Axis.GetPositionForAxisValue(axisValue, SliderAxisValueRangeEdges.Equal);
                if (position < 0 || double.IsNegativeInfinity(position) || double.IsNaN(position))
                    return _minimumPosition;
                else if (position > _maximumPosition || double.IsPositiveInfinity(position) || double.IsInfinity(position))
                    return _maximumPosition;
                return position;
            }
            return double.NaN;
        }


        internal bool IsWithinSnapThreshold(double point, double snapPoint)
        {
            return (Math.Abs(point - snapPoint) <= this.SnapThreshold);
        }



        /// <summary>
        /// Central move for both thumbs. It rejects any band narrower than one tick step, narrower
        /// than the thumbs themselves, reversed, or with both ends on the same axis value. Each end
        /// that moved by a whole rounded pixel snaps within SnapThreshold and, in live mode,
        /// commits its tick. The curtains are then sized to cover the unselected areas.
        /// </summary>
        internal void moveThumb(double newLeftValue, double newRightValue)
        {

            if (!_loadingComplete || !_axisInitialized) return;
            if (newLeftValue < _minimumPosition) newLeftValue = _minimumPosition;

            double minWidthForSingleThumbSlide = minThumbSelectionFrom(newLeftValue);

            // The 0.4 allows for rounding. Example: ends at 100 and 130 with a tick step of 31
            // give 30.4, below 31, so the move is rejected; with a step of 30.3 it is allowed. In
            // fast mode the step is 0 and the axis-value check is skipped.
            if (newRightValue - newLeftValue + .4 < minWidthForSingleThumbSlide
                || newRightValue - newLeftValue < minSliderSize || newLeftValue > newRightValue || (!needForSpeed && compareAxisValues(Axis.GetAxisValue(newLeftValue), Axis.GetAxisValue(newRightValue)) >= 0))
            {
                return;
            }

            double leftValueToSet = (newLeftValue);
            double nearest;

            // The thumb counts as moved only when the rounded pixels differ. This avoids tick
            // lookups and curtain resizes on sub-pixel jitter.
            bool leftSliderNewPosition = Math.Abs(Math.Round(_leftValue) - Math.Round(newLeftValue)) > .1;

            if (leftSliderNewPosition && !needForSpeed)
            {
                nearest = GetNearestTickMark(newLeftValue);
                if (nearest < _minimumPosition) nearest = _minimumPosition;

                if (IsWithinSnapThreshold(newLeftValue, nearest))
                    leftValueToSet = nearest;

                // The committed start takes the tick even when the thumb itself did not snap.
                // Writing `_selectionStart` triggers SelectionStart, and its callback returns
                // quietly when the rounded pixel already matches.
                if (this.IsSelectionChangedWhileDragging && nearest != this._selectionStart)
                {
                    _selectionStart = nearest;
                }
            }



            if (newRightValue > _maximumPosition) newRightValue = _maximumPosition;

            double rightValueToSet = (newRightValue);

            bool rightSliderNewPosition = Math.Abs(Math.Round(_rightValue) - Math.Round(newRightValue)) > .1;
            if (rightSliderNewPosition && !needForSpeed)
            {
                nearest = GetNearestTickMark(newRightValue);
                if (nearest > _maximumPosition) nearest = _maximumPosition;

                if (IsWithinSnapThreshold(newRightValue, nearest))
                    rightValueToSet = nearest;


                if (this.IsSelectionChangedWhileDragging && nearest != this._selectionEnd)
                {
                    _selectionEnd = nearest;
                }
            }


            if (rightSliderNewPosition)
            {
                // The right curtain covers from the end selection point to the far edge of
                // MainGrid, but is never smaller than the gap left at the maximum. Example: grid
                // 400, axis offset 20, maximum 350 and padding 5 give a minimum of 25. An end at
                // 300 gives 75.
                double maxsize_right = Math.Max(0, MainGrid.ActualSize - orientationPoint(Visual.PositionRelativeTo(AxisControl.HostControl, MainGrid.HostControl)) - _maximumPosition - rightSelectionPadding);
                RightCurtain.Size = Math.Max(maxsize_right, MainGrid.ActualSize - orientationPoint(Visual.PositionRelativeTo(AxisControl.HostControl, MainGrid.HostControl)) - rightValueToSet - rightSelectionPadding);
                _rightValue = rightValueToSet;
            }

            if (leftSliderNewPosition)
            {
                _leftValue = leftValueToSet;
                // The left curtain covers from MainGrid's edge to the start selection point,
                // including the axis offset, and is never smaller than its size at the minimum.
                // Example: offset 20, minimum 0 and padding 5 give 15; a start at 100 gives 115.
                double maxsize_left = Math.Max(0, orientationPoint(Visual.PositionRelativeTo(AxisControl.HostControl, MainGrid.HostControl)) + _minimumPosition - leftSelectionPadding);
                LeftCurtain.Size = Math.Max(maxsize_left, orientationPoint(Visual.PositionRelativeTo(AxisControl.HostControl, MainGrid.HostControl)) + leftValueToSet - leftSelectionPadding);

            }




        }

        /// <summary>
        /// Part of the thumb beyond the end selection point, which is the thumb length minus the
        /// selection point's offset inside it.
        /// </summary>
        internal double rightSelectionPadding
        {
            get
            {
                return Thumb.ActualSize - orientationPoint(Visual.PositionRelativeTo(RightSelectionPoint.HostControl, Thumb.HostControl));
            }
        }

        /// <summary>
        /// Smallest selection for which the two end thumbs still fit: their lengths minus the parts
        /// that lie outside the selection.
        /// </summary>
        internal double minSliderSize
        {
            get
            {
                return LeftSlider.ActualSize + RightSlider.ActualSize - leftSelectionPadding - rightSelectionPadding;
            }
        }

        /// <summary>
        /// Offset of the start selection point inside the band thumb, which is the thumb length
        /// before the selection begins.
        /// </summary>
        internal double leftSelectionPadding
        {
            get
            {
                return orientationPoint(Visual.PositionRelativeTo(LeftSelectionPoint.HostControl, Thumb.HostControl));
            }
        }

        private void OnAnimationLengthChanged()
        {
        }


        public Brush SelectionBackground
        {
            get { return (Brush)this.GetValue(SelectionBackgroundProperty); }
            set { this.SetValue(SelectionBackgroundProperty, value); }
        }

		public static readonly DependencyProperty SelectionBackgroundProperty =
            DependencyProperty.Register("SelectionBackground", typeof(Brush), typeof(RangeSlider), new PropertyMetadata(null, OnSelectionBackgroundPropertyChanged));

        private static void OnSelectionBackgroundPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RangeSlider r = d as RangeSlider;
            if (r != null)
            {
                r.OnSelectionBackgroundChanged();
                r.OnPropertyChanged("SelectionBackground");
            }

        }

        private void OnSelectionBackgroundChanged()
        {
        }


        void sb_Completed(object sender, EventArgs e)
        {

        }





        /// <summary>
        /// Animates the curtains to new thumb positions with the template storyboard. Without a
        /// storyboard it moves directly. A running animation is stopped first, so its key frames
        /// can be rewritten.
        /// </summary>
        internal void animateThumb(double newLeftValue, double newRightValue, bool snap)
        {

            if (!this._loadingComplete || !_axisInitialized) return;

            if (ResizingAnimation == null)
            {
                moveThumb(newLeftValue, newRightValue);
                return;
            }

            if (ResizingAnimation.GetCurrentState() == ClockState.Active)
                ResizingAnimation.Stop();

            if (snap)
            {
                newLeftValue = GetNearestTickMark(newLeftValue);
                newRightValue = GetNearestTickMark(newRightValue);
            }

            // The key frames are curtain sizes, not thumb pixels: left is the new start minus
            // padding, and right is the grid length minus the new end and the padding. Both start
            // from the curtains' current sizes.
            LeftEndFrame.Value = (newLeftValue - leftSelectionPadding);
            LeftEndFrame.KeyTime = AnimationTimeForConstantSpeed(_leftValue, newLeftValue);

            LeftStartFrame.Value = LeftCurtain.ActualSize;
            RightStartFrame.Value = RightCurtain.ActualSize;
            RightEndFrame.Value = MainGrid.ActualSize - newRightValue - rightSelectionPadding;
            RightEndFrame.KeyTime = AnimationTimeForConstantSpeed(_rightValue, newRightValue);

            ResizingAnimation.Begin();

        }

        /// <summary>
        /// Moves shorter than half a tick step get a shorter animation, so the speed stays roughly
        /// even. Example: a step of 60 and a move of 18 give 200 × 18 / 60 / 1.5 = 40 ms. Longer
        /// moves, and moves of zero, take the full AnimationLength.
        /// </summary>
        KeyTime AnimationTimeForConstantSpeed(double startValue, double endValue)
        {

            if (startValue != endValue && Math.Abs(startValue - endValue) < minThumbSelectionFrom(_leftValue) / 2)
            {
                return KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds((int)(AnimationLength * Math.Abs(startValue - endValue) / minThumbSelectionFrom(_leftValue) / 1.5)));

            }
            else return KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(AnimationLength));


        }

        /// <summary>
        /// Width of the tick step at the tick of leftValue. In fast mode it is 0, so moveThumb
        /// skips its one-step minimum.
        /// </summary>
        internal double minThumbSelectionFrom(double leftValue)
        {
            if (!needForSpeed)
            {
                leftValue = GetNearestTickMark(leftValue);
                return NextTickMark(leftValue) - leftValue;
            }
            return 0;

        }

        /// <summary>
        /// Fast mode: only with SnapThreshold below 1, no tooltip and no live selection events.
        /// Then drags skip tick lookups and nothing needs intermediate values.
        /// </summary>
        private bool needForSpeed
        {
            get
            {
                return SnapThreshold < 1 && !this.ShowTooltip && !this.IsSelectionChangedWhileDragging;
            }
        }
        /// <summary>
        /// Picks the coordinate that runs along the slider, X when horizontal and Y when vertical.
        /// Every pixel measure in the class goes through this.
        /// </summary>
        internal double orientationPoint(Point p)
        {
            if (Orientation == Orientation.Horizontal) return p.X;
            else return p.Y;
        }

        /// <summary>
        /// Compares pixels after rounding to whole pixels, so differences within half a pixel count
        /// as equal.
        /// </summary>
        internal static int comparePixels(double x, double y)
        {
            return Math.Round(x).CompareTo(Math.Round(y));
        }
        #region base slider
        /// <summary>
        /// Shifts the whole selection by one tick: wheel up (positive Delta) moves it down the
        /// axis, and wheel down moves it up. If either end has no neighbour in that direction,
        /// nothing happens.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);

            if (!MouseWheelEnabled || !this._axisInitialized)
                return;

            e.Handled = true;

            object newLeft = e.Delta > 0 ? Axis.GetAxisValue(SelectionStart, SliderTickMarkTraversalDirection.Decreasing, SliderTickMarkKind.None) : Axis.GetAxisValue(SelectionStart, SliderTickMarkTraversalDirection.Increasing, SliderTickMarkKind.None);
            if (newLeft == null)
                return;

            object newRight = e.Delta > 0 ? Axis.GetAxisValue(SelectionEnd, SliderTickMarkTraversalDirection.Decreasing, SliderTickMarkKind.None) : Axis.GetAxisValue(SelectionEnd, SliderTickMarkTraversalDirection.Increasing, SliderTickMarkKind.None);
            if (newRight == null)
                return;

            object oldLeft = SelectionStart;
            object oldRight = SelectionEnd;

            moveThumb(Axis.GetPositionForAxisValue(newLeft, SliderAxisValueRangeEdges.Equal), Axis.GetPositionForAxisValue(newRight, SliderAxisValueRangeEdges.Equal));
            // In fast mode moveThumb does not commit the selection, so it is set here. Start is
            // set first when moving down and end first when moving up. That keeps start below end
            // at each step, since each property callback calls moveThumb, which rejects a reversed
            // pair.
            if (this.needForSpeed)
            {
                if (e.Delta > 0)
                {
                    SelectionStart = newLeft;
                    SelectionEnd = newRight;
                }
                else
                {
                    SelectionEnd = newRight;
                    SelectionStart = newLeft;
                }
            }

            // SelectionChanged is raised here with the neighbouring tick values as the new
            // selection.
            if (SelectionChanged != null)
            {
                SelectionChanged(this, new RangeSliderSelectionChangedEventArgs(oldLeft, newLeft, oldRight, newRight));
            }

            // The tooltip is posted to the dispatcher so it reads the thumb position after layout
            // has run. It is then scheduled to close, so each wheel step flashes it for about 600
            // ms.
            this.Dispatcher.BeginInvoke((Delegate)Tools.Action(new Action(() =>
            {
                if (this.ShowTooltip)
                {
                    Point thumbPosition = Visual.PositionRelativeTo(this.Thumb.HostControl, null);
                    if (this.Orientation == Orientation.Horizontal)
                    {
                        thumbPosition.X += this.Thumb.ActualSize / 2;
                    }
                    else
                    {
                        thumbPosition.Y += this.Thumb.ActualSize / 2;
                    }
                    this.displayTooltip(String.Format("{0} – {1}", newLeft, newRight), thumbPosition, e.GetPosition(Tools.GetRootVisual() as UIElement), RangeSliderDragPoint.WholeSlider);
                    this.hideTooltip();
                }
            })));
        }


        /// <summary>
        /// Source of values, ticks and pixel conversions. Replacing it rebuilds the caches and
        /// re-subscribes AxisChanged.
        /// </summary>
        public ISliderAxis Axis
        {
            get { return (ISliderAxis)this.GetValue(AxisProperty); }
            set { this.SetValue(AxisProperty, value); }
        }
		public static readonly DependencyProperty AxisProperty =
            DependencyProperty.Register("Axis", typeof(ISliderAxis), typeof(RangeSlider), new PropertyMetadata(null, OnAxisPropertyChanged));

        /// <summary>
        /// Only the old axis is unhooked here; OnAxisChanged hooks the new one.
        /// </summary>
        private static void OnAxisPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RangeSlider r = d as RangeSlider;
            if (r != null)
            {
                if (e.OldValue != null)
                {
                    (e.OldValue as ISliderAxis).AxisChanged -= r.Axis_AxisChanged;
                }
                r.OnAxisChanged();
                r.OnPropertyChanged("Axis");
            }

        }

        /// <summary>
        /// Puts the axis into the template container and subscribes to it. Removing the handler
        /// before adding it prevents a double subscription. If the axis is a FrameworkElement,
        /// pixel conversions are measured against it; otherwise AxisControl stays the container set
        /// up by BaseOnApplyTemplate.
        /// </summary>
        private void OnAxisChanged()
        {
            this.resetCachedAxisData();
            if (AxisContainer != null)
            {
                (AxisContainer.HostControl as ContentControl).Content = this.Axis;
            }

            if (this.Axis != null)
            {
                this.Axis.AxisChanged -= this.Axis_AxisChanged;
                this.Axis.AxisChanged += this.Axis_AxisChanged;
                this.Axis.AxisOrientation = this.Orientation;
                if (this.Axis is FrameworkElement)
                    this.AxisControl = new OrientExpress(this, this.Axis as FrameworkElement);
            }
        }

        /// <summary>
        /// Runs when the axis reports a change. It checks that the axis has bounds and a usable
        /// minimum pixel, treating any exception as not ready. It also marks loading complete. When
        /// the axis is ready, it reconciles the selection with the new axis and syncs both thumbs.
        /// </summary>
        private void Axis_AxisChanged(object sender, EventArgs e)
        {


            this.resetCachedAxisData();

            bool initFlag = true;



            try
            {
                object minVal = Axis.GetAxisMinimum();
                if (minVal == null || Axis.GetAxisMaximum() == null)
                {
                    initFlag = false;
                }
                else
                {
                    double minPosition = Axis.GetPositionForAxisValue(minVal, SliderAxisValueRangeEdges.Equal);
                    if (!isValidPosition(minPosition))
                    {
                        initFlag = false;
                    }
                    object minAxisValue = Axis.GetAxisValue(minPosition);

                }

            }
            catch
            {
                initFlag = false;
            }

            this._axisInitialized = initFlag;
            if (!_loadingComplete)
            {
                _loadingComplete = true;
                this.OnAnimationLengthChanged();
            }

            if (this._axisInitialized)
            {
                bool valueReset = false;
                object prevSelectionStart = SelectionStart;
                object prevSelectionEnd = SelectionEnd;

                // A missing or unmappable end falls back to Maximum, and a missing or unmappable
                // start falls back to Minimum.
                if (SelectionEnd == null || !isValidPosition(Axis.GetPositionForAxisValue(SelectionEnd, SliderAxisValueRangeEdges.Equal)))
                {
                    SelectionEnd = Maximum;
                    valueReset = true;
                }
                if (SelectionStart == null || !isValidPosition(Axis.GetPositionForAxisValue(SelectionStart, SliderAxisValueRangeEdges.Equal)))
                {
                    SelectionStart = Minimum;
                    valueReset = true;
                }

                //makes sure end is always later than start
                if (!valueReset)
                {
                    //doesn't allow a range to be equal (eg 0ms to 0ms)
                    object currentStart = null;
                    object currentEnd = null;
                    double pixelEnd = -1;
                    double pixelStart = -1;

                    pixelEnd = Axis.GetPositionForAxisValue(SelectionEnd, SliderAxisValueRangeEdges.Equal);
                    pixelStart = Axis.GetPositionForAxisValue(SelectionStart, SliderAxisValueRangeEdges.Equal);
                    // Mapping to pixels and back turns the stored values into the axis's own tick
                    // values.
                    currentEnd = Axis.GetAxisValue(pixelEnd);
                    currentStart = Axis.GetAxisValue(pixelStart);

                    // A zero-width selection is widened by one tick. The end that lay nearer the
                    // shared tick stays put and the other moves; whichever end moves falls back to
                    // the opposite direction, or to the axis bound, when it runs off the axis.
                    if (compareAxisValues(currentStart, currentEnd) == 0)
                    {
                        double onPixel = Axis.GetPositionForAxisValue(currentStart, SliderAxisValueRangeEdges.Equal);

                        if (Math.Abs(onPixel - pixelStart) > Math.Abs(onPixel - pixelEnd))
                        {
                            currentStart = Axis.GetAxisValue(currentStart, SliderTickMarkTraversalDirection.Decreasing, SliderTickMarkKind.None);
                            if (currentStart == null)
                            {
                                currentStart = currentEnd;
                                currentEnd = Axis.GetAxisValue(currentStart, SliderTickMarkTraversalDirection.Increasing, SliderTickMarkKind.None);
                                if (currentEnd == null)
                                    currentEnd = Axis.GetAxisMaximum();
                            }


                        }
                        else
                        {
                            currentEnd = Axis.GetAxisValue(currentStart, SliderTickMarkTraversalDirection.Increasing, SliderTickMarkKind.None);
                            if (currentEnd == null)
                            {
                                currentEnd = currentStart;
                                currentStart = Axis.GetAxisValue(currentStart, SliderTickMarkTraversalDirection.Decreasing, SliderTickMarkKind.None);
                                if (currentStart == null)
                                    currentStart = Axis.GetAxisMinimum();
                            }
                        }

                        valueReset = true;
                    }

                    if (!valueReset)
                    {
                        // A reset is still reported when normalising moved either value to a
                        // different pixel.
                        valueReset = (compareAxisValues(SelectionStart, currentStart) != 0 || compareAxisValues(SelectionEnd, currentEnd) != 0);
                    }




                    // End is written before start, then both are committed.
                    SelectionEnd = currentEnd;
                    SelectionStart = currentStart;

                }

                // SelectionChanged is raised on every successful axis change, even when the
                // selection kept its value. The explicit Changed calls then position the thumbs
                // even if the property values did not change.
                FireSelectionChangedEvent(new RangeSliderSelectionChangedEventArgs(prevSelectionStart, SelectionStart, prevSelectionEnd, SelectionEnd));
                OnSelectionEndChanged();
                OnSelectionStartChanged();
            }



        }

        /// <summary>
        /// Defaults to true; when false, OnMouseWheel leaves the event unhandled.
        /// </summary>
        public bool MouseWheelEnabled
        {
            get { return (bool)this.GetValue(MouseWheelEnabledProperty); }
            set { this.SetValue(MouseWheelEnabledProperty, value); }
        }

		public static readonly DependencyProperty MouseWheelEnabledProperty =
            DependencyProperty.Register("MouseWheelEnabled", typeof(bool), typeof(RangeSlider), new PropertyMetadata(true, OnMouseWheelEnabledPropertyChanged));

        private static void OnMouseWheelEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RangeSlider r = d as RangeSlider;
            if (r != null)
                r.OnPropertyChanged("MouseWheelEnabled");


        }

        public Orientation Orientation
        {
            get { return (Orientation)this.GetValue(OrientationProperty); }
            set { this.SetValue(OrientationProperty, value); }
        }
		public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(RangeSlider), new PropertyMetadata(Orientation.Horizontal, OnOrientationPropertyChanged));

        private static void OnOrientationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RangeSlider r = d as RangeSlider;
            if (r != null)
            {
                r.OnOrientationChanged();
                r.OnPropertyChanged("Orientation");
            }

        }

        /// <summary>
        /// Switching orientation detaches the axis, then reapplies the template so the other H_ or
        /// V_ layout and its parts are used, and reattaches the axis.
        /// </summary>
        private void OnOrientationChanged()
        {
            if (this.AxisContainer != null)
            {
                (this.AxisContainer.HostControl as ContentControl).Content = null;
                this.OnApplyTemplate();
                this.OnAxisChanged();
            }
        }

        void BaseSlider_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }

        public virtual void TreatAsUnlicensed()
        {
            Licensing.ShowWarning(this);
        }

        public ComponentArt.Win.UI.Theme Theme
        {
            get { return (ComponentArt.Win.UI.Theme)this.GetValue(ThemeProperty); }
            set { this.SetValue(ThemeProperty, value); }
        }
		public static readonly DependencyProperty ThemeProperty =
            DependencyProperty.Register("Theme", typeof(ComponentArt.Win.UI.Theme), typeof(RangeSlider), new PropertyMetadata(OnThemeChangedPropertyCallback));

        /// <summary>
        /// A new theme with a Source looks up the style registered for this control type and
        /// applies it, if one is found.
        /// </summary>
        private static void OnThemeChangedPropertyCallback(DependencyObject dpObj, DependencyPropertyChangedEventArgs change)
        {
            RangeSlider c = dpObj as RangeSlider;
            if (c != null)
            {
                ComponentArt.Win.UI.Theme t = (ComponentArt.Win.UI.Theme)(change.NewValue);
                if (t.Source != null)
                {
                    Style s = (Style)Theming.GetResource(t, typeof(RangeSlider));
                    if (s != null)
                    {
                        c.Style = s;
                    }
                    c.OnPropertyChanged("Theme");
                }
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Unhooks and disposes the axis, then clears the Axis property, which also runs
        /// OnAxisPropertyChanged for the old axis.
        /// </summary>
        public void Dispose()
        {
            if (Axis != null)
            {
                this.Axis.AxisChanged -= this.Axis_AxisChanged;
                if (Axis is IDisposable)
                    (Axis as IDisposable).Dispose();

                Axis = null;

            }
        }

        #endregion

        internal void OnPropertyChanged(string propertyName)
        {
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Returns the next tick value after o. It returns null when the axis is not ready, when o
        /// is null, or when the neighbour sits on the same rounded pixel, as at the end of the
        /// axis.
        /// </summary>
        public object GetNextValue(object o)
        {
            if (!this._axisInitialized || o == null) return null;
            object val = Axis.GetAxisValue(o, SliderTickMarkTraversalDirection.Increasing, SliderTickMarkKind.None);
            if (compareAxisValues(o, val) != 0)
                return val;
            return null;
        }

        /// <summary>
        /// Mirror of GetNextValue for the preceding tick.
        /// </summary>
        public object GetPreviousValue(object o)
        {
            if (!this._axisInitialized || o == null) return null;
            object val = Axis.GetAxisValue(o, SliderTickMarkTraversalDirection.Decreasing, SliderTickMarkKind.None);
            if (compareAxisValues(o, val) != 0)
                return val;
            return null;
        }


        /// <summary>
        /// Inclusive range test by rounded pixel. Example: with the selection from pixel 40 to 80,
        /// values at 40 and 80 count as selected, and 39 and 81 do not. Null, unmappable values, or
        /// a value checked before the axis is ready, give false.
        /// </summary>
        public bool IsValueSelected(object value)
        {
            if (value != null && this._axisInitialized && isValidPosition(Axis.GetPositionForAxisValue(value, SliderAxisValueRangeEdges.Equal)))
            {
                int compareToStart = compareAxisValues(value, SelectionStart);
                if (compareToStart == -1)
                    return false;
                else if (compareToStart == 0)
                    return true;
                else
                {
                    int compareToEnd = compareAxisValues(value, SelectionEnd);
                    if (compareToEnd == 1)
                        return false;
                    else return true;
                }
            }
            return false;
        }

        #endregion
        #region Properties

        /// <summary>
        /// Element against which drag pointer positions are measured: the axis itself when it is a
        /// FrameworkElement, otherwise the axis container.
        /// </summary>
        internal OrientExpress AxisControl;

        /// <summary>
        /// True only after Axis_AxisChanged found the axis usable; almost every operation returns
        /// early until then.
        /// </summary>
        internal bool _axisInitialized = false;

        #endregion


        #region BaseSlider
        /// <summary>
        /// Chooses the layout grid for the current orientation, hides the other, and wraps the H_
        /// or V_ prefixed parts. OnAxisChanged runs once the container is found and again at the
        /// end, so the axis lands in the new container with the current orientation.
        /// </summary>
        void BaseOnApplyTemplate()
        {
            base.OnApplyTemplate();
            ComponentArt.Win.UI.Licensing.VerifyLicense(this);
            this.SizeChanged += new SizeChangedEventHandler(BaseSlider_SizeChanged);

            ContentControl content;
            Grid mainGrid;

            string orientPrefix = "H_";
            Grid horizontal = (Grid)this.GetTemplateChild("H_Layout");
            Grid vertical = (Grid)this.GetTemplateChild("V_Layout");
            if (Orientation == Orientation.Horizontal)
            {
                if (vertical != null)
                    vertical.Visibility = Visibility.Collapsed;
                mainGrid = horizontal;

            }
            else
            {
                orientPrefix = "V_";
                if (horizontal != null)
                    horizontal.Visibility = Visibility.Collapsed;
                mainGrid = vertical;
            }

            if (mainGrid != null)
            {
                mainGrid.Visibility = Visibility.Visible;
                MainGrid = new OrientExpress(this, mainGrid);
            }



            FrameworkElement left = (FrameworkElement)this.GetTemplateChild(orientPrefix + "SelectionStart_Curtain");
            FrameworkElement right = (FrameworkElement)this.GetTemplateChild(orientPrefix + "SelectionEnd_Curtain");


            if (left != null)
                LeftCurtain = new OrientExpress(this, left);

            if (right != null)
                RightCurtain = new OrientExpress(this, right);

            content = (ContentControl)this.GetTemplateChild(orientPrefix + "AxisContainer");
            if (content != null)
            {
                AxisContainer = new OrientExpress(this, content);
                AxisControl = new OrientExpress(this, content);
                this.OnAxisChanged();
            }
            FrameworkElement scrubber = (FrameworkElement)this.GetTemplateChild(orientPrefix + "Thumb");
            if (scrubber != null)
            {
                Thumb = new OrientExpress(this, scrubber);
            }

            ResizingAnimation = (Storyboard)this.GetTemplateChild(orientPrefix + "ResizingAnimation");

            if (ResizingAnimation != null)
            {
                ResizingAnimation.Completed -= new EventHandler(sb_Completed);
                ResizingAnimation.Completed += new EventHandler(sb_Completed);
            }

            this._tooltip = (ComponentArt.Win.UI.Utils.CommonPopup)this.GetTemplateChild("ToolTipPopup");
            if (this._tooltip != null)
                this._tooltip.ApplyTemplate();

            this.OnTooltipTemplateChanged();
            this.OnAxisChanged();
        }
        #endregion

        /// <summary>
        /// Builds the shared parts, then wires the end thumbs and the band. Thumb parts use
        /// DragStarted, DragDelta and DragCompleted, and take their selection point from a child
        /// named SelectionPoint. Other elements get raw mouse handlers and a separate named
        /// selection-point part. Each handler is removed before it is added, so reapplying the
        /// template never subscribes twice.
        /// </summary>
        public override void OnApplyTemplate()
        {

            base.OnApplyTemplate();
            BaseOnApplyTemplate();




            FrameworkElement left_slider, right_slider, center_slider = null;
            FrameworkElement left_point = null, right_point = null;

            if (AxisContainer != null)
            {
                // The first resize of the axis container sets the initial thumb pixels; see
                // Image_SizeChanged.
                AxisContainer.HostControl.SizeChanged -= new SizeChangedEventHandler(Image_SizeChanged);
                AxisContainer.HostControl.SizeChanged += new SizeChangedEventHandler(Image_SizeChanged);
            }

            string orientPrefix = "H_";
            if (Orientation == Orientation.Vertical)
            {
                orientPrefix = "V_";
            }
            left_slider = (FrameworkElement)this.GetTemplateChild(orientPrefix + "SelectionStart_Slider");
            right_slider = (FrameworkElement)this.GetTemplateChild(orientPrefix + "SelectionEnd_Slider");


            // Key frames of the resizing storyboard that animateThumb rewrites before each run.
            LeftEndFrame = (SplineDoubleKeyFrame)this.GetTemplateChild(orientPrefix + "SelectionStart_EndFrame");
            RightEndFrame = (SplineDoubleKeyFrame)this.GetTemplateChild(orientPrefix + "SelectionEnd_EndFrame");
            LeftStartFrame = (SplineDoubleKeyFrame)this.GetTemplateChild(orientPrefix + "SelectionStart_StartFrame");
            RightStartFrame = (SplineDoubleKeyFrame)this.GetTemplateChild(orientPrefix + "SelectionEnd_StartFrame");
            if (left_slider != null)
            {
                LeftSlider = new OrientExpress(this, left_slider);
                if (left_slider is Thumb)
                {
                    (left_slider as Thumb).DragStarted -= new DragStartedEventHandler(LeftSlider_DragStarted);
                    (left_slider as Thumb).DragDelta -= new DragDeltaEventHandler(LeftSlider_DragDelta);
                    (left_slider as Thumb).DragCompleted -= new DragCompletedEventHandler(LeftSlider_DragCompleted);

                    (left_slider as Thumb).DragStarted += new DragStartedEventHandler(LeftSlider_DragStarted);
                    (left_slider as Thumb).DragDelta += new DragDeltaEventHandler(LeftSlider_DragDelta);
                    (left_slider as Thumb).DragCompleted += new DragCompletedEventHandler(LeftSlider_DragCompleted);
                    (left_slider as Thumb).ApplyTemplate();



                    left_point = Visual.FindElementByName(left_slider, "SelectionPoint") as FrameworkElement;

                    this.OnStartThumbStyleChanged();
                }
                else
                {
                    left_slider.MouseLeftButtonDown -= new MouseButtonEventHandler(oldstyleLeftSlider_MouseLeftButtonDown);
                    left_slider.MouseMove -= new MouseEventHandler(oldstyleLeftSlider_MouseMove);
                    left_slider.MouseLeftButtonUp -= new MouseButtonEventHandler(oldstyleLeftSlider_MouseLeftButtonUp);

                    left_slider.MouseLeftButtonDown += new MouseButtonEventHandler(oldstyleLeftSlider_MouseLeftButtonDown);
                    left_slider.MouseMove += new MouseEventHandler(oldstyleLeftSlider_MouseMove);
                    left_slider.MouseLeftButtonUp += new MouseButtonEventHandler(oldstyleLeftSlider_MouseLeftButtonUp);
                    left_point = (FrameworkElement)this.GetTemplateChild(orientPrefix + "SelectionStart_SelectionPoint");
                }


            }
            if (right_slider != null)
            {
                RightSlider = new OrientExpress(this, right_slider);
                if (right_slider is Thumb)
                {
                    (right_slider as Thumb).DragStarted -= new DragStartedEventHandler(RightSlider_DragStarted);
                    (right_slider as Thumb).DragDelta -= new DragDeltaEventHandler(RightSlider_DragDelta);
                    (right_slider as Thumb).DragCompleted -= new DragCompletedEventHandler(RightSlider_DragCompleted);

                    (right_slider as Thumb).DragStarted += new DragStartedEventHandler(RightSlider_DragStarted);
                    (right_slider as Thumb).DragDelta += new DragDeltaEventHandler(RightSlider_DragDelta);
                    (right_slider as Thumb).DragCompleted += new DragCompletedEventHandler(RightSlider_DragCompleted);

                    (right_slider as Thumb).ApplyTemplate();
                    right_point = Visual.FindElementByName(right_slider, "SelectionPoint") as FrameworkElement;


                    this.OnEndThumbStyleChanged();
                }
                else
                {
                    right_slider.MouseLeftButtonDown -= new MouseButtonEventHandler(oldstyleRightSlider_MouseLeftButtonDown);
                    right_slider.MouseMove -= new MouseEventHandler(oldstyleRightSlider_MouseMove);
                    right_slider.MouseLeftButtonUp -= new MouseButtonEventHandler(oldstyleRightSlider_MouseLeftButtonUp);

                    right_slider.MouseLeftButtonDown += new MouseButtonEventHandler(oldstyleRightSlider_MouseLeftButtonDown);
                    right_slider.MouseMove += new MouseEventHandler(oldstyleRightSlider_MouseMove);
                    right_slider.MouseLeftButtonUp += new MouseButtonEventHandler(oldstyleRightSlider_MouseLeftButtonUp);
                    right_point = (FrameworkElement)this.GetTemplateChild(orientPrefix + "SelectionEnd_SelectionPoint");
                }


            }

            center_slider = (FrameworkElement)this.GetTemplateChild(orientPrefix + "CenterSlider");


            // Templates may name the band part either CenterSlider or ThumbDrag; the first name
            // takes precedence.
            if (center_slider == null)
            {
                center_slider = (FrameworkElement)this.GetTemplateChild(orientPrefix + "ThumbDrag");
            }

            if (center_slider != null)
            {

                CentreSlider = new OrientExpress(this, center_slider);
                if (center_slider is Thumb)
                {
                    (center_slider as Thumb).DragStarted -= new DragStartedEventHandler(CentreSlider_DragStarted);
                    (center_slider as Thumb).DragDelta -= new DragDeltaEventHandler(CentreSlider_DragDelta);
                    (center_slider as Thumb).DragCompleted -= new DragCompletedEventHandler(CentreSlider_DragCompleted);

                    (center_slider as Thumb).DragStarted += new DragStartedEventHandler(CentreSlider_DragStarted);
                    (center_slider as Thumb).DragDelta += new DragDeltaEventHandler(CentreSlider_DragDelta);
                    (center_slider as Thumb).DragCompleted += new DragCompletedEventHandler(CentreSlider_DragCompleted);


                }
                else
                {
                    center_slider.MouseLeftButtonDown -= new MouseButtonEventHandler(oldstyleCentreSlider_MouseLeftButtonDown);
                    center_slider.MouseLeftButtonUp -= new MouseButtonEventHandler(oldstyleCentreSlider_MouseLeftButtonUp);
                    center_slider.MouseMove -= new MouseEventHandler(oldstyleCentreSlider_MouseMove);

                    center_slider.MouseLeftButtonDown += new MouseButtonEventHandler(oldstyleCentreSlider_MouseLeftButtonDown);
                    center_slider.MouseLeftButtonUp += new MouseButtonEventHandler(oldstyleCentreSlider_MouseLeftButtonUp);
                    center_slider.MouseMove += new MouseEventHandler(oldstyleCentreSlider_MouseMove);
                }
            }


            // The selection points are wrapped last. The drag methods measure the grab offset
            // against them, so a template lacking them leaves those fields unset.
            if (left_point != null)
            {
                LeftSelectionPoint = new OrientExpress(this, left_point);
            }

            if (right_point != null)
                RightSelectionPoint = new OrientExpress(this, right_point);


        }


        /// <summary>
        /// Wraps a template element so its length along the slider can be read or set without
        /// checking orientation. ActualSize reads the laid-out size, while Size reads or writes the
        /// explicit Width or Height.
        /// </summary>
        internal class OrientExpress
        {
            public FrameworkElement HostControl;
            public RangeSlider ParentSlider;


            public OrientExpress(RangeSlider parent, FrameworkElement host)
            {
                HostControl = host;
                ParentSlider = parent;
            }

            public double ActualSize
            {
                get { return ParentSlider.Orientation == Orientation.Horizontal ? HostControl.ActualWidth : HostControl.ActualHeight; }

            }

            public double Size
            {
                get { return ParentSlider.Orientation == Orientation.Horizontal ? HostControl.Width : HostControl.Height; }
                set
                {
                    if (ParentSlider.Orientation == Orientation.Horizontal)
                        HostControl.Width = value;
                    else
                        HostControl.Height = value;
                }

            }

        }
    }


}
