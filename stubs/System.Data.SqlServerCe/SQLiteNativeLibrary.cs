// Stand-in for System.Data.SqlServerCe (SQL Server Compact 4.0, not served by any registry): hosts that
// shadow-copy assemblies (the xunit runner, ASP.NET) load System.Data.SQLite.dll from a copy, where
// Mono does not find its native library; it is put beside that copy from the folder the provider was
// copied from.
using System.Data.SQLite;
using System.IO;

namespace System.Data.SqlServerCe
{
    internal static class SQLiteNativeLibrary
    {
        private const string FileName = "libe_sqlite3.so";
        private static readonly object Sync = new object();
        private static bool _placed;

        internal static void EnsurePlaced()
        {
            lock (Sync)
            {
                if (_placed)
                {
                    return;
                }

                var provider = typeof(SQLiteConnection).Assembly;
                string loadedFrom = Path.GetDirectoryName(provider.Location);
                string copiedFrom = Path.GetDirectoryName(new Uri(provider.CodeBase).LocalPath);
                string target = Path.Combine(loadedFrom, FileName);
                string source = Path.Combine(copiedFrom, FileName);
                if (!File.Exists(target) && File.Exists(source))
                {
                    try
                    {
                        File.Copy(source, target);
                    }
                    catch (IOException)
                    {
                        // Another process placed it first.
                    }
                }

                _placed = true;
            }
        }
    }
}
