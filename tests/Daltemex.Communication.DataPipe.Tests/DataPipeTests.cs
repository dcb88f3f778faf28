/*
 * Drives the data pipe client against an in-process server host. The tests cover the initial load
 * of cells and sheet names, sending an update, live updates, removing a cell with an empty value,
 * joining a line split across reads, a bad locator, disconnect, reconnect, and saving and
 * restoring the cell table. Each test gets a new server and pipe. Dispose disconnects the pipe
 * before it disposes the server. Smaller classes test parsing, comparing and enumerating locators,
 * and the certificate settings extensions on an int-keyed dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using DataPipeServer;
using Daltemex.Communication.DataPipe;
using Xunit;

// DataPipe keeps its cell table, receive buffer and sheet names in statics: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Daltemex.Communication.DataPipe.Tests
{
    public class DataPipeTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system choose a free port. Tests read it back through Port.
        /// </summary>
        private readonly DataPipeServerHost _server = new DataPipeServerHost(0);
        private readonly DataPipe _pipe = new DataPipe { UniqueIdentifier = "client-1", ApplicationName = "tests", VersionString = "1.0" };
        private readonly List<DPClientLogEvent> _logs = new List<DPClientLogEvent>();
        /// <summary>
        /// Set by either handler below once the initial load is over. The live-update test waits on
        /// it.
        /// </summary>
        private bool _loadEnded;

        public DataPipeTests()
        {
            // Seeded before Start, so the cell is part of the initial load that ConnectAndLoad
            // waits for.
            _server.SetCell(1, 2, 3, "hello");
            _server.SetSheetName(1, "Prices");
            _server.Start();
            _pipe.IndicateLog += (s, e) => { lock (_logs) { _logs.Add(e); } };
            // Data that arrives with LoadingInitialServerData false means the load has ended.
            _pipe.DataReceived += (s, e) => { if (!e.LoadingInitialServerData) { _loadEnded = true; } };
            // A heartbeat after the first sheet name has arrived also marks the load as ended.
            _pipe.HeartBeatReceived += (s, e) => { if (DataPipe.SheetNames[0] != null) { _loadEnded = true; } };
            _pipe.InitializeSocket(false, new Dictionary<int, string>());
        }

        public void Dispose()
        {
            _pipe.DisconnectFromServer();
            _server.Dispose();
        }

        private string At(int sheet, int row, int column)
        {
            // Reads through the pipe's indexer. A cell that is absent reads as "", as the asserts
            // on missing cells show.
            return _pipe[new DataPipeCell(sheet, row, column)];
        }

        private void ConnectAndLoad()
        {
            _pipe.ConnectToServer("127.0.0.1", _server.Port);
            // Waits up to 30 s for both the seeded cell and the twentieth sheet name, so the load
            // of cells and of sheet names has both arrived.
            Assert.True(SpinWait.SpinUntil(() => At(1, 2, 3) == "hello" && DataPipe.SheetNames[19] == "Sheet20", 30000));
        }

        [Fact]
        public void Connects_receives_cells_and_sheet_names_and_sends_an_update()
        {
            string identified = null;
            _server.ClientIdentified += (id, app, version) => identified = id + "/" + app + "/" + version;

            ConnectAndLoad();
            // Add sends the cell to the server, where GetCell sees it below.
            _pipe.Add(new DataPipeCell(1, 4, 5), "world");

            Assert.True(_pipe.DataPipeConnected);
            Assert.Equal("client-1/tests/1.0", identified);
            Assert.Equal("Prices", DataPipe.SheetNames[1]);
            Assert.True(SpinWait.SpinUntil(() => _server.GetCell(1, 4, 5) == "world", 30000));
        }

        [Fact]
        public void Server_updates_after_the_load_arrive_as_live_data_and_an_empty_value_removes_the_cell()
        {
            var live = new List<DataPipeDataStruct>();
            _pipe.DataReceived += (s, e) => { if (!e.LoadingInitialServerData) { lock (live) { live.AddRange(e.ReceivedData); } } };
            ConnectAndLoad();
            Assert.True(SpinWait.SpinUntil(() => _loadEnded, 30000));

            _server.SetCell(2, 1, 1, "live");
            Assert.True(SpinWait.SpinUntil(() => At(2, 1, 1) == "live", 30000));
            // An empty value from the server removes the cell on the client rather than storing
            // "".
            _server.SetCell(1, 2, 3, "");

            Assert.True(SpinWait.SpinUntil(() => !_pipe.ContainsKey(new DataPipeCell(1, 2, 3)), 30000));
            lock (live) { Assert.Contains(live, d => d.Locator == new DataPipeCell(2, 1, 1) && d.Data == "live"); }
        }

        [Fact]
        public void A_line_split_across_reads_is_joined_before_it_is_parsed()
        {
            ConnectAndLoad();

            // Lines are locator, tab, value and a closing "\r". This chunk has no "\r", so nothing
            // is parsed yet.
            _server.SendRaw("S3R1C2\tpa");
            Thread.Sleep(200);
            Assert.Equal("", At(3, 1, 2));
            // Completes "part" with its "\r" and starts another partial line, which the next send
            // finishes.
            _server.SendRaw("rt\rS3R1");
            _server.SendRaw("C3\tnext\r");

            Assert.True(SpinWait.SpinUntil(() => At(3, 1, 3) == "next", 30000));
            Assert.Equal("part", At(3, 1, 2));
        }

        [Fact]
        public void A_bad_locator_aborts_the_rest_of_its_chunk_and_is_logged_as_critical()
        {
            ConnectAndLoad();

            // The bad locator "X9Y9" stops parsing of the rest of the chunk. "kept" before it is
            // stored; the valid "lost" after it is not.
            _server.SendRaw("S4R1C1\tkept\rX9Y9\tbad\rS4R2C1\tlost\r");

            Assert.True(SpinWait.SpinUntil(() => { lock (_logs) { return _logs.Exists(l => l.LogType == LogEventType.Critical && l.Log.Contains("Invalid Locator String Format")); } }, 30000));
            Assert.Equal("kept", At(4, 1, 1));
            Assert.Equal("", At(4, 2, 1));
        }

        [Fact]
        public void A_dropped_connection_raises_disconnected()
        {
            var disconnected = new ManualResetEventSlim();
            _pipe.Disconnected += (s, e) => disconnected.Set();
            ConnectAndLoad();

            // Closes the connection from the server side; the client must notice it and raise
            // Disconnected.
            _server.DropClients();

            Assert.True(disconnected.Wait(30000));
            Assert.False(_pipe.DataPipeConnected);
        }

        [Fact]
        public void After_a_disconnect_a_new_connect_receives_data_again()
        {
            ConnectAndLoad();
            _pipe.DisconnectFromServer();

            // The same pipe object reconnects after DisconnectFromServer.
            _pipe.ConnectToServer("127.0.0.1", _server.Port);
            _server.SetCell(5, 1, 1, "again");

            Assert.True(SpinWait.SpinUntil(() => At(5, 1, 1) == "again", 30000));
        }

        [Fact]
        public void The_cell_table_survives_a_save_and_restore()
        {
            ConnectAndLoad();
            string file = Path.GetTempFileName();
            try
            {
                // Save and restore are static, because the cell table is static.
                DataPipe.SaveDataPipeDataToFile(file);
                _pipe.Remove(new DataPipeCell(1, 2, 3));
                Assert.Equal("", At(1, 2, 3));

                DataPipe.RestoreDataPipeDataFromFile(file);

                Assert.Equal("hello", At(1, 2, 3));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }

    public class DataPipeCellTests
    {
        [Fact]
        public void Locators_parse_to_sheet_row_and_column()
        {
            int sheet, row, column;
            // A traced case: "[S2]R3C4" yields sheet 1, row 3 and column 4.
            Assert.True(DataPipeCell.BreakUpLocator("[S2]R3C4", out sheet, out row, out column));
            Assert.Equal(new[] { 1, 3, 4 }, new[] { sheet, row, column });
            // The sheet must come before the row, and a row of 1000 is refused.
            Assert.False(DataPipeCell.BreakUpLocator("R3S2C4", out sheet, out row, out column));
            Assert.False(DataPipeCell.BreakUpLocator("S2R1000C4", out sheet, out row, out column));

            Assert.Equal(new DataPipeCell(2, 3, 4), DataPipeCell.Parse("T2R3C4"));
            // The fourth argument true makes ToString write the "T" form that Parse reads back.
            Assert.Equal("T2R3C4", new DataPipeCell(2, 3, 4, true).ToString());
        }

        [Fact]
        public void Cells_whose_rows_differ_by_256_do_not_compare_equal()
        {
            // Rows 1 and 257 differ by exactly 256, so a comparison that looked only at the row's
            // low byte would call them equal. Both comparers must give a nonzero and antisymmetric
            // result.
            var low = new DataPipeCell(1, 1, 1);
            var high = new DataPipeCell(1, 257, 1);

            Assert.NotEqual(0, low.CompareTo(high));
            Assert.Equal(-low.CompareTo(high), high.CompareTo(low));
            Assert.NotEqual(0, new DataPipeComparer().Compare(low, high));
            Assert.Equal(-new DataPipeComparer().Compare(low, high), new DataPipeComparer().Compare(high, low));
        }

        [Fact]
        public void The_enumerator_gives_every_cell_from_the_first()
        {
            var cells = new[] { new DataPipeDataStruct(new DataPipeCell(1, 1, 1), "first"), new DataPipeDataStruct(new DataPipeCell(1, 2, 1), "second") };
            var values = new List<string>();

            using (var enumerator = new DataPipeEnumerator(cells))
            {
                while (enumerator.MoveNext())
                {
                    values.Add(enumerator.Current.Value);
                }
            }

            // The values come in array order, starting with the first cell.
            Assert.Equal(new[] { "first", "second" }, values);
        }
    }

    public class ClientCertificateConfigHolderExtensionTests
    {
        [Fact]
        public void Setting_the_store_type_resets_store_name_and_password()
        {
            IDictionary<int, string> config = new Dictionary<int, string>();
            // Each setter returns the dictionary, so calls chain.
            config.SetStoreType("currentuser").SetSubjectName("client").SetSha1Thumbprint("AB12");

            // "currentuser" selects the user store and resets the store name to "my" and the
            // password to "".
            Assert.Equal(nsoftware.IPWorks.CertStoreTypes.cstUser, config.GetStoreType());
            Assert.Equal("my", config.GetStoreName());
            Assert.Equal("", config.GetStorePassword());
            Assert.Equal("client", config.GetSubjectName());
            // An empty dictionary gives the machine store.
            Assert.Equal(nsoftware.IPWorks.CertStoreTypes.cstMachine, new Dictionary<int, string>().GetStoreType());
        }
    }
}
