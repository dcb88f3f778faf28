using System;
using System.IO;
using Microsoft.Win32;

namespace Daltemex.QuickLink.Configuration.Business
{
    /// <summary>
    /// The QuickLink values of the machine's registry (HKLM\SOFTWARE\Daltemex\QuickLink): the install
    /// folder the installer wrote (ending with a separator), the IIS site and HTTPS port the wizard set
    /// up, and the folder the data was last found in.
    /// </summary>
    public static class RegistryManager
    {
        private const string QuickLinkKey = @"SOFTWARE\Daltemex\QuickLink";

        public static string QuickLinkInstallFolder
        {
            get { return GetString("InstallFolder"); }
        }

        public static long QuickLinkSiteId
        {
            get
            {
                long siteId;
                return GetRegistryValue(QuickLinkKey, "SiteId", RegistryValueKind.QWord, out siteId) ? siteId : 0;
            }
            set { SetValue("SiteId", value, RegistryValueKind.QWord); }
        }

        public static int QuickLinkHttpsPort
        {
            get
            {
                int port;
                return GetRegistryValue(QuickLinkKey, "HttpsPort", RegistryValueKind.DWord, out port) ? port : 0;
            }
            set { SetValue("HttpsPort", value, RegistryValueKind.DWord); }
        }

        public static string LastQuickLinkKnownPath
        {
            get { return GetString("LastKnownPath"); }
            set { SetValue("LastKnownPath", value ?? string.Empty, RegistryValueKind.String); }
        }

        /// <summary>
        /// True when data was last known in another folder than the install folder.
        /// </summary>
        public static bool IsQuickLinkMoved
        {
            get
            {
                string last = LastQuickLinkKnownPath;
                string current = QuickLinkInstallFolder;
                return !string.IsNullOrEmpty(last) && !string.IsNullOrEmpty(current)
                    && !string.Equals(Trim(last), Trim(current), StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Reads a value of an HKLM key. False, with the default value, when the key or value is missing
        /// or the value is of another kind.
        /// </summary>
        public static bool GetRegistryValue<T>(string keyName, string valueName, RegistryValueKind valueKind, out T value)
        {
            value = default(T);
            using (var key = Registry.LocalMachine.OpenSubKey(keyName))
            {
                if (key == null)
                {
                    return false;
                }

                object raw = key.GetValue(valueName);
                if (raw == null || key.GetValueKind(valueName) != valueKind)
                {
                    return false;
                }

                value = (T)Convert.ChangeType(raw, typeof(T));
                return true;
            }
        }

        private static string GetString(string valueName)
        {
            string value;
            return GetRegistryValue(QuickLinkKey, valueName, RegistryValueKind.String, out value) ? value : null;
        }

        private static void SetValue(string valueName, object value, RegistryValueKind valueKind)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(QuickLinkKey))
            {
                key.SetValue(valueName, value, valueKind);
            }
        }

        private static string Trim(string path)
        {
            return path.TrimEnd('\\', '/', Path.DirectorySeparatorChar);
        }
    }
}
