/*
 * A designer's state, current and listed map areas, name display flag and a settable modified
 * flag.
 */
using Daltemex.Presentation.Wayfinding.Data;
using System.Collections.ObjectModel;

namespace Daltemex.MapBuilder
{
    public interface IMapDesigner
    {
        DesignerState State { get; }
        MapArea CurrentMapArea { get; }
        ObservableCollection<MapArea> MapAreaList { get; }
        bool ShowNamesForDestinationPoints { get; }
        bool IsModified { get; set; }
    }
}
