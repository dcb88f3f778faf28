/*
 * Builds, shows and applies a modal property dialog for one or more selected playlists.
 * PlaylistDialogManager creates one PlaylistProperty editor per setting, and each editor registers
 * itself in a shared list. It then sorts the editors into tabs through PlayerGroupDescription,
 * shows a PropertyWindow, and commits every editor only when OK is pressed. Each editor loads the
 * value that all selected items share, or a blank when they differ. After every change it re-runs
 * enable and disable rules that find sibling editors through the shared list, so the order of
 * construction and of the first refresh decides the starting states. A stack of windows makes each
 * nested dialog owned by the window below it.
 */
namespace Daltemex.Playlists.Builder
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Threading;
    using System.Xml.Serialization;
    using Daltemex.Controls;
    using Daltemex.Data;
    using Daltemex.Module;
    using Daltemex.Presentation;
    using Daltemex.Presentation.Controls;
    using Daltemex.Presentation.Playlists;
    using Daltemex.Presentation.Transitions;
    using Daltemex.Presentation.Zones;
    using Daltemex.Presentation.Zones.Resources;
    using System.Windows.Controls.Primitives;
    using System.Windows.Resources;

    /// <summary>
    /// This is the property dialog shown for Playlist.
    /// </summary>
    public sealed class PlaylistDialogManager
    {
        #region Nested Types

        /// <summary>
        /// Tells the grouped ListCollectionView which tab each property row belongs to. The view
        /// calls GroupNameFromItem once per item. SetupDialogGroups fills GroupNames before the
        /// view uses it, so the tab family, gallery or standard, is already fixed when items are
        /// grouped.
        /// </summary>
        private sealed class PlayerGroupDescription : GroupDescription
        {
            #region Public Methods

            /// <summary>
            /// Maps each setting to a tab. Group names that depend on the playlist kind check
            /// GroupNames, so gallery dialogs get gallery tabs. Items that are not PlaylistProperty
            /// go under Metadata.
            /// </summary>
            public override object GroupNameFromItem(object item, int level, CultureInfo culture)
            {
                // A plain cast would throw for other row types. The as-cast turns them into null
                // so they can be sent to the Metadata group instead.
                var percentItem = item as PlaylistProperty;

                if (percentItem == null)
                {
                    return MetadataHeaderTemplateSelector.GroupName.Metadata;
                }

                // Any setting not listed falls to the default branch. That includes Name,
                // PlayListType, LogContent, EvaluteUpcoming, DataTrigger, GalleryDataFolder and
                // OverrideLinkedProperties, so they share the main playlist tab.
                switch (percentItem.Setting)
                {
                    case ResourceEnums.PlaylistSettings.PlaylistSyncing:
                    case ResourceEnums.PlaylistSettings.GalleryTransitionIn:
                    case ResourceEnums.PlaylistSettings.GalleryEffects:
                    case ResourceEnums.PlaylistSettings.ChildDuration:
                    case ResourceEnums.PlaylistSettings.ChildRules:
                    case ResourceEnums.PlaylistSettings.MediaRenderer:
                    case ResourceEnums.PlaylistSettings.GalleryPDFPageInterval:
                    case ResourceEnums.PlaylistSettings.MediaPlayerType:
                        // Example: in a gallery dialog GroupNames holds GalleryItemSettingsTab, so
                        // ChildDuration lands there. In a standard dialog the same setting goes to
                        // TimeDrivenTab.
                        return GroupNames.Contains(Properties.Resources.GalleryItemSettingsTab) ? 
                                Properties.Resources.GalleryItemSettingsTab :
                                Properties.Resources.TimeDrivenTab;

                    case ResourceEnums.PlaylistSettings.DataDrivenDataSource:
                    case ResourceEnums.PlaylistSettings.InterruptionMode:
                    case ResourceEnums.PlaylistSettings.InactivityTimeout:
                    case ResourceEnums.PlaylistSettings.MinimumPlayDuration:
                        // Only standard dialogs register DataDrivenTab. These four editors are
                        // created only when the selection holds no gallery playlist, so they never
                        // need a gallery fallback.
                        return Properties.Resources.DataDrivenTab;

                    case ResourceEnums.PlaylistSettings.PlaybackMode:
                    case ResourceEnums.PlaylistSettings.PlaybackCycle:
                    case ResourceEnums.PlaylistSettings.PlaybackItemCount:
                    case ResourceEnums.PlaylistSettings.ApplyRuleMode:
                    case ResourceEnums.PlaylistSettings.Rule:
                    case ResourceEnums.PlaylistSettings.PlaybackDurationOverride:
                    case ResourceEnums.PlaylistSettings.PlaybackWeightIsEnabled:
                    case ResourceEnums.PlaylistSettings.EnablePlaylistRulesForImport:
                    case ResourceEnums.PlaylistSettings.GalleryPlaybackMode:
                        // PlaybackSettingsTab is registered for both gallery and standard dialogs,
                        // so this branch needs no GroupNames check.
                        return Properties.Resources.PlaybackSettingsTab;

                    case ResourceEnums.PlaylistSettings.AudioVolume:
                    case ResourceEnums.PlaylistSettings.AudioBalance:
                    case ResourceEnums.PlaylistSettings.AudioMute:
                        // AudioTab is registered only for gallery dialogs, and the three audio
                        // editors are created only in that case.
                        return Properties.Resources.AudioTab;

                    default:
                        // The fallback tab name must match one of the names SetupDialogGroups
                        // registered. Otherwise the row would form a group of its own.
                        return GroupNames.Contains(Properties.Resources.GalleryPlaylistTab) ? 
                            Properties.Resources.GalleryPlaylistTab :
                            Properties.Resources.Playlist;
                }
            }

            #endregion
        }

        /// <summary>
        /// One editable row bound to a single setting across every selected playlist.
        /// GetSourceValue loads the value, CommitSourceValue writes it back to each item, and
        /// OnValueChanged triggers RefreshStates. RefreshStates changes IsEnabled on the other
        /// editors, which it finds by setting in the shared _Editors list.
        /// </summary>
        private sealed class PlaylistProperty : EditPropertyItem
        {
            #region Fields

            /// <summary>
            /// The same list instance is held by the manager and by every editor of one dialog.
            /// Lookups scan it in insertion order and stop at the first editor with a matching
            /// setting.
            /// </summary>
            private List<EditPropertyItem> _Editors;
            /// <summary>
            /// True when any selected playlist is linked. The override editor is always built with
            /// true here. When set, an editor starts disabled until the override rules run.
            /// </summary>
            private bool _IsLinkedPlaylist;
            /// <summary>
            /// Set by the caller for the whole dialog. It blocks name editing and gates the
            /// import-rules logic.
            /// </summary>
            private bool _IsRoot;
            /// <summary>
            /// Starts with the caller's value. Only CheckPlayPlayType changes it afterwards, and
            /// only on this instance, which is the play type editor when the dialog is for the
            /// root.
            /// </summary>
            private bool _RootIsDataDriven;
            /// <summary>
            /// True only when every selected playlist is LayoutControl. It only chooses the play
            /// type template.
            /// </summary>
            private bool _OORPlaylist;
            /// <summary>
            /// The backbone connection used to resolve data pointers for location checks.
            /// </summary>
            private BackboneConnection _RemoteServer;
            /// <summary>
            /// The selection the editor reads from and writes to. Every read uses First() as the
            /// reference value.
            /// </summary>
            private IEnumerable<PlayItem> _SelectedItems;
            /// <summary>
            /// The parent of the first selected item. Every parent-type test uses it for the whole
            /// selection.
            /// </summary>
            private Playlist _ParentPlaylist;
            private static bool resettingPlaybackCycle;

            #endregion

            #region Events

            /// <summary>
            /// Raised after the base change handling and before RefreshStates, so subscribers see
            /// the new value while sibling states are still the old ones.
            /// </summary>
            public event EventHandler ValueChanged;

            #endregion

            #region Public Properties

            /// <summary>
            /// Fixed at construction. GetEditor, GetEditorValue, SetEditorState and SetEditorValue
            /// all match editors by this key.
            /// </summary>
            public ResourceEnums.PlaylistSettings Setting { get; private set; }

            #endregion

            #region Public Constructor

            /// <summary>
            /// Builds one editor for a single setting across all selected playlists and registers
            /// it in allEditors. The shared list is how editors find one another. selectedItems
            /// must not be empty, because First() is read at once.
            /// </summary>
            public PlaylistProperty(IEnumerable<PlayItem> selectedItems, ResourceEnums.PlaylistSettings setting, List<EditPropertyItem> allEditors, BackboneConnection remoteServer ,  bool isRoot, bool dataDriven, bool isLinked, bool oorPlaylist)
                : base()
            {
                this._SelectedItems = selectedItems;
                this._Editors = allEditors;
                this.Setting = setting;
                this._RemoteServer = remoteServer;
                this._IsRoot = isRoot;
                this._RootIsDataDriven = dataDriven;
                this._IsLinkedPlaylist = isLinked;
                this._OORPlaylist = oorPlaylist;
                // Enumerable.First throws InvalidOperationException on an empty sequence. So the
                // constructor, like every reader below, needs at least one selected item.
                this._ParentPlaylist =  selectedItems.First().ParentPlaylist;

                // A setting with no case here, such as PlayDuration, gets no label and no editor
                // template.
                switch (setting)
                {
                    case ResourceEnums.PlaylistSettings.Name:
                        this.Name = Daltemex.Playlists.Builder.Properties.Resources.Name;
                        // The as-cast yields null when the resource is not a DataTemplate. The row
                        // then has no editor template.
                        this.Editor = ResourceHelper.Resources["NameEditor"] as DataTemplate;
                        break;

                    case ResourceEnums.PlaylistSettings.PlayListType:
                        this.Name = Daltemex.Playlists.Builder.Properties.Resources.PlaylistType;
                        // An all-LayoutControl selection gets its own type template. A mixed
                        // selection uses the normal one.
                        if (_OORPlaylist)
                        {
                            this.Editor = ResourceHelper.Resources["OORPlaylistTypeEditor"] as DataTemplate;
                        }
                        else
                        {
                            this.Editor = ResourceHelper.Resources["PlaylistTypeEditor"] as DataTemplate;
                        }
                        break;

                    case ResourceEnums.PlaylistSettings.LogContent:
                        // LogContent, the audio settings, the media settings, effects and the PDF
                        // interval take their labels from the zone property strings. The other
                        // settings use the builder's own resources.
                        this.Name = ZoneResourcesHelper.GetPropertyString(ZonePropertyEnum.LogContent);
                        this.Editor = ResourceHelper.Resources["BooleanEditor"] as DataTemplate;
                        break;

                    case ResourceEnums.PlaylistSettings.PlaylistSyncing:
                        this.Name = Daltemex.Playlists.Builder.Properties.Resources.PlaylistSyncing;
                        this.Editor = ResourceHelper.Resources["BooleanEditor"] as DataTemplate;
                        break;

                    case ResourceEnums.PlaylistSettings.EvaluteUpcoming:
                        this.Name = Daltemex.Playlists.Builder.Properties.Resources.EvaluateUpcoming;
                        this.Editor = ResourceHelper.Resources["EvaluateTypeEditor"] as DataTemplate;
                        break;
                    
                    case ResourceEnums.PlaylistSettings.PlaybackDurationOverride:
                        this.Name = Daltemex.Playlists.Builder.Properties.Resources.PlaybackDurationOverride;
                        this.Editor = ResourceHelper.Resources["BooleanEditor"] as DataTemplate;
                        break;

                    case ResourceEnums.PlaylistSettings.PlaybackWeightIsEnabled:
                        this.Name = Daltemex.Playlists.Builder.Properties.Resources.PlaybackWeightOverride;
                        this.Editor = ResourceHelper.Resources["BooleanEditor"] as DataTemplate;
                        break;

                    case ResourceEnums.PlaylistSettings.PlaybackMode:
                        this.Name = Daltemex.Playlists.Builder.Properties.Resources.PlaybackMode;
                        this.Editor = ResourceHelper.Resources["PlaybackModeTypeEditor"] as DataTemplate;
                        break;

                    case ResourceEnums.PlaylistSettings.PlaybackCycle:
                        this.Name = Daltemex.Playlists.Builder.Properties.Resources.PlaybackCycle;
                        this.Editor = ResourceHelper.Resources["PlaybackCycleTypeEditor"] as DataTemplate;
                        break;

                    case ResourceEnums.PlaylistSettings.PlaybackItemCount:
                        this.Name = Daltemex.Playlists.Builder.Properties.Resources.PlaybackItemsToPlay;
                        // The item count uses the one-to-max numeric editor. Its value comes back
                        // as a double, which is why CommitSourceValue unboxes a double.
                        this.Editor = ResourceHelper.Resources["OneToMaxTypeEditor"] as DataTemplate;
                        break;

                    case ResourceEnums.PlaylistSettings.EnablePlaylistRulesForImport:
                        this.Name = Daltemex.Playlists.Builder.Properties.Resources.EnablePlaylistRulesForImport;
                        this.Editor = ResourceHelper.Resources["BooleanEditor"] as DataTemplate;
                        break;

                    case ResourceEnums.PlaylistSettings.ApplyRuleMode:
                        this.Name = Daltemex.Playlists.Builder.Properties.Resources.RuleApplied;
                        this.Editor = ResourceHelper.Resources["RuleTypeEditor"] as DataTemplate;
                        break;

                    case ResourceEnums.PlaylistSettings.Rule:
                        this.Name = Daltemex.Playlists.Builder.Properties.Resources.ItemsRule;
                        this.Editor = ResourceHelper.Resources["RuleEditor"] as DataTemplate;
                        break;

                    case ResourceEnums.PlaylistSettings.ChildDuration:
                        this.Name = Daltemex.Playlists.Builder.Properties.Resources.ImageDuration;
                        // ChildDuration, InactivityTimeout, MinimumPlayDuration and
                        // GalleryPDFPageInterval all share TimeSpanEditor. So their values reach
                        // CommitSourceValue as TimeSpan.
                        this.Editor = ResourceHelper.Resources["TimeSpanEditor"] as DataTemplate;
                        break;

                    case ResourceEnums.PlaylistSettings.ChildRules:
                        // The label follows the first selected item only. In a selection that
                        // mixes gallery and standard playlists, the first item picks the wording.
                        if ((selectedItems.First() as Playlist).IsGalleryPlaylist)
                        {
                            this.Name = Daltemex.Playlists.Builder.Properties.Resources.GalleryItemsRule;
                        }
                        else
                        {
                        this.Name = Daltemex.Playlists.Builder.Properties.Resources.ItemPlaybackRule;
                        }
                        this.Editor = ResourceHelper.Resources["RuleEditor"] as DataTemplate;
                        break;

                    case ResourceEnums.PlaylistSettings.DataDrivenDataSource:
                        this.Name = Daltemex.Playlists.Builder.Properties.Resources.ItemDataSource;
                        this.Editor = ResourceHelper.Resources["DataDrivenSourceEditor"] as DataTemplate;
                        break;

                    case ResourceEnums.PlaylistSettings.DataTrigger:
                        this.Name = Daltemex.Playlists.Builder.Properties.Resources.DataTriggerValue;
                        // The data trigger value is edited as free text with the same template as
                        // the name.
                        this.Editor = ResourceHelper.Resources["NameEditor"] as DataTemplate;
                        break;

                    case ResourceEnums.PlaylistSettings.InterruptionMode:
                        this.Name = Daltemex.Playlists.Builder.Properties.Resources.InterruptionMode;
                        this.Editor = ResourceHelper.Resources["InterruptionModeEditor"] as DataTemplate;
                        break;

                    case ResourceEnums.PlaylistSettings.InactivityTimeout:
                        this.Name = Daltemex.Playlists.Builder.Properties.Resources.InactivityTimeout;
                        this.Editor = ResourceHelper.Resources["TimeSpanEditor"] as DataTemplate;
                        break;

                    case ResourceEnums.PlaylistSettings.MinimumPlayDuration:
                        this.Name = Daltemex.Playlists.Builder.Properties.Resources.MinimumImageDuration;
                        this.Editor = ResourceHelper.Resources["TimeSpanEditor"] as DataTemplate;
                        break;

                    case ResourceEnums.PlaylistSettings.GalleryDataFolder:
                        this.Name = Daltemex.Playlists.Builder.Properties.Resources.Source;
                        this.Editor = ResourceHelper.Resources["GallerySourceEditor"] as DataTemplate;
                        break;

                    case ResourceEnums.PlaylistSettings.GalleryPlaybackMode:
                        // The same label as PlaybackMode, but with a gallery-specific template.
                        // Both settings read and write the same PlayBackMode property.
                        this.Name = Daltemex.Playlists.Builder.Properties.Resources.PlaybackMode;
                        this.Editor = ResourceHelper.Resources["GalleryModeEditor"] as DataTemplate;
                        break;

                    case ResourceEnums.PlaylistSettings.OverrideLinkedProperties:
                        this.Name = Daltemex.Playlists.Builder.Properties.Resources.OverrideLinkedProperties;
                        this.Editor = ResourceHelper.Resources["BooleanEditor"] as DataTemplate;
                        break;

                    case ResourceEnums.PlaylistSettings.AudioVolume:
                        this.Name = ZoneResourcesHelper.GetPropertyString(ZonePropertyEnum.Volume);
                        this.Editor = ResourceHelper.Resources["VolumeEditor"] as DataTemplate;
                        break;

                    case ResourceEnums.PlaylistSettings.AudioMute:
                        this.Name = ZoneResourcesHelper.GetPropertyString(ZonePropertyEnum.AudioMute);
                        this.Editor = ResourceHelper.Resources["BooleanEditor"] as DataTemplate;
                        break;

                    case ResourceEnums.PlaylistSettings.AudioBalance:
                        this.Name = ZoneResourcesHelper.GetPropertyString(ZonePropertyEnum.AudioBalance);
                        this.Editor = ResourceHelper.Resources["BalanceEditor"] as DataTemplate;
                        break;

                    case ResourceEnums.PlaylistSettings.MediaPlayerType:
                        this.Name = ZoneResourcesHelper.GetPropertyString(ZonePropertyEnum.MediaPlayerType);
                        this.Editor = ResourceHelper.Resources["MediaPlayerTypeEditor"] as DataTemplate;
                        break;

                    case ResourceEnums.PlaylistSettings.MediaRenderer:
                        this.Name = ZoneResourcesHelper.GetPropertyString(ZonePropertyEnum.MediaRenderer);
                        // The template key for the renderer differs from the setting name, so a
                        // rename must change both the setting case and this key.
                        this.Editor = ResourceHelper.Resources["MediaRenderTypeEditor"] as DataTemplate;
                        break;


                    case ResourceEnums.PlaylistSettings.GalleryTransitionIn:
                        this.Name = Daltemex.Playlists.Builder.Properties.Resources.TransitionIn;
                        this.Editor = ResourceHelper.Resources["TransitionsEditor"] as DataTemplate;
                        break;

                    case ResourceEnums.PlaylistSettings.GalleryEffects:
                        this.Name = ZoneResourcesHelper.GetPropertyString(ZonePropertyEnum.Effects);
                        this.Editor = ResourceHelper.Resources["EffectsEditor"] as DataTemplate;
                        break;

                    case ResourceEnums.PlaylistSettings.GalleryPDFPageInterval:
                        this.Name = ZoneResourcesHelper.GetPropertyString(ZonePropertyEnum.GalleryPDFPageInterval);
                        this.Editor = ResourceHelper.Resources["TimeSpanEditor"] as DataTemplate;
                        break;
                }

                // Initialize is expected to read the source value through GetSourceValue, so every
                // field it uses must already be set above.
                base.Initialize();

                // Registered before the initial state is set, because SetEditorState looks the
                // editor up in this list.
                allEditors.Add(this);

                // The minimum play duration starts disabled. CheckPlayPlayType enables it later
                // when the data-driven conditions hold.
                if (setting == ResourceEnums.PlaylistSettings.MinimumPlayDuration)
                {
                    this.SetInitialEditorState(allEditors, setting, false);
                }
                else
                {
                    // Editors of linked playlists start disabled until the override checkbox
                    // re-enables them.
                    this.SetInitialEditorState(allEditors, setting, !_IsLinkedPlaylist);
                }
            }

            #endregion

            #region Public Methods

            /// <summary>
            /// Gets the value of the editor assigned to a playlist setting.
            /// </summary>
            public static Object GetEditorValue(IEnumerable<EditPropertyItem> properties, ResourceEnums.PlaylistSettings setting)
            {
                // A linear scan. It returns null both when the editor is absent from this dialog
                // and when its value is blank because the selection is mixed, so callers cannot
                // tell the two apart.
                foreach (EditPropertyItem temp in properties)
                {
                    PlaylistProperty property = temp as PlaylistProperty;

                    if (property != null && property.Setting == setting)
                    {
                        return property.Value;
                    }
                }

                return null;
            }

            /// <summary>
            /// Like GetEditorValue but returns the editor itself, so callers can also read
            /// IsEnabled. It returns null when the dialog did not create that setting.
            /// </summary>
            public static PlaylistProperty GetEditor(IEnumerable<EditPropertyItem> properties, ResourceEnums.PlaylistSettings setting)
            {
                foreach (EditPropertyItem temp in properties)
                {
                    PlaylistProperty property = temp as PlaylistProperty;

                    if (property != null && property.Setting == setting)
                    {
                        return property;
                    }
                }

                return null;
            }

            /// <summary>
            /// Re-applies the enable/disable rules that depend on this editor's setting. It runs on
            /// every value change and once after all editors are built.
            /// </summary>
            public void RefreshStates()
            {
                // Settings without a case here, such as Rule, ChildDuration or the audio settings,
                // change no other editor when edited.
                switch (this.Setting)
                {
                    case ResourceEnums.PlaylistSettings.Name:
                        // This runs again in the first refresh pass, after SetInitialEditorState,
                        // so the root name stays disabled whatever the linked flag gave it.
                        SetEditorState(_Editors, ResourceEnums.PlaylistSettings.Name, !_IsRoot);
                        break;

                    case ResourceEnums.PlaylistSettings.PlayListType:
                        // A mixed play type selection leaves Value null. Skipping the check keeps
                        // all dependent editors as they were.
                        if (this.Value != null)
                        {
                            CheckPlayPlayType( this.Value );
                        }
                        break;

                    case ResourceEnums.PlaylistSettings.EnablePlaylistRulesForImport:

                        // Only root dialogs create this editor, so in practice only root dialogs
                        // reach the inner branch.
                        if ( _IsRoot)
                        {
                            // Checked: cycle and rule rules are re-evaluated normally. Unchecked:
                            // RootEditorDisable locks Rule, ApplyRuleMode, PlaybackCycle and
                            // PlaybackItemCount.
                            if ((bool) this.Value)
                            {
                                CheckPlaybackCycle();
                                CheckRuleMode();
                            }
                            else
                            {
                                RootEditorDisable();
                            }
                        }
                        break;

                    case ResourceEnums.PlaylistSettings.OverrideLinkedProperties:
                        // The override editor exists only for non-root linked selections, so this
                        // guard matches where it is created.
                        if (!_IsRoot)
                        {
                            CheckOverrideSettings();
                        }
                        break;

                    case ResourceEnums.PlaylistSettings.PlaybackMode:
                    case ResourceEnums.PlaylistSettings.PlaybackCycle:
                    case ResourceEnums.PlaylistSettings.GalleryPlaybackMode:
                        // Each of the three playback inputs leads to the same recomputation of
                        // cycle, item count, child rules and child duration.
                        CheckPlaybackCycle();
                        break;

                    case ResourceEnums.PlaylistSettings.PlaybackItemCount:
                        CheckPlaybackItemCount();
                        break;

                    case ResourceEnums.PlaylistSettings.InterruptionMode:
                        object Value = null;

                        // Read through the shared list rather than this.Value. The result is the
                        // same editor's value, or null when the interrupt modes are mixed.
                        Value = GetEditorValue(_Editors, ResourceEnums.PlaylistSettings.InterruptionMode);

                        // The minimum duration is enabled only for the PlayLo interrupt mode. Note
                        // that CheckPlayPlayType also sets this editor with a different condition;
                        // whichever runs last wins.
                        SetEditorState(_Editors, ResourceEnums.PlaylistSettings.MinimumPlayDuration, Value != null && (int) Value == (int) Playlist.InterruptPlayback.PlayLo);

                        break;
                    case ResourceEnums.PlaylistSettings.ApplyRuleMode:
                        CheckRuleMode();
                        break;
                    case ResourceEnums.PlaylistSettings.MediaPlayerType:

                        // A blank (mixed) value counts as not Native. This editor exists only for
                        // gallery playlists, together with MediaRenderer.
                        object index = GetEditorValue(_Editors, ResourceEnums.PlaylistSettings.MediaPlayerType);

                        if (index != null && (int)index == (int)MediaPlayerTypes.Native)
                        {
                            // The Native player supports only the Native renderer, so that
                            // renderer is forced and then locked.
                            SetEditorValue(_Editors, ResourceEnums.PlaylistSettings.MediaRenderer, (int)MediaRenderer.Native);
                            // Setting the renderer's value raises its OnValueChanged.
                            // RefreshStates has no MediaRenderer case, so the cascade stops there.
                            SetEditorState(_Editors, ResourceEnums.PlaylistSettings.MediaRenderer, false);
                        }
                        else
                        {
                            // Any other player type, or a mixed one, unlocks the renderer but
                            // keeps whatever value it holds.
                            SetEditorState(_Editors, ResourceEnums.PlaylistSettings.MediaRenderer, true);
                        }


                        break;
                }
            }

            #endregion

            #region Protected Methods

            /// <summary>
            /// Writes the edited value to every selected item. Most branches swallow cast failures,
            /// so a blank mixed value (null) leaves the items unchanged. The TimeSpan settings have
            /// no try block and can throw.
            /// </summary>
            protected override void CommitSourceValue(object value)
            {
                // Called once per editor when OK is pressed, through Commit in CommitAllChanges.
                // Cases run independently, so one editor's failure does not stop the others.
                switch (Setting)
                {
                    case ResourceEnums.PlaylistSettings.Name:
                        try
                        {
                            // An explicit string cast of a non-string throws into the empty catch,
                            // which leaves all names as they were.
                            string str = (string) value;

                            // Example: three items with different names show a blank editor. If it
                            // is left blank, each item keeps its own name instead of all getting
                            // "".
                            if (!string.IsNullOrEmpty(str))
                            {
                                foreach (var playItem in _SelectedItems)
                                {
                                    playItem.Name = str;
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                        break;

                    case ResourceEnums.PlaylistSettings.PlayListType:

                        try
                        {
                            // Mixed play types leave value null. Unboxing null to int throws, the
                            // catch absorbs it, and no item's type changes.
                            int index = (int) value;

                            foreach (var playItem in _SelectedItems)
                            {
                                // PlayType is written on the PlayItem itself, so no Playlist cast
                                // is needed in this case.
                                playItem.PlayType = (PlaylistType) index;
                            }
                        }
                        catch (Exception)
                        {
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.LogContent:

                        try
                        {
                            // The as Playlist conversion gives null for an item that is not a
                            // Playlist. The property write then throws inside the try, so items
                            // after it in the loop are left unchanged.
                            bool index = (bool) value;

                            foreach (var playItem in _SelectedItems)
                            {
                                ( playItem as Playlist ).LogChildContent = index;
                            }
                        }
                        catch (Exception)
                        {
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.PlaylistSyncing:

                        try
                        {
                            bool index = (bool)value;

                            foreach (var playItem in _SelectedItems)
                            {
                                (playItem as Playlist).Syncing = index;
                            }
                        }

                        catch (Exception)
                        {
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.PlaybackDurationOverride:
                        try
                        {
                            bool index = (bool)value;

                            foreach (var playItem in _SelectedItems)
                            {
                                (playItem as Playlist).PlaybackDurationOverride = index;
                            }
                        }

                        catch (Exception)
                        {
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.PlaybackWeightIsEnabled:
                        try
                        {
                            bool index = (bool)value;

                            foreach (var playItem in _SelectedItems)
                            {
                                (playItem as Playlist).PlaybackWeightIsEnabled = index;
                            }
                        }

                        catch (Exception)
                        {
                        }

                        break;
                    case ResourceEnums.PlaylistSettings.EvaluteUpcoming:

                        // A mixed look-ahead count arrives as null and is skipped before the
                        // double unbox.
                        if (value == null) break;

                        // Numeric editors deliver double; the count is truncated to int. For
                        // example, 3.7 is stored as 3.
                        double itemCount = (double)value;

                        foreach (var playItem in _SelectedItems)
                        {
                            ((Playlist)playItem).LookAheadItemCount = (int)itemCount;
                        }

                        break;
                    case ResourceEnums.PlaylistSettings.EnablePlaylistRulesForImport:

                        // This checkbox writes the same OverrideLinkProperties flag as
                        // OverrideLinkedProperties.
                        bool overrideProperties = (bool)value;

                        // This case has no null check or try block, so it relies on the editor
                        // always holding a bool when OK is pressed.
                        foreach (var playItem in _SelectedItems)
                        {
                            (playItem as Playlist).OverrideLinkProperties = overrideProperties;
                        }

                        break;
                    // The gallery mode falls through, so gallery and standard editors write the
                    // same PlayBackMode property.
                    case ResourceEnums.PlaylistSettings.GalleryPlaybackMode:

                    case ResourceEnums.PlaylistSettings.PlaybackMode:
                        try
                        {
                            int playbackMode = (int)value;

                            foreach (var playItem in _SelectedItems)
                            {
                                (playItem as Playlist).PlayBackMode = (PlaylistModeType)playbackMode;
                            }
                        }
                        catch (Exception)
                        {

                        }
                        break;

                    case ResourceEnums.PlaylistSettings.PlaybackCycle:
                        try
                        {
                            // The cycle arrives as a boxed int from the enum editor and is cast
                            // back to PlaylistItemCycleType.
                            int playbackCycle = (int)value;

                            foreach (var playItem in _SelectedItems)
                            {
                                (playItem as Playlist).PlayBackCycle = (PlaylistItemCycleType)playbackCycle;
                            }
                        }
                        catch (Exception)
                        {
                        }
                        break;
                    case ResourceEnums.PlaylistSettings.PlaybackItemCount:

                        if (value == null) break;

                        // Truncated the same way as the look-ahead count. For example, 2.9 is
                        // stored as 2.
                        double cycleItemCount = (double)value;

                        foreach (var playItem in _SelectedItems)
                        {
                            (playItem as Playlist).PlayCycleItemCount = (int)cycleItemCount;
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.ApplyRuleMode:
                        try
                        {
                            // The rule mode is written on the PlayItem itself, which matches where
                            // GetSourceValue reads it.
                            int index = (int) value;

                            foreach (var playItem in _SelectedItems)
                            {
                                playItem.RuleMode = (RuleUsageType) index;
                            }
                        }
                        catch (Exception)
                        {
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.Rule:
                        try
                        {
                            // A null or non-collection value skips the write. Otherwise the same
                            // collection instance is given to every item, so CommonSettingValue's
                            // reference test sees them as common afterwards.
                            var rules = value as ObservableCollection<LogicExpression>;

                            if (rules != null)
                            {
                                foreach (var playItem in _SelectedItems)
                                {
                                    playItem.PlaybackRules = rules;
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.ChildDuration:
                        // For data-driven playlists DefaultDuration is owned by
                        // MinimumPlayDuration below. Skipping it here keeps the two editors from
                        // overwriting each other.
                        if (( ( Playlist ) _SelectedItems.First() ).PlayType == PlaylistType.DataDriven) return;

                        // This cast is outside any try. A value that is not a TimeSpan would throw
                        // out of CommitSourceValue.
                        TimeSpan defaultDuration = (TimeSpan) value;

                        // A zero duration means no usable value. With several items selected, zero
                        // is what GetSourceValue shows for mixed durations, so nothing is written.
                        // With a single item, zero becomes 10 seconds.
                        if (defaultDuration == TimeSpan.Zero)
                        {
                            if (_SelectedItems.Count() > 1)
                            {
                                return;
                            }

                            //set the min default to 10
                            defaultDuration = new TimeSpan(0, 0, 10);
                        }

                        foreach (var playItem in _SelectedItems)
                        {
                            (playItem as Playlist).DefaultDuration = defaultDuration;
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.ChildRules:
                        try
                        {
                            // Default child rules follow the Rule pattern: only a real collection
                            // is written, and it is shared by reference across the selection.
                            var rules = value as ObservableCollection<LogicExpression>;

                            if (rules != null)
                            {
                                foreach (var playItem in _SelectedItems)
                                {
                                    (playItem as Playlist).DefaultPlaybackRules = rules;
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.DataDrivenDataSource:

                        string text = value as string;

                        // Only null is skipped. The empty string that CheckPlayPlayType sets when
                        // the type leaves data-driven is written, which clears the source on every
                        // item.
                        if (text == null) break;

                        foreach (var playItem in _SelectedItems)
                        {
                            (playItem as Playlist).DataTriggerSource = text;
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.DataTrigger:

                        // There is no null check here, so a blank trigger writes null to every
                        // selected item.
                        string val = value as string;

                        foreach (var playItem in _SelectedItems)
                        {
                            playItem.DataTriggerValue = val;
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.InterruptionMode:

                        try
                        {
                            // A mixed interrupt mode arrives as null and is absorbed by the catch.
                            int index = (int) value;

                            foreach (var playItem in _SelectedItems)
                            {
                                (playItem as Playlist).InterruptMode = (Playlist.InterruptPlayback) index;
                            }
                        }
                        catch (Exception)
                        {
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.InactivityTimeout:

                        // Same zero rule as ChildDuration: mixed selections are left untouched,
                        // and a single item gets 10 seconds.
                        TimeSpan inactiveDuration = (TimeSpan)value;

                        if (inactiveDuration == TimeSpan.Zero)
                        {
                            if (_SelectedItems.Count() > 1)
                            {
                                return;
                            }

                            //set the min default to 10
                            inactiveDuration = new TimeSpan(0, 0, 10);
                        }

                        foreach (var playItem in _SelectedItems)
                        {
                            (playItem as Playlist).InactivityTimeout = inactiveDuration;
                        }

                        break;


                    case ResourceEnums.PlaylistSettings.MinimumPlayDuration:

                        //if not DD dont show this value
                        if (((Playlist)_SelectedItems.First()).PlayType != PlaylistType.DataDriven) return;

                        TimeSpan minDuration = (TimeSpan)value;

                        if (minDuration == TimeSpan.Zero)
                        {
                            if (_SelectedItems.Count() > 1)
                            {
                                return;
                            }

                            //set the min default to 10
                            minDuration = new TimeSpan(0, 0, 10);
                        }

                        foreach (var playItem in _SelectedItems)
                        {
                            (playItem as Playlist).DefaultDuration = minDuration;
                        }
                        break;

                    case ResourceEnums.PlaylistSettings.GalleryDataFolder:

                        // A null folder is written as-is. Only a non-string value and null both
                        // become null here.
                        string locationEntry = value as string;
                        foreach (var playItem in _SelectedItems)
                        {
                            (playItem as Playlist).DataServerItemPath = locationEntry;
                        }
                        break;

                    case ResourceEnums.PlaylistSettings.OverrideLinkedProperties:
                        try
                        {
                            // This bool also writes OverrideLinkProperties, the same flag
                            // EnablePlaylistRulesForImport writes on the root.
                            bool index = (bool) value;

                            foreach (var playItem in _SelectedItems)
                            {
                                (playItem as Playlist).OverrideLinkProperties = index;
                            }
                        }
                        catch (Exception)
                        {
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.GalleryTransitionIn:
                        try
                        {
                            // The as-cast turns an unset editor value into null, and null is then
                            // assigned. So a blank transition clears TransitionIn on every
                            // selected item.
                            var transition = value as Transition;

                            foreach (var playItem in _SelectedItems)
                            {
                                playItem.TransitionIn = transition;
                            }
                        }
                        catch (Exception)
                        {
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.GalleryEffects:
                        try
                        {
                            // The same pattern as transitions: a blank value writes null effects
                            // to every selected item.
                            var effects = value as ZoneEffect;

                            foreach (var playItem in _SelectedItems)
                            {
                                playItem.ZoneEffects = effects;
                            }
                        }
                        catch (Exception)
                        {
                        }
                        break;

                    case ResourceEnums.PlaylistSettings.AudioVolume:
                        try
                        {
                            // Volume arrives as a double. A mixed selection gives null, the unbox
                            // throws into the catch, and volumes stay unchanged.
                            double volume = (double) value;

                            foreach (var playItem in _SelectedItems)
                            {
                                playItem.AudioVolume = volume;
                            }
                        }
                        catch (Exception)
                        {
                        }
                        break;

                    case ResourceEnums.PlaylistSettings.AudioMute:
                        // Compares the text form rather than unboxing, so a bool and the string
                        // "True" are both accepted.
                        if (value == null) break;

                        // Example: a boxed true gives "True", then "true", which is accepted. Any
                        // other text counts as not muted.
                        bool mute = value.ToString().ToLower().Equals("true");

                        foreach (var playItem in _SelectedItems)
                        {
                            playItem.AudioMute = mute;
                        }
                        break;

                    case ResourceEnums.PlaylistSettings.AudioBalance:
                        try
                        {
                            // The balance follows the same double unbox as volume, so a blank
                            // balance leaves items unchanged.
                            double volume = (double) value;

                            foreach (var playItem in _SelectedItems)
                            {
                                playItem.AudioBalance = volume;
                            }
                        }
                        catch (Exception)
                        {
                        }
                        break;

                    case ResourceEnums.PlaylistSettings.MediaPlayerType:
                        try
                        {
                            int index = (int) value;

                            foreach (var playItem in _SelectedItems)
                            {
                                playItem.MediaPlayerType = (MediaPlayerTypes) index;
                            }
                        }
                        catch (Exception)
                        {
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.MediaRenderer:
                        try
                        {
                            // The renderer value also comes from the forced value RefreshStates
                            // sets when the Native player is chosen.
                            int index = (int)value;

                            foreach (var playItem in _SelectedItems)
                            {
                                playItem.MediaRenderType = (MediaRenderer)index;
                            }
                        }
                        catch (Exception)
                        {
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.GalleryPDFPageInterval:
                        try
                        {
                            // Unlike the other TimeSpan settings, this one has a try block, so a
                            // blank interval leaves items unchanged.
                            TimeSpan interval = (TimeSpan)value;
                            foreach (var playItem in _SelectedItems)
                            {
                                (playItem as Playlist).GalleryPDFPageInterval = interval;
                            }
                        }
                        catch (Exception)
                        {
                        }
                        break;

                    // These settings are listed but take no action. Editing them, if shown,
                    // changes nothing on commit.
                    case ResourceEnums.PlaylistSettings.PlayDuration:
                    case ResourceEnums.PlaylistSettings.ZeroDuration:
                    case ResourceEnums.PlaylistSettings.DataServerLocation:
                    case ResourceEnums.PlaylistSettings.FutureVariables:
                        break;
                }
            }

            /// <summary>
            /// Returns the value shared by all selected items, or null (zero for durations) when
            /// the items differ, so the editor shows no value.
            /// </summary>
            protected override object GetSourceValue()
            {
                // Stays null for settings without a case, which the editor shows as blank.
                object result = null;

                switch (Setting)
                {
                    case ResourceEnums.PlaylistSettings.Name:
                        if (!CommonSettingValue(ResourceEnums.PlaylistSettings.Name)) return null;
                        return _SelectedItems.First().Name;

                    case ResourceEnums.PlaylistSettings.PlayListType:
                        if (CommonSettingValue(this.Setting))
                        {
                            // The enum is returned as an int, the form every enum-valued case here
                            // uses and that CommitSourceValue unboxes.
                            return (int) (_SelectedItems.First() as Playlist).PlayType;
                        }
                        return null;

                    case ResourceEnums.PlaylistSettings.LogContent:
                        if (CommonSettingValue(this.Setting))
                        {
                            return (_SelectedItems.First() as Playlist).LogChildContent;
                        }
                        return null;

                    case ResourceEnums.PlaylistSettings.PlaylistSyncing:
                        if (CommonSettingValue(this.Setting))
                        {
                            return (_SelectedItems.First() as Playlist).Syncing;
                        }
                        return null;

                    case ResourceEnums.PlaylistSettings.PlaybackDurationOverride:
                        if (CommonSettingValue(this.Setting))
                        {
                            return (_SelectedItems.First() as Playlist).PlaybackDurationOverride;
                        }
                        return null;

                    case ResourceEnums.PlaylistSettings.PlaybackWeightIsEnabled:
                        if (CommonSettingValue(this.Setting))
                        {
                            return (_SelectedItems.First() as Playlist).PlaybackWeightIsEnabled;
                        }
                        return null;

                    case ResourceEnums.PlaylistSettings.EvaluteUpcoming:
                        if (CommonSettingValue(this.Setting))
                        {
                            // Returned as double to match the numeric editor, which commits a
                            // double back.
                            return (double) (_SelectedItems.First() as Playlist).LookAheadItemCount;
                        }
                        return null;

                    case ResourceEnums.PlaylistSettings.GalleryPlaybackMode:
                    case ResourceEnums.PlaylistSettings.PlaybackMode:
                        if (CommonSettingValue(this.Setting))
                        {
                            // Both playback mode settings read the same property, which matches
                            // their shared commit case.
                            return (int) (_SelectedItems.First() as Playlist).PlayBackMode;
                        }
                        return null;

                    case ResourceEnums.PlaylistSettings.PlaybackCycle:
                        if (CommonSettingValue(this.Setting))
                        {
                            return (int) (_SelectedItems.First() as Playlist).PlayBackCycle;
                        }
                        return null;

                    case ResourceEnums.PlaylistSettings.PlaybackItemCount:
                        if (CommonSettingValue(this.Setting))
                        {
                            // Returned as a double for the numeric editor. CommitSourceValue
                            // truncates it back to an int.
                            return (double) (_SelectedItems.First() as Playlist).PlayCycleItemCount;
                        }
                        return null;


                    case ResourceEnums.PlaylistSettings.EnablePlaylistRulesForImport:
                        if (CommonSettingValue(this.Setting))
                        {
                            // The import-rules checkbox on the root shows the
                            // OverrideLinkProperties flag.
                            return (_SelectedItems.First() as Playlist).OverrideLinkProperties;
                        }
                        return null;

                    case ResourceEnums.PlaylistSettings.ApplyRuleMode:
                        if (CommonSettingValue(this.Setting))
                        {
                            return (int) (_SelectedItems.First().RuleMode);
                        }
                        return null;

                    case ResourceEnums.PlaylistSettings.Rule:
                        if (CommonSettingValue(this.Setting))
                        {
                            // The items' own collection is returned, not a copy.
                            // CommonSettingValue compares by reference, so separate but equal rule
                            // lists show as blank.
                            return _SelectedItems.First().PlaybackRules;
                        }
                        return null;

                    case ResourceEnums.PlaylistSettings.ChildDuration:
                        if (CommonSettingValue(this.Setting))
                        {
                            // For a data-driven selection this duration is also what
                            // MinimumPlayDuration shows.
                            return (_SelectedItems.First() as Playlist).DefaultDuration;
                        }

                        // Zero stands for mixed durations; CommitSourceValue treats zero
                        // specially.
                        return new TimeSpan(0, 0, 0);

                    case ResourceEnums.PlaylistSettings.ChildRules:
                        if (CommonSettingValue(this.Setting))
                        {
                            return (_SelectedItems.First() as Playlist).DefaultPlaybackRules;
                        }
                        return null;

                    case ResourceEnums.PlaylistSettings.DataDrivenDataSource:
                        if (CommonSettingValue(this.Setting))
                        {
                            return (_SelectedItems.First() as Playlist).DataTriggerSource;
                        }
                        return null;

                    case ResourceEnums.PlaylistSettings.DataTrigger:
                        if (CommonSettingValue(this.Setting))
                        {
                            return _SelectedItems.First().DataTriggerValue;
                        }
                        return null;

                    case ResourceEnums.PlaylistSettings.InterruptionMode:
                        if (CommonSettingValue(this.Setting))
                        {
                            return (int) (_SelectedItems.First() as Playlist).InterruptMode;
                        }
                        return null;

                    case ResourceEnums.PlaylistSettings.InactivityTimeout:
                        if (CommonSettingValue(this.Setting))
                        {
                            return (_SelectedItems.First() as Playlist).InactivityTimeout;
                        }

                        // Zero marks mixed timeouts. CommitSourceValue then skips the write for
                        // multi-selections.
                        return new TimeSpan(0, 0, 0);

                    case ResourceEnums.PlaylistSettings.MinimumPlayDuration:
                        if (CommonSettingValue(this.Setting))
                        {
                            // Reads DefaultDuration, the same field as ChildDuration. The commit
                            // only writes it for data-driven playlists.
                            return (_SelectedItems.First() as Playlist).DefaultDuration;
                        }

                        return new TimeSpan(0, 0, 0);

                    case ResourceEnums.PlaylistSettings.GalleryDataFolder:
                        if (CommonSettingValue(this.Setting))
                        {
                            return _SelectedItems.First().DataServerItemPath;
                        }
                        return null;

                    case ResourceEnums.PlaylistSettings.OverrideLinkedProperties:
                        if (CommonSettingValue(this.Setting))
                        {
                            return (_SelectedItems.First() as Playlist).OverrideLinkProperties;
                        }
                        return null;

                    case ResourceEnums.PlaylistSettings.GalleryTransitionIn:
                        if (CommonSettingValue(this.Setting))
                        {
                            return _SelectedItems.First().TransitionIn;
                        }
                        return null;

                    case ResourceEnums.PlaylistSettings.GalleryEffects:
                        if (CommonSettingValue(this.Setting))
                        {
                            return _SelectedItems.First().ZoneEffects;
                        }
                        return null;

                    case ResourceEnums.PlaylistSettings.AudioVolume:
                        if (CommonSettingValue(this.Setting))
                        {
                            return _SelectedItems.First().AudioVolume;
                        }
                        return null;

                    case ResourceEnums.PlaylistSettings.AudioMute:
                        if (CommonSettingValue(this.Setting))
                        {
                            return _SelectedItems.First().AudioMute;
                        }
                        return null;

                    case ResourceEnums.PlaylistSettings.AudioBalance:
                        if (CommonSettingValue(this.Setting))
                        {
                            return _SelectedItems.First().AudioBalance;
                        }
                        return null;

                    case ResourceEnums.PlaylistSettings.MediaPlayerType:
                        if (CommonSettingValue(this.Setting))
                        {
                            return (int)_SelectedItems.First().MediaPlayerType;
                        }
                        return null;

                    case ResourceEnums.PlaylistSettings.MediaRenderer:
                        if (CommonSettingValue(this.Setting))
                        {
                            return (int)_SelectedItems.First().MediaRenderType;
                        }
                        return null;

                    case ResourceEnums.PlaylistSettings.GalleryPDFPageInterval:
                        if (CommonSettingValue(this.Setting))
                        {
                            return (_SelectedItems.First() as Playlist).GalleryPDFPageInterval;
                        }
                        // Unlike the other durations, a mixed PDF interval gives null rather than
                        // zero. The commit's catch then leaves items unchanged.
                        return null;
                }

                return result;
            }

            /// <summary>
            /// Every edit re-runs this editor's dependency checks, so enabled states follow the
            /// user's choices immediately.
            /// </summary>
            protected override void OnValueChanged(object value)
            {
                // The base handling runs first, so Value already holds the new value when
                // RefreshStates reads sibling editors.
                base.OnValueChanged(value);

                if (ValueChanged != null)
                {
                    ValueChanged(this, new EventArgs());
                }

                // Editors that RefreshStates assigns through SetEditorValue raise their own
                // OnValueChanged. That can nest refreshes, and the static flag in
                // UpdatePlaybackMode stops the cycle reset from re-entering.
                RefreshStates();
            }

            #endregion

            #region Private Static Methods

            /// <summary>
            /// True when the list holds an editor for the setting. It scans the same way as
            /// GetEditor.
            /// </summary>
            private static bool EditorExists(IEnumerable<EditPropertyItem> properties, ResourceEnums.PlaylistSettings setting)
            {
                foreach (EditPropertyItem temp in properties)
                {
                    PlaylistProperty property = temp as PlaylistProperty;

                    if (property != null && property.Setting == setting)
                    {
                        return true;

                    }
                }
                return false;
            }

            /// <summary>
            /// Only the first matching editor is changed. A setting missing from the list is
            /// ignored.
            /// </summary>
            private static void SetEditorState(IEnumerable<EditPropertyItem> properties, ResourceEnums.PlaylistSettings setting, bool enabled)
            {
                foreach (EditPropertyItem temp in properties)
                {
                    PlaylistProperty property = temp as PlaylistProperty;

                    if (property != null && property.Setting == setting)
                    {
                        property.IsEnabled = enabled;
                        return;
                    }
                }

            }

            /// <summary>
            /// Setting Value raises OnValueChanged on the target editor, which can cascade further
            /// refreshes.
            /// </summary>
            private static void SetEditorValue(IEnumerable<EditPropertyItem> properties, ResourceEnums.PlaylistSettings setting, object value)
            {
                foreach (EditPropertyItem temp in properties)
                {
                    PlaylistProperty property = temp as PlaylistProperty;

                    if (property != null && property.Setting == setting)
                    {
                        property.Value = value;
                        return;
                    }
                }

            }
            #endregion

            #region Private Methods

            /// <summary>
            /// Decides whether the playback cycle may be edited. Non-root, non-data-driven children
            /// always may. A data-driven context never may. The root may only while importing
            /// playlist rules is enabled.
            /// </summary>
            private bool CanAdjustPlaybackCycle(bool dataDriven)
            {
                // Example: a non-root, standard child returns true at once. A root with the import
                // checkbox ticked reaches the final unbox and returns true.
                if (!_IsRoot && !dataDriven)
                {
                    return true;
                }

                if (dataDriven)
                {
                    //standard child to dd parent
                    return false;
                }

                //only root setting counts
                object value = GetEditorValue(_Editors, ResourceEnums.PlaylistSettings.EnablePlaylistRulesForImport);

                // Unboxes directly. This assumes the EnablePlaylistRulesForImport editor exists,
                // and that editor is created only for the root.
                if ((bool)value)
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Used for linked child playlists. With override off, every editor is disabled except
            /// DataTrigger (enabled when the parent is data-driven) and the override checkbox
            /// itself. With override on, the dependent editors are re-evaluated; Name, ChildRules
            /// and ChildDuration stay locked.
            /// </summary>
            private void CheckOverrideSettings()
            {
                // The as bool? conversion gives null for a mixed or missing value. Comparing with
                // true then gives false, so a mixed override counts as off.
                bool value = (GetEditorValue(_Editors, ResourceEnums.PlaylistSettings.OverrideLinkedProperties) as bool?) == true;

                if (!value)
                {
                    // The explicit PlaylistProperty cast is valid because only PlaylistProperty
                    // instances are added to _Editors, in their constructor.
                    foreach (PlaylistProperty property in this._Editors)
                    {
                        // This includes the override checkbox itself. The last line of the method
                        // turns it back on.
                        property.IsEnabled = false;
                    }

                    // A linked child may still set its own data trigger when its parent is
                    // data-driven, even with override off.
                    SetEditorState(_Editors, ResourceEnums.PlaylistSettings.DataTrigger, _ParentPlaylist.PlayType == PlaylistType.DataDriven);
                }
                else
                {
                    SetEditorState(_Editors, ResourceEnums.PlaylistSettings.DataTrigger, _ParentPlaylist.PlayType == PlaylistType.DataDriven);
                    SetEditorState(_Editors, ResourceEnums.PlaylistSettings.Name, false);
                    SetEditorState(_Editors, ResourceEnums.PlaylistSettings.ChildRules, false);
                    CheckPlaybackCycle();
                    CheckRuleMode();
                    // A mixed play type passes null. The cast in CheckPlayPlayType then fails into
                    // its catch, and the steps after the cast are skipped.
                    CheckPlayPlayType(GetEditorValue(_Editors, ResourceEnums.PlaylistSettings.PlayListType));
                    SetEditorState(_Editors, ResourceEnums.PlaylistSettings.LogContent, true);
                    // CheckPlayPlayType has just enabled ChildDuration for non-data-driven types.
                    // This line locks it again, so it must stay after that call.
                    SetEditorState(_Editors, ResourceEnums.PlaylistSettings.ChildDuration, false);
                }

                // Re-enabled last so the user can always switch the override back, even after the
                // blanket disable above.
                SetEditorState(_Editors, ResourceEnums.PlaylistSettings.OverrideLinkedProperties, true);
            }

            private void CheckPlaybackCycle()
            {
                object value = null;

                // Only one of PlaybackMode and GalleryPlaybackMode exists in a dialog. A blank
                // standard mode falls to the gallery lookup, which returns null, so nothing is
                // updated.
                value = GetEditorValue(_Editors, ResourceEnums.PlaylistSettings.PlaybackMode);

                if (value != null)
                {
                    object playlistType = GetEditorValue(_Editors, ResourceEnums.PlaylistSettings.PlayListType);

                    // A mixed play type also skips the update, leaving the cycle states as they
                    // were.
                    if (value != null && playlistType != null)
                    {
                        UpdatePlaybackMode((PlaylistModeType)value, (PlaylistType)playlistType);
                    }
                }
                else
                {
                    value = GetEditorValue(_Editors, ResourceEnums.PlaylistSettings.GalleryPlaybackMode);

                    if (value != null)
                    {
                        // For galleries the play type is fixed to Gallery, because the play type
                        // editor is hidden there.
                        UpdatePlaybackMode((PlaylistModeType) value, PlaylistType.Gallery);
                    }
                }
                // Runs even when UpdatePlaybackMode was skipped, so the item count always matches
                // the cycle editor's current enabled state and value.
                CheckPlaybackItemCount();
            }

            /// <summary>
            /// The item count applies only to Random cycling, and only while the cycle editor
            /// itself is enabled. A blank (mixed) cycle value leaves the item count disabled.
            /// </summary>
            private void CheckPlaybackItemCount()
            {
                PlaylistProperty playbackCycle = GetEditor(_Editors, ResourceEnums.PlaylistSettings.PlaybackCycle);

                if (playbackCycle != null && playbackCycle.IsEnabled && playbackCycle.Value != null)
                {
                    // Example: an enabled cycle set to Random enables the count. Sequential, or a
                    // disabled cycle, locks it.
                    PlaylistItemCycleType cycleType = (PlaylistItemCycleType)playbackCycle.Value;

                    SetEditorState(_Editors, ResourceEnums.PlaylistSettings.PlaybackItemCount, cycleType == PlaylistItemCycleType.Random);
                }
                else
                {
                    SetEditorState(_Editors, ResourceEnums.PlaylistSettings.PlaybackItemCount, false);
                }
            }

            /// <summary>
            /// Sets the enabled state of ApplyRuleMode and Rule. The Rule editor opens only when
            /// the rule mode is UseAll and rules are editable in this context.
            /// </summary>
            private void CheckRuleMode()
            {
                // This editor exists only on the root. Elsewhere the value is null, but the &&
                // below short-circuits on _IsRoot before the unbox.
                object importRules = GetEditorValue(_Editors, ResourceEnums.PlaylistSettings.EnablePlaylistRulesForImport);

                // On the root, rule editing depends entirely on the import-rules checkbox. When it
                // is off, the root playback editors are all locked.
                if (_IsRoot && !(bool)importRules)
                {
                    RootEditorDisable();
                    return;
                }

                object playType = GetEditorValue(_Editors, ResourceEnums.PlaylistSettings.PlayListType);
                object overrideValue = GetEditorValue(_Editors, ResourceEnums.PlaylistSettings.OverrideLinkedProperties);
                // An absent override editor, on the root or unlinked selections, or a mixed one,
                // counts as false.
                bool overrideLinked = overrideValue != null && (bool)overrideValue;

                // Because && binds tighter than ||, this reads: (play type is DataDriven) or the
                // root is data-driven.
                if (playType != null && (int)playType == (int)PlaylistType.DataDriven || _RootIsDataDriven)
                {
                    // Rules stay editable only when the direct parent is not data-driven. Linked
                    // playlists also need the override flag.
                    if (_ParentPlaylist.PlayType != PlaylistType.DataDriven)
                    {
                        bool rulesEnabled = true;

                        if (_IsLinkedPlaylist)
                        {
                            // Example: a linked data-driven playlist with override off gets
                            // ApplyRuleMode and Rule both locked.
                            rulesEnabled = overrideLinked;
                            SetEditorState(_Editors, ResourceEnums.PlaylistSettings.ApplyRuleMode, rulesEnabled);
                        }
                        else
                        {
                            SetEditorState(_Editors, ResourceEnums.PlaylistSettings.ApplyRuleMode, true);
                        }

                        if (rulesEnabled)
                        {
                            object ruleMode = GetEditorValue(_Editors, ResourceEnums.PlaylistSettings.ApplyRuleMode);
                            // The rule mode is stored as a boxed int and cast to RuleUsageType. A
                            // blank mode leaves Rule locked.
                            SetEditorState(_Editors, ResourceEnums.PlaylistSettings.Rule, ruleMode != null && (RuleUsageType)ruleMode == RuleUsageType.UseAll);
                        }
                        else
                        {
                            SetEditorState(_Editors, ResourceEnums.PlaylistSettings.Rule, false);
                        }
                    }
                    else
                    {
                        SetEditorState(_Editors, ResourceEnums.PlaylistSettings.ApplyRuleMode, false);
                        SetEditorState(_Editors, ResourceEnums.PlaylistSettings.Rule, false);
                    }

                    // The data-driven branch has set both editors already, so the general rules
                    // below must not run.
                    return;
                }

                // Example: an unlinked standard playlist always gets ApplyRuleMode enabled. A
                // linked one needs the override ticked.
                SetEditorState(_Editors, ResourceEnums.PlaylistSettings.ApplyRuleMode, overrideLinked || !_IsLinkedPlaylist);

                object currentRuleMode = GetEditorValue(_Editors, ResourceEnums.PlaylistSettings.ApplyRuleMode);

                // Rule needs a set mode of UseAll and the same linked or override condition as
                // ApplyRuleMode.
                SetEditorState(_Editors, ResourceEnums.PlaylistSettings.Rule, currentRuleMode != null && (overrideLinked || !_IsLinkedPlaylist) && (RuleUsageType)currentRuleMode == RuleUsageType.UseAll);

                // A child of a data-driven parent never gets its own rules, whatever was set
                // above.
                if (!_IsRoot && _ParentPlaylist.PlayType == PlaylistType.DataDriven)
                {
                    SetEditorState(_Editors, ResourceEnums.PlaylistSettings.Rule, false);
                    SetEditorState(_Editors, ResourceEnums.PlaylistSettings.ApplyRuleMode, false);
                }
            }

            /// <summary>
            /// Returns true when every selected item shares the same value for this editor's
            /// setting. GetSourceValue then shows that value or leaves the editor blank. The
            /// parameter is not read; the switch uses Setting. Settings without a case count as
            /// common. Rule collections are compared by reference, so equal but separate
            /// collections count as different.
            /// </summary>
            private bool CommonSettingValue(ResourceEnums.PlaylistSettings playItemSettings)
            {

                // Each case takes the first item's value and compares every item against it. A
                // single selection therefore always counts as common.
                switch (Setting)
                {
                    case ResourceEnums.PlaylistSettings.Name:
                        string name = _SelectedItems.First().Name;

                        foreach (PlayItem playItem in _SelectedItems)
                        {
                            if (playItem.Name != name)
                            {
                                return false;
                            }
                        }

                        break;
                                
                    case ResourceEnums.PlaylistSettings.PlayListType:
                        PlaylistType typeValue = _SelectedItems.First().PlayType;

                        foreach (PlayItem playItem in _SelectedItems)
                        {
                            if (playItem.PlayType != typeValue)
                            {
                                return false;
                            }
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.EvaluteUpcoming:

                        int count1 = (_SelectedItems.First() as Playlist).LookAheadItemCount;

                        // A foreach declared with Playlist casts each element as it is read, so a
                        // selected item that is not a Playlist throws InvalidCastException here.
                        foreach (Playlist playItem in _SelectedItems)
                        {
                            if (playItem.LookAheadItemCount != count1)
                            {
                                return false;
                            }
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.LogContent:

                        bool bval = (_SelectedItems.First() as Playlist).LogChildContent;

                        foreach (Playlist playItem in _SelectedItems)
                        {
                            if (playItem.LogChildContent != bval)
                            {
                                return false;
                            }
                        }
                        break;

                    case ResourceEnums.PlaylistSettings.PlaylistSyncing:

                        bool bval2 = (_SelectedItems.First() as Playlist).Syncing;

                        foreach (Playlist playItem in _SelectedItems)
                        {
                            if (playItem.Syncing != bval2)
                            {
                                return false;
                            }
                        }
                        break;

                    case ResourceEnums.PlaylistSettings.PlaybackDurationOverride:

                        bool bval3 = (_SelectedItems.First() as Playlist).PlaybackDurationOverride;

                        foreach (Playlist playItem in _SelectedItems)
                        {
                            if (playItem.PlaybackDurationOverride != bval3)
                            {
                                return false;
                            }
                        }
                        break;

                    case ResourceEnums.PlaylistSettings.PlaybackWeightIsEnabled:

                        bool bval4 = (_SelectedItems.First() as Playlist).PlaybackWeightIsEnabled;

                        foreach (Playlist playItem in _SelectedItems)
                        {
                            if (playItem.PlaybackWeightIsEnabled != bval4)
                            {
                                return false;
                            }
                        }
                        break;

                    case ResourceEnums.PlaylistSettings.GalleryPlaybackMode:
                    case ResourceEnums.PlaylistSettings.PlaybackMode:
                        PlaylistModeType modeValue = (_SelectedItems.First() as Playlist).PlayBackMode;

                        foreach (Playlist playItem in _SelectedItems)
                        {
                            if (playItem.PlayBackMode != modeValue)
                            {
                                return false;
                            }
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.PlaybackCycle:

                        PlaylistItemCycleType cycleValue = (_SelectedItems.First() as Playlist).PlayBackCycle;

                        foreach (Playlist playItem in _SelectedItems)
                        {
                            if (playItem.PlayBackCycle != cycleValue)
                            {
                                return false;
                            }
                        }
                        break;

                    case ResourceEnums.PlaylistSettings.PlaybackItemCount:

                        int count2 = (_SelectedItems.First() as Playlist).PlayCycleItemCount;

                        foreach (Playlist playItem in _SelectedItems)
                        {
                            if (playItem.PlayCycleItemCount != count2)
                            {
                                return false;
                            }
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.ChildDuration:
                    case ResourceEnums.PlaylistSettings.MinimumPlayDuration:

                        TimeSpan timeSpan3 = (_SelectedItems.First() as Playlist).DefaultDuration;

                        foreach (Playlist playItem in _SelectedItems)
                        {
                            // TimeSpan equality compares ticks, so 10 s and 10.001 s count as
                            // different and the editor shows zero.
                            if (!playItem.DefaultDuration.Equals(timeSpan3))
                            {
                                return false;
                            }
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.ChildRules:

                        ObservableCollection<LogicExpression> rulesValue = (_SelectedItems.First() as Playlist).DefaultPlaybackRules;

                        foreach (Playlist playItem in _SelectedItems)
                        {
                            if (( playItem as Playlist ).DefaultPlaybackRules != rulesValue)
                            {
                                return false;
                            }
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.EnablePlaylistRulesForImport:

                        bool bval5 = (_SelectedItems.First() as Playlist).OverrideLinkProperties;

                        foreach (Playlist playItem in _SelectedItems)
                        {
                            if (playItem.OverrideLinkProperties != bval5)
                            {
                                return false;
                            }
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.ApplyRuleMode:

                        RuleUsageType ruleTypeValue = _SelectedItems.First().RuleMode;

                        foreach (PlayItem playItem in _SelectedItems)
                        {
                            if (playItem.RuleMode != ruleTypeValue)
                            {
                                return false;
                            }
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.Rule:

                        ObservableCollection<LogicExpression> rules = _SelectedItems.First().PlaybackRules;

                        foreach (PlayItem playItem in _SelectedItems)
                        {
                            if (playItem.PlaybackRules != rules)
                            {
                                return false;
                            }
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.DataDrivenDataSource:

                        string source = (_SelectedItems.First() as Playlist).DataTriggerSource;

                        foreach (Playlist playItem in _SelectedItems)
                        {
                            if (playItem.DataTriggerSource != source)
                            {
                                return false;
                            }
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.DataTrigger:

                        string trigger = _SelectedItems.First().DataTriggerValue;

                        // The trigger comparison is ordinal string equality, so null and "" count
                        // as different values.
                        foreach (Playlist playItem in _SelectedItems)
                        {
                            if (playItem.DataTriggerValue != trigger)
                            {
                                return false;
                            }
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.InterruptionMode:
                        Playlist.InterruptPlayback interruptMode = (_SelectedItems.First() as Playlist).InterruptMode;

                        foreach (Playlist playItem in _SelectedItems)
                        {
                            if (playItem.InterruptMode != interruptMode)
                            {
                                return false;
                            }
                        }
                        break;

                    case ResourceEnums.PlaylistSettings.InactivityTimeout:

                        TimeSpan timeSpan2 = (_SelectedItems.First() as Playlist).InactivityTimeout;

                        foreach (Playlist playItem in _SelectedItems)
                        {
                            if (!playItem.InactivityTimeout.Equals(timeSpan2))
                            {
                                return false;
                            }
                        }

                        break;


                    case ResourceEnums.PlaylistSettings.GalleryDataFolder:

                        string sourceLocation = _SelectedItems.First().DataServerItemPath;

                        foreach (PlayItem playItem in _SelectedItems)
                        {
                            if (playItem.DataServerItemPath != sourceLocation)
                            {
                                return false;
                            }
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.OverrideLinkedProperties:

                        bool bval6 = (_SelectedItems.First() as Playlist).OverrideLinkProperties;

                        foreach (Playlist playItem in _SelectedItems)
                        {
                            if (playItem.OverrideLinkProperties != bval6)
                            {
                                return false;
                            }
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.GalleryTransitionIn:

                        var transition = _SelectedItems.First().TransitionIn;

                        foreach (PlayItem playItem in _SelectedItems)
                        {
                            if (playItem.TransitionIn != transition)
                            {
                                return false;
                            }
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.GalleryEffects:

                        var effects = _SelectedItems.First().ZoneEffects;

                        foreach (PlayItem playItem in _SelectedItems)
                        {
                            if (playItem.ZoneEffects != effects)
                            {
                                return false;
                            }
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.AudioVolume:

                        double volume = _SelectedItems.First().AudioVolume;

                        foreach (PlayItem playItem in _SelectedItems)
                        {
                            // Doubles are compared exactly. For example, 0.5 and 0.5000001 differ,
                            // so the volume editor goes blank.
                            if (playItem.AudioVolume != volume)
                            {
                                return false;
                            }
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.AudioMute:

                        bool mute = _SelectedItems.First().AudioMute;

                        foreach (PlayItem playItem in _SelectedItems)
                        {
                            if (playItem.AudioMute != mute)
                            {
                                return false;
                            }
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.AudioBalance:

                        double balance = _SelectedItems.First().AudioBalance;

                        foreach (PlayItem playItem in _SelectedItems)
                        {
                            if (playItem.AudioBalance != balance)
                            {
                                return false;
                            }
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.MediaPlayerType:

                        MediaPlayerTypes playerType = _SelectedItems.First().MediaPlayerType;

                        foreach (PlayItem playItem in _SelectedItems)
                        {
                            if (playItem.MediaPlayerType != playerType)
                            {
                                return false;
                            }
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.MediaRenderer:

                        MediaRenderer renderer = _SelectedItems.First().MediaRenderType;

                        foreach (PlayItem playItem in _SelectedItems)
                        {
                            if (playItem.MediaRenderType != renderer)
                            {
                                return false;
                            }
                        }

                        break;

                    case ResourceEnums.PlaylistSettings.GalleryPDFPageInterval:

                        TimeSpan duration = (_SelectedItems.First() as Playlist).GalleryPDFPageInterval;

                        foreach (PlayItem playItem in _SelectedItems)
                        {
                            if ((playItem as Playlist).GalleryPDFPageInterval != duration)
                            {
                                return false;
                            }
                        }

                        break;
                }
                // Reached when every item matched, or when the setting has no case, in which case
                // the first item's value is shown.
                return true;
            }

            private void DataServerLocation_PointerResolved(object sender, PointerResolvedEventArgs e)
            {
                BackboneDataPointer source = sender as BackboneDataPointer;
                // The handler is removed after the first resolution, so each pointer is checked
                // only once.
                if (sender != null)
                {
                    // Unsubscribing uses a new delegate for the same method. Delegate equality
                    // matches on target and method, so the handler added earlier is removed.
                    source.PointerResolved -= new EventHandler<PointerResolvedEventArgs>(DataServerLocation_PointerResolved);
                    PlaylistItemPointerIsValid(source);
                }
            }

            /// <summary>
            /// Returns true only for multi-selections where at least one item already has a
            /// non-empty trigger. A single selection always gives false.
            /// </summary>
            private bool DataTriggersAlreadySet()
            {
                if (_SelectedItems.Count() > 1)
                {
                    foreach (PlayItem playItem in _SelectedItems)
                    {
                        if (!String.IsNullOrEmpty(playItem.DataTriggerValue))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }


            private void PlaylistItemPointerIsValid(BackboneDataPointer pointer)
            {
                // The connection's indexer maps the pointer to an item. Only a result that is a
                // BackboneDataItem continues.
                BackboneDataItem backboneItem = _RemoteServer[pointer] as BackboneDataItem;

                if (backboneItem != null)
                {
                    EditorExists(_Editors, ResourceEnums.PlaylistSettings.PlayListType);
                }
            }

            private void ResolveSelectedItemDataServerLocation(string location)
            {
                if (string.IsNullOrEmpty(location))
                {
                    return;
                }

            }

            /// <summary>
            /// PlaybackMode itself stays as it was. Only the rule and cycle editors that depend on
            /// the import checkbox are locked.
            /// </summary>
            private void RootEditorDisable()
            {
                SetEditorState(_Editors, ResourceEnums.PlaylistSettings.Rule, false);
                SetEditorState(_Editors, ResourceEnums.PlaylistSettings.ApplyRuleMode, false);
                SetEditorState(_Editors, ResourceEnums.PlaylistSettings.PlaybackCycle, false);
                SetEditorState(_Editors, ResourceEnums.PlaylistSettings.PlaybackItemCount, false);
            }

            /// <summary>
            /// Applies the construction-time enabled flag for the editor's own setting. Later
            /// refreshes override it.
            /// </summary>
            private void SetInitialEditorState(List<EditPropertyItem> allEditors, ResourceEnums.PlaylistSettings setting, bool enabled)
            {
                // Settings not listed here, such as the audio, media player, renderer, effects,
                // transition and PDF interval settings, are left with the enabled state the base
                // class gives them.
                switch (setting)
                {
                    case ResourceEnums.PlaylistSettings.Name:
                        // The root playlist's name is never editable.
                        SetEditorState(allEditors, ResourceEnums.PlaylistSettings.Name, enabled && !_IsRoot);
                        break;
                    case ResourceEnums.PlaylistSettings.PlayListType:
                        // SetEditorState hits the first editor with this setting. Each dialog
                        // creates one editor per setting, so this is the editor that was just
                        // added.
                        SetEditorState(allEditors, ResourceEnums.PlaylistSettings.PlayListType, enabled);
                        break;
                    case ResourceEnums.PlaylistSettings.LogContent:
                        SetEditorState(allEditors, ResourceEnums.PlaylistSettings.LogContent, enabled);
                        break;
                    case ResourceEnums.PlaylistSettings.PlaylistSyncing:
                        SetEditorState(allEditors, ResourceEnums.PlaylistSettings.PlaylistSyncing, enabled);
                        break;
                    case ResourceEnums.PlaylistSettings.PlaybackDurationOverride:
                        SetEditorState(allEditors, ResourceEnums.PlaylistSettings.PlaybackDurationOverride, enabled);
                        break;
                    case ResourceEnums.PlaylistSettings.PlaybackWeightIsEnabled:
                        SetEditorState(allEditors, ResourceEnums.PlaylistSettings.PlaybackWeightIsEnabled, enabled);
                        break;
                    case ResourceEnums.PlaylistSettings.EvaluteUpcoming:
                        SetEditorState(allEditors, ResourceEnums.PlaylistSettings.EvaluteUpcoming, enabled);
                        break;
                    case ResourceEnums.PlaylistSettings.PlaybackMode:
                        SetEditorState(allEditors, ResourceEnums.PlaylistSettings.PlaybackMode, enabled);
                        break;
                    case ResourceEnums.PlaylistSettings.PlaybackCycle:
                        SetEditorState(allEditors, ResourceEnums.PlaylistSettings.PlaybackCycle, enabled);
                        break;
                    case ResourceEnums.PlaylistSettings.PlaybackItemCount:
                        SetEditorState(allEditors, ResourceEnums.PlaylistSettings.PlaybackItemCount, enabled) ;
                        break;
                    case ResourceEnums.PlaylistSettings.EnablePlaylistRulesForImport:
                        SetEditorState(allEditors, ResourceEnums.PlaylistSettings.EnablePlaylistRulesForImport, enabled);
                        break;
                    case ResourceEnums.PlaylistSettings.ApplyRuleMode:
                        SetEditorState(allEditors, ResourceEnums.PlaylistSettings.ApplyRuleMode, enabled);
                        break;
                    case ResourceEnums.PlaylistSettings.Rule:
                        SetEditorState(allEditors, ResourceEnums.PlaylistSettings.Rule, enabled);
                        break;
                    case ResourceEnums.PlaylistSettings.ChildDuration:
                        SetEditorState(allEditors, ResourceEnums.PlaylistSettings.ChildDuration, enabled);
                        break;
                    case ResourceEnums.PlaylistSettings.ChildRules:
                        SetEditorState(allEditors, ResourceEnums.PlaylistSettings.ChildRules, enabled);
                        break;
                    case ResourceEnums.PlaylistSettings.DataDrivenDataSource:
                        SetEditorState(allEditors, ResourceEnums.PlaylistSettings.DataDrivenDataSource, enabled );
                        break;
                    case ResourceEnums.PlaylistSettings.DataTrigger:
                        SetEditorState(allEditors, ResourceEnums.PlaylistSettings.DataTrigger, enabled);
                        break;
                    case ResourceEnums.PlaylistSettings.InterruptionMode:
                        SetEditorState(allEditors, ResourceEnums.PlaylistSettings.InterruptionMode, enabled);
                        break;
                    case ResourceEnums.PlaylistSettings.InactivityTimeout:
                        SetEditorState(allEditors, ResourceEnums.PlaylistSettings.InactivityTimeout, enabled);
                        break;
                    case ResourceEnums.PlaylistSettings.MinimumPlayDuration:
                        // The constructor always passes false for this setting, so it starts
                        // locked even for unlinked selections.
                        SetEditorState(allEditors, ResourceEnums.PlaylistSettings.MinimumPlayDuration, enabled);
                        break;
                    case ResourceEnums.PlaylistSettings.GalleryDataFolder:
                        SetEditorState(allEditors, ResourceEnums.PlaylistSettings.GalleryDataFolder, enabled );
                        break;
                    case ResourceEnums.PlaylistSettings.GalleryPlaybackMode:
                        SetEditorState(allEditors, ResourceEnums.PlaylistSettings.GalleryPlaybackMode, enabled);
                        break;
                    case ResourceEnums.PlaylistSettings.OverrideLinkedProperties:
                        SetEditorState(allEditors, ResourceEnums.PlaylistSettings.OverrideLinkedProperties, enabled);
                        break;
                }
            }

            /// <summary>
            /// Validates a location against the remote server. An unresolved pointer is checked
            /// again once it resolves asynchronously.
            /// </summary>
            private void UpdateLocationDataTriggerSource(string location)
            {
                // Without a connection or a location there is nothing to resolve, so no check is
                // made.
                if (_RemoteServer == null || String.IsNullOrEmpty(location))
                {
                    return;
                }
                BackboneDataPointer pointer = _RemoteServer.ResolvePointer(location);
                // A pointer that is valid now is checked at once. Otherwise
                // DataServerLocation_PointerResolved runs the same check when resolution
                // completes.
                if (pointer.IsValid)
                {
                    PlaylistItemPointerIsValid(pointer);
                    return;
                }
                pointer.PointerResolved += new EventHandler<PointerResolvedEventArgs>(DataServerLocation_PointerResolved);
            }

            private void UpdatePlaybackMode(PlaylistModeType mode, PlaylistType ptype)
            {
                // Re-entry guard. Resetting the cycle value below raises OnValueChanged, which
                // calls RefreshStates and comes back here. Without this flag that second pass
                // would run against a half-updated state. The flag is static, so it is shared by
                // every PlaylistProperty instance.
                if (resettingPlaybackCycle)
                {
                    return;
                }

                // data driven disable when date driven
                SetEditorState(_Editors, ResourceEnums.PlaylistSettings.PlaybackMode, ptype != PlaylistType.DataDriven);

                bool isEnabled = true;

                // A child under a data-driven root can pick a cycle only when its own parent is
                // Standard and the child itself is not data-driven.
                if (_RootIsDataDriven) // ( data driven parent) if child
                {
                    // Example: under a data-driven root, a standard child of a standard parent
                    // gets the cycle enabled. The same child under a data-driven parent gets it
                    // disabled.
                    isEnabled = (_ParentPlaylist.PlayType == PlaylistType.Standard && ptype != PlaylistType.DataDriven);
                }
                else
                {
                    // Outside a data-driven root, only the playlist's own type matters.
                    isEnabled = ptype != PlaylistType.DataDriven;//data driven children just disabled
                }

                SetEditorState(_Editors, ResourceEnums.PlaylistSettings.PlaybackCycle, isEnabled );

                object currentValue = GetEditorValue(_Editors, ResourceEnums.PlaylistSettings.PlaybackCycle);

                // A blank, mixed cycle is treated as Sequential, so it is never reset and never
                // enables the item count.
                PlaylistItemCycleType currentType = PlaylistItemCycleType.Sequential;


                if (currentValue != null)
                {
                    currentType = (PlaylistItemCycleType)currentValue;
                }


                // When the cycle editor is disabled, a Random or other non-sequential value is
                // forced back to Sequential. This keeps a hidden cycle type from being committed,
                // and keeps PlaybackItemCount from staying meaningful.
                if (!isEnabled && currentType != PlaylistItemCycleType.Sequential)
                {
                    // The flag is set around the assignment only, so the nested refresh triggered
                    // by the new value returns at the guard above.
                    resettingPlaybackCycle = true;
                    SetEditorValue(_Editors, ResourceEnums.PlaylistSettings.PlaybackCycle, (int)PlaylistItemCycleType.Sequential);
                    resettingPlaybackCycle = false;
                }

                //once this is disabled playback item must not be set

                if (isEnabled)
                {
                    // Example: enabled cycle with Random enables the count. With Sequential the
                    // count stays locked.
                    SetEditorState(_Editors, ResourceEnums.PlaylistSettings.PlaybackItemCount, isEnabled && currentType== PlaylistItemCycleType.Random );
                }
                else
                {
                    SetEditorState(_Editors, ResourceEnums.PlaylistSettings.PlaybackItemCount, false);
                }

                // Data-driven playlists do not use default child rules or a default duration, so
                // both editors follow the play type.
                SetEditorState(_Editors, ResourceEnums.PlaylistSettings.ChildRules, ptype != PlaylistType.DataDriven);
                SetEditorState(_Editors, ResourceEnums.PlaylistSettings.ChildDuration, ptype != PlaylistType.DataDriven);
            }

            /// <summary>
            /// Applies every dependency that hangs off the play type. The editor value arrives as a
            /// boxed int, so the PlaylistType cast can throw. The catch swallows that, so an
            /// unexpected value leaves the editor states only partly updated.
            /// </summary>
            private void CheckPlayPlayType( Object Value)
            {
                try
                {
                    // Value is the play type editor's boxed int. Unboxing it to the enum is
                    // allowed because the enum's underlying type is int.
                    PlaylistType ptype = (PlaylistType) Value;

                    if (ptype != PlaylistType.DataDriven)
                    {
                       
                        // Leaving the data-driven type clears the data source, so a stale source
                        // is never committed for a non data-driven playlist.
                        SetEditorValue(_Editors, ResourceEnums.PlaylistSettings.DataDrivenDataSource,
                            string.Empty);
                    }


                    // Only the root can change whether the tree is data-driven. Children keep the
                    // flag they were constructed with.
                    if (_IsRoot)
                    {
                        _RootIsDataDriven = ptype == PlaylistType.DataDriven;
                    }

                    // The inactivity timeout is enabled in two cases: on the root when it is
                    // data-driven, or on a data-driven child whose parent is also data-driven
                    // under a data-driven root. The && operators bind tighter than ||, so the
                    // first three terms form one group.
                    SetEditorState(_Editors, ResourceEnums.PlaylistSettings.InactivityTimeout, _ParentPlaylist.PlayType == PlaylistType.DataDriven &&  ptype == PlaylistType.DataDriven && _RootIsDataDriven || (_IsRoot && _RootIsDataDriven ));

                    // Only a data-driven playlist can pick a data source.
                    SetEditorState(_Editors, ResourceEnums.PlaylistSettings.DataDrivenDataSource, ptype == PlaylistType.DataDriven);
                    // Example: under a data-driven parent, a standard child may set its trigger
                    // but a LayoutControl child may not. Under any other parent the trigger is
                    // locked.
                    SetEditorState(_Editors, ResourceEnums.PlaylistSettings.DataTrigger, _ParentPlaylist.PlayType == PlaylistType.DataDriven && ptype != PlaylistType.LayoutControl );
               
                    if (_IsRoot)
                    {
                        // Syncing and weighting editors are created only on the root, and both
                        // lock when the root becomes data-driven.
                        SetEditorState(_Editors, ResourceEnums.PlaylistSettings.PlaylistSyncing,
                            ptype != PlaylistType.DataDriven);
                        SetEditorState(_Editors, ResourceEnums.PlaylistSettings.PlaybackWeightIsEnabled,
                            ptype != PlaylistType.DataDriven);
                    }

                    SetEditorState(_Editors, ResourceEnums.PlaylistSettings.PlaybackMode,
                        ptype != PlaylistType.DataDriven);

                    // Runs after PlaybackMode's enabled state is set, because UpdatePlaybackMode
                    // reads the play type and resets the cycle.
                    CheckPlaybackCycle();

                    // Uses the same condition as the inactivity timeout. Example: a root just
                    // switched to DataDriven enables it. A data-driven child under a standard
                    // parent does not.
                    SetEditorState(_Editors, ResourceEnums.PlaylistSettings.InterruptionMode, ptype == PlaylistType.DataDriven && _RootIsDataDriven && _ParentPlaylist.PlayType == PlaylistType.DataDriven || _IsRoot &&_RootIsDataDriven  ); //standard children items dont need
                    // The minimum play duration needs a data-driven tree and a data-driven parent;
                    // a top-level parent counts as true. The interrupt mode must also be anything
                    // but Immediate. The cast unboxes the InterruptionMode editor value; if that
                    // editor is absent, the value is null and the cast throws into the catch
                    // below.
                    SetEditorState(_Editors, ResourceEnums.PlaylistSettings.MinimumPlayDuration,
                        ptype == PlaylistType.DataDriven && _RootIsDataDriven
                            && (_ParentPlaylist.ParentPlaylist != null ? _ParentPlaylist.PlayType == PlaylistType.DataDriven : true)
                            && (Playlist.InterruptPlayback) GetEditorValue(_Editors, ResourceEnums.PlaylistSettings.InterruptionMode) !=
                                    Playlist.InterruptPlayback.Immediate);
                     // Repeated here because CheckPlaybackCycle skips UpdatePlaybackMode when the
                     // playback mode is mixed. These two editors must follow the type in that case
                     // too.
                     SetEditorState(_Editors, ResourceEnums.PlaylistSettings.ChildDuration, ptype != PlaylistType.DataDriven);
                    SetEditorState(_Editors, ResourceEnums.PlaylistSettings.ChildRules, ptype != PlaylistType.DataDriven);
                    // Called last so the item count reflects the cycle editor's final enabled
                    // state.
                    CheckPlaybackItemCount();

                }
                catch (Exception)
                {
                }
            }
            #endregion
        }

        #endregion

        #region Fields

        /// <summary>
        /// Holds the import-rules editor on the root and stays null elsewhere. The other optional
        /// editor fields are null when the dialog did not create them, and DoPropertyRefresh skips
        /// nulls.
        /// </summary>
        private PlaylistProperty _ActivateImportedProperty;
        /// <summary>
        /// Recreated for every dialog shown, and passed to every editor the dialog builds.
        /// </summary>
        private List<EditPropertyItem> _Editors;
        /// <summary>
        /// True when any selected playlist is a gallery. It switches the editor set, tab names and
        /// command bindings.
        /// </summary>
        private bool _IsGallery;
        private bool _IsRoot;
        private bool _IsRootDataDriven;
        private PlaylistProperty _NameProperty;
        private PlaylistProperty _PlaybackModeProperty;
        /// <summary>
        /// Always created, even for galleries where it is hidden, so rule checks can read the play
        /// type.
        /// </summary>
        private PlaylistProperty _PlayTypeProperty;
        private PlaylistProperty _PlaybackItemCount;
        /// <summary>
        /// Rebuilt on each ShowPlaylistPropertiesDialog call. Command handlers use it as the owner
        /// of the dialogs they open.
        /// </summary>
        private PropertyWindow _PropertyDialogWindow;
        private PlaylistProperty _RuleModeProperty;
        private PlaylistProperty _InterruptionModeProperty;
        /// <summary>
        /// Created only for non-root selections that contain a linked playlist.
        /// </summary>
        private PlaylistProperty _OverrideLinkedProperty;
        /// <summary>
        /// Created only for gallery dialogs. Its refresh locks or unlocks the renderer.
        /// </summary>
        private PlaylistProperty _MediaPlayerProperty;

        #endregion

        /// <summary>
        /// Bottom entry is the main window. Each open dialog sits above its owner.
        /// </summary>
        private Stack<Window> _WindowStack;

        #region Public constructors

        /// <summary>
        ///main class for property dialog.
        /// </summary>
        public PlaylistDialogManager(PlaylistModule module, Window mainWindow, LocalBackboneServer localServer, BackboneConnection connection)
        {
            ModuleRef = module;
            LocalServer = localServer;
            Connection = connection;
            _WindowStack = new Stack<Window>(4);
            // The main window is never popped, because WindowShowDialog pops only the window it
            // pushed. So Peek always has an owner to return.
            _WindowStack.Push(mainWindow);
        }

        #endregion

        /// <summary>
        /// Each dialog is owned by the window on top of the stack, so nested dialogs stack
        /// correctly. The finally block pops even when ShowDialog throws.
        /// </summary>
        private Nullable<bool> WindowShowDialog(Window window)
        {
            // The owner is assigned before the push, so a dialog is owned by the window that was
            // topmost when it opened.
            window.Owner = _WindowStack.Peek();
            _WindowStack.Push(window);
            try
            {
               return window.ShowDialog();
            }
            finally 
            {
                _WindowStack.Pop();
            }
        }

        #region Public Properties

        /// <summary>
        /// In this class it is only ever set to true, so once any dialog commits a change it stays
        /// true for this manager.
        /// </summary>
        public bool Modified { get; private set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Builds the editors, groups and window; shows the dialog modally; and commits every
        /// editor only when OK is pressed. Order matters here, because groups and the window both
        /// need the finished list of editors.
        /// </summary>
        public void ShowPlaylistPropertiesDialog(IList<PlayItem> playItems, bool isTimeDriven, bool isRoot, bool isRootDataDriven)
        {


            // One gallery playlist is enough to switch the whole dialog to the gallery layout.
            _IsGallery = ContainsGalleryPlaylist(playItems);
            _IsRootDataDriven = isRootDataDriven;
            _IsRoot = isRoot;

            ObservableList<PropertyItem> items = new ObservableList<PropertyItem>();
            // Must be a fresh list before SetupDialogEditors, because each editor adds itself to
            // it in its constructor.
            _Editors = new List<EditPropertyItem>();

            SetupDialogEditors(playItems, isTimeDriven, items);

            var view = new ListCollectionView(items);
            // Groups are attached after all editors exist. PlayerGroupDescription reads
            // GroupNames, which SetupDialogGroups fills here.
            SetupDialogGroups(isTimeDriven, view);

            SetupDialogWindow(playItems, view);

            if (!_IsRoot)
            {
                // For a single non-root playlist, OK is refused while the name is blank or
                // whitespace. For multi-selection, a blank name means "keep each name", and Commit
                // skips empty names.
                _PropertyDialogWindow.OKValidationFilter = p =>
                {
                    // Multi-selections skip this check, because a blank name there keeps each
                    // item's own name.
                    if (playItems.Count == 1)
                    {
                        PlaylistProperty nameEditor = PlaylistProperty.GetEditor(_Editors,
                            ResourceEnums.PlaylistSettings.Name);

                        string value = nameEditor.Value as string;

                        // Example: a name of three spaces trims to "", so the message is shown and
                        // the dialog stays open.
                        if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(value.Trim()))
                        {
                            System.Windows.Forms.MessageBox.Show(Daltemex.Playlists.Builder.Properties.Resources.ErrorPlaylistNameEmpty,
                                Daltemex.Playlists.Builder.Properties.Resources.PlaylistNameMissing, System.Windows.Forms.MessageBoxButtons.OK,
                                System.Windows.Forms.MessageBoxIcon.Information);
                            return false;
                        }
                    }

                    return true;
                };
            }

            // Shown through the window stack, so the property window is owned by the window that
            // opened it and further dialogs nest under it.
            bool? result = WindowShowDialog(_PropertyDialogWindow);

            if (result == true)
            {
                // Nothing is written unless OK returns true. Cancel or closing leaves the
                // playlists untouched.
                CommitAllChanges(items);
            }

            // Runs whether the user confirmed or cancelled.
            ShutDownDialogWindow();
         }

        private void CanExecuteEditItemDataSource(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only while the local server exists and reports a connected data server.
            e.CanExecute = isServerConnected();
        }

        private void CanExecuteEditItemRule(object sender, CanExecuteRoutedEventArgs e)
        {
            var parameter = e.Parameter as PlaylistProperty;

            // Default child rules need only the connection. The rule mode does not apply to them.
            if (parameter.Setting == ResourceEnums.PlaylistSettings.ChildRules)
            {
                e.CanExecute = isServerConnected(); ;
                return;
            }

            // Editing item rules is allowed only in UseAll mode with a connected data server.
            // ChildRules needs only the connection.
            object value = PlaylistProperty.GetEditorValue(this._Editors, ResourceEnums.PlaylistSettings.ApplyRuleMode);
            e.CanExecute = value != null && ((RuleUsageType)value) == RuleUsageType.UseAll && isServerConnected();

            // WPF queries CanExecute often, so the rule mode editor's states are re-applied
            // whenever the command is re-queried.
            _RuleModeProperty.RefreshStates();
        }

        private bool isServerConnected()
        {
            return LocalServer != null && LocalServer.IsDataServerConnected;
        }

        /// <summary>
        /// Modified becomes true if any editor changed. Every editor commits, including unchanged
        /// ones.
        /// </summary>
        private void CommitAllChanges(ObservableList<PropertyItem> items)
        {
            foreach (PropertyItem property in items)
            {
                // IsModified is read before Commit, so a committed change still counts even if
                // Commit resets it.
                if (property.IsModified)
                    Modified = true;

                // Editors whose value did not change also commit, so their cases in
                // CommitSourceValue run again with the loaded value.
                property.Commit();
            }
        }

        private bool ContainsGalleryPlaylist(IList<PlayItem> playItems)
        {
            foreach (PlayItem item in playItems)
            {
                // The as Playlist conversion gives null for a non-Playlist item, so every selected
                // item is expected to be a Playlist.
                if ((item as Playlist).IsGalleryPlaylist)
                {
                    return true;
                }
            }
            return false;

        }

        private bool ContainsLinkedPlaylist(IList<PlayItem> playItems)
        {
            foreach (PlayItem item in playItems)
            {
                // One linked playlist marks the whole selection as linked for every editor built
                // afterwards.
                if ((item as Playlist).IsLinkedPlaylist)
                {
                    return true;
                }
            }
            return false;

        }

        private bool AllOORPlaylists(IList<PlayItem> playItems)
        {
            foreach (PlayItem item in playItems)
            {
                // OOR means every selected playlist is LayoutControl. One playlist of any other
                // type makes this false.
                if ((item as Playlist).PlayType != PlaylistType.LayoutControl)//OOR
                {
                    return false;
                }
            }

            // An empty list would also return true here. The dialog always has at least one item.
            return true;
        }

        private void DoPropertyRefresh(PlaylistProperty property)
        {
            if (property != null)
            {
                // This runs the same dependency rules as a user edit, without changing any value.
                property.RefreshStates();
            }
        }

        private void ExecuteEditItemRule(object sender, ExecutedRoutedEventArgs e)
        {
            var parameter = e.Parameter as PlaylistProperty;

            // Disabled editors ignore the command, so a locked rule cannot be edited through a key
            // or button binding.
            if (parameter != null && parameter.IsEnabled)
            {
                var rules = parameter.Value as ObservableCollection<LogicExpression>;
                if (rules == null)
                {
                    // A blank, mixed rule set opens the builder empty rather than with null.
                    rules = new ObservableCollection<LogicExpression>();
                }

                // Shown with ShowDialog directly, so this dialog is not pushed on the window
                // stack.
                var dlg = new LogicEditDialog(_PropertyDialogWindow, LocalServer, rules, false);

                string name = PlaylistProperty.GetEditorValue(_Editors, ResourceEnums.PlaylistSettings.Name) as string;

                if (String.IsNullOrEmpty(name))
                {
                    name = Properties.Resources.MultipleItemsSelected;
                }

                // Only the text after the last '|' goes into the title. When there is no '|',
                // LastIndexOf returns -1, so the whole name is kept.
                dlg.Title = string.Format("{0} - {1}", Properties.Resources.RuleBuilder, name.Substring(name.LastIndexOf("|") + 1));

                bool? result = dlg.ShowDialog();

                if (result == true)
                {
                    if (dlg.Modified)
                    {
                        // Assigning Value raises OnValueChanged. The new rules reach the playlists
                        // only when the property dialog commits.
                        parameter.Value = ExpressionHelper.TransferExpressions(dlg.Expressions);
                    }
                }
            }
        }

        private void ExecuteSelectGalleryFolder(object sender, ExecutedRoutedEventArgs e)
        {
            var parameter = e.Parameter as PlaylistProperty;

            // Prompt opening explorer
            if (parameter != null && parameter.IsEnabled)
            {
                // Convert.ToString gives an empty string for a null value, so a blank folder
                // starts the picker with no path.
                BackboneDataPointer Directorypointer = PlaylistUtil.SelectNewFolder(Application.Current.MainWindow, Convert.ToString(parameter.Value), LocalServer);

                if (Directorypointer != null)
                {
                    // A cancelled picker returns null, which keeps the old folder.
                    parameter.Value = Directorypointer.FullPath;
                }

            }
        }

        private void ExecuteSelectDataSource(object sender, ExecutedRoutedEventArgs e)
        {
            var parameter = e.Parameter as PlaylistProperty;

            if (parameter != null && parameter.IsEnabled)
            {
                // The current source is passed as the starting point, and the property window owns
                // the picker.
                BackboneDataPointer pointer = PlaylistUtil.SelectDataSource(_PropertyDialogWindow,
                    LocalServer, parameter.Value as String);

                if (pointer != null)
                {
                    // Only the pointer's full path is stored. CommitSourceValue later writes it as
                    // DataTriggerSource.
                    parameter.Value = pointer.FullPath;
                }
            }
        }

        private void ExecuteSelectMediaItem(object sender, ExecutedRoutedEventArgs e)
        {
            var parameter = e.Parameter as PlaylistProperty;

            if (parameter != null)
            {
                string itemPath = PlaylistUtil.SelectPlayItemSource(LocalServer, Daltemex.Playlists.Builder.Properties.Resources.Ok,
                    parameter.Value as string, false, ModuleRef);

                // An empty result keeps the current value.
                if (!string.IsNullOrEmpty(itemPath))
                {
                    parameter.Value = itemPath;
                }
            }
        }

        private void ItemSourceProperty_ValueChanged(object sender, EventArgs e)
        {
            // Multi-selection titles are left alone. Single-item titles are rebuilt from the part
            // after the last '|'.
            if (!_PropertyDialogWindow.Title.Contains(Daltemex.Playlists.Builder.Properties.Resources.MultipleItemsSelected))
            {
                string value = _PropertyDialogWindow.Title;

                if (!string.IsNullOrEmpty(value))
                {
                    // Example: a title ending in "A|B" becomes the ItemProperties text, a space,
                    // then "B".
                    _PropertyDialogWindow.Title = String.Format("{0} {1}", Daltemex.Playlists.Builder.Properties.Resources.ItemProperties,
                        value.Substring(value.LastIndexOf("|", StringComparison.Ordinal) + 1));
                }
            }
        }

        /// <summary>
        /// Editors are created in display order. Which editors exist depends on root, gallery and
        /// linked status. Each constructor adds itself to _Editors, so later editors can see
        /// earlier ones.
        /// </summary>
        private void SetupDialogEditors(IList<PlayItem> playItems, bool isTimeDriven, ObservableList<PropertyItem> items)
        {
            // Both flags are computed once and passed to every editor, so every editor sees the
            // same linked and OOR status.
            bool isLinkedPlaylist = ContainsLinkedPlaylist(playItems);
            bool isOORPlaylist = AllOORPlaylists(playItems);

            // Holds the first item's ParentPlaylist. Gallery dialogs use its type to decide
            // whether to add DataTrigger.
            Playlist rootPlaylist = playItems[0].ParentPlaylist;

            // Created first, so its constructor finds no sibling editors yet, and its starting
            // state depends only on the root and linked flags.
            _NameProperty = new PlaylistProperty(playItems, ResourceEnums.PlaylistSettings.Name, _Editors, Connection, _IsRoot, _IsRootDataDriven, isLinkedPlaylist, isOORPlaylist);
            items.Add(_NameProperty);

            // The play type editor is always created so dependency checks can read it, but it is
            // shown only for non-gallery playlists.
            _PlayTypeProperty = new PlaylistProperty(playItems, ResourceEnums.PlaylistSettings.PlayListType, _Editors, Connection, _IsRoot, _IsRootDataDriven, isLinkedPlaylist, isOORPlaylist);
            if (!_IsGallery)
                items.Add(_PlayTypeProperty);

            // The folder editor appears only for galleries.
            if (_IsGallery)
                items.Add(new PlaylistProperty(playItems, ResourceEnums.PlaylistSettings.GalleryDataFolder, _Editors, Connection, _IsRoot, _IsRootDataDriven, isLinkedPlaylist, isOORPlaylist));

            items.Add(new PlaylistProperty(playItems, ResourceEnums.PlaylistSettings.LogContent, _Editors, Connection, _IsRoot, _IsRootDataDriven, isLinkedPlaylist, isOORPlaylist));

            // Root dialogs get syncing and look-ahead editors. Non-root linked dialogs get the
            // override checkbox instead.
            if (_IsRoot)
            {
                items.Add(new PlaylistProperty(playItems, ResourceEnums.PlaylistSettings.PlaylistSyncing, _Editors, Connection, _IsRoot, _IsRootDataDriven, isLinkedPlaylist, isOORPlaylist));
                items.Add(new PlaylistProperty(playItems, ResourceEnums.PlaylistSettings.EvaluteUpcoming, _Editors, Connection, _IsRoot, _IsRootDataDriven, isLinkedPlaylist, isOORPlaylist));
            }
            else if (isLinkedPlaylist)
            {
                // Passed as linked explicitly, so the override checkbox also starts disabled;
                // CheckOverrideSettings re-enables it.
                _OverrideLinkedProperty = new PlaylistProperty(playItems, ResourceEnums.PlaylistSettings.OverrideLinkedProperties, _Editors, Connection, _IsRoot, _IsRootDataDriven, true, isOORPlaylist);

                items.Add(_OverrideLinkedProperty);
            }

            if (_IsRoot)
            {
                // Root only. CheckRuleMode and CanAdjustPlaybackCycle read its value on the root.
                _ActivateImportedProperty = new PlaylistProperty(playItems, ResourceEnums.PlaylistSettings.EnablePlaylistRulesForImport, _Editors, Connection, _IsRoot, _IsRootDataDriven, isLinkedPlaylist, isOORPlaylist);

                items.Add(_ActivateImportedProperty);

            }

            // Only one of the two mode settings exists per dialog. CheckPlaybackCycle relies on
            // that when choosing which one to read.
            _PlaybackModeProperty = new PlaylistProperty(playItems, ((_IsGallery) ? ResourceEnums.PlaylistSettings.GalleryPlaybackMode : ResourceEnums.PlaylistSettings.PlaybackMode), _Editors, Connection, _IsRoot, _IsRootDataDriven, isLinkedPlaylist, isOORPlaylist);

            items.Add( _PlaybackModeProperty );

            items.Add(new PlaylistProperty(playItems, ResourceEnums.PlaylistSettings.PlaybackCycle, _Editors, Connection, _IsRoot, _IsRootDataDriven, isLinkedPlaylist, isOORPlaylist));

            // Kept in a field so the first refresh pass can re-evaluate it after the cycle editor
            // exists.
            _PlaybackItemCount = new PlaylistProperty(playItems, ResourceEnums.PlaylistSettings.PlaybackItemCount, _Editors, Connection, _IsRoot, _IsRootDataDriven, isLinkedPlaylist, isOORPlaylist);
            items.Add(_PlaybackItemCount);

            // Kept in a field because CanExecuteEditItemRule refreshes it whenever the rule
            // command is queried.
            _RuleModeProperty = new PlaylistProperty(playItems, ResourceEnums.PlaylistSettings.ApplyRuleMode, _Editors, Connection, _IsRoot, _IsRootDataDriven, isLinkedPlaylist, isOORPlaylist);

            items.Add(_RuleModeProperty);

            items.Add(new PlaylistProperty(playItems, ResourceEnums.PlaylistSettings.Rule, _Editors, Connection, _IsRoot, _IsRootDataDriven, isLinkedPlaylist, isOORPlaylist));

            if (_IsRoot)
            {
                items.Add(new PlaylistProperty(playItems, ResourceEnums.PlaylistSettings.PlaybackDurationOverride, _Editors, Connection, _IsRoot, _IsRootDataDriven, isLinkedPlaylist, isOORPlaylist));
                items.Add(new PlaylistProperty(playItems, ResourceEnums.PlaylistSettings.PlaybackWeightIsEnabled, _Editors, Connection, _IsRoot, _IsRootDataDriven, isLinkedPlaylist, isOORPlaylist));
            }

            items.Add(new PlaylistProperty(playItems, ResourceEnums.PlaylistSettings.ChildDuration, _Editors, Connection, _IsRoot, _IsRootDataDriven, isLinkedPlaylist, isOORPlaylist));

            // Non-root dialogs, gallery or not, get the PDF interval editor.
            if (!_IsRoot)
            {
                items.Add(new PlaylistProperty(playItems, ResourceEnums.PlaylistSettings.GalleryPDFPageInterval, _Editors, Connection, _IsRoot, _IsRootDataDriven, isLinkedPlaylist, isOORPlaylist));
            }

            items.Add(new PlaylistProperty(playItems, ResourceEnums.PlaylistSettings.ChildRules, _Editors, Connection, _IsRoot, _IsRootDataDriven, isLinkedPlaylist, isOORPlaylist));

            // Standard dialogs get the data-driven editors. Non-root ones also get the data
            // trigger.
            if (!_IsGallery)
            {
                if (!_IsRoot)
                {
                    items.Add(new PlaylistProperty(playItems, ResourceEnums.PlaylistSettings.DataTrigger, _Editors, Connection, _IsRoot, _IsRootDataDriven, isLinkedPlaylist, isOORPlaylist));
                }

                items.Add(new PlaylistProperty(playItems, ResourceEnums.PlaylistSettings.DataDrivenDataSource, _Editors, Connection, _IsRoot, _IsRootDataDriven, isLinkedPlaylist, isOORPlaylist));
                items.Add(new PlaylistProperty(playItems, ResourceEnums.PlaylistSettings.InactivityTimeout, _Editors, Connection, _IsRoot, _IsRootDataDriven, isLinkedPlaylist, isOORPlaylist));
                // Created before MinimumPlayDuration, so the interrupt mode is already in the list
                // when later checks read it.
                _InterruptionModeProperty = new PlaylistProperty(playItems, ResourceEnums.PlaylistSettings.InterruptionMode, _Editors, Connection, _IsRoot, _IsRootDataDriven, isLinkedPlaylist, isOORPlaylist);
                items.Add(_InterruptionModeProperty);

                items.Add(new PlaylistProperty(playItems, ResourceEnums.PlaylistSettings.MinimumPlayDuration, _Editors, Connection, _IsRoot, _IsRootDataDriven, isLinkedPlaylist, isOORPlaylist));
            }
            else
            {
                // A gallery shows the data trigger only when the first item's parent is
                // data-driven.
                if (rootPlaylist.PlayType == PlaylistType.DataDriven)
                    items.Add(new PlaylistProperty(playItems, ResourceEnums.PlaylistSettings.DataTrigger, _Editors, Connection, _IsRoot, _IsRootDataDriven, isLinkedPlaylist, isOORPlaylist));

                items.Add(new PlaylistProperty(playItems, ResourceEnums.PlaylistSettings.GalleryEffects, _Editors, Connection, _IsRoot, _IsRootDataDriven, isLinkedPlaylist, isOORPlaylist));
                items.Add(new PlaylistProperty(playItems, ResourceEnums.PlaylistSettings.GalleryTransitionIn, _Editors, Connection, _IsRoot, _IsRootDataDriven, isLinkedPlaylist, isOORPlaylist));
                items.Add(new PlaylistProperty(playItems, ResourceEnums.PlaylistSettings.AudioMute, _Editors, Connection, _IsRoot, _IsRootDataDriven, isLinkedPlaylist, isOORPlaylist));
                items.Add(new PlaylistProperty(playItems, ResourceEnums.PlaylistSettings.AudioVolume, _Editors, Connection, _IsRoot, _IsRootDataDriven, isLinkedPlaylist, isOORPlaylist));
                items.Add(new PlaylistProperty(playItems, ResourceEnums.PlaylistSettings.AudioBalance, _Editors, Connection, _IsRoot, _IsRootDataDriven, isLinkedPlaylist, isOORPlaylist));

                // Created before the renderer. Its refresh runs last, after the renderer exists.
                _MediaPlayerProperty = new PlaylistProperty(playItems, ResourceEnums.PlaylistSettings.MediaPlayerType, _Editors, Connection, _IsRoot, _IsRootDataDriven, isLinkedPlaylist, isOORPlaylist);
                items.Add(_MediaPlayerProperty);

                items.Add(new PlaylistProperty(playItems, ResourceEnums.PlaylistSettings.MediaRenderer, _Editors, Connection, _IsRoot, _IsRootDataDriven, isLinkedPlaylist, isOORPlaylist));
            }

            // States are refreshed only after every editor exists, because each refresh looks up
            // other editors. The rule mode refresh runs twice, first and again after Name; later
            // refreshes can override earlier ones, so this order decides the final states.
            DoPropertyRefresh(_RuleModeProperty);
            DoPropertyRefresh(_NameProperty);
            DoPropertyRefresh(_RuleModeProperty);
            DoPropertyRefresh(_PlaybackModeProperty);
            DoPropertyRefresh(_ActivateImportedProperty);
            DoPropertyRefresh(_InterruptionModeProperty);
            // The play type refresh runs after the interrupt mode refresh, so its own rule decides
            // MinimumPlayDuration's starting state.
            DoPropertyRefresh(_PlayTypeProperty);
            DoPropertyRefresh(_PlaybackItemCount);
            // On a linked child with override off, this refresh disables every editor. It runs
            // near the end so that lock is not undone by the refreshes before it.
            DoPropertyRefresh(_OverrideLinkedProperty);
            // Last, so the renderer's forced value and lock hold at the end of the first pass.
            DoPropertyRefresh(_MediaPlayerProperty);
        }

        private void OnDataUpdated(object sender, DataTransferEventArgs e)
        {

        }

        private void SetupDialogGroups(bool isTimeDriven, ListCollectionView view)
        {
            var groupDescription = new PlayerGroupDescription();

            // The names added here are the only tabs. PlayerGroupDescription checks them to choose
            // between gallery and standard tab names.
            if (!_IsGallery)
            {
                groupDescription.GroupNames.Add(Daltemex.Playlists.Builder.Properties.Resources.Playlist);
                groupDescription.GroupNames.Add(Daltemex.Playlists.Builder.Properties.Resources.DataDrivenTab);
                groupDescription.GroupNames.Add(Daltemex.Playlists.Builder.Properties.Resources.TimeDrivenTab);
                groupDescription.GroupNames.Add(Daltemex.Playlists.Builder.Properties.Resources.PlaybackSettingsTab);
            }
            else
            {
                groupDescription.GroupNames.Add(Daltemex.Playlists.Builder.Properties.Resources.GalleryPlaylistTab);
                groupDescription.GroupNames.Add(Daltemex.Playlists.Builder.Properties.Resources.PlaybackSettingsTab);
                groupDescription.GroupNames.Add(Daltemex.Playlists.Builder.Properties.Resources.GalleryItemSettingsTab);
                groupDescription.GroupNames.Add(Daltemex.Playlists.Builder.Properties.Resources.AudioTab);
            }

            if (view.GroupDescriptions != null)
            {
                // Adding the description makes the view group every row by the tab name from
                // GroupNameFromItem.
                view.GroupDescriptions.Add(groupDescription);
            }
        }

        private void ExecuteEditTransitions(object sender, ExecutedRoutedEventArgs e)
        {
            var parameter = e.Parameter as PlaylistProperty;

            // The transition picker is owned by the topmost window, which is normally the property
            // dialog.
            DialogManager dlgManager = new DialogManager(LocalServer, _WindowStack.Peek(), ModuleRef);

            Transition effect;

            // A null parameter skips the picker. Otherwise the value is replaced only when
            // SelectTransition returns true.
            if (parameter != null && dlgManager.SelectTransition(parameter.Value as Transition, out effect))
            {
                parameter.Value = effect;
            }
        }

        private void ExecuteEditEffects(object sender, ExecutedRoutedEventArgs e)
        {
           var property = e.Parameter as PlaylistProperty;
           // A blank, mixed effect passes null to the model.
           var effect = property.Value as ZoneEffect;
           var dialog = new EffectListDialog();

           // The model gets the window stack, so any dialog it opens can be owned by the topmost
           // window.
           var model = new EffectListModel(effect,_WindowStack);

           dialog.Model = model;

           // Shown through the stack, so the effect list is owned by the property window.
           Nullable<bool> result = WindowShowDialog(dialog);

           // Only OK (true) applies the effects. The effect
           // list is copied into a new ZoneEffect.
           if (result == true)
           {
               // A new ZoneEffect receives the model's effects, so the value assigned below is a
               // separate object from the one that was edited.
               var newEffect = new ZoneEffect();

               foreach (Effect item in model.Effects)
               {
                   newEffect.Effects.Add(item);
               }

               property.Value = newEffect;
           }
        }

        private void ExecuteEditDataPipeVariables(object sender, ExecutedRoutedEventArgs e)
        {
            DialogManager dlgManager = new DialogManager(LocalServer, _WindowStack.Peek(), ModuleRef);
        }

        private void SetupDialogWindow(IList<PlayItem> playItems, ListCollectionView view)
        {
            // Setup the dialog and property grid
            _PropertyDialogWindow = new PropertyWindow(Daltemex.Playlists.Builder.Properties.Resources.ItemProperties, false)
            {
                SelectionMode = SelectionMode.Extended,
                MaxWidth = 640,
                HeaderTemplate = null,
                HeaderTemplateSelector = new MetadataHeaderTemplateSelector()
            };

            // The rule command is bound for every dialog. Gallery-only commands are added only
            // when gallery editors exist.
            _PropertyDialogWindow.CommandBindings.Add(new CommandBinding(PlaylistCommands.EditItemRule, ExecuteEditItemRule, CanExecuteEditItemRule));

            if (_IsGallery)
            {
                _PropertyDialogWindow.CommandBindings.Add(new CommandBinding(PlaylistCommands.SelectGalleryFolder, ExecuteSelectGalleryFolder));
                _PropertyDialogWindow.CommandBindings.Add(new CommandBinding(PlaylistCommands.SelectTransitions, ExecuteEditTransitions));
                _PropertyDialogWindow.CommandBindings.Add(new CommandBinding(PlaylistCommands.SelectEffects, ExecuteEditEffects));
                _PropertyDialogWindow.CommandBindings.Add(new CommandBinding(PlaylistCommands.SelectDataPipeVariables, ExecuteEditDataPipeVariables));
            }

            // The data source picker is bound for all dialogs, including galleries, which have no
            // data source editor.
            _PropertyDialogWindow.CommandBindings.Add(new CommandBinding(PlaylistCommands.SelectDataSource, ExecuteSelectDataSource));

            // Defaults to the multi-selection title; a single item replaces it with the item's
            // name.
            _PropertyDialogWindow.Title = String.Format("{0} - {1}", Daltemex.Playlists.Builder.Properties.Resources.ItemProperties, Daltemex.Playlists.Builder.Properties.Resources.MultipleItemsSelected);

            if (playItems.Count == 1)
            {
                // A single item shows its own name. Multi-selections keep the generic title.
                _PropertyDialogWindow.Title = String.Format("{0} - {1}", Daltemex.Playlists.Builder.Properties.Resources.ItemProperties, playItems[0].Name);
            }

            // The grouped view becomes the grid's source, so tab grouping follows
            // SetupDialogGroups.
            _PropertyDialogWindow.Properties = view;

            _PropertyDialogWindow.CopyPasteVisible = false;
            _PropertyDialogWindow.PropertyTemplateSelector = new DefaultPropertyTemplateSelector();

            // CenterOwner uses the Owner that WindowShowDialog assigns just before showing.
            _PropertyDialogWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        /// <summary>
        /// Command bindings are removed after the dialog closes, so the handlers no longer hold
        /// this manager alive through the window.
        /// </summary>
        private void ShutDownDialogWindow()
        {
            // Removes from the front until the collection is empty, covering every binding
            // SetupDialogWindow added.
            while (_PropertyDialogWindow.CommandBindings.Count != 0)
            {
                _PropertyDialogWindow.CommandBindings.RemoveAt(0);
            }
        }

        #endregion Private Methods


        /// <summary>
        /// Used for connection checks and passed to every picker and builder dialog.
        /// </summary>
        public LocalBackboneServer LocalServer { get; set; }

        /// <summary>
        /// Read when editors are built and handed to each one as its remote server.
        /// </summary>
        public BackboneConnection Connection { get; set; }

        /// <summary>
        /// Passed to the media item picker and to the transition and effect dialog managers.
        /// </summary>
        public PlaylistModule ModuleRef { get; private set; }
    }
}
