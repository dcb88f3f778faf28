/*
 * Implements a two-handled range slider whose selection exists both as axis values
 * (SelectionStart, SelectionEnd) and as pixel positions along a pluggable ISliderAxis, which
 * converts between the two. The drawn handle positions (_leftValue, _rightValue) and the committed
 * selection positions (_priv_selectionStart, _priv_selectionEnd) are turned by moveThumb into the
 * lengths of two curtain elements that cover the unselected ends. OnApplyTemplate wraps the
 * template parts of the active layout in orientation-aware OrientExpress helpers. The axis's
 * AxisChanged event then validates the axis, marks loading complete, and re-applies or defaults
 * the selection. Dragging the thumb moves both edges together while keeping the number of selected
 * tick marks fixed, raises SelectionChanging and SelectionChanged, and can show a popup tooltip.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using ComponentArt.Win.UI;
using ComponentArt.Win.UI.Utils;
using Visual = ComponentArt.Win.UI.Utils.Visual;

namespace ComponentArt.Win.UI.Input
{
    public abstract class BaseRangeSlider : Control, IControl, IDisposable
    {
        /// <summary>
        /// ContentControl part that hosts Axis; its offset inside MainGrid is the origin that all
        /// handle pixel positions are measured from when the curtains are sized.
        /// </summary>
        internal OrientExpress AxisContainer;
        /// <summary>
        /// Prefixed storyboard template part; animateThumb fills in its key frames and restarts it.
        /// </summary>
        internal Storyboard ResizingAnimation;
        /// <summary>
        /// Thumb part; LeftSelectionPoint and RightSelectionPoint are measured inside it to get the
        /// selection paddings, and the tooltip is anchored to its centre.
        /// </summary>
        internal OrientExpress Thumb;

        /// <summary>
        /// The active layout grid; its length is the total span the right curtain is computed
        /// against, and a lazily created tooltip popup is added to its children.
        /// </summary>
        internal OrientExpress MainGrid;
        /// <summary>
        /// Curtain before the selection start; moveThumb writes its length through
        /// OrientExpress.Size.
        /// </summary>
        internal OrientExpress LeftCurtain;
        /// <summary>
        /// Curtain after the selection end, sized from MainGrid's far edge back to the right
        /// handle.
        /// </summary>
        internal OrientExpress RightCurtain;
        /// <summary>
        /// OnApplyTemplate does not assign these wrappers; ThumbDrag must be set before the drag
        /// handlers run, and both selection points must be set before the padding getters are read.
        /// </summary>
        internal OrientExpress LeftSlider;
        internal OrientExpress RightSlider;
        internal OrientExpress ThumbDrag;
        internal OrientExpress LeftSelectionPoint;
        internal OrientExpress RightSelectionPoint;

        /// <summary>
        /// End key frames whose values and durations animateThumb sets; OnAnimationLengthChanged
        /// resets their durations to AnimationLength.
        /// </summary>
        internal SplineDoubleKeyFrame LeftEndFrame;
        internal SplineDoubleKeyFrame RightEndFrame;

        /// <summary>
        /// Start key frames; animateThumb loads them with the curtains' current lengths so the
        /// animation begins where the curtains are.
        /// </summary>
        internal SplineDoubleKeyFrame LeftStartFrame;
        internal SplineDoubleKeyFrame RightStartFrame;

        public BaseRangeSlider()
        {
        }

        
        /// <summary>
        /// Axis value of the axis's lower bound, or null while no axis is attached.
        /// </summary>
        public object Minimum
        {
            get
            {
                if (Axis != null)
                    return Axis.GetAxisMinimum();
                return null;
            }
        }

        /// <summary>
        /// Axis value of the axis's upper bound, or null while no axis is attached.
        /// </summary>
        public object Maximum
        {
            get
            {
                if (Axis != null)
                    return Axis.GetAxisMaximum();
                return null;
            }
        }

        /// <summary>
        /// Pixel position of the axis minimum, used by moveThumb and GetNearestTickMark as the
        /// lower clamp; it is 0 without an axis.
        /// </summary>
        internal double _minimum
        {
            get
            {
                if (Axis != null)
                {
                    return Axis.GetPositionForAxisValue(Axis.GetAxisMinimum(), SliderAxisValueRangeEdges.AllEdges);
                }
                return 0;
            }
        }

        /// <summary>
        /// Pixel position of the axis maximum, used as the upper clamp; it is 0 without an axis.
        /// </summary>
        internal double _maximum
        {
            get
            {
                if (Axis != null)
                {
                    return Axis.GetPositionForAxisValue(Axis.GetAxisMaximum(), SliderAxisValueRangeEdges.AllEdges);
                }
                return 0;
            }
        }

        #region Events

        /// <summary>
        /// Raised on each drag move that changes the start when IsSelectionChangedWhileDragging is
        /// true, otherwise once on mouse release if the thumb moved.
        /// </summary>
        public event EventHandler<RangeSliderSelectionChangedEventArgs> SelectionChanged;

        /// <summary>
        /// Raised on every drag move that changes the left edge's axis value, whatever
        /// IsSelectionChangedWhileDragging is.
        /// </summary>
        public event EventHandler<RangeSliderSelectionChangedEventArgs> SelectionChanging;

        /// <summary>
        /// Handlers may cancel the tooltip, replace its content, or move it by changing the event
        /// args.
        /// </summary>
        public event EventHandler<RangeSliderBeforeTooltipShownEventArgs> BeforeTooltipShown;

        internal void FireSelectionChangedEvent(RangeSliderSelectionChangedEventArgs e)
        {
            if (SelectionChanged != null)
                SelectionChanged(this, e);
        }

        internal void FireSelectionChangingEvent(RangeSliderSelectionChangedEventArgs e)
        {
            if (SelectionChanging != null)
                SelectionChanging(this, e);
        }

        internal void FireBeforeTooltipShownEvent(RangeSliderBeforeTooltipShownEventArgs e)
        {
            if (BeforeTooltipShown != null)
                BeforeTooltipShown(this, e);
        }

        #endregion


        #region Selection Start

        /// <summary>
        /// Pixel position of the committed start. Once the axis is initialized, the setter stores a
        /// position only if the axis maps it to a non-null value, and then pushes that value into
        /// SelectionStart. That property callback converts it back to pixels and re-enters this
        /// setter; the cycle settles because WPF raises no change callback when a dependency
        /// property is set to an equal value.
        /// </summary>
        internal double _selectionStart
        {
            get
            {
                return _priv_selectionStart;
            }
            set
            {
                if (_priv_selectionStart != value)
                {
                    // Before the axis is ready there is nothing to convert, so the raw pixel is
                    // kept and applied once AxisChanged re-runs OnSelectionStartChanged.
                    if (_axisInitialized)
                    {
                        object axisValueAtPosition = Axis.GetAxisValue(value);
                        if (axisValueAtPosition != null)
                        {
                            _priv_selectionStart = value;
                            SelectionStart = axisValueAtPosition;
                        }
                    }
                    else
                    {
                        _priv_selectionStart = value;
                    }
                }
            }
        }


        /// <summary>
        /// Public start of the selection as an axis value; setting it moves the left handle once
        /// loading is complete and the axis is valid.
        /// </summary>
        public object SelectionStart
        {
            get { return GetValue(SelectionStartProperty); }
            set { SetValue(SelectionStartProperty, value); }
        }
        public static readonly DependencyProperty SelectionStartProperty =
            DependencyProperty.Register("SelectionStart", typeof(object), typeof(BaseRangeSlider), new PropertyMetadata(new PropertyChangedCallback(OnSelectionStartPropertyChanged)));

        /// <summary>
        /// Marks that SelectionStart has been set, then moves the handle to match.
        /// </summary>
        private static void OnSelectionStartPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BaseRangeSlider s = d as BaseRangeSlider;
            if (s != null)
            {
                s.localValueForSelectionStart = true;
                s.OnSelectionStartChanged();
                s.OnPropertyChanged("SelectionStart");
            }
        }

        /// <summary>
        /// Converts SelectionStart to pixels with the start edge of the axis value. A position the
        /// axis cannot place resets SelectionStart to the axis minimum, which re-enters this
        /// method. Otherwise the thumb moves only when the rounded pixel differs from the drawn
        /// left handle; for example, 120.3 and 119.8 both round to 120, so nothing is redrawn.
        /// </summary>
        internal void OnSelectionStartChanged()
        {
            if (_loadingComplete && _axisInitialized)
            {
                _selectionStart = Axis.GetPositionForAxisValue(SelectionStart, SliderAxisValueRangeEdges.StartEdge); 

                if (!isValidPosition(_selectionStart))
                {
                    SelectionStart = Axis.GetAxisMinimum();
                }
                else
                {
                    if (Math.Round(_selectionStart) != Math.Round(_leftValue))
                        moveThumb(_selectionStart, _selectionEnd, true);
                }
            }
        }

        /// <summary>
        /// A position is usable only if it is finite and not negative: NaN, either infinity and
        /// -0.5 fail, while 0 passes.
        /// </summary>
        internal bool isValidPosition(double pixel)
        {
            return (
                !Double.IsNaN(pixel)
                && !Double.IsInfinity(pixel)
                && !Double.IsNegativeInfinity(pixel)
                && !Double.IsPositiveInfinity(pixel)
                && !(pixel < 0)
            );
        }

        #endregion

        /// <summary>
        /// Orders two axis values by their rounded pixel positions, so values falling on the same
        /// pixel compare equal; every pair compares equal while the axis is uninitialized.
        /// </summary>
        internal int compareAxisValues(object x, object y)
        {
            if (!_axisInitialized)
                return 0;
            return Math.Round(Axis.GetPositionForAxisValue(x, SliderAxisValueRangeEdges.AllEdges)).CompareTo(Math.Round(Axis.GetPositionForAxisValue(y, SliderAxisValueRangeEdges.AllEdges)));
        }


        #region Selection End

        /// <summary>
        /// Pixel position of the committed end; it mirrors _selectionStart and pushes accepted
        /// positions into SelectionEnd.
        /// </summary>
        internal double _selectionEnd
        {
            get
            {
                return _priv_selectionEnd;
            }
            set
            {
                if (_priv_selectionEnd != value)
                {
                    if (_axisInitialized)
                    {
                        object axisValueAtPosition = Axis.GetAxisValue(value);
                        if (axisValueAtPosition != null)
                        {
                            _priv_selectionEnd = value;
                            SelectionEnd = axisValueAtPosition;
                        }
                    }
                    else
                    {
                        _priv_selectionEnd = value;
                    }
                }
            }
        }
        
        /// <summary>
        /// Public end of the selection as an axis value; it mirrors SelectionStart.
        /// </summary>
        public object SelectionEnd
        {
            get { return GetValue(SelectionEndProperty); }
            set { SetValue(SelectionEndProperty, value); }
        }
        public static readonly DependencyProperty SelectionEndProperty =
            DependencyProperty.Register("SelectionEnd", typeof(object), typeof(BaseRangeSlider), new PropertyMetadata(new PropertyChangedCallback(OnSelectionEndPropertyChanged)));

        /// <summary>
        /// Marks that SelectionEnd has been set, then moves the handle to match.
        /// </summary>
        private static void OnSelectionEndPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BaseRangeSlider s = d as BaseRangeSlider;
            if (s != null)
            {
                s.localValueForSelectionEnd = true;
                s.OnSelectionEndChanged();
                s.OnPropertyChanged("SelectionEnd");
            }
        }

        /// <summary>
        /// Converts SelectionEnd to pixels with the end edge of the axis value. An unplaceable
        /// value resets SelectionEnd to the axis maximum, and a value on the same rounded pixel as
        /// the drawn right handle causes no move.
        /// </summary>
        internal void OnSelectionEndChanged()
        {
             if (_loadingComplete && _axisInitialized)
            {
                    _selectionEnd = Axis.GetPositionForAxisValue(SelectionEnd, SliderAxisValueRangeEdges.EndEdge);
                if (!isValidPosition(_selectionEnd))
                {
                    SelectionEnd = Axis.GetAxisMaximum();
                }
                else
                {
                    if (Math.Round(_selectionEnd) != Math.Round(_rightValue))
                        moveThumb(_selectionStart, _selectionEnd, true);
                }
            }
        }

        #endregion

        #region ShowTooltip
        /// <summary>
        /// Off by default; when off, displayTooltip only hides the popup.
        /// </summary>
        public bool ShowTooltip
        {
            get { return (bool)GetValue(ShowTooltipProperty); }
            set { SetValue(ShowTooltipProperty, value); }
        }
        public static readonly DependencyProperty ShowTooltipProperty =
            DependencyProperty.Register("ShowTooltip", typeof(bool), typeof(BaseRangeSlider), new PropertyMetadata(false, new PropertyChangedCallback(OnShowTooltipPropertyChanged)));

        private static void OnShowTooltipPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BaseRangeSlider s = d as BaseRangeSlider;
            if (s != null)
            {
                s.OnPropertyChanged("ShowTooltip");
            }
        }

        #endregion

        /// <summary>
        /// Either the template's ToolTipPopup part or a popup created on first use inside MainGrid.
        /// </summary>
        private Popup _tooltip = null;

        /// <summary>
        /// Builds or reuses the popup and its ContentControl and computes a default position next
        /// to the thumb. It then lets BeforeTooltipShown cancel, reposition or replace the content.
        /// Offsets are made relative to MainGrid, and the popup is re-laid out for replaced content
        /// along any axis the handler left untouched.
        /// </summary>
        internal void displayTooltip(object content, Point thumbCenterPos, Point mousePos, RangeSliderDragPoint dragPoint)
        {
            if (content == null || !ShowTooltip)
            {
                hideTooltip();
                return;
            }
            if (_tooltip == null)
            {
                _tooltip = new Popup();
                (MainGrid.HostControl as System.Windows.Controls.Grid).Children.Add(_tooltip);
            }
            ContentControl cc;
            if (_tooltip.Child == null)
            {
                cc = new ContentControl();
                cc.Background = new SolidColorBrush(Color.FromArgb(255, 255, 255, 128));
            }
            else
            {
                cc = (_tooltip.Child as ContentControl);
            }
            cc.Content = content;
            _tooltip.Child = cc;
            // Removing the handler before adding it keeps exactly one subscription, although this
            // runs on every call.
            cc.SizeChanged -= new SizeChangedEventHandler(child_SizeChanged);
            cc.SizeChanged += new SizeChangedEventHandler(child_SizeChanged);

            // Measuring briefly opens and closes the popup, so the popup is reopened at the end of
            // this method.
            Size toolTipSize = getTooltipSize(_tooltip);

            Point pointFromScreen;
            pointFromScreen = new Point();
            // Horizontal places the tooltip centred above the thumb with a 10-pixel gap, vertical
            // places it to the left and vertically centred. With a thumb centre at (200, 40) and a
            // 60x20 tooltip, the horizontal position is (170, 10).
            if (Orientation == System.Windows.Controls.Orientation.Horizontal)
            {
                pointFromScreen.X = thumbCenterPos.X - toolTipSize.Width / 2;
                pointFromScreen.Y = thumbCenterPos.Y - toolTipSize.Height - 10;
            }
            else
            {
                pointFromScreen.X = thumbCenterPos.X - toolTipSize.Width - 10;
                pointFromScreen.Y = thumbCenterPos.Y - toolTipSize.Height / 2;
            }


            // The args carry the computed position so a handler can read it or overwrite it.
            RangeSliderBeforeTooltipShownEventArgs args = new RangeSliderBeforeTooltipShownEventArgs(content, new Point(pointFromScreen.X, pointFromScreen.Y), mousePos, dragPoint);
            FireBeforeTooltipShownEvent(args);
            if (args.Cancel || args.TooltipContent == null)
            {
                hideTooltip();
                return;
            }

            // The thumb centre and MainGrid's origin are both taken with PositionRelativeTo(...,
            // null), so subtracting gives offsets relative to the grid that hosts the popup.
            Point pointRelativeToMainGrid = Visual.PositionRelativeTo(MainGrid.HostControl as System.Windows.FrameworkElement, null);
            _tooltip.HorizontalOffset = args.Position.X - pointRelativeToMainGrid.X;
            _tooltip.VerticalOffset = args.Position.Y - pointRelativeToMainGrid.Y;

            // The content might have changed.
            if (args.TooltipContent != content)
            {
                // The recomputation below runs only if the handler kept the computed position
                // along the slider's axis; a handler-chosen cross-axis position is also kept.
                cc.Content = args.TooltipContent;

                // If the position was left as computed, compute it again for the new content.
                if ((args.Position.X == pointFromScreen.X && Orientation == System.Windows.Controls.Orientation.Horizontal)
                        || (args.Position.Y == pointFromScreen.Y && Orientation == System.Windows.Controls.Orientation.Vertical))
                {

                    // Re-measures the popup, because the replacement content can be a different
                    // size from the original.
                    toolTipSize = getTooltipSize(_tooltip);
                    if (Orientation == System.Windows.Controls.Orientation.Horizontal)
                    {
                        _tooltip.HorizontalOffset = thumbCenterPos.X - toolTipSize.Width / 2 - pointRelativeToMainGrid.X;
                        if (pointFromScreen.Y == args.Position.Y)
                            _tooltip.VerticalOffset = thumbCenterPos.Y - toolTipSize.Height - 10 - pointRelativeToMainGrid.Y;
                    }
                    else
                    {
                        _tooltip.VerticalOffset = thumbCenterPos.Y - toolTipSize.Height / 2 - pointRelativeToMainGrid.Y;
                        if (pointFromScreen.X == args.Position.X)
                            _tooltip.HorizontalOffset = thumbCenterPos.X - toolTipSize.Width - 10 - pointRelativeToMainGrid.X;

                    }
                }
            }

            // Opening is the last step, so a cancelled or hidden tooltip never flashes at a stale
            // position.
            _tooltip.IsOpen = true;
        }


        /// <summary>
        /// Uses the popup's measured size; if the width comes back 0, it substitutes a width
        /// measured from the content's text and keeps the measured height.
        /// </summary>
        private Size getTooltipSize(Popup p)
        {
            Size s = popupSize(p);
            Tools.DebugPrint("Tooltip size: {0}", s);
            if (s.Width == 0)
                s.Width = MeasureString((_tooltip.Child as ContentControl).Content.ToString());
            return s;
        }

        /// <summary>
        /// Only logs size transitions for diagnostics.
        /// </summary>
        void child_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Tools.DebugPrint("From {0} to {1}", e.PreviousSize, e.NewSize);
        }

        private double MeasureString(string text)
        {
            TextBlock tb = new TextBlock()
            {
                FontFamily = this.FontFamily,
                FontSize = this.FontSize,
                Text = text
            };
            return tb.ActualWidth;
        }

        /// <summary>
        /// Opens the popup with zero height so the child can be measured against unbounded space.
        /// It then closes the popup and restores an automatic height. A missing popup or child
        /// gives 0x0.
        /// </summary>
        internal Size popupSize(Popup popup)
        {
            if (popup == null || popup.Child == null)
                return new Size(0, 0);
            popup.Height = 0;
            popup.IsOpen = true;
            (popup.Child as FrameworkElement).Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            Size result = (popup.Child as FrameworkElement).DesiredSize;
            popup.IsOpen = false;
            popup.Height = Double.NaN;
            return result;
        }

        /// <summary>
        /// Forces a layout pass and returns the actual size. If the element still reports 0x0, as
        /// it does before being laid out, it returns the element's desired size under an unbounded
        /// measure instead.
        /// </summary>
        internal Size getElementSize(FrameworkElement el)
        {
            if (el == null)
                return new Size(0, 0);
            el.UpdateLayout();
            if (el.ActualHeight == 0 && el.ActualWidth == 0)
            {
                el.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                return el.DesiredSize;
            }
            return new Size(el.ActualWidth, el.ActualHeight);
        }


        /// <summary>
        /// Closes the popup but keeps it and its content for reuse.
        /// </summary>
        internal void hideTooltip()
        {
            if (_tooltip != null)
                _tooltip.IsOpen = false;

        }

        #region IsSelectionChangedWhileDragging
        /// <summary>
        /// True by default. When true, moveThumb commits the snapped selection on every drag step
        /// and SelectionChanged fires during the drag. When false, the selection is committed and
        /// reported on mouse release.
        /// </summary>
        public bool IsSelectionChangedWhileDragging
        {
            get { return (bool)GetValue(IsSelectionChangedWhileDraggingProperty); }
            set { SetValue(IsSelectionChangedWhileDraggingProperty, value); }
        }
        public static readonly DependencyProperty IsSelectionChangedWhileDraggingProperty =
            DependencyProperty.Register("IsSelectionChangedWhileDragging", typeof(bool), typeof(BaseRangeSlider), new PropertyMetadata(true, new PropertyChangedCallback(OnIsSelectionChangedWhileDraggingPropertyChanged)));

        private static void OnIsSelectionChangedWhileDraggingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BaseRangeSlider s = d as BaseRangeSlider;
            if (s != null)
            {
                s.OnPropertyChanged("IsSelectionChangedWhileDragging");
            }
        }

        #endregion

        

        /// <summary>
        /// Counts tick marks from the axis value at the left position up to, but not including, the
        /// first one at or past the right position by rounded pixel. With ticks at 0, 50, 100 and
        /// 150, the positions 0 and 100 give 2 (ticks 0 and 50). The walk stops early if the axis
        /// returns null.
        /// </summary>
        internal int SelectedTickMarksCount(double leftValue, double rightValue)
        {
            if (!_axisInitialized)
                return 0;
            object axisValueAtLeft = Axis.GetAxisValue(leftValue);
            object axisValueAtRight = Axis.GetAxisValue(rightValue);

            int selectedTicks = 0;
            for (object a = axisValueAtLeft; a != null && compareAxisValues(a, axisValueAtRight) == -1; a = Axis.GetAxisValue(a, SliderTickMarkTraversalDirection.Up, SliderTickMarkKind.AnyKind))
            {
                selectedTicks++;
            }
            return selectedTicks;
        }


        #region Thumb Distance Related Calculations
        
        /// <summary>
        /// Steps forward one tick mark at a time, distance times; a distance of zero or less
        /// returns from unchanged.
        /// </summary>
        internal double GetNextTickMarkFrom(double from, int distance)
        {
            double nextTickMark = from;
            for (int i=0; i<distance; i++) 
            {
                nextTickMark = NextTickMark(nextTickMark);
            }
            return nextTickMark;
        }

        /// <summary>
        /// Steps backward one tick mark at a time, distance times.
        /// </summary>
        internal double GetPrevTickMarkFrom(double from, int distance)
        {
            double prevTickMark = from;
            for (int i=0; i<distance; i++) 
            {
                prevTickMark = PrevTickMark(prevTickMark);
            }
            return prevTickMark;
        }

        /// <summary>
        /// Maps the pixel to an axis value, asks the axis for the tick below it, and maps that tick
        /// back to a pixel over all edges.
        /// </summary>
        internal double PrevTickMark(double point)
        {
            return Axis.GetPositionForAxisValue(Axis.GetAxisValue(Axis.GetAxisValue(point), SliderTickMarkTraversalDirection.Down, SliderTickMarkKind.AnyKind), SliderAxisValueRangeEdges.AllEdges);
        }

        /// <summary>
        /// Same round trip as PrevTickMark, but moving up to the next tick.
        /// </summary>
        internal double NextTickMark(double point)
        {
            return Axis.GetPositionForAxisValue(Axis.GetAxisValue(Axis.GetAxisValue(point), SliderTickMarkTraversalDirection.Up, SliderTickMarkKind.AnyKind), SliderAxisValueRangeEdges.AllEdges);
        }

        #endregion

        #region SnapThreshold
        /// <summary>
        /// Distance in pixels, 10 by default, within which a dragged edge is drawn on its nearest
        /// tick instead of where the pointer put it.
        /// </summary>
        public double SnapThreshold
        {
            get { return (double)GetValue(SnapThresholdProperty); }
            set { SetValue(SnapThresholdProperty, value); }
        }
        public static readonly DependencyProperty SnapThresholdProperty =
            DependencyProperty.Register("SnapThreshold", typeof(double), typeof(BaseRangeSlider), new PropertyMetadata(10.0));
        #endregion

        /// <summary>
        /// Snaps by round-tripping the pixel through the axis, so the result is wherever the axis
        /// places the value at x. Negative or NaN results clamp to _minimum, and results past
        /// _maximum or infinite clamp to _maximum. NaN is returned while the axis is uninitialized.
        /// </summary>
        internal double GetNearestTickMark(double x)
        {
            if (_axisInitialized)
            {
                double axisValue = Axis.GetPositionForAxisValue(Axis.GetAxisValue(x), SliderAxisValueRangeEdges.AllEdges);
                if (axisValue < 0 || axisValue == Double.NegativeInfinity || Double.IsNaN(axisValue))
                    return _minimum;
                else if (axisValue > _maximum || axisValue == Double.PositiveInfinity || Double.IsInfinity(axisValue))
                    return _maximum;
                else
                {
                    return axisValue;
                }
            }
            return Double.NaN;
        }

        /// <summary>
        /// Inclusive check: a point at 107 with a snap point at 100 and the default threshold of 10
        /// is within range.
        /// </summary>
        internal bool IsWithinSnapThreshold(double point, double snapPoint)
        {
            return Math.Abs(point - snapPoint) <= SnapThreshold;
        }

        /// <summary>
        /// Clamps the edges, keeps them at least one tick interval apart, snaps each edge that
        /// moved, commits the selection while dragging if enabled, and resizes the curtains. It is
        /// a no-op until loading is complete and the axis is valid.
        /// </summary>
        internal void moveThumb(double newLeftValue, double newRightValue, bool snap)
        {
            if (!_loadingComplete || !_axisInitialized)
                return;

            if (newLeftValue < _minimum)
            {
                newLeftValue = _minimum;
            }

            // With the left edge at 100 and the next tick at 150, the minimum gap is 50, and the
            // 0.4 tolerance lets 49.6 pass. A right edge at 140 is too close. If the right edge
            // equals the committed end, the left edge is pulled back one tick from it; otherwise,
            // if the left edge did not move, the right edge is pushed one tick past it.
            if (((newRightValue - newLeftValue) < (minThumbSelectionFrom(newLeftValue) - 0.4)
                || newLeftValue > newRightValue))
            {
                if (_selectionEnd == newRightValue)
                {
                    newLeftValue = PrevTickMark(newRightValue);
                }
                else if (_leftValue == newLeftValue)
                {
                    newRightValue = NextTickMark(newLeftValue);
                }
            }

            // processedNewLeftValue is where the left handle is drawn; it may differ from the
            // committed selection start.
            double processedNewLeftValue = newLeftValue;
            double prospectiveLeftSnapPoint = GetNearestTickMark(newLeftValue);

            ///////
            /// Left handle
            ///////
            // Only check if round(_leftValue) != round(newLeftValue). Otherwise, we ignore all other checks.
            bool leftHandleMoved = Math.Abs(Math.Round(_leftValue) - Math.Round(newLeftValue)) > 0.1;
            // Only an edge whose rounded pixel changed is snapped. Its drawn position jumps to the
            // nearest tick only within SnapThreshold, but the committed start always takes that
            // nearest tick. For example, a left edge at 107 is drawn at 100, while one at 125
            // stays at 125 and still commits the tick the axis resolves it to.
            if (snap)
            {
                if (leftHandleMoved)
                {
                    if (prospectiveLeftSnapPoint < _minimum)
                        prospectiveLeftSnapPoint = _minimum;
                    if (IsWithinSnapThreshold(newLeftValue, prospectiveLeftSnapPoint))
                    {
                        processedNewLeftValue = prospectiveLeftSnapPoint;
                    }
                    if (IsSelectionChangedWhileDragging && prospectiveLeftSnapPoint != _selectionStart)
                    {
                        // Going through the setter also updates SelectionStart, which is how a
                        // drag changes the public selection.
                        _selectionStart = prospectiveLeftSnapPoint;
                    }
                }
            }

            // The right edge is clamped to the axis end only after the left edge is processed, so
            // the left-side checks see the unclamped right value.
            if (newRightValue > _maximum)
            {
                newRightValue = _maximum;
            }


            ///////
            /// Right handle
            ///////
            prospectiveLeftSnapPoint = GetNearestTickMark(newRightValue);
            // The snap point for the right edge reuses the prospectiveLeftSnapPoint variable.
            double processedNewRightValue = newRightValue;
            // Only check if round(_rightValue) != round(newRightValue). Otherwise, we ignore all other checks.

            bool rightHandleMoved = Math.Abs(Math.Round(_rightValue) - Math.Round(newRightValue)) > 0.1;

            // Mirrors the left-handle snapping for the right edge, including committing
            // SelectionEnd while dragging.
            if (snap)
            {
                if (rightHandleMoved)
                {
                    if (prospectiveLeftSnapPoint > _maximum)
                        prospectiveLeftSnapPoint = _maximum;


                    if (IsWithinSnapThreshold(newRightValue, prospectiveLeftSnapPoint))
                    {
                        processedNewRightValue = prospectiveLeftSnapPoint;
                    }
                    if (IsSelectionChangedWhileDragging && prospectiveLeftSnapPoint != _selectionEnd)
                    {
                        _selectionEnd = prospectiveLeftSnapPoint;
                    }
                }
            }


            ///////
            /// Calculating padding + resizing curtains
            ///////
            if (rightHandleMoved)
            {
                // The right curtain runs from the right handle to the grid's far end: grid length
                // minus the axis offset, handle position and right selection padding. Its lower
                // bound is the length at _maximum. With a 500 grid, 20 offset, 440 maximum and 6
                // padding, the floor is 34, and a handle at 300 gives 174.
                double rightPadding = Math.Max(0, MainGrid.ActualSize
                   - orientationPoint(Visual.PositionRelativeTo(AxisContainer.HostControl as System.Windows.FrameworkElement, MainGrid.HostControl as System.Windows.FrameworkElement))
                   - (_maximum) - rightSelectionPadding);
                RightCurtain.Size = Math.Max(rightPadding, MainGrid.ActualSize
                   - orientationPoint(Visual.PositionRelativeTo(AxisContainer.HostControl as System.Windows.FrameworkElement, MainGrid.HostControl as System.Windows.FrameworkElement))
                   - processedNewRightValue - rightSelectionPadding);
                // The drawn right position updates only when the handle moved, keeping the
                // rounded-pixel comparison above meaningful on the next call.
                _rightValue = processedNewRightValue;
            }

            if (leftHandleMoved)
            {
                // The left curtain spans the axis offset plus the handle position minus the left
                // selection padding, and is never shorter than the same length at _minimum. With a
                // 20 offset, minimum 0 and padding 6, the floor is 14, and a handle at 100 gives
                // 114.
                _leftValue = processedNewLeftValue;
                double leftPadding = Math.Max(0, orientationPoint(Visual.PositionRelativeTo(AxisContainer.HostControl as System.Windows.FrameworkElement, MainGrid.HostControl as System.Windows.FrameworkElement)) + _minimum - leftSelectionPadding);
                LeftCurtain.Size = Math.Max(leftPadding, orientationPoint(Visual.PositionRelativeTo(AxisContainer.HostControl as System.Windows.FrameworkElement, MainGrid.HostControl as System.Windows.FrameworkElement)) + processedNewLeftValue - leftSelectionPadding);
            }
        }

        /// <summary>
        /// Distance from RightSelectionPoint to the thumb's far end, so the right curtain stops
        /// where the thumb marks the selection end instead of at the thumb's edge.
        /// </summary>
        internal double rightSelectionPadding
        {
            get
            {
                return Thumb.ActualSize -
                    orientationPoint(Visual.PositionRelativeTo(RightSelectionPoint.HostControl as System.Windows.FrameworkElement, Thumb.HostControl as System.Windows.FrameworkElement));
            }
        }

        /// <summary>
        /// Offset of LeftSelectionPoint from the thumb's start, subtracted so the left curtain ends
        /// at the thumb's marked selection start.
        /// </summary>
        internal double leftSelectionPadding
        {
            get
            {
                return orientationPoint(Visual.PositionRelativeTo(LeftSelectionPoint.HostControl as System.Windows.FrameworkElement, Thumb.HostControl as System.Windows.FrameworkElement));
            }
        }
        

        #region AnimateSnaps
        public bool AnimateSnaps
        {
            get { return (bool)GetValue(AnimateSnapsProperty); }
            set { SetValue(AnimateSnapsProperty, value); }
        }
        public static readonly DependencyProperty AnimateSnapsProperty =
            DependencyProperty.Register("AnimateSnaps", typeof(bool), typeof(BaseRangeSlider), new PropertyMetadata(false));
        #endregion

        #region AnimationLength
        /// <summary>
        /// Duration in milliseconds, 200 by default, for full-length curtain animations.
        /// </summary>
        public int AnimationLength
        {
            get { return (int)GetValue(AnimationLengthProperty); }
            set { SetValue(AnimationLengthProperty, value); }
        }
        public static readonly DependencyProperty AnimationLengthProperty =
            DependencyProperty.Register("AnimationLength", typeof(int), typeof(BaseRangeSlider), new PropertyMetadata(200, new PropertyChangedCallback(OnAnimationLengthPropertyChanged)));

        private static void OnAnimationLengthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BaseRangeSlider s = d as BaseRangeSlider;
            if (s != null)
            {
                s.OnAnimationLengthChanged();
            }
        }
        #endregion

        #region SelectionBackground
        public Brush SelectionBackground
        {
            get { return (Brush)(GetValue(SelectionBackgroundProperty)); }
            set { SetValue(SelectionBackgroundProperty, value); }
        }
        public static readonly DependencyProperty SelectionBackgroundProperty =
            DependencyProperty.Register("SelectionBackground", typeof(Brush), typeof(BaseRangeSlider), new PropertyMetadata(new PropertyChangedCallback(OnSelectionBackgroundPropertyChanged)));

        private static void OnSelectionBackgroundPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BaseRangeSlider s = d as BaseRangeSlider;
            if (s != null)
            {
                s.OnSelectionBackgroundChanged();
                s.OnPropertyChanged("SelectionBackground");
            }
        }

        private void OnSelectionBackgroundChanged()
        {
        }

        #endregion

        /// <summary>
        /// Also called once when the first AxisChanged arrives, so end frames taken from the
        /// template get the current duration.
        /// </summary>
        private void OnAnimationLengthChanged()
        {
            if (LeftEndFrame != null)
                LeftEndFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(AnimationLength));
            if (RightEndFrame != null)
                RightEndFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(AnimationLength));
        }

        private void sb_Completed(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Stops any running resize animation, optionally snaps both targets to ticks, and animates
        /// the curtains from their current lengths to the new edge positions. The right target is
        /// the grid length minus the position and padding. Only the curtains animate; _leftValue
        /// and _rightValue are left unchanged.
        /// </summary>
        internal void animateThumb(double newLeftValue, double newRightValue, bool snap)
        {
            if (!_loadingComplete || !_axisInitialized) return;

            if (ResizingAnimation.GetCurrentState() == System.Windows.Media.Animation.ClockState.Active)
                ResizingAnimation.Stop();

            if (snap)
            {
                newLeftValue = GetNearestTickMark(newLeftValue);
                newRightValue = GetNearestTickMark(newRightValue);
            }

            LeftEndFrame.Value = newLeftValue - leftSelectionPadding;
            // The duration is based on the drawn left position before this move, so short hops
            // finish faster than long ones.
            LeftEndFrame.KeyTime = AnimationTimeForConstantSpeed(_leftValue, newLeftValue);

            LeftStartFrame.Value = LeftCurtain.ActualSize;
            RightStartFrame.Value = RightCurtain.ActualSize;

            RightEndFrame.Value = MainGrid.ActualSize -
                          newRightValue - rightSelectionPadding;
            
            RightEndFrame.KeyTime = AnimationTimeForConstantSpeed(_rightValue, newRightValue);
            
            ResizingAnimation.Begin();
        }

        /// <summary>
        /// A move that is non-zero but shorter than half the tick interval at _leftValue gets a
        /// proportional duration truncated to whole milliseconds. With a length of 200, an interval
        /// of 50 and a distance of 20, that is 200*20/50/1.5, or 53 ms; anything else takes the
        /// full AnimationLength.
        /// </summary>
        private KeyTime AnimationTimeForConstantSpeed(double startValue, double endValue)
        {
            // 1/2 because the cubic function has a centre point of retardation to accomodate for gradual acceleration + deceleration
            // 1/1.5 is used because the cubic X = Y function has a ratio of 1.5 - which accounts for retardation.
            if (startValue != endValue && (Math.Abs(startValue - endValue) < minThumbSelectionFrom(_leftValue) / 2))
            {
                return KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(
                    (int)(AnimationLength * Math.Abs(startValue - endValue) / minThumbSelectionFrom(_leftValue) 
                    / 1.5)));
            }
            return KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(AnimationLength));
        }

        /// <summary>
        /// Snaps the position first, then returns the distance to the following tick: 103 snaps to
        /// 100, the next tick is 150, so the result is 50.
        /// </summary>
        internal double minThumbSelectionFrom(double leftValue)
        {
            leftValue = GetNearestTickMark(leftValue);
            return NextTickMark(leftValue) - leftValue;
        }

        /// <summary>
        /// Pointer offset from LeftSelectionPoint at press time; subtracting it from later pointer
        /// positions keeps the grabbed spot under the cursor.
        /// </summary>
        internal double thumbMousePos;
        private double prevMousePos;
        /// <summary>
        /// Left handle position at press time, used on release to tell whether the thumb moved and
        /// to rebuild the old range.
        /// </summary>
        internal double startingValue;

        /// <summary>
        /// Starts a whole-thumb drag only when the axis is valid. It captures the mouse so moves
        /// outside the control still arrive, leaves the event unhandled so it keeps routing, and
        /// records how many ticks are selected so MouseMove can keep that count.
        /// </summary>
        internal void ThumbDrag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!_axisInitialized)
                return;
            scrubberMouseDown = true;
            ThumbDrag.HostControl.CaptureMouse();
            e.Handled = false;
            thumbMousePos = orientationPoint(e.GetPosition(LeftSelectionPoint.HostControl as System.Windows.FrameworkElement));
            startingValue = _leftValue;
            startingSelectedTickMarkCount = SelectedTickMarksCount(_leftValue, _rightValue);

            prevMousePos = orientationPoint(e.GetPosition(AxisContainer.HostControl as System.Windows.FrameworkElement));

            if (ShowTooltip)
            {
                Point p = Visual.PositionRelativeTo(Thumb.HostControl as System.Windows.FrameworkElement, null);

                if (Orientation == System.Windows.Controls.Orientation.Horizontal)
                {
                    p.X += Thumb.ActualSize / 2;
                }
                else
                {
                    p.Y += Thumb.ActualSize / 2;
                }
                // Shows the current range as "start – end" centred on the thumb.
                displayTooltip(string.Format("{0} – {1}", SelectionStart, SelectionEnd), p, e.GetPosition(null), RangeSliderDragPoint.WholeSlider);
            }
        }

        /// <summary>
        /// Picks the coordinate that runs along the slider: X for horizontal, Y for vertical.
        /// </summary>
        internal double orientationPoint(Point p)
        {
            if (Orientation == System.Windows.Controls.Orientation.Horizontal)
                return p.X;
            return p.Y;
        }


        /// <summary>
        /// Ends the drag even if the press was ignored. If the left edge is off a tick, both edges
        /// are snapped. When selection is not committed during drags, it is committed now and
        /// SelectionChanged fires if the thumb moved. The old end is passed as a pixel rebuilt from
        /// the unchanged width: a start of 100 and a final range of 150 to 250 give 200.
        /// </summary>
        internal void ThumbDrag_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            scrubberMouseDown = false;

            ThumbDrag.HostControl.ReleaseMouseCapture();
            e.Handled = false;
            double leftSnapPoint = GetNearestTickMark(_leftValue);
            double rightSnapPoint = GetNearestTickMark(_rightValue);
            if (leftSnapPoint != _leftValue)
                moveThumb(leftSnapPoint, rightSnapPoint, true);
            if (!IsSelectionChangedWhileDragging)
            {
                _selectionStart = _leftValue;
                _selectionEnd = _rightValue;
                if (SelectionChanged != null)
                {
                    if (startingValue != _leftValue)
                        SelectionChanged(this, new RangeSliderSelectionChangedEventArgs(startingValue, SelectionStart, _rightValue - _leftValue + startingValue, SelectionEnd));
                }
            }
            hideTooltip();
        }

        /// <summary>
        /// Ignores moves that would push the left edge below the axis start. Near a tick, the left
        /// edge snaps and the right edge sits the starting tick count ahead. Otherwise the right
        /// edge is interpolated: ticks every 50, a count of 2 and a left edge at 125 give prevTick
        /// 100, base 200, ratio 0.5 and a right edge at 225.
        /// </summary>
        internal void ThumbDrag_MouseMove(object sender, MouseEventArgs e)
        {
            if (scrubberMouseDown == true)
            {
                double currentPointerPosition = orientationPoint(e.GetPosition(AxisContainer.HostControl as System.Windows.FrameworkElement));
                double leftValueAfterMove = currentPointerPosition - thumbMousePos;

                if (leftValueAfterMove < _minimum)
                    return;

                double rightValueAfterMove;

                double prospectiveRightSnapPoint = GetNearestTickMark(leftValueAfterMove);

                if (IsWithinSnapThreshold(leftValueAfterMove, prospectiveRightSnapPoint))
                {
                    rightValueAfterMove = GetNextTickMarkFrom(prospectiveRightSnapPoint, startingSelectedTickMarkCount);
                    // Drops the move when the axis cannot supply the same number of ticks from the
                    // new start, for example near the top of the axis.
                    if (SelectedTickMarksCount(prospectiveRightSnapPoint, rightValueAfterMove) != startingSelectedTickMarkCount)
                        return;
                }
                else
                {
                    double prevTickMark = PrevTickMark(leftValueAfterMove);
                    double newRightValue = GetNextTickMarkFrom(prevTickMark, startingSelectedTickMarkCount);
                    double nextTickMarkAfterPrevTickMark = NextTickMark(prevTickMark);
                    double nextTickMarkAfterRightValue = NextTickMark(newRightValue);
                    // Drops the move when the interpolation's end ticks would not span the
                    // starting tick count.
                    if (SelectedTickMarksCount(nextTickMarkAfterPrevTickMark, nextTickMarkAfterRightValue) != startingSelectedTickMarkCount)
                        return;
                    double ratio = (leftValueAfterMove - prevTickMark) / (nextTickMarkAfterPrevTickMark - prevTickMark);
                    double diff = nextTickMarkAfterRightValue - newRightValue;
                    rightValueAfterMove = newRightValue + (diff * ratio);
                }

                // Captures the pre-move left axis value and committed end so the events report
                // both sides of the change.
                object startingLeftValue = Axis.GetAxisValue(_leftValue);
                object rightValue = SelectionEnd;
                moveThumb(leftValueAfterMove, rightValueAfterMove, true);
                object boundLeftValue = Axis.GetAxisValue(_leftValue);
                object boundRightvalue = Axis.GetAxisValue(_rightValue);
                // Events fire only when the left edge's axis value lands on a different rounded
                // pixel. SelectionChanged reports the committed values, which moveThumb has just
                // updated while dragging.
                if (compareAxisValues(startingLeftValue, boundLeftValue) != 0)
                {
                    // fire event
                    FireSelectionChangingEvent(
                        new RangeSliderSelectionChangedEventArgs(startingLeftValue, boundLeftValue, rightValue, boundRightvalue));
                    if (IsSelectionChangedWhileDragging)
                    {
                        FireSelectionChangedEvent(
                            new RangeSliderSelectionChangedEventArgs(startingLeftValue, SelectionStart, rightValue, SelectionEnd));
                    }
                }

                if (ShowTooltip)
                {
                    Point p = Visual.PositionRelativeTo(Thumb.HostControl as System.Windows.FrameworkElement, null);

                    if (Orientation == System.Windows.Controls.Orientation.Horizontal)
                    {
                        p.X += Thumb.ActualSize / 2;
                    }
                    else
                    {
                        p.Y += Thumb.ActualSize / 2;
                    }
                    displayTooltip(string.Format("{0} – {1}", boundLeftValue, boundRightvalue), p, e.GetPosition(null), RangeSliderDragPoint.WholeSlider);
                }

                // Stored for the next move; no other method in this class reads it.
                prevMousePos = currentPointerPosition;
            }
        }

        #region Axis
        /// <summary>
        /// The axis supplies every conversion between axis values and pixels; replacing it detaches
        /// the handler from the old axis and attaches to the new one.
        /// </summary>
        public ISliderAxis Axis
        {
            get { return (ISliderAxis)GetValue(AxisProperty); }
            set { SetValue(AxisProperty, value); }
        }
        public static readonly DependencyProperty AxisProperty =
            DependencyProperty.Register("Axis", typeof(ISliderAxis), typeof(BaseRangeSlider), new PropertyMetadata(new PropertyChangedCallback(OnAxisPropertyChanged)));

        private static void OnAxisPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BaseRangeSlider s = d as BaseRangeSlider;
            if (s != null)
            {
                if (e.OldValue != null)
                {
                    ((ISliderAxis)e.OldValue).AxisChanged -= new EventHandler(s.Axis_AxisChanged);
                }
                s.OnAxisChanged();
                s.OnPropertyChanged("Axis");
            }
        }

        /// <summary>
        /// Puts the axis into the container, which clears it when Axis is null. Removing and
        /// re-adding the handler keeps a single AxisChanged subscription across the repeated calls
        /// from OnApplyTemplate and OnOrientationChanged. The slider's orientation is then pushed
        /// into the axis.
        /// </summary>
        private void OnAxisChanged()
        {
            if (AxisContainer != null)
            {
                (AxisContainer.HostControl as System.Windows.Controls.ContentControl).Content = Axis;
            }
            if (Axis != null)
            {
                Axis.AxisChanged -= new EventHandler(Axis_AxisChanged);
                Axis.AxisChanged += new EventHandler(Axis_AxisChanged);
                Axis.AxisOrientation = Orientation;
            }
        }

        /// <summary>
        /// An axis is valid when both bounds exist, the minimum maps to a usable pixel, and mapping
        /// that pixel back does not throw; any exception counts as invalid. The first notification
        /// marks loading complete even for an invalid axis. For a valid axis, the end and then the
        /// start are re-applied, and null or unplaceable values are replaced by the axis bounds
        /// through their property callbacks.
        /// </summary>
        private void Axis_AxisChanged(object sender, EventArgs e)
        {
            bool axisIsValid = true;
            try
            {
                object axisMinimPum = Axis.GetAxisMinimum();
                if (axisMinimPum == null || Axis.GetAxisMaximum() == null)
                {
                    axisIsValid = false;
                }
                else
                {
                    double pixelAtStart = Axis.GetPositionForAxisValue(axisMinimPum, SliderAxisValueRangeEdges.AllEdges);
                    if (!isValidPosition(pixelAtStart)) {
                        axisIsValid = false;
                    }
                    Axis.GetAxisValue(pixelAtStart);
                }
            }
            catch
            {
                axisIsValid = false;
            }
            _axisInitialized = axisIsValid;
            if (!_loadingComplete)
            {
                _loadingComplete = true;
                OnAnimationLengthChanged();
            }
            if (_axisInitialized)
            {
                if (SelectionEnd == null || !isValidPosition(Axis.GetPositionForAxisValue(SelectionEnd, SliderAxisValueRangeEdges.EndEdge)))
                {
                    SelectionEnd = Axis.GetAxisMaximum();
                }
                else
                {
                    OnSelectionEndChanged();
                }
                if (SelectionStart == null || !isValidPosition(Axis.GetPositionForAxisValue(SelectionStart, SliderAxisValueRangeEdges.StartEdge)))
                {
                    SelectionStart = Axis.GetAxisMinimum();
                }
                else
                {
                    OnSelectionStartChanged();
                }
            }
        }
        #endregion

        public bool MouseWheelEnabled
        {
            get { return (bool)GetValue(MouseWheelEnabledProperty); }
            set { SetValue(MouseWheelEnabledProperty, value); }
        }
        public static readonly DependencyProperty MouseWheelEnabledProperty =
            DependencyProperty.Register("MouseWheelEnabled", typeof(bool), typeof(BaseRangeSlider), new PropertyMetadata(true, new PropertyChangedCallback(OnMouseWheelEnabledPropertyChanged)));

        private static void OnMouseWheelEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BaseRangeSlider s = d as BaseRangeSlider;
            if (s != null)
            {
                s.OnPropertyChanged("MouseWheelEnabled");
            }
        }
        #region Orientation
        /// <summary>
        /// Horizontal by default; changing it switches the control to the other template layout.
        /// </summary>
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(BaseRangeSlider), new PropertyMetadata(Orientation.Horizontal, new PropertyChangedCallback(OnOrientationPropertyChanged)));

        private static void OnOrientationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BaseRangeSlider s = d as BaseRangeSlider;
            if (s != null)
            {
                s.OnOrientationChanged();
                s.OnPropertyChanged("Orientation");
            }
        }

        /// <summary>
        /// Runs only after a template has been applied. The axis is removed from the old container
        /// first so it can be placed into the other layout's container, then the template parts are
        /// re-read with the new prefix and the axis is reattached.
        /// </summary>
        private void OnOrientationChanged()
        {
            if (AxisContainer != null)
            {
                (AxisContainer.HostControl as System.Windows.Controls.ContentControl).Content = null;
                this.OnApplyTemplate();
                OnAxisChanged();
            }
        }
        #endregion

        private void BaseSlider_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Shows the licensing warning for this control.
        /// </summary>
        public virtual void TreatAsUnlicensed()
        {
            Licensing.ShowWarning(this);
        }

        #region Theme

        /// <summary>
        /// Setting a theme with a Source looks up the theme's style for RangeSlider and applies it
        /// as this control's Style if one is found.
        /// </summary>
        public Theme Theme
        {
            get { return (Theme)GetValue(ThemeProperty); }
            set 
            {
                SetValue(ThemeProperty, value);
            }
        }
        public static readonly DependencyProperty ThemeProperty =
            DependencyProperty.Register("Theme", typeof(Theme), typeof(BaseRangeSlider), new PropertyMetadata(new PropertyChangedCallback(OnThemeChangedPropertyCallback)));

        private static void OnThemeChangedPropertyCallback(
                DependencyObject dpObj, DependencyPropertyChangedEventArgs change)
        {
            BaseRangeSlider control = dpObj as BaseRangeSlider;
            if (control != null)
            {
                Theme theme = (Theme)change.NewValue;
                if (theme != null && theme.Source != null)
                {
                    Style s = (Style)Theming.GetResource(theme, typeof(RangeSlider));
                    if (s != null)
                    {
                        control.Style = s;
                    }
                    control.OnPropertyChanged("Theme");
                }
            }
        }

        #endregion mode


        /// <summary>
        /// Detaches from the axis, disposes it if it is disposable, and clears Axis, which also
        /// empties the axis container through the property callback.
        /// </summary>
        public virtual void Dispose()
        {
            if (Axis != null)
            {
                Axis.AxisChanged -= new EventHandler(Axis_AxisChanged);
                if (Axis is IDisposable)
                    (Axis as IDisposable).Dispose();
                Axis = null;
            }
        }

        internal void OnPropertyChanged(string propertyName)
        {
        }
        
        /// <summary>
        /// Returns the next tick's axis value, or null when the axis is invalid, the input is null,
        /// or the next tick lands on the same rounded pixel, as happens at the top end.
        /// </summary>
        public object GetNextValue(object o)
        {
            if (!_axisInitialized || o == null)
                return null;
            object result = Axis.GetAxisValue(o, SliderTickMarkTraversalDirection.Up, SliderTickMarkKind.AnyKind);
            if (compareAxisValues(o, result) != 0)
                return result;
            return null;
        }

        /// <summary>
        /// Mirror of GetNextValue going down; null at the bottom end.
        /// </summary>
        public object GetPreviousValue(object o)
        {
            if (!_axisInitialized || o == null)
                return null;
            object result = Axis.GetAxisValue(o, SliderTickMarkTraversalDirection.Down, SliderTickMarkKind.AnyKind);
            if (compareAxisValues(o, result) != 0)
                return result;
            return null;
        }

        /// <summary>
        /// Inclusive on both ends at pixel resolution: with a selection from 100 to 200 pixels, a
        /// value at 200.4 rounds to 200 and counts as selected. Null or unplaceable values are
        /// never selected.
        /// </summary>
        public bool IsValueSelected(object value)
        {
            if (value == null || !_axisInitialized || !isValidPosition(Axis.GetPositionForAxisValue(value, SliderAxisValueRangeEdges.AllEdges)))
                return false;
            int distanceL = compareAxisValues(value, SelectionStart);
            if (distanceL == -1)
                return false;
            if (distanceL == 0)
                return true;
            int distanceR = compareAxisValues(value, SelectionEnd);
            if (distanceR == 1)
                return false;
            return true;
        }

        internal bool LeftSliderMouseDown = false;
        internal bool RightSliderMouseDown = false;

        /// <summary>
        /// True between a press on ThumbDrag and the release; MouseMove only acts while it is set.
        /// </summary>
        private bool scrubberMouseDown = false;

        /// <summary>
        /// Drawn handle positions in pixels along the axis container. Unlike the committed
        /// selection positions, they can sit between ticks when an edge was not snapped.
        /// </summary>
        internal double _leftValue = 0;
        internal double _rightValue = 0;
        private double _priv_selectionStart;
        /// <summary>
        /// Becomes true on the first change of SelectionStart and stays true.
        /// </summary>
        internal bool localValueForSelectionStart = false;
        private double _priv_selectionEnd;
        /// <summary>
        /// Becomes true on the first change of SelectionEnd and stays true.
        /// </summary>
        internal bool localValueForSelectionEnd = false;
        /// <summary>
        /// Ticks selected when the drag began; MouseMove rejects steps that would change this
        /// count.
        /// </summary>
        private int startingSelectedTickMarkCount = 0;

        /// <summary>
        /// Set by the first AxisChanged notification; moveThumb, animateThumb and the selection
        /// callbacks do nothing before it.
        /// </summary>
        private bool _loadingComplete = false;
        /// <summary>
        /// Result of the latest axis validation in Axis_AxisChanged.
        /// </summary>
        internal bool _axisInitialized = false;

        /// <summary>
        /// Picks the H_ or V_ layout by orientation, hides the other one, and wraps the prefixed
        /// curtains, axis container and thumb. The template must supply the prefixed
        /// ResizingAnimation storyboard, because its Completed event is subscribed unconditionally.
        /// A ToolTipPopup part replaces any popup created earlier.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Licensing.VerifyLicense(this);
            SizeChanged += new SizeChangedEventHandler(BaseSlider_SizeChanged);

            Grid g = GetTemplateChild("H_Layout") as Grid;

            Grid vg = GetTemplateChild("V_Layout") as Grid;


            string prefix = "H_";
            Grid active;
            if (Orientation == System.Windows.Controls.Orientation.Horizontal)
            {
                // currently the horizontal grid is used by default.
                if (vg != null)
                    vg.Visibility = System.Windows.Visibility.Collapsed;
                active = g;
            }
            else
            {
                prefix = "V_";
                if (g != null)
                    g.Visibility = System.Windows.Visibility.Collapsed;
                active = vg;

            }
            if (active != null)
            {
                active.Visibility = System.Windows.Visibility.Visible;
                MainGrid = new OrientExpress(this, active);
            }
            FrameworkElement c_curtainStartValue = GetTemplateChild(prefix + "SelectionStart_Curtain") as FrameworkElement;
            FrameworkElement c_curtainEndValue = GetTemplateChild(prefix + "SelectionEnd_Curtain") as FrameworkElement;

            if (c_curtainStartValue != null)
            {
                LeftCurtain = new OrientExpress(this, c_curtainStartValue);
            }
            if (c_curtainEndValue != null)
            {
                RightCurtain = new OrientExpress(this, c_curtainEndValue);
            }

            ContentControl cc = GetTemplateChild(prefix + "AxisContainer") as ContentControl;
            if (cc != null)
            {
                AxisContainer = new OrientExpress(this, cc);
                OnAxisChanged();
            }

            ResizingAnimation = GetTemplateChild(prefix + "ResizingAnimation") as Storyboard;
            FrameworkElement th = GetTemplateChild(prefix + "Thumb") as FrameworkElement;
            if (th != null)
            {
                Thumb = new OrientExpress(this, th);
            }

            ResizingAnimation.Completed -= new EventHandler(sb_Completed);
            ResizingAnimation.Completed += new EventHandler(sb_Completed);
            _tooltip = GetTemplateChild("ToolTipPopup") as Popup;
            OnAxisChanged();
        }


        /// <summary>
        /// Exposes an element's length along the parent slider's orientation. It reads Orientation
        /// on every access, so existing wrappers follow an orientation change. ActualSize is the
        /// laid-out width or height, while Size gets or sets the requested Width or Height, which
        /// is how the curtains are resized.
        /// </summary>
        internal class OrientExpress
        {
            public FrameworkElement HostControl = null;

            public BaseRangeSlider ParentSlider = null;

            public OrientExpress(BaseRangeSlider parent, FrameworkElement host)
            {
                HostControl = host;

                ParentSlider = parent;
            }

            public double ActualSize
            {
                get
                {
                    return ParentSlider.Orientation == System.Windows.Controls.Orientation.Horizontal ? HostControl.ActualWidth : HostControl.ActualHeight;
                }
            }
            public double Size
            {
                get
                {
                    return ParentSlider.Orientation == System.Windows.Controls.Orientation.Horizontal ? HostControl.Width : HostControl.Height;
                }
                set
                {
                    if (ParentSlider.Orientation == System.Windows.Controls.Orientation.Horizontal)
                        HostControl.Width = value;
                    else
                        HostControl.Height = value;
                }
            }
        }
    }
}
