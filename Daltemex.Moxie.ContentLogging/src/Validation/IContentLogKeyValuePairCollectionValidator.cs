using Daltemex.Common.Validation;
namespace Daltemex.Moxie.ContentLogging.Validation
{
    /// <summary>
    /// Fills errors with every failure found in the pairs of a collection.
    /// </summary>
    public interface IContentLogKeyValuePairCollectionValidator : IObjectValidator<IContentLogKeyValuePairCollection>
    {
    }
}
