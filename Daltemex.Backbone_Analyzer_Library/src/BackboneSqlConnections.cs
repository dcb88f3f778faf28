using System;
using System.Collections.Generic;
using System.IO;
using Daltemex.Backbone;
using Daltemex.Backbone.Common;
using Daltemex.BackboneShared;

namespace Daltemex.Backbone_Analyzer_Library
{
    /// <summary>The analyser's access to the records of a data server database.</summary>
    public interface IBackboneSqlConnection : IDisposable
    {
        /// <summary>The folders of the last Read, kept in step with deletions.</summary>
        List<IDataFolder> Folders { get; }

        /// <summary>The items of the last Read, kept in step with deletions.</summary>
        List<IDataItem> Items { get; }

        /// <summary>Reads every folder and item.</summary>
        void Read();

        /// <summary>Starts a transaction for the following writes, committed when the result is disposed.</summary>
        IDisposable BeginUpdate();

        /// <summary>Writes the item's value.</summary>
        void UpdateRecord(IDataItem item);

        /// <summary>Writes the folder's lists of items and child folders.</summary>
        void UpdateRecord(IDataFolder folder);

        void DeleteRecord(IDataItem item);

        void DeleteRecord(IDataFolder folder);
    }

    /// <summary>The records of a database opened through the data engine.</summary>
    public abstract class BackboneDataConnection : IBackboneSqlConnection
    {
        private readonly TelvidorDataSQLite _Data;

        protected BackboneDataConnection(TelvidorDataSQLite data)
        {
            _Data = data;
            Folders = new List<IDataFolder>();
            Items = new List<IDataItem>();
        }

        public List<IDataFolder> Folders { get; private set; }

        public List<IDataItem> Items { get; private set; }

        private DatabaseProvider Provider
        {
            get { return _Data.SQLiteCache.DatabaseProvider; }
        }

        public void Read()
        {
            _Data.Open();
            Folders = Provider.LoadDataFolders();
            Items = Provider.LoadDataItems();
        }

        public IDisposable BeginUpdate()
        {
            return Provider.BeginUpdate();
        }

        public void UpdateRecord(IDataItem item)
        {
            Provider.ModifyDataItemValueDatabase(item);
        }

        public void UpdateRecord(IDataFolder folder)
        {
            Provider.ModifyDataFolderListsDatabase(folder);
        }

        public void DeleteRecord(IDataItem item)
        {
            Provider.DeleteDataItemDatabase(item);
            Items.Remove(item);
        }

        public void DeleteRecord(IDataFolder folder)
        {
            Provider.DeleteDataFolderDatabase(folder);
            Folders.Remove(folder);
        }

        public void Dispose()
        {
            _Data.Dispose();
        }
    }

    /// <summary>The embedded database file of the data server.</summary>
    public class BackboneSQLiteConnection : BackboneDataConnection
    {
        public BackboneSQLiteConnection(string databasePath)
            : base(new TelvidorDataSQLite(false, DatabaseTypeEnum.LocalSqlCe, string.Empty, string.Empty, string.Empty, Path.GetDirectoryName(TelvidorDataSQLite.LocalPath(databasePath)),
                Path.GetFileName(TelvidorDataSQLite.LocalPath(databasePath)), 0, true, false, new TelvidorBackboneCommon(), false))
        {
        }
    }

    /// <summary>A SQL Server database of the data server (SQL Server or Windows authentication).</summary>
    public class BackboneSqlServerConnection : BackboneDataConnection
    {
        public BackboneSqlServerConnection(string serverName, int serverPort, string databaseName, string username, string password, bool useWindowsAuthentication,
            bool impersonate)
            : base(new TelvidorDataSQLite(useWindowsAuthentication, DatabaseTypeEnum.MSSQL, username, password, serverName, databaseName, serverPort, true, impersonate,
                new TelvidorBackboneCommon()))
        {
        }
    }
}
