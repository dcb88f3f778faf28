using Daltemex.Common.Validation;
namespace Daltemex.Moxie.ContentLogging.Validation
{
    /// <summary>
    /// Returns false and fills errors with every failure found in a key/value pair.
    /// </summary>
    public interface IContentLogKeyValuePairValidator : IObjectValidator<IContentLogKeyValuePair>
    {
    }
}
