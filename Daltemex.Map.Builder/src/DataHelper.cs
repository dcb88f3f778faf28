/*
 * Helpers for storing maps and their images on a data server through a BackboneConnection. Locator
 * paths are split into tokens and searched for a Draft or Release folder, and that folder's Files
 * child holds the images. EnsureImagesAreLoaded finds that folder, checks it with CanUpdateFolder
 * and passes the image references to SaveImageFilesToDataServer, which copies each image in and
 * repoints its reference. SaveMapDefinitionToDataServer writes map definitions, and
 * CanSaveToDataServer allows a save only when the connection is up and the folder rights permit
 * it, warning the user otherwise. Local settings are read and written in one fixed section, and
 * GetDataReference turns a locator or a local path into an IDataReference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Windows;
using System.IO;
using System.Windows.Forms;

using Daltemex.MapBuilder.Properties;
using Daltemex.Data;
using Daltemex.Presentation.Data;
using Daltemex.Common;
using Daltemex.Controls;

namespace Daltemex.MapBuilder
{
    internal static class DataHelper
    {
        /// <summary>
        /// Folder names that mark a map's Draft or Release folder and the images folder inside it.
        /// GetFilesFolder compares them case-sensitively, while the fallback in GetFilesFolderPath
        /// ignores case.
        /// </summary>
        public const string DraftFolderName = "Draft";
        public const string ReleaseFolderName = "Release";
        public const string FilesFolderName = "Files";

        /// <summary>
        /// Calls ResolveTokens with i growing from 1 to the token count and stops at the first
        /// pointer that is a folder named Draft or Release, returning that folder's Files child. If
        /// no pointer matches, the result is null.
        /// </summary>
        internal static BackboneDataFolder GetFilesFolder(string mapSavePath, BackboneConnection connection)
        {
            LocatorTokenCollection tokenCollection = LocatorTokenizer.Parse(mapSavePath);
            BackboneDataFolder foundFilesFolder = null;

            for (int i = 1; i <= tokenCollection.Count; i++)
            {
                BackboneDataPointer foundPointer = connection.ResolveTokens(tokenCollection, i);
                if (foundPointer != null && foundPointer.Type == PointerType.Folder)
                {
                    if (foundPointer.Name == DraftFolderName || foundPointer.Name == ReleaseFolderName)
                    {
                        BackboneDataFolder mapFolder = connection.GetFolder(foundPointer);
                        // The search ends here even when this folder has no Files child, so a
                        // later Draft or Release along the path is never tried.
                        foundFilesFolder = mapFolder.FindChild(FilesFolderName);
                        break;
                    }
                }
            }

            return foundFilesFolder;
        }

        /// <summary>
        /// Works like GetFilesFolder but returns a locator string and accepts a matching pointer of
        /// any type, giving the Draft or Release pointer's full path followed by '|Files'.
        /// </summary>
        internal static string GetFilesFolderPath(string mapSavePath, BackboneConnection connection)
        {
            LocatorTokenCollection tokenCollection = LocatorTokenizer.Parse(mapSavePath);
            string strLocation = null;

            for (int i = 1; i <= tokenCollection.Count; i++)
            {
                BackboneDataPointer foundPointer = connection.ResolveTokens(tokenCollection, i);
                if (foundPointer != null)
                {
                    if (foundPointer.Name == DraftFolderName || foundPointer.Name == ReleaseFolderName)
                    {
                        strLocation = string.Format(
                            CultureInfo.InvariantCulture, "{0}|{1}", foundPointer.FullPath, FilesFolderName);
                        break;
                    }
                }
            }
           
            // When nothing along the path resolves, the string is built from token names alone. It
            // starts with '||', joins each name with '|', and writes Files in place of the first
            // Draft or Release token (in any case). Example: tokens A, B, draft, C give
            // '||A|B|Files'. With no such token the result stays null.
            if (string.IsNullOrEmpty(strLocation))
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("||");
                for (int i = 0; i < tokenCollection.Count; i++)
                {
                    if (String.Compare(tokenCollection[i].Name, DraftFolderName, true) == 0 ||
                        String.Compare(tokenCollection[i].Name, ReleaseFolderName, true) == 0)
                    {
                        sb.Append(FilesFolderName);
                        strLocation = sb.ToString();
                        break;
                    }
                    sb.Append(tokenCollection[i].Name);
                    sb.Append("|");
                }
            }
            return strLocation;
        }
        /// <summary>This method is the most flexible save off the options.  It will save the image to the folder passed in. 
        /// It will do the initial an update save depending on what already exists there.</summary>
        /// <param name="imageUri">The Lacator reference from the data server copy of the image to be saved.</param>
        /// <param name="folder">A BackBoneDataFolder later of the Folder where we want to store the image file.</param>
        /// <param name="connection">The BackboneConnection to the DataServer.</param>
        /// <param name="publishImediate">A boolean value that is true when this logic will force the image 
        /// save to be immediate or false when it should respect the rules of save based on the Connection.IsStageable 
        /// property (when true saves only occur when requested externally.</param>
        private static BackboneDataItem SaveImageFileToDataServer(
            Uri                 imageUri, BackboneDataFolder    folder,
            BackboneConnection  connection, bool                publishImediate)
        {
            // We manage an ISSImage that was created on the client.  Just convert to a filename and store it.
            string strFilename = Path.GetFileName(imageUri.LocalPath);
            // Remove(0, 1) strips the leading dot. A path with no extension gives an empty string
            // here, and Remove then throws ArgumentOutOfRangeException.
            string strExtension = Path.GetExtension(imageUri.LocalPath).Remove(0, 1); // Remove the "."

            // Here we check to see if this image exists in the datasever already and use a different save depending if does or not.
            BackboneDataItem dataItemStore = folder.FindItem(strFilename);
            // A new item is created, tagged and queued only when the folder has no item with this
            // file name. Publishing is left to the caller unless publishImediate is set.
            if (dataItemStore == null)
            {
                dataItemStore = new BackboneDataItem(strFilename, imageUri, BackboneDataType.UnknownFileDataType);
                
                // Check if Extension is already exist 
                MetaDataField metaField;
                // The Extension entry is overwritten if the constructor already added one, so Add
                // is called only when the key is absent.
                if (dataItemStore.SystemMetadata.TryGetValue("Extension", out metaField))
                {
                    dataItemStore.SystemMetadata["Extension"].Value = strExtension;
                }
                else
                {
                    dataItemStore.SystemMetadata.Add("Extension", new MetaDataField("Extension", strExtension));
                }
                dataItemStore.Value = imageUri;
                connection.AppendPublishItem(folder, dataItemStore);

                if (publishImediate)
                {
                    connection.PublishFolder(folder);
                }
            }
            else
            {
                // An existing item keeps its metadata and is neither queued nor published here;
                // only its Value is pointed at the new image.
                dataItemStore.Value = imageUri;
            }
            return dataItemStore;
        }

        /// <summary>
        /// Copies the stored setting into refObject only when the backbone and key are present and
        /// the setting is found, so the caller's current value acts as the default. All settings
        /// live in 'defaultsection'.
        /// </summary>
        internal static void GetLocalConfig(
            LocalBackboneServer localbackbone, string key, Version version, ref string refObject)
        {
            if (localbackbone == null || string.IsNullOrEmpty(key)) { return; }
            string storedValue;
            if (localbackbone.Configuration.TryGetSetting("defaultsection", key, version, out storedValue))
            {
                refObject = storedValue;
            }
        }

        /// <summary>
        /// Writes into the same 'defaultsection' that GetLocalConfig reads. A null backbone or an
        /// empty key silently skips the write.
        /// </summary>
        internal static void SaveLocalConfig(
            LocalBackboneServer localbackbone, string key, Version version, string refObject)
        {
            if (localbackbone == null || string.IsNullOrEmpty(key)) { return; }
            localbackbone.Configuration.SaveSetting("defaultsection", key, version, refObject);
        }

        /// <summary>
        /// Returns true after creating and publishing a new MapDataType item, or after replacing
        /// the Value of an existing one. Returns false, after an error box, when a folder already
        /// has that name; dataItemStore is null on that path.
        /// </summary>
        internal static bool SaveMapDefinitionToDataServer(
            BackboneDataFolder  parentFolder,   string              fileName,
            string              mapDefinition,  BackboneConnection  connection,
            out BackboneDataItem dataItemStore)
        {
            dataItemStore = null;
            if (parentFolder == null) { throw new ArgumentNullException("parentFolder"); }
            if (fileName == null) { throw new ArgumentNullException("fileName"); }
            // The null check comes first, so a null name gets ArgumentNullException and an empty
            // one gets ArgumentException.
            if (String.IsNullOrEmpty(fileName)) { throw new ArgumentException("fileName is empty"); }
            if (connection == null) { throw new ArgumentNullException("connection"); }

            // Locator parts are joined with '|', e.g. parent '||Maps|Draft' and name 'Lobby' give
            // '||Maps|Draft|Lobby'.
            string strPath = string.Format(
                CultureInfo.InvariantCulture, "{0}|{1}", parentFolder.Pointer.FullPath, fileName);

            BackboneDataPointer existingItemPointer = connection.ResolvePointer(strPath);

            if (existingItemPointer != null && existingItemPointer.IsValid)
            {
                // The indexer result is cast with 'as', so a pointer to anything other than a
                // BackboneDataItem leaves dataItemStore null and falls into the branch below.
                dataItemStore = connection[existingItemPointer] as BackboneDataItem;
            }


            if (dataItemStore == null)
            {
                // Asking for a folder at the same pointer separates a free name from a name
                // already taken by a folder.
                BackboneDataFolder messageFolder = connection.GetFolder(existingItemPointer);
                if (messageFolder == null)
                {
                    MetaDataField metaField;
                    dataItemStore = new BackboneDataItem(fileName, mapDefinition, BackboneDataType.MapDataType);

                    // Check if Extension is already exist 
                    if (dataItemStore.SystemMetadata.TryGetValue("Extension", out metaField))
                    {
                        dataItemStore.SystemMetadata["Extension"].Value = "mmap";
                    }
                    else
                    {
                        dataItemStore.SystemMetadata.Add("Extension", new MetaDataField("Extension", "mmap"));
                    }

                    dataItemStore.Value = mapDefinition;
                    connection.AppendPublishItem(parentFolder, dataItemStore);
                    // A new map is published at once, unlike images saved through
                    // SaveImageFilesToDataServer, which wait for one publish at the end.
                    connection.PublishFolder(parentFolder);
                }
                else //folder alreay exixt with the same name - can't save map
                {
                    System.Windows.Forms.MessageBox.Show(string.Format(Daltemex.MapBuilder.Properties.Resources.InvalidMapNameInfo, messageFolder.Name),
                        Daltemex.MapBuilder.Properties.Resources.InvalidMap, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            else
            {
                // An existing map only has its Value replaced; nothing is appended or published
                // here.
                dataItemStore.Value = mapDefinition;
            }
            return true;
        }

        /// <summary>
        /// All tests must pass: the connection can append-publish to the folder, new items are
        /// permitted there, and the folder's access attributes carry both DirectoryWrite and
        /// DirectoryExecute.
        /// </summary>
        internal static bool CanUpdateFolder(BackboneConnection connection, BackboneDataFolder folder)
        {
            if (!connection.CanAppendPublish(folder)) { return false; }
            if (!BackboneDataPermissions.IsNewItemPermitted(folder)) { return false; }

            // FullControl is the value tested when there is no AccessAttributes field, or when the
            // field's value does not unbox to AccessAttributes and the empty catch swallows the
            // exception. Example: a field holding DirectoryWrite alone fails the Execute test and
            // returns false.
            AccessAttributes attributes = AccessAttributes.FullControl; MetaDataField field;
            if (folder.SystemMetadata.TryGetValue("AccessAttributes", out field))
            {
                try
                {
                    attributes = (AccessAttributes)(field.Value);
                }
                catch { }
            }
            bool hasCorrectPermissions =
                ((attributes & AccessAttributes.DirectoryWrite) == AccessAttributes.DirectoryWrite &&
                 (attributes & AccessAttributes.DirectoryExecute) == AccessAttributes.DirectoryExecute);
            return hasCorrectPermissions;
        }

        /// <summary>
        /// Returns the last token's name, or an empty string for a non-locator or a path with no
        /// tokens.
        /// </summary>
        internal static string GetNameFromLocatorPath(string fullPath)
        {
            string fileName = string.Empty;
            if (LocatorTokenizer.IsLocator(fullPath))
            {
                LocatorTokenCollection tokens = LocatorTokenizer.Parse(fullPath);
                if (tokens != null && tokens.Count > 0)
                {
                    fileName = tokens[tokens.Count - 1].Name;
                }
            }
            return fileName;
        }

        /// <summary>
        /// The connection is checked before folder rights, so the user sees at most one warning.
        /// The root folder is always refused, whatever its permissions.
        /// </summary>
        internal static bool CanSaveToDataServer(BackboneConnection connection, BackboneDataFolder folder)
        {
            if (connection.LocalServer.IsDataServerConnected == false)
            {
                string message = string.Format(CultureInfo.CurrentCulture,
                    Daltemex.MapBuilder.Properties.Resources.UnableToSaveNotConnected, Environment.NewLine);
                DialogManager.ShowMsgBoxWarning(message, Daltemex.MapBuilder.Properties.Resources.UnableToSave);
                return false;
            }
            if (folder == connection.Root || DataHelper.CanUpdateFolder(connection, folder) == false)
            {
                DialogManager.ShowMsgBoxWarning(
                    Daltemex.MapBuilder.Properties.Resources.UnableToSaveAccessDenied, Daltemex.MapBuilder.Properties.Resources.UnableToSave);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Saves images: finds the Files folder for the map's save folder, checks that it can be
        /// written, and passes the image references to SaveImageFilesToDataServer. Each failure
        /// shows a warning and returns false with progress still null.
        /// </summary>
        internal static bool EnsureImagesAreLoaded(
            BackboneDataFolder          mapFolderSave,      bool            publishImediate,
            BackboneConnection          connection,         List<IDataReference> mapAreaImageRefList,
            out PublishProgress         progress)
        {
            progress = null;
            if (mapFolderSave == null)
            {
                DialogManager.ShowMsgBoxWarning(Daltemex.MapBuilder.Properties.Resources.CouldNotFindFilesFolder);
                return false;
            }
            // The search runs on the save folder's own full path, so a Draft or Release folder
            // must appear along that path.
            BackboneDataFolder imageSaveFolder = GetFilesFolder(mapFolderSave.Pointer.FullPath, connection);
            if (imageSaveFolder == null)
            {
                DialogManager.ShowMsgBoxWarning(Daltemex.MapBuilder.Properties.Resources.CouldNotFindFilesFolder);
                return false;
            }
            if (imageSaveFolder == connection.Root || DataHelper.CanUpdateFolder(connection, imageSaveFolder) == false)
            {
                // imageSaveFolder is passed as a format argument, so its ToString text appears in
                // the message.
                string message = string.Format(CultureInfo.CurrentCulture,
                    Daltemex.MapBuilder.Properties.Resources.UnabletoAccessFilesFolder, imageSaveFolder, Environment.NewLine);
                DialogManager.ShowMsgBoxWarning(message, Daltemex.MapBuilder.Properties.Resources.UnableToSave);
                return false;
            }
            return SaveImageFilesToDataServer(mapAreaImageRefList, imageSaveFolder, connection,
                publishImediate, out progress);
        }

        /// <summary>
        /// Skips null references, references already served by this connection, and items without a
        /// Uri value. Each remaining image is stored in imageSaveFolder without publishing, and its
        /// reference is moved to the stored item. The folder is then published once, only when an
        /// item is unpublished and publishImediate is set. progress is that publish's result,
        /// otherwise null, and the method always returns true.
        /// </summary>
        internal static bool SaveImageFilesToDataServer(List<IDataReference> mapAreaImageRefList,
            BackboneDataFolder imageSaveFolder, BackboneConnection connection,
            bool publishImediate, out PublishProgress progress)
        {
            bool needPublish = false;
            foreach (IDataReference mapAreaImageRef in mapAreaImageRefList)
            {
                if (mapAreaImageRef == null) continue;

                if (mapAreaImageRef.DataSource != connection)
                {
                    IDataItem mapArealImageItem = mapAreaImageRef.GetDataItem();
                    Uri backgroundImageUri = null;
                    if (mapArealImageItem != null)
                    {
                        backgroundImageUri = mapArealImageItem.Value as Uri;
                    }
                    if (backgroundImageUri != null)
                    {
                        BackboneDataItem backgroundImageItem =
                            SaveImageFileToDataServer(backgroundImageUri, imageSaveFolder, connection, false);

                        // A single unpublished item is enough to require the one folder publish
                        // below.
                        needPublish |= backgroundImageItem.IsUnpublished;
                        // DataSource and Pointer are changed between BeginUpdate and EndUpdate, so
                        // the reference is switched as one update.
                        mapAreaImageRef.BeginUpdate();
                        mapAreaImageRef.DataSource = connection;
                        mapAreaImageRef.Pointer = backgroundImageItem.Pointer;
                        mapAreaImageRef.EndUpdate();
                    }
                }
            }
            progress = null;
            if (needPublish)
            {
                if (publishImediate)
                {
                    progress = connection.PublishFolder(imageSaveFolder);
                }
            }
            return true;
        }

        /// <summary>
        /// Locators are resolved through the connection and need one, so a null connection gives
        /// null. Other paths are tried as an existing local file and then as a directory, and
        /// anything else yields null.
        /// </summary>
        internal static IDataReference GetDataReference(string path, BackboneConnection connection)
        {
            bool isLocator = LocatorTokenizer.IsLocator(path);
            if (isLocator && connection == null)
                return null;

            if (isLocator)
            {
                IDataPointer pointer = connection.ResolvePointer(path);
                return new ValueReference(connection, pointer);
            }

            // File is tested before Directory, so a path that exists as a file always becomes a
            // file reference.
            if (File.Exists(path))
            {
                FileSystemDataSource.FileSystemFileItem file = FileSystemDataSource.Local.GetFile(path);
                return new ValueReference(FileSystemDataSource.Local, file.Pointer);
            }
            else if (Directory.Exists(path))
            {
                FileSystemDataSource.FileSystemFolder folder = FileSystemDataSource.Local.GetFolder(path);
                return new ValueReference(FileSystemDataSource.Local, folder.Pointer);
            }
            // Here we assume someone passed an invlaue path;
            else
            {
                return null;
            }
        }
    }
}
