// Stand-in for the Windows logon API (advapi32 LogonUser, kernel32 CloseHandle), which signs accounts
// of the domain in: there is no Windows logon here, so every logon is refused and no handle is opened.
using System;

namespace Daltemex.QuickLink.Configuration.Helpers
{
    internal static class SafeNativeMethods
    {
        internal static bool LogonUser(string userName, string domain, string password, int logonType, int logonProvider, ref IntPtr token)
        {
            token = IntPtr.Zero;
            return false;
        }

        internal static bool CloseHandle(IntPtr handle)
        {
            return true;
        }
    }
}
