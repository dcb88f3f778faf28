/*
 * Routed command handlers for the layout designer module, most of which forward straight to the
 * shared _layoutDesigner or toggle a flag on _currentDesigner. Handlers that change several
 * selected zones wrap their SetProperty or ReplaceAction calls between BeginUpdate and EndUpdate,
 * so the edits are grouped as one update. The preview handler saves the current design to XML,
 * reloads it with preview services from GetServices, pauses the running layout, shows a modal
 * preview dialog and then restores the paused design. Helpers near the end walk timeline adapter
 * trees and folder ancestors, find a designer by its dock window, build the preview marker and
 * compute fit-to-page zoom factors.
 */
namespace Daltemex.Presentation.Design
{
    using Daltemex.Controls.Dialogs;
    using Daltemex.Data;
    using Daltemex.Module;
    using Daltemex.Presentation.Controls;
    using Daltemex.Presentation.Data;
    using Daltemex.Presentation.Design.Controls;
    using Daltemex.Presentation.Design.Dialogs;
    using Daltemex.Presentation.Design.Properties;
    using Daltemex.Presentation.Design.Resources;
    using Daltemex.Presentation.Transitions;
    using Daltemex.Presentation.Wayfinding.Data;
    using Daltemex.Presentation.Zones;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Design;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Effects;

    /// <summary>
    /// This class implements the Layout Designer module. You can modify the behavior of the
    /// module through this class.
    /// </summary>
    public partial class LayoutDesignerModule : AddInBase
    {
        private void ExecuteCopyZone(object sender, ExecutedRoutedEventArgs e)
        {
            _layoutDesigner.CopyZone();
        }

        private void ExecuteCutZone(object sender, ExecutedRoutedEventArgs e)
        {
            _layoutDesigner.CutZone();
        }

