/*
 * Grants the Everyone group full control of an existing directory by adding two allow rules to its
 * access control list. The outcome is reported as an enum value instead of an exception.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Daltemex.IO
{
    internal class DirectoryPermissionHelper
    {
        /// <summary>
        /// The well-known world SID is built without a domain, so it identifies Everyone whatever
        /// the display language of the operating system.
        /// </summary>
        private static readonly SecurityIdentifier EveryoneSI =
            new SecurityIdentifier(WellKnownSidType.WorldSid, null);

        /// <summary>
        /// Sets the full permission for everyone.
        /// </summary>
        /// <param name="pathToDirectory">The path to directory.</param>
        /// <returns><c>true</c> if is successful; otherwise, <c>false</c>.</returns>
        public static SetFullControlForEveryoneOprationResult SetFullPermissionForEveryone(string pathToDirectory)
        {
            var allowEveryoneOnDirectory = new FileSystemAccessRule(EveryoneSI, FileSystemRights.FullControl, AccessControlType.Allow);
            // This rule is inherit-only: it applies to the files and subfolders beneath the
            // directory, not to the directory itself, which the first rule covers.
            var allowEveryoneInherited = new FileSystemAccessRule(EveryoneSI,
                FileSystemRights.FullControl,
                InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit,
                PropagationFlags.InheritOnly,
                AccessControlType.Allow);

            if (string.IsNullOrEmpty(pathToDirectory))
            {
                return SetFullControlForEveryoneOprationResult.False;
            }

            if (!Directory.Exists(pathToDirectory))
            {
                return SetFullControlForEveryoneOprationResult.DoesNotExist;
            }
            // Any failure while reading or writing the access control list, such as lacking the
            // rights to change it, yields False rather than an exception.
            try
            {
                var directoryInfo = new DirectoryInfo(pathToDirectory);
                var security = directoryInfo.GetAccessControl();
                security.AddAccessRule(allowEveryoneOnDirectory);
                security.AddAccessRule(allowEveryoneInherited);

                directoryInfo.SetAccessControl(security);

                return SetFullControlForEveryoneOprationResult.True;
            }
            catch (Exception)
            {
                return SetFullControlForEveryoneOprationResult.False;
            }
        }
    }
}
