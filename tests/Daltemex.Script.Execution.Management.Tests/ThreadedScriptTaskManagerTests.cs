/*
 * Drives ThreadedScriptTaskManager against a live data server, one run mode per test. One
 * EngineFixture holds the server and connection for the whole class and sends the engine's logs
 * into its folder. Setup builds a separate folder per test with a script, a task, a run-request
 * folder, an input item and a sheet. Start links the manager's collections to that folder. The
 * script writes "ran:" plus the run's changed item into cell A1, so a test can read CellValue to
 * see whether and why the task ran. Each manager is shut down in a finally block.
 */
using System;
using System.Threading;
using Daltemex.Data;
using Daltemex.Data.Tests;
using Daltemex.Script.Decorators;
using Xunit;

namespace Daltemex.Script.Execution.Management.Tests
{
    /// <summary>
    /// One data server and engine connection for all the tests (the script API keeps its data
    /// sources for the process's connection); each test uses its own folder.
    /// </summary>
    public sealed class EngineFixture : IDisposable
    {
        /// <summary>
        /// The log variable is set before connecting, so every run's log goes into the fixture's
        /// folder.
        /// </summary>
        public EngineFixture()
        {
            Server = new DataServerFixture();
            // The engine writes each run to the script execution log: here, into the test's folder.
            Environment.SetEnvironmentVariable("DALTEMEX_SCRIPT_EXECUTION_LOGS", System.IO.Path.Combine(Server.Folder, "logs"));
            Connection = Server.Connect();
        }

        public DataServerFixture Server { get; private set; }

        public BackboneConnection Connection { get; private set; }

        public void Dispose()
        {
            // The variable is cleared before the server is disposed, so later test classes get the
            // default log location.
            Environment.SetEnvironmentVariable("DALTEMEX_SCRIPT_EXECUTION_LOGS", null);
            Server.Dispose();
        }
    }

    /// <summary>
    /// xUnit builds one EngineFixture for the whole class and passes it to each test instance, so
    /// tests share a connection and tell themselves apart only by folder name.
    /// </summary>
    public class ThreadedScriptTaskManagerTests : IClassFixture<EngineFixture>
    {
        private readonly DataServerFixture _Fixture;
        private readonly BackboneConnection _Connection;

        public ThreadedScriptTaskManagerTests(EngineFixture fixture)
        {
            _Fixture = fixture.Server;
            _Connection = fixture.Connection;
        }

        /// <summary>Makes ||Data|name with a Scripts folder holding the script, a Tasks folder holding the task, and Sheet1.</summary>
        private BackboneDataFolder Setup(string name, string script, string taskXml)
        {
            return _Fixture.On(() =>
            {
                // Each test passes its own name, so this folder never already holds the items
                // appended below.
                var folder = _Connection.EnsureFullPath("||Data|" + name);
                var scripts = _Connection.AppendPublishFolder(folder, "Scripts");
                var tasks = _Connection.AppendPublishFolder(folder, "Tasks");
                // Only the manual-run test writes into RunRequests, but Start links it for every
                // test.
                _Connection.AppendPublishFolder(folder, "RunRequests");
                _Connection.AppendPublishItem(folder, new BackboneDataItem("Sheet1", new BackboneDataSheet(), BackboneDataType.DataSheetDataType));
                // The item that ValueChanged tasks watch; it starts as "start" and the tests
                // change it.
                _Connection.AppendPublishItem(folder, new BackboneDataItem("Input", "start", BackboneDataType.StringDataType));
                _Connection.AppendPublishItem(scripts, new BackboneDataItem("Script", ScriptItemProcessor.GetXml(new ScriptItem { Script = script }), BackboneDataType.ScriptDataType));
                _Connection.AppendPublishItem(tasks, new BackboneDataItem("Task", taskXml, BackboneDataType.ScriptTaskDataType));
                return folder;
            });
        }

