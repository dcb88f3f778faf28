using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using Daltemex.Data;

namespace Daltemex.Presentation.Design
{
    /// <summary>
    /// The folder tracker provides tracking functionality of template files.
    /// Because of Draft and Release folders, it is not sufficient to just
    /// listen for yaml files and then open the data and data-files folders.
    /// Since these base 3 types may be present in both Draft or Release folders.
    /// Hence this class.
    /// </summary>
    internal class FolderTracker
    {
        private const string FilesFolderName = "Files";
        private const string ReleaseFolderName = "Release";
        private const string DraftFolderName = "Draft";
        private const string Separator = "|";
        /// <summary>
        /// Keys are layout folder paths, compared without regard to case, so paths differing only
        /// in case count as one folder.
        /// </summary>
        private Dictionary<string, BackboneDataFolder> _ParentFolderDic = new Dictionary<string, BackboneDataFolder>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Keys are the Files folder paths that GetFilesFolderPath derives, one per Draft or
        /// Release root, also compared without regard to case.
        /// </summary>
        private Dictionary<string, BackboneDataFolder> _FilesFolderDic = new Dictionary<string, BackboneDataFolder>(StringComparer.OrdinalIgnoreCase);

        internal FolderTracker()
        {
        }

        /// <summary>
        /// Given a folder path, assume path = root/Release/Bob/Cat/Dog, then
        /// track both Dog and root/Release/Files. This method handles the Draft and Release
        /// folders in addition to the folder given. That is, in root/Draft/Cat/Dog 
        /// root/Draft/Files also gets tracked.
        /// </summary>
        internal void EnsureLayoutsAndFilesFolderPaths(string layoutFolderPath, BackboneConnection backboneConnection)
        {
            try
            {
                FolderTrackerTrace("FolderTracker.EnsureLayoutsAndFilesFolderPaths Begin");
                if (string.IsNullOrEmpty(layoutFolderPath) || backboneConnection == null)
                {
                    FolderTrackerTrace("FolderTracker.EnsureLayoutsAndFilesFolderPaths invalid parametes");
                    return;
                }

                // The layout folder is tracked first; its Files folder is derived from the same
                // path and only tracked when a Draft or Release segment was found.
                RequestFolderAndSubscribe(layoutFolderPath, backboneConnection, false);

                //Deal with Files folder too.
                string fileFolderPath = GetFilesFolderPath(layoutFolderPath);
                if (!string.IsNullOrEmpty(fileFolderPath))
                {
                    RequestFolderAndSubscribe(fileFolderPath, backboneConnection, true);
                }

                FolderTrackerTrace("FolderTracker.EnsureLayoutsAndFilesFolderPaths End");
            }
            catch (Exception ex)
            {
                // Non-critical failures are swallowed so one bad path never stops tracking of the
                // others.
                if (ExceptionUtils.IsCriticalException(ex)) { throw; }
            }
        }

