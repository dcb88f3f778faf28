using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

namespace Daltemex.Common
{
    /// <summary>
    /// Opens a connection to a remote computer (\\computer) with given credentials through the
    /// Windows network provider (mpr.dll) and closes it again on Dispose.
    /// </summary>
    public sealed class NetworkShareAccesser : IDisposable
    {
        private const int RESOURCETYPE_ANY = 0;
        private const int CONNECT_TEMPORARY = 0x4;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct NETRESOURCE
        {
            public int dwScope;
            public int dwType;
            public int dwDisplayType;
            public int dwUsage;
            public string lpLocalName;
            public string lpRemoteName;
            public string lpComment;
            public string lpProvider;
        }

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetAddConnection2(ref NETRESOURCE netResource, string password, string userName, int flags);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetCancelConnection2(string name, int flags, bool force);

        private string _RemoteName;

        private NetworkShareAccesser(string remoteName)
        {
            _RemoteName = remoteName;
        }

        /// <summary>
        /// Connects with an account of the remote computer itself (computer\user).
        /// </summary>
        public static NetworkShareAccesser Access(string remoteComputerName, string userName, string password)
        {
            return Access(remoteComputerName, remoteComputerName, userName, password);
        }

        /// <summary>
        /// Connects to \\remoteComputerName as domain\user; a refused connection throws a
        /// Win32Exception carrying the network error.
        /// </summary>
        public static NetworkShareAccesser Access(string remoteComputerName, string domainOrComputerName, string userName, string password)
        {
            var remoteName = @"\\" + remoteComputerName;
            var resource = new NETRESOURCE { dwType = RESOURCETYPE_ANY, lpRemoteName = remoteName };
            int error = WNetAddConnection2(ref resource, password, domainOrComputerName + @"\" + userName, CONNECT_TEMPORARY);
            if (error != 0)
            {
                throw new Win32Exception(error);
            }
            return new NetworkShareAccesser(remoteName);
        }

        /// <summary>
        /// Splits "domain\user" or "user@domain"; a plain name gives an empty domain.
        /// </summary>
        public static void GetDomainAndUser(string userName, out string domain, out string user)
        {
            int index = userName.IndexOf('\\');
            if (index >= 0)
            {
                domain = userName.Substring(0, index);
                user = userName.Substring(index + 1);
                return;
            }
            index = userName.IndexOf('@');
            if (index >= 0)
            {
                domain = userName.Substring(index + 1);
                user = userName.Substring(0, index);
                return;
            }
            domain = string.Empty;
            user = userName;
        }

        /// <summary>
        /// The computer of a UNC path: "server" for \\server\share\folder.
        /// </summary>
        public static void GetComputerFromUncPath(string uncPath, out string computer)
        {
            var trimmed = uncPath.TrimStart('\\', '/');
            int index = trimmed.IndexOfAny(new[] { '\\', '/' });
            computer = index < 0 ? trimmed : trimmed.Substring(0, index);
        }

        /// <summary>
        /// True when a file can be created in the folder (the file is removed again at once).
        /// </summary>
        public static bool FolderHasWriteAccess(string path)
        {
            try
            {
                var probe = System.IO.Path.Combine(path, Guid.NewGuid().ToString("N") + ".tmp");
                using (new FileStream(probe, FileMode.CreateNew, FileAccess.Write, FileShare.None, 1, FileOptions.DeleteOnClose))
                {
                }
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            if (_RemoteName != null)
            {
                WNetCancelConnection2(_RemoteName, 0, true);
                _RemoteName = null;
            }
        }
    }
}
