using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Daltemex.Sync.Manager.Shared
{
    /// <summary>Paths of mapped network drives as the UNC paths the Sync Service (on another machine) can reach.</summary>
    public static class WNetHelper
    {
        private const int NoError = 0;

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetGetConnection(string localName, StringBuilder remoteName, ref int length);

        /// <summary>
        /// The UNC path of a path on a mapped drive ("Z:\Media" for "\\server\share\Media"); any other path (local drive,
        /// UNC already, or no network API on this system) as it is.
        /// </summary>
        public static string ConvertPathToUnc(string path)
        {
            if (string.IsNullOrEmpty(path) || path.Length < 2 || path[1] != ':')
            {
                return path;
            }
            var remote = new StringBuilder(512);
            var length = remote.Capacity;
            try
            {
                if (WNetGetConnection(path.Substring(0, 2), remote, ref length) != NoError)
                {
                    return path;
                }
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                return path;
            }
            return remote.ToString().TrimEnd('\\') + path.Substring(2);
        }
    }
}
