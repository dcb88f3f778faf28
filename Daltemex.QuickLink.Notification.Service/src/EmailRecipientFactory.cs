/*
 * Builds email recipient lists for each notification kind. It first gathers group ids, either from
 * the groups at a permission level or from a zone's group permissions, and then loads the users in
 * those groups. GetRecipient turns each user into recipients: an individual account with an email
 * becomes one recipient, and a group account is expanded into its cached members that have an
 * email. Recipients are collected in a HashSet<EmailRecipient>, which removes duplicates by
 * ordinal UniqueIdentifier, and are returned as arrays. The lists take no account of user
 * notification preferences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Permission.Interfaces;

namespace Daltemex.QuickLink.Notification.Service
{
    /// <summary>
    /// Email Recipient Factory Implementation
    /// </summary>
    public class EmailRecipientFactory : IEmailRecipientFactory
    {
        /// <summary>
        /// Data sources supplied through the constructor, which rejects nulls; the zone permission
        /// repository supplies the group permissions attached to a zone.
        /// </summary>
        private readonly IUserRepository _userRepository;
        private readonly IGroupRepository _groupRepository;
        private readonly IZonePermissionRepository _zonePermissionService;
        private readonly IZoneRepository _zoneRepository;

        /// <summary>
        /// Constructor for EmailRecipientFactory
        /// </summary>
        /// <param name="userRepository">IUserRepository </param>
        /// <param name="groupRepository">IGroupRepository</param>
        /// <param name="zonePermissionService">IZonePermissionRepository</param>
        /// <param name="zoneRepository">IZoneRepository</param>
        public EmailRecipientFactory(IUserRepository userRepository, IGroupRepository groupRepository, IZonePermissionRepository zonePermissionService, IZoneRepository zoneRepository)
        {
            if (userRepository == null) throw new ArgumentNullException("userRepository");
            if (groupRepository == null) throw new ArgumentNullException("groupRepository");
            if (zonePermissionService == null) throw new ArgumentNullException("zonePermissionService");
            if(zoneRepository == null) throw new ArgumentNullException("zoneRepository");

            _userRepository = userRepository;
            _groupRepository = groupRepository;
            _zonePermissionService = zonePermissionService;
            _zoneRepository = zoneRepository;
        }

        /// <summary>
        /// Gets Email recipents who receive the Audit Log Purge Message
        /// </summary>
        /// <returns>List of User </returns>
        public IEnumerable<IEmailRecipient> GetAuditLogPurgeRecipients()
        {
            // Audit log purge, options change and permission change messages all go to
            // Administrator-level groups only.
            try
            {
                // The permission-level value is resolved to the ids of the groups at that level.
                return GetPreBuildListOfSpecificPermissionLevel(new[] { (long) PermissionLevel.Administrator });
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Gets email recipients who recive Options Change Email
        /// </summary>
        /// <returns>List of User</returns>
        public IEnumerable<IEmailRecipient> GetOptionChangeRecipients()
        {
            try
            {
                return GetPreBuildListOfSpecificPermissionLevel(new[] { (long)PermissionLevel.Administrator });
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Gets email recipients who recive Permission Change emails
        /// </summary>
        /// <returns>List of Users' email address </returns>
        public IEnumerable<IEmailRecipient> GetPermissionChangeRecipients()
        {
            try
            {
                return GetPreBuildListOfSpecificPermissionLevel(new[] { (long)PermissionLevel.Administrator });
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Gets email recipients who recive Zone Changed email
        /// </summary>
        /// <returns>List of Users' email address </returns>
        /// <param name="zoneId">Zone ID (required for use in en/edit/gets actions)</param>
        /// <param name="zone">Zone Object</param>
        /// <param name="actionPerformed">Action performed</param>
        public IEnumerable<IEmailRecipient> GetZoneChangesRecipients(long zoneId, Zone zone, ActionPerformed actionPerformed)
        {
            try
            {
                // Enable email list using set to prevent duplication
                var allRecipients = new HashSet<EmailRecipient>();

                // Group ids may repeat, for example when a permitted group is also an editor or
                // administrator group; duplicates are removed later at the recipient level.
                var groupIdList = new List<long>();

                // For any action other than Delete, the zone and its group permissions are
                // reloaded by zoneId and the passed zone is ignored; for Delete, the caller's zone
                // object is used as given.
                if (actionPerformed != ActionPerformed.Delete)
                {
                    //generates new zone from database
                    zone = new Zone();
                    zone = _zoneRepository.GetZoneById(zoneId);
                    zone.GroupPermissions = _zonePermissionService.GetAllGroupPermissionsByAssetId(PermissionedAsset.Zone, zone.Id);
                }
                    //if zone != null
                    if (zone != null)
                    {
                        //Get all group ids that have permissions to the given zone
                        foreach (var permission in zone.GroupPermissions)
                        {
                            // This runs only for a non-null zone; a null zone passed for Delete
                            // leaves only the administrator groups in the list.
                            groupIdList.Add(permission.GroupId);
                        }
                        //if allEditorApprove true then we add editors to group id list that will be sent message
                        if (zone.AllEditorsApprove)
                        {
                            //Get all Editor Group permissions
                            groupIdList.AddRange(_groupRepository.GetGroupByPermissionLevel(PermissionLevel.Editor).Select(x=>x.Id));
                        }
                    }
                    // Get all administrators
                    groupIdList.AddRange(_groupRepository.GetGroupByPermissionLevel(PermissionLevel.Administrator).Select(x=>x.Id));
           
                // Get the list of all recipients
                var recipients = new List<IUser>();
                // Administrators are always added, so every zone change notifies them, whether or
                // not the zone exists.
                recipients.AddRange(_userRepository.GetUserListByGroupIdList(groupIdList.ToArray()));

                foreach (User recipient in recipients)
                {
                    // Group accounts expand into their members here, and the HashSet drops
                    // recipients already reached through another group.
                    IEnumerable<EmailRecipient> toAdd = GetRecipient(recipient);
                    foreach (EmailRecipient emailRecipient in toAdd)
                    {
                        allRecipients.Add(emailRecipient);
                    }
                }

                return allRecipients.ToArray();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the User Depending on the Identifier
        /// </summary>
        /// <param name="uniqueIdentifier"> UniqueIdentifier of the user</param>
        /// <returns> Email Recipient entity</returns>
        public IEmailRecipient GetUserEmailByUniqueIdentifier(string uniqueIdentifier)
        {
            // Both null and empty identifiers are rejected with ArgumentNullException.
            if (String.IsNullOrEmpty(uniqueIdentifier))
            {
                throw new ArgumentNullException("uniqueIdentifier");
            }

            try
            {
                string name = string.Empty;
                string emailAddress = string.Empty;

                // A direct user record takes priority; the group-user cache is used only when no
                // user is found.
                IUser user = _userRepository.GetUserByUniqueIdentifier(uniqueIdentifier);
                if (user != null)
                {
                    name = user.DisplayName;
                    emailAddress = user.EmailAddress;
                }
                else
                {
                    // Only the first cache entry for the identifier supplies the name and email.
                    GroupUsersCache groupUsersCache = _userRepository.GetGroupUsersCacheByUserUniqueIdentifier(uniqueIdentifier).FirstOrDefault();
                    if (groupUsersCache != null)
                    {
                        name = groupUsersCache.Name;
                        emailAddress = groupUsersCache.EmailAddress;
                    }
                }

                EmailRecipient recipient = null;
                // Returns null, instead of throwing, when neither source yields an email address.
                if (!String.IsNullOrEmpty(emailAddress))
                {
                    recipient = new EmailRecipient(name ?? String.Empty, emailAddress, uniqueIdentifier);
                }

                return recipient;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Gets Email recipients who recive Pending Approval email
        /// </summary>
        /// <returns>List of Users' email address </returns>
        public IEnumerable<IEmailRecipient> GetPendingApprovalRecipients(long zoneId)
        {
            // Zero and negative ids are rejected before any repository call.
            if (zoneId <= 0)
            {
                throw new ArgumentOutOfRangeException("zoneId", "zoneId must be set.");
            }

            try
            {
                // Enable email list using set to prevent duplication
                var allRecipients = new HashSet<EmailRecipient>();

                var groupIdList = new List<long>();

                // The result is dereferenced directly below, so an unknown zone id must not return
                // null here.
                Zone zone = _zoneRepository.GetZoneById(zoneId);

                IEnumerable<Group> allEditorGroups = _groupRepository.GetGroupByPermissionLevel(PermissionLevel.Editor);

                // When the zone does not require all editors to approve, only the editor groups
                // that hold a permission on this zone are notified.
                if (!zone.AllEditorsApprove)
                {
                    zone.GroupPermissions = _zonePermissionService.GetAllGroupPermissionsByAssetId(PermissionedAsset.Zone, zone.Id);

                    foreach (var permission in zone.GroupPermissions)
                    {
                        // Example: zone permissions for groups 5 and 9 with editor groups {5, 7}
                        // leave only group 5 in the list.
                        Group editorGroup = allEditorGroups.FirstOrDefault(g => g.Id == permission.GroupId);
                        if (editorGroup != null && editorGroup.PermissionLevelId == (int) PermissionLevel.Editor)
                        {
                            groupIdList.Add(editorGroup.Id);
                        }
                    }
                }
                else
                {
                    // When AllEditorsApprove is set, every editor group is notified; unlike zone
                    // changes, administrators are not added.
                    groupIdList.AddRange(allEditorGroups.Select(x => x.Id));
                }
               
                // Get the list of all recipients
                var recipients = new List<IUser>();
                recipients.AddRange(_userRepository.GetUserListByGroupIdList(groupIdList.ToArray()));

                foreach (User recipient in recipients)
                {
                    IEnumerable<EmailRecipient> toAdd = GetRecipient(recipient);
                    foreach (EmailRecipient emailRecipient in toAdd)
                    {
                        allRecipients.Add(emailRecipient);
                    }
                }

                // Duplicate members reached through several editor groups appear once.
                return allRecipients.ToArray();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Gets Email recipients who recive Layout Changed email
        /// </summary>
        /// <returns>List of Users' email address </returns>
        public IEnumerable<IEmailRecipient> GetLayoutChangesRecipients(long layoutId)
        {
            try
            {
                // Enable email list using set to prevent duplication
                var allRecipients = new HashSet<EmailRecipient>();
                
                // The layout's zones are reduced to their ids; each zone then contributes its own
                // zone-change recipients.
                IEnumerable<long> zoneIds = _zoneRepository.GetZoneByLayoutId(layoutId).Select(x => x.Id);

                foreach (var zoneId in zoneIds)
                {
                    // Update is passed with a null zone, so each zone is reloaded from the
                    // repositories by its id.
                    IEnumerable<IEmailRecipient> toAdd = GetZoneChangesRecipients(zoneId, null, ActionPerformed.Update);

                    foreach (EmailRecipient emailRecipient in toAdd)
                    {
                        allRecipients.Add(emailRecipient);
                    }
                }

                //no zones in this layout so notify administrators
                if (zoneIds.Count() == 0)
                {
                    // A layout with no zones falls back to administrator groups only; otherwise
                    // the administrators come through each zone's recipient list.
                    var groupIdList = new List<long>();
                    // Get all Administrator Group permissions
                    groupIdList.AddRange(_groupRepository.GetGroupByPermissionLevel(PermissionLevel.Administrator).Select(x => x.Id));

                    // Get the list of all recipients
                    var recipients = new List<IUser>();
                    recipients.AddRange(_userRepository.GetUserListByGroupIdList(groupIdList.ToArray()));

                    foreach (User recipient in recipients)
                    {
                        IEnumerable<EmailRecipient> toAdd = GetRecipient(recipient);
                        foreach (EmailRecipient emailRecipient in toAdd)
                        {
                            allRecipients.Add(emailRecipient);
                        }
                    }                  
                }

                return allRecipients.ToArray();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Produces zero or more recipients for one account, skipping any entries without an email
        /// address.
        /// </summary>
        private IEnumerable<EmailRecipient> GetRecipient(IUser user)
        {
            var recipients = new List<EmailRecipient>();

            // An individual account yields at most one recipient, built from its own display name,
            // email and identifier.
            if (!user.IsGroup)
            {
                if (!String.IsNullOrEmpty(user.EmailAddress))
                {
                    var recipient = new EmailRecipient(user.DisplayName, user.EmailAddress, user.UniqueIdentifier);
                    recipients.Add(recipient);
                }
            }
            else
            {
                // For a group account, members come from the group-user cache keyed by the group's
                // Id, not from its own email.
                var groupUsers = _userRepository.GetGroupUsersCacheByUserId(user.Id);

                // A null cache result is treated the same as a group with no members.
                if (groupUsers != null)
                {
                    foreach (GroupUsersCache groupUser in groupUsers)
                    {
                        if (!String.IsNullOrEmpty(groupUser.EmailAddress))
                        {
                            var recipient = new EmailRecipient(groupUser.Name, groupUser.EmailAddress, groupUser.UniqueIdentifier);
                            recipients.Add(recipient);
                        }
                    }
                }
            }

            return recipients.ToArray();
        }

        /// <summary>
        /// Shared helper for the administrator-only notifications: it collects the groups for each
        /// requested permission level, then their users.
        /// </summary>
        private IEnumerable<IEmailRecipient> GetPreBuildListOfSpecificPermissionLevel(long[] permissionLevels)
        {
            try
            {
                // SelectMany flattens the groups of all requested levels into one id array; a
                // group would appear twice only if two of the requested levels both returned it.
                var groupIds = permissionLevels.SelectMany(l => _groupRepository.GetGroupByPermissionLevel((PermissionLevel) l)).Select(g => g.Id).ToArray();
                var users = _userRepository.GetUserListByGroupIdList(groupIds);
                // Null or empty user results yield an empty array instead of null.
                if (users == null || users.Count() == 0)
                {
                    return new IEmailRecipient[] {};
                }

                var recipients = new HashSet<EmailRecipient>();
                
                foreach (IUser user in users)
                {
                    IEnumerable<EmailRecipient> toAdd = GetRecipient(user);
                        foreach (EmailRecipient emailRecipient in toAdd)
                        {
                            recipients.Add(emailRecipient);
                        }
                }

                // Recipients reached through more than one group are returned once.
                return recipients.ToArray();
            }
            catch
            {
                throw;
            }
        }
    }
}
