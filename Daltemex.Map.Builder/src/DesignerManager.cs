/*
 * Coordinates the open map designers: it creates each designer and its tab, and tracks every
 * designer in one table with its backing data item, map container and loaded map file. It opens
 * and saves map definitions on the local file system or on a data server. Startup runs through
 * callbacks: the constructor starts a local backbone server, whose Initialized callback connects
 * to the default data server; when that connection initializes, queued open requests are replayed,
 * shared services are registered and an empty default map is shown. It also acts as the property
 * manager that writes values and bindings onto selected map objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using System.Xml.Linq;
using DevComponents.WpfRibbon;
using Daltemex.Controls;
using Daltemex.Controls.Commands;
using Daltemex.Controls.Dialogs;
using Daltemex.Data;
using Daltemex.MapBuilder.Controls;
using Daltemex.MapBuilder.Properties;
using Daltemex.Presentation;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Design;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Wayfinding.Data;
using DevComponents.WpfDock;
using ConnectionState=Daltemex.Data.ConnectionState;
using Environment=System.Environment;
using Path=System.IO.Path;
using Action=System.Action;

namespace Daltemex.MapBuilder
{
    /// <summary>
    /// Implements three contracts: designer commands for the host, property change notification
    /// (the data window and its grid use this object as their DataContext), and the property
    /// manager that every PropertyWrapper built here receives as its owner.
    /// </summary>
    public class DesignerManager : IDesignerManager, INotifyPropertyChanged, IPropertyManager
    {
        /// <summary>
        /// Used only to post the keyboard-focus action through the dispatcher when a designer tab
        /// is activated.
        /// </summary>
        private delegate void NoParamsDel();

        internal static Version SettingsVersion = new Version(6, 3);
        /// <summary>
        /// Compared exactly, and case-sensitively, with the "Extension" system metadata of a data
        /// item in IsDataItemAMapDefinitionFile.
        /// </summary>
        public const string MapExtension = "mmap";
        /// <summary>
        /// Raised through OnDesignStateChanged, and only when SetDesignerState moves the current
        /// designer to a state different from the one it had before the call.
        /// </summary>
        public event EventHandler DesignStateChanged
        {
            add
            {
                _DesignStateChanged += value;
            }
            remove
            {
                _DesignStateChanged -= value;
            }
        }

        /// <summary>
        /// Holds the objects currently being edited in the property dialog. DoProperties clears and
        /// refills it on every call, and it is exposed read-only as SelectedItems.
        /// </summary>
        MapObjectCollection _SelectedItems = new MapObjectCollection();   
        private event EventHandler _DesignStateChanged;
        /// <summary>
        /// Raised through OnNotifyPropertyChanged for CurrentDesigner, ActiveDesigner and
        /// IsDataWindowVisible, which lets bindings on the data window follow the manager.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _PropertyChanged += value;}
            remove { _PropertyChanged -= value; }
        }
        private event PropertyChangedEventHandler _PropertyChanged;

        public IMapDesigner ActiveDesigner
        {
            get { return _ActiveDesigner; }
        }

        public DockWindow ActiveDockWindow
        {
            get { return _ActiveDockWindow; }
            set { _ActiveDockWindow = value; }
        }

        public MapDesigner CurrentDesigner
        {
            get { return _ActiveDesigner; }
            // ActiveDesigner and CurrentDesigner read the same field, so both names are announced
            // together. Assigning the designer that is already current raises nothing. Writing the
            // internal field directly bypasses both notifications.
            set
            {
                if (_ActiveDesigner != value)
                {
                    _ActiveDesigner = value;
                    OnNotifyPropertyChanged("CurrentDesigner");
                    OnNotifyPropertyChanged("ActiveDesigner");
                }
            }
        }
        /// <summary>
        /// Created lazily by the save paths when image publishing returns a progress object.
        /// progress_Complete removes finished entries and closes the module's shutdown dialog once
        /// none remain.
        /// </summary>
        public List<PublishProgress> CurrentUploads
        {
            get { return _CurrentUploads; }
            set { _CurrentUploads = value; }
        }
        /// <summary>
        /// Null until OnLocalServerInitialized has connected to a data server. The open and save
        /// paths treat null as not ready: they queue the request or return false.
        /// </summary>
        public BackboneConnection DataConnection { get { return _Connection; } }
        public string DefaultDataServerAlias { get { return _DefaultDataServerAlias; } }

        /// <summary>
        /// Written by the data window's IsVisibleChanged handler. The notification is raised only
        /// on a real change.
        /// </summary>
        public bool IsDataWindowVisible
        {
            get { return _IsDataWindowVisible; }
            set 
            {
                if (_IsDataWindowVisible != value)
                {
                    _IsDataWindowVisible = value;
                    OnNotifyPropertyChanged("IsDataWindowVisible");
                }
            }
        }
        /// <summary>
        /// Filled once, at the end of the constructor. DoProperties hands the whole list to the
        /// property dialog, which shows only the wrappers whose Enabled is true.
        /// </summary>
        public List<PropertyWrapper> PropertyWrappers { get; private set; }
        
        public IItemList<DependencyObject> SelectedItems
        {
            get { return _SelectedItems; }
        }

        internal DialogManager Dialogs
        {
            // Created on first access because it needs the local server, the application's main
            // window and the module. The first use must therefore come after the constructor has
            // run and after a main window exists.
            get
            {
                if (_Dialogs == null)
                {
                    _Dialogs = new DialogManager(_LocalServer, Application.Current.MainWindow,_ModuleRef);
                }
                return _Dialogs;
            }
        }
        /// <summary>
        /// Set to true by DataServerConnectionInitialized and reset to false in the constructor and
        /// in Shutdown.
        /// </summary>
        internal bool IsConnectedToDataServer { get; private set; }
        internal LocalBackboneServer LocalServer { get { return _LocalServer; } }

        private DockWindow _ActiveDockWindow = null;
        internal MapDesigner _ActiveDesigner = null;
        private bool _CloseEmptyDesigner;
        private Daltemex.Data.BackboneConnection _Connection;
        private DockWindow _DataWindow = new DockWindow();
        private string _DefaultDataServerAlias = string.Empty;
        private MapDesigner _DefaultEmptyDesigner = null;
        /// <summary>
        /// Both paths come from DataPathUtils, one for map definitions and one for images. The map
        /// path is passed by ref to the open and save dialogs, so those dialogs can change it
        /// between calls.
        /// </summary>
        private string _DefaultMapFilePath = Daltemex.Data.DataPathUtils.DefaultDataServerPath(Daltemex.Data.DataPathUtils.DestinationType.DataServer);
        private string _DefaultMapImageFilePath = Daltemex.Data.DataPathUtils.DefaultDataServerPath(Daltemex.Data.DataPathUtils.DestinationType.ImageServer);

        /// <summary>
        /// Has one entry per open designer. The tuple holds the backing data item (null for new and
        /// file-system maps), the designer's map container, and the loaded or last saved map file
        /// (null until a load or save). GetNewDesignerInstance adds entries, loads and saves
        /// replace them, and CloseDesigner and OnDockWindowClosing remove them. The key order is
        /// used to name new maps and to pick the next current designer.
        /// </summary>
        private Dictionary<MapDesigner, Tuple<BackboneDataItem, Daltemex.Presentation.Wayfinding.Data.MapContainer, WayfindingMapFile>> _DesignerTable =
                   new Dictionary<MapDesigner, Tuple<BackboneDataItem, Daltemex.Presentation.Wayfinding.Data.MapContainer,WayfindingMapFile> > ();
        private List<PublishProgress> _CurrentUploads;
        private DialogManager _Dialogs;
        /// <summary>
        /// Keyed by request id. It holds opens waiting for a data connection (ResolvePointer) and
        /// data-server opens waiting for an is-latest reply or a value change (IsLatestPending).
        /// </summary>
        private Dictionary<Guid, FileOpenRequestItem> _PendingOpenFileRequests = new Dictionary<Guid, FileOpenRequestItem>();
        private bool _IsDataWindowVisible;
        /// <summary>
        /// True only while the cross-area links window is shown modally. During that time
        /// CanDoProperties reports true regardless of the selection.
        /// </summary>
        private bool _IsModalDialogOpened;
        private Daltemex.Data.LocalBackboneServer _LocalServer;
        private MainForm _MainForm;
        private MapBuilderModule _ModuleRef;
        private MoxieTabControl _MoxieTabControl;
        /// <summary>
        /// Filled by BuildServices once the data connection initializes, handed to every designer
        /// and used when map files are loaded. Designers all receive the same container object, so
        /// services added later are visible to designers created earlier.
        /// </summary>
        private IServiceProvider _ServiceProvider = new ServiceContainer();
        private readonly EnvironmentService _environment = new EnvironmentService(false);

        public DesignerManager(MapBuilderModule moduleRef)
        {
            // With a null module the constructor stops here, leaving no event wiring, no local
            // server and an empty PropertyWrappers.
            if (moduleRef == null)
            {
                return;
            }
            _ModuleRef = moduleRef;
            _MainForm = (moduleRef.MainContent as MainForm);
            
            _MoxieTabControl = (moduleRef.MainContent as MainForm).MoxieTabControl;
            // Tab activation is how the current designer changes when the user switches tabs, and
            // DockWindowClosing is where a closing tab's designer gets its save prompt.
            _MoxieTabControl.MoxieTabActivatedEvent += OnMoxieTabActivatedEvent;

            _MainForm.DockWindowClosing += OnDockWindowClosing;
            IsConnectedToDataServer = false;

            // The data window starts auto-hidden and cannot be closed or docked as a document;
            // ToggleDataWindowVisibility later flips only its auto-hide state.
            _DataWindow.Header = Resources.DataWindowCaption;
            _DataWindow.CanDockAsDocument = false;
            _DataWindow.CanClose = false;
            _DataWindow.IsAutoHide = true;
            _DataWindow.OptionsMenu = false;
            _DataWindow.DataContext = this;
           
            // The grid binds to this manager. Its SelectionChanged handler copies grid selections
            // onto the current designer's drawing surface.
            MapDataControl datagrid = new MapDataControl() { DataContext = this };
            _DataWindow.Content = datagrid;
            if (datagrid != null)
            {
                datagrid.FocusVisualStyle = null;
            }
            datagrid.SelectionChanged += dataGridControl_SelectionChanged; 
            _MainForm.FloatGroup.Items.Add(_DataWindow);

            // this code needs to be created once: at the beginning of the program.
            _LocalServer = new Daltemex.Data.LocalBackboneServer();
            // Both handlers are attached before StartServer is called, so the server's Initialized
            // callback has a listener when the startup chain begins.
            _LocalServer.Initialized += OnLocalServerInitialized;
            _LocalServer.IsDataServerConnectedChanged += OnIsDataServerConnectedChanged;

            _DataWindow.Deactivated += _DataWindow_Deactivated;
            _DataWindow.IsVisibleChanged += _DataWindow_IsVisibleChanged;
            
            // Starts the local server under the module's application id, with the executing
            // assembly, a display name and the assembly version. Server initialization then
            // continues in OnLocalServerInitialized.
            _LocalServer.StartServer(MapBuilderModule.MapBuilderModuleApplicationGuid, Assembly.GetExecutingAssembly(), "Map Builder", Assembly.GetExecutingAssembly().GetName().Version);
            PropertyWrappers = new List<PropertyWrapper>();
           InitializePropertyWrappers();

        }

        private void InitializePropertyWrappers()
        {
            // Registers nine wrappers, all in the StdDesigner group. Their order here is the order
            // of the list passed to the property dialog.
            CreatePropertyWrapper(MapPoint.CoordinatesProperty, PropertyGroup.StdDesigner);
            CreatePropertyWrapper(MapPoint.PIDProperty, PropertyGroup.StdDesigner);
            CreatePropertyWrapper(MapPoint.TypeProperty, PropertyGroup.StdDesigner);
            CreatePropertyWrapper(MapPoint.NameProperty, PropertyGroup.StdDesigner);
            CreatePropertyWrapper(MapPoint.StatusProperty, PropertyGroup.StdDesigner);
            CreatePropertyWrapper(MapPoint.TagsProperty, PropertyGroup.StdDesigner);
            CreatePropertyWrapper(MapPoint.ShowInDirectoryProperty, PropertyGroup.StdDesigner);
            CreatePropertyWrapper(MapPoint.IsLockedProperty, PropertyGroup.StdDesigner);
            CreatePropertyWrapper(MapLink.DirectionProperty, PropertyGroup.StdDesigner);
        
        }

        /// <summary>
        /// Combines several dependency properties under one caller-supplied name and description,
        /// and registers the result in the same list as the single-property wrappers.
        /// </summary>
        private MultiplePropertyWrapper CreateMultiPropertyWrapper(string defaultName, string defaultDescription, DependencyProperty[] dependencyProperties, PropertyGroup group)
        {

            MultiplePropertyWrapper wrapper = new MultiplePropertyWrapper(defaultName, defaultDescription, dependencyProperties, group, this);
            PropertyWrappers.Add(wrapper);
            return wrapper;
        }
              
        private PropertyWrapper CreatePropertyWrapper(DependencyProperty dependencyProperty, PropertyGroup group)
        {
            // Display text is looked up in the property resources by the property's registered
            // name, and the description under the same name followed by "Description". For a
            // property registered as "Tags", the keys are "Tags" and "TagsDescription".
            // ResourceManager.GetString yields null when a key is missing.
            string defaultName = Property.PropertyResources.ResourceManager.GetString(dependencyProperty.Name);
            string descriptionName = dependencyProperty.Name + "Description";
            string defaultDescription = Property.PropertyResources.ResourceManager.GetString(descriptionName);
            PropertyWrapper wrapper = new PropertyWrapper(defaultName, defaultDescription, dependencyProperty, group, this);
            PropertyWrappers.Add(wrapper);
            return wrapper;
        }

        /// <summary>
        /// The close command is enabled only while more than one tab is present, so this check
        /// never allows closing the last remaining tab.
        /// </summary>
        public bool CanCloseActiveMapDesigner()
        {
            if (_MoxieTabControl != null && _MoxieTabControl.Items.Count > 1)
            {
                return true;
            }
            return false;
        }

        public bool CanDoProperties()
        {
            bool canExecute = false;
            // While the cross-links window is open the properties command stays available.
            // Otherwise availability follows whether the current designer has objects selected.
            if (_IsModalDialogOpened)
            {
                return true;
            }
            canExecute = CurrentDesigner.HasObjectsSelected;
            return canExecute;

        }

        public bool CanExecuteDelete()
        {
            if (CurrentDesigner == null)
            {
                return false;
            }
            // Deleting is refused while the designer is in TestMode, even with objects selected.
            return CurrentDesigner.State != DesignerState.TestMode && CurrentDesigner.HasObjectsSelected;
        }

        public bool CanGroup()
        {
            if (CurrentDesigner == null || CurrentDesigner.DrawingSurface == null)
            {
                return false;
            }
            // Grouping needs at least one selected MapThumb. Other selected visuals, such as
            // connections, do not count.
            return CurrentDesigner.DrawingSurface.SelectedItems.OfType<MapThumb>().Count() > 0;
        }

        /// <summary>
        /// Closes the active map designer
        /// </summary>
        public void CloseActiveMapDesigner()
        {
            // Goes through CloseMapDesigner, so a modified map prompts to save before its tab
            // closes.
            CloseMapDesigner(CurrentDesigner);
        }

        public void CreateNewMapDesigner() 
        {
            // Passing false keeps this designer out of _DefaultEmptyDesigner, so
            // CloseFirstEmptyDesigner never closes a map the user created explicitly.
            CreateDefaultMapDesignerView(false);
        }

        public void DoAlignCommand(RoutedCommand cmd)
        {

            // Commands are matched by reference against the MapBuilderCommands instances. Any
            // other command falls through every branch and does nothing.
            if (cmd == MapBuilderCommands.AlignLeft)
            {
                CurrentDesigner.DoAlignLeft();

            }
            else if (cmd == MapBuilderCommands.AlignHorzCenter)
            {
                CurrentDesigner.DoAlignHorzCenter();

            }
            else if (cmd == MapBuilderCommands.AlignRight)
            {
                CurrentDesigner.DoAlignRight();

            }
            else if (cmd == MapBuilderCommands.AlignTop)
            {
                CurrentDesigner.DoAlignTop();

            }
            else if (cmd == MapBuilderCommands.AlignVertCenter)
            {
                CurrentDesigner.DoAlignVertCenter();

            }
            else if (cmd == MapBuilderCommands.AlignBottom)
            {
                CurrentDesigner.DoAlignBottom();

            }
            else if (cmd == MapBuilderCommands.AlignToLine)
            {
                CurrentDesigner.DoAlignToLine();

            }
        }
        /// <summary>
        /// Handles the DeleteCurrentArea Command.  This command removes the current active map area for the current designer.
        /// </summary>
         public void DoDeleteCurrentArea()
         {
             if (CurrentDesigner != null)
             {
                 MapArea currMapArea = CurrentDesigner.CurrentMapArea;
                 // The area name and a newline are the format arguments of the confirmation text.
                 // The area is removed only when the user answers Yes.
                 string msg = String.Format(Resources.DeleteAreaConfirmation, currMapArea.Name, Environment.NewLine);

                 if (DialogManager.ShowMsgBoxYesNo(msg, Resources.DeleteAreaMsgCaption))
                 {
                     CurrentDesigner.RemoveMapArea(currMapArea);
                 }
             }
         }

         public void DoDeleteSelectedObjects()
         {
             CurrentDesigner.DeleteSelectedItems();
             // Focus goes back to the drawing surface after deletion, so keyboard input keeps
             // reaching the designer.
             Keyboard.Focus(CurrentDesigner.DrawingSurface);
         }

         public void DoGroup()
         {
             CurrentDesigner.DoGroup();
         }

         public void DoMapAreaProperties()
         {
             // Without a designer or with no areas the dialog is not shown. Otherwise only the
             // current area is edited, and false marks it as an existing area rather than a new
             // one.
             if (CurrentDesigner == null || CurrentDesigner.MapAreaList == null || CurrentDesigner.MapAreaList.Count == 0)
             {
                 return;
             }
             DoMapAreaProperties(new List<MapArea>() { CurrentDesigner.CurrentMapArea }, false);
         }

         public void DoNewMapArea()
         {
             DoInsertNewMapArea();
         }

         public void DoProperties(object args)
         {
            
             // When args is an enumerable of DependencyObject, those objects are edited. Anything
             // else, including null, falls back to the current designer's selected map objects.
             IEnumerable<System.Windows.DependencyObject> collection = args as IEnumerable<System.Windows.DependencyObject>;

             _SelectedItems.Clear();
             if (collection == null)
             {
                 collection = CurrentDesigner.GetSelectedMapObjects();
             }
             string title = Resources.PropertiesWindowTitleMixtSelection;
             bool containsLinks = false;
             bool containsPoints = false;
             foreach (DependencyObject obj in collection)
             {
                 _SelectedItems.Add(obj);
                 if (obj is MapPoint)
                 {
                     containsPoints = true;
                 }
                 if (obj is MapLink)
                 {
                     containsLinks = true;
                 }
             }

             // The title is chosen from what was collected. Exactly one link and no points gives
             // the path-segment title; exactly one point and no links gives the point title
             // formatted with that point's PID. Every other mix, such as two points or a point
             // with a link, keeps the mixed-selection title.
             if (containsLinks  && containsPoints == false && _SelectedItems.Count == 1)
             {
                 title = Resources.PropertiesWindowTitlePathSegment;
             }
             if (containsLinks == false)
             {
                 if (containsPoints  && _SelectedItems.Count == 1)
                 {
                     title = string.Format(Resources.PropertiesWindowTitlePoint, (_SelectedItems[0] as MapPoint).PID);
                 }

             }
             // Items that are not PropertyWrapper instances always pass. Wrappers pass only while
             // Enabled, so the dialog shows only the properties the wrappers enable for this
             // selection.
             Predicate<object> isEnabled = pw =>
             {
                 PropertyWrapper wrapper = pw as PropertyWrapper;
                 return wrapper == null || wrapper.Enabled;
             };
             DialogManager.ShowPropertyDialog(PropertyWrappers, PropertyGroup.StdDesigner, isEnabled, title);

         }

         /// <summary>
         /// Handles the SelectMapArea command.  This command is called when the current active map area 
         /// for the current designer needs to be changed.  For instance, when the user selects a new 
         /// path segment or ComboBox item in the ribbon.  The value in the database is NOT changed.
         /// The current run time status is Changed.
         /// </summary>
         public void DoSelectMapArea(int mapAreaIndex)
         {
             // An index of -1 is what a WPF selector reports when nothing is selected, so it is
             // ignored rather than passed to the designer.
             if (CurrentDesigner == null || mapAreaIndex == -1)
             {
                 return;
             }
             CurrentDesigner.SetCurrentMapArea(mapAreaIndex);
         }

         public void DoUngroup()
         {
             CurrentDesigner.DoUngroup();
         }


         /// <summary>
         /// Handles the ViewCrossMapAreaLinks command.  It shows the MapAreaCrossLinks window
         /// listing all the cross map area links for all the map areas in this map file.
         /// </summary>
         /// <param name="cmdBinding"></param>
         public void DoViewCrossMapAreaLinks(CommandBinding cmdBinding)
         {
             // The caller's command binding is attached only for the lifetime of the dialog, so
             // commands raised inside it reach the caller's handlers. ShowDialog blocks, so the
             // binding is cleared and the modal flag reset only after the window closes.
             MapAreaCrossLinksWindow win = new MapAreaCrossLinksWindow();
             win.DataContext = CurrentDesigner.MapAreaList;
             win.Owner = Application.Current.MainWindow;
             win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
             win.MapContainer = CurrentDesigner.MapContainer;
             _IsModalDialogOpened = true;
             win.CommandBindings.Add(cmdBinding);
             win.ShowDialog();
             win.CommandBindings.Clear();
             _IsModalDialogOpened = false;
             
         }

         /// <summary>
         /// Determines whether the specified data item is a map definition file.
         /// </summary>
         /// <param name="dItem">The dItem.</param>
         public static bool IsDataItemAMapDefinitionFile(Daltemex.Data.BackboneDataItem dItem)
         {
             if (dItem == null)
             {
                 return false;
             }
             MetaDataField mdf = null;
             // A data item without "Extension" metadata is treated as a map definition. With the
             // metadata, the value must equal MapExtension exactly, so "png" or "MMAP" gives
             // false.
             dItem.SystemMetadata.TryGetValue("Extension", out mdf);
             if (mdf==null)
             {
                 return true;
             }
             else if (mdf.Value.ToString()== MapExtension)
             {
                 return true;
             }
             return false;
         }

         public bool IsSelectionAGroup()
         {
             if (CurrentDesigner == null || CurrentDesigner.DrawingSurface==null)
             {
                 return false;
             }
             // True when the drawing surface selection contains at least one PointGroupVisual.
             return CurrentDesigner.DrawingSurface.SelectedItems.OfType<PointGroupVisual>().Count() > 0;
         }

         public bool OpenMapDesigner(string filePath)
         {
             // A null or empty path opens the file dialog instead.
             if (String.IsNullOrEmpty(filePath))
             {
                 return OpenMapDesigner();
             }

             // This check also selects the tab of the already open map, so a repeated open just
             // brings that tab forward.
             if (IsMapDefinitionFileAlreadyOpened(filePath))
             {
                 return false;
             }
             if (DataConnection  == null)
             {
                 // Before a data connection exists the request is queued with status
                 // ResolvePointer and without a data item. ProcessPendingOpenFileRequests replays
                 // it through this method once the connection initializes.
                 FileOpenRequestItem req = new FileOpenRequestItem();
                 req.RequestStatus = FileOpenResquestStatus.ResolvePointer;
                 req.FilePath = filePath;
                 req.ItemGuid = null;
                 req.RequestItemId = Guid.NewGuid();
                 _PendingOpenFileRequests.Add(req.RequestItemId, req);
                 Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "OpenFileRequest for {0} has been queued",filePath));
                 // Remembers whether the first designer should be closed once the queued file
                 // opens. That happens when the main form is not yet loaded and the first designer
                 // in the table is unmodified.
                 _CloseEmptyDesigner = !_MainForm.IsLoaded && _DesignerTable.Keys.Count > 0 && !_DesignerTable.Keys.First().IsModified;
                 return false;
             }


             if (LocatorTokenizer.IsLocator(filePath))
             {
                 string errorFileNotFoundMsg = null;
                 
                 // A locator path is resolved to a data pointer on the data server. A null result
                 // means nothing could be located for that path.
                 BackboneDataPointer dataPointer = DataConnection.ResolvePointer(filePath);
                 if (dataPointer == null)
                 {
                     // this can happen when you give a bad path or the file does not exist.
                     errorFileNotFoundMsg = string.Format(CultureInfo.CurrentCulture, Resources.UnableToLocate, filePath);
                     DialogManager.ShowMsgBox(errorFileNotFoundMsg);
                     return false;
                 }

                 if (dataPointer.IsValid == false)
                 {
                     // An unresolved pointer finishes later in
                     // pointerToMapDataItem_PointerResolved, which opens the item; false here only
                     // means nothing is open yet.
                     dataPointer.PointerResolved += pointerToMapDataItem_PointerResolved;
                     Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "OpenFileRequest for {0} resolve pointerImageDataItem request has been sent",filePath));
                     return false;
                 }
                
                  // The connection's indexer maps the valid pointer to its item. Only a
                  // BackboneDataItem can back a designer, so anything else gets the
                  // not-a-data-item message.
                  BackboneDataItem dItem = DataConnection[dataPointer] as BackboneDataItem;
                 if (dItem != null)
                 {
                     return CreateMapDesigner(dItem);
                 }
                 else 
                 {
                     errorFileNotFoundMsg = string.Format(CultureInfo.CurrentCulture, Resources.IsNotADataItem, filePath);
                     DialogManager.ShowMsgBox(errorFileNotFoundMsg);
                     return false;
                 }  
             }

             // Any path that is not a locator is treated as a file-system path.
             return CreateMapDesigner(filePath);
         }

         /// <summary>
         /// Saves the active map designer using standard save behavior.
         /// A new map, or any map while no data server is connected, is saved using save as logic.
         /// Otherwise the map is saved to its current location on the data server or the file system.
         /// </summary>
         public bool SaveActiveMapDesigner()
         {
             if (CurrentDesigner != null)
                 return SaveMapDesigner(CurrentDesigner);
             return false;
         }

         /// <summary>
         /// Saves the active map designer using save as logic.  Basically, it always displays the save as dialog
         /// and let the user decide how to save and where
         /// </summary>
         public bool SaveAsActiveMapDesigner()
         {
             if (CurrentDesigner != null)
                 return SaveAsMapDesigner(CurrentDesigner);
             return false;
         }

         /// <summary>
         /// Saves the design to file system.
         /// </summary>
         /// <param name="designer">The designer.</param>
         /// <param name="fileSystemPath">The file system path.</param>
         public bool SaveDesignerToFileSystem(MapDesigner designer, string fileSystemPath)
         {
             if (designer == null)
             {
                 throw new ArgumentNullException("designer");
             }
             // The designer must already be in the table (the dictionary indexer throws
             // KeyNotFoundException otherwise). Its stored map file, possibly null, is handed on
             // so SaveMapDefToFile can create one when none was loaded.
             Tuple<BackboneDataItem, Daltemex.Presentation.Wayfinding.Data.MapContainer, WayfindingMapFile> tuple = _DesignerTable[designer];

             if (SaveMapDefToFile(fileSystemPath,designer.MapContainer, tuple.Item3))
             {
                 // set designer values
                 designer.DisplayName = Path.GetFileNameWithoutExtension(fileSystemPath);
                 designer.FilePath = fileSystemPath;
                 designer.IsModified = false;
                 return true;
             }
             return false;
         }

         public void SetDesignerState(DesignerState proposedState)
         {
             if (CurrentDesigner != null)
             {
                 // The state is read before UpdateState so the event fires only when the proposed
                 // state differs from the state held before the call.
                 DesignerState oldState = CurrentDesigner.State;
                 CurrentDesigner.UpdateState(proposedState);
                 if (oldState != proposedState)
                 {
                     OnDesignStateChanged();
                 }
             }
         }

         public void SetMapPointTypeForCurrentPointSelection(object desiredType)
         {
             MapPointType type;
             try
             {
                 // Unboxing succeeds only for a boxed MapPointType or its underlying value. Null
                 // and other types raise an exception that is caught, and the method then returns
                 // without changing anything.
                 type = (MapPointType)desiredType;
             }
             catch (Exception)
             {
                 return;
             }
             // The query is deferred, so each SetProperty call below enumerates the drawing
             // surface selection again at that moment.
             var mapPoint = from a in CurrentDesigner.DrawingSurface.SelectedItems.OfType<MapThumb>()
                            select a.MapPointData;

             // Destination points get name visibility from the surface's destination-name setting
             // and are listed in the directory. Every other type is removed from the directory.
             // The type itself is written last, after the directory flag.
             if (type == MapPointType.Destination)
             {
                 foreach (var thumb in CurrentDesigner.DrawingSurface.SelectedItems.OfType<MapThumb>())
                 {
                     thumb.IsNameVisible = CurrentDesigner.DrawingSurface.ShowNamesForDestinationPoints;
                 }
                
                 SetProperty(mapPoint, MapPoint.ShowInDirectoryProperty, true);
             }
             else
             {
                 SetProperty(mapPoint, MapPoint.ShowInDirectoryProperty, false);             
             }

             SetProperty(mapPoint, MapPoint.TypeProperty, type);
         }

         public void Shutdown()
         {
            // Detaches this manager from the connection, the local server, the main form and the
            // tab control, and stops the local server. The module reference is dropped last.
            IsConnectedToDataServer = false;
             if (_Connection != null)
             {
                 _Connection.Initialized -= OnDataServerConnection_Initialized;
                 _Connection.StateChanged -= OnConnectionStateChanged;
             }
             
             if (_LocalServer != null) 
             {
                 _LocalServer.Initialized -= OnLocalServerInitialized;
                 _LocalServer.ShutdownServer();
             }
             
             if (_MainForm != null)
             {
                 _MainForm.DockWindowClosing -= OnDockWindowClosing;
             }

             if (_MoxieTabControl != null)
             {
                 _MoxieTabControl.MoxieTabActivatedEvent -= OnMoxieTabActivatedEvent;
             }
             _ModuleRef = null;
         }

         public void ToggleDataWindowVisibility()
         {
             // Only auto-hide is toggled. IsDataWindowVisible is then updated through the window's
             // IsVisibleChanged handler, not here.
             _DataWindow.IsAutoHide = !_DataWindow.IsAutoHide;
         }

         #region IPropertyManager Implementation

         public void ClearPropertyExtension(DependencyObject target, DependencyProperty property)
         {
             if (target == null)
             {
                 throw new ArgumentNullException("target");
             }
             if (property == null)
             {
                 throw new ArgumentNullException("property");
             }
             // The value must be read before the extension is cleared, because the binding-backed
             // selector is what tells whether a data reference needs keeping.
             Object propertyValue = target.GetValue(property);
            PropertyExtensionManager.ClearExtension(target, property);

             BindingValueMediaSelector bindingValueMedia = propertyValue as BindingValueMediaSelector;
             if (bindingValueMedia != null)
             {
                 //this was a property connected to  a data item, settig the value to normal value will
                 //cause the binding to be lost.  We need to "save off" the data item refernce
                 target.SetValue(property, new StaticMediaSelector(bindingValueMedia.DataReference)); 
             }

            
         }

         /// <summary>
         /// Targets whose property is not Static, such as bound ones, are skipped. IsModified is
         /// then set from whether at least one target was written: true if any was, false if none
         /// were.
         /// </summary>
         public void SetProperty(IEnumerable<System.Windows.DependencyObject> targets, System.Windows.DependencyProperty property, object value)
         {
             if (targets == null)
             {
                 throw new ArgumentNullException("targets");
             }
             bool modified = false;
             foreach (DependencyObject target in targets)
             {
                 if (PropertyExtensionManager.GetPropertyType(target, property) != PropertyType.Static)
                 {
                     continue;
                 }
                 SetProperty(target, property, value);
                 modified = true;
             }
             CurrentDesigner.IsModified = modified;
         }

        
         public void SetProperty(DependencyObject target, DependencyProperty property, object value)
         {
             if (target == null)
             {
                 throw new ArgumentNullException("target");
             }
           
             // Non-static properties are left untouched without an error, so bound or animated
             // values are not overwritten by a plain value.
             if (PropertyExtensionManager.GetPropertyType(target, property) != PropertyType.Static)
             {
                 return;
             }

             target.GetValue(property);
             target.SetValue(property, value);

             // if the property extension is overriden the OnPropertyChanged will set required info.

             if (property == MapPoint.CoordinatesProperty)
             {
                 MapThumb thumb = CurrentDesigner.DrawingSurface.SelectedItems.OfType<MapThumb>().FirstOrDefault();
                 if (thumb != null)
                 {
                     thumb.Move(0, 0, CurrentDesigner.Scale);
                 }
             }
             else if (property == MapPoint.PIDProperty)
             {
                 MapContainer container = CurrentDesigner.MapContainer;
                 container.RefreshPIDCache(value as string);
             }
            
         }

         public bool TrySetProperty(DependencyObject target, DependencyProperty property, object value)
         {
             return false;
         }

         public void SetBinding(DependencyObject target, DependencyProperty property, PropertyBinding binding)
         {
             // Hands the binding to PropertyExtensionManager for the target. A null target throws
             // before anything is set.
             if (target == null)
             {
                 throw new ArgumentNullException("target");
             }

             PropertyExtensionManager.GetPropertyType(target, property);
             PropertyExtensionManager.SetBinding(target, property, binding);
         }

         public void SetAnimation(DependencyObject target, DependencyProperty property, System.Windows.Media.Animation.AnimationTimeline animation)
         {
             throw new NotImplementedException();
         }

         public PropertyType GetPropertyType(DependencyObject target, DependencyProperty property)
         {
             // Reports whether the property is Static, Dynamic or Animated as
             // PropertyExtensionManager sees it for this target.
             if (target == null)
             {
                 throw new ArgumentNullException("target");
             }
             return PropertyExtensionManager.GetPropertyType(target, property);
         }

         public bool CanSetProperty(DependencyObject target, DependencyProperty property)
         {
             return false;
         }

         public bool TryChangePropertyType(IEnumerable<System.Windows.DependencyObject> targets, System.Windows.DependencyProperty property, PropertyType propertyType)
         {
             switch (propertyType)
             {
                 // With exactly one target that is already bound, its current binding preloads the
                 // dialog. Any other case, such as three targets, starts the dialog empty. The
                 // dialog also receives the current designer's selected map objects.
                 case PropertyType.Dynamic:
                     PropertyBinding cb;
                     if (targets.Count() == 1)
                     {
                         cb = targets.Where(t => PropertyExtensionManager.GetPropertyType(t, property) == PropertyType.Dynamic)
                                     .Select(t => PropertyExtensionManager.GetBinding(t, property)).FirstOrDefault();
                     }
                     else
                     {
                         cb = null;
                     }
                     PropertyBinding nb;
                     Dialogs.SelectedItems = CurrentDesigner.GetSelectedMapObjects();
                     if (Dialogs.SelectDataBinding(cb, property, out nb, true))
                     {
                         // Every target gets its own clone of the chosen binding, so later edits
                         // to one target's binding do not affect the others.
                         foreach (DependencyObject target in targets)
                         {
                             SetBinding(target, property, nb.Clone());

                         }
                         CurrentDesigner.IsModified = true;
                         return true;
                     }
                    Dialogs.SelectedItems = null;
                    return false;
                case PropertyType.Animated:
                    return false;
                // Any other requested type clears the extensions on all targets, which turns them
                // back into plain values, and marks the map modified.
                default:
                     foreach (DependencyObject target in targets)
                     {
                         ClearPropertyExtension(target, property);
                     }
                     CurrentDesigner.IsModified = true;
                     return true;
             }
         }
         #endregion
        /// <summary>
        /// Closes the specified designer.  If it was the current designer, a neighbouring
        /// designer becomes the current one.
        /// </summary>
        internal void CloseDesigner(MapDesigner d)
        {
            if (d == null)
            {
                return;
            }
            d.Close();

            List<MapDesigner> keyList = _DesignerTable.Keys.ToList();

            int index = keyList.IndexOf(d); // need this before it is removed

            _DesignerTable.Remove(d);
           
            if (CurrentDesigner == d)
            {
                CurrentDesigner = null;
                if (keyList.Count > 0)
                {
                    // The next current designer is picked from the snapshot taken before removal:
                    // with keys A, B, C, closing C (index 2) makes B current.
                    CurrentDesigner = keyList[(index == 0) ? index : index - 1];
                }
            }
        }

         internal bool CloseMapDesigner(MapDesigner designer)
         {
             // Designers without a dock window cannot be closed here.
             if (designer == null || designer.DisplayDockWindow == null)
             {
                 return false;
             }
             // The save prompt runs before the dock window closes. If the user cancels, or a
             // requested save fails, the tab stays open and false is returned.
             if (CanCloseDesigner(designer))
             {
                 designer.DisplayDockWindow.Close();
                 return true;
             }
             return false;

         }

         internal void ConnectToDataServer(Daltemex.Data.BackboneServerIdentifier serverIdentifier, out Daltemex.Data.BackboneConnection connection)
         {

             // A null or empty identifier gives a null connection, and DataConnection then stays
             // null.
             if (serverIdentifier == null || serverIdentifier.IsEmpty)
             {
                 connection = null;
                 return;
             }

             // The caller passes _Connection as the out argument, and an out parameter writes
             // straight into that storage. DataConnection is therefore already set when
             // DataServerConnectionInitialized runs, whether it runs at once or later through the
             // Initialized event.
             connection = _LocalServer.Connect(serverIdentifier);
             connection.IsLatestQueryCompleted += OnIsLatestQueryCompleted;
             // An already initialized connection is handled at once. Otherwise
             // connection_Initialized finishes the setup when the connection reports ready.
             if (!connection.IsInitialized)
             {
                 connection.Initialized += connection_Initialized;
             }
             else
             {
                 DataServerConnectionInitialized();
             }
             Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "DataConnection request has been made to {0}",_DefaultDataServerAlias));
         }

         /// <summary>
         /// Creates the default empty map.  When the application opens this is created and displayed.
         /// </summary>
         internal void CreateDefaultMapDesignerView(bool isDefault)
         {
             // The new designer gets the next free "prefix N" name and an empty file path, so
             // saving it always goes through save-as. Only when isDefault is true is it remembered
             // as the empty map that CloseFirstEmptyDesigner may remove later.
             MapDesigner designer = GetNewDesignerInstance();
          
             designer.DisplayName = GetMapDesignerName();
             designer.FilePath = string.Empty;

             CreateMapDesignerView(designer);
             CurrentDesigner = designer;
             if (isDefault)
             {
             _DefaultEmptyDesigner = designer;
             }
            
         }

         /// <summary>
         /// Handles the InsertArea command.  This presents the MapAreaProperties dialog to insert a new map area for the current 
         /// designer.  If the user cancels the dialog no changed are made.  If the OK button is clicked a new area is inserted
         /// and becomes the active area.
         /// </summary>
         internal void DoInsertNewMapArea()
         {
             // The area is edited in a temporary object and added to the designer only when the
             // dialog returns OK. After that the zoom control is set to the designer's scale.
             MapArea newArea = CurrentDesigner.GetTempMapArea();

             if (DoMapAreaProperties(new List<MapArea>() { newArea }, true))
             {
                 CurrentDesigner.AddNewMapArea(newArea);
                 _ModuleRef.Zoom.Value = CurrentDesigner.Scale;
             }


         }

         /// <summary>
         /// Handles the MapAreaProperties command.  This presents the MapAreaProperties dialog to modify the current 
         /// area's properties for the current designer.  If the user cancels the dialog no changed are made.  If the OK button is clicked the current
         /// area settings are updated.
         /// </summary>
         internal bool DoMapAreaProperties(IEnumerable<MapArea> collection, bool isNewArea)
         {
             // Width and Height edits are detected so that points can be brought within the
             // changed area after the new sizes are committed.
             PropertyWindow propertyDialog = DialogManager.GetMapAreaPropertiesWindow(collection);
             if (isNewArea)
             {
                 propertyDialog.Title = Resources.RbBt_InsertMapArea;
             }

             propertyDialog.CommandBindings.Add(new CommandBinding(MapBuilderDialogCommands.SelectImageSource, ExecuteSelectImageSource));
             propertyDialog.Owner = Application.Current.MainWindow;
             propertyDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            
             bool? retVal = propertyDialog.ShowDialog();
            
             // A null or false dialog result leaves every area unchanged and returns false.
             if (retVal.HasValue && retVal.Value)
             {

                 IEnumerable<Daltemex.MapBuilder.MapAreaPropertyItem> items = propertyDialog.Properties.SourceCollection.Cast<MapAreaPropertyItem>();

               

                 // Old sizes are captured before Commit writes the edits. For an 800 by 600 area
                 // whose width is edited to 400, the entry holds 800 and 600, and enforcement
                 // later compares them with the committed 400 by 600. When both width and height
                 // change, the area gets two entries, both carrying the size from before the
                 // commit.
                 List<ResizedArea<MapArea, double, double>> resizedAreas = (from p in items 
                                                                 where (p.PropertyId == MapAreaPropertyItemName.Height 
                                                                 || p.PropertyId == MapAreaPropertyItemName.Width) 
                                                                 && p.IsModified
                                                                 select new ResizedArea<MapArea, double, double>(p.MapAreaDef, p.MapAreaDef.Width, p.MapAreaDef.Height)).ToList();
        
                 // Any modified item marks the map modified, and every item is committed, whether
                 // it changed or not.
                 foreach(MapAreaPropertyItem item in items)
                 {
                     if (item.IsModified)
                     {
                         CurrentDesigner.IsModified = true;
                     }
                     item.Commit();
                 }
               
                 foreach (ResizedArea<MapArea, double, double> resize in resizedAreas)
                 {
                     CurrentDesigner.EnforcePointsCoordOnAreaSizeChange(resize.area, resize.oldWidth, resize.oldHeight);
                 }

                 return retVal.Value;
             }
             return false;
         }

         internal bool TryCloseAllDesigners()
         {
             // A snapshot of the keys is iterated because CloseDesigner removes entries from the
             // table while the loop runs.
             List<MapDesigner> keyList = _DesignerTable.Keys.ToList();

             foreach (MapDesigner designer in keyList)
             {
                 // The first designer whose save prompt is cancelled stops the loop and returns
                 // false. Designers already closed by then stay closed.
                 if (CanCloseDesigner(designer) == false)
                 {
                     return false;
                 }
                 // Before the last designer in the table closes, a new default empty map is
                 // created. It is not in the snapshot, so it survives the loop and a tab remains
                 // open.
                 if (_DesignerTable.Keys.Count == 1)
                 {
                     CreateDefaultMapDesignerView(true); // create an empty map before closing.
                 }
                 CloseDesigner(designer);
                 if (designer.DisplayDockWindow != null)
                 {
                     designer.DisplayDockWindow.Close(eEventActionSource.Code, false);
                 }
             }
             return true;
         }

        private void BuildServices()
        {
            // Registers four services in the shared container: a data source provider over the
            // local server, the environment service pointing at the current connection, a map
            // container service built over the container itself, and a value converter.
            // ServiceContainer.AddService throws if a service type is added twice.
            var container = _ServiceProvider as ServiceContainer;
     
            container.AddService(typeof(IDataSourceProvider), new DataSourceProvider(LocalServer));
            _environment.DataServer = _Connection;
            container.AddService(typeof(IEnvironmentService), _environment);
            container.AddService(typeof(IMapContainerService), new MapContainerService(container));
            container.AddService(typeof(System.Windows.Data.IValueConverter), new DataConverter());

        }
        private bool CanCloseDesigner(MapDesigner designer)
         {
             // Unmodified maps close without a prompt. For a modified map, Cancel (null) keeps it
             // open, Yes returns the result of saving it, and No lets it close without saving.
             if (designer.IsModified)
             {
                 string msg = string.Format(CultureInfo.CurrentCulture, Resources.SaveMapQuestion, Resources.MapNamePrefix, designer.DisplayName, Environment.NewLine);
                 // Before the prompt the host is asked to select this map's path, so the user can
                 // see which map the question is about.
                 _ModuleRef.HostExtras.Select("Map Builder", designer.FilePath);
              
                 var retVal = DialogManager.ShowMsgBoxYesNoCancel(msg, Resources.SaveMapDefinition);
                 if (!retVal.HasValue)
                 {
                     return false;
                 }
                 if (retVal.HasValue && retVal.Value)
                 {
                     return SaveMapDesigner(designer);
                 }
             }
             return true;

         }

        private void CloseFirstEmptyDesigner()
        {
            // Closes the remembered default map only while it is unmodified and still has a dock
            // window, so user work in it is never discarded here.
            if (_DefaultEmptyDesigner != null && _DefaultEmptyDesigner.IsModified == false && _DefaultEmptyDesigner.DisplayDockWindow != null)
            {
                _DefaultEmptyDesigner.DisplayDockWindow.Close();
            }
        }
        private void connection_Initialized(object sender, EventArgs e)
        {
             // Continues the startup chain for a connection that was not yet initialized when
             // ConnectToDataServer ran.
             DataServerConnectionInitialized();
        }
      
        /// <summary>
        /// Opens a map from a file-system path. Queued requests for the same path are dropped
        /// first, the designer and its tab are created, and the file is loaded. Exceptions close
        /// the half-built designer, show a message and return false.
        /// </summary>
        private bool CreateMapDesigner(string filePath)
         {
             if (IsMapDefinitionFileAlreadyOpened(filePath))
             {
                 Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Open File Request {0} file is already opened", filePath));
                 return false;
             }

             MapDesigner newDesigner = null;
             try
             {
                 // we don't need to wait for the reply from is latest is there is already a reference to the file ins
                 // the pending data item list
                 Guid[] keys;
                 // Paths are matched ignoring case, so a request queued with a different letter
                 // case still counts as the same file.
                 FileOpenRequestItem existingDataItemPendingOpenFileRequest = _PendingOpenFileRequests.Values.Where(s => string.Compare(s.FilePath, filePath, true) == 0).FirstOrDefault();
                 if (existingDataItemPendingOpenFileRequest != null)
                 {
                     keys = _PendingOpenFileRequests.Keys.Where(key => _PendingOpenFileRequests[key].Equals(existingDataItemPendingOpenFileRequest)).ToArray();
                     //// remove all the occurances of requests refeing the same data item
                     foreach (Guid key in keys)
                     {
                         _PendingOpenFileRequests.Remove(key);
                     }
                 }

                 if (File.Exists(filePath))
                 {
                     Trace.WriteLine(string.Format(CultureInfo.CurrentCulture,"OpenFileRequest for {0}", filePath));
                     newDesigner = GetNewDesignerInstance();
                     newDesigner.FilePath = filePath;
                     newDesigner.DisplayName = Path.GetFileNameWithoutExtension(filePath);

                     // The designer is made current before its tab is added, so the tab activation
                     // that follows already finds it current.
                     CurrentDesigner = newDesigner;

                     CreateMapDesignerView(newDesigner);
                     
                     // The default empty map is closed once a file opens, provided the user has
                     // not modified it.
                     _CloseEmptyDesigner = _DesignerTable.Keys.Count > 0 && _DefaultEmptyDesigner.IsModified == false;
                     if (_CloseEmptyDesigner) {
                         _CloseEmptyDesigner = false;
                         CloseFirstEmptyDesigner();
                     }
                     // Loading runs after the tab exists. Load errors are reported inside
                     // LoadDesigner, and the empty designer stays open in its tab.
                     LoadDesigner(filePath, newDesigner, filePath);
                 }
                 else
                 {
                     string errorFileNotFoundMsg = string.Format(CultureInfo.CurrentCulture,Resources.UnableToLocateFile, filePath);
                     Trace.WriteLine(errorFileNotFoundMsg);
                     DialogManager.ShowMsgBox(errorFileNotFoundMsg);
                   }

                
             }
             catch (Exception exp)
             {
                 if (newDesigner != null)
                 {
                     newDesigner.Close();
                 }
                 string msg = string.Format(CultureInfo.CurrentCulture,Resources.UnableToOpen, filePath, Environment.NewLine, exp.Message);
                 Trace.WriteLine(msg);
                 DialogManager.ShowMsgBox(msg);
                 return false;
             }
             return true;
         }

         /// <summary>
         /// Builds a designer for a data-server item whose content has not arrived yet. The tab
         /// shows the message before the name, so message M and name Lobby give "M- Lobby", until
         /// UpdateDesignerVars(designer) restores the plain name after loading.
         /// </summary>
         private MapDesigner CreateMapDesigner(string fullPath, string name)
         {
             MapDesigner designer = GetNewDesignerInstance();
             designer.DisplayName = name;
             designer.FilePath = fullPath;

               CurrentDesigner = designer;

             CreateMapDesignerView(designer);
             UpdateDesignerVars(designer, Resources.RetrievingContent);
             return designer;

         }
         /// <summary>
         /// Creates the map designer.
         /// </summary>
         /// <param name="dItem">The d item.</param> for special behaviors which require more intimate knowledge 
         /// of the document state, we should / could use the tuple list in the _tableList and pass the information 
         /// needed
         private bool CreateMapDesigner(BackboneDataItem dItem)
         {
             if (IsMapDefinitionFileAlreadyOpened(dItem.Pointer.FullPath))
             {
                 Trace.WriteLine(string.Format(CultureInfo.CurrentCulture,"Open File Request {0} file is already opened", dItem.Pointer.FullPath));
                 return false;
             }

             // The value-change handler is attached before the request is sent, so a change that
             // arrives before the is-latest reply still loads the designer.
             dItem.ValueChanged += dItem_ValueChanged;
             FileOpenRequestItem req = new FileOpenRequestItem()
             {
                 RequestItemId = Guid.NewGuid(),
                 FilePath = dItem.Pointer.FullPath,
                 DataItem = dItem,
                 ItemGuid = dItem.Pointer.Guid
             };
             // Without a connection the request is only queued, with the item attached, and no
             // designer is created yet.
             if (DataConnection == null)
             {
                 Trace.WriteLine(string.Format(CultureInfo.CurrentCulture,"Open File Request {0} has been queued.DataConnection not opened", dItem.Pointer.FullPath));
                 req.RequestStatus = FileOpenResquestStatus.ResolvePointer;
                 _PendingOpenFileRequests.Add(req.RequestItemId, req);
                 return false;
             }

             MapDesigner designer = CreateMapDesigner(dItem.Pointer.FullPath, dItem.Name);
             if (_CloseEmptyDesigner)
             {
                 _CloseEmptyDesigner = false;
                 CloseFirstEmptyDesigner();
             }
             // The request id is given to IsLatest as the user state. OnIsLatestQueryCompleted
             // uses it to find this request, and this designer, in the pending table.
             req.RequestStatus = FileOpenResquestStatus.IsLatestPending;
             req.TargetDesigner = designer;
             _PendingOpenFileRequests.Add(req.RequestItemId, req);
             // must wait until the data gets back from latest query.
             DataConnection.IsLatest(dItem, req.RequestItemId);
             // pre-check for file system caching, which requires
             // targeting a folder path prior to publishing
             DataConnection.EnsureFullPath(dItem.Pointer.Path);

             // ensure backcast
             string filesPath = DataHelper.GetFilesFolderPath(dItem.Pointer.Path, DataConnection);
             // The files folder path is ensured on the connection only when DataHelper returns a
             // non-empty path for the item's location.
             if (!string.IsNullOrEmpty(filesPath))
             {
                 DataConnection.EnsureFullPath(filesPath);
             }


             Trace.WriteLine(string.Format(CultureInfo.CurrentCulture,"Open File Request {0} is Latest request has been sent", dItem.Pointer.FullPath));
             return true;
         }

         /// <summary>
         /// Creates the map designer view.
         /// </summary>
         private DockWindow CreateMapDesignerView(MapDesigner designer)
         {
             
             // Adds the designer's dock window as a tab, selects it and records it as the active
             // dock window.
             _MoxieTabControl.AddMoxieTab(designer.DisplayDockWindow, designer.DisplayName, designer.FilePath);
             _MoxieTabControl.SelectMoxieTab(designer.DisplayDockWindow);

             _ActiveDockWindow = designer.DisplayDockWindow;
             _ActiveDockWindow.IsSelected = true;
             return designer.DisplayDockWindow;
         }

        private void dataGridControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            bool dotrace = false;
            // Copies the data grid's selection onto the drawing surface. Selected connection
            // visuals are dropped first so that only point thumbs remain selected, and grid points
            // are then matched to thumbs by id.
            if (CurrentDesigner != null)
            {
                if (CurrentDesigner.DrawingSurface != null && CurrentDesigner.DrawingSurface.SelectedItems != null)
                {
                    ConnectionVisual[] connectionVisuals = CurrentDesigner.DrawingSurface.SelectedItems.Where(s => s is ConnectionVisual).Cast<ConnectionVisual>().ToArray();
                    foreach (ConnectionVisual visual in connectionVisuals)
                    {
                        CurrentDesigner.DrawingSurface.SelectedItems.Remove(visual);
                    }
                }


                // The foreach casts each grid item to MapPoint, so every item in the grid must be
                // a MapPoint. Items without a matching thumb on the surface are ignored.
                foreach (  Daltemex.Presentation.Wayfinding.Data.MapPoint removedItem in e.AddedItems)
                {
                    MapThumb thumb = CurrentDesigner.DrawingSurface.GetObjectWithId(removedItem.Id);
                    if (thumb != null)
                    {
                        CurrentDesigner.DrawingSurface.SelectedItems.Add(thumb);
                        dotrace = true;
                    }
                }

                foreach (Daltemex.Presentation.Wayfinding.Data.MapPoint removedItem in e.RemovedItems)
                {
                    MapThumb thumb = CurrentDesigner.DrawingSurface.GetObjectWithId(removedItem.Id);
                    if (thumb != null)
                    {
                        CurrentDesigner.DrawingSurface.SelectedItems.Remove(thumb);
                        dotrace = true;
                    }
                }
            }
            // Command availability is requeried only when at least one thumb was actually added or
            // removed.
            if (dotrace)
            {
                CommandManager.InvalidateRequerySuggested();

            }

        }

         /// <summary>
         /// This is a call back from the local server after the connection has fully initialized.
         /// </summary>
         private void DataServerConnectionInitialized()
         {
             // Pending open requests are processed both before and after the setup steps below:
             // registering services, creating the default empty map, ensuring the default map and
             // image folders on the server, and handing the connection to the dialogs.
             IsConnectedToDataServer = true;
             ProcessPendingOpenFileRequests();
            
             BuildServices();
             CreateDefaultMapDesignerView(true);
             // we need to make sure that the map file path and image pats are created before the first save
             if (string.IsNullOrEmpty(_DefaultMapFilePath) == false)
             {
                 DataConnection.EnsureFullPath(_DefaultMapFilePath);
             }
             if (string.IsNullOrEmpty(_DefaultMapImageFilePath) == false)
             {
                 DataConnection.EnsureFullPath(_DefaultMapImageFilePath);
             }
             CommandManager.InvalidateRequerySuggested();

             Dialogs.CurrentConnection = _Connection;
             ProcessPendingOpenFileRequests();
         }

         private void dItem_ValueChanged(object sender, EventArgs e)
         {
             BackboneDataItem dItem = sender as BackboneDataItem;
             Trace.WriteLine(string.Format(CultureInfo.CurrentCulture,"{0} value changed fired", dItem));
             // Finds the open request for this item by the item's pointer Guid. Requests queued
             // from a bare path have no ItemGuid and never match here.
             FileOpenRequestItem req = _PendingOpenFileRequests.Values.Where(r => r.ItemGuid.HasValue && r.ItemGuid.Value == dItem.Pointer.Guid).FirstOrDefault();
             if (req != null) // this can happen if file is open twice.
             {
                 Trace.WriteLine(string.Format(CultureInfo.CurrentCulture,"{0} was in the open pending request list", dItem));
                 // Removing the request here means a later is-latest reply for it finds nothing to
                 // load, so the designer is loaded once.
                 req.HasValueChangeFired = true;
                 _PendingOpenFileRequests.Remove(req.RequestItemId);               
                 LoadDesigner(req.DataItem, req.TargetDesigner, req.FilePath);
             }
             // The handler detaches itself even when no request matched, so each subscription
             // fires this code at most once.
             dItem.ValueChanged -= dItem_ValueChanged;
         }
         /// <summary>
         /// handles the custom media button clicked and shows dialog to link to a media server file
         /// </summary>
         /// <param name="sender"></param>
         /// <param name="e"></param>
         private void ExecuteSelectImageSource(object sender, ExecutedRoutedEventArgs e)
         {
             // The command parameter carries the edited property item. Its current value, if it is
             // a data reference, supplies the starting selection of the image picker, which opens
             // at the default image server folder with the image file filter.
             EditPropertyItem propertyItem = e.Parameter as EditPropertyItem;
             IDataReference currentValue = null;
             IDataReference selection = null;
             if (propertyItem != null)
             {
                 currentValue = propertyItem.Value as IDataReference;
             } 
             string src = currentValue == null ? string.Empty : currentValue.Pointer.ToString();
             if (Dialogs.SelectFile("Image", Daltemex.Data.DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.ImageServer), string.Empty, src, new string[] { "(bmp, jpg, jpeg, gif, png, ico, hdp, tif)|*.bmp; *.jpg; *.jpeg; *.gif; *.png; *.ico; *.hdp; *.tif|All Files (*.*)|*.*" }, true, true, out selection))
             {
                 // The chosen reference is written back into the property item only when the
                 // picker returns true.
                 propertyItem.Value = selection;
             }
         }

        private string GetMapDesignerName()
        {
            string domainName = Resources.MapNamePrefix;


            // Starts at 1 and moves past the highest number already in use after the prefix and
            // one separator character. If the prefix were P, existing maps P 1 and P 3 give P 4;
            // the unused number 2 is not reused.
            int count = 1; // next available index for prefix: the default prefix has no value
            int slotvalue;
            foreach (MapDesigner designer in _DesignerTable.Keys)
            {
                if (string.IsNullOrEmpty(designer.DisplayName) == false
                    && designer.DisplayName.StartsWith(domainName, StringComparison.CurrentCultureIgnoreCase)
                    && int.TryParse(designer.DisplayName.Substring(domainName.Length + 1), out slotvalue)
                    && slotvalue >= count)
                {
                    count = slotvalue + 1;
                }
            }
          
            return string.Format(CultureInfo.CurrentCulture, "{0} {1}", domainName, count);

            
        }

         /// <summary>
         /// Gets the new designer instance.
         /// </summary>
         /// <returns></returns>
         private MapDesigner GetNewDesignerInstance()
         {
             // Every designer is created here, so every designer shares the service container and
             // starts with a table entry holding no data item and no map file.
             MapDesigner designer = null;
        
             designer = new MapDesigner();

             designer.Services = _ServiceProvider;
             _DesignerTable.Add(designer, new Tuple<BackboneDataItem, Daltemex.Presentation.Wayfinding.Data.MapContainer, WayfindingMapFile>(null, designer.MapContainer, null));
             return designer;
         }

         /// <summary>
         /// Determines whether [is file path already opened] [the specified file path].
         /// </summary>
         /// <param name="filePath">The file path.</param>
         /// <returns>
         ///   <c>true</c> if [is file path already opened] [the specified file path]; otherwise, <c>false</c>.
         /// </returns>
         private bool IsMapDefinitionFileAlreadyOpened(string filePath)
         {
             foreach (MapDesigner designer in _DesignerTable.Keys)
             {
                 // Paths are compared ignoring case under the current culture. A match also
                 // selects that designer's tab, which callers rely on to bring an already open map
                 // forward.
                 if (string.Compare(designer.FilePath, filePath, StringComparison.CurrentCultureIgnoreCase) == 0)
                 {
                     designer.DisplayDockWindow.IsSelected = true;
                     return true;
                 }
             }
             return false;
         }

         /// <summary>
         /// Loads the designer.
         /// </summary>
         /// <param name="item">The item.</param>
         /// <param name="filePath">The file path.</param>
         private void LoadDesigner(Daltemex.Data.BackboneDataItem item, MapDesigner designer, string filePath)
         {
             try
             {
                 // The item's value is parsed as a map definition. The table entry is then
                 // replaced with the item, the container and the map file, which is null when
                 // building failed after a warning. UpdateDesignerVars restores the tab name and
                 // adds the map to the recent items.
                 WayfindingMapFile mapFile = LoadMapContainerFromString(item.Value.ToString(),designer);
                 _DesignerTable[designer] = new Tuple<Daltemex.Data.BackboneDataItem, Daltemex.Presentation.Wayfinding.Data.MapContainer, WayfindingMapFile>
                     (item, designer.MapContainer,mapFile);
                 UpdateDesignerVars(designer);
             }
             catch (Exception exp)
             {
                 string errMessage;
                 
                     errMessage = string.Format(CultureInfo.CurrentCulture, Resources.UnableToOpen, filePath, Environment.NewLine, exp.Message);
                

                 Trace.WriteLine(errMessage);
                 DialogManager.ShowMsgBoxWarning(errMessage,Resources.MapBuilderName);

             }
         }
         private void LoadDesigner(string fileSystemPath, MapDesigner designer, string filePath)
         {
             try
             {
                 // Same as the data-item overload, except that the table entry keeps no data item,
                 // which later makes saves go to the file system.
                 WayfindingMapFile mapFile = LoadMapContainerFromFile(fileSystemPath, designer);
                 _DesignerTable[designer] = new Tuple<Daltemex.Data.BackboneDataItem, Daltemex.Presentation.Wayfinding.Data.MapContainer, WayfindingMapFile>
                     (null, designer.MapContainer, mapFile);
                 UpdateDesignerVars(designer);

                
             }
             catch (Exception exp)
             {
                 string errMessage;

                 errMessage = string.Format(CultureInfo.CurrentCulture, Resources.UnableToOpen, filePath, Environment.NewLine, exp.Message);


                 Trace.WriteLine(errMessage);
                 DialogManager.ShowMsgBoxWarning(errMessage, Resources.MapBuilderName);

             }
         }
         private WayfindingMapFile LoadMapContainerFromFile(string filePath, MapDesigner designer)
         {
             System.IO.TextReader reader = null;
             WayfindingMapFile mapFile = null;
             try
             {
                 if (filePath == null)
                 {
                     throw new ArgumentNullException("filePath");
                 }
                 if (string.IsNullOrEmpty(filePath))
                 {
                     throw new ArgumentException("is empty", "filePath");
                 }
                 // The path is turned into a Uri and back through LocalPath. A path that is not a
                 // valid absolute Uri raises an exception that lands in the catch below.
                 Uri sourceLocalUri = new Uri(filePath); // new style uri format: schema://path/<oldpath>
                 reader = new StreamReader(sourceLocalUri.LocalPath);
                 // After parsing, the map file is tied to the designer's container and built, and
                 // the designer then starts resolving its references.
                 XElement root = XElement.Load(reader);
                 mapFile = WayfindingMapFile.Load(root, _ServiceProvider);
                 mapFile.Location = filePath;
                 mapFile.RouteMapContainer = designer.MapContainer;
                  mapFile.Build();
                 designer.BeginResolveReferences();

             }
             catch (Exception exp)
             {
                // Load failures are reported in a warning here and not rethrown, so LoadDesigner's
                // own error message does not appear for them.
                string msg = string.Format(CultureInfo.InvariantCulture, Resources.MapLoadFailedMessage, Environment.NewLine, exp.Message);
                DialogManager.ShowMsgBoxWarning(msg, Resources.MapBuilderName);
               
             }
             finally
             {
                 if (reader != null)
                 {
                     reader.Dispose();
                 }
             }
             return mapFile;
         }
         private WayfindingMapFile LoadMapContainerFromString(string mapDefinition, MapDesigner designer)
         {
             // Parsing runs outside the try, so a malformed definition propagates to
             // LoadDesigner's catch. Only build and reference-resolution failures are reported
             // here, and they return null.
             WayfindingMapFile mapFile = WayfindingMapFile.Load(mapDefinition, _ServiceProvider);
             mapFile.RouteMapContainer = designer.MapContainer;
            try{
                mapFile.Build();
                designer.BeginResolveReferences();
            }
            catch (Exception exp)
            {
                string msg = string.Format(CultureInfo.InvariantCulture, Resources.MapLoadFailedMessage, Environment.NewLine, exp.Message);
                DialogManager.ShowMsgBoxWarning(msg);
                mapFile = null;
             }
             return mapFile;
         }
         /// <summary>
         /// Handles the ConnectionStateChanged event of the connection object.
         /// </summary>
         /// <param name="sender">The source of the event.</param>
         /// <param name="e">The <see cref="Daltemex.Data.StateEventArgs"/> instance containing the event data.</param>
         private void OnConnectionStateChanged(object sender, StateEventArgs e)
         {
             // Every state change is traced, and none of the listed states triggers further work.
             Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Map Builder DataConnection State changed : {0} ", e.StateChange));
             switch (e.StateChange)
             {
                 case ConnectionState.Connected: // connected to data server only
                     break;
                 case ConnectionState.Queuing:
                     break;
                 case ConnectionState.Saving:
                     break;
                 case ConnectionState.QueueRead:

                     break;
                 case ConnectionState.SavingComplete:
                     break;
                 case ConnectionState.Loading:
                     break;
                 case ConnectionState.LoadingComplete:
                     break;
             }
         }
         /// <summary>
         /// handles the datasever conection initialized call back.  Call the method to load the default map.
         /// </summary>
         /// <param name="sender"></param>
         /// <param name="e"></param>

         private void OnDataServerConnection_Initialized(object sender, EventArgs e)
         {
             BackboneConnection cnn = sender as BackboneConnection;
             if (cnn != null)
             {
                 // The handler detaches itself, so each connection runs the initialization
                 // sequence through it at most once. A sender that is not a connection ends the
                 // handler without any work.
                 cnn.Initialized -= OnDataServerConnection_Initialized;
                 DataServerConnectionInitialized();
             }
             else
             {
                 return; // this will happen when the app is shutting down.
             }
             if (cnn == _Connection)
             {
                 Trace.Write(string.Format(CultureInfo.CurrentCulture,"DataConnection to Default Data DataConnection : {0} has been initialized", cnn.ServerIdentifier));
             }
             else
             {
                 Trace.Write(string.Format(CultureInfo.CurrentCulture, "DataConnection to Data DataConnection : {0} has been initialized", cnn.ServerIdentifier));
             }
         }

         private void OnDesignStateChanged()
         {
             // The delegate is copied to a local before the null check, so an unsubscribe between
             // the check and the call cannot leave a null delegate to invoke.
             EventHandler designStateChanged = _DesignStateChanged;
             if (designStateChanged != null)
             {
                 designStateChanged(this, EventArgs.Empty);
             }
         }

         /// <summary>
         /// User is closing a Window with (ctrl f4).  If it is a modified map, prompt the user to save the changes
         /// </summary>
         /// <param name="sender"></param>
         /// <param name="e"></param>
         private void OnDockWindowClosing(object sender, CancelSourceRoutedEventArgs e)
         {
             // handle window closing
             DevComponents.WpfDock.DockWindow doc = e.OriginalSource as DevComponents.WpfDock.DockWindow;
             Trace.WriteLine("Dock Window Closing " + doc.Header);
             MapDesigner closingDesigner = null;
             // The closing dock window is matched to its designer. Windows that belong to no
             // designer, and designers already closed, pass through with no prompt.
             foreach (MapDesigner designer in _DesignerTable.Keys)
             {
                 if (doc.Equals(designer.DisplayDockWindow))
                 {
                     closingDesigner = designer;
                     break;
                 }
             }

             if (closingDesigner != null && !closingDesigner.IsClosed)
             {

                 // A cancelled save prompt sets e.Cancel, which keeps the tab open. Otherwise the
                 // designer leaves the table and is closed before the window goes away, and the
                 // active dock window is cleared if it was this one.
                 if (CanCloseDesigner(closingDesigner))
                 {
                     _DesignerTable.Remove(closingDesigner);
                     closingDesigner.Close();
                     if (_ActiveDockWindow.Equals(doc))
                     {
                         _ActiveDockWindow = null;
                     }
                 }
                 else
                 {
                     e.Cancel = true;
                 }
             }
         }

         private void OnIsDataServerConnectedChanged(object sender, EventArgs e)
         {
             
         }

         /// <summary>
         /// returns the result of a latest query call back from the dataServer.  if latest
         /// The data server will return true only if the dataitem is up to date.
         /// </summary>
         /// <param name="sender"></param>
         /// <param name="e"></param>
         private void OnIsLatestQueryCompleted(object sender, Daltemex.Data.OperationResultEventArgs<bool> e)
         {
             FileOpenRequestItem req;
             // Only replies whose user state is a request id issued by CreateMapDesigner are
             // handled. Replies for unknown ids are ignored.
             if (e.UserState is Guid)
             {
                 Guid requestId = (Guid)e.UserState;
                 if (_PendingOpenFileRequests.TryGetValue(requestId, out req))
                 {
                     Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "{0} Is Latest Query Fired result is {1}", req.DataItem, e.Result));
                     // A true result loads the designer at once and detaches the value-change
                     // handler, so the content is not loaded twice. A false result leaves the
                     // request pending for dItem_ValueChanged.
                     if (e.Result)
                     {
                         req.DataItem.ValueChanged -= dItem_ValueChanged;
                         _PendingOpenFileRequests.Remove(requestId);
                         LoadDesigner(req.DataItem, req.TargetDesigner, req.FilePath);
                      
                     }

                 }
             
             }
 

         }

         /// <summary>
         ///  the dataserver has been initialized, check to see if there was a request to connect given in the app settings.
         ///  if so, we need to open another connection to the specified dataserver and set the published to this and 
         ///  enable the buttons
         /// </summary>
         private void OnLocalServerInitialized(object sender, EventArgs e)
         {
             Trace.WriteLine(string.Format(CultureInfo.CurrentCulture,"Map Builder LocalServerInitialized has fired .IsDataServerConnected={0}", _LocalServer.IsDataServerConnected));
             // get the default alias name (DataServer Id of the local server to open).
             if (_LocalServer.DataServers.Count > 0)
             {
                 _DefaultDataServerAlias = _LocalServer.DataServers[MapBuilderModule.DefaultDataServerIndex].ToString();
                 

             }
             

             // now, if this is an empty string
             if (string.IsNullOrEmpty(_DefaultDataServerAlias) == false)
             {
                 BackboneServerIdentifier serverid = _LocalServer.ResolveAlias(_DefaultDataServerAlias);
                 Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Map Builder LocalServerInitialized.DataServerId={0}", _DefaultDataServerAlias));

                 // A connection is attempted only for a non-empty resolved identifier. Otherwise
                 // DataConnection stays null and queued open requests keep waiting.
                 if (serverid != null && serverid.IsEmpty == false)
                 {
                     // The connection is written straight into _Connection through the out
                     // parameter.
                     ConnectToDataServer(serverid, out _Connection);
             }
             }
         }

         private void OnMoxieTabActivatedEvent(object sender, RoutedEventArgs e)
         {
             DockWindow doc = sender as DockWindow;
             Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "{0} {1}", doc.Header, "MoxieTabActivated"));
             if (doc != null && _DesignerTable.Keys != null)
             {
                 foreach (MapDesigner designer in _DesignerTable.Keys)
                 {
                     if (designer.DisplayDockWindow == doc)
                     {
                         // The designer behind the activated tab becomes current, which raises the
                         // designer change notifications.
                         CurrentDesigner = designer;
                    
                         NoParamsDel del = () =>
                                           {
                                               if (CurrentDesigner != null && CurrentDesigner.DrawingSurface != null)
                                               {
                                                   Keyboard.Focus(CurrentDesigner.DrawingSurface);
                                               }
                                           };
                         // BeginInvoke posts the focus change to run after the activation handling
                         // in progress, so the drawing surface receives keyboard focus once the
                         // tab switch is done. The zoom control is then set to the new designer's
                         // scale.
                         doc.Dispatcher.BeginInvoke(del); 
                                               
                                          
                         _ModuleRef.Zoom.Value = CurrentDesigner.Scale;
                         break;
                     }
                 }
             }
             // The activated window is recorded even when it belongs to no designer.
             _ActiveDockWindow = doc;
         }
           private void OnNotifyPropertyChanged(string propertyName)
         {
             PropertyChangedEventHandler propertyChanged = _PropertyChanged;
             if (propertyChanged != null)
             {
                 propertyChanged(this, new PropertyChangedEventArgs(propertyName));
             }
         }

         private bool OpenMapDesigner()
         {
             string filePath = null;
             BackboneDataItem item = null;
             if (DataConnection == null)
             {
                 return false;
             }
             // The dialog returns either a data-server item or a file-system path, and the item is
             // preferred when both are present. True means an open was started; a cancelled
             // dialog, or one that returns neither, gives false.
             if (DialogManager.ShowOpenFileDialog(_Connection.LocalServer, ref _DefaultMapFilePath, out item, out filePath, _ModuleRef))
             {
                 if (item != null)
                 {
                     CreateMapDesigner(item);
                     return true;
                 }
                 else if (!string.IsNullOrEmpty(filePath))
                 {
                     CreateMapDesigner(filePath);
                     return true;
                 }
             }
             return false;
         }

         private void pointerToMapDataItem_PointerResolved(object sender, PointerResolvedEventArgs e)
         {
             BackboneDataPointer pointer = sender as BackboneDataPointer;
             // The handler detaches at once, so each pointer reports to it only once.
             pointer.PointerResolved -= pointerToMapDataItem_PointerResolved;

             Trace.WriteLine(string.Format(CultureInfo.CurrentCulture,"PointerResolved event fired for {0}", pointer));
             // A valid pointer that maps to a data item opens a designer through
             // CreateMapDesigner. A valid pointer to something else, or an invalid pointer, only
             // shows a warning.
             if (pointer.IsValid)
             {
                 BackboneDataItem imageDataItem = DataConnection[pointer] as BackboneDataItem;
                 if (imageDataItem != null)
                 {
                     CreateMapDesigner(imageDataItem);
                     return;
                 }
                 string errorFileNotFoundMsg = string.Format(CultureInfo.InvariantCulture, Resources.IsNotADataItem, pointer);
                 DialogManager.ShowMsgBoxWarning(errorFileNotFoundMsg);
             }
             else
             {
               
                 string errorFileNotFoundMsg = string.Format(CultureInfo.InvariantCulture, Resources.UnableToLocate, pointer);
                 DialogManager.ShowMsgBoxWarning(errorFileNotFoundMsg);
             }
           
         }

         /// <summary>
         /// Processes the pending open file requests.  When the design window opens 
         /// after the app is launched if there are Pending Open File Requests (a file name was passed
         /// to the app on the CLI)  we need to execute them as soon as 
         /// the dataServer Connection is opened.
         /// </summary>
         private void ProcessPendingOpenFileRequests()
         {
             // Iterates a copy because OpenMapDesigner and CreateMapDesigner add and remove
             // entries in the pending table during the loop.
             FileOpenRequestItem[] pendingOpenFileRequests = _PendingOpenFileRequests.Values.ToArray();
             foreach (FileOpenRequestItem fileOpen in pendingOpenFileRequests)
             {
                 bool retVal = OpenMapDesigner(fileOpen.FilePath);
                 // Requests with a plain file path are removed after their attempt, while locator
                 // requests stay in the table.
                 if (LocatorTokenizer.IsLocator(fileOpen.FilePath) == false)
                 {
                     _PendingOpenFileRequests.Remove(fileOpen.RequestItemId);

                 }
                 // When an open succeeds and closing was flagged by a queued request, the default
                 // empty map is closed once and the flag is cleared.
                 if (_CloseEmptyDesigner )
                 {
                     if (retVal)
                     {
                         _CloseEmptyDesigner = false;
                         CloseFirstEmptyDesigner();
                     }
                 }
             }
         }

         void progress_Complete(object sender, EventArgs e)
         {
             PublishProgress progress = sender as PublishProgress;
             // Each finished upload detaches its handler and leaves the list. When the last one
             // finishes while the module's shutdown dialog is open, that dialog is closed.
             progress.Complete -= progress_Complete;
             _CurrentUploads.Remove(progress);
             if (_CurrentUploads.Count == 0 && _ModuleRef.ShutDownDialogWindow != null)
             {
                 _ModuleRef.ShutDownDialogWindow.Close();
             }

         }
         /// <summary>
         /// Saves the map designer using save as logic.
         /// </summary>
         /// <param name="designer">The designer.</param>
         /// <returns></returns>
         private bool SaveAsMapDesigner(MapDesigner designer)
         {
             if (designer == null || DataConnection == null)
             {
                 return false;
             }

             // The server's SQL connection counts only when its nullable flag is present and true.
             bool useDataServer = (LocalServer.IsDataServerSqlConnected.HasValue && LocalServer.IsDataServerSqlConnected.Value);
             if ((LocalServer.IsDataServerConnected == false) || (!useDataServer))
             {
                 // When either the data server or its SQL connection is unavailable a notice is
                 // shown, and the save dialog still opens afterwards.
                 Daltemex.Controls.Dialogs.FileOpenSaveDialog.CanNotSaveToDataServer(useDataServer);
             }
             BackboneDataFolder parentFolder = null;
             string fullName = null;
             //First display a save file dialog to determine where to save the data item
             if (DialogManager.ShowSaveFileDialog(DataConnection.LocalServer, ref _DefaultMapFilePath, designer.DisplayName, out parentFolder, out fullName))
             {
                 if (parentFolder == null)
                 {
                     // save state to file system
                     bool saved = SaveDesignerToFileSystem(designer, fullName);
                     UpdateDesignerVars(designer);
                     return saved;
                 }
                 else if (parentFolder != null) // save to the data server
                 {
                     // Saving stops when DataHelper reports the folder cannot receive a save on
                     // this connection.
                     if (DataHelper.CanSaveToDataServer(DataConnection, parentFolder) == false)
                     {
                         return false;
                     }
                    
                     BackboneDataItem newDataItem = null;
                   
                     string designerXml = null;

                     // call the publishImages method to make sure that all the images on the map definition are Published
                     // to the associated Data Server. SHARED BEHAVIOR  both cases
                     List<IDataReference> dataReferences = designer.MapAreaList.Select(a => a.ImageSource).ToList();

                     PublishProgress progress = null;
                     DataHelper.EnsureImagesAreLoaded(parentFolder, true, DataConnection,dataReferences, out progress);
                     if (progress != null)
                     {
                         if (_CurrentUploads == null)
                         {
                             _CurrentUploads = new List<PublishProgress>();
                         }
                         _CurrentUploads.Add(progress);
                         progress.Complete += progress_Complete;
                     }
                     // A fresh map file is built from the container for each save-as and stamped
                     // with the connection's user name before it is serialised.
                     WayfindingMapFile fileToSave = WayfindingMapFile.CreateNew(designer.MapContainer);
                     fileToSave.ModifiedBy = _Connection.LocalServer.UserName;
                     if (SaveMapDefToString(out designerXml, designer.MapContainer,fileToSave) && DataHelper.SaveMapDefinitionToDataServer(parentFolder, fullName, designerXml, DataConnection, out newDataItem)) // sent to the dataConnection (remote dataserver).
                     {

                         // On success the table keeps the new item and map file. The designer's
                         // path becomes the item's full path and its name the item name, so later
                         // saves go through the data-server branch of SaveMapDesigner.
                         _DesignerTable[designer] = new Tuple<BackboneDataItem, Daltemex.Presentation.Wayfinding.Data.MapContainer, WayfindingMapFile>(newDataItem,designer.MapContainer, fileToSave);
                         designer.FilePath = newDataItem.Pointer.FullPath; // this will indicate the designer is being saved on the server
                         designer.DisplayName = newDataItem.Name;
                         designer.IsModified = false;
                         UpdateDesignerVars(designer);
                         return true;
                     }
                 }

             }
             return false;
         }

         /// <summary>
         /// Saves the map definition to file.
         /// </summary>
         /// <param name="filePath">The file path.</param>
         /// <returns></returns>
         private bool SaveMapDefToFile(string filePath, Daltemex.Presentation.Wayfinding.Data.MapContainer mapContainer, WayfindingMapFile mapFile)
         {
             bool retVal = true;

             System.IO.FileStream stream = null;
             try
             {
                 // FileMode.Create overwrites an existing file and FileShare.None blocks other
                 // access while writing. A map file missing from the table is created from the
                 // container and stamped with the local user name.
                 stream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None);
                 XmlWriterSettings settings = new XmlWriterSettings();
                 settings.Indent = true;
                 if (mapFile == null)
                 {
                    
                     mapFile  = WayfindingMapFile.CreateNew(mapContainer);
                     mapFile.ModifiedBy = LocalServer.UserName;
                 }
                 mapFile.Save(XmlWriter.Create(stream, settings));
             }
             catch (Exception exp)
             {
                 // Any failure, including opening the stream, is shown as a warning and reported
                 // as false. The stream is closed in every case.
                 string errMessage = string.Format(CultureInfo.InvariantCulture, Resources.MapSaveFailedMessage, Environment.NewLine, exp.Message);
                 DialogManager.ShowMsgBoxWarning(errMessage, Resources.MapBuilderName);
                 retVal = false;
             }
             finally
             {
                 if (stream != null)
                 {
                     stream.Close();
                 }

             }
             return retVal;

         }

         private bool SaveMapDefToString(out string definition, Daltemex.Presentation.Wayfinding.Data.MapContainer mapContainer,WayfindingMapFile mapFile)
         {
             bool retVal = true;

             definition = null;
             try
             {
                 // The map file serialises itself to a string. On failure a warning is shown,
                 // definition stays null and false is returned.
                 definition = mapFile.Save();
             }
             catch (Exception exp)
             {
                 string errMessage = string.Format(CultureInfo.InvariantCulture, Resources.MapSaveFailedMessage, Environment.NewLine, exp.Message);
                 DialogManager.ShowMsgBoxWarning(errMessage, Resources.MapBuilderName);
                 retVal = false;
             }

             return retVal;

         }

         /// <summary>
         /// Attempts to save the tab using isStateSaving selection.   This will save the data state.  If  
         /// there is no parent folder for this tab input, prompt the user for a Data Server file.
         /// </summary>
         private bool SaveMapDesigner(MapDesigner designer)
         {
             bool retVal = false;

             if (designer != null)
             {
                 // With no connected data server or with no path yet, a normal save becomes a
                 // save-as.
                 if (LocalServer.IsDataServerConnected == false || string.IsNullOrEmpty(designer.FilePath))
                 {
                     return SaveAsMapDesigner(designer);
                 }
                  Tuple<Daltemex.Data.BackboneDataItem, Daltemex.Presentation.Wayfinding.Data.MapContainer, WayfindingMapFile> tuple = _DesignerTable[designer];
                  // A locator path means the map lives on the data server. Its data item, set by a
                  // data-server load or a save-as, is read from the table.
                  if (LocatorTokenizer.IsLocator(designer.FilePath))
                  {
                      Daltemex.Data.BackboneDataItem map = _DesignerTable[designer].Item1;
                      // A deleted server item cannot be overwritten, so the user is warned and
                      // sent to save-as instead.
                      if (map.IsDeleted)
                      {
                          string msg = string.Format(Resources.UnableToSaveItemIsDeleted, map, Environment.NewLine);
                          DialogManager.ShowMsgBoxWarning(msg, Resources.UnableToSave);
                          return SaveAsMapDesigner(designer);
                      }

                        // Without a parent folder the item cannot be located for saving, so the
                        // save stops with a warning.
                        if (map.Parent == null)
                      {
                          string msg = string.Format(Resources.UnableToLocate, map.Pointer.Path);
                          DialogManager.ShowMsgBoxWarning(msg, Resources.UnableToSave);
                          return false;
                      }
                      if (DataHelper.CanSaveToDataServer(DataConnection, map.Parent) == false)
                      {
                          return false;
                      }
                      List<IDataReference> dataReferences = designer.MapAreaList.Select(a => a.ImageSource).ToList();
                      PublishProgress progress = null;
                      // Referenced images are published into the item's folder before the
                      // definition is written, with progress tracked like in save-as.
                      retVal = DataHelper.EnsureImagesAreLoaded(map.Parent, true, DataConnection, dataReferences, out progress);
                      if (progress != null)
                      {
                          if (_CurrentUploads == null)
                          {
                              _CurrentUploads = new List<PublishProgress>();
                          }
                          _CurrentUploads.Add(progress);
                          progress.Complete += progress_Complete;
                      }
                      string xml = string.Empty;
                      // The stored map file is stamped with the current user and serialised. The
                      // resulting XML becomes the data item's value, and the designer is marked
                      // unmodified.
                      tuple.Item3.ModifiedBy = LocalServer.UserName;
                      if (SaveMapDefToString(out xml, designer.MapContainer, tuple.Item3))
                      {
                          map.Value = xml;
                        
                          designer.IsModified = false;
                          return true;
                      }
                      // The definition was not saved, whatever the images' result.
                      retVal = false;
                      UpdateDesignerVars(designer);
                  }

                 else
                 {
                     // Maps with a file-system path are rewritten in place, and the tab and recent
                     // items are refreshed afterwards.
                     retVal = SaveDesignerToFileSystem(designer, designer.FilePath);
                     UpdateDesignerVars(designer);
                 }
                
             }
             return retVal;
         }

         /// <summary>
         /// Updates the designer vars.
         /// </summary>
         /// <param name="designer">The designer.</param>
         private void UpdateDesignerVars(MapDesigner designer)
         {
             // Restores the tab's plain name and path, and records the map in the module's recent
             // items. It runs after loads and saves.
             DockWindow doc = designer.DisplayDockWindow;
             _MoxieTabControl.SetMoxieTabName(doc, designer.DisplayName, designer.FilePath);
             _ModuleRef.RecentItems.Add(designer.DisplayName, designer.FilePath);
         }
         private void UpdateDesignerVars(MapDesigner designer, string message)
         {
             DockWindow doc = designer.DisplayDockWindow;
             // Labels the tab with a progress message in front of the map name, without touching
             // the recent items.
             string name = string.Format(CultureInfo.CurrentCulture, "{0}- {1}", message, designer.DisplayName);
             _MoxieTabControl.SetMoxieTabName(doc, name, designer.FilePath);
         }

         /// <summary>
         /// Handles the DataWindow Deactivated event.  This needs to keep the DataWindow 
         /// active state from getting into a bad state where keyboard focus is not given
         /// to anything.
         /// </summary>
         /// <param name="sender">The source of the event.</param>
         /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
         void _DataWindow_Deactivated(object sender, RoutedEventArgs e)
         {
             
           // The action gives keyboard focus to the main form.
           Action nullfocus = () =>
            {
                Keyboard.Focus(_MainForm);
            };

             // The focus change is posted at SystemIdle priority only when the data window is not
             // selected, so it runs after all other pending dispatcher work.
             if (_DataWindow.IsSelected == false)
             {
                 _DataWindow.Dispatcher.BeginInvoke(nullfocus, System.Windows.Threading.DispatcherPriority.SystemIdle, null);

             }
         }

         /// <summary>
         /// Handles the IsVisibleChanged event of the _DataWindow control.  used to 
         /// toggle between the window splitter and window auto hide states
         /// </summary>
         /// <param name="sender">The source of the event.</param>
         /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
         void _DataWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
         {
           this.IsDataWindowVisible = !_DataWindow.IsVisible;

         }
       /// <summary>
       /// ResolvePointer marks requests queued before a data connection existed; IsLatestPending
       /// marks data-server opens whose designer waits for an is-latest reply or a value change.
       /// </summary>
       private enum FileOpenResquestStatus
         {
             NotProcessed,
             IsLatestPending,
             ResolvePointer
         }
         /// <summary>
         /// Record of one pending open. ItemGuid is set only when a data item is known, so
         /// bare-path requests cannot be matched by item, and TargetDesigner is set only once a
         /// designer has been created for the request.
         /// </summary>
         private class FileOpenRequestItem
         {
             public BackboneDataItem DataItem;
             public string FilePath;
             public bool HasValueChangeFired;
             public Guid? ItemGuid = null;
             public Guid RequestItemId;
             public FileOpenResquestStatus RequestStatus;
             public MapDesigner TargetDesigner;
         }
     }
}
