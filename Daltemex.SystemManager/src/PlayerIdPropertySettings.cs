/*
 * Names the per-player settings, covering window geometry and behaviour, logging, data-pipe
 * endpoints, script tasks, schedules, spot content and the log server.
 */
using System.Diagnostics.CodeAnalysis;

namespace Daltemex.SystemManager
{
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	public enum PlayerIdPropertySettings
	{
		PlayerName,
		WindowState,
		Top,
		Left,
		Width,
		Height,
		ColumnOffset,
		RowOffset,
		SheetOffset,
		Logging,
		MouseCursor,
		UseMonitor,
		WindowLock,
		WindowStyle,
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
		/// <summary>
		/// SpotContentSchedulePath comes before SpotContentInterrupt here, the reverse of their
		/// order in PlayerIdColumnsEnum, so the two enums' numeric values differ.
		/// </summary>
		SpotContentSchedulePath,
		SpotContentInterrupt,
		LogServer,
		DisconnectedIndicator,
	}
}
