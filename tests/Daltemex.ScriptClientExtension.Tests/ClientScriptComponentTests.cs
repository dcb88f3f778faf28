/*
 * One shared ClientEngineFixture serves all tests in the class through IClassFixture. It publishes
 * two sheets, an input item, two scripts, a timed task, a value-changed task and a configuration
 * item listing both tasks as active. It builds the client script component from that
 * configuration, enables execution and starts monitoring the default source. Each test reads
 * results through its own connection, polling cells until the scripts' writes appear. Since the
 * component and sheets are shared and test order is not fixed, each test checks a different cell.
 * Dispose shuts the component down before it stops the server.
 */
using System;
using System.Threading;
using Daltemex.Data;
using Daltemex.Data.Tests;
using Daltemex.Script;
using Xunit;

namespace Daltemex.ScriptClientExtension.Tests
{
    /// <summary>
    /// The data server with a timed and a value-changed task assigned to the client (its
    /// configuration item), and the process's script component built for them as the script
    /// engine builds it.
    /// </summary>
    public sealed class ClientEngineFixture : IDisposable
    {
        /// <summary>
        /// The root of all published test data. Scripts and cell paths are built by appending to
        /// it.
        /// </summary>
        public const string Folder = "||Data|Client";

        public ClientEngineFixture()
        {
            Server = new DataServerFixture();
            Connection = Server.Connect();
            Component = Server.On(() =>
            {
                var folder = Connection.EnsureFullPath(Folder);
                var scripts = Connection.AppendPublishFolder(folder, "Scripts");
                var tasks = Connection.AppendPublishFolder(folder, "Tasks");
                Connection.AppendPublishItem(folder, new BackboneDataItem("Sheet1", new BackboneDataSheet(), BackboneDataType.DataSheetDataType));
                Connection.AppendPublishItem(folder, new BackboneDataItem("Sheet2", new BackboneDataSheet(), BackboneDataType.DataSheetDataType));
                Connection.AppendPublishItem(folder, new BackboneDataItem("Input", "start", BackboneDataType.StringDataType));
                // Tick writes "tick" into Sheet1!A1 on each run.
                Connection.AppendPublishItem(scripts, ScriptItem("Tick", "Application.Data.GetSheet('" + Folder + "|Sheet1')['A1'].Value = 'tick'\n"));
                // Echo writes "changed:" plus the changed item into Sheet2!A1, which records what
                // triggered it.
                Connection.AppendPublishItem(scripts, ScriptItem("Echo", "Application.Data.GetSheet('" + Folder + "|Sheet2')['A1'].Value = 'changed:' + str(Context.ChangedItem)\n"));
                // Runs Tick every 1000 ms.
                Connection.AppendPublishItem(tasks, new BackboneDataItem("Timed",
                    "<ScriptEvent><ScriptName>" + Folder + "|Scripts|Tick</ScriptName><RunMode>Timed</RunMode><TimedSettings Interval=\"1000\"/></ScriptEvent>", BackboneDataType.ScriptTaskDataType));
                // Runs Echo when Sheet1!B1 changes.
                Connection.AppendPublishItem(tasks, new BackboneDataItem("Watch",
                    "<ScriptEvent><ScriptName>" + Folder + "|Scripts|Echo</ScriptName><RunMode>ValueChanged</RunMode>" +
                    "<WatchedLocators><WatchedLocator>" + Folder + "|Sheet1!B1</WatchedLocator></WatchedLocators></ScriptEvent>", BackboneDataType.ScriptTaskDataType));
                // The configuration enables task execution and lists both tasks as active by path.
                // The factory reads it to decide which tasks this client runs.
                var config = new BackboneDataItem("Config",
                    "<scripttasklist><scripttaskexecution enabled=\"true\"/><task active=\"True\" path=\"" + Folder + "|Tasks|Timed\"/>" +
                    "<task active=\"True\" path=\"" + Folder + "|Tasks|Watch\"/></scripttasklist>", BackboneDataType.StringDataType);
                Connection.AppendPublishItem(folder, config);

                // The last argument maps a status to text and here always returns an empty string.
                var component = ClientScriptComponentFactory.GetScriptComponent(Connection, config, ClientScriptComponentFactory.GetDefaultAPIImplementors(Connection), status => string.Empty);
                component.EnableScriptExecution();
                component.GetDefaultSource().StartMonitoring();
                return component;
            });
        }

