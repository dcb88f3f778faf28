/*
 * Runs a modal property grid that edits one or more playlist items together, then writes the
 * accepted values back to each selected item. ShowPlaylistItemPropertiesDialog builds one
 * PlayItemProperty per setting, groups the rows in a ListCollectionView, binds routed commands
 * that open sub-dialogs, shows the window and commits only when it returns true. All editors of a
 * dialog share one editor list, so a value change in one editor re-runs RefreshStates and can
 * enable, disable or overwrite its siblings. Sub-dialogs opened through WindowShowDialog are owned
 * by the window on top of a stack whose bottom is the main window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Effects;
using Daltemex.Controls;
using Daltemex.Data;
using Daltemex.Module;
using Daltemex.Presentation;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Playlists;
using Daltemex.Presentation.Transitions;
using Daltemex.Presentation.Zones.Resources;

namespace Daltemex.Playlists.Builder
{
    public sealed class PlaylistItemsDialogManager
    {
        /// <summary>
        /// Open windows, with the main window at the bottom. WindowShowDialog pushes each dialog
        /// while it is open, so Peek yields the right owner for the next one. EffectListModel
        /// receives the whole stack and DialogManager its top, so their own windows are parented
        /// the same way.
        /// </summary>
        private Stack<Window> _WindowStack;
        private PlayItemProperty _dataTriggerProperty;
        /// <summary>
        /// Shared by every PlayItemProperty of the current dialog: each editor appends itself in
        /// its constructor, and all cross-editor lookups (GetEditorValue, SetEditorState,
        /// SetEditorValue, EditorExists) scan it in insertion order and act on the first match. A
        /// new list is created for each dialog.
        /// </summary>
        private List<EditPropertyItem> _editors;
        private PlayItemProperty _pdfDisplayPagesProperty;
        private PlayItemProperty _pdfPageIntervalProperty;
        private PlayItemProperty _mediaPlayerTypeProperty;
        private PlayItemProperty _mediaRendererProperty;
        private PlayItemProperty _itemSourceProperty;
        private Playlist _parentPlaylist;
        private PlayItemProperty _playTypeProperty;
        private PropertyWindow _propertyDialogWindow;
        private PlayItemProperty _ruleModeProperty;
        /// <summary>
        /// The items being edited, kept so that command handlers can reach them;
        /// ExecuteSelectMediaItem uses the first element as context for the source picker.
        /// </summary>
        private IList<PlayItem> _selectedItems;
        private Boolean _useMediaPlayer;

        public LocalBackboneServer LocalServer { get; set; }
        /// <summary>
        /// Handed to every editor, which uses it to resolve source paths on the server; when it is
        /// null, UpdateLocationEnables returns early and no item classification takes place.
        /// </summary>
        public BackboneConnection Connection { get; set; }
        public PlaylistModule ModuleRef { get; private set; }

        public PlaylistItemsDialogManager(PlaylistModule module, Window mainWindow, 
            LocalBackboneServer localServer, BackboneConnection connection)
        {
            ModuleRef = module;
            LocalServer = localServer;
            Connection = connection;

            // The main window is pushed first so Peek in WindowShowDialog has an owner to return,
            // and because each Pop follows its own Push, the stack never drops below this entry.
            _WindowStack = new Stack<Window>(4);
            _WindowStack.Push(mainWindow);    
        }

        /// <summary>
        /// Shows a window modally, owned by the current top of the stack, and keeps it pushed while
        /// open so dialogs opened from inside it are owned by it in turn. The pop in finally keeps
        /// the stack balanced even when ShowDialog throws. Returns ShowDialog's result: true for
        /// OK, false or null otherwise.
        /// </summary>
        private Boolean? WindowShowDialog(Window window)
        {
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

        /// <summary>
        /// Set to true by CommitAllChanges when any editor reports a change; nothing in this class
        /// sets it back to false, so it stays true for later dialogs run by the same manager.
        /// </summary>
        public bool Modified { get; private set; }

        /// <summary>
        /// Runs one full dialog cycle: store context, build editors, group them, configure the
        /// window, show it modally, commit on OK, then unhook handlers. Editors must exist before
        /// the view and window, because the window shows the view and the command handlers read
        /// _editors. The editors read values through First(), so playItems must not be empty.
        /// </summary>
        public void ShowPlaylistItemPropertiesDialog(IList<PlayItem> playItems, bool isTimeDriven, Playlist parentPlaylist)
        {
            _parentPlaylist = parentPlaylist;
            _selectedItems = playItems;
            
            // items is what the grid shows and what CommitAllChanges walks; _editors holds the
            // same editors for cross-lookups between them.
            var items = new ObservableList<PropertyItem>();
            _editors = new List<EditPropertyItem>();

            // Any play type other than Sequential counts as time-driven: a Sequential playlist
            // gets a DataTrigger editor and no PlayType, rule or playback-settings rows, while
            // every other type gets those three editors and no DataTrigger.
            var allTime = !(_parentPlaylist.PlayType == PlaylistType.Sequential);
            SetupDialogEditors(playItems, allTime, items);
            
            var view = new ListCollectionView(items);
            SetupDialogGroups(allTime, view);
            SetupDialogWindow(playItems, view);

            // ShowDialog yields null or false when the window is cancelled or closed; ?? false
            // treats both as a cancel, so nothing is committed. ShutDownDialogWindow runs in
            // either case.
            if (WindowShowDialog(_propertyDialogWindow) ?? false)
            {
                CommitAllChanges(items);
            }
            ShutDownDialogWindow();
        }

        /// <summary>
        /// Enables the rule-editing command only while the RuleApplied editor holds Require and the
        /// local server reports a data-server connection. A mixed RuleApplied value reads as null
        /// and disables the command. The RefreshStates call re-applies, on each requery, the rule
        /// that enables the ItemsRule editor from the same RuleApplied value.
        /// </summary>
        private void CanExecuteEditItemRule(Object sender, CanExecuteRoutedEventArgs e)
        {
            var ruleMode = PlayItemProperty.GetEditorValue(_editors, ResourceEnums.PlayItemSettings.RuleApplied);
            e.CanExecute = ruleMode != null && (RuleUsageType) ruleMode == RuleUsageType.Require &&
                           LocalServer != null && LocalServer.IsDataServerConnected;
            _ruleModeProperty.RefreshStates();
        }

        private void CanExecuteSelectMediaItem(Object sender, CanExecuteRoutedEventArgs e)
        {
            var editor = e.Parameter as PlayItemProperty;
            e.CanExecute = (editor != null && 
                            LocalServer != null && LocalServer.IsDataServerConnected &&
                            (LocalServer.IsDataServerFileCacheConnected != null &&
                            LocalServer.IsDataServerFileCacheConnected.Value));
        }

        /// <summary>
        /// Commits every editor, changed or not. Modified only records whether at least one editor
        /// reported IsModified, and that check is made before Commit is called on the same item.
        /// </summary>
        private void CommitAllChanges(ObservableList<PropertyItem> items)
        {
            foreach (var item in items)
            {
                if(item.IsModified)
                    Modified = true;
                item.Commit();
            }
        }

        /// <summary>
        /// Opens the effects list for the editor passed as command parameter, seeded with its
        /// current ZoneEffect, which is null when the value is not a ZoneEffect (for example the
        /// empty string set for layouts). On OK a new ZoneEffect is filled from the list model's
        /// effects and assigned to the editor; on cancel the value is left as it was.
        /// </summary>
        private void ExecuteEditEffects(Object sender, ExecutedRoutedEventArgs e)
        {
            var prop = e.Parameter as PlayItemProperty; //effects editor;
            if (prop != null)
            {
                var zoneEffect = prop.Value as ZoneEffect;

                var dialog = new EffectListDialog();
                var listModel = new EffectListModel(zoneEffect, _WindowStack);
               
                dialog.Model = listModel;
                if (WindowShowDialog(dialog) == true) //we OK'ed, so modified selected values
                {
                    var effects = new ZoneEffect();
                    foreach (var effect in listModel.Effects)
                    {
                        effects.Effects.Add(effect);
                    }
                    prop.Value = effects;
                }
            }
        }

        /// <summary>
        /// Opens the rule builder on the editor's expression collection, or on an empty one when
        /// the value is null or not such a collection, as happens when the selected items hold
        /// different rules. A disabled editor is ignored. The value is replaced only when the
        /// dialog returns true and reports a change, using the result of TransferExpressions.
        /// </summary>
        private void ExecuteEditItemRule(Object sender, ExecutedRoutedEventArgs e)
        {
            var property = e.Parameter as PlayItemProperty;
            if (property != null && property.IsEnabled)
            {
                var existingExpressions = property.Value as ObservableCollection<LogicExpression>;

                if (existingExpressions == null)
                {
                    existingExpressions = new ObservableCollection<LogicExpression>();
                }

                // This dialog is parented directly to the property window and shown with its own
                // ShowDialog, not through the window stack.
                var dialog = new LogicEditDialog(this._propertyDialogWindow, LocalServer, existingExpressions, false);
                Boolean? result;

                var location = PlayItemProperty.GetEditorValue(_editors, ResourceEnums.PlayItemSettings.DataServerLocation) as string;
                if (string.IsNullOrEmpty(location))
                    location = Properties.Resources.MultipleItemsSelected;

                // The title keeps only the text after the last '|': a location of
                // "Media|Promos|clip" gives RuleBuilder followed by " - clip". Without any '|',
                // LastIndexOf returns -1, the start index becomes 0 and the whole string is kept,
                // which is what happens to the MultipleItemsSelected text.
                dialog.Title = string.Format("{0} - {1}", Properties.Resources.RuleBuilder, location.Substring(location.LastIndexOf("|", StringComparison.Ordinal) + 1));

                result = dialog.ShowDialog();
                if (result != null && (result.Value && dialog.Modified))
                {
                    property.Value = ExpressionHelper.TransferExpressions(dialog.Expressions);
                }
            }
        }

        /// <summary>
        /// Lets DialogManager pick a transition, starting from the editor's current Transition and
        /// parented to the top window. The editor changes only when SelectTransition returns true;
        /// a true result with a null transition leaves the editor's value null, clearing the
        /// transition.
        /// </summary>
        private void ExecuteEditTransitions(Object sender, ExecutedRoutedEventArgs e)
        {
            var editor = e.Parameter as PlayItemProperty;
            var dialogManager = new DialogManager(LocalServer, _WindowStack.Peek(),ModuleRef);
            Transition newTransition;
            if (editor != null)
            {
                var currentRepeatItem = dialogManager.SelectTransition(editor.Value as Transition, out newTransition);
                
                if (currentRepeatItem)
                {
                    if (newTransition == null)
                    {
                        editor.Value = RandomEffectTransition.Instance;
                        editor.Value = null;
                    }
                    else
                    {
                        editor.Value = newTransition;
                    }
                }
            }
        }

        /// <summary>
        /// Asks PlaylistUtil for a new source, starting from the editor's current path with the
        /// first selected item as context. A null or empty result, such as a cancelled picker,
        /// leaves the value unchanged; a disabled editor or an empty selection does nothing.
        /// </summary>
        private void ExecuteSelectMediaItem(Object sender, ExecutedRoutedEventArgs e)
        {
            var editor = e.Parameter as PlayItemProperty;
            if (editor != null && editor.IsEnabled)
            {
                var location = string.Empty;
                var firstItem = _selectedItems.FirstOrDefault();
                if (firstItem != null)
                {
                    location = PlaylistUtil.SelectPlayItemSource(LocalServer, editor.Value as string, firstItem, ModuleRef);
                }
                if (!string.IsNullOrEmpty(location))
                {
                    editor.Value = location;
                }
            }
        }

        /// <summary>
        /// Keeps the window title in step with the source editor, but only in single-item mode: a
        /// title containing the MultipleItemsSelected text marks a multi-selection and is left
        /// alone. The new title is ItemProperties plus the last '|' segment of the source; a null
        /// or empty source keeps the old title.
        /// </summary>
        private void ItemSourceProperty_ValueChanged(Object sender, EventArgs e)
        {
            if (!_propertyDialogWindow.Title.Contains(Properties.Resources.MultipleItemsSelected))
            {
                var title = _propertyDialogWindow.Title;
                foreach (var item in _editors)
                {
                    var itemProp = item as PlayItemProperty;
                    if (itemProp != null && itemProp.Setting == ResourceEnums.PlayItemSettings.DataServerLocation)
                    {
                        title = itemProp.Value as string;
                        break;
                    }
                }
                if (!string.IsNullOrEmpty(title))
                {
                    _propertyDialogWindow.Title = string.Format("{0} {1}", Properties.Resources.ItemProperties, title.Substring(title.LastIndexOf("|") + 1));
                }
            }
        
        }

        private void PlayerTypeProperty_ValueChanged(Object sender, EventArgs e)
        {
            var MediaPlayerType = "";

            foreach (var item in _editors)
            {
                var itemProp = item as PlayItemProperty;
                if (itemProp != null && itemProp.Setting == ResourceEnums.PlayItemSettings.MediaPlayerType)
                {
                    MediaPlayerType = (itemProp.Value).ToString();
                    break;
                }
            }

            foreach (var item in _editors)
            {
                var itemProp = item as PlayItemProperty;
                if (itemProp != null && itemProp.Setting == ResourceEnums.PlayItemSettings.MediaRenderer)
                {
                    if (MediaPlayerType == "3")
                    {
                        itemProp.Value = 1;
                        itemProp.IsEnabled = false;
                    }
                    else
                    {
                        itemProp.Value = 0;
                        itemProp.IsEnabled = true;
                    }
                }
                else if (itemProp != null && itemProp.Setting == ResourceEnums.PlayItemSettings.PlayType)
                {
                    if (MediaPlayerType == "3")
                    {
                        itemProp.Value = 0;
                        itemProp.IsEnabled = false;
                    }
                    else
                    {
                        itemProp.Value = 0;
                        itemProp.IsEnabled = true;
                    }
                }
            }

          

        }

        /// <summary>
        /// Creates one editor per setting and adds it to the grid list; each constructor also
        /// appends itself to _editors. Order matters: PlayType is built before PlayDuration because
        /// the PlayDuration constructor picks its label from whether a PlayType editor is already
        /// in _editors. The editors kept in fields are the ones whose state is refreshed here or
        /// whose events are hooked.
        /// </summary>
        private void SetupDialogEditors(IList<PlayItem> playItems, Boolean isTimeDriven, ObservableList<PropertyItem> items)
        {
            _itemSourceProperty = new PlayItemProperty(playItems, ResourceEnums.PlayItemSettings.DataServerLocation, _editors, Connection);
            items.Add(_itemSourceProperty);

            // Time-driven lists get PlayType, RuleApplied and ItemsRule editors, and PlayDuration
            // is then labelled as playback duration rather than minimum image duration.
            if (isTimeDriven)
            {
                _playTypeProperty = new PlayItemProperty(playItems, ResourceEnums.PlayItemSettings.PlayType, _editors, Connection);
                items.Add(_playTypeProperty);

                _ruleModeProperty = new PlayItemProperty(playItems, ResourceEnums.PlayItemSettings.RuleApplied, _editors, Connection);
                items.Add(_ruleModeProperty);
                    
                items.Add(new PlayItemProperty(playItems, ResourceEnums.PlayItemSettings.ItemsRule, _editors, Connection));
            }

            items.Add(new PlayItemProperty(playItems, ResourceEnums.PlayItemSettings.PlayDuration, _editors, Connection));

            // Sequential lists get the DataTrigger editor instead; its RefreshStates disables it
            // when several items are selected and any of them already has a trigger value, and
            // nothing here re-enables it.
            if (!isTimeDriven)
            {
                _dataTriggerProperty = new PlayItemProperty(playItems, ResourceEnums.PlayItemSettings.DataTrigger, _editors, Connection);
                items.Add(_dataTriggerProperty);
                _dataTriggerProperty.RefreshStates();
            }
            
            items.Add(new PlayItemProperty(playItems, ResourceEnums.PlayItemSettings.AudioMute, _editors, Connection));
            items.Add(new PlayItemProperty(playItems, ResourceEnums.PlayItemSettings.AudioVolume, _editors, Connection));
            items.Add(new PlayItemProperty(playItems, ResourceEnums.PlayItemSettings.AudioBalance, _editors, Connection));

            items.Add(new PlayItemProperty(playItems, ResourceEnums.PlayItemSettings.Effects, _editors, Connection));
            items.Add(new PlayItemProperty(playItems, ResourceEnums.PlayItemSettings.Transitions, _editors, Connection));

            _mediaPlayerTypeProperty = new PlayItemProperty(playItems, ResourceEnums.PlayItemSettings.MediaPlayerType, _editors, Connection);
            items.Add(_mediaPlayerTypeProperty);

            _mediaRendererProperty = new PlayItemProperty(playItems, ResourceEnums.PlayItemSettings.MediaRenderer, _editors, Connection);
            items.Add(_mediaRendererProperty);

            _pdfDisplayPagesProperty = new PlayItemProperty(playItems, ResourceEnums.PlayItemSettings.PDFDisplayPages, _editors, Connection);
            items.Add(_pdfDisplayPagesProperty);
            // Both PDF editors start disabled; CheckEditorStates turns them on later only when
            // every selected item is a PDF file.
            _pdfDisplayPagesProperty.IsEnabled = false;

            _pdfPageIntervalProperty = new PlayItemProperty(playItems, ResourceEnums.PlayItemSettings.PDFPageInterval, _editors, Connection);
            items.Add(_pdfPageIntervalProperty);
            _pdfPageIntervalProperty.IsEnabled = false;

            //Events prior to setting List and CollectionView objects
            _itemSourceProperty.ValueChanged += ItemSourceProperty_ValueChanged;
            // State refreshes run only after every editor exists, because each looks up siblings
            // in _editors and a lookup of an editor not yet created finds nothing. Refreshing the
            // source may resolve its location on the server and, through
            // PlaylistItemPointerIsValid, change the first item's type and sibling editor states.
            _itemSourceProperty.RefreshStates();

            // For a player type of "3" this refresh sets the renderer editor to 1 and the play
            // type to 0 and disables both; the PlayType refresh below then does nothing, since it
            // skips that player type as well.
            _mediaPlayerTypeProperty.RefreshStates();
            _mediaRendererProperty.RefreshStates();
            // PlayType and RuleApplied editors exist only for time-driven lists, so their fields
            // stay null otherwise.
            if (_playTypeProperty != null)
                _playTypeProperty.RefreshStates();
            if(_ruleModeProperty != null)
                _ruleModeProperty.RefreshStates();
        }

        /// <summary>
        /// Groups the grid rows with PlayerGroupDescription. Names in GroupNames create those
        /// groups up front in the order added, so Content comes first and, for time-driven lists,
        /// playback settings second; other groups, such as audio and metadata, appear as items map
        /// to them.
        /// </summary>
        private static void SetupDialogGroups(Boolean isTimeDriven, ListCollectionView view)
        {
            var groupDescription = new PlayerGroupDescription();
            groupDescription.GroupNames.Add(Properties.Resources.Content);
            if (isTimeDriven)
                groupDescription.GroupNames.Add(Properties.Resources.PlaybackSettingsTab);

            if (view.GroupDescriptions != null)
                view.GroupDescriptions.Add(groupDescription);
        }

        /// <summary>
        /// Configures the property window for this dialog: multi-select rows, a 640 maximum width,
        /// header and property template selectors, the command bindings, a title and the grouped
        /// view as its properties.
        /// </summary>
        private void SetupDialogWindow(IList<PlayItem> playItems, ListCollectionView view)
        {
            _propertyDialogWindow = new PropertyWindow(Properties.Resources.ItemProperties, false);
            _propertyDialogWindow.SelectionMode = SelectionMode.Extended;
            _propertyDialogWindow.MaxWidth = 640;
            _propertyDialogWindow.HeaderTemplate = null;
            _propertyDialogWindow.HeaderTemplateSelector = new MetadataHeaderTemplateSelector();

            // Routed commands raised by the editor templates arrive here with the editor as
            // command parameter; only EditItemRule gets a CanExecute handler.
            _propertyDialogWindow.CommandBindings.Add(new CommandBinding(PlaylistCommands.SelectMediaItem, ExecuteSelectMediaItem));
            _propertyDialogWindow.CommandBindings.Add(new CommandBinding(PlaylistCommands.EditItemRule, ExecuteEditItemRule, CanExecuteEditItemRule));
            _propertyDialogWindow.CommandBindings.Add(new CommandBinding(PlaylistCommands.SelectTransitions, ExecuteEditTransitions));
            _propertyDialogWindow.CommandBindings.Add(new CommandBinding(PlaylistCommands.SelectEffects, ExecuteEditEffects));

            _propertyDialogWindow.Title = Properties.Resources.MultipleItemsSelected;
            // A single item shows its own path's last '|' segment in the title; with several items
            // the title stays MultipleItemsSelected, which ItemSourceProperty_ValueChanged treats
            // as the multi-selection marker.
            if (playItems.Count == 1)
            {
                var path = playItems[0].DataServerItemPath;
                _propertyDialogWindow.Title = string.Format("{0} {1}", Properties.Resources.ItemProperties, path.Substring(path.LastIndexOf("|") + 1));
            }

            _propertyDialogWindow.Properties = view;
            _propertyDialogWindow.CopyPasteVisible = false;
            _propertyDialogWindow.PropertyTemplateSelector = new DefaultPropertyTemplateSelector();
            _propertyDialogWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        /// <summary>
        /// Runs after the dialog closes, accepted or not, removing every command binding and
        /// detaching the source editor's event so the window and editors no longer call into this
        /// manager's handlers.
        /// </summary>
        private void ShutDownDialogWindow()
        {
            while (_propertyDialogWindow.CommandBindings.Count != 0)
            {
                _propertyDialogWindow.CommandBindings.RemoveAt(0);
            }

            _mediaPlayerTypeProperty.ValueChanged -= PlayerTypeProperty_ValueChanged;
            _itemSourceProperty.ValueChanged -= ItemSourceProperty_ValueChanged;
        }

        /// <summary>
        /// Maps each grid row to a group name: rows that are not PlayItemProperty, such as metadata
        /// fields, go to the metadata group; the two rule settings go to the playback settings tab;
        /// the three audio settings go to the audio tab; every other setting goes to Content.
        /// </summary>
        private sealed class PlayerGroupDescription : GroupDescription
        {
            public override object GroupNameFromItem(Object item, int level, CultureInfo culture)
            {
                var prop = item as PlayItemProperty;
                if (prop == null)
                {
                    return MetadataHeaderTemplateSelector.GroupName.Metadata;
                }

                switch (prop.Setting)
                {
                    case ResourceEnums.PlayItemSettings.RuleApplied:
                    case ResourceEnums.PlayItemSettings.ItemsRule:
                        return Properties.Resources.PlaybackSettingsTab;
                    case ResourceEnums.PlayItemSettings.AudioVolume:
                    case ResourceEnums.PlayItemSettings.AudioBalance:
                    case ResourceEnums.PlayItemSettings.AudioMute:
                        return Properties.Resources.AudioTab;
                    default:
                        return Properties.Resources.Content;
                }
            }
        }

        private class AddSorter : IComparer
        {
            #region IComparer Members
            public int Compare(Object x, Object y)
            {
                var xprop = x as PlayItemProperty;
                var yprop = y as PlayItemProperty;
                if (x is PlayItemProperty && y is MetadataFieldItem)
                    return 1;
                if (y is PlayItemProperty && x is MetadataFieldItem)
                    return -1;
                if (xprop != null && yprop != null)
                    return (int)xprop.Setting - (int)yprop.Setting;
                if (x is MetadataFieldItem && yprop != null)
                    return -1;
                if (y is MetadataFieldItem && xprop != null)
                    return 1;
                if (x is MetadataFieldItem && y is MetadataFieldItem)
                    return ((x as MetadataFieldItem)).Name.CompareTo((y as MetadataFieldItem).Name);
                return 0;
            }
            #endregion
        }

        /// <summary>
        /// One grid row bound to a single setting across all selected items. GetSourceValue shows
        /// the value the items share, or a fallback when they differ, and CommitSourceValue writes
        /// the edited value to each item. Holding the shared editor list lets a change to this row
        /// adjust the enabled state and values of sibling rows through RefreshStates.
        /// </summary>
        private sealed class PlayItemProperty : EditPropertyItem
        {
            private readonly List<EditPropertyItem> _editors;
            private readonly BackboneConnection _remoteServer;
            private readonly IEnumerable<PlayItem> _selectedItems;
            /// <summary>
            /// Re-entry guard for CheckEditorStates on this editor: set just before the method
            /// forces PlayType to Duration and cleared at the end of each call.
            /// </summary>
            private bool _changingPlayState = false;

            public ResourceEnums.PlayItemSettings Setting { get; private set; }

            public event EventHandler ValueChanged;

            /// <summary>
            /// Picks the row label and editor template for the setting; a setting without a case
            /// keeps the base defaults. Initialize runs before this editor joins the shared list,
            /// so the PlayDuration label depends only on editors added earlier.
            /// </summary>
            public PlayItemProperty(IEnumerable<PlayItem> selectedItems,
                ResourceEnums.PlayItemSettings setting, List<EditPropertyItem> allEditors, BackboneConnection remoteServer)
            {
                _selectedItems = selectedItems;
                _editors = allEditors;
                Setting = setting;
                _remoteServer = remoteServer;

                switch (setting)
                {
                    case ResourceEnums.PlayItemSettings.PlayType:
                        Name = Properties.Resources.PlaybackType;
                        Editor = ResourceHelper.Resources["PlayTypeEditor"] as DataTemplate;
                        break;
                    case ResourceEnums.PlayItemSettings.DataServerLocation:
                        Name = Properties.Resources.Source;
                        Editor = ResourceHelper.Resources["MediaSourceEditor"] as DataTemplate;
                        break;
                    case ResourceEnums.PlayItemSettings.PlayDuration:
                        // A PlayType editor exists only in time-driven dialogs, so its presence
                        // selects the playback-duration label; otherwise the row is the minimum
                        // image duration.
                        if (EditorExists(_editors, ResourceEnums.PlayItemSettings.PlayType))
                            Name = Properties.Resources.PlaybackDuration;
                        else
                            Name = Properties.Resources.MinimumImageDuration;
                        Editor = ResourceHelper.Resources["TimeSpanEditor"] as DataTemplate;
                        break;
                    case ResourceEnums.PlayItemSettings.DataTrigger:
                        Name = Properties.Resources.DataTriggerValue;
                        Editor = ResourceHelper.Resources["NameEditor"] as DataTemplate;
                        break;
                    case ResourceEnums.PlayItemSettings.RuleApplied:
                        Name = Properties.Resources.RuleApplied;
                        Editor = ResourceHelper.Resources["RuleTypeEditor"] as DataTemplate;
                        break;
                    case ResourceEnums.PlayItemSettings.ItemsRule:
                        Name = Properties.Resources.ItemsRule;
                        Editor = ResourceHelper.Resources["RuleEditor"] as DataTemplate;
                        break;
                    case ResourceEnums.PlayItemSettings.AudioVolume:
                        Name = ZoneResourcesHelper.GetPropertyString(ZonePropertyEnum.ActiveAudioControl__AudioVolume);
                        Editor = ResourceHelper.Resources["VolumeEditor"] as DataTemplate;
                        break;
                    case ResourceEnums.PlayItemSettings.AudioMute:
                        Name = ZoneResourcesHelper.GetPropertyString(ZonePropertyEnum.ActiveAudioControl__AudioMute);
                        Editor = ResourceHelper.Resources["BooleanEditor"] as DataTemplate;
                        break;
                    case ResourceEnums.PlayItemSettings.AudioBalance:
                        Name = ZoneResourcesHelper.GetPropertyString(ZonePropertyEnum.ActiveAudioControl__Balance);
                        Editor = ResourceHelper.Resources["BalanceEditor"] as DataTemplate;
                        break;
                    case ResourceEnums.PlayItemSettings.MediaPlayerType:
                        Name = ZoneResourcesHelper.GetPropertyString(ZonePropertyEnum.MediaPlayer__MediaPlayerType);
                        Editor = ResourceHelper.Resources["MediaPlayerTypeEditor"] as DataTemplate;
                        break;
                    case ResourceEnums.PlayItemSettings.MediaRenderer:
                        Name = ZoneResourcesHelper.GetPropertyString(ZonePropertyEnum.MediaPlayer__MediaRender);
                        Editor = ResourceHelper.Resources["MediaRenderTypeEditor"] as DataTemplate;
                        break;
                    case ResourceEnums.PlayItemSettings.PDFDisplayPages:
                        Name = ZoneResourcesHelper.GetPropertyString(ZonePropertyEnum.MediaPlayer__PDFPages);
                        Editor = ResourceHelper.Resources["PDFDisplayPagesEditor"] as DataTemplate;
                        break;
                    case ResourceEnums.PlayItemSettings.PDFPageInterval:
                        Name = ZoneResourcesHelper.GetPropertyString(ZonePropertyEnum.MediaPlayer__PDFInterval);
                        Editor = ResourceHelper.Resources["TimeSpanEditor"] as DataTemplate;
                        break;
                    case ResourceEnums.PlayItemSettings.Transitions:
                        Name = Properties.Resources.TransitionIn;
                        Editor = ResourceHelper.Resources["TransitionsEditor"] as DataTemplate;
                        break;
                    case ResourceEnums.PlayItemSettings.Effects:
                        Name = ZoneResourcesHelper.GetPropertyString(ZonePropertyEnum.ActiveVisualControl__Effects);
                        Editor = ResourceHelper.Resources["EffectsEditor"] as DataTemplate;
                        break;
                }

                Initialize();
                allEditors.Add(this);
            }
            

            /// <summary>
            /// Returns the Value of the first editor for the setting, or null when no such editor
            /// exists; a null result can also mean that editor's value is null.
            /// </summary>
            public static object GetEditorValue(IEnumerable<EditPropertyItem> properties, ResourceEnums.PlayItemSettings setting)
            {
                foreach (var item in properties)
                {
                    var thisItem = item as PlayItemProperty;
                    if (thisItem != null && thisItem.Setting == setting)
                    {
                        return thisItem.Value;
                    }
                }
                return null;
            }

            /// <summary>
            /// Re-applies the dependency rules attached to this editor's setting. It runs after
            /// every value change and once per editor during setup; settings without a case have no
            /// dependents.
            /// </summary>
            public void RefreshStates()
            {
                switch (Setting)
                {
                    // A known location is resolved on the server to learn whether the item is a
                    // layout, media, image or PDF, which then drives the sibling editors.
                    case ResourceEnums.PlayItemSettings.DataServerLocation:
                        if (Value != null)
                            UpdateLocationEnables(Value as String);
                        break;
                    // The play-type rules apply only when the player type is known and is not "3";
                    // a mixed, null player type also skips them.
                    case ResourceEnums.PlayItemSettings.PlayType:
                        if (Value != null)
                        {
                            var editor = GetEditorValue(_editors, ResourceEnums.PlayItemSettings.MediaPlayerType);

                            if (editor != null && !editor.ToString().Equals("3"))
                            {
                                UpdatePlayType(Value);
                                
                                CheckEditorStates();
                            }
                        }
                        break;
                    case ResourceEnums.PlayItemSettings.DataTrigger:
                        if(DataTriggersAlreadySet())
                            SetEditorState(_editors, ResourceEnums.PlayItemSettings.DataTrigger, false);
                        break;
                    // ItemsRule is enabled only while RuleApplied is Require; a mixed RuleApplied
                    // value reads as null and disables it.
                    case ResourceEnums.PlayItemSettings.RuleApplied:
                        var ruleUsage = GetEditorValue(_editors, ResourceEnums.PlayItemSettings.RuleApplied);
                        SetEditorState(_editors, ResourceEnums.PlayItemSettings.ItemsRule, ruleUsage != null && (RuleUsageType)ruleUsage == RuleUsageType.Require);
                        break;
                    case ResourceEnums.PlayItemSettings.MediaPlayerType:
                       
                        // Player type "3" pins MediaRenderer to 1 and PlayType to 0 and disables
                        // both; any other known player type re-enables them without touching their
                        // values. A mixed, null player type changes nothing.
                        var playerType = GetEditorValue(_editors, ResourceEnums.PlayItemSettings.MediaPlayerType);

                        if (playerType != null)
                        {
                            if (playerType.ToString().Equals("3"))
                            {
                                SetEditorValue(_editors, ResourceEnums.PlayItemSettings.MediaRenderer,1);
                                SetEditorValue(_editors, ResourceEnums.PlayItemSettings.PlayType,0);

                                SetEditorState(_editors, ResourceEnums.PlayItemSettings.MediaRenderer, false);
                                SetEditorState(_editors, ResourceEnums.PlayItemSettings.PlayType, false);
                            }
                            else
                            {
                                SetEditorState(_editors, ResourceEnums.PlayItemSettings.MediaRenderer, true);
                                SetEditorState(_editors, ResourceEnums.PlayItemSettings.PlayType, true);
                            }
                        }
                        
                        break;
                    default:
                        break;
                }
            }

            /// <summary>
            /// Writes the editor's final value to each selected item for this setting. Enum-backed
            /// settings arrive as the boxed ints GetSourceValue produced and are cast back; in the
            /// try blocks the cast or conversion happens before the loop, so a failing cast is
            /// caught and no item changes.
            /// </summary>
            protected override void CommitSourceValue(Object value)
            {
                switch (Setting)
                {
                    case ResourceEnums.PlayItemSettings.PlayType:
                        try
                        {
                            // Null or any non-int value fails this unboxing, and the catch leaves
                            // every item's duration type as it was.
                            var plt = (int)value;
                            foreach (var playItem in _selectedItems)
                            {
                                playItem.DurationType = (PlaylistItemDurationType)plt;
                            }
                        }
                        catch (Exception)
                        { }
                        break;
                    case ResourceEnums.PlayItemSettings.DataServerLocation:
                        var location = value as String;
                        if (location == Properties.Resources.MultipleItemsSelected) //Skip Update
                            break; 
                        // Item names take the last '|' segment of the path: "Media|Promos|clip"
                        // names each item "clip". A null location clears each path but keeps the
                        // names.
                        foreach (var playItem in _selectedItems)
                        {
                            playItem.DataServerItemPath = location;
                            if (location != null)
                                playItem.Name = (location.Substring(location.LastIndexOf("|",StringComparison.Ordinal) + 1));
                        }
                        break;
                    case ResourceEnums.PlayItemSettings.PlayDuration:
                        // Mixed durations are shown as zero by GetSourceValue, so zero committed
                        // for several items means untouched and each item keeps its own duration.
                        // For a single item zero becomes 10 seconds.
                        var periodTicks = (TimeSpan)value;
                        if (periodTicks == TimeSpan.Zero)
                        {
                            if (_selectedItems.Count() != 1)
                                break;
                            periodTicks = new TimeSpan(0, 0, 10);
                        }
                        foreach (var playItem in _selectedItems)
                        {
                            playItem.Duration = periodTicks;
                        }
                        break;
                    case ResourceEnums.PlayItemSettings.DataTrigger:
                        // Triggers are numbered only for multi-selections and only into items
                        // whose trigger is empty; filled items keep theirs. A number seeds a
                        // sequence: "5" over three empty items gives "5", "6" and "7". When every
                        // item already has a trigger, a number assigns nothing.
                        var input = value as String;

                        if (_selectedItems.Count() > 1)
                        {
                            var number = 0;
                            if (Int32.TryParse(input, out number))
                            {
                                var i = 0;
                                foreach (PlayItem playItem in _selectedItems)
                                {
                                    if (string.IsNullOrEmpty(playItem.DataTriggerValue))
                                    {
                                        playItem.DataTriggerValue = (number + i).ToString();
                                        i++;
                                    }
                                }
                                break;
                            }
                            else if (input != null && input.Length == 1)
                            {
                                // If it's a letter then make it all caps.
                                input = input.ToUpper();
                                Char cInput = input[0];
                                Int32 code = Convert.ToInt16(cInput);
                                var digit = 0;

                                // Only A to Z (codes 65 to 90) are sequenced, wrapping back to A
                                // with a growing numeric suffix: "y" over four empty items gives
                                // "Y", "Z", "A1" and "B1". Items skipped for having a trigger do
                                // not use up a letter.
                                if (code >= 65 && code < 91)
                                {
                                    foreach (PlayItem playItem in _selectedItems)
                                    {
                                        if(!String.IsNullOrEmpty(playItem.DataTriggerValue))
                                            continue;
                                        
                                        playItem.DataTriggerValue = string.Format("{0}{1}", Convert.ToChar(code),
                                                                                  (digit == 0? "" : digit.ToString()));
                                        code++;
                                        if (code == 91)
                                        {
                                            code = 65;
                                            digit++;
                                        }
                                    }
                                    break;
                                }
                            }
                        }

                        // Everything else is copied unchanged to each item, overwriting existing
                        // triggers: any single-item edit, a single non-letter character, longer
                        // text or null.
                        foreach (PlayItem playItem in _selectedItems)
                        {
                            playItem.DataTriggerValue = input;
                        }
                        break;
                    case ResourceEnums.PlayItemSettings.RuleApplied:
                        try
                        {
                            foreach (var playItem in _selectedItems)
                            {
                                playItem.RuleMode = (RuleUsageType)value;
                            }
                        }
                        catch (Exception)
                        { }
                        break;
                    // A null or non-collection value leaves each item's rules as they were;
                    // otherwise the same collection is assigned to each item.
                    case ResourceEnums.PlayItemSettings.ItemsRule:
                        try
                        {
                            var rules = value as ObservableCollection<LogicExpression>;
                            if (rules != null)
                            {
                                foreach (var playItem in _selectedItems)
                                {
                                    playItem.PlaybackRules = rules;
                                }
                            }
                        }
                        catch (Exception)
                        { }
                        break;
                    case ResourceEnums.PlayItemSettings.AudioVolume:
                        try
                        {
                            var volume = (double)value;
                            foreach (var playItem in _selectedItems)
                            {
                                playItem.AudioVolume = volume;
                            }
                        }
                        catch (Exception) { }
                        break;
                    case ResourceEnums.PlayItemSettings.AudioMute:
                        // Null means mute was left mixed and is not written. Otherwise the string
                        // form decides: a bool true or the text "True" mutes, anything else
                        // unmutes.
                        if (value == null)
                            break;
                        var mute = (value.ToString().ToLower().Equals("true"));
                        foreach (var playItem in _selectedItems)
                        {
                            playItem.AudioMute = mute;
                        }
                        break;
                    case ResourceEnums.PlayItemSettings.AudioBalance:
                        try
                        {
                            var balance = (double)value;
                            foreach (var playItem in _selectedItems)
                            {
                                playItem.AudioBalance = balance;
                            }
                        }
                        catch (Exception) { }
                        break;
                    case ResourceEnums.PlayItemSettings.MediaPlayerType:
                        try
                        {
                            var playerType = (int)value;
                            foreach (var playItem in _selectedItems)
                            {
                                playItem.MediaPlayerType = (MediaPlayerTypes)playerType;
                            }
                        }
                        catch (Exception) { }
                        break;
                    case ResourceEnums.PlayItemSettings.MediaRenderer:
                        try
                        {
                            var renderType = (int)value;
                            foreach (var playItem in _selectedItems)
                            {
                                playItem.MediaRenderType = (MediaRenderer)renderType;
                            }
                        }
                        catch (Exception) { }
                        break;
                    case ResourceEnums.PlayItemSettings.Transitions:
                        try
                        {
                            // Any value that is not a Transition, including null, becomes null and
                            // clears the incoming transition on each item.
                            var transIn = (value as Transition);
                            foreach (var playItem in _selectedItems)
                            {
                                playItem.TransitionIn = transIn;
                            }
                        }
                        catch (Exception) { }
                        break;
                    case ResourceEnums.PlayItemSettings.Effects:
                        try
                        {
                            // Layout items never receive effects. A value that is not a
                            // ZoneEffect, such as the empty string set for layouts, becomes null
                            // and clears effects on the other items.
                            var zoneEffect = (value as ZoneEffect);
                            foreach (var playItem in _selectedItems)
                            {
                                if(playItem.ItemType != PlaylistItemType.Layout)
                                    playItem.ZoneEffects = zoneEffect;
                            }
                        }
                        catch (Exception) { }
                        break;
                    case ResourceEnums.PlayItemSettings.PDFDisplayPages:
                        try
                        {
                            string pageDisplay = (value as string);
                            foreach (var playItem in _selectedItems)
                            {
                                playItem.PDFDisplayPages = pageDisplay;
                            }
                        }
                        catch (Exception) { }
                        break;
                    case ResourceEnums.PlayItemSettings.PDFPageInterval:
                        try
                        {
                            var pageInterval = (TimeSpan)value;
                            foreach (var playItem in _selectedItems)
                            {
                                playItem.PDFPageDuration = pageInterval;
                            }
                        }
                        catch (Exception) { }
                        break;
                }
            }

            /// <summary>
            /// Reads the shown value from the first selected item when CommonSettingValue says all
            /// items agree. Enum settings are returned as Int32 for the editor templates. When
            /// items differ most settings return null, but PlayDuration shows zero, PDFPageInterval
            /// 10 seconds and PDFDisplayPages "All"; these fallbacks are what CommitSourceValue
            /// receives if the user leaves them alone.
            /// </summary>
            protected override Object GetSourceValue()
            {
                switch (Setting)
                {
                    case ResourceEnums.PlayItemSettings.PlayType:
                        if (CommonSettingValue(Setting))
                            return (Int32)_selectedItems.First().DurationType;
                        break;
                    case ResourceEnums.PlayItemSettings.DataServerLocation:
                        if (CommonSettingValue(Setting))
                            return _selectedItems.First().DataServerItemPath;
                        break;
                    case ResourceEnums.PlayItemSettings.PlayDuration:
                        if (CommonSettingValue(Setting))
                            return _selectedItems.First().Duration;
                        return new TimeSpan(0, 0, 0);
                    case ResourceEnums.PlayItemSettings.DataTrigger:
                        if (CommonSettingValue(Setting))
                            return _selectedItems.First().DataTriggerValue;
                        break;
                    case ResourceEnums.PlayItemSettings.RuleApplied:
                        if (CommonSettingValue(Setting))
                            return (Int32)_selectedItems.First().RuleMode;
                        break;
                    case ResourceEnums.PlayItemSettings.ItemsRule:
                        if (CommonSettingValue(Setting))
                            return _selectedItems.First().PlaybackRules;
                        break;
                    case ResourceEnums.PlayItemSettings.AudioVolume:
                        if (CommonSettingValue(Setting))
                            return _selectedItems.First().AudioVolume;
                        break;
                    case ResourceEnums.PlayItemSettings.AudioMute:
                        if (CommonSettingValue(Setting))
                            return _selectedItems.First().AudioMute;
                        break;
                    case ResourceEnums.PlayItemSettings.AudioBalance:
                        if (CommonSettingValue(Setting))
                            return _selectedItems.First().AudioBalance;
                        break;
                    case ResourceEnums.PlayItemSettings.MediaPlayerType:
                        if (CommonSettingValue(Setting))
                            return (Int32)_selectedItems.First().MediaPlayerType;
                        break;
                    case ResourceEnums.PlayItemSettings.MediaRenderer:
                        if (CommonSettingValue(Setting))
                            return (Int32)_selectedItems.First().MediaRenderType;
                        break;
                    case ResourceEnums.PlayItemSettings.Transitions:
                        if (CommonSettingValue(Setting))
                            return _selectedItems.First().TransitionIn;
                        break;
                    case ResourceEnums.PlayItemSettings.Effects:
                        if (CommonSettingValue(Setting))
                            return _selectedItems.First().ZoneEffects;
                        break;
                    case ResourceEnums.PlayItemSettings.PDFPageInterval:
                        if (CommonSettingValue(Setting))
                            return _selectedItems.First().PDFPageDuration;
                        return new TimeSpan(0, 0, 10);
                    case ResourceEnums.PlayItemSettings.PDFDisplayPages:
                        if (CommonSettingValue(Setting))
                            return _selectedItems.First().PDFDisplayPages;
                        return "All";
                }
                return null;
            }

            /// <summary>
            /// After the base handling, each value change notifies ValueChanged subscribers (for
            /// the source editor, the manager's title update) and then re-runs this editor's
            /// dependency rules, so one change can cascade into siblings through SetEditorValue.
            /// </summary>
            protected override void OnValueChanged(Object value)
            {
                base.OnValueChanged(value);

                if (ValueChanged != null)
                    ValueChanged(this, new EventArgs());

                RefreshStates();
            }

            /// <summary>
            /// Derives which editors are usable from the kinds of items selected. For all images,
            /// PlayType is disabled and forced to Duration, PlayDuration is enabled and the player,
            /// renderer and audio editors are disabled. Otherwise PlayType is enabled and
            /// PlayDuration follows whether the play type is Duration; without a PlayType editor,
            /// duration is disabled and audio and player editors are enabled.
            /// </summary>
            private void CheckEditorStates()
            {
                // Forcing PlayType below changes an editor value, which can re-enter this method
                // through OnValueChanged and RefreshStates; with the flag set, a re-entry on this
                // same editor skips straight to the PDF step.
                if (!_changingPlayState)
                {
                    // If all the items are images then force the PlayType to Duration
                    var allImageItems = true;
                    foreach (var playItem in _selectedItems)
                    {
                        if (playItem.ItemType != PlaylistItemType.Image)
                        {
                            allImageItems = false;
                            break;
                        }
                    }
                    if (allImageItems)
                    {
                        if (EditorExists(_editors, ResourceEnums.PlayItemSettings.PlayType))
                        {
                            SetEditorState(_editors, ResourceEnums.PlayItemSettings.PlayType, false);

                            // A blank (mixed) play type is forced to Duration as well.
                            var value = GetEditorValue(_editors, ResourceEnums.PlayItemSettings.PlayType) as int?;
                            if (value != (int)PlaylistItemDurationType.Duration)
                            {
                                _changingPlayState = true;

                                SetEditorValue(_editors, ResourceEnums.PlayItemSettings.PlayType, (Int32)PlaylistItemDurationType.Duration);
                            }
                        }
                        SetEditorState(_editors, ResourceEnums.PlayItemSettings.PlayDuration, true);
                        SetEditorState(_editors, ResourceEnums.PlayItemSettings.MediaPlayerType, false);
                        SetEditorState(_editors, ResourceEnums.PlayItemSettings.MediaRenderer, false);
                        MediaTabEditorState(false);
                    }
                    else
                    {
                        if (EditorExists(_editors, ResourceEnums.PlayItemSettings.PlayType))
                        {
                            SetEditorState(_editors, ResourceEnums.PlayItemSettings.PlayType, true);

                            var playTypeValue = GetEditorValue(_editors, ResourceEnums.PlayItemSettings.PlayType);
                            if (playTypeValue != null && (PlaylistItemDurationType)playTypeValue == PlaylistItemDurationType.Duration)
                            {
                                SetEditorState(_editors, ResourceEnums.PlayItemSettings.PlayDuration, true);
                            }
                            else
                            {
                                SetEditorState(_editors, ResourceEnums.PlayItemSettings.PlayDuration, false);
                            }

                            // Only the first item is checked: if it is a layout, the audio and
                            // player editors are disabled for the whole selection.
                            var mediaCanPlayToEnd = !(_selectedItems.First().ItemType == PlaylistItemType.Layout);

                            MediaTabEditorState(mediaCanPlayToEnd);
                        }
                        else
                        {
                            SetEditorState(_editors, ResourceEnums.PlayItemSettings.PlayDuration, false);

                            MediaTabEditorState(true);
                        }
                    }
                }

                //Now set the pdf editors state
                var allPDF = true;
                // A single non-PDF item turns the PDF editors off. This step also runs during a
                // guarded re-entry, and for an all-PDF selection it disables the audio and player
                // editors again, overriding the choices made above.
                foreach (var playItem in _selectedItems)
                {
                    if (!playItem.IsPDFFile())
                    {
                        allPDF = false;
                        break;
                    }
                }

                PdfEditorState(allPDF);
                // Cleared on every path, including the re-entry, so the guard covers only one
                // forced PlayType change.
                _changingPlayState = false;
            }

            /// <summary>
            /// Reports whether each selected item matches the first one on this editor's setting.
            /// Settings without a case here, such as DataTrigger, count as common, so
            /// GetSourceValue shows the first item's value for them. The selection must not be
            /// empty, since First() is called.
            /// </summary>
            private Boolean CommonSettingValue(ResourceEnums.PlayItemSettings playItemSettings)
            {
                switch (Setting)
                {
                    case ResourceEnums.PlayItemSettings.PlayType:
                        var dType = _selectedItems.First().DurationType;
                        foreach (var playItem in _selectedItems)
                        {
                            if (playItem.DurationType != dType)
                                return false;
                        }
                        break;
                    case ResourceEnums.PlayItemSettings.DataServerLocation:
                        var dsLoc = _selectedItems.First().DataServerItemPath;
                        foreach (var playItem in _selectedItems)
                        {
                            if (!playItem.DataServerItemPath.Equals(dsLoc))
                                return false;
                        }
                        break;
                    case ResourceEnums.PlayItemSettings.PlayDuration:
                        var duration = _selectedItems.First().Duration;
                        foreach (var playItem in _selectedItems)
                        {
                            if (!playItem.Duration.Equals(duration))
                                return false;
                        }
                        break;
                    case ResourceEnums.PlayItemSettings.PDFPageInterval:
                        var interval = _selectedItems.First().PDFPageDuration;
                        foreach (var playItem in _selectedItems)
                        {
                            if (!playItem.PDFPageDuration.Equals(interval))
                                return false;
                        }
                        break;
                    case ResourceEnums.PlayItemSettings.PDFDisplayPages:
                        var display = _selectedItems.First().PDFDisplayPages;
                        foreach (var playItem in _selectedItems)
                        {
                            if (!playItem.PDFDisplayPages.Equals(display))
                                return false;
                        }
                        break;
                    case ResourceEnums.PlayItemSettings.RuleApplied:
                        var ruleMode = _selectedItems.First().RuleMode;
                        foreach (var playItem in _selectedItems)
                        {
                            if (playItem.RuleMode != ruleMode)
                                return false;
                        }
                        break;
                    case ResourceEnums.PlayItemSettings.ItemsRule:
                        var rules = _selectedItems.First().PlaybackRules;
                        foreach (var playItem in _selectedItems)
                        {
                            if (playItem.PlaybackRules != rules)
                                return false;
                        }
                        break;
                    case ResourceEnums.PlayItemSettings.AudioVolume:
                        var volume = _selectedItems.First().AudioVolume;
                        foreach (var playItem in _selectedItems)
                        {
                            if (playItem.AudioVolume != volume)
                                return false;
                        }
                        break;
                    case ResourceEnums.PlayItemSettings.AudioMute:
                        var mute = _selectedItems.First().AudioMute;
                        foreach (var playItem in _selectedItems)
                        {
                            if (playItem.AudioMute != mute)
                                return false;
                        }
                        break;
                    case ResourceEnums.PlayItemSettings.AudioBalance:
                        var balance = _selectedItems.First().AudioBalance;
                        foreach (var playItem in _selectedItems)
                        {
                            if (playItem.AudioBalance != balance)
                                return false;
                        }
                        break;
                    case ResourceEnums.PlayItemSettings.MediaPlayerType:
                        var mType = _selectedItems.First().MediaPlayerType;
                        foreach (var playItem in _selectedItems)
                        {
                            if (playItem.MediaPlayerType != mType)
                                return false;
                        }
                        break;
                    case ResourceEnums.PlayItemSettings.MediaRenderer:
                        var mRend = _selectedItems.First().MediaRenderType;
                        foreach (var playItem in _selectedItems)
                        {
                            if (playItem.MediaRenderType != mRend)
                                return false;
                        }
                        break;
                    case ResourceEnums.PlayItemSettings.Transitions:
                        var transitionIn = _selectedItems.First().TransitionIn;
                        foreach (var playItem in _selectedItems)
                        {
                            if (playItem.TransitionIn != transitionIn)
                                return false;
                        }
                        break;
                    case ResourceEnums.PlayItemSettings.Effects:
                        var zoneEffects = _selectedItems.First().ZoneEffects;
                        foreach (var playItem in _selectedItems)
                        {
                            if (playItem.ZoneEffects != zoneEffects)
                                return false;
                        }
                        break;
                }
                return true;
            }

            /// <summary>
            /// Handles a pointer that resolved after UpdateLocationEnables subscribed to it; the
            /// handler detaches itself first, so each pointer triggers the classification once.
            /// </summary>
            private void DataServerLocation_PointerResolved(Object sender, PointerResolvedEventArgs e)
            {
                var pointer = sender as BackboneDataPointer;
                if (sender != null && pointer != null)
                {
                    pointer.PointerResolved -= DataServerLocation_PointerResolved;
                    PlaylistItemPointerIsValid(pointer);
                }
            }

            /// <summary>
            /// True only for multi-selections in which at least one item already has a trigger
            /// value; a single item never blocks editing.
            /// </summary>
            private bool DataTriggersAlreadySet()
            {
                if (_selectedItems.Count() > 1)
                {
                    foreach (var playItem in _selectedItems)
                    {
                        if (!String.IsNullOrEmpty(playItem.DataTriggerValue))
                            return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Used to detect a time-driven dialog, since only those have a PlayType editor.
            /// </summary>
            private static Boolean EditorExists(IEnumerable<EditPropertyItem> properties, ResourceEnums.PlayItemSettings setting)
            {
                foreach (var item in properties)
                {
                    var thisItem = item as PlayItemProperty;
                    if (thisItem != null && thisItem.Setting == setting)
                        return true;
                }
                return false;
            }

            /// <summary>
            /// Enables or disables the three audio editors and the player and renderer editors as
            /// one set.
            /// </summary>
            private void MediaTabEditorState(Boolean mediaCanPlayToEnd)
            {
                SetEditorState(_editors, ResourceEnums.PlayItemSettings.AudioBalance, mediaCanPlayToEnd);
                SetEditorState(_editors, ResourceEnums.PlayItemSettings.AudioMute, mediaCanPlayToEnd);
                SetEditorState(_editors, ResourceEnums.PlayItemSettings.AudioVolume, mediaCanPlayToEnd);

                SetEditorState(_editors, ResourceEnums.PlayItemSettings.MediaPlayerType, mediaCanPlayToEnd);
                SetEditorState(_editors, ResourceEnums.PlayItemSettings.MediaRenderer, mediaCanPlayToEnd);
            }

            /// <summary>
            /// For an all-PDF selection the audio and player editors are switched off; the two PDF
            /// editors follow the flag in both cases. A non-PDF selection does not re-enable the
            /// audio or player editors here.
            /// </summary>
            private void PdfEditorState(Boolean isPdf)
            {
                if(isPdf)
                {
                    SetEditorState(_editors, ResourceEnums.PlayItemSettings.AudioBalance, false);
                    SetEditorState(_editors, ResourceEnums.PlayItemSettings.AudioMute, false);
                    SetEditorState(_editors, ResourceEnums.PlayItemSettings.AudioVolume, false);

                    SetEditorState(_editors, ResourceEnums.PlayItemSettings.MediaPlayerType, false);
                    SetEditorState(_editors, ResourceEnums.PlayItemSettings.MediaRenderer, false);
                }
                SetEditorState(_editors, ResourceEnums.PlayItemSettings.PDFDisplayPages, isPdf);
                SetEditorState(_editors, ResourceEnums.PlayItemSettings.PDFPageInterval, isPdf);
            }

            /// <summary>
            /// Classifies the server item the pointer refers to and adjusts editors to match. Only
            /// the first selected item's ItemType is rewritten: Layout when the server reports a
            /// layout (its effects editor is then set to an empty string), otherwise Media when it
            /// can play to end and Image when it cannot. A lookup that yields no BackboneDataItem
            /// leaves everything as it was.
            /// </summary>
            private void PlaylistItemPointerIsValid(BackboneDataPointer pointer)
            {
                var dataItem = _remoteServer[pointer] as BackboneDataItem;
                if (dataItem != null)
                {
                    var canPlayToEnd = PlaylistCommon.CanPlayToEnd(_remoteServer, dataItem);
                    var isLayout = PlaylistCommon.IsLayout(_remoteServer, dataItem);

                    if (isLayout)
                    {
                        _selectedItems.First().ItemType = PlaylistItemType.Layout;
                        SetEditorValue(_editors,ResourceEnums.PlayItemSettings.Effects,String.Empty);
                    }
                    else
                    {
                        _selectedItems.First().ItemType = canPlayToEnd ? PlaylistItemType.Media : PlaylistItemType.Image;    
                    }
                    SetEditorState(_editors, ResourceEnums.PlayItemSettings.Effects, !isLayout);

                    // CheckEditorStates runs before the final MediaTabEditorState call, so that
                    // call wins: audio and player editors end up enabled only for a playable item
                    // that is neither a layout nor a PDF.
                    CheckEditorStates();

                    bool isPdf = PlaylistCommon.IsPdfFile(_remoteServer, dataItem);
                    MediaTabEditorState(canPlayToEnd && !isLayout && !isPdf);
                }
            }

            /// <summary>
            /// Sets IsEnabled on the first editor for the setting and stops; a missing editor is
            /// ignored, which is how rules on PlayType or DataTrigger pass quietly in dialogs that
            /// lack those rows.
            /// </summary>
            private static void SetEditorState(IEnumerable<EditPropertyItem> properties, ResourceEnums.PlayItemSettings setting, bool enabled)
            {
                foreach (var item in properties)
                {
                    var thisItem = item as PlayItemProperty;
                    if (thisItem != null && thisItem.Setting == setting)
                    {
                        thisItem.IsEnabled = enabled;
                        break;
                    }
                }
            }

            /// <summary>
            /// Assigns the value to the first editor for the setting, ignoring a missing editor.
            /// For the source editor RefreshStates is also called, so the new location is resolved
            /// at once.
            /// </summary>
            private static void SetEditorValue(IEnumerable<EditPropertyItem> properties, ResourceEnums.PlayItemSettings setting, object value)
            {
                foreach (var item in properties)
                {
                    var thisItem = item as PlayItemProperty;
                    if (thisItem != null && thisItem.Setting == setting)
                    {
                        thisItem.Value = value;
                        if(thisItem.Setting == ResourceEnums.PlayItemSettings.DataServerLocation)
                            thisItem.RefreshStates();
                        break;
                    }
                }
            }

            /// <summary>
            /// Resolves the path to a server pointer; with no connection or an empty path nothing
            /// happens. A valid pointer is classified at once; otherwise classification waits for
            /// PointerResolved, so editor states can change after the dialog is already showing.
            /// </summary>
            private void UpdateLocationEnables(String location)
            {
                if (_remoteServer == null || String.IsNullOrEmpty(location))
                {
                    return;
                }
                
                BackboneDataPointer pointer = _remoteServer.ResolvePointer(location);
                if (pointer.IsValid)
                {
                    PlaylistItemPointerIsValid(pointer);
                }
                else
                {
                    pointer.PointerResolved += DataServerLocation_PointerResolved;
                }
            }
        

            /// <summary>
            /// PlayDuration is editable only while the play type is Duration; a value that does not
            /// cast to PlaylistItemDurationType is ignored and leaves the duration editor's state
            /// as it was.
            /// </summary>
            private void UpdatePlayType(object Value)
            {
                try
                {
                    var playType = (PlaylistItemDurationType)Value;

                    SetEditorState(_editors, ResourceEnums.PlayItemSettings.PlayDuration, playType == PlaylistItemDurationType.Duration);

                }
                catch (Exception)
                { }
            }
             
        }


    }
}
