using System;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using DevComponents.WpfDock;
using Daltemex.Data;
using Daltemex.Sync.Manager.Shared;
using System.Globalization;
using Daltemex.SyncManager.Properties;

namespace Daltemex.SyncManager
{
    /// <summary>
    /// Instance of a remote service in this case, since we are client side, only one remote instance per application instance
    /// </summary>
    public class SyncServiceInstance
    {
        #region Private fields
        /// <summary>
        /// Drives command enabling in the ribbon. It is refreshed from the model's IsInitialized
        /// and cleared whenever CanUpdateSyncServiceInstance fails.
        /// </summary>
        private bool _IsReadyForTransactions = false;
        private SyncServiceInstanceClientDataModel _Model = null;
        private BackboneDataFolder _Folder = null;
        #endregion

        #region Public properties

        // Indicates whether this instance is available to receive updates.
        public bool IsReadyForTransactions
        {
            get { return _IsReadyForTransactions; }
            set { _IsReadyForTransactions = value; }
        }

        /// <summary>
        /// The data model assigned to this instance.
        /// </summary>
        internal SyncServiceInstanceClientDataModel Model
        {
            get { return _Model; }
        }

        /// <summary>
        /// Get the underlying data store's folder that this instance represents.
        /// </summary>
        public BackboneDataFolder Folder
        {
            get { return _Folder; }
            private set { _Folder = value; }
        }

        /// <summary>
        /// The backbone instance to which the folder is allocated
        /// </summary>
        public BackboneConnection Connection { get; private set; }

        /// <summary>
        /// The dock window in the UI to which this instance obtains a reference
        /// </summary>
        public DockWindow DisplayDockWindow { get; private set; }

        /// <summary>
        /// The view assigned to the dock window to display this instance.
        /// </summary>
        public SyncManagerView SyncView { get; private set; }

        /// <summary>
        /// The selected context view items from the assigned view element
        /// </summary>
        public List<SyncTaskItem> SelectedItems
        {
            // Returns null when no view exists, so every caller must check for null before
            // counting or looping.
            get
            {
                if (SyncView != null)
                {
                    return SyncView.SelectedItems;
                }

                return null;
            }
        }

        /// <summary>
        /// The network access info command binding.
        /// </summary>
        public CommandBinding NetworkAccessInfoCmdBinding { get; set; }

        #endregion

        #region Ctor
        /// <summary>
        /// Initialization ctor attaching the folder to connection and setting up dock view
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="connection"></param>
        /// <param name="dw"></param>
        public SyncServiceInstance(BackboneDataFolder folder, BackboneConnection connection, DockWindow dw)
        {
            // The properties must be assigned before InitializeUIReferences, which builds the
            // model from Folder and Connection and places the view in the dock window.
            this.Folder = folder;
            this.Connection = connection;
            this.DisplayDockWindow = dw;
            InitializeUIReferences();
        }
        #endregion

        #region Ribbon UI clients calling into here
        /// <summary>
        /// Create a new sync task.  Invoked by the ribbon ui requests
        /// </summary>
        public void DoCreateNewTask()
        {
            //am i in a ready state to record a new task.
            if (!CanUpdateSyncServiceInstance()) return;

            //new dialog for getting task creation details.
            TaskPropertiesDialog taskPropertiesDialog = new TaskPropertiesDialog();

            //ensure proper parenting for dialog (modal setting)
            taskPropertiesDialog.Owner = Application.Current.MainWindow;

            //ensure the dialog has same UI state as this module
            taskPropertiesDialog.SyncServiceModel = this._Model;

            //ensure the dialog is set to creation mode.
            taskPropertiesDialog.State = TaskPropertiesDialog.DialogState.Add;

            //add the binding to the window
            taskPropertiesDialog.CommandBindings.Add(this.NetworkAccessInfoCmdBinding);

            //install the new definition in the props dialog as a basis for new task.
            //mini-task definition for the data ui's benefit. Nothing more yet.
            //auto-generate the name of the new task.
            taskPropertiesDialog.TaskDefinition = new SyncTaskDefinitionCore() { Name = _Model.GetNextTaskName(), SyncTaskType = TaskType.Capture };

            //show the propeties dialog to the user for choice of the backup folder, and task schedule settings (if recurring).
            //block here until user finishes or cancels.
            taskPropertiesDialog.ShowDialog();

            //when the user picks OK, they have selecetd the backup folders. Create the task from 
            //the xml def saved in the dlg. Put the new task under the users control.
            if (taskPropertiesDialog.DialogResult.HasValue && (bool)taskPropertiesDialog.DialogResult)
            {
                // We need to perform an update again
                if (CanUpdateSyncServiceInstance())
                {
                    //create an instance of the backbone data implied by the current definition.
                    SyncTaskItem task = SyncTaskItemFactory.CreateTaskInstance(taskPropertiesDialog.TaskDefinition);

                    //save the new task to the data store
                    this._Model.SaveTask(task);

                    //auto-select the new item.
                    SyncView.TrySelectItem(task.Id);
                }
            }
        }

