#define CODE_ANALYSIS
    using QuaneniaSoftware.Products;
    using QuaneniaSoftware.Products.Navigation;
    using QuaneniaSoftware.Windows.Data;
#if CODE_ANALYSIS
    using System.Diagnostics.CodeAnalysis;
#endif
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    namespace QuaneniaSoftware.Windows.Controls.Navigation {

        /// <summary>
        /// Represents a decorator that adds zoom scaling and animated panning capabilities to its child elements.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", 
		    Justification = "The contained disposable object is disposed on unload.")]
        [DesignTimeVisible(false)]
        public class ZoomDecorator : Decorator, IScrollInfo {

		    // Specifies a field identifier
			private static readonly DependencyPropertyKey AnchorPointPropertyKey = DependencyProperty.RegisterReadOnly("AnchorPoint", typeof(Point), typeof(ZoomDecorator), new FrameworkPropertyMetadata(default(Point), null, new CoerceValueCallback(CoerceAnchorPoint)));
		    // Specifies a field identifier
			private static readonly DependencyPropertyKey ChildSizePropertyKey = DependencyProperty.RegisterReadOnly("ChildSize", typeof(Size), typeof(ZoomDecorator), new FrameworkPropertyMetadata(default(Size), new PropertyChangedCallback(OnChildSizeChanged)));
		    // Specifies a field identifier
			private static readonly DependencyPropertyKey ViewportSizePropertyKey = DependencyProperty.RegisterReadOnly("ViewportSize", typeof(Size), typeof(ZoomDecorator), new FrameworkPropertyMetadata(default(Size), new PropertyChangedCallback(OnViewportSizeChanged)));

		    // Specifies a field identifier
			public static readonly DependencyProperty AnchorPointProperty = AnchorPointPropertyKey.DependencyProperty;
		    // Specifies a field identifier
			private static readonly DependencyProperty ArePanOffsetsUpdatedOnZoomProperty = DependencyProperty.Register("ArePanOffsetsUpdatedOnZoom", typeof(bool), typeof(ZoomDecorator), new FrameworkPropertyMetadata(true));
		    // Specifies a field identifier
			public static readonly DependencyProperty CenterPointProperty = DependencyProperty.Register("CenterPoint", typeof(Point?), typeof(ZoomDecorator), new FrameworkPropertyMetadata(default(Point?), new PropertyChangedCallback(OnCenterPointChanged), new CoerceValueCallback(CoerceCenterPoint)));
		    // Specifies a field identifier
			public static readonly DependencyProperty ChildSizeProperty = ChildSizePropertyKey.DependencyProperty;
		    // Specifies a field identifier
			public static readonly DependencyProperty DefaultCenterPointProperty = DependencyProperty.Register("DefaultCenterPoint", typeof(Point?), typeof(ZoomDecorator), new FrameworkPropertyMetadata(default(Point?), new PropertyChangedCallback(OnDefaultCenterPointChanged), new CoerceValueCallback(CoerceDefaultCenterPoint)));
		    // Specifies a field identifier
			public static readonly DependencyProperty DefaultZoomLevelProperty = DependencyProperty.Register("DefaultZoomLevel", typeof(double), typeof(ZoomDecorator), new FrameworkPropertyMetadata(1d, new PropertyChangedCallback(OnDefaultZoomLevelChanged)), ValidationHelper.ValidateDoubleIsPositive);
		    // Specifies a field identifier
			private static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(ZoomDecorator), new FrameworkPropertyMetadata(0.0, new PropertyChangedCallback(OnHorizontalOffsetChanged), new CoerceValueCallback(CoerceHorizontalOffset)));
		    // Specifies a field identifier
			public static readonly DependencyProperty HorizontalScrollLineStepProperty = DependencyProperty.Register("HorizontalScrollLineStep", typeof(Unit), typeof(ZoomDecorator), new FrameworkPropertyMetadata(Unit.Pixel(1)), value => Unit.ValidateIsGreaterThan(value, 0));
		    // Specifies a field identifier
			public static readonly DependencyProperty HorizontalScrollPageStepProperty = DependencyProperty.Register("HorizontalScrollPageStep", typeof(Unit), typeof(ZoomDecorator), new FrameworkPropertyMetadata(Unit.Percentage(100)), value => Unit.ValidateIsGreaterThan(value, 0));
		    // Specifies a field identifier
			public static readonly DependencyProperty IsVirtualSpaceEnabledProperty = DependencyProperty.Register("IsVirtualSpaceEnabled", typeof(bool), typeof(ZoomDecorator), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsVirtualSpacedEnabledChanged)));
		    // Specifies a field identifier
			private static readonly DependencyProperty IsZoomedToAnchorProperty = DependencyProperty.Register("IsZoomedToAnchor", typeof(bool), typeof(ZoomDecorator), new FrameworkPropertyMetadata(false));
		    // Specifies a field identifier
			public static readonly DependencyProperty MaxZoomLevelProperty = DependencyProperty.Register("MaxZoomLevel", typeof(double), typeof(ZoomDecorator), new FrameworkPropertyMetadata(10.0, new PropertyChangedCallback(OnMaxZoomLevelChanged), new CoerceValueCallback(CoerceMaxZoomLevel)), value => ValidationHelper.ValidateDoubleIsGreaterThan(value, 0));
		    // Specifies a field identifier
			public static readonly DependencyProperty MinZoomLevelProperty = DependencyProperty.Register("MinZoomLevel", typeof(double), typeof(ZoomDecorator), new FrameworkPropertyMetadata(0.1, new PropertyChangedCallback(OnMinZoomLevelChanged)), value => ValidationHelper.ValidateDoubleIsGreaterThan(value, 0));
		    // Specifies a field identifier
			public static readonly DependencyProperty PanAnimationDurationProperty = DependencyProperty.Register("PanAnimationDuration", typeof(Duration), typeof(ZoomDecorator), new FrameworkPropertyMetadata(new Duration(TimeSpan.FromMilliseconds(150))));
		    // Specifies a field identifier
			private static readonly DependencyProperty PanOffsetXProperty = DependencyProperty.Register("PanOffsetXAnimated", typeof(double), typeof(ZoomDecorator), new FrameworkPropertyMetadata(0.0));
		    // Specifies a field identifier
			private static readonly DependencyProperty PanOffsetYProperty = DependencyProperty.Register("PanOffsetYAnimated", typeof(double), typeof(ZoomDecorator), new FrameworkPropertyMetadata(0.0));
		    // Specifies a field identifier
			private static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset", typeof(double), typeof(ZoomDecorator), new FrameworkPropertyMetadata(0.0, new PropertyChangedCallback(OnVerticalOffsetChanged), new CoerceValueCallback(CoerceVerticalOffset)));
		    // Specifies a field identifier
			public static readonly DependencyProperty VerticalScrollLineStepProperty = DependencyProperty.Register("VerticalScrollLineStep", typeof(Unit), typeof(ZoomDecorator), new FrameworkPropertyMetadata(Unit.Pixel(1)), value => Unit.ValidateIsGreaterThan(value, 0));
		    // Specifies a field identifier
			public static readonly DependencyProperty VerticalScrollPageStepProperty = DependencyProperty.Register("VerticalScrollPageStep", typeof(Unit), typeof(ZoomDecorator), new FrameworkPropertyMetadata(Unit.Percentage(100)), value => Unit.ValidateIsGreaterThan(value, 0));
		    // Specifies a field identifier
			public static readonly DependencyProperty ViewportSizeProperty = ViewportSizePropertyKey.DependencyProperty;
		    // Specifies a field identifier
			public static readonly DependencyProperty ZoomAnimationDurationProperty = DependencyProperty.Register("ZoomAnimationDuration", typeof(Duration), typeof(ZoomDecorator), new FrameworkPropertyMetadata(new Duration(TimeSpan.FromMilliseconds(300))));
		    // Specifies a field identifier
			private static readonly DependencyProperty ZoomLevelAnimatedProperty = DependencyProperty.Register("ZoomLevelAnimated", typeof(double), typeof(ZoomDecorator), new FrameworkPropertyMetadata(1.0, new PropertyChangedCallback(OnZoomLevelAnimatedChanged), new CoerceValueCallback(CoerceZoomLevel)));
		    // Specifies a field identifier
			public static readonly DependencyProperty ZoomLevelProperty = DependencyProperty.Register("ZoomLevel", typeof(double), typeof(ZoomDecorator), new FrameworkPropertyMetadata(double.NaN, new PropertyChangedCallback(OnZoomLevelChanged), new CoerceValueCallback(CoerceZoomLevel)));
		    // Specifies a field identifier
			public static readonly DependencyProperty ZoomStepProperty = DependencyProperty.Register("ZoomStep", typeof(double), typeof(ZoomDecorator), new FrameworkPropertyMetadata(0.1), value => ValidationHelper.ValidateDoubleIsGreaterThan(value, 0));

		    // Specifies a value associated with the storyboards that control the pan animation
		    private Storyboard panStoryboard;

		    // Specifies a value associated with the storyboards that control the zoom animation
		    private Storyboard zoomStoryboard;

		    private QuaneniaLicenseToken licenseToken;

		    // Specifies the nesting depth of deferred updates
		    private int updateCounter;

		    // Specifies the center point at the start of a deferred update
		    private Point originalCenterPoint;

		    // Specifies the zoom level at the start of a deferred update
		    private double originalZoomLevel;

		    // Specifies whether panning is suspended while the center point is adjusted for the zoom anchor
		    private bool isPanningSuspended;

		    // Specifies whether a zoom to a point is in progress
		    private bool isZoomingToPoint;

		    // Specifies whether the scroll offsets and center point are being synchronized
		    private bool isSynchronizingScrollOffsets;

            /// <summary>
            /// Initializes a new instance of the <see cref="ZoomDecorator"/> class.
            /// </summary>
            public ZoomDecorator() : base() {

                // Coerce some default values
                this.CoerceValue(ZoomDecorator.DefaultCenterPointProperty);
                this.CoerceValue(ZoomDecorator.ZoomLevelProperty);

                Binding scaleBinding = new Binding() { Path = new PropertyPath(ZoomDecorator.ZoomLevelAnimatedProperty), Source = this };
                ScaleTransform scaleTransform = new ScaleTransform();
                BindingOperations.SetBinding(scaleTransform, ScaleTransform.ScaleXProperty, scaleBinding);
                BindingOperations.SetBinding(scaleTransform, ScaleTransform.ScaleYProperty, scaleBinding);

                TranslateTransform panOffsetTransform = new TranslateTransform();
                BindingOperations.SetBinding(panOffsetTransform, TranslateTransform.XProperty, new Binding() { Path = new PropertyPath(ZoomDecorator.PanOffsetXProperty), Source = this });
                BindingOperations.SetBinding(panOffsetTransform, TranslateTransform.YProperty, new Binding() { Path = new PropertyPath(ZoomDecorator.PanOffsetYProperty), Source = this });

                TransformGroup transformGroup = new TransformGroup();
                transformGroup.Children.Add(scaleTransform);
                transformGroup.Children.Add(panOffsetTransform);
                this.RenderTransform = transformGroup;

                // Hook the Loaded/Unloaded events of the ZoomDecorator
                this.AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler(OnLoaded));
                this.AddHandler(FrameworkElement.UnloadedEvent, new RoutedEventHandler(OnUnloaded));
            }

		    // Runs when this object is loaded
		    private void OnLoaded(object sender, RoutedEventArgs e)
		    {
			    // Create the license token
			    this.licenseToken = new QuaneniaSoftware.Products.Navigation.NavigationLicenseToken(this);
		    }
		    // Runs when this object is unloaded
		    private void OnUnloaded(object sender, RoutedEventArgs e)
		    {
			    // Dispose the license token, if any
			    if (this.licenseToken != null)
			    {
				    this.licenseToken.Dispose();
				    this.licenseToken = null;
			    }
		    }

		    #region IScrollInfo Members

		    #region CanHorizontallyScroll

		    private bool canHorizontallyScroll;

		    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		    bool IScrollInfo.CanHorizontallyScroll {
			    get { return this.canHorizontallyScroll; }
			    set { this.canHorizontallyScroll = value; }
		    }

            #endregion

    		#region CanVerticallyScroll

		    private bool canVerticallyScroll;

		    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		    bool IScrollInfo.CanVerticallyScroll {
			    get { return this.canVerticallyScroll; }
			    set { this.canVerticallyScroll = value; }
		    }

            #endregion

            #region ExtentHeight

            [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
            double IScrollInfo.ExtentHeight {
                get {
                    double result = 0d;
                    if (this.IsVirtualSpaceEnabled) result += this.ViewportSize.Height;
                    result += this.ChildSize.Height * this.ZoomLevelAnimated;
                    return result;
                }
            }

            #endregion

            #region ExtentWidth

            [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
            double IScrollInfo.ExtentWidth {
                get {
                    double result = 0d;
                    if (this.IsVirtualSpaceEnabled) result += this.ViewportSize.Width;
                    result += this.ChildSize.Width * this.ZoomLevelAnimated;
                    return result;
                }
            }

            #endregion

            #region MakeVisible

            /// <summary>
            /// Forces content to scroll until the coordinate space of a <see cref="Visual"/> object is visible.
            /// </summary>
            /// <param name="visual">The <see cref="Visual"/> that becomes visible.</param>
            /// <param name="rectangle">A bounding rectangle that identifies the coordinate space to make visible.</param>
            /// <returns>The specified rectangle.</returns>
            public Rect MakeVisible(Visual visual, Rect rectangle) {
                return rectangle;
            }

            #endregion

            #region MouseWheelDown

            [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
            void IScrollInfo.MouseWheelDown() {}

            #endregion

            #region MouseWheelLeft

            [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
            void IScrollInfo.MouseWheelLeft() {}

            #endregion

            #region MouseWheelRight

            [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
            void IScrollInfo.MouseWheelRight() {}

            #endregion

            #region MouseWheelUp

            [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
            void IScrollInfo.MouseWheelUp() {}

            #endregion

            #region ScrollOwner

            private ScrollViewer scrollOwner;

            [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
            ScrollViewer IScrollInfo.ScrollOwner {
                get { return this.scrollOwner; }
                set { this.scrollOwner = value; }
            }

            #endregion

            #region SetHorizontalOffset

            [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
            void IScrollInfo.SetHorizontalOffset(double offset) { this.HorizontalOffset = offset; }

            #endregion

            #region SetVerticalOffset

            [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
            void IScrollInfo.SetVerticalOffset(double offset) { this.VerticalOffset = offset; }

            #endregion

            #region ViewportHeight

            [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
            double IScrollInfo.ViewportHeight { get { return this.ViewportSize.Height; } }

            #endregion

			#region ViewportWidth

			[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
			double IScrollInfo.ViewportWidth { get { return this.ViewportSize.Width; } }

			#endregion

            #endregion

            #region ArePanOffsetsUpdatedOnZoom

            private bool ArePanOffsetsUpdatedOnZoom {
                get { return (bool)this.GetValue(ZoomDecorator.ArePanOffsetsUpdatedOnZoomProperty);  }
                set { this.SetValue(ZoomDecorator.ArePanOffsetsUpdatedOnZoomProperty, value); }
            }

            #endregion

            #region AnchorPoint

            /// <summary>
            /// Gets or sets the relative location of the anchor point used when zooming.
            /// </summary>
            /// <value>A <see cref="Windows.Point"/> that specifies the relative location of the anchor point used when zooming.</value>
            /// <remarks>This is a dependency property.</remarks>
            public Point AnchorPoint {
                get { return (Point)this.GetValue(ZoomDecorator.AnchorPointProperty); }
                private set { this.SetValue(ZoomDecorator.AnchorPointPropertyKey, value); }
            }
            
            private static object CoerceAnchorPoint(DependencyObject source, object value) {
                // Ensure that the point does not reside outside the actual child content
                ZoomDecorator elementDecorator = source as ZoomDecorator;
                if (elementDecorator != null) {
                    Point transitionPoint = (Point)value;
                    Size childSize = elementDecorator.ChildSize;
                    
                    double x = Math.Min(Math.Max(transitionPoint.X, 0), childSize.Width);
                    double y = Math.Min(Math.Max(transitionPoint.Y, 0), childSize.Height);
                    return new Point(x, y);
                }
                return value;
            }

            #endregion
            
            #region BeginUpdate

            /// <summary>
            /// Begins a deferred update in which multiple changes to this <see cref="ZoomDecorator"/> can occur.
            /// </summary>
            /// <remarks><para>Calls to <see cref="BeginUpdate"/> and <see cref="EndUpdate()"/> may be nested, and changes 
            /// will not occur until all nested calls to <see cref="EndUpdate()"/> have completed.</para>
            /// </remarks>
            public void BeginUpdate() {
                this.updateCounter = Math.Min(Int32.MaxValue - 1, this.updateCounter + 1);
                if (this.updateCounter == 1) {
                    this.originalCenterPoint = this.CenterPoint.Value;
                    this.originalZoomLevel = this.ZoomLevel;
                }
            }

            #endregion

            #region CenterAndZoomInToPoint

            /// <overloads>
            /// Centers the view to the specified point and zooms in one iteration.
            /// </overloads>
            /// <summary>
            /// Centers the view to the specified point and zooms in one iteration.
            /// </summary>
            /// <param name="point">The center point to use for the view, or <c>null</c> to use the mouse position.</param>
            [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "InTo")]
            public void CenterAndZoomInToPoint(Point? point) {
                if (point == null) point = Mouse.GetPosition(this.Child ?? this);
                this.BeginUpdate();
                try {
                    this.CenterPoint = point.Value;
                    this.ZoomLevel += this.ZoomStep;
                }
                finally {
                    this.EndUpdate();
                }
            }

            #endregion

            #region CenterAndZoomOutFromPoint
            
            /// <summary>
            /// Centers the view to the specified point and zooms out one iteration.
            /// </summary>
            /// <param name="point">The center point to use for the view, or <c>null</c> to use the mouse position.</param>
            public void CenterAndZoomOutFromPoint(Point? point) {
                if (point == null) point = Mouse.GetPosition(this.Child ?? this);
                this.BeginUpdate();
                try {
                    this.CenterPoint = point.Value;
                    this.ZoomLevel -= this.ZoomStep;
                }
                finally {
                    this.EndUpdate();
                }
            }

            #endregion

            #region CenterAndEnsureZoomLevel

            /// <summary>
            /// Centers the view to the specified point and ensures that the zoom level is at least the specified value.
            /// </summary>
            /// <param name="minimumZoomLevel">The minimum zoom level.</param>
            /// <param name="point">The center point to use for the view.</param>
            internal void CenterAndEnsureZoomLevel(double minimumZoomLevel, Point point) {
                this.CenterAndEnsureZoomLevel(minimumZoomLevel, point, null);
            }

            /// <summary>
            /// Centers the view to the specified point and ensures that the zoom level is at least the specified value.
            /// </summary>
            /// <param name="minimumZoomLevel">The minimum zoom level.</param>
            /// <param name="point">The center point to use for the view.</param>
            /// <param name="relativeTo">The element to which the point is relative, or <c>null</c> if it is relative to the child content.</param>
            internal void CenterAndEnsureZoomLevel(double minimumZoomLevel, Point point, UIElement relativeTo) {
                // Translate the point to the child content, if necessary
                if (relativeTo != null) {
                    UIElement target = this.Child;
                    if (target == null) target = this;
                    point = relativeTo.TranslatePoint(point, target);
                }

                this.BeginUpdate();
                try {
                    this.CenterPoint = point;
                    if (this.ZoomLevel < minimumZoomLevel) this.ZoomLevel = minimumZoomLevel;
                }
                finally {
                    this.EndUpdate(false);
                }
            }

            #endregion
            
            #region CenterPoint

            /// <summary>
            /// Gets or sets the relative location within the zoomed child content to center the view.
            /// </summary>
            /// <value>A <see cref="Windows.Point"/> that specifies the relative location within the zoomed child content to center the view, or <c>null</c> if the point is undefined.</value>
            /// <remarks>This is a dependency property.</remarks>
            public Point? CenterPoint {
                get { return (Point?)this.GetValue(ZoomDecorator.CenterPointProperty); }
                set { this.SetValue(ZoomDecorator.CenterPointProperty, value); }
            }
            
            private static object CoerceCenterPoint(DependencyObject source, object value) {
                // Ensure that the point does not reside outside the actual child content
                ZoomDecorator elementDecorator = source as ZoomDecorator;
                if (elementDecorator != null) {
                    // Use the default center point if none is specified
                    Point point = (value != null ? (Point)value : elementDecorator.DefaultCenterPoint.Value);
                    Size childSize = elementDecorator.ChildSize;
                    double x = 0d;
                    double y = 0d;

                    if (elementDecorator.IsVirtualSpaceEnabled) {
                        x = Math.Min(Math.Max(point.X, 0), childSize.Width);
                        y = Math.Min(Math.Max(point.Y, 0), childSize.Height);
                    }
                    else {
                        double zoomLevel = elementDecorator.ZoomLevelAnimated;
                        Size viewportSize = elementDecorator.ViewportSize;

                        // Center content that is narrower than the viewport, otherwise keep the view within the content
                        if (childSize.Width * zoomLevel < viewportSize.Width)
                            x = childSize.Width / 2;
                        else {
                            double halfWidth = viewportSize.Width / 2 / zoomLevel;
                            x = Math.Min(Math.Max(point.X, halfWidth), childSize.Width - halfWidth);
                        }

                        // Center content that is shorter than the viewport, otherwise keep the view within the content
                        if (childSize.Height * zoomLevel < viewportSize.Height)
                            y = childSize.Height / 2;
                        else {
                            double halfHeight = viewportSize.Height / 2 / zoomLevel;
                            y = Math.Min(Math.Max(point.Y, halfHeight), childSize.Height - halfHeight);
                        }
                    }
                    return new Point(x, y);
                }
                return value;
            }

            #endregion

            #region CenterPointToMiddle

            /// <summary>
            /// Centers the view for both the horizontal and vertical orientations.
            /// </summary>
            public void CenterView() {
			    // Update the scroll offset
			    this.BeginUpdate();

			    try {
				    //
				    // Center the view
				    //
				    Size size = this.ChildSize;
				    this.CenterPoint = new Point(size.Width / 2, size.Height / 2);
			    }
			    finally {
				    this.EndUpdate();
			    }
            }

            /// <summary>
            /// Centers the view to the middle of the child for the specified orientation.
            /// </summary>
            /// <param name="orientation">The <see cref="Orientation"/> to use.</param>
            public void CenterView(Orientation orientation) {
			    // Update the scroll offset
			    this.BeginUpdate();

			    try {
				    //
				    // Center the view
				    //
				    Size size = this.ChildSize;
				    if (Orientation.Vertical == orientation) {
					    Point? point = this.CenterPoint;
					    this.CenterPoint = new Point(point.Value.X, size.Height / 2);
				    }
				    else {
					    Point? point = this.CenterPoint;
					    this.CenterPoint = new Point(size.Width / 2, point.Value.Y);
				    }
			    }
			    finally {
				    this.EndUpdate();
			    }
            }

            #endregion

            #region CenterPointToPoint

            /// <overloads>
            /// Centers the view to the specified point.
            /// </overloads>
            /// <summary>
            /// Centers the view to the specified point.
            /// </summary>
            /// <param name="point">The center point to use for the view, or <c>null</c> to use the mouse position.</param>
            public void CenterToPoint(Point? point) {
                if (point == null) point = Mouse.GetPosition(this.Child ?? this);
                this.CenterPoint = point.Value;
            }

            #endregion

            #region Child

            /// <summary>
            /// Gets or sets the single child element of the <see cref="ZoomDecorator"/>.
            /// </summary>
            /// <value>The single child element of the <see cref="ZoomDecorator"/>.</value>
            public override UIElement Child {
                get { return base.Child; }
                set { base.Child = value; }
            }

            #endregion

			#region ChildSize

            /// <summary>
            /// Gets the size of the unzoomed child content.
            /// </summary>
            /// <value>The <see cref="Size"/> of the unzoomed child content.</value>
            /// <remarks>This is a dependency property.</remarks>
			public Size ChildSize {
				get { return  (Size)this.GetValue(ZoomDecorator.ChildSizeProperty); }
				private set { this.SetValue(ZoomDecorator.ChildSizePropertyKey, value); }
			}

            #endregion
            
            #region DefaultCenterPoint
            
            /// <summary>
            /// Gets or sets the relative location within the unzoomed child content to center the view by default.
            /// </summary>
            /// <value>A <see cref="Windows.Point"/> that specifies the relative location within the unzoomed child content to center the view by default, or <c>null</c> to use the middle of the child content.</value>
            /// <remarks>This is a dependency property.</remarks>
            public Point? DefaultCenterPoint {
                get { return (Point?)this.GetValue(ZoomDecorator.DefaultCenterPointProperty); }
                set { this.SetValue(ZoomDecorator.DefaultCenterPointProperty, value); }
            }
            
            private static object CoerceDefaultCenterPoint(DependencyObject source, object value) {
                // Ensure that the point does not reside outside the actual child content
                ZoomDecorator elementDecorator = source as ZoomDecorator;
                if (elementDecorator != null) {
                    Point? point = value as Point?;
                    Size childSize = elementDecorator.ChildSize;
                    
                    if (point != null) {
                        double x = Math.Min(Math.Max(point.Value.X, 0), childSize.Width);
                        double y = Math.Min(Math.Max(point.Value.Y, 0), childSize.Height);
                        return new Point(x, y);
                    }

                    // Default the center point to the middle of the child content
                    return new Point(childSize.Width / 2, childSize.Height / 2);
                }
               return value;
            }

            #endregion
            
            #region DefaultZoomLevel

            /// <summary>
            /// Gets or sets the default <see cref="ZoomLevel"/>.
            /// </summary>
            /// <value>The value of <see cref="ZoomLevel"/> to use by default.</value>
            /// <remarks>This is a dependency property.</remarks>
            public double DefaultZoomLevel {
                get { return (double)this.GetValue(ZoomDecorator.DefaultZoomLevelProperty); }
                set { this.SetValue(ZoomDecorator.DefaultZoomLevelProperty, value); }
            }

            #endregion

            #region EndUpdate

            /// <overloads>
            /// Ends a deferred update in which multiple changes to this <see cref="ZoomDecorator"/> can occur.
            /// </overloads>
            /// <summary>
            /// Ends an animated deferred update in which multiple changes to this <see cref="ZoomDecorator"/> can occur.
            /// </summary>
            /// <remarks><para>Calls to <see cref="BeginUpdate"/> and <c>EndUpdate()</c> may be nested, and changes 
            /// will not occur until all nested calls to <c>EndUpdate()</c> have completed.</para>
            /// </remarks>
            public void EndUpdate() {
                this.EndUpdate(true);    // default animate to true
            }

            /// <summary>
            /// Ends a deferred update in which multiple changes to this <see cref="ZoomDecorator"/> can occur.
            /// </summary>
            /// <param name="animate">Whether the changes should be animated.</param>
            /// <remarks><para>Calls to <see cref="BeginUpdate"/> and <see cref="EndUpdate(Boolean)"/> may be nested, and changes 
            /// will not occur until all nested calls to <see cref="EndUpdate(Boolean)"/> have completed.</para>
            /// </remarks>
            public void EndUpdate(bool animate) {
                if (this.updateCounter <= 0) return;
                this.updateCounter = Math.Max(0, this.updateCounter - 1);
                if (this.updateCounter != 0) return;

                bool centerPointChanged = (this.originalCenterPoint != this.CenterPoint);
                bool zoomLevelChanged = (this.originalZoomLevel != this.ZoomLevel);

                //
                // Apply the update, animated if requested
                //
                if (centerPointChanged && zoomLevelChanged) {
                    // Pan along with the zoom and don't update the pan offsets from the zoom
                    this.AnimatePanning(animate, this.ZoomLevel, this.ZoomAnimationDuration);
                    this.AnimateZoomLevel(animate, false, false);
                }
                else if (centerPointChanged)
                    this.AnimatePanning(animate);
                else if (zoomLevelChanged)
                    this.AnimateZoomLevel(animate);
            }

            #endregion

            #region HorizontalOffset

            /// <summary>
            /// Gets or sets the horizontal scrolling offset.
            /// </summary>
            /// <value>A <see cref="Double"/> that specifies the horizontal scrolling offset.</value>
            /// <remarks>This is a dependency property.</remarks>
            public double HorizontalOffset {
                get { return (double)this.GetValue(ZoomDecorator.HorizontalOffsetProperty); }
                set { this.SetValue(ZoomDecorator.HorizontalOffsetProperty, value); }
            }

            private static object CoerceHorizontalOffset(DependencyObject source, object value) {
                // Ensure that the offset is not negative and not outside the bounds of the child
                IScrollInfo scrollInfo = source as IScrollInfo;
                if (scrollInfo != null) {
                    //
                    // The following logic is similar to the scrolling behavior within ScrollViewer.SetHorizontalOffset
                    //
                    return (MathHelper.Range((double)value, 0d, Math.Max(0, scrollInfo.ExtentWidth - scrollInfo.ViewportWidth)));
                }
                return value;
            }

            /// <summary>
 			/// Gets or sets the amount to scroll horizontally, in units measured by the horizontal axis of the view, when a scroll down event occurs.
            /// </summary>
            /// <value>The amount to scroll horizontally, in units measured by the horizontal axis of the view.</value>
            /// <remarks>This is a dependency property.</remarks>
            public Unit HorizontalScrollLineStep {
                get { return (Unit)this.GetValue(ZoomDecorator.HorizontalScrollLineStepProperty); }
                set { this.SetValue(ZoomDecorator.HorizontalScrollLineStepProperty, value); }
            }

            /// <summary>
            /// Gets or sets the amount to scroll horizontally, in units measured by the horizontal axis of the view, when a scroll down page event occurs.
            /// </summary>
            /// <value>The amount to scroll horizontally, in units measured by the horizontal axis of the view.</value>
            /// <remarks>This is a dependency property.</remarks>
            public Unit HorizontalScrollPageStep {
                get { return (Unit)this.GetValue(ZoomDecorator.HorizontalScrollPageStepProperty); }
                set { this.SetValue(ZoomDecorator.HorizontalScrollPageStepProperty, value); }
            }
            #endregion

            #region IsVirtualSpaceEnabled

            /// <summary>
            /// Gets or sets whether the virtual space around the <see cref="ZoomDecorator"/> child is enabled.
            /// </summary>
            /// <value><c>true</c> if the virtual space around the <see cref="ZoomDecorator"/> child is enabled; otherwise, <c>false</c>. The default is <c>false</c>.</value>
            /// <remarks>This is a dependency property.</remarks>
            public bool IsVirtualSpaceEnabled {
                get { return (bool)this.GetValue(ZoomDecorator.IsVirtualSpaceEnabledProperty); }
                set { this.SetValue(ZoomDecorator.IsVirtualSpaceEnabledProperty, value); }
            }

            #endregion

            #region IsZoomedToAnchor
            
            private bool IsZoomedToAnchor {
                get { return (bool)this.GetValue(ZoomDecorator.IsZoomedToAnchorProperty);  }
                set { this.SetValue(ZoomDecorator.IsZoomedToAnchorProperty, value); }
            }
            
            #endregion

            #region LineDown

            /// <overloads>
            /// Scrolls down within the content by the specified factor.
            /// </overloads>
            /// <summary>
            /// Scrolls down within the content by <see cref="VerticalScrollLineStep"/>.
            /// </summary>
            public void LineDown() { this.LineDown(1); }

            /// <summary>
            /// Scrolls down within content by the specified factor.
            /// </summary>
            /// <param name="factor">The scale factor, or <c>1.0</c> to use the default.</param>
            public void LineDown(double factor) {
                if (factor <= 0) throw new ArgumentOutOfRangeException("factor", SR.GetString(SRName.ExZoomDecoratorFactorOutOfRange));
                this.VerticalOffset = this.VerticalOffset + (this.VerticalScrollLineStep.GetPixels(this.ViewportSize.Height) * factor);
            }
            #endregion

			#region LineLeft

            /// <overloads>
            /// Scrolls left within the content by the specified factor.
            /// </overloads>
            /// <summary>
            /// Scrolls left within the content by <see cref="HorizontalScrollLineStep"/>.
            /// </summary>
            public void LineLeft() { this.LineLeft(1); }

            /// <summary>
            /// Scrolls left within the content by the specified factor.
            /// </summary>
            /// <param name="factor">The scale factor, or <c>1.0</c> to use the default.</param>
            public void LineLeft(double factor) {
                if (factor <= 0) throw new ArgumentOutOfRangeException("factor", SR.GetString(SRName.ExZoomDecoratorFactorOutOfRange));
                this.HorizontalOffset = this.HorizontalOffset - (this.HorizontalScrollLineStep.GetPixels(this.ViewportSize.Width) * factor);
            }
            #endregion

            #region LineRight

            /// <overloads>
            /// Scrolls right within the content by the specified factor.
            /// </overloads>
            /// <summary>
            /// Scrolls right within the content by <see cref="HorizontalScrollLineStep"/>.
            /// </summary>
            public void LineRight() { this.LineRight(1); }

            /// <summary>
            /// Scrolls right within the content by the specified factor.
            /// </summary>
            /// <param name="factor">The scale factor, or <c>1.0</c> to use the default.</param>
            public void LineRight(double factor) {
                if (factor <= 0) throw new ArgumentOutOfRangeException("factor", SR.GetString(SRName.ExZoomDecoratorFactorOutOfRange));
                this.HorizontalOffset = this.HorizontalOffset + (this.HorizontalScrollLineStep.GetPixels(this.ViewportSize.Width) * factor);
            }
            #endregion

            #region LineUp

            /// <overloads>
            /// Scrolls up within the content by the specified factor.
            /// </overloads>
            /// <summary>
            /// Scrolls up within the content by <see cref="VerticalScrollLineStep"/>.
            /// </summary>
            public void LineUp() { this.LineUp(1); }

            /// <summary>
            /// Scrolls up within the content by the specified factor.
            /// </summary>
            /// <param name="factor">The scale factor, or <c>1.0</c> to use the default.</param>
			[SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "LineUp")]
            public void LineUp(double factor) {
                if (factor <= 0) throw new ArgumentOutOfRangeException("factor", SR.GetString(SRName.ExZoomDecoratorFactorOutOfRange));
                this.VerticalOffset = this.VerticalOffset - (this.VerticalScrollLineStep.GetPixels(this.ViewportSize.Height) * factor);
            }
            #endregion

            #region MaxZoomLevel

            /// <summary>
            /// Gets or sets the maximum zoom level.
            /// </summary>
            /// <value>The maximum zoom level to allow.</value>
            /// <remarks>This is a dependency property.</remarks>
            public double MaxZoomLevel {
                get { return (double)this.GetValue(ZoomDecorator.MaxZoomLevelProperty); }
                set { this.SetValue(ZoomDecorator.MaxZoomLevelProperty, value); }
            }

            private static object CoerceMaxZoomLevel(DependencyObject source, object value) {
                // Ensure that the value is not below the minimum value
                ZoomDecorator elementDecorator = source as ZoomDecorator;
                if (elementDecorator != null) {
                    return Math.Max((double)value, elementDecorator.MinZoomLevel);
                }
                return value;
            }

			/// <summary>
			/// Gets or sets the minimum zoom level.
			/// </summary>
			/// <value>The minimum zoom level to allow.</value>
			/// <remarks>This is a dependency property.</remarks>
			public double MinZoomLevel {
				get { return (double)this.GetValue(ZoomDecorator.MinZoomLevelProperty); }
				set { this.SetValue(ZoomDecorator.MinZoomLevelProperty, value); }
			}

            #endregion

            #region PageDowm

            public void PageDown() { this.PageDown(1); }

            public void PageDown(double factor) {
                if (factor <= 0) throw new ArgumentOutOfRangeException("factor", SR.GetString(SRName.ExZoomDecoratorFactorOutOfRange));
                this.VerticalOffset = this.VerticalOffset + (this.VerticalScrollPageStep.GetPixels(this.ViewportSize.Height) * factor);
            }

            #endregion

            #region PageLeft

            public void PageLeft() { this.PageLeft(1); }

            public void PageLeft(double factor) {
                if (factor <= 0) throw new ArgumentOutOfRangeException("factor", SR.GetString(SRName.ExZoomDecoratorFactorOutOfRange));
                this.HorizontalOffset = this.HorizontalOffset - (this.HorizontalScrollPageStep.GetPixels(this.ViewportSize.Width) * factor);
            }

            #endregion

            #region PageRight

            public void PageRight() { this.PageRight(1); }

            public void PageRight(double factor) {
                if (factor <= 0) throw new ArgumentOutOfRangeException("factor", SR.GetString(SRName.ExZoomDecoratorFactorOutOfRange));
                this.HorizontalOffset = this.HorizontalOffset + (this.HorizontalScrollPageStep.GetPixels(this.ViewportSize.Width) * factor);
            }

            #endregion

            #region PageUp

            public void PageUp() { this.PageUp(1); }

            public void PageUp(double factor) {
                if (factor <= 0) throw new ArgumentOutOfRangeException("factor", SR.GetString(SRName.ExZoomDecoratorFactorOutOfRange));
                this.VerticalOffset = this.VerticalOffset - (this.VerticalScrollPageStep.GetPixels(this.ViewportSize.Height) * factor);
            }

            #endregion

            #region Pan

            /// <summary>
            /// Pans the zoom content by the specified offset amounts.
            /// </summary>
			[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "y")]
			[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "x")]
            public void Pan(double xOffset, double yOffset) {
                this.BeginUpdate();
                try {
                    this.HorizontalOffset += xOffset;
                    this.VerticalOffset += yOffset;
                }
                finally {
                    this.EndUpdate();
                }
            }

            #endregion

            #region PanAnimationDuration

            /// <summary>
            /// Gets or sets the duration of the pan animations.
            /// </summary>
            /// <value>The <see cref="Duration"/> of the pan animations.</value>
            /// <remarks><para>Specify a <c>null</c> <see cref="Duration"/> to disable the pan animations.</para>
            /// <para>This is a dependency property.</para>
            /// </remarks>
            public Duration PanAnimationDuration {
                get { return (Duration)this.GetValue(ZoomDecorator.PanAnimationDurationProperty); }
                set { this.SetValue(ZoomDecorator.PanAnimationDurationProperty, value); }
            }
            #endregion

            #region PanOffsetXAnimated

            private double PanOffsetXAnimated {
                get { return (double)this.GetValue(ZoomDecorator.PanOffsetXProperty); }
                set { this.SetValue(ZoomDecorator.PanOffsetXProperty, value); }
            }

            #endregion

            #region PanOffsetYAnimated

            private double PanOffsetYAnimated {
                get { return (double)this.GetValue(ZoomDecorator.PanOffsetYProperty); }
                set { this.SetValue(ZoomDecorator.PanOffsetYProperty, value); }
            }

            #endregion

            #region ShowAboutWindow

            /// <summary>
            /// Shows the about window.
            /// </summary>
            public void ShowAboutWindow() {
                if (this.licenseToken != null) this.licenseToken.ShowAboutWindow();
            }

            #endregion

            #region ResetView

            /// <summary>
            /// Resets the view to the default center point and zoom level.
            /// </summary>
            public void ResetView() {
                this.BeginUpdate();
                try {
                    this.CenterPoint = this.DefaultCenterPoint;
                    this.ZoomLevel = this.DefaultZoomLevel;
                }
                finally {
                    this.EndUpdate();
                }
            }

            #endregion
            
            #region VerticalOffset

            /// <summary>
            /// Gets or sets the vertical scrolling offset.
            /// </summary>
            /// <value>A <see cref="Double"/> that specifies the vertical scrolling offset.</value>
            /// <remarks>This is a dependency property.</remarks>
            public double VerticalOffset {
                get { return (double)this.GetValue(ZoomDecorator.VerticalOffsetProperty); }
                set { this.SetValue(ZoomDecorator.VerticalOffsetProperty, value); }
            }

            private static object CoerceVerticalOffset(DependencyObject source, object value) {
                // Ensure that the offset is not negative and not outside the bounds of the child
                IScrollInfo scrollInfo = source as IScrollInfo;
                if (scrollInfo != null) {
                    //
                    // The following logic is similar to the scrolling behavior within ScrollViewer.SetVerticalOffset
                    //
                    return (MathHelper.Range((double)value, 0d, Math.Max(0, scrollInfo.ExtentHeight - scrollInfo.ViewportHeight)));
                }
                return value;
            }

            /// <summary>
 			/// Gets or sets the amount to scroll vertically, in units measured by the vertical axis of the view, when a scroll down event occurs.
            /// </summary>
            /// <value>The amount to scroll vertically, in units measured by the vertical axis of the view.</value>
            /// <remarks>This is a dependency property.</remarks>
            public Unit VerticalScrollLineStep {
                get { return (Unit)this.GetValue(ZoomDecorator.VerticalScrollLineStepProperty); }
                set { this.SetValue(ZoomDecorator.VerticalScrollLineStepProperty, value); }
            }

            /// <summary>
            /// Gets or sets the amount to scroll vertically, in units measured by the vertical axis of the view, when a scroll down page event occurs.
            /// </summary>
            /// <value>The amount to scroll vertically, in units measured by the vertical axis of the view.</value>
            /// <remarks>This is a dependency property.</remarks>
            public Unit VerticalScrollPageStep {
                get { return (Unit)this.GetValue(ZoomDecorator.VerticalScrollPageStepProperty); }
                set { this.SetValue(ZoomDecorator.VerticalScrollPageStepProperty, value); }
            }
            #endregion

			#region ViewportSize

            /// <summary>
            /// Gets the size of the viewport.
            /// </summary>
            /// <value>The <see cref="Size"/> of the viewport.</value>
            /// <remarks>This is a dependency property.</remarks>
			public Size ViewportSize {
				get { return  (Size)this.GetValue(ZoomDecorator.ViewportSizeProperty); }
				private set { this.SetValue(ZoomDecorator.ViewportSizePropertyKey, value); }
			}

			#endregion

            #region ZoomAnimationDuration

            /// <summary>
            /// Gets or sets the duration of the zoom level animation.
            /// </summary>
            /// <value>The <see cref="Duration"/> of the zoom level animation.</value>
            /// <remarks><para>Specify a <c>null</c> <see cref="Duration"/> to disable the zoom level animation.</para>
            /// <para>This is a dependency property.</para>
            /// </remarks>
            public Duration ZoomAnimationDuration {
                get { return (Duration)this.GetValue(ZoomDecorator.ZoomAnimationDurationProperty); }
                set { this.SetValue(ZoomDecorator.ZoomAnimationDurationProperty, value); }
            }

            #endregion
            
            #region ZoomIn

            /// <overloads>
            /// Zooms in one iteration of <see cref="ZoomLevel"/> and optionally centers around the specified zoom point.
            /// </overloads>
            /// <summary>
            /// Zooms in one iteration of <see cref="ZoomLevel"/>.
            /// </summary>
            public void ZoomIn() {
                this.ZoomLevel += this.ZoomStep;
            }

            /// <summary>
            /// Zooms in one iteration of <see cref="ZoomLevel"/> and anchors the zoom at the specified zoom point.
            /// </summary>
            /// <param name="point">The anchor point to use for the zoom, or <c>null</c> to use the mouse position.</param>
            [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "InTo")]
            public void ZoomInToPoint(Point? point) {
                if (point == null) point = Mouse.GetPosition((this.Child ?? (UIElement)this));

                double currentValue = this.ZoomLevel;
                double newValue = Math.Min(currentValue + this.ZoomStep, this.MaxZoomLevel);
                
                // Only zoom if the zoom level changes
                if (currentValue != newValue) {
                    this.isZoomingToPoint = true;
                    try {
                        this.AnchorPoint = point.Value;
                        this.ZoomLevel = newValue;
                    }
                    finally {
                        this.isZoomingToPoint = false;
                        this.AnimateZoomLevel(true, true);
                    }
                }
            }

            #endregion

            #region ZoomLevel

            /// <summary>
            /// Gets or sets the zoom level.
            /// </summary>
            /// <value>The zoom level.</value>
            /// <remarks>This is a dependency property.</remarks>
            public double ZoomLevel {
                get { return (double)this.GetValue(ZoomDecorator.ZoomLevelProperty); }
                set { this.SetValue(ZoomDecorator.ZoomLevelProperty, value); }
            }

            private static object CoerceZoomLevel(DependencyObject source, object value) {
                // Use the default zoom level if undefined, otherwise keep the value within the allowed range
                ZoomDecorator elementDecorator = source as ZoomDecorator;
                if (elementDecorator != null) {
                    double zoomLevel = (double)value;
                    if (double.IsNaN(zoomLevel))
                        return elementDecorator.DefaultZoomLevel;
                    return MathHelper.Range(zoomLevel, elementDecorator.MinZoomLevel, elementDecorator.MaxZoomLevel);
                }
                return value;
            }

            #endregion
            
            #region ZoomLevelAnimated

            private double ZoomLevelAnimated {
                get { return (double)this.GetValue(ZoomDecorator.ZoomLevelAnimatedProperty); }
                set { this.SetValue(ZoomDecorator.ZoomLevelAnimatedProperty, value); }
            }

            #endregion

            #region ZoomOut

            /// <overloads>
            /// Zooms out one iteration of <see cref="ZoomLevel"/> and optionally centers around the specified zoom point.
            /// </overloads>
            /// <summary>
            /// Zooms out one iteration of <see cref="ZoomLevel"/>.
            /// </summary>
            public void ZoomOut() {
                this.ZoomLevel -= this.ZoomStep;
            }

            /// <summary>
            /// Zooms out one iteration of <see cref="ZoomLevel"/> and anchors the zoom at the specified zoom point.
            /// </summary>
            /// <param name="point">The anchor point to use for the zoom, or <c>null</c> to use the mouse position.</param>
            public void ZoomOutFromPoint(Point? point) {
                if (point == null) point = Mouse.GetPosition((this.Child ?? (UIElement)this));

                double currentValue = this.ZoomLevel;
                double newValue = Math.Max(currentValue - this.ZoomStep, this.MinZoomLevel);
                
                // Only zoom if the zoom level changes
                if (currentValue != newValue) {
                    this.isZoomingToPoint = true;
                    try {
                        this.AnchorPoint = point.Value;
                        this.ZoomLevel = newValue;
                    }
                    finally {
                        this.isZoomingToPoint = false;
                        this.AnimateZoomLevel(true, true);
                    }
                }
            }

            #endregion

            #region ZoomStep

            /// <summary>
            /// Gets or sets the value to add/subtract from the <see cref="ZoomLevel"/> on each iteration of <see cref="ZoomIn"/> or <see cref="ZoomOut"/>.
            /// </summary>
            /// <value>The value to add/subtract from the <see cref="ZoomLevel"/> on each iteration of <see cref="ZoomIn"/> or <see cref="ZoomOut"/>.</value>
            /// <remarks>This is a dependency property.</remarks>
            public double ZoomStep {
                get { return (double)this.GetValue(ZoomDecorator.ZoomStepProperty); }
                set { this.SetValue(ZoomDecorator.ZoomStepProperty, value); }
            }

            #endregion

            #region ZoomToFit

            /// <summary>
            /// Sets the zoom level to make the content fit within the viewport area in both dimensions.
            /// </summary>
            public void ZoomToFit() { this.ZoomToFit(true); }

            /// <summary>
            /// Sets the zoom level to make the content fit within the viewport area in both dimensions and optionally center the view.
            /// </summary>
            public void ZoomToFit(bool centerView) {
                this.BeginUpdate();
                try {
                    if (centerView) this.CenterView();
                    this.ZoomLevel = this.GetZoomLevelForFitting(null);
                }
                finally {
                    this.EndUpdate();
                }
            }

            /// <overloads>
            /// Sets the zoom level to make the content fit within the viewport area in the specified dimension.
            /// </overloads>
            /// <summary>
            /// Sets the zoom level to make the content fit within the viewport area in the specified dimension.
            /// </summary>
            public void ZoomToFit(Orientation orientation) { this.ZoomToFit(orientation, true); }

            /// <summary>
            /// Sets the zoom level to make the content fit within the viewport area in the specified dimension and optionally center the view.
            /// </summary>
            public void ZoomToFit(Orientation orientation, bool centerView) {
                this.BeginUpdate();
                try {
                    if (centerView) this.CenterView(orientation);
                    this.ZoomLevel = this.GetZoomLevelForFitting(orientation);
                }
                finally {
                    this.EndUpdate();
                }
            }

            #endregion

            #region GetZoomLevelForFitting

            private double GetZoomLevelForFitting(Orientation? orientation) {
				Size childSize = this.ChildSize;
				Size viewportSize = this.ViewportSize;

                // Without virtual space, include the area taken by the scroll bars of the parent scroll viewer
                if (!this.IsVirtualSpaceEnabled) {
                    ScrollViewer scrollViewer = LogicalTreeHelper.GetParent(this) as ScrollViewer;
                    if (scrollViewer != null) {
                        if (scrollViewer.ComputedVerticalScrollBarVisibility != Visibility.Collapsed)
                            viewportSize.Width += SystemParameters.VerticalScrollBarWidth;
                        if (scrollViewer.ComputedHorizontalScrollBarVisibility != Visibility.Collapsed)
                            viewportSize.Height += SystemParameters.HorizontalScrollBarHeight;
                    }
                }
                
                double horizontal = childSize.Width == 0 ? 1 : viewportSize.Width / childSize.Width;
                double vertical = childSize.Height == 0 ? 1 : viewportSize.Height / childSize.Height;
                if (orientation == null)
                    return Math.Min(horizontal, vertical);
                return orientation.Value == Orientation.Vertical ? vertical : horizontal;
            }

            #endregion

            #region OnChildSizeChanged

            private static void OnChildSizeChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
                ZoomDecorator decorator = source as ZoomDecorator;
                if (decorator != null) {

                    // Re-coerce some properties
                    decorator.CoerceValue(ZoomDecorator.AnchorPointProperty);
                    decorator.CoerceValue(ZoomDecorator.DefaultCenterPointProperty);
                    decorator.CoerceValue(ZoomDecorator.CenterPointProperty);

                    // Update the scroll offsets and pan offsets
                    decorator.SynchronizeScrollOffsets(true);
                    decorator.AnimatePanning(false);

                    // Invalidate the scrolling info
                    if (decorator.scrollOwner != null) decorator.scrollOwner.InvalidateScrollInfo();
                }
            }

            #endregion

            #region OnCenterPointChanged

            private static void OnCenterPointChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
                ZoomDecorator decorator = source as ZoomDecorator;
                if (decorator != null) {
                    decorator.SynchronizeScrollOffsets(true);
                    decorator.AnimatePanning(true);
                }
            }

            #endregion

            #region OnDefaultCenterPointChanged

            private static void OnDefaultCenterPointChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
                ZoomDecorator decorator = source as ZoomDecorator;
                if (decorator != null) decorator.CoerceValue(ZoomDecorator.CenterPointProperty);
            }

            #endregion

            #region OnDefaultZoomLevelChanged

            private static void OnDefaultZoomLevelChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
                ZoomDecorator decorator = source as ZoomDecorator;
                if (decorator != null) decorator.CoerceValue(ZoomDecorator.ZoomLevelProperty);
            }

            #endregion

            #region OnHorizontalOffsetChanged

            private static void OnHorizontalOffsetChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
                //
                // Update the center point and invalidate the scrolling info
                //
                ZoomDecorator decorator = source as ZoomDecorator;
                if (decorator != null) {
                    decorator.SynchronizeScrollOffsets(false);
                    if (decorator.scrollOwner != null) decorator.scrollOwner.InvalidateScrollInfo();
                }
            }

            #endregion

            #region OnIsVirtualSpacedEnabledChanged

            private static void OnIsVirtualSpacedEnabledChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
                //
                // Re-coerce the center point, update the offsets and invalidate the scrolling info
                //
                ZoomDecorator decorator = source as ZoomDecorator;
                if (decorator != null) {
                    decorator.CoerceValue(ZoomDecorator.CenterPointProperty);
                    decorator.SynchronizeScrollOffsets(true);
                    decorator.AnimatePanning(false);
                    if (decorator.scrollOwner != null) decorator.scrollOwner.InvalidateScrollInfo();
                }
            }

            #endregion

            #region OnMaxZoomLevelChanged

            private static void OnMaxZoomLevelChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
                ZoomDecorator decorator = source as ZoomDecorator;
                if (decorator != null) {
                    decorator.CoerceValue(ZoomDecorator.DefaultZoomLevelProperty);
                    decorator.CoerceValue(ZoomDecorator.ZoomLevelProperty);
                    decorator.CoerceValue(ZoomDecorator.ZoomLevelAnimatedProperty);
                }
            }

            #endregion

            #region OnMinZoomLevelChanged

            private static void OnMinZoomLevelChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
                ZoomDecorator decorator = source as ZoomDecorator;
                if (decorator != null) {
                    decorator.CoerceValue(ZoomDecorator.MaxZoomLevelProperty);
                    decorator.CoerceValue(ZoomDecorator.DefaultZoomLevelProperty);
                    decorator.CoerceValue(ZoomDecorator.ZoomLevelProperty);
                    decorator.CoerceValue(ZoomDecorator.ZoomLevelAnimatedProperty);
                }
            }

            #endregion

            #region OnVerticalOffsetChanged

            private static void OnVerticalOffsetChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
                // 
                // Update the center point and invalidate the scrolling info
                //
                ZoomDecorator decorator = source as ZoomDecorator;
                if (decorator != null) {
                    decorator.SynchronizeScrollOffsets(false);
                    if (decorator.scrollOwner != null) decorator.scrollOwner.InvalidateScrollInfo();
                }
            }

            #endregion

            #region OnViewportSizeChanged

            private static void OnViewportSizeChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
                //
                // Re-coerce the center point, update the offsets and invalidate the scrolling info
                //
                ZoomDecorator decorator = source as ZoomDecorator;
                if (decorator != null) {
                    decorator.CoerceValue(ZoomDecorator.CenterPointProperty);
                    decorator.SynchronizeScrollOffsets(true);
                    decorator.AnimatePanning(false);
                    if (decorator.scrollOwner != null) decorator.scrollOwner.InvalidateScrollInfo();
                }
            }

            #endregion

            #region OnZoomLevelAnimatedChanged

            private static void OnZoomLevelAnimatedChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
                ZoomDecorator decorator = source as ZoomDecorator;
                if (decorator != null) {
                    if (decorator.IsZoomedToAnchor) {
                        //
                        // Adjust the center point so that the anchor point stays in place
                        //
                        decorator.isPanningSuspended = true;
                        try {
                            double x = (decorator.CenterPoint.Value.X - decorator.AnchorPoint.X) * ((double)e.OldValue / (double)e.NewValue);
                            double y = (decorator.CenterPoint.Value.Y - decorator.AnchorPoint.Y) * ((double)e.OldValue / (double)e.NewValue);
                            decorator.CenterPoint = new Point(
                                decorator.AnchorPoint.X + x,
                                decorator.AnchorPoint.Y + y
                                );
                        }
                        finally {
                            decorator.isPanningSuspended = false;
                        }
                    }
                    else
                        decorator.CoerceValue(ZoomDecorator.CenterPointProperty);

                    // Update the pan offsets, if allowed
                    if (decorator.ArePanOffsetsUpdatedOnZoom) decorator.AnimatePanning(false);

                    // Update the scroll offsets and invalidate the scrolling info
                    decorator.SynchronizeScrollOffsets(true);
                    if (decorator.scrollOwner != null) decorator.scrollOwner.InvalidateScrollInfo();
                }
            }

            #endregion

            #region OnZoomLevelChanged

            private static void OnZoomLevelChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
                ZoomDecorator decorator = source as ZoomDecorator;
                if (decorator != null) decorator.AnimateZoomLevel(true);
            }

            #endregion

            #region SynchronizeScrollOffsets

            /// <summary>
            /// Synchronizes the scroll offsets with the center point.
            /// </summary>
            /// <param name="updateOffsets"><c>true</c> to update the scroll offsets from the center point; <c>false</c> to update the center point from the scroll offsets.</param>
            private void SynchronizeScrollOffsets(bool updateOffsets) {
                // Prevent reentrancy
                if (this.isSynchronizingScrollOffsets) return;
                this.isSynchronizingScrollOffsets = true;

                try {
                    double zoomLevel = this.ZoomLevelAnimated;
                    Size viewportSize = this.ViewportSize;

                    if (updateOffsets) {
                        // Update the horizontal offset from the center point
                        double horizontalOffset = 0d;
                        if (this.IsVirtualSpaceEnabled)
                            horizontalOffset = this.CenterPoint.Value.X * zoomLevel;
                        else if (this.ChildSize.Width * zoomLevel >= viewportSize.Width)
                            horizontalOffset = this.CenterPoint.Value.X * zoomLevel - viewportSize.Width / 2;
                        if (this.HorizontalOffset != horizontalOffset) this.HorizontalOffset = horizontalOffset;

                        // Update the vertical offset from the center point
                        double verticalOffset = 0d;
                        if (this.IsVirtualSpaceEnabled)
                            verticalOffset = this.CenterPoint.Value.Y * zoomLevel;
                        else if (this.ChildSize.Height * zoomLevel >= viewportSize.Height)
                            verticalOffset = this.CenterPoint.Value.Y * zoomLevel - viewportSize.Height / 2;
                        if (this.VerticalOffset != verticalOffset) this.VerticalOffset = verticalOffset;
                    }
                    else {
                        // Update the center point from the scroll offsets
                        double x;
                        if (this.IsVirtualSpaceEnabled)
                            x = this.HorizontalOffset / zoomLevel;
                        else
                            x = (this.HorizontalOffset + viewportSize.Width / 2) / zoomLevel;

                        double y;
                        if (this.IsVirtualSpaceEnabled)
                            y = this.VerticalOffset / zoomLevel;
                        else
                            y = (this.VerticalOffset + viewportSize.Height / 2) / zoomLevel;

                        Point centerPoint = this.CenterPoint.Value;
                        if ((centerPoint.X != x) || (centerPoint.Y != y))
                            this.CenterPoint = new Point(x, y);
                    }
                }
                finally {
                    this.isSynchronizingScrollOffsets = false;
                }
            }

            #endregion

            #region AnimatePanning

            /// <summary>
            /// Animates the panning of the child content based on the <see cref="CenterPoint"/> property.
            /// </summary>
            /// <param name="animate">Whether the change should be animated.</param>
            private void AnimatePanning(bool animate) {
                this.AnimatePanning(animate, this.ZoomLevelAnimated, this.PanAnimationDuration);
            }
            
            /// <summary>
            /// Animates the panning of the child content based on the <see cref="CenterPoint"/> property.
            /// </summary>
            /// <param name="animate">Whether the change should be animated.</param>
            /// <param name="zoomLevel">The zoom level to set.</param>
            /// <param name="duration">The animation duration to use.</param>
            private void AnimatePanning(bool animate, double zoomLevel, Duration duration) {
                // Skip while the center point is adjusted for the zoom anchor or within a deferred update
                if ((this.isPanningSuspended) || (this.updateCounter != 0)) return;

                // Reuse the storyboard, removing old content
                if (this.panStoryboard == null) this.panStoryboard = new Storyboard();
                else this.panStoryboard.Children.Clear();

                // Compute pan offsets based on current values
                double panOffsetX = (ChildSize.Width / 2 - this.CenterPoint.Value.X) * zoomLevel - (ViewportSize.Width / 2) * (zoomLevel - 1);
                if (double.IsNaN(panOffsetX)) panOffsetX = 0;
                double panOffsetY = (ChildSize.Height / 2 - this.CenterPoint.Value.Y) * zoomLevel - (ViewportSize.Height / 2) * (zoomLevel - 1);
                if (double.IsNaN(panOffsetY)) panOffsetY = 0;
        
                // Animate, if specified
                if ((animate) && (this.IsInitialized) && (duration.HasTimeSpan) && (duration.TimeSpan.TotalMilliseconds > 0)) {

                    // Animate horizontal offset
                    DoubleAnimation anim1 = new DoubleAnimation(this.PanOffsetXAnimated, panOffsetX, duration, FillBehavior.HoldEnd);
                    Storyboard.SetTargetProperty(anim1, new PropertyPath(ZoomDecorator.PanOffsetXProperty));
                    this.panStoryboard.Children.Add(anim1);

                    // Animate vertical offset
                    DoubleAnimation anim2 = new DoubleAnimation(this.PanOffsetYAnimated, panOffsetY, duration, FillBehavior.HoldEnd);
                    Storyboard.SetTargetProperty(anim2, new PropertyPath(ZoomDecorator.PanOffsetYProperty));
                    this.panStoryboard.Children.Add(anim2);
                }

                if (this.panStoryboard.Children.Count != 0) {
                    // Start the series of animations
                    this.panStoryboard.Begin(this, HandoffBehavior.SnapshotAndReplace, false);
                }
                else {
                    // Clear any animations
                    this.BeginAnimation(ZoomDecorator.PanOffsetXProperty, null);
                    this.BeginAnimation(ZoomDecorator.PanOffsetYProperty, null);

                    // Set the animated values (live immediately without animation)
                    this.PanOffsetXAnimated = panOffsetX;
                    this.PanOffsetYAnimated = panOffsetY;
                }
            }

            #endregion

            #region AnimateZoomLevel

            /// <summary>
            /// Animates the zoom level.
            /// </summary>
            /// <param name="animate">Whether the change should be animated.</param>
            private void AnimateZoomLevel(bool animate) {
                this.AnimateZoomLevel(animate, false, true);
            }

            /// <summary>
            /// Animates the zoom level.
            /// </summary>
            /// <param name="animate">Whether the change should be animated.</param>
            /// <param name="zoomToAnchor">Whether the zoom should keep the anchor point in place.</param>
            private void AnimateZoomLevel(bool animate, bool zoomToAnchor) {
                this.AnimateZoomLevel(animate, zoomToAnchor, true);
            }

            /// <summary>
            /// Animates the zoom level.
            /// </summary>
            /// <param name="animate">Whether the change should be animated.</param>
            /// <param name="zoomToAnchor">Whether the zoom should keep the anchor point in place.</param>
            /// <param name="updatePanOffsets">Whether the pan offsets should be updated while zooming.</param>
            private void AnimateZoomLevel(bool animate, bool zoomToAnchor, bool updatePanOffsets) {
                // Skip while zooming to a point or within a deferred update
                if ((this.isZoomingToPoint) || (this.updateCounter != 0)) return;

                // Reuse the storyboard, removing old content
                if (this.zoomStoryboard == null) this.zoomStoryboard = new Storyboard();
                else this.zoomStoryboard.Children.Clear();

                double zoomLevel = this.ZoomLevel;

                if ((animate) && (this.IsInitialized)) {
                    Duration duration = this.ZoomAnimationDuration;
                    if ((duration.HasTimeSpan) && (duration.TimeSpan.TotalMilliseconds > 0)) {

                        // Animate zoom level
                        DoubleAnimation anim1 = new DoubleAnimation(zoomLevel, duration, FillBehavior.HoldEnd);
                        Storyboard.SetTargetProperty(anim1, new PropertyPath(ZoomDecorator.ZoomLevelAnimatedProperty));
                        this.zoomStoryboard.Children.Add(anim1);

                        // Keep the anchor point in place for the duration of the animation
                        if (zoomToAnchor) {
                            BooleanAnimationUsingKeyFrames bab = new BooleanAnimationUsingKeyFrames();
                            bab.KeyFrames.Add(new DiscreteBooleanKeyFrame(true, KeyTime.FromPercent(0)));
                            bab.KeyFrames.Add(new DiscreteBooleanKeyFrame(false, KeyTime.FromPercent(1)));
                            Storyboard.SetTargetProperty(bab, new PropertyPath(ZoomDecorator.IsZoomedToAnchorProperty));
                            this.zoomStoryboard.Children.Add(bab);
                        }

                        // Disable pan offset updates for the duration of the animation
                        if (!updatePanOffsets) {
                            BooleanAnimationUsingKeyFrames bab = new BooleanAnimationUsingKeyFrames();
                            bab.KeyFrames.Add(new DiscreteBooleanKeyFrame(false, KeyTime.FromPercent(0)));
                            bab.KeyFrames.Add(new DiscreteBooleanKeyFrame(true, KeyTime.FromPercent(1)));
                            Storyboard.SetTargetProperty(bab, new PropertyPath(ZoomDecorator.ArePanOffsetsUpdatedOnZoomProperty));
                            this.zoomStoryboard.Children.Add(bab);
                        }
                    }
                }

                if (this.zoomStoryboard.Children.Count != 0) {
                    // Start the series of animations
                    this.zoomStoryboard.Begin(this, HandoffBehavior.SnapshotAndReplace, false);
                }
                else {
                    // Clear any animations and apply the zoom level immediately
                    this.BeginAnimation(ZoomDecorator.IsZoomedToAnchorProperty, null);
                    if (zoomToAnchor) this.IsZoomedToAnchor = true;

                    this.BeginAnimation(ZoomDecorator.ArePanOffsetsUpdatedOnZoomProperty, null);
                    if (!updatePanOffsets) this.ArePanOffsetsUpdatedOnZoom = false;

                    this.BeginAnimation(ZoomDecorator.ZoomLevelAnimatedProperty, null);
                    this.ZoomLevelAnimated = zoomLevel;

                    if (!updatePanOffsets) this.ArePanOffsetsUpdatedOnZoom = true;
                    if (zoomToAnchor) this.IsZoomedToAnchor = false;
                }
            }

            #endregion

            #region ArrangeOverride

            protected override Size ArrangeOverride(Size finalSize) {
				// Compare the new viewport size to the existing one, and update the value if different
				if (this.ViewportSize != finalSize) {
					this.SetValue(ZoomDecorator.ViewportSizePropertyKey, finalSize);

				}

				// Center the content based on the child size and final arrangement area
				Size childSize = new Size();
				UIElement child = this.Child;
				if (child != null) {
					Size desiredSize = child.DesiredSize;
					double width = desiredSize.Width;
					double height = desiredSize.Height;
					double left = ((finalSize.Width - width) / 2);
					double top = ((finalSize.Height - height) / 2);
					child.Arrange(new Rect(left, top, width, height));
					childSize = child.RenderSize;
				}

				// Compare the new child size to the existing one, and update the value if different
				if (this.ChildSize != childSize) {
					this.SetValue(ZoomDecorator.ChildSizePropertyKey, childSize);

				}

				return finalSize;
            }

            #endregion

            #region MeasureOverride

            protected override Size MeasureOverride(Size availableSize) {
				// Measure the child and set the resultant size
				Size desiredSize;
				UIElement child = this.Child;
				if (child != null) {
					child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
					desiredSize = child.DesiredSize;
				}
				else
					desiredSize = new Size();

				// Fill the available area, but use the desired size where infinity is specified
				double width = (desiredSize.Width);
				if (!double.IsInfinity(availableSize.Width)) width = availableSize.Width;

				double height = (desiredSize.Height);
				if (!double.IsInfinity(availableSize.Height)) height = availableSize.Height;
				
				return new Size(width, height);
			}

			#endregion    
        }
    }
