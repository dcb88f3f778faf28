using Daltemex.Data;
using Daltemex.Presentation;
using Daltemex.Presentation.Actions;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Playlists;
using System;
using System.Collections.Generic;
using Action = Daltemex.Presentation.Action;

namespace Daltemex.Playlists.Builder
{
    /// <summary>
    /// Applies action edits to play items. The explicit IActionManager members take an
    /// EventManager, work on its owning PlayItem and mark the playlist modified. The public
    /// overloads take the PlayItem directly and leave the modified flag alone.
    /// </summary>
    public class PlaylistActionManager : IPlaylistActionManager
    {
        private MainForm _mainForm;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mainForm">The main form.</param>
        /// <param name="localServer">The pages local data server.</param>
        public PlaylistActionManager(MainForm mainForm, LocalBackboneServer localServer)
        {
            LocalServer = localServer;
            DataProvider = new DataSourceProvider(localServer);
            _mainForm = mainForm;
        }


        /// <summary>
        /// Reads the main form's dialogs on every access instead of keeping its own reference.
        /// </summary>
        public IActionDialogManager Dialogs
        {
            get { return _mainForm.Dialogs; }
        }

        #region IActionManager Members


        public IDataSourceProvider DataProvider{ get; private set;}


        public LocalBackboneServer LocalServer { get; private set; }

        /// <summary>
        /// Adds an action to the Events action list.
        /// </summary>
        /// <param name="eventManager">The parent.</param>
        /// <param name="presentationEvent">The event to add the action to.</param>
        /// <param name="newAction">The new action to add.</param>
        void IActionManager.AddAction(EventManager eventManager, PresentationEvent presentationEvent, Action newAction)
        {
            if (eventManager != null)
            {
                // If the owner is not a PlayItem, parent is null and AddAction throws
                // ArgumentNullException for "item" before the flag is set. A null eventManager is
                // ignored without any change.
                PlayItem parent = eventManager.Owner as PlayItem;

                AddAction(parent, presentationEvent, newAction);
                _mainForm.SetPlaylistModified(true);
            }
        }
        /// <summary>
        /// Inserts an action at the specified index in the Events action list.
        /// </summary>
        /// <param name="eventManager">The parent.</param>
        /// <param name="presentationEvent">The event to insert the action into.</param>
        /// <param name="currentAction">The action to insert.</param>
        /// <param name="index">Integer index representing where in the action list to insert the action.</param>
        void IActionManager.InsertAction(EventManager eventManager, PresentationEvent presentationEvent, Action currentAction, int index)
        {
            if (eventManager != null)
            {
                // As with AddAction, an owner that is not a PlayItem throws, and a null
                // eventManager does nothing.
                PlayItem parent = eventManager.Owner as PlayItem;

                InsertAction(parent, presentationEvent, currentAction, index);
                _mainForm.SetPlaylistModified(true);
            }
        }
        /// <summary>
        /// Removes an action from the Events action list.
        /// </summary>
        /// <param name="eventManager">The parent.</param>
        /// <param name="presentationEvent">The event the action will be removed from.</param>
        /// <param name="currentAction">The action to remove.</param>
        void IActionManager.RemoveAction(EventManager eventManager, PresentationEvent presentationEvent, Action currentAction)
        {
            if (eventManager != null)
            {
                PlayItem parent = eventManager.Owner as PlayItem;

                // The playlist is marked modified even when the action was not in the list and
                // nothing was removed.
                RemoveAction(parent, presentationEvent, currentAction);
                _mainForm.SetPlaylistModified(true);
            }
        }
        /// <summary>
        /// Replace action
        /// </summary>
        void IActionManager.ReplaceAction(EventManager eventManager, PresentationEvent presentationEvent, Action currentAction, Action newAction)
        {
            PlayItem parent = eventManager.Owner as PlayItem;
            // An unchanged action is neither replaced nor marks the playlist modified.
            if (!currentAction.Equals(newAction))
            {
                    ReplaceAction(parent, presentationEvent, currentAction, newAction);
                _mainForm.SetPlaylistModified(true);
            }
        }
        /// <summary>
        /// Displays the edit action dialog.
        /// </summary>
        /// <param name="items">The item the action will be added to.</param>
        /// <param name="selectedEvent"></param>
        /// <param name="currentAction">The action currently attached to the item.</param>
        /// <param name="newAction">An out parameter the action that was selected.</param>
        /// <returns>Bool true if an action was selected.</returns>
        public bool EditAction(List<PlayItem> items, PresentationEvent selectedEvent, Action currentAction, out Action newAction)
        {
            if (_mainForm.Dialogs.EditAction(selectedEvent, currentAction, out newAction))
            {
                // Each item has its first occurrence of currentAction replaced. Items without it
                // are left as they are, yet the playlist is still marked modified.
                foreach (var item in items)
                {
                    ReplaceAction(item, selectedEvent, currentAction, newAction);
                }
                _mainForm.SetPlaylistModified(true);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Gets a specific action out of the events action list.
        /// </summary>
        /// <param name="eventManager">The parent.</param>
        /// <param name="presentationEvent">The event to look in.</param>
        /// <param name="index">The index of the action.</param>
        /// <returns>Action The action at the specified location.</returns>
        public Action GetAction(EventManager eventManager, PresentationEvent presentationEvent , int index)
        {
            if (eventManager == null)
            {
                throw new ArgumentNullException("eventManager");
            }
            if (presentationEvent == null)
            {
                throw new ArgumentNullException("presentationEvent");
            }
            ActionCollection actions = eventManager.GetActions(presentationEvent);
            // The valid range is 0 to Count - 1; with three actions, that is 0, 1 and 2.
            if (index < 0 || index >= actions.Count)
            {
                throw new ArgumentOutOfRangeException("Index must be greater than or equal to 0 and less than the size of the collection.");
            }
            return actions[index];
        }
        /// <summary>
        /// Returns the number of actions assigned to the specified event.
        /// </summary>
        /// <param name="eventManager">The parent.</param>
        /// <param name="presentationEvent">The event to get the number of actions for.</param>
        /// <returns>Integer the number of actions.</returns>
        public int GetActionCount(EventManager eventManager, PresentationEvent presentationEvent)
        {
            if (eventManager != null)
            {
                return eventManager.GetActions(presentationEvent).Count;
            }
            // With no event manager there are no actions, so the count is 0.
            return 0;
        }
        /// <summary>
        /// Gets the list of all actions assigned to the event.
        /// </summary>
        /// <param name="eventManager">The parent.</param>
        /// <param name="presentationEvent">The event to get actions for.</param>
        /// <returns>IEnumerable<Action> list of all actions.</returns>
        public IEnumerable<Action> GetActions(EventManager eventManager, PresentationEvent presentationEvent)
        {
            if (eventManager != null)
            {
                return eventManager.GetActions(presentationEvent);
            }
            // Returns null rather than an empty sequence, so callers must check before
            // enumerating.
            return null;
        }
        /// <summary>
        /// Displays the select action dialog.
        /// </summary>
        /// <param name="presentationEvent">The event to insert the newly created action on.</param>
        /// <param name="newAction">An out parameter of the selected action.</param>
        /// <returns>Bool true if an action has been selected.</returns>
        public bool SelectNewAction(PresentationEvent presentationEvent, out Action newAction)
        {
            return _mainForm.Dialogs.SelectNewAction(presentationEvent, out newAction);
        }
        /// <summary>
        /// Turns off the data binding updates.
        /// </summary>
        public void BeginUpdate()
        {
        }
        /// <summary>
        /// Turns on the data binding updates.
        /// </summary>
        public void EndUpdate()
        {
        }

        /// <summary>
        /// Adds the provided action to the action collection in the provided PresentationEvent for each PlayItem in the provided enumeration.
        /// </summary>
        /// <param name="playItems">The playitems</param>
        /// <param name="itemEvent">The presentationEvent</param>
        /// <param name="newAction">The action to be added</param>
        public void AddAction(IEnumerable<PlayItem> playItems, PresentationEvent itemEvent, Action newAction)
        {
            // All arguments are checked before any item is changed. Once the loop starts, an
            // exception on one item leaves the earlier items already holding the action.
            if (playItems == null)
            {
                throw new ArgumentNullException("playitems");
            }
            if (itemEvent == null)
            {
                throw new ArgumentNullException("itemEvent");
            }
            if (newAction == null)
            {
                throw new ArgumentNullException("action");
            }

            BeginUpdate();
            foreach (PlayItem item in playItems) 
            {
                ActionCollection actions = item.Events.GetActions(itemEvent);
                // No duplicate check is made here, so calling again adds the action again.
                actions.Add(newAction);
            }
            EndUpdate();
        }

        public void AddAction(PlayItem item, PresentationEvent itemEvent, Action action)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (itemEvent == null)
            {
                throw new ArgumentNullException("itemEvent");
            }
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }
            ActionCollection actions = item.Events.GetActions(itemEvent);
            actions.Add(action);
        }

