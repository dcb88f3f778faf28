/*
 * Draws and drives the interactive frame around one zone on a WPF design surface: an outline,
 * eight resize thumbs, an optional rotation thumb, position axis lines with labels and live
 * width/height labels. Thumb drag deltas are converted from screen to zone units, truncated to
 * whole units, offered to the snap manager first and otherwise written as Left, Top, Width and
 * Height through the IDesignSurfaceZoneManager. Holding Shift routes corner drags through an
 * aspect-locked path, snaps rotation to 15 degree steps and turns grid snapping off. Rotation
 * parts exist only for panel zones and are left out for web zones whose renderer is neither
 * IPWebView nor WPF. Each drag is bracketed by BeginUpdate/BeginResize at start and
 * EndResize/EndUpdate at completion, and edit permissions are re-read at each drag start.
 */
namespace Daltemex.Presentation.Design.Controls
{
    #region Using statements
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Resources;
    using System.Windows.Shapes;

    using Daltemex.Presentation;
    using Daltemex.Presentation.Controls;
    using Daltemex.Presentation.Zones;

    #endregion

    /// <summary>
    /// Provides the WPF adorner used to move, resize and rotate a zone on the design surface.
    /// </summary>
    internal class ZoneAdorner : Adorner
    {
        #region inner class

        /// <summary>
        /// converter for inverting the value
        /// </summary>
        private class ValueInverter : IValueConverter
        {
            #region IValueConverter Members

