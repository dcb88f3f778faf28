/*
 * A WPF element that shows video from a MediaPlayer opened on a URI unique to each instance, and
 * takes control of the DirectShow filter graph built for it. The constructor registers
 * FilterGraphCreated with DSAccessFilterManager under that URI before opening it. When a graph
 * arrives, the handler removes the placeholder source filter, raises FilterGraphChanged, runs the
 * graph and restarts playback. Volume, balance and mute properties are pushed to the player,
 * Stretch drives layout through ComputeSize, and Debug draws a log collected by a nested listener.
 * Close stops the graph and the player, disposes the graph, then releases the player.
 */
using Daltemex.Media.ConvertLite;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace Daltemex.Media.DirectShow.WPF
{
    public class DirectShowPlayer : FrameworkElement, IDisposable
    {
        #region Constants

        /// <summary>
        /// URI scheme for every instance; FilterGraphCreated builds the source filter's name from
        /// it again, so both places must produce matching strings.
        /// </summary>
        private const string FilterName = "daltemexdirectshowfilter";

        #endregion

        #region Events

        /// <summary>
        /// Event raised when the media has reached it's end.
        /// </summary>
        public event EventHandler MediaEnded
        {
            add
            {
                // Subscriptions go straight to the wrapped MediaPlayer, so they need _Player to be
                // non-null, that is, before Close runs.
                _Player.MediaEnded += value;
            }
            remove
            {
                _Player.MediaEnded -= value;
            }
        }

        /// <summary>
        /// Event raised if the media failed to open.
        /// </summary>
        public event EventHandler<ExceptionEventArgs> MediaFailed
        {
            add
            {
                _Player.MediaFailed += value;
            }
            remove
            {
                _Player.MediaFailed -= value;
            }
        }

        /// <summary>
        /// Event raised when the media opened.
        /// </summary>
        public event EventHandler MediaOpened
        {
            add
            {
                _Player.MediaOpened += value;
            }
            remove
            {
                _Player.MediaOpened -= value;
            }
        }

        /// <summary>
        /// Event raised when the filter graph has been created.
        /// </summary>
        public event RoutedEventHandler FilterGraphChanged
        {
            add
            {
                // Direct routed event, raised through the dispatcher from OnFilterGraphCreated
                // each time a graph is handed to this player.
                this.AddHandler(FilterGraphChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(FilterGraphChangedEvent, value);
            }
        }

        #endregion

        #region Types

        /// <summary>
        /// Lets RaiseEvent be passed to Dispatcher.BeginInvoke together with its RoutedEventArgs
        /// argument.
        /// </summary>
        private delegate void RaiseEventMethod(RoutedEventArgs args);

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Routed event raised when the filter graph has been created.
        /// </summary>
        public static readonly RoutedEvent FilterGraphChangedEvent;

        /// <summary>
        /// Enables debug output of the media player
        /// </summary>
        public static readonly DependencyProperty DebugProperty;

        /// <summary>
        /// Controls the balance of the media player
        /// </summary>
        public static readonly DependencyProperty BalanceProperty;

        /// <summary>
        /// Determines if the MediaPlayer is muted
        /// </summary>
        public static readonly DependencyProperty IsMutedProperty;

        /// <summary>
        /// Determines the volume of the player
        /// </summary>
        public static readonly DependencyProperty VolumeProperty;

        /// <summary>
        /// Specifies how the video will be stretched to fill the destination rectangle.
        /// </summary>
        public static readonly DependencyProperty StretchProperty;

        #endregion

        #region Data

        /// <summary>
        /// Shared counter, read and incremented once per constructor call, so instances get IDs 0,
        /// 1, 2 and so on in creation order.
        /// </summary>
        private static int _Count = 0;
        private System.Windows.Media.MediaPlayer _Player;
        private FilterGraph _FilterGraph;

        private int _ID;
        /// <summary>
        /// Mirrors DebugProperty and is set in UpdateDebug; the Debug getter and OnRender read this
        /// field instead of calling GetValue.
        /// </summary>
        private bool _Debug;

        private readonly string _Filename;
        private IGraphBuildListener _GraphBuildListener;
        private Stretch _Stretch = Stretch.Uniform;
        /// <summary>
        /// The listener appends to this builder and OnRender reads it, both while holding a lock on
        /// the builder itself.
        /// </summary>
        private StringBuilder _DebugLog = new StringBuilder();

        #endregion

        #region Properties

        /// <summary>
        /// Gets the underlying filter graph.
        /// </summary>
        internal FilterGraph FilterGraph
        {
            get
            {
                return _FilterGraph;
            }
        }

        /// <summary>
        /// Gets a Boolean value that represents the Debug DependencyProperty.
        /// </summary>
        public bool Debug
        {
            get
            {
                return _Debug;
            }
            set
            {
                this.SetValue(DebugProperty, value);
            }
        }

        /// <summary>
        /// Overwritten with a snapshot of the collected log on every render while Debug is true.
        /// </summary>
        public string DebugLog { get; set; }

        /// <summary>
        /// Gets or sets a Boolean value that represents the IsMuted DependencyProperty.
        /// </summary>
        public bool IsMuted
        {
            get
            {
                return (bool)GetValue(IsMutedProperty);
            }
            set
            {
                this.SetValue(IsMutedProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a double value that represents the Volume DependencyProperty.
        /// </summary>
        public double Volume
        {
            get { return (double)GetValue(VolumeProperty); }
            // Uses a 0–100 scale: VolumePropertyChanged divides by 100 before passing it on. The
            // 0.5 default is never sent, because the callback runs only when the value changes.
            set { this.SetValue(VolumeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a double value that represents the Balance DependencyProperty.
        /// </summary>
        public double Balance
        {
            get { return (double)GetValue(BalanceProperty); }
            set { this.SetValue(BalanceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Stretch DependencyProperty
        /// </summary>
        public Stretch Stretch
        {
            get
            {
                // Returns the value cached by StretchPropertyChanged, which is what GetSize passes
                // to ComputeSize.
                return _Stretch;
            }

            set
            {
                this.SetValue(StretchProperty, value);
            }
        }

        /// <summary>
        /// Determines if the player is closed.
        /// </summary>
        public bool IsClosed
        {
            get
            {
                // Only Close sets _Player to null; Dispose alone leaves this false.
                return _Player == null;
            }
        }

        public IGraphBuildListener GraphBuildListener
        {
            get { return _GraphBuildListener; }
            // The constructor assigns through this setter, so an override of
            // OnGraphBuildListenerChanged runs before the derived class's constructor body.
            set { _GraphBuildListener = value; this.OnGraphBuildListenerChanged(value); }
        }

        #endregion

        #region Constructors

        static DirectShowPlayer()
        {
            DebugProperty = DependencyProperty.Register("Debug", typeof(bool), typeof(DirectShowPlayer), new PropertyMetadata(false, DebugPropertyChanged));
            FilterGraphChangedEvent = EventManager.RegisterRoutedEvent("FilterGraphChanged", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(DirectShowPlayer));
            BalanceProperty = DependencyProperty.Register("Balance", typeof(double), typeof(DirectShowPlayer), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.None, BalancePropertyChanged));
            IsMutedProperty = DependencyProperty.Register("IsMuted", typeof(bool), typeof(DirectShowPlayer), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, IsMutedPropertyChanged));
            VolumeProperty = DependencyProperty.Register("Volume", typeof(double), typeof(DirectShowPlayer), new FrameworkPropertyMetadata(0.5, FrameworkPropertyMetadataOptions.None, VolumePropertyChanged));
            // Reuses Viewbox's Stretch property. Its Uniform default matches the _Stretch
            // initializer, so the cached field and the property agree before any change.
            StretchProperty = Viewbox.StretchProperty.AddOwner(typeof(DirectShowPlayer), new PropertyMetadata(Stretch.Uniform, StretchPropertyChanged));
        }

        public DirectShowPlayer()
            : base()
        {
            _DebugLog = new StringBuilder();
            // The default listener feeds _DebugLog, which is shown only while Debug is true.
            this.GraphBuildListener = new DebugOutputLog(this);
            _ID = _Count++;
            _Filename = FilterName + "://" + GetID(_ID);

            // Registered before Open so the handler is already in place for this URI when the
            // player opens it.
            DSAccessFilterManager.AddFilterGraphHandler(_Filename, this.FilterGraphCreated);

            _Player = new MediaPlayer();
            IsVisibleChanged += DirectShowPlayer_IsVisibleChanged;
            _Player.MediaOpened += _Player_MediaOpened;
            _Player.Open(new Uri(_Filename));
        }

        private void _Player_MediaOpened(object sender, EventArgs e)
        {
            // Repaints only once a graph has been received; before that there is no graph-driven
            // video to draw.
            if (_FilterGraph != null)
            {
                InvalidateVisual();
            }
        }

        ~DirectShowPlayer()
        {
            // The finalizer path skips the manager and graph calls in Dispose(bool) and only drops
            // the graph reference.
            Dispose(false);
        }

        #endregion

        #region Methods

        private string GetID(int someID)
        {
            return someID + "." + someID + "." + someID + "." + someID;
        }

        private static void StretchPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DirectShowPlayer player = (DirectShowPlayer)d;
            player._Stretch = (Stretch)e.NewValue;

            // The measured size depends on the stretch mode through ComputeSize, so layout must
            // run again, not just a repaint.
            player.InvalidateMeasure();
            player.InvalidateVisual();
        }

        private static void IsMutedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DirectShowPlayer player = (DirectShowPlayer)d;
            // Once Close has run, changes are dropped and are not applied to any later player.
            if (player._Player != null)
                player._Player.IsMuted = (bool)e.NewValue;
        }

        private static void VolumePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DirectShowPlayer player = (DirectShowPlayer)d;
            if (player._Player != null)
                player._Player.Volume = ((double)e.NewValue) / 100.0;
        }

        private static void BalancePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DirectShowPlayer player = (DirectShowPlayer)d;
            if (player._Player != null)
                player._Player.Balance = (double)e.NewValue;
        }

        private void DirectShowPlayer_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            OnIsVisibleChanged((bool)e.NewValue);
        }

        private static void DebugPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DirectShowPlayer player = d as DirectShowPlayer;
            player.UpdateDebug((bool)e.NewValue);
        }

        /// <summary>
        /// Updates the debug state.
        /// </summary>
        private void UpdateDebug(bool debug)
        {
            _Debug = debug;
            // FilterGraphCreated also copies _Debug to a graph that arrives later, so the setting
            // holds whichever comes first.
            if (_FilterGraph != null)
            {
                _FilterGraph.AllowRemoteConnection = debug;
            }
            this.InvalidateVisual();
        }

        private void FilterGraphCreated(FilterGraph graph)
        {
            // Unregistered first, so the handler runs once for this URI; Dispose removes it too if
            // no graph ever arrives.
            DSAccessFilterManager.RemoveFilterGraphHandler(_Filename);
            _FilterGraph = graph;
            if (graph != null)
            {
                graph.AllowRemoteConnection = _Debug;
                 // The source filter is looked up by the player's URI with a trailing slash added.
                 Filter sourceFilter = graph[FilterName + "://" + GetID(_ID) + "/"];
                // The source filter is taken out of the graph before OnFilterGraphCreated queues
                // the Run.
                graph.RemoveFilter(sourceFilter);
                this.OnFilterGraphCreated(graph);
                // Disposal is queued at Background priority, so it runs after the Normal-priority
                // items that OnFilterGraphCreated queued on the element's thread.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)sourceFilter.Dispose);
            }
        }

        /// <summary>
        /// Called when the IGraphBuildListener has changed on the graph.
        /// </summary>
        protected virtual void OnGraphBuildListenerChanged(IGraphBuildListener listener)
        {

        }

        /// <summary>
        /// Called when the video driven by this player has its visibility changed.
        /// </summary>
        protected virtual void OnIsVisibleChanged(bool visible)
        {
        }

        /// <summary>
        /// Called when the internal graph has been changed, because it is not supported to change
        /// the graph once it has been connected.
        /// </summary>
        protected virtual void OnFilterGraphCreated(FilterGraph graph)
        {
            // Raised asynchronously, so FilterGraphChanged handlers run on the element's
            // dispatcher rather than inside this callback.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new RaiseEventMethod(RaiseEvent), new RoutedEventArgs(FilterGraphChangedEvent, this));

            // And connect again
            _Player.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
            {
                // Close or Dispose may run between queuing and execution; either one nulls a field
                // and makes this step a no-op.
                if (_FilterGraph == null || _Player == null)
                    return;
                // The graph is started before the player is sent through Pause and then Play.
                _FilterGraph.Run();

                _Player.Pause();
                _Player.Play();
            }));
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (_Player != null)
            {
                // The video fills the whole render area; stretching comes from the size chosen in
                // layout, not from this rectangle.
                drawingContext.DrawVideo(_Player, new Rect(RenderSize));
            }

            if (_Debug)
            {
                lock (_DebugLog)
                {
                    DebugLog = _DebugLog.ToString();
                    FormattedText text = new FormattedText(DebugLog, System.Globalization.CultureInfo.CurrentUICulture, this.FlowDirection, new Typeface("Arial"), 10, (Brush)System.Windows.Media.Brushes.Yellow);
                    // Before the first layout RenderSize.Width is 0, so the text wraps at 400
                    // units instead.
                    text.MaxTextWidth = RenderSize.Width == 0 ? 400 : RenderSize.Width;
                    text.Trimming = TextTrimming.None;
                    drawingContext.DrawText(text, new Point(0, 0));
                }
            }
        }

        protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
        {
            // Returns the stretched video size rather than finalSize, so the element can take a
            // different size than its parent offered.
            return this.GetSize(finalSize);
        }

        protected override System.Windows.Size MeasureOverride(System.Windows.Size availableSize)
        {
            return this.GetSize(availableSize);
        }

        private Size GetSize(Size availableSize)
        {
            if (_Player == null)
            {
                // A closed player measures as zero size.
                return new Size();
            }
            else
            {
                // Natural dimensions are 0 until media opens; ComputeSize then falls back to the
                // available size on that axis.
                return ComputeSize(availableSize, new Size(_Player.NaturalVideoWidth, _Player.NaturalVideoHeight), _Stretch);
            }
        }

        internal static Size ComputeSize(Size availableSize, Size contentSize, Stretch stretch)
        {
            double scaleX = 1.0;
            double scaleY = 1.0;
            bool infiniteWidth = double.IsPositiveInfinity(availableSize.Width);
            bool infiniteHeight = double.IsPositiveInfinity(availableSize.Height);
            // With Stretch.None or no limit on either axis, the video keeps its natural size.
            if (stretch == Stretch.None || infiniteWidth && infiniteHeight)
                return contentSize;
            // For 800×600 available and 400×400 content, scaleX is 2 and scaleY is 1.5. With zero
            // content width, the scale becomes the available width itself, and the width step
            // below uses the available width instead.
            scaleX = contentSize.Width != 0.0 ? availableSize.Width / contentSize.Width : availableSize.Width;
            scaleY = contentSize.Height != 0.0 ? availableSize.Height / contentSize.Height : availableSize.Height;
            if (infiniteWidth)
                scaleX = scaleY;
            else if (infiniteHeight)
                scaleY = scaleX;
            else
            {
                switch (stretch)
                {
                    case Stretch.Fill:
                        break;
                    // Continuing 800×600 for 400×400: Fill gives 800×600, Uniform takes 1.5 and
                    // gives 600×600, and UniformToFill takes 2 and gives 800×800.
                    case Stretch.Uniform:
                        double minScale = scaleX < scaleY ? scaleX : scaleY;
                        scaleX = scaleY = minScale;
                        break;
                    case Stretch.UniformToFill:
                        double maxScale = scaleX > scaleY ? scaleX : scaleY;
                        scaleX = scaleY = maxScale;
                        break;
                }
            }
            double width = contentSize.Width != 0.0 ? scaleX * contentSize.Width : availableSize.Width;
            double height = contentSize.Height != 0.0 ? scaleY * contentSize.Height : availableSize.Height;
            return new Size(width, height);
        }

        /// <summary>
        /// Pauses the filtergraph.
        /// </summary>
        public void Pause()
        {
            // Does nothing until the manager has supplied a graph or after Dispose.
            if (_FilterGraph != null) _FilterGraph.Pause();
        }

        /// <summary>
        /// Runs the filter graph.
        /// </summary>
        public void Run()
        {
            if (_FilterGraph != null) _FilterGraph.Run();
        }

        /// <summary>
        /// Calls the Dispose function. <see cref="IDisposable.Dispose()"/>.
        /// </summary>
        public void Close()
        {
            if (_FilterGraph != null)
            {
                // The graph and the player are both stopped before Dispose releases the graph.
                _FilterGraph.Stop();
            }
            if (_Player != null)
            {
                _Player.Stop();
            }
            Dispose();
            // The player is closed last and nulled, which sets IsClosed and makes the property
            // callbacks and layout treat the element as empty.
            if (_Player != null)
            {
                _Player.Close();
                _Player = null;
            }
        }

        /// <summary>
        /// Only the disposing path unregisters and disposes the graph. Both paths clear the
        /// reference, so repeated calls, Pause, Run and UpdateDebug become no-ops.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                DSAccessFilterManager.RemoveFilterGraphHandler(_Filename);
                if (_FilterGraph != null)
                {
                    _FilterGraph.Dispose();
                }
            }
            _FilterGraph = null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Private Types

        /// <summary>
        /// Collects graph-build messages into the owner's log and schedules a repaint so the debug
        /// overlay shows them.
        /// </summary>
        private sealed class DebugOutputLog : IGraphBuildListener
        {
            private DirectShowPlayer _Owner;

            public DebugOutputLog(DirectShowPlayer owner)
            {
                _Owner = owner;
            }

            void IGraphBuildListener.Trace(String message)
            {
                lock (_Owner._DebugLog)
                {
                    _Owner._DebugLog.AppendLine(message);
                }
                // The repaint is queued through the owner's Dispatcher instead of being called
                // here, so InvalidateVisual runs on the element's thread.
                _Owner.Dispatcher.BeginInvoke(new Action(_Owner.InvalidateVisual), DispatcherPriority.Render);
            }

            void IGraphBuildListener.Error(String message, Exception exception)
            {
                lock (_Owner._DebugLog)
                {
                    // The format is "Error: " then the message, then the exception text on the
                    // same line, or just a line break when there is no exception.
                    _Owner._DebugLog.Append("Error: ");
                    _Owner._DebugLog.Append(message);
                    if (exception != null)
                    {
                        _Owner._DebugLog.AppendLine(exception.ToString());
                    }
                    else
                    {
                        _Owner._DebugLog.AppendLine();
                    }
                }
                _Owner.Dispatcher.BeginInvoke(new Action(_Owner.InvalidateVisual), DispatcherPriority.Render);
            }
        }

        #endregion
    }
}
