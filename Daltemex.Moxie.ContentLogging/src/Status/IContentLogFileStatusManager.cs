/*
 * Extends the status reader with a batch status update that also returns the items' new paths and
 * any errors.
 */
namespace Daltemex.Moxie.ContentLogging.Status
{
	using System.Diagnostics.CodeAnalysis;

	public interface IContentLogFileStatusManager : IContentLogFileStatusReader
	{
		bool TryUpdateStatus(string[] itemPaths, ContentLogStatus toStatus, out string[] newPaths, out string[] errors);
	}
}
