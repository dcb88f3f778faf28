using System.Threading;
using Daltemex.EnterpriseSetupLibrary;
using Xunit;

/// <summary>074's service stop and start as the MDSC program and the configuration tool drive it.</summary>
public class AsyncServiceControlHelperTests
{
    [Fact]
    public void AStopRequestSetWellAfterConstructionIsCarriedOutAndReported()
    {
        var helper = new AsyncServiceControlHelper(MoxieServiceRestartOptions.all);
        Thread.Sleep(500);   // a busy machine: the caller's setup takes longer than the worker's delay
        var completed = new ManualResetEvent(false);
        helper.StatusChanged += (s, e) => { if (e.IsCompleted) completed.Set(); };
        helper.StopServicesRequest = true;
        helper.CreateDelayedWorker();

        Assert.True(completed.WaitOne(10000));
    }
}
