/*
 * Hosts a web browser built by a renderer factory inside a WPF dialog, where the user navigates to
 * a page and marks a visible rectangle through an owned cover window. Setting Source sends a
 * ValueReference through the DataReferenceChain, whose FileLocationChanged event calls ChangeMedia
 * to navigate. Each Navigated event is deferred to the dispatcher and handled by WeHaveArrived,
 * which writes the reached page back into Source, creates the cover once and restores the scroll
 * position. BrowserBounds holds the scroll offset and viewport in unscaled units, while
 * VisibleRectangle is multiplied by WebZoneModern.DpiFactor. The shared _ignoreUpdate flag stops
 * the dialog's own writes from re-running the change callbacks.
 */
namespace Daltemex.Presentation.Design
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Threading.Tasks;
    using Daltemex.Common;
    using Daltemex.Data;
    using Daltemex.Presentation.Data;
    using Daltemex.Presentation.Zones;
    using Daltemex.Presentation.Zones.Resources.Web;
    using TimeSpan = System.TimeSpan;
    using Thread = System.Threading.Thread;
    using Daltemex.Presentation.Design.Controls;

    public partial class WebBrowserModernDialog : Window
    {
        /// <summary>
        /// Holds the page as a data reference; a change not made by the dialog itself starts
        /// resolution and navigation.
        /// </summary>
        public static readonly DependencyProperty SourceProperty;
        /// <summary>
        /// The top-left corner is the browser scroll position and the size is the viewport; setting
        /// it scrolls the browser and resizes the window unless _ignoreUpdate is set.
        /// </summary>
        public static readonly DependencyProperty BrowserBoundsProperty;
        /// <summary>
        /// Expressed in units multiplied by DpiFactor; each change is copied to the cover window.
        /// </summary>
        public static readonly DependencyProperty VisibleRectangleProperty;

        /// <summary>
        /// Used as the scroll bar thickness when sizing the window and the viewport.
        /// </summary>
        private const double ScrollBarSize = 17;

        /// <summary>
        /// Set to true only around the dialog's own writes to Source and BrowserBounds, so their
        /// callbacks skip navigation, scrolling and window resizing, then reset to false.
        /// </summary>
        private bool _ignoreUpdate = false;
        private Size _documentDesiredSize;
        /// <summary>
        /// Created on the first arrival when HideSelectionWindow is false and otherwise stays null,
        /// so every method that uses it checks for null first.
        /// </summary>
        private WebCoverWindow _cover;
        private readonly ValueReferenceConverter _sourceConverter;
        private readonly DataReferenceChain _dataReferenceResolver;
        private UIElement _browserVisual;
        private System.Windows.Controls.Control _ctrlTextBox;
        private IBrowserController _browserController;

        /// <summary>
        /// Registers the three properties; BrowserBounds defaults to Rect.Empty and
        /// VisibleRectangle defaults to an 800 by 600 area at the origin.
        /// </summary>
        static WebBrowserModernDialog()
        {
            Type pageWindowType = typeof( WebBrowserModernDialog );

            SourceProperty = DependencyProperty.Register( "Source", typeof( IDataReference ), pageWindowType,
                                                          new UIPropertyMetadata( null, SourcePropertyChanged ) );
            BrowserBoundsProperty = DependencyProperty.Register( "BrowserBounds", typeof( Rect ), pageWindowType,
                                                                 new UIPropertyMetadata( Rect.Empty, BrowserBoundsPropertyChanged ) );
            VisibleRectangleProperty = DependencyProperty.Register( "VisibleRectangle", typeof( Rect ), pageWindowType,
                                                                    new UIPropertyMetadata( new Rect( 0, 0, 800, 600 ), VisibleRectanglePropertyChanged ) );
        }

        public WebBrowserModernDialog( WebRendererType webRenderer )
        {
            InitializeComponent();

            WebRendererFactory rendererFactory = new WebRendererFactory();
            rendererFactory.BackgroundColor = Brushes.Black;

            // BuildBrowser fills _browserController and _browserVisual through ref parameters, and
            // every later line in the constructor depends on both.
            rendererFactory.BuildBrowser( webRenderer, ref _browserController, ref _browserVisual, rendererFactory.BackgroundColor );

            // DataProvider reads and writes through this converter, so it depends on the resource
            // having this type.
            _sourceConverter = Resources[ "ValueReferenceConverter" ] as ValueReferenceConverter;

            // This runs BrowserBoundsPropertyChanged, which scrolls to the origin and sizes the
            // window around an 800 by 600 viewport.
            BrowserBounds = new Rect( 0, 0, 800, 600 );

            // The resolver starts with no provider; the DataProvider setter supplies one later.
            _dataReferenceResolver = new DataReferenceChain( null );
            _dataReferenceResolver.FileLocationChanged += DataReferenceResolver_FileLocationChanged;

            // Add support for keyboard navigation.
            CommandBindings.Add( new CommandBinding( NavigationCommands.BrowseBack, ExecuteBrowseBack, CanExecuteBrowseBack ) );
            CommandBindings.Add( new CommandBinding( NavigationCommands.BrowseForward, ExecuteBrowseForward, CanExecuteBrowseForward ) );

            // Put in the renderable browser html image.
            _browserHost.Child = _browserVisual;

            // Add the navigated event so we will know when we arrived.
            _browserController.Navigated += Browser_Navigated;

            // Hide the scroll bars while we wait for the browser to load.
            _browserController.UpdateScrollbarVisibility( true );

            // Focus setup waits for Loaded; the handler unsubscribes itself so it runs only once.
            Loaded += WebBrowserModernDialog_Loaded;
        }

        public IDataReference Source
        {
            get { return ( IDataReference )GetValue( SourceProperty ); }
            set { SetValue( SourceProperty, value ); }
        }

        public Rect BrowserBounds
        {
            get { return ( Rect )GetValue( BrowserBoundsProperty ); }
            set { SetValue( BrowserBoundsProperty, value ); }
        }

        public Rect VisibleRectangle
        {
            get { return ( Rect )GetValue( VisibleRectangleProperty ); }
            set { SetValue( VisibleRectangleProperty, value ); }
        }

        public bool HideSelectionWindow { get; set; }

        /// <summary>
        /// The setter passes the same provider to the converter and to the resolver so both resolve
        /// against one source, while the getter reads only the converter.
        /// </summary>
        public IDataSourceProvider DataProvider
        {
            get { return _sourceConverter.Provider; }
            set
            {
                _sourceConverter.Provider = value;
                _dataReferenceResolver.DataSourceProvider = value;
            }
        }

        /// <summary>
        /// Saves the final scroll position and viewport into BrowserBounds, then clamps
        /// VisibleRectangle to that viewport in scaled units. Example with DpiFactor 1.5 and a
        /// bounds width of 600: the limit is 900, so a cover X of 1000 becomes 900 and the width
        /// becomes min(coverWidth, 0) = 0.
        /// </summary>
        protected override void OnClosing( CancelEventArgs e )
        {
            base.OnClosing( e );

            // GetScrollPosition also stops the browser before it reads the position.
            Point currentScrollPosition = GetScrollPosition();              // Get the last scroll position.
            Size scrollBarSize = GetScrollBarSize();                        // Get the scroll bar size.

            _ignoreUpdate = true;                                           // Don't mess with the zone settings.
            // The viewport is the render size minus the scroll bars reported by GetScrollBarSize,
            // so the saved size excludes any visible scroll bar.
            BrowserBounds = new Rect( currentScrollPosition,
                                      new Size( _browserVisual.RenderSize.Width - scrollBarSize.Width,
                                                _browserVisual.RenderSize.Height - scrollBarSize.Height ) );
            _ignoreUpdate = false;

            if( _cover != null )
            {
                double x = Math.Min( BrowserBounds.Width * WebZoneModern.DpiFactor, _cover.VisibleRectangle.X );
                double width = Math.Min( _cover.VisibleRectangle.Width, BrowserBounds.Width * WebZoneModern.DpiFactor - x );

                double y = Math.Min( BrowserBounds.Height * WebZoneModern.DpiFactor, _cover.VisibleRectangle.Y );
                double height = Math.Min( _cover.VisibleRectangle.Height, BrowserBounds.Height * WebZoneModern.DpiFactor - y );

                VisibleRectangle = new Rect( x, y, width, height );
            }
            else
            {
                // Without a cover, the whole viewport becomes the visible area. Example with
                // DpiFactor 1.25: bounds (10, 20, 600, 400) give (12.5, 25, 750, 500).
                VisibleRectangle = new Rect( BrowserBounds.X * WebZoneModern.DpiFactor, BrowserBounds.Y * WebZoneModern.DpiFactor,
                                             BrowserBounds.Width * WebZoneModern.DpiFactor, BrowserBounds.Height * WebZoneModern.DpiFactor );
            }
        }

        /// <summary>
        /// The resolver is cleared and unsubscribed first, so a late file location cannot navigate
        /// a closed browser, and Navigated is removed before Stop and Close.
        /// </summary>
        protected override void OnClosed( EventArgs e )
        {
            base.OnClosed( e );

            _dataReferenceResolver.ClearAll();
            _dataReferenceResolver.FileLocationChanged -= DataReferenceResolver_FileLocationChanged;

            if( _browserController != null )
            {
                // Remove us as a subscriber to Navigated.
                _browserController.Navigated -= Browser_Navigated;

                // Cancel any content changes that are in progress.
                _browserController.Stop();

                // Close it down.
                _browserController.Close();

                // Sometimes the ActiveX can terminate before the main application.
                // This causes a first chance exception to be thrown but everything
                // still seems to work ok. A delay here appears to solve this problem.
                Thread.Sleep( 500 );
            }
        }

        /// <summary>
        /// Keeps the cover window placed over the browser while the dialog moves.
        /// </summary>
        protected override void OnLocationChanged( EventArgs e )
        {
            base.OnLocationChanged( e );
            UpdateCoverLocation();
        }

        /// <summary>
        /// Runs ResizePopup on every arrange, so the visible rectangle and the cover size follow
        /// the browser's rendered size.
        /// </summary>
        protected override Size ArrangeOverride( Size arrangeBounds )
        {
            Size returnBounds = base.ArrangeOverride( arrangeBounds );

			ResizePopup();

            return returnBounds;
        }

        /// <summary>
        /// The async lambda waits 200 ms after load and then returns keyboard focus to the editor
        /// stored by Editor_Loaded.
        /// </summary>
        private void WebBrowserModernDialog_Loaded( object sender, RoutedEventArgs e )
        {
            Loaded -= WebBrowserModernDialog_Loaded;

            // HACK - Putting this into a callback so it will occur after the window
            // appears to give the user something to look at
            this.Dispatcher.BeginInvoke(
                (Action)( async () =>
                {
                    await Task.Delay( 200 );

                    // HACK - Window "steals" focus even when not modal, even when Focusable=false and ShowActivated=false - need these silly lines in order to actually give focus back to this control
                    Keyboard.ClearFocus();
                    Keyboard.Focus( _ctrlTextBox );
                } ),
                null );
        }

        /// <summary>
        /// Navigation commands go straight to the controller; WeHaveArrived calls
        /// InvalidateRequerySuggested so these commands are enabled or disabled again after each
        /// page.
        /// </summary>
        private void ExecuteBrowseBack( object sender, ExecutedRoutedEventArgs e )
        {
            if( _browserController != null )
            {
                _browserController.GoBack();
            }
        }

        /// <summary>
        /// When there is no controller, CanExecute keeps its default of false and the command stays
        /// disabled.
        /// </summary>
        private void CanExecuteBrowseBack( object sender, CanExecuteRoutedEventArgs e )
        {
            if( _browserController != null )
            {
                e.CanExecute = _browserController.CanGoBack;
            }
        }

        private void ExecuteBrowseForward( object sender, ExecutedRoutedEventArgs e )
        {
            if( _browserController != null )
            {
                _browserController.GoForward();
            }
        }

        private void CanExecuteBrowseForward( object sender, CanExecuteRoutedEventArgs e )
        {
            if( _browserController != null )
            {
                e.CanExecute = _browserController.CanGoForward;
            }
        }

        /// <summary>
        /// Only a ValueReference that yields a data item starts resolution; the result comes back
        /// through FileLocationChanged. A null value, another IDataReference type or a missing item
        /// all navigate with a null location.
        /// </summary>
        private static void SourcePropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            WebBrowserModernDialog web = d as WebBrowserModernDialog;

            if( web != null && !web._ignoreUpdate )
            {
                ValueReference value = e.NewValue as ValueReference;

                if( value != null )
                {
                    IDataItem item = value.GetDataItem();

                    if( item != null )
                    {
                        web._dataReferenceResolver.FindFile( item );
                    }
                    else
                    {
                        web.ChangeMedia( null );
                    }
                }
                else
                {
                    web.ChangeMedia( null );
                }
            }
        }

        /// <summary>
        /// Scrolls to the new top-left corner and sizes the window as frame plus viewport plus grid
        /// margins plus fixed extras. Example: a frame of 8 per side, an 800 width and margins of 5
        /// per side give 8 + 8 + 800 + 5 + 5 + 17 = 843.
        /// </summary>
        private static void BrowserBoundsPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            WebBrowserModernDialog b = d as WebBrowserModernDialog;

            if( !b._ignoreUpdate )
            {
                Rect newBounds = ( Rect )e.NewValue;

                b.SetScrollPosition( newBounds.TopLeft );

                Thickness frameThickness = WindowHelper.GetWindowFrameThickness( b );
                b.Width = frameThickness.Left + frameThickness.Right + newBounds.Width + b._Grid.Margin.Left + b._Grid.Margin.Right + ScrollBarSize;
                // The height adds fixed amounts for the surrounding rows; these must match the
                // XAML layout.
                b.Height = frameThickness.Top + frameThickness.Bottom + newBounds.Height + 14 + 21 + b._Grid.Margin.Top +
                           b._Grid.Margin.Bottom + 8 + 23; //Keep in sync with XAML.
            }
        }

        /// <summary>
        /// The cover receives whole numbers because the int casts truncate toward zero; for example
        /// (12.7, 3.2, 100.9, 50.5) becomes (12, 3, 100, 50).
        /// </summary>
        private static void VisibleRectanglePropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            WebBrowserModernDialog w = d as WebBrowserModernDialog;

            Rect newVisibleRectangle = ( Rect )e.NewValue;

            if( w != null && w._cover != null )
            {
                w._cover.VisibleRectangle = new Rect(( int )newVisibleRectangle.X, ( int )newVisibleRectangle.Y,
                                                     ( int )newVisibleRectangle.Width, ( int )newVisibleRectangle.Height );
            }
        }

        /// <summary>
        /// Navigates to whatever location the resolver found for the current Source.
        /// </summary>
        private void DataReferenceResolver_FileLocationChanged( object sender, EventArgs e )
        {
            ChangeMedia( _dataReferenceResolver.FileLocation );
        }

        /// <summary>
        /// Only an absolute URI is passed to the browser; a null or relative location is sent as
        /// null. An ObjectDisposedException from a controller that has already been torn down is
        /// swallowed.
        /// </summary>
        private void ChangeMedia( Uri location )
        {
            try
            {
                if( _browserController != null )
                {
                    if( location != null && location.IsAbsoluteUri )
                    {
                        _browserController.Navigate( location );
                    }
                    else
                    {
                        _browserController.Navigate( null );
                    }
                }
            }
            catch( ObjectDisposedException )
            {
            }
        }

        /// <summary>
        /// Runs after each navigation and writes the reached page into Source under _ignoreUpdate,
        /// so SourcePropertyChanged does not navigate again in a loop.
        /// </summary>
        private void WeHaveArrived()
        {
            if( _browserController != null )
            {
                _ignoreUpdate = true;
                UpdateSource( _browserController.CurrentPage );
                _ignoreUpdate = false;

                // The cover is created only once, starts with a copy of VisibleRectangle, and is
                // positioned only after Show.
                if( _cover == null && !HideSelectionWindow )
                {
                    _cover = new WebCoverWindow();
                    _cover.Owner = this;
                    _cover.VisibleRectangle = new Rect( VisibleRectangle.Left, VisibleRectangle.Top,
                                                        VisibleRectangle.Width, VisibleRectangle.Height );
                    _cover.Show();
                    UpdateCoverLocation();
                }

                // Restores the saved scroll offset on the new page and clamps the selection to it.
                UpdateDocument();

                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// The work is posted to the dispatcher, so WeHaveArrived runs later on the UI thread and
        /// not inside the browser's event.
        /// </summary>
        private void Browser_Navigated( object sender, EventArgs e )
        {
            // HACK - Putting this into a callback so it will occur after the window
            // appears to give the user something to look at
            this.Dispatcher.BeginInvoke(
                (Action)( () =>
                {
                    WeHaveArrived();
                } ),
                null );
        }

        /// <summary>
        /// A null page clears Source. A file page that equals the current item's Uri leaves Source
        /// unchanged, and a web page always replaces it.
        /// </summary>
        private void UpdateSource( Uri newPath )
        {
            if( newPath == null )
            {
                Source = null;
                return;
            }

            if( newPath.IsFile )
            {
                if( Source != null )
                {
                    IDataItem item = Source.GetDataItem();

                    if( item != null && item.Value != null )
                    {
                        Uri oldPath = item.Value as Uri;

                        // Uri's == operator compares the URIs by value, so two separate Uri
                        // objects for the same file count as equal.
                        if( oldPath != null && oldPath == newPath )
                        {
                            return; // Nothing new. No need to update.
                        }
                    }
                }

                // Local files use LocalPath, which turns escape sequences such as %20 back into
                // characters, while web pages keep the full AbsoluteUri.
                IDataPointer pointer = FileSystemDataSource.Local.ResolvePointer( newPath.LocalPath );
                Source = new ValueReference( FileSystemDataSource.Local, pointer );
            }
            else
            {
                IDataPointer pointer = InternetDataSource.DataSource.ResolvePointer( newPath.AbsoluteUri );
                Source = new ValueReference( InternetDataSource.DataSource, pointer );
            }
        }

        private void UpdateDocument()
        {
            SetScrollPosition( BrowserBounds.TopLeft );
            ResizePopup();
        }

        /// <summary>
        /// PointToScreen returns device pixels, so the offset corner is divided by DpiFactor; for
        /// example a point (304.5, 204.5) at 1.5 places the cover at (200, 133.33).
        /// </summary>
        private void UpdateCoverLocation()
        {
            if( _cover != null )
            {
                // Find the top left corner of the web document on the screen.
                Point browserPoint = _browserVisual.PointToScreen( new Point() );

                _cover.Left = ( browserPoint.X - 4.5 ) / WebZoneModern.DpiFactor;
                _cover.Top = ( browserPoint.Y - 4.5 ) / WebZoneModern.DpiFactor;
            }
        }

        /// <summary>
        /// Stops the browser, then converts its scaled scroll position to unscaled whole units, for
        /// example 150 / 1.25 = 120. With no controller it returns the origin.
        /// </summary>
        private Point GetScrollPosition()
        {
            if( _browserController == null )
            {
                return new Point();
            }

            _browserController.Stop();
            int x = ( int )Math.Round( ( _browserController.ScrollPosition.X / WebZoneModern.DpiFactor ) );
            int y = ( int )Math.Round( ( _browserController.ScrollPosition.Y / WebZoneModern.DpiFactor ) );

            return new Point( x, y );
        }

        /// <summary>
        /// This is the inverse of GetScrollPosition: 120 * 1.25 = 150. Math.Round rounds halves to
        /// even, so 2.5 becomes 2.
        /// </summary>
        private void SetScrollPosition( Point position )
        {
            if( _browserController != null )
            {
                int x = ( int )Math.Round( position.X * WebZoneModern.DpiFactor );
                int y = ( int )Math.Round( position.Y * WebZoneModern.DpiFactor );

                _browserController.ScrollPosition = new Point( x, y );
            }
        }

        /// <summary>
        /// The width is always ScrollBarSize. The height is ScrollBarSize only when the render
        /// width exceeds the document width by less than that amount: 817 against 800 gives 17,
        /// which yields 0, while 817 against 801 gives 16, which yields 17.
        /// </summary>
        private Size GetScrollBarSize()
        {
            double width = 0;

            width = _browserVisual.RenderSize.Width - _documentDesiredSize.Width;

            return new Size( ScrollBarSize, width < ScrollBarSize ? ScrollBarSize : 0 );
        }

        /// <summary>
        /// First adopts the cover's rectangle so the user's selection is kept, then clamps it to
        /// the browser area in scaled units. Example with DpiFactor 1.5 and w = 600: the limit is
        /// 900, so X 800 with width 200 ends at 1000 and is trimmed to width 100.
        /// </summary>
        private void ResizePopup()
        {
            Size scrollBar = GetScrollBarSize();
            // The width excludes the vertical scroll bar, while the height uses the full rendered
            // height.
            double w = Math.Max( 0, _browserVisual.RenderSize.Width - scrollBar.Width );
            double h = Math.Max( 0, _browserVisual.RenderSize.Height );

            Rect newRectangle = new Rect();

            if( _cover != null )
            {
                // This assignment also fires VisibleRectanglePropertyChanged, which copies a
                // truncated rectangle back to the cover.
                VisibleRectangle = _cover.VisibleRectangle;
            }

            if( VisibleRectangle.X > w * WebZoneModern.DpiFactor )
            {
                // Box is off screen horizontally. Keep location and give it zero width.
                newRectangle.X = w * WebZoneModern.DpiFactor;
                newRectangle.Width = 0;
            }
            else
            {
                newRectangle.X = VisibleRectangle.X;

                if( VisibleRectangle.Right > w * WebZoneModern.DpiFactor )
                {
                    // Box is too large. Trim it to fit the screen window.
                    newRectangle.Width = w * WebZoneModern.DpiFactor - newRectangle.X;
                }
                else
                {
                    newRectangle.Width = VisibleRectangle.Width;
                }
            }

            if( VisibleRectangle.Y > h * WebZoneModern.DpiFactor )
            {
                // Box is off screen vertically. Keep location and give it zero height.
                newRectangle.Y = h * WebZoneModern.DpiFactor;
                newRectangle.Height = 0;
            }
            else
            {
                newRectangle.Y = VisibleRectangle.Y;

                if( VisibleRectangle.Bottom > h * WebZoneModern.DpiFactor )
                {
                    // Box is too large. Trim it to fit the screen window.
                    newRectangle.Height = h * WebZoneModern.DpiFactor - newRectangle.Y;
                }
                else
                {
                    // Height is fine.
                    newRectangle.Height = VisibleRectangle.Height;
                }
            }

            // The callback sends a truncated copy to the cover here, but the assignment further
            // down leaves the cover holding the unrounded newRectangle.
            VisibleRectangle = newRectangle;

            if( _cover != null )
            {
                _cover.Width = ( w ) + 9;
                _cover.Height = ( h ) + 9;
                _cover.VisibleRectangle = newRectangle;
            }
        }

        /// <summary>
        /// Return moves focus to the element above the editor; all other keys are left alone.
        /// </summary>
        private void _SourceTextBox_KeyDown( object sender, KeyEventArgs e )
        {
            System.Windows.Controls.Control ctrl = sender as System.Windows.Controls.Control;

            if( ctrl == null )
                return;

            if( e.Key == Key.Return )
            {
                ctrl.MoveFocus( new TraversalRequest( FocusNavigationDirection.Up ) );
            }
        }

        /// <summary>
        /// Stores the editor so the deferred Loaded callback can give focus back to it.
        /// </summary>
        private void Editor_Loaded( object sender, RoutedEventArgs e )
        {
            _ctrlTextBox = sender as System.Windows.Controls.Control;

            if( _ctrlTextBox == null )
                return;

            _ctrlTextBox.Focus();
        }

        /// <summary>
        /// Setting DialogResult to true closes the window, which runs OnClosing and saves the
        /// bounds and the visible rectangle.
        /// </summary>
        private void Button_Click( object sender, RoutedEventArgs e )
        {
            DialogResult = true;
        }

        private void Window_Loaded( object sender, RoutedEventArgs e )
        {
			this.RemoveMinMax();
        }
    }
}
