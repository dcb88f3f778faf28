/*
 * Round-trips client records through their one-line text form and the file repository that holds
 * those lines. Each test gets its own temporary folder, which the constructor creates and Dispose
 * deletes with its contents. GetLineRecord turns a record into a tab-separated line, and the
 * repository saves and reloads the lines. GetClientRecord then turns each non-blank line back into
 * a record. The tests also pin the exact line layout and the exceptions raised for malformed
 * lines.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using DPServerAuthConfig.Models;
using DPServerAuthConfig.ViewModel;
using Xunit;

public class ClientRecordTests : IDisposable
{
    /// <summary>
    /// A new GUID per test instance keeps tests from reading each other's files.
    /// </summary>
    private readonly string _Folder = Path.Combine(Path.GetTempPath(), "dpsauth-tests-" + Guid.NewGuid().ToString("N"));

    public ClientRecordTests()
    {
        Directory.CreateDirectory(_Folder);
    }

    public void Dispose()
    {
        Directory.Delete(_Folder, true);
    }

    private static ClientRecordModel Record(string name, string thumbprint, DateTime added, string by)
    {
        return new ClientRecordModel { FriendlyName = name, Thumbprint = thumbprint, AddedDate = added, AddedBy = by };
    }

    [Fact]
    public void RecordsAreAddedToTheFileAndLoadedBack()
    {
        var repository = new DPSClientRecordFileRepository(Path.Combine(_Folder, "DataPipeServer.ClientListIdentifier"));
        repository.LoadFile();
        Assert.Empty(repository.Records);   // no file yet

        var added = new DateTime(2024, 5, 31, 13, 45, 10, DateTimeKind.Utc);
        // The blank middle line is saved as it is, so reading code has to skip it to get two
        // records back.
        repository.SaveFile(new[]
        {
            ClientRecordConveter.GetLineRecord(Record("Build01", "AB12CD", added, "admin")),
            "",
            ClientRecordConveter.GetLineRecord(Record("Kiosk 7", "FF00EE", added.AddDays(1), "ops")),
        });
        repository.LoadFile();

        // As the controller loads them: blank lines skipped, each line converted.
        var records = repository.Records.Where(l => !string.IsNullOrEmpty(l)).Select(ClientRecordConveter.GetClientRecord).ToList();
        Assert.Equal(2, records.Count);
        Assert.Equal("Build01", records[0].FriendlyName);
        // Subject is built from the friendly name, placed in square brackets after a fixed prefix.
        Assert.Equal("Daltemex Client [Build01]", records[0].Subject);
        Assert.Equal("AB12CD", records[0].Thumbprint);
        // The line holds the UTC time, so the parsed value is compared after conversion to UTC.
        Assert.Equal(added, records[0].AddedDate.Value.ToUniversalTime());
        Assert.Equal("admin", records[0].AddedBy);
        Assert.Equal("Kiosk 7", records[1].FriendlyName);
        Assert.Equal(added.AddDays(1), records[1].AddedDate.Value.ToUniversalTime());
    }

    [Fact]
    public void RecordLinesAreTabSeparatedWithUtcInvariantDates()
    {
        var local = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Local);
        string line = ClientRecordConveter.GetLineRecord(Record("n", "t", local, "by"));
        // The layout is the name, the thumbprint, the UTC time as invariant-culture text, then the
        // adder, joined by tabs.
        Assert.Equal("n\tt\t" + local.ToUniversalTime().ToString(CultureInfo.InvariantCulture) + "\tby", line);

        // A record without AddedDate is stamped with the current time. AssumeUniversal below reads
        // the zone-less text as UTC, and up to a minute of drift is allowed.
        string undated = ClientRecordConveter.GetLineRecord(new ClientRecordModel { FriendlyName = "n", Thumbprint = "t" });
        DateTime stamped = DateTime.Parse(undated.Split('\t')[2], CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
        Assert.InRange(DateTime.UtcNow - stamped.ToUniversalTime(), TimeSpan.Zero, TimeSpan.FromMinutes(1));
    }

    [Fact]
    public void BrokenRecordLinesThrow()
    {
        // Three fields without an adder throw IndexOutOfRangeException, while four fields with an
        // unreadable date throw FormatException.
        Assert.Throws<IndexOutOfRangeException>(() => ClientRecordConveter.GetClientRecord("name\tthumb\t01/02/2024 03:04:05"));
        Assert.Throws<FormatException>(() => ClientRecordConveter.GetClientRecord("name\tthumb\tyesterday\tme"));
    }
}
