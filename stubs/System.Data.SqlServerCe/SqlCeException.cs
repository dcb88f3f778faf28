// Stand-in for System.Data.SqlServerCe (SQL Server Compact 4.0, not served by any registry): the
// error raised for a missing or already existing database file.
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    [Serializable]
    public class SqlCeException : DbException
    {
        public SqlCeException(string message)
            : base(message)
        {
        }
    }
}
