/*
 * Coordinates the permission-editing screens for a backbone connection. It builds one dock-window
 * tab each for data items, modules, players, sync services, script services and new-app defaults,
 * and remembers whether each tab shows its by-content or by-group panel. Commands such as add,
 * edit, remove, copy and change view are routed to the panel of the tab that the tab control
 * currently has selected. Selections arrive through dependency properties bound to the panels'
 * tree and list boxes. Changes go out through Connection.SetPermissions tagged with the target's
 * Guid, and the asynchronous completion events resolve that Guid back into the cached
 * DataItemPermissions. The constructor must run first: it builds the new-app-defaults tab at once,
 * queues the other tabs on the dispatcher, and, when permissions are enabled, subscribes to the
 * connection events and asks for the logged-on user's group membership.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using DevComponents.WpfDock;
using Daltemex.Common;
using Daltemex.Controls;
using Daltemex.Data;
using BackboneManager = Daltemex.BackboneShared.BackboneManager;
using Button = DevComponents.WpfRibbon.ButtonItem;
using GroupTypeEnum = Daltemex.BackboneShared.GroupTypeEnum;
using Identity = Daltemex.BackboneShared.Identity;
using IIdentity = Daltemex.BackboneShared.IIdentity;
using PermissionEntry = Daltemex.BackboneShared.PermissionEntry;
using Daltemex.Permission.Manager.Properties;

namespace Daltemex.Permission.Manager
{
   /// <summary>
   /// Derives from DependencyObject so the current selections can be dependency properties that WPF
   /// bindings on the panels write into or read from. Its Dispatcher is also used to defer building
   /// most tabs until after construction.
   /// </summary>
   internal class PermissionManager : DependencyObject
   {
      #region Dependency Properties

      /// <summary>
      /// The <see cref="SelectedItemProperty" /> DependencyProperty.
      /// </summary>
      public static readonly DependencyProperty SelectedItemProperty =
        DependencyProperty.Register("SelectedItem", typeof (object), typeof (PermissionManager),
                                    new FrameworkPropertyMetadata(null, OnSelectedItemPropertyChanged));

      /// <summary>
      /// The <see cref="SelectedModuleItemProperty" /> DependencyProperty.
      /// </summary>
      public static readonly DependencyProperty SelectedModuleItemProperty =
        DependencyProperty.Register("SelectedModuleItem", typeof (BackboneDataItem), typeof (PermissionManager),
                                    new FrameworkPropertyMetadata(null, OnSelectedModuleItemPropertyChanged));

      /// <summary>
      /// The <see cref="SelectedPlayerProperty" /> DependencyProperty.
      /// </summary>
      public static readonly DependencyProperty SelectedPlayerProperty =
        DependencyProperty.Register("SelectedPlayer", typeof (BackboneDataFolder), typeof (PermissionManager),
                                    new FrameworkPropertyMetadata(null, OnSelectedPlayerPropertyChanged));

      /// <summary>
      /// The <see cref="SelectedScriptServiceProperty" /> DependencyProperty.
      /// </summary>
      public static readonly DependencyProperty SelectedScriptServiceProperty =
        DependencyProperty.Register("SelectedScriptService", typeof (BackboneDataFolder), typeof (PermissionManager),
                                    new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnSelectedScriptServicePropertyChanged)));

      /// <summary>
      /// The <see cref="SelectedSyncServiceProperty" /> DependencyProperty.
      /// </summary>
      public static readonly DependencyProperty SelectedSyncServiceProperty =
        DependencyProperty.Register("SelectedSyncService", typeof (BackboneDataFolder), typeof (PermissionManager),
                                    new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnSelectedSyncServicePropertyChanged)));

		/// <summary>
		/// The <see cref="SelectedNewAppDefaultProperty" /> DependencyProperty.
		/// </summary>
		public static readonly DependencyProperty SelectedNewAppDefaultProperty =
			DependencyProperty.Register("SelectedNewAppDefault", typeof(BackboneDataFolder), typeof(PermissionManager),
				new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnSelectedNewAppDefaultPropertyChanged)));

        #endregion Dependency Properties
        #region Members

        /// <summary>
        /// Placeholder identities are static, so every instance shares them. Each is built lazily
        /// by its property on first read and can stand in as a row of a permission list, as
        /// RefreshPermissionsForObject does with the not-authorized one.
        /// </summary>
        private static Identity _PlaceHolderNoItemSelected;
        private static Identity _PlaceHolderNotAuthorized;
        private static Identity _PlaceHolderNotAvailable;
        /// <summary>
        /// Used by both completion handlers to turn a resolved pointer into the DataItemPermissions
        /// object whose PermissionList the panels display, so updates land in the same cached list.
        /// </summary>
        private readonly GetPermissionsConverter permConverter = new GetPermissionsConverter();
        /// <summary>
        /// Set to the data-items panel's tree in InitializeDataItemsPage.
        /// Connection_IdentityRequestCompleted dereferences it through BackboneTreeC to enable it,
        /// so that page must already be built when an identity reply arrives.
        /// </summary>
        private BackboneTreeControl _BackboneTreeC;
        /// <summary>
        /// Seeded from the local server, then overwritten by UpdateLocalDomainAndForest with the
        /// domain of returned identities. It is passed to the identity picker as its Location
        /// whenever permissions are added or viewed.
        /// </summary>
        private string _domain;
        private string _forest;

        /// <summary>
        /// True only when the connection reports PermissionsState.Enabled. It decides whether every
        /// panel is created enabled and whether the constructor subscribes to the connection events
        /// and sends the membership request.
        /// </summary>
        private bool _IsPermissionOptionEnabled;
        /// <summary>
        /// Backing field for IsReadyForTransactions. It is set once from the data-items panel when
        /// that page is built, and set to true again whenever an identity reply with a known tag
        /// arrives.
        /// </summary>
        private bool _IsReadyForTransactions;
        /// <summary>
        /// Model for the modules by-group panel. It is created the first time that panel is needed
        /// and then reused, so switching views repeatedly does not create a new model.
        /// </summary>
        private ModulesPermissionsDataModel _ModulesPermissionsModel;
        /// <summary>
        /// Request tag for the full identity list. Connection_IdentityRequestCompleted compares
        /// e.UserState against it; a reply carrying this tag refreshes DSAdmins and the list of all
        /// known identities.
        /// </summary>
        private readonly Guid RequestIdAllIdentities = new Guid("B514223E-10E8-4049-92B7-D97566A6A7FC");
        /// <summary>
        /// Request tag sent with the constructor's GetGroupsForMember call. A reply carrying it
        /// fills DataItemPermissions.LoggedUserGroupMembership, which CanUserViewPermissions checks
        /// on every refresh.
        /// </summary>
        private readonly Guid RequestIdLoggedOnUserGroupMembership = new Guid("83812B4F-AF6F-47e2-9BEC-6B01DE8C8D00");

        /// <summary>
        /// Host of every tab. Its SelectedDockWindow is compared against each tab's dock window in
        /// nearly every public member to decide which panel a command acts on.
        /// </summary>
        private MoxieTabControl _MoxieTabControl;
	    private NewAppsDefaultPermissionsDataModel _NewAppsDefaultPermissionsDataModel;
        /// <summary>
        /// By-content data-items panel, created by the queued InitializeDataItemsPage. Until that
        /// runs the field is null, which is why the command members test it before use.
        /// </summary>
        private PermissionPanelDataItems _PermissionPanelDataItems;
        /// <summary>
        /// By-group data-items panel. It is created only on the first switch to the by-group view,
        /// through IntializeDataItemsPageByIdentity, so it stays null for any tab that was never
        /// switched.
        /// </summary>
        private PermissionPanelDataItemByIdentity _PermissionPanelDataItemsByIdentity;
        private PermissionPanelModules _PermissionPanelModules;
        private PermissionPanelModulesByIdentity _PermissionPanelModulesByIdentity;
	    private PermissionPanelNewAppDefaults _PermissionPanelNewAppDefaults;
        private PermissionPanelPlayers _PermissionPanelPlayers;
        private PermissionPanelPlayersByIdentity _PermissionPanelPlayersByIdentity;
        private PermissionPanelScriptServices _PermissionPanelScriptServices;
        private PermissionPanelSyncServices _PermissionPanelSyncServices;
        /// <summary>
        /// Model for the players by-group panel. It is created lazily by
        /// IntializePlayerPageByIdentity and kept for later switches.
        /// </summary>
        private PlayersPermissionsDataModel _PlayersPermissionModel;
        private ScriptServicesPermissionsDataModel _ScriptServicesPermissionModel;
        /// <summary>
        /// Last data item picked in the tree, written by OnSelectedItemPropertyChanged. Picking a
        /// folder afterwards does not clear it; only SelectedFolder changes.
        /// </summary>
        private BackboneDataItem _SelectedDataItem;
        private BackboneDataFolder _SelectedFolder;
        private SyncManagerServicePermissionsDataModel _SyncServicesPermisssionModel;

        /// <summary>
        /// Per-tab view state. Tabs start absent from the dictionary; entries are added only by
        /// SetViewForPermissionTab, called from DoChangeView and the by-group initializers.
        /// </summary>
        private Dictionary<PermissionTabEnum, PermissionView> _PermissionViewsState = new Dictionary<PermissionTabEnum, PermissionView>();


        #endregion Members

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PermissionManager"/> class.
        /// </summary>
        /// <param name="dw">The dw.</param>
        /// <param name="connection">The connection.</param>
        /// <exception cref="System.ArgumentNullException">dw Display Dock Window
        /// or
        /// connection</exception>
        public PermissionManager(DockWindow dw, BackboneConnection connection, MoxieTabControl mTabControl)
        {
            // dw becomes the new-app-defaults dock window and is used right away by
            // InitializeNewAppsDefaultPage, so it is checked first. The exception's parameter name
            // is the text passed here.
            if (dw == null)
                throw new ArgumentNullException("dw Display Dock Window");

            if (connection == null)
                throw new ArgumentNullException("connection");

            // The tree window is created here, whereas the other queued tab windows are created
            // inside their own initializers. InitializeDataItemsPage only adds and fills it, so it
            // must exist before that queued call runs.
            TreeDockWindow = new DockWindow();
            NewAppsDefaultDockWindow = dw;

            Connection = connection;
            _MoxieTabControl = mTabControl;
            // Starting values for the identities built below. Identity replies may later replace
            // them through UpdateLocalDomainAndForest.
            _domain = connection.LocalServer.Domain;
            _forest = connection.LocalServer.Forest;

            // Describes the signed-in user by name, domain and forest. It is used only for the
            // group-membership request sent at the end of the constructor.
            var loggedUserIdentity = new Identity {Name = connection.LocalServer.UserName, Domain = _domain, Forest = _forest};

            // Built by name rather than fetched. Connection_IdentityRequestCompleted may later
            // copy domain and forest onto it. IsDataServerAdminGroupSelected and
            // DoPropertiesInternalNew compare rows against it with Equals, and
            // RefreshPermissionsForObject reuses this instance for entries with its name.
            DSAdmins = new Identity { TypeOfIdentity = GroupTypeEnum.System, Name = "Data Server Admins", Domain = _domain, Forest = _forest };

            // When permissions are not enabled, the panels are still built, but disabled. No
            // completion handlers are subscribed and no membership request is sent.
            if (Connection.PermissionsState == PermissionsState.Enabled)
            {
                _IsPermissionOptionEnabled = true;
            }

			// Runs synchronously, so the caller's window is named, filled and selected before the
			// constructor returns. The other pages run later from the dispatcher queue.
			InitializeNewAppsDefaultPage();

            // Each page is queued at Normal priority and runs after the constructor returns, in
            // this order. Until a page has run, its panel and dock-window fields are null, and
            // each public member guards against that before use.
            Dispatcher.BeginInvoke(new InitTab(InitializeDataItemsPage), DispatcherPriority.Normal);
            Dispatcher.BeginInvoke(new InitTab(IntializeModulePage), DispatcherPriority.Normal);
            Dispatcher.BeginInvoke(new InitTab(IntializePlayersPage), DispatcherPriority.Normal);
            Dispatcher.BeginInvoke(new InitTab(InitializeSyncServicesPage), DispatcherPriority.Normal);
            Dispatcher.BeginInvoke(new InitTab(InitializeScriptServicesPage), DispatcherPriority.Normal);

            if (_IsPermissionOptionEnabled)
            {
                // The handlers are subscribed before the membership request is sent, so that
                // request's completion reaches Connection_IdentityRequestCompleted.
                Connection.RequestPermissionsCompleted += Connection_RequestPermissionsCompleted;
                Connection.SetPermissionsCompleted += Connection_SetPermissionsCompleted;
                Connection.IdentityRequestCompleted += Connection_IdentityRequestCompleted;

                Trace.TraceInformation("PermissionManager  GetGroupsForMember user: {0} domain: {1} forest: {2}",
                                       loggedUserIdentity.Name, loggedUserIdentity.Domain, loggedUserIdentity.Forest);
                // The reply fills the logged-on user's group membership that
                // CanUserViewPermissions relies on. It also enables the tree and marks the manager
                // ready for transactions.
                Connection.GetGroupsForMember(loggedUserIdentity, RequestIdLoggedOnUserGroupMembership);
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// Builds the editable rows for the property window, each wrapping initialPerm and one
        /// PermissionType. Data items get seven rows, including ApplyToAllDescendants. Modules get
        /// three, with Read shown under the Access label. Players get PlayerAccess, and the three
        /// application tabs get AppAccess, each followed by the view and change rows. Any other tab
        /// value returns an empty list.
        /// </summary>
        public static ObservableList<PropertyItem> BuildPropertyList(PermissionTabEnum activePanel,
                                                                     AccessAtributesContainer initialPerm)
        {
            var list = new ObservableList<PropertyItem>();
            switch (activePanel)
            {
                case PermissionTabEnum.DataItems:
                    list.Add(new PermissionPropertyItem(initialPerm, PermissionType.Read));
                    list.Add(new PermissionPropertyItem(initialPerm, PermissionType.Write));
                    list.Add(new PermissionPropertyItem(initialPerm, PermissionType.Delete));
                    list.Add(new PermissionPropertyItem(initialPerm, PermissionType.ChangeMetadata));
                    list.Add(new PermissionPropertyItem(initialPerm, PermissionType.ViewPermissions));
                    list.Add(new PermissionPropertyItem(initialPerm, PermissionType.ChangePermissions));
                    // Only data items offer this row. After the dialog,
                    // DoPropertiesInternalByGroup and DoPropertiesInternalNew read its value back
                    // to override their default for applying to descendants.
                    list.Add(new PermissionPropertyItem(initialPerm, PermissionType.ApplyToAllDescendants));
                    break;
                case PermissionTabEnum.Modules:
                    // The module access right is stored in the Read flag, while the row displays
                    // the text produced for PermissionType.Access.
                    list.Add(new PermissionPropertyItem(initialPerm, PermissionType.Read,
                                                        PermissionCommon.GetStringFromEnum(PermissionType.Access)));
                    list.Add(new PermissionPropertyItem(initialPerm, PermissionType.ViewPermissions));
                    list.Add(new PermissionPropertyItem(initialPerm, PermissionType.ChangePermissions));
                    break;
                case PermissionTabEnum.Players:
                    list.Add(new PermissionPropertyItem(initialPerm, PermissionType.PlayerAccess));
                    list.Add(new PermissionPropertyItem(initialPerm, PermissionType.ViewPermissions));
                    list.Add(new PermissionPropertyItem(initialPerm, PermissionType.ChangePermissions));
                    break;
				
				case PermissionTabEnum.SyncServices:
					list.Add(new PermissionPropertyItem(initialPerm, PermissionType.AppAccess));
					list.Add(new PermissionPropertyItem(initialPerm, PermissionType.ViewPermissions));
					list.Add(new PermissionPropertyItem(initialPerm, PermissionType.ChangePermissions));
					break;

				case PermissionTabEnum.ScriptServices:
					list.Add(new PermissionPropertyItem(initialPerm, PermissionType.AppAccess));
					list.Add(new PermissionPropertyItem(initialPerm, PermissionType.ViewPermissions));
					list.Add(new PermissionPropertyItem(initialPerm, PermissionType.ChangePermissions));
					break;

				case PermissionTabEnum.NewAppsDefault:
					list.Add(new PermissionPropertyItem(initialPerm, PermissionType.AppAccess));
					list.Add(new PermissionPropertyItem(initialPerm, PermissionType.ViewPermissions));
					list.Add(new PermissionPropertyItem(initialPerm, PermissionType.ChangePermissions));
					break;
			}

            return list;
        }

        /// <summary>
        /// Decides whether an add, update or delete may run on the active tab. Each tab branch
        /// returns its own answer, and falling past all of them gives false. By-content views check
        /// the selected targets with Connection.CanSetPermissions. By-group views refuse Add and
        /// Delete and allow Update only when every selected row passes. The sync, script and
        /// new-app tabs answer only in their by-content view.
        /// </summary>
        public bool CanUserChangePermissions(PermissionChangeType changeType)
        {
            BackboneDataPointer pointer = null;
            bool result = true;
            // In the by-content data-items view, the target is the node selected in the tree, not
            // the grid rows. A node that is neither a folder nor an item leaves pointer null and
            // gives false.
            if (_MoxieTabControl.SelectedDockWindow.Equals(TreeDockWindow))
            {
                if (GetViewForPermissionTab(PermissionTabEnum.DataItems) == PermissionView.ByContent)
                {
                    if (SelectedItem is BackboneDataFolder)
                    {
                        pointer = (SelectedItem as BackboneDataFolder).Pointer;
                    }
                    if (SelectedItem is BackboneDataItem)
                    {
                        pointer = (SelectedItem as BackboneDataItem).Pointer;
                    }
                    if (pointer == null)
                        return false;
                    return Connection.CanSetPermissions(pointer);

                }
                else
                {
                    // In the by-group view the grid rows are the folders and items themselves.
                    // Only Update can be allowed, and a missing panel or selection gives false.
                    if (changeType == PermissionChangeType.Add || changeType == PermissionChangeType.Delete || _PermissionPanelDataItemsByIdentity == null || _PermissionPanelDataItemsByIdentity.SelectedGridItems == null)
                        return false;
                    // pointer is not reset per row. A row of neither type reuses the previous
                    // row's pointer and is skipped before any match. An empty selection never
                    // enters the loop and returns true.
                    foreach (var item in _PermissionPanelDataItemsByIdentity.SelectedGridItems)
                    {
                        if (item is BackboneDataFolder)
                        {
                            pointer = (item as BackboneDataFolder).Pointer;
                        }
                        if (item is BackboneDataItem)
                        {
                            pointer = (item as BackboneDataItem).Pointer;
                        }
                        if (pointer == null)
                            continue;
                        if (!Connection.CanSetPermissions(pointer))
                        {
                            return false;
                        }

                    }
                    return true;
                }
            }
            if (_MoxieTabControl.SelectedDockWindow.Equals(ModuleDockWindow))
            {
                if (GetViewForPermissionTab(PermissionTabEnum.Modules) == PermissionView.ByContent)
                {
                    pointer = null;
                    if (_PermissionPanelModules == null || _PermissionPanelModules.SelectedModules == null)
                        return false;
                    // Delete and Update act on exactly one module. With two modules selected,
                    // Update returns false, while Add goes on to check both, matching
                    // DoAddPermissions' multi-target mode.
                    if (changeType == PermissionChangeType.Delete || changeType == PermissionChangeType.Update)
                    {
                        if (_PermissionPanelModules.SelectedModules.Count != 1)
                            return false;
                    }

                    foreach (var item in _PermissionPanelModules.SelectedModules)
                    {
                        // Every selected module must be a BackboneDataItem with a valid pointer
                        // that the user may change. The first entry failing either test ends the
                        // check with false. An empty selection returns true for Add.
                        if (item is BackboneDataItem && (item as BackboneDataItem).Pointer != null &&
                            (item as BackboneDataItem).Pointer.IsValid)
                        {
                            pointer = (item as BackboneDataItem).Pointer;
                            if (!Connection.CanSetPermissions(pointer))
                            {
                                result = false;
                                return result;
                            }
                        }
                        else
                        {
                            result = false;
                            return result;
                        }
                    }
                    return result;
                }
                else
                {
                    if (changeType == PermissionChangeType.Add || changeType == PermissionChangeType.Delete || _PermissionPanelModulesByIdentity == null || _PermissionPanelModulesByIdentity.SelectedGridItems == null)
                        return false;
                    foreach (var item in _PermissionPanelModulesByIdentity.SelectedGridItems)
                    {
                        // By-group module and player rows carry their target pointer on the
                        // ItemPermissionByGroup row itself.
                        if (item is ItemPermissionByGroup)
                        {
                            pointer = (item as ItemPermissionByGroup).Pointer;
                        }
                        if (pointer == null)
                            continue;
                        if (!Connection.CanSetPermissions(pointer))
                        {
                            return false;
                        }

                    }
                    return true;
                }
            }
            if (_MoxieTabControl.SelectedDockWindow.Equals(PlayersDockWindow))
            {
                if (GetViewForPermissionTab(PermissionTabEnum.Players) == PermissionView.ByContent)
                {
                    pointer = null;

                    if (_PermissionPanelPlayers == null || _PermissionPanelPlayers.SelectedPlayers == null)
                        return false;


                    if (changeType == PermissionChangeType.Delete || changeType == PermissionChangeType.Update)
                    {
                        if (_PermissionPanelPlayers.SelectedPlayers.Count != 1)
                            return false;
                    }

                    foreach (var item in _PermissionPanelPlayers.SelectedPlayers)
                    {
                        // Each selected player is treated as a MoxieApplication. Permissions are
                        // checked on its Folder's pointer, which must be present and valid.
                        var bf = (item as MoxieApplication).Folder;
                        if (bf != null && bf.Pointer != null &&
                            bf.Pointer.IsValid)
                        {
                            pointer = bf.Pointer;

                            if (!Connection.CanSetPermissions(pointer))
                            {
                                result = false;
                                return result;
                            }
                        }
                        else
                        {
                            result = false;
                            return result;
                        }
                    }
                    return result;
                }
                else
                {
                    if (changeType == PermissionChangeType.Add || changeType == PermissionChangeType.Delete || _PermissionPanelPlayersByIdentity == null || _PermissionPanelPlayersByIdentity.SelectedGridItems == null)
                        return false;
                    foreach (var item in _PermissionPanelPlayersByIdentity.SelectedGridItems)
                    {
                        if (item is ItemPermissionByGroup)
                        {
                            pointer = (item as ItemPermissionByGroup).Pointer;
                        }
                        if (pointer == null)
                            continue;
                        if (!Connection.CanSetPermissions(pointer))
                        {
                            return false;
                        }

                    }
                    return true;
                }
            }

            if (_MoxieTabControl.SelectedDockWindow.Equals(SyncServicesDockWindow))
            {
                if (GetViewForPermissionTab(PermissionTabEnum.SyncServices) == PermissionView.ByContent)
                {
                    pointer = null;

                    if (_PermissionPanelSyncServices == null || _PermissionPanelSyncServices.SelectedAppFolders == null)
                        return false;


                    if (changeType == PermissionChangeType.Delete || changeType == PermissionChangeType.Update)
                    {
                        if (_PermissionPanelSyncServices.SelectedAppFolders.Count != 1)
                            return false;
                    }

                    foreach (var item in _PermissionPanelSyncServices.SelectedAppFolders)
                    {
                        // Sync and script services follow the players rule: one selection for
                        // Delete and Update, and every application folder pointer valid and
                        // settable.
                        var bf = (item as MoxieApplication).Folder;
                        if (bf != null && bf.Pointer != null &&
                            bf.Pointer.IsValid)
                        {
                            pointer = bf.Pointer;

                            if (!Connection.CanSetPermissions(pointer))
                            {
                                result = false;
                                return result;
                            }
                        }
                        else
                        {
                            result = false;
                            return result;
                        }
                    }
                    return result;
                }
            }

            if (_MoxieTabControl.SelectedDockWindow.Equals(ScriptServicesDockWindow))
            {
                if (GetViewForPermissionTab(PermissionTabEnum.ScriptServices) == PermissionView.ByContent)
                {
                    pointer = null;

                    if (_PermissionPanelScriptServices == null || _PermissionPanelScriptServices.SelectedAppFolders == null)
                        return false;


                    if (changeType == PermissionChangeType.Delete || changeType == PermissionChangeType.Update)
                    {
                        if (_PermissionPanelScriptServices.SelectedAppFolders.Count != 1)
                            return false;
                    }

                    foreach (var item in _PermissionPanelScriptServices.SelectedAppFolders)
                    {
                        var bf = (item as MoxieApplication).Folder;
                        if (bf != null && bf.Pointer != null &&
                            bf.Pointer.IsValid)
                        {
                            pointer = bf.Pointer;

                            if (!Connection.CanSetPermissions(pointer))
                            {
                                result = false;
                                return result;
                            }
                        }
                        else
                        {
                            result = false;
                            return result;
                        }
                    }
                    return result;
                }
            }

			// New-app defaults are handled only in the by-content view. Their selected entries are
			// BackboneDataFolders themselves, not applications wrapping a folder.
			if (_MoxieTabControl.SelectedDockWindow.Equals(NewAppsDefaultDockWindow) &&
				GetViewForPermissionTab(PermissionTabEnum.NewAppsDefault) == PermissionView.ByContent)
			{
				pointer = null;

				if (_PermissionPanelNewAppDefaults == null ||
					_PermissionPanelNewAppDefaults.SelectedAppFolders == null)
					return false;

				if (changeType == PermissionChangeType.Delete || changeType == PermissionChangeType.Update)
				{
					if (_PermissionPanelNewAppDefaults.SelectedAppFolders.Count != 1)
						return false;
				}

				foreach (var item in _PermissionPanelNewAppDefaults.SelectedAppFolders)
				{
					if (item is BackboneDataFolder && (item as BackboneDataFolder).Pointer != null &&
					    (item as BackboneDataFolder).Pointer.IsValid)
					{
						result = true;
						pointer = (item as BackboneDataFolder).Pointer;
						if (!Connection.CanSetPermissions(pointer))
						{
							result = false;
							return result;
						}
					}
					else
					{
						result = false;
						return result;
					}
				}
				return result;
			}
			// Reached when no tab matched, or when an application tab is in its by-group view.
			return false;
        }

        /// <summary>
        /// True only when the active tab's by-content panel has at least one selected grid row.
        /// By-group panels are never consulted, so a by-group view gives false unless its
        /// by-content panel still holds a selection.
        /// </summary>
        public bool CheckItemSelection()
        {
            if (_MoxieTabControl.SelectedDockWindow.Equals(TreeDockWindow))
            {
                if (_PermissionPanelDataItems != null && _PermissionPanelDataItems.SelectedGridItems != null &&
                    _PermissionPanelDataItems.SelectedGridItems.Count > 0)
                    return true;
            }
            if (_MoxieTabControl.SelectedDockWindow.Equals(ModuleDockWindow))
            {
                if (_PermissionPanelModules != null && _PermissionPanelModules.SelectedGridItems != null &&
                    _PermissionPanelModules.SelectedGridItems.Count > 0)
                    return true;
            }
            if (_MoxieTabControl.SelectedDockWindow.Equals(PlayersDockWindow))
            {
                if (_PermissionPanelPlayers != null && _PermissionPanelPlayers.SelectedGridItems != null &&
                    _PermissionPanelPlayers.SelectedGridItems.Count > 0)
                    return true;
            }
            if (_MoxieTabControl.SelectedDockWindow.Equals(SyncServicesDockWindow))
            {
                if (_PermissionPanelSyncServices != null && _PermissionPanelSyncServices.SelectedGridItems != null &&
                    _PermissionPanelSyncServices.SelectedGridItems.Count > 0)
                    return true;
            }

            if (_MoxieTabControl.SelectedDockWindow.Equals(ScriptServicesDockWindow))
            {
                if (_PermissionPanelScriptServices != null && _PermissionPanelScriptServices.SelectedGridItems != null &&
                    _PermissionPanelScriptServices.SelectedGridItems.Count > 0)
                    return true;
            }

			if (_MoxieTabControl.SelectedDockWindow.Equals(NewAppsDefaultDockWindow))
			{
				if (_PermissionPanelNewAppDefaults != null && _PermissionPanelNewAppDefaults.SelectedGridItems != null &&
					_PermissionPanelNewAppDefaults.SelectedGridItems.Count > 0)
					return true;
			}

            return false;
        }

        /// <summary>
        /// Folds several identities' permissions into one container for the edit window. For each
        /// of six flags, a value shared by all holders is kept, and two distinct values give null,
        /// shown as undecided. For example, Read values true, false, true give the distinct set
        /// {true, false}, so Read becomes null; true, true gives true. Any other distinct count,
        /// including an empty list, leaves the new container's default.
        /// </summary>
        public static AccessAtributesContainer ComputeAccessAttributes(List<IdentityAccessHolder> itemList)
        {
            var sumPermission = new AccessAtributesContainer();

            // Only Read, Write, Delete, ChangeMetadata, ViewPermission and ChangePermission are
            // folded. Any other flag keeps whatever a new AccessAtributesContainer starts with.
            var readUnique = itemList.Select(id => id.Permission.Read).Distinct().ToList();
            if (readUnique == null || readUnique.Count == 2)
                sumPermission.Read = null;

            if (readUnique != null && readUnique.Count == 1)
                sumPermission.Read = readUnique[0];

            var writeUnique = itemList.Select(id => id.Permission.Write).Distinct().ToList();
            if (writeUnique == null || writeUnique.Count == 2)
                sumPermission.Write = null;

            if (writeUnique != null && writeUnique.Count == 1)
                sumPermission.Write = writeUnique[0];

            var deleteUnique = itemList.Select(id => id.Permission.Delete).Distinct().ToList();
            if (deleteUnique == null || deleteUnique.Count == 2)
                sumPermission.Delete = null;

            if (deleteUnique != null && deleteUnique.Count == 1)
                sumPermission.Delete = deleteUnique[0];

            var changeMetaDataUnique = itemList.Select(id => id.Permission.ChangeMetadata).Distinct().ToList();
            if (changeMetaDataUnique == null || changeMetaDataUnique.Count == 2)
                sumPermission.ChangeMetadata = null;

            if (changeMetaDataUnique != null && changeMetaDataUnique.Count == 1)
                sumPermission.ChangeMetadata = changeMetaDataUnique[0];

            var viewPermissionUnique = itemList.Select(id => id.Permission.ViewPermission).Distinct().ToList();
            if (viewPermissionUnique == null || viewPermissionUnique.Count == 2)
                sumPermission.ViewPermission = null;

            if (viewPermissionUnique != null && viewPermissionUnique.Count == 1)
                sumPermission.ViewPermission = viewPermissionUnique[0];

            var changePermissionUnique = itemList.Select(id => id.Permission.ChangePermission).Distinct().ToList();
            if (changePermissionUnique == null || changePermissionUnique.Count == 2)
                sumPermission.ChangePermission = null;

            if (changePermissionUnique != null && changePermissionUnique.Count == 1)
                sumPermission.ChangePermission = changePermissionUnique[0];


            return sumPermission;
        }

        /// <summary>
        /// Copies from the active tab's by-content panel when that panel has selected rows.
        /// Otherwise it does nothing, and at most one panel copies because each match returns.
        /// </summary>
        public void CopySelectedItemsToClipboard()
        {
            if (_MoxieTabControl.SelectedDockWindow.Equals(TreeDockWindow))
            {
                if (_PermissionPanelDataItems != null && _PermissionPanelDataItems.SelectedGridItems != null &&
                    _PermissionPanelDataItems.SelectedGridItems.Count > 0)
                {
                    _PermissionPanelDataItems.CopySelectedItemsToCliboard();
                    return;
                }
            }

            if (_MoxieTabControl.SelectedDockWindow.Equals(ModuleDockWindow))
            {
                if (_PermissionPanelModules != null && _PermissionPanelModules.SelectedGridItems != null &&
                    _PermissionPanelModules.SelectedGridItems.Count > 0)
                {
                    _PermissionPanelModules.CopySelectedItemsToCliboard();
                    return;
                }
            }

            if (_MoxieTabControl.SelectedDockWindow.Equals(PlayersDockWindow))
            {
                if (_PermissionPanelPlayers != null && _PermissionPanelPlayers.SelectedGridItems != null &&
                    _PermissionPanelPlayers.SelectedGridItems.Count > 0)
                {
                    _PermissionPanelPlayers.CopySelectedItemsToCliboard();
                    return;
                }
            }

            if (_MoxieTabControl.SelectedDockWindow.Equals(SyncServicesDockWindow))
            {
                if (_PermissionPanelSyncServices != null && _PermissionPanelSyncServices.SelectedGridItems != null &&
                    _PermissionPanelSyncServices.SelectedGridItems.Count > 0)
                {
                    _PermissionPanelSyncServices.CopySelectedItemsToCliboard();
                    return;
                }
            }

            if (_MoxieTabControl.SelectedDockWindow.Equals(ScriptServicesDockWindow))
            {
                if (_PermissionPanelScriptServices != null && _PermissionPanelScriptServices.SelectedGridItems != null &&
                    _PermissionPanelScriptServices.SelectedGridItems.Count > 0)
                {
                    _PermissionPanelScriptServices.CopySelectedItemsToCliboard();
                    return;
                }
            }
			if (_MoxieTabControl.SelectedDockWindow.Equals(NewAppsDefaultDockWindow))
			{
				if (_PermissionPanelNewAppDefaults != null && _PermissionPanelNewAppDefaults.SelectedGridItems != null &&
					_PermissionPanelNewAppDefaults.SelectedGridItems.Count > 0)
				{
					_PermissionPanelNewAppDefaults.CopySelectedItemsToCliboard();
					return;
				}
			}
		}

        /// <summary>
        /// Adds identities to the current target or targets. It first picks a single pointer, or a
        /// list of pointers when several entries are selected, according to the active tab, and
        /// then shows SelectIdentityWindow. On OK, single mode reuses each chosen identity's
        /// existing holder or creates one, then applies the dialog's setting. Multi mode applies
        /// fresh holders to every collected pointer.
        /// </summary>
        public void DoAddPermissions(string parameter)
        {
            BackboneDataPointer pointer = null;
            var dialog = new SelectIdentityWindow();
            dialog.Location = _domain;
            dialog.Owner = Application.Current.MainWindow;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var singlePermissionSetMode = true;
            List<BackboneDataPointer> multiPermissionSetPointers = null;

            // For a tree folder, only the pointer is taken; dialog.ActivePanel is set to DataItems
            // only when the node is a BackboneDataItem.
            if (_MoxieTabControl.SelectedDockWindow.Equals(TreeDockWindow))
            {
                if (SelectedItem is BackboneDataFolder)
                {
                    pointer = (SelectedItem as BackboneDataFolder).Pointer;
                }
                if (SelectedItem is BackboneDataItem)
                {
                    pointer = (SelectedItem as BackboneDataItem).Pointer;
                    dialog.ActivePanel = PermissionTabEnum.DataItems;
                }
            }

            if (_MoxieTabControl.SelectedDockWindow.Equals(ModuleDockWindow))
            {
                dialog.ActivePanel = PermissionTabEnum.Modules;
                // More than one selected module switches to multi mode and collects each module's
                // pointer. Otherwise the pointer comes from SelectedModuleItem, which the module
                // list box writes through a OneWayToSource binding.
                if (_PermissionPanelModules.SelectedModules != null && _PermissionPanelModules.SelectedModules.Count > 1)
                {
                    singlePermissionSetMode = false;
                    multiPermissionSetPointers = new List<BackboneDataPointer>();
                    foreach (var item in _PermissionPanelModules.SelectedModules)
                    {
                        if (item is BackboneDataItem)
                        {
                            multiPermissionSetPointers.Add((item as BackboneDataItem).Pointer);
                        }
                    }
                }
                else
                {
                    pointer = (SelectedModuleItem as BackboneDataItem).Pointer;
                }
            }

            if (_MoxieTabControl.SelectedDockWindow.Equals(PlayersDockWindow))
            {
                dialog.ActivePanel = PermissionTabEnum.Players;
                // The players, sync, script and new-app tabs open the dialog with
                // ApplyToExstingDescendants already set to true.
                dialog.ApplyToExstingDescendants = true;
                // With no player selected, pointer stays null and single mode is kept, so the
                // guard after the dialog applies nothing.
                if (_PermissionPanelPlayers.SelectedPlayers != null && _PermissionPanelPlayers.SelectedPlayers.Count > 0)
                {
                    if (_PermissionPanelPlayers.SelectedPlayers.Count > 1)
                    {
                        singlePermissionSetMode = false;
                        multiPermissionSetPointers = new List<BackboneDataPointer>();
                        foreach (var item in _PermissionPanelPlayers.SelectedPlayers)
                        {
                            if (item is MoxieApplication)
                            {
                                multiPermissionSetPointers.Add((item as MoxieApplication).Folder.Pointer);
                            }
                        }
                    }
                    else
                    {
                        pointer = (_PermissionPanelPlayers.SelectedPlayers[0] as MoxieApplication).Folder.Pointer;
                    }
                }
            }

            if (_MoxieTabControl.SelectedDockWindow.Equals(SyncServicesDockWindow))
            {
                dialog.ActivePanel = PermissionTabEnum.SyncServices;
                dialog.ApplyToExstingDescendants = true;
                if (_PermissionPanelSyncServices.SelectedAppFolders != null && _PermissionPanelSyncServices.SelectedAppFolders.Count >
                    1)
                {
                    singlePermissionSetMode = false;
                    multiPermissionSetPointers = new List<BackboneDataPointer>();
                    foreach (var item in _PermissionPanelSyncServices.SelectedAppFolders)
                    {
                        if (item is MoxieApplication)
                        {
                            multiPermissionSetPointers.Add((item as MoxieApplication).Folder.Pointer);
                        }
                    }
                }
                else
                {
                    // SelectedSyncService returns an application only when exactly one sync folder
                    // is selected, which is the case reaching this branch when one is selected.
                    pointer = SelectedSyncService.Folder.Pointer;
                }
            }

            if (_MoxieTabControl.SelectedDockWindow.Equals(ScriptServicesDockWindow))
            {
                dialog.ActivePanel = PermissionTabEnum.ScriptServices;
                dialog.ApplyToExstingDescendants = true;
                if (_PermissionPanelScriptServices.SelectedAppFolders != null && _PermissionPanelScriptServices.SelectedAppFolders.Count >
                    1)
                {
                    singlePermissionSetMode = false;
                    multiPermissionSetPointers = new List<BackboneDataPointer>();
                    foreach (var item in _PermissionPanelScriptServices.SelectedAppFolders)
                    {
                        if (item is MoxieApplication)
                        {
                            multiPermissionSetPointers.Add((item as MoxieApplication).Folder.Pointer);
                        }
                    }
                }
                else
                {
                    pointer = SelectedScriptService.Folder.Pointer;
                }
            }

			if (_MoxieTabControl.SelectedDockWindow.Equals(NewAppsDefaultDockWindow))
			{
				dialog.ActivePanel = PermissionTabEnum.NewAppsDefault;
				dialog.ApplyToExstingDescendants = true;
				if (_PermissionPanelNewAppDefaults.SelectedAppFolders != null && _PermissionPanelNewAppDefaults.SelectedAppFolders.Count > 1)
				{
					singlePermissionSetMode = false;
					multiPermissionSetPointers = new List<BackboneDataPointer>();
					foreach (var item in _PermissionPanelNewAppDefaults.SelectedAppFolders)
					{
						if (item is BackboneDataFolder)
						{
							multiPermissionSetPointers.Add((item as BackboneDataFolder).Pointer);
						}
					}
				}
				else
				{
					pointer = SelectedNewAppDefault.Pointer;
				}
			}

            dialog.PointerToSelectedItem = pointer;
            dialog.Connection = Connection;
            var result = dialog.ShowDialog();

            if (result == true)
            {
                var selectedIdentityList = new List<IdentityAccessHolder>();
                // Single mode needs a pointer. If the cache returns no permissions for it, the
                // identity list stays empty and UpdatePermissions sends nothing.
                if (singlePermissionSetMode == true && pointer != null)
                {
                    var existingDataItemPermissions = DataItemPermissions.GetPermissions(pointer);
                    if (existingDataItemPermissions != null)
                    {
                        foreach (var item in dialog.SelectedIdentities)
                        {
                            // Matches on name, type, forest and domain with ordinal equality, so
                            // an identity already on the object keeps its current flags. Those
                            // flags feed the merge in UpdatePermissions.
                            var selectedIdentity = existingDataItemPermissions.PermissionList.FirstOrDefault(id =>
                                                         id.CoreIdentity.Name ==
                                                         item.Name &&
                                                         id.CoreIdentity.TypeOfIdentity ==
                                                         item.TypeOfIdentity &&
                                                         id.CoreIdentity.Forest ==
                                                         item.Forest &&
                                                         id.CoreIdentity.Domain ==
                                                         item.Domain);

                            // A new identity starts with the tab's own access flag set to true:
                            // PlayerAccess for players, and AppAccess for the sync, script and
                            // new-app tabs. Other flags keep their constructor defaults.
                            if (selectedIdentity == null)
                            {
                                var newHolder = new IdentityAccessHolder(item);
                                if (dialog.ActivePanel == PermissionTabEnum.Players)
                                {
                                    newHolder.Permission.PlayerAccess = true;
                                }
                                if (dialog.ActivePanel == PermissionTabEnum.SyncServices)
                                {
                                    newHolder.Permission.AppAccess = true;
                                }
                                if (dialog.ActivePanel == PermissionTabEnum.ScriptServices)
                                {
                                    newHolder.Permission.AppAccess = true;
                                }
								if (dialog.ActivePanel == PermissionTabEnum.NewAppsDefault)
								{
									newHolder.Permission.AppAccess = true;
								}
                                selectedIdentityList.Add(newHolder);
                            }
                            else
                            {
                                selectedIdentityList.Add(selectedIdentity);
                            }
                        }
                    }
                    UpdatePermissions(pointer, dialog.NewPermission, dialog.ApplyToExstingDescendants, selectedIdentityList);
                }

                // Multi mode ignores existing entries. Fresh holders are built once from the
                // dialog's identities, and that same list is sent to every collected pointer.
                if (singlePermissionSetMode == false)
                {
                    foreach (var item in dialog.SelectedIdentities)
                    {
                        selectedIdentityList.Add(new IdentityAccessHolder(item));
                    }
                    foreach (var item in multiPermissionSetPointers)
                    {
                        UpdatePermissions(item, dialog.NewPermission, dialog.ApplyToExstingDescendants, selectedIdentityList);
                    }
                }
            }
        }

        /// <summary>
        /// Swaps the active tab's content between its by-content and by-group panels, renames the
        /// tab, and records the view. Only the data-items, modules and players tabs respond. The
        /// by-group panel is created on first use through the static initializers, which also
        /// select the tab and record the view.
        /// </summary>
        public void DoChangeView(PermissionView newView)
        {
            if (_MoxieTabControl.SelectedDockWindow.Equals(TreeDockWindow))
            {
                if (newView == PermissionView.ByGroup)
                {
                    if(_PermissionPanelDataItemsByIdentity == null)
                    {
                        // The static initializer receives this manager, creates the panel, and
                        // stores it in the field that the next line assigns as content.
                        IntializeDataItemsPageByIdentity(this);
                    }
                    TreeDockWindow.Content = _PermissionPanelDataItemsByIdentity;
                    _MoxieTabControl.SetMoxieTabName(TreeDockWindow, Properties.Resources.DataItemsbyGroup, String.Empty);
                    _MoxieTabControl.IdentifyMoxieTab(TreeDockWindow, Properties.Resources.DataItemsbyGroup, Properties.Resources.DataItemsbyGroup);
                }
                else
                {
                    TreeDockWindow.Content = _PermissionPanelDataItems;
                    _MoxieTabControl.SetMoxieTabName(TreeDockWindow, Resources.PermissionTabEnum_DataItems, String.Empty);
                    _MoxieTabControl.IdentifyMoxieTab(TreeDockWindow, Resources.PermissionTabEnum_DataItems, Resources.PermissionTabEnum_DataItems);
                }
                SetViewForPermissionTab(PermissionTabEnum.DataItems, newView);
            }

            if (_MoxieTabControl.SelectedDockWindow.Equals(ModuleDockWindow))
            {

                if (newView == PermissionView.ByGroup)
                {
                    if(_PermissionPanelModulesByIdentity == null)
                    {
                        IntializeModulePageByIdentity(this);
                    }
                    ModuleDockWindow.Content = _PermissionPanelModulesByIdentity;
                    _MoxieTabControl.SetMoxieTabName(ModuleDockWindow, Resources.ModulesbyGroup, String.Empty);
                    _MoxieTabControl.IdentifyMoxieTab(ModuleDockWindow, Resources.ModulesbyGroup, Resources.ModulesbyGroup);
                }
                else
                {
                    ModuleDockWindow.Content = _PermissionPanelModules;
                    _MoxieTabControl.SetMoxieTabName(ModuleDockWindow, Resources.PermissionTabEnum_Modules, String.Empty);
                    _MoxieTabControl.IdentifyMoxieTab(ModuleDockWindow, Resources.PermissionTabEnum_Modules, Resources.PermissionTabEnum_Modules);
                }
                SetViewForPermissionTab(PermissionTabEnum.Modules, newView);
            }

            if (_MoxieTabControl.SelectedDockWindow.Equals(PlayersDockWindow))
            {

                if (newView == PermissionView.ByGroup)
                {
                    if(_PermissionPanelPlayersByIdentity == null)
                    {
                        IntializePlayerPageByIdentity(this);
                    }
                    PlayersDockWindow.Content = _PermissionPanelPlayersByIdentity;
                    _MoxieTabControl.SetMoxieTabName(PlayersDockWindow, Resources.PlayersbyGroup, String.Empty);
                    _MoxieTabControl.IdentifyMoxieTab(PlayersDockWindow, Resources.PlayersbyGroup, Resources.PlayersbyGroup);
                }
                else
                {
                    PlayersDockWindow.Content = _PermissionPanelPlayers;
                    _MoxieTabControl.SetMoxieTabName(PlayersDockWindow, Resources.PermissionTabEnum_Players, String.Empty);
                    _MoxieTabControl.IdentifyMoxieTab(PlayersDockWindow, Resources.PermissionTabEnum_Players, Resources.PermissionTabEnum_Players);
                }
                SetViewForPermissionTab(PermissionTabEnum.Players, newView);
            }
        }

        /// <summary>
        /// Opens the identity picker with no target pointer and the properties button hidden. The
        /// dialog result is not used, so nothing is changed.
        /// </summary>
        public void DoDefaultPlayerPermissionView()
        {
            var dialog = new SelectIdentityWindow();
            dialog.Location = _domain;
            dialog.Owner = Application.Current.MainWindow;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dialog.PointerToSelectedItem = null;
            dialog.Connection = Connection;
            dialog.buttonProperties.Visibility = Visibility.Hidden;
            dialog.ShowDialog();
        }

        /// <summary>
        /// Reapplies the resource-based names of the players, modules and tree tabs and of the
        /// no-selection placeholder. The sync, script and new-app tabs and the other placeholders
        /// are not renamed here.
        /// </summary>
        public void DoLocalizeation()
        {
            if(!(PlayersDockWindow==null))
                IdentifyDockWindow(PlayersDockWindow, GetModuleName(PermissionTabEnum.Players), String.Empty);
            if (!(ModuleDockWindow==null))
                IdentifyDockWindow(ModuleDockWindow, GetModuleName(PermissionTabEnum.Modules), String.Empty);
            if(!(TreeDockWindow==null))
                IdentifyDockWindow(TreeDockWindow, GetModuleName(PermissionTabEnum.DataItems), String.Empty);
            // Reading the property builds the placeholder if it is missing, so the check always
            // passes and the name is always refreshed.
            if(!(PlaceHolderNoItemSelected==null))
                PlaceHolderNoItemSelected.Name = Resources.MessageNotAvailableNoSelection;
        }

        /// <summary>
        /// Opens the edit window for the active tab. Data items, modules and players pick the
        /// by-group or by-content editor from the recorded view. The sync, script and new-app tabs
        /// are edited only in their by-content view and do nothing otherwise.
        /// </summary>
        public void DoProperties(string parameter)
        {
            if (_MoxieTabControl.SelectedDockWindow.Equals(TreeDockWindow))
            {
                if (GetViewForPermissionTab(PermissionTabEnum.DataItems) == PermissionView.ByGroup)
                {
                    DoPropertiesInternalByGroup(PermissionTabEnum.DataItems);
                }
                else
                {
                    DoPropertiesInternalNew(PermissionTabEnum.DataItems);
                }
            }

            if (_MoxieTabControl.SelectedDockWindow.Equals(ModuleDockWindow))
            {
                if (GetViewForPermissionTab(PermissionTabEnum.Modules) == PermissionView.ByGroup)
                {
                    DoPropertiesInternalByGroup(PermissionTabEnum.Modules);
                }
                else
                {
                    DoPropertiesInternalNew(PermissionTabEnum.Modules);
                }
            }

            if (_MoxieTabControl.SelectedDockWindow.Equals(PlayersDockWindow))
            {
                if (GetViewForPermissionTab(PermissionTabEnum.Players) == PermissionView.ByGroup)
                {
                    DoPropertiesInternalByGroup(PermissionTabEnum.Players);
                }
                else
                {
                    DoPropertiesInternalNew(PermissionTabEnum.Players);
                }
            }

            if (_MoxieTabControl.SelectedDockWindow.Equals(SyncServicesDockWindow))
            {
                if (GetViewForPermissionTab(PermissionTabEnum.SyncServices) == PermissionView.ByGroup)
                {
                    return;
                }
                DoPropertiesInternalNew(PermissionTabEnum.SyncServices);
            }

            if (_MoxieTabControl.SelectedDockWindow.Equals(ScriptServicesDockWindow))
            {
                if (GetViewForPermissionTab(PermissionTabEnum.ScriptServices) == PermissionView.ByGroup)
                {
                    return;
                }
                DoPropertiesInternalNew(PermissionTabEnum.ScriptServices);
            }

			if (_MoxieTabControl.SelectedDockWindow.Equals(NewAppsDefaultDockWindow))
			{
				if (GetViewForPermissionTab(PermissionTabEnum.NewAppsDefault) == PermissionView.ByGroup)
				{
					return;
				}
				DoPropertiesInternalNew(PermissionTabEnum.NewAppsDefault);
			}
		}

        /// <summary>
        /// Asks for confirmation first; answering No leaves everything unchanged. Otherwise the
        /// selected identity rows of the active tab are cleared through
        /// DoRemovePermissionsInternal.
        /// </summary>
        public void DoRemovePermissions(string parameter)
        {
            if (MessageBoxResult.No == MessageBox.Show(Application.Current.MainWindow,
                                                       Resources.ConfirmationForRemovingAllPermissions,
                                                       Resources.ModuleName,
                                                       MessageBoxButton.YesNo, MessageBoxImage.Question))
                return;

            if (_MoxieTabControl.SelectedDockWindow.Equals(TreeDockWindow))
            {
                DoRemovePermissionsInternal(PermissionTabEnum.DataItems);
            }
            if (_MoxieTabControl.SelectedDockWindow.Equals(ModuleDockWindow))
            {
                DoRemovePermissionsInternal(PermissionTabEnum.Modules);
            }
            if (_MoxieTabControl.SelectedDockWindow.Equals(PlayersDockWindow))
            {
                DoRemovePermissionsInternal(PermissionTabEnum.Players);
            }

            if (_MoxieTabControl.SelectedDockWindow.Equals(SyncServicesDockWindow))
            {
                DoRemovePermissionsInternal(PermissionTabEnum.SyncServices);
            }

            if (_MoxieTabControl.SelectedDockWindow.Equals(ScriptServicesDockWindow))
            {
                DoRemovePermissionsInternal(PermissionTabEnum.ScriptServices);
            }
            if (_MoxieTabControl.SelectedDockWindow.Equals(NewAppsDefaultDockWindow))
            {
                DoRemovePermissionsInternal(PermissionTabEnum.NewAppsDefault);
            }

        }

        /// <summary>
        /// Tells whether the active tab currently shows the given view. Only the data-items,
        /// modules, players and script-services tabs are compared; any other active tab gives
        /// false.
        /// </summary>
        public bool GetViewForPermissionTab(PermissionView view)
        {
            var activeDockWindow = _MoxieTabControl.SelectedDockWindow;
            if (activeDockWindow.Equals(TreeDockWindow))
            {
                return view == GetViewForPermissionTab(PermissionTabEnum.DataItems);
            }

            if (activeDockWindow.Equals(ModuleDockWindow))
            {
                return view == GetViewForPermissionTab(PermissionTabEnum.Modules);
            }

            if (activeDockWindow.Equals(PlayersDockWindow))
            {
                return view == GetViewForPermissionTab(PermissionTabEnum.Players);
            }

            if (activeDockWindow.Equals(ScriptServicesDockWindow))
            {
                return view == GetViewForPermissionTab(PermissionTabEnum.ScriptServices);
            }

            return false;
        }

        /// <summary>
        /// Renames a tab in the tab control; a null window is ignored.
        /// </summary>
        public void IdentifyDockWindow(DockWindow dockWindow, string title, string description)
        {
            if (dockWindow != null)
            {
                _MoxieTabControl.SetMoxieTabName(dockWindow, title, description);
            }
        }

        /// <summary>
        /// Shows a modal PropertyWindow. Its header lists the users' names, and the given rows are
        /// grouped by PermissionGroupDescription. It returns ShowDialog's result, true on OK. The
        /// window edits the rows in place, so callers must Commit them before reading the result.
        /// </summary>
        public static bool? ShowEditPermissionPropertyWindow(IEnumerable<IdentityAccessHolder> users,
                                                             ObservableList<PropertyItem> propertyList)
        {
            var mergedList = new ListCollectionView(propertyList);
            mergedList.GroupDescriptions.Add(new PermissionGroupDescription());
            var window = new PropertyWindow(users.Select(i => i.Name), false)
            {

                Resources =
                {
                    MergedDictionaries =
                    {
                        PermissionPropertyItem.Resources,
                    }
                },

                HeaderTemplate = ResourceManager.Resources["DefaultHeaderTemplate"]
                                 as DataTemplate,
                Properties = mergedList,
                CopyPasteVisible = false,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Title = Resources.AssignPermissions,
            }
            .ShowDialog();

            return window;
        }
        #endregion

        #region Properties

        public BackboneConnection Connection { get; private set; }

        /// <summary>
        /// True when any selected row of the active tab's by-content panel is the DSAdmins
        /// identity, compared with Identity.Equals. Any row that is not an IdentityAccessHolder is
        /// ignored.
        /// </summary>
        public bool IsDataServerAdminGroupSelected
        {
            get
            {
                IList list = null;

                if (_MoxieTabControl.SelectedDockWindow.Equals(TreeDockWindow))
                {
                    if (GetViewForPermissionTab(PermissionTabEnum.DataItems) == PermissionView.ByContent)
                    {
                        if (_PermissionPanelDataItems == null || _PermissionPanelDataItems.SelectedGridItems == null ||
                            _PermissionPanelDataItems.SelectedGridItems.Count == 0)
                        {
                            return false;
                        }
                        list = _PermissionPanelDataItems.SelectedGridItems;
                    }
                    else
                    {
                        // The by-group views of data items and modules leave list null after their
                        // checks, so for them the result is always false.
                        if (_PermissionPanelDataItemsByIdentity == null || _PermissionPanelDataItemsByIdentity.SelectedIdentity == null)
                        {
                            return false;
                        }
                        var i = _PermissionPanelDataItemsByIdentity.SelectedIdentity;
                    }
                }

                if (_MoxieTabControl.SelectedDockWindow.Equals(ModuleDockWindow))
                {
                    if (_PermissionPanelModules != null)
                    {
                        if (GetViewForPermissionTab(PermissionTabEnum.Modules) == PermissionView.ByContent)
                        {
                            if (_PermissionPanelModules == null || _PermissionPanelModules.SelectedGridItems == null ||
                                _PermissionPanelModules.SelectedGridItems.Count == 0)
                            {
                                return false;
                            }
                            list = _PermissionPanelModules.SelectedGridItems;
                        }
                        else
                        {
                            if (_PermissionPanelModulesByIdentity == null ||
                                _PermissionPanelModulesByIdentity.SelectedIdentity == null)
                            {
                                return false;
                            }
                            var i = _PermissionPanelModulesByIdentity.SelectedIdentity;
                        }
                    }

                }

                if (_MoxieTabControl.SelectedDockWindow.Equals(PlayersDockWindow))
                {
                    if (_PermissionPanelPlayers != null)
                    {
                        if (_PermissionPanelPlayers.SelectedGridItems == null ||
                            _PermissionPanelPlayers.SelectedGridItems.Count == 0)
                        {
                            return false;
                        }
                        list = _PermissionPanelPlayers.SelectedGridItems;
                    }
                }

                if (_MoxieTabControl.SelectedDockWindow == SyncServicesDockWindow)
                {
                    if (_PermissionPanelSyncServices != null)
                    {
                        if (_PermissionPanelSyncServices.SelectedGridItems == null ||
                            _PermissionPanelSyncServices.SelectedGridItems.Count == 0)
                        {
                            return false;
                        }
                        list = _PermissionPanelSyncServices.SelectedGridItems;
                    }
                }

                if (_MoxieTabControl.SelectedDockWindow == ScriptServicesDockWindow)
                {
                    if (_PermissionPanelScriptServices != null)
                    {
                        if (_PermissionPanelScriptServices.SelectedGridItems == null ||
                            _PermissionPanelScriptServices.SelectedGridItems.Count == 0)
                        {
                            return false;
                        }
                        list = _PermissionPanelScriptServices.SelectedGridItems;
                    }
				}

				if (_MoxieTabControl.SelectedDockWindow == NewAppsDefaultDockWindow)
				{
					if (_PermissionPanelNewAppDefaults != null)
					{
						if (_PermissionPanelNewAppDefaults.SelectedGridItems == null ||
						    _PermissionPanelNewAppDefaults.SelectedGridItems.Count == 0)
						{
							return false;
						}
						list = _PermissionPanelNewAppDefaults.SelectedGridItems;
					}
				}
				if (list == null)
                {
                    return false;
                }

                var isDSAdminGroup = false;

                foreach (var item in list)
                {
                    if (item is IdentityAccessHolder)
                    {
                        var identity = item as IdentityAccessHolder;
                        if (identity.CoreIdentity.Equals(DSAdmins))
                        {
                            isDSAdminGroup = true;
                            break;
                        }
                    }
                }

                return isDSAdminGroup;
            }
        }

        /// <summary>
        /// Forwards to the panel the active tab is showing. Data items, modules and players answer
        /// in both views, the application tabs only in their by-content view, and anything else
        /// gives false.
        /// </summary>
        public bool IsGridSelectionActive
        {
            get
            {
                if (_MoxieTabControl.SelectedDockWindow.Equals(TreeDockWindow))
                {
                    if (GetViewForPermissionTab(PermissionTabEnum.DataItems) == PermissionView.ByContent)
                    {
                        if (_PermissionPanelDataItems != null)
                            return _PermissionPanelDataItems.IsGridSelectionActive;
                    }
                    else
                    {
                        if (GetViewForPermissionTab(PermissionTabEnum.DataItems) == PermissionView.ByGroup)
                        {
                            if (_PermissionPanelDataItemsByIdentity != null)
                                return _PermissionPanelDataItemsByIdentity.IsGridSelectionActive;
                        }
                    }
                }
                if (_MoxieTabControl.SelectedDockWindow.Equals(ModuleDockWindow))
                {
                    if (GetViewForPermissionTab(PermissionTabEnum.Modules) == PermissionView.ByContent)
                    {
                        if (_PermissionPanelModules != null)
                            return _PermissionPanelModules.IsGridSelectionActive;
                    }

                    else
                    {
                        if (GetViewForPermissionTab(PermissionTabEnum.Modules) == PermissionView.ByGroup)
                        {
                            if (_PermissionPanelModulesByIdentity != null)
                                return _PermissionPanelModulesByIdentity.IsGridSelectionActive;
                        }
                    }
                }
                if (_MoxieTabControl.SelectedDockWindow.Equals(PlayersDockWindow))
                {
                    if (GetViewForPermissionTab(PermissionTabEnum.Players) == PermissionView.ByContent)
                    {
                        if (_PermissionPanelPlayers != null)
                            return _PermissionPanelPlayers.IsGridSelectionActive;
                    }

                    else
                    {
                        if (GetViewForPermissionTab(PermissionTabEnum.Players) == PermissionView.ByGroup)
                        {
                            if (_PermissionPanelPlayersByIdentity != null)
                                return _PermissionPanelPlayersByIdentity.IsGridSelectionActive;
                        }
                    }
                }
                if (_MoxieTabControl.SelectedDockWindow.Equals(SyncServicesDockWindow))
                {
                    if (GetViewForPermissionTab(PermissionTabEnum.SyncServices) == PermissionView.ByContent)
                    {
                        if (_PermissionPanelSyncServices != null)
                            return _PermissionPanelSyncServices.IsGridSelectionActive;
                    }
                }
                if (_MoxieTabControl.SelectedDockWindow.Equals(ScriptServicesDockWindow))
                {
                    if (GetViewForPermissionTab(PermissionTabEnum.ScriptServices) == PermissionView.ByContent)
                    {
                        if (_PermissionPanelScriptServices != null)
                            return _PermissionPanelScriptServices.IsGridSelectionActive;
                    }
                }

	            if (_MoxieTabControl.SelectedDockWindow.Equals(NewAppsDefaultDockWindow))
	            {
		            if (GetViewForPermissionTab(PermissionTabEnum.NewAppsDefault) == PermissionView.ByContent)
		            {
			            if (_PermissionPanelNewAppDefaults != null)
				            return _PermissionPanelNewAppDefaults.IsGridSelectionActive;
		            }
	            }
				return false;
            }
        }

        /// <summary>
        /// Stays false until the data-items panel exists, however the backing field was set.
        /// </summary>
        public bool IsReadyForTransactions
        {
            get
            {
                if (_PermissionPanelDataItems == null)
                {
                    return false;
                }
                return _IsReadyForTransactions;
            }
            private set { _IsReadyForTransactions = value; }
        }

        public LocalBackboneServer LocalServer { get; private set; }
        public DockWindow ModuleDockWindow { get; private set; }

		public DockWindow NewAppsDefaultDockWindow { get; private set; }

        public DockWindow PlayersDockWindow { get; private set; }

        public DockWindow ScriptServicesDockWindow { get; private set; }

        /// <summary>
        /// Bound one way from the data-items tree's selected node, so each tree click runs
        /// OnSelectedItemPropertyChanged. Commands such as DoAddPermissions read it as the
        /// data-items target.
        /// </summary>
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>
        /// Written by the module list box through a OneWayToSource binding. DoAddPermissions,
        /// DoPropertiesInternalNew and DoRemovePermissionsInternal read it as the single module
        /// target.
        /// </summary>
        public BackboneDataItem SelectedModuleItem
        {
            get { return (BackboneDataItem) (GetValue(SelectedModuleItemProperty)); }
            set { SetValue(SelectedModuleItemProperty, value); }
        }

        /// <summary>
        /// The getter does not read the dependency property. It returns the player only when
        /// exactly one is selected in the players panel. With two selected it returns null even
        /// though the property still holds the last list-box item. The setter stores what the
        /// binding pushes.
        /// </summary>
        public MoxieApplication SelectedPlayer
        {
            get
            {
                if (_PermissionPanelPlayers != null && _PermissionPanelPlayers.SelectedPlayers.Count == 1)
                    return _PermissionPanelPlayers.SelectedPlayers[0] as MoxieApplication;

                return null;
            }
            set { SetValue(SelectedPlayerProperty, value); }
        }

        /// <summary>
        /// Same rule as SelectedPlayer, applied to the script-services panel's selected application
        /// folders.
        /// </summary>
        public MoxieApplication SelectedScriptService
        {
            get
            {
                if (_PermissionPanelScriptServices != null && _PermissionPanelScriptServices.SelectedAppFolders.Count == 1)
                    return _PermissionPanelScriptServices.SelectedAppFolders[0] as MoxieApplication;

                return null;
            }
            set { SetValue(SelectedScriptServiceProperty, value); }
        }

        public MoxieApplication SelectedSyncService
        {
            get
            {
                if (_PermissionPanelSyncServices != null && _PermissionPanelSyncServices.SelectedAppFolders.Count == 1)
                    return _PermissionPanelSyncServices.SelectedAppFolders[0] as MoxieApplication;

                return null;
            }
            set { SetValue(SelectedSyncServiceProperty, value); }
        }

        /// <summary>
        /// Unlike the application getters, this one returns the stored dependency property, which
        /// the new-app list box writes through a OneWayToSource binding.
        /// </summary>
        public BackboneDataFolder SelectedNewAppDefault
        {
            get
	        {
				return (BackboneDataFolder)(GetValue(SelectedNewAppDefaultProperty));
	        }
	        set
	        {
				SetValue(SelectedNewAppDefaultProperty, value);
	        }
        }

		public DockWindow SyncServicesDockWindow { get; private set; }



        public DockWindow TreeDockWindow { get; private set; }
		#endregion Properties

		#region internal Properties

		/// <summary>
		/// Lazily builds a System-type identity with empty forest and domain, named from resources
		/// at first read. The setter can replace it, and assigning null makes the next read build a
		/// new one.
		/// </summary>
		internal static Identity PlaceHolderNoItemSelected
        {
            get
            {
                if (_PlaceHolderNoItemSelected == null)
                {
                    _PlaceHolderNoItemSelected = new Identity();
                    _PlaceHolderNoItemSelected.TypeOfIdentity = GroupTypeEnum.System;
                    _PlaceHolderNoItemSelected.Name = Resources.MessageNotAvailableNoSelection;
                    _PlaceHolderNoItemSelected.Forest = string.Empty;
                    _PlaceHolderNoItemSelected.Domain = string.Empty;
                }
                return _PlaceHolderNoItemSelected;
            }
            set { _PlaceHolderNoItemSelected = value; }
        }

        internal static Identity PlaceHolderNotAuthorized
        {
            get
            {
                if (_PlaceHolderNotAuthorized == null)
                {
                    _PlaceHolderNotAuthorized = new Identity();
                    _PlaceHolderNotAuthorized.TypeOfIdentity = GroupTypeEnum.System;
                    _PlaceHolderNotAuthorized.Name = Resources.MessageNotAuthorized;
                    _PlaceHolderNotAuthorized.Forest = string.Empty;
                    _PlaceHolderNotAuthorized.Domain = string.Empty;
                }
                return _PlaceHolderNotAuthorized;
            }
            set { _PlaceHolderNotAuthorized = value; }
        }

        internal static Identity PlaceHolderNotAvailable
        {
            get
            {
                if (_PlaceHolderNotAvailable == null)
                {
                    _PlaceHolderNotAvailable = new Identity();
                    _PlaceHolderNotAvailable.TypeOfIdentity = GroupTypeEnum.System;
                    _PlaceHolderNotAvailable.Name = Resources.MessageNotAvailable;
                    _PlaceHolderNotAvailable.Forest = string.Empty;
                    _PlaceHolderNotAvailable.Domain = string.Empty;
                }
                return _PlaceHolderNotAvailable;
            }
            set { _PlaceHolderNotAvailable = value; }
        }

        /// <summary>
        /// Assigned from the data-items panel in InitializeDataItemsPage. Identity replies enable
        /// it.
        /// </summary>
        internal BackboneTreeControl BackboneTreeC
        {
            get { return _BackboneTreeC; }
            private set { _BackboneTreeC = value; }
        }

        internal Identity DSAdmins { get; set; }

        /// <summary>
        /// Last tree node that was a BackboneDataItem, kept by OnSelectedItemPropertyChanged.
        /// </summary>
        internal BackboneDataItem SelectedDataItem
        {
            get { return _SelectedDataItem; }
            set { _SelectedDataItem = value; }
        }

        internal BackboneDataFolder SelectedFolder
        {
            get { return _SelectedFolder; }
            set { _SelectedFolder = value; }
        }

        #endregion internal Properties

        #region Non public members

        /// <summary>
        /// Static helper that gives the data-items tab its by-group panel. It renames and selects
        /// the tab, records the ByGroup view, and shows a new panel sharing the manager's
        /// connection. The panel is created enabled only when permissions are enabled.
        /// </summary>
        private static void IntializeDataItemsPageByIdentity(PermissionManager permManager)
        {
            var dockWindowTree = permManager.TreeDockWindow;

            permManager._MoxieTabControl.SetMoxieTabName(dockWindowTree, Resources.DataItemsbyGroup, String.Empty);
            permManager._MoxieTabControl.IdentifyMoxieTab(dockWindowTree, Resources.DataItemsbyGroup, Resources.DataItemsbyGroup);
            permManager._MoxieTabControl.SelectMoxieTab(dockWindowTree);
            var panelPermissionDataItemByIdentity = new PermissionPanelDataItemByIdentity();
            permManager.SetViewForPermissionTab(PermissionTabEnum.DataItems, PermissionView.ByGroup);
            panelPermissionDataItemByIdentity.IsEnabled = permManager._IsPermissionOptionEnabled;
            dockWindowTree.Content = panelPermissionDataItemByIdentity;
            panelPermissionDataItemByIdentity.Connection = permManager.Connection;
            permManager._PermissionPanelDataItemsByIdentity = panelPermissionDataItemByIdentity;
        }

        /// <summary>
        /// Queued by the constructor. It adds the tree tab, builds the by-content panel on the
        /// connection, and sets the tree to filter with item view off. It then copies the panel's
        /// readiness. Finally it binds SelectedItem one way to the tree's TreeView.SelectedItem so
        /// tree selections reach OnSelectedItemPropertyChanged.
        /// </summary>
        private void InitializeDataItemsPage()
        {
            _MoxieTabControl.AddMoxieTab(TreeDockWindow, true, true);
            var moduleName = GetModuleName(PermissionTabEnum.DataItems);

            _MoxieTabControl.SetMoxieTabName(TreeDockWindow, moduleName, String.Empty);
            _MoxieTabControl.IdentifyMoxieTab(TreeDockWindow, moduleName, moduleName);
            _PermissionPanelDataItems = new PermissionPanelDataItems(Connection);
            _PermissionPanelDataItems.IsEnabled = _IsPermissionOptionEnabled;
            TreeDockWindow.Content = _PermissionPanelDataItems;

            _PermissionPanelDataItems.FocusVisualStyle = null;
            _PermissionPanelDataItems._BackboneTree.Connection = Connection;
            _PermissionPanelDataItems._BackboneTree.IsItemViewEnabled = false;
            _PermissionPanelDataItems._BackboneTree.IsFilterEnabled = true;
            // Readiness is copied once here. Afterwards only identity replies change it.
            IsReadyForTransactions = _PermissionPanelDataItems.IsReadyForTransactions;

            var b = new Binding();
            b.Mode = BindingMode.OneWay;
            b.Source = _PermissionPanelDataItems._BackboneTree.InternalTree;
            b.Path = new PropertyPath(TreeView.SelectedItemProperty);
            BindingOperations.SetBinding(this, SelectedItemProperty, b);

            _BackboneTreeC = _PermissionPanelDataItems._BackboneTree;
        }

        /// <summary>
        /// Queued last by the constructor. It adds the script-services tab, a model that receives
        /// the dispatcher and the connection, and a panel using that model as its DataContext.
        /// </summary>
        private void InitializeScriptServicesPage()
        {
            ScriptServicesDockWindow = new DockWindow();
            _MoxieTabControl.AddMoxieTab(ScriptServicesDockWindow, true, true);
            var moduleName = GetModuleName(PermissionTabEnum.ScriptServices);

            _MoxieTabControl.SetMoxieTabName(ScriptServicesDockWindow, moduleName, String.Empty);
            _MoxieTabControl.IdentifyMoxieTab(ScriptServicesDockWindow, moduleName, moduleName);

            _ScriptServicesPermissionModel = new ScriptServicesPermissionsDataModel(Dispatcher);
            _ScriptServicesPermissionModel.Connection = Connection;
            _PermissionPanelScriptServices = new PermissionPanelScriptServices();
            _PermissionPanelScriptServices.IsEnabled = _IsPermissionOptionEnabled;
            ScriptServicesDockWindow.Content = _PermissionPanelScriptServices;

            _PermissionPanelScriptServices.FocusVisualStyle = null;
            _PermissionPanelScriptServices.DataContext = _ScriptServicesPermissionModel;

            // Because this page runs last in the queue, this call leaves the new-app-defaults tab
            // selected once startup finishes.
            _MoxieTabControl.SelectMoxieTab(NewAppsDefaultDockWindow);

            var b = new Binding();
            // OneWayToSource pushes the list box's selection into SelectedScriptServiceProperty,
            // which fires its change callback. The SelectedScriptService getter reads the panel's
            // selected folders instead.
            b.Mode = BindingMode.OneWayToSource;
            b.Source = this;
            b.Path = new PropertyPath(SelectedScriptServiceProperty);
            BindingOperations.SetBinding(_PermissionPanelScriptServices._ListBoxScriptServices,
                                         ListBox.SelectedItemProperty, b);
		}

        /// <summary>
        /// Queued by the constructor. It builds the sync-services tab, a dispatcher-bound model
        /// with the connection, and a panel using it. The list box's selection is pushed into
        /// SelectedSyncServiceProperty.
        /// </summary>
        private void InitializeSyncServicesPage()
        {
            SyncServicesDockWindow = new DockWindow();
            _MoxieTabControl.AddMoxieTab(SyncServicesDockWindow, true, true);
            var moduleName = GetModuleName(PermissionTabEnum.SyncServices);

            _MoxieTabControl.SetMoxieTabName(SyncServicesDockWindow, moduleName, String.Empty);
            _MoxieTabControl.IdentifyMoxieTab(SyncServicesDockWindow, moduleName, moduleName);

            _SyncServicesPermisssionModel = new SyncManagerServicePermissionsDataModel(Dispatcher);
            _SyncServicesPermisssionModel.Connection = Connection;
            _PermissionPanelSyncServices = new PermissionPanelSyncServices();
            _PermissionPanelSyncServices.IsEnabled = _IsPermissionOptionEnabled;
            SyncServicesDockWindow.Content = _PermissionPanelSyncServices;

            _PermissionPanelSyncServices.FocusVisualStyle = null;
            _PermissionPanelSyncServices.DataContext = _SyncServicesPermisssionModel;

            var b = new Binding();
            b.Mode = BindingMode.OneWayToSource;
            b.Source = this;
            b.Path = new PropertyPath(SelectedSyncServiceProperty);
            BindingOperations.SetBinding(_PermissionPanelSyncServices._ListBoxSyncServices,
                                         ListBox.SelectedItemProperty, b);
        }

        /// <summary>
        /// Static helper for the modules by-group view. It renames and selects the tab, creates the
        /// shared modules model once with the connection, and shows a new panel over that model
        /// while recording ByGroup.
        /// </summary>
        private static void IntializeModulePageByIdentity(PermissionManager permManager)
        {
            var dockWindowModules = permManager.ModuleDockWindow;

            permManager._MoxieTabControl.SetMoxieTabName(dockWindowModules, Resources.ModulesbyGroup, String.Empty);
            permManager._MoxieTabControl.IdentifyMoxieTab(dockWindowModules, Resources.ModulesbyGroup, Resources.ModulesbyGroup);
            permManager._MoxieTabControl.SelectMoxieTab(dockWindowModules);
            if (permManager._ModulesPermissionsModel == null)
            {
                permManager._ModulesPermissionsModel = new ModulesPermissionsDataModel();
                permManager._ModulesPermissionsModel.Connection = permManager.Connection;
            }
            var panelModulePermissionByIdentity = new PermissionPanelModulesByIdentity(permManager._ModulesPermissionsModel);
            permManager.SetViewForPermissionTab(PermissionTabEnum.Modules, PermissionView.ByGroup);
            panelModulePermissionByIdentity.IsEnabled = permManager._IsPermissionOptionEnabled;
            dockWindowModules.Content = panelModulePermissionByIdentity;
            permManager._PermissionPanelModulesByIdentity = panelModulePermissionByIdentity;
        }

        /// <summary>
        /// Queued by the constructor. It builds the modules tab and its panel on the connection,
        /// and binds the module list box's selection into SelectedModuleItemProperty, which the
        /// module commands read.
        /// </summary>
        private void IntializeModulePage()
        {
            ModuleDockWindow = new DockWindow();
            _MoxieTabControl.AddMoxieTab(ModuleDockWindow, true, true);
            var moduleName = GetModuleName(PermissionTabEnum.Modules);

            _MoxieTabControl.SetMoxieTabName(ModuleDockWindow, moduleName, String.Empty);
            _MoxieTabControl.IdentifyMoxieTab(ModuleDockWindow, moduleName, moduleName);
            _PermissionPanelModules = new PermissionPanelModules();
            _PermissionPanelModules.IsEnabled = _IsPermissionOptionEnabled;
            ModuleDockWindow.Content = _PermissionPanelModules;

            _PermissionPanelModules.FocusVisualStyle = null;
            _PermissionPanelModules.Connection = Connection;
            var b = new Binding();
            b.Mode = BindingMode.OneWayToSource;
            b.Source = this;
            b.Path = new PropertyPath(SelectedModuleItemProperty);
            BindingOperations.SetBinding(_PermissionPanelModules._ListBoxModules, ListBox.SelectedItemProperty, b);
        }

		/// <summary>
		/// Unlike the other pages it does not call AddMoxieTab. It names, identifies and selects
		/// the dock window passed to the constructor, then fills it with a panel over a
		/// new-app-defaults model. The list box's selection is pushed into
		/// SelectedNewAppDefaultProperty.
		/// </summary>
		private void InitializeNewAppsDefaultPage()
		{
			var moduleName = GetModuleName(PermissionTabEnum.NewAppsDefault);

			_MoxieTabControl.SetMoxieTabName(NewAppsDefaultDockWindow, moduleName, String.Empty);
			_MoxieTabControl.IdentifyMoxieTab(NewAppsDefaultDockWindow, moduleName, moduleName);
			_MoxieTabControl.SelectMoxieTab(NewAppsDefaultDockWindow);

			_NewAppsDefaultPermissionsDataModel = new NewAppsDefaultPermissionsDataModel();
			_NewAppsDefaultPermissionsDataModel.Connection = Connection;
			_PermissionPanelNewAppDefaults = new PermissionPanelNewAppDefaults();
			_PermissionPanelNewAppDefaults.IsEnabled = _IsPermissionOptionEnabled;
			NewAppsDefaultDockWindow.Content = _PermissionPanelNewAppDefaults;

			_PermissionPanelNewAppDefaults.DataContext = _NewAppsDefaultPermissionsDataModel;

			var b = new Binding();
			b.Mode = BindingMode.OneWayToSource;
			b.Source = this;
			b.Path = new PropertyPath(SelectedNewAppDefaultProperty);
			BindingOperations.SetBinding(_PermissionPanelNewAppDefaults._ListBoxNewAppsDefaultPermsHolder, ListBox.SelectedItemProperty, b);
		}
		/// <summary>
		/// Static helper for the players by-group view. It reuses or creates the players model and
		/// shows a new panel over it. The ByGroup view is recorded only after the content is set.
		/// </summary>
		private static void IntializePlayerPageByIdentity(PermissionManager permManager)
        {
            var dockWindowPlayers = permManager.PlayersDockWindow;

            permManager._MoxieTabControl.SetMoxieTabName(dockWindowPlayers, Resources.PlayersbyGroup, String.Empty);
            permManager._MoxieTabControl.IdentifyMoxieTab(dockWindowPlayers, Resources.PlayersbyGroup, Resources.PlayersbyGroup);
            permManager._MoxieTabControl.SelectMoxieTab(dockWindowPlayers);

            if (permManager._PlayersPermissionModel == null)
            {
                permManager._PlayersPermissionModel = new PlayersPermissionsDataModel();
                permManager._PlayersPermissionModel.Connection = permManager.Connection;
            }
            var panelPlayerPermissionByIdentity = new PermissionPanelPlayersByIdentity(permManager._PlayersPermissionModel);
            panelPlayerPermissionByIdentity.IsEnabled = permManager._IsPermissionOptionEnabled;
            dockWindowPlayers.Content = panelPlayerPermissionByIdentity;
            permManager._PermissionPanelPlayersByIdentity = panelPlayerPermissionByIdentity;
            permManager.SetViewForPermissionTab(PermissionTabEnum.Players, PermissionView.ByGroup);
        }

        /// <summary>
        /// Queued by the constructor. It builds the players tab and panel on the connection,
        /// reselects the new-app-defaults tab, and binds the players list box's selection into
        /// SelectedPlayerProperty.
        /// </summary>
        private void IntializePlayersPage()
        {
            PlayersDockWindow = new DockWindow();
            _MoxieTabControl.AddMoxieTab(PlayersDockWindow, true, true);
            var moduleName = GetModuleName(PermissionTabEnum.Players);

            _MoxieTabControl.SetMoxieTabName(PlayersDockWindow, moduleName, String.Empty);
            _MoxieTabControl.IdentifyMoxieTab(PlayersDockWindow, moduleName, moduleName);

            _PermissionPanelPlayers = new PermissionPanelPlayers();
            _PermissionPanelPlayers.IsEnabled = _IsPermissionOptionEnabled;
            PlayersDockWindow.Content = _PermissionPanelPlayers;

            _PermissionPanelPlayers.FocusVisualStyle = null;
            _PermissionPanelPlayers.Connection = Connection;

            _MoxieTabControl.SelectMoxieTab(NewAppsDefaultDockWindow);

            var b = new Binding();
            b.Mode = BindingMode.OneWayToSource;
            b.Source = this;
            b.Path = new PropertyPath(SelectedPlayerProperty);
            BindingOperations.SetBinding(_PermissionPanelPlayers._ListBoxPlayers, ListBox.SelectedItemProperty, b);
        }

        /// <summary>
        /// Stores a folder into SelectedFolder and an item into SelectedDataItem, leaving the other
        /// field as it was. It then asks WPF commands to re-evaluate whether they can run.
        /// </summary>
        private static void OnSelectedItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var permManager = d as PermissionManager;

            if (d != null)
            {
                if (e.NewValue is BackboneDataFolder)
                {
                    permManager.SelectedFolder = (e.NewValue as BackboneDataFolder);
                }
                if (e.NewValue is BackboneDataItem)
                {
                    permManager.SelectedDataItem = (e.NewValue as BackboneDataItem);
                }
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Only requeries command state; the new module is read later through SelectedModuleItem.
        /// </summary>
        private static void OnSelectedModuleItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var permManager = d as PermissionManager;

            if (permManager != null)
            {
                var newValue = e.NewValue as BackboneDataItem;

                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Writing the same value back to SelectedPlayerProperty raises no second change, because
        /// WPF fires callbacks only when a value differs. Command state is then requeried.
        /// </summary>
        private static void OnSelectedPlayerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var permManager = d as PermissionManager;
            if (d != null)
            {
                if (e.NewValue is MoxieApplication)
                {
                    permManager.SelectedPlayer = (e.NewValue as MoxieApplication);
                }
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Called when the script-service list box pushes its selection. It requeries command state
        /// so command availability follows the new selection.
        /// </summary>
        private static void OnSelectedScriptServicePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var permManager = d as PermissionManager;
            if (d != null)
            {
                if (e.NewValue is MoxieApplication)
                {
                    permManager.SelectedPlayer = (e.NewValue as MoxieApplication);
                }
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private static void OnSelectedSyncServicePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var permManager = d as PermissionManager;
            if (d != null)
            {
                if (e.NewValue is MoxieApplication)
                {
                    permManager.SelectedPlayer = (e.NewValue as MoxieApplication);
                }
                CommandManager.InvalidateRequerySuggested();
            }
        }

		/// <summary>
		/// Only requeries command state; the folder itself is read later through
		/// SelectedNewAppDefault.
		/// </summary>
		private static void OnSelectedNewAppDefaultPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d != null)
			{
				var x = e.NewValue as BackboneDataFolder;

				CommandManager.InvalidateRequerySuggested();
			}
		}
		/// <summary>
		/// Handles identity replies by their Guid tag; a reply without a Guid tag is ignored. An
		/// all-identities reply copies domain and forest of the Data Server Admins entry onto
		/// DSAdmins and stores every identity. A membership reply stores the user's groups. Both
		/// then enable the tree, mark the manager ready, and requery commands.
		/// </summary>
		private void Connection_IdentityRequestCompleted(object sender, RequestIdentitiesEventArgs e)
        {
            Guid? operationUserState = null;

            if (e.UserState is Guid)
            {
                operationUserState = (Guid) e.UserState;
            }
            else
                return;

            if (operationUserState == RequestIdAllIdentities)
            {
                var domainString = e.Identities.Select(i => i.Domain).FirstOrDefault();
                if (string.IsNullOrEmpty(domainString))
                {
                    domainString = string.Empty;
                }

                IIdentity dsAdmins = e.Identities.Where(i => i.Name == "Data Server Admins").FirstOrDefault();
                if (dsAdmins != null)
                {
                    DSAdmins.Domain = dsAdmins.Domain;
                    DSAdmins.Forest = dsAdmins.Forest;
                    UpdateLocalDomainAndForest(dsAdmins);
                }

                // Each returned identity is cast to Identity to fill the shared list of all known
                // identities.
                DataItemPermissions.AllLKnownIdentities = e.Identities.Cast<Identity>().ToList();
                BackboneTreeC.IsEnabled = true;
                IsReadyForTransactions = true;
                CommandManager.InvalidateRequerySuggested();
            }

            if (operationUserState == RequestIdLoggedOnUserGroupMembership)
            {
                DataItemPermissions.LoggedUserGroupMembership = e.Identities.ToList();
                Trace.TraceInformation("RequestIdLoggedOnUserGroupMembership has been found");
                // Every group overwrites the local domain and forest, so the last group listed
                // wins. With two groups from different domains, the second one's domain is what
                // later identity dialogs receive.
                foreach (var item in DataItemPermissions.LoggedUserGroupMembership)
                {
                    Trace.TraceInformation("Connection Identity request completed  LoggedUserGroupMembership {0} {1}", item.Name, item.TypeOfIdentity);
                    UpdateLocalDomainAndForest(item);
                }

                BackboneTreeC.IsEnabled = true;
                IsReadyForTransactions = true;
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Handles the reply to a permissions request. An error is shown with its message, the
        /// newline and a tab passed as format arguments. Otherwise the Guid tag is resolved to a
        /// pointer and converted to the cached DataItemPermissions. An empty reply clears that
        /// cache's list, and a non-empty one is merged by RefreshPermissionsForObject.
        /// </summary>
        private void Connection_RequestPermissionsCompleted(object sender, PermissionEventArgs e)
        {
            if (e.OperationError != null)
            {
                var strResult = string.Empty;
                if (!string.IsNullOrEmpty(e.OperationError.Message))
                {
                    strResult = e.OperationError.Message;
                }


                MessageBox.Show(Application.Current.MainWindow, string.Format(Resources.MessageRequestPermissionErrorResponse,

                                                                               strResult, Environment.NewLine, '\t'),
                                Resources.ModuleName,
                                MessageBoxButton.OK, MessageBoxImage.Stop);
                return;
            }

            Guid? operationUserState = null;

            if (e.UserState is Guid)
            {
                operationUserState = (Guid) e.UserState;
            }
            else
                return;

            var pointer = Connection.ResolvePointer(operationUserState.Value);

            var dataItemPermissions = permConverter.Convert(pointer, typeof (DataItemPermissions),
                                                            null, null) as DataItemPermissions;

            if (dataItemPermissions == null || e.Permissions == null)
            {
                return;
            }

            if (e.Permissions.Count() == 0)
            {
                dataItemPermissions.PermissionList.Clear();
                return;
            }

            RefreshPermissionsForObject((Guid) operationUserState, dataItemPermissions, e.Permissions);
        }

        /// <summary>
        /// Handles the reply to a SetPermissions call, whose tag is the target pointer's Guid
        /// passed by UpdatePermissions and DoRemovePermissionsInternal. It follows the request
        /// handler, except that an empty reply leaves the cached list untouched instead of clearing
        /// it.
        /// </summary>
        private void Connection_SetPermissionsCompleted(object sender, PermissionEventArgs e)
        {
            if (e.OperationError != null)
            {
                var strResult = string.Empty;
                if (!string.IsNullOrEmpty(e.OperationError.Message))
                {
                    strResult = e.OperationError.Message;
                }

                MessageBox.Show(Application.Current.MainWindow,
                    string.Format(Resources.MessageSetPermissionErrorResponse, strResult,
                                   Environment.NewLine, '\t'),
                                Resources.ModuleName,
                                MessageBoxButton.OK, MessageBoxImage.Stop);
                return;
            }

            Guid? operationUserState = null;

            if (e.UserState is Guid)
            {
                operationUserState = (Guid) e.UserState;
            }
            else
                return;

            var pointer = Connection.ResolvePointer(operationUserState.Value);

            var dataItemPermissions = permConverter.Convert(pointer, typeof (DataItemPermissions),
                                                            null, null) as DataItemPermissions;

            if (dataItemPermissions == null || e.Permissions == null)
            {
                return;
            }

            if (e.Permissions.Count() == 0)
            {
                return;
            }

            RefreshPermissionsForObject((Guid) operationUserState, dataItemPermissions, e.Permissions);
        }

        /// <summary>
        /// Opens PermissionSetEditWindow with the selected identity rows for data items, modules or
        /// players. For players, adding to all descendants starts checked and is hidden, and for
        /// modules it is hidden. Nothing opens when no target is selected or no rows list exists.
        /// </summary>
        private void DoPropertiesInternal(PermissionTabEnum activePanel)
        {
            BackboneDataPointer pointer = null;

            var window = new PermissionSetEditWindow();
            window.Owner = Application.Current.MainWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            IList list = null;

            switch (activePanel)
            {
                case PermissionTabEnum.DataItems:
                    if (_PermissionPanelDataItems != null)
                    {
                        if (SelectedItem is BackboneDataFolder)
                        {
                            pointer = (SelectedItem as BackboneDataFolder).Pointer;
                            list = _PermissionPanelDataItems.SelectedGridItems;
                        }
                        if (SelectedItem is BackboneDataItem)
                        {
                            pointer = (SelectedItem as BackboneDataItem).Pointer;
                            list = _PermissionPanelDataItems.SelectedGridItems;
                        }
                    }
                    break;
                case PermissionTabEnum.Modules:
                    if (_PermissionPanelModules != null)
                    {
                        if ((SelectedModuleItem as BackboneDataItem) != null)
                        {
                            pointer = (SelectedModuleItem as BackboneDataItem).Pointer;
                            list = _PermissionPanelModules.SelectedGridItems;
                            window.IsAddToAllDescendandsVisible = false;
                        }
                    }
                    break;
                case PermissionTabEnum.Players:
                    if (_PermissionPanelPlayers != null)
                    {
                        if (SelectedPlayer != null)
                        {
                            pointer = SelectedPlayer.Folder.Pointer;
                            list = _PermissionPanelPlayers.SelectedGridItems;
                            window.IsAddToAllDescendandsCkecked = true;
                            window.IsAddToAllDescendandsVisible = false;
                        }
                    }
                    break;
            }

            if (pointer != null)
            {
                var dt = DataItemPermissions.GetPermissions(pointer);

                var pd = new PermissionSetData(pointer, dt);

                if (list != null)
                {
                    foreach (object item in list)
                    {
                        if (item is IdentityAccessHolder)
                        {
                            window.EditItems.Add(item as IdentityAccessHolder);
                        }
                    }
                    window.Connection = Connection;
                    window.PermissionData = pd;
                    window.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Edits one identity across several objects. It collects the selected rows' pointers and,
        /// per pointer, finds the identity's holder with a case-insensitive match on domain, forest
        /// and name plus equal type, or creates one. It folds them into one setting, shows the
        /// window, and sends the setting for every pointer. Each pointer receives one call per
        /// loaded holder, so three rows give nine calls.
        /// </summary>
        private void DoPropertiesInternalByGroup(PermissionTabEnum activePanel)
        {
            var pointers = new List<BackboneDataPointer>();
            var loadedPermissionSets = new List<IdentityAccessHolder>();

            Identity selectedIdentiy = null;
            var applyToSubDescendants = false;
            switch (activePanel)
            {
                case PermissionTabEnum.DataItems:
                    selectedIdentiy = _PermissionPanelDataItemsByIdentity.SelectedIdentity;
                    foreach (var item in _PermissionPanelDataItemsByIdentity.SelectedGridItems)
                    {
                        if (item is BackboneDataFolder)
                        {
                            pointers.Add((item as BackboneDataFolder).Pointer);
                        }
                        if (item is BackboneDataItem)
                        {
                            pointers.Add((item as BackboneDataItem).Pointer);
                        }
                    }
                    break;
                case PermissionTabEnum.Modules:
                    selectedIdentiy = _PermissionPanelModulesByIdentity.SelectedIdentity;
                    foreach (var item in _PermissionPanelModulesByIdentity.SelectedGridItems)
                    {
                        if (item is ItemPermissionByGroup)
                        {
                            pointers.Add((item as ItemPermissionByGroup).Pointer);
                        }
                    }
                    break;
                case PermissionTabEnum.Players:
                    selectedIdentiy = _PermissionPanelPlayersByIdentity.SelectedIdentity;
                    applyToSubDescendants = true;
                    foreach (var item in _PermissionPanelPlayersByIdentity.SelectedGridItems)
                    {
                        if (item is ItemPermissionByGroup)
                        {
                            pointers.Add((item as ItemPermissionByGroup).Pointer);
                        }
                    }
                    break;
            }

            // With no identity or no target rows selected, a warning is shown and nothing changes.
            if (selectedIdentiy == null)
            {
                MessageBox.Show("MessageNoIdentityHasBeenSelected", Resources.ModuleName,
                                MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (pointers == null || pointers.Count == 0)
            {
                MessageBox.Show("MessageNoPermissionHasBeenSelected", Resources.ModuleName,
                                MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            foreach (var item in pointers)
            {
                var dt = DataItemPermissions.GetPermissions(item);
                var listOfPermissions = dt.PermissionList;
                Func<IdentityAccessHolder, bool> lb;
                var identityHolder =
                    listOfPermissions.Where(
                        lb =
                        p =>
                        string.Compare(p.CoreIdentity.Domain, selectedIdentiy.Domain, true) == 0 &&
                        string.Compare(p.CoreIdentity.Forest, selectedIdentiy.Forest, true) == 0 &&
                        string.Compare(p.CoreIdentity.Name, selectedIdentiy.Name, true) == 0 &&
                        p.CoreIdentity.TypeOfIdentity == selectedIdentiy.TypeOfIdentity
                        ).FirstOrDefault();

                if (identityHolder == null)
                {
                    identityHolder = new IdentityAccessHolder(selectedIdentiy);
                    // An object with no entry for the identity contributes a holder whose Read is
                    // false to the fold.
                    identityHolder.Permission.Read = false;
                }

                loadedPermissionSets.Add(identityHolder);
            }

            var sumPermission = ComputeAccessAttributes(loadedPermissionSets);
            var itemsList = BuildPropertyList(activePanel, sumPermission);

            var result = ShowEditPermissionPropertyWindow(loadedPermissionSets, itemsList);

            if (result.HasValue && result.Value)
            {
                foreach (PropertyItem item in itemsList)
                {
                    // Commit applies each row's edit before the rows are inspected; sumPermission,
                    // the container the rows were built on, is then sent as the new setting.
                    item.Commit();
                    if (item is PermissionPropertyItem)
                    {
                        var pmtItem = item as PermissionPropertyItem;
                        if (pmtItem.PermissionType == PermissionType.ApplyToAllDescendants)
                        {
                            bool? applyToAll = null;
                            // Only a definite yes or no overrides the default. An undecided value
                            // keeps false for data items and modules, and true for players.
                            if (AccessAtributesContainer.TryParseNullable(pmtItem.Value, ref applyToAll))
                            {
                                if (applyToAll != null)
                                {
                                    applyToSubDescendants = (bool) applyToAll;
                                }
                            }
                        }
                    }
                }

                foreach (var item in pointers)
                {
                    UpdatePermissions(item, sumPermission, applyToSubDescendants, loadedPermissionSets);
                }
            }
        }

	    /// <summary>
	    /// Edits the selected identity rows of one target in the by-content view. It gathers the
	    /// holders, skipping the DSAdmins row, folds their flags, shows the property window, and on
	    /// OK sends the committed setting for the single pointer. A selection of only DSAdmins, or
	    /// no rows, returns without a dialog.
	    /// </summary>
	    private void DoPropertiesInternalNew(PermissionTabEnum activePanel)
	    {
		    var loadedPermissionSets = new List<IdentityAccessHolder>();
		    BackboneDataPointer pointer = null;
		    IList list = null;
            var applyToSubDescendants = false;
		    switch (activePanel)
		    {
			    case PermissionTabEnum.DataItems:
				    list = _PermissionPanelDataItems.SelectedGridItems;
                    if (SelectedItem is BackboneDataFolder)
                    {
                        pointer = (SelectedItem as BackboneDataFolder).Pointer;
                    }
					if (SelectedItem is BackboneDataItem)
					{
						pointer = (SelectedItem as BackboneDataItem).Pointer;
					}
					// Only the data-items case stops here when no tree node is selected.
					if (pointer == null)
					{
						return;
					}
					break;
			    case PermissionTabEnum.Modules:
				    list = _PermissionPanelModules.SelectedGridItems;
                    if ((SelectedModuleItem as BackboneDataItem) != null)
                    {
                        pointer = (SelectedModuleItem as BackboneDataItem).Pointer;
                    }
					break;
			    case PermissionTabEnum.Players:
				    list = _PermissionPanelPlayers.SelectedGridItems;
                    // Players, sync services and script services default to applying to
                    // descendants. Data items, modules and new-app defaults default to not
                    // applying.
                    applyToSubDescendants = true;
					if (SelectedPlayer != null)
					{
						pointer = SelectedPlayer.Folder.Pointer;
					}
					break;
				case PermissionTabEnum.SyncServices:
					list = _PermissionPanelSyncServices.SelectedGridItems;
                    applyToSubDescendants = true;
					if (SelectedSyncService != null)
					{
						pointer = SelectedSyncService.Folder.Pointer;
					}
					break;
				case PermissionTabEnum.ScriptServices:
					list = _PermissionPanelScriptServices.SelectedGridItems;
                    applyToSubDescendants = true;
					if (SelectedScriptService != null)
					{
						pointer = SelectedScriptService.Folder.Pointer;
					}
					break;
				case PermissionTabEnum.NewAppsDefault:
					list = _PermissionPanelNewAppDefaults.SelectedGridItems;
                    
                    if (SelectedNewAppDefault != null)
					{
						pointer = SelectedNewAppDefault.Pointer;
					}
					break;
		    }

		    if (list == null || list.Count == 0)
		    {
			    return;
		    }

		    foreach (var item in list)
		    {
			    if (item is IdentityAccessHolder)
			    {
                    var identity = item as IdentityAccessHolder;
                    if(identity.CoreIdentity.Equals(DSAdmins))
                        continue;
				    loadedPermissionSets.Add(item as IdentityAccessHolder);
			    }
		    }

		    if (loadedPermissionSets.Count == 0)
		    {
			    return;
		    }

		    var sumPermission = ComputeAccessAttributes(loadedPermissionSets);
		    var itemsList = BuildPropertyList(activePanel, sumPermission);

		    var result = ShowEditPermissionPropertyWindow(loadedPermissionSets, itemsList);

		    if (result.HasValue && result.Value)
		    {
			    foreach (PropertyItem item in itemsList)
			    {
				    item.Commit();
				    if (item is PermissionPropertyItem)
				    {
					    var pmtItem = item as PermissionPropertyItem;
					    if (pmtItem.PermissionType == PermissionType.ApplyToAllDescendants)
					    {
						    bool? applyToAll = null;
						    if (AccessAtributesContainer.TryParseNullable(pmtItem.Value, ref applyToAll))
						    {
							    if (applyToAll != null)
							    {
								    applyToSubDescendants = (bool) applyToAll;
							    }
						    }
					    }
				    }
			    }

				UpdatePermissions(pointer, sumPermission, applyToSubDescendants, loadedPermissionSets);
			}
	    }

        /// <summary>
        /// Clears the access of each selected identity row on the active tab's single target by
        /// sending AccessAttributes.None with the pointer's Guid as tag. When the reply arrives,
        /// RefreshPermissionsForObject removes those holders. DSAdmins rows are included.
        /// </summary>
        private void DoRemovePermissionsInternal(PermissionTabEnum activePanel)
        {
            BackboneDataPointer pointer = null;

            var window = new PermissionSetEditWindow();
            window.Owner = Application.Current.MainWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            var applyToAllDescendants = false;

            IList list = null;

            switch (activePanel)
            {
                case PermissionTabEnum.DataItems:
                    if (_PermissionPanelDataItems != null)
                    {
                        if (SelectedItem is BackboneDataFolder)
                        {
                            pointer = (SelectedItem as BackboneDataFolder).Pointer;
                            list = _PermissionPanelDataItems.SelectedGridItems;
                        }
                        if (SelectedItem is BackboneDataItem)
                        {
                            pointer = (SelectedItem as BackboneDataItem).Pointer;
                            list = _PermissionPanelDataItems.SelectedGridItems;
                        }
                    }
                    break;
                case PermissionTabEnum.Modules:
                    if (_PermissionPanelModules != null)
                    {
                        if ((SelectedModuleItem as BackboneDataItem) != null)
                        {
                            pointer = (SelectedModuleItem as BackboneDataItem).Pointer;
                            list = _PermissionPanelModules.SelectedGridItems;
                        }
                    }
                    break;
                case PermissionTabEnum.Players:
                    if (_PermissionPanelPlayers != null)
                    {
                        if (SelectedPlayer != null)
                        {
                            pointer = SelectedPlayer.Folder.Pointer;
                            list = _PermissionPanelPlayers.SelectedGridItems;
                            // Application-type tabs clear access on descendants too; data items
                            // and modules do not.
                            applyToAllDescendants = true;
                        }
                    }
                    break;

                case PermissionTabEnum.SyncServices:
                    if (_PermissionPanelSyncServices != null)
                    {
                        if (SelectedSyncService != null)
                        {
                            pointer = SelectedSyncService.Folder.Pointer;
                            list = _PermissionPanelSyncServices.SelectedGridItems;
                            applyToAllDescendants = true;
                        }
                    }
                    break;

                case PermissionTabEnum.ScriptServices:
                    if (_PermissionPanelScriptServices != null)
                    {
                        if (SelectedScriptService != null)
                        {
                            pointer = SelectedScriptService.Folder.Pointer;
                            list = _PermissionPanelScriptServices.SelectedGridItems;
                            applyToAllDescendants = true;
                        }
                    }
                    break;

				case PermissionTabEnum.NewAppsDefault:
					if (_PermissionPanelNewAppDefaults != null)
					{
						if (SelectedNewAppDefault != null)
						{
							pointer = SelectedNewAppDefault.Pointer;
							list = _PermissionPanelNewAppDefaults.SelectedGridItems;
							applyToAllDescendants = true;
						}
					}
					break;
			}

            if (pointer != null)
            {
                var dt = DataItemPermissions.GetPermissions(pointer);

                var pd = new PermissionSetData(pointer, dt);

                if (list != null)
                {
                    foreach (object item in list)
                    {
                        if (item is IdentityAccessHolder)
                        {
                            Connection.SetPermissions(pointer, AccessAttributes.None, (item as IdentityAccessHolder).CoreIdentity,
                                                      applyToAllDescendants, pointer.Guid);
                        }
                    }
                }
            }
        }

        private string GetModuleName(PermissionTabEnum moduleType)
        {
            return PermissionCommon.GetStringFromEnum(moduleType);
        }

        /// <summary>
        /// A tab with no recorded view yields whatever TryGetValue writes on a miss, which is
        /// default(PermissionView).
        /// </summary>
        private PermissionView GetViewForPermissionTab(PermissionTabEnum panel)
        {
            var result = PermissionView.ByContent;
            _PermissionViewsState.TryGetValue(panel, out result);
            return result;
        }

        /// <summary>
        /// Merges the server's entries for one object into its cached list. Entries are kept only
        /// when their Guid string equals dataGuid.ToString(). Holders are matched by name alone,
        /// case-insensitively. New holders start with all six flags false before the access bits
        /// are applied, and None removes a holder. Finally the list is replaced by the
        /// not-authorized placeholder when the user may not view it, or that placeholder is
        /// removed.
        /// </summary>
        private void RefreshPermissionsForObject(Guid dataGuid, DataItemPermissions dt,
                                                 PermissionEntry[] listOfPermissions)
        {
            // The comparison is ordinal on strings, so the entry's Guid must use the same text
            // form that Guid.ToString produces.
            var permissionList = listOfPermissions.Where(pe => pe.Guid == dataGuid.ToString());
            if (permissionList == null)
            {
                return;
            }

            foreach (var permissionItem in permissionList)
            {
                var identityName = permissionItem.Identity.Name;
                if (identityName != null)
                {
                    var identityPermissionHolder =
                        dt.PermissionList.Where(id => string.Compare(id.CoreIdentity.Name, identityName, true) == 0).
                            FirstOrDefault();
                    if (identityPermissionHolder == null)
                    {
                        // An identity with no holder and no access needs neither adding nor
                        // removing.
                        if (permissionItem.Access == AccessAttributes.None)
                        {
                            continue;
                        }
                        IdentityAccessHolder identity;
                        // An entry named like the admin group reuses the DSAdmins instance, so the
                        // Equals checks against DSAdmins elsewhere match it.
                        if (string.Compare(permissionItem.Identity.Name, DSAdmins.Name, true) == 0)
                        {
                            identity = new IdentityAccessHolder(DSAdmins); 
                        }
                        else
                        {
                            identity = new IdentityAccessHolder(permissionItem.Identity);
                        }

                        dt.PermissionList.Add(identity);
                        identityPermissionHolder = identity;
                        identityPermissionHolder.Permission.Read = false;
                        identityPermissionHolder.Permission.Write = false;
                        identityPermissionHolder.Permission.Delete = false;
                        identityPermissionHolder.Permission.ChangeMetadata = false;
                        identityPermissionHolder.Permission.ViewPermission = false;
                        identityPermissionHolder.Permission.ChangePermission = false;
                    }

                    if (permissionItem.Access == AccessAttributes.None)
                    {
                        Trace.TraceInformation("Identity {0} has AccessAttributes.None", permissionItem.Identity.Name);
                        dt.PermissionList.Remove(identityPermissionHolder);
                    }
                    else
                    {
                        var identityPermission = identityPermissionHolder.Permission;
                        AccessAtributesContainer.ConvertFromAccessAttributes(permissionItem.Access, ref identityPermission);
                    }
                }
            }

            // The view check runs after the merge, so it sees the ViewPermission flags just
            // received.
            if (CanUserViewPermissions( dataGuid, dt) == false)
            {
                dt.PermissionList.Clear();
                var identityTmp = new IdentityAccessHolder(PlaceHolderNotAuthorized);
                identityTmp.Permission.Read = false;
                identityTmp.Permission.ViewPermission = false;
                identityTmp.Permission.ChangeMetadata = false;
                dt.PermissionList.Add(identityTmp);
                return;
            }
            else
            {
                // Placeholders are found by display name, since the placeholder is a fresh holder
                // each time.
                var p = dt.PermissionList.Where(f => f.Name == PlaceHolderNotAuthorized.Name).FirstOrDefault();
                if (p != null)
                {
                    dt.PermissionList.Remove(p);
                }
            }
        }
        /// <summary>
        /// Grants viewing when some holder's identity matches one of the logged-on user's groups by
        /// name (case-insensitive) and type, and that holder has ViewPermission true. For example,
        /// a membership group named Sales of type Security matches a holder named SALES of the same
        /// type whose ViewPermission is true. An empty membership list gives false.
        /// </summary>
        private bool CanUserViewPermissions(Guid dataGuid, DataItemPermissions dt)
        {
            var result = false;

            var mathicingPermissions = DataItemPermissions.LoggedUserGroupMembership
                                                      .SelectMany(
                                                          gr => dt.PermissionList,
                                                          (gr, perm) => new { gr = gr, perm = perm })
                                                      .Where(d => (string.Compare(d.gr.Name, d.perm.CoreIdentity.Name, true) == 0 && d.gr.TypeOfIdentity == d.perm.CoreIdentity.TypeOfIdentity)
                                                             && d.perm.Permission.ViewPermission == true)
                                                      .Select(d => d.perm).FirstOrDefault();
            foreach (var item in dt.PermissionList)
            {
                Trace.TraceInformation("CanUserViewPermissions  received permissions. Group Name {0} type: {1} ViewPermission: {2}", item.CoreIdentity.Name, item.CoreIdentity.TypeOfIdentity, item.Permission.ViewPermission);
            }
            Trace.TraceInformation("CanUserViewPermissions  LoggedUserGroupMembership count {0}", DataItemPermissions.LoggedUserGroupMembership.Count);
            foreach (var item in DataItemPermissions.LoggedUserGroupMembership)
            {
                Trace.TraceInformation("CanUserViewPermissions  LoggedUserGroupMembership {0} {1}", item.Name, item.TypeOfIdentity);
            }
            if (mathicingPermissions != null)
            {
                result = true;
            }
            Trace.TraceInformation("CanUserViewPermissions final result {0}", result);
            return result;
        }
        /// <summary>
        /// Inserts or overwrites the recorded view for a tab.
        /// </summary>
        private void SetViewForPermissionTab(PermissionTabEnum panel, PermissionView view)
        {
            if (_PermissionViewsState.Keys.Contains(panel))
            {
                _PermissionViewsState[panel] = view;
            }
            else
            {
                _PermissionViewsState.Add(panel, view);
            }
        }

        /// <summary>
        /// Overwrites both values from the identity, even when they are empty; a null identity
        /// changes nothing.
        /// </summary>
        private void UpdateLocalDomainAndForest(IIdentity identity)
        {
            if (identity != null)
            {
                _domain = identity.Domain;
                _forest = identity.Forest;
            }
        }

        /// <summary>
        /// Sends one SetPermissions call per identity, tagged with the target's Guid so the
        /// completion handler can find the cache again. When the new setting uses any three-state
        /// value, each identity's existing flags are combined with it through MergePermissions.
        /// Otherwise the setting is converted once and the same access bits go to everyone.
        /// </summary>
        private void UpdatePermissions(BackboneDataPointer pointerToObject, AccessAtributesContainer newPermissionSetting, bool applyToSubFoldersAndItems, List<IdentityAccessHolder> selectedIdentities)
        {

            if (AccessAtributesContainer.IsIsThreeStatePermissionUsed(newPermissionSetting))
            {
                foreach (var identity in selectedIdentities)
                {
                    var identityExistingPermission = identity.Permission;
                    var mergedPermission = AccessAtributesContainer.MergePermissions(newPermissionSetting, identityExistingPermission);
                    Connection.SetPermissions(pointerToObject, mergedPermission, identity.CoreIdentity,
                                              applyToSubFoldersAndItems, pointerToObject.Guid);
                }
            }
            else
            {
                var newPerm = newPermissionSetting.ConvertToAccessAttributes();
                foreach (var identity in selectedIdentities)
                {
                    Connection.SetPermissions(pointerToObject, newPerm, identity.CoreIdentity,
                                              applyToSubFoldersAndItems, pointerToObject.Guid);
                }
            }
        }

        private void _MoxieTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                var dw = e.AddedItems[0] as DockWindow;
                var isEqal = TreeDockWindow.Equals(dw);
            }
        }


        #endregion Non public members

        #region nested types

        /// <summary>
        /// Parameterless delegate type used to queue the page initializers through
        /// Dispatcher.BeginInvoke, which takes a Delegate.
        /// </summary>
        private delegate void InitTab();
        #endregion
    }
}
