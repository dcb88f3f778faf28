/*
 * Shows a tabbed dock view with one sync service instance for each application folder on the
 * default data server that is marked as a sync service. When the control loads, it starts a local
 * backbone server. That server's Initialized event picks the default data server alias and
 * connects to it. Once the connection reaches the Connected state, the control subscribes to the
 * all-applications dynamic list. The first matching folder fills the placeholder window and each
 * later one opens a new tab. When a folder is removed or a window is closed, the matching instance
 * is unwired and dropped from the list and the window map, while activation events keep the active
 * window, current instance and status bar total in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Daltemex.Controls;

using DWindows = System.Windows;
using Daltemex.Data;
using Daltemex.IdType.IdTypeConstants;
using DevComponents.WpfDock;
using Daltemex.SyncManager.Properties;

namespace Daltemex.SyncManager
{
   /// <summary>
   /// Interaction logic for MainForm.xaml
   /// </summary>
   public partial class MainForm : DWindows.Controls.UserControl
   {
      /// <summary>
      /// Supplies the tab item registry and the status bar content; it is set once in the
      /// constructor.
      /// </summary>
      private SyncManagerModule _ModuleRef;
      /// <summary>
      /// Holds the resolved alias text of every data server reported at initialization; entries are
      /// only ever appended.
      /// </summary>
      private List<string> _ListOfAliases = new List<string>();
      /// <summary>
      /// Maps each display window to its service instance; entries are added in
      /// SetSyncExplorerToWindow and removed when a folder disappears or a window closes.
      /// </summary>
      private Dictionary<DockWindow, SyncServiceInstance> _DwToSyncServiceInstance = new Dictionary<DockWindow, SyncServiceInstance>();
      /// <summary>
      /// Holds the sync service folders already shown; the Contains checks against it stop a folder
      /// that is reported twice from getting a second tab.
      /// </summary>
      private ObservableCollection<BackboneDataFolder> _SyncServiceFolderList = new ObservableCollection<BackboneDataFolder>();
      private BackboneDynamicList _AllApplications;
      /// <summary>
      /// Holds the DataFolders collection typed for change notification, so the collection-changed
      /// handler stays attached to that object.
      /// </summary>
      private INotifyCollectionChanged _Collection;
      /// <summary>
      /// When false, the next sync folder is placed in the active placeholder window instead of a
      /// new tab; it becomes true after the first folder and false again when the last instance is
      /// removed.
      /// </summary>
      private bool _GotFirstAllFolder = false;
      private MoxieTabControl _MoxieTabControl;
      private DockWindow _ActiveDockWindow;
      private SyncServiceInstance _CurrentServiceInstance;
      private List<SyncServiceInstance> _ListOfSyncServiceInstance = new List<SyncServiceInstance>();
      /// <summary>
      /// Stays empty until the local server initializes with at least one data server, and while it
      /// is empty no connection is attempted.
      /// </summary>
      private string _DefaultDataServerAlias = string.Empty;
      /// <summary>
      /// Becomes true only when OnDataServerConnection_Initialized receives the connection stored
      /// in _Connection; nothing in this class sets it back to false.
      /// </summary>
      private bool _DataServerConnected = false;

      #region Public Properties
      /// <summary>
      /// Get currently Active Dock Window
      /// </summary>
      public DockWindow ActiveDockWindow
      {
         get { return _ActiveDockWindow; }
         set { _ActiveDockWindow = value; }
      }
      /// <summary>
      /// Get Sync Service Instance
      /// </summary>
      public SyncServiceInstance CurrentServiceInstance
      {
         get
         {
            return _CurrentServiceInstance;
         }
         private set
         {
            _CurrentServiceInstance = value;
         }
      }
      /// <summary>
      /// This indicates whether the data server this tool is connected to is there or not
      /// </summary>
      public bool DataServerConnected
      {
         get
         {
            return _DataServerConnected;
         }
         set
         {
            _DataServerConnected = value;
         }
      }
      /// <summary>
      /// The Connection Data Server Connection Object
      /// </summary>
      public BackboneConnection Connection
      {
         get
         {
            // Null until OnLocalServer_Initialized connects to the default alias.
            return _Connection;
         }
      }
      /// <summary>
      /// This is the alias of the Default Server
      /// </summary>
      public string DefaultDataServerAlias
      {
         get
         {
            return _DefaultDataServerAlias;
         }
      }
      /// <summary>
      /// Get Local Server
      /// </summary>
      public LocalBackboneServer LocalServer
      {
         get
         {
            return _LocalServer;
         }
         set
         {
            _LocalServer = value;
         }
      }
      #endregion Public Properties

      /// <summary>
      /// Assigned directly through the out argument of ConnectToDataServer, so it already holds the
      /// new connection before that method returns.
      /// </summary>
      BackboneConnection _Connection;
      private LocalBackboneServer _LocalServer;

      #region Constructor
      /// <summary>
      /// Public Constructor
      /// </summary>
      /// <param name="moduleRef"></param>
      public MainForm(SyncManagerModule moduleRef)
      {
         this.InitializeComponent();
         this.FocusVisualStyle = null;
         _ModuleRef = moduleRef;
         // The tab control wraps _MainDock from the XAML, so it can only be built after
         // InitializeComponent has run.
         _MoxieTabControl = new MoxieTabControl(_MainDock, this);

         _MoxieTabControl.FocusVisualStyle = null;
         _ModuleRef.TabItems.SetTabControl(_MoxieTabControl);

         // At this point _LocalServer is still null, so the placeholder tab keeps the
         // PreparingToConnect name.
         CreateDefaultSyncManagerView();
         // Server startup is deferred to the Loaded event.
         Loaded += OnMainFormLoaded;
      }
      #endregion Constructor

      /// <summary>
      /// Create a connection to the Data Server using the provided backbone server identifier
      /// </summary>
      /// <param name="serverIdentifier"></param>
      /// <param name="connection"></param>
      public void ConnectToDataServer(BackboneServerIdentifier serverIdentifier,
                                      out BackboneConnection connection)
      {
         // A null or empty identifier yields a null connection, and no handlers are attached.
         if (serverIdentifier == null || serverIdentifier.IsEmpty)
         {
            connection = null;
            return;
         }

         // Requires _LocalServer to exist; it is created in OnMainFormLoaded.
         connection = _LocalServer.Connect(serverIdentifier);
         // An already-connected connection has its application list set up at once; otherwise
         // connection_StateChanged waits for the Connected flag.
         if (connection.State.HasFlag(ConnectionState.Connected))
         {
            SetupDynamicList(connection);
         }
         else
         {
            // The handler checks the Connection property rather than the sender, which works when
            // the out argument is _Connection itself, as in OnLocalServer_Initialized.
            connection.StateChanged += connection_StateChanged;
         }
         // Called directly with the connection as sender; it marks the data server connected only
         // if this connection is _Connection.
         OnDataServerConnection_Initialized(connection, EventArgs.Empty);
      }
      /// <summary>
      /// Create a Default Sync Manager View
      /// </summary>
      /// <returns></returns>
      public DockWindow CreateDefaultSyncManagerView()
      {
         // Each call adds another window and tab, and also adds one more subscription of the
         // tab-activated handler.
         DockWindow rc = new DockWindow();
         _ActiveDockWindow = rc;
         _MoxieTabControl.MoxieTabActivatedEvent += _MoxieTabControl_MoxieTabActivatedEvent;
         _MoxieTabControl.AddMoxieTab(rc, true, true);
         _MoxieTabControl.SetMoxieTabName(rc, Properties.Resources.PreparingToConnect, string.Empty);
         _MoxieTabControl.SelectMoxieTab(rc);
         // Placeholder content shown until a sync service folder arrives.
         rc.Content = new SyncManagerViewNoServiceInstanceFound();
         _ActiveDockWindow.FocusVisualStyle = null;
         // True when the view is rebuilt after the last instance has gone, so the tab is named
         // from the resolved default alias instead.
         if (_LocalServer != null && _LocalServer.IsDataServerConnected)
         {
            BackboneServerIdentifier id = _LocalServer.ResolveAlias(_DefaultDataServerAlias);
            _MoxieTabControl.SetMoxieTabName(_ActiveDockWindow, id.ToString(), id.ToString());
         }
         return rc;
      }
      /// <summary>
      /// Shut Down
      /// </summary>
      public void ShutDown()
      {
         // Detaches this control's handlers, then stops the local server if one was started.
         Loaded -= OnMainFormLoaded;
         if (_Connection != null)
         {
            _Connection.Initialized -= OnDataServerConnection_Initialized;
         }
         if (_LocalServer != null)
         {
            _LocalServer.Initialized -= OnLocalServer_Initialized;
            _LocalServer.ShutdownServer();
         }
      }
      /// <summary>
      /// Create a New Moxie Tab
      /// </summary>
      /// <param name="applicationFolder"></param>
      public void CreateNewMoxieTab(BackboneDataFolder applicationFolder)
      {
         DockWindow dw = new DockWindow();
         _MoxieTabControl.AddMoxieTab(dw, true, true);
         // The folder name is only a temporary title; SetSyncExplorerToWindow replaces it with the
         // machine and folder name.
         _MoxieTabControl.SetMoxieTabName(dw, applicationFolder.Name, string.Empty);
         _MoxieTabControl.SelectMoxieTab(dw);
         SetSyncExplorerToWindow(dw, applicationFolder);
      }

      private void OnLocalServer_Initialized(object sender, EventArgs e)
      {
         // The default alias is taken from the entry at SyncManagerModule.DefaultDataServerIndex,
         // and only when at least one data server exists.
         if (_LocalServer.DataServers.Count > 0)
         {
            _DefaultDataServerAlias = _LocalServer.DataServers[SyncManagerModule.DefaultDataServerIndex].ToString();
         }
         foreach (var dataServer in _LocalServer.DataServers)
         {
            _ListOfAliases.Add(_LocalServer.ResolveAlias(dataServer.ToString()).ToString()); 
         }

         BackboneServerIdentifier alias;
         if (!string.IsNullOrEmpty(_DefaultDataServerAlias))
         {
            alias = _LocalServer.ResolveAlias(_DefaultDataServerAlias);
            _MoxieTabControl.SetMoxieTabName(_ActiveDockWindow, alias.ToString(), alias.ToString());
            if (alias != null && !alias.IsEmpty)
            {
               // Passing the field as the out argument stores the connection in _Connection
               // directly.
               ConnectToDataServer(alias, out _Connection);
            }
         }
      }

      private void _LocalServer_IsDataServerConnectedChanged(object sender, EventArgs e)
      {
      }

      private void SetupDynamicList(BackboneConnection connection)
      {
         // Fetches the dynamic list of every application on the data server.
         _AllApplications = connection.GetDynamicList(IdTypeConstant.AllApplications);
         _Collection = _AllApplications.DataFolders;
         // The handler is attached before the existing items are processed, so later additions and
         // removals are not missed.
         _Collection.CollectionChanged += _AllApplications_CollectionChanged;
         ProcessApplicationList(_AllApplications.DataFolders);
      }

      private void connection_StateChanged(object sender, StateEventArgs e)
      {
         // Unsubscribing before the setup makes the dynamic list get built only once, even if more
         // state changes follow.
         if (Connection != null && Connection.State.HasFlag(ConnectionState.Connected))
         {
            Connection.StateChanged -= connection_StateChanged;
            SetupDynamicList(Connection);
         }
      }

      private void OnDataServerConnection_Initialized(object sender, EventArgs e)
      {
         // A sender that is not a connection is ignored.
         BackboneConnection connection = sender as BackboneConnection;
         if (connection != null)
            connection.Initialized -= OnDataServerConnection_Initialized;
         else
            return;

         if (connection == _Connection)
         {
            _DataServerConnected = true;
         }

      }

      private void _AllApplications_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
      {
         // Only Add and Remove are handled; Replace, Move and Reset notifications change nothing
         // here.
         switch (e.Action)
         {
            case NotifyCollectionChangedAction.Add:
               ProcessApplicationList(e.NewItems);
               break;
            case NotifyCollectionChangedAction.Remove:
               // Each removed folder is matched to at most one service instance, which is then
               // torn down.
               foreach (BackboneDataFolder appFolder in e.OldItems)
               {
                  if (IsSyncServiceFolder(appFolder))
                  {
                     if (_SyncServiceFolderList.Contains(appFolder))
                     {
                        _SyncServiceFolderList.Remove(appFolder);
                        foreach (SyncServiceInstance serviceInstance in _ListOfSyncServiceInstance)
                        {
                           if (serviceInstance.Folder == appFolder)
                           {
                              // if this is the last service instance, draw the "no data" view
                              if (_ListOfSyncServiceInstance.Count == 1)
                              {
                                 // The placeholder is created while the last instance is still
                                 // counted, so the view is never left without a window.
                                 CreateDefaultSyncManagerView();
                              }
                              // unwire the events
                              serviceInstance.UnWireModelAndDependencies();
                              // The list is modified inside its own foreach, which is why the
                              // break that follows is required: continuing the enumeration would
                              // throw.
                              _ListOfSyncServiceInstance.Remove(serviceInstance);
                              _DwToSyncServiceInstance.Remove(serviceInstance.DisplayDockWindow);
                              // Once the last service is gone, the next folder added fills the
                              // placeholder window instead of opening a new tab.
                              _GotFirstAllFolder = _ListOfSyncServiceInstance.Count > 0;

                              // serviceInstance is gone (we have to use eEventActionSource.Code or it wants to do an InsertClose)
                              serviceInstance.DisplayDockWindow.Close(eEventActionSource.Code, false);
                              break;
                           }
                        }
                     }
                  }
               }
               break;
         }
      }
      /// <summary>
      /// Process App Folders List
      /// </summary>
      /// <param name="appFolders"></param>
      private void ProcessApplicationList(IList appFolders)
      {
         // A null list is ignored; each item is cast to BackboneDataFolder, so an item of another
         // type throws InvalidCastException.
         if (appFolders != null)
         {
            foreach (BackboneDataFolder appFolder in appFolders)
            {
               if (IsSyncServiceFolder(appFolder))
               {
                  if (!_SyncServiceFolderList.Contains(appFolder))
                  {
                     _SyncServiceFolderList.Add(appFolder);
                     // For example, with three sync folders at start-up, the first fills the
                     // placeholder window and the second and third each get a new tab.
                     if (!_GotFirstAllFolder)
                     {
                        SetSyncExplorerToWindow(_ActiveDockWindow, appFolder);
                        _GotFirstAllFolder = true;
                     }
                     else
                     {
                        CreateNewMoxieTab(appFolder);
                     }
                  }
               }
            }
         }
      }
      private static bool IsSyncServiceFolder(BackboneDataFolder dataFolder)
      {
         // A folder counts only if its system metadata holds an ApplicationType entry whose value
         // is a Guid equal to SyncManagerModule.SyncServiceApplicationGuid; a missing key or a
         // non-Guid value gives false.
         if (dataFolder.SystemMetadata.ContainsKey("ApplicationType"))
         {
            MetaDataField metaDataType =
                dataFolder.SystemMetadata["ApplicationType"];
            return metaDataType.Value is Guid && (Guid)metaDataType.Value == SyncManagerModule.SyncServiceApplicationGuid;
         }
         return false;
      }

      private void _MoxieTabControl_MoxieTabActivatedEvent(object sender, RoutedEventArgs e)
      {
         // A window that matches no instance, such as the placeholder, leaves
         // CurrentServiceInstance unchanged.
         DockWindow dockWindow = sender as DockWindow;
         if (dockWindow != null)
         {
            if (_ListOfSyncServiceInstance != null)
            {
               foreach (SyncServiceInstance serviceInstance in _ListOfSyncServiceInstance)
               {
                  if (serviceInstance.DisplayDockWindow == dockWindow)
                  {
                     CurrentServiceInstance = serviceInstance;
                     break;
                  }
               }
            }
         }
         // Runs even when the sender is not a DockWindow, in which case _ActiveDockWindow becomes
         // null.
         _ActiveDockWindow = dockWindow;
      }
      /// <summary>
      /// Set Sync Explorer
      /// </summary>
      /// <param name="dw"></param>
      /// <param name="folder"></param>
      private void SetSyncExplorerToWindow(DockWindow dw,
                                           BackboneDataFolder folder)
      {
         // Reads _Connection, which must already be set because the tab description below uses its
         // ServerIdentifier.
         _CurrentServiceInstance = new SyncServiceInstance(folder, _Connection, dw);


         // when we switch to the window, we have to reapply the NetworkAccessInfoCmdBinding
         // because it applies it directly to the view, not the whole application.
         CommandBinding netAccessBinding =
             this.CommandBindings.OfType<CommandBinding>()
             .Where(d => d.Command.Equals(SyncManagerCommands.NetworkAccessInfo))
             .FirstOrDefault();
         if (netAccessBinding != null)
         {
            _CurrentServiceInstance.NetworkAccessInfoCmdBinding = netAccessBinding;
         }

         // Binding the status bar total one-way to this model's TotalItemsInQueues replaces any
         // earlier binding, so the total follows the newest instance.
         Binding statusTotalValueBinding = new Binding("TotalItemsInQueues");
         statusTotalValueBinding.Source = _CurrentServiceInstance.Model;
         statusTotalValueBinding.Mode = BindingMode.OneWay;
         _ModuleRef.StatusBarContent.TotalValue.SetBinding(System.Windows.Controls.TextBlock.TextProperty, statusTotalValueBinding);

         // The indexer overwrites any instance already mapped to this window.
         _DwToSyncServiceInstance[dw] = _CurrentServiceInstance;
         string tabName = string.Format(Properties.Resources.SyncManagerTabName, _CurrentServiceInstance.Model.SerivceInstanceMachineName, folder.Name);
         string tabDescription = tabName + " " + string.Format(Properties.Resources.SyncManagerTabDescription, _Connection.ServerIdentifier.ToString());
         _MoxieTabControl.SetMoxieTabName(dw, tabName, tabDescription);
         // CurrentServiceInstance returns the same field that was set at the start of this method.
         _ListOfSyncServiceInstance.Add(CurrentServiceInstance);
      }

      private void OnMainFormLoaded(object sender, RoutedEventArgs e)
      {
         // The server is created and started only on the first Loaded event; its Initialized
         // handler continues the connection chain.
         if (_LocalServer == null)
         {
            _LocalServer = new LocalBackboneServer();
            _LocalServer.Initialized += OnLocalServer_Initialized;
            _LocalServer.IsDataServerConnectedChanged += _LocalServer_IsDataServerConnectedChanged;
            _LocalServer.StartServer(
                SyncManagerModule.SyncManagerModuleApplicationGuid,
                Assembly.GetExecutingAssembly(),
                "Sync Manager",
                Assembly.GetExecutingAssembly().GetName().Version);
         }

         ActiveDockWindow.FocusContent();
      }

      private void MainForm_Unloaded(object sender, RoutedEventArgs e)
      {
      }

      private void OnDockWindowActivated(object sender, RoutedEventArgs e)
      {
         // The window is taken from the dock itself, not from the event arguments.
         DockWindow dockWindow = _MainDock.ActiveDockWindow;
         _ActiveDockWindow = dockWindow;
         foreach (SyncServiceInstance serviceInstance in _ListOfSyncServiceInstance)
         {
            if (serviceInstance.DisplayDockWindow == dockWindow)
            {
               // When the active window belongs to an instance, that instance becomes current and
               // the status bar total is rebound to its model.
               CurrentServiceInstance = serviceInstance;

               Binding statusTotalValueBinding = new Binding("TotalItemsInQueues");
               statusTotalValueBinding.Source = CurrentServiceInstance.Model;
               statusTotalValueBinding.Mode = BindingMode.OneWay;
               _ModuleRef.StatusBarContent.TotalValue.SetBinding(System.Windows.Controls.TextBlock.TextProperty, statusTotalValueBinding);
               break;
            }
         }
      }

      private void OnDockWindowDeactivated(object sender, RoutedEventArgs e)
      {
      }
      private void OnDockWindowClosing(object sender, CancelSourceRoutedEventArgs e)
      {
      }

      private void OnDockWindowClosed(object sender, RoutedEventArgs e)
      {
         // A source that is not a DockWindow gives null, so no instance matches.
         DockWindow closedDw = e.OriginalSource as DockWindow;
         foreach (SyncServiceInstance serviceInstance in _ListOfSyncServiceInstance)
         {
            if (serviceInstance.DisplayDockWindow == closedDw)
            {
               // The break after the removal prevents the enumeration from continuing over the
               // modified list.
               serviceInstance.UnWireModelAndDependencies();
               _ListOfSyncServiceInstance.Remove(serviceInstance);
               break;
            }
         }
         // the tab window group does not drop closed windows by itself, so remove it here
         _MoxieTabControl.TabWindowGroup.Items.Remove(closedDw);
         // Removing a key that is not present is a no-op for a Dictionary.
         _DwToSyncServiceInstance.Remove(closedDw);
      }
   }
}
