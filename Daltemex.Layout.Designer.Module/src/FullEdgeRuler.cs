/*
 * Draws a measuring ruler along one edge of a design surface, either horizontally or turned into a
 * vertical strip. OnRender paints a white band and an origin tick at DrawingOffset. When ticks are
 * on, it also draws ticks and labels left of the origin and up to the host's extent on the right,
 * thinning them as Zoom drops. Child shapes mark a selection span (an orange gradient bar with
 * start, end and middle lines) and, optionally, a dashed mouse line. Callers place these in design
 * units, and each value is mapped to pixels as DrawingOffset + value * Zoom. Zoom is only ever set
 * by callers, never by the class.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Daltemex.Presentation.Design
{
    public class FullEdgeRuler : Canvas
    {
        /// <summary>
        /// One-pixel pen shared by every tick line; it is created once in the constructor.
        /// </summary>
        private readonly Pen _tickPen;
        private const double DefaultTickLabelFontSize = 12.0;

        private static readonly Typeface DefaultTypeface = new Typeface("Segoe UI");
        private static readonly SolidColorBrush DefaultTickPenColor = new SolidColorBrush(Color.FromArgb(255, 90, 97, 108));
        private static readonly SolidColorBrush DefaultTickLabelColor = Brushes.Black;

        /// <summary>
        /// Holds the rotation and translation that turn a vertical ruler. It is frozen and used
        /// only as the RenderTransform.
        /// </summary>
        private TransformGroup _VerticalTransformGroup = new TransformGroup();
        private RotateTransform _rotationOfText = new RotateTransform { CenterX = 5, CenterY = 5, Angle = 90.0 };
        /// <summary>
        /// Tick labels are formatted with this fixed culture, so their digits do not follow the
        /// thread culture.
        /// </summary>
        private CultureInfo _culture = CultureInfo.GetCultureInfo("en-us");
        private Rectangle _MoveIndicator;
        /// <summary>
        /// Selection length in design units, before zoom. It is kept so the bar can be rebuilt when
        /// DrawingOffset changes.
        /// </summary>
        private double _MoveIndicatorNaturalLength = 0;
        /// <summary>
        /// Design-unit start of the selection (left edge, or top edge for a vertical ruler),
        /// replayed by UpdateMoveIndicatorPosition.
        /// </summary>
        private double _MoveIndicatorReferenceValue = 0.0;

        /// <summary>
        /// Optional providers of the host extent. GetHostWidth picks one by orientation and falls
        /// back to 3000 when it is null.
        /// </summary>
        private Func<double> _getHostWidth;
        private Func<double> _getHostHeight;

        /// <summary>
        /// Marker lines at the start, end and middle of the selection bar. All three are shown and
        /// hidden together with _MoveIndicator.
        /// </summary>
        private Line _left;
        private Line _right;
        private Line _center;

        private readonly bool _isVertical;
        /// <summary>
        /// Scale from design units to pixels. At 0.5, for example, 100 units take up 50 pixels.
        /// </summary>
        private double _Zoom;
        private bool _ShowTicks;
        private int _ContentWidth;
        private Line _MouseIndicator;

        public bool IsVertical
        {
            get
            {
                return _isVertical;
            }
        }

        public double Zoom
        {
            get { return _Zoom; }
            set
            {
                if (_Zoom != value)
                {
                    _Zoom = value;
                }
            }
        }

        public bool ShowTicks
        {
            get
            {
                return _ShowTicks;
            }
            set
            {
                _ShowTicks = value;
            }
        }

        public int ContentWidth
        {
            get{return _ContentWidth;}
            set { _ContentWidth = value; }
        }

        /// <summary>
        /// Null when the ruler was built with showTicks false, because only that constructor path
        /// creates the line.
        /// </summary>
        public Line PasiveMousePositionIndicator
        {
            get
            {
                return _MouseIndicator;
            }
            private set
            {
                _MouseIndicator = value;
            }
        }

        /// <summary>
        /// AffectsRender redraws the ticks when the offset changes, and the callback also moves the
        /// selection bar to the new origin.
        /// </summary>
        public static readonly DependencyProperty DrawingOffsetProperty =
            DependencyProperty.Register("DrawingOffset", typeof(double), typeof(FullEdgeRuler),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender, DrawingOffsetPropertyChanged));

        /// <summary>
        /// Changing the typeface re-renders the ruler and, through the same callback as
        /// DrawingOffset, re-applies the selection bar position.
        /// </summary>
        public static readonly DependencyProperty FontTypefaceProperty =
            DependencyProperty.Register("FontTypeface", typeof(Typeface), typeof(FullEdgeRuler),
                new FrameworkPropertyMetadata(DefaultTypeface, FrameworkPropertyMetadataOptions.AffectsRender, DrawingOffsetPropertyChanged));

        public double DrawingOffset
        {
            get { return (double)GetValue(DrawingOffsetProperty); }
            set { SetValue(DrawingOffsetProperty, value); }
        }

        private Rect _Position;
        /// <summary>
        /// Setting a different rect stores it, invalidates the visual and arranges the ruler
        /// directly into that rect. Setting an equal rect does nothing.
        /// </summary>
        public Rect Position
        {
            get
            {
                return _Position;
            }
            set
            {
                if (_Position != value)
                {
                    SetNewPosition(value);
                }
            }
        }

        /// <summary>
        /// length is truncated to an int and stored in ContentWidth. getW and getH may be null, in
        /// which case drawing falls back to a 3000-unit extent.
        /// </summary>
        public FullEdgeRuler(bool isVertical, bool showTicks, double length, Func<double> getW, Func<double> getH)
        {
            // Keeps the 1-pixel tick lines on device pixels so they do not blur across two pixels.
            SnapsToDevicePixels = true;
            UseLayoutRounding = true;
            _getHostWidth = getW;
            _getHostHeight = getH;
            _isVertical = isVertical;
            _ShowTicks = showTicks;
            _ContentWidth = (int)length;

            _tickPen = new Pen(DefaultTickPenColor, 1.0);

            Name = "_ConstraintEdgeRuler";
            Margin = new Thickness(0);
            Height = 36;
            Background = new SolidColorBrush(Color.FromArgb(255, 155, 187, 227));

            // Adds the selection bar and markers as children first, so the mouse line added below
            // comes after them in child order.
            SetupMoveIndicator();

            // The mouse indicator exists only when ticks are shown at construction.
            // PasiveMouseMove touches _MouseIndicator and expects it to be non-null.
            if (ShowTicks)
            {
                _MouseIndicator = new Line();
                // Clipping is turned on only in this branch, so shapes placed past the edges are
                // cut off only on rulers that show ticks.
                ClipToBounds = true;
                Children.Add(_MouseIndicator);
                // Starts hidden. PasiveMouseMove makes it visible, and the selection methods
                // collapse it.
                _MouseIndicator.Visibility = System.Windows.Visibility.Hidden;
                _MouseIndicator.Opacity = 0.8;
                _MouseIndicator.Stroke = Brushes.Gray;
                _MouseIndicator.StrokeThickness = 2;
                _MouseIndicator.HorizontalAlignment = HorizontalAlignment.Left;
                _MouseIndicator.VerticalAlignment = VerticalAlignment.Center;
                _MouseIndicator.StrokeDashArray = new DoubleCollection { 2, 1 };
                _MouseIndicator.X1 = 0;
                _MouseIndicator.X2 = 0;
                _MouseIndicator.Y1 = 0;
                _MouseIndicator.Y2 = 36;
            }

            // Z-index 10 lifts the ruler above sibling elements in the parent panel that have a
            // lower z-index.
            Panel.SetZIndex(this, 10);

             if (isVertical)
             {
                 // Rotating 90° about (0, Height) and then shifting up by Height turns the local x
                 // axis downward. For example, local (100, 36) lands at (0, 100) and local (0, 0)
                 // at (36, 0), so the 36-pixel band fills a strip from x=0 to 36.
                 RotateTransform rotateTransform = new RotateTransform(90);
                 rotateTransform.CenterX = 0;
                 rotateTransform.CenterY = Height;
                 TranslateTransform translateTransform = new TranslateTransform();
                 translateTransform.Y = -Height;
                 _VerticalTransformGroup.Children.Add(rotateTransform);
                 _VerticalTransformGroup.Children.Add(translateTransform);
                 _VerticalTransformGroup.Freeze();
                 RenderTransform = _VerticalTransformGroup;
                 _rotationOfText = new RotateTransform { CenterX = 0, CenterY = 1, Angle = 180 };
                 VerticalAlignment = VerticalAlignment.Stretch;
             }
             else
             {
                HorizontalAlignment = HorizontalAlignment.Stretch;
             }
        }

        public void HidePasiveMouseIndicator()
        {
            HideMousePasiveIndicatorInternal();
        }

        public void HideSelectionIndicator()
        {
            HideMovingRectangle();
        }

        /// <summary>
        /// position is in design units, and a vertical ruler follows its Y. Example: DrawingOffset
        /// 20, Zoom 0.5 and X 200 put the line at Canvas.Left 120.
        /// </summary>
        public void PasiveMouseMove(Point position)
        {
            ShowMousePasiveIndicator();

            if (IsVertical)
            {
                Canvas.SetLeft(_MouseIndicator, DrawingOffset + position.Y * _Zoom);
            }
            else
            {
                Canvas.SetLeft(_MouseIndicator, DrawingOffset + position.X * _Zoom);
            }
        }

        /// <summary>
        /// Sizes and places the selection bar from a selection's bounds in design units, and stores
        /// length and reference for later redraws. The width is set before ShowMovingRectangle
        /// because a zero width keeps the bar hidden. Example: width 80, referenceLeft 100, Zoom
        /// 0.5 and offset 20 give a 40-pixel bar at 70, with markers at 70, 110 and 90.
        /// </summary>
        public void EnsureMoveRect(double selectionWidth, double selectionHeight, double referenceLeft, double referenceTop)
        {
            HideMousePasiveIndicatorInternal();
            _MoveIndicatorNaturalLength = IsVertical ? selectionHeight : selectionWidth;
            _MoveIndicator.Width = _MoveIndicatorNaturalLength * _Zoom;
            ShowMovingRectangle();

            double left;
                    
            if (IsVertical)
            {
                _MoveIndicatorNaturalLength = selectionHeight;
                _MoveIndicatorReferenceValue = referenceTop;
                left = DrawingOffset + referenceTop * _Zoom;
                Canvas.SetLeft(_MoveIndicator, left);
                Canvas.SetLeft(_left, left);
                Canvas.SetLeft(_right, left + _MoveIndicator.Width);
                Canvas.SetLeft(_center, left + _MoveIndicator.Width / 2);
            }
            else
            {
                _MoveIndicatorNaturalLength = selectionWidth;
                _MoveIndicatorReferenceValue = referenceLeft;
                double top = DrawingOffset + referenceLeft * _Zoom;
                Canvas.SetLeft(_MoveIndicator, top);
                Canvas.SetLeft(_left, top);
                Canvas.SetLeft(_right, top + _MoveIndicator.Width);
                Canvas.SetLeft(_center, top + _MoveIndicator.Width / 2);
            }

        }

        /// <summary>
        /// v is a pixel offset, such as a drag delta, added without zoom scaling, while
        /// referenceValue is scaled. Example: offset 20, reference 100, Zoom 0.5 and v.X 30 give a
        /// left of 100. v is not stored, so a later DrawingOffset change replays the stored values
        /// with a zero offset.
        /// </summary>
        public void MoveRect(Vector v, double length, double referenceValue)
        {
            HideMousePasiveIndicatorInternal();
            // Visibility is decided here, before the new width is set, so it depends on the width
            // left by the previous call.
            ShowMovingRectangle();
            _MoveIndicatorNaturalLength = length;
            _MoveIndicatorReferenceValue = referenceValue;
            _MoveIndicator.Width = _MoveIndicatorNaturalLength * _Zoom;
            double left;
            if (IsVertical)
            {
                left = DrawingOffset + v.Y + _MoveIndicatorReferenceValue * _Zoom;
                Canvas.SetLeft(_MoveIndicator, left);
                Canvas.SetLeft(_left, left);
                Canvas.SetLeft(_right, left + _MoveIndicator.Width);
                Canvas.SetLeft(_center, left + _MoveIndicator.Width / 2);
            }
            else
            {
                double top = DrawingOffset + v.X + _MoveIndicatorReferenceValue * _Zoom;
                Canvas.SetLeft(_MoveIndicator, top);
                Canvas.SetLeft(_left, top);
                Canvas.SetLeft(_right, top + _MoveIndicator.Width);
                Canvas.SetLeft(_center, top + _MoveIndicator.Width / 2);
            }
        }

        /// <summary>
        /// Paints nothing beyond the base rendering unless the ruler is Visible.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (this.Visibility != Visibility.Visible)
                return;
            DrawBoundingRectangle(drawingContext);

            // draw the top/left of form indicator
            double xPos0 = DrawingOffset;
            // A 25-pixel origin tick is drawn even when ShowTicks is false.
            DrawTickN(drawingContext, xPos0, Height, 25);

            // Sets the label spacing in design units: every 100 by default, 200 at Zoom 0.5 or
            // less, and 500 at 0.4 or less.
            int labelMod = 100;

            if (ShowTicks == true)
            {
                if (_Zoom <= 0.5)
                { 
                    labelMod = 200;
                }
                if (_Zoom <= 0.4)
                {
                    labelMod = 500;
                }

                DrawLeftPart(drawingContext, labelMod);
                // Converts the remaining host pixels to design units. Example: host 1000, offset
                // 20 and Zoom 0.5 give 1960 units to tick.
                double desingSurfaceWidth = (GetHostWidth() - DrawingOffset) / _Zoom;
                DrawRigthPart(drawingContext, desingSurfaceWidth, labelMod);
            }
        }

        /// <summary>
        /// Steps i by 5 design units from the origin, so every pass enters the i % 5 branch.
        /// Multiples of 100 get a 15-pixel tick, plus a label when i is also a multiple of
        /// labelMod. Other multiples of 10 get 10 pixels, hidden at Zoom 0.3 or less. Everything
        /// else gets 5 pixels, hidden at Zoom 0.7 or less. Example at Zoom 0.5: 150 gets a 10-pixel
        /// tick, 155 is skipped, 200 is labelled and 300 is not.
        /// </summary>
        private void DrawRigthPart(DrawingContext drawingContext, double desingSurfaceWidth, int labelMod)
        {
            for (int i = 0; i <= desingSurfaceWidth; i = i + 5)
            {
                bool drawIt = true;

                if (i % 5 == 0)
                {
                    int height = 15;

                    if ((i % 100) == 0)
                    {
                        height = 15;

                        if ((i % labelMod) == 0)
                        {
                            // Passes the design-unit value; DrawTickLabel applies the offset and
                            // zoom itself.
                            DrawTickLabel(drawingContext, i, ActualHeight, height, IsVertical);
                        }
                    }
                    else if ((i % 10) == 0)
                    {
                        // we only want to draw 10 mill ticks if zoom is over 30%
                        if (this._Zoom <= 0.3)
                            drawIt = false;

                        height = 10;
                    }
                    else
                    {
                        // we only want to draw 5 mill ticks if zoom is over 70%
                        if (this._Zoom <= 0.7)
                            drawIt = false;

                        height = 5;
                    }

                    // handle origin tick drawing
                    if (i == 0)
                        height = 15;

                    // draw tick if it was deemed ok to draw
                    if (drawIt)
                    {
                        double xPos = DrawingOffset + i * _Zoom;
                        DrawTickN(drawingContext, xPos, Height, height);
                    }
                }
            }
        }

        /// <summary>
        /// j counts down from curPos to -10 while i counts up from 1, giving curPos + 11 passes,
        /// and only every fifth i draws. i is the distance left of the origin. Example: offset 40
        /// and Zoom 0.5 give curPos 81 and i up to 92, so the last tick, at i=90, lands at x = 40 -
        /// 45 = -5, just past the left edge.
        /// </summary>
        private void DrawLeftPart(DrawingContext drawingContext, int labelMod)
        {
            int curPos = (int)(1 + DrawingOffset / _Zoom);
            int i = 0;
            for (int j = curPos; j >= -10; j--)
            {
                bool drawIt = true;
                i++;
                if (i % 5 == 0)
                {
                    int height = 15;

                    if ((i % 100) == 0)
                    {
                        height = 15;

                        if ((i % labelMod) == 0)
                        {
                            // Negated so labels to the left of the origin read as negative values.
                            DrawTickLabel(drawingContext, -i, ActualHeight, height, IsVertical);
                        }
                    }
                    else if ((i % 10) == 0)
                    {
                        // we only want to draw 10 mill ticks if zoom is over 30%
                        if (this._Zoom <= 0.3)
                            drawIt = false;

                        height = 10;
                    }
                    else
                    {
                        // we only want to draw 5 mill ticks if zoom is over 70%
                        if (this._Zoom <= 0.7)
                            drawIt = false;

                        height = 5;
                    }

                    // handle origin tick drawing
                    if (j== 0)
                        height = 15;

                    // draw tick if it was deemed ok to draw
                    if (drawIt)
                    {
                        double xPos = DrawingOffset - i * _Zoom;
                        DrawTickN(drawingContext, xPos, Height, height);
                    }
                }
            }
        }

     private void ComputeTick(ref double height, ref bool show)
        {
            
        }

        /// <summary>
        /// Horizontal ticks rise from 5 pixels above the bottom. Vertical ticks hang from 5 pixels
        /// below the local top, which the vertical transform places at x=36 of the strip.
        /// </summary>
        private void DrawTickN(DrawingContext drawingContext, double x, double formHeight, double tickHeight)
        {
            if (_isVertical)
            {
                drawingContext.DrawLine(_tickPen, new Point(x, 5), new Point(x, tickHeight + 5));
            }
            else
            {
                drawingContext.DrawLine(_tickPen, new Point(x, formHeight - 5), new Point(x, formHeight - tickHeight - 5));
            }
        }

        /// <summary>
        /// Returns the host extent along the ruler's axis, in pixels: the width for horizontal, the
        /// height for vertical, or 3000 when the matching provider is null.
        /// </summary>
        private double GetHostWidth()
        {
            if (_getHostWidth != null && !_isVertical)
            {
                return _getHostWidth();
            }
            
            if(_getHostHeight != null && _isVertical)
            {
                return _getHostHeight();
            }
            return 3000;  
        }

        private void ShowMousePasiveIndicator()
        {
            _MouseIndicator.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Null-checked because the line exists only on rulers built with ticks.
        /// </summary>
        private void HideMousePasiveIndicatorInternal()
        {
            if (_MouseIndicator != null)
                _MouseIndicator.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void HideMovingRectangle()
        {
            _MoveIndicator.Visibility = System.Windows.Visibility.Collapsed;
            _left.Visibility = System.Windows.Visibility.Collapsed;
            _right.Visibility = System.Windows.Visibility.Collapsed;
            _center.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// A zero width keeps the bar and markers in their current state, so an empty selection
        /// never appears.
        /// </summary>
        private void ShowMovingRectangle()
        {
            if (_MoveIndicator.Width != 0)
            {
                _MoveIndicator.Visibility = System.Windows.Visibility.Visible;
                _left.Visibility = System.Windows.Visibility.Visible;
                _right.Visibility = System.Windows.Visibility.Visible;
                _center.Visibility = System.Windows.Visibility.Visible;
            }
        }
       
       	/// <summary>
       	/// Drawn after base.OnRender has painted Background, so the 8000-by-36 band shows white
       	/// wherever it covers the canvas.
       	/// </summary>
       	private void DrawBoundingRectangle(DrawingContext drawingContext)
		{
            Rect backgroundRect = new Rect(0, 0, 8000, 36);
            
			drawingContext.DrawRectangle(Brushes.White, new Pen() {Brush = Brushes.Gray, Thickness = 0}, backgroundRect);
		}

        /// <summary>
        /// xPos is in design units, and the same mapping as the ticks gives the pixel position. A
        /// vertical ruler writes negatives as digits then "-", so -100 becomes "100-". It lays the
        /// text out right-to-left and turns it 180° about (left, 36 - text height - 2). A
        /// horizontal label sits 1 pixel right of its tick, at formHeight - height - 20, which is
        /// y=1 for a 36-pixel ruler and a 15-pixel tick.
        /// </summary>
        private void DrawTickLabel(DrawingContext drawingContext, double xPos, double formHeight, double height, bool Vertical)
        {
            double left = DrawingOffset + xPos * _Zoom;
            FormattedText formattedText = null;
            int integerValue = (int)xPos;
            string textToDraw = integerValue.ToString(_culture);
            if (Vertical)
            {
                if (integerValue < 0)
                {
                    textToDraw = ((-integerValue).ToString(_culture)) + "-"; 
                }
                formattedText = new FormattedText(textToDraw, _culture, FlowDirection.RightToLeft, DefaultTypeface, DefaultTickLabelFontSize, DefaultTickLabelColor);
                drawingContext.PushTransform(new RotateTransform(180, left, 36 - formattedText.Height - 2));
                drawingContext.DrawText(formattedText, new Point(left, 0));
                drawingContext.Pop();
            }
            else
            {
                formattedText = new FormattedText(textToDraw, _culture, FlowDirection.LeftToRight, DefaultTypeface, DefaultTickLabelFontSize, DefaultTickLabelColor);
                drawingContext.DrawText(formattedText, new Point(left + 1, formHeight - height - 20));
            }             
        }

        /// <summary>
        /// Shared by both registered properties, so a change to either one re-applies the selection
        /// bar.
        /// </summary>
        private static void DrawingOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FullEdgeRuler edgeRuler = d as FullEdgeRuler;
            edgeRuler.UpdateMoveIndicatorPosition();
        }

        /// <summary>
        /// Replays the stored length and reference with no drag offset, recomputing the pixel
        /// position from the current DrawingOffset and Zoom.
        /// </summary>
        private void UpdateMoveIndicatorPosition()
        {
            MoveRect(new Vector(0.0, 0.0), _MoveIndicatorNaturalLength, _MoveIndicatorReferenceValue);
        }

        /// <summary>
        /// Creates the bar with zero width so it stays hidden until a selection sizes it. In a
        /// horizontal ruler the 6-pixel bar spans y 25 to 31 and the 18-pixel markers span 19 to
        /// 37. A vertical ruler moves the bar to 5 and the markers to 0.
        /// </summary>
        private void SetupMoveIndicator()
        {
            Brush MoveIndicatorFill = GetMoveIndicatorFillGradient();
            _MoveIndicator = new Rectangle()
            {
                Width = 0,
                Height = 6,
                Stroke = Brushes.Orange,
                StrokeThickness = 1,
                Fill = MoveIndicatorFill,
            };

            _left = new Line()
            {
                X1 = 0,
                Y1 = 0,
                X2 = 0,
                Y2 = 18,
                Stroke = Brushes.Orange,
                StrokeThickness = 2,
                Visibility = System.Windows.Visibility.Collapsed
            };

            _right = new Line()
            {
                X1 = 0,
                Y1 = 0,
                X2 = 0,
                Y2 = 18,
                Stroke = Brushes.Orange,
                StrokeThickness = 2,
                Visibility = System.Windows.Visibility.Collapsed
            };

            _center = new Line()
            {
                X1 = 0,
                Y1 = 0,
                X2 = 0,
                Y2 = 18,
                Stroke = Brushes.Orange,
                StrokeThickness = 2,
                Visibility = System.Windows.Visibility.Collapsed
            };

            Thickness moveIndicatorMargin = new Thickness(0, 25, 0, 0);
            Thickness MarkerMargin = new Thickness(0, 19, 0, 0);

            if (IsVertical)
            {
                moveIndicatorMargin = new Thickness(0, 5, 0, 0);
                MarkerMargin = new Thickness(0, 0, 0, 0);
            }

            _MoveIndicator.Margin = moveIndicatorMargin;
            _left.Margin = MarkerMargin;
            _right.Margin = MarkerMargin;
            _center.Margin = MarkerMargin;

            Children.Add(_MoveIndicator);
            Children.Add(_left);
            Children.Add(_right);
            Children.Add(_center);
        }

        /// <summary>
        /// Vertical gradient from top to bottom. The stops are added out of offset order, and the
        /// brush places each by its Offset. Freezing makes the brush unmodifiable.
        /// </summary>
        private Brush GetMoveIndicatorFillGradient()
        {
            LinearGradientBrush gradientBrush = new LinearGradientBrush()
            {
                EndPoint = new Point(0.5, 1.0),
                StartPoint = new Point(0.5, 0)
            };
            gradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb((byte)85, (byte)219, (byte)167, (byte)107), 0));
            gradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb((byte)255, (byte)212, (byte)138, (byte)74), 1));
            gradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb((byte)52, (byte)199, (byte)122, (byte)74), 0.22));
            gradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb((byte)69, (byte)222, (byte)141, (byte)91), 0.468));

            gradientBrush.Freeze();
            return gradientBrush;
        }

        private void SetNewPosition(Rect value)
        {
            _Position = value;
            InvalidateVisual();
            Arrange(value);
        }

        /// <summary>
        /// Handles only multiples of 100, placed 5 pixels right of the mapped position and
        /// formatted with the current UI culture. A vertical ruler gets the same trailing "-" and
        /// 180° turn as in DrawTickLabel.
        /// </summary>
        private void DrawText(DrawingContext dc, int i)
        {
            int index = i;
            if ((i % 100) == 0)
            {
                FormattedText label = null;

                double x = 5 + i * _Zoom + DrawingOffset;

                if (_isVertical)
                {
                    string stringI = index.ToString();
                    if (index < 0)
                    {
                        stringI = ((-index).ToString()) + "-";
                    }
                    label = new FormattedText(stringI,
                            System.Globalization.CultureInfo.CurrentUICulture,
                            FlowDirection.RightToLeft,
                            DefaultTypeface,
                            DefaultTickLabelFontSize,
                            Brushes.Black);

                    dc.PushTransform(new RotateTransform(180, x, 36 - label.Height - 2));
                    dc.DrawText(label, new Point(x, 0));
                    dc.Pop();
                }
                else
                {
                    label = new FormattedText(index.ToString(),
                            System.Globalization.CultureInfo.CurrentUICulture,
                            FlowDirection.LeftToRight,
                            DefaultTypeface,
                            DefaultTickLabelFontSize,
                            Brushes.Black);


                    dc.DrawText(label, new Point(x, 0));
                }
            }
        }
    }
}
