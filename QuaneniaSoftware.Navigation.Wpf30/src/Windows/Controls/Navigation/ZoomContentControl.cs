using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using QuaneniaSoftware.Products.Navigation;
using QuaneniaSoftware.Windows.Controls.Navigation.Primitives;
using QuaneniaSoftware.Windows.Controls.Navigation.Themes;
using QuaneniaSoftware.Windows.Data;
using QuaneniaSoftware.Windows.Input;
using QuaneniaSoftware.Windows.Media;

namespace QuaneniaSoftware.Windows.Controls.Navigation {
	/// <summary>
	/// Represents a control whose content can be smoothly zoomed and panned.
	/// </summary>
	[
	SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling"),
	TemplatePart(Name = "PART_ViewControlPane", Type = typeof(FrameworkElement)),
	TemplatePart(Name = "PART_ZoomDecorator", Type = typeof(ZoomDecorator)),
	TemplatePart(Name = "PART_PanPad", Type = typeof(PanPad)),
	TemplatePart(Name = "PART_Canvas", Type = typeof(Canvas))
	]
	public class ZoomContentControl : ContentControl, ILogicalParent {

		// Template Parts
		private const string									partCanvas				= "PART_Canvas";
		private const string									partPanPad				= "PART_PanPad";
		private const string									partViewControlPane		= "PART_ViewControlPane";
		private const string									partZoomDecorator		= "PART_ZoomDecorator";

		private IZoomContentControlMouseDragBehavior			mouseDragBehavior;

