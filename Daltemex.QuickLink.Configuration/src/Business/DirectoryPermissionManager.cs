/*
 * Grants and tests file-system access on existing folders for installation accounts.
 * SetDirectorySecurity adds an inheritable Modify allow rule for a named account to a folder's
 * access control list. VerifyDirectorySecurity impersonates the supplied credentials and checks
 * that a test file can be created and deleted in a folder. Both methods reject a missing folder
 * with DirectoryPermissionException.
 */
using System.IO;
using System.Security.Principal;
using System;
using System.Security.AccessControl;
using Daltemex.QuickLink.Configuration.Business.Exceptions;
using Daltemex.QuickLink.Configuration.Helpers;
using Daltemex.QuickLink.Configuration.Models;
using System.Globalization;

namespace Daltemex.QuickLink.Configuration.Business
{
    /// <summary>
    /// Provide business methods for directory permission management.
    /// </summary>
    public static class DirectoryPermissionManager
    {
        /// <summary>
        /// Sets the directory security.
        /// </summary>
        /// <param name="folderPath">The folder path.</param>
        /// <param name="account">The user account name.</param>
        /// <returns></returns>
        public static void SetDirectorySecurity(string folderPath, string account)
        {
            try
            {
                if (!Directory.Exists(folderPath))
                {
                    // This exception is caught by the handler below, so callers receive the
                    // application-pool permission error wrapping it, not the folder message.
                    throw new DirectoryPermissionException(string.Format(CultureInfo.CurrentUICulture, QuickLink.Resources.QLC.DirectoryPermissionException, folderPath));
                }

                DirectoryInfo myDirectoryInfo = new DirectoryInfo(folderPath);
                DirectorySecurity myDirectorySecurity = myDirectoryInfo.GetAccessControl();
                ///Grant security permissions for acount.
                myDirectorySecurity.AddAccessRule(new FileSystemAccessRule
                                                    (
                                                        account,
                                                        FileSystemRights.Modify,
                                                        InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                                        PropagationFlags.None,
                                                        AccessControlType.Allow
                                                    ));

                myDirectoryInfo.SetAccessControl(myDirectorySecurity);                
            }
            catch (Exception exc)
            {
                throw new DirectoryPermissionException(QuickLink.Resources.QLC.ErrorAssignPermissionsApplicationPoolUser, exc);
            }
        }

        /// <summary>
        /// Verifies the directory security.
        /// </summary>
        /// <param name="folderPath">The folder path.</param>
        /// <param name="credentialInfo">The credential info.</param>
        /// <returns></returns>
        public static bool VerifyDirectorySecurity(string folderPath, ref CredentialInfo credentialInfo)
        {
            if (credentialInfo == null)
            {
                throw new ArgumentNullException("credentialInfo");
            }

            if (!Directory.Exists(folderPath))
            {
                throw new DirectoryPermissionException(string.Format(CultureInfo.CurrentUICulture, QuickLink.Resources.QLC.DirectoryPermissionException, folderPath));
            }

            using (Impersonator imp = new Impersonator(credentialInfo))
            {
                // IsValid is set to true once the Impersonator has been constructed without
                // throwing, regardless of whether the write test passes.
                credentialInfo.IsValid = true;
                bool isVerified = false;
                
                // The file name is appended with no separator, so folderPath needs a trailing
                // backslash for the file to be created inside the folder.
                string testFilePath = folderPath + @"dirtest.ping";

                try
                {
                    // CreateNew fails if the file already exists, and that failure is reported as
                    // not verified. The result is true only when the one-byte file is written and
                    // then deleted; impersonation errors propagate, and every other exception
                    // yields false.
                    using (FileStream fs = new FileStream(testFilePath, FileMode.CreateNew, FileAccess.Write))
                    {
                        fs.WriteByte(0xff);
                    }

                    if (File.Exists(testFilePath))
                    {
                        File.Delete(testFilePath);
                        isVerified = true;
                    }
                }
                catch (UserImpersonationException)
                {
                    throw;
                }
                catch (Exception)
                {
                    isVerified = false;
                }

                return isVerified;
            }
        }
    }
}
