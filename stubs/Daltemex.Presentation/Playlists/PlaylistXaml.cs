// Stand-in for the layout engine's playlist serialization of WPF objects: an item's transition, effects and the actions
// on its events are written as XAML by the engine's serializer and read back. Kept apart from the items so that an
// item without them never touches WPF.
using System.Linq;
using System.Xml.Linq;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Markup;

namespace Daltemex.Presentation.Playlists
{
    static class PlaylistXaml
    {
        public const string EventsElementName = "Events";

        public static string Write(object value)
        {
            return ZoneSerializer.Serialize(value);
        }

        public static object Read(string xaml)
        {
            return ZoneSerializer.Deserialize(xaml, null);
        }

        /// <summary>One Event element (its name, the actions as XAML) per event holding actions.</summary>
        public static void WriteEvents(XElement element, object events)
        {
            var manager = (EventManager)events;
            var written = new XElement(EventsElementName);
            foreach (var presentationEvent in manager.Events)
            {
                written.Add(new XElement("Event", new XAttribute("Name", presentationEvent.Name),
                    ActionSerializer.Serialize(manager.GetActions(presentationEvent))));
            }
            if (written.HasElements)
                element.Add(written);
        }

        /// <summary>Reads the actions back onto the item's events, binding their references to its playlist's data server.</summary>
        public static void ReadEvents(XElement element, PlayItem item)
        {
            var playlist = item as Playlist ?? item.ParentPlaylist;
            var server = playlist == null ? null : playlist.DataServer;
            var sources = server == null ? null : new DataSourceProvider(server);
            var known = PresentationEvent.ForOwner(item.GetType());
            foreach (var written in element.Element(EventsElementName).Elements("Event"))
            {
                var presentationEvent = known.FirstOrDefault(e => e.Name == (string)written.Attribute("Name"));
                var actions = ActionSerializer.Deserialize(written.Value, sources) as ActionCollection;
                if (presentationEvent == null || actions == null)
                    continue;
                var target = item.Events.GetActions(presentationEvent);
                foreach (var action in actions.ToList())
                    target.Add(action);
            }
        }
    }
}
