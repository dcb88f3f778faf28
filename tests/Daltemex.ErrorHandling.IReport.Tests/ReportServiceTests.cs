/*
 * Drives ReportService end to end with real processes and files. The error file is uploaded to
 * RecordingIncidentReporter, the returned work item is logged in the incidents XML file, and the
 * crashed application is restarted. The constructor points the static Constants at a fresh
 * incidents file and sets a 5-minute window, at most 3 errors per window and a 2 s delay once that
 * is reached; several asserts depend on these numbers. FirstOrDefault on the returned observable
 * makes each test wait for the work to finish. Restarts are observed through /bin/touch creating a
 * marker file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using System.Xml.Linq;
using Daltemex.ErrorHandling.IReport;
using Xunit;

public class ReportServiceTests
{
    public ReportServiceTests()
    {
        // A fresh path per test instance, so no incident log carries over between tests.
        Constants.IncidentsFile.LocalPath = TestProcess.TempPath("Incidents.xml");
        Constants.AppSettings.RestartWindowDuration = TimeSpan.FromMinutes(5);
        Constants.AppSettings.MaxErrorsPerRestartWindow = 3;
        Constants.AppSettings.RestartWindowViolationDelay = TimeSpan.FromSeconds(2);
    }

    private static string WriteErrorFile()
    {
        var path = TestProcess.TempPath("error.xml");
        new XElement("Exception", new XElement("Message", "Boom")).Save(path);
        return path;
    }

    /// <summary>
    /// Builds a version 2.0 log for one application with one incident per date, given identifiers
    /// 0, 1, 2… in date order.
    /// </summary>
    private static XElement Incidents(string application, params DateTime[] dates)
    {
        return new XElement("incidentLog", new XAttribute("version", "2.0"),
            new XElement("applications",
                new XElement("application", new XAttribute("name", application),
                    new XElement("incidents", dates.Select((d, i) => new XElement("incident", new XAttribute("identifier", i), new XAttribute("date", d)))))));
    }

    [Fact]
    public void SilentReportIsUploadedLoggedAndTheCrashedAppRestarted()
    {
        var service = new RecordingIncidentReporter();
        var host = RecordingIncidentReporter.Host(service, out var address);
        var crashed = TestProcess.Sleep();
        try
        {
            Constants.Reporting.ServiceAddress = address;
            // The command line is parsed by the real argument parser, the same way a report
            // request arrives.
            var commandLine = "\"/opt/ireport.exe\" report /error:\"" + WriteErrorFile() + "\" /pid:" + crashed.Id + " /exe:\"/bin/true\" /silent";
            Assert.True(ProcessStartupArguments.TryExtractFromCommandLine(commandLine, out var args));
            var restartOptions = RestartOptions.ExtractFromDictionary(args.Arguments);
            // Kill instead of waiting, since the sleep process would otherwise run for 60 s.
            restartOptions.ExitOption = ExitOption.Kill;

            new ReportService(restartOptions.ProcessPath).ReportIncident(ReportOptions.ExtractFromDictionary(args.Arguments), restartOptions).FirstOrDefault();

            Assert.Equal("Boom", (string)service.Received.Data.Element("Message"));
            var logged = XElement.Load(Constants.IncidentsFile.LocalPath).Descendants("application").Single();
            // The incident is logged under the exe path, with the service's work item id 4711 as
            // its identifier.
            Assert.Equal("/bin/true", (string)logged.Attribute("name"));
            Assert.Equal("4711", (string)logged.Descendants("incident").Single().Attribute("identifier"));
            Assert.True(crashed.HasExited);
        }
        finally
        {
            host.Abort();
            if (!crashed.HasExited) crashed.Kill();
        }
    }

    [Fact]
    public void RejectedReportIsNotLoggedButRestartStillRuns()
    {
        var service = new RecordingIncidentReporter { Reject = true };
        var host = RecordingIncidentReporter.Host(service, out var address);
        var marker = TestProcess.TempPath("restarted");
        try
        {
            Constants.Reporting.ServiceAddress = address;
            // int.MaxValue is used as a pid with no process, so the stop fails; the restart must
            // still start touch with the marker path.
            var restartOptions = new RestartOptions { ProcessID = int.MaxValue, ProcessPath = "/bin/touch", RestartArgs = marker, ExitOption = ExitOption.Kill };

            new ReportService("/bin/touch").ReportIncident(new ReportOptions { ErrorPath = WriteErrorFile(), Silent = true }, restartOptions).FirstOrDefault();

            // A rejected upload writes no incident log at all.
            Assert.False(File.Exists(Constants.IncidentsFile.LocalPath));
            Assert.True(TestProcess.Appears(marker));
        }
        finally
        {
            host.Abort();
        }
    }

    [Fact]
    public void OldestIncidentsAreFlushedBeyondTheApplicationLimit()
    {
        var service = new RecordingIncidentReporter();
        var host = RecordingIncidentReporter.Host(service, out var address);
        try
        {
            Constants.Reporting.ServiceAddress = address;
            // The log already holds two incidents and sets a limit of 2. Adding work item 4711
            // drops the oldest (identifier 0), which leaves 1 and 4711.
            var log = Incidents("/bin/true", DateTime.Now.AddDays(-2), DateTime.Now.AddDays(-1));
            log.Descendants("application").Single().SetAttributeValue("maxApplicationIncidents", 2);
            log.Save(Constants.IncidentsFile.LocalPath);

            new ReportService("/bin/true").ReportIncident(new ReportOptions { ErrorPath = WriteErrorFile(), Silent = true }, new RestartOptions()).FirstOrDefault();

            var kept = XElement.Load(Constants.IncidentsFile.LocalPath).Descendants("incident").Select(e => (string)e.Attribute("identifier"));
            Assert.Equal(new[] { "1", "4711" }, kept);
        }
        finally
        {
            host.Abort();
        }
    }

    [Fact]
    public void RestartIsDelayedWhenTheApplicationFailedTooOften()
    {
        var marker = TestProcess.TempPath("restarted");
        var recent = DateTime.Now.AddSeconds(-30);
        // Three incidents 30 s old fall inside the 5-minute window and reach the limit of 3, so
        // the restart waits the 2 s violation delay.
        Incidents("/bin/touch", recent, recent, recent).Save(Constants.IncidentsFile.LocalPath);
        var restartOptions = new RestartOptions { ProcessID = int.MaxValue, ProcessPath = "/bin/touch", RestartArgs = marker, ExitOption = ExitOption.Kill };
        var watch = Stopwatch.StartNew();

        // The error file is missing, so nothing is reported; the restart follows regardless.
        new ReportService("/bin/touch").ReportIncident(new ReportOptions { ErrorPath = "/no/such/error.xml", Silent = true }, restartOptions).FirstOrDefault();

        Assert.True(watch.Elapsed >= TimeSpan.FromSeconds(2));
        Assert.True(TestProcess.Appears(marker));
    }

    /// <summary>
    /// Saves the log, then calls the private GetRestartDelay through reflection; null means no
    /// delay applies.
    /// </summary>
    private static TimeSpan? RestartDelay(string application, XElement log)
    {
        log.Save(Constants.IncidentsFile.LocalPath);
        var service = new ReportService(application);
        return (TimeSpan?)typeof(ReportService).GetMethod("GetRestartDelay", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(service, new object[] { application, Constants.IncidentsFile.LocalPath });
    }

    [Fact]
    public void RestartDelayCountsOnlyIncidentsInsideTheWindow()
    {
        var now = DateTime.Now;
        var inWindow = now.AddMinutes(-1);

        // The name is matched after trimming and ignoring case, so " C:\APP.exe " finds
        // "c:\app.exe"; three in-window incidents give the 2 s delay.
        Assert.Equal(TimeSpan.FromSeconds(2), RestartDelay(" C:\\APP.exe ", Incidents("c:\\app.exe", inWindow, inWindow, inWindow)));
        // The third incident is 10 minutes old, outside the window, so only two count and there is
        // no delay.
        Assert.Null(RestartDelay("C:\\app.exe", Incidents("C:\\app.exe", inWindow, inWindow, now.AddMinutes(-10))));
        // A future-dated incident does not count toward the limit either.
        Assert.Null(RestartDelay("C:\\app.exe", Incidents("C:\\app.exe", inWindow, inWindow, now.AddMinutes(10))));
        // Incidents of another application are not counted.
        Assert.Null(RestartDelay("C:\\other.exe", Incidents("C:\\app.exe", inWindow, inWindow, inWindow)));

        // A log of another version is not read.
        var oldLog = Incidents("C:\\app.exe", inWindow, inWindow, inWindow);
        oldLog.SetAttributeValue("version", "1.0");
        Assert.Null(RestartDelay("C:\\app.exe", oldLog));
    }

    [Fact]
    public void SilentReportOfAnUnreadableErrorFileStillRestarts()
    {
        var error = TestProcess.TempPath("error.xml");
        // Text that is not XML: nothing is uploaded or logged, yet the restart still runs.
        File.WriteAllText(error, "not an error report");
        var marker = TestProcess.TempPath("restarted");
        var restartOptions = new RestartOptions { ProcessID = int.MaxValue, ProcessPath = "/bin/touch", RestartArgs = marker, ExitOption = ExitOption.Kill };

        new ReportService("/bin/touch").ReportIncident(new ReportOptions { ErrorPath = error, Silent = true }, restartOptions).FirstOrDefault();

        Assert.False(File.Exists(Constants.IncidentsFile.LocalPath));
        Assert.True(TestProcess.Appears(marker));
    }
}
