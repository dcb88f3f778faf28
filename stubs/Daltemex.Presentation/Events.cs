// Stand-in for the layout engine's events and actions (Daltemex.Presentation: PresentationEvent, EventManager,
// Action, ActionCollection): each element that raises events (a zone, a playlist item) has an event manager that
// keeps, per event, the list of actions the designers attach to it. The player runs the actions; the stand-in
// only keeps them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Daltemex.Presentation
{
    /// <summary>An event an element type raises (registered per owner type, like a routed event).</summary>
    public sealed class PresentationEvent
    {
        static readonly List<PresentationEvent> _Registered = new List<PresentationEvent>();

        PresentationEvent(string name, Type ownerType)
        {
            Name = name;
            OwnerType = ownerType;
        }

        public string Name { get; private set; }

        public Type OwnerType { get; private set; }

        public static PresentationEvent Register(string name, Type ownerType)
        {
            var presentationEvent = new PresentationEvent(name, ownerType);
            lock (_Registered)
                _Registered.Add(presentationEvent);
            return presentationEvent;
        }

        internal static PresentationEvent[] ForOwner(Type ownerType)
        {
            for (var type = ownerType; type != null; type = type.BaseType)
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            lock (_Registered)
                return _Registered.Where(e => e.OwnerType.IsAssignableFrom(ownerType)).ToArray();
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>The actions attached to the events of one element (its Owner).</summary>
    public class EventManager
    {
        readonly Dictionary<PresentationEvent, ActionCollection> _Actions = new Dictionary<PresentationEvent, ActionCollection>();

        public EventManager(object owner)
        {
            Owner = owner;
        }

        public object Owner { get; private set; }

        /// <summary>The actions of the event (an empty list, kept, when none was attached yet).</summary>
        public ActionCollection GetActions(PresentationEvent presentationEvent)
        {
            if (presentationEvent == null)
                throw new ArgumentNullException("presentationEvent");
            if (!_Actions.TryGetValue(presentationEvent, out var actions))
                _Actions[presentationEvent] = actions = new ActionCollection();
            return actions;
        }

        /// <summary>The events whose actions are set (not empty).</summary>
        public IEnumerable<PresentationEvent> Events
        {
            get { return _Actions.Where(p => p.Value.Count > 0).Select(p => p.Key).ToArray(); }
        }

        public static PresentationEvent[] GetPresentationEventsForOwner(Type ownerType)
        {
            return PresentationEvent.ForOwner(ownerType);
        }

        /// <summary>Routed events of the designers' own controls (their files name this class for WPF's).</summary>
        public static RoutedEvent RegisterRoutedEvent(string name, RoutingStrategy routingStrategy, Type handlerType, Type ownerType)
        {
            return System.Windows.EventManager.RegisterRoutedEvent(name, routingStrategy, handlerType, ownerType);
        }

        public static void RegisterClassHandler(Type classType, RoutedEvent routedEvent, Delegate handler)
        {
            System.Windows.EventManager.RegisterClassHandler(classType, routedEvent, handler);
        }
    }

    /// <summary>An action the player runs when an event is raised; kept as a freezable so it serializes as XAML.</summary>
    public abstract class Action : Freezable
    {
        public new Action Clone()
        {
            return (Action)base.Clone();
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    /// <summary>A method the designers queue on the dispatcher.</summary>
    public delegate void InvokeMethodCallback();

    public class ActionCollection : ObservableCollection<Action>
    {
        public ActionCollection()
        {
        }

        public ActionCollection(IEnumerable<Action> actions) : base(actions)
        {
        }
    }
}
