/*
 * Static helpers for the playlist builder. They decide whether a playlist can be edited, retype
 * its items, cache drag cursors read from this assembly's resources, and build rule-builder field
 * menus from XML metadata. They also wrap the dialogs that pick data sources, folders, layouts and
 * media, each from the first data server of a local backbone server. Remembered paths are string
 * items in the server's Private store: SetupParam reads an item or seeds it with a default, and
 * UpdateBackboneValue overwrites it only if it already exists, so a key must be seeded before a
 * dialog result can be stored under it. Menu building runs from the metadata overload of
 * LoadMenuItems through the XElement overload into ReadXmlMenuItems, which uses GetExpressionType
 * and GetMenuImagePath.
 */
using Infralution.Localization.Wpf;
using Daltemex.Controls;
using Daltemex.Controls.Dialogs;
using Daltemex.Data;
using Daltemex.Module;
using Daltemex.Playlists.Builder.Properties;
using Daltemex.Presentation.Playlists;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace Daltemex.Playlists.Builder
{
    public static class PlaylistUtil
    {
        /// <summary>
        /// Setting keys for the Private store. SelectDataSource and SelectNewFolder pass literal
        /// strings equal to DefaultDataPathId and DefaultFolderId instead of these constants, so
        /// editing a constant does not change the keys those methods use.
        /// </summary>
        public const string ColumnSettingId = "Columns";
        public const string DefaultDataPathId = "Default Data Path";
        public const string DefaultTabId = "Default Tab";
        public const string DefaultPlaylistPathId = "Default Playlist Path";
        public const string DefaultPlaylistLocalPathId = "Default Playlist LocalPath";
        public const string DefaultFolderId = "Default Folder";
        public const string ViewSettingC0Id = "ViewSettingC0";
        public const string ViewSettingC1Id = "ViewSettingC1";
        public const string ViewSettingR0Id = "ViewSettingR0";
        public const string ViewSettingR1Id = "ViewSettingR1";
        /// <summary>
        /// Cursor caches, null until the matching accessor first runs and then reused for the life
        /// of the process.
        /// </summary>
        private static Cursor _CopyCursor;
        private static Cursor _DragErrorCursor;
        private static Cursor _MoveCursor;

        /// <summary>
        /// False for a null playlist and for gallery or linked playlists; true for any other
        /// playlist.
        /// </summary>
        public static bool CanBeModified(Presentation.Playlists.Playlist playlist)
        {
            return playlist != null && !playlist.IsGalleryPlaylist && !playlist.IsLinkedPlaylist;
        }

        /// <summary>
        /// Not recursive: it changes only the playlist's direct items, and it dereferences playlist
        /// without a null check.
        /// </summary>
        public static void ChangeItemTypes(Presentation.Playlists.Playlist playlist, PlaylistType playlistType)
        {
            foreach (PlayItem playItem in playlist.Items)
            {
                // Plain items always take the new type.
                if (!playItem.IsPlaylist)
                {
                    playItem.PlayType = playlistType;
                    // Assigning RuleMode to itself runs its setter again, now with the new
                    // PlayType in place.
                    playItem.RuleMode = playItem.RuleMode;
                }
                else if (playlistType == PlaylistType.NonRuleBased && playItem.PlayType == PlaylistType.HybridRuleBased)
                {
                    // A nested playlist is changed only when the parent is switched to
                    // NonRuleBased and the nested one is hybrid; in every other case it keeps its
                    // own type.
                    playItem.PlayType = PlaylistType.NonRuleBased;
                }

            }
        }

        /// <summary>
        /// Loads the cursor once and returns the cached instance on later calls.
        /// </summary>
        public static Cursor CopyCursor()
        {
            if (_CopyCursor == null)
            {
                // FullName looks like "MyAssembly, Version=…, Culture=…, PublicKeyToken=…", so the
                // first element of the split is the simple assembly name.
                string[] strArray = Assembly.GetExecutingAssembly().FullName.Split(',');
                // With an assembly named MyAssembly this yields
                // "/MyAssembly;Component/images/Copy.cur", a relative resource URI into this
                // assembly.
                Uri uriResource = new Uri(string.Format("/{0};{1}{2}", strArray[0], "Component/", "images/Copy.cur"), UriKind.Relative);
                _CopyCursor = new Cursor(Application.GetResourceStream(uriResource).Stream);
            }
            return _CopyCursor;
        }

        /// <summary>
        /// Same lazy load as CopyCursor, but for the unavailable-drop cursor.
        /// </summary>
        public static Cursor DragErrorCursor()
        {
            if (_DragErrorCursor == null)
            {
                string[] strArray = Assembly.GetExecutingAssembly().FullName.Split(',');
                Uri uriResource = new Uri(string.Format("/{0};{1}{2}", strArray[0], "Component/", "images/aero_unavail.cur"), UriKind.Relative);
                _DragErrorCursor = new Cursor(Application.GetResourceStream(uriResource).Stream);
            }
            return _DragErrorCursor;
        }

        /// <summary>
        /// Creates a new BitmapImage on each call, with no caching.
        /// </summary>
        public static BitmapImage GetImageFromLocalResource(string imageFileName)
        {
            string[] strArray = Assembly.GetExecutingAssembly().FullName.Split(',');
            if (strArray.Length != 0)
            {
                // imageFileName is appended directly after "Component/", so it must be a path
                // relative to the assembly root, such as "images/x.png".
                return new BitmapImage(new Uri(string.Format("/{0};{1}{2}", strArray[0], "Component/", imageFileName), UriKind.Relative));
            }
            return null;
        }

        /// <summary>
        /// Depth-first search through nested playlists, using Equals on each leaf entry.
        /// </summary>
        public static bool IsChildOf(Presentation.Playlists.Playlist playlist, PlayItem item)
        {
            foreach (PlayItem playItem in playlist.Items)
            {
                if (!playItem.IsPlaylist)
                {
                    if (!playItem.Equals(item))
                    {
                        continue;
                    }
                    return true;
                }
                // An entry that is itself a playlist is never compared with item; only its
                // contents are searched.
                if (IsChildOf(playItem as Presentation.Playlists.Playlist, item))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Fills menuItem with favorite, default and additional field groups, in that order. It
        /// then appends a separator and an "All" submenu that gathers a flat copy of every field
        /// from all three groups. Returns true if any group added entries. For example, if
        /// favorites and defaults add entries and additional adds none, the menu is: favorites,
        /// separator, defaults, separator, All.
        /// </summary>
        public static bool LoadMenuItems(LogicMenuItem menuItem, LogicMenuItem.ExpressionType validType, Daltemex.Data.MetaDataStorage metadataStorage)
        {
            if (menuItem == null)
            {
                return false;
            }
            var favoritesAdded = false;
            var defaultsAdded = false;
            var additionalAdded = false;
            // Shared collector passed to each group load. The XElement overload adds flat copies
            // of every accepted field to it.
            var logicMenuItem = new LogicMenuItem(Properties.Resources.All, "", "", "", "", LogicMenuItem.ExpressionType.Default, "");
            logicMenuItem.Header = Properties.Resources.All;

            // Both separators are created up front so they can be removed later by reference when
            // the section after them turns out empty.
            var favoritesSeparator = new Separator();
            var additionalSeparator = new Separator();
            var favoriteFields = metadataStorage.FavoriteFieldsMetaData;
            if (favoriteFields != null)
            {
                // The XElement overload returns false when the group XML is null, so a missing
                // group adds nothing.
                favoritesAdded = LoadMenuItems(menuItem, favoriteFields, validType, logicMenuItem);
                if (favoritesAdded)
                {
                    menuItem.Items.Add(favoritesSeparator);
                }
            }

            var defaultFields = metadataStorage.DefaultFieldsMetaData;
            if (defaultFields != null)
            {
                defaultsAdded = LoadMenuItems(menuItem, defaultFields, validType, logicMenuItem);
            }

            var additionalFields = metadataStorage.AdditionalFieldsMetaData;
            if (additionalFields != null)
            {
                // The separator before the additional fields is inserted only when defaults
                // produced entries.
                if (defaultsAdded)
                {
                    menuItem.Items.Add(additionalSeparator);
                }
                additionalAdded = LoadMenuItems(menuItem, additionalFields, validType, logicMenuItem);
            }
            // Removes the separator again if the additional fields added nothing after it.
            if (!additionalAdded)
            {
                menuItem.Items.Remove(additionalSeparator);
            }
            if (!defaultsAdded)
            {
                menuItem.Items.Remove(favoritesSeparator);
            }
            var allSeparator = new Separator();
            // Deduplication and sorting run only after all three groups have fed the collector,
            // because the same field can come from more than one group.
            logicMenuItem = SortHelpers.MenuRemoveDuplicatesAndSort(logicMenuItem) as LogicMenuItem;
            // The separator and the All submenu are appended even when no group added anything.
            menuItem.Items.Add(allSeparator);
            menuItem.Items.Add(logicMenuItem);
            // Same as returning true if any of the three groups added entries.
            if (!defaultsAdded && !favoritesAdded)
            {
                return additionalAdded;
            }
            return true;
        }

        /// <summary>
        /// Turns each direct child element named GROUP (matched case-insensitively) that has a name
        /// attribute into a submenu of fields. Returns false, adding nothing, when xmlData or
        /// allMenuItems is null.
        /// </summary>
        public static bool LoadMenuItems(LogicMenuItem menuItem, XElement xmlData, LogicMenuItem.ExpressionType validType, MenuItem allMenuItems)
        {
            bool hasSelection = false;
            if (xmlData != null && allMenuItems != null)
            {
                foreach (XElement element in xmlData.Elements())
                {
                    // Elements with any other name, and GROUP elements without a name attribute,
                    // are skipped.
                    if (element.Name.ToString().ToUpper().Equals("GROUP"))
                    {
                        var attribute = element.Attribute("name");
                        if (attribute != null)
                        {
                            var logicMenuItem = new LogicMenuItem(attribute.Value, "", "", "", "", LogicMenuItem.ExpressionType.Default, "");
                            // The root menu's header, not the group name, is used as the path
                            // prefix. Under a root header "Data", a field "Title" gets expression
                            // path "Data:Title" and assigned value "Data Title".
                            ReadXmlMenuItems(element, logicMenuItem, menuItem.Header.ToString(), validType);
                            // A group whose fields were all filtered out by validType is dropped
                            // entirely.
                            if (logicMenuItem.Items.Count > 0)
                            {
                                hasSelection = true;
                                menuItem.Items.Add(logicMenuItem);
                                try
                                {
                                    // Each accepted field is copied flat into allMenuItems. The
                                    // copy keeps header, expression path, assigned value, value
                                    // type and format, but passes an empty fifth argument where
                                    // ReadXmlMenuItems passes the image path.
                                    foreach (LogicMenuItem item in logicMenuItem.Items)
                                    {
                                        var topMenu = new LogicMenuItem(item.Header.ToString(), item.ExpressionPath,
                                                                        "", item.AssignedValue, "", item.ValueType, item.Format);
                                        allMenuItems.Items.Add(topMenu);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failure while copying is only traced. The group submenu,
                                    // and any copies added before the failure, stay in place.
                                    Trace.WriteLine("Error Parsing the Rule builder menu items: " + ex.Message);
                                }
                            }
                        }
                    }
                }
            }
            return hasSelection;
        }

        /// <summary>
        /// Same lazy load as CopyCursor, but for the move cursor.
        /// </summary>
        public static Cursor MoveCursor()
        {
            if (_MoveCursor == null)
            {
                string[] strArray = Assembly.GetExecutingAssembly().FullName.Split(',');
                Uri uriResource = new Uri(string.Format("/{0};{1}{2}", strArray[0], "Component/", "images/Move.cur"), UriKind.Relative);
                _MoveCursor = new Cursor(Application.GetResourceStream(uriResource).Stream);
            }
            return _MoveCursor;
        }

        /// <summary>
        /// Shows a single-selection data picker on the first data server. Returns the resolved
        /// pointer on OK, or null on cancel or when there is no server. Only an OK result updates
        /// the remembered data path.
        /// </summary>
        public static BackboneDataPointer SelectDataSource(Window window, LocalBackboneServer localServer, string initialLocation)
        {
            if (localServer == null || localServer.DataServers.Count == 0)
            {
                return null;
            }
            // The connection is captured by the selection filter below and used to resolve the
            // result.
            BackboneConnection currentConnection = localServer.Connect(localServer.DataServers[0]);
            string pathKey = "Default Data Path";
            // Reads the remembered data path, or seeds it with the root default. This also creates
            // the key that UpdateBackboneValue later needs.
            string dataPath = SetupParam(localServer, pathKey, DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Root));
            SelectBackboneDataDialog selectBackboneDataDialog;
            if (window == null)
            {
                selectBackboneDataDialog = new SelectBackboneDataDialog(false);
            }
            else
            {
                selectBackboneDataDialog = new SelectBackboneDataDialog(window, false);
            }
            selectBackboneDataDialog.Title = Properties.Resources.SelectDataSource;
            selectBackboneDataDialog.LocalServer = localServer;
            selectBackboneDataDialog.AllowMultiselect = false;
            // Runs for each candidate selection. A path is accepted only if it resolves to a data
            // file, item, sheet or value pointer whose data is not of the data-sheet data type.
            selectBackboneDataDialog.IsSelectionValidFilter = (string s) =>
            {
                if (currentConnection != null && !string.IsNullOrEmpty(s))
                {
                    BackboneDataPointer backboneDataPointer = currentConnection.ResolvePointer(s);
                    if (backboneDataPointer == null)
                    {
                        return false;
                    }
                    BackboneData backboneData = currentConnection[backboneDataPointer];
                    // Data of the data-sheet type is rejected even when its pointer type would
                    // otherwise pass.
                    if (backboneData != null && backboneData.DataType == BackboneDataType.DataSheetDataType)
                    {
                        return false;
                    }
                    return backboneDataPointer.Type == PointerType.DataFile
                        || backboneDataPointer.Type == PointerType.DataItem
                        || backboneDataPointer.Type == PointerType.DataSheet
                        || backboneDataPointer.Type == PointerType.DataValue;
                }
                return false;
            };
            if (!string.IsNullOrEmpty(initialLocation))
            {
                // Surrounding double quotes are stripped, so "\"X|Y\"" preselects X|Y. The
                // remembered path is used only when no initial location is given.
                selectBackboneDataDialog.Selection = initialLocation.Trim('\"');
            }
            else
            {
                selectBackboneDataDialog.Selection = dataPath;
            }
            bool? dialogResult = selectBackboneDataDialog.ShowDialog();
            if (dialogResult.HasValue && dialogResult.Value)
            {
                // Only the part before the first "!" is remembered, so a selection "X|Y!Z" stores
                // "X|Y".
                dataPath = (!selectBackboneDataDialog.Selection.Contains("!") ? selectBackboneDataDialog.Selection : selectBackboneDataDialog.Selection.Substring(0, selectBackboneDataDialog.Selection.IndexOf("!")));
                UpdateBackboneValue(localServer, pathKey, dataPath);
                // The returned pointer is resolved from the full selection, including any part
                // after "!".
                return currentConnection.ResolvePointer(selectBackboneDataDialog.Selection);
            }
            return null;
        }

        /// <summary>
        /// Shows the folder picker on the first data server. Returns the chosen folder pointer, or
        /// null on cancel, when there is no server, or when no connection is made.
        /// </summary>
        public static BackboneDataPointer SelectNewFolder(object window, string initialFolder, LocalBackboneServer localServer)
        {
            if (localServer == null || localServer.DataServers.Count == 0)
            {
                return null;
            }
            BackboneConnection backboneConnection = localServer.Connect(localServer.DataServers[0]);
            if (backboneConnection != null)
            {
                OpenFolderDialog openFolderDialog = null;
                var windowPtr = IntPtr.Zero;
                // window must be a WPF Window or a boxed IntPtr owner handle. Null or any other
                // type fails the unboxing cast.
                if (window is Window)
                {
                    openFolderDialog = new OpenFolderDialog(window as Window);
                }
                else
                {
                    windowPtr = (IntPtr)window;
                    openFolderDialog = new OpenFolderDialog(windowPtr);
                }

                // The remembered folder is read or seeded only when no initial folder is given. If
                // that key was never seeded here or elsewhere, the update below stores nothing.
                if (string.IsNullOrEmpty(initialFolder))
                {
                    initialFolder = SetupParam(localServer, "Default Folder", DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Folder));
                }
                openFolderDialog.InitialFolder = initialFolder;
                openFolderDialog.Server = backboneConnection;
                bool? dialogResult = openFolderDialog.ShowDialog();
                if (dialogResult.HasValue && dialogResult.Value && openFolderDialog.SelectedFolder != null)
                {
                    // The folder pointer's string form becomes the next default folder.
                    UpdateBackboneValue(localServer, "Default Folder", openFolderDialog.SelectedFolder.ToString());
                    return openFolderDialog.SelectedFolder;
                }
            }
            return null;
        }

        /// <summary>
        /// Lets the user pick one or more layout files. Returns null for missing arguments, for no
        /// data server or on cancel. An accepted dialog may still yield an empty list when no
        /// selection resolves.
        /// </summary>
        public static List<PlayItem> SelectNewLayout(Presentation.Playlists.Playlist parentPlaylist, LocalBackboneServer localServer, AddInBase moduleRef)
        {
            if (parentPlaylist == null || localServer == null || localServer.DataServers.Count == 0)
            {
                return null;
            }
            // The connection is not kept; selections are resolved through the dialog's own
            // SelectedBackboneConnection.
            localServer.Connect(localServer.DataServers[0]);
            List<PlayItem> playItems = new List<PlayItem>();
            FileOpenSaveDialog fileOpenSaveDialog = new FileOpenSaveDialog("LayoutPath", Properties.Resources.AddMoxieLayout, Daltemex.Playlists.Builder.Properties.Resources.Add, false, true, localServer, FileOpenSaveDialog.FileViews.DetailsView);
            fileOpenSaveDialog.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Layout);
            fileOpenSaveDialog.AddFileFilter(Properties.Resources.MoxieLayouts + "|*.Layout");
            fileOpenSaveDialog.AddFileFilter(Properties.Resources.AllFiles + " (*.*)|*.*");
            fileOpenSaveDialog.AllowMultiSelect = true;
            fileOpenSaveDialog.ModuleReference = moduleRef;
            bool? dialogResult = fileOpenSaveDialog.ShowDialog();
            // An item the user found inside the dialog counts as accepted even when ShowDialog did
            // not return true.
            if (fileOpenSaveDialog.UserFoundItem || (dialogResult.HasValue && dialogResult.Value && !string.IsNullOrEmpty(fileOpenSaveDialog.SelectedItemName)))
            {
                foreach (string selectedItem in fileOpenSaveDialog.SelectedItems)
                {
                    BackboneDataPointer backboneDataPointer = fileOpenSaveDialog.SelectedBackboneConnection.ResolvePointer(selectedItem);
                    if (backboneDataPointer != null)
                    {
                        // The name is the text after the last "|", so "Layouts|Lobby.Layout" gives
                        // "Lobby.Layout". A path without "|" keeps its whole text, because
                        // LastIndexOf returns -1 and the substring starts at 0.
                        PlayItem playItem = new PlayItem(parentPlaylist)
                        {
                            ItemType = PlaylistItemType.Layout,
                            DataServerItemPath = backboneDataPointer.ToString(),
                            Name = backboneDataPointer.ToString().Substring(backboneDataPointer.ToString().LastIndexOf("|") + 1)
                        };
                        // Each item's thumbnail is requested from the parent playlist before the
                        // item is returned.
                        parentPlaylist.GetThumbnail(playItem);
                        playItems.Add(playItem);
                    }
                }
                return playItems;
            }
            return null;
        }

        /// <summary>
        /// Never returns null. The list is empty when there is no data server, the dialog is
        /// cancelled, playlist is null or no selection resolves to a valid pointer.
        /// </summary>
        public static List<PlayItem> SelectNewPlayItem(Presentation.Playlists.Playlist playlist, LocalBackboneServer localServer, string OkString, bool multiSelect, string selectedItem, ResourceEnums.MediaType mediaType, AddInBase moduleRef)
        {
            List<PlayItem> playItems = new List<PlayItem>();
            if (localServer != null && localServer.DataServers.Count > 0)
            {
                BackboneConnection connection = localServer.Connect(localServer.DataServers[0]);
                // The media type chooses the dialog caption and, below, its filters: media plus
                // all files for Media, the PDF filter only for PDF, and no filters for any other
                // value.
                string addContent = mediaType == ResourceEnums.MediaType.Media ? Properties.Resources.AddContent : Properties.Resources.AddPdf;
                FileOpenSaveDialog fileOpenSaveDialog = new FileOpenSaveDialog("ImagePath", addContent, Daltemex.Playlists.Builder.Properties.Resources.Add, false, true, localServer, FileOpenSaveDialog.FileViews.DetailsView);
                fileOpenSaveDialog.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Folder);
                fileOpenSaveDialog.AllowMultiSelect = multiSelect;
                fileOpenSaveDialog.ModuleReference = moduleRef;
                // A preselected path is split at its last "|" into an initial folder and an item
                // name. A non-empty selectedItem must contain "|", because Substring(0, -1)
                // throws.
                if (!string.IsNullOrEmpty(selectedItem))
                {
                    fileOpenSaveDialog.InitialDirectory = selectedItem.Substring(0, selectedItem.LastIndexOf("|"));
                    fileOpenSaveDialog.InitialDirectorySelectedItemName = selectedItem.Substring(selectedItem.LastIndexOf("|") + 1);
                    // Preselecting an item always turns multi-select off in the dialog.
                    fileOpenSaveDialog.AllowMultiSelect = false;
                }
                if (mediaType == ResourceEnums.MediaType.Media)
                {
                    fileOpenSaveDialog.AddMediaFilters();
                    fileOpenSaveDialog.AddAllFilesFilter();
                }
                else if (mediaType == ResourceEnums.MediaType.PDF)
                {
                    fileOpenSaveDialog.AddpdfFilter();
                }
                bool? dialogResult = fileOpenSaveDialog.ShowDialog();
                if (fileOpenSaveDialog.UserFoundItem || (dialogResult.HasValue && dialogResult.Value && !string.IsNullOrEmpty(fileOpenSaveDialog.SelectedItemName)))
                {
                    // With a null playlist the dialog still runs, but nothing is added.
                    if (playlist != null)
                    {
                        // The multiSelect argument, not the dialog's setting, chooses between
                        // reading the single full name and reading the selected-items list.
                        if (!multiSelect)
                        {
                            PlayItem playItem = ProcessMediaItem(fileOpenSaveDialog.SelectedItemFullName, connection, playlist, mediaType);
                            if (playItem != null)
                            {
                                playItems.Add(playItem);
                            }
                        }
                        else
                        {
                            foreach (string itemPath in fileOpenSaveDialog.SelectedItems)
                            {
                                PlayItem playItem = ProcessMediaItem(itemPath, connection, playlist, mediaType);
                                if (playItem != null)
                                {
                                    playItems.Add(playItem);
                                }
                            }
                        }
                    }
                }
            }
            return playItems;
        }

        /// <summary>
        /// Returns the chosen item's full name, or returns selectedItem unchanged on cancel or when
        /// there is no data server.
        /// </summary>
        public static string SelectPlayItemSource(LocalBackboneServer localServer, string OkString, string selectedItem, bool isLayout, AddInBase moduleRef)
        {
            if (localServer != null && localServer.DataServers.Count > 0)
            {
                localServer.Connect(localServer.DataServers[0]);
                string pathKey = isLayout ? "Default Layout Path" : "Default Content Path";
                // Only seeds the remembered layout or content path. Its result is not passed to
                // the dialog, which starts from DefaultDirectory or the preselected item.
                SetupParam(localServer, pathKey, DataPathUtils.DefaultDataServerPath((isLayout ? DataPathUtils.DestinationType.Layout : DataPathUtils.DestinationType.Folder)));
                FileOpenSaveDialog fileOpenSaveDialog = new FileOpenSaveDialog("ImagePath",
                                                   isLayout ? Properties.Resources.AddLayout : Properties.Resources.AddContent,
                                                   Daltemex.Playlists.Builder.Properties.Resources.Add,
                                                   false, true, localServer, FileOpenSaveDialog.FileViews.DetailsView);
                fileOpenSaveDialog.DefaultDirectory = (isLayout ? DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Layout) : DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Folder));
                fileOpenSaveDialog.AllowMultiSelect = false;
                fileOpenSaveDialog.ModuleReference = moduleRef;
                if (!string.IsNullOrEmpty(selectedItem))
                {
                    fileOpenSaveDialog.InitialDirectory = selectedItem.Substring(0, selectedItem.LastIndexOf("|"));
                    fileOpenSaveDialog.InitialDirectorySelectedItemName = selectedItem.Substring(selectedItem.LastIndexOf("|") + 1);
                }
                if (isLayout)
                {
                    fileOpenSaveDialog.AddFileFilter(Properties.Resources.MoxieLayouts + "|*.Layout");
                }
                else
                {
                    fileOpenSaveDialog.AddMediaFilters();
                }
                fileOpenSaveDialog.AddAllFilesFilter();
                bool? dialogResult = fileOpenSaveDialog.ShowDialog();
                if (fileOpenSaveDialog.UserFoundItem || (dialogResult.HasValue && dialogResult.Value && !string.IsNullOrEmpty(fileOpenSaveDialog.SelectedItemName)))
                {
                    // Also returned when the user found an item in the dialog without confirming
                    // it.
                    return fileOpenSaveDialog.SelectedItemFullName;
                }
            }
            // Falling back to the caller's value lets callers assign the result without first
            // checking for cancel.
            return selectedItem;
        }

        /// <summary>
        /// Same flow as the isLayout overload, except that the filters and caption come from the
        /// play item: layout, PDF or other media. playItem must not be null.
        /// </summary>
        public static string SelectPlayItemSource(LocalBackboneServer localServer,
                                                  string selectedItem,
                                                  PlayItem playItem,
                                                  AddInBase moduleRef)
        {
            if (localServer != null && localServer.DataServers.Count > 0)
            {
                localServer.Connect(localServer.DataServers[0]);
                // Layout takes precedence over PDF; a non-layout PDF item gets the PDF caption and
                // filter but still starts from the content folder.
                var isLayout = (playItem.ItemType == PlaylistItemType.Layout);
                var isPdf = playItem.IsPDFFile();
                string recentFolderName = isLayout ? "Default Layout Path" : "Default Content Path";
                SetupParam(localServer, recentFolderName, DataPathUtils.DefaultDataServerPath((isLayout ? DataPathUtils.DestinationType.Layout : DataPathUtils.DestinationType.Folder)));
                var okString = Properties.Resources.AddContent;
                // AddContent remains the caption for items that are neither layouts nor PDFs.
                if (isLayout || isPdf)
                {
                    okString = isLayout ? Properties.Resources.AddLayout : Daltemex.Playlists.Builder.Properties.Resources.AddPdf;
                }

                var fileOpenSaveDialog = new FileOpenSaveDialog("ImagePath",
                                                                okString,
                                                                Daltemex.Playlists.Builder.Properties.Resources.Add,
                                                                false, true, localServer, FileOpenSaveDialog.FileViews.DetailsView);
                // Only layouts use the layout default directory; PDFs and media both use the
                // folder default.
                fileOpenSaveDialog.DefaultDirectory = (isLayout ? DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Layout) : DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Folder));
                fileOpenSaveDialog.AllowMultiSelect = false;
                fileOpenSaveDialog.ModuleReference = moduleRef;
                if (!string.IsNullOrEmpty(selectedItem))
                {
                    fileOpenSaveDialog.InitialDirectory = selectedItem.Substring(0, selectedItem.LastIndexOf("|"));
                    fileOpenSaveDialog.InitialDirectorySelectedItemName = selectedItem.Substring(selectedItem.LastIndexOf("|") + 1);
                }
                if (isLayout)
                {
                    fileOpenSaveDialog.AddFileFilter(Properties.Resources.MoxieLayouts + "|*.Layout");
                }
                else if (isPdf)
                {
                    fileOpenSaveDialog.AddpdfFilter();
                }
                else
                {
                    fileOpenSaveDialog.AddMediaFilters();
                }
                fileOpenSaveDialog.AddAllFilesFilter();
                bool? dialogResult = fileOpenSaveDialog.ShowDialog();
                if (fileOpenSaveDialog.UserFoundItem || (dialogResult.HasValue && dialogResult.Value && !string.IsNullOrEmpty(fileOpenSaveDialog.SelectedItemName)))
                {
                    return fileOpenSaveDialog.SelectedItemFullName;
                }
            }
            return selectedItem;
        }

        /// <summary>
        /// Returns the stored value for id when the Private store has it. Otherwise it adds a
        /// string item holding value and returns value. With a null server it just returns value
        /// and stores nothing.
        /// </summary>
        public static string SetupParam(LocalBackboneServer localServer, string id, string value)
        {
            if (localServer == null)
            {
                return value;
            }
            string paramValue = value;
            // Lookup by id only; a matching item of any data type is read through the string cast
            // below.
            BackboneDataItem backboneDataItem = localServer.Private.FindItem(id);
            if (backboneDataItem == null)
            {
                // Seeding here is what later lets UpdateBackboneValue persist a value under this
                // id.
                localServer.AddItem(localServer.Private, new BackboneDataItem(id, value, BackboneDataType.StringDataType));
            }
            else
            {
                // A stored value overrides the default passed in.
                paramValue = (string)backboneDataItem.Value;
            }
            return paramValue;
        }

        /// <summary>
        /// Overwrites the value only if id already exists; a missing id is silently ignored.
        /// localServer must not be null.
        /// </summary>
        public static void UpdateBackboneValue(LocalBackboneServer localServer, string id, string NewValue)
        {
            BackboneDataItem backboneDataItem = localServer.Private.FindItem(id);
            if (backboneDataItem != null)
            {
                backboneDataItem.Value = NewValue;
            }
        }

        /// <summary>
        /// Case-insensitive mapping from a field's type attribute to an expression type. typeStr
        /// must not be null.
        /// </summary>
        private static LogicMenuItem.ExpressionType GetExpressionType(string typeStr)
        {
            typeStr = typeStr.ToUpper();
            if (typeStr.Equals("TEXT"))
            {
                return LogicMenuItem.ExpressionType.String;
            }
            if (typeStr.Equals("DATE"))
            {
                return LogicMenuItem.ExpressionType.Date;
            }
            if (typeStr.Equals("TIME"))
            {
                return LogicMenuItem.ExpressionType.Time;
            }
            if (typeStr.Equals("TIMESPAN"))
            {
                return LogicMenuItem.ExpressionType.Timespan;
            }
            if (typeStr.Equals("INTEGER"))
            {
                return LogicMenuItem.ExpressionType.Integer;
            }
            if (typeStr.Equals("DECIMAL"))
            {
                return LogicMenuItem.ExpressionType.Decimal;
            }
            if (typeStr.Equals("DOUBLE"))
            {
                return LogicMenuItem.ExpressionType.Double;
            }
            if (typeStr.Equals("BOOLEAN"))
            {
                return LogicMenuItem.ExpressionType.Boolean;
            }
            if (typeStr.Equals("STRINGCHOICE"))
            {
                return LogicMenuItem.ExpressionType.StringChoice;
            }
            if (typeStr.Equals("SINGLECHOICE"))
            {
                return LogicMenuItem.ExpressionType.SingleStringChoice;
            }
            // "CHOICE" is an alias that maps to the same type as "STRINGCHOICE".
            if (typeStr.Equals("CHOICE"))
            {
                return LogicMenuItem.ExpressionType.StringChoice;
            }
            if (typeStr.Equals("NUMERICCHOICE"))
            {
                return LogicMenuItem.ExpressionType.NumericChoice;
            }
            // Any unrecognised type string maps to Default, which ReadXmlMenuItems accepts only
            // when validType is Default or DataServerValue.
            return LogicMenuItem.ExpressionType.Default;
        }

        /// <summary>
        /// Maps an expression type to a menu icon path. Numeric types, the choice types and any
        /// unlisted type get an empty string.
        /// </summary>
        private static string GetMenuImagePath(LogicMenuItem.ExpressionType exType)
        {
            switch (exType)
            {
                case LogicMenuItem.ExpressionType.String:
                    return "Common/Zones/TextZone_Small";
                case LogicMenuItem.ExpressionType.Date:
                    return "Common/ModuleImages/ScheduleBuilder_Small";
                case LogicMenuItem.ExpressionType.Time:
                case LogicMenuItem.ExpressionType.Timespan:
                    return "Common/Zones/ClockZone_Small";
                case LogicMenuItem.ExpressionType.Boolean:
                    return "Common/Tasks/Activate_Small";
                case LogicMenuItem.ExpressionType.Integer:
                    // Integer, decimal and double fields get no icon.
                    return string.Empty;
                case LogicMenuItem.ExpressionType.Decimal:
                    return string.Empty;
                case LogicMenuItem.ExpressionType.Double:
                    return string.Empty;
                case LogicMenuItem.ExpressionType.DataServerEditor:
                case LogicMenuItem.ExpressionType.DataServerValue:
                    return "Common/ModuleImages/DataManager_Small";
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the full text of the first manifest resource whose name contains filename,
        /// compared case-insensitively.
        /// </summary>
        private static string GetXMLResource(string filename)
        {
            string end;
            var xmlResources = new List<string>(Assembly.GetExecutingAssembly().GetManifestResourceNames());
            StreamReader streamReader = null;
            try
            {
                // The match is a substring test, so "fields.xml" also matches a resource named
                // "My.Resources.Fields.xml".
                streamReader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(xmlResources.Find((string target) => target.ToLower().Contains(filename.ToLower()))));
                end = streamReader.ReadToEnd();
            }
            finally
            {
                streamReader.Close();
            }
            return end;
        }

        /// <summary>
        /// Looks only at the direct entries, not inside nested playlists. Returns true if any
        /// nested playlist entry has a null or empty name.
        /// </summary>
        public static bool PlaylistContainsBlankPlaylistName(IList<PlayItem> playItems)
        {
            var result = false;
            foreach (PlayItem playItem in playItems)
            {
                if (playItem.IsPlaylist && string.IsNullOrEmpty(playItem.Name))
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a play item for one selected path. Returns null when the path does not resolve to
        /// a valid pointer; the item is not added to the playlist here.
        /// </summary>
        private static PlayItem ProcessMediaItem(string itemPath, BackboneConnection connection, Presentation.Playlists.Playlist playlist, ResourceEnums.MediaType mediaType)
        {
            BackboneDataPointer backboneDataPointer = connection.ResolvePointer(itemPath, false, false);
            if (backboneDataPointer != null && backboneDataPointer.IsValid)
            {
                PlayItem playItem = new PlayItem(playlist)
                {
                    DataServerItemPath = backboneDataPointer.FullPath
                };
                // The display name is the text after the last "|" of the full path.
                playItem.Name = playItem.DataServerItemPath.Substring(playItem.DataServerItemPath.LastIndexOf("|") + 1);
                BackboneDataItem backboneDataItem = connection[backboneDataPointer] as BackboneDataItem;
                // Media that can play to its end becomes a plain media item. Anything else becomes
                // a timed item with a specified duration.
                if (PlaylistCommon.CanPlayToEnd(connection, backboneDataItem))
                {
                    playItem.ItemType = PlaylistItemType.MediaItem;
                }
                else
                {
                    playItem.ItemType = PlaylistItemType.MediaItemTimed;
                    playItem.DurationType = PlaylistItemDurationType.Specified;
                }
                // Stores the enum name, so Media gives "Media" and PDF gives "PDF".
                playItem.Extension = mediaType.ToString();
                return playItem;
            }
            return null;
        }

        /// <summary>
        /// Adds each field element under a group to parentMenuItem, keeping the submenu sorted by
        /// header. Every child element must carry a type attribute, since its Value is read without
        /// a null check.
        /// </summary>
        private static void ReadXmlMenuItems(XElement element, LogicMenuItem parentMenuItem, string path, LogicMenuItem.ExpressionType validType)
        {
            foreach (XElement xElement in element.Elements())
            {
                string value = xElement.Attribute("type").Value;
                LogicMenuItem.ExpressionType expressionType = GetExpressionType(value);
                // Default and DataServerValue accept every field type. Any other validType keeps
                // only fields of exactly that type.
                switch (validType)
                {
                    case LogicMenuItem.ExpressionType.Default:
                    case LogicMenuItem.ExpressionType.DataServerValue:
                        break;
                    default:
                        if (validType != expressionType)
                        {
                            continue;
                        }
                        break;
                }
                XAttribute attribute = xElement.Attribute("name");
                // Fields without a name attribute are skipped after the type check.
                if (attribute == null)
                {
                    continue;
                }
                XAttribute formatAttribute = xElement.Attribute("format");
                string format = (formatAttribute != null) ? formatAttribute.Value : string.Empty;
                // The item is built with the header, a "path:name" expression path, a "path name"
                // assigned value, an icon chosen by type and an optional format, which is empty
                // when the format attribute is absent.
                var logicMenuItem = new LogicMenuItem(attribute.Value, string.Format("{0}:{1}", path, attribute.Value), "", string.Format("{0} {1}", path, attribute.Value), GetMenuImagePath(expressionType), expressionType, format);
                // Insertion sort: the loop runs one step past the last index so that the i ==
                // Count case appends the item when no existing header sorts after it.
                for (int i = 0; i <= parentMenuItem.Items.Count; i++)
                {
                    if (i == parentMenuItem.Items.Count)
                    {
                        parentMenuItem.Items.Add(logicMenuItem);
                        break;
                    }
                    // Uses culture-aware string comparison, and only a strictly smaller name
                    // inserts, so a duplicate name goes after the existing one. With "Artist" and
                    // "Title" present, "Genre" is inserted at index 1. Every existing child must
                    // be a LogicMenuItem.
                    if (attribute.Value.CompareTo((parentMenuItem.Items[i] as LogicMenuItem).Header.ToString()) < 0)
                    {
                        parentMenuItem.Items.Insert(i, logicMenuItem);
                        break;
                    }
                }
            }
        }
    }
}
