using DevComponents.WpfRibbon;
using Daltemex.Data;
using Daltemex.Moxie.ImageResources;
using Daltemex.Playlists.Builder.Properties;
using Daltemex.Presentation;
using Daltemex.Presentation.Actions;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Playlists;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Action = Daltemex.Presentation.Action;
using EventManager = Daltemex.Presentation.EventManager;

namespace Daltemex.Playlists.Builder
{
    /// <summary>
    /// Interaction logic for ModuleRibbonLayout.xaml
    /// </summary>
    public partial class ModuleRibbonLayout : Page
    {
        /// <summary>
        /// Carried in each action button's CommandParameter so the click handler knows both the
        /// action to edit and the event whose list must be rebuilt afterwards. Being a struct, it
        /// is unboxed by the cast in newAction_Click.
        /// </summary>
        public struct ActionEventPair
        {
            public Action Action {get; set;}
            public PresentationEvent Event {get; set;}
        }
        
        private MainForm _ModuleMainForm;
        private PlayItem _SelectedItem;
        private ActionTypeImageConverter _actionImageConverter = new ActionTypeImageConverter();

        #region Private Methods

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mainForm"></param>
        public ModuleRibbonLayout( MainForm mainForm)
        {
            try
            {
                _ModuleMainForm = mainForm;
                InitializeComponent();
            }
            catch(Exception )
            {
                throw;
            }
        }

        /// <summary>
        /// After the ribbon has been initialized, make the ribbon bar visible.  
        /// This prevents the ribbon bar from scrolling when it is made visible in Moxie.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _Ribbon_Initialized(object sender, EventArgs e)
        {
            Ribbon ribbon = sender as Ribbon;
            if (ribbon != null)
            {
                // Tab 0 is hidden so it doesnt appear behind the control panels
                // Since we have to wait until the controls are initialized to make them visible and the first tab is hidden
                // we need to set the content visible, set its height to the RibbonBarHeight like the other 2 control tabs
                // and call Arrange to force the ribbon to diplay it.
                RibbonBarPanel ribbonBarPanel = null;
                if (ribbon.Items.Count >= 0)
                {
                    RibbonTab firstTab = ribbon.Items[0] as RibbonTab;
                    if (firstTab != null)
                    {
                        ribbonBarPanel = firstTab.Content as RibbonBarPanel;
                        if (ribbonBarPanel != null)
                        {
                            ribbonBarPanel.Visibility = Visibility.Hidden;
                            ribbonBarPanel.Height = ImageDpiHelper.RibbonBarHeight(ImageDpiHelper.RibbonSection.None);
                            ribbonBarPanel.InvalidateArrange(); // Must invalidate and call updateLayout to show this removed element.
                        }
                    }
                }
                // TimeSpan(100) is 100 ticks, a hundredth of a millisecond. The delay only defers
                // showing the panel to a later dispatcher pass, after initialization has returned.
                // The timer stops itself on its first tick, so the lambda runs once.
                var timer = new DispatcherTimer { Interval = new TimeSpan(100) };
                timer.Tick += (o, args) =>
                {
                    DispatcherTimer t = o as DispatcherTimer;
                    if (t != null)
                    {
                        t.Stop();
                    }
                    if(ribbonBarPanel != null)
                    {
                        ribbonBarPanel.Visibility = Visibility.Visible;
                    }
                };
                timer.Start();
            }
        }