            /// <summary>
            /// Negates a boxed double and returns any other value unchanged; the constructor uses
            /// it so that the adorner's rotation transform turns opposite to the bound zone angle.
            /// </summary>
            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Always using parameters in calling methods, signature cannot be changed to satisfy")]
            [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1062:MoxieError1", MessageId = "System.Convert.ToString(System.Object)", Justification = "Conversions below found to be safe WRT nulls")]
            [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1062:MoxieError1", MessageId = "targetType", Justification = "targetType found to be safe WRT NULLs, comes from the operating system.")]
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Only a boxed double is negated, so an angle of 30 becomes -30 and a null or
                // non-double value passes through.
                if (value is double)
                {
                    // Switch direction
                    return - (double) value;
                }
                else
                {
                    // A non-double value is returned as it came, with no conversion to targetType.
                    return value;
                }
            }

            /// <summary>
            /// Negating twice restores the input, so reusing Convert gives the exact inverse for a
            /// two-way binding.
            /// </summary>
            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Always using parameters in calling methods, signature cannot be changed to satisfy")]
            [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1062:MoxieError1", MessageId = "System.Convert.ToString(System.Object)", Justification = "Conversions below found to be safe WRT nulls")]
            [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1062:MoxieError1", MessageId = "targetType", Justification = "targetType found to be safe WRT NULLs, comes from the operating system.")]
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Inverting is symmetric
                return Convert(value, targetType, parameter, culture);
            }

            #endregion
        }

        #endregion

        #region public

        /// <summary>
        /// Cursor for roating 
        /// </summary>
        public static readonly Cursor RotationCursor = Cursors.Hand;
        /// <summary>
        /// Stype for round thumbs
        /// </summary>
        public static readonly Style RoundThumbStyle;
        /// <summary>
        /// Style for square thumbs
        /// </summary>
        public static readonly Style SquareThumbStyle;

        /// <summary>
        /// Gets the Zone adorned
        /// </summary>
        public BaseZone AdornedElement
        {
            // The base property is typed as UIElement; the cast yields null only for a
            // non-BaseZone, which the constructor signature does not allow.
            get { return (base.AdornedElement as BaseZone); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the zone is currently moving
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "A previous version of Daltemex Designer implemented the following in functional equivalent, but different notation. Since the Daltemex Designer code will be replaced in the near future, it will not be refactored to avoid the warning.")]
        public bool IsMoving
        {
            get
            {
                return _IsMoving;
            }

            set
            {
                // Only a real change reaches OnIsMovingChanged, which keeps its BeginUpdate and
                // EndUpdate calls paired even when the same value is set repeatedly.
                if (_IsMoving != value)
                {
                    _IsMoving = value;
                    // Passing the stored value rather than the argument keeps the handler
                    // consistent with the field it just updated.
                    OnIsMovingChanged(_IsMoving);
                }
            }
        }

        /// <summary>
        /// Gets or sets the scale (and therefore the measured size) of the Designer zone control
        /// </summary>
        public double Scale
        {
            get
            {
                return _Scale;
            }

            set
            {
                // No range check is made; MeasureOverride multiplies the zone's render size by
                // this value, and the thumb handlers divide drag deltas by it, so zero would
                // produce infinite deltas.
                _Scale = value;
                // Invalidating measure makes WPF call MeasureOverride again so the adorner's size
                // follows the new scale.
                this.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Gets the number of visual child elements within the control.
        /// </summary>
        protected override int VisualChildrenCount
        {
            // WPF walks the visual children through this count and GetVisualChild, so every
            // element added to _VisualChildren is rendered and hit-tested in the order it was
            // added.
            get { return _VisualChildren.Count; }
        }

        #endregion

        #region protected

        /// <summary>
        /// visual children of the adorner
        /// </summary>
        protected VisualCollection _VisualChildren;

        #endregion

        #region private

        #region enum

        /// <summary>
        /// enumeration of cursors
        /// </summary>
        private enum SizeCursors
        {
            NWSE,
            NESW,
            NS,
            WE
        }
        #endregion
        /// <summary>
        /// highest size value of movement to consider
        /// </summary>
        private const double movementDelta = 0.000000001;
        /// <summary>
        /// Size of the adorner thumbs
        /// </summary>
        private const double ThumbSize = 10;
        /// <summary>
        /// resource locator
        /// </summary>
        private static readonly Uri ResourceLocation = new Uri(string.Format("/{0};component/{1}", Assembly.GetExecutingAssembly().GetName().Name, "Resources.xaml"), UriKind.Relative);

        /// <summary>
        /// Minimum angle step for shift rotation
        /// </summary>
        private static readonly double ShiftSnapAngle = 15 * Math.PI / 180;
        /// <summary>
        /// brush to use
        /// </summary>
        private static readonly SolidColorBrush _OutlineBrush;
        /// <summary>
        /// Cursors to use
        /// </summary>
        private static readonly Cursor[] _SizeCursors;
        /// <summary>
        /// whether the zone can be rotated 
        /// </summary>
        private readonly bool _CanRotate;
        /// <summary>
        /// the label rotation transform
        /// </summary>
        private readonly RotateTransform _LabelTransform;
        /// <summary>
        /// reference to the zone mgr
        /// </summary>
        private readonly IDesignSurfaceZoneManager _Manager;
        /// <summary>
        /// the rotation label
        /// </summary>
        private readonly TextBlock _RotationLabel;
        /// <summary>
        /// rotation transform
        /// </summary>
        private readonly RotateTransform _RotationTransform;
        /// <summary>
        /// Thumb bottom left
        /// </summary>
        private Thumb _BottomLeft;
        /// <summary>
        /// Thumb bottom right
        /// </summary>
        private Thumb _BottomRight;
        /// <summary>
        /// the dash collection
        /// </summary>
        private DoubleCollection _dcol;
        /// <summary>
        /// height label
        /// </summary>
        private TextBlock _HeightLabel;
        /// <summary>
        /// height indicator line
        /// </summary>
        private Polyline _HeightLine;
        /// <summary>
        /// whether the zone is moving
        /// </summary>
        private bool _IsMoving;
        /// <summary>
        /// Thumb mid bottom
        /// </summary>
        private Thumb _MidBottom;
        /// <summary>
        /// Thumb mid left
        /// </summary>
        private Thumb _MidLeft;
        /// <summary>
        /// Thumb mid right
        /// </summary>
        private Thumb _MidRight;
        /// <summary>
        /// Thumb mid top
        /// </summary>
        private Thumb _MidTop;
        /// <summary>
        /// Thumb rotate
        /// </summary>
        private Thumb _Rotate;
        /// <summary>
        /// rotation line
        /// </summary>
        private Line _RotateLine;
        /// <summary>
        /// zone outline rectangle
        /// </summary>
        private Rectangle _SizerRect;
        /// <summary>
        /// Thumb top left
        /// </summary>
        private Thumb _TopLeft;
        /// <summary>
        /// Thumb top right
        /// </summary>
        private Thumb _TopRight;

        /// <summary>
        /// width label
        /// </summary>
        private TextBlock _WidthLabel;
        /// <summary>
        /// width indicator line
        /// </summary>
        private Polyline _WidthLine;
        /// <summary>
        /// x axis line
        /// </summary>
        private Line _XAxisLine;
        /// <summary>
        /// x position label
        /// </summary>
        private TextBlock _XAxisPosLabel;
        /// <summary>
        /// y axis line
        /// </summary>
        private Line _YAxisLine;
        /// <summary>
        /// y position label
        /// </summary>
        private TextBlock _YAxisPosLabel;
        /// <summary>
        /// render size of the zone when a drag started
        /// </summary>
        private Size _ZoneLastSize;
        /// <summary>
        /// Height of the left side y line
        /// </summary>
        private double _YLeftHeight = 22;
        /// <summary>
        /// Y offset of Y line.
        /// </summary>
        private double _YLeftBegin = -22;

        /// <summary>
        /// whether we can change the height
        /// </summary>
        private bool _CanChangeHeight = true;
        /// <summary>
        /// whether we can change the width
        /// </summary>
        private bool _CanChangeWidth = true;
        /// <summary>
        /// whether we can move left
        /// </summary>
        private bool _CanMoveLeft = true;
        /// <summary>
        /// whether we can move top
        /// </summary>
        private bool _CanMoveTop = true;
        /// <summary>
        /// the base scale for size values of the control
        /// </summary>
        private double _Scale = 1;

        #endregion

        #region constructor / static constructor

        /// <summary>
        /// overloaded constructor
        /// </summary>
        /// <param name="adornedElement"></param>
        /// <param name="manager"></param>
        public ZoneAdorner(BaseZone adornedElement, IDesignSurfaceZoneManager manager)
            : base(adornedElement)
        {
            // The collection is owned by this adorner, so each element added to it becomes a
            // visual child and is counted by VisualChildrenCount.
            _VisualChildren = new VisualCollection(this);
            _Manager = manager;

            // create some bindings
            Binding b;
            // bind visibility the the adorned element
            b = new Binding();
            b.Source = adornedElement;
            b.Path = new PropertyPath(VisibilityProperty);
            // Binding the adorner's Visibility to the zone's hides the whole frame whenever the
            // zone itself is hidden or collapsed.
            BindingOperations.SetBinding(this, VisibilityProperty, b);

            // Web zones only support rotation with the IPWebView or WPF renderer
            bool ParentisVisible = false;
            // A web zone counts as rotatable only with the IPWebView or WPF renderer; with any
            // other renderer ParentisVisible becomes true and the whole rotation setup below is
            // skipped.
            if ((adornedElement as BaseZone) is WebZoneModern)
            {
                bool IsVisible = (adornedElement as WebZoneModern).WebRenderer == WebRendererType.IPWebView || (adornedElement as WebZoneModern).WebRenderer == WebRendererType.WPF;
                ParentisVisible = (!IsVisible);
            }

            if (!ParentisVisible)
            {
                // The assignment inside the condition sets _CanRotate to true only for PanelZone
                // or a subclass; when it stays false, _RotationTransform, _LabelTransform and
                // _RotationLabel remain null and no rotation thumb or line is built later.
                if (_CanRotate = typeof(PanelZone).IsAssignableFrom(adornedElement.GetType()))
                {
                    _RotationTransform = new RotateTransform(0.0);
                    // bind rotation to the zone 
                    b = new Binding();
                    b.Source = adornedElement;
                    b.Path = new PropertyPath(PanelZone.AdornerAngleProperty);
                    // Through the inverter the adorner transform gets the negated angle, for
                    // example -30 when the zone angle is 30.
                    b.Converter = new ValueInverter();
                    b.BindsDirectlyToSource = true;
                    BindingOperations.SetBinding(_RotationTransform, RotateTransform.AngleProperty, b);
                    _LabelTransform = new RotateTransform(0.0);
                    // bind rotation to the zone 
                    b = new Binding();
                    b.Source = adornedElement;
                    b.Path = new PropertyPath(PanelZone.AdornerAngleProperty);
                    // This second transform gets the angle without the inverter, so a label placed
                    // inside the counter-rotated adorner turns back by the same amount and the two
                    // rotations cancel on screen.
                    b.BindsDirectlyToSource = true;
                    BindingOperations.SetBinding(_LabelTransform, RotateTransform.AngleProperty, b);

                    // create rotation label
                    _RotationLabel = new TextBlock();
                    _RotationLabel.Visibility = Visibility.Hidden;
                    // Rotating around the label's centre keeps it in place while the label
                    // transform cancels the adorner rotation.
                    _RotationLabel.RenderTransformOrigin = new Point(0.5, 0.5);
                    _VisualChildren.Add(_RotationLabel);
                    _RotationLabel.Foreground = _OutlineBrush;
                    _RotationLabel.HorizontalAlignment = HorizontalAlignment.Center;
                    _RotationLabel.RenderTransform = _LabelTransform;
                    b = new Binding();
                    b.Source = adornedElement;
                    b.Path = new PropertyPath(PanelZone.RotationAngleProperty);
                    b.StringFormat = "{0} °";
                    b.BindsDirectlyToSource = true;
                    // The displayed text is the zone's rotation angle followed by a degree sign,
                    // for example "45 °"; it is a different property from the adorner angle bound
                    // above.
                    BindingOperations.SetBinding(_RotationLabel, TextBlock.TextProperty, b);
                }
            }

            // Order matters: CreateXyAxisLines creates the shared dash collection that
            // CreateIndicatorLines reuses, and CreateZoneAdorners must run before SizersVisible
            // because that method touches every thumb.
            CreateZoneOutline();
            CreateXyAxisLines();
            CreateIndicatorLines();
            CreateZoneAdorners();
            // Showing the sizers goes through CheckVisibility, so container zones end up with
            // hidden thumbs although BuildAdorner left them at the default visibility.
            SizersVisible(true);
        }

        /// <summary>
        /// static constructor
        /// </summary>
        static ZoneAdorner()
        {
            // sizing cursors 
            _SizeCursors = new Cursor[]
            {
                Cursors.SizeWE,
                Cursors.SizeNESW,
                Cursors.SizeNS,
                Cursors.SizeNWSE
            };

            // The relative URI resolves to Resources.xaml inside this assembly, in the form
            // "/AssemblyName;component/Resources.xaml".
            ResourceDictionary res = Application.LoadComponent(ResourceLocation) as ResourceDictionary;	// Loading thumb styles
            if (res != null)
            {
                // Either style can end up null if the key is missing or the dictionary does not
                // load, in which case BuildAdorner falls back to a plain semi-transparent square
                // thumb.
                RoundThumbStyle = res["ThumbStyleRound"] as Style;
                SquareThumbStyle = res["ThumbStyleSquare"] as Style;
            }

            // rotation cursor
            StreamResourceInfo cursorInfo = Application.GetResourceStream(LayoutDesignerModule.FormatLocalResourceString("images/RotateMouse.cur"));
            // When no stream comes back, RotationCursor keeps its initial Hand cursor.
            if (cursorInfo != null)
            {
                RotationCursor = new Cursor(cursorInfo.Stream);
            }

            // Create brushes
            _OutlineBrush = new SolidColorBrush();
            _OutlineBrush.Color = Color.FromRgb(77, 115, 153);
            _OutlineBrush.Opacity = 1.0;
            // Freezing makes the brush read-only, so one instance can be shared by every adorner
            // and element that uses it.
            _OutlineBrush.Freeze();
        }

        #endregion

        #region public methods

        /// <summary>
        /// transforms the adorner
        /// </summary>
        /// <param name="transform"></param>
        /// <returns></returns>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            // Only a matrix transform is reshaped; the zoom scale is taken out of it so the thumbs
            // and labels keep their size, and the zone rotation is inserted around the scaled zone
            // centre. Any other transform type is returned unchanged.
            if (transform is MatrixTransform)
            {
                MatrixTransform t = transform as MatrixTransform;
                Matrix m = t.Matrix;
                double dx = m.M11;
                double dy = m.M22;
                // The diagonal scale factors are kept in dx and dy before being reset to 1, so the
                // remaining matrix still translates but no longer scales the adorner.
                m.M11 = m.M22 = 1.0;

                TransformGroup g = new TransformGroup();

                if (_RotationTransform != null)
                {
                    // With zoom 2 and a 100 by 60 zone, the group moves by (-100, -60), rotates,
                    // then moves back by (100, 60), turning the adorner around the centre of the
                    // zone as drawn on screen.
                    g.Children.Add(new TranslateTransform(-dx * AdornedElement.Width / 2, -dy * AdornedElement.Height / 2));
                    g.Children.Add(_RotationTransform);
                    g.Children.Add(new TranslateTransform(dx * AdornedElement.Width / 2, dy * AdornedElement.Height / 2));
                }

                // The unscaled matrix is applied last so the already rotated adorner lands at the
                // zone's position on the surface.
                g.Children.Add(new MatrixTransform(m));

                return g;
            }

            // Non-matrix transforms pass through without rotation or scale removal.
            return transform;
        }

        /// <summary>
        /// Handles the movement of a zone 
        /// </summary>
        /// <param name="moveVector">vector of movement</param>
        /// <param name="selectedZone">whether we are moving the selected zones</param>
        /// <returns>the move vector as rounded to pixel boundaries by all zone types this change has been applied to</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "internal method, all usages have been checked")]
        public Vector MoveZone(Vector moveVector, bool selectedZone)
        {
            // Stays (0, 0) unless snapping or truncation leaves the zone at a position that
            // differs from its truncated start; a disabled adorner returns this zero vector
            // without moving anything.
            Vector zoneSnapChange = new Vector(0, 0);
            if (!(IsEnabled))
            {
                return zoneSnapChange;
            }

            // Truncation cuts toward zero, so (3.8, -2.7) becomes (3, -2) and a sub-unit move such
            // as (0.6, 0.4) changes nothing.
            Vector truncatedVector = new Vector(Math.Truncate(moveVector.X), Math.Truncate(moveVector.Y));
            if (truncatedVector.Y != 0 || truncatedVector.X != 0)
            {
                if (selectedZone)
                {
                    // The truncated start position is the reference for the returned vector: with
                    // Left 100, Top 50 and a move of (3, 0) that is not snapped, Left becomes 103
                    // and the method returns (3, 0).
                    double x = Math.Truncate(AdornedElement.Left);
                    double y = Math.Truncate(AdornedElement.Top);
                    Rect requestedRect = new Rect(AdornedElement.Left + truncatedVector.X, AdornedElement.Top + truncatedVector.Y,
                          AdornedElement.Width,
                          AdornedElement.Height);
                    // With resize false the left and top checks only reposition the zone; a snap
                    // line found by ZoneSnapCheckLeft or ZoneSnapCheckTop replaces the requested
                    // position.
                    ZoneThumbsLeftCheck(truncatedVector, requestedRect, false);
                    ZoneThumbsTopCheck(truncatedVector, requestedRect, false);
                    // Comparing against the truncated start means a zone that began at a
                    // fractional Left such as 10.5 and did not move still reports a change of 0.5.
                    if ((x != AdornedElement.Left) || (y != AdornedElement.Top))
                    {
                        zoneSnapChange = new Vector(AdornedElement.Left - x, AdornedElement.Top - y);
                    }
                }
                else
                {
                    // Zones other than the selected one move by the plain truncated vector without
                    // any snap check; _CanMoveLeft and _CanMoveTop hold the values read at the
                    // last drag start, or true before any drag.
                    if (_CanMoveLeft)
                    {
                        _Manager.TrySetProperty(AdornedElement, BaseZone.LeftProperty, AdornedElement.Left + truncatedVector.X);
                    }
                    if (_CanMoveTop)
                    {
                        _Manager.TrySetProperty(AdornedElement, BaseZone.TopProperty, AdornedElement.Top + truncatedVector.Y);
                    }
                }
            }
            if (selectedZone)
            {
                // Position labels show whole units, rounded with Math.Round's default to-even
                // rule, so 12.5 shows as 12.
                _XAxisPosLabel.Text = Convert.ToString((int)Math.Round(AdornedElement.Left));
                _YAxisPosLabel.Text = Convert.ToString((int)Math.Round(AdornedElement.Top));
            }
            return zoneSnapChange;
        }

        /// <summary>
        /// Handle the movement of a zone via keyboard, does not care about the zone snap thumbs
        /// </summary>
        /// <param name="moveVector">vector of movement</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification="internal method, all usages have been checked")]
        public void MoveZoneViaKeyboard(Vector moveVector)
        {
            // Keyboard moves skip snapping entirely and write only the axes that actually changed.
            if (!(IsEnabled))
            {
                return;
            }

            Vector truncatedVector = new Vector(Math.Truncate(moveVector.X), Math.Truncate(moveVector.Y));
            // The guard tests the sum of the truncated components, so a vector such as (1, -1)
            // whose parts add up to zero moves nothing; it also requires Width minus X and Height
            // minus Y to stay positive.
            if (truncatedVector.Y + truncatedVector.X != 0 && AdornedElement.Width - truncatedVector.X > 0 && AdornedElement.Height - truncatedVector.Y > 0)
            {
                Rect requestedRect = new Rect(AdornedElement.Left + truncatedVector.X, AdornedElement.Top + truncatedVector.Y, AdornedElement.Width, AdornedElement.Height);

                if (truncatedVector.X != 0 && _CanMoveLeft)
                {
                    _Manager.TrySetProperty(AdornedElement, BaseZone.LeftProperty, requestedRect.Left);
                }

                if (truncatedVector.Y != 0 && _CanMoveTop)
                {
                    _Manager.TrySetProperty(AdornedElement, BaseZone.TopProperty, requestedRect.Top);
                }

            }
        }

        #endregion

        #region internal methods

        /// <summary>
        /// Gets the bounding rectangle of the zone, taking its rotation into account
        /// </summary>
        /// <returns>the bounds of the zone</returns>
        internal Rect BoundsRect()
        {
            // Bounds use RenderSize rather than Width and Height, so they reflect the last
            // completed layout.
            if (_RotationTransform != null)
            {
                // The transform angle is in degrees and already negated by the inverter; dividing
                // by 180 and multiplying by pi turns -90 into -pi/2 before handing it to the
                // rotated-bounds helper.
                return VisualUtils.GetRotatedBounds(new Rect(AdornedElement.Left, AdornedElement.Top, AdornedElement.RenderSize.Width, AdornedElement.RenderSize.Height), _RotationTransform.Angle / 180 * Math.PI);
            }

            return new Rect(AdornedElement.Left, AdornedElement.Top, AdornedElement.RenderSize.Width, AdornedElement.RenderSize.Height);
        }

        #endregion

        #region protected methods

        /// <summary>
        /// used to position the adorners dynamically
        /// </summary>
        /// <param name="finalSize"></param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Always using parameters in calling methods, signature cannot be changed to satisfy")]
        [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1062:MoxieError1", MessageId="_Rotate", Justification="_Rotate used in the base._Rotate will not get modified between the calls to the isEnabled method and actual use")]
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Positions are relative to the adorner's own, already rotated, coordinate space;
            // every 10 unit thumb is offset by -5, half of ThumbSize, so it is centred on its
            // corner or edge midpoint.
            base.ArrangeOverride(finalSize);
            // desired size is provided finalsize for one child

            double desiredWidth = finalSize.Width;
            double desiredHeight = finalSize.Height;

            // arrange the thumbs by translating an rectangle 
            _TopLeft.Arrange(new Rect(-5 + 0, -5 + 0, ThumbSize, ThumbSize));
            // For a 200 wide zone the top-right thumb covers x 195 to 205, centred on the right
            // edge.
            _TopRight.Arrange(new Rect(desiredWidth - 5 - 0, -5 + 0, ThumbSize, ThumbSize));
            _BottomLeft.Arrange(new Rect(-5 + 0, desiredHeight - 5 - 0, ThumbSize, ThumbSize));
            _BottomRight.Arrange(new Rect(desiredWidth - 5 - 0, desiredHeight - 5 - 0, ThumbSize, ThumbSize));

            if (_CanRotate)
            {
                // The rotation thumb sits centred 30 units above the top edge and the connecting 2
                // by 18 line fills the gap between it and the outline, from y -21 to -3.
                _Rotate.Arrange(new Rect(desiredWidth / 2 - 5 - 0, -30 + 0 - 0, ThumbSize, ThumbSize));
                _RotateLine.Arrange(new Rect(desiredWidth / 2 - 1 - 0, -21 + 0, 2, 18));
                // The rotation label uses its measured size, so MeasureOverride must have measured
                // it first; it is centred horizontally and ends 40 units above the zone.
                _RotationLabel.Arrange(new Rect(desiredWidth / 2 - _RotationLabel.DesiredSize.Width / 2, -40 - _RotationLabel.DesiredSize.Height, _RotationLabel.DesiredSize.Width, _RotationLabel.DesiredSize.Height));
            }

            _MidTop.Arrange(new Rect(desiredWidth / 2 - 5 - 0, -5 + 0, ThumbSize, ThumbSize));
            _MidBottom.Arrange(new Rect(desiredWidth / 2 - 5 - 0, desiredHeight - 5 - 0, ThumbSize, ThumbSize));

            // Hide the mid thumbs when the zone is too small to show them
            if (!_IsMoving)
            {
                // The top and bottom mid thumbs are shown only when the width exceeds two and a
                // half thumb widths: with a 10 wide thumb, width 26 shows them and width 25 hides
                // them. While moving, the visibility set by SizersVisible is left alone.
                if (desiredWidth - _TopLeft.ActualWidth > _TopLeft.ActualWidth + _TopLeft.ActualWidth / 2 && !_IsMoving && CheckVisibility(AdornedElement) == Visibility.Visible)
                {
                    _MidBottom.Visibility = _MidTop.Visibility = Visibility.Visible;
                }
                else
                {
                    _MidBottom.Visibility = _MidTop.Visibility = Visibility.Hidden;
                }
            }

            _MidLeft.Arrange(new Rect(-5 + 0, desiredHeight / 2 - 5 - 0, ThumbSize, ThumbSize));
            _MidRight.Arrange(new Rect(desiredWidth - 5 - 0, desiredHeight / 2 - 5 - 0, ThumbSize, ThumbSize));

            if (!_IsMoving)
            {
                // The same rule for the height: with a 10 by 10 thumb the side thumbs appear once
                // the zone is taller than 25; container zones keep them hidden.
                if (desiredHeight - _TopLeft.ActualHeight > _TopLeft.ActualHeight + _TopLeft.ActualWidth / 2 && CheckVisibility(AdornedElement) == Visibility.Visible)
                {
                    _MidRight.Visibility = _MidLeft.Visibility = Visibility.Visible;
                }
                else
                {
                    _MidRight.Visibility = _MidLeft.Visibility = Visibility.Hidden;
                }
            }

            // aroung the rectangle as a dash line around the control
            _SizerRect.Arrange(new Rect(-1 + 0, -1 + 0, desiredWidth + 2, desiredHeight + 2));
            // The horizontal axis line is placed to the left of the zone's top-left corner, from x
            // -22 to about x 4, so it points toward the vertical ruler.
            _XAxisLine.Arrange(new Rect(-22 + 0, 0 + 0, 24 + 2, 4));

            // X position of the adorned elements

            _XAxisPosLabel.Arrange(new Rect(2 + 0, -_XAxisPosLabel.DesiredSize.Height - 2 + 0, _XAxisPosLabel.DesiredSize.Width, _XAxisPosLabel.DesiredSize.Height));

            // y axis line of the adorner 
            _YAxisLine.Arrange(new Rect(0 + 0, _YLeftBegin, 4, _YLeftHeight));
            // The Y position label is right-aligned against the left edge, 2 units below the top,
            // while the X label sits just above the top edge.
            _YAxisPosLabel.Arrange(new Rect(-_YAxisPosLabel.DesiredSize.Width - 2 + 0, 2 + 0, _YAxisPosLabel.DesiredSize.Width, _YAxisPosLabel.DesiredSize.Height));
            // Width and height labels sit one thumb size outside the bottom and right edges,
            // centred on those edges, clear of the thumbs.
            _WidthLabel.Arrange(new Rect((desiredWidth - _WidthLabel.DesiredSize.Width) / 2, desiredHeight + ThumbSize, _WidthLabel.DesiredSize.Width, _WidthLabel.DesiredSize.Height));
            _HeightLabel.Arrange(new Rect(desiredWidth + ThumbSize, (desiredHeight - _HeightLabel.DesiredSize.Height) / 2, _HeightLabel.DesiredSize.Width, _HeightLabel.DesiredSize.Height));

            // Returning finalSize unchanged keeps the adorner the size that MeasureOverride
            // requested.
            return finalSize;
        }

        /// <summary>
        /// allow to reach _VisualChildren field
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        protected override Visual GetVisualChild(int index)
        {
            // The index follows the order of _VisualChildren.Add calls, which also fixes the
            // drawing order: later children are painted above earlier ones.
            return _VisualChildren[index];
        }

        /// <summary>
        /// The requested size is the zone's render size times _Scale, so a 200 by 100 zone at scale
        /// 1.5 asks for 300 by 150; the labels are measured with infinite space so their
        /// DesiredSize is their natural text size for ArrangeOverride.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "internal method, all usages have been checked")]
        [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1062:MoxieError1", MessageId = "AdornedElement", Justification="AdornedElement is a datapresenter's object, all usage is save")]
        protected override Size MeasureOverride(Size constraint)
        {
            Size result = AdornedElement.RenderSize;
            // Both dimensions are scaled the same way; the width is read from the local copy and
            // the height again from the element, which holds the same value.
            result = new Size(result.Width * _Scale, AdornedElement.RenderSize.Height * _Scale);
            // the labels are measured without constraint
            Size zoneSize = new Size(double.PositiveInfinity, double.PositiveInfinity);

            // measure the thumb labels
            _XAxisPosLabel.Measure(zoneSize);
            _YAxisPosLabel.Measure(zoneSize);
            _HeightLabel.Measure(zoneSize);
            _WidthLabel.Measure(zoneSize);

            // measure the rotation label
            if (_CanRotate)
            {
                _RotationLabel.Measure(zoneSize);
            }

            return result;
        }

        /// <summary>
        /// Adjusts the cursors to match the zone rotation when the mouse enters
        /// </summary>
        /// <param name="e">mouse event arguments</param>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            // Cursors are recomputed on entry because the zone may have been rotated by other
            // means since the thumbs were last adjusted.
            base.OnMouseEnter(e);
            if (_CanRotate)
            {
                if (AdornedElement is PanelZone panel)
                AdjustCursors(panel.RotationAngle);
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Adjust the zone dimensions when the aspect ratio must remain fixed
        /// </summary>
        /// <param name="delta">The thumb delta requested</param>
        /// <param name="thumbRotation">The thumb position</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Always using parameters in calling methods, signature cannot be changed to satisfy")]
        [SuppressMessage("Microsoft.Design", "CA1062:MoxieError1", Justification="This method is private and only used by the adorner")]
        private void AdjustAspectDimensions(Vector delta, double thumbRotation)
        {
            // If the adorned element is a panel zone it must take into accound its own rotation,
            // otherwise only the thumb rotation angle must be considered.

            // Get the adorned element rotation angle in radians
            double rotationAngle = _CanRotate ? ((double)_RotationTransform.Angle / 180) * Math.PI : 0;

            // Get the actual angle of the thumb, fixing possible out of range values
            double localAngle = rotationAngle + thumbRotation;

            // thumbRotation gives the direction the dragged edge faces, measured with y pointing
            // up: 0 right, pi/2 up, pi left, 3pi/2 down. Only one 2pi is subtracted; sin and cos
            // used afterwards are periodic, so the range is not otherwise needed.
            if (localAngle >= (Math.PI * 2))
            {
                localAngle -= (Math.PI * 2);
            }

            /*
             * To avoid changing the cursor position by moving a thumb horizontally or vertically,
             * we should use a distance value as the total of modifiend values and not the original
             * delta of the thumb.
             */
            double absoluteDeltaAngle = thumbRotation - Math.Atan2(-delta.Y, delta.X);
            // zoomDelta is the part of the drag that lies along the edge's direction: dragging the
            // top edge (pi/2) by (0, -20) gives atan2(20, 0) = pi/2, a difference of 0, cos 1 and
            // a zoomDelta of 20.
            double zoomDelta = delta.Length * Math.Cos(absoluteDeltaAngle);
            // Multiplying by |sin| and |cos| splits that length between height and width; for pi/2
            // the width share is 20 times about 6e-17, which truncation turns into 0, leaving a
            // height change of 20.
            double deltaHeight = Math.Truncate(zoomDelta * Math.Abs(Math.Sin(thumbRotation)));
            double deltaWidth = Math.Truncate(zoomDelta * Math.Abs(Math.Cos(thumbRotation)));

            // A dimension the manager refuses to change, or whose change is below movementDelta,
            // is forced to 0 so it also contributes nothing to the position correction below.
            if (!_Manager.CanSetProperty(AdornedElement, BaseZone.WidthProperty) || deltaWidth < movementDelta && deltaWidth > -movementDelta)
            {
                deltaWidth = 0;
            }

            if (!_Manager.CanSetProperty(AdornedElement, BaseZone.HeightProperty) || deltaHeight < movementDelta && deltaHeight > -movementDelta)
            {
                deltaHeight = 0;
            }

            // the zone size never drops below 10px
            if (AdornedElement.Width + deltaWidth < 10.0)
            {
                // The clamp sets the change so the result is exactly 10; a zone already narrower
                // than 10 is therefore widened to 10 even when the drag itself adds nothing.
                deltaWidth = 10.0 - AdornedElement.Width;
            }

            if (AdornedElement.Height + deltaHeight < 10.0)
            {
                deltaHeight = 10.0 - AdornedElement.Height;
            }

            // The top left corner remains fixed, so the new top and left values will be incremented
            // considering all local angle influences.
            double topFactor  = ( Math.Sin(localAngle) + 1 ) / 2;
            // These factors say how much of each size change shifts Top and Left; for an unrotated
            // zone and the top edge (local angle pi/2) they are 1, 0.5, 0.5 and about 0, so Top
            // moves up by the full height change and the bottom edge stays put.
            double leftFactor = Math.Sin(localAngle) / 2;
            double topFactor2 = ( 1 - Math.Cos(localAngle) ) / 2;
            double leftFactor2 = Math.Cos(localAngle) / 2;

            // Ensure minimum movement threshold
            EnsureMovement(ref topFactor);
            // Clearing values below 1e-9 removes residue such as cos(pi/2) of about 6e-17, so an
            // edge that should not move Top or Left does not drift.
            EnsureMovement(ref leftFactor);
            EnsureMovement(ref topFactor2);
            EnsureMovement(ref leftFactor2);

            // Example for the left edge of an unrotated zone (angle pi) dragged 20 left:
            // deltaWidth 20, deltaHeight 0, so top = 0 and left = 20 * 1 = 20, and Left drops by
            // 20 while Width grows by 20.
            double top = Math.Truncate((deltaHeight * topFactor   + deltaWidth * leftFactor));
            double left = Math.Truncate((deltaWidth * topFactor2   - deltaHeight  * leftFactor2));

            EnsureMovement(ref top);
            EnsureMovement(ref left);

            // Each property goes through TrySetProperty separately, so the manager can accept some
            // of the four values and refuse others.
            _Manager.TrySetProperty(AdornedElement, BaseZone.TopProperty,    (AdornedElement.Top - top ));
            _Manager.TrySetProperty(AdornedElement, BaseZone.LeftProperty,   (AdornedElement.Left - left ));
            _Manager.TrySetProperty(AdornedElement, BaseZone.WidthProperty,  (AdornedElement.Width + deltaWidth ));
            _Manager.TrySetProperty(AdornedElement, BaseZone.HeightProperty, (AdornedElement.Height + deltaHeight ));
        }
          
        /// <summary>
        /// Adjust the cursors depending on angle
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "arguments are fully covered by the Zone base class")]
        [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1062:MoxieError1", MessageId = "_Rotate", Justification="_Rotate can only throw an exception when the referenced engine is disposed and will not get disposed")]
        private void AdjustCursors(double angle)
        {
            // normalize negative angles
            while (angle < 0)
            {
                // Adding 360 until the angle is non-negative and then taking the remainder maps
                // any angle into 0 up to below 360; -30 becomes 330.
                angle += 360;
            }
            // An angle of exactly 360 becomes 0 here and so gets the same cursors as an unrotated
            // zone.
            angle = angle % 360;

            // Adding 0.5 before truncation rounds to the nearest 45 degree step: 20 gives factor
            // 0, 23 gives 1, and 350 gives 8, which wraps to the same cursors as 0.
            int factor = (int) Math.Truncate((angle / 45.0) + 0.5);
            int cursorIndex = factor % 4;

            // _SizeCursors is ordered WE, NESW, NS, NWSE, so at factor 0 the side thumbs get the
            // horizontal cursor; each 45 degree step shifts every thumb pair one place along that
            // list.
            _MidLeft.Cursor = _SizeCursors[cursorIndex];
            _MidRight.Cursor = _SizeCursors[cursorIndex];

            cursorIndex = (factor + 1) % 4;

            // At factor 0 the top-right and bottom-left corners get NESW; at factor 1 (about 45
            // degrees) they get NS.
            _TopRight.Cursor = _SizeCursors[cursorIndex];
            _BottomLeft.Cursor = _SizeCursors[cursorIndex];

            cursorIndex = (factor + 2) % 4;

            _MidTop.Cursor = _SizeCursors[cursorIndex];
            _MidBottom.Cursor = _SizeCursors[cursorIndex];

            cursorIndex = (factor + 3) % 4;

            _TopLeft.Cursor = _SizeCursors[cursorIndex];
            _BottomRight.Cursor = _SizeCursors[cursorIndex];
        }

        /// <summary>
        /// Build a single adorner thumb
        /// </summary>
        /// <param name="thumbStyle">style to use</param>
        /// <returns>Thumb instance</returns>
        private Thumb BuildAdorner(Style thumbStyle)
        {
            // Every thumb is a plain Thumb; its position comes only from ArrangeOverride and its
            // behaviour from the drag handlers attached in CreateZoneAdorners.
            Thumb adorner = new Thumb();

            // if style is not defined, use default
            if (thumbStyle != null)
            {
                // A style from Resources.xaml is expected to supply the thumb's size and look,
                // since no size is set in this branch.
                adorner.Style = thumbStyle;
            }
            else
            {
                // Without a style the thumb becomes a 10 by 10 semi-transparent aqua square,
                // matching the ThumbSize used when arranging.
                adorner.Height = adorner.Width = ThumbSize;
                adorner.Opacity = 0.5;
                adorner.Background = new SolidColorBrush(Colors.Aqua);
            }

            // set the cursor
        adorner.Cursor = System.Windows.Input.Cursors.Arrow;
        // Non-container zones take their visibility from CheckVisibility; container thumbs keep
        // the default here and are hidden later by SizersVisible.
        if (!(AdornedElement is ContainerZone))
        {
                adorner.Visibility = CheckVisibility(AdornedElement);
        }

            // add to the visual tree
            _VisualChildren.Add(adorner);

            // return adorner
            return adorner;
        }

        /// <summary>
        /// Gets the thumb visibility for a zone; container zones get hidden thumbs
        /// </summary>
        /// <param name="adornedElement"></param>
        /// <returns></returns>
        private Visibility CheckVisibility(BaseZone adornedElement)
        {
            // The only rule applied to thumb visibility is the zone type: ContainerZone and its
            // subclasses get Hidden, every other zone Visible.
            return (adornedElement is ContainerZone) ? Visibility.Hidden : Visibility.Visible;
        }

        /// <summary>
        /// Create the X and Y indicator lines
        /// </summary>
        private void CreateIndicatorLines()
        {
            // height line
            _HeightLine = new Polyline();
            // The width and height lines start hidden and share the dotted pattern created in
            // CreateXyAxisLines, which must run first or _dcol would still be null.
            _HeightLine.Visibility = Visibility.Hidden;
            _HeightLine.Stroke = _OutlineBrush;
            _HeightLine.StrokeThickness = 1.0;
            // Sharing one DoubleCollection means a change to _dcol alters the dash pattern of
            // every shape that uses it.
            _HeightLine.StrokeDashArray = this._dcol;
            _VisualChildren.Add(_HeightLine);

            // create the height label
            _HeightLabel = new TextBlock();
            _HeightLabel.RenderTransformOrigin = new Point(0.5, 0.5);
            // The dimension labels share the counter-rotation transform with the rotation label so
            // they stay level on screen; for a zone that cannot rotate that transform is null and
            // the labels are not rotated.
            _HeightLabel.RenderTransform = _LabelTransform;
            _HeightLabel.Foreground = _OutlineBrush;
            _HeightLabel.Visibility = Visibility.Hidden;
            _VisualChildren.Add(_HeightLabel);

            // width line
            _WidthLine = new Polyline();
            _WidthLine.Visibility = Visibility.Hidden;
            _WidthLine.Stroke = _OutlineBrush;
            _WidthLine.StrokeThickness = 1.0;
            _WidthLine.StrokeDashArray = this._dcol;
            _VisualChildren.Add(_WidthLine);

            // create the width label
            _WidthLabel = new TextBlock();
            _WidthLabel.RenderTransformOrigin = new Point(0.5, 0.5);
            _WidthLabel.RenderTransform = _LabelTransform;
            _WidthLabel.Foreground = _OutlineBrush;
            _WidthLabel.Visibility = Visibility.Hidden;
            _VisualChildren.Add(_WidthLabel);
        }
        
        /// <summary>
        /// Create the X and Y axis lines
        /// </summary>
        private void CreateXyAxisLines()
        {
            // create the x-axis line
            _XAxisLine = new Line();
            // Axis lines and position labels start hidden and appear only while IsMoving is true.
            _XAxisLine.Visibility = Visibility.Hidden;
            _XAxisLine.X1 = 0.0;
            _XAxisLine.X2 = 24.0;
            _XAxisLine.Y1 = 1.0;
            _XAxisLine.Y2 = 1.0;
            _XAxisLine.Stroke = _OutlineBrush;
            // A single dash length of 1 makes dashes and gaps each one stroke thickness long,
            // giving a dotted line; the same collection is reused by the Y axis line, the
            // indicator lines and the moving outline.
            this._dcol = new DoubleCollection();
            this._dcol.Add(1.0);
            _XAxisLine.StrokeDashArray = this._dcol;
            _XAxisLine.StrokeThickness = 1.0;
            _VisualChildren.Add(_XAxisLine);
            // The rotation connector line is created only together with the rotation thumb;
            // ArrangeOverride and SizersVisible touch it only under the same _CanRotate check.
            if (_CanRotate)
            {
                _RotateLine = new Line();
                _RotateLine.X1 = 1.0;
                _RotateLine.X2 = 1.0;
                _RotateLine.Y1 = 0.0;
                _RotateLine.Y2 = 100.0;
                _RotateLine.Stroke = _OutlineBrush;
                _RotateLine.StrokeThickness = 1.0;
                _VisualChildren.Add(_RotateLine);
            }

            // create the x position of the zone acording to the ruler's position
            _XAxisPosLabel = new TextBlock();
            _XAxisPosLabel.Foreground = _OutlineBrush;
            // The initial text is formatted with the invariant culture; later updates switch to a
            // rounded whole number.
            _XAxisPosLabel.Text = AdornedElement.Left.ToString(CultureInfo.InvariantCulture);
            _XAxisPosLabel.HorizontalAlignment = HorizontalAlignment.Left;
            _XAxisPosLabel.Visibility = Visibility.Hidden;
            _VisualChildren.Add(_XAxisPosLabel);

            // create the y-axis line
            _YAxisLine = new Line();
            // The vertical axis line is drawn 4000 units long but is arranged into the 22 unit
            // slot given by _YLeftBegin and _YLeftHeight, which ends at the zone's top edge.
            _YAxisLine.Visibility = Visibility.Hidden;
            _YAxisLine.X1 = 1.0;
            _YAxisLine.X2 = 1.0;
            _YAxisLine.Y1 = 0.0;
            _YAxisLine.Y2 = 4000.0;
            _YAxisLine.Stroke = _OutlineBrush;
            _YAxisLine.StrokeDashArray = this._dcol;
            _YAxisLine.StrokeThickness = 1.0;
            _VisualChildren.Add(_YAxisLine);
            // create the y position of the zone acording to the ruler's position
            _YAxisPosLabel = new TextBlock();
            _YAxisPosLabel.Foreground = _OutlineBrush;
            _YAxisPosLabel.Text = AdornedElement.Top.ToString(CultureInfo.InvariantCulture);
            _YAxisPosLabel.HorizontalAlignment = HorizontalAlignment.Right;
            _YAxisPosLabel.Visibility = Visibility.Hidden;
            _VisualChildren.Add(_YAxisPosLabel);
        }
        
        /// <summary>
        /// create the actual zone adorners
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification="internal method, all usages have been checked")]
        [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1062:MoxieError1", MessageId="_Rotate", Justification = " _Rotate can only throw an exception when the referenced engine is disposed and will not get dipsosed")]
        private void CreateZoneAdorners()
        {
            // Corner thumbs use the round style and edge thumbs the square style; all are added to
            // the visual tree in this order, after the outline and axis elements, so they paint on
            // top of them.
            _TopLeft = BuildAdorner(RoundThumbStyle);
            _TopRight = BuildAdorner(RoundThumbStyle);
            _BottomLeft = BuildAdorner(RoundThumbStyle);
            _BottomRight = BuildAdorner(RoundThumbStyle);
            _MidLeft = BuildAdorner(SquareThumbStyle);
            _MidRight = BuildAdorner(SquareThumbStyle);
            _MidTop = BuildAdorner(SquareThumbStyle);
            _MidBottom = BuildAdorner(SquareThumbStyle);
            // Rotatable panel zones get cursors matching their current angle at once; every other
            // zone uses the unrotated layout.
            if (_CanRotate)
            {
                _Rotate = BuildAdorner(RoundThumbStyle);
                _Rotate.Cursor = RotationCursor;
                if (AdornedElement is PanelZone panel)
                    AdjustCursors(panel.RotationAngle);
            }
            else
            {
                // Angle 0 gives the default cursor set: horizontal on the side thumbs, vertical on
                // the top and bottom thumbs and diagonal on the corners.
                AdjustCursors(0.0);
            }

            // Every thumb shares the same start and completion handlers, so the
            // BeginUpdate/BeginResize and EndResize/EndUpdate pairs bracket all resize and rotate
            // drags alike; only the DragDelta handler differs per thumb.
            _BottomLeft.DragDelta += HandleBottomLeft;
            _BottomLeft.DragStarted += SizerDragStarted;
            _BottomLeft.DragCompleted += SizerDragComplete;
            _BottomRight.DragDelta += HandleBottomRight;
            _BottomRight.DragStarted += SizerDragStarted;
            _BottomRight.DragCompleted += SizerDragComplete;
            _TopLeft.DragDelta += HandleTopLeft;
            _TopLeft.DragStarted += SizerDragStarted;
            _TopLeft.DragCompleted += SizerDragComplete;
            _TopRight.DragDelta += HandleTopRight;
            _TopRight.DragStarted += SizerDragStarted;
            _TopRight.DragCompleted += SizerDragComplete;
            _MidLeft.DragDelta += HandleMidLeft;
            _MidLeft.DragStarted += SizerDragStarted;
            _MidLeft.DragCompleted += SizerDragComplete;
            _MidRight.DragDelta += HandleMidRight;
            _MidRight.DragStarted += SizerDragStarted;
            _MidRight.DragCompleted += SizerDragComplete;
            _MidTop.DragDelta += HandleMidTop;
            _MidTop.DragStarted += SizerDragStarted;
            _MidTop.DragCompleted += SizerDragComplete;
            if (_Rotate != null)
            {
                _Rotate.DragDelta += HandleRotate;
                _Rotate.DragStarted += SizerDragStarted;
                _Rotate.DragCompleted += SizerDragComplete;
            }

            _MidBottom.DragDelta += HandleMidBottom;
            _MidBottom.DragStarted += SizerDragStarted;
            _MidBottom.DragCompleted += SizerDragComplete;
        }

        /// <summary>
        /// Create the zone outline rectangle
        /// </summary>
        private void CreateZoneOutline()
        {
            // size rectangle    
            _SizerRect = new Rectangle();
            // 0.8 is the resting outline thickness; OnIsMovingChanged thickens it during a move
            // and resets it to this exact value afterwards.
            _SizerRect.StrokeThickness = 0.8;
            _SizerRect.Stroke = _OutlineBrush;
            _VisualChildren.Add(_SizerRect);
        }

        /// <summary>
        /// Values strictly between -1e-9 and 1e-9 become exactly 0; this removes the tiny
        /// trigonometric residue left by angles such as pi/2 and pi.
        /// </summary>
        private void EnsureMovement(ref double value)
        {
            if (value < movementDelta && value > -movementDelta)
            {
                value = 0.0;
            }
        }

        /// <summary>
        /// Strictly positive only, so a size that would become exactly 0 is rejected by the snap
        /// checks that use this.
        /// </summary>
        private bool GreaterThanZero(double value)
        {
            return (value > 0);
        }

        /// <summary>
        /// Handle the drag of the bottom left thumb
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "internal method, all usages have been checked")]
        private void HandleBottomLeft(object sender, DragDeltaEventArgs args)
        {
            // With Shift held the corner keeps the zone's proportions and the ordinary grid
            // snapping below is not used.
            if (IsShiftKeyAspectLock())
            {
                HandleBottomLeftLockedAspect(args);
                return;
            }

            // Dividing by _Scale turns screen pixels into zone units before truncating: a 15 pixel
            // drag at scale 2 becomes 7.5 and then 7.
            Vector truncatedVector = new Vector(Math.Truncate(args.HorizontalChange / _Scale), Math.Truncate(args.VerticalChange / _Scale));
            if (truncatedVector.Y != 0 || truncatedVector.X != 0)
            {
                // Dragging the bottom-left corner grows the height with Y and shrinks the width
                // with X, so both results must stay above zero; otherwise this delta is dropped.
                if (AdornedElement.Height + truncatedVector.Y > 0 && AdornedElement.Width - truncatedVector.X > 0)
                {
                    Rect requestedRect = new Rect(AdornedElement.Left + truncatedVector.X, AdornedElement.Top, 
                        AdornedElement.Width - truncatedVector.X, AdornedElement.Height + truncatedVector.Y);

                    // The bottom check changes only the height; the left check, with resize true,
                    // moves Left and adjusts Width together so the right edge stays put.
                    ZoneThumbsBottomCheck(truncatedVector, requestedRect);
                    ZoneThumbsLeftCheck(truncatedVector, requestedRect, true);
                    
                    UpdateAdornerDimensionText();
                }
            }
        }

