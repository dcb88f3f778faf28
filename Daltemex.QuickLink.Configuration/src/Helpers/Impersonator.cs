/*
 * Runs code as another Windows account: the constructor logs on with the given credentials and
 * starts impersonating that user at once, and Dispose reverts to the previous identity and closes
 * the logon handle. Wrap the work in a using block so the revert runs even if it throws.
 */
namespace Daltemex.QuickLink.Configuration.Helpers
{
    using System;
    using System.Security.Principal;
    using Daltemex.QuickLink.Configuration.Business.Exceptions;
    using Daltemex.QuickLink.Configuration.Models;

    public class Impersonator : IDisposable
    {
        private WindowsImpersonationContext _impersonatedUser;
        private IntPtr _userHandle;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public Impersonator(CredentialInfo credentialInfo)
        {
            if (credentialInfo == null)
            {
                throw new ArgumentNullException("credentialInfo");
            }

            // Starts at zero so that LogonUser can fill it through the ref argument.
            _userHandle = new IntPtr(0);
            var userName = credentialInfo.UserName;
            var domain = credentialInfo.Domain;
            var password = credentialInfo.Password;

            // Interactive logon (2) with the default provider (0).
            var loggedOn = SafeNativeMethods.LogonUser(userName, domain, password, 2, 0, ref _userHandle);
            // A failed logon throws before any identity is built, so no impersonation is active
            // then.
            if (!loggedOn)
            {
                throw new UserImpersonationException("Could not impersonate user.");
            }

            var newId = new WindowsIdentity(_userHandle);
            _impersonatedUser = newId.Impersonate();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Set only once the constructor has finished impersonating; Undo restores the
                // identity that was active before.
                if (_impersonatedUser != null)
                {
                    _impersonatedUser.Undo();
                    SafeNativeMethods.CloseHandle(_userHandle);
                }
            }
        }

        ~Impersonator()
        {
            // Passing false skips the revert and the handle close, which happen only through
            // Dispose.
            Dispose(false);
        }
    }
}
