/*
 * Holds part of the layout designer: its command list, a pluggable handler for opening source
 * files, and the routines that switch property editors on and off. The routines follow the value a
 * property wrapper now holds for image, shape, media and clock zones. Each enable-state routine
 * first resets the flags it owns and then turns some back on from the sender's value. That makes
 * the result depend only on the current value and not on earlier calls. The clock routines depend
 * on each other: the timer-mode handler reads the flag that the clock-mode handler sets. It also
 * declares the chart legend property wrappers and the designer's selection, thumbnail and undo
 * fields and events.
 */
using System;
using System.Collections.Generic;
using Daltemex.Data;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Design.Controls;
using Daltemex.Presentation.Zones;
using Daltemex.Presentation.Zones.Resources;
using Daltemex.Undo;

namespace Daltemex.Presentation.Design {
    internal sealed partial class LayoutDesigner : Daltemex.Presentation.Controls.IEffectManager, IRibbonZoneManager, IDesignSurfaceZoneManager, IServiceProvider, IDesignerManager, ITableEditorManager, ITimelineManager, ILayoutDesigner,
       IZoneActionManager, Daltemex.Presentation.Controls.IActionManager, IZoneArrangeManager, IZoneEditorManager, IZoneManager, IZonePropertyManager, Daltemex.Presentation.Controls.IPropertyManager {

        private const string ZonePasteFormat = "Daltemex.Presentation.Zone";

        #region Construction

        /// <summary>
        /// Null until InitializeCommands runs; the private setter means only this class can replace
        /// the list.
        /// </summary>
        public ICommandList Commands {
            get;
            private set;
        }

        /// <summary>
        /// Null until SetOpenSourceHandler is called, so callers must check it before invoking.
        /// </summary>
        internal Action<DataItemToModuleMap.OpenSourceFileTypes, string> OpenSourceHandler {
            get;
            private set;
        }

        /// <summary>
        /// Each call replaces any earlier handler rather than adding to it; passing null clears it.
        /// </summary>
        internal void SetOpenSourceHandler(Action<DataItemToModuleMap.OpenSourceFileTypes, string> action) {
            this.OpenSourceHandler = action;
        }

        private void InitializeCommands() {
            // The command list receives this designer, so commands can act through the manager
            // interfaces it implements.
            this.Commands = new CommandList(this);
        }

        public ZoneTextWrapper ZoneTextWrapper {
            get;
            private set;
        }

        #endregion

        #region Thumbnail

        private const string _thumbnailFolderStr = "ThumbnailFolder";
        /// <summary>
        /// Static, so one count is shared by every LayoutDesigner instance in the process, not kept
        /// per designer.
        /// </summary>
        private static int _thumbnailSnapShotsToProcess;

        private BackboneConnection _currentConnection;
        private Designer _currentDesign;
        private LayoutDesignerSettings _designerSettings;
        private DialogManager _dialogs;
        private ZoneCollection _selectedZones;
        private bool _selectionUpdateFromDesigner;
        private bool _selectionUpdateFromMainList;
        private bool _selectionUpdateFromTimelines;
        private Dictionary<BaseZone, double> _thumbnailZoneStates;
        private List<BaseZone> _thumbnailZonesToProcess;
        private List<BaseZone> _thumbnailZonesToReselect;

        /// <summary>
        /// All four flags start disabled, so when the sender is neither wrapper type, or its value
        /// is null, every image option stays off.
        /// </summary>
        private void CheckImageZoneEnabledStates(object sender, EventArgs e) {
            this._ImageZoneDataRangeEnabled.IsEnabled = false;
            this._ImageZoneFolderEnabled.IsEnabled = false;
            this._ImageZoneKenBurnEnabled.IsEnabled = false;
            this._ContentZoneAllowTransitionsBetween.IsEnabled = false;

            MultiplePropertyWrapper multiplePw = sender as MultiplePropertyWrapper;
            // A multi-selection whose Source property is file-typed enables only the folder
            // option; data range, Ken Burns and transitions stay off.
            if (multiplePw != null && multiplePw.Name == "Source" && multiplePw.PropertyType == PropertyType.File) {
                this._ImageZoneFolderEnabled.IsEnabled = true;
            } else {
                PropertyWrapper pw = sender as PropertyWrapper;
                if (pw != null && pw.Value != null) {
                    // The selector type picks the option: an ImageCellSelector enables data range
                    // and a GalleryMediaSelector enables folder, so at most one of the two is on.
                    this._ImageZoneDataRangeEnabled.IsEnabled = pw.Value is ImageCellSelector;
                    this._ImageZoneFolderEnabled.IsEnabled = pw.Value is GalleryMediaSelector;
                    // Ken Burns is offered whenever either selector is present, and is off for any
                    // other value type.
                    this._ImageZoneKenBurnEnabled.IsEnabled = this._ImageZoneDataRangeEnabled.IsEnabled || this._ImageZoneFolderEnabled.IsEnabled;
                    // If ken burns is enabled for this cell set, then allowTransitionBetween should always be disabled.
                    // Otherwise, it should be set to true
                    if (this._ImageZoneDataRangeEnabled.IsEnabled || this._ImageZoneFolderEnabled.IsEnabled) {
                        // With a selector present, transitions follow the Ken Burns-not-enabled
                        // flag. For example, if that flag is false, transitions become disabled.
                        this._ContentZoneAllowTransitionsBetween.IsEnabled = _ContentZoneKenBurnsIsNotEnabled.IsEnabled;
                    } else {
                        this._ContentZoneAllowTransitionsBetween.IsEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// The three shape flags always end disabled here; only the image data range and folder
        /// flags can be turned back on.
        /// </summary>
        private void CheckShapeZoneZoneEnabledStates(object sender, EventArgs e) {
            this._ShapeZoneBackgroundEnabled.IsEnabled = false;
            this._ShapeZoneRoundedCornersEnabled.IsEnabled = false;
            this._ShapeZoneCutoutBackgroundEnabled.IsEnabled = false;

            PropertyWrapper pw = sender as PropertyWrapper;
            // The selector-type test is the same as in CheckImageZoneEnabledStates, but Ken Burns
            // and transitions are left as they were.
            if (pw != null && pw.Value != null) {
                this._ImageZoneDataRangeEnabled.IsEnabled = pw.Value is ImageCellSelector;
                this._ImageZoneFolderEnabled.IsEnabled = pw.Value is GalleryMediaSelector;
            }
        }

        /// <summary>
        /// The count decides the path: zero or several selected zones enable every media option.
        /// Exactly one zone applies rules for its content type. A negative count leaves only the
        /// two resets below.
        /// </summary>
        private void CheckMediaZoneEnabledStates(int count) {
            // These two resets apply on every path, so a branch that does not set transitions
            // leaves them disabled.
            this._ContentZoneAllowTransitionsBetween.IsEnabled = false;
            this._ContentZoneKenBurnsIsNotEnabled.IsEnabled = true;
            if (count > 1 || count == 0) {
                this._MediaZoneRepeat.IsEnabled = true;
                this._MediaZoneMediaRenderer.IsEnabled = true;
                this._MediaZoneMediaPlayerType.IsEnabled = true;
                this._MediaZoneAudio.IsEnabled = true;
                this._MediaZoneBalance.IsEnabled = true;
                this._MediaZoneVideoSync.IsEnabled = true;
                this._ContentZoneAllowTransitionsBetween.IsEnabled = true;
            } else if (this.SelectedZones.Count > 0 && count == 1) {
                MediaZone mediaZone = this.SelectedZones[0] as MediaZone;
                if (mediaZone != null) {
                    // The checks are separate ifs, but a zone has one content type, so at most one
                    // branch runs.
                    if (mediaZone.CurrentContentType == MediaZone.ContentType.Web) {
                        // Web Zone
                        this._MediaZoneRepeat.IsEnabled = false;
                        this._MediaZoneMediaRenderer.IsEnabled = false;
                        this._MediaZoneMediaPlayerType.IsEnabled = false;
                        this._MediaZoneBalance.IsEnabled = false;
                        this._MediaZoneAudio.IsEnabled = false;
                        this._MediaZoneVideoSync.IsEnabled = false;
                        this._ContentZoneAllowTransitionsBetween.IsEnabled = true;
                    }
                    // The text branch does not touch transitions, so they stay disabled from the
                    // reset above. For example, one selected text zone gives repeat on, balance
                    // off and transitions off.
                    if (mediaZone.CurrentContentType == MediaZone.ContentType.Text) {
                        // Text Zone
                        this._MediaZoneRepeat.IsEnabled = true;
                        this._MediaZoneMediaRenderer.IsEnabled = true;
                        this._MediaZoneAudio.IsEnabled = true;
                        this._MediaZoneMediaPlayerType.IsEnabled = true;
                        this._MediaZoneBalance.IsEnabled = false; //Text Zone doesn't have audio controlls
                        this._MediaZoneVideoSync.IsEnabled = true;
                    }
                    if (mediaZone.CurrentContentType == MediaZone.ContentType.Media) {
                        // Media Zone with Audio And Video
                        this._MediaZoneRepeat.IsEnabled = true;
                        this._MediaZoneMediaRenderer.IsEnabled = true;
                        this._MediaZoneAudio.IsEnabled = true;
                        this._MediaZoneMediaPlayerType.IsEnabled = true;
                        // This changes the zone itself, not just the editor state: choosing LibVLC
                        // forces the renderer to VideoRenderer and locks the renderer editor.
                        if (mediaZone.MediaPlayerType == MediaPlayerTypes.LibVLC) {
                            //LibVlc doesn't support overlay renderer so we need to switch the renderer to video in case the was overlay before.
                            mediaZone.MediaRenderer = MediaRenderer.VideoRenderer;
                            this._MediaZoneMediaRenderer.IsEnabled = false;
                        } else {
                            this._MediaZoneMediaRenderer.IsEnabled = true;
                        }
                        // Balance is editable only with the MediaElement player; any other player
                        // type disables it.
                        this._MediaZoneBalance.IsEnabled = mediaZone.MediaPlayerType == MediaPlayerTypes.MediaElement ? true : false;
                        this._MediaZoneVideoSync.IsEnabled = true;
                        this._ContentZoneAllowTransitionsBetween.IsEnabled = true;
                    }
                    if (mediaZone.CurrentContentType == MediaZone.ContentType.Audio) {
                        // Media Audio
                        this._MediaZoneRepeat.IsEnabled = false;
                        this._MediaZoneMediaRenderer.IsEnabled = true;
                        // For audio, the player-type choice is offered only when VlcHelper reports
                        // VLC as installed.
                        this._MediaZoneMediaPlayerType.IsEnabled = VlcHelper.IsVlcInstalled();
                        this._MediaZoneAudio.IsEnabled = true;
                        this._MediaZoneBalance.IsEnabled = false;
                        this._MediaZoneVideoSync.IsEnabled = false;
                        this._ContentZoneAllowTransitionsBetween.IsEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// The sender is cast without a null check, so a sender that is not a PropertyWrapper would
        /// throw on the next line.
        /// </summary>
        private void ClockModeChanged(object sender, EventArgs e) {
            PropertyWrapper pw = sender as PropertyWrapper;
            object modeValue = pw.Value;
            // A cleared mode disables the timer, target date, start/stop and time option groups;
            // the clock type flag keeps its last value.
            if (modeValue == null) {
                this._ClockTimerModeEnabled.IsEnabled = false;
                this._ClockTimerTargetDateTime.IsEnabled = false;
                this._ClockTimerStartStopModeEnabled.IsEnabled = false;
                this._ClockTimeModeEnabled.IsEnabled = false;
                return;
            }
            ClockMode clockMode = (ClockMode)modeValue;
            // Timer mode selected
            bool timerMode = (clockMode == ClockMode.Timer || clockMode == ClockMode.TimerPastTarget);
            if (timerMode) {
                this._ClockType.IsEnabled = false;
            } else {
                this._ClockType.IsEnabled = true;
            }
            this._ClockTimerModeEnabled.IsEnabled = timerMode;
            this._ClockTimeModeEnabled.IsEnabled = !timerMode;
            // Target date and start/stop are set only when the stored timer-mode wrapper holds a
            // value; otherwise they keep their previous state.
            if (timerMode && this._ClockTimerModePw != null && this._ClockTimerModePw.Value != null) {
                // When switching to 'Timer' mode this will by default enabled the 'TargetDateTime' property
                TimerMode timerModeValue = (TimerMode)this._ClockTimerModePw.Value;
                // Stop enables the start/stop options and disables the target date, and every
                // other timer mode does the reverse, so exactly one of the pair is on.
                bool isStop = (timerModeValue == TimerMode.Stop);
                this._ClockTimerStartStopModeEnabled.IsEnabled = isStop;
                this._ClockTimerTargetDateTime.IsEnabled = !isStop;
            }
        }

        /// <summary>
        /// As in ClockModeChanged, the sender is cast without a null check.
        /// </summary>
        private void ClockTimerModeChanged(object sender, EventArgs e) {
            PropertyWrapper pw = sender as PropertyWrapper;
            object timerModeValue = pw.Value;
            if (timerModeValue == null) {
                // No mode selected
                this._ClockTimerModeEnabled.IsEnabled = false;
                this._ClockTimerTargetDateTime.IsEnabled = false;
                this._ClockTimerStartStopModeEnabled.IsEnabled = false;
                this._ClockTimeModeEnabled.IsEnabled = false;
                return;
            }
            TimerMode timerMode = (TimerMode)timerModeValue;
            // The choice rests on the timer-mode flag set by ClockModeChanged, so the clock mode
            // must be handled before this handler runs for the result to match it.
            if (this._ClockTimerModeEnabled.IsEnabled) {
                // Timer mode 
                bool isStop = (timerMode == TimerMode.Stop);
                this._ClockTimerStartStopModeEnabled.IsEnabled = isStop;
                this._ClockTimerTargetDateTime.IsEnabled = (!isStop);

                this._ClockTimeModeEnabled.IsEnabled = false;

                // Counting past the target is offered for every timer mode except Start.
                if (timerMode == TimerMode.Start) {
                    this._ClockCountPastTargetEnabled.IsEnabled = false;
                } else {
                    this._ClockCountPastTargetEnabled.IsEnabled = true;
                }
            } else {
                // Time Mode
                this._ClockTimerTargetDateTime.IsEnabled = false;
                this._ClockTimerStartStopModeEnabled.IsEnabled = false;
                this._ClockTimeModeEnabled.IsEnabled = true;
            }
        }

        /// <summary>
        /// The sender is cast without a null check here too.
        /// </summary>
        private void ClockTypeChanged(object sender, EventArgs e) {
            PropertyWrapper pw = sender as PropertyWrapper;
            object clockTypeValue = pw.Value;
            if (clockTypeValue == null) {
                this._ClockTypeEnabled_Analog.IsEnabled = false;
                this._clockType_CustomAnalog.IsEnabled = false;
                // With no clock type, fonts are enabled exactly when the wrapper itself is
                // disabled; the text flag keeps its earlier value on this path.
                this._FontsEnabled.IsEnabled = pw.Enabled ? false : true;
                this._clockType_CustomAnalog.IsEnabled = false;
                this._clockMode.IsEnabled = false;
                return;
            }
            ClockType clockType = (ClockType)clockTypeValue;
            bool isAnalog = clockType == ClockType.Analog;
            bool isCustomAnalog = (clockType == ClockType.CustomAnalog);
            // Text and Digital are both treated as text. Fonts and clock mode follow that test, so
            // they are off for Analog and CustomAnalog.
            bool isText = (clockType == ClockType.Text || clockType == ClockType.Digital);
            this._ClockTypeEnabled_Analog.IsEnabled = isAnalog;
            this._ClockTypeEnabled_Text.IsEnabled = isText;
            this._FontsEnabled.IsEnabled = isText;
            this._clockMode.IsEnabled = isText;
            this._clockType_CustomAnalog.IsEnabled = isCustomAnalog;
        }

        /// <summary>
        /// Makes four wrappers in the Legend group, each with the same steps: take the property's
        /// Name, then append suffixes to get its resource keys.
        /// </summary>
        private void CreateChartLegendProperties() {
            // Create the palette and update the data
            String propertyName = ChartLegendZone.PaletteProperty.Name;
            // The display-name key is the property name plus "CLZ". For example, a property named
            // "Palette" would look up "PaletteCLZ".
            String displayName = ZoneResourcesHelper.GetPropertyString(propertyName + "CLZ");
            // The description key adds "CLZDescription", so it cannot clash with the display-name
            // key of the same property.
            String description = ZoneResourcesHelper.GetPropertyDescritpionString(propertyName + "CLZDescription");
            this.CreatePropertyWrapper(displayName, description, ChartLegendZone.PaletteProperty, PropertyGroup.Legend);
            // Create The Chart legend Key Style
            propertyName = ChartLegendZone.KeyStyleProperty.Name;
            displayName = ZoneResourcesHelper.GetPropertyString(propertyName + "CLZ");
            description = ZoneResourcesHelper.GetPropertyDescritpionString(propertyName + "CLZDescription");
            this.CreatePropertyWrapper(displayName, description, ChartLegendZone.KeyStyleProperty, PropertyGroup.Legend);
            // Create The Chart legend Key Size
            propertyName = ChartLegendZone.KeySizeProperty.Name;
            displayName = ZoneResourcesHelper.GetPropertyString(propertyName + "CLZ");
            description = ZoneResourcesHelper.GetPropertyDescritpionString(propertyName + "CLZDescription");
            this.CreatePropertyWrapper(displayName, description, ChartLegendZone.KeySizeProperty, PropertyGroup.Legend);
            // Create The Chart legend Orientation
            propertyName = ChartLegendZone.OrientationProperty.Name;
            displayName = ZoneResourcesHelper.GetPropertyString(propertyName + "CLZ");
            description = ZoneResourcesHelper.GetPropertyDescritpionString(propertyName + "CLZDescription");
            this.CreatePropertyWrapper(displayName, description, ChartLegendZone.OrientationProperty, PropertyGroup.Legend);
        }
        #endregion

        #region Fields
        private TableZoneEditor _TableZoneEditor;
        private DocumentZoneEditor _TextZoneEditor;
        private IServiceProvider _ZoneServices;
        private MultiplePropertyWrapper _sourceWrapper;
        /// <summary>
        /// Holds the timer-mode wrapper that ClockModeChanged reads; while it is null, switching to
        /// timer mode leaves target date and start/stop unchanged.
        /// </summary>
        private PropertyWrapper _ClockTimerModePw;
        private List<IUndoAction> _UpdateList;
        private BaseZone[] _webZones;
        private bool _IgnoreAddUndo;
        #endregion

        #region Events
        /// <summary>
        /// The SelectedAmbientDataSourceChanged event occurs whenever the currently selected context has changed.
        /// </summary>
        public event EventHandler SelectedAmbientDataSourceChanged;
        /// <summary>
        /// The SelectionChanged occurs whenever the SelectedZones collection has changed.
        /// </summary>
        public event EventHandler SelectionChanged;
        /// <summary>
        /// The ControlsPropertyChanged even occurs whenever we recieve a property changed event
        /// form one of the controls on the designer workspace.
        /// </summary>
        public event EventHandler ControlsPropertyChanged;
        /// <summary>
        /// When the zone editor button is pressed this is raised.
        /// </summary>
        public event EventHandler EditZoneClicked;
        /// <summary>
        /// When a zone has been added to the design surface, this event is raised.
        /// </summary>
        public event EventHandler<ZoneEventArgs> ZoneAdded;
        /// <summary>
        /// Raised when a property with a PropertyType changes, this can be an add, update or a remvoe event
        /// </summary>
        public event EventHandler<PropertyTypeChangedEventArgs> PropertyTypeChanged;
        #endregion

        #region IPropertyManager

        /// <summary>
        /// Occurs when a property source value is changed.
        /// </summary>
        public event EventHandler PropertySourceChanged;
        #endregion
    }
}
