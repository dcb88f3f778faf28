using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using Daltemex.Presentation.Zones;
using Daltemex.Presentation.Zones.Resources;

namespace Daltemex.Presentation.Design
{
	/// <summary>
	/// Provides the surface for the visual aspects of a Panel implementation for a document designer.
	/// </summary>
	public class DesignArea : Panel, IScrollInfo
	{
		/// <summary>
		/// Dependency property that specifies the brush, represented as a <see cref="System.Windows.Media.Brush"/>, to use for the grid lines drawn in the designer.
		/// </summary>
		public static readonly DependencyProperty GridColorProperty;
		/// <summary>
		/// Dependency property that specifies a flag, represented as a <see cref="Boolean"/>, indicating whether controls contained in the <see cref="DesignArea.Content"/> element
		/// snap to the grid lines when moved on the surface of the designer subject to <see cref="DesignArea.GridLineSnapEnabledProperty"/>..
		/// </summary>
		public static readonly DependencyProperty GridLineSnapEnabledProperty;
		/// <summary>
		/// Dependency property that specifies the offset from which the grid lines are drawn in the designer, represented as a <see cref="System.Windows.Vector"/>.
		/// </summary>
		public static readonly DependencyProperty GridOffsetProperty;
		/// <summary>
		/// Dependency property that specifies a flag, represented as a <see cref="Boolean"/>, indicating whether the minor grid lines are displayed.
		/// </summary>
		public static readonly DependencyProperty GridShowMinorsProperty;
		/// <summary>
		/// Dependency property that specifies the number of ticks, represented as a <see cref="System.Int32"/>, to lay out per grid line in the designer.
		/// </summary>
		public static readonly DependencyProperty GridTicksProperty;
		/// <summary>
		/// Dependency property that specifies a flag, represented as a <see cref="Boolean"/>, indicating whether grid lines are visible in the designer.
		/// </summary>
		public static readonly DependencyProperty GridVisibleProperty;
		/// <summary>
		/// Dependency property that specifies the brush, represented as a <see cref="System.Windows.Media.Brush"/>, to use for the grid lines (guides) drawn in the designer.
		/// </summary>
		public static readonly DependencyProperty GuidesColorProperty;
		/// <summary>
		/// Dependency property that specifies the locked state, represented as a <see cref="Boolean"/>, indicating whether the Guides are locked or movable. 
		/// </summary>
		public static readonly DependencyProperty GuidesLockedProperty;
		/// <summary>
		/// Dependency property that specifies a flag, represented as a <see cref="Boolean"/>, indicating whether grid lines (guides) are visible in the designer.
		/// </summary>
		public static readonly DependencyProperty GuidesVisibleProperty;
		/// <summary>
		/// Dependency property that specifies a flag, represented as a <see cref="Boolean"/>, indicating whether rulers are visible in the designer.
		/// </summary>
		public static readonly DependencyProperty RulersVisibleProperty;
		/// <summary>
		/// Dependency property that specifies a multiplier, represented as a <see cref="Double"/>, to use with <see cref="System.Windows.Media.ScaleTransform"/> object to scale <see cref="DesignArea.Content"/> element in the designer.
		/// </summary>
		public static readonly DependencyProperty ZoomProperty;

		/// <summary>
		/// Event raised when the size of the contained document <see cref="DesignArea.Content"/> changes.
		/// </summary>
		public event EventHandler DesignSizeChanged;

		/// <summary>
		/// The <c>"TransparentTileBrush"</c> resource URI.
		/// </summary>
		private const string BrushesResourceLocation = @"/Daltemex.Controls;component/Themes/Brushes.generic.xaml";
		/// <summary>
		/// The amount of margin to draw around the <see cref="DesignArea.Content"/> element.
		/// </summary>
		private const double DropShadowSize = 6.0;

		/// <summary>
		/// The size of a scroll by a line.
		/// </summary>
		private const double LineJump = 10.0;
		/// <summary>
		/// The size of a scroll by a mouse wheel tick.
		/// </summary>
		private const double MouseJump = 50.0;
		/// <summary>
		/// The amount of padding to add around the <see cref="DesignArea.Content"/> element.
		/// </summary>
		private const double PaddingPercent = 0.5;
		/// <summary>
		/// The size of a scroll by a page.
		/// </summary>
		private const double PageJump = 100.0;

		/// <summary>
		/// The default background brush for the designer.
		/// </summary>
		private static readonly RadialGradientBrush DesignAreaBackground;
		/// <summary>
		/// The default background brush for the designer's drop shadow.
		/// </summary>
		private static readonly Brush DropShadowBrush;

		/// <summary>
		/// The visual that displays a background color for the <see cref="DesignArea.Content"/> element.
		/// </summary>
		private readonly Rectangle _BackgroundGradientRect = new Rectangle();
		/// <summary>
		/// The source of the <see cref="DesignArea.AdornerLayer"/> property.
		/// </summary>
		private readonly Canvas _AdornerLayer;
		/// <summary>
		/// The scale transform that is applied to all adorner layer drawings.
		/// </summary>
		private readonly TransformGroup _ContentTransform;
		/// <summary>
		/// The visual that displays a drop shadow around the <see cref="DesignArea.Content"/> element.
		/// </summary>
		private readonly Rectangle _DropShadowGradientRect = new Rectangle();
		/// <summary>
		/// The scale transform that is applied to the <see cref="DesignArea.Content"/> element.
		/// </summary>
		private readonly ScaleTransform _ScaleTransform;
		/// <summary>
		/// The translate transform that is applied to the <see cref="DesignArea.Content"/> element.
		/// </summary>
		private readonly TranslateTransform _TranslateTransform;

