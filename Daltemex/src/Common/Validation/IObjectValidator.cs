/*
 * Validates an object of type T and returns its error messages through an out array.
 */
namespace Daltemex.Common.Validation
{
    public interface IObjectValidator<T>
    {
        bool IsValid(T obj, out string[] errors);
    }
}
