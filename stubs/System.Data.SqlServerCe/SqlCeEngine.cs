// Stand-in for System.Data.SqlServerCe (SQL Server Compact 4.0, not served by any registry): creates
// the database file named by a connection string, as an empty SQLite database.
using System.Data.SQLite;
using System.IO;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeEngine : IDisposable
    {
        public SqlCeEngine()
        {
        }

        public SqlCeEngine(string connectionString)
        {
            LocalConnectionString = connectionString;
        }

        public string LocalConnectionString { get; set; }

        public void CreateDatabase()
        {
            string path = SqlCeConnection.ResolvePath(SqlCeConnection.GetDataSource(LocalConnectionString));
            if (File.Exists(path))
            {
                throw new SqlCeException("File already exists. Try using a different database name. [ File name = " + path + " ]");
            }

            SQLiteNativeLibrary.EnsurePlaced();
            SQLiteConnection.CreateFile(path);
        }

        public void Dispose()
        {
        }
    }
}
