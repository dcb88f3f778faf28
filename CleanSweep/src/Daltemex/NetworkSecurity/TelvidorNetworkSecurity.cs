/*
 * Starts impersonating a Windows account given its domain, login and password. SecuUtil32 declares
 * the Win32 calls needed, and ImpersonateUser uses them in order. LogonUser yields a token,
 * DuplicateToken copies it at impersonation level, and a WindowsIdentity built on the copy begins
 * impersonation. Both native handles are closed before returning, and the caller reverts through
 * the returned context.
 */
using System;
using System.Security.Principal;
using System.Runtime.InteropServices;

namespace Daltemex.NetworkSecurity
{
    /// <summary>
    /// Raw P/Invoke entry points; because SetLastError is set, a failing LogonUser or
    /// DuplicateToken leaves its Win32 code readable through Marshal.GetLastWin32Error.
    /// </summary>
    public class SecuUtil32
    {
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, ref IntPtr TokenHandle);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern bool CloseHandle(IntPtr handle);


        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool DuplicateToken(IntPtr ExistingTokenHandle, int SECURITY_IMPERSONATION_LEVEL, ref IntPtr DuplicateTokenHandle);
    }

    public class TelvidorNetworkSecurity
    {
        #region Constructors

        public TelvidorNetworkSecurity()
        {
        }

        #endregion


        #region Public functions

        /// <summary>
        /// Every failure surfaces as ApplicationException. A rejected logon carries the Win32 error
        /// code in its message, and the catch below rewraps even these, keeping the message and
        /// placing the first exception in InnerException.
        /// </summary>
        public static WindowsImpersonationContext ImpersonateUser(string strDomain, string strLogin, string strPwd, LogonType logonType, LogonProvider logonProvider)
        {
            IntPtr tokenHandle = new IntPtr(0);
            IntPtr dupeTokenHandle = new IntPtr(0);

            try
            {
                tokenHandle = IntPtr.Zero;
                dupeTokenHandle = IntPtr.Zero;

                // Call LogonUser to obtain a handle to an access token.
                bool returnValue = SecuUtil32.LogonUser(strLogin, strDomain, strPwd,
                    (int)logonType, (int)logonProvider, ref tokenHandle);

                if (returnValue == false)
                {
                    int ret = Marshal.GetLastWin32Error();
                    string exMsg = String.Format("LogonUser failed with error code : {0}", ret);
                    throw new ApplicationException(exMsg, null);
                }

                // Level 2 is SecurityImpersonation in the Win32 SECURITY_IMPERSONATION_LEVEL
                // enumeration, which lets the copy act as the user on this machine.
                returnValue = SecuUtil32.DuplicateToken(tokenHandle, 2, ref dupeTokenHandle);
                if (returnValue == false)
                {
                    // Closes and zeroes the logon token here so the finally block does not close
                    // it a second time.
                    SecuUtil32.CloseHandle(tokenHandle);
                    tokenHandle = IntPtr.Zero;
                    throw new ApplicationException("Failed to duplicate token", null);
                }

                WindowsImpersonationContext impersonatedUser;
                WindowsIdentity newId = new WindowsIdentity(dupeTokenHandle);
                // Impersonation applies to the current thread until the returned context is undone
                // or disposed.
                impersonatedUser = newId.Impersonate();
                return impersonatedUser;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(ex.Message, ex);
            }
            finally
            {
                // Runs on success and failure alike; a handle still at IntPtr.Zero was never
                // opened or was already closed, so it is skipped.
                if (dupeTokenHandle != IntPtr.Zero)
                    SecuUtil32.CloseHandle(dupeTokenHandle);
                if (tokenHandle != IntPtr.Zero)
                    SecuUtil32.CloseHandle(tokenHandle);
            }
        }

        #endregion
    }
}
