/*
 * Keeps a WPF ribbon page in step with a layout design held by a zone manager, in both directions.
 * The constructor subscribes to the manager's events before building the XAML. Design switches and
 * undo/redo both run SetupRibbonProperties, which copies the root container's size, orientation
 * and background, plus the design's grid and guide settings, into dependency properties. Changes
 * to those properties go back to the manager or the current design through static callbacks.
 * _IgnoreUpdate stops the background callback from writing back values that are only being loaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DevComponents.WpfRibbon;
using Daltemex.Moxie.ImageResources;
using Daltemex.Presentation.Design.Controls;
using Daltemex.Presentation.Design.Views.Ribbon;
using Daltemex.Presentation.Zones;

namespace Daltemex.Presentation.Design
{
    /// <summary>
    /// Interaction logic for Ribbon.xaml
    /// </summary>
    public partial class Ribbon : Page, IRibbonView
    {
        /// <summary>
        /// The background, grid, guide and cell-shading last-used brushes start transparent, while
        /// the text and selected-cell-border ones below start white.
        /// </summary>
        private Brush _LastUsedBackgroundBrush = Brushes.Transparent;
        private Brush _LastUsedGridColorBrush = Brushes.Transparent;
        private Brush _LastUsedGuideColorBrush = Brushes.Transparent;
        private Brush _LastCellShading = Brushes.Transparent;

        private Brush _LastUsedTextBrush = Brushes.White;
        private Brush _LastSelectedCellBorderBrush = Brushes.White;
        private ObservableCollection<SolidColorBrush> _RecentBrushes = new ObservableCollection<SolidColorBrush>();

        /// <summary>
        /// Manager_ZoneAdded sets the flag for the kind of zone that was added; all five start
        /// true.
        /// </summary>
        private bool _IsClockTabSelected = true;
        private bool _IsTableTabSelected = true;
        private bool _IsChartTabSelected = true;
        private bool _IsGaugeTabSelected = true;
        private bool _IsWebTabSelected = true;

        /// <summary>
        /// Max valid font size we will allow users to set the currently selected font to.
        /// </summary>
        private const int MAX_FONTSIZE_USER_DEFINED = 2048;

        /// <summary>
        /// Max valid line spacing between text lines the user can manully set.
        /// </summary>
        private const double MAX_LINESPACING_USER_DEFINED = 3;

        #region Dependency Properties

        /// <summary>
        /// The default is an empty 0x0 size; every change goes through CanvasSizePropertyChanged.
        /// </summary>
        public static readonly DependencyProperty CanvasSizeProperty = DependencyProperty.Register(
            "CanvasSize", typeof(System.Windows.Size), typeof(Ribbon),
            new UIPropertyMetadata(new System.Windows.Size(), CanvasSizePropertyChanged));

        /// <summary>
        /// Holds 1000 until SetupRibbonProperties sets it to half of the shorter canvas side.
        /// </summary>
        public static readonly DependencyProperty MaxGridLineSpacingProperty = DependencyProperty.Register(
            "MaxGridLineSpacing", typeof(double), typeof(Ribbon), new UIPropertyMetadata(1000.0));

        public static readonly DependencyProperty CanvasOrientationProperty = DependencyProperty.Register(
            "CanvasOrientation", typeof(CanvasOrientation), typeof(Ribbon),
            new UIPropertyMetadata(CanvasOrientation.Landscape, CanvasOrientationPropertyChanged));

        /// <summary>
        /// The default is black; the callback pushes each new brush to the root container's
        /// background unless _IgnoreUpdate is set.
        /// </summary>
        public static readonly DependencyProperty CanvasBrushProperty = DependencyProperty.Register("CanvasBrush",
            typeof (Brush), typeof (Ribbon),
            new UIPropertyMetadata(Brushes.Black, CanvasBrushPropertyChanged));

        /// <summary>
        /// Stored as an int with a default of 0; SetupRibbonProperties loads it from the design's
        /// GridTicks.
        /// </summary>
        public static readonly DependencyProperty GridLineSpacingProperty = DependencyProperty.Register("GridLineSpacing",
            typeof(int), typeof(Ribbon), new UIPropertyMetadata(0, GridLineSpacingPropertyChanged));

        public static readonly DependencyProperty GridColorProperty = DependencyProperty.Register("GridColor",
            typeof(Brush), typeof(Ribbon), new UIPropertyMetadata(Brushes.Black, GridColorPropertyChanged));

        public static readonly DependencyProperty GuideColorProperty = DependencyProperty.Register("GuideColor",
            typeof(Brush), typeof(Ribbon), new UIPropertyMetadata(Brushes.Black, GuideColorPropertyChanged));
 
        #endregion Dependency Properties

        /// <summary>
        /// Static field initializers run before this body, so both fill brushes already exist here
        /// even though they are declared further down. Freezing them makes the shared brushes
        /// immutable, so one instance can be used by every ribbon.
        /// </summary>
        static Ribbon()
        {
            TransparentFill.Freeze();
            TransparentFillOutline.Freeze();
        }

        /// <summary>
        /// Handlers are attached before InitializeComponent, so a manager event raised early would
        /// reach controls that do not exist yet. SelectedZones must implement
        /// INotifyCollectionChanged; otherwise the as-cast gives null and the subscription throws.
        /// </summary>
        internal Ribbon(IRibbonZoneManager manager)
        {
            this.Manager = manager;
            this.Manager.ZoneAdded += new EventHandler<ZoneEventArgs>(Manager_ZoneAdded);
            this.Manager.CurrentDesignChanged += new EventHandler(Manager_CurrentDesignChanged);
            this.Manager.UndoRedoCompleted += new EventHandler(Manager_UndoRedoCompleted);
            this.Manager.DesignStateChanged += new EventHandler(Manager_DesignStateChanged);
            this.Manager.CurrentEditorChanged += new EventHandler(Manager_CurrentZoneEditorChanged);

            (this.Manager.SelectedZones as INotifyCollectionChanged).CollectionChanged
                += new NotifyCollectionChangedEventHandler(SelectedItems_CollectionChanged);

            Stopwatch s = new Stopwatch();
            s.Start();
            InitializeComponent();
            s.Stop();

            // Landscape buttons are built first to match the Landscape default of
            // CanvasOrientationProperty.
            _LandscapeSizeButtons = CreateCanvasSizeItems(LandscapeSizes);
            _PropertyCanvasSize.ItemsSource = _LandscapeSizeButtons;

            _SlideShowZoneRibbonButton.Visibility = Visibility.Collapsed;

            // The AlignState setter only acts when the value changes, so tooltips for the starting
            // AlignToCanvas state have to be set here directly.
            UpdateToolTips(this.AlignState);
        }

        internal IRibbonZoneManager Manager { get; private set; }

        /// <summary>
        /// The type tests run in order and the first match wins; both web zone kinds share one
        /// flag, and any other zone type leaves every flag unchanged.
        /// </summary>
        private void Manager_ZoneAdded(object sender, ZoneEventArgs e)
        {
            if (e.Zone is ClockZone)
            {
                _IsClockTabSelected = true;
            }
            else if (e.Zone is TableZone)
            {
                _IsTableTabSelected = true;
            }
            else if (e.Zone is ChartZone)
            {
                _IsChartTabSelected = true;
            }
            else if (e.Zone is GaugeZone)
            {
                _IsGaugeTabSelected = true;
            }
            else if(e.Zone is WebZone || e.Zone is WebZoneModern)
            {
                _IsWebTabSelected = true;
            }
        }

        #region TextStyleContainer

        /// <summary>
        /// Current actual size on screen.
        /// </summary>
        public Size CanvasSize
        {
            get { return (Size) GetValue(CanvasSizeProperty); }
            set { SetValue(CanvasSizeProperty, value); }
        }

        public CanvasOrientation CanvasOrientation
        {
            get { return (CanvasOrientation)GetValue(CanvasOrientationProperty); }
            set 
            { 
                SetValue(CanvasOrientationProperty, value);

            }
        }

        public Brush CanvasBrush
        {
            get { return (Brush) GetValue(CanvasBrushProperty); }
            set { SetValue(CanvasBrushProperty, value); }
        }

        public Brush GridColor
        {
            get { return (Brush)GetValue(GridColorProperty); }
            set { SetValue(GridColorProperty, value); }
        }

        public int GridLineSpacing
        {
            get { return (int)GetValue(GridLineSpacingProperty); }
            set { SetValue(GridLineSpacingProperty, value);}
        }

        public double MaxGridLineSpacing
        {
            get { return (double)GetValue(MaxGridLineSpacingProperty); }
            set { SetValue(MaxGridLineSpacingProperty, value); }
        }

        public Brush GuideColor
        {
            get { return (Brush)GetValue(GuideColorProperty); }
            set { SetValue(GuideColorProperty, value); ; }
        }
        
        /// <summary>
        /// Gets or sets which of the three states the align tool is currently in.
        /// </summary>
        public AlignState AlignState
        {
            get { return this._AlignState; }
            set
            {
                // The equality check skips redundant work, so the manager is not told again about
                // a state it already has.
                if (this._AlignState != value)
                {
                    this._AlignState = value;
                   this.Manager.AlignState = value;

                    // Update the Check functions to match the AlignState
                    this._AlignToCanvasButton.IsChecked = value == AlignState.AlignToCanvas;
                    // If the value matches neither button, as with the third state, both buttons
                    // end up unchecked.
                    this._AlignZonesButton.IsChecked = value == AlignState.AlignZones;

                    this.UpdateToolTips(value);
                }
            }
        }

        /// <summary>
        /// The new brush goes through the manager's TrySetProperty rather than straight onto the
        /// zone. If the design has no root container yet, the change is dropped.
        /// </summary>
        private static void CanvasBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Ribbon ribbon = d as Ribbon;

            // When SetupRibbonProperties is loading the background from the root container, this
            // check stops the same brush from being written back to it.
            if (!ribbon._IgnoreUpdate)
            {
                ContainerZone rootContainer = ribbon.Manager.RootContainer;
                if (rootContainer == null) return;
                ribbon.Manager.TrySetProperty(rootContainer, BaseZone.BackgroundProperty, e.NewValue);
            }
        }

        /// <summary>
        /// This callback has no _IgnoreUpdate guard, so loading in SetupRibbonProperties writes the
        /// value it just read back to CurrentDesign. It also needs CurrentDesign to be non-null
        /// whenever GridColor is set.
        /// </summary>
        private static void GridColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ribbon = d as Ribbon;
            var brush = (Brush) e.NewValue;
            if(ribbon != null)
                ribbon.Manager.CurrentDesign.GridColor = brush;
        }

        /// <summary>
        /// Like the grid color callback, this writes to CurrentDesign.GuidesColor without checking
        /// _IgnoreUpdate.
        /// </summary>
        private static void GuideColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ribbon = d as Ribbon;
            var brush = (Brush)e.NewValue;
            if (ribbon != null)
                ribbon.Manager.CurrentDesign.GuidesColor = brush;
        }

        #endregion TextStyleContainer

        #region Static Properties

        /// <summary>
        /// Internal storage dictionary for tooltip resources.
        /// </summary>
        private static readonly Dictionary<string, ToolTipInfo> _ToolTipInfoResources = new Dictionary<string, ToolTipInfo>();

        /// <summary>
        /// These are the preset font sizes offered, from 8 to 192; the user-defined limit is
        /// MAX_FONTSIZE_USER_DEFINED.
        /// </summary>
        private static readonly double[] FontSizes = new[] { 8.0, 9.0, 10.0, 11.0, 12.0, 14.0, 16.0, 18.0, 20.0, 22.0, 24.0, 26.0, 28.0, 32.0, 36.0, 48.0, 72.0, 96.0, 144.0, 192.0 };
        private static readonly double[] LineSpacing = new[] { 1.0, 1.5, 2.0, 2.5, 3.0, 4.0, 5.0, 6.0, 7.0, 8.0, 9.0, 10.0 };
        private static readonly Size[] PortraitSizes = new[]
        { 
            new System.Windows.Size( 600, 800 ), new System.Windows.Size( 480, 848 ), new System.Windows.Size( 768, 1024 ), new System.Windows.Size( 864, 1152 ), new System.Windows.Size( 720, 1280 ), new System.Windows.Size( 768, 1280 ), 
            new System.Windows.Size( 1024, 1280 ), new System.Windows.Size( 768, 1360 ), new System.Windows.Size( 1024, 1360 ), new System.Windows.Size( 1200, 1600 ), 
            new System.Windows.Size( 1050, 1680 ), new System.Windows.Size( 1080, 1920 ), new System.Windows.Size( 1200, 1920 )
        };
        /// <summary>
        /// Each entry is the PortraitSizes entry at the same index with width and height swapped,
        /// for example 600x800 becomes 800x600, so the two lists line up index by index.
        /// </summary>
        private static readonly Size[] LandscapeSizes = new[]
        { 
            new System.Windows.Size( 800, 600 ), new System.Windows.Size( 848, 480 ), new System.Windows.Size( 1024, 768 ), new System.Windows.Size( 1152, 864 ), new System.Windows.Size( 1280, 720 ), new System.Windows.Size( 1280, 768 ), 
            new System.Windows.Size( 1280, 1024 ), new System.Windows.Size( 1360, 768 ), new System.Windows.Size( 1360, 1024 ), new System.Windows.Size( 1600, 1200 ), 
            new System.Windows.Size( 1680, 1050 ), new System.Windows.Size( 1920, 1080 ), new System.Windows.Size( 1920, 1200 )
        };
        private FrameworkElement[] _PortraitSizeButtons;
        private FrameworkElement[] _LandscapeSizeButtons;
        private System.Windows.Controls.Separator _CanvasSeparator;
        private ButtonDropDown _CanvasCustomSizeButton;
        private ButtonDropDown _CheckedFactoryButton;

        private List<Dictionary<DependencyProperty, object>> _CurrentStyles;

        #endregion

        #region Update ItemContainerGenerator

        private DocumentZoneEditor _DocumentEditor;
        /// <summary>
        /// The setter calls OnDocumentEditorChanged only when the reference changes, passing the
        /// new editor first and the old one second, so the hook can detach from one and attach to
        /// the other.
        /// </summary>
        private DocumentZoneEditor DocumentEditor
        {
            get { return this._DocumentEditor; }
            set
            {
                if (this._DocumentEditor != value)
                {
                    DocumentZoneEditor oldDocumentEditor = this._DocumentEditor;
                    this._DocumentEditor = value;

                    this.OnDocumentEditorChanged(this._DocumentEditor, oldDocumentEditor);
                }
            }
        }

        private ZoneTextWrapper _ZoneTextWrapper;
        private ZoneTableWrapper _ZoneTableWrapper;

        private TableZoneEditor _TableEditor;
        /// <summary>
        /// Works the same way as DocumentEditor: the change hook gets the new editor and then the
        /// previous one, and only when they differ.
        /// </summary>
        private TableZoneEditor TableEditor
        {
            get { return this._TableEditor; }
            set
            {
                if (this._TableEditor != value)
                {
                    TableZoneEditor oldEditor = this._TableEditor;
                    this._TableEditor = value;

                    this.OnTableEditorChanged(this._TableEditor, oldEditor);
                }
            }
        }

        private TableWrapper _TableWrapper;
        private TextWrapper _TextWrapper;
        private ZoneDirectoryTextWrapper _DirectoryZoneTextWrapper;

        #endregion

        /// <summary>
        /// Set only inside the try block of SetupRibbonProperties, and always cleared in its
        /// finally block.
        /// </summary>
        private bool _IgnoreUpdate = false;

        #region Web Zone Factories

        private ElementFactory _ieWebZoneFactory;
        private ElementFactory _modernWebZoneFactory;

        private bool _webSelectionIsActive = false;

        #endregion Web Zone Factories

        #region Media Zone Factories

        private ElementFactory _mediaZoneFactory;
        private bool _mediaZoneSelectionIsActive = false;

        #endregion Media Zone Factories

        #region Align tools

        private AlignState _AlignState = AlignState.AlignToCanvas;

        #endregion

        private static readonly BitmapImage _HelpImageSource = ImageDpiHelper.GetImageResourse("Images/Studio/SimplifiedUi/Help_Medium");
        /// <summary>
        /// With alpha 255 both brushes are fully opaque, a light blue fill and a grey outline.
        /// </summary>
        private static readonly SolidColorBrush TransparentFill = new SolidColorBrush(Color.FromArgb(255, 234, 242, 251));
        private static readonly SolidColorBrush TransparentFillOutline = new SolidColorBrush(Color.FromArgb(255, 160, 160, 160));

        private bool _processGaugeCheck;

        #region ContextGroup

        /// <summary>
        /// Each as-cast gives null when the current editor is of another type. Switching editors
        /// therefore clears the stale editor property and runs its change hook.
        /// </summary>
        void Manager_CurrentZoneEditorChanged(object sender, EventArgs e)
        {
            this.TableEditor = this.Manager.CurrentEditor as TableZoneEditor;
            this.DocumentEditor = this.Manager.CurrentEditor as DocumentZoneEditor;
        }

        #endregion

        /// <summary>
        /// Once a design exists and the surface has left AddZone state, the checked zone factory
        /// button is cleared.
        /// </summary>
        void Manager_DesignStateChanged(object sender, EventArgs e)
        {
            if (Manager.CurrentDesign != null && Manager.DesignState != DesignSurfaceState.AddZone)
            {
                ClearCheckedZone();
            }
        }

        void Manager_CurrentDesignChanged(object sender, EventArgs e)
        {
            SetupRibbonProperties();
        }

        #region Undo / Redo Methods

        private void Manager_UndoRedoCompleted(object sender, EventArgs e)
        {
            SetupRibbonProperties();
        }

        #endregion Undo / Redo Methods

        /// <summary>
        /// Nothing happens when there is no current design. When there is one, the root container
        /// is assumed to be present, because its width is read without a null check.
        /// </summary>
        private void SetupRibbonProperties()
        {
            if (Manager.CurrentDesign != null)
            {
                BaseZone rootContainer = Manager.RootContainer;

                // A square canvas counts as landscape; for example 1080x1920 gives Portrait.
                // Orientation is set outside the guarded block, so its callback runs normally.
                if (rootContainer.Width >= rootContainer.Height)
                {
                    this.CanvasOrientation = CanvasOrientation.Landscape;
                }
                else
                {
                    this.CanvasOrientation = CanvasOrientation.Portrait;
                }

                try
                {
                    // The try/finally makes sure the flag is cleared even if one of these
                    // assignments throws, so later background edits still reach the design.
                    _IgnoreUpdate = true;
                    CanvasSize = new Size(rootContainer.Width, rootContainer.Height);
                    // Example: a 1920x1080 canvas gives min(1920, 1080) / 2 = 540 as the largest
                    // allowed grid spacing.
                    MaxGridLineSpacing = Math.Min(CanvasSize.Width, CanvasSize.Height) / 2;
                    CanvasBrush = rootContainer.Background;
                    this.AlignState = Manager.AlignState;
                }
                finally
                {
                    _IgnoreUpdate = false;
                }

                // These assignments come after the flag is reset, so their callbacks write the
                // loaded values back to CurrentDesign unchanged. The last-used color swatches are
                // refreshed at the same time.
                GridLineSpacing = Manager.CurrentDesign.GridTicks;
                GridColor = Manager.CurrentDesign.GridColor;
                _GridColorBrush.Background = GridColor;
                GuideColor = Manager.CurrentDesign.GuidesColor;
                _GuideColorLastUsed.Background = GuideColor;

                if (Manager != null && Manager.CurrentDesign != null && Manager.CurrentDesign.RootContainer != null)
                {
                    // The transition-in control binds against the root container, so it has to be
                    // rebound every time the design changes.
                    _GlobalPropertyTransitionIn.DataContext = Manager.CurrentDesign.RootContainer;
                }
            }
        }
    }
}
