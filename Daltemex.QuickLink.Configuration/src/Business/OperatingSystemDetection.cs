using System;
using System.Net.NetworkInformation;
using Microsoft.Win32;

namespace Daltemex.QuickLink.Configuration.Business
{
    /// <summary>
    /// What the wizard needs to know of the operating system: Windows 7 / Server 2008 R2 (6.1) or later,
    /// a server edition, and a member of a domain.
    /// </summary>
    public class OperatingSystemDetection
    {
        private static readonly Version ValidVersion = new Version(6, 1);

        public bool IsRunningValidVersion
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= ValidVersion; }
        }

        public bool IsRunningServer
        {
            get
            {
                string installationType;
                return RegistryManager.GetRegistryValue(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "InstallationType", RegistryValueKind.String, out installationType)
                    && installationType.StartsWith("Server", StringComparison.OrdinalIgnoreCase);
            }
        }

        public bool IsWindows2008R2
        {
            get { return IsRunningServer && Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 1; }
        }

        /// <summary>A domain member has the domain as its DNS domain.</summary>
        public bool IsDomainMember
        {
            get { return !string.IsNullOrEmpty(IPGlobalProperties.GetIPGlobalProperties().DomainName); }
        }

        public string GetOSVersion()
        {
            return Environment.OSVersion.VersionString;
        }
    }
}