		/// <summary>
		/// The private instance of the <see cref="DesignArea.Content"/> property.
		/// </summary>
		private BaseZone _Content;
		/// <summary>
		/// The private instance of the <see cref="DesignArea.CanHorizontallyScroll"/> property.
		/// </summary>
		private bool _CanHorizontallyScroll = true;
		/// <summary>
		/// The private instance of the <see cref="DesignArea.CanVerticallyScroll"/> property.
		/// </summary>
		private bool _CanVerticallyScroll = true;
		/// <summary>
		/// The private instance of the <see cref="DesignArea.GridColor"/> property.
		/// </summary>
		private Brush _GridColor = Brushes.LightGray;
		/// <summary>
		/// The private instance of the <see cref="DesignArea.GridLineSnapEnabled"/> property.
		/// </summary>
		private bool _GridLineSnapEnabled = false;
		/// <summary>
		/// The private instance of the <see cref="DesignArea.GridShowMinors"/> property.
		/// </summary>
		private bool _GridMinorVisible = false;
		/// <summary>
		/// The private instance of the <see cref="DesignArea.GridOffset"/> property.
		/// </summary>
		private Vector _GridOffset = new Vector();
		/// <summary>
		/// The private instance of the <see cref="DesignArea.GridTicks"/> property.
		/// </summary>
		private int _GridTicks = 100;
		/// <summary>
		/// The private instance of the <see cref="DesignArea.GridVisible"/> property.
		/// </summary>
		private bool _GridVisible = false;
		/// <summary>
		/// The private instance of the <see cref="DesignArea.GuidesVisible"/> property.
		/// </summary>
		private bool _GuidesEnabled = false;
		/// <summary>
		/// The private instance of the <see cref="DesignArea.GuidesColor"/> property.
		/// </summary>
		private Brush _GuidesColor = Brushes.Yellow;
		/// <summary>
		/// The private instance of the <see cref="DesignArea.GuidesLocked"/> property.
		/// </summary>
		private bool _GuidesLocked = false;
		/// <summary>
		/// The private instance of the <see cref="DesignArea.RulersVisible"/> property.
		/// </summary>
		private bool _RulersVisible = false;
		/// <summary>
		/// The private instance of the <see cref="DesignArea.ScrollOwner"/> property.
		/// </summary>
		private ScrollViewer _ScrollOwner;
		/// <summary>
		/// The relative scroll position behind the <see cref="DesignArea.HorizontalOffset"/> and <see cref="DesignArea.VerticalOffset"/> properties.
		/// </summary>
		private Point _ScrollOffset = new Point(0.5, 0.5);
		/// <summary>
		/// The private instance of the <see cref="DesignArea.Zoom"/> property.
		/// </summary>
		private double _Zoom = 1.0;
		/// <summary>
		/// The private instance of the <see cref="DesignArea.ViewportWidth"/> and <see cref="DesignArea.ViewportHeight"/> properties.
		/// </summary>
		private Size _ViewportSize;

