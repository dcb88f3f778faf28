using System;
using Microsoft.Win32;

namespace CustomBootstrapperShared
{
    /// <summary>
    /// The operating system the bundle runs on, for the window's system information.
    /// </summary>
    public static class OSInfo
    {
        /// <summary>
        /// The product name Windows records (for example "Windows 10 Pro"); where it is not
        /// recorded, the runtime's description of the system.
        /// </summary>
        public static string Name
        {
            get
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
                {
                    object productName = key == null ? null : key.GetValue("ProductName");
                    return productName != null ? productName.ToString() : Environment.OSVersion.VersionString;
                }
            }
        }

        public static bool Is64BitOperatingSystem
        {
            get { return Environment.Is64BitOperatingSystem; }
        }
    }
}