        private ThreadedScriptTaskManager Start(BackboneDataFolder folder)
        {
            // Enabled in the initializer, before any task is linked.
            var manager = new ThreadedScriptTaskManager(_Connection, _Fixture.Dispatcher.Thread) { IsEnabled = true };
            _Fixture.On(() =>
            {
                // Linking the folders is what hands the task and the request folder to the
                // manager.
                manager.ScriptTasks.LinkToFolder(folder.FindChild("Tasks"));
                manager.ManualRunRequests.LinkToFolder(folder.FindChild("RunRequests"));
            });
            return manager;
        }

        private static string WriteCell(string name)
        {
            // str(Context.ChangedItem) gives "None" for a run without a changed item, and the
            // item's locator for a value-changed or requested run.
            return "Application.Data.GetSheet('||Data|" + name + "|Sheet1')['A1'].Value = 'ran:' + str(Context.ChangedItem)\n";
        }

        private static string CellValue(BackboneConnection reader, string name)
        {
            var pointer = reader.ResolvePointer("||Data|" + name + "|Sheet1!A1");
            // The pointer stays invalid until the script first writes A1, so null means "not run
            // yet".
            return pointer.IsValid ? reader[pointer].Value as string : null;
        }

        [Fact]
        public void TimedTask_RunsItsScript()
        {
            // A Timed task with a 1000 ms interval that is active by default.
            var folder = Setup("Timed", WriteCell("Timed"),
                "<ScriptEvent><ScriptName>||Data|Timed|Scripts|Script</ScriptName><RunMode>Timed</RunMode><TimedSettings Interval=\"1000\"/></ScriptEvent>");
            var manager = Start(folder);
            try
            {
                var reader = _Fixture.Connect();
                DataServerFixture.WaitFor(() => CellValue(reader, "Timed") != null);
                // A timed run has no changed item, so the cell reads "ran:None".
                Assert.Equal("ran:None", CellValue(reader, "Timed"));
                // Waits until the task has a result or is idle again, so Shutdown does not fall in
                // the middle of a run.
                DataServerFixture.WaitFor(() => manager.ScriptTasks[0].LastRunSucceed.HasValue || manager.ScriptTasks[0].Status == ScriptEventStatus.Idle);
            }
            finally
            {
                manager.Shutdown();
            }
        }

        [Fact]
        public void ValueChangedTask_RunsWhenTheWatchedItemChanges()
        {
            var folder = Setup("Watch", WriteCell("Watch"),
                "<ScriptEvent><ScriptName>||Data|Watch|Scripts|Script</ScriptName><RunMode>ValueChanged</RunMode>" +
                "<WatchedLocators><WatchedLocator>||Data|Watch|Input</WatchedLocator></WatchedLocators></ScriptEvent>");
            var manager = Start(folder);
            try
            {
                var reader = _Fixture.Connect();
                // A three-second pause that shows the ValueChanged task does not run just for
                // being linked.
                Thread.Sleep(3000);
                Assert.Null(CellValue(reader, "Watch"));

                // The change is written from another connection.
                _Fixture.On(() => reader["||Data|Watch|Input"].Value = "changed");

                DataServerFixture.WaitFor(() => CellValue(reader, "Watch") != null);
                // The run carries the watched item's locator as its changed item.
                Assert.Equal("ran:||Data|Watch|Input", CellValue(reader, "Watch"));
            }
            finally
            {
                manager.Shutdown();
            }
        }

