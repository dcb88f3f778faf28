using System.Net.NetworkInformation;

namespace Daltemex.Licensing
{
    /// <summary>The directory this machine belongs to.</summary>
    public static class TelvidorActiveDirectory
    {
        /// <summary>The machine's domain; empty when it belongs to none.</summary>
        public static string GetCurrentDomain()
        {
            return IPGlobalProperties.GetIPGlobalProperties().DomainName ?? string.Empty;
        }
    }
}
