/*
 * Feeds LogServerMonitorForm the messages a LogServerBroker builds. It calls the form's private
 * ServerMessageReceived by reflection with a null sender, then reads private labels, the status
 * list box and the _RunningTime field by name. Renaming any of those private members breaks these
 * tests.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Daltemex.Moxie.LogServer;
using Daltemex.Moxie.LogServer.PerformanceCounters;
using Daltemex.Moxie.LogServerMonitor;
using Daltemex.Moxie.NamedPipes;
using Xunit;

/// <summary>
/// WCF named pipes do not connect under Mono: the window's message handling is handed the
/// messages the log server's broker builds, as its pipe client would hand them on.
/// </summary>
public class LogServerMonitorFormTests
{
    private static void Receive(Form form, IPCMessageData message)
    {
        form.GetType().GetMethod("ServerMessageReceived", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(form, new object[] { null, new EventArgs<IPCMessageData>(message) });
    }

    private static T Field<T>(Form form, string name)
    {
        return (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
    }

    [Fact]
    public void TheBrokersCountersStatusLinesAndStartTimeReachTheWindow()
    {
        LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.ContainerReceived, 3);
        LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.DatabaseRecordsToProcess, 500);
        LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.DatabaseLogsSuccessful, 7);
        LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.DatabaseProcessingTime, TimeSpan.FromSeconds(2).Ticks);
        // An unstarted broker still answers RunningStats with the counters raised just above.
        var counters = new LogServerBroker("Log Server").ProcessClientRequest(new IPCMessageData { Key = (int)LogServerNamedPipeMessage.RunningStats });

        using (var form = new LogServerMonitorForm())
        {
            Receive(form, counters);
            Assert.Equal("3", Field<Label>(form, "labelContainersReceived").Text);
            Assert.Equal("7", Field<Label>(form, "labelDatabaseLogsSuccessful").Text);
            Assert.Equal("500", Field<Label>(form, "labelDatabaseRecordsToProcess").Text);
            // Two seconds of ticks appear as "0.00:00:02".
            Assert.Equal("0.00:00:02", Field<Label>(form, "labelDatabaseProcessingTime").Text);
            // 250 matches the 500 records to process over the 2 seconds of processing time.
            Assert.Equal("250", Field<Label>(form, "labelRecordsPerSecond").Text);

            // A status line, as the broker sends it to its monitor.
            Receive(form, new IPCMessageData { Key = (int)LogServerTraces.Category.General, Value = "Log server startup is complete." });
            Assert.Contains("Log server startup is complete.", Field<ListBox>(form, "statusListBox").Items.Cast<object>().Select(i => i.ToString()));

            // The start time, as the broker's timer sends it.
            Receive(form, new IPCMessageData { Key = (int)LogServerNamedPipeMessage.RunningTime, Value = "2024-03-05 14:07:09" });
            Assert.Equal(new DateTime(2024, 3, 5, 14, 7, 9), Field<DateTime>(form, "_RunningTime"));
        }
    }
}
