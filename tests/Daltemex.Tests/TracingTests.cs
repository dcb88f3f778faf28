/*
 * Exercises the file trace listener: a path pattern whose {0} slot takes the current date as
 * yyyy.MM.dd names the log file, and the file holds the written line and a "New Process: " header,
 * while a pattern without the slot is refused with ArgumentException.
 */
using System;
using System.IO;
using Daltemex.Diagnostics;
using Xunit;

namespace Daltemex.Tests
{
    public class TracingTests
    {
        [Fact]
        public void Files_listener_writes_the_day_file_with_a_process_header()
        {
            using (var folder = new TempFolder())
            {
                var listener = new FilesTraceListener(folder.File("{0} - Test.log"));
                listener.WriteLine("first line");
                // Close comes before the read so the text is in the file.
                listener.Close();

                var text = File.ReadAllText(folder.File(DateTime.Now.ToString("yyyy.MM.dd") + " - Test.log"));
                Assert.Contains("New Process: ", text);
                Assert.Contains("first line", text);
            }
        }

        [Fact]
        public void Files_listener_needs_a_date_placeholder()
        {
            Assert.Throws<ArgumentException>(() => new FilesTraceListener("Test.log"));
        }
    }
}
