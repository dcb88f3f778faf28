namespace Daltemex.Moxie.ContentLogging
{
	using Common.Validation;

	/// <summary>
	/// Returns false and fills errors with every failure found in a log source.
	/// </summary>
	public interface IContentLogSourceValidator : IObjectValidator<IContentLogSource>
	{
	}
}
