/*
 * Provides two WPF design-surface adornments: a draggable guide line and a ruler strip that draws
 * zoom-scaled ticks and labels and marks the current selection's extent. The ruler maps a design
 * coordinate to its own pixels as DrawingOffset plus coordinate times Zoom, and the tick drawing
 * in OnRender, the passive mouse marker and the orange selection marker all use that formula.
 * EnsureMoveRect and MoveRect store the selection's length and reference coordinate, so a later
 * DrawingOffset change can replay MoveRect and keep the marker aligned. A vertical ruler is laid
 * out as a horizontal one and turned by a frozen render transform, so every position is still set
 * through Canvas.Left. GuideLine raises GuideSelected on a press and PositionChanged on release,
 * and its owner moves it through X and Y.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Daltemex.Presentation.Design
{
    /// <summary>
    /// A thin Border placed on a Canvas. Its mouse handlers are attached only while it is unlocked,
    /// so a locked guide ignores presses and shows the arrow cursor.
    /// </summary>
    public class GuideLine : Border
    {
        public delegate void NotifyGuideSelected(object sender);
        /// <summary>
        /// Raised from the left-button-down handler with the guide itself as sender, after the
        /// guide turns red.
        /// </summary>
        public event NotifyGuideSelected GuideSelected;
        /// <summary>
        /// Raised on left-button-up with empty EventArgs; the guide itself does not move, so the
        /// owner reads the new position from X and Y.
        /// </summary>
        public event EventHandler PositionChanged;

        /// <summary>
        /// Chosen once in the constructor from the orientation: SizeWE for vertical guides, SizeNS
        /// for horizontal ones. It is applied only while unlocked.
        /// </summary>
        Cursor _GuideCursor;
        Brush _GuideLineColor;
        bool _Locked;
        double _X;
        double _Y;

        /// <summary>
        /// The setter repaints only when a different brush reference is assigned, so assigning the
        /// same brush again does nothing.
        /// </summary>
        public Brush GuideLineColor
        {
            get { return _GuideLineColor; }
            set
            {
                if (_GuideLineColor != value)
                {
                    _GuideLineColor = value;
                    SetGuideColor();
                }
            }
        }

        /// <summary>
        /// The constructor reads this to choose the cursor, the size and the initial position;
        /// changing it later affects only the offsets applied by the X and Y setters.
        /// </summary>
        public bool IsVertical { get; set; }

        /// <summary>
        /// Changes pass through SetGuideLock only when the value differs, so the mouse handlers are
        /// never attached twice through this setter.
        /// </summary>
        public bool Locked
        {
            get { return _Locked; }
            set
            {
                if (_Locked != value)
                {
                    _Locked = value;
                    SetGuideLock(value);
                }
            }
        }

        public double X
        {
            get { return _X; }
            set
            {
                // Fractions are dropped toward zero, for example 120.7 becomes 120, so the guide
                // sits on whole design units.
                _X = Math.Truncate(value);
                if (IsVertical)
                {
                    // Shifts a vertical guide 3 pixels left so its line is centred on the
                    // coordinate; for X = 120 the Canvas.Left is 117.
                    Canvas.SetLeft(this, _X - 3);
                }
                else
                {
                    Canvas.SetLeft(this, _X);
                }
            }
        }

        public double Y
        {
            get { return _Y; }
            set
            {
                _Y = Math.Truncate(value);
                if (!IsVertical)
                {
                    // A horizontal guide is raised 2 pixels; for Y = 50 its Canvas.Top is 48.
                    Canvas.SetTop(this, _Y - 2);
                }
                else
                {
                    Canvas.SetTop(this, _Y - 0.5);
                }
            }
        }

        /// <summary>
        /// Builds a 4 pixel strip that is stretched along one axis to the design size. A vertical
        /// guide gets the full design height and sits at Y 0, and a horizontal guide gets the full
        /// design width and sits at X 0.
        /// </summary>
        public GuideLine(bool isVertical, Brush guidelineColor, bool locked, double x, double y, double designWidth, double designHeight)
        {
            IsVertical = isVertical;
            if (IsVertical)
            {
                _GuideCursor = Cursors.SizeWE;
            }
            else
            {
                _GuideCursor = Cursors.SizeNS;
            }
            SnapsToDevicePixels = true;
            Width = Height = 4;
            // Only the right and bottom edges have thickness, and the brush is transparent, so the
            // visible colour comes from Background.
            BorderThickness = new Thickness(0, 0, 1.5, 1.5);
            BorderBrush = Brushes.Transparent;
            _GuideLineColor = guidelineColor;
            SetGuideColor();
            // The field is written directly and SetGuideLock is then called explicitly, because
            // the Locked setter would skip the call when the new value equals the default false.
            _Locked = locked;
            SetGuideLock(locked);
            Visibility = System.Windows.Visibility.Visible;
            if (IsVertical)
            {
                this.Height = designHeight;
                this.Y = 0;
                this.X = Math.Truncate(x);
            }
            else
            {
                this.Width = designWidth;
                this.Y = Math.Truncate(y);
                this.X = 0;
            }
        }

        /// <summary>
        /// Detaches both mouse handlers so the guide stops raising events. Setting Locked from true
        /// back to false afterwards attaches them again.
        /// </summary>
        public void CleanupAndDisposeGuide()
        {
            this.MouseLeftButtonUp -= GuideLine_MouseLeftButtonUp;
            this.MouseLeftButtonDown -= GuideLine_MouseLeftButtonDown;
        }

        /// <summary>
        /// Restores the configured colour after the red selection highlight; the sender is not
        /// used.
        /// </summary>
        public void GuideDragComplete(object sender)
        {
            SetGuideColor();
        }

        /// <summary>
        /// The Locked check is repeated inside the handler. A press paints the guide red until the
        /// mouse is released or GuideDragComplete is called.
        /// </summary>
        void GuideLine_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!Locked)
            {
                this.Background = Brushes.Red;
                if (GuideSelected != null)
                {
                    GuideSelected(this);
                }
            }
        }

        /// <summary>
        /// Restores the normal colour before notifying listeners, so a handler of PositionChanged
        /// sees the guide in its normal state.
        /// </summary>
        void GuideLine_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetGuideColor();
            if (PositionChanged != null)
            {
                PositionChanged(this, new EventArgs());
            }
        }

        void SetGuideColor()
        {
            this.Background = _GuideLineColor;
        }

        /// <summary>
        /// Locking removes both handlers and unlocking adds them. Removing a handler that was never
        /// added has no effect, so locking an unlocked guide twice does nothing harmful.
        /// </summary>
        void SetGuideLock(bool locked)
        {
            if (locked)
            {
                this.Cursor = Cursors.Arrow;
                this.MouseLeftButtonUp -= GuideLine_MouseLeftButtonUp;
                this.MouseLeftButtonDown -= GuideLine_MouseLeftButtonDown;
            }
            else
            {
                this.Cursor = _GuideCursor;
                this.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(GuideLine_MouseLeftButtonUp);
                this.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(GuideLine_MouseLeftButtonDown);
            }
        }
    }

    /// <summary>
    /// A 36 pixel high Canvas that draws its scale in OnRender and hosts child shapes for the
    /// selection marker and the mouse marker. The constructor decides the orientation and whether
    /// ticks are shown, and neither can be changed afterwards.
    /// </summary>
    public class ConstraintEdgeRuler : Canvas
    {
        const double DefaultTickLabelFontSize = 12.0;
        static readonly Typeface DefaultTypeface = new Typeface("Segoe UI");
        static readonly SolidColorBrush DefaultTickPenColor = new SolidColorBrush(Color.FromArgb(255, 90, 97, 108));

        static readonly SolidColorBrush DefaultTickLabelColor = Brushes.Black;
        /// <summary>
        /// AffectsRender makes WPF redraw the ticks at the new offset, and the callback also moves
        /// the selection marker. FontTypeface is registered with the same callback, so changing it
        /// also repositions the marker.
        /// </summary>
        public static readonly DependencyProperty DrawingOffsetProperty = DependencyProperty.Register("DrawingOffset", typeof(double), typeof(FullEdgeRuler), new FrameworkPropertyMetadata((double)0.0, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(DrawingOffsetPropertyChanged)));
        public static readonly DependencyProperty FontTypefaceProperty = DependencyProperty.Register("FontTypeface", typeof(Typeface), typeof(FullEdgeRuler), new FrameworkPropertyMetadata(DefaultTypeface, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(DrawingOffsetPropertyChanged)));


        #region private data

        /// <summary>
        /// The orange bar that shows a selection's extent. It starts with zero width, and
        /// ShowMovingRectangle keeps it hidden while its width is zero.
        /// </summary>
        private Rectangle _MoveIndicator = null;
        /// <summary>
        /// The selection length in design units, before zoom is applied. It is kept so that
        /// UpdateMoveIndicatorPosition can rebuild the marker width.
        /// </summary>
        double _MoveIndicatorNaturalLength;
        /// <summary>
        /// The selection's start coordinate in design units: its top on a vertical ruler, its left
        /// otherwise.
        /// </summary>
        private double _MoveIndicatorReferenceValue;
        /// <summary>
        /// Filled and frozen only in a vertical ruler's constructor; it stays empty otherwise.
        /// </summary>
        private TransformGroup _VerticalTransformGroup = new TransformGroup();
        private RotateTransform _rotationOfText = new RotateTransform
                                                                 {
                                                                     CenterX = 5,
                                                                     CenterY = 5,
                                                                     Angle = 90,
                                                                 };

        private readonly Pen _tickPen;

        Func<double> _getHostWidth;
        Func<double> _getHostHeight;

        /// <summary>
        /// Three orange vertical lines drawn at the marker's start, end and midpoint. They are
        /// shown and hidden together with _MoveIndicator.
        /// </summary>
        Line _left;
        Line _right;
        Line _center;

        readonly bool _isVertical;


        #endregion

        #region properties

        public bool IsVertical
        {
            get { return _isVertical; }
        }



        double _Zoom;
        /// <summary>
        /// The setter only stores the value. It does not redraw or reposition anything, so a new
        /// scale appears at the next render or the next marker or mouse update.
        /// </summary>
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

        private bool _ShowTicks;
        private int _ContentWidth;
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

        /// <summary>
        /// Holds the last scale value that OnRender ticks to. The constructor truncates the length
        /// to an int, so 950.9 becomes 950.
        /// </summary>
        public int ContentWidth
        {
            set
            {
                _ContentWidth = value;
            }
            get
            {
                return _ContentWidth;
            }
        }

        Line _MouseIndicator;
        public Line PasiveMousePositionIndicator
        {
            get { return _MouseIndicator; }
            private set { _MouseIndicator = value; }
        }

        Rect _Position;
        /// <summary>
        /// Assigning a different rect stores it, requests a redraw and arranges the ruler directly
        /// into that rect.
        /// </summary>
        public Rect Position
        {
            get { return _Position; }
            set
            {
                if (_Position != value)
                {
                    SetNewPosition(value);
                }
            }
        }

        public double DrawingOffset
        {
            get { return (double)GetValue(DrawingOffsetProperty); }
            set { SetValue(DrawingOffsetProperty, value); }
        }

        #endregion
        /// <summary>
        /// A fixed culture keeps the label digits and number formatting the same whatever the
        /// user's regional settings are.
        /// </summary>
        private CultureInfo _culture = CultureInfo.GetCultureInfo("en-us");

        /// <summary>
        /// The order matters: SetupMoveIndicator runs before the mouse marker is added, so the
        /// marker shapes come first among the children. The vertical transform is built from
        /// Height, which is set to 36 just before.
        /// </summary>
        public ConstraintEdgeRuler(bool isVertical, bool showTicks, double length)
        {
            this.SnapsToDevicePixels = true;
            this.UseLayoutRounding = true;
            _isVertical = isVertical;
            _ShowTicks = showTicks;
            _ContentWidth = (int)length;
            _tickPen = new Pen(DefaultTickPenColor, 1);
            this.Name = "_ConstraintEdgeRuler";
            this.Margin = new Thickness(0);
            this.Height = 36;
            // This blue fill shows only where the white rectangle drawn by OnRender does not cover
            // it; that rectangle is drawn only when ticks are shown.
            this.Background = new SolidColorBrush(Color.FromArgb(255, 155, 187, 227));
            SetupMoveIndicator();

            //if I've got ticks, setup a few things
            if (this.ShowTicks)
            {
                //show mouse position
                _MouseIndicator = new Line();
                // The mouse marker exists only when ticks are shown; the public methods that show
                // it assume it is there.
                this.ClipToBounds = true;
                this.Children.Add(_MouseIndicator);
                _MouseIndicator.Visibility = Visibility.Hidden;
                _MouseIndicator.Opacity = 0.8;
                _MouseIndicator.Stroke = Brushes.Gray;
                _MouseIndicator.StrokeThickness = 2;
                _MouseIndicator.HorizontalAlignment = HorizontalAlignment.Left;
                _MouseIndicator.VerticalAlignment = VerticalAlignment.Center;
                _MouseIndicator.StrokeDashArray = new DoubleCollection { 2, 1 };
                _MouseIndicator.X1 = 0;
                _MouseIndicator.X2 = 0;
                _MouseIndicator.Y1 = 0;
                // The line runs the full 36 pixel height, and Canvas.SetLeft moves it along the
                // ruler.
                _MouseIndicator.Y2 = 36;
            }
            // A Z index of 10 keeps the ruler above siblings with lower indexes in the same panel.
            Panel.SetZIndex(this, 10);
            //setup as a vertical type interface
            if (isVertical)
            {
                // Rotating 90 degrees about (0, 36) and then shifting up by 36 maps ruler point
                // (L, 0) to (36, L) and (0, 36) to (0, 0). The ruler's length therefore runs down
                // the screen from the top, and its 36 pixel depth fills x from 0 to 36.
                RotateTransform rotate = new RotateTransform(90);
                rotate.CenterX = 0;
                rotate.CenterY = this.Height;
                TranslateTransform translate = new TranslateTransform();
                translate.Y = -this.Height;

                _VerticalTransformGroup.Children.Add(rotate);
                _VerticalTransformGroup.Children.Add(translate);
                // Freezing makes the group read-only. This is safe because it is built once and
                // never changed.
                _VerticalTransformGroup.Freeze();
                this.RenderTransform = _VerticalTransformGroup;
                _rotationOfText = new RotateTransform
                                               {
                                                   CenterX = 0,
                                                   CenterY = 1,
                                                   Angle = 180,
                                               };
                this.VerticalAlignment = VerticalAlignment.Stretch;
            }
            else
            {
                this.HorizontalAlignment = HorizontalAlignment.Stretch;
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
        /// The marker is made visible before it is moved. On a vertical ruler the pointer's Y is
        /// used. For example, with offset 20, zoom 0.5 and a pointer at 300, the marker's Left
        /// becomes 20 + 150 = 170.
        /// </summary>
        public void PasiveMouseMove(Point position)
        {
            ShowMousePasiveIndicator();

            if (IsVertical)
            {
                Canvas.SetLeft(_MouseIndicator, DrawingOffset + (position.Y * _Zoom));
            }
            else
            {
                Canvas.SetLeft(_MouseIndicator, DrawingOffset + (position.X * _Zoom));
            }
        }

        /// <summary>
        /// Hides the mouse marker and then sizes and places the selection marker from the
        /// selection's height and top on a vertical ruler, or its width and left otherwise. For
        /// example, with offset 20, zoom 2, left 50 and width 30, the bar starts at 120 and is 60
        /// wide, the right line sits at 180 and the centre line at 150.
        /// </summary>
        public void EnsureMoveRect(double selectionWidth, double selectionHeight, double referenceLeft, double referenceTop)
        {
            HideMousePasiveIndicatorInternal();
            if (IsVertical)
            {
                // Storing the natural length and reference lets a later DrawingOffset change
                // rebuild this same position without calling this method again.
                _MoveIndicatorNaturalLength = selectionHeight;
                _MoveIndicator.Width = _MoveIndicatorNaturalLength * _Zoom;

                _MoveIndicatorReferenceValue = referenceTop;
                double markerLeft = DrawingOffset + (referenceTop * _Zoom);

                Canvas.SetLeft(_MoveIndicator, markerLeft);
                Canvas.SetLeft(_left, markerLeft);
                Canvas.SetLeft(_right, markerLeft + _MoveIndicator.Width);
                Canvas.SetLeft(_center, markerLeft + (_MoveIndicator.Width / 2));
            }
            else
            {
                _MoveIndicatorNaturalLength = selectionWidth;
                _MoveIndicator.Width = _MoveIndicatorNaturalLength * _Zoom;

                _MoveIndicatorReferenceValue = referenceLeft;
                double markerLeft = DrawingOffset + (referenceLeft * _Zoom);

                Canvas.SetLeft(_MoveIndicator, markerLeft);
                Canvas.SetLeft(_left, markerLeft);
                Canvas.SetLeft(_right, markerLeft + _MoveIndicator.Width);
                Canvas.SetLeft(_center, markerLeft + (_MoveIndicator.Width / 2));
            }
            // Nothing becomes visible if the scaled width is zero, as with an empty selection or a
            // zoom still at its default of 0.
            ShowMovingRectangle();
        }

        /// <summary>
        /// Places the marker from an explicit length and reference plus a drag delta. Only the
        /// reference is scaled by zoom; the delta is added in ruler pixels as given.
        /// </summary>
        public void MoveRect(Vector v, double length, double referenceValue)
        {
            HideMousePasiveIndicatorInternal();
            _MoveIndicatorNaturalLength = length;
            _MoveIndicator.Width = _MoveIndicatorNaturalLength * _Zoom;
            _MoveIndicatorReferenceValue = referenceValue;
            if (IsVertical)
            {
                // On a vertical ruler the delta's Y is used. For example, with offset 20, v.Y 15,
                // reference 50 and zoom 2, the marker starts at 20 + 15 + 100 = 135.
                double markerLeft = DrawingOffset + v.Y + (_MoveIndicatorReferenceValue * _Zoom);
                Canvas.SetLeft(_MoveIndicator, markerLeft);
                Canvas.SetLeft(_left, markerLeft);
                Canvas.SetLeft(_right, markerLeft + _MoveIndicator.Width);
                Canvas.SetLeft(_center, markerLeft + (_MoveIndicator.Width / 2));
            }
            else
            {
                double markerLeft = DrawingOffset + v.X + (_MoveIndicatorReferenceValue * _Zoom);
                Canvas.SetLeft(_MoveIndicator, markerLeft);
                Canvas.SetLeft(_left, markerLeft);
                Canvas.SetLeft(_right, markerLeft + _MoveIndicator.Width);
                Canvas.SetLeft(_center, markerLeft + (_MoveIndicator.Width / 2));
            }
            ShowMovingRectangle();
        }

        /// <summary>
        /// Draws the scale by walking every integer from 0 to ContentWidth and acting only on
        /// multiples of 5. Zoom decides which ticks are drawn and how far apart the labels are.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // A hidden or collapsed ruler draws nothing beyond its base background.
            if (this.Visibility != System.Windows.Visibility.Visible)
                return;
            // At zoom above 0.5 a label appears every 100 units, from 0.2 to 0.5 every 200, and at
            // 0.19 or less every 500.
            int tickInterval = 100;

            if (_ShowTicks)
            {
                if (_Zoom <= 0.5)
                {
                    tickInterval = 200;
                }

                if (_Zoom <= 0.19)
                {
                    tickInterval = 500;
                }

                // Paints a fixed white area of 8000 by 36 pixels, starting at the origin, under
                // the ticks.
                DrawBoundingRect(drawingContext, 0, this.ActualHeight, 0, IsVertical);

                for (int itick = 0; itick <= _ContentWidth; itick++)
                {
                    bool doTick = true;

                    if (itick % 5 == 0)
                    {
                        int tHeight = 15;

                        // Multiples of 100 always get a full-height tick, and the label check is
                        // independent of doTick. At zoom 0.5, for example, 200 is labelled but 300
                        // is not.
                        if (itick % 100 == 0)
                        {
                            tHeight = 15;

                            // Labels are drawn before the tick at the same position.
                            if(itick % tickInterval == 0)
                            {
                                DrawTickLabel(drawingContext, itick, this.ActualHeight, tHeight, IsVertical);
                            }                            
                        }
                        else if (itick % 10 == 0)
                        {
                            // Ticks every 10 units are 10 pixels high and disappear at zoom 0.3 or
                            // less. At zoom 0.5, for example, 250 gets a 10 pixel tick.
                            if (_Zoom <= 0.3)
                            {
                                doTick = false;
                            }
                            tHeight = 10;
                        }
                        else
                        {
                            // The 5 unit ticks are 5 pixels high and are shown only above zoom
                            // 0.7.
                            if (_Zoom <= 0.7)
                            {
                                doTick = false;
                            }
                            tHeight = 5;
                        }

                        // Zero is already a multiple of 100, so this gives it the same 15 pixel
                        // height.
                        if (itick == 0)
                        {
                            tHeight = 15;
                        }

                        if (doTick == true)
                        {
                            DrawTick(drawingContext, itick, this.ActualHeight, tHeight, IsVertical);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Assumes the mouse marker exists, and so depends on the ruler having been built with
        /// ticks.
        /// </summary>
        private void ShowMousePasiveIndicator()
        {
            _MouseIndicator.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Collapsed rather than Hidden, and guarded for rulers built without ticks, so the marker
        /// methods can call it on any ruler.
        /// </summary>
        private void HideMousePasiveIndicatorInternal()
        {
            if (_MouseIndicator != null)
            {
                _MouseIndicator.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Collapses the bar and all three lines. A later DrawingOffset change replays MoveRect,
        /// which shows them again whenever the stored width is nonzero.
        /// </summary>
        private void HideMovingRectangle()
        {
            _MoveIndicator.Visibility = System.Windows.Visibility.Collapsed;

            _left.Visibility = System.Windows.Visibility.Collapsed;
            _right.Visibility = System.Windows.Visibility.Collapsed;
            _center.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void ShowMovingRectangle()
        {
            // A zero width means there is no valid selection, so the marker and lines stay as they
            // are, whether hidden or visible.
            if (_MoveIndicator.Width != 0)
            {
                _MoveIndicator.Visibility = System.Windows.Visibility.Visible;

                _left.Visibility = System.Windows.Visibility.Visible;
                _right.Visibility = System.Windows.Visibility.Visible;
                _center.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// The rectangle is fixed at 8000 by 36 pixels, and the pen has zero thickness, so only the
        /// white fill is visible.
        /// </summary>
        private void DrawBoundingRect(DrawingContext drawingContext, double xPos, double formHeight, double tickHeight, bool Vertical)
        {
            Rect rect = new Rect(0, 0, 8000, 36);
            drawingContext.DrawRectangle(Brushes.White, new Pen { Brush = Brushes.Gray, Thickness = 0 }, rect);
        }

        /// <summary>
        /// Draws the number at the position that xPos scales to. For example, offset 20, zoom 0.5
        /// and xPos 200 put it at x 120. A horizontal label sits just right of its tick, and its
        /// top is 20 pixels above the tick's top end.
        /// </summary>
        private void DrawTickLabel(DrawingContext drawingContext, double xPos, double formHeight, double height, bool Vertical)
        {
            double xTickPosDraw = DrawingOffset + ((xPos) * _Zoom);

            FormattedText text = null;
            int roundedXPos = (int)xPos;
            string roudedString = roundedXPos.ToString(_culture);
            if (Vertical)
            {
                // On a vertical ruler a negative value is written as its digits followed by a
                // minus sign, for example -40 becomes "40-". This string is drawn right to left
                // and then rotated.
                if(roundedXPos < 0)
                {
                    roudedString = (-roundedXPos).ToString(_culture)+"-";
                }
                text = new FormattedText(roudedString, _culture, FlowDirection.RightToLeft, DefaultTypeface, DefaultTickLabelFontSize,DefaultTickLabelColor);

                // Rotating 180 degrees about a point just above the label's height flips the text
                // within the ruler, so that it reads correctly once the vertical render transform
                // is applied. Pop removes the flip before the next drawing call.
                drawingContext.PushTransform(new RotateTransform(180, xTickPosDraw, 36 - text.Height - 2));
                drawingContext.DrawText(text, new Point(xTickPosDraw, 0));
                drawingContext.Pop();
            }
            else
            {
                text = new FormattedText(roudedString, _culture, FlowDirection.LeftToRight, DefaultTypeface, DefaultTickLabelFontSize, DefaultTickLabelColor);
                drawingContext.DrawText(text, new Point(xTickPosDraw + 1, formHeight - height - 20));
            }
        }

        /// <summary>
        /// Called for both DrawingOffset and FontTypeface changes, and it moves the selection
        /// marker to match the new offset.
        /// </summary>
        private static void DrawingOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConstraintEdgeRuler f = d as ConstraintEdgeRuler;
            f.UpdateMoveIndicatorPosition();
        }

        /// <summary>
        /// Replays MoveRect with a zero delta and the stored length and reference, so this also
        /// shows the marker again if its width is nonzero.
        /// </summary>
        private void UpdateMoveIndicatorPosition()
        {
            MoveRect(new Vector(0, 0), _MoveIndicatorNaturalLength, _MoveIndicatorReferenceValue);
        }

        /// <summary>
        /// Builds the hidden bar and its three 18 pixel lines and adds them to the ruler's
        /// children. It reads IsVertical, so it must run after _isVertical is set in the
        /// constructor.
        /// </summary>
        private void SetupMoveIndicator()
        {
            Brush mIndicatorGradient = GetMoveIndicatorFillGradient();

            _MoveIndicator = new Rectangle
            {
                Width = 0,
                Height = 6,
                Stroke = Brushes.Orange,
                StrokeThickness = 1,
                Fill = mIndicatorGradient
            };

            _left = new Line
            {
                X1 = 0,
                Y1 = 0,
                X2 = 0,
                Y2 = 18,
                Stroke = Brushes.Orange,
                StrokeThickness = 2,
                Visibility = System.Windows.Visibility.Collapsed
            };

            _right = new Line
            {
                X1 = 0,
                Y1 = 0,
                X2 = 0,
                Y2 = 18,
                Stroke = Brushes.Orange,
                StrokeThickness = 2,
                Visibility = System.Windows.Visibility.Collapsed
            };

            _center = new Line
            {
                X1 = 0,
                Y1 = 0,
                X2 = 0,
                Y2 = 18,
                Stroke = Brushes.Orange,
                StrokeThickness = 2,
                Visibility = System.Windows.Visibility.Collapsed
            };

            // On a horizontal ruler the 6 pixel bar sits from y 25 to 31 and the lines span y 19
            // to 37. On a vertical ruler the bar moves to y 5 to 11 and the lines to y 0 to 18.
            Thickness line = new Thickness(0, 25, 0, 0);
            Thickness side = new Thickness(0, 19, 0, 0);

            if (IsVertical)
            {
                line = new Thickness(0, 5, 0, 0);
                side = new Thickness(0, 0, 0, 0);
            }

            _MoveIndicator.Margin = line;
            _left.Margin = side;
            _right.Margin = side;
            _center.Margin = side;

            this.Children.Add(_MoveIndicator);
            this.Children.Add(_left);
            this.Children.Add(_right);
            this.Children.Add(_center);
        }

        /// <summary>
        /// Builds a vertical top-to-bottom orange gradient. It is frozen so that it cannot be
        /// changed after it is returned.
        /// </summary>
        private Brush GetMoveIndicatorFillGradient()
        {
            LinearGradientBrush grad = new LinearGradientBrush();
            grad.EndPoint = new Point(0.5, 1);
            grad.StartPoint = new Point(0.5, 0);
            grad.GradientStops.Add(new GradientStop(Color.FromArgb(85, 219, 167, 107), 0));
            grad.GradientStops.Add(new GradientStop(Color.FromArgb(255, 212, 138, 74), 1));
            grad.GradientStops.Add(new GradientStop(Color.FromArgb(52, 199, 122, 74), 0.22));
            grad.GradientStops.Add(new GradientStop(Color.FromArgb(69, 222, 141, 91), 0.468));
            grad.Freeze();
            return grad;
        }

        /// <summary>
        /// Arranging here places the ruler directly into the given rect without waiting for the
        /// parent's layout pass.
        /// </summary>
        private void SetNewPosition(Rect value)
        {
            _Position = value;
            this.InvalidateVisual();
            this.Arrange(value);
        }

        /// <summary>
        /// Negative positions are skipped. On a vertical ruler the tick grows down from y 5;
        /// otherwise it grows up from 5 pixels above the bottom edge. For example, a 15 pixel tick
        /// runs from y 31 to 16 when the ruler is 36 high.
        /// </summary>
        private void DrawTick(DrawingContext drawingContext, double xPos, double formHeight, double tickHeight, bool Vertical)
        {
            if (xPos >= 0)
            {
                int startOfRuler = 0;
                // With startOfRuler at 0 this is the same DrawingOffset plus xPos times Zoom
                // mapping that the labels and markers use, so ticks line up with the labels.
                double xTickPosDraw = DrawingOffset + ((xPos - startOfRuler) * _Zoom);
                if (Vertical)
                {
                    //vertical 
                    drawingContext.DrawLine(_tickPen, new Point(xTickPosDraw, 5), new Point(xTickPosDraw, tickHeight + 5));
                }
                else
                {
                    //horizontal
                    drawingContext.DrawLine(_tickPen, new Point(xTickPosDraw, formHeight - 5), new Point(xTickPosDraw, formHeight - tickHeight - 5));
                }
            }
        }
    }
}
