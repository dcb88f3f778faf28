/*
 * Declares a contract for comparing two strings and returning an integer result.
 */
namespace Daltemex.Script.Api
{
    public interface ILocator
    {   
        int Compare(string a, string b);
    }
}
