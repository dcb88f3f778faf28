/*
 * Opens the shared file open/save dialog to pick scripts and tasks, then reads or writes task data
 * either in the backbone data server or on the file system, depending on where the chosen item
 * lives. Saving serializes a ScriptEvent to XML through GetXmlStringForTask, which first resets
 * the task's schedule and watched locators in place according to its run mode. Backbone writes
 * must pass CheckFolderAccess; access failures, invalid names and a disconnected server are
 * reported with message boxes. Load and select methods return null or empty on cancel, and save
 * methods return false on cancel or failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Daltemex.Common;
using Daltemex.Controls;
using Daltemex.Controls.Dialogs;
using Daltemex.Data;
using Daltemex.Module;
using Daltemex.Script.Dialogs.Properties;
using Daltemex.Script.RunRequests;

namespace Daltemex.Script.Dialogs
{
    public static class TaskUtils
    {
        /// <summary>
        /// Public mutable fields: the dialog filters, default extensions and the Extension metadata
        /// written on backbone tasks all read them at call time.
        /// </summary>
        public static string ScriptExtension = "script";
        public static string TaskExtension = "task";

        #region File and Folder Browsing Helper Functions

        /// <summary>
        /// Returns the selected item's full name, or an empty string when nothing was chosen.
        /// </summary>
        public static string LoadScript(LocalBackboneServer localServer, AddInBase moduleRef)
        {
            var taskDialog = new FileOpenSaveDialog(ScriptExtension,
                        Resources.LoadScript,
                        Localized.GetCommonString(Localized.MoxieCommon.HelpCommonInit),
                        false,
                        true,
                        localServer,
                        FileOpenSaveDialog.FileViews.Small) { DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.MoxieScriptsFolder) };

            // Also resets DefaultDirectory to the scripts folder and adds the script and all-files
            // filters; it has to run before ShowDialog.
            SetupScriptDialogFilter(taskDialog);
            taskDialog.ModuleReference = moduleRef;

            bool? result = taskDialog.ShowDialog();
            // UserFoundItem counts as a selection even when ShowDialog did not return true.
            if (taskDialog.UserFoundItem || (result != null && (bool)result))
            {
                return taskDialog.SelectedItemFullName;
            }

            return string.Empty;
        }


        /// <summary>
        /// Returns the selected full name with its text in taskData, or null with taskData null on
        /// cancel or any failure.
        /// </summary>
        public static string LoadTask(LocalBackboneServer localServer, AddInBase moduelRef, out string taskData)
        {
            taskData = null;
            var taskDialog = new FileOpenSaveDialog(TaskExtension,
                                                            Resources.LoadTask,
                                                            Localized.GetCommonString(Localized.MoxieCommon.HelpCommonInit),
                                                            true,
                                                            true,
                                                            localServer,
                                                            FileOpenSaveDialog.FileViews.Small) { DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.MoxieTasksFolder) };

            SetupTaskDialogFilter(taskDialog);
            taskDialog.ModuleReference = moduelRef;
            bool? result = taskDialog.ShowDialog();

            if (taskDialog.UserFoundItem || (result != null && (bool)result))
            {
                if (taskDialog.SelectedIsFromBackbone)
                {
                    BackboneConnection backboneConnection = taskDialog.SelectedBackboneConnection;
                    BackboneDataFolder selectedFolder = taskDialog.SelectedBackboneDataFolder;

                    // Both the connection and the selected folder must be present; otherwise the
                    // result is null.
                    if (backboneConnection == null || selectedFolder == null)
                    {
                        return null;
                    }

                    BackboneDataPointer pointer = backboneConnection.ResolvePointer(taskDialog.SelectedItemFullName);

                    if (pointer.IsValid)
                    {
                        BackboneDataItem task = backboneConnection[pointer] as BackboneDataItem;

                        if (task != null)
                        {
                            // Marks the found item as task data before its value is read as a
                            // string; a non-string value leaves taskData null while the name is
                            // still returned.
                            task.DataType = BackboneDataType.ScriptTaskDataType;
                            taskData = backboneConnection[pointer].Value as string;
                            return taskDialog.SelectedItemFullName;
                        }
                    }
                }
                else
                {
                    // File-system selections are read whole from disk; a missing or unreadable
                    // file gives null.
                    if (LoadTaskDataFromFileSystem(taskDialog.SelectedItemFullName, out taskData))
                    {
                        return taskDialog.SelectedItemFullName;
                    }
                }
            }
            return null;
        }


        // This function opens a task item from the data server
        // and returns it's data through taskData. The task data is stored using xml serialized format.
        // Returns false if the item could not be found.
        public static bool LoadTask(BackboneConnection dataServer, string path, out string taskData)
        {
            // Same backbone lookup as the dialog-driven overload, for a known path: an invalid
            // pointer or a non-item target returns false with taskData null.
            taskData = null;
            BackboneDataPointer pointer = dataServer.ResolvePointer(path);

            if (pointer.IsValid)
            {
                BackboneDataItem task = dataServer[pointer] as BackboneDataItem;

                if (task != null)
                {
                    task.DataType = BackboneDataType.ScriptTaskDataType;
                    taskData = dataServer[pointer].Value as string;
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Returns false with taskValue null when the file does not exist or reading throws; an
        /// empty file returns true with an empty string.
        /// </summary>
        public static bool LoadTaskDataFromFileSystem(string fileName, out string taskValue)
        {
            taskValue = null;

            if (File.Exists(fileName))
            {
                try
                {
                    taskValue = File.ReadAllText(fileName);
                }
                catch
                {
                    return false;
                }
                return true;
            }

            return false;
        }


        //This function saves a task to the Data Server
        public static bool SaveAsTask(LocalBackboneServer localServer, ScriptEvent taskInfo, string initialFilename)
        {
            // Without a local server the dialog is never shown.
            if (localServer == null)
            {
                return false;
            }

            var taskDialog = new FileOpenSaveDialog(TaskExtension,
                                                            Resources.SaveTask,
                                                            Resources.Save,
                                                            false,
                                                            false,
                                                            localServer,
                                                            FileOpenSaveDialog.FileViews.Small) { DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.MoxieTasksFolder) };

            string fullDirectory;
            string filename;

            // A name starting with "|" is a backbone path and is split at its last "|". Example:
            // "|Tasks|Daily|backup.task" gives directory "|Tasks|Daily" and name "backup.task",
            // while "|x" gives an empty directory and "x". Any other name goes through
            // Path.GetFullPath, and Path.GetFileName supplies the name.
            if (initialFilename.IndexOf("|", StringComparison.Ordinal) == 0)
            {
                fullDirectory = initialFilename.Substring(0, initialFilename.LastIndexOf("|", StringComparison.Ordinal));
                filename = initialFilename.Substring(initialFilename.LastIndexOf("|", StringComparison.Ordinal) + 1);
            }
            else
            {
                fullDirectory = Path.GetFullPath(initialFilename);
                filename = Path.GetFileName(initialFilename);
            }

            taskDialog.InitialDirectory = fullDirectory;
            taskDialog.InitialDirectorySelectedItemName = filename;

            SetupTaskDialogFilter(taskDialog);

            bool? result = taskDialog.ShowDialog();

            // Unlike the load methods, only a true dialog result with a non-empty item name
            // proceeds; UserFoundItem is not considered here.
            if (result != null && (bool)result && !string.IsNullOrEmpty(taskDialog.SelectedItemName))
            {
                if (string.IsNullOrEmpty(taskDialog.SelectedItemFullName))
                {
                    return false;
                }

                // The bare item name becomes the backbone item's name and is appended to the
                // folder path to look it up.
                string value = taskDialog.SelectedItemName;

                //save to the backbone
                if (taskDialog.SelectedIsFromBackbone)
                {
                    BackboneConnection backboneConnection = taskDialog.SelectedBackboneConnection;
                    BackboneDataFolder selectedFolder = taskDialog.SelectedBackboneDataFolder;
                    if (backboneConnection == null || selectedFolder == null)
                    {
                        return false;
                    }

                    // The folder's string form plus the "|" separator, e.g. "|Tasks" becomes
                    // "|Tasks|" and then "|Tasks|backup.task".
                    string fullFolderPath = selectedFolder.ToString() + "|";

                    BackboneDataPointer pointer = backboneConnection.ResolvePointer(fullFolderPath + value);

                    // The connection root is never written to, and the folder must allow creating
                    // and writing; otherwise an access-denied message is shown and false returned.
                    if (selectedFolder != backboneConnection.Root && CheckFolderAccess(backboneConnection, selectedFolder))
                    {
                        // No item at that path yet: a new task item is built from the XML, tagged
                        // with the Extension metadata, appended to the folder and the folder is
                        // published.
                        if (pointer == null || !pointer.IsValid)
                        {
                            string desXml = GetXmlStringForTask(taskInfo);
                            var newTask = new BackboneDataItem(value, desXml, BackboneDataType.ScriptTaskDataType);

                            // Public script metadata extention for access
                            newTask.SystemMetadata.Add("Extension", new MetaDataField("Extension", TaskExtension));

                            backboneConnection.AppendPublishItem(selectedFolder, newTask);
                            backboneConnection.PublishFolder(selectedFolder);

                            backboneConnection.ResolvePointer(fullFolderPath + value);
                        }
                        else
                        {
                            // An existing item is overwritten: its data type and Extension
                            // metadata are set first, then its value is replaced with fresh XML.
                            var task = backboneConnection[pointer] as BackboneDataItem;
                            if (task != null)
                            {
                                task.DataType = BackboneDataType.ScriptTaskDataType;

                                if (task.SystemMetadata.ContainsKey("Extension"))
                                {
                                    task.SystemMetadata["Extension"].Value = TaskExtension;
                                }
                                else
                                {
                                    task.SystemMetadata.Add("Extension", new MetaDataField("Extension", TaskExtension));
                                }

                                backboneConnection[pointer].Value = GetXmlStringForTask(taskInfo);
                            }
                            else
                            {
                                // The name resolves to a folder rather than an item, so the user
                                // gets an invalid-name error and nothing is saved.
                                var folder = backboneConnection.GetFolder(pointer);
                                if (folder != null)
                                {
                                    System.Windows.Forms.MessageBox.Show(string.Format(Resources.InvalidNameInfo, pointer.Name), Resources.InvalidTaskName,
                                                                         System.Windows.Forms.MessageBoxButtons.OK,
                                                                         System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxDefaultButton.Button1);

                                    return false;
                                }
                            }
                        }
                    }
                    else
                    {
                        ShowAccessDeniedMessage(Resources.UnableToSaveFileToFolder);
                        return false;
                    }

                    return true;
                }
                else if (SaveTaskDataToFileSystem(taskDialog.SelectedItemFullName, taskInfo))
                {
                    // File-system targets are written as XML to the selected full name,
                    // overwriting any existing file.
                    return true;
                }
            }

            return false;
        }


        public static bool SaveTaskData(string fileName, BackboneConnection dataServer, ScriptEvent taskInfo)
        {
            // The XML is built before the connection check, so the task's schedule and watched
            // locators are reset in place even when the save does not happen.
            string desXml = GetXmlStringForTask(taskInfo);

            if (dataServer != null && dataServer.LocalServer.IsDataServerConnected)
            {
                try
                {
                    BackboneDataPointer pointer = dataServer.ResolvePointer(fileName, false, false);

                    // A null or invalid pointer skips the write and ends in the silent false after
                    // the try block.
                    if (pointer != null && pointer.IsValid)
                    {
                        var newTask = dataServer[pointer] as BackboneDataItem;

                        // Root-level items with no parent skip the folder check. A pointer that
                        // resolves to something other than a data item also lands in the
                        // access-denied branch.
                        if (newTask != null && (newTask.Parent == null || (CheckFolderAccess(dataServer, newTask.Parent))))
                        {
                            newTask.DataType = BackboneDataType.ScriptTaskDataType;
                            newTask.Value = desXml;
                            return true;
                        }
                        else
                        {
                            ShowAccessDeniedMessage(Resources.UnableToSaveFileToFolder);
                            return false;
                        }
                    }
                    
                }
                catch
                {
                    // Any exception during lookup or write is swallowed and reported only as
                    // false.
                    return false;
                }

                return false;
            }

            // Reached only when there is no connection object or its local server reports no
            // data-server connection.
            System.Windows.Forms.MessageBox.Show(Resources.UnableToSaveTaskToTheDataServer + Environment.NewLine + Resources.MoxieStudioIsNotConnectedToTheDataServer, 
                                                 Resources.UnableToSave,
                                                 System.Windows.Forms.MessageBoxButtons.OK,
                                                 System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);

            return false;
        }

        public static bool SaveTaskDataToFileSystem(string fileName, ScriptEvent taskInfo)
        {
            string desXml = GetXmlStringForTask(taskInfo);

            try
            {
                // File.CreateText creates the file or truncates an existing one; a failure in
                // opening or writing returns false.
                using (StreamWriter outfile = File.CreateText(fileName))
                {
                    outfile.Write(desXml);
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Multi-select variant that returns every chosen item, or null on cancel.
        /// </summary>
        public static List<string> SelectScriptTasks(LocalBackboneServer localServer, AddInBase moduleRef)
        {
            var taskDialog = new FileOpenSaveDialog(TaskExtension,
                                                    Resources.LoadTask,
                                                    Localized.GetCommonString(Localized.MoxieCommon.HelpCommonInit),
                                                    false,
                                                    true,
                                                    localServer,
                                                    FileOpenSaveDialog.FileViews.Small) { DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.MoxieTasksFolder), ModuleReference = moduleRef, AllowMultiSelect = true };

            SetupTaskDialogFilter(taskDialog);

            bool? result = taskDialog.ShowDialog();

            if (taskDialog.UserFoundItem || (result != null && (bool)result))
            {
                return taskDialog.SelectedItems;
            }

            return null;
        }

        private static bool CheckFolderAccess(BackboneConnection backboneConnection, BackboneDataFolder selectedFolder)
        {
            // Three conditions must all hold: the folder's permissions allow new items, the
            // connection can append-publish to it, and its access attributes include both Create
            // and Write.
            if (BackboneDataPermissions.IsNewItemPermitted(selectedFolder) && backboneConnection.CanAppendPublish(selectedFolder))
            {
                AccessAttributes folderAccess;
                // Missing metadata, or metadata of another data type, is treated as
                // AccessAttributes.All, i.e. unrestricted.
                if (selectedFolder.SystemMetadata.TryGetValue("AccessAttributes", out MetaDataField dataAccessMetadata) && dataAccessMetadata.DataType == BackboneDataType.AccessAttributesDataType)
                {
                    folderAccess = (AccessAttributes)dataAccessMetadata.Value;
                }
                else
                {
                    folderAccess = AccessAttributes.All;
                }

                // Both flags are required: a folder marked Create only gives Create, which is not
                // equal to Create|Write, so the result is false.
                if ((folderAccess & (AccessAttributes.Create | AccessAttributes.Write)) == (AccessAttributes.Create | AccessAttributes.Write))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Filters use the "label|pattern" form, here "*.script" first and then all files;
        /// DefaultDirectory is set again, overriding any earlier value.
        /// </summary>
        private static void SetupScriptDialogFilter(FileOpenSaveDialog taskDialog)
        {
            taskDialog.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.MoxieScriptsFolder);
            taskDialog.DefaultExtension = ScriptExtension;
            taskDialog.AddFileFilter(Resources.MoxieScripts + "|*." + ScriptExtension);
            taskDialog.AddFileFilter(Resources.AllFiles + " (*.*)|*.*");
        }
        private static void SetupTaskDialogFilter(FileOpenSaveDialog taskDialog)
        {
            taskDialog.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.MoxieTasksFolder);
            taskDialog.DefaultExtension = TaskExtension;
            taskDialog.AddFileFilter(Resources.MoxieTasks + "|*." + TaskExtension);
            taskDialog.AddFileFilter(Resources.AllFiles + " (*.*)|*.*");
        }

        /// <summary>
        /// Shows an error box titled with the localized AccessDenied text.
        /// </summary>
        private static void ShowAccessDeniedMessage(string text)
        {
            MessageBox.Show(text, Resources.AccessDenied, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        #endregion

        #region Functions to deal with ScriptInfo

        // This function takes a task object and returns a string used for serializiation
        private static string GetXmlStringForTask(ScriptEvent task)
        {
            // ResetScriptTaskValues returns the same instance, so the caller's ScriptEvent is
            // changed before being serialized.
            ScriptEvent scriptTaskToSave = ResetScriptTaskValues(task);
            return ScriptEventProcessor.GetXml(scriptTaskToSave);
        }

        /// <summary>
        /// A null task is returned as is, and no reset happens.
        /// </summary>
        private static ScriptEvent ResetScriptTaskValues(ScriptEvent task)
        {
            if (task == null)
            {
                return task;
            }

            // Off and OnStartup reset both parts. ValueChange resets only the schedule, Timed
            // clears only watched locators, and ValueChangeAndTimed and other modes are left as
            // they are.
            switch (task.RunMode)
            {
                case ScriptRunMode.Off:
                    ResetTimedValues(task.TimedSettings);
                    ResetValueChangeSettings(task);
                    break;

                case ScriptRunMode.ValueChange:
                    ResetTimedValues(task.TimedSettings);
                    break;

                case ScriptRunMode.Timed:
                    ResetValueChangeSettings(task);
                    break;
                    
                case ScriptRunMode.ValueChangeAndTimed:
                    break;

                case ScriptRunMode.OnStartup:
                    ResetTimedValues(task.TimedSettings);
                    ResetValueChangeSettings(task);
                    break;

            }

            return task;
        }

        /// <summary>
        /// Empties the list on the task object itself, so the caller sees the watched locators
        /// removed.
        /// </summary>
        private static void ResetValueChangeSettings(ScriptEvent task)
        {
            // Clear the WatchedLocators
            task.WatchedLocators.Clear();
        }

        private static void ResetTimedValues(ScriptTimedSettings timedSettings)
        {
            // Null settings are skipped, which leaves the ValueChange and Off cases with only
            // their other reset.
            if (timedSettings == null)
            {
                return;
            }

            // Restores the default schedule: all day, interval 60000, a window from 00:00:00 to
            // 23:59:59 and, below, all seven weekdays enabled.
            timedSettings.AllDay = true;
            timedSettings.Interval = 60000;
            timedSettings.StartTime = TimeSpan.Zero;
            timedSettings.EndTime = new TimeSpan(23, 59, 59);

            // Set days of week
            timedSettings.DaysOfWeek.Monday = true;
            timedSettings.DaysOfWeek.Tuesday = true;
            timedSettings.DaysOfWeek.Wednesday = true;
            timedSettings.DaysOfWeek.Thursday = true;
            timedSettings.DaysOfWeek.Friday = true;
            timedSettings.DaysOfWeek.Saturday = true;
            timedSettings.DaysOfWeek.Sunday = true;
        }

        #endregion

    }
}
