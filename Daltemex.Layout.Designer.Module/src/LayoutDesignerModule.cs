/*
 * Hosts the layout designer as a module add-in, from icon and event registration in Init through
 * building the whole editing UI when the module is first activated. Activated creates the
 * LayoutDesigner, main page, tab control, timeline, history list and ribbon, then opens a first
 * designer. It queues zoom-to-fit and web server start-up on the dispatcher. The current Designer
 * is tracked in _currentDesigner and mirrored into _layoutDesigner.CurrentDesign, and most command
 * handlers read it. Options edits flow from a lazily built view model back into _settings, and
 * files queued before the backbone connection exists are opened once it is established.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.Win32;
using Object = System.Object;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using System.Reflection;
using DevComponents.WpfDock;
using DevComponents.WpfRibbon;
using DevComponents.WPF.Controls;
using Infralution.Localization.Wpf;
using Daltemex.Common;
using Daltemex.Data;
using MenuItem=DevComponents.WpfRibbon.MenuItem;
using Daltemex.Module;
using Daltemex.Presentation;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Design.AutoSave;
using Daltemex.Presentation.Design.Controls;
using Daltemex.Presentation.Design.Resources;
using Daltemex.Presentation.Design.Views.Ribbon;
using Daltemex.Presentation.Streaming;
using Daltemex.Presentation.Zones;
using Daltemex.Presentation.Zones.Resources;
using Daltemex.Presentation.Transitions;
using Daltemex.Presentation.Effects;
using Daltemex.StaticWebServer;
using Daltemex.Controls;
using Daltemex.Controls.Dialogs;
using Daltemex.BackboneShared;

namespace Daltemex.Presentation.Design
{
    public partial class LayoutDesignerModule : AddInBase
    {
        public const string ConverterExtension = "convert";
        public const string LayoutCreatedMetadataName = "CreationDate";
        public const string LayoutDimensionsMetadataFieldName = "LayoutDimensions";
        public const string LayoutExtension = "layout";
        public const string LayoutLastWriteMetadataName = "LastWriteTime";
        public const string LayoutModifiedByMetadataName = "ModifiedBy";
        public const string LayoutTimelineLengthMetadataFieldName = "TimelineLength";

        /// <summary>
        /// Set in the constructor, so it refers to the most recently constructed instance of this
        /// module.
        /// </summary>
        public static AddInBase RunningModuleReference;

        /// <summary>
        /// The three handler delegates are created once in the constructor and reused on every
        /// BeginInvoke, so each queued call does not allocate a new delegate.
        /// </summary>
        private readonly InvokeMethodCallback _backboneConnectionEstablishedHandler;
        private readonly InvokeMethodCallback _rulerUpdateHandler;
        private readonly InvokeMethodCallback _zoomToFitHandler;

        /// <summary>
        /// Readonly collections and the server identifier are created with the module and live for
        /// its whole lifetime.
        /// </summary>
        private readonly FolderTracker _folderTracker = new FolderTracker();
        private readonly List<Designer> _openDesigners = new List<Designer>();
        private readonly BackboneServerIdentifier _serverIdentifier = BackboneServerIdentifier.Local;

        private DesignerAutoSaveManager _autoSaveManager;
        private BackboneConnection _backboneConnection;
        private bool _closeEmptyTab;
        private Designer _currentDesigner;
        private List<PublishProgress> _currentLayoutUploads;
        private bool _hasRecoverAutoSavedDocumentsRun;
        private bool _initialized;
        private BitmapImage _largeImage;
        private LayoutDesigner _layoutDesigner;
        private LocalBackboneServer _localBackboneServer;
        private MainPage _mainContent;
        private ModuleOptions _moduleOptions;
        private MoxieTabControl _moxieTabControl;
        private List<string> _openFileRequests;
        private Designer _pausedDesign;
        private UIElement _previewMarker;
        private Ribbon _ribbon;
        private LayoutDesignerSettings _settings;
        private bool _shutDownAttemptInProgress;
        private ShutdownDialog _shutdownDialog;
        private BitmapImage _smallImage;
        private StatusBar _statusBar;
        private BackboneDataItem _streamingEnabledDataItem;
        private VisualTimeline _timeline;
        private ListBox _undoListBox;
        private DockWindow _workingDockWindow;
        private int RenderCount;

        /// <summary>
        /// Starts the studio web server services. A null configurator or any exception is only
        /// traced as a warning and never rethrown, so activation, which queues this call, carries
        /// on without the web server.
        /// </summary>
        private void PrepareStudioWebServer()
        {
            try
            {
                StudioWebServerConfigurator webServer = StudioWebServerConfigurator.Instance;
                if (webServer != null)
                {
                    webServer.StartServices();
                }
                else
                {
                    Trace.TraceWarning("Studio Web Server Configurator is null");
                }
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("Studio Web Server Configurator {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Builds the locator from the current backbone connection and the shared web server
        /// configurator, then connects it; the connection must already exist when this is called.
        /// </summary>
        private IStreamingPackageLocatorService BuildStreamingPackageLocatorService()
        {
            IStreamingPackageLocatorService streamLocatorService = StreamingServicesFactory.BuildStreamingPackageLocatorService(_backboneConnection, StudioWebServerConfigurator.Instance);
            StreamingServicesFactory.ConnectStreamingPackageLocatorService();
            return streamLocatorService;
        }

        public string Description
        {
            get { return Daltemex.Presentation.Design.Properties.Resources.LayoutDesignerDescription; }
        }

        public Dispatcher Dispatcher { get; private set; }

        public string Group
        {
            get { return _moduleGroup; }
        }

        public BitmapImage LargeIcon
        {
            get { return _largeImage; }
        }

        public FrameworkElement MainContent
        {
            get { return _mainContent; }
        }

        public string Name
        {
            get { return "Layout Designer"; }
        }

        /// <summary>
        /// Built once on first read from the current _settings values. Later reads return the same
        /// view model, so user edits live there until ApplyOptions copies them back. The first read
        /// needs _layoutDesigner and _settings to be set; Activated reads it only after creating
        /// the LayoutDesigner.
        /// </summary>
        public ModuleOptions Options
        {
            get
            {
                if (_moduleOptions == null)
                {
                    _moduleOptions = new ModuleOptions();
                    _moduleOptions.ViewModel = new ModuleOptionsViewModel
                                                   {
                                                       Dialogs = _layoutDesigner.Dialogs, Width = _settings.LayoutWidth,
                                                       Height = _settings.LayoutHeight,
                                                       EnableAutoSave = _settings.IsAutoSaveEnabled,
                                                       AutoSaveInterval = _settings.AutoSaveInterval,
                                                       SortOrder = _settings.DesignerSortOrder,
                                                       SortDirection = _settings.DesignerSortDirection,
                                                       MediaSetDuration = _settings.MediaSetDuration,
                                                       AutoRefreshTimelineList = _settings.AutoRefreshTimelineListSorting,
                                                       ShowGrid = _settings.ShowGrid,
                                                       GridColorBrush = _settings.GridColorBrush,
                                                       GridLineSpacing = _settings.GridLineSpacing,
                                                       ShowSubdivisions = _settings.ShowSubdivisions,
                                                       EnableSnapToGrid = _settings.EnableSnapToGrid,
                                                       ShowRulers = _settings.ShowRulers,
                                                       GuideColorBrush = _settings.GuideColorBrush
                                                   };
                }
                return _moduleOptions;
            }
        }

        /// <summary>
        /// Only valid after Activated has created _ribbon; before that, reading it throws
        /// NullReferenceException.
        /// </summary>
        public FrameworkElement RibbonContent
        {
            get { return _ribbon._RibbonControl; }
        }

        public BitmapImage SmallIcon
        {
            get { return _smallImage; }
        }

        /// <summary>
        /// Created lazily on first read and then reused.
        /// </summary>
        public StatusBar StatusBarContent
        {
            get
            {
                if (_statusBar == null)
                {
                    _statusBar = new StatusBar();
                }
                return _statusBar;
            }
        }

        public MoxieTabControl TabControl
        {
            get { return _moxieTabControl; }
        }

        /// <summary>
        /// Reports the version of the assembly that contains this module, not the host
        /// application's version.
        /// </summary>
        public string Version
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        #region Constructor

        /// <summary>
        /// Captures the dispatcher of the constructing thread. Every later BeginInvoke from this
        /// class, including backbone callbacks, is marshalled onto that thread.
        /// </summary>
        public LayoutDesignerModule()
        {
            Dispatcher = Dispatcher.CurrentDispatcher;
            _backboneConnectionEstablishedHandler = BackboneConnectionEstablished;
            _rulerUpdateHandler = RepaintOurRuler;
            _zoomToFitHandler = SetProperDesignerZoom;

            RunningModuleReference = this;
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Registers the module's icons, name and host event handlers with the host properties. It
        /// also creates the hardware-accelerated IE host window, applies localization and follows
        /// later UI culture changes.
        /// </summary>
        public override void Init()
        {
            base.Init();

            // A missing icon resource only leaves the icon null, because the IOException is
            // swallowed; the same holds for the large icon below.
            try
            {
                _smallImage = Daltemex.Moxie.ImageResources.ImageDpiConverter.GetImageResourse("Common/ModuleImages/LayoutDesigner_Small");
            }
            catch (IOException)
            {
            }

            try
            {
                _largeImage = Daltemex.Moxie.ImageResources.ImageDpiConverter.GetImageResourse("Common/ModuleImages/LayoutDesigner_Large");
            }
            catch (IOException)
            {
            }

            Properties.SmallIcon = SmallIcon;
            Properties.LargeIcon = LargeIcon;
            Properties.Name = Name;
            Properties.Unloading += Unloading;
            Properties.Activated += Activated;
            Properties.Deactivated += Deactivated;
            Properties.ShowZoom = true;
            Properties.ApplyOptions += ApplyOptions;
            Properties.ShowOptions += ShowOptions;
            Properties.GotFocus += GotFocus;
            Properties.LostFocus += LostFocus;

            Daltemex.Presentation.Zones.Resources.IEHardwareAcceleratorPlaceHolder.CreateHWAIeHostPlayerWindow();
            DoLocalization();
            CultureManager.UICultureChanged += CultureManager_UICultureChanged;
        }

        /// <summary>
        /// Returns true only when the folder's system metadata has an "ApplicationType" entry whose
        /// value is a Guid equal to the fixed player type. A missing entry, or a value of another
        /// type, gives false.
        /// </summary>
        public static bool IsFolderAPlayer(BackboneDataFolder dataFolder)
        {
            Guid playerApplicationType = new Guid("91ACE87D-FD67-437b-A409-54E58FDEC39E");
            MetaDataField applicationTypeField;
            return dataFolder.SystemMetadata.TryGetValue("ApplicationType", out applicationTypeField)
                   && applicationTypeField.Value is Guid
                   && (Guid)applicationTypeField.Value == playerApplicationType;
        }

        /// <summary>
        /// Builds a relative component resource URI from the assembly's simple name. For example, a
        /// FullName of "Foo, Version=…" and "img.png" give "/Foo;Component/img.png".
        /// </summary>
        internal static Uri FormatLocalResourceString(string imgFileName)
        {
            string[] assemblyNameParts = Assembly.GetExecutingAssembly().FullName.Split(',');
            if (assemblyNameParts.Length > 0)
            {
                return new Uri(string.Format("/{0};Component/{1}", assemblyNameParts[0], imgFileName), UriKind.Relative);
            }
            return null;
        }

        /// <summary>
        /// Builds the whole editing environment. Libraries and the local backbone come first,
        /// because the LayoutDesigner is constructed with that server. Commands and gestures are
        /// bound to the main page before the backbone starts. The timeline, history and ribbon are
        /// created after that, and the first designer is created only after the host properties are
        /// set. Any exception is traced and swallowed, which can leave the module partly built.
        /// </summary>
        private void Activated(object sender, ModuleEventArgs e)
        {
            try
            {
                TransitionLibrary.Initialize();

                EffectLibrary.Initialize();

                Stopwatch stopWatch = new Stopwatch();
                stopWatch.Start();
                stopWatch.Stop();
                TimeSpan playerRedesignCreate = stopWatch.Elapsed;

                
                _undoListBox = new ListBox();

                InitializeLocalBackbone();

                // The LayoutDesigner takes the local server, the host's main form and the
                // settings; the timeline, ribbon and options view model below all depend on it.
                _layoutDesigner = new LayoutDesigner(_localBackboneServer, Host.ApplicationMainForm, _settings);

                stopWatch.Start();
                SetupAutoSave();

                _mainContent = new MainPage();
                _mainContent.Focusable = true;

                // The tab control wraps the main page's dock site; activating a tab raises
                // DockWindowActivated, and closing a dock window is routed to DockWindowClosing.
                _moxieTabControl = new MoxieTabControl(_mainContent._DockSite, _mainContent);
                _moxieTabControl.MoxieTabActivatedEvent += DockWindowActivated;
                _mainContent.DockWindowClosing += DockWindowClosing;
                _mainContent.PreviewKeyDown += _MainContent_PreviewKeyDown;
                TabItems.SetTabControl(_moxieTabControl);
                
                InitializeCommands(_mainContent);

                // Keyboard shortcuts: Alt+Enter opens zone properties, Ctrl+G and Ctrl+Shift+G
                // group and ungroup, and Ctrl+Q and Ctrl+Shift+Q do the same for 3D groups. F2
                // renames, Ctrl+Shift+L and Ctrl+Shift+Z make layout and zone thumbnails, and F5
                // plays.
                DesignCommands.ZoneProperties.InputGestures.Add(new KeyGesture(Key.Return, ModifierKeys.Alt));
                DesignCommands.GroupZones.InputGestures.Add(new KeyGesture(Key.G, ModifierKeys.Control));
                DesignCommands.UngroupZones.InputGestures.Add(new KeyGesture(Key.G, ModifierKeys.Control | ModifierKeys.Shift));
                DesignCommands.GroupZones3D.InputGestures.Add(new KeyGesture(Key.Q, ModifierKeys.Control));
                DesignCommands.UngroupZones3D.InputGestures.Add(new KeyGesture(Key.Q, ModifierKeys.Control | ModifierKeys.Shift));
                DesignCommands.Rename.InputGestures.Add(new KeyGesture(Key.F2));
                DesignCommands.LayoutThumbnail.InputGestures.Add(new KeyGesture(Key.L, ModifierKeys.Control | ModifierKeys.Shift));
                DesignCommands.ZoneThumbnail.InputGestures.Add(new KeyGesture(Key.Z, ModifierKeys.Control | ModifierKeys.Shift));
                MediaCommands.Play.InputGestures.Add(new KeyGesture(Key.F5));

                _layoutDesigner.SetOpenSourceHandler(OpenSource);

                stopWatch.Stop();
                TimeSpan finishLayoutDesignerCreate = stopWatch.Elapsed - playerRedesignCreate;

                StartBackbone();
                
                stopWatch.Start();
                _timeline = new VisualTimeline();
                _timeline.ContextMenu = ZoneContextMenu.GetContextMenu(_layoutDesigner.Commands);
                _timeline.ViewModel = new TimelineViewModel(_layoutDesigner);
                // _timeline was just created, so in practice this guards only against _settings
                // being null.
                if (_settings != null && _timeline != null && _timeline.ViewModel != null)
                {
                    _timeline.ViewModel.AutoRefreshTimelineListSorting = _settings.AutoRefreshTimelineListSorting;
                }
                // The timeline panel cannot be closed or docked as a document, so it always stays
                // in the timeline group.
                DockWindow timelineWindow = new DockWindow
                                                {
                                                    Background = ModernProfile.ColorOffice2016Dark,
                                                    Content = _timeline,
                                                    Header = Daltemex.Presentation.Design.Properties.Resources.Timeline,
                                                    CanDockAsDocument = false,
                                                    CanClose = false
                                                };
                _timeline.FocusVisualStyle = null;
                timelineWindow.OptionsMenu = false;

                _mainContent._TimelineWindowGroup.Items.Add(timelineWindow);
                stopWatch.Stop();
                TimeSpan timelineCreate = stopWatch.Elapsed - finishLayoutDesignerCreate;
                _undoListBox = new ListBox();
                // The history panel shows the current designer's UndoManager, which
                // ActivateDesigner sets as the list's ItemsSource.
                DockWindow undoWindow = new DockWindow
                                            {
                                                Background = ModernProfile.ColorOffice2016Dark,
                                                Header = Localized.GetCommonString(Localized.MoxieCommon.History),
                                                CanDockAsDocument = false,
                                                CanClose = false,
                                                Content = _undoListBox
                                            };
                _undoListBox.FocusVisualStyle = null;

                _mainContent._UndoWindowGroup.Items.Add(undoWindow);
                stopWatch.Start();
                _ribbon = new Ribbon(_layoutDesigner);
                new RibbonViewModel(_ribbon, _layoutDesigner);
                stopWatch.Stop();
                TimeSpan ribbonCreate = stopWatch.Elapsed - timelineCreate;

                SetupAutoSave();

                Properties.MainContent = MainContent;

                // The options page is offered only when a local backbone server exists, which also
                // keeps the lazy Options getter from being read otherwise.
                if (_localBackboneServer != null)
                {
                    Properties.OptionsContent = Options;
                }

                Properties.RibbonContent = RibbonContent;
                Properties.StatusBarContent = StatusBarContent;

                CreateNewDesigner();

                // Queued at Background priority so zoom-to-fit runs after the new designer has
                // been laid out; the web server start, at Normal priority, runs before it.
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, _zoomToFitHandler);
                
                System.Action action = () =>
                                    {
                                        PrepareStudioWebServer();
                                    };
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, action);
            }
            catch (Exception ex)
            {
                Trace.TraceError("Layout Designer activation failed: {0}", ex.ToString());
            }
        }

        #endregion

        /// <summary>
        /// Makes the given designer current. A different previous designer is deactivated first.
        /// The new one is pushed into the LayoutDesigner together with the backbone connection, and
        /// its zone selection, zoom level and undo history are restored. Passing null throws
        /// ArgumentNullException.
        /// </summary>
        private void ActivateDesigner(Designer designer)
        {
            if (designer == null)
            {
                throw new ArgumentNullException("designer");
            }

            if ((_currentDesigner != null) && (_currentDesigner != designer))
            {
                DeactivateDesigner(_currentDesigner);
                _currentDesigner = null;
            }

            _currentDesigner = designer;
            _layoutDesigner.CurrentDesign = designer;
            _layoutDesigner.CurrentConnection = _backboneConnection;
            _currentDesigner.ReselectOldSelectedZones();
            Zoom.Value = designer.Zoom;
            _undoListBox.ItemsSource = designer.UndoManager;
            
            // Runs only once per designer, because of the WebZoneCheckCompleted flag.
            CheckForDeprecatedWebZones(_currentDesigner);

            // Ruler repaint is deferred to Background priority so it uses the layout produced by
            // the zoom and selection changes above.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, _rulerUpdateHandler);
        }

        /// <summary>
        /// Sets WebZoneCheckCompleted before scanning, so each designer is checked only once. Only
        /// direct children of the root container are examined. The first plain Web zone, or the
        /// first W3C-validation web zone using the AngularJS or Modern renderer, triggers the
        /// conversion question and stops the scan.
        /// </summary>
        private void CheckForDeprecatedWebZones(Designer _currentDesigner)
        {
            if (_currentDesigner != null && !_currentDesigner.WebZoneCheckCompleted)
            {
                _currentDesigner.WebZoneCheckCompleted = true;
                ZoneCollection zones = ((ContainerZone)(object)_currentDesigner.PresentationFile.Content).Children;
                foreach(BaseZone zone in zones)
                {
                    if (zone.ZoneType == ZoneType.Web)
                    {
                        ActivateWebConversionQuestion();
                        break;
                    }
                    else if (zone.ZoneType == ZoneType.WebW3CValidation)
                    {
                        WebZoneModern webZone = zone as WebZoneModern;
                        if (webZone.WebRenderer == WebRendererType.AngularJS
                            || webZone.WebRenderer == WebRendererType.Modern)
                        {
                            ActivateWebConversionQuestion();
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Defers the conversion prompt by 3.5 seconds so it appears after the designer is on
        /// screen. Each call starts its own timer.
        /// </summary>
        private void ActivateWebConversionQuestion()
        {
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(3500);
            timer.Tick += WebConversionTimerTick;
            timer.Start();
        }

        /// <summary>
        /// Detaches and stops the timer on its first tick, so each timer shows the prompt only
        /// once. Only a Yes answer starts the web browser conversion.
        /// </summary>
        private void WebConversionTimerTick(object sender, EventArgs e)
        {
            DispatcherTimer timer = sender as DispatcherTimer;
            if (timer != null)
            {
                timer.Tick -= WebConversionTimerTick;
                timer.Stop();

                timer = null;
            }

            MessageBoxResult result = ShowWarningDialog();

            if (result == MessageBoxResult.Yes)
            {
                DoWebBrowserConversion();
            }
        }

        /// <summary>
        /// Adds a tab for the designer; a designer without a file name gets an empty path. The tab
        /// is selected only while no shutdown attempt is in progress, so closing does not switch
        /// tabs. The designer is also registered with auto-save, and its dock window becomes the
        /// one watched for layout updates.
        /// </summary>
        private void AddDesigner(Designer designer)
        {
            string filePath = string.Empty;
            if (!string.IsNullOrEmpty(designer.FileName))
            {
                filePath = designer.FileName;
            }
            _moxieTabControl.AddMoxieTab(designer.DockWindow, designer.DisplayName, filePath);
            if (_shutDownAttemptInProgress == false)
            {
                _moxieTabControl.SelectMoxieTab(designer.DockWindow);
                designer.DockWindow.IsSelected = true;
            }
            _autoSaveManager.Documents.Add(designer);

            _workingDockWindow = designer.DockWindow;
            _workingDockWindow.LayoutUpdated += DockWindowLayoutUpdated;
        }

        /// <summary>
        /// Copies every edited value from the options view model back into _settings and pushes the
        /// auto-save and timeline values to their live objects before persisting. It assumes the
        /// Options getter has already created _moduleOptions.
        /// </summary>
        private void ApplyOptions(object sender, ModuleEventArgs e)
        {
            _settings.LayoutWidth = _moduleOptions.ViewModel.Width;
            _settings.LayoutHeight = _moduleOptions.ViewModel.Height;
            _settings.IsAutoSaveEnabled = _moduleOptions.ViewModel.EnableAutoSave;
            _settings.AutoSaveInterval = _moduleOptions.ViewModel.AutoSaveInterval;
            _settings.DesignerSortOrder = _moduleOptions.ViewModel.SortOrder;
            _settings.DesignerSortDirection = _moduleOptions.ViewModel.SortDirection;

            _settings.MediaSetDuration = _moduleOptions.ViewModel.MediaSetDuration;
            _settings.AutoRefreshTimelineListSorting = _moduleOptions.ViewModel.AutoRefreshTimelineList;

            _settings.ShowGrid = _moduleOptions.ViewModel.ShowGrid;
            _settings.GridColorBrush = _moduleOptions.ViewModel.GridColorBrush;
            _settings.GridLineSpacing = _moduleOptions.ViewModel.GridLineSpacing;
            _settings.ShowSubdivisions = _moduleOptions.ViewModel.ShowSubdivisions;
            _settings.EnableSnapToGrid = _moduleOptions.ViewModel.EnableSnapToGrid;

            _settings.ShowRulers = _moduleOptions.ViewModel.ShowRulers;
            _settings.GuideColorBrush = _moduleOptions.ViewModel.GuideColorBrush;

            _autoSaveManager.IsEnabled = _settings.IsAutoSaveEnabled;
            _autoSaveManager.AutoSaveInterval = _settings.AutoSaveInterval;
            if (_settings != null && _timeline != null && _timeline.ViewModel != null)
            {
                _timeline.ViewModel.AutoRefreshTimelineListSorting = _settings.AutoRefreshTimelineListSorting;
            }

            _settings.Save();
        }

        /// <summary>
        /// Runs on the dispatcher thread once the backbone is connected. It makes sure the default
        /// server folders for active content, images, multimedia, content and page ticker exist,
        /// sets up streaming mode and the property resolver, and then opens every file path that
        /// was queued before the connection existed.
        /// </summary>
        private void BackboneConnectionEstablished()
        {
            _backboneConnection.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.ActiveContent));
            _backboneConnection.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Images));
            _backboneConnection.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Multimedia));
            _backboneConnection.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Content));
            _backboneConnection.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.PageTicker));
            ResolveAndInitializeStreamingEnabledMode();
           
            _backboneConnection.PropertyResolver = DesignerPropertyResolver;

            if (_openFileRequests != null)
            {
                foreach (string filePath in _openFileRequests)
                {
                    OpenDesigner(filePath);
                }
            }
        }

        /// <summary>
        /// Hands the work to the dispatcher captured in the constructor, so the connection handler
        /// never runs on the calling thread.
        /// </summary>
        private void BackboneConnectionEstablishedAsync()
        {
            Dispatcher.BeginInvoke(_backboneConnectionEstablishedHandler);
        }

        /// <summary>
        /// Enabled only when a designer is open, at least one zone is selected, the root container
        /// is not selected, and every selected zone is modifiable with a pixel-based Left.
        /// AlignZones then needs two or more zones, while AlignToCanvas needs one. For example, a
        /// single zone under AlignZones is disabled, and any other AlignState leaves the command
        /// disabled.
        /// </summary>
        private void CanAlignLeftSelectedZones(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            if ((_currentDesigner != null) && (_layoutDesigner.SelectedZones.Count > 0) && !_layoutDesigner.SelectedZones.Contains(_layoutDesigner.RootContainer) && _layoutDesigner.SelectedZones.All(z => _layoutDesigner.CanModifyZone(z) && PropertyExtensionManager.GetPropertyType(z, BaseZone.LeftProperty) == PropertyType.PixelTrueLocation))
            {
                if (_layoutDesigner.AlignState == AlignState.AlignZones)
                {
                    e.CanExecute = _layoutDesigner.SelectedZones.Count > 1;
                }
                else if (_layoutDesigner.AlignState == AlignState.AlignToCanvas)
                {
                    e.CanExecute = true;
                }
            }
        }

        /// <summary>
        /// Same rules as the left-alignment check, applied to each zone's Top property.
        /// </summary>
        private void CanAlignTopSelectedZones(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            if ((_currentDesigner != null) && (_layoutDesigner.SelectedZones.Count > 0) && !_layoutDesigner.SelectedZones.Contains(_layoutDesigner.RootContainer) && _layoutDesigner.SelectedZones.All(z => _layoutDesigner.CanModifyZone(z) && PropertyExtensionManager.GetPropertyType(z, BaseZone.TopProperty) == PropertyType.PixelTrueLocation))
            {
                if (_layoutDesigner.AlignState == AlignState.AlignZones)
                {
                    e.CanExecute = _layoutDesigner.SelectedZones.Count > 1;
                }
                else if (_layoutDesigner.AlignState == AlignState.AlignToCanvas)
                {
                    e.CanExecute = true;
                }
            }
        }

        private void CanBringForward(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _layoutDesigner.CanBringForward(_layoutDesigner.SelectedZones);
        }

        /// <summary>
        /// Returns true at once for an unmodified designer. Otherwise it selects this module in the
        /// host and activates the designer so the prompt refers to the visible tab, then asks
        /// Yes/No/Cancel. Cancel blocks closing, Yes closes only if the save succeeds, and No
        /// allows closing without saving.
        /// </summary>
        private bool CanCloseDesigner(Designer designer)
        {
            if (designer.IsModified)
            {
                HostExtras.Select(Name, string.Empty);
                ActivateDesigner(designer);
                MessageBoxResult result = MessageBox.Show(
                    designer.DisplayName + "* " + Daltemex.Presentation.Design.Properties.Resources.HasBeenModified + Environment.NewLine +
                    Daltemex.Presentation.Design.Properties.Resources.DoYouWantToSaveYourChanges,
                    Daltemex.Presentation.Design.Properties.Resources.SaveChanges, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                if (result == MessageBoxResult.Cancel)
                {
                    return false;
                }

                if (result == MessageBoxResult.Yes)
                {
                    // ActivateDesigner just made this designer current, so _currentDesigner is the
                    // one being closed.
                    bool success = SaveDesigner(_currentDesigner);
                    return success;
                }
            }

            return true;
        }

        /// <summary>
        /// The close command stays disabled while only one designer is open, so the last tab cannot
        /// be closed through it.
        /// </summary>
        private void CanCloseDesigner(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (_layoutDesigner.CurrentDesign != null) && (_openDesigners.Count > 1);
        }

        private void CanDistributeRowsColumns(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled when every selected zone is a table, or whenever table editing is active
            // even with nothing selected.
            e.CanExecute = (_layoutDesigner.SelectedZones.Count > 0 && _layoutDesigner.SelectedZones.All(z => z is TableZone)) || _layoutDesigner.IsTableEditing;
        }

        /// <summary>
        /// Besides enabling the command, resets any ribbon button parameter to unchecked and flags
        /// the value as changed so the ribbon refreshes it.
        /// </summary>
        private void CanExecuteAlways(object sender, CanExecuteRoutedEventArgs e)
        {
            IButtonCommandParameter ribbonCommand = e.Parameter as IButtonCommandParameter;
            if (ribbonCommand != null)
            {
                ribbonCommand.IsChecked = false;
                ribbonCommand.ValueChanged = true;
            }
            e.CanExecute = true;
        }

        /// <summary>
        /// Syncs each grid toggle button's checked state with the current designer. If there is no
        /// ribbon parameter, designer or LayoutDesigner, it returns without setting CanExecute, so
        /// the command remains disabled.
        /// </summary>
        private void CanExecuteGridLines(object sender, CanExecuteRoutedEventArgs e)
        {
            IButtonCommandParameter ribbonCommand = e.Parameter as IButtonCommandParameter;
            if (ribbonCommand == null || _currentDesigner == null || _layoutDesigner == null)
            {
                return;
            }
            if (e.Command == DesignCommands.ToggleGrid)
            {
                ribbonCommand.IsChecked = _currentDesigner.GridVisible;
                ribbonCommand.ValueChanged = true;

                e.CanExecute = _layoutDesigner.CurrentDesign != null;
            }

            else if (e.Command == DesignCommands.ToggleGridShowMinors)
            {
                // The minor-lines toggle is enabled only when GridTicks is at least 50. For
                // example, with 25 ticks it stays disabled and its checked state is not refreshed.
                if (_layoutDesigner.CurrentDesign != null && _layoutDesigner.CurrentDesign.GridTicks >= 50)
                {
                    ribbonCommand.IsChecked = _currentDesigner.GridShowMinors;
                    ribbonCommand.ValueChanged = true;

                    e.CanExecute = _layoutDesigner.CurrentDesign != null;
                }
            }

            else if (e.Command == DesignCommands.ToggleSnapToGrid)
            {
                ribbonCommand.IsChecked = _currentDesigner.SnapToGridEnabled;
                ribbonCommand.ValueChanged = true;

                e.CanExecute = _layoutDesigner.CurrentDesign != null;
            }
        }
    }
}
