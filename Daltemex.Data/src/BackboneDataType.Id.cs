namespace Daltemex.Data
{
    public sealed partial class BackboneDataType
    {
        /// <summary>The type's id, as the reference dialogs compare it with a locator's type.</summary>
        public static explicit operator int(BackboneDataType dataType)
        {
            return dataType.Id;
        }
    }

    /// <summary>
    /// The data types of the data server's items under the names the reference dialogs give them; each value is
    /// the id of the BackboneDataType it names.
    /// </summary>
    public enum DataType
    {
        SheetsIssueCount = 7,
        Widget = 7,
        MediaFile = 8,
        Scene_Complete = 14,
        SheetsLayout = 21,
        LayoutDesigner = 21,
        Playlist = 22,
        PlaylistBuilder = 22,
        ShowSchedule = 23,
        ScheduleBuilder = 23,
        Script = 27,
        AssignedTask = 28,
        DataConversion = 29,
        TrafficDataSource = 29,
        MapBuilder = 32
    }
}

namespace Daltemex.Data
{
    /// <summary>The data types under the names the offset preview gives them (BackboneDataType ids).</summary>
    public enum _DataServerDataType
    {
        Sheet = 7,
        Mergedlayout = 21,
        MergedPlaylist = 22,
        MergedSchedule = 23,
        ExecutableScript = 27,
        AssignedTask = 28,
        DataPump = 29,
        SpectrumMapDefinition = 32
    }

    /// <summary>
    /// The kinds of rows of the reference lists: a data item (BackboneDataType DataItem) or a cell of a
    /// container such as a sheet (30, a row that only locates).
    /// </summary>
    public enum _ItemInfoTypes
    {
        BackboneDataItem = 12,
        ContainerStructure = 30
    }

    /// <summary>The locator types of reference rows that show a cell range: scenes (events) and live sheet highlights.</summary>
    public enum ConstantType
    {
        SceneType = 14,
        LiveXLSHighlightType = 30
    }
}
