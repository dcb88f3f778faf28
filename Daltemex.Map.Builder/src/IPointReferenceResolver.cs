/*
 * Finds map points by Id, optionally limited to the current or an indexed map area, plus their
 * thumbs.
 */
using Daltemex.Presentation.Wayfinding.Data;
using System;

namespace Daltemex.MapBuilder
{
    internal interface IPointReferenceResolver
    {
        MapPoint FindMapPoint(Guid id);
        MapPoint FindMapPointOnCurrentMapArea(Guid id);
        MapPoint FindMapPointOnMapArea(Guid id, int mapAreaIndex);
        MapThumb FindPointVisual(Guid id);
    }
}
