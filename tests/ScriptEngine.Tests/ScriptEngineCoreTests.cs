/*
 * Runs a ScriptEngineCore against the DataServerFixture's server and checks both ways a script
 * gets run: an active timed task listed in the engine's Settings|Config item, and a run-task
 * command sent to the engine folder. Scripts write into cells of one sheet, which the test reads
 * back through its own writer connection. Work on the connections and the engine goes through
 * _Fixture.On, while WaitFor polls for cell values and the engine's published status.
 */
using System;
using Daltemex.Data;
using Daltemex.Data.Tests;
using Daltemex.Script;
using Daltemex.ScriptEngine.Service;
using Xunit;

namespace ScriptEngine.Tests
{
    public class ScriptEngineCoreTests : IDisposable
    {
        private const string EngineFolder = "||System|Installed|Script Engine";
        private readonly DataServerFixture _Fixture = new DataServerFixture();

        public void Dispose()
        {
            _Fixture.Dispose();
        }

        private static BackboneDataItem Script(string name, string code)
        {
            // Wraps the code in a ScriptItem and stores its XML as the item value with the script
            // data type.
            return new BackboneDataItem(name, ScriptItemProcessor.GetXml(new ScriptItem { Script = code }), BackboneDataType.ScriptDataType);
        }

        private static string Cell(BackboneConnection reader, string cell)
        {
            // Returns null when the cell pointer does not resolve or its value is not a string,
            // which the waits below read as not yet written.
            var pointer = reader.ResolvePointer("||Data|Demo|Sheet1!" + cell);
            return pointer.IsValid ? reader[pointer].Value as string : null;
        }

        [Fact]
        public void Engine_RunsTheAssignedTaskAndARunTaskCommand_PublishesItsStatus()
        {
            var writer = _Fixture.Connect();
            _Fixture.On(() =>
            {
                var demo = writer.EnsureFullPath("||Data|Demo");
                // The sheet is published before the scripts that write into it.
                writer.AppendPublishItem(demo, new BackboneDataItem("Sheet1", new BackboneDataSheet(), BackboneDataType.DataSheetDataType));
                writer.AppendPublishItem(demo, Script("Timed", "Application.Data.GetSheet('||Data|Demo|Sheet1')['A1'].Value = 'timed'\n"));
                writer.AppendPublishItem(demo, Script("OnRequest", "Application.Data.GetSheet('||Data|Demo|Sheet1')['A2'].Value = 'requested ' + str(Context.ChangedItem)\n"));
                // The task points at the Timed script by full path and asks for a run every 60000
                // ms.
                writer.AppendPublishItem(demo, new BackboneDataItem("Task",
                    "<ScriptEvent><ScriptName>||Data|Demo|Timed</ScriptName><RunMode>Timed</RunMode><TimedSettings Interval=\"60000\"/></ScriptEvent>", BackboneDataType.ScriptTaskDataType));
                // The engine's config item turns task execution on and lists the task above as
                // active by its path.
                writer.AppendPublishItem(writer.EnsureFullPath(EngineFolder + "|Settings"), new BackboneDataItem("Config",
                    "<scripttasklist><scripttaskexecution enabled=\"true\"/><task active=\"True\" path=\"||Data|Demo|Task\"/></scripttasklist>", BackboneDataType.StringDataType));
            });

            var engine = _Fixture.On(() =>
            {
                var core = new ScriptEngineCore();
                core.StartUp();
                return core;
            });

            try
            {
                // The timed task runs at once and then each minute (its interval).
                DataServerFixture.WaitFor(() => Cell(writer, "A1") == "timed", TimeSpan.FromSeconds(75));
            }
            catch (TimeoutException)
            {
                // The message gathers the engine's published status, whether the engine's own
                // connection is initialized and what that connection sees in A1, so a script that
                // never ran can be told from a value that did not reach this writer.
                var status = writer[EngineFolder + "|Current Status"];
                var own = engine.DataServer;
                throw new TimeoutException(string.Format("No timed run was seen: engine status {0}, its connection initialized {1}, A1 there {2}.",
                    status == null ? "(none)" : status.Value, own != null && own.IsInitialized, own == null ? "(no connection)" : Cell(own, "A1")));
            }
            // After the timed run the engine's published status is expected to be Ready.
            Assert.Equal("Ready", writer[EngineFolder + "|Current Status"].Value);

            // Command 9 sent to the engine folder carries a script list; the change attribute is
            // what the script gets as Context.ChangedItem, so A2 should become "requested "
            // followed by that cell path.
            _Fixture.On(() => writer.SendCommand(EngineFolder, 9,
                "<scripts><script path=\"||Data|Demo|OnRequest\" runmode=\"None\" taskpath=\"||Data|Demo|Manual\" change=\"||Data|Demo|Sheet1!B1\"/></scripts>"));
            DataServerFixture.WaitFor(() => Cell(writer, "A2") != null);
            Assert.Equal("requested ||Data|Demo|Sheet1!B1", Cell(writer, "A2"));

            // Shutting down is expected to move the published status to NotReady.
            _Fixture.On(() => engine.ShutDown());
            DataServerFixture.WaitFor(() => (string)writer[EngineFolder + "|Current Status"].Value == "NotReady");
        }
    }
}
