/*
 * Runs the configuration wizard's database analyser against a SQLite file that the data engine
 * creates in a per-test folder. The constructor opens and closes the engine once so the file and
 * its tables exist. One test inserts folder 1, which lists items 10 and 11, and item 11, whose
 * DataFolderId 7 matches no folder. It expects AnalyzeRepair(true) to report and fix that row,
 * after which an analysis without repair finds nothing. The other test checks the exact texts
 * returned for a missing file and for an empty server name.
 */
using System;
using System.Data.SQLite;
using System.IO;
using Daltemex.Backbone;
using Daltemex.Backbone.Common;
using Xunit;

/// <summary>
/// The wizard's analyser (Utils.Analyzer) on the embedded database, a SQLite file as the data engine creates it: its
/// report, the repair loop, and the errors it answers with instead of throwing.
/// </summary>
public class AnalyzerTests : IDisposable
{
    private readonly string _Folder = Path.Combine(Path.GetTempPath(), "dsconfig-analyzer-" + Guid.NewGuid().ToString("N"));
    private readonly string _File;

    public AnalyzerTests()
    {
        Directory.CreateDirectory(_Folder);
        _File = Path.Combine(_Folder, "Backbone.db");
        using (var data = new TelvidorDataSQLite(false, DatabaseTypeEnum.LocalSqlCe, "", "", "", _Folder, "Backbone.db", 0, true, false, new TelvidorBackboneCommon(), false))
        {
            data.Open();
        }
    }

    public void Dispose()
    {
        // Pooled SQLite connections can keep the file open; clearing the pools first lets the
        // recursive delete remove the folder.
        SQLiteConnection.ClearAllPools();
        Directory.Delete(_Folder, true);
    }

    [Fact]
    public void ABrokenRowOfTheDatabaseFileIsReportedAndRepaired()
    {
        using (var connection = new SQLiteConnection("Data Source=" + _File))
        {
            connection.Open();
            using (var command = new SQLiteCommand("INSERT INTO DataFolders (Id, Name, Guid, Parent, ValueList, ChildList) VALUES (1, 'Root', 'a', 0, '10;11', ''); "
                + "INSERT INTO DataItems (Id, DataFolderId, DataType, Name, Value, Guid) VALUES (10, 1, 1, 'Title', 'Hello', 'b'), (11, 7, 1, 'Orphan', 'x', 'c')", connection))
            {
                command.ExecuteNonQuery();
            }
        }
        var analyzer = new Daltemex.Moxie.DSConfiguration.Utils.Analyzer { IsSqlServer = false, DatabasePathName = _File };

        // Passing true asks the analyser to repair what it finds as well as report it.
        var report = analyzer.AnalyzeRepair(true);

        Assert.Contains("[Error ", report);
        Assert.Contains("Repair Complete:", report);
        // Every error found is fixed in this run, so the summary ends with zero remaining.
        Assert.Contains("errors fixed.  0 errors remain.", report);
        // A second pass without repair confirms the fix was written to the file.
        Assert.Contains("No errors found.", analyzer.AnalyzeRepair(false));
    }

    [Fact]
    public void AMissingFileOrServerNameIsAnsweredInTheReport()
    {
        var analyzer = new Daltemex.Moxie.DSConfiguration.Utils.Analyzer { IsSqlServer = false, DatabasePathName = Path.Combine(_Folder, "none.db") };
        Assert.Equal("The file you have chosen does not exist.", analyzer.AnalyzeRepair(false));

        // With SQL Server selected and no server name set, the check on the name answers instead
        // of the file check.
        analyzer.IsSqlServer = true;
        Assert.Equal("The Sql Server name cannot be blank.", analyzer.AnalyzeRepair(false));
    }
}