        /// <summary>
        /// Projects the drag onto the down-left diagonal (1.25 pi, with y up) so only movement
        /// along that diagonal counts, then resizes the bottom edge and the left edge through
        /// AdjustAspectDimensions. The width permission is not consulted here;
        /// AdjustAspectDimensions checks it itself.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "arguments are fully covered by the Zone base class")]
        [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1062:MoxieError1", MessageId = "AdornedElement", Justification="AdornedElement is a datapresenter's object, all usage is save")]
        private void HandleBottomLeftLockedAspect(DragDeltaEventArgs args)
        {
            Vector delta = new Vector(args.HorizontalChange / this._Scale, args.VerticalChange / this._Scale);
            
            // Possible conditions could make impossible to resize one dimension
            if (!_CanChangeHeight)
            {
                delta.Y = 0;
            }
            if (!_CanMoveLeft)
            {
                delta.X = 0;
            }

            // Example: a drag of (-10, 10) has atan2(-10, -10) = -0.75 pi, so the difference is 2
            // pi, its cosine 1 and zoomDelta the full length of about 14.1.
            double absoluteDeltaAngle = (Math.PI * 1.25) - Math.Atan2(-delta.Y, delta.X);
            double zoomDelta = delta.Length * Math.Cos(absoluteDeltaAngle);

            // Rebuilding the vector from zoomDelta along the diagonal gives about (-10, 10) for
            // that example, while a sideways drag such as (10, 10) has a zero projection and
            // changes nothing.
            delta.Y = -zoomDelta * Math.Sin(Math.PI * 1.25);
            delta.X = zoomDelta * Math.Cos(Math.PI * 1.25);

            // The bottom edge (1.5 pi) and then the left edge (pi) each take their share of the
            // same diagonal; the second call reads the Width, Height, Left and Top left by the
            // first.
            AdjustAspectDimensions(delta, Math.PI * 1.5);
            AdjustAspectDimensions(delta, Math.PI);

            UpdateAdornerDimensionText();
        }

        /// <summary>
        /// Handle the drag of the bottom right thumb
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "internal method, all usages have been checked")]
        private void HandleBottomRight(object sender, DragDeltaEventArgs args)
        {
            // Shift switches to the proportional path; otherwise the bottom and right edges follow
            // the truncated drag independently.
            if (IsShiftKeyAspectLock())
            {
                HandleBottomRightLockedAspect(args);
                return;
            }

            Vector truncatedVector = new Vector(Math.Truncate(args.HorizontalChange / _Scale), Math.Truncate(args.VerticalChange / _Scale));
            if (truncatedVector.Y != 0 || truncatedVector.X != 0)
            {
                // Both sizes grow with the drag here, so a drag that would make either one zero or
                // negative is ignored.
                if (AdornedElement.Width + truncatedVector.X > 0 && AdornedElement.Height + truncatedVector.Y > 0)
                {
                    Rect requestedRect = new Rect(AdornedElement.Left, AdornedElement.Top,
                        AdornedElement.Width + truncatedVector.X,
                        AdornedElement.Height + truncatedVector.Y);

                    ZoneThumbsBottomCheck(truncatedVector, requestedRect);
                    ZoneThumbsRightCheck(truncatedVector, requestedRect);

                    UpdateAdornerDimensionText();
                }
            }
        }

