/*
 * Reads and writes accounts, the members cached for directory-group accounts and the notice
 * preferences, all through Run so failures are logged and rethrown. Accounts are mapped by
 * ReadUser into User objects and returned as IUser, cached members by ReadCachedUser and
 * preferences by ReadPreference. Lookups by unique identifier refuse null before touching the
 * database. Writes that need two statements, replacing a group's cached members or saving
 * preferences, issue them one after the other through the base helpers.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Daltemex.QuickLink.ConnectionStrings;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;

namespace Daltemex.QuickLink.DataAccess
{
    /// <summary>
    /// QuickLink accounts, the members cached for directory groups and the notice preferences, in the
    /// main QuickLink database.
    /// </summary>
    public class UserRepository : SqlCeRepositoryBase, IUserRepository
    {
        public UserRepository(ILogService logService, IQuickLinkConnectionString connectionString)
            : base(logService, connectionString)
        {
        }

        public IEnumerable<UserPreference> GetAllUserPreferences()
        {
            return Run(() => Read(DataAccessSql.GetAllUserPreferences, ReadPreference).ToArray(), MethodBase.GetCurrentMethod());
        }

        public UserPreference GetUserPreferencesByUniqueIdentifier(string uniqueIdentifier)
        {
            if (uniqueIdentifier == null)
            {
                throw new ArgumentNullException("uniqueIdentifier");
            }

            // The ?? fallback means this never returns null: a user with no saved row gets a fresh
            // UserPreference with whatever defaults its constructor sets.
            return Run(() => Read(DataAccessSql.GetUserPreferencesByUniqueIdentifier, ReadPreference, "@UNIQUEIDENTIFIER", uniqueIdentifier).FirstOrDefault() ?? new UserPreference(),
                MethodBase.GetCurrentMethod(), uniqueIdentifier);
        }

        public IEnumerable<IUser> GetAllUsers()
        {
            return Run(() => Read(DataAccessSql.GetAllUsers, ReadUser).ToArray(), MethodBase.GetCurrentMethod());
        }

        public IUser GetUserByUniqueIdentifier(string uniqueIdentifier)
        {
            if (uniqueIdentifier == null)
            {
                throw new ArgumentNullException("uniqueIdentifier");
            }

            // Returns null when no account has the identifier; with several, the first in query
            // order.
            return Run(() => Read(DataAccessSql.GetUserByUniqueIdentifier, ReadUser, "@UNIQUEIDENTIFIER", uniqueIdentifier).FirstOrDefault(),
                MethodBase.GetCurrentMethod(), uniqueIdentifier);
        }

        public IEnumerable<IUser> GetUserListByGroupId(long groupId)
        {
            return Run(() => Read(DataAccessSql.GetUserListByGroupId, ReadUser, "@GROUPID", groupId).ToArray(), MethodBase.GetCurrentMethod(), groupId);
        }

        public IEnumerable<IUser> GetUserListByGroupIdList(long[] groupIdList)
        {
            if (groupIdList == null)
            {
                throw new ArgumentNullException("groupIdList");
            }

            // The group ids are written into the SQL text by IdList, deduplicated and
            // comma-joined; an empty array gives "NULL" and so no users.
            return Run(() => Read(string.Format(CultureInfo.InvariantCulture, DataAccessSql.GetUserListByGroupIdList, IdList(groupIdList)), ReadUser).ToArray(),
                MethodBase.GetCurrentMethod(), groupIdList);
        }

        public IEnumerable<GroupUsersCache> GetGroupUsersCacheByUserId(long userId)
        {
            // The members cached under one group account, looked up by its numeric id.
            return Run(() => Read(DataAccessSql.GetGroupUsersCacheByUserId, ReadCachedUser, "@USERID", userId).ToArray(), MethodBase.GetCurrentMethod(), userId);
        }

        public IEnumerable<GroupUsersCache> GetGroupUsersCacheByUserUniqueIdentifier(string uniqueIdentifier)
        {
            if (uniqueIdentifier == null)
            {
                throw new ArgumentNullException("uniqueIdentifier");
            }

            return Run(() => Read(DataAccessSql.GetGroupUsersCacheByUserUniqueIdentifier, ReadCachedUser, "@UNIQUEIDENTIFIER", uniqueIdentifier).ToArray(),
                MethodBase.GetCurrentMethod(), uniqueIdentifier);
        }

        public IUser AddUser(IUser user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // A null or empty UniqueIdentifier is refused before any database work, so this
            // failure is not logged by Run.
            if (string.IsNullOrEmpty(user.UniqueIdentifier))
            {
                throw new ArgumentException("The user must have a unique identifier.", "user");
            }

            return Run(() =>
                {
                    // A new User is built from the interface values, so whatever IUser the caller
                    // passed is left untouched: its Id is not set, and callers must use the
                    // returned object to learn the new id.
                    var stored = new User
                    {
                        DisplayName = user.DisplayName,
                        EmailAddress = user.EmailAddress,
                        UniqueIdentifier = user.UniqueIdentifier,
                        IsGroup = user.IsGroup,
                        Provider = user.Provider
                    };
                    // IsGroup and Provider are stored as given; null text values become SQL NULL.
                    stored.Id = Insert(DataAccessSql.InsertUser, "@DISPLAYNAME", user.DisplayName, "@EMAILADDRESS", user.EmailAddress,
                        "@UNIQUEIDENTIFIER", user.UniqueIdentifier, "@ISGROUP", user.IsGroup, "@PROVIDER", user.Provider);
                    return (IUser)stored;
                },
                MethodBase.GetCurrentMethod(), user);
        }

        public bool DeleteUserById(long userId)
        {
            // False when no account had the id.
            return Run(() => Execute(DataAccessSql.DeleteUserById, "@USERID", userId) > 0, MethodBase.GetCurrentMethod(), userId);
        }

        public IUser GetUserById(long userId)
        {
            return Run(() => Read(DataAccessSql.GetUserById, ReadUser, "@USERID", userId).FirstOrDefault(), MethodBase.GetCurrentMethod(), userId);
        }

        public IEnumerable<IUser> GetGroupAccounts()
        {
            // Group accounts come back as User objects built by ReadUser, like every other account
            // read here.
            return Run(() => Read(DataAccessSql.GetGroupAccounts, ReadUser).ToArray(), MethodBase.GetCurrentMethod());
        }

        public void SaveGroupUsersCache(long userId, IEnumerable<GroupUsersCache> members)
        {
            if (members == null)
            {
                throw new ArgumentNullException("members");
            }

            Run(() =>
                {
                    // Old members are deleted first, so the cache ends up holding exactly the
                    // given members; an empty sequence just clears it.
                    Execute(DataAccessSql.DeleteGroupUsersCacheByUserId, "@USERID", userId);
                    foreach (var member in members)
                    {
                        // Each member object is changed in place: UserId is set to the group
                        // account and Id to the identity of its new row.
                        member.UserId = userId;
                        member.Id = Insert(DataAccessSql.InsertGroupUsersCache, "@USERID", userId, "@NAME", member.Name, "@EMAILADDRESS", member.EmailAddress,
                            "@UNIQUEIDENTIFIER", member.UniqueIdentifier);
                    }

                    // The value only satisfies Run's Func<T>; the method itself returns nothing.
                    return true;
                },
                MethodBase.GetCurrentMethod(), userId, members);
        }

        public bool SaveUserPreferences(UserPreference preference)
        {
            if (preference == null)
            {
                throw new ArgumentNullException("preference");
            }

            // Preferences without a UniqueIdentifier are refused before the database is touched,
            // since it is the only identifying value the statements receive.
            if (string.IsNullOrEmpty(preference.UniqueIdentifier))
            {
                throw new ArgumentException("The preferences must name their user.", "preference");
            }

            // One array serves both statements below, so the update and the insert receive the
            // same parameters.
            var values = new object[]
            {
                "@SENDEMAILS", preference.SendEmails, "@SENDZONECHANGES", preference.SendZoneChanges, "@SENDLAYOUTCHANGES", preference.SendLayoutChanges,
                "@SENDPERMISSIONCHANGES", preference.SendPermissionChanges, "@SENDOPTIONSCHANGES", preference.SendOptionsChanges,
                "@SENDPURGEAUDITLOG", preference.SendPurgeAuditLog, "@SENDPENDINGAPPROVAL", preference.SendPendingApproval,
                "@SENDAPPROVALREJECTIONS", preference.SendApprovalRejections, "@UNIQUEIDENTIFIER", preference.UniqueIdentifier
            };
            // Update first, insert only if the update touched no row, since || stops at the first
            // true. First save: update changes 0 rows, insert 1, result true. Later saves: update
            // changes 1, no insert. False only if neither statement changed a row.
            return Run(() => Execute(DataAccessSql.UpdateUserPreferences, values) > 0 || Execute(DataAccessSql.InsertUserPreferences, values) > 0,
                MethodBase.GetCurrentMethod(), preference);
        }

        /// <summary>
        /// A DBNull in Id or IsGroup makes Convert throw, since only the text columns go through
        /// Text's null handling.
        /// </summary>
        internal static User ReadUser(SqlCeDataReader reader)
        {
            return new User
            {
                Id = Convert.ToInt64(reader["Id"], CultureInfo.InvariantCulture),
                DisplayName = Text(reader, "DisplayName"),
                EmailAddress = Text(reader, "EmailAddress"),
                UniqueIdentifier = Text(reader, "UniqueIdentifier"),
                IsGroup = Convert.ToBoolean(reader["IsGroup"], CultureInfo.InvariantCulture),
                Provider = Text(reader, "Provider")
            };
        }

        /// <summary>
        /// UserId is the group account the member is cached under, the same value
        /// SaveGroupUsersCache writes.
        /// </summary>
        private static GroupUsersCache ReadCachedUser(SqlCeDataReader reader)
        {
            return new GroupUsersCache
            {
                Id = Convert.ToInt64(reader["Id"], CultureInfo.InvariantCulture),
                UserId = Convert.ToInt64(reader["UserId"], CultureInfo.InvariantCulture),
                Name = Text(reader, "Name"),
                EmailAddress = Text(reader, "EmailAddress"),
                UniqueIdentifier = Text(reader, "UniqueIdentifier")
            };
        }

        /// <summary>
        /// No id column is read; a preference is known by UniqueIdentifier alone, the same value
        /// SaveUserPreferences passes to both its statements.
        /// </summary>
        private static UserPreference ReadPreference(SqlCeDataReader reader)
        {
            return new UserPreference
            {
                UniqueIdentifier = Text(reader, "UniqueIdentifier"),
                SendEmails = Convert.ToBoolean(reader["SendEmails"], CultureInfo.InvariantCulture),
                SendZoneChanges = Convert.ToBoolean(reader["SendZoneChanges"], CultureInfo.InvariantCulture),
                SendLayoutChanges = Convert.ToBoolean(reader["SendLayoutChanges"], CultureInfo.InvariantCulture),
                SendPermissionChanges = Convert.ToBoolean(reader["SendPermissionChanges"], CultureInfo.InvariantCulture),
                SendOptionsChanges = Convert.ToBoolean(reader["SendOptionsChanges"], CultureInfo.InvariantCulture),
                SendPurgeAuditLog = Convert.ToBoolean(reader["SendPurgeAuditLog"], CultureInfo.InvariantCulture),
                SendPendingApproval = Convert.ToBoolean(reader["SendPendingApproval"], CultureInfo.InvariantCulture),
                SendApprovalRejections = Convert.ToBoolean(reader["SendApprovalRejections"], CultureInfo.InvariantCulture)
            };
        }
    }
}
