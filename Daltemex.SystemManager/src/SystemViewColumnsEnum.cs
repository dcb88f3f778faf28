/*
 * Lists column identifiers for the system view, covering connection state, identity, version,
 * status, disk figures, data-pipe settings and the log server. Values are converted through
 * ResourceLookupConverter.
 */
using System.ComponentModel;

namespace Daltemex.SystemManager
{
	[TypeConverter(typeof(ResourceLookupConverter))]
	public enum SystemViewColumnsEnum
	{
		Connected,
		ApplicationId,
		Name,
		Forest,
		Domain,
		Computer,
		Version,
		CurrentStatus,
		CurrentProgress,
		HardDriveTotalSize,
		HardDriveFreeSpace,
		InstallPath,
		PlayerId,
		Locator,
		ScriptTaskExecutionEnabled,
		UseDataPipeLocalData,
		ClientIdentifier,
		PrimaryDataPipeServerIp,
		PrimaryDataPipePort,
		UseSecondaryDataPipeServer,
		SecondaryDataPipeServerIp,
		SecondaryDataPipePort,
		DedicatedDatapipeConnection,
		LocalDataStatus,
		LocalDataConnectedStatus,
		TransmissionSchedule,
		LogServer,
	}
}
