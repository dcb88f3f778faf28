/*
 * Turns a zone permission change into queued notification emails. BuildEmail compares the zone
 * before and after the change and returns early when nothing relevant differs. Otherwise it
 * expands both zones, works out the recipient sets and saves one email per recipient through the
 * base class. Recipients come from group membership looked up through the user repository, with
 * group-type members expanded one level through a cached group-user listing. The recipient sets
 * are instance fields filled in a fixed order in which later steps subtract earlier sets, so
 * BuildLists must finish before any Send method runs and the summary goes last; BuildEmail does
 * not reset these fields, and the layout and reply-to recipient are also held on the instance.
 */
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Notification.Interfaces;
using Daltemex.QuickLink.Notification.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Daltemex.QuickLink.Notification
{
    /// <summary>
    /// Provides email notifications on zone permission change.
    /// </summary>
    public class PermissionChangeNotifier : BaseNotifier, IPermissionChangeNotifier
    {
        #region Fields

        internal ILogService _logService;
        internal IGroupRepository _groupRepository;
        internal IUserRepository _userRepository;
        internal ILayoutRepository _layoutRepository;
        /// <summary>
        /// Loaded from the changed zone's LayoutId on each BuildEmail call that gets past the early
        /// return; every Send method reads its Name, so they depend on that load having run first.
        /// </summary>
        private Layout _layout;
        /// <summary>
        /// Filled by GetReplyToRecipient on first use and never refreshed, so every email this
        /// instance saves shares the reply-to found for the first request's identifier.
        /// </summary>
        private IEmailRecipient _replyTo;
        /// <summary>
        /// Everyone reachable through the changed zone's group permissions after expansion.
        /// BuildGeneralSummaryEmailList fills it only while it is empty, and
        /// SendGeneralPermissionChangesSummary later adds the administrators to it.
        /// </summary>
        private HashSet<IEmailRecipient> _generalSummaryRecipientList = new HashSet<IEmailRecipient>();
        /// <summary>
        /// Users of removed group permissions, less those who keep access through another group,
        /// administrators and anyone being welcomed.
        /// </summary>
        private HashSet<IEmailRecipient> _personalRevokeRecipientList = new HashSet<IEmailRecipient>();
        /// <summary>
        /// Users of newly added group permissions, less administrators, users who keep access and
        /// users who could already reach the zone.
        /// </summary>
        private HashSet<IEmailRecipient> _personalWelcomeRecipientList = new HashSet<IEmailRecipient>();
        /// <summary>
        /// Users of newly added zone permissions who had no upload permission before, less
        /// administrators and revoked users.
        /// </summary>
        private HashSet<IEmailRecipient> _personalCanUploadRecipientList = new HashSet<IEmailRecipient>();
        /// <summary>
        /// Users of removed zone permissions who have no upload permission left in the changed
        /// zone, less administrators.
        /// </summary>
        private HashSet<IEmailRecipient> _personalCanUploadRevokedRecipientList = new HashSet<IEmailRecipient>();
        /// <summary>
        /// Permission-change recipients from the factory; they are subtracted from every personal
        /// list and added to the summary recipients.
        /// </summary>
        private HashSet<IEmailRecipient> _administratorCollection = new HashSet<IEmailRecipient>();
        private HashSet<IUser> _userCollectionCache = new HashSet<IUser>();
        /// <summary>
        /// Group-user rows already fetched, matched on UserId of the group-type member, so a group
        /// member with rows is looked up from the repository once per instance.
        /// </summary>
        private List<GroupUsersCache> _groupUserCollectionCache = new List<GroupUsersCache>();
        /// <summary>
        /// Set by BuildAccessRemovedLists to the revoked users who still appear in the summary
        /// list; BuildNewcomersLists reads it, so access removal has to be built first.
        /// </summary>
        private HashSet<IEmailRecipient> _recipientsWithAccessRemaining = new HashSet<IEmailRecipient>();

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PermissionChangeNotifier"/> class.
        /// </summary>
        /// <param name="logService">The log service.</param>
        /// <param name="emailTextGenerator">The email text generator.</param>
        /// <param name="emailNotificationFilter">The email notification sub type filter.</param>
        /// <param name="emailRepository">The email repository.</param>
        /// <param name="groupRepository">The group repository.</param>
        /// <param name="userRepository">The user repository.</param>
        public PermissionChangeNotifier(ILogService logService,
                                        IApplicationSettingRepository applicationSettingRepository,
                                        IEmailTextGenerator emailTextGenerator,
                                        IEmailRecipientFactory emailRecipientFactory,
                                        IEmailNotificationFilter emailNotificationFilter,
                                        IEmailRepository emailRepository,
                                        IGroupRepository groupRepository,
                                        IUserRepository userRepository,
                                        ILayoutRepository layoutRepository
                                        )
            : base(applicationSettingRepository, emailTextGenerator, emailRecipientFactory, emailNotificationFilter, emailRepository)
        {
            // Only the four dependencies used directly by this class are checked here; the rest
            // are handed to the base constructor.
            if (logService == null)
            {
                throw new ArgumentNullException("logService");
            }

            if (groupRepository == null)
            {
                throw new ArgumentNullException("groupRepository");
            }

            if (userRepository == null)
            {
                throw new ArgumentNullException("userRepository");
            }

            if (layoutRepository == null)
            {
                throw new ArgumentNullException("layoutRepository");
            }

            _logService = logService;
            _groupRepository = groupRepository;
            _userRepository = userRepository;
            _layoutRepository = layoutRepository;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Builds an email message regarding the permission change. Allows sending both the current zone and the changed zone to compare them.
        /// Required parameter is the changedZone, but either the currentZone or the current zone must also be supplied.  If the zone is a new Zone, only the changedZone should be provided
        /// If the zone is a current zone from which we want to remove items, both the currentZone and changedZone should be provided.
        /// </summary>
        /// <param name="context">The IRequestContext implementation.</param>
        /// <param name="currentZone">The current zone.</param>
        /// <param name="changedZone">The changed zone.</param>
        /// <returns>
        /// [true] if successfully added email messages to workflow; otherwise [false].
        /// </returns>
        /// <exception cref="System.ArgumentNullException">context</exception>
        /// <exception cref="System.InvalidOperationException">currentZone and changedZone are both null</exception>
        public bool BuildEmail(IRequestContext context, Zone currentZone, Zone changedZone)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Passing only changedZone means a new zone, passing both means an update.
            if (currentZone == null && changedZone == null)
            {
                throw new InvalidOperationException("At least one of the following parameters must be set: currentZone, changedZone");
            }

            try
            {

                // With only currentZone supplied both flags stay false.
                bool isAddZone = false;
                bool isUpdateZone = false;
                if (currentZone == null && changedZone != null)
                {
                    isAddZone = true;
                }
                if (currentZone != null && changedZone != null)
                {
                    isUpdateZone = true;
                }

                bool groupsPermissionsEqual = false;
                bool zonePermissionsEqual = false;
                if (currentZone != null)
                {
                    // The equality checks run before the all-editors expansion in BuildLists, so
                    // they compare the permissions as the caller supplied them. A change that only
                    // toggles AllEditorsApprove, or RequiresApproval while AllEditorsApprove is on, is
                    // caught by the last two conditions below.
                    groupsPermissionsEqual = IsGroupPermissionCollectionEquals(currentZone.GroupPermissions, changedZone.GroupPermissions);
                    zonePermissionsEqual = IsZonePermissionCollectionEquals(currentZone.ZonePermissions, changedZone.ZonePermissions);
                    // Example: the permission collections are equal, AllEditorsApprove is false on
                    // both zones, and RequiresApproval flips from false to true. The last
                    // condition holds through !changedZone.AllEditorsApprove, so nothing is sent.
                    // If AllEditorsApprove is true on both, the same flip falls through, and only
                    // the changed zone gets the editor groups added, so they show up as additions.
                    if (groupsPermissionsEqual && zonePermissionsEqual && currentZone.AllEditorsApprove == changedZone.AllEditorsApprove && (currentZone.RequiresApproval == changedZone.RequiresApproval || !changedZone.AllEditorsApprove))
                    {
                        return true;
                    }
                }

                // The layout is loaded only after the early return, so an unchanged zone costs no
                // repository call.
                _layout = _layoutRepository.GetLayoutById(changedZone.LayoutId);
                // AllEditorsCanApprovePopulate replaces GroupPermissions on these same Zone
                // objects, so the caller's zones carry the expanded permissions after this call.
                BuildLists(ref currentZone, ref changedZone, isAddZone, isUpdateZone);
                // Only the position of the summary matters here: it reads the final welcome and
                // revoke lists for display names and appends administrators to its own list.
                SendPersonalRevokedRecipientList(context, changedZone);
                SendPersonalWelcomeRecipientList(context, changedZone);
                SendPersonalUploadGrantedList(context, changedZone);
                SendPersonalUploadRevokedList(context, changedZone);
                SendGeneralPermissionChangesSummary(context, changedZone);

                // Every path that does not throw returns true, the early return included.
                return true;
            }
            catch (Exception ex)
            {
                // The error is logged with the request context and then rethrown unchanged, so
                // callers still see the original exception.
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), context);
                throw;
            }
        }

        /// <summary>
        /// The all-editors expansion runs first so that every later comparison sees editor groups
        /// as permissions. Administrators and the summary list come next because later steps
        /// subtract or intersect with them. Access removal runs before newcomers because it fills
        /// _recipientsWithAccessRemaining, and the newcomers step then takes welcomed users out of
        /// the revoke list.
        /// </summary>
        private void BuildLists(ref Zone currentZone, ref Zone changedZone, bool isAddZone, bool isUpdateZone)
        {

            AllEditorsCanApprovePopulate(ref currentZone);
            AllEditorsCanApprovePopulate(ref changedZone);
            BuildAdministratorEmailList();
            BuildGeneralSummaryEmailList(changedZone);
            if (isUpdateZone)
            {
                BuildAccessRemovedLists(currentZone, changedZone);
            }
            // An add builds only the brand-new welcome list, since there is no earlier zone to
            // diff revokes or upload changes against.
            if (isAddZone || isUpdateZone)
            {
                if (isUpdateZone)
                {
                    BuildNewcomersLists(currentZone, changedZone);
                }
                if (isAddZone)
                {
                    BuildBrandNewAdditionsPersonalLists(changedZone);
                }
                if (isUpdateZone)
                {
                    BuildZoneAccessChangesLists(currentZone, changedZone);
                }                
            }
            
        }

        /// <summary>
        /// Relies on _generalSummaryRecipientList already holding everyone who has access after the
        /// change.
        /// </summary>
        private void BuildAccessRemovedLists(Zone currentZone, Zone changedZone)
        {
            var groupPermissionsRemovedFromCurrentZone = GetGroupPermissionsRemovedFromCurrentZone(currentZone.GroupPermissions, changedZone.GroupPermissions);
            foreach (var groupPermission in groupPermissionsRemovedFromCurrentZone)
            {
                AddUsersFromGroupToEmailList(ref _personalRevokeRecipientList, groupPermission.GroupId);
            }
            //_personalRevokeRecipientList now have a list of everyone it is initially going to remove from providing access to the group.
            //_generalSummaryRecipientList for now has the list before the removed persons are still on it, so now we will remove them from the _generalSummaryRecipientList
            // we just want to inform those people who still have access after the change
            _recipientsWithAccessRemaining = RemoveRecipientsFromGroupPresentOnOtherGroup(ref _personalRevokeRecipientList, _generalSummaryRecipientList);
            
            //Always remove administrators
            RemoveRecipientsFromGroupPresentOnOtherGroup(ref _personalRevokeRecipientList, _administratorCollection);

        }

        /// <summary>
        /// Uses the changed zone after expansion, so when all editors approve, users of editor
        /// groups also get the summary. Because it fills only an empty list, a second BuildEmail on
        /// the same instance keeps the first call's recipients.
        /// </summary>
        private void BuildGeneralSummaryEmailList(Zone changedZone)
        {
            //This is just used to determine who will get the general summary
            if (_generalSummaryRecipientList.Count() == 0)
            {
                foreach (var groupPermission in changedZone.GroupPermissions)
                {
                    AddUsersFromGroupToEmailList(ref _generalSummaryRecipientList, groupPermission.GroupId);
                }
            }
        }
        
        /// <summary>
        /// Welcome goes to users of added group permissions who are not administrators, do not keep
        /// access after a removal, and could not already reach the zone before the change. Any
        /// welcomed user is then taken off the revoke list.
        /// </summary>
        private void BuildNewcomersLists(Zone currentZone, Zone changedZone)
        {
            //This is just used to determine who will get the welcome; not the same as the _generalSummaryRecipient list
            var groupPermissionsAddedToChangedZone = GetGroupPermissionsAddedToChangedZone(currentZone.GroupPermissions, changedZone.GroupPermissions);
            foreach (var groupPermission in groupPermissionsAddedToChangedZone)
            {
                AddUsersFromGroupToEmailList(ref _personalWelcomeRecipientList, groupPermission.GroupId);
            }

            // Everyone who could reach the zone before the change, used below to tell true
            // newcomers from users who only gained another group.
            HashSet<IEmailRecipient> currentGroupRecipientListR = new HashSet<IEmailRecipient>();
            foreach (GroupPermission gp in currentZone.GroupPermissions)
            {
                AddUsersFromGroupToEmailList(ref currentGroupRecipientListR, gp.GroupId);
            }

            RemoveRecipientsFromGroupPresentOnOtherGroup(ref _personalWelcomeRecipientList, _administratorCollection); //Always remove administrators from the welcome
            RemoveRecipientsFromGroupPresentOnOtherGroup(ref _personalWelcomeRecipientList, _recipientsWithAccessRemaining); //remove users that were de-promoted and are remaining in the zone
            //NOTE: This should be the 2nd to last statement due to where above, addition logic precedes it which we need to honor.
            HashSet<IEmailRecipient> nonUserPromotionsR = new HashSet<IEmailRecipient>(currentGroupRecipientListR.Intersect(_generalSummaryRecipientList));
            RemoveRecipientsFromGroupPresentOnOtherGroup(ref _personalWelcomeRecipientList, nonUserPromotionsR);
            RemoveRecipientsFromGroupPresentOnOtherGroup(ref _personalRevokeRecipientList, _personalWelcomeRecipientList); //Always have permission trump the removal due to the complexity of AD that we don't support here
        }

        private void BuildBrandNewAdditionsPersonalLists(Zone changedZone)
        {
            // An empty current collection makes every group permission of the new zone count as
            // added, so every member except administrators is welcomed.
            var groupPermissionsAddedToChangedZone = GetGroupPermissionsAddedToChangedZone(new List<GroupPermission>().ToArray(), changedZone.GroupPermissions);
            foreach (var groupPermission in groupPermissionsAddedToChangedZone)
            {
                AddUsersFromGroupToEmailList(ref _personalWelcomeRecipientList, groupPermission.GroupId);
            }
            RemoveRecipientsFromGroupPresentOnOtherGroup(ref _personalWelcomeRecipientList, _administratorCollection); //Always remove administrators from the welcome
        }

        /// <summary>
        /// Only update calls reach this method, so a newly added zone sends no upload messages.
        /// Zone permissions name a UserGroupId, whose members are resolved the same way as for
        /// group permissions.
        /// </summary>
        private void BuildZoneAccessChangesLists(Zone currentZone, Zone changedZone)
        {
            var zonePermissionsRemovedFromCurrentZone = GetZonePermissionRemovedFromCurrentZone(currentZone.ZonePermissions, changedZone.ZonePermissions);
            foreach (var zonePermission in zonePermissionsRemovedFromCurrentZone)
            {
                AddUsersFromGroupToEmailList(ref _personalCanUploadRevokedRecipientList, zonePermission.UserGroupId);
            }

            //This is just used to determine who will get the welcome; not the same as the _generalSummaryRecipient list
            var zonePermissionsAddedToChangedZone = GetZonePermissionAddedToChangedZone(currentZone.ZonePermissions, changedZone.ZonePermissions);
            foreach (var zonePermission in zonePermissionsAddedToChangedZone)
            {
                AddUsersFromGroupToEmailList(ref _personalCanUploadRecipientList, zonePermission.UserGroupId);
            }

            // Everyone holding upload permission before the change, used to keep users who already
            // could upload out of the granted list.
            HashSet<IEmailRecipient> currentGroupRecipientListZ = new HashSet<IEmailRecipient>();
            foreach (ZonePermission zp in currentZone.ZonePermissions)
            {
                AddUsersFromGroupToEmailList(ref currentGroupRecipientListZ, zp.UserGroupId);
            }

            // Everyone holding upload permission after the change, used to keep users who still
            // can upload out of the revoked list.
            HashSet<IEmailRecipient> changedGroupRecipientListZ = new HashSet<IEmailRecipient>();
            foreach (ZonePermission zp in changedZone.ZonePermissions)
            {
                AddUsersFromGroupToEmailList(ref changedGroupRecipientListZ, zp.UserGroupId);
            }
            // Keeps only granted users who already had upload permission before; the next line
            // removes them, so only users without earlier upload access are told they can upload.
            currentGroupRecipientListZ = new HashSet<IEmailRecipient>(currentGroupRecipientListZ.Intersect(_personalCanUploadRecipientList));

            RemoveRecipientsFromGroupPresentOnOtherGroup(ref _personalCanUploadRecipientList, currentGroupRecipientListZ);

            //Remove those that we already are welcoming due to permission changes so we do not send multiple emails
            RemoveRecipientsFromGroupPresentOnOtherGroup(ref _personalCanUploadRevokedRecipientList, changedGroupRecipientListZ);
            // These two lines leave the granted and revoked sets disjoint, so no user gets both
            // messages.
            RemoveRecipientsFromGroupPresentOnOtherGroup(ref _personalCanUploadRevokedRecipientList, _personalCanUploadRecipientList);
            RemoveRecipientsFromGroupPresentOnOtherGroup(ref _personalCanUploadRecipientList, _personalCanUploadRevokedRecipientList);

            //Always remove administrators
            RemoveRecipientsFromGroupPresentOnOtherGroup(ref _personalCanUploadRevokedRecipientList, _administratorCollection);
            RemoveRecipientsFromGroupPresentOnOtherGroup(ref _personalCanUploadRecipientList, _administratorCollection);
            
        }

        /// <summary>
        /// Adds the factory's permission-change recipients to the shared set that keeps
        /// administrators out of personal emails and copies them on the summary.
        /// </summary>
        private void BuildAdministratorEmailList()
        {
            IEnumerable<IEmailRecipient> administratorEmailRecipientCollection = EmailRecipientFactory.GetPermissionChangeRecipients();
            foreach (IEmailRecipient emailRecipient in administratorEmailRecipientCollection)
            {
                _administratorCollection.Add(emailRecipient);
            }
        }

        /// <summary>
        /// Same flow as the other personal senders: generate subject and body, fall back to a fixed
        /// subject when none comes back, and copy the set to an array. The notification filter then
        /// narrows the array through ref, and one email is saved per remaining recipient with a
        /// shared reply-to. An empty list skips all of this, including the text generator.
        /// </summary>
        private void SendPersonalRevokedRecipientList(IRequestContext context, Zone zone)
        {
            if (_personalRevokeRecipientList.Count > 0)
            {
                string bodyText = string.Empty;
                string subjectText = string.Empty;
                // The out values replace the empty strings above; only an empty subject gets a
                // fallback, and an empty body is saved as it is.
                EmailTextGenerator.GeneratePermissionPersonalTextForRevokedAccess(context.UserName, zone.Name, _layout.Name, out subjectText, out bodyText);
                if (string.IsNullOrEmpty(subjectText))
                {
                    subjectText = "PersonalRevokedRecipient";
                }

                // Copied to an array so the filter, which takes the reference by ref and may
                // replace it, works on a snapshot rather than on the field.
                IEnumerable<IEmailRecipient> recipientListOfUsersReceivingNotification = _personalRevokeRecipientList.ToArray();

                // The reply-to is the acting user, looked up once for the instance.
                IEmailRecipient replyTo = GetReplyToRecipient(context.UniqueIdentifier);

                EmailNotificationFilter.FilterEmailRecipientsByNotificationType(NotificationType.User, ref recipientListOfUsersReceivingNotification);

                if (recipientListOfUsersReceivingNotification.Count() > 0)
                {
                    foreach (IEmailRecipient emailRecipient in recipientListOfUsersReceivingNotification)
                    {
                        SaveEmail(replyTo, emailRecipient, subjectText, bodyText);
                    }
                }
            }
        }

        private void SendPersonalWelcomeRecipientList(IRequestContext context, Zone zone)
        {
            if (_personalWelcomeRecipientList.Count > 0)
            {
                string bodyText = string.Empty;
                string subjectText = string.Empty;
                // Unlike the revoke text, the welcome text also gets the action URI.
                EmailTextGenerator.GeneratePermissionPersonalTextForGrantedAccess(context.UserName, context.ActionUri, zone.Name, _layout.Name, out subjectText, out bodyText);
                if (string.IsNullOrEmpty(subjectText))
                {
                    subjectText = "PersonalWelcomeRecipient";
                }

                IEnumerable<IEmailRecipient> recipientListOfUsersReceivingNotification = _personalWelcomeRecipientList.ToArray();

                IEmailRecipient replyTo = GetReplyToRecipient(context.UniqueIdentifier);

                EmailNotificationFilter.FilterEmailRecipientsByNotificationType(NotificationType.User, ref recipientListOfUsersReceivingNotification);

                if (recipientListOfUsersReceivingNotification.Count() > 0)
                {
                    foreach (IEmailRecipient emailRecipient in recipientListOfUsersReceivingNotification)
                    {
                        SaveEmail(replyTo, emailRecipient, subjectText, bodyText);
                    }
                }
            }
        }

        private void SendPersonalUploadGrantedList(IRequestContext context, Zone zone)
        {
            if (_personalCanUploadRecipientList.Count > 0)
            {
                string bodyText = string.Empty;
                string subjectText = string.Empty;
                // true selects the granted wording; SendPersonalUploadRevokedList passes false and
                // is otherwise the same.
                EmailTextGenerator.GeneratePermissionPersonalTextForZonePermissionChange(context.UserName, context.ActionUri, true, zone.Name, _layout.Name, out subjectText, out bodyText);
                if (string.IsNullOrEmpty(subjectText))
                {
                    subjectText = "PersonalUploadGranted";
                }

                IEnumerable<IEmailRecipient> recipientListOfUsersReceivingNotification = _personalCanUploadRecipientList.ToArray();

                IEmailRecipient replyTo = GetReplyToRecipient(context.UniqueIdentifier);
                EmailNotificationFilter.FilterEmailRecipientsByNotificationType(NotificationType.User, ref recipientListOfUsersReceivingNotification);

                if (recipientListOfUsersReceivingNotification.Count() > 0)
                {
                    foreach (IEmailRecipient emailRecipient in recipientListOfUsersReceivingNotification)
                    {
                        SaveEmail(replyTo, emailRecipient, subjectText, bodyText);
                    }
                }
            }
        }

        private void SendPersonalUploadRevokedList(IRequestContext context, Zone zone)
        {
            if (_personalCanUploadRevokedRecipientList.Count > 0)
            {
                string bodyText = string.Empty;
                string subjectText = string.Empty;
                // false selects the revoked wording for the same generator call that
                // SendPersonalUploadGrantedList makes with true.
                EmailTextGenerator.GeneratePermissionPersonalTextForZonePermissionChange(context.UserName, context.ActionUri, false, zone.Name, _layout.Name, out subjectText, out bodyText);
                if (string.IsNullOrEmpty(subjectText))
                {
                    subjectText = "PersonalUploadRevoked";
                }

                IEnumerable<IEmailRecipient> recipientListOfUsersReceivingNotification = _personalCanUploadRevokedRecipientList.ToArray();

                IEmailRecipient replyTo = GetReplyToRecipient(context.UniqueIdentifier);

                EmailNotificationFilter.FilterEmailRecipientsByNotificationType(NotificationType.User, ref recipientListOfUsersReceivingNotification);

                if (recipientListOfUsersReceivingNotification.Count() > 0)
                {
                    foreach (IEmailRecipient emailRecipient in recipientListOfUsersReceivingNotification)
                    {
                        SaveEmail(replyTo, emailRecipient, subjectText, bodyText);
                    }
                }
            }
        }

        /// <summary>
        /// Runs last because it lists the welcome and revoke display names and also adds
        /// administrators to the summary set.
        /// </summary>
        private void SendGeneralPermissionChangesSummary(IRequestContext context, Zone zone)
        {
            // The check sees only zone members, so when no member has access after the change,
            // administrators get no summary either.
            if (_generalSummaryRecipientList.Count > 0)
            {
                string bodyText = string.Empty;
                string subjectText = string.Empty;
                EmailTextGenerator.GeneratePermissionGeneralText(
                        context.UserName
                        , context.ActionUri
                        , _personalWelcomeRecipientList.Select((email) => email.DisplayName).ToArray()
                        , _personalRevokeRecipientList.Select((email) => email.DisplayName).ToArray()
                        , zone.Name
                        , _layout.Name
                        , out subjectText
                        , out bodyText
                    );
                if (string.IsNullOrEmpty(subjectText))
                {
                    subjectText = "GeneralPermissionChanges";
                }

                // Administrators are added only after the text is generated and only to this list,
                // so they get the summary even though every personal list excludes them; an
                // administrator who is also a member appears once if EmailRecipient treats the two
                // entries as equal.
                foreach (IEmailRecipient noteAdmin in _administratorCollection)
                {
                    _generalSummaryRecipientList.Add(noteAdmin);
                }

                IEnumerable<IEmailRecipient> recipientListOfUsersReceivingNotification = _generalSummaryRecipientList.ToArray();

                IEmailRecipient replyTo = GetReplyToRecipient(context.UniqueIdentifier);

                EmailNotificationFilter.FilterEmailRecipientsByNotificationType(NotificationType.User, ref recipientListOfUsersReceivingNotification);

                if (recipientListOfUsersReceivingNotification.Count() > 0)
                {
                    foreach (IEmailRecipient emailRecipient in recipientListOfUsersReceivingNotification)
                    {
                        SaveEmail(replyTo, emailRecipient, subjectText, bodyText);
                    }
                }
            }
        }

        /// <summary>
        /// Counts must match, and every item of the first collection must be found in the second
        /// using GroupPermission's equality. Order is ignored, and since only the first collection
        /// is walked, {A, A} and {A, B} also count as equal.
        /// </summary>
        private bool IsGroupPermissionCollectionEquals(IEnumerable<GroupPermission> groupPermissionCollection, IEnumerable<GroupPermission> otherGroupPermissionCollection)
        {
            if (groupPermissionCollection.Count() != otherGroupPermissionCollection.Count())
            {
                //cannot be equal as the collections are different sizes.
                return false;
            }

            foreach (GroupPermission groupPermission in groupPermissionCollection)
            {
                if (!otherGroupPermissionCollection.Contains(groupPermission))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same check as IsGroupPermissionCollectionEquals, applied to zone permissions.
        /// </summary>
        private bool IsZonePermissionCollectionEquals(IEnumerable<ZonePermission> zonePermissionCollection, IEnumerable<ZonePermission> otherZonePermissionCollection)
        {
            if (zonePermissionCollection.Count() != otherZonePermissionCollection.Count())
            {
                //cannot be equal as the collections are different sizes.
                return false;
            }

            foreach (ZonePermission zonePermission in zonePermissionCollection)
            {
                if (!otherZonePermissionCollection.Contains(zonePermission))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// When approval is required and all editors approve, adds an Edit group permission for
        /// every Editor-level group to the zone, so editor groups count as members in every diff
        /// and recipient list that follows. The HashSet drops a generated permission that equals an
        /// existing one. A null zone, as currentZone is on an add, is left alone.
        /// </summary>
        private void AllEditorsCanApprovePopulate(ref Zone zone)
        {

            if (zone != null)
            {
                if (zone.RequiresApproval && zone.AllEditorsApprove == true)
                {
                    HashSet<GroupPermission> allPermCollection = new HashSet<GroupPermission>();
                    //get all the existing permissions
                    foreach (GroupPermission gp in zone.GroupPermissions)
                    {
                        allPermCollection.Add(gp);
                    }

                    //get all groups that have edit permissions
                    IEnumerable<Group> groupEditCollection = _groupRepository.GetGroupByPermissionLevel(PermissionLevel.Editor);

                    foreach (Group group in groupEditCollection)
                    {
                        allPermCollection.Add(new GroupPermission
                        {
                            Asset = PermissionedAsset.Zone,
                            AssetId = zone.Id,
                            GroupId = group.Id,
                            Permission = GroupPermissionType.Edit
                        });
                    }

                    //replace the zone collection with the expanded one to include the edit groups in the permission collection
                    zone.GroupPermissions = allPermCollection.ToArray();
                }
            }

        }

        /// <summary>
        /// Current minus changed by GroupPermission equality; together with
        /// GetGroupPermissionsAddedToChangedZone it yields the removed and added group permissions.
        /// </summary>
        private IEnumerable<GroupPermission> GetGroupPermissionsRemovedFromCurrentZone(IEnumerable<GroupPermission> currentGroupPermissionCollection, IEnumerable<GroupPermission> changedGroupPermissionCollection)
        {
            List<GroupPermission> nonChangedGroupPermissionCollection = new List<GroupPermission>();

            foreach (GroupPermission groupPermission in currentGroupPermissionCollection)
            {
                if (!changedGroupPermissionCollection.Contains(groupPermission))
                {
                    nonChangedGroupPermissionCollection.Add(groupPermission);
                }
            }
            return nonChangedGroupPermissionCollection.ToArray();
        }

        /// <summary>
        /// Changed minus current. For example, current {G1, G2} and changed {G2, G3} give {G3} here
        /// and {G1} from the removed counterpart.
        /// </summary>
        private IEnumerable<GroupPermission> GetGroupPermissionsAddedToChangedZone(IEnumerable<GroupPermission> currentGroupPermissionCollection, IEnumerable<GroupPermission> changedGroupPermissionCollection)
        {
            List<GroupPermission> changedGroupPermissionCollectionCollection = new List<GroupPermission>();

            foreach (GroupPermission groupPermission in changedGroupPermissionCollection)
            {
                if (!currentGroupPermissionCollection.Contains(groupPermission))
                {
                    changedGroupPermissionCollectionCollection.Add(groupPermission);
                }
            }

            return changedGroupPermissionCollectionCollection.ToArray();
        }

        /// <summary>
        /// Changed minus current for zone permissions; these feed the upload-granted list.
        /// </summary>
        private IEnumerable<ZonePermission> GetZonePermissionAddedToChangedZone(IEnumerable<ZonePermission> currentZonePermissionCollection, IEnumerable<ZonePermission> changedZonePermissionCollection)
        {
            List<ZonePermission> returnZonePermissionCollectionCollection = new List<ZonePermission>();

            foreach (ZonePermission zonePermission in changedZonePermissionCollection)
            {
                if (!currentZonePermissionCollection.Contains(zonePermission))
                {
                    returnZonePermissionCollectionCollection.Add(zonePermission);
                }
            }

            return returnZonePermissionCollectionCollection.ToArray();
        }

        /// <summary>
        /// Current minus changed for zone permissions; these feed the upload-revoked list.
        /// </summary>
        private IEnumerable<ZonePermission> GetZonePermissionRemovedFromCurrentZone(IEnumerable<ZonePermission> currentZonePermissionCollection, IEnumerable<ZonePermission> changedZonePermissionCollection)
        {
            List<ZonePermission> nonChangedZonePermissionCollection = new List<ZonePermission>();

            foreach (ZonePermission zonePermission in currentZonePermissionCollection)
            {
                if (!changedZonePermissionCollection.Contains(zonePermission))
                {
                    nonChangedZonePermissionCollection.Add(zonePermission);
                }
            }

            return nonChangedZonePermissionCollection.ToArray();
        }

        /// <summary>
        /// Resolves one group into recipients added to the given set. Plain users with an email
        /// address are added directly, group-type members are expanded one level, and entries
        /// without an address are skipped. The set is passed by ref but only added to, so the
        /// caller's set changes in place.
        /// </summary>
        private void AddUsersFromGroupToEmailList(ref HashSet<IEmailRecipient> recipientCollection, long groupId)
        {
            //For each group, grab the user listing to continue.
            IEnumerable<IUser> userCollection = _userRepository.GetUserListByGroupId(groupId);

            foreach (IUser userMember in userCollection)
            {
                //Take care of the staticMembership list (this leverages AD groups)
                _userCollectionCache.Add(userMember);

                // Expansion goes one level deep: the returned entries are built as fresh User
                // objects and are not checked for IsGroup.
                if (userMember.IsGroup)
                {
                    IEnumerable<IUser> groupSubCollection = GetAllCachedUsersByParentUserId(userMember.Id);
                    foreach (IUser userMemberSub in groupSubCollection)
                    {
                        if (!string.IsNullOrEmpty(userMemberSub.EmailAddress))
                        {
                            // Each recipient is a new EmailRecipient, so the set removes repeats
                            // only as far as EmailRecipient compares instances by value.
                            recipientCollection.Add(new EmailRecipient(userMemberSub.DisplayName, userMemberSub.EmailAddress, userMemberSub.UniqueIdentifier));
                        }
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(userMember.EmailAddress))
                    {
                        recipientCollection.Add(new EmailRecipient(userMember.DisplayName, userMember.EmailAddress, userMember.UniqueIdentifier));
                    }
                }

            }
        }

        /// <summary>
        /// Looks in the in-memory cache first and asks the repository only when no cached row has
        /// this UserId, keeping the fetched rows for later lookups. A fetch that returns nothing
        /// adds nothing, so that id is queried again next time. Each row becomes a new User holding
        /// only display name, email address and identifier.
        /// </summary>
        private IEnumerable<IUser> GetAllCachedUsersByParentUserId(long parentUserId)
        {
            List<IUser> returnCollection = new List<IUser>();
            IEnumerable<GroupUsersCache> gucCollection = _groupUserCollectionCache.Where(o => o.UserId == parentUserId);
            if (gucCollection == null || gucCollection.Count() == 0)
            {
                gucCollection = _userRepository.GetGroupUsersCacheByUserId(parentUserId);
                _groupUserCollectionCache.AddRange(gucCollection);
            }

            foreach (GroupUsersCache userMemberSub in gucCollection)
            {
                IUser user = new User() { DisplayName = userMemberSub.Name, EmailAddress = userMemberSub.EmailAddress, UniqueIdentifier = userMemberSub.UniqueIdentifier };
                returnCollection.Add(user);
            }
            return returnCollection;
        }

        /// <summary>
        /// Replaces the referenced set with a new one holding only entries absent from
        /// otherRecipientCollection, and returns the entries taken out. Example: recipients {a, b,
        /// c} and other {b, d} leave the caller's variable as {a, c} and return {b}. Because the
        /// variable is reassigned, a field passed in points at the new set afterwards.
        /// </summary>
        private HashSet<IEmailRecipient> RemoveRecipientsFromGroupPresentOnOtherGroup(ref HashSet<IEmailRecipient> recipientCollection, HashSet<IEmailRecipient> otherRecipientCollection)
        {
            HashSet<IEmailRecipient> returnRecipients = new HashSet<IEmailRecipient>();
            HashSet<IEmailRecipient> recipientsRemoved = new HashSet<IEmailRecipient>();
            foreach (IEmailRecipient emailRecipient in recipientCollection)
            {
                if (otherRecipientCollection.Contains(emailRecipient))
                {
                    if (recipientsRemoved != null)
                    {
                        recipientsRemoved.Add(emailRecipient);
                    }
                }
                else
                {
                    returnRecipients.Add(emailRecipient);
                }
            }

            //readd with the exclusions
            recipientCollection = returnRecipients;

            return recipientsRemoved;
        }

        /// <summary>
        /// The first identifier's result is kept for the life of the instance, and later calls with
        /// another identifier get the same recipient. A null result is not kept, so the factory is
        /// asked again on the next call.
        /// </summary>
        private IEmailRecipient GetReplyToRecipient(string uniqueIdentifier)
        {
            if (_replyTo == null)
            {
                _replyTo = EmailRecipientFactory.GetUserEmailByUniqueIdentifier(uniqueIdentifier);
            }
            return _replyTo;
        }
        #endregion Methods
    }
}
