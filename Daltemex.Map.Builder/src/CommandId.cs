/*
 * Lists the command identifiers of the map builder: clipboard actions, map area handling, preview,
 * grouping, layering, alignment, and point and lock updates.
 */
namespace Daltemex.MapBuilder
{
    /// <summary>
    /// Values are implicit and count up from zero in declaration order, so inserting a member
    /// renumbers every member after it.
    /// </summary>
    public enum CommandId
    {
        Properties,
        Cut,
        Copy,
        Paste,
        Delete,
        SetDesignerState,
        ClearCanvas,
        NewMapArea,
        DeleteMapArea,
        ViewMapArea,
        MapAreaProperties,
        ViewCrossMapAreaLinks,
        StopPreview,
        ToggleNameVisibilityForDestinationPoints,
        ToggleDataVisisbility,
        StartPreview,
        Grouping,
        Group,
        Ungroup,
        BringForward,
        BringToFront,
        SendBackward,
        SendToBack,
        AlignLeft,
        AlignHorzCenter,
        AlignRight,
        AlignTop,
        AlignVertCenter,
        AlignBottom,
        AlignToLine,
        UpdateMapPointType,
        CopyGridData,
        UpdateLockStatus,
        Connect3Points
    }
}
