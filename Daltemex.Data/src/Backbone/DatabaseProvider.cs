/*
 * Reads and writes the data server's DataFolders and DataItems tables over a connection that the
 * caller supplies and this class opens when needed. EnsureTables probes each table and creates any
 * that is missing. The two Load methods read every row, ordered by Id, into DataFolder and
 * DataItem objects, turning NULL columns into 0, an empty string or DateTime.MinValue. Every
 * statement goes through Command, which opens the connection and attaches the current transaction.
 * As a result, writes made between BeginUpdate and the disposal of its scope share one
 * transaction. Parameters are passed as alternating name and value pairs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Daltemex.BackboneShared;

namespace Daltemex.Backbone
{
    /// <summary>
    /// The data server's tables of folders and items, read and written over an open connection
    /// (the embedded SQLite file or SQL Server); the statements are the same for both. Values
    /// go in as parameters.
    /// </summary>
    public class DatabaseProvider
    {
        /// <summary>
        /// The order of these columns fixes the reader indexes in LoadDataFolders: for example,
        /// indexes 17 to 21 are the five Crc columns. Adding a column means changing this list and
        /// the DataFolder constructor call together.
        /// </summary>
        private const string FolderColumns = "Id, Name, Guid, Parent, Sid, Path, OriginMachineName, OriginQueueName, BackboneId, ParentValue, InstallPath, "
            + "ValueList, ChildList, SystemMetaData, UserMetaData, ParentGuid, IdType, CrcName, CrcValueList, CrcChildList, CrcSystemMetaData, CrcUserMetaData";

        /// <summary>
        /// The order of these columns fixes the reader indexes in LoadDataItems: index 6 is
        /// LastChangeToValue, which is read as a DateTime, and indexes 16 to 19 are the Crc
        /// columns.
        /// </summary>
        private const string ItemColumns = "Id, DataFolderId, DataType, Name, Value, Owner, LastChangeToValue, Guid, BackboneId, DataFolderGuid, "
            + "OriginMachineName, OriginQueueName, SmartTagName, SystemMetaData, UserMetaData, IdType, CrcName, CrcValue, CrcSystemMetaData, CrcUserMetaData";

        /// <summary>
        /// The Crc columns are signed BIGINT, and Crc reads them back as ulong by reinterpreting
        /// the bits.
        /// </summary>
        private const string CreateFolders = "CREATE TABLE DataFolders (Id INTEGER NOT NULL PRIMARY KEY, Name NVARCHAR(400), Guid NVARCHAR(64), Parent INTEGER, "
            + "Sid NVARCHAR(400), Path NVARCHAR(4000), OriginMachineName NVARCHAR(400), OriginQueueName NVARCHAR(400), BackboneId INTEGER, ParentValue NVARCHAR(400), "
            + "InstallPath NVARCHAR(4000), ValueList NTEXT, ChildList NTEXT, SystemMetaData NTEXT, UserMetaData NTEXT, ParentGuid NVARCHAR(64), IdType INTEGER, "
            + "CrcName BIGINT, CrcValueList BIGINT, CrcChildList BIGINT, CrcSystemMetaData BIGINT, CrcUserMetaData BIGINT)";

        private const string CreateItems = "CREATE TABLE DataItems (Id INTEGER NOT NULL PRIMARY KEY, DataFolderId INTEGER, DataType INTEGER, Name NVARCHAR(400), "
            + "Value NTEXT, Owner NVARCHAR(400), LastChangeToValue DATETIME, Guid NVARCHAR(64), BackboneId INTEGER, DataFolderGuid NVARCHAR(64), "
            + "OriginMachineName NVARCHAR(400), OriginQueueName NVARCHAR(400), SmartTagName NVARCHAR(400), SystemMetaData NTEXT, UserMetaData NTEXT, IdType INTEGER, "
            + "CrcName BIGINT, CrcValue BIGINT, CrcSystemMetaData BIGINT, CrcUserMetaData BIGINT)";

        /// <summary>
        /// Set by BeginUpdate and cleared by UpdateScope.Dispose; while it is set, every command
        /// built by Command enlists in it. The field holds one transaction at a time.
        /// </summary>
        private DbTransaction _Transaction;

        public DatabaseProvider(DbConnection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            Connection = connection;
        }

        public DbConnection Connection { get; private set; }

        /// <summary>Opens the connection if needed and creates the two tables where they are missing.</summary>
        public void EnsureTables()
        {
            // TableExists reports a table as missing whenever its probe query throws a
            // DbException.
            if (!TableExists("DataFolders"))
            {
                Execute(CreateFolders);
            }
            if (!TableExists("DataItems"))
            {
                Execute(CreateItems);
            }
        }

        public List<IDataFolder> LoadDataFolders()
        {
            var folders = new List<IDataFolder>();
            using (var command = Command("SELECT " + FolderColumns + " FROM DataFolders ORDER BY Id"))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    folders.Add(new DataFolder(Int(reader, 0), Text(reader, 1), Text(reader, 2), Int(reader, 3), Text(reader, 4), Text(reader, 5), Text(reader, 6),
                        Text(reader, 7), Int(reader, 8), Text(reader, 9), Text(reader, 10), Text(reader, 11), Text(reader, 12), Text(reader, 13), Text(reader, 14),
                        Text(reader, 15), Int(reader, 16), Crc(reader, 17), Crc(reader, 18), Crc(reader, 19), Crc(reader, 20), Crc(reader, 21)));
                }
            }
            return folders;
        }

        public List<IDataItem> LoadDataItems()
        {
            var items = new List<IDataItem>();
            using (var command = Command("SELECT " + ItemColumns + " FROM DataItems ORDER BY Id"))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // A NULL change time is read as DateTime.MinValue rather than failing in
                    // GetDateTime.
                    var changed = reader.IsDBNull(6) ? DateTime.MinValue : reader.GetDateTime(6);
                    items.Add(new DataItem(Int(reader, 0), Int(reader, 1), Int(reader, 2), Text(reader, 3), Text(reader, 4), Text(reader, 5), changed,
                        Text(reader, 7), Int(reader, 8), Text(reader, 9), Text(reader, 10), Text(reader, 11), Text(reader, 12), Text(reader, 13), Text(reader, 14),
                        Int(reader, 15), Crc(reader, 16), Crc(reader, 17), Crc(reader, 18), Crc(reader, 19)));
                }
            }
            return items;
        }

        /// <summary>Writes the item's value (and the time it changed) to its row.</summary>
        public void ModifyDataItemValueDatabase(IDataItem item)
        {
            // The item is stamped with the local time before the write, so the object in memory
            // and its row carry the same time.
            item.LastChangeToValue = DateTime.Now;
            Execute("UPDATE DataItems SET Value = @Value, LastChangeToValue = @Changed WHERE Id = @Id", "@Value", item.Value, "@Changed", item.LastChangeToValue, "@Id", item.Id);
        }

        /// <summary>Writes the folder's lists of item ids and child folder ids to its row.</summary>
        public void ModifyDataFolderListsDatabase(IDataFolder folder)
        {
            Execute("UPDATE DataFolders SET ValueList = @ValueList, ChildList = @ChildList WHERE Id = @Id", "@ValueList", folder.ValueList, "@ChildList", folder.ChildList, "@Id", folder.Id);
        }

        public void DeleteDataItemDatabase(IDataItem item)
        {
            Execute("DELETE FROM DataItems WHERE Id = @Id", "@Id", item.Id);
        }

        public void DeleteDataFolderDatabase(IDataFolder folder)
        {
            Execute("DELETE FROM DataFolders WHERE Id = @Id", "@Id", folder.Id);
        }

        /// <summary>Runs the following writes in one transaction, committed when the scope is disposed.</summary>
        public IDisposable BeginUpdate()
        {
            // The connection must be open before a transaction can begin on it.
            Open();
            _Transaction = Connection.BeginTransaction();
            return new UpdateScope(this);
        }

        private bool TableExists(string table)
        {
            try
            {
                // The probe discards its count; only whether the statement fails matters. The
                // table name is concatenated into the SQL, and the only callers pass the two
                // constant names.
                using (var command = Command("SELECT COUNT(*) FROM " + table))
                {
                    command.ExecuteScalar();
                }
                return true;
            }
            catch (DbException)
            {
                return false;
            }
        }

        private void Open()
        {
            if (Connection.State != ConnectionState.Open)
            {
                Connection.Open();
            }
        }

        private DbCommand Command(string sql, params object[] parameters)
        {
            Open();
            var command = Connection.CreateCommand();
            command.CommandText = sql;
            // Outside an update scope this is null, so the command runs on its own without a
            // transaction.
            command.Transaction = _Transaction;
            // Parameters arrive as name and value pairs: ("@Id", 5) gives one parameter. The i + 1
            // < Length test skips a trailing name that has no value.
            for (int i = 0; i + 1 < parameters.Length; i += 2)
            {
                var parameter = command.CreateParameter();
                parameter.ParameterName = (string)parameters[i];
                // A null value is sent as DBNull.Value, so columns such as Value or ValueList are
                // stored as NULL.
                parameter.Value = parameters[i + 1] ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }
            return command;
        }

        private void Execute(string sql, params object[] parameters)
        {
            using (var command = Command(sql, parameters))
            {
                command.ExecuteNonQuery();
            }
        }

        private static int Int(IDataRecord reader, int i)
        {
            // Convert.ToInt32 accepts whatever numeric type the provider returns, such as Int64,
            // and narrows it to int.
            return reader.IsDBNull(i) ? 0 : Convert.ToInt32(reader.GetValue(i));
        }

        private static string Text(IDataRecord reader, int i)
        {
            return reader.IsDBNull(i) ? string.Empty : Convert.ToString(reader.GetValue(i));
        }

        private static ulong Crc(IDataRecord reader, int i)
        {
            // The unchecked cast keeps the bits, so a stored -1 reads as 18446744073709551615.
            return reader.IsDBNull(i) ? 0UL : unchecked((ulong)Convert.ToInt64(reader.GetValue(i)));
        }

        private sealed class UpdateScope : IDisposable
        {
            private readonly DatabaseProvider _Provider;

            public UpdateScope(DatabaseProvider provider)
            {
                _Provider = provider;
            }

            public void Dispose()
            {
                // The field is cleared before Commit, so later commands run without this
                // transaction even if Commit throws.
                var transaction = _Provider._Transaction;
                _Provider._Transaction = null;
                if (transaction != null)
                {
                    // Disposing the scope commits everything written since BeginUpdate; this class
                    // has no rollback path.
                    transaction.Commit();
                    transaction.Dispose();
                }
            }
        }
    }
}
