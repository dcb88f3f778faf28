/*
 * Reads and writes the group and zone permission rows of a SQL Server Compact database for one
 * connection string and one log service, both fixed at construction. The read methods run a text
 * query, turn each row into an id or a permission object and return an array. The grant, revoke,
 * assign and unassign methods write a whole list inside one ReadCommitted transaction, so either
 * every row is applied or none is. Lookups that work from a user's groups go through the shared
 * BaseRepository methods, with this instance's log service and connection string. Every database
 * failure is logged with the method and its arguments and then rethrown.
 */
namespace Daltemex.QuickLink.Permission.SqlServerCE
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlServerCe;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using DataAccess.ConnectionProvider;
    using DataObjects;
    using ConnectionStrings;
    using Interfaces;
    using Logging.Interfaces;

    /// <summary>
    /// This class sets and gets the zone permissions for a group
    /// </summary>
    public class ZonePermissionRepository : BaseRepository, IZonePermissionRepository
    {
        #region Member Variables
        /// <summary>
        /// The log service.
        /// </summary>
        private ILogService _logService;

        /// <summary>
        /// The connection string.
        /// </summary>
        private IQuickLinkConnectionString _connectionString;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ZonePermissionRepository"/> class.
        /// </summary>
        /// <param name="logService">
        /// The log service.
        /// </param>
        /// <param name="connectionString">
        /// The connection string.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// the connection string or logservice has been set to null.
        /// </exception>
        public ZonePermissionRepository(ILogService logService, IQuickLinkConnectionString connectionString)
        {
            // Check for Requirements
            if (connectionString == null)
            {
                // When both arguments are null, connectionString is checked first, so it is the
                // name the exception reports.
                throw new ArgumentNullException("connectionString");
            }

            if (logService == null)
            {
                throw new ArgumentNullException("logService");
            }

            // These two fields are set only here and are handed to each inherited BaseRepository
            // call, which takes them as explicit arguments.
            _logService = logService;
            _connectionString = connectionString;
        }
        #endregion

        #region IZonePermissionRepository Members

        /// <summary>
        /// The get all group permissions by asset id.
        /// </summary>
        /// <param name="asset">
        /// The asset.
        /// </param>
        /// <param name="assetId">
        /// The asset id.
        /// </param>
        /// <returns>
        /// The <see cref="GroupPermission"/>.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// The assetid is zero or below and therfore invalid.
        /// </exception>
        public IEnumerable<GroupPermission> GetAllGroupPermissionsByAssetId(PermissionedAsset asset, long assetId)
        {
            // The check runs before the try block, so a zero or negative id throws without
            // reaching the log service.
            if (assetId <= 0)
            {
                throw new ArgumentException("Value must be a valid primary key", "assetId");
            }

            try
            {
                IList<GroupPermission> permissionList = new List<GroupPermission>();
                // A new command is built for each call on the connection returned by
                // SqlWrapper.GetConnection. The using block disposes only the command.
                using (SqlCeCommand command = new SqlCeCommand(PermissionSql.GetAllGroupPermissionsByAssetId, SqlWrapper.GetConnection(_connectionString)))
                {
                    // The enum is bound as its int value, and the rows read below are cast back
                    // from int the same way, so both sides rely on the same numbering.
                    command.Parameters.AddWithValue("@PASSET", (int)asset);
                    command.Parameters.AddWithValue("@PASSETID", assetId);
                    command.CommandType = CommandType.Text;

                    SqlCeDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        // Casting an int to an enum succeeds for any stored number, so a row
                        // holding a value with no named member still yields a GroupPermission
                        // instead of an error.
                        permissionList.Add(new GroupPermission
                                                    {
                                                        Asset = (PermissionedAsset)Convert.ToInt32(reader["PermissionedAsset"], CultureInfo.InvariantCulture),
                                                        AssetId = Convert.ToInt64(reader["PermissionedAssetId"], CultureInfo.InvariantCulture),
                                                        GroupId = Convert.ToInt64(reader["UserGroupId"], CultureInfo.InvariantCulture),
                                                        Permission = (GroupPermissionType)Convert.ToInt32(reader["GroupPermissionType"], CultureInfo.InvariantCulture)
                                                    });
                    }
                }

                // No matching rows gives an empty array, not null.
                return permissionList.ToArray();
            }
            catch (Exception ex)
            {
                // The bare throw rethrows the original exception with its stack trace intact,
                // after the asset and id are logged with it.
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), asset, assetId);
                throw;
            }
        }

        /// <summary>
        /// The get all zone permissions by asset id.
        /// </summary>
        /// <param name="zoneId">
        /// The zone id.
        /// </param>
        /// <returns>
        /// The <see cref="ZonePermission"/>.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// The zone id has been set to zero or below and is not valid.
        /// </exception>
        public IEnumerable<ZonePermission> GetAllZonePermissionsByAssetId(long zoneId)
        {
            // Like the group lookup, this validation sits outside the try block and is not logged.
            if (zoneId <= 0)
            {
                throw new ArgumentException("Value must be a valid primary key", "zoneId");
            }

            try
            {
                IList<ZonePermission> permissionList = new List<ZonePermission>();
                using (SqlCeCommand command = new SqlCeCommand(PermissionSql.GetAllZonePermissionsByZoneId, SqlWrapper.GetConnection(_connectionString)))
                {
                    // Only the zone id is bound. All rows for the zone come back, whatever their
                    // group or permission type.
                    command.Parameters.AddWithValue("@ZONEID", zoneId);
                    command.CommandType = CommandType.Text;

                    SqlCeDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        // The permission comes from the ZonePermissionedType column and the group
                        // from UserGroupId. Each row becomes one ZonePermission.
                        permissionList.Add(new ZonePermission
                        {
                            ZoneId = Convert.ToInt64(reader["ZoneId"], CultureInfo.InvariantCulture),
                            Permission = (ZonePermissionType)Convert.ToInt32(reader["ZonePermissionedType"], CultureInfo.InvariantCulture),
                            UserGroupId = Convert.ToInt64(reader["UserGroupId"], CultureInfo.InvariantCulture)
                        });
                    }
                }

                return permissionList.ToArray();
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), zoneId);
                throw;
            }
        }

        /// <summary>
        /// Gets the permissioned zones by group list.
        /// </summary>
        /// <param name="context">
        /// The context.
        /// </param>
        /// <param name="permissionType">
        /// The permission type.
        /// </param>
        /// <returns>
        /// The list of zone id's.
        /// </returns>
        public long[] GetPermissionedZonesByGroupList(IRequestContext context, GroupPermissionType permissionType)
        {
            // Check for Requirements
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            try
            {
                // The base overload merges the groups found by context.UserId and by
                // context.UniqueIdentifier, then queries publish-asset permissions for that set.
                // If it fails it logs the error itself, and this catch logs it a second time. A
                // null UniqueIdentifier makes the base throw ArgumentNullException, which is also
                // logged here.
                return GetPermissionedZonesByGroupList(context, permissionType, _logService, _connectionString).ToArray();
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), context, permissionType);
                throw;
            }
        }

        /// <summary>
        /// We take a required IRequestContext in case we have different logic for different types/roles in the future.
        /// </summary>
        /// <param name="context">Current user request context</param>
        /// <returns>array of Zone ids which have All Editors can Approve feature set</returns>
        public long[] GetPermissionedZonesByZoneAllEditorsApproveOverride(IRequestContext context)
        {
            // Check for Requirements
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            var allEditorsCanApproveZones = new List<long>();
            // Only an Editorial permission level queries the database. The context supplies
            // nothing else to the query and is used for logging only.
            if (context.UserPermissionLevel == PermissionLevel.Editorial)
            {
                try
                {
                    using (var command = new SqlCeCommand(PermissionSql.GetAllEditorsCanApproveZones, SqlWrapper.GetConnection(_connectionString)))
                    {
                        command.CommandType = CommandType.Text;
                        SqlCeDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            allEditorsCanApproveZones.Add(Convert.ToInt64(reader["Id"], CultureInfo.InvariantCulture));
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logService.LogError(ex, MethodBase.GetCurrentMethod(), context);
                    throw;
                }
            }

            // Any other permission level gets an empty array without a database call.
            return allEditorsCanApproveZones.ToArray();
        }

        /// <summary>
        /// The get all user groups by user id.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <returns>
        /// The <see cref="Group"/>.
        /// </returns>
        public IEnumerable<Group> GetAllUserGroupsByUserId(long id)
        {
            // No checks are needed here, because the base method rejects only a null log service
            // or connection string, and the constructor guarantees neither is null.
            return this.GetGroupsByUserId(id, _logService, _connectionString);
        }

        /// <summary>
        /// The get all groups by user identifier.
        /// </summary>
        /// <param name="uniqueIdentifier">
        /// The unique identifier.
        /// </param>
        /// <returns>
        /// The list of groups.
        /// </returns>
        public long[] GetAllGroupsByUserIdentifier(string uniqueIdentifier)
        {
            // Check for Requirements
            if (string.IsNullOrEmpty(uniqueIdentifier))
            {
                // An empty string is rejected here as well, although the base method rejects only
                // null. Both cases throw ArgumentNullException before any query runs.
                throw new ArgumentNullException("uniqueIdentifier");
            }

            return this.GetGroupsByUserIdentifier(uniqueIdentifier, _logService, _connectionString);
        }

        /// <summary>
        /// The grant access.
        /// </summary>
        /// <param name="permissionsToAdd">
        /// The permissions to add.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool GrantAccess(IList<GroupPermission> permissionsToAdd)
        {
            // Check for Requirements
            if (permissionsToAdd == null)
            {
                throw new ArgumentNullException("permissionsToAdd");
            }

            try
            {
                // An empty list returns true at once, without opening a transaction or touching
                // the connection.
                if (permissionsToAdd.Count > 0)
                {
                    SqlCeConnection connection = SqlWrapper.GetConnection(_connectionString);
                    // All inserts share this one ReadCommitted transaction, so a failure on, say,
                    // the third of five permissions leaves none of the five stored.
                    SqlCeTransaction transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);
                    try
                    {
                        foreach (GroupPermission permission in permissionsToAdd)
                        {
                            // The command is created with the transaction, so each insert joins it
                            // and is not committed on its own.
                            using (SqlCeCommand command = new SqlCeCommand(PermissionSql.InsertGroupPermission, connection, transaction))
                            {
                                command.Parameters.AddWithValue("@GROUPID", permission.GroupId);
                                command.Parameters.AddWithValue("@ASSET", (int)permission.Asset);
                                command.Parameters.AddWithValue("@ASSETID", permission.AssetId);
                                command.Parameters.AddWithValue("@PERMISSIONTYPE", (int)permission.Permission);
                                command.CommandType = CommandType.Text;
                                // The scalar result is discarded. Only whether the statement
                                // throws matters here.
                                command.ExecuteScalar();
                            }
                        }

                        // Commit runs only after every permission in the list has been inserted.
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        // Rollback undoes the inserts already made. The exception is then logged
                        // and rethrown.
                        transaction.Rollback();
                        _logService.LogError(ex, MethodBase.GetCurrentMethod(), permissionsToAdd);
                        throw;
                    }
                }

                // True is returned for an empty list and for a committed one. Failure is reported
                // by an exception, never by false.
                return true;
            }
            catch (Exception ex)
            {
                // This outer handler also catches the rethrow from the inner block, so a failure
                // inside the transaction is logged by both handlers.
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), permissionsToAdd);
                throw;
            }
        }

        /// <summary>
        /// The revoke access.
        /// </summary>
        /// <param name="permissionsToRemove">
        /// The permissions to remove.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// The permissions to remove is null.
        /// </exception>
        public bool RevokeAccess(IList<GroupPermission> permissionsToRemove)
        {
            // Check for Requirements
            if (permissionsToRemove == null)
            {
                throw new ArgumentNullException("permissionsToRemove");
            }

            try
            {
                // As with GrantAccess, an empty list returns true with no database work.
                if (permissionsToRemove.Count > 0)
                {
                    SqlCeConnection connection = SqlWrapper.GetConnection(_connectionString);
                    SqlCeTransaction transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);
                    try
                    {
                        // Each removal is matched on group, asset, asset id and permission type,
                        // so all four must equal the stored row for it to be removed.
                        foreach (GroupPermission permission in permissionsToRemove)
                        {
                            using (SqlCeCommand command = new SqlCeCommand(PermissionSql.RemoveGroupPermission, connection, transaction))
                            {
                                command.Parameters.AddWithValue("@GROUPID", permission.GroupId);
                                command.Parameters.AddWithValue("@ASSET", (int)permission.Asset);
                                command.Parameters.AddWithValue("@ASSETID", permission.AssetId);
                                command.Parameters.AddWithValue("@PERMISSIONTYPE", (int)permission.Permission);
                                command.CommandType = CommandType.Text;
                                command.ExecuteScalar();
                            }
                        }

                        // All removals become visible together only at this commit.
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        // Any failing delete rolls back the deletes made before it in the same
                        // list.
                        transaction.Rollback();
                        _logService.LogError(ex, MethodBase.GetCurrentMethod(), permissionsToRemove);
                        throw;
                    }
                }

                // True means every listed removal ran without error. It does not mean any row
                // actually matched.
                return true;
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), permissionsToRemove);
                throw;
            }
        }

        /// <summary>
        /// The assign zone permission.
        /// </summary>
        /// <param name="permissionsToAdd">
        /// The permissions to add.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// The permissions to add is null.
        /// </exception>
        public bool AssignZonePermission(IList<ZonePermission> permissionsToAdd)
        {
            // Check for Requirements
            if (permissionsToAdd == null)
            {
                throw new ArgumentNullException("permissionsToAdd");
            }

            try
            {
                if (permissionsToAdd.Count > 0)
                {
                    // The list is written in one transaction, in the same pattern as GrantAccess.
                    SqlCeConnection connection = SqlWrapper.GetConnection(_connectionString);
                    SqlCeTransaction transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);
                    try
                    {
                        foreach (ZonePermission permission in permissionsToAdd)
                        {
                            using (SqlCeCommand command = new SqlCeCommand(PermissionSql.InsertZonePermission, connection, transaction))
                            {
                                // Zone permissions bind the zone, the user group and the
                                // permission type. There is no asset pair here, unlike group
                                // permissions.
                                command.Parameters.AddWithValue("@ZONEID", permission.ZoneId);
                                command.Parameters.AddWithValue("@GROUPID", permission.UserGroupId);
                                command.Parameters.AddWithValue("@PERMISSIONTYPE", (int)permission.Permission);
                                command.CommandType = CommandType.Text;
                                command.ExecuteScalar();
                            }
                        }

                        // Commit is reached only when every ZonePermission in the list has been
                        // inserted.
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        _logService.LogError(ex, MethodBase.GetCurrentMethod(), permissionsToAdd);
                        throw;
                    }
                }

                // Failures throw, so callers never receive false.
                return true;
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), permissionsToAdd);
                throw;
            }
        }

        /// <summary>
        /// The unassign zone permission.
        /// </summary>
        /// <param name="permissionsToRemove">
        /// The permissions to remove.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// The permissions to remove is null.
        /// </exception>
        public bool UnassignZonePermission(IList<ZonePermission> permissionsToRemove)
        {
            // Check for Requirements
            if (permissionsToRemove == null)
            {
                throw new ArgumentNullException("permissionsToRemove");
            }

            try
            {
                if (permissionsToRemove.Count > 0)
                {
                    // An empty list skips this block, and the method returns true without a
                    // connection.
                    SqlCeConnection connection = SqlWrapper.GetConnection(_connectionString);
                    SqlCeTransaction transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);
                    try
                    {
                        foreach (ZonePermission permission in permissionsToRemove)
                        {
                            using (SqlCeCommand command = new SqlCeCommand(PermissionSql.RemoveZonePermission, connection, transaction))
                            {
                                command.Parameters.AddWithValue("@ZONEID", permission.ZoneId);
                                command.Parameters.AddWithValue("@GROUPID", permission.UserGroupId);
                                // Unlike the other write methods, the permission is bound as
                                // @PERMISSION, so renaming it means changing the
                                // RemoveZonePermission query text to match.
                                command.Parameters.AddWithValue("@PERMISSION", (int)permission.Permission);
                                command.CommandType = CommandType.Text;
                                command.ExecuteScalar();
                            }
                        }

                        // All zone permission removals in the list commit together.
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        // Rolls back the removals already made in this call before logging and
                        // rethrowing.
                        transaction.Rollback();
                        _logService.LogError(ex, MethodBase.GetCurrentMethod(), permissionsToRemove);
                        throw;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), permissionsToRemove);
                throw;
            }
        }

        /// <summary>
        /// The delete permissions by group id.
        /// </summary>
        /// <param name="groupId">
        /// The group id.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool DeletePermissionsByGroupId(long groupId)
        {
            // The group id is not validated, so a zero or negative id simply runs both deletes
            // against whatever rows match it.
            try
            {
                SqlCeConnection connection = SqlWrapper.GetConnection(_connectionString);
                SqlCeTransaction transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);
                try
                {
                    // Group permissions for the group are removed first, then its zone
                    // permissions, both in one transaction.
                    using (SqlCeCommand command = new SqlCeCommand(PermissionSql.RemoveAllGroupPermissionsByGroupId, connection, transaction))
                    {
                        command.Parameters.AddWithValue("@GROUPID", groupId);
                        command.CommandType = CommandType.Text;
                        command.ExecuteScalar();
                    }

                    using (SqlCeCommand command = new SqlCeCommand(PermissionSql.RemoveAllZonePermissionsByGroupId, connection, transaction))
                    {
                        command.Parameters.AddWithValue("@GROUPID", groupId);
                        command.CommandType = CommandType.Text;
                        command.ExecuteScalar();
                    }

                    // Both deletes commit together, so the group never loses one kind of
                    // permission while keeping the other.
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    // A failure in either delete rolls back both.
                    transaction.Rollback();
                    _logService.LogError(ex, MethodBase.GetCurrentMethod(), groupId);
                    throw;
                }

                return true;
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), groupId);
                throw;
            }
        }

        /// <summary>
        /// The delete group permissions by asset.
        /// </summary>
        /// <param name="asset">
        /// The asset.
        /// </param>
        /// <param name="assetId">
        /// The asset id.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool DeleteGroupPermissionsByAsset(PermissionedAsset asset, long assetId)
        {
            try
            {
                // This is one statement, so it runs without an explicit transaction. The asset and
                // id are not validated, unlike in GetAllGroupPermissionsByAssetId.
                using (SqlCeCommand command = new SqlCeCommand(PermissionSql.RemoveAllGroupPermissionByAsset, SqlWrapper.GetConnection(_connectionString)))
                {
                    command.Parameters.AddWithValue("@PASSET", (int)asset);
                    command.Parameters.AddWithValue("@PASSETID", assetId);
                    command.CommandType = CommandType.Text;
                    // All group permission rows for this asset type and id are removed. Success is
                    // reported as true, even when no rows match.
                    command.ExecuteScalar();
                }

                return true;
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), asset, assetId);
                throw;
            }
        }

        /// <summary>
        /// The delete zone permissions by zone id.
        /// </summary>
        /// <param name="zoneId">
        /// The zone id.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool DeletePermissionsByZoneId(long zoneId)
        {
            try
            {
                // Only zone permission rows for the zone are removed here. Group permissions on a
                // zone asset are removed by DeleteGroupPermissionsByAsset instead.
                using (SqlCeCommand command = new SqlCeCommand(PermissionSql.RemoveAllZonePermissionsByZoneId, SqlWrapper.GetConnection(_connectionString)))
                {
                    command.Parameters.AddWithValue("@ZONEID", zoneId);
                    command.CommandType = CommandType.Text;
                    command.ExecuteScalar();
                }

                // True only reports that the delete ran without throwing. Any error is logged with
                // the zone id and rethrown.
                return true;
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), zoneId);
                throw;
            }
        }
        #endregion
    }
}
