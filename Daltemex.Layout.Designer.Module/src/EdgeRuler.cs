/*
 * Draws a ruler strip for the designer: a white band with ticks and labels scaled by Zoom and
 * shifted by DrawingOffset, plus a gradient rectangle marking a moved item's extent. A vertical
 * ruler is laid out like a horizontal one and then rotated a quarter turn into a column. Changes
 * to Zoom and to DrawingOffset both re-place the move indicator from the length and reference
 * value last given to MoveRect, and both lead to a fresh render. Snap marker lines and the mouse
 * indicator line are child elements handed to callers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;


namespace Daltemex.Presentation.Design
{
    public class EdgeRuler : Canvas
    {
        System.Windows.Media.Pen BlackPen;

        Rectangle _MoveIndicator;
        /// <summary>
        /// Unzoomed length and reference value from the last MoveRect call, kept so zoom and offset
        /// changes can re-place the indicator.
        /// </summary>
        double _MoveIndicatorNaturalLength;
        double _MoveInficatorReferenceValue;

        /// <summary>
        /// AffectsRender makes any offset change redraw the band and ticks; the callback also
        /// re-places the move indicator.
        /// </summary>
        public static readonly DependencyProperty DrawingOffsetProperty =
            DependencyProperty.Register(
                "DrawingOffset",
                typeof(double),
                typeof(EdgeRuler),
                new FrameworkPropertyMetadata(
                    (double)0.0,
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    new PropertyChangedCallback(DrawingOffsetPropertyChanged)));

        TransformGroup _VerticalTransformGroup = new TransformGroup();
        SolidColorBrush _DrawingPenColor = new SolidColorBrush(Color.FromArgb(255, 90, 97, 108));

        public bool IsVertical { get { return _isVertical; } }


        readonly bool _isVertical;

        /// <summary>
        /// Zoom is 0 until first set, so ticks, labels, band and indicator all collapse onto
        /// DrawingOffset before then.
        /// </summary>
        double _Zoom;
        public double Zoom
        {
            get { return _Zoom; }
            set
            {
                if (_Zoom != value)
                {
                    _Zoom = value;
                    UpdateMoveIndicatorOnZoom();
                    InvalidateVisual();
                }
            }
        }

        bool _ShowTicks;
        public bool ShowTicks
        {
            get { return _ShowTicks; }
            set { _ShowTicks = value; }
        }
        /// <summary>
        /// Ruler length in unzoomed units; OnRender steps i from 0 through this value, and the band
        /// is this long times Zoom.
        /// </summary>
        int _ContentWidth;
        public int ContentWidth
        {
            get
            {
                return _ContentWidth;
            }
            set
            {
                _ContentWidth = value;
            }
        }

        /// <summary>
        /// Created only when showTicks is true; otherwise MousePos returns null unless a caller
        /// assigns a line.
        /// </summary>
        Line _MouseIndicator; // Only used by the TopRuler
        public Line MousePos
        {
            get
            {
                return _MouseIndicator;
            }
            set
            {
                _MouseIndicator = value;
            }
        }

        public double DrawingOffset
        {
            get
            {
                return (double)GetValue(DrawingOffsetProperty);
            }
            set
            {
                SetValue(DrawingOffsetProperty, value);
            }
        }

        Rect _Position;

        public Rect Position
        {
            get { return _Position; }
            // An equal Rect is ignored; a different one is stored and the ruler is arranged
            // directly into it.
            set
            {
                if (_Position != value)
                    SetNewPosition(value);
            }
        }

        public EdgeRuler(bool isVertical, bool showTicks, double length): base()
        {
            this.SnapsToDevicePixels = true;
            UseLayoutRounding = true;

            _isVertical = isVertical;
            _ShowTicks = showTicks;
            // The length is truncated to whole units, e.g. 812.7 becomes 812.
            _ContentWidth = (int)length;

            BlackPen = new Pen(_DrawingPenColor, 1);
            Name = "_EdgeRuler";

            Margin = new Thickness(0);
            Height = 28;
            Background = new SolidColorBrush(Color.FromArgb(255, 155, 187, 227));

            SetupMoveIndicator();

            // Clipping is turned on only with ticks, keeping the 36-unit mouse line within the
            // 28-unit-high ruler.
            if (ShowTicks)
            {
                _MouseIndicator = new Line();
                ClipToBounds = true;

                this.Children.Add(_MouseIndicator);
                _MouseIndicator.Visibility = Visibility.Hidden;
                _MouseIndicator.Opacity = 0.8;
                _MouseIndicator.Stroke = System.Windows.Media.Brushes.Maroon;
                _MouseIndicator.StrokeThickness = 2;
                _MouseIndicator.HorizontalAlignment = HorizontalAlignment.Left;
                _MouseIndicator.VerticalAlignment = VerticalAlignment.Center;
                _MouseIndicator.X1 = 0;
                _MouseIndicator.X2 = 0;
                _MouseIndicator.Y1 = 0;
                _MouseIndicator.Y2 = 36;
            }


            SetZIndex(this, 10);
            if (isVertical == true)
            {
                // Rotating 90 degrees clockwise about (0, Height), then moving up by Height, maps
                // a layout point (x, y) to (28 - y, x). A tick top at (100, 5) lands at (23, 100),
                // so the length runs downward and the layout's top edge faces right.
                RotateTransform r = new RotateTransform(90.0);
                r.CenterX = 0.0;
                r.CenterY = this.Height;
                TranslateTransform t = new TranslateTransform();
                t.Y = -this.Height;
                _VerticalTransformGroup.Children.Add(r);
                _VerticalTransformGroup.Children.Add(t);
                RenderTransform = _VerticalTransformGroup;
            }

        }


        /// <summary>
        /// Sizes and places the indicator along the ruler; v adds a shift, using its Y for a
        /// vertical ruler and its X otherwise. Example: length 40, reference 100, Zoom 0.5,
        /// DrawingOffset 20 and v.X 10 give width 20 and left 20 + 10 + 50 = 80.
        /// </summary>
        public void MoveRect(Vector v, double length, double referenceValue)
        {
            _MoveIndicatorNaturalLength = length;
            _MoveInficatorReferenceValue = referenceValue;

            _MoveIndicator.Width = _MoveIndicatorNaturalLength * _Zoom;
            if (IsVertical)
                Canvas.SetLeft(_MoveIndicator, DrawingOffset + v.Y + _MoveInficatorReferenceValue * _Zoom);
            else
                Canvas.SetLeft(_MoveIndicator, DrawingOffset + v.X + _MoveInficatorReferenceValue * _Zoom);
        }

        /// <summary>
        /// Only multiples of 5 get a tick: multiples of 100 are 15 high and get a label every 100,
        /// or every 200 when Zoom is 0.5 or less; other multiples of 10 are 10 high; the rest are 5
        /// high and are left out when Zoom is 0.7 or less. skipTicks stays true for each tick that
        /// is drawn. At Zoom 0.4, 35 is left out, 40 is drawn 10 high, and 200 and 400 are labelled
        /// but 300 is not.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            bool skipTicks = true;
            int tickLabelFiv = 100;

            if (_ShowTicks)
            {
                if (_Zoom <= 0.5)
                {
                    tickLabelFiv = 200;
                }
                DrawBondingRect(drawingContext, 0, ActualHeight, 0, IsVertical);

                for (int i = 0; i <= _ContentWidth; i++)
                {
                    skipTicks = true;
                    if ((i % 5) == 0)
                    {
                        int tickHeight = 15;
                        if ((i % 100) == 0)
                        {
                            tickHeight = 15;
                            if ((i % tickLabelFiv) == 0)
                            {
                                DrawTickLabel(drawingContext, i.ToString(), i, ActualHeight, tickHeight, IsVertical);
                            }
                        }
                        else if ((i % 10) == 0)
                        {
                            tickHeight = 10;
                        }
                        else
                        {
                            if (_Zoom <= 0.7)
                            {
                                skipTicks = false;
                            }
                            tickHeight = 5;
                        }

                        // Gives the start of the ruler a full-height tick.
                        if (i == 0)
                        {
                            tickHeight = 15;
                        }

                        if (skipTicks)
                            DrawTick(drawingContext, i, ActualHeight, tickHeight, IsVertical);
                    }
                }
            }
        }

        /// <summary>
        /// Re-runs MoveRect with a zero vector and the stored length and reference value, so the
        /// indicator follows the current Zoom and DrawingOffset.
        /// </summary>
        private void UpdateMoveIndicatorOnZoom()
        {
            MoveRect(new Vector(0, 0), _MoveIndicatorNaturalLength, _MoveInficatorReferenceValue);
        }

        private void SetupMoveIndicator()
        {
            Brush brush = GetMoveIndicatorFillGradient();

            
            _MoveIndicator = new Rectangle() {
                Width = 0,
                Height = 6,
                Stroke = Brushes.Purple,
                StrokeThickness = 1,
                Fill = brush
            };
            // Offset from the strip's top edge before any rotation; on a vertical ruler it becomes
            // a distance from the right edge.
            if (IsVertical)
                _MoveIndicator.Margin = new Thickness(0, 5, 0, 0);
            else
                _MoveIndicator.Margin = new Thickness(0, 15, 0, 0);

            Children.Add(_MoveIndicator);
        }

        /// use LinearGradientBrush to create the vertical gradient fill
        /// for the rectangle.
        private Brush GetMoveIndicatorFillGradient()
        {
            LinearGradientBrush mygradientbrush = new LinearGradientBrush()
            {
                EndPoint = new Point(0.5, 1),
                StartPoint = new Point(0.5, 0)
            };
            mygradientbrush.GradientStops.Add(new GradientStop(Color.FromArgb(85, 219, 167, 107), 0.000));
            mygradientbrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 212, 138, 74), 1.000));
            mygradientbrush.GradientStops.Add(new GradientStop(Color.FromArgb(52, 199, 122, 74), 0.22));
            mygradientbrush.GradientStops.Add(new GradientStop(Color.FromArgb(69, 222, 141, 91), 0.468));
            return mygradientbrush;
        }

        /// <summary>       
        /// We want to update the move indicator if the DrawingOffset      
        /// changes.  This will ensure that we see the        
        /// right values on the ruler all the time.       
        /// </summary>      
        static void DrawingOffsetPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var svd = d as EdgeRuler;
            svd.UpdateMoveIndicatorOnZoom();
        }

        void OnDrawingOffsetChanged()
        {
        }

        void SetNewPosition(Rect value)
        {
            _Position = value;
            Arrange(value);
        }

        /// <summary>
        /// Negative positions draw nothing. A vertical ruler's tick hangs down from y 5; a
        /// horizontal one rises from 5 above the bottom, so with ActualHeight 28 and height 10 it
        /// runs from y 23 to 13.
        /// </summary>
        private void DrawTick(DrawingContext drawingContext,
                             double xPos,
                             double formHeight,
                             double tickHeight,
                             bool Vertical)
        {
            if (xPos < 0)
            {
                return;
            }

            int rulerOffset = 0;

            // the offset of the beginning of the line on the ruler
            double startOffset = DrawingOffset + (xPos - rulerOffset) * Zoom;

            // draw the tick
            if (Vertical)
                drawingContext.DrawLine(
                                    BlackPen,
                                    new Point(startOffset, 5.0F),
                                    new Point(startOffset, tickHeight + 5));
            else
                drawingContext.DrawLine(
                                    BlackPen,
                                    new Point(startOffset, formHeight - 5.0F),
                                    new Point(startOffset, formHeight - tickHeight - 5));
        }

        /// <summary>
        /// The band is 22 high from y 3, starts at DrawingOffset and is ContentWidth times Zoom
        /// long, so width 800 at Zoom 0.5 gives 400.
        /// </summary>
        private void DrawBondingRect(DrawingContext drawingContext,
                     double xPos,
                     double formHeight,
                     double tickHeight,
                     bool Vertical)
        {
            Rect r = new Rect();
            double width = _ContentWidth * Zoom;
            if (IsVertical)
                r = new Rect(DrawingOffset, 3, width, 22);
            else
                r = new Rect(DrawingOffset, 3, width, 22); 
            var fillBrush = Brushes.White;

            drawingContext.DrawRectangle(fillBrush, new Pen { Brush = Brushes.Gray, Thickness = 1.0}, r);
        }


        /// <summary>
        /// Draws a size 10 Verdana label with its top-left at the tick's zoomed position, and never
        /// the label 0. With height 15 and ActualHeight 28, a horizontal label sits at y 3, one
        /// unit right of its tick; a vertical one sits at y 10.
        /// </summary>
        private void DrawTickLabel(DrawingContext drawingContext,
                                   string text,
                                   double xPos,
                                   double formHeight,
                                   double height,
                                   bool Vertical)
        {
            if (text.Equals("0"))
                return;

            double startOffset = DrawingOffset + xPos * Zoom;

            var fomattedText = new FormattedText(text,
                                System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                                FlowDirection.LeftToRight,
                                new Typeface("Verdana"),
                                10.0,
                                Vertical ? _DrawingPenColor : Brushes.Black);
            if (Vertical)
                drawingContext.DrawText(fomattedText,
                                        new Point(startOffset, height - 5));
            else
                drawingContext.DrawText(fomattedText,
                                        new Point(startOffset + 1, formHeight - height - 10));
        }

        /// <summary>
        /// Snap markers are plain children of the canvas; callers add, remove and position them.
        /// </summary>
        public void AddSnapMarker(Line SnapMarker)
        {
            this.Children.Add(SnapMarker);
        }
        public void RemoveSnapMarker(Line SnapMarker)
        {
            this.Children.Remove(SnapMarker);
        }
        /// <summary>
        /// Sets X1 and X2 to Position times Zoom, giving a line at that X; its Y values stay as the
        /// caller set them.
        /// </summary>
        public void PositionSnapMarker(Line SnapMarker, double Position)
        {
            if (SnapMarker != null)
            {
                SnapMarker.X1 = Position * _Zoom;
                SnapMarker.X2 = SnapMarker.X1;
            }
        }

    }
}