		[SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
		private DependencyPropertyKeyBinding					zoomDecoratorChildSizeBinding;

		[SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
		private DependencyPropertyKeyBinding					zoomDecoratorViewportSizeBinding;

		private UIElement										previousKeyboardFocusParent;

		private KeyEventHandler									keydownHandler;

		private LogicalChildrenCollection<UIElement>			horizontalItems;

		private LogicalChildrenCollection<UIElement>			overlaysItems;

		// Static Members

		private static readonly DependencyPropertyKey			childSizePropertyKey = DependencyProperty.RegisterReadOnly("ChildSize", typeof(Size), typeof(ZoomContentControl), new FrameworkPropertyMetadata(default(Size), ZoomContentControl.ChildSizePropertyChanged));

		private static readonly DependencyPropertyKey			hasHorizontalItemsPropertyKey = DependencyProperty.RegisterReadOnly("HasHorizontalItems", typeof(bool), typeof(ZoomContentControl), new FrameworkPropertyMetadata(false));

		private static readonly DependencyPropertyKey			viewportSizePropertyKey = DependencyProperty.RegisterReadOnly("ViewportSize", typeof(Size), typeof(ZoomContentControl), new FrameworkPropertyMetadata(default(Size), ZoomContentControl.ViewportSizePropertyChanged));

		/// <summary>
		/// Identifies the <see cref="AreDefaultInputBindingsEnabled"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty AreDefaultInputBindingsEnabledProperty = DependencyProperty.Register("AreDefaultInputBindingsEnabled", typeof(bool), typeof(ZoomContentControl), new FrameworkPropertyMetadata(true, AreDefaultInputBindingsEnabledPropertyChanged));

		/// <summary>
		/// Identifies the <see cref="AreOverlaysVisible"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty AreOverlaysVisibleProperty = DependencyProperty.Register("AreOverlaysVisible", typeof(bool), typeof(ZoomContentControl), new FrameworkPropertyMetadata(true));

		/// <summary>
		/// Identifies the <see cref="AreZoomButtonsVisible"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty AreZoomButtonsVisibleProperty = DependencyProperty.Register("AreZoomButtonsVisible", typeof(bool), typeof(ZoomContentControl), new FrameworkPropertyMetadata(true));

		/// <summary>
		/// Identifies the <see cref="CenterPoint"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty CenterPointProperty = ZoomDecorator.CenterPointProperty.AddOwner(typeof(ZoomContentControl), new FrameworkPropertyMetadata(null, null, CoerceCenterPoint));

		/// <summary>
		/// Identifies the <see cref="ChildSize"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ChildSizeProperty = childSizePropertyKey.DependencyProperty;

		/// <summary>
		/// Identifies the <see cref="DefaultCenterPoint"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DefaultCenterPointProperty = ZoomDecorator.DefaultCenterPointProperty.AddOwner(typeof(ZoomContentControl), new FrameworkPropertyMetadata(null, ZoomContentControl.DefaultCenterPointPropertyChanged, ZoomContentControl.CoerceDefaultCenterPoint));

		/// <summary>
		/// Identifies the <see cref="DefaultZoomLevel"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DefaultZoomLevelProperty = ZoomDecorator.DefaultZoomLevelProperty.AddOwner(typeof(ZoomContentControl), new FrameworkPropertyMetadata(1d, DefaultZoomLevelPropertyChanged));

		/// <summary>
		/// Identifies the <see cref="HasHorizontalItems"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty HasHorizontalItemsProperty = hasHorizontalItemsPropertyKey.DependencyProperty;

		/// <summary>
		/// Identifies the <see cref="HorizontalScrollBarVisibility"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty = ScrollViewer.HorizontalScrollBarVisibilityProperty.AddOwner(typeof(ZoomContentControl), new FrameworkPropertyMetadata(ScrollBarVisibility.Visible));

		/// <summary>
		/// Identifies the <see cref="HorizontalScrollLineStep"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty HorizontalScrollLineStepProperty = ZoomDecorator.HorizontalScrollLineStepProperty.AddOwner(typeof(ZoomContentControl));

		/// <summary>
		/// Identifies the <see cref="HorizontalScrollPageStep"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty HorizontalScrollPageStepProperty = ZoomDecorator.HorizontalScrollPageStepProperty.AddOwner(typeof(ZoomContentControl));

		/// <summary>
		/// Identifies the <see cref="IsPanPadVisible"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsPanPadVisibleProperty = DependencyProperty.Register("IsPanPadVisible", typeof(bool), typeof(ZoomContentControl), new FrameworkPropertyMetadata(true));

		/// <summary>
		/// Identifies the <see cref="IsResetViewButtonVisible"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsResetViewButtonVisibleProperty = DependencyProperty.Register("IsResetViewButtonVisible", typeof(bool), typeof(ZoomContentControl), new FrameworkPropertyMetadata(true));

		/// <summary>
		/// Identifies the <see cref="IsViewControlPaneMinimizable"/> dependency property.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Minimizable")]
		public static readonly DependencyProperty IsViewControlPaneMinimizableProperty = DependencyProperty.Register("IsViewControlPaneMinimizable", typeof(bool), typeof(ZoomContentControl), new FrameworkPropertyMetadata(true));

		/// <summary>
		/// Identifies the <see cref="IsViewControlPaneMinimized"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsViewControlPaneMinimizedProperty = DependencyProperty.Register("IsViewControlPaneMinimized", typeof(bool), typeof(ZoomContentControl), new FrameworkPropertyMetadata(false));

		/// <summary>
		/// Identifies the <see cref="IsViewControlPaneVisible"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsViewControlPaneVisibleProperty = DependencyProperty.Register("IsViewControlPaneVisible", typeof(bool), typeof(ZoomContentControl), new FrameworkPropertyMetadata(true));

		/// <summary>
		/// Identifies the <see cref="IsVirtualSpaceEnabled"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsVirtualSpaceEnabledProperty = ZoomDecorator.IsVirtualSpaceEnabledProperty.AddOwner(typeof(ZoomContentControl), new FrameworkPropertyMetadata(false, IsVirtualSpaceEnabledPropertyChanged));

		/// <summary>
		/// Identifies the <see cref="IsZoomLabelVisible"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsZoomLabelVisibleProperty = DependencyProperty.Register("IsZoomLabelVisible", typeof(bool), typeof(ZoomContentControl), new FrameworkPropertyMetadata(true));

		/// <summary>
		/// Identifies the <see cref="IsZoomSliderVisible"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsZoomSliderVisibleProperty = DependencyProperty.Register("IsZoomSliderVisible", typeof(bool), typeof(ZoomContentControl), new FrameworkPropertyMetadata(true));

		/// <summary>
		/// Identifies the <see cref="IsZoomToFitButtonVisible"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsZoomToFitButtonVisibleProperty = DependencyProperty.Register("IsZoomToFitButtonVisible", typeof(bool), typeof(ZoomContentControl), new FrameworkPropertyMetadata(true));

		/// <summary>
		/// Identifies the <see cref="MaxZoomLevel"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MaxZoomLevelProperty = ZoomDecorator.MaxZoomLevelProperty.AddOwner(typeof(ZoomContentControl), new FrameworkPropertyMetadata(10d, MaxZoomLevelPropertyChanged, CoerceMaxZoomLevel));

		/// <summary>
		/// Identifies the <see cref="MinZoomLevel"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MinZoomLevelProperty = ZoomDecorator.MinZoomLevelProperty.AddOwner(typeof(ZoomContentControl), new FrameworkPropertyMetadata(0.1, MinZoomLevelPropertyChanged));

		/// <summary>
		/// Identifies the <see cref="PanAnimationDuration"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty PanAnimationDurationProperty = ZoomDecorator.PanAnimationDurationProperty.AddOwner(typeof(ZoomContentControl));

		/// <summary>
		/// Identifies the <see cref="VerticalScrollBarVisibility"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty VerticalScrollBarVisibilityProperty = ScrollViewer.VerticalScrollBarVisibilityProperty.AddOwner(typeof(ZoomContentControl), new FrameworkPropertyMetadata(ScrollBarVisibility.Visible));

		/// <summary>
		/// Identifies the <see cref="VerticalScrollLineStep"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty VerticalScrollLineStepProperty = ZoomDecorator.VerticalScrollLineStepProperty.AddOwner(typeof(ZoomContentControl));

		/// <summary>
		/// Identifies the <see cref="VerticalScrollPageStep"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty VerticalScrollPageStepProperty = ZoomDecorator.VerticalScrollPageStepProperty.AddOwner(typeof(ZoomContentControl));

		/// <summary>
		/// Identifies the <see cref="ViewControlPaneOpacityAnimated"/> dependency property.
		/// </summary>
		[
		EditorBrowsable(EditorBrowsableState.Never)
		]
		public static readonly DependencyProperty ViewControlPaneOpacityAnimatedProperty = DependencyProperty.Register("ViewControlPaneOpacityAnimated", typeof(double), typeof(ZoomContentControl), new FrameworkPropertyMetadata(1d));

		/// <summary>
		/// Identifies the <see cref="ViewControlPaneOpacityHover"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ViewControlPaneOpacityHoverProperty = DependencyProperty.Register("ViewControlPaneOpacityHover", typeof(double), typeof(ZoomContentControl), new FrameworkPropertyMetadata(1d, ZoomContentControl.ViewControlPaneOpacityHoverPropertyChanged));

		/// <summary>
		/// Identifies the <see cref="ViewControlPaneOpacityNormal"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ViewControlPaneOpacityNormalProperty = DependencyProperty.Register("ViewControlPaneOpacityNormal", typeof(double), typeof(ZoomContentControl), new FrameworkPropertyMetadata(1d, ZoomContentControl.ViewControlPaneOpacityNormalPropertyChanged));

		/// <summary>
		/// Identifies the <see cref="ViewportSize"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ViewportSizeProperty = viewportSizePropertyKey.DependencyProperty;

		/// <summary>
		/// Identifies the <see cref="ZoomAnimationDuration"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ZoomAnimationDurationProperty = ZoomDecorator.ZoomAnimationDurationProperty.AddOwner(typeof(ZoomContentControl));

		/// <summary>
		/// Identifies the <see cref="ZoomLevel"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ZoomLevelProperty = ZoomDecorator.ZoomLevelProperty.AddOwner(typeof(ZoomContentControl), new FrameworkPropertyMetadata(Double.NaN, null, CoerceZoomLevel));

		/// <summary>
		/// Identifies the <see cref="ZoomStep"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ZoomStepProperty = ZoomDecorator.ZoomStepProperty.AddOwner(typeof(ZoomContentControl));

		private Canvas											canvas;

		private PanPad											panPad;

		private FrameworkElement								viewControlPane;

		private ZoomDecorator									zoomDecorator;

		private static HitTestResultCallback					viewControlPaneCursorHitTestResultCallback;

		/// <summary>
		/// Initializes static members of the <see cref="ZoomContentControl"/> class.
		/// </summary>
		[
		SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")
		]
		static ZoomContentControl() {
			// Override metadata
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ZoomContentControl), new FrameworkPropertyMetadata(typeof(ZoomContentControl)));

			// Register/override commands
			ZoomContentControl.RegisterCommands();

			// Register resource references when hosted in a browser
			if (BrowserInteropHelper.IsBrowserHosted)
				new NavigationAssemblyThemedResourceDictionaryRegistrar().Register();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ZoomContentControl"/> class.
		/// </summary>
		[
		SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")
		]
		public ZoomContentControl() {
			// Initialize logical children collections
			this.horizontalItems = new LogicalChildrenCollection<UIElement>(this, false);
			this.horizontalItems.CollectionChanged += OnHorizontalItemsCollectionChanged;

			this.overlaysItems = new LogicalChildrenCollection<UIElement>(this, false);

			// Coerce when it makes sense
			this.CoerceValue(ZoomContentControl.DefaultCenterPointProperty);
			this.CoerceValue(ZoomContentControl.ZoomLevelProperty);

			if (this.keydownHandler == null)
				this.keydownHandler = (sender, e) => {
					Key key;
					if (e.Key != Key.System) key = e.Key;
					else key = e.SystemKey;

					switch (key) {
						case Key.LeftShift:
						case Key.RightShift:
						case Key.LeftCtrl:
						case Key.RightCtrl:
						case Key.LeftAlt:
						case Key.RightAlt:
						case Key.LWin:
						case Key.RWin:
							UpdateCursor();
							break;
					}
				};

			this.CreateInputBindings();
			this.UpdateCursor();
			this.UpdateViewControlPaneOpacity();
		}

		#region Public Properties

		/// <summary>
		/// Gets or sets a value indicating whether to apply the default zoom and pan bindings.
		/// </summary>
		public bool AreDefaultInputBindingsEnabled {
			get { return (bool)this.GetValue(AreDefaultInputBindingsEnabledProperty); }
			set { this.SetValue(AreDefaultInputBindingsEnabledProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the overlays are visible.
		/// </summary>
		public bool AreOverlaysVisible {
			get { return (bool)this.GetValue(AreOverlaysVisibleProperty); }
			set { this.SetValue(AreOverlaysVisibleProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the zoom buttons are visible.
		/// </summary>
		public bool AreZoomButtonsVisible {
			get { return (bool)this.GetValue(AreZoomButtonsVisibleProperty); }
			set { this.SetValue(AreZoomButtonsVisibleProperty, value); }
		}

		/// <summary>
		/// Gets the canvas.
		/// </summary>
		/// <value>The canvas.</value>
		public Canvas Canvas {
			get { return this.canvas; }
			private set { this.canvas = value; }
		}

		/// <summary>
		/// Gets or sets the point to center at.
		/// </summary>
		/// <value>The center point.</value>
		public Point? CenterPoint {
			get { return (Point?)this.GetValue(CenterPointProperty); }
			set { this.SetValue(CenterPointProperty, value); }
		}

		/// <summary>
		/// Gets the size of the content which has the current zoom level applied.
		/// </summary>
		/// <value>The child size.</value>
		public Size ChildSize {
			get { return (Size)this.GetValue(ZoomContentControl.ChildSizeProperty); }
		}

		/// <summary>
		/// Gets or sets the point to center at when the content's size does not present a scroll bar.
		/// </summary>
		/// <value>The default center point.</value>
		public Point? DefaultCenterPoint {
			get { return (Point?)this.GetValue(DefaultCenterPointProperty); }
			set { this.SetValue(DefaultCenterPointProperty, value); }
		}

		/// <summary>
		/// Gets or sets the default zoom value.
		/// </summary>
		/// <value>The default zoom level.</value>
		public double DefaultZoomLevel {
			get { return (double)this.GetValue(DefaultZoomLevelProperty); }
			set { this.SetValue(DefaultZoomLevelProperty, value); }
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="HorizontalItems"/> collection has at least one item.
		/// </summary>
		/// <value>
		/// <c>true</c> if the <see cref="HorizontalItems"/> collection has at least one item; otherwise, <c>false</c>.
		/// </value>
		public bool HasHorizontalItems {
			get { return (bool)this.GetValue(ZoomContentControl.HasHorizontalItemsProperty); }
			private set { this.SetValue(ZoomContentControl.hasHorizontalItemsPropertyKey, value); }
		}

		/// <summary>
		/// Gets a collection of UI elements used in the bottom of the view control.
		/// </summary>
		/// <value>The collection of UI elements used in the bottom of the view control.</value>
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public LogicalChildrenCollection<UIElement> HorizontalItems {
			get { return this.horizontalItems; }
		}

		/// <summary>
		/// Gets or sets the horizontal scroll bar visibility.
		/// </summary>
		/// <value>The horizontal scroll bar visibility.  The default value is <see cref="ScrollBarVisibility.Visible"/>.</value>
		public ScrollBarVisibility HorizontalScrollBarVisibility {
			get { return (ScrollBarVisibility)this.GetValue(ZoomContentControl.HorizontalScrollBarVisibilityProperty); }
			set { this.SetValue(ZoomContentControl.HorizontalScrollBarVisibilityProperty, value); }
		}

		/// <summary>
		/// Gets or sets the horizontal scroll line step.
		/// </summary>
		public Unit HorizontalScrollLineStep {
			get { return (Unit)this.GetValue(ZoomContentControl.HorizontalScrollLineStepProperty); }
			set { this.SetValue(ZoomContentControl.HorizontalScrollLineStepProperty, value); }
		}

		/// <summary>
		/// Gets or sets the horizontal scroll page step.
		/// </summary>
		public Unit HorizontalScrollPageStep {
			get { return (Unit)this.GetValue(ZoomContentControl.HorizontalScrollPageStepProperty); }
			set { this.SetValue(ZoomContentControl.HorizontalScrollPageStepProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the pan pad is visible.
		/// </summary>
		/// <value>
		/// <c>true</c> if the pan pad is visible; otherwise, <c>false</c>.
		/// </value>
		public bool IsPanPadVisible {
			get { return (bool)this.GetValue(IsPanPadVisibleProperty); }
			set { this.SetValue(IsPanPadVisibleProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the reset view button is visible.
		/// </summary>
		/// <value>
		/// <c>true</c> if the reset view button is visible; otherwise, <c>false</c>.
		/// </value>
		public bool IsResetViewButtonVisible {
			get { return (bool)this.GetValue(IsResetViewButtonVisibleProperty); }
			set { this.SetValue(IsResetViewButtonVisibleProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the view control pane is minimizable.
		/// </summary>
		/// <value>
		/// <c>true</c> if the view control pane is minimizable; otherwise, <c>false</c>.
		/// </value>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Minimizable")]
		public bool IsViewControlPaneMinimizable {
			get { return (bool)this.GetValue(IsViewControlPaneMinimizableProperty); }
			set { this.SetValue(IsViewControlPaneMinimizableProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the view control pane is minimized.
		/// </summary>
		/// <value>
		/// <c>true</c> if the view control pane is minimized; otherwise, <c>false</c>.
		/// </value>
		public bool IsViewControlPaneMinimized {
			get { return (bool)this.GetValue(IsViewControlPaneMinimizedProperty); }
			set { this.SetValue(IsViewControlPaneMinimizedProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the view control pane is visible.
		/// </summary>
		/// <value>
		/// <c>true</c> if the view control pane is visible; otherwise, <c>false</c>.
		/// </value>
		public bool IsViewControlPaneVisible {
			get { return (bool)this.GetValue(IsViewControlPaneVisibleProperty); }
			set { this.SetValue(IsViewControlPaneVisibleProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to allow the user to pan and zoom off the edges.
		/// </summary>
		/// <value>
		/// <c>true</c> if the user can pan and zoom off the edges; otherwise, <c>false</c>.
		/// </value>
		public bool IsVirtualSpaceEnabled {
			get { return (bool)this.GetValue(IsVirtualSpaceEnabledProperty); }
			set { this.SetValue(IsVirtualSpaceEnabledProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the zoom label is visible.
		/// </summary>
		/// <value>
		/// <c>true</c> if the zoom label is visible; otherwise, <c>false</c>.
		/// </value>
		public bool IsZoomLabelVisible {
			get { return (bool)this.GetValue(IsZoomLabelVisibleProperty); }
			set { this.SetValue(IsZoomLabelVisibleProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the zoom slider is visible.
		/// </summary>
		/// <value>
		/// <c>true</c> if the zoom slider is visible; otherwise, <c>false</c>.
		/// </value>
		public bool IsZoomSliderVisible {
			get { return (bool)this.GetValue(IsZoomSliderVisibleProperty); }
			set { this.SetValue(IsZoomSliderVisibleProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the zoom to fit button is visible.
		/// </summary>
		/// <value>
		/// <c>true</c> if the zoom to fit button is visible; otherwise, <c>false</c>.
		/// </value>
		public bool IsZoomToFitButtonVisible {
			get { return (bool)this.GetValue(IsZoomToFitButtonVisibleProperty); }
			set { this.SetValue(IsZoomToFitButtonVisibleProperty, value); }
		}

		#region ILogicalParent Members

		/// <summary>
		/// Adds the specified logical child.
		/// </summary>
		/// <param name="child">The child.</param>
		void ILogicalParent.AddLogicalChild(object child) {
			this.AddLogicalChild(child);
		}

		/// <summary>
		/// Removes the specified logical child.
		/// </summary>
		/// <param name="child">The child.</param>
		void ILogicalParent.RemoveLogicalChild(object child) {
			this.RemoveLogicalChild(child);
		}

		#endregion

		/// <summary>
		/// Gets an enumerator for logical child elements.
		/// </summary>
		/// <returns>
		/// An <see cref="T:System.Collections.IEnumerator"/> object for the logical children.
		/// </returns>
		protected override IEnumerator LogicalChildren {
			get {
				return LogicalTreeHelperExtended.Merge(base.LogicalChildren, this.HorizontalItems, this.Overlays);
			}
		}

		/// <summary>
		/// Gets a collection of UI elements used within the control's overlaying decoration.
		/// </summary>
		/// <value>The collection of UI elements used within the control's overlaying decoration.</value>
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public LogicalChildrenCollection<UIElement> Overlays {
			get { return this.overlaysItems; }
		}

		/// <summary>
		/// Gets or sets the maximum zoom level.
		/// </summary>
		/// <value>The maximum zoom level.</value>
		public double MaxZoomLevel {
			get { return (double)this.GetValue(ZoomContentControl.MaxZoomLevelProperty); }
			set { this.SetValue(ZoomContentControl.MaxZoomLevelProperty, value); }
		}

		/// <summary>
		/// Gets or sets the minimum zoom level.
		/// </summary>
		/// <value>The minimum zoom level.</value>
		public double MinZoomLevel {
			get { return (double)this.GetValue(ZoomContentControl.MinZoomLevelProperty); }
			set { this.SetValue(ZoomContentControl.MinZoomLevelProperty, value); }
		}

		/// <summary>
		/// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();

			this.Canvas = this.GetTemplateChild(ZoomContentControl.partCanvas) as Canvas;

			if (this.panPad != null) this.panPad.Pan -= new EventHandler<PanEventArgs>(OnPanPadPan);
			this.panPad = this.GetTemplateChild(ZoomContentControl.partPanPad) as PanPad;
			if (this.panPad != null) this.panPad.Pan += new EventHandler<PanEventArgs>(OnPanPadPan);

			if (this.zoomDecorator != null) {
				this.zoomDecoratorChildSizeBinding = null;
				this.zoomDecoratorViewportSizeBinding = null;
			}

			this.zoomDecorator = this.GetTemplateChild(ZoomContentControl.partZoomDecorator) as ZoomDecorator;
			if (this.zoomDecorator != null) {
				this.zoomDecoratorChildSizeBinding = new DependencyPropertyKeyBinding(this.zoomDecorator, ZoomDecorator.ChildSizeProperty, this, ZoomContentControl.childSizePropertyKey);
				this.zoomDecoratorViewportSizeBinding = new DependencyPropertyKeyBinding(this.zoomDecorator, ZoomDecorator.ViewportSizeProperty, this, ZoomContentControl.viewportSizePropertyKey);
			}

			if (this.viewControlPane != null) {
				this.viewControlPane.MouseEnter -= new MouseEventHandler(OnViewControlPaneMouseEnter);
				this.viewControlPane.MouseLeave -= new MouseEventHandler(OnViewControlPaneMouseLeave);
			}

			this.viewControlPane = this.GetTemplateChild(ZoomContentControl.partViewControlPane) as FrameworkElement;
			if (this.viewControlPane != null) {
				this.viewControlPane.MouseEnter += new MouseEventHandler(OnViewControlPaneMouseEnter);
				this.viewControlPane.MouseLeave += new MouseEventHandler(OnViewControlPaneMouseLeave);
			}
		}

		/// <summary>
		/// Called when IsKeyboardFocusWithin property changes on this element.
		/// </summary>
		/// <param name="e">A <see cref="T:System.Windows.DependencyPropertyChangedEventArgs"/> that contains the event data.</param>
		protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e) {
			base.OnIsKeyboardFocusWithinChanged(e);

			this.UpdateDefaultZoomInputBindings();
		}

		/// <summary>
		/// Called before the <see cref="E:System.Windows.UIElement.LostMouseCapture"/> event occurs.
		/// </summary>
		/// <param name="e">The data for the event.</param>
		protected override void OnLostMouseCapture(MouseEventArgs e) {
			base.OnLostMouseCapture(e);

			if (e.Handled)
				return;

			if (this.IsMouseCaptured)
				return;

			if (this.mouseDragBehavior != null) {
				var behavior = this.mouseDragBehavior;
				this.mouseDragBehavior = null;

				behavior.Cancel();
			}
		}

		/// <summary>
		/// Called before the <see cref="E:System.Windows.UIElement.MouseEnter"/> event occurs.
		/// </summary>
		/// <param name="e">The data for the event.</param>
		protected override void OnMouseEnter(MouseEventArgs e) {
			base.OnMouseEnter(e);

			this.UpdateDefaultZoomInputBindings();
		}

		/// <summary>
		/// Called before the <see cref="E:System.Windows.UIElement.MouseLeave"/> event occurs.
		/// </summary>
		/// <param name="e">The data for the event.</param>
		protected override void OnMouseLeave(MouseEventArgs e) {
			base.OnMouseLeave(e);

			this.UpdateDefaultZoomInputBindings();
		}

		/// <summary>
		/// Called before the <see cref="E:System.Windows.UIElement.MouseMove"/> event occurs.
		/// </summary>
		/// <param name="e">The <see cref="T:System.Windows.Input.MouseEventArgs"/> that contains the event data.</param>
		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);

			if (e.Handled)
				return;

			if (this.mouseDragBehavior == null)
				return;

			this.mouseDragBehavior.Update(e.GetPosition(this));
			e.Handled = true;
		}

		/// <summary>
		/// Called before the <see cref="E:System.Windows.UIElement.MouseUp"/> event occurs.
		/// </summary>
		/// <param name="e">The data for the event.</param>
		protected override void OnMouseUp(MouseButtonEventArgs e) {
			base.OnMouseUp(e);

			if (e.Handled)
				return; 

			if (this.mouseDragBehavior != null) {
				var behavior = this.mouseDragBehavior;
				this.mouseDragBehavior = null;

				behavior.Commit(e.GetPosition(this));
				e.Handled = true;
			}
		}

		/// <summary>
		/// Invoked when an unhandled <see cref="E:System.Windows.Input.Keyboard.PreviewKeyDown"/> attached event reaches an element in its route that is derived from this class. Implement this method to add class handling for this event.
		/// </summary>
		/// <param name="e">The <see cref="T:System.Windows.Input.KeyEventArgs"/> that contains the event data.</param>
		protected override void OnPreviewKeyDown(KeyEventArgs e) {
			this.keydownHandler(this, e);

			// Standard processing
			base.OnPreviewKeyDown(e);

			if (e.Handled)
				return;

			// Escape cancels the drag
			if ((this.mouseDragBehavior != null) && (e.Key == Key.Escape)) {
				var behavior = this.mouseDragBehavior;
				this.mouseDragBehavior = null;
				behavior.Cancel();

				e.Handled = true;
				return;
			}
		}

		/// <summary>
		/// Invoked when an unhandled <see cref="E:System.Windows.Input.Keyboard.PreviewKeyUp"/> attached event reaches an element in its route that is derived from this class. Implement this method to add class handling for this event.
		/// </summary>
		/// <param name="e">The <see cref="T:System.Windows.Input.KeyEventArgs"/> that contains the event data.</param>
		protected override void OnPreviewKeyUp(KeyEventArgs e) {
			this.keydownHandler(this, e);

			base.OnPreviewKeyUp(e);
		}

		/// <summary>
		/// Gets or sets the pan animation duration.
		/// </summary>
		/// <value>The pan animation duration.</value>
		public Duration PanAnimationDuration {
			get { return (Duration)this.GetValue(PanAnimationDurationProperty); }
			set { this.SetValue(PanAnimationDurationProperty, value); }
		}

		/// <summary>
		/// Converts a point on the <see cref="ZoomContentControl"/> to a point on the content.
		/// </summary>
		/// <param name="point">The point to convert.</param>
		/// <returns>A converted point on the content.</returns>
		public Point TranslatePointToContent(Point point) {
			if (this.zoomDecorator != null) {
				if (this.zoomDecorator.Child != null)
					return this.TranslatePoint(point, this.zoomDecorator.Child);
				else
					return this.TranslatePoint(point, this.zoomDecorator);
			}
			return point;
		}

		/// <summary>
		/// Updates the cursor.
		/// </summary>
		public virtual void UpdateCursor() {
			Cursor cursor = null;

			if ((this.viewControlPane == null) || (!this.viewControlPane.IsMouseOver)) {
				InputBinding inputBinding = this.GetDefaultZoomInputBinding();
				if (inputBinding != null) {
					if (inputBinding.Command == ZoomContentControlCommands.CenterAndZoomInToPoint)
						cursor = ZoomContentControlCursors.CenterAndZoomInToPoint;
					else if (inputBinding.Command == ZoomContentControlCommands.CenterAndZoomOutFromPoint)
						cursor = ZoomContentControlCursors.CenterAndZoomOutFromPoint;
					else if (inputBinding.Command == ZoomContentControlCommands.CenterToPoint)
						cursor = ZoomContentControlCursors.CenterToPoint;
					else if ((inputBinding.Command == ZoomContentControlCommands.StartZoomIn) ||
						(inputBinding.Command == ZoomContentControlCommands.ZoomIn) ||
						(inputBinding.Command == ZoomContentControlCommands.ZoomInToPoint))
						cursor = ZoomContentControlCursors.ZoomIn;
					else if ((inputBinding.Command == ZoomContentControlCommands.StartZoomOut) ||
						(inputBinding.Command == ZoomContentControlCommands.ZoomOut) ||
						(inputBinding.Command == ZoomContentControlCommands.ZoomOutFromPoint))
						cursor = ZoomContentControlCursors.ZoomOut;
					else if (inputBinding.Command == ZoomContentControlCommands.StartPanDrag)
						cursor = ZoomContentControlCursors.PanDragOpen;
					else if (inputBinding.Command == ZoomContentControlCommands.StartZoomDrag)
						cursor = ZoomContentControlCursors.ZoomDrag;
					else if (inputBinding.Command == ZoomContentControlCommands.StartZoomToRegion)
						cursor = ZoomContentControlCursors.ZoomToRegion;
				}
			}

			if (cursor == this.Cursor)
				return;

			this.Cursor = cursor;
		}

		/// <summary>
		/// Gets or sets the vertical scroll line step.
		/// </summary>
		/// <value>The vertical scroll line step.</value>
		public Unit VerticalScrollLineStep {
			get { return (Unit)this.GetValue(ZoomContentControl.VerticalScrollLineStepProperty); }
			set { this.SetValue(ZoomContentControl.VerticalScrollLineStepProperty, value); }
		}

		/// <summary>
		/// Gets or sets the vertical scroll page step.
		/// </summary>
		/// <value>The vertical scroll page step.</value>
		public Unit VerticalScrollPageStep {
			get { return (Unit)this.GetValue(ZoomContentControl.VerticalScrollPageStepProperty); }
			set { this.SetValue(ZoomContentControl.VerticalScrollPageStepProperty, value); }
		}

		/// <summary>
		/// Gets or sets the vertical scroll bar visibility.
		/// </summary>
		/// <value>The vertical scroll bar visibility.  The default value is <see cref="ScrollBarVisibility.Visible"/>.</value>
		public ScrollBarVisibility VerticalScrollBarVisibility {
			get { return (ScrollBarVisibility)this.GetValue(ZoomContentControl.VerticalScrollBarVisibilityProperty); }
			set { this.SetValue(ZoomContentControl.VerticalScrollBarVisibilityProperty, value); }
		}

		/// <summary>
		/// Gets or sets the animated view control pane opacity property.
		/// </summary>
		[
		EditorBrowsable(EditorBrowsableState.Never)
		]
		public double ViewControlPaneOpacityAnimated {
			get { return (double)this.GetValue(ZoomContentControl.ViewControlPaneOpacityAnimatedProperty); }
			set { this.SetValue(ZoomContentControl.ViewControlPaneOpacityAnimatedProperty, value); }
		}

		/// <summary>
		/// Gets or sets the opacity of the view control pane when the mouse is hovering over it.
		/// </summary>
		/// <value>
		/// The opacity of the view control pane when the mouse is hovering over it.
		/// </value>
		public double ViewControlPaneOpacityHover {
			get { return (double)this.GetValue(ZoomContentControl.ViewControlPaneOpacityHoverProperty); }
			set { this.SetValue(ZoomContentControl.ViewControlPaneOpacityHoverProperty, value); }
		}

		/// <summary>
		/// Gets or sets the opacity of the view control pane when the mouse is not over it.
		/// </summary>
		/// <value>
		/// The opacity of the view control pane when the mouse is not over it.
		/// </value>
		public double ViewControlPaneOpacityNormal {
			get { return (double)this.GetValue(ZoomContentControl.ViewControlPaneOpacityNormalProperty); }
			set { this.SetValue(ZoomContentControl.ViewControlPaneOpacityNormalProperty, value); }
		}

		/// <summary>
		/// Gets the viewport size.
		/// </summary>
		/// <value>The viewport size.</value>
		public Size ViewportSize {
			get { return (Size)this.GetValue(ZoomContentControl.ViewportSizeProperty); }
		}

		/// <summary>
		/// Gets or sets the zoom animation duration.
		/// </summary>
		/// <value>The zoom animation duration.</value>
		public Duration ZoomAnimationDuration {
			get { return (Duration)this.GetValue(ZoomAnimationDurationProperty); }
			set { this.SetValue(ZoomAnimationDurationProperty, value); }
		}

		/// <summary>
		/// Gets or sets the zoom level.
		/// </summary>
		/// <value>The zoom level.</value>
		public double ZoomLevel {
			get { return (double)this.GetValue(ZoomContentControl.ZoomLevelProperty); }
			set { this.SetValue(ZoomContentControl.ZoomLevelProperty, value); }
		}

		/// <summary>
		/// Gets or sets the zoom step.
		/// </summary>
		/// <value>The zoom step.</value>
		public double ZoomStep {
			get { return (double)this.GetValue(ZoomContentControl.ZoomStepProperty); }
			set { this.SetValue(ZoomContentControl.ZoomStepProperty, value); }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Notifies the control to begin processing of several property changes so that all related
		/// activity doesn't have to occur until after all the properties have been set.
		/// </summary>
		/// <remarks>
		/// Ensure <see cref="M:EndUpdate"/> is called explicitly and as late as possible using a finally block.
		/// </remarks>
		public void BeginUpdate() {
			if (this.zoomDecorator != null)
				this.zoomDecorator.BeginUpdate();
		}

		/// <summary>
		/// Centers and zooms in to the specified point.
		/// </summary>
		/// <param name="point">The point.</param>
		[SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "InTo")]
		public void CenterAndZoomInToPoint(Point? point) {
			if (this.zoomDecorator != null)
				this.zoomDecorator.CenterAndZoomInToPoint(point);
		}

		/// <summary>
		/// Centers and zooms out from the specified point.
		/// </summary>
		/// <param name="point">The point.</param>
		public void CenterAndZoomOutFromPoint(Point? point) {
			if (this.zoomDecorator != null)
				this.zoomDecorator.CenterAndZoomOutFromPoint(point);
		}

		/// <summary>
		/// Centers the view to the specified point.
		/// </summary>
		/// <param name="point">The point.</param>
		public void CenterToPoint(Point? point) {
			if (this.zoomDecorator != null)
				this.zoomDecorator.CenterToPoint(point);
		}

		/// <summary>
		/// Centers the view.
		/// </summary>
		public void CenterView() {
			if (this.zoomDecorator != null)
				this.zoomDecorator.CenterView();
		}

		/// <summary>
		/// Centers the view on the specified axis.
		/// </summary>
		/// <param name="orientation">The orientation.</param>
		public void CenterView(Orientation orientation) {
			if (this.zoomDecorator != null)
				this.zoomDecorator.CenterView(orientation);
		}

		/// <summary>
		/// Notifies the control that property changes have been made and that it can now perform
		/// any necessary combined updating.
		/// </summary>
		/// <remarks>
		/// Ensure <see cref="M:BeginUpdate"/> is called explicitly and as late as possible using a finally block.
		/// </remarks>
		public void EndUpdate() {
			if (this.zoomDecorator != null)
				this.zoomDecorator.EndUpdate();
		}

		/// <summary>
		/// Notifies the control that property changes have been made and that it can now perform
		/// any necessary combined updating.
		/// </summary>
		/// <param name="animate">
		/// <c>true</c> if animation is allowed; otherwise, <c>false</c>.
		/// </param>
		/// <remarks>
		/// Ensure <see cref="M:BeginUpdate"/> is called explicitly and as late as possible using a finally block.
		/// </remarks>
		public void EndUpdate(bool animate) {
			if (this.zoomDecorator != null)
				this.zoomDecorator.EndUpdate(animate);
		}

		/// <summary>
		/// Scrolls down.
		/// </summary>
		public void LineDown() {
			if (this.zoomDecorator != null)
				this.zoomDecorator.LineDown();
		}

		/// <summary>
		/// Scrolls down by the specified factor.
		/// </summary>
		/// <param name="factor">The factor.</param>
		public void LineDown(double factor) {
			if (this.zoomDecorator != null)
				this.zoomDecorator.LineDown(factor);
		}

		/// <summary>
		/// Scrolls left.
		/// </summary>
		public void LineLeft() {
			if (this.zoomDecorator != null)
				this.zoomDecorator.LineLeft();
		}

		/// <summary>
		/// Scrolls left by the specified factor.
		/// </summary>
		/// <param name="factor">The factor.</param>
		public void LineLeft(double factor) {
			if (this.zoomDecorator != null)
				this.zoomDecorator.LineLeft(factor);
		}

		/// <summary>
		/// Scrolls right.
		/// </summary>
		public void LineRight() {
			if (this.zoomDecorator != null)
				this.zoomDecorator.LineRight();
		}

		/// <summary>
		/// Scrolls right by the specified factor.
		/// </summary>
		/// <param name="factor">The factor.</param>
		public void LineRight(double factor) {
			if (this.zoomDecorator != null)
				this.zoomDecorator.LineRight(factor);
		}

		/// <summary>
		/// Scrolls up.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "LineUp")]
		public void LineUp() {
			if (this.zoomDecorator != null)
				this.zoomDecorator.LineUp();
		}

		/// <summary>
		/// Scrolls up by the specified factor.
		/// </summary>
		/// <param name="factor">The factor.</param>
		[SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "LineUp")]
		public void LineUp(double factor) {
			if (this.zoomDecorator != null)
				this.zoomDecorator.LineUp(factor);
		}

		/// <summary>
		/// Pages down.
		/// </summary>
		public void PageDown() {
			if (this.zoomDecorator != null)
				this.zoomDecorator.PageDown();
		}

		/// <summary>
		/// Pages down by the specified factor.
		/// </summary>
		/// <param name="factor">The factor.</param>
		public void PageDown(double factor) {
			if (this.zoomDecorator != null)
				this.zoomDecorator.PageDown(factor);
		}

		/// <summary>
		/// Pages left.
		/// </summary>
		public void PageLeft() {
			if (this.zoomDecorator != null)
				this.zoomDecorator.PageLeft();
		}

		/// <summary>
		/// Pages left by the specified factor.
		/// </summary>
		/// <param name="factor">The factor.</param>
		public void PageLeft(double factor) {
			if (this.zoomDecorator != null)
				this.zoomDecorator.PageLeft(factor);
		}

		/// <summary>
		/// Pages right.
		/// </summary>
		public void PageRight() {
			if (this.zoomDecorator != null)
				this.zoomDecorator.PageRight();
		}

		/// <summary>
		/// Pages right by the specified factor.
		/// </summary>
		/// <param name="factor">The factor.</param>
		public void PageRight(double factor) {
			if (this.zoomDecorator != null)
				this.zoomDecorator.PageRight(factor);
		}

		/// <summary>
		/// Pages up.
		/// </summary>
		public void PageUp() {
			if (this.zoomDecorator != null)
				this.zoomDecorator.PageUp();
		}

		/// <summary>
		/// Pages up by the specified factor.
		/// </summary>
		/// <param name="factor">The factor.</param>
		public void PageUp(double factor) {
			if (this.zoomDecorator != null)
				this.zoomDecorator.PageUp(factor);
		}

		/// <summary>
		/// Pans by the specified x and y offset values.
		/// </summary>
		/// <param name="xOffset">The x offset value.</param>
		/// <param name="yOffset">The y offset value.</param>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "x")]
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "y")]
		public void Pan(double xOffset, double yOffset) {
			if (this.zoomDecorator != null)
				this.zoomDecorator.Pan(xOffset, yOffset);
		}

		/// <summary>
		/// Resets the zoom level to <see cref="DefaultZoomLevel"/> and scrolls both the horizontal and vertical to the center.
		/// </summary>
		public void ResetView() {
			if (this.zoomDecorator != null)
				this.zoomDecorator.ResetView();
		}

		/// <summary>
		/// Starts dragging the content.
		/// </summary>
		public void StartPanDrag() {
			if ((Mouse.LeftButton != MouseButtonState.Pressed) &&
				(Mouse.RightButton != MouseButtonState.Pressed) &&
				(Mouse.MiddleButton != MouseButtonState.Pressed))
				throw new InvalidOperationException(SR.GetString(SRName.ExZoomDecoratorFactorOutOfRange, "ZoomDragMode"));

			this.mouseDragBehavior = new ZoomContentControlPanDragBehavior(this, Mouse.GetPosition(this));
		}

		/// <summary>
		/// Starts dragging to zoom and pan to the desired region.
		/// </summary>
		public void StartZoomDrag() {
			if ((Mouse.LeftButton != MouseButtonState.Pressed) &&
				(Mouse.RightButton != MouseButtonState.Pressed) &&
				(Mouse.MiddleButton != MouseButtonState.Pressed))
				throw new InvalidOperationException(SR.GetString(SRName.ExZoomDecoratorFactorOutOfRange, "ZoomDragMode"));

			this.mouseDragBehavior = new ZoomContentControlZoomDragBehavior(this, Mouse.GetPosition(this));
		}

		/// <summary>
		/// Starts dragging to zoom in.
		/// </summary>
		public void StartZoomIn() {
			if ((Mouse.LeftButton != MouseButtonState.Pressed) &&
				(Mouse.RightButton != MouseButtonState.Pressed) &&
				(Mouse.MiddleButton != MouseButtonState.Pressed))
				throw new InvalidOperationException(SR.GetString(SRName.ExZoomDecoratorFactorOutOfRange, "ZoomDragMode"));

			this.mouseDragBehavior = new ZoomContentControlZoomInDragBehavior(this);
		}

		/// <summary>
		/// Starts dragging to zoom out.
		/// </summary>
		public void StartZoomOut() {
			if ((Mouse.LeftButton != MouseButtonState.Pressed) &&
				(Mouse.RightButton != MouseButtonState.Pressed) &&
				(Mouse.MiddleButton != MouseButtonState.Pressed))
				throw new InvalidOperationException(SR.GetString(SRName.ExZoomDecoratorFactorOutOfRange, "ZoomDragMode"));

			this.mouseDragBehavior = new ZoomContentControlZoomOutDragBehavior(this);
		}

		/// <summary>
		/// Starts dragging to zoom to the desired region.
		/// </summary>
		public void StartZoomToRegion() {
			if ((Mouse.LeftButton != MouseButtonState.Pressed) &&
				(Mouse.RightButton != MouseButtonState.Pressed) &&
				(Mouse.MiddleButton != MouseButtonState.Pressed))
				throw new InvalidOperationException(SR.GetString(SRName.ExZoomDecoratorFactorOutOfRange, "ZoomDragMode"));

			this.mouseDragBehavior = new ZoomContentControlZoomToRegionDragBehavior(this, Mouse.GetPosition(this));
		}

		/// <summary>
		/// Zooms in.
		/// </summary>
		public void ZoomIn() {
			if (this.zoomDecorator != null)
				this.zoomDecorator.ZoomIn();
		}

		/// <summary>
		/// Zooms in to the specified point.
		/// </summary>
		/// <param name="point">The point.</param>
		[SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "InTo")]
		public void ZoomInToPoint(Point? point) {
			if (this.zoomDecorator != null)
				this.zoomDecorator.ZoomInToPoint(point);
		}

		/// <summary>
		/// Zooms out.
		/// </summary>
		public void ZoomOut() {
			if (this.zoomDecorator != null)
				this.zoomDecorator.ZoomOut();
		}

		/// <summary>
		/// Zooms out from the specified point.
		/// </summary>
		/// <param name="point">The point.</param>
		public void ZoomOutFromPoint(Point? point) {
			if (this.zoomDecorator != null)
				this.zoomDecorator.ZoomOutFromPoint(point);
		}

		/// <summary>
		/// Zooms to fit the current viewable area.
		/// </summary>
		public void ZoomToFit() {
			if (this.zoomDecorator != null)
				this.zoomDecorator.ZoomToFit();
		}

		/// <summary>
		/// Zooms to fit the current viewable area, optionally centering.
		/// </summary>
		/// <param name="centerView">
		/// <c>true</c> if the view should be centered after zooming to fit; otherwise, <c>false</c>.
		/// </param>
		public void ZoomToFit(bool centerView) {
			if (this.zoomDecorator != null)
				this.zoomDecorator.ZoomToFit(centerView);
		}

		/// <summary>
		/// Zooms to fit the current viewable area on the specified orientation axis.
		/// </summary>
		/// <param name="orientation">The orientation.</param>
		public void ZoomToFit(Orientation orientation) {
			if (this.zoomDecorator != null)
				this.zoomDecorator.ZoomToFit(orientation);
		}

		/// <summary>
		/// Zooms to fit the current viewable area on the specified orientation axis, optionally centering the axis.
		/// </summary>
		/// <param name="orientation">The orientation.</param>
		/// <param name="centerView">
		/// <c>true</c> if the view should be centered after zooming to fit on the specified axis; otherwise, <c>false</c>.
		/// </param>
		public void ZoomToFit(Orientation orientation, bool centerView) {
			if (this.zoomDecorator != null)
				this.zoomDecorator.ZoomToFit(orientation, centerView);
		}

		#endregion

		#region Private Methods

		private Double GetDoubleParameter(object o) {
			double? dbl = o as double?;
			if (dbl.HasValue)
				return dbl.Value;
			return 1;
		}

		private static void RegisterCommands() {
			// Commands

			CommandManager.RegisterClassCommandBinding(typeof(ZoomContentControl), new CommandBinding(ZoomContentControlCommands.CenterAndZoomInToPoint, OnCenterAndZoomInToPointExecute));
			CommandManager.RegisterClassCommandBinding(typeof(ZoomContentControl), new CommandBinding(ZoomContentControlCommands.CenterAndZoomOutFromPoint, OnCenterAndZoomOutFromPointExecute));
			CommandManager.RegisterClassCommandBinding(typeof(ZoomContentControl), new CommandBinding(ZoomContentControlCommands.CenterToPoint, OnCenterToPointExecute));
			CommandManager.RegisterClassCommandBinding(typeof(ZoomContentControl), new CommandBinding(ZoomContentControlCommands.LineDown, OnLineDownExecute, OnLineDownCanExecute));
			CommandManager.RegisterClassCommandBinding(typeof(ZoomContentControl), new CommandBinding(ZoomContentControlCommands.LineLeft, OnLineLeftExecute, OnLineLeftCanExecute));
			CommandManager.RegisterClassCommandBinding(typeof(ZoomContentControl), new CommandBinding(ZoomContentControlCommands.LineRight, OnLineRightExecute, OnLineRightCanExecute));
			CommandManager.RegisterClassCommandBinding(typeof(ZoomContentControl), new CommandBinding(ZoomContentControlCommands.LineUp, OnLineUpExecute, OnLineUpCanExecute));
			CommandManager.RegisterClassCommandBinding(typeof(ZoomContentControl), new CommandBinding(ZoomContentControlCommands.PageDown, OnPageDownExecute, OnPageDownCanExecute));
			CommandManager.RegisterClassCommandBinding(typeof(ZoomContentControl), new CommandBinding(ZoomContentControlCommands.PageLeft, OnPageLeftExecute, OnPageLeftCanExecute));
			CommandManager.RegisterClassCommandBinding(typeof(ZoomContentControl), new CommandBinding(ZoomContentControlCommands.PageRight, OnPageRightExecute, OnPageRightCanExecute));
			CommandManager.RegisterClassCommandBinding(typeof(ZoomContentControl), new CommandBinding(ZoomContentControlCommands.PageUp, OnPageUpExecute, OnPageUpCanExecute));
			CommandManager.RegisterClassCommandBinding(typeof(ZoomContentControl), new CommandBinding(ZoomContentControlCommands.ResetView, OnResetViewExecute, OnResetViewCanExecute));
			CommandManager.RegisterClassCommandBinding(typeof(ZoomContentControl), new CommandBinding(ZoomContentControlCommands.StartPanDrag, OnStartPanDragExecute, OnStartPanDragCanExecute));
			CommandManager.RegisterClassCommandBinding(typeof(ZoomContentControl), new CommandBinding(ZoomContentControlCommands.StartZoomDrag, OnStartZoomDragExecute, OnStartZoomDragCanExecute));
			CommandManager.RegisterClassCommandBinding(typeof(ZoomContentControl), new CommandBinding(ZoomContentControlCommands.StartZoomIn, OnStartZoomInExecute, OnStartZoomInCanExecute));
			CommandManager.RegisterClassCommandBinding(typeof(ZoomContentControl), new CommandBinding(ZoomContentControlCommands.StartZoomOut, OnStartZoomOutExecute, OnStartZoomOutCanExecute));
			CommandManager.RegisterClassCommandBinding(typeof(ZoomContentControl), new CommandBinding(ZoomContentControlCommands.StartZoomToRegion, OnStartZoomToRegionExecute, OnStartZoomToRegionCanExecute));
			CommandManager.RegisterClassCommandBinding(typeof(ZoomContentControl), new CommandBinding(ZoomContentControlCommands.ZoomIn, OnZoomInExecute, OnZoomInCanExecute));
			CommandManager.RegisterClassCommandBinding(typeof(ZoomContentControl), new CommandBinding(ZoomContentControlCommands.ZoomInToPoint, OnZoomInToPointExecute, OnZoomInToPointCanExecute));
			CommandManager.RegisterClassCommandBinding(typeof(ZoomContentControl), new CommandBinding(ZoomContentControlCommands.ZoomOut, OnZoomOutExecute, OnZoomOutCanExecute));
			CommandManager.RegisterClassCommandBinding(typeof(ZoomContentControl), new CommandBinding(ZoomContentControlCommands.ZoomOutFromPoint, OnZoomOutFromPointExecute, OnZoomOutFromPointCanExecute));
			CommandManager.RegisterClassCommandBinding(typeof(ZoomContentControl), new CommandBinding(ZoomContentControlCommands.ZoomToFit, OnZoomToFitExecute));
		}

		private static void OnCenterAndZoomInToPointExecute(object sender, ExecutedRoutedEventArgs e) {
			ZoomContentControl zoomContentControl = (ZoomContentControl)sender;
			zoomContentControl.CenterAndZoomInToPoint(e.Parameter as Point?);
			e.Handled = true;
		}

		private static void OnCenterAndZoomOutFromPointExecute(object sender, ExecutedRoutedEventArgs e) {
			ZoomContentControl zoomContentControl = (ZoomContentControl)sender;
			zoomContentControl.CenterAndZoomOutFromPoint(e.Parameter as Point?);
			e.Handled = true;
		}

		private static void OnCenterToPointExecute(object sender, ExecutedRoutedEventArgs e) {
			ZoomContentControl zoomContentControl = (ZoomContentControl)sender;
			zoomContentControl.CenterToPoint(e.Parameter as Point?);
			e.Handled = true;
		}

		private static void OnLineDownCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = true;
			e.Handled = true;
		}

		private static void OnLineDownExecute(object sender, ExecutedRoutedEventArgs e) {
			ZoomContentControl zoomContentControl = (ZoomContentControl)sender;
			zoomContentControl.LineDown(zoomContentControl.GetDoubleParameter(e.Parameter));
			e.Handled = true;
		}

		private static void OnLineLeftCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = true;
			e.Handled = true;
		}

		private static void OnLineLeftExecute(object sender, ExecutedRoutedEventArgs e) {
			ZoomContentControl zoomContentControl = (ZoomContentControl)sender;
			zoomContentControl.LineLeft(zoomContentControl.GetDoubleParameter(e.Parameter));
			e.Handled = true;
		}

		private static void OnLineRightCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = true;
			e.Handled = true;
		}

		private static void OnLineRightExecute(object sender, ExecutedRoutedEventArgs e) {
			ZoomContentControl zoomContentControl = (ZoomContentControl)sender;
			zoomContentControl.LineRight(zoomContentControl.GetDoubleParameter(e.Parameter));
			e.Handled = true;
		}

		private static void OnLineUpCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = true;
			e.Handled = true;
		}

		private static void OnLineUpExecute(object sender, ExecutedRoutedEventArgs e) {
			ZoomContentControl zoomContentControl = (ZoomContentControl)sender;
			zoomContentControl.LineUp(zoomContentControl.GetDoubleParameter(e.Parameter));
			e.Handled = true;
		}

		private static void OnPageDownCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = true;
			e.Handled = true;
		}

		private static void OnPageDownExecute(object sender, ExecutedRoutedEventArgs e) {
			ZoomContentControl zoomContentControl = (ZoomContentControl)sender;
			zoomContentControl.PageDown(zoomContentControl.GetDoubleParameter(e.Parameter));
			e.Handled = true;
		}

		private static void OnPageLeftCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = true;
			e.Handled = true;
		}

		private static void OnPageLeftExecute(object sender, ExecutedRoutedEventArgs e) {
			ZoomContentControl zoomContentControl = (ZoomContentControl)sender;
			zoomContentControl.PageLeft(zoomContentControl.GetDoubleParameter(e.Parameter));
			e.Handled = true;
		}

		private static void OnPageRightCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = true;
			e.Handled = true;
		}

		private static void OnPageRightExecute(object sender, ExecutedRoutedEventArgs e) {
			ZoomContentControl zoomContentControl = (ZoomContentControl)sender;
			zoomContentControl.PageRight(zoomContentControl.GetDoubleParameter(e.Parameter));
			e.Handled = true;
		}

		private static void OnPageUpCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = true;
			e.Handled = true;
		}

		private static void OnPageUpExecute(object sender, ExecutedRoutedEventArgs e) {
			ZoomContentControl zoomContentControl = (ZoomContentControl)sender;
			zoomContentControl.PageUp(zoomContentControl.GetDoubleParameter(e.Parameter));
			e.Handled = true;
		}

		private static void OnResetViewCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = true;
			e.Handled = true;
		}

		private static void OnResetViewExecute(object sender, ExecutedRoutedEventArgs e) {
			ZoomContentControl zoomContentControl = (ZoomContentControl)sender;
			zoomContentControl.ResetView();
			e.Handled = true;
		}

		private static void OnStartPanDragCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = true;
			e.Handled = true;
		}

		private static void OnStartPanDragExecute(object sender, ExecutedRoutedEventArgs e) {
			ZoomContentControl zoomContentControl = (ZoomContentControl)sender;
			zoomContentControl.StartPanDrag();
			e.Handled = true;
		}

		private static void OnStartZoomDragCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = true;
			e.Handled = true;
		}

		private static void OnStartZoomDragExecute(object sender, ExecutedRoutedEventArgs e) {
			ZoomContentControl zoomContentControl = (ZoomContentControl)sender;
			zoomContentControl.StartZoomDrag();
			e.Handled = true;
		}

		private static void OnStartZoomInCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			ZoomContentControl zoomContentControl = (ZoomContentControl)sender;
			e.CanExecute = zoomContentControl.ZoomLevel < zoomContentControl.MaxZoomLevel;
			e.Handled = true;
		}

		private static void OnStartZoomInExecute(object sender, ExecutedRoutedEventArgs e) {
			ZoomContentControl zoomContentControl = (ZoomContentControl)sender;
			zoomContentControl.StartZoomIn();
			e.Handled = true;
		}

		private static void OnStartZoomOutCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			ZoomContentControl zoomContentControl = (ZoomContentControl)sender;
			e.CanExecute = zoomContentControl.ZoomLevel > zoomContentControl.MinZoomLevel;
			e.Handled = true;
		}

		private static void OnStartZoomOutExecute(object sender, ExecutedRoutedEventArgs e) {
			ZoomContentControl zoomContentControl = (ZoomContentControl)sender;
			zoomContentControl.StartZoomOut();
			e.Handled = true;
		}

		private static void OnStartZoomToRegionCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = true;
			e.Handled = true;
		}

		private static void OnStartZoomToRegionExecute(object sender, ExecutedRoutedEventArgs e) {
			ZoomContentControl zoomContentControl = (ZoomContentControl)sender;
			zoomContentControl.StartZoomToRegion();
			e.Handled = true;
		}

		private static void OnZoomInCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			ZoomContentControl zoomContentControl = (ZoomContentControl)sender;
			e.CanExecute = zoomContentControl.ZoomLevel < zoomContentControl.MaxZoomLevel;
			e.Handled = true;
		}

		private static void OnZoomInExecute(object sender, ExecutedRoutedEventArgs e) {
			ZoomContentControl zoomContentControl = (ZoomContentControl)sender;
			zoomContentControl.ZoomIn();
			e.Handled = true;
		}

		private static void OnZoomInToPointCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			ZoomContentControl zoomContentControl = (ZoomContentControl)sender;
			e.CanExecute = zoomContentControl.ZoomLevel < zoomContentControl.MaxZoomLevel;
			e.Handled = true;
		}

		private static void OnZoomInToPointExecute(object sender, ExecutedRoutedEventArgs e) {
			ZoomContentControl zoomContentControl = (ZoomContentControl)sender;
			zoomContentControl.ZoomInToPoint(e.Parameter as Point?);
			e.Handled = true;
		}

		private static void OnZoomOutFromPointCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			ZoomContentControl zoomContentControl = (ZoomContentControl)sender;
			e.CanExecute = zoomContentControl.ZoomLevel > zoomContentControl.MinZoomLevel;
			e.Handled = true;
		}

		private static void OnZoomOutFromPointExecute(object sender, ExecutedRoutedEventArgs e) {
			ZoomContentControl zoomContentControl = (ZoomContentControl)sender;
			zoomContentControl.ZoomOutFromPoint(e.Parameter as Point?);
			e.Handled = true;
		}

		private static void OnZoomOutCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			ZoomContentControl zoomContentControl = (ZoomContentControl)sender;
			e.CanExecute = zoomContentControl.ZoomLevel > zoomContentControl.MinZoomLevel;
			e.Handled = true;
		}

		private static void OnZoomOutExecute(object sender, ExecutedRoutedEventArgs e) {
			ZoomContentControl zoomContentControl = (ZoomContentControl)sender;
			zoomContentControl.ZoomOut();
			e.Handled = true;
		}

		private static void OnZoomToFitExecute(object sender, ExecutedRoutedEventArgs e) {
			ZoomContentControl zoomContentControl = (ZoomContentControl)sender;
			if (e.Parameter is Orientation) zoomContentControl.ZoomToFit((Orientation)e.Parameter);
			else zoomContentControl.ZoomToFit();
			e.Handled = true;
		}

		private static void DefaultCenterPointPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e) {
			ZoomContentControl zoomContentControl = dependencyObject as ZoomContentControl;
			if (zoomContentControl != null)
				zoomContentControl.CoerceValue(ZoomContentControl.CenterPointProperty);
		}

		private static object CoerceCenterPoint(DependencyObject dependencyObject, object value) {
			ZoomContentControl zoomContentControl = dependencyObject as ZoomContentControl;
			if (zoomContentControl != null) {
				Point point = (value != null ? (Point)value : zoomContentControl.DefaultCenterPoint.Value);
				Size childSize = zoomContentControl.ChildSize;
				double locationX = 0d, locationY = 0d;

				if (zoomContentControl.IsVirtualSpaceEnabled) {
					// Keep the point within the content
					locationX = Math.Min(Math.Max(point.X, 0d), childSize.Width);
					locationY = Math.Min(Math.Max(point.Y, 0d), childSize.Height);
				}
				else {
					Size viewportSize = zoomContentControl.ViewportSize;
					double zoomLevel = zoomContentControl.ZoomLevel;

					// Center on an axis where the content fits, otherwise keep the viewport within the content
					if (childSize.Width * zoomLevel < viewportSize.Width)
						locationX = childSize.Width / 2d;
					else {
						double halfViewportWidth = viewportSize.Width / 2d / zoomLevel;
						locationX = Math.Min(Math.Max(point.X, halfViewportWidth), childSize.Width - halfViewportWidth);
					}

					if (childSize.Height * zoomLevel < viewportSize.Height)
						locationY = childSize.Height / 2d;
					else {
						double halfViewportHeight = viewportSize.Height / 2d / zoomLevel;
						locationY = Math.Min(Math.Max(point.Y, halfViewportHeight), childSize.Height - halfViewportHeight);
					}
				}
				return new Point(locationX, locationY);
			}

			return value;
		}

		private static object CoerceDefaultCenterPoint(DependencyObject dependencyObject, object value) {
			ZoomContentControl zoomContentControl = dependencyObject as ZoomContentControl;
			if (zoomContentControl != null) {
				Point? point = (Point?)value;
				Size childSize = zoomContentControl.ChildSize;
				double locationX, locationY;
				if (point != null) {
					// Coerce the value to be within the child's range
					locationX = Math.Min(Math.Max(point.Value.X, 0d), childSize.Width);
					locationY = Math.Min(Math.Max(point.Value.Y, 0d), childSize.Height);
				} else {
					locationX = childSize.Width / 2d;
					locationY = childSize.Height / 2d;
				}
				return new Point(locationX, locationY);
			}

			return value;
		}

		private static void MaxZoomLevelPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e) {
			ZoomContentControl zoomContentControl = dependencyObject as ZoomContentControl;
			if (zoomContentControl != null) {
				zoomContentControl.CoerceValue(ZoomContentControl.DefaultZoomLevelProperty);
				zoomContentControl.CoerceValue(ZoomContentControl.ZoomLevelProperty);
			}
		}

		private static void MinZoomLevelPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e) {
			ZoomContentControl zoomContentControl = dependencyObject as ZoomContentControl;
			if (zoomContentControl != null) {
				zoomContentControl.CoerceValue(ZoomContentControl.MaxZoomLevelProperty);
				zoomContentControl.CoerceValue(ZoomContentControl.DefaultZoomLevelProperty);
				zoomContentControl.CoerceValue(ZoomContentControl.ZoomLevelProperty);
			}
		}

		private static void ViewControlPaneOpacityHoverPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e) {
			ZoomContentControl zoomContentControl = dependencyObject as ZoomContentControl;
			if (zoomContentControl != null)
				zoomContentControl.UpdateViewControlPaneOpacity();
		}

		private static void ViewControlPaneOpacityNormalPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e) {
			ZoomContentControl zoomContentControl = dependencyObject as ZoomContentControl;
			if (zoomContentControl != null)
				zoomContentControl.UpdateViewControlPaneOpacity();
		}

		private static object CoerceMaxZoomLevel(DependencyObject dependencyObject, object value) {
			ZoomContentControl zoomContentControl = dependencyObject as ZoomContentControl;
			if (zoomContentControl != null)
				return Math.Max((double)value, zoomContentControl.MinZoomLevel);
			return value;
		}

		private static object CoerceZoomLevel(DependencyObject dependencyObject, object value) {
			ZoomContentControl zoomContentControl = dependencyObject as ZoomContentControl;
			if (zoomContentControl != null) {
				double zoomLevel = (double)value;
				if (!double.IsNaN(zoomLevel)) {
					// Coerce the value to be within the actual range allowed
					return MathHelper.Range(zoomLevel, zoomContentControl.MinZoomLevel, zoomContentControl.MaxZoomLevel);
				}
				return zoomContentControl.DefaultZoomLevel;
			}

			return value;
		}

		private static void IsVirtualSpaceEnabledPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e) {
			ZoomContentControl zoomContentControl = dependencyObject as ZoomContentControl;
			if (zoomContentControl != null)
				zoomContentControl.CoerceValue(ZoomContentControl.CenterPointProperty);
		}

		// Maintain an internal HasHorizontalItems to best support Style data-triggers within the control templates
		private void OnHorizontalItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			this.HasHorizontalItems = (0 == this.HorizontalItems.Count ? false : true);
		}

		private static void AreDefaultInputBindingsEnabledPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e) {
			ZoomContentControl zoomContentControl = dependencyObject as ZoomContentControl;
			if (zoomContentControl != null)
				zoomContentControl.CreateInputBindings();
		}

		private static void DefaultZoomLevelPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e) {
			ZoomContentControl zoomContentControl = dependencyObject as ZoomContentControl;
			if (zoomContentControl != null)
				zoomContentControl.CoerceValue(ZoomContentControl.ZoomLevelProperty);
		}

