/*
 * Names the application-level settings, from the name through the data-pipe server endpoints to
 * script execution, the transmission schedule and log server selection.
 */
using System.Diagnostics.CodeAnalysis;

namespace Daltemex.SystemManager
{
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	public enum ApplicationPropertySettings
	{
		Name,
		UseDataPipeLocalData,
		ClientIdentifier,
		PrimaryDataPipeServerIp,
		PrimaryDataPipePort,
		UseSecondaryDataPipeServer,
		SecondaryDataPipeServerIp,
		SecondaryDataPipePort,
		ScriptTaskExecutionEnabled,		
		TransmissionSchedule,
		LogServerSelect,
	}
}
