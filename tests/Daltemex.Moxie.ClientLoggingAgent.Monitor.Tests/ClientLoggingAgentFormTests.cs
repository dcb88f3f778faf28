/*
 * Drives the client logging agent's monitor window without a pipe. A LoggingBroker built over a
 * mock configuration produces a real general-statistics reply. That reply and hand-made counter
 * and status messages are passed to the form's private ServerMessageReceived through reflection,
 * and the form's private fields are read back the same way to check the uptime start, timer,
 * labels, status list and last contact time. Dispose removes the folders the test may have
 * created.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Daltemex.ClientLoggingAgent;
using Daltemex.ClientLoggingAgent.Services;
using Daltemex.Moxie.ClientLoggingAgent.Monitor;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.NamedPipes;
using Xunit;

/// <summary>
/// WCF named pipes do not connect under Mono: the window's message handling is handed the
/// messages the client logging agent builds, as its pipe client would hand them on.
/// </summary>
public class ClientLoggingAgentFormTests : IDisposable
{
    /// <summary>
    /// A random eight-character suffix gives each test instance its own client name, so its
    /// database and log folders cannot collide with another run's.
    /// </summary>
    private readonly string _Client = "CLA" + Guid.NewGuid().ToString("N").Substring(0, 8);
    private readonly string _Database = Path.Combine(Path.GetTempPath(), "cla-monitor-" + Guid.NewGuid().ToString("N"));
    private static readonly string Daltemex = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Daltemex");
    /// <summary>
    /// This is evaluated when the instance is built, before the test runs. Dispose deletes the
    /// whole Daltemex folder only when the test created it, and otherwise only this client's
    /// compressed-log folder inside it.
    /// </summary>
    private readonly bool _CreatedDaltemex = !Directory.Exists(Daltemex);

    public void Dispose()
    {
        var cache = CommonMethods.BuildCacheConfigForLoggingService();
        // The simulator folder sits beside the logging cache: the cache path is cut at its last
        // separator, and "CLA Simulators" and the client name are joined to that parent.
        foreach (var folder in new[] { _Database, Path.Combine(cache.Substring(0, cache.LastIndexOf(Path.DirectorySeparatorChar)), "CLA Simulators", _Client),
            _CreatedDaltemex ? Daltemex : Path.Combine(Daltemex, "Moxie", "Compressed Logs", _Client) })
        {
            // Only IOException and its subclasses are swallowed. A folder that was never created
            // throws DirectoryNotFoundException, which is one of them, so it is skipped and the
            // other folders are still deleted.
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }
    }

    private static void Receive(Form form, IPCMessageData message)
    {
        // The handler is called with a null sender and the message wrapped in
        // EventArgs<IPCMessageData>, the argument shape the window's handler takes.
        form.GetType().GetMethod("ServerMessageReceived", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(form, new object[] { null, new EventArgs<IPCMessageData>(message) });
    }

    private static T Field<T>(Form form, string name)
    {
        // The value is cast to T, so the type given must match the field's declared type.
        return (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
    }

    [Fact]
    public void TheAgentsStatisticsCountersAndStatusLinesReachTheWindow()
    {
        var agent = new LoggingBroker(new MockConfigurationMonitorService(new ClientLogServerConfiguration { LogServer = "127.0.0.1" }), null, _Client, _Database);
        var statistics = agent.ProcessClientRequest(new IPCMessageData { Key = (int)ClientPipeMessage.RequestGeneralStats });

        using (var form = new ClientLoggingAgentForm())
        {
            // The statistics answer: its start time becomes the uptime's start.
            Receive(form, statistics);
            // The Value is a comma-separated list; the start time is the text after the first '|'
            // in its first item.
            var started = statistics.Value.Split(',').First().Split('|')[1];
            Assert.Equal(DateTime.ParseExact(started, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), Field<DateTime>(form, "_RunningTime"));
            Assert.True(Field<Timer>(form, "timerRunningTime").Enabled);
            // This is read before any counter message arrives, so the later "5" can only come from
            // the ContainersSent message.
            Assert.Equal("0", Field<Label>(form, "labelContainersSent").Text);

            // Counters as the agent sends them (CommonMethods.SendStatusInformationToMonitor).
            Receive(form, new IPCMessageData { Key = (int)ServerPipeMessage.ContainersSent, Value = "5" });
            Receive(form, new IPCMessageData { Key = (int)ServerPipeMessage.StatusRequestsFailed, Value = "2" });
            Assert.Equal("5", Field<Label>(form, "labelContainersSent").Text);
            Assert.Equal("2", Field<Label>(form, "labelFailedStatus").Text);

            // A status line that shows the log server was reached.
            Receive(form, new IPCMessageData { Key = IPCMessageType.StatusInformation, Value = "Upload complete" });
            Assert.Contains("Upload complete", Field<ListBox>(form, "statusListBox").Items.Cast<object>().Select(i => i.ToString()));
            // default(DateTime) is DateTime.MinValue, so any contact time the status line set
            // makes this pass.
            Assert.NotEqual(default(DateTime), Field<DateTime>(form, "_LastContactDateTime"));
        }
    }
}
