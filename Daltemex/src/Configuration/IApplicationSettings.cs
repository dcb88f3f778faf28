/*
 * Typed settings lookup by key for bool, string and int values, each taking a caller default.
 */
namespace Daltemex.Configuration
{
    public interface IApplicationSettings
    {
        bool GetValue(string key, bool defaultValue);

        string GetValue(string key, string defaultValue);

        int GetValue(string key, int defaultValue);
    }
}
