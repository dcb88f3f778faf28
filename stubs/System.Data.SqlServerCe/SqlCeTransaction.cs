// Stand-in for System.Data.SqlServerCe (SQL Server Compact 4.0, not served by any registry): a
// transaction on a SqlCeConnection, carried by a SQLite transaction.
using System.Data.Common;
using System.Data.SQLite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeTransaction : DbTransaction
    {
        private readonly SqlCeConnection _connection;
        private readonly IsolationLevel _isolationLevel;

        internal SqlCeTransaction(SqlCeConnection connection, SQLiteTransaction transaction, IsolationLevel isolationLevel)
        {
            _connection = connection;
            _isolationLevel = isolationLevel;
            Inner = transaction;
        }

        internal SQLiteTransaction Inner { get; private set; }

        public new SqlCeConnection Connection
        {
            get { return _connection; }
        }

        protected override DbConnection DbConnection
        {
            get { return _connection; }
        }

        public override IsolationLevel IsolationLevel
        {
            get { return _isolationLevel; }
        }

        public override void Commit()
        {
            Inner.Commit();
        }

        public override void Rollback()
        {
            Inner.Rollback();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Inner.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
