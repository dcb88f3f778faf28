/*
 * Runs DataPipeClient and DataPipeService against an in-process DataPipeServerHost that acts as
 * the backup server. The primary points at a port nothing listens on, so the service has to fail
 * over. OpenedDataPipe is an xunit class fixture that does four things in turn: it seeds the
 * server with a sheet name and two cells, starts it, builds the service from a config delegate,
 * and opens it once for every test. On dispose it disconnects both links, stops the service task
 * and disposes the server. Because the tests share that connection and server state, each one
 * waits with SpinWait.SpinUntil for the asynchronous state it needs.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using DataPipeServer;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;
using Xunit;

namespace Daltemex.QuickLink.DataPipe.Tests
{
    /// <summary>
    /// The connection manager is process-wide and takes its configuration once: one opened pipe,
    /// whose primary server is down and whose backup is the stand-in server, serves every test.
    /// </summary>
    public sealed class OpenedDataPipe : IDisposable
    {
        public OpenedDataPipe()
        {
            // Port 0 lets the host take any free port, which is read back through Server.Port for
            // the backup address.
            Server = new DataPipeServerHost(0);
            Server.SetSheetName(2, "Scores");
            // The arguments run sheet, row, column. Sheet 2, row 3, column 2 is the cell the
            // client reads as 2!B3.
            Server.SetCell(2, 3, 2, "42");
            Server.SetCell(2, 4, 1, "x");
            Server.Start();

            var config = new DataPipeConfig
            {
                UseDataPipe = true,
                ClientIdentifier = "quicklink-tests",
                ApplicationName = "QuickLink",
                Host = "127.0.0.1",
                Port = UnusedPort().ToString(),
                UseSecondary = true,
                SecondaryHost = "127.0.0.1",
                SecondaryPort = Server.Port.ToString()
            };
            Service = new DataPipeService(() => config);
            Client = new DataPipeClient(new NoLog(), Service);
            // Open only starts the connection attempts, so the tests wait for the links
            // themselves.
            Service.Open();
        }

        public DataPipeServerHost Server { get; private set; }
        public DataPipeService Service { get; private set; }
        public DataPipeClient Client { get; private set; }

        public void Dispose()
        {
            // Both links are closed before the background task stops and the server is disposed.
            Service.DisconnectPrimary();
            Service.DisconnectBackup();
            Service.StopTask();
            Server.Dispose();
        }

        /// <summary>
        /// Binds to port 0 to obtain a free port, then releases it. The primary address therefore
        /// has no listener.
        /// </summary>
        private static int UnusedPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Discards every log call, so the client needs no logging setup.
        /// </summary>
        private sealed class NoLog : ILogService
        {
            public void TypeOfLogService(Type logClass) { }
            public void LogFatal(string message) { }
            public void LogError(string message) { }
            public void LogError(Exception ex) { }
            public void LogError(Exception e, MethodBase method, params object[] values) { }
            public void LogWarn(string message) { }
            public void LogInfo(string message) { }
            public void LogDebug(string message) { }
        }
    }

    public class DataPipeClientTests : IClassFixture<OpenedDataPipe>
    {
        private readonly OpenedDataPipe _pipe;

        public DataPipeClientTests(OpenedDataPipe pipe)
        {
            _pipe = pipe;
        }

        [Fact]
        public void Fails_over_to_the_backup_server_when_the_primary_is_down()
        {
            // The test allows up to 30 seconds for the backup link, while the primary stays down.
            Assert.True(SpinWait.SpinUntil(() => _pipe.Service.IsBackupConnected, 30000));
            Assert.False(_pipe.Service.IsPrimaryConnected);
            Assert.True(_pipe.Client.IsDataPipeConnected);
        }

        [Fact]
        public void Opening_again_while_on_the_backup_replaces_its_connection()
        {
            Assert.True(SpinWait.SpinUntil(() => _pipe.Service.IsBackupConnected, 30000));

            // Each sign-in opens the pipe again, here while the primary is down.
            _pipe.Service.Open();

            // A ClientCount of 1 shows that the second Open replaced the backup connection rather
            // than adding another.
            Assert.True(SpinWait.SpinUntil(() => _pipe.Service.IsBackupConnected && _pipe.Server.ClientCount == 1, 30000));
            // 4!A2 is sheet 4, row 2, column 1, which is the cell the server is then checked at.
            Assert.True(_pipe.Client.UpdateCell("4!A2", "again"));
            Assert.True(SpinWait.SpinUntil(() => _pipe.Server.GetCell(4, 2, 1) == "again", 30000));
        }

        [Fact]
        public void Reads_a_cell_and_a_sheet_from_the_server()
        {
            // Sheet names are taken over with the first cells received after the initial load.
            Assert.True(SpinWait.SpinUntil(() => _pipe.Client.IsDataPipeConnected, 30000));
            _pipe.Server.SetCell(5, 1, 1, "live");
            Assert.True(SpinWait.SpinUntil(() => _pipe.Client.GetSheetNameCollection() != null, 30000));

            Assert.Equal("42", _pipe.Client.GetCellValue("2!B3"));
            Assert.Equal("42", _pipe.Client.GetCellValue(2, 3, 2));
            // A cell that was never set reads as an empty string, not null.
            Assert.Equal("", _pipe.Client.GetCellValue(2, 9, 9));
            // Each cell is rendered as letters, row and value, and both sides are sorted, so the
            // order of GetSheetCells does not matter.
            Assert.Equal(new[] { "B3=42", "A4=x" }.OrderBy(s => s), _pipe.Client.GetSheetCells(2).Select(c => c.NumberToColumn(c.Column) + c.Row + "=" + c.Value).OrderBy(s => s));
            Assert.Equal("Scores", _pipe.Client.GetSheetNameBySheetIndex(2));
            // Index 30 has no stored name, and the client gives Sheet 31, one above the index.
            Assert.Equal("Sheet 31", _pipe.Client.GetSheetNameBySheetIndex(30));
        }

        [Fact]
        public void An_updated_cell_reaches_the_server_and_the_local_copy()
        {
            Assert.True(SpinWait.SpinUntil(() => _pipe.Client.IsDataPipeConnected, 30000));

            Assert.True(_pipe.Client.UpdateCell("3!C5", "new"));

            // The server receives the update asynchronously, so the test waits before it checks
            // both the server copy and the local copy.
            Assert.True(SpinWait.SpinUntil(() => _pipe.Server.GetCell(3, 5, 3) == "new", 30000));
            Assert.Equal("new", _pipe.Client.GetCellValue(3, 5, 3));
            // A negative sheet index throws ArgumentOutOfRangeException rather than returning
            // false.
            Assert.Throws<ArgumentOutOfRangeException>(() => _pipe.Client.UpdateCell(-1, 1, 1, "v"));
        }

        [Fact]
        public void Test_connection_tells_a_reachable_server_from_a_closed_port()
        {
            var reachable = new DataPipeConfig { Host = "127.0.0.1", Port = _pipe.Server.Port.ToString() };
            var closed = new DataPipeConfig { Host = "127.0.0.1", Port = "1" };

            // TestConnection uses only the config passed in, not the service's own. Port 1 on
            // loopback is expected to refuse the connection.
            Assert.True(_pipe.Service.TestConnection(reachable));
            Assert.False(_pipe.Service.TestConnection(closed));
        }
    }
}
