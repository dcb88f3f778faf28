/*
 * Runs IronPython scripts through ScriptRunner on one shared data-server connection and checks
 * what each run leaves behind. It looks at cells written to sheets and read back through a new
 * connection, errors from RunFailed, debug lines, an execution log on disk and a cancelled endless
 * loop. It also checks the validator's syntax and indentation messages. xunit creates
 * ScriptServerFixture once for the class and gives every test the same server and connection. All
 * tests publish into the same Data folder, so each one uses its own item names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Daltemex.Script.Execution.ScriptExecutionLogs;
using Daltemex.Common;
using Daltemex.Data;
using Daltemex.Data.Tests;
using Daltemex.IdType.IdTypeConstants;
using Daltemex.Script.Execution.Validation;
using Xunit;

namespace Daltemex.Script.Execution.Tests
{
    /// <summary>
    /// One data server and connection for all the runs: the script API keeps its data sources
    /// for the process's connection, as a script engine has one.
    /// </summary>
    public sealed class ScriptServerFixture : IDisposable
    {
        /// <summary>
        /// xunit builds this fixture once for ScriptRunnerTests and disposes it after the class's
        /// last test; the server is created first because Connect is called on it.
        /// </summary>
        public ScriptServerFixture()
        {
            Server = new DataServerFixture();
            Connection = Server.Connect();
        }

        public DataServerFixture Server { get; private set; }

        public BackboneConnection Connection { get; private set; }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    public class ScriptRunnerTests : IClassFixture<ScriptServerFixture>
    {
        private readonly DataServerFixture _Fixture;
        private readonly BackboneConnection _Connection;

        public ScriptRunnerTests(ScriptServerFixture fixture)
        {
            _Fixture = fixture.Server;
            _Connection = fixture.Connection;
        }

        /// <summary>
        /// Wraps the item in a BackboneDataItem and appends it to the root's Data folder inside
        /// _Fixture.On, then returns the item to the caller.
        /// </summary>
        private BackboneDataItem Publish(BackboneConnection connection, string name, object value)
        {
            var item = new BackboneDataItem(name, value);
            _Fixture.On(() => connection.AppendPublishItem(connection.Root.FindChild("Data"), item));
            return item;
        }

        [Fact]
        public void Run_ScriptReadsOneItemAndWritesAnother_SeenByOtherClients()
        {
            var connection = _Connection;
            // The script reads this item through GetMoxieItems, and gets its path back through
            // Context.ChangedItem because it is passed to Run as the changed item. That gives
            // "hello".upper() + " from " + "||Data|Source", which is HELLO from ||Data|Source.
            Publish(connection, "Source", "hello");
            Publish(connection, "Sheet1", new BackboneDataSheet());
            var runner = new ScriptRunner(
                "from System import Array, String\n" +
                "source = Application.GetMoxieItems(Array[String](['||Data|Source']))[0]\n" +
                "Application.Data.GetSheet('||Data|Sheet1')['B2'].Value = source.Value.upper() + ' from ' + str(Context.ChangedItem)\n");
            string[] errors = null;
            // errors stays null when the run succeeds; on failure the assertion message joins the
            // script's errors so they show in the test output.
            runner.RunFailed += (s, e) => errors = e.Errors;

            runner.Run(connection, "||Data|Source", "||Data|Scripts|Copy", false);

            Assert.True(errors == null, errors == null ? null : string.Join("\n", errors));
            // A second connection sees the cell only once the write has reached the server, so the
            // test waits until the pointer resolves before reading it.
            var reader = _Fixture.Connect();
            DataServerFixture.WaitFor(() => reader.ResolvePointer("||Data|Sheet1!B2").IsValid);
            Assert.Equal("HELLO from ||Data|Source", reader["||Data|Sheet1!B2"].Value);
        }

        [Fact]
        public void Run_RangeWriteOutsideTheRange_FailsAndLeavesTheNeighbourCell()
        {
            var connection = _Connection;
            Publish(connection, "Sheet3", new BackboneDataSheet());
            var runner = new ScriptRunner(
                "sheet = Application.Data.GetSheet('||Data|Sheet3')\n" +
                "sheet['C1'].Value = 'keep'\n" +
                "sheet.GetCellRange('A1', 'B2').SetCellValue(2, 0, 'over')\n");
            string[] errors = null;
            runner.RunFailed += (s, e) => errors = e.Errors;

            runner.Run(connection, null, null, false);

            Assert.NotNull(errors);
            var reader = _Fixture.Connect();
            DataServerFixture.WaitFor(() => reader.ResolvePointer("||Data|Sheet3!C1").IsValid);
            Assert.Equal("keep", reader["||Data|Sheet3!C1"].Value);
        }

        [Fact]
        public void Validator_SyntaxError_ReportedWithItsLine()
        {
            var messages = IronPythonScriptValidator.GetAllErrors("x = 1\nif x == 1:\n    y = = 2\n");

            var error = messages.First(m => m.Type == ValidationMessageType.Error);
            Assert.Equal(ValidationMessageCategory.Syntax, error.Category);
            Assert.Equal(3, error.StartLine);
            Assert.Empty(IronPythonScriptValidator.GetAllErrors("x = 1\nif x == 1:\n    y = 2\n"));
        }

        [Fact]
        public void Validator_MixedIndentation_Warned()
        {
            var messages = IronPythonScriptValidator.GetAllErrors("if True:\n    a = 1\nif True:\n \t b = 2\nif True:\n      c = 3\n");

            Assert.Contains(messages, m => m.Category == ValidationMessageCategory.Indentation && m.StartLine == 4);
            Assert.Contains(messages, m => m.Category == ValidationMessageCategory.Indentation && m.StartLine == 6 && m.Type == ValidationMessageType.Warning);
        }

        [Fact]
        public void Run_FolderRequestForAnItemAndAMissingPath_AnswersNoneForBoth()
        {
            var connection = _Connection;
            Publish(connection, "NotAFolder", "text");
            var runner = new ScriptRunner(
                "from System import Array, String\n" +
                "Application.SetResponseTimeOut(5)\n" +
                "folders = Application.GetMoxieFolders(Array[String](['||Data|NotAFolder', '||Data|NoSuchFolder']))\n" +
                "Debug.WriteLine('folders: %s %s' % (folders[0] is None, folders[1] is None))\n");
            var lines = new List<string>();
            runner.DebugMessageWritten += (s, e) => lines.Add(e.Message);
            string[] errors = null;
            runner.RunFailed += (s, e) => errors = e.Errors;

            runner.Run(connection, null, null, false);

            Assert.True(errors == null, errors == null ? null : string.Join("\n", errors));
            Assert.Contains("folders: True True", lines);
        }

        [Fact]
        public void Run_ApplicationListCleared_LaterRunListsNoApplication()
        {
            // The player connects under the known player application Guid and is expected to show
            // in the application list by its name, Cleared Player.
            var player = _Fixture.Connect(new Guid(KnownMoxieFullTrustApps.PlayerApplicationGuid), "Cleared Player", new Version(6, 0));
            // An empty Data folder: the properties asked for are answered as not found.
            _Fixture.On(() => player.AppendPublishFolder(player.ApplicationRemoteFolder, "Data"));
            // Polls until the player's Data folder can be resolved through the shared connection
            // under ||System|Installed|Cleared Player.
            DataServerFixture.WaitFor(() => _Fixture.On(() => _Connection.ResolvePointer("||System|Installed|Cleared Player|Data").IsValid));
            var lines = new List<string>();
            // listed creates a fresh ScriptRunner on each call, runs it on the shared connection
            // and compares the newest apps line. WaitFor polls it until the player is listed, and
            // it is called once more after the list is cleared.
            Func<bool> listed = () =>
            {
                string[] errors = null;
                var runner = new ScriptRunner("Application.SetResponseTimeOut(5)\nDebug.WriteLine('apps: %s' % [a.Name for a in Application.GetMoxieApplications()])\n");
                runner.DebugMessageWritten += (s, e) => lines.Add(e.Message);
                runner.RunFailed += (s, e) => errors = e.Errors;
                runner.Run(_Connection, null, null, false);
                Assert.True(errors == null, errors == null ? null : string.Join("\n", errors));
                return lines.Last(l => l.StartsWith("apps: ")) == "apps: ['Cleared Player']";
            };
            DataServerFixture.WaitFor(listed);

            // Clears the folders of the dynamic application list on the shared connection; the
            // next run must then list no application.
            _Fixture.On(() => _Connection.GetDynamicList(IdTypeConstants.DynamicApplicationListConstant).DataFolders.Clear());

            // The boolean from listed is ignored here: the newest apps line is asserted directly,
            // so a mismatch shows the actual list.
            listed();
            Assert.Equal("apps: []", lines.Last(l => l.StartsWith("apps: ")));
        }

        [Fact]
        public void Run_FailedScript_WritesExecutionLogWithItsError()
        {
            // The variable points the logs into the fixture's folder and is set before the logger
            // instance is built; the test then searches that folder.
            var logs = Path.Combine(_Fixture.Folder, "logs");
            System.Environment.SetEnvironmentVariable("DALTEMEX_SCRIPT_EXECUTION_LOGS", logs);
            var connection = _Connection;
            ScriptExecutionLoggerInstanceManager.BuildScriptExecutionLoggerInstance(connection);
            try
            {
                var runner = new ScriptRunner("Debug.WriteLine('before')\nraise ValueError('broken input')\n");
                var ended = false;
                runner.RunEnded += (s, e) => ended = true;

                // The script raises ValueError, yet RunEnded must still be raised.
                runner.Run(connection, null, "||Data|Scripts|Broken", false);

                Assert.True(ended);
                // Single requires exactly one .contentlog file anywhere under logs. It must
                // contain ScriptExecution, the error text and the debug line written before the
                // error.
                var file = Directory.GetFiles(logs, "*.contentlog", SearchOption.AllDirectories).Single();
                var text = File.ReadAllText(file);
                Assert.Contains("ScriptExecution", text);
                Assert.Contains("broken input", text);
                Assert.Contains("before", text);
            }
            finally
            {
                // Stopping the logger and clearing the variable in finally keeps later tests on
                // the shared fixture from logging into this folder.
                ScriptExecutionLoggerInstanceManager.StopScriptExecutionLoggerInstance();
                System.Environment.SetEnvironmentVariable("DALTEMEX_SCRIPT_EXECUTION_LOGS", null);
            }
        }

        [Fact]
        public void Run_Cancelled_StopsEndlessScriptAndReportsFailure()
        {
            var connection = _Connection;
            var runner = new ScriptRunner("n = 0\nwhile True:\n    n = n + 1\n");
            var source = new CancellationTokenSource();
            runner.ScriptCancellationToken = source.Token;
            string[] errors = null;
            runner.RunFailed += (s, e) => errors = e.Errors;
            // The token is cancelled 500 ms later, while Run is inside the endless loop. The run
            // must report errors, set RunEnd and still list n among its final variable values.
            source.CancelAfter(500);

            runner.Run(connection, null, null, false);

            Assert.NotNull(errors);
            Assert.True(runner.RunEnd.HasValue);
            Assert.Contains(runner.FinalVariableValues, v => v.StartsWith("n = "));
        }

        [Fact]
        public void Run_WriteLeftToTheFlushTimer_IsWrittenBeforeRunReturns()
        {
            var connection = _Connection;
            Publish(connection, "Sheet2", new BackboneDataSheet());
            var runner = new ScriptRunner("Application.Data.GetSheet('||Data|Sheet2')['C3'].Value = 'sent'\n");

            // Nothing waits after Run, so the write must already be on the server when Run
            // returns; a null from the On call means the cell is not there.
            runner.Run(connection, null, null, false);

            Assert.Equal("sent", _Fixture.On(() => connection.ResolvePointer("||Data|Sheet2!C3").IsValid ? (string)connection["||Data|Sheet2!C3"].Value : null));
        }
    }
}
