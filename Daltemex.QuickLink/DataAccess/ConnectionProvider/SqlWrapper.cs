/*
 * Keeps one shared SQL Server Compact connection per connection key in a static dictionary and
 * hands it out open. GetConnection creates and caches a connection only when the database file it
 * names exists, and reopens a cached one found closed. The Close overloads dispose open
 * connections and remove their entries. Every method locks the same dictionary, so calls from
 * different threads run one at a time. Defining CODE_ANALYSIS keeps the SuppressMessage attribute
 * in the compiled code.
 */
#define CODE_ANALYSIS

using System.Data.SqlServerCe;
using System.Diagnostics.CodeAnalysis;
using System.IO;

using System;
using System.Collections.Generic;

using Daltemex.QuickLink.ConnectionStrings;


namespace Daltemex.QuickLink.DataAccess.ConnectionProvider
{
    public static class SqlWrapper
    {
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public static SqlCeConnection GetConnection(IQuickLinkConnectionString connectionInformation)
        {
            lock (_connectionDictionary)
            {
                SqlCeConnection connection = null;

                if (connectionInformation == null)
                    throw new ArgumentNullException("connectionInformation");

                // When the key is absent, TryGetValue leaves connection null, so the creation
                // branch runs.
                _connectionDictionary.TryGetValue(connectionInformation.ConnectionKey, out connection);

                if (connection == null)
                {
                    SqlCeConnection tempConnection = new SqlCeConnection(connectionInformation.GetConnectionString());

                    string dataBase = tempConnection.Database;
                    // The |DataDirectory| token is replaced by App_Data under the application base
                    // directory. For example, with a base of C:\app and a Database of
                    // |DataDirectory|\db.sdf, the path becomes C:\app\App_Data\db.sdf; any other
                    // Database value is used as given.
                    string physicalPath = AppDomain.CurrentDomain.BaseDirectory;
                    if (dataBase.Contains("|DataDirectory|"))
                        physicalPath = physicalPath + dataBase.Replace("|DataDirectory|", "\\App_Data");
                    else
                        physicalPath = dataBase;

                    // If the file is missing, nothing is cached and connection stays null, so the
                    // caller receives null.
                    if (File.Exists(physicalPath))
                    {
                        connection = tempConnection;
                        connection.Open();

                        // A closed cached connection is reopened only when its resolved Database
                        // path exists as a file.
                        if (!_connectionDictionary.ContainsKey(connectionInformation.ConnectionKey))
                            _connectionDictionary.Add(connectionInformation.ConnectionKey, connection);
                    }
                }
                else if (connection.State == System.Data.ConnectionState.Closed && File.Exists(connection.Database.Contains("|DataDirectory|") ? AppDomain.CurrentDomain.BaseDirectory + connection.Database.Replace("|DataDirectory|", "\\App_Data") : connection.Database))
                    connection.Open();

                // The returned connection is the shared cached instance.
                return connection;
            }
        }


        public static void Close()
        {
            lock (_connectionDictionary)
            {
                foreach (var entry in _connectionDictionary)
                {
                    SqlCeConnection connection = entry.Value;

                    if (connection.State != System.Data.ConnectionState.Closed)
                        connection.Dispose();

                    connection = null;
                }

                _connectionDictionary.Clear();
            }
        }


        public static void Close(string key)
        {
            lock (_connectionDictionary)
            {
                SqlCeConnection connection = null;

                _connectionDictionary.TryGetValue(key, out connection);

                if (connection != null)
                {
                    // A cached connection that is already closed is not disposed here, but its
                    // entry is still removed below.
                    if (connection.State != System.Data.ConnectionState.Closed)
                    {
                        connection.Dispose();
                        connection = null;
                    }
                }

                // Remove does nothing when the key is absent.
                _connectionDictionary.Remove(key);
            }
        }


        /// <summary>
        /// This dictionary is also the lock object for every method in the class.
        /// </summary>
        private static readonly IDictionary<string, SqlCeConnection> _connectionDictionary = new Dictionary<string, SqlCeConnection>();

       
    }
}
