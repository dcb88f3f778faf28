/*
 * Runs MdscConfig.exe on settings files derived from the sample next to the executable and checks
 * its console output and the registry values it writes. One test applies a valid file; the others
 * feed broken XML, a wrong root, a damaged section, a missing path and a file without its FailOver
 * section, and where a port is changed they check that it was not saved.
 */
using System;
using System.IO;
using Xunit;

/// <summary>MdscConfig.exe applying a settings file, as the README starts it.</summary>
public class MdscConfigTests : MdscTestSupport
{
    private readonly string _Folder = Path.Combine(Path.GetTempPath(), "mdsc-" + Guid.NewGuid().ToString("N"));

    public MdscConfigTests()
    {
        Directory.CreateDirectory(_Folder);
    }

    public override void Dispose()
    {
        Directory.Delete(_Folder, true);
        base.Dispose();
    }

    /// <summary>
    /// Reads the sample from the executable's folder, lets change rewrite its text, saves it as
    /// settings.xml in the test folder and returns that path; each call overwrites the same file.
    /// </summary>
    private string Settings(Func<string, string> change)
    {
        var file = Path.Combine(_Folder, "settings.xml");
        var sample = File.ReadAllText(Path.Combine(Path.GetDirectoryName(MdscExe), "MdscConfig.sample.xml"));
        File.WriteAllText(file, change(sample));
        return file;
    }

    [Fact]
    public void ASettingsFileIsWrittenToTheRegistryAfterTheDatabaseIsAnalysed()
    {
        // Two folders and two items, hence "Analyzing 4 database records"; item 11 points at
        // folder 9, which does not exist, and setup still reports success.
        CreateDatabase(
            "INSERT INTO DataFolders (Id, Name, Parent, ValueList, ChildList) VALUES (1, 'Root', 0, '', '2')",
            "INSERT INTO DataFolders (Id, Name, Parent, ValueList, ChildList) VALUES (2, 'Data', 1, '10', '')",
            "INSERT INTO DataItems (Id, DataFolderId, DataType, Name, Value) VALUES (10, 2, 1, 'Title', 'Hello')",
            "INSERT INTO DataItems (Id, DataFolderId, DataType, Name, Value) VALUES (11, 9, 1, 'Lost', 'x')");
        // The trailing slash matches the sample's /tmp/MoxieCache/ form, and the registry is
        // expected to keep the path exactly as given.
        var cache = Path.Combine(_Folder, "Cache") + "/";
        // Each test uses its own port, 8795 here and 8796 and 8797 below, so a value saved by one
        // test cannot be mistaken for another's.
        var settings = Settings(s => s.Replace("/tmp/MoxieCache/", cache).Replace("DataServerPort=\"8790\"", "DataServerPort=\"8795\"")
            .Replace("EncryptionSetting=\"Off\"", "EncryptionSetting=\"On\""));

        var output = Run(settings);

        Assert.Contains("Analyzing 4 database records", output);
        Assert.Contains("Database Analysis is complete", output);
        Assert.Contains("MDSC Setup was successful", output);
        Assert.True(Directory.Exists(cache));

        Assert.Equal("SQLite", RegistryValue(@"Database\Datasource", "Datasource"));
        Assert.Equal("Moxie_Database", RegistryValue(@"Database\DatabaseName", "DatabaseName"));
        Assert.Equal("True", RegistryValue(@"Database\PreviouslySetup", "PreviouslySetup"));
        Assert.Equal("8795", RegistryValue(@"DataServerCommunication\Port", "Port"));
        Assert.Equal(cache, RegistryValue(@"Cache\CacheLocation", "CacheLocation"));
        Assert.Equal("On", RegistryValue(@"DataServerMessageEncryption\Encryption", "Encryption"));
    }

    [Fact]
    public void BadFilesAndSectionsAreReportedAndNothingIsSaved()
    {
        // DatabaseSetup is never closed, so the file is not well-formed XML.
        var output = Run(Settings(s => "<MdscConfiguration><DatabaseSetup></MdscConfiguration>"));
        Assert.Contains("Unable to load config file", output);
        Assert.Contains("MDSC Setup Failed", output);

        // Well-formed XML, but with the wrong root element.
        output = Run(Settings(s => "<Configuration />"));
        Assert.Contains("Does not appear to be a valid Mdsc config file", output);

        // Renaming the SQLServerConfiguration element breaks the Database Setup section; the port
        // change to 8796 in the same file must not reach the registry, so nothing is saved when
        // one section fails.
        output = Run(Settings(s => s.Replace("DataServerPort=\"8790\"", "DataServerPort=\"8796\"").Replace("<SQLServerConfiguration ", "<Other ")));
        Assert.Contains("Failure occured while processing section [Database Setup]", output);
        Assert.Contains("MDSC Setup Failed", output);
        Assert.NotEqual("8796", RegistryValue(@"DataServerCommunication\Port", "Port"));

        // A path with no file behind it.
        Assert.Contains("Unable to locate config file", Run(Path.Combine(_Folder, "missing.xml")));
    }

    [Fact]
    public void AFileWithoutASectionIsRefusedBeforeAnythingIsSaved()
    {
        // The regex removes the FailOver element with everything inside it; [\s\S]* also matches
        // newlines and is greedy, so it runs to the last closing FailOver tag.
        var output = Run(Settings(s => System.Text.RegularExpressions.Regex.Replace(s.Replace("DataServerPort=\"8790\"", "DataServerPort=\"8797\""), "<FailOver[\\s\\S]*</FailOver>", "")));
        Assert.Contains("MDSC Setup Failed", output);
        Assert.NotEqual("8797", RegistryValue(@"DataServerCommunication\Port", "Port"));
    }
}