        [Fact]
        public void ManualRunRequest_RunsTheInactiveTaskAndIsRemoved()
        {
            // An inactive Timed task, which runs only through a manual request.
            var folder = Setup("Manual", WriteCell("Manual"),
                "<ScriptEvent><ScriptName>||Data|Manual|Scripts|Script</ScriptName><RunMode>Timed</RunMode><IsActive>false</IsActive></ScriptEvent>");
            var manager = Start(folder);
            try
            {
                var reader = _Fixture.Connect();
                Thread.Sleep(3000);
                Assert.Null(CellValue(reader, "Manual"));

                // A request names the task by its full path and supplies the changed item that the
                // run should see.
                _Fixture.On(() => reader.AppendPublishItem(reader.GetFolder(new BackboneDataPointer("||Data|Manual|RunRequests")), new BackboneDataItem("Request",
                    "<ManualRunRequest><EventName>||Data|Manual|Tasks|Task</EventName><ChangedItemLocator>||Data|Manual|Input</ChangedItemLocator></ManualRunRequest>",
                    BackboneDataType.StringDataType)));

                DataServerFixture.WaitFor(() => CellValue(reader, "Manual") != null);
                Assert.Equal("ran:||Data|Manual|Input", CellValue(reader, "Manual"));
                // Once handled, the request item is removed from the folder.
                DataServerFixture.WaitFor(() => reader.GetFolder(new BackboneDataPointer("||Data|Manual|RunRequests")).Items.Count == 0);
            }
            finally
            {
                manager.Shutdown();
            }
        }

        [Fact]
        public void RunsAfterACancelOfLongRuns_StillRun()
        {
            var folder = Setup("AfterCancel", WriteCell("AfterCancel"),
                "<ScriptEvent><ScriptName>||Data|AfterCancel|Scripts|Script</ScriptName><RunMode>Timed</RunMode><TimedSettings Interval=\"1000\"/></ScriptEvent>");
            var manager = new ThreadedScriptTaskManager(_Connection, _Fixture.Dispatcher.Thread) { IsEnabled = true };
            try
            {
                // The cancel comes before any task is linked.
                manager.CancelLongRunningScriptExecution();
                _Fixture.On(() => manager.ScriptTasks.LinkToFolder(folder.FindChild("Tasks")));

                var reader = _Fixture.Connect();
                DataServerFixture.WaitFor(() => CellValue(reader, "AfterCancel") != null);
                // The timed task still runs after the cancel.
                Assert.Equal("ran:None", CellValue(reader, "AfterCancel"));
            }
            finally
            {
                manager.Shutdown();
            }
        }

        [Fact]
        public void ValueChangedRequests_StopForTasksClearedFromTheCollection()
        {
            var folder = Setup("Cleared", WriteCell("Cleared"),
                "<ScriptEvent><ScriptName>||Data|Cleared|Scripts|Script</ScriptName><RunMode>ValueChanged</RunMode>" +
                "<WatchedLocators><WatchedLocator>||Data|Cleared|Input</WatchedLocator></WatchedLocators></ScriptEvent>");
            // The value-changed request manager on its own, with a collection the test controls,
            // so requests can be counted without any run.
            var tasks = new ScriptTaskDecoratorCollection();
            var manager = new RunRequests.ValueChangedRunRequestManager(_Connection, tasks) { IsEnabled = true };
            var requests = 0;
            // RunRequested can be raised off the test thread, hence Interlocked here and Volatile
            // reads below.
            manager.RunRequested += (s, e) => Interlocked.Increment(ref requests);
            _Fixture.On(() => tasks.LinkToFolder(folder.FindChild("Tasks")));
            var reader = _Fixture.Connect();
            // Pause before the first change, as in the ValueChanged test above.
            Thread.Sleep(3000);
            _Fixture.On(() => reader["||Data|Cleared|Input"].Value = "changed");
            DataServerFixture.WaitFor(() => Volatile.Read(ref requests) > 0);

            // Linking to null empties the collection, so its task's watch should end.
            _Fixture.On(() => tasks.LinkToFolder(null));
            var before = Volatile.Read(ref requests);
            _Fixture.On(() => reader["||Data|Cleared|Input"].Value = "changed again");
            Thread.Sleep(3000);

            // The count has not moved since the clear, so the later change made no request.
            Assert.Equal(before, Volatile.Read(ref requests));
        }
    }
}
