/*
 * Declares an attempt to log a content log that reports failure messages through errors.
 */
namespace Daltemex.Moxie.ContentLogging.Logger
{
	using System.Diagnostics.CodeAnalysis;

	public interface IContentLoggingService
	{
		bool TryLog(IContentLog contentLog, out string[] errors);
	}
}
