using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.CSharp;
using RemoteDeployConsole;
using Xunit;

/// <summary>
/// Deployment keeps its settings in static fields, so its tests share one class and run one
/// after the other. The player is stood in for by a small program compiled here: when started it
/// appends its own path and arguments to the file named by RDC_STANDIN_LOG.
/// Under Mono running players are not found (no window handles, no WMI), so the copy into the
/// folders of running copies and their restart are called as DoDeployment calls them.
/// </summary>
public class DeploymentTests : IDisposable
{
    private const string Player = "Daltemex Moxie Player";
    /// <summary>
    /// A new GUID per instance keeps each test's folders apart, since xUnit builds a new instance
    /// for each test.
    /// </summary>
    private readonly string _Root = Path.Combine(Path.GetTempPath(), "rdc-tests-" + Guid.NewGuid().ToString("N"));
    private readonly string _Log;

    public DeploymentTests()
    {
        Directory.CreateDirectory(_Root);
        _Log = Path.Combine(_Root, "started.log");
        Environment.SetEnvironmentVariable("RDC_STANDIN_LOG", _Log);
    }

    public void Dispose()
    {
        Directory.Delete(_Root, true);
    }

    private static void CompileStandIn(string exePath)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(exePath));
        var parameters = new CompilerParameters { GenerateExecutable = true, OutputAssembly = exePath };
        CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters,
            "class StandIn { static void Main(string[] args) { System.IO.File.AppendAllText(" +
            "System.Environment.GetEnvironmentVariable(\"RDC_STANDIN_LOG\"), " +
            "System.Reflection.Assembly.GetEntryAssembly().Location + \"|\" + string.Join(\" \", args) + \"\\n\"); } }");
        // A compiler error fails the test here rather than later as a start that never shows up in
        // the log.
        Assert.Empty(results.Errors);
    }

    private string[] WaitForStarts(int count)
    {
        // Polls every 100 ms up to 300 times, about 30 seconds, until the log exists and holds at
        // least count lines; on timeout it returns whatever is there, so the caller's own check
        // reports the failure.
        for (int i = 0; i < 300 && (!File.Exists(_Log) || File.ReadAllLines(_Log).Length < count); i++) Thread.Sleep(100);
        return File.Exists(_Log) ? File.ReadAllLines(_Log) : new string[0];
    }

    private static object Call(string method, params object[] args)
    {
        // Finds the method by name among Deployment's non-public statics; an unknown name makes
        // GetMethod return null and the Invoke call throw.
        return typeof(Deployment).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
    }

    [Fact]
    public void DeploymentBringsTheChromeFilesIntoTheInstallAndRestartsThePlayer()
    {
        string main = Path.Combine(_Root, "main");
        CompileStandIn(Path.Combine(main, Player + ".exe"));
        Directory.CreateDirectory(Path.Combine(main, "Cef"));
        File.WriteAllText(Path.Combine(main, "Cef", "libcef.dll"), "new cef");

        // The /path value is passed wrapped in quotes here, while the second test passes it bare.
        Assert.True(Deployment.ParseCommandLineParameters(new[] { "/descr=" + Player, "/path=\"" + main + "\"" }));
        Assert.True(Deployment.DoDeployment());

        // The file laid in the Cef subfolder of main is expected at the top of main after
        // deployment.
        Assert.Equal("new cef", File.ReadAllText(Path.Combine(main, "libcef.dll")));
        string start = Assert.Single(WaitForStarts(1));
        // The restarted player is expected to get /dontspin as its only argument.
        Assert.EndsWith(Player + ".exe|/dontspin", start);
    }

    [Fact]
    public void NewFilesGoIntoEachCopysFolderWhichIsThenRestarted()
    {
        string main = Path.Combine(_Root, "main");
        string copyA = Path.Combine(_Root, "copyA", "Kiosk.exe");
        string copyB = Path.Combine(_Root, "copyB", "Kiosk.exe");
        CompileStandIn(Path.Combine(main, "Kiosk.exe"));
        File.WriteAllText(Path.Combine(main, "Player.dll"), "v2");
        File.WriteAllText(Path.Combine(main, "Backbone.sdf"), "main db");
        Directory.CreateDirectory(Path.Combine(main, "Skins", "Dark"));
        File.WriteAllText(Path.Combine(main, "Skins", "Dark", "skin.xml"), "dark");
        foreach (string copy in new[] { copyA, copyB })
        {
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(copy), "Player.dll"), "v1");
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(copy), "Backbone.sdf"), "own db");
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(copy), "Local.sdf"), "own data");
        }
        Assert.True(Deployment.ParseCommandLineParameters(new[] { "/descr=Kiosk", "/path=" + main }));

        // The list as GetRunningApplicationPaths gives it: the running copies, then the main exe.
        Call("CopyFilesFromMainApp", main, new List<string> { copyA, copyB, main + "\\Kiosk.exe" });

        foreach (string copy in new[] { copyA, copyB })
        {
            string folder = Path.GetDirectoryName(copy);
            Assert.Equal("v2", File.ReadAllText(Path.Combine(folder, "Player.dll")));
            Assert.Equal("dark", File.ReadAllText(Path.Combine(folder, "Skins", "Dark", "skin.xml")));
            Assert.True(File.Exists(copy));
            Assert.False(File.Exists(Path.Combine(folder, "Backbone.sdf")));   // the copy's database is dropped
            Assert.Equal("own data", File.ReadAllText(Path.Combine(folder, "Local.sdf")));
        }
        // Main is only the source of the copy: its own Backbone.sdf stays in place.
        Assert.Equal("main db", File.ReadAllText(Path.Combine(main, "Backbone.sdf")));

        Call("RestartAllApps", new List<string> { copyA });
        // Only copyA is restarted and with no arguments, so its single log line is its path
        // followed by the separator.
        Assert.Equal(copyA + "|", Assert.Single(WaitForStarts(1)));
    }

    [Fact]
    public void HelpIsAskedForWithSlashQuestionMark()
    {
        // "/?" anywhere among the arguments makes parsing report false, while no arguments or a
        // null array parse as true.
        Assert.False(Deployment.ParseCommandLineParameters(new[] { "/?" }));
        Assert.False(Deployment.ParseCommandLineParameters(new[] { "/descr=x", "/?" }));
        Assert.True(Deployment.ParseCommandLineParameters(new string[0]));
        Assert.True(Deployment.ParseCommandLineParameters(null));
    }
}
