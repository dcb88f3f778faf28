/*
 * Supplies the WPF command handlers and helper methods that the layout designer module uses for
 * its open layout designs. The CanExecute handlers enable commands from the current design and the
 * zones selected in the shared _layoutDesigner. The align handlers first work out one reference
 * edge or centre, then move every selected zone through SetProperty inside a BeginUpdate/EndUpdate
 * pair. Designers are created, named, activated and closed through _openDesigners,
 * _currentDesigner and the dock windows in _moxieTabControl, and a closing dock window routes
 * through CanCloseDesigner and CloseDesigner. The folder helpers check publish rights and find or
 * create a "Files" folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using Daltemex.Common;
using Daltemex.Controls;
using Daltemex.Controls.Dialogs;
using Daltemex.Data;
using Daltemex.Module;
using Daltemex.Presentation;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Design.AutoSave;
using Daltemex.Presentation.Effects;
using Daltemex.Presentation.Zones;
using Infralution.Localization.Wpf;
using DevComponents.WpfDock;
using DevComponents.WpfRibbon;
using Daltemex.Presentation.Design.Controls;
using Daltemex.Presentation.Design.Properties;

namespace Daltemex.Presentation.Design
{
    public partial class LayoutDesignerModule : AddInBase
    {
        #region Event Handlers

        /// <summary>
        /// Called when the user changes cultures.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void CultureManager_UICultureChanged(object sender, EventArgs e)
        {
            // Re-reads the localized module name and description whenever the UI culture switches.
            DoLocalization();
        }

        private void CanModifyEffects(object sender, CanExecuteRoutedEventArgs e)
        {
            // When _layoutDesigner is null, CanExecute keeps the WPF default of false, so the
            // command stays disabled; several handlers below rely on this.
            if (_layoutDesigner != null)
            {
                // Effects are enabled only for a non-empty selection in which every zone is
                // modifiable and none is a wizard zone.
                e.CanExecute = (_layoutDesigner.SelectedZones.Count > 0) &&
                               (_layoutDesigner.SelectedZones.All(z => _layoutDesigner.CanModifyZone(z) && !(z.ZoneType == ZoneType.WizardZone)));
            }
        }

        private void ExecuteAddEffect(object sender, ExecutedRoutedEventArgs e)
        {
            Effect effect;
            // If the effect dialog returns false, nothing is changed.
            if (_layoutDesigner.Dialogs.SelectNewEffect(out effect))
            {
                _layoutDesigner.BeginUpdate();
                foreach (var zone in _layoutDesigner.SelectedZones)
                {
                    var zoneEffect = zone.ZoneEffect;
                    if (zoneEffect == null)
                    {
                        zoneEffect = new ZoneEffect();
                    }
                    else
                    {
                        // Each zone gets a clone of its effect, or a fresh ZoneEffect, so the new
                        // list goes through SetProperty rather than altering the object the zone
                        // already holds.
                        zoneEffect = zoneEffect.Clone();
                    }

                    zoneEffect.Effects.Add(effect);

                    _layoutDesigner.SetProperty(zone, BaseZone.ZoneEffectProperty, zoneEffect);
                }
                _layoutDesigner.EndUpdate();
            }
        }

        private void CanUndo(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_layoutDesigner != null)
            {
                // Undo is offered only while a design is open and the undo manager reports
                // something to undo.
                e.CanExecute = (_layoutDesigner.CurrentDesign != null) && _layoutDesigner.UndoManager.CanUndo;
            }
        }

        private void CanRedo(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_layoutDesigner != null && _layoutDesigner.UndoManager != null)
            {
                e.CanExecute = (_layoutDesigner.CurrentDesign != null) && _layoutDesigner.UndoManager.CanRedo;
            }
        }

        private void CanSendBackward(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_layoutDesigner != null && _layoutDesigner.SelectedZones != null)
            {
                // Whether the selection can move back is left to the designer's own
                // CanSendBackward check.
                e.CanExecute = _layoutDesigner.CanSendBackward(_layoutDesigner.SelectedZones);
            }
        }

        private void CanExecuteSave(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _layoutDesigner.CurrentDesign != null;
        }

        private void CurrentDesignerNotNull(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _layoutDesigner.CurrentDesign != null;
        }

        private void ExecuteClose(object sender, ExecutedRoutedEventArgs e)
        {
            // The window is closed only after CanCloseDesigner allows it, so a refusal leaves the
            // design open.
            if (_currentDesigner != null && CanCloseDesigner(_currentDesigner))
            {
                // A design surface that is not hosted directly in a DockWindow is left open.
                var dw = _currentDesigner.DesignSurface.Parent as DockWindow;
                if (dw != null)
                {
                    dw.Close();
                }
            }
        }

        #region Align, Size, and Rotate Zones

        private void CanModifySelectedZone(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_layoutDesigner != null && _layoutDesigner.SelectedZones != null)
            {
                // Single-zone commands need exactly one selected zone, and that zone must be
                // modifiable.
                e.CanExecute = (_layoutDesigner.SelectedZones.Count == 1) &&
                               (_layoutDesigner.SelectedZones.All(z => _layoutDesigner.CanModifyZone(z)));
            }
        }

        private void CanModifySelectedZones(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_layoutDesigner != null && _layoutDesigner.SelectedZones != null)
            {
                // Multi-zone commands need at least one selected zone, and every selected zone
                // must be modifiable.
                e.CanExecute = (_layoutDesigner.SelectedZones.Count > 0) &&
                               (_layoutDesigner.SelectedZones.All(z => _layoutDesigner.CanModifyZone(z)));
            }
        }

        private void CanExecuteRotateZones(object sender, CanExecuteRoutedEventArgs e)
        {
            // Rotation also needs each zone's RotationAngle property to be of the Direct property
            // type.
            e.CanExecute = (_layoutDesigner.SelectedZones.Count > 0) &&
                           (_layoutDesigner.SelectedZones.All(z => _layoutDesigner.CanModifyZone(z) && z.GetPropertyType(PanelZone.RotationAngleProperty) == PropertyType.Direct));
        }

        private void CanExecuteSizeToHeight(object sender, CanExecuteRoutedEventArgs e)
        {
            // Starts as false, so any align state other than the two handled below keeps the
            // command disabled.
            e.CanExecute = false;

            // The root container may not be resized, and each zone's Top and Height must both be
            // Direct properties.
            if (_currentDesigner != null && _layoutDesigner.SelectedZones.Count > 0 && !_layoutDesigner.SelectedZones.Contains(_layoutDesigner.RootContainer) &&
                _layoutDesigner.SelectedZones.All(z => (_layoutDesigner.CanModifyZone(z) && z.GetPropertyType(BaseZone.TopProperty) == PropertyType.Direct && z.GetPropertyType(BaseZone.HeightProperty) == PropertyType.Direct)))
            {
                if (_layoutDesigner.AlignState == AlignState.AlignZones)
                {
                    // Sizing zones to each other needs a second zone to take the height from; a
                    // single zone qualifies only in align-to-canvas mode.
                    e.CanExecute = _layoutDesigner.SelectedZones.Count > 1;
                }
                else if (_layoutDesigner.AlignState == AlignState.AlignToCanvas)
                {
                    e.CanExecute = true;
                }
            }
        }

        private void CanExecuteSizeToWidth(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            // Same rules as size-to-height, but checked against Left and Width.
            if (_currentDesigner != null && _layoutDesigner.SelectedZones.Count > 0 && !_layoutDesigner.SelectedZones.Contains(_layoutDesigner.RootContainer) &&
                _layoutDesigner.SelectedZones.All(z => (_layoutDesigner.CanModifyZone(z) && z.GetPropertyType(BaseZone.LeftProperty) == PropertyType.Direct && z.GetPropertyType(BaseZone.WidthProperty) == PropertyType.Direct)))
            {
                if (_layoutDesigner.AlignState == AlignState.AlignZones)
                {
                    e.CanExecute = _layoutDesigner.SelectedZones.Count > 1;
                }
                else if (_layoutDesigner.AlignState == AlignState.AlignToCanvas)
                {
                    e.CanExecute = true;
                }
            }
        }

        private void ExecuteAlignBottom(object sender, ExecutedRoutedEventArgs e)
        {
            // Starts at negative infinity so the first zone's bottom edge always replaces it.
            double bottom = double.NegativeInfinity;

            if (_layoutDesigner.AlignState != AlignState.AlignToCanvas)
            {
                foreach (var zone in _layoutDesigner.SelectedZones)
                {
                    // Example: one zone at top 10 with height 20 (bottom 30) and one at top 50
                    // with height 5 (bottom 55) give 55, so their tops become 35 and 50.
                    bottom = Math.Max(zone.Top + zone.Height, bottom);
                }
            }
            else
            {
                // In canvas mode the bottom edge of the root container is the target.
                bottom = _layoutDesigner.RootContainer.Height;
            }

            _layoutDesigner.BeginUpdate();

            // With no selected zones, both loops do nothing, and the infinite starting value is
            // never written.
            foreach (var zone in _layoutDesigner.SelectedZones)
            {
                _layoutDesigner.SetProperty(zone, BaseZone.TopProperty, bottom - zone.Height);
            }

            _layoutDesigner.EndUpdate();
        }

        private void ExecuteAlignCenter(object sender, ExecutedRoutedEventArgs e)
        {
            double center;

            if (_layoutDesigner.AlignState != AlignState.AlignToCanvas)
            {
                double right = double.NegativeInfinity;
                double left = double.PositiveInfinity;

                foreach (var zone in _layoutDesigner.SelectedZones)
                {
                    left = Math.Min(zone.Left, left);
                    right = Math.Max(zone.Left + zone.Width, right);
                }

                // Example: zones at left 0 width 100 and left 200 width 50 span 0 to 250, so the
                // centre is 125 and their lefts become 75 and 100.
                center = left + ((right - left) / 2.0);
            }
            else
            {
                // In canvas mode zones centre on the root container's horizontal midpoint.
                center = _layoutDesigner.RootContainer.Width / 2.0;
            }

            _layoutDesigner.BeginUpdate();

            foreach (var zone in _layoutDesigner.SelectedZones)
            {
                // Subtracting half of each zone's own width centres the zone itself rather than
                // its left edge.
                _layoutDesigner.SetProperty(zone, BaseZone.LeftProperty, center - (zone.Width / 2.0));
            }

            _layoutDesigner.EndUpdate();
        }

        private void ExecuteAlignLeft(object sender, ExecutedRoutedEventArgs e)
        {
            // Starts at positive infinity so the smallest Left among the selected zones wins.
            double left = double.PositiveInfinity;

            if (_layoutDesigner.AlignState != AlignState.AlignToCanvas)
            {
                foreach (var zone in _layoutDesigner.SelectedZones)
                {
                    left = Math.Min(zone.Left, left);
                }
            }
            else
            {
                // In canvas mode the left edge of the root container, 0, is the target.
                left = 0;
            }

            _layoutDesigner.BeginUpdate();

            foreach (var zone in _layoutDesigner.SelectedZones)
            {
                _layoutDesigner.SetProperty(zone, BaseZone.LeftProperty, left);
            }

            _layoutDesigner.EndUpdate();
        }

        private void ExecuteAlignMiddle(object sender, ExecutedRoutedEventArgs e)
        {
            double middle;

            if (_layoutDesigner.AlignState != AlignState.AlignToCanvas)
            {
                double bottom = double.NegativeInfinity;
                double top = double.PositiveInfinity;

                foreach (var zone in _layoutDesigner.SelectedZones)
                {
                    top = Math.Min(zone.Top, top);
                    bottom = Math.Max(zone.Top + zone.Height, bottom);
                }

                // Example: zones spanning tops 10 to 30 and 40 to 90 give top 10 and bottom 90, so
                // the middle is 50.
                middle = top + ((bottom - top) / 2.0);
            }
            else
            {
                middle = _layoutDesigner.RootContainer.Height / 2.0;
            }

            _layoutDesigner.BeginUpdate();

            foreach (var zone in _layoutDesigner.SelectedZones)
            {
                // A zone with height 20 then gets top 40, centring it vertically on 50.
                _layoutDesigner.SetProperty(zone, BaseZone.TopProperty, middle - (zone.Height / 2.0));
            }

            _layoutDesigner.EndUpdate();
        }

        private void ExecuteAlignRight(object sender, ExecutedRoutedEventArgs e)
        {
            // Starts at negative infinity so the largest right edge (Left + Width) wins.
            double right = double.NegativeInfinity;

            if (_layoutDesigner.AlignState != AlignState.AlignToCanvas)
            {
                foreach (var zone in _layoutDesigner.SelectedZones)
                {
                    right = Math.Max(zone.Left + zone.Width, right);
                }
            }
            else
            {
                right = _layoutDesigner.RootContainer.Width;
            }

            _layoutDesigner.BeginUpdate();

            foreach (var zone in _layoutDesigner.SelectedZones)
            {
                // Each zone keeps its width, so its new Left is the shared right edge minus that
                // width.
                _layoutDesigner.SetProperty(zone, BaseZone.LeftProperty, right - zone.Width);
            }

            _layoutDesigner.EndUpdate();
        }

        private void ExecuteAlignTop(object sender, ExecutedRoutedEventArgs e)
        {
            // In zones mode the smallest Top wins; in canvas mode it is 0.
            double top = double.PositiveInfinity;

            if (_layoutDesigner.AlignState != AlignState.AlignToCanvas)
            {
                foreach (var zone in _layoutDesigner.SelectedZones)
                {
                    top = Math.Min(zone.Top, top);
                }
            }
            else
            {
                top = 0;
            }

            _layoutDesigner.BeginUpdate();

            foreach (var zone in _layoutDesigner.SelectedZones)
            {
                _layoutDesigner.SetProperty(zone, BaseZone.TopProperty, top);
            }

            _layoutDesigner.EndUpdate();
        }

        #endregion

        private void CanExecuteZoom(object sender, CanExecuteRoutedEventArgs e)
        {
            // A parameter that is not a boxed double, such as an int or a string, disables the
            // command.
            if (e.Parameter is double)
            {
                double zoom = (double)e.Parameter;

                if (_layoutDesigner != null)
                {
                    // Zoom is allowed from 0.1 to 10.0 inclusive while a design is open; for
                    // example 12.0 is rejected.
                    e.CanExecute = (_layoutDesigner.CurrentDesign != null) && (zoom <= 10.0) && (zoom >= 0.1);
                }
            }
            else
                e.CanExecute = false;
        }

        private void CanPasteZone(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_layoutDesigner != null)
            {
                e.CanExecute = _layoutDesigner.CanPasteZone;
            }
        }

        private void CanModifyCellCount(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_layoutDesigner != null)
            {
                e.CanExecute = _layoutDesigner.CanModifyCellCount;
            }
        }

        private void CanExecuteGridRulers(object sender, CanExecuteRoutedEventArgs e)
        {
            // Besides enabling the toggles, this handler copies the designer's current rulers,
            // guides or guide-lock state into the button parameter and flags it as changed, so the
            // button's checked state follows the design surface.
            var parm = e.Parameter as IButtonCommandParameter;
            if (parm != null && _currentDesigner != null && _layoutDesigner != null)
            {
                if (e.Command == DesignCommands.ToggleRuler)
                {
                    parm.IsChecked = _currentDesigner.RulersVisible;
                    parm.ValueChanged = true;
                }
                else if (e.Command == DesignCommands.ToggleGuides)
                {
                    parm.IsChecked = _currentDesigner.GuidesVisible;
                    parm.ValueChanged = true;
                }
                else if (e.Command == DesignCommands.ToggleLockGuides)
                {
                    parm.IsChecked = _currentDesigner.GuidesLocked;
                    parm.ValueChanged = true;
                }

                // Other commands routed here are only enabled; their check state is not touched.
                e.CanExecute = _layoutDesigner.CurrentDesign != null;
            }
        }

        private void CurrentStreamingEnabledPointerResolved(object sender, PointerResolvedEventArgs e)
        {
            var pointer = sender as BackboneDataPointer;
            // A failed resolution leaves the handler attached. After the first success it detaches
            // itself, so the ready step runs once for this pointer.
            if (e.Successful && pointer != null)
            {
                pointer.PointerResolved -= CurrentStreamingEnabledPointerResolved;
                CurrentStreamingEnabledReady(pointer);
            }
        }
        #endregion Event Handlers

        #region Methods
        private void DoLocalization()
        {
            if (Properties != null)
            {
                // Updates the module's localized name and description, then tells the host that
                // its language has changed.
                Properties.ModuleNameLocalized = Daltemex.Presentation.Design.Properties.Resources.LayoutDesigner;
                Properties.Description = Daltemex.Presentation.Design.Properties.Resources.LayoutDesignerDescription;
                HostExtras.LanguageChanged(Properties.Name);
            }
        }

        /// <summary>
        /// Deactivated this instance.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Daltemex.Module.ModuleEventArgs" /> instance containing the event data.</param>
        private void Deactivated(object sender, ModuleEventArgs e)
        {
            // Remove Preview Dialog if it's open
            if (PreviewDialogManager.PreviewWidowIsShowing())
            {
                PreviewDialog previewDialog = PreviewDialogManager.GetPreviewDialog();
                previewDialog.Close();
            }

            // Close ALL Tab Windows in the TabControl
            int index = 0;
            // Closing a window removes it from Items, and the next window shifts into the same
            // index, so index advances only when the count stays the same. Example: with three
            // windows and the middle one refusing to close, the first closes (index stays 0), the
            // refusing one stays (index 1), the third closes, and the loop ends.
            while (_moxieTabControl.Items.Count > index)
            {
                int count = _moxieTabControl.Items.Count;
                DockWindow window = _moxieTabControl.Items[index] as DockWindow;
                if (window != null)
                {
                    window.Close();
                }
                if (_moxieTabControl.Items.Count == count)
                {
                    index++;
                }
            }

            // Cached module objects are released so that the next activation starts fresh.
            _moduleOptions = null;
            _timeline = null;
            _mainContent = null;

            if (_localBackboneServer != null)
            {
                // A running local backbone server is shut down before its reference is dropped.
                _localBackboneServer.ShutdownServer();    
            }
            _localBackboneServer = null;
        }

        /// <summary>
        /// Resolves locator tokens to one of the designer's properties.
        /// </summary>
        /// <param name="tokens"></param>
        /// <returns></returns>
        private BackboneData DesignerPropertyResolver(LocatorTokenCollection tokens)
        {
            // Only token lists longer than two are tried against the designer's properties;
            // shorter ones, or lookups that find nothing, return null.
            if (tokens.Count > 2)
            {
                // Check to see if we can resolve this to one of the designer's properties
                BackboneData result = ResolveDesignerLookupRange(tokens);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        private void CurrentStreamingEnabledReady(BackboneDataPointer pointer)
        {
            // The pointer is looked up on the backbone connection. A result that is not a
            // BackboneDataItem leaves the field null, and then no ValueChanged handler is
            // attached.
            _streamingEnabledDataItem = _backboneConnection[pointer] as BackboneDataItem;
            if (_streamingEnabledDataItem != null)
            {
                _streamingEnabledDataItem.ValueChanged += StreamingDataItem_ValueChanged;
            }
        }

        private double CheckForRulerSize(bool heightAdjust = true)
        {
            // Picks one of eight fixed factors by whether the root container is taller than wide,
            // whether rulers are shown, and whether the height or the width is adjusted. Example:
            // a wider-than-tall layout with rulers shown and heightAdjust true returns 0.065.
            if (_layoutDesigner.RootContainer.Width < _layoutDesigner.RootContainer.Height)
            {
                if (_layoutDesigner.CurrentDesign.DesignSurface.RulersVisible)
                {
                    return heightAdjust ? 0.04 : 0.09;
                }

                return heightAdjust ? 0.015 : 0.07;
            }

            if (_layoutDesigner.CurrentDesign.DesignSurface.RulersVisible)
            {
                return heightAdjust ? 0.065 : 0.07;
            }

            return heightAdjust ? 0.035 : 0.05;
        }

        private Designer CreateDesigner(LayoutDesignerSettings settings)
        {
            // Size, grid and snap options come from the settings parameter, but ruler visibility
            // and the guide brush come from the module's _settings field.
            var file = PresentationFile.CreateNew(settings.LayoutWidth, settings.LayoutHeight, settings.ShowGrid, settings.GridColorBrush, settings.GridLineSpacing, settings.ShowSubdivisions, settings.EnableSnapToGrid, _settings.ShowRulers, _settings.GuideColorBrush);
            // Services are attached to the content before the Designer is built around the file.
            file.Content.Services = GetServices(false);

            Designer designer = new Designer(file, _layoutDesigner, _layoutDesigner);
            designer.SortOrder = _settings.DesignerSortOrder;
            designer.SortDirection = _settings.DesignerSortDirection;

            // The display name is assigned only after NewDesignerCreated has run.
            NewDesignerCreated(designer);
            designer.DisplayName = CreateLayoutName();
            return designer;
        }

        private Designer CreateDesigner(ContainerZone container)
        {
            // Wraps an existing container zone in its own designer, named after the container.
            Designer designer = new Designer(container, _layoutDesigner, _layoutDesigner);
            NewDesignerCreated(designer);
            designer.DisplayName = container.Name;
            return designer;
        }

        private string CreateLayoutName()
        {
            string layout = Localized.GetCommonString(Localized.MoxieCommon.Layout);
            // Finds the lowest number above every numbered layout name already open. Example: with
            // the localized word Layout and open designers "Layout 1" and "Layout 3", the result
            // is "Layout 4"; gaps are not reused.
            int maxLayoutNumber = 1;
            foreach (var designer in _openDesigners)
            {
                int designerNumber;
                // The prefix check ignores case. Names that equal the bare word, or whose text
                // after the prefix and one separator character is not an integer, are skipped.
                if (designer.DisplayName.StartsWith(layout, StringComparison.OrdinalIgnoreCase) &&
                    designer.DisplayName.Length > layout.Length &&
                    int.TryParse(designer.DisplayName.Substring(layout.Length + 1), out designerNumber) &&
                    designerNumber >= maxLayoutNumber)
                {
                    maxLayoutNumber = designerNumber + 1;
                }
            }

            return String.Format("{0} {1}", layout, maxLayoutNumber);
        }

        /// <summary>
        /// Creates a new layout designer from the standard templates
        /// </summary>
        private void CreateNewDesigner()
        {
            AddDesigner(CreateDesigner(_settings));
        }

        private void CloseDesigner(Designer designer)
        {
            // Deactivation runs before Close so the designer's selected zones are saved and the
            // shared _layoutDesigner drops it as the current design.
            DeactivateDesigner(designer);
            designer.ClearOldSelectedZones();//DockingManager will set Selected Zone to the other designer in ActiveDocumentChanging.
                                             //ZoneSelected event fired will cause the wrong designer to be updated for selected zone 
            designer.Close();

            // Update the folder tracker with what layouts and presentations are still open.
            string[] pathArray = GetOpenLayoutsPaths();
            // Publishes the paths of the layouts that remain open after this one closed.
            _folderTracker.Update(pathArray, _backboneConnection);

            // The index is read before removal so the neighbouring designer can be chosen
            // afterwards.
            int index = _openDesigners.IndexOf(designer);
            if (index >= 0)
            {
                _openDesigners.RemoveAt(index);
            }

            // The closed designer is also dropped from the auto-save manager's documents.
            _autoSaveManager.Documents.Remove(designer);

            if (_currentDesigner == designer)
            {
                _currentDesigner = null;
                if (_openDesigners.Count > 0)
                {
                    // Activates the previous designer, or the new first one when the first was
                    // closed. Example: closing B in [A, B, C] activates A, and closing A activates
                    // B, which now sits at index 0.
                    ActivateDesigner(_openDesigners[index == 0 ? 0 : index - 1]);
                }
            }
        }

        private void CloseFirstTabWindow()
        {
            // The first tab window is closed if it holds no design surface or holds an unmodified
            // design, so unsaved edits are never discarded here.
            if (_moxieTabControl.Items.Count > 0)
            {
                var window = (DockWindow)_moxieTabControl.TabWindowGroup.Items[0];
                if (window != null)
                {
                    var surface = window.Content as DesignSurface;
                    if (surface == null || !surface.Designer.IsModified)
                    {
                        window.Close();
                    }
                }
            }
        }

        private void DeactivateDesigner(Designer designer)
        {
            // Only the designer that is current is deactivated; for any other designer nothing
            // happens.
            if (designer != null && designer == _currentDesigner)
            {
                designer.SaveSelectedZones();
                _layoutDesigner.CurrentDesign = null;
                // Unbinding the undo list keeps it from showing the history of a design that is no
                // longer active.
                _undoListBox.ItemsSource = null;
            }
        }

        /// <summary>
        /// Docks the window activated.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void DockWindowActivated(object sender, RoutedEventArgs e)
        {
            var dockWindow = sender as DockWindow;
            if (dockWindow != null)
            {
                // Switching windows cancels any pending add-zone mode on the ribbon.
                _ribbon.ClearCheckedZone();
                foreach (var designer in _openDesigners)
                {
                    // The reset to Selection applies to each designer visited up to and including
                    // the one whose surface matches, because the loop stops at the match.
                    if (designer.DesignState == DesignSurfaceState.AddZone)
                    {
                        designer.DesignState = DesignSurfaceState.Selection;
                    }

                    DesignSurface surface = dockWindow.Content as DesignSurface;
                    if (designer.DesignSurface.Equals(surface))
                    {
                        ActivateDesigner(designer);
                        break;
                    }

                }
            }
        }

        private void DockWindowClosing(object sender, CancelSourceRoutedEventArgs e)
        {
            DockWindow window = e.Source as DockWindow;
            Designer designer = GetDesignerFromWindow(window);
            // A designer that is already closed is not checked again. If CanCloseDesigner refuses,
            // the dock window's close is cancelled and the design stays open.
            if (designer != null && !designer.IsClosed)
            {
                if (CanCloseDesigner(designer))
                {
                    CloseDesigner(designer);
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }

        private void DockWindowLayoutUpdated(object sender, EventArgs e)
        {
            // Waits until the current design surface has a real height, because zoom calculations
            // need the laid-out size.
            if (_layoutDesigner != null && _layoutDesigner.CurrentDesign != null &&
                _layoutDesigner.CurrentDesign.DesignSurface != null &&
                _layoutDesigner.CurrentDesign.DesignSurface.ActualHeight > 0 && _workingDockWindow != null)
            {
                // Unsubscribing and clearing _workingDockWindow make the rest of this block run
                // only once.
                _workingDockWindow.LayoutUpdated -= DockWindowLayoutUpdated;
                _workingDockWindow = null;
                SetProperDesignerZoom();
                // The zoom is set before auto-saved documents are recovered.
                RecoverAutoSavedDocuments();
            }
        }

        /// <summary>
        /// Executes the add action.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs" /> instance containing the event data.</param>
        private void ExecuteAddAction(object sender, ExecutedRoutedEventArgs e)
        {
            // The command parameter gives the event to attach to; a non-event parameter becomes
            // null and is passed through as is.
            var ev = e.Parameter as PresentationEvent;
            Action action;
            if (_layoutDesigner.Dialogs.SelectNewAction(ev, out action))
            {
                _layoutDesigner.AddAction(_layoutDesigner.SelectedZones, ev, action);
            }
        }

        private void ExecuteBringForward(object sender, ExecutedRoutedEventArgs e)
        {
            _layoutDesigner.BringForward(_layoutDesigner.SelectedZones);
        }

        private void ExecuteBringToFront(object sender, ExecutedRoutedEventArgs e)
        {
            _layoutDesigner.BringToFront(_layoutDesigner.SelectedZones);
        }

        private void CanGroupOrUngroup(object sender, CanExecuteRoutedEventArgs e)
        {
            // Group-or-ungroup is enabled when either check passes. The same event args are
            // reused, so an ungroup result overwrites a false from grouping.
            CanExecuteGroupZones(sender, e);
            if (e.CanExecute)
            {
                return;
            }

            CanExecuteUngroup(sender, e);
        }

        private void CanExecuteGroupZones(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _layoutDesigner.CanGroupZones(_layoutDesigner.SelectedZones);
        }

        private void CanExecuteUngroup(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled if at least one selected zone is a container that the designer allows to be
            // ungrouped.
            e.CanExecute = _layoutDesigner.SelectedZones.Any(z =>
            {
                ContainerZone zone = z as ContainerZone;
                return zone != null && _layoutDesigner.CanUngroupZone(zone);
            });
        }

        private void CanExecuteOpen(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = WeAreConnectedToDataServer();
        }

        private void CanExecuteThumbnail(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_layoutDesigner != null && _layoutDesigner.CurrentDesign != null)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        private void CanExecuteZoneThumbnail(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            if (_layoutDesigner != null)
            {
                // A zone thumbnail needs at least one selected zone that is not hidden; the loop
                // stops at the first one found.
                foreach (BaseZone zone in _layoutDesigner.SelectedZones)
                {
                    if (!ZoneIsHidden(zone))
                    {
                        e.CanExecute = true;
                        break;
                    }
                }
            }
        }

        private void CanExecuteStreaming(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsStreamingEnabled();
        }

        private bool CheckFolderAccess(BackboneConnection backboneConnection, BackboneDataFolder selectedFolder, bool checkCanPublish)
        {
            // Requires permission to add items and to append-publish to the folder before its
            // access attributes are read.
            if (BackboneDataPermissions.IsNewItemPermitted(selectedFolder) && backboneConnection.CanAppendPublish(selectedFolder))
            {
                AccessAttributes attributes;
                MetaDataField field;
                // A folder whose metadata has no AccessAttributes entry, or has one of another
                // data type, is treated as having all attributes.
                if (selectedFolder.SystemMetadata.TryGetValue("AccessAttributes", out field) && field.DataType == BackboneDataType.AccessAttributesDataType)
                {
                    attributes = (AccessAttributes)field.Value;
                }
                else
                {
                    attributes = AccessAttributes.All;
                }

                var required = AccessAttributes.Read | AccessAttributes.Send;
                // Both Read and Send must be present. Example: attributes with only Read give Read
                // after masking, which does not equal Read | Send, so the result is false.
                return (attributes & required) == required;
            }

            return false;
        }

        private bool EnsureContentFolder(BackboneConnection backboneConnection, BackboneDataFolder selectedFolder, ref BackboneDataFolder contentFolder)
        {
            // A folder that the caller already holds is accepted as it is, and the method returns
            // true without checking it again.
            if (contentFolder == null)
            {
                contentFolder = selectedFolder.FindChild("Files");
                if (contentFolder == null)
                {
                    // Without a direct "Files" child, takes the "Files" child of the first
                    // ancestor, in the order GetAncestors yields, that has one.
                    contentFolder = GetAncestors(selectedFolder)
                        .Select(folder => new { folder, filesChild = folder.FindChild("Files") })
                        .Where(candidate => candidate.filesChild != null)
                        .Select(candidate => candidate.filesChild)
                        .FirstOrDefault();
                }

                if (contentFolder == null)
                {
                    // If no "Files" folder exists anywhere, one is created under the selected
                    // folder and its metadata is set so all access attributes are granted.
                    if (backboneConnection.TryAppendPublishFolder(selectedFolder, "Files", out contentFolder))
                    {
                        AccessAttributes attributes = AccessAttributes.All;
                        MetaDataField field;
                        if (!contentFolder.SystemMetadata.TryGetValue("AccessAttributes", out field))
                        {
                            contentFolder.SystemMetadata.Add("AccessAttributes", new MetaDataField("AccessAttributes", attributes, BackboneDataType.AccessAttributesDataType));
                        }
                        else
                        {
                            field.DataType = BackboneDataType.AccessAttributesDataType;
                            field.Value = attributes;
                        }
                    }
                    else
                    {
                        ShowAccessDeniedMessage(Daltemex.Presentation.Design.Properties.Resources.UnableToCreateContentFolder);
                        // When the folder cannot be created, the user sees the access-denied
                        // message and the caller gets false.
                        return false;
                    }
                }
                else if (!CheckFolderAccess(backboneConnection, contentFolder, true))
                {
                    // A "Files" folder that was found but that lacks the publish rights checked by
                    // CheckFolderAccess also fails with a message.
                    ShowAccessDeniedMessage(Daltemex.Presentation.Design.Properties.Resources.UnableToAddContentToFilesFolder);
                    return false;
                }
            }

            return true;
        }

        #endregion Methods
    }
}