        public void RemoveAction(PlayItem item, PresentationEvent itemEvent, Action action)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (itemEvent == null)
            {
                throw new ArgumentNullException("itemEvent");
            }
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }
            ActionCollection actions = item.Events.GetActions(itemEvent);
            // Only the first occurrence is removed. If the action is absent, the call returns
            // without change.
            int index = actions.IndexOf(action);
            if (index == -1)
            {
                return;
            }
            actions.RemoveAt(index);
        }

        public void InsertAction(PlayItem item, PresentationEvent itemEvent, Action action, int index)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (itemEvent == null)
            {
                throw new ArgumentNullException("itemEvent");
            }
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }
            ActionCollection actions = item.Events.GetActions(itemEvent);
            // The index is passed on unchecked, and its valid range is left to ActionCollection.
            actions.Insert(index, action);
        }

        public void ReplaceAction(PlayItem item, PresentationEvent itemEvent, Action originalAction, Action newAction)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (itemEvent == null)
            {
                throw new ArgumentNullException("itemEvent");
            }
            if (originalAction == null)
            {
                throw new ArgumentNullException("originalAction");
            }
            if (newAction == null)
            {
                throw new ArgumentNullException("newAction");
            }
            ActionCollection actions = item.Events.GetActions(itemEvent);
            // Only the first occurrence is replaced. If originalAction is absent, nothing is
            // added.
            int index = actions.IndexOf(originalAction);
            if (index != -1)
            {
                actions[index] = newAction;
            }
        }

        #endregion
    }
}
