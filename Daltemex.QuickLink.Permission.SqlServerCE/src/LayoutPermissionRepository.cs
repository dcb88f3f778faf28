namespace Daltemex.QuickLink.Permission.SqlServerCE
{
    using System;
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
    using System.Collections.Generic;

    /// <summary>
    /// The layout permission repository.
    /// </summary>
    public class LayoutPermissionRepository : BaseRepository, ILayoutPermissionRepository
    {
        #region Member Variables
        /// <summary>
        /// The log service.
        /// </summary>
        private ILogService _logService;

        /// <summary>
        /// The connection string
        /// </summary>
        private IQuickLinkConnectionString _connectionString;
        #endregion

        #region Constuctor
        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutPermissionRepository"/> class.
        /// </summary>
        /// <param name="logService">
        /// The log service.
        /// </param>
        /// <param name="connectionString">
        /// The connection string.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// the connectionstring or log service has been set to null.
        /// </exception>
        public LayoutPermissionRepository(ILogService logService, IQuickLinkConnectionString connectionString)
        {
            // Check for Requirements
            if (connectionString == null)
            {
                throw new ArgumentNullException("connectionString");
            }

            if (logService == null)
            {
                throw new ArgumentNullException("logService");
            }

            _logService = logService;
            _connectionString = connectionString;
        }
        #endregion

        #region ILayoutPermissionRepository Members
        /// <summary>
        /// Gets the permissioned layout ids by group list.
        /// </summary>
        /// <returns>
        /// The <see cref="long[]"/>.
        /// </returns>
        public long[] GetPermissionedLayoutsByGroupList(IRequestContext context)
        {
            // Check for Requirements
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Layouts are found through Publish zones only, so the caller's group permission
            // decides which layouts come back.
            var zoneIdList = GetPermissionedZonesByGroupList(context, GroupPermissionType.Publish, _logService, _connectionString);
            var layoutIdList = new List<long>();
            // When no zones are permitted, the layout query is skipped, because an empty IN list
            // would not be valid SQL.
            if (zoneIdList.Length > 0)
            {
                try
                {
                    // The zone ids are formatted into the SQL text as comma-separated numbers;
                    // duplicate zone ids from the base query do no harm inside an IN list.
                    using (SqlCeCommand command = new SqlCeCommand(string.Format(CultureInfo.CurrentCulture, PermissionSql.GetLayoutsIdBasedOnZoneList, string.Join(",", zoneIdList)), SqlWrapper.GetConnection(_connectionString)))
                    {
                        command.CommandType = CommandType.Text;

                        SqlCeDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            // A layout tied to several permitted zones may appear more than once,
                            // depending on how the query joins them.
                            layoutIdList.Add(Convert.ToInt64(reader["Id"], CultureInfo.InvariantCulture));
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logService.LogError(ex, MethodBase.GetCurrentMethod(), context);
                    throw;
                }
            }

            return layoutIdList.ToArray();
        }

        /// <summary>
        /// We take a required IRequestContext in case we have different logic for different types/roles in the future.
        /// </summary>
        /// <param name="context">Current user request context</param>
        /// <returns>array of Layout ids which belong to a Zone with its All Editors can Approve feature set</returns>
        public long[] GetPermissionedLayoutsByZoneAllEditorsApproveOverride(IRequestContext context)
        {
            // Check for Requirements
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            // Unlike the zone override, no permission-level check is made here, so any non-null
            // context gets the override layouts.
            var allEditorsCanApproveLayouts = new List<long>();
            try
            {
                // This parameterless query returns layouts of every zone that has the
                // all-editors-can-approve feature set, whoever the caller is.
                using (var command = new SqlCeCommand(PermissionSql.GetAllLayoutsIdBasedOnZonesCanAllEditorsApprove, SqlWrapper.GetConnection(_connectionString)))
                {
                    command.CommandType = CommandType.Text;
                    SqlCeDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        allEditorsCanApproveLayouts.Add(Convert.ToInt64(reader["Id"], CultureInfo.InvariantCulture));
                    }
                }
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), context);
                throw;
            }

            return allEditorsCanApproveLayouts.ToArray();
        }

        #endregion
    }
}
