using System;
using Microsoft.Win32;

namespace CustomBootstrapperShared
{
    /// <summary>
    /// Prerequisite checks read from the registry.
    /// </summary>
    public static class RegistryDetection
    {
        /// <summary>
        /// Release number that .NET Framework 4.6.1 writes under NDP\v4\Full; later versions
        /// write higher numbers.
        /// </summary>
        private const int Net461Release = 394254;

        public static bool DetectNET461orNewerInstalled()
        {
            using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", false))
            {
                object release = key == null ? null : key.GetValue("Release");
                return release != null && Convert.ToInt32(release) >= Net461Release;
            }
        }
    }
}
