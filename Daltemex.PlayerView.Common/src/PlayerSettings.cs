/*
 * Enums naming the player settings and the allowed choices for several of them. Every enum here
 * except PlayerSettings routes conversion through the localized enum converter.
 */
using System.ComponentModel;

namespace Daltemex.PlayerView.Common
{
    /// <summary>
    /// Values are numbered from 0 in declaration order, so inserting a member shifts every later
    /// value; this enum has no converter attribute.
    /// </summary>
    public enum PlayerSettings
    {
        Name,
        Logging,
        WindowStyle,
        WindowState,
        Top,
        Left,
        Width,
        Height,
        RowOffset,
        ColumnOffset,
        CurrentSchedule,
        PreviewFrequency,
        Monitor,
        SyncState,
        SyncParent,
        SyncPort,
        AllowDoubleClick,
        MouseCursor,
        SheetOffset,
        ScriptTaskExecutionEnabled,
        UseDataPipeLocalDataInfo,
        ClientIdentifier,
        PrimaryDataPipeServerIp,
        PrimaryDataPipePort,
        UseSecondaryDataPipeServer,
        SecondaryDataPipeServerIp,
        SecondaryDataPipePort,
        TransmissionSchedulePath,
        SpotContentSchedulePath,
        SpotContentInterrupt,
        LogServer,
        DisconnectedWaterMark
    }

    [TypeConverter(typeof(LocalizedPlayerViewCommonEnumConverter))]
    public enum WindowStateEnum
    {
        Normal,
        Minimized,
        Maximized
    }

    [TypeConverter(typeof(LocalizedPlayerViewCommonEnumConverter))]
    public enum PlayerWindowLock
    {
        None,
        LockWindowState
    }

    [TypeConverter(typeof(LocalizedPlayerViewCommonEnumConverter))]
    public enum PlayerWindowStyleEnum
    {
        None,
        Border
    }

    [TypeConverter(typeof(LocalizedPlayerViewCommonEnumConverter))]
    public enum PlayerMouseCursor
    {
        /// <summary>
        /// HideWhenIdle is 0, so an unassigned field of this type reads as HideWhenIdle.
        /// </summary>
        HideWhenIdle,
        AlwaysOn,
        AlwaysOff
    }

    [TypeConverter(typeof(LocalizedPlayerViewCommonEnumConverter))]
    public enum SpotInterruptMode
    {
        Immediate,
        Finish
    }
}
