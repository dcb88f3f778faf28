using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace Daltemex.Licensing
{
    /// <summary>
    /// This machine as the registration service knows it: a hash of its name and of the
    /// hardware addresses of its network adapters, the same on every call.
    /// </summary>
    public class MachineProfile
    {
        private static MachineProfile _Profile;

        private MachineProfile()
        {
            var addresses = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => n.GetPhysicalAddress().ToString())
                .Where(a => a.Length > 0)
                .OrderBy(a => a, StringComparer.Ordinal);
            var text = Environment.MachineName.ToUpperInvariant() + "|" + string.Join("|", addresses);
            using (var sha = SHA256.Create())
            {
                Hash = BitConverter.ToUInt32(sha.ComputeHash(Encoding.UTF8.GetBytes(text)), 0);
            }
        }

        /// <summary>The profile of this machine.</summary>
        public static MachineProfile Profile
        {
            get { return _Profile ?? (_Profile = new MachineProfile()); }
        }

        public uint Hash { get; private set; }
    }
}
