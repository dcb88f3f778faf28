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
