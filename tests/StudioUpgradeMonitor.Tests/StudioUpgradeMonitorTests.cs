/*
 * Exercises the upgrade monitor outside its window: argument parsing, the stage sequence driven by
 * agent and install flags, the relaunch of Studio, and the checker that polls named semaphores.
 * Each test gets its own temporary folder holding an executable shell script at _Studio, which
 * writes the arguments it was started with to studio-started.txt beside itself. WaitForStudio
 * polls that marker, so a launch can be asserted by the exact arguments Studio received.
 */
using System;
using System.IO;
using System.Threading;
using Daltemex.Common.ApplicationSignaling;
using Daltemex.StudioUpgradeMonitor;
using Daltemex.StudioUpgradeMonitor.Utils;
using Daltemex.StudioUpgradeMonitor.VM;
using Xunit;

public class StudioUpgradeMonitorTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance per test, so the GUID gives each test its own folder, script and
    /// marker.
    /// </summary>
    private readonly string _Folder = Path.Combine(Path.GetTempPath(), "upgrade-monitor-" + Guid.NewGuid().ToString("N"));
    private readonly string _Studio;

    public StudioUpgradeMonitorTests()
    {
        Directory.CreateDirectory(_Folder);
        // Stands in for Studio: records the arguments it was started with.
        _Studio = Path.Combine(_Folder, "Studio");
        // "$@" is written to studio-started.txt, so a launch with "/restarted" leaves exactly that
        // line.
        File.WriteAllText(_Studio, "#!/bin/sh\necho \"$@\" > \"$(dirname \"$0\")/studio-started.txt\"\n");
        // The script must be executable before Process.Start can run it, and WaitForExit ensures
        // the mode is set before any test launches it; this needs a Unix-like host with chmod.
        System.Diagnostics.Process.Start("chmod", "+x \"" + _Studio + "\"").WaitForExit();
    }

    public void Dispose()
    {
        // The recursive delete also removes the marker and the script.
        Directory.Delete(_Folder, true);
    }

    // The command line Studio (036 GetStudioRestartArguments) starts the monitor with, as split into args.
    private string[] StudioArgs()
    {
        // studioArguments is what Studio is launched with, newVersion should show up in the
        // progress message, and windowLeftTop should parse to the pair (120, 80).
        return new[] { "studioPath=" + _Studio, "studioArguments=/restarted", "newVersion=5.2.1.7", "windowLeftTop=120,80" };
    }

    private string WaitForStudio()
    {
        string marker = Path.Combine(_Folder, "studio-started.txt");
        // The stand-in writes its line at once: the marker counts once it is not empty.
        for (int i = 0; i < 300 && !(File.Exists(marker) && new FileInfo(marker).Length > 0); i++) Thread.Sleep(100);
        // A missing marker yields null, so the caller's equality assert fails rather than throwing
        // here.
        return File.Exists(marker) ? File.ReadAllText(marker).Trim() : null;
    }

    [Fact]
    public void StudiosArgumentsSelectTheProgressModeAndStartArgumentsTheSignalMode()
    {
        // App: the progress window runs only with arguments and no start=.
        var fromStudio = new ArgumentParser(StudioArgs());
        Assert.Null(fromStudio.GetSetting("start"));
        // The lookup key "studiopath" differs in case from the "studioPath=" argument and still
        // matches.
        Assert.Equal(_Studio, fromStudio.GetSetting("studiopath"));
        Assert.Equal("120,80", fromStudio.GetSetting("windowLeftTop"));
        Assert.Equal("upgradecomplete", new ArgumentParser(new[] { "START=upgradecomplete" }).GetSetting("start"));

        // Edge cases: an empty value reads as null, "a=b=c" reads as null, "k==v" reads as "v",
        // and of "x=1" then "X=2" the later one wins.
        var odd = new ArgumentParser(new[] { "start=", "a=b=c", "k==v", "x=1", "X=2" });
        Assert.Null(odd.GetSetting("start"));
        Assert.Null(odd.GetSetting("a"));
        Assert.Equal("v", odd.GetSetting("k"));
        Assert.Equal("2", odd.GetSetting("x"));
    }

    [Fact]
    public void StagesFollowTheAgentThroughTheInstallAndStartStudioOnce()
    {
        var viewModel = new StudioUpgradeProgressViewModel();
        var sequence = new StudioUpgradeSequence(StudioArgs(), viewModel);
        Assert.Equal("Daltemex Moxie Studio Upgrade", viewModel.WindowTitle);
        Assert.Equal(Tuple.Create(120.0, 80.0), sequence.WindowLeftTop);

        // Advance returns true only on the call that launches Studio; while the agent still runs,
        // the stage stays ShuttingDownServices.
        Assert.False(sequence.Advance(agentRunning: true, upgradeCompleted: false));
        Assert.Equal(StudioUpgradeStage.ShuttingDownServices, sequence.Stage);
        sequence.Advance(true, false);
        Assert.Equal(StudioUpgradeStage.ShuttingDownServices, sequence.Stage);

        // The agent stopping is taken as the install beginning.
        sequence.Advance(false, false);
        Assert.Equal(StudioUpgradeStage.Installing, sequence.Stage);
        Assert.True(viewModel.UpgradeStarted);
        Assert.Contains("5.2.1.7", viewModel.Message);

        sequence.Advance(false, true);
        Assert.Equal(StudioUpgradeStage.InstallCompleted, sequence.Stage);
        // With the install done but no agent running, Studio is not launched yet.
        Assert.False(sequence.Advance(false, true));   // Studio waits for its agent
        Assert.False(sequence.StudioApplicationLaunched);

        // Agent back and install complete: Studio starts on this call and on no later one.
        Assert.True(sequence.Advance(true, true));
        Assert.Equal(StudioUpgradeStage.StartingStudio, sequence.Stage);
        Assert.True(sequence.StudioApplicationLaunched);
        Assert.Equal("/restarted", WaitForStudio());
        Assert.False(sequence.Advance(true, true));
    }

    [Fact]
    public void StagesSkipWhatAlreadyHappened()
    {
        var stoppedAgent = new StudioUpgradeSequence(StudioArgs(), new StudioUpgradeProgressViewModel());
        // An agent already stopped at the first call jumps straight to Installing.
        stoppedAgent.Advance(false, false);
        Assert.Equal(StudioUpgradeStage.Installing, stoppedAgent.Stage);

        var fastInstall = new StudioUpgradeSequence(StudioArgs(), new StudioUpgradeProgressViewModel());
        // Completion seen while the agent still runs skips Installing.
        fastInstall.Advance(true, false);
        fastInstall.Advance(true, true);
        Assert.Equal(StudioUpgradeStage.InstallCompleted, fastInstall.Stage);
    }

    [Fact]
    public void ClosedMonitorStartsStudioAgainAndNeedsItsPath()
    {
        new StudioUpgradeSequence(StudioArgs(), new StudioUpgradeProgressViewModel()).SpawnNewApplication();
        Assert.Equal("/restarted", WaitForStudio());

        var noPath = new StudioUpgradeSequence(new[] { "newVersion=1.0" }, new StudioUpgradeProgressViewModel());
        // Without studioPath there is nothing to start, so the launch throws.
        Assert.Throws<ArgumentException>(() => noPath.SpawnNewApplication());
    }

    [Fact]
    public void CheckerSeesTheAgentAndTheUpgradeCompleteSignal()
    {
        // Named objects are shared within this process under Mono: the test holds them itself.
        var agent = new Semaphore(1, 1, AgentStatusChecker.AgentRunningSignalingObjectName);
        // The signal mode of the monitor holds this one (App.SignalUpgradeCompleteForSeconds).
        Semaphore complete = ApplicationSignalingFactory.BuildApplicationCommandSignalingSemaphore(AgentStatusChecker.UpgradeCompletedSignalingObjectName);
        Assert.NotNull(complete);

        var checker = new AgentStatusChecker();
        var polled = new SemaphoreSlim(0);
        // The checker raises StatusChanged on its polling passes, so each Release marks a pass.
        checker.StatusChanged += (s, e) => polled.Release();
        var cancel = new CancellationTokenSource();
        checker.StartAgentMonitor(cancel.Token);
        try
        {
            Assert.True(polled.Wait(30000));
            Assert.True(checker.IsAgentRunning);
            Assert.True(checker.UpgradeCompleted);

            // Closing the test's own semaphore should make later passes report the agent as gone.
            agent.Close();
            // A pass that opened the object before the close still sees it: wait for the passes after it.
            // (The factory's complete signal outlives its Close within this process under Mono: only the agent's end is checked.)
            for (int pass = 0; pass < 10 && checker.IsAgentRunning; pass++)
                Assert.True(polled.Wait(30000));
            Assert.False(checker.IsAgentRunning);
        }
        finally
        {
            // Cancelling in finally stops the polling loop even when an assert fails.
            cancel.Cancel();
        }
    }
}
