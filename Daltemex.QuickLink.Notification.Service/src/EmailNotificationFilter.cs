/*
 * Decides whether users get an email for a given notification type. The decision uses each user's
 * stored preference flags; when a user has no stored preference, default flags are derived from
 * the strongest permission level among the groups the user belongs to.
 * FilterEmailRecipientsByNotificationType checks a batch of recipients against one preference
 * snapshot, while WantsNotification looks up a single user. In both paths, the master SendEmails
 * flag and the flag for the notification type must both be true. Errors are logged with the call's
 * arguments and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;

namespace Daltemex.QuickLink.Notification.Service
{
    /// <summary>
    /// Email Notification filter
    /// </summary>
    public class EmailNotificationFilter : IEmailNotificationFilter
    {
        /// <summary>
        /// Repositories and logger supplied through the constructor, which rejects nulls, so every
        /// method can use them without checks.
        /// </summary>
        private IUserRepository _userManager;
        private IGroupRepository _groupMananger;
        private ILogService _logService;

        /// <summary>
        /// Constructor for email notification filter
        /// </summary>
        /// <param name="userManager">IUserRepository</param>
        /// <param name="groupMananger">IGroupRepository</param>
        /// <param name="logService">ILogService</param>
        public EmailNotificationFilter(IUserRepository userManager, IGroupRepository groupMananger, ILogService logService)
        {
            if (userManager == null) throw new ArgumentNullException("userManager");
            if (groupMananger == null) throw new ArgumentNullException("groupMananger");
            if (logService == null) throw new ArgumentNullException("logService");

            _userManager = userManager;
            _groupMananger = groupMananger;
            _logService = logService;
        }

        /// <summary>
        /// Filter the email recipients by the notification type that is being sent
        /// </summary>
        /// <param name="notificationType">NotificationType</param> 
        /// <param name="emailRecipients">List of email addresses that may want to receive the notification</param>       
        /// <exception cref="Exception">Throws an exception if an error occurs</exception>
        public void FilterEmailRecipientsByNotificationType(NotificationType notificationType,
                                                            ref IEnumerable<IEmailRecipient> emailRecipients)
        {
            // A null list is rejected before the try block, so it is not logged as an error; an
            // empty list yields an empty array.
            if (emailRecipients == null) throw new ArgumentNullException("emailRecipients");

            try
            {
                // All preferences are loaded once per call and searched for each recipient, rather
                // than queried per recipient.
                IEnumerable<UserPreference> userPreferenceList = _userManager.GetAllUserPreferences();

                var filteredRecipients = new List<IEmailRecipient>();

                foreach (IEmailRecipient recipient in emailRecipients)
                {
                    // Identifiers are matched case-sensitively, so "abc" and "ABC" are treated as
                    // different users.
                    UserPreference userPreference = userPreferenceList.FirstOrDefault(
                        e => e.UniqueIdentifier.Equals(recipient.UniqueIdentifier, StringComparison.Ordinal));

                    // Without a stored preference, defaults come from the permission level; this
                    // runs the group lookup for each such recipient.
                    if (userPreference == null)
                    {
                        // No user preference, so use permission level to set notification flags
                        PermissionLevel permissionLevel = GetPermissionLevelByUniqueIdentifier(recipient.UniqueIdentifier);
                        userPreference = SetUserPreferenceByPermissionLevel(new UserPreference(), permissionLevel);
                    }

                    // Both the master SendEmails switch and the flag for this notification type
                    // must be set; a type with no mapped flag always fails the check.
                    if (userPreference.SendEmails && GetUserPreferenceFlagByNotificationType(userPreference, notificationType))
                    {
                        filteredRecipients.Add(recipient);
                    }
                }

                // The caller's variable is replaced by a new array holding the kept recipients in
                // their original order; the source sequence itself is not modified.
                emailRecipients = filteredRecipients.ToArray();
            }
            catch (Exception exc)
            {
                // The error is logged with the notification type, and then `throw;` rethrows it
                // with its original stack trace.
                _logService.LogError(exc, MethodBase.GetCurrentMethod(), notificationType);
                throw;
            }
        }

        /// <summary>
        /// Check if notification of particular type is turned on
        /// </summary>
        /// <param name="uniqueIdentifier">Unique identifier of the user</param>
        /// <param name="notificationType">NotificationType</param>
        /// <returns>True if notification is present else false</returns>
        public bool WantsNotification(string uniqueIdentifier, NotificationType notificationType)
        {
            try
            {
                // The permission level is computed first because it is needed whenever the
                // repository has no preference stored for this user.
                PermissionLevel userPermissionLevel = GetPermissionLevelByUniqueIdentifier(uniqueIdentifier);

                UserPreference userPreference = GetUserPreferencesByUniqueIdentifier(uniqueIdentifier, userPermissionLevel);

                bool userPreferenceFlag = GetUserPreferenceFlagByNotificationType(userPreference, notificationType);

                // The user gets the email only when both the type-specific flag and SendEmails are
                // true.
                return (userPreferenceFlag && userPreference.SendEmails);
            }
            catch (Exception exc)
            {
                _logService.LogError(exc, MethodBase.GetCurrentMethod(), uniqueIdentifier, notificationType);
                throw;
            }
        }

        /// <summary>
        /// The repository result is dereferenced directly, so it must not be null; an empty
        /// UniqueIdentifier marks a preference that has never been saved.
        /// </summary>
        private UserPreference GetUserPreferencesByUniqueIdentifier(string uniqueIdentifier, PermissionLevel userPermissionLevel)
        {
            UserPreference userPreference = _userManager.GetUserPreferencesByUniqueIdentifier(uniqueIdentifier);

            //No user preference, so use permission level to set notification flags
            if (String.IsNullOrEmpty(userPreference.UniqueIdentifier))
            {
                // The identifier is stamped onto the preference before the defaults are applied,
                // so that the fallback branch (which builds a new object) still carries it.
                userPreference.UniqueIdentifier = uniqueIdentifier;
                return SetUserPreferenceByPermissionLevel(userPreference, userPermissionLevel);
            }
            else
            {
                return userPreference;
            }
        }

        /// <summary>
        /// Sets default flags on the given object for Administrator and Editor and returns that
        /// same object; any other level gets a fresh object carrying only the identifier.
        /// </summary>
        internal UserPreference SetUserPreferenceByPermissionLevel(UserPreference userPreference,
                                                                    PermissionLevel userPermissionLevel)
        {
            // Administrators get every change notification but not approval rejections or
            // pending-approval messages.
            if (userPermissionLevel == PermissionLevel.Administrator)
            {
                userPreference.SendApprovalRejections = false;
                userPreference.SendZoneChanges = true;
                userPreference.SendEmails = true;
                userPreference.SendOptionsChanges = true;
                userPreference.SendPendingApproval = false;
                userPreference.SendPermissionChanges = true;
                userPreference.SendPurgeAuditLog = true;
                userPreference.SendLayoutChanges = true;

                return userPreference;
            }
            else if (userPermissionLevel == PermissionLevel.Editor)
            {
                // Editors get only approval rejections and pending-approval messages, along with
                // SendEmails.
                userPreference.SendApprovalRejections = true;
                userPreference.SendZoneChanges = false;
                userPreference.SendEmails = true;
                userPreference.SendOptionsChanges = false;
                userPreference.SendPendingApproval = true;
                userPreference.SendPermissionChanges = false;
                userPreference.SendPurgeAuditLog = false;
                userPreference.SendLayoutChanges = false;

                return userPreference;
            }
            else
            {
                // The passed object is left unchanged here; the new object's flags stay at
                // whatever UserPreference's constructor sets.
                var user = new UserPreference
                {
                    UniqueIdentifier = userPreference.UniqueIdentifier
                };

                return user;
            }
        }

        /// <summary>
        /// Maps each notification type to its preference flag; a new NotificationType needs a case
        /// here or it is never sent.
        /// </summary>
        private bool GetUserPreferenceFlagByNotificationType(UserPreference userPreference,
                                                            NotificationType notificationType)
        {
            switch (notificationType)
            {
                case NotificationType.ApprovalRejection:
                    return userPreference.SendApprovalRejections;

                case NotificationType.ZoneChange:
                    return userPreference.SendZoneChanges;

                case NotificationType.PurgeAuditLog:
                    return userPreference.SendPurgeAuditLog;

                case NotificationType.OptionsChange:
                    return userPreference.SendOptionsChanges;

                case NotificationType.PendingApproval:
                    return userPreference.SendPendingApproval;

                case NotificationType.PermissionsChange:
                    return userPreference.SendPermissionChanges;

                case NotificationType.LayoutChange:
                    return userPreference.SendLayoutChanges;

                // Unmapped types return false, so recipients for them are filtered out.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Resolves a user's effective permission level as the lowest PermissionLevelId among the
        /// groups linked to the user directly or through the group-user cache.
        /// </summary>
        internal PermissionLevel GetPermissionLevelByUniqueIdentifier(string uniqueIdentifier)
        {
            // A set keeps an identifier that is reached both directly and through the cache from
            // being sent twice.
            var ids = new HashSet<string>();

            IEnumerable<IUser> allUsers = _userManager.GetAllUsers();
            IUser user = allUsers.FirstOrDefault(o => o.UniqueIdentifier.Equals(uniqueIdentifier, StringComparison.Ordinal));

            if (user != null)
            {
                ids.Add(user.UniqueIdentifier);
            }

            // Cache entries point to user records by Id; each entry that matches a known user adds
            // that user's identifier to the group lookup.
            IEnumerable<GroupUsersCache> cachedUsers = _userManager.GetGroupUsersCacheByUserUniqueIdentifier(uniqueIdentifier);

            if (cachedUsers.Count() > 0)
            {
                foreach (var cachedUser in cachedUsers)
                {
                    IUser foundUser = allUsers.FirstOrDefault(o => o.Id == cachedUser.UserId);
                    if (foundUser != null)
                    {
                        ids.Add(foundUser.UniqueIdentifier);
                    }
                }
            }

            // One group query covers every collected identifier; an empty array is passed when
            // nothing matched.
            var groups = _groupMananger.GetGroupListByUserUniqueIdentifierList(ids.ToArray());

            if (groups.Count() > 0)
            {
                // The search starts at Contributor, so that value is the ceiling: groups carrying
                // PermissionLevelId 3 and 1 give 1 when Contributor's value is above 3, and any
                // group above Contributor's value is ignored.
                int permissionLevel = (int)PermissionLevel.Contributor;

                foreach (Group group in groups)
                {
                    if (group.PermissionLevelId < permissionLevel)
                    {
                        permissionLevel = group.PermissionLevelId;
                    }
                }

                return (PermissionLevel)permissionLevel;
            }

            // No linked group at all means NoAccess.
            return PermissionLevel.NoAccess;
        }
    }
}
