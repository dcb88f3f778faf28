/*
 * Supplies the routed UI commands used by the action dialog, plus static helpers that intersect
 * the events or actions of several EventManager instances. Each public command property maps to a
 * CommandId value, and GetCommand uses that value as an index into a shared array sized in the
 * static constructor. Each command is created on first request and cached. Both helpers walk the
 * managers in order: they seed a list from the first manager and drop items missing from each
 * later one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Daltemex.Presentation.Controls
{
    /// <summary>
    /// Static helper class that contains routed commands for action sutdio usage
    /// </summary>
    public static class ActionCommands
    {
        #region Fields

        /// <summary>
        /// Command Id
        /// </summary>
        private enum CommandId : byte
        {
            /// <summary>
            /// The values double as array indexes in GetCommand, so they have to stay contiguous
            /// from zero.
            /// </summary>
            AddAction,
            MoveDown,
            MoveUp,
            EditAction            
        }

        /// <summary>
        /// One slot per CommandId value, filled on first request and shared by all callers.
        /// </summary>
        static RoutedUICommand[] _InternalCommands;

        #endregion Fields

        #region Ctor

        static ActionCommands()
        {
            // The array is sized from the enum's public fields, which include every member, so
            // each CommandId cast to an int is a valid index.
            int size = typeof(CommandId).GetFields().Length;
            _InternalCommands = new RoutedUICommand[size];
        }

        #endregion Ctor

        #region Commands

        /// <summary>
        /// Gets the AddAction command.
        /// </summary>
        /// <value>The Add Action command.</value>
        public static RoutedUICommand AddAction
        {
            get
            {
                return GetCommand(CommandId.AddAction);
            }
        }

        /// <summary>
        /// Gets the EditAction command.
        /// </summary>
        /// <value>The Edit Action command.</value>
        public static RoutedUICommand EditAction
        {
            get
            {
                return GetCommand(CommandId.EditAction);
            }
        }

        /// <summary>
        /// Gets the MoveActionUp command.
        /// </summary>
        public static RoutedUICommand MoveUp
        {
            get
            {
                return GetCommand(CommandId.MoveUp);
            }
        }

        /// <summary>
        /// Gets the MoveActionDown command.
        /// </summary>
        public static RoutedUICommand MoveDown
        {
            get
            {
                return GetCommand(CommandId.MoveDown);
            }
        }
                
        /// <summary>
        /// Gets a command with the specified id.
        /// </summary>
        /// <param name="designCommandId">The design command id.</param>
        /// <returns>RoutedUICommand</returns>
        private static RoutedUICommand GetCommand(CommandId designCommandId)
        {
            // The enum value is the array index; for example, MoveUp is 2.
            int index = (byte)designCommandId;

            // Locking on the array's SyncRoot makes the check and the creation one step, so two
            // callers racing on first use receive one shared instance.
            lock (_InternalCommands.SyncRoot)
            {
                RoutedUICommand command = _InternalCommands[index];

                if (command == null)
                {
                    string text = designCommandId.ToString();
                    // The member name serves as both the display text and the command name, with
                    // ActionCommands as the owner type.
                    command = new RoutedUICommand(text, text, typeof(ActionCommands));
                    _InternalCommands[index] = command;
                }
                return command;
            }
        }

        #endregion Commands
    }

    #region ActionHelper

    /// <summary>
    /// Intersection helpers over several EventManager instances; each keeps the items from the
    /// first manager, in its order, that every later manager also has.
    /// </summary>
    public static class ActionHelper
    {
        /// <summary>
        /// Gets the intersecting actions from a collection of EventManager instances.
        /// </summary>
        /// <param name="eventManagers">The event managers.</param>
        /// <param name="presEvent">The pres event.</param>
        /// <returns>IEnumerable of Action</returns>
        private static IEnumerable<Action> GetIntersectingActions(IEnumerable<EventManager> eventManagers, PresentationEvent presEvent)
        {
            // first becomes true once the list has been seeded from the first manager.
            bool first = false;
            List<Action> intersect = new List<Action>();

            foreach (EventManager eventManager in eventManagers)
            {
                // retrieve the actions registered for that event
                if (!first)
                {
                    var eventActions = eventManager.GetActions(presEvent);
                    // A null action set on the first manager ends the loop and leaves the result
                    // empty.
                    if (eventActions == null) break;

                    foreach (var a in eventActions)
                    {
                        // Because the seeds are clones, matching them against later managers
                        // relies on Action.Equals rather than on reference identity.
                        intersect.Add(a.Clone());
                    } 

                    first = true;
                }
                else
                {
                    IEnumerable<Action> actions = eventManager.GetActions(presEvent);
                    // A later manager with no action set empties the result, since no action can
                    // be common to it.
                    if (actions == null)
                    {
                        intersect.Clear();
                        break;
                    }
                    
                    for (int i = 0; i < intersect.Count; i++)
                    {
                        Action foundAction = intersect[i];
                        bool found = false;

                        foreach (Action action in actions)
                        {
                            if (foundAction.Equals(action))
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            // Removing at i and stepping back keeps the next element from being
                            // skipped. For example, with [A, B, C] and B missing, B is removed at
                            // 1 and i returns to 1 for C.
                            intersect.RemoveAt(i);
                            i--;
                        }
                    }
                }
            }

            // With no managers the loop never runs and the result is empty.
            return intersect;
        }

        /// <summary>
        /// Gets the intersecting events from the collection of EventManagers
        /// </summary>
        /// <param name="eventManagers">The event managers.</param>
        /// <returns>IEnumerable of PresentationEvents.</returns>
        private static IEnumerable<PresentationEvent> GetIntersectingEvents(IEnumerable<EventManager> eventManagers)
        {
            List<PresentationEvent> intersect = new List<PresentationEvent>();
            bool first = false;

            foreach (EventManager eventManager in eventManagers)
            {
                // Events come from the owner's runtime type, so managers whose owners share a type
                // contribute the same set.
                PresentationEvent[] events = EventManager.GetPresentationEventsForOwner(eventManager.Owner.GetType());

                if (!first)
                {
                    intersect.AddRange(events);
                    first = true;
                }
                else
                {
                    for (int i = 0; i < intersect.Count; i++)
                    {
                        // Membership uses the array's Contains, that is, the default equality of
                        // PresentationEvent.
                        if (!events.Contains(intersect[i]))
                        {
                            intersect.RemoveAt(i);
                            i--;
                        }
                    }
                }
            }

            return intersect;
        }
    }

    #endregion ActionHelper
}
