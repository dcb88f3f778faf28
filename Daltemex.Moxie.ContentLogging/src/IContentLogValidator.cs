/*
 * Declares validation of a content log that returns its failure messages through errors.
 */
namespace Daltemex.Moxie.ContentLogging
{
	public interface IContentLogValidator
	{
		bool IsValid(IContentLog contentLog, out string[] errors);
	}
}
