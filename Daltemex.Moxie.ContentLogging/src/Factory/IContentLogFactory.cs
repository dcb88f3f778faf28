/*
 * Declares a single call that hands back a new content log.
 */
namespace Daltemex.Moxie.ContentLogging.Factory
{
	public interface IContentLogFactory
	{
		IContentLog GetNewContentLog();
	}
}