        public DataServerFixture Server { get; private set; }

        public BackboneConnection Connection { get; private set; }

        public IClientScriptComponent Component { get; private set; }

        /// <summary>
        /// Wraps plain script text in ScriptItem XML, the form in which script items are stored.
        /// </summary>
        private static BackboneDataItem ScriptItem(string name, string script)
        {
            return new BackboneDataItem(name, ScriptItemProcessor.GetXml(new ScriptItem { Script = script }), BackboneDataType.ScriptDataType);
        }

        public void Dispose()
        {
            // The component is shut down through the server's On call while the server is still
            // running, before the server is disposed.
            Server.On(() => Component.Shutdown());
            Server.Dispose();
        }
    }

    public class ClientScriptComponentTests : IClassFixture<ClientEngineFixture>
    {
        private readonly ClientEngineFixture _Engine;

        public ClientScriptComponentTests(ClientEngineFixture engine)
        {
            _Engine = engine;
        }

        /// <summary>
        /// Returns null while the cell does not resolve yet, or when its value is not a string, so
        /// callers can poll until a script creates it.
        /// </summary>
        private static string CellValue(BackboneConnection reader, string cell)
        {
            var pointer = reader.ResolvePointer(ClientEngineFixture.Folder + "|" + cell);
            return pointer.IsValid ? reader[pointer].Value as string : null;
        }

        [Fact]
        public void TimedTask_RunsAndIsLogged()
        {
            var reader = _Engine.Server.Connect();
            DataServerFixture.WaitFor(() => CellValue(reader, "Sheet1!A1") == "tick");
            // The execution log must contain the timed task's full path once it has run.
            DataServerFixture.WaitFor(() => _Engine.Component.ExecutionLogManager.GetExecutionLogs().Contains(ClientEngineFixture.Folder + "|Tasks|Timed"));
        }

        [Fact]
        public void ValueChangedTask_RunsWhenTheWatchedCellChanges()
        {
            var reader = _Engine.Server.Connect();
            // Two seconds covers at least one timed run. Tick writes only Sheet1!A1 and not the
            // watched B1, so Sheet2!A1 must still be empty.
            Thread.Sleep(2000);
            Assert.Null(CellValue(reader, "Sheet2!A1"));

            // CellLocation(1, 2) is B1, the watched cell, so creating it is the change that
            // triggers Echo.
            _Engine.Server.On(() => ((BackboneDataSheet)reader[ClientEngineFixture.Folder + "|Sheet1"].Value).CreateCell(new Daltemex.BackboneShared.CellLocation(1, 2), "new", true));

            DataServerFixture.WaitFor(() => CellValue(reader, "Sheet2!A1") != null);
            // Context.ChangedItem appears as the full locator of the changed cell,
            // "||Data|Client|Sheet1!B1".
            Assert.Equal("changed:" + ClientEngineFixture.Folder + "|Sheet1!B1", CellValue(reader, "Sheet2!A1"));
        }

        [Fact]
        public void ManualRequest_RunsTheScriptOnce()
        {
            var reader = _Engine.Server.Connect();
            // The fixture publishes no Manual script or task, so the run uses the script text
            // passed here, with the command info's Path naming the task.
            _Engine.Component.AddManualScriptRequest(ClientEngineFixture.Folder + "|Scripts|Manual", new ScriptCommandInfo("None") { Path = ClientEngineFixture.Folder + "|Tasks|Manual" },
                "print('manual')\nApplication.Data.GetSheet('" + ClientEngineFixture.Folder + "|Sheet2')['C3'].Value = 'manual'\n");

            DataServerFixture.WaitFor(() => CellValue(reader, "Sheet2!C3") == "manual");
        }
    }
}
