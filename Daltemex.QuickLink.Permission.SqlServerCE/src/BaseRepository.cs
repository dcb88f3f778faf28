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
    using Logging.Interfaces;

    /// <summary>
    /// The base repository.
    /// </summary>
    public abstract class BaseRepository
    {
        #region Public Methods
        /// <summary>
        /// Gets the permissioned zones by group list.
        /// </summary>
        /// <param name="context">
        /// The context.
        /// </param>
        /// <param name="permissionType">
        /// The permission type.
        /// </param>
        /// <param name="logService">
        /// The log service.
        /// </param>
        /// <param name="connectionString">
        /// The connection string.
        /// </param>
        /// <returns>
        /// The list of zone id's.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// logservice, context or connectionstring set to null.
        /// </exception>
        public long[] GetPermissionedZonesByGroupList(IRequestContext context, GroupPermissionType permissionType, ILogService logService, IQuickLinkConnectionString connectionString)
        {
            // Check for Requirements
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (logService == null)
            {
                throw new ArgumentNullException("logService");
            }

            if (connectionString == null)
            {
                throw new ArgumentNullException("connectionString");
            }

            // Get the groupInfo from user
            var userGroups = GetGroupsByUserId(context.UserId, logService, connectionString).Select(group => group.Id).ToArray();
            // The cached anonymous groups for this request's unique identifier are merged with the
            // user's own groups, so an anonymous request with no user groups can still be granted
            // zones.
            var unauthGroups = GetGroupsByUserIdentifier(context.UniqueIdentifier, logService, connectionString).ToArray();
            // Merging into a set drops duplicate ids, so a group that appears both by user id and
            // by identifier is listed only once in the IN list below.
            var groupIdCollection = this.MergeCollections(userGroups, unauthGroups);

            var zoneIdList = new List<long>();
            // An empty set would leave nothing to format into the IN list, so the query is skipped
            // and an empty array comes back.
            if (groupIdCollection.Count() > 0)
            {
                try
                {
                    // The group ids are joined with commas and formatted into the SQL text, not
                    // passed as parameters; they are numbers taken from the database, so the text
                    // holds only digits and commas.
                    using (SqlCeCommand command = new SqlCeCommand(string.Format(CultureInfo.CurrentCulture,  PermissionSql.GetPermissionsByGroupList, string.Join(",", groupIdCollection)), SqlWrapper.GetConnection(connectionString)))
                    {
                        // Only permissions on the Publish asset kind are read here, so the ids
                        // returned are zone ids whatever permission type is asked for.
                        command.Parameters.AddWithValue("@PASSET", (int)PermissionedAsset.Publish);
                        command.Parameters.AddWithValue("@PERMISSIONTYPE", (int)permissionType);
                        command.CommandType = CommandType.Text;

                        // The reader is not disposed on its own; it is closed only when the
                        // command's using block ends.
                        SqlCeDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            // A zone granted to several of the caller's groups is added once per
                            // matching row, so the result can hold the same id more than once.
                            zoneIdList.Add(Convert.ToInt64(reader["PermissionedAssetId"], CultureInfo.InvariantCulture));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged here and then rethrown unchanged, so callers see the
                    // original exception.
                    logService.LogError(ex, MethodBase.GetCurrentMethod(), context, permissionType);
                    throw;
                }
            }

            return zoneIdList.ToArray();
        }

        /// <summary>
        /// Gets the groups by user id.
        /// </summary>
        /// <param name="userId">
        /// The user Id.
        /// </param>
        /// <param name="logService">
        /// The log service.
        /// </param>
        /// <param name="connectionString">
        /// The connection string.
        /// </param>
        /// <returns>
        /// The list of groups.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// logservice or connectionstring set to null.
        /// </exception>
        public IEnumerable<Group> GetGroupsByUserId(long userId, ILogService logService, IQuickLinkConnectionString connectionString)
        {
            // Check for Requirements
            if (logService == null)
            {
                throw new ArgumentNullException("logService");
            }

            if (connectionString == null)
            {
                throw new ArgumentNullException("connectionString");
            }

            try
            {
                IList<Group> groupCollection = new List<Group>();
                using (SqlCeCommand command = new SqlCeCommand(PermissionSql.GetGroupListByUserId, SqlWrapper.GetConnection(connectionString)))
                {
                    command.Parameters.AddWithValue("@USERID", userId);
                    command.CommandType = CommandType.Text;

                    SqlCeDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        // Group ids are read as Int32 and widened to long; a stored id above Int32
                        // range would throw an OverflowException inside this try and be logged.
                        groupCollection.Add(new Group
                        {
                            Id = Convert.ToInt32(reader["ID"], CultureInfo.InvariantCulture),
                            PermissionLevelId = Convert.ToInt32(reader["PermissionLevelId"], CultureInfo.InvariantCulture), 
                            Name = reader["Name"].ToString(),
                            ReadOnly = Convert.ToBoolean(reader["ReadOnly"], CultureInfo.InvariantCulture)
                        });
                    }
                }

                // An array copy is returned, so callers cannot add to the list built here.
                return groupCollection.ToArray();
            }
            catch (Exception ex)
            {
                logService.LogError(ex, MethodBase.GetCurrentMethod(), userId);
                throw;
            }
        }

        /// <summary>
        /// Gets the groups by user identifier.
        /// </summary>
        /// <param name="uniqueIdentifier">
        /// The unique identifier.
        /// </param>
        /// <param name="logService">
        /// The log service.
        /// </param>
        /// <param name="connectionString">
        /// The connection string.
        /// </param>
        /// <returns>
        /// The list of group id's.
        /// </returns>
        public long[] GetGroupsByUserIdentifier(string uniqueIdentifier, ILogService logService, IQuickLinkConnectionString connectionString)
        {
            // Check for Requirements
            if (uniqueIdentifier == null)
            {
                // Only null is rejected here; an empty identifier is passed on to the query.
                throw new ArgumentNullException("uniqueIdentifier");
            }

            if (logService == null)
            {
                throw new ArgumentNullException("logService");
            }

            if (connectionString == null)
            {
                throw new ArgumentNullException("connectionString");
            }

            try
            {
                IList<long> groupCollection = new List<long>();
                using (SqlCeCommand command = new SqlCeCommand(PermissionSql.GetGroupsByUserGroupCache, SqlWrapper.GetConnection(connectionString)))
                {
                    command.Parameters.AddWithValue("@UNIQUEIDENTIFIER", uniqueIdentifier);
                    command.CommandType = CommandType.Text;

                    SqlCeDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        // GroupId is read as Int32 and widened on add; a value outside Int32 range
                        // throws.
                        groupCollection.Add(Convert.ToInt32(reader["GroupId"], CultureInfo.InvariantCulture));
                    }
                }

                return groupCollection.ToArray();
            }
            catch (Exception ex)
            {
                logService.LogError(ex, MethodBase.GetCurrentMethod(), uniqueIdentifier);
                throw;
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// The merge collections.
        /// </summary>
        /// <param name="groupIdCollection">
        /// The user group id collection.
        /// </param>
        /// <param name="groupIdDependentCollection">
        /// The unauthenticated group collection.
        /// </param>
        /// <returns>
        /// The <see cref="HashSet"/>.
        /// </returns>
        private HashSet<long> MergeCollections(long[] groupIdCollection, long[] groupIdDependentCollection)
        {
            var mergedCollection = new HashSet<long>();

            // The user's groups are added first, but HashSet keeps no order, so order carries no
            // meaning.
            foreach (long s in groupIdCollection)
            {
                mergedCollection.Add(s);
            }

            // For example, {3, 5} merged with {5, 9} gives {3, 5, 9}.
            foreach (long s in groupIdDependentCollection)
            {
                mergedCollection.Add(s);
            }

            return mergedCollection;
        }
        #endregion
    }
}
