using System.Collections.Generic;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.DataAccess.Interfaces
{
    /// <summary>
    /// Zones with what they show.
    /// </summary>
    public interface IZoneRepository
    {
        /// <summary>The zone, its type detail and its cells; null when there is none.</summary>
        Zone GetZoneById(long zoneId);

        IEnumerable<Zone> GetZoneByLayoutId(long layoutId);

        /// <summary>Stores the zone and its type detail and returns the zone with the new ids.</summary>
        Zone AddZone(Zone zone);

        /// <summary>Stores the zone, its type detail and its cells.</summary>
        bool UpdateZone(Zone zone);

        /// <summary>Removes the zone with its type detail and cells.</summary>
        bool DeleteZone(long zoneId);
    }
}
