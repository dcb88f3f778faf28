/*
 * Builds the designer's property-grid entries for zone properties, keeps their enabled states in
 * step with the values being edited, and records zone edits as undoable actions.
 * InitializePropertyWrappers creates the wrappers and ties many of them to dependency flags. The
 * ValueChanged and selection handlers switch those flags when a value such as a gauge kind,
 * capture source or draw style changes. Edits become undo actions through AddUndo, which either
 * queues them while a BeginUpdate/EndUpdate batch is open or hands them to the current design's
 * undo manager. Undo and Redo replay the manager, suppress new undo entries while the visual tree
 * is refreshed, and then restore the selection of zones that are still open.
 */
namespace Daltemex.Presentation.Design
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using Daltemex.Presentation;
    using Daltemex.Presentation.Controls;
    using Daltemex.Presentation.Design.Controls;
    using Daltemex.Presentation.Design.Properties;
    using Daltemex.Presentation.Zones;
    using Daltemex.Undo;
    using Daltemex.Data;
    using Daltemex.Xml;
    using System.Windows.Interop;

    internal sealed partial class LayoutDesigner : 
        IEffectManager, 
        IRibbonZoneManager,
        IDesignSurfaceZoneManager, System.IServiceProvider, 
        IDesignerManager, 
        ITableEditorManager, 
        ITimelineManager, 
        ILayoutDesigner, 
        IZoneActionManager, 
        IActionManager,
        IZoneArrangeManager, 
        IZoneEditorManager, 
        IZoneManager, 
        IZonePropertyManager, 
        IPropertyManager
	{

		#region Code to setup property wrappers




		/// <summary>
		/// Creates the wrappers the property grid shows. The custom text wrapper is built first,
		/// then the position and appearance wrappers, then the per-zone-type groups through the
		/// Create...Properties helpers. Each trailing dependency argument links a wrapper to a flag
		/// that the handlers below switch on and off. Of those handlers, only OnMediaSourceChanged
		/// is attached in this method.
		/// </summary>
		private void InitializePropertyWrappers()
        {
             // Custom wrappers MUST be added before standard property wrappers

            ZoneTextWrapper = new ZoneTextWrapper(this, new IPropertyDependency[] { _FontsEnabled.Dependency });

            // Zone position and size properties
            CreatePropertyWrapper(BaseZone.LeftProperty, PropertyGroup.Position);
            CreatePropertyWrapper(BaseZone.TopProperty, PropertyGroup.Position);
            CreatePropertyWrapper(BaseZone.WidthProperty, PropertyGroup.Position);
            CreatePropertyWrapper(BaseZone.HeightProperty, PropertyGroup.Position);

            // Zone start and duration properties
            CreatePropertyWrapper(BaseZone.BeginTimeProperty, PropertyGroup.Appearance);
            CreatePropertyWrapper(BaseZone.DurationProperty, PropertyGroup.Appearance);

            // Zone Properties
            CreateSinglePropertyWrapper(BaseZone.NameProperty, PropertyGroup.Appearance);


            // A single Source entry covers every zone type listed here, each mapped to its own
            // property: a playlist for PlaylistZone, a data range for the chart zones, a value for
            // GaugeZone. OnMediaSourceChanged reads wrapper.Property to tell which of them
            // changed.
            _sourceWrapper = CreateMultiPropertyWrapper(
                ZoneResourcesHelper.GetPropertyString(ZonePropertyEnum.Source),
                ZoneResourcesHelper.GetPropertyString("SourceDescription"),
                new DependencyProperty[]
                {
                    ImageZone.SourceProperty,
                    MediaZone.SourceProperty,
                    WebZone.SourceProperty,
                    WebZoneModern.SourceProperty, 
                    TextZone.SourceProperty, 
                    VideoStreamZone.SourceProperty, 
                    PlaylistZone.PlaylistProperty, 
                    TableZone.SourceProperty,
                    MapZone.MapSourceProperty,
                    DirectoryZone.SourceProperty,
                    ChartZone.DataRangeProperty,
                    GaugeZone.ValueProperty,
                    ChartLegendZone.DataRangeProperty,
                    LayoutZone.DataSourceProperty,
                    QRCodeZone.SourceProperty,
                    PdfZone.SourceProperty
                },
                PropertyGroup.Appearance);

            // The wrapper is kept in _sourceWrapper, and its ValueChanged runs
            // OnMediaSourceChanged, which refreshes the data-format, media and image enabled
            // states.
            _sourceWrapper.ValueChanged += this.OnMediaSourceChanged;

            // Background
            CreatePropertyWrapper(BaseZone.BackgroundProperty, PropertyGroup.Appearance);
            // Stretch, and the opacity brush below, depend both on WPF renderer compatibility and
            // on Ken Burns being off. KenBurnWrapper_ValueChanged clears
            // _ContentZoneKenBurnsIsNotEnabled when Ken Burns is switched on.
            CreatePropertyWrapper(ContentZone.StretchProperty,PropertyGroup.Appearance, _wpfRendererCompatible.Dependency, _ContentZoneKenBurnsIsNotEnabled.Dependency);
            CreatePropertyWrapper(PanelZone.RotationAngleProperty, PropertyGroup.Appearance, _wpfRendererCompatible.Dependency);
            CreatePropertyWrapper(BaseZone.TransparencyProperty, PropertyGroup.Appearance, _wpfRendererCompatible.Dependency);
            CreatePropertyWrapper(PanelZone.OpacityBrushProperty,PropertyGroup.Appearance, _wpfRendererCompatible.Dependency, _ContentZoneKenBurnsIsNotEnabled.Dependency);

            CreatePropertyWrapper(ContentZone.IsLoggingProperty, PropertyGroup.Appearance);
            


            // Content alignment sits in the Position group and is also tied to Ken Burns being
            // off.
            CreatePropertyWrapper(ImageZone.HorizontalContentAlignmentProperty, PropertyGroup.Position, _ContentZoneKenBurnsIsNotEnabled.Dependency);
            CreatePropertyWrapper(ImageZone.VerticalContentAlignmentProperty, PropertyGroup.Position, _ContentZoneKenBurnsIsNotEnabled.Dependency);


            // Create zone effect property wrapper

            IPropertyDependency[] wrapperDependency = new IPropertyDependency[] {
                _SingleZoneSelectedEnabled.Dependency,
                _wpfRendererCompatible.Dependency,
                _VideoCapture64ZoneSelectedEnabled.Dependency
            };
            // The effect wrapper carries three flags: single selection (set by
            // OnSelectedZonesChanged only when exactly one zone is selected), WPF renderer
            // compatibility, and the VideoCapture64 flag.
            CreatePropertyWrapper(BaseZone.ZoneEffectProperty, PropertyGroup.Appearance, wrapperDependency);

            CreatePropertyWrapper(BaseZone.TransitionInProperty, PropertyGroup.Appearance, _wpfRendererCompatible.Dependency);
            CreatePropertyWrapper(BaseZone.TransitionOutProperty, PropertyGroup.Appearance, _wpfRendererCompatible.Dependency);

            // Content transitions also depend on _ContentZoneAllowTransitionsBetween, which
            // OnMediaSourceChanged clears when a media zone's source changes.
            CreatePropertyWrapper(ContentZone.ContentTransitionProperty,
                                  PropertyGroup.Appearance,
                                  _ContentZoneKenBurnsIsNotEnabled.Dependency,
                                  _ContentZoneAllowTransitionsBetween.Dependency);

            CreateVideoCapture64Properties();

            // Create properties for specific zone types

            CreateMediaZoneProperties();
            CreateTextZoneProperties();
            CreateClockZoneProperties();
            CreateReflectionProperties();
            CreateWebZoneProperties();
            CreateWebZoneModernProperties();
            CreateMapZoneProperties();
            CreateDirectoryZoneProperties();
            CreateGuageZoneProperties();
            CreateChartLegendProperties();

            CreatePropertyWrapper(ChartZone.ChartTypeProperty, PropertyGroup.Chart);

            CreateLayoutZoneProperties();
            CreateQRCodeProperties();
            CreateImageProperties();
            CreateRotationProperties();
            CreateShapeProperties();
            CreatePdfZoneProperties();
            CreateTableZoneProperties();
        }

        /// <summary>
        /// A null value counts as Ken Burns off, so the dependent wrappers stay enabled. Example:
        /// Value true gives IsEnabled false, while Value false or null gives true.
        /// </summary>
        private void KenBurnWrapper_ValueChanged(object sender, EventArgs e)
        {
            PropertyWrapper wrapper = sender as PropertyWrapper;
            _ContentZoneKenBurnsIsNotEnabled.IsEnabled = wrapper.Value != null ? !((bool)wrapper.Value) : true;
        }

        /// <summary>
        /// Any non-null anchor cell enables the anchor-cell options. A null value, or a sender that
        /// is not a PropertyWrapper, disables them.
        /// </summary>
        private void LayoutZoneAnchorCell_ValueChanged(object sender, EventArgs e)
        {
            PropertyWrapper wrapper = sender as PropertyWrapper;
            if(wrapper != null && wrapper.Value != null)
                _LayoutZoneAnchorCellOptions.IsEnabled = true;
            else
                _LayoutZoneAnchorCellOptions.IsEnabled = false;
        }

        /// <summary>
        /// Sequence options follow the boolean value directly. A null or non-bool value disables
        /// them.
        /// </summary>
        private void LayoutZoneSequencing_ValueChanged(object sender, EventArgs e)
        {
            PropertyWrapper wrapper = sender as PropertyWrapper;
            if (wrapper != null && wrapper.Value != null && wrapper.Value is bool)
                _LayoutZoneSequenceOptions.IsEnabled = (bool)wrapper.Value;
            else
                _LayoutZoneSequenceOptions.IsEnabled = false;
        }

        /// <summary>
        /// Maps the gauge kind onto six option flags. Example: LinearProgress gives bullet off,
        /// scale colors off, show-scale yes/no off, show scale on, number format on and value
        /// placement off. RadialNumeric gives bullet off, scale colors on, show scale off, number
        /// format off and value placement on. A null or non-GaugeType value leaves every flag as it
        /// was.
        /// </summary>
        void OnGaugeKindChanged(object sender, EventArgs e)
        {
            PropertyWrapper wrapper = sender as PropertyWrapper;
            if (wrapper != null && wrapper.Value != null && wrapper.Value is GaugeType)
            {
                GaugeType gaugeKind = (GaugeType)wrapper.Value;

                if (gaugeKind == GaugeType.LinearBullet || gaugeKind == GaugeType.RadialBullet) _GaugeBulletOptions.IsEnabled = true; else _GaugeBulletOptions.IsEnabled = false;

                _GaugeScaleColorsOptions.IsEnabled = gaugeKind != GaugeType.LinearProgress && gaugeKind != GaugeType.RadialProgress;
                _GaugeShowScaleYesNoPropertyEnabled.IsEnabled = gaugeKind != GaugeType.LinearProgress && gaugeKind != GaugeType.RadialProgress;

                _GaugeShowScaleEnabled.IsEnabled = gaugeKind != GaugeType.LinearNumeric && gaugeKind != GaugeType.RadialNumeric && gaugeKind != GaugeType.LinearDigital && gaugeKind != GaugeType.RadialDigital;
                _GaugeShowScaleNumberFormatEnabled.IsEnabled = gaugeKind != GaugeType.LinearNumeric && gaugeKind != GaugeType.RadialNumeric && gaugeKind != GaugeType.LinearDigital && gaugeKind != GaugeType.RadialDigital;

                _GaugeValuePlacementEnabled.IsEnabled = gaugeKind == GaugeType.LinearNumeric || gaugeKind == GaugeType.RadialNumeric;
            }
        }

        void OnGaugeShowScaleChanged(object sender, EventArgs e)
        {
            PropertyWrapper wrapper = sender as PropertyWrapper;
            if (wrapper != null && wrapper.Value != null && wrapper.Value is bool)
            {
                // A bool value drives the scale-properties flag directly, so unticking Show Scale
                // disables the scale settings.
                _GaugeShowScalePropertiesEnabled.IsEnabled = (bool)wrapper.Value;
            }
            else
            {
                _GaugeShowScaleEnabled.IsEnabled = true;
            }
        }

        /// <summary>
        /// Step options are enabled only for GaugeTickPlacement.Steps. Any other placement, a null
        /// value, or a sender that is not a wrapper disables them.
        /// </summary>
        void OnGaugeStepPlacementChanged(object sender, EventArgs e)
        {
            PropertyWrapper wrapper = sender as PropertyWrapper;
            if (wrapper != null && wrapper.Value != null && wrapper.Value is GaugeTickPlacement)
            {
                GaugeTickPlacement tickPlacement = (GaugeTickPlacement)wrapper.Value;
                _GaugeStepOptions.IsEnabled = tickPlacement == GaugeTickPlacement.Steps;
            }
            else
            {
                _GaugeStepOptions.IsEnabled = false;
            }
        }

        /// <summary>
        /// The data-format state is refreshed for every source change. After that, only a MediaZone
        /// source clears the transitions-between flag and rechecks media states against the
        /// selection count, and only an ImageZone source triggers the image checks with the same
        /// sender and args.
        /// </summary>
        private void OnMediaSourceChanged(object sender, EventArgs e)
        {
            EnsureDataFormatEnabledDisabled(sender, e);

            MultiplePropertyWrapper wrapper = sender as MultiplePropertyWrapper;
            if(wrapper != null)
            {
                int count = SelectedZones.Count;
                if (wrapper.Property == MediaZone.SourceProperty)
                {
                    _ContentZoneAllowTransitionsBetween.IsEnabled = false;
                    
                    CheckMediaZoneEnabledStates(count);
                }
                else if (wrapper.Property == ImageZone.SourceProperty)
                {
                    CheckImageZoneEnabledStates(sender, e);
                }
            }
        }

        /// <summary>
        /// Recomputes the selection-driven flags. The single-zone flag is true only for a count of
        /// exactly 1, and the VideoCapture64 flag is always set true here. When
        /// ComputeWebZonesSelection returns true, the font and gauge flags below are left
        /// unchanged.
        /// </summary>
        private void OnSelectedZonesChanged()
        {
            _SingleZoneSelectedEnabled.IsEnabled = SelectedZones.Count == 1;
            _VideoCapture64ZoneSelectedEnabled.IsEnabled = true;

            if (ComputeWebZonesSelection())
            {
                return;
            }

            //if any selected clock zone is not digital then font properties are disabled.
            if (SelectedZones.OfType<ClockZone>().Any(z => z.ClockType != Daltemex.Presentation.Zones.ClockType.Digital))
            {
                _FontsEnabled.IsEnabled = false;
            }
            else
            {
                _FontsEnabled.IsEnabled = true;
            }

            //Only bullet gauge type is enable bullet options whether single or multi select.
            if (SelectedZones.OfType<GaugeZone>().Any(z => z.GaugeKind == GaugeType.LinearBullet || z.GaugeKind == GaugeType.RadialBullet))
            {
                _GaugeBulletOptions.IsEnabled = true;
            }
            else
            {
                _GaugeBulletOptions.IsEnabled = false;
            }

            //if any selected gauge is a progress type, or more than one gauge is selected, scale options are disabled.
            if(SelectedZones.OfType<GaugeZone>().Any(z => z.GaugeKind==GaugeType.LinearProgress || z.GaugeKind==GaugeType.RadialProgress))
            {
               _GaugeScaleColorsOptions.IsEnabled = false;
            }
            else 
            {
                // With no progress gauge in the selection, scale colors are enabled for zero or
                // one gauge and disabled for two or more. Example: one radial gauge gives true,
                // and two gauges give false.
                if (SelectedZones.OfType<GaugeZone>().Count() > 1)
                {
                    _GaugeScaleColorsOptions.IsEnabled = false;
                }
                else
                {
                    _GaugeScaleColorsOptions.IsEnabled = true;
                }
            }
        }

        #endregion

        /// <summary>
        /// Removes a property wrapper from the designer for property.
        /// </summary>
        /// <param name="dependencyProperty">The dependency property.</param>
        /// <param name="group">The group.</param>
        private void RemovePropertyWrapper(DependencyProperty dependencyProperty, PropertyGroup group)
        {
            // Wrappers are identified by the localized display name and description built from the
            // property name, not by the property itself, and both are compared case-insensitively.
            string displayName = ZoneResourcesHelper.GetPropertyString(dependencyProperty.Name);
            string description = ZoneResourcesHelper.GetPropertyDescritpionString(dependencyProperty.Name + "Description");

            PropertyWrapper removableWrapper = null;
            foreach (PropertyWrapper wrapper in PropertyWrappers)
            {
                if (string.Compare(wrapper.Name, displayName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    if (string.Compare(wrapper.Description, description, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        break;
                    }
                    else
                    {
                        // The scan stops at the first wrapper whose name matches, so at most one
                        // wrapper is removed per call, and only if its description matches too.
                        removableWrapper = wrapper;
                        break;
                    }
                }
            }

            //remove wrapper
            if (removableWrapper != null)
            {
                PropertyWrappers.Remove(removableWrapper);
            }
        }

        /// <summary>
        /// Draw speed applies only to styles other than FirstToLast and LastToFirst, and a null
        /// style disables it. The unboxing cast requires the value to be exactly an
        /// AnimationTypeEnum.
        /// </summary>
        private void RouteDrawStyleChanged(object sender, EventArgs e)
        {
            PropertyWrapper wrapper = sender as PropertyWrapper;
            object v = wrapper.Value;

            if (v != null)
            {
                AnimationTypeEnum style = (AnimationTypeEnum)wrapper.Value;

                if (style == AnimationTypeEnum.FirstToLast || style == AnimationTypeEnum.LastToFirst)
                {
                    _RouteDrawSpeedEnabled.IsEnabled = false;
                }
                else
                {
                    _RouteDrawSpeedEnabled.IsEnabled = true;
                }
            }
            else
            {
                _RouteDrawSpeedEnabled.IsEnabled = false;
            }
        }

        private void TextAutoDecreaseValueChanged(object sender, EventArgs e)
        {
            PropertyWrapper wrapper = sender as PropertyWrapper;
            // The flag is reset to false first, so a null value, a non-wrapper sender or a
            // non-bool value leaves it disabled. Only a bool value then sets it.
            _TextAutoDecreaseMinEnabled.IsEnabled = false;
            if (wrapper != null && wrapper.Value != null)
            {
                object value = wrapper.Value;
                if (value is bool)
                {
                    var isChecked = (bool)value;
                    _TextAutoDecreaseMinEnabled.IsEnabled = isChecked;
                }
            }
        }

        /// <summary>
        /// Video enables the channel, SmartCard enables the QAM channel, and any non-null source
        /// enables audio. Example: SmartCard gives channel false, QAM true and audio true. A null
        /// source disables all three.
        /// </summary>
        private void VideoCaptureSourceChanged(object sender, EventArgs e)
        {
            PropertyWrapper wrapper = sender as PropertyWrapper;

            object v = wrapper.Value;

            if (v != null)
            {
                VideoCaptureSource source = (VideoCaptureSource)wrapper.Value;
                _CaptureChannelEnabled.IsEnabled = (source == VideoCaptureSource.Video);
                _CaptureQAMChannelEnabled.IsEnabled = (source == VideoCaptureSource.SmartCard);

                _MediaZoneAudio.IsEnabled = true;
            }
            else
            {
                _CaptureChannelEnabled.IsEnabled = false;
                _CaptureQAMChannelEnabled.IsEnabled = false;
                _MediaZoneAudio.IsEnabled = false;
            }
        }

        /// <summary>
        /// Brackets a resize gesture. Both methods walk _selectedZones, so a zone gets its
        /// EndResize only if it is still selected when EndResize runs.
        /// </summary>
        public void BeginResize()
        {
            foreach (BaseZone zone in _selectedZones)
            {
                zone.BeginResize(); // indicate that resizing has started
            }
        }

        public void EndResize()
        {
            foreach (BaseZone zone in _selectedZones)
            {
                zone.EndResize();   // indicate end of resizing in order to commit the current size.
            }
        }

        #region IEffectsManager Members

        /// <summary>
        /// These explicit IEffectManager members forward to the designer's own batching, so effect
        /// edits made between BeginUpdate and EndUpdate end up in a single undo entry.
        /// </summary>
        bool IEffectManager.IsUpdating
        {
            get { return this.IsUpdating; }
        }

        void IEffectManager.BeginUpdate()
        {
            BeginUpdate();
        }

        void IEffectManager.EndUpdate()
        {
            EndUpdate();
        }

        void IEffectManager.UpdateZoneEffects(BaseZone zone, ZoneEffect effect)
        {
            // Effect changes go through TrySetProperty on ZoneEffectProperty instead of writing
            // the zone directly.
            TrySetProperty(zone, BaseZone.ZoneEffectProperty, effect);
        }

        #endregion
        /// <summary>
        /// Raised near the end of Undo and Redo, after commands are invalidated but before the
        /// earlier selection is restored.
        /// </summary>
        public event EventHandler UndoRedoCompleted;

        private void OnUndoRedoCompleted()
        {
            if (UndoRedoCompleted != null)
            {
                UndoRedoCompleted(this, new EventArgs());
            }
        }

        /// <summary>
        /// Null when no designer is available. AddUndo and AddPropertyChangedUndoAction throw
        /// InvalidOperationException in that case.
        /// </summary>
        public IUndoManager UndoManager { get { return IsDesignerAvailable ? _currentDesign.UndoManager : null; } }

        private bool _IsUpdating;
        public bool IsUpdating
        {
            get { return _IsUpdating; }
            private set { _IsUpdating = value; }
        }

        /// <summary>
        /// Order matters. Finish any in-place zone edit, snapshot and clear the selection, focus
        /// the surface, undo, refresh the visual tree, mark the design modified, requery commands,
        /// notify, and then reselect the snapshot.
        /// </summary>
        public void Undo()
        {
            try
            {
                EndEditingZone();

                BaseZone[] selectedZones = SelectedZones.ToArray();

                SelectedZones.Clear();

                CurrentDesign.DesignSurface.Focus();

                UndoManager.Undo();

                // While _IgnoreAddUndo is set, AddUndo returns at once. This keeps the changes
                // raised by OnVisualTreeModified off the undo stack, and the flag is reset
                // straight after.
                _IgnoreAddUndo = true;

                OnVisualTreeModified(true);

                _IgnoreAddUndo = false;

                CurrentDesign.IsModified = true;

                CommandManager.InvalidateRequerySuggested();

                Commands.Invalidate();

                OnUndoRedoCompleted();

                // Zones removed by the undo report IsClosed and are left out, so only zones that
                // still exist are reselected.
                foreach (BaseZone z in selectedZones)
                {
                    if (z.IsClosed == false) SelectedZones.Add(z);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Mirrors Undo step for step, with UndoManager.Redo as the replayed operation.
        /// </summary>
        public void Redo()
        {
            try
            {
                EndEditingZone();

                BaseZone[] selectedZones = SelectedZones.ToArray();

                SelectedZones.Clear();

                CurrentDesign.DesignSurface.Focus();

                UndoManager.Redo();

                _IgnoreAddUndo = true;

                OnVisualTreeModified(true);

                _IgnoreAddUndo = false;

                CurrentDesign.IsModified = true;

                CommandManager.InvalidateRequerySuggested();

                Commands.Invalidate();

                OnUndoRedoCompleted();

                foreach (BaseZone z in selectedZones)
                {
                    if (z.IsClosed == false) SelectedZones.Add(z);
                }
            }
            catch (Exception )
            {
                throw;
            }
        }

        /// <summary>
        /// Opens a batch that collects undo actions in _UpdateList. A batch that is already open is
        /// closed first, so its actions are committed as their own entry and batches never nest.
        /// </summary>
        public void BeginUpdate()
        {
            if (IsUpdating) EndUpdate();
            _UpdateList = new List<IUndoAction>();
            IsUpdating = true;
        }

        public void EndUpdate()
        {
            EndUpdate(false);
        }

        /// <summary>
        /// Does nothing when no batch is open. An empty batch adds nothing, a single action is
        /// added as it is, and two or more are wrapped in one MultipleUndoAction. Example: three
        /// property edits become one entry that reverts all three.
        /// </summary>
        public void EndUpdate(bool compress)
        {
            if (IsUpdating)
            {
                // IsUpdating is cleared before AddUndo is called, so AddUndo sends the result to
                // the undo manager instead of back into _UpdateList.
                IsUpdating = false;

                if (_UpdateList.Count == 1) AddUndo(_UpdateList[0]);
                else if (_UpdateList.Count > 1)
                {
                    List<IUndoAction> list = null;
                    if (compress) list = _UpdateList;
                    else list = _UpdateList;

                    MultipleUndoAction action = new MultipleUndoAction(list);
                    AddUndo(action);
                }

                // The list is dropped; the next BeginUpdate creates a fresh one.
                _UpdateList = null;
            }
        }

        /// <summary>
        /// Central entry point for recording. It returns silently while _IgnoreAddUndo is set,
        /// throws when there is no undo manager (even mid-batch) or the action is null, drops an
        /// empty MultipleUndoAction, and flattens a non-empty one before storing it.
        /// </summary>
        public void AddUndo(IUndoAction undoAction)
        {
            if (_IgnoreAddUndo) return;

            if (UndoManager == null)
            {
                throw new InvalidOperationException("Unable to call undo, no undo manager selected.");
            }
            else if (undoAction == null)
            {
                throw new ArgumentNullException("undoAction");
            }
            else if (undoAction is MultipleUndoAction)
            {
                MultipleUndoAction undoActions = (MultipleUndoAction)undoAction;
                if (undoActions.Count == 0) return;

                undoActions.Flatten();
            }

            // During a batch the action only reaches the manager later, through EndUpdate. Command
            // states are refreshed in either case.
            if (IsUpdating) _UpdateList.Add(undoAction);
            else UndoManager.Add(undoAction);

            Commands.Invalidate();

            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Only BaseZone targets produce an action; for any other DependencyObject the result is
        /// null.
        /// </summary>
        private PropertyUndoAction GetPropertyChangedUndoAction(DependencyObject target,
                                                                DependencyProperty property,
                                                                object oldValue,
                                                                object newValue)
        {
            BaseZone zone = target as BaseZone;

            if (zone != null)
            {
                return GetPropertyChangedUndoAction(zone, 
                                                    property,
                                                    oldValue,
                                                    newValue);
            }

            return null;
        }

        /// <summary>
        /// The action refers to the zone by the path that CurrentDesign resolves, not by object
        /// reference, and it receives the designer as its service provider.
        /// </summary>
        public PropertyUndoAction GetPropertyChangedUndoAction(BaseZone targetZone,
                                                               DependencyProperty property,
                                                               object oldValue,
                                                               object newValue)
        {
            if (targetZone == null)
            {
                throw new ArgumentNullException("targetZone");
            }
            else if (property == null)
            {
                throw new ArgumentNullException("property");
            }

            // The values are converted to strings only when both are non-null and both are exactly
            // QAMChannel; a GetType comparison does not match subclasses.
            if(oldValue != null && newValue != null && oldValue.GetType() == typeof(QAMChannel) && newValue.GetType() == typeof(QAMChannel))
            {
                oldValue = oldValue.ToString();
                newValue = newValue.ToString();
            }

            IServiceProvider serviceProvider = this;
            IZoneNameResolver resolver = CurrentDesign;

            string s = resolver.GetPath(targetZone);

            PropertyUndoAction undoAction = new PropertyUndoAction(s,
                                                                   property,
                                                                   oldValue,
                                                                   newValue,
                                                                   serviceProvider);

            return undoAction;
        }

        /// <summary>
        /// Records one property change unless the manager is currently undoing or redoing, so
        /// replaying a change does not record it again. Changes whose old and new values are
        /// identical are also dropped.
        /// </summary>
        public void AddPropertyChangedUndoAction(BaseZone targetZone,
                                                 DependencyProperty property,
                                                 object oldValue,
                                                 object newValue)
        {
            if (UndoManager == null)
            {
                throw new InvalidOperationException("Unable to call undo, no undo manager selected.");
            }
            else if (targetZone == null)
            {
                throw new ArgumentNullException("targetZone");
            }
            else if (property == null)
            {
                throw new ArgumentNullException("property");
            }
            else if (UndoManager.IsUndoing ||
                     UndoManager.IsRedoing)
            {
                return;
            }

            PropertyUndoAction propertyAction = GetPropertyChangedUndoAction(targetZone, property, oldValue, newValue);

            if(propertyAction.AreOldAndNewValuesIdentical)
            {
                return;
            }

            AddUndo(propertyAction);
        }


        /// <summary>
        /// Table-zone actions are built with CurrentDesign as the name resolver and go through
        /// AddUndo, so they join any open batch.
        /// </summary>
        private void AddDistributeTableZoneColumnRowUndoAction(ColumnRowType type, TableZone zone)
        {
            IZoneNameResolver resolver = CurrentDesign;
            TableZoneDistributeColumnRowUndoAction undoAction = new TableZoneDistributeColumnRowUndoAction(type, zone, resolver);

            AddUndo(undoAction);
        }

        private void AddTableZoneEditUndoAction(TableZoneEditor editor)
        {
            IZoneNameResolver resolver = CurrentDesign;
            IServiceProvider serviceProvider = this;
            TableZoneEditorUndoAction undoAction = new TableZoneEditorUndoAction(editor, resolver, serviceProvider);

             AddUndo(undoAction);
        }

        /// <summary>
        /// A binding change is recorded as an ordinary property change, with the PropertyBinding as
        /// the new value.
        /// </summary>
        private IUndoAction GetPropertyBindingUndoAction(DependencyObject target,
                                                        DependencyProperty property,
                                                        object oldValue,
                                                        PropertyBinding newValue)
        {
          return  GetPropertyChangedUndoAction(target, property, oldValue, newValue);
        }

        /// <summary>
        /// Skipped while undoing or redoing. The BaseZone check means GetPropertyBindingUndoAction
        /// never hands a null to AddUndo, which would throw ArgumentNullException.
        /// </summary>
        private void AddPropertyBindingUndoAction(DependencyObject target,
                                                  DependencyProperty property,
                                                  object oldValue,
                                                  PropertyBinding newValue)
        {
            if (UndoManager.IsUndoing ||
                UndoManager.IsRedoing)
            {
                return;
            }

            if (target is BaseZone)
            {
                AddUndo(GetPropertyBindingUndoAction(target, property, oldValue, newValue));
            }
        }

        /// <summary>
        /// Visibility and lock changes are stored as boxed bools, and AddPropertyChangedUndoAction
        /// drops them when the old and new values are equal.
        /// </summary>
        private void AddZoneVisibleChangedUndoAction(BaseZone zone, bool oldValue, bool newValue)
        {
            AddPropertyChangedUndoAction(zone, BaseZone.VisibleProperty, oldValue, newValue);
        }

        private void AddZoneIsLockedChangedUndoAction(BaseZone zone, bool oldValue, bool newValue)
        {
            AddPropertyChangedUndoAction(zone, BaseZone.IsLockedProperty, oldValue, newValue);
        }

        /// <summary>
        /// The before and after cell serializations are captured by the caller; this method only
        /// wraps them with the resolver and the designer and records the result.
        /// </summary>
        public void AddTableZoneTableCellPropertyChangedUndoAction(TableZone tableZone, TableZoneTableCellPropertySerialization beforeSerialization, TableZoneTableCellPropertySerialization afterSerialization)
        {
            IZoneNameResolver resolver = CurrentDesign;
            IServiceProvider serviceProvider = this;
            TableZoneTableCellPropertyUndoAction undoAction = new TableZoneTableCellPropertyUndoAction(tableZone, 
                                                                                                        beforeSerialization,
                                                                                                        afterSerialization,
                                                                                                        resolver, 
                                                                                                        serviceProvider);

            AddUndo(undoAction);
        }

        /// <summary>
        /// These public events forward subscriptions to private backing events, which hold the
        /// handlers.
        /// </summary>
        public event EventHandler CurrentDesignChanged
        {
            add { _currentDesignChanged += value; }
            remove { _currentDesignChanged -= value; }
        }

        public event EventHandler DesignStateChanged
        {
            add { _designStateChanged += value; }
            remove { _designStateChanged -= value; }
        }

        public event EventHandler VisualTreeModified
        {
            add { _visualTreeModified += value; }
            remove { _visualTreeModified -= value; }
        }

        private event EventHandler _currentDesignChanged;

        private event EventHandler _designStateChanged;

	}

}
