/*
 * Builds metadata paths for player data and settings by joining segments with '|'. Data, Settings
 * and Hard Drive are roots or groups, and each id string is its group path plus one more segment.
 * The nested Old class keeps another set of forms for many of the same entries, most written as
 * flat names or as prefix-plus-name with no inner separator.
 */
namespace Daltemex.PlayerView.Common
{
    public static class Player
    {
        /// <summary>
        /// Every path starts with the separator, so the root is "|Data" and PlayerNameIdString is
        /// "|Data|Name".
        /// </summary>
        public const string DataPath = "|Data";

        public const string PlayerNameIdString = DataPath + "|Name";
        public const string PlayerLocationIdString = DataPath + "|Location";
        public const string VersionIdString = DataPath + "|Version";
        public const string PreviewImageIdString = DataPath + "|Preview Image";
        public const string CurrentProgressIdString = DataPath + "|Current Progress";
        public const string CurrentStatusIdString = DataPath + "|Current Status";
        public const string ConnectedStatusIdString = DataPath + "|Connected";
        public const string LogDataIdString = DataPath + "|Log";
        public const string ScriptStatusIdString = DataPath + "|ScriptStatus";

        /// <summary>
        /// The settings ids hang off this root; for example, LogIdString is "|Settings|Logging".
        /// </summary>
        public const string SettingsPath = "|Settings";

        public const string CurrentScheduleIdString = SettingsPath + "|Current Schedule";
        public const string DeploymentsIdString = SettingsPath + "|Deployments";
        public const string DiagnosticDelayIdString = SettingsPath + "|Diagnostic Update Delay";
        public const string LogIdString = SettingsPath + "|Logging";
        public const string MonitorIdString = SettingsPath + "|Monitor";
        public const string ConfigIdString = SettingsPath + "|Config";

        /// <summary>
        /// Hard drive entries sit under Data, not Settings, so HdFreeSpaceIdString is "|Data|Hard
        /// Drive|Free Space".
        /// </summary>
        public const string HardDrivePath = DataPath + "|Hard Drive";

        public const string HdFreeSpaceIdString = HardDrivePath + "|Free Space";
        public const string HdSizeIdString = HardDrivePath + "|Total Size";

        /// <summary>
        /// The Offsets, Sync and Window groups nest one level under Settings, so RowOffsetIdString
        /// is "|Settings|Offsets|Row".
        /// </summary>
        public const string OffsetsSettingsPath = SettingsPath + "|Offsets";

        public const string RowOffsetIdString = OffsetsSettingsPath + "|Row";
        public const string ColumnOffsetIdString = OffsetsSettingsPath + "|Column";
        public const string SheetOffsetIdString = OffsetsSettingsPath + "|Sheet";

        public const string SyncSettingsPath = SettingsPath + "|Sync";

        public const string SyncParentIdString = SyncSettingsPath + "|Parent";
        public const string SyncPortIdString = SyncSettingsPath + "|Port";
        /// <summary>
        /// The last segment "State" appears in both the Sync and Window groups; only the full path
        /// tells them apart ("|Settings|Sync|State" vs "|Settings|Window|State").
        /// </summary>
        public const string SyncStateIdString = SyncSettingsPath + "|State";

        public const string WindowSettingsPath = SettingsPath + "|Window";

        public const string LeftIdString = WindowSettingsPath + "|Left";
        public const string TopIdString = WindowSettingsPath + "|Top";
        public const string WidthIdString = WindowSettingsPath + "|Width";
        public const string HeightIdString = WindowSettingsPath + "|Height";
        public const string WindowStateIdString = WindowSettingsPath + "|State";
        public const string WindowStyleIdString = WindowSettingsPath + "|Style";
        public const string PlayerMouseCursorIdString = WindowSettingsPath + "|Mouse Cursor";
        public const string PlayerWindowLockIdString = WindowSettingsPath + "|Lock";

        // Old paths
        public static class Old
        {
            /// <summary>
            /// These prefixes end with the separator, so the entries below append without one, such
            /// as "|Settings|VideoSyncParent".
            /// </summary>
            public const string SettingsPath = "|Settings|";
            public const string DataPath = "|Data|";
            /// <summary>
            /// Unlike the current forms, many of these ids are bare names with no parent path or
            /// separator at all.
            /// </summary>
            public const string PlayerNameIdString = "Name";
            public const string PlayerLocationIdString = "Location";
            public const string VersionIdString = "Version";
            public const string PreviewImageIdString = DataPath + "PreviewImage";
            public const string CurrentProgressIdString = DataPath + "CurrentProgress";
            public const string CurrentStatusIdString = DataPath + "CurrentStatus";
            public const string CurrentScheduleIdString = SettingsPath + "CurrentSchedule";
            public const string DiagnosticDelayIdString = "DiagnosticUpdateDelay";
            public const string LogIdString = "Logging";
            public const string MonitorIdString = "Monitor";
            public const string HDFreeSpaceIdString = "HardDriveFreeSpace";
            public const string HDSizeIdString = "HardDriveTotalSize";
            public const string RowOffsetIdString = "RowOffset";
            public const string ColumnOffsetIdString = "ColumnOffset";
            public const string SyncParentIdString = SettingsPath + "VideoSyncParent";
            public const string SyncPortIdString = SettingsPath + "VideoSyncPort";
            public const string SyncStateIdString = SettingsPath + "VideoSyncState";
            public const string LeftIdString = "Left";
            public const string TopIdString = "Top";
            public const string WidthIdString = "Width";
            public const string HeightIdString = "Height";
            public const string WindowStateIdString = "WindowState";
            public const string WindowStyleIdString = "WindowStyle";
            public const string PlayerMouseCursorIdString = SettingsPath + "PlayerMouseCursor";
            public const string PlayerWindowLockIdString = SettingsPath + "PlayerWindowLock";
            /// <summary>
            /// PlayerCommandIdString has no counterpart in the outer class.
            /// </summary>
            public const string PlayerCommandIdString = SettingsPath + "PlayerCommand";
        }
    }
}
