/*
 * Binds the designer's WPF routed commands and opens layouts, from a local file or from a backbone
 * server data item, as `Designer` instances. Each load parses XML into a `PresentationFile`,
 * caches and builds its content, and wraps it in a `Designer`. `NewDesignerCreated` then gives it
 * a context menu, records it in `_openDesigners` and activates it. Opening from the server can be
 * deferred: if the data item's value is not the latest, the code subscribes and waits for
 * `IsValueLatestChanged`, whose handler calls `OpenDesigner` again. `_layoutDesigner`,
 * `_localBackboneServer`, `_backboneConnection` and `_closeEmptyTab` are shared across these
 * paths.
 */
namespace Daltemex.Presentation.Design
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Common;
    using Controls;
    using Daltemex.Controls;
    using Daltemex.Controls.Dialogs;
    using Configuration;
    using Data;
    using Daltemex.Data;
    using Module;
    using Daltemex.Presentation.Controls.Dialogs;
    using Daltemex.Presentation.Controls;
    using System.Xml.Linq;
    using DevComponents.WpfDock;

    public partial class LayoutDesignerModule : AddInBase
    {
        #region Command routines ----------------------------------

        /// <summary>
        /// Bindings are added to the given element, so they only handle commands routed through
        /// that element or its descendants. There are two styles: direct handlers in this module,
        /// and `MapCommands` forwarders to `_layoutDesigner.Commands`. `_layoutDesigner` must
        /// therefore be set before this runs.
        /// </summary>
        private void InitializeCommands(UIElement element)
        {
            var bindings = element.CommandBindings;

            // File Menu Commands
            bindings.Add(new CommandBinding(ApplicationCommands.New, ExecuteNew, CanExecuteAlways));
            bindings.Add(new CommandBinding(ApplicationCommands.Open, ExecuteOpen, CanExecuteOpen));
            bindings.Add(new CommandBinding(ApplicationCommands.Save, ExecuteSave, CanExecuteSave));
            bindings.Add(new CommandBinding(ApplicationCommands.SaveAs, ExecuteSaveAs, CanExecuteSave));
            bindings.Add(new CommandBinding(ApplicationCommands.Close, ExecuteClose, CanCloseDesigner));
            bindings.Add(new CommandBinding(ApplicationCommands.Properties, ExecuteProperties, CurrentDesignerNotNull));

            // Zone Menu Commands
            bindings.Add(MapCommands(DesignCommands.ZoneProperties, _layoutDesigner.Commands.PropertiesCommand));
            
            // Edit Menu Commands
            bindings.Add(MapCommands(ApplicationCommands.Delete, _layoutDesigner.Commands.DeleteCommand));
            bindings.Add(MapCommands(ApplicationCommands.Cut, _layoutDesigner.Commands.CutCommand));
            bindings.Add(MapCommands(ApplicationCommands.Copy, _layoutDesigner.Commands.CopyCommand));
            bindings.Add(MapCommands(ApplicationCommands.Paste, _layoutDesigner.Commands.PasteCommand));
            bindings.Add(MapCommands(ApplicationCommands.SelectAll, _layoutDesigner.Commands.SelectAllCommand));
            bindings.Add(new CommandBinding(ApplicationCommands.Undo, ExecuteUndo, CanUndo));
            bindings.Add(new CommandBinding(ApplicationCommands.Redo, ExecuteRedo, CanRedo));

            // View Menu Commands
            bindings.Add(new CommandBinding(MediaCommands.Play, ExecutePreview, CurrentDesignerNotNull));
            bindings.Add(new CommandBinding(DesignCommands.ToggleGrid, ExecuteToggleGrid, CanExecuteGridLines));
            bindings.Add(new CommandBinding(DesignCommands.ToggleGridShowMinors, ExecuteToggleGridMinors, CanExecuteGridLines));
            bindings.Add(new CommandBinding(DesignCommands.ToggleSnapToGrid, ExecuteToggleSnapToGrid, CanExecuteGridLines));
            bindings.Add(new CommandBinding(DesignCommands.ToggleRuler, ExecuteToggleRuler, CanExecuteGridRulers));
            bindings.Add(new CommandBinding(DesignCommands.ToggleGuides, ExecuteToggleGuides, CanExecuteGridRulers));
            bindings.Add(new CommandBinding(DesignCommands.ToggleLockGuides, ExecuteToggleLockGuides, CanExecuteGridRulers));
            //Modify Menu Commands
            bindings.Add(MapCommands(DesignCommands.BringForward, _layoutDesigner.Commands.BringForwardCommand));
            bindings.Add(new CommandBinding(DesignCommands.BringToFront, ExecuteBringToFront, CanBringForward));
            bindings.Add(new CommandBinding(DesignCommands.SendToBack, ExecuteSendToBack, CanSendBackward));
            bindings.Add(MapCommands(DesignCommands.SendBackwards, _layoutDesigner.Commands.SendBackwardsCommand));

            // Tools Menu Commands
            bindings.Add(new CommandBinding(NavigationCommands.Zoom, ExecuteZoom, CanExecuteZoom));
            bindings.Add(new CommandBinding(NavigationCommands.BrowseHome, ExecuteZoomLayoutToFit, CurrentDesignerNotNull));
            // `InputGestures` belongs to the static `NavigationCommands.BrowseHome` command, not
            // to this element. The Ctrl gestures are process-wide, and each call to this method
            // adds them again.
            NavigationCommands.BrowseHome.InputGestures.Add(new KeyGesture(Key.Oem1, ModifierKeys.Control));
            NavigationCommands.BrowseHome.InputGestures.Add(new KeyGesture(Key.NumPad1, ModifierKeys.Control));
            NavigationCommands.BrowseHome.InputGestures.Add(new KeyGesture(Key.D1, ModifierKeys.Control));
            // `NavigationCommands.Refresh` is reused here to mean zoom to 100%, reached with
            // Ctrl+0 on the number row or the numeric keypad.
            bindings.Add(new CommandBinding(NavigationCommands.Refresh, ExecuteZoom100, CurrentDesignerNotNull));
            NavigationCommands.Refresh.InputGestures.Add(new KeyGesture(Key.NumPad0, ModifierKeys.Control));
            NavigationCommands.Refresh.InputGestures.Add(new KeyGesture(Key.D0, ModifierKeys.Control));

            bindings.Add(new CommandBinding(DesignCommands.ZoomFitPageHeight, ExecuteZoomFitPageHeight, CurrentDesignerNotNull));
            bindings.Add(new CommandBinding(DesignCommands.ZoomFitPageWidth, ExecuteZoomFitPageWidth, CurrentDesignerNotNull));

            // This binding has no `Executed` handler. It only supplies the enabled state of the
            // parent Grouping item, while `GroupZones` and `UngroupZones` do the actual work.
            bindings.Add(new CommandBinding(DesignCommands.Grouping, null, CanGroupOrUngroup)); // Override behavior for Grouping menu item itself
            bindings.Add(MapCommands(DesignCommands.GroupZones, _layoutDesigner.Commands.GroupCommand));
            bindings.Add(MapCommands(DesignCommands.UngroupZones, _layoutDesigner.Commands.UngroupCommand));

            // As with Grouping, the parent Rotate command only reports whether rotation is
            // possible. The clockwise and counter-clockwise bindings below perform it.
            bindings.Add(new CommandBinding(DesignCommands.Rotate, null, CanExecuteRotateZones));
            bindings.Add(new CommandBinding(DesignCommands.RotateCW, ExecuteRotateCWZones, CanExecuteRotateZones));
            bindings.Add(new CommandBinding(DesignCommands.RotateCCW, ExecuteRotateCCWZones, CanExecuteRotateZones));

            // Layout Tab Commands
            bindings.Add(new CommandBinding(DesignCommands.AlignTop, ExecuteAlignTop, CanAlignTopSelectedZones));
            bindings.Add(new CommandBinding(DesignCommands.AlignVertCenter, ExecuteAlignMiddle, CanAlignTopSelectedZones));
            bindings.Add(new CommandBinding(DesignCommands.AlignBottom, ExecuteAlignBottom, CanAlignTopSelectedZones));
            bindings.Add(new CommandBinding(DesignCommands.AlignLeft, ExecuteAlignLeft, CanAlignLeftSelectedZones));
            bindings.Add(new CommandBinding(DesignCommands.AlignHorzCenter, ExecuteAlignCenter, CanAlignLeftSelectedZones));
            bindings.Add(new CommandBinding(DesignCommands.AlignRight, ExecuteAlignRight, CanAlignLeftSelectedZones));
            bindings.Add(new CommandBinding(DesignCommands.SizeToHeight, ExecuteSizeToHeight, CanExecuteSizeToHeight));
            bindings.Add(new CommandBinding(DesignCommands.SizeToWidth, ExecuteSizeToWidth, CanExecuteSizeToWidth));

            // 3D Navigation Commands
            bindings.Add(new CommandBinding(DesignCommands.GroupZones3D, ExecuteGroupZones3D, CanModifySelectedZone));
            bindings.Add(new CommandBinding(DesignCommands.UngroupZones3D, ExecuteUngroupZones3D, Is3DGroupSelected));

            bindings.Add(new CommandBinding(TableCommands.InsertAbove, ExecuteInsertRowAbove, CanModifyCellCount));
            bindings.Add(new CommandBinding(TableCommands.InsertBelow, ExecuteInsertRowBelow, CanModifyCellCount));
            bindings.Add(new CommandBinding(TableCommands.InsertLeft, ExecuteInsertColumnLeft, CanModifyCellCount));
            bindings.Add(new CommandBinding(TableCommands.InsertRight, ExecuteInsertColumnRight, CanModifyCellCount));
            bindings.Add(new CommandBinding(TableCommands.DistributeColumns, ExecuteDistributeColumns, CanDistributeRowsColumns));
            bindings.Add(new CommandBinding(TableCommands.DistributeRows, ExecuteDistributeRows, CanDistributeRowsColumns));
            bindings.Add(new CommandBinding(TableCommands.DeleteColumns, ExecuteDeleteColumns, CanModifyCellCount));
            bindings.Add(new CommandBinding(TableCommands.DeleteRows, ExecuteDeleteRows, CanModifyCellCount));

            // Action Commands
            bindings.Add(new CommandBinding(DesignCommands.AddAction, ExecuteAddAction, CanModifySelectedZones));
            bindings.Add(new CommandBinding(DesignCommands.EditAction, ExecuteEditAction, CanModifySelectedZones));
            bindings.Add(new CommandBinding(DesignCommands.ViewActions, ExecuteViewActions, CanModifySelectedZones));

            //Effect Commands
            bindings.Add(new CommandBinding(DesignCommands.AddEffect, ExecuteAddEffect, CanModifySelectedZones));
            bindings.Add(new CommandBinding(DesignCommands.EditEffect, ExecuteEditEffect, CanModifySelectedZones));
            bindings.Add(new CommandBinding(DesignCommands.ViewEffects, ExecuteViewEffects, CanModifyEffects));

            //Action/Effect Target Commands
            bindings.Add(new CommandBinding(DesignCommands.Rename, ExecuteRename, CanModifySelectedZone));

            //Data Converter Commands
            bindings.Add(new CommandBinding(DesignCommands.EditDataConverter, ExecuteEditDataConverter));
            bindings.Add(new CommandBinding(DesignCommands.NewDataConverter, ExecuteNewDataConverter));

            // Thumbnail Commands
            bindings.Add(new CommandBinding(DesignCommands.LayoutThumbnail, ExecuteLayoutThumbnail, CanExecuteThumbnail));
            bindings.Add(new CommandBinding(DesignCommands.ZoneThumbnail, ExecuteZoneThumbnail, CanExecuteZoneThumbnail));

            bindings.Add(new CommandBinding(DesignCommands.Streaming, ExecuteStreaming, CanExecuteStreaming));

        }

        #endregion Command routines ----------------------------------

        /// <summary>
        /// The server is created and its `Initialized` handler attached only on the first call, so
        /// repeated calls never double-subscribe. The settings object is rebuilt and reloaded from
        /// that server on every call.
        /// </summary>
        private void InitializeLocalBackbone()
        {
            if (_localBackboneServer == null)
            {
                _localBackboneServer = new LocalBackboneServer();
                _localBackboneServer.Initialized += LocalServer_Initialized;
            }

            _settings = new LayoutDesignerSettings(_localBackboneServer);
            _settings.Load();

        }

        #region Can Execute Routines ---------------------------------------------

        /// <summary>
        /// The result is true only when the selection is non-empty and every selected zone is a
        /// `SceneZone`. An empty selection leaves the initial false. For the selection [SceneZone,
        /// other zone], the first pass sets true, the second sets false and breaks, so the result
        /// is false.
        /// </summary>
        private void Is3DGroupSelected(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            foreach (var zone in _layoutDesigner.SelectedZones)
            {
                var sz = zone as Zones.SceneZone;
                e.CanExecute = (sz != null);
                if (!e.CanExecute)
                    break;
            }
        }
        
        /// <summary>
        /// A tab matches when either its `Description` or its `Header` equals the given name. On a
        /// match, the tab is also selected as a side effect, so a true result brings the existing
        /// layout to the front.
        /// </summary>
        private bool IsDesignAlreadyOpen(string fileName)
        {
            foreach (DockWindow dw in _moxieTabControl.Items)
            {
                if ((dw.Description.Equals(fileName)) || (dw.Header.Equals(fileName)))
                {
                    dw.IsSelected = true;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Only a value whose string form is exactly "1" enables streaming. A missing item, a null
        /// value, or text such as "true" or "01" all give false.
        /// </summary>
        private bool IsStreamingEnabled()
        {
            return _streamingEnabledDataItem != null &&
                   _streamingEnabledDataItem.Value != null && 
                   _streamingEnabledDataItem.Value.ToString() == "1";
        }        

        private void IsTableZoneEditing(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _layoutDesigner.IsTableEditing;
        }

        /// <summary>
        /// The result is true only for exactly one selected zone. Zero zones or a multi-zone
        /// selection disables the command.
        /// </summary>
        private void IsZoneSelected(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _layoutDesigner.SelectedZones.Count == 1;
        }

        #endregion Can Execute Routines ------------------------------------------
                                

        #region File operations ----------------------------------

        /// <summary>
        /// The display name is the file name without its extension. For example, "Lobby.layout"
        /// shows as "Lobby". The designer is always linked to the file.
        /// </summary>
        private Designer LoadDesignerFromFile(string filename)
        {
            return LoadDesignerFromFile(filename, Path.GetFileNameWithoutExtension(filename), true);
        }

        /// <summary>
        /// `XElement.Load` and `PresentationFile.Load` errors, such as a missing file or malformed
        /// XML, are not caught here and propagate to the caller. When `linkDesignerToFile` is
        /// false, neither the presentation's `Location` nor the designer's `FileName` is set to the
        /// path.
        /// </summary>
        private Designer LoadDesignerFromFile(string filename, string displayName, bool linkDesignerToFile)
        {
            PresentationFile loadedFile = null;

            var xdoc = XElement.Load(filename);
            loadedFile = PresentationFile.Load(xdoc, GetServices(false), true);


            // Relink file to designer if requested
            if (linkDesignerToFile)
            {
                loadedFile.Location = filename; ;
            }

            // Caching and building happen before the `Designer` is constructed, matching the
            // server path, so the designer starts from built content.
            loadedFile.CacheContent();
            loadedFile.Build();
            var designer = new Designer(loadedFile, _layoutDesigner, _layoutDesigner);
            // `NewDesignerCreated` activates the designer before `DisplayName` and `FileName` are
            // assigned below.
            NewDesignerCreated(designer);
            designer.DisplayName = displayName;
            if (linkDesignerToFile)
                designer.FileName = filename;

            return designer;
        }

        /// <summary>
        /// The server path sets both `Location` and `FileName` to the pointer's full path, and
        /// `DisplayName` to the pointer's name. Keeping `DataItem` on the designer ties it to its
        /// server source. Parse errors propagate, and `OpenDesigner(BackboneDataItem)` catches the
        /// load and XML exceptions.
        /// </summary>
        private Designer LoadDesignerFromServer(BackboneDataItem dataItem, string xmlContent)
        {
            PresentationFile presentation = PresentationFile.Load(xmlContent, GetServices(false),true);
            presentation.Location = dataItem.Pointer.FullPath;
            presentation.CacheContent();
            presentation.Build();  // Build before new Designer is created so that the resources are local
            Designer designer = new Designer(presentation, _layoutDesigner, _layoutDesigner);
            NewDesignerCreated(designer);
            designer.DataItem = dataItem;
            designer.DisplayName = dataItem.Pointer.Name;
            designer.FileName = dataItem.Pointer.FullPath;

            return designer;
        }

        #endregion File operations -------------------------------

        /// <summary>
        /// Only the first listed data server is used. If the list is empty, or the identifier is
        /// empty, no connection is made. An already-initialized connection proceeds at once;
        /// otherwise the code waits for the connection's `Initialized` event.
        /// </summary>
        private void LocalServer_Initialized(object sender, EventArgs e)
        {
            // we currently only allow one connection at any given time.
            BackboneServerIdentifier identifier = _localBackboneServer.DataServers.FirstOrDefault();
            if ((identifier != null) && (!identifier.IsEmpty))
            {
                _backboneConnection = _localBackboneServer.Connect(identifier);
                if (_backboneConnection.IsInitialized)
                {
                    BackboneConnectionEstablishedAsync();
                }
                else
                {
                    _backboneConnection.Initialized += _BackboneConnection_Initialized;
                }
            }
        }

        /// <summary>
        /// The current designer is deactivated only if one exists. `_initialized` is set to true
        /// either way.
        /// </summary>
        private void LostFocus(object sender, ModuleEventArgs e)
        {
            if (_currentDesigner != null)
            {
                DeactivateDesigner(_currentDesigner);
            }

            _initialized = true;
        }

        /// <summary>
        /// Utility function to copy a custom CommandBinding to its corresponding routed Command
        /// </summary>
        /// <param name="routedCommand">Command bound to by UI component</param>
        /// <param name="actualCommand">Custom Command that actually DOES the work</param>
        /// <returns>New, convenient CommandBinding to add to the Bindings for the object</returns>
        private static CommandBinding MapCommands(RoutedCommand routedCommand, ICommand actualCommand)
        {
            // Both lambdas capture `actualCommand` and pass the routed parameter through
            // unchanged. The routed command's enabled state and its action therefore always follow
            // the designer's own command.
            return new CommandBinding(routedCommand,
                (o, ea) =>
                {
                    // Execute the Actual Command
                 actualCommand.Execute(ea.Parameter);
                },
                (o, ea) =>
                {
                    //Check CanExecute
                    ea.CanExecute = actualCommand.CanExecute(ea.Parameter);
                });
        }

        /// <summary>
        /// The context menu is built from the shared `_layoutDesigner.Commands`, so every
        /// designer's surface menu drives the same command set. The designer is added to
        /// `_openDesigners` before `ActivateDesigner` runs.
        /// </summary>
        private void NewDesignerCreated(Designer designer)
        {
            designer.DesignSurface.ContextMenu = ZoneContextMenu.GetContextMenu(_layoutDesigner.Commands);
            _openDesigners.Add(designer); // Add to the list and activate it.
            ActivateDesigner(designer);
        }

        /// <summary>
        /// The progress object is renamed to the localized uploading text and then shown in the
        /// status bar's progress area, which is made visible.
        /// </summary>
        private void NewPublishStatus(Designer designer, PublishProgress progress)
        {
            progress.Name = Daltemex.Presentation.Design.Properties.Resources.Uploading;
            StatusBarContent.Progress.Progress = progress;
            StatusBarContent.Progress.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The handler detaches itself first. `OpenDesigner` may subscribe this same handler again
        /// if the value is still not the latest, and later changes must not reopen the layout. The
        /// file subscription is dropped only after the open attempt.
        /// </summary>
        private void openDataItem_IsValueLatestChanged(object sender, EventArgs e)
        {
            var dataItem = sender as BackboneDataItem;
            if (dataItem != null)
            {
                dataItem.IsValueLatestChanged -= openDataItem_IsValueLatestChanged;
                OpenDesigner(dataItem);
                dataItem.UnsubscribeToFile();
            }
        }

        /// <summary>
        /// The layout is opened if the user found an item in the dialog or the dialog returned
        /// true. A null or false result with no found item is treated as a cancel.
        /// </summary>
        private void OpenDesigner()
        {
            var dialog = new FileOpenSaveDialog("LayoutPath", Daltemex.Presentation.Design.Properties.Resources.LoadLayout, Localized.GetCommonString(Localized.MoxieCommon.Cancel), true, true, _localBackboneServer, FileOpenSaveDialog.FileViews.Previews);
            dialog.ModuleReference = RunningModuleReference;

            dialog.DefaultDirectory = (DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Layouts));
            dialog.DefaultExtension = LayoutExtension;

            // Add filters...

            dialog.AddFileFilter(Daltemex.Presentation.Design.Properties.Resources.MoxieLayouts + " |*.layout");
            dialog.AddFileFilter(Localized.GetCommonString(Localized.MoxieCommon.AllFiles) + "  (*.*)|*.*");

            bool? result = dialog.ShowDialog();
            if (dialog.UserFoundItem || (result.HasValue && result.Value))
            {
                  OpenDesigner(dialog.SelectedItemFullName);
            }
        }

        /// <summary>
        /// The method returns true only when a new designer is created and added. It returns false
        /// in three cases: the layout is already open (its tab is selected instead), the open is
        /// deferred until the server value is the latest, or loading fails.
        /// </summary>
        private bool OpenDesigner(BackboneDataItem dataItem)
        {
            Designer newDesigner = null;
            var fullPathToDataItem = dataItem.Pointer.FullPath;
            if (IsDesignAlreadyOpen(fullPathToDataItem))
            {
                return false;
            }

            if (!dataItem.IsValueLatest)
            {
                // Deferral only happens when the data server is connected or the
                // `IgnoreServerConnectionStatus` setting is true. Otherwise the code falls through
                // and loads whatever value the item currently holds.
                if ((_localBackboneServer.IsDataServerConnected) || ConfigurationManager.ApplicationConfig.GetValue("IgnoreServerConnectionStatus", false))
                {
                    dataItem.IsValueLatestChanged += openDataItem_IsValueLatestChanged;
                    dataItem.SubscribeToFile();
                    return false;
                }
            }

            string xmlContent = dataItem.Value as string;
            // A null, empty or non-string value counts as a failed open and is reported with the
            // failure dialog.
            if (string.IsNullOrEmpty(xmlContent))
            {
                ShowOpenFailureDialog(fullPathToDataItem);
            }
            else
            {
                try
                {
                    newDesigner = LoadDesignerFromServer(dataItem, xmlContent);
                    // Folder paths are ensured only after a successful load. Because this call is
                    // inside the try block, the same two exception types from it also lead to the
                    // failure dialog. Any other exception propagates.
                    _folderTracker.EnsureLayoutsAndFilesFolderPaths(dataItem.Pointer.Path, _backboneConnection);
                }
                catch (PresentationLoadException)
                {
                    ShowOpenFailureDialog(fullPathToDataItem);
                }
                catch (System.Xml.XmlException)
                {
                    ShowOpenFailureDialog(fullPathToDataItem);
                }
            }

            if (newDesigner != null)
            {
                AddDesigner(newDesigner);
                // The recent-items entry pairs the display name with the item's full server path,
                // so it can be reopened by path.
                RecentItems.Add(newDesigner.DisplayName, fullPathToDataItem);

                // `_closeEmptyTab` is a one-shot flag. It is cleared before the first tab is
                // closed, so only the first successful open closes that tab.
                if (_closeEmptyTab)
                {
                    _closeEmptyTab = false;
                    CloseFirstTabWindow();
                }

                return true;
            }

            return false;
        }

    }
}
