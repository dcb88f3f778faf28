/*
 * Adds, removes and updates map points and links; removal by Id returns a MapPoint, and links
 * travel as XML elements.
 */
using Daltemex.Presentation.Wayfinding.Data;
using System;
using System.Xml.Linq;

namespace Daltemex.MapBuilder
{
    public interface IMapPointHandler
    {
        void AddMapPoint(MapPoint mp, int mapAreaIndex);
        MapPoint RemoveMapPoint(Guid id);
        void RemoveMapPoint(MapPoint mp);
        void UpdateMapPoint(MapPoint mp);

        void AddLink(XElement value);
        void RemoveLink(Guid id, XElement value);
    }
}