        /// <summary>
        /// Projects the drag onto the down-right diagonal (1.75 pi) and lets AdjustAspectDimensions
        /// grow the bottom edge and then the right edge by the projected length.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "arguments are fully covered by the Zone base class")]
        [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1062:MoxieError1", MessageId = "AdornedElement", Justification="AdornedElement is a datapresenter's object, all usage is save")]
        private void HandleBottomRightLockedAspect(DragDeltaEventArgs args)
        {
            Vector delta = new Vector(args.HorizontalChange / _Scale, args.VerticalChange / _Scale);

            // Possible conditions could make impossible to resize one dimension
            if (!_CanChangeHeight)
            {
                delta.Y = 0;
            }
            if (!_CanChangeWidth)
            {
                delta.X = 0;
            }

            // The handler is entered only from HandleBottomRight when Shift is down, so this check
            // holds on every call that reaches it.
            if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
            {
                double absoluteDeltaAngle = (7 * Math.PI / 4) - Math.Atan2(-delta.Y, delta.X);
                double zoomDelta = delta.Length * Math.Cos(absoluteDeltaAngle);

                delta.Y = -zoomDelta * Math.Sin(7 * Math.PI / 4);
                delta.X = zoomDelta * Math.Cos(7 * Math.PI / 4);
            }

            // Angle 1.5 pi makes the first call change only height and angle 0 makes the second
            // change only width; for an unrotated zone neither call moves Top or Left.
            AdjustAspectDimensions(delta, Math.PI * 1.5);
            AdjustAspectDimensions(delta, 0);

            UpdateAdornerDimensionText();
        }

        /// <summary>
        /// The bottom edge reacts only to vertical movement; horizontal drag is truncated but
        /// ignored, and the height must stay above zero.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification="internal method, all usages have been checked")]
        private void HandleMidBottom(object sender, DragDeltaEventArgs args)
        {
            Vector truncatedVector = new Vector(Math.Truncate(args.HorizontalChange / _Scale), Math.Truncate(args.VerticalChange / _Scale));
            if (truncatedVector.Y != 0 && AdornedElement.Height + truncatedVector.Y > 0)
            {
                Rect requestedRect = new Rect(AdornedElement.Left, AdornedElement.Top, AdornedElement.Width, AdornedElement.Height + truncatedVector.Y);

                ZoneThumbsBottomCheck(truncatedVector, requestedRect);

                UpdateAdornerDimensionText();
            }
        }

        /// <summary>
        /// Dragging the left edge moves Left by X and shrinks Width by X so the right edge stays
        /// fixed: Left 100, Width 80 and X = -5 give Left 95 and Width 85.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification="internal method, all usages have been checked")]
        private void HandleMidLeft(object sender, DragDeltaEventArgs args)
        {
            Vector truncatedVector = new Vector(Math.Truncate(args.HorizontalChange / _Scale), Math.Truncate(args.VerticalChange / _Scale));
            if (truncatedVector.X != 0 && AdornedElement.Width - truncatedVector.X > 0)
            {
                Rect requestedRect = new Rect(AdornedElement.Left + truncatedVector.X, AdornedElement.Top, AdornedElement.Width - truncatedVector.X, AdornedElement.Height);

                ZoneThumbsLeftCheck(truncatedVector, requestedRect, true);

                UpdateAdornerDimensionText();
            }
        }

        /// <summary>
        /// Only Width changes; Left stays, so the right edge follows the drag.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification="internal method, all usages have been checked")]
       private void HandleMidRight(object sender, DragDeltaEventArgs args)
        {
            Vector truncatedVector = new Vector(Math.Truncate(args.HorizontalChange / _Scale), Math.Truncate(args.VerticalChange / _Scale));
            if (truncatedVector.X != 0 && AdornedElement.Width + truncatedVector.X > 0)
            {
                Rect requestedRect = new Rect(AdornedElement.Left, AdornedElement.Top, AdornedElement.Width + truncatedVector.X, AdornedElement.Height);

                ZoneThumbsRightCheck(truncatedVector, requestedRect);

                UpdateAdornerDimensionText();
            }
        }

        /// <summary>
        /// Dragging the top edge moves Top by Y and shrinks Height by Y so the bottom edge stays
        /// fixed.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification="internal method, all usages have been checked")]
        private void HandleMidTop(object sender, DragDeltaEventArgs args)
        {
            Vector truncatedVector = new Vector(Math.Truncate(args.HorizontalChange / _Scale), Math.Truncate(args.VerticalChange / _Scale));
            if (truncatedVector.Y != 0 && AdornedElement.Height - truncatedVector.Y > 0)
            {
                Rect requestedRect = new Rect(AdornedElement.Left, AdornedElement.Top + truncatedVector.Y, AdornedElement.Width, AdornedElement.Height - truncatedVector.Y);

                ZoneThumbsTopCheck(truncatedVector, requestedRect, true);

                UpdateAdornerDimensionText();
            }
        }

        /// <summary>
        /// Computes the angle from the zone centre to the mouse, in the parent's coordinates, and
        /// writes it as whole degrees in the range above -180 up to 180, with 0 meaning the mouse
        /// is straight above the centre.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification="internal method, all usages have been checked")]
        [SuppressMessage("Microsoft.Design", "CA1062:MoxieError1", Justification="Zone setter returns false when not able to modify the zone.")]
        private void HandleRotate(object sender, DragDeltaEventArgs args)
        {
            PanelZone zone = AdornedElement as PanelZone;
            // Only panel zones whose rotation the manager allows are changed; other zones ignore
            // the drag.
            if (zone != null && _Manager.CanSetProperty(zone, PanelZone.RotationAngleProperty))
            {
                // get zone center, not truncated to avoid rounded down angles
                Point center = new Point(AdornedElement.Left + AdornedElement.Width / 2,
                    AdornedElement.Top + AdornedElement.Height / 2);

                // get current mouse position
                Point currentMousePos = Mouse.GetPosition(AdornedElement.Parent as IInputElement);

                // calculate angle from center to current mouse pos
                double angle = Math.Atan2(center.Y - currentMousePos.Y,
                    currentMousePos.X - center.X) - (Math.PI / 2);

                // if shift key is pressed, we snape to 15degree boundaries
                if (IsShiftKeyAspectLock())
                {
                    // ShiftSnapAngle is 15 degrees in radians, so an angle of 22 degrees rounds to
                    // 15 and 23 degrees rounds to 30.
                    angle = Math.Round(angle / ShiftSnapAngle) * ShiftSnapAngle;
                }

                // convert angle from radians to degrees and round to int degrees
                double angleDeg = -Math.Round(angle * 180.0 / Math.PI);

                // After negation the angle lies from -90 up to below 270, with the mouse to the
                // right giving 90 and below giving 180; values above 180 are shifted down, so the
                // mouse below-left gives 225 and then -135.
                if (angleDeg > 180 && angleDeg <= 270)
                {
                    angleDeg -= 360;
                }

                // set the zones rotation angle
                _Manager.SetProperty(zone, PanelZone.RotationAngleProperty, angleDeg);

                // adjust cursors
                AdjustCursors(angleDeg);
            }
        }

        /// <summary>
        /// The top-left corner moves both Left and Top and shrinks both sizes by the same truncated
        /// amounts, so the bottom-right corner stays fixed.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification="internal method, all usages have been checked")]
        private void HandleTopLeft(object sender, DragDeltaEventArgs args)
        {
            if (IsShiftKeyAspectLock())
            {
                HandleTopLeftLockedAspect(args);
                return;
            }

            Vector truncatedVector = new Vector(Math.Truncate(args.HorizontalChange / _Scale), Math.Truncate(args.VerticalChange / _Scale));
            if (truncatedVector.Y != 0 || truncatedVector.X != 0)
            {
                // Both remaining sizes must stay above zero or the whole delta is discarded.
                if (AdornedElement.Width - truncatedVector.X >0 && AdornedElement.Height - truncatedVector.Y >0)
                {
                    Rect requestedRect = new Rect(AdornedElement.Left + truncatedVector.X, AdornedElement.Top + truncatedVector.Y,
                        AdornedElement.Width - truncatedVector.X,
                        AdornedElement.Height - truncatedVector.Y);

                    ZoneThumbsLeftCheck(truncatedVector, requestedRect, true);
                    ZoneThumbsTopCheck(truncatedVector, requestedRect, true);

                    UpdateAdornerDimensionText();
                }
            }
        }

        /// <summary>
        /// Projects the drag onto the up-left diagonal (0.75 pi) and grows the top edge and then
        /// the left edge by that projected length; movement is blocked per axis when either the
        /// position or the size on that axis cannot be changed.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "arguments are fully covered by the Zone base class")]
        [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1062:MoxieError1", MessageId = "AdornedElement", Justification="AdornedElement is a datapresenter's object, all usage is save")]
        private void HandleTopLeftLockedAspect(DragDeltaEventArgs args)
        {
            // Up-left in y-up coordinates; a drag of (-10, -10) lies exactly on this direction and
            // counts fully.
            double opposite = Math.PI * 0.75;
        
            Vector delta = new Vector(args.HorizontalChange / this._Scale, args.VerticalChange / this._Scale);

            // Possible conditions could make impossible to resize one dimension
            if (!_CanMoveLeft || !_CanChangeWidth)
            {
                delta.X = 0;
            }

            if (!_CanMoveTop || !_CanChangeHeight)
            {
                delta.Y = 0;
            }

            if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
            {
                double absoluteDeltaAngle = opposite - Math.Atan2(-delta.Y, delta.X);
                double zoomDelta = delta.Length * Math.Cos(absoluteDeltaAngle);

                delta.Y = -zoomDelta * Math.Sin(Math.PI * 0.75);
                delta.X = zoomDelta * Math.Cos(Math.PI * 0.75);
            }

            // Angle pi/2 moves Top up by the height change and pi moves Left left by the width
            // change, so the bottom-right corner stays in place.
            AdjustAspectDimensions(delta, Math.PI / 2);
            AdjustAspectDimensions(delta, Math.PI);

            UpdateAdornerDimensionText();
        }

        /// <summary>
        /// Handle the drag of the top right thumb
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "internal method, all usages have been checked")]
        private void HandleTopRight(object sender, DragDeltaEventArgs args)
        {
            // Shift switches to the proportional path for this corner too.
            if (IsShiftKeyAspectLock())
            {
                HandleTopRightLockedAspect(args);
                return;
            }

            Vector truncatedVector = new Vector(Math.Truncate(args.HorizontalChange / _Scale), Math.Truncate(args.VerticalChange / _Scale));
            if (truncatedVector.Y != 0 || truncatedVector.X != 0)
            {
                // Width grows with X and Height shrinks with Y for this corner, so both results
                // must stay above zero.
                if (AdornedElement.Width + truncatedVector.X >0 && AdornedElement.Height - truncatedVector.Y>0)
                {
                    Rect requestedRect = new Rect(AdornedElement.Left, AdornedElement.Top + truncatedVector.Y, AdornedElement.Width + truncatedVector.X, AdornedElement.Height - truncatedVector.Y);

                    ZoneThumbsTopCheck(truncatedVector, requestedRect, true);
                    ZoneThumbsRightCheck(truncatedVector, requestedRect);

                    UpdateAdornerDimensionText();
                }
            }
        }

