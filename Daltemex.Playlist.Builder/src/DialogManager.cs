/*
 * Supplies the playlist builder's dialogs for editing and adding actions and for listing the
 * actions attached to play items, plus two helpers the list dialog uses. The action wizard and the
 * list dialog take the window on top of WindowStack as owner, so nested dialogs stack over the one
 * that opened them. The list dialog shows each event through PlaylistEventConverter and orders
 * events with PlaylistEventSortComparer, which fixes their display order.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Daltemex.Presentation;
using Daltemex.Presentation.Playlists;
using Daltemex.Presentation.Zones;
using Daltemex.Presentation.Controls;

using Daltemex.Playlists.Builder.Properties;
using Daltemex.Module;

using Action = Daltemex.Presentation.Action;

namespace Daltemex.Playlists.Builder
{
    public class DialogManager : Daltemex.Presentation.Controls.DialogManager, IPlaylistDialogManager
    {
        /// <summary>
        /// Read from resources once per DialogManager instance and used as the wizard title when an
        /// existing action is edited.
        /// </summary>
        private readonly string EditActionTitle = Resources.ChangeAction;

        PlaylistActionManager _Manager;

        /// <summary>
        /// Takes the local server from the action manager and keeps the manager for
        /// ShowActionsDialog.
        /// </summary>
        public DialogManager(Window mainWindow, PlaylistActionManager manager, AddInBase moduleRef)
            : base(manager.LocalServer, mainWindow, moduleRef)
        {
            ActionManager = manager;
        }

        public DialogManager(Daltemex.Data.LocalBackboneServer localServer, Window mainWindow, AddInBase moduleRef)
            : base(localServer, mainWindow, moduleRef)
        {
        }

        /// <summary>
        /// Opens the action wizard on the Action page for an existing action and returns true with
        /// the wizard's action only when the user confirms. Otherwise newAction is null and the
        /// caller's action is left as it was.
        /// </summary>
        public bool EditAction(PresentationEvent presEvent, Action currentAction, out Action newAction)
        {
            AddActionWizard wizard = new AddActionWizard(CurrentConnection);
            // The wizard is given the result of Clone rather than currentAction itself, so edits
            // made in the wizard are not applied to the caller's action.
            wizard.Action = currentAction.Clone();
            wizard.RootZone = null;
            wizard.Title = EditActionTitle;
            wizard.CurrentPage = ActionWizardPages.Action;
            // Hands this manager to the wizard so that any dialogs it opens go through the same
            // WindowStack.
            wizard.Dialogs = this;
            bool? res = wizard.ShowWizard(WindowStack.Peek());
            // ShowWizard returns a nullable result; only an explicit true counts as acceptance,
            // and both false and null count as cancel.
            if (res.HasValue && res.Value)
            {
                newAction = wizard.Action;
                return true;
            }
            newAction = null;
            return false;
        }

        /// <summary>
        /// Same flow as EditAction, except the wizard starts with no action, default title and
        /// default page.
        /// </summary>
        public bool SelectNewAction(PresentationEvent presEvent, out Action newAction)
        {
            AddActionWizard wizard = new AddActionWizard(CurrentConnection);
            wizard.RootZone = null;
            wizard.Dialogs = this;
            bool? res = wizard.ShowWizard(WindowStack.Peek());
            if (res.HasValue && res.Value)
            {
                newAction = wizard.Action;
                return true;
            }
            newAction = null;
            return false;
        }

        public void ShowActionsDialog(System.Collections.Generic.IEnumerable<Daltemex.Presentation.Playlists.PlayItem> items, Daltemex.Presentation.PresentationEvent currentEvent)
        {
            ActionListDialog dialog = new ActionListDialog();
            dialog.Manager = ActionManager;
            // Deferred query: each item's Events is read only when the dialog enumerates
            // EventManagers, not here.
            var eventManagers = from i in items select i.Events;

            dialog.EventManagers = eventManagers;
            dialog.SelectedEvent = currentEvent;
            dialog.EventSorter = new PlaylistEventSortComparer();

            // Builds in code a template that shows each PresentationEvent as a TextBlock with a
            // 2-unit margin.
            DataTemplate pe = new DataTemplate(typeof(PresentationEvent));
            FrameworkElementFactory pe_text = new FrameworkElementFactory(typeof(TextBlock));

            // A binding with no path binds to the item itself, so the converter receives the
            // PresentationEvent and returns its display text.
            Binding b = new Binding();
            b.Converter = new PlaylistEventConverter();

            pe_text.SetBinding(TextBlock.TextProperty, b);
            pe_text.SetValue(TextBlock.MarginProperty, new Thickness(2));

            pe.VisualTree = pe_text;
            dialog.EventTemplate = pe;

            dialog.Owner = WindowStack.Peek();

            // Pushed while the modal dialog is open so that dialogs opened from it get it as
            // owner; popped after ShowDialog returns.
            WindowStack.Push(dialog);
            dialog.ShowDialog();
            WindowStack.Pop();
        }
    }

    public class PlaylistEventConverter : IValueConverter
    {
        /// <summary>
        /// Maps each of the six known playlist and play-item events to its resource string by
        /// reference comparison. Any other event, or a non-event value, gives null, so the
        /// TextBlock shows nothing.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            PresentationEvent v = value as PresentationEvent;
            if (v != null)
            {
                if (v == Playlist.ChildStartEvent)
                    return Resources.PlaylistChildStartedEvent;
                else if (v == Playlist.ChildEndEvent)
                    return Resources.PlaylistChildEndedEvent;
                else if (v == Playlist.InactivityEvent)
                    return Resources.PlaylistInactivityTimeoutEvent;
                else if (v == Playlist.OutOfRangeEvent)
                    return Resources.PlaylistOutOfRangeEvent;
                else if (v == PlayItem.PlayStartEvent)
                    return Resources.PlayItemStartedEvent;
                else if (v == PlayItem.PlayEndEvent)
                    return Resources.PlayItemEndedEvent;
            }          

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class PlaylistEventSortComparer : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            // Orders events by a fixed score: PlayStart 0, PlayEnd 1, ChildStart 2, ChildEnd 3,
            // OutOfRange 4, Inactivity 5. Scores are never negative, so the subtraction does not
            // overflow: PlayStart vs unknown gives 0 - int.MaxValue, a negative number.
            return GetScore(x as PresentationEvent) - GetScore(y as PresentationEvent);
        }

        private int GetScore(PresentationEvent presEvent)
        {
            if (presEvent != null)
            {
                if (presEvent == PlayItem.PlayStartEvent)
                    return 0;
                else if (presEvent == PlayItem.PlayEndEvent)
                    return 1;
                else if (presEvent == Playlist.ChildStartEvent)
                    return 2;
                else if (presEvent == Playlist.ChildEndEvent)
                    return 3;
                else if (presEvent == Playlist.OutOfRangeEvent)
                    return 4;
                else if (presEvent == Playlist.InactivityEvent)
                    return 5;
            }
            // Nulls, non-events and unknown events all score int.MaxValue, so they sort after the
            // known ones and compare equal to each other.
            return int.MaxValue;
        }
    }
}
