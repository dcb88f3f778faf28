// Stand-in for the layout engine's map-container service (Daltemex.Presentation.Data, where the Layout, Map and
// Playlist builders all find it): the wayfinding map containers of the zones a designer's or player's services know,
// one per map location, made on first use.
using System;
using System.Collections.Generic;
using Daltemex.Presentation.Wayfinding.Data;

namespace Daltemex.Presentation.Data
{
    /// <summary>The map containers of the zones a designer's services know.</summary>
    public interface IMapContainerService
    {
        MapContainer GetMapContainer(string location);
    }

    public class MapContainerService : IMapContainerService
    {
        readonly Dictionary<string, MapContainer> _Containers = new Dictionary<string, MapContainer>(StringComparer.OrdinalIgnoreCase);

        public MapContainerService(IServiceProvider services)
        {
            Services = services;
        }

        /// <summary>The service of a player's zones (065's previews); the maps are the same as a designer's.</summary>
        public MapContainerService(IServiceProvider services, bool player)
            : this(services)
        {
        }

        public IServiceProvider Services { get; private set; }

        public MapContainer GetMapContainer(string location)
        {
            MapContainer container;
            if (location == null)
                return null;
            if (!_Containers.TryGetValue(location, out container))
                _Containers[location] = container = new MapContainer();
            return container;
        }
    }
}
