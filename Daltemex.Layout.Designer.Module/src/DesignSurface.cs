/*
 * Hosts a zoomable, scrollable design area inside a bordered two-by-two grid, with optional top
 * and left rulers, and turns mouse and keyboard input into zone selection, rubber-band selection,
 * zone creation, dragging, keyboard nudging and guideline handling. Input arrives through preview
 * mouse handlers on the design area and a PreviewMouseLeftButtonDown handler attached to each
 * zone, and the shared _designSurfaceState field decides which branch runs. Selection changes are
 * written to Designer.SelectedZones, while _AdornedZones keeps one adorner per zone through
 * AddZoneSelection, RemoveZoneSelection and ClearZoneSelections. Zone creation, editing and
 * batched moves go through the IDesignSurfaceZoneManager, and Close detaches the handlers the
 * constructor attached.
 */
namespace Daltemex.Presentation.Design
{
    using Controls;
    using Moxie;
    using Zones;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;

    /// <summary>
    /// Content is a Border around _MasterGrid: the top row holds the horizontal ruler, the first
    /// column the vertical ruler, and the remaining cell holds the scroll viewer that wraps the
    /// design area.
    /// </summary>
    internal class DesignSurface : ContentControl
    {
        /// <summary>
        /// Thickness of each ruler in device-independent units; it also caps the first grid column
        /// through MaxWidth, so the left ruler column never grows wider than 36.
        /// </summary>
        private const int _RulersHeight = 36;
        /// <summary>
        /// Side length AddZone uses when the drawn rectangle is 0 x 0, so a plain click in AddZone
        /// state creates a 100 x 100 zone at the click point.
        /// </summary>
        private const double DefaultZoneSize = 100.0;
        /// <summary>
        /// Step of one arrow-key press without Shift.
        /// </summary>
        private const double KeyZoneMoveSize = 1.0;
        /// <summary>
        /// Serves two purposes: it is the Shift+arrow step (10 units) in OnPreviewKeyDown, and it
        /// is the lower bound AddZone applies to a new zone's width and height.
        /// </summary>
        private const double MinimumZoneSize = 10.0;
        private Rectangle _blankCorner;
        private ConstraintEdgeRuler _RulerLeft;
        private ConstraintEdgeRuler _RulerTop;
        /// <summary>
        /// Maps each adorned zone to its ZoneAdorner in the WPF adorner layer above _DesignArea.
        /// Its count drives the ruler indicators, and the first value it enumerates leads keyboard
        /// moves.
        /// </summary>
        private readonly Dictionary<BaseZone, ZoneAdorner> _AdornedZones;
        private readonly Brush _CreateRectangleColor;
        private readonly DesignArea _DesignArea;
        private readonly IDesignSurfaceZoneManager _Manager;
        private readonly Brush _MultiSelectColor;
        /// <summary>
        /// The guideline being dragged; set by GuideLineCreate and SelectGuideline, and cleared by
        /// RemoveGuideLine or by GuideLineComplete when it lands outside the root container.
        /// </summary>
        private GuideLine _CurrentGuideline;
        /// <summary>
        /// Assigned through the DesignSurfaceState property only by callers of that property; every
        /// handler in this class writes the field directly, so the cursor handling in
        /// SetDesignSurfaceState runs only for property sets.
        /// </summary>
        private DesignSurfaceState _designSurfaceState;
        private Grid _MasterGrid;
        /// <summary>
        /// Rubber-band rectangle shown in the design area's canvas layer; hidden until a left
        /// button press and hidden again on release.
        /// </summary>
        private Rectangle _Rectangle;
        /// <summary>
        /// Anchor corner set on mouse down, in design-area canvas coordinates.
        /// </summary>
        private Point _RectanglePoint1;
        /// <summary>
        /// Moving corner, updated on every mouse move in Selection or AddZone state.
        /// </summary>
        private Point _RectanglePoint2;
        private ContainerZone _RootContainer;
        private ScrollViewer _Viewer;
        /// <summary>
        /// Last pointer position that produced a real zone move, rounded to whole units; MoveZones
        /// measures the next delta from it.
        /// </summary>
        private Point _ZoneMoveLastLocation;
        /// <summary>
        /// True from a single click on a selected zone until DoZoneSelection, a release detected on
        /// mouse enter, or a selection removal ends the drag.
        /// </summary>
        private bool _ZoneMoving;
        /// <summary>
        /// Main window cursor captured when AddZone is entered, and restored when that state is
        /// left or the pointer leaves this control.
        /// </summary>
        private Cursor _mainFormCursor;
        /// <summary>
        /// Bubble routing means handlers on any ancestor of this control receive the event after
        /// the control itself.
        /// </summary>
        public static readonly RoutedEvent DesignSurfaceStateChangedEvent = EventManager.RegisterRoutedEvent("DesignSurfaceStateChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DesignSurface));
        double _Zoom = 1.0;
        /// <summary>
        /// Fixed seed 1, so the tiny ruler height offsets follow the same sequence on every run.
        /// </summary>
        readonly Random rnd = new Random(1);

        /// <summary>
        /// The order of steps matters: the viewer must exist before it is added to the grid, and
        /// _DesignArea must exist before CreateRectangle adds the rectangle to its canvas. Existing
        /// zones are registered from designer.RootContainer because _RootContainer stays null until
        /// the RootContainer property is set. The explicit BaseZone cast in the foreach throws
        /// InvalidCastException if a child is not a BaseZone.
        /// </summary>
        public DesignSurface(Designer designer, IDesignSurfaceZoneManager manager)
        {
            _Manager = manager;
            // Lets the surface re-register zone click handlers whenever the manager reports tree
            // changes; Close removes this subscription.
            _Manager.VisualTreeModified += manager_VisualTreeModified;

            Designer = designer;

            // create the [possibly rubber band] rectangle location points
            _RectanglePoint1 = new Point();
            _RectanglePoint2 = new Point();

            // initialize local variabes
            _designSurfaceState = DesignSurfaceState.Selection;
            _MultiSelectColor = Brushes.Gray;
            _CreateRectangleColor = Brushes.LightBlue;

            // ControlScrollChanged is specific to MoxieScrollViewer and is mapped to zoom commands
            // in DesignSurface_ControlScrollChanged, while plain ScrollChanged keeps the rulers
            // aligned.
            _Viewer = new MoxieScrollViewer();
            _Viewer.ScrollChanged += _Viewer_ScrollChanged;
            (_Viewer as MoxieScrollViewer).ControlScrollChanged += DesignSurface_ControlScrollChanged;
            _Viewer.CanContentScroll = true;

            // Row 0 is auto height for the top ruler and row 1 takes the rest. Column 0 is auto
            // width capped at _RulersHeight for the left ruler, and column 1 takes the rest.
            _MasterGrid = GetGrid();

            var border = new Border
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                BorderBrush = new SolidColorBrush(Color.FromRgb(142, 170, 205)),
                BorderThickness = new Thickness(1.0),
                Child = _MasterGrid
            };
            Content = border;

            _MasterGrid.Children.Add(_Viewer);
            // The viewer goes in the star row and star column, leaving row 0 and column 0 for the
            // rulers.
            Grid.SetColumn(_Viewer, 1);
            Grid.SetRow(_Viewer, 1);

            _DesignArea = new DesignArea();
            _DesignArea.VerticalAlignment = VerticalAlignment.Stretch;
            _DesignArea.HorizontalAlignment = HorizontalAlignment.Stretch;
            // Forwarded unchanged as this control's DesignSizeChanged event.
            _DesignArea.DesignSizeChanged += DesignAreaOnDesignSizeChanged;
            _Viewer.Content = _DesignArea;
            _Viewer.HorizontalScrollBarVisibility = _Viewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

            // Preview (tunneling) handlers on the design area run before the
            // PreviewMouseLeftButtonDown handlers registered on each zone, because zones sit under
            // _DesignArea through its Content. Because of that, a rubber band is always started
            // before a zone's own click logic runs.
            _DesignArea.PreviewMouseMove += DesignSurfaceMouseMove;
            _DesignArea.MouseEnter += DesignSurfaceMouseEnter;
            _DesignArea.MouseLeave += DesignSurfaceMouseLeave;
            _DesignArea.PreviewMouseLeftButtonUp += DesignSurfaceMouseLeftButtonUp;
            _DesignArea.PreviewMouseLeftButtonDown += DesignSurfacePreviewMouseLeftButtonDown;
            // A bubbling handler; it runs only when no zone handler marked the press handled,
            // which means in practice a click on empty area.
            _DesignArea.MouseLeftButtonDown += DesignSurfaceMouseLeftButtonDown;

            // Must run before any mouse input arrives, because every mouse handler dereferences
            // _Rectangle without a null check.
            CreateRectangle();
            _AdornedZones = new Dictionary<BaseZone, ZoneAdorner>();

            // register all the existing zones in the designer
            foreach (BaseZone baseZone in designer.RootContainer.Children)
                RegisterZone(baseZone);
        }

