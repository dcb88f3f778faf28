/*
 * Static helpers for the data manager's folder tree. They cover name and path constants, draft and
 * release folder lookups by system metadata, and tests that classify a folder as a workspace or as
 * the scripts folder. There are also duplicate-name checks that show a message, extension tests
 * driven by the Extension system metadata field, and culture-aware number and date formatting.
 * When the draft and release lookups meet a textual marker value, they rewrite it to its integer
 * form in place, so the metadata they touch can change as a side effect.
 */
using Daltemex.Common;
using Daltemex.Data;
using Daltemex.DataManager.Properties;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using Daltemex.Controls;
using StandardFolderTypes = Daltemex.Controls.FolderTypes;

namespace Daltemex.DataManager
{
    /// <summary>
    /// Holds no state: every member is a constant or a static method, so nothing needs setting up
    /// before a call.
    /// </summary>
    public static class DataUtil
    {

        /// <summary>
        /// WORKSPACE and SCHEDULING Schedules extension
        /// </summary>
        public const string ScheduleExtension = "sched";

        /// <summary>
        /// WORKSPACE and SCHEDULING Layouts extension
        /// </summary>
        public const string LayoutExtension = "layout";

        /// <summary>
        /// WORKSPACE and SCHEDULING Scripts extension
        /// </summary>
        public const string ScriptExtension = "script";

        /// <summary>
        /// WORKSPACE AND SCHEDULING PlayList extension
        /// </summary>
        public const string PlayListExtension = "play";

        /// <summary>
        /// Log view extension
        /// </summary>
        public const string LogViewExtension = "logview";

        /// <summary>
        /// SCHEDULING Transmission Schedule extension
        /// </summary>
        public const string TransmissionScheduleExtension = "tsched";

        /// <summary>
        /// SCHEDULING Converter Schedule extension
        /// </summary>
        public const string ConverterScheduleExtension = "convert";

        /// <summary>
        /// SYSTEM Player Manager View extension
        /// </summary>
        public const string PlayerManagereViewEnxtension = "Playerview";
        /// <summary>
        /// SYSYTEM System View extension
        /// </summary>
        public const string SystemViewEnxtension = "systemview";

        /// <summary>
        /// SYSTEM Date Manager View extension
        /// </summary>
        public const string DataManagerViewEnxtension = "datamanagerview";

        /// <summary>
        /// WORKSPACE MAPS extension
        /// </summary>
        public const string MapExtension = "mmap";

        #region Draft and Release

        /// <summary>
        /// A draft folder carries system metadata under the key DraftSysMetadataKeyValue. Its value
        /// is either the decimal text of the StandardFolderTypes.Draft integer or this textual
        /// marker, and GetDraftFolder replaces the marker with the integer.
        /// </summary>
        public const string DraftSysMetadataFieldValue = "telvidor_draft_folder";
        public const string DraftSysMetadataKeyValue = "Draft";
        public const string DraftFolderName = "Draft";

        /// <summary>
        /// Release counterparts of the draft values. GetReleaseFolder accepts the same two value
        /// forms and converts the textual marker in the same way.
        /// </summary>
        public const string ReleaseSysMetadataFieldValue = "telvidor_release_folder";
        public const string ReleaseSysMetadataKeyValue = "Release";
        public const string ReleaseFolderName = "Release";
        #endregion

        /// <summary>
        /// DataPipe part of the Unified Folder View
        /// </summary>
        public const string DP3Path = @"||Data|Sources|DataPipe";

        /// <summary>
        /// Local counterpart of DP3Path. IsGlobalOrLocalDataPipeSheet accepts a pointer whose Path
        /// equals either one, ignoring case.
        /// </summary>
        public const string DP3LocalPath = @"||Data|Sources|Local";

        /// <summary>
        /// Network part of the Unified Folder View
        /// </summary>
        public const string RootDirectoryNameNetwork = "Network";

        /// <summary>
        /// Computers part of the Unified Folder View
        /// </summary>
        public const string Computers = "Computers";

        /// <summary>
        /// Forest part of the Unified Folder View
        /// </summary>
        public const string Forest = "[Forest]";

        /// <summary>
        /// Domain part of the Unified Folder View
        /// </summary>
        public const string Domain = "[Domain]";

        /// <summary>
        /// Workgroup part of the Unified Folder View
        /// </summary>
        public const string Workgroup = "[Workgroup]";

