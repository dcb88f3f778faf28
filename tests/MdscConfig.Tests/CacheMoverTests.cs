/*
 * Tests the cache mover inside a separate application domain that first runs the MDSC program,
 * then calls CacheMoveRunner across the domain boundary. The runner selects SQLite, checks that a
 * move is needed and the database is reachable, estimates the work, moves the files and returns a
 * summary; the test compares that summary and both folders afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Daltemex.BackboneShared;
using Daltemex.EnterpriseSetupLibrary;
using Xunit;

/// <summary>
/// Runs 074's cache move in the MDSC program's application domain (its entry program is then
/// MdscConfig.exe, whose folder leads 074 to the data server's database).
/// </summary>
public class CacheMoveRunner : MarshalByRefObject
{
    /// <summary>
    /// Returns an empty array when no move is needed or the database cannot be reached, otherwise
    /// three lines: the estimate, the sorted moved names and the success flag. Deriving from
    /// MarshalByRefObject lets the test call it through a proxy from the other domain.
    /// </summary>
    public string[] Move(string oldFolder, string newFolder)
    {
        // The datasource is set to SQLite and saved before the mover is created and asked whether
        // it can connect.
        DatabaseSettings.Load();
        DatabaseSettings.Edit("Datasource", "SQLite");
        DatabaseSettings.Save();
        var moved = new List<string>();
        var mover = new CacheMover(oldFolder, newFolder);
        mover.DataItemMove += (s, e) => moved.Add(e.Filename);
        if (!CacheMover.CacheMoveIsRequired(oldFolder) || !mover.CanConnectToDatabase())
        {
            return new string[0];
        }
        mover.EstimateWork();
        // Expected "files=2 work=True space=True required=6": a.png holds 4 bytes and b.png 2, the
        // files of the two DataType 5 items; the stray.tmp item has DataType 1 and is not counted.
        var estimate = string.Format("files={0} work={1} space={2} required={3}", mover.NumberOfFiles, mover.HasWork, mover.CheckSpaceRequirements(), mover.SpaceRequired);
        mover.DoWork();
        mover.Dispose();
        return new[] { estimate, "moved=" + string.Join(",", moved.OrderBy(n => n)), "successful=" + mover.Successful };
    }
}

public class CacheMoverTests : MdscTestSupport
{
    private readonly string _Folder = Path.Combine(Path.GetTempPath(), "cachemove-" + Guid.NewGuid().ToString("N"));

    public override void Dispose()
    {
        // The recursive delete removes both cache folders and any files left in them.
        Directory.Delete(_Folder, true);
        base.Dispose();
    }

    [Fact]
    public void TheFilesThatItemsReferenceMoveToTheNewCacheFolder()
    {
        var oldFolder = Path.Combine(_Folder, "old");
        var newFolder = Path.Combine(_Folder, "new");
        Directory.CreateDirectory(oldFolder);
        Directory.CreateDirectory(newFolder);
        File.WriteAllText(Path.Combine(oldFolder, "a.png"), "aaaa");
        File.WriteAllText(Path.Combine(oldFolder, "b.png"), "bb");
        File.WriteAllText(Path.Combine(oldFolder, "stray.tmp"), "s");
        File.WriteAllText(Path.Combine(newFolder, "left.over"), "l");
        CreateDatabase(
            "INSERT INTO DataItems (Id, DataFolderId, DataType, Name, Value) VALUES (1, 1, 5, 'A', 'Cache|a.png')",
            "INSERT INTO DataItems (Id, DataFolderId, DataType, Name, Value) VALUES (2, 1, 5, 'B', 'Cache|B.PNG')",
            "INSERT INTO DataItems (Id, DataFolderId, DataType, Name, Value) VALUES (3, 1, 1, 'Text', 'Cache|stray.tmp')");

        var bin = Path.GetDirectoryName(MdscExe);
        // The domain's application base is the executable's folder, so its assemblies resolve from
        // there.
        var domain = AppDomain.CreateDomain("MDSC", null, new AppDomainSetup { ApplicationBase = bin });
        try
        {
            domain.ExecuteAssembly(MdscExe, new string[0]);
            // The runner is loaded from this test assembly's file inside bin, so that file has to
            // sit beside the executable.
            var runner = (CacheMoveRunner)domain.CreateInstanceFromAndUnwrap(Path.Combine(bin, "MdscConfig.Tests.dll"), typeof(CacheMoveRunner).FullName);
            var result = runner.Move(oldFolder, newFolder);

            Assert.Equal(new[] { "files=2 work=True space=True required=6", "moved=a.png,b.png", "successful=True" }, result);
        }
        finally
        {
            // Unloaded in finally so a failed assertion does not leave the domain loaded.
            AppDomain.Unload(domain);
        }
        // left.over is gone afterwards: the new folder holds exactly the two moved files.
        Assert.Equal(new[] { "a.png", "b.png" }, Directory.GetFiles(newFolder).Select(Path.GetFileName).OrderBy(n => n).ToArray());
        // stray.tmp, whose item is not DataType 5, stays in the old folder.
        Assert.Equal(new[] { "stray.tmp" }, Directory.GetFiles(oldFolder).Select(Path.GetFileName).ToArray());
    }
}