		/// <summary>
		/// Registers the dependency properties and creates the shared brushes of the <see cref="DesignArea"/> class.
		/// </summary>
		static DesignArea()
		{
			GridColorProperty = DependencyProperty.Register("GridColor", typeof(Brush), typeof(DesignArea), new UIPropertyMetadata(Brushes.LightGray, new PropertyChangedCallback(GridColorPropertyChanged)));
			GridLineSnapEnabledProperty = DependencyProperty.Register("GridLineSnapEnabled", typeof(bool), typeof(DesignArea), new UIPropertyMetadata(false, new PropertyChangedCallback(GridLineSnapEnabledPropertyChanged)));
			GridOffsetProperty = DependencyProperty.Register("GridOffset", typeof(Vector), typeof(DesignArea), new UIPropertyMetadata(new Vector(), new PropertyChangedCallback(GridOffsetPropertyChanged)));
			GridShowMinorsProperty = DependencyProperty.Register("GridShowMinors", typeof(bool), typeof(DesignArea), new UIPropertyMetadata(false, new PropertyChangedCallback(GridShowMinorsPropertyChanged)));
			GridTicksProperty = DependencyProperty.Register("GridTicks", typeof(int), typeof(DesignArea), new UIPropertyMetadata(100, new PropertyChangedCallback(GridTicksPropertyChanged)));
			GridVisibleProperty = DependencyProperty.Register("GridVisible", typeof(bool), typeof(DesignArea), new UIPropertyMetadata(false, new PropertyChangedCallback(GridVisiblePropertyChanged)));
			GuidesColorProperty = DependencyProperty.Register("GuidesColor", typeof(Brush), typeof(DesignArea), new UIPropertyMetadata(Brushes.Yellow, new PropertyChangedCallback(GuidesColorPropertyChanged)));
			GuidesLockedProperty = DependencyProperty.Register("GuidesLocked", typeof(bool), typeof(DesignArea), new UIPropertyMetadata(false, new PropertyChangedCallback(GuidesLockedPropertyChanged)));
			GuidesVisibleProperty = DependencyProperty.Register("GuidesVisible", typeof(bool), typeof(DesignArea), new UIPropertyMetadata(false, new PropertyChangedCallback(GuidesVisiblePropertyChanged)));
			RulersVisibleProperty = DependencyProperty.Register("RulersVisible", typeof(bool), typeof(DesignArea), new UIPropertyMetadata(false, new PropertyChangedCallback(RulersVisiblePropertyChanged)));
			ZoomProperty = DependencyProperty.Register("Zoom", typeof(double), typeof(DesignArea), new UIPropertyMetadata(1.0, new PropertyChangedCallback(ZoomPropertyChanged)));

			// The gradient is centred on the top-left corner of whatever it fills.
			DesignAreaBackground = new RadialGradientBrush(Color.FromRgb(179, 205, 237), Color.FromRgb(86, 125, 180));
			DesignAreaBackground.Center = new Point();
			DesignAreaBackground.GradientOrigin = new Point();
			DesignAreaBackground.MappingMode = BrushMappingMode.RelativeToBoundingBox;
			// Frozen brushes are immutable, so one static instance can be shared by every
			// DesignArea.
			DesignAreaBackground.Freeze();

			GradientStopCollection dropShadowStops = new GradientStopCollection();
			dropShadowStops.Add(new GradientStop(Color.FromArgb(16, 0, 0, 0), 0.0));
			dropShadowStops.Add(new GradientStop(Color.FromArgb(16, 142, 145, 151), 0.569336));
			dropShadowStops.Add(new GradientStop(Color.FromArgb(16, 0, 0, 0), 0.729492));
			dropShadowStops.Add(new GradientStop(Color.FromArgb(16, 101, 104, 110), 0.879883));
			dropShadowStops.Add(new GradientStop(Color.FromArgb(16, 0, 0, 0), 1.0));
			// The stops run horizontally from left to right across the stroke. Each stop has an
			// alpha of 16, which keeps the shadow faint.
			DropShadowBrush = new LinearGradientBrush(dropShadowStops, new Point(-1.3214e-08, 0.5), new Point(1.0, 0.5));
			DropShadowBrush.Freeze();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DesignArea"/> class.
		/// </summary>
		public DesignArea()
		{
			_BackgroundGradientRect.Fill = DesignAreaBackground;

			// The background is added first so that it draws beneath every later child.
			InternalChildren.Add(_BackgroundGradientRect);

			ResourceDictionary brushes = Application.LoadComponent(new Uri(BrushesResourceLocation, UriKind.Relative)) as ResourceDictionary;

			_DropShadowGradientRect.Opacity = 1.0;
			// The resource lookup result is used only if it is a ResourceDictionary. If it is not,
			// the shadow rectangle has no fill and only its stroke shows.
			if (brushes != null)
				_DropShadowGradientRect.Fill = brushes["TransparentTileBrush"] as Brush;
			_DropShadowGradientRect.Stretch = Stretch.Fill;
			// The stroke is twice the shadow size because a stroke is centred on the edge, so half
			// of it lands outside.
			_DropShadowGradientRect.StrokeThickness = DropShadowSize * 2.0;
			_DropShadowGradientRect.StrokeLineJoin = PenLineJoin.Round;
			_DropShadowGradientRect.Stroke = DropShadowBrush;
			InternalChildren.Add(_DropShadowGradientRect);

			// Both transforms are created before the group so that the shadow rectangle and the
			// page share the same translate instance.
			_ScaleTransform = new ScaleTransform(1.0, 1.0);
			_TranslateTransform = new TranslateTransform();
			_DropShadowGradientRect.RenderTransform = _TranslateTransform;

			// Scale comes before translate in the group, so translate values are in zoomed screen
			// pixels. This is why every offset is scaled by Zoom before it is applied.
			_ContentTransform = new TransformGroup();
			_ContentTransform.Children.Add(_ScaleTransform);
			_ContentTransform.Children.Add(_TranslateTransform);

			_AdornerLayer = new Canvas();
			// The adorner layer uses the same transform group as the page, so overlays follow it
			// exactly through zoom and scroll.
			_AdornerLayer.RenderTransform = _ContentTransform;
			InternalChildren.Add(_AdornerLayer);
			// A Z-index of 3 keeps the adorners above the background, the shadow and the page,
			// whatever order the children were added in.
			Panel.SetZIndex(_AdornerLayer, 3);
		}

		/// <summary>
		/// Gets the <see cref="Canvas"/> that is the adorner layer of the designer.
		/// </summary>
		/// <remarks>
		/// <para>The adorner layer is transformed at the same time that the contained document <see cref="DesignArea.Content"/> is transformed, allowing items to get drawn on top of the design layer.</para>
		/// </remarks>
		public Canvas AdornerLayer
		{
			get { return _AdornerLayer; }
		}
		/// <summary>
		/// Gets or sets a value that indicates whether content can be scrolled on the X axis.
		/// </summary>
		/// <value><c>true</c> to enable scrolling on the X axis; <c>false</c> to disable scrolling on the X axis. The default is <c>true</c>.</value>
		public bool CanHorizontallyScroll
		{
			get { return _CanHorizontallyScroll; }
			set { _CanHorizontallyScroll = value; }
		}
		/// <summary>
		/// Gets or sets a value that indicates whether content can be scrolled on the Y axis.
		/// </summary>
		/// <value><c>true</c> to enable scrolling on the Y axis; <c>false</c> to disable scrolling on the Y axis. The default is <c>true</c>.</value>
		public bool CanVerticallyScroll
		{
			get { return _CanVerticallyScroll; }
			set { _CanVerticallyScroll = value; }
		}
		/// <summary>
		/// Gets or sets the <see cref="BaseZone"/> to display on the design surface.
		/// </summary>
		public BaseZone Content
		{
			get { return _Content; }
			set
			{
				// Reassigning the same zone is a no-op, so the content is not removed and
				// re-added.
				if (_Content != value)
				{
					if (_Content != null)
					{
						InternalChildren.Remove(_Content);
						// The outgoing zone's transform is cleared so that it no longer moves with
						// this designer's zoom and scroll.
						_Content.RenderTransform = null;
					}
					_Content = value;
					if (_Content != null)
					{
						// The incoming zone takes the shared transform group, so the current zoom
						// and offsets apply immediately.
						_Content.RenderTransform = _ContentTransform;
						InternalChildren.Add(_Content);
					}
				}
			}
		}
		/// <summary>
		/// Gets the content height after layout has taken place.
		/// </summary>
		public double ExtentHeight
		{
			// The extent adds 50% padding to the page and then scales by the zoom. A 600-high page
			// at zoom 2 gives 600 * 1.5 * 2 = 1800. This uses the explicit Height, not the
			// measured size, so an unset Height (NaN) carries NaN through every scroll
			// calculation. It needs a non-null Content.
			get { return (_Content.Height * (1.0 + PaddingPercent) * Zoom); }
		}
		/// <summary>
		/// Gets the content width after layout has taken place.
		/// </summary>
		public double ExtentWidth
		{
			// A page 800 wide at zoom 1 gives an extent of 800 * 1.5 = 1200, which leaves a
			// quarter of the padding (200) on each side of the page.
			get { return (_Content.Width * (1.0 + PaddingPercent) * Zoom); }
		}
        /// <summary>
        /// Gets or sets the brush, represented as a <see cref="Brush"/>, to use for the grid lines drawn in the designer.
        /// </summary>
        public Brush GridColor
        {
            get { return ((Brush)(base.GetValue(DesignArea.GridColorProperty))); }
			set { base.SetValue(DesignArea.GridColorProperty, value); }
        }
		/// <summary>
		/// Gets or sets a flag, represented as a <see cref="Boolean"/>, indicating whether controls contained in the <see cref="DesignArea.Content"/> element snap to the grid lines when moved on the surface of the designer subject to <see cref="DesignArea.GridLineSnapEnabledProperty"/>.
		/// </summary>
		public bool GridLineSnapEnabled
		{
			get { return (bool)GetValue(GridLineSnapEnabledProperty); }
			set { SetValue(GridLineSnapEnabledProperty, value); }
		}
        /// <summary>
        /// Gets or sets the offset from which the grid lines are drawn in the designer, represented as a <see cref="System.Windows.Vector"/>.
        /// </summary>
        public Vector GridOffset
        {
            get { return ((Vector)(base.GetValue(DesignArea.GridOffsetProperty))); }
			set { base.SetValue(DesignArea.GridOffsetProperty, value); }
        }
		/// <summary>
		/// Gets or sets a flag, represented as a <see cref="Boolean"/>, indicating whether the minor grid lines are displayed.
		/// </summary>
		public bool GridShowMinors
		{
			get { return (bool)GetValue(GridShowMinorsProperty); }
			set { SetValue(GridShowMinorsProperty, value); }
		}
		/// <summary>
		/// Gets or sets the number of ticks, represented as a <see cref="System.Int32"/>, to lay out per grid line in the designer.
		/// </summary>
		public int GridTicks
		{
			get { return (int)GetValue(GridTicksProperty); }
			set { SetValue(GridTicksProperty, value); }
		}
        /// <summary>
        /// Gets or sets a flag, represented as a <see cref="Boolean"/>, indicating whether grid lines are visible in the designer.
        /// </summary>
        public bool GridVisible
        {
			get { return ((bool)(GetValue(DesignArea.GridVisibleProperty))); }
			set { SetValue(DesignArea.GridVisibleProperty, value); }
        }
		/// <summary>
		/// Gets or sets the brush, represented as a <see cref="System.Windows.Media.Brush"/>, to use for the grid lines (guides) drawn in the designer.
		/// </summary>
		public Brush GuidesColor
		{
			get { return ((Brush)(base.GetValue(DesignArea.GuidesColorProperty))); }
			set { base.SetValue(DesignArea.GuidesColorProperty, value); }
		}
		/// <summary>
		/// Gets or sets the locked state, represented as a <see cref="Boolean"/>, indicating whether the Guides are locked or movable. 
		/// </summary>
		public bool GuidesLocked
		{
			get { return (bool)GetValue(GuidesLockedProperty); }
			set { SetValue(GuidesLockedProperty, value); }
		}
		/// <summary>
		/// Gets or sets a flag, represented as a <see cref="Boolean"/>, indicating whether grid lines (guides) are visible in the designer.
		/// </summary>
		public bool GuidesVisible
		{
			get { return (bool)GetValue(GuidesVisibleProperty); }
			set { SetValue(GuidesVisibleProperty, value); }
		}
		/// <summary>
		/// Gets the horizontal scroll offset.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double HorizontalOffset
		{
			// The pixel offset is derived from the stored fraction, so it keeps the same relative
			// position when zoom or viewport size changes. For example, with an extent of 1200, a
			// viewport of 800 and a fraction of 0.5, the offset is 200.
			get { return (_ScrollOffset.X * (ExtentWidth - ViewportWidth)); }
		}
		/// <summary>
		/// Gets the <see cref="ZoneLayoutPanel"/> for the contained document.
		/// </summary>
		public ZoneLayoutPanel RootZonePanel
		{
			get
			{
				// The panel exists only when the content is a ContainerZone. In every other case,
				// including null content, this returns null and grid and guide changes are only
				// stored.
				ContainerZone containerZone = _Content as ContainerZone;
				return containerZone != null ? containerZone.ZoneLayout : null;
			}
		}
		/// <summary>
		/// Gets or sets a flag, represented as a <see cref="Boolean"/>, indicating whether rulers are visible in the designer.
		/// </summary>
		public bool RulersVisible
		{
			get { return (bool)GetValue(RulersVisibleProperty); }
			set { SetValue(RulersVisibleProperty, value); }
		}
		/// <summary>
		/// Gets or sets the <see cref="ScrollViewer"/> element that is associated.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ScrollViewer ScrollOwner
		{
			get { return _ScrollOwner; }
			set { _ScrollOwner = value; }
		}
		/// <summary>
		/// Gets the vertical scroll offset.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double VerticalOffset
		{
			// This is derived from the stored fraction in the same way as HorizontalOffset. It is
			// only meaningful while the extent exceeds the viewport height.
			get { return (_ScrollOffset.Y * (ExtentHeight - ViewportHeight)); }
		}
		/// <summary>
		/// Gets the size of the viewport for this content.
		/// </summary>
		public double ViewportHeight
		{
			get { return _ViewportSize.Height; }
		}
		/// <summary>
		/// Gets the size of the viewport for this content.
		/// </summary>
		public double ViewportWidth
		{
			get { return _ViewportSize.Width; }
		}
		/// <summary>
		/// Gets or sets a multiplier, represented as a <see cref="Double"/>, to use with <see cref="System.Windows.Media.ScaleTransform"/> object to scale the 
		/// <see cref="DesignArea.Content"/> element in the designer.
		/// </summary>
		public double Zoom
		{
			get { return (double)(base.GetValue(DesignArea.ZoomProperty)); }
			set { base.SetValue(DesignArea.ZoomProperty, value); }
		}

		/// <summary>
		/// Scrolls down within content by one line.
		/// </summary>
		public void LineDown()
		{
			// Line, wheel and page steps are fixed amounts of extent pixels. They are not divided
			// by zoom, so the same step covers less of the page at higher zoom.
			SetVerticalOffset(VerticalOffset + LineJump);
		}
		/// <summary>
		/// Scrolls left within content by one line.
		/// </summary>
		public void LineLeft()
		{
			SetHorizontalOffset(HorizontalOffset - LineJump);
		}
		/// <summary>
		/// Scrolls right within content by one line.
		/// </summary>
		public void LineRight()
		{
			SetHorizontalOffset(HorizontalOffset + LineJump);
		}
		/// <summary>
		/// Scrolls up within content by one line.
		/// </summary>
		public void LineUp()
		{
			SetVerticalOffset(VerticalOffset - LineJump);
		}
		/// <summary>
		/// Forces content to scroll until the coordinate space of a <see cref="Visual"/> is visible.
		/// </summary>
		/// <param name="visual"><see cref="Visual"/> that is to become visible.</param>
		/// <param name="rectangle"><see cref="Rect"/> that is to become visible.</param>
		/// <returns>A <see cref="Rect"/> that is visible.</returns>
		public Rect MakeVisible(Visual visual, Rect rectangle)
		{
			return new Rect();
		}
		/// <summary>
		/// Scrolls down within content after a mouse wheel rotation.
		/// </summary>
		public void MouseWheelDown()
		{
			SetVerticalOffset(VerticalOffset + MouseJump);
		}
		/// <summary>
		/// Scrolls left within content after a mouse wheel rotation.
		/// </summary>
		public void MouseWheelLeft()
		{
			SetHorizontalOffset(HorizontalOffset - MouseJump);
		}
		/// <summary>
		/// Scrolls right within content after a mouse wheel rotation.
		/// </summary>
		public void MouseWheelRight()
		{
			SetHorizontalOffset(HorizontalOffset + MouseJump);
		}
		/// <summary>
		/// Scrolls up within content after a mouse wheel rotation.
		/// </summary>
		public void MouseWheelUp()
		{
			SetVerticalOffset(VerticalOffset - MouseJump);
		}
		/// <summary>
		/// Scrolls down within content by one page.
		/// </summary>
		public void PageDown()
		{
			SetVerticalOffset(VerticalOffset + PageJump);
		}
		/// <summary>
		/// Scrolls left within content by one page.
		/// </summary>
		public void PageLeft()
		{
			SetHorizontalOffset(HorizontalOffset - PageJump);
		}
		/// <summary>
		/// Scrolls right within content by one page.
		/// </summary>
		public void PageRight()
		{
			SetHorizontalOffset(HorizontalOffset + PageJump);
		}
		/// <summary>
		/// Scrolls up within content by one page.
		/// </summary>
		public void PageUp()
		{
			SetVerticalOffset(VerticalOffset - PageJump);
		}
		/// <summary>
		/// Sets the amount of horizontal offset.
		/// </summary>
		/// <param name="offset">The degree to which content is horizontally offset.</param>
		public void SetHorizontalOffset(double offset)
		{
            // When the whole extent fits, the content is pinned at offset 0 and the stored
            // fraction is left unchanged, so the earlier relative position comes back once the
            // view is zoomed in again.
            if (_ViewportSize.Width >= ExtentWidth)
                offset = 0;
			else
			{
				// A negative request is clamped to the start, and the fraction is reset with it.
				if (offset < 0.0)
					_ScrollOffset.X = offset = 0.0;
				else
				{
					// A request past the end is clamped so that the viewport's right edge meets
					// the extent's end. This makes the fraction exactly 1.
					if (offset + _ViewportSize.Width >= ExtentWidth)
						offset = ExtentWidth - _ViewportSize.Width;
					// The divisor is positive here because the first branch already handled
					// viewports at least as wide as the extent.
					_ScrollOffset.X = offset / (ExtentWidth - ViewportWidth);
				}
			}

			if (_ScrollOwner != null)
				_ScrollOwner.InvalidateScrollInfo();
			// The translate adds back half of the padding, scaled by zoom, so offset 0 shows the
			// padding band to the left of the page. For a page 800 wide at zoom 2, width is 200
			// and the translate at offset 0 is 400. This reads RenderSize, whereas the arrange
			// pass uses DesiredSize.
			double width = _Content.RenderSize.Width * PaddingPercent / 2.0;
			_TranslateTransform.X = (-offset) + (width * Zoom);
		}
		/// <summary>
		/// Sets the amount of vertical offset.
		/// </summary>
		/// <param name="offset">The degree to which content is vertically offset.</param>
		public void SetVerticalOffset(double offset)
		{
      // This mirrors SetHorizontalOffset. When the extent fits, the offset is pinned to 0 and the
      // stored fraction is kept.
      if (_ViewportSize.Height >= ExtentHeight)
        offset = 0;
			else
			{
				if (offset < 0.0)
				  offset = _ScrollOffset.Y = 0.0;
				else
				{
					// A request past the end is clamped so that the viewport's bottom edge meets
					// the extent's end.
					if (offset + _ViewportSize.Height >= ExtentHeight)
						offset = ExtentHeight - _ViewportSize.Height;
					_ScrollOffset.Y = offset / (ExtentHeight - _ViewportSize.Height);
				}
			}

			if (_ScrollOwner != null)
				_ScrollOwner.InvalidateScrollInfo();
			// Half of the vertical padding is added back, scaled by zoom, so offset 0 leaves the
			// top padding band visible above the page.
			double height = _Content.RenderSize.Height * PaddingPercent / 2.0;
			_TranslateTransform.Y = (-offset) + (height * Zoom);
		}
		/// <summary>
		/// Zooms in on the document area defined by the <see cref="Rect"/>.
		/// </summary>
		/// <param name="rectangle"><see cref="Rect"/> specifying the area to zoom in on.</param>
		public void ZoomRectangle(Rect rectangle)
		{
			// Each ratio says how many times the rectangle fits across the page. A zero width or
			// height gives an infinite ratio.
			double zoomWidth = _Content.Width / rectangle.Width;
			double zoomHeight = _Content.Height / rectangle.Height;
            
			// The smaller ratio keeps the whole rectangle in view, and it multiplies the current
			// zoom rather than replacing it. For example, a page of 800x600 with a rectangle of
			// 200x300 gives ratios of 4 and 2, so a zoom of 1 becomes 2.
			Zoom = Math.Min(zoomWidth, zoomHeight) * Zoom;
			// The rectangle's corner is shifted by the padding band and scaled by the new zoom to
			// give the scroll offset. Each setter then clamps it to the new extent.
			SetHorizontalOffset((rectangle.Left + _Content.RenderSize.Width * PaddingPercent / 2.0) * Zoom);
			SetVerticalOffset((rectangle.Top + _Content.RenderSize.Height * PaddingPercent / 2.0) * Zoom);
		}
		/// <summary>
		/// Arranges child elements of this panel during layout pass.
		/// </summary>
		/// <param name="finalSize">Defines the area that should be occupied by this item.</param>
		/// <returns>The actual size used by this panel.</returns>
		protected override Size ArrangeOverride(Size finalSize)
		{
			// The viewport size is captured here, and every scroll calculation reads it, so
			// offsets set before the first arrange see an empty viewport.
			_ViewportSize = finalSize;
			if (_Content == null)
			{
				_BackgroundGradientRect.Arrange(new Rect(finalSize));
				return finalSize;
			}
			// The page and the adorner canvas are both arranged at the origin at their natural
			// size. Their on-screen position and scale come only from the shared transform group.
			Rect rect = new Rect(0.0, 0.0, _Content.DesiredSize.Width, _Content.DesiredSize.Height);
			_AdornerLayer.Arrange(rect);
			_Content.Arrange(rect);
			_BackgroundGradientRect.Arrange(new Rect(finalSize));
			// The shadow rectangle has only the translate transform, not the scale, so zoom is
			// applied to its size directly. It is inflated by DropShadowSize on each side. Its
			// centred stroke of twice that width straddles this edge, so the stroke's inner edge
			// falls on the page boundary. For a page 800 wide at zoom 1, the rectangle spans from
			// -6 with a width of 812.
			_DropShadowGradientRect.Arrange(new Rect(-DropShadowSize, -DropShadowSize, (rect.Width * _Zoom) + (DropShadowSize * 2), (rect.Height * _Zoom) + (DropShadowSize * 2)));
			// Any exception thrown while computing the position is ignored, so the translate keeps
			// its previous values for this pass.
			try
			{
				_TranslateTransform.X = CalculateLeft(_Content.DesiredSize);
				_TranslateTransform.Y = CalculateTop(_Content.DesiredSize);
			}
			catch { }
			// The owner is told to re-query extent and offsets because zoom and viewport changes
			// alter both.
			if (_ScrollOwner != null)
				_ScrollOwner.InvalidateScrollInfo();

			return finalSize;
		}
		/// <summary>
		/// Measures the size required for child elements and determines a size for this panel-derived object.
		/// </summary>
		/// <param name="availableSize">The available size that this object can give to child objects.</param>
		/// <returns>A determined size for this panel's child objects.</returns>
		protected override Size MeasureOverride(Size availableSize)
		{
			// Without content there is nothing to measure, and the design-size event is not
			// raised.
			if (_Content == null)
				return availableSize;

			// This comparison must run before Measure. It compares the previous measurement with
			// the size last arranged, so it reports a change that the following arrange pass will
			// apply.
			Boolean designSizeChanged = _Content.DesiredSize.Width != _Content.RenderSize.Width ||
																	_Content.DesiredSize.Height != _Content.RenderSize.Height;

			// Measuring with infinite space lets the page take its own natural size, because
			// scrolling and zoom handle any overflow.
			_Content.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
			// The adorner canvas is given exactly the page's size so that overlay coordinates
			// match page coordinates.
			_AdornerLayer.Measure(_Content.DesiredSize);

			if (designSizeChanged && DesignSizeChanged != null)
			{
				DesignSizeChanged(this, new EventArgs());
			}

			// The panel always claims the whole available space, and the viewport becomes whatever
			// it is arranged to.
			return availableSize;
		}
		/// <summary>
		/// Calculates the left viewport position.
		/// </summary>
		/// <param name="contentSize">The <see cref="Size"/> of the content.</param>
		/// <returns>The left viewport position.</returns>
		private double CalculateLeft(Size contentSize)
		{
			double offset = HorizontalOffset;
			// When the extent fits, or the offset is negative, the derived offset is used
			// unchanged. Only an offset past the end is pulled back.
			if (ViewportWidth < ExtentWidth && offset >= 0.0 && offset + ViewportWidth >= ExtentWidth)
				offset = ExtentWidth - ViewportWidth;
			double width = contentSize.Width * PaddingPercent / 2.0;
			return (-offset) + (width * Zoom);
		}
		/// <summary>
		/// Calculates the top viewport position.
		/// </summary>
		/// <param name="contentSize">The <see cref="Size"/> of the content.</param>
		/// <returns>The top viewport position.</returns>
		private double CalculateTop(Size contentSize)
		{
			double offset = VerticalOffset;
			// A vertical extent that fits, or a negative offset, pins the top to 0. Otherwise an
			// offset past the end is pulled back to the last position.
			if (ViewportHeight < ExtentHeight && offset >= 0.0)
			{
				if (offset + ViewportHeight >= ExtentHeight)
					offset = ExtentHeight - _ViewportSize.Height;
			}
			else
				offset = 0.0;
			double height = contentSize.Height * PaddingPercent / 2.0;
			return (-offset) + (height * Zoom);
		}
		/// <summary>
		/// If the grid color is changed, call to update the root zone to redraw the grid.
		/// </summary>
		/// <param name="d">The <see cref="DependencyObject"/>.</param>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/>.</param>
		private static void GridColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DesignArea designArea = d as DesignArea;

			// A null brush is ignored: the dependency property holds null while the mirrored field
			// keeps the previous brush. Comparing with the mirror avoids a redundant redraw.
			if (designArea != null && e.NewValue != null && !object.Equals(designArea._GridColor, e.NewValue))
			{
				designArea._GridColor = (Brush)e.NewValue;
				if (designArea.RootZonePanel != null)
				{
					// Ticks, minor visibility and colour are always sent to the panel together, so
					// each change re-sends all three from the mirrored fields.
					designArea.RootZonePanel.InitializeGridProperties(designArea._GridTicks, designArea._GridMinorVisible, designArea._GridColor);
					designArea.RootZonePanel.InvalidateVisual();
				}
			}
		}
		/// <summary>
		/// If the line snap property is changed, call to update the root zone to redraw the grid.
		/// </summary>
		/// <param name="d">The <see cref="DependencyObject"/>.</param>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/>.</param>
		private static void GridLineSnapEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DesignArea designArea = d as DesignArea;

