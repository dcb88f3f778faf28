/*
 * Gets and sets client configuration, and reports a task's status by id.
 */
namespace Daltemex.Tasks.Common
{
	using Daltemex.Configuration;

	public interface ITaskAssignable
	{
		void SetConfig(ClientConfigData config);

		ClientConfigData GetConfig();

		string GetCurrentTaskStatus(string taskId);
	}
}