        /// <summary>
        /// Projects the drag onto the up-right diagonal (0.25 pi) and then grows the top edge and
        /// the right edge, which keeps the bottom-left corner fixed for an unrotated zone.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "arguments are fully covered by the Zone base class")]
        private void HandleTopRightLockedAspect(DragDeltaEventArgs args)
        {
            double opposite = Math.PI * 0.25;

            Vector delta = new Vector(args.HorizontalChange / _Scale, args.VerticalChange / _Scale);

            // Possible conditions could make impossible to resize one dimension
            if (!_CanChangeWidth)
            {
                delta.X = 0;
            }
            if (!_CanChangeHeight || !_CanMoveTop)
            {
                delta.Y = 0;
            }

            {
                // Here the projection runs without checking Shift; the only caller reaches it with
                // Shift held, so the outcome matches the other corner handlers.
                double absoluteDeltaAngle = opposite - Math.Atan2(-delta.Y, delta.X);
                double zoomDelta = delta.Length * Math.Cos(absoluteDeltaAngle);

                delta.Y = -zoomDelta * Math.Sin(Math.PI * 0.25);
                delta.X = zoomDelta * Math.Cos(Math.PI * 0.25);
            }

            // The top-edge call moves Top and grows Height; the right-edge call grows Width with
            // no change of Left.
            AdjustAspectDimensions(delta, Math.PI / 2);
            AdjustAspectDimensions(delta, 0);

            UpdateAdornerDimensionText();
        }

