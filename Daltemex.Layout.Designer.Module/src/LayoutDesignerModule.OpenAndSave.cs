/*
 * Opens, saves and shuts down layout designers, moving each layout between designer tabs, local
 * .layout files and data-server items addressed by locator strings. Opening sends a path either
 * through the data connection or through the file system. When the connection's pointer is not yet
 * valid, it waits on PointerResolved, and requests made before any connection exists are queued in
 * _openFileRequests. Saving starts in SaveDesigner, which falls back to the SaveDesignerAs dialog,
 * and both end in SaveLayoutToDataServer or SaveLayoutToLocalFileSystem; a successful save
 * repoints the designer through UpdateDesignerVars and drops its auto-save copy. Data-server saves
 * can start folder publishes tracked in _currentLayoutUploads, which Unloading waits on behind a
 * shutdown dialog that publishProgress_Complete closes when the list empties. Auto-save setup and
 * recovery, preview markers for a paused layout, zoom fitting and option display share the same
 * fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using DevComponents.WpfDock;
using Daltemex.AutoSave;
using Daltemex.BackboneShared;
using Daltemex.Common;
using Daltemex.Controls;
using Daltemex.Controls.Dialogs;
using Daltemex.Data;
using Daltemex.Module;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Design.AutoSave;
using Daltemex.Presentation.Design.Properties;
using Daltemex.Presentation.Zones;
using System.Windows.Forms;

namespace Daltemex.Presentation.Design
{
    public partial class LayoutDesignerModule : AddInBase
    {
        #region Methods

        /// <summary>
        /// Returns true when a local file was loaded and added, and for a resolved locator returns
        /// whatever the BackboneDataItem overload returns. An already open path, a queued request,
        /// a deferred pointer, a load failure and a missing file all return false.
        /// </summary>
        private bool OpenDesigner(string filename)
        {
            // A path that is already open is not loaded a second time, and no message is shown.
            if (IsDesignAlreadyOpen(filename))
            {
                return false;
            }

            // This is here so we know to look at this file when we connect to the data server.
            if (_backboneConnection == null)
            {
                // The queue is created lazily on the first request made without a connection;
                // there is no duplicate check, so the same path can be queued more than once.
                if (_openFileRequests == null)
                {
                    _openFileRequests = new List<string>();
                }

                _openFileRequests.Add(filename);

                return false;
            }

            var designer = default(Designer);

            // Locator strings name items on the data server; any other string is treated as a
            // local file path and checked with File.Exists.
            if (LocatorTokenizer.IsLocator(filename))
            {
                BackboneDataPointer pointer = _backboneConnection.ResolvePointer(filename);

                // Opening is deferred here: pointer_PointerResolved detaches itself and opens the
                // item once resolution finishes, so this call returns false even though the layout
                // may still open later.
                if (!pointer.IsValid)
                {
                    pointer.PointerResolved += pointer_PointerResolved;
                    return false;
                }

                // The 'as' cast yields null when the resolved entry is not a BackboneDataItem.
                var dataItem = _backboneConnection[pointer] as BackboneDataItem;
                return OpenDesigner(dataItem);
            }
            else if (File.Exists(filename))
            {
                try
                {
                    // Bad layout content surfaces as PresentationLoadException or XmlException.
                    // Both show the same dialog and leave designer null, so the method returns
                    // false; other exception types propagate to the caller.
                    designer = LoadDesignerFromFile(filename);
                }
                catch (PresentationLoadException)
                {
                    ShowOpenFailureDialog(filename);
                }
                catch (XmlException)
                {
                    ShowOpenFailureDialog(filename);
                }
            }
            else
            {
                ShowUnableToFindFile(filename);
            }

            if (designer != null)
            {
                AddDesigner(designer);
                // The recent list records the display name together with the path exactly as it
                // was requested.
                RecentItems.Add(designer.DisplayName, filename);

                // _closeEmptyTab is a one-shot flag. It is cleared before the first tab is closed,
                // so only the first successful open after it is set closes a tab.
                if (_closeEmptyTab)
                {
                    _closeEmptyTab = false;

                    CloseFirstTabWindow();
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Callback handed to DocumentRecoveryWindow. It loads the auto-save copy from disk,
        /// passing the recovered document's original name, and returns whether a designer was
        /// added. Unlike OpenDesigner, each failure returns false at once.
        /// </summary>
        private bool OpenRecoveredDocument(RecoveredDocument recoveredDocument)
        {
            string filename = recoveredDocument.AutoSaveFilePath;
            Designer designer = null;

            if (File.Exists(filename))
            {
                try
                {
                    designer = LoadDesignerFromFile(filename, recoveredDocument.OriginalName, false);
                }
                catch (PresentationLoadException)
                {
                    ShowOpenFailureDialog(filename);
                    return false;
                }
                catch (XmlException)
                {
                    ShowOpenFailureDialog(filename);
                    return false;
                }
            }
            else
            {
                ShowUnableToFindFile(filename);
                return false;
            }

            if (designer != null)
            {
                AddDesigner(designer);
                // Set after AddDesigner so the recovered content counts as unsaved. Unlike
                // OpenDesigner, the auto-save path is not added to recent items.
                designer.IsModified = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Asks the host to select path in the module mapped to the given source type. An empty
        /// path, or a type with no mapped module, does nothing.
        /// </summary>
        private void OpenSource(DataItemToModuleMap.OpenSourceFileTypes type, string path)
        {
            try
            {
                if (string.IsNullOrEmpty(path)) return;
                HostExtras hostextras = HostExtras;
                var module = DataItemToModuleMap.GetModule(type);
                if (!string.IsNullOrEmpty(module))
                {
                    hostextras.Select(module, path);
                }
            }
            catch (Exception ex)
            {
                // Out-of-memory is rethrown; every other failure is only traced, so it does not
                // reach the caller.
                if (ex is OutOfMemoryException) throw;
                System.Diagnostics.Trace.TraceError("Error on open source {0}", ex);
            }
        }

        /// <summary>
        /// Resets _pausedDesign first, so a call made while no design is current leaves nothing
        /// paused. Otherwise it remembers the current design and deactivates it.
        /// </summary>
        private void PauseRunningLayout()
        {
            _pausedDesign = null;

            if (_layoutDesigner.CurrentDesign != null)
            {
                _pausedDesign = _layoutDesigner.CurrentDesign;
                DeactivateDesigner(_layoutDesigner.CurrentDesign);
            }
        }

        private void RestartPausedLayout()
        {
            if (_pausedDesign != null)
            {
                // Copied to a local because RemovePreviewMarker sets _pausedDesign to null before
                // the activation check below.
                var pausedDesign = _pausedDesign;
                RemovePreviewMarker(pausedDesign);
                // Reactivates the design only if it is still the current designer. After a tab
                // switch, the paused design stays inactive but its marker is still removed.
                if (_currentDesigner != null && _currentDesigner == pausedDesign)
                {
                    ActivateDesigner(pausedDesign);
                }
            }

            // Focus returns to the main content whether or not anything was paused.
            MainContent.Focus();
        }

        /// <summary>
        /// Attached by OpenDesigner to pointers that were not yet valid. Detaching itself first
        /// makes each subscription fire once.
        /// </summary>
        private void pointer_PointerResolved(object sender, PointerResolvedEventArgs e)
        {
            var pointer = sender as BackboneDataPointer;
            pointer.PointerResolved -= pointer_PointerResolved;

            if (e.Successful)
            {
                var dataItem = _backboneConnection[pointer] as BackboneDataItem;
                if (dataItem != null)
                {
                    OpenDesigner(dataItem);
                }
            }
            else
            {
                // A failed resolution is reported using the pointer's full path, not the
                // originally requested string.
                ShowUnableToFindFile(pointer.FullPath);
            }
        }

        /// <summary>
        /// Removes a finished upload from _currentLayoutUploads. When the last one finishes while
        /// the shutdown dialog is open, closing the dialog lets Unloading move past its ShowDialog
        /// call.
        /// </summary>
        private void publishProgress_Complete(object sender, EventArgs e)
        {
            var publishProgress = sender as PublishProgress;
            publishProgress.Complete -= publishProgress_Complete;

            _currentLayoutUploads.Remove(publishProgress);
            if (_currentLayoutUploads.Count == 0 && _shutdownDialog != null)
            {
                _shutdownDialog.Close();
            }
        }

        /// <summary>
        /// Shows the recovery window at most once per module instance. The flag is set even when
        /// there was nothing to recover, so later calls skip the check entirely.
        /// </summary>
        private void RecoverAutoSavedDocuments()
        {
            if (_hasRecoverAutoSavedDocumentsRun == false && _autoSaveManager.RecoveredDocuments.Count > 0)
            {
                var window = new DocumentRecoveryWindow(_autoSaveManager, OpenRecoveredDocument);
                window.Owner = Host.ApplicationMainForm;
                window.Title = Daltemex.Presentation.Design.Properties.Resources.DocumentRecoveryWindowTitle;
                // Modal and owned by the host's main form; the window receives
                // OpenRecoveredDocument as its way to open a chosen document.
                window.ShowDialog();
            }
            _hasRecoverAutoSavedDocumentsRun = true;
        }

        /// <summary>
        /// Removes the shared _previewMarker from this designer's design layer and clears
        /// _pausedDesign. When the designer lacks a surface or design layer it returns early, and
        /// _pausedDesign is left as it was.
        /// </summary>
        private void RemovePreviewMarker(Designer designer)
        {
            if (designer == null || designer.DesignSurface == null || designer.DesignSurface.DesignLayer == null)
            {
                return;
            }

            Canvas designLayer = designer.DesignSurface.DesignLayer;
            if (_previewMarker != null)
            {
                designLayer.Children.Remove(_previewMarker);
            }

            _pausedDesign = null;
        }

        /// <summary>
        /// Refreshes the rulers of the current design only; without a designer or a current design
        /// it does nothing.
        /// </summary>
        private void RepaintOurRuler()
        {
            if (_layoutDesigner != null && _layoutDesigner.CurrentDesign != null)
            {
                _layoutDesigner.CurrentDesign.DesignSurface.RefreshRulers();
            }
        }

        /// <summary>
        /// Looks up the Streaming value under the system Global Defaults folder. A pointer that is
        /// already valid is handled at once by CurrentStreamingEnabledReady; otherwise
        /// CurrentStreamingEnabledPointerResolved runs when it resolves. Without a connection,
        /// nothing happens.
        /// </summary>
        private void ResolveAndInitializeStreamingEnabledMode()
        {
            if (_backboneConnection == null)
            {
                return;
            }

            BackboneDataPointer currentStreamingEnabledPointer = _backboneConnection.ResolvePointer(
                "||" + BackboneStrings.System + "|Global Defaults|" + "Streaming");

            if (currentStreamingEnabledPointer != null && currentStreamingEnabledPointer.IsValid)
            {
                CurrentStreamingEnabledReady(currentStreamingEnabledPointer);
            }
            else if (currentStreamingEnabledPointer != null)
            {
                currentStreamingEnabledPointer.PointerResolved += CurrentStreamingEnabledPointerResolved;
            }
        }

        /// <summary>
        /// Turns a stored data-source name back into an instance. The two well-known sources are
        /// matched by their ToString text, and any other string falls through to connecting to the
        /// local server's first data server. Returns null when there is no local server, no
        /// identifier, or only an empty one.
        /// </summary>
        private IDataSource ResolveDataSource(string source)
        {
            if (source == InternetDataSource.DataSource.ToString())
            {
                return InternetDataSource.DataSource;
            }
            if (source == FileSystemDataSource.Local.ToString())
            {
                return FileSystemDataSource.Local;
            }
            if (_localBackboneServer != null)
            {
                BackboneServerIdentifier sqlServerIdentifier = _localBackboneServer.DataServers.FirstOrDefault();
                if (sqlServerIdentifier != null && !sqlServerIdentifier.IsEmpty)
                {
                    return _localBackboneServer.Connect(sqlServerIdentifier);
                }
            }
            return null;
        }

        /// <summary>
        /// Takes a locator ending in a lookup token and returns a cell in the lookup column, on the
        /// row of the range's first cell. Example: tokens Root, Sheet1, "A2:C10", Lookup with inner
        /// token 1 "B". The sheet path is Root|Sheet1, the range runs from A2 to C10, and the
        /// result is the cell on A2's row in the column parsed from "B".
        /// </summary>
        private BackboneData ResolveDesignerLookupRange(LocatorTokenCollection tokens)
        {
            if (tokens == null) throw new ArgumentNullException(nameof(tokens));

            // get to the last sheet lookup column/hotspot tokens
            int sheetLookupTokenIndex = tokens.Count - 1;
            // Scans backwards for the last token whose name contains "Lookup", ignoring case; the
            // token just before it must hold the range text.
            while (tokens[sheetLookupTokenIndex].Name.IndexOf("Lookup", StringComparison.OrdinalIgnoreCase) < 0)
            {
                sheetLookupTokenIndex--;
            }

            LocatorToken lookupLocatorToken = tokens[sheetLookupTokenIndex];
            string rangeToLookup = tokens[sheetLookupTokenIndex - 1].Name;
            string lookupByColumnHeader = lookupLocatorToken.InnerTokens[1].Name;
            int columnToLookInto = CellLocation.GetColumnFromString(lookupByColumnHeader);
            LocatorToken lookupHotspotIDToken = lookupLocatorToken.InnerTokens[2];

            // The range token sits at sheetLookupTokenIndex - 1, and the subset taken from the
            // start forms the sheet's locator.
            LocatorTokenCollection rangeLocatorTokens = tokens.Subset(0, sheetLookupTokenIndex - 1);
            string lookupPathToSheetName = rangeLocatorTokens.ToString();
            BackboneDataPointer sheetPointer = this._backboneConnection.ResolvePointer(lookupPathToSheetName);
            if (sheetPointer.IsValid)
            {
                var sheetItem = this._backboneConnection[sheetPointer] as BackboneDataItem;
                if (sheetItem == null)
                {
                    return null;
                }
                var sheet = sheetItem.Value as BackboneDataSheet;

                CellLocation start = default(CellLocation);
                // The range text is split at its first colon into start and end cells; a side that
                // fails to parse keeps default(CellLocation).
                CellLocation.TryParse(rangeToLookup.Substring(0, rangeToLookup.IndexOf(":")), out start);
                CellLocation end = default(CellLocation);
                CellLocation.TryParse(rangeToLookup.Substring(rangeToLookup.IndexOf(":") + 1), out end);

                try
                {
                    BackboneDataSheetRange range = sheet.CreateRange(start, end);
                    // Only the row of the range's top-left cell is used, because the column comes
                    // from the lookup token. Any exception from creating the range or cell is
                    // swallowed, and the method returns null.
                    if (range.Rows > 0)
                    {
                        BackboneDataCell cell = range.GetCell(0, 0);
                        BackboneData sheetItemCell = sheet.CreateCell(new CellLocation(cell.Location.Row, columnToLookInto));
                        return sheetItemCell;
                    }
                }
                catch (Exception)
                {
                }
            }

            return null;
        }

        /// <summary>
        /// Saves to the designer's existing location when it can. Otherwise it falls back to
        /// SaveDesignerAs: when there is no data-server connection, when there is no file name, or
        /// when the direct save fails. The user then gets the dialog rather than a silent failure.
        /// </summary>
        private bool SaveDesigner(Designer designer)
        {
            if (designer == null)
            {
                throw new ArgumentNullException(nameof(designer));
            }

            designer.PrepareLayoutForSave();

            // Ends any in-progress zone edit when this designer is the one being shown.
            if (_layoutDesigner.CurrentDesign == designer && _layoutDesigner.IsEditing)
            {
                _layoutDesigner.EndEditingZone();
            }

            // The connection check comes before the locator test, so even a plain local file path
            // goes through the dialog when no data server is connected.
            if (!WeAreConnectedToDataServer() || string.IsNullOrEmpty(designer.FileName))
            {
                return SaveDesignerAs(designer);
            }

            bool success = false;

            if (LocatorTokenizer.IsLocator(designer.FileName))
            {
                // A locator with no connection leaves success false, which also leads to the
                // dialog.
                if (_backboneConnection != null)
                {
                    success = SaveLayoutToDataServer(designer, designer.FileName, _backboneConnection);
                }
            }
            else
            {
                success = SaveLayoutToLocalFileSystem(designer, designer.FileName);
            }

            if (!success)
            {
                success = SaveDesignerAs(designer);
            }

            return success;
        }

        private bool SaveDesignerAs(Designer designer)
        {
            // IsDataServerSqlConnected is a nullable bool. Comparing it with true already rules
            // out null and false, so .Value is read only when it is true.
            bool isConnectedToSqlServer = _localBackboneServer.IsDataServerSqlConnected == true &&
                                          _localBackboneServer.IsDataServerSqlConnected.Value;
            // When either connection is missing, a message explains it. The dialog still opens,
            // but it is given null instead of _localBackboneServer.
            bool success = WeAreConnectedToDataServer() && isConnectedToSqlServer;
            if (!success)
            {
                FileOpenSaveDialog.CanNotSaveToDataServer(isConnectedToSqlServer);
            }

            if (designer == null) throw new ArgumentNullException(nameof(designer));

            designer.PrepareLayoutForSave();
            if (designer.PresentationFile == null) throw new InvalidOperationException("Designer presentation file invalid.");

            if (_layoutDesigner.CurrentDesign == designer && _layoutDesigner.IsEditing)
            {
                _layoutDesigner.EndEditingZone();
            }

            var dialog = new FileOpenSaveDialog(
                "LayoutPath",
                Daltemex.Presentation.Design.Properties.Resources.SaveLayout,
                Localized.GetCommonString(Localized.MoxieCommon.Save),
                true,
                false,
                success ? _localBackboneServer : null,
                FileOpenSaveDialog.FileViews.Content)
            {
                DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Layout),
            };

            // An existing file name seeds the starting folder through GetDirectoryPathFromLocator,
            // and the display name, if any, pre-selects the item.
            if (!string.IsNullOrEmpty(designer.FileName))
            {
                dialog.InitialDirectory = DataPathUtils.GetDirectoryPathFromLocator(designer.FileName);
            }

            dialog.DefaultExtension = LayoutExtension;
            dialog.AddFileFilter(Daltemex.Presentation.Design.Properties.Resources.MoxieLayouts + "|*.layout");
            dialog.AddFileFilter(Localized.GetCommonString(Localized.MoxieCommon.AllFiles) + " (*.*)|*.*");
            dialog.InitialDirectorySelectedItemName = string.IsNullOrEmpty(designer.DisplayName) ? string.Empty : designer.DisplayName;

            var result = dialog.ShowDialog();
            // ShowDialog returns a nullable bool; only an explicit true goes on to save, so
            // cancelling or closing returns false.
            if (result.HasValue && result.Value)
            {
                // The user's choice decides the writer. A data-server selection uses the dialog's
                // own connection, which may not be _backboneConnection.
                if (dialog.SelectedIsFromBackbone)
                {
                    if (!SaveLayoutToDataServer(designer, dialog.SelectedItemFullName, dialog.SelectedBackboneConnection))
                    {
                        return false;
                    }
                }
                else if (!SaveLayoutToLocalFileSystem(designer, dialog.SelectedItemFullName))
                {
                    return false;
                }

                // After a successful save, the paths of all open layouts are passed to
                // _folderTracker along with the module's connection.
                string[] files = GetOpenLayoutsPaths();
                _folderTracker.Update(files, _backboneConnection);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes the layout as a data item at the locator fileName. It checks the target folder,
        /// copies local file references into a content folder, then creates or updates the item
        /// with its metadata and thumbnail. If anything new was added it publishes, and finally it
        /// repoints the designer and drops its auto-save copy.
        /// </summary>
        private bool SaveLayoutToDataServer(
            Designer designer, string fileName, BackboneConnection backboneConnection)
        {
            if (
                !LocatorTokenizer.IsLocator(fileName) ||
                designer == null ||
                backboneConnection == null)
            {
                return false;
            }

            // An unconnected local server refuses the save without any message.
            if (!_localBackboneServer.IsDataServerConnected) return false;

            // copy any referenced files into the layout folder, remapping the layout appropriately 
            LocatorTokenCollection tokens = LocatorTokenizer.Parse(fileName);
            BackboneDataPointer pointer = backboneConnection.ResolveTokens(tokens);

            // Resolving every token except the last gives the parent folder. The full pointer is
            // null when the item does not exist yet, and CheckFolderAccess is told this through
            // its last argument.
            BackboneDataPointer folderPointer = backboneConnection.ResolveTokens(tokens, tokens.Count - 1);
            if (folderPointer == null)
            {
                return false;
            }
            var targetsFolder = backboneConnection.GetFolder(folderPointer);
            // Saving directly into the connection's root folder is refused with the same
            // access-denied message as a failed access check.
            if (targetsFolder == backboneConnection.Root || !CheckFolderAccess(backboneConnection, targetsFolder, pointer == null))
            {
                ShowAccessDeniedMessage(Daltemex.Presentation.Controls.Properties.Resources.UnableToSaveFileToFolder);
                return false;
            }

            // This is slow and sometimes causes deadlocks, only do it if we have a local file reference to remap
            BackboneDataFolder contentFolder = null;
            bool publish = false;
            // The thumbnail is rendered from the content before any references are remapped.
            var thumbnail = designer.PresentationFile.Content.CreateThumbnail(BitmapSerializer.StandardSize);
            // Local references found in the content and local-source entries in the file's
            // reference list are merged with Union, so a reference present in both is processed
            // once under the reference type's equality.
            foreach (IDataReference localReference in
                GetLocalFileReferences(designer.PresentationFile.Content)
                .Union(designer.PresentationFile.References.Where(r => r.DataSource == FileSystemDataSource.Local)))
            {
                // contentFolder is passed by ref, so the folder is obtained on the first reference
                // and reused for the rest; publish is passed by ref to UpdateLayoutReference,
                // which can set it.
                if (!EnsureContentFolder(backboneConnection, targetsFolder, ref contentFolder))
                {
                    return false;
                }
                UpdateLayoutReference(backboneConnection, contentFolder, ref publish, localReference);
            }

            // save the updated layout
            BackboneDataItem dataItem = pointer != null ? backboneConnection[pointer] as BackboneDataItem : null;
            // No existing item. A new one is built from the last token's name and the freshly
            // saved file, tagged with the layout extension and a UTC creation time, and appended
            // to the target folder; a new item always triggers a publish.
            if (dataItem == null)
            {
                var name = tokens[tokens.Count - 1].Name;
                designer.DisplayName = name;
                designer.PresentationFile.ModifiedBy = _backboneConnection.LocalServer.UserName;
                dataItem = new BackboneDataItem(name, designer.PresentationFile.Save(), BackboneDataType.LayoutDataType);
                dataItem.SystemMetadata.Add("Extension", new MetaDataField("Extension", LayoutExtension));
                MetaDataField createdDate = null;
                // The creation field is added only if the new item does not already carry one.
                if (!dataItem.SystemMetadata.TryGetValue(LayoutCreatedMetadataName, out createdDate))
                {
                    createdDate = new MetaDataField(LayoutCreatedMetadataName, DateTime.UtcNow, BackboneDataType.DateTimeDataType);
                    dataItem.SystemMetadata.Add(LayoutCreatedMetadataName, createdDate);
                }
                if (!backboneConnection.TryAppendPublishItem(targetsFolder, dataItem))
                {
                    ShowAccessDeniedMessage(Daltemex.Presentation.Controls.Properties.Resources.UnableToSaveFileToFolder);
                    return false;
                }
                backboneConnection.UpdateThumbnail(dataItem, thumbnail);
                publish = true;
            }
            else
            {
                // Existing item. Its type is forced to the layout type, the Extension field is
                // overwritten or added, and its value is replaced with the newly saved content.
                designer.DisplayName = pointer.Name;
                if (dataItem.DataType != BackboneDataType.LayoutDataType)
                {
                    dataItem.DataType = BackboneDataType.LayoutDataType;
                }

                if (dataItem.SystemMetadata.ContainsKey("Extension"))
                {
                    dataItem.SystemMetadata["Extension"].Value = LayoutExtension;
                }
                else
                {
                    dataItem.SystemMetadata.Add("Extension", new MetaDataField("Extension", LayoutExtension));
                }

                backboneConnection.UpdateThumbnail(dataItem, thumbnail);

                designer.PresentationFile.ModifiedBy = backboneConnection.LocalServer.UserName;
                dataItem.Value = designer.PresentationFile.Save();
            }

            UpdateLayoutSystemMetadata(designer, dataItem);

            if (publish)
            {
                // Publish the folder we added content to, if we had any new content
                var folder = contentFolder != null ? contentFolder.Parent : targetsFolder;
                PublishProgress publishProgress = backboneConnection.PublishFolder(folder);
                // Only publishes that have child work are tracked and shown. Each tracked one is
                // removed again by publishProgress_Complete.
                if (publishProgress.Children.Count > 0)
                {

                    if (_currentLayoutUploads == null)
                    {
                        _currentLayoutUploads = new List<PublishProgress>();
                    }
                    _currentLayoutUploads.Add(publishProgress);
                    publishProgress.Complete += publishProgress_Complete;
                    NewPublishStatus(designer, publishProgress);
                }
            }

            UpdateDesignerVars(designer, dataItem);

            // all good, remove auto save
            _autoSaveManager.Documents.Remove(designer);
            _autoSaveManager.DocumentSavedExternally(designer);

            return true;
        }

        /// <summary>
        /// Writes indented XML to fileName, creating or truncating it with no sharing. Any
        /// exception while opening or writing shows one message and returns false, and the
        /// designer's name and location stay unchanged.
        /// </summary>
        private bool SaveLayoutToLocalFileSystem(Designer designer, string fileName)
        {
            if (designer == null)
            {
                return false;
            }

            FileStream file = null;
            try
            {
                try
                {
                    file = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None);

                    var settings = new XmlWriterSettings {Indent = true};

                    if (_backboneConnection != null)
                    {
                        // The modifier is stamped only when a connection exists to supply the user
                        // name; otherwise the previous value stays.
                        designer.PresentationFile.ModifiedBy = _backboneConnection.LocalServer.UserName;
                    }
                    designer.PresentationFile.Save(XmlWriter.Create(file, settings));

                    // all good, remove auto save
                    _autoSaveManager.Documents.Remove(designer);
                    _autoSaveManager.DocumentSavedExternally(designer);
                }
                finally
                {
                    // The stream is closed even when writing throws, before the outer catch shows
                    // the message.
                    if (file != null)
                        file.Close();
                }
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show(
                    Daltemex.Presentation.Design.Properties.Resources.UnableToSaveToFileSystem,
                    Daltemex.Presentation.Design.Properties.Resources.UnableToSave,
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
                return false;
            }

            // Only once the write has succeeded is the designer pointed at the new file.
            UpdateDesignerVars(designer, fileName);
            return true;
        }

        /// <summary>
        /// Stores the server identifier's text in the local settings item, or an empty string when
        /// no identifier is set. Nothing happens if the setting path does not resolve.
        /// </summary>
        private void SaveServerIdentifier()
        {
            BackboneDataPointer serverPointer = _localBackboneServer.ResolvePointer("||Settings|Backbone|Backbone Server");

            if (serverPointer != null)
            {
                if (_serverIdentifier != null)
                {
                    _localBackboneServer[serverPointer].Value = _serverIdentifier.ToString();
                }
                else
                {
                    _localBackboneServer[serverPointer].Value = String.Empty;
                }
            }
        }

        /// <summary>
        /// Applies whichever fit zoom is smaller so the whole page is visible. Example: if
        /// fit-to-height needs 0.5 and fit-to-width 0.8, height fitting wins. It is skipped until
        /// WPF layout has given the surface a positive ActualHeight.
        /// </summary>
        private void SetProperDesignerZoom()
        {
            if (_layoutDesigner != null && _layoutDesigner.CurrentDesign != null && _layoutDesigner.RootContainer != null
                && _layoutDesigner.CurrentDesign.DesignSurface.ActualHeight > 0)
            {
                _layoutDesigner.CurrentDesign.DesignSurface.Focus();
                if (this.GetZoomForFitToHeight() < this.GetZoomFitToWidth())
                {
                    this.ZoomLayoutToFitToHeightPage();
                }
                else
                {
                    this.ZoomLayoutToFitToWidthPage();
                }
            }
        }

        /// <summary>
        /// Resets zoom to 100% by executing the WPF Zoom navigation command with parameter 1.0 and
        /// a null target, once the surface has been laid out.
        /// </summary>
        private void SetProperDesignerZoom100()
        {
            if (_layoutDesigner != null && _layoutDesigner.RootContainer != null
                && _layoutDesigner.CurrentDesign.DesignSurface.ActualHeight > 0)
            {
                NavigationCommands.Zoom.Execute(1.0, null);
            }
        }

        /// <summary>
        /// Creates the auto-save manager on the calling thread's dispatcher, storing files in a
        /// fixed folder under the user's roaming application data. It attaches the saving handlers
        /// and then applies the enable state and interval from settings. Saving, recovery and
        /// Unloading all use _autoSaveManager afterwards.
        /// </summary>
        private void SetupAutoSave()
        {
            string autoSaveDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Daltemex", "Moxie",
                                                    "Layout Designer", "AutoSave");

            _autoSaveManager = new DesignerAutoSaveManager(autoSaveDirectory, "LayoutAutoSave", Dispatcher.CurrentDispatcher);
            _autoSaveManager.AutoSaving += _AutoSaveManager_AutoSaving;
            _autoSaveManager.AutoSaved += _AutoSaveManager_AutoSaved;
            _autoSaveManager.IsEnabled = _settings.IsAutoSaveEnabled;
            _autoSaveManager.AutoSaveInterval = _settings.AutoSaveInterval;
        }

        /// <summary>
        /// Adds a marker sized to the root container's width and height to the design layer.
        /// Missing surface, layer or root container, or a null marker, adds nothing.
        /// </summary>
        private void SetupPreviewMarker(Designer designer)
        {
            if (designer == null || designer.DesignSurface == null || designer.DesignSurface.DesignLayer == null)
            {
                return;
            }

            ContainerZone root = designer.RootContainer;
            if (root == null)
            {
                return;
            }

            var screenSize = new Size(root.Width, root.Height);
            UIElement marker = GetPreviewMarker(screenSize);

            Canvas designLayer = designer.DesignSurface.DesignLayer;
            if (marker != null)
            {
                designLayer.Children.Add(marker);
            }
        }

        private void ShowAccessDeniedMessage(string text)
        {
            System.Windows.MessageBox.Show(
                text,
                Daltemex.Presentation.Controls.Properties.Resources.AccessDenied,
                MessageBoxButton.OK,
                MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// Shown when loading throws; the path is appended directly after the message text, with no
        /// separator added.
        /// </summary>
        private void ShowOpenFailureDialog(string filename)
        {
            System.Windows.Forms.MessageBox.Show(
                Daltemex.Presentation.Design.Properties.Resources.InvalidLayoutUnableToOpen + filename,
                Daltemex.Presentation.Design.Properties.Resources.InvalidFileFormat,
                MessageBoxButtons.OK,
                MessageBoxIcon.Exclamation);
        }

        private void ShowWebConversionFailureDialog(string filename)
        {
            System.Windows.Forms.MessageBox.Show(
                Daltemex.Presentation.Design.Properties.Resources.InvalidLayoutUnableToOpen + filename,
                Daltemex.Presentation.Design.Properties.Resources.InvalidFileFormat,
                MessageBoxButtons.OK,
                MessageBoxIcon.Exclamation);
        }

        /// <summary>
        /// Copies each current setting into the options view model so the options open with the
        /// saved values.
        /// </summary>
        private void ShowOptions(object sender, ModuleEventArgs e)
        {
            Options.ViewModel.Width = _settings.LayoutWidth;
            Options.ViewModel.Height = _settings.LayoutHeight;
            Options.ViewModel.EnableAutoSave = _settings.IsAutoSaveEnabled;
            Options.ViewModel.AutoSaveInterval = _settings.AutoSaveInterval;
            Options.ViewModel.SortOrder = _settings.DesignerSortOrder;
            Options.ViewModel.SortDirection = _settings.DesignerSortDirection;
            Options.ViewModel.MediaSetDuration = _settings.MediaSetDuration;
            Options.ViewModel.AutoRefreshTimelineList = _settings.AutoRefreshTimelineListSorting;
        }

        /// <summary>
        /// The missing path is shown in square brackets between the two localized message parts.
        /// </summary>
        private void ShowUnableToFindFile(string filename)
        {
            System.Windows.Forms.MessageBox.Show(
              Daltemex.Presentation.Design.Properties.Resources.TheSpecifedFile + " [" + filename + "] " + Daltemex.Presentation.Design.Properties.Resources.CouldNotBeFound,
              Daltemex.Presentation.Design.Properties.Resources.UnableToOpenFile,
              MessageBoxButtons.OK,
              MessageBoxIcon.Exclamation);
        }

        /// <summary>
        /// Starts the local server under this assembly and its version with the application id and
        /// name. Without a local server, nothing starts.
        /// </summary>
        private void StartBackbone()
        {
            if (_localBackboneServer != null)
            {
                Assembly assembly = Assembly.GetExecutingAssembly();

                _localBackboneServer.StartServer(_applicationId, assembly, "Layout Designer", assembly.GetName().Version);
            }
        }

        private void StreamingDataItem_ValueChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Shutdown handler. It saves settings and then closes designers from last to first, and
        /// the whole unload is cancelled as soon as one designer refuses. Designers closed before
        /// that point stay closed. It then waits modally for pending uploads and disposes the
        /// auto-save manager.
        /// </summary>
        private void Unloading(object sender, ModuleEventArgs e)
        {
            // Returns before any work, including saving settings, when the main content was never
            // created.
            if (_mainContent == null)
            {
                return;
            }

            // The flag stays true for the whole attempt and is reset in finally, including on
            // cancel or on an exception.
            _shutDownAttemptInProgress = true;

            try
            {
                _settings.Save();
                for (int i = _openDesigners.Count - 1; i >= 0; i--)
                {
                    Designer designer = _openDesigners[i];
                    if (!CanCloseDesigner(designer))
                    {
                        e.Cancel = true;
                        return;
                    }

                    // add a new layout designer if we're closing our last open designer
                    if (i == 0)
                    {
                        CreateNewDesigner();
                    }

                    // The dock window is read before CloseDesigner runs and closed afterwards.
                    DockWindow designerDockWindow = designer.DesignSurface.Parent as DockWindow;

                    CloseDesigner(designer);

                    if (designerDockWindow != null)
                    {
                        designerDockWindow.Close();
                    }
                }

                // The modal dialog blocks here until it closes; publishProgress_Complete closes it
                // when the last upload finishes.
                if (_currentLayoutUploads != null && _currentLayoutUploads.Count > 0)
                {
                    _shutdownDialog = new ShutdownDialog();
                    _shutdownDialog.Closing += _ShutdownDialog_Closing;
                    _shutdownDialog.Owner = Host.ApplicationMainForm;
                    _shutdownDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    _shutdownDialog.ShowDialog();
                }

                // Reached only when no designer cancelled the unload, since a cancel returns
                // earlier.
                _autoSaveManager.Dispose();
            }
            finally
            {
                _shutDownAttemptInProgress = false;
            }
        }

        /// <summary>
        /// Data-server variant. The designer takes the item's name, and the item's full pointer
        /// path becomes both its file name and its presentation location. It then clears the
        /// modified flag, retitles its tab and records it in recent items.
        /// </summary>
        private void UpdateDesignerVars(Designer designer, BackboneDataItem dataItem)
        {
            if (designer == null)
            {
                throw new ArgumentNullException(nameof(designer));
            }

            string fileName = dataItem.Pointer.FullPath;
            designer.DisplayName = dataItem.Name;
            designer.DataItem = dataItem;
            designer.FileName = fileName;
            designer.PresentationFile.Location = fileName;
            designer.IsModified = false;
            DockWindow dockWindow = designer.DockWindow;
            _moxieTabControl.SetMoxieTabName(dockWindow, designer.DisplayName, designer.FileName);
            RecentItems.Add(designer.DisplayName, fileName);
        }

        private void UpdateDesignerVars(Designer designer, string fileName)
        {
            if (designer == null)
            {
                throw new ArgumentNullException(nameof(designer));
            }

            // Local-file variant. The display name is the file name without extension, so
            // C:\Layouts\Lobby.layout gives Lobby, and DataItem is cleared so the designer no
            // longer refers to a server item.
            designer.DisplayName = Path.GetFileNameWithoutExtension(fileName);
            designer.DataItem = null;
            designer.FileName = fileName;
            designer.PresentationFile.Location = fileName;
            designer.IsModified = false;
            DockWindow dockWindow = designer.DockWindow;
            _moxieTabControl.SetMoxieTabName(dockWindow, designer.DisplayName, designer.FileName);
            RecentItems.Add(designer.DisplayName, fileName);
        }

        /// <summary>
        /// Copies the design surface's dimension string into the item's system metadata. A null
        /// entry is replaced, an existing field is updated, and a missing field is added. Null
        /// arguments return early; any other exception except out-of-memory is traced and ignored.
        /// </summary>
        private void UpdateLayoutDimensionsMetadata(Designer designer, BackboneDataItem presentationFileDataItem)
        {
            try
            {

                if (designer == null || presentationFileDataItem == null)
                    return;

                string layoutDimensions = designer.DesignSurface.DesignAreaDimensions;

                MetaDataField actualLayoutDimensions = null;
                if (presentationFileDataItem.SystemMetadata.TryGetValue(LayoutDimensionsMetadataFieldName, out actualLayoutDimensions))
                {
                    if (actualLayoutDimensions == null)
                    {
                        actualLayoutDimensions = new MetaDataField(LayoutDimensionsMetadataFieldName, layoutDimensions, BackboneDataType.StringDataType);
                        presentationFileDataItem.SystemMetadata[LayoutDimensionsMetadataFieldName] = actualLayoutDimensions;
                    }
                    else
                    {
                        actualLayoutDimensions.Value = layoutDimensions;
                    }
                }
                else
                {
                    actualLayoutDimensions = new MetaDataField(LayoutDimensionsMetadataFieldName, layoutDimensions, BackboneDataType.StringDataType);
                    presentationFileDataItem.SystemMetadata.Add(LayoutDimensionsMetadataFieldName, actualLayoutDimensions);
                }
            }
            catch (Exception dex)
            {
                if (dex is OutOfMemoryException) throw;
                System.Diagnostics.Trace.TraceError("Exception  {0}", dex);
            }
        }

        #endregion
    }
}
