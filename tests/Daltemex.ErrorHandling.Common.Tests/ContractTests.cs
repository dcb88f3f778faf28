/*
 * Checks the incident service's wire contract in three ways. Incident and IncidentReport must
 * survive a data-contract round trip with their data intact. IIncidentReporter must list its three
 * operations, with a fault declared on ReportIncident. Finally, IncidentReportClient must reach a
 * self-hosted BasicHttp endpoint on a free loopback port, where CountingReporter counts the calls
 * it receives.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using System.Xml.Linq;
using Daltemex.ErrorHandling.Common;
using Xunit;

public class ContractTests
{
    /// <summary>
    /// Writes the value with DataContractSerializer into memory, rewinds to the start and reads
    /// back a new instance, so only contract members carry their values across.
    /// </summary>
    private static T RoundTrip<T>(T value)
    {
        var serializer = new DataContractSerializer(typeof(T));
        using (var stream = new MemoryStream())
        {
            serializer.WriteObject(stream, value);
            stream.Position = 0;
            return (T)serializer.ReadObject(stream);
        }
    }

    [Fact]
    public void IncidentAndReportCrossTheWireWithTheirData()
    {
        // Data is an XElement; the round trip must keep its name, attribute and text content.
        var incident = new Incident { IncidentId = Guid.NewGuid(), Data = new XElement("Crash", new XAttribute("app", "Studio"), "stack") };
        var copy = RoundTrip(incident);
        Assert.Equal(incident.IncidentId, copy.IncidentId);
        Assert.Equal("Crash", copy.Data.Name.LocalName);
        Assert.Equal("Studio", (string)copy.Data.Attribute("app"));
        Assert.Equal("stack", copy.Data.Value);

        var report = RoundTrip(new IncidentReport { WorkItemId = 4711, ApplicationInformation = new ApplicationInformation { Path = @"C:\Apps\Studio.exe" } });
        Assert.Equal(4711, report.WorkItemId);
        Assert.Equal(@"C:\Apps\Studio.exe", report.ApplicationInformation.Path);
    }

    [Fact]
    public void ReportIncidentDeclaresItsFault()
    {
        var contract = ContractDescription.GetContract(typeof(IIncidentReporter));
        // Names are sorted so the check does not depend on the order in which the contract lists
        // operations.
        Assert.Equal(new[] { "ReportIncident", "UpdateAllIncidentCounts", "UpdateIncidentCountsUpdatedYesterday" },
            contract.Operations.Select(o => o.Name).OrderBy(n => n).ToArray());
        var report = contract.Operations.Find("ReportIncident");
        // Single() also requires that exactly one fault is declared.
        Assert.Equal(typeof(IncidentProcessingFault), report.Faults.Single().DetailType);
    }

    /// <summary>
    /// Passing an existing instance to ServiceHost requires InstanceContextMode.Single, and it lets
    /// the test read the counters straight off that instance.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    private class CountingReporter : IIncidentReporter
    {
        /// <summary>
        /// Incremented with Interlocked because the host may run calls on worker threads.
        /// </summary>
        public int AllCounts, YesterdayCounts;
        public IncidentReport ReportIncident(Incident incident) { return null; }
        public void UpdateIncidentCountsUpdatedYesterday() { Interlocked.Increment(ref YesterdayCounts); }
        public void UpdateAllIncidentCounts() { Interlocked.Increment(ref AllCounts); }
        public void Dispose() { }
    }

    [Fact]
    public void ClientCallsTheServiceOverBasicHttp()
    {
        int port;
        // A listener on port 0 lets the OS choose a free port, which is read back and released so
        // the service host can bind it.
        var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start(); port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port; probe.Stop();
        var address = new Uri("http://127.0.0.1:" + port + "/IncidentReporter");

        var service = new CountingReporter();
        var host = new ServiceHost(service);
        host.AddServiceEndpoint(typeof(IIncidentReporter), new BasicHttpBinding(BasicHttpSecurityMode.None), address);
        host.Open();
        try
        {
            using (var client = new IncidentReportClient(address))
            {
                // Bounds each call to 10 s so an unreachable endpoint fails the test instead of
                // hanging it.
                client.InnerChannel.OperationTimeout = TimeSpan.FromSeconds(10);
                client.UpdateAllIncidentCounts();
                client.UpdateIncidentCountsUpdatedYesterday();
                client.UpdateIncidentCountsUpdatedYesterday();
            }
            // One UpdateAllIncidentCounts call and two UpdateIncidentCountsUpdatedYesterday calls
            // must arrive as counts 1 and 2.
            Assert.Equal(1, service.AllCounts);
            Assert.Equal(2, service.YesterdayCounts);
        }
        finally
        {
            // Abort tears the host down at once instead of waiting for channels to close
            // gracefully.
            host.Abort();
        }
    }
}