        /// <summary>
        /// Deletion is only requested from the service for each selected task. The local list does
        /// not change the model, so items disappear only when the service reports back.
        /// </summary>
        public void Delete()
        {
            if ((SelectedItems == null) ||
                (!CanUpdateSyncServiceInstance()))
            {
                return;
            }

            // Prompt user to confirm the deletion.
            MessageBoxResult confirmResult = MessageBox.Show(Application.Current.MainWindow, Resources.TaskSelectionDeleteConfirm,
                Resources.SyncManagerName, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (confirmResult != MessageBoxResult.Yes)
            {
                return;
            }

            // Grab the selection list. 
            List<SyncTaskItem> tasksForDeletion = new List<SyncTaskItem>();

            foreach (SyncTaskItem task in this.SyncView.SelectedItems)
            {
                tasksForDeletion.Add(task);
                EnsureDeleteRequest(task);
            }
        }

        public void DoCopyLog()
        {
            // We only copy details of one task, even if more are selected
            SyncTaskItem item = null;

            // Anything other than exactly one selected task does nothing, with no message shown.
            if ((SelectedItems != null) && (SelectedItems.Count == 1))
            {
                item = SelectedItems[0];
            }
            else
            {
                // Not exactly ignore as user can only click the log command if permitted. Silent fail.
                return;
            }

            // If still here, continue with the copy
            if (item != null)
            {
                // String builder to hold all log lines, moving them to new lines when needed
                StringBuilder actionHistoryBuilder = new StringBuilder();
                foreach (string actionHistoryLine in item.ActionHistory)
                {
                    actionHistoryBuilder.AppendLine(actionHistoryLine);
                }

                // Copy lines to clipboard.  User is free to paste log anywhere
                try
                {
                    // Clipboard access can fail when another process holds the clipboard. A failed
                    // log copy is ignored.
                    Clipboard.SetText(actionHistoryBuilder.ToString());
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// slightly hacky copy implementation.
        /// Create a shared clipboard format that's opaque.
        /// Which is just the selected set of tasks.  In a ctx specified source state.
        /// 
        /// You might ctx01 xfer items from multiple origin folders.  But of the same type.
        /// 
        /// Each instance retains the source ctx, and then the destination folder just re-
        /// sets a backbone publish context name, and re-obtains a data store folder.
        /// 
        /// It's just a way to duplicate tasks from one allocation point to another within
        /// the local NetAccess backbone.
        /// 
        /// Scenario: 
        /// - use drag & drop drag to a adjacent pane to a different ctx ?
        /// - select-copy, select peer ctx -> paste into that ctx
        /// - select-copy, stay within the view tab, paste as adjacent peer of that current context.
        /// - select-peer ctx ( tab 01 ) -> drag from peer view 01 to peer view 02?  Would only be allowed
        ///   for ctx view types that are writable (mod file etc.)
        /// </summary>
        public void DoCopy()
        {
            //always new selection for new copy event.
            SyncTaskClipboardFormat selection = new SyncTaskClipboardFormat(this.SelectedItems);
            // Copy and cut build the same payload; only Mode differs. DoPasteInternal does not
            // read Mode, so both paste new tasks alike.
            selection.Mode = SyncTaskClipboardFormat.SelectionMode.Copy;

            //need something to plugin to the system clipboard as a DataObject
            //wrappper
            System.Windows.DataObject dataObject = new System.Windows.DataObject();

            //plugin supported formats to that object.
            //common indicator is the app window that recorded the values.
            //eg it must be this module type that parses the structs
            dataObject.SetData(selection);

            // Clipboard calls go through COM and can throw when another process holds the
            // clipboard. Here the failure is reported to the user instead of being ignored.
            try
            {
                // expensive operartion, in particular it is subject to COM+ failures, thus we trap it and report it.
                Clipboard.Clear();

                // plug this format into the system clipboard.
                // - use cross appdomain memory copy types.
                Clipboard.SetDataObject(dataObject, false);
            }
            catch (Exception ex)
            {
                string message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorAccessingClipboard, ex.Message);
                MessageBoxResult mbr = MessageBox.Show(message, Resources.SyncManagerName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Cut is very similar to heading. However it prepares a set of items to be deleted from the current
        /// source folder and allocates them to a new destination folder.  Functionality here is similar 
        /// to the heading method.  We probably only need to add a flag "Mode = Cut" to the selection.
        /// and then on paste/drop, delete the source after a successful allocation for the new target directory.
        /// </summary>
        public void DoCut()
        {
            // Same as DoCopy but marked as a cut. The source tasks are not deleted here.
            SyncTaskClipboardFormat selection = new SyncTaskClipboardFormat(this.SelectedItems);
            selection.Mode = SyncTaskClipboardFormat.SelectionMode.Cut;

            DataObject dataObject = new DataObject();
            dataObject.SetData(selection);

            try
            {
                Clipboard.Clear();
                Clipboard.SetDataObject(dataObject, false);
            }
            catch (Exception ex)
            {
                string message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorAccessingClipboard, ex.Message);
                MessageBoxResult mbr = MessageBox.Show(message, Resources.SyncManagerName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Indicates whether clipboard contents itself can be pasted into this sync manager
        /// </summary>
        /// <returns></returns>
        public bool CanDoPaste()
        {
            //test that this module can copy into the buffer to obtain the shared struct.
            SyncTaskClipboardFormat selection = null;

            // GetData can throw for foreign or unreadable clipboard content. Any failure counts as
            // nothing to paste.
            try
            {
                IDataObject dataObject = Clipboard.GetDataObject();

                selection = (SyncTaskClipboardFormat)dataObject.GetData(typeof(SyncTaskClipboardFormat));
            }
            catch (Exception)
            {
                return false;
            }

            //because of the way we test this, we can detect if it is empty or not.
            if (null == selection)
                return false;

            return true;
        }

        /// <summary>
        /// Paste any copied or cut tasks into the model and save them into the data store 
        /// of the view context.
        /// </summary>
        public void DoPaste()
        {
            // The clipboard is cleared after reading, so each copy or cut can be pasted only once.
            SyncTaskClipboardFormat selection = null;
            try
            {
                IDataObject dataObject = Clipboard.GetDataObject();

                //the content must have been written from another place, there is nothing in here.
                selection = (SyncTaskClipboardFormat)dataObject.GetData(typeof(SyncTaskClipboardFormat));

                //always clear, so next paste does not fill out again.
                Clipboard.Clear();
            }
            catch (Exception)
            {
                return;
            }


            //if we've got a selection still, we're ready to write it out to the folder.
            if (null != selection)
            {
                // Tasks always go into this instance's own folder, whichever folder they were
                // copied from.
                DoPasteInternal(selection, this.Folder);
            }
        }

        /// <summary>
        /// show properties dialog
        /// </summary>
        public void DoShowProperties()
        {
            //not possible right now
            if (!CanUpdateSyncServiceInstance() || this.SelectedItems == null)
            {
                return;
            }

            if (this.SelectedItems.Count == 1)
            {
                SyncTaskItem selectedItem = this.SelectedItems[0];
                // The edit dialog works on a copy of the task built from its XML, so cancelling
                // leaves selectedItem unchanged.
                string taskXml = selectedItem.GenerateXml(selectedItem);

                TaskPropertiesDialog taskPropertiesDialog = new TaskPropertiesDialog();

                //pop up the props dialog to the main window.
                taskPropertiesDialog.Owner = Application.Current.MainWindow;
                taskPropertiesDialog.CommandBindings.Add(this.NetworkAccessInfoCmdBinding);

                //ensure this dialog experience is invoked in edit mode
                taskPropertiesDialog.State = TaskPropertiesDialog.DialogState.Edit;

                //grant access to this model to that dialog box, so it can use the ui context
                //which is folder, and the service folder information in order to generate script only.
                taskPropertiesDialog.SyncServiceModel = this.Model;

                //init the dialog box with the task's data on edit.
                taskPropertiesDialog.TaskId = selectedItem.DataStore.Pointer.Guid;

                //allocate a task class instance on the basis of the xml.
                taskPropertiesDialog.TaskDefinition = SyncTaskDefinitionCore.CreateInstance(taskXml);

                //make the properties dialog a client's of the data set for folder info etc.
                //display the dialog
                taskPropertiesDialog.ShowDialog();

                //early exit if the user cancels the edit or closes the window
                if (taskPropertiesDialog.DialogResult.HasValue && (bool)taskPropertiesDialog.DialogResult)
                {
                    //update the task on the basis of the returned definition.
                    if (this.CanUpdateSyncServiceInstance())
                    {
                        // Connection and folder state are checked again after the modal dialog,
                        // since they may have changed while it was open.
                        this._Model.UpdateTask(selectedItem, taskPropertiesDialog.TaskDefinition);
                    }
                }
            }
        }

        /// <summary>
        /// Test whether one node is selected.  Used mainly for all commands that require enable and disable.
        /// </summary>
        /// <returns></returns>
        public bool HasSingleItemSelected()
        {
            if (SelectedItems == null)
            {
                return false;
            }

            if (SelectedItems.Count == 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Test whether at least one item is selected.  Used primarily for copy commands.
        /// </summary>
        /// <returns></returns>
        public bool HasItemsSelected()
        {
            if ((SelectedItems == null) || (SelectedItems.Count == 0))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Indicates whether any/all selections can be deleted.  This means, it can be 0 to 1 peer items selected.
        /// As soon as a hierarchy is included, assume that we want to reject the context.
        /// Or, depending on what we do on delete, the result might be a new selection model where all items selected
        /// allow for locked hierarchy deletion vs. the root parent folder task.
        /// </summary>
        /// <returns>Whether deletion is allowed</returns>
        public bool CanDeleteSelection()
        {
            // Check basic settings
            if ((Connection == null) || (Connection.LocalServer == null) || (SelectedItems == null) || (SelectedItems.Count == 0))
            {
                return false;
            }

            // Deletion is refused when any selected task is active or its status cannot be read,
            // so a mixed selection disables delete.
            bool canDeleteSelection = true;

            // Check if we can delete any of the selected tasks, meaning they are not in an active status. 
            foreach (SyncTaskItem selectedItem in SelectedItems)
            {
                SyncTaskStatusValue? statusResult = GetTaskStatus(selectedItem);

                if (statusResult == null)
                {
                    canDeleteSelection = false;
                    break;
                }

                if ((statusResult != null) && (statusResult == SyncTaskStatusValue.Active))
                {
                    canDeleteSelection = false;
                    break;
                }
            }

            return canDeleteSelection;
        }

        /// <summary>
        /// Indicates whether any items are True currently. status - we don't check the action history.
        /// </summary>
        public bool CanActivateSelection()
        {
            if (!HasItemsSelected())
            {
                return false;
            }

            bool isActive = false;

            // Check the model for a reliable answer when it comes to triggers and time spans
            isActive = this._Model.CanActivateTask(SelectedItems);

            return isActive;
        }

        /// <summary>
        /// Test whether there is a single selection of a task that is currently in an active status.  If yes, and the selection is active, then this is enabled.
        /// </summary>
        /// <returns>Whether any selected task is active and can be deactivated</returns>
        public bool CanDectivateSelection()
        {
            if (!HasItemsSelected())
            {
                return false;
            }

            bool isActive = false;

            // Status is compared as text against the enum's integer value, e.g. if Active were 1
            // the match is "1". A status stored as the enum name would not match.
            string activeString = ((int)SyncTaskStatusValue.Active).ToString(CultureInfo.InvariantCulture);
            foreach (SyncTaskItem task in SelectedItems)
            {
                string taskStatusString = task.Status.Value.ToString();
                if (String.Compare(taskStatusString, activeString, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    isActive = true;
                    break;
                }
            }

            return isActive;
        }

        /// <summary>
        /// This command sets the keep log result.  The core will know what to do with the flag change!
        /// </summary>
        public void DoStartLastActionHistory()
        {
            // No null check on SelectedItems here, unlike the Can… methods; callers are expected
            // to invoke this only when those return true.
            foreach (SyncTaskItem task in SelectedItems)
            {
                _Model.StartActionHistory(task);
            }
        }

        /// <summary>
        /// This command sets the keep log result.  The core will know what to do with the flag change!
        /// </summary>
        public void DoStopLastActionHistory()
        {
            foreach (SyncTaskItem task in SelectedItems)
            {
                _Model.StopActionHistory(task);
            }
        }

        /// <summary>
        /// Start action history acceptance condtion - is any of the selected tasks 
        /// keeping the log.  Must allow for a mix of keeps and non-keeps for any
        /// possible user scenario.  Mostly should be static after first use batches 
        /// of tasks.  Only event to inject volatility is creation of a new task, which
        /// might be default Keep/ Non-keep.
        /// </summary>
        public bool CanStartLastActionHistory()
        {
            //just mask off this button if no items selected
            if (!HasItemsSelected())
            {
                return false;
            }

            //one lasest isn't keeping the log, this is enabled
            foreach (SyncTaskItem task in this.SelectedItems)
            {
                // Enabled when at least one selected task is not keeping history;
                // CanStopLastActionHistory is its mirror, so a mixed selection enables both.
                if (false == task.IsKeepingLastActionHistory)
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Stop action history acceptance condtion - is any of the selected tasks 
        /// keeping the log.  Must allow for a mix of keeps and non-keeps for any
        /// possible user scenario.  Mostly should be static after first use batches 
        /// of tasks.  Only event to inject volatility is creation of a new task, which
        /// might be default Keep/ Non-keep.
        /// </summary>
        public bool CanStopLastActionHistory()
        {
            //just mask off this button if no items selected
            if (!HasItemsSelected())
            {
                return false;
            }

            //one of the items selected is keeping the log, this is enabled.
            foreach (SyncTaskItem task in this.SelectedItems)
            {
                if (task.IsKeepingLastActionHistory)
                    return true;
            }

            return false;
        }

        //show network credentials dialog
        public void DoGetNetworkAccountInfo()
        {
            //not possible right now
            if (!this.CanUpdateSyncServiceInstance())
            {
                return;
            }

            NetworkAccountInfo dialog = new NetworkAccountInfo();

            //pop up the props dialog to the main window.
            dialog.Owner = Application.Current.MainWindow;
            dialog.NetworkAccessInfo = this._Model.GetNetworkAccessInfo();

            //display the dialog
            bool? success = dialog.ShowDialog();
            // Connection state is checked again after the modal dialog before saving the
            // credentials.
            if ((true == success) && this.CanUpdateSyncServiceInstance())
            {
                //update the SS to store the newly captured credentails and chosen access settigns.
                //dump it to the selected party.
                this._Model.SaveNetworkAccessInfo(dialog.NetworkAccessInfo);
            }
        }

        /// <summary>
        /// Clear the action history for the selected view group.
        /// The view group needs to be a single selection.
        /// </summary>
        public void DoClearLastActionHistory()
        {
            foreach (SyncTaskItem task in SelectedItems)
            {
                task.ClearActionHistory();
            }
        }

        /// <summary>
        /// Set the selected items to an active state
        /// </summary>
        public void Activate()
        {
            //update if it is not already running.
            string activeString = ((int)SyncTaskStatusValue.Active).ToString(CultureInfo.InvariantCulture);
            // Only tasks not already active get a command, so repeating Activate sends nothing for
            // tasks that are already active.
            foreach (SyncTaskItem task in this.SelectedItems)
            {
                string value = task.Status.Value.ToString();
                if (String.Compare(value, activeString, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    EnsureTaskStatusUpdates(task, SyncTaskStatusValue.Active);
                }
            }
        }

        /// <summary>
        /// Set the selected items to an deactivated
        /// </summary>
        public void Deactivate()
        {
            //update if it is not already stopped..
            string activeString = ((int)SyncTaskStatusValue.Active).ToString(CultureInfo.InvariantCulture);
            foreach (SyncTaskItem task in SelectedItems)
            {
                string value = task.Status.Value.ToString();
                if (String.Compare(value, activeString, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    EnsureTaskStatusUpdates(task, SyncTaskStatusValue.Inactive);
                }
            }
        }
        #endregion

        #region programmatic entry points

        public void UnWireModelAndDependencies()
        {
            // Detach before UnInitialize so state changes made during teardown do not reach this
            // instance.
            _Model.PropertyChanged -= this.model_PropertyChanged;
            _Model.UnInitialize();
        }

        /// <summary>
        /// All "cut" and "copy" commands place new supported clipboard formats.
        /// To paste them we need a second copy implementaiton which grabs a support format (common recorder) and then dynamically generates new
        /// selections and "dumps" them into the suitable service folder.
        /// </summary>
        /// <param name="selection"></param>
        /// <param name="destinationServiceFolder"></param>
        void DoPasteInternal(SyncTaskClipboardFormat selection, BackboneDataFolder destinationServiceFolder)
        {
            //no updates possible, inform the user.
            if (!CanUpdateSyncServiceInstance()) return;

            //yikes, being called into a non-folder instance
            if (null == destinationServiceFolder) return;

            //place the format into the directory.
            foreach (string taskDef in selection.SyncTaskList)
            {
                //create for each task again from the buffer
                //can't just move the hosting objects around.
                SyncTaskItem task = SyncTaskItemFactory.CreateTaskInstance(taskDef);

                //skip the task if it could not be created.
                if (null != _Model && null != task)
                    _Model.SaveTask(task);
            }
        }

        /// <summary>
        /// Common function - invoked by the single and multi-selection context menu commands.
        /// </summary>
        /// <param name="newStatus"></param>
        void UpdateStatus(SyncTaskStatusValue newStatus)
        {
            // Public callers are not shown; unlike Activate and Deactivate it sends the command
            // even when the task already has the target status.
            if (!this.CanUpdateSyncServiceInstance() || this.SelectedItems == null) return;

            foreach (SyncTaskItem gridItem in SelectedItems)
            {
                SyncTaskItem task = gridItem;

                if (task != null)
                {
                    EnsureTaskStatusUpdates(task, newStatus);
                }
            }
        }

        /// <summary>
        /// For commands that need to be propagated to the active backbone service instance's end, this function will forward the command.
        /// </summary>
        /// <param name="task"></param>
        void EnsureDeleteRequest(SyncTaskItem task)
        {
            if (task != null)
            {
                // We need to send a request to the host to initiate a status change on the underlying task relative to the selection context group.
                SyncDSRoutedCommand cmdType = SyncDSRoutedCommand.DeleteCommand;

                string encodedTaskDef = SyncCommandEncoder.Encode(SyncDSRoutedCommand.DeleteCommand, task);

                // Send the command to the service.
                SendStatusUpdateCommands(encodedTaskDef, (int)cmdType);
            }
        }

        void EnsureTaskStatusUpdates(SyncTaskItem task, SyncTaskStatusValue newStatus)
        {
            if (task != null)
            {
                // The command to execute for the transaction
                SyncDSRoutedCommand cmdType = SyncDSRoutedCommand.ActivateCommand;

                // Encode the xml string data for the potential message
                string encodedTaskDef;

                // Handle the status versus the command data
                switch (newStatus)
                {
                    // Any status other than Active or Inactive leaves cmdType as ActivateCommand
                    // with the client status unchanged, and that command is still sent.
                    case SyncTaskStatusValue.Active:
                        cmdType = SyncDSRoutedCommand.ActivateCommand;
                        task.ClientSideTaskStatus = ClientSyncTaskStatusValue.Active;
                        break;
                    case SyncTaskStatusValue.Inactive:
                        cmdType = SyncDSRoutedCommand.DeactivateCommand;
                        task.ClientSideTaskStatus = ClientSyncTaskStatusValue.Inactive;
                        break;
                }

                // we need to send a request to the host to initiate a status change on the underlying task relative to the selection context group.
                encodedTaskDef = SyncCommandEncoder.Encode(cmdType, task);

                // send the command to the service.
                SendStatusUpdateCommands(encodedTaskDef, (int)cmdType);
            }
        }

        /// <summary>
        /// If the host permits adding transactions, wright the datastore into the service host.
        /// </summary>
        /// <param name="commandData"></param>
        /// <param name="commandDataType"></param>
        void SendStatusUpdateCommands(string commandData, int commandDataType)
        {
            // When there is no connection the command is dropped with no error, and the
            // client-side status set earlier stays changed.
            if (this.Connection != null)
            {
                // the process ID is always self referential.
                IApplicationIdentifier targetBackboneIdentity = LocalBackboneServer.GetApplicationIdentifier(_Folder);

                // route a command to the host in the form of a call to this API
                this.Connection.SendCommand(targetBackboneIdentity,
                        commandDataType,
                            commandData);
            }
        }

        /// <summary>
        /// General routine ensuring the model is valid still before service requests. 
        /// All service ops required for modifying a task succeed only when this is true.
        /// All "Cut," "Paste," and "Copy" ops can succeed w/o this being valid.  But all "save data" service ops require this to be valid first.
        /// </summary>
        /// <returns>Whether update is allowed</returns>
        bool CanUpdateSyncServiceInstance()
        {
            // Every failure path shows its own message box, so callers just return. Calling this
            // twice in one action can show a message twice.
            bool result = true;

            // Be sure model data is not null and backbone services still exist as needed
            if ((_Model == null) || (Connection == null) || (Folder == null))
            {
                MessageBox.Show(Application.Current.MainWindow, Resources.SyncManagerInitializationError,
                    Resources.SyncManagerName, MessageBoxButton.OK, MessageBoxImage.Exclamation);

                result = false;
            }
            else
            {
                // Be sure the local data server identity is still connected
                if (!Connection.LocalServer.IsDataServerConnected)
                {
                    MessageBox.Show(Application.Current.MainWindow, Resources.SyncManagerNotConnected,
                        Resources.SyncManagerName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    // This branch returns early, so IsReadyForTransactions is not cleared and the
                    // ribbon is not requeried for a lost connection.
                    return false;
                }

                // Be sure the current active sync service folder still exists and is accessible
                if (Folder.IsDeleted || !Connection.CanAppendPublish(_Model.Folder))
                {
                    result = false;

                    //could be ok but no longer accessible
                    MessageBox.Show(Application.Current.MainWindow, Resources.SyncServiceFolderNoLongerAccessible,
                        Resources.SyncManagerName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }

            // Refresh the ribbon status for update requirements
            IsReadyForTransactions = result;
            // Requery only when blocked, so command buttons disable right after a failed check.
            if (!IsReadyForTransactions)
            {
                CommandManager.InvalidateRequerySuggested();
            }

            return result;
        }

        SyncTaskStatusValue? GetTaskStatus(SyncTaskItem task)
        {
            SyncTaskStatusValue taskStatusValue = SyncTaskStatusValue.Active;

            if (task == null)
            {
                return null;
            }

            if ((task.Status == null) || (task.Status == null))
            {
                return null;
            }

            try
            {
                // TryParse returns false instead of throwing. On failure it sets the value to the
                // enum default, so an unreadable status becomes the default value, not null.
                Enum.TryParse<SyncTaskStatusValue>(task.Status.Value.ToString(), out taskStatusValue);
            }
            catch
            {
                return null;
            }

            return taskStatusValue;
        }


        /// <summary>
        /// Instantiate the supporting objects for this instance.
        /// </summary>
        void InitializeUIReferences()
        {
            // The view must exist before the model is assigned to it, and the model needs Folder
            // and Connection already set by the constructor.
            SyncView = new SyncManagerView();
            DisplayDockWindow.Content = SyncView;

            _Model = new SyncServiceInstanceClientDataModel(Folder,
                Connection);

            // The model may finish initializing later; model_PropertyChanged updates this flag
            // when that happens.
            IsReadyForTransactions = _Model.IsInitialized;

            //callback method for model info service->client db.
            _Model.PropertyChanged += this.model_PropertyChanged;

            //allocate the client PO to the CTX paged object in the view...
            SyncView.Model = this._Model;
        }

        /// <summary>
        /// Handler for model property change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            //watch for and resolve the initialize property as it is required
            if (e.PropertyName == "IsInitialized")
            {
                SyncServiceInstanceClientDataModel model = sender as SyncServiceInstanceClientDataModel;

                // Requery so ribbon commands pick up the new ready state without waiting for user
                // input.
                IsReadyForTransactions = model.IsInitialized;

                CommandManager.InvalidateRequerySuggested();
            }
        }

        #endregion
    }
}