		private static void ChildSizePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e) {
			ZoomContentControl zoomContentControl = dependencyObject as ZoomContentControl;
			if (zoomContentControl != null) {
				zoomContentControl.CoerceValue(ZoomContentControl.DefaultCenterPointProperty);
				zoomContentControl.CoerceValue(ZoomContentControl.CenterPointProperty);
			}
		}

		private static void ViewportSizePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e) {
			ZoomContentControl zoomContentControl = dependencyObject as ZoomContentControl;
			if (zoomContentControl != null)
				zoomContentControl.CoerceValue(ZoomContentControl.CenterPointProperty);
		}

		private void OnPanPadPan(object sender, PanEventArgs e) {
			this.Pan(e.XOffset, e.YOffset);
		}

		private void OnViewControlPaneMouseEnter(object sender, MouseEventArgs e) {
			this.UpdateCursor();
			this.UpdateViewControlPaneOpacity();
		}

		private void OnViewControlPaneMouseLeave(object sender, MouseEventArgs e) {
			this.UpdateCursor();
			this.UpdateViewControlPaneOpacity();
		}
		
		private void CreateInputBindings() {
			// Clear existing
			for (int index = this.InputBindings.Count - 1; index >= 0; index--)
				if (this.InputBindings[index] is ZoomContentControl.CustomInputBinding)
					this.InputBindings.RemoveAt(index);

			// Bail early if not applying default input bindings
			if (!this.AreDefaultInputBindingsEnabled)
				return;

			// Mouse
			this.InputBindings.Add(new ZoomContentControl.CustomInputBinding(ZoomContentControlCommands.StartPanDrag, new MouseGesture(MouseAction.LeftClick)));
			this.InputBindings.Add(new ZoomContentControl.CustomInputBinding(ZoomContentControlCommands.StartPanDrag, new MouseGesture(MouseAction.LeftClick, ModifierKeys.Shift)));
			this.InputBindings.Add(new ZoomContentControl.CustomInputBinding(ZoomContentControlCommands.StartZoomIn, new MouseGesture(MouseAction.LeftClick, ModifierKeys.Control)));
			this.InputBindings.Add(new ZoomContentControl.CustomInputBinding(ZoomContentControlCommands.StartZoomOut, new MouseGesture(MouseAction.LeftClick, ModifierKeys.Control | ModifierKeys.Shift)));

			// Mouse Wheel (the system setting scrolls no lines at 0, and a page at a time at -1)
			int wheelScrollLines = SystemParameters.WheelScrollLines;
			if (wheelScrollLines != 0) {
				bool isWheelPaging = (wheelScrollLines < 0);
				double wheelDelta = (isWheelPaging ? 1 : 120 / wheelScrollLines);
				this.InputBindings.Add(new ZoomContentControl.CustomInputBinding(isWheelPaging ? ScrollBar.PageUpCommand : ScrollBar.LineUpCommand, new MouseWheelGesture(MouseWheelAction.WheelUp)) { CommandParameter = wheelDelta });
				this.InputBindings.Add(new ZoomContentControl.CustomInputBinding(isWheelPaging ? ScrollBar.PageDownCommand : ScrollBar.LineDownCommand, new MouseWheelGesture(MouseWheelAction.WheelDown)) { CommandParameter = wheelDelta });
				this.InputBindings.Add(new ZoomContentControl.CustomInputBinding(isWheelPaging ? ScrollBar.PageLeftCommand : ScrollBar.LineLeftCommand, new MouseWheelGesture(MouseWheelAction.WheelUp, ModifierKeys.Shift)) { CommandParameter = wheelDelta });
				this.InputBindings.Add(new ZoomContentControl.CustomInputBinding(isWheelPaging ? ScrollBar.PageRightCommand : ScrollBar.LineRightCommand, new MouseWheelGesture(MouseWheelAction.WheelDown, ModifierKeys.Shift)) { CommandParameter = wheelDelta });
			}
			this.InputBindings.Add(new ZoomContentControl.CustomInputBinding(ZoomContentControlCommands.ZoomInToPoint, new MouseWheelGesture(MouseWheelAction.WheelUp, ModifierKeys.Control)));
			this.InputBindings.Add(new ZoomContentControl.CustomInputBinding(ZoomContentControlCommands.ZoomInToPoint, new MouseWheelGesture(MouseWheelAction.WheelUp, ModifierKeys.Control | ModifierKeys.Shift)));
			this.InputBindings.Add(new ZoomContentControl.CustomInputBinding(ZoomContentControlCommands.ZoomOutFromPoint, new MouseWheelGesture(MouseWheelAction.WheelDown, ModifierKeys.Control)));
			this.InputBindings.Add(new ZoomContentControl.CustomInputBinding(ZoomContentControlCommands.ZoomOutFromPoint, new MouseWheelGesture(MouseWheelAction.WheelDown, ModifierKeys.Control | ModifierKeys.Shift)));
		}

		private InputBinding GetDefaultZoomInputBinding() {
			MouseButtonEventArgs mouseEventArgs = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left);

			for (int index = this.InputBindings.Count - 1; index >= 0; index--) {
				InputBinding inputBinding = this.InputBindings[index];

				if (null == inputBinding.Gesture)
					continue;

				if (null == inputBinding.Command)
					continue;

				if (!inputBinding.Gesture.Matches(this, mouseEventArgs))
					continue;

				return inputBinding;
			}

			return null;
		}

		private bool IsMouseOverScrollContentPresenter(MouseEventArgs e) {
			IScrollInfo scrollInfo = this.zoomDecorator;
			if (scrollInfo != null) {
				Point hitTestPoint = e.GetPosition(this);
				Rect viewControlPaneRect = new Rect(new Point(0, 0), this.RenderSize);

				if (viewControlPaneRect.Contains(hitTestPoint)) {
					ScrollContentPresenter scrollContentPresenter = null;
					HitTestFilterCallback hitTestFilterCallback = delegate(DependencyObject potentialHitTestTarget) {
						if (potentialHitTestTarget is ZoomDecorator)
							return HitTestFilterBehavior.Stop;

						// Stop at the first scroll content presenter
						scrollContentPresenter = potentialHitTestTarget as ScrollContentPresenter;
						if (scrollContentPresenter != null)
							return HitTestFilterBehavior.Stop;

						return HitTestFilterBehavior.Continue;
					};

					if (ZoomContentControl.viewControlPaneCursorHitTestResultCallback == null) {
						ZoomContentControl.viewControlPaneCursorHitTestResultCallback = delegate(HitTestResult result) {
							return HitTestResultBehavior.Stop;
						};
					}

					VisualTreeHelper.HitTest(this, hitTestFilterCallback, ZoomContentControl.viewControlPaneCursorHitTestResultCallback, new PointHitTestParameters(hitTestPoint));

					if (scrollContentPresenter != null)
						return (scrollContentPresenter.TemplatedParent == scrollInfo.ScrollOwner);
				}
			}
			return false;
		}

		private bool IsMouseOverViewControlPane(MouseEventArgs e) {
			if (this.viewControlPane != null) {
				Point hitTestPoint = e.GetPosition(this);
				Rect viewControlPaneRect = new Rect(new Point(0, 0), this.RenderSize);

				if (viewControlPaneRect.Contains(hitTestPoint)) {
					bool isHitTestTargeted = false;
					HitTestResultCallback hitTestResultCallback = delegate(HitTestResult result) {
						if (result.VisualHit == this.viewControlPane) {
							isHitTestTargeted = true;
							return HitTestResultBehavior.Stop;
						}
						if ((result.VisualHit is ZoomDecorator))
							return HitTestResultBehavior.Stop;
						return HitTestResultBehavior.Continue;
					};
					VisualTreeHelper.HitTest(this, null, hitTestResultCallback, new PointHitTestParameters(hitTestPoint));
					return isHitTestTargeted;
				}
			}
			return false;
		}

		private void UpdateDefaultZoomInputBindings() {
			if (this.previousKeyboardFocusParent != null) {
				this.previousKeyboardFocusParent.RemoveHandler(Keyboard.PreviewKeyDownEvent, this.keydownHandler);
				this.previousKeyboardFocusParent.RemoveHandler(Keyboard.PreviewKeyUpEvent, this.keydownHandler);
				this.previousKeyboardFocusParent = null;
			}

			if (!this.IsKeyboardFocusWithin && this.IsMouseOver) {
				// Holding a key modifier?
				this.previousKeyboardFocusParent = VisualTreeHelperExtended.GetRoot(this) as UIElement;
				if (this.previousKeyboardFocusParent != null) {
					this.previousKeyboardFocusParent.AddHandler(Keyboard.PreviewKeyDownEvent, this.keydownHandler);
					this.previousKeyboardFocusParent.AddHandler(Keyboard.PreviewKeyUpEvent, this.keydownHandler);
				}
			}
		}

		private void UpdateViewControlPaneOpacity() {
			DoubleAnimation animation;

			if ((this.viewControlPane != null) && (this.viewControlPane.IsMouseOver)) {
				animation = new DoubleAnimation(this.ViewControlPaneOpacityHover, new Duration(new TimeSpan(0, 0, 0, 0, 200)));
				animation.To = this.ViewControlPaneOpacityHover;
				animation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, 200));
			}
			else {
				animation = new DoubleAnimation();
				animation.To = this.ViewControlPaneOpacityNormal;
				animation.BeginTime = new TimeSpan(0, 0, 0, 0, 400);
				animation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, 200));
			}

			this.BeginAnimation(ZoomContentControl.ViewControlPaneOpacityAnimatedProperty, animation);
		}

		#endregion

		#region CustomInputBinding Class

		private class CustomInputBinding : InputBinding {
			public CustomInputBinding(ICommand command, InputGesture gesture)
				: base(command, gesture) { }
		}

		#endregion
	}
}
