/*
 * Tests two polling services. FileSystemWatcherService raises Created and Changed for a folder
 * scanned at given intervals. FileSystemStorageSpaceWatcherService decides whether a write still
 * leaves a minimum percentage of the drive free.
 */
using System;
using System.IO;
using System.Threading;
using Daltemex.Common.IO.Watching;
using Xunit;

namespace Daltemex.Tests
{
    public class FileWatchingTests
    {
        [Fact]
        public void Watcher_reports_a_file_created_after_the_first_scan()
        {
            using (var folder = new TempFolder())
            {
                File.WriteAllText(folder.File("existing.txt"), "x");
                var created = new ManualResetEventSlim();
                var scanned = new ManualResetEventSlim();
                string name = null;
                // Both intervals are 50 ms so scans repeat quickly enough for the test.
                using (var watcher = new FileSystemWatcherService(folder.Path, TimeSpan.FromMilliseconds(50), TimeSpan.FromMilliseconds(50)))
                {
                    watcher.Created += (s, e) => { name = e.Name; created.Set(); };
                    watcher.Changed += (s, e) => scanned.Set();
                    watcher.StartService();
                    // A change to existing.txt is reported only once the first scan has listed it.
                    for (int i = 0; i < 150 && !scanned.IsSet; i++)
                    {
                        // Each round appends and waits up to 200 ms for Changed, for at most 150
                        // rounds, about 30 s. Only after that is new.txt written, so it is found
                        // by a later scan rather than listed by the first.
                        File.AppendAllText(folder.File("existing.txt"), "x");
                        scanned.Wait(200);
                    }
                    File.WriteAllText(folder.File("new.txt"), "y");

                    // A limit of 30 s stops the test from hanging if Created never fires.
                    Assert.True(created.Wait(TimeSpan.FromSeconds(30)));
                    Assert.Equal("new.txt", name);
                    watcher.StopService();
                }
            }
        }

        [Fact]
        public void Watcher_refuses_a_zero_frequency_and_a_second_start()
        {
            // A zero value for the first interval is rejected when the service is constructed.
            Assert.Throws<ArgumentOutOfRangeException>(() => new FileSystemWatcherService("/tmp", TimeSpan.Zero, TimeSpan.FromSeconds(1)));
            using (var folder = new TempFolder())
            using (var watcher = new FileSystemWatcherService(folder.Path, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1)))
            {
                watcher.StartService();
                // Starting again while the service is running throws.
                Assert.Throws<InvalidOperationException>(() => watcher.StartService());
                watcher.StopService();
            }
        }

        [Fact]
        public void Space_watcher_measures_the_room_left_against_the_whole_drive()
        {
            var drive = new DriveInfo("/");
            // Integer percent of the drive that is free; for example, 1000 free of 4000 gives 25.
            var freePercent = (int)(100 * drive.AvailableFreeSpace / drive.TotalSize);
            // One more byte leaves about freePercent of the drive free: under a minimum two points
            // higher, above one two points lower.
            using (var watcher = new FileSystemStorageSpaceWatcherService("Daltemex tests", "/", freePercent + 2, TimeSpan.FromMinutes(1)))
            {
                watcher.Startup();
                // Polls for up to 200 × 50 ms = 10 s for the first measurement, during which
                // PercentAvailableFreeSpace reads 0.
                for (int i = 0; i < 200 && watcher.PercentAvailableFreeSpace == 0; i++)
                    Thread.Sleep(50);

                Assert.False(watcher.CanWriteFile(1));
                // Math.Max keeps the minimum at zero or above when less than 2 percent of the
                // drive is free.
                watcher.MinimumPercentAvailableFreeSpace = Math.Max(0, freePercent - 2);
                Assert.True(watcher.CanWriteFile(1));
                watcher.Shutdown();
            }
        }
    }
}
