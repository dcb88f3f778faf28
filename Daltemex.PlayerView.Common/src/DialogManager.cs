/*
 * Shows the player view's modal dialogs and turns their results into paths, player choices, column
 * sets or committed player settings. Most dialogs go through WindowShowDialog, which keeps a stack
 * of open windows so that each new dialog is owned by the one below it, starting from the main
 * window given to the constructor. The property dialog builds one PlayerPropertyItem per player
 * setting and one MetadataFieldItem per metadata key, and shows them grouped in a PropertyWindow.
 * Only when the user presses OK does it commit every item back to the selected PlayerFolder
 * objects, inside BeginUpdate/EndUpdate brackets. While that window is open, its spot and
 * sync-parent commands read the player lists stored in fields and reuse this class's schedule and
 * player pickers. LocalServer and Connection are set by the caller, and the dialogs that use them
 * expect them to be set first.
 */
namespace Daltemex.PlayerView.Common
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using Infralution.Localization.Wpf;
    using Daltemex.Controls;
    using Daltemex.Controls.Dialogs;
    using Daltemex.Controls.Localization;
    using Daltemex.Data;
    using Daltemex.Module;
    using Daltemex.Tasks.Common;

    public sealed class DialogManager
    {
        /// <summary>
        /// Fixed data-server path returned by LastViewPath; nothing in this class changes it.
        /// </summary>
        private const string _ServerViewPath = @"||Data|Applications|Player Manager|Views";
        /// <summary>
        /// Owners of open dialogs. The bottom entry is the main window from the constructor, and
        /// each WindowShowDialog call pushes and pops exactly one entry, so the stack is never left
        /// empty.
        /// </summary>
        private Stack<Window> _WindowStack;
        /// <summary>
        /// Player lists captured by ShowPlayerPropertiesDialog so that the command handlers of the
        /// open property window can reach them; they keep their last values after that dialog
        /// closes.
        /// </summary>
        private IList<PlayerFolder> _allPlayers;
        private IList<PlayerFolder> _selectedPlayers;
        /// <summary>
        /// Cached values behind LastPlayerPath and LastMediaFolderPath; a null or empty value makes
        /// the matching getter load it again.
        /// </summary>
        private string _LastPlayerPath;
        private string _LastMediaFolderPath;

        /// <summary>
        /// Local backbone server used for the file dialogs, the metadata storage and the
        /// connectivity checks. Several methods dereference it without a null check, so it has to
        /// be set before they are called.
        /// </summary>
        public LocalBackboneServer LocalServer { get; set; }

        /// <summary>
        /// Backbone connection used by the spot-assignment handling to resolve a chosen schedule
        /// path to a data item and read its metadata.
        /// </summary>
        public BackboneConnection Connection { get; set; }

        /// <summary>
        /// Add-in reference handed to most of the file dialogs through their ModuleReference
        /// property.
        /// </summary>
        public AddInBase ModuleRef { get; private set; }

        /// <param name="mainWindow">Main window is passed here to be the owner of opened dialogs</param>
        public DialogManager(Window mainWindow, AddInBase moduleRef)
        {
            // The main window is pushed first so that the first dialog shown through
            // WindowShowDialog gets it as owner. The capacity of 4 is only an initial size; the
            // stack grows if dialogs nest deeper.
            ModuleRef = moduleRef;
            _WindowStack = new Stack<Window>(4);
            _WindowStack.Push(mainWindow);
        }

        /// <summary>
        /// Shows a window modally, owned by whichever dialog is currently on top of the stack. A
        /// dialog opened from inside another one, such as the schedule picker started by the
        /// property window's spot command, therefore gets that dialog as owner instead of the main
        /// window. The pop sits in finally so that an exception from ShowDialog still restores the
        /// stack. The nullable result of ShowDialog is returned unchanged, so callers test for true
        /// explicitly.
        /// </summary>
        private bool? WindowShowDialog(Window window)
        {
            window.Owner = _WindowStack.Peek();
            _WindowStack.Push(window);
            try
            {
                return window.ShowDialog();
            }
            finally
            {
                _WindowStack.Pop();
            }
        }

        #region Open/Save dialog

        /// <summary>
        /// Returns the fixed server view path on every call, unlike LastPlayerPath and
        /// LastMediaFolderPath, which cache and store a value.
        /// </summary>
        public string LastViewPath
        {
            get { return _ServerViewPath; }
        }

        /// <summary>
        /// Opens the view picker under the fixed dialog id; the result rules are those of the
        /// overload below.
        /// </summary>
        public bool OpenViews(out string[] newPaths)
        {
            newPaths = null;
            return OpenViews("PlayerManagerViews", out newPaths);
        }

        /// <summary>
        /// Shows a multi-select open dialog for view files on the data server, with the local file
        /// system also browsable. The id is passed through as the dialog's first constructor
        /// argument, and the same fixed id is used by the parameterless SaveView.
        /// </summary>
        public bool OpenViews(string id, out string[] newPaths)
        {
            FileOpenSaveDialog openDialog = new FileOpenSaveDialog(
                id,
                PlayerViewResources.OpenAPlayerView,
                PlayerViewResources.Open,
                showLocalFileSystem: true,
                isOpenDialog: true,
                localBackboneConnection: LocalServer,
                defaultView: FileOpenSaveDialog.FileViews.FileView);
            // Both the starting directory and the fallback directory are the data server's default
            // views path.
            openDialog.InitialDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Views);
            openDialog.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Views);
            // Because several items may be chosen, the result is taken from SelectedItems rather
            // than from SelectedItemFullName.
            openDialog.AllowMultiSelect = true;
            openDialog.ModuleReference = ModuleRef;
            // The view-file filter is added before the all-files filter.
            openDialog.AddFileFilter(PlayerViewResources.MoxiePlayerView + @"|*.Playerview");
            openDialog.AddFileFilter(PlayerViewResources.AllFiles + @" (*.*)|*.*");

            bool? success = WindowShowDialog(openDialog);
            // A result is accepted when the dialog reports UserFoundItem, whatever ShowDialog
            // returned, or when it returned true with either a full name or at least one selected
            // item. newPaths is always built from SelectedItems, so a result where only
            // SelectedItemFullName is set gives true with an empty array.
            if (openDialog.UserFoundItem || (success == true && (!string.IsNullOrEmpty(openDialog.SelectedItemFullName) || openDialog.SelectedItems.Count > 0)))
            {
                newPaths = openDialog.SelectedItems.ToArray();
                return true;
            }

            // On cancel or an empty selection newPaths is null, so callers must check the return
            // value before they use the array.
            newPaths = null;
            return false;
        }

        /// <summary>
        /// Uses the same fixed dialog id as the parameterless OpenViews.
        /// </summary>
        public bool SaveView(string name, out string saveLocation)
        {
            return SaveView("PlayerManagerViews", name, out saveLocation);
        }

        /// <summary>
        /// Shows a save dialog for a view file and returns the chosen full name. The data server
        /// counts as usable only when it is connected and its SQL state is exactly true; a null SQL
        /// state counts as not connected.
        /// </summary>
        public bool SaveView(string id, string name, out string saveLocation)
        {
            var isDataServerConnected = LocalServer.IsDataServerConnected && LocalServer.IsDataServerSqlConnected == true;
            if (!isDataServerConnected)
            {
                // When the server is not usable, CanNotSaveToDataServer is called with the SQL
                // connection state before the dialog opens. The dialog below is then built with a
                // null backbone connection instead of LocalServer.
                FileOpenSaveDialog.CanNotSaveToDataServer(LocalServer.IsDataServerSqlConnected == true);
            }

            FileOpenSaveDialog saveDialog = new FileOpenSaveDialog(
                id,
                PlayerViewResources.SavePlayerView,
                PlayerViewResources.Save,
                showLocalFileSystem: true,
                isOpenDialog: false,
                localBackboneConnection: isDataServerConnected ? LocalServer : null,
                defaultView: FileOpenSaveDialog.FileViews.FileView);

            // A non-empty name is treated as a locator and split into its directory and its file
            // name, so that the current view's file is preselected.
            if (!string.IsNullOrEmpty(name))
            {
                saveDialog.InitialDirectory = DataPathUtils.GetDirectoryPathFromLocator(name);
                saveDialog.InitialDirectorySelectedItemName = DataPathUtils.GetFileNameFromLocator(name);
            }

            saveDialog.InitialDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Views);
            saveDialog.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Views);

            // The extension is given without a leading dot and matches the *.Playerview filter
            // added below.
            saveDialog.DefaultExtension = "Playerview";

            saveDialog.AddFileFilter(PlayerViewResources.MoxiePlayerView + @"|*.Playerview");
            saveDialog.AddFileFilter(PlayerViewResources.AllFiles + @" (*.*)|*.*");

            bool? success = WindowShowDialog(saveDialog);
            // Unlike OpenViews, UserFoundItem is not consulted here. Only an explicit OK with a
            // non-empty name counts, and saveLocation is null on every other path.
            if (success == true && !string.IsNullOrEmpty(saveDialog.SelectedItemFullName))
            {
                saveLocation = saveDialog.SelectedItemFullName;
                return true;
            }

            saveLocation = null;
            return false;
        }

        #endregion

        #region ShowPlayerPropertiesDialog

        /// <summary>
        /// Builds and shows the property grid for the selected players and writes the edits back
        /// only when the user presses OK. It works for one or many players: each row shows the
        /// players' shared value or null when they differ, and the Name row is added only for a
        /// single player. showSpotGroup selects the spot content group when the window opens.
        /// Afterwards, whether or not the dialog was accepted, SyncParent is cleared on any player
        /// without the AsChild flag.
        /// </summary>
        public void ShowPlayerPropertiesDialog(IList<PlayerFolder> allPlayers, IList<PlayerFolder> selectedPlayers, bool showSpotGroup)
        {
            // Stored for the spot and player-locator command handlers, which run while the window
            // below is open.
            _selectedPlayers = selectedPlayers;
            _allPlayers = allPlayers;
            // This is a deferred query, so every use below reads the UserMetadata of the same
            // selected players again. One MetadataFieldItem is created per distinct key across all
            // players: keys A and B on one player and B and C on another give three metadata rows.
            IEnumerable<MetaDataDictionary> metadataFields = selectedPlayers.Select(p => p.Folder.UserMetadata);
            //collect the metadata fields used on players
            //remove the duplicates
            HashSet<string> uniqueMetaFields = new HashSet<string>(metadataFields.SelectMany(p => p.Keys, (p, key) => key));

            //PropertyItems are the collection for PropertiesGrid.ItemsSource
            ObservableList<PropertyItem> propertyItems = new ObservableList<PropertyItem>();

            //add the metadata to propertyitems
            foreach (string uniqueMetaField in uniqueMetaFields)
                propertyItems.Add(new MetadataFieldItem(metadataFields, uniqueMetaField, LocalServer.MetaDataStorage));


            // Shared registry that every PlayerPropertyItem constructor appends itself to. Rows
            // look each other up in it to enable or disable dependent rows; for example, the
            // SyncState row enables SyncParent.
            List<EditPropertyItem> editors = new List<EditPropertyItem>();
            //add all properties fields to propertyItems
            if (selectedPlayers.Count() == 1)
                propertyItems.Add(new PlayerPropertyItem(selectedPlayers, PlayerSettings.Name, editors));
            // From here on, rows are added for any selection. Within each group they keep this
            // order, since the view has no sort description.
            propertyItems.Add(new PlayerPropertyItem(selectedPlayers, PlayerSettings.RowOffset, editors));
            propertyItems.Add(new PlayerPropertyItem(selectedPlayers, PlayerSettings.ColumnOffset, editors));
            propertyItems.Add(new PlayerPropertyItem(selectedPlayers, PlayerSettings.SheetOffset, editors));
            propertyItems.Add(new PlayerPropertyItem(selectedPlayers, PlayerSettings.WindowState, editors));
            propertyItems.Add(new PlayerPropertyItem(selectedPlayers, PlayerSettings.WindowStyle, editors));
            propertyItems.Add(new PlayerPropertyItem(selectedPlayers, PlayerSettings.Top, editors));
            propertyItems.Add(new PlayerPropertyItem(selectedPlayers, PlayerSettings.Left, editors));
            propertyItems.Add(new PlayerPropertyItem(selectedPlayers, PlayerSettings.Width, editors));
            propertyItems.Add(new PlayerPropertyItem(selectedPlayers, PlayerSettings.Height, editors));
            propertyItems.Add(new PlayerPropertyItem(selectedPlayers, PlayerSettings.AllowDoubleClick, editors));
            propertyItems.Add(new PlayerPropertyItem(selectedPlayers, PlayerSettings.MouseCursor, editors));
            propertyItems.Add(new PlayerPropertyItem(selectedPlayers, PlayerSettings.Logging, editors));
            propertyItems.Add(new PlayerPropertyItem(selectedPlayers, PlayerSettings.Monitor, editors));
            propertyItems.Add(new PlayerPropertyItem(selectedPlayers, PlayerSettings.DisconnectedWaterMark, editors));

            //SyncState determines which setting should be disabled.
            var itemSyncState = new PlayerPropertyItem(selectedPlayers, PlayerSettings.SyncState, editors);
            // Kept in a variable because its enable rules are applied again once every row exists.
            propertyItems.Add(itemSyncState);
            // SyncParent and SyncPort are added after SyncState. The SyncState row enables or
            // disables them through the shared editors list.
            propertyItems.Add(new PlayerPropertyItem(selectedPlayers, PlayerSettings.SyncParent, editors));
            propertyItems.Add(new PlayerPropertyItem(selectedPlayers, PlayerSettings.SyncPort, editors));

            // None of the System rows from here through LogServer, apart from the two spot rows,
            // has a case in CommitSourceValue, so pressing OK never writes them back.
            propertyItems.Add(new PlayerPropertyItem(selectedPlayers, PlayerSettings.ScriptTaskExecutionEnabled, editors));
            propertyItems.Add(new PlayerPropertyItem(selectedPlayers, PlayerSettings.UseDataPipeLocalDataInfo, editors));
            propertyItems.Add(new PlayerPropertyItem(selectedPlayers, PlayerSettings.ClientIdentifier, editors));
            propertyItems.Add(new PlayerPropertyItem(selectedPlayers, PlayerSettings.PrimaryDataPipeServerIp, editors));
            propertyItems.Add(new PlayerPropertyItem(selectedPlayers, PlayerSettings.PrimaryDataPipePort, editors));
            propertyItems.Add(new PlayerPropertyItem(selectedPlayers, PlayerSettings.UseSecondaryDataPipeServer, editors));
            propertyItems.Add(new PlayerPropertyItem(selectedPlayers, PlayerSettings.SecondaryDataPipeServerIp, editors));
            propertyItems.Add(new PlayerPropertyItem(selectedPlayers, PlayerSettings.SecondaryDataPipePort, editors));
            propertyItems.Add(new PlayerPropertyItem(selectedPlayers, PlayerSettings.TransmissionSchedulePath, editors));
            // The spot assign and clear commands change this row. On commit its value is written
            // to each player's Config.SpotSchedule.
            propertyItems.Add(new PlayerPropertyItem(selectedPlayers, PlayerSettings.SpotContentSchedulePath, editors));
            propertyItems.Add(new PlayerPropertyItem(selectedPlayers, PlayerSettings.SpotContentInterrupt, editors));
            propertyItems.Add(new PlayerPropertyItem(selectedPlayers, PlayerSettings.LogServer, editors));

            // Runs after every row is registered. While the SyncState row was being constructed,
            // SyncParent and SyncPort were not yet in editors, so only now can their enabled state
            // follow the shared sync state. A mixed sync state, where Value is null, leaves them
            // unchanged.
            itemSyncState.RefreshStates();

            //group the properties
            ListCollectionView view = new ListCollectionView(propertyItems);
            // Maps each row to a group name. The order of the GroupNames added below fixes the
            // order of the groups in the grid.
            PlayerGroupDescription groupDescription = new PlayerGroupDescription();
            //add group names in order for the grouping on in the grid.
            //this is not dependent on the order of Mappings in the selector
            groupDescription.GroupNames.Add(PlayerViewResources.General);
            groupDescription.GroupNames.Add(PlayerViewResources.SpotContent);
            groupDescription.GroupNames.Add(PlayerViewResources.Syncing);
            groupDescription.GroupNames.Add(MetadataHeaderTemplateSelector.GroupName.Metadata);
            groupDescription.GroupNames.Add(PlayerViewResources.System);
            // If GroupDescriptions is null the call is skipped and the grid shows no groups.
            view.GroupDescriptions?.Add(groupDescription);

            // The window receives the players' names. The plain header template is cleared in
            // favour of a selector that picks the header per group.
            var propertyWindow = new PropertyWindow(selectedPlayers.Select(p => p.Name), false)
            {
                SelectionMode = System.Windows.Controls.SelectionMode.Extended,
                HeaderTemplate = null,
                HeaderTemplateSelector = new MetadataHeaderTemplateSelector()
            };

            // These commands are raised from editor templates inside the grid. Each handler
            // expects the row's PlayerPropertyItem as the command parameter and ignores any other
            // parameter.
            propertyWindow.CommandBindings.Add(new CommandBinding(PlayerCommands.SelectPlayerLocator, this.ExecuteSelectPlayerLocator));
            // Spot assignment and spot removal are both gated by CanExecuteSpot, which requires a
            // connected data server and file cache.
            propertyWindow.CommandBindings.Add(new CommandBinding(PlayerCommands.SpotAssignment, this.ExecuteAssignSpot, this.CanExecuteSpot));
            propertyWindow.CommandBindings.Add(new CommandBinding(PlayerCommands.SpotRemoval, this.ExecuteClearSpot, this.CanExecuteSpot));
            // Lets the window add or change metadata on the same dictionaries that the commit step
            // brackets with BeginUpdate/EndUpdate.
            propertyWindow.EnableMetadataModifications(metadataFields, LocalServer.MetaDataStorage);

            propertyWindow.Properties = view;
            propertyWindow.CopyPasteVisible = true;
            propertyWindow.PropertyTemplateSelector = new DefaultPropertyTemplateSelector();
            propertyWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            propertyWindow.GroupDescriptionTemplate = PermissionedPropertiesResourceHelper.DefaultGroupDescriptionTemplate;

            if (showSpotGroup)
                propertyWindow.SelectedGroupName = PlayerViewResources.SpotContent;

            propertyWindow.Height = 550;
            // Shown through the owner stack, so the dialogs opened by its commands are owned by
            // it. Nothing is written back unless it returns true; on cancel the rows and their
            // edited values are discarded.
            bool? success = WindowShowDialog(propertyWindow);
            if (success == true)
            {
                // All dictionaries are opened for update before any row commits, and they are
                // closed in finally. An exception from Commit or from the signalling therefore
                // still ends every update bracket that was opened.
                try
                {
                    foreach (var selectedPlayer in selectedPlayers)
                        selectedPlayer.Folder.SystemMetadata.BeginUpdate();

                    foreach (MetaDataDictionary metadataField in metadataFields)
                        metadataField.BeginUpdate();

                    // Commit is called on every row, metadata rows included. PlayerPropertyItem
                    // supplies CommitSourceValue, which skips a null value, so rows the user left
                    // mixed keep each player's own value.
                    foreach (PropertyItem p in propertyItems)
                        p.Commit();

                    foreach (PlayerFolder selectedPlayer in selectedPlayers)
                    {
                        // Each player is told that its client configuration changed. This runs
                        // after all rows have committed and while the update brackets are still
                        // open.
                        selectedPlayer.SignalClientConfigWasModified();
                    }
                }
                finally
                {
                    // User metadata is closed before system metadata, the reverse of the order in
                    // which they were opened.
                    foreach (MetaDataDictionary metadataField in metadataFields)
                        metadataField.EndUpdate();

                    foreach (var selectedPlayer in selectedPlayers)
                        selectedPlayer.Folder.SystemMetadata.EndUpdate();
                }
            }
            // Runs even after a cancel. Any player without the AsChild flag gets an empty sync
            // parent, so a parent locator remains only on players that sync as children.
            foreach (PlayerFolder selectedPlayer in selectedPlayers)
            {
                if ((selectedPlayer.SyncState & (int)SyncState.AsChild) != (int)SyncState.AsChild)
                    selectedPlayer.SyncParent = string.Empty;
            }
        }


        /// <summary>
        /// CanExecute of the spot commands. Spot assignment and removal is disabled if
        /// the datapointer is invalid.
        /// </summary>
        private void CanExecuteSpot(object sender, CanExecuteRoutedEventArgs e)
        {
            PlayerPropertyItem item = e.Parameter as PlayerPropertyItem;

            // A missing LocalServer, a disconnected data server, a file-cache state that is null
            // or false, or a parameter that is not a PlayerPropertyItem disables both spot
            // commands.
            e.CanExecute = item != null &&
                           LocalServer != null &&
                           LocalServer.IsDataServerConnected &&
                           LocalServer.IsDataServerFileCacheConnected.HasValue &&
                           LocalServer.IsDataServerFileCacheConnected.Value;

        }

        /// <summary>
        /// ExecuteAssignSpot in property window. User can select a directory where schedules are stored.
        /// </summary>
        private void ExecuteAssignSpot(object sender, ExecutedRoutedEventArgs e)
        {
            string newPath;
            // Lets the user pick a schedule and writes its path into the row passed as parameter.
            // It does so only after checking on the server that the item's Extension metadata
            // equals sched, ignoring case, so a value of SCHED passes.
            PlayerPropertyItem item = e.Parameter as PlayerPropertyItem;

            // Nothing happens if the parameter is not a row or the picker is cancelled.
            // SelectSchedule opens its dialog through the owner stack, so the picker is owned by
            // the property window.
            if (item != null && SelectSchedule(out newPath, true))
            {
                // The chosen path is resolved on Connection. An unresolved or invalid pointer, a
                // result that is not a data item, or a missing Extension entry all fall through to
                // the warning below.
                BackboneDataPointer dp = Connection.ResolvePointer(newPath);
                if (dp != null && dp.IsValid)
                {
                    BackboneDataItem bdi = Connection[dp] as BackboneDataItem;
                    if (bdi != null)
                    {
                        MetaDataField extensionMeta;
                        if (bdi.SystemMetadata.TryGetValue("Extension", out extensionMeta))
                        {
                            string extension = extensionMeta.Value as string;

                            if (String.Compare(extension, "sched", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                // A valid schedule returns here even when no players are stored,
                                // so the warning appears only for a path that failed the checks.
                                if (_allPlayers != null && _allPlayers.Count > 0)
                                {
                                    // The new path stays in the row until the dialog's OK commits
                                    // it to the players.
                                    if (_selectedPlayers != null)
                                    {
                                        //when the value is changed spotgroup expander will be enabled
                                        item.Value = newPath;
                                    }
                                }

                                return;
                            }
                        }
                    }
                }

                // The warning is a Windows Forms message box that shows the rejected path in
                // brackets.
                System.Windows.Forms.MessageBox.Show(string.Format("{0} [{1}] {2}", PlayerViewResources.TheFile, newPath, PlayerViewResources.IsNotAValidScheduleFile), PlayerViewResources.InvalidFileFormat, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
        }


        /// <summary>
        /// ExecuteClearSpot in property window. Spot schedule path is set to empty.
        /// </summary>
        private void ExecuteClearSpot(object sender, ExecutedRoutedEventArgs e)
        {
            // Clears the row to an empty string when players are stored. As with assignment, the
            // players are changed only when the dialog is committed, where the empty path is
            // written to Config.SpotSchedule.
            PlayerPropertyItem item = e.Parameter as PlayerPropertyItem;

            if (item != null && _allPlayers != null && _allPlayers.Count > 0)
            {
                if (_selectedPlayers != null)
                {
                    //when the value is changed spotgroup expander will be expanded automatically
                    item.Value = string.Empty;
                }
            }
        }

        /// <summary>
        /// ExecuteSelectPlayerLocator in property window.  
        /// </summary>
        private void ExecuteSelectPlayerLocator(object sender, ExecutedRoutedEventArgs e)
        {
            // Lets the user choose another player as sync parent and stores that player's
            // BackboneLocator in the row. The candidates come from SelectPlayerNew, which leaves
            // out the players being edited and keeps only those with the AsParent flag.
            PlayerPropertyItem item = e.Parameter as PlayerPropertyItem;

            if (item != null && _allPlayers != null && _allPlayers.Count > 0)
            {
                PlayerFolder folder;
                if (_selectedPlayers != null && SelectPlayerNew(_allPlayers, _selectedPlayers, out folder))
                {
                    item.Value = folder.BackboneLocator;
                }
            }
        }
        #endregion

        #region ShowColumnsSelector

        public void ShowColumnsSelector(PlayersView playersView)
        {
            // The property choices are every ApplicationColumnsEnum value except Name, each paired
            // with its localized text; Name is left out here and also when columns are removed
            // below.
            List<LocalizedItem> fields = Enum.GetValues(typeof(ApplicationColumnsEnum))
                                                .OfType<ApplicationColumnsEnum>()
                                                .Where(p => p != ApplicationColumnsEnum.Name)
                                                .Select(p => new LocalizedItem(p, ResourceEnumConverter.ConvertToString(p))).ToList();
            // Property fields carry an ApplicationColumnsEnum as Name and metadata fields carry a
            // string, and the code below tells the two kinds apart by that type.
            LocalizedItem propertyFieldChoose = new LocalizedItem("Properties", PlayerViewResources.Properties);

            // Sorted with a culture-sensitive comparison of the localized text, so the order
            // follows the display language.
            fields.Sort((x, y) => string.Compare(x.LocalizedName, y.LocalizedName));

            // Get the localized mappings of the User Metadata
            IList<LocalizedItem> mappings = LocalizedMetadata.GetAllMetadataFields(LocalServer.MetaDataStorage);
            LocalizedItem metadataFieldChoose = new LocalizedItem("Metadata", PlayerViewResources.Metadata);

            // The selector lists the metadata mappings and the property fields under their two
            // group items.
            FieldChooserWindow selector = FieldChooser.GetSelectorWindow(metadataFieldChoose, mappings, propertyFieldChoose, fields);

            // Copy and paste is hidden. In the preselection that follows, a property field is
            // matched by its enum value and a metadata field by the text of its Name.
            selector.CopyPasteVisible = false;

            // Get the fields which are currently visible
            selector.SelectedFields = selector.Properties.OfType<SelectorFieldWrapper>()
                                                         .Select(p => new { p, isProperty = p.Field.Name is ApplicationColumnsEnum })
                                                         .Where(pa => (pa.isProperty && playersView.Columns.EnabledPropertyColumns.Contains((ApplicationColumnsEnum)pa.p.Field.Name)) ||
                                                                (!pa.isProperty && playersView.Columns.EnabledMetadataColumns.Any(m => m.Name.ToString() == pa.p.Field.Name.ToString())))
                                                         .Select(a => a.p.Field)
                                                         .ToList();
            selector.Title = PlayerViewResources.SelectColumns;
            // This window is owned by the application's main window and is shown with ShowDialog
            // directly, not through the owner stack.
            selector.Owner = System.Windows.Application.Current.MainWindow;
            selector.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            bool? success = selector.ShowDialog();
            if (success == true)
            {
                // Metadata selections are the fields whose Name is a string. The removals are the
                // enabled metadata columns whose name matches none of them. That remove list is a
                // deferred query, evaluated by Count() and again when UpdateViewMetadataColumns
                // enumerates it, before any metadata column is enabled.
                var addMetaColumns = selector.SelectedFields.Where(s => s.Name is string).ToList();
                var removeMetaColumns = playersView.Columns.EnabledMetadataColumns.Where(c => !addMetaColumns.Any(a => a.Name.ToString() == c.Name.ToString()));

                bool modified = false;
                // Marked as modified when a column is removed or when the number selected differs
                // from the number enabled. For example, with A and B enabled, selecting only B
                // gives one removal; selecting A, B and C gives no removal but 3 against 2.
                modified |= removeMetaColumns.Count() > 0 || addMetaColumns.Count() != playersView.Columns.EnabledMetadataColumns.Length;
                UpdateViewMetadataColumns(playersView, addMetaColumns, removeMetaColumns);

                var addPropColumns = selector.SelectedFields.Where(s => s.Name is ApplicationColumnsEnum).Select(s => (ApplicationColumnsEnum)s.Name).ToList();
                // Get the columns that will need to be removed
                var removePropColumns = playersView.Columns.EnabledPropertyColumns.Where(c => c != ApplicationColumnsEnum.Name && !addPropColumns.Contains(c));

                // EnabledPropertyColumns includes Name, which is never offered, hence the minus
                // one. With Name, Top and Left enabled (length 3) and Top and Left selected, there
                // is no removal and 2 equals 3 - 1, so nothing counts as modified; also selecting
                // Width gives 3 against 2.
                modified |= removePropColumns.Count() > 0 || addPropColumns.Count() != playersView.Columns.EnabledPropertyColumns.Length - 1;
                UpdateViewPropertyColumns(playersView, addPropColumns, removePropColumns);
                // OR-ed in so that a view already marked as modified stays marked even when this
                // selection changed nothing.
                playersView.Modified |= modified;
            }
        }

        /// <summary>
        /// Removed columns are disabled before the selected ones are enabled. The add list holds
        /// every selected column, including ones that were already enabled, so EnableColumn is
        /// called for those again.
        /// </summary>
        private void UpdateViewPropertyColumns(PlayersView playersView, IEnumerable<ApplicationColumnsEnum> addPropColumns, IEnumerable<ApplicationColumnsEnum> removePropColumns)
        {
            foreach (var p in removePropColumns)
                playersView.Columns.DisableColumn(p);

            foreach (var p in addPropColumns)
                playersView.Columns.EnableColumn(p);
        }

        /// <summary>
        /// Same order as for property columns. Metadata columns are enabled together with the
        /// view's metadata storage.
        /// </summary>
        private static void UpdateViewMetadataColumns(PlayersView playersView, IEnumerable<LocalizedItem> addMetaColumns, IEnumerable<LocalizedItem> removeMetaColumns)
        {
            foreach (var p in removeMetaColumns)
                playersView.Columns.DisableColumn(p);

            foreach (var p in addMetaColumns)
                playersView.Columns.EnableColumn(p, playersView.LocalServer.MetaDataStorage);
        }

        #endregion ShowColumnsSelector

        #region Player properties sorter

        /// <summary>
        /// Sorts the collection of player properties so that
        /// the metadata which are attached to the PlayerFolder
        /// are sorted alphabetically
        /// </summary>
        private class AddSorter : IComparer
        {
            public int Compare(object x, object y)
            {
                PlayerPropertyItem xp = x as PlayerPropertyItem;
                PlayerPropertyItem yp = y as PlayerPropertyItem;

                if (x is PlayerPropertyItem && y is MetadataFieldItem)
                    return 1;

                if (y is PlayerPropertyItem && x is MetadataFieldItem)
                    return -1;

                if (xp != null && yp != null)
                    return (int)xp.Setting - (int)yp.Setting;
                
                if (x is MetadataFieldItem && yp != null)
                    return -1;
                
                if (y is MetadataFieldItem && xp != null)
                    return 1;
                
                if (x is MetadataFieldItem && y is MetadataFieldItem)
                    return (x as MetadataFieldItem).Name.CompareTo((y as MetadataFieldItem).Name);

                return 0;
            }
        }
        #endregion


        #region Player properties dialog

        /// <summary>
        /// Puts each grid row into a named group. The returned names are the same strings added to
        /// GroupNames in ShowPlayerPropertiesDialog, which fixes the display order of the groups.
        /// </summary>
        private sealed class PlayerGroupDescription : GroupDescription
        {
            public override object GroupNameFromItem(object item, int level, CultureInfo culture)
            {
                PlayerPropertyItem p = item as PlayerPropertyItem;

                //if item is not the player properties, it must be the metadata
                if (p == null)
                    return MetadataHeaderTemplateSelector.GroupName.Metadata;

                // Sync settings go to Syncing and the two spot settings to SpotContent. The data
                // pipe, identifier, script, transmission and log server settings go to System.
                // Every other setting, including Name and the window geometry, goes to General.
                switch (p.Setting)
                {
                    case PlayerSettings.SyncState:
                    case PlayerSettings.SyncParent:
                    case PlayerSettings.SyncPort:
                        return PlayerViewResources.Syncing;
                    case PlayerSettings.SpotContentSchedulePath:
                    case PlayerSettings.SpotContentInterrupt:
                        return PlayerViewResources.SpotContent;
                    case PlayerSettings.ScriptTaskExecutionEnabled:
                    case PlayerSettings.UseDataPipeLocalDataInfo:
                    case PlayerSettings.ClientIdentifier:
                    case PlayerSettings.PrimaryDataPipeServerIp:
                    case PlayerSettings.PrimaryDataPipePort:
                    case PlayerSettings.UseSecondaryDataPipeServer:
                    case PlayerSettings.SecondaryDataPipeServerIp:
                    case PlayerSettings.SecondaryDataPipePort:
                    case PlayerSettings.TransmissionSchedulePath:
                    case PlayerSettings.LogServer:
                        return PlayerViewResources.System;
                    default:
                        return PlayerViewResources.General;
                }
            }
        }

        /// <summary>
        /// Grid row for one PlayerSettings value across a set of players. GetSourceValue reads the
        /// value that all players share, or null when they differ, and CommitSourceValue writes an
        /// edited value to every player. The WindowState and SyncState rows also enable or disable
        /// other rows, which they find in the shared editors list.
        /// </summary>
        sealed private class PlayerPropertyItem : EditPropertyItem
        {
            /// <summary>
            /// Fallback if the preview frequency part is missing from the players
            /// Value.
            /// </summary>
            const double DefaultPreviewFrequency = 10.0;

            /// <summary>
            /// _Editors is the list shared by all rows of one dialog. _Players is the collection
            /// being edited and is enumerated on every read and write.
            /// </summary>
            private readonly List<EditPropertyItem> _Editors;
            private readonly IEnumerable<PlayerFolder> _Players;

            /// <summary>
            /// Gets the player setting described by this instance.
            /// </summary>
            public PlayerSettings Setting { get; private set; }

            /// <summary>
            /// Initializes a new instance of the <see cref="PlayerPropertyItem"/> class.
            /// </summary>
            /// <param name="players">The players.</param>
            /// <param name="setting">The setting.</param>
            public PlayerPropertyItem(IEnumerable<PlayerFolder> players, PlayerSettings setting, List<EditPropertyItem> allEditors)
            {
                // Each case sets Name to the localized label and Editor to the DataTemplate used
                // to edit the value, looked up by key in a resource dictionary. A setting with no
                // case keeps both unset.
                _Players = players;
                _Editors = allEditors;
                Setting = setting;

                #region Setting switch
                // Determine the view for each setting.
                switch (Setting)
                {
                    // The Name row is created only for a single player, and its value is edited as
                    // plain text.
                    case PlayerSettings.Name:
                        {
                            Name = PlayerViewResources.ApplicationColumnsEnum_Name;
                            Editor = ResourceHelper.Resources["StringEditor"] as DataTemplate;
                        }
                        break;

                    case PlayerSettings.WindowState:
                        {
                            Name = PlayerViewResources.ApplicationColumnsEnum_WindowState;
                            Editor = ResourceHelper.Resources["WindowStateEditor"] as DataTemplate;
                        }
                        break;
                    case PlayerSettings.WindowStyle:
                        {
                            Name = PlayerViewResources.ApplicationColumnsEnum_WindowStyle;
                            Editor = ResourceHelper.Resources["WindowStyleEditor"] as DataTemplate;
                        }
                        break;
                    // Top and Left use an editor that allows negative numbers. Width and Height,
                    // further down, use the plain double editor.
                    case PlayerSettings.Top:
                        {
                            Name = PlayerViewResources.ApplicationColumnsEnum_Top;
                            Editor = ResourceHelper.Resources["NegativeEditor"] as DataTemplate;
                        }
                        break;
                    case PlayerSettings.Left:
                        {
                            Name = PlayerViewResources.ApplicationColumnsEnum_Left;
                            Editor = ResourceHelper.Resources["NegativeEditor"] as DataTemplate;
                        }
                        break;
                    case PlayerSettings.Width:
                        {
                            Name = PlayerViewResources.ApplicationColumnsEnum_Width;
                            Editor = ResourceHelper.Resources["DoubleEditor"] as DataTemplate;
                        }
                        break;
                    case PlayerSettings.Height:
                        {
                            Name = PlayerViewResources.ApplicationColumnsEnum_Height;
                            Editor = ResourceHelper.Resources["DoubleEditor"] as DataTemplate;
                        }
                        break;
                    // The three offset settings are integers on PlayerFolder but are handled as
                    // doubles; GetSourceValue widens them and CommitSourceValue truncates them
                    // back.
                    case PlayerSettings.SheetOffset:
                        {
                            Name = PlayerViewResources.ApplicationColumnsEnum_SheetOffset;
                            Editor = ResourceHelper.Resources["SheetOffsetEditor"] as DataTemplate;
                        }
                        break;
                    case PlayerSettings.RowOffset:
                        {
                            Name = PlayerViewResources.ApplicationColumnsEnum_RowOffset;
                            Editor = ResourceHelper.Resources["RowOffsetEditor"] as DataTemplate;
                        }
                        break;
                    case PlayerSettings.ColumnOffset:
                        {
                            Name = PlayerViewResources.ApplicationColumnsEnum_ColumnOffset;
                            Editor = ResourceHelper.Resources["ColumnOffsetEditor"] as DataTemplate;
                        }
                        break;
                    // Logging, Monitor and DisconnectedWaterMark share the BooleanEditor from
                    // ResourceManager rather than a keyed template from ResourceHelper.
                    case PlayerSettings.Logging:
                        {
                            Name = PlayerViewResources.ApplicationColumnsEnum_Logging;
                            Editor = ResourceManager.BooleanEditor as DataTemplate;
                        }
                        break;
                    case PlayerSettings.Monitor:
                        {
                            Name = PlayerViewResources.UseDaltemexMonitor;
                            Editor = ResourceManager.BooleanEditor as DataTemplate;
                        }
                        break;
                    case PlayerSettings.DisconnectedWaterMark:
                        {
                            Name = PlayerViewResources.UseDisconnectedWaterMark;
                            Editor = ResourceManager.BooleanEditor as DataTemplate;
                        }
                        break;
                    case PlayerSettings.PreviewFrequency:
                        {
                            Name = PlayerViewResources.RefreshEvery;
                            Editor = ResourceHelper.Resources["DoubleEditor"] as DataTemplate;
                        }
                        break;
                    case PlayerSettings.SyncState:
                        {
                            Name = PlayerViewResources.ApplicationColumnsEnum_SyncState;
                            Editor = ResourceHelper.Resources["SyncStateEditor"] as DataTemplate;
                        }
                        break;
                    case PlayerSettings.SyncParent:
                        {
                            Name = PlayerViewResources.ApplicationColumnsEnum_SyncParent;
                            Editor = ResourceHelper.Resources["SyncParentEditor"] as DataTemplate;
                        }
                        break;
                    case PlayerSettings.SyncPort:
                        {
                            Name = PlayerViewResources.ApplicationColumnsEnum_SyncPort;
                            Editor = ResourceHelper.Resources["SyncPortEditor"] as DataTemplate;
                        }
                        break;
                    // AllowDoubleClick is labelled and edited as the player window lock, and its
                    // value is stored in PlayerWindowLock.
                    case PlayerSettings.AllowDoubleClick:
                        {
                            Name = PlayerViewResources.ApplicationColumnsEnum_PlayerWindowLock;
                            Editor = ResourceHelper.Resources["PlayerWindowLockEditor"] as DataTemplate;
                        }
                        break;
                    case PlayerSettings.MouseCursor:
                        {
                            Name = PlayerViewResources.ApplicationColumnsEnum_PlayerMouseCursor;
                            Editor = ResourceHelper.Resources["PlayerMouseCursorEditor"] as DataTemplate;
                        }
                        break;
                    // The System settings use read-only editors, except UseDataPipeLocalDataInfo,
                    // which has its own template. The two read-only boolean editors come from
                    // ControlResourceHelper.
                    case PlayerSettings.ScriptTaskExecutionEnabled:
                        {
                            Name = PlayerViewResources.ApplicationColumnsEnum_ScriptTaskExecutionEnabled;
                            Editor = ControlResourceHelper.Resources["ReadOnlyBooleanEditor"] as DataTemplate;
                        }
                        break;
                    case PlayerSettings.UseDataPipeLocalDataInfo:
                        {
                            Name = PlayerViewResources.ApplicationColumnsEnum_UseDataPipeLocalDataInfo;
                            Editor = ResourceHelper.Resources["UseDataPipeLocalInfoEditor"] as DataTemplate;
                        }
                        break;
                    case PlayerSettings.ClientIdentifier:
                        {
                            Name = PlayerViewResources.ApplicationColumnsEnum_ClientIdentifier;
                            Editor = ResourceHelper.Resources["ReadOnlyStringEditor"] as DataTemplate;
                        }
                        break;
                    case PlayerSettings.PrimaryDataPipeServerIp:
                        {
                            Name = PlayerViewResources.ApplicationColumnsEnum_PrimaryDataPipeServerIp;
                            Editor = ResourceHelper.Resources["ReadOnlyStringEditor"] as DataTemplate;
                        }
                        break;
                    case PlayerSettings.PrimaryDataPipePort:
                        {
                            Name = PlayerViewResources.ApplicationColumnsEnum_PrimaryDataPipePort;
                            Editor = ResourceHelper.Resources["ReadOnlyStringEditor"] as DataTemplate;
                        }
                        break;
                    case PlayerSettings.UseSecondaryDataPipeServer:
                        {
                            Name = PlayerViewResources.ApplicationColumnsEnum_UseSecondaryDataPipeServer;
                            Editor = ControlResourceHelper.Resources["ReadOnlyBooleanEditor"] as DataTemplate;
                        }
                        break;
                    case PlayerSettings.SecondaryDataPipeServerIp:
                        {
                            Name = PlayerViewResources.ApplicationColumnsEnum_SecondaryDataPipeServerIp;
                            Editor = ResourceHelper.Resources["ReadOnlyStringEditor"] as DataTemplate;
                        }
                        break;
                    case PlayerSettings.SecondaryDataPipePort:
                        {
                            Name = PlayerViewResources.ApplicationColumnsEnum_SecondaryDataPipePort;
                            Editor = ResourceHelper.Resources["ReadOnlyStringEditor"] as DataTemplate;
                        }
                        break;
                    case PlayerSettings.TransmissionSchedulePath:
                        {
                            Name = PlayerViewResources.ApplicationColumnsEnum_TransmissionSchedulePath;
                            Editor = ResourceHelper.Resources["ReadOnlyStringEditor"] as DataTemplate;
                        }
                        break;
                    case PlayerSettings.SpotContentSchedulePath:
                        {
                            Name = PlayerViewResources.ApplicationColumnsEnum_SpotContentSchedulePath;
                            Editor = ResourceHelper.Resources["SpotContentSchedulePathEditor"] as DataTemplate;
                        }
                        break;
                    case PlayerSettings.SpotContentInterrupt:
                        {
                            Name = PlayerViewResources.ApplicationColumnsEnum_SpotContentInterrupt;
                            Editor = ResourceHelper.Resources["SpotContentInterruptEditor"] as DataTemplate;
                        }
                        break;
                    case PlayerSettings.LogServer:
                        {
                            Name = PlayerViewResources.ApplicationColumnsEnum_LogServer;
                            Editor = ResourceHelper.Resources["ReadOnlyStringEditor"] as DataTemplate;
                        }
                        break;
                }
                
                #endregion

                // Initialize runs before this row is added to allEditors. Any lookup made while it
                // runs therefore sees only the rows created earlier.
                this.Initialize();
                allEditors.Add(this);
            }

            /// <summary>
            /// Reapplies the enable rules that depend on this row's value. Only the WindowState and
            /// SyncState rows have such rules, and a null value, which means mixed, changes
            /// nothing.
            /// </summary>
            public void RefreshStates()
            {
                if (Value != null)
                {
                    switch (Setting)
                    {
                        case PlayerSettings.WindowState:
                            {
                                this.UpdateWindowPropertyEnabled((WindowState)Value);
                                break;
                            }
                        case PlayerSettings.SyncState:
                            {
                                this.UpdateSyncPropertyEnabled((SyncState)Value);
                                break;
                            }
                    }
                }
            }

            /// <summary>
            /// Writes value to every player for this row's setting. A null value, which is what a
            /// mixed row holds, writes nothing, so the players keep their differing values.
            /// Settings without a case here, including all System rows, are never written. Any
            /// exception, such as a failed cast, is caught and traced, so the remaining rows still
            /// commit.
            /// </summary>
            protected override void CommitSourceValue(object value)
            {
                if (value == null || _Players == null)
                    return;

                try
                {
                    switch (Setting)
                    {
                        case PlayerSettings.Name:
                            {
                                // The name is written only for a single player; with several
                                // players this case does nothing.
                                if (_Players != null && _Players.Count() == 1)
                                    _Players.First().Name = value as string;
                                break;
                            }
                        case PlayerSettings.WindowState:
                            {
                                foreach (PlayerFolder player in _Players)
                                {
                                    player.WindowState = (WindowState)value;
                                }
                                break;
                            }
                        case PlayerSettings.WindowStyle:
                            {
                                foreach (PlayerFolder player in _Players)
                                {
                                    player.WindowStyle = (WindowStyle)value;
                                }
                                break;
                            }
                        case PlayerSettings.Top:
                            {
                                foreach (PlayerFolder player in _Players)
                                {
                                    player.Top = (double)value;
                                }
                                break;
                            }
                        case PlayerSettings.Left:
                            {
                                foreach (PlayerFolder player in _Players)
                                {
                                    player.Left = (double)value;
                                }
                                break;
                            }
                        case PlayerSettings.Height:
                            {
                                foreach (PlayerFolder player in _Players)
                                {
                                    player.Height = (double)value;
                                }
                                break;
                            }
                        case PlayerSettings.Width:
                            {
                                foreach (PlayerFolder player in _Players)
                                {
                                    player.Width = (double)value;
                                }
                                break;
                            }
                        // Offsets arrive as double and are truncated toward zero: 2.9 becomes 2
                        // and -2.9 becomes -2. SyncPort below is converted the same way.
                        case PlayerSettings.SheetOffset:
                            {
                                foreach (PlayerFolder player in _Players)
                                {
                                    player.SheetOffset = (int)(double)value;
                                }
                                break;
                            }
                        case PlayerSettings.RowOffset:
                            {
                                foreach (PlayerFolder player in _Players)
                                {
                                    player.RowOffset = (int)(double)value;
                                }
                                break;
                            }
                        case PlayerSettings.ColumnOffset:
                            {
                                foreach (PlayerFolder player in _Players)
                                {
                                    player.ColumnOffset = (int)(double)value;
                                }
                                break;
                            }
                        case PlayerSettings.Logging:
                            {
                                foreach (PlayerFolder player in _Players)
                                {
                                    player.Logging = (bool)value;
                                }
                                break;
                            }
                        case PlayerSettings.Monitor:
                            {
                                foreach (PlayerFolder player in _Players)
                                {
                                    player.Monitor = (bool)value;
                                }
                                break;
                            }
                        case PlayerSettings.DisconnectedWaterMark:
                            {
                                foreach (PlayerFolder player in _Players)
                                {
                                    player.DisconnectedIndicator = (bool)value;
                                }
                                break;
                            }
                        case PlayerSettings.AllowDoubleClick:
                            {
                                // The value is cast once before the loop, so a value of the wrong
                                // type throws before any player is changed.
                                int playerWindowLock = (int)value;
                                foreach (PlayerFolder player in _Players)
                                {
                                    player.PlayerWindowLock = playerWindowLock;
                                }
                                break;
                            }
                        case PlayerSettings.SyncParent:
                            {
                                // A disabled SyncParent row, meaning a sync state without AsChild,
                                // writes an empty parent instead of the value shown.
                                string name = IsEnabled ? (string)value : string.Empty;
                                foreach (PlayerFolder player in _Players)
                                    player.SyncParent = name;
                                break;
                            }
                        case PlayerSettings.SyncState:
                            {
                                // SyncState is stored as an int of flags; its AsChild and AsParent
                                // bits decide which sync rows are enabled.
                                int state = (int)value;
                                foreach (PlayerFolder player in _Players)
                                    player.SyncState = state;

                                break;
                            }
                        case PlayerSettings.SyncPort:
                            {
                                foreach (PlayerFolder player in _Players)
                                {
                                    player.SyncPort = (int)(double)value;
                                }
                                break;
                            }
                        case PlayerSettings.MouseCursor:
                            {
                                int newVal = (int)value;
                                foreach (PlayerFolder player in _Players)
                                {
                                    player.PlayerMouseCursor = newVal;
                                }
                                break;
                            }
                        case PlayerSettings.SpotContentInterrupt:
                            {
                                int newVal = (int)value;
                                foreach (PlayerFolder player in _Players)
                                {
                                    player.SpotContentInterrupt = newVal;
                                }
                                break;
                            }
                        case PlayerSettings.SpotContentSchedulePath:
                            {
                                // The spot schedule is written through the player's Config; an
                                // empty string clears it.
                                string newVal = (string)value;
                                foreach (PlayerFolder player in _Players)
                                {
                                    player.Config.SpotSchedule = newVal;
                                }
                                break;
                            }
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Player Manager  Exception when committing SourceValue " + Setting.ToString() + "   Exception: " + ex.Message);
                }
            }

            /// <summary>
            /// Returns the value the row shows: the setting when every player agrees, or null as
            /// soon as one differs. For example, Top values 10, 10, 20 keep 10, match 10, then hit
            /// a mismatch and return null. With no players, each case returns its starting value
            /// (0, false, an empty string, WindowState.Normal or WindowStyle.None). Name is
            /// returned only for exactly one player.
            /// </summary>
            protected override object GetSourceValue()
            {
                object result = null;
                double tempDouble = 0;
                // Only one case runs per call, so first and tempDouble always start fresh. first
                // is set once the first player's value has been captured.
                bool first = false;

                switch (Setting)
                {
                    case PlayerSettings.Name:
                        {
                            if (_Players.Count() == 1)
                            {
                                return _Players.First().Name;
                            }
                            break;
                        }
                    // When all players agree, the dependent geometry rows follow the shared state.
                    // On a mismatch they are enabled as for Normal before returning null, so a
                    // mixed selection can still edit position and size.
                    case PlayerSettings.WindowState:
                        {
                            WindowState initialValue = WindowState.Normal;
                            foreach (PlayerFolder player in _Players)
                            {
                                if (!first)
                                {
                                    initialValue = player.WindowState;
                                    first = true;
                                }
                                else if (initialValue != player.WindowState)
                                {
                                    this.UpdateWindowPropertyEnabled(WindowState.Normal);
                                    return null;
                                }
                            }
                            this.UpdateWindowPropertyEnabled(initialValue);
                            return initialValue;
                        }
                    case PlayerSettings.WindowStyle:
                        {
                            WindowStyle initialValue = WindowStyle.None;
                            foreach (PlayerFolder player in _Players)
                            {
                                if (!first)
                                {
                                    initialValue = player.WindowStyle;
                                    first = true;
                                }
                                else if (initialValue != player.WindowStyle)
                                {
                                    return null;
                                }
                            }
                            return initialValue;
                        }
                    case PlayerSettings.Top:
                        {
                            foreach (PlayerFolder player in _Players)
                            {
                                if (!first)
                                {
                                    tempDouble = player.Top;
                                    first = true;
                                }
                                else if (tempDouble != player.Top)
                                {
                                    return null;
                                }
                            }
                            return tempDouble;
                        }
                    case PlayerSettings.Left:
                        {
                            foreach (PlayerFolder player in _Players)
                            {
                                if (!first)
                                {
                                    tempDouble = player.Left;
                                    first = true;
                                }
                                else if (tempDouble != player.Left)
                                {
                                    return null;
                                }
                            }
                            return tempDouble;
                        }
                    case PlayerSettings.Height:
                        {
                            foreach (PlayerFolder player in _Players)
                            {
                                if (!first)
                                {
                                    tempDouble = player.Height;
                                    first = true;
                                }
                                else if (tempDouble != player.Height)
                                {
                                    return null;
                                }
                            }
                            return tempDouble;
                        }
                    case PlayerSettings.Width:
                        {
                            foreach (PlayerFolder player in _Players)
                            {
                                if (!first)
                                {
                                    tempDouble = player.Width;
                                    first = true;
                                }
                                else if (tempDouble != player.Width)
                                {
                                    return null;
                                }
                            }
                            return tempDouble;
                        }
                    // Integer offsets are widened to double, so the row's value is the double that
                    // CommitSourceValue casts back to int.
                    case PlayerSettings.SheetOffset:
                        {
                            foreach (PlayerFolder player in _Players)
                            {
                                if (!first)
                                {
                                    tempDouble = player.SheetOffset;
                                    first = true;
                                }
                                else if (tempDouble != player.SheetOffset)
                                {
                                    return null;
                                }
                            }
                            return tempDouble;
                        }
                    case PlayerSettings.RowOffset:
                        {
                            foreach (PlayerFolder player in _Players)
                            {
                                if (!first)
                                {
                                    tempDouble = player.RowOffset;
                                    first = true;
                                }
                                else if (tempDouble != player.RowOffset)
                                {
                                    return null;
                                }
                            }
                            return tempDouble;
                        }
                    case PlayerSettings.ColumnOffset:
                        {
                            foreach (PlayerFolder player in _Players)
                            {
                                if (!first)
                                {
                                    tempDouble = player.ColumnOffset;
                                    first = true;
                                }
                                else if (tempDouble != player.ColumnOffset)
                                {
                                    return null;
                                }
                            }
                            return tempDouble;
                        }
                    case PlayerSettings.Logging:
                        {
                            bool tempbool = false;
                            foreach (PlayerFolder player in _Players)
                            {
                                if (!first)
                                {
                                    tempbool = player.Logging;
                                    first = true;
                                }
                                else if (tempbool != player.Logging)
                                {
                                    return null;
                                }
                            }
                            return tempbool;
                        }
                    case PlayerSettings.Monitor:
                        {
                            bool tempbool = false;
                            foreach (PlayerFolder player in _Players)
                            {
                                if (!first)
                                {
                                    tempbool = player.Monitor;
                                    first = true;
                                }
                                else if (tempbool != player.Monitor)
                                {
                                    return null;
                                }
                            }
                            return tempbool;
                        }
                    case PlayerSettings.DisconnectedWaterMark:
                        {
                            bool tempbool = false;
                            foreach (PlayerFolder player in _Players)
                            {
                                if (!first)
                                {
                                    tempbool = player.DisconnectedIndicator;
                                    first = true;
                                }
                                else if (tempbool != player.DisconnectedIndicator)
                                {
                                    return null;
                                }
                            }
                            return tempbool;
                        }
                    // The window lock is kept as an int, which matches the int cast in
                    // CommitSourceValue.
                    case PlayerSettings.AllowDoubleClick:
                        {
                            int tempVal = 0;
                            foreach (PlayerFolder player in _Players)
                            {
                                if (!first)
                                {
                                    tempVal = player.PlayerWindowLock;
                                    first = true;
                                }
                                else if (tempVal != player.PlayerWindowLock)
                                {
                                    return null;
                                }
                            }
                            return tempVal;
                        }
                    case PlayerSettings.SyncParent:
                        {
                            string tempString = string.Empty;
                            foreach (PlayerFolder player in _Players)
                            {
                                if (!first)
                                {
                                    tempString = player.SyncParent;
                                    first = true;
                                }
                                else if (tempString != player.SyncParent)
                                {
                                    return null;
                                }
                            }
                            return tempString;
                        }
                    case PlayerSettings.SyncState:
                        {
                            int tempVal = 0;
                            foreach (PlayerFolder player in _Players)
                            {
                                if (!first)
                                {
                                    tempVal = player.SyncState;
                                    first = true;
                                }
                                else if (tempVal != player.SyncState)
                                {
                                    return null;
                                }
                            }
                            // The sync state enables SyncParent and SyncPort only after every
                            // player agreed. A mixed sync state returns null above without
                            // touching them.
                            this.UpdateSyncPropertyEnabled((SyncState)tempVal);
                            return tempVal;
                        }
                    case PlayerSettings.SyncPort:
                        {
                            // SyncPort is compared and returned as a double, which matches the
                            // (int)(double) cast when it is committed.
                            double tempDoub = 0;
                            foreach (PlayerFolder player in _Players)
                            {
                                if (!first)
                                {
                                    tempDoub = player.SyncPort;
                                    first = true;
                                }
                                else if (tempDoub != player.SyncPort)
                                {
                                    return null;
                                }
                            }
                            return tempDoub;
                        }
                    case PlayerSettings.MouseCursor:
                        {
                            int tempValue = 0;
                            foreach (PlayerFolder player in _Players)
                            {
                                if (!first)
                                {
                                    tempValue = player.PlayerMouseCursor;
                                    first = true;
                                }
                                else if (tempValue != player.PlayerMouseCursor)
                                {
                                    return null;
                                }
                            }
                            return tempValue;
                        }
                    case PlayerSettings.ScriptTaskExecutionEnabled:
                        {
                            bool tempValue = false;
                            foreach (PlayerFolder player in _Players)
                            {
                                if (!first)
                                {
                                    tempValue = player.ScriptTaskExecutionEnabled;
                                    first = true;
                                }
                                else if (tempValue != player.ScriptTaskExecutionEnabled)
                                {
                                    return null;
                                }
                            }
                            return tempValue;
                        }
                    case PlayerSettings.UseDataPipeLocalDataInfo:
                        {
                            bool tempValue = false;
                            foreach (PlayerFolder player in _Players)
                            {
                                if (!first)
                                {
                                    tempValue = player.UseDataPipeLocalDataInfo;
                                    first = true;
                                }
                                else if (tempValue != player.UseDataPipeLocalDataInfo)
                                {
                                    return null;
                                }
                            }
                            return tempValue;
                        }
                    case PlayerSettings.UseSecondaryDataPipeServer:
                        {
                            bool tempValue = false;
                            foreach (PlayerFolder player in _Players)
                            {
                                if (!first)
                                {
                                    tempValue = player.UseSecondaryDataPipeServer;
                                    first = true;
                                }
                                else if (tempValue != player.UseSecondaryDataPipeServer)
                                {
                                    return null;
                                }
                            }
                            return tempValue;
                        }
                    case PlayerSettings.ClientIdentifier:
                        {
                            string tempValue = string.Empty;
                            foreach (PlayerFolder player in _Players)
                            {
                                if (!first)
                                {
                                    tempValue = player.ClientIdentifier;
                                    first = true;
                                }
                                else if (tempValue != player.ClientIdentifier)
                                {
                                    return null;
                                }
                            }
                            return tempValue;
                        }
                    case PlayerSettings.PrimaryDataPipeServerIp:
                        {
                            string tempValue = string.Empty;
                            foreach (PlayerFolder player in _Players)
                            {
                                if (!first)
                                {
                                    tempValue = player.PrimaryDataPipeServerIp;
                                    first = true;
                                }
                                else if (tempValue != player.PrimaryDataPipeServerIp)
                                {
                                    return null;
                                }
                            }
                            return tempValue;
                        }
                    // Ports are compared and returned as their ToString text, which the read-only
                    // string editor displays.
                    case PlayerSettings.PrimaryDataPipePort:
                        {
                            string tempValue = string.Empty;
                            foreach (PlayerFolder player in _Players)
                            {
                                if (!first)
                                {
                                    tempValue = player.PrimaryDataPipePort.ToString();
                                    first = true;
                                }
                                else if (tempValue != player.PrimaryDataPipePort.ToString())
                                {
                                    return null;
                                }
                            }
                            return tempValue;
                        }
                    case PlayerSettings.SecondaryDataPipeServerIp:
                        {
                            string tempValue = string.Empty;
                            foreach (PlayerFolder player in _Players)
                            {
                                if (!first)
                                {
                                    tempValue = player.SecondaryDataPipeServerIp;
                                    first = true;
                                }
                                else if (tempValue != player.SecondaryDataPipeServerIp)
                                {
                                    return null;
                                }
                            }
                            return tempValue;
                        }
                    case PlayerSettings.SecondaryDataPipePort:
                        {
                            string tempValue = string.Empty;
                            foreach (PlayerFolder player in _Players)
                            {
                                if (!first)
                                {
                                    tempValue = player.SecondaryDataPipePort.ToString();
                                    first = true;
                                }
                                else if (tempValue != player.SecondaryDataPipePort.ToString())
                                {
                                    return null;
                                }
                            }
                            return tempValue;
                        }                    
                    case PlayerSettings.TransmissionSchedulePath:
                        {
                            string tempValue = string.Empty;
                            foreach (PlayerFolder player in _Players)
                            {
                                if (!first)
                                {
                                    tempValue = player.TransmissionSchedulePath;
                                    first = true;
                                }
                                else if (tempValue != player.TransmissionSchedulePath)
                                {
                                    return null;
                                }
                            }
                            return tempValue;
                        }
                    case PlayerSettings.SpotContentSchedulePath:
                        {
                            string tempValue = string.Empty;
                            foreach (PlayerFolder player in _Players)
                            {
                                if (!first)
                                {
                                    tempValue = player.SpotContentSchedulePath;
                                    first = true;
                                }
                                else if (tempValue != player.SpotContentSchedulePath)
                                {
                                    return null;
                                }
                            }
                            return tempValue;
                        }
                    case PlayerSettings.SpotContentInterrupt:
                        {
                            int tempValue = 0;
                            foreach (PlayerFolder player in _Players)
                            {
                                if (!first)
                                {
                                    tempValue = player.SpotContentInterrupt;
                                    first = true;
                                }
                                else if (tempValue != player.SpotContentInterrupt)
                                {
                                    return null;
                                }
                            }
                            return tempValue;
                        }
                    case PlayerSettings.LogServer:
                        {
                            string tempValue = string.Empty;
                            foreach (PlayerFolder player in _Players)
                            {
                                if (!first)
                                {
                                    tempValue = player.LogServer;
                                    first = true;
                                }
                                else if (tempValue != player.LogServer)
                                {
                                    return null;
                                }
                            }
                            return tempValue;
                        }
                }

                // Reached only by the Name case when there is not exactly one player, or by a
                // setting without a case; both give null.
                return result;
            }


            /// <summary>
            /// After the base handling, the enable rules are reapplied. Choosing a WindowState
            /// other than Normal in the grid therefore disables WindowStyle, Top, Left, Width and
            /// Height at once.
            /// </summary>
            protected override void OnValueChanged(object value)
            {
                base.OnValueChanged(value);
                this.RefreshStates();
            }

            /// <summary>
            /// Sets IsEnabled on the first row in properties that has the given setting, then
            /// stops. Each dialog adds one row per setting, so the first match is the only one; a
            /// setting with no row is ignored.
            /// </summary>
            private static void SetEditorState(IEnumerable<EditPropertyItem> properties, PlayerSettings setting, bool enabled)
            {
                foreach (EditPropertyItem item in properties)
                {
                    var ppi = item as PlayerPropertyItem;
                    if ((ppi != null) && (ppi.Setting == setting))
                    {
                        ppi.IsEnabled = enabled;
                        break;
                    }
                }
            }

            /// <summary>
            /// SyncParent is enabled only when the AsChild flag is set, and SyncPort only when
            /// AsParent is set. A state with both flags enables both rows; a state with neither
            /// disables both.
            /// </summary>
            private void UpdateSyncPropertyEnabled(SyncState state)
            {
                SetEditorState(_Editors, PlayerSettings.SyncParent, (state & SyncState.AsChild) == SyncState.AsChild);
                SetEditorState(_Editors, PlayerSettings.SyncPort, (state & SyncState.AsParent) == SyncState.AsParent);
            }

            /// <summary>
            /// Window style, position and size are editable only in the Normal state.
            /// </summary>
            private void UpdateWindowPropertyEnabled(WindowState state)
            {
                bool enabled = state == WindowState.Normal;
                SetEditorState(_Editors, PlayerSettings.WindowStyle, enabled);
                SetEditorState(_Editors, PlayerSettings.Top, enabled);
                SetEditorState(_Editors, PlayerSettings.Left, enabled);
                SetEditorState(_Editors, PlayerSettings.Width, enabled);
                SetEditorState(_Editors, PlayerSettings.Height, enabled);
            }
        }
        #endregion

        /// <summary>
        /// The getter loads through LoadPlayerPath whenever the cached path is null or empty. The
        /// setter stores a value and passes it to SavePlayerPath only when it differs from the
        /// cached one.
        /// </summary>
        public string LastPlayerPath
        {
            get
            {
                if (string.IsNullOrEmpty(_LastPlayerPath))
                {
                    _LastPlayerPath = LoadPlayerPath();
                }
                return _LastPlayerPath;
            }

            private set
            {
                if (_LastPlayerPath != value)
                {
                    _LastPlayerPath = value;
                    SavePlayerPath(value);
                }
            }
        }

        private string LoadPlayerPath()
        {
            return string.Empty;
        }

        private void SavePlayerPath(string newPath)
        {
        }

        #region SelectPlayerNew

        /// <summary>
        /// Shows the player picker for choosing a sync parent. The candidates are the players not
        /// being edited that carry the AsParent flag. The player whose BackboneLocator equals
        /// LastPlayerPath, ignoring case, is preselected. On OK the chosen player is returned and
        /// its locator becomes LastPlayerPath.
        /// </summary>
        public bool SelectPlayerNew(IList<PlayerFolder> players, IList<PlayerFolder> selectedPlayers, out PlayerFolder folder)
        {
            var view = new SelectPlayerView();
            // Players is a deferred query, evaluated whenever the view model enumerates it.
            var viewModel = new SelectPlayerViewModel(view)
            {
                Players = players.Except(selectedPlayers).Where(pf => (pf.SyncState & (int)SyncState.AsParent) == (int)SyncState.AsParent),
                SelectedPlayer = players.FirstOrDefault(pf => String.Compare(LastPlayerPath, pf.BackboneLocator, true) == 0)
            };
           
            bool? success = WindowShowDialog(view);
            if (success == true)
            {
                folder = viewModel.SelectedPlayer;
                LastPlayerPath = viewModel.SelectedPlayer.BackboneLocator;
                return true;
            }

            folder = null;
            return false;
        }

        #endregion

        #region Media folder path

        /// <summary>
        /// On first use the getter reads the stored default media folder from the server's private
        /// area, creating that entry with the data server's media files path when it is missing; an
        /// empty cached value triggers another read. The setter writes to the backbone only when
        /// the value changes.
        /// </summary>
        public string LastMediaFolderPath
        {
            get
            {
                if (string.IsNullOrEmpty(_LastMediaFolderPath))
                {
                    _LastMediaFolderPath = SetupParam(LocalServer, "Default MediaFolder Path", 
                                                      DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.MediaFiles));
                }
                return _LastMediaFolderPath;
            }

            private set
            {
                if (_LastMediaFolderPath != value)
                {
                    _LastMediaFolderPath = value;
                    PlayerCommon.UpdateBackboneValue(LocalServer, "Default MediaFolder Path", value);
                }
            }
        }

        /// <summary>
        /// Reads the string setting id from the server's Private area, adding it with value as its
        /// default when it is missing. value is returned unchanged when localServer is null or when
        /// the entry was just created. An existing entry's Value is cast directly to string.
        /// </summary>
        public static string SetupParam(LocalBackboneServer localServer, string id, string value)
        {
            if (localServer == null)
                return value;

            string result = value;
            BackboneDataItem item = localServer.Private.FindItem(id);
            if (item == null)
            {
                localServer.AddItem(localServer.Private, new BackboneDataItem(id, value, BackboneDataType.StringDataType));
            }
            else
            {
                result = (string)item.Value;
            }

            return result;
        }

        #endregion


        /// <summary>
        /// Picks a schedule on the data server only, with the local file system hidden. For spot
        /// assignment only the schedule filter is offered; otherwise an all-files filter is added
        /// as well.
        /// </summary>
        public bool SelectSchedule(out string schedulePath, bool isSpotAssignment)
        {            
            FileOpenSaveDialog openDialog = new FileOpenSaveDialog(
                    string.Empty,
                    isSpotAssignment ? PlayerViewResources.AssignSpot : PlayerViewResources.AssignSchedule,
                    PlayerViewResources.Assign,
                    showLocalFileSystem: false, isOpenDialog: true,                    
                    localBackboneConnection: LocalServer, defaultView: FileOpenSaveDialog.FileViews.FileView);

            openDialog.ModuleReference = ModuleRef;
            openDialog.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Schedules);
            openDialog.AddFileFilter(PlayerViewResources.Schedules + @"| *.sched");

            if (!isSpotAssignment)
                openDialog.AddAllFilesFilter();

            bool? success = WindowShowDialog(openDialog);
            // UserFoundItem alone is enough, even when ShowDialog did not return true.
            // schedulePath is then the dialog's SelectedItemFullName.
            if (openDialog.UserFoundItem || success == true)
            {
                schedulePath = openDialog.SelectedItemFullName;                
                return true;
            }

            schedulePath = null;
            return false;
        }

        /// <summary>
        /// Same flow as SelectSchedule for layout files: it starts in the default layouts directory
        /// and always adds the all-files filter.
        /// </summary>
        public bool SelectLayout(out string layoutPath)
        {
            FileOpenSaveDialog openDialog = new FileOpenSaveDialog(string.Empty,
                                                                    PlayerViewResources.AssignLayout,
                                                                     PlayerViewResources.Assign,
                                                                     showLocalFileSystem: false, isOpenDialog: true,
                                                                     localBackboneConnection: LocalServer, defaultView: FileOpenSaveDialog.FileViews.FileView);

            openDialog.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Layouts);
            openDialog.AddFileFilter(PlayerViewResources.Layouts + @"| *.layout");
            openDialog.AddAllFilesFilter();
            openDialog.ModuleReference = ModuleRef;
            bool? success = WindowShowDialog(openDialog);
            if (openDialog.UserFoundItem || success == true)
            {
                layoutPath = openDialog.SelectedItemFullName;
                return true;
            }

            layoutPath = null;
            return false;
        }

        /// <summary>
        /// Same flow for playlist files, starting in the default playlists directory.
        /// </summary>
        public bool SelectPlaylist(out string playlistPath)
        {
            FileOpenSaveDialog openDialog = new FileOpenSaveDialog(
                string.Empty,
                PlayerViewResources.AssignPlaylist,
                PlayerViewResources.Assign,
                showLocalFileSystem: false,
                isOpenDialog: true,
                localBackboneConnection: LocalServer,
                defaultView: FileOpenSaveDialog.FileViews.FileView);

            openDialog.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Playlists);
            openDialog.AddFileFilter(PlayerViewResources.Playlist + @"| *.play");
            openDialog.AddAllFilesFilter();
            openDialog.ModuleReference = ModuleRef;
            bool? success = WindowShowDialog(openDialog);
            if (openDialog.UserFoundItem || success == true)
            {
                playlistPath = openDialog.SelectedItemFullName;
                return true;
            }

            playlistPath = null;
            return false;
        }

        /// <summary>
        /// Same flow for media files, using the dialog's own media filters plus an all-files
        /// filter.
        /// </summary>
        public bool SelectMediaFiles(out string mediaFilesPath)
        {
            FileOpenSaveDialog openDialog = new FileOpenSaveDialog(string.Empty,
                                                                    PlayerViewResources.AssignMediaFile,
                                                                     PlayerViewResources.Assign,
                                                                     showLocalFileSystem: false, isOpenDialog: true,
                                                                     localBackboneConnection: LocalServer, defaultView: FileOpenSaveDialog.FileViews.FileView);

            openDialog.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.MediaFiles);
            openDialog.AddMediaFilters();
            openDialog.AddAllFilesFilter();
            openDialog.ModuleReference = ModuleRef;
            bool? success = WindowShowDialog(openDialog);
            if (openDialog.UserFoundItem || success == true)
            {
                mediaFilesPath = openDialog.SelectedItemFullName;
                return true;
            }

            mediaFilesPath = null;
            return false;
        }

        /// <summary>
        /// The folder picker is owned by the application's main window, not the owner stack. A
        /// chosen folder's full path is returned and is also stored as the new LastMediaFolderPath.
        /// </summary>
        public bool SelectMediaFolder(out string mediaFilesPath)
        {
            BackboneDataPointer folder = SelectNewFolder(Application.Current.MainWindow, LastMediaFolderPath, LocalServer);

            if (folder != null)
            {
                mediaFilesPath = folder.FullPath;
                LastMediaFolderPath = folder.FullPath;
                return true;
            }

            mediaFilesPath = null;
            return false;
        }

        /// <summary>
        /// Connects to the first data server of localServer and shows a folder picker on that
        /// connection. Returns null when there is no server or data server, when the connection
        /// fails, or when the user cancels or picks nothing. window must be a WPF Window or a boxed
        /// IntPtr window handle; any other object makes the unboxing cast throw.
        /// </summary>
        public static BackboneDataPointer SelectNewFolder(object window, string currentFolder, LocalBackboneServer localServer)
        {
            if (localServer == null ||
                localServer.DataServers.Count == 0)
                return null;

            // A new connection is made on every call, always to the first data server in the list.
            BackboneConnection newServer = localServer.Connect(localServer.DataServers[0]);
            if (newServer != null)
            {
                OpenFolderDialog openDialog = null;
                if (window is Window)
                    openDialog = new OpenFolderDialog(window as Window);
                else
                {
                    IntPtr fakeWindow = (IntPtr)window;
                    openDialog = new OpenFolderDialog(fakeWindow);
                }
                openDialog.Server = newServer;
                bool? success = openDialog.ShowDialog();
                if (success == true && openDialog.SelectedFolder != null)
                    return openDialog.SelectedFolder;
            }
            return null;
        }

        #region MacroSelectorWindow 
        /// <summary>
        /// Open the task selection dialog
        /// </summary>
        public bool SelectTasks(List<ScriptTask> alltasks, LocalBackboneServer connection, out List<ScriptTask> selectedTasks, SourceModule sourceModule)
        {
            // The task view is shown with its flag set to true and the caller's source module; the
            // view model wraps the same task list.
            var view = new TaskSelectionView(true, alltasks, connection, sourceModule);
            var viewModel = new TaskSelectionViewModel(alltasks);

            view.DataContext = viewModel;
            // selectedTasks starts as a copy of alltasks. After a cancel it therefore holds every
            // task while the method returns false; after OK it is the view's selection.
            selectedTasks = alltasks.ToList();

            bool? success = WindowShowDialog(view);
            if (success == true)
            {
                selectedTasks = view.SelectedTasks;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Open the run task selection dialog
        /// </summary>
        public bool SelectRunTask(List<ScriptTask> alltasks, LocalBackboneServer connection, out List<ScriptTask> selectedTasks)
        {
            // Same flow as SelectTasks, with the flag false and the PlayerManager module fixed. On
            // cancel, selectedTasks again holds a copy of every task.
            var view = new TaskSelectionView(false, alltasks, connection, SourceModule.PlayerManager);
            var viewModel = new TaskSelectionViewModel(alltasks);

            view.DataContext = viewModel;
            selectedTasks = alltasks.ToList();

            bool? success = WindowShowDialog(view);
            if (success == true)
            {
                selectedTasks = view.SelectedTasks;
                return true;
            }

            return false;
        }
        #endregion MacroSelectorWindow

        private void ExecuteSpotAssignment(object sender, ExecutedRoutedEventArgs e)
        {
            string newPath;

            if (SelectSchedule(out newPath, true))
            {
                BackboneDataPointer dp = Connection.ResolvePointer(newPath);
                if (dp != null && dp.IsValid)
                {
                    BackboneDataItem bdi = Connection[dp] as BackboneDataItem;
                    if (bdi != null)
                    {
                        MetaDataField extensionMeta;
                        if (bdi.SystemMetadata.TryGetValue("Extension", out extensionMeta))
                        {
                            string extension = extensionMeta.Value as string;

                            if (String.Compare(extension, "sched", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                return;
                            }
                        }
                    }
                }

                System.Windows.Forms.MessageBox.Show(string.Format("{0} [{1}] {2}", PlayerViewResources.TheFile, newPath, PlayerViewResources.IsNotAValidScheduleFile), PlayerViewResources.InvalidFileFormat, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
        }
    }
}
