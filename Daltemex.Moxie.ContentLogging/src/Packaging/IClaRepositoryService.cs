/*
 * Declares a service that can be started and stopped and that fetches a requested number of log
 * records of one status, reporting errors.
 */
namespace Daltemex.Moxie.ContentLogging.Packaging
{
	using Status;

	public interface IClaRepositoryService
	{
		void StartService();
		void StopService();
		bool TryGetNextLogs(int count, ContentLogStatus ofStatus, out ContentLogRecord[] logRecords, out string[] errors);
	}
}