        /// <summary>
        /// Check the cache (dictionary) for elements to be checked
        /// for existing or added to the layout changed event.
        /// </summary>
        internal void Update(string[] allParentFolders, BackboneConnection backboneConnection)
        {
            try
            {
                FolderTrackerTrace("FolderTracker.Update Begin");

                //1. First convert our array into elements pointing to files folder instead
                //so that we can compare it to the cache
                string[] filesFolders = null;
                if (allParentFolders != null)
                {
                    // Entries stay null where no Files folder can be derived, so the array keeps
                    // the same indexes as allParentFolders.
                    filesFolders = new string[allParentFolders.Length];
                    for (int i = 0; i < allParentFolders.Length; i++)
                    {
                        string currentPath = GetFilesFolderPath(allParentFolders[i]);
                        if (!string.IsNullOrEmpty(currentPath))
                        {
                            filesFolders[i] = currentPath;
                        }
                    }
                }

                //2. Keep a list of all what to remove.
                List<string> removePF = new List<string>();
                List<string> removeFF = new List<string>();

                //3. Check the cache for items to remove (Parent folders)
                foreach (string key in _ParentFolderDic.Keys)
                {
                    // A null array means nothing should be tracked, so every cached parent folder
                    // is marked for removal.
                    if (allParentFolders == null || (allParentFolders.Contains(key, StringComparer.OrdinalIgnoreCase) == false))
                    {
                        // Keys are collected first and removed later, because removing from a
                        // dictionary while enumerating its keys would throw.
                        removePF.Add(key);
                    }
                }

                //4. Check the param for items to add (Parent folders)
                if (allParentFolders != null)
                {
                    foreach (string current in allParentFolders)
                    {
                        // Adding goes through EnsureLayoutsAndFilesFolderPaths, which also
                        // requests the matching Files folder.
                        if (_ParentFolderDic.Keys.Contains(current, StringComparer.OrdinalIgnoreCase) == false)
                        {
                            //Folder is not tracked yet, add it
                            EnsureLayoutsAndFilesFolderPaths(current, backboneConnection);
                        }
                    }
                }

                //5. Check the cache for items to remove (Files folder)
                foreach (string key in _FilesFolderDic.Keys)
                {
                    // Several layout folders can share one Files folder, so a Files folder is
                    // dropped only when no remaining parent maps to it.
                    if (filesFolders == null || (filesFolders.Contains(key, StringComparer.OrdinalIgnoreCase) == false))
                    {
                        removeFF.Add(key);
                    }
                }
                //Do nothing for the param, since it is not needed to be iterated for this
                //Now do the removal
                foreach (string current in removePF)
                {
                    // Removal also unhooks the ItemsChanged handler, so a dropped folder raises
                    // nothing here afterwards.
                    RemoveFromList(current, false);
                }

                foreach (string current in removeFF)
                {
                    RemoveFromList(current, true);
                }

                FolderTrackerTrace("FolderTracker.Update End");
            }
            catch (Exception ex)
            {
                if (ExceptionUtils.IsCriticalException(ex)) { throw; }
            }
        }