        /// <summary>
        /// Builds a list of action buttons.  One action in the list for every action assigned to the event.
        /// </summary>
        /// <param name="playItem">The selected play item.</param>
        /// <param name="parent">The drop down button for the selected event.</param>
        /// <param name="presEvent">The selected event.</param>
        private void BuildActionList(PlayItem playItem, ButtonDropDown parent, PresentationEvent presEvent)
        {
            // Clearing first leaves exactly one "NoAction" placeholder at index 0, which the first
            // inserted action then removes. An event with no actions keeps the placeholder.
            ClearActionList(parent, "EditAction");

            EventManager events = playItem.Events;
            if (events != null)
            {
                ActionCollection actions = events.GetActions(presEvent);
                if (actions.Count > 0)
                {
                    // The index follows the action collection, so the buttons appear at the top of
                    // the drop down in the same order as the collection, ahead of entries with
                    // other tags.
                    int index = 0;
                    foreach (Action action in actions)
                    {
                        InsertNewActionToList(parent, presEvent, action, index, "EditAction");
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a drop down entry and inserts it into the appropriate list.
        /// </summary>
        /// <param name="parent">ButtonDropDown the ne ActionButton will be inserted into.</param>
        /// <param name="insertEvent">PresentationEvent the parent is associated with.</param>
        /// <param name="action">Action that will be added to the list.</param>
        /// <param name="index">Integer index for positioning the new ActionButton.</param>
        /// <param name="tag">Tag to give the new ActionButton.</param>
        private void InsertNewActionToList(ButtonDropDown parent, PresentationEvent insertEvent, Action action, int index, string tag)
        {
            // removes the 'none' text before inserting the other entries
            if (index == 0 && parent.Items[0] is TextBlock && ((parent.Items[0] as TextBlock).Tag.ToString()).Equals("NoAction"))
            {
                // Checked only at index 0, because later inserts find the placeholder already
                // gone. The Tag is read with ToString, so a TextBlock at index 0 must carry a
                // non-null Tag.
                parent.Items.RemoveAt(0);
            }
            ButtonDropDown newButtonDropDown = new ButtonDropDown();
            newButtonDropDown.Image = new Image
                {
                    Source = GetImageSourceForActionType(action),
                    Height = 16
                };
            newButtonDropDown.Role = eButtonRole.Popup;
            newButtonDropDown.Tag = tag;
            newButtonDropDown.Header = new ContentControl
            {
                Content = action,
                ContentTemplateSelector = new ActionTemplateSelector(),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch
            };

            newButtonDropDown.Click += newAction_Click;
            // The tag passed in is what ClearActionList later matches to remove this button again.
            newButtonDropDown.CommandParameter = new ActionEventPair { Action = action, Event = insertEvent };
            parent.Items.Insert(index, newButtonDropDown);
        }

        private ImageSource GetImageSourceForActionType(Action action)
        {
            // Called directly, outside a binding, so the target type and parameter are passed as
            // null.
            return _actionImageConverter.Convert(action, null, null, System.Globalization.CultureInfo.CurrentUICulture) as ImageSource;
        }

        /// <summary>
        /// Launches the edit action dialog.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void newAction_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ButtonDropDown button = sender as ButtonDropDown;

            if (button != null)
            {
                // The cast assumes only buttons built by InsertNewActionToList are wired to this
                // handler. Any other CommandParameter throws InvalidCastException.
                ActionEventPair commandParameter = (ActionEventPair)button.CommandParameter;
                Action selectedAction;

                // The edit applies to every item selected in the tree, but only the list of the
                // item last passed to UpdateActionList is rebuilt. If the dialog is cancelled,
                // nothing is rebuilt.
                if (_SelectedItem != null &&
                    _ModuleMainForm.ActiveMoxieTreeVisual != null &&
                    _ModuleMainForm != null && _ModuleMainForm.ActionManager.EditAction(_ModuleMainForm.ActiveMoxieTreeVisual.SelectedItems, commandParameter.Event, commandParameter.Action, out selectedAction))
                {
                    UpdateActionList(_SelectedItem, commandParameter.Event);
                }
            }
        }

        /// <summary>
        /// Removes all actions from the list of actions, returns the list to a single list item that has no action attached
        /// </summary>
        /// <param name="parent">ButtonDropDown the list of actions will be cleared from.</param>
        /// <param name="tag">String Tag that determines the type of item in the list.</param>
        private void ClearActionList(ButtonDropDown parent, string tag)
        {
            // The list has a none text block in it if there are no assigned actions
            while (parent.Items[0] is TextBlock && ((parent.Items[0] as TextBlock).Tag.ToString()).Equals("NoAction"))
            {
                // Loops rather than removing once so that repeated placeholders are all cleared.
                // Items[0] is read on every pass, so the list must not run empty here.
                parent.Items.RemoveAt(0);
            }
            for (int itemIndex = 0; itemIndex < parent.Items.Count; itemIndex++)
            {
                // Only drop down buttons carrying the given tag are removed. Every ButtonDropDown
                // in the list must have a non-null Tag.
                ButtonDropDown dropDown = parent.Items[itemIndex] as ButtonDropDown;
                // Removes the assigned actions from the list
                if (dropDown != null && dropDown.Tag.ToString().Equals(tag))
                {
                    parent.Items.RemoveAt(itemIndex);
                    // Steps back after RemoveAt because the next item has shifted into this index.
                    // Without it, the second of two adjacent actions would be kept.
                    itemIndex--;
                }
            }
            // Inserts the none text block
            parent.Items.Insert(0, new TextBlock
                {
                    Text = Properties.Resources.NoActions,
                    Margin = new Thickness(2), // required for padding
                    Tag = "NoAction",
                    VerticalAlignment = System.Windows.VerticalAlignment.Stretch, // required for padding
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    IsHitTestVisible = false
                });
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Calls the appropriate Build function depending on the event specified.
        /// </summary>
        /// <param name="playItem">The selected play item.</param>
        /// <param name="presentationEvent">The selected event.</param>
        public void UpdateActionList(PlayItem playItem, PresentationEvent presentationEvent)
        {
            // With no item, _SelectedItem and all lists stay as they were.
            if (playItem == null) // technically shouldnt happen
            {
                return;
            }
            // Stored before the event is matched, so newAction_Click rebuilds against this item
            // even when the event matches none of the lists below.
            _SelectedItem = playItem;
            // Events are compared by reference. Each event maps to one drop down button, and an
            // event not listed here rebuilds nothing.
            if (presentationEvent == Playlist.ChildEndEvent)
            {
                BuildActionList(playItem, ActionChildEndButton, presentationEvent);
                return;
            }
            if (presentationEvent == Playlist.ChildStartEvent)
            {
                BuildActionList(playItem, ActionChildStartButton, presentationEvent);
                return;
            }
            if (presentationEvent == Playlist.OutOfRangeEvent)
            {
                BuildActionList(playItem, OutOfRangeButton, presentationEvent);
                return;
            }
            if (presentationEvent == Playlist.InactivityEvent)
            {
                BuildActionList(playItem, InactivityButton, presentationEvent);
                return;
            }
            if (presentationEvent == PlayItem.PlayEndEvent)
            {
                BuildActionList(playItem, PlaybackEndButton, presentationEvent);
                return;
            }
            if (presentationEvent == PlayItem.PlayStartEvent)
            {
                BuildActionList(playItem, PlaybackStartButton, presentationEvent);
                return;
            }
        }

        #endregion

    }
}
