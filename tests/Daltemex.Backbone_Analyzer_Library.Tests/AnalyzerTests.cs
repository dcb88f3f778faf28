/*
 * Builds a fresh database file per test through TelvidorDataSQLite, then writes broken folder and
 * item rows into it with raw SQL. BackboneSQLiteConnection reads the rows and Analyzer reports
 * errors by code. Repairer is called in a loop with a fresh analysis after each pass until it
 * returns false. A new connection then rereads the file to prove the repairs were written. Other
 * tests cover the relative cache form of file values, a file that is not a database, and an
 * unreachable server.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Daltemex.Backbone;
using Daltemex.Backbone.Common;
using Daltemex.Backbone_Analyzer_Library;
using Xunit;

/// <summary>
/// The analyser on a data server database file (SQLite, as TelvidorDataSQLite creates it): it
/// reads the folders and items, finds broken links, and the repair loop the wizard runs makes
/// the file sound again.
/// </summary>
public class AnalyzerTests : IDisposable
{
    private readonly string _Folder = Path.Combine(Path.GetTempPath(), "analyzer-" + Guid.NewGuid().ToString("N"));
    private readonly string _File;

    public AnalyzerTests()
    {
        Directory.CreateDirectory(_Folder);
        _File = Path.Combine(_Folder, "Backbone.db");
        // Opening the local store produces Backbone.db with the tables the inserts use. It is
        // disposed at once so only the tests' own connections touch the file.
        using (var data = new TelvidorDataSQLite(false, DatabaseTypeEnum.LocalSqlCe, "", "", "", _Folder, "Backbone.db", 0, true, false, new TelvidorBackboneCommon(), false))
        {
            data.Open();
        }
    }

    public void Dispose()
    {
        // Pooled SQLite connections can keep the file open, so they are cleared before the folder
        // is deleted.
        SQLiteConnection.ClearAllPools();
        Directory.Delete(_Folder, true);
    }

    private void Sql(string sql)
    {
        using (var connection = new SQLiteConnection("Data Source=" + _File))
        {
            connection.Open();
            using (var command = new SQLiteCommand(sql, connection))
            {
                command.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// ValueList and ChildList hold semicolon-separated ids of the folder's items and child
    /// folders.
    /// </summary>
    private void Folder(int id, string name, int parent, string valueList, string childList)
    {
        Sql(string.Format("INSERT INTO DataFolders (Id, Name, Guid, Parent, ValueList, ChildList) VALUES ({0}, '{1}', '{2}', {3}, '{4}', '{5}')", id, name, Guid.NewGuid(), parent, valueList, childList));
    }

    private void Item(int id, int folder, int type, string name, string value)
    {
        Sql(string.Format("INSERT INTO DataItems (Id, DataFolderId, DataType, Name, Value, Guid) VALUES ({0}, {1}, {2}, '{3}', '{4}', '{5}')", id, folder, type, name, value, Guid.NewGuid()));
    }

    [Fact]
    public void BrokenRowsAreFoundAndRepairedInTheFile()
    {
        // The rows below hold five errors. Root lists child 9, which does not exist, and Data
        // lists item 12, which does not exist. Item 11 moves to missing folder 7, so it is both
        // orphaned and a wrong entry in Data's list. Item 13 lies in Data but is missing from its
        // list.
        Folder(1, "Root", 0, "", "2;9");
        Folder(2, "Data", 1, "10;11;12", "");
        Item(10, 2, 1, "Title", "Hello");
        Item(11, 2, 1, "Orphan", "x");
        Sql("UPDATE DataItems SET DataFolderId = 7 WHERE Id = 11");
        Item(13, 2, 1, "Unlisted", "y");

        using (var connection = new BackboneSQLiteConnection(_File))
        {
            connection.Read();
            var analyzer = new Analyzer();
            analyzer.Analyze(connection.Folders, connection.Items);
            var codes = analyzer.Errors.Select(e => e.Code).OrderBy(c => c).ToArray();
            Assert.Equal(new[] { ErrorCode.ItemFolderMissing, ErrorCode.ItemNotInValueList, ErrorCode.ValueListEntryInvalid, ErrorCode.ValueListEntryInvalid, ErrorCode.ChildListEntryInvalid }, codes);
            Assert.Contains("belongs to folder 7", ErrorWriter.GetErrorDisplayText(analyzer.Errors.First(e => e.Code == ErrorCode.ItemFolderMissing)));

            var repairer = new Repairer(connection);
            // The loop re-analyses after every pass that returns true and stops when Repair
            // returns false, at which point no errors may be left.
            while (repairer.Repair(analyzer.Errors, false))
            {
                analyzer.Analyze(connection.Folders, connection.Items);
            }
            Assert.Empty(analyzer.Errors);
            Assert.Equal(5, repairer.FixedErrors.Count);
        }

        using (var reread = new BackboneSQLiteConnection(_File))
        {
            reread.Read();
            // Item 11 is deleted, 13 is kept and now listed, and the missing ids 12 and 9 are
            // dropped from the lists.
            Assert.Equal(new[] { 10, 13 }, reread.Items.Select(i => i.Id).ToArray());
            Assert.Equal("10;13", reread.Folders.Single(f => f.Id == 2).ValueList);
            Assert.Equal("2", reread.Folders.Single(f => f.Id == 1).ChildList);
            var analyzer = new Analyzer();
            analyzer.Analyze(reread.Folders, reread.Items);
            Assert.Empty(analyzer.Errors);
        }
    }

    [Fact]
    public void AFolderWithoutParentIsRemovedWithWhatItHolds()
    {
        Folder(1, "Root", 0, "", "");
        // Folder 5 points at parent 4, which does not exist. Its child folder and item are not
        // reported on their own, only the missing parent.
        Folder(5, "Lost", 4, "20", "6");
        Folder(6, "LostChild", 5, "", "");
        Item(20, 5, 1, "Inside", "z");

        using (var connection = new BackboneSQLiteConnection(_File))
        {
            connection.Read();
            var analyzer = new Analyzer();
            analyzer.Analyze(connection.Folders, connection.Items);
            Assert.Equal(new[] { ErrorCode.FolderParentMissing }, analyzer.Errors.Select(e => e.Code).ToArray());

            var repairer = new Repairer(connection);
            // With true as the second argument, Repair returns false and the reread still finds
            // all three folders.
            Assert.False(repairer.Repair(analyzer.Errors, true));
            connection.Read();
            Assert.Equal(3, connection.Folders.Count);

            while (repairer.Repair(analyzer.Errors, false))
            {
                analyzer.Analyze(connection.Folders, connection.Items);
            }
            connection.Read();
            // The parentless folder is removed together with its child folder and its item.
            Assert.Equal(new[] { 1 }, connection.Folders.Select(f => f.Id).ToArray());
            Assert.Empty(connection.Items);
        }
    }

    [Fact]
    public void FileItemsWithFullPathsGetTheRelativeCacheForm()
    {
        // Only the type 5 item holding a full path under a Cache folder should change. The already
        // relative type 5 value and the type 1 path stay as they are.
        Folder(1, "Root", 0, "30;31;32", "");
        Item(30, 1, 5, "Logo", @"C:\ProgramData\Daltemex\Moxie\Cache\logo.png");
        Item(31, 1, 5, "Clip", "Cache|clip.mp4");
        Item(32, 1, 1, "Note", @"C:\not\a\file\item.txt");

        using (var connection = new BackboneSQLiteConnection(_File))
        {
            connection.Read();
            // Only the items whose value was rewritten are returned, and writing them back is left
            // to the caller.
            var changed = new Analyzer().UpdateRelativePathsFiles(connection.Items);
            Assert.Equal(new[] { 30 }, changed.Select(i => i.Id).ToArray());
            using (connection.BeginUpdate())
            {
                connection.UpdateRecord(changed[0]);
            }
        }
        // Values are read back through the data layer rather than the analyser's connection.
        using (var data = new TelvidorDataSQLite(false, DatabaseTypeEnum.LocalSqlCe, "", "", "", _Folder, "Backbone.db", 0, true, false, new TelvidorBackboneCommon(), false))
        {
            var values = data.GetAllDataItemValues(new RequesterArgs(true)).ToDictionary(i => i.Id, i => i.Value);
            Assert.Equal("Cache|logo.png", values[30]);
            Assert.Equal("Cache|clip.mp4", values[31]);
            Assert.Equal(@"C:\not\a\file\item.txt", values[32]);
        }
    }

    [Fact]
    public void AFileThatIsNoDatabaseIsReportedAndAnUnreachableServerFailsItsTest()
    {
        File.WriteAllText(_File, "not a database");
        // Pools are cleared so no connection left from the constructor still refers to the
        // overwritten file.
        SQLiteConnection.ClearAllPools();
        using (var connection = new BackboneSQLiteConnection(_File))
        {
            Assert.ThrowsAny<SQLiteException>(() => connection.Read());
        }
        var server = new TelvidorDataSQLite(false, DatabaseTypeEnum.MSSQL, "sa", "pw", "127.0.0.1", "Moxie_Database", 1, true, false, new TelvidorBackboneCommon());
        // TestData reports an unreachable server as false instead of throwing.
        Assert.False(server.TestData());
    }
}