        /// <summary>
        /// Check if Aspect Ratio Lock must be applied
        /// </summary>
        /// <returns>True if required</returns>
        private static bool IsShiftKeyAspectLock()
        {
            // Reads the live keyboard state at each call, so pressing or releasing Shift in the
            // middle of a drag switches behaviour on the next delta.
            return (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
        }

        /// <summary>
        /// Says if snapping to the grid or guide lines is possible for the zone
        /// </summary>
        /// <returns>Can use snap to grid functionality</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "arguments are fully covered by the Zone base class")]
        private bool IsSnapToGridPossible()
        {
            // Snapping is available only to panel zones; any other zone type always skips it.
            PanelZone zone = AdornedElement as PanelZone;

            if (zone == null)
            {
                return false;
            }

            // A rotated zone or a held Shift key turns snapping off, since the snap probes use
            // unrotated edge positions.
            if (zone.RotationAngle != 0 || IsShiftKeyAspectLock())
            {
                return false;
            }

            // Snapping also needs the grid or guide lines on screen and the snap manager reporting
            // that it is snapping.
            if (_Manager.ShowGrid || _Manager.ShowGuideLines )
            {
                if (_Manager.SnapManager.IsSnapping)
                {
                    return true;
                }
            }
            
            return false;
        }

        /// <summary>
        /// Handle mode signaling when the movement mode starts or stops
        /// </summary>
        /// <param name="moving"></param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "internal method, all usages have been checked")]
        [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1062:MoxieError1", MessageId = "AdornedElement", Justification = "AdornedElement is a datapresenter's object, all usage is save")]
        private void OnIsMovingChanged(bool moving)
        {
            // Starting a move opens a manager update that is closed only when IsMoving is set back
            // to false.
            if (moving)
            {
                _Manager.BeginUpdate();
                _SizerRect.StrokeDashArray = _dcol;         // dashed border while moving
                // The thickness is increased relative to the current value, 0.8 to 2.1 from rest,
                // while the reset below sets an absolute 0.8.
                _SizerRect.StrokeThickness += 1.3;

                _XAxisLine.Visibility = Visibility.Visible;
                _XAxisPosLabel.Visibility = Visibility.Visible;
                _YAxisLine.Visibility = Visibility.Visible;
                _YAxisPosLabel.Visibility = Visibility.Visible;

                // Thumbs are hidden during a move; ArrangeOverride leaves mid-thumb visibility
                // alone while _IsMoving is set, so they stay hidden.
                SizersVisible(false);
                _XAxisPosLabel.Text = Convert.ToString((int) Math.Round(AdornedElement.Left));
                _YAxisPosLabel.Text = Convert.ToString((int) Math.Round(AdornedElement.Top));

                // update ruler's zone's indicators:
                _Manager.CurrentDesign.DesignSurface.UpdateMoveIndicatorsInRulers(AdornedElement.Width,AdornedElement.Height,AdornedElement.Left,AdornedElement.Top);
            }
            else
            {
                // Clearing the dash array restores the solid outline used when not moving.
                _SizerRect.StrokeDashArray = null;          // solid border
                _SizerRect.StrokeThickness = 0.8;

                _XAxisLine.Visibility = Visibility.Hidden;
                _XAxisPosLabel.Visibility = Visibility.Hidden;
                _YAxisLine.Visibility = Visibility.Hidden;
                _YAxisPosLabel.Visibility = Visibility.Hidden;
                SizersVisible(true);
                // EndUpdate comes last, after the thumbs are visible again, closing the update
                // opened when the move started.
                _Manager.EndUpdate();
            }
        }

        /// <summary>
        /// The resizing drag has ended
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Always using parameters in calling methods, signature cannot be changed to satisfy")]
        private void SizerDragComplete(object sender, DragCompletedEventArgs args)
        {
            // The calls run in the reverse order of SizerDragStarted, closing the resize before
            // the update that encloses it.
            _Manager.EndResize();
            _Manager.EndUpdate();
            _WidthLabel.Visibility = Visibility.Hidden;
            _HeightLabel.Visibility = Visibility.Hidden;

            // Reference equality with _Rotate limits the rotation-specific cleanup to the rotation
            // thumb.
            if (sender is Thumb && sender == _Rotate)
            {
                _Rotate.Cursor = RotationCursor;
                _RotationLabel.Visibility = Visibility.Hidden;
            }
            _Manager.CurrentDesign.DesignSurface.RefreshRulersIndicators(); //refresh
        
        }
        
        /// <summary>
        /// The resizing drag has started
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Always using parameters in calling methods, signature cannot be changed to satisfy")]
        private void SizerDragStarted(object sender, DragStartedEventArgs e)
        {
            // Permissions are read once per drag and cached in these flags; the handlers and snap
            // checks rely on them until the next drag starts, and MoveZone uses whatever they held
            // last.
            _CanMoveTop = _Manager.CanSetProperty(AdornedElement, BaseZone.TopProperty);
            _CanMoveLeft = _Manager.CanSetProperty(AdornedElement, BaseZone.LeftProperty);
            _CanChangeHeight = _Manager.CanSetProperty(AdornedElement, BaseZone.HeightProperty);
            _CanChangeWidth = _Manager.CanSetProperty(AdornedElement, BaseZone.WidthProperty);

            // The labels get fresh text before they become visible, so they never show values from
            // an earlier drag.
            UpdateAdornerDimensionText();
            _WidthLabel.Visibility = Visibility.Visible;
            _HeightLabel.Visibility = Visibility.Visible;
            _ZoneLastSize = AdornedElement.RenderSize;

            if (sender is Thumb && sender == _Rotate)
            {
                _Rotate.Cursor = RotationCursor;
                _RotationLabel.Visibility = Visibility.Visible;
            }

            // BeginUpdate is called before BeginResize so the resize nests inside the update;
            // SizerDragComplete closes them in reverse.
            _Manager.BeginUpdate();
            _Manager.BeginResize();
            _Manager.CurrentDesign.DesignSurface.UpdateMoveIndicatorsInRulers(AdornedElement.Width, AdornedElement.Height, AdornedElement.Left, AdornedElement.Top);
        }

        /// <summary>
        /// change the visibility state of the sizer thumbs
        /// </summary>
        /// <param name="showThem"></param>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId="CheckVisibility", Justification="We need to read the value of CheckVisibility here but never modify or use it after that")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification="internal method, all usages have been checked")]
        [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1806:SONAR_AVOID_UNUSED_JAVA_PRIMITIVE_TYPE", Justification="We need to read the value of CheckVisibility here but never modify or use it after that")]
        [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1806:SONAR_AVOID_UNUSED_JAVA_PRIMITIVE_OBJECT_TYPE", Justification="We need to read the value of CheckVisibility here but never modify or use it after that")]
        private void SizersVisible(bool showThem)
        {
            // Thumbs become visible only when requested and the zone is not a container zone; in
            // every other case all thumbs, plus the rotation thumb and its line when present, are
            // hidden.
            Visibility visible = Visibility.Hidden; // not visible
            if (showThem && CheckVisibility(AdornedElement) == Visibility.Visible)
            {
                visible = Visibility.Visible;
            }

            _TopLeft.Visibility = visible;
            _TopRight.Visibility = visible;
            _BottomLeft.Visibility = visible;
            _BottomRight.Visibility = visible;
            _MidLeft.Visibility = visible;
            _MidRight.Visibility = visible;
            _MidTop.Visibility = visible;
            _MidBottom.Visibility = visible;
            if (_CanRotate)
            {
                _Rotate.Visibility = visible;
                _RotateLine.Visibility = visible;
            }
        }

        /// <summary>
        /// Update the text that contains the size dimensions
        /// </summary>
        [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1062:MoxieError1", MessageId="AdornedElement", Justification="AdornedElement is a datapresenter's object, all usage is save")]
        private void UpdateAdornerDimensionText()
        {
            // The ruler indicators get the zone's Width, Height, Left and Top, while the labels
            // read RenderSize.
            _Manager.CurrentDesign.DesignSurface.UpdateMoveIndicatorsInRulers(AdornedElement.Width, AdornedElement.Height, AdornedElement.Left, AdornedElement.Top);
            // Sizes are shown as whole numbers using Math.Round's default to-even rule, so 120.6
            // shows 121 and 120.5 shows 120.
            _HeightLabel.Text = Convert.ToString((int) Math.Round(AdornedElement.RenderSize.Height));
            _WidthLabel.Text = Convert.ToString((int) Math.Round(AdornedElement.RenderSize.Width));
        }
        
        /// <summary>
        /// Checks if the to be moved zone has a snap attraction to any drag indicator
        /// </summary>
        /// <param name="changeVector">Zone move vector</param>
        /// <returns>Whether a snap is hit</returns>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "IsSnapToHorizontalLineAvailable", Justification ="The value is not needed, will never be used.")]
        [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1806:SONAR_AVOID_UNUSED_JAVA_PRIMITIVE_TYPE", Justification="Only check that the method returned true, do not need the value.")]
        [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1806:SONAR_AVOID_UNUSED_JAVA_PRIMITIVE_OBJECT_TYPE", Justification="Only check that the method returned true, do not need the value.")]
        [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1062:MoxieError1", MessageId = "AdornedElement", Justification="AdornedElement is a datapresenter's object, all usage is save")]
        private bool ZoneSnapCheckBottom(Vector changeVector)
        {
            // Returns true whenever a horizontal snap line is found, even if no height change is
            // written, which tells ZoneThumbsBottomCheck not to apply the plain drag.
            if (!(IsSnapToGridPossible()))
            {   // the GridControl does not warrtant a snap operation at all -- not visible or something
                return false;
            }

            // The probe point is the bottom-left corner after the proposed change; with Top 100,
            // Height 50 and Y = 7 it is at y 157.
            Point bottomLeftPoint = new Point(AdornedElement.Left, AdornedElement.Top + AdornedElement.Height + changeVector.Y);
            double snapValue;
            bool isSnapAvailable = _Manager.SnapManager.IsSnapToHorizontalLineAvailable(bottomLeftPoint, out snapValue);

            if (isSnapAvailable)
            {
                // perform the snap - set the height, keep the top fixed
                if (AdornedElement.Top + AdornedElement.Height != snapValue)
                {
                    // With a snap line at 160 the change is 160 - 100 - 50 = 10, giving height 60
                    // while Top stays 100.
                    double deltaHeight = snapValue - AdornedElement.Top - AdornedElement.Height;
                    if ((_CanChangeHeight) && GreaterThanZero(AdornedElement.Height + deltaHeight))
                    {
                        _Manager.TrySetProperty(AdornedElement, BaseZone.HeightProperty, AdornedElement.Height + deltaHeight);
                    }
                }
                // True is returned even when the height was refused or the edge already sat on the
                // line, so the caller leaves the zone as snapped.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks for a vertical snap line near the proposed left edge; with resize true the right
        /// edge is kept by adjusting Width, with resize false the zone is only shifted.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId="IsSnapToVerticalLineAvailable", Justification="The value is not needed, will never be used.")]
        [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1806:SONAR_AVOID_UNUSED_JAVA_PRIMITIVE_TYPE", Justification="Only check that the method returned true, do not need the value.")]
        [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1806:SONAR_AVOID_UNUSED_JAVA_PRIMITIVE_OBJECT_TYPE", Justification="Only check that the method returned true, do not need the value.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification="internal method, all usages have been checked")]
        [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1062:MoxieError1", MessageId="AdornedElement", Justification="AdornedElement is a datapresenter's object, all usage is save")]
        private bool ZoneSnapCheckLeft(Vector changeVector, bool resize)
        {
            // Changes larger than 60 units in X are not snapped and fall back to the plain move or
            // resize.
            if (!(IsSnapToGridPossible()) || Math.Abs(changeVector.X) > 60)
            {   // the GridControl does not warrtant a snap operation at all -- not visible, or something or snap is to far
                return false; ;
            }

            Point topLeftPoint = new Point(AdornedElement.Left + changeVector.X, AdornedElement.Top);
            double snapValue;
            bool isSnapAvailable = _Manager.SnapManager.IsSnapToVerticalLineAvailable(topLeftPoint, out snapValue);

            if (isSnapAvailable)
            {
                // perform the snap - set the width, change the left...
                if (AdornedElement.Left != snapValue && GreaterThanZero(AdornedElement.Width + AdornedElement.Left - snapValue))
                {
                    // Example: Left 100, Width 80, snap at 96 gives width 80 + 100 - 96 = 84 and
                    // Left 96, so the right edge stays at 180.
                    if (_CanChangeWidth && resize)
                    {
                        _Manager.TrySetProperty(AdornedElement, BaseZone.WidthProperty, AdornedElement.Width + AdornedElement.Left - snapValue);
                    }

                    if (_CanMoveLeft)
                    {
                        _Manager.TrySetProperty(AdornedElement, BaseZone.LeftProperty, snapValue);
                    }
                }
                // Like the other snap checks, a found line returns true even when neither property
                // could be written.
                return true; 
                    }
            return false;
        }

        /// <summary>
        /// Snaps the right edge to a vertical line near its proposed position by changing only
        /// Width.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId="IsSnapToVerticalLineAvailable", Justification="The value is not needed, will never be used.")]
        [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1806:SONAR_AVOID_UNUSED_JAVA_PRIMITIVE_TYPE", Justification="Only check that the method returned true, do not need the value.")]
        [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1806:SONAR_AVOID_UNUSED_JAVA_PRIMITIVE_OBJECT_TYPE", Justification="Only check that the method returned true, do not need the value.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification="internal method, all usages have been checked")]
        private bool ZoneSnapCheckRight(Vector changeVector)
        {
            if (!(IsSnapToGridPossible()))
            {   // the GridControl does not warrtant a snap operation at all -- not visible or something
                return false; ;
            }

            // The probe is the top-right corner after the change; Left 100, Width 80 and X = 6
            // probe at x 186.
            Point topRightPoint = new Point(AdornedElement.Left + AdornedElement.Width + changeVector.X, AdornedElement.Top);
            double snapValue;
            bool isSnapAvailable = _Manager.SnapManager.IsSnapToVerticalLineAvailable(topRightPoint, out snapValue);

            if (isSnapAvailable)
            {
                // perform the snap - set the width
                if (AdornedElement.Left + AdornedElement.Width != snapValue && _CanChangeWidth && GreaterThanZero(snapValue - AdornedElement.Left))
                {
                    // A snap line at 190 gives width 90; a line at or left of Left would give a
                    // non-positive width and is not applied.
                    _Manager.TrySetProperty(AdornedElement, BaseZone.WidthProperty, snapValue - AdornedElement.Left);
                }
                return true;
            }
            return false;
        }
         
        /// <summary>
        /// Snaps the top edge to a horizontal line near its proposed position, moving Top and, when
        /// resizing, adjusting Height so the bottom edge stays put.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId="IsSnapToHorizontalLineAvailable", Justification="The value is not needed, will never be used.")]
        [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1806:SONAR_AVOID_UNUSED_JAVA_PRIMITIVE_TYPE", Justification="Only check that the method returned true, do not need the value.")]
        [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1806:SONAR_AVOID_UNUSED_JAVA_PRIMITIVE_OBJECT_TYPE", Justification="Only check that the method returned true, do not need the value.")]
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId="IsSnapToHorizontalLineAvailable", Justification="The value is not needed, will never be used.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification="internal method, all usages have been checked")]
        [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1062:MoxieError1", MessageId="AdornedElement", Justification="AdornedElement is a datapresenter's object, all usage is save")]
        private bool ZoneSnapCheckTop(Vector changeVector, bool resize)
        {
            // As with the left edge, a Y change larger than 60 units is not snapped.
            if (!(IsSnapToGridPossible()) || Math.Abs(changeVector.Y) > 60)
            {   // the GridControl does not warrtant a snap operation at all -- not visible or something or snap is to far
                return false;
            }

            Point topLeftPoint = new Point(AdornedElement.Left, AdornedElement.Top + changeVector.Y);
            double snapValue;
            bool isSnapAvailable = _Manager.SnapManager.IsSnapToHorizontalLineAvailable(topLeftPoint, out snapValue);

            if (isSnapAvailable)
            {
                // perform the snap - set the height, move the top
                if (AdornedElement.Top != snapValue && GreaterThanZero(AdornedElement.Height + (AdornedElement.Top - snapValue)))
                {
                    if (resize && _CanChangeHeight)
                    {
                        // Top 50, Height 100 and a snap line at 40 give height 110 and Top 40,
                        // keeping the bottom at 150.
                        _Manager.TrySetProperty(AdornedElement, BaseZone.HeightProperty, AdornedElement.Height + (AdornedElement.Top - snapValue));
                    }
                    if (_CanMoveTop)
                    {
                        _Manager.TrySetProperty(AdornedElement, BaseZone.TopProperty, snapValue);
                    }
                }
                return true;
            }
        return false;
        }
        
        /// <summary>
        /// perform the snap check on the bottom Thumb 
        /// </summary>
        /// <param name="changeVector"></param>
        /// <param name="requestedPosition"></param>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId="ZoneSnapCheckBottom", Justification="The value is not needed, will never be used.")]
        [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1806:SONAR_AVOID_UNUSED_JAVA_PRIMITIVE_TYPE", Justification="Only check that the method returned true, do not need the value.")]
        [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1806:SONAR_AVOID_UNUSED_JAVA_PRIMITIVE_OBJECT_TYPE", Justification="Only check that the method returned true, do not need the value.")]
        private void ZoneThumbsBottomCheck(Vector changeVector, Rect requestedPosition)
        {
            // perform the snap check, if snap, abort
            bool snapped = ZoneSnapCheckBottom(changeVector);
            // The plain height is applied only when no snap line took over.
            if (!snapped)
            {
                // post the validataion result and do the update if restrictions are fulfilled
                if (_CanChangeHeight && GreaterThanZero(AdornedElement.Height + (requestedPosition.Height - AdornedElement.Height)))
                {
                    // The expression adds and subtracts the current height, so the value written
                    // equals requestedPosition.Height.
                    _Manager.TrySetProperty(AdornedElement, BaseZone.HeightProperty, AdornedElement.Height + (requestedPosition.Height - AdornedElement.Height));
                }
            }
        }

        /// <summary>
        /// perform the snap check on the left Thumb 
        /// </summary>
        /// <param name="changeVector"></param>
        /// <param name="requestedPosition"></param>
        /// <returns></returns>
        [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1806:SONAR_AVOID_UNUSED_JAVA_PRIMITIVE_TYPE", Justification="Only check that the method returned true, do not need the value.")]
        [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1806:SONAR_AVOID_UNUSED_JAVA_PRIMITIVE_OBJECT_TYPE", Justification="Only check that the method returned true, do not need the value.")]
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId="ZoneSnapCheckLeft", Justification="The value is not needed, will never be used.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification="internal method, all usages have been checked")]
        private bool ZoneThumbsLeftCheck(Vector changeVector, Rect requestedPosition, bool resize)
        {
            // perform the snap check, if snap occured, thumb set were set, abort
            bool snapped = ZoneSnapCheckLeft(changeVector, resize);
            // When no snap line is found the requested Left, and with resize the requested Width,
            // are written; the return value tells whether snapping took over, though the callers
            // in this class ignore it.
            if (!snapped)
            {
                // post the validataion result and do the update
                if (resize && _CanChangeWidth)
                {
                    _Manager.TrySetProperty(AdornedElement, BaseZone.WidthProperty, requestedPosition.Width);
                }
                if (_CanMoveLeft)
                {
                    _Manager.TrySetProperty(AdornedElement, BaseZone.LeftProperty, requestedPosition.Left);
                }
                // False means the requested rectangle, not a snap line, decided the new position.
                return false;
                }
            return true;
        }

        /// <summary>
        /// perform the snap check on the right Thumb 
        /// </summary>
        /// <param name="changeVector"></param>
        /// <param name="requestedPosition"></param>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId="ZoneSnapCheckRight", Justification="The value is not needed, will never be used.")]
        [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1806:SONAR_AVOID_UNUSED_JAVA_PRIMITIVE_TYPE", Justification="Only check that the method returned true, do not need the value.")]
        [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1806:SONAR_AVOID_UNUSED_JAVA_PRIMITIVE_OBJECT_TYPE", Justification="Only check that the method returned true, do not need the value.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "arguments are fully covered by the Zone base class")]
        [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1062:MoxieError1", MessageId="TrySetProperty", Justification="All zone properties used here are accessors to object in the dependency property system")]
        private void ZoneThumbsRightCheck(Vector changeVector, Rect requestedPosition)
        {
            // perform the snap check, if snap, abort
            bool snapped = ZoneSnapCheckRight(changeVector);
            // Only Width changes for the right edge; Left is never touched here.
            if (!snapped)
            {
                if (_CanChangeWidth)
                {
                    _Manager.TrySetProperty(AdornedElement, BaseZone.WidthProperty, requestedPosition.Width);
                }
            }
        }

        /// <summary>
        /// perform the snap check on the top Thumb 
        /// </summary>
        /// <param name="changeVector"></param>
        /// <param name="requestedPosition"></param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "ZoneSnapCheckTop", Justification = "The value is not needed, will never be used.")]
        [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1806:SONAR_AVOID_UNUSED_JAVA_PRIMITIVE_TYPE", Justification="Only check that the method returned true, do not need the value.")]
        [SuppressMessage("Daltemex.NetCodeQualityPack1", "CA1806:SONAR_AVOID_UNUSED_JAVA_PRIMITIVE_OBJECT_TYPE", Justification="Only check that the method returned true, do not need the value.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification="internal method, all usages have been checked")]
        private bool ZoneThumbsTopCheck(Vector changeVector, Rect requestedPosition, bool resize)
        {
            // perform the snap check
            bool snapped = ZoneSnapCheckTop(changeVector, resize);
            // Without a snap the requested Top is applied, and with resize the height grows by how
            // far Top moved up.
            if (!snapped)
            {
                // post the validataion result and do the update
                if (resize && _CanChangeHeight)
                {
                    // Height is derived from the current Top rather than requestedPosition.Height:
                    // Top 50, Height 100 and a requested Top 40 give 110.
                    _Manager.TrySetProperty(AdornedElement, BaseZone.HeightProperty, AdornedElement.Height + (AdornedElement.Top - requestedPosition.Top));
                }
                if (_CanMoveTop)
                {
                    _Manager.TrySetProperty(AdornedElement, BaseZone.TopProperty, requestedPosition.Top);
                }
                return false;
            }
            return true;
        }

        #endregion
    }
}
