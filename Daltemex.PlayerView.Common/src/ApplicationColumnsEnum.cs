/*
 * Declares the column identifiers a player grid can show, the fixed sheet size limits, and which
 * module opened a shared view. IColumnController takes ApplicationColumnsEnum values to enable,
 * disable, order, size and sort property columns, and TaskSelectionView switches on SourceModule
 * to set its title, selection mode and visible columns.
 */
using System.ComponentModel;

namespace Daltemex.PlayerView.Common
{
    /// <summary>
    /// Conversions of these values go through LocalizedPlayerViewCommonEnumConverter, so their
    /// display text comes from that converter rather than from the member names.
    /// </summary>
    [TypeConverter(typeof(LocalizedPlayerViewCommonEnumConverter))]
    public enum ApplicationColumnsEnum
    {
        Connected,
        Name,
        Forest,
        Domain,
        Computer,
        Version,
        CurrentAssignment,
        CurrentStatus,
        CurrentProgress,
        WindowStyle,
        WindowState,
        Logging,
        Monitor,
        Top,
        Left,
        Width,
        Height,
        RowOffset,
        ColumnOffset,
        HardDriveTotalSize,
        HardDriveFreeSpace,
        Location,
        PlayerWindowLock,
        PlayerMouseCursor,
        SyncState,
        SyncParent,
        SyncPort,
        SheetOffset,
        ScriptTaskExecutionEnabled,
        UseDataPipeLocalDataInfo,
        ClientIdentifier,
        PrimaryDataPipeServerIp,
        PrimaryDataPipePort,
        UseSecondaryDataPipeServer,
        SecondaryDataPipeServerIp,
        SecondaryDataPipePort,
        LocalDataServerId,
        LocalDataConnectedStatus,
        DedicatedDatapipeConnection,
        TransmissionSchedulePath,
        PendingTransmission,
        PendingAssignment,
        SpotContentInterrupt,
        SpotContentSchedulePath,
        LogServer,
        DisconnectedIndicator
    }

    /// <summary>
    /// The members act as named constants, not states: cast to int, MaxRows gives 1000 and
    /// MaxColumns gives 200.
    /// </summary>
    public enum DP3Sheet
    {
        MaxRows = 1000,
        MaxColumns = 200
    }

    public enum SourceModule
    {
        PlayerManager,
        ScriptManager,
        PlayerIdTable,
        // 010's name of the player-id table (the System Manager assigns tasks to player ids).
        System = PlayerIdTable
    }
}
