/*
 * Exercises shared library code outside the site: SqlWrapper's cache of connections per database,
 * the RSS feed reader and its publish-date parser, the icon-signature repository, and a console
 * tool that exits straight away. The site object creates the database files and resolves
 * repositories, and each test that uses it disposes it at the end.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Daltemex.QuickLink.ConnectionStrings;
using Daltemex.QuickLink.DataAccess.ConnectionProvider;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging;
using Daltemex.QuickLink.Rss;
using Daltemex.QuickLink.Thumbnail;
using Xunit;

/// <summary>
/// 095's shared connections, 104's feed reader, 105's icon signatures and 094's start.
/// </summary>
public class LibraryTests
{
    [Fact]
    public void SqlWrapperKeepsOneOpenConnectionPerDatabase()
    {
        using (var site = new QuickLinkSite())
        {
            // A second GetConnection for the same database returns the same cached, open
            // connection.
            var connection = SqlWrapper.GetConnection(site.Main);
            Assert.Same(connection, SqlWrapper.GetConnection(site.Main));
            Assert.Equal(ConnectionState.Open, connection.State);
            using (var command = new SqlCeCommand("SELECT COUNT(*) FROM [PermissionLevels]", connection))
            {
                // A new database already holds three permission levels.
                Assert.Equal(3L, Convert.ToInt64(command.ExecuteScalar()));
            }

            // Closing by ConnectionKey drops the cached connection, so the next call returns a new
            // object.
            SqlWrapper.Close(site.Main.ConnectionKey);
            Assert.NotSame(connection, SqlWrapper.GetConnection(site.Main));
            // A path to a database file that does not exist gives null rather than an exception.
            Assert.Null(SqlWrapper.GetConnection(new TestConnection(Path.Combine(site.Folder, "Missing.sdf"))));
        }
    }

    [Fact]
    public void FeedIsReadFromItsAddress()
    {
        string feed = Path.Combine(Path.GetTempPath(), "quicklink-feed-" + Guid.NewGuid().ToString("N") + ".xml");
        // The second item has no link or pubDate, which is how the test covers missing fields.
        File.WriteAllText(feed, "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>Company news</title><link>http://127.0.0.1/news</link><description>All the news</description>"
            + "<item><title>Opening</title><link>http://127.0.0.1/news/1</link><description>The new hall opens.</description><pubDate>Tue, 10 Jun 2003 04:00:00 GMT</pubDate></item>"
            + "<item><title>Menu</title><description>Soup</description></item></channel></rss>");
        try
        {
            var service = new RssFeedService(new LogService("Daltemex.QuickLink.Tests"), new FeedPublishDateTime());

            // A file path works as the feed address. A null title keeps the feed's own title.
            var read = service.GetRssFeed(new Uri(feed), null);
            Assert.Equal("Company news", read.FeedTitle);
            Assert.Equal("All the news", read.FeedDescription);
            var items = read.RssFeedItem.ToArray();
            Assert.Equal(new[] { "Opening", "Menu" }, items.Select(i => i.Title));
            Assert.Equal(new Uri("http://127.0.0.1/news/1"), items[0].Link);
            // The GMT date is converted to local time, so the expected value is converted the same
            // way. The item without a pubDate gives null.
            Assert.Equal(new DateTime(2003, 6, 10, 4, 0, 0, DateTimeKind.Utc).ToLocalTime(), items[0].PublishDate);
            Assert.Null(items[1].PublishDate);

            // A given title replaces the feed's own. An address with no listener gives an empty
            // item list rather than an exception.
            Assert.Equal("News", service.GetRssFeed(new Uri(feed), "News").FeedTitle);
            Assert.Empty(service.GetRssFeed(new Uri("http://127.0.0.1:1/feed"), "News").RssFeedItem);
        }
        finally
        {
            File.Delete(feed);
        }
    }

    [Fact]
    public void PublishDatesAreReadInTheirZones()
    {
        var dates = new FeedPublishDateTime();
        // EST is read as five hours behind UTC, so 04:00 gives 09:00. +0200 moves 04:30 back to
        // 02:30, and a two-digit year is accepted.
        Assert.Equal(new DateTime(2003, 6, 10, 9, 0, 0), dates.Parse("Tue, 10 Jun 2003 04:00:00 EST"));
        Assert.Equal(new DateTime(2003, 6, 10, 2, 30, 0), dates.Parse("10 Jun 03 04:30 +0200"));
        Assert.Equal(DateTimeKind.Utc, dates.Parse("10 Jun 2003 04:30:00 GMT").Kind);
        // Text that is not a date, and a day that does not exist, both give DateTime.MinValue
        // instead of throwing.
        Assert.Equal(DateTime.MinValue, dates.Parse("someday"));
        Assert.Equal(DateTime.MinValue, dates.Parse("31 Feb 2003 04:30:00 GMT"));
    }

    [Fact]
    public void IconSignatureIsStoredAndFoundByExtension()
    {
        using (var site = new QuickLinkSite())
        {
            var signatures = site.Resolve<ISystemIconSignatureRepository>();
            Assert.True(signatures.CreateIconSignature(new SystemIconSignature { Extension = ".pdf", ByteLength = 1086, Crc = "5A1C93E0" }));

            var found = signatures.GetIconSignature(".pdf");
            Assert.Equal(1086, found.ByteLength);
            Assert.Equal("5A1C93E0", found.Crc);
            // An extension with no stored signature gives null.
            Assert.Null(signatures.GetIconSignature(".doc"));

            // RemoveAllIconSignature clears every stored signature, including the one just found.
            Assert.True(signatures.RemoveAllIconSignature());
            Assert.Null(signatures.GetIconSignature(".pdf"));
        }
    }

    [Fact]
    public void CronToolTellsItIsRetiredAndEndsWithOne()
    {
        // Runs the tool under mono from the test output folder, with its standard output
        // redirected.
        var start = new ProcessStartInfo("mono", "Daltemex.QuickLink.Cron.exe")
        {
            WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
            UseShellExecute = false,
            RedirectStandardOutput = true
        };
        using (var process = Process.Start(start))
        {
            // The output is read to the end before the wait, so a full pipe cannot block the child
            // process. The 30-second limit covers the five-second delay the tool announces.
            string output = process.StandardOutput.ReadToEnd();
            Assert.True(process.WaitForExit(30000));
            Assert.Equal(1, process.ExitCode);
            Assert.Contains("this console application is never being used", output);
            Assert.Contains("Exiting in 5 seconds...", output);
        }
    }
}
