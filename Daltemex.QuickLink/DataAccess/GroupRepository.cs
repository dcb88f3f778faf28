/*
 * Manages groups, their permission levels and user memberships in the main database. Rows become
 * Group objects through ReadGroup; members are not part of that mapping and are only added by
 * GetGroupById, which asks the injected user repository for them. Membership rows are written and
 * removed here by user and group id, and DeleteGroup clears them before removing the group.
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
    /// QuickLink groups and their members, in the main QuickLink database; members are read through
    /// the user repository.
    /// </summary>
    public class GroupRepository : SqlCeRepositoryBase, IGroupRepository
    {
        /// <summary>
        /// Source of members for GetGroupById; required, so the constructor rejects null.
        /// </summary>
        private readonly IUserRepository _userRepository;

        public GroupRepository(IQuickLinkConnectionString connectionString, IUserRepository userRepository, ILogService logService)
            : base(logService, connectionString)
        {
            if (userRepository == null)
            {
                throw new ArgumentNullException("userRepository");
            }

            _userRepository = userRepository;
        }

        public IEnumerable<Group> GetGroupByPermissionLevel(PermissionLevel permissionLevel)
        {
            // The enum is passed as its integer value to match the permission level id.
            return Run(() => Read(DataAccessSql.GetGroupByPermissionLevel, ReadGroup, "@PERMISSIONLEVELID", (int)permissionLevel).ToArray(),
                MethodBase.GetCurrentMethod(), permissionLevel);
        }

        public IEnumerable<Group> GetGroupListByUserUniqueIdentifierList(string[] uniqueIdentifierList)
        {
            if (uniqueIdentifierList == null)
            {
                throw new ArgumentNullException("uniqueIdentifierList");
            }

            // An empty list returns an empty array without querying.
            if (uniqueIdentifierList.Length == 0)
            {
                return new Group[0];
            }

            // One parameter per identifier: @UID0, @UID1, ...
            var parameters = new List<object>();
            var names = new List<string>();
            // For ["a", "b"] this builds the names "@UID0", "@UID1" and the parameters "@UID0",
            // "a", "@UID1", "b", in the same name, value order as the other calls.
            for (int i = 0; i < uniqueIdentifierList.Length; i++)
            {
                names.Add("@UID" + i.ToString(CultureInfo.InvariantCulture));
                parameters.Add(names[i]);
                parameters.Add(uniqueIdentifierList[i]);
            }

            // The joined names, "@UID0,@UID1", fill placeholder {0} of the query text, so each
            // identifier travels as a parameter and the SQL text never contains its value.
            string sql = string.Format(CultureInfo.InvariantCulture, DataAccessSql.GetGroupListByUserUniqueIdentifierList, string.Join(",", names));
            return Run(() => Read(sql, ReadGroup, parameters.ToArray()).ToArray(), MethodBase.GetCurrentMethod(), uniqueIdentifierList);
        }

        public Group GetGroupById(long groupId, bool includeUsers)
        {
            return Run(() =>
                {
                    var group = Read(DataAccessSql.GetGroupById, ReadGroup, "@GROUPID", groupId).FirstOrDefault();
                    // Members are loaded only for a group that exists and only when asked for; the
                    // user query runs inside the same Run.
                    if (group != null && includeUsers)
                    {
                        foreach (var user in _userRepository.GetUserListByGroupId(groupId))
                        {
                            group.AddUser(user);
                        }
                    }

                    return group;
                },
                MethodBase.GetCurrentMethod(), groupId, includeUsers);
        }

        public Group GetGroupByName(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            return Run(() => Read(DataAccessSql.GetGroupByName, ReadGroup, "@NAME", name).FirstOrDefault(), MethodBase.GetCurrentMethod(), name);
        }

        public Group AddGroup(Group group)
        {
            if (group == null)
            {
                throw new ArgumentNullException("group");
            }

            return Run(() =>
                {
                    // The new id is set on the caller's group, which is returned.
                    group.Id = Insert(DataAccessSql.InsertGroup, "@NAME", group.Name, "@PERMISSIONLEVELID", group.PermissionLevelId, "@READONLY", group.ReadOnly);
                    return group;
                },
                MethodBase.GetCurrentMethod(), group);
        }

        public bool AddUserToGroup(long userId, long groupId)
        {
            // True when the membership row was written.
            return Run(() => Execute(DataAccessSql.InsertUserGroup, "@USERID", userId, "@GROUPID", groupId) > 0, MethodBase.GetCurrentMethod(), userId, groupId);
        }

        public bool DeleteUserFromGroup(long userId, long groupId)
        {
            return Run(() => Execute(DataAccessSql.DeleteUserGroup, "@USERID", userId, "@GROUPID", groupId) > 0, MethodBase.GetCurrentMethod(), userId, groupId);
        }

        public IEnumerable<Group> GetAllGroups()
        {
            return Run(() => Read(DataAccessSql.GetAllGroups, ReadGroup).ToArray(), MethodBase.GetCurrentMethod());
        }

        public bool UpdateGroup(Group group)
        {
            if (group == null)
            {
                throw new ArgumentNullException("group");
            }

            // Only name and permission level are updated; ReadOnly keeps its stored value. False
            // when no group has the id.
            return Run(() => Execute(DataAccessSql.UpdateGroup, "@NAME", group.Name, "@PERMISSIONLEVELID", group.PermissionLevelId, "@GROUPID", group.Id) > 0,
                MethodBase.GetCurrentMethod(), group);
        }

        public bool DeleteGroup(long groupId)
        {
            return Run(() =>
                {
                    // Memberships go first so none refer to the removed group; their count is
                    // ignored, so a group without members still deletes, and the result reflects
                    // only the group row.
                    Execute(DataAccessSql.DeleteUserGroupsByGroupId, "@GROUPID", groupId);
                    return Execute(DataAccessSql.DeleteGroup, "@GROUPID", groupId) > 0;
                },
                MethodBase.GetCurrentMethod(), groupId);
        }

        public IEnumerable<KeyValuePair<string, string>> GetPermissionLevels()
        {
            // Each level's id is converted to a string to serve as the pair's key, with the level
            // name as value.
            return Run(() => Read(DataAccessSql.GetPermissionLevels, reader => new KeyValuePair<string, string>(
                    Convert.ToString(reader["Id"], CultureInfo.InvariantCulture), Text(reader, "Name"))).ToArray(),
                MethodBase.GetCurrentMethod());
        }

        /// <summary>
        /// Maps the four group columns of one row; members are not read here.
        /// </summary>
        private static Group ReadGroup(SqlCeDataReader reader)
        {
            return new Group
            {
                Id = Convert.ToInt64(reader["Id"], CultureInfo.InvariantCulture),
                Name = Text(reader, "Name"),
                PermissionLevelId = Convert.ToInt32(reader["PermissionLevelId"], CultureInfo.InvariantCulture),
                ReadOnly = Convert.ToBoolean(reader["ReadOnly"], CultureInfo.InvariantCulture)
            };
        }
    }
}