        /// <summary>
        /// Only a single adorned zone whose adorner is in move mode counts as an active drag; for
        /// none, several, or a zone that is not moving, the ruler selection indicators are hidden.
        /// </summary>
        internal void RefreshRulersIndicators()
        {
            // Show selection indicators only when we're dragging zone around.
            if (_AdornedZones.Count == 1)
            {
                var adorner = _AdornedZones.First().Value;
                if (adorner.IsMoving)
                {
                    ShowSelectionIndicatorInRulers();
                    return;
                }
            }
            HideSelectionIndicatorInRulers();
        }

        /// <summary>
        /// Internal entry point that passes absolute size and position of the selection to both
        /// rulers through EnsureMoveRect; the private overload further down sends a relative Vector
        /// through MoveRect instead.
        /// </summary>
        internal void UpdateMoveIndicatorsInRulers(double selectionWidth, double selectionHeight, double referenceLeft, double referenceTop)
        {
            if (_RulerTop != null)
            {
                _RulerTop.EnsureMoveRect(selectionWidth, selectionHeight, referenceLeft, referenceTop);
            }
            if (_RulerLeft != null)
            {
                _RulerLeft.EnsureMoveRect(selectionWidth, selectionHeight, referenceLeft, referenceTop);
            }
        }

        internal void RefreshRulers()
        {
            UpdateRulers();
        }

        public event EventHandler DesignSizeChanged;

        public event EventHandler ScrollChanged;

        public Designer Designer { get; private set; }

        /// <summary>
        /// This is the design area's own Canvas named AdornerLayer, which holds the rubber band and
        /// the guidelines. It is not the WPF AdornerLayer that
        /// AdornerLayer.GetAdornerLayer(_DesignArea) returns for the ZoneAdorners.
        /// </summary>
        public Canvas DesignLayer
        {
            get { return _DesignArea.AdornerLayer; }
        }

        public DesignSurfaceState DesignSurfaceState
        {
            get { return _designSurfaceState; }
            set { SetDesignSurfaceState(value); }
        }

        /// <summary>
        /// Setting the same value again does nothing. Entering AddZone clears the zone selection,
        /// saves the main window cursor, shows a cross, and starts listening for MouseLeave. Any
        /// other new value shows an arrow, puts the saved cursor back on the main window, and
        /// detaches MouseLeave; detaching a handler that was never attached has no effect.
        /// </summary>
        private void SetDesignSurfaceState(DesignSurfaceState value)
        {
            if (_designSurfaceState != value)
            {
                _designSurfaceState = value;
                switch (value)
                {
                    case DesignSurfaceState.AddZone:
                        // With a 0 x 0 rectangle at the origin, DoZoneSelection empties its hit
                        // list. The small-click branch then applies, so the root container becomes
                        // the selection if its content bounds touch (0,0); otherwise the selection
                        // is cleared. If a drag is still running, only the drag is stopped.
                        DoZoneSelection(new Rect(0, 0, 0, 0));
                        _mainFormCursor = Application.Current.MainWindow.Cursor;
                        Cursor = Cursors.Cross;
                        MouseLeave += DesignSurface_MouseLeave;
                        break;

                    default:
                        Cursor = Cursors.Arrow;
                        Application.Current.MainWindow.Cursor = _mainFormCursor;
                        MouseLeave -= DesignSurface_MouseLeave;
                        break;
                }
            }
        }

        /// <summary>
        /// While in AddZone, leaving this control puts back the main window's saved cursor;
        /// DesignSurfaceMouseEnter sets the cross again on re-entry.
        /// </summary>
        private void DesignSurface_MouseLeave(object sender, MouseEventArgs e)
        {
            var window = Application.Current.MainWindow;
            if (window != null)
            {
                window.Cursor = _mainFormCursor;
            }
        }

        /// <summary>
        /// This property and the grid and guide properties after it forward to the DesignArea,
        /// which holds the values itself.
        /// </summary>
        public Brush GridColor
        {
            get { return _DesignArea.GridColor; }
            set { _DesignArea.GridColor = value; }
        }

        public Boolean GridLineSnapEnabled
        {
            get { return _DesignArea.GridLineSnapEnabled; }
            set { _DesignArea.GridLineSnapEnabled = value; }
        }

        public Boolean GridShowMinors
        {
            get { return _DesignArea.GridShowMinors; }
            set { _DesignArea.GridShowMinors = value; }
        }

        public int GridTicks
        {
            get { return _DesignArea.GridTicks; }
            set { _DesignArea.GridTicks = value; }
        }

        public Boolean GridVisible
        {
            get { return _DesignArea.GridVisible; }
            set { _DesignArea.GridVisible = value; }
        }

        public Brush GuidesColor
        {
            get { return _DesignArea.GuidesColor; }
            set { _DesignArea.GuidesColor = value; }
        }

        public Boolean GuidesLocked
        {
            get { return _DesignArea.GuidesLocked; }
            set { _DesignArea.GuidesLocked = value; }
        }

        public Boolean GuidesVisible
        {
            get { return _DesignArea.GuidesVisible; }
            set { _DesignArea.GuidesVisible = value; }
        }

        /// <summary>
        /// Setting the root also makes it the design area's content, then refreshes the rulers.
        /// With rulers visible, the value must be non-null, because AdjustRulerVisuals reads its
        /// Width and Height.
        /// </summary>
        public ContainerZone RootContainer
        {
            get { return _RootContainer; }
            set
            {
                _DesignArea.Content = _RootContainer = value;
                InvalidateDesigner(null);
            }
        }

        /// <summary>
        /// Creates the rulers lazily the first time they become visible, and otherwise toggles
        /// their visibility.
        /// </summary>
        public Boolean RulersVisible
        {
            get { return _DesignArea.RulersVisible; }
            set
            {
                _DesignArea.RulersVisible = value;
                EnsureRulers();
            }
        }

        /// <summary>
        /// Responsible to snap zones to each other and to guidelines.
        /// </summary>
        public ZoneSnapManager ZoneSnapManager { get; set; }

        /// <summary>
        /// The value is not clamped. UpdateZoom passes it to every adorner, both rulers and the
        /// design area, so 2.0 draws everything at twice its size.
        /// </summary>
        public double Zoom
        {
            get { return _Zoom; }
            set
            {
                _Zoom = value;
                UpdateZoom();
            }
        }

        /// <summary>
        /// Reports the root zone panel's rendered size, for example "800 x 600"; before layout both
        /// numbers are 0.
        /// </summary>
        public string DesignAreaDimensions
        {
            get { return string.Format("{0} x {1}", _DesignArea.RootZonePanel.ActualWidth, _DesignArea.RootZonePanel.ActualHeight); }
        }

