using System.Security.Principal;
using System.Security.AccessControl;

namespace Daltemex.Controls
{
    using System;
    using System.IO;
    using System.Security.AccessControl;
    using System.Security.Principal;

    /// <summary>
    /// Класс проверяет выше пермишенин текущего юзера на доступ к файлу или папке.
    /// </summary>
    public class CurrentUserSecurity
    {
        WindowsIdentity _currentUser;
        WindowsPrincipal _currentPrincipal;

        /// <summary>
        /// Identity and principal are captured once, so later changes to the thread identity are
        /// not seen.
        /// </summary>
        public CurrentUserSecurity()
        {
            _currentUser = WindowsIdentity.GetCurrent();
            _currentPrincipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
        }

        /// <summary>
        /// Определяет выше пользовательские привилегии к директории.
        /// </summary>
        /// <param name="directory">Информация о директории.</param>
        /// <param name="right">Видимые права на доступ к директории (FileSystemRights).</param>
        /// <returns>True - если пользователь имеет указанные права на директорию.</returns>
        public bool HasAccess(DirectoryInfo directory, FileSystemRights right)
        {
            // Rules include both explicit and inherited entries, with identities as SIDs, which
            // the cast and role check below need.
            var acl = directory.GetAccessControl().GetAccessRules(true, true, typeof(SecurityIdentifier));
            return this.HasFileOrDirectoryAccess(right, acl);
        }

        public bool HasAccess(FileInfo file, FileSystemRights right)
        {
            var acl = file.GetAccessControl().GetAccessRules(true, true, typeof(SecurityIdentifier));
            return this.HasFileOrDirectoryAccess(right, acl);
        }

        /// <summary>
        /// Order of precedence: an explicit deny wins at once, then any explicit allow, then an
        /// inherited allow only if no inherited deny matched.
        /// </summary>
        private bool HasFileOrDirectoryAccess(FileSystemRights right, AuthorizationRuleCollection acl)
        {
            bool allow = false;
            bool inheritedAllow = false;
            bool inheritedDeny = false;

            for (int i = 0; i < acl.Count; i++)
            {
                var currentRule = (FileSystemAccessRule)acl[i];
                //If inherited deny and allow are present then allow only if Deny is inherited 
                //http://stackoverflow.com/questions/11427998/detect-folder-level-permissions-based-on-active-directory-and-windows-group-membe

                // If we find one that matches the identity we are looking for
                if (_currentUser.User.Equals(currentRule.IdentityReference) || _currentPrincipal.IsInRole((SecurityIdentifier)currentRule.IdentityReference))
                {
                    if (currentRule.AccessControlType.Equals(AccessControlType.Deny))
                    {
                        // A rule matches only if it covers every requested bit; a deny covering
                        // part of the rights is ignored.
                        if ((currentRule.FileSystemRights & right) == right)
                        {
                            if (currentRule.IsInherited)
                            {
                                inheritedDeny = true;
                            }
                            else
                            {
                                // An explicit deny returns at once, before any allow found later
                                // in the loop can count.
                                return false;
                            }
                        }
                    }
                    else if (currentRule.AccessControlType.Equals(AccessControlType.Allow))
                    {
                        if ((currentRule.FileSystemRights & right) == right)
                        {
                            if (currentRule.IsInherited)
                            {
                                inheritedAllow = true;
                            }
                            else
                            {
                                allow = true;
                            }
                        }
                    }
                }
            }

            if (allow)
            { // Non inherited trumps all
                return true;
            }

            // With no matching rules the result is false.
            return inheritedAllow && !inheritedDeny;
        }
    }
}
