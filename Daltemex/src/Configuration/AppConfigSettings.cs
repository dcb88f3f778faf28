using System;
using System.Globalization;

namespace Daltemex.Configuration
{
    /// <summary>
    /// Application settings read from the appSettings section of the program's .config file; a
    /// missing key or a value that does not parse gives the default.
    /// </summary>
    internal sealed class AppConfigSettings : IApplicationSettings
    {
        private static string Read(string key)
        {
            return global::System.Configuration.ConfigurationManager.AppSettings[key];
        }

        public bool GetValue(string key, bool defaultValue)
        {
            bool value;
            return bool.TryParse(Read(key), out value) ? value : defaultValue;
        }

        public string GetValue(string key, string defaultValue)
        {
            return Read(key) ?? defaultValue;
        }

        public int GetValue(string key, int defaultValue)
        {
            int value;
            return int.TryParse(Read(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }
    }
}
