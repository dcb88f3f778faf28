/*
 * Tests EventLogWriter against a Mono event log redirected into a temporary folder, checking that
 * MessageWritten is raised and that the entry can be read back from the Application log by its
 * message and source.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Daltemex.Common.Diagnostics;
using Xunit;

namespace Daltemex.Tests
{
    public class EventLogTests
    {
        [Fact]
        public void Writer_writes_the_entry_and_reports_it()
        {
            using (var folder = new TempFolder())
            {
                // Mono keeps the event log in files under this folder.
                var previous = Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE");
                // The "local:" prefix plus a folder selects a file store in that folder; the
                // previous value is restored in finally so the setting does not leak into other
                // tests.
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + folder.Path);
                try
                {
                    var writer = new EventLogWriter(false);
                    EventLogEventArgs written = null;
                    writer.MessageWritten += (s, e) => written = e;

                    writer.Write("DaltemexTests", "disk is low", EventLogEntryType.Warning, EventLogArea.AgentServiceExecuteError);

                    Assert.NotNull(written);
                    using (var log = new EventLog("Application"))
                    {
                        // The entry is matched on both message and source, so other entries in the
                        // log cannot satisfy the check.
                        Assert.Contains(log.Entries.Cast<EventLogEntry>(), entry => entry.Message == "disk is low" && entry.Source == "DaltemexTests");
                    }
                }
                finally
                {
                    Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", previous);
                }
            }
        }
    }
}
