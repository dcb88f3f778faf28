/*
 * Tests the SQLLink service both hosted as a Mono service and run from its interactive window,
 * judging start and stop only by lines appended to the service's log file. The log length at
 * construction is kept so Log returns just the text written during the test, and the
 * DataServerFixture supplies the port the start line must name.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Daltemex.Data.Tests;
using Daltemex.Proxy.Tests;
using Daltemex.SQLLink;
using Xunit;

namespace SqlLinkService.Tests
{
    /// <summary>
    /// The SQLLink service (088) starting its engine host on the data server of the settings and
    /// stopping it; the host's lines go to the service's log beside the program (this output folder).
    /// </summary>
    public class SqlLinkServiceTests : IDisposable
    {
        private readonly DataServerFixture _DataServer = new DataServerFixture();
        /// <summary>
        /// Log length when this test instance was built, or 0 when there was no log yet.
        /// </summary>
        private readonly long _LogStart = File.Exists(Logger.Instance.FileName) ? new FileInfo(Logger.Instance.FileName).Length : 0;

        public void Dispose()
        {
            _DataServer.Dispose();
        }

        private string Started
        {
            get { return "Daltemex SQLLink 4 Service host started, data server 127.0.0.1:" + _DataServer.Server.Port + "."; }
        }

        private const string Disconnected = "Daltemex SQLLink 4 Service host disconnected.";

        /// <summary>What the log got since this test began.</summary>
        private string Log()
        {
            if (!File.Exists(Logger.Instance.FileName))
            {
                return string.Empty;
            }
            // FileShare.ReadWrite lets the test read while the service still holds the log open
            // for writing.
            using (var file = new FileStream(Logger.Instance.FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                file.Position = _LogStart;
                return new StreamReader(file).ReadToEnd();
            }
        }

        [Fact]
        public void TheServiceStartsItsEngineHostAndDisconnectsItWhenStopped()
        {
            // The disconnect line must be absent while the service runs and must appear after the
            // using block ends.
            using (new MonoService("SqlLinkService.exe"))
            {
                MonoService.WaitFor(() => Log().Contains(Started));
                Assert.DoesNotContain(Disconnected, Log());
            }
            MonoService.WaitFor(() => Log().Contains(Disconnected));
        }

        [Fact]
        public void TheInteractiveWindowRunsTheServiceWhileItIsOpen()
        {
            var form = new MainForm { SQLLinkService = new Service() };
            form.Show();
            MonoService.WaitFor(() =>
            {
                // Pumps the window's messages on each poll, since the test thread runs no message
                // loop of its own.
                Application.DoEvents();
                return Log().Contains(Started);
            });
            Assert.Equal("Running", form.Status);

            form.Close();
            // Status and the disconnect line are checked straight after Close, without waiting.
            Assert.Equal("Stopped", form.Status);
            Assert.Contains(Disconnected, Log());
        }
    }
}
