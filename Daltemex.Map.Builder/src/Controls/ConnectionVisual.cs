/*
 * Draws one map connection as a WPF DrawingVisual: a line between two MapThumb controls, with
 * arrow strokes and a pen colour taken from a MapLink's direction and status and from the
 * selection state. CreateConnectionVisual builds a GeometryGroup holding one LineGeometry and
 * registers the visual in both thumbs' Arches. It then binds ArrowType to the link through
 * DirectionTypeToArrowEndConverter, which calls GetArrowType. The line's two endpoints are bound
 * to the thumbs' canvas positions and sizes through CanvasCoordinatesToCenterPoint. Geometry
 * changes, ArrowType changes and IsSelected changes all call RenderVisual, which draws only while
 * the visual has a parent; leaving a parent detaches bindings and references.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Daltemex.Presentation.Wayfinding.Data;

namespace Daltemex.MapBuilder.Controls
{
    /// <summary>
    /// Keeps its own geometry in _RenderedGeometry and redraws its content on demand. IsSelected,
    /// from ISelectable, only changes which shared pen is used.
    /// </summary>
    public class ConnectionVisual : DrawingVisual, ISelectable
    {
        /// <summary>
        /// Lazily built pen cache read by GetPen. OnPenChanged resets it to null so the next GetPen
        /// call rebuilds it from the current Stroke and StrokeThickness.
        /// </summary>
        private Pen _Pen;
        /// <summary>
        /// Endpoint binding for StartPoint, measured from Origin toward Head. _VisualHeadBindings
        /// is the same binding with the two thumbs swapped.
        /// </summary>
        private MultiBinding _VisualOriginBindings;
        private MultiBinding _VisualHeadBindings;
        /// <summary>
        /// The single LineGeometry child of the GeometryGroup. Its StartPoint and EndPoint carry
        /// the endpoint bindings, and ClearVisualBindings removes them from it.
        /// </summary>
        private LineGeometry _MainLine;
        /// <summary>
        /// Derives ArrowType from DirectLink and the origin thumb's Id. It is rebuilt each time a
        /// non-null DirectLink is assigned.
        /// </summary>
        private MultiBinding _ArrowTypeBinding;
        /// <summary>
        /// Gate checked first in RenderVisual. It is false until the visual gets a parent and false
        /// again after removal, so nothing is drawn while detached.
        /// </summary>
        private Boolean _VisualRenderingEnabled;
        /// <summary>
        /// Six frozen pens of thickness 2, shared by every connection. Freezing makes each pen
        /// immutable, so one instance can be reused across visuals with no change tracking.
        /// </summary>
        private static Pen[] _FrozenPens = new Pen[6];

        public static readonly DependencyProperty ArrowTypeProperty;
        public static readonly DependencyProperty IsSelectedProperty;

        public static readonly DependencyProperty FillProperty;
        public static readonly DependencyProperty StrokeProperty;
        public static readonly DependencyProperty StrokeThicknessProperty;

        public static readonly DependencyProperty OriginProperty;
        public static readonly DependencyProperty HeadProperty;
        public static readonly DependencyProperty DirectLinkProperty;

        private Geometry _RenderedGeometry;

        private static AngleLineConnectorConverter angleConverter = new AngleLineConnectorConverter();
        /// <summary>
        /// This converter and the arrow-type converter below have no fields, so one static instance
        /// serves every binding of every connection.
        /// </summary>
        private static CanvasCoordinatesToCenterPoint _Converter = new CanvasCoordinatesToCenterPoint();
        private static DirectionTypeToArrowEndConverter _DirectionToArrowTypeConverter = new DirectionTypeToArrowEndConverter();

        #region public

        public double StrokeThickness
        {
            get { return (Double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        public Brush Stroke
        {
            get { return GetValue(StrokeProperty) as Brush; }
            set { SetValue(StrokeProperty, value); }
        }

        public Brush Fill
        {
            get { return GetValue(FillProperty) as Brush; }
            set { SetValue(FillProperty, value); }
        }

        public Geometry RenderedGeometry
        {
            get
            {
                return _RenderedGeometry;
            }
        }

        public MapLink DirectLink
        {
            get { return GetValue(DirectLinkProperty) as MapLink; }
            set { SetValue(DirectLinkProperty, value); }
        }

        public MapThumb Origin
        {
            get { return GetValue(OriginProperty) as MapThumb; }
            set { SetValue(OriginProperty, value); }
        }

        public MapThumb Head
        {
            get { return GetValue(HeadProperty) as MapThumb; }
            set { SetValue(HeadProperty, value); }
        }
        #endregion

        static ConnectionVisual()
        {
            Type ownerType = typeof(ConnectionVisual);

            // ArrowType starts as None. Every change, usually pushed by _ArrowTypeBinding, redraws
            // the visual through OnArrowEndTypeChanged.
            ArrowTypeProperty = DependencyProperty.Register("ArrowType", typeof(ArrowEnds), ownerType,
                new PropertyMetadata(ArrowEnds.None, OnArrowEndTypeChanged));

            IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(Boolean), ownerType,
                new PropertyMetadata(false, OnIsSelectedChanged));

            // Fill, Stroke and StrokeThickness changes only reset the cached _Pen; they do not
            // redraw by themselves.
            FillProperty = DependencyProperty.Register("Fill", typeof(Brush), ownerType,
                new PropertyMetadata(null, OnPenChanged));
            StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush), ownerType,
                new PropertyMetadata(Brushes.DarkGreen, OnPenChanged));
            StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(Double), ownerType,
                new PropertyMetadata(2.0d, OnPenChanged));

            OriginProperty = DependencyProperty.Register("Origin", typeof(MapThumb), ownerType,
                            new PropertyMetadata(null, OnOriginChanged));

            HeadProperty = DependencyProperty.Register("Head", typeof(MapThumb), ownerType,
                new PropertyMetadata(null, OnOriginChanged));

            // A non-null DirectLink triggers CreateArrowTypeBinding. Setting it to null leaves any
            // existing ArrowType binding in place.
            DirectLinkProperty = DependencyProperty.Register("DirectLink", typeof(MapLink), ownerType,
                new PropertyMetadata(null, OnDirectLinkChanged));

            Double thickness = 2.0d;

            var p0 = new Pen();
            p0.Thickness = thickness;
            p0.Brush = Brushes.DarkGreen;
            p0.Freeze();

            var p1 = new Pen();
            p1.Thickness = thickness;
            p1.Brush = Brushes.LightGreen;
            p1.Freeze();

            var p2 = new Pen();
            p2.Thickness = thickness;
            p2.Brush = Brushes.Firebrick;
            p2.Freeze();

            var p3 = new Pen();
            p3.Thickness = thickness;
            p3.Brush = Brushes.Red;
            p3.Freeze();

            var p4 = new Pen();
            p4.Thickness = thickness;
            p4.Brush = Brushes.Gold;
            p4.Freeze();

            var p5 = new Pen();
            p5.Thickness = thickness;
            p5.Brush = Brushes.PaleGoldenrod;
            p5.Freeze();

            // GetPenBasedOnStatus picks from indexes 0 to 3: 0 DarkGreen (selected, open arrows),
            // 1 LightGreen (unselected, open), 2 Firebrick (selected, closed or None), 3 Red
            // (unselected, closed or None).
            _FrozenPens[0] = p0;
            _FrozenPens[1] = p1;
            _FrozenPens[2] = p2;
            _FrozenPens[3] = p3;
            _FrozenPens[4] = p4;
            _FrozenPens[5] = p5;
        }

        /// <summary>
        /// Any geometry other than null is accepted here, but GetLine draws only a GeometryGroup
        /// whose first child is a LineGeometry, as CreateConnectionVisual builds it.
        /// </summary>
        public ConnectionVisual(Geometry renderGeometry, MapThumb origin, MapThumb head)
        {
            if (renderGeometry == null) { throw new System.ArgumentNullException("renderGeometry"); }

            _RenderedGeometry = renderGeometry;
            // Rendering stays off until OnVisualParentChanged sees the first parent, so binding
            // updates during setup draw nothing.
            _VisualRenderingEnabled = false;
            Origin = origin;
            Head = head;

            // Changed fires for changes anywhere inside the group, including the child line's
            // bound endpoints moving with a thumb, so dragging a thumb redraws the connection.
            renderGeometry.Changed += new EventHandler(RenderedGeometryChanged);
        }

        /// <summary>
        /// Forces a redraw; it still does nothing while the visual has no parent.
        /// </summary>
        public void Refresh()
        {
            RenderVisual();
        }

        /// <summary>
        /// All three arguments are required. Steps run in order: geometry, visual, link, Arches
        /// registration, then endpoint bindings.
        /// </summary>
        public static ConnectionVisual CreateConnectionVisual(MapThumb source, MapThumb target, MapLink directLink)
        {
            if(source == null) { throw new ArgumentNullException("source"); }
            if(target == null) { throw new ArgumentNullException("target"); }
            if(directLink == null) {throw new ArgumentNullException("directLink"); }

            GeometryGroup doorGroup = new GeometryGroup();

            LineGeometry lg = new LineGeometry();
            doorGroup.Children.Add(lg);
            ConnectionVisual cVisual = null;
            cVisual = new ConnectionVisual(doorGroup, source, target);
            cVisual._MainLine = lg;

            // Must follow the constructor: assigning DirectLink runs CreateArrowTypeBinding, which
            // reads Origin.MapPointData and needs Origin already set.
            cVisual.DirectLink = directLink;

            // Each thumb records this connection under the other thumb's MapPointData, so either
            // end can find the connection to a given neighbour.
            source.Arches.Add(target.MapPointData, cVisual);
            target.Arches.Add(source.MapPointData, cVisual);
            cVisual._VisualOriginBindings = CreateSourceAndTargetBindings(source, target, cVisual);
            // Arguments are swapped, so the end point is computed on the Head thumb's bounds,
            // facing the Origin thumb.
            cVisual._VisualHeadBindings = CreateSourceAndTargetBindings(target, source, cVisual);

            BindingOperations.SetBinding(lg, LineGeometry.StartPointProperty, cVisual._VisualOriginBindings);
            BindingOperations.SetBinding(lg, LineGeometry.EndPointProperty, cVisual._VisualHeadBindings);
            return cVisual;
        }
        
        /// <summary>
        /// The seven bindings are added in the exact order CanvasCoordinatesToCenterPoint reads
        /// them: source left and top, target left and top, ArrowType, then source width and height.
        /// Reordering them breaks the converter's casts.
        /// </summary>
        public static MultiBinding CreateSourceAndTargetBindings(MapThumb source, MapThumb target, ConnectionVisual cVisual)
        {
            MultiBinding multiBinding = new MultiBinding();

            Binding originLeftBinding = new Binding("(Canvas.Left)");
            Binding originTopBinding = new Binding("(Canvas.Top)");


            multiBinding.Bindings.Add(originLeftBinding);
            multiBinding.Bindings.Add(originTopBinding);

            originLeftBinding.Source = source;
            originTopBinding.Source = source;

            Binding headLeftBinding = new Binding("(Canvas.Left)");
            Binding headTopBinding = new Binding("(Canvas.Top)");
            multiBinding.Bindings.Add(headLeftBinding);
            multiBinding.Bindings.Add(headTopBinding);

            headLeftBinding.Source = target;
            headTopBinding.Source = target;

            // Including ArrowType makes both endpoints re-evaluate when the arrow type changes,
            // because the converter returns the thumb centre for None and BothOpen and an edge
            // point otherwise.
            Binding arrowBinding = new Binding();
            arrowBinding.Source = cVisual;
            arrowBinding.Path = new PropertyPath(ConnectionVisual.ArrowTypeProperty);
            multiBinding.Bindings.Add(arrowBinding);

            // Only the source thumb's size is bound; the target contributes just its top-left
            // corner as the direction to aim at.
            Binding originWidthBinding = new Binding();
            originWidthBinding.Source = source;
            originWidthBinding.Path = new PropertyPath("ActualWidth");

            Binding originHeightBinding = new Binding();
            originHeightBinding.Source = source;
            originHeightBinding.Path = new PropertyPath("ActualHeight");

            multiBinding.Bindings.Add(originWidthBinding);
            multiBinding.Bindings.Add(originHeightBinding);

            multiBinding.Converter = _Converter;


            return multiBinding;
        }

        /// <summary>
        /// A null oldParent means the visual has just been added, so drawing is enabled. Any other
        /// call, whether removal or a move to a new parent, disables drawing and detaches, so a
        /// reparented visual stays blank.
        /// </summary>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            if (null == oldParent)
            {
                _VisualRenderingEnabled = true;
            }
            else
            {
                _VisualRenderingEnabled = false;
                Detach();
            }
            base.OnVisualParentChanged(oldParent);
        }

        /// <summary>
        /// Drops the endpoint bindings first, then releases the thumb and link references, which
        /// also stops the ArrowType binding from being rebuilt.
        /// </summary>
        void Detach()
        {
            ClearVisualBindings();
            Origin = null;
            Head = null;
            DirectLink = null;
        }

        void ClearVisualBindings()
        {
            BindingOperations.ClearAllBindings(_MainLine);
        }

        /// <summary>
        /// Only a non-null new link rebuilds the binding.
        /// </summary>
        private static void OnDirectLinkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConnectionVisual cVisual = d as ConnectionVisual;

            MapLink directLink = e.NewValue as MapLink;

            if (directLink != null)
            {
                cVisual.CreateArrowTypeBinding();
            }
        }

        private void CreateArrowTypeBinding()
        {
            if(DirectLink == null)
            {
                BindingOperations.ClearBinding(this, ConnectionVisual.ArrowTypeProperty);
                _ArrowTypeBinding = null;
                return;
            }

            // Clearing first means assigning a new link replaces the old binding instead of
            // stacking a second one.
            BindingOperations.ClearBinding(this, ConnectionVisual.ArrowTypeProperty);
            _ArrowTypeBinding = new MultiBinding();

            // The converter reads Direction and Status from the link object in slot 1. These
            // bindings exist so that changing either property re-runs the converter.
            Binding directionBinding = new Binding();
            directionBinding.Source = DirectLink;
            directionBinding.Path = new PropertyPath("Direction");

            Binding directLinkBinding = new Binding();
            directLinkBinding.Source = DirectLink;

            Binding originIdBinding = new Binding();
            // Requires Origin to be set; the Id is compared with the link's StartId in
            // GetArrowType.
            originIdBinding.Source = Origin.MapPointData;
            originIdBinding.Path = new PropertyPath("Id");

            Binding statusBinding = new Binding("Status");
            statusBinding.Source = DirectLink;

            _ArrowTypeBinding.Bindings.Add(directionBinding);
            _ArrowTypeBinding.Bindings.Add(directLinkBinding);
            _ArrowTypeBinding.Bindings.Add(originIdBinding);
            _ArrowTypeBinding.Bindings.Add(statusBinding);

            // One-way: ArrowType follows the link and never writes back, and both converters'
            // ConvertBack throw.
            _ArrowTypeBinding.Mode = BindingMode.OneWay;
            _ArrowTypeBinding.Converter = _DirectionToArrowTypeConverter;

            BindingOperations.SetBinding(this, ConnectionVisual.ArrowTypeProperty, _ArrowTypeBinding);
        }

        static void OnArrowEndTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            ConnectionVisual cVisual = d as ConnectionVisual;
            // A bad cast returns quietly here; OnIsSelectedChanged and OnPenChanged assume the
            // cast succeeds.
            if(cVisual == null) { return;}

            cVisual.RenderVisual();
        }

        static void OnOriginChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GeometryGroup cVisual = d as GeometryGroup;

            if (cVisual != null)
            {
                MapThumb oldVisual = e.OldValue as MapThumb;
            }
        }

        static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConnectionVisual cVisual = d as ConnectionVisual;

            cVisual.RenderVisual();
        }

        /// <summary>
        /// Only invalidates the cache; the next GetPen call builds the replacement.
        /// </summary>
        static void OnPenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConnectionVisual cVisual = d as ConnectionVisual;
            cVisual._Pen = null;
        }

        /// <summary>
        /// Maps link status and direction to arrow ends, relative to whichever thumb is the origin.
        /// A null link or any unmatched combination yields BothOpen. Example: Enabled with StartEnd
        /// gives StartOpen when originId equals StartId and EndOpen otherwise, while Disabled with
        /// StartEnd gives StartClosed or EndClosed. EndStart mirrors these results.
        /// </summary>
        internal static ArrowEnds GetArrowType(MapLink directLink, Guid originId)
        {
            ArrowEnds arrowType = ArrowEnds.BothOpen;
            if (directLink == null)
            {
                return arrowType;
            }

            if (directLink.Status == RouteStatus.Enabled && directLink.Direction == RouteDirection.Undefined)
            {
                arrowType = ArrowEnds.BothOpen;
                return arrowType;
            }

            if (directLink.Status == RouteStatus.Disabled && directLink.Direction == RouteDirection.Undefined)
            {
                arrowType = ArrowEnds.None;
                return arrowType;
            }

            // Computed only once the undefined-direction cases have returned, because only
            // directed links depend on which end is the origin.
            Boolean isOrigin = originId.Equals(directLink.StartId);


            if (directLink.Status == RouteStatus.Enabled && directLink.Direction == RouteDirection.StartEnd)
            {
                if (isOrigin == false)
                {
                    arrowType = ArrowEnds.EndOpen;
                }
                else
                {
                    arrowType = ArrowEnds.StartOpen;
                }
                return arrowType;
            }

            if (directLink.Status == RouteStatus.Disabled && directLink.Direction == RouteDirection.StartEnd)
            {
                if (isOrigin == false)
                {
                    arrowType = ArrowEnds.EndClosed;
                }
                else
                {
                    arrowType = ArrowEnds.StartClosed;
                }
                return arrowType;
            }


            if (directLink.Status == RouteStatus.Enabled && directLink.Direction == RouteDirection.EndStart)
            {
                if (isOrigin == false)
                {
                    arrowType = ArrowEnds.StartOpen;
                }
                else
                {
                    arrowType = ArrowEnds.EndOpen;
                }
                return arrowType;
            }

            if (directLink.Status == RouteStatus.Disabled && directLink.Direction == RouteDirection.EndStart)
            {
                if (isOrigin == false)
                {
                    arrowType = ArrowEnds.StartClosed;
                }
                else
                {
                    arrowType = ArrowEnds.EndClosed;
                }
                return arrowType;
            }
            return arrowType;
        }

        /// <summary>
        /// Index must be 0 to 5, the array length.
        /// </summary>
        private Pen GetPen(Int32 index)
        {
            return _FrozenPens[index];
        }

        private Pen GetPenOld(Int32 index)
        {
            
            if (_Pen == null)
            {
                Double thickness = 0d;
                thickness = Math.Abs(StrokeThickness);

                _Pen = new Pen();
                _Pen.Thickness = thickness;

                if (index == 0)
                {
                    _Pen.Brush = Stroke;
                }
                else if (index == 1)
                {
                    _Pen.Brush = Brushes.LightGreen;
                }
                else if (index == 2)
                {
                    _Pen.Brush = Brushes.LightGreen;
                }
                else if (index == 3)
                {
                    _Pen.Brush = Brushes.Salmon;
                }
                else if (index == 4)
                {
                    _Pen.Brush = Brushes.Salmon;
                }
            }

            return _Pen;
        }

        /// <summary>
        /// Builds the pen once with flat caps and mitre joins, then returns the cached instance
        /// until OnPenChanged resets it.
        /// </summary>
        Pen GetPen()
        {
            if (_Pen == null)
            {
                Double thickness = 0d;
                thickness = Math.Abs(StrokeThickness);
                
                _Pen = new Pen();
                _Pen.Thickness = thickness;
                _Pen.Brush = Stroke;
                _Pen.StartLineCap = PenLineCap.Flat;
                _Pen.EndLineCap = PenLineCap.Flat;
                _Pen.LineJoin = PenLineJoin.Miter;
                _Pen.MiterLimit = 10;
                _Pen.DashCap = PenLineCap.Flat;
            }

            return _Pen;
        }

        /// <summary>
        /// Opening the context replaces the visual's previous drawing when it is disposed. If
        /// GetLine returns null, the visual is therefore left empty.
        /// </summary>
        private void RenderVisual()
        {
            if (_VisualRenderingEnabled == false) { return; }

            using (DrawingContext dc = RenderOpen())
            {
                LineGeometry lg = GetLine(0);

                if (lg != null)
                {
                    dc.DrawGeometry(Fill, GetPenBasedOnStatus(), lg);
                    // Arrow strokes use the same pen as the line, so a connection's line and
                    // arrows always share one colour.
                    RenderArrows(dc, lg.StartPoint, lg.EndPoint, GetPenBasedOnStatus());
                }
            }
        }

        /// <summary>
        /// Returns null when the geometry is not a GeometryGroup or has no child at index; with one
        /// child, index 0 returns it.
        /// </summary>
        private LineGeometry GetLine(Int32 index)
        {
            if ((_RenderedGeometry is GeometryGroup) == false) { return null; }

            GeometryGroup gg = _RenderedGeometry as GeometryGroup;

            LineGeometry lg = null;

            if (gg.Children.Count - 1 >= index)
            {
                lg = gg.Children[index] as LineGeometry;
            }

            return lg;
        }

        /// <summary>
        /// Selection switches open arrow types to DarkGreen and closed types or None to Firebrick.
        /// Unselected, closed types or None use Red and everything else uses LightGreen.
        /// </summary>
        private Pen GetPenBasedOnStatus()
        {
            ArrowEnds arrowEnds = (ArrowEnds)GetValue(ConnectionVisual.ArrowTypeProperty);

            if (IsSelected == true)
            {
                if (arrowEnds == ArrowEnds.BothOpen || arrowEnds == ArrowEnds.EndOpen || arrowEnds == ArrowEnds.StartOpen)
                {
                    return _FrozenPens[0];
                }

                if (arrowEnds == ArrowEnds.None || arrowEnds == ArrowEnds.EndClosed || arrowEnds == ArrowEnds.StartClosed)
                {
                    return _FrozenPens[2];
                }
            }

            if (arrowEnds == ArrowEnds.BothOpen)
            {
                return _FrozenPens[1];
            }

            if (arrowEnds == ArrowEnds.None || arrowEnds == ArrowEnds.EndClosed || arrowEnds == ArrowEnds.StartClosed)
            {
                return _FrozenPens[3];
            }

            // Reached by unselected StartOpen and EndOpen, which share BothOpen's LightGreen.
            return _FrozenPens[1];
        }

        private void RenderedGeometryChanged(object sender, EventArgs e)
        {
            RenderVisual();
        }

        /// <summary>
        /// Each arrow is two short strokes drawn from one end toward the points the angle converter
        /// returns for "up" and "down". Start types draw at the end point with arguments (start,
        /// end); end types draw at the start point with arguments reversed.
        /// </summary>
        private void RenderArrows(DrawingContext dc, Point start, Point end, Pen pen)
        {
            ArrowEnds at = (ArrowEnds)GetValue(ConnectionVisual.ArrowTypeProperty);

            if (at == ArrowEnds.StartOpen || at == ArrowEnds.StartClosed)
            {
                Point tip = (Point)angleConverter.Convert(new object[] { start, end }, null, "up", CultureInfo.CurrentUICulture);
                dc.DrawLine(pen, end, tip);
                Point tip2 = (Point)angleConverter.Convert(new object[] { start, end }, null, "down", CultureInfo.CurrentUICulture);
                dc.DrawLine(pen, end, tip2);
            }

            if (at == ArrowEnds.EndOpen || at == ArrowEnds.EndClosed)
            {
                Point tip = (Point)angleConverter.Convert(new object[] { end, start }, null, "up", CultureInfo.CurrentUICulture);
                dc.DrawLine(pen, start, tip);
                Point tip2 = (Point)angleConverter.Convert(new object[] { end, start }, null, "down", CultureInfo.CurrentUICulture);
                dc.DrawLine(pen, start, tip2);
            }
        }
        #region ISelectable Members
        public Boolean IsSelected
        {
            get { return (Boolean)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }
        #endregion
    }

    /// <summary>
    /// Returns the point where a connection meets a thumb: its centre for unarrowed connections,
    /// otherwise a point on the ellipse inscribed in the thumb's bounds, facing the other thumb's
    /// top-left corner.
    /// </summary>
    public class CanvasCoordinatesToCenterPoint : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Fewer than seven values, as before every binding has resolved, yields null instead
            // of a point.
            if (values == null || values.Length < 7)
                return null;

            Double left = (Double)values[0];
            Double top = (Double)values[1];
            Double left2 = (Double)values[2];
            Double top2 = (Double)values[3];

            ArrowEnds at = (ArrowEnds) values[4];

            Double width = (Double)values[5];
            Double height = (Double)values[6];
            Point centerOffset = new Point(width / 2, height / 2);

            // None and BothOpen draw no arrowheads at this end, so the line simply meets the
            // thumb's centre.
            switch (at)
            {
                case ArrowEnds.None:
                case ArrowEnds.BothOpen:
                    {
                        return new Point(left + centerOffset.X, top + centerOffset.Y);
                    }
            }
            
            Point center = new Point(left + centerOffset.X, top + centerOffset.Y);
            Point otherCorner = new Point(left2, top2);

            // Points along positive Y and serves as the zero-angle reference; its length does not
            // change the angle.
            Vector verticalRef = new Vector(0, Math.Abs((center.Y != otherCorner.Y) ? center.Y - otherCorner.Y : otherCorner.Y));

            // Y is flipped (center.Y - otherCorner.Y) because canvas Y grows downward. This makes the
            // angle below match the usual up-is-positive compass sense measured from vertical.
            Vector lineRef = new Vector(otherCorner.X - center.X, center.Y - otherCorner.Y);

            // AngleBetween returns signed degrees. Example: a 20 by 20 thumb at (0,0) has centre
            // (10,10); with the other corner at (110,10), lineRef is (100,0), verticalRef is
            // (0,10) and the angle is 90.
            Double angle = Vector.AngleBetween(lineRef, verticalRef);

            // Continuing the example: xCenter = 10 times sin 90 = 10 and yCenter = 10 times cos 90
            // = 0, giving (20,10), the right edge midpoint. A corner straight above gives angle 0
            // and (10,0), the top edge.
            Double xCenter = centerOffset.X * Math.Sin(angle * Math.PI / 180);
            Double yCenter = centerOffset.Y * Math.Cos(angle * Math.PI / 180);

            return new Point(center.X + xCenter, center.Y - yCenter);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }   //  end class CanvasCoordinatesToCenterPoint

    public class DirectionTypeToArrowEndConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        /// <summary>
        /// Only slots 1 (the link itself) and 2 (the origin Id) are read; slots 0 and 3 exist so
        /// that changes to Direction and Status re-trigger the conversion.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length < 3) { return null; }

            MapLink directLink = values[1] as MapLink;
            Guid originId = (Guid)values[2];
            ArrowEnds arrowType = ConnectionVisual.GetArrowType(directLink, originId);


            return ArrowEndsBoxes.Box(arrowType);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }   //	end DirectionTypeToArrowEndConverter
}
