/*
 * Reads IIS and ASP.NET registration details from the registry through
 * RegistryManager.GetRegistryValue, which reports whether the read succeeded as a bool and passes
 * the value back through an out parameter. The members are independent of each other and read the
 * registry again on every call.
 */
using System;
using System.Globalization;
using Microsoft.Win32;

namespace Daltemex.QuickLink.Configuration.Business
{
    public class InternetInformationServicesDetection
    {
        #region Private Constants
        /// <summary>
        /// The InetStp key holds the MajorVersion and MinorVersion DWORD values that the version
        /// checks below read.
        /// </summary>
        private const string IISRegKeyName = @"Software\Microsoft\InetStp";
        private const string IISRegKeyValue = @"MajorVersion";
        private const string IISRegKeyMinorVersionValue = @"MinorVersion";
        private const string IISComponentRegKeyName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Setup\Oc Manager\Subcomponents";
        /// <summary>
        /// The DllFullPath value under this key is only checked for whether it can be read.
        /// </summary>
        private const string Netfx40RegKeyName = @"Software\Microsoft\ASP.NET\4.0.30319.0";
        private const string NetRegKeyValue = @"DllFullPath";
        #endregion

        #region Methods
        /// <summary>
        /// Determines whether [is IIS 7.5 or above installed].
        /// </summary>
        /// <returns>
        /// <c>true</c> if [is IIS 7.5 or above installed]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsIis75OrAboveInstalled()
        {
            bool result = false;
            int majorVersion = 0;
            
            // Outcomes by version: 7.5 gives true; 7.0 or any other 7.x minor gives false; 8 or
            // above gives true without reading the minor value; a failed major-version read or a
            // major below 7 gives false.
            if (RegistryManager.GetRegistryValue<int>(IISRegKeyName, IISRegKeyValue, RegistryValueKind.DWord, out majorVersion))
            {
                ///IIS 7.5
                if (majorVersion == 7)
                {
                    int minorVersion = -1;
                    
                    if (RegistryManager.GetRegistryValue<int>(IISRegKeyName, IISRegKeyMinorVersionValue, RegistryValueKind.DWord, out minorVersion))
                    {
                        ///IIS 7.5
                        if (minorVersion == 5)
                        {
                            result = true;
                        }
                    }
                }

                ///IIS 8.0 or above
                if (majorVersion >= 8)
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the IIS version.
        /// </summary>
        /// <returns></returns>
        public string IISVersion
        {
            get 
            {
                int majorVersion = 0;
                int minorVersion = 0;
                // The two values are formatted as major.minor, so 8 and 5 give 8.5; the success
                // flags of both reads are ignored.
                RegistryManager.GetRegistryValue<int>(IISRegKeyName, IISRegKeyValue, RegistryValueKind.DWord, out majorVersion);
                RegistryManager.GetRegistryValue<int>(IISRegKeyName, IISRegKeyMinorVersionValue, RegistryValueKind.DWord, out minorVersion);

                return  string.Format(CultureInfo.InvariantCulture, "{0}.{1}", majorVersion, minorVersion);
            }
        }

        /// <summary>
        /// Determines whether [is aspNet 40 registered].
        /// </summary>
        /// <returns>
        /// <c>true</c> if [is aspNet 40 registered]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsAspNet40Registered()
        {
            string netDllPath = string.Empty;
            // Only whether the DllFullPath value could be read as a string is returned; the path
            // itself is discarded.
            return (RegistryManager.GetRegistryValue<string>(Netfx40RegKeyName, NetRegKeyValue, RegistryValueKind.String, out netDllPath));
        }
        #endregion
    }
}