        public const string Groups = "Groups";

        public const string Users = "Users";

        /// <summary>
        /// Compared case-sensitively in IsWorkspacesSelected and in the two-argument IsWorkspace,
        /// but ignoring case in the one-argument IsWorkspace.
        /// </summary>
        public const string WorkspaceFolderName = "Workspaces";

        /// <summary>
        /// Name of the personal workspace folder directly under a user's folder. The two-argument
        /// IsWorkspace matches it ignoring case.
        /// </summary>
        public const string PersonalWorkspaceFolderName = "Data";

        /// <summary>
        /// IsScriptsFolder matches this, ignoring case, against a folder's full pointer path.
        /// </summary>
        public const string ScriptsFolderPath = @"||Data|Applications|Script Builder|Scripts";

        /// <summary>
        /// Default Workspace Folder Name
        /// </summary>
        public const string DefaultWorkspaceName = "Workspace 1";



        #region Draft / Release

        /// <summary>
        /// Tokenizes the item's full path, then for each count i from 1 up to the token total asks
        /// the connection to resolve the tokens. The first resolved folder that has the Draft
        /// system metadata key decides the result. A null field value ends the search at once with
        /// null, while a value matching neither form lets the loop go on. Returns null when nothing
        /// matches.
        /// </summary>
        public static BackboneDataFolder GetDraftFolder(BackboneDataPointer sourceItemPointer, BackboneConnection connection)
        {
            LocatorTokenCollection collection = LocatorTokenizer.Parse(sourceItemPointer.FullPath);
            for (int i = 1; i <= collection.Count; i++)
            {
                BackboneDataPointer ptr = connection.ResolveTokens(collection, i);
                if (ptr != null && ptr.Type == PointerType.Folder)
                {
                    BackboneDataFolder folder = connection.GetFolder(ptr);
                    MetaDataField field;
                    if (folder != null && folder.SystemMetadata.TryGetValue(DraftSysMetadataKeyValue, out field))
                    {
                        // This can rewrite a sibling folder's textual Release marker into its
                        // integer form before the Draft field itself is examined.
                        GetReleaseFolder(folder);
                        if (field.Value == null)
                            return null;

                        string value = field.Value.ToString();
                        if (value != null)
                        {
                            // The stored value is turned into text and compared, ignoring case,
                            // with the decimal text of the Draft enum's integer value.
                            if (string.Compare(value, ((int)StandardFolderTypes.Draft).ToString(), true) == 0)
                                return folder;
                            else if (string.Compare(value, DraftSysMetadataFieldValue, true) == 0)
                            {
                                // Replaces the textual marker in place with the integer value and
                                // type, so later calls on the same field take the first branch.
                                field.DataType = BackboneDataType.IntegerDataType;
                                field.Value = (int)StandardFolderTypes.Draft;
                                return folder;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Scans every child of the draft folder's parent, the draft folder included. Returns the
        /// first child whose Release system metadata holds either the integer form or the textual
        /// marker, converting the marker to the integer form in place. A null folder or one without
        /// a parent yields null. The first Release field whose value is null stops the scan with
        /// null.
        /// </summary>
        public static BackboneDataFolder GetReleaseFolder(BackboneDataFolder draftFolder)
        {
            if (draftFolder == null || draftFolder.Parent == null)
                return null;

            BackboneDataFolder parentFolder = draftFolder.Parent;
            foreach (BackboneDataFolder folder in parentFolder.Children)
            {
                MetaDataField field;
                if (folder.SystemMetadata.TryGetValue(ReleaseSysMetadataKeyValue, out field))
                {
                    if (field.Value == null)
                        return null;

                    string value = field.Value.ToString();
                    if (value != null)
                        if (string.Compare(value, ((int)StandardFolderTypes.Release).ToString(), true) == 0)
                            return folder;
                        else if (string.Compare(value, ReleaseSysMetadataFieldValue, true) == 0)
                        {
                            field.DataType = BackboneDataType.IntegerDataType;
                            field.Value = (int)StandardFolderTypes.Release;
                            return folder;
                        }
                }
            }
            return null;
        }

        #endregion

        public static bool IsWorkspacesSelected(BackboneDataFolder folder)
        {
            // Matches the name exactly, case included, so a folder named "workspaces" gives false.
            // A null folder also gives false.
            if (folder != null && string.Compare(folder.Name, WorkspaceFolderName, false) == 0)
                return true;

            return false;
        }

        public static bool IsScriptsFolder(object obj)
        {
            // Null and anything that is not a BackboneDataFolder give false. Otherwise the
            // folder's full path must equal ScriptsFolderPath, ignoring case.
            if (obj == null || !(obj is BackboneDataFolder))
                return false;

            BackboneDataFolder folder = obj as BackboneDataFolder;

            return string.Compare(folder.Pointer.FullPath, ScriptsFolderPath, true) == 0;
        }

        /// <summary>
        /// Checks to see if the folder is an immediate child of the Workspace Folder.
        /// The child of Root Folder.  This is here for legacy consideration of Release 1038 and if there
        /// are any workspaces stored in this manner
        /// </summary>
        public static bool IsWorkspace(BackboneDataFolder folder)
        {
            if (folder == null)
                return false;

            // Check if the folder is a child of the Workspaces folder
            // and check to see if contains workspace as a system attribute
            if (folder.Parent != null && string.Compare(folder.Parent.Name, WorkspaceFolderName, true) == 0)
            {
                MetaDataField field = null;

                // Either marker is enough: a "workspace" system metadata key with any value, or
                // the default name "Workspace 1" in any case.
                if (folder.SystemMetadata.TryGetValue("workspace", out field) || string.Compare(folder.Name, DefaultWorkspaceName, true) == 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike the one-argument overload, any child of a folder named exactly "Workspaces"
        /// counts, with no metadata check. Otherwise the folder must be named "Data" in any case,
        /// and its parent must equal userFolder by Equals.
        /// </summary>
        public static bool IsWorkspace(BackboneDataFolder folder, BackboneDataFolder userFolder)
        {
            if (folder == null)
                return false;

            // Check if the folder is a child of the Workspaces folder
            if (folder.Parent != null && folder.Parent.Name == WorkspaceFolderName)
                return true;

            // check folder is a child of users folder
            if (folder.Parent != null && folder.Parent.Equals(userFolder) && string.Compare(folder.Name, PersonalWorkspaceFolderName, true) == 0)
                return true;


            return false;
        }

        /// <summary>
        /// A child of a workspace gets Administrator, Editor and Design only, while anything else
        /// also gets View. The AccessAttributes field is replaced when present and added otherwise,
        /// so repeated calls leave a single entry under that key.
        /// </summary>
        public static void SetWorkspacePermission(ISupportsMetadata item, bool isChildOfWorkspace)
        {
            AccessAttributes accessAttributes;
            if (isChildOfWorkspace)
            {
                accessAttributes = AccessAttributes.Administrator | AccessAttributes.Editor | AccessAttributes.Design;
            }
            else
            {
                accessAttributes = AccessAttributes.View | AccessAttributes.Administrator | AccessAttributes.Editor | AccessAttributes.Design;
            }
            MetaDataField field = new MetaDataField("AccessAttributes", accessAttributes, BackboneDataType.AccessAttributesDataType);

            if (item.SystemMetadata.Keys.Contains("AccessAttributes"))
                item.SystemMetadata["AccessAttributes"] = field;
            else
                item.SystemMetadata.Add("AccessAttributes", field);
        }

        /// <summary>
        /// Checks if the new name entered while creation of a new Workspace does not already exist in the 
        /// Workspaces Folder
        /// </summary>
        public static bool IsDuplicateWorkspaceName(BackboneDataFolder parentFolder, string newName)
        {
            // Compares names ignoring case with the invariant culture, so "Workspace 1" and
            // "WORKSPACE 1" clash. On the first clash it shows a message box on the calling thread
            // and then returns true. parentFolder must not be null.
            foreach (BackboneDataFolder folder in parentFolder.Children)
            {
                if (string.Compare(newName, folder.Name, true, CultureInfo.InvariantCulture) == 0)
                {
                    System.Windows.MessageBox.Show(Resources.InvalidFolderNameDuplicateFolderName);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Lets ShowDupeMessage be passed to Dispatcher.Invoke with the message as its single
        /// argument.
        /// </summary>
        delegate void ShowMessageDelegate(string message);

        private static void ShowDupeMessage(string message)
        {
            MessageBox.Show(message);
        }

        /// <summary>
        /// Checks if there is a duplicate new name and display appropriate popup message
        /// </summary>
        /// <param name="selectedItem"></param>
        /// <param name="newName"></param>
        public static bool IsDuplicateNewName(object selectedItem, string newName)
        {
            // With no selection there is nothing to rename, so the result is not a duplicate.
            if (selectedItem == null)
                return false;

            // A null or empty name, or a name of exactly one space, counts as a duplicate so the
            // rename is refused, but no message is shown for it.
            if (string.IsNullOrEmpty(newName) || string.Compare(newName, " ") == 0)
                return true;

            //Section to check for duplicates in renaming while the item is selected in the Unified Folder View Tree

            if (selectedItem is BackboneDataFolder)
            {
                BackboneDataFolder selectedFolder = selectedItem as BackboneDataFolder;
                if (selectedFolder != null)
                {
                    if (selectedFolder.Parent == null || selectedFolder.Parent.Children == null)
                        return false;

                    // Sibling folders are matched ignoring case with the invariant culture. The
                    // selected folder itself is skipped by Equals, so changing only the case of
                    // its own name passes this loop.
                    foreach (BackboneDataFolder oFolder in selectedFolder.Parent.Children)
                    {
                        if (string.Compare(newName, oFolder.Name, true, CultureInfo.InvariantCulture) == 0 && !oFolder.Equals(selectedFolder))
                        {
                            string message = string.Format(Resources.ThereIsAlreadyA0WithTheSameNameInThisLocation, Resources.Folder);
                            // The message goes through the main window's dispatcher, so the box
                            // appears on the UI thread even when this runs on another thread.
                            // Invoke blocks until the box is closed.
                            Application.Current.MainWindow.Dispatcher.Invoke(new ShowMessageDelegate(ShowDupeMessage), System.Windows.Threading.DispatcherPriority.Normal, message);

                            return true;
                        }
                    }
                    // A file in the same parent with the requested name also blocks the rename, so
                    // a folder and a file there never end up sharing a name.
                    if (selectedFolder.Parent.FindItem(newName) != null)
                    {
                        string message = String.Format(Resources.ThereIsAlreadyA0WithTheSameNameAsThe1NameYouSpecified + "\n" + Resources.SpecifyADifferentName, Resources.File, Resources.FolderLowercase);
                        Application.Current.MainWindow.Dispatcher.Invoke(new ShowMessageDelegate(ShowDupeMessage), System.Windows.Threading.DispatcherPriority.Normal, message);
                        return true;
                    }
                }
            }
            if (selectedItem is BackboneDataItem)
            {
                var selectedFile = selectedItem as BackboneDataItem;
                if (selectedFile != null)
                {
                    if (selectedFile.Parent == null || selectedFile.Parent.Children == null)
                        return false;

                    // File names are checked against the parent's items, skipping the file itself.
                    // The parent's child folders are then checked through FindChild.
                    foreach (BackboneDataItem file in selectedFile.Parent.Items)
                    {
                        if (string.Compare(newName, file.Name, true, CultureInfo.InvariantCulture) == 0 && !file.Equals(selectedFile))
                        {
                            string message = String.Format(Resources.ThereIsAlreadyA0WithTheSameNameInThisLocation, Resources.File);
                            Application.Current.MainWindow.Dispatcher.Invoke(new ShowMessageDelegate(ShowDupeMessage), System.Windows.Threading.DispatcherPriority.Normal, message);
                            return true;
                        }
                    }
                    if (selectedFile.Parent.FindChild(newName) != null)
                    {
                        string message = String.Format(Resources.ThereIsAlreadyA0WithTheSameNameAsThe1NameYouSpecified + "\n" + Resources.SpecifyADifferentName, Resources.FolderLowercase, Resources.File);
                        Application.Current.MainWindow.Dispatcher.Invoke(new ShowMessageDelegate(ShowDupeMessage),System.Windows.Threading.DispatcherPriority.Normal, message);
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Returns true if the item is a multimedia file - audio, video, still image, rss
        /// </summary>
        public static bool IsMultiMediaContent(BackboneDataItem dItem)
        {
            // True when the Extension metadata is a known image extension or is listed under the
            // media file-type group.
            string extension = GetFileExtension(dItem);
            bool result = KnownFileTypes.IsValidImageExtension(extension) || IsValidMediaExtension(extension);

            return result;
        }

        public static bool IsValidMediaExtension(string extension)
        {
            if (string.IsNullOrEmpty(extension))
                return false;

            // Gathers every extension of every file type in each group named "media", in any case.
            // Each Filter is split on semicolons, dots and spaces with empty parts dropped, so
            // "*.mp4; *.avi" yields "*", "mp4", "*", "avi". Extensions must therefore be given
            // without the dot: "mp4" matches, ".mp4" does not.
            var multiMedia = from g in KnownFileTypes.Types
                             where string.Compare(g.Name, "media", true) == 0
                             from fileType in g.Children
                             let d = new { g, fileType }
                             let fileEx = d.fileType.Filter.Split(new string[] { ";", ".", " " }, StringSplitOptions.RemoveEmptyEntries)
                             from f in fileEx
                             select f;

            // The query runs lazily, and Any stops at the first case-insensitive match.
            return multiMedia.Any(ex => string.Compare(ex, extension, true) == 0);
        }

        /// <summary>
        /// Checks to see if the file extension is design-able. Return the file extension
        /// if its is one. Otherwise returns empty.
        /// </summary>
        public static string DesignFileExtension(BackboneDataItem dItem)
        {
            // Exact, case-sensitive match: "sched", "play" and "layout" are returned as stored,
            // while "Sched" or a missing extension give an empty string.
            string extStr = GetFileExtension(dItem);
            if (!string.IsNullOrEmpty(extStr))
                if (extStr == ScheduleExtension || extStr == PlayListExtension || extStr == LayoutExtension)
                    return extStr;

            return string.Empty;
        }

        /// <summary>
        /// Checks if item has Extension key value
        /// </summary>
        public static bool HasExtension(BackboneDataItem dItem)
        {
            // Requires both the Extension key and a non-null field. The field's Value may still be
            // null, and GetFileExtension then returns null.
            if (dItem != null && dItem.SystemMetadata.ContainsKey("Extension") && dItem.SystemMetadata["Extension"] != null)
                return true;

            return false;
        }

        /// <summary>
        /// Returns the aggregated Extension of Item saved as System Metadeta
        /// </summary>
        public static string GetFileExtension(BackboneDataItem dItem)
        {
            if (HasExtension(dItem))
                return dItem.SystemMetadata["Extension"].Value?.ToString();

            return null;
        }

        public static string GetFormatedDouble(string format, double value)
        {
            var propValue = string.Empty;

            try
            {
                // With a neutral UI culture the number is formatted with the current thread
                // culture; otherwise the UI culture supplies separators and symbols. Any
                // exception, such as one from a bad format string, falls back to the default
                // ToString.
                if (Infralution.Localization.Wpf.CultureManager.UICulture.IsNeutralCulture)
                {
                    propValue = value.ToString(format);
                }
                else
                {
                    propValue = value.ToString(format, Infralution.Localization.Wpf.CultureManager.UICulture);
                }
            }
            catch
            {
                propValue = value.ToString();
            }

            return propValue;
        }



        public static string GetFormatedDate(DateTime date)
        {
            return GetFormatedDate("G", date);
        }

        public static string GetFormatedDate(string format, DateTime date)
        {
            var propValue = string.Empty;
            // A null or empty format becomes "G", the general date with long time pattern. A
            // format that throws falls back to the default ToString.
            if (string.IsNullOrEmpty(format))
                format = "G";

            try
            {
                if (Infralution.Localization.Wpf.CultureManager.UICulture.IsNeutralCulture)
                {
                    propValue = date.ToString(format);
                }
                else
                {
                    propValue = date.ToString(format, Infralution.Localization.Wpf.CultureManager.UICulture);
                }
            }
            catch
            {
                propValue = date.ToString();
            }

            return propValue;
        }

        public static bool IsGlobalOrLocalDataPipeSheet(BackboneDataPointer pointer)
        {
            bool retVal = false;

            if(pointer == null)
                retVal = false;
            else
            {
                // Compares Path, not FullPath, and matches when it equals either the local or the
                // global DataPipe path, using ordinal rules and ignoring case. A null pointer
                // gives false.
                string path = pointer.Path;
                bool local = (string.Compare(DataUtil.DP3LocalPath, path, StringComparison.OrdinalIgnoreCase) == 0);
                bool global = (string.Compare(DataUtil.DP3Path, path, StringComparison.OrdinalIgnoreCase) == 0);
                retVal = local ? true : global;
            }

            return retVal;

        }
    }
}
