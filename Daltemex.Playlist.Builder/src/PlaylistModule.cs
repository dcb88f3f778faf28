/*
 * Connects the playlist builder to a hosting studio as an add-in and turns most user actions into
 * WPF routed commands. Init registers icons, names and lifecycle handlers on the host's
 * Properties. Activate builds the main form and ribbon through Initialize, hands them to the host,
 * and queues web server startup on the dispatcher. InitializeCommands binds each command to a
 * CanExecute handler, which gates it on the main form's state (shutdown flag, open tabs, tree
 * selection, playback state, data server connection), and an Executed handler, which mostly
 * forwards to a MainForm method. The form and ribbon live in _ModuleMainForm and _RibbonLayout;
 * the ribbon is built from the form, so the form must exist first. StudioUnloaded clears both
 * fields so that the next activation builds fresh ones.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DevComponents.WpfRibbon;

using Daltemex.Moxie.ImageResources;
using Daltemex.Playlists.Builder.Properties;
using Daltemex.Module;

using Daltemex.Presentation;
using Daltemex.Data;
using Daltemex.Presentation.Playlists;
using Daltemex.StaticWebServer;
using Daltemex.Presentation.Transitions;
using Daltemex.Presentation.Effects;

namespace Daltemex.Playlists.Builder
{
    /// <summary>
    /// Holds the add-in's UI objects and is the single place where routed commands meet the main
    /// form; almost every handler below reads _ModuleMainForm.
    /// </summary>
    public class PlaylistModule : AddInBase
    {
        /// <summary>
        /// Static and not readonly; Init copies it into Properties.Name, which DoLocalization also
        /// passes to the host, while the localized name goes to ModuleNameLocalized instead.
        /// </summary>
        public static string ApplicationName = "Playlist Builder";
        public static readonly Guid PlaylistApplicationGuid = new Guid("EE92826D-FA89-4b3d-A4E0-49657507CD52");
        /// <summary>
        /// Being const, its value is compiled into any assembly that references it, so a change
        /// only reaches those assemblies when they are rebuilt.
        /// </summary>
        public const string ApplicationMajorVersion = "6";
        /// <summary>
        /// Filled on first read of LargeIcon and then reused; SmallIcon caches its image the same
        /// way in the next field.
        /// </summary>
        private BitmapImage _AppImage;
        private BitmapImage _AppSmallImage;
        /// <summary>
        /// Null until InitializeMainForm runs or the ModuleMainForm setter assigns it, and set back
        /// to null by StudioUnloaded; the execute handlers below mostly dereference it without a
        /// null check.
        /// </summary>
        private MainForm _ModuleMainForm;
        private OptionsForm _OptionForm;
        /// <summary>
        /// Built from whatever _ModuleMainForm holds at creation time and cleared together with it
        /// on unload.
        /// </summary>
        private ModuleRibbonLayout _RibbonLayout;
        /// <summary>
        /// Captured from Host in Init, after base.Init has run.
        /// </summary>
        private HostBase _Studio;

        /// <summary>
        /// Forwards the item to the form's player view selection; before the form exists the call
        /// is simply ignored.
        /// </summary>
        public void ChildItem(string item)
        {
            if (_ModuleMainForm != null)
            {
                _ModuleMainForm.SelectPlayerView(item);
            }
        }

        /// <summary>
        /// Appends one CommandBinding per command to the element's own collection and returns that
        /// same collection; SetupCommands calls it with the main form, so the commands work for
        /// focus anywhere inside that form. WPF calls the CanExecute handlers whenever it requeries
        /// command state, so those handlers run often and must stay cheap.
        /// </summary>
        public CommandBindingCollection InitializeCommands(UIElement element)
        {
            CommandBindingCollection bindings = element.CommandBindings;
            // AddAction and ViewAction both expect a PresentationEvent as the command parameter.
            bindings.Add(new CommandBinding(PlaylistCommands.AddAction, new ExecutedRoutedEventHandler(OnExecuteAddAction), new CanExecuteRoutedEventHandler(OnCanExecuteAddAction)));
            bindings.Add(new CommandBinding(PlaylistCommands.ViewAction, new ExecutedRoutedEventHandler(OnExecuteViewAction), new CanExecuteRoutedEventHandler(OnCanExecuteViewAction)));
            // These six action-button commands share one Executed handler whose body is empty.
            // Their visible effect comes from OnCanExecuteActionButton, which tells them apart by
            // e.Command and pushes a checked state into each button's parameter.
            bindings.Add(new CommandBinding(PlaylistCommands.ActionButtonStart, new ExecutedRoutedEventHandler(OnExecuteActionButton), new CanExecuteRoutedEventHandler(OnCanExecuteActionButton)));
            bindings.Add(new CommandBinding(PlaylistCommands.ActionButtonEnd, new ExecutedRoutedEventHandler(OnExecuteActionButton), new CanExecuteRoutedEventHandler(OnCanExecuteActionButton)));
            bindings.Add(new CommandBinding(PlaylistCommands.ActionButtonChildStart, new ExecutedRoutedEventHandler(OnExecuteActionButton), new CanExecuteRoutedEventHandler(OnCanExecuteActionButton)));
            bindings.Add(new CommandBinding(PlaylistCommands.ActionButtonChildEnd, new ExecutedRoutedEventHandler(OnExecuteActionButton), new CanExecuteRoutedEventHandler(OnCanExecuteActionButton)));
            bindings.Add(new CommandBinding(PlaylistCommands.ActionButtonOutOfRange, new ExecutedRoutedEventHandler(OnExecuteActionButton), new CanExecuteRoutedEventHandler(OnCanExecuteActionButton)));
            bindings.Add(new CommandBinding(PlaylistCommands.ActionButtonInactivity, new ExecutedRoutedEventHandler(OnExecuteActionButton), new CanExecuteRoutedEventHandler(OnCanExecuteActionButton)));
            bindings.Add(new CommandBinding(PlaylistCommands.AddPlaylist, new ExecutedRoutedEventHandler(OnExecuteAddPlaylist), new CanExecuteRoutedEventHandler(OnCanExecuteAddPlaylist)));
            bindings.Add(new CommandBinding(PlaylistCommands.AddOutOfRangePlaylist, new ExecutedRoutedEventHandler(OnExecuteAddOutOfRangePlaylist), new CanExecuteRoutedEventHandler(OnCanExecuteAddOutOfRangePlaylist)));
            bindings.Add(new CommandBinding(PlaylistCommands.ImportPlaylist, new ExecutedRoutedEventHandler(OnExecuteImportPlaylist), new CanExecuteRoutedEventHandler(OnCanExecuteImportPlaylist)));
            bindings.Add(new CommandBinding(PlaylistCommands.AddLayout, new ExecutedRoutedEventHandler(OnExecuteAddLayout), new CanExecuteRoutedEventHandler(OnCanExecuteAddLayout)));
            bindings.Add(new CommandBinding(PlaylistCommands.AddContent, new ExecutedRoutedEventHandler(OnExecuteAddContent), new CanExecuteRoutedEventHandler(OnCanExecuteAddContent)));
            bindings.Add(new CommandBinding(PlaylistCommands.AddPdf, new ExecutedRoutedEventHandler(OnExecuteAddPdf), new CanExecuteRoutedEventHandler(OnCanExecuteAddPdf)));
            bindings.Add(new CommandBinding(PlaylistCommands.AddGallery, new ExecutedRoutedEventHandler(OnExecuteAddGallery), new CanExecuteRoutedEventHandler(OnCanExecuteAddGallery)));
            bindings.Add(new CommandBinding(PlaylistCommands.MoveDown, new ExecutedRoutedEventHandler(OnExecuteMoveDown), new CanExecuteRoutedEventHandler(OnCanExecuteMoveDown)));
            bindings.Add(new CommandBinding(PlaylistCommands.MoveUp, new ExecutedRoutedEventHandler(OnExecuteMoveUp), new CanExecuteRoutedEventHandler(OnCanExecuteMoveUp)));
            // ExpandAll and CollapseAll share the outlining rule, so both enable and disable
            // together.
            bindings.Add(new CommandBinding(PlaylistCommands.ExpandAll, new ExecutedRoutedEventHandler(OnExecuteExpandAll), new CanExecuteRoutedEventHandler(OnCanExecuteOutlining)));
            bindings.Add(new CommandBinding(PlaylistCommands.CollapseAll, new ExecutedRoutedEventHandler(OnExecuteCollapseAll), new CanExecuteRoutedEventHandler(OnCanExecuteOutlining)));
            // Opening a linked playlist reuses the same enable rule as the Open command.
            bindings.Add(new CommandBinding(PlaylistCommands.OpenLinkedPlaylist, new ExecutedRoutedEventHandler(OnExecuteLinkedPlaylistOpen), new CanExecuteRoutedEventHandler(OnCanExecutePlaylistOpen)));
            bindings.Add(new CommandBinding(PlaylistCommands.EditItemRule, new ExecutedRoutedEventHandler(OnExecuteItemRule), new CanExecuteRoutedEventHandler(OnCanExecuteItemRule)));
            bindings.Add(new CommandBinding(PlaylistCommands.EditChildRule, new ExecutedRoutedEventHandler(OnExecuteChildRule), new CanExecuteRoutedEventHandler(OnCanExecuteChildRule)));
            bindings.Add(new CommandBinding(PlaylistCommands.OpenInLayoutDesigner, new ExecutedRoutedEventHandler(OnExecuteOpenInLayoutDesigner), new CanExecuteRoutedEventHandler(OnCanOpenInLayoutDesigner)));

            // The transport commands below are gated by handlers that test ShutDownRequest and
            // ActivePlaylist directly rather than through MainFormChecksOut.
            bindings.Add(new CommandBinding(PlaylistCommands.PlayFirst, new ExecutedRoutedEventHandler(OnExecutePlayFirst), new CanExecuteRoutedEventHandler(OnCanExecutePlayFirst)));
            bindings.Add(new CommandBinding(PlaylistCommands.PlayPrevious, new ExecutedRoutedEventHandler(OnExecutePlayPrevious), new CanExecuteRoutedEventHandler(OnCanExecutePlayPrevious)));
            bindings.Add(new CommandBinding(PlaylistCommands.Play, new ExecutedRoutedEventHandler(OnExecutePlay), new CanExecuteRoutedEventHandler(OnCanExecutePlay)));
            bindings.Add(new CommandBinding(PlaylistCommands.Stop, new ExecutedRoutedEventHandler(OnExecuteStop), new CanExecuteRoutedEventHandler(OnCanExecuteStop)));
            bindings.Add(new CommandBinding(PlaylistCommands.PlayNext, new ExecutedRoutedEventHandler(OnExecutePlayNext), new CanExecuteRoutedEventHandler(OnCanExecutePlayNext)));
            bindings.Add(new CommandBinding(PlaylistCommands.PlayPause, new ExecutedRoutedEventHandler(OnExecutePause), new CanExecuteRoutedEventHandler(OnCanExecutePause)));
            bindings.Add(new CommandBinding(PlaylistCommands.PlayNext, new ExecutedRoutedEventHandler(OnExecutePlayNext), new CanExecuteRoutedEventHandler(OnCanExecutePlayNext)));
            bindings.Add(new CommandBinding(PlaylistCommands.Preview, new ExecutedRoutedEventHandler(OnExecutePreview), new CanExecuteRoutedEventHandler(OnCanExecutePreview)));

            // No CanExecute handler is given here; WPF then treats a binding that has an Executed
            // handler as executable, so New is always enabled once this binding is reached.
            bindings.Add(new CommandBinding(ApplicationCommands.New, new ExecutedRoutedEventHandler(OnExecutePlaylistNew)));
            // Save and SaveAs share OnCanExecutePlaylistSave, so both follow the same
            // stopped-and-playable rule.
            bindings.Add(new CommandBinding(ApplicationCommands.Save, new ExecutedRoutedEventHandler(OnExecutePlaylistSave), new CanExecuteRoutedEventHandler(OnCanExecutePlaylistSave)));
            bindings.Add(new CommandBinding(ApplicationCommands.SaveAs, new ExecutedRoutedEventHandler(OnExecutePlaylistSaveAs), new CanExecuteRoutedEventHandler(OnCanExecutePlaylistSave)));
            bindings.Add(new CommandBinding(ApplicationCommands.Open, new ExecutedRoutedEventHandler(OnExecutePlaylistOpen), new CanExecuteRoutedEventHandler(OnCanExecutePlaylistOpen)));
            bindings.Add(new CommandBinding(ApplicationCommands.Close, new ExecutedRoutedEventHandler(OnExecutePlaylistClose), new CanExecuteRoutedEventHandler(OnCanExecutePlaylistClose)));
            bindings.Add(new CommandBinding(ApplicationCommands.Delete, new ExecutedRoutedEventHandler(OnExecutePlaylistDelete), new CanExecuteRoutedEventHandler(OnCanExecutePlaylistDelete)));
            // Properties is a custom command; SetupCommands adds its Alt+Return and F4 gestures
            // after these bindings exist.
            bindings.Add(new CommandBinding(PlaylistCommands.Properties, new ExecutedRoutedEventHandler(OnExecuteEditProperties), new CanExecuteRoutedEventHandler(OnCanExecuteEditProperties)));
            bindings.Add(new CommandBinding(ApplicationCommands.Cut, new ExecutedRoutedEventHandler(OnExecutePlaylistCut), new CanExecuteRoutedEventHandler(OnCanExecutePlaylistCut)));
            bindings.Add(new CommandBinding(ApplicationCommands.Copy, new ExecutedRoutedEventHandler(OnExecutePlaylistCopy), new CanExecuteRoutedEventHandler(OnCanExecutePlaylistCopy)));
            bindings.Add(new CommandBinding(ApplicationCommands.Paste, new ExecutedRoutedEventHandler(OnExecutePlaylistPaste), new CanExecuteRoutedEventHandler(OnCanExecutePlaylistPaste)));
            return bindings;
        }

        /// <summary>
        /// Base guard for most CanExecute handlers: a form exists, no shutdown is in progress, at
        /// least one tab is open and a tree visual is active. Because &amp;&amp; short-circuits,
        /// the later members are read only when the form is non-null. It does not check
        /// ActivePlaylist or the visual's MoxieTree, so handlers that need those test them
        /// separately.
        /// </summary>
        private bool MainFormChecksOut()
        {
            return _ModuleMainForm != null && !_ModuleMainForm.ShutDownRequest && _ModuleMainForm.TabCount() > 0 && _ModuleMainForm.ActiveMoxieTreeVisual != null;
        }

        /// <summary>
        /// Null-safe chain down to the local server's connection flag; it performs the same test as
        /// WeAreConnectedToDataServer.
        /// </summary>
        private bool IsDataServerConnected()
        {
            return _ModuleMainForm != null && _ModuleMainForm.LocalServer != null && _ModuleMainForm.LocalServer.IsDataServerConnected;
        }

        /// <summary>
        /// Does two jobs on every requery. It writes into the button parameter whether the
        /// selection already has handlers for the matching event, and it decides whether the button
        /// is enabled. If the opening guard fails, neither happens and e.CanExecute keeps its
        /// default of false. Example: for ActionButtonChildStart the button shows checked when
        /// HasEvents(ChildStartEvent) is true, and it is enabled only if no shutdown is pending,
        /// linked-playlist properties are not in use and EvaluateCanAddAction(true) succeeds.
        /// </summary>
        private void OnCanExecuteActionButton(object sender, CanExecuteRoutedEventArgs e)
        {
            if (MainFormChecksOut() && SomethingIsSelected() && AllTheSameType())
            {
                // The parameter object carries the toggle state back to the ribbon button.
                IButtonCommandParameter param = e.Parameter as IButtonCommandParameter;
               
                // Stays false for any command that none of the branches below match.
                bool check = false;
                
                if (e.Command == PlaylistCommands.ActionButtonStart)
                {
                    check = _ModuleMainForm.HasEvents(PlayItem.PlayStartEvent);
                }
                else if (e.Command == PlaylistCommands.ActionButtonEnd)
                {
                    check = _ModuleMainForm.HasEvents(PlayItem.PlayEndEvent);
                }
                else if (e.Command == PlaylistCommands.ActionButtonChildStart)
                {
                    check = _ModuleMainForm.HasEvents(Playlist.ChildStartEvent);
                }
                else if (e.Command == PlaylistCommands.ActionButtonChildEnd)
                {
                    check = _ModuleMainForm.HasEvents(Playlist.ChildEndEvent);
                }
                else if (e.Command == PlaylistCommands.ActionButtonOutOfRange)
                {
                    check = _ModuleMainForm.HasEvents(Playlist.OutOfRangeEvent);
                }
                else if (e.Command == PlaylistCommands.ActionButtonInactivity)
                {
                    check = _ModuleMainForm.HasEvents(Playlist.InactivityEvent);
                }
                
                // The checked state and the ValueChanged flag are written before the enable
                // decision, so the button reflects event handlers even when it ends up disabled.
                param.IsChecked = check;
                param.ValueChanged = true;
                
                // Starts from disabled, and exactly one of the three branches below then replaces
                // this value.
                e.CanExecute = false;

                if (e.Command == PlaylistCommands.ActionButtonOutOfRange)
                {
                    // Out-of-range actions need data-driven evaluation to pass and linked-playlist
                    // properties to be unused.
                    e.CanExecute = !_ModuleMainForm.ShutDownRequest && _ModuleMainForm.EvaluateDataDrivenAction() && !_ModuleMainForm.UsingLinkedPlaylistProperties();
                }
                else if (e.Command == PlaylistCommands.ActionButtonInactivity)
                {
                    // Inactivity adds one more condition to the out-of-range rule: the playlist
                    // must not be time-based.
                    e.CanExecute = !_ModuleMainForm.ShutDownRequest && !_ModuleMainForm.EvaluateIsTimeBased() && _ModuleMainForm.EvaluateDataDrivenAction() && !_ModuleMainForm.UsingLinkedPlaylistProperties();
                }
                else
                {
                    // Covers the four start/end buttons; the argument to EvaluateCanAddAction is
                    // true only for the two child variants.
                    e.CanExecute = !_ModuleMainForm.ShutDownRequest && !_ModuleMainForm.UsingLinkedPlaylistProperties() && _ModuleMainForm.EvaluateCanAddAction((e.Command == PlaylistCommands.ActionButtonChildStart || e.Command == PlaylistCommands.ActionButtonChildEnd));
                }
            }
        }

        /// <summary>
        /// Returns false only when the selection mixes playlists and non-playlists. An empty
        /// selection leaves both flags false and returns true. The foreach casts each selected
        /// object to PlayItem, so every entry must be one. It reads SelectedItems from the tree
        /// visual itself, whereas the other selection helpers read them from its MoxieTree.
        /// </summary>
        private bool AllTheSameType()
        {
            if (_ModuleMainForm == null || _ModuleMainForm.ActiveMoxieTreeVisual == null)
                return false;

            bool foundPlaylist = false;
            bool foundNonPlaylist = false;
            foreach (PlayItem item in _ModuleMainForm.ActiveMoxieTreeVisual.SelectedItems)
            {
                if (item.IsPlaylist)
                    foundPlaylist = true;
                else
                    foundNonPlaylist = true;
            }

            // Example: one playlist plus one content item sets both flags, so the result is false.
            if (foundNonPlaylist && foundPlaylist)
                return false;

            return true;
        }

        /// <summary>
        /// Besides enabling the command, this handler calls ShowHideActions with the event
        /// parameter, so that side effect repeats each time WPF requeries the command. The hard
        /// cast to PresentationEvent throws for any other parameter type, while a null parameter
        /// stays null.
        /// </summary>
        private void OnCanExecuteAddAction(object sender, CanExecuteRoutedEventArgs e)
        {
            if (MainFormChecksOut() && SomethingIsSelected() && !_ModuleMainForm.UsingLinkedPlaylistProperties())
            {
                PresentationEvent ev = (PresentationEvent)e.Parameter;

                e.CanExecute = true;
                // With no event or no active playlist, the command stays enabled but
                // ShowHideActions is skipped.
                if (ev == null || _ModuleMainForm.ActivePlaylist == null)
                    return;

                _ModuleMainForm.ShowHideActions(ev);
            }
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// Adding media content, a PDF, a gallery or a layout all share this rule: the form passes
        /// the base guard, exactly one tree item is selected and EvaluateCanItems agrees.
        /// </summary>
        private void OnCanExecuteAddContent(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = MainFormChecksOut() && SingleItemSelected() && _ModuleMainForm.EvaluateCanItems();
        }

        private void OnCanExecuteAddPdf(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = MainFormChecksOut() && SingleItemSelected() && _ModuleMainForm.EvaluateCanItems();
        }

        private void OnCanExecuteAddGallery(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = MainFormChecksOut() && SingleItemSelected() && _ModuleMainForm.EvaluateCanItems();
        }

        private void OnCanExecuteAddLayout(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = MainFormChecksOut() && SingleItemSelected() && _ModuleMainForm.EvaluateCanItems();
        }

        /// <summary>
        /// An out-of-range playlist has its own evaluation and also needs an active playlist.
        /// </summary>
        private void OnCanExecuteAddOutOfRangePlaylist(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = MainFormChecksOut() && SingleItemSelected() && _ModuleMainForm.EvaluateCanOutOfRange() && _ModuleMainForm.ActivePlaylist != null;
        }

        /// <summary>
        /// The playlist type itself is decided at execute time from the string parameter; only the
        /// location is checked here.
        /// </summary>
        private void OnCanExecuteAddPlaylist(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = MainFormChecksOut() && SingleItemSelected() && _ModuleMainForm.EvaluateCanItems() && _ModuleMainForm.ActivePlaylist != null;
        }

        /// <summary>
        /// Sets the command enabled without any condition.
        /// </summary>
        private void OnCanExecuteAlways(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Follows the same pattern as the action buttons: the toggle shows whether child item
        /// rules exist. When the guard fails, neither the toggle nor e.CanExecute is touched, so
        /// the command stays disabled.
        /// </summary>
        private void OnCanExecuteChildRule(object sender, CanExecuteRoutedEventArgs e)
        {
            if (MainFormChecksOut() && SomethingIsSelected() && AllTheSameType())
            {
                IButtonCommandParameter param = e.Parameter as IButtonCommandParameter;
                param.IsChecked = _ModuleMainForm.HasChildItemRules();
                param.ValueChanged = true;
                e.CanExecute = !_ModuleMainForm.ShutDownRequest && _ModuleMainForm.EvaluateCanEditChildRule();
            }
        }

        /// <summary>
        /// Properties can be edited only while playback is STOP and the selection is writable;
        /// EvaluateCommonItemsSelected receives false here but true in the copy and cut rules.
        /// </summary>
        private void OnCanExecuteEditProperties(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = MainFormChecksOut()
                            && SomethingIsSelected()
                            && _ModuleMainForm.EvaluateCommonItemsSelected(false)
                            && _ModuleMainForm.GetCurrentPlaybackState() == PlaylistController.ControllerState.STOP
                            && !_ModuleMainForm.SelectedIsReadOnly();
        }

        /// <summary>
        /// Needs exactly one selected PACK item, a connected local data server, playback stopped
        /// and a writable selection.
        /// </summary>
        private void OnCanOpenInLayoutDesigner(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = MainFormChecksOut()
                            && LayoutIsSelected()
                            && IsDataServerConnected()
                            && _ModuleMainForm.GetCurrentPlaybackState() == PlaylistController.ControllerState.STOP
                            && !_ModuleMainForm.SelectedIsReadOnly();
            // Marking the query handled stops it from routing further up the element tree once
            // this binding has answered.
            e.Handled = true;
        }

        /// <summary>
        /// Importing also requires the remote data server object to exist and report itself
        /// connected.
        /// </summary>
        private void OnCanExecuteImportPlaylist(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = MainFormChecksOut() && SingleItemSelected() && _ModuleMainForm.RemoteDataServer != null && _ModuleMainForm.RemoteDataServerConnected && _ModuleMainForm.EvaluateCanItems();
        }

        /// <summary>
        /// The parameter is cast before the guard, but it is only used inside the guard; when the
        /// guard fails, e.CanExecute keeps its default of false.
        /// </summary>
        private void OnCanExecuteItemRule(object sender, CanExecuteRoutedEventArgs e)
        {
            IButtonCommandParameter param = e.Parameter as IButtonCommandParameter;
            if (MainFormChecksOut() && SomethingIsSelected() && AllTheSameType())
            {
                param.IsChecked = _ModuleMainForm.HasItemRules();
                param.ValueChanged = true;
                e.CanExecute = !_ModuleMainForm.ShutDownRequest && _ModuleMainForm.EvaluateCanEditRule();
            }
        }

        /// <summary>
        /// The first block only syncs the mode toggles, setting TimeBased or DataDriven checked
        /// from the active playlist's PlayType. The early return leaves the command disabled when
        /// the parameter or playlist is missing. Otherwise the final assignment runs whether or not
        /// the guard passed, so EvaluateRootSelected decides the result.
        /// </summary>
        private void OnCanExecuteMode(object sender, CanExecuteRoutedEventArgs e)
        {
            if (MainFormChecksOut() && SomethingIsSelected())
            {
                IButtonCommandParameter param = e.Parameter as IButtonCommandParameter;

                e.CanExecute = false;
                if (param == null || _ModuleMainForm.ActivePlaylist == null)
                    return;

                if (e.Command == PlaylistCommands.ModeTimeBased)
                {
                    param.IsChecked = _ModuleMainForm.ActivePlaylist.PlayType == PlaylistType.TIMEBASED;
                    param.ValueChanged = true;
                }
                else if (e.Command == PlaylistCommands.ModeDataDriven)
                {
                    param.IsChecked = _ModuleMainForm.ActivePlaylist.PlayType == PlaylistType.DATADRIVEN;
                    param.ValueChanged = true;
                }
            }
            e.CanExecute = !_ModuleMainForm.ShutDownRequest && _ModuleMainForm.EvaluateRootSelected();
        }

        /// <summary>
        /// Moving needs a single selection and the form's own boundary check; the up rule below
        /// mirrors this one.
        /// </summary>
        private void OnCanExecuteMoveDown(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = MainFormChecksOut() && SingleItemSelected() && _ModuleMainForm.EvaluateCanMoveDown();
            e.Handled = true;
        }

        private void OnCanExecuteMoveUp(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = MainFormChecksOut() && SingleItemSelected() && _ModuleMainForm.EvaluateCanMoveUp();
            e.Handled = true;
        }

        /// <summary>
        /// Example: a playlist with an empty Items collection yields Count 0, so both expand and
        /// collapse are disabled.
        /// </summary>
        private void OnCanExecuteOutlining(object sender, CanExecuteRoutedEventArgs e)
        {
            // ActivePlaylist is checked for null here; MainFormChecksOut does not check
            // it.
            e.CanExecute = MainFormChecksOut()
                            && SomethingIsSelected()
                            && _ModuleMainForm.ActivePlaylist != null
                            && _ModuleMainForm.ActivePlaylist.Items.Count > 0;
            e.Handled = true;
        }

        /// <summary>
        /// The pause, play, preview and step commands all require no pending shutdown, an active
        /// playlist, the form's own evaluation and a connected local data server.
        /// </summary>
        private void OnCanExecutePause(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !_ModuleMainForm.ShutDownRequest && _ModuleMainForm.ActivePlaylist != null && _ModuleMainForm.EvaluatePause() && IsDataServerConnected();
            e.Handled = true;
        }

        private void OnCanExecutePlay(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !_ModuleMainForm.ShutDownRequest && _ModuleMainForm.ActivePlaylist != null && _ModuleMainForm.EvaluatePlay() && IsDataServerConnected();
            e.Handled = true;
        }

        private void OnCanExecutePreview(object sender, CanExecuteRoutedEventArgs e)
        {
            // Preview is disabled while a split preview is running, rather than depending on a
            // playback evaluation.
            e.CanExecute = !_ModuleMainForm.ShutDownRequest && _ModuleMainForm.ActivePlaylist != null && !_ModuleMainForm.IsSplitPreviewRunning() && IsDataServerConnected();
            e.Handled = true;
        }

        private void OnCanExecutePlayFirst(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !_ModuleMainForm.ShutDownRequest && _ModuleMainForm.ActivePlaylist != null && _ModuleMainForm.EvaluateFirst() && IsDataServerConnected();
            e.Handled = true;
        }

        private void OnCanExecutePlayNext(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !_ModuleMainForm.ShutDownRequest && _ModuleMainForm.ActivePlaylist != null && _ModuleMainForm.EvaluateNext() && IsDataServerConnected();
            e.Handled = true;
        }

        private void OnCanExecutePlayPrevious(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !_ModuleMainForm.ShutDownRequest && _ModuleMainForm.ActivePlaylist != null && _ModuleMainForm.EvaluatePrevious() && IsDataServerConnected();
            e.Handled = true;
        }

        /// <summary>
        /// Requires more than one tab; with a single open tab Close is disabled, so the last tab
        /// cannot be closed through this command.
        /// </summary>
        private void OnCanExecutePlaylistClose(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = MainFormChecksOut() && _ModuleMainForm.TabCount() > 1;
        }

        /// <summary>
        /// Copy is refused while playback is PLAY or PAUSED; in any other controller state the
        /// remaining conditions decide.
        /// </summary>
        private void OnCanExecutePlaylistCopy(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = MainFormChecksOut() && SomethingIsSelected() && _ModuleMainForm.TabCount() > 0
                            && _ModuleMainForm.EvaluateCommonItemsSelected(true)
                            && _ModuleMainForm.GetCurrentPlaybackState() != PlaylistController.ControllerState.PLAY //VIDC-1693
                            && !(_ModuleMainForm.GetCurrentPlaybackState() == PlaylistController.ControllerState.PAUSED);
        }

        /// <summary>
        /// Cut adds a read-only check to the copy rule, and the block below then rules out the root
        /// item.
        /// </summary>
        private void OnCanExecutePlaylistCut(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = MainFormChecksOut() && SomethingIsSelected() && !_ModuleMainForm.SelectedIsReadOnly() && _ModuleMainForm.TabCount() > 0
                            && _ModuleMainForm.EvaluateCommonItemsSelected(true)
                            && _ModuleMainForm.GetCurrentPlaybackState() != PlaylistController.ControllerState.PLAY //VIDC-1693
                            && !(_ModuleMainForm.GetCurrentPlaybackState() == PlaylistController.ControllerState.PAUSED);
            // VIDC-1050 Don't cut (remove) root playlist
            if (e.CanExecute && _ModuleMainForm.ActiveMoxieTreeVisual.SelectedItem != null && _ModuleMainForm.ActiveMoxieTreeVisual.SelectedItem.IsRoot)
            {
                // This check runs only after every other condition has passed, so SelectedItem is
                // read only when the tree visual is known to exist.
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// The selection rules for deleting are left to EvaluateCanDelete.
        /// </summary>
        private void OnCanExecutePlaylistDelete(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = MainFormChecksOut() && SomethingIsSelected() && _ModuleMainForm.EvaluateCanDelete();
            e.Handled = true;
        }

        /// <summary>
        /// Needs the local data server, and either a connected remote server or the form still
        /// starting up; during startup the Open handler records the path instead of loading it.
        /// </summary>
        private void OnCanExecutePlaylistOpen(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = WeAreConnectedToDataServer() && _ModuleMainForm != null && !_ModuleMainForm.ShutDownRequest && (_ModuleMainForm.RemoteDataServerConnected || _ModuleMainForm.Startup);
        }

        /// <summary>
        /// Reads the tree before MainFormChecksOut, so any exception raised while probing,
        /// including one from a missing form, is turned into a disabled command by the catch block.
        /// </summary>
        private void OnCanExecutePlaylistPaste(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (_ModuleMainForm.ActiveMoxieTreeVisual == null || _ModuleMainForm.ActiveMoxieTreeVisual.MoxieTree == null)
                {
                    e.CanExecute = false;
                    return;
                }
                PlayItem item = _ModuleMainForm.ActiveMoxieTreeVisual.MoxieTree.SelectedItem as PlayItem;

                // Paste is refused onto a missing item, a read-only item, or a playlist flagged as
                // linked.
                if ((item == null) || item.IsReadOnly || (item.IsPlaylist && ((item as Playlist).IsLinkedPlaylist)))
                {
                    e.CanExecute = false;
                    return;
                }
                // The clipboard must hold items that the tree visual recognises, and playback must
                // be neither playing nor paused.
                e.CanExecute = MainFormChecksOut() && SingleItemSelected() && _ModuleMainForm.TabCount() > 0
                                && _ModuleMainForm.ActiveMoxieTreeVisual.ClipboardHasMoxieAppointments()
                                && _ModuleMainForm.ActiveMoxieTreeVisual.MoxieTree.SelectedItem != null
                                && _ModuleMainForm.GetCurrentPlaybackState() != PlaylistController.ControllerState.PLAY //VIDC-1693
                                && !(_ModuleMainForm.GetCurrentPlaybackState() == PlaylistController.ControllerState.PAUSED);
            }
            catch (Exception)
            {
                // Any failure reports the command as disabled instead of letting the exception
                // escape the requery.
                e.CanExecute = false;
            }

        }

        private bool WeAreConnectedToDataServer()
        {
            return _ModuleMainForm != null && _ModuleMainForm.LocalServer != null && _ModuleMainForm.LocalServer.IsDataServerConnected;
        }

        /// <summary>
        /// Enabled exactly when the local data server reports a connection.
        /// </summary>
        private void OnCanExecuteNew(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = WeAreConnectedToDataServer();
        }

        /// <summary>
        /// Saving additionally requires playback to be STOP, so a playing or paused playlist cannot
        /// be saved.
        /// </summary>
        private void OnCanExecutePlaylistSave(object sender, CanExecuteRoutedEventArgs e)
        {
            // 1-don't use 'PlaylistModule.IsActiveItemPlaylist()' since it will stop saving all lines doesn't have PlaylistAtom on root
            // 2-ActivePlaylist.Items.Count is changed to ActivePlaylist.HasPlayableItems since we don't allow the playlist to save without playable item (VIDC-1698).
            e.CanExecute = MainFormChecksOut() && _ModuleMainForm.ActivePlaylist != null && _ModuleMainForm.TabCount() > 0
                            && PlaylistCommon.HasPlayableItems(_ModuleMainForm.ActivePlaylist)
                            && _ModuleMainForm.GetCurrentPlaybackState() == PlaylistController.ControllerState.STOP;
        }

        private void OnCanExecuteStop(object sender, CanExecuteRoutedEventArgs e)
        {
            // Unlike the other transport rules, Stop does not require a data server connection, so
            // it stays available if the connection drops.
            e.CanExecute = !_ModuleMainForm.ShutDownRequest && _ModuleMainForm.ActivePlaylist != null && _ModuleMainForm.EvaluateStop();
            e.Handled = true;
        }

        /// <summary>
        /// Which events can be viewed is left to EvaluateCanViewAction on top of the base guard and
        /// a selection.
        /// </summary>
        private void OnCanExecuteViewAction(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = MainFormChecksOut() && SomethingIsSelected() && _ModuleMainForm.EvaluateCanViewAction();
        }

        private void OnExecuteActionButton(object sender, ExecutedRoutedEventArgs e)
        { }

        /// <summary>
        /// Repeats the parameter and playlist checks at execute time; a null event or missing
        /// playlist makes the command a no-op.
        /// </summary>
        private void OnExecuteAddAction(object sender, ExecutedRoutedEventArgs e)
        {
            PresentationEvent ev = (PresentationEvent)e.Parameter;
            if (ev == null || _ModuleMainForm.ActivePlaylist == null)
                return;

            _ModuleMainForm.AddNewAction(ev);
        }

        private void OnExecuteAddContent(object sender, ExecutedRoutedEventArgs e)
        {
            // Media and PDF share AddNewContent and differ only in the MediaType passed; the PDF
            // handler below passes PDF.
            _ModuleMainForm.AddNewContent(ResourceEnums.MediaType.Media);
        }

        private void OnExecuteAddPdf(object sender, ExecutedRoutedEventArgs e)
        {
            _ModuleMainForm.AddNewContent(ResourceEnums.MediaType.PDF);
        }

        private void OnExecuteAddGallery(object sender, ExecutedRoutedEventArgs e)
        {
            _ModuleMainForm.AddNewGallery();
        }

        private void OnExecuteAddLayout(object sender, ExecutedRoutedEventArgs e)
        { 
            _ModuleMainForm.AddNewLayoutContent();
        }

        private void OnExecuteAddOutOfRangePlaylist(object sender, ExecutedRoutedEventArgs e)
        {
            _ModuleMainForm.AddNewPlaylist(PlaylistType.OUTOFRANGE);
        }

        /// <summary>
        /// Maps the string parameter to a playlist type: "Data" gives DATADRIVEN and "Time" gives
        /// TIMEBASED. String.Equals compares case-sensitively, so "data" or any other value adds
        /// nothing, and a null or empty parameter returns at once.
        /// </summary>
        private void OnExecuteAddPlaylist(object sender, ExecutedRoutedEventArgs e)
        {
            String playListType = e.Parameter as String;
            if (String.IsNullOrEmpty(playListType))
                return;

            if (playListType.Equals("Data"))
            {
                _ModuleMainForm.AddNewPlaylist(PlaylistType.DATADRIVEN);
            }
            else if (playListType.Equals("Time"))
            {
                _ModuleMainForm.AddNewPlaylist(PlaylistType.TIMEBASED);
            }
        }

        /// <summary>
        /// The rule-editing and property handlers set Handled only when a form exists, so with no
        /// form the event keeps routing.
        /// </summary>
        private void OnExecuteChildRule(object sender, ExecutedRoutedEventArgs e)
        {
            if (_ModuleMainForm != null)
            {
                _ModuleMainForm.EditChildRule();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Outlining and move handlers act only on an active playlist and mark the event handled
        /// only when they did something.
        /// </summary>
        private void OnExecuteCollapseAll(object sender, ExecutedRoutedEventArgs e)
        {
            if (_ModuleMainForm.ActivePlaylist != null)
            {
                _ModuleMainForm.CollapseAll();
                e.Handled = true;
            }
        }

        private void OnExecuteEditProperties(object sender, ExecutedRoutedEventArgs e)
        {
            if (_ModuleMainForm != null)
            {
                _ModuleMainForm.EditProperties();
                e.Handled = true;
            }
        }

        private void OnExecuteOpenInLayoutDesigner(object sender, ExecutedRoutedEventArgs e)
         {
            if (_ModuleMainForm != null)
            {
                _ModuleMainForm.OpenInLayoutDesigner();
                e.Handled = true;
            }
         }

         private void OnExecuteExpandAll(object sender, ExecutedRoutedEventArgs e)
        {
            if (_ModuleMainForm.ActivePlaylist != null)
            {
                _ModuleMainForm.ExpandAll();
                e.Handled = true;
            }
        }

        /// <summary>
        /// A null parameter becomes an empty string, which is not "Linked", so the import is then
        /// non-linked; only the exact string "Linked" selects linked import.
        /// </summary>
        private void OnExecuteImportPlaylist(object sender, ExecutedRoutedEventArgs e)
        {
            String hierarchy = String.Empty;
            if (e.Parameter != null)
            {
                hierarchy = (String)e.Parameter;
            }

            _ModuleMainForm.ImportNewPlaylist(hierarchy.Equals("Linked"));
        }

        private void OnExecuteItemRule(object sender, ExecutedRoutedEventArgs e)
        {
            if (_ModuleMainForm != null)
            {
                _ModuleMainForm.EditItemRule();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Accepts only a parameter whose runtime type is exactly Playlist; GetType() == typeof
        /// rejects subclasses. Outside startup with a non-empty LinkPath it loads the link at once,
        /// passing true as the second argument when the path begins with "||". In every other case,
        /// including an empty LinkPath outside startup, the path is stored in StartupItemPath
        /// instead.
        /// </summary>
        private void OnExecuteLinkedPlaylistOpen(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter != null && e.Parameter.GetType() == typeof(Playlist))
            {
                Playlist pl = e.Parameter as Playlist;
                if (pl != null)
                {
                    if (!_ModuleMainForm.Startup && !string.IsNullOrEmpty(pl.LinkPath))
                    {
                        _ModuleMainForm.LoadSelectedPlaylist(pl.LinkPath, pl.LinkPath.StartsWith("||"), null);
                    }
                    else
                    {
                        _ModuleMainForm.StartupItemPath = pl.LinkPath;
                    }
                }
            }
        }

        private void OnExecuteMoveDown(object sender, ExecutedRoutedEventArgs e)
        {
            if (_ModuleMainForm.ActivePlaylist != null)
            {
                _ModuleMainForm.MoveItemDown();
                e.Handled = true;
            }
        }

        private void OnExecuteMoveUp(object sender, ExecutedRoutedEventArgs e)
        {
            if (_ModuleMainForm.ActivePlaylist != null)
            {
                _ModuleMainForm.MoveItemUp();
                e.Handled = true;
            }
        }

        private void OnExecutePause(object sender, ExecutedRoutedEventArgs e)
        {
            if (_ModuleMainForm.ActivePlaylist != null)
            {
                _ModuleMainForm.PlaylistPause();
                e.Handled = true;
            }
        }

        private void OnExecutePlay(object sender, ExecutedRoutedEventArgs e)
        {
            if (_ModuleMainForm.ActivePlaylist != null)
            {
                _ModuleMainForm.PlaylistPlay();
                e.Handled = true;
            }
        }

        private void OnExecutePlayFirst(object sender, ExecutedRoutedEventArgs e)
        {
            if (_ModuleMainForm.ActivePlaylist != null)
            {
                _ModuleMainForm.PlaylistRestart();
                e.Handled = true;
            }
        }

        private void OnExecutePlayNext(object sender, ExecutedRoutedEventArgs e)
        {
            // Play-next rechecks the shutdown flag as well as the playlist.
            if (!_ModuleMainForm.ShutDownRequest && _ModuleMainForm.ActivePlaylist != null)
            {
                _ModuleMainForm.PlaylistPlayNext();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Stops playback first, then rechecks shutdown and the playlist before opening the preview
        /// dialog, so the dialog never opens over running playback.
        /// </summary>
        private void OnExecutePreview(object sender, ExecutedRoutedEventArgs e)
        {
            if (_ModuleMainForm.ActivePlaylist != null)
            {
                _ModuleMainForm.PlaylistStop();
            }
            if (!_ModuleMainForm.ShutDownRequest && _ModuleMainForm.ActivePlaylist != null)
            {
                _ModuleMainForm.PlaylistPreviewDialog();
            }
        }

        private void OnExecutePlayPrevious(object sender, ExecutedRoutedEventArgs e)
        {
            if (_ModuleMainForm.ActivePlaylist != null)
            {
                _ModuleMainForm.PlaylistPlayPrevious();
                e.Handled = true;
            }
        }

        private void OnExecutePlaylistClose(object sender, ExecutedRoutedEventArgs e)
        {
            // Closes whichever dock window is active; the enable rule has already ensured that
            // more than one tab is open.
            _ModuleMainForm.ActiveDockWindow.Close();
        }

        private void OnExecutePlaylistCopy(object sender, ExecutedRoutedEventArgs e)
        {
            _ModuleMainForm.ActiveMoxieTreeVisual.Copy();
        }

        private void OnExecutePlaylistCut(object sender, ExecutedRoutedEventArgs e)
        {
            _ModuleMainForm.ActiveMoxieTreeVisual.Cut();
        }

        private void OnExecutePlaylistDelete(object sender, ExecutedRoutedEventArgs e)
        {
            if (_ModuleMainForm.ActivePlaylist != null)
            {
                _ModuleMainForm.DeleteSelectedItem();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Guarded by a null check because New has no CanExecute handler that could have disabled
        /// it.
        /// </summary>
        private void OnExecutePlaylistNew(object sender, ExecutedRoutedEventArgs e)
        {
            if (_ModuleMainForm != null)
                _ModuleMainForm.AddNewUnnamedPlaylist();
        }

        /// <summary>
        /// Only string parameters select a path. A leading "*" loads from code with the rest of the
        /// string, so "*abc" passes "abc". Other strings load immediately, with the "||" prefix
        /// flag, or are stored in StartupItemPath during startup. A null or non-string parameter
        /// opens the selection dialog.
        /// </summary>
        private void OnExecutePlaylistOpen(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter != null && e.Parameter.GetType() == typeof(string))
            {
                if (e.Parameter.ToString().StartsWith("*"))
                {
                    _ModuleMainForm.LoadAPlaylistFromCode(e.Parameter.ToString().Substring(1),string.Empty, null);
                }
                else if (e.Parameter.GetType() == typeof(string))
                {
                    if (!_ModuleMainForm.Startup)
                    {
                        _ModuleMainForm.LoadSelectedPlaylist((string)e.Parameter, (e.Parameter.ToString().StartsWith("||")), null);                        
                    }
                    else
                    {
                        _ModuleMainForm.StartupItemPath = e.Parameter.ToString();
                    }
                }
            }
            else
                _ModuleMainForm.LoadAPlaylistDialog();
        }

        private void OnExecutePlaylistPaste(object sender, ExecutedRoutedEventArgs e)
        { 
                _ModuleMainForm.Paste();
        }

        /// <summary>
        /// Save and SaveAs only act when a playlist is active, matching their shared enable rule.
        /// </summary>
        private void OnExecutePlaylistSave(object sender, ExecutedRoutedEventArgs e)
        {
            if (_ModuleMainForm.ActivePlaylist != null)
            {
                _ModuleMainForm.SaveSelectedPlaylist();
            }
        }

        private void OnExecutePlaylistSaveAs(object sender, ExecutedRoutedEventArgs e)
        {
            if (_ModuleMainForm.ActivePlaylist != null)
            {
                _ModuleMainForm.SaveAsPlaylistView();
            }
        }

        private void OnExecuteStop(object sender, ExecutedRoutedEventArgs e)
        {
            if (_ModuleMainForm.ActivePlaylist != null)
            {
                _ModuleMainForm.PlaylistStop();
                e.Handled = true;
            }
        }

        private void OnExecuteViewAction(object sender, ExecutedRoutedEventArgs e)
        {
            // Uses the same hard cast and null handling as OnExecuteAddAction.
            PresentationEvent ev = (PresentationEvent)e.Parameter;
            if (ev == null || _ModuleMainForm.ActivePlaylist == null)
                return;

            _ModuleMainForm.ViewAction(ev);
        }

        /// <summary>
        /// Callers invoke this after MainFormChecksOut in the same &amp;&amp; chain, which
        /// guarantees the tree visual exists; its MoxieTree is assumed non-null.
        /// </summary>
        private bool SingleItemSelected()
        {
            return _ModuleMainForm.ActiveMoxieTreeVisual.MoxieTree.SelectedItems.Count == 1;
        }

        /// <summary>
        /// True when there is a focused SelectedItem or more than one entry in SelectedItems.
        /// Example: SelectedItem null with exactly one entry in SelectedItems gives false.
        /// </summary>
        private bool SomethingIsSelected()
        {
            return (_ModuleMainForm.ActiveMoxieTreeVisual.MoxieTree.SelectedItem != null) || (_ModuleMainForm.ActiveMoxieTreeVisual.MoxieTree.SelectedItems.Count > 1);
        }

        /// <summary>
        /// True only for a single selection whose item, cast to PlayItem, has ItemType PACK.
        /// </summary>
        private bool LayoutIsSelected()
        {
            return _ModuleMainForm.ActiveMoxieTreeVisual.MoxieTree.SelectedItem != null && _ModuleMainForm.ActiveMoxieTreeVisual.MoxieTree.SelectedItems.Count == 1 && ((PlayItem)_ModuleMainForm.ActiveMoxieTreeVisual.MoxieTree.SelectedItems[0]).ItemType == PlaylistItemType.PACK;
        }
        /// <summary>
        /// Loaded once through ImageDpiHelper and then served from _AppImage on every later read.
        /// </summary>
        public BitmapImage LargeIcon
        {
            get
            {
                if (_AppImage == null)
                {
                    _AppImage = ImageDpiHelper.GetImageResourse("Common/ModuleImages/PlaylistBuilder_Large");
                }
                return _AppImage;
            }
        }
        /// <summary>
        /// Reading this creates the main form if it is missing, so even a simple property read has
        /// that side effect.
        /// </summary>
        public FrameworkElement MainContent
        {
            get
            {
                InitializeMainForm();
                return _ModuleMainForm;
            }
        }

        /// <summary>
        /// The setter replaces the form without rebuilding the ribbon, which keeps the form it was
        /// created with.
        /// </summary>
        public MainForm ModuleMainForm { get { return _ModuleMainForm; } set { _ModuleMainForm = value; } }

        public FrameworkElement OptionsContent
        {
            get
            {
                return _OptionForm;
            }
        }
        /// <summary>
        /// InitializeRibbon hands over _ModuleMainForm as it is, so the ribbon should be requested
        /// only after MainContent or Initialize has created the form.
        /// </summary>
        public FrameworkElement RibbonContent
        {
            get
            {
                InitializeRibbon();
                return _RibbonLayout._Ribbon;
            }
        }
        public ModuleRibbonLayout RibbonLayout { get { return _RibbonLayout; } }
        /// <summary>
        /// Cached like LargeIcon, but from the small image resource.
        /// </summary>
        public BitmapImage SmallIcon
        {
            get
            {
                if (_AppSmallImage == null)
                {
                    _AppSmallImage = ImageDpiHelper.GetImageResourse("Common/ModuleImages/PlaylistBuilder_Small");
                }
                return _AppSmallImage;
            }
        }

        public MetaDataStorage MetadataStorage { get; set; }

        /// <summary>
        /// The transition and effect libraries are initialized as soon as the module object is
        /// constructed, before any form exists.
        /// </summary>
        public PlaylistModule()
        {
            TransitionLibrary.Initialize();
            EffectLibrary.Initialize();
        }

        /// <summary>
        /// Builds a relative component URI from the simple assembly name. Example: a full name of
        /// "Lib, Version=..., Culture=..." splits to "Lib", giving "/Lib;Component/" followed by
        /// the file name.
        /// </summary>
        public static BitmapImage GetImageFromLocalResource(string imageFileName)
        {
            string[] assemblyName = Assembly.GetExecutingAssembly().FullName.Split(',');

            if (assemblyName.Length > 0)
            {
                return new BitmapImage(new Uri(String.Format("/{0};Component/{1}", assemblyName[0], imageFileName), UriKind.Relative));
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the text before the first comma of the assembly's full name, which is its simple
        /// name.
        /// </summary>
        public static string GetModuleName()
        {
            string[] assemblyName = Assembly.GetExecutingAssembly().FullName.Split(',');
            return assemblyName[0];
        }

        /// <summary>
        /// Initialize creates the form and ribbon and binds the commands; the second read of
        /// MainContent then returns the same form. The content is handed to the host only when
        /// event args are supplied.
        /// </summary>
        public void Activate(object sender, ModuleEventArgs e)
        {
            Initialize();
            MainContent.Focusable = true;

            if (e != null)
            {
                e.Properties.MainContent = MainContent;
                e.Properties.OptionsContent = OptionsContent;
                e.Properties.RibbonContent = RibbonContent;

                //VIT-257: Start web server from the host if it is not started. 
                //Need to give it time for the Studio UI to initialize
                System.Action prepareServer = PrepareStudioWebServer;
                // BeginInvoke queues PrepareStudioWebServer and returns at once, so web server
                // startup runs later on the dispatcher rather than inside activation.
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, prepareServer);
            }
        }

        public void ApplyOptions(object sender, ModuleEventArgs e)
        {
        }

        public void CancelOptions(object sender, ModuleEventArgs e)
        {
        }

        /// <summary>
        /// base.Init runs first because Host and Properties are read right after it.
        /// </summary>
        public override void Init()
        {
            base.Init();

            _Studio = this.Host;

            // We can not continue without properties.
            if (Properties == null)
                return;

            this.Properties.SmallIcon = SmallIcon;
            this.Properties.LargeIcon = LargeIcon;
            this.Properties.Name = ApplicationName;
            // These subscriptions connect activation, options, unloading, unloaded and focus
            // events to the handlers in this class; without them the module never builds its UI.
            this.Properties.Activated += Activate;
            this.Properties.ApplyOptions += ApplyOptions;
            this.Properties.CancelOptions += CancelOptions;
            this.Properties.Unloading += StudioUnloading;
            this.Properties.Unloaded += StudioUnloaded;
            this.Properties.GotFocus += this.GotFocus;
            // Subscribes to the culture manager's static UICultureChanged event, so DoLocalization
            // runs again whenever the UI culture changes.
            Infralution.Localization.Wpf.CultureManager.UICultureChanged += new EventHandler(CultureManager_UICultureChanged);

            DoLocalization();
        }

        private void GotFocus(object sender, ModuleEventArgs e)
        {
            // Each time the module gains focus it registers itself with the preview dialog
            // manager.
            PreviewDialogManager.SetModule(this);
        }

        private void CultureManager_UICultureChanged(object sender, EventArgs e)
        {
            DoLocalization();
        }

        /// <summary>
        /// Writes the localized name and description from resources, relocalizes open tab windows
        /// if the form exists, then notifies the host using the non-localized Properties.Name.
        /// </summary>
        private void DoLocalization()
        {
            Properties.ModuleNameLocalized = Resources.PlaylistBuilder;
            Properties.Description = Resources.PlaylistDescription;

            if (_ModuleMainForm != null)
            {   // VIT-258 Localize the preview and properties stuff as needed
                _ModuleMainForm.LocalizeOpenTabWindows();
            }

            HostExtras.LanguageChanged(Properties.Name);
        }

        public void Initialize()
        {
            // Shows the wait cursor for the setup work; the finally block restores the default
            // cursor even if creation throws.
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            try
            {
                // The form is created before the ribbon because the ribbon is built from it, and
                // commands are set up only after the form exists to receive the bindings.
                InitializeMainForm();
                InitializeRibbon();

                // Required for Ribbon to display itself.
                _ModuleMainForm.VerticalAlignment = VerticalAlignment.Stretch;
                _ModuleMainForm.HorizontalAlignment = HorizontalAlignment.Stretch;
                _ModuleMainForm.Focusable = true;
                SetupCommands();

                if (_ModuleMainForm != null && _ModuleMainForm.ActiveDockWindow != null)
                {
                    // Reselects the active dock window so that the form's selected document
                    // matches it after activation.
                    _ModuleMainForm.SetSelectedDocumentWindow(_ModuleMainForm.ActiveDockWindow);
                }
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        public void SetupCommands()
        {
            // The gestures are added to the shared static command objects, so every element bound
            // to those commands gets them: Alt+Return and F4 for Properties, F5 for Play and
            // Escape for Stop.
            InitializeCommands(_ModuleMainForm);
            // must be added after the playlists are hooked up
            PlaylistCommands.Properties.InputGestures.Add(new KeyGesture(Key.Return, ModifierKeys.Alt));
            PlaylistCommands.Properties.InputGestures.Add(new KeyGesture(Key.F4));

            PlaylistCommands.Play.InputGestures.Add(new KeyGesture(Key.F5));
            PlaylistCommands.Stop.InputGestures.Add(new KeyGesture(Key.Escape));
        }

        private void InitializeMainForm()
        {
            // Creates the form only once; later calls keep the existing instance until
            // StudioUnloaded clears it.
            if (_ModuleMainForm == null)
            {
                _ModuleMainForm = new MainForm(this);
            }
        }

        private void InitializeOptionForms()
        {
        }

        private void InitializeRibbon()
        {
            // Created once, from the form that exists at that moment.
            if (_RibbonLayout == null)
            {
                _RibbonLayout = new ModuleRibbonLayout(_ModuleMainForm);
            }
        }
        /// <summary>
        /// Shuts down the form's server, then drops both references so the next activation builds a
        /// new form and ribbon.
        /// </summary>
        private void StudioUnloaded(object sender, ModuleEventArgs e)
        {
            if (_ModuleMainForm != null)
            {
                _ModuleMainForm.ShutDownServer();
            }
            _ModuleMainForm = null;
            _RibbonLayout = null;
        }

        private void StudioUnloading(object sender, ModuleEventArgs e)
        {
            if (_ModuleMainForm != null)
            {
                _ModuleMainForm.ShutDownRequest = true;  // don't let events respond during this process, such as ActiveItemChanged
                // Unloading is cancelled when the form refuses to shut down; RequestShutDown
                // clears ShutDownRequest either way.
                if (!_ModuleMainForm.RequestShutDown())
                {
                    // Cancelling keeps the host from finishing the unload, so StudioUnloaded does
                    // not run for this attempt and the form stays alive.
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Runs on the dispatcher after activation; a null configurator or any exception is only
        /// traced as a warning, so a web server problem never escapes the dispatcher callback.
        /// </summary>
        private void PrepareStudioWebServer()
        {
            try
            {
                //VIT-257 VIDK-1232
                // Get the configuration (starts service if not running or if currently trying to start/stop)
                StudioWebServerConfigurator conf = StudioWebServerConfigurator.Instance;

                if (conf != null)
                    conf.StartServices();
                else
                    Trace.TraceWarning("Studio Web Server Configurator is null");
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("Studio Web Server Configurator {0}", ex);
            }
        }
    }   // public class PlaylistModule : AddInBase
}   // namespace Daltemex.Playlists.Builder
