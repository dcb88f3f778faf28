/*
 * Hosts the console's file and folder pickers and its two grouped property dialogs, one for player
 * ID records and one for applications. Every modal goes through WindowShowDialog, which keeps a
 * stack of owner windows that starts with the main window, so nested dialogs are owned by whatever
 * opened them. Each picker builds a FileOpenSaveDialog with a default data-server folder and
 * filters, then hands the chosen item path back through an out parameter. The property dialogs
 * turn each setting into an EditPropertyItem row that registers in a shared editor list, so a
 * toggle row can enable or disable its sibling rows. On OK they open metadata dictionaries for
 * update, commit every row, and close the dictionaries in finally; command bindings on the
 * property window route schedule selection and clearing back into this class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Data;
using Daltemex.Common.Localization;
using Daltemex.Controls;
using Daltemex.Controls.Dialogs;
using Daltemex.Controls.Localization;
using Daltemex.Data;
using Daltemex.Module;
using Daltemex.PlayerView.Common;
using Daltemex.PlayerView.Common.Server;
using OLocalization;

#pragma warning disable 693

namespace Daltemex.SystemManager
{
    /// <summary>
    /// Hosts the console's pickers and property dialogs, stacking each modal window on the one that
    /// opened it so nested dialogs keep the right owner.
    /// </summary>
    public sealed class DialogManager {
        /// <summary>
        /// Folder of the last view saved to local storage; SaveView offers it as a starting folder.
        /// Empty until the first local save in this instance.
        /// </summary>
        private string _DefaultLocalSystemViewPath = string.Empty;
        /// <summary>
        /// Backbone item id under which SaveView records the local view folder. UpdateBackboneValue
        /// writes it only when an item with this id already exists.
        /// </summary>
        private string _DefaultLocalSystemViewPathId = "ViewLocalPath";
        /// <summary>
        /// "0" once the last view save went to the backbone, "1" once it went to local storage;
        /// SaveView reads it to pick the starting folder.
        /// </summary>
        private string _DefaultSystemTab = "0";
        /// <summary>
        /// Backbone item id that stores _DefaultSystemTab after each successful SaveView.
        /// </summary>
        private string _DefaultSystemTabId = "ViewTab";
        /// <summary>
        /// Folder of the last view saved to the backbone. While it is empty, SaveView falls back to
        /// _ServerViewPath.
        /// </summary>
        private string _DefaultSystemViewPath = string.Empty;
        /// <summary>
        /// Backbone item id that stores _DefaultSystemViewPath after a save to the backbone.
        /// </summary>
        private string _DefaultSystemViewPathId = "ViewPath";
        /// <summary>
        /// Backing field for LastMediaFolderPath; null or empty means the getter still has to read
        /// it through SetupParam.
        /// </summary>
        private string _LastMediaFolderPath;
        /// <summary>
        /// Rows of the application dialog register here so their RefreshStates can find sibling
        /// rows. It lives as long as the manager and is cleared at the start of each application
        /// dialog.
        /// </summary>
        private readonly List<EditPropertyItem> _allEditors = new List<EditPropertyItem>();
        private const string _DeployPath = "||Data|Deployments";
        /// <summary>
        /// Each of these ids is the first FileOpenSaveDialog argument; the schedule, layout,
        /// playlist, media and deployment pickers pass string.Empty there instead.
        /// </summary>
        private static string _OpenResourceId = "systemmanagerresource";
        /// <summary>
        /// Shared by OpenViews and SaveView, and readable inside the assembly so other code can
        /// pass the same id.
        /// </summary>
        internal static string OpenSaveDialogId => _OpenSaveDialogId;
        private static string _OpenSaveDialogId = "systemmanageropensave";
        /// <summary>
        /// Shared by GetTransmissionScheduleSaveLocation and SelectTransmissionSchedule, so saving
        /// and picking a transmission schedule use one dialog id.
        /// </summary>
        internal static string TransmissionScheduleOpenSaveDialogId => _transmissionScheduleOpenSaveDialogId;
        private static string _transmissionScheduleOpenSaveDialogId = "transmissionscheduleopensavedialog";
        /// <summary>
        /// Passed only by SelectSpotContentSchedule.
        /// </summary>
        private static string _spotMessageScheduleOpenSaveDialogId = "spotcontentschedule";
        /// <summary>
        /// The original records of the last player dialog. The command handlers read its first
        /// entry while that dialog is open, so it must be set before the window is shown.
        /// </summary>
        private List<PlayerIDRecord> _playerIds;
        /// <summary>
        /// Toggle row for local data in the current player dialog; kept so its RefreshStates can
        /// run once every row exists.
        /// </summary>
        private PlayerIDPropertyItem _usePlayerIdPrimaryServer;
        /// <summary>
        /// Toggle row for the secondary server in the current player dialog, refreshed before the
        /// primary toggle.
        /// </summary>
        private PlayerIDPropertyItem _usePlayerIdSecondaryServer;
        /// <summary>
        /// Fallback starting folder for SaveView and the value LastViewPath returns.
        /// </summary>
        private const string _ServerViewPath = "||Data|Applications|System Manager|Views";
        /// <summary>
        /// The bottom entry is the main window, which is never popped. Every modal opened through
        /// WindowShowDialog is owned by the window on top.
        /// </summary>
        private Stack<System.Windows.Window> _WindowStack;
        /// <summary>
        /// Applications of the last application dialog; the transmission command handlers test its
        /// first entry.
        /// </summary>
        private List<MoxieFolderItem> _applications;
        /// <summary>
        /// Toggle row for local data in the application dialog; null when that dialog shows the
        /// name-only layout.
        /// </summary>
        private ApplicationPropertyItem _usePrimaryServer;
        /// <summary>
        /// Toggle row for the secondary server in the application dialog; null in the name-only
        /// layout.
        /// </summary>
        private ApplicationPropertyItem _useSecondaryServer;
        /// <summary>
        /// Threshold version string; every application must compare greater than it for the log
        /// server row to be added.
        /// </summary>
        private const string Version708R3 = "7.08.8263";
        /// <summary>
        /// One list instance for the whole process; SetupLogServerSelections empties and refills it
        /// before each property dialog.
        /// </summary>
        public static readonly List<string> LogServerChoices = new List<string>();

        /// <summary>
        /// The main window is pushed first so the first dialog shown has an owner to Peek at.
        /// </summary>
        public DialogManager(SystemModule module, System.Windows.Window mainWindow) {
            // ModuleRef has a private setter, so the module given here is the one every picker
            // passes as ModuleReference.
            ModuleRef = module;
            // Initial capacity only; the stack grows if dialogs nest deeper than four windows.
            _WindowStack = new Stack<System.Windows.Window>(4);
            // Nothing ever pops this entry, because WindowShowDialog pops only what it pushed
            // itself.
            _WindowStack.Push(mainWindow);
        }

        /// <summary>
        /// Sets the owner to the current top window, pushes the dialog for any dialog it opens, and
        /// pops it in finally so an exception from ShowDialog still leaves the stack balanced.
        /// </summary>
        private bool? WindowShowDialog(System.Windows.Window window) {
            // Peek returns the innermost open dialog, or the main window when no dialog is open,
            // so the new dialog is centred and blocked over the window that launched it.
            window.Owner = _WindowStack.Peek();
            // Pushed before ShowDialog so any dialog opened from inside this one, such as a
            // schedule picker started from a property grid command, takes this window as owner.
            _WindowStack.Push(window);
            try {
                return window.ShowDialog();
            }
            finally {
                _WindowStack.Pop();
            }
        }

        /// <summary>
        /// Returns the fixed server view folder; the folders SaveView remembers do not change it.
        /// </summary>
        public string LastViewPath => _ServerViewPath;

        /// <summary>
        /// Read lazily from the backbone on first use. The setter writes back only when the value
        /// really changes, which avoids a backbone update for re-selecting the same folder.
        /// </summary>
        public string LastMediaFolderPath {
            get {
                // An empty value counts as unset, so if the backbone holds an empty string every
                // read calls SetupParam again.
                if (string.IsNullOrEmpty(_LastMediaFolderPath))
                    _LastMediaFolderPath = SetupParam(LocalServer, "Default MediaFolder Path", DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.MediaFolder));

                return _LastMediaFolderPath;
            }
            // Only SelectMediaFolder writes the property from outside the getter, after the user
            // picks a folder.
            private set {
                // Comparing first means picking the folder already stored sends no backbone
                // update.
                if (_LastMediaFolderPath != value) {
                    _LastMediaFolderPath = value;
                    // Save to backbone
                    SystemManagerCommon.UpdateBackboneValue(LocalServer, "Default MediaFolder Path", value);
                }
            }
        }
        /// <summary>
        /// Returns the stored backbone value for id. If none exists yet, stores the given default
        /// and returns it. With no local server the default is returned and nothing is stored.
        /// </summary>
        public static string SetupParam(LocalBackboneServer localServer, string id, string value) {
            // Without a local server nothing can be read or stored, so the caller's default passes
            // straight through.
            if (localServer == null)
                return value;

            // ret keeps the default unless an existing item overrides it.
            var ret = value;

            // The lookup is made only in the local server's Private items.
            var item = localServer.Private.FindItem(id);
            // First use creates the item with the default as a string value; later calls then
            // return whatever is stored, e.g. a saved "||Data|Media|Promo" wins over the default
            // path. A stored value that is not a string makes the cast throw.
            if (item == null)
                localServer.AddItem(localServer.Private, new BackboneDataItem(id, value, BackboneDataType.StringDataType));
            else
                ret = (string)item.Value;

            return ret;
        }

        /// <summary>
        /// True when the user picked a schedule or the dialog reported one found. schedulePath is
        /// null on false.
        /// </summary>
        public bool SelectSchedule(out string schedulePath) {
            // Opens on the default schedule folder of the data server and browses through
            // LocalServer.
            var dlg = new FileOpenSaveDialog(string.Empty, Properties.Resources.AssignSchedule, Properties.Resources.Assign, false, true, LocalServer) {
                DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Schedule)
            };
            // A filter string is display text, a bar, then the pattern; the all-files filter
            // follows so other items can still be shown.
            dlg.AddFileFilter(Properties.Resources.Schedules + "| *.sched");
            dlg.AddAllFilesFilter();

            // Gives the dialog the module that owns this manager.
            dlg.ModuleReference = ModuleRef;

            // Shown through the owner stack, so the picker stays over whichever property window
            // asked for it.
            var result = WindowShowDialog(dlg);
            // UserFoundItem counts as a selection even when ShowDialog did not return true.
            if (dlg.UserFoundItem || (result.HasValue && result.Value)) {
                // The full item name is used even when the dialog reported a found item rather
                // than an OK result.
                schedulePath = dlg.SelectedItemFullName;
                return true;
            }

            // The out parameter must be assigned on every path, so a cancel returns null here.
            schedulePath = null;
            return false;
        }

        /// <summary>
        /// Same flow as SelectSchedule, starting in the layouts folder and offering *.layout before
        /// all files.
        /// </summary>
        public bool SelectLayout(out string layoutPath) {
            var dlg = new FileOpenSaveDialog(string.Empty, Properties.Resources.AssignLayout, Properties.Resources.Assign, false, true, LocalServer);
            dlg.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Layouts);
            dlg.AddFileFilter(Properties.Resources.Layouts + "| *.layout");
            dlg.AddAllFilesFilter();

            dlg.ModuleReference = ModuleRef;

            var result = WindowShowDialog(dlg);
            if (dlg.UserFoundItem || (result.HasValue && result.Value)) {
                layoutPath = dlg.SelectedItemFullName;
                return true;
            }

            layoutPath = null;
            return false;
        }

        /// <summary>
        /// Same flow as SelectSchedule, starting in the playlists folder with a *.play filter.
        /// </summary>
        public bool SelectPlaylist(out string playlistPath) {
            var dlg = new FileOpenSaveDialog(string.Empty, Properties.Resources.AssignPlaylist, Properties.Resources.Assign, false, true, LocalServer);
            dlg.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Playlists);
            dlg.AddFileFilter(Properties.Resources.Playlist + "| *.play");
            dlg.AddAllFilesFilter();

            dlg.ModuleReference = ModuleRef;

            var result = WindowShowDialog(dlg);
            if (dlg.UserFoundItem || (result.HasValue && result.Value)) {
                playlistPath = dlg.SelectedItemFullName;
                return true;
            }

            playlistPath = null;
            return false;
        }

        /// <summary>
        /// Same flow as SelectSchedule, starting in the media folder; AddMediaFilters supplies the
        /// media patterns.
        /// </summary>
        public bool SelectMediaFiles(out string mediaFilesPath) {
            var dlg = new FileOpenSaveDialog(string.Empty, Properties.Resources.AssignMediaFile, Properties.Resources.Assign, false, true, LocalServer);
            dlg.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.MediaFolder);
            dlg.AddMediaFilters();
            dlg.AddAllFilesFilter();

            dlg.ModuleReference = ModuleRef;

            var result = WindowShowDialog(dlg);
            if (dlg.UserFoundItem || (result.HasValue && result.Value)) {
                mediaFilesPath = dlg.SelectedItemFullName;
                return true;
            }

            mediaFilesPath = null;
            return false;
        }

        /// <summary>
        /// Remembers the chosen folder as the starting point for the next folder pick.
        /// </summary>
        public bool SelectMediaFolder(out string mediaFilesPath) {
            // The main window is passed directly, so this folder dialog is not placed on the owner
            // stack. The starting folder comes from LastMediaFolderPath, which may read the
            // backbone on first use.
            var folder = SelectNewFolder(System.Windows.Application.Current.MainWindow, LastMediaFolderPath, LocalServer);
            if (folder != null) {
                mediaFilesPath = folder.FullPath;
                // Going through the private setter also saves the folder to the backbone when it
                // differs from the last one.
                LastMediaFolderPath = folder.FullPath; // set the last folder the user selected...
                return true;
            }
            mediaFilesPath = null;
            return false;
        }

        /// <summary>
        /// Needs a connected local server with at least one data server; only the first data server
        /// is browsed. Returns null on any failure or cancel.
        /// </summary>
        public static BackboneDataPointer SelectNewFolder(object window, string currentFolder, LocalBackboneServer localServer) {
            // Browsing needs the first data server entry, so a missing local server or an empty
            // list ends here before any connection is made.
            if (localServer == null || localServer.DataServers.Count == 0)
                return null;

            // A failed connection yields null, and the method returns null as it does for a
            // cancel.
            var server = localServer.Connect(localServer.DataServers[0]);
            if (server == null)
                return null;

            OpenFolderDialog dialog = null;
            // The window argument may be a WPF window or a native handle boxed as IntPtr; anything
            // else fails the cast.
            if (window as System.Windows.Window != null)
                dialog = new OpenFolderDialog((System.Windows.Window)window);
            else
                dialog = new OpenFolderDialog((IntPtr)window);

            // The folder dialog browses the connected server, not LocalServer itself.
            dialog.Server = server;

            // This dialog is shown directly rather than through WindowShowDialog, since the method
            // is static and has no owner stack; its owner comes from the constructor argument.
            var result = dialog.ShowDialog();
            // Both an OK result and a selected folder are required; OK with no folder still
            // returns null.
            if (result.HasValue && result.Value && dialog.SelectedFolder != null) {
                return dialog.SelectedFolder;
            }

            return null;
        }

        public void ShowCustomMetadataDialog() {
            // The dialog works against LocalServer, so metadata definitions it edits belong to
            // that server.
            var metaDialog = new CustomMetadataDialog(LocalServer);
            metaDialog.Width = 380;
            // The main window is set as owner directly, bypassing the owner stack even if another
            // dialog is open.
            metaDialog.Owner = System.Windows.Application.Current.MainWindow;
            metaDialog.ShowDialog();
            // Clears the owner after closing so the dialog holds no reference to the main window.
            metaDialog.Owner = null;
        }

        /// <summary>
        /// Field-by-field copy of a player record so dialog edits can be thrown away on cancel
        /// without touching the originals.
        /// </summary>
        public static PlayerIDRecord GetPlayerIdClone(PlayerIDRecord original) {
            // A null record fails fast rather than producing a clone with default settings.
            if (original == null) {
                throw new ArgumentNullException("original");
            }

            // The clone keeps AlternateSysID, which the commit step of
            // ShowPlayerIdPropertiesDialog uses to match each clone back to its original. Every
            // setting a grid row edits is copied here, so a new row setting needs its property
            // added to this list.
            var clone = new PlayerIDRecord(original.PlayerID, original.Assignment, original.MetadataDefinitions, original.IsUsed, original.AlternateSysID) {
                ColumnOffset = original.ColumnOffset,
                Height = original.Height,
                Left = original.Left,
                Logging = original.Logging,
                MouseCursor = original.MouseCursor,
                PlayerName = original.PlayerName,
                RowOffset = original.RowOffset,
                SheetOffset = original.SheetOffset,
                Top = original.Top,
                UseMonitor = original.UseMonitor,
                Width = original.Width,
                WindowLock = original.WindowLock,
                WindowState = original.WindowState,
                WindowStyle = original.WindowStyle,
                ClientIdentifier = original.ClientIdentifier,
                UseDataPipeLocalData = original.UseDataPipeLocalData,
                PrimaryDataPipeServerIp = original.PrimaryDataPipeServerIp,
                PrimaryDataPipePort = original.PrimaryDataPipePort,
                UseSecondaryDataPipeServer = original.UseSecondaryDataPipeServer,
                SecondaryDataPipeServerIp = original.SecondaryDataPipeServerIp,
                SecondaryDataPipePort = original.SecondaryDataPipePort,
                ScriptTaskExecutionEnabled = original.ScriptTaskExecutionEnabled,
                ScriptTasks = original.ScriptTasks,
                TransmissionSchedule = original.TransmissionSchedule,
                SpotContentSchedulePath = original.SpotContentSchedulePath,
                SpotContentInterrupt = original.SpotContentInterrupt,
                LogServer = original.LogServer,
                LogServerPath = original.LogServerPath,
                DisconnectedIndicator = original.DisconnectedIndicator
            };

            return clone;
        }

        /// <summary>
        /// Maps each grid row to its category. Any row that is not a player setting is treated as
        /// metadata.
        /// </summary>
        private sealed class PlayerIdGroupDescription : System.ComponentModel.GroupDescription {
            /// <summary>
            /// The grid calls this for each row to decide which group heading it sits under.
            /// </summary>
            public override object GroupNameFromItem(object item, int level, System.Globalization.CultureInfo culture) {
                var property = item as PlayerIDPropertyItem;
                // Rows that are not player settings, such as MetadataFieldItem, land in the
                // metadata group.
                if (property == null) return MetadataHeaderTemplateSelector.GroupName.Metadata;

                // The returned names must match the GroupNames added in
                // ShowPlayerIdPropertiesDialog, or the row appears under a group that has no place
                // in the ordered list.
                switch (property.Setting) {
                case PlayerIdPropertySettings.UseDataPipeLocalData:
                case PlayerIdPropertySettings.ClientIdentifier:
                case PlayerIdPropertySettings.PrimaryDataPipeServerIp:
                case PlayerIdPropertySettings.PrimaryDataPipePort:
                case PlayerIdPropertySettings.UseSecondaryDataPipeServer:
                case PlayerIdPropertySettings.SecondaryDataPipeServerIp:
                case PlayerIdPropertySettings.SecondaryDataPipePort:
                    return Properties.Resources.LocalData;
                case PlayerIdPropertySettings.ScriptTaskExecutionEnabled:
                case PlayerIdPropertySettings.ScriptTasks:
                    return Properties.Resources.Scripting;
                case PlayerIdPropertySettings.SpotContentSchedulePath:
                case PlayerIdPropertySettings.SpotContentInterrupt:
                    return PlayerViewResources.SpotContent;
                case PlayerIdPropertySettings.TransmissionSchedule:
                    return Properties.Resources.ContentTransmission;
                case PlayerIdPropertySettings.LogServer:
                    return Properties.Resources.LogServer;
                default:
                    // The name, offset, window, lock, cursor, logging, monitor and disconnected
                    // indicator rows all fall through to the initial group.
                    return Properties.Resources.Initial;
                }
            }
        }
        /// <summary>
        /// Edits clones of the given records in a grouped grid. On OK it commits the clones and
        /// sends those whose original is not in use to the server. Returns true only when at least
        /// one original record IsUsed.
        /// </summary>
        public bool ShowPlayerIdPropertiesDialog(List<PlayerIDRecord> playerIds, MetaDataStorage metaDataStorage, bool enableLocalDataOptions) {
            // Stored for the command handlers, which read the originals, not the clones, while the
            // window is open.
            _playerIds = playerIds;
            // All editing happens on clones, so a cancel simply drops this list and the originals
            // stay as they were.
            var clonedList = new List<PlayerIDRecord>();
            // Set only in the commit step, when an original record is in use.
            var modified = false;
            // Refills the shared log server choices before the log server row is built.
            SetupLogServerSelections();

            // The server editor fields belong to the previous dialog and are reset before new
            // editors are built.
            if (_allEditors != null && _allEditors.Count > 0) {
                // Clearing the shared application list and the toggle fields keeps rows of an
                // earlier dialog from being refreshed by this one.
                _allEditors.Clear();
                _usePlayerIdPrimaryServer = null;
                _usePlayerIdSecondaryServer = null;
            }
            // GetPlayerIdClone throws on a null entry, so the list must hold no nulls.
            foreach (PlayerIDRecord pr in playerIds) {
                clonedList.Add(GetPlayerIdClone(pr));
            }

            //Setup Metadata list
            List<MetaDataDictionary> metadataDictionaries = clonedList.Select(p => p.Metadata).ToList();
            // Union of metadata keys across all selected players, each key shown once even when
            // only some players have it.
            HashSet<string> metadataFieldNames = new HashSet<string>(metadataDictionaries.SelectMany(p => p.Keys, (p, key) => key));
            // Metadata rows are added first, then the setting rows; grouping, not this order,
            // decides where they appear.
            var displayList = new ObservableList<PropertyItem>();

            // Each key gets one row spanning every clone's dictionary, e.g. keys {Zone} and {Zone,
            // Floor} give two rows, Zone and Floor.
            foreach (string metadataFieldName in metadataFieldNames) {
                displayList.Add(new MetadataFieldItem(metadataDictionaries, metadataFieldName, metaDataStorage));
            }

            //Setup Player Settings
            var setupWindowItems = new List<EditPropertyItem>();
            // Every setting row shares setupWindowItems, the list their RefreshStates searches for
            // sibling rows in this dialog.
            displayList.Add(new PlayerIDPropertyItem(clonedList, PlayerIdPropertySettings.PlayerName, setupWindowItems));
            displayList.Add(new PlayerIDPropertyItem(clonedList, PlayerIdPropertySettings.RowOffset, setupWindowItems));
            displayList.Add(new PlayerIDPropertyItem(clonedList, PlayerIdPropertySettings.ColumnOffset, setupWindowItems));
            displayList.Add(new PlayerIDPropertyItem(clonedList, PlayerIdPropertySettings.SheetOffset, setupWindowItems));


            //Setup Window State dependencies
            var windowStateProperty = new PlayerIDPropertyItem(clonedList, PlayerIdPropertySettings.WindowState, setupWindowItems);
            // Kept in a variable because its RefreshStates must run once the position and size
            // rows exist.
            displayList.Add(windowStateProperty);
            displayList.Add(new PlayerIDPropertyItem(clonedList, PlayerIdPropertySettings.WindowStyle, setupWindowItems));
            displayList.Add(new PlayerIDPropertyItem(clonedList, PlayerIdPropertySettings.Top, setupWindowItems));
            displayList.Add(new PlayerIDPropertyItem(clonedList, PlayerIdPropertySettings.Left, setupWindowItems));
            displayList.Add(new PlayerIDPropertyItem(clonedList, PlayerIdPropertySettings.Width, setupWindowItems));
            displayList.Add(new PlayerIDPropertyItem(clonedList, PlayerIdPropertySettings.Height, setupWindowItems));

            // Lock, cursor, logging, monitor and indicator rows have no dependents and are never
            // enabled or disabled by other rows.
            displayList.Add(new PlayerIDPropertyItem(clonedList, PlayerIdPropertySettings.WindowLock, setupWindowItems));
            displayList.Add(new PlayerIDPropertyItem(clonedList, PlayerIdPropertySettings.MouseCursor, setupWindowItems));
            displayList.Add(new PlayerIDPropertyItem(clonedList, PlayerIdPropertySettings.Logging, setupWindowItems));
            displayList.Add(new PlayerIDPropertyItem(clonedList, PlayerIdPropertySettings.UseMonitor, setupWindowItems));
            displayList.Add(new PlayerIDPropertyItem(clonedList, PlayerIdPropertySettings.DisconnectedIndicator, setupWindowItems));

            //Setup Data Source dependencies
            _usePlayerIdPrimaryServer = new PlayerIDPropertyItem(clonedList, PlayerIdPropertySettings.UseDataPipeLocalData, setupWindowItems) { IsEnabled = enableLocalDataOptions };
            // IsEnabled is set in the initializer after the constructor has already loaded the
            // value; with local data options off, RefreshStates of the toggle does nothing.
            displayList.Add(_usePlayerIdPrimaryServer);
            displayList.Add(new PlayerIDPropertyItem(clonedList, PlayerIdPropertySettings.ClientIdentifier, setupWindowItems) { IsEnabled = enableLocalDataOptions });
            displayList.Add(new PlayerIDPropertyItem(clonedList, PlayerIdPropertySettings.PrimaryDataPipeServerIp, setupWindowItems) { IsEnabled = enableLocalDataOptions });
            displayList.Add(new PlayerIDPropertyItem(clonedList, PlayerIdPropertySettings.PrimaryDataPipePort, setupWindowItems) { IsEnabled = enableLocalDataOptions });

            // The secondary toggle is kept so it can be refreshed before the primary toggle.
            _usePlayerIdSecondaryServer = new PlayerIDPropertyItem(clonedList, PlayerIdPropertySettings.UseSecondaryDataPipeServer, setupWindowItems) { IsEnabled = enableLocalDataOptions };
            displayList.Add(_usePlayerIdSecondaryServer);
            displayList.Add(new PlayerIDPropertyItem(clonedList, PlayerIdPropertySettings.SecondaryDataPipeServerIp, setupWindowItems) { IsEnabled = enableLocalDataOptions });
            displayList.Add(new PlayerIDPropertyItem(clonedList, PlayerIdPropertySettings.SecondaryDataPipePort, setupWindowItems) { IsEnabled = enableLocalDataOptions });


            //Scripting
            displayList.Add(new PlayerIDPropertyItem(clonedList, PlayerIdPropertySettings.ScriptTaskExecutionEnabled, setupWindowItems));
            // ScriptTasks is filled by the AssignTasks command rather than typed in.
            displayList.Add(new PlayerIDPropertyItem(clonedList, PlayerIdPropertySettings.ScriptTasks, setupWindowItems));

            //Transmission Schedule
            displayList.Add(new PlayerIDPropertyItem(clonedList, PlayerIdPropertySettings.TransmissionSchedule, setupWindowItems));

            //Spot Content
            displayList.Add(new PlayerIDPropertyItem(clonedList, PlayerIdPropertySettings.SpotContentSchedulePath, setupWindowItems));
            // Mixed interrupt values load as 0 instead of null.
            displayList.Add(new PlayerIDPropertyItem(clonedList, PlayerIdPropertySettings.SpotContentInterrupt, setupWindowItems));

            //Log Server
            displayList.Add(new PlayerIDPropertyItem(clonedList, PlayerIdPropertySettings.LogServer, setupWindowItems));

            //Set initial editor enabled states
            windowStateProperty.RefreshStates();

            // The view wraps displayList, so grouping changes only presentation and the commit
            // loop still walks displayList.
            var groupedByCats = new ListCollectionView(displayList);
            // Maps each row to a group name through PlayerIdGroupDescription.GroupNameFromItem.
            PlayerIdGroupDescription groupByCategory = new PlayerIdGroupDescription();
            // Group names are added in this order, which is the order the groups appear in the
            // grid.
            groupByCategory.GroupNames.Add(Properties.Resources.Initial);
            groupByCategory.GroupNames.Add(Properties.Resources.LocalData);
            groupByCategory.GroupNames.Add(Properties.Resources.Scripting);
            groupByCategory.GroupNames.Add(PlayerViewResources.SpotContent);
            groupByCategory.GroupNames.Add(Properties.Resources.ContentTransmission);
            groupByCategory.GroupNames.Add(Properties.Resources.LogServer);
            groupByCategory.GroupNames.Add(MetadataHeaderTemplateSelector.GroupName.Metadata);
            // The view's GroupDescriptions can be null, so the grouping is added only when it
            // exists.
            if (groupedByCats.GroupDescriptions != null) groupedByCats.GroupDescriptions.Add(groupByCategory);

            // The window header lists the player IDs of the clones being edited.
            var propertyWindow = new PropertyWindow(clonedList.Select(p => p.PlayerID), false);
            //Settings that need to be made before the EnableMetadataModifications call.
            propertyWindow.SelectionMode = System.Windows.Controls.SelectionMode.Extended;
            // Cleared so the header template selector decides the header instead.
            propertyWindow.HeaderTemplate = null;
            propertyWindow.HeaderTemplateSelector = new MetadataHeaderTemplateSelector();
            // Hands the clones' metadata dictionaries to the window, so metadata edits land in the
            // same dictionaries the commit step opens for update.
            propertyWindow.EnableMetadataModifications(metadataDictionaries, metaDataStorage);

            // The grouped view, not displayList, is what the grid shows.
            propertyWindow.Properties = groupedByCats;
            propertyWindow.PropertyTemplateSelector = new DefaultPropertyTemplateSelector();
            propertyWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

            //Add commands and command bindings
            propertyWindow.CommandBindings.Add(new System.Windows.Input.CommandBinding(SystemManagerCommands.TransmissionScheduleSelect, ExecuteSelectTransmissionSchedule, CanExecuteIfDataServerIsConnected));
            // Clearing writes string.Empty through ExecutePropertyValueClear.
            propertyWindow.CommandBindings.Add(new System.Windows.Input.CommandBinding(SystemManagerCommands.TransmissionScheduleClear, ExecutePropertyValueClear, CanExecutePlayerIdTransmissionClear));

            // Assigning a spot schedule opens a picker that resolves the item on Connection, so
            // the binding is gated on a connected data server.
            propertyWindow.CommandBindings.Add(new System.Windows.Input.CommandBinding(SystemManagerCommands.SpotAssignment, ExecuteSelectSpotContentSchedule, CanExecuteIfDataServerIsConnected));
            // Removal shares the clear handler with the transmission schedule, writing
            // string.Empty into the row.
            propertyWindow.CommandBindings.Add(new System.Windows.Input.CommandBinding(SystemManagerCommands.SpotRemoval, ExecutePropertyValueClear, CanExecuteIfDataServerIsConnected));

            // AssignTasks has no CanExecute handler, so the command is always available.
            propertyWindow.CommandBindings.Add(new System.Windows.Input.CommandBinding(SystemManagerCommands.AssignTasks, ExecuteTasksDialog));

            //Refresh dependant property editors
            if (_usePlayerIdSecondaryServer != null)
                _usePlayerIdSecondaryServer.RefreshStates();
            // Refreshed after the secondary toggle so its decision wins: with local data false and
            // secondary true, the secondary refresh first enables the secondary port and address
            // rows, then this call disables them again.
            if (_usePlayerIdPrimaryServer != null)
                _usePlayerIdPrimaryServer.RefreshStates();

            // The property window is owned by the current top window, and pickers opened from its
            // commands stack on top of it.
            var result = WindowShowDialog(propertyWindow);
            // A false or null result leaves clones uncommitted and nothing is sent.
            if (result.HasValue && result.Value) {
                //Commit Changes
                var editPlayerIdList = new List<Guid>();
                // The try pairs with the finally below, which always ends updates and sends the
                // records.
                try {
                    // Only originals that are not in use are sent back; an in-use original only
                    // sets the return value. E.g. three records with one in use give two ids here
                    // and a true result.
                    foreach (PlayerIDRecord player in playerIds) {
                        if (!player.IsUsed) {
                            editPlayerIdList.Add(player.AlternateSysID);
                        }
                        else {
                            modified = true;
                        }
                    }

                    // Clones carry the originals' AlternateSysID, so this matches each editable
                    // clone to its original.
                    foreach (PlayerIDRecord player in clonedList) {
                        if (editPlayerIdList.Contains(player.AlternateSysID)) {
                            // Each BeginUpdate here is matched by an EndUpdate in finally, so
                            // dictionaries are never left in update mode if a commit throws.
                            player.Metadata.BeginUpdate();
                        }
                    }
                    // Every clone's dictionary is opened, including those of in-use records, so
                    // all rows can commit into metadata.
                    foreach (MetaDataDictionary metaDictionary in metadataDictionaries) {
                        metaDictionary.BeginUpdate();
                    }
                    // Rows commit into the clones; a row whose value stayed null leaves them
                    // unchanged.
                    foreach (PropertyItem item in displayList) {
                        item.Commit();
                    }
                }
                finally {
                    // Dictionaries are closed before the per-player ones, the reverse of how they
                    // were opened.
                    foreach (MetaDataDictionary metaDictionary in metadataDictionaries) {
                        metaDictionary.EndUpdate();
                    }
                    // conInfo collects the editable clones; they are what the server receives, not
                    // the originals.
                    var conInfo = new List<PlayerIDRecord>();
                    // Per-player updates are ended and collected in one pass.
                    foreach (PlayerIDRecord player in clonedList) {
                        if (editPlayerIdList.Contains(player.AlternateSysID)) {
                            player.Metadata.EndUpdate();
                            conInfo.Add(player);
                        }
                    }
                    // Called even after a failed commit, with whatever changes reached the clones.
                    Connection.UpdatePlayerIDs(conInfo);
                }
            }

            // The result reports in-use records, not whether anything was edited, and stays false
            // on cancel.
            return modified;
        }

        /// <summary>
        /// Lets the module edit tasks, then copies ScriptTasks of the first original record into
        /// the grid row and marks it modified so it is committed.
        /// </summary>
        private void ExecuteTasksDialog(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
            // The module is only used when ModuleRef is a SystemModule.
            var module = ModuleRef as SystemModule;
            if (module != null) {
                // The task editor runs as its own step before the row is touched.
                module.AssignPlayerIdTasks();
            }
            // The command parameter is the grid row that raised the command.
            var playerIdPropertyItem = e.Parameter as PlayerIDPropertyItem;
            if (playerIdPropertyItem != null) {
                // The value comes from the first original record as it stands after
                // AssignPlayerIdTasks returns, and with no records the row is left alone.
                var playerIdRec = _playerIds.FirstOrDefault();
                if (playerIdRec != null) {
                    playerIdPropertyItem.IsModified = true;
                    // The row is marked modified before the value is set, so the new task string
                    // is committed on OK.
                    playerIdPropertyItem.Value = playerIdRec.ScriptTasks;
                }
            }
        }

        private void CanExecutePlayerIdTransmissionClear(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
            var propertyItem = e.Parameter as PlayerIDPropertyItem;
            if (propertyItem != null) {
                var playerIdRec = _playerIds.FirstOrDefault();
                if (playerIdRec != null) {
                    e.CanExecute = !string.IsNullOrEmpty((string)propertyItem.Value) && LocalServer.IsDataServerConnected;
                }
            }
            e.CanExecute = true;
        }

        /// <summary>
        /// Shared by the transmission select, spot assign and spot removal commands.
        /// </summary>
        private void CanExecuteIfDataServerIsConnected(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
            e.CanExecute = LocalServer.IsDataServerConnected;
        }

        /// <summary>
        /// Clears the row's value to an empty string and marks it modified so the clear is
        /// committed.
        /// </summary>
        private void ExecutePropertyValueClear(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
            // Only player rows are handled; any other parameter does nothing.
            var playerIdPropertyItem = e.Parameter as PlayerIDPropertyItem;
            if (playerIdPropertyItem != null) {
                var playerIdRec = _playerIds.FirstOrDefault();
                if (playerIdRec != null) {
                    playerIdPropertyItem.IsModified = true;
                    // Clearing uses string.Empty rather than null because CommitSourceValue
                    // ignores null, so a null would leave the records unchanged.
                    playerIdPropertyItem.Value = string.Empty;
                }
            }
        }

        /// <summary>
        /// Serves both dialogs. Application rows are handled only when the first application is a
        /// player station. Player rows are always handled.
        /// </summary>
        private void ExecuteSelectTransmissionSchedule(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
            // The same handler is bound in both property dialogs, so the parameter type tells
            // which dialog raised it.
            var appPropertyItem = e.Parameter as ApplicationPropertyItem;
            if (appPropertyItem != null) {
                var appRec = _applications.FirstOrDefault();
                // Only the first application is tested, with no check of the others in the
                // selection.
                if (appRec != null && appRec.ApplicationId == Daltemex.Common.KnownMoxieFullTrustApps.KnownMoxieApp.KnownMoxieApp_PlayerStation) {
                    var selection = string.Empty;
                    // allowLocalFolder is false, so the picker only offers what the dialog allows
                    // without local folders.
                    var result = SelectTransmissionSchedule(Properties.Resources.TransmissionScheduleSelectLabel, out selection, false);
                    if (result) {
                        appPropertyItem.IsModified = true;
                        // The chosen path is committed to every selected application on OK.
                        appPropertyItem.Value = selection;
                    }
                }
            }
            // A parameter can only be one of the two row types, so at most one branch runs.
            var playerIdPropertyItem = e.Parameter as PlayerIDPropertyItem;
            if (playerIdPropertyItem != null) {
                var selection = string.Empty;
                // Player rows need no player station check; any selection is accepted.
                var result = SelectTransmissionSchedule(Properties.Resources.TransmissionScheduleSelectLabel, out selection, false);
                if (result) {
                    playerIdPropertyItem.IsModified = true;
                    playerIdPropertyItem.Value = selection;
                }

            }
        }

        /// <summary>
        /// Stores the chosen spot schedule in the row, but only when at least one player record
        /// exists.
        /// </summary>
        private void ExecuteSelectSpotContentSchedule(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
            // Only player rows are handled.
            var propertyItem = e.Parameter as PlayerIDPropertyItem;
            if (propertyItem != null) {
                // The original list is only checked for an entry; its contents are not read.
                var playerIdRec = _playerIds.FirstOrDefault();
                if (playerIdRec != null) {
                    var selection = string.Empty;
                    // The picker accepts only items that resolve to schedule data on the
                    // connection.
                    var result = SelectSpotContentSchedule(PlayerViewResources.AssignSpot, out selection);
                    if (result) {
                        // Here the value is set before the row is marked modified, the reverse
                        // order of the other handlers.
                        propertyItem.Value = selection;
                        propertyItem.IsModified = true;
                    }
                }
            }
        }

        /// <summary>
        /// Shared by the save-location and select pickers, so both list the transmission schedule
        /// filter first and all files second.
        /// </summary>
        public static void AddTransmissionScheduleFilter(FileOpenSaveDialog fileDialog) {
            fileDialog.AddFileFilter(Properties.Resources.TransmissionSchedule + "|*.tsched");
            fileDialog.AddFileFilter(Properties.Resources.AllFiles + " (*.*)|*.*");
        }

        /// <summary>
        /// Saving to the data server requires both the data server and its SQL side to be
        /// connected; otherwise the dialog gets a null server.
        /// </summary>
        public bool GetTransmissionScheduleSaveLocation(string name, out string saveLocation) {
            // A null server means the dialog is given no data server to save to.
            var server = LocalServer.IsDataServerConnected && LocalServer.IsDataServerSqlConnected == true ? LocalServer : null;
            var dlg = new FileOpenSaveDialog(TransmissionScheduleOpenSaveDialogId, Properties.Resources.SaveTransmissionSchedule, Properties.Resources.Save, true, false, server);

            //Pull off the exising name
            if (name.Contains("||")) {
                // Keeps only the final segment of a server path, e.g. "||Data|Views|Lobby" becomes
                // "Lobby".
                name = name.Substring(name.LastIndexOf("|") + 1);
            }

            // Starts in the schedule folder and preselects the current name there.
            dlg.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Schedule);
            // Preselects the current schedule name inside the default folder.
            dlg.InitialDirectorySelectedItemName = name;

            // The extension has no dot, matching the *.tsched pattern added next.
            dlg.DefaultExtension = "tsched";
            AddTransmissionScheduleFilter(dlg);

            // Shown through the owner stack, so it sits above the property window that asked for
            // it.
            var result = WindowShowDialog(dlg);
            // Unlike the pickers, a found item alone is not enough; a save needs OK and a
            // non-empty name.
            if (result.HasValue && result.Value && !string.IsNullOrEmpty(dlg.SelectedItemFullName)) {
                saveLocation = dlg.SelectedItemFullName;
                return true;
            }
            saveLocation = null;
            return false;
        }

        /// <summary>
        /// Used to send player records after a commit and to resolve spot schedule picks; it must
        /// be set before those run.
        /// </summary>
        public BackboneConnection Connection { get; set; }
        /// <summary>
        /// Read by most pickers and by the backbone helpers; several methods read its members
        /// without a null check.
        /// </summary>
        public LocalBackboneServer LocalServer { get; set; }
        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        public AddInBase ModuleRef { get; private set; }

        public static void AddAllItemsFilter(FileOpenSaveDialog openFileDialog) {
            // One combined filter lists schedule, playlist, layout and media patterns, followed by
            // single-kind filters and finally all files.
            openFileDialog.AddFileFilter(string.Format("{0} |*.sched;*.play;*.layout; *.bmp; *.jpg; *.jpeg; *.gif; *.png; *.ico; *.jpeg; *.hdp; *.tif; *.avi; *.h264; *.mpg; *.mpa; *.mpeg; *.mov; *.mkv; *.mp4; *.m1v; *.wav; *.mp3; *.aif; *.aiff; *.aifc; *.au; *.ivf; *.mid; *.midi; *.mpe; *.mp3; *.mp2; *.wav; *.wm; *.wmv; *.asf; *.wma;", Properties.Resources.MoxieResource));
            openFileDialog.AddFileFilter(Properties.Resources.Layouts + "| *.layout");
            openFileDialog.AddMediaFilters();
            openFileDialog.AddFileFilter(Properties.Resources.Playlist + "| *.play");
            openFileDialog.AddFileFilter(Properties.Resources.Schedules + "| *.sched");
            openFileDialog.AddAllFilesFilter();
        }

        /// <summary>
        /// One filter covering both view extensions, each taken from its view type.
        /// </summary>
        public static void AddAllViewsFilter(FileOpenSaveDialog openFileDialog) {
            openFileDialog.AddFileFilter(string.Format("{0} |*.{1};*.{2}", Properties.Resources.AllSystemViews, PlayerIDView.Extension, SystemView.Extension));
        }

        /// <summary>
        /// Multi-select picker for views; paths come back as an array.
        /// </summary>
        public bool OpenViews(ITabView view, out string[] newPaths) {
            // Uses the shared open-save id, the same one SaveView uses.
            var openFileDialog = new FileOpenSaveDialog(OpenSaveDialogId, Properties.Resources.OpenAView, Properties.Resources.Open, true, true, LocalServer);
            openFileDialog.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Views);
            // The view kind decides the default extension.
            openFileDialog.DefaultExtension = SystemModule.GetViewExtension(view);
            // Several views can be opened at once, which is why paths come back as an array.
            openFileDialog.AllowMultiSelect = true;

            openFileDialog.ModuleReference = ModuleRef;

            AddAllViewsFilter(openFileDialog);
            AddPlayerIDViewFilter(openFileDialog);
            AddSystemViewFilter(openFileDialog);
            openFileDialog.AddFileFilter(Properties.Resources.AllFiles + " (*.*)|*.*");

            var result = WindowShowDialog(openFileDialog);
            // The UserFoundItem test stands alone; the result and selection tests only apply
            // together.
            if (openFileDialog.UserFoundItem || (result.HasValue && result.Value) && (!string.IsNullOrEmpty(openFileDialog.SelectedItemFullName) || openFileDialog.SelectedItems.Count > 0)) {
                // Paths come from SelectedItems, which holds every picked item when several are
                // chosen.
                newPaths = openFileDialog.SelectedItems.ToArray();
                return true;
            }

            // A cancel gives null, not an empty array.
            newPaths = null;
            return false;
        }

        /// <summary>
        /// On success, remembers the chosen folder and whether it came from the backbone ("0") or
        /// local storage ("1").
        /// </summary>
        public bool SaveView(ITabView view, string name, out string saveLocation) {
            // Both the data server and its SQL side must be up before the backbone is offered as a
            // save target.
            var canSaveToDataServer = LocalServer.IsDataServerConnected && LocalServer.IsDataServerSqlConnected == true;
            // When saving to the data server is not possible, CanNotSaveToDataServer is told
            // whether the SQL side is connected, and the dialog then gets no server.
            if (!canSaveToDataServer)
                FileOpenSaveDialog.CanNotSaveToDataServer(LocalServer.IsDataServerSqlConnected == true);

            // Same open-save id as OpenViews; the server argument is null when saving to the data
            // server is not possible.
            var dlg = new FileOpenSaveDialog(OpenSaveDialogId, Properties.Resources.SaveSystemView, Properties.Resources.Save, true, false, canSaveToDataServer ? LocalServer : null);

            //Pull off the exising name
            if (name.Contains("||")) {
                name = name.Substring(name.LastIndexOf("|") + 1);
            }


            if (_DefaultSystemTab == "0") {
                dlg.InitialDirectory = _DefaultLocalSystemViewPath;
                dlg.InitialDirectory = string.IsNullOrEmpty(_DefaultSystemViewPath) ? _ServerViewPath : _DefaultSystemViewPath;
            }
            else {
                dlg.InitialDirectory = string.IsNullOrEmpty(_DefaultSystemViewPath) ? _ServerViewPath : _DefaultSystemViewPath;
                dlg.InitialDirectory = _DefaultLocalSystemViewPath;
            }
            // Only the final name segment is preselected, e.g. "||Data|Views|Lobby" preselects
            // "Lobby".
            dlg.InitialDirectorySelectedItemName = name;

            // The default extension follows the view kind, as in OpenViews.
            dlg.DefaultExtension = SystemModule.GetViewExtension(view);
            AddAllViewsFilter(dlg);
            dlg.AddFileFilter(Properties.Resources.MoxiePlayerIDView + "|*." + PlayerIDView.Extension);
            dlg.AddFileFilter(Properties.Resources.MoxieSystemView + "|*." + SystemView.Extension);
            dlg.AddFileFilter(Properties.Resources.AllFiles + " (*.*)|*.*");

            // Shown through the owner stack so it stays above any dialog already open.
            var result = WindowShowDialog(dlg);
            if (result.HasValue && result.Value && !string.IsNullOrEmpty(dlg.SelectedItemFullName)) {
                saveLocation = dlg.SelectedItemFullName;
                // The two folders are kept apart so the next save can start in the same kind of
                // location.
                if (dlg.SelectedIsFromBackbone) {
                    // Only the folder is kept, not the file name, so the next save starts in the
                    // same folder.
                    _DefaultSystemViewPath = dlg.SelectedItemFolder;
                    // UpdateBackboneValue ignores ids the backbone lacks, so then only the
                    // in-memory field changes.
                    UpdateBackboneValue(_DefaultSystemViewPathId, _DefaultSystemViewPath);
                    _DefaultSystemTab = "0";
                    UpdateBackboneValue(_DefaultSystemTabId, _DefaultSystemTab);
                }
                else {
                    _DefaultLocalSystemViewPath = dlg.SelectedItemFolder;
                    UpdateBackboneValue(_DefaultLocalSystemViewPathId, _DefaultLocalSystemViewPath);
                    _DefaultSystemTab = "1";
                    UpdateBackboneValue(_DefaultSystemTabId, _DefaultSystemTab);
                }
                return true;
            }
            saveLocation = null;
            return false;
        }

        /// <summary>
        /// Single-item picker starting in the deployment folder.
        /// </summary>
        public bool SelectDeployment(out string deployItemPath) {
            var dlg = new FileOpenSaveDialog(string.Empty, Properties.Resources.DeploymentSelection, Properties.Resources.Select, false, true, LocalServer);
            dlg.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Deployment);
            // Only one installer can be chosen.
            dlg.AllowMultiSelect = false;
            // The resource string is the whole filter, display text and pattern together.
            dlg.AddFileFilter(Properties.Resources.MSI);
            dlg.AddFileFilter(Properties.Resources.AllFiles + " (*.*)|*.*");

            var result = WindowShowDialog(dlg);
            // && binds tighter than ||, so a found item returns true even with an empty name,
            // while an OK result also needs a non-empty name.
            if (dlg.UserFoundItem || (result.HasValue && result.Value) && !string.IsNullOrEmpty(dlg.SelectedItemFullName)) {
                deployItemPath = dlg.SelectedItemFullName;
                return true;
            }

            deployItemPath = null;
            return false;
        }

        /// <summary>
        /// Single-item picker for any schedule, playlist, layout or media item, optionally starting
        /// at an existing path.
        /// </summary>
        public bool SelectMoxieResource(string initialPath, out string newPath) {
            // Uses its own dialog id, separate from the view and schedule pickers.
            var dlg = new FileOpenSaveDialog(_OpenResourceId, Properties.Resources.Select, Properties.Resources.Open, false, true, LocalServer);
            dlg.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.MediaFolder);
            // initialPath must hold a '|' after its first character; otherwise the Substring
            // length goes negative and throws, e.g. "|c.play" gives length -1.
            if (!string.IsNullOrEmpty(initialPath)) {
                // Splits a path that begins with a separator into folder and item, e.g.
                // "|A|B|c.play" gives folder "A|B" and item "c.play".
                dlg.InitialDirectory = initialPath.Substring(1, initialPath.LastIndexOf("|") - 1);
                dlg.InitialDirectorySelectedItemName = initialPath.Substring(initialPath.LastIndexOf("|") + 1);
            }
            // Only a single resource can be picked.
            dlg.AllowMultiSelect = false;

            dlg.ModuleReference = ModuleRef;

            AddAllItemsFilter(dlg);

            var result = WindowShowDialog(dlg);
            if (dlg.UserFoundItem || (result.HasValue && result.Value) && (!string.IsNullOrEmpty(dlg.SelectedItemFullName) || dlg.SelectedItems.Count > 0)) {
                newPath = dlg.SelectedItemFullName;
                return true;
            }

            // Unlike the other pickers, a cancel gives an empty string rather than null.
            newPath = string.Empty;
            return false;
        }

        /// <summary>
        /// Player ID view filter, built from the PlayerIDView extension.
        /// </summary>
        private static void AddPlayerIDViewFilter(FileOpenSaveDialog openFileDialog) {
            openFileDialog.AddFileFilter(Properties.Resources.MoxiePlayerIDView + "|*." + PlayerIDView.Extension);
        }

        /// <summary>
        /// System view filter, built from the SystemView extension.
        /// </summary>
        private static void AddSystemViewFilter(FileOpenSaveDialog openFileDialog) {
            openFileDialog.AddFileFilter(Properties.Resources.MoxieSystemView + "|*." + SystemView.Extension);
        }

        /// <summary>
        /// Updates only an existing backbone item. A missing id is ignored, unlike SetupParam,
        /// which creates it.
        /// </summary>
        private void UpdateBackboneValue(string id, string NewValue) {
            // Without a local server the call does nothing.
            if (LocalServer == null) return;
            var paramItem = LocalServer.Private.FindItem(id);
            // The value is set on the existing item in Private, the same place SetupParam reads
            // from.
            if (paramItem != null)
                paramItem.Value = NewValue;
        }

        /// <summary>
        /// allowLocalFolder is passed straight to the dialog; the command handlers in this class
        /// pass false.
        /// </summary>
        public bool SelectTransmissionSchedule(string title, out string transmissionSchedulePath, bool allowLocalFolder) {
            // Shares its id with the save-location picker.
            var dlg = new FileOpenSaveDialog(TransmissionScheduleOpenSaveDialogId, title, Properties.Resources.Select, allowLocalFolder, true, LocalServer);
            dlg.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Schedule);
            dlg.AllowMultiSelect = false;
            AddTransmissionScheduleFilter(dlg);

            dlg.ModuleReference = ModuleRef;

            var result = WindowShowDialog(dlg);
            // A found item counts on its own; an OK result also needs a non-empty name.
            if (dlg.UserFoundItem || (result.HasValue && result.Value) && !string.IsNullOrEmpty(dlg.SelectedItemFullName)) {
                transmissionSchedulePath = dlg.SelectedItemFullName;
                return true;
            }

            transmissionSchedulePath = null;
            return false;
        }

        /// <summary>
        /// Accepts the pick only when the path resolves on the connection to a schedule data item.
        /// Anything else returns false with a null path.
        /// </summary>
        public bool SelectSpotContentSchedule(string title, out string schedulePath) {
            // Uses the spot schedule id and starts in the spot content folder.
            var dlg = new FileOpenSaveDialog(_spotMessageScheduleOpenSaveDialogId, title, Properties.Resources.Select, false, true, LocalServer);
            // Starts in the spot content folder of the data server.
            dlg.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.SpotContent);
            dlg.AllowMultiSelect = false;
            // Only the *.sched filter is offered, with no all-files entry.
            dlg.AddFileFilter(Properties.Resources.Schedules + "|*.sched");

            dlg.ModuleReference = ModuleRef;

            var result = WindowShowDialog(dlg);
            if (dlg.UserFoundItem || (result.HasValue && result.Value) && !string.IsNullOrEmpty(dlg.SelectedItemFullName)) {
                // Connection must be set here; the path is resolved on it rather than on
                // LocalServer.
                var pointer = Connection.ResolvePointer(dlg.SelectedItemFullName);
                // An unresolved path fails the pick even after OK.
                if (pointer.IsValid) {
                    var item = Connection[pointer] as BackboneDataItem;
                    // The data type decides, not the extension: an item named *.sched that is not
                    // schedule data is rejected.
                    if (item != null && item.DataType == BackboneDataType.ScheduleDataType) {
                        schedulePath = dlg.SelectedItemFullName;
                        return true;
                    }
                }
            }

            schedulePath = null;
            return false;
        }

        /// <summary>
        /// Edits applications directly, with no clones, and commits on OK. Local data, scripting,
        /// transmission and log server rows are shown only when every application is a player
        /// station; otherwise only the name row.
        /// </summary>
        public void ShowApplicationPropertiesDialog(List<MoxieFolderItem> applications, MetaDataStorage metaDataStorage, bool enableLocalDataOptions, List<Tuple<string, string>> logServers) {
            // Stored for the command handlers, which test its first entry while the window is
            // open.
            _applications = applications;
            // Refills the shared log server choices before the log server row is built.
            SetupLogServerSelections();

            // Rows of an earlier application dialog are dropped so RefreshStates here finds only
            // this dialog's rows.
            if (_allEditors != null && _allEditors.Count  > 0)
            {
                _allEditors.Clear();
                _usePrimaryServer = null;
                _useSecondaryServer = null;
            }
            //Setup Metadata
            var metadataDictionaries = applications.Select(p => p.Folder.UserMetadata)
                .ToList();

            // Union of user metadata keys across the selected applications, one row per key.
            HashSet<string> metadataFieldNames = new HashSet<string>(metadataDictionaries.SelectMany(p => p.Keys, (p, key) => key));
            var displayList = new ObservableList<PropertyItem>();
            // Group names are added as the rows are added, so the group order follows the branch
            // taken below.
            var groupDesc = new ApplicationGroupDescription();

            foreach (string metadataFieldName in metadataFieldNames) {
                displayList.Add(new MetadataFieldItem(metadataDictionaries, metadataFieldName, metaDataStorage));
            }
            // One application of another kind is enough to switch to the name-only layout.
            var clientIsPlayerStation = applications.All(a => a.ApplicationId == Daltemex.Common.KnownMoxieFullTrustApps.KnownMoxieApp.KnownMoxieApp_PlayerStation);
            // A single non-player application switches the whole dialog to the name-only layout.
            if (clientIsPlayerStation) {


                // Local data is the first group in the player station layout.
                groupDesc.GroupNames.Add(Properties.Resources.LocalData);
                // These rows register in the shared _allEditors list rather than a local one.
                _usePrimaryServer = new ApplicationPropertyItem(applications, ApplicationPropertySettings.UseDataPipeLocalData,
                    _allEditors) { IsEnabled = enableLocalDataOptions };
                displayList.Add(_usePrimaryServer);
                displayList.Add(new ApplicationPropertyItem(applications,
                    ApplicationPropertySettings.ClientIdentifier, _allEditors) { IsEnabled = enableLocalDataOptions });
                displayList.Add(new ApplicationPropertyItem(applications,
                    ApplicationPropertySettings.PrimaryDataPipeServerIp, _allEditors) { IsEnabled = enableLocalDataOptions });
                displayList.Add(new ApplicationPropertyItem(applications,
                    ApplicationPropertySettings.PrimaryDataPipePort, _allEditors) { IsEnabled = enableLocalDataOptions });
                // Kept so it can be refreshed after the window is built.
                _useSecondaryServer = new ApplicationPropertyItem(
                    applications,
                    ApplicationPropertySettings.UseSecondaryDataPipeServer, _allEditors) { IsEnabled = enableLocalDataOptions };
                displayList.Add(_useSecondaryServer);
                displayList.Add(new ApplicationPropertyItem(applications,
                    ApplicationPropertySettings.SecondaryDataPipeServerIp, _allEditors) { IsEnabled = enableLocalDataOptions });
                displayList.Add(new ApplicationPropertyItem(applications,
                    ApplicationPropertySettings.SecondaryDataPipePort, _allEditors) { IsEnabled = enableLocalDataOptions });

                // Only script execution is offered here; the task list has no application row.
                groupDesc.GroupNames.Add(Properties.Resources.Scripting);
                displayList.Add(new ApplicationPropertyItem(applications,
                    ApplicationPropertySettings.ScriptTaskExecutionEnabled, _allEditors));

                // Transmission schedule rows use the select and clear commands bound below.
                groupDesc.GroupNames.Add(Properties.Resources.ContentTransmission);
                displayList.Add(new ApplicationPropertyItem(applications, ApplicationPropertySettings.TransmissionSchedule, _allEditors));

                // CompareTo here is a string comparison against "7.08.8263", so versions must
                // share that layout to order correctly. All applications must be newer for the log
                // server row to appear.
                var moreThan70813 = applications.All(a => a.Version.CompareTo(Version708R3) > 0);
                // "7.08.8264" passes this test; "7.08.8263" itself does not, because the
                // comparison must be strictly greater.
                if (moreThan70813)
                {
                     // The log server group is only named when its row exists.
                     groupDesc.GroupNames.Add(Properties.Resources.LogServerGroup);
                    displayList.Add(new ApplicationPropertyItem(applications,
                        ApplicationPropertySettings.LogServerSelect, _allEditors));
                }
            }
            else {
                // Name-only layout: one general group with the name row, plus metadata rows.
                groupDesc.GroupNames.Add(Properties.Resources.General);
                displayList.Add(new ApplicationPropertyItem(applications,
                    ApplicationPropertySettings.Name, _allEditors));
            }


            // The grouped view wraps displayList; the commit loop still walks displayList.
            var groupedByCats = new ListCollectionView(displayList);
            // Added last, so metadata rows appear after every setting group.
            groupDesc.GroupNames.Add((MetadataHeaderTemplateSelector.GroupName.Metadata));
            if (groupedByCats.GroupDescriptions != null) groupedByCats.GroupDescriptions.Add(groupDesc);


            // The window header lists the applications' names.
            var propertyWindow = new PropertyWindow(applications.Select(p => p.Name), false);
            //Settings that need to be made before the EnableMetadataModifications call.
            propertyWindow.SelectionMode = System.Windows.Controls.SelectionMode.Extended;
            // Fixed width with manual sizing, unlike the player dialog.
            propertyWindow.Width = 380;
            // Manual sizing keeps the fixed width instead of fitting content.
            propertyWindow.SizeToContent = System.Windows.SizeToContent.Manual;
            propertyWindow.HeaderTemplate = null;
            propertyWindow.HeaderTemplateSelector = new MetadataHeaderTemplateSelector();
            // The user metadata dictionaries handed over here are the ones opened for update in
            // the commit step.
            propertyWindow.EnableMetadataModifications(metadataDictionaries, metaDataStorage);

            propertyWindow.Properties = groupedByCats;
            propertyWindow.PropertyTemplateSelector = new DefaultPropertyTemplateSelector();
            propertyWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            // The application dialog sets its own group heading template; the player dialog does
            // not.
            propertyWindow.GroupDescriptionTemplate = LocalResourceHelper.DefaultGroupDescriptionTemplate;

            //Add Transmission select command
            propertyWindow.CommandBindings.Add(new System.Windows.Input.CommandBinding(SystemManagerCommands.TransmissionScheduleSelect, ExecuteSelectTransmissionSchedule));
            // Clearing applies only when the first application is a player station.
            propertyWindow.CommandBindings.Add(new System.Windows.Input.CommandBinding(SystemManagerCommands.TransmissionScheduleClear, ExecutePropertyFieldClear, CanExecuteSelectTransmissionClear));

            //Refresh dependant property editors                
            if (_useSecondaryServer != null && enableLocalDataOptions) {
                // Refreshed only with local data options on; otherwise the rows keep whatever
                // IsEnabled their initializers set.
                _useSecondaryServer.RefreshStates();
            }
            // The primary toggle refreshes last, so with local data off it disables the secondary
            // rows even if the secondary toggle enabled them.
            if (_usePrimaryServer != null && enableLocalDataOptions) {
                _usePrimaryServer.RefreshStates();
            }

            // Shown through the owner stack.
            var result = WindowShowDialog(propertyWindow);

            // A cancel leaves the applications untouched, since rows were not committed.
            if (result.HasValue && result.Value) {
                //Commit Changes
                try {
                    // System metadata is opened first and closed last, nesting around the user
                    // metadata updates.
                    foreach (var folder in applications) {
                        folder.Folder.SystemMetadata.BeginUpdate();
                    }
                    // User metadata is opened second and closed first.
                    foreach (MetaDataDictionary metaDictionary in metadataDictionaries) {
                        metaDictionary.BeginUpdate();
                    }
                    // Rows write straight into the applications, which were not cloned.
                    foreach (PropertyItem item in displayList) {
                        item.Commit();
                    }
                    // Inside the try, so a throw from a commit skips every signal while finally
                    // still ends the updates.
                    foreach (var app in applications) {
                        // Only player stations are told their client configuration changed, after
                        // all rows have committed.
                        if (app.ApplicationId == Daltemex.Common.KnownMoxieFullTrustApps.KnownMoxieApp.KnownMoxieApp_PlayerStation) {
                            app.SignalClientConfigWasModified();
                        }
                    }
                }
                finally {
                    // Ends user metadata first, the reverse of how it was opened.
                    foreach (MetaDataDictionary metaDictionary in metadataDictionaries) {
                        metaDictionary.EndUpdate();
                    }
                    // System metadata ends last, matching how it was opened first.
                    foreach (var folder in applications) {
                        folder.Folder.SystemMetadata.EndUpdate();
                    }


                }
            }
        }

        /// <summary>
        /// Refills the shared static choice list from LogServersHelper, so every open dialog sees
        /// the latest servers.
        /// </summary>
        private void SetupLogServerSelections() {
            // Clearing and refilling keeps the same list instance, so anything holding
            // LogServerChoices sees the new entries.
            LogServerChoices.Clear() ;
            // Only the first item of each tuple is kept as a choice.
            foreach (var item in LogServersHelper.LogServers) {
                LogServerChoices.Add(item.Item1);
                
            }
          
            
        }

        private void CanExecuteSelectTransmissionClear(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
            var propertyItem = e.Parameter as ApplicationPropertyItem;
            if (propertyItem != null) {
                var appRec = _applications.FirstOrDefault();
                if (appRec != null && appRec.ApplicationId == Daltemex.Common.KnownMoxieFullTrustApps.KnownMoxieApp.KnownMoxieApp_PlayerStation) {
                    e.CanExecute = !string.IsNullOrEmpty((string)propertyItem.Value);
                }
            }
            e.CanExecute = true;
        }

        /// <summary>
        /// Application-row counterpart of ExecutePropertyValueClear.
        /// </summary>
        private void ExecutePropertyFieldClear(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
            var propertyItem = e.Parameter as ApplicationPropertyItem;
            if (propertyItem != null) {
                var appRec = _applications.FirstOrDefault();
                // Only the first application is tested, as in the select handler.
                if (appRec != null && appRec.ApplicationId == Daltemex.Common.KnownMoxieFullTrustApps.KnownMoxieApp.KnownMoxieApp_PlayerStation) {
                    propertyItem.IsModified = true;
                    // string.Empty rather than null, because CommitSourceValue returns early on
                    // null.
                    propertyItem.Value = string.Empty;
                }
            }
        }

        /// <summary>
        /// Any application row not listed falls into the local data group.
        /// </summary>
        private sealed class ApplicationGroupDescription : System.ComponentModel.GroupDescription {
            /// <summary>
            /// Called by the grid for each row of the application dialog.
            /// </summary>
            public override object GroupNameFromItem(object item, int level, System.Globalization.CultureInfo culture) {
                var property = item as ApplicationPropertyItem;
                // Metadata rows are not ApplicationPropertyItem instances and go to the metadata
                // group.
                if (property == null) return MetadataHeaderTemplateSelector.GroupName.Metadata;

                switch (property.Setting) {
                case ApplicationPropertySettings.Name:
                    return Properties.Resources.General;
                case ApplicationPropertySettings.ScriptTaskExecutionEnabled:
                    return Properties.Resources.Scripting;
                case ApplicationPropertySettings.TransmissionSchedule:
                    return Properties.Resources.ContentTransmission;
                case ApplicationPropertySettings.LogServerSelect:
                    return Properties.Resources.LogServerGroup;
                // Settings not named above, such as the port and address rows, fall into local
                // data.
                default:
                    return Properties.Resources.LocalData;
                }
            }
        }

        /// <summary>
        /// Shows a chooser of property and metadata columns, preselects the enabled ones, and on OK
        /// applies the differences to the view. The view is marked modified only when something
        /// changed.
        /// </summary>
        public void ShowColumnsSelector(ITabView view, MetaDataStorage metaDataStorage) {
            //keeping track of fields
            var definedPropertyFields = new List<LocalizedItem>();
            // Each defined property column is paired with its localized display name.
            foreach (string s in view.Columns.DefinedPropertyColumns)
                definedPropertyFields.Add(new LocalizedItem(s, SystemManagerCommon.ResourceLookup.GetResourceString(s)));
            // Sorted by display name with the current culture's string order.
            definedPropertyFields.Sort((x, y) => String.Compare(x.LocalizedName, y.LocalizedName));
            var metadataCols = new List<LocalizedItem>();
            //data types wrappers
            var availableFields = new LocalizedItem("Properties", Properties.Resources.Properties);
            // Every metadata field known to the storage is offered.
            var availableMetadata = LocalizedMetadata.GetAllMetadataFields(metaDataStorage);
            var chosenFields = new LocalizedItem("Metadata", Properties.Resources.Metadata);
            
            // The selector gets the metadata wrapper, the metadata fields, the properties wrapper
            // and the sorted property fields.
            var propertyWindow = FieldChooser.GetSelectorWindow(chosenFields, availableMetadata, availableFields, definedPropertyFields);
            // Copy and paste are hidden in this selector.
            propertyWindow.CopyPasteVisible = false;
            var selectedPropertyConditions = new List<LocalizedItem>();

            // Only SelectorFieldWrapper entries are fields; other entries are skipped.
            foreach (var item in propertyWindow.Properties.OfType<SelectorFieldWrapper>()) {
                if (!string.IsNullOrEmpty(item.Field.Name.ToString())) {
                    // Property columns are matched by name; if a name is not an enabled property
                    // column, the metadata columns are tried next.
                    if (view.Columns.EnabledPropertyColumns.Contains(item.Field.Name.ToString())) {
                        var itemName = item.Field.Name.ToString();
                        // The name check keeps a field from being preselected twice when it
                        // appears more than once.
                        if (selectedPropertyConditions.Count == 0 || !selectedPropertyConditions.Any(i => i.Name.ToString() == itemName))
                            selectedPropertyConditions.Add(item.Field);
                    }
                    else {
                        // Metadata columns are matched by name string, since they are
                        // LocalizedItem values.
                        if (view.Columns.EnabledMetadataColumns.Any(m => m.Name.ToString() == item.Field.Name.ToString())) {
                            // Same duplicate guard as the property branch: a name already
                            // preselected is skipped.
                            if (selectedPropertyConditions.Count != 0 && selectedPropertyConditions.Any(i => i.Name.ToString() == item.Field.Name.ToString())) continue;
                            selectedPropertyConditions.Add(item.Field);
                        }
                    }
                }
            }

            // Preselects the enabled columns before the window opens.
            propertyWindow.SelectedFields = selectedPropertyConditions;

            propertyWindow.Title = Properties.Resources.SelectColumns;
            // Owned by the main window directly, not through the owner stack.
            propertyWindow.Owner = System.Windows.Application.Current.MainWindow;
            propertyWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

            // A null result counts as cancel and changes nothing.
            if (propertyWindow.ShowDialog() ?? false) {
                var wasModified = false;

                // need to update on the server if things were added / removed
                metadataCols = new List<LocalizedItem>(); // final list of metadata columns
                // Selected fields that are not defined property columns.
                var updatedMetaCols = new List<LocalizedItem>();
                // Any selected field not among the defined property columns is treated as
                // metadata, so custom columns can be enabled. A missing localized name falls back
                // to the raw name.
                foreach (var item in propertyWindow.SelectedFields) {
                    // want to ensure that custom columns can be displayed!
                    if (!view.Columns.DefinedPropertyColumns.Contains(item.Name.ToString())) {
                        if (string.IsNullOrEmpty(item.LocalizedName))
                            item.LocalizedName = item.Name.ToString();
                        updatedMetaCols.Add(item);
                    }
                }

                // Metadata columns that were enabled but are no longer selected are collected for
                // disabling.
                foreach (var col in view.Columns.EnabledMetadataColumns) {
                    // A local copy keeps the lambda below from capturing the loop variable.
                    var item = col;
                    // E.g. enabled metadata {A, B} with selection {B, C} gives updatedMetaCols {B,
                    // C} and this list {A}.
                    if (updatedMetaCols.All(a => a.Name.ToString() != item.Name.ToString())) {
                        if (string.IsNullOrEmpty(item.LocalizedName))
                            item.LocalizedName = item.Name.ToString();
                        metadataCols.Add(item);
                    }
                }

                // Changed if any column was dropped or the selected metadata count differs from
                // the enabled count.
                wasModified = metadataCols.Count() > 0 || (!(updatedMetaCols.Count() == view.Columns.EnabledMetadataColumns.Length));

                // Disables dropped metadata columns first, then enables each selected one.
                UpdateViewMetadataColumns(view, updatedMetaCols, metadataCols);

                // lets get all the fields in as strings
                var addPropCols = new List<string>();
                // Enabled property columns that are no longer selected.
                var removePropCols = new List<string>();

                // Only selected names that are defined property columns count as property columns.
                foreach (var selectedField in propertyWindow.SelectedFields) {
                    if (view.Columns.DefinedPropertyColumns.Contains(selectedField.Name.ToString()))
                        addPropCols.Add(selectedField.Name.ToString());
                }

                // E.g. enabled {Status, Owner} with only Status selected puts Owner here.
                foreach (var col in view.Columns.EnabledPropertyColumns) {
                    if (!addPropCols.Contains(col))
                        removePropCols.Add(col);
                }

                wasModified = (wasModified || removePropCols.Count() > 0 || (!(addPropCols.Count() == (view.Columns.EnabledPropertyColumns.Count()-1)))); // -1 for namelongname which isn't managed the same way (for now...)

                // Disables removed property columns first, then enables the selected ones.
                UpdateViewPropertyColumns(view, addPropCols, removePropCols);
                // An earlier modification is never cleared here; the flag only turns on.
                view.Modified = view.Modified || wasModified;
            }
        }

        /// <summary>
        /// Disables before enabling, so a column in both lists ends up enabled.
        /// </summary>
        private static void UpdateViewMetadataColumns(ITabView view, IEnumerable<LocalizedItem> addMetaColumns, IEnumerable<LocalizedItem> removeMetaColumns) {
            // Reset the columns being displayed
            foreach (var metaCol in removeMetaColumns) {
                // Metadata columns are disabled by their LocalizedItem.
                view.Columns.DisableColumn(metaCol);
            }

            foreach (var metaCol in addMetaColumns) {
                // Metadata columns need the view's metadata storage to enable; property columns do
                // not.
                view.Columns.EnableColumn(metaCol, view.LocalServer.MetaDataStorage);
            }
        }

        /// <summary>
        /// Property columns are handled by name string, unlike metadata columns.
        /// </summary>
        private void UpdateViewPropertyColumns(ITabView view, List<string> addPropColumns, List<string> removePropColumns) {
            // Reset the columns being displayed
            foreach (var metaCol in removePropColumns) {
                // Disabled before the enables, as with metadata columns.
                view.Columns.DisableColumn(metaCol);
            }

            foreach (var propCol in addPropColumns) {
                // Columns already enabled are passed again; the view decides what that does.
                view.Columns.EnableColumn(propCol);
            }
        }

        /// <summary>
        /// One grid row for a single player setting, applied across all selected player records.
        /// Shows null when the records differ.
        /// </summary>
        private sealed class PlayerIDPropertyItem : EditPropertyItem {
            /// <summary>
            /// Which record field this row reads and writes; the sibling lookups match on it.
            /// </summary>
            public PlayerIdPropertySettings Setting { get; private set; }

            /// <summary>
            /// playerRecs are the clones shared by every row of the dialog, and allEditors is the
            /// dialog's shared row list.
            /// </summary>
            public PlayerIDPropertyItem(List<PlayerIDRecord> playerRecs, PlayerIdPropertySettings setting, List<EditPropertyItem> allEditors) {
                _playerRecs = playerRecs;
                _editors = allEditors;
                Setting = setting;
                // Settings missing from this switch keep the base Name and Editor; a template that
                // cannot be found or is not a DataTemplate leaves Editor null.
                switch (Setting) {
                case PlayerIdPropertySettings.PlayerName:
                    Name = Properties.Resources.Name;
                    Editor = ControlResourceHelper.Resources["StringEditor"] as System.Windows.DataTemplate;
                    break;
                case PlayerIdPropertySettings.UseMonitor:
                    Name = Properties.Resources.UseMonitor;
                    Editor = ControlResourceHelper.Resources["BooleanEditor"] as System.Windows.DataTemplate;
                    break;
                case PlayerIdPropertySettings.Logging:
                    Name = Properties.Resources.Logging;
                    Editor = ControlResourceHelper.Resources["BooleanEditor"] as System.Windows.DataTemplate;
                    break;
                case PlayerIdPropertySettings.DisconnectedIndicator:
                    Name = Properties.Resources.DisconnectedIndicator;
                    Editor = ControlResourceHelper.Resources["BooleanEditor"] as System.Windows.DataTemplate;
                    break;
                case PlayerIdPropertySettings.Top:
                    Name = Properties.Resources.Top;
                    Editor = ControlResourceHelper.Resources["IntEditor"] as System.Windows.DataTemplate;
                    break;
                case PlayerIdPropertySettings.Left:
                    Name = Properties.Resources.Left;
                    Editor = ControlResourceHelper.Resources["IntEditor"] as System.Windows.DataTemplate;
                    break;
                case PlayerIdPropertySettings.Width:
                    Name = Properties.Resources.Width;
                    Editor = PlayerManagerResourceHelper.EditorResources["SizeEditor"] as System.Windows.DataTemplate;
                    break;
                case PlayerIdPropertySettings.Height:
                    Name = Properties.Resources.Height;
                    Editor = PlayerManagerResourceHelper.EditorResources["SizeEditor"] as System.Windows.DataTemplate;
                    break;
                case PlayerIdPropertySettings.ColumnOffset:
                    Name = Properties.Resources.ColumnOffset;
                    Editor = PlayerManagerResourceHelper.EditorResources["ColumnOffsetEditor"] as System.Windows.DataTemplate;
                    break;
                case PlayerIdPropertySettings.RowOffset:
                    Name = Properties.Resources.RowOffset;
                    Editor = PlayerManagerResourceHelper.EditorResources["RowOffsetEditor"] as System.Windows.DataTemplate;
                    break;
                case PlayerIdPropertySettings.SheetOffset:
                    Name = Properties.Resources.SheetOffset;
                    Editor = PlayerManagerResourceHelper.EditorResources["SheetOffsetEditor"] as System.Windows.DataTemplate;
                    break;
                case PlayerIdPropertySettings.WindowStyle:
                    Name = Properties.Resources.WindowStyle;
                    Editor = PlayerManagerResourceHelper.EditorResources["WindowStyleEditor"] as System.Windows.DataTemplate;
                    break;
                case PlayerIdPropertySettings.WindowState:
                    Name = Properties.Resources.WindowState;
                    Editor = PlayerManagerResourceHelper.EditorResources["WindowStateEditor"] as System.Windows.DataTemplate;
                    break;
                case PlayerIdPropertySettings.WindowLock:
                    Name = Properties.Resources.WindowLock;
                    Editor = PlayerManagerResourceHelper.EditorResources["PlayerWindowLockEditor"] as System.Windows.DataTemplate;
                    break;
                case PlayerIdPropertySettings.MouseCursor:
                    Name = Properties.Resources.MouseCursor;
                    Editor = PlayerManagerResourceHelper.EditorResources["PlayerMouseCursorEditor"] as System.Windows.DataTemplate;
                    break;
                case PlayerIdPropertySettings.UseDataPipeLocalData:
                    Name = Properties.Resources.UseDataPipeLocalDataDialog;
                    Editor = PlayerManagerResourceHelper.EditorResources["UseDataPipeLocalEditor"] as System.Windows.DataTemplate;
                    break;
                case PlayerIdPropertySettings.ClientIdentifier:
                    Name = Properties.Resources.ClientIdentifier;
                    Editor = ControlResourceHelper.Resources["StringEditor"] as System.Windows.DataTemplate;
                    break;
                case PlayerIdPropertySettings.PrimaryDataPipeServerIp:
                    Name = Properties.Resources.DP3IP;
                    Editor = ControlResourceHelper.Resources["StringEditor"] as System.Windows.DataTemplate;
                    break;
                case PlayerIdPropertySettings.PrimaryDataPipePort:
                    Name = Properties.Resources.DP3Port;
                    Editor = ControlResourceHelper.Resources["PortEditor"] as System.Windows.DataTemplate;
                    break;
                case PlayerIdPropertySettings.UseSecondaryDataPipeServer:
                    Name = Properties.Resources.UseSecondaryDataPipeServerDialog;
                    Editor = ControlResourceHelper.Resources["BooleanEditor"] as System.Windows.DataTemplate;
                    break;
                case PlayerIdPropertySettings.SecondaryDataPipeServerIp:
                    Name = Properties.Resources.DP3IP;
                    Editor = ControlResourceHelper.Resources["StringEditor"] as System.Windows.DataTemplate;
                    break;
                case PlayerIdPropertySettings.SecondaryDataPipePort:
                    Name = Properties.Resources.DP3Port;
                    Editor = ControlResourceHelper.Resources["PortEditor"] as System.Windows.DataTemplate;
                    break;
                case PlayerIdPropertySettings.ScriptTaskExecutionEnabled:
                    Name = Properties.Resources.ScriptTaskExecutionEnabled;
                    Editor = ControlResourceHelper.Resources["BooleanEditor"] as System.Windows.DataTemplate;
                    break;
                case PlayerIdPropertySettings.ScriptTasks:
                    Name = Properties.Resources.ScriptTasks;
                    Editor = LocalResourceHelper.Resources["ScriptTasksEditor"] as System.Windows.DataTemplate;
                    break;
                case PlayerIdPropertySettings.TransmissionSchedule:
                    Name = Properties.Resources.Schedule;
                    Editor = LocalResourceHelper.Resources["TransmissionScheduleEditor"] as System.Windows.DataTemplate;
                    break;
                case PlayerIdPropertySettings.SpotContentSchedulePath:
                    Name = PlayerViewResources.ApplicationColumnsEnum_SpotContentSchedulePath;
                    Editor = LocalResourceHelper.Resources["SpotContentSchedulePathEditor"] as System.Windows.DataTemplate;
                    break;
                case PlayerIdPropertySettings.SpotContentInterrupt:
                    Name = PlayerViewResources.ApplicationColumnsEnum_SpotContentInterrupt;
                    Editor = PlayerManagerResourceHelper.EditorResources["SpotContentInterruptEditor"] as System.Windows.DataTemplate;
                    break;
                case PlayerIdPropertySettings.LogServer:
                    Name = Properties.Resources.UseLogServerDialog;
                    Editor = LocalResourceHelper.Resources["LogServerSelectEditor"] as System.Windows.DataTemplate;
                    break;
                }
                // Registration comes before Initialize, so the editor is already in the shared
                // list while its first value loads.
                allEditors.Add(this);
                // Loads the first value through GetSourceValue, which for window state already
                // sets the enable state of rows that exist.
                Initialize();
            }

            /// <summary>
            /// Updates dependent rows from this row's value. Only the window state and the two
            /// server toggles have dependents.
            /// </summary>
            public void RefreshStates() {
                // A mixed row has a null value and changes no siblings.
                if (Value != null) {
                    switch (Setting) {
                    case PlayerIdPropertySettings.WindowState:
                        // The row holds a boxed WindowState, unboxed here to its number.
                        UpdateWindowPropertyEnabled((int)Value);
                        break;
                    case PlayerIdPropertySettings.UseDataPipeLocalData:
                        if (Value != null && IsEnabled) {
                            //Only found if either the main window is a player manager or the player id view was already initialized.
                            var state = (bool)Value;
                            // Turning local data on or off also turns on or off the identifier,
                            // primary server and secondary toggle rows.
                            EnableDisableEditor(_editors, PlayerIdPropertySettings.ClientIdentifier, state);
                            EnableDisableEditor(_editors, PlayerIdPropertySettings.PrimaryDataPipePort, state);
                            EnableDisableEditor(_editors, PlayerIdPropertySettings.PrimaryDataPipeServerIp, state);
                            EnableDisableEditor(_editors, PlayerIdPropertySettings.UseSecondaryDataPipeServer, state);
                            // The secondary port and address follow both toggles, not just local
                            // data.
                            FindAndUpdateSecondaryEditorState(state);
                        }
                        break;
                    case PlayerIdPropertySettings.UseSecondaryDataPipeServer:
                        if (Value != null && IsEnabled) {
                            //Only found if either the main window is a player manager or the player id view was already initialized.
                            var state = (bool)Value;
                            // Only the secondary toggle is checked here; local data is applied
                            // when its own row refreshes.
                            EnableDisableEditor(_editors, PlayerIdPropertySettings.SecondaryDataPipePort, state);
                            EnableDisableEditor(_editors, PlayerIdPropertySettings.SecondaryDataPipeServerIp, state);
                        }
                        break;
                    }
                }
            }

            /// <summary>
            /// Writes the value to every record. A null value is ignored, so an untouched mixed row
            /// leaves records as they are. Exceptions are logged to trace, not thrown.
            /// </summary>
            protected override void CommitSourceValue(object value) {
                // A null row value or no records leaves everything untouched.
                if (value == null || _playerRecs == null) return;

                // Numeric settings use intValue; a value that is neither double nor int leaves it
                // 0.
                var intValue = 0;
                // Numeric editors may supply double; it is truncated toward zero, e.g. 12.7 gives
                // 12.
                if (value is double) {
                    intValue = (int)(double)value;
                }
                else if (value is int) {
                    intValue = (int)value;
                }
                // Any throw stops the remaining records of this setting and is traced.
                try {
                    switch (Setting) {
                    case PlayerIdPropertySettings.PlayerName:
                        foreach (var playRec in _playerRecs) {
                            playRec.PlayerName = (value as string);
                        }
                        break;
                    case PlayerIdPropertySettings.WindowState:
                        // Unboxing needs a boxed WindowState or int; another type throws and is
                        // traced.
                        var winState = (System.Windows.WindowState)value;
                        foreach (var playRec in _playerRecs) {
                            playRec.WindowState = (int)winState;
                        }
                        break;
                    case PlayerIdPropertySettings.WindowStyle:
                        // Same unboxing rule as the window state.
                        var winStyle = (System.Windows.WindowStyle)value;
                        foreach (var playRec in _playerRecs) {
                            playRec.WindowStyle = (int)winStyle;
                        }
                        break;
                    case PlayerIdPropertySettings.Top:
                        foreach (var playRec in _playerRecs) {
                            // Position, size and offsets all take the truncated intValue, e.g.
                            // 12.7 becomes 12.
                            playRec.Top = intValue;
                        }
                        break;
                    case PlayerIdPropertySettings.Left:
                        foreach (var playRec in _playerRecs) {
                            playRec.Left = intValue;
                        }
                        break;
                    case PlayerIdPropertySettings.Height:
                        foreach (var playRec in _playerRecs) {
                            playRec.Height = intValue;
                        }
                        break;
                    case PlayerIdPropertySettings.Width:
                        foreach (var playRec in _playerRecs) {
                            playRec.Width = intValue;
                        }
                        break;
                    case PlayerIdPropertySettings.RowOffset:
                        foreach (var playRec in _playerRecs) {
                            playRec.RowOffset = intValue;
                        }
                        break;
                    case PlayerIdPropertySettings.ColumnOffset:
                        foreach (var playRec in _playerRecs) {
                            playRec.ColumnOffset = intValue;
                        }
                        break;
                    case PlayerIdPropertySettings.SheetOffset:
                        foreach (var playRec in _playerRecs) {
                            playRec.SheetOffset = intValue;
                        }
                        break;
                    case PlayerIdPropertySettings.Logging:
                        foreach (var playRec in _playerRecs) {
                            // Boolean settings cast directly; a non-bool value throws before any
                            // record changes.
                            playRec.Logging = (bool)value;
                        }
                        break;
                    case PlayerIdPropertySettings.UseMonitor:
                        foreach (var playRec in _playerRecs) {
                            playRec.UseMonitor = (bool)value;
                        }
                        break;
                    case PlayerIdPropertySettings.DisconnectedIndicator:
                        foreach (var playRec in _playerRecs) {
                            playRec.DisconnectedIndicator = (bool)value;
                        }
                        break;
                    case PlayerIdPropertySettings.WindowLock:
                        foreach (var playRec in _playerRecs) {
                            // The lock and cursor rows load as int and commit through intValue.
                            playRec.WindowLock = intValue;
                        }
                        break;
                    case PlayerIdPropertySettings.MouseCursor:
                        foreach (var playRec in _playerRecs) {
                            playRec.MouseCursor = intValue;
                        }
                        break;
                    case PlayerIdPropertySettings.UseDataPipeLocalData:
                        foreach (var playRec in _playerRecs) {
                            playRec.UseDataPipeLocalData = (bool)value;
                        }
                        break;
                    case PlayerIdPropertySettings.ClientIdentifier:
                        foreach (var playRec in _playerRecs) {
                            playRec.ClientIdentifier = (value as string);
                        }
                        break;
                    case PlayerIdPropertySettings.PrimaryDataPipeServerIp:
                        foreach (var playRec in _playerRecs) {
                            playRec.PrimaryDataPipeServerIp = (value as string);
                        }
                        break;
                    case PlayerIdPropertySettings.PrimaryDataPipePort:
                        foreach (var playRec in _playerRecs) {
                            playRec.PrimaryDataPipePort = intValue;
                        }
                        break;
                    case PlayerIdPropertySettings.UseSecondaryDataPipeServer:
                        foreach (var playRec in _playerRecs) {
                            playRec.UseSecondaryDataPipeServer = (bool)value;
                        }
                        break;
                    case PlayerIdPropertySettings.SecondaryDataPipeServerIp:
                        foreach (var playRec in _playerRecs) {
                            playRec.SecondaryDataPipeServerIp = (value as string);
                        }
                        break;
                    case PlayerIdPropertySettings.SecondaryDataPipePort:
                        foreach (var playRec in _playerRecs) {
                            playRec.SecondaryDataPipePort = intValue;
                        }
                        break;
                    case PlayerIdPropertySettings.ScriptTaskExecutionEnabled:
                        foreach (var playRec in _playerRecs) {
                            playRec.ScriptTaskExecutionEnabled = (bool)value;
                        }
                        break;
                    case PlayerIdPropertySettings.ScriptTasks:
                        foreach (var playRec in _playerRecs) {
                            playRec.ScriptTasks = (string)value;
                        }
                        break;
                    case PlayerIdPropertySettings.TransmissionSchedule:
                        foreach (var playRec in _playerRecs) {
                            playRec.TransmissionSchedule = value as string;
                        }
                        break;
                    case PlayerIdPropertySettings.SpotContentInterrupt:
                            // The interrupt row needs a boxed int here; a double throws before any
                            // record changes.
                            var spotContentInterrupt = (int)value;
                            foreach (var playRec in _playerRecs)
                            {
                                playRec.SpotContentInterrupt = spotContentInterrupt;
                            }
                        break;
                    case PlayerIdPropertySettings.SpotContentSchedulePath:
                            // The cast happens once, before the loop, so a wrong type changes no
                            // record.
                            var schedulePath = (string)value;
                            foreach (var playRec in _playerRecs)
                            {
                                playRec.SpotContentSchedulePath = schedulePath;
                            }
                            break;
                    case PlayerIdPropertySettings.LogServer:
                        // The choice is a server name from the shared choice list.
                        var serverChoice = (string)value;
                        foreach (var playRec in _playerRecs) {
                            // The record keeps the log server name only when a path is found for
                            // it; otherwise both become empty.
                            playRec.LogServerPath = LogServersHelper.GetLogServerPath(serverChoice);
                            // E.g. choosing "Main" with a path found keeps "Main"; if
                            // GetLogServerPath gives null or empty, LogServer is cleared too.
                            playRec.LogServer = string.IsNullOrEmpty(playRec.LogServerPath) ? string.Empty : serverChoice;

                            }
                        break;
                    }
                }
                catch (Exception e) {
                    // Failures are only traced; the dialog still treats the commit as done.
                    System.Diagnostics.Trace.WriteLine("Player Manager  Exception when committing SourceValue " + Setting + "   Exception: " + e.Message);
                }
            }

            /// <summary>
            /// Returns the shared value, or null when the records disagree so the grid shows an
            /// indeterminate value. Numeric fields are returned as double for the editors.
            /// </summary>
            protected override object GetSourceValue() {
                // Numeric fields are read into a double so the editors get doubles.
                double doubleValue = 0;
                // Set by the first record; later records are compared with it.
                var valueFound = false;
                // A missing record list shows as a mixed value.
                if (_playerRecs == null) return null;

                switch (Setting) {
                // Every case in this style returns its default when the list is empty, e.g. an
                // empty name rather than null.
                case PlayerIdPropertySettings.PlayerName: {
                    var strValue = string.Empty;
                    foreach (var playRec in _playerRecs) {
                        if (!valueFound) {
                            strValue = playRec.PlayerName;
                            valueFound = true;
                        }
                        else {
                            // Names that differ only by case count as equal.
                            if (string.Compare(strValue, playRec.PlayerName, StringComparison.OrdinalIgnoreCase) != 0) {
                                return null;
                            }
                        }
                    }
                    // The first record's name is shown, e.g. "Lobby" and "LOBBY" show "Lobby",
                    // which a commit then writes to both.
                    return strValue;
                }
                // Booleans compare exactly; an empty list gives false.
                case PlayerIdPropertySettings.UseMonitor: {
                    var boolValue = false;
                    foreach (var playRec in _playerRecs) {
                        if (!valueFound) {
                            boolValue = playRec.UseMonitor;
                            valueFound = true;
                        }
                        else {
                            if (boolValue != playRec.UseMonitor) {
                                return null;
                            }
                        }
                    }
                    return boolValue;
                }
                case PlayerIdPropertySettings.WindowState: {
                    var wState = 0;
                    // Repeats the list check already made above, so it never triggers here.
                    if (_playerRecs == null) return null;
                    foreach (var playRec in _playerRecs) {
                        if (!valueFound) {
                            wState = playRec.WindowState;
                            valueFound = true;
                        }
                        else {
                            if (wState != playRec.WindowState) {
                                // A mixed window state enables the position and size rows as if
                                // state were 0.
                                UpdateWindowPropertyEnabled(0);
                                return null;
                            }
                        }
                    }
                    // Reading the value also sets sibling states, e.g. state 2 disables style,
                    // position and size.
                    UpdateWindowPropertyEnabled(wState);
                    // Returned as the enum, matching the cast the commit expects.
                    return (System.Windows.WindowState)wState;
                }
                case PlayerIdPropertySettings.Logging: {
                    var boolValue = false;
                    foreach (var playRec in _playerRecs) {
                        if (!valueFound) {
                            boolValue = playRec.Logging;
                            valueFound = true;
                        }
                        else {
                            if (boolValue != playRec.Logging) {
                                return null;
                            }
                        }
                    }
                    return boolValue;
                }
                case PlayerIdPropertySettings.DisconnectedIndicator:
                    {
                        var boolValue = false;
                        foreach (var playRec in _playerRecs)
                        {
                            if (!valueFound)
                            {
                                boolValue = playRec.DisconnectedIndicator;
                                valueFound = true;
                            }
                            else
                            {
                                if (boolValue != playRec.DisconnectedIndicator)
                                {
                                    return null;
                                }
                            }
                        }
                        return boolValue;
                    }
                // An empty list gives 0.0 for the position, size and offset rows.
                case PlayerIdPropertySettings.Top: {
                    foreach (var playRec in _playerRecs) {
                        if (!valueFound) {
                            doubleValue = playRec.Top;
                            valueFound = true;
                        }
                        else {
                            if (doubleValue != playRec.Top) {
                                return null;
                            }
                        }
                    }
                    return doubleValue;
                }
                case PlayerIdPropertySettings.Left: {
                    foreach (var playRec in _playerRecs) {
                        if (!valueFound) {
                            doubleValue = playRec.Left;
                            valueFound = true;
                        }
                        else {
                            if (doubleValue != playRec.Left) {
                                return null;
                            }
                        }
                    }
                    return doubleValue;
                }
                case PlayerIdPropertySettings.Width: {
                    foreach (var playRec in _playerRecs) {
                        if (!valueFound) {
                            doubleValue = playRec.Width;
                            valueFound = true;
                        }
                        else {
                            if (doubleValue != playRec.Width) {
                                return null;
                            }
                        }
                    }
                    return doubleValue;
                }
                case PlayerIdPropertySettings.Height: {
                    foreach (var playRec in _playerRecs) {
                        if (!valueFound) {
                            doubleValue = playRec.Height;
                            valueFound = true;
                        }
                        else {
                            if (doubleValue != playRec.Height) {
                                return null;
                            }
                        }
                    }
                    return doubleValue;
                }
                case PlayerIdPropertySettings.ColumnOffset: {
                    foreach (var playRec in _playerRecs) {
                        if (!valueFound) {
                            doubleValue = playRec.ColumnOffset;
                            valueFound = true;
                        }
                        else {
                            if (doubleValue != playRec.ColumnOffset) {
                                return null;
                            }
                        }
                    }
                    return doubleValue;
                }
                case PlayerIdPropertySettings.RowOffset: {
                    foreach (var playRec in _playerRecs) {
                        if (!valueFound) {
                            doubleValue = playRec.RowOffset;
                            valueFound = true;
                        }
                        else {
                            if (doubleValue != playRec.RowOffset) {
                                return null;
                            }
                        }
                    }
                    return doubleValue;
                }
                case PlayerIdPropertySettings.SheetOffset: {
                    foreach (var playRec in _playerRecs) {
                        if (!valueFound) {
                            doubleValue = playRec.SheetOffset;
                            valueFound = true;
                        }
                        else {
                            if (doubleValue != playRec.SheetOffset) {
                                return null;
                            }
                        }
                    }
                    return doubleValue;
                }
                case PlayerIdPropertySettings.WindowStyle: {
                    var result = 0;
                    foreach (var playRec in _playerRecs) {
                        if (!valueFound) {
                            result = playRec.WindowStyle;
                            valueFound = true;
                        }
                        else {
                            if (result != playRec.WindowStyle) {
                                return null;
                            }
                        }
                    }
                    return (System.Windows.WindowStyle)result;
                }
                // Lock and cursor are returned as int, not widened to double.
                case PlayerIdPropertySettings.WindowLock: {
                    var result = 0;
                    foreach (var playRec in _playerRecs) {
                        if (!valueFound) {
                            result = playRec.WindowLock;
                            valueFound = true;
                        }
                        else {
                            if (result != playRec.WindowLock) {
                                return null;
                            }
                        }
                    }
                    return result;
                }
                case PlayerIdPropertySettings.MouseCursor: {
                    var cursor = 0;
                    foreach (var playRec in _playerRecs) {
                        if (!valueFound) {
                            cursor = playRec.MouseCursor;
                            valueFound = true;
                        }
                        else {
                            if (cursor != playRec.MouseCursor) {
                                return null;
                            }
                        }
                    }
                    return cursor;
                }
                case PlayerIdPropertySettings.UseDataPipeLocalData:
                    // This style returns the first record's value; an empty list makes the
                    // helper's First throw.
                    if (_playerRecs.Count() == 1 || AllPlaysDataTheSame(_playerRecs, PlayerIdPropertySettings.UseDataPipeLocalData)) {
                        return _playerRecs.First().UseDataPipeLocalData;
                    }
                    // Mixed values break out of the switch and return null at the end.
                    break;
                case PlayerIdPropertySettings.ClientIdentifier:
                    if (_playerRecs.Count() == 1 || AllPlaysDataTheSame(_playerRecs, PlayerIdPropertySettings.ClientIdentifier)) {
                        return _playerRecs.First().ClientIdentifier;
                    }
                    break;
                case PlayerIdPropertySettings.PrimaryDataPipeServerIp:
                    if (_playerRecs.Count() == 1 || AllPlaysDataTheSame(_playerRecs, PlayerIdPropertySettings.PrimaryDataPipeServerIp)) {
                        return _playerRecs.First().PrimaryDataPipeServerIp;
                    }
                    break;
                case PlayerIdPropertySettings.PrimaryDataPipePort:
                    if (_playerRecs.Count() == 1 || AllPlaysDataTheSame(_playerRecs, PlayerIdPropertySettings.PrimaryDataPipePort)) {
                        // Ports are widened to double to match the editor type.
                        return (double)_playerRecs.First().PrimaryDataPipePort;
                    }
                    break;
                case PlayerIdPropertySettings.UseSecondaryDataPipeServer:
                    if (_playerRecs.Count() == 1 || AllPlaysDataTheSame(_playerRecs, PlayerIdPropertySettings.UseSecondaryDataPipeServer)) {
                        return _playerRecs.First().UseSecondaryDataPipeServer;
                    }
                    break;
                case PlayerIdPropertySettings.SecondaryDataPipeServerIp:
                    if (_playerRecs.Count() == 1 || AllPlaysDataTheSame(_playerRecs, PlayerIdPropertySettings.SecondaryDataPipeServerIp)) {
                        return _playerRecs.First().SecondaryDataPipeServerIp;
                    }
                    break;
                case PlayerIdPropertySettings.SecondaryDataPipePort:
                    if (_playerRecs.Count() == 1 || AllPlaysDataTheSame(_playerRecs, PlayerIdPropertySettings.SecondaryDataPipePort)) {
                        return (double)_playerRecs.First().SecondaryDataPipePort;
                    }
                    break;
                case PlayerIdPropertySettings.ScriptTaskExecutionEnabled:
                    if (_playerRecs.Count() == 1 || AllPlaysDataTheSame(_playerRecs, PlayerIdPropertySettings.ScriptTaskExecutionEnabled)) {
                        return _playerRecs.First().ScriptTaskExecutionEnabled;
                    }
                    break;
                case PlayerIdPropertySettings.ScriptTasks:
                    if (_playerRecs.Count() == 1 || AllPlaysDataTheSame(_playerRecs, PlayerIdPropertySettings.ScriptTasks)) {
                        return _playerRecs.First().ScriptTasks;
                    }
                    break;
                case PlayerIdPropertySettings.TransmissionSchedule:
                    if (_playerRecs.Count() == 1 || AllPlaysDataTheSame(_playerRecs, PlayerIdPropertySettings.TransmissionSchedule)) {
                        return _playerRecs.First().TransmissionSchedule;
                    }
                    break;
                // Spot schedule paths compare with case, unlike player names.
                case PlayerIdPropertySettings.SpotContentSchedulePath:
                    {
                        var strValue = string.Empty;
                        foreach (var playRec in _playerRecs)
                        {
                            if (!valueFound)
                            {
                                strValue = playRec.SpotContentSchedulePath;
                                valueFound = true;
                            }
                            else
                            {
                                if (strValue != playRec.SpotContentSchedulePath)
                                {
                                    return null;
                                }
                            }
                        }
                        return strValue;
                    }
                // An empty list gives 0, the same value as a mixed one.
                case PlayerIdPropertySettings.SpotContentInterrupt:
                    {
                        var intValue = 0;
                        foreach (var playRec in _playerRecs)
                        {
                            if (!valueFound)
                            {
                                intValue = playRec.SpotContentInterrupt;
                                valueFound = true;
                            }
                            else
                            {
                                if (intValue != playRec.SpotContentInterrupt)
                                {
                                    // Mixed interrupt values show as 0, not null.
                                    return 0;
                                }
                            }
                        }
                        return intValue;
                    }
                // Log server names compare with case; a mixed set shows null.
                case PlayerIdPropertySettings.LogServer:
                    {
                        var strValue = string.Empty;
                        foreach (var playRec in _playerRecs)
                        {
                            if (!valueFound)
                            {
                                strValue = playRec.LogServer;
                                valueFound = true;
                            }
                            else
                            {
                                if (strValue != playRec.LogServer)
                                {
                                    return null;
                                }
                            }
                        }
                        return strValue;
                    }
                }
                // Reached by mixed values and by settings with no case.
                return null;
            }

            /// <summary>
            /// The base handler runs first so RefreshStates reads the new value.
            /// </summary>
            protected override void OnValueChanged(object value) {
                base.OnValueChanged(value);
                // Every edit re-applies dependencies, e.g. unticking local data at once disables
                // the server rows.
                RefreshStates();
            }

            /// <summary>
            /// Requires a non-empty list because First is read. IP addresses compare without regard
            /// to case. Settings not listed return false.
            /// </summary>
            private bool AllPlaysDataTheSame(List<PlayerIDRecord> players, PlayerIdPropertySettings setting) {
                // A null list counts as values that are not all equal.
                if (players == null) return false;
                switch (setting) {
                case PlayerIdPropertySettings.UseDataPipeLocalData:
                    var uldBool = players.First().UseDataPipeLocalData;
                    return players.All(p => p.UseDataPipeLocalData == uldBool);
                case PlayerIdPropertySettings.ClientIdentifier:
                    var cid = players.First().ClientIdentifier;
                    // Identifiers compare exactly, with case.
                    return players.All(p => p.ClientIdentifier == cid);
                case PlayerIdPropertySettings.PrimaryDataPipeServerIp:
                    var pip = players.First().PrimaryDataPipeServerIp;
                    // Addresses compare without case, e.g. "Host-A" equals "host-a".
                    return players.All(p => string.Compare(p.PrimaryDataPipeServerIp, pip, StringComparison.OrdinalIgnoreCase) == 0);
                case PlayerIdPropertySettings.PrimaryDataPipePort:
                    var pp = players.First().PrimaryDataPipePort;
                    return players.All(p => p.PrimaryDataPipePort == pp);
                case PlayerIdPropertySettings.UseSecondaryDataPipeServer:
                    var usc = players.First().UseSecondaryDataPipeServer;
                    return players.All(p => p.UseSecondaryDataPipeServer == usc);
                case PlayerIdPropertySettings.SecondaryDataPipeServerIp:
                    var sip = players.First().SecondaryDataPipeServerIp;
                    return players.All(p => string.Compare(p.SecondaryDataPipeServerIp, sip, StringComparison.OrdinalIgnoreCase) == 0);
                case PlayerIdPropertySettings.SecondaryDataPipePort:
                    var sp = players.First().SecondaryDataPipePort;
                    return players.All(p => p.SecondaryDataPipePort == sp);
                case PlayerIdPropertySettings.ScriptTaskExecutionEnabled:
                    var scriptTasksEnabled = players.First().ScriptTaskExecutionEnabled;
                    return players.All(p => p.ScriptTaskExecutionEnabled == scriptTasksEnabled);
                case PlayerIdPropertySettings.ScriptTasks:
                    var sct = players.First().ScriptTasks;
                    return players.All(p => p.ScriptTasks == sct);
                case PlayerIdPropertySettings.TransmissionSchedule:
                    var trSchedule = players.First().TransmissionSchedule;
                    return players.All(p => p.TransmissionSchedule == trSchedule);
                default:
                    return false;
                }
            }

            /// <summary>
            /// The clones shared by every row of the dialog.
            /// </summary>
            private readonly List<PlayerIDRecord> _playerRecs;
            /// <summary>
            /// The dialog's shared row list, searched for siblings.
            /// </summary>
            private readonly List<EditPropertyItem> _editors;

            /// <summary>
            /// Checks that a row for the setting exists among player rows.
            /// </summary>
            private static bool EditorExists(IEnumerable<EditPropertyItem> properties, PlayerIdPropertySettings setting) {
                return properties.OfType<PlayerIDPropertyItem>().Any(playerProperty => playerProperty.Setting == setting);
            }

            /// <summary>
            /// Missing rows are skipped, so a dialog without some setting still refreshes.
            /// </summary>
            private static void EnableDisableEditor(IEnumerable<EditPropertyItem> editors, PlayerIdPropertySettings setting, bool enabled) {
                // Materializes the sequence once so it is not enumerated twice.
                var iEdit = editors as IList<EditPropertyItem> ?? editors.ToList();
                if (EditorExists(iEdit, setting)) {
                    SetEditorState(iEdit, setting, enabled);
                }
            }

            /// <summary>
            /// Secondary fields are enabled only when local data is on and the secondary toggle is
            /// set; when local data is off they are always disabled.
            /// </summary>
            private void FindAndUpdateSecondaryEditorState(bool enable) {
                if (enable) {
                    // With local data on, the secondary toggle's value decides the state.
                    enable = SecondaryDataPipeServerValue();
                    EnableDisableEditor(_editors, PlayerIdPropertySettings.SecondaryDataPipePort, enable);
                    EnableDisableEditor(_editors, PlayerIdPropertySettings.SecondaryDataPipeServerIp, enable);
                    return;
                }
                // With local data off, the secondary rows are disabled whatever the toggle says.
                EnableDisableEditor(_editors, PlayerIdPropertySettings.SecondaryDataPipePort, false);
                EnableDisableEditor(_editors, PlayerIdPropertySettings.SecondaryDataPipeServerIp, false);
            }

            /// <summary>
            /// Reads the secondary toggle from the sibling editor, falling back to false if it is
            /// missing, null or not a bool.
            /// </summary>
            private bool SecondaryDataPipeServerValue() {
                // A null list returns false without searching.
                if (_editors != null) {
                    foreach (var editor in _editors) {
                        var item = editor as PlayerIDPropertyItem;
                        // A value that is not a bool is caught and the search moves on.
                        try {
                            if (item != null && item.Value != null && item.Setting == PlayerIdPropertySettings.UseSecondaryDataPipeServer)
                                return (bool)item.Value;
                        }
                        catch (Exception) { }
                    }
                }
                // No usable toggle row reads as off.
                return false;
            }

            /// <summary>
            /// Changes only the first matching editor, since each setting has one row per dialog.
            /// </summary>
            private static void SetEditorState(IEnumerable<EditPropertyItem> properties, PlayerIdPropertySettings setting, bool enabled) {
                // Walks the list in order and stops at the first match.
                foreach (var property in properties) {
                    var playerProperty = property as PlayerIDPropertyItem;
                    if (playerProperty != null && playerProperty.Setting == setting) {
                        playerProperty.IsEnabled = enabled;
                        return;
                    }
                }
            }

            /// <summary>
            /// Only window state 0 enables window style, position and size; any other state
            /// disables them.
            /// </summary>
            private void UpdateWindowPropertyEnabled(int state) {
                // State 0 is WindowState.Normal once cast; minimized or maximized disables the
                // window settings.
                var enableWinSettings = state == 0;
                SetEditorState(_editors, PlayerIdPropertySettings.WindowStyle, enableWinSettings);
                SetEditorState(_editors, PlayerIdPropertySettings.Top, enableWinSettings);
                SetEditorState(_editors, PlayerIdPropertySettings.Left, enableWinSettings);
                SetEditorState(_editors, PlayerIdPropertySettings.Width, enableWinSettings);
                SetEditorState(_editors, PlayerIdPropertySettings.Height, enableWinSettings);
            }
        }

        /// <summary>
        /// One grid row for an application setting, applied to all selected applications. Shows
        /// null when they differ.
        /// </summary>
        private sealed class ApplicationPropertyItem : EditPropertyItem {
            /// <summary>
            /// Which application field this row reads and writes.
            /// </summary>
            public ApplicationPropertySettings Setting { get; private set; }

            /// <summary>
            /// players are the selected applications themselves, not clones, so a commit changes
            /// them directly.
            /// </summary>
            public ApplicationPropertyItem(List<MoxieFolderItem> players, ApplicationPropertySettings setting, List<EditPropertyItem> allEditors) {
                _players = players;
                Setting = setting;

                // Rows of the application dialog register in the manager's shared _allEditors
                // list.
                _editors = allEditors;
                switch (Setting) {
                case ApplicationPropertySettings.Name:
                    Name = Properties.Resources.Name;
                    Editor = ControlResourceHelper.Resources["StringEditor"] as System.Windows.DataTemplate;
                    break;
                case ApplicationPropertySettings.UseDataPipeLocalData:
                    Name = Properties.Resources.UseDataPipeLocalDataDialog;
                    Editor = PlayerManagerResourceHelper.EditorResources["UseDataPipeLocalEditor"] as System.Windows.DataTemplate;
                    break;
                case ApplicationPropertySettings.ClientIdentifier:
                    Name = Properties.Resources.ClientIdentifier;
                    Editor = ControlResourceHelper.Resources["StringEditor"] as System.Windows.DataTemplate;
                    break;
                case ApplicationPropertySettings.PrimaryDataPipeServerIp:
                    Name = Properties.Resources.DP3IP;
                    Editor = ControlResourceHelper.Resources["StringEditor"] as System.Windows.DataTemplate;
                    break;
                case ApplicationPropertySettings.PrimaryDataPipePort:
                    Name = Properties.Resources.DP3Port;
                    Editor = ControlResourceHelper.Resources["PortEditor"] as System.Windows.DataTemplate;
                    break;
                case ApplicationPropertySettings.UseSecondaryDataPipeServer:
                    Name = Properties.Resources.UseSecondaryDataPipeServerDialog;
                    Editor = ControlResourceHelper.Resources["BooleanEditor"] as System.Windows.DataTemplate;
                    break;
                case ApplicationPropertySettings.SecondaryDataPipeServerIp:
                    Name = Properties.Resources.DP3IP;
                    Editor = ControlResourceHelper.Resources["StringEditor"] as System.Windows.DataTemplate;
                    break;
                case ApplicationPropertySettings.SecondaryDataPipePort:
                    Name = Properties.Resources.DP3Port;
                    Editor = ControlResourceHelper.Resources["PortEditor"] as System.Windows.DataTemplate;
                    break;
                case ApplicationPropertySettings.ScriptTaskExecutionEnabled:
                    Name = Properties.Resources.ScriptTaskExecutionEnabled;
                    Editor = ControlResourceHelper.Resources["BooleanEditor"] as System.Windows.DataTemplate;
                    break;
                case ApplicationPropertySettings.TransmissionSchedule:
                    Name = Properties.Resources.Schedule;
                    Editor = LocalResourceHelper.Resources["TransmissionScheduleEditor"] as System.Windows.DataTemplate;
                    break;
                case ApplicationPropertySettings.LogServerSelect:
                    Name = Properties.Resources.UseLogServerDialog;
                    Editor = LocalResourceHelper.Resources["LogServerSelectEditor"] as System.Windows.DataTemplate;
                    break;
                }

                // Unlike player rows, the value loads before this row joins the shared list.
                Initialize();
                // Registered after Initialize, the reverse of PlayerIDPropertyItem's order.
                allEditors.Add(this);
            }

            /// <summary>
            /// Only the two toggle rows have dependents; other settings do nothing here.
            /// </summary>
            public void RefreshStates() {
                switch (Setting) {
                case ApplicationPropertySettings.UseDataPipeLocalData:
                    if (Value != null && IsEnabled) // Only found if either the main window is a local data options or the player id view was already initialized.
                    {
                        var state = (bool)Value;
                        EnableDisableEditor(_editors, ApplicationPropertySettings.ClientIdentifier, state);
                        EnableDisableEditor(_editors, ApplicationPropertySettings.PrimaryDataPipePort, state);
                        EnableDisableEditor(_editors, ApplicationPropertySettings.PrimaryDataPipeServerIp, state);
                        EnableDisableEditor(_editors, ApplicationPropertySettings.UseSecondaryDataPipeServer, state);
                        // The secondary rows also depend on the secondary toggle's value.
                        FindAndUpdateSecondaryEditorState(state);
                    }
                    break;
                case ApplicationPropertySettings.UseSecondaryDataPipeServer:
                    // Secondary port and address follow this toggle.
                    if (Value != null && IsEnabled) // Only found if either the main window is a player manager or the player id view was already initialized.
                    {
                        var state = (bool)Value;
                        EnableDisableEditor(_editors, ApplicationPropertySettings.SecondaryDataPipePort, state);
                        EnableDisableEditor(_editors, ApplicationPropertySettings.SecondaryDataPipeServerIp, state);
                    }
                    break;
                }
            }

            protected override void CommitSourceValue(object value) {
                // A null value means mixed and untouched, so nothing is written.
                if (value == null || _players == null) return;
                try {
                    switch (Setting) {
                    case ApplicationPropertySettings.Name:
                        if (_players != null) {
                            // E.g. one player station with one other application shows the name
                            // row, but OK renames only the other.
                            foreach (var dc in _players) {
                                // Player station names are never changed from this dialog.
                                if (dc.ApplicationId != Daltemex.Common.KnownMoxieFullTrustApps.KnownMoxieApp.KnownMoxieApp_PlayerStation)
                                    dc.Name = (value as string);
                            }
                        }
                        break;
                    case ApplicationPropertySettings.UseDataPipeLocalData:
                        if (_players != null) {
                            foreach (var dc in _players) {
                                // Booleans cast directly; a non-bool throws and is traced.
                                dc.UseDataPipeLocalData = (bool)value;
                            }
                        }
                        break;
                    case ApplicationPropertySettings.ClientIdentifier:
                        if (_players != null) {
                            foreach (var dc in _players) {
                                dc.ClientIdentifier = (value as string);
                            }
                        }
                        break;
                    case ApplicationPropertySettings.PrimaryDataPipeServerIp:
                        if (_players != null) {
                            foreach (var dc in _players) {
                                dc.PrimaryDataPipeServerIp = (value as string);
                            }
                        }
                        break;
                    case ApplicationPropertySettings.PrimaryDataPipePort:
                        if (_players != null) {
                            foreach (var dc in _players) {
                                // Ports are stored as double here, so the value must arrive as
                                // double or the cast fails and the change is logged and skipped.
                                dc.PrimaryDataPipePort = (double)value;
                            }
                        }
                        break;
                    case ApplicationPropertySettings.UseSecondaryDataPipeServer:
                        if (_players != null) {
                            foreach (var dc in _players) {
                                dc.UseSecondaryDataPipeServer = (bool)value;
                            }
                        }
                        break;
                    case ApplicationPropertySettings.SecondaryDataPipeServerIp:
                        if (_players != null) {
                            foreach (var dc in _players) {
                                dc.SecondaryDataPipeServerIp = (value as string);
                            }
                        }
                        break;
                    case ApplicationPropertySettings.SecondaryDataPipePort:
                        if (_players != null) {
                            foreach (var dc in _players) {
                                dc.SecondaryDataPipePort = (double)value;
                            }
                        }
                        break;
                    case ApplicationPropertySettings.ScriptTaskExecutionEnabled:
                        if (_players != null) {
                            foreach (var dc in _players) {
                                dc.ScriptTaskExecutionEnabled = (bool)value;
                            }
                        }
                        break;
                    case ApplicationPropertySettings.TransmissionSchedule:
                        if (_players != null) {
                            foreach (var dc in _players) {
                                // An empty string from the clear command writes an empty schedule.
                                dc.TransmissionSchedule = (value as string);
                            }
                        }
                        break;
                    case ApplicationPropertySettings.LogServerSelect:
                        if (_players != null) {
                            foreach (var dc in _players) {
                                // Stores the chosen name as is, without the path lookup the player
                                // row does.
                                dc.LogServer = (value as string);
                            }
                        }
                        break;
                    }
                }
                catch (Exception e) {
                    // Failures are only traced; the other rows still commit.
                    System.Diagnostics.Trace.WriteLine("Player Manager  Exception when committing SourceValue " + Setting + "   Exception: " + e.Message);
                }
            }

            /// <summary>
            /// Returns the shared value, or null when the applications differ.
            /// </summary>
            protected override object GetSourceValue() {
                switch (Setting) {
                case ApplicationPropertySettings.Name:
                    // An empty list fails at First; the dialog always passes a selection.
                    if (_players.Count() == 1 || AllPlaysDataTheSame(_players, ApplicationPropertySettings.Name)) {
                        return _players.First().Name;
                    }
                    break;
                case ApplicationPropertySettings.UseDataPipeLocalData:
                    if (_players.Count() == 1 || AllPlaysDataTheSame(_players, ApplicationPropertySettings.UseDataPipeLocalData)) {
                        return _players.First().UseDataPipeLocalData;
                    }
                    break;
                case ApplicationPropertySettings.ClientIdentifier:
                    // A single application is shown without comparing.
                    if ( _players.Count() == 1 || AllPlaysDataTheSame(_players, ApplicationPropertySettings.ClientIdentifier)) {
                        
                        // A null identifier is shown as empty text.
                        return _players.First().ClientIdentifier != null ? _players.First().ClientIdentifier : string.Empty;
                    }
                    break;
                case ApplicationPropertySettings.PrimaryDataPipeServerIp:
                    if (_players.Count() == 1 || AllPlaysDataTheSame(_players, ApplicationPropertySettings.PrimaryDataPipeServerIp)) {
                        return _players.First().PrimaryDataPipeServerIp;
                    }
                    break;
                case ApplicationPropertySettings.PrimaryDataPipePort:
                    // Returned without widening, since the stored port is already a double.
                    if (_players.Count() == 1 || AllPlaysDataTheSame(_players, ApplicationPropertySettings.PrimaryDataPipePort)) {
                        return _players.First().PrimaryDataPipePort;
                    }
                    break;
                case ApplicationPropertySettings.UseSecondaryDataPipeServer:
                    if (_players.Count() == 1 || AllPlaysDataTheSame(_players, ApplicationPropertySettings.UseSecondaryDataPipeServer)) {
                        return _players.First().UseSecondaryDataPipeServer;
                    }
                    break;
                case ApplicationPropertySettings.SecondaryDataPipeServerIp:
                    if (_players.Count() == 1 || AllPlaysDataTheSame(_players, ApplicationPropertySettings.SecondaryDataPipeServerIp)) {
                        return _players.First().SecondaryDataPipeServerIp;
                    }
                    break;
                case ApplicationPropertySettings.SecondaryDataPipePort:
                    if (_players.Count() == 1 || AllPlaysDataTheSame(_players, ApplicationPropertySettings.SecondaryDataPipePort)) {
                        return _players.First().SecondaryDataPipePort;
                    }
                    break;
                case ApplicationPropertySettings.ScriptTaskExecutionEnabled:
                    if (_players.Count() == 1 || AllPlaysDataTheSame(_players, ApplicationPropertySettings.ScriptTaskExecutionEnabled)) {
                        return _players.First().ScriptTaskExecutionEnabled;
                    }
                    break;
                case ApplicationPropertySettings.TransmissionSchedule:
                    if (_players.Count() == 1 || AllPlaysDataTheSame(_players, ApplicationPropertySettings.TransmissionSchedule)) {
                        return _players.First().TransmissionSchedule;
                    }
                    break;
                case ApplicationPropertySettings.LogServerSelect:
                    // Log server names compare exactly.
                    if (_players.Count() == 1 || AllPlaysDataTheSame(_players, ApplicationPropertySettings.LogServerSelect)) {
                        return _players.First().LogServer;
                    }
                    break;
                }
                // Mixed values and unlisted settings give null.
                return null;
            }

            /// <summary>
            /// The base handler runs first so RefreshStates sees the new value.
            /// </summary>
            protected override void OnValueChanged(object value) {
                base.OnValueChanged(value);
                RefreshStates();
            }

            /// <summary>
            /// Requires a non-empty list. Names and IP addresses compare without regard to case.
            /// </summary>
            private bool AllPlaysDataTheSame(List<MoxieFolderItem> players, ApplicationPropertySettings setting) {
                // Compares every application with the first.
                switch (setting) {
                case ApplicationPropertySettings.Name:
                    var name = players.First().Name;
                    // Names compare without case, e.g. "Lobby" equals "LOBBY".
                    return players.All(p => string.Compare(p.Name, name, StringComparison.OrdinalIgnoreCase) == 0);
                case ApplicationPropertySettings.UseDataPipeLocalData:
                    var uldBool = players.First().UseDataPipeLocalData;
                    return players.All(p => p.UseDataPipeLocalData == uldBool);
                case ApplicationPropertySettings.ClientIdentifier:
                    var cid = players.First().ClientIdentifier;
                    // Identifiers compare exactly, with case.
                    return players.All(p => p.ClientIdentifier == cid);
                case ApplicationPropertySettings.PrimaryDataPipeServerIp:
                    var pip = players.First().PrimaryDataPipeServerIp;
                    return players.All(p => string.Compare(p.PrimaryDataPipeServerIp, pip, StringComparison.OrdinalIgnoreCase) == 0);
                case ApplicationPropertySettings.PrimaryDataPipePort:
                    var pp = players.First().PrimaryDataPipePort;
                    return players.All(p => p.PrimaryDataPipePort == pp);
                case ApplicationPropertySettings.UseSecondaryDataPipeServer:
                    var usc = players.First().UseSecondaryDataPipeServer;
                    return players.All(p => p.UseSecondaryDataPipeServer == usc);
                case ApplicationPropertySettings.SecondaryDataPipeServerIp:
                    var sip = players.First().SecondaryDataPipeServerIp;
                    return players.All(p => string.Compare(p.SecondaryDataPipeServerIp, sip, StringComparison.OrdinalIgnoreCase) == 0);
                case ApplicationPropertySettings.SecondaryDataPipePort:
                    var sp = players.First().SecondaryDataPipePort;
                    return players.All(p => p.SecondaryDataPipePort == sp);
                case ApplicationPropertySettings.ScriptTaskExecutionEnabled:
                    var scriptTasksEnabled = players.First().ScriptTaskExecutionEnabled;
                    return players.All(p => p.ScriptTaskExecutionEnabled == scriptTasksEnabled);
                case ApplicationPropertySettings.TransmissionSchedule:
                    var trSchedule = players.First().TransmissionSchedule;
                    return players.All(p => p.TransmissionSchedule == trSchedule);
                case ApplicationPropertySettings.LogServerSelect:
                    var logServerChoice = players.First().LogServer;
                    // Log server names compare exactly.
                    return players.All(p => p.LogServer == logServerChoice);
                default:
                    return false;
                }
            }

            /// <summary>
            /// The selected applications, edited directly.
            /// </summary>
            private readonly List<MoxieFolderItem> _players;
            /// <summary>
            /// The shared _allEditors list of the manager.
            /// </summary>
            private readonly List<EditPropertyItem> _editors;

            /// <summary>
            /// Looks for a row of the given setting among application rows only.
            /// </summary>
            private static bool EditorExists(IEnumerable<EditPropertyItem> properties, ApplicationPropertySettings setting) {
                return properties.OfType<ApplicationPropertyItem>().Any(playerProperty => playerProperty.Setting == setting);
            }

            /// <summary>
            /// Missing rows are skipped, as in the player version.
            /// </summary>
            private static void EnableDisableEditor(List<EditPropertyItem> editors, ApplicationPropertySettings setting, bool enabled) {
                if (EditorExists(editors, setting)) {
                    SetEditorState(editors, setting, enabled);
                }
            }

            private void FindAndUpdateSecondaryEditorState(bool enable) {
                if (enable) {
                    // With local data on, the secondary toggle decides.
                    enable = SecondaryDataPipeServerValue();
                    EnableDisableEditor(_editors, ApplicationPropertySettings.SecondaryDataPipePort, enable);
                    EnableDisableEditor(_editors, ApplicationPropertySettings.SecondaryDataPipeServerIp, enable);
                    return;
                }
                EnableDisableEditor(_editors, ApplicationPropertySettings.SecondaryDataPipePort, false);
                EnableDisableEditor(_editors, ApplicationPropertySettings.SecondaryDataPipeServerIp, false);
            }

            /// <summary>
            /// Reads the secondary toggle from the sibling row.
            /// </summary>
            private bool SecondaryDataPipeServerValue() {
                foreach (var editor in _editors) {
                    var item = editor as ApplicationPropertyItem;
                    // A missing or null toggle reads as off.
                    if (item != null && item.Value != null && item.Setting == ApplicationPropertySettings.UseSecondaryDataPipeServer)
                        return (bool)item.Value;
                }
                return false;
            }

            /// <summary>
            /// Changes the first matching row and stops.
            /// </summary>
            private static void SetEditorState(IEnumerable<EditPropertyItem> properties, ApplicationPropertySettings setting, bool enabled) {
                foreach (var property in properties) {
                    var playerProperty = property as ApplicationPropertyItem;
                    if (playerProperty != null && playerProperty.Setting == setting) {
                        playerProperty.IsEnabled = enabled;
                        return;
                    }
                }
            }
        }
    }
}
