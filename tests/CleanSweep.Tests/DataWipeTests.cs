/*
 * Runs the "/c" wipe and the data-location cleanup against real folders. xUnit builds a new
 * instance for each test, so the constructor and Dispose bracket every test. The constructor
 * clears the way: it moves any existing Moxie folder aside and points XDG_DATA_HOME at a temporary
 * path that does not exist yet. Each test lays files with Lay, calls the code, then checks which
 * files remain. Dispose undoes the setup in a set order: it restores the variable, deletes what
 * the test made, and only then moves the set-aside folder back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using CleanSweep;
using Xunit;

/// <summary>
/// The "/c" wipe on the folders the code names: CommonApplicationData\Daltemex\Moxie (under Mono
/// /usr/share/Daltemex/Moxie) and LocalApplicationData\Daltemex (here pointed at a temporary folder
/// through XDG_DATA_HOME), run through Silent.Execute as CleanSweepConsole runs it. A Moxie folder
/// that is already there (another suite's data) is set aside for the test and put back after it.
/// </summary>
public class DataWipeTests : IDisposable
{
    private readonly string _Moxie = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Daltemex", "Moxie");
    /// <summary>
    /// The folder name carries a new GUID, so each instance gets an unused folder that Dispose can
    /// delete whole.
    /// </summary>
    private readonly string _Local = Path.Combine(Path.GetTempPath(), "cleansweep-local-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// This is null when the variable was unset; passing null back in Dispose removes the variable
    /// again.
    /// </summary>
    private readonly string _OldXdg = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
    /// <summary>
    /// This stays null when no Moxie folder existed, and Dispose moves a folder back only when it
    /// is set.
    /// </summary>
    private readonly string _SetAside;
    /// <summary>
    /// If the test run created the Daltemex parent, Dispose removes the whole parent; otherwise it
    /// removes only Moxie, so sibling folders survive.
    /// </summary>
    private readonly bool _CreatedDaltemex;

    public DataWipeTests()
    {
        string daltemex = Path.GetDirectoryName(_Moxie);
        _CreatedDaltemex = !Directory.Exists(daltemex);
        if (Directory.Exists(_Moxie))
        {
            // The set-aside folder sits beside Moxie under the same parent, so the move is a
            // rename on one volume.
            _SetAside = _Moxie + ".set-aside-" + Guid.NewGuid().ToString("N");
            Directory.Move(_Moxie, _SetAside);
        }
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", _Local);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", _OldXdg);
        if (Directory.Exists(_Local)) Directory.Delete(_Local, true);
        string daltemex = Path.GetDirectoryName(_Moxie);
        // A missing parent means no Moxie folder was set aside, so deleting the whole parent never
        // discards saved data.
        if (_CreatedDaltemex && Directory.Exists(daltemex)) Directory.Delete(daltemex, true);
        else if (Directory.Exists(_Moxie)) Directory.Delete(_Moxie, true);
        // This must follow the delete, because Directory.Move throws when the destination already
        // exists.
        if (_SetAside != null) Directory.Move(_SetAside, _Moxie);
    }

    /// <summary>
    /// Creates any missing parent folders, writes a small file and returns its full path, so the
    /// caller can assert on it after the wipe.
    /// </summary>
    private string Lay(params string[] parts)
    {
        string path = Path.Combine(parts);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, "data");
        return path;
    }

    [Fact]
    public void CleanDeletesTheProductDataAndSparesTheRest()
    {
        string[] wiped =
        {
            Lay(_Moxie, "Backbone.sdf"),
            Lay(_Moxie, "Site1", "Backbone.sdf"),
            Lay(_Moxie, "Site1", "User.PROFILE"),
            Lay(_Moxie, "Subscriptions.dat"),
            Lay(_Moxie, "Cache", "subscriptionstemp.dat"),
            Lay(_Moxie, "Cache", "ProxyFolder.dat"),
            Lay(_Moxie, "Cache", "ProxyItemTmp.dat"),
            Lay(_Local, "Daltemex", "Studio", "Studio.Layout"),
        };
        string[] spared =
        {
            Lay(_Moxie, "SqlLink", "Backbone.sdf"),   // SQL Express data is never deleted
            Lay(_Moxie, "backbone.sdf"),              // the database name matches on exact case
            Lay(_Moxie, "Site1", "notes.txt"),
            Lay(_Local, "Daltemex", "Studio", "Other.Layout"),
        };

        Silent.Execute(new[] { "/c" });

        foreach (string path in wiped) Assert.False(File.Exists(path), path);
        foreach (string path in spared) Assert.True(File.Exists(path), path);
        // The wipe removes files but keeps the Site1 folder, which also still holds the spared
        // notes.txt.
        Assert.True(Directory.Exists(Path.Combine(_Moxie, "Site1")));
    }

    [Fact]
    public void CleanUnderATurkishCultureStillSparesSqlLinkAndDeletesProfiles()
    {
        string profile = Lay(_Moxie, "Site1", "User.PROFILE");
        string sql = Lay(_Moxie, "SqlLink", "Backbone.sdf");
        CultureInfo old = Thread.CurrentThread.CurrentCulture;
        // Under tr-TR, culture-sensitive case mapping turns "i" and "I" into dotted or dotless
        // forms. A case comparison that used the thread's culture could therefore miss "SqlLink"
        // or "PROFILE".
        Thread.CurrentThread.CurrentCulture = new CultureInfo("tr-TR");
        try
        {
            Silent.Execute(new[] { "/c" });
        }
        finally
        {
            // Restoring the culture in finally keeps later code on this thread off tr-TR even if
            // Execute throws.
            Thread.CurrentThread.CurrentCulture = old;
        }

        Assert.False(File.Exists(profile), profile);
        Assert.True(File.Exists(sql), sql);
    }

    [Fact]
    public void DataLocationsAreEmptiedExceptSqlLinkFolders()
    {
        Lay(_Local, "Daltemex", "Studio", "Studio.Layout");
        Lay(_Moxie, "Site1", "Deep", "x.bin");
        string sql = Lay(_Moxie, "SQLLINK", "db.mdf");

        var databases = new TelvidorDatabases();
        List<string> deleted = null, errors = null;
        // Both lists start null, and the asserts below need the method to fill errors. Here whole
        // folders go, while a folder named SQLLINK in any case is kept and reported.
        databases.DeleteDataLocations(ref deleted, ref errors);

        Assert.False(Directory.Exists(Path.Combine(_Local, "Daltemex")));
        Assert.False(Directory.Exists(Path.Combine(_Moxie, "Site1")));
        Assert.True(File.Exists(sql));
        Assert.Contains(errors, e => e.StartsWith("Skipped deleting ") && e.Contains("SQLLINK"));
    }

    [Fact]
    public void DatabaseListFindsEveryBackboneFile()
    {
        string a = Lay(_Moxie, "Backbone.sdf");
        string b = Lay(_Moxie, "S", "T", "Backbone.sdf");
        Lay(_Moxie, "S", "other.sdf");
        List<string> errors = null, found = null;
        // The argument order is errors first, then found. The nested Backbone.sdf counts and
        // other.sdf does not, which gives a count of 2.
        new TelvidorDatabases().GetAllDatabaseFiles(ref errors, ref found);
        Assert.Equal(2, found.Count);
        Assert.All(found, f => Assert.EndsWith("Backbone.sdf", f));
    }
}
