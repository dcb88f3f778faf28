/*
 * Lists column identifiers for player ID records, from identity and placement through window,
 * data-pipe and schedule settings. Values are converted through ResourceLookupConverter.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Daltemex.SystemManager
{
	[TypeConverter(typeof(ResourceLookupConverter))]
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	public enum PlayerIdColumnsEnum
	{
		/// <summary>
		/// Many names repeat PlayerIdPropertySettings but sit at other positions (PlayerName is 5
		/// here and 0 there), so any mapping between the two enums must go by name.
		/// </summary>
		PlayerID,
		Assignment,
		MetadataDefinitions,
		IsUsed,
		AlternativeSysId,
		PlayerName,
		Forest,
		Domain,
		Computer,
		InstallPath,
		Locator,
		WindowState,
		Top,
		Left,
		Width,
		Height,
		ColumnOffset,
		RowOffset,
		SheetOffset,
		Logging,
		WindowLock,
		WindowStyle,
		MouseCursor,
		AssignedPlayerName,
		UseMonitor,
		UseDataPipeLocalData,
		ClientIdentifier,
		PrimaryDataPipeServerIp,
		PrimaryDataPipePort,
		UseSecondaryDataPipeServer,
		SecondaryDataPipeServerIp,
		SecondaryDataPipePort,		
		ScriptTaskExecutionEnabled,
		ScriptTasks,
		TransmissionSchedule,
		SpotContentInterrupt,
		SpotContentSchedulePath,
		LogServer,
		DisconnectedIndicator,
	}
}
