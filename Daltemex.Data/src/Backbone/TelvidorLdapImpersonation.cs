using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace Daltemex.Backbone
{
    /// <summary>
    /// Runs the calling thread as another Windows user (a network logon of the domain, user and
    /// password) until UndoImpersonation. Windows only: elsewhere the logon call is not there and
    /// Impersonate throws.
    /// </summary>
    public class TelvidorLdapImpersonation
    {
        private const int LOGON32_LOGON_NEW_CREDENTIALS = 9;
        private const int LOGON32_PROVIDER_WINNT50 = 3;

        private WindowsImpersonationContext _Context;
        private IntPtr _Token = IntPtr.Zero;

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LogonUser(string username, string domain, string password, int logonType, int logonProvider, out IntPtr token);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        public void Impersonate(string domain, string username, string password)
        {
            UndoImpersonation();
            if (!LogonUser(username, domain, password, LOGON32_LOGON_NEW_CREDENTIALS, LOGON32_PROVIDER_WINNT50, out _Token))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            _Context = WindowsIdentity.Impersonate(_Token);
        }

        public void UndoImpersonation()
        {
            if (_Context != null)
            {
                _Context.Undo();
                _Context = null;
            }
            if (_Token != IntPtr.Zero)
            {
                CloseHandle(_Token);
                _Token = IntPtr.Zero;
            }
        }
    }
}