        /// <summary>
        /// Given a typical Presentation path, replace the portion
        /// after the release or draft folder with Files.
        /// </summary>
        internal static string GetFilesFolderPath(string layoutParentPath)
        {
            string filesFolderPath = null;
            if (!string.IsNullOrEmpty(layoutParentPath))
            {
                try
                {
                    // For example "root/Release/Bob/Cat/Dog" gives "||root|Release|Files": the
                    // path starts with one Separator and each token adds another before its name.
                    LocatorTokenCollection tokens = LocatorTokenizer.Parse(layoutParentPath);
                    string currentPath = Separator;
                    foreach (LocatorToken current in tokens)
                    {
                        currentPath += Separator + current.Name;
                        if (string.Compare(current.Name, DraftFolderName, StringComparison.OrdinalIgnoreCase) == 0 ||
                            string.Compare(current.Name, ReleaseFolderName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            filesFolderPath = currentPath + Separator + FilesFolderName;
                            // Only the first Draft or Release segment counts; a path with neither
                            // returns null.
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A path the tokenizer rejects also returns null.
                    if (ExceptionUtils.IsCriticalException(ex)) { throw; }
                }
            }
            return filesFolderPath;
        }

        /// <summary>
        /// Subscribe and put retrieved BackboneDataFolder into corresponding dictionary.
        /// </summary>
        private void RequestFolderAndSubscribe(string folderPath, BackboneConnection backboneConnection, bool isFileFolder)
        {
            if (string.IsNullOrEmpty(folderPath) || backboneConnection == null) { return; }

            bool contains = false;
            // Only folders already delivered are in the dictionaries, so a second request for the
            // same path before the first arrives is not stopped here.
            if (isFileFolder) { contains = _FilesFolderDic.ContainsKey(folderPath); }
            else { contains = _ParentFolderDic.ContainsKey(folderPath); }

            FolderTrackerTrace("FolderTracker.Checking for {0}", folderPath);
            if (contains == false)
            {
                FolderTrackerTrace("FolderTracker.Getting folder {0}", folderPath);
                // The folder arrives asynchronously; it enters a dictionary only in OnNext.
                var observable = backboneConnection.GetFolderFromPath(folderPath);

                // d is declared before Subscribe so the callbacks can capture it, but a callback
                // that runs during Subscribe still sees null and cannot dispose.
                IDisposable d = null;
                d = observable.Subscribe(
                        folder => OnNext(folderPath, folder, isFileFolder, d),
                        ex => OnError(ex, d),
                        () => OnObservableComplete(d));
            }
            else
            {
                FolderTrackerTrace("FolderTracker.Folder {0} is already tracked", folderPath);
            }
        }

        /// <summary>
        /// Puts the retrieved folder into the parent or files dictionary
        /// and listens to its ItemsChanged event.
        /// </summary>
        private void OnNext(string folderPath, BackboneDataFolder folder, bool isFiles, IDisposable d)
        {
            try
            {
                FolderTrackerTrace("FolderTracker.OnNext Got folder {0}", folderPath);
                if (folder != null)
                {
                    // The key is checked again because a duplicate request may deliver the same
                    // path twice; without it Add would throw and the handler would be hooked
                    // twice.
                    if (isFiles == false && !_ParentFolderDic.ContainsKey(folderPath))
                    {
                        FolderTrackerTrace("FolderTracker.OnNext {0} will be added", folder);
                        _ParentFolderDic.Add(folderPath, folder);

                        //since we are listing the notification, lets react to it
                        folder.ItemsChanged += LayoutsOrFilesItemsChanged;
                    }

                    if (isFiles == true && !_FilesFolderDic.ContainsKey(folderPath))
                    {
                        FolderTrackerTrace("FolderTracker.OnNext {0} will be added", folder);
                        _FilesFolderDic.Add(folderPath, folder);
                        folder.ItemsChanged += LayoutsOrFilesItemsChanged;
                    }
                }

                if (d != null)
                {
                    // Only the first folder is wanted, so the subscription ends after it.
                    d.Dispose();
                }
            }
            catch (Exception ex)
            {
                if (ExceptionUtils.IsCriticalException(ex)) { throw; }
            }
        }

        private void OnObservableComplete(IDisposable d)
        {
            FolderTrackerTrace("FolderTracker.Dispose observable");
            if (d != null)
            {
                d.Dispose();
            }
        }

        private void OnError(Exception ex, IDisposable d)
        {
            if (d != null) { d.Dispose(); }
            FolderTrackerTrace("{0}", ex);
            // Only critical exceptions are rethrown; the rest are traced and dropped.
            if (ExceptionUtils.IsCriticalException(ex)) { throw ex; }
        }

        /// <summary>
        /// Remove a folder from the dictionary, also remove it
        /// from the list for notifications of changes in its items
        /// </summary>
        private void RemoveFromList(string folderPath, bool isFiles)
        {
            try
            {
                FolderTrackerTrace("FolderTracker.Remove from tracking list {0}", folderPath);
                //prevent input errors
                if (string.IsNullOrEmpty(folderPath)) { return; }
                
                //grab the folder object so that we can unregister the items changed
                BackboneDataFolder bFolder = null;
                if (isFiles == false)
                {
                    // TryGetValue runs before Remove so the handler can still be unhooked after
                    // the entry is gone.
                    _ParentFolderDic.TryGetValue(folderPath, out bFolder);
                    _ParentFolderDic.Remove(folderPath);
                }
                if (isFiles == true)
                {
                    _FilesFolderDic.TryGetValue(folderPath, out bFolder);
                    _FilesFolderDic.Remove(folderPath);
                }

                if (bFolder != null)
                {
                    bFolder.ItemsChanged -= LayoutsOrFilesItemsChanged;
                }
            }
            catch (Exception ex)
            {
                if (ExceptionUtils.IsCriticalException(ex)) { throw; }
            }
        }

        /// <summary>
        /// The BackboneDataFolder raises its ItemsChanges event when there is a change in the parent folder
        /// and cannot differentiate whether it is from a Layout or Files. Currently does nothing.
        /// </summary>
        private void LayoutsOrFilesItemsChanged(object sender, EventArgs e) { }

        /// <summary>
        /// Centralization that traces messages.
        /// </summary>
        private static void FolderTrackerTrace(string format, params object[] args)
        {
        }

    }//Cls_FolderTracker
}
