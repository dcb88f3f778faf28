/*
 * Declares a record store that can be started and stopped; it fetches records of one status,
 * taking a second status to change them to, changes status by id, and adds new records.
 */
namespace Daltemex.Moxie.ContentLogging.Packaging
{
	using System;

	using Status;

	public interface IServerRepositoryService
	{
		void StartService();
		void StopService();

		bool TryGetNextLogs(int count, ContentLogStatus ofStatus, ContentLogStatus changeStatusTo, out ContentLogRecord[] logRecords, out string[] errors);
		void ChangeStatus(Guid[] guids, ContentLogStatus status);
		void AddNewContentLogsRecords(ContentLogRecord[] newLogSet);
	}
}
