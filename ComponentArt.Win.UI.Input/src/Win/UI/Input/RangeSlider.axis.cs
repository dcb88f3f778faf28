/*
 * Defines the slider axis contract (ISliderAxis), its tick mark enums and event args, a helper
 * that sizes elements along or across the axis, and BaseAxis, an abstract templated control that
 * draws tick marks. In OnApplyTemplate, BaseAxis picks the H_ or V_ template parts by
 * AxisOrientation, wraps them in AxisOrientExpress and hooks the axis line's SizeChanged. The
 * first SizeChanged marks loading complete, sizes the tick canvases to the axis line, redraws and
 * raises AxisChanged; drawing and the event are suppressed before that. Tick marks are cleared by
 * drawTickMarks and added one at a time by drawSingleTickMark. Each tick raises
 * BeforeTickMarkShown, whose handlers can cancel it, change its text or replace its template.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ComponentArt.Win.UI.Utils;

namespace ComponentArt.Win.UI.Input
{
    /// <summary>
    /// Code in this file compares these values by equality with TopLeft, BottomRight or BothSides
    /// rather than testing bits; BothSides is 3.
    /// </summary>
    [Flags]
    public enum SliderAxisTickMarkPositions
    {
        None = 0,
        TopLeft = 1,
        BottomRight = 2,
        BothSides = TopLeft | BottomRight,
    }

    /// <summary>
    /// StartEdge, EndEdge and AllEdges are aliases equal to Start (0), End (1) and Both (2); Center
    /// and Equal follow on as 3 and 4.
    /// </summary>
    public enum SliderAxisValueRangeEdges
    {
        Start,
        End,
        Both,
        StartEdge = Start,
        EndEdge = End,
        AllEdges = Both,
        Center,
        Equal
    }

    /// <summary>
    /// Created once per tick per side in drawPartialTickMark; after handlers run, Cancel skips that
    /// tick, a non-null TickMarkTemplate replaces the side's default template, and DisplayText
    /// becomes the element's DataContext when ShowAnnotations is on.
    /// </summary>
    public class SliderAxisBeforeTickMarkShown : EventArgs
    {
        public SliderAxisBeforeTickMarkShown(object dataPoint,
                SliderAxisTickMarkPositions tickMarkPosition,
                string annotation)
        {
            this.DisplayText = annotation;
            this.DataPoint = dataPoint;
            this.TickMarkPosition = tickMarkPosition;
        }

        public bool Cancel { get; set; }
        public object DataPoint { get; set; }
        public string DisplayText { get; set; }
        public DataTemplate TickMarkTemplate { get; set; }
        /// <summary>
        /// Internal so handlers cannot move a tick to the other side; drawPartialTickMark sets it
        /// to TopLeft or BottomRight only.
        /// </summary>
        internal SliderAxisTickMarkPositions TickMarkPosition { get; set; }
    }

    public delegate void SliderAxisBeforeTickMarkShownEventHandler(object o, SliderAxisBeforeTickMarkShown e);

    /// <summary>
    /// Contract shared by axes: mapping pixel positions to values and back, stepping between tick
    /// values, range ends, orientation, and change and tick events.
    /// </summary>
    public interface ISliderAxis
    {
        event EventHandler<SliderAxisBeforeTickMarkShown> BeforeTickMarkShown;
        event EventHandler AxisChanged;

        Orientation AxisOrientation { get; set; }

        object GetAxisValue(double pixel);
        double GetPositionForAxisValue(object o, SliderAxisValueRangeEdges edge);
        object GetAxisValue(object fromObj, SliderTickMarkTraversalDirection direction, SliderTickMarkKind step);
        object GetAxisMinimum();
        object GetAxisMaximum();


    }
    /// <summary>
    /// Lets size code be written once for both orientations: Size and ActualSize mean the dimension
    /// along the parent axis and the Other members the one across it. Orientation is read on each
    /// access, so e.g. a horizontal axis gives ActualSize = ActualWidth and a vertical one
    /// ActualHeight.
    /// </summary>
    class AxisOrientExpress
    {
        public AxisOrientExpress(ISliderAxis parent, FrameworkElement host)
        {
            HostControl = host;
            ParentAxis = parent;
        }

        public FrameworkElement HostControl;
        public ISliderAxis ParentAxis;

        public double ActualSize
        {
            get
            {
                return ParentAxis.AxisOrientation == Orientation.Horizontal ? HostControl.ActualWidth : HostControl.ActualHeight;
            }
        }

        public double OtherActualSize
        {
            get
            {
                return ParentAxis.AxisOrientation == Orientation.Horizontal ? HostControl.ActualHeight : HostControl.ActualWidth;
            }
        }

        /// <summary>
        /// Reads and writes the element's layout Width or Height, not its rendered size; the setter
        /// changes only the along-axis dimension.
        /// </summary>
        public double Size
        {
            get
            {
                return ParentAxis.AxisOrientation == Orientation.Horizontal ? HostControl.Width : HostControl.Height;
            }
            set
            {
                if (ParentAxis.AxisOrientation == Orientation.Horizontal)
                    HostControl.Width = value;
                else
                    HostControl.Height = value;
            }
        }
        public double OtherSize
        {
            get
            {
                return ParentAxis.AxisOrientation == Orientation.Horizontal ? HostControl.Height : HostControl.Width;
            }
            set
            {
                if (ParentAxis.AxisOrientation == Orientation.Horizontal)
                    HostControl.Height = value;
                else
                    HostControl.Width = value;
            }
        }
    }

    public abstract class BaseAxis : ContentControl, ISliderAxis, IDisposable
    {
        // Canvas that draw the tick marks
        internal Canvas elTopCanvas;
        /// <summary>
        /// These wrappers stay null until OnApplyTemplate finds the matching parts; a non-null
        /// MainGrid is used throughout as the test that the template is applied.
        /// </summary>
        internal Canvas elBottomCanvas;
        internal AxisOrientExpress topCanvas;
        internal AxisOrientExpress bottomCanvas;
        internal AxisOrientExpress MainGrid;
        internal AxisOrientExpress AxisLine;
        #region Dependency Properties

        /// <summary>
        /// ShowAnnotations and ShowEndTickMarks default to true, IsDirectionReversed to false, and
        /// TickMarkPosition to None, under which drawSingleTickMark draws nothing.
        /// </summary>
        public static readonly DependencyProperty ShowAnnotationsProperty =
            DependencyProperty.Register("ShowAnnotations", typeof(bool), typeof(BaseAxis),
            new PropertyMetadata(true, OnShowAnnotationsPropertyChanged));

        public static readonly DependencyProperty ShowEndTickMarksProperty =
            DependencyProperty.Register("ShowEndTickMarks", typeof(bool), typeof(BaseAxis),
            new PropertyMetadata(true, OnShowEndTickMarksPropertyChanged));

        public static readonly DependencyProperty TopLeftTickMarkTemplateProperty =
            DependencyProperty.Register("TopLeftTickMarkTemplate", typeof(DataTemplate), typeof(BaseAxis),
            new PropertyMetadata(OnTopLeftTickMarkTemplatePropertyChanged));

        public static readonly DependencyProperty BottomRightTickMarkTemplateProperty =
            DependencyProperty.Register("BottomRightTickMarkTemplate", typeof(DataTemplate), typeof(BaseAxis),
            new PropertyMetadata(OnBottomRightTickMarkTemplatePropertyChanged));

        public static readonly DependencyProperty IsDirectionReversedProperty =
            DependencyProperty.Register("IsDirectionReversed", typeof(bool), typeof(BaseAxis),
            new PropertyMetadata(false, OnIsDirectionReversedPropertyChanged));

        public static readonly DependencyProperty TickMarkPositionProperty =
            DependencyProperty.Register("TickMarkPosition", typeof(SliderAxisTickMarkPositions), typeof(BaseAxis),
            new PropertyMetadata(SliderAxisTickMarkPositions.None, OnTickMarkPositionPropertyChanged));

        #endregion // Dependency properties

        #region Member variables

        internal Grid elMainGrid;
        internal Border elAxisLine;

        #endregion // Member variables

        #region 	Events

        // Offers a way for response to user to adjust the tickmark being draw language
        // eg. annotation, image, multiple languages
        public event EventHandler<SliderAxisBeforeTickMarkShown> BeforeTickMarkShown;
        // Event triggered when axis started or changed
        public event EventHandler AxisChanged;

        internal void fireBeforeTickMarkShown(SliderAxisBeforeTickMarkShown e)
        {
            if (BeforeTickMarkShown != null)
                BeforeTickMarkShown(this, e);
        }

        /// <summary>
        /// Raised only when a handler is attached, the template is applied and the axis line has
        /// reported its first size; otherwise the change is dropped, not queued.
        /// </summary>
        internal void fireAxisChangedEvent()
        {
            if (AxisChanged != null && MainGrid != null && _loadingComplete)
            {
                AxisChanged(this, new EventArgs());
            }
        }
        #endregion

        #region function

        /// <summary>
        /// The base version only re-evaluates Content, which shows or hides the axis line and
        /// redraws tick marks when there is no content.
        /// </summary>
        internal virtual void drawAxis()
        {
            ContentChanged();
        }

        /// <summary>
        /// The base version only clears both canvases, and does so only after the template is
        /// applied and the axis line has been sized.
        /// </summary>
        internal virtual void drawTickMarks()
        {
            if (MainGrid == null || !_loadingComplete)
                return;
            if (topCanvas != null)
                (topCanvas.HostControl as Canvas).Children.Clear();
            if (bottomCanvas != null)
                (bottomCanvas.HostControl as Canvas).Children.Clear();
        }

        /// <summary>
        /// draw a single tick mark at specific pixel position
        /// </summary>
        /// <param name="dataPoint">underlying data point for this tick mark</param>
        /// <param name="position">pixcel position of this tick mark, the axis direction</param>
        /// <param name="annotationText">Annotation text, if any</param>
        internal void drawSingleTickMark(object dataPoint, double position, string annotationText)
        {
            // A NaN position is skipped, so a caller can pass an unmapped result of
            // GetPositionForAxisValue straight in.
            if (double.IsNaN(position))
                return;

            // With BothSides both calls run, so one data point raises two events and creates two
            // separate elements.
            if (isTopLeftCanvas(TickMarkPosition))
                drawPartialTickMark(dataPoint, position, SliderAxisTickMarkPositions.TopLeft, annotationText);
            if (isBottomRightCanvas(TickMarkPosition))
                drawPartialTickMark(dataPoint, position, SliderAxisTickMarkPositions.BottomRight, annotationText);
            return;
        }

        private bool drawPartialTickMark(object dataPoint,
                double position,
                SliderAxisTickMarkPositions tickmarkPosition,
                string annotationText)
        {
            System.Windows.FrameworkElement tickMarkLine = null;
            if (tickmarkPosition == SliderAxisTickMarkPositions.None)
                return false;
            SliderAxisBeforeTickMarkShown e = null;
            // Check if both top left and bottom right are valid
            if (isTopLeftCanvas(tickmarkPosition))
            {
                // A missing canvas part throws MissingTemplateException with the expected part
                // name for the current orientation.
                if (topCanvas == null)
                    if (AxisOrientation == Orientation.Horizontal)
                        throw new MissingTemplateException("H_TopLeft_TickMarks");
                    else
                        throw new MissingTemplateException("V_TopLeft_TickMarks");

                e = new SliderAxisBeforeTickMarkShown(dataPoint, SliderAxisTickMarkPositions.TopLeft, annotationText);
            }
            else
            {
                if (bottomCanvas == null)
                    if (AxisOrientation == Orientation.Horizontal)
                        throw new MissingTemplateException("H_BottomRight_TickMarks");
                    else
                        throw new MissingTemplateException("V_BottomRight_TickMarks");

                e = new SliderAxisBeforeTickMarkShown(dataPoint, SliderAxisTickMarkPositions.BottomRight, annotationText);
            }

            // Handlers run before the template is chosen so they can cancel the tick or supply
            // their own template and text.
            fireBeforeTickMarkShown(e);
            if (e.Cancel)
                return false;

            // Template precedence is the handler's template, then the side's default; a missing
            // default throws ArgumentNullException.
            if (e.TickMarkTemplate != null)
                tickMarkLine = e.TickMarkTemplate.LoadContent() as System.Windows.FrameworkElement;
            else if (isTopLeftCanvas(tickmarkPosition))
            {
                if (TopLeftTickMarkTemplate == null)
                    throw new System.ArgumentNullException("TopLeftTickMarkTemplate", "TopLeftTickMarkTemplate is null.");

                tickMarkLine = TopLeftTickMarkTemplate.LoadContent() as System.Windows.FrameworkElement;
            }
            else
            {
                if (BottomRightTickMarkTemplate == null)
                    throw new System.ArgumentNullException("BottomRightTickMarkTemplate", "BottomRightTickMarkTemplate is null.");

                tickMarkLine = BottomRightTickMarkTemplate.LoadContent() as System.Windows.FrameworkElement;
            }
            // The display text string becomes the DataContext so the template can bind to it; with
            // ShowAnnotations off no text is assigned.
            if (this.ShowAnnotations)
            {
                tickMarkLine.DataContext = e.DisplayText;
                tickMarkLine.UpdateLayout();
            }
            if (isTopLeftCanvas(tickmarkPosition))
                (topCanvas.HostControl as Canvas).Children.Add(tickMarkLine);
            else
                (bottomCanvas.HostControl as Canvas).Children.Add(tickMarkLine);

            // Measuring with unbounded space yields the element's natural DesiredSize, which the
            // centering below depends on.
            tickMarkLine.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            if (AxisOrientation == Orientation.Horizontal)
            {
                // Centres the element on the tick position and rounds to whole pixels, e.g.
                // position 100 with desired width 10 gives left 95.
                Canvas.SetLeft(tickMarkLine, Math.Round(position - tickMarkLine.DesiredSize.Width / 2));

                // A negative top margin equal to the element's height lifts top ticks above the
                // canvas edge, e.g. height 8 and top margin 0 becomes −8, so they grow away from
                // the axis line.
                if (isTopLeftCanvas(tickmarkPosition))
                    tickMarkLine.Margin = new Thickness(tickMarkLine.Margin.Left, -tickMarkLine.DesiredSize.Height + tickMarkLine.Margin.Top, tickMarkLine.Margin.Right, tickMarkLine.Margin.Bottom);
            }
            else
            {
                // Vertical counterpart: centred by height, and left-side ticks are pushed left by
                // their own width through the left margin.
                Canvas.SetTop(tickMarkLine, Math.Round(position - tickMarkLine.DesiredSize.Height / 2));
                if (isTopLeftCanvas(tickmarkPosition))
                    tickMarkLine.Margin = new Thickness(-tickMarkLine.DesiredSize.Width + tickMarkLine.Margin.Left, tickMarkLine.Margin.Top, tickMarkLine.Margin.Right, tickMarkLine.Margin.Bottom);
            }
            return true;
        }
        /// <summary>
        /// Exact comparisons, so None matches neither side.
        /// </summary>
        private bool isTopLeftCanvas(SliderAxisTickMarkPositions tickMarkPosition)
        {
            return tickMarkPosition == SliderAxisTickMarkPositions.TopLeft ||
                tickMarkPosition == SliderAxisTickMarkPositions.BothSides;
        }
        private bool isBottomRightCanvas(SliderAxisTickMarkPositions tickMarkPosition)
        {
            return tickMarkPosition == SliderAxisTickMarkPositions.BottomRight ||
                tickMarkPosition == SliderAxisTickMarkPositions.BothSides;
        }

        #endregion // function

        #region DependencyProperty functions

        #region ShowAnnotationsProperty

        public bool ShowAnnotations
        {
            get { return (bool)GetValue(ShowAnnotationsProperty); }
            set { SetValue(ShowAnnotationsProperty, value); }
        }

        private static void OnShowAnnotationsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BaseAxis htmSlider = d as BaseAxis;
            if (htmSlider != null)
                htmSlider.OnShowAnnotationsChanged();
        }

        /// <summary>
        /// Annotation visibility is applied while drawing, so a change needs a full redraw.
        /// </summary>
        private void OnShowAnnotationsChanged()
        {
            drawTickMarks();
        }

        #endregion // ShowAnnotationsProperty

        #region ShowEndTickMarksProperty

        public bool ShowEndTickMarks
        {
            get { return (bool)GetValue(ShowEndTickMarksProperty); }
            set { SetValue(ShowEndTickMarksProperty, value); }
        }

        private static void OnShowEndTickMarksPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PixelMapAxis htmSlider = d as PixelMapAxis;
            if (htmSlider != null)
                htmSlider.OnShowEndTickMarksChanged();
        }

        private void OnShowEndTickMarksChanged()
        {
            drawTickMarks();
        }

        #endregion // ShowEndTickMarksProperty

        #region TopLeftTickMarkTemplateProperty

        public DataTemplate TopLeftTickMarkTemplate
        {
            get { return (DataTemplate)GetValue(TopLeftTickMarkTemplateProperty); }
            set { SetValue(TopLeftTickMarkTemplateProperty, value); }
        }

        private static void OnTopLeftTickMarkTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PixelMapAxis htmSlider = d as PixelMapAxis;
            if (htmSlider != null)
                htmSlider.OnTopLeftTickMarkTemplateChanged();
        }

        private void OnTopLeftTickMarkTemplateChanged()
        {
            drawTickMarks();
        }

        #endregion // TopLeftTickMarkTemplateProperty

        #region BottomRightTickMarkTemplateProperty

        public DataTemplate BottomRightTickMarkTemplate
        {
            get { return (DataTemplate)GetValue(BottomRightTickMarkTemplateProperty); }
            set { SetValue(BottomRightTickMarkTemplateProperty, value); }
        }

        private static void OnBottomRightTickMarkTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BaseAxis htmSlider = d as BaseAxis;
            if (htmSlider != null)
                htmSlider.OnBottomRightTickMarkTemplateChanged();
        }

        private void OnBottomRightTickMarkTemplateChanged()
        {
            drawTickMarks();
        }

        #endregion // BottomRightTickMarkTemplateProperty

        #region IsDirectionReversedProperty

        public bool IsDirectionReversed
        {
            get { return (bool)GetValue(IsDirectionReversedProperty); }
            set { SetValue(IsDirectionReversedProperty, value); }
        }

        private static void OnIsDirectionReversedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PixelMapAxis htmSlider = d as PixelMapAxis;
            if (htmSlider != null)
                htmSlider.OnIsDirectionReversedChanged();
        }

        private void OnIsDirectionReversedChanged()
        {
            // Reversing direction changes the value-to-pixel mapping, so the axis is redrawn and
            // listeners are told to re-query positions.
            drawAxis();
            fireAxisChangedEvent();
        }

        #endregion // IsDirectionReversedProperty

        #region TickMarkPositionProperty

        /// <summary>
        /// Dependency property of tick mark position
        /// </summary>
        public SliderAxisTickMarkPositions TickMarkPosition
        {
            get { return (SliderAxisTickMarkPositions)GetValue(TickMarkPositionProperty); }
            set { SetValue(TickMarkPositionProperty, value); }
        }

        private static void OnTickMarkPositionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PixelMapAxis htmSlider = d as PixelMapAxis;
            if (htmSlider != null)
                htmSlider.OnTickMarkPositionChanged();
        }

        private void OnTickMarkPositionChanged()
        {
            drawTickMarks();
        }

        #endregion // TickMarkPositionProperty

        #endregion // DependencyProperty functions

        #region ISliderAxis

        /// <summary>
        /// A plain field rather than a dependency property; every set, even to the same value,
        /// re-applies the template once it is loaded.
        /// </summary>
        private Orientation __orientation;
        public Orientation AxisOrientation
        {
            get { return __orientation; }
            set
            {
                __orientation = value;
                OnAxisOrientationChanged();
            }
        }
        /// <summary>
        /// Subclasses supply the value and pixel mapping that tick drawing and slider thumbs rely
        /// on.
        /// </summary>
        public abstract object GetAxisValue(double pixel);

        public abstract double GetPositionForAxisValue(object o, SliderAxisValueRangeEdges edge);

        public abstract object GetAxisValue(object fromObj, SliderTickMarkTraversalDirection direction, SliderTickMarkKind step);

        public abstract object GetAxisMinimum();

        public abstract object GetAxisMaximum();

        #endregion // ISliderAxis

        #region Constructors and life cycle

        public BaseAxis()
        {
            this.DefaultStyleKey = typeof(BaseAxis);
        }

        #endregion

        #region Overriden functions

        private void OnAxisOrientationChanged()
        {
            // Once the template is applied, re-running OnApplyTemplate swaps in the other
            // orientation's parts and default tick templates.
            if (MainGrid != null)
                this.OnApplyTemplate();
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            this.ContentChanged();
        }

        /// <summary>
        /// Does nothing before the axis line part exists. Content hides the line through opacity
        /// and sets TickMarkPosition to None so no ticks are drawn; without content the line is
        /// shown and the tick marks are redrawn.
        /// </summary>
        internal void ContentChanged()
        {
            if (AxisLine == null)
            {
                return;
            }
            if (this.Content != null)
            {
                AxisLine.HostControl.Opacity = 0;
                this.TickMarkPosition = SliderAxisTickMarkPositions.None;
            }
            else
            {
                AxisLine.HostControl.Opacity = 1;
                this.drawTickMarks();
            }
        }

        /// <summary>
        /// Set by the first axis line SizeChanged and not reset by this class; it gates
        /// drawTickMarks and AxisChanged.
        /// </summary>
        internal bool _loadingComplete = false;
        internal virtual void myBorder_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            _loadingComplete = true;
            // Sizing the canvases along the axis to the axis line's actual length keeps tick
            // positions in canvas coordinates aligned with the line.
            topCanvas.Size = AxisLine.ActualSize;
            bottomCanvas.Size = AxisLine.ActualSize;
            drawAxis();
            fireAxisChangedEvent();
        }

        #endregion // Overriden functions

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Looks up the parts Layout, AxisLine, TopLeft_TickMarks and BottomRight_TickMarks with an
        /// H_ or V_ prefix chosen by AxisOrientation.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            String orientationPrefix = "H_";
            if (AxisOrientation == Orientation.Vertical)
            {
                orientationPrefix = "V_";
            }

            elMainGrid = (Grid)GetTemplateChild(orientationPrefix + "Layout");
            if (elMainGrid != null)
            {
                AxisOrientExpress oldGrid = this.MainGrid;
                // The opposite prefix, because after an orientation change the previous MainGrid
                // holds the other orientation's resources.
                String oldPrefix = AxisOrientation == Orientation.Vertical ? "H_" : "V_";
                this.MainGrid = new AxisOrientExpress(this, this.elMainGrid);
                // Template-resource defaults are applied only when the caller has set no template
                // or the template is the previous orientation's default, so explicit values survive
                // re-templating and orientation changes.
                if (this.TopLeftTickMarkTemplate == null || (oldGrid != null && object.ReferenceEquals(this.TopLeftTickMarkTemplate, oldGrid.HostControl.Resources[oldPrefix + "TopLeftTickMarkTemplate"])))
                    this.TopLeftTickMarkTemplate = (DataTemplate)MainGrid.HostControl.Resources[orientationPrefix + "TopLeftTickMarkTemplate"];
                if (this.BottomRightTickMarkTemplate == null || (oldGrid != null && object.ReferenceEquals(this.BottomRightTickMarkTemplate, oldGrid.HostControl.Resources[oldPrefix + "BottomRightTickMarkTemplate"])))
                    this.BottomRightTickMarkTemplate = (DataTemplate)MainGrid.HostControl.Resources[orientationPrefix + "BottomRightTickMarkTemplate"];

                // Collapses the other orientation's layout so only the current one is visible.
                Grid hidingGrid = (Grid)GetTemplateChild((AxisOrientation == Orientation.Vertical ? "H_" : "V_") + "Layout");

                if (hidingGrid != null)
                    hidingGrid.Visibility = Visibility.Collapsed;

                this.elMainGrid.Visibility = Visibility.Visible;
            }

            elAxisLine = (Border)GetTemplateChild(orientationPrefix + "AxisLine");

            if (elAxisLine != null)
            {
                AxisLine = new AxisOrientExpress(this, elAxisLine);
                // Removing before adding avoids a duplicate handler when the template is applied
                // more than once.
                elAxisLine.SizeChanged -= new SizeChangedEventHandler(this.myBorder_SizeChanged);
                elAxisLine.SizeChanged += new SizeChangedEventHandler(this.myBorder_SizeChanged);
            }

            // If a tick canvas part is missing, the field keeps its previous wrapper;
            // drawPartialTickMark throws only when the wrapper is null.
            elTopCanvas = (Canvas)GetTemplateChild(orientationPrefix + "TopLeft_TickMarks");
            if (elTopCanvas != null)
            {
                topCanvas = new AxisOrientExpress(this, elTopCanvas);
            }

            elBottomCanvas = (Canvas)GetTemplateChild(orientationPrefix + "BottomRight_TickMarks");
            if (elBottomCanvas != null)
            {
                bottomCanvas = new AxisOrientExpress(this, elBottomCanvas);
            }
        }

    }
}
