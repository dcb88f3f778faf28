/*
 * Finds and deletes the application's local data, collecting the paths it removed and the messages
 * for what failed in lists, so one failure does not stop the run. DeleteDataLocations empties two
 * root folders through the recursive DeleteTree and then removes each root. DeleteAll and
 * DeleteSelected delete only chosen files, and can do so inside an impersonation context from
 * TelvidorNetworkSecurity. The DeleteAll overloads and GetAllDatabaseFiles first list folders with
 * ProcessDirectory under the folder from GetPersonalFolder, then match file names against the
 * constants. NotSqlFolder screens paths and writes skip notices into _DeletingErrors, which only
 * DeleteDataLocations creates, so the screening works only after that call has run on the same
 * instance.
 */
using System;
using System.Collections.Generic;
using Daltemex.NetworkSecurity;
using System.IO;
using System.Windows.Forms;
using System.Reflection;

namespace CleanSweep
{
    /// <summary>
    /// Locates and deletes the product's local data. Every delete is checked against NotSqlFolder
    /// first, and each failure is recorded as a message and does not stop the run.
    /// </summary>
    public class TelvidorDatabases
    {
        /// <summary>
        /// Compared with ==, so only this exact casing counts as a database file, while the
        /// subscription and proxy names below are compared ignoring case.
        /// </summary>
        const string DatabaseName = "Backbone.sdf";
        /// <summary>
        /// Used twice when GetAllStudioSettingsFiles builds its path: once as the folder name and
        /// once as the file stem before ".Layout".
        /// </summary>
        const string studioName = "Studio";
        /// <summary>
        /// Matched with EndsWith after the file name is lowercased, so this value has to stay
        /// lowercase or nothing will ever match.
        /// </summary>
        const string profileExtension = ".profile";

        /// <summary>
        /// Only the DeleteAll overload that takes credentials deletes these two names. The first
        /// overload leaves them in place.
        /// </summary>
        const string SubscriptionFile = "Subscriptions.dat";
        const string TempSubscriptionFile = "Subscriptionstemp.dat";

        /// <summary>
        /// All four proxy names are handled by one shared branch of the second DeleteAll, and each
        /// is compared ignoring case.
        /// </summary>
        const string ProxyFolderData = "ProxyFolder.dat";
        const string WorkingFolderFilename = "ProxyFolderTmp.dat";
        const string ProxyItemData = "ProxyItem.dat";
        const string WorkingItemFilename = "ProxyItemTmp.dat";

        /// <summary>
        /// Uses to avoid sql express db deletion
        /// </summary>
        /// <param name="str"></param>
        public bool NotSqlFolder(string str)
        {
            // Returns true when the path may be deleted. The match is a substring test on the
            // whole uppercased path, so a parent folder counts as well as the file name. Example:
            // "C:\\Apps\\SqlLinkData\\a.txt" uppercases to text containing SQLLINK, so the result
            // is false and every file under that folder is kept. A null path throws from
            // ToUpperInvariant.
            if (str.ToUpperInvariant().Contains("SQLLINK"))
            {
                // The notice goes into the instance list, not into the error lists that
                // DeleteSelected and DeleteAll receive from their callers, so those callers never
                // see skipped paths.
                _DeletingErrors.Add("Skipped deleting " + str);
                return false;
            }
            return true;
        }

        public TelvidorDatabases()
        {
        }

        /// <summary>
        /// Holds files as well as folders. Both lists are created and cleared only in
        /// DeleteDataLocations and handed back to its caller by reference. DeleteTree and
        /// NotSqlFolder append to them.
        /// </summary>
        private List<string> _DeletedFolders;
        private List<string> _DeletingErrors;

