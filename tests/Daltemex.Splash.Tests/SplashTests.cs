/*
 * Shows and closes the splash screen in a child process. The test starts a new process that runs
 * this assembly's Main. Main subscribes to SplashComplete, starts the splash and polls until the
 * form is visible, printing its state and size. It then sends a message, stops the splash and
 * waits for completion. The exit code tells where it failed: 1 means not shown within 20 s, 2
 * means not completed within 20 s. The test compares the exit code and the exact printed lines.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Xunit;

namespace Daltemex.Splash.Tests
{
    public class SplashTests
    {
        /// <summary>Shows the splash as Studio's start does, then closes it; prints each step.</summary>
        public static int Main(string[] args)
        {
            var complete = new ManualResetEvent(false);
            // Subscribing before the splash starts means a completion that arrives early still
            // sets the event.
            MoxieSplashScreen.SplashComplete += (s, e) => complete.Set();
            MoxieSplashScreen.StartSplashScreen("Studio", false);
            var end = DateTime.UtcNow.AddSeconds(20);
            // Polls every 20 ms until the form exists and is visible, giving up after 20 seconds.
            while (MoxieSplashScreen.SplashForm == null || !MoxieSplashScreen.SplashForm.Visible)
            {
                if (DateTime.UtcNow > end)
                {
                    return 1;
                }
                Thread.Sleep(20);
            }
            Console.WriteLine("shown {0} {1}x{2}", MoxieSplashScreen.State, MoxieSplashScreen.SplashForm.Width, MoxieSplashScreen.SplashForm.Height);
            MoxieSplashScreen.Message("Loading");
            MoxieSplashScreen.StopSplashScreen(100);
            if (!complete.WaitOne(TimeSpan.FromSeconds(20)))
            {
                return 2;
            }
            // After completion the state is printed together with whether the form reference has
            // been cleared.
            Console.WriteLine("closed {0} {1}", MoxieSplashScreen.State, MoxieSplashScreen.SplashForm == null);
            return 0;
        }

        [Fact]
        public void Splash_ShownWithMessages_FadesOutAndCloses()
        {
            // Mono runs this assembly's own file (xunit's shadow copy has no libraries beside it).
            var start = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName, "\"" + new Uri(typeof(SplashTests).Assembly.CodeBase).LocalPath + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (var program = Process.Start(start))
            {
                // Reading all the output before waiting for exit keeps a full pipe buffer from
                // blocking the child.
                var output = program.StandardOutput.ReadToEnd();
                Assert.True(program.WaitForExit(60000));
                Assert.Equal(0, program.ExitCode);
                // The splash must show at 650x375 in the Running state and end as Complete with
                // its form cleared, with nothing else printed.
                Assert.Equal("shown Running 650x375" + Environment.NewLine + "closed Complete True" + Environment.NewLine, output);
            }
        }
    }
}
