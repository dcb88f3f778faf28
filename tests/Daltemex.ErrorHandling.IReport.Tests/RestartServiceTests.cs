/*
 * Checks RestartService and ProcessUtility against real processes: waiting for exit before
 * starting, starting even after a failed stop, a failed service stop reaching the caller, and the
 * exception types for a missing pid or program. FirstOrDefault on each returned observable makes
 * the test wait for its work.
 */
using System;
using System.IO;
using System.Reactive.Linq;
using Daltemex.ErrorHandling.IReport;
using Xunit;

public class RestartServiceTests
{
    [Fact]
    public void RestartWaitsForExitThenStartsTheApplication()
    {
        var marker = TestProcess.TempPath("restarted");
        // sleep 1 exits by itself after a second, so WaitForExit ends and touch then runs with the
        // marker path as its argument.
        var app = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("/bin/sleep", "1") { UseShellExecute = false });
        Assert.True(ProcessStartupArguments.TryExtractFromCommandLine(
            "\"/opt/ireport.exe\" restart /pid:" + app.Id + " /exe:\"/bin/touch\" /args:\"" + marker + "\"", out var args));
        var options = RestartOptions.ExtractFromDictionary(args.Arguments);
        options.ExitOption = ExitOption.WaitForExit;

        new RestartService().Restart(options).FirstOrDefault();

        Assert.True(app.HasExited);
        Assert.True(TestProcess.Appears(marker));
    }

    [Fact]
    public void FailedStopStillStartsTheProcess()
    {
        var marker = TestProcess.TempPath("restarted");
        // No process has this pid, so stopping fails; touch must still be started.
        var options = new RestartOptions { ProcessID = int.MaxValue, ProcessPath = "/bin/touch", RestartArgs = marker, ExitOption = ExitOption.Kill };

        new RestartService().Restart(options).FirstOrDefault();

        Assert.True(TestProcess.Appears(marker));
    }

    [Fact]
    public void FailedServiceStopReachesCaller()
    {
        // Unlike a failed process stop, a failed service stop is passed on to the caller as an
        // exception.
        var options = new RestartOptions { ServiceName = "NoSuchIReportTestService", ExitOption = ExitOption.Kill };

        Assert.ThrowsAny<Exception>(() => new RestartService().Restart(options).FirstOrDefault());
    }

    [Fact]
    public void ProcessUtilityErrors()
    {
        var utility = new ProcessUtility();
        // A missing pid gives ArgumentOutOfRangeException and a missing program gives
        // FileNotFoundException, seen by the time FirstOrDefault returns.
        Assert.Throws<ArgumentOutOfRangeException>(() => utility.StopProcess(int.MaxValue, ExitOption.Kill, TimeSpan.FromSeconds(1)).FirstOrDefault());
        Assert.Throws<FileNotFoundException>(() => utility.StartProcess("/no/such/app.exe", null).FirstOrDefault());
    }
}