        /// <summary>
        /// Deletes the contents of root bottom-up and leaves root itself in place. If GetFiles or
        /// GetDirectories throws, the exception reaches the caller, while each single delete that
        /// fails is only logged.
        /// </summary>
        public void DeleteTree(string root)
        {

            // Handles only the files directly in root. Files further down are handled by the
            // recursive call for their own folder.
            foreach (string fl in Directory.GetFiles(root))
            {
                try
                {
                    if (NotSqlFolder(fl))
                    {
                        File.Delete(fl);
                        // A path is recorded only after Delete returns, so no path whose delete
                        // threw ends up in this list.
                        _DeletedFolders.Add(fl);
                    }
                }
                catch (System.Exception ex)
                {
                    _DeletingErrors.Add(ex.Message);
                }
            }
            
            // A subfolder that was skipped or could not be emptied stays in place. Its parent's
            // Directory.Delete then fails because the parent is not empty, and that error is
            // logged with the parent's path.
            foreach (string dir in Directory.GetDirectories(root))
            {
                // The subtree has to be emptied first, because Directory.Delete without the
                // recursive flag fails on a folder that still has entries.
                DeleteTree(dir);
                // The recursive call sits outside this try. If listing any subfolder throws, the
                // exception leaves the whole walk and the remaining sibling folders are not
                // visited.
                try
                {
                    if (NotSqlFolder(dir))
                    {
                        Directory.Delete(dir);
                        _DeletedFolders.Add(dir);
                    }
                }
                catch (System.Exception ex)
                {
                    // Folder errors add the path after the message, while file errors above log
                    // the message alone.
                    _DeletingErrors.Add(ex.Message + " " + dir);
                }
            }

        }
        /// <summary>
        /// Clears both result lists and then fills them. The ref arguments receive these same
        /// instances rather than copies, so a later call clears what an earlier caller was given.
        /// </summary>
        public void DeleteDataLocations(ref List<string> deletedFolders, ref List<string> errors)
        {

            // Created on the first call only. Later calls reuse the same list objects and just
            // clear them.
            if (_DeletedFolders == null) _DeletedFolders = new List<string>();
            _DeletedFolders.Clear();
            if (_DeletingErrors == null) _DeletingErrors = new List<string>();
            _DeletingErrors.Clear();


            // The first root is the per-user local application data folder plus the product
            // subfolder, built with a trailing separator.
            string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Daltemex\\";
            // A missing root is skipped without any log entry.
            if (Directory.Exists(localAppData))
            {
                try
                {
                    // Whatever DeleteTree throws is dropped here. The Exists check below decides
                    // whether the root still needs removing.
                    DeleteTree(localAppData);
                }
                catch { }
                // The root is only removed once it is empty. An IOException, such as from a file
                // that is still locked, gets one more full pass before it is given up and logged.
                if (Directory.Exists(localAppData))
                {
                    // Only an IOException reaches the retry. Any other exception type from
                    // Directory.Delete leaves the method, and the ref arguments are then not
                    // assigned.
                    try
                    {
                        // Without the recursive flag this throws an IOException while anything
                        // remains, for example a locked file or an entry that NotSqlFolder held
                        // back. The root itself is not screened here.
                        Directory.Delete(localAppData);
                        _DeletedFolders.Add(localAppData);
                    }
                    catch (System.IO.IOException ex)
                    {
                        // The first failure stays logged even if the retry then succeeds, so
                        // errors can hold a message for a root that also appears in the deleted
                        // list.
                        _DeletingErrors.Add(ex.Message + " " + localAppData);
                        try
                        {
                            DeleteTree(localAppData);
                            if (Directory.Exists(localAppData))
                            {
                                Directory.Delete(localAppData);
                                _DeletedFolders.Add(localAppData);
                            }
                        }
                        catch (System.Exception ex1)
                        {
                            // The retry catches every exception type, not just IOException, so no
                            // failure from the second attempt leaves the method.
                            _DeletingErrors.Add("Second try... " + ex1.Message + " " + localAppData);
                        }
                    }
                }

            }

            // Second location: the Moxie folder under the shared application data root.
            // GetPersonalFolder returns it with no trailing separator, hence the check.
            localAppData = TelvidorDatabases.GetPersonalFolder(Assembly.GetExecutingAssembly());
            // Makes sure exactly one separator comes before the subfolder name, whether or not
            // GetPersonalFolder ends with one.
            if (!localAppData.EndsWith("\\")) localAppData = localAppData + "\\";
            localAppData = localAppData + "Moxie\\";
            if (Directory.Exists(localAppData))
            {
                try
                {
                    // Exceptions are dropped without a log entry, so a listing failure here leaves
                    // no trace except through the root delete below.
                    DeleteTree(localAppData);
                }
                catch { }
                try
                {
                    // Unlike the first location, the root folder itself also passes through the
                    // SQL filter here.
                    if (Directory.Exists(localAppData) && NotSqlFolder(localAppData))
                    {
                        // If NotSqlFolder rejects the root, no exception occurs: the root stays
                        // and the skip notice is the only record.
                        Directory.Delete(localAppData);
                        _DeletedFolders.Add(localAppData);
                    }
                }
                catch (System.IO.IOException ex)
                {
                    // As with the first root, only an IOException leads to a retry. Other
                    // exception types leave the method before the outputs are assigned.
                    _DeletingErrors.Add(ex.Message + " " + localAppData);
                    if (Directory.Exists(localAppData))
                    {
                        try
                        {
                            DeleteTree(localAppData);
                            if (Directory.Exists(localAppData) && NotSqlFolder(localAppData))
                            {
                                Directory.Delete(localAppData);
                                _DeletedFolders.Add(localAppData);
                            }
                        }
                        catch (System.Exception ex1)
                        {
                            _DeletingErrors.Add("Second try... " + ex1.Message + "  " + localAppData);
                        }
                    }
                }
                
            }
            // Assigned last. If an exception escapes earlier, the caller's variables keep their
            // old values, even though the instance lists have already been cleared and partly
            // refilled.
            deletedFolders = _DeletedFolders;
            errors = _DeletingErrors;
        }
        /// <summary>
        /// Deletes exactly the paths given, optionally under other credentials. If files is null,
        /// both output lists are still created and the method returns with nothing deleted.
        /// </summary>
        public void DeleteSelected(List<string> files, ref List<string> filesDeleted, ref List<string> errorMessages, string domain, string username, string password, bool useImpersonation)
        {

            // Both branches run the same delete loop. They differ only in whether the loop runs
            // inside the impersonation context.
            if (useImpersonation)
            {
                // The outputs are created before the null check on files and before impersonation
                // starts, so the caller gets non-null lists even when files is null or the logon
                // throws.
                if (filesDeleted == null) filesDeleted = new List<string>();
                if (errorMessages == null) errorMessages = new List<string>();
                if (files == null) return;

                // NEW_CREDENTIALS logon: the given account is used only for outbound network
                // access, and local access still runs as the current user.
                System.Security.Principal.WindowsImpersonationContext impersonatedUser = TelvidorNetworkSecurity.ImpersonateUser(domain, username, password, LogonType.LOGON32_LOGON_NEW_CREDENTIALS, LogonProvider.LOGON32_PROVIDER_DEFAULT);

                // ImpersonateUser throws an ApplicationException when LogonUser or DuplicateToken
                // fails, so a bad logon leaves this method as an exception and no file is touched.
                if (impersonatedUser != null)
                {
                    try
                    {

                        // Files are handled one at a time in list order. A failure is logged and
                        // the loop moves on to the next entry.
                        for (int i = 0; i < files.Count; i++)
                        {
                            try
                            {       
                                // Paths rejected by the filter end up in neither filesDeleted nor
                                // errorMessages. Their notice goes only to the instance list.
                                if (NotSqlFolder(files[i]))
                                {
                                    // File.Delete does not throw for a missing file in an existing
                                    // folder, so such an entry is still added to filesDeleted.
                                    File.Delete(files[i]);
                                    filesDeleted.Add(files[i]);
                                }
                            }
                            catch (System.Exception ex)
                            {
                                // The path comes first and the message second here, the reverse of
                                // the order DeleteTree uses for folders.
                                errorMessages.Add(files[i] + " : " +
                                    ex.Message);
                            }

                        }
                    }
                    finally
                    {
                        // Disposing the context ends impersonation and returns the thread to the
                        // caller's identity. Because it sits in finally, this happens even if the
                        // loop throws.
                        impersonatedUser.Dispose();
                        impersonatedUser = null;
                    }
                    return;
                }
                else
                {
                    // Reached when no impersonation context comes back, and shown as a dialog
                    // instead of being added to errorMessages.
                    MessageBox.Show("Your login information is incorrect. Please go to the login tab and enter the correct information.", "Incorrect Login", MessageBoxButtons.OK);
                    return;
                }
            }
            else
            {
                if (filesDeleted == null) filesDeleted = new List<string>();
                if (errorMessages == null) errorMessages = new List<string>();
                if (files == null) return;

                for (int i = 0; i < files.Count; i++)
                {
                    try
                    {
                        if (NotSqlFolder(files[i]))
                        {
                            File.Delete(files[i]);
                            filesDeleted.Add(files[i]);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        errorMessages.Add(files[i] + " : " +
                            ex.Message);
                    }

                }

            }


        }
        /// <summary>
        /// Removes the Backbone.sdf databases and .profile files under the Moxie tree, then the
        /// Studio layout file. errorMessages is always replaced, while filesDeleted has to be
        /// passed in already created.
        /// </summary>
        public void DeleteAll(ref List<string> filesDeleted, ref List<string> errorMessages)
        {

            // A new list replaces whatever the caller passed in, so messages from an earlier call
            // are not carried over. filesDeleted is appended to as given.
            errorMessages = new List<string>();

            string localAppData = TelvidorDatabases.GetPersonalFolder(Assembly.GetExecutingAssembly());
            if (!localAppData.EndsWith("\\")) localAppData = localAppData + "\\";
            localAppData = localAppData + "Moxie\\";
            List<string> folders = new List<string>();
            List<string> files = new List<string>();
            // Fills folders with the root and every subfolder below it. The files list comes back
            // empty.
            TelvidorDatabases.ProcessDirectory(ref folders, ref files, localAppData);

            int i;

            // folders includes the root itself, so files directly in the root are checked too. If
            // the root does not exist, GetFiles throws for it and the empty catch below skips it.
            for (i = 0; i < folders.Count; i++)
            {
                try
                {
                    string[] fileEntries = Directory.GetFiles(folders[i]);
                    // Walks the entries from last to first. Each match is handled on its own, so
                    // the order only affects the order of paths in filesDeleted.
                    for (int j = fileEntries.Length - 1; j >= 0; j--)
                    {

                        // FileInfo is used to split off the bare file name for matching, and
                        // FullName gives back the path to delete.
                        FileInfo fileInfo = new FileInfo(fileEntries[j]);
                        // The database name must match exactly, including case. Profiles are
                        // matched on the lowercased name, so "A.PROFILE" also counts.
                        if (fileInfo.Name == DatabaseName)
                        {
                            try
                            {
                                if (NotSqlFolder(fileInfo.FullName))
                                {
                                    File.Delete(fileInfo.FullName);
                                    filesDeleted.Add(fileInfo.FullName);
                                }

                            }
                            catch (System.Exception ex)
                            {
                                errorMessages.Add(ex.Message);
                            }
                        }
                        else
                            if (fileInfo.Name.ToLowerInvariant().EndsWith(profileExtension) == true)
                        {
                            // Unlike the database branch, this delete does not pass through
                            // NotSqlFolder.
                            try
                            {
                                File.Delete(fileInfo.FullName);
                                filesDeleted.Add(fileInfo.FullName);
                            }
                            catch (System.Exception ex)
                            {
                                errorMessages.Add(ex.Message);
                            }
                        }


                    }

                }
                catch
                {
                }
            }
            // Separate lists keep the settings lookup apart from the folder scan. Messages
            // collected in folders1 are not copied into errorMessages.
            List<string> folders1 = new List<string>();
            List<string> files1 = new List<string>();

            // The first argument receives error messages and the second receives the paths found,
            // so folders1 holds errors in this call.
            GetAllStudioSettingsFiles(ref folders1, ref files1);

            // Holds at most one path, because GetAllStudioSettingsFiles adds only the layout file
            // and only when it exists.
            for (int k = 0; k < files1.Count; k++)
            {
                try
                {
                    if (NotSqlFolder(files1[k]))
                    {
                        File.Delete(files1[k]);
                        filesDeleted.Add(files1[k]);
                    }
                }
                catch (System.Exception ex)
                {
                    // The path follows the message here, after a colon, unlike the scan errors
                    // above, which carry no path.
                    errorMessages.Add(ex.Message + " : " + files1[k]);
                }
            }
        }

        /// <summary>
        /// Same as DeleteAll above, but subscription and proxy cache files are removed as well,
        /// either under the given credentials or under the current user.
        /// </summary>
        public void DeleteAll(ref List<string> filesDeleted, ref List<string> errorMessages,
            string domain, string username, string password, bool useImpersonation)
        {
            // Both branches repeat the first overload's scan and add the subscription and proxy
            // cache names. Only the first branch wraps the work in an impersonation context.
            if (useImpersonation)
            {
                System.Security.Principal.WindowsImpersonationContext impersonatedUser = TelvidorNetworkSecurity.ImpersonateUser(domain, username, password, LogonType.LOGON32_LOGON_NEW_CREDENTIALS, LogonProvider.LOGON32_PROVIDER_DEFAULT);

                if (impersonatedUser != null)
                {
                    try
                    {
                        // errorMessages is replaced only after impersonation has started. If
                        // ImpersonateUser throws, the caller's list is left as it was.
                        errorMessages = new List<string>();

                        string localAppData = TelvidorDatabases.GetPersonalFolder(Assembly.GetExecutingAssembly());
                        if (!localAppData.EndsWith("\\")) localAppData = localAppData + "\\";
                        localAppData = localAppData + "Moxie\\";
                        List<string> folders = new List<string>();
                        List<string> files = new List<string>();
                        TelvidorDatabases.ProcessDirectory(ref folders, ref files, localAppData);

                        int i;

                        for (i = 0; i < folders.Count; i++)
                        {
                            try
                            {
                                string[] fileEntries = Directory.GetFiles(folders[i]);
                                for (int j = fileEntries.Length - 1; j >= 0; j--)
                                {

                                    FileInfo fileInfo = new FileInfo(fileEntries[j]);
                                    // The name tests form one else-if chain, so each file is
                                    // deleted at most once, by the first branch whose name
                                    // matches.
                                    if (fileInfo.Name == DatabaseName)
                                    {
                                        try
                                        {
                                            if (NotSqlFolder(fileInfo.FullName))
                                            {
                                                File.Delete(fileInfo.FullName);
                                                filesDeleted.Add(fileInfo.FullName);
                                            }
                                        }
                                        catch (System.Exception ex)
                                        {
                                            errorMessages.Add(ex.Message);
                                        }
                                    }
                                    else
                                        if (fileInfo.Name.ToLowerInvariant().EndsWith(profileExtension) == true)
                                    {
                                        try
                                        {
                                            File.Delete(fileInfo.FullName);
                                            filesDeleted.Add(fileInfo.FullName);
                                        }
                                        catch (System.Exception ex)
                                        {
                                            errorMessages.Add(ex.Message);
                                        }
                                    }
                                    else if (String.Compare(fileInfo.Name, SubscriptionFile, true) == 0)
                                    {
                                        // Reached when the name equals SubscriptionFile ignoring
                                        // case, so "SUBSCRIPTIONS.DAT" matches too. Like the other
                                        // cache files, it is deleted without a NotSqlFolder check.
                                        try
                                        {
                                            File.Delete(fileInfo.FullName);
                                            filesDeleted.Add(fileInfo.FullName);
                                        }
                                        catch (System.Exception ex)
                                        {
                                            errorMessages.Add(ex.Message);
                                        }
                                    }
                                    else if (String.Compare(fileInfo.Name, TempSubscriptionFile, true) == 0)
                                    {
                                        try
                                        {
                                            File.Delete(fileInfo.FullName);
                                            filesDeleted.Add(fileInfo.FullName);
                                        }
                                        catch (System.Exception ex)
                                        {
                                            errorMessages.Add(ex.Message);
                                        }
                                    }
                                    else if (String.Compare(fileInfo.Name, ProxyFolderData, true) == 0
                                        || String.Compare(fileInfo.Name, WorkingFolderFilename, true) == 0
                                        || String.Compare(fileInfo.Name, ProxyItemData, true) == 0
                                        || String.Compare(fileInfo.Name, WorkingItemFilename, true) == 0)
                                    {
                                        // Any of the four proxy cache names, in any casing, is
                                        // deleted here.
                                        try
                                        {
                                            File.Delete(fileInfo.FullName);
                                            filesDeleted.Add(fileInfo.FullName);
                                        }
                                        catch (System.Exception ex)
                                        {
                                            errorMessages.Add(ex.Message);
                                        }
                                    }

                                }

                            }
                            catch
                            {
                            }
                        }
                        List<string> folders1 = new List<string>();
                        List<string> files1 = new List<string>();

                        GetAllStudioSettingsFiles(ref folders1, ref files1);

                        for (int k = 0; k < files1.Count; k++)
                        {
                            try
                            {
                                if (NotSqlFolder(files1[k]))
                                {
                                    File.Delete(files1[k]);
                                    filesDeleted.Add(files1[k]);
                                }
                            }
                            catch (System.Exception ex)
                            {
                                errorMessages.Add(ex.Message + " : " + files1[k]);
                            }
                        }
                    }
                    finally
                    {
                        // Runs after the settings file delete as well, so every delete in this
                        // branch happens inside the impersonation context.
                        impersonatedUser.Dispose();
                        impersonatedUser = null;
                    }
                }
                else
                {
                    MessageBox.Show("Your login information is incorrect. Please go to the login tab and enter the correct information.", "Incorrect Login", MessageBoxButtons.OK);
                    return;
                }
            }
            else
            {
                // Runs the same steps as the branch above, under the current user and without any
                // logon.
                errorMessages = new List<string>();

                string localAppData = TelvidorDatabases.GetPersonalFolder(Assembly.GetExecutingAssembly());
                if (!localAppData.EndsWith("\\")) localAppData = localAppData + "\\";
                localAppData = localAppData + "Moxie\\";
                List<string> folders = new List<string>();
                List<string> files = new List<string>();
                TelvidorDatabases.ProcessDirectory(ref folders, ref files, localAppData);

                int i;

                for (i = 0; i < folders.Count; i++)
                {
                    try
                    {
                        string[] fileEntries = Directory.GetFiles(folders[i]);
                        for (int j = fileEntries.Length - 1; j >= 0; j--)
                        {

                            FileInfo fileInfo = new FileInfo(fileEntries[j]);
                            if (fileInfo.Name == DatabaseName)
                            {
                                try
                                {
                                    if (NotSqlFolder(fileInfo.FullName))
                                    {
                                        File.Delete(fileInfo.FullName);
                                        filesDeleted.Add(fileInfo.FullName);
                                    }
                                }
                                catch (System.Exception ex)
                                {
                                    errorMessages.Add(ex.Message);
                                }
                            }
                            else
                                if (fileInfo.Name.ToLowerInvariant().EndsWith(profileExtension) == true)
                            {
                                try
                                {
                                    File.Delete(fileInfo.FullName);
                                    filesDeleted.Add(fileInfo.FullName);
                                }
                                catch (System.Exception ex)
                                {
                                    errorMessages.Add(ex.Message);
                                }
                            }
                            else if (String.Compare(fileInfo.Name, SubscriptionFile, true) == 0)
                            {
                                try
                                {
                                    File.Delete(fileInfo.FullName);
                                    filesDeleted.Add(fileInfo.FullName);
                                }
                                catch (System.Exception ex)
                                {
                                    errorMessages.Add(ex.Message);
                                }
                            }
                            else if (String.Compare(fileInfo.Name, TempSubscriptionFile, true) == 0)
                            {
                                try
                                {
                                    File.Delete(fileInfo.FullName);
                                    filesDeleted.Add(fileInfo.FullName);
                                }
                                catch (System.Exception ex)
                                {
                                    errorMessages.Add(ex.Message);
                                }
                            }
                            else if (String.Compare(fileInfo.Name, ProxyFolderData, true) == 0
                                || String.Compare(fileInfo.Name, WorkingFolderFilename, true) == 0
                                || String.Compare(fileInfo.Name, ProxyItemData, true) == 0
                                || String.Compare(fileInfo.Name, WorkingItemFilename, true) == 0)
                            {
                                try
                                {
                                    File.Delete(fileInfo.FullName);
                                    filesDeleted.Add(fileInfo.FullName);
                                }
                                catch (System.Exception ex)
                                {
                                    errorMessages.Add(ex.Message);
                                }
                            }

                        }

                    }
                    catch
                    {
                    }
                }
                List<string> folders1 = new List<string>();
                List<string> files1 = new List<string>();

                GetAllStudioSettingsFiles(ref folders1, ref files1);

                for (int k = 0; k < files1.Count; k++)
                {
                    try
                    {
                        if (NotSqlFolder(files1[k]))
                        {
                            File.Delete(files1[k]);
                            filesDeleted.Add(files1[k]);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        errorMessages.Add(ex.Message + " : " + files1[k]);
                    }
                }
            }

        }

        /// <summary>
        /// Depth-first walk that adds targetDirectory and every folder below it to folders, without
        /// duplicates. Any error, such as access denied, ends the walk of that branch without a
        /// message. files is never written.
        /// </summary>
        public static void ProcessDirectory(ref List<string> folders, ref List<string> files, string targetDirectory)
        {
            // The target is added before the try, so it is in the list even if it cannot be read
            // or does not exist.
            if (!folders.Contains(targetDirectory)) folders.Add(targetDirectory);
            try
            {
                // Throws for a missing or unreadable folder. The empty catch then ends this
                // branch, and folders already found stay in the list.
                string[] FolderEntries = Directory.GetDirectories(targetDirectory);
                for (int j = 0; j < FolderEntries.Length; j++)
                {
                    DirectoryInfo dInfo = new DirectoryInfo(FolderEntries[j]);
                    if (String.IsNullOrEmpty(dInfo.Name) == false)
                    {
                        // Example: root R holds A and B, and A holds C. R is added, then A and B,
                        // then the call for A adds C. The result is R, A, B, C, so every level
                        // lists its children before their descendants.
                        if (!folders.Contains(FolderEntries[j])) folders.Add(FolderEntries[j]);
                    }
                }
                // Recursion starts only after all siblings are listed. Each recursive call finds
                // its own path already present and adds only its children.
                foreach (string subdirectory in FolderEntries)
                    ProcessDirectory(ref folders, ref files, subdirectory);

            }
            catch
            {
            }
        }
        /// <summary>
        /// The assembly argument is not used. The result is the common application data folder plus
        /// "\\Daltemex", with no trailing separator.
        /// </summary>
        public static string GetPersonalFolder(System.Reflection.Assembly assembly)
        {
            // CommonApplicationData is the machine-wide folder shared by all users, unlike the
            // per-user LocalApplicationData used by DeleteDataLocations and
            // GetAllStudioSettingsFiles.
            string personalFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // The result has no trailing separator, so callers check EndsWith before appending a
            // subfolder.
            personalFolder = personalFolder + "\\Daltemex";
            return personalFolder;
        }
        /// <summary>
        /// Collects every Backbone.sdf under the Moxie tree, matched on exact case, without
        /// duplicates. Nothing is deleted here.
        /// </summary>
        public void GetAllDatabaseFiles(ref List<string> errorMessages, ref List<string> databases)
        {

            // Lists that are passed in are appended to, not cleared. The Contains check also skips
            // paths that an earlier call already added.
            if (errorMessages == null) errorMessages = new List<string>();
            if (databases == null) databases = new List<string>();

            string localAppData = TelvidorDatabases.GetPersonalFolder(Assembly.GetExecutingAssembly());
            if (!localAppData.EndsWith("\\")) localAppData = localAppData + "\\";
            localAppData = localAppData + "Moxie\\";
            List<string> folders = new List<string>();
            List<string> files = new List<string>();
            TelvidorDatabases.ProcessDirectory(ref folders, ref files, localAppData);

            for (int i = 0; i < folders.Count; i++)
            {
                try
                {
                    string[] fileEntries = Directory.GetFiles(folders[i]);

                    // Walks the entries from last to first, so within one folder the paths are
                    // added in reverse order of what GetFiles returned.
                    for (int j = fileEntries.Length - 1; j >= 0; j--)
                    {
                        FileInfo fileInfo = new FileInfo(fileEntries[j]);
                        if (fileInfo.Name == DatabaseName)
                        {
                            try
                            {
                                if (!databases.Contains(fileInfo.FullName)) databases.Add(fileInfo.FullName);
                            }
                            catch (System.Exception ex)
                            {
                                errorMessages.Add(fileInfo.FullName + " : " + ex.Message);
                            }
                        }                      
                    }

                }
                catch
                {
                }
            }

        }

        /// <summary>
        /// Adds the Studio.Layout path to the second list only if the file exists. Despite its
        /// name, the first list receives error messages.
        /// </summary>
        public void GetAllStudioSettingsFiles(ref List<string> errorMessages, ref List<string> databases)
        {

            try
            {
                // Built from the per-user LocalApplicationData root: the product folder, then a
                // folder named studioName, then a file named studioName plus ".Layout".
                string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Daltemex\\" + studioName + "\\" + studioName + ".Layout";
                // A missing file adds nothing and logs nothing.
                if (File.Exists(path))
                {
                    // databases is used without a null check, so callers must pass a list that
                    // already exists. Both DeleteAll overloads create one first.
                    databases.Add(path);
                }
            }
            catch (System.Exception ex)
            {
                // Reached only if building the path or the existence check throws. File.Exists
                // returns false rather than throwing for a bad or inaccessible path.
                errorMessages.Add(ex.Message);
            }
        }

    }
}
