/*
 * Implements the map editing surface. A background canvas shows the map image and is scaled by a
 * render transform. A points canvas holds MapThumb and PointGroupVisual children, a connection
 * layer holds ConnectionVisual items, and a drag canvas holds thumbs while they are being dragged.
 * Mouse and key handlers branch on the state of the IMapDesigner given to SetDesignController, so
 * that controller must be set before input arrives. New points and links are requested through the
 * RequestCreatePoint and RequestConnectPoints events, while methods such as CreatePointVisual and
 * AddVisualToConnectionLayer build the visuals. Points keep unscaled map coordinates, and Scale
 * converts them to canvas positions.
 */
using Daltemex.Presentation.Wayfinding;
using Daltemex.Presentation.Wayfinding.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Daltemex.MapBuilder.Controls
{
    public partial class DrawingCanvas : UserControl
    {
        #region Members
        /// <summary>
        /// Thumb that the next link starts from. It is set by pressing on a thumb in a link state
        /// or by CreatePointVisual with setAsLastSelected true, and cleared by UpdateDrawingState
        /// and ResetCanvas.
        /// </summary>
        MapThumb _LastSelectedNode = null;
        /// <summary>
        /// Rubber-band line shown while a link is being dragged. It is created once in the
        /// constructor and only has its ends moved afterwards.
        /// </summary>
        LineGeometry _LastTempConnection;
        /// <summary>
        /// String passed to UpdateDrawingState. UpdateActionType reads it to decide whether
        /// finishing a create or link action changes the designer state.
        /// </summary>
        string _ActionType = null;
        /// <summary>
        /// Where a left press landed in SelectMode. OnMouseMove needs it to start a rubber-band
        /// selection, and it is cleared when the button is up.
        /// </summary>
        System.Nullable<Point> _SelectionStartPoint = null;
        /// <summary>
        /// Last position, in background-canvas units, at which a point was requested. Mouse-up
        /// compares against it so a short click does not request a second point at the same spot.
        /// It starts at (-1,-1).
        /// </summary>
        Point _LastPointRequested = new Point(-1, -1);
        /// <summary>
        /// Zoom factor. At 1, map coordinates equal points-canvas pixels.
        /// </summary>
        private double _Scale = 1;
        ObservableCollection<MapPoint> _SelectedPointItems = new ObservableCollection<MapPoint>();
        ObservableCollection<ISelectable> _SelectedItems = new ObservableCollection<ISelectable>();
        /// <summary>
        /// Element returned by DrawPath, kept so that RemovePathDrawing can take it off the points
        /// canvas.
        /// </summary>
        UIElement _LastPathDrawing;
        /// <summary>
        /// Direct child of the points canvas chosen at mouse-down. It stays set, together with
        /// _IsDragInProgress, only while an unlocked MapThumb is being dragged.
        /// </summary>
        UIElement _ElementBeeingDragged;
        bool _IsDragInProgress;
        private IMapDesigner _Designer;
        /// <summary>
        /// Cursor position on the points canvas when a drag starts. Drag deltas are measured from
        /// it.
        /// </summary>
        Point _OriginCursorLocation;
        /// <summary>
        /// Horizontal offset of the dragged element, taken from Canvas.Left or Canvas.Right by
        /// ResolveOffset, or 0 when neither is set.
        /// </summary>
        double _OriginHorizontalOffset;
        double _OriginVerticalOffset;
        /// <summary>
        /// Written by ResolveOffset: true when the horizontal offset came from Canvas.Left, false
        /// when it came from Canvas.Right.
        /// </summary>
        bool _ModifyLeftOffset;
        bool _ModifyTopOffset;
        /// <summary>
        /// Group visual being moved by OnCanvasPreviewMouseMove. The next left-button release on
        /// the canvas sets it back to null.
        /// </summary>
        PointGroupVisual _DraggedGroupVisual;
        /// <summary>
        /// Previous cursor position on the points canvas for group drags. It is set on every left
        /// press on the canvas and cleared on release.
        /// </summary>
        System.Nullable<Point> _lastPosition = null;

        #endregion

        #region Properties

        /// <summary>
        /// Defaults to false.
        /// </summary>
        public static readonly DependencyProperty AllowDraggingProperty = DependencyProperty.Register("AllowDragging", typeof(bool), typeof(DrawingCanvas), new UIPropertyMetadata(false));
        /// <summary>
        /// Attached flag that CreateMapThumbBinding binds two-way to each thumb's
        /// MapPointData.IsLocked. A locked thumb is not picked up for dragging.
        /// </summary>
        public static readonly DependencyProperty IsLockedProperty = DependencyProperty.RegisterAttached("IsLocked", typeof(bool), typeof(DrawingCanvas), new UIPropertyMetadata(false));

        /// <summary>
        /// A null element reads as unlocked.
        /// </summary>
        public static bool GetIsLocked(UIElement element)
        {
            if (element == null)
                return false;

            return (bool)element.GetValue(IsLockedProperty);
        }

        /// <summary>
        /// A null element is ignored.
        /// </summary>
        public static void SetIsLocked(UIElement element, bool value)
        {
            if (element == null)
                return;

            element.SetValue(IsLockedProperty, value);
        }

        /// <summary>
        /// Keeps derived selection state in step with _SelectedItems. On Add it marks each item
        /// selected and copies a thumb's MapPointData into _SelectedPointItems unless it is already
        /// there; on Remove it reverses this. CurrentDistance follows the last item added, so
        /// adding a thumb after a connection resets it to null.
        /// </summary>
        void _SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:

                    foreach (ISelectable thumb in e.NewItems.OfType<ISelectable>())
                    {
                        thumb.IsSelected = true;

                        MapThumb pt = thumb as MapThumb;
                        if (pt != null && !_SelectedPointItems.Contains(pt.MapPointData))
                        {
                            _SelectedPointItems.Add(pt.MapPointData);
                        }

                        // GetDistance only returns a value for a ConnectionVisual. Adding a thumb
                        // therefore sets the distance to null.
                        CurrentDistance = GetDistance(thumb);
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (ISelectable thumb in e.OldItems.OfType<ISelectable>())
                    {
                        thumb.IsSelected = false;
                        MapThumb pt = thumb as MapThumb;
                        if (pt != null)
                        {
                            _SelectedPointItems.Remove(pt.MapPointData);
                        }
                        // Removing a non-thumb item, such as a connection, clears the distance.
                        // Removing a thumb leaves the distance as it was.
                        if (pt == null)
                        {
                            CurrentDistance = null;
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    // ObservableCollection.Clear raises Reset with no OldItems, so a plain Clear
                    // does nothing here. This is why UnSelectAll removes items one at a time.
                    if (e.OldItems == null)
                    {
                        break;
                    }
                    foreach (ISelectable thumb in e.OldItems.OfType<ISelectable>())
                    {
                        thumb.IsSelected = false;
                        _SelectedPointItems.Clear();
                    }
                    break;
            }
        }

        /// <summary>
        /// Exposes the standard ApplicationCommands.SelectAll, so its usual gesture reaches the
        /// class binding registered in the static constructor.
        /// </summary>
        public static System.Windows.Input.RoutedUICommand SelectAllCommand
        {
            get { return System.Windows.Input.ApplicationCommands.SelectAll; }
        }

        /// <summary>
        /// The binding is registered once for the class, so every DrawingCanvas handles SelectAll
        /// through the static handlers. The sender tells the handlers which instance it is.
        /// </summary>
        static DrawingCanvas()
        {
            Type thisType = typeof(DrawingCanvas);
            CommandManager.RegisterClassCommandBinding(thisType, new System.Windows.Input.CommandBinding(SelectAllCommand, OnExecutedSelectAll, OnCanExecuteSelectAll));
        }

        /// <summary>
        /// Gets / sets whether items can be dragged from within the canvas
        /// to another UI element (such as the Visual Layout panel).
        /// </summary>
        public bool AllowDragging
        {
            get { return (bool)GetValue(AllowDraggingProperty); }
            set { SetValue(AllowDraggingProperty, value); }
        }

        /// <summary>
        /// Setting Scale on its own resizes and moves nothing. SetZoom sets it and then updates the
        /// canvases and the thumb positions.
        /// </summary>
        public double Scale
        {
            get { return _Scale; }
            set
            {
                _Scale = value;
            }
        }
        public ObservableCollection<MapPoint> SelectedPointItems
        {
            get
            {
                return this._SelectedPointItems;
            }
        }

        public ObservableCollection<ISelectable> SelectedItems
        {
            get
            {
                return _SelectedItems;
            }
        }

        /// <summary>
        /// Select-all works only in SelectMode, even though OnCanExecuteSelectAll always reports
        /// that the command can run. _Designer must already be set.
        /// </summary>
        private void SelectAll()
        {
            DesignerState state = _Designer.State;
            if (state == DesignerState.SelectMode)
            {
                SelectAllThumbs();
            }
        }
        /// <summary>
        /// Clears the selection first, then adds every MapThumb child. Group visuals and
        /// connections are not included.
        /// </summary>
        private void SelectAllThumbs()
        {
            MapThumb[] children = PointsHostCanvas.Children.OfType<MapThumb>().ToArray();
            this.UnSelectAll();
            foreach (MapThumb cVisual in children)
            {
                _SelectedItems.Add(cVisual);
            }
        }

        /// <summary>
        /// Same pattern over the connection layer. Cast throws if any child there is not an
        /// ISelectable.
        /// </summary>
        private void SelectAllConnections()
        {
            ISelectable[] child = _ConnectionLayer.Children.Cast<ISelectable>().ToArray();
            this.UnSelectAll();
            foreach (ISelectable cVisual in child)
            {
                _SelectedItems.Add(cVisual);
            }
        }

        public Canvas PointsHostCanvas
        {
            get { return _PointsHostCanvas; }
        }

        public Canvas BackgroundImageCanvas
        {
            get
            {
                return _BackgroundImageCanvas;
            }
        }
        /// <summary>
        /// Mouse position over the background canvas, or null after the mouse leaves the points
        /// canvas. MovePointSelection also sets it to the coordinates of the first thumb it moves.
        /// </summary>
        public Point? CurrentPoint
        {
            get { return (Point?)GetValue(CurrentPointProperty); }
            private set { SetValue(CurrentPointProperty, value); }
        }

        public static readonly DependencyProperty CurrentPointProperty =
            DependencyProperty.Register("CurrentPoint", typeof(Point?), typeof(DrawingCanvas),
                                    new UIPropertyMetadata(null));

        public static readonly DependencyProperty CurrentDistanceProperty =
                DependencyProperty.Register("CurrentDistance", typeof(double?), typeof(DrawingCanvas),
                                    new UIPropertyMetadata(null));

        /// <summary>
        /// Length of the relevant selected connection in map units, or null when that item is not a
        /// connection.
        /// </summary>
        public double? CurrentDistance
        {
            get
            {
                return (double?)GetValue(CurrentDistanceProperty);
            }
            internal set { SetValue(CurrentDistanceProperty, value); }
        }

        private bool _ShowNamesForDestinationPoints = false;

        /// <summary>
        /// Sets only the field. New destination points pick it up in CreatePointVisual;
        /// ToggleNameVisisbilityForDestinationPoints also updates thumbs that already exist.
        /// </summary>
        public bool ShowNamesForDestinationPoints
        {
            get { return _ShowNamesForDestinationPoints; }
            set { _ShowNamesForDestinationPoints = value; }
        }



        #endregion

        #region Events

        /// <summary>
        /// Cursor offset from _OriginCursorLocation that has already been applied during the
        /// current drag. Each move applies only the difference, and the offset returns to (0,0) on
        /// mouse up.
        /// </summary>
        Point _lastPdnd = new Point(0, 0);
        /// <summary>
        /// Raised by OnRaiseRequestCreatePoint with a position in background-canvas coordinates.
        /// </summary>
        event EventHandler<RequestActionMapPointArgs> _RequestCreatePoint;

        internal event EventHandler<RequestActionMapPointArgs> RequestCreatePoint
        {
            add { _RequestCreatePoint += value; }
            remove { _RequestCreatePoint -= value; }
        }

        /// <summary>
        /// Raised with the origin and head thumbs when a link gesture ends on a thumb other than
        /// the origin.
        /// </summary>
        event EventHandler<RequestActionConnectionArgs> _RequestConnectPoints;

        internal event EventHandler<RequestActionConnectionArgs> RequestConnectPoints
        {
            add { _RequestConnectPoints += value; }
            remove { _RequestConnectPoints -= value; }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Makes the control focusable without a focus rectangle and turns off directional
        /// navigation, so arrow keys move the selection instead of moving focus.
        /// </summary>
        public DrawingCanvas()
        {
            InitializeComponent();
            this.FocusVisualStyle = null;

            PointsHostCanvas.MouseEnter += OnCanvasMouseEnter;
            PointsHostCanvas.MouseLeave += OnCanvasMouseLeave;

            _SelectedItems.CollectionChanged += _SelectedItems_CollectionChanged;

            this.Focusable = true;
            this.BackgroundImageCanvas.Focusable = true;

            KeyboardNavigation.SetDirectionalNavigation(this.BackgroundImageCanvas, KeyboardNavigationMode.None);
            KeyboardNavigation.SetDirectionalNavigation(this, KeyboardNavigationMode.None);
            this.Loaded += DrawingCanvas_Loaded;

            // The temporary connection starts as a zero-length line at the origin and stays that
            // way until a link gesture moves its ends.
            Point start = new Point(0, 0);
            _LastTempConnection = new LineGeometry(start, start);
            this.connectors.Children.Add(_LastTempConnection);
        }

        #endregion

        /// <summary>
        /// Linear search over the thumbs. Returns null when no thumb has the id.
        /// </summary>
        public MapThumb GetObjectWithId(Guid id)
        {
            var wanted = (from s in PointsHostCanvas.Children.OfType<MapThumb>() where s.MapPointData.Id == id select s).FirstOrDefault();
            return wanted;
        }

        internal void AddGroupVisual(PointGroupVisual gv)
        {
            PointsHostCanvas.Children.Add(gv);
        }
        internal void RemoveGroupVisual(PointGroupVisual gv)
        {
            if (gv == null)
            {
                return;
            }
            PointsHostCanvas.Children.Remove(gv);
        }

        /// <summary>
        /// Both loops work on copies, because removing from _SelectedItems while enumerating it
        /// would throw. Thumbs are deselected, removed and deleted first; connections still
        /// selected are handled after them.
        /// </summary>
        public void DeleteSelectedObjects()
        {
            var thumbs = SelectedItems.OfType<MapThumb>().ToList();
            foreach (var thumb in thumbs)
            {
                thumb.IsSelected = false;
                _SelectedItems.Remove(thumb);
                DeleteThumb(thumb);
            }
            {
                var cVisuals = SelectedItems.OfType<ConnectionVisual>().ToList();
                foreach (ConnectionVisual visual in cVisuals)
                {
                    _SelectedItems.Remove(visual);
                    DeleteConnectionVisual(visual);
                }
            }
        }

        internal void SetDesignController(IMapDesigner designer)
        {
            _Designer = designer;
        }

        internal void AddVisualsToConnectionLayer(IEnumerable<ConnectionVisual> visualList)
        {
            foreach (var v in visualList)
            {
                AddVisualToConnectionLayer(v);
            }
        }

        /// <summary>
        /// The visual is added and then refreshed.
        /// </summary>
        internal void AddVisualToConnectionLayer(ConnectionVisual cVisual)
        {
            _ConnectionLayer.AddVisual(cVisual);
            cVisual.Refresh();
        }

        /// <summary>
        /// The position is set before the new thumb has been measured, when its ActualWidth is 0.
        /// OnThumbSizeChanged centres it again once the real size is known. Example at Scale 1 with
        /// X 100: the left edge is 100 at first, then 92 once a width of 16 is known.
        /// </summary>
        internal MapThumb CreatePointVisual(MapPoint pointData, bool setAsLastSelected)
        {
            var thumb = new MapThumb(pointData);

            SetUIPosition(thumb);
            thumb.SizeChanged += OnThumbSizeChanged;
            PointsHostCanvas.Children.Add(thumb);
            CreateMapThumbBinding(thumb);

            if (pointData.Type == MapPointType.Destination && _ShowNamesForDestinationPoints)
            {
                thumb.IsNameVisible = true;
            }

            if (setAsLastSelected)
            {
                _LastSelectedNode = thumb;
            }

            return thumb;
        }

        /// <summary>
        /// Passes false for setAsLastSelected, so bulk creation never changes _LastSelectedNode.
        /// </summary>
        internal List<MapThumb> CreateManyPointsVisuals(IEnumerable<MapPoint> mapPoints)
        {
            var pointVisuals = new List<MapThumb>();
            foreach (var item in mapPoints)
            {
                pointVisuals.Add(CreatePointVisual(item, false));
            }
            return pointVisuals;
        }

        internal void DeleteConnectionVisual(ConnectionVisual visual)
        {
            visual.IsSelected = false;
            _ConnectionLayer.DeleteVisual(visual);
        }

        /// <summary>
        /// Returns the data of the removed point, or null when no thumb has the id.
        /// </summary>
        internal MapPoint DeleteThumb(Guid Id)
        {
            var wanted = (from s in PointsHostCanvas.Children.OfType<MapThumb>() where s.MapPointData.Id == Id select s).FirstOrDefault();
            if (wanted != null)
            {
                DeleteThumb(wanted);

                return wanted.MapPointData;
            }
            return null;
        }

        /// <summary>
        /// Deletes every connection visual held in the thumb's Arches from the connection layer,
        /// clears Arches, then detaches the thumb's handlers before removing it. The thumb is not
        /// taken out of _SelectedItems here; DeleteSelectedObjects does that before calling this.
        /// </summary>
        public void DeleteThumb(MapThumb thumb)
        {
            if (thumb == null) return;
            foreach (var info in thumb.Arches)
            {
                _ConnectionLayer.DeleteVisual(info.Value);
            }
            thumb.Arches.Clear();
            UnWireThumb(thumb);
            PointsHostCanvas.Children.Remove(thumb);
        }

        /// <summary>
        /// The background canvas keeps the image's own size and is enlarged by a RenderTransform,
        /// while the points canvas and gr get the scaled size directly, so thumbs placed at
        /// Coordinates × Scale line up with the image. Example: an 800×600 image at Scale 1.5 gives
        /// an 800×600 background scaled by 1.5 and a 1200×900 points canvas.
        /// </summary>
        public void SetMapImage(BitmapImage imageSource, Size imageSize)
        {
            ImageBrush Brush = this.Resources["MapAreaBackground"] as ImageBrush;
            if (Brush != null)
            {
                Brush.ImageSource = imageSource;
            }

            double newWidth = imageSize.Width * Scale;
            double newHeigth = imageSize.Height * Scale;
            BackgroundImageCanvas.Width = imageSize.Width;
            BackgroundImageCanvas.Height = imageSize.Height;
            PointsHostCanvas.Width = newWidth;
            PointsHostCanvas.Height = newHeigth;
            gr.Width = newWidth;
            gr.Height = newHeigth;
            ScaleTransform myScaleTransform = new ScaleTransform();
            myScaleTransform.ScaleX = Scale;
            myScaleTransform.ScaleY = Scale;
            BackgroundImageCanvas.RenderTransform = myScaleTransform;

            // Without an image source the background falls back to black.
            if (Brush != null && Brush.ImageSource != null)
            {
                BackgroundImageCanvas.Background = Brush;
            }
            else
            {
                BackgroundImageCanvas.Background = Brushes.Black;
            }
        }

        /// <summary>
        /// Any parameter that is not a string leaves _ActionType null. A drawn path is kept only in
        /// TestMode.
        /// </summary>
        public void UpdateDrawingState(object param)
        {
            _LastSelectedNode = null;

            _ActionType = param as String;
            if (_Designer.State != DesignerState.TestMode)
            {
                RemovePathDrawing();
            }
        }

        /// <summary>
        /// Sizes are computed from BackgroundImageCanvas.Width, which stays at the unscaled image
        /// size, so repeated zooms do not compound. Any drawn path is removed because it was drawn
        /// at the old scale.
        /// </summary>
        public void SetZoom(double d)
        {
            Scale = d;
            RemovePathDrawing();

            double newWidth = BackgroundImageCanvas.Width * Scale;
            double newHeigth = BackgroundImageCanvas.Height * Scale;
            gr.Width = newWidth;
            gr.Height = newHeigth;
            this._PointsHostCanvas.Width = newWidth;
            this._PointsHostCanvas.Height = newHeigth;
            ScaleTransform myScaleTransform = new ScaleTransform();
            myScaleTransform.ScaleX = _Scale;
            myScaleTransform.ScaleY = _Scale;
            BackgroundImageCanvas.RenderTransform = myScaleTransform;

            foreach (object obj in _PointsHostCanvas.Children)
            {
                PointGroupVisual pgv = obj as PointGroupVisual;
                if (pgv != null)
                {
                    pgv.SetScale(_Scale);
                }
                else
                {
                    MapThumb mt = obj as MapThumb;
                    if (mt != null)
                    {
                        double left = mt.MapPointData.Coordinates.X;
                        double top = mt.MapPointData.Coordinates.Y;
                        // Example: X 100 at Scale 1.5 with ActualHeight 20 gives Truncate(150) -
                        // 10 = 140. Half of ActualHeight is subtracted on both axes.
                        if (Scale != 1)
                        {
                            left = Math.Truncate(mt.MapPointData.Coordinates.X * Scale) - mt.ActualHeight / 2;
                            top = Math.Truncate(mt.MapPointData.Coordinates.Y * Scale) - mt.ActualHeight / 2;
                        }
                        else
                        {
                            left = mt.MapPointData.Coordinates.X - mt.ActualHeight / 2;
                            top = mt.MapPointData.Coordinates.Y - mt.ActualHeight / 2;
                        }

                        Canvas.SetLeft(mt, left);
                        Canvas.SetTop(mt, top);
                    }
                }
            }
        }

        public void ChangeBackgroundOpacity(double newValue)
        {
            // FindResource throws when the key is missing, so the null check only covers a
            // resource of another type.
            ImageBrush imageEditing = FindResource("MapAreaBackground") as ImageBrush;
            if (imageEditing != null)
            {
                imageEditing.Opacity = newValue;
            }
        }

        /// <summary>
        /// Thumbs are unwired before Children.Clear so their handlers are detached. MasterPath is
        /// added back because Clear removes it and the temporary connection is drawn through it.
        /// Scale is not reset here; ResetScale does that.
        /// </summary>
        public void ResetCanvas()
        {
            UnSelectAll();
            _LastSelectedNode = null;
            _ConnectionLayer.DeleteAllVisuals();
            foreach (MapThumb thumb in _PointsHostCanvas.Children.OfType<MapThumb>())
            {
                if (thumb != null)
                {
                    UnWireThumb(thumb);
                }
            }

            _PointsHostCanvas.Children.Clear();
            _PointsHostCanvas.Children.Add(MasterPath);
            MasterPath.StrokeThickness = 2;
            BackgroundImageCanvas.LayoutTransform = null;
            BackgroundImageCanvas.RenderTransform = null;
        }

        public void Close()
        {
            this.ResetCanvas();
            BackgroundImageCanvas.Background = null;
            ImageBrush Brush = this.Resources["MapAreaBackground"] as ImageBrush;
            Brush.ImageSource = null;
            // The selection handler is detached before Clear, so clearing does not run it. After
            // Close, _Designer is null.
            _SelectedItems.CollectionChanged -= this._SelectedItems_CollectionChanged;
            _SelectedItems.Clear();

            PointsHostCanvas.MouseEnter -= OnCanvasMouseEnter;
            PointsHostCanvas.MouseLeave -= OnCanvasMouseLeave;

            this.Loaded -= DrawingCanvas_Loaded;
            _Designer = null;
        }

        /// <summary>
        /// Only the factor, stroke and transforms are reset. Canvas sizes and thumb positions stay
        /// until the next SetZoom or SetMapImage.
        /// </summary>
        public void ResetScale()
        {
            _Scale = 1;
            MasterPath.StrokeThickness = 2;
            BackgroundImageCanvas.LayoutTransform = null;
            BackgroundImageCanvas.RenderTransform = null;
        }

        public void ToggleNameVisisbilityForDestinationPoints(bool showNames)
        {
            _ShowNamesForDestinationPoints = showNames;

            var destMaps = PointsHostCanvas.Children.OfType<MapThumb>().Where(s => s.MapPointData.Type == Daltemex.Presentation.Wayfinding.Data.MapPointType.Destination);
            foreach (var destMp in destMaps)
            {
                destMp.IsNameVisible = showNames;
            }
        }

        public void DrawPath(List<Point> pList)
        {
            // The path is drawn at the current scale with a zero offset. The returned element gets
            // ZIndex -1 so it sits below siblings left at the default ZIndex of 0.
            _LastPathDrawing = Daltemex.Presentation.Wayfinding.DrawPath.SimpleLine(PointsHostCanvas, pList, _Scale, new Point(0, 0), Brushes.BlueViolet, 3, false);
            if (_LastPathDrawing != null)
            {
                Panel.SetZIndex(_LastPathDrawing, -1);
            }
        }

        public void HidePath()
        {
            RemovePathDrawing();
        }
        public void UpdateMouseCursor()
        {
        }

        /// <summary>
        /// Detaches both canvas handlers and calls Unwire. A null thumb is ignored.
        /// </summary>
        private void UnWireThumb(MapThumb thumb)
        {
            if (thumb != null)
            {
                thumb.Unwire();
                thumb.MouseDoubleClick -= DrawingCanvas_MouseDoubleClick;
                thumb.SizeChanged -= OnThumbSizeChanged;
            }
        }

        /// <summary>
        /// Height of the image source in its own units, or 0 when the background has no image brush
        /// or no source.
        /// </summary>
        public double GetImageHeigth()
        {
            if (this.BackgroundImageCanvas != null)
            {
                if (this.BackgroundImageCanvas.Background is ImageBrush)
                {
                    ImageBrush imageBrush = (this.BackgroundImageCanvas.Background as ImageBrush);
                    if (imageBrush.ImageSource != null)
                    {
                        return imageBrush.ImageSource.Height;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Width counterpart of GetImageHeigth, also 0 when there is no image.
        /// </summary>
        public double GetImageWidth()
        {
            if (this.BackgroundImageCanvas != null)
            {
                if (this.BackgroundImageCanvas.Background is ImageBrush)
                {
                    ImageBrush imageBrush = (this.BackgroundImageCanvas.Background as ImageBrush);
                    if (imageBrush.ImageSource != null)
                    {
                        return imageBrush.ImageSource.Width;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Walks up from the hit element until it reaches a direct child of parent and returns it,
        /// or returns null after passing the root. It uses the visual tree for visuals and the
        /// logical tree otherwise. Example: a press on a TextBlock inside a MapThumb on the points
        /// canvas returns the MapThumb.
        /// </summary>
        public UIElement FindCanvasChild(Canvas parent, DependencyObject depObj)
        {
            if (parent == null || depObj == null)
                return null;

            while (depObj != null)
            {
                UIElement elem = depObj as UIElement;
                if (elem != null && parent.Children.Contains(elem))
                {
                    break;
                }

                if (depObj is Visual || depObj is System.Windows.Media.Media3D.Visual3D)
                {
                    depObj = VisualTreeHelper.GetParent(depObj);
                }
                else
                {
                    depObj = LogicalTreeHelper.GetParent(depObj);
                }
            }

            return depObj as UIElement;
        }

        #region Overridden methods

        /// <summary>
        /// As a preview override on the control, this runs before preview handlers on any of its
        /// descendants. It decides whether a press starts a thumb drag.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            if (_Designer == null || e == null)
                return;

            this._IsDragInProgress = false;
            DesignerState state = _Designer.State;
            if (state == DesignerState.SelectMode)
            {
                _ElementBeeingDragged = FindCanvasChild(this.PointsHostCanvas, e.OriginalSource as DependencyObject);

                //if mouse double click whilst dragging then we discard the selection
                if (e.ClickCount == 2 && _dndCanvas.Children.Count > 0)
                {
                    // Children are copied to a list because the collection cannot change while it
                    // is being enumerated.
                    List<UIElement> itemsToReadd = new List<UIElement>();
                    foreach (var child in _dndCanvas.Children)
                    {
                        itemsToReadd.Add((UIElement)child);
                    }

                    foreach (var child in itemsToReadd)
                    {
                        _dndCanvas.Children.Remove(child);
                        PointsHostCanvas.Children.Add(child);
                    }
                }
                if (_ElementBeeingDragged == null)
                    return;

                var etd = _ElementBeeingDragged as ISelectable;

                // A double-click selects the element if it is not selected, ends any capture and
                // opens Properties. Marking the event handled stops the press here.
                if (e.ClickCount == 2)
                {
                    if (etd != null && !_SelectedItems.Contains(etd))
                    {
                        _SelectedItems.Add(etd);
                    }
                        _ElementBeeingDragged.ReleaseMouseCapture();
                        _ElementBeeingDragged = null;
                        _IsDragInProgress = false;
                        MapBuilderCommands.Properties.Execute(null, this);
                        e.Handled = true;
                    
                    return;
                }

                // Only unlocked MapThumbs are dragged. Group visuals and locked thumbs clear the
                // drag state.
                var lockStatus = GetIsLocked(_ElementBeeingDragged);
                if (lockStatus == false && _ElementBeeingDragged is MapThumb)
                {
                    _OriginCursorLocation = e.GetPosition(PointsHostCanvas);

                    // The thumb moves into _dndCanvas for the drag. OnPreviewMouseUp or a
                    // double-click moves it back, appended at the end of the points canvas
                    // children.
                    PointsHostCanvas.Children.Remove(_ElementBeeingDragged);
                    _dndCanvas.Children.Add(_ElementBeeingDragged);

                    // Capture the mouse to help ensure a smooth drag, then calculate
                    // and store the offsets we need to use later to position the item
                    // as it is being dragged.
                    _ElementBeeingDragged.CaptureMouse();

                    double left = Canvas.GetLeft(_ElementBeeingDragged);
                    double right = Canvas.GetRight(_ElementBeeingDragged);
                    double top = Canvas.GetTop(_ElementBeeingDragged);
                    double bottom = Canvas.GetBottom(_ElementBeeingDragged);

                    // Example: if Left is NaN and Right is 30, the offset is 30 and
                    // _ModifyLeftOffset becomes false.
                    _OriginHorizontalOffset = ResolveOffset(left, right, out _ModifyLeftOffset);
                    _OriginVerticalOffset = ResolveOffset(top, bottom, out _ModifyTopOffset);
                    _IsDragInProgress = true;
                }
                else
                {
                    _IsDragInProgress = false;
                    _ElementBeeingDragged = null;
                }

                if (etd != null)
                {
                    Keyboard.Focus(etd as MapThumb);
                }
            }
        }

        /// <summary>
        /// CurrentPoint is updated on every move. A drag step is skipped while the cursor is
        /// outside the points canvas, and _lastPdnd stays unchanged so the next step inside applies
        /// the whole gap.
        /// </summary>
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            if (e == null)
                return;

            this.UpdateCurrentPointPosition(e.GetPosition(BackgroundImageCanvas));

            base.OnPreviewMouseMove(e);
            if (_ElementBeeingDragged != null && _IsDragInProgress)
            {
                Point ptDnD = e.GetPosition(PointsHostCanvas);
                if (ptDnD.X < 0 || ptDnD.Y < 0 || ptDnD.X > this.PointsHostCanvas.ActualWidth || ptDnD.Y > PointsHostCanvas.ActualHeight)
                {
                    return;
                }

                if (_ElementBeeingDragged is PointGroupVisual)
                {
                    (_ElementBeeingDragged as PointGroupVisual).Move(-_lastPdnd.X + ptDnD.X - _OriginCursorLocation.X, -_lastPdnd.Y + ptDnD.Y - _OriginCursorLocation.Y);
                    _lastPdnd = new Point(ptDnD.X - _OriginCursorLocation.X, ptDnD.Y - _OriginCursorLocation.Y);
                    if (_Designer != null)
                    {
                        _Designer.IsModified = true;
                    }
                }
                else if (_ElementBeeingDragged is MapThumb)
                {
                    // Example: origin (100,100), moves to (105,102) then (108,102). The first
                    // delta is (5,2) and _lastPdnd becomes (5,2); the second delta is (3,0).
                    double deltaX = -_lastPdnd.X + ptDnD.X - _OriginCursorLocation.X;
                    double deltaY = -_lastPdnd.Y + ptDnD.Y - _OriginCursorLocation.Y;
                    if(deltaX != 0 || deltaY!= 0)
                    {
                        // The whole selection moves, not just the dragged element. The dragged
                        // thumb moves only if it is selected and unlocked.
                        MovePointSelection(deltaX, deltaY);
                    }
                    _lastPdnd = new Point(ptDnD.X - _OriginCursorLocation.X, ptDnD.Y - _OriginCursorLocation.Y);
                    if (_Designer != null)
                    {
                        if (deltaX != 0 || deltaY != 0)
                        {
                            _Designer.IsModified = true;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Ends a drag and returns any thumbs in _dndCanvas to the points canvas. The return step
        /// runs on every button release, even when no drag took place.
        /// </summary>
        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);
            if (_ElementBeeingDragged != null && _IsDragInProgress)
            {
                // Release the mouse capture and stop tracking it.
                _ElementBeeingDragged.ReleaseMouseCapture();
                _IsDragInProgress = false;
                _ElementBeeingDragged = null;
                _lastPdnd = new Point(0, 0);
            }
            if (_dndCanvas.Children.Count > 0)
            {
                List<UIElement> itemsToReadd = new List<UIElement>();
                foreach (var child in _dndCanvas.Children)
                {
                    itemsToReadd.Add((UIElement)child);
                }

                foreach (var child in itemsToReadd)
                {
                    _dndCanvas.Children.Remove(child);
                    PointsHostCanvas.Children.Add(child);
                }
            }
        }

        /// <summary>
        /// Starts a rubber-band SelectionAdorner from _SelectionStartPoint when the left button is
        /// held, nothing has mouse capture and no thumb drag is running.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_Designer == null || e == null)
                return;

            DesignerState state = _Designer.State;
            if (state == DesignerState.SelectMode)
            {
                if (e.LeftButton != MouseButtonState.Pressed)
                {
                    // Dropping the start point means a later move needs a fresh press before it
                    // can start a selection.
                    _SelectionStartPoint = null;
                    return;
                }

                if (_SelectionStartPoint.HasValue && Mouse.Captured == null && !_IsDragInProgress)
                {
                    //Start selection
                    AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
                    if (adornerLayer != null)
                    {
                        SelectionAdorner ra = new SelectionAdorner(this, _SelectionStartPoint);
                        ra.ActiveSelectionMode = SelectionMode.SelectPoints;
                        adornerLayer.Add(ra);
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Always reports the command as runnable. SelectAll checks the designer state itself.
        /// </summary>
        private static void OnCanExecuteSelectAll(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private static void OnExecutedSelectAll(object sender, ExecutedRoutedEventArgs e)
        {
            // The binding is registered for the class, so sender is the canvas that received the
            // command.
            DrawingCanvas drawingCanvas = sender as DrawingCanvas;

            if (drawingCanvas != null)
            {
                drawingCanvas.SelectAll();
                e.Handled = true;
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Returns side1 if it is a number, otherwise side2, otherwise 0. Example: (NaN, 30)
        /// returns 30 with useSide1 false; (NaN, NaN) returns 0 with useSide1 true.
        /// </summary>
        private static double ResolveOffset(double side1, double side2, out bool useSide1)
        {
            // Side2 is favored over Side1, so that if the element is stretched,
            // it will stretch out to the bottom/right.  If it is not stretched
            // (e.g. Width is not Double.NaN), it doesn't matter which side we choose.
            useSide1 = true;
            double value;

            // If the Width/Height is NaN, use the Left/Top offset and 
            // ignore the Right/Bottom offset.
            if (Double.IsNaN(side1))
            {
                // If one of the offsets is not a number, 
                // then use the one that is a number.
                if (Double.IsNaN(side2))
                    value = 0;
                else
                {
                    value = side2;
                    useSide1 = false;
                }
            }
            else
                value = side1;

            return value;
        }

        /// <summary>
        /// Removes items one at a time from an array copy, so each removal raises a Remove
        /// notification that deselects the item; a Reset from Clear would be skipped by the
        /// handler.
        /// </summary>
        internal void UnSelectAll()
        {
            foreach (ISelectable thumb in _SelectedItems.ToArray())
            {
                _SelectedItems.Remove(thumb);
            }
        }

        /// <summary>
        /// Does not check for items already in the selection. CurrentDistance is then set from the
        /// first selected item.
        /// </summary>
        internal void UpdateSelection(System.Collections.Generic.List<ISelectable> range)
        {
            range.ForEach(s =>
            {
                _SelectedItems.Add(s);
            });

            if (_SelectedItems.Count > 0)
            {
                CurrentDistance = GetDistance(_SelectedItems[0]);
            }
        }

        /// <summary>
        /// Focuses the background canvas on load so arrow keys and Ctrl+A reach the canvas straight
        /// away.
        /// </summary>
        void DrawingCanvas_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            Keyboard.Focus(BackgroundImageCanvas);
        }

        private void OnRaiseRequestCreatePoint(Point point)
        {
            // Requests a point that is not marked as last selected.
            OnRaiseRequestCreatePoint(point, false);
        }

        private void OnRaiseRequestCreatePoint(Point point, bool setAsLastSelected)
        {
            // The delegate is copied to a local before the null test, so the invocation uses the
            // same list that was tested.
            EventHandler<RequestActionMapPointArgs> rCPoint = _RequestCreatePoint;
            if (rCPoint != null)
            {
                rCPoint(this, new RequestActionMapPointArgs(point) { SetAsLastSelected = setAsLastSelected });
            }
        }

        private void OnRaiseRequestConnectPoints(MapThumb origin, MapThumb head)
        {
            EventHandler<RequestActionConnectionArgs> rConPoint = _RequestConnectPoints;
            if (rConPoint != null)
            {
                rConPoint(this, new RequestActionConnectionArgs(origin, head));
            }
        }

        /// <summary>
        /// Centres the thumb on its scaled coordinates. Example: X 100 at Scale 2 with ActualWidth
        /// 16 gives Left 192.
        /// </summary>
        private void SetUIPosition(MapThumb thumb)
        {
            Canvas.SetLeft(thumb, thumb.MapPointData.Coordinates.X * _Scale - thumb.ActualWidth / 2);
            Canvas.SetTop(thumb, thumb.MapPointData.Coordinates.Y * _Scale - thumb.ActualHeight / 2);
        }

        /// <summary>
        /// Opens Properties when the sender is a MapThumb.
        /// </summary>
        private void DrawingCanvas_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            MapThumb ep = sender as MapThumb;
            if (ep != null)
            {
                MapBuilderCommands.Properties.Execute(null, this);
            }
        }

        private void UpdateCurrentPointPosition(Point? point)
        {
            CurrentPoint = point;
        }

        /// <summary>
        /// In SelectMode, with a selection and no drag running, arrow keys nudge the selection by
        /// 10 pixels, or 1 with Ctrl, and Escape clears it. Other keys pass through unhandled.
        /// </summary>
        void OnCanvasPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (SelectedItems != null && !_IsDragInProgress && _Designer != null)
            {
                if (SelectedItems.Count > 0 && _Designer.State == DesignerState.SelectMode)
                {
                    double xTrans = 0;
                    double yTrans = 0;

                    switch (e.Key)
                    {
                        case Key.Left:
                            xTrans = Keyboard.Modifiers.HasFlag(ModifierKeys.Control) ? -1 : -10;
                            break;
                        case Key.Right:
                            xTrans = Keyboard.Modifiers.HasFlag(ModifierKeys.Control) ? 1 : 10;
                            break;
                        case Key.Up:
                            yTrans = Keyboard.Modifiers.HasFlag(ModifierKeys.Control) ? -1 : -10;
                            break;
                        case Key.Down:
                            yTrans = Keyboard.Modifiers.HasFlag(ModifierKeys.Control) ? 1 : 10;
                            break;
                        case Key.Escape:
                            UnSelectAll();
                            return;
                        default:
                            return;
                    }

                    MovePointSelection(xTrans, yTrans);

                    e.Handled = true;

                }
            }
        }

        /// <summary>
        /// Bounds are checked for the whole selection at once, and if any point would leave the
        /// image nothing moves. Locked thumbs count toward the bounds but are not moved.
        /// </summary>
        private void MovePointSelection(double x, double y)
        {
            #region Check boundaries for items, we dont want them outside the map area

            double minX;
            double maxX;
            double minY;
            double maxY;
            List<Point> pointsCoordinates = SelectedItems.OfType<MapThumb>().Select(a => a.MapPointData.Coordinates).ToList<Point>();

            AlignPointList.GetMinMaxX(pointsCoordinates, out minX, out maxX);
            AlignPointList.GetMinMaxY(pointsCoordinates, out minY, out maxY);

            // Converts the screen delta to map units. Example at Scale 2: a 10 pixel nudge is 5
            // units, so with maxX 998 and an image width of 1000 the move is refused.
            double newArrowTipXValue = x / Scale;
            double newArrowTipYValue = y / Scale;

            if (minX + newArrowTipXValue < 0 || minY + newArrowTipYValue < 0 || maxX + newArrowTipXValue > this.BackgroundImageCanvas.ActualWidth || maxY + newArrowTipYValue > this.BackgroundImageCanvas.Height)
            {
                return;
            }
            #endregion

            // IsModified is set even when every selected thumb is locked.
            _Designer.IsModified = true;
            bool firsPointInSelection = true;
            foreach (MapThumb mp in SelectedItems.OfType<MapThumb>().Where(mp => !mp.MapPointData.IsLocked))
            {
                mp.Move(x, y, Scale);
                if (firsPointInSelection)
                {
                    UpdateCurrentPointPosition(mp.MapPointData.Coordinates);
                    firsPointInSelection = false;
                }
            }
        }

        /// <summary>
        /// In the two add-and-link states, with the button held, the points canvas captures the
        /// mouse so the link gesture still receives the release outside it. Otherwise capture is
        /// released.
        /// </summary>
        private void OnCanvasMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
            UpdateCurrentPointPosition(null);

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (_Designer.State == DesignerState.AddPathPointsAndLink || _Designer.State == DesignerState.AddInterestPointsAndLink)
                {
                    PointsHostCanvas.CaptureMouse();
                    return;
                }
            }

            PointsHostCanvas.ReleaseMouseCapture();
        }

        private void OnCanvasMouseEnter(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Handles only the first size change: the thumb is centred with its measured size, and
        /// later size changes do not reposition it.
        /// </summary>
        private void OnThumbSizeChanged(object sender, SizeChangedEventArgs e)
        {
            MapThumb thumb = sender as MapThumb;
            if (thumb != null)
            {
                thumb.SizeChanged -= OnThumbSizeChanged;
                SetUIPosition(thumb);
            }
        }

        private void UpdateLastTempConnectionEnd(Point end)
        {
            if (_LastTempConnection != null)
            {
                _LastTempConnection.EndPoint = end;
                // Invalidates MasterPath so the moved line is redrawn.
                this.MasterPath.InvalidateVisual();
            }
        }

        private void UpdateLastTempConnection(Point start, Point end)
        {
            if (_LastTempConnection != null)
            {
                _LastTempConnection.StartPoint = start;
                _LastTempConnection.EndPoint = end;
                this.MasterPath.InvalidateVisual();
            }
        }

        /// <summary>
        /// Main press handler. It dispatches on the designer state and stores the press position
        /// for group drags.
        /// </summary>
        private void OnCanvasPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //make sure any key commands are taken by the DrawingCanvas
            Keyboard.Focus(BackgroundImageCanvas);

            Point position = e.GetPosition(PointsHostCanvas);
            _lastPosition = position;

            switch (_Designer.State)
            {
                case DesignerState.CreateInterestPoints:
                case DesignerState.CreatePathPoints:
                    // A press on empty space requests a point at the press position. A press on a
                    // thumb falls through unhandled.
                    if (!(e.Source is MapThumb))
                    {
                        _LastPointRequested = e.GetPosition(BackgroundImageCanvas);
                        OnRaiseRequestCreatePoint(_LastPointRequested);
                        UpdateActionType();
                        e.Handled = true;
                    }
                    break;

                case DesignerState.LinkExistingPoints:
                    // This is an exact type comparison, so subclasses of MapThumb do not start a
                    // link.
                    if (e.Source.GetType() == typeof(MapThumb))
                    {
                        _LastSelectedNode = (MapThumb)e.Source;
                        UpdateLastTempConnection(position, position);
                        e.Handled = true;
                    }
                    break;

                // A press on a thumb makes it the link origin. A press elsewhere requests a point
                // flagged as last selected, so that point can become the origin. The temporary
                // line is anchored in both cases.
                case DesignerState.AddPathPointsAndLink:
                case DesignerState.AddInterestPointsAndLink:
                    if (e.Source.GetType() == typeof(MapThumb))
                    {
                        _LastSelectedNode = (MapThumb)e.Source;
                    }
                    else
                    {
                        _LastPointRequested = e.GetPosition(BackgroundImageCanvas);
                        OnRaiseRequestCreatePoint(_LastPointRequested, true);
                    }

                    UpdateLastTempConnection(position, position);
                    e.Handled = true;
                    break;

                // A press on nothing clears the selection. Without Ctrl, an unselected item
                // replaces the selection and an already selected item leaves it intact so a group
                // can be dragged. With Ctrl, the item toggles.
                case DesignerState.SelectMode:
                    {
                        _SelectionStartPoint = e.GetPosition(this.PointsHostCanvas);

                        var selected = GetSelectableFromMouseClick(e);
                        if (selected == null)
                        {
                            UnSelectAll();
                            return;
                        }
                        if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
                        {
                            //Not pressing Ctrl
                            if (!(_SelectedItems.Contains(selected)))
                            {
                                this.UnSelectAll();
                                _SelectedItems.Add(selected);
                                // Properties opens here only when the double-clicked item was not
                                // already selected.
                                if (e.ClickCount == 2)
                                {
                                    this.CurrentDistance = GetDistance(selected);
                                    MapBuilderCommands.Properties.Execute(null, this);
                                }
                            }
                        }
                        else
                        {
                            //Pressing Ctrl, toggle in selection
                            if (!selected.IsSelected)
                            {
                                _SelectedItems.Add(selected);
                            }
                            else
                            {
                                _SelectedItems.Remove(selected);
                            }
                        }
                        break;
                    }
                // Preview works on pairs. Example: press A, then B, then C; at C the two selected
                // thumbs are cleared and C starts a new pair. The path is hidden only when nothing
                // is selected.
                case DesignerState.TestMode:
                    if (_SelectedItems.Count == 2)
                    {
                        UnSelectAll();
                    }
                    if (_LastPathDrawing != null && _SelectedItems.Count == 0)
                    {
                        HidePath();
                    }

                    ISelectable thumb = (e.Source as MapThumb);
                    if (thumb != null)
                    {
                        if (!_SelectedItems.Contains(thumb))
                        {
                            _SelectedItems.Add(thumb);
                        }

                        MapBuilderCommands.StartPreview.Execute(null, null);
                    }
                    break;
            }
        }

        /// <summary>
        /// Uses the source if it is an ISelectable, otherwise hit-tests the connection layer at the
        /// press point. Updating CurrentDistance is a side effect.
        /// </summary>
        private ISelectable GetSelectableFromMouseClick(MouseButtonEventArgs e)
        {
            ISelectable selected = null;
            selected = e.Source as ISelectable;
            if (selected == null)
            {
                //did not click on MapThumb do it on connection
                selected = _ConnectionLayer.GetVisual(e.GetPosition(this._ConnectionLayer)) as ISelectable;
            }
            CurrentDistance = GetDistance(selected);
            return selected;
        }

        /// <summary>
        /// Without Ctrl the selection is cleared first. A double-click selects the connection and
        /// opens Properties; a single click toggles it in or out of the selection.
        /// </summary>
        private void SelectConnection(MouseButtonEventArgs e)
        {
            _SelectionStartPoint = e.GetPosition(this.PointsHostCanvas);
            //Not pressing Ctrl
            if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
            {

                this.UnSelectAll();
                this.CurrentDistance = null;
            }
            var selected = _ConnectionLayer.GetVisual(e.GetPosition(this._ConnectionLayer)) as ISelectable;
            if (selected != null)
            {
                if (e.ClickCount == 2)
                {
                    selected.IsSelected = true;
                    _SelectedItems.Add(selected);
                    this.CurrentDistance = GetDistance(selected);
                    MapBuilderCommands.Properties.Execute(null, this);
                }
                else
                {
                    selected.IsSelected = !selected.IsSelected;
                    if (selected.IsSelected)
                    {
                        _SelectedItems.Add(selected);
                    }
                    else
                    {
                        _SelectedItems.Remove(selected);
                    }
                    if (_SelectedItems.Count > 0)
                    {
                        this.CurrentDistance = GetDistance(_SelectedItems[0]);
                    }
                }
            }
        }

        /// <summary>
        /// Null for anything other than a connection that has a DirectLink.
        /// </summary>
        private double? GetDistance(ISelectable selectedItem)
        {
            double? result = null;
            var cVisual = selectedItem as ConnectionVisual;
            if (cVisual != null && cVisual.DirectLink != null)
            {
                result = MeasureMapPointDistance(cVisual.DirectLink.StartPoint, cVisual.DirectLink.EndPoint);
            }
            return result;
        }

        private double MeasureMapPointDistance(MapPoint p1, MapPoint p2)
        {
            double a = p1.Coordinates.X - p2.Coordinates.X;
            double b = p1.Coordinates.Y - p2.Coordinates.Y;
            // Euclidean distance in map coordinates. Example: (0,0) to (3,4) gives 5.
            return Math.Sqrt(a * a + b * b);
        }

        /// <summary>
        /// In the link states, with the button held, only the end of the temporary line follows the
        /// cursor. Otherwise, during a group drag, the offset is clamped so the group's box stays
        /// on the points canvas.
        /// </summary>
        private void OnCanvasPreviewMouseMove(object sender, MouseEventArgs e)
        {
            DesignerState state = _Designer.State;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (state == DesignerState.LinkExistingPoints || state == DesignerState.AddPathPointsAndLink ||
                state == DesignerState.AddInterestPointsAndLink)
                {
                    this.UpdateLastTempConnectionEnd(e.GetPosition(PointsHostCanvas));
                    Mouse.Synchronize();
                    e.Handled = true;
                    return;
                }
            }
            if (this._DraggedGroupVisual != null)
            {
                e.Handled = true;
                Point position = e.GetPosition(this.PointsHostCanvas);

                Point previous = this._lastPosition.Value;
                double offsetX = -previous.X + position.X;
                double offsetY = -previous.Y + position.Y;
                double left = Canvas.GetLeft(_DraggedGroupVisual);
                double top = Canvas.GetTop(_DraggedGroupVisual);
                double right = Canvas.GetLeft(_DraggedGroupVisual) + _DraggedGroupVisual.ActualWidth;
                double bottom = Canvas.GetTop(_DraggedGroupVisual) + _DraggedGroupVisual.ActualHeight;

                #region Check Boundaries
                //check boundaries
                if (offsetX + left < 0)
                {
                    // Example: with left 5 and an offset of -8, the offset becomes -5 so the group
                    // stops at the edge.
                    offsetX = -left;
                    previous.X = position.X - offsetX;
                }
                if (offsetY + top < 0)
                {
                    offsetY = -top;
                    previous.Y = position.Y - offsetY;
                }
                if (offsetX + right > this.PointsHostCanvas.ActualWidth)
                {
                    offsetX = this.PointsHostCanvas.ActualWidth - right;
                }
                if (offsetY + bottom > this.PointsHostCanvas.ActualHeight)
                {
                    offsetY = this.PointsHostCanvas.ActualHeight - bottom;
                }
                #endregion
                // A zero offset returns without updating _lastPosition, so the next move is
                // measured from the same earlier point.
                if (offsetX == 0 && offsetY == 0)
                {
                    return;
                }
                _DraggedGroupVisual.Move(offsetX, offsetY);

                _lastPosition = position;
                Mouse.Synchronize();
            }
        }

        private void OnCanvasPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A release that ends a group drag does nothing else.
            if (_DraggedGroupVisual != null)
            {
                _DraggedGroupVisual = null;
                return;
            }
            Point endPosition = e.GetPosition(PointsHostCanvas);
            // Collapses the temporary line to zero length at the release point.
            this.UpdateLastTempConnection(endPosition, endPosition);
            if (this.PointsHostCanvas.IsMouseCaptured)
            {
                this.PointsHostCanvas.ReleaseMouseCapture();
                // A release outside the canvas after capture ends the gesture without linking, and
                // _SelectionStartPoint and _lastPosition keep their values.
                if (endPosition.X < 0 || endPosition.Y < 0 || endPosition.X > this.PointsHostCanvas.ActualWidth || endPosition.Y > PointsHostCanvas.ActualHeight)
                {
                    return;
                }
            }
            _SelectionStartPoint = null;
            _lastPosition = null;
            if (_Designer != null)
            {
                DesignerState state = _Designer.State;
                if (state == DesignerState.AddPathPointsAndLink || state == DesignerState.AddInterestPointsAndLink)
                {
                    if (e.Source.GetType() == typeof(MapThumb))
                    {
                        var currentMap = e.Source as MapThumb;
                        if (_LastSelectedNode != null && !_LastSelectedNode.Equals(currentMap))
                        {
                            OnRaiseRequestConnectPoints(_LastSelectedNode, currentMap);
                        }
                    }
                    else
                    {
                        // A point is requested only if the release is more than 5 units from the
                        // press point. Example: press at (10,10), release at (13,14) is exactly 5,
                        // so no point is requested.
                        var lastNode = _LastSelectedNode;
                        Point position = e.GetPosition(BackgroundImageCanvas);
                        if ((position - _LastPointRequested).Length > 5)
                        {
                            OnRaiseRequestCreatePoint(position, true);
                        }

                        // A link is raised only if a handler changed _LastSelectedNode during the
                        // raise above, such as through CreatePointVisual with setAsLastSelected
                        // true.
                        if (lastNode != null && _LastSelectedNode != null && !_LastSelectedNode.Equals(lastNode))
                        {
                            OnRaiseRequestConnectPoints(lastNode, _LastSelectedNode);
                        }
                    }
                    e.Handled = true;
                }
                if (state == DesignerState.LinkExistingPoints)
                {
                    if (e.Source.GetType() == typeof(MapThumb))
                    {
                        var currentMap = e.Source as MapThumb;
                        if (_LastSelectedNode != null && !_LastSelectedNode.Equals(currentMap))
                        {
                            OnRaiseRequestConnectPoints(_LastSelectedNode, currentMap);
                            UpdateActionType();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// "SingleAction" runs SetDesignerState after an action, while empty or "MultipleActions"
        /// keep the current state.
        /// </summary>
        private void UpdateActionType()
        {
            if (String.IsNullOrEmpty(_ActionType) || _ActionType == "MultipleActions")
            {
                return;
            }

            if (_ActionType == "SingleAction")
            {
                MapBuilderCommands.SetDesignerState.Execute(null, this);
            }

            this.UpdateMouseCursor();
        }

        private void RemovePathDrawing()
        {
            if (_LastPathDrawing != null)
            {
                PointsHostCanvas.Children.Remove(_LastPathDrawing);
                _LastPathDrawing = null;
            }
        }

        /// <summary>
        /// Two-way binding, so setting IsLocked on the thumb also writes MapPointData.IsLocked.
        /// </summary>
        void CreateMapThumbBinding(MapThumb t)
        {
            Binding bInfo = new Binding("IsLocked");
            bInfo.Source = t.MapPointData;
            bInfo.Mode = BindingMode.TwoWay;
            BindingOperations.SetBinding(t, IsLockedProperty, bInfo);
        }

        private void OnMouseWheelMapAreaThumbnail(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Scales the thumbnail by 1.5 or 0.66, clamped to between 1 and 4, over 250 ms.
            // Example: ScaleX 3 zoomed in gives 4.5, which clamps to 4; ScaleX 1.2 zoomed out
            // gives 0.792, which clamps to 1.
            double scaleBy = e.Delta > 0 ? 1.5 : 0.66;
            DoubleAnimation animation = new DoubleAnimation(Math.Min(4, Math.Max(1, (double)(_ScaleMapAreaThumbnail.ScaleX * scaleBy))), new Duration(TimeSpan.FromMilliseconds(250)));
            _ScaleMapAreaThumbnail.BeginAnimation(ScaleTransform.ScaleXProperty, animation);
            _ScaleMapAreaThumbnail.BeginAnimation(ScaleTransform.ScaleYProperty, animation);

        }

        private void buttonMapAreaThumbnail_Click(object sender, RoutedEventArgs e)
        {
            // Each click toggles the popup.
            _PopupMapAreaThumbnail.IsOpen = !_PopupMapAreaThumbnail.IsOpen;
        }

        private void _PopupMapAreaThumbnail_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }
        #endregion

    }
}
