/*
 * Shared helpers for the IReport tests: a recording WCF incident service hosted on a free loopback
 * port, a long-running process to stop, a wait for marker files and unique temp paths.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using Daltemex.ErrorHandling.Common;
using Xunit;

// The program's settings are static (Constants), so its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Test side of the incident service: the 062 contract hosted on BasicHttp at 127.0.0.1.</summary>
[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
public class RecordingIncidentReporter : IIncidentReporter
{
    /// <summary>
    /// Holds the last incident received. WorkItemId is returned in each report, and Reject makes
    /// ReportIncident throw a typed IncidentProcessingFault instead.
    /// </summary>
    public Incident Received;
    public long WorkItemId = 4711;
    public bool Reject;

    public IncidentReport ReportIncident(Incident incident)
    {
        if (Reject)
            throw new FaultException<IncidentProcessingFault>(new IncidentProcessingFault(), "rejected");
        Received = incident;
        return new IncidentReport { WorkItemId = WorkItemId };
    }

    public void UpdateIncidentCountsUpdatedYesterday() { }
    public void UpdateAllIncidentCounts() { }
    public void Dispose() { }

    public static ServiceHost Host(RecordingIncidentReporter service, out Uri address)
    {
        // Port 0 lets the OS choose a free port, which is read back and released so the service
        // host can bind it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        address = new Uri("http://127.0.0.1:" + port + "/IncidentReporting/ReportService.svc");
        var host = new ServiceHost(service);
        host.AddServiceEndpoint(typeof(IIncidentReporter), new BasicHttpBinding(BasicHttpSecurityMode.None), address);
        // Opening waits at most 10 s.
        host.Open(TimeSpan.FromSeconds(10));
        return host;
    }
}

static class TestProcess
{
    public static Process Sleep()
    {
        // Starts a process that lives 60 s, for tests that stop a running application by its pid.
        return Process.Start(new ProcessStartInfo("/bin/sleep", "60") { UseShellExecute = false });
    }

    /// <summary>Started processes run on their own; waits up to 30 s for one to leave its marker.</summary>
    public static bool Appears(string path)
    {
        // Polls every 50 ms and returns the final existence check, so a file appearing right at
        // the 30 s limit still counts.
        var watch = Stopwatch.StartNew();
        while (!File.Exists(path) && watch.Elapsed < TimeSpan.FromSeconds(30))
            System.Threading.Thread.Sleep(50);
        return File.Exists(path);
    }

    public static string TempPath(string name)
    {
        // Every call makes a new uniquely named directory, so paths from different calls or tests
        // never collide.
        var dir = Path.Combine(Path.GetTempPath(), "ireport-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return Path.Combine(dir, name);
    }
}