			// Only the mirror and a redraw are updated here. The panel is not re-initialized for a
			// snap change.
			if (designArea != null && designArea._GridLineSnapEnabled != (bool)e.NewValue)
			{
				designArea._GridLineSnapEnabled = (bool)e.NewValue;
				if (designArea.RootZonePanel != null)
				{
					designArea.RootZonePanel.InvalidateVisual();
				}
			}
		}
		/// <summary>
		/// If the grid offset is changed, call to update the root zone to redraw the grid.
		/// </summary>
		/// <param name="d">The <see cref="DependencyObject"/>.</param>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/>.</param>
		private static void GridOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DesignArea designArea = d as DesignArea;

			// Unlike the other grid settings, an offset change invalidates this area rather than
			// the root panel.
			if( designArea != null && designArea._GridOffset != (Vector)e.NewValue)
			{
				designArea._GridOffset = (Vector)e.NewValue;
				designArea.InvalidateVisual();
			}
		}
		/// <summary>
		/// If the minor visibility is changed, call to update the root zone to redraw the grid.
		/// </summary>
		/// <param name="d">The <see cref="DependencyObject"/>.</param>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/>.</param>
		private static void GridShowMinorsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DesignArea designArea = d as DesignArea;

			if (designArea != null && designArea._GridMinorVisible != (bool)e.NewValue)
			{
        designArea._GridMinorVisible = (bool)e.NewValue;
				if (designArea.RootZonePanel != null)
				{
					designArea.RootZonePanel.InitializeGridProperties(designArea._GridTicks, designArea._GridMinorVisible, designArea._GridColor);
					designArea.RootZonePanel.InvalidateVisual();
				}
			}
		}
		/// <summary>
		/// If the grid ticks is changed, call to update the root zone to redraw the grid.
		/// </summary>
		/// <param name="d">The <see cref="DependencyObject"/>.</param>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/>.</param>
		private static void GridTicksPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DesignArea designArea = d as DesignArea;

			if (designArea != null && designArea._GridTicks != (int)e.NewValue)
			{
				designArea._GridTicks = (int)e.NewValue;

				if (designArea.RootZonePanel != null)
				{
					designArea.RootZonePanel.InitializeGridProperties(designArea._GridTicks, designArea._GridMinorVisible, designArea._GridColor);
					designArea.RootZonePanel.InvalidateVisual();
				}
			}
		}
		/// <summary>
		/// If the grid visibility is changed, call to update the root zone to redraw the grid.
		/// </summary>
		/// <param name="d">The <see cref="DependencyObject"/>.</param>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/>.</param>
		private static void GridVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DesignArea designArea = d as DesignArea;

			// While there is no root panel, the change is not mirrored into the field at all. A
			// later change to the same value then still counts as a change.
			if (designArea != null && designArea.RootZonePanel != null && designArea._GridVisible != (bool)e.NewValue)
			{
				designArea._GridVisible = (bool)e.NewValue;

				// The grid properties are sent before showing the lines, so the lines first draw
				// with the current ticks, minors and colour.
				if ((bool)e.NewValue)
				{
					designArea.RootZonePanel.InitializeGridProperties(designArea._GridTicks, designArea._GridMinorVisible, designArea._GridColor);
					designArea.RootZonePanel.GridLinesVisibility(true);
				}
				else
				{
					designArea.RootZonePanel.GridLinesVisibility(false);
				}
			}
		}
		/// <summary>
		/// If the guides color is changed, call to update the root zone to redraw the grid lines.
		/// </summary>
		/// <param name="d">The <see cref="DependencyObject"/>.</param>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/>.</param>
		private static void GuidesColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DesignArea designArea = d as DesignArea;

			// As with the grid colour, a null brush is ignored and only the mirrored field
			// changes. The panel is just redrawn.
			if (designArea != null && e.NewValue != null && !object.Equals(designArea._GuidesColor, e.NewValue))
			{
				designArea._GuidesColor = (Brush)e.NewValue;
				if (designArea.RootZonePanel != null)
					designArea.RootZonePanel.InvalidateVisual();
			}
		}
		/// <summary>
		/// If the guides lock state is changed, call to update the root zone to redraw the grid lines.
		/// </summary>
		/// <param name="d">The <see cref="DependencyObject"/>.</param>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/>.</param>
		private static void GuidesLockedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DesignArea designArea = d as DesignArea;

			if (designArea != null && designArea._GuidesLocked != (bool)e.NewValue)
			{
				designArea._GuidesLocked = (bool)e.NewValue;
				if (designArea.RootZonePanel != null)
					designArea.RootZonePanel.InvalidateVisual();
			}
		}
		/// <summary>
		/// If the grid visibility is changed, call to update the root zone to redraw the grid.
		/// </summary>
		/// <param name="d">The <see cref="DependencyObject"/>.</param>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/>.</param>
		private static void GuidesVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DesignArea designArea = d as DesignArea;

			// Turning guides on or off re-sends the grid properties as well as redrawing.
			if (designArea != null && designArea._GuidesEnabled != (bool)e.NewValue)
			{
				designArea._GuidesEnabled = (bool)e.NewValue;
				if (designArea.RootZonePanel != null)
				{
					designArea.RootZonePanel.InitializeGridProperties(designArea._GridTicks, designArea._GridMinorVisible, designArea._GridColor);
					designArea.RootZonePanel.InvalidateVisual();
				}
			}
		}
		/// <summary>
		/// Create the grid <c>VisualBrush</c>.
		/// </summary>
		/// <param name="width">The width of the visual brush.</param>
		/// <param name="height">The height of the visual brush.</param>
		/// <returns>A <c>VisualBrush</c> for the designer background grid.</returns>
		private VisualBrush InitializeGridBackground(double width, double height)
		{
			VisualBrush visualBrush = new VisualBrush();

			// One cell is a black rectangle of the given size with a thin white outline. Tiling it
			// in absolute units repeats the cell every width by height pixels.
			visualBrush.TileMode = TileMode.Tile;
			visualBrush.Viewport = new Rect(0.0, 0.0, width, height);
			visualBrush.ViewportUnits = BrushMappingMode.Absolute;
			visualBrush.Viewbox = new Rect(0.0, 0.0, width, height);
			visualBrush.ViewboxUnits = BrushMappingMode.Absolute;

			visualBrush.Visual = new Rectangle();
			(visualBrush.Visual as Rectangle).Fill = Brushes.Black;
			(visualBrush.Visual as Rectangle).Width = width;
			(visualBrush.Visual as Rectangle).Height = height;
			(visualBrush.Visual as Rectangle).Stroke = Brushes.White;
			(visualBrush.Visual as Rectangle).StrokeThickness = 0.5;

			return visualBrush;
		}
		/// <summary>
		/// If the rulers visibility is changed, call to update the root zone to redraw the rulers.
		/// </summary>
		/// <param name="d">The <see cref="DependencyObject"/>.</param>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/>.</param>
		private static void RulersVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DesignArea designArea = d as DesignArea;

			if (designArea != null && designArea._RulersVisible != (bool)e.NewValue)
			{
				designArea._RulersVisible = (bool)e.NewValue;
				if (designArea.RootZonePanel != null)
					designArea.RootZonePanel.InvalidateVisual();
			}
		}
		/// <summary>
		/// If the zoom is changed, call to update the scaling of the content root element.
		/// </summary>
		/// <param name="d">The <see cref="DependencyObject"/>.</param>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/>.</param>
		private static void ZoomPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
            DesignArea designArea = d as DesignArea;
            try
            {
                if (designArea != null)
                {
                    // The zoom is mirrored into a field because ArrangeOverride reads the field
                    // when sizing the shadow.
                    designArea._Zoom = ((double)(e.NewValue));
                    // Both axes get the same factor, so zoom never distorts the page's aspect
                    // ratio.
                    designArea._ScaleTransform.ScaleY = designArea._Zoom;
                    designArea._ScaleTransform.ScaleX = designArea._Zoom;
                    
                }
            }
            catch(ArgumentOutOfRangeException){
            }
            
            if (designArea != null)
            {
                // A new arrange pass is needed to resize the shadow and recompute the translate
                // for the new extent.
                designArea.InvalidateArrange();
            }
		}
	}
}
