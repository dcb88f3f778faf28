/*
 * Reads installation markers from the local-machine registry for the startup prerequisite check.
 * Both checks go through GetRegistryValue and return false when the key or value is absent.
 */
using System;
using Microsoft.Win32;

namespace DPServerAuthConfig
{
    class RegistryDetection
    {
        public static bool DetectNET45orNewerInstalled()
        {
            string stringVersion = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Net Framework Setup\NDP\v4\Full", "Release");
            // http://msdn.microsoft.com/en-us/library/hh925568(v=vs.110).aspx
            //if it's 4.5.2 release is 379893
            //for 4.5.1 release is 378675
            // https://msdn.microsoft.com/en-us/library/hh925568(v=vs.90).aspx
            //if it's 4.5 release is 378389
            if (stringVersion == null) return false;
            // The release value is compared with the threshold as text, not parsed as a number.
            return string.Compare(stringVersion, "378389", StringComparison.InvariantCultureIgnoreCase) >= 0;
        }


        public static bool DetectPowershell50Installed()
        {
            string stringVersion = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\PowerShell\3\PowerShellEngine\", "PowerShellVersion");
            if (stringVersion == null) return false;

            // new Version throws when the stored text is not a dotted version. For example, "5.1"
            // gives major 5 and passes, while "4.0" fails.
            var psVersion = new Version(stringVersion);
            var major = psVersion.Major;
            var minor = psVersion.Minor;
            return major >= 5 && minor >= 0;

        }

        private static string GetRegistryValue(RegistryHive registryHive, string keypath, string key)
        {
            // Opens the 32-bit view of the hive read-only. A missing subkey returns null, and a
            // missing value also returns null through GetValue's default argument.
            var rk = RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry32).OpenSubKey(keypath, false);
            if (rk == null) return null;
            var value = rk.GetValue(key, null);
            return value == null ? null : value.ToString();
        }

    }
}
