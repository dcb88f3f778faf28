/*
 * Declares checks on whether a content log may be generated, with or without caller state and
 * reasons.
 */
namespace Daltemex.Moxie.ContentLogging
{
	public interface IValidateContentLogCreation
	{
		bool CanGenerateContentLog(out string[] reasons);
		bool CanGenerateContentLog();
        bool CanGenerateContentLog(object state);
        bool CanGenerateContentLog(object state, out string[] reasons);
	}
}