        /// <summary>
        /// Intentionally does nothing when the command runs.
        /// </summary>
        private void ExecuteDataFormatCells(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Shrinks the font of every selected zone by a fixed step, clamped at a floor of 1.
        /// </summary>
        private void ExecuteDecFontSize(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (BaseZone zone in _currentDesigner.SelectedZones)
            {
                double fontSize = (double)zone.GetValue(TextElement.FontSizeProperty);
                // Subtracts 0.75 per invocation, so a 12 size becomes 11.25 and then 10.5 on the
                // next run.
                fontSize -= 0.75;

                // Any result at or below 1 is forced to exactly 1, so 1.5 becomes 1 rather than
                // 0.75.
                if (fontSize <= 1)
                    fontSize = 1;

                zone.SetValue(TextElement.FontSizeProperty, fontSize);
            }

            // The font is written with SetValue directly rather than SetProperty, so the design is
            // flagged as modified here by hand.
            _currentDesigner.IsModified = true;
        }

        private void ExecuteDeleteColumns(object sender, ExecutedRoutedEventArgs e)
        {
            _layoutDesigner.DeleteColumns();
        }

        private void ExecuteDeleteRows(object sender, ExecutedRoutedEventArgs e)
        {
            _layoutDesigner.DeleteRows();
        }

        private void ExecuteDeleteZone(object sender, ExecutedRoutedEventArgs e)
        {
            _layoutDesigner.RemoveSelectedZones();
        }

        private void ExecuteDistributeColumns(object sender, ExecutedRoutedEventArgs e)
        {
            _layoutDesigner.DistributeColumns();
        }

        private void ExecuteDistributeRows(object sender, ExecutedRoutedEventArgs e)
        {
            _layoutDesigner.DistributeRows();
        }

        /// <summary>
        /// The command parameter must be an ActionEventPair; the cast throws on any other type.
        /// </summary>
        private void ExecuteEditAction(object sender, ExecutedRoutedEventArgs e)
        {
            var pair = (ActionEventPair)e.Parameter;

            Presentation.Action newAction;
            // Only a confirmed dialog yields newAction; on cancel nothing is changed.
            if (_layoutDesigner.Dialogs.EditAction(pair.Event, pair.Action, out newAction))
            {
                _layoutDesigner.BeginUpdate();
                // The same old action on the same event is replaced on each selected zone, inside
                // one update batch.
                foreach (BaseZone zone in _layoutDesigner.SelectedZones)
                    _layoutDesigner.ReplaceAction(zone, pair.Event, pair.Action, newAction);

                _layoutDesigner.EndUpdate();
            }
        }

        private void ExecuteEditDataConverter(object sender, ExecutedRoutedEventArgs e)
        {
            _layoutDesigner.Dialogs.EditDataConverter(false);
        }

        /// <summary>
        /// Replaces one effect in the zone effect list of every selected zone that contains it.
        /// </summary>
        private void ExecuteEditEffect(object sender, ExecutedRoutedEventArgs e)
        {
            // A parameter that is not an Effect gives null here, and IndexOf then searches for
            // null.
            var oldEffect = e.Parameter as Effect;

            Effect newEffect;
            if (_layoutDesigner.Dialogs.EditEffect(oldEffect, out newEffect))
            {
                _layoutDesigner.BeginUpdate();

                foreach (BaseZone zone in _layoutDesigner.SelectedZones)
                {
                    // The edit is made on the result of Clone and then assigned through
                    // SetProperty, instead of changing the zone's list in place.
                    var newZoneEffect = zone.ZoneEffect.Clone();
                    int i = newZoneEffect.Effects.IndexOf(oldEffect);
                    // Zones whose effect list does not contain the old effect are skipped and left
                    // unchanged.
                    if (i != -1)
                    {
                        newZoneEffect.Effects[i] = newEffect;
                        _layoutDesigner.SetProperty(zone, BaseZone.ZoneEffectProperty, newZoneEffect);
                    }
                }

                _layoutDesigner.EndUpdate();
            }
        }

        private void ExecuteGroupZones3D(object sender, ExecutedRoutedEventArgs e)
        {
            // Requires at least one selected zone; First throws InvalidOperationException on an
            // empty selection.
            _layoutDesigner.Create3DZone(_layoutDesigner.SelectedZones.First());
        }

        private void ExecuteInsertColumnLeft(object sender, ExecutedRoutedEventArgs e)
        {
            _layoutDesigner.InsertColumnLeft();
        }

        private void ExecuteInsertColumnRight(object sender, ExecutedRoutedEventArgs e)
        {
            _layoutDesigner.InsertColumnRight();
        }

        private void ExecuteInsertRowAbove(object sender, ExecutedRoutedEventArgs e)
        {
            _layoutDesigner.InsertRowAbove();
        }

        private void ExecuteInsertRowBelow(object sender, ExecutedRoutedEventArgs e)
        {
            _layoutDesigner.InsertRowBelow();
        }

        private void ExecuteLayoutThumbnail(object sender, ExecutedRoutedEventArgs e)
        {
            _layoutDesigner.GenerateLayoutThumbnail();
        }

        private void ExecuteNew(object sender, ExecutedRoutedEventArgs e)
        {
            CreateNewDesigner();
        }

        private void ExecuteNewDataConverter(object sender, ExecutedRoutedEventArgs e)
        {
            _layoutDesigner.Dialogs.NewDataConverter();
        }

        private void ExecuteOpen(object sender, ExecutedRoutedEventArgs e)
        {
            var filename = e.Parameter as string;
            // An empty or missing parameter falls through to the parameterless OpenDesigner
            // overload.
            if (!String.IsNullOrEmpty(filename) && filename.StartsWith("*", StringComparison.OrdinalIgnoreCase))
            {
                
            }
            else if (!String.IsNullOrEmpty(filename))
            {
                // The empty first tab is marked for closing only if one or more designers are
                // open, the first is unmodified, the module has not finished initializing and the
                // main content is not loaded yet.
                _closeEmptyTab = _openDesigners.Count > 0 && !_openDesigners[0].IsModified && !_initialized && !_mainContent.IsLoaded;
                OpenDesigner(filename);
            }
            else
                OpenDesigner();
        }

        /// <summary>
        /// Shows a Yes/No exclamation box on the default desktop, with message and caption read
        /// from the web zone resources, and returns the button pressed.
        /// </summary>
        private MessageBoxResult ShowWarningDialog()
        {
            var result = System.Windows.MessageBox.Show(
                           WebZoneTypeSelectorRes.ResourceManager.GetString("WebDeprecated_WarningMessage"),
                           WebZoneTypeSelectorRes.ResourceManager.GetString("WebDeprecated_WarningCaption"), MessageBoxButton.YesNo,
                           MessageBoxImage.Exclamation, MessageBoxResult.None,
                           MessageBoxOptions.DefaultDesktopOnly);
            return result;
        }


        private void ExecutePasteZone(object sender, ExecutedRoutedEventArgs e)
        {
            _layoutDesigner.PasteZone();
        }

        /// <summary>
        /// Plays the current design in a modal preview dialog, using a copy reloaded from its saved
        /// XML.
        /// </summary>
        private void ExecutePreview(object sender, ExecutedRoutedEventArgs e)
        {
            PreviewDialogManager.InitializePreviewDialog(_backboneConnection,
                _backboneConnection.LocalServer,
                LayoutDesignerModule.RunningModuleReference);

            // An already open preview window is closed before the dialog is requested again.
            bool windowIsShowing = PreviewDialogManager.PreviewWidowIsShowing();
            if (windowIsShowing)
            {
                PreviewDialog window = PreviewDialogManager.GetPreviewDialog();
                window.Close();
            }

            var dialog = PreviewDialogManager.GetPreviewDialog();

            Designer design = _layoutDesigner.CurrentDesign;

            // The file name is preferred over the display name; title is not used later in this
            // method.
            var title = (design.FileName ?? design.DisplayName);

            string xml = _layoutDesigner.CurrentDesign.PresentationFile.Save();
            // Reloading the saved XML with preview services gives the preview its own
            // PresentationFile, separate from the one being edited.
            var file = PresentationFile.Load(xml, GetServices(true), true);
            if (_layoutDesigner.CurrentDesign.DataItem != null)
            {
                // Ties the preview copy to the stored item's location when the design came from a
                // data item.
                file.Location = _layoutDesigner.CurrentDesign.DataItem.Pointer.ToString();
            }

            // If pausing or adding the marker throws, the method returns before the dialog is
            // shown.
            try
            {
                PauseRunningLayout();
                SetupPreviewMarker(design);
            }
            catch (Exception)
            {
                // There was something preventing us from creating a preview, bail
                return;
            }

            dialog.PlaybackLayout(file, xml, design.FileName);
            // ShowDialog blocks until the preview closes; the steps after it restore the designer
            // state.
            dialog.ShowDialog();
            if (_pausedDesign != null)
            {
                ActivateDesigner(_pausedDesign);
            }
            RemovePreviewMarker(_pausedDesign);

            MainContent.Focus();
        }

        private void ExecuteProperties(object sender, ExecutedRoutedEventArgs e)
        {
            _layoutDesigner.Dialogs.ShowLayoutPropertiesDialog();
        }

        private void ExecuteRedo(object sender, ExecutedRoutedEventArgs e)
        {
            _layoutDesigner.Redo();
        }

        private void ExecuteRename(object sender, ExecutedRoutedEventArgs e)
        {
            _timeline.ViewModel.BeginEditName();
        }

        /// <summary>
        /// Rotates every selected panel zone that the designer allows to be modified by 90 degrees
        /// counterclockwise, in one update batch.
        /// </summary>
        private void ExecuteRotateCCWZones(object sender, ExecutedRoutedEventArgs e)
        {
            _layoutDesigner.BeginUpdate();
            foreach (BaseZone zone in _layoutDesigner.SelectedZones)
            {
                var panelZone = zone as PanelZone;
                if (panelZone != null && _layoutDesigner.CanModifyZone(panelZone))
                {
                    // Adds 90 and wraps with modulo, so 270 becomes 0.
                    _layoutDesigner.SetProperty(panelZone, PanelZone.RotationAngleProperty, (panelZone.RotationAngle + 90) % 360);
                }
            }

            _layoutDesigner.EndUpdate();
        }

        /// <summary>
        /// Rotates every selected panel zone that the designer allows to be modified by 90 degrees
        /// clockwise, in one update batch.
        /// </summary>
        private void ExecuteRotateCWZones(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            _layoutDesigner.BeginUpdate();
            foreach (BaseZone zone in _layoutDesigner.SelectedZones)
            {
                var panelZone = zone as PanelZone;
                if (panelZone != null && _layoutDesigner.CanModifyZone(panelZone))
                {
                    // C# remainder keeps the sign of the left operand, so 0 becomes -90 and -270
                    // becomes 0.
                    _layoutDesigner.SetProperty(panelZone, PanelZone.RotationAngleProperty, (panelZone.RotationAngle - 90) % 360);
                }
            }

            _layoutDesigner.EndUpdate();
        }

        private void ExecuteSave(object sender, ExecutedRoutedEventArgs e)
        {
            SaveDesigner(_layoutDesigner.CurrentDesign);
        }

        private void ExecuteSaveAs(object sender, ExecutedRoutedEventArgs e)
        {
            SaveDesignerAs(_layoutDesigner.CurrentDesign);
        }

        private void ExecuteSendBackwards(object sender, ExecutedRoutedEventArgs e)
        {
            _layoutDesigner.SendBackward(_layoutDesigner.SelectedZones);
        }

        private void ExecuteSendToBack(object sender, ExecutedRoutedEventArgs e)
        {
            _layoutDesigner.SendToBack(_layoutDesigner.SelectedZones);
        }

        /// <summary>
        /// Flips grid visibility without setting IsModified, unlike ExecuteToggleGrid.
        /// </summary>
        private void ExecuteShowGridLines(object sender, ExecutedRoutedEventArgs e)
        {
            if (_layoutDesigner.CurrentDesign != null)
                _layoutDesigner.CurrentDesign.GridVisible = !_layoutDesigner.CurrentDesign.GridVisible;
        }

        /// <summary>
        /// Sets every selected zone to one height: the canvas height when aligning to canvas,
        /// otherwise the tallest selected zone.
        /// </summary>
        private void ExecuteSizeToHeight(object sender, ExecutedRoutedEventArgs e)
        {
            bool aligningToCanvas = _layoutDesigner.AlignState == AlignState.AlignToCanvas;

            double maxHeight;
            if (aligningToCanvas)
                maxHeight = _layoutDesigner.RootContainer.Height;
            else
            {
                // Starts at negative infinity so the first zone's height always wins Math.Max;
                // zones of 40, 120 and 80 give 120.
                maxHeight = Double.NegativeInfinity;
                foreach (BaseZone zone in _layoutDesigner.SelectedZones)
                    maxHeight = Math.Max(zone.Height, maxHeight);
            }

            _layoutDesigner.BeginUpdate();

            foreach (BaseZone zone in _currentDesigner.SelectedZones)
            {
                // When aligning to canvas, zones also move to the top so the full canvas height
                // fits.
                if (aligningToCanvas)
                    _layoutDesigner.SetProperty(zone, BaseZone.TopProperty, 0.0);

                _layoutDesigner.SetProperty(zone, BaseZone.HeightProperty, maxHeight);
            }

            _layoutDesigner.EndUpdate();
        }

        /// <summary>
        /// Same as ExecuteSizeToHeight, applied to widths and the left edge.
        /// </summary>
        private void ExecuteSizeToWidth(object sender, ExecutedRoutedEventArgs e)
        {
            bool aligningToCanvas = _layoutDesigner.AlignState == AlignState.AlignToCanvas;

            double maxWidth;
            if (aligningToCanvas)
                maxWidth = _layoutDesigner.RootContainer.Width;
            else
            {
                // Starts at negative infinity so the first zone's width always wins Math.Max;
                // widths of 50 and 200 give 200.
                maxWidth = Double.NegativeInfinity;
                foreach (BaseZone zone in _layoutDesigner.SelectedZones)
                    maxWidth = Math.Max(zone.Width, maxWidth);
            }

            _layoutDesigner.BeginUpdate();

            foreach (BaseZone zone in _currentDesigner.SelectedZones)
            {
                if (aligningToCanvas)
                    _layoutDesigner.SetProperty(zone, BaseZone.LeftProperty, 0.0);

                _layoutDesigner.SetProperty(zone, BaseZone.WidthProperty, maxWidth);
            }

            _layoutDesigner.EndUpdate();
        }

        /// <summary>
        /// Intentionally does nothing when the command runs.
        /// </summary>
        private void ExecuteStreaming(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void ExecuteToggleGrid(object sender, ExecutedRoutedEventArgs e)
        {
            if (_currentDesigner != null)
            {
                _currentDesigner.GridVisible = !_currentDesigner.GridVisible;
                _currentDesigner.IsModified = true;
            }
        }

        private void ExecuteToggleGridMinors(object sender, ExecutedRoutedEventArgs e)
        {
            if (_currentDesigner != null)
            {
                _currentDesigner.GridShowMinors = !_currentDesigner.GridShowMinors;
                _currentDesigner.IsModified = true;
            }
        }

        private void ExecuteToggleGuides(object sender, ExecutedRoutedEventArgs e)
        {
            if (_currentDesigner != null)
                _currentDesigner.GuidesVisible = !_currentDesigner.GuidesVisible;
        }

        private void ExecuteToggleLockGuides(object sender, ExecutedRoutedEventArgs e)
        {
            if (_currentDesigner != null)
                _currentDesigner.GuidesLocked = !_currentDesigner.GuidesLocked;
        }

        /// <summary>
        /// Toggling rulers also nudges the zoom by 0.05, down when rulers appear and up when they
        /// hide, so 1.0 becomes 0.95 and then returns to 1.0.
        /// </summary>
        private void ExecuteToggleRuler(object sender, ExecutedRoutedEventArgs e)
        {
            if (_currentDesigner != null)
            {
                _currentDesigner.RulersVisible = !_currentDesigner.RulersVisible;
                if (_currentDesigner.RulersVisible)
                    NavigationCommands.Zoom.Execute(_currentDesigner.Zoom - 0.05, null);
                else
                    NavigationCommands.Zoom.Execute(_currentDesigner.Zoom + 0.05, null);
            }
        }

        private void ExecuteToggleSnapLines(object sender, ExecutedRoutedEventArgs e)
        {
            if (_currentDesigner != null)
                _currentDesigner.SnapManager.SnapToZone = !_currentDesigner.SnapManager.SnapToZone;
        }

        private void ExecuteToggleSnapToGrid(object sender, ExecutedRoutedEventArgs e)
        {
            if (_currentDesigner != null)
                _currentDesigner.SnapToGridEnabled = !_currentDesigner.SnapToGridEnabled;
        }

        private void ExecuteUndo(object sender, ExecutedRoutedEventArgs e)
        {
            if (_layoutDesigner != null)
                _layoutDesigner.Undo();
        }

        /// <summary>
        /// Ungroups each selected container zone.
        /// </summary>
        private void ExecuteUngroupZones(object sender, ExecutedRoutedEventArgs e)
        {
            // Count is re-read on every pass because ungrouping can change the selection while the
            // loop runs.
            for (int i = 0; i < _layoutDesigner.SelectedZones.Count; i++)
            {
                var container = _layoutDesigner.SelectedZones[i] as ContainerZone;
                if (container != null)
                {
                    _layoutDesigner.UngroupZones(container);
                    // The index steps back so the same position is examined again on the next
                    // pass.
                    i--;
                }
            }
        }

        /// <summary>
        /// Ungroups each selected scene zone, walking the selection the same way as
        /// ExecuteUngroupZones.
        /// </summary>
        private void ExecuteUngroupZones3D(object sender, ExecutedRoutedEventArgs e)
        {
            for (int i = 0; i < _layoutDesigner.SelectedZones.Count; i++)
            {
                var scene = _layoutDesigner.SelectedZones[i] as SceneZone;
                if (scene != null)
                {
                    _layoutDesigner.UngroupZones3D(scene);
                    i--;
                }
            }
        }

        private void ExecuteViewActions(object sender, ExecutedRoutedEventArgs e)
        {
            var initialEvent = e.Parameter as PresentationEvent;
            if (_layoutDesigner != null)
                _layoutDesigner.Dialogs.ShowActionsDialog(_layoutDesigner.SelectedZones, initialEvent);
        }

        private void ExecuteViewEffects(object sender, ExecutedRoutedEventArgs e)
        {
            if (_layoutDesigner != null)
                _layoutDesigner.Dialogs.ShowEffectsDialog(_layoutDesigner.SelectedZones, BaseZone.ZoneEffectProperty);
        }

        private void ExecuteZoneProperties(object sender, ExecutedRoutedEventArgs e)
        {
            if (_layoutDesigner != null)
            {
                // Ends any in-place zone edit before opening the property dialog on the General
                // group.
                _layoutDesigner.EndEditingZone();
                _layoutDesigner.Dialogs.ShowPropertyDialog(_layoutDesigner.SelectedZones, PropertyGroup.General);
            }
        }

        private void ExecuteZoneThumbnail(object sender, ExecutedRoutedEventArgs e)
        {
            if (_layoutDesigner != null)
            {
                _layoutDesigner.GenerateZoneThumbnails();
            }
        }

        private void ExecuteZoom(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter must be a boxed double; any other type makes the cast throw.
            double magnification = (double)e.Parameter;

            if (_layoutDesigner != null)
                _layoutDesigner.Zoom = magnification;

            // Keeps the Zoom control's value in step with the zoom set on the designer.
            if (Zoom != null)
                Zoom.Value = magnification;
        }

        private void ExecuteZoom100(object sender, ExecutedRoutedEventArgs e)
        {
            //Executing Zoom100 event from UI
            SetProperDesignerZoom100();
        }

        private void ExecuteZoomFitPageHeight(object sender, ExecutedRoutedEventArgs e)
        {
            ZoomLayoutToFitToHeightPage();
        }

        private void ExecuteZoomFitPageWidth(object sender, ExecutedRoutedEventArgs e)
        {
            ZoomLayoutToFitToWidthPage();
        }

        private void ExecuteZoomLayoutToFit(object sender, ExecutedRoutedEventArgs e)
        {
            SetProperDesignerZoom();
        }

        /// <summary>
        /// Yields the root and then all descendants depth-first, each parent before its children.
        /// </summary>
        private static IEnumerable<TimelineAdapter> GetAllAdapters(TimelineAdapter root)
        {
            yield return root;

            foreach (TimelineAdapter child in root.Children)
                foreach (TimelineAdapter descendant in GetAllAdapters(child))
                    yield return descendant;
        }

        /// <summary>
        /// Yields the parent folders from nearest to farthest; the folder itself is not included,
        /// and a root folder yields nothing.
        /// </summary>
        private IEnumerable<BackboneDataFolder> GetAncestors(BackboneDataFolder folder)
        {
            BackboneDataFolder parent = folder.GetParentFolder(_backboneConnection.Data);
            while (parent != null)
            {
                yield return parent;

                parent = parent.GetParentFolder(_backboneConnection.Data);
            }
        }

        /// <summary>
        /// Matches by reference on DockWindow and returns null if no open designer owns the window.
        /// </summary>
        private Designer GetDesignerFromWindow(DevComponents.WpfDock.DockWindow window)
        {
            foreach (Designer designer in _openDesigners)
            {
                if (designer.DockWindow == window)
                    return designer;
            }

            return null;
        }

        /// <summary>
        /// Returns an empty string unless the name starts with two pipe characters; otherwise it
        /// keeps the text before the last pipe.
        /// </summary>
        private string GetItemFolderName(string itemName)
        {
            int idx = 0;
            string separator = "";
            if (itemName.StartsWith("||", StringComparison.OrdinalIgnoreCase))
            {
                separator = "|";
            }
            else
            {
                return String.Empty;
            }

            idx = itemName.LastIndexOf(separator);
            // For "||a|b" the last pipe is at index 3, giving "||a"; for "||" alone it is at index
            // 1, giving "|".
            return itemName.Substring(0, idx);
        }

        /// <summary>
        /// Returns the data item paths of open designers that have a data item with a pointer,
        /// skipping the others.
        /// </summary>
        private string[] GetOpenLayoutsPaths()
        {
            try
            {
                string[] arr = _openDesigners
                    .Where(d => d != null && d.DataItem != null && d.DataItem.Pointer != null)
                    .Select(d => d.DataItem.Pointer.Path)
                    .ToArray();
                return arr;
            }
            catch (ArgumentNullException)
            {
                // ArgumentNullException .. ignore exception ..
                return null;
            }
        }

        /// <summary>
        /// Builds a large white-on-black text banner for the preview and keeps it in
        /// _previewMarker.
        /// </summary>
        private System.Windows.UIElement GetPreviewMarker(Size hostSize)
        {
            var block = new TextBlock
            {
                Text = Daltemex.Presentation.Design.Properties.Resources.PreviewLayoutDesignerText
            };
            block.Foreground = new SolidColorBrush(Colors.White);
            block.Background = new SolidColorBrush(Colors.Black);
            block.FontSize = 82;
            block.TextAlignment = TextAlignment.Center;
            block.TextTrimming = TextTrimming.None;
            block.TextWrapping = TextWrapping.WrapWithOverflow;
            // The width limit leaves a 10 unit margin and is set only for hosts wider than 10.
            if (hostSize.Width > 10) block.MaxWidth = hostSize.Width - 10;
            Canvas.SetLeft(block, 70);
            // Placed 70 units from the left and a quarter of the way down, so a 800 high host puts
            // it at 400 / 2 = 200... top at 200.
            Canvas.SetTop(block, hostSize.Height / 4);
            _previewMarker = block;
            return block;
        }

        /// <summary>
        /// Right edge of a zone; Left 40 and Width 100 give 140.
        /// </summary>
        private double GetRight(BaseZone zone)
        {
            return zone.Left + zone.Width;
        }

        /// <summary>
        /// Builds the service container handed to PresentationFile.Load; preview is passed to
        /// EnvironmentService negated.
        /// </summary>
        private IServiceProvider GetServices(bool preview)
        {
            var services = new ServiceContainer();

            services.AddService(typeof(Daltemex.Presentation.Data.IDataSourceProvider), new Daltemex.Presentation.Data.DataSourceProvider(_localBackboneServer));
            // The map container service is given the container it is registered in, so it can look
            // up the other services later.
            services.AddService(typeof(IMapContainerService), new MapContainerService(services));
            services.AddService(typeof(IValueConverter), new Daltemex.Presentation.Data.DataConverter());

            services.AddService(typeof(IEnvironmentService), new EnvironmentService(!preview) { DataServer = _backboneConnection });
            services.AddService(typeof(IDataFormatterService), new DataFormaterService());

            services.AddService(typeof(Daltemex.Presentation.Streaming.IStreamingPackageLocatorService), BuildStreamingPackageLocatorService());

            services.AddService(typeof(IScriptingServiceProvider), ScriptingServiceProvider.GetLayoutDesignerModuleScriptingService(_backboneConnection));
            return services;
        }

        /// <summary>
        /// Ratio of visible surface width to layout width, less the ruler allowance; an 1200 wide
        /// surface over a 1000 wide layout gives 1.2 before that subtraction.
        /// </summary>
        private double GetZoomFitToWidth()
        {
            var zoomFact = _layoutDesigner.CurrentDesign.DesignSurface.ActualWidth / _layoutDesigner.RootContainer.Width - CheckForRulerSize(false);
            return zoomFact;
        }

        /// <summary>
        /// Same as GetZoomFitToWidth for height, calling CheckForRulerSize with its default
        /// argument.
        /// </summary>
        private double GetZoomForFitToHeight()
        {
            var zoomFact = _layoutDesigner.CurrentDesign.DesignSurface.ActualHeight / _layoutDesigner.RootContainer.Height - CheckForRulerSize();
            return zoomFact;
        }

        /// <summary>
        /// On module focus, reactivates the current designer or focuses the main content, then
        /// registers this module with the preview manager.
        /// </summary>
        private void GotFocus(object sender, ModuleEventArgs e)
        {
            if (_currentDesigner != null)
                ActivateDesigner(_currentDesigner);
            else
            {
                _mainContent.Focus();
            }

            PreviewDialogManager.SetModule(this);
        }
    }
}