        /// <summary>
        /// InitializeDesignerRulers creates the rulers only on their first call, so later calls
        /// only sync them. The top ruler's ContentWidth takes the root width and the left ruler's
        /// ContentWidth takes the root height, because each ruler measures its own axis. Hiding
        /// uses Collapsed, so the Collapsed check is the one that brings back both rulers and the
        /// blank corner when rulers are re-enabled.
        /// </summary>
        private void AdjustRulerVisuals()
        {
            if (RulersVisible)
            {
                InitializeDesignerRulers(_RootContainer.Width, _RootContainer.Height);
                if (_RulerTop.Visibility == Visibility.Hidden)
                {
                    _RulerTop.Visibility = Visibility.Visible;
                    _RulerLeft.Visibility = Visibility.Visible;
                }
                _RulerTop.Zoom = _Zoom;
                _RulerTop.ContentWidth = (int)_RootContainer.Width;
                _RulerLeft.Zoom = _Zoom;
                _RulerLeft.ContentWidth = (int)_RootContainer.Height;
                if (_RulerTop != null)
                {
                    if (_RulerTop.Visibility == Visibility.Collapsed)
                    {
                        _RulerTop.Visibility = Visibility.Visible;
                        _RulerLeft.Visibility = Visibility.Visible;
                        _blankCorner.Visibility = Visibility.Visible;
                    }
                }
            }
            else if (_RulerTop != null)
            {
                if (_RulerTop.Visibility == Visibility.Visible)
                {
                    _RulerTop.Visibility = Visibility.Collapsed;
                    _RulerLeft.Visibility = Visibility.Collapsed;
                    _blankCorner.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void EnsureRulers()
        {
            AdjustRulerVisuals();
        }

        /// <summary>
        /// Builds the 2 x 2 layout grid; a transparent background rather than none keeps the whole
        /// grid area hit-testable.
        /// </summary>
        private Grid GetGrid()
        {
            var grid = new Grid
                            {
                                Background = Brushes.Transparent
                            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            grid.ColumnDefinitions.Add(new ColumnDefinition
                                        {
                                            Width = GridLength.Auto,
                                            MaxWidth = _RulersHeight
                                        });
            grid.ColumnDefinitions.Add(new ColumnDefinition
                                        {
                                            Width = new GridLength(1, GridUnitType.Star),
                                        });

            grid.HorizontalAlignment = HorizontalAlignment.Stretch;
            grid.VerticalAlignment = VerticalAlignment.Stretch;

            return grid;
        }

        /// <summary>
        /// Each ruler helper below tolerates rulers that were never created, since they exist only
        /// after RulersVisible was first true.
        /// </summary>
        private void HidePasiveMouseMoveIndicatorsInRulers()
        {
            if (_RulerTop != null)
            {
                _RulerTop.HidePasiveMouseIndicator();
            }
            if (_RulerLeft != null)
            {
                _RulerLeft.HidePasiveMouseIndicator();
            }
        }

        private void HideSelectionIndicatorInRulers()
        {
            if (_RulerTop != null)
            {
                _RulerTop.HideSelectionIndicator();
            }
            if (_RulerLeft != null)
            {
                _RulerLeft.HideSelectionIndicator();
            }
        }

        /// <summary>
        /// The top ruler, the left ruler and the blank corner are created together, keyed on
        /// _RulerTop being null, so this body runs once per instance. The first constructor
        /// argument is false for the top ruler and true for the left ruler, and the third is the
        /// root length along that axis. Z-index 100 draws the corner above siblings in the same
        /// grid with a lower z-index.
        /// </summary>
        private void InitializeDesignerRulers(double width, double height)
        {
            if (RulersVisible)
            {
                if (_RulerTop == null)
                {
                    _RulerTop = new ConstraintEdgeRuler(false, true, width);
                    if (_RulerTop != null)
                    {
                        _RulerTop.Height = _RulersHeight;
                        _RulerTop.MouseDown += RulerTopMouseDown;
                        _RulerTop.MouseUp += RulerMouseUp;
                        _RulerTop.MouseEnter += RulerMouseEnter;
                        Grid.SetColumn(_RulerTop, 0);
                        _MasterGrid.Children.Add(_RulerTop);
                    }

                    _RulerLeft = new ConstraintEdgeRuler(true, true, height);
                    if (_RulerLeft != null)
                    {
                        _RulerLeft.Height = _RulersHeight;
                        _RulerLeft.MouseDown += RulerLeftMouseDown;
                        _RulerLeft.MouseUp += RulerMouseUp;
                        _RulerLeft.MouseEnter += RulerMouseEnter;
                        Grid.SetRow(_RulerLeft, 0);
                        _MasterGrid.Children.Add(_RulerLeft);
                    }

                    _blankCorner = new Rectangle
                    {
                        Width = 36,
                        Height = 36,
                        StrokeThickness = 0
                    };
                    if (_blankCorner != null)
                    {
                        _blankCorner.Fill = Brushes.White;
                        _blankCorner.Stroke = Brushes.White;
                        _blankCorner.Margin = new Thickness(3d, 0d, 0d, 0d);
                        _blankCorner.HorizontalAlignment = HorizontalAlignment.Stretch;
                        _blankCorner.VerticalAlignment = VerticalAlignment.Stretch;
                        Panel.SetZIndex(_blankCorner, 100);
                        _MasterGrid.Children.Add(_blankCorner);
                    }
                }
            }
        }

        /// <summary>
        /// Pressing the left ruler only arms a vertical guideline. The guideline is created later,
        /// when the pointer enters the design area with the button still down. AddZone state blocks
        /// this.
        /// </summary>
        private void RulerLeftMouseDown(object sender, MouseButtonEventArgs child)
        {
            if ((GuidesVisible) && (_designSurfaceState != DesignSurfaceState.AddZone))
                _designSurfaceState = DesignSurfaceState.RulerLeftGuideLine;
        }

        /// <summary>
        /// A guideline being dragged back onto a ruler is removed. Entering a ruler with the button
        /// held re-arms guideline creation, and entering with the button released disarms a stale
        /// armed state, so a press that started elsewhere doesn't leave the surface waiting.
        /// </summary>
        private void RulerMouseEnter(object sender, MouseEventArgs e)
        {
            if (GuidesVisible)
            {
                if (_designSurfaceState == DesignSurfaceState.GuideLine)
                    RemoveGuideLine();

                if (sender.Equals(_RulerLeft))
                {
                    if ((e.LeftButton == MouseButtonState.Pressed) && (_designSurfaceState != DesignSurfaceState.AddZone))
                        _designSurfaceState = DesignSurfaceState.RulerLeftGuideLine;
                    if (e.LeftButton == MouseButtonState.Released)
                    {
                        if (_designSurfaceState == DesignSurfaceState.RulerLeftGuideLine)
                            _designSurfaceState = DesignSurfaceState.Selection;
                    }
                }
                else if (sender.Equals(_RulerTop))
                {
                    if ((e.LeftButton == MouseButtonState.Pressed) && (_designSurfaceState != DesignSurfaceState.AddZone))
                        _designSurfaceState = DesignSurfaceState.RulerTopGuideLine;
                    if (e.LeftButton == MouseButtonState.Released)
                    {
                        if (_designSurfaceState == DesignSurfaceState.RulerTopGuideLine)
                            _designSurfaceState = DesignSurfaceState.Selection;
                    }
                }
            }
        }

        /// <summary>
        /// Releasing over a ruler finishes any guideline drag and always returns to Selection when
        /// guides are visible, including from AddZone. Because the field is set directly,
        /// SetDesignSurfaceState's cursor handling does not run here.
        /// </summary>
        private void RulerMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (GuidesVisible)
            {
                if (_designSurfaceState == DesignSurfaceState.GuideLine)
                    GuideLineComplete();
                _designSurfaceState = DesignSurfaceState.Selection;
            }
        }

        /// <summary>
        /// Top-ruler counterpart of RulerLeftMouseDown; it arms a horizontal guideline.
        /// </summary>
        private void RulerTopMouseDown(object sender, MouseButtonEventArgs child)
        {
            if ((GuidesVisible) && (_designSurfaceState != DesignSurfaceState.AddZone))
                _designSurfaceState = DesignSurfaceState.RulerTopGuideLine;
        }

        private void ShowSelectionIndicatorInRulers()
        {
        }

        /// <summary>
        /// DrawingOffset is the X of the content origin relative to this control, so scrolling
        /// shifts the scale. The height passed in Position is reduced by a random amount below
        /// 1E-08, so successive calls almost surely pass Rect values that are not equal.
        /// </summary>
        private void UpdateHorizontalRuler(Point p)
        {
            if (_RulerTop != null)
            {
                _RulerTop.ContentWidth = (int)_DesignArea.Content.Width;
                _RulerTop.DrawingOffset = p.X;
                var position = new Rect(0, 0, ActualWidth, _RulerTop.Height - (this.rnd.NextDouble() * 1E-08));
                _RulerTop.Position = position;
            }
        }

        /// <summary>
        /// Sends the move delta together with the selection extent and reference edge along each
        /// ruler's own axis: width and left for the top ruler, height and top for the left ruler.
        /// </summary>
        private void UpdateMoveIndicatorsInRulers(Vector moveVector, double selectionWidth, double selectionHeight, double referenceLeft, double referenceTop)
        {
            if (_RulerTop != null)
            {
                _RulerTop.MoveRect(moveVector, selectionWidth, referenceLeft);
            }
            if (_RulerLeft != null)
            {
                _RulerLeft.MoveRect(moveVector, selectionHeight, referenceTop);
            }
        }

        private void UpdatePasiveMouseMoveIndicatorsInRulers(Point position)
        {
            if (_RulerTop != null)
            {
                _RulerTop.PasiveMouseMove(position);
            }
            if (_RulerLeft != null)
            {
                _RulerLeft.PasiveMouseMove(position);
            }
        }

        /// <summary>
        /// Translates the content's (0,0) into this control's coordinates. For example, scrolling
        /// the content 50 units right lowers origin.X by 50 and shifts the top ruler's scale by the
        /// same amount.
        /// </summary>
        private void UpdateRulers()
        {
            var origin = _DesignArea.Content.TranslatePoint(new Point(0, 0), this);
            UpdateVerticalRuler(origin);
            UpdateHorizontalRuler(origin);
        }

        /// <summary>
        /// Mirrors UpdateHorizontalRuler: the left ruler gets the content height and origin Y, and
        /// ActualHeight is passed as the Rect's width for the length of that ruler.
        /// </summary>
        private void UpdateVerticalRuler(Point p)
        {
            if (_RulerLeft != null)
            {
                _RulerLeft.ContentWidth = (int)_DesignArea.Content.Height;
                _RulerLeft.DrawingOffset = p.Y;
                var position = new Rect(0, 0, ActualHeight, _RulerLeft.Height - (this.rnd.NextDouble() * 1E-08));
                _RulerLeft.Position = position;
            }
        }

        /// <summary>
        /// Re-adding a zone first drops its dictionary entry, because Dictionary.Add throws on a
        /// duplicate key. The new adorner starts at the current Zoom so it matches zones that are
        /// already scaled.
        /// </summary>
        public void AddZoneSelection(BaseZone zone)
        {
            if (_AdornedZones.ContainsKey(zone))
            {
                _AdornedZones.Remove(zone);
            }
            var adorner = new ZoneAdorner(zone, _Manager) { Scale = Zoom };
            AdornerLayer adr = AdornerLayer.GetAdornerLayer(_DesignArea);
            adr.Add(adorner);
            _AdornedZones.Add(zone, adorner);
            RefreshRulersIndicators();
        }

        /// <summary>
        /// Stops any drag, takes every adorner out of the WPF adorner layer, empties the
        /// dictionary, then hides the ruler indicators, since the count is now 0.
        /// </summary>
        public void ClearZoneSelections()
        {
            if (_ZoneMoving)
            {
                _ZoneMoving = false;
            }
            foreach (var adorner in _AdornedZones.Values)
            {
                adorner.IsMoving = false;
                var adr = AdornerLayer.GetAdornerLayer(_DesignArea);
                adr.Remove(adorner);
            }
            _AdornedZones.Clear();
            RefreshRulersIndicators();
        }

        /// <summary>
        /// RegisterZone and UnregisterZone only manage the zone's click handler. Selection and
        /// adorners are handled separately.
        /// </summary>
        public void RegisterZone(BaseZone baseZone)
        {
            baseZone.PreviewMouseLeftButtonDown += ZoneMouseLeftButtonDown;
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for a zone with no entry, so callers must pass
        /// an adorned zone. The null check only guards a stored null value. A running drag is
        /// stopped before the adorner goes.
        /// </summary>
        public void RemoveZoneSelection(BaseZone zone)
        {
            ZoneAdorner adorner = _AdornedZones[zone];
            if (adorner != null)
            {
                if (_ZoneMoving)
                {
                    adorner.IsMoving = _ZoneMoving = false;
                }
                var adr = AdornerLayer.GetAdornerLayer(_DesignArea);
                adr.Remove(adorner);
                _AdornedZones.Remove(zone);
                RefreshRulersIndicators();
            }
        }

        /// <summary>
        /// Handles a guideline's GuideSelected event and puts the surface into GuideLine state, so
        /// later mouse moves drag that guideline. It is ignored in AddZone and when the sender is
        /// not a GuideLine.
        /// </summary>
        public void SelectGuideline(Object sender)
        {
            if (_designSurfaceState != DesignSurfaceState.AddZone)
            {
                _CurrentGuideline = sender as GuideLine;
                if (_CurrentGuideline != null)
                {
                    _designSurfaceState = DesignSurfaceState.GuideLine;
                }
            }
        }

        public void UnregisterZone(BaseZone baseZone)
        {
            baseZone.PreviewMouseLeftButtonDown -= ZoneMouseLeftButtonDown;
        }

        /// <summary>
        /// Reverses the constructor's subscriptions on the manager, the viewer and the design area,
        /// and returns both scroll bars to Auto.
        /// </summary>
        internal void Close()
        {
            if (_Manager != null)
            {
                _Manager.VisualTreeModified -= manager_VisualTreeModified;
            }
            if (_Viewer != null)
            {
                _Viewer.ScrollChanged -= _Viewer_ScrollChanged;
                var moxie = _Viewer as MoxieScrollViewer;
                if (moxie != null)
                {
                    moxie.ControlScrollChanged -= DesignSurface_ControlScrollChanged;
                }
                _Viewer.HorizontalScrollBarVisibility = _Viewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            }
            if (_DesignArea != null)
            {
                _DesignArea.DesignSizeChanged -= DesignAreaOnDesignSizeChanged;
                _DesignArea.PreviewMouseMove -= DesignSurfaceMouseMove;
                _DesignArea.MouseEnter -= DesignSurfaceMouseEnter;
                _DesignArea.PreviewMouseLeftButtonUp -= DesignSurfaceMouseLeftButtonUp;
                _DesignArea.PreviewMouseLeftButtonDown -= DesignSurfacePreviewMouseLeftButtonDown;
                _DesignArea.MouseLeftButtonDown -= DesignSurfaceMouseLeftButtonDown;
            }
        }

        /// <summary>
        /// Arrow keys nudge every adorned zone by 1, or by 10 with Shift. For example, Shift+Left
        /// gives (-10, 0). Nothing moves while any adorned zone that is an IEditableZone is
        /// editing, so arrows reach the editor, and other keys return without marking the event
        /// handled.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            if (_AdornedZones.Count > 0)
            {
                if (!_AdornedZones.Keys.OfType<IEditableZone>().Any(z => z.IsEditing))
                {
                    Vector moveVector;
                    switch (e.Key)
                    {
                        case Key.Up:
                            moveVector = new Vector(0, -((Keyboard.Modifiers & ModifierKeys.Shift) == 0 ? KeyZoneMoveSize : MinimumZoneSize));
                            break;
                        case Key.Down:
                            moveVector = new Vector(0, (Keyboard.Modifiers & ModifierKeys.Shift) == 0 ? KeyZoneMoveSize : MinimumZoneSize);
                            break;
                        case Key.Left:
                            moveVector = new Vector(-((Keyboard.Modifiers & ModifierKeys.Shift) == 0 ? KeyZoneMoveSize : MinimumZoneSize), 0);
                            break;
                        case Key.Right:
                            moveVector = new Vector((Keyboard.Modifiers & ModifierKeys.Shift) == 0 ? KeyZoneMoveSize : MinimumZoneSize, 0);
                            break;

                        default:
                            return;
                    }
                    // BeginUpdate and EndUpdate bracket the whole batch so the manager can treat
                    // the moves of all selected zones as one change.
                    _Manager.BeginUpdate();
                    // The first adorner the dictionary enumerates leads the move, and the rulers
                    // show its resulting bounds. The others receive the same requested vector, not
                    // the lead's result.
                    var firstMovingAdorner = _AdornedZones.Values.FirstOrDefault();
                    if (firstMovingAdorner != null)
                    {
                        firstMovingAdorner.MoveZoneViaKeyboard(moveVector);
                        UpdateMoveIndicatorsInRulers(firstMovingAdorner.AdornedElement.Width, firstMovingAdorner.AdornedElement.Height, firstMovingAdorner.AdornedElement.Left, firstMovingAdorner.AdornedElement.Top);
                    }
                    if (_AdornedZones.Count > 1)
                    {
                        foreach (var adorner in _AdornedZones.Values)
                        {
                            if (!adorner.Equals(firstMovingAdorner))
                            {
                                adorner.MoveZoneViaKeyboard(moveVector);
                            }
                        }
                    }
                    _Manager.EndUpdate();
                    // Handled stops the arrow key from also scrolling the viewer or moving focus.
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Does nothing unless the manager allows changes to the root. The rectangle is divided by
        /// Zoom; for example, at zoom 2 a 200 x 100 rectangle at (40, 60) becomes 100 x 50 at (20,
        /// 30). Its only caller first multiplies by Zoom, so the two cancel and the zone takes the
        /// selection rectangle's own numbers. A 0 x 0 rectangle becomes 100 x 100, and a 5 x 0 drag
        /// becomes 10 x 10 through the minimum.
        /// </summary>
        private void AddZone(Rect location)
        {
            if (_Manager.CanModifyZone(_RootContainer))
            {
                // A clone of the manager's current factory serves as the new zone's template, so
                // the factory itself is never added to the tree.
                var instance = _Manager.CurrentFactory.Clone();

                var r = location;
                var factor = 1.0 / Zoom;

                r.Scale(factor, factor);
                if (r.Width == 0.0 && r.Height == 0.0)
                {
                    r.Height = r.Width = DefaultZoneSize;
                }
                instance.SetValue(BaseZone.LeftProperty, r.Left);
                instance.SetValue(BaseZone.TopProperty, r.Top);
                instance.SetValue(BaseZone.WidthProperty, Math.Max(r.Width, MinimumZoneSize));
                instance.SetValue(BaseZone.HeightProperty, Math.Max(r.Height, MinimumZoneSize));
                instance.SetValue(BaseZone.BeginTimeProperty, Designer.CurrentTime);
                // The zone starts at the designer's current time and runs for its default
                // duration.
                instance.SetValue(BaseZone.DurationProperty, new Duration(Designer.DefaultZoneDuration));

                BaseZone newZone = _Manager.AddZone(_RootContainer, instance);
                // The zone the manager returns is the one registered, so clicks on it reach
                // ZoneMouseLeftButtonDown.
                RegisterZone(newZone);
            }
        }

        /// <summary>
        /// Created once, hidden, and parked in the design area's canvas; later mouse handlers only
        /// move, resize, restyle and show or hide it.
        /// </summary>
        private void CreateRectangle()
        {
            if (_Rectangle == null)
            {
                _Rectangle = new Rectangle
                                  {
                                      StrokeLineJoin = PenLineJoin.Round,
                                      VerticalAlignment = VerticalAlignment.Top,
                                      HorizontalAlignment = HorizontalAlignment.Left,
                                      Visibility = Visibility.Hidden
                                  };
                _DesignArea.AdornerLayer.Children.Add(_Rectangle);
            }
        }

        private void DesignAreaOnDesignSizeChanged(object sender, EventArgs eventArgs)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call can't cause a null call.
            var handler = DesignSizeChanged;
            if (handler != null)
                handler(this, new EventArgs());
        }

        /// <summary>
        /// Entering with a ruler armed and the button held creates the guideline at the entry point
        /// and returns. Entering with the button released means a press ended outside, so any
        /// running drag is stopped and the rubber band is hidden.
        /// </summary>
        private void DesignSurfaceMouseEnter(object sender, MouseEventArgs e)
        {
            if (_designSurfaceState == DesignSurfaceState.AddZone)
            {
                var window = Application.Current.MainWindow;
                if (window != null)
                {
                    window.Cursor = Cursors.Cross;
                }
            }

            if (GuidesVisible)
            {
                if ((_designSurfaceState == DesignSurfaceState.RulerLeftGuideLine) || (_designSurfaceState == DesignSurfaceState.RulerTopGuideLine))
                {
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        GuideLineCreate((_designSurfaceState == DesignSurfaceState.RulerLeftGuideLine), e.GetPosition(this).X, e.GetPosition(this).Y);
                        return;
                    }
                }
            }
            if (e.LeftButton == MouseButtonState.Released)
            {
                if ((_designSurfaceState == DesignSurfaceState.Selection) && (_ZoneMoving))
                {
                    var adorners = _AdornedZones.Values;
                    foreach (ZoneAdorner adorner in adorners)
                    {
                        adorner.IsMoving = _ZoneMoving = false;
                    }
                }
                _Rectangle.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Ruler position indicators are hidden outside the area, and a guideline dragged off the
        /// area is discarded.
        /// </summary>
        private void DesignSurfaceMouseLeave(object sender, MouseEventArgs e)
        {
            HidePasiveMouseMoveIndicatorsInRulers();
            if (GuidesVisible)
            {
                if (_designSurfaceState == DesignSurfaceState.GuideLine)
                    RemoveGuideLine();
            }
        }

        /// <summary>
        /// Reached only for presses no zone handler marked handled. A click on empty space
        /// therefore ends in-place editing.
        /// </summary>
        private void DesignSurfaceMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_designSurfaceState == DesignSurfaceState.Editing)
            {
                _Manager.EndEditingZone();
            }
        }

        /// <summary>
        /// Ends any guideline drag and hides the ruler selection indicators. The rubber band is
        /// visible after every press, so every release lands here. In AddZone the rectangle creates
        /// a zone, and the state stays AddZone for the next one. In Selection even a plain click
        /// goes to DoZoneSelection, which also ends a drag.
        /// </summary>
        private void DesignSurfaceMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            HideSelectionIndicatorInRulers();

            if (_designSurfaceState == DesignSurfaceState.GuideLine)
            {
                GuideLineComplete();
            }

            if (_Rectangle.Visibility == Visibility.Visible)
            {
                Rect rect = GetSelectionRectangle();
                _Rectangle.Visibility = Visibility.Hidden;

                switch (_designSurfaceState)
                {
                    case DesignSurfaceState.AddZone:
                        rect.Scale(Zoom, Zoom);
                        AddZone(rect);
                        var window = Application.Current.MainWindow;
                        if (window != null)
                        {
                            window.Cursor = Cursors.Arrow;
                        }
                        break;

                    case DesignSurfaceState.Selection:
                        DoZoneSelection(rect);
                        break;
                }
            }
        }

        /// <summary>
        /// All positions are in the design-area canvas. During a drag, zones follow the pointer. In
        /// Selection or AddZone without a drag, the rubber band tracks the pointer. GuideLine state
        /// moves the guideline. Every other state only updates the ruler indicators.
        /// </summary>
        private void DesignSurfaceMouseMove(object sender, MouseEventArgs e)
        {
            Point p = e.GetPosition(_DesignArea.AdornerLayer);

            if ((_designSurfaceState == DesignSurfaceState.Selection) && (_ZoneMoving))
            {
                // The last location advances only when a move actually happened, so deltas that
                // moved nothing keep adding up. For example, two 0.4 steps add up to 0.8 and round
                // to 1 on a later event, instead of each step rounding to 0.
                if (MoveZones(p))
                {
                    _ZoneMoveLastLocation = p;
                    // Round so that small "zooms" can be possible.
                    _ZoneMoveLastLocation.X = Math.Round(_ZoneMoveLastLocation.X);
                    _ZoneMoveLastLocation.Y = Math.Round(_ZoneMoveLastLocation.Y);
                }
            }
            else if ((_designSurfaceState == DesignSurfaceState.Selection) || (_designSurfaceState == DesignSurfaceState.AddZone))
            {
                _RectanglePoint2 = p;
                if (_Rectangle.Visibility == Visibility.Visible)
                {
                    UpdateRectangleLayout();
                }
                // Ruler mouse position indicators stay visible all the time.
                UpdatePasiveMouseMoveIndicatorsInRulers(p);
            }
            else if (_designSurfaceState == DesignSurfaceState.GuideLine)
            {
                GuidelineMove(e);
            }
            else
            {
                UpdatePasiveMouseMoveIndicatorsInRulers(p);
            }
        }

        /// <summary>
        /// Runs before any zone's click handler. It anchors both rubber-band corners and the drag
        /// origin at the press point and shows a 0 x 0 rectangle.
        /// </summary>
        private void DesignSurfacePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point p = e.GetPosition(_DesignArea.AdornerLayer);

            _ZoneMoveLastLocation = _RectanglePoint1 = _RectanglePoint2 = p;
            // Round so that small "zooms" can be possible.
            _ZoneMoveLastLocation.X = Math.Round(_ZoneMoveLastLocation.X);
            _ZoneMoveLastLocation.Y = Math.Round(_ZoneMoveLastLocation.Y);
            UpdateRectangleLayout();

            _Rectangle.Visibility = Visibility.Visible;
            // Stroke thickness is divided by Zoom: zoom 2 gives 1, and zoom 0.5 gives 4.
            _Rectangle.StrokeThickness = 2f / Zoom;
            switch (_designSurfaceState)
            {
                case DesignSurfaceState.Selection:
                    _Rectangle.Stroke = _MultiSelectColor;
                    // A WPF dash array counts in multiples of the stroke thickness, so { 2 } gives
                    // dashes and gaps each two strokes long. In states other than Selection and
                    // AddZone, the stroke settings from the previous press stay.
                    var collection = new DoubleCollection { 2f };
                    _Rectangle.StrokeDashArray = collection;
                    break;

                case DesignSurfaceState.AddZone:
                    _Rectangle.Stroke = _CreateRectangleColor;
                    _Rectangle.StrokeDashArray = null;
                    break;
            }
        }

        /// <summary>
        /// Any positive delta runs IncreaseZoom, while zero or a negative delta runs DecreaseZoom.
        /// With a null target, each routed command goes to the element that has keyboard focus.
        /// </summary>
        private void DesignSurface_ControlScrollChanged(object sender, MoxieScrollViewerEventArgs e)
        {
            if (e.Delta > 0)
            {
                NavigationCommands.IncreaseZoom.Execute(1, null);
            }
            else
            {
                NavigationCommands.DecreaseZoom.Execute(-1, null);
            }
        }

        /// <summary>
        /// If a drag is running, the release only ends it and keeps the selection. Otherwise the
        /// direct BaseZone children of the root are tested. Each zone's render size is placed at
        /// its offset inside its visual parent, the same space GetSelectionRectangle aims for, and
        /// IntersectsWith also counts touching edges. For example, a 120 x 80 drag over two zones
        /// replaces the selection with both, or appends them when Ctrl or Shift is held.
        /// </summary>
        private void DoZoneSelection(Rect selectionRectangle)
        {
            bool empty = selectionRectangle.Size == new Size(0, 0);

            if (_ZoneMoving)
            {
                var adorners = _AdornedZones.Values;
                foreach (ZoneAdorner adorner in adorners)
                {
                    adorner.IsMoving = _ZoneMoving = false;
                }
                return;
            }

            var intersectingZones = new List<BaseZone>();
            foreach (UIElement baseZone in _RootContainer.Children)
            {
                if (baseZone is BaseZone)
                    intersectingZones.Add((BaseZone)baseZone);
            }

            // The index advances only when a zone is kept, because RemoveAt shifts the next zone
            // into the current index.
            for (var index = 0; index < intersectingZones.Count; )
            {
                var zone = intersectingZones[index];
                Rect zoneBounds = new Rect(zone.RenderSize);
                if (zoneBounds == Rect.Empty || !zone.IsVisible)
                {
                    // Remove empties and invisibles
                    intersectingZones.RemoveAt(index);
                    continue;
                }
                Vector v = VisualTreeHelper.GetOffset(zone);
                zoneBounds.X = v.X;
                zoneBounds.Y = v.Y;
                if (!selectionRectangle.IntersectsWith(zoneBounds))
                {
                    // Remove non-intersecting zones
                    intersectingZones.RemoveAt(index);
                    continue;
                }
                index++;
            }

            // A plain click (0 x 0) never selects a child through this hit list. The root
            // container may still be picked up by the small-click branch below.
            if (empty)
            {
                intersectingZones.Clear();
            }
            // This if is needed so that click on child in an empty container
            //  doesn't clear selection. It should instead select/deselect the container.
            if ((intersectingZones.Count == 0) && (selectionRectangle.Width < 4) && (selectionRectangle.Height < 4))
            {
                var containerBounds = VisualTreeHelper.GetContentBounds(_RootContainer);
                if (containerBounds != Rect.Empty)
                {
                    if (selectionRectangle.IntersectsWith(containerBounds))
                    {
                        intersectingZones.Add(_RootContainer);
                    }
                }
            }
            if (intersectingZones.Count == 0)
            {
                ModifyZoneSelection(ZoneSelectionChangeType.Clear, null);
            }
            else if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != 0)
            {
                ModifyZoneSelection(ZoneSelectionChangeType.Append, intersectingZones);
            }
            else
            {
                if ((selectionRectangle.Width == 0) && (selectionRectangle.Height == 0))
                {
                    while (intersectingZones.Count > 1)
                    {
                        // if zone with higher index for some reason doesn't exist in intersectingZones remove it.
                        // Cause ListView used as a control's displayed items source updates zIndexes only when panel is changed somehow
                        // and even if it's updating zIndex property of a panel it doesn't order child collection by new zIndexes.
                        if (Panel.GetZIndex(intersectingZones[0]) >
                            Panel.GetZIndex(intersectingZones[1]))
                        {
                            intersectingZones.RemoveAt(1);
                        }
                        else
                        {
                            intersectingZones.RemoveAt(0);
                        }
                    }
                }
                ModifyZoneSelection(ZoneSelectionChangeType.Replace, intersectingZones);
            }
        }

        /// <summary>
        /// Normalizes the two corners into a positive rectangle. For example, (50, 80) and (20, 30)
        /// give (20, 30) with size 30 x 50. The rectangle is then moved into root-container
        /// coordinates: if the root's origin sits at (10, 10) in the canvas, the location becomes
        /// (10, 20).
        /// </summary>
        private Rect GetSelectionRectangle()
        {
            var rect = new Rect(Math.Min(_RectanglePoint1.X, _RectanglePoint2.X), Math.Min(_RectanglePoint1.Y, _RectanglePoint2.Y),
                                Math.Abs(_RectanglePoint1.X - _RectanglePoint2.X), Math.Abs(_RectanglePoint1.Y - _RectanglePoint2.Y));

            try
            {
                // transform the rect coordinates to be relative to zone's parent
                Point offset = _DesignArea.AdornerLayer.PointFromScreen(_RootContainer.PointToScreen(new Point(0, 0)));
                offset.X = rect.Left - offset.X;
                offset.Y = rect.Top - offset.Y;
                rect.Location = offset;
            }
            catch (Exception)
            { // TransformToDescendant failing sometimes with 
                // IllegalRootVisual: There is no visual tree connection between the transform's Visual and the provided descendant
                // but it doesn't even matter because this transform is useless anyway.
            }
            return rect;
        }

        /// <summary>
        /// Deletes the current guideline for good: its drag is ended, it leaves the design layer
        /// and the snap manager, and its GuideSelected subscription is removed. The state returns
        /// to Selection even when no guideline exists.
        /// </summary>
        private void RemoveGuideLine()
        {
            _designSurfaceState = DesignSurfaceState.Selection;
            if (_CurrentGuideline != null)
            {
                _CurrentGuideline.GuideDragComplete(this);
                DesignLayer.Children.Remove(_CurrentGuideline);
                _CurrentGuideline.GuideSelected -= SelectGuideline;
                if (ZoneSnapManager != null)
                    ZoneSnapManager.DeleteGuideLine(_CurrentGuideline);
                _CurrentGuideline = null;
            }
        }

        /// <summary>
        /// A guideline dropped with X or Y outside 0 to the root container's width or height is
        /// deleted.
        /// </summary>
        private void GuideLineComplete()
        {
            _designSurfaceState = DesignSurfaceState.Selection;
            if (_CurrentGuideline != null)
            {
                _CurrentGuideline.GuideDragComplete(this);
                if ((_CurrentGuideline.X < 0) || (_CurrentGuideline.X > _RootContainer.Width) ||
                    (_CurrentGuideline.Y < 0) || (_CurrentGuideline.Y > _RootContainer.Height))
                {
                    DesignLayer.Children.Remove(_CurrentGuideline);
                    if (ZoneSnapManager != null)
                    {
                        ZoneSnapManager.DeleteGuideLine(_CurrentGuideline);
                        _CurrentGuideline.GuideSelected -= SelectGuideline;
                    }
                    _CurrentGuideline = null;
                    return;
                }
                if (ZoneSnapManager != null)
                {
                    // Each pass adds SnapProximity + closest to the guideline's axis and asks
                    // again. For example, with SnapProximity 5 and a result of -2, the guideline
                    // moves 3 units. The loop ends only once the absolute result reaches
                    // SnapProximity.
                    var closest = ZoneSnapManager.ClosestGuideLine(_CurrentGuideline);

                    while (Math.Abs(closest) < ZoneSnapManager.SnapProximity)
                    {
                        if (_CurrentGuideline.IsVertical)
                            _CurrentGuideline.X += (ZoneSnapManager.SnapProximity + closest);
                        else
                            _CurrentGuideline.Y += (ZoneSnapManager.SnapProximity + closest);
                        closest = ZoneSnapManager.ClosestGuideLine(_CurrentGuideline);
                    }
                }
            }
        }

        /// <summary>
        /// Needs a ZoneSnapManager; without one, nothing is created and the armed ruler state
        /// stays. The guideline spans the design layer's rendered size, is registered with the snap
        /// manager, and is added to the design layer.
        /// </summary>
        private void GuideLineCreate(Boolean vertical, double x, double y)
        {
            if (ZoneSnapManager != null)
            {
                _designSurfaceState = DesignSurfaceState.GuideLine;
                _CurrentGuideline = new GuideLine(vertical, GuidesColor, GuidesLocked, x, y, DesignLayer.ActualWidth, DesignLayer.ActualHeight);
                _CurrentGuideline.GuideSelected += SelectGuideline;
                ZoneSnapManager.AddGuideLine(_CurrentGuideline, true);
                _CurrentGuideline.Visibility = Visibility.Visible;
                DesignLayer.Children.Add(_CurrentGuideline);
            }
        }

        /// <summary>
        /// Only the guideline's own axis follows the pointer, measured relative to the root
        /// container. The ruler indicator is shifted 2.5 units back on that same axis.
        /// </summary>
        private void GuidelineMove(MouseEventArgs e)
        {
            if (_CurrentGuideline != null)
            {
                if (_CurrentGuideline.IsVertical)
                {
                    _CurrentGuideline.X = e.GetPosition(_RootContainer).X;
                    UpdatePasiveMouseMoveIndicatorsInRulers(new Point(e.GetPosition(_RootContainer).X - 2.5, e.GetPosition(_RootContainer).Y));
                }
                else
                {
                    _CurrentGuideline.Y = e.GetPosition(_RootContainer).Y;
                    UpdatePasiveMouseMoveIndicatorsInRulers(new Point(e.GetPosition(_RootContainer).X, e.GetPosition(_RootContainer).Y - 2.5));
                }
                if (_CurrentGuideline.Visibility == Visibility.Hidden)
                    _CurrentGuideline.Visibility = Visibility.Visible;
            }
        }

        private void InvalidateDesigner(object sender)
        {
            AdjustRulerVisuals();
        }

        /// <summary>
        /// Removing and then re-adding the handler for each child keeps exactly one subscription
        /// per zone, whether or not the zone was registered before. The explicit cast requires
        /// every child to be a BaseZone.
        /// </summary>
        private void manager_VisualTreeModified(object sender, EventArgs e)
        {
            foreach (BaseZone baseZone in RootContainer.Children)
            {
                UnregisterZone(baseZone);
                RegisterZone(baseZone);
            }
        }

        /// <summary>
        /// Replace works out a difference: with {A, B} selected and {B, C} requested, A is removed,
        /// C is added and B is left alone. The removal list is built eagerly because it enumerates
        /// SelectedZones itself, which RemoveRange then changes. Clear is the only case that
        /// accepts null for the zone list.
        /// </summary>
        private void ModifyZoneSelection(ZoneSelectionChangeType selectionChange, IEnumerable<BaseZone> zones)
        {
            IEnumerable<BaseZone> candidates, removees;
            switch (selectionChange)
            {
                case ZoneSelectionChangeType.Replace:
                    candidates = zones.Except(Designer.SelectedZones);
                    removees = Designer.SelectedZones.Except(zones).ToList();
                    Designer.SelectedZones.RemoveRange(removees);
                    Designer.SelectedZones.AddRange(candidates);
                    break;
                case ZoneSelectionChangeType.Append:
                    candidates = zones.Except(Designer.SelectedZones);
                    Designer.SelectedZones.AddRange(candidates);
                    break;
                case ZoneSelectionChangeType.Remove:
                    Designer.SelectedZones.RemoveRange(zones);
                    break;
                case ZoneSelectionChangeType.Clear:
                    Designer.SelectedZones.Clear();
                    break;
            }
            RefreshRulersIndicators();
        }

        /// <summary>
        /// The delta from the last location is rounded per axis. For example, (1.6, -0.4) becomes
        /// (2, 0), and (0.4, 0.3) becomes (0, 0), which returns false without moving anything. The
        /// adorner in move mode moves with snapping and returns the vector actually applied; every
        /// other adorned zone then moves by that applied vector without snapping. If several
        /// adorners were in move mode, the last one's vector is used.
        /// </summary>
        private bool MoveZones(Point point)
        {
            var m = point - _ZoneMoveLastLocation;
            m.X = Math.Round(m.X);
            m.Y = Math.Round(m.Y);
            var finalMovementVector = new Vector(0, 0);
            ZoneAdorner movingAdorner = null;
            if (m.Length >= 1)
            {
                var adorners = _AdornedZones.Values;
                foreach (ZoneAdorner adorner in adorners)
                {
                    if (adorner.IsMoving)
                    {
                        movingAdorner = adorner;
                        finalMovementVector = adorner.MoveZone(m, true);
                        // This indicator snap to grid indicator is done just to ensure indicator positions are correct, 
                        // but it's welcome so we're thinking about eternalizing it by leaving instead of jumps,
                        // rect of grid-snapped selection displayed as indicator. But animation time has to be increased then, not sure it's feasible.
                        UpdateMoveIndicatorsInRulers(movingAdorner.AdornedElement.Width, movingAdorner.AdornedElement.Height, movingAdorner.AdornedElement.Left, movingAdorner.AdornedElement.Top);
                    }
                }
                if (adorners.Count > 1)
                {
                    foreach (ZoneAdorner adorner in adorners)
                    {
                        if (!adorner.IsMoving)
                        {
                            adorner.MoveZone(finalMovementVector, false);
                        }
                    }
                }
                // When snapping absorbed the whole move, the ruler indicators are still set from
                // the lead zone's actual bounds, so they don't stay on a position the zone never
                // reached.
                if ((finalMovementVector.X == 0) && (finalMovementVector.Y == 0))
                {
                    if (movingAdorner != null) // Part of above grid-snap note
                    {
                        UpdateMoveIndicatorsInRulers(movingAdorner.AdornedElement.Width, movingAdorner.AdornedElement.Height, movingAdorner.AdornedElement.Left, movingAdorner.AdornedElement.Top);
                    }
                }
                return (finalMovementVector.Length > 0);
            }
            return false;
        }

        /// <summary>
        /// The size comes from the absolute differences between the corners and the location from
        /// the smaller coordinates. The location is converted through screen coordinates into the
        /// rectangle's parent, and it is skipped before the canvas is connected to a
        /// PresentationSource, because PointToScreen throws then.
        /// </summary>
        private void UpdateRectangleLayout()
        {
            _Rectangle.Width = Math.Abs(_RectanglePoint1.X - _RectanglePoint2.X);
            _Rectangle.Height = Math.Abs(_RectanglePoint1.Y - _RectanglePoint2.Y);

            var point = new Point(Math.Min(_RectanglePoint1.X, _RectanglePoint2.X), Math.Min(_RectanglePoint1.Y, _RectanglePoint2.Y));

            if ((_DesignArea != null) && (_DesignArea.AdornerLayer != null) && (PresentationSource.FromVisual(_DesignArea.AdornerLayer) != null))
            {
                var visual = _Rectangle.Parent as Visual;

                if (visual != null)
                {
                    try
                    {
                        Point screenPoint = _DesignArea.AdornerLayer.PointToScreen(point);
                        point = visual.PointFromScreen(screenPoint);

                        // transform the rect coordinates to be relative to zone's parent
                        Canvas.SetLeft(_Rectangle, point.X);
                        Canvas.SetTop(_Rectangle, point.Y);
                    }
                    catch (InvalidOperationException)
                    { // could be IllegalRootVisual: There is no visual tree connection between the transform's Visual and the provided descendant
                    }
                }
            }
        }

        /// <summary>
        /// Zoom reaches every adorner, both rulers (only when both exist), and the design area, so
        /// outlines, scales and content stay in step.
        /// </summary>
        private void UpdateZoom()
        {
            // update adorners
            foreach (var adorner in _AdornedZones.Values)
            {
                adorner.Scale = _Zoom;
            }

            // update rulers
            if (_RulerTop != null && _RulerLeft != null)
            {
                _RulerTop.Zoom = _Zoom;
                _RulerLeft.Zoom = _Zoom;
            }

            // update design surface
            _DesignArea.Zoom = _Zoom;
        }

        /// <summary>
        /// Acts only in Selection and Editing. In Selection, an unselected zone is appended with
        /// Ctrl or Shift and otherwise replaces the selection; the lookup that follows relies on
        /// that change having put an adorner for the zone in _AdornedZones. Ctrl or Shift on a
        /// selected zone removes it. Then, unless any selected zone is locked, a double click
        /// starts in-place editing or opens the property dialog, and a single click puts the
        /// adorner into move mode.
        /// </summary>
        private void ZoneMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var zone = sender as BaseZone;
            if (zone == null)
            {
                return;
            }
            if (_designSurfaceState == DesignSurfaceState.Selection)
            {
                ZoneAdorner adorner = null;
                // Focus moves to this control so later arrow keys reach OnPreviewKeyDown.
                Keyboard.Focus(this);
                foreach (var item in _AdornedZones)
                {
                    if (item.Key == zone)
                    {
                        adorner = item.Value;
                    }
                }
                if (adorner == null)
                {
                    if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != 0)
                    {
                        ModifyZoneSelection(ZoneSelectionChangeType.Append, new[] { zone });
                    }
                    else
                    {
                        ModifyZoneSelection(ZoneSelectionChangeType.Replace, new[] { zone });
                    }
                    adorner = _AdornedZones[zone];
                }
                else if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != 0)
                {
                    ModifyZoneSelection(ZoneSelectionChangeType.Remove, new[] { zone });
                }
                // doubleclick start edit or show property dialog
                // if any of selected zones are locked skip editing
                if (!_Manager.SelectedZones.Any(z => z.IsLocked))
                {
                    if (e.ClickCount > 1)
                    {
                        if (_Manager.IsEditing)
                        {
                            _Manager.EndEditingZone();
                        }
                        if (_Manager.CanEditZone(zone))
                        {
                            _Manager.BeginEditingZone(zone);
                            if (_AdornedZones.ContainsKey(zone))
                            {
                                adorner = _AdornedZones[zone];
                            }
                            if (adorner == null)
                            {
                                _Rectangle.Visibility = Visibility.Hidden;
                            }
                        }
                        else
                        {
                            // zone isn't editable, use a window
                            _Manager.Dialogs.ShowPropertyDialog(_Manager.SelectedZones, Presentation.Controls.PropertyGroup.Basic);
                        }
                    }
                    else
                    {
                        // move zone
                        if (adorner != null)
                        {
                            adorner.IsMoving = _ZoneMoving = true;
                        }
                    }
                }
            }
            else if (_designSurfaceState == DesignSurfaceState.Editing)
            {
                _Manager.EndEditingZone();
            }

            // Marking the preview event handled also marks its bubbling pair, so
            // DesignSurfaceMouseLeftButtonDown doesn't run for clicks on zones. The rubber band
            // started by the design area's preview handler still shows.
            e.Handled = true;
        }

        /// <summary>
        /// ScrollChanged bubbles, so scroll viewers inside zones raise it here too. The rulers
        /// realign only for this surface's own viewer, but listeners are told about every such
        /// event.
        /// </summary>
        private void _Viewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var handler = ScrollChanged;
            if (e.OriginalSource == _Viewer)
            {
                UpdateRulers();
            }
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
