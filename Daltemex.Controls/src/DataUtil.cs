/*
 * Shared helpers for the data-tree UI: constants for design-file extensions and fixed folder names
 * and paths; lookups that find the Draft and Release folders by a system-metadata marker; tests
 * for workspace and scripts folders; rename checks that report duplicates in a message box;
 * extension tests driven by item metadata; and UI-culture formatting of numbers and dates. The
 * Draft and Release lookups accept the marker either as the FolderTypes number or as a text value,
 * and rewrite a text marker to the integer form in memory. The methods keep no state of their own,
 * so they can be called in any order.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using Infralution.Localization.Wpf;
using Daltemex.Controls.Properties;
using Daltemex.Data;
using Resources = Daltemex.Controls.Properties.Resources;
using Daltemex.Common;

namespace Daltemex.Controls
{
    public static class DataUtil
    {
        /// <summary>
        /// Extensions are held without a leading dot. DesignFileExtension compares them with ==, so
        /// an item's Extension metadata must match the case exactly.
        /// </summary>
        public const String ScheduleExtension = "sched";

        public const String LayoutExtension = "layout";

        public const String ScriptExtension = "script";

        public const String PlayListExtension = "play";

        public const String LogViewExtension = "logview";

        public const String TransmissionScheduleExtension = "tsched";

        public const String ConverterScheduleExtension = "convert";

        public const String PlayerManagereViewEnxtension = "Playerview";

        public const String MapExtension = "mmap";

        /// <summary>
        /// The key constant is what GetDraftFolder looks up in SystemMetadata. The field-value
        /// constant is the text form of the marker, which is accepted beside the integer
        /// FolderTypes.Draft form.
        /// </summary>
        public const String DraftSysMetadataFieldValue = "telvidor_draft_folder";
        public const String DraftSysMetadataKeyValue = "Draft";
        public const String DraftFolderName = "Draft";

        public const String ReleaseSysMetadataFieldValue = "telvidor_release_folder";
        public const String ReleaseSysMetadataKeyValue = "Release";
        public const String ReleaseFolderName = "Release";

        /// <summary>
        /// Both DataPipe paths are compared whole, ordinally and ignoring case, against a pointer's
        /// Path in IsGlobalOrLocalDataPipeSheet.
        /// </summary>
        public const String DP3Path = "||Data|Sources|DataPipe";
        public const String DP3LocalPath = "||Data|Sources|Local";

        public const String RootDirectoryNameNetwork = "Network";
        public const String Computers = "Computers";
        public const String Forest = "[Forest]";
        public const String Domain = "[Domain]";
        public const String Workgroup = "[Workgroup]";
        public const String Groups = "Groups";
        public const String Users = "Users";
        /// <summary>
        /// Matched case-sensitively in IsWorkspacesSelected and the two-argument IsWorkspace, but
        /// case-insensitively in the one-argument IsWorkspace.
        /// </summary>
        public const String WorkspaceFolderName = "Workspaces";
        public const String WorkspacesPath = "||Data|Workspaces";
        public const String DraftSheetPath = "|Draft|Sheets";
        public const String ReleaseSheetPath = "|Release|Sheets";
        public const String PersonalWorkspaceFolderName = "Data";
        /// <summary>
        /// Compared whole, ignoring case, with a folder's full path, so only the Scripts folder
        /// itself matches and its subfolders do not.
        /// </summary>
        public const String ScriptsFolderPath = "||Data|Applications|Script Builder|Scripts";
        /// <summary>
        /// A folder with this name under Workspaces counts as a workspace even when it has no
        /// folderType metadata.
        /// </summary>
        public const string DefaultWorkspaceName = "Workspace 1";

        /// <summary>
        ///     Returns the Draft folder by going up the tree to find the "root object" in 
        ///     the current <see cref = "BackboneDataPointer" />, and then determines if the
        ///     folder under the root object is the draft folder.
        /// </summary>
        public static BackboneDataFolder GetDraftFolder(BackboneDataPointer sourceItemPointer, BackboneConnection connection)
        {
            // Each pass asks the connection to resolve the token list at position pos, from 1
            // through Count inclusive. The first resolved folder carrying the Draft key with a
            // matching value is returned.
            LocatorTokenCollection tokens = LocatorTokenizer.Parse(sourceItemPointer.FullPath);

            for (int pos = 1; pos <= tokens.Count; pos++)
            {
                BackboneDataPointer testp = connection.ResolveTokens(tokens, pos);

                // Unresolved positions and pointers to non-folders are skipped, and the loop moves
                // on to the next position.
                if (testp != null && testp.Type == PointerType.Folder)
                {
                    BackboneDataFolder testf = connection.GetFolder(testp);

                    if (testf != null && testf.SystemMetadata.TryGetValue(DraftSysMetadataKeyValue, out MetaDataField data))
                    {
                        GetReleaseFolder(testf); //check against release so the lettre doesnt overwrite

                        // A Draft key whose value is null ends the whole search with null instead
                        // of trying later positions.
                        if (data.Value == null)
                        {
                            return null;
                        }

                        string toString = data.Value.ToString();

                        if (toString != null)
                        {
                            // Comparing against the digits of FolderTypes.Draft matches a value
                            // stored as that int or as a string of the same digits. A value that
                            // matches neither form falls through, and the loop continues with the
                            // next position.
                            if (string.Compare(toString, ((int) FolderTypes.Draft).ToString(), true) == 0)
                            {
                                return testf;
                            }

                            if (string.Compare(toString, DraftSysMetadataFieldValue, true) == 0)
                            {
                                // A folder whose marker is the text value "telvidor_draft_folder"
                                // counts as Draft. Its in-memory metadata is switched to the
                                // integer form here so later comparisons match on the number;
                                // saving that change is left to the caller.
                                data.DataType = BackboneDataType.IntegerDataType;
                                data.Value = (int) FolderTypes.Draft;
                                return testf;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        ///     Returns the Release folder by searching for the folder under the same
        ///     parent as the Draft folder, has a system metadata value of value
        ///     specified by ReleaseSysMetadataKeyValue 
        /// </summary>
        public static BackboneDataFolder GetReleaseFolder(BackboneDataFolder draftFolder)
        {
            // A null folder or one with no parent yields null. Otherwise all children of the
            // parent are scanned in order, including draftFolder itself.
            if (draftFolder == null || draftFolder.Parent == null)
            {
                return null;
            }


            BackboneDataFolder parent = draftFolder.Parent;
            foreach (BackboneDataFolder f in parent.Children)
            {
                // The first child carrying the Release key with a null value ends the search with
                // null. Non-null values that match neither form move on to the next child.
                if (f.SystemMetadata.TryGetValue(ReleaseSysMetadataKeyValue, out MetaDataField data))
                {
                    if (data.Value == null)
                    {
                        return null;
                    }

                    string toString = data.Value.ToString();
                    if (toString != null)
                    {
                        if (string.Compare(toString, ((int) FolderTypes.Release).ToString(), true) == 0)
                        {
                            return f;
                        }

                        if (string.Compare(toString, ReleaseSysMetadataFieldValue, true) == 0)
                        {
                            // As in GetDraftFolder, the text marker is replaced in memory by the
                            // integer FolderTypes.Release form, so later checks match on the
                            // number.
                            data.DataType = BackboneDataType.IntegerDataType;
                            data.Value = (int) FolderTypes.Release;
                            return f;
                        }
                    }
                }
            }


            return null;
        }

        public static bool IsWorkspacesSelected(BackboneDataFolder folder)
        {
            // The comparison is case-sensitive (ignoreCase false). For example, a folder named
            // "workspaces" returns false.
            if (folder != null && string.Compare(folder.Name, WorkspaceFolderName, false) == 0)
            {
                return true;
            }

            return false;
        }

        public static bool IsScriptsFolder(Object obj)
        {
            // After this type check the as cast below cannot produce null.
            if (obj == null || !(obj is BackboneDataFolder))
            {
                return false;
            }

            BackboneDataFolder folder = obj as BackboneDataFolder;
            return string.Compare(folder.Pointer.FullPath, ScriptsFolderPath, true) == 0;
        }

        public static bool IsWorkspace(BackboneDataFolder folder)
        {
            if (folder == null)
            {
                return false;
            }

            // The parent name is matched ignoring case. Having the folderType key is enough,
            // whatever its value; failing that, the folder's name must equal DefaultWorkspaceName.
            if (folder.Parent != null && string.Compare(folder.Parent.Name, WorkspaceFolderName, true) == 0)
            {
                MetaDataField existingKey = null;
                if (folder.SystemMetadata.TryGetValue("folderType", out existingKey) || string.Compare(folder.Name, DefaultWorkspaceName, true)==0)
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsWorkspace(BackboneDataFolder folder, BackboneDataFolder userFolder)
        {
            if (folder == null)
            {
                return false;
            }

            // Unlike the one-argument overload, any child of a folder named exactly Workspaces
            // qualifies, with no metadata check.
            if (folder.Parent != null && folder.Parent.Name == WorkspaceFolderName)
            {
                return true;
            }

            // The personal workspace is a child named Data (any case) directly under the given
            // user folder, matched by Equals.
            if (folder.Parent != null && folder.Parent.Equals(userFolder) && string.Compare(folder.Name, PersonalWorkspaceFolderName, true) == 0)
            {
                return true;
            }

            return false;
        }

        public static void SetWorkspacePermission(ISupportsMetadata item, bool isChildOfWorkspace)
        {
            AccessAttributes flags;
            // Items under a workspace get create/modify plus read. Everything else gets Full.
            if (isChildOfWorkspace)
            {
                flags = AccessAttributes.CanCreateAndModify | AccessAttributes.CanRead;
            }
            else
            {
                flags = AccessAttributes.Full;
            }

            MetaDataField permissionField = new MetaDataField("AccessAttributes", flags, BackboneDataType.AccessAttributesDataType);

            // Either replacing the entry or adding one leaves exactly one AccessAttributes entry,
            // and it is always the new MetaDataField built above.
            if (item.SystemMetadata.Keys.Contains("AccessAttributes"))
            {
                item.SystemMetadata["AccessAttributes"] = permissionField;
            }
            else
            {
                item.SystemMetadata.Add("AccessAttributes", permissionField);
            }
        }

        public static bool IsDuplicateWorkspaceName(BackboneDataFolder parentFolder, string newName)
        {
            // parentFolder must not be null. Only child folders are checked, and none is excluded,
            // so an existing folder's own name counts as a duplicate. For example, a child "Draft"
            // and newName "DRAFT" show the message and return true.
            foreach (BackboneDataFolder child in parentFolder.Children)
            {
                if (String.Compare(newName, child.Name, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                    MessageBox.Show(Resources.InvalidFolderNameDuplicateFolderName);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Lets ShowDupeMessage be passed to Dispatcher.Invoke with the message as its single
        /// argument.
        /// </summary>
        delegate void ShowMessageDelegate(String message);

        private static void ShowDupeMessage(string message)
        {
            MessageBox.Show(message);
        }

        /// <summary>
        /// Check for Duplicated names or no input
        /// </summary>
        /// <param name="selectedItem">null or any BackboneDataItem or Folder</param>
        /// <param name="newName">The proposed new name of the item</param>
        /// <returns> true if the proposed new name is a duplicate or is null, false otherwise</returns>
        public static bool IsDuplicateNewName(object selectedItem, string newName)
        {
            // With no selection the name is never reported as a duplicate, even when it is empty.
            if (selectedItem == null)
            {
                return false;
            }

            // Null, empty or a single space counts as a duplicate and returns true without showing
            // any message.
            if (string.IsNullOrEmpty(newName) || string.Compare(newName, "\u0020") == 0)
            {
                return true;
            }

            // Folder branch: sibling folders other than the item itself are checked first, then
            // files in the same parent through FindItem.
            if (selectedItem is BackboneDataFolder)
            {
                //check for duplicate names, reject if found
                BackboneDataFolder item = selectedItem as BackboneDataFolder;
                if (item != null)
                {
                    // A root folder or a parent without a child collection has nothing to clash
                    // with.
                    if (item.Parent == null || item.Parent.Children==null)
                    {
                        return false;
                    }

                    foreach (BackboneDataFolder child in item.Parent.Children)
                    {
                        if (String.Compare(newName, child.Name, true, System.Globalization.CultureInfo.InvariantCulture) == 0
                            && !child.Equals(item))
                        {
                            var message = String.Format(Resources.ThereIsAlreadyA0WithTheSameNameInThisLocation, Resources.Folder);
                            // Dispatcher.Invoke runs the message box on the main window's thread
                            // and blocks until it closes, so the message is shown before true is
                            // returned. Application.Current.MainWindow must exist.
                            System.Windows.Application.Current.MainWindow.Dispatcher.Invoke(new ShowMessageDelegate(ShowDupeMessage), System.Windows.Threading.DispatcherPriority.Normal, message);

                            return true;
                        }
                    }

                    // A folder may not take the name of a file in the same parent. The message
                    // names the file first and the folder second.
                    if (item.Parent.FindItem(newName) != null)
                    {
                        var message = String.Format(Resources.ThereIsAlreadyA0WithTheSameNameAsThe1NameYouSpecified + "\n" +
                            Resources.SpecifyADifferentName, Resources.File, Resources.FolderLowercase);
                        System.Windows.Application.Current.MainWindow.Dispatcher.Invoke(new ShowMessageDelegate(ShowDupeMessage), System.Windows.Threading.DispatcherPriority.Normal, message);

                        return true;
                    }
                }
            }

            // Item branch mirrors the folder branch: sibling files other than the item itself,
            // then folders in the same parent through FindChild, with the two kinds swapped in the
            // message.
            if (selectedItem is BackboneDataItem)
            {
                //check for duplicate names, reject if found
                BackboneDataItem item = selectedItem as BackboneDataItem;
                if (item != null)
                {
                    if (item.Parent == null || item.Parent.Children == null)
                    {
                        return false;
                    }

                    foreach (BackboneDataItem child in item.Parent.Items)
                    {
                        if (String.Compare(newName, child.Name, true, System.Globalization.CultureInfo.InvariantCulture) == 0
                            && !child.Equals(item))
                        {
                            var message = String.Format(Resources.ThereIsAlreadyA0WithTheSameNameInThisLocation, Resources.File);
                            System.Windows.Application.Current.MainWindow.Dispatcher.Invoke(new ShowMessageDelegate(ShowDupeMessage), System.Windows.Threading.DispatcherPriority.Normal, message);

                            return true;
                        }
                    }

                    if (item.Parent.FindChild(newName) != null)
                    {
                        var message = String.Format(Resources.ThereIsAlreadyA0WithTheSameNameAsThe1NameYouSpecified + "\n" +
                            Resources.SpecifyADifferentName, Resources.FolderLowercase, Resources.File);
                        System.Windows.Application.Current.MainWindow.Dispatcher.Invoke(new ShowMessageDelegate(ShowDupeMessage), System.Windows.Threading.DispatcherPriority.Normal, message);

                        return true;
                    }
                }
            }
            return false;
        }

        public static bool IsMultiMediaContent(BackboneDataItem dItem)
        {
            // The extension comes from the item's Extension metadata and is tested against the
            // known image types first, then the media group.
            string fileExtension = GetFileExtension(dItem);
            return KnownFileTypes.IsValidImageExtension(fileExtension) || IsValidMediaExtension(fileExtension);
        }

        public static bool IsValidMediaExtension(String extension)
        {
            if (String.IsNullOrEmpty(extension))
            {
                return false;
            }
            
            // Takes every file type under groups named "media" (any case) and splits each Filter
            // on semicolons, dots and spaces, dropping empty parts. For example, "*.mp4; *.avi"
            // gives "*", "mp4", "*", "avi", and the extension "MP4" then matches
            // case-insensitively.
            var exts =
                from g in KnownFileTypes.Types
                where String.Compare(g.Name, "media", true) == 0
                from fileType in g.Children
                select new {fileType, fileEx = fileType.Filter.Split(new[] {";", ".", " "}, StringSplitOptions.RemoveEmptyEntries)}
                into a
                from f in a.fileEx
                select f;
            return exts.Any(ex => String.Compare(ex, extension, true)==0);

        }

        public static String DesignFileExtension(BackboneDataItem dItem)
        {
            // Only the three design extensions, matched case-sensitively, are returned. Anything
            // else, for example "Sched", gives String.Empty rather than null.
            string extension = GetFileExtension(dItem);
            if (!String.IsNullOrEmpty(extension))
            {
                if (extension == ScheduleExtension || extension == PlayListExtension || extension == LayoutExtension)
                {
                    return extension;
                }
            }
            return String.Empty;
        }

        public static Boolean HasExtension(BackboneDataItem dItem)
        {
            // True only for a non-null item whose Extension key maps to a non-null field. The
            // field's Value may still be null.
            if (dItem!=null && dItem.SystemMetadata.ContainsKey("Extension") && dItem.SystemMetadata["Extension"] != null)
            {
                return true;
            }
            return false;
        }
 
        public static String GetFileExtension(BackboneDataItem dItem)
        {
            // The null-conditional call means a null Value gives null rather than an exception.
            return HasExtension(dItem) ? dItem.SystemMetadata["Extension"].Value?.ToString() : null;
        }

        public static string GetFormatedDouble(string format, double value)
        {
            try
            {
                // For a neutral UI culture, formatting uses the thread's current culture instead.
                // Otherwise the UI culture supplies the number format.
                if (CultureManager.UICulture.IsNeutralCulture)
                {
                    return value.ToString(format);
                }
                else
                {
                    return value.ToString(format, CultureManager.UICulture);
                }
            }
            catch
            {
            }
            return value.ToString();
        }

        public static string GetFormatedDate(DateTime date)
        {
            // "G" is the general pattern: short date followed by long time in the chosen culture.
            return GetFormatedDate("G", date);
        }

        public static string GetFormatedDate(string format, DateTime date)
        {
            // A null or empty format is treated as "G", so callers may pass either.
            if (String.IsNullOrEmpty(format))
            {
                format = "G";
            }

            try
            {
                if (CultureManager.UICulture.IsNeutralCulture)
                {
                    return date.ToString(format);
                }
                else
                {
                    return date.ToString(format, CultureManager.UICulture);
                }
            }
            catch
            {
            }
            return date.ToString();
        }

        public static bool IsGlobalOrLocalDataPipeSheet(BackboneDataPointer pointer)
        {
            // A null pointer gives false. Otherwise Path, not FullPath, must equal one of the two
            // DataPipe paths exactly, ignoring case. For example, "||data|sources|local" matches,
            // while any longer path does not.
            bool retval = false;
            if (pointer == null)
            {
                retval = false;
            }
            else
            {
                string path = pointer.Path;
                bool isLocalDataPipePath = String.Compare(DP3LocalPath, path, StringComparison.OrdinalIgnoreCase) == 0;
                bool isGlobalDataPipePath = String.Compare(DP3Path, path, StringComparison.OrdinalIgnoreCase) == 0;

                retval = isLocalDataPipePath || isGlobalDataPipePath;
            }

            return retval;
        }
    }
}
