/*
 * Every repository call flows through here: Run wraps the work, while Read, Execute and Insert
 * each build a SqlCeCommand on the connection SqlWrapper returns for the stored connection string.
 * Parameters come as one flat array of alternating names and values. Read maps every row before
 * its reader closes, and Insert reads the new identity right after its statement.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Linq;
using System.Reflection;
using Daltemex.QuickLink.ConnectionStrings;
using Daltemex.QuickLink.DataAccess.ConnectionProvider;
using Daltemex.QuickLink.Logging.Interfaces;

namespace Daltemex.QuickLink.DataAccess
{
    /// <summary>
    /// Runs a repository's SQL on the shared connection of its database. Parameters are given as
    /// name/value pairs; a failure is logged with the calling method's arguments and rethrown.
    /// </summary>
    public abstract class SqlCeRepositoryBase
    {
        private readonly ILogService _logService;
        private readonly IQuickLinkConnectionString _connectionString;

        protected SqlCeRepositoryBase(ILogService logService, IQuickLinkConnectionString connectionString)
        {
            if (logService == null)
            {
                throw new ArgumentNullException("logService");
            }

            if (connectionString == null)
            {
                throw new ArgumentNullException("connectionString");
            }

            _logService = logService;
            _connectionString = connectionString;
        }

        /// <summary>
        /// The bare throw rethrows the original exception with its stack trace after logging;
        /// values are the calling method's arguments, passed along for the log.
        /// </summary>
        protected T Run<T>(Func<T> work, MethodBase method, params object[] values)
        {
            try
            {
                return work();
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, method, values);
                throw;
            }
        }

        /// <summary>
        /// Rows are copied into a list while the reader is open; returning a lazy sequence would
        /// read from a reader the using blocks have already disposed.
        /// </summary>
        protected IList<T> Read<T>(string sql, Func<SqlCeDataReader, T> map, params object[] parameters)
        {
            var result = new List<T>();
            using (var command = CreateCommand(sql, parameters))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    result.Add(map(reader));
                }
            }

            return result;
        }

        protected int Execute(string sql, params object[] parameters)
        {
            using (var command = CreateCommand(sql, parameters))
            {
                // Returns the affected-row count, which callers compare with 0.
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>Runs an INSERT and returns the identity it gave the new row.</summary>
        protected long Insert(string sql, params object[] parameters)
        {
            // One connection object is used for both commands, since @@IDENTITY reports the last
            // identity made on that connection.
            var connection = SqlWrapper.GetConnection(_connectionString);
            using (var command = new SqlCeCommand(sql, connection))
            {
                AddParameters(command, parameters);
                command.ExecuteNonQuery();
            }

            using (var command = new SqlCeCommand("SELECT @@IDENTITY", connection))
            {
                return Convert.ToInt64(command.ExecuteScalar());
            }
        }

        /// <summary>Formats ids into an IN list; an empty list matches no row.</summary>
        protected static string IdList(IEnumerable<long> ids)
        {
            // Example: {4, 2, 4} gives "4,2".
            var list = ids.Distinct().ToArray();
            return list.Length == 0 ? "NULL" : string.Join(",", list);
        }

        protected static string Text(SqlCeDataReader reader, string column)
        {
            var value = reader[column];
            return value == DBNull.Value ? null : Convert.ToString(value);
        }

        private SqlCeCommand CreateCommand(string sql, object[] parameters)
        {
            var command = new SqlCeCommand(sql, SqlWrapper.GetConnection(_connectionString));
            AddParameters(command, parameters);
            return command;
        }

        private static void AddParameters(SqlCeCommand command, object[] parameters)
        {
            // Pairs are read as name then value: ("@A", 1, "@B", null) adds @A = 1 and @B =
            // DBNull; a trailing name with no value is skipped because i + 1 must lie inside the
            // array.
            for (int i = 0; i + 1 < parameters.Length; i += 2)
            {
                command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1] ?? DBNull.Value);
            }
        }
    }
}
