// Stand-in for the layout engine's wayfinding kinds (Daltemex.Presentation.Wayfinding.Data): the names the Map Builder uses.
namespace Daltemex.Presentation.Wayfinding.Data
{
    public enum MapPointType
    {
        Destination,
        Interest,
        Location,
        Path,
        Route,
    }

    public enum RouteStatus
    {
        Disabled,
        Enabled,
        Inactive,
        Open,
    }

    public enum RouteDirection
    {
        Both,
        EndStart,
        StartEnd,
        Undefined,
    }

    public enum MapContainerAction
    {
        Added,
        Removed,
    }
}
